// Stand-in for I2 Localization (I2.Loc): tab- or comma-separated term sheets, one column a language.
// Sources[0] starts as the game's own terms, Resources/I2Languages.txt beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }

    public class LanguageData
    {
        public string Name;
    }

    public class LanguageSource
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        internal readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        /// <summary>First row "Key" and the language names; each other row a term and its texts.</summary>
        public string Import_CSV(string Category, string CSVstring, eSpreadsheetUpdateMode UpdateMode, char Separator = ',')
        {
            var rows = CSVstring.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).Select(l => l.Split(Separator)).ToList();
            if (rows.Count == 0 || rows[0][0] != "Key") return "Bad Spreadsheet Format";
            if (UpdateMode == eSpreadsheetUpdateMode.Replace)
            {
                terms.Clear();
                mLanguages.Clear();
            }
            mLanguages.AddRange(rows[0].Skip(1).Select(n => new LanguageData { Name = n }));
            foreach (var row in rows.Skip(1)) terms[row[0]] = row.Skip(1).ToArray();
            return string.Empty;
        }

        internal string Get(string term, string language)
        {
            int index = mLanguages.FindIndex(l => l.Name == language);
            if (index < 0 || !terms.TryGetValue(term, out var texts) || index >= texts.Length) return null;
            return texts[index].Replace("\\n", "\n");
        }
    }

    public static class LocalizationManager
    {
        public static List<LanguageSource> Sources = new List<LanguageSource> { GameSource() };
        private static string current = string.Empty;

        private static LanguageSource GameSource()
        {
            var source = new LanguageSource();
            source.Import_CSV(string.Empty, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.txt")), eSpreadsheetUpdateMode.Replace, '\t');
            return source;
        }

        /// <summary>A language that no source has falls back to the first language.</summary>
        public static string CurrentLanguage
        {
            get => current;
            set => current = Sources.Any(s => s.mLanguages.Any(l => l.Name == value)) ? value : Sources[0].mLanguages.FirstOrDefault()?.Name ?? string.Empty;
        }

        /// <summary>Null for a term that no source has, as I2 gives.</summary>
        public static string GetTermTranslation(string Term) => Sources.Select(s => s.Get(Term, current)).FirstOrDefault(t => t != null);

        /// <summary>No localized components exist here: the scripts read the terms themselves.</summary>
        public static void LocalizeAll() { }
    }

    public static class LocalizationReader
    {
        public static string ReadCSVfile(string Path, Encoding encoding) => File.ReadAllText(Path, encoding);
    }
}
