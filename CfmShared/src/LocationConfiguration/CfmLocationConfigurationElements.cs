/*
 * Keeps location elements in insertion order in a list and by Name in a dictionary, and reads or
 * writes them as a Locations XML element. Add and Remove update both stores, so lookups by index
 * and by name agree as long as elements change only through them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CfmShared.SharedSettings;
using NLog;
using System.Xml;

namespace CfmShared.LocationConfiguration
{
    internal class CfmLocationConfigurationElements : ICfmLocationConfigurationElements
    {
        private List<ICfmLocationConfigurationElement> list = new List<ICfmLocationConfigurationElement>();
        private Dictionary<string, ICfmLocationConfigurationElement> dictionary = new Dictionary<string, ICfmLocationConfigurationElement>();
        
        public ICfmLocationConfigurationElement this[int index]
        {
            get
            {
                return list[index];
            }

            set
            {
                list[index] = value;
            }
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException.
        /// </summary>
        public ICfmLocationConfigurationElement this[string name]
        {
            get
            {
                return dictionary[name];
            }
        }

        /// <summary>
        /// Names must be unique: a name already present makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void Add(ICfmLocationConfigurationElement newElement)
        {
            list.Add(newElement);
            dictionary.Add(newElement.Name, newElement);
        }

        public void Remove(ICfmLocationConfigurationElement element)
        {
            list.Remove(element);
            dictionary.Remove(element.Name);
        }
           
        public ICfmLocationConfigurationElement Create()
        {
            return new CfmLocationConfigurationElementService();
        }

        public IEnumerator GetEnumerator()
        {
            return (IEnumerator)list.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)list).CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Each element must be a CfmLocationConfigurationElementService, as Create and FromXml
        /// produce, or the cast throws. FromXml reads Locations under a LocationsConfiguration
        /// root, so the returned node has to be placed there to be read back.
        /// </summary>
        internal XmlNode ToXml(XmlDocument document)
        {
            XmlNode node = document.CreateElement("Locations");

            for (int i = 0; i < this.Count; ++i)
            {
                XmlNode child = ((CfmLocationConfigurationElementService)this[i]).ToXml(document);
                node.AppendChild(child);
            }

            return node;
        }

        /// <summary>
        /// Adds one element per child of Locations to whatever is already held, even when that
        /// child failed to parse; the result is false if any child failed. A document without
        /// LocationsConfiguration/Locations leaves rootNode null and throws.
        /// </summary>
        internal bool FromXml(XmlDocument document)
        {
            bool succeeded = true;

            XmlNode rootNode = document.SelectSingleNode("LocationsConfiguration/Locations");

            for (int i = 0; i < rootNode.ChildNodes.Count; ++i)
            {
                CfmLocationConfigurationElementService element = new CfmLocationConfigurationElementService();
                succeeded &= element.FromXml(rootNode.ChildNodes[i]);
                Add(element);
            }
            
            return succeeded;
        }
    }
}
