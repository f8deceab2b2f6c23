/*
 * Counts down from a whole number of seconds as Update is called each frame. It invokes mOnUpdate
 * with the new whole-second value each time the integer part drops.
 */
using System;
using UnityEngine;

public class TimerCountdown
{
    public Action<int> mOnUpdate;
    private float mTime;

    public void TimerSet(int startTime)
    {
        mTime = startTime;
    }

    public void Update()
    {
        if (mTime <= 0)
        {
            return;
        }

        // Casting truncates toward zero. Going from 3.02 to 2.99 reports 2, and crossing from 1.x
        // to 0.x reports 0; a later drop below zero reports nothing.
        int prevTime = (int)mTime;
        mTime -= Time.deltaTime;
        int curTime = (int)mTime;

        if (prevTime != curTime)
        {
            if (mTime <= 0)
            {
                mTime = 0;
            }

            if (mOnUpdate != null)
            {
                mOnUpdate(curTime);
            }
        }
    }

}
