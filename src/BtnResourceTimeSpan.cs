/*
 * Builds up a resource at an hourly rate from the elapsed time reported by a DateTimeElapsed
 * component, caps the amount and shows it on a label. Awake subscribes to the timer's update
 * delta. Init starts the timer from a start date and seeds the amount from the hours already
 * passed. A click hands the amount to mOnCollect, zeroes it and resets the timer.
 */
using System;
using UnityEngine;



[RequireComponent(typeof(DateTimeElapsed))]
[RequireComponent(typeof(tk2dUIItem))]
//DateTimeElapsed required for tracking progress,
//Tk2dUIFollowTransformSet for indicator follow player
public class BtnResourceTimeSpan : MonoBehaviour
{
    public Action<int> mOnCollect;
    public int resourcesPerHour { set { mResourcesPerHour = value; } }
    public int resourcesCap { set { mResourcesCap = value; } }

    public float resourcesCur {
        get
        {
            return mResourcesCur;
        }
    
        // Every write is clamped to mResourcesCap and refreshes the label, so the accumulation in
        // OnTimeUpdate cannot push the amount past the cap; there is no lower clamp.
        set
        {
            mResourcesCur = value;
            if (mResourcesCur > mResourcesCap)
            {
                mResourcesCur = mResourcesCap;
            }
            mLbl.text = Util.StrNumberFormat((int)mResourcesCur);
        }
    }

    [SerializeField]
    private tk2dTextMesh mLbl;
    [SerializeField]
    private int mResourcesPerHour = 1800;
    private int mResourcesCap = 5000;


    private tk2dUIItem mBtn;

    private DateTimeElapsed mTimeSpan;
    private Tk2dUIFollowTransformSet mTransformFollow;

    private float mResourcesCur;

    private void Awake()
    {        
        mTransformFollow = GetComponent<Tk2dUIFollowTransformSet>();
        mTimeSpan = GetComponent<DateTimeElapsed>();
        mBtn = GetComponent<tk2dUIItem>();

        mTimeSpan.mOnUpdateDelta += OnTimeUpdate;

        mLbl.text = "-";
    }


    
    public void Init(string dateTimeStart, Transform transToFollow, int resPerHour, int resCap)
    {
        float deltaHour;
        float deltaMin;
        float deltaSec;
        mTimeSpan.TimerStart(dateTimeStart, out deltaHour, out deltaMin, out deltaSec);

        mTransformFollow.transformToFollow = transToFollow;
        mResourcesPerHour = resPerHour;
        mResourcesCap = resCap;


        // Removing before adding keeps repeated Init calls from registering OnClicked twice.
        mBtn.OnClick -= OnClicked;
        mBtn.OnClick += OnClicked;
        resourcesCur = (int)(mResourcesPerHour * deltaHour);
    }

    /// <summary>
    /// Moves an old collection date forward so the elapsed time implies no more than the cap; a
    /// date within the cap is returned unchanged.
    /// </summary>
    public string DateCollectedCapCalibrate(string dateCollected, int resPerHour, int resCap)
    {
        // The cap expressed in hours of production, e.g. a cap of 5000 at 1800 per hour gives
        // about 2.78 hours.
        float resCapInHour = (float)resCap / (float)resPerHour;
        if (HasExceededCap(dateCollected, resCapInHour))
        {
            // Backdates the collection time to exactly the cap's worth of hours before now, so a
            // later Init starting from this date seeds the amount at the cap.
            return DateTimeElapsed.DateAddHour(DateTimeElapsed.DateUtcNowGet(), -resCapInHour);
        }
        return dateCollected;
    }

    private bool HasExceededCap(string dateCollected, float resCapInHour)
    {
        double elapsedTime = DateTimeElapsed.DateElapsedHours(dateCollected);
        print("CAP:" + resCapInHour + " ELAPSED:" + elapsedTime);
        if(elapsedTime > resCapInHour)
        {
            return true;
        }
        return false;
    }

    private void OnTimeUpdate(float deltaHour, float deltaMin, float deltaSec)
    {
        // Adds the rate times each reported delta, e.g. 1800 per hour over 0.01 hour adds 18, and
        // the setter then clamps the total.
        resourcesCur += mResourcesPerHour * deltaHour;
    }

    private void OnClicked()
    {
        if(mOnCollect != null)
        {
            mOnCollect((int)mResourcesCur);
        }
        resourcesCur = 0f;

        mTimeSpan.TimeReset();
    }
}
