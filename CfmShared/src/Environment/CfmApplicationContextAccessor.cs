/*
 * Keeps one process-wide context and UI flag: CreateInstance builds it through the private
 * constructor and stores it in Instance, replacing any earlier one.
 */
namespace CfmShared.Environment {

    /// <summary>
    /// Represents a CFM custom application context.
    /// </summary>
    public sealed class CfmApplicationContextAccessor {

        public static void CreateInstance(ECfmApplicationContext context, bool useServiceLocationsForUI) {
            Instance = new CfmApplicationContextAccessor(context, useServiceLocationsForUI);
        }

        /// <summary>
        /// Stays null until CreateInstance runs, so code reading Context through it must run after
        /// that call.
        /// </summary>
        public static CfmApplicationContextAccessor Instance { get; private set; }

        public ECfmApplicationContext Context { get; private set; }

        public bool UseServiceLocationsForUI { get; private set; }

        private CfmApplicationContextAccessor(ECfmApplicationContext context, bool useServiceLocationsForUI) {
            Context = context;
            UseServiceLocationsForUI = useServiceLocationsForUI;
        }
    }
}
