/*
 * Base class for the steps SwapScene runs during scene fades. fade forwards each value yielded by
 * fadeIn or fadeOut, and level chooses which group the step runs in. The default fadeIn and
 * fadeOut each yield null once.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;




[RequireComponent(typeof(SwapScene))]
public abstract class SwapSceneAction : MonoBehaviour {

    public float level;
    public float priority;

	
	protected SwapScene _swapScene;
	/// <summary>
	/// Caches the SwapScene on the same object, which RequireComponent ensures is present.
	/// </summary>
	public SwapScene swapScene {
		get {
			if (_swapScene == null) {
				_swapScene = GetComponent<SwapScene>();
			}
			return _swapScene;
		}
	}


	public virtual IEnumerator fade(bool isFadeIn) {

        // Subclasses that override fade itself, such as FadeScene, bypass fadeIn and fadeOut.
        IEnumerator e = (isFadeIn) ? fadeIn() : fadeOut();
        while (e.MoveNext())
        {
            yield return e.Current;
        }

	}

    protected virtual IEnumerator fadeIn()
    {
		yield return null;
    }

    protected virtual IEnumerator fadeOut()
    {
		yield return null;
    }
}
