/*
 * Implements an LDAP client on top of the SSL-capable simple client. Each operation builds a
 * request message, serializes and sends it through SendRequest, then gathers every reply that
 * arrives through GetResponse and checks the reply count, type and result code. Bind opens the
 * connection and runs either a simple bind or a SASL exchange that loops over server challenges;
 * Search, Remove, Add and Modify send over the connection Bind opened, and Unbind ends it. All
 * requests share FCurrentMessageID, which starts at a random positive value and rises by one after
 * each send. Search settings held in properties feed the parameterless Search, and SearchURL runs
 * a whole bind, search and unbind cycle on a temporary client built from an LDAP URL.
 */
using SBDumper;
using SBSASL;
using SBBaseClasses;
using SBLDAPSClient;
using SBLDAPSCore;
using SBRandom;
using SBStrUtils;
using SBStringList;
using SBTypes;
using SBUtils;

namespace SBLDAPSClient
{
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElLDAPSClient : SBSimpleSSL.TElSimpleSSLClient
    {
        /// <summary>
        /// Message ID placed in the next request; SendRequest increments it only after the data was
        /// handed to SendData, so a failed serialization or send reuses the same ID.
        /// </summary>
        private int FCurrentMessageID;
        /// <summary>
        /// Wait passed to CanReceive for the first byte of a reply; later reads in GetResponse use
        /// a fixed 100 instead.
        /// </summary>
        private int FRecvTimeout;
        private string FLDAPDN;
        private string FPassword;
        private TSBLDAPAuthenticationType FAuthType;
        private string FSASLMechanism;
        private string FBaseDN;
        private SBLDAPSCore.TSBLDAPScope FScope;
        private string FFilter;
        /// <summary>
        /// Raw comma-separated attribute text as last assigned; FAttrsList holds the split form
        /// that the parameterless Search actually sends.
        /// </summary>
        private string FAttrs;
        /// <summary>
        /// Owned by this instance: created in the constructor and freed in Destroy.
        /// </summary>
        private SBStringList.TElStringList FAttrsList;
        private bool FAttrsOnly;
        /// <summary>
        /// Invoked by Search only when the filter string is exactly "---", giving the handler a
        /// chance to fill the filter of the search message itself.
        /// </summary>
        private TSBLDAPCustomSearchFilterEvent FOnCustomSearchFilter;

        /// <summary>
        /// Serializes Req and sends it in one SendData call. Req stays owned by the caller, which
        /// frees it in its own finally block.
        /// </summary>
        private void SendRequest(ref SBLDAPSCore.TElLDAPMessage Req)
        {
            byte[] buffer = null;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent &&
                Req != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "SendRequest",
                    "Req Code: " + SBStrUtils.__Global.IntToStr(Req.Code));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "SendRequest", "Req ID: " + SBStrUtils.__Global.IntToStr(Req.ID));
            }
            // The license check runs before anything is serialized, so an unlicensed call throws
            // without touching the connection or the message ID.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(23))
            {
                throw new SBBaseClasses.EElLicenseError(
                    "Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }
            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
                __Global.TickCounter();
            try
            {
                // SaveToBuffer runs twice: the first call, with a null buffer and size 0, only
                // reports the needed size into size; the buffer is then sized and the second call
                // writes the bytes.
                int size = 0;
                Req.SaveToBuffer(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                Req.SaveToBuffer(ref buffer, 0, ref size);
                if (SBDumper.__Global.Dumper != null &&
                    SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,
                        "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", "Buf:");
                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,
                        "LDAP", "SBLDAPSClient", "TElLDAPSClient", "SendRequest", buffer, 0, size);
                }
                SendData(buffer, size);
                FCurrentMessageID++;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref buffer);
            }
        }

        /// <summary>
        /// Appends every message the server sends to Resp until no more data arrives within 100. If
        /// nothing arrives within FRecvTimeout, or the client is inactive, Resp is left empty;
        /// callers then fail their count check rather than this method throwing.
        /// </summary>
        private void GetResponse(ref TElLDAPResponse Resp)
        {
            byte[] buffer = null;
            if (!Active || !CanReceive(FRecvTimeout))
            {
                return;
            }
            try
            {
                // Keeps reading while data keeps arriving, so search entries, references and the
                // final result all land in one Resp; the loop ends on the first 100 gap with no
                // data.
                while (Active && CanReceive(100))
                {
                    // Six bytes hold the two header bytes plus up to four further length bytes;
                    // the length bytes must fit there before the full size is known.
                    SBUtils.__Global.SetLength(ref buffer, 6);
                    int offset = 0;
                    int chunk;
                    if (Active && CanReceive(100))
                    {
                        // First two bytes: the message tag and the first length byte, which tells
                        // GetMessageLenSize how many length bytes follow.
                        chunk = 2;
                        ReceiveData(buffer, 0, chunk, true);
                        offset += chunk;
                    }
                    chunk = SBLDAPSCore.__Global.GetMessageLenSize(ref buffer, offset);
                    // The length size counts the byte already read, so one is subtracted. Example:
                    // if GetMessageLenSize returns 3, chunk becomes 2, two more bytes are read and
                    // offset becomes 4; if it returns 1, chunk becomes 0 and nothing more is read.
                    chunk -= 1;
                    // Rejects a length field that would overrun the six-byte header buffer, since
                    // chunk above 6 - 2 = 4 cannot be read into it.
                    if (chunk < 0 || chunk > buffer.Length - offset)
                    {
                        throw new SBLDAPSCore.EElLDAPSClientError(83, 5, "Wrong server response message");
                    }
                    if (chunk > 0 && Active && CanReceive(100))
                    {
                        ReceiveData(buffer, offset, chunk, true);
                        offset += chunk;
                    }
                    int messageLen = SBLDAPSCore.__Global.GetMessageLen(ref buffer, offset);
                    // The total length includes the header, so a value not larger than the bytes
                    // already read cannot describe a message body.
                    if (messageLen <= offset)
                    {
                        throw new SBLDAPSCore.EElLDAPSClientError(83, 5, "Wrong server response message");
                    }
                    // Grows the buffer to the whole message; the header bytes already read stay at
                    // the front and the remainder is read after them.
                    SBUtils.__Global.SetLength(ref buffer, messageLen);
                    if (Active && CanReceive(100))
                    {
                        chunk = messageLen - offset;
                        ReceiveData(buffer, offset, chunk, true);
                        offset += chunk;
                    }
                    if (SBDumper.__Global.Dumper != null &&
                        SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,
                            "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", "Buf:");
                        SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,
                            "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse", buffer, 0,
                            buffer != null ? buffer.Length : 0);
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                            "LDAP", "SBLDAPSClient", "TElLDAPSClient", "GetResponse",
                            "Offset: " + SBStrUtils.__Global.IntToStr(offset));
                    }
                    SBLDAPSCore.TElLDAPMessage message;
                    int messageType = SBLDAPSCore.__Global.GetMessageType(ref buffer, offset);
                    // The tag picks the message class to parse into: bind response, search entry,
                    // search reference, or the shared result class for the other four tags. Any
                    // other tag aborts the whole read, and messages already added stay in Resp.
                    switch (messageType)
                    {
                        case 97:
                            message = new SBLDAPSCore.TElLDAPBindResponseMessage(ref buffer, 0, offset);
                            break;

                        case 100:
                            message = new SBLDAPSCore.TElLDAPSearchEntryMessage(ref buffer, 0, offset);
                            break;

                        case 101:
                        case 103:
                        case 105:
                        case 107:
                            message = new SBLDAPSCore.TElLDAPResultMessage(ref buffer, 0, offset);
                            break;

                        case 115:
                            message = new SBLDAPSCore.TElLDAPSearchReferenceMessage(ref buffer, 0, offset);
                            break;

                        default:
                            throw new SBLDAPSCore.EElLDAPSClientError(83, 5, "Wrong server response message");
                    }
                    Resp.Add(ref message);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref buffer);
            }
            if (SBDumper.__Global.Dumper != null &&
                SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent && Resp != null)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "GetResponse",
                    "Resp Count: " + SBStrUtils.__Global.IntToStr(Resp.Count));
            }
        }

        /// <summary>
        /// Sends a bind with the DN and password in FLDAPDN and FPassword, and succeeds only if
        /// exactly one reply comes back, it is a bind response and it reports success.
        /// </summary>
        private void BindSimple()
        {
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSimple",
                    "FCurrentMessageID: " + SBStrUtils.__Global.IntToStr(FCurrentMessageID));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSimple", "FLDAPDN: " + FLDAPDN);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSimple",
                    "FPassword: " + new string('*', FPassword != null ? FPassword.Length : 0));
            }
            SBLDAPSCore.TElLDAPMessage request = new SBLDAPSCore.TElLDAPSimpleBindMessage(FCurrentMessageID, FLDAPDN, FPassword);
            TElLDAPResponse response = new TElLDAPResponse();
            try
            {
                SendRequest(ref request);
                GetResponse(ref response);
                if (response.Count != 1)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                }
                if (!(response[0] is SBLDAPSCore.TElLDAPBindResponseMessage))
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                }
                SBLDAPSCore.TElLDAPBindResponseMessage bindResponse = (SBLDAPSCore.TElLDAPBindResponseMessage) response[0];
                if (!bindResponse.Success)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(1, bindResponse.ResultCode, "Server returned error %d", bindResponse.ResultCode);
                }
            }
            finally
            {
                // FreeAndNil takes an object by ref, so each variable goes through obj and is cast
                // back; the pattern repeats in every finally block below.
                object obj = request;
                SBUtils.__Global.FreeAndNil(ref obj);
                request = (SBLDAPSCore.TElLDAPMessage) obj;
                obj = response;
                SBUtils.__Global.FreeAndNil(ref obj);
                response = (TElLDAPResponse) obj;
            }
        }

        /// <summary>
        /// Runs a SASL bind with the mechanism in FSASLMechanism. The client first answers an empty
        /// challenge; each bind reply carries a result code and server credentials that become the
        /// next challenge, and the loop continues while the server reports 14 and the SASL client
        /// is not complete.
        /// </summary>
        private void BindSASL()
        {
            SBSASL.TElSASLClient saslClient = null;
            SBLDAPSCore.TElLDAPMessage request;
            TElLDAPResponse response;
            byte[] challenge = null;
            byte[] saslResponse = null;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
                    "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FSASLMechanism: " + FSASLMechanism);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSASL",
                    "FCurrentMessageID: " + SBStrUtils.__Global.IntToStr(FCurrentMessageID));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "FLDAPDN: " + FLDAPDN);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "LDAP",
                    "SBLDAPSClient", "TElLDAPSClient", "BindSASL",
                    "FPassword: " + new string('*', FPassword != null ? FPassword.Length : 0));
            }
            // Every path that reads this value first overwrites it with the code from the first
            // bind response; an exception earlier skips the final check altogether.
            int resultCode = 2;
            try
            {
                object obj;
                try
                {
                    // CreateSASLClient returns null for a mechanism name it does not handle; that
                    // case is turned into a SASL error before any request is sent.
                    saslClient = SBSASL.__Global.CreateSASLClient(FSASLMechanism);
                    if (saslClient == null)
                    {
                        throw new SBLDAPSCore.EElLDAPSClientError(86, 6, "SASL error");
                    }
                    saslClient["UserName"] = FLDAPDN;
                    saslClient["Password"] = FPassword;
                    SBUtils.__Global.SetLength(ref challenge, 0);
                    SBUtils.__Global.SetLength(ref saslResponse, 0);
                    // An empty challenge asks the mechanism for its initial response, which
                    // travels in the first bind request.
                    saslClient.ProcessChallenge(challenge, out saslResponse);
                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
                    {
                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
                            InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", "Response:");
                        SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID,
                            "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL", saslResponse, 0,
                            saslResponse != null ? saslResponse.Length : 0);
                    }
                    request = new SBLDAPSCore.TElLDAPSASLBindMessage(FCurrentMessageID, FLDAPDN, FPassword, FSASLMechanism,
                        saslResponse, saslResponse != null ? saslResponse.Length : 0);
                    response = new TElLDAPResponse();
                    try
                    {
                        SendRequest(ref request);
                        GetResponse(ref response);
                        if (response.Count != 1)
                        {
                            throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                        }
                        if (!(response[0] is SBLDAPSCore.TElLDAPBindResponseMessage))
                        {
                            throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                        }
                        resultCode = ((SBLDAPSCore.TElLDAPBindResponseMessage) response[0]).ResultCode;
                        // The server credentials become the challenge for the next
                        // ProcessChallenge call in the loop below.
                        challenge = SBUtils.__Global.BytesOfString(((SBLDAPSCore.TElLDAPBindResponseMessage) response[0]).ServerSaslCreds);
                    }
                    finally
                    {
                        obj = request;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        request = (SBLDAPSCore.TElLDAPMessage) obj;
                        obj = response;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        response = (TElLDAPResponse) obj;
                    }

                    // Continues only while the SASL client still expects more and the server
                    // answered 0 or 14; any other code leaves the loop and is raised as an error
                    // by the check after it.
                    while (!saslClient.Complete && (resultCode == 0 || resultCode == 14))
                    {
                        try
                        {
                            saslClient.ProcessChallenge(challenge, out saslResponse);
                        }
                        catch (System.Exception ex)
                        {
                            // When DefaultExceptionHandler returns true the SASL error propagates.
                            // Otherwise a bind with empty DN, empty password, mechanism PLAIN and
                            // no credentials is sent without reading a reply, and the loop ends
                            // with the last server code still in resultCode.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
                            {
                                throw;
                            }
                            request = new SBLDAPSCore.TElLDAPSASLBindMessage(FCurrentMessageID, "", "", "PLAIN", null, 0);
                            try
                            {
                                SendRequest(ref request);
                            }
                            finally
                            {
                                obj = request;
                                SBUtils.__Global.FreeAndNil(ref obj);
                                request = (SBLDAPSCore.TElLDAPMessage) obj;
                            }
                            break;
                        }

                        // Code 14 is the case in which this code sends the new SASL response as a
                        // further bind request and reads the next code and challenge.
                        if (resultCode == 14)
                        {
                            request = new SBLDAPSCore.TElLDAPSASLBindMessage(FCurrentMessageID, FLDAPDN, FPassword,
                                FSASLMechanism, saslResponse, saslResponse != null ? saslResponse.Length : 0);
                            response = new TElLDAPResponse();
                            try
                            {
                                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlSilent)
                                {
                                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace,
                                        InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL",
                                        "Response:");
                                    SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace,
                                        InternalObjectID, "LDAP", "SBLDAPSClient", "TElLDAPSClient", "BindSASL",
                                        saslResponse, 0, saslResponse != null ? saslResponse.Length : 0);
                                }
                                SendRequest(ref request);
                                GetResponse(ref response);
                                if (response.Count != 1)
                                {
                                    throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                                }
                                if (!(response[0] is SBLDAPSCore.TElLDAPBindResponseMessage))
                                {
                                    throw new SBLDAPSCore.EElLDAPSClientError(83, 1, "Wrong server response message");
                                }
                                resultCode = ((SBLDAPSCore.TElLDAPBindResponseMessage) response[0]).ResultCode;
                                challenge = SBUtils.__Global.BytesOfString(((SBLDAPSCore.TElLDAPBindResponseMessage) response[0]).ServerSaslCreds);
                            }
                            finally
                            {
                                obj = request;
                                SBUtils.__Global.FreeAndNil(ref obj);
                                request = (SBLDAPSCore.TElLDAPMessage) obj;
                                obj = response;
                                SBUtils.__Global.FreeAndNil(ref obj);
                                response = (TElLDAPResponse) obj;
                            }
                        }
                        else
                        {
                            // With code 0 the server has finished; if the mechanism still produced
                            // data to send, the exchange is out of step and a SASL error is
                            // raised. An empty response lets the loop test Complete again.
                            if ((saslResponse != null ? saslResponse.Length : 0) > 0)
                            {
                                throw new SBLDAPSCore.EElLDAPSClientError(86, 6, "SASL error");
                            }
                        }
                    }

                    // Reached after the loop ends for any reason; a final code other than 0,
                    // including a 14 left after the break above, raises a server error carrying
                    // that code.
                    if (resultCode != 0)
                    {
                        throw new SBLDAPSCore.EElLDAPSClientError(85, resultCode, "Server returned error %d", resultCode);
                    }
                }
                finally
                {
                    obj = saslClient;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    saslClient = (SBSASL.TElSASLClient) obj;
                }
            }
            finally
            {
                // The outer finally releases both byte arrays after the inner finally has freed
                // the SASL client, whether or not the exchange succeeded.
                SBUtils.__Global.ReleaseArray(ref challenge);
                SBUtils.__Global.ReleaseArray(ref saslResponse);
            }
        }

        /// <summary>
        /// Keeps the raw text and rebuilds FAttrsList from it. The list is cleared first, so an
        /// empty or blank value leaves no attributes; otherwise Split cuts the text at commas, with
        /// a space given as the extra character set.
        /// </summary>
        private void SetAttributes(string s)
        {
            FAttrs = s;
            FAttrsList.Clear();
            if (!SBStrUtils.__Global.StringIsEmpty(FAttrs))
            {
                __Global.Split(FAttrs, ',', new char[] {' '}, ref FAttrsList);
            }
        }

        /// <summary>
        /// The connection starts with Enabled set to false and port 389, a simple bind with empty
        /// credentials, base scope and no filter or attributes.
        /// </summary>
        public TElLDAPSClient()
        {
            Enabled = false;
            // Draws random IDs until one is positive, so the first request never carries ID 0 or a
            // negative number.
            do
            {
                FCurrentMessageID = (int) SBRandom.__Global.SBRndGenerate(2147483647u);
            } while (FCurrentMessageID <= 0);
            Port = 389;
            FLDAPDN = "";
            FPassword = "";
            FRecvTimeout = 5000;
            FAuthType = TSBLDAPAuthenticationType.autSimple;
            FSASLMechanism = "CRAM-MD5";
            FBaseDN = "";
            FScope = SBLDAPSCore.TSBLDAPScope.scBase;
            FFilter = "";
            FAttrsList = new SBStringList.TElStringList();
            FAttrsOnly = false;
        }

        /// <summary>
        /// Frees the owned attribute list and blanks the stored credentials and search settings
        /// before the base class tears the connection down.
        /// </summary>
        public override void Destroy()
        {
            object obj = FAttrsList;
            SBUtils.__Global.FreeAndNil(ref obj);
            FAttrsList = (SBStringList.TElStringList) obj;
            FLDAPDN = "";
            FPassword = "";
            FBaseDN = "";
            FFilter = "";
            base.Destroy();
        }

        /// <summary>
        /// Opens the connection and then binds according to AuthType; for any other AuthType value
        /// the connection stays open with no bind sent.
        /// </summary>
        public void Bind()
        {
            Open();
            switch (AuthType)
            {
                case TSBLDAPAuthenticationType.autSimple:
                    BindSimple();
                    break;

                case TSBLDAPAuthenticationType.autSASL:
                    BindSASL();
                    break;
            }
        }

        /// <summary>
        /// Sends the unbind message without waiting for a reply, then closes; Close runs even when
        /// the client is not active.
        /// </summary>
        public void Unbind()
        {
            if (Active)
            {
                SBLDAPSCore.TElLDAPMessage request = new SBLDAPSCore.TElLDAPUnbindMessage(FCurrentMessageID);
                try
                {
                    SendRequest(ref request);
                }
                finally
                {
                    object obj = request;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    request = (SBLDAPSCore.TElLDAPMessage) obj;
                }
            }
            Close(false);
        }

        /// <summary>
        /// Sends one search request and returns everything the server sent back. When the last
        /// message has code 101 and reports success it is removed and freed, so the caller gets
        /// only entries and references; a failing result raises its code instead. The caller owns
        /// the returned response.
        /// </summary>
        public virtual TElLDAPResponse Search(string BaseDN, SBLDAPSCore.TSBLDAPScope Scope, string Filter,
            string[] Attrs, bool AttrsOnly)
        {
            SBLDAPSCore.TElLDAPMessage request = null;
            SBLDAPSCore.TElLDAPMessage lastMessage;
            TElLDAPResponse response;
            SBLDAPSCore.TElLDAPResultMessage result;
            object obj;
            try
            {
                request = new SBLDAPSCore.TElLDAPSearchMessage(FCurrentMessageID, BaseDN, Scope, Filter, Attrs, AttrsOnly);
                response = new TElLDAPResponse();
                try
                {
                    // "---" is the marker for a filter supplied by the OnCustomSearchFilter
                    // handler, which receives the search message and its FilterTag before the
                    // message is serialized.
                    if (SBStrUtils.__Global.StringEquals(Filter, "---") && FOnCustomSearchFilter != null)
                    {
                        FOnCustomSearchFilter(this, request as SBLDAPSCore.TElLDAPSearchMessage,
                            (request as SBLDAPSCore.TElLDAPSearchMessage).FilterTag);
                    }
                    SendRequest(ref request);
                    GetResponse(ref response);
                    // An empty response means nothing arrived within the receive timeout.
                    if (response.Count == 0)
                    {
                        throw new SBLDAPSCore.EElLDAPSClientError(83, 2, "Wrong server response message");
                    }
                    lastMessage = response[response.Count - 1];
                    // If the last message does not have code 101, the response is returned with
                    // all its messages, none removed.
                    if (lastMessage.Code == 101)
                    {
                        result = (SBLDAPSCore.TElLDAPResultMessage) lastMessage;
                        if (!result.Success)
                        {
                            throw new SBLDAPSCore.EElLDAPSClientError(85, result.ResultCode,
                                "Server returned error %d", result.ResultCode);
                        }
                        response.Remove(ref lastMessage);
                    }
                }
                catch (System.Exception)
                {
                    obj = response;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    response = (TElLDAPResponse) obj;
                    throw;
                }
            }
            finally
            {
                obj = request;
                SBUtils.__Global.FreeAndNil(ref obj);
                request = (SBLDAPSCore.TElLDAPMessage) obj;
            }
            return response;
        }

        /// <summary>
        /// Uses the "---" marker as the filter, so the filter comes from the OnCustomSearchFilter
        /// handler; with no handler attached, "---" itself is sent as the filter text.
        /// </summary>
        public virtual TElLDAPResponse Search(string BaseDN, SBLDAPSCore.TSBLDAPScope Scope, string[] Attrs,
            bool AttrsOnly)
        {
            TElLDAPResponse response = Search(BaseDN, Scope, "---", Attrs, AttrsOnly);
            return response;
        }

        /// <summary>
        /// Sends the text form of Filter; a null Filter fails at ToString before any request is
        /// built.
        /// </summary>
        public virtual TElLDAPResponse Search(string BaseDN, SBLDAPSCore.TSBLDAPScope Scope,
            TElLDAPSSearchFilter Filter, string[] Attrs, bool AttrsOnly)
        {
            TElLDAPResponse response = Search(BaseDN, Scope, Filter.ToString(), Attrs, AttrsOnly);
            return response;
        }

        /// <summary>
        /// Searches with the BaseDN, Scope, Filter, Attributes and AttributesOnly properties; the
        /// attribute list is copied into an array that is released once the search has returned.
        /// </summary>
        public virtual TElLDAPResponse Search()
        {
            string[] attrs = null;
            try
            {
                SBUtils.__Global.SetLength(ref attrs, FAttrsList.Count);
                for (int i = 0; i < FAttrsList.Count; i++)
                {
                    attrs[i] = FAttrsList[i];
                }
                return Search(FBaseDN, FScope, FFilter, attrs, FAttrsOnly);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref attrs);
            }
        }

        /// <summary>
        /// Parses URL, connects to its host and port, binds with the default simple settings,
        /// searches with the URL's DN, scope, filter and attributes, and unbinds. Returns null when
        /// the client is not active after Bind; otherwise the caller owns the response.
        /// </summary>
        public static TElLDAPResponse SearchURL(string URL)
        {
            TElLDAPSClient client;
            TElLDAPURL ldapUrl;
            string[] attrs = null;
            TElLDAPResponse response = null;
            ldapUrl = new TElLDAPURL(URL);
            client = new TElLDAPSClient();
            try
            {
                client.Address = ldapUrl.Host;
                client.Port = (int) ldapUrl.Port;
                SBUtils.__Global.SetLength(ref attrs, ldapUrl.Attributes.Count);
                for (int i = 0; i < ldapUrl.Attributes.Count; i++)
                {
                    attrs[i] = ldapUrl.Attributes[i];
                }
                // If Bind throws, Unbind is skipped, but the outer finally still frees the client,
                // the parsed URL and the attribute array.
                client.Bind();
                try
                {
                    if (client.Active)
                    {
                        response = client.Search(ldapUrl.DN, ldapUrl.Scope, ldapUrl.Filter, attrs, false);
                    }
                }
                finally
                {
                    client.Unbind();
                }
            }
            finally
            {
                object obj = client;
                SBUtils.__Global.FreeAndNil(ref obj);
                client = (TElLDAPSClient) obj;
                obj = ldapUrl;
                SBUtils.__Global.FreeAndNil(ref obj);
                ldapUrl = (TElLDAPURL) obj;
                SBUtils.__Global.ReleaseArray(ref attrs);
            }
            return response;
        }

        /// <summary>
        /// Deletes the entry named by DN; success requires exactly one result message reporting
        /// success.
        /// </summary>
        public virtual void Remove(string DN)
        {
            SBLDAPSCore.TElLDAPMessage request = new SBLDAPSCore.TElLDAPDeleteMessage(FCurrentMessageID, DN);
            TElLDAPResponse response = new TElLDAPResponse();
            try
            {
                SendRequest(ref request);
                GetResponse(ref response);
                if (response.Count != 1)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 8, "Wrong server response message");
                }
                if (!(response[0] is SBLDAPSCore.TElLDAPResultMessage))
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 8, "Wrong server response message");
                }
                SBLDAPSCore.TElLDAPResultMessage result = (SBLDAPSCore.TElLDAPResultMessage) response[0];
                if (!result.Success)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(85, result.ResultCode, "Server returned error %d", result.ResultCode);
                }
            }
            finally
            {
                object obj = request;
                SBUtils.__Global.FreeAndNil(ref obj);
                request = (SBLDAPSCore.TElLDAPMessage) obj;
                obj = response;
                SBUtils.__Global.FreeAndNil(ref obj);
                response = (TElLDAPResponse) obj;
            }
        }

        /// <summary>
        /// Sends a modify message for DN with Attrs, as Modify does; the two differ only in the
        /// second argument of their errors.
        /// </summary>
        public void Add(string DN, SBLDAPSCore.TElLDAPPartialAttribute[] Attrs)
        {
            SBLDAPSCore.TElLDAPMessage request = new SBLDAPSCore.TElLDAPModifyMessage(FCurrentMessageID, DN, Attrs);
            TElLDAPResponse response = new TElLDAPResponse();
            try
            {
                SendRequest(ref request);
                GetResponse(ref response);
                if (response.Count != 1)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 9, "Wrong server response message");
                }
                if (!(response[0] is SBLDAPSCore.TElLDAPResultMessage))
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 9, "Wrong server response message");
                }
                SBLDAPSCore.TElLDAPResultMessage result = (SBLDAPSCore.TElLDAPResultMessage) response[0];
                if (!result.Success)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(85, result.ResultCode, "Server returned error %d", result.ResultCode);
                }
            }
            finally
            {
                object obj = request;
                SBUtils.__Global.FreeAndNil(ref obj);
                request = (SBLDAPSCore.TElLDAPMessage) obj;
                obj = response;
                SBUtils.__Global.FreeAndNil(ref obj);
                response = (TElLDAPResponse) obj;
            }
        }

        /// <summary>
        /// Applies Attrs to the entry named by DN and requires exactly one successful result
        /// message in reply.
        /// </summary>
        public virtual void Modify(string DN, SBLDAPSCore.TElLDAPPartialAttribute[] Attrs)
        {
            SBLDAPSCore.TElLDAPMessage request = new SBLDAPSCore.TElLDAPModifyMessage(FCurrentMessageID, DN, Attrs);
            TElLDAPResponse response = new TElLDAPResponse();
            try
            {
                SendRequest(ref request);
                GetResponse(ref response);
                if (response.Count != 1)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 10, "Wrong server response message");
                }
                if (!(response[0] is SBLDAPSCore.TElLDAPResultMessage))
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(83, 10, "Wrong server response message");
                }
                SBLDAPSCore.TElLDAPResultMessage result = (SBLDAPSCore.TElLDAPResultMessage) response[0];
                if (!result.Success)
                {
                    throw new SBLDAPSCore.EElLDAPSClientError(85, result.ResultCode, "Server returned error %d", result.ResultCode);
                }
            }
            finally
            {
                object obj = request;
                SBUtils.__Global.FreeAndNil(ref obj);
                request = (SBLDAPSCore.TElLDAPMessage) obj;
                obj = response;
                SBUtils.__Global.FreeAndNil(ref obj);
                response = (TElLDAPResponse) obj;
            }
        }

        /// <summary>
        /// Affects only the wait for the first data of a reply; gaps inside a multi-message reply
        /// use the fixed 100.
        /// </summary>
        public int ReceiveTimeout
        {
            get
            {
                return FRecvTimeout;
            }
            set
            {
                FRecvTimeout = value;
            }
        }

        public string LDAPDN
        {
            get
            {
                return FLDAPDN;
            }
            set
            {
                FLDAPDN = value;
            }
        }

        public string Password
        {
            get
            {
                return FPassword;
            }
            set
            {
                FPassword = value;
            }
        }

        public TSBLDAPAuthenticationType AuthType
        {
            get
            {
                return FAuthType;
            }
            set
            {
                FAuthType = value;
            }
        }

        public string SASLMechanism
        {
            get
            {
                return FSASLMechanism;
            }
            set
            {
                FSASLMechanism = value;
            }
        }

        public string BaseDN
        {
            get
            {
                return FBaseDN;
            }
            set
            {
                FBaseDN = value;
            }
        }

        public SBLDAPSCore.TSBLDAPScope Scope
        {
            get
            {
                return FScope;
            }
            set
            {
                FScope = value;
            }
        }

        public string Filter
        {
            get
            {
                return FFilter;
            }
            set
            {
                FFilter = value;
            }
        }

        /// <summary>
        /// Setting the text rebuilds the attribute list at once, so the getter returns exactly the
        /// last assigned text, not a version rebuilt from the list.
        /// </summary>
        public string Attributes
        {
            get
            {
                return FAttrs;
            }
            set
            {
                SetAttributes(value);
            }
        }

        public bool AttributesOnly
        {
            get
            {
                return FAttrsOnly;
            }
            set
            {
                FAttrsOnly = value;
            }
        }

        /// <summary>
        /// The handler is called only by a search whose filter is "---", before that search's
        /// request is serialized.
        /// </summary>
        public event TSBLDAPCustomSearchFilterEvent OnCustomSearchFilter
        {
            add
            {
                FOnCustomSearchFilter = System.Delegate.Combine(FOnCustomSearchFilter, value) as TSBLDAPCustomSearchFilterEvent;
            }
            remove
            {
                FOnCustomSearchFilter = System.Delegate.Remove(FOnCustomSearchFilter, value) as TSBLDAPCustomSearchFilterEvent;
            }
        }
    }
}
