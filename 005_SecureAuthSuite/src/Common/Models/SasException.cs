/*
 * Defines an exception that carries a message and can optionally wrap the exception that caused
 * it.
 */
using System;

namespace Secure.Auth.Suite.Common.Models
{
    public class SasException : Exception
    {
        public SasException(string message) : base(message) { }

        public SasException(string message, Exception innerException) : base(message, innerException) { }
    }
}
