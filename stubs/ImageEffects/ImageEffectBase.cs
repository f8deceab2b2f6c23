// Stand-in for Unity Standard Assets ImageEffectBase: the base of the full-screen effects of a camera,
// with the effect's shader and a material made from it. Nothing is drawn.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	[System.NonSerialized] Material mMaterial;

	/// <summary>Turns the effect off when it has no shader, as the standard asset does when the shader
	/// is missing or unsupported.</summary>
	protected virtual void Start()
	{
		if (shader == null) enabled = false;
	}

	/// <summary>Made from the shader on first use.</summary>
	protected Material material
	{
		get
		{
			if (mMaterial == null)
			{
				mMaterial = new Material(shader);
				mMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return mMaterial;
		}
	}

	protected virtual void OnDisable()
	{
		if (mMaterial != null) DestroyImmediate(mMaterial);
	}
}
