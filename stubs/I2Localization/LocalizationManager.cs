// Replacement for I2 Localization's LocalizationManager: the terms and languages are read from the
// plain CSV that ships with the game (Resources/I2Languages.csv beside the assemblies: a "Key"
// column, then one column per language, English first); switching CurrentLanguage refreshes every
// active Localize and raises OnLocalizeEvent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();
        public static event OnLocalizeCallback OnLocalizeEvent;

        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string currentLanguage;

        static LocalizationManager()
        {
            Host.Resetting += () => { currentLanguage = null; OnLocalizeEvent = null; };
        }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                if (currentLanguage == null) currentLanguage = languages.Count > 0 ? languages[0] : "";
                return currentLanguage;
            }
            set
            {
                string supported = GetSupportedLanguage(value);
                if (string.IsNullOrEmpty(supported) || supported == CurrentLanguage) return;
                currentLanguage = supported;
                LocalizeAll(true);
            }
        }

        /// <summary>
        /// SkipDisabled is ignored, so every language column read from the CSV is returned; I2
        /// Localization leaves out disabled languages when it is true.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            Load();
            return new List<string>(languages);
        }

        /// The term's text in the current language (the first language's when that cell is
        /// empty); null for an unknown term.
        public static string GetTranslation(string Term)
        {
            Load();
            if (string.IsNullOrEmpty(Term) || !terms.TryGetValue(Term, out string[] row)) return null;
            int index = languages.IndexOf(CurrentLanguage);
            if (index >= 0 && !string.IsNullOrEmpty(row[index])) return row[index];
            return row.Length > 0 && !string.IsNullOrEmpty(row[0]) ? row[0] : null;
        }

        public static void LocalizeAll(bool Force = false)
        {
            foreach (Localize l in UnityEngine.Object.FindObjectsOfType<Localize>()) l.OnLocalize(Force);
            OnLocalizeEvent?.Invoke();
        }

        static string GetSupportedLanguage(string language)
        {
            Load();
            if (string.IsNullOrEmpty(language)) return null;
            foreach (string l in languages)
                if (string.Equals(l, language.Trim(), StringComparison.OrdinalIgnoreCase)) return l;
            return null;
        }

        static void Load()
        {
            if (terms != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path)) { Debug.LogWarning("Localization data not found: " + path); return; }

            List<List<string>> rows = ReadCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0) return;
            var columns = new List<int>();
            List<string> header = rows[0];
            for (int c = 1; c < header.Count; c++)
            {
                string name = header[c].Trim();
                if (name.Length == 0 || name == "Type" || name == "Desc") continue;
                languages.Add(name);
                columns.Add(c);
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || string.IsNullOrWhiteSpace(row[0])) continue;
                var values = new string[columns.Count];
                for (int i = 0; i < columns.Count; i++) values[i] = columns[i] < row.Count ? row[columns[i]] : "";
                terms[row[0].Trim()] = values;
            }
        }

        /// Comma-separated rows; a quoted field may hold commas, line breaks and doubled quotes.
        static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else field.Append(ch);
                    continue;
                }
                if (ch == '"') { quoted = true; any = true; }
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>();
                    field.Clear();
                    any = false;
                }
                else { field.Append(ch); any = true; }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            if (rows.Count > 0 && rows[0].Count > 0) rows[0][0] = rows[0][0].TrimStart('\uFEFF');
            return rows;
        }
    }
}
