// Stand-in for I2 Localization's LocalizationManager (not served by NuGet): reads the translations shipped with the game,
// I2Languages.tsv next to the running assembly (a header "Key<TAB>Language [code]<TAB>..." then one term a line), keeps
// the current language in PlayerPrefs ("I2 Language", as I2 does) and raises OnLocalizeEvent when it changes.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string LanguagesFile = "I2Languages.tsv";
        private const string LanguagePrefsKey = "I2 Language";

        private static List<string> _languages;
        private static List<string> _codes;
        private static Dictionary<string, string[]> _terms;
        private static string _currentLanguage;

        static LocalizationManager()
        {
            // A reset engine reads the file and the saved language again.
            EngineLoop.Resetting += () =>
            {
                _terms = null;
                OnLocalizeEvent = null;
            };
        }

        public static event Action OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _currentLanguage;
            }
            set
            {
                Load();
                if (!_languages.Contains(value) || value == _currentLanguage)
                    return;

                _currentLanguage = value;
                PlayerPrefs.SetString(LanguagePrefsKey, value);
                OnLocalizeEvent?.Invoke();
            }
        }

        public static string CurrentLanguageCode
        {
            get => GetLanguageCode(CurrentLanguage);
            set
            {
                Load();
                int index = _codes.IndexOf(value);
                if (index >= 0)
                    CurrentLanguage = _languages[index];
            }
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(_languages);
        }

        public static string GetLanguageCode(string language)
        {
            Load();
            int index = _languages.IndexOf(language);
            return index >= 0 ? _codes[index] : null;
        }

        /// <summary>
        /// The term's text in the current language, or null when the term is not in the file.
        /// </summary>
        public static string GetTranslation(string Term)
        {
            Load();
            string[] cells;
            if (string.IsNullOrEmpty(Term) || !_terms.TryGetValue(Term, out cells))
                return null;

            int column = _languages.IndexOf(_currentLanguage) + 1;
            return column < cells.Length ? cells[column] : "";
        }

        private static void Load()
        {
            if (_terms != null)
                return;

            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, LanguagesFile));
            _languages = new List<string>();
            _codes = new List<string>();
            string[] header = lines[0].Split('\t');
            for (int i = 1; i < header.Length; i++)
            {
                // "English [en]": the name before the brackets, the code inside them.
                int open = header[i].LastIndexOf('[');
                _languages.Add(header[i].Substring(0, open).Trim());
                _codes.Add(header[i].Substring(open + 1).TrimEnd(']', ' '));
            }

            _terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0)
                    continue;
                string[] cells = lines[i].Split('\t');
                _terms[cells[0]] = cells;
            }

            string saved = PlayerPrefs.GetString(LanguagePrefsKey, "");
            _currentLanguage = _languages.Contains(saved) ? saved : _languages[0];
        }
    }
}
