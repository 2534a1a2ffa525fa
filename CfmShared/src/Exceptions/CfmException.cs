/*
 * Defines a family of serializable exceptions for failures in reading, writing, deleting and
 * accessing stored studies, all deriving from one base type built on ApplicationException. Each
 * subclass fixes its own message in its parameterless constructor, so a thrower picks the failure
 * by type alone and passes no text. A catch on the base type handles every case below, while a
 * catch on a subclass singles out one failure. Every type also carries the serialization
 * constructor.
 */
using System;
using System.Runtime.Serialization;

namespace CfmShared.Exceptions
{
    /// <summary>
    /// Base of the hierarchy; besides the subclasses' fixed messages, only this type lets a caller
    /// supply its own message or an inner exception.
    /// </summary>
    [Serializable]
    public class CfmException
        : ApplicationException
    {
        public CfmException()
            : base()
        {
        }

        public CfmException(string message)
            : base(message)
        {}

        public CfmException(string message, Exception innerException)
            : base(message, innerException)
        {}

        /// <summary>
        /// Rebuilds the exception from serialized data; each subclass repeats this constructor
        /// because constructors are not inherited.
        /// </summary>
        public CfmException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionCannotDeleteStudy
        : CfmException
    {
        /// <summary>
        /// The message is read from the project's resources when the exception is created, not
        /// passed in by the thrower.
        /// </summary>
        public CfmExceptionCannotDeleteStudy()
            : base(Properties.Resources.ExceptionStorageCannotDeleteStudy)
        { }

        public CfmExceptionCannotDeleteStudy(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionCannotOverrideExistingStudy
        : CfmException
    {
        public CfmExceptionCannotOverrideExistingStudy()
            : base(Properties.Resources.ExceptionStorageCannotOverrideExistingStudy)
        { }

        public CfmExceptionCannotOverrideExistingStudy(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionErrorReadingFile
        : CfmException
    {
        public CfmExceptionErrorReadingFile()
            : base(Properties.Resources.ExceptionStorageErrorReadingFile)
        { }

        public CfmExceptionErrorReadingFile(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionReadonlyAccessError
        : CfmException
    {
        public CfmExceptionReadonlyAccessError()
            : base(Properties.Resources.ExceptionStorageReadonlyAccessError)
        { }

        public CfmExceptionReadonlyAccessError(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionReadonlyMedium
        : CfmException
    {
        public CfmExceptionReadonlyMedium()
            : base(Properties.Resources.ExceptionStorageReadonlyMedium)
        { }

        public CfmExceptionReadonlyMedium(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionSuccessiveAccessDenied
        : CfmException
    {
        /// <summary>
        /// Unlike its siblings, this message is a literal string rather than a resource entry, so
        /// it stays the same whatever resources are in use.
        /// </summary>
        public CfmExceptionSuccessiveAccessDenied()
            : base("Successive access to the study denied")
        { }

        public CfmExceptionSuccessiveAccessDenied(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }

    [Serializable]
    public class CfmExceptionErrorWritingFile
        : CfmException
    {
        /// <summary>
        /// Counterpart of the reading error above.
        /// </summary>
        public CfmExceptionErrorWritingFile()
            : base(Properties.Resources.ExceptionStorageErrorWritingFile)
        { }

        public CfmExceptionErrorWritingFile(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        { }
    }
}
