/*
 * Base behaviour for daily objectives run by an ObjectiveManager. Each objective keeps its saved
 * state as a string in _param; subclasses parse it in parameterSet and rewrite it as progress
 * changes. Being current depends on initialization, activation, the startTime–stopTime window as
 * judged by the manager, not being done, and the activeAfterDays delay since the baby's creation.
 * Setting done from false to true runs doneTrigger, which awards points through trigger, and then
 * the manager is notified.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;

public class Objective : MonoBehaviour
{
    protected string _param = string.Empty;

    public ObjectiveManager manager;
    public ObjectiveShower shower;

    public string objectiveName;

    public bool baseObjective;

    public int startTime;
    public int stopTime;

    public string actionString;

    public ObjectiveGroup group;
    public bool forceChangeAnimation;

    public Renderer[] renderers;
    public TextMesh[] texts;
    public TextMeshPro[] textsPro;
    public FontStroke stroke;

    public bool alwaysActive;
    public bool allDay;
    public bool updatePoints;

    public bool unselectable;
    public bool neverFail;
    public bool triggerDoneIfNotCurrent;

    public int coins;

    public float partialPoints = 1;

    public bool endObjective = true;
    public bool endWithGroup = true;

    public bool withTimeInSync;
    public bool withShouldBeCurrentInSync = true;
    public bool withDoneInShouldBeCurrentInSync = true;

    public string baseNameTitleNotification;
    public string baseNameStringNotification;
    public int notificationId = -1;
    public bool showOnlyAtEnd = true;

    public bool continuous;

    public bool skipPoints;

    [HideInInspector]
    public bool goDone;
    protected bool internallyActived;

    protected BabyStatusData babyStatusData;

    public long activeAfterDays;

    protected bool initialized;

    public string missingDaysFormatter = "objective{0}MissingDays";

    public string babyStatusDataString = "babyStatus";

    protected long elapsedDays
    {
        get
        {
            if (babyStatusData == null)
                babyStatusData = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
            // Whole days since creation, truncated, so 2.9 days count as 2.
            return DateTime.Now.Subtract(babyStatusData.creationTime).Ticks / TimeSpan.TicksPerDay;
        }
    }

    public virtual int weight { get { return 1; } }
    public virtual Objective showedObjective { get { return this; } }

    public virtual void tryDone()
    {
        if (inactive())
            return;

        done = true;
    }

    public virtual void testGoDone(){}

    public virtual bool generable{get{return true;}}

    protected bool triggering;

    protected bool _actived;
    public virtual bool actived {
        get
        {
            // Active only after init and once no longer inactive, unless internallyActived forces
            // it for an internal trigger.
            return ((baseObjective || _actived) && (initialized && !inactive())) || internallyActived;
        }
        set
        {
            // baseObjective objectives stay activated, and the component's enabled state follows
            // the flag.
            _actived = value || baseObjective;
            enabled = _actived;
        }
    }

    protected bool _done;
    public virtual bool done
    {
        get
        {
            testGoDone (); 
            return _done;
        }
        set
        {
            // Ignored when not current, unless triggerDoneIfNotCurrent or manager.doneSetup allows
            // it.
            if(!current && !triggerDoneIfNotCurrent
                && !manager.doneSetup)
                return;
            // updatePoints is true only around doneTrigger, so trigger awards points just for this
            // change.
            updatePoints = true;
            // Only a false-to-true change runs doneTrigger; setting done again just notifies the
            // manager.
            bool triggerTrigger = !_done && value;
            _done = value;
            if(triggerTrigger)
                doneTrigger();
            updatePoints = false;
            if(manager)manager.change();
        }
    }

    public virtual bool failed
    {
        get
        {
            if(neverFail)
                return false;
            // Failed when not done and the stop time is too late, or when the manager already
            // lists it as failed; allDay objectives fail only in that second way.
            return initialized && ((!done && !allDay && manager.tooLate(stopTime)) 
                                   || manager.isObjectiveAlreadyFailed(this));
        }
    }

    public virtual bool current
    {
        get
        {
            return shouldBeCurrent() && canBeCurrent();
        }
    }

    public virtual bool currentForSync
    {
        get
        {
            return (!withShouldBeCurrentInSync || shouldBeCurrentInSync()) && canBeCurrent();
        }
    }

    public virtual long missingDays
    {
        get { 
            return calculateMissingDays ();
        }
    }

    protected long calculateMissingDays()
    {
        // Positive while the delay is running; activeAfterDays 10 with 7 elapsed days leaves 3.
        return activeAfterDays - elapsedDays;
    }

    public void pubblicateMissingDay()
    {
        InternationalizationNamedParameter.setupValue (string.Format(missingDaysFormatter, objectiveName),  missingDays.ToString());
    }

    public virtual bool shouldBeCurrent()
    {
        return initialized && ((baseObjective || _actived) && (alwaysActive || manager.inTime(startTime, stopTime)) && !done && !inactive());
    }

    public virtual bool shouldBeCurrentInSync()
    {
        // Same as shouldBeCurrent, except that withDoneInShouldBeCurrentInSync can drop the
        // not-done check.
        return initialized && ((baseObjective || _actived) && (alwaysActive || manager.inTime(startTime, stopTime))
            && (!withDoneInShouldBeCurrentInSync || !done) && !inactive());
    }

    protected virtual bool canBeCurrent()
    {
        return !inactive() && (!withTimeInSync || (alwaysActive || manager.inTime(startTime, stopTime)));
    }

    public virtual string parameter
    {
        get
        {
            return _param;
        }
        set
        {
            _param = value;
            // Subclasses parse the new string before the manager hears of the change.
            parameterSet();
            if (initialized)manager.change();
        }
    }

    public virtual bool inactive()
    {
        return elapsedDays < activeAfterDays;
    }

    public virtual void reset(int numDays)
    {
        _done = false;
        init();

    }

    public virtual void init()
    {
        initialized = true;
    }

    public virtual void endInitialization()
    {

    }

    public virtual void trigger(bool force = false)
    {
        // With no group, endWithGroup is cleared so group is not read below.
        if(group == null)
            endWithGroup = false;
        // Points are parentPoints scaled by partialPoints. The objective ends on its own or when
        // its group is done, and coins come from itself or from the group.
        if(actived && updatePoints)
            manager.addPoints(this, (int)(manager.parentPoints * partialPoints), endObjective || 
                              (endWithGroup && group.done), !endWithGroup ? coins : group.coins,!skipPoints);
    }

    protected virtual void parameterSet()
    {
    }

    protected virtual void doneTrigger()
    {
        triggering = true;
        trigger();
        triggering = false;
    }

    public virtual string ToString(int index)
    {
        return string.Empty;
    }
}
