/*
 * Handles a rating prompt's buttons. Rate opens the store page for the current platform. Rate and
 * decline both store the app version and clear the reminder, and remind-later stores the current
 * time as a binary date string. Every choice then goes back from the prompt box.
 */
using UnityEngine;

public class RateAction : MonoBehaviour {
	
	public ActionType action;
	public TextBoxShower shower;
	public string iOSNormalID;
	public string iOSGoldID;
	public string androidRatingURI = "http://play.google.com/store/apps/details?id={0}";
	public string iOSRatingURI = "itms://itunes.apple.com/us/app/apple-store/{0}?mt=8";

	public enum ActionType{
		Rate,
		DontRate,
		RemindsLater
	}

	protected void ActionSelected(){
		if (action == ActionType.Rate)
			Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? string.Format(iOSRatingURI, iOSGoldID) : string.Format(androidRatingURI, Application.bundleIdentifier));
		switch (action) {
		case ActionType.Rate:
		case ActionType.DontRate:
			PlayerPrefs.SetString("lastRatedVersion", Application.version);
			PlayerPrefs.DeleteKey("remindRate");

			break;
		case ActionType.RemindsLater:
			PlayerPrefs.SetString("remindRate", System.DateTime.Now.ToBinary().ToString() );
			break;
		}

		BackStack.getBackStack().goBack(shower);
	}
}
