/*
 * Posts the player's score to the Graph API's /me/scores endpoint, which needs the publish_actions
 * permission. It reports the outcome to Social.setupScoreCallback both when not authorized and
 * when the request returns.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

internal class FacebookUploadScore : FacebookWriteOperation
{
	private readonly int _score;

	public FacebookUploadScore(int score)
	{
		_score = score;
	}

	protected override string[] permissions
	{
		get { return new[] {"publish_actions" }; }
	}

	protected void callback(IGraphResult result)
	{
		isDoingOperation = false;
		// Success means the result has no error; failure makes Social store the current time in
		// uploadScoreTime, and success resets it to -1.
		bool good = string.IsNullOrEmpty(result.Error);
		Debug.Log("FB: Score " + good);
		Social.instance.setupScoreCallback(good);
	}

	protected override void operation()
	{
		isDoingOperation = true;
		if(!isAuthorized())
		{
			isDoingOperation = false;
			Debug.Log("FB: Score unauthorized");
			Social.instance.setupScoreCallback(false);
			return;
		}
		FB.API("/me/scores", HttpMethod.POST, callback,
		       new Dictionary<string, string>() { { "score", _score.ToString() }});
	}
}
