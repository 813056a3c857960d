// Stand-in for I2 Localization's LanguageSource: the terms and languages read from the project's language CSV (a Key column, then one column per language).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public class LanguageSource
    {
        readonly List<string> _languages = new List<string>();   // column names, "Name" or "Name [code]" without the code
        readonly List<string> _codes = new List<string>();
        readonly List<int> _columns = new List<int>();
        readonly Dictionary<string, string[]> _terms = new Dictionary<string, string[]>();

        public List<string> GetLanguages() => new List<string>(_languages);
        public int GetLanguageIndex(string language)
        {
            if (string.IsNullOrEmpty(language)) return -1;
            for (int i = 0; i < _languages.Count; i++)
                if (string.Equals(_languages[i], language, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(_codes[i], language, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        /// <summary>The term's text in the language, or null when the term or language is unknown.</summary>
        public string GetTranslation(string term, string language)
        {
            int li = GetLanguageIndex(language);
            if (term == null || li < 0 || !_terms.TryGetValue(term, out var row)) return null;
            int col = _columns[li];
            return col < row.Length ? row[col] : "";
        }

        /// <summary>Reads a CSV with quoted fields; a missing file gives an empty source.</summary>
        public static LanguageSource FromCsvFile(string path)
        {
            // Terms come from a CSV file read at run time here; the real I2 source keeps its terms
            // serialized in its asset.
            var src = new LanguageSource();
            if (!File.Exists(path)) return src;
            var rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0) return src;
            var header = rows[0];
            for (int c = 1; c < header.Count; c++)
            {
                var name = header[c].Trim();
                if (name.Length == 0 || name == "Type" || name == "Desc") continue;
                string code = "";
                int b = name.LastIndexOf('[');
                if (b > 0 && name.EndsWith("]")) { code = name.Substring(b + 1, name.Length - b - 2).Trim(); name = name.Substring(0, b).Trim(); }
                src._languages.Add(name); src._codes.Add(code); src._columns.Add(c);
            }
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
                src._terms[row[0].Trim()] = row.ToArray();
            }
            return src;
        }

        static List<List<string>> ParseCsv(string text)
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
                    if (ch == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                        else quoted = false;
                    }
                    else field.Append(ch);
                    continue;
                }
                switch (ch)
                {
                    case '"': quoted = true; any = true; break;
                    case ',': row.Add(field.ToString()); field.Clear(); any = true; break;
                    case '\r': break;
                    case '\n':
                        if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                        row = new List<string>(); field.Clear(); any = false; break;
                    default: field.Append(ch); any = true; break;
                }
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
