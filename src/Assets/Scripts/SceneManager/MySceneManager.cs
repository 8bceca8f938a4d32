/*
 * Long-lived manager that swaps one additively loaded scene for another and schedules local
 * notifications. A load first asks the current scene to fade out, waits for its completeDisabled
 * call, then unloads and destroys it and frees unused assets. It then loads the next scene and
 * waits until that scene's SwapScene registers through sceneLoaded. The new scene is parented
 * under this object, enabled and told to swap. Start sets up the first scene, notifications and
 * the shadow quality level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;


public class MySceneManager : MonoBehaviour {

    public SwapScene firstScene;

    public string clientId;
    public string clientIdGold;

    public DataSync dataSync;



	/// <summary>
	/// Static, so getCurrent and the static notification helpers can reach the scene without an
	/// instance. It is set in Awake and by sceneLoaded.
	/// </summary>
	protected static SwapScene current;

	/// <summary>
	/// Name of the additively loaded scene, unloaded on the next load. It is null for the first
	/// scene, which is therefore not unloaded by name.
	/// </summary>
	protected string sceneLoadedString;

	protected SwapScene realSceneLoaded;

	/// <summary>
	/// Set by completeDisabled when the outgoing scene finishes fading out.
	/// </summary>
	protected bool unloaded;
	/// <summary>
	/// Set by reloadAndForceUpdate so that the next load calls dataSync.forceUpdate once.
	/// </summary>
	protected bool forceUpdate;


	public string playGamesDataString = "playGames";
	public string gameDataString = "game";
    public string touchManager = "TouchManager";

    public int shadowQualitySetting = 2;
    public int notShadowQualitySetting = 7;


	public static MySceneManager getManager() {
		return UnityEngine.Object.FindObjectOfType(typeof(MySceneManager)) as MySceneManager;
	}

	/// <summary>
	/// Until a scene has registered, falls back to any SwapScene found in the loaded scenes.
	/// </summary>
	public static SwapScene getCurrent() {
		if (current != null) {
			return current;
		} else {
			return UnityEngine.Object.FindObjectOfType<SwapScene>();
		}
	}

	public void preLoadScene(string scene) {

	}

	/// <summary>
	/// Starting a new load cancels an unfinished one; both calls use the string name, so
	/// StopCoroutine matches it.
	/// </summary>
	public void loadScene(string next) {
		StopCoroutine("loadSceneCoroutine");
		StartCoroutine("loadSceneCoroutine", next);
	}

    public void startDataSync(bool force = false)
    {
        if (dataSync != null)
        {
            dataSync.startDataSync(force);

        }
    }
	
	protected IEnumerator loadSceneCoroutine(string next) {
		// With no current scene there is nothing to fade out, so the wait below is skipped.
		unloaded = current == null;
		if (current != null) {
            current.exitSwap();
		}
		while (!unloaded) {
			yield return null;
		}

		if (sceneLoadedString != null) {
			SceneManager.UnloadScene(sceneLoadedString);
		}
		sceneLoadedString = null;

		if (current != null) {
			Destroy(current.gameObject);
		}
		current = null;

		// Waits for unused assets to be unloaded before collecting garbage and loading the next
		// scene.
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();

        if (forceUpdate)
        {
            dataSync.forceUpdate();
            forceUpdate = false;
        }

        yield return SceneManager.LoadSceneAsync(next, LoadSceneMode.Additive);

		sceneLoadedString = next;
		// current is set again when the new scene's SwapScene.Awake calls sceneLoaded.
		while (current == null) {
			yield return null;
		}

		current.transform.parent = transform;
        current.gameObject.SetActive(true);

        // Enabling runs SwapScene.OnEnable, which does not swap while a manager exists, so swap is
        // called explicitly here.
        current.enabled = true;
        current.swap();
	}

	public void reload() {
		loadScene(current.sceneName);
	}



    /// <summary>
    /// The forced update runs partway through the reload, after the old scene is unloaded and
    /// before the new one loads.
    /// </summary>
    public void reloadAndForceUpdate() {
        forceUpdate = true;
        reload();
    }
	public void completeDisabled() {
		unloaded = true;
	}
	
	public void sceneLoaded(SwapScene scene) {
		current = scene;
	}

	public bool isSceneLoaded(string scene) {
		return scene == current.sceneName;
	}

    public void removeScenes() {
    }

	protected void Awake() {
		current = firstScene;
	}

	protected static bool notificationsInitialized;
    /// <summary>
    /// Initialises the notification plugin and cancels every pending notification; the static flag
    /// makes this happen once per run.
    /// </summary>
    public static void initializeNotifications() {
        if (notificationsInitialized) { return; }

        UTNotifications.Manager.Instance.Initialize(false, 0, false);
        if (notificationsInitialized) { return; }
        notificationsInitialized = true;
        
        UTNotifications.Manager.Instance.CancelAllNotifications();
	}

	/// <summary>
	/// Translates title and text through the current scene's internationalization before
	/// scheduling.
	/// </summary>
	public static void addInternationalizedWeeklyNotification(int secondsInTheDay, int shiftDays, int id, string title, string text) {
		InternationalizationBase i18n = getCurrent ().internationalization;
		title = i18n.getValue(title);
		text = i18n.getValue (text);
		MySceneManager.addWeeklyNotification (secondsInTheDay, shiftDays, id, title, text);
	}

	/// <summary>
	/// secondsInTheDay 72000 means 20:00 today; if that time has passed, it moves to tomorrow.
	/// shiftDays are then added, and the notification repeats every 604800 seconds, which is one
	/// week.
	/// </summary>
	public static void addWeeklyNotification(int secondsInTheDay, int shiftDays, int id, string title, string text) {
		MySceneManager.initializeNotifications ();
		DateTime date = DateTime.Today.AddSeconds (secondsInTheDay);
		if (date < DateTime.Now) {
			date = date.AddDays (1);
		}
		date = date.AddDays (shiftDays);
		UTNotifications.Manager.Instance.ScheduleNotificationRepeating (date, 7 * 24 * 60 * 60, 
			title, text, id, null, "defaultprofile");
	}

	public static void addInternationalizedDailyNotification(int secondsInTheDay, int id, string title, string text) {
		InternationalizationBase i18n = getCurrent ().internationalization;
		title = i18n.getValue(title);
		text = i18n.getValue (text);
        MySceneManager.addDailyNotification(secondsInTheDay, id, title, text);
	}

    /// <summary>
    /// Uses the same rule for the first time as the weekly version, without a shift, and repeats
    /// every 86400 seconds.
    /// </summary>
    public static void addDailyNotification(int secondsInTheDay, int id, string title, string text){
        MySceneManager.initializeNotifications();

        DateTime date = DateTime.Today.AddSeconds(secondsInTheDay);
        if (date < DateTime.Now)
        {
            date = date.AddDays(1);
        }
        UTNotifications.Manager.Instance.ScheduleNotificationRepeating(date, 24 * 60 * 60,
            title, text, id, null, "defaultprofile");
    }

	protected void Start() {
        // Created here because scenes under a manager skip creating their own touch manager.
        Instantiate(Resources.Load(touchManager) as GameObject);

        initializeNotifications();

		(getCurrent().data[playGamesDataString].data as PlayGames.PlayGamesData).connected = true;
		(getCurrent().data[playGamesDataString].data as PlayGames.PlayGamesData).change();
		if (clientId != string.Empty) {
			PlayGames.firstSetup(clientIdGold);
		}

        // The first scene was registered in Awake, so it is faded in directly without a load.
        current.swap();

        setupShadows();
	}


    /// <summary>
    /// With no argument, applies the saved shadow setting. With a value, saves it and reports the
    /// change first. The quality levels used come from the two fields, 2 and 7 by default.
    /// </summary>
    public void setupShadows(bool? shadows = null)
    {
        GameData g = getCurrent().data[gameDataString].data as GameData;
        bool withShadows = false;
        if (!shadows.HasValue)
        {
            withShadows = g.withShadows;
        }
        else
        {
            withShadows = shadows.Value;
            g.withShadows = withShadows;
            g.change();
        }
        QualitySettings.SetQualityLevel(withShadows ? shadowQualitySetting : notShadowQualitySetting, true);
    }

}
