/*
 * Reads one field of the scene's objects data, chosen by the Entry enum; Coins gives the unused
 * coin count as text.
 */
using UnityEngine;

public class InternationalizationStringParameterFromObjectsData : InternationalizationStringParameter
{
    public string objectsDataString = "objects";
    public Entry entry;
    protected SwapScene scene;

    public enum Entry
    {
        Coins
    }

    public override string ToString()
    {
        if (scene == null)
            scene = SwapScene.GetScene(transform);

        var objects = scene.data[objectsDataString].data as ObjectsData;

        switch (entry)
        {
            case Entry.Coins:
                return objects.unusedCoins.ToString();
        }

        // Reached only for an enum value that has no case.
        return "DEFAULT";
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
