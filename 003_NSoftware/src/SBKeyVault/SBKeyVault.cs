/*
 * Provides helpers for talking to a key vault REST service, plus the two types those helpers
 * produce: an error class and a response holder. The main path is ProcessServerResponse. It reads
 * the Content-Type through GetContentType and GetFieldValue and reports any status other than the
 * expected one. It then rejects or returns an empty body, hands over the raw body stream, or
 * parses the body with ReadJsonObject and wraps it in a TElKeyVaultResponse. Other helpers map
 * enum values and operation bit masks to protocol strings and JSON, convert Base64url, validate
 * names and split object ID URLs. Failures are raised as EElKeyVaultError using codes from the
 * constants class.
 */
using System;
using System.IO;

using SBArrayBuilder;
using SBASN1;
using SBASN1Tree;
using SBBinaryTreeUtils;
using SBConstants;
using SBCustomCertStorage;
using SBDateTime;
using SBEncoding;
using SBHTTPClient;
using SBHTTPServer;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBJSON;
using SBSimpleSSHClient;
using SBSimpleSSHCommon;
using SBSimpleSSHConstants;
using SBSimpleSSHKeyStorage;
using SBSimpleSSHServer;
using SBSimpleSSHUtils;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBStreams;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBUtils_SingleThreaded_Dummy;
using SBWinCertStorage;
using SBWinCertStorage_SingleThreaded;
using SBXMLDefs;
using SBXMLEnc;
using SBKeyVault;
using SBStringList;

namespace SBKeyVault
{
    /// <summary>
    /// Stateless static helpers shared by the vault code; no method keeps data between calls.
    /// </summary>
    internal class TElKeyVaultUtils
    {
        /// <summary>
        /// Empty input yields an empty array rather than an error. Otherwise the URL-safe alphabet
        /// is first rewritten to standard Base64, and only then decoded.
        /// </summary>
        public static byte[] Base64UrlDecodeArray(string Data)
        {
            string TmpStr;
            byte[] Result;
            if (SBStrUtils.__Global.StringIsEmpty(Data))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }

            TmpStr = SBEncoding.__Global.Base64UrlToBase64(Data);
            Result = SBEncoding.__Global.Base64DecodeArray(TmpStr);
            // The intermediate standard-Base64 string is released once decoding is done; only the
            // decoded bytes are returned.
            SBUtils.__Global.ReleaseString(ref TmpStr);
            return Result;
        }


        /// <summary>
        /// Mirror of Base64UrlDecodeArray: a null or zero-length array gives an empty string.
        /// Otherwise the data is encoded as standard Base64 and then rewritten to the URL-safe
        /// alphabet.
        /// </summary>
        public static string Base64UrlEncodeArray(byte[] Data)
        {
            string TmpStr;
            string Result;
            if ((Data != null ? ((System.Array)Data).Length : 0) == 0)
            {
                Result = SBStrUtils.__Global.EmptyString;
                return Result;
            }

            TmpStr = SBEncoding.__Global.Base64EncodeArray(Data, false);
            Result = SBEncoding.__Global.Base64ToBase64Url(TmpStr);
            SBUtils.__Global.ReleaseString(ref TmpStr);
            return Result;
        }


        /// <summary>
        /// Maps the enum to its JSON Web Algorithm name as sent to the server. Any value outside
        /// the three cases throws with code 28673, which the constants class names
        /// SB_KEY_VAULT_ERROR_INVALID_PARAMETER.
        /// </summary>
        public static string EncryptionAlgorithmToStr(TSBKeyVaultEncryptionAlgorithm Algorithm)
        {
            string Result;
            switch (Algorithm)
            {
                case TSBKeyVaultEncryptionAlgorithm.vaultRSA1_5:
                    Result = "RSA1_5";
                    break;

                case TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP:
                    Result = "RSA-OAEP";
                    break;

                case TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256:
                    Result = "RSA-OAEP-256";
                    break;

                default:
                    throw new EElKeyVaultError(28673, "Unsupported encryption algorithm");
            }

            return Result;
        }


        /// <summary>
        /// Builds the JSON array of operation names from a bit mask whose bits match the
        /// vaultEncrypt..vaultUnwrapKey constants. Names are appended in alphabetical order, not
        /// bit order. For example, 5 (encrypt 1 + sign 4) gives ["encrypt","sign"]. Bits above 32
        /// are ignored, and 0 gives an empty array.
        /// </summary>
        public static TElJsonArray FormatOperations(int Operations)
        {
            TElJsonArray Result;
            Result = new TElJsonArray();
            if (IsOperationAllowed(Operations, 2))
                Result.Append("decrypt");

            if (IsOperationAllowed(Operations, 1))
                Result.Append("encrypt");

            if (IsOperationAllowed(Operations, 4))
                Result.Append("sign");

            if (IsOperationAllowed(Operations, 32))
                Result.Append("unwrapKey");

            if (IsOperationAllowed(Operations, 8))
                Result.Append("verify");

            if (IsOperationAllowed(Operations, 16))
                Result.Append("wrapKey");

            return Result;
        }


        public static string GetBearerParam(string BearerValue, string ParamName)
        {
            string ParName;
            int Pos;
            int EndPos;
            string Result = SBStrUtils.__Global.EmptyString;
            // The search key is the lowercased name plus "=", so the parameter name is matched in
            // lowercase form.
            ParName = SBStrUtils.__Global.StringToLower(ParamName) + "=";
            Pos = SBStrUtils.__Global.StringIndexOf(BearerValue, ParName);
            if (Pos < 0)
                return Result;

            // Pos now points at the first character of the value, just past the "=".
            Pos = (int)(Pos + (ParName != null ? ParName.Length : 0));
            // A quoted value runs up to the next double quote and excludes both quotes. An
            // unquoted value runs up to the next comma or to the end of the string.
            if (BearerValue[Pos] == '"')
            {
                Pos++;
                EndPos = SBStrUtils.__Global.StringIndexOf(BearerValue, '"', Pos);
                if (EndPos < 0)
                    return Result;
            }
            else
            {
                // Searching from Pos + 1 treats the first value character as part of the value
                // even if it is a comma.
                EndPos = SBStrUtils.__Global.StringIndexOf(BearerValue, ',', Pos + 1);
                if (EndPos < 0)
                    EndPos = (int)((BearerValue != null ? BearerValue.Length : 0) + 0);
            }

            // For `a="xyz"`, Pos is the index after the opening quote and EndPos is the index of
            // the closing quote, so exactly "xyz" is taken.
            Result = SBStrUtils.__Global.StringSubstring(BearerValue, Pos, EndPos - Pos);
            return Result;
        }


        /// <summary>
        /// Returns the media type from the Content-Type header with any parameters removed. It
        /// returns an empty value when the header is absent.
        /// </summary>
        public static string GetContentType(TElStringList Header)
        {
            string Result;
            Result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(Header, "Content-Type");
            if (!SBStrUtils.__Global.StringIsEmpty(Result))
                Result = GetFieldValue(Result);

            return Result;
        }


        /// <summary>
        /// Returns the text before the first semicolon, or the whole body if there is none. For
        /// example, "application/json; charset=utf-8" gives "application/json". No whitespace is
        /// trimmed.
        /// </summary>
        public static string GetFieldValue(string FieldBody)
        {
            int SemiColonPos;
            string Result = SBStrUtils.__Global.EmptyString;
            if (SBStrUtils.__Global.StringIsEmpty(FieldBody))
                return Result;

            SemiColonPos = SBStrUtils.__Global.StringIndexOf(FieldBody, ';');
            if (SemiColonPos < 0)
                Result = FieldBody;
            else
                Result = SBStrUtils.__Global.StringSubstring(FieldBody, 0, SemiColonPos - 0);

            return Result;
        }


        /// <summary>
        /// Delegates to the HTTP utilities to strip the parameter part from the URL.
        /// </summary>
        public static string GetUrlOnly(string Url)
        {
            string Result;
            Result = SBHTTPSCommon.TElHTTPUtils.RemoveURLParams(Url);
            return Result;
        }


        /// <summary>
        /// The whole media type must equal "application/json", so callers strip parameters first
        /// through GetContentType.
        /// </summary>
        public static bool IsJson(string ContentType)
        {
            bool Result;
            Result = SBStrUtils.__Global.StringEquals(ContentType, "application/json", true);
            return Result;
        }


        /// <summary>
        /// Accepts only ASCII letters, digits and '-'. This matches the "alphanumerics and dashes"
        /// rule in the constants class. An empty or null name is invalid. For example, "key-1"
        /// passes and "key_1" fails.
        /// </summary>
        public static bool IsNameValid(string Name)
        {
            bool Result = false;
            int v, Cnt, j;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                return Result;

            // Cnt becomes the last index and is then raised to the length, so the do-while stops
            // after checking every character.
            Cnt = (int)((Name != null ? Name.Length : 0) - 1);
            v = 0;
            if (v <= Cnt)
            {
                Cnt++;
                do
                {
                    j = Name[v];
                    // 45 is '-', 48–57 are '0'–'9', 65–90 are 'A'–'Z' and 97–122 are 'a'–'z'. Any
                    // other code, including non-ASCII letters, rejects the name at once.
                    if (!(j == 45 || (j >= 48 && j <= 57) || (j >= 65 && j <= 90) || (j >= 97 && j <= 122)))
                        return Result;

                    v++;
                } while (v != Cnt);
            }

            Result = true;
            return Result;
        }


        /// <summary>
        /// Returns true if any bit of Operation is set in Operations. A multi-bit Operation
        /// therefore passes when even one of its bits is present.
        /// </summary>
        public static bool IsOperationAllowed(int Operations, int Operation)
        {
            bool Result;
            Result = (Operations & Operation) != 0;
            return Result;
        }


        /// <summary>
        /// Only RSA and EC map to names; vaultKeyUnknown and any other value throw with the
        /// invalid-parameter code.
        /// </summary>
        public static string KeyTypeToStr(TSBKeyVaultKeyType KeyType)
        {
            string Result;
            switch (KeyType)
            {
                case TSBKeyVaultKeyType.vaultKeyRSA:
                    Result = "RSA";
                    break;

                case TSBKeyVaultKeyType.vaultKeyEC:
                    Result = "EC";
                    break;

                default:
                    throw new EElKeyVaultError(28673, "Unsupported key type");
            }

            return Result;
        }


        /// <summary>
        /// Turns a raw HTTP result into a TElKeyVaultResponse. When the body is returned as a
        /// stream, the method takes it over. ExpectedStatus 0 accepts any status. JsonExpected
        /// decides whether the body is parsed or passed on raw. AllowEmptyResponse decides whether
        /// a missing or zero-size body is acceptable.
        /// </summary>
        public static TElKeyVaultResponse ProcessServerResponse(int HttpStatus, string HttpMessage, TElStringList HttpHeader, ref Stream HttpBody, int ExpectedStatus, bool NeedResponseHeader, bool JsonExpected, bool AllowEmptyResponse)
        {
            string ContentType;
            TElJsonObject ArgumentException = null;
            TElKeyVaultResponse Result;
            // Content type is read before any status check because both the error branch and the
            // JSON branch need it.
            ContentType = GetContentType(HttpHeader);

            // if ExpectedStatus is 0, nothing specific is expected
            if (ExpectedStatus != 0 && HttpStatus != ExpectedStatus)
            {
                // any status other than expected one means error
                if (IsJson(ContentType))
                    ArgumentException = ReadJsonObject(HttpBody);
                else
                    ArgumentException = null;

                EElKeyVaultServerError.Report(HttpStatus, HttpMessage, ArgumentException);
            }

            // Nulling the local copy means the response is built without a header, since its
            // constructor copies the header only when one is given.
            if (!NeedResponseHeader)
                HttpHeader = null;

            // A null stream and a zero-size stream are treated the same way: an error with code
            // 28676 unless empty responses are allowed.
            if (HttpBody == null || SBStreams.__Global.StreamSize(HttpBody) == 0)
            {
                if (!AllowEmptyResponse)
                    throw new EElKeyVaultError(28676, "Empty server response received");

                Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, null);
                return Result;
            }

            // For raw bodies the stream itself becomes the response body. The caller's reference
            // is cleared through ref so that only the response, which frees its body on Destroy,
            // owns the stream.
            if (!JsonExpected)
            {
                Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, HttpBody);
                HttpBody = null;
                return Result;
            }

            // When JSON is expected, any other media type is an invalid-response error that
            // reports both the received and the expected type.
            if (!IsJson(ContentType))
                throw new EElKeyVaultError(28676, string.Format("Invalid content type received: {0}; expected: \"{1}\" or similar", new object[] { ContentType, "application/json" }));

            // ReadJsonObject returns null for unparsable or non-object JSON, and that case is
            // reported as invalid data format.
            ArgumentException = ReadJsonObject(HttpBody);
            if (ArgumentException == null)
                throw new EElKeyVaultError(28676, "Invalid received data format or JSON type");

            Result = new TElKeyVaultResponse(HttpStatus, HttpMessage, HttpHeader, ArgumentException);
            return Result;
        }


        /// <summary>
        /// Parses the whole stream as JSON and returns the result only if it is a JSON object,
        /// which the caller then owns. A null or empty stream, an empty read, a parse exception or
        /// a non-object value such as an array all yield null.
        /// </summary>
        public static TElJsonObject ReadJsonObject(Stream Stream)
        {
            TElJsonEntity Entity = null;
            byte[] Buf;
            TElJsonObject Result = null;
            if (Stream == null || SBStreams.__Global.StreamSize(Stream) == 0)
                return Result;

            try
            {
                Buf = SBStreams.__Global.StreamReadAll(Stream);
                if ((Buf != null ? ((System.Array)Buf).Length : 0) == 0)
                {
                    return Result;
                }

                Entity = SBJSON.TElJsonEntity.Read(Buf);
                // A valid JSON value that is not an object is freed here, since the caller will
                // never receive it.
                if (Entity is TElJsonObject)
                    Result = Entity as TElJsonObject;
                else
                {
                    object TmpObj = Entity;
                    SBUtils.__Global.FreeAndNil(ref TmpObj);
                    Entity = TmpObj as TElJsonEntity;
                }
            }
            catch (Exception)
            {
                // Parse failures are swallowed and any partly built entity is freed, so callers
                // see only null.
                object TmpObj = Entity;
                SBUtils.__Global.FreeAndNil(ref TmpObj);
                Entity = TmpObj as TElJsonEntity;
            }

            return Result;
        }


        /// <summary>
        /// Sets or clears the bits of Operation in Operations in place. For example, Operations 3
        /// with Operation 1 and Allow false gives 2; with Allow true and Operation 4 it gives 7.
        /// </summary>
        public static void SetOperation(ref int Operations, int Operation, bool Allow)
        {
            if (Allow)
                Operations = Operations | Operation;
            else
                Operations = Operations & ~Operation;
        }


        /// <summary>
        /// Maps the enum to the algorithm names sent to the server; any unlisted value throws with
        /// the invalid-parameter code.
        /// </summary>
        public static string SignatureAlgorithmToStr(TSBKeyVaultSignatureAlgorithm Algorithm)
        {
            string Result;
            switch (Algorithm)
            {
                case TSBKeyVaultSignatureAlgorithm.vaultRS256:
                    Result = "RS256";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultRS384:
                    Result = "RS384";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultRS512:
                    Result = "RS512";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultPS256:
                    Result = "PS256";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultPS384:
                    Result = "PS384";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultPS512:
                    Result = "PS512";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultES256:
                    Result = "ES256";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultES256K:
                    Result = "ES256K";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultES384:
                    Result = "ES384";
                    break;

                case TSBKeyVaultSignatureAlgorithm.vaultES512:
                    Result = "ES512";
                    break;

                default:
                    throw new EElKeyVaultError(28673, "Unsupported signature algorithm");
            }

            return Result;
        }


        public static void SplitRawId(string Value, string PathStart, out string Name, out string Version)
        {
            string TmpStr;
            string[] Parts;
            Name = SBStrUtils.__Global.EmptyString;
            Version = SBStrUtils.__Global.EmptyString;
            if (SBStrUtils.__Global.StringIsEmpty(Value))
                return;

            // The scheme separator is required only to locate where the host begins.
            int SchemePos = SBStrUtils.__Global.StringIndexOf(Value, "://");
            if (SchemePos < 0)
                throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);

            // The first '/' after the host starts the path; an ID with no path is rejected.
            int PathPos = SBStrUtils.__Global.StringIndexOf(Value, '/', SchemePos + 3);
            if (PathPos < 0)
                throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);

            // Only the path after the host's slash is split, so Parts[0] is the collection segment
            // such as "keys".
            TmpStr = SBStrUtils.__Global.StringSubstring(Value, PathPos + 1);
            Parts = SBStrUtils.__Global.StringSplit(TmpStr, '/');
            SBUtils.__Global.ReleaseString(ref TmpStr);
            // At least two segments are required. The first must equal PathStart unless PathStart
            // is empty, in which case any collection is accepted.
            if ((Parts != null ? ((System.Array)Parts).Length : 0) < 2 || (!SBStrUtils.__Global.StringIsEmpty(PathStart) && !SBStrUtils.__Global.StringEquals(Parts[0], PathStart, true)))
                throw new EElKeyVaultError(28676, "Invalid object ID \"{0}\" - cannot extract its name", Value);

            // Segments after the third are ignored; with only two segments Version stays empty.
            Name = Parts[1];
            if ((Parts != null ? ((System.Array)Parts).Length : 0) > 2)
                Version = Parts[2];
        }

    }


    /// <summary>
    /// An exception class for Azure Key Vault exceptions.
    /// </summary>
    public class EElKeyVaultError : SBBaseClasses.ESecureBlackboxError
    {
        /// <summary>
        /// Each constructor only forwards its arguments to the base error class. This file raises
        /// codes 28673 for unsupported parameters and 28676 for invalid server responses.
        /// </summary>
        public EElKeyVaultError(string AMessage) : base(AMessage)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, System.Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, string Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, System.Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, string Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, string AMessageFormat, System.Int32 Param1, System.Int32 Param2, System.Int32 Param3, System.Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessageFormat, System.Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessageFormat, System.Int32 Param1, System.Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessageFormat, System.Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {

        }

        public EElKeyVaultError(System.Int32 AErrorCode, System.Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {

        }
    }

    /// <summary>
    /// Holds the status, header and body of a response received from the Azure Key Vault server.
    /// </summary>
    public class TElKeyVaultResponse : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Holds null, the raw body Stream, or the parsed TElJsonObject, depending on how
        /// ProcessServerResponse built the response; it is freed on Destroy.
        /// </summary>
        protected internal object FBody;

        /// <summary>
        /// A private copy of the response header, or null when no header was kept.
        /// </summary>
        protected internal TElStringList FHeader;

        protected internal string FReason;

        protected internal int FStatus;
        /// <summary>
        /// Builds a response with no header and no body.
        /// </summary>
        public TElKeyVaultResponse(int AStatus, string AReason) : base ()
        {
            FStatus = AStatus;
            FReason = AReason;
            FHeader = null;
            FBody = null;
        }

        /// <summary>
        /// The header is copied into a new list, so the caller keeps ownership of AHeader. The body
        /// is stored by reference, and this object takes it over.
        /// </summary>
        public TElKeyVaultResponse(int AStatus, string AReason, TElStringList AHeader, object ABody) : base ()
        {
            FStatus = AStatus;
            FReason = AReason;
            if (AHeader == null)
            {
                FHeader = null;
            }
            else
            {
                FHeader = new TElStringList();
                FHeader.Assign(AHeader);
            }

            FBody = ABody;
        }

        #region Destructor

        /// <summary>
        /// Frees the body and header copy and releases the reason. A body obtained through Body
        /// must not be used after the response is destroyed.
        /// </summary>
        public override void Destroy()
        {
            object TmpObj = FBody;
            SBUtils.__Global.FreeAndNil(ref TmpObj);
            FBody = TmpObj;
            TmpObj = FHeader;
            SBUtils.__Global.FreeAndNil(ref TmpObj);
            FHeader = TmpObj as TElStringList;
            SBUtils.__Global.ReleaseString(ref FReason);
            base.Destroy();
        }

        #endregion

        #region Public properties

        ///<summary>
        ///<p>Returns HTTP status code of the operation.</p>
        ///</summary>
        public int HttpStatus
        {
            get
            {
                return FStatus;
            }
        }

        ///<summary>
        ///<p>Returns HTTP-status message of the operation.</p>
        ///</summary>
        public string HttpReason
        {
            get
            {
                return FReason;
            }
        }

        ///<summary>
        ///<p>Returns HTTP header of the operation.</p>
        ///</summary>
        public TElStringList Header
        {
            // May return null when the response was created without a header.
            get
            {
                return FHeader;
            }
        }

        ///<summary>
        ///<p>Returns HTTP content body of the operation.</p>
        ///</summary>
        public object Body
        {
            // The caller must check the runtime type, since this may be a Stream, a TElJsonObject
            // or null.
            get
            {
                return FBody;
            }
        }

        #endregion
    }
}
