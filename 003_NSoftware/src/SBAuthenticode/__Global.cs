/*
 * Shared constants and helpers for the Authenticode code. It holds global aliases for enum
 * members, the numeric error codes and message texts used with EElAuthenticodeError, and
 * conversions between TSBAuthenticodeDigestAlgorithm, numeric algorithm identifiers, OIDs and
 * names. GetDigestAlgorithm and GetAuthenticodeDigestAlgorithm(int) form a table and its reverse,
 * and GetDigestAlgorithmOID and GetAuthenticodeDigestAlgorithm(byte[]) do the same for OIDs, so a
 * new algorithm needs all four updated together. HashBuffer, which TElAuthenticodeTimestamp uses
 * to recompute digests, builds and frees its own hash object on each call, while CopyCertificates
 * and AuthenticodeTagMark serve certificate storages.
 */
using System;
using SBUtils;
using SBConstants;
using SBHashFunction;
using SBCryptoProv;
using SBCustomCertStorage;
using SBX509;


namespace SBAuthenticode {
	
	public static partial class __Global {
		
		/// <summary>
		/// Each acd constant repeats an enum member under a global name; the ac forms further down
		/// are second names for the same members.
		/// </summary>
		public const TSBAuthenticodeDigestAlgorithm acdUnknown = TSBAuthenticodeDigestAlgorithm.acdUnknown;
		
		public const TSBAuthenticodeDigestAlgorithm acdMD5 = TSBAuthenticodeDigestAlgorithm.acdMD5;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA1 = TSBAuthenticodeDigestAlgorithm.acdSHA1;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA224 = TSBAuthenticodeDigestAlgorithm.acdSHA224;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA256 = TSBAuthenticodeDigestAlgorithm.acdSHA256;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA384 = TSBAuthenticodeDigestAlgorithm.acdSHA384;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA512 = TSBAuthenticodeDigestAlgorithm.acdSHA512;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA3_224 = TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA3_256 = TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA3_384 = TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
		
		public const TSBAuthenticodeDigestAlgorithm acdSHA3_512 = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
		
		/// <summary>
		/// acsUnknown is one of the values GetStatementTypeOID turns into an empty OID.
		/// </summary>
		public const TSBAuthenticodeStatementType acsUnknown = TSBAuthenticodeStatementType.acsUnknown;
		
		public const TSBAuthenticodeStatementType acsIndividual = TSBAuthenticodeStatementType.acsIndividual;
		
		public const TSBAuthenticodeStatementType acsCommercial = TSBAuthenticodeStatementType.acsCommercial;
		
		/// <summary>
		/// TElAuthenticodeTimestamp starts at acvUnknown and sets acvValid, acvInvalid,
		/// acvCorrupted or acvNoSigner.
		/// </summary>
		public const TSBAuthenticodeValidity acvUnknown = TSBAuthenticodeValidity.acvUnknown;
		
		public const TSBAuthenticodeValidity acvValid = TSBAuthenticodeValidity.acvValid;
		
		public const TSBAuthenticodeValidity acvInvalid = TSBAuthenticodeValidity.acvInvalid;
		
		public const TSBAuthenticodeValidity acvCorrupted = TSBAuthenticodeValidity.acvCorrupted;
		
		public const TSBAuthenticodeValidity acvNoSigner = TSBAuthenticodeValidity.acvNoSigner;
		
		public const TSBAuthenticodeValidity acvFileChanged = TSBAuthenticodeValidity.acvFileChanged;
		
		/// <summary>
		/// The two timestamp kinds, given to the TElAuthenticodeTimestamp constructor and kept in
		/// its FType.
		/// </summary>
		public const TSBAuthenticodeTimestampType actLegacy = TSBAuthenticodeTimestampType.actLegacy;
		
		public const TSBAuthenticodeTimestampType actTrusted = TSBAuthenticodeTimestampType.actTrusted;
		
		/// <summary>
		/// acMD5 to acSHA3_512 equal the acd members with the same suffix, so both spellings
		/// compare equal.
		/// </summary>
		public const TSBAuthenticodeDigestAlgorithm acMD5 = TSBAuthenticodeDigestAlgorithm.acdMD5;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA1 = TSBAuthenticodeDigestAlgorithm.acdSHA1;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA224 = TSBAuthenticodeDigestAlgorithm.acdSHA224;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA256 = TSBAuthenticodeDigestAlgorithm.acdSHA256;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA384 = TSBAuthenticodeDigestAlgorithm.acdSHA384;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA512 = TSBAuthenticodeDigestAlgorithm.acdSHA512;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA3_224 = TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA3_256 = TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA3_384 = TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
		
		public const TSBAuthenticodeDigestAlgorithm acSHA3_512 = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
		
		/// <summary>
		/// acPrivate is a second name for acsIndividual, not a separate statement type.
		/// </summary>
		public const TSBAuthenticodeStatementType acPrivate = TSBAuthenticodeStatementType.acsIndividual;
		
		public const TSBAuthenticodeStatementType acCommercial = TSBAuthenticodeStatementType.acsCommercial;
		
		/// <summary>
		/// Each error code is SB_AUTHENTICODE_ERROR_BASE plus an offset, from 9217 = 9216 + 1 for
		/// an invalid argument up to 9230 = 9216 + 14.
		/// </summary>
		public const int SB_AUTHENTICODE_ERROR_BASE = 9216;
		
		public const int SB_AUTHENTICODE_ERROR_INVALID_ARGUMENT = 9217;
		
		public const int SB_AUTHENTICODE_ERROR_CANCELLED = 9218;
		
		public const int SB_AUTHENTICODE_ERROR_FILE_TOO_SMALL = 9219;
		
		public const int SB_AUTHENTICODE_ERROR_INVALID_EXECUTABLE = 9220;
		
		public const int SB_AUTHENTICODE_ERROR_INVALID_PE_FORMAT = 9221;
		
		public const int SB_AUTHENTICODE_ERROR_NO_SIGNATURES = 9222;
		
		public const int SB_AUTHENTICODE_ERROR_SIGNATURE_CORRUPTED = 9223;
		
		public const int SB_AUTHENTICODE_ERROR_FILE_NOT_OPEN = 9224;
		
		public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_LAST = 9225;
		
		public const int SB_AUTHENTICODE_ERROR_SIGNATURE_TIMESTAMPED = 9226;
		
		public const int SB_AUTHENTICODE_ERROR_CANNOT_TIMESTAMP = 9227;
		
		public const int SB_AUTHENTICODE_ERROR_INVALID_TIMESTAMP = 9228;
		
		public const int SB_AUTHENTICODE_ERROR_NO_PENDING_TIMESTAMP = 9229;
		
		public const int SB_AUTHENTICODE_ERROR_SIGNATURE_NOT_SUPPORTED = 9230;
		
		/// <summary>
		/// Message texts for the EElAuthenticodeError constructors; they are internal, so only this
		/// assembly can use them.
		/// </summary>
		internal const string SAuthenticodeStreamTooSmall = "File size is too small, so it is not a correct EXE-file";
		
		internal const string SAuthenticodeInvalidEXE = "The file seems not to be a valid EXE-file as it doesn\'t contain a correct MZ stamp";
		
		internal const string SAuthenticodeInvalidPE = "The file seems not to be a valid PE-file as it doesn\'t contain a correct PE stamp";
		
		internal const string SAuthenticodeInvalidSignatureParameters = "Signature parameters are invalid";
		
		internal const string SAuthenticodeSignatureTooSmall = "Signature section is too small, so it must be corrupted";
		
		internal const string SAuthenticodeInvalidSignatureSize = "Actual signature size differs from the size stored in the signature";
		
		internal const string SAuthenticodeMagicNumberNotFound = "There is no \"magic\" number, the signature must be corrupted";
		
		internal const string SAuthenticodeInvalidContentType = "Invalid authenticode content type";
		
		internal const string SAuthenticodeInvalidSignedData = "Invalid authenticode signed data";
		
		internal const string SAuthenticodeInvalidStructure = "Invalid authenticode signed data structure";
		
		internal const string SAuthenticodeInvalidPEImageDataOID = "Invalid PE image data OID";
		
		internal const string SAuthenticodeInvalidPEImageDataStructure = "Invalid PE image data structure";
		
		internal const string SAuthenticodeInvalidPEImageDataFlags = "PE image data flags are not supported";
		
		internal const string SAuthenticodeInvalidPEImageDataStamp = "Invalid PE image stamp";
		
		internal const string SAuthenticodeInvalidDigest = "Cannot get signed digest";
		
		internal const string SAuthenticodeNoSignatures = "No authenticode signature";
		
		internal const string SAuthenticodeInvalidAlgorithm = "Invalid algorithm or unsupported algorithm";
		
		internal const string SAuthenticodeFileNotOpen = "No PE file open";
		
		internal const string SAuthenticodeSignatureNotLast = "Authenticode block is not at the file end so, it\'s not safe to remove it";
		
		internal const string SAuthenticodeSignatureTimestamped = "Cannot change a timestamped signature, remove the timestamp first";
		
		internal const string SAuthenticodeUnknownStatement = "Statement type cannot have \"unknown\" value";
		
		internal const string SAuthenticodeNoPrivateKey = "The signing certificate must have its private key available";
		
		internal const string SAuthenticodeNilSigningCertificate = "Signing certificate cannot be null/nil";
		
		internal const string SAuthenticodeCancelled = "Operation cancelled";
		
		internal const string SAuthenticodeInvalidArgument = "Invalid argument value";
		
		internal const string SAuthenticodeCannotTimestamp = "Failed to generate a timestamp request";
		
		internal const string SAuthenticodeInvalidTimestampResponse = "Invalid response from timestamp server";
		
		internal const string SAuthenticodeNoPendingTimestamp = "No pending timestamp; call StartTimestamp method first";
		
		/// <summary>
		/// Format string with two placeholders, so it needs an EElAuthenticodeError overload that
		/// takes a format and two values.
		/// </summary>
		internal const string SAuthenticodeInvalidHeaderOffset = "PE header offset {0} is greater then file size {1}";
		
		/// <summary>
		/// Written to the Tag of each certificate that LoadTrusted copies into a caller's storage,
		/// which marks those entries in that storage.
		/// </summary>
		internal const int AuthenticodeTagMark = 13398;
		
		public static int GetDigestAlgorithm(TSBAuthenticodeDigestAlgorithm Algorithm) {
			// Indexed by the enum's integer value, so the 11 entries must follow the order in
			// which TSBAuthenticodeDigestAlgorithm declares its members, and a value outside 0..10
			// throws IndexOutOfRangeException. Every entry after the first is a number that
			// GetAuthenticodeDigestAlgorithm(int) maps back to an algorithm.
			int[] algorithms = new int[]{65535, 28930, 28929, 28935, 28932, 28933, 28934, 28943, 28946, 28944, 28945};
			int result = algorithms[(int) (Algorithm)];
			return result;
		}
		
		public static byte[] GetDigestAlgorithmOID(TSBAuthenticodeDigestAlgorithm Algorithm) {
			byte[] result;
			// acdUnknown and any unlisted value fall to the default and yield an empty array
			// rather than null.
			switch (Algorithm) {
				case TSBAuthenticodeDigestAlgorithm.acdMD5:
					result = (byte[]) SBConstants.__Global.SB_OID_MD5;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA1:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA1;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA224:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA224;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA256:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA256;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA384:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA384;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA512:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA512;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA3_224:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA3_224;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA3_256:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA3_256;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA3_384:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA3_384;
					break;
				case TSBAuthenticodeDigestAlgorithm.acdSHA3_512:
					result = (byte[]) SBConstants.__Global.SB_OID_SHA3_512;
					break;
				default:
					result = SBUtils.__Global.EmptyArray();
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Reverse of GetDigestAlgorithm: each numeric identifier from that table maps back to its
		/// enum member, and any other number, 65535 included, gives acdUnknown.
		/// </summary>
		public static TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(int Algorithm) {
			TSBAuthenticodeDigestAlgorithm result;
			switch (Algorithm) {
				case 28929:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA1;
					break;
				case 28930:
					result = TSBAuthenticodeDigestAlgorithm.acdMD5;
					break;
				case 28935:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA224;
					break;
				case 28932:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA256;
					break;
				case 28933:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA384;
					break;
				case 28934:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA512;
					break;
				case 28943:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
					break;
				case 28946:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
					break;
				case 28944:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
					break;
				case 28945:
					result = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
					break;
				default:
					result = TSBAuthenticodeDigestAlgorithm.acdUnknown;
					break;
			}
			return result;
		}
		
		public static TSBAuthenticodeDigestAlgorithm GetAuthenticodeDigestAlgorithm(byte[] OID) {
			TSBAuthenticodeDigestAlgorithm result;
			// Compares the OID by content against each known OID in turn; an empty or unlisted OID
			// falls through to acdUnknown.
			if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5)) {
				result = TSBAuthenticodeDigestAlgorithm.acdMD5;
			}
			else {
				if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1)) {
					result = TSBAuthenticodeDigestAlgorithm.acdSHA1;
				}
				else {
					if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224)) {
						result = TSBAuthenticodeDigestAlgorithm.acdSHA224;
					}
					else {
						if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256)) {
							result = TSBAuthenticodeDigestAlgorithm.acdSHA256;
						}
						else {
							if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384)) {
								result = TSBAuthenticodeDigestAlgorithm.acdSHA384;
							}
							else {
								if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512)) {
									result = TSBAuthenticodeDigestAlgorithm.acdSHA512;
								}
								else {
									if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224)) {
										result = TSBAuthenticodeDigestAlgorithm.acdSHA3_224;
									}
									else {
										if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256)) {
											result = TSBAuthenticodeDigestAlgorithm.acdSHA3_256;
										}
										else {
											if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384)) {
												result = TSBAuthenticodeDigestAlgorithm.acdSHA3_384;
											}
											else {
												if (SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512)) {
													result = TSBAuthenticodeDigestAlgorithm.acdSHA3_512;
												}
												else {
													result = TSBAuthenticodeDigestAlgorithm.acdUnknown;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		public static string GetAuthenticodeDigestAlgorithmName(TSBAuthenticodeDigestAlgorithm Algorithm) {
			// Goes through the GetDigestAlgorithm table, so the same index range applies; the name
			// itself comes from SBConstants.
			int algorithm = GetDigestAlgorithm(Algorithm);
			string name = SBConstants.__Global.GetAlgorithmNameByAlgorithm(algorithm);
			return name;
		}
		
		/// <summary>
		/// Same characters as the ASCII stamp below, each preceded by a zero byte.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_AUTHENTICODE_PE_IMAGE_DATA_UNICODE_STAMP = (SBConstants.TByteArrayConst) "\0<\0<\0<\0O\0b\0s\0o\0l\0e\0t\0e\0>\0>\0>";
		
		internal static readonly SBConstants.TByteArrayConst SB_AUTHENTICODE_PE_IMAGE_DATA_ASCII_STAMP = (SBConstants.TByteArrayConst) "<<<Obsolete>>>";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_TIMESTAMP_REQUEST = (SBConstants.TByteArrayConst) "";
		
		/// <summary>
		/// Incremented by one on each TickCounter call.
		/// </summary>
		internal static long G_TickCounter = 0L;
		
		internal static void TickCounter() {
			G_TickCounter++;
		}
		
		/// <summary>
		/// Writes Value in little-endian order, lowest byte first: 0x12345678 becomes 78 56 34 12.
		/// </summary>
		internal static byte[] UInt32ToBytes(uint Value) {
			byte[] result = default(byte[]);
			SBUtils.__Global.SetLength(ref result, 4);
			result[0] = (byte) (Value & 255);
			result[1] = (byte) ((Value >> 8) & 255);
			result[2] = (byte) ((Value >> 16) & 255);
			result[3] = (byte) ((Value >> 24) & 255);
			return result;
		}
		
		internal static byte[] HashBuffer(int Algorithm, byte[] Buffer) {
			// A new hash object is made per call with no crypto provider passed. It is freed in
			// finally even when Update or Finish throws, so no state carries over between calls.
			SBHashFunction.TElHashFunction hashFunction = new SBHashFunction.TElHashFunction(Algorithm, default(SBCryptoProv.TElCustomCryptoProvider));
			try {
				// A null or empty buffer skips Update, so the result is the digest of zero bytes,
				// not an error.
				int length = Buffer != null ? ( ( System.Array ) (Buffer) ).Length : 0;
				if (length != 0) {
					hashFunction.Update(Buffer, 0, length);
				}
				return hashFunction.Finish();
			}
			finally {
				Object __tmpa = hashFunction;
				SBUtils.__Global.FreeAndNil(ref __tmpa);
				hashFunction = (SBHashFunction.TElHashFunction) __tmpa;
			}
		}
		
		internal static byte[] GetStatementTypeOID(TSBAuthenticodeStatementType StatementType) {
			byte[] result;
			switch (StatementType) {
				case TSBAuthenticodeStatementType.acsIndividual:
					// Clones the constant so callers can change the returned array without
					// touching the shared OID; any other value gives an empty array.
					result = SBUtils.__Global.CloneArray((Byte[]) SBConstants.__Global.SB_OID_SPC_INDIVIDUAL_SP_KEY_PURPOSE);
					break;
				case TSBAuthenticodeStatementType.acsCommercial:
					result = SBUtils.__Global.CloneArray((Byte[]) SBConstants.__Global.SB_OID_SPC_COMMERCIAL_SP_KEY_PURPOSE);
					break;
				default:
					result = SBUtils.__Global.EmptyArray();
					break;
			}
			return result;
		}
		
		internal static void CopyCertificates(SBCustomCertStorage.TElCustomCertStorage FromStorage, SBCustomCertStorage.TElCustomCertStorage ToStorage) {
			// Does nothing when either storage is null. Otherwise it adds every certificate of
			// FromStorage in index order, passing true as Add's second argument where LoadTrusted
			// passes false.
			if (FromStorage == null || ToStorage == null) {
				return;
			}
			int i;
			SBX509.TElX509Certificate cert;
			{
				int last = FromStorage.Count - 1;
				for (i = 0; i <= last; i++) {
					cert = FromStorage[i];
					ToStorage.Add(cert, true);
				}
			}
		}
	}
}
