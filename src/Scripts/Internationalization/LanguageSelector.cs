/*
 * Top-level lookup that first settles which language applies, then asks its LanguageEntry
 * components, highest priority first, for the first match. The language is the explicit argument
 * if given, else autoLanguage from setupLanguage, else the saved code or the system language, else
 * an entry flagged defaultLanguage. Initialization runs once, from Start or from whichever public
 * call comes first, and loads the saved data and the sorted entries.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(LanguageEntry))]
public class LanguageSelector : InternationalizationBase
{
    protected bool started;
    public Language autoLanguage;
    protected LanguageEntry[] entries;
    protected Language defaultLang;
    public string languageDataString = "language";
    protected Language.LanguageData languageData;

    protected void Start()
    {
        start();
    }

    /// <summary>
    /// Searches only direct children that have a Language component; returns null when none has the
    /// code.
    /// </summary>
    public Language getLanguage(string lang)
    {
        foreach (Transform child in transform)
        {
            var l = child.GetComponent<Language>();

            if (l != null && l.lang == lang) return l;
        }

        return null;
    }

    /// <summary>
    /// Writes the code into the language data, when present, before switching autoLanguage, so the
    /// choice persists. An unknown code sets autoLanguage to null, so currentLanguage falls through
    /// to the saved code and then to the default entry.
    /// </summary>
    public void setupLanguage(string lang)
    {
        start();

        if (languageData != null)
        {
            languageData.lang = lang;
            languageData.change();
        }

        autoLanguage = getLanguage(lang);
    }

    protected void start()
    {
        if (started)
            return;

        started = true;

        // An empty name is treated as no saved language.
        if (languageDataString == string.Empty)
            languageDataString = null;

        if (languageDataString != null)
        {
            var sScene = SwapScene.GetScene(transform);

            if (sScene)
                languageData = sScene.data[languageDataString].data as Language.LanguageData;
        }

        // OrderByDescending is stable, so entries with equal priority keep their component order.
        entries = GetComponents<LanguageEntry>().OrderByDescending(x => x.priority).ToArray();
        defaultLang = getLanguage(Language.defaultLanguage());
    }

    public Language currentLanguage(Language lang = null)
    {
        start();

        Language result = null;

        if (lang != null)
            result = lang;
        else if (this.autoLanguage != null)
            result = this.autoLanguage;
        else
        {
            var currentLanguageString = Language.defaultLanguage();

            // The saved code replaces the system language only when it is non-empty.
            if (languageData != null && languageData.lang != null && languageData.lang != string.Empty)
            {
                currentLanguageString = languageData.lang;
            }

            Language dLang = null;

            // Walks entries in component order, not priority order. The first non-skipped entry
            // with a matching code returns at once, and among entries flagged as default the last
            // one wins.
            foreach (var l in GetComponents<LanguageEntry>())
            {
                if (l.skipLanguage)
                    continue;

                if (l.language.lang == currentLanguageString)
                    return l.language;

                if (l.defaultLanguage)
                    dLang = l.language;
            }

            // Null when no entry has the code and none is flagged default; entries then skip the
            // language check and match on their branch alone.
            result = dLang;
        }

        return result;
    }

    public override string getValue(string propertyName, Language lang, string[] tags)
    {
        lang = currentLanguage(lang);

        foreach (var entry in entries)
        {
            if (entry.match(propertyName, lang, tags))
                return entry.getValue(propertyName, lang, tags);
        }

        // Null when no entry matches.
        return null;
    }

    public override bool match(string propertyName, Language lang, string[] tags)
    {
        lang = currentLanguage(lang);

        foreach (var entry in entries)
        {
            if (entry.match(propertyName, lang, tags))
                return true;
        }

        return false;
    }

    public override Material getFont(string propertyName, Language lang, string[] tags)
    {
        lang = currentLanguage(lang);

        foreach (var entry in entries)
        {
            if (entry.match(propertyName, lang, tags))
                return entry.getFont(propertyName, lang, tags);
        }

        return null;
    }
}
