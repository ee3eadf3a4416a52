using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using IRP.Message.Base;
using System;

using UnauthorizedAccessException = IRP.Common.CustomException.UnauthorizedAccessException;

namespace IRP.Common.Extension
{
    /// <summary>
    /// IRP sharp extension class.
    /// </summary>
    internal static class ValidationExtension
    {
        #region Throw IfNull
        /// <summary>
        /// ThrowIfNull
        /// <para>Extension method to check if the current value is null and throw
        /// IrpException exception with specified message.</para>
        /// </summary>
        /// <param name="value">current value to check</param>
        /// <param name="msg">message to be included in the exception</param>
        /// <exception cref="IrpException">thrown when the value parameter is null</exception>
        internal static void ThrowIfNull(this object value, string msg)
        {
            // Errors raised here carry an empty OriginalMessage because no server text exists.
            if (value == null) ThrowEx(msg);
        }
        #endregion

        #region Throw If
        /// <summary>
        /// ThrowIfSucceeds
        /// <para>Extension method to check if the current value is true and throw
        /// IrpException exception with specified message.</para>
        /// </summary>
        /// <param name="value">current boolean value to check</param>
        /// <param name="msg">message to be included in the exception</param>
        /// <exception cref="IrpException">thrown when the value parameter if true</exception>
        internal static void ThrowIfSucceeds(this bool value, string msg)
        {
            if (value) ThrowEx(msg);
        }

        /// <summary>
        /// ThrowIfFails
        /// <para>Extension method to check if the current value is false and throw
        /// IrpException exception with specified message.</para>
        /// </summary>
        /// <param name="value">current boolean value to check</param>
        /// <param name="msg">message to be included in the exception</param>
        /// <exception cref="IrpException">thrown when the value parameter if false</exception>
        internal static void ThrowIfFails(this bool value, string msg)
        {
            if (!value) ThrowEx(msg);
        }

        /// <summary>
        /// ThrowIfFails
        /// <para>Extension method to check if the current value is false and throw
        /// <see cref="Exception"/> object.</para>
        /// </summary>
        /// <param name="value">current boolean value to check</param>
        /// <param name="ex"><see cref="Exception"/> object to throw</param>
        internal static void ThrowIfFails(this bool value, Exception ex)
        {
            // The caller builds the exception up front even when the check passes.
            if (!value) throw ex;
        }

        /// <summary>
        /// ThrowIfNull
        /// <para>Extension method to check if the current value is null and throw
        /// <see cref="Exception"/> object.</para>
        /// </summary>
        /// <param name="value">current value to check</param>
        /// <param name="ex"><see cref="Exception"/> object to throw</param>
        internal static void ThrowIfNull(this object value, Exception ex)
        {
            if (value == null) throw ex;
        }
        #endregion

        #region Throw If IRP Error Response
        /// <summary>
        /// ThrowIfError
        /// <para>Extension method to check if there was an IRP error and throw
        /// IrpException exception with specified message.</para>
        /// </summary>
        /// <param name="res">Current IRP Response object to check</param>
        /// <param name="msg">message to be included in the exception</param>
        /// <param name="alternateMsg">alternate exception message if there is an exact match message found in the report</param>
        /// <exception cref="IrpException">thrown when the res parameter is error message</exception>
        ///<exception cref="UnauthorizedAccessException">thrown when the client has no proper access right to perform the action</exception>
        ///<exception cref="ObjectNotFoundException">thrown when the object requested is not found</exception>
        internal static void ThrowIfError(this Response res, string msg, string alternateMsg = null)
        {
            // Every status other than SUCCESS ends in an exception; this method never returns on
            // failure.
            if (res.Status == ResponseStatus.SUCCESS)
                return;

            switch (res.Status)
            {
                case ResponseStatus.ACCESS_FAILURE:
                    throw new UnauthorizedAccessException(Resources.ErrActionNotAuthorized, res.FailureInfo);
                case ResponseStatus.APPLICATION_FAILURE:
                    // Matching on server text is case-insensitive and depends on the exact wording
                    // "does not exist".
                    if (!String.IsNullOrEmpty(res.FailureInfo) && res.FailureInfo.ToLower().Contains("does not exist")) 
                        throw new ObjectNotFoundException(alternateMsg??msg, res.FailureInfo);
                    throw new IrpException(msg, res.FailureInfo);
                default:
                    throw new IrpException(msg, res.FailureInfo);
            }        
        }

        /// <summary>
        /// ThrowIfRegNodeError
        /// <para>Extension method specifically to check RegisterNode response from the IRP server.</para>
        /// </summary>
        /// <param name="res">IRP reponse message object</param>
        ///<exception cref="UnauthorizedAccessException">thrown when the client has no proper access right to perform the action</exception>
        ///<exception cref="ObjectNotFoundException">thrown when the object requested is not found</exception>
        /// <exception cref="LicenseException">thrown when user has no valid license to perform the action</exception>
        /// <exception cref="UnauthorizedActionException">thrown when the device is blocked from performing the action</exception>
        internal static void ThrowIfRegNodeError(this Response res)
        {
            if (res.Status == ResponseStatus.SUCCESS)
                return;

            switch (res.Status)
            {
                case ResponseStatus.ACCESS_FAILURE:
                    throw new UnauthorizedAccessException(Resources.ErrActionNotAuthorized, res.FailureInfo);
                case ResponseStatus.APPLICATION_FAILURE:
                    // A null failure text becomes empty so the text checks below do not throw.
                    string errMsg = res.FailureInfo ?? "";
                    // Checks run in order, so a reply mentioning both a licence and a missing
                    // entity raises LicenseException.
                    if (errMsg.ToLower().Contains("no valid license"))
                        throw new LicenseException(Resources.ErrUserNoValidLicense, res.FailureInfo);
                    else if (errMsg.ToLower().Contains("no such entity"))
                        throw new ObjectNotFoundException(Resources.ErrNodeNotFound, res.FailureInfo);
                    if (errMsg.ToLower().Contains("blocked from performing this action"))
                        throw new UnauthorizedActionException(Resources.ErrDeviceBlocked, res.FailureInfo);
                    throw new IrpException(Resources.ErrRegNodeFailed, res.FailureInfo);
                default:
                    throw new IrpException(Resources.ErrRegNodeFailed, res.FailureInfo);
            }
        }

        /// <summary>
        /// ThrowIfUpdateNodeError
        /// <para>Extension method specifically to check UpdateNode response from the IRP server.</para>
        /// </summary>
        /// <param name="res">IRP reponse message object</param>
        ///<exception cref="UnauthorizedAccessException">thrown when the client has no proper access right to perform the action</exception>
        /// <exception cref="LicenseException">thrown when user has no valid license to perform the action</exception>
        /// <exception cref="DuplicateObjectException">thrown when device attempts to register the same device/node</exception>
        internal static void ThrowIfUpdateNodeError(this Response res)
        {
            if (res.Status == ResponseStatus.SUCCESS)
                return;

            switch (res.Status)
            {
                case ResponseStatus.ACCESS_FAILURE:
                    throw new UnauthorizedAccessException(Resources.ErrActionNotAuthorized, res.FailureInfo);
                case ResponseStatus.APPLICATION_FAILURE:
                    string errMsg = res.FailureInfo ?? "";
                    // The licence check runs before the duplicate check, so it wins when both
                    // phrases appear.
                    if (errMsg.ToLower().Contains("no valid license"))
                        throw new LicenseException(Resources.ErrUserNoValidLicense, res.FailureInfo);
                    else if (errMsg.ToLower().Contains("already registered"))
                        throw new DuplicateObjectException(Resources.ErrDuplicateDevice, res.FailureInfo);
                    throw new IrpException(Resources.ErrUpdateNodeFailed, res.FailureInfo);
                default:
                    throw new IrpException(Resources.ErrUpdateNodeFailed, res.FailureInfo);
            }
        }

        /// <summary>
        /// ThrowIfPutCsrError
        /// <para>Extension method specifically to check PutCSR response from the IRP server.</para>
        /// </summary>
        /// <param name="res">IRP reponse message object</param>
        ///<exception cref="UnauthorizedAccessException">thrown when the client has no proper access right to perform the action</exception>
        /// <exception cref="DuplicateObjectException">thrown when user attempts to put the same CSR</exception>
        internal static void ThrowIfPutCsrError(this Response res)
        {
            if (res.Status == ResponseStatus.SUCCESS)
                return;

            switch (res.Status)
            {
                case ResponseStatus.ACCESS_FAILURE:
                    throw new UnauthorizedAccessException(Resources.ErrActionNotAuthorized, res.FailureInfo);
                case ResponseStatus.APPLICATION_FAILURE:
                    // Matching "already exist" also catches "already exists".
                    if ((res.FailureInfo??"").ToLower().Contains("already exist"))
                        throw new DuplicateObjectException(Resources.ErrDuplicateCsr, res.FailureInfo);
                    throw new IrpException(Resources.ErrPutCsrFailed, res.FailureInfo);
                default:
                    throw new IrpException(Resources.ErrPutCsrFailed, res.FailureInfo);
            }
        }

        /// <summary>
        /// ThrowIfGetCertError
        /// <para>Extension method specifically to check GetCert response from the IRP server.</para>
        /// </summary>
        /// <param name="res">IRP reponse message object</param>
        ///<exception cref="UnauthorizedAccessException">thrown when the client has no proper access right to perform the action</exception>
        /// <exception cref="ObjectNotFoundException">thrown when the requested certificate is not found</exception>
        internal static void ThrowIfGetCertError(this Response res)
        {
            if (res.Status == ResponseStatus.SUCCESS)
                return;

            switch (res.Status)
            {
                // For this call a request failure is always reported as a missing certificate,
                // without reading the text.
                case ResponseStatus.REQUEST_FAILURE:
                    throw new ObjectNotFoundException(Resources.ErrCertNotFound, res.FailureInfo);
                case ResponseStatus.ACCESS_FAILURE:
                    throw new UnauthorizedAccessException(Resources.ErrActionNotAuthorized, res.FailureInfo);
                default:
                    throw new IrpException(Resources.ErrGetCertFailed, res.FailureInfo);
            }
        }
        #endregion

        #region All exception throwing helpers
        internal static void ThrowEx(string msg)
        {
            // The server text is empty because the error is raised locally.
            throw new IrpException(msg, "");
        }
        #endregion
    }
}
