/*
 * Encodes, decodes and checks U2F registration and authentication messages at two levels: raw
 * binary frames exchanged with a token, and JSON messages of the JavaScript API. Binary requests
 * are built from SHA-256 digests of the challenge and application parameters, and responses are
 * split by position into public key, key handle, attestation certificate, counter and signature.
 * The two Verify methods rebuild the signed bytes and check them with ECDSA. On the JSON side
 * every Load has a matching Save; the public methods delegate to internal helpers and report
 * whether a message follows JSAPI v1.0 or v1.1. The class holds only constants and static methods,
 * and the top-level methods free the JSON, hash and crypto objects they create in finally blocks.
 */
using SBPublicKeyCrypto;
using SBUtils;
using SBConstants;

namespace SBU2FCommon
{
	public class __Global
	{
		/// <summary>
		/// Each error code below is this facility base plus a group flag plus a 1-based index, so
		/// groups stay apart in the hex digits. For example, SB_U2F_ERROR_INDEX_OUT_OF_BOUNDS is
		/// 0x22000 + 0x800 + 1 = 0x22801.
		/// </summary>
		public const int ERROR_FACILITY_U2F = 0x00022000;

		/// <summary>
		/// General parsing and format errors run from 0x22801 to 0x2280C.
		/// </summary>
		public const int ERROR_U2F_ERROR_FLAG = 0x00000800;
		/// <summary>
		/// Server-side verification errors run from 0x22901 to 0x2290F.
		/// </summary>
		public const int ERROR_U2F_SERVER_ERROR_FLAG = 0x00000900;
		/// <summary>
		/// Sub-range inside the server group for client errors reported through the JavaScript API.
		/// U2FJSAPIErrorToServerError adds a JSAPI code of 1 to 5 to it, giving 0x22931 to 0x22935.
		/// </summary>
		public const int ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG = 0x00000930;
		/// <summary>
		/// Client-side device errors run from 0x22A01 to 0x22A08.
		/// </summary>
		public const int ERROR_U2F_CLIENT_ERROR_FLAG = 0x00000A00;

		public const int SB_U2F_ERROR_INDEX_OUT_OF_BOUNDS = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 1;
		public const int SB_U2F_ERROR_INVALID_REGISTRATION_RESPONSE_DATA = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 2;
		public const int SB_U2F_ERROR_REGISTRATION_RESPONSE_DATA_TOO_SMALL = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 3;
		public const int SB_U2F_ERROR_AUTH_RESPONSE_DATA_TOO_SMALL = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 4;
		public const int SB_U2F_ERROR_ATTESTATION_CERTIFICATE_PARSE_FAILED = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 5;
		public const int SB_U2F_ERROR_INVALID_ATTESTATION_CERTIFICATE_TYPE = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 6;
		public const int SB_U2F_ERROR_INVALID_USER_PUBLIC_KEY = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 7;
		public const int SB_U2F_ERROR_NO_RESPONSE_DATA = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 8;
		public const int SB_U2F_ERROR_INVALID_U2F_REGISTER_REQUEST_TYPE = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 9;
		public const int SB_U2F_ERROR_INVALID_U2F_REGISTER_RESPONSE_TYPE = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 10;
		public const int SB_U2F_ERROR_INVALID_U2F_AUTH_REQUEST_TYPE = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 11;
		public const int SB_U2F_ERROR_INVALID_U2F_AUTH_RESPONSE_TYPE = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 12;
		public const int SB_U2F_ERROR_INVALID_USER_CLASS = ERROR_FACILITY_U2F + ERROR_U2F_ERROR_FLAG + 12;

		/// <summary>
		/// Zero means success here, the same value as SB_U2F_JSAPI_ERROR_OK, which
		/// U2FJSAPIErrorToServerError passes through unchanged.
		/// </summary>
		public const int SB_U2F_SERVER_ERROR_OK = 0;
		public const int SB_U2F_SERVER_ERROR_NO_USERINFO = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 1;
		public const int SB_U2F_SERVER_ERROR_WRONG_CLIENT_DATATYPE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 2;
		public const int SB_U2F_SERVER_ERROR_UNKNOWN_CHALLENGE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 3;
		public const int SB_U2F_SERVER_ERROR_WRONG_APPID = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 4;
		public const int SB_U2F_SERVER_ERROR_INVALID_SIGNATURE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 5;
		public const int SB_U2F_SERVER_ERROR_ATTESTATION_CERT_NOT_VALID = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 6;
		public const int SB_U2F_SERVER_ERROR_ATTESTATION_CERT_NOT_ACCEPTED = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 7;
		public const int SB_U2F_SERVER_ERROR_KEY_ALREADY_REGISTERED = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 8;
		public const int SB_U2F_SERVER_ERROR_UNKNOWN_KEY = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 9;
		public const int SB_U2F_SERVER_ERROR_AUTH_REPLAY_DETECTED = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 10;
		public const int SB_U2F_SERVER_ERROR_BAD_RESPONSE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 11;
		public const int SB_U2F_SERVER_ERROR_BAD_CLIENT_DATA = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 12;
		public const int SB_U2F_SERVER_ERROR_BAD_SIGNATURE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 13;
		public const int SB_U2F_SERVER_ERROR_BAD_REGISTRATION_DATA = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 14;
		public const int SB_U2F_SERVER_ERROR_BAD_SIGNATURE_DATA = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_FLAG + 15;

		/// <summary>
		/// These are the raw values carried in the errorCode field of JSON responses: small
		/// integers rather than facility-based codes. U2FJSAPIErrorToServerError translates them.
		/// </summary>
		public const int SB_U2F_JSAPI_ERROR_OK = 0;
		public const int SB_U2F_JSAPI_ERROR_OTHER_ERROR = 1;
		public const int SB_U2F_JSAPI_ERROR_BAD_REQUEST = 2;
		public const int SB_U2F_JSAPI_ERROR_CONFIGURATION_UNSUPPORTED = 3;
		public const int SB_U2F_JSAPI_ERROR_DEVICE_INELIGIBLE = 4;
		public const int SB_U2F_JSAPI_ERROR_TIMEOUT = 5;

		/// <summary>
		/// Each is the JSAPI code of the same name added to the client-JSAPI sub-range, so
		/// CLIENT_TIMEOUT is 0x22930 + 5 = 0x22935.
		/// </summary>
		public const int SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG + 1;
		public const int SB_U2F_SERVER_ERROR_CLIENT_BAD_REQUEST = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG + 2;
		public const int SB_U2F_SERVER_ERROR_CLIENT_CONFIGURATION_UNSUPPORTED = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG + 3;
		public const int SB_U2F_SERVER_ERROR_CLIENT_DEVICE_INELIGIBLE = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG + 4;
		public const int SB_U2F_SERVER_ERROR_CLIENT_TIMEOUT = ERROR_FACILITY_U2F + ERROR_U2F_SERVER_ERROR_CLIENT_JSAPI_ERROR_FLAG + 5;

		public const int SB_U2F_CLIENT_ERROR_DEVICE_NOT_OPEN = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 1;
		public const int SB_U2F_CLIENT_ERROR_WINK_NOT_SUPPORTED = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 2;
		public const int SB_U2F_CLIENT_ERROR_INVALID_DEVICE_LOCK_TIME = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 3;
		public const int SB_U2F_CLIENT_ERROR_DEVICE_REPORTED_ERROR = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 4;
		public const int SB_U2F_CLIENT_ERROR_NO_REGISTERED_DEVICE_FOUND = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 5;
		public const int SB_U2F_CLIENT_ERROR_NO_U2F_DEVICES = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 6;
		public const int SB_U2F_CLIENT_ERROR_U2F_DEVICE_NOT_CHOSEN = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 7;
		public const int SB_U2F_CLIENT_ERROR_UNSUPPORTED_PROTOCOL_VERSION = ERROR_FACILITY_U2F + ERROR_U2F_CLIENT_ERROR_FLAG + 8;

		public const int MAX_U2F_DEVICE_LOCK_TIME = 30000;

		/// <summary>
		/// Command bytes written into byte 1 of a request frame by U2FFormatRequestMessageFrame.
		/// U2F_CMD_VENDOR_LAST (0xff) also serves as the byte mask when that method writes the
		/// frame length.
		/// </summary>
		public const int U2F_CMD_REGISTER = 0x01;
		public const int U2F_CMD_AUTHENTICATE = 0x02;
		public const int U2F_CMD_VERSION = 0x03;
		public const int U2F_CMD_CHECK_REGISTER = 0x04;
		public const int U2F_CMD_AUTHENTICATE_BATCH = 0x05;
		public const int U2F_CMD_VENDOR_FIRST = 0xc0;
		public const int U2F_CMD_VENDOR_LAST = 0xff;

		/// <summary>
		/// Required first byte of a registration response; U2FParseRegistrationResponseMessage
		/// rejects any other value.
		/// </summary>
		public const int U2F_REGISTER_ID = 0x05;

		public const int U2F_REGISTER_HASH_ID = 0x00;

		public const int U2F_AUTH_ENFORCE = 0x03;
		public const int U2F_AUTH_CHECK_ONLY = 0x07;

		/// <summary>
		/// Bit flag within the user-presence byte. U2FParseAuthResponseMessage returns that byte
		/// whole, without masking it against this flag.
		/// </summary>
		public const int U2F_AUTH_FLAG_TUP = 0x01;

		/// <summary>
		/// Two-byte status words that end each response frame, read by
		/// U2FGetStatusCodeFromResponseMessageFrame. U2FStatusCodeToMessage has a fixed text for
		/// each of these except U2F_SW_NO_ERROR.
		/// </summary>
		public const int U2F_SW_NO_ERROR = 0x9000;
		public const int U2F_SW_WRONG_DATA = 0x6a80;
		public const int U2F_SW_CONDITIONS_NOT_SATISFIED = 0x6985;
		public const int U2F_SW_COMMAND_NOT_ALLOWED = 0x6986;
		public const int U2F_SW_INS_NOT_SUPPORTED = 0x6d00;

		/// <summary>
		/// String values for the typ field of the client data built by U2FJSONFormatClientData, and
		/// for the version field.
		/// </summary>
		public const string U2F_REGISTER_TYPE = "navigator.id.finishEnrollment";
		public const string U2F_AUTHENTICATE_TYPE = "navigator.id.getAssertion";
		public const string U2F_VERSION = "U2F_V2";

		/// <summary>
		/// Bit flags added together into a key's Transports value. U2FJSONLoadRegisteredKey maps
		/// the strings bt, ble, nfc and usb to them and U2FJSONSaveRegisteredKey maps them back, so
		/// ble plus usb is stored as 2 + 8 = 10.
		/// </summary>
		public const short uftBT = 0x01;
		public const short uftBLE = 0x02;
		public const short uftNFC = 0x04;
		public const short uftUSB = 0x08;

		/// <summary>
		/// Returned by the JSON Load methods and taken by the Save methods to choose a layout: v1.0
		/// uses a per-entry appID and signRequests, while v1.1 uses a top-level appID and
		/// registeredKeys.
		/// </summary>
		public const short U2F_JSAPI_v1_0 = 1;
		public const short U2F_JSAPI_v1_1 = 2;

		/// <summary>
		/// Format strings with a {0} placeholder for the offending value. The S-prefixed strings
		/// that follow are fixed texts paired with the error codes above.
		/// </summary>
		public const string SFU2FIndexOutOfBounds = "Index out of bounds ({0}).";
		public const string SFU2FUnsupportedProtocolVersion = "Unsupported U2F protocol version: {0}";
		public const string SU2FDeviceNotOpened = "Device not opened";
		public const string SU2FClientWinkNotSupported = "Wink command not supported by the device";
		public const string SU2FInvalidLockTime = "Invalid lock time";
		public const string SU2FKeyOwnerDeviceNotFound = "No devices, registered on the server, have been found";
		public const string SU2FNoU2FDevices = "No U2F devices detected";
		public const string SU2FDeviceNotChosen = "U2F device not specified";
		public const string SU2FInvalidRegistrationResponseData = "Invalid registration response data";
		public const string SU2FRegistrationResponseDataTooSmall = "Registration response data is too small";
		public const string SU2FAuthResponseDataTooSmall = "Authentication response data is too small";
		public const string SU2FAttestationCertificateParseFailed = "Failed to parse attestation certificate in registration response";
		public const string SU2FInvalidAttestationCertificateType = "Invalid attestation certificate type";
		public const string SU2FInvalidUserPublicKey = "Invalid user public key";
		public const string SU2FMissingResponseData = "Response data is missing";
		public const string SU2FInvalidU2FRegisterRequestMessageType = "Invalid U2F register request message type";
		public const string SU2FInvalidU2FRegisterResponseMessageType = "Invalid U2F register response message type";
		public const string SU2FInvalidU2FSignRequestMessageType = "Invalid U2F sign request message type";
		public const string SU2FInvalidU2FSignResponseMessageType = "Invalid U2F sign response message type";
		/// <summary>
		/// Texts for the device status words, chosen by U2FStatusCodeToMessage. SU2FStatusCode is a
		/// prefix, and the numeric code is appended to it for any other status.
		/// </summary>
		public const string SU2FStatusWrongData = "The request was rejected due to an invalid key handle";
		public const string SU2FStatusConditionsNotSatisfied = "The request was rejected due to test-of-user-presence being required";
		public const string SU2FStatusCommandNotAllowed = "Command not allowed";
		public const string SU2FStatusINSNotSupported = "INS value not supported";
		public const string SU2FStatusCode = "U2F error, status code: ";

		/// <summary>
		/// Coordinate length: ImportPublicKey reads X and Y as two 32-byte halves of the point.
		/// </summary>
		internal const int U2F_EC_KEY_SIZE = 32;
		/// <summary>
		/// An uncompressed point is one format byte, U2F_POINT_UNCOMPRESSED, followed by X and Y: 1
		/// + 2 × 32 = 65 bytes. The same value is the offset of the key handle in an authentication
		/// request, because 32 + 32 + 1 = 65 bytes come before it.
		/// </summary>
		internal const int U2F_EC_POINT_SIZE = 65;
		internal const int U2F_MAX_KH_SIZE = 128;
		internal const int U2F_MAX_ATT_CERT_SIZE = 2048;
		internal const int U2F_MAX_EC_SIG_SIZE = 72;
		/// <summary>
		/// Size of the big-endian counter that follows the presence byte in authentication data and
		/// in the bytes rehashed for verification.
		/// </summary>
		internal const int U2F_CTR_SIZE = 4;
		internal const int U2F_APPID_SIZE = 32;
		internal const int U2F_CHAL_SIZE = 32;
		internal const int U2F_POINT_UNCOMPRESSED = 0x04;

		//functions
		public static byte[] U2FFormatRequestMessageFrame(byte Cmd, byte P1, byte P2, byte[] RequestData, int StartIndex, int Count)
		{
			// Builds a request frame: a reserved zero byte, the command byte, P1, P2, a three-byte
			// big-endian data length, then Count bytes of RequestData taken from StartIndex. With
			// Count = 64 the frame is 71 bytes, and bytes 4 to 6 are 00 00 40.
			byte[] Result = default(byte[]);

			// Seven header bytes precede the payload, so the buffer is Count + 7 long and the
			// payload lands at offset 7.
			SBUtils.__Global.SetLength(ref Result, Count + 7);
			Result[0] = 0x00; //proprietary use, reserved

			Result[1] = Cmd;
			Result[2] = P1;
			Result[3] = P2;

			// The length is written most significant byte first, each byte masked with 0xff; Count
			// = 300 gives 0x00, 0x01, 0x2C. Only the low 24 bits of Count are kept.
			Result[4] = (byte) ((Count >> 16) & U2F_CMD_VENDOR_LAST);
			Result[5] = (byte) ((Count >> 8) & U2F_CMD_VENDOR_LAST);
			Result[6] = (byte) (Count & U2F_CMD_VENDOR_LAST);

			// Copies exactly Count bytes, so RequestData must hold at least StartIndex + Count
			// bytes.
			SBUtils.__Global.SBMove(RequestData, StartIndex, Result, 7, Count);
			return Result;
		}

		public static ushort U2FGetStatusCodeFromResponseMessageFrame(byte[] ResponseData, int StartIndex, int Count)
		{
			ushort Result;

			// The status word is the last two bytes of the frame, read big-endian, so a frame
			// ending 90 00 yields 0x9000, U2F_SW_NO_ERROR. A frame shorter than two bytes cannot
			// carry one; it is reported as U2F_SW_WRONG_DATA instead of throwing.
			if (Count < 2)
				Result = (ushort) U2F_SW_WRONG_DATA;
			else
				Result = (ushort)SBUtils.__Global.GetWordBEFromByteArray(ResponseData, StartIndex + Count - 2);

			return Result;
		}

		public static string U2FStatusCodeToMessage(ushort StatusCode)
		{
			string Result;

			// Only the four failure words have fixed texts. Any other value, U2F_SW_NO_ERROR
			// included, falls to the default and becomes the SU2FStatusCode prefix followed by the
			// number as IntToStr renders it.
			switch (StatusCode)
			{
				case U2F_SW_WRONG_DATA: 
					Result = SU2FStatusWrongData;
					break;
				case U2F_SW_CONDITIONS_NOT_SATISFIED: 
					Result = SU2FStatusConditionsNotSatisfied;
					break;
				case U2F_SW_COMMAND_NOT_ALLOWED: 
					Result = SU2FStatusCommandNotAllowed;
					break;
				case U2F_SW_INS_NOT_SUPPORTED: 
					Result = SU2FStatusINSNotSupported;
					break;
				default: 
					Result = SU2FStatusCode + SBStrUtils.__Global.IntToStr(StatusCode);
					break;
			}

			return Result;
		}

		public static byte[] U2FFormatRegistrationRequestMessage(byte[] ChallengeParameter, byte[] ApplicationParameter)
		{
			SBHashFunction.TElHashFunction  Hash;
			byte[] Tmp = default(byte[]);

			// Produces the 64-byte registration request: bytes 0 to 31 are the SHA-256 of the
			// challenge parameter and bytes 32 to 63 the SHA-256 of the application parameter. The
			// inputs may be any length; only their digests are sent.
			byte[] Result = default(byte[]);
			SBUtils.__Global.SetLength(ref Result, 0x40);

			Hash = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
	
			try
			{
				Hash.Update(ChallengeParameter);
				Tmp = Hash.Finish();
				SBUtils.__Global.SBMove(Tmp, 0, Result, 0, 32);
				// Reset lets the same hash object start a fresh digest. Without it, the
				// application digest would also cover the challenge bytes.
				Hash.Reset();
				Hash.Update(ApplicationParameter);
				Tmp = Hash.Finish();
				SBUtils.__Global.SBMove(Tmp, 0, Result, 32, 32);
			}
			finally
			{
				{
					// The hash object and the temporary digest buffer are released even when
					// hashing throws.
					object __ObjTemp1 = Hash;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp1);
					Hash = (SBHashFunction.TElHashFunction) __ObjTemp1;
				}
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}
		
			return Result;
		}

		/// <summary>
		/// Splits a registration response by position. Byte 0 must be U2F_REGISTER_ID, bytes 1 to
		/// 65 are the user public key, byte 66 is the key handle length L, and the next L bytes are
		/// the key handle. One DER element follows as the attestation certificate, and every
		/// remaining byte up to Count is the signature. Only the first Count bytes of Msg are read,
		/// and all four outputs are resized and overwritten.
		/// </summary>
		public static void U2FParseRegistrationResponseMessage(byte[] Msg, int Count, ref byte[] UserPublicKey, ref byte[] KeyHandle, ref byte[] AttestationCertificate, ref byte[] Signature)
		{
			if (Msg[0] != U2F_REGISTER_ID)
				throw(new EElU2FError(SB_U2F_ERROR_INVALID_REGISTRATION_RESPONSE_DATA, SU2FInvalidRegistrationResponseData));

			// Responses shorter than 100 bytes are rejected outright; longer ones are checked
			// field by field below.
			if (Count < 100)
				throw(new EElU2FError(SB_U2F_ERROR_REGISTRATION_RESPONSE_DATA_TOO_SMALL, SU2FRegistrationResponseDataTooSmall));

			//User public key

			SBUtils.__Global.SetLength(ref UserPublicKey, U2F_EC_POINT_SIZE);
			// The 65 key bytes are copied as they are, with no check of the format byte here.
			// U2FVerifyAuthenticationSignature later requires that byte to be
			// U2F_POINT_UNCOMPRESSED.
			SBUtils.__Global.SBMove(Msg, 1, UserPublicKey, 0, U2F_EC_POINT_SIZE);

			//Key handle

			if (1 + U2F_EC_POINT_SIZE + 1 + Msg[1 + U2F_EC_POINT_SIZE] > Count)
				throw(new EElU2FError(SB_U2F_ERROR_INVALID_REGISTRATION_RESPONSE_DATA, SU2FInvalidRegistrationResponseData));

			// The key handle length comes from the single byte at offset 66, so it is 0 to 255.
			// The check just above makes sure those L bytes end within Count: for L = 64, 1 + 65 +
			// 1 + 64 = 131 must not exceed Count.
			SBUtils.__Global.SetLength(ref KeyHandle, Msg[1 + U2F_EC_POINT_SIZE]);
			SBUtils.__Global.SBMove(Msg, 1 + U2F_EC_POINT_SIZE + 1, KeyHandle, 0, (KeyHandle != null) ? ((System.Array)KeyHandle).Length : 0);

			//Attestation certificate

			int Pos = 1 + U2F_EC_POINT_SIZE + 1 + ((KeyHandle != null) ? ((System.Array)KeyHandle).Length : 0);
			// Pos now points at the certificate; with L = 64 it is 131. The ASN.1 tree serves only
			// to measure the certificate. LoadFromBufferSingle's result is taken as its byte
			// length, and -1 becomes SB_U2F_ERROR_ATTESTATION_CERTIFICATE_PARSE_FAILED.
			SBASN1Tree.TElASN1ConstrainedTag att = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				{
					int __tmpBuffLen1 = att.LoadFromBufferSingle(Msg, Pos, Count - Pos);
					if (__tmpBuffLen1 == -1)
						throw new EElU2FError(SB_U2F_ERROR_ATTESTATION_CERTIFICATE_PARSE_FAILED, SU2FAttestationCertificateParseFailed);
					SBUtils.__Global.SetLength(ref AttestationCertificate, __tmpBuffLen1);
				}

				// The certificate bytes are copied raw and the parsed tree is discarded. Pos then
				// advances past the certificate to the start of the signature.
				SBUtils.__Global.SBMove(Msg, Pos, AttestationCertificate, 0, (AttestationCertificate != null) ? ((System.Array)AttestationCertificate).Length : 0);
				Pos += (AttestationCertificate != null) ? ((System.Array)AttestationCertificate).Length : 0;
			}
			finally
			{
				{
					object __ObjTemp2 = att;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp2);
					att = (SBASN1Tree.TElASN1ConstrainedTag) __ObjTemp2;
				}
			}

			// Everything from Pos to Count is the signature: with Count = 900 and Pos = 830 it is
			// 70 bytes. A certificate that ends exactly at Count leaves it empty.
			SBUtils.__Global.SetLength(ref Signature, Count - Pos);
			SBUtils.__Global.SBMove(Msg, Pos, Signature, 0, (Signature != null) ? ((System.Array)Signature).Length : 0);
		}

		/// <summary>
		/// Builds the authentication request body. Bytes 0 to 31 are the SHA-256 of the challenge
		/// parameter, bytes 32 to 63 the SHA-256 of the application parameter, byte 64 the key
		/// handle length, and the key handle starts at byte 65. A 64-byte key handle gives a
		/// 129-byte message; a null key handle gives 65 bytes with a zero length byte.
		/// </summary>
		public static byte[] U2FFormatAuthRequestMessage(byte[] ChallengeParameter, byte[] ApplicationParameter, byte[] KeyHandle)
		{
			byte[] Result = default(byte[]);

			SBUtils.__Global.SetLength(ref Result, U2F_EC_POINT_SIZE + ((KeyHandle != null) ? ((System.Array)KeyHandle).Length : 0));

			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] Tmp = default(byte[]);
			try
			{
				Hash.Update(ChallengeParameter);
				Tmp = Hash.Finish();
				SBUtils.__Global.SBMove(Tmp, 0, Result, 0, 32);
				// Reset separates the two digests exactly as in
				// U2FFormatRegistrationRequestMessage, so for the same parameters both request
				// kinds share their first 64 bytes.
				Hash.Reset();
				Hash.Update(ApplicationParameter);
				Tmp = Hash.Finish();
				SBUtils.__Global.SBMove(Tmp, 0, Result, 32, 32);
			}
			finally
			{
				{
					object __ObjTemp3 = Hash;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp3);
					Hash = (SBHashFunction.TElHashFunction) __ObjTemp3;
				}
				SBUtils.__Global.ReleaseArray(ref Tmp);
			}

			// The key handle length, cast to a byte, goes at offset 64, directly after the two
			// digests; the handle itself follows from offset 65.
			Result[64] = (byte) ((KeyHandle != null) ? ((System.Array)KeyHandle).Length : 0);
			SBUtils.__Global.SBMove(KeyHandle, 0, Result, U2F_EC_POINT_SIZE, (KeyHandle != null) ? ((System.Array)KeyHandle).Length : 0);

			return Result;
		}

		/// <summary>
		/// Splits an authentication response. Byte 0 is the user-presence byte, bytes 1 to 4 are
		/// the counter read big-endian, and bytes 5 to Count-1 are the signature. Count below 10 is
		/// rejected, and Count = 75 yields a 70-byte signature. U2FVerifyAuthenticationSignature
		/// rehashes the presence byte and counter in the same form.
		/// </summary>
		public static void U2FParseAuthResponseMessage(byte[] Msg, int Count, ref byte UserPresence, ref uint Counter, ref byte[] Signature)
		{
			if (Count < 10)
				throw(new EElU2FError(SB_U2F_ERROR_AUTH_RESPONSE_DATA_TOO_SMALL, SU2FAuthResponseDataTooSmall));
			UserPresence = Msg[0];
			Counter = SBUtils.__Global.GetDWordBEFromByteArray(Msg, 1);
			SBUtils.__Global.SetLength(ref Signature, Count - 5);
			SBUtils.__Global.SBMove(Msg, 5, Signature, 0, (Signature != null) ? ((System.Array)Signature).Length : 0);
		}

		/// <summary>
		/// Serialises client data as a JSON object with typ, challenge, cid_pubkey and origin, with
		/// cid_pubkey as a plain string.
		/// </summary>
		public static string U2FJSONFormatClientData(string DataType, string Challenge, string Origin, string CIDPubkey)
		{
			string Result;

			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("typ", DataType);
				o.SetStringValue("challenge", Challenge);
				o.SetStringValue("cid_pubkey", CIDPubkey);
				o.SetStringValue("origin", Origin);
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp4 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp4);
					o = (SBJSON.TElJsonObject) __ObjTemp4;
				}
			}
			return Result;
		}

		/// <summary>
		/// Same as the string overload, except that cid_pubkey becomes a nested object. That object
		/// holds kty, crv, x and y, each the base64url encoding of the matching byte array of the
		/// key.
		/// </summary>
		public static string U2FJSONFormatClientData(string DataType, string Challenge, string Origin, TElU2FJwkKey CIDPubkey)
		{
			string Result;
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();

			try
			{
				o.SetStringValue("typ", DataType);
				o.SetStringValue("challenge", Challenge);

				SBJSON.TElJsonObject Key = new SBJSON.TElJsonObject();
				o.SetObject("cid_pubkey", Key);
				Key.SetStringValue("kty", U2FBase64UrlEncodeBytes(CIDPubkey.KTY));
				Key.SetStringValue("crv", U2FBase64UrlEncodeBytes(CIDPubkey.CRV));
				Key.SetStringValue("x", U2FBase64UrlEncodeBytes(CIDPubkey.X));
				Key.SetStringValue("y", U2FBase64UrlEncodeBytes(CIDPubkey.Y));

				o.SetStringValue("origin", Origin);

				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp5 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp5);
					o = (SBJSON.TElJsonObject) __ObjTemp5;
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads back the fields written by U2FJSONFormatClientData. typ, challenge and origin are
		/// read with no default, unlike cid_pubkey, which falls back to an empty string when
		/// absent.
		/// </summary>
		public static void U2FJSONParseClientData(string ClientData, ref string DataType, ref string Challenge, ref string Origin, ref string CIDPubkey)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			try
			{
				o.Text = ClientData;
				DataType = o.GetStringValue("typ");
				Challenge = o.GetStringValue("challenge");
				Origin = o.GetStringValue("origin");
				CIDPubkey = o.GetStringValue("cid_pubkey", "");
			}
			finally
			{
				{
					object __ObjTemp6 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp6);
					o = (SBJSON.TElJsonObject) __ObjTemp6;
				}
			}
		}

		/// <summary>
		/// Builds a JSON object with challenge, appID and version;
		/// U2FJSONParseRegistrationChallenge reads the same three keys back.
		/// </summary>
		public static string U2FJSONFormatRegistrationChallenge(string Challenge, string AppID, string Version)
		{
			string Result = "";
			SBJSON.TElJsonObject o;
			o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("challenge", Challenge);
				o.SetStringValue("appID", AppID);
				o.SetStringValue("version", Version);
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp7 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp7);
					o = (SBJSON.TElJsonObject) __ObjTemp7;
				}
			}
			return Result;
		}

		/// <summary>
		/// Inverse of U2FJSONFormatRegistrationChallenge; the three fields are read without
		/// defaults.
		/// </summary>
		public static void U2FJSONParseRegistrationChallenge(string RegChallenge, ref string Challenge, ref string AppID, ref string Version)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			try
			{
				o.Text = RegChallenge;
				Challenge = o.GetStringValue("challenge");
				AppID = o.GetStringValue("appID");
				Version = o.GetStringValue("version");
			}
			finally
			{
				{
					object __ObjTemp8 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp8);
					o = (SBJSON.TElJsonObject) __ObjTemp8;
				}
			}
		}

		/// <summary>
		/// Writes the same three keys as U2FJSONFormatRegistrationChallenge, so the two forms can't
		/// be told apart from the JSON alone.
		/// </summary>
		public static string U2FJSONFormatAuthenticationChallenge(string Challenge, string AppID, string Version)
		{
			string Result = "";
			SBJSON.TElJsonObject o;
			o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("challenge", Challenge);
				o.SetStringValue("appID", AppID);
				o.SetStringValue("version", Version);
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp9 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp9);
					o = (SBJSON.TElJsonObject) __ObjTemp9;
				}
			}
			return Result;
		}

		/// <summary>
		/// Inverse of U2FJSONFormatAuthenticationChallenge; the fields are read without defaults.
		/// </summary>
		public static void U2FJSONParseAuthenticationChallenge(string AuthChallenge, ref string Challenge, ref string AppID, ref string Version)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			try
			{
				o.Text = AuthChallenge;
				Challenge = o.GetStringValue("challenge");
				AppID = o.GetStringValue("appID");
				Version = o.GetStringValue("version");
			}
			finally
			{
				{
					object __ObjTemp10 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp10);
					o = (SBJSON.TElJsonObject) __ObjTemp10;
				}
			}
		}

		/// <summary>
		/// Reads a u2f_register_request message. AppId, TimeoutSeconds, RequestID and
		/// RegisterRequests are reset first; UserKeys and AppIDs are not cleared, so keys found in
		/// the message are appended to what they already hold. The version is settled in steps: a
		/// non-empty top-level appID gives v1.1 and none gives v1.0. A signRequests array then
		/// forces v1.0, or failing that a registeredKeys array forces v1.1.
		/// </summary>
		public static short U2FJSONLoadU2FRegisterRequest(string U2FRegisterRequest, ref string AppId, TElU2FJSRegisterRequests RegisterRequests, TElU2FUserKeys UserKeys, SBStringList.TElStringList AppIDs, ref int TimeoutSeconds, ref int RequestID)
		{
			SBJSON.TElJsonObject o;
			SBStringList.TElStringList AppIDInfo;
		
			short Result = U2F_JSAPI_v1_1;
			AppId = SBStrUtils.__Global.EmptyString;
			TimeoutSeconds = 0;
			RequestID = 0;
			RegisterRequests.Clear();

			o = new SBJSON.TElJsonObject();
			AppIDInfo = new SBStringList.TElStringList();
			try
			{
				o.Text = U2FRegisterRequest;
				// A missing type reads as an empty string and fails this check the same way as a
				// wrong type.
				if (o.GetStringValue("type", "") != "u2f_register_request")
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_REGISTER_REQUEST_TYPE, SU2FInvalidU2FRegisterRequestMessageType));
				AppId = o.GetStringValue("appID", "");
				if ((AppId != null ? AppId.Length : 0) > 0)
					Result = U2F_JSAPI_v1_1;
				else
					Result = U2F_JSAPI_v1_0;

				//timeout value
				TimeoutSeconds = (int) o.GetIntegerValue("timeoutSeconds", 0);
				//request id
				RequestID = (int) o.GetIntegerValue("requestId", 0);

				// An absent registerRequests array is passed on as null, and the helper then adds
				// nothing.
				U2FJSONLoadRegisterRequests(o.GetArrayIfExists("registerRequests"), RegisterRequests);
				//try to find SignRequests
				if (o.GetArrayIfExists("signRequests") != null)
				{
					// signRequests is checked first, so a message carrying both arrays is read as
					// v1.0 and its registeredKeys are ignored. The challenge of each sign request
					// goes into the local AppIDInfo list, which is freed below. Only key versions,
					// key handles and app IDs reach the caller.
					Result = U2F_JSAPI_v1_0;
					U2FJSONLoadSignRequests(o.GetArrayIfExists("signRequests"), AppIDInfo, AppIDs, UserKeys);					
				}
				else
					if (o.GetArrayIfExists("registeredKeys") != null)
					{
						// In v1.1 each registered key may carry its own appID. An entry without
						// one still adds an empty string to AppIDs, so one AppIDs entry is added
						// per key.
						Result = U2F_JSAPI_v1_1;
						U2FJSONLoadRegisteredKeys(o.GetArrayIfExists("registeredKeys"), AppIDs, UserKeys);						
					}
			}
			finally
			{
				{
					object __ObjTemp11 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp11);
					o = (SBJSON.TElJsonObject) __ObjTemp11;
				}
				{
					object __ObjTemp12 = AppIDInfo;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp12);
					AppIDInfo = (SBStringList.TElStringList) __ObjTemp12;
				}
			}

			return Result;
		}

		/// <summary>
		/// Writes a u2f_register_request in the layout of JSAPIVersion. For v1.0, each register
		/// request carries its own ApplicationID, and each sign request carries AppID with an empty
		/// challenge. For any other version, AppID is written once at the top level, and the keys
		/// go under registeredKeys with an empty app ID, so they carry no appID field.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterRequest(string AppID, TElU2FJSRegisterRequests RegisterRequests, TElU2FUserKeys UserKeys, int TimeoutSeconds, int RequestID, short JSAPIVersion)
		{
			string Result = "";
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("type", "u2f_register_request");
				if (JSAPIVersion != U2F_JSAPI_v1_0)
					o.SetStringValue("appID", AppID);
				o.SetArray("registerRequests", U2FJSONSaveRegisterRequests(RegisterRequests, JSAPIVersion));
				if (JSAPIVersion == U2F_JSAPI_v1_0)
					o.SetArray("signRequests", U2FJSONSaveSignRequests("", AppID, UserKeys));
				else	
					o.SetArray("registeredKeys", U2FJSONSaveRegisteredKeys("", UserKeys));
				// timeoutSeconds is written only when positive and requestId only when non-zero.
				// These match the zero defaults the loaders use when the fields are absent.
				if (TimeoutSeconds > 0)
					o.SetIntegerValue("timeoutSeconds", TimeoutSeconds);
				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);

				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp13 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp13);
					o = (SBJSON.TElJsonObject) __ObjTemp13;
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads a u2f_register_response. All outputs are reset first, so a failed type or
		/// responseData check leaves them empty. If responseData has an errorCode key, only
		/// ErrorCode and ErrorMessage are filled and v1.1 is reported. Otherwise the registration
		/// fields are decoded, and the result is v1.0 when responseData has no version string.
		/// </summary>
		public static short U2FJSONLoadU2FRegisterResponse(string U2FRegisterResponse, ref string Version, ref string ClientData, ref byte[] RegistrationData, ref int ErrorCode, ref string ErrorMessage, ref int RequestID)
		{
			SBJSON.TElJsonObject o, ResponsePart;
			short Result = U2F_JSAPI_v1_1;
			Version = SBStrUtils.__Global.EmptyString;
			ClientData = SBStrUtils.__Global.EmptyString;
			RegistrationData = SBUtils.__Global.EmptyArray();
			ErrorCode = 0;
			ErrorMessage = SBStrUtils.__Global.EmptyString;
			RequestID = 0;

			o = new SBJSON.TElJsonObject();

			try
			{
				o.Text = U2FRegisterResponse;
				if (o.GetStringValue("type", "") != "u2f_register_response")
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_REGISTER_RESPONSE_TYPE, SU2FInvalidU2FRegisterResponseMessageType));
				ResponsePart = o.GetObjectIfExists("responseData");
				if (ResponsePart == null)
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_NO_RESPONSE_DATA, SU2FMissingResponseData));

				// The presence of errorCode, not its value, selects the branch: an errorCode of 0
				// still takes the error path.
				if (ResponsePart.GetValueIfExists("errorCode") != null)
					Result = U2FJSONLoadError(ResponsePart, ref ErrorCode, ref ErrorMessage);
				else
					Result = U2FJSONLoadRegisterResponse(ResponsePart, ref Version, ref ClientData, ref RegistrationData);

				//request id
				RequestID = (int) o.GetIntegerValue("requestId", 0);
			}
			finally
			{
				{
					object __ObjTemp14 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp14);
					o = (SBJSON.TElJsonObject) __ObjTemp14;
				}
			}
			return Result;
		}

		/// <summary>
		/// Writes a successful u2f_register_response. Inside responseData, the registration data
		/// and the UTF-8 bytes of ClientData are base64url-encoded, and the version is left out for
		/// v1.0.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterResponse(string Version, string ClientData, byte[] RegistrationData, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			string Result = "";
			try
			{
				o.SetStringValue("type", "u2f_register_response");

				o.SetObject("responseData", U2FJSONSaveRegisterResponse(Version, ClientData, RegistrationData, JSAPIVersion));

				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);
				
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp15 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp15);
					o = (SBJSON.TElJsonObject) __ObjTemp15;
				}
			}
			return Result;
		}

		/// <summary>
		/// Error counterpart of U2FJSONSaveU2FRegisterResponse. responseData holds errorCode, plus
		/// errorMessage only when ErrorMessage is non-empty; U2FJSONLoadU2FRegisterResponse
		/// recognises this form by the errorCode key.
		/// </summary>
		public static string U2FJSONSaveU2FRegisterResponseError(int ErrorCode, string ErrorMessage, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			string Result = "";
			try
			{
				o.SetStringValue("type", "u2f_register_response");

				o.SetObject("responseData", U2FJSONSaveError(ErrorCode, ErrorMessage, JSAPIVersion));

				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);

				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp16 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp16);
					o = (SBJSON.TElJsonObject) __ObjTemp16;
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads a u2f_sign_request. The version starts as v1.1 when a top-level appID or challenge
		/// is non-empty, else v1.0. It is then overridden by the array found: signRequests forces
		/// v1.0 and wins over registeredKeys, which forces v1.1. Only AppId, Challenge,
		/// TimeoutSeconds and RequestID are reset; UserKeys, Challenges and AppIDs are appended to.
		/// With registeredKeys, Challenges gets nothing, and the single challenge is the top-level
		/// one.
		/// </summary>
		public static short U2FJSONLoadU2FSignRequest(string U2FSignRequest, ref string Challenge, ref string AppId, TElU2FUserKeys UserKeys, SBStringList.TElStringList Challenges, SBStringList.TElStringList AppIDs, ref int TimeoutSeconds, ref int RequestID)
		{
			SBJSON.TElJsonObject o;
			short Result = U2F_JSAPI_v1_1;
			AppId = SBStrUtils.__Global.EmptyString;
			Challenge = SBStrUtils.__Global.EmptyString;
			TimeoutSeconds = 0;
			RequestID = 0;

			o = new SBJSON.TElJsonObject();

			try
			{
				o.Text = U2FSignRequest;
				if (o.GetStringValue("type", "") != "u2f_sign_request")
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_AUTH_REQUEST_TYPE, SU2FInvalidU2FSignRequestMessageType));
				AppId = o.GetStringValue("appID", "");
				Challenge = o.GetStringValue("challenge", "");

				if (((AppId != null ? AppId.Length : 0) > 0) || ((Challenge != null ? Challenge.Length : 0) > 0))
					Result = U2F_JSAPI_v1_1;
				else
					Result = U2F_JSAPI_v1_0;

				//timeout value
				TimeoutSeconds = (int) o.GetIntegerValue("timeoutSeconds", 0);
				//request id
				RequestID = (int) o.GetIntegerValue("requestId", 0);

				//try to find SignRequests
				if (o.GetArrayIfExists("signRequests") != null)
				{
					Result = U2F_JSAPI_v1_0;
					U2FJSONLoadSignRequests(o.GetArrayIfExists("signRequests"), Challenges, AppIDs, UserKeys);					
				}
				else
					if (o.GetArrayIfExists("registeredKeys") != null)
					{
						Result = U2F_JSAPI_v1_1;
						U2FJSONLoadRegisteredKeys(o.GetArrayIfExists("registeredKeys"), AppIDs, UserKeys);												
					}
			}
			finally
			{
				{
					object __ObjTemp17 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp17);
					o = (SBJSON.TElJsonObject) __ObjTemp17;
				}
			}

			return Result;
		}

		/// <summary>
		/// Writes a u2f_sign_request. v1.0 repeats Challenge and AppID inside every sign request.
		/// Other versions write them once at the top level and list the keys under registeredKeys
		/// with no per-key appID.
		/// </summary>
		public static string U2FJSONSaveU2FSignRequest(string Challenge, string AppID, TElU2FUserKeys UserKeys, int TimeoutSeconds, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject o = new SBJSON.TElJsonObject();
			string Result = "";
			try
			{
				o.SetStringValue("type", "u2f_sign_request");
				if (JSAPIVersion != U2F_JSAPI_v1_0)
				{
					o.SetStringValue("appID", AppID);
					o.SetStringValue("challenge", Challenge);
				}
				if (JSAPIVersion == U2F_JSAPI_v1_0)
					o.SetArray("signRequests", U2FJSONSaveSignRequests(Challenge, AppID, UserKeys));
				else
					o.SetArray("registeredKeys", U2FJSONSaveRegisteredKeys("", UserKeys));

				if (TimeoutSeconds > 0)
					o.SetIntegerValue("timeoutSeconds", TimeoutSeconds);
				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);

				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp18 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp18);
					o = (SBJSON.TElJsonObject) __ObjTemp18;
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads a u2f_sign_response with the same resets, type check and errorCode test as
		/// U2FJSONLoadU2FRegisterResponse. Both branches report v1.1, as neither helper returns
		/// anything else. On success, KeyHandle and SignatureData are decoded from base64url, and
		/// ClientData is decoded from base64url and then read as UTF-8.
		/// </summary>
		public static short U2FJSONLoadU2FSignResponse(string U2FSignResponse, ref byte[] KeyHandle, ref byte[] SignatureData, ref string ClientData, ref int ErrorCode, ref string ErrorMessage, ref int RequestID)
		{
			SBJSON.TElJsonObject o, ResponsePart;
			short Result = U2F_JSAPI_v1_1;
			KeyHandle = SBUtils.__Global.EmptyArray();
			SignatureData = SBUtils.__Global.EmptyArray();
			ClientData = SBStrUtils.__Global.EmptyString;
			ErrorCode = 0;
			ErrorMessage = SBStrUtils.__Global.EmptyString;
			RequestID = 0;

			o = new SBJSON.TElJsonObject();

			try
			{
				o.Text = U2FSignResponse;
				if (o.GetStringValue("type", "") != "u2f_sign_response")
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_INVALID_U2F_AUTH_RESPONSE_TYPE, SU2FInvalidU2FSignResponseMessageType));
				ResponsePart = o.GetObjectIfExists("responseData");
				if (ResponsePart == null)
					throw(new EElU2FJSAPIError(SB_U2F_ERROR_NO_RESPONSE_DATA, SU2FMissingResponseData));

				if (ResponsePart.GetValueIfExists("errorCode") != null)
					Result = U2FJSONLoadError(ResponsePart, ref ErrorCode, ref ErrorMessage);
				else
					Result = U2FJSONLoadSignResponse(ResponsePart, ref KeyHandle, ref SignatureData, ref ClientData);

				//request id
				RequestID = (int) o.GetIntegerValue("requestId", 0);
			}
			finally
			{
				{
					object __ObjTemp19 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp19);
					o = (SBJSON.TElJsonObject) __ObjTemp19;
				}
			}
			return Result;
		}

		/// <summary>
		/// Writes a successful u2f_sign_response whose responseData holds keyHandle, signatureData
		/// and clientData, all base64url-encoded.
		/// </summary>
		public static string U2FJSONSaveU2FSignResponse(byte[] KeyHandle, byte[] SignatureData, string ClientData, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject o;
			string Result = "";
			o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("type", "u2f_sign_response");

				o.SetObject("responseData", U2FJSONSaveSignResponse(KeyHandle, SignatureData, ClientData, JSAPIVersion));

				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp20 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp20);
					o = (SBJSON.TElJsonObject) __ObjTemp20;
				}
			}
			return Result;
		}

		/// <summary>
		/// Writes a u2f_sign_response carrying an error, with the same responseData layout as
		/// U2FJSONSaveU2FRegisterResponseError.
		/// </summary>
		public static string U2FJSONSaveU2FSignResponseError(int ErrorCode, string ErrorMessage, int RequestID, short JSAPIVersion)
		{
			SBJSON.TElJsonObject o;
			string Result = "";
			o = new SBJSON.TElJsonObject();
			try
			{
				o.SetStringValue("type", "u2f_sign_response");

				o.SetObject("responseData", U2FJSONSaveError(ErrorCode, ErrorMessage, JSAPIVersion));

				if (RequestID != 0)
					o.SetIntegerValue("requestId", RequestID);
				Result = o.Text;
			}
			finally
			{
				{
					object __ObjTemp21 = o;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp21);
					o = (SBJSON.TElJsonObject) __ObjTemp21;
				}
			}
			return Result;
		}

		/// <summary>
		/// Maps a JSAPI errorCode to the server range. 0 stays 0, 1 to 5 become 0x22930 plus the
		/// code, and any other value is reported as SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR, so 42
		/// becomes 0x22931.
		/// </summary>
		public static int U2FJSAPIErrorToServerError(int ErrorCode)
		{
			int Result;

			switch (ErrorCode)
			{
				case (int) SBU2FCommon.__Global.SB_U2F_JSAPI_ERROR_OK:
					Result = (int) SBU2FCommon.__Global.SB_U2F_JSAPI_ERROR_OK;
					break;
				case SB_U2F_JSAPI_ERROR_OTHER_ERROR:
					Result = SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR;
					break;
				case SB_U2F_JSAPI_ERROR_BAD_REQUEST:
					Result = SB_U2F_SERVER_ERROR_CLIENT_BAD_REQUEST;
					break;
				case SB_U2F_JSAPI_ERROR_CONFIGURATION_UNSUPPORTED:
					Result = SB_U2F_SERVER_ERROR_CLIENT_CONFIGURATION_UNSUPPORTED;
					break;
				case SB_U2F_JSAPI_ERROR_DEVICE_INELIGIBLE:
					Result = SB_U2F_SERVER_ERROR_CLIENT_DEVICE_INELIGIBLE;
					break;
				case SB_U2F_JSAPI_ERROR_TIMEOUT:
					Result = SB_U2F_SERVER_ERROR_CLIENT_TIMEOUT;
					break;
				default: 
					Result = SB_U2F_SERVER_ERROR_CLIENT_OTHER_ERROR;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Encodes the bytes as standard base64, then converts the text to the URL-safe alphabet
		/// with Base64ToBase64Url.
		/// </summary>
		public static string U2FBase64UrlEncodeBytes(byte[] Value)
		{
			string Result = SBEncoding.__Global.Base64ToBase64Url(SBEncoding.__Global.Base64EncodeArray(Value, false));
			return Result;
		}

		/// <summary>
		/// Reverses U2FBase64UrlEncodeBytes by turning the URL-safe text back into standard base64
		/// before decoding.
		/// </summary>
		public static byte[] U2FBase64UrlDecodeBytes(string Value)
		{
			byte[] Result = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(Value));
			return Result;
		}

		/// <summary>
		/// Checks a registration signature against the EC key of the attestation certificate. The
		/// signed data is rebuilt as one zero byte, the SHA-256 of ApplicationParameter, the
		/// SHA-256 of ChallengeParameter, the key handle and the user public key. Its SHA-256 goes
		/// to VerifyDetached with InputIsHash set. With a 64-byte key handle and 65-byte key, 1 +
		/// 32 + 32 + 64 + 65 = 194 bytes are hashed.
		/// </summary>
		public static TSBPublicKeyVerificationResult U2FVerifyRegistrationSignature(byte[] ChallengeParameter, byte[] ApplicationParameter, byte[] KeyHandle, byte[] UserPublicKey, byte[] Signature, SBX509.TElX509Certificate AttestationCertificate)
		{
			TElECKeyMaterial X509KeyMaterial;
			TElECDSAPublicKeyCrypto ECDSAPublicKeyCrypto;
			SBHashFunction.TElHashFunction HF;
			byte[] TmpArrayA = null;

			// Only EC key material is accepted; any other certificate key type throws before any
			// hash object is created.
			if (!(AttestationCertificate.KeyMaterial is TElECKeyMaterial))
				throw(new EElU2FError(SB_U2F_ERROR_INVALID_ATTESTATION_CERTIFICATE_TYPE, SU2FInvalidAttestationCertificateType));
			
			// HF computes the inner digests of the two parameters one at a time, and MainHF
			// accumulates the signed data. The application digest goes in before the challenge
			// digest, the reverse of the order in the request from
			// U2FFormatRegistrationRequestMessage.
			SBHashFunction.TElHashFunction MainHF = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
			HF = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				SBUtils.__Global.SetLength(ref TmpArrayA, 1);
				TmpArrayA[0] = 0x00;
				MainHF.Update(TmpArrayA);
				HF.Update(ApplicationParameter);
				TmpArrayA = HF.Finish();
				MainHF.Update(TmpArrayA);
				// HF must be reset between the two inner digests so that the challenge digest
				// covers only ChallengeParameter.
				HF.Reset();
				HF.Update(ChallengeParameter);
				TmpArrayA = HF.Finish();
				MainHF.Update(TmpArrayA);
				MainHF.Update(KeyHandle);
				MainHF.Update(UserPublicKey);
				// TmpArrayA now holds the 32-byte digest that is verified below and released in
				// the last finally block.
				TmpArrayA = MainHF.Finish();
			}
			finally
			{
				{
					object __ObjTemp22 = HF;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp22);
					HF = (SBHashFunction.TElHashFunction) __ObjTemp22;
				}
				{
					object __ObjTemp23 = MainHF;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp23);
					MainHF = (SBHashFunction.TElHashFunction) __ObjTemp23;
				}
			}
			
			X509KeyMaterial = AttestationCertificate.KeyMaterial as TElECKeyMaterial;
			// The result of VerifyDetached is returned directly. The finally block still runs
			// after it has been computed, freeing the crypto object and releasing the digest.
			ECDSAPublicKeyCrypto = new TElECDSAPublicKeyCrypto((int) (int) SBConstants.Unassigned.SB_CERT_ALGORITHM_ID_ECDSA, null, null);
			try
			{
				ECDSAPublicKeyCrypto.KeyMaterial = X509KeyMaterial;
				ECDSAPublicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				ECDSAPublicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				ECDSAPublicKeyCrypto.InputIsHash = true;
				ECDSAPublicKeyCrypto.HashAlgorithm = (int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256;
				return ECDSAPublicKeyCrypto.VerifyDetached(TmpArrayA, 0, (TmpArrayA != null) ? ((System.Array)TmpArrayA).Length : 0, Signature, 0, (Signature != null) ? ((System.Array)Signature).Length : 0);
			}
			finally
			{
				{
					object __ObjTemp24 = ECDSAPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp24);
					ECDSAPublicKeyCrypto = (TElECDSAPublicKeyCrypto) __ObjTemp24;
				}
				SBUtils.__Global.ReleaseArray(ref TmpArrayA);
			}
		}
	 
		/// <summary>
		/// Checks an authentication signature against the user public key taken from registration.
		/// The signed data is the SHA-256 of ApplicationParameter, the presence byte, the 4-byte
		/// big-endian counter and the SHA-256 of ChallengeParameter: 32 + 1 + 4 + 32 = 69 bytes.
		/// Its SHA-256 is verified with InputIsHash set, and a counter of 7 is hashed as 00 00 00
		/// 07.
		/// </summary>
		public static TSBPublicKeyVerificationResult U2FVerifyAuthenticationSignature(byte[] ChallengeParameter, byte[] ApplicationParameter, byte[] UserPublicKey, byte[] Signature, byte UserPresence, uint Counter)
		{
			// The key must be exactly 65 bytes and start with U2F_POINT_UNCOMPRESSED. A null key
			// counts as length 0 and fails the length test before its first byte is read.
			if ((UserPublicKey != null ? ((System.Array)UserPublicKey).Length : 0) != U2F_EC_POINT_SIZE || UserPublicKey[0] != U2F_POINT_UNCOMPRESSED)
				throw(new EElU2FError(SB_U2F_ERROR_INVALID_USER_PUBLIC_KEY, SU2FInvalidUserPublicKey));

			SBHashFunction.TElHashFunction MainHF = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
			SBHashFunction.TElHashFunction HF = new SBHashFunction.TElHashFunction((int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
			byte[] TmpArrayA;
			try
			{
				HF.Update(ApplicationParameter);
				TmpArrayA = HF.Finish();
				MainHF.Update(TmpArrayA);
				// After the application digest has been fed in, the same buffer is resized to 1 +
				// U2F_CTR_SIZE bytes and overwritten with the presence byte and the counter.
				SBUtils.__Global.SetLength(ref TmpArrayA,1 + U2F_CTR_SIZE);
				TmpArrayA[0] = UserPresence;
				SBUtils.__Global.GetByteArrayFromDWordBE(Counter, TmpArrayA, 1);
				MainHF.Update(TmpArrayA);
				HF.Reset();
				HF.Update(ChallengeParameter);
				TmpArrayA = HF.Finish();
				MainHF.Update(TmpArrayA);
				TmpArrayA = MainHF.Finish();
			}
			finally
			{
				{
					object __ObjTemp27 = HF;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp27);
					HF = (SBHashFunction.TElHashFunction) __ObjTemp27;
				}
				{
					object __ObjTemp28 = MainHF;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp28);
					MainHF = (SBHashFunction.TElHashFunction) __ObjTemp28;
				}
			}

			// The key material is built from the raw point rather than from a certificate, and
			// both it and the crypto object are freed in the finally block.
			TElECKeyMaterial X509KeyMaterial = new TElECKeyMaterial();
			TElECDSAPublicKeyCrypto ECDSAPublicKeyCrypto = new TElECDSAPublicKeyCrypto((int) (int) SBConstants.Unassigned.SB_CERT_ALGORITHM_ID_ECDSA, null, null);
			try
			{
				X509KeyMaterial.Curve = 25101;
				// X comes from bytes 1 to 32 and Y from bytes 33 to 64, skipping the format byte
				// checked above.
				X509KeyMaterial.ImportPublicKey(UserPublicKey, 1, U2F_EC_KEY_SIZE, UserPublicKey, 1 + U2F_EC_KEY_SIZE, U2F_EC_KEY_SIZE);
				ECDSAPublicKeyCrypto.KeyMaterial = X509KeyMaterial;
				ECDSAPublicKeyCrypto.InputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				ECDSAPublicKeyCrypto.OutputEncoding = SBPublicKeyCrypto.TSBPublicKeyCryptoEncoding.pkeBinary;
				ECDSAPublicKeyCrypto.InputIsHash = true;
				ECDSAPublicKeyCrypto.HashAlgorithm = (int) (int) SBConstants.Unassigned.SB_ALGORITHM_DGST_SHA256;
				return ECDSAPublicKeyCrypto.VerifyDetached(TmpArrayA, 0, (TmpArrayA != null) ? ((System.Array)TmpArrayA).Length : 0, Signature, 0, (Signature != null) ? ((System.Array)Signature).Length : 0);
			}
			finally
			{
				{
					object __ObjTemp25 = ECDSAPublicKeyCrypto;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp25);
					ECDSAPublicKeyCrypto = (TElECDSAPublicKeyCrypto) __ObjTemp25;
				}
				{
					object __ObjTemp26 = X509KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref __ObjTemp26);
					X509KeyMaterial = (TElECKeyMaterial) __ObjTemp26;
				}
				SBUtils.__Global.ReleaseArray(ref TmpArrayA);
			}
		}

		/// <summary>
		/// Fills one UserKey from a registered-key JSON object: version, base64url key handle,
		/// transports and appID, with missing strings read as empty. A null Obj leaves UserKey
		/// untouched and AppID empty.
		/// </summary>
		internal static void U2FJSONLoadRegisteredKey(SBJSON.TElJsonObject Obj, ref string AppID, TElU2FUserKey UserKey)
		{
			AppID = SBStrUtils.__Global.EmptyString;

			if (Obj == null)
				return;

			//version
			UserKey.Version = Obj.GetStringValue("version", "");
			//key handle
			UserKey.KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));

			//transports
			UserKey.Transports = 0;
			// Transports is rebuilt from zero. Each recognised string adds its flag, so
			// ["ble","usb"] gives 2 + 8 = 10, and unknown strings are ignored.
			SBJSON.TElJsonArray TransportsArr = Obj.GetArrayIfExists("transports");
			if (TransportsArr != null)
			{
				string S;
				int i;
				{
					// Loop form used throughout this file: the stop value is Length - 1, and the
					// body is skipped when that is negative. Otherwise the bound is raised by one,
					// so the do-while visits indexes 0 to Length - 1, and an empty array runs no
					// iterations.
					int __stop1 = TransportsArr.Length - 1;
					i = 0;
					if (i <= __stop1)
					{
						__stop1++;
						do
						{
							S = TransportsArr.GetStringValue(i, "");
							if (S == "bt")
								UserKey.Transports = (short) (UserKey.Transports + uftBT);
							else
								if (S == "ble")
									UserKey.Transports = (short) (UserKey.Transports + uftBLE);
								else
									if (S == "nfc")
										UserKey.Transports = (short) (UserKey.Transports + uftNFC);
									else
										if (S == "usb")
											UserKey.Transports = (short) (UserKey.Transports + uftUSB);
							i++;
						} while (!(i == __stop1));
					}
				}
			}
			//appid
			AppID = Obj.GetStringValue("appID", "");
		}

		/// <summary>
		/// Builds one registered-key object. transports is written only when some flag is set, in
		/// the fixed order bt, ble, nfc, usb. appID is written only when AppID is non-empty, which
		/// is how the v1.1 savers leave it out by passing an empty string.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisteredKey(string AppID, TElU2FUserKey UserKey)
		{
			SBStringList.TElStringList Transports;
			SBJSON.TElJsonObject Res = new SBJSON.TElJsonObject();

			//version
			Res.SetStringValue("version", UserKey.Version);
			//key handle
			Res.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(UserKey.KeyHandle));

			//transports
			if (UserKey.Transports != 0)
			{
				Transports = new SBStringList.TElStringList();
				try
				{
					if ((uftBT & UserKey.Transports) == uftBT)
						Transports.Add("bt");
					if ((uftBLE & UserKey.Transports) == uftBLE)
						Transports.Add("ble");
					if ((uftNFC & UserKey.Transports) == uftNFC)
						Transports.Add("nfc");
					if ((uftUSB & UserKey.Transports) == uftUSB)
						Transports.Add("usb");

					// The temporary string list is freed in the finally block after the JSON array
					// has been built from it.
					Res.SetArray("transports", new SBJSON.TElJsonArray(Transports));
				}
				finally
				{
					{
						object __ObjTemp27 = Transports;
						SBUtils.__Global.FreeAndNil(ref __ObjTemp27);
						Transports = (SBStringList.TElStringList) __ObjTemp27;
					}
				}
			}
			//appid
			if ((AppID != null ? AppID.Length : 0) > 0)
				Res.SetStringValue("appID", AppID);

			return Res;
		}

		/// <summary>
		/// Adds one UserKey and one AppIDs entry per array element, even when GetObjectIfExists
		/// yields null for an element, so the two lists grow in step. A null array adds nothing.
		/// </summary>
		internal static void U2FJSONLoadRegisteredKeys(SBJSON.TElJsonArray Arr, SBStringList.TElStringList AppIDs, TElU2FUserKeys UserKeys)
		{			
			TElU2FUserKey UserKey;
			string AppID = null;

			if (Arr == null)
				return;
			{
				int i;
				int __stop1 = Arr.Length - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						// The key is added to the collection before it is filled, so a failure
						// while reading leaves a partly filled key in UserKeys.
						UserKey = UserKeys.Add();
						U2FJSONLoadRegisteredKey(Arr.GetObjectIfExists(i), ref AppID, UserKey);
						AppIDs.Add(AppID);
						i++;
					} while (!(i == __stop1));
				}
			}
		}

		/// <summary>
		/// Saves every key with the same AppID, so the per-key appID is either the same for all
		/// keys or absent when AppID is empty.
		/// </summary>
		internal static SBJSON.TElJsonArray U2FJSONSaveRegisteredKeys(string AppID, TElU2FUserKeys UserKeys)
		{
			SBJSON.TElJsonArray Result = new SBJSON.TElJsonArray();
			{
				int i;
				int __stop1 = UserKeys.Count - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						Result.Append(U2FJSONSaveRegisteredKey(AppID, UserKeys[i]));
						i++;
					} while (!(i == __stop1));
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads one v1.0 sign request: version, challenge, base64url key handle and appID.
		/// Challenge and AppID are reset first, so a null Obj yields empty strings and leaves
		/// UserKey untouched.
		/// </summary>
		internal static void U2FJSONLoadSignRequest(SBJSON.TElJsonObject Obj, ref string Challenge, ref string AppID, TElU2FUserKey UserKey)
		{
			Challenge = SBStrUtils.__Global.EmptyString;
			AppID = SBStrUtils.__Global.EmptyString;

			if (Obj == null)
				return;

			//version
			UserKey.Version = Obj.GetStringValue("version", "");
			//challenge
			Challenge = Obj.GetStringValue("challenge", "");
			//key handle
			UserKey.KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));
			//appid
			AppID = Obj.GetStringValue("appID", "");
		}

		/// <summary>
		/// Writes one v1.0 sign request. Unlike U2FJSONSaveRegisteredKey, it always writes
		/// challenge and appID, even when they are empty.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveSignRequest(string Challenge, string AppID, TElU2FUserKey UserKey)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			//version
			Result.SetStringValue("version", UserKey.Version);
			//challenge
			Result.SetStringValue("challenge", Challenge);
			//key handle
			Result.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(UserKey.KeyHandle));
			//appid
			Result.SetStringValue("appID", AppID);

			return Result;
		}

		/// <summary>
		/// Adds one key, one challenge and one app ID per element, so the three lists grow in step;
		/// a null array adds nothing.
		/// </summary>
		internal static void U2FJSONLoadSignRequests(SBJSON.TElJsonArray Arr, SBStringList.TElStringList Challenges, SBStringList.TElStringList AppIDs, TElU2FUserKeys UserKeys)
		{
			TElU2FUserKey UserKey;
			string Challenge = null;
			string AppID = null;

			if (Arr == null)
				return;
			{
				int i;
				int __stop1 = Arr.Length - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						UserKey = UserKeys.Add();
						U2FJSONLoadSignRequest(Arr.GetObjectIfExists(i), ref Challenge, ref AppID, UserKey);
						Challenges.Add(Challenge);
						AppIDs.Add(AppID);
						i++;
					} while (!(i == __stop1));
				}
			}
		}

		/// <summary>
		/// Every entry gets the same Challenge and AppID; only the version and key handle vary per
		/// key.
		/// </summary>
		internal static SBJSON.TElJsonArray U2FJSONSaveSignRequests(string Challenge, string AppID, TElU2FUserKeys UserKeys)
		{
			SBJSON.TElJsonArray Result = new SBJSON.TElJsonArray();
			{
				int i;
				int __stop1 = UserKeys.Count - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						Result.Append(U2FJSONSaveSignRequest(Challenge, AppID, UserKeys[i]));
						i++;
					} while (!(i == __stop1));
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads version, challenge and appID into Req, each defaulting to an empty string when
		/// absent.
		/// </summary>
		internal static void U2FJSONLoadRegisterRequest(SBJSON.TElJsonObject Obj, TElU2FJSRegisterRequest Req)
		{
			//version
			Req.Version = Obj.GetStringValue("version", "");
			//challenge
			Req.Challenge = Obj.GetStringValue("challenge", "");
			//appid
			Req.ApplicationID = Obj.GetStringValue("appID", "");
		}

		/// <summary>
		/// appID is written only for v1.0. In other versions the application ID sits at the top
		/// level of the request, and Req.ApplicationID is not saved.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisterRequest(TElU2FJSRegisterRequest Req, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			//version
			Result.SetStringValue("version", Req.Version);
			//challenge
			Result.SetStringValue("challenge", Req.Challenge);
			//appid
			if (JSAPIVersion == U2F_JSAPI_v1_0)
				Result.SetStringValue("appID", Req.ApplicationID);

			return Result;
		}

		/// <summary>
		/// Creates one TElU2FJSRegisterRequest per element. If reading or adding it throws, the
		/// request is freed and the exception rethrown; once Add succeeds, the collection holds it.
		/// </summary>
		internal static void U2FJSONLoadRegisterRequests(SBJSON.TElJsonArray Arr, TElU2FJSRegisterRequests RegisterRequests)
		{
			TElU2FJSRegisterRequest Req;

			if (Arr == null)
				return;
			{
				int i;
				int __stop1 = Arr.Length - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						Req = new TElU2FJSRegisterRequest();
						try
						{
							U2FJSONLoadRegisterRequest(Arr.GetObjectIfExists(i), Req);
							RegisterRequests.Add(Req);
						}
						catch(System.Exception)
						{
							{
								object __ObjTemp28 = Req;
								SBUtils.__Global.FreeAndNil(ref __ObjTemp28);
								Req = (TElU2FJSRegisterRequest) __ObjTemp28;
							}
							throw;
						}
						i++;
					} while (!(i == __stop1));
				}
			}
		}

		/// <summary>
		/// Saves each request in index order, in the layout chosen by JSAPIVersion.
		/// </summary>
		internal static SBJSON.TElJsonArray U2FJSONSaveRegisterRequests(TElU2FJSRegisterRequests RegisterRequests, short JSAPIVersion)
		{
			SBJSON.TElJsonArray Result = new SBJSON.TElJsonArray();
			{
				int i;
				int __stop1 = RegisterRequests.Count - 1;
				i = 0;
				if (i <= __stop1)
				{
					__stop1++;
					do
					{
						Result.Append(U2FJSONSaveRegisterRequest(RegisterRequests[i], JSAPIVersion));
						i++;
					} while (!(i == __stop1));
				}
			}
			return Result;
		}

		/// <summary>
		/// Reads errorCode (default 0) and errorMessage (default empty). It returns v1.1 in every
		/// case, and a null Obj clears both outputs.
		/// </summary>
		internal static short U2FJSONLoadError(SBJSON.TElJsonObject Obj, ref int ErrorCode, ref string ErrorMessage)
		{
			short Result = U2F_JSAPI_v1_1;
			if (Obj == null)
			{
				ErrorCode = 0;
				ErrorMessage = SBStrUtils.__Global.EmptyString;
                return Result;
			}

			ErrorCode = (int) Obj.GetIntegerValue("errorCode", 0);
			ErrorMessage = Obj.GetStringValue("errorMessage", "");
            return Result;
		}

		/// <summary>
		/// errorCode is always written; errorMessage is written only when non-empty, and the loader
		/// reads its absence back as an empty string.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveError(int ErrorCode, string ErrorMessage, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			Result.SetIntegerValue("errorCode", ErrorCode);
			if ((ErrorMessage != null ? ErrorMessage.Length : 0) > 0)
				Result.SetStringValue("errorMessage", ErrorMessage);
			return Result;
		}

		/// <summary>
		/// Reads a successful registration response. An empty or missing version marks v1.0,
		/// matching U2FJSONSaveRegisterResponse, which omits the version for v1.0. registrationData
		/// is base64url-decoded to bytes, and clientData is base64url-decoded and then read as
		/// UTF-8 text. A null Obj clears all three outputs and reports v1.1.
		/// </summary>
		internal static short U2FJSONLoadRegisterResponse(SBJSON.TElJsonObject Obj, ref string Version, ref string ClientData, ref byte[] RegistrationData)
		{
			short Result = U2F_JSAPI_v1_1;
			if (Obj == null)
			{
				Version = SBStrUtils.__Global.EmptyString;
				ClientData = SBStrUtils.__Global.EmptyString;
				RegistrationData = SBUtils.__Global.EmptyArray();
				return Result;
			}

			Version = Obj.GetStringValue("version", "");
			if ((Version != null ? Version.Length : 0) == 0)
				Result = U2F_JSAPI_v1_0;
					
			RegistrationData = U2FBase64UrlDecodeBytes(Obj.GetStringValue("registrationData", ""));
			ClientData = SBStrUtils.__Global.UTF8ToStr(U2FBase64UrlDecodeBytes(Obj.GetStringValue("clientData", "")));
			return Result;
		}

		/// <summary>
		/// Inverse of U2FJSONLoadRegisterResponse. ClientData is turned into UTF-8 bytes before
		/// base64url encoding, so the loader's decode-then-UTF-8 step gives back the same text.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveRegisterResponse(string Version, string ClientData, byte[] RegistrationData, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			if (JSAPIVersion != U2F_JSAPI_v1_0)
				Result.SetStringValue("version", Version);
			Result.SetStringValue("registrationData", U2FBase64UrlEncodeBytes(RegistrationData));
			Result.SetStringValue("clientData", U2FBase64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(ClientData)));
			return Result;
		}

		/// <summary>
		/// Decodes keyHandle, signatureData and clientData the same way as the registration loader,
		/// and always reports v1.1. Obj must be non-null; U2FJSONLoadU2FSignResponse checks this
		/// before calling.
		/// </summary>
		internal static short U2FJSONLoadSignResponse(SBJSON.TElJsonObject Obj, ref byte[] KeyHandle, ref byte[] SignatureData, ref string ClientData)
		{
			short Result = U2F_JSAPI_v1_1;
			KeyHandle = U2FBase64UrlDecodeBytes(Obj.GetStringValue("keyHandle", ""));
			SignatureData = U2FBase64UrlDecodeBytes(Obj.GetStringValue("signatureData", ""));
			ClientData = SBStrUtils.__Global.UTF8ToStr(U2FBase64UrlDecodeBytes(Obj.GetStringValue("clientData", "")));
			return Result;
		}

		/// <summary>
		/// Writes the three base64url fields that U2FJSONLoadSignResponse reads back; ClientData is
		/// encoded as UTF-8 first.
		/// </summary>
		internal static SBJSON.TElJsonObject U2FJSONSaveSignResponse(byte[] KeyHandle, byte[] SignatureData, string ClientData, short JSAPIVersion)
		{
			SBJSON.TElJsonObject Result = new SBJSON.TElJsonObject();
			Result.SetStringValue("keyHandle", U2FBase64UrlEncodeBytes(KeyHandle));
			Result.SetStringValue("signatureData", U2FBase64UrlEncodeBytes(SignatureData));
			Result.SetStringValue("clientData", U2FBase64UrlEncodeBytes(SBStrUtils.__Global.StrToUTF8(ClientData)));
			return Result;
		}
	}
}
