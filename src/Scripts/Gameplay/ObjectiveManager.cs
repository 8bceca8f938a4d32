/*
 * Runs the daily objective cycle. It gathers every Objective component under this object and
 * splits them into fixed ones, which are always current, and dynamic ones, which are drawn by
 * weight. Their names, parameters and failed state are kept in a persisted ObjectiveData.
 * initialize must run first and calls load once: load restores the saved state, rerolls the set
 * when the day counter has moved, and starts the reveal coroutine. After that, Update rerolls on
 * each later day boundary. Objectives report progress through addPoints, which awards points and
 * coins and queues reveals that objectiveShower plays one at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ObjectiveManager : MonoBehaviour {
    /// <summary>
    /// Record of the objective day. dataStream saves the date, the parameters, the day counter and
    /// the current and failed name lists; secondsToChangeDay and showObjectives live only in
    /// memory.
    /// </summary>
    public class ObjectiveData : BaseData
    {
        /// <summary>
        /// One queued reveal: the objective to show and whether its coin element is visible.
        /// </summary>
        public struct ShowObjectiveStruct
        {
            public Objective objective;
            public bool coins;
        }

        /// <summary>
        /// Reference timestamp from which daysNumber counts elapsed game days.
        /// </summary>
        public DateTime date = DateTime.Now;
        /// <summary>
        /// Maps each objective name to that objective's parameter string, and is rebuilt by the
        /// manager's change.
        /// </summary>
        public Dictionary<string, string> objectives = new Dictionary<string, string>();
        /// <summary>
        /// The daysNumber value at the last reroll; when it differs from daysNumber, a new day has
        /// begun.
        /// </summary>
        public int currentDay;
        public string[] currentObjectives = new string[0];
        public string[] failedObjectives = new string[0];
        /// <summary>
        /// Seconds after midnight at which a new day starts; the manager copies it in during load.
        /// </summary>
        public int secondsToChangeDay;
        public bool loaded;
        public List<ShowObjectiveStruct> showObjectives = new List<ShowObjectiveStruct>();

        public void changeDays(int days)
        {
            // Moves the reference date by whole days; for example, days = 2 shifts it 48 hours
            // later, so daysNumber drops by 2.
            date = date.Add(new TimeSpan(24 * days, 0, 0));
        }

        public void reset()
        {
            date = DateTime.Now;
            objectives = new Dictionary<string, string>();
            currentDay = 0;
            currentObjectives = new string[0];
        }

        public int daysNumber
        {
            get
            {
                // Finds the last day boundary at or before date: midnight of date plus
                // secondsToChangeDay, stepped back one day when that lies after date. With a
                // 4-hour boundary and a date at 02:00, changer becomes 04:00 of the previous day;
                // if now is 05:00 of the same day as date, 25 hours have passed and the result is
                // 1.
                DateTime changer = date.Date.AddSeconds(secondsToChangeDay);
                if (changer > date)
                {
                    changer = changer.Add(new TimeSpan(-24, 0, 0));
                }

                // TimeSpan.Days truncates, so only whole 24-hour spans count.
                return (DateTime.Now - changer).Days;
            }
        }

        public void updateCurrentDay()
        {
            currentDay = daysNumber;
        }

        /// <summary>
        /// The order and keys here define the saved layout. loaded is true only when a non-empty
        /// current list was read back, and load uses it to decide whether to draw a first set.
        /// </summary>
        protected override void dataStream()
        {
            dataDateTime(ref date, "date");
            dataStringDictionary(ref objectives, "objectives");
            dataInt(ref currentDay, "lastDay");
            dataStringArray(ref currentObjectives, "currentObjectives");
            dataStringArray(ref failedObjectives, "failedbjectives");
            loaded = currentObjectives.Length != 0;
        }

        public enum Entry
        {
            DaysNumber
        }

        public string ToString(Entry entry, SwapScene scene)
        {
            switch (entry)
            {
                case Entry.DaysNumber:
                    return daysNumber.ToString();
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Set before load runs, so the initialize calls reached inside load and change return at once.
    /// </summary>
    protected bool initialized;
    public SwapScene scene;
    public string objectiveDataName = "objectives";
    public string babyStatusDataName = "babyStatus";
    public string objectsDataName = "objects";
    public Transform baby;
    public GenerateChildren generateChildren;
    /// <summary>
    /// Day boundary in seconds after midnight; the default is four hours.
    /// </summary>
    public int secondsToChangeDay = 4 * 60 * 60;
    /// <summary>
    /// How many dynamic objectives generate tries to draw each day.
    /// </summary>
    public int dynamicNumber = 2;
    public int happyPoints = 50;
    public int parentPoints = 100;
    public int extraHappyPoints = 100;
    public int extraParentPoints = 200;
    /// <summary>
    /// Objectives finished through addPoints since the last load.
    /// </summary>
    protected int currentCompleted;
    public float rescanFailedObjectivesTime = 10.0f;
    protected CharacterBase characterBase;
    [HideInInspector]
    public List<Objective> fixedObjectives = new List<Objective>();
    [HideInInspector]
    public List<Objective> dynamicObjectives = new List<Objective>();
    /// <summary>
    /// Raised only around the loops that turn pending goDone flags into done.
    /// </summary>
    [HideInInspector]
    public bool doneSetup;
    protected ObjectiveData data;
    /// <summary>
    /// Keeps the reveal coroutine from being started more than once.
    /// </summary>
    protected bool firstStart = true;
    [HideInInspector]
    public List<Objective> currentDynamicObjectives = new List<Objective>();
    public float secondsBeforeShowing = 2.0f;
    public FullscreenFade[] fades;
    /// <summary>
    /// While this is set, queued reveals wait.
    /// </summary>
    [HideInInspector]
    public bool showBlocked;
    protected ObjectsData objectsData;
    [HideInInspector]
    public List<Objective> currentObjectives;
    [HideInInspector]
    public Dictionary<string, Objective> objectives;

    public void pubblicateMissingDays()
    {
        SendMessage("pubblicateMissingDay");
    }

    /// <summary>
    /// Collects the names of failed current objectives and sorts and deduplicates them, so the
    /// comparison does not depend on list order. It writes them back and marks data changed only
    /// when the set differs from the saved one.
    /// </summary>
    protected void updateFailedObjectives()
    {
        List<string> failedObjectives = new List<string>();
        foreach (Objective objective in this.currentObjectives)
        {
            if (objective.failed)
            {
                failedObjectives.Add(objective.objectiveName);
            }
        }

        string[] arr = failedObjectives.OrderBy(x => x).Distinct().ToArray();
        if (!data.failedObjectives.SequenceEqual(arr))
        {
            data.failedObjectives = arr;
            data.change();
        }
    }

    protected System.Collections.IEnumerator rescanFailedObjectivesCoroutine()
    {
        // Waits one frame before the first scan, then rescans every rescanFailedObjectivesTime
        // seconds for as long as the coroutine runs.
        yield return null;
        while (true)
        {
            updateFailedObjectives();
            yield return new WaitForSeconds(rescanFailedObjectivesTime);
        }
    }
    protected void rescanFailedObjectives()
    {
        StopCoroutine("rescanFailedObjectivesCoroutine");
        StartCoroutine(rescanFailedObjectivesCoroutine());
    }

    public int daysNumber
    {
        get
        {
            return data.daysNumber;
        }
    }

    /// <summary>
    /// Returns false until data is loaded. After that it checks the name against the saved failed
    /// list, which generate clears on each new day.
    /// </summary>
    public bool isObjectiveAlreadyFailed(Objective objective)
    {
        if (data == null)
        {
            return false;
        }

        return data.failedObjectives.Contains(objective.objectiveName);
    }

    protected void load()
    {
        // The saved records must already exist in the scene under these names; the as casts give
        // null for a record of another type.
        this.data = scene.data[objectiveDataName].data as ObjectiveData;
        this.objectsData = this.scene.data[objectsDataName].data as ObjectsData;
        this.objectives = new Dictionary<string, Objective>();
        // Passing true includes inactive children. The name index and the fixed and dynamic lists
        // all come from this one walk, with baseObjective choosing the list. A later duplicate
        // name replaces the earlier index entry, but both objectives stay in the lists.
        foreach (Objective objective in GetComponentsInChildren<Objective>(true))
        {
            objectives[objective.objectiveName] = objective;
            if (objective.baseObjective)
            {
                fixedObjectives.Add(objective);
            }
            else
            {
                dynamicObjectives.Add(objective);
            }
        }
        currentObjectives = new List<Objective>();
        data.secondsToChangeDay = secondsToChangeDay;
        // Restores each saved parameter whose objective still exists; when the day has changed
        // since the save, only continuous objectives keep theirs.
        foreach (KeyValuePair<string, string> e in data.objectives)
        {
            if (!objectives.ContainsKey(e.Key))
            {
                continue;
            }
            Objective objective = objectives[e.Key];
            if (data.currentDay != data.daysNumber && !objective.continuous)
            {
                continue;
            }
            objective.parameter = e.Value;
            currentObjectives.Add(objective);
        }
        // Reactivates the saved current set by name, skipping names no longer present, and has
        // each one check whether it is already complete.
        foreach (string e in data.currentObjectives)
        {
            if (objectives.ContainsKey(e))
            {
                Objective objective = objectives[e];
                currentObjectives.Add(objective);
                objective.actived = true;
                if (!objective.baseObjective)
                {
                    currentDynamicObjectives.Add(objective);
                }
                objective.testGoDone();
            }
        }

        data.secondsToChangeDay = secondsToChangeDay;
        foreach (Objective objective in GetComponentsInChildren<Objective>(true))
        {
            objective.init();
        }
        // With no saved current set, a first set is drawn. Otherwise the day gap is passed on to
        // each objective's reset; for example, saved day 3 and daysNumber 5 give generate(2).
        if (!data.loaded)
        {
            generate(0);
        }
        else if (data.daysNumber != data.currentDay)
        {
            generate(data.daysNumber - data.currentDay);
        }

        // Pending goDone flags become done only inside the doneSetup window.
        this.doneSetup = true;
        foreach (Objective objective in currentObjectives)
        {
            if (objective.goDone && !objective.done)
            {
                objective.goDone = false;
                objective.done = true;
            }
        }
        this.doneSetup = false;

        // With setup finished, the failed scan restarts, every objective is told initialization
        // has ended, and the parameters are saved.
        currentCompleted = 0;
        rescanFailedObjectives();
        foreach (Objective objective in GetComponentsInChildren<Objective>(true))
        {
            objective.endInitialization();
        }
        change(true);

        if (firstStart)
        {
            StartCoroutine(objectiveShower());
            firstStart = false;
        }
    }

    /// <summary>
    /// True while any fullscreen fade has a positive factor; reveals are held back during fades.
    /// </summary>
    protected bool getFade()
    {
        foreach (FullscreenFade fade in fades)
        {
            if (fade.factor > 0.0f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits secondsBeforeShowing, then loops forever, playing queued reveals in order.
    /// </summary>
    protected System.Collections.IEnumerator objectiveShower()
    {
        yield return new WaitForSeconds(secondsBeforeShowing);

        while (true)
        {
            // A reveal starts only when, on two frames in a row, the queue is non-empty, input is
            // at its base state, no fade is running and showing is not blocked. Any failed check
            // resets step to 0, so one clear frame is not enough.
            int step = 0;
            while (step < 2)
            {
                while (!data.showObjectives.Any() ||
                    !scene.inputStack.isInBasecondition() || getFade() || showBlocked)
                {
                    step = 0;
                    yield return null;
                }

                if (step++ == 0)
                {
                    yield return null;
                }
            }

            // Takes the oldest entry, copies its coin flag onto the shower, removes it from the
            // queue and starts the shower. The loop then polls the shower's terminated flag before
            // taking the next entry.
            ObjectiveData.ShowObjectiveStruct elem = data.showObjectives[0];
            Objective next = elem.objective;
            next.shower.showCoins = data.showObjectives[0].coins;

            data.showObjectives.RemoveAt(0);
            next.shower.show();
            while (!next.shower.terminated)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Draws the day's set: all fixed objectives plus up to dynamicNumber dynamic ones, each picked
    /// with odds set by its weight.
    /// </summary>
    protected void generate(int days)
    {
        System.Random r = new System.Random();
        currentObjectives = new List<Objective>();
        currentDynamicObjectives = new List<Objective>();
        int n = dynamicNumber;
        List<Objective> weightObjectives = new List<Objective>();
        // A new day starts with no failed objectives.
        data.failedObjectives = new string[0];
        foreach (Objective gen in dynamicObjectives)
        {
            gen.actived = false;
            gen.reset(days);
            // Each dynamic objective is listed weight times, so weight 3 against weight 1 makes
            // the first three times as likely to land early in the shuffle; weight 0 leaves it
            // out.
            for (int i = 0; i < gen.weight; i++)
            {
                weightObjectives.Add(gen);
            }
        }
        foreach (Objective gen in fixedObjectives)
        {
            gen.actived = false;
            currentObjectives.Add(gen);
            gen.reset(days);
        }

        // Sorting by a random key shuffles the weighted list. Later copies of an objective already
        // picked are skipped through actived, and unselectable ones are skipped too. Because n is
        // checked only after a pick, dynamicNumber 0 still yields one dynamic objective when any
        // is eligible.
        foreach (Objective gen in weightObjectives.OrderBy(x => r.Next()).Where(x => x.generable))
        {
            if (gen.actived)
            {
                continue;
            }

            if (gen.unselectable)
            {
                continue;
            }

            currentObjectives.Add(gen);
            currentDynamicObjectives.Add(gen);
            gen.actived = true;
            if (--n <= 0)
            {
                break;
            }
        }

        // Saving the names and stamping currentDay stops Update from regenerating until the next
        // boundary.
        data.currentObjectives = currentObjectives.Select(x => x.objectiveName).ToArray();
        data.updateCurrentDay();
        change();
        doneSetup = true;
        foreach (Objective objective in currentObjectives)
        {
            if (objective.goDone)
            {
                objective.goDone = false;
                objective.done = true;
            }
        }
        doneSetup = false;
    }

    /// <summary>
    /// Entry point that is safe to call repeatedly; Update, change, addPoints and inTime all go
    /// through it, and only the first call runs load.
    /// </summary>
    public void initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        this.characterBase = baby.GetComponentInChildren<CharacterBase>();
        load();
    }

    /// <summary>
    /// Rebuilds the saved parameter map from every registered objective, not only the current ones.
    /// With changeData false, the map is updated without marking data changed.
    /// </summary>
    public void change(bool changeData = true)
    {
        initialize();
        data.objectives = new Dictionary<string, string>();
        foreach (KeyValuePair<string, Objective> pair in objectives)
        {
            data.objectives[pair.Key] = pair.Value.parameter;
        }

        if (changeData)
        {
            data.change();
        }
    }

    /// <summary>
    /// Every frame, rerolls when the day counter passes the saved day. generate stamps currentDay,
    /// so this fires once per boundary.
    /// </summary>
    protected void Update()
    {
        initialize();
        if (data != null && data.currentDay != data.daysNumber)
        {
            generate(data.daysNumber - data.currentDay);
        }
    }

    /// <summary>
    /// Set during the scan of current objectives, so any addPoints reached while they are queried
    /// returns at once.
    /// </summary>
    protected bool inAddPoints = false;
    /// <summary>
    /// Awards progress from an objective. Points always go to parent points; end also grants
    /// happyPoints, counts a completion and adds coins. The extra bonus is added only when
    /// addExtraPoints is true and every current objective is done, inactive or marked skipPoints.
    /// With changeData false, neither record is marked changed.
    /// </summary>
    public void addPoints(Objective caller, int points, bool end, int coins, bool addExtraPoints = true, bool changeData = true)
    {
        if (inAddPoints)
        {
            return;
        }

        if (data == null)
        {
            data = scene.data[objectiveDataName].data as ObjectiveData;
        }

        if (caller.shower != null)
        {
            if (!caller.showOnlyAtEnd || end)
            {
                // The coin flag is the caller's addExtraPoints value, queued before the scan below
                // may clear it.
                ObjectiveData.ShowObjectiveStruct elem = new ObjectiveData.ShowObjectiveStruct { objective = caller, coins = addExtraPoints };
                data.showObjectives.Add(elem);
            }
        }

        initialize();
        BabyStatusData babyStatus = scene.data[babyStatusDataName].data as BabyStatusData;
        babyStatus.parentPoints += points;

        if (end)
        {
            babyStatus.happyPoints += happyPoints;
            currentCompleted++;
            objectsData.winCoins += coins;
            if (changeData)
            {
                this.objectsData.change();
            }
        }

        inAddPoints = true;
        // A single unfinished objective that still counts for points cancels the bonus.
        foreach (Objective objective in currentObjectives)
        {
            if (!objective.done && !objective.inactive() && !objective.skipPoints)
            {
                addExtraPoints = false;
                break;
            }
        }
        inAddPoints = false;

        if (addExtraPoints)
        {
            babyStatus.parentPoints += extraParentPoints;
            babyStatus.happyPoints += extraHappyPoints;
        }

        if (changeData)
        {
            babyStatus.change();
        }
    }

    /// <summary>
    /// Delegates to generateChildren after making sure setup has run.
    /// </summary>
    public bool inTime(int start, int stop)
    {
        initialize();
        return generateChildren.inTime(start, stop);
    }

    /// <summary>
    /// Decides whether stop has passed in a game day that starts at secondsToChangeDay, using the
    /// seconds value from generateChildren. With the boundary at 14400 and stop at 79200, values
    /// below 14400 or above 79200 are late. With stop at 7200, which falls after midnight, only
    /// values between 7200 and 14400 are late.
    /// </summary>
    public bool tooLate(int stop)
    {
        float seconds = generateChildren.getSeconds(false);
        if (stop > secondsToChangeDay)
        {
            return seconds < secondsToChangeDay || seconds > stop;
        }

        return seconds < secondsToChangeDay && seconds > stop;
    }
}
