/*
 * On Awake, schedules seven weekly notifications, one per weekday, each with a randomly picked
 * title and text pair, internationalized or not according to the flag.
 */
using System;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class AddDailyNotification : MonoBehaviour
{
    /// <summary>
    /// Ids are id + day * weekId; for example, id 5 gives 5, 1000005, up to 6000005, so each day
    /// gets its own id.
    /// </summary>
    public int weekId = 1000000;
    public int seconds;
    public int id;
    public string[] titles;
    public string[] texts;
    public bool internationalize = true;
    /// <summary>
    /// Static, so all instances draw from one generator.
    /// </summary>
    protected static System.Random random = new System.Random();

    public void setupNotifications()
    {
        for(int day = 0; day < 7; day++)
        {
            // The index stays below the shorter array's length, so title j and text j always form
            // a pair.
            int j = random.Next() % Mathf.Min(titles.Length, texts.Length);

            if(internationalize)
                MySceneManager.addInternationalizedWeeklyNotification(seconds, day, id + day * weekId, titles[j], texts[j]);
            else
                MySceneManager.addWeeklyNotification(seconds, day, id + day * weekId, titles[j], texts[j]);
        }
    }

    protected void Awake()
    {
        setupNotifications();
    }
}
