using System;

namespace IRP.Common.CustomException
{
    /// <summary>
    /// Custom exception class for <see cref="IRP_sharp"/>
    /// </summary>
    public class IrpException : Exception
    {
        /// <summary>
        /// OriginalMessage
        /// <para>Message received from the IRP server.</para>
        /// </summary>
        public string OriginalMessage;
        /// <summary>
        /// Constructor for IrpException
        /// </summary>
        /// <param name="msg">library-generated exception message</param>
        /// <param name="orgMsg">original exception message from the IRP server</param>
        public IrpException(string msg, string orgMsg) : base(msg)
        {
            OriginalMessage = orgMsg;
        }

        /// <summary>
        /// Keeps the underlying exception as InnerException alongside the server text.
        /// </summary>
        public IrpException(string msg, string orgMsg, Exception innerException) : base(msg, innerException)
        {
            OriginalMessage = orgMsg;
        }

    }
}
