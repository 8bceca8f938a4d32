/*
 * Base for lookup entries keyed by propertyName, which groups use for indexing; the font is the
 * assigned material, whatever the arguments.
 */
using UnityEngine;

public abstract class InternationalizationNamed : InternationalizationBase
{
    public string propertyName;
    public string comment;

    public override Material getFont(string propertyName, Language language, string[] tags)
    {
        return font;
    }
}
