using System.Collections;
using UnityEngine;

// Frees the assets nothing uses any more, once the objects destroyed this frame are gone.
public class Destroyer : MonoBehaviour
{
	public void cleanMemory()
	{
		// Unity cannot start a coroutine on an inactive object, so an inactive Destroyer frees
		// nothing.
		if (gameObject.activeInHierarchy)
			StartCoroutine(clean());
	}

	protected IEnumerator clean()
	{
		yield return null;
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
}
