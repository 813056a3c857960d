// Stand-in for I2 Localization's LocalizationManager: loads Resources/I2Languages.csv, keeps the current language (saved as the "I2 Language" preference) and translates terms.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string PrefKey = "I2 Language";
        static string _current;

        /// <summary>The loaded language sources (the project has one: the CSV beside the assembly).</summary>
        public static List<LanguageSource> Sources { get; } = new List<LanguageSource>();

        static LocalizationManager()
        {
            // A fresh engine (tests) forgets the loaded source and the language, as a new run would.
            Engine.BeforeReset += () => { Sources.Clear(); _current = null; };
        }

        public static string SourcePath => Path.Combine(UnityEngine.Application.dataPath, "Resources", "I2Languages.csv");

        /// <summary>(Re)reads the language source.</summary>
        public static void UpdateSources()
        {
            Sources.Clear();
            Sources.Add(LanguageSource.FromCsvFile(SourcePath));
        }

        static LanguageSource Source { get { if (Sources.Count == 0) UpdateSources(); return Sources[0]; } }

        /// <summary>The language texts are in: the saved choice, else the system language, else the first one.
        /// Setting a language the source does not have changes nothing.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (_current == null)
                {
                    var saved = PlayerPrefs.GetString(PrefKey, "");
                    _current = Find(saved) ?? FindSystemLanguage() ?? (Source.GetLanguages().Count > 0 ? Source.GetLanguages()[0] : "");
                }
                return _current;
            }
            set
            {
                var name = Find(value);
                if (name == null) return;
                _current = name;
                PlayerPrefs.SetString(PrefKey, name);
            }
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
            => Find(Language, AllowDiscartingRegion) != null;

        public static List<string> GetAllLanguages(bool SkipDisabled = true) => Source.GetLanguages();

        /// <summary>The term's text in the current language; null when the term (or the source) is missing.</summary>
        public static string GetTranslation(string Term) => Source.GetTranslation(Term, CurrentLanguage);

        static string Find(string language, bool allowDiscardingRegion = true)
        {
            if (string.IsNullOrEmpty(language)) return null;
            var src = Source;
            int i = src.GetLanguageIndex(language);
            if (i < 0 && allowDiscardingRegion)
            {
                int cut = language.IndexOfAny(new[] { '(', '-', '_' });
                if (cut > 0) i = src.GetLanguageIndex(language.Substring(0, cut).Trim());
            }
            return i < 0 ? null : src.GetLanguages()[i];
        }

        /// <summary>Application.systemLanguage by its English name, or by the name the game's language menu uses.</summary>
        static string FindSystemLanguage()
        {
            var sys = UnityEngine.Application.systemLanguage;
            string local = sys switch
            {
                SystemLanguage.ChineseSimplified or SystemLanguage.Chinese => "简体中文",
                SystemLanguage.ChineseTraditional => "繁体中文",
                SystemLanguage.Japanese => "日语",
                SystemLanguage.Korean => "韩语",
                SystemLanguage.English => "英语",
                SystemLanguage.Spanish => "西班牙语",
                SystemLanguage.Arabic => "阿拉伯语",
                SystemLanguage.French => "法语",
                SystemLanguage.Portuguese => "葡萄牙语",
                SystemLanguage.Russian => "俄语",
                _ => null,
            };
            return Find(local) ?? Find(sys.ToString());
        }
    }
}
