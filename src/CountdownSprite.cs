/*
 * Shows countdown digits that pop in along an animation curve over one second. Each TimeSet call
 * swaps the digit and restarts the curve. After the curve finishes for 0 or below, the object
 * deactivates itself.
 */
using UnityEngine;

public class CountdownSprite : MonoBehaviour
{
    private const int START_TIME = 3;
    [SerializeField]
    private CurveCollection mCurves;

    [SerializeField]
    private int mCurveIdx;

    private tk2dSprite mSprite;
    private float mAnimTime;
    private int mTimeCur = -1;

    private void Awake()
    {
        mSprite = gameObject.GetComponent<tk2dSprite>();
    }

    private void OnEnable()
    {
        // A time of 1 keeps Update idle and the sprite hidden until TimeSet starts an animation.
        mAnimTime = 1f;
        mTimeCur = -1;
        mSprite.scale = Vector3.zero;
    }

    private void Update()
    {
        if (mAnimTime < 1f)
        {
            float scale = mCurves.CurveGet(mCurveIdx).Evaluate(mAnimTime);
            mSprite.scale = new Vector3(scale, scale, scale);

            mAnimTime += Time.deltaTime;

            // For example, after TimeSet(3), TimeSet(2), TimeSet(1) and TimeSet(0), only the
            // animation for 0 ends by hiding the object.
            if (mTimeCur <= 0 && mAnimTime >= 1f)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void TimeSet(int curTime)
    {
        // Values above 3 are ignored, because sprites are looked up as "num" plus the value.
        if (curTime > START_TIME)
        {
            return;
        }

        mSprite.SetSprite(mSprite.GetSpriteIdByName("num" + curTime));
        mTimeCur = curTime;
        mSprite.scale = Vector3.zero;
        mAnimTime = 0f;
    }
}
