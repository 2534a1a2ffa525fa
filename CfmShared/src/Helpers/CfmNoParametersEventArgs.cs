using System;

namespace CfmShared.Helpers
{
    /// <summary>
    /// Helper for raising events that pass no parameters, using the shared empty EventArgs instance.
    /// </summary>
    public class CfmNoParametersEventArgs
    {
        /// <summary>
        /// Fires the event if there are event listeners. This method will be used instead of the typical clause
        /// of if( event != null ) { event() };
        /// </summary>
        public static void Fire(EventHandler toFire, Object sender)
        {
            // Copying to a local means a null check and the call both see the same delegate.
            EventHandler temp = toFire;

            if (temp != null)
            {
                temp(sender, EventArgs.Empty);
            }
        }
    }
}
