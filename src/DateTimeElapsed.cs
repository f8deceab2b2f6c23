using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Dates are kept as UTC strings in the round-trip format ("o", invariant culture), e.g.
/// "2015-03-01T08:30:00.0000000Z", everywhere they are stored or sent. As a component it is a timer
/// that reports the time passed since a start date, then each frame the UTC time passed since the
/// frame before.
/// </summary>
public class DateTimeElapsed : MonoBehaviour
{
	/// <summary>
	/// Hours, minutes and seconds passed since the last report, each the whole span in that unit.
	/// </summary>
	public event Action<float, float, float> mOnUpdateDelta;

	private DateTime mTimeLast;
	private bool mIsRunning;

	/// <summary>
	/// Starts the timer at dateTimeStart and gives the span passed since then, in each unit.
	/// </summary>
	public void TimerStart(string dateTimeStart, out float deltaHour, out float deltaMin, out float deltaSec)
	{
		mTimeLast = DateTime.UtcNow;
		TimeSpan elapsed = mTimeLast - DateParse(dateTimeStart);
		deltaHour = (float)elapsed.TotalHours;
		deltaMin = (float)elapsed.TotalMinutes;
		deltaSec = (float)elapsed.TotalSeconds;
		mIsRunning = true;
	}

	/// <summary>
	/// Counts from now on.
	/// </summary>
	public void TimeReset()
	{
		mTimeLast = DateTime.UtcNow;
	}

	void Update()
	{
		if(!mIsRunning)
		{
			return;
		}

		DateTime now = DateTime.UtcNow;
		TimeSpan delta = now - mTimeLast;
		mTimeLast = now;

		if(mOnUpdateDelta != null)
		{
			mOnUpdateDelta((float)delta.TotalHours, (float)delta.TotalMinutes, (float)delta.TotalSeconds);
		}
	}

	#region static
	public static string DateUtcNowGet()
	{
		return DateFormat(DateTime.UtcNow);
	}

	public static string DateAddHour(string date, float hours)
	{
		return DateFormat(DateParse(date).AddHours(hours));
	}

	public static double DateElapsedHours(string date)
	{
		return (DateTime.UtcNow - DateParse(date)).TotalHours;
	}

	/// <summary>
	/// How long ago the date was, in its largest whole unit, e.g. "3 hours ago".
	/// </summary>
	public static string DateElapsed(string date)
	{
		TimeSpan elapsed = DateTime.UtcNow - DateParse(date);
		if(elapsed.TotalDays >= 1) return UnitAgo((int)elapsed.TotalDays, "day");
		if(elapsed.TotalHours >= 1) return UnitAgo((int)elapsed.TotalHours, "hour");
		if(elapsed.TotalMinutes >= 1) return UnitAgo((int)elapsed.TotalMinutes, "minute");
		return "Just now";
	}

	/// <summary>
	/// Seconds as minutes and seconds, e.g. 75 gives "01:15".
	/// </summary>
	public static string TimeFormat(int seconds)
	{
		return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}

	private static string UnitAgo(int count, string unit)
	{
		return count + " " + unit + (count == 1 ? "" : "s") + " ago";
	}

	private static string DateFormat(DateTime date)
	{
		return date.ToString("o", CultureInfo.InvariantCulture);
	}

	private static DateTime DateParse(string date)
	{
		return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime();
	}
	#endregion
}
