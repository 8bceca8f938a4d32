/*
 * Builds text by formatting a base string with values from other lookup components, all queried
 * with the same name, language and tags. It matches only when the base and every parameter match.
 */
using UnityEngine;

public class LanguagePhrase : InternationalizationNamed
{
    public InternationalizationBase baseString;
    public InternationalizationBase[] parameters;

    public override string getValue(string propertyName, Language language, string[] tags)
    {
        string format = baseString.getValue(propertyName, language, tags);

        // Parameters fill {0}, {1} and so on in array order; for example, base "{0} of {1}" with
        // parameters returning "3" and "5" gives "3 of 5".
        string[] p = new string[parameters.Length];

        for (int i = 0; i < parameters.Length; i++)
        {
            p[i] = parameters[i].getValue(propertyName, language, tags);
        }

        return string.Format(format, p);
    }

    /// <summary>
    /// With no parameters, the base string's match alone decides.
    /// </summary>
    public override bool match(string propertyName, Language language, string[] tags)
    {
        if (!baseString.match(propertyName, language, tags))
            return false;

        foreach (var p in parameters)
        {
            if (!p.match(propertyName, language, tags))
                return false;
        }

        return true;
    }
}
