/*
 * Models a recurring illness stored as five space-separated fields in _param: days until the
 * illness, current disease index, the tick at which the cure ends, a thermometer flag, and the
 * disease being cured. Each getter parses one field and falls back to a default when it is missing
 * or unreadable. reset counts the days down and picks a new disease. startDone starts a timed
 * cure, and parameterSet completes the objective once that time has passed, awarding points
 * through doneTrigger. The objective is active only while the countdown is zero.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class IllnessObjective : Objective
{
    public int minDays;
    public int maxDays;

    public int minDaysForSureIllness;

    protected System.Random r = new System.Random();

    public string withoutIllnessBaseName;
    public string curedBaseName;
    public string notInCureBaseName;
    public string notWithPatologyBaseName;

    public string[] patologiesBaseNames;

    public int secondsForCure = 30 * 60; // 30 minuti

    protected void setParam(int daysToIllness, int currentDisease, long healtyAtTicks, bool termometerGiven
    , int curingDisease)
    {
        _param = daysToIllness + " " + currentDisease + " " + healtyAtTicks + " " + (termometerGiven ? 1 : 0) 
        + " " + curingDisease;
    }

    public int daysToIllness
    {
        get
        {
            try
            {
                return Convert.ToInt32(_param.Split(' ')[0]);
            }
            catch
            {
                return -1;
            }
        }
    }

    public int currentDisease
    {
        get
        {
            try
            {
                return Convert.ToInt32(_param.Split(' ')[1]);
            }
            catch
            {
                return 0;
            }
        }
    }

    public long healtyAtTicks
    {
        get
        {
            try
            {
                // A non-negative disease means no cure is running, so the stored tick is ignored;
                // startDone and doneTrigger set the disease to -1.
                if(currentDisease >= 0)
                    return -1;
                return Convert.ToInt64(_param.Split(' ')[2]);
            }
            catch
            {
                return -1;
            }
        }
    }

    public bool termometerGiven
    {
        get
        {
            try
            {
                return Convert.ToInt32(_param.Split(' ')[3]) != 0;
            }
            catch
            {
                return false;
            }
        }
        set
        {
            setParam(daysToIllness, currentDisease, healtyAtTicks, value, curingDisease);
        }
    }

    public int curingDisease
    {
        get
        {
            try
            {
                return Convert.ToInt32(_param.Split(' ')[4]);
            }
            catch
            {
                return 0;
            }
        }
    }

    public float progression
    {
        get
        {
            // The remaining seconds divided by secondsForCure give the fraction still left; with
            // 1800 seconds and 600 remaining, progression is 1 - 600/1800 ≈ 0.67.
            if (daysToIllness == 0 && !done && healtyAtTicks >= 0)
                return Mathf.Clamp01(1f - (healtyAtTicks - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond / (float)secondsForCure);
            return 0;
        }
    }

    public override void reset(int numDays)
    {
        base.reset(numDays);
        if (numDays < 0)
            return;

        int newCurrentDisease = r.Next(patologiesBaseNames.Length);
        // Before minDaysForSureIllness the countdown is reduced by the days passed. While it is
        // negative, random intervals of minDays to maxDays are added: 2 days left minus 5 passed
        // gives -3, and adding 4 gives 1. From that day on, the illness starts at once.
        int newDaysToIllness = numDays < minDaysForSureIllness ? daysToIllness - numDays : 0;
        while (newDaysToIllness < 0)
            newDaysToIllness += r.Next(minDays, maxDays + 1);

        setParam(newDaysToIllness, newCurrentDisease, -1, false, newCurrentDisease);
    }

    protected override void parameterSet()
    {
        try
        {
            // Done only on the illness day, with no disease, and with either the cure time reached
            // or no cure tick stored.
            _done = daysToIllness == 0 && currentDisease < 0 &&
                    (DateTime.UtcNow.Ticks >= healtyAtTicks || healtyAtTicks < 0);
            // A finished timed cure is rewarded here; internallyActived makes actived true so that
            // trigger awards the points.
            if (_done && healtyAtTicks >= 0)
            {
                updatePoints = true;
                internallyActived = true;
                doneTrigger();
                internallyActived = false;
                updatePoints = false;
            }
        }
        catch { }
    }

    public void startDone()
    {
        if (healtyAtTicks >= 0)
            return;

        // Starts the cure by clearing the disease and setting its end to now plus secondsForCure,
        // 1800 seconds ahead by default.
        setParam(0, -1, DateTime.UtcNow.Ticks + secondsForCure * TimeSpan.TicksPerSecond, termometerGiven, curingDisease);
        manager.change();
    }

    protected override void doneTrigger()
    {
        base.doneTrigger();
        setParam(0, -1, -1, termometerGiven, curingDisease);
    }

    public override bool inactive()
    {
        return !(daysToIllness == 0);
    }

    public override string ToString(int index)
    {
        switch (index)
        {
            case 0:
                {
                    if (inactive())
                        return manager.scene.internationalization.getValue(withoutIllnessBaseName);
                    if (done)
                        return manager.scene.internationalization.getValue(curedBaseName);
                    if (healtyAtTicks < 0)
                        return manager.scene.internationalization.getValue(notInCureBaseName);
                    // Remaining time as h:mm:ss, so 3725 seconds shows 1:02:05.
                    long seconds = (long)((1f - progression) * secondsForCure);
                    long secs = seconds % 60;
                    seconds /= 60;
                    long mins = seconds % 60;
                    long hours = seconds / 60;
                    return String.Format("{0:0}:{1:00}:{2:00}", hours, mins, secs);
                }
            default:
                {
                    if (currentDisease < 0 || currentDisease >= patologiesBaseNames.Length)
                        return manager.scene.internationalization.getValue(notWithPatologyBaseName);
                    return manager.scene.internationalization.getValue(patologiesBaseNames[currentDisease]);
                }
        }
    }
}
