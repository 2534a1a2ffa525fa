/*
 * Event arguments holding two typed values, each with a name string, and a Fire helper that raises
 * a handler with a fresh instance of them. Fire copies the delegate into a local before the null
 * check, so if another thread removes the last subscriber in between, the call still uses the
 * captured non-null list; with no subscribers nothing is raised.
 */
using System;

namespace CfmShared.Helpers
{
    /// <summary>
    /// Event arguments carrying two named parameters.
    /// </summary>
    public class CfmTwoParametersEventArgs<T1, T2> : EventArgs
    {
        public readonly T1 Parameter1;
        public readonly String Parameter1Name;
        public readonly T2 Parameter2;
        public readonly String Parameter2Name;

        public CfmTwoParametersEventArgs(T1 parameter1, String parameter1Name, T2 parameter2, String parameter2Name)
        {
            Parameter1 = parameter1;
            Parameter1Name = parameter1Name;
            Parameter2 = parameter2;
            Parameter2Name = parameter2Name;
        }

        public static void Fire(EventHandler<CfmTwoParametersEventArgs<T1, T2>> toFire, Object sender, 
                                T1 p1, String p1Name,
                                T2 p2, String p2Name)
        {
            EventHandler<CfmTwoParametersEventArgs<T1, T2>> temp = toFire;

            if (temp != null)
            {
                temp(sender, new CfmTwoParametersEventArgs<T1, T2>(p1, p1Name, p2, p2Name));
            }
        }
    }
}
