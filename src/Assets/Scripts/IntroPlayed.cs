using UnityEngine;

public class IntroPlayed : MonoBehaviour {

	/// <summary>
	/// Set by the first instance that starts and never cleared here.
	/// </summary>
	public static bool played;

	// Use this for initialization
	protected void Start () {
	
		played = true;
	}
}
