// Stand-in for 2D Toolkit tk2dSprite and tk2dSlicedSprite: a plain sprite, and a nine-sliced one of
// given dimensions in texels around its anchor.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 mDimensions = new Vector2(50f, 50f);
	[SerializeField] Anchor mAnchor = Anchor.MiddleCenter;

	public Vector2 dimensions
	{
		get { return mDimensions; }
		set { mDimensions = value; }
	}

	public Anchor anchor
	{
		get { return mAnchor; }
		set { mAnchor = value; }
	}

	/// <summary>The dimensions in world units, scaled, around the origin.</summary>
	public override Bounds GetBounds()
	{
		Vector2 texel = CurrentSprite.texelSize;
		Vector3 size = new Vector3(mDimensions.x * texel.x, mDimensions.y * texel.y, 1f);
		return new Bounds(Vector3.zero, Abs(Vector3.Scale(size, scale)));
	}
}
