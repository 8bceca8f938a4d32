/*
 * On fade-in, sends startDataSync with the force flag up the hierarchy. It reaches MySceneManager
 * once the scene is parented under it.
 */
using UnityEngine;
using System.Collections;

public class StartStopAutoSyncInFade : SwapSceneAction {

    public bool force = true;

    protected override IEnumerator fadeIn()
    {
        SendMessageUpwards("startDataSync", force, SendMessageOptions.DontRequireReceiver);

        yield return null;
    }
}
