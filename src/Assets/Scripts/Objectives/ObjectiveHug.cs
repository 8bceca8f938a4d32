/*
 * Converts hugging time into points. addTime adds seconds while the objective is current, and each
 * change in the whole-point value is added to the manager and saved in _param. The objective is
 * done when the value reaches totalPoints, and parameterSet derives the elapsed time back from a
 * saved value.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveHug : Objective
{
    public float totalTime = 300;
    public float totalPoints = 200;

    protected float currentTime;
    protected int currentValue;

    public override void reset (int numDays)
    {
        if (initialized)
        {
            _param = "0";
            currentValue = 0;
            currentTime = 0;
        }
        base.reset (numDays);
    }

    protected override void parameterSet ()
    {
        try
        {
            currentValue = Convert.ToInt16(_param);
            currentTime = (currentValue * totalTime)/manager.parentPoints/partialPoints;
            _done = currentValue >= totalPoints;
        }
        catch
        {
        }
    }

    public void addTime(float time)
    {
        if (!current || _done || failed)
            return;

        currentTime += time;
        // 150 of 300 seconds, with parentPoints 100 and partialPoints 1, gives 50 points, and only
        // the difference from the last value is added.
        int value = (int)((currentTime/totalTime) * manager.parentPoints * partialPoints);
        if (value != currentValue)
        {
            manager.addPoints (this, value - currentValue, false, coins, true, false);
            currentValue = value;
            _param = currentValue.ToString ();
            _done = currentValue >= totalPoints;
            if (_done)
                manager.addPoints (this, 0, endObjective, coins);
            manager.change (_done);
        }
    }

    protected override void doneTrigger ()
    {
        base.doneTrigger ();
        _param = ((int)totalPoints).ToString ();
    }

    public override string ToString ()
    {
        // Shows the remaining time as m:ss, so 125 seconds left shows 2:05.
        int minuts = (int)(totalTime - currentTime) / 60;
        int seconds= (int)(totalTime - currentTime) % 60;
        return String.Format ("{0}:{1:D2}", minuts, seconds);
    }
}
