using System.Collections;
using UnityEngine;

// The busy indicator shown while the game waits for a scene, the shop or the cloud sync. It shows after a short
// delay unless the wait is immediate, so that quick waits do not flicker.
public class Wait : MonoBehaviour
{
	public GameObject indicator;
	public float delay = 0.5f;

	public bool waiting { get; protected set; }

	public void startWait(bool immediate = false)
	{
		waiting = true;
		// This cancels a pending showLater, so an earlier delayed show cannot reveal the indicator
		// after a later call.
		StopAllCoroutines();
		if (immediate)
			show(true);
		else
			StartCoroutine(showLater());
	}

	public void stopWait(bool immediate = false)
	{
		waiting = false;
		StopAllCoroutines();
		show(false);
	}

	protected IEnumerator showLater()
	{
		yield return new WaitForSeconds(delay);
		show(waiting);
	}

	protected void show(bool visible)
	{
		if (indicator != null)
			indicator.SetActive(visible);
	}
}
