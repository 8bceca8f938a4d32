/*
 * Identifies a language by its lang code, and two languages are the same when their codes are
 * equal. defaultLanguage gives the system language name, and LanguageData stores a chosen code
 * under the "language" key.
 */
using UnityEngine;

public class Language : MonoBehaviour
{
    public string lang;

    public bool sameLanguage(Language language)
    {
        if (language == null)
            return false;

        return lang == language.lang;
    }

    public static string defaultLanguage()
    {
        // This is the SystemLanguage enum name, such as "English", so lang codes must use the same
        // spelling to match the system default.
        return Application.systemLanguage.ToString();
    }

    public class LanguageData : BaseData
    {
        public string lang = string.Empty;

        protected override void dataStream()
        {
            dataString(ref lang, "language", true);
        }
    }
}
