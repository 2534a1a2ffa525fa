/*
 * Turns byte counts into localized text using binary units, with a fallback text for unknown
 * values.
 */
namespace CfmShared.Helpers {
	using System.Runtime.CompilerServices;

	public static class CfmSpaceConverter {

		static CfmSpaceConverter() {
			SpaceValuleUnknown = CfmShared.Properties.Resources.SpaceValueUnknown;
		}

		public static string SpaceValuleUnknown { get; private set; }

		/// <summary>
		/// Thresholds are powers of 1024. 1536 bytes becomes 1.5, passed to the SpaceFormat
		/// resource with the kilobyte label, while anything under 1024 is printed as a whole number
		/// with the bytes label. Gigabytes is the largest unit.
		/// </summary>
		public static string SpaceToString(long originalSpace) {
			string str;
			double space = originalSpace;
			string format = CfmShared.Properties.Resources.SpaceFormat;
			if(space < 1024) {
				str = string.Format("{0} {1}", originalSpace, CfmShared.Properties.Resources.SpaceBytes);
			}
			else if(space < 1048576) {
				str = string.Format(format, space / 1024, CfmShared.Properties.Resources.SpaceKilobytes);
			}
			else if(space < 1073741824) {
				str = string.Format(format, space / 1048576, CfmShared.Properties.Resources.SpaceMegabytes);
			}
			else {
				str = string.Format(format, space / 1073741824, CfmShared.Properties.Resources.SpaceGigabytes);
			}
			return str;
		}

		/// <summary>
		/// A null value gives an empty string when useBlankIfNull is set, and the unknown-value
		/// text otherwise.
		/// </summary>
		public static string SpaceToString(long? originalSpace, bool useBlankIfNull) {
			string str = string.Empty;
			if(originalSpace != null) {
				str = SpaceToString(originalSpace.Value);
			}
			else if(!useBlankIfNull) {
				str = SpaceValuleUnknown;
			}
			return str;
		}
	}
}
