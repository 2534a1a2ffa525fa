/*
 * Keeps a fixed static table of language entries, each with a name, display text, culture code,
 * enabled flag, CSV delimiter, and optional date and time patterns and keyboard layout id. The
 * lookups walk the table in order and return the first entry whose name or culture code matches,
 * ignoring case. The static constructor sets the default delimiter that callers use when no entry
 * matches. Only the Spanish entry supplies a keyboard layout id, and no entry supplies date or
 * time patterns.
 */
using System.Globalization;

namespace CfmShared.SharedSettings
{
    public class CfmLanguageList
    {
        public class LanguageItem
        {
            public string Name { get; private set; }
            public string Text { get; private set; }
            public string Culture { get; private set; }
            public bool Enabled { get; private set; }
            public string CSVDelim { get; private set; }

            public string LongDatePattern { get; private set; }
            public string ShortDatePattern { get; private set; }
            public string LongTimePattern { get; private set; }
            public string ShortTimePattern { get; private set; }
            public int? KeyboardLayoutId { get; private set; }
            
            /// <summary>
            /// In this basic form the four pattern properties and KeyboardLayoutId stay null.
            /// </summary>
            public LanguageItem(string name, string text, string culture, bool enabled, string csvdelim)
            {
                Name = name;
                Text = text;
                Culture = culture;
                Enabled = enabled;
                CSVDelim = csvdelim;
            }

            /// <summary>
            /// Sets KeyboardLayoutId to null, which is already its default; the ten-argument
            /// overload runs this body first and then overwrites the value.
            /// </summary>
            public LanguageItem(
                string name,
                string text,
                string culture,
                bool enabled,
                string csvdelim,
                string longDatePattern,
                string shortDatePattern,
                string longTimePattern,
                string shortTimePattern)
                : this(name, text, culture, enabled, csvdelim)
            {
                LongDatePattern = longDatePattern;
                ShortDatePattern = shortDatePattern;
                LongTimePattern = longTimePattern;
                ShortTimePattern = shortTimePattern;
                KeyboardLayoutId = null;
            }

            public LanguageItem(
                string name,
                string text,
                string culture,
                bool enabled,
                string csvdelim,
                string longDatePattern,
                string shortDatePattern,
                string longTimePattern,
                string shortTimePattern,
                int? keyboardLayoutId)
                : this(name, text, culture, enabled, csvdelim, longDatePattern, shortDatePattern, longTimePattern, shortTimePattern)
            {
                KeyboardLayoutId = keyboardLayoutId;
            }
        }

        /// <summary>
        /// Every entry but English uses the semicolon. The table's initializer reads these two
        /// fields, and static field initializers run in textual order, so they must stay declared
        /// above languageItems or the entries would get null delimiters.
        /// </summary>
        private static string CSV_EN = ",";
        private static string CSV_EU = ";";

        public static string CVS_DELIM_DEFAULT { get; private set; }

        /// <summary>
        /// GetItem and GetItemByCulture still find entries whose Enabled flag is false, because
        /// neither lookup checks it.
        /// </summary>
        private static LanguageItem[] languageItems = {
            new LanguageItem("English", "English", "en-US", true, CSV_EN),
            new LanguageItem("French", "Fran\u00E7ais\n(French)", "fr-FR", true, CSV_EU),
            new LanguageItem("German", "Deutsch\n(German)", "de-DE", true, CSV_EU),
            new LanguageItem("Italian", "Italiano\n(Italian)", "it-IT", true, CSV_EU),
            new LanguageItem("Spanish", "Espa\u00F1ol\n(Spanish)", "es-ES", true, CSV_EU, null, null, null, null, 0x040A),
            new LanguageItem("Swedish", "Svenska\n(Swedish)", "sv-SE", true, CSV_EU),
            new LanguageItem("Dutch", "Nederlands\n(Dutch)", "nl-NL", true, CSV_EU),
            new LanguageItem("Danish", "Dansk\n(Danish)", "da-DK", true, CSV_EU),
            new LanguageItem("Norwegian", "Norsk\n(Norwegian)", "nb-NO", true, CSV_EU),
            new LanguageItem("Turkish", "T\u00FCrk\u00E7e\n(Turkish)", "tr-TR", true, CSV_EU),
            new LanguageItem("Finnish", "Soumi\n(Finnish)", "fi-FI", true, CSV_EU),
            new LanguageItem("Portuguese", "Português\n(Portuguese)", "pt-PT", true, CSV_EU),
            new LanguageItem("Polish", "Polski\n(Polish)", "pl-PL", true, CSV_EU),
            new LanguageItem("Russian", "P\u0443\u0441\u0441\u043A\u0438\u0439\n(Russian)", "ru-RU", true, CSV_EU),
            
            new LanguageItem("Simplified Chinese", "\u7B80\u4F53\u4E2D\u6587\n(Chinese)", "zh-CN", false, CSV_EU),
            new LanguageItem("Japanese", "\u65E5\u672C\u8A9E\n(Japanese)", "ja-JP", false, CSV_EU),
            new LanguageItem("Greek", "\u0395\u03BB\u03BB\u03B7\u03BD\u03B9\u03BA\u03AC\n(Greek)", "el-GR", false, CSV_EU),
            new LanguageItem("Czech", "\u010Cestina\n(Czech)", "cs-CZ", false, CSV_EU),
            new LanguageItem("Brazilian", "Brasil\n(Brazilian)", "pt-BR", false, CSV_EU),
            new LanguageItem("Hungarian", "Magyar\n(Hungarian)", "hu-HU", false, CSV_EU),
            new LanguageItem("Slovenian", "Sloven\u0161\u010Dina\n(Slovenian)", "sl-SI", false, CSV_EU),
            new LanguageItem("Lithuanian", "Lietuvi\u0173 kalba\n(Lithuanian)", "lt-LT", false, CSV_EU),
            new LanguageItem("Romanian", "Rom\u00E2neşte\n(Romanian)", "ro-RO", false, CSV_EU),
            new LanguageItem("Korean", "\uD55C\uAD6D\uC5B4/\uC870\uC120\uB9D0\n(Korean)", "ko-KR", false, CSV_EU),
            new LanguageItem("Traditional Chinese", "\u7E41\u4F53\u4E2D\u6587\n(Chinese)", "zh-TW", false, CSV_EU),
            new LanguageItem("Thai", "\u0E23\u0E32\u0E0A\u0E2D\u0E32\u0E13\u0E32\u0E08\u0E31\u0E01\u0E23\u0E44\u0E17\u0E22\n(Thai)", "th-TH", false, CSV_EU),
        };
        /// <summary>
        /// Returns the live array, not a copy, so assigning to one of its slots changes what both
        /// lookups return.
        /// </summary>
        public static LanguageItem[] Items
        {
            get
            {
                return languageItems;
            }
        }

        private CfmLanguageList()
        {
        }
        /// <summary>
        /// Static field initializers run before this body, so CSV_EN is already assigned when it is
        /// read here.
        /// </summary>
        static CfmLanguageList()
        {
            CVS_DELIM_DEFAULT = CSV_EN;
        }

        /// <summary>
        /// Compares against Name case-insensitively under invariant rules, so "english" finds the
        /// English entry. Null or empty input, or no match, returns null.
        /// </summary>
        public static LanguageItem GetItem(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            for(int i = 0; i < languageItems.Length; ++i)
            {
                if (string.Compare(name, languageItems[i].Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return languageItems[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Needs the full culture code, ignoring only case: "DE-de" finds the German entry, but
        /// "de-AT" or a bare "de" finds nothing and returns null, and GetCSVDelimiter then falls
        /// back to the comma.
        /// </summary>
        public static LanguageItem GetItemByCulture(string culture)
        {
            if (string.IsNullOrEmpty(culture))
            {
                return null;
            }

            for (int i = 0; i < languageItems.Length; ++i)
            {
                if (string.Compare(culture, languageItems[i].Culture, true, CultureInfo.InvariantCulture) == 0)
                {
                    return languageItems[i];
                }
            }

            return null;
        }
    }
}
