/*
 * Full-screen image effect drawn through the Custom/MosaicPixellate shader. The cell count is
 * pushed before each blit and the tint in Update, so both can be animated from outside.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Pixellate")]
[ExecuteInEditMode]
public class ImgEffectPixellate : ImageEffectBase {
	public int	mCellCount	= 1;
	
	public int	mCellMax	= 200;

	public Color	mColor	= Color.white;
	
	void OnEnable(){
		shader = Shader.Find("Custom/MosaicPixellate");
		
		if (!shader){
			Debug.LogError("Pixellate Shader not found!");
			// Debug.Break pauses the editor player so the missing shader is noticed.
			Debug.Break();
		}
		
		material.SetFloat("mCellCount", mCellCount);
		// mCellMax is only sent here, so later changes take effect after the component is
		// re-enabled.
		material.SetFloat("mCellMax", mCellMax);
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination){
		material.SetFloat("mCellCount", mCellCount);
		
		Graphics.Blit(source, destination, material);
	}
	
	public void Update(){
		material.SetColor("mColor", mColor);	
	}

}
