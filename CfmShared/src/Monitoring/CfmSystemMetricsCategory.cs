/*
 * Keeps a fixed set of named text metrics, each stored in the assembly's machine-scoped isolated
 * storage. CfmSystemMetricsCategory builds one element object for each type in elementTypes and
 * serves them by name or by enumeration. Shown elements keep their value in memory and, on
 * Persist, write it right away on the calling thread to a file named after their type;
 * RestoreFromPersistence reads it back. ResetCategory clears each element's stored value through
 * ResetToDefault.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Security.Permissions;

using CfmShared.Properties;

namespace CfmShared.Monitoring
{
    public sealed class CfmSystemMetricsCategory
        : IEnumerable<CfmSystemMetricsElement>
    {
        private static Type[] elementTypes = new Type[]
            {
                typeof( CfmSystemMetricsElementMachineID ),
                typeof( CfmSystemMetricsElementHBSerialNumber ),
                typeof( CfmSystemMetricsElementHBHardwareVersion ),
                typeof( CfmSystemMetricsElementHBSoftwareVersion ),
                typeof( CfmSystemMetricsElementHBCalibration )
            };

        private Dictionary<string, CfmSystemMetricsElement> instanceElements = InstantiateElements();

        /// <summary>
        /// Keys each new element by ElementName; a duplicate name makes Add throw
        /// ArgumentException, and a type with no parameterless constructor makes Activator throw.
        /// </summary>
        private static Dictionary<string, CfmSystemMetricsElement> InstantiateElements()
        {
            Dictionary<string, CfmSystemMetricsElement> elements = new Dictionary<string, CfmSystemMetricsElement>();

            for(int i = 0; i < elementTypes.Length; ++i)
            {
                CfmSystemMetricsElement instance =
                    (CfmSystemMetricsElement) Activator.CreateInstance(elementTypes[i]);

                elements.Add(instance.ElementName, instance);
            }
            return elements;
        }

        /// <summary>
        /// Works on fresh objects, so the in-memory values of elements held elsewhere stay as they
        /// are. For the elements shown, ResetToDefault persists an empty string, which replaces
        /// what was stored.
        /// </summary>
        public static void ResetCategory()
        {
            Dictionary<string, CfmSystemMetricsElement> instanceElements = InstantiateElements();

            foreach (CfmSystemMetricsElement element in instanceElements.Values)
            {
                element.ResetToDefault();
            }
        }

        public CfmSystemMetricsCategory()
        {
            instanceElements = InstantiateElements();
        }

        /// <summary>
        /// An unknown name returns null rather than throwing.
        /// </summary>
        public CfmSystemMetricsElement this[ string elementName ]
        {
            get
            {
                CfmSystemMetricsElement element = null;
                instanceElements.TryGetValue( elementName, out element );
                return element;
            }
        }

        public IEnumerator<CfmSystemMetricsElement> GetEnumerator()
        {
            return instanceElements.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return instanceElements.Values.GetEnumerator();
        }
    }

    /// <summary>
    /// elementValue is null until SetElementValue, ResetToDefault or a successful
    /// RestoreFromPersistence sets it.
    /// </summary>
    public abstract class CfmSystemMetricsElement
    {
        protected string elementName;
        protected string elementHelp;
        protected string localizedName;
        protected string elementValue;

        public CfmSystemMetricsElement(string elementName, string elementHelp, string localizedName)
        {
            this.elementName = elementName;
            this.elementHelp = elementHelp;
            this.localizedName = localizedName;
        }

        internal string ElementName
        {
            get
            {
                return elementName;
            }
        }

        public string LocalizedName
        {
            get
            {
                return localizedName;
            }
        }

        public abstract void SetElementValue( string element );
        public abstract string GetLocalizedValue();
        public abstract void ResetToDefault();

        /// <summary>
        /// Does nothing by default; an element that doesn't override this isn't stored.
        /// </summary>
        public virtual void Persist()
        {

        }

        public virtual void RestoreFromPersistence()
        {
        }
    }

    public class CfmSystemMetricsElementHBSerialNumber : CfmSystemMetricsElement
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

        public CfmSystemMetricsElementHBSerialNumber()
            : base("DABSerialNumber","DAB serial number",Resources.MetricsSerialNumber)
        {
        }

        /// <summary>
        /// Only sets the in-memory value; Persist must be called to store it.
        /// </summary>
        public override void SetElementValue( string element )
        {
            elementValue = element;
        }

        public override string GetLocalizedValue()
        {
            return elementValue;
        }

        public override void ResetToDefault()
        {
            elementValue = "";
            Persist();
        }

        /// <summary>
        /// Writes on the calling thread, with no lock. BinaryWriter.Write(string) puts a length
        /// prefix before the bytes, and ReadString reads just that many, so a shorter new value
        /// works even though OpenOrCreate leaves old bytes after it. A null elementValue makes
        /// Write throw ArgumentNullException, which is caught and logged.
        /// </summary>
        public override void Persist()
        {
            try
            {
                using( IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream( GetType().ToString(),
                            FileMode.OpenOrCreate,
                            countersStorage ) )
                {
                    BinaryWriter storageWriter = new BinaryWriter(storageStream);
                    storageWriter.Write(elementValue);
                    storageStream.Close();
                }
            }
            catch (Exception x)
            {
                log.Error("Couldn't persist element {0}. <<{1}>>", GetType().ToString(), x.Message);
                log.ErrorException("EXCEPTION:\r\n", x);
            }
        }

        /// <summary>
        /// A missing or unreadable file is logged and leaves elementValue as it was.
        /// </summary>
        public override void RestoreFromPersistence()
        {
            try
            {
                using (IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(GetType().ToString(),
                        FileMode.Open,
                        countersStorage))
                {
                    BinaryReader storageReader = new BinaryReader(storageStream);
                    elementValue = storageReader.ReadString();
                    storageStream.Close();
                }
            }
            catch (Exception x)
            {
                log.Error("Couldn't restore element {0}. <<{1}>>", GetType().ToString(), x.Message);
            }
        }
    }

    /// <summary>
    /// Uses the same store-by-type-name scheme as the serial number element, but its Persist logs
    /// only the exception message.
    /// </summary>
    public class CfmSystemMetricsElementHBCalibration : CfmSystemMetricsElement
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        private IsolatedStorageFile countersStorage = IsolatedStorageFile.GetMachineStoreForAssembly();

        public CfmSystemMetricsElementHBCalibration()
            : base("DABCalibration","DAB calibration",Resources.MetricsCalibration)
        {
        }

        public override void SetElementValue( string element )
        {
            elementValue = element;
        }

        public override string GetLocalizedValue()
        {
            return elementValue;
        }

        public override void ResetToDefault()
        {
            elementValue = "";
            Persist();
        }

        /// <summary>
        /// The file holds a length-prefixed string under this type's full name; OpenOrCreate
        /// creates it on the first save.
        /// </summary>
        public override void Persist()
        {
            try
            {
                using (IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(GetType().ToString(),
                            FileMode.OpenOrCreate,
                            countersStorage))
                {
                    BinaryWriter storageWriter = new BinaryWriter(storageStream);
                    storageWriter.Write(elementValue);
                    storageStream.Close();
                }
            }
            catch (Exception x)
            {
                log.Error("Couldn't persist element {0}. <<{1}>>", GetType().ToString(), x.Message);
            }
        }

        /// <summary>
        /// With nothing saved yet, FileMode.Open throws; the catch logs it and keeps the current
        /// value.
        /// </summary>
        public override void RestoreFromPersistence()
        {
            try
            {
                using (IsolatedStorageFileStream storageStream = new IsolatedStorageFileStream(GetType().ToString(),
                        FileMode.Open,
                        countersStorage))
                {
                    BinaryReader storageReader = new BinaryReader(storageStream);
                    elementValue = storageReader.ReadString();
                    storageStream.Close();
                }
            }
            catch (Exception x)
            {
                log.Error("Couldn't restore element {0}. <<{1}>>", GetType().ToString(), x.Message);
            }
        }
    }

}
