// Stand-in for the I2 Localization asset: a term's text in the current language, from the terms
// file the client ships (Resources/I2Terms: a header line "Term" then one column per language,
// then a line per term, tab-separated); a term the file lacks stands for itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;

        private const string LanguageKey = "I2 Language";

        /// <summary>
        /// The language texts are given in, kept in the settings; at first the file's first language.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                Load();
                return currentLanguage;
            }
            set
            {
                Load();
                currentLanguage = value;
                PlayerPrefs.SetString(LanguageKey, value);
            }
        }

        public static bool HasLanguage(string language)
        {
            Load();
            return languages.Contains(language);
        }

        /// <summary>
        /// The term's text in the current language, or the term itself when it has none.
        /// </summary>
        public static string GetTermTranslation(string term)
        {
            Load();
            int column = languages.IndexOf(currentLanguage) + 1;
            return terms.TryGetValue(term, out string[] texts) && column > 0 && column < texts.Length && texts[column] != "" ? texts[column] : term;
        }

        private static void Load()
        {
            if (terms != null)
            {
                return;
            }
            TextAsset file = Resources.Load<TextAsset>("I2Terms");
            string[] lines = file == null ? new string[0] : file.ToString().Replace("\r", "").Split('\n');
            languages = new List<string>(lines.Length > 0 ? lines[0].Split('\t') : new string[1]);
            languages.RemoveAt(0);
            terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] texts = lines[i].Split('\t');
                terms[texts[0]] = texts;
            }
            string kept = PlayerPrefs.GetString(LanguageKey, null);
            currentLanguage = languages.Contains(kept) ? kept : languages.Count > 0 ? languages[0] : "English";
        }
    }

    public static class ScriptLocalization
    {
        /// <summary>
        /// The term's text in the current language, or the term itself when it has none.
        /// </summary>
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term);
        }
    }
}
