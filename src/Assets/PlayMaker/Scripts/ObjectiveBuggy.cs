/*
 * Counts buggy runs per day and saves the count as _param. The objective is marked done once the
 * count reaches numberOfRunsToCompleteObjective. endInitialization consumes a pending
 * BuggyMover.end result: it adds that result's points and coins to the scene data, records one
 * run, and clears the result so it is counted only once.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveBuggy : Objective
{   
    protected ObjectsData objectsData;
    public string objectsDataString = "objects";

    public int numberOfRunsToCompleteObjective = 2;
    public int numberOfNormalRuns = 2;

    public float partialRecurrencePoints;

    public int timesInTheDay { get; protected set; }

    public bool canRun
    {
        get
        {
            // Premium users may keep running after the normal daily limit; with numberOfNormalRuns
            // 2, a third run is refused unless premium is set.
            return timesInTheDay < numberOfNormalRuns || objectsData.premium;
        }
    }

    protected void Start()
    {
        SwapScene scene = SwapScene.GetScene(null);
        objectsData = scene.data[objectsDataString].data as ObjectsData;
        babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;
    }


    public override void tryDone ()
    {
        timesInTheDay ++;
        _param = timesInTheDay.ToString ();
        if (!done && numberOfRunsToCompleteObjective <= timesInTheDay)
            done = true;

        if (partialRecurrencePoints != 0)
            manager.addPoints (this, (int)(manager.parentPoints * partialRecurrencePoints), false, coins);
        
        if(manager)
            manager.change ();
    }

    public override void reset (int numDays)
    {
        base.reset (numDays);
        timesInTheDay = 0;
        _param = "0";
        parameterSet ();
    }

    public override string ToString ()
    {
        // Caps the shown count at the target, so 3 runs with a target of 2 show "2".
        if (timesInTheDay > numberOfRunsToCompleteObjective)
            return numberOfRunsToCompleteObjective.ToString ();
        return timesInTheDay.ToString ();
    }

    protected override void parameterSet ()
    {
        try
        {
            timesInTheDay = Convert.ToInt32(_param);
            _done = numberOfRunsToCompleteObjective <= timesInTheDay;
        }
        catch{}
    }

    public override void endInitialization ()
    {
        base.endInitialization ();
        if (BuggyMover.end == null)
            return;

        // Loads the scene data here when Start has not run yet.
        if (objectsData == null)
            Start ();

        babyStatusData.parentPoints += BuggyMover.end.points;
        objectsData.winCoins += BuggyMover.end.coins;
        tryDone ();
        babyStatusData.change ();
        objectsData.change ();
        BuggyMover.end = null;
    }
}
