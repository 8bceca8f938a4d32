/*
 * Formats one entry of the scene's objective data and caches the scene after the first lookup.
 * Returns "DEFAULT" when the slot named by objeciveDataString holds another type.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectiveData : InternationalizationStringParameter
{
    public string objeciveDataString = "objectives";
    public ObjectiveManager.ObjectiveData.Entry entry;
    protected SwapScene scene;

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        var objectives = scene.data[objeciveDataString].data as ObjectiveManager.ObjectiveData;

        if (objectives != null)
            return objectives.ToString(entry, scene);
        else
            return "DEFAULT";
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
