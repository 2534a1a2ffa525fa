/*
 * Defines a serializable ApplicationException subtype that code outside the class can create
 * empty, with a message and inner exception, or from serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace CfmShared.StateMachine
{
    [Serializable]
    public class CfmInconsistentStateMethodCallException : ApplicationException
    {
        /// <summary>
        /// Private, so code outside the class cannot create it with a message alone.
        /// </summary>
        private CfmInconsistentStateMethodCallException(string message) : base(message)
        {
        }

        public CfmInconsistentStateMethodCallException()
        {
        }

        public CfmInconsistentStateMethodCallException(string message, Exception internalException)
            : base(message, internalException)
        {
        }

        /// <summary>
        /// Rebuilds the exception when a serialized instance is deserialized.
        /// </summary>
        public CfmInconsistentStateMethodCallException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
