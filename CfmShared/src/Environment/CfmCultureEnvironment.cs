/*
 * Works out the UI culture from the saved UI language setting: UILanguageCode and GetUICulture
 * both look the setting up in CfmLanguageList and fall back to its first item when no entry
 * matches. GetUICulture then builds a CfmCultureInfo that carries the item's keyboard layout and
 * applies each date or time pattern the item defines, leaving the culture's own pattern wherever
 * the item's is empty. When no short time pattern is given, one is rebuilt from the long time
 * pattern so both display times alike.
 */
using System;
using System.Globalization;
using CfmShared.SharedSettings;

namespace CfmShared.Environment
{
    public static class CfmCultureEnvironment
    {

        public static String UILanguageCode
        {
            get
            {

                var languageSetting = CommonUserSettings.UILanguage;
                CfmLanguageList.LanguageItem item = CfmLanguageList.GetItem(languageSetting);
                if (item == null)
                {
                    item = CfmLanguageList.Items[0];
                }

                return item.Culture;
            }
        }

        /// <summary>
        /// Each call builds a new culture object, so edits to one returned instance do not carry
        /// into the next. The long time pattern is applied before the short one because the
        /// fallback derives the short pattern from it.
        /// </summary>
        public static CultureInfo GetUICulture()
        {
            var languageSetting = CommonUserSettings.UILanguage;
            CfmLanguageList.LanguageItem item = CfmLanguageList.GetItem(languageSetting);
            if (item == null)
            {
                item = CfmLanguageList.Items[0];
            }

            CfmCultureInfo customCultureInfo = new CfmCultureInfo(item.Culture, item.KeyboardLayoutId);


            if (!String.IsNullOrEmpty(item.LongDatePattern))
            {
                customCultureInfo.DateTimeFormat.LongDatePattern = item.LongDatePattern;
            }

            if (!String.IsNullOrEmpty(item.ShortDatePattern))
            {
                customCultureInfo.DateTimeFormat.ShortDatePattern = item.ShortDatePattern;
            }

            if (!String.IsNullOrEmpty(item.LongTimePattern))
            {
                customCultureInfo.DateTimeFormat.LongTimePattern = item.LongTimePattern;
            } 

            if (!String.IsNullOrEmpty(item.ShortTimePattern))
            {
                customCultureInfo.DateTimeFormat.ShortTimePattern = item.ShortTimePattern;
            }
            else
            {
                SetShortTimePatternMimickingLongTimePattern(customCultureInfo);
            }
            

            return customCultureInfo;
        }



        /// <summary>
        /// Keeps, in long-pattern form, each component that the culture's own short pattern also
        /// shows: long 'HH:mm:ss' with short 'H:mm' splits into HH, mm, ss; HH and mm are kept with
        /// the separator between them, and ss is dropped because the short pattern has no 's',
        /// giving 'HH:mm'. Text before a kept token is copied from the end of the previous token,
        /// so for 'h:mm:ss tt' with short 'h:mm tt' the space before tt survives and the result is
        /// 'h:mm tt'.
        /// </summary>
        private static void SetShortTimePatternMimickingLongTimePattern(CultureInfo ci)
        {
            if (ci == null)
            {
                throw new ArgumentNullException();
            }

            char[] hhChars = new char[] { 'h', 'H' };
            char[] mmChars = new char[] { 'm' };
            char[] ssChars = new char[] { 's' };
            char[] ttChars = new char[] { 't' };
            char[][] charSets = new char[][] { hhChars, mmChars, ssChars, ttChars };

            String[] delimiters = new String[] { ci.DateTimeFormat.TimeSeparator, CultureInfo.InvariantCulture.DateTimeFormat.TimeSeparator, " " };

            String customLongTimePattern = ci.DateTimeFormat.LongTimePattern;
            String[] tokens = customLongTimePattern.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            String customShortTimePattern = ci.DateTimeFormat.ShortTimePattern;
            String rebuiltShortTimePattern = String.Empty;

            int start = 0;
            foreach (String token in tokens)
            {
                // Finds the token text at or after the end of the previous token, so a token
                // repeated earlier in the pattern resolves to its own position.
                int index = customLongTimePattern.IndexOf(token, start);

                foreach (char[] charSet in charSets)
                {
                    if (token.IndexOfAny(charSet) >= 0 && customShortTimePattern.IndexOfAny(charSet) >= 0)
                    {
                        if (index > 0)
                        {
                            rebuiltShortTimePattern += customLongTimePattern.Substring(start, index - start);
                        }

                        rebuiltShortTimePattern += token;

                        break;
                    }
                }

                start = index + token.Length;
            }

            if (String.CompareOrdinal(rebuiltShortTimePattern, customShortTimePattern) != 0)
            {
                ci.DateTimeFormat.ShortTimePattern = rebuiltShortTimePattern;
            }
        }

        /// <summary>
        /// Lets a language item override the keyboard layout; with no override the base culture's
        /// layout is reported.
        /// </summary>
        public class CfmCultureInfo : CultureInfo
        {
            private Int32? myKeyboardLayoutId = null;

            public CfmCultureInfo(String name, Int32? keyboardLayoutId)
                : base(name)
            {
                this.myKeyboardLayoutId = keyboardLayoutId;
            }

            public override int KeyboardLayoutId
            {
                get
                {
                    return myKeyboardLayoutId.HasValue ? myKeyboardLayoutId.Value : base.KeyboardLayoutId;
                }
            }
        }

    }
}
