/*
 * Declares the error types that the Azure File Service data storage raises, plus unqualified
 * aliases for its object-type enum. EElAzureFileServiceDataStorageError adds no behaviour: each
 * constructor overload hands its arguments to EElDataStorageError unchanged, so message formatting
 * and error-code handling are the base class's. EElAzureFileServiceServerError describes a failed
 * server reply. Its constructor builds the exception text through __Global.FormatWithHttp from the
 * HTTP status and reason phrase. It also keeps those raw values in fields, which read-only
 * properties expose, so callers can branch on the status without parsing the message.
 */
using System;
using System.IO;

using SBSocket;
using SBAzureCommon;
using SBHTTPClient;
using SBArrayList;
using SBStringList;
using SBUtils;
using SBStrUtils;
using SBConverter;
using SBMIME;
using SBXMLDefs;
using SBXMLCore;
using SBXMLWriter;
using SBDateTime;
using SBBlackbox;
using SBHTTPConsts;
using SBDataStorage;
using SBXMLParser;

namespace SBAzureFileServiceDataStorage
{
public partial class __Global
{
    /// <summary>
    /// The three constants copy the enum members into __Global, so code in this namespace can write
    /// otUnknown, otFolder or otFile without the enum type prefix. Because Unit derives from
    /// __Global, they can also be reached through Unit.
    /// </summary>
    public const TSBAzureFileServiceDataStorageObjectType otUnknown = TSBAzureFileServiceDataStorageObjectType.otUnknown;
    /// <summary>
    /// This value marks a directory in the share, as opposed to otFile, which marks a file.
    /// </summary>
    public const TSBAzureFileServiceDataStorageObjectType otFolder = TSBAzureFileServiceDataStorageObjectType.otFolder;
    /// <summary>
    /// Any value besides otFolder and otFile falls back to otUnknown.
    /// </summary>
    public const TSBAzureFileServiceDataStorageObjectType otFile = TSBAzureFileServiceDataStorageObjectType.otFile;

}
    /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError"]/*' />
    public class EElAzureFileServiceDataStorageError: SBDataStorage.EElDataStorageError
    {
        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.Create(string)"]/*' />
        public EElAzureFileServiceDataStorageError(string AMessage): base (AMessage)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.Create(int, string)"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage): base (AErrorCode, AMessage)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.Create1"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage): base (AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.Create2"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage, System.Exception InnerException): base (AErrorCode, AMessage, InnerException)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.Create3"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage): base (AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt0"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1): base (AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt1"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1): base (AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt2"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2): base (AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt3"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2): base (AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt4"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2): base (AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt5"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2): base (AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt6"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3): base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt7"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3): base (AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt8"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4): base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt9"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1): base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt10"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1): base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt11"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2): base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt12"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2): base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceDataStorageError.CreateFmt13"]/*' />
        public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2): base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

    }

    /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError"]/*' />
    public partial class EElAzureFileServiceServerError: SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// This holds the numeric status of the failed response exactly as passed to the
        /// constructor. For example, it stays 404 after the message has been formatted.
        /// </summary>
        protected int FHttpStatus;
        /// <summary>
        /// This holds the reason phrase as received, kept apart from the formatted exception text
        /// so it can be read back unchanged.
        /// </summary>
        protected String FHttpMessage;
        /// <summary>
        /// The error code reported by the server starts as an empty string. It is protected, so a
        /// subclass can assign it, and the ServerCode getter returns whatever it holds.
        /// </summary>
        protected String FServerCode;
        /// <summary>
        /// Like FServerCode, this starts empty and is exposed read-only through ServerMessage.
        /// </summary>
        protected String FServerMessage;

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError.Create"]/*' />
        public EElAzureFileServiceServerError(int HttpStatus, String HttpMessage): base (129029, HttpStatus, __Global.FormatWithHttp(HttpStatus, HttpMessage))
        {
            // The raw values are stored after base construction has already formatted them. For
            // example, HttpStatus 404 with "Not Found" gives the message: AzureFileService server
            // reports the following error: 404 "Not Found".
            this.FHttpStatus = HttpStatus;
            this.FHttpMessage = HttpMessage;
            // These two are set to empty strings rather than left null, so reading ServerCode or
            // ServerMessage right after construction yields "" instead of null.
            this.FServerCode = SBStrUtils.__Global.EmptyString;
            this.FServerMessage = SBStrUtils.__Global.EmptyString;
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError.HttpMessage"]/*' />
        public String HttpMessage
        {
            // There is no setter, so the value fixed by the constructor cannot be changed through
            // this property.
            get { return this.FHttpMessage; }
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError.HttpStatus"]/*' />
        public int HttpStatus
        {
            // Callers can test this value, for example against 404, instead of parsing the
            // exception message.
            get { return this.FHttpStatus; }
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError.ServerCode"]/*' />
        public String ServerCode
        {
            // This returns an empty string unless something has assigned FServerCode after
            // construction.
            get { return this.FServerCode; }
        }

        /// <include file='AssemblyDoc.xml' path='doc/file/class[@name="EElAzureFileServiceServerError.ServerMessage"]/*' />
        public String ServerMessage
        {
            // This is read-only; its value is whatever FServerMessage holds, which is empty after
            // the constructor runs.
            get { return this.FServerMessage; }
        }

    }

}
