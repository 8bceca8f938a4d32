/*
 * Defines the abstract contract for localization lookups: a property name, optionally narrowed by
 * language and tags, resolves to a string, a match flag and a font material. genericParameters
 * bundles the match result and the value into one Parameters record.
 */
using UnityEngine;

public abstract class InternationalizationBase : MonoBehaviour
{
    public Material font;

    public abstract string getValue(string propertyName, Language language = null, string[] tags = null);
    public abstract bool match(string propertyName, Language language = null, string[] tags = null);
    public abstract Material getFont(string propertyName, Language language, string[] tags);

    public virtual Parameters genericParameters(string propertyName, Language language = null, string[] tags = null)
    {
        var parameters = new Parameters();

        parameters.match = match(propertyName, language, tags);
        // The value is fetched only when matching succeeds; otherwise it stays null.
        parameters.value = parameters.match ? getValue(propertyName, language, tags) : null;
        parameters.newPage = false;
        parameters.internationalizationComponent = this;

        return parameters;
    }

    /// <summary>
    /// Lookup result record; newPage is false here and is set only by subclasses that override
    /// genericParameters.
    /// </summary>
    public struct Parameters
    {
        public bool match;
        public string value;
        public bool newPage;
        public InternationalizationBase internationalizationComponent;
    }
}
