/*
 * Wraps one value and its name as event data; Fire builds a new instance and raises the given
 * handler, if any.
 */
using System;

namespace CfmShared.Helpers
{
    public class CfmSingleParameterEventArgs<T> : EventArgs
    {
        public readonly T Parameter;
        public readonly string ParameterName;

        public CfmSingleParameterEventArgs(T parameter, string parameterName)
        {
            Parameter = parameter;
            ParameterName = parameterName;
        }

        public static void Fire( EventHandler<CfmSingleParameterEventArgs<T>> toFire, object sender, T e, string parameterName)
        {
            // The local copy keeps the null check and the call on the same delegate.
            EventHandler<CfmSingleParameterEventArgs<T>> temp = toFire;
            if (temp != null)
                temp(sender, new CfmSingleParameterEventArgs<T>(e, parameterName));
        }
    }
}
