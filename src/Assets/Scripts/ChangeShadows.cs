/*
 * Turns shadow casting on or off for every renderer in the assigned list.
 */
using UnityEngine;

public class ChangeShadows : MonoBehaviour
{
    public Renderer[] renderers;

    public void castShadows(bool shadows)
    {
        foreach (Renderer r in renderers)
            r.shadowCastingMode = shadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
    }
}
