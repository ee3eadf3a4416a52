/*
 * Parses and formats data-channel addresses for an FTPS client, and supplies the byte, string and
 * option helpers its transfer code relies on. PrepareTransfer reads the last control reply to find
 * where the server wants the data connection. PrepareTransferExtended turns the local data
 * socket's bound endpoint into text for the server. Events and properties route to private fields
 * or accessor methods of the class. TrySendCmd turns an unaccepted reply into a false result and
 * rewraps other failures, and EElFTPSUnacceptedReplyError is the type that lets it tell those
 * apart.
 */
using System;
using System.Collections.Generic;
using SBSimpleFTPS;

namespace SBSimpleFTPS
{
    public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
    {
        /// <summary>
        /// Read-only; each read calls GetRemoteSigningParams, and there is no setter to replace the
        /// object.
        /// </summary>
        public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
        {
            get
            {
                return GetRemoteSigningParams();
            }
        }

        /// <summary>
        /// Plain read/write wrapper over FOperationErrorHandling; nothing is checked on set.
        /// </summary>
        public SBTypes.TSBOperationErrorHandling OperationErrorHandling
        {
            set
            {
                FOperationErrorHandling = value;
            }
            get
            {
                return FOperationErrorHandling;
            }
        }
        /// <summary>
        /// Unlike the field-backed properties here, both directions call accessor methods, so any
        /// change to how this setting is stored or applied belongs in those methods.
        /// </summary>
        public bool UseExtendedMasterSecret
        {
            get { return GetUseExtendedMasterSecret(); }
            set { SetUseExtendedMasterSecret(value); }
        }
        /// <summary>
        /// Read-only view of FEvtOriginatesFromDataChannel; only the class itself can change the
        /// flag.
        /// </summary>
        public Boolean EvtOriginatesFromDataChannel
        {
            get
            {
                return this.FEvtOriginatesFromDataChannel;
            }
        }
		
        /// <summary>
        /// Each event keeps its handlers in a private multicast delegate field. Delegate.Combine
        /// appends a handler, returning it alone when the field is null. Delegate.Remove drops the
        /// last matching occurrence and leaves null once none remain, so code raising the event
        /// must check the field for null first.
        /// </summary>
        public event TSBFTPSTextDataEvent OnTextDataLine { add { FOnTextDataLine = (TSBFTPSTextDataEvent)Delegate.Combine(FOnTextDataLine, value); } remove { FOnTextDataLine = (TSBFTPSTextDataEvent)Delegate.Remove(FOnTextDataLine, value); } }
        public event TSBFTPSTextDataAsStringEvent OnTextDataLineAsString { add { FOnTextDataLineAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Combine(FOnTextDataLineAsString, value); } remove { FOnTextDataLineAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Remove(FOnTextDataLineAsString, value); } }
        public event TSBFTPSBinaryDataEvent OnBinaryData { add { FOnBinaryData = (TSBFTPSBinaryDataEvent)Delegate.Combine(FOnBinaryData, value); } remove { FOnBinaryData = (TSBFTPSBinaryDataEvent)Delegate.Remove(FOnBinaryData, value); } }
        public event SBX509.TSBCertificateValidateEvent OnCertificateValidate { add { FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value); } remove { FOnCertificateValidate = (SBX509.TSBCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value); } }
        public event SBSSLClient.TSBCertificateNeededExEvent OnCertificateNeededEx { add { FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Combine(FOnCertificateNeededEx, value); } remove { FOnCertificateNeededEx = (SBSSLClient.TSBCertificateNeededExEvent)Delegate.Remove(FOnCertificateNeededEx, value); } }
        /// <summary>
        /// Unlike its neighbours, this event stores nothing directly; adding and removing handlers
        /// go through AddOnCiphersNegotiated and RemoveOnCiphersNegotiated.
        /// </summary>
        public event SBTypes.TNotifyEvent OnCiphersNegotiated { add { AddOnCiphersNegotiated(value); } remove { RemoveOnCiphersNegotiated(value); } }
        public event SBUtils.TSBErrorEvent OnSSLError { add { FOnSSLError = (SBUtils.TSBErrorEvent)Delegate.Combine(FOnSSLError, value); } remove { FOnSSLError = (SBUtils.TSBErrorEvent)Delegate.Remove(FOnSSLError, value); } }
        public event SBSSLClient.TSBCertificateStatusEvent OnCertificateStatus { add { FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Combine(FOnCertificateStatus, value); } remove { FOnCertificateStatus = (SBSSLClient.TSBCertificateStatusEvent)Delegate.Remove(FOnCertificateStatus, value); } }
        public event SBSSLCommon.TSBExtensionsReceivedEvent OnExtensionsReceived { add { FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Combine(FOnExtensionsReceived, value); } remove { FOnExtensionsReceived = (SBSSLCommon.TSBExtensionsReceivedEvent)Delegate.Remove(FOnExtensionsReceived, value); } }
        public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared { add { FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Combine(FOnExtensionsPrepared, value); } remove { FOnExtensionsPrepared = (SBSSLCommon.TSBExtensionsPreparedEvent)Delegate.Remove(FOnExtensionsPrepared, value); } }
        public event SBSSLClient.TSBClientKeyNeededEvent OnKeyNeeded { add { FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)Delegate.Combine(FOnKeyNeeded, value); } remove { FOnKeyNeeded = (SBSSLClient.TSBClientKeyNeededEvent)Delegate.Remove(FOnKeyNeeded, value); } }
        public event TSBFTPSRenegotiationRequestEvent OnRenegotiationRequest { add { FOnRenegotiationRequest = (TSBFTPSRenegotiationRequestEvent)Delegate.Combine(FOnRenegotiationRequest, value); } remove { FOnRenegotiationRequest = (TSBFTPSRenegotiationRequestEvent)Delegate.Remove(FOnRenegotiationRequest, value); } }
        public event TSBFTPSRemoteSignEvent OnRemoteSign { add { FOnRemoteSign = (TSBFTPSRemoteSignEvent)Delegate.Combine(FOnRemoteSign, value); } remove { FOnRemoteSign = (TSBFTPSRemoteSignEvent)Delegate.Remove(FOnRemoteSign, value); } }
        public event SBSSLClient.TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared { add { FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Combine(FOnCertValidatorPrepared, value); } remove { FOnCertValidatorPrepared = (SBSSLClient.TSBSSLCertValidatorPreparedEvent)Delegate.Remove(FOnCertValidatorPrepared, value); } }
        public event SBSSLClient.TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished { add { FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Combine(FOnCertValidatorFinished, value); } remove { FOnCertValidatorFinished = (SBSSLClient.TSBSSLCertValidatorFinishedEvent)Delegate.Remove(FOnCertValidatorFinished, value); } }

        public event SBTypes.TSBProgressEvent OnProgress { add { FOnProgress = (SBTypes.TSBProgressEvent)Delegate.Combine(FOnProgress, value); } remove { FOnProgress = (SBTypes.TSBProgressEvent)Delegate.Remove(FOnProgress, value); } }
        public event TSBFTPSTextDataEvent OnControlSend { add { FOnControlSend = (TSBFTPSTextDataEvent)Delegate.Combine(FOnControlSend, value); } remove { FOnControlSend = (TSBFTPSTextDataEvent)Delegate.Remove(FOnControlSend, value); } }
        public event TSBFTPSTextDataEvent OnControlReceive { add { FOnControlReceive = (TSBFTPSTextDataEvent)Delegate.Combine(FOnControlReceive, value); } remove { FOnControlReceive = (TSBFTPSTextDataEvent)Delegate.Remove(FOnControlReceive, value); } }
        public event TSBFTPSTextDataAsStringEvent OnControlSendAsString { add { FOnControlSendAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Combine(FOnControlSendAsString, value); } remove { FOnControlSendAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Remove(FOnControlSendAsString, value); } }
        public event TSBFTPSTextDataAsStringEvent OnControlReceiveAsString { add { FOnControlReceiveAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Combine(FOnControlReceiveAsString, value); } remove { FOnControlReceiveAsString = (TSBFTPSTextDataAsStringEvent)Delegate.Remove(FOnControlReceiveAsString, value); } }

        public event TSBFTPSInnerClientEvent OnInnerClientCreated { add { FOnInnerClientCreated = (TSBFTPSInnerClientEvent)Delegate.Combine(FOnInnerClientCreated, value); } remove { FOnInnerClientCreated = (TSBFTPSInnerClientEvent)Delegate.Remove(FOnInnerClientCreated, value); } }
        public event TSBFTPSInnerClientEvent OnInnerClientLoggedIn { add { FOnInnerClientLoggedIn = (TSBFTPSInnerClientEvent)Delegate.Combine(FOnInnerClientLoggedIn, value); } remove { FOnInnerClientLoggedIn = (TSBFTPSInnerClientEvent)Delegate.Remove(FOnInnerClientLoggedIn, value); } }
        public event TSBFTPSInnerClientEvent OnInnerClientDestroyed { add { FOnInnerClientDestroyed = (TSBFTPSInnerClientEvent)Delegate.Combine(FOnInnerClientDestroyed, value); } remove { FOnInnerClientDestroyed = (TSBFTPSInnerClientEvent)Delegate.Remove(FOnInnerClientDestroyed, value); } }
        public event TSBFTPFileOperationEvent OnFileOperation { add { FOnFileOperation = (TSBFTPFileOperationEvent)Delegate.Combine(FOnFileOperation, value); } remove { FOnFileOperation = (TSBFTPFileOperationEvent)Delegate.Remove(FOnFileOperation, value); } }
        public event TSBFTPFileOperationResultEvent OnFileOperationResult { add { FOnFileOperationResult = (TSBFTPFileOperationResultEvent)Delegate.Combine(FOnFileOperationResult, value); } remove { FOnFileOperationResult = (TSBFTPFileOperationResultEvent)Delegate.Remove(FOnFileOperationResult, value); } }
        public event TSBFTPSFileNameChangeNeededEvent OnFileNameChangeNeeded { add { FOnFileNameChangeNeeded = (TSBFTPSFileNameChangeNeededEvent)Delegate.Combine(FOnFileNameChangeNeeded, value); } remove { FOnFileNameChangeNeeded = (TSBFTPSFileNameChangeNeededEvent)Delegate.Remove(FOnFileNameChangeNeeded, value); } }

        public event TSBFTPSDataChannelSetupEvent OnDataChannelSetup { add { FOnDataChannelSetup = (TSBFTPSDataChannelSetupEvent)Delegate.Combine(FOnDataChannelSetup, value); } remove { FOnDataChannelSetup = (TSBFTPSDataChannelSetupEvent)Delegate.Remove(FOnDataChannelSetup, value); } }

        public event TSBFTPSBeforeParseFileListEntry OnBeforeParseFileListEntry { add { FOnBeforeParseFileListEntry = (TSBFTPSBeforeParseFileListEntry)Delegate.Combine(FOnBeforeParseFileListEntry, value); } remove { FOnBeforeParseFileListEntry = (TSBFTPSBeforeParseFileListEntry)Delegate.Remove(FOnBeforeParseFileListEntry, value); } }
        public event TSBFTPSAfterParseFileListEntry OnAfterParseFileListEntry { add { FOnAfterParseFileListEntry = (TSBFTPSAfterParseFileListEntry)Delegate.Combine(FOnAfterParseFileListEntry, value); } remove { FOnAfterParseFileListEntry = (TSBFTPSAfterParseFileListEntry)Delegate.Remove(FOnAfterParseFileListEntry, value); } }

        /// <summary>
        /// Reads return the stored field, but writes go through SetAddress and SetPortValue, so any
        /// checks or extra work on assignment belong in those methods.
        /// </summary>
        public override string Address { get { return FAddress; } set { this.SetAddress(value); } }
        public override int Port { get { return FPort; } set { this.SetPortValue(value); } }

        /// <summary>
        /// Finds the data endpoint in FLastGotString, the most recent control reply. It takes the
        /// text between the first '(' and the first ')', uses that text's first character as the
        /// field delimiter, and reads the third field as host and the fourth as port. For a reply
        /// ending in (|||6446|), the delimiter is '|', and with empty tokens kept the fields are
        /// empty, empty, empty and 6446. An empty host falls back to the control socket's
        /// RemoteIPAddress.
        /// </summary>
        private void PrepareTransfer(ref string ExtendedAddress, ref int ExtendedPort)
        {
            // Both outputs are cleared first, and since they are ref parameters the caller sees an
            // empty address and port 0 rather than stale values when the parse throws.
            ExtendedAddress = "";
            ExtendedPort = 0;

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "LastGotString: " + FLastGotString);

            Int32 Pos1 = SBStrUtils.__Global.StringIndexOf(FLastGotString, '(');
            Int32 Pos2 = SBStrUtils.__Global.StringIndexOf(FLastGotString, ')');
            bool NotOK = true;
            // Requires both brackets, with '(' before ')'; since both searches find the first
            // occurrence, a ')' earlier in the reply makes the parse fail.
            if ((Pos1 >= 0) && (Pos2 >= 0) && (Pos1 < Pos2))
            {
                String DataSpec = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(FLastGotString, Pos1 + 1, Pos2 - Pos1 - 1));
                // A single-character spec is only a delimiter with no fields, so at least two
                // characters are needed.
                if (SBStrUtils.__Global.Length(DataSpec) > 1)
                {
                    char Delimiter = DataSpec[0];
                    SBStringList.TElStringTokenizer Tok = new SBStringList.TElStringTokenizer();
                    try
                    {
                        Tok.Delimiters = new String(Delimiter, 1);
                        Tok.SourceString = DataSpec;
                        // Empty tokens must be kept because the field positions are fixed;
                        // dropping them would shift later fields to lower indexes or leave too few
                        // fields.
                        Tok.ReturnEmptyTokens = true;
                        SBStringList.TElStringList LS = new SBStringList.TElStringList();
                        try
                        {
                            Tok.GetAll(LS);

                            // Four fields are needed because index 3 holds the port; the field at
                            // index 1 is not read.
                            if (LS.Count >= 4)
                            {
                                if (SBStrUtils.__Global.Length(LS[2]) > 0)
                                    ExtendedAddress = LS[2];
                                else
                                    ExtendedAddress = FSocket.RemoteIPAddress;
                                ExtendedPort = SBStrUtils.__Global.StrToInt(LS[3]);
                                NotOK = false;
                            }
                        }
                        finally
                        {
                            // The list and the tokenizer are freed in finally blocks, so an
                            // exception from GetAll or StrToInt still releases both.
                            Object LSObj = LS;
                            SBUtils.__Global.FreeAndNil(ref LSObj);
                        }
                    }
                    finally
                    {
                        Object TokObj = Tok;
                        SBUtils.__Global.FreeAndNil(ref TokObj);
                    }
                }
                SBUtils.__Global.ReleaseString(ref DataSpec);
            }
            if (NotOK)
                throw new EElFTPSUnacceptedReplyError("Invalid extended passive address");
        }
        /// <summary>
        /// Formats the local data socket's bound endpoint for the server; everything goes into
        /// ExtAddress and ExtPort is not touched. With IPv6 the text is |2|address|port|. Otherwise
        /// dots in the address become commas and the port is split into high and low bytes: port
        /// 5001 becomes ,19,137 because 19 * 256 + 137 = 5001.
        /// </summary>
        private void PrepareTransferExtended(ref string ExtAddress, ref int ExtPort)
        {
            if (UsingIPv6)
            {
                ExtAddress = "|2|" + FDataSocket.BoundAddress + "|" + SBStrUtils.__Global.IntToStr(FDataSocket.BoundPort) + "|";
            }
            else
            {
                int Port = FDataSocket.BoundPort;
                ExtAddress = FDataSocket.BoundAddress.Replace('.', ',') + "," + SBStrUtils.__Global.IntToStr(Port >> 8) + "," + SBStrUtils.__Global.IntToStr(Port & 255);
            }
        }

        /// <summary>
        /// Linear scan returning the first index of Search, or -1 when it is absent. An empty array
        /// leaves Result at 0, which equals the length, so it also returns -1.
        /// </summary>
        public Int32 IndexOf(byte[] Data, byte Search)
        {
            int Result;
            Result = 0;
            while (((Result) < (SBUtils.__Global.Length(Data))) && (Data[Result] != Search))
                Result++;
            if (Result == (SBUtils.__Global.Length(Data)))
                Result = -1;
            return Result;
        }
        /// <summary>
        /// Finds the first index where Search1 is immediately followed by Search2 within the first
        /// Len bytes. The loop stops at Len - 1 so Data[I + 1] stays below Len, and Len below 2
        /// returns -1. For Data {7, 13, 10} with Len 3 and the pair 13, 10, the result is 1.
        /// </summary>
        public Int32 IndexOf(byte[] Data, Int32 Len, byte Search1, byte Search2)
        {
            Int32 I;
            Int32 Result;
            Result = -1;
            for (I = 0; I < Len - 1; I++)
            {
                if (Data[I] == Search1 && Data[I + 1] == Search2)
                {
                    Result = I;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// Copies exactly the first Len bytes into a temporary array, decodes that array with the
        /// remote encoding, then releases the copy once the string is built.
        /// </summary>
        public String GetString(byte[] Data, Int32 Len)
        {
            byte[] TempArray = SBUtils.__Global.SubArray(Data, 0, Len);
            String Result = this.ConvertFromRemoteEncoding(TempArray);
            SBUtils.__Global.ReleaseArray(ref TempArray);
            return Result;
        }
        public byte[] GetBytes(byte[] Data, Int32 Len)
        {
            return SBUtils.__Global.CloneArray(Data, 0, Len);
        }

        /// <summary>
        /// Passive mode is bit 8 of FOptions. Setting ORs the bit in and clearing masks it out,
        /// leaving the other bits as they were: for FOptions 3, true gives 11 and false gives 3
        /// again.
        /// </summary>
        public void SetPassiveMode(bool value)
        {
            if (value)
                FOptions |= 8;
            else
                FOptions = (FOptions & ~8);
        }

        /// <summary>
        /// Secures the data channel only when all three hold: passive mode, a data connection being
        /// established, and data encryption on; otherwise it does nothing.
        /// </summary>
        private void TuneSecureDataIfNeeded(bool EstablishDataConnection)
        {
            if (PassiveMode && EstablishDataConnection &&
                FEncryptDataChannel)
            {
                this.TuneSecureData();
            }
        }

        /// <summary>
        /// Sends Cmd and reports whether the reply was accepted. An EElFTPSUnacceptedReplyError is
        /// logged to the dumper when one is active and becomes false, while other failures still
        /// propagate as exceptions. That catch must stay ahead of the broader ones, as C# rejects
        /// catching a base type before a derived one.
        /// </summary>
        public Boolean TrySendCmd(String Cmd, short[] AccCodes)
        {
            bool result = true;
            try
            {
                this.SendCmd(Cmd, AccCodes);
            }
            catch (EElFTPSUnacceptedReplyError E)
            {
                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
                    SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "Login", E);
                result = false;
            }
            catch (SBBaseClasses.ESecureBlackboxError E)
            {
                throw new EElFTPSError(E.ErrorCode, "Error occured while enabling SSL/TLS on command channel");
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                throw new EElFTPSError(-1, "Error occured while enabling SSL/TLS on command channel");
            }
            return result;
        }

        /// <summary>
        /// Tests whether an entry lies under DirName by a prefix check on its full name. A
        /// directory whose name ends in neither separator gets PathSeparator appended first, so
        /// directory /a/b matches DirName /a/b/, which it would not as a plain prefix. Files are
        /// compared as they are.
        /// </summary>
        private bool FileOrDirNameFitsMask(SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter, SBCustomFSAdapter.TElVFSEntryInformation Entry, String DirName)
        {
            String WithSepFullName = Entry.FullName;
            if ((Entry.FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) && 
                !SBStrUtils.__Global.StringEndsWith(Entry.FullName, FSAdapter.PathSeparator.ToString()) && 
                !SBStrUtils.__Global.StringEndsWith(Entry.FullName, FSAdapter.PathSeparator2.ToString()))
            {
                WithSepFullName += FSAdapter.PathSeparator.ToString();
            }
            bool Result = SBStrUtils.__Global.StringIndexOf(WithSepFullName, DirName) == 0;
            return Result;
        }
        /// <summary>
        /// Plain prefix test on a bare name: true only when DirName occurs at index 0 of EntryName,
        /// with no separator added.
        /// </summary>
        private bool FileOrDirNameFitsMask(SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter, String EntryName, String DirName)
        {
            bool Result = SBStrUtils.__Global.StringIndexOf(EntryName, DirName) == 0;
            return Result;
        }
    }

    /// <summary>
    /// Adds no members of its own; each constructor forwards to the matching EElFTPSError
    /// constructor. The separate type lets TrySendCmd catch an unaccepted reply apart from other
    /// FTPS errors and return false, and PrepareTransfer raises it for a malformed address reply.
    /// </summary>
    public class EElFTPSUnacceptedReplyError : EElFTPSError
    {
        public EElFTPSUnacceptedReplyError(string AMessage)
            : base(AMessage)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
        public EElFTPSUnacceptedReplyError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
