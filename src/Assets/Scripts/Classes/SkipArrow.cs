/*
 * Waits the given seconds, or stops early once DataSync.atLeastOneLoad is set while
 * skipInLoadingData is on, and then activates every object in activateObjects.
 */
using UnityEngine;
using System.Collections;

public class SkipArrow : MonoBehaviour
{
	public GameObject[] activateObjects;
	public float seconds = 15;
	public bool skipInLoadingData = true;

	protected IEnumerator Start()
	{
		float time = Time.time;
		// A negative seconds value removes the time limit.
		while(!(seconds >= 0 && Time.time - time >= seconds))
		{
			if(skipInLoadingData && DataSync.atLeastOneLoad)
				break;
			yield return null;
		}
		foreach(var obj in activateObjects)
		{
			obj.SetActive(true);
		}
	}
}
