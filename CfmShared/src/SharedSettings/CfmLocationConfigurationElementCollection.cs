/*
 * Provides a configuration section collection of location elements keyed by their Name and exposes
 * it through ICfmLocationConfigurationElements. The AddRemoveClearMap type lets the configuration
 * file use add, remove and clear entries. Elements passed in through the interface are cast to
 * CfmLocationConfigurationElement, so any other implementation causes an InvalidCastException.
 */
using System.Configuration;
using CfmShared.LocationConfiguration;

namespace CfmShared.SharedSettings {
	[ConfigurationCollection(typeof(CfmLocationConfigurationElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
	internal class CfmLocationConfigurationElementCollection : ConfigurationElementCollection, ICfmLocationConfigurationElements {
		/// <summary>
		/// The collection declares no properties of its own, so one shared empty collection serves
		/// every instance.
		/// </summary>
		static  ConfigurationPropertyCollection properties;
		 static CfmLocationConfigurationElementCollection(){
			properties = new ConfigurationPropertyCollection();
		}

		protected override ConfigurationPropertyCollection Properties
		{
			get
			{
				return properties;
			}
		}

		public override ConfigurationElementCollectionType CollectionType
		{
			get
			{
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}

	
		public ICfmLocationConfigurationElement this[int index]
		{
			get
			{
				return (CfmLocationConfigurationElement)BaseGet(index);
			}
			set
			{
				// The setter replaces whatever element sits at the index and then inserts the new
				// one at that same position.
				if (BaseGet(index) != null)
				{
					BaseRemoveAt(index);
				}
				BaseAdd(index, (CfmLocationConfigurationElement)value);
			}
		}

		new public ICfmLocationConfigurationElement this[string name]
		{
			get
			{
				return (CfmLocationConfigurationElement)BaseGet(name);
			}

		}

		#region ICfmLocationConfigurationElements Members

		protected override ConfigurationElement CreateNewElement()
		{
			return new CfmLocationConfigurationElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			// This key is what BaseAdd and BaseRemove use; two elements with the same Name map to
			// one entry.
			return (element as ICfmLocationConfigurationElement).Name;
		}

		public void Add(ICfmLocationConfigurationElement newElement)
		{
			BaseAdd((CfmLocationConfigurationElement)newElement);
		}

		public void Remove(ICfmLocationConfigurationElement element)
		{
			BaseRemove(element.Name);
		}

		public ICfmLocationConfigurationElement Create()
		{
			// Returns a new, unattached element; the caller must pass it to Add for it to become
			// part of the collection.
			return CreateNewElement() as ICfmLocationConfigurationElement;
		}

		#endregion
		
	}
}
