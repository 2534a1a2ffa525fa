/*
 * Computes one derived EEG channel as a weighted sum of named source streams from a data frame.
 * AddLaplacianItem registers a weight for each source ID. CalculateLaplacian sums, sample by
 * sample, every stream in the frame whose ID has a weight, and returns a new stream named
 * DestinationStreamId only when every registered source was found.
 */
using System;
using System.Collections.Generic;
using CfmShared.Data;

namespace CfmShared.Laplacian
{
    public class CfmLaplacianCalculator
    {
        protected readonly String destinationStreamId;
        private Dictionary<String, Double> laplacianDefinition = new Dictionary<String, Double>();

        public CfmLaplacianCalculator(String destinationStreamId )
            : base()
        {
            this.destinationStreamId = destinationStreamId;
        }

        public String DestinationStreamId
        {
            get
            {
                return this.destinationStreamId;
            }
        }

        public void AddLaplacianItem(String sourceChannelName, Double weight)
        {
            // Dictionary.Add throws ArgumentException when the same source ID is added twice, so a
            // configuration that lists a source twice for one channel fails rather than summing it
            // twice.
            this.laplacianDefinition.Add(sourceChannelName, weight);
        }

        /// <summary>
        /// Calculates a single laplacian
        /// </summary>
        public CfmStreamDouble CalculateLaplacian(CfmDataFrame source)
        {
            CfmStreamDouble resultStream = null;
            int matchedSourceCount = 0;
            double[] eegData = null;
            CfmStreamDouble firstStream = null;

            foreach (CfmStream stream in source)
            {
                double streamWeight = 0.0;

                if (laplacianDefinition.TryGetValue(stream.StreamId, out streamWeight))
                {
                    matchedSourceCount++;
                    // A matched stream must be a CfmStreamDouble; any other type fails this cast
                    // with InvalidCastException.
                    CfmStreamDouble current = (CfmStreamDouble)stream;
                    if (firstStream == null)
                    {
                        firstStream = current;
                    }
                    if (eegData == null)
                    {
                        eegData = new double[current.Count];
                    }

                    // Every matched stream must have the length of the first one matched; with
                    // weights 1.0 and -1.0 and inputs [2, 3] and [1, 5], the output is [1, -2].
                    if (eegData.Length != current.Count)
                    {
                        throw new ApplicationException("CfmLaplacianCalculator: Buffer length mismatch for eeg data set");
                    }
                    for (int i = 0; i < current.Count; i++)
                    {
                        eegData[i] += current[i] * streamWeight;
                    }
                }
            }
            // A frame missing any defined source, or holding none of them, yields null rather than
            // a partial sum.
            if (eegData != null && matchedSourceCount == this.laplacianDefinition.Count && firstStream != null)
            {
                resultStream = firstStream.CreateEmptyInstance(destinationStreamId, eegData);
            }
            return resultStream;
        }
    }
}
