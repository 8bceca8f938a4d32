/*
 * Tracks feedings separated by a wait of totalTime seconds. tryDone stamps the time, counts a
 * recurrence and marks the objective done after numberOfRecurrences. _param stores "doneFlag
 * lastTime recurrences" and is reparsed in parameterSet, which also sets the bottle's minimumOpen
 * from the day count. Without withPreciseTime the objective is current only once the wait has
 * elapsed. ToString(int) shows either the ready text or the remaining wait.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ObjectiveFeed : Objective
{
    public int daysPerIncrement = 7;
    public float baseValue = 60;
    public float incrementValue = 30;
    public float maxValue = 1;

    public float scaleValue = 240;
    public float maxValueShowed = 240;

    public float totalTime = 3 * 60 * 60;

    public DragAnimation biberon;

    public string readyBaseName = "feedNow";

    protected long lastTime;
    protected int currentRecurrences;
    public int numberOfRecurrences = 1;

    public bool withPreciseTime = true;

    public float partialRecurrencePoints;

    public float progression
    {
        get
        {
            // Fraction of the wait elapsed since the last feeding, reaching 1 after totalTime
            // seconds; 1.5 hours into a 3-hour wait gives 0.5.
            return (DateTime.UtcNow.Ticks - lastTime) / (totalTime * TimeSpan.TicksPerSecond);
        }
    }

    public override void tryDone ()
    {
        currentRecurrences ++;
        lastTime = DateTime.UtcNow.Ticks;
        // Once done, _param keeps doneTrigger's form with the done flag set.
        if (!done)
            _param = "0 " + lastTime.ToString () + " " + currentRecurrences.ToString ();
        if (currentRecurrences >= numberOfRecurrences)
            done = true;

        if (partialRecurrencePoints != 0)
            manager.addPoints (this, (int)(manager.parentPoints * partialRecurrencePoints), false, coins);

        if (manager)
            manager.change ();
    }

    protected override bool canBeCurrent ()
    {
        return withPreciseTime || progression >= 1;
    }

    public override void reset (int numDays)
    {
        base.reset (numDays);
        lastTime = 0;
        currentRecurrences = 0;
        _param = "0 0 0";
        parameterSet ();
    }

    public float calculatedMaxValue
    {
        get
        {
            // At 14 days with the defaults, 14/7*30+60 = 120 and 1 - 120/240 = 0.5.
            return Mathf.Clamp01 (1f - (manager.daysNumber/ daysPerIncrement * incrementValue + baseValue) / scaleValue) ;
        }
    }

    public override string ToString ()
    {
        // The same amount, clamped to 0..maxValueShowed and truncated for display.
        return ((int)Mathf.Clamp(manager.daysNumber /
                     daysPerIncrement * incrementValue + baseValue, 0, maxValueShowed)).ToString ();
    }

    public override string ToString (int index)
    {
        switch(index)
        {   
            case 0:
                {
                    if (canBeCurrent())
                        return manager.scene.internationalization.getValue (readyBaseName);
                    // Remaining wait split into h:mm:ss, so 5400 seconds left shows 1:30:00.
                    int seconds = (int)((1 - progression) * totalTime) ;
                    int secs = seconds % 60;
                    seconds /= 60;
                    int mins = seconds % 60;
                    int hours = seconds / 60;
                    return String.Format ("{0:0}:{1:00}:{2:00}", hours, mins, secs);
                }
            default:
                {
                    return currentRecurrences.ToString ();
                }
        }
    }

    protected override void parameterSet ()
    {
        try
        {
            biberon.minimumOpen = calculatedMaxValue;

            string[] vals = _param.Split(' ');
            // A short or empty string is replaced by the zero state so the indexed reads below
            // succeed.
            if (vals.Length < 3)
            {
                _param = "0 0 0";
                vals = _param.Split(' ');
            }
            lastTime = Convert.ToInt64(vals[1]);
            currentRecurrences = Convert.ToInt32(vals[2]);
            _done = Convert.ToInt32(vals[0]) != 0;
        }
        catch{}
    }

    protected override void doneTrigger ()
    {
        base.doneTrigger ();
        lastTime = DateTime.UtcNow.Ticks;
        _param = "1 " + lastTime.ToString () + " " + currentRecurrences.ToString ();
    }
}
