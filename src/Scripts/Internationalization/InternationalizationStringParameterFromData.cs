/*
 * Renders a named scene data object through its own ToString. The scene must be assigned directly
 * or through changeScene, because it is never looked up here; without it the result is "DEFAULT".
 */
using UnityEngine;

public class InternationalizationStringParameterFromData : InternationalizationStringParameter
{
    public SwapScene scene;
    public string propertyName;

    public override string ToString()
    {
        if (scene != null)
        {
            var body = scene.data[propertyName].data;

            if (body != null)
                return body.ToString();
        }

        return "DEFAULT";
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }
}
