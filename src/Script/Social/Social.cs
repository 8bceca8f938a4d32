/*
 * A singleton MonoBehaviour that initializes the Facebook SDK and runs each social action as a
 * coroutine. The actions are connect, gift, post, invite, app request and score upload, and each
 * coroutine steps through the matching Facebook operation's act() enumeration. Awake registers the
 * instance, loads SocialData from the current scene's data under socialDataString, and initializes
 * or reactivates the SDK. Public entry points call setup() so they work even before Awake has run.
 * Score uploads stamp uploadScoreTime, which FacebookUploadScore later updates through
 * setupScoreCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class Social : MonoBehaviour 
{
	public bool connectAtStart;
	/// <summary>
	/// Timing settings in seconds: 5 * 60f is five minutes and 1 * 60f is one minute.
	/// </summary>
	public float friendsUpdatingEachSeconds = 5 * 60f;
	public float friendsUpdatingAfterFailure = 1 * 60f;
	public float friendsUpdatingStartingSeconds;
	public float retryToSendScoreEachSeconds = 1 * 60f;
	public float requestsUpdatingEachSeconds = 5 * 60f;
	public float requestsUpdatingAfterFailure = 1 * 60f;
	public float requestsUpdatingStartingSeconds;
	public string socialDataString = "social";
	protected bool setupDone;
	protected bool connecting;
	protected bool connectNext;
	protected bool disconnectNext;
	protected bool updatingFriends;
	protected bool updatingRequests;
	/// <summary>
	/// Timestamps are in Time.time seconds, with -1 meaning not yet set.
	/// </summary>
	protected float lastFriendsUpdate = -1;
	protected float lastFriendsUpdateSuccess = -1;
	protected float lastRequestsUpdate = -1;
	protected float lastRequestsUpdateSuccess = -1;
	protected float uploadScoreTime = -1;
	protected int currentScore = -1;
	protected List<Action<bool>> pendingConnections = new List<Action<bool>>();
	protected List<Action<bool>> pendingFriends = new List<Action<bool>>();
	protected List<Action<bool>> pendingRequests = new List<Action<bool>>();
	protected SocialData socialData;
	
	public static Social instance
	{
		get;
		protected set;
	}

    /// <summary>
    /// Success clears the upload time to -1; failure stamps it with the current Time.time.
    /// </summary>
    public void setupScoreCallback(bool success)
    {
        uploadScoreTime = success ? -1 : Time.time;
    }

	public void sendGift(string title, string message, string id, string request, string data = null, Action<bool> result = null)
	{
		StartCoroutine(sendGiftCoroutine(title, message, id, request, data, result));
	}
	
	protected IEnumerator sendGiftCoroutine(string title, string message, string id, string request, string data = null, Action<bool> result = null)
	{
		// Both filter flags are false, so the request goes to id with an empty filter list.
		var operation = new FacebookAppRequest(title, message, id, request, data, result, false, false);
		foreach (object step in operation.act())
			yield return step;
	}

	public void post(string linkCaption, string linkDescription, string linkName, string image, string link, Action<bool> result = null)
	{
		StartCoroutine(sendingPostCoroutine(linkCaption, linkDescription, linkName, image, link, result));
	}
	
	protected IEnumerator sendingPostCoroutine(string linkCaption, string linkDescription, string linkName, string image, string link, Action<bool> result = null)
	{
		var operation = new FacebookPost(linkCaption, linkDescription, linkName, image, link, result);
		foreach (object step in operation.act())
			yield return step;
	}
	
	public void invite(string link, string image, Action<bool> result = null)
	{
		StartCoroutine(inviteCoroutine(link, image, result));
	}
	
	protected IEnumerator inviteCoroutine(string link, string image, Action<bool> result)
	{
		var operation = new FacebookInvite(link, image, result);
		foreach (object step in operation.act())
			yield return step;
	}
	
	public void appRequest(string title, string message, string data = "", Action<bool> result = null, bool invite = false)
	{
		StartCoroutine(appRequestCoroutine(title, message, data, result, invite));
	}

	protected IEnumerator appRequestCoroutine(string title, string message, string data, Action<bool> result, bool invite)
	{
		// An empty id yields no recipient array; invite true limits the audience to people not
		// using the app, and false limits it to app users.
		var operation = new FacebookAppRequest(title, message, string.Empty, null, data, result, invite, !invite);
		foreach (object step in operation.act())
			yield return step;
	}

	protected void Awake()
	{
		// setup() can call Awake early, so this guard stops a later Awake from initializing twice.
		if (setupDone)
			return;
		instance = this;
		setupDone = true;
		// The cast fails if the entry under socialDataString is not a SocialData.
		this.socialData = (SocialData)MySceneManager.getCurrent().data[this.socialDataString].data;
        if (!FB.IsInitialized)
        {
            // After init completes, the app activation is logged, and connectAtStart triggers an
            // automatic login.
            FB.Init(delegate
                {
                    FB.ActivateApp();
                    if (this.connectAtStart)
                        this.connect();
                }
                , OnHideUnity
            );
        }
        else
        {
            FB.ActivateApp();
        }
	}

	protected void OnApplicationPause(bool pauseStatus) 
	{
		// On resume, this initializes the SDK if needed, or else logs an activation; the static
		// delegate is created once and reused.
		if (!pauseStatus)
		{
            if (!FB.IsInitialized)
            {
                if (activateApp == null)
                    activateApp = FB.ActivateApp;
                FB.Init(activateApp);
            }
            else
            {
                FB.ActivateApp();
            }
		}
	}

	static InitDelegate activateApp;
	
	public void uploadScore(int score)
	{
		this.StartCoroutine(this.uploadScoreCoroutine(score));
	}
	
	protected IEnumerator uploadScoreCoroutine(int score)
	{
		this.currentScore = score;
		// Backdates the upload time by one retry interval: at Time.time 100 with a 60 s interval
		// it becomes 40.
		this.uploadScoreTime = Time.time - this.retryToSendScoreEachSeconds;
		var operation = new FacebookUploadScore(score);
		foreach (object step in operation.act())
			yield return step;
	}
	
	public class SocialData : BaseData
	{
		public bool showedConnection;
		public string[] removedAppRequests = new string[0];
		
		protected override void dataStream()
		{	
			this.dataBool(ref this.showedConnection, "showedConnection", false);
			this.dataStringArray(ref this.removedAppRequests, "removedAppRequests", false);
		}
		
		public void addAppRequestToRemoved(string appRequest)
		{
			// Each change copies the array into a List and back into a new array; adding does not
			// check for duplicates.
			List<string> l = new List<string>(this.removedAppRequests);
			l.Add(appRequest);
			this.removedAppRequests = l.ToArray();
		}
		
		public void removeAppRequestToRemoved(string appRequest)
		{
			List<string> l = new List<string>(this.removedAppRequests);
			// List.Remove drops only the first match and does nothing when the value is absent.
			l.Remove(appRequest);
			this.removedAppRequests = l.ToArray();
		}
		
		public bool isAppRequestInRemoved(string appRequest)
		{
			return Array.IndexOf(this.removedAppRequests, appRequest) >= 0;
		}
		
		public void resetRemovedAppRequests()
		{
			this.removedAppRequests = new string[0];
		}
	}
	
	public float lastFriendScoreUpdating()
	{
		return this.lastFriendsUpdateSuccess;
	}
	
	public float lastRequestsUpdating()
	{
		return this.lastRequestsUpdateSuccess;
	}
	
	protected void manageDisconnection()
	{
		
	}
	
	protected void setup()
	{
		// Lets public calls made before Awake still register the instance and initialize the SDK.
		if(!this.setupDone)
			this.Awake();
	}
	
	public bool isInited()
	{
		this.setup();
		return FB.IsInitialized;
	}
	
	// It only work when the connection with the social is already initialized.
	public bool isConnected()
	{
		this.setup();
		return FB.IsLoggedIn;
	}
	
	public bool isConnecting()
	{
		return this.connecting;
	}
	
	public void disconnect()
	{
		this.setup();
		FB.LogOut();
	}
	
	public void connect(Action<bool> result = null)
	{
		this.setup();
		this.StartCoroutine(this.doConnect(result));
	}
	
	public IEnumerator doConnect(Action<bool> result = null)
	{
		var operation = new FacebookConnect(result);
		foreach (object step in operation.act())
			yield return step;
	}

	protected void OnHideUnity(bool isGameShown)
	{
		// Pauses game time while the SDK hides the game, and restores normal speed when the game
		// is shown again.
		Time.timeScale = isGameShown ? 1 : 0;
	}
}
