/*
 * Formats one chosen entry of the baby data held in the scene, and returns "DEFAULT" when that
 * data slot isn't baby data.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBaby : InternationalizationStringParameter
{
    public string babyDataString = "baby";
    public BabyData.Entry entry;
    protected SwapScene scene;

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        var baby = scene.data[babyDataString].data as BabyData;

        if (baby != null)
            return baby.ToString(entry, scene);
        else
            return "DEFAULT";
    }

    /// <summary>
    /// Rebinds the scene for later lookups, since it is otherwise cached after the first call.
    /// </summary>
    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
