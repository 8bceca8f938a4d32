/*
 * Formats the selected entry of the scene's baby status data. Only the scene is cached; the data
 * object is re-read from the scene slot on every call. Returns "DEFAULT" when the slot holds
 * another type.
 */
using UnityEngine;

public class InternationalizationStringParameterFromBabyStatus : InternationalizationStringParameter
{
    public string babyStatusString = "babyStatus";
    public BabyStatusData.Entry entry;
    protected SwapScene scene;

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        var babyStatus = scene.data[babyStatusString].data as BabyStatusData;

        if (babyStatus != null)
            return babyStatus.dataString(entry, scene);
        else
            return "DEFAULT";
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
