/*
 * Schedules a calming objective at a random time and marks it done when calm is called while it is
 * current. Its state is saved in _param as a done flag followed by a time.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveCry : Objective
{
    public int startInitTime;
    public int stopInitTime;
    public int duration;

    protected int currentTime;

    public override void reset (int numDays)
    {
        System.Random r = new System.Random ();
        base.reset (numDays);
        // Next excludes its upper bound, so the time lies in [startInitTime, stopInitTime), and
        // the window then runs duration seconds past it.
        currentTime = r.Next (startInitTime, stopInitTime);
        _param = "0 " + currentTime.ToString ();
        startTime = currentTime;
        stopTime = currentTime + duration;
    }

    protected override void parameterSet ()
    {
        try
        {
            string[] paras = _param.Split(' ');
            currentTime = Convert.ToInt32(paras[1]);
            _done = Convert.ToInt32(paras[0]) >= 1;
        }
        catch
        {
        }
    }

    public void calm(float time)
    {
        if (!current || _done || failed)
            return;

        done = true;
    }

    protected override void doneTrigger ()
    {
        base.doneTrigger ();
        _param = "1 0";
    }
}
