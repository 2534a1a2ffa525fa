/*
 * Holds one marker's name, details, source, creation time and extra payload, marked for both
 * binary and data-contract serialization, with properties that outside code can set only through
 * the constructors.
 */
namespace CfmShared.Data
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [DataContract]
    public class CfmMarkerData
    {
        [DataMember]
        public string Name { get; private set; }

        [DataMember]
        public string Details { get; private set; }

        [DataMember]
        public ECfmEventSource Source { get; private set; }

        [DataMember]
        public DateTime? CreationDateTime { get; private set; }

        [DataMember]
        public object AdditionalInfo { get; private set; }

        /// <summary>
        /// Every other constructor chains down to this one, so each marker gets CreationDateTime
        /// stamped in UTC at construction; Details, Source and AdditionalInfo keep their defaults
        /// unless a longer overload sets them.
        /// </summary>
        public CfmMarkerData(string name)
        {
            Name = name;
            CreationDateTime = DateTime.UtcNow;
        }

        public CfmMarkerData(string name, string details) : this(name)
        {
            Details = details;
        }

        public CfmMarkerData(string name, string details, ECfmEventSource source)
            : this(name, details)
        {
            Source = source;
        }

        public CfmMarkerData(string name, string details, ECfmEventSource source, object additionalInfo) 
            : this(name, details, source)
        {
            AdditionalInfo = additionalInfo;
        }
    }
}
