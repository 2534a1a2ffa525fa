// Stand-in for the XML settings store of the maker's RENTAVIA.Utilities assembly
// (RENTAVIA.Utilities.XMLSettings.XMLSettings), written from its caller, CommonUserSettings'
// export and import. A key/value store in an XML document under a given root element, one child
// element a key, kept in a file or a stream: the document is read in the constructor and every
// PutSetting writes it back at once. Values are text in the current culture; a StringCollection
// is one <item> element a string.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Xml;

namespace RENTAVIA.Utilities.XMLSettings
{
    public class XMLSettings
    {
        private const string ItemElementName = "item";

        private readonly string fileName;
        private readonly Stream stream;
        private readonly XmlDocument document = new XmlDocument();
        private readonly XmlElement root;

        /// <summary>Settings kept in a file, which need not exist yet.</summary>
        public XMLSettings(string fileName, string rootElementName)
        {
            this.fileName = fileName;
            if (File.Exists(fileName))
                document.Load(fileName);
            root = GetOrCreateRoot(rootElementName);
        }

        /// <summary>Settings kept in a stream, read from its current position; an empty stream starts empty.</summary>
        public XMLSettings(Stream stream, string rootElementName)
        {
            this.stream = stream;
            if (stream.Length > stream.Position)
                document.Load(stream);
            root = GetOrCreateRoot(rootElementName);
        }

        private XmlElement GetOrCreateRoot(string rootElementName)
        {
            XmlElement element = document.DocumentElement;
            if (element == null)
            {
                element = document.CreateElement(rootElementName);
                document.AppendChild(element);
            }
            else if (element.Name != rootElementName)
            {
                throw new XmlException("Root element is " + element.Name + ", expected " + rootElementName);
            }
            return element;
        }

        public void PutSetting(string key, string value)
        {
            SetElement(key).InnerText = value ?? "";
            Write();
        }

        public void PutSetting(string key, bool value)
        {
            PutSetting(key, value.ToString(CultureInfo.CurrentCulture));
        }

        public void PutSetting(string key, int value)
        {
            PutSetting(key, value.ToString(CultureInfo.CurrentCulture));
        }

        public void PutSetting(string key, double value)
        {
            PutSetting(key, value.ToString(CultureInfo.CurrentCulture));
        }

        public void PutSetting(string key, StringCollection value)
        {
            if (value == null)
            {
                XmlElement old = root[key];
                if (old != null)
                    root.RemoveChild(old);
            }
            else
            {
                XmlElement element = SetElement(key);
                foreach (string item in value)
                    element.AppendChild(document.CreateElement(ItemElementName)).InnerText = item ?? "";
            }
            Write();
        }

        public string GetSetting(string key, string defaultValue)
        {
            XmlElement element = root[key];
            return element == null ? defaultValue : element.InnerText;
        }

        public bool GetSetting(string key, bool defaultValue)
        {
            XmlElement element = root[key];
            return element == null ? defaultValue : Convert.ToBoolean(element.InnerText, CultureInfo.CurrentCulture);
        }

        public int GetSetting(string key, int defaultValue)
        {
            XmlElement element = root[key];
            return element == null ? defaultValue : Convert.ToInt32(element.InnerText, CultureInfo.CurrentCulture);
        }

        public double GetSetting(string key, double defaultValue)
        {
            XmlElement element = root[key];
            return element == null ? defaultValue : Convert.ToDouble(element.InnerText, CultureInfo.CurrentCulture);
        }

        public StringCollection GetSetting(string key, StringCollection defaultValue)
        {
            XmlElement element = root[key];
            if (element == null)
                return defaultValue;
            StringCollection result = new StringCollection();
            foreach (XmlNode item in element.SelectNodes(ItemElementName))
                result.Add(item.InnerText);
            return result;
        }

        /// <summary>The key's element, emptied, or a new one.</summary>
        private XmlElement SetElement(string key)
        {
            XmlElement element = root[key];
            if (element == null)
                element = (XmlElement)root.AppendChild(document.CreateElement(key));
            else
                element.RemoveAll();
            return element;
        }

        private void Write()
        {
            if (stream != null)
            {
                stream.Position = 0;
                stream.SetLength(0);
                document.Save(stream);
            }
            else
            {
                document.Save(fileName);
            }
        }
    }
}
