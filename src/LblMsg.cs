/*
 * Shows a text message and pops it in by scaling x and y along mCurve over the given time, then
 * leaves it at full scale. It never hides itself.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(tk2dTextMesh))]
public class LblMsg : MonoBehaviour
{
    [SerializeField] private AnimationCurve mCurve;

    private tk2dTextMesh mLbl;
    private Transform mTrans;

    void Awake()
    {
        mLbl = GetComponent<tk2dTextMesh>();
        mTrans = GetComponent<Transform>();
    }

    public void ContentSet(string content, float duration=0.3f)
    {
        gameObject.SetActive(true);
        mLbl.text = content;
        StartCoroutine(AnimScale(duration));
    }

    public IEnumerator AnimScale(float duration)
    {
        // vel times elapsedTime runs from 0 to 1, and with the default 0.3 s vel is about 3.33. A
        // duration of zero gives an infinite vel, but the loop never runs and the scale is set to
        // one at once.
        float vel = 1 / duration;
        float elapsedTime = 0;
        while (elapsedTime < duration)
        {
            float ratio = mCurve.Evaluate(vel * elapsedTime);
            mTrans.localScale = new Vector3(ratio, ratio, 1);
            elapsedTime += Time.smoothDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        mTrans.localScale = Vector3.one;
    }
}
