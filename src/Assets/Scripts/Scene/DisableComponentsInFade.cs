/*
 * During a scene's fade-out, disables every listed component in the action's first step, then
 * yields once.
 */
using UnityEngine;
using System.Collections;


public class DisableComponentsInFade : SwapSceneAction {

    public MonoBehaviour[] components;

    protected override IEnumerator fadeOut()
    {
        foreach (MonoBehaviour c in components)
        {
            c.enabled = false;
        }
		yield return null;
    }

}
