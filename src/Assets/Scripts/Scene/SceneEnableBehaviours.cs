/*
 * On scene fade-in, enables every listed behaviour in a single step, then yields null once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SceneEnableBehaviours : SwapSceneAction {

    public MonoBehaviour[] behaviours;

    protected override IEnumerator fadeIn()
    {

        foreach (MonoBehaviour c in behaviours)
        {
            c.enabled = true;
        }

        yield return null;
    }
}
