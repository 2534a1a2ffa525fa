using System.Runtime.Serialization;
using System;

namespace CfmShared.Data
{
    /// <summary>
    /// Provides info about the current EEG study.
    /// </summary>
	[DataContract]
	public class CfmStudyFlags
	{
		/// <summary>
		/// IsRequired makes deserialization fail when either flag is absent from the data.
		/// </summary>
		[DataMember(IsRequired = true)]
		private ECfmStudyFlagLifetime lifetimeFlag;

		[DataMember(IsRequired = true)]
		private ECfmStudyFlagArchive archiveFlag;

        /// <summary>
        /// Initializes a new instance of the <see cref="CfmStudyFlags">CfmStudyFlags</see> class.
        /// </summary>
        /// <param name="lifetimeFlag">The study lifetime flag.</param>
        /// <param name="archiveFlag">The study archive flag.</param>
		public CfmStudyFlags(ECfmStudyFlagLifetime lifetimeFlag, ECfmStudyFlagArchive archiveFlag)
		{
			this.lifetimeFlag = lifetimeFlag;
			this.archiveFlag  = archiveFlag;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="CfmStudyFlags">CfmStudyFlags</see> class using the default values.
        /// </summary>
		public CfmStudyFlags() : this(ECfmStudyFlagLifetime.Active, ECfmStudyFlagArchive.New)
		{}

        /// <summary>
        /// Initializes a new instance of the <see cref="CfmStudyFlags">CfmStudyFlags</see> class.
        /// </summary>
        /// <param name="directoryExtension">The extension to find flags from.</param>
		public CfmStudyFlags(string directoryExtension)
		{
			// An empty extension stands for a new study: Active and New.
			if (directoryExtension == string.Empty)
			{
				this.lifetimeFlag = ECfmStudyFlagLifetime.Active;
				this.archiveFlag  = ECfmStudyFlagArchive.New;
			}
			else
			{
				// Characters 1 and 2 of the extension are matched against the first letter of each
				// enum name, and character 0 is skipped. The cast assumes each enum value equals
				// its position in GetNames. No match gives -1, and an extension shorter than three
				// characters throws.
				this.lifetimeFlag = (ECfmStudyFlagLifetime)Array.FindIndex(Enum.GetNames(typeof(ECfmStudyFlagLifetime)), s => s[0] == directoryExtension[1]);
				this.archiveFlag  = (ECfmStudyFlagArchive)Array.FindIndex(Enum.GetNames(typeof(ECfmStudyFlagArchive)), s => s[0] == directoryExtension[2]);
			}
		}

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
            // Gives the two first letters, the inverse of the string constructor's characters 1
            // and 2. Where two names share a first letter, parsing returns the first of them.
            return string.Format( "{0}{1}",
                Enum.GetName(this.lifetimeFlag.GetType(), this.lifetimeFlag)[0],
                Enum.GetName(this.archiveFlag.GetType(), this.archiveFlag)[0] );
		}

        /// <summary>
        /// Gets or sets the study lifetime flag.
        /// </summary>
		public ECfmStudyFlagLifetime LifetimeFlag
		{
			get { return this.lifetimeFlag; }
			set 
			{
				this.lifetimeFlag = value;
			}
		}

        /// <summary>
        /// Gets or sets the study archive flag.
        /// </summary>
		public ECfmStudyFlagArchive ArchiveFlag
		{
			get { return this.archiveFlag; }
			set 
			{
				this.archiveFlag = value;
			}
		}
	}
}
