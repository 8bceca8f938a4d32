/*
 * Serves a string parameter from a static name-to-value table that every instance shares and that
 * setupValue calls fill. ToString returns the stored value for parameterName, optionally using it
 * as a key into the scene's internationalization, or defaultValue when nothing is stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class InternationalizationNamedParameter : InternationalizationStringParameter
{
    /// <summary>
    /// Static, so all instances read and write the same entries, and values stay across scene
    /// changes.
    /// </summary>
    protected static Dictionary<string, string> dictionary = new Dictionary<string, string>();
    public string parameterName;
    public bool getFromInternationalization;
    public string defaultValue = "DEFAULT";
    protected SwapScene scene;

    public void setupValue(string value)
    {
        dictionary[parameterName] = value;
    }

    public static void setupValue(string index, string value)
    {
        dictionary[index] = value;
    }

    public static string getValue(string index)
    {
        if(dictionary.ContainsKey(index))
        {
            return dictionary[index];
        }

        // Returns the literal "DEFAULT" rather than an instance's defaultValue, because a static
        // method has no instance field to read.
        return "DEFAULT";
    }

    public override string ToString()
    {
        // The scene is looked up only when the stored value has to be translated.
        if (scene == null && getFromInternationalization)
            scene = SwapScene.GetScene(transform);

        if (dictionary.ContainsKey(parameterName))
        {
            if(getFromInternationalization)
            {
                return scene.internationalization.getValue(dictionary[parameterName], null, null);
            }
            else
            {
                return dictionary[parameterName];
            }
        }
        else
            return defaultValue;
    }
}
