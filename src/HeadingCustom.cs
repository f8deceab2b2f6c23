/*
 * Field attribute carrying a heading text, font size and optional padding, defaulting to 0.
 */
using UnityEngine;

public class HeadingCustom : PropertyAttribute 
 {
	public string heading;
	public int fontSize;
	public float padding;

	public HeadingCustom(string heading, int fontSize, float padding = 0)
	{
		this.heading = heading;
		this.fontSize = fontSize;
		this.padding = padding;
	}
}
