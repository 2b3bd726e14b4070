/*
 * Counts down to a deadline parsed once in the constructor: getRemindTime subtracts the current
 * local time from it, and the string methods format that span, with int2Zero padding minutes and
 * seconds to two digits.
 */
using System;

public class LimitUtils
{

    //ターゲット設定
    DateTime startTime;
    DateTime endTime;

    DateTime limitTime;

    public LimitUtils(string dateTimeStr)
    {
        limitTime = DateTime.Parse(dateTimeStr);
    }

    /// <summary>
    /// 残り時間
    /// </summary>
    public string getRemindTime_HHMMSS()
    {

        TimeSpan timeSpan = getRemindTime();
        return (int)timeSpan.TotalHours + ":" + int2Zero(timeSpan.Minutes) + ":" + int2Zero(timeSpan.Seconds) + "";

    }
    /// <summary>
    /// 残り時間
    /// </summary>
    public string getRemindTime_DayHHMMSS()
    {

        TimeSpan timeSpan = getRemindTime();
        // Days are truncated and Hours is the remainder, so 1 day 2 h 3 m 4 s reads 1 2:03:04;
        // past the deadline the parts turn negative.
        return (int)timeSpan.TotalDays+" "+ timeSpan.Hours + ":" + int2Zero(timeSpan.Minutes) + ":" + int2Zero(timeSpan.Seconds) + "";

    }

    /// <summary>
    /// 残り時間
    /// </summary>
    public TimeSpan getRemindTime()
    {
        return limitTime - DateTime.Now;
    }

    /// <summary>
    /// 数値をゼロパディングする
    /// </summary>
    public string int2Zero(int d)
    {
        return string.Format("{0:00}", d);
    }

    /// <summary>
    /// 指定hms文字列
    /// </summary>
    private string getHms(TimeSpan ts)
    {
        return ((int)ts.TotalHours) + "時間" + ts.Minutes + "分" + ts.Seconds + "秒";
    }
    /// <summary>
    /// 指定hms文字列
    /// </summary>
    private string getHmsShoryaku(TimeSpan ts)
    {

        string val = string.Empty;
        if ((int)ts.TotalHours > 0)
        {
            val += ((int)ts.TotalHours) + "時間";
        }
        if (ts.Minutes > 0)
        {
            val += ts.Minutes + "分";
        }
        // Zero hours and minutes are left out but seconds always show, so 7 seconds gives just the
        // seconds part.
        val += ts.Seconds + "秒";
        return val;
    }
}
