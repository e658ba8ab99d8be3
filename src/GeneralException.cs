/*
 * Declares two sealed, serializable exception types with identical constructors, so handlers can
 * tell them apart only by which type they catch.
 */
using System;

namespace Elvidor.Util
{
    [Serializable]
    public sealed class TelleliaFatalException : Exception
    {
        /// <summary>
        /// The inner exception defaults to null, so callers may pass just a message.
        /// </summary>
        public TelleliaFatalException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
    [Serializable]
    public sealed class TelleliaRecoverableException : Exception
    {
        public TelleliaRecoverableException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
