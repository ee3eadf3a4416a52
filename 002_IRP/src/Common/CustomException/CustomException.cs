/*
 * Defines five exception types that derive from IrpException and add no members of their own. Each
 * only forwards a message pair, and optionally an inner exception, to the base constructors, so
 * the distinct type is what lets callers catch one case apart from the others.
 */
using System;

namespace IRP.Common.CustomException
{
    public class ObjectNotFoundException : IrpException
    {
        public ObjectNotFoundException(string msg, string orgMsg) : base(msg, orgMsg)
        {

        }

        /// <summary>
        /// Keeps the caught exception as the cause while still passing both messages to the base.
        /// </summary>
        public ObjectNotFoundException(string msg, string orgMsg, Exception innerException) : base(msg, orgMsg, innerException)
        {

        }

    }


    public class DuplicateObjectException : IrpException
    {
        public DuplicateObjectException(string msg, string orgMsg) : base(msg, orgMsg)
        {

        }

        public DuplicateObjectException(string msg, string orgMsg, Exception innerException) : base(msg, orgMsg, innerException)
        {

        }

    }

    public class LicenseException : IrpException
    {
        public LicenseException(string msg, string orgMsg) : base(msg, orgMsg)
        {

        }

        public LicenseException(string msg, string orgMsg, Exception innerException) : base(msg, orgMsg, innerException)
        {

        }

    }

    public class UnauthorizedActionException : IrpException
    {
        public UnauthorizedActionException(string msg, string orgMsg) : base(msg, orgMsg)
        {

        }

        public UnauthorizedActionException(string msg, string orgMsg, Exception innerException) : base(msg, orgMsg, innerException)
        {

        }

    }

    /// <summary>
    /// Shares its simple name with System.UnauthorizedAccessException, so code outside this
    /// namespace that imports both namespaces must qualify the name or the reference is ambiguous.
    /// </summary>
    public class UnauthorizedAccessException : IrpException
    {
        public UnauthorizedAccessException(string msg, string orgMsg) : base(msg, orgMsg)
        {

        }

        public UnauthorizedAccessException(string msg, string orgMsg, Exception innerException) : base(msg, orgMsg, innerException)
        {

        }

    }
}
