/*
 * Indexes the named lookup components on its own GameObject by propertyName and answers each
 * lookup by delegating to the first entry in that name's list that matches. The index is built
 * lazily by start on the first lookup, and the started flag keeps it from being rebuilt. When a
 * name is known but no entry matches, font and parameters fall back to the list's first entry,
 * while match reports false.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(InternationalizationBase))]
public class InternationalizationGroup : InternationalizationBase
{
    /// <summary>
    /// Several named components may share one property name; each list keeps the order in which
    /// GetComponents returned them.
    /// </summary>
    protected Dictionary<string, List<InternationalizationNamed>> dictionary;
    protected bool started;

    /// <summary>
    /// Virtual so subclasses can gather entries from elsewhere; an override must set started and
    /// create dictionary itself.
    /// </summary>
    protected virtual void start()
    {
        if (started)
            return;

        started = true;

        dictionary = new Dictionary<string, List<InternationalizationNamed>>();

        foreach (var internationalization in GetComponents<InternationalizationNamed>())
        {
            if (!dictionary.ContainsKey(internationalization.propertyName))
                dictionary[internationalization.propertyName] = new List<InternationalizationNamed>();

            dictionary[internationalization.propertyName].Add(internationalization);
        }
    }

    /// <summary>
    /// Routes through genericParameters so the value comes from the same entry that won matching,
    /// or from the fallback entry.
    /// </summary>
    public override string getValue(string propertyName, Language language, string[] tags)
    {
        return genericParameters(propertyName, language, tags).value;
    }

    public override Material getFont(string propertyName, Language language, string[] tags)
    {
        start();

        if (!dictionary.ContainsKey(propertyName))
            return null;

        foreach (var d in dictionary[propertyName])
        {
            if (d.match(propertyName, language, tags))
                return d.getFont(propertyName, language, tags);
        }

        // No entry matched, so the first registered entry supplies the font anyway; lists are only
        // created together with an add, so index 0 exists.
        return dictionary[propertyName][0].getFont(propertyName, language, tags);
    }

    public override bool match(string propertyName, Language language, string[] tags)
    {
        start();

        if (!dictionary.ContainsKey(propertyName))
            return false;

        foreach (var d in dictionary[propertyName])
        {
            if (d.match(propertyName, language, tags))
                return true;
        }

        return false;
    }

    public override Parameters genericParameters(string propertyName, Language language, string[] tags)
    {
        start();

        // An unknown name yields a default struct: match false, value null, no component.
        if (!dictionary.ContainsKey(propertyName))
            return new Parameters();

        foreach (var d in dictionary[propertyName])
        {
            Parameters p = d.genericParameters(propertyName, language, tags);

            if (p.match)
                return p;
        }

        // The fallback entry's result is returned even if its own match flag is false.
        return dictionary[propertyName][0].genericParameters(propertyName, language, tags);
    }
}
