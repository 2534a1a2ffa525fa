/*
 * Wraps the stream descriptions of one study as a single data-contract object.
 */
using System.Runtime.Serialization;

namespace CfmShared.Data
{
	[DataContract]
	public class CfmStudyContent
	{
		[DataMember(IsRequired=true)]
		public readonly CfmDataStreamContentItemInfo[] StreamsInfo;

		public CfmStudyContent(CfmDataStreamContentItemInfo[] streamsInfo)
		{
			this.StreamsInfo = streamsInfo;
		}
	}
}
