/*
 * Chains diaper-change objectives. Each one picks a random time in its window, and reset moves the
 * next diaper's window to begin after this one's duration before resetting it too. A diaper stops
 * being current, and counts as failed, once the next diaper's startTime is too late. setupDiaper
 * hands the diaper to the baby's DiaperCheck, marking it dirty when not done, or passes it on to
 * the next diaper when this one has failed.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveDiaper : Objective
{
    public int startInitTime;
    public int stopInitTime;
    public int duration;

    public ObjectiveDiaper nextDiaper;

    public Transform baby;
    public DiaperConfigurator diaperConfigurator;

    protected int currentTime;

    protected DiaperCheck diaperCheck;

    public override void reset (int numDays)
    {
        System.Random r = new System.Random ();
        base.reset (numDays);
        currentTime = r.Next (startInitTime, stopInitTime);
        _param = "0 " + currentTime.ToString ();
        if (nextDiaper != null)
        {
            // Only the lower bound moves, so the next random time is drawn from currentTime +
            // duration up to its own stopInitTime.
            nextDiaper.startInitTime = currentTime + duration;
            nextDiaper.reset (numDays);
        }
    }

    public bool inTime
    {
        get
        {
            if (failed)
                return false;
            if (!manager.tooLate (currentTime))
                return false;
            // Requires the random time to have passed and no later diaper to be done, failed or in
            // time; because it reads nextDiaper.inTime, the check recurses down the chain.
            if (nextDiaper != null)
                if (nextDiaper.done || nextDiaper.failed || nextDiaper.inTime)
                    return false;
            return current;
        }
    }

    protected override void parameterSet ()
    {
        try
        {
            string[] paras = _param.Split(' ');
            currentTime = Convert.ToInt32(paras[1]);
            _done = Convert.ToInt32(paras[0]) != 0;
        }
        catch
        {
        }
    }

    protected override void doneTrigger ()
    {
        base.doneTrigger ();
        _param = "1 0";
    }

    public override bool failed
    {
        get
        {
            if (nextDiaper == null)
                return base.failed;
            return base.failed || manager.tooLate(nextDiaper.startTime);
        }
    }

    public override bool current
    {
        get
        {
            if (nextDiaper == null)
                return base.current;
            return base.current && !manager.tooLate(nextDiaper.startTime);
        }
    }

    // Hands the diaper to the baby's DiaperCheck, which shows it when the baby is observed.
    public override void endInitialization ()
    {
        diaperCheck = baby.GetComponentInChildren<DiaperCheck> ();
        if (actived && diaperCheck.objective == null)
            setupDiaper ();
    }

    public void setupDiaper()
    {
        diaperCheck.objective = this;
        if (current || nextDiaper == null)
            diaperCheck.dirty = !done;
        else if(failed)
            nextDiaper.setupDiaper ();
        
        enabled = false;
        if (diaperConfigurator != null)
            diaperConfigurator.act ();
    }

}
