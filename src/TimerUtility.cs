/*
 * Splits the time from now until a given date into zero-padded day, hour, minute and second
 * strings, plus the total whole seconds left.
 */
using System;
using UnityEngine;

public class TimerUtility {

    public static TimeStamp GetTimeRemaining(DateTime date)
    {
        DateTime now = DateTime.Now;
        TimeSpan difference = date.Subtract(now);
        TimeStamp timeStamp = new TimeStamp();
        // Keeps its sign, so a past date gives a negative count while every string below falls to
        // "00".
        timeStamp.timeRemaining = (int)difference.TotalSeconds;

        // Days above 9 keep all their digits, so 123 days stays "123". Each later unit is what
        // remains after the larger ones; for example, 1 day 2 h 3 min 4 s gives "01", "02", "03"
        // and "04".
        int days = (int)difference.TotalDays;
        if(days > 9)
        {
            timeStamp.days = days.ToString();
        }
        else if(days > 0)
        {
            timeStamp.days = "0" + days.ToString();
        }
        else
        {
            timeStamp.days = "00";
        }

        int hours = (int)difference.TotalHours - (24 * days);
        if (hours > 9)
        {
            timeStamp.hours = hours.ToString();
        }
        else if (hours > 0)
        {
            timeStamp.hours = "0" + hours.ToString();
        }
        else
        {
            timeStamp.hours = "00";
        }

        int minutes = (int)difference.TotalMinutes - ((24 * 60 * days) + (60 * hours));
        if (minutes > 9)
        {
            timeStamp.minutes = minutes.ToString();
        }
        else if (minutes > 0)
        {
            timeStamp.minutes = "0" + minutes.ToString();
        }
        else
        {
            timeStamp.minutes = "00";
        }

        int seconds = (int)difference.TotalSeconds - ((24 * 3600 * days) + (3600 * hours) + (60 * minutes));
        if (seconds > 9)
        {
            timeStamp.seconds = seconds.ToString();
        }
        else if (seconds > 0)
        {
            timeStamp.seconds = "0" + seconds.ToString();
        }
        else
        {
            timeStamp.seconds = "00";
        }

        return timeStamp;
    }
}

public class TimeStamp
{
    public string days, hours, minutes, seconds;
    public int timeRemaining;
}
