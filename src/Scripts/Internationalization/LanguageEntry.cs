/*
 * Gates a branch lookup on language: it matches only when the requested language equals its own
 * and the entry isn't skipped, then defers to the branch. A null requested language bypasses the
 * language check, so the branch alone decides.
 */
using UnityEngine;

public class LanguageEntry : InternationalizationBase
{
    public Language language;
    public InternationalizationBase branch;
    public bool skipLanguage;
    /// <summary>
    /// LanguageSelector tries entries with higher values first.
    /// </summary>
    public int priority;
    public bool defaultLanguage;

    public override string getValue(string propertyName, Language lang, string[] tags)
    {
        return branch.getValue(propertyName, lang, tags);
    }

    public override bool match(string propertyName, Language lang, string[] tags)
    {
        if (lang != null)
        {
            if (!language.sameLanguage(lang) || skipLanguage)
                return false;
        }

        return branch.match(propertyName, lang, tags);
    }

    public override Material getFont(string propertyName, Language lang, string[] tags)
    {
        return branch.getFont(propertyName, lang, tags);
    }
}
