/*
 * Chooses the CSV delimiter for the thread's current culture by looking it up in the language
 * table, and falls back to the table's default when the culture is unlisted.
 */
namespace CfmShared.SharedSettings
{
    #region Using statements

    using System.Runtime.CompilerServices;
    using System.Xml.Schema;
    using System.Globalization;

    using NLog;

    #endregion


    public class CfmLanguageElements
    {
        public static string GetCSVDelimiter()
        {
            string ListSeparator = CfmLanguageList.CVS_DELIM_DEFAULT;
            var item = CfmLanguageList.GetItemByCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            if (item != null)
                ListSeparator = item.CSVDelim;
            return ListSeparator;
        }

    }
}
