/*
 * A named entry holding a fixed format string that matches any request. getValue fills the
 * placeholders from each parameter object's ToString, and can then use the formatted result as a
 * key for a second lookup through the scene's internationalization. genericParameters adds this
 * entry's newPage flag to the base result.
 */
using UnityEngine;

public class InternationalizationValue : InternationalizationNamed
{
    public string propertyValue;
    public InternationalizationStringParameter[] parameters;
    public bool getFromInternationalization;
    public bool newPage;
    protected SwapScene scene;

    public override string getValue(string pName, Language language, string[] tags)
    {
        if (scene == null && getFromInternationalization)
            scene = SwapScene.GetScene(transform);

        var value = propertyValue;

        if (parameters != null && parameters.Length >= 1)
        {
            var tmpParameters = System.Array.ConvertAll(parameters, x => x.ToString());

            var nfi = (System.Globalization.NumberFormatInfo)System.Globalization.CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";

            // The string array is passed as the params object array, so {0}, {1} and so on take
            // the parameters in order; each one is rendered at call time.
            value = string.Format(nfi, propertyValue, tmpParameters);
        }

        if (getFromInternationalization)
            return scene.internationalization.getValue(value, language, tags);
        else
            return value;
    }

    public override bool match(string pName, Language language, string[] tags)
    {
        // Matches every request, so in a group the first such entry wins regardless of language or
        // tags.
        return true;
    }

    /// <summary>
    /// Lets this component serve directly as text, with no language or tags.
    /// </summary>
    public override string ToString()
    {
        return getValue(null, null, null);
    }

    public void changeScene(SwapScene newScene)
    {
        scene = newScene;
    }

    public override Parameters genericParameters(string propertyName, Language language, string[] tags)
    {
        var parameters = base.genericParameters(propertyName, language, tags);

        parameters.newPage = newPage;

        return parameters;
    }
}
