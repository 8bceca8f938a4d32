/*
 * Tracks high-chair sessions separated by a wait of totalTime seconds, and stays inactive until
 * inactiveForDays have passed since the baby's creation. tryDone and failing each count a
 * recurrence and restart the wait, but only tryDone can complete the objective at
 * numberOfRecurrences. _param stores "doneFlag lastTime recurrences"; parameterSet reparses it and
 * doneTrigger rewrites it with the done flag. ToString(int) gives, by index, the timer or ready
 * text, the ready text alone, the count, the days left, and two texts chosen by whether the delay
 * has passed.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveHighChair : Objective
{
    public float totalTime = 6 * 60 * 60; //6 ore
 
    public string readyBaseName = "highChairNow";
    [HideInInspector]
    public int currentRecurrences;
    public int numberOfRecurrences = 2;

    protected long lastTime;

    public bool withPreciseTime = true;

    public int inactiveForDays = 15;

    public float partialRecurrencePoints;

    public string baseStringWhenElapsed;
    public string baseStringWhenNotElapsed;
    public string baseStringWhenElapsed2;
    public string baseStringWhenNotElapsed2;

    public int numberOfRecurrencesForNonGoldUsers = 1;

    public float progression
    {
        get
        {
            return (DateTime.UtcNow.Ticks - lastTime) / (totalTime * TimeSpan.TicksPerSecond);
        }
    }

    public override bool inactive ()
    {
        return elapsedDays < inactiveForDays;
    }

    public override void tryDone ()
    {
        currentRecurrences ++;
        if (!done)
        {
            _param = "0 " + DateTime.UtcNow.Ticks.ToString() + " " + currentRecurrences.ToString ();
            if (currentRecurrences >= numberOfRecurrences)
                done = true;
            // Partial points go only to recurrences that don't complete the objective; the
            // completing one is rewarded through doneTrigger.
            if (partialRecurrencePoints != 0 && !done)
                manager.addPoints(this, (int)(manager.parentPoints * partialRecurrencePoints), done, coins);
        }
        // lastTime is updated even after done, so every call restarts the wait.
        lastTime = DateTime.UtcNow.Ticks;

        if (manager)
            manager.change ();
    }

    /// <summary>
    /// Counts a missed session: it restarts the wait like tryDone but never sets done or awards
    /// points.
    /// </summary>
    public void failing()
    {
        currentRecurrences ++;
        lastTime = DateTime.UtcNow.Ticks;
        if (!done)
        {
            _param = "0 " + lastTime.ToString () + " " + currentRecurrences.ToString ();
        }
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

    public override string ToString ()
    {
        return ToString (0);
    }

    public override string ToString (int index)
    {
        // Days left before activation; zero or less selects the elapsed texts.
        long missingDays = inactiveForDays - elapsedDays;
        bool isElapsed = missingDays <= 0;
        switch (index)
        {   
            case 0:
                {
                    // Nothing is shown once the count equals the target exactly.
                    if (numberOfRecurrences == currentRecurrences)
                        return string.Empty;
                    if (canBeCurrent())
                        return manager.scene.internationalization.getValue (readyBaseName);
                    // Progression 0.75 of a 6-hour wait leaves 5400 seconds, shown as 1:30:00.
                    int seconds = (int)((1 - progression) * totalTime);
                    int secs = seconds % 60;
                    seconds /= 60;
                    int mins = seconds % 60;
                    int hours = seconds / 60;
                    return String.Format ("{0:0}:{1:00}:{2:00}", hours, mins, secs);
                }
            case 1:
                {
                    return manager.scene.internationalization.getValue (readyBaseName);
                }
            case 2:
                {
                    return currentRecurrences.ToString ();
                }
            case 3:
                {
                    return missingDays.ToString();
                }
            case 4:
                {
                    return isElapsed ? baseStringWhenElapsed : baseStringWhenNotElapsed;
                }
            default:
                {
                    return isElapsed ? baseStringWhenElapsed2 : baseStringWhenNotElapsed2;
                }
        }
    }

    protected override void parameterSet ()
    {
        try
        {
            string[] vals = _param.Split(' ');
            // A short or empty string is reset to the zero state so the indexed reads below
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
