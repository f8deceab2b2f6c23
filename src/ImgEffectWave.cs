/*
 * Full-screen wave distortion that copies its public amplitude, frequency, time and color fields
 * into the Custom/Wave material every Update and blits the screen through it.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Wave")]
[ExecuteInEditMode]
public class ImgEffectWave : ImageEffectBase {
	public float	mAmpX		= 0.5f;
	public float	mAmpY;
	
	public float	mFreqX		= 1f;
	public float	mFreqY		= 1f;
	
	/// <summary>
	/// Only forwarded to the shader and never advanced here, so whatever drives the effect has to
	/// set it each frame for the wave to move.
	/// </summary>
	public float	mCurTime;

	public Color	mClearColor	= Color.black;
	public Color	mColor		= Color.white;

	public float	mSpd	= 1f;

	void OnEnable(){
		shader = Shader.Find("Custom/Wave");
		
		if (!shader){
			Debug.LogError("Wave Shader not found!");
		}
	}

	void Update(){
		material.SetFloat("mAmpX", mAmpX);
		material.SetFloat("mAmpY", mAmpY);
		material.SetFloat("mFreqX", mFreqX);
		material.SetFloat("mFreqY", mFreqY);
		
		material.SetFloat("mCurTime", mCurTime);
		material.SetColor("mColor", mColor);
		material.SetColor("mClearColor", mClearColor);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination){
		Graphics.Blit (source, destination, material);
	}
}
