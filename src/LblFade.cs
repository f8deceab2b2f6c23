/*
 * Runs a floating notification label. Show sets the text, color and target height, then a
 * coroutine scales the label in along a curve, holds it, fades its alpha over about two seconds
 * and deactivates it. Meanwhile Update eases the label's local y toward mDest every frame, and the
 * owner can move that target through MoveUp.
 */
using UnityEngine;
using System.Collections;

public class LblFade : MonoBehaviour
{
    private tk2dTextMesh mLbl;
    private float mElapsedTime = 0;
    private AnimationCurve mCurve;
    private float mDest;
    /// <summary>
    /// Hides Component.transform with the reference cached in Awake.
    /// </summary>
    public Transform transform { get { return mTransform; } }

    private Transform mTransform;

    void Awake() 
    {
        mLbl = GetComponent<tk2dTextMesh>();
        mTransform = GetComponent<Transform>();
    }

    public void Show(string msg, AnimationCurve curve, float fadeDur, Color color, float dest)
    {
        gameObject.SetActive(true);
        mLbl.text = msg;
        mLbl.color = color;
        mCurve = curve;
        mDest = dest;
        
        // Stopping first restarts the animation when a label still in use is shown again. The
        // string form lets StopCoroutine find the coroutine started by name.
        StopCoroutine("Animate");
        StartCoroutine("Animate", fadeDur);
    }

    public void MoveUp(float moveUp)
    { 
        mDest = moveUp;
    }

    void Update()
    {
        var pos = transform.localPosition;
        pos.y = Mathf.Lerp(pos.y, mDest, Time.smoothDeltaTime * 10);
        transform.localPosition = pos;
    }

    IEnumerator Animate(float fadeDur)
    {
        AlphaSet(1);

        // Sampled once, so every step of both loops uses this first delta even if the frame rate
        // changes.
        float t = Time.smoothDeltaTime;
        float duration = 0.3f;
        float vel = 1 / duration;
        float curRatio = 0;
        while (curRatio < 1)
        {
            float scale = mCurve.Evaluate(curRatio);
            transform.localScale = new Vector3(scale, scale, scale);
            curRatio += vel * t;
            yield return new WaitForEndOfFrame();
        }
        transform.localScale = Vector3.one;

        yield return new WaitForSeconds(fadeDur);

        duration = 2;
        // Alpha drops by 0.5 per second of the sampled delta, and the loop keeps going while alpha
        // is still zero or above.
        float alphaVel = 1 / duration;
        float curAlpha = 1;
        while (curAlpha >= 0)
        { 
            AlphaSet(curAlpha);
            curAlpha -= alphaVel * t;
            yield return new WaitForEndOfFrame();
        }
        AlphaSet(0);

        gameObject.SetActive(false);
        mDest = 0;
    }

    private void AlphaSet(float alpha)
    { 
        var col = mLbl.color;
        col.a = alpha;
        mLbl.color = col;
    }
}
