// Stand-in for Unity Localization's UnityEngine.Localization.Settings.LocalizationSettings, reading the string table from Localization/StringLanguage.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        internal LocalesProvider(List<Locale> locales) { Locales = locales; }
        public List<Locale> Locales { get; }
    }

    public class LocalizedStringDatabase
    {
        /// <summary>The table in the locale selected at the time of the request; Result is null for an unknown table.</summary>
        public AsyncOperationHandle<StringTable> GetTableAsync(string tableName)
        {
            StringTable table = null;
            var file = LocalizationSettings.File;
            var locale = LocalizationSettings.SelectedLocale;
            // Only StringLanguage is known in this stub; other names give a null Result, while
            // Unity resolves any string table collection in the project.
            if (tableName == LocalizationSettings.TableName && file != null && locale != null)
            {
                int column = file.Codes.IndexOf(locale.Identifier.Code) + 1;
                table = new StringTable(file.Rows.Select(r => new StringTableEntry(r[0], column < r.Length ? r[column] : "")));
            }
            return AsyncOperationHandle<StringTable>.CompleteOnMainLoop(table);
        }
    }

    public static class LocalizationSettings
    {
        internal const string TableName = "StringLanguage";

        internal class TableFile
        {
            public List<string> Codes = new List<string>();
            public List<string[]> Rows = new List<string[]>();
        }

        private static TableFile file;
        private static LocalesProvider locales;
        private static Locale selected;
        private static AsyncOperationHandle<object>? initialization;

        static LocalizationSettings()
        {
            Player.Resetting += () => { selected = null; initialization = null; };
        }

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        /// <summary>One locale per language column of the table file, in column order.</summary>
        public static LocalesProvider AvailableLocales =>
            locales ?? (locales = new LocalesProvider(File?.Codes.Select(c => new Locale(c)).ToList() ?? new List<Locale>()));

        /// <summary>Until set: the locale of the process UI culture, else "en", else the first column.</summary>
        public static Locale SelectedLocale
        {
            get
            {
                if (selected == null)
                {
                    var list = AvailableLocales.Locales;
                    // This stub tries the process UI culture first; Unity instead runs the
                    // project's startup locale selectors in their set order.
                    string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                    selected = list.FirstOrDefault(l => l.Identifier.Code == code)
                               ?? list.FirstOrDefault(l => l.Identifier.Code == "en") ?? list.FirstOrDefault();
                }
                return selected;
            }
            // Setting only stores the locale here; Unity's setter also raises
            // SelectedLocaleChanged.
            set => selected = value;
        }

        /// <summary>Completes on the main loop the first time (after a reset), already done afterwards.</summary>
        public static AsyncOperationHandle InitializationOperation
        {
            get
            {
                if (initialization == null) initialization = AsyncOperationHandle<object>.CompleteOnMainLoop(null);
                return new AsyncOperationHandle(initialization.Value.Task);
            }
        }

        /// <summary>
        /// This stub reads the strings from a CSV file under the application folder; Unity
        /// Localization loads its string tables as Addressable assets.
        /// </summary>
        internal static TableFile File => file ?? (file = Read(Path.Combine(AppContext.BaseDirectory, "Localization", TableName + ".csv")));

        /// <summary>Header "key,code,code..."; RFC 4180 quoting; blank records skipped. Missing file: no locales, no table.</summary>
        private static TableFile Read(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                Debug.LogWarning("Localization: table file not found: " + path);
                return null;
            }
            var records = ParseCsv(System.IO.File.ReadAllText(path, Encoding.UTF8).TrimStart('\uFEFF'));
            var result = new TableFile();
            if (records.Count == 0) return result;
            result.Codes.AddRange(records[0].Skip(1).Select(c => c.Trim()));
            foreach (var record in records.Skip(1))
                if (record.Length > 0 && record[0].Length > 0) result.Rows.Add(record);
            return result;
        }

        private static List<string[]> ParseCsv(string text)
        {
            var records = new List<string[]>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { fields.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { fields.Add(field.ToString()); records.Add(fields.ToArray()); }
                    fields.Clear(); field.Clear(); any = false;
                }
                else field.Append(c);
            }
            if (any || field.Length > 0) { fields.Add(field.ToString()); records.Add(fields.ToArray()); }
            return records;
        }
    }
}
