/*
 * Counts crawling runs, saving the count as _param and marking the objective done once it reaches
 * numberOfRunsToCompleteObjective. Partial points are awarded only on runs at or past that target.
 * Scene ObjectsData is loaded lazily, and premium users may keep running after done. ToString(int)
 * gives the days left before activation, a text chosen by whether that delay has passed, or the
 * capped run count.
 */
using UnityEngine;
using System;

[Serializable]
public class ObjectiveCrawling : Objective
{
    protected ObjectsData objectsData;
    public string objectsDataString = "objects";

    public int numberOfRunsToCompleteObjective = 2;

    public float partialRecurrencePoints;

    public int timesInTheDay { get; protected set; }

    public string baseStringWhenNotElapsed = string.Empty;
    public string baseStringWhenElapsed = string.Empty;

    public bool canRun
    {
        get
        {
            if (objectsData == null)
                objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;

            // With a target of 2, a third run is allowed only for premium users.
            return timesInTheDay < numberOfRunsToCompleteObjective || objectsData.premium;
        }
    }

    public override void tryDone ()
    {
        timesInTheDay ++;
        _param = timesInTheDay.ToString ();
        {
            // True on every run from the target onward, so later premium runs also add partial
            // points.
            bool triggering = numberOfRunsToCompleteObjective <= timesInTheDay;
            if (!done && triggering)
                done = true;
            if (manager && partialRecurrencePoints != 0)
                if(triggering)
                    manager.addPoints (this, (int)(manager.parentPoints * partialRecurrencePoints), false, coins);

            if (manager)
                manager.change ();
        }
    }

    public override void reset (int numDays)
    {
        base.reset (numDays);
        timesInTheDay = 0;
        _param = "0";
        parameterSet ();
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

    public override bool shouldBeCurrentInSync ()
    {
        if (objectsData == null)
            objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
        // Premium users stay current in sync even after the objective is done.
        return base.shouldBeCurrentInSync() && (objectsData.premium || !done);
    }

    public override string ToString (int index)
    {
        // activeAfterDays 10 with 7 elapsed days gives "3"; at 0 or below, index 0 is empty.
        long missingDays = activeAfterDays - elapsedDays;
        bool isElapsed = missingDays <= 0;
        switch(index)
        {   
            case 0:
                {
                    if (isElapsed)
                        return string.Empty;

                    return missingDays.ToString();
                }
            case 1:
                {
                    return isElapsed ? baseStringWhenElapsed : baseStringWhenNotElapsed;
                }
            default:
                {
                    if (timesInTheDay > numberOfRunsToCompleteObjective)
                        return numberOfRunsToCompleteObjective.ToString ();
                    return timesInTheDay.ToString ();
                }
        }
    }
}
