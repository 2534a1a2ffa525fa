/*
 * Wraps one application context value: the constructor stores the given ECfmApplicationContext in
 * a private field, and that field is the class's only state.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

using CfmShared.Environment;

using NLog;

namespace CfmShared.LocationConfiguration
{
    /// <summary>
    /// Each instance keeps one context, fixed at construction, with no setter to change it later.
    /// </summary>
    public class CfmLocationsConfigurationManager
    {
        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The modality context.
        /// </summary>
        //--------------------------------------------------------------------------------------------------------
        private ECfmApplicationContext applicationContext;

        //--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="CfmLocationsConfigurationManager"/> class.
        /// </summary>
        /// <param name="applicationContext">The application context.</param>
        //--------------------------------------------------------------------------------------------------------
        public CfmLocationsConfigurationManager( ECfmApplicationContext applicationContext )
        {
            // Any enum value is stored as given, with no range check.
            this.applicationContext = applicationContext;
        }
    }
}
