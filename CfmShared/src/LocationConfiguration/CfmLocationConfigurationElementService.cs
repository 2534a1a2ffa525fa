/*
 * Holds the settings of one location and converts them to and from a Location XML element with one
 * attribute per property. The constructor supplies defaults that stay in place for any attribute
 * FromXml leaves unread. ToXml writes every property through AppendAttribute under the same
 * EXTERNAL_ names that FromXml reads, so those constants define the file format on both sides.
 * FromXml reports failure by returning false rather than throwing, and values parsed before the
 * failure remain set.
 */
using System;
using System.Linq;
using CfmShared.SharedSettings;
using System.Xml;

namespace CfmShared.LocationConfiguration
{
    internal class CfmLocationConfigurationElementService : ICfmLocationConfigurationElement
    {
        /// <summary>
        /// Defaults for a new element, such as one from the collection's Create; IsReadonly is left
        /// at false. Strings start empty rather than null because ToXml calls ToString on every
        /// value.
        /// </summary>
        public CfmLocationConfigurationElementService()
        {            
            IsActive = true;
            IsHosted = true;
            IsRemovable = true;
            Name = string.Empty;
            Address = string.Empty;
            Port = 0;
            RootPath = string.Empty;
            Description = string.Empty;
            ClientDescription = string.Empty;
            ExposeMex = false;
            IsArchiveDestination = false;
            LocationType = ECfmLocationType.LocalHardDrive;
            AllowStudiesOverride = true;
            QuotaCautionThresholdMegabytes = 0;
            QuotaWarningThresholdMegabytes = 0;
            LogicalHeadboxImplementation = String.Empty;
        }

        public bool IsReadonly { get; set; }
        public bool IsActive { get; set; }
        public bool IsHosted { get; set; }
        public bool IsRemovable { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string RootPath { get; set; }
        public string Description { get; set; }
        public string ClientDescription { get; set; }
        public bool ExposeMex { get; set; }
        public bool IsArchiveDestination { get; set; }
        public ECfmLocationType LocationType { get; set; }
        public bool AllowStudiesOverride { get; set; }
        public int QuotaCautionThresholdMegabytes { get; set; }
        public int QuotaWarningThresholdMegabytes { get; set; }
        public string LogicalHeadboxImplementation { get; set; }

        /// <summary>
        /// These attribute names, including the two threshold names as spelled, must match both the
        /// files already written and what ToXml emits; renaming one makes FromXml fail on existing
        /// files.
        /// </summary>
        private const string EXTERNAL_IsReadonly =   "isReadonly";
        private const string EXTERNAL_IsActive =   "isActive";
        private const string EXTERNAL_IsHosted =   "isHosted";
        private const string EXTERNAL_IsRemovable =   "isRemovable";
        private const string EXTERNAL_Name =   "name";
        private const string EXTERNAL_Address =   "address";
        private const string EXTERNAL_Port =   "port";
        private const string EXTERNAL_RootPath =   "rootPath";
        private const string EXTERNAL_Description =   "description";
        private const string EXTERNAL_ClientDescription = "clientDescription";
        private const string EXTERNAL_ExposeMex =   "exposeMex";
        private const string EXTERNAL_IsArchiveDestination =   "isArchiveDestination";
        private const string EXTERNAL_LocationType =   "locationType";
        private const string EXTERNAL_AllowStudiesOverride = "allowStudiesOverride";
        private const string EXTERNAL_QuotaCautionThresholdMegabytes = "cuotaCautionThresholdMegabytes";
        private const string EXTERNAL_QuotaWarningThresholdMegabytes = "cuotaWarningThresholdMegabytes";
        private const string EXTERNAL_LogicalHeadboxImplementation = "logicalHeadboxImplementation";

        /// <summary>
        /// Returns false when a required attribute is missing (the indexer yields null, so .Value
        /// throws) or a value does not parse, e.g. port="abc" makes int.Parse throw. Properties
        /// assigned before the failing attribute keep their new values, and later ones keep what
        /// they held.
        /// </summary>
        internal bool FromXml(XmlNode node)
        {
            bool succeeded = true;
            try
            {
                // Only isReadonly and allowStudiesOverride are optional; every other attribute read below must be present.
                if (node.Attributes[EXTERNAL_IsReadonly] == null)
                {
                    // IsReadonly attribute may not be available in locations.Senza files.
                    this.IsReadonly = false;
                }
                else
                {
                    this.IsReadonly = bool.Parse(node.Attributes[EXTERNAL_IsReadonly].Value);                    
                }

                // bool.Parse ignores case, so both "true" and the "True" that ToXml writes are
                // accepted; anything else, such as "1", fails the load.
                this.IsActive = bool.Parse(node.Attributes[EXTERNAL_IsActive].Value);
                this.IsHosted = bool.Parse(node.Attributes[EXTERNAL_IsHosted].Value);
                this.IsRemovable = bool.Parse(node.Attributes[EXTERNAL_IsRemovable].Value);

                this.Name = node.Attributes[EXTERNAL_Name].Value;
                this.Address = node.Attributes[EXTERNAL_Address].Value;
                this.Port = int.Parse(node.Attributes[EXTERNAL_Port].Value);
                this.RootPath = node.Attributes[EXTERNAL_RootPath].Value;
                this.Description = node.Attributes[EXTERNAL_Description].Value;
                this.ClientDescription = node.Attributes[EXTERNAL_ClientDescription].Value;
                this.ExposeMex = bool.Parse(node.Attributes[EXTERNAL_ExposeMex].Value);                
                this.IsArchiveDestination = bool.Parse(node.Attributes[EXTERNAL_IsArchiveDestination].Value);                
                // Enum.Parse takes the member name that ToXml writes via ToString, e.g.
                // "LocalHardDrive"; here it is case-sensitive and also accepts a numeric string.
                this.LocationType = (ECfmLocationType)Enum.Parse(typeof(ECfmLocationType), node.Attributes[EXTERNAL_LocationType].Value);
                // allowStudiesOverride may be absent from older files; a loaded element then
                // keeps its default of true.
                if (node.Attributes[EXTERNAL_AllowStudiesOverride] != null)
                {
                    this.AllowStudiesOverride = bool.Parse(node.Attributes[EXTERNAL_AllowStudiesOverride].Value);
                }
                this.QuotaCautionThresholdMegabytes = int.Parse(node.Attributes[EXTERNAL_QuotaCautionThresholdMegabytes].Value);
                this.QuotaWarningThresholdMegabytes= int.Parse(node.Attributes[EXTERNAL_QuotaWarningThresholdMegabytes].Value);
                this.LogicalHeadboxImplementation = node.Attributes[EXTERNAL_LogicalHeadboxImplementation].Value;
            }
            catch
            {
                // Any exception lands here, including the one thrown for a non-element node such
                // as a comment, whose Attributes is null.
                succeeded = false;
            }

            return succeeded;
        }

        /// <summary>
        /// Builds a detached Location element owned by document, which the caller must append.
        /// isReadonly and allowStudiesOverride are written every time, so a file saved here never
        /// relies on the optional-attribute defaults in FromXml.
        /// </summary>
        internal XmlNode ToXml(XmlDocument document)
        {
            XmlNode node = document.CreateElement("Location");
            // location elements
            AppendAttribute(document, node, EXTERNAL_IsReadonly, this.IsReadonly);            
            AppendAttribute(document, node, EXTERNAL_IsActive, this.IsActive);            
            AppendAttribute(document, node, EXTERNAL_IsHosted, this.IsHosted);            
            AppendAttribute(document, node, EXTERNAL_IsRemovable, this.IsRemovable);            
            AppendAttribute(document, node, EXTERNAL_Name, this.Name);            
            AppendAttribute(document, node, EXTERNAL_Address, this.Address);
            AppendAttribute(document, node, EXTERNAL_Port, this.Port);
            AppendAttribute(document, node, EXTERNAL_RootPath, this.RootPath);
            AppendAttribute(document, node, EXTERNAL_Description, this.Description);
            AppendAttribute(document, node, EXTERNAL_ClientDescription, this.ClientDescription);
            AppendAttribute(document, node, EXTERNAL_ExposeMex, this.ExposeMex);
            AppendAttribute(document, node, EXTERNAL_IsArchiveDestination, this.IsArchiveDestination);
            AppendAttribute(document, node, EXTERNAL_LocationType, this.LocationType);
            AppendAttribute(document, node, EXTERNAL_AllowStudiesOverride, this.AllowStudiesOverride);
            AppendAttribute(document, node, EXTERNAL_QuotaCautionThresholdMegabytes, this.QuotaCautionThresholdMegabytes);
            AppendAttribute(document, node, EXTERNAL_QuotaWarningThresholdMegabytes, this.QuotaWarningThresholdMegabytes);
            AppendAttribute(document, node, EXTERNAL_LogicalHeadboxImplementation, this.LogicalHeadboxImplementation);
            
            return node;
        }

        /// <summary>
        /// Creates the attribute from the same document so that Append accepts it, and stores
        /// content.ToString(): a bool becomes "True" or "False", an int its decimal digits. A null
        /// content throws NullReferenceException, so string properties must not be null when
        /// saving.
        /// </summary>
        private void AppendAttribute(XmlDocument document, XmlNode parent, string name, object content)
        {
            XmlAttribute attribute = document.CreateAttribute(name);
            attribute.Value = content.ToString();
            parent.Attributes.Append(attribute);
        }
    }
}
