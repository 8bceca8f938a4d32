/*
 * A recurring timed objective. Each tryDone counts a recurrence, stamps the time and can award
 * partial points, and the objective is done after numberOfRecurrences. Its parameter stores "done
 * ticks recurrences", and ToString shows either a ready label or the time left in the current
 * period.
 */
using UnityEngine;
using System;

public class ObjectiveWash : Objective {
    public float totalTime = 6.0f * 60.0f * 60.0f;
    public string readyBaseName = "washNow";
    public int numberOfRecurrences = 2;
    protected int currentRecurrences;
    public float partialRecurrencePoints;
    public bool withPreciseTime = true;

    protected long lastTime = 0;
    /// <summary>
    /// Fraction of totalTime since the last stamp: with totalTime at 21600 seconds, 3 hours elapsed
    /// gives 0.5. A lastTime of 0 makes the value very large.
    /// </summary>
    public float progression
    {
        get
        {
            return (DateTime.UtcNow.Ticks - lastTime) / (totalTime * TimeSpan.TicksPerSecond);
        }
    }

    /// <summary>
    /// Saves the new stamp and count only while the objective is not yet done, then asks the
    /// manager to save parameters. partialRecurrencePoints 0.25 with 100 parent points awards 25.
    /// </summary>
    public override void tryDone()
    {
        currentRecurrences++;
        lastTime = DateTime.UtcNow.Ticks;
        if (!done)
        {
            _param = "0 " + lastTime.ToString() + " " + currentRecurrences.ToString();
        }

        if (currentRecurrences >= numberOfRecurrences)
        {
            done = true;
        }

        if (partialRecurrencePoints != 0.0f)
        {
            manager.addPoints(this, (int)(manager.parentPoints * partialRecurrencePoints), false, coins);
        }

        if (manager)
        {
            manager.change();
        }
    }

    /// <summary>
    /// Always true when withPreciseTime is set; otherwise a full period must pass since the last
    /// stamp.
    /// </summary>
    protected override bool canBeCurrent()
    {
        return withPreciseTime || progression >= 1.0f;
    }

    public override void reset(int numDays)
    {
        base.reset(numDays);
        lastTime = 0;
        currentRecurrences = 0;
        _param = "0 0 0";
        parameterSet();
    }

    public override string ToString()
    {
        return ToString(0);
    }

    public override string ToString(int index)
    {
        switch (index)
        {
            case 0:
                {
                    if (canBeCurrent())
                    {
                        return manager.scene.internationalization.getValue(readyBaseName);
                    }
                    // Remaining seconds are split into h:mm:ss; 3725 seconds gives 1:02:05.
                    int seconds = (int)((1.0f - progression) * totalTime);
                    int sec = seconds % 60;
                    seconds = seconds / 60;
                    int min = seconds % 60;
                    int hour = seconds / 60;
                    return string.Format("{0:0}:{1:00}:{2:00}", hour, min, sec);
                }
            default:
                return currentRecurrences.ToString();
        }
    }

    /// <summary>
    /// The fields are done flag, ticks and recurrences. Fewer than three fields resets the value to
    /// "0 0 0"; a parse error is swallowed.
    /// </summary>
    protected override void parameterSet()
    {
        try
        {
            string[] arr = this._param.Split(new char[] { ' ' });
            if (arr.Length < 3)
            {
                _param = "0 0 0";
                arr = this._param.Split(new char[] { ' ' });
            }
            lastTime = Convert.ToInt64(arr[1]);
            currentRecurrences = Convert.ToInt32(arr[2]);
            _done = Convert.ToInt32(arr[0]) != 0;
        }
        catch
        {
        }
    }

    protected override void doneTrigger()
    {
        base.doneTrigger();
        lastTime = DateTime.UtcNow.Ticks;
        _param = "1 " + lastTime.ToString() + " " + currentRecurrences.ToString();
    }
}
