// Stand-in for 2D Toolkit tk2dBaseSprite: the base of the sprites, showing one sprite of a collection
// chosen by id or name, with a colour, a scale and a flip.
using System.Collections.Generic;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	/// <summary>The one collection that every sprite shares: a name gets the next id when first asked
	/// for, and id 0 is the unnamed sprite.</summary>
	static readonly List<tk2dSpriteDefinition> sDefinitions = new List<tk2dSpriteDefinition>();
	static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();

	[SerializeField] string mSpriteName = string.Empty;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Vector3 mScale = Vector3.one;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public Vector3 scale
	{
		get { return mScale; }
		set { mScale = value; }
	}

	/// <summary>Flips horizontally by the sign of scale.x.</summary>
	public bool FlipX
	{
		get { return mScale.x < 0f; }
		set { mScale.x = value ? -Mathf.Abs(mScale.x) : Mathf.Abs(mScale.x); }
	}

	public int spriteId
	{
		get { return GetSpriteIdByName(mSpriteName); }
		set { SetSprite(value); }
	}

	public string spriteName { get { return mSpriteName; } }

	public tk2dSpriteDefinition CurrentSprite { get { return Definition(spriteId); } }

	public void SetSprite(int newSpriteId)
	{
		mSpriteName = Definition(newSpriteId).name;
	}

	public void SetSprite(string name)
	{
		mSpriteName = name ?? string.Empty;
	}

	public int GetSpriteIdByName(string name)
	{
		lock (sDefinitions)
		{
			if (sDefinitions.Count == 0) Register(string.Empty);
			int id;
			return sIds.TryGetValue(name ?? string.Empty, out id) ? id : Register(name);
		}
	}

	/// <summary>A box of size 1 around the sprite's origin, scaled.</summary>
	public virtual Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, Abs(mScale));
	}

	protected static Vector3 Abs(Vector3 v)
	{
		return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
	}

	static int Register(string name)
	{
		tk2dSpriteDefinition def = new tk2dSpriteDefinition();
		def.name = name;
		sDefinitions.Add(def);
		sIds[name] = sDefinitions.Count - 1;
		return sDefinitions.Count - 1;
	}

	static tk2dSpriteDefinition Definition(int id)
	{
		lock (sDefinitions)
		{
			if (sDefinitions.Count == 0) Register(string.Empty);
			if (id < 0 || id >= sDefinitions.Count)
			{
				Debug.LogError("tk2dBaseSprite: no sprite of id " + id);
				id = 0;
			}
			return sDefinitions[id];
		}
	}
}
