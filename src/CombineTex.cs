/*
 * Multiplies each pixel of a base texture by the matching pixel of an overlay once at Start, and
 * puts the product on a material's _MainTex. On disable, the original base texture goes back on
 * the material.
 */
using UnityEngine;

public class CombineTex : MonoBehaviour
{
    [SerializeField]
    private Texture2D mTex;

    [SerializeField]
    private Texture2D mTexOverlay;

    [SerializeField]
    private Material mMat;

    private Texture2D mTexResult;

    private void Start()
    {
        // RGB24 drops alpha, so only the colour channels of the product are kept.
        mTexResult = new Texture2D(mTex.width, mTex.height, TextureFormat.RGB24, false);

        for (int x = 0; x < mTex.width; x++)
        {
            for (int y = 0; y < mTex.height; y++)
            {
                Color c1 = mTex.GetPixel(x, y);
                Color c2 = mTexOverlay.GetPixel(x, y);
                mTexResult.SetPixel(x, y, c1 * c2);
            }
        }
        // Without Apply, the SetPixel changes stay on the CPU and the material shows no change.
        mTexResult.Apply();
        mMat.SetTexture("_MainTex", mTexResult);
    }

    private void OnDisable()
    {
        this.mMat.SetTexture("_MainTex", this.mTex);
    }

    private void Update()
    {
    }
}
