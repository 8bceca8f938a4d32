/*
 * During a scene's fade-in, enables every listed component and then yields null once.
 */
using UnityEngine;
using System.Collections;

public class EnableComponentsInFade : SwapSceneAction {

    public MonoBehaviour[] components;

    protected override IEnumerator fadeIn()
    {
        foreach (MonoBehaviour c in components)
        {
            c.enabled = true;

        }
        yield return null;
    }

}
