/*
 * Keeps an in-memory list of license items, one per feature code, and mirrors it to a
 * CfmLicenses.xml file in the folder given by CfmPathEnvironment. Load fills the list from the
 * file. The add, change and remove methods edit the list, and Save rebuilds the whole XML document
 * from the list and overwrites the file. Each change goes through IsModified, which raises
 * ModifiedChanged on every assignment. Load, Save and DeleteAllLicenses reset the flag to false,
 * because afterwards the list and the file agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

namespace CfmShared.SharedSettings
{
    using CfmShared.Environment;

    public class CfmLicenseContainer
    {
        #region Fields (4)

        const string licenseFileName="CfmLicenses.xml";
        List<CfmLicenseItem> items = new List<CfmLicenseItem>();

        /// <summary>
        /// Holds the document from the last Load or Save, and is set to null when loading fails.
        /// </summary>
        XmlDocument licenseRepresentation;
        bool isModified;

        #endregion Fields

        #region Constructors (1)

        public CfmLicenseContainer()
        { }

        #endregion Constructors

        #region Events (1)

        public event EventHandler ModifiedChanged;

        #endregion Events

        #region Properties (2)

        public bool HasLicenses {
            // Reflects only the in-memory list, so it is false before Load has run, even if the
            // file holds licenses.
            get { return items.Count > 0; }
        }
        public bool IsModified
        {
            get { return isModified; }
            set
            {
                isModified = value;
                // Copying the delegate to a local before the null check keeps a handler that
                // unsubscribes between the check and the call from causing a null invocation.
                EventHandler evt = ModifiedChanged;
                if (evt != null)
                    evt(this, EventArgs.Empty);
            }
        }

        #endregion Properties

        #region Methods (10)

        // Public Methods (7) 

        public void AddLicense(string featureCode, string serialNumber, string activationCode, string corporateIdentity)
        {
            CfmLicenseItem newLicense = new CfmLicenseItem(featureCode);
            newLicense.SerialNumber = serialNumber;
            newLicense.ActivationCode = activationCode;
            newLicense.CorporateIdentity = corporateIdentity;
            //safety first
            foreach(CfmLicenseItem it in items){
                if (it.FeatureCode == featureCode){
                    items.Remove(it);
                    // Breaking right after Remove is required, because continuing a foreach over a
                    // List that was just changed throws InvalidOperationException; only the first
                    // item with this feature code is replaced.
                    break;
                }
            }
            items.Add(newLicense);
            IsModified = true;
        }

        public bool CacheValues(CfmLicenseItem item, string featureCode, string serialNumber, string activationCode, string corporateIdentity)
        {
            bool retValue=false;
            // Returns true and marks the container modified only when at least one of the four
            // values differs, so writing back unchanged form values leaves IsModified alone.
            if ((item.FeatureCode != featureCode)
                || (item.SerialNumber != serialNumber)
                || (item.ActivationCode != activationCode)
                || (item.CorporateIdentity != corporateIdentity))
            {
                retValue = true;
                item.FeatureCode = featureCode;
                item.SerialNumber = serialNumber;
                item.ActivationCode = activationCode;
                item.CorporateIdentity = corporateIdentity;
                IsModified = true;
            }
            return retValue;
        }

        /// <summary>
        /// Deletes all licenses from the license file.
        /// </summary>
        public void DeleteAllLicenses()
        {
            string cfmLicenseFilename = Path.Combine(CfmPathEnvironment.CfmLicensesFilePath, licenseFileName);
            if (File.Exists(cfmLicenseFilename))
            {
                File.Delete(cfmLicenseFilename);
            }
            items.Clear();
            // The flag goes back to false because the file and the list are now both empty.
            IsModified = false;
        }

        public CfmLicenseItem GetLicense(string featureCode)
        {
            CfmLicenseItem retValue = null;   
            foreach (CfmLicenseItem it in items)
            {
                // Matching uses ordinal string equality, so a feature code that differs only in
                // case is not found and null is returned.
                if (it.FeatureCode == featureCode)
                {
                    retValue = it;
                    break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Loads a CfmLicenses file into the LicenseRepresentation object.
        /// If there is no file, or it fails to load it stays empty. Changed Properties happen.
        /// </summary>
        public void Load()
        {
            items.Clear();
            
            string filename = Path.Combine(CfmPathEnvironment.CfmLicensesFilePath, licenseFileName);
            if (File.Exists(filename))
            {
                licenseRepresentation = new XmlDocument();
                // With no resolver, external resources referenced by the file, such as DTDs or
                // entities, are not fetched while loading.
                licenseRepresentation.XmlResolver = null;
                try
                {
                    licenseRepresentation.Load(filename);
                    // The path is relative to the document node, so the root element must be
                    // CfmLicenses, the root that BuildXmlRepresentation writes.
                    XmlNodeList licenseElements = licenseRepresentation.SelectNodes("CfmLicenses/License");
                    CfmLicenseItem item;
                    foreach (XmlNode licenseElement in licenseElements)
                    {
                        item = new CfmLicenseItem(licenseElement);
                        items.Add(item);
                    }
                }
                catch
                {
                    // Any load or parse error is swallowed, so a bad file reads like an absent
                    // one, though items parsed before the failure stay in the list.
                    licenseRepresentation = null;
                }
            }

            IsModified = false;
        }

        public void RemoveLicense(CfmLicenseItem cfmLicenseItem)
        {
            items.Remove(cfmLicenseItem);
            // The flag is set even when the item was not in the list.
            IsModified = true;
        }

        public void Save()
        {
            licenseRepresentation = BuildXmlRepresentation();
            StoreRepresentation(licenseRepresentation);
            // If writing throws, this line is not reached and IsModified stays true.
            IsModified = false;
        }

        // Private Methods (3) 

        /// <summary>
        /// Creates a xml representation of the license container.
        /// </summary>
        private XmlDocument BuildXmlRepresentation()
        {
            XmlDocument licenseRepresentation = new XmlDocument();
            licenseRepresentation.LoadXml("<CfmLicenses/>");
            foreach (CfmLicenseItem item in items)
            {
                // Each item creates its node through the target document, so the node belongs to
                // that document and can be appended; an empty list saves a bare CfmLicenses
                // element.
                XmlNode value = item.GetXmlRepresentation(licenseRepresentation);
                licenseRepresentation.DocumentElement.AppendChild(value);
            }
            return licenseRepresentation;
        }

        /// <summary>
        /// Stores the license representation into a file.
        /// </summary>
        private static void StoreRepresentation(XmlDocument toSave)
        {
            string filename = Path.Combine(CfmPathEnvironment.CfmLicensesFilePath, licenseFileName);
            string parentFolder = Path.GetDirectoryName(filename);
            // Creates the licenses folder on the first save so that XmlDocument.Save does not fail
            // on a missing directory.
            if (!Directory.Exists(parentFolder))
            {
                Directory.CreateDirectory(parentFolder);
            }
            toSave.Save(filename);
        }

        /// <summary>
        /// Modificiation function.
        /// sets a flag for every change and calls the event.
        /// </summary>
        private void UpdateNotifier()
        {
            IsModified = true;
        }
        #endregion Methods
    }
}
