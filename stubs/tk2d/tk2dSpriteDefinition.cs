// Stand-in for 2D Toolkit tk2dSpriteDefinition: the data of one sprite of a collection, its name and size of a texel.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name = string.Empty;
	/// <summary>World units per texel: 1, as on a UI camera of one unit per pixel.</summary>
	public Vector2 texelSize = Vector2.one;
}
