/*
 * CfmLicenseItem holds four license strings and converts them to and from a "License" XML element
 * with one attribute per field. CfmLicenses keeps one shared CfmLicenseContainer, created and
 * loaded in its static constructor, and hands out that container or single items from it by
 * feature code.
 */
using System.Xml;

namespace CfmShared.SharedSettings
{
    #region CfmLicenseItem class

    public class CfmLicenseItem
    {
        protected string featureCode;
        protected string serialNumber = string.Empty;
        protected string activationCode = string.Empty;
        protected string corporateIdentity = string.Empty;

        /// <summary>
        /// The other three fields start as empty strings, so ToString and GetXmlRepresentation
        /// never see null for them, while featureCode is stored as given.
        /// </summary>
        public CfmLicenseItem(string featureCode)
        {
            this.featureCode = featureCode;
            serialNumber = "";
            activationCode = "";
            corporateIdentity = "";
        }

        /// <summary>
        /// The node must carry all four attributes; a missing one makes the indexer return null,
        /// and reading Value then throws NullReferenceException.
        /// </summary>
        public CfmLicenseItem(XmlNode licenseNode)
        {
            AssignDataFromNode(licenseNode);
        }

        public string FeatureCode
        {
            get { return featureCode; }
            set { featureCode = value; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        public string ActivationCode
        {
            get { return activationCode; }
            set { activationCode = value; }
        }

        public string CorporateIdentity
        {
            get { return corporateIdentity; }
            set { corporateIdentity = value; }
        }

        /// <summary>
        /// Fields are joined with slashes, so empty fields leave adjacent slashes; for example,
        /// feature "A", serial "1" and the rest empty gives "A/1//".
        /// </summary>
        public override string ToString()
        {
            return featureCode + "/" + serialNumber + "/" + activationCode + "/" + corporateIdentity;
        }

        /// <summary>
        /// The element is created by destination but not inserted anywhere, so the caller must
        /// append it; each attribute is appended first and then looked up by name to set its value.
        /// </summary>
        internal XmlNode GetXmlRepresentation(XmlDocument destination)
        {
            XmlNode licenseNode = destination.CreateElement("License");
            licenseNode.Attributes.Append(destination.CreateAttribute("featureCode"));
            licenseNode.Attributes["featureCode"].Value = featureCode;
            licenseNode.Attributes.Append(destination.CreateAttribute("serialNumber"));
            licenseNode.Attributes["serialNumber"].Value = serialNumber;
            licenseNode.Attributes.Append(destination.CreateAttribute("activationCode"));
            licenseNode.Attributes["activationCode"].Value = activationCode;
            licenseNode.Attributes.Append(destination.CreateAttribute("corporateIdentity"));
            licenseNode.Attributes["corporateIdentity"].Value = corporateIdentity;
            return licenseNode;
        }

        protected void AssignDataFromNode(XmlNode licenseNode)
        {
            featureCode = licenseNode.Attributes["featureCode"].Value;
            serialNumber = licenseNode.Attributes["serialNumber"].Value;
            activationCode = licenseNode.Attributes["activationCode"].Value;
            corporateIdentity = licenseNode.Attributes["corporateIdentity"].Value;
        }
    }

    #endregion

    public class CfmLicenses
    {
        static CfmLicenseContainer licenses;

        /// <summary>
        /// Runs once, before the first use of GetLicenses or GetLicense, so both see the same
        /// container after Load has been called.
        /// </summary>
        static CfmLicenses()
        {
            licenses = new CfmLicenseContainer();
            if (licenses != null)
            {
                licenses.Load();
            }
        }

        public static CfmLicenseContainer GetLicenses()
        {
            return licenses;
        }

        public static CfmLicenseItem GetLicense(string featureCode)
        {
            CfmLicenseItem item = null;
            if (licenses != null)
            {
                item = licenses.GetLicense(featureCode);
            }
            return item;
        }
    }
}
