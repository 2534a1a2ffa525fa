/*
 * Builds the set of derived-channel calculators from the LaplacianSet section of a data path XML
 * document and applies them to incoming data frames. SetConfiguration must run before any
 * calculation, and each call replaces the previous calculators. CalculateLaplacianFrame appends
 * every channel that could be computed to the same frame it read from.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using CfmShared.Data;

namespace CfmShared.Laplacian
{
    public class CfmLaplacianSet
    {
        protected List<CfmLaplacianCalculator> calculators = new List<CfmLaplacianCalculator>();

        public CfmLaplacianSet()
        {
        }

        /// <summary>
        /// Set configuration for the Laplacian set processor from the data path configuration.
        /// </summary>
        public void SetConfiguration(XmlDocument dataPathConfiguration)
        {
            this.calculators.Clear();

            foreach (XmlNode laplacianChannelNode in dataPathConfiguration.SelectNodes("DataPathConfiguration/LaplacianSet/LaplacianChannel"))
            {
                // A LaplacianChannel or SourceChannel without the expected attribute makes the
                // indexer return null, and the InnerText access then throws
                // NullReferenceException.
                CfmLaplacianCalculator calculator = new CfmLaplacianCalculator(laplacianChannelNode.Attributes["destinationId"].InnerText);
                foreach (XmlNode sourceChannel in laplacianChannelNode.SelectNodes("SourceChannel"))
                {
                    String sourceId = sourceChannel.Attributes["sourceId"].InnerText;
                    String sourceWeight = sourceChannel.Attributes["weight"].InnerText;
                    // The invariant culture keeps '1.0' and '-1.0' parsing the same whatever
                    // culture the UI has set.
                    Double weight = Double.Parse(sourceWeight, CultureInfo.InvariantCulture);
                    calculator.AddLaplacianItem(sourceId, weight);
                }
                calculators.Add(calculator);
            }
        }

        /// <summary>
        /// Calculate the laplacian set and return all virtual EEG channels computed from the incoming data frame.
        /// </summary>
        public List<CfmStreamDouble> CalculateLaplacianSet(CfmDataFrame source)
        {
            List<CfmStreamDouble> result = new List<CfmStreamDouble>();
            foreach (CfmLaplacianCalculator calculator in this.calculators)
            {
                CfmStreamDouble resultStream = calculator.CalculateLaplacian(source);
                if (resultStream != null)
                {
                    result.Add(resultStream);
                }
            }
            return result;
        }

        public void CalculateLaplacianFrame(CfmDataFrame source)
        {
            // All results are computed before any is added, so one calculator never uses another's
            // derived channel as a source within the same call.
            List<CfmStreamDouble> resultSet = CalculateLaplacianSet(source);
            foreach (CfmStreamDouble stream in resultSet)
            {
                source.AddStreamBuffer(stream);
            }
        }
    }
}
