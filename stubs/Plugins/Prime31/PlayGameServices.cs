// Stand-in for Prime31's Play Game Services, a sign-in and leaderboard server: not signed in until a test's own
// call (PlayGameServices.testSignIn) signs in; the leaderboards keep the scores submitted to them, and the other
// players' scores a test's own call (PlayGameServices.testScore) adds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
	public enum GPGLeaderboardTimeScope { AllTime = 3 }

	public class GPGScore
	{
		public long rank;
		public string formattedRank, formattedScore, displayName, playerId;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
		public static event Action<string, string> submitScoreFailedEvent;
		public static event Action<List<GPGScore>> loadScoresSucceededEvent;
		public static event Action<string, string> loadScoresFailedEvent;

		internal static void authenticated(string playerId, string error)
		{
			if (error == null) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId); }
			else if (authenticationFailedEvent != null) authenticationFailedEvent(error);
		}
		internal static void submitted(string leaderboardId, string error)
		{
			if (error == null) { if (submitScoreSucceededEvent != null) submitScoreSucceededEvent(leaderboardId, new Dictionary<string, object>()); }
			else if (submitScoreFailedEvent != null) submitScoreFailedEvent(leaderboardId, error);
		}
		internal static void loaded(string leaderboardId, List<GPGScore> scores, string error)
		{
			if (error == null) { if (loadScoresSucceededEvent != null) loadScoresSucceededEvent(scores); }
			else if (loadScoresFailedEvent != null) loadScoresFailedEvent(leaderboardId, error);
		}
	}

	public static class PlayGameServices
	{
		const string notSignedIn = "Not signed in to Play Game Services";
		static string account, player, name;
		static Dictionary<string, Dictionary<string, KeyValuePair<string, long>>> boards = new Dictionary<string, Dictionary<string, KeyValuePair<string, long>>>();

		// Only a test calls this: the player's account on the device, which the game's sign-in then uses.
		public static void testSignIn(string playerId, string displayName) { account = playerId; name = displayName; }

		public static void attemptSilentAuthentication() { authenticate(); }
		public static void authenticate()
		{
			player = account;
			GPGManager.authenticated(player, player == null ? notSignedIn : null);
		}
		public static bool isSignedIn() { return player != null; }
		public static void signOut() { player = null; }

		// Only a test calls this: a player's best score, sent from their own device.
		public static void testScore(string leaderboardId, string playerId, string displayName, long score)
		{
			Dictionary<string, KeyValuePair<string, long>> board;
			if (!boards.TryGetValue(leaderboardId, out board)) boards[leaderboardId] = board = new Dictionary<string, KeyValuePair<string, long>>();
			KeyValuePair<string, long> old;
			if (!board.TryGetValue(playerId, out old) || old.Value < score) board[playerId] = new KeyValuePair<string, long>(displayName, score);
		}

		public static void submitScore(string leaderboardId, long score)
		{
			if (player != null) testScore(leaderboardId, player, name, score);
			GPGManager.submitted(leaderboardId, player == null ? notSignedIn : null);
		}

		public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
		{
			Dictionary<string, KeyValuePair<string, long>> board;
			boards.TryGetValue(leaderboardId, out board);
			// timeScope, isSocial and personalWindow are ignored, so every score on the board
			// comes back ranked best first. Play Game Services instead narrows the list by time
			// span and social circle, or to the window around the player.
			List<GPGScore> scores = (board ?? new Dictionary<string, KeyValuePair<string, long>>()).OrderByDescending(p => p.Value.Value)
				.Select((p, i) => new GPGScore { rank = i + 1, formattedRank = (i + 1).ToString(), formattedScore = p.Value.Value.ToString(), displayName = p.Value.Key, playerId = p.Key })
				.ToList();
			GPGManager.loaded(leaderboardId, scores, player == null ? notSignedIn : null);
		}
	}
}
