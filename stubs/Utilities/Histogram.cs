// Stand-in for the histograms of the maker's RENTAVIA.Utilities assembly
// (RENTAVIA.Utilities.Histogram.OlyCFMHistogram and OlyIMPHistogram), written from their callers
// in CfmShared. Each counts one 15-s slice of a channel's samples into HistogramSize buckets
// spanning the value range its stream declares (CfmStreamCfm: -0.002..+0.002 V, CfmStreamImpedance:
// 0..25000 ohm), and turns the buckets into one grey byte each, from GreyscaleMin to 255.
using System;

namespace RENTAVIA.Utilities.Histogram
{
    /// <summary>Histogram shape, stored with every slice for the renderer.</summary>
    public class HistogramInit
    {
        public ushort GreyscaleMin;
        public ushort HistogramSize;
    }

    /// <summary>Bucket counting and grey levels shared by both histograms.</summary>
    public abstract class OlyHistogram
    {
        private readonly double minValue;
        private readonly double maxValue;

        public HistogramInit Init { get; private set; }

        protected OlyHistogram(double minValue, double maxValue, ushort greyscaleMin, ushort histogramSize)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            Init = new HistogramInit { GreyscaleMin = greyscaleMin, HistogramSize = histogramSize };
        }

        /// <summary>
        /// Counts the samples into HistogramSize equal buckets from the lowest to the highest value of
        /// the range. With clampToRange, samples outside the range count in the first or last bucket;
        /// otherwise they are left out.
        /// </summary>
        public double[] GetHistogramData(double[] samples, bool clampToRange)
        {
            int size = Init.HistogramSize;
            double[] buckets = new double[size];
            double width = (maxValue - minValue) / size;
            foreach (double sample in samples)
            {
                if (double.IsNaN(sample) || (!clampToRange && (sample < minValue || sample > maxValue)))
                    continue;
                int index = (int)Math.Floor((sample - minValue) / width);
                buckets[Math.Max(0, Math.Min(size - 1, index))] += 1;
            }
            return buckets;
        }

        /// <summary>
        /// One grey byte a bucket: GreyscaleMin for a bucket holding none of the samples, rising
        /// linearly with the bucket's share of all samples to 255 for a bucket holding all of them.
        /// </summary>
        public byte[] GetGrayscaledData(double[] bucketData)
        {
            double total = 0;
            foreach (double count in bucketData)
                total += count;
            byte[] grey = new byte[bucketData.Length];
            for (int i = 0; i < bucketData.Length; i++)
            {
                double share = (total > 0) ? bucketData[i] / total : 0;
                grey[i] = (byte)Math.Round(Init.GreyscaleMin + share * (255 - Init.GreyscaleMin));
            }
            return grey;
        }
    }

    /// <summary>CFM amplitude histogram: CfmStreamCfm values, -0.002..+0.002 V.</summary>
    public class OlyCFMHistogram : OlyHistogram
    {
        public const double MinValue = -0.002;
        public const double MaxValue = 0.002;

        public OlyCFMHistogram() : base(MinValue, MaxValue, 32, 100)
        {
        }
    }

    /// <summary>Impedance histogram: CfmStreamImpedance values, 0..25000 ohm.</summary>
    public class OlyIMPHistogram : OlyHistogram
    {
        public const double MinValue = 0;
        public const double MaxValue = 25000;

        public OlyIMPHistogram() : base(MinValue, MaxValue, 32, 50)
        {
        }
    }
}
