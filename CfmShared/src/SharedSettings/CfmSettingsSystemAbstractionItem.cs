using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CfmShared.SharedSettings
{
    public class CfmSettingsSystemAbstractionItem : IComparable<CfmSettingsSystemAbstractionItem>
    {
        public readonly string FolderPath;
        public readonly string FolderName;
        /// <summary>
        /// Either four parsed integers or null, depending on whether FolderName parsed.
        /// </summary>
        public readonly int[] DecodedVersion;
        public readonly bool IsUserConfigPresent;
        public readonly bool IsLastKnownGoodPresent;

        public CfmSettingsSystemAbstractionItem(string folderPath, string folderName, bool isUserConfigPresent, bool isLastKnownGoodPresent)
        {
            this.FolderPath = folderPath;
            this.FolderName = folderName;
            this.DecodedVersion = ParseStringVersion(folderName);
            this.IsUserConfigPresent = isUserConfigPresent;
            this.IsLastKnownGoodPresent = isLastKnownGoodPresent;
        }

        #region IComparable<CfmSettingsSystemAbstractionItem> Members

        /// <summary>
        /// Throws ArgumentException if either folder name did not parse, so every item being sorted
        /// needs a valid version.
        /// </summary>
        public int CompareTo(CfmSettingsSystemAbstractionItem other)
        {
            // A null other throws NullReferenceException here before CompareArrays is reached.
            return CompareArrays(this.DecodedVersion, other.DecodedVersion);
        }

        #endregion

        internal static int[] ParseStringVersion(string version)
        {
            int[] decodedVersion = null;
            string[] aux;
            try
            {
                // A null version throws here and is caught, so the method returns null.
                aux = version.Split('.');
            }
            catch
            {
                return decodedVersion;
            }
            int i;
            try
            {
                // Only names with exactly four dot-separated parts parse: "1.2.3" or "1.2.3.4.5"
                // return null.
                if (aux.Length == 4)
                {
                    decodedVersion = new int[4];
                    for (i = 0; i < 4; i++)
                    {
                        try
                        {
                            decodedVersion[i] = int.Parse(aux[i]);
                        }
                        catch
                        {
                            // A part that is not an integer, such as the "b" in "1.b.3.4", makes
                            // the whole result null.
                            decodedVersion = null;
                        }
                    }
                }
            }
            catch
            {
                decodedVersion = null;
            }
            return decodedVersion;
        }

        /// <summary>
        /// The first differing element decides the result. Both arrays must be non-null and the
        /// same length.
        /// </summary>
        static internal int CompareArrays(int[] p1, int[] p2)
        {
            if (p1 == null || p2 == null) { throw new ArgumentException("Null arrays are not permitted"); }
            if (p1.Length != p2.Length) { throw new ArgumentException("Array lengths should be equal for comparison"); }

            // For {1,2,3,4} against {1,2,10,0}, index 2 decides and the result is -1. The
            // comparison is numeric, so 10 ranks above 3, unlike a string comparison of the folder
            // names.
            for (int i = 0; i < p1.Length; i++)
            {
                if (p1[i] < p2[i]) return -1;
                if (p1[i] > p2[i]) return 1;
            }
            return 0;
        }
    }
}
