/*
 * Immutable record pairing a stream id and a view id with one numeric reading; its setters are
 * private, so only the constructor fills it.
 */
namespace CfmShared.Data
{
    using System;

    [Serializable]
    public class CfmLivePenData
    {
        public string StreamId { get; private set; }

        public string ViewId { get; private set; }

        public double Value { get; private set; }

        public CfmLivePenData(string streamId, string viewId, double value)
        {
            StreamId = streamId;
            ViewId = viewId;
            Value = value;
        }
    }
}
