 /*
  * Signs in to Google Play Games through the Prime31 plugin, submits parent, happiness and
  * combined scores, and loads the general leaderboard's top ranks plus the player's own rank.
  * Awake wires the plugin events once, and the handlers only set completion flags, error text or
  * counters; each coroutine starts a plugin call and polls those flags every frame. The operation
  * flag makes connect, sendPoints and refreshLeaderboard take turns, while changingState counts
  * connects and disconnects in progress. After a successful submit, pendingScoreCoroutine
  * resubmits the last scores after a delay and keeps retrying until a resubmission succeeds.
  */
 using UnityEngine;
using System.Collections;
using System;
using Prime31;
using System.Collections.Generic;

public class PlayGames : MonoBehaviour {
	[Serializable]
	public class PlayGamesData: BaseData {
		public bool connected;

		public PlayGamesData() {
		}

		protected override void dataStream() {
			dataBool(ref connected, "connectAtStart", true);
		}
	}

	public string clientIdStandard;
	public string clientIdGold;
	/// <summary>
	/// currentLeaderboard gets leaderboardSize+1 slots so that ranks 1 to leaderboardSize index it
	/// directly.
	/// </summary>
	public int leaderboardSize=10;

	public string parentPointsLeaderboardStandard="parent points";
	public string happinessPointsLeaderboardStandard="happiness points";
	public string generalLeaderboardStandard="general";

	public string parentPointsGameCenterLeaderboardStandard="parent_points";
	public string happinessPointsGameCenterLeaderboardStandard="happiness_points";
	public string generalGameCenterLeaderboardStandard="general";


	public string parentPointsLeaderboardGold="parent points";
	public string happinessPointsLeaderboardGold="happiness points";
	public string generalLeaderboardGold="general";

	public string parentPointsGameCenterLeaderboardGold="parent_points";
	public string happinessPointsGameCenterLeaderboardGold="happiness_points";
	public string generalGameCenterLeaderboardGold="general";

	public string clientId {
		get {
			return clientIdGold;
		}
	}

	public string parentPointsLeaderboard {
		get {
			return parentPointsLeaderboardGold;
		}
	}

	public string happinessPointsLeaderboard {
		get {
			return happinessPointsLeaderboardGold;
		}
	}

	public string generalLeaderboard {
		get {
			return generalLeaderboardGold;
		}
	}

	public string parentPointsGameCenterLeaderboard {
		get {
			return parentPointsGameCenterLeaderboardGold;
		}
	}

	public string happinessPointsGameCenterLeaderboard {
		get {
			return happinessPointsGameCenterLeaderboardGold;
		}
	}

	public string generalGameCenterLeaderboard {
		get {
			return generalGameCenterLeaderboardGold;
		}
	}

	public LeaderboardEntry[] leaderboard {
		get;
		private set;
	}

	[NonSerialized] public float pendingScoreTime=30.0f;
	[NonSerialized] public float updateTime=30.0f;

	[NonSerialized] public string playGamesDataString="playGames";
	[NonSerialized] public string babyStatusDataString="babyStatus";

	/// <summary>
	/// Stays -1 until loaded scores include the signed-in user's id.
	/// </summary>
	[NonSerialized] public long playerPosition=-1;

	protected PlayGamesData playGamesData;
	protected LeaderboardEntry[] currentLeaderboard;

	protected int changingState;
	protected bool operation;

	protected bool initialized;
	protected string userId;
	protected string error;
	protected bool completed;
	protected bool completedHappiness;
	protected bool completedParent;
	/// <summary>
	/// Counts finished leaderboard loads, successes and failures alike; refreshLeaderboard waits
	/// for 1 and then 2.
	/// </summary>
	protected int numericCompleted;

	protected bool pendingScore;
	protected bool setupPendingScore;
	protected long parentScore;
	protected long happinessScore;

	protected static bool iosAuthenticated;
	protected static bool iosAuthenticating;
	protected static string iosAuthenticatedError=string.Empty;

	protected bool started;

	public static bool firstSetupDone;
	/// <summary>
	/// The latest values win: calls made during the wait overwrite them, so at most one send goes
	/// out per updateTime seconds.
	/// </summary>
	protected bool inSendTimedPoints;
	protected bool pendingTimedPoints;
	protected long pendingTimedParentPoints;
	protected long pendingTimedHappyPoints;

	#region Unity-callbacks
	/// <summary>
	/// The initialized guard lets connect, disconnect, sendPoints and refreshLeaderboard call this
	/// again without subscribing the plugin events twice.
	/// </summary>
	protected void Awake() {
		if (initialized)
			return;
		GPGManager.authenticationSucceededEvent += authenticationCallback;
		GPGManager.authenticationFailedEvent += failedCallback;

		GPGManager.submitScoreSucceededEvent += submitScoreCallback;
		GPGManager.submitScoreFailedEvent += submitScoreFailedCallback;

		GPGManager.loadScoresSucceededEvent += loadScoresCallback;
		GPGManager.loadScoresFailedEvent += loadScoresFailedCallback;

		leaderboard=null;

		initialized = true;
	}

	/// <summary>
	/// Turns the saved connected flag on, signs in with the interactive fallback and submits the
	/// stored baby-status points, ignoring any errors. started is set before that submit because
	/// sendPoints refuses to run while it is false.
	/// </summary>
	protected IEnumerator Start() {
		SwapScene scene=MySceneManager.getCurrent();
		playGamesData = scene.data[playGamesDataString].data as PlayGamesData;
		playGamesData.connected = true;
		playGamesData.change();

		if(clientId!=string.Empty && playGamesData.connected) {
			BabyStatusData babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;
			yield return StartCoroutine(connect((string err) => {
			}, true));
			started=true;
			sendPoints(babyStatusData.parentPoints, babyStatusData.happyPoints);
		}
		started=true;

		playGamesData.change();
	}
	#endregion

	#region firstSetup-functions
	public static void firstSetup(string cid) {
		if(firstSetupDone) {
			return;
		}

		firstSetupDone=true;
	}
	#endregion

	#region Connection-disconnection
	public IEnumerator connect(Action<string> err, bool force=false) {
		Awake();

		firstSetup(clientId);

		// Waits while another connect holds operation, or while an iOS sign-in is running.
		while((isChangingState() && operation) || iosAuthenticating) {
			yield return null;
		}

		changingState++;
		operation=true;

		completed=false;

		PlayGameServices.attemptSilentAuthentication();
		while(!completed)
			yield return null;

		// With force, the interactive sign-in follows when the silent one failed or left the
		// player signed out.
		if(force) {
			if(error!=null || !isConnected()) {
				completed=false;
				PlayGameServices.authenticate();
				while(!completed)
					yield return null;
			}
		}

		operation=false;

		if(error!=null || !isConnected()) {
			// A failure without a message is reported as an empty string, because callers such as
			// pendingScoreCoroutine treat null as success.
			err(error!=null? error : string.Empty);
		}
		else {
			SendMessageUpwards("startDataSync", false, SendMessageOptions.DontRequireReceiver);
			// On success, err is handed to refreshLeaderboard, which calls it with null when
			// loading worked.
			yield return StartCoroutine("refreshLeaderboard", err);
		}

		changingState--;
	}

	public IEnumerator disconnect() {
		Awake();
		// The count goes up before the wait, so the loop waits until this is the only state change
		// left; a value of 2 means a connect is still running.
		changingState++;
		while(changingState > 1 || operation || iosAuthenticating) {
			yield return null;
		}

		PlayGameServices.signOut();

		changingState--;
	}
	#endregion

	#region sendPoints
	public void sendTimedPoints(long parentPoints, long happyPoints) {
		pendingTimedPoints=true;
		pendingTimedParentPoints=parentPoints;
		pendingTimedHappyPoints=happyPoints;
		if(!inSendTimedPoints) {
			inSendTimedPoints=true;
			StartCoroutine(sendTimedPointsCoroutine());
		}
	}

	protected IEnumerator sendTimedPointsCoroutine() {
		while(pendingTimedPoints) {
			pendingTimedPoints=false;
			sendPoints(pendingTimedParentPoints, pendingTimedHappyPoints);
			// A value that arrives during this wait is sent on the next pass; otherwise the loop
			// ends.
			yield return new WaitForSeconds(updateTime);
		}
		inSendTimedPoints=false;
	}
	#endregion

	#region Simple-tests
	public bool isConnected() {
		return PlayGameServices.isSignedIn();
	}

	public bool isChangingState() {
		return changingState!=0;
	}
	#endregion

	#region Communication-functions
	public void sendPoints(long parentPoints, long happinessPoints) {
		StartCoroutine(sendPoints(parentPoints, happinessPoints, (string err) => {
		}));
	}

	public IEnumerator sendPoints(long parentPoints, long happinessPoints, Action<string> err) {
		// Until Start has finished, submissions are refused with an empty error.
		if(!started) {
			err(string.Empty);
			yield break;
		}

		Awake();
		while(operation) {
			yield return null;
		}

		if(!isConnected()) {
			err(string.Empty);
			yield break;
		}

		operation=true;
		error=null;
		// The three submissions run in order. terminateScore sets completedParent or
		// completedHappiness from the leaderboard id, and sets completed for any other id, which
		// here is the general board.
		completed=completedHappiness=completedParent=false;

		PlayGameServices.submitScore(parentPointsLeaderboard, parentPoints);
		while(!completedParent)
			yield return null;


		PlayGameServices.submitScore(happinessPointsLeaderboard, happinessPoints);
		while(!completedHappiness)
			yield return null;

		// The general board gets the sum; for example, 120 parent and 80 happiness points submit
		// 200.
		PlayGameServices.submitScore(generalLeaderboard, parentPoints + happinessPoints);
		while(!completed)
			yield return null;

		if(error==null) {
			parentScore=parentPoints;
			happinessScore=happinessPoints;
			// A successful submit arms the delayed resubmission only once, and a negative
			// pendingScoreTime turns it off.
			if(!pendingScore && pendingScoreTime>=0.0f) {
				pendingScore=true;
				StartCoroutine("pendingScoreCoroutine");
			}
		}
		else {
			StopCoroutine("pendingScoreCoroutine");
			pendingScore=false;
		}
		setupPendingScore=false;
		operation=false;
		err(error);
	}

	/// <summary>
	/// The buffer is created only when none is being filled, so both loads in refreshLeaderboard
	/// merge into one array, which is set back to null after publishing.
	/// </summary>
	protected void normalizeLeaderboard() {
		if(currentLeaderboard!=null)
			return;
		currentLeaderboard=new LeaderboardEntry[leaderboardSize+1];
		for(int i=0; i<leaderboardSize+1; i++) {
			currentLeaderboard[i].loaded=false;
		}
	}

	public IEnumerator refreshLeaderboard(Action<string> err) {
		Awake();

		playerPosition=-1;
		while(operation) {
			yield return null;
		}

		if(!isConnected()) {
			err(string.Empty);
			yield break;
		}

		operation=true;
		numericCompleted=0;
		normalizeLeaderboard();
		// The two loads differ only in the last flag, and loadScoresCallback merges both results
		// into currentLeaderboard.
		PlayGameServices.loadScoresForLeaderboard(generalLeaderboard, GPGLeaderboardTimeScope.AllTime, false, false);
		while(numericCompleted<1)
			yield return null;

		PlayGameServices.loadScoresForLeaderboard(generalLeaderboard, GPGLeaderboardTimeScope.AllTime, false, true);
		while(numericCompleted<2)
			yield return null;

		// leaderboard is replaced only while error is still null; otherwise the previous array is
		// kept.
		operation=false;
		if(error==null)
			leaderboard=currentLeaderboard;
		currentLeaderboard=null;
		err(error);
	}

	protected static void gameCenterPlayerAuthenticated() {
		iosAuthenticatedError=null;
		iosAuthenticated=true;
		iosAuthenticating=false;
	}

	protected static void gameCenterPlayerFailedToAuthenticate(string error) {
		iosAuthenticatedError=error;
		iosAuthenticated=false;
		iosAuthenticating=false;
	}

	protected void authenticationCallback(string uId) {
		// Copying pendingScore makes a sign-in cut short the pending coroutine's wait.
		setupPendingScore=pendingScore;
		userId=uId;
		completed=true;
		error=null;
	}

	protected void failedCallback(string e) {
		completed=true;
		error=e!=null? e : string.Empty;
	}

	protected void terminateScore(string leaderboardId) {
		if(leaderboardId==parentPointsLeaderboard) {
			completedParent=true;
		}
		else if(leaderboardId==happinessPointsLeaderboard) {
			completedHappiness=true;
		}
		else {
			completed=true;
		}
	}

	protected void gameCenterReportScoreFailed(string e) {
		error=e;
		numericCompleted++;
	}

	protected void gameCenterReportScoreFinished(string c) {
		numericCompleted++;
	}

	protected void submitScoreCallback(string leaderboardId, Dictionary<string, object> metadata) {
		terminateScore(leaderboardId);
	}

	protected void submitScoreFailedCallback(string leaderboardId, string e) {
		terminateScore(leaderboardId);
		// Keeps the first failure message across the three submits; a null message becomes empty
		// so that error stays non-null.
		error=error!=null? error : e!=null? e : string.Empty;
	}

	protected void loadScoresCallback(List<GPGScore> points) {
		numericCompleted++;
		normalizeLeaderboard();
		foreach(GPGScore score in points) {
			// Ranks 1 to leaderboardSize fill their own slot only if it is still empty. The
			// signed-in player's score is always written, to its rank slot or to slot
			// leaderboardSize when it ranks outside that range. For example, with size 10 and the
			// player ranked 25, i stays 10 and playerPosition becomes 25.
			int i=leaderboardSize;
			bool _set=false;
			if(score.rank<=leaderboardSize && score.rank>=1) {
				i=(int) score.rank;
				if(!currentLeaderboard[(int) score.rank].loaded) {
					_set=true;
				}
			}

			if(score.playerId==userId) {
				playerPosition=(long) score.rank;
				_set=true;
			}

			if(_set) {
				currentLeaderboard[i]=new LeaderboardEntry((long) score.rank, score.formattedRank, score.displayName, score.formattedScore);
			}
		}
	}

	protected void gameCenterRetrieveScoresFailed(string e) {
		numericCompleted++;
		error=error==null? e!=null? e : string.Empty : error;
	}

	protected void loadScoresFailedCallback(string leaderboardId, string e) {
		numericCompleted++;
		// A null message becomes empty, and an earlier error is kept.
		error=error==null? e!=null? e : string.Empty : error;
	}

	/// <summary>
	/// Each pass waits pendingScoreTime seconds, or until a sign-in sets setupPendingScore, then
	/// waits for connects and disconnects to finish. It reconnects only when signed out with
	/// connected on, refreshes the leaderboard, and resubmits the last successful scores;
	/// pendingScore, and with it the loop, ends once that submit returns no error.
	/// </summary>
	protected IEnumerator pendingScoreCoroutine() {
		yield return null;

		while(pendingScore) {
			float time=Time.time;
			while(Time.time-time<pendingScoreTime && !setupPendingScore) {
				yield return null;
			}
			while(isChangingState()) {
				yield return null;
			}

			bool success=isConnected();

			if(!isConnected() && playGamesData.connected) {
				yield return StartCoroutine(connect((string err) => {
					success=(err==null);
				}, true));
			}

			if(success) {
				yield return StartCoroutine(refreshLeaderboard((string err) => {
					success=(err==null);
				}));
			}

			if(success) {
				yield return StartCoroutine(sendPoints(parentScore, happinessScore, (string err) => {
					pendingScore=(err!=null);
				}));
			}

			if(!pendingScore)
				break;
			// When a sign-in interrupted the wait, the saved connected flag is turned back on.
			if(setupPendingScore) {
				setupPendingScore=false;
				if(!playGamesData.connected) {
					playGamesData.connected=true;
					playGamesData.change();
				}
			}
		}
	}
	#endregion

	#region Utility-classes
	[Serializable]
	public struct LeaderboardEntry {
		public string position;
		public string name;
		public string points;
		public long numericPosition;
		/// <summary>
		/// The constructor sets this to true, so slots that were never filled keep the default
		/// false.
		/// </summary>
		public bool loaded;

		public LeaderboardEntry(long numPos, string pos, string n, string p) {
			numericPosition=numPos;
			position=pos;
			name=n;
			points=p;
			loaded=true;
		}
	}
	#endregion
}
