// Stand-in for 2D Toolkit tk2dTextMesh: a text label with a colour; Commit would rebuild its mesh.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>Estimated width of one character and height of one line, in local units.</summary>
	const float CHAR_WIDTH = 0.5f;
	const float LINE_HEIGHT = 1f;

	[SerializeField] string mText = string.Empty;
	[SerializeField] Color mColor = Color.white;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public void Commit()
	{
	}

	/// <summary>The size the string would take: its longest line wide, one line height per line,
	/// centred on the origin.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		if (string.IsNullOrEmpty(str)) return new Bounds(Vector3.zero, Vector3.zero);
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * CHAR_WIDTH, lines.Length * LINE_HEIGHT, 0f));
	}
}
