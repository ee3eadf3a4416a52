/*
 * Holds namespace-wide constants and static helpers for office document security: enum aliases,
 * provider names, numeric algorithm identifiers, size limits, fixed byte values, and lists of
 * storage and stream entry names to exclude. Paired converters turn numeric cipher and hash
 * identifiers and chaining modes into the strings used in encryption descriptors, and back again.
 * Any value they don't recognise raises SBOfficeCommon.EElOfficeSecurityError.
 * UpdateDigestForWorkbookStream hashes a workbook stream but leaves out the body of one record.
 * GetPrintableName strips control characters from entry names, and
 * ExtractCertificateFromAsyncState builds a signing certificate from an async-state response.
 */
namespace SBOfficeSecurity
{
	using System;
	using SBUtils;

	
	public partial class __Global
	{		

		/// <summary>
		/// Constant copies of members of five validation and certificate-placement enums, so code
		/// in the namespace can use the bare member names.
		/// </summary>
		public const TSBOfficeBinaryEntryValidationStatus Unknown = TSBOfficeBinaryEntryValidationStatus.Unknown;
		public const TSBOfficeBinaryEntryValidationStatus Valid = TSBOfficeBinaryEntryValidationStatus.Valid;
		public const TSBOfficeBinaryEntryValidationStatus InvalidSignature = TSBOfficeBinaryEntryValidationStatus.InvalidSignature;
		public const TSBOfficeBinaryEntryValidationStatus InvalidDigest = TSBOfficeBinaryEntryValidationStatus.InvalidDigest;
		public const TSBOfficeBinaryEntryValidationStatus EntryIsMissing = TSBOfficeBinaryEntryValidationStatus.EntryIsMissing;
		public const TSBOfficeBinaryEntryValidationStatus EntryNotSigned = TSBOfficeBinaryEntryValidationStatus.EntryNotSigned;
		public const TSBOfficeBinarySignatureValidationStatus ValidButNotEntries = TSBOfficeBinarySignatureValidationStatus.ValidButNotEntries;
		public const TSBOfficeBinarySignatureValidationStatus NoCertificate = TSBOfficeBinarySignatureValidationStatus.NoCertificate;
		public const TSBOfficeBinarySignatureValidationStatus InvalidPackageObjectReferenceDigest = TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest;
		public const TSBOfficeBinarySignatureValidationStatus InvalidApplicationObjectReferenceDigest = TSBOfficeBinarySignatureValidationStatus.InvalidApplicationObjectReferenceDigest;
		public const TSBOfficeBinarySignatureValidationStatus InvalidReferenceDigest = TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest;
		public const TSBOfficeOpenXMLPartValidationStatus InvalidContentType = TSBOfficeOpenXMLPartValidationStatus.InvalidContentType;
		public const TSBOfficeOpenXMLPartValidationStatus PartIsMissing = TSBOfficeOpenXMLPartValidationStatus.PartIsMissing;
		public const TSBOfficeOpenXMLSignatureValidationStatus ValidButNotParts = TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts;
		public const TSBOfficeOpenXMLEmbedCertificate InSignature = TSBOfficeOpenXMLEmbedCertificate.InSignature;
		public const TSBOfficeOpenXMLEmbedCertificate InCertificatePart = TSBOfficeOpenXMLEmbedCertificate.InCertificatePart;
		public const TSBOfficeOpenXMLEmbedCertificate InSignedCertificatePart = TSBOfficeOpenXMLEmbedCertificate.InSignedCertificatePart;
		public const TSBOfficeOpenXMLEmbedCertificate None = TSBOfficeOpenXMLEmbedCertificate.None;
		public const string MS_BASE_PROV = "Microsoft Base Cryptographic Provider v1.0";
		public const string MS_STRONG_PROV = "Microsoft Strong Cryptographic Provider";
		public const string MS_ENH_PROV = "Microsoft Enhanced Cryptographic Provider v1.0";
		public const string MS_ENH_RSA_AES_PROV = "Microsoft Enhanced RSA and AES Cryptographic Provider";
		public const string MS_ENH_RSA_AES_PROV_XP = "Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)";
		public const int MS_ALGORITHM_AES128 = 26126;
		public const int MS_ALGORITHM_AES192 = 26127;
		public const int MS_ALGORITHM_AES256 = 26128;
		public const int MS_ALGORITHM_RC4 = 26625;
		public const int MS_ALGORITHM_DGST_MD5 = 32771;
		public const int MS_ALGORITHM_DGST_SHA1 = 32772;
		public const int MS_PROVIDER_TYPE_1 = 1;
		public const int MS_PROVIDER_TYPE_AES = 24;
		internal const int AGILE_ENCRYPTION_BLOCK_SIZE = 4096;
		internal const int OPEN_OFFICE_BLOCK_SIZE = 16384;
		internal const int DIGITAL_SIGNATURE_PART_MAX_SIZE = 65536;
		internal const int DIGITAL_SIGNATURE_CERTIFICATE_PART_MAX_SIZE = 65536;
		/// <summary>
		/// Each array holds eight fixed bytes. Being static readonly only stops the reference from
		/// being replaced; the elements can still be written, so callers must not change them.
		/// </summary>
		internal static readonly byte[] AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY = new byte[] { (byte)0xFE, (byte)0xA7, (byte)0xD2, (byte)0x76, (byte)0x3B, (byte)0x4B, (byte)0x9E, (byte)0x79 };
		internal static readonly byte[] AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY = new byte[] { (byte)0xD7, (byte)0xAA, (byte)0x0F, (byte)0x6D, (byte)0x30, (byte)0x61, (byte)0x34, (byte)0x4E };
		internal static readonly byte[] AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY = new byte[] { (byte)0x14, (byte)0x6E, (byte)0x0B, (byte)0xE7, (byte)0xAB, (byte)0xAC, (byte)0xD0, (byte)0xD6 };
		internal static readonly byte[] AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY = new byte[] { (byte)0x5F, (byte)0xB2, (byte)0xAD, (byte)0x01, (byte)0x0C, (byte)0xB9, (byte)0xE1, (byte)0xF6 };
		internal static readonly byte[] AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY = new byte[] { (byte)0xA0, (byte)0x67, (byte)0x7F, (byte)0x02, (byte)0xB2, (byte)0x2C, (byte)0x84, (byte)0x33 };
		
		internal static readonly string[] EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES = new string[] { "\u0005Bagaaqy23kudbhchAaq5u2chNd", "\u0006DataSpaces" };
		internal static readonly string[] EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES = new string[] { "\tDRMContent", "_signatures" };
		/// <summary>
		/// Each XML DSig list holds every entry of the matching CryptoAPI list plus two more names.
		/// </summary>
		internal static readonly string[] EXCLUDE_XML_DSIG_STORAGE_ENTRIES = new string[] { "\u0005Bagaaqy23kudbhchAaq5u2chNd", "\u0006DataSpaces", "_xmlsignatures", "MsoDataStore" };
		internal static readonly string[] EXCLUDE_XML_DSIG_STREAM_ENTRIES = new string[] { "\tDRMContent", "_signatures", "\u0005SummaryInformation", "\u0005DocumentSummaryInformation" };

		
		/// <summary>
		/// Several identifiers share one string. For example, 28678 gives "AES", but
		/// AgileEncryptionStringToCipherAlgorithm("AES") returns 28677, so a round trip does not
		/// keep the exact identifier.
		/// </summary>
		internal static string AgileEncryptionCipherAlgorithmToString(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				
				case 28673: 
					result = "RC4";
					break;
				
				case 28674: 
					result = "DES";
					break;
				
				case 28675: 
					result = "3DES";
					break;
				
				case 28676: 
					result = "RC2";
					break;
				
				case 28677: 
				case 28678: 
				case 28679: 
					result = "AES";
					break;
				
				default: 
					throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Algorithm);
				
			}
			return result;
		}
		
		/// <summary>
		/// The comparison is case-sensitive and exact, so "aes" or " AES" throws error 733441.
		/// </summary>
		internal static int AgileEncryptionStringToCipherAlgorithm(string Algorithm)
		{
			int result;
			if (Algorithm == "AES")
				result = 28677;
			else if (Algorithm == "RC2")
				result = 28676;
			else if (Algorithm == "RC4")
				result = 28673;
			else if (Algorithm == "DES")
				result = 28674;
			else if (Algorithm == "3DES")
				result = 28675;
			else
				throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}
		
		/// <summary>
		/// Only CBC and 8-bit CFB are supported. Every other TSBSymmetricCryptoMode throws error
		/// 733443, the same code the reverse conversion uses.
		/// </summary>
		internal static string AgileEncryptionCipherChainingToString(SBSymmetricCrypto.TSBSymmetricCryptoMode Mode)
		{
			string result;
			switch (Mode)
			{
				
				case SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC: 
					result = "ChainingModeCBC";
					break;
				
				case SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8: 
					result = "ChainingModeCFB";
					break;
				
				default: 
					throw new SBOfficeCommon.EElOfficeSecurityError(733443, "Invalid cipher mode");
				
			}
			return result;
		}
		
		internal static SBSymmetricCrypto.TSBSymmetricCryptoMode AgileEncryptionStringToCipherChaining(string Mode)
		{
			SBSymmetricCrypto.TSBSymmetricCryptoMode result;
			if (Mode == "ChainingModeCBC")
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
			else if (Mode == "ChainingModeCFB")
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
			else
				throw new SBOfficeCommon.EElOfficeSecurityError(733443, "Invalid cipher mode");
			return result;
		}
		
		/// <summary>
		/// The identifiers are not contiguous; for example, 28931 falls through to the default and
		/// throws 733442.
		/// </summary>
		internal static string AgileEncryptionHashAlgorithmToString(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				
				case 28929: 
					result = "SHA1";
					break;
				
				case 28930: 
					result = "MD5";
					break;
				
				case 28936: 
					result = "MD4";
					break;
				
				case 28937: 
					result = "RIPEMD160";
					break;
				
				case 28932: 
					result = "SHA256";
					break;
				
				case 28934: 
					result = "SHA512";
					break;
				
				case 28933: 
					result = "SHA384";
					break;
				
				case 28944: 
					result = "SHA3-384";
					break;
				
				case 28945: 
					result = "SHA3-512";
					break;
				
				case 28946: 
					result = "SHA3-256";
					break;
				
				case 28947: 
					result = "BLAKE2S-128";
					break;
				
				case 28948: 
					result = "BLAKE2S-160";
					break;
				
				case 28949: 
					result = "BLAKE2S-224";
					break;
				
				case 28950: 
					result = "BLAKE2S-256";
					break;
				
				case 28951: 
					result = "BLAKE2B-160";
					break;
				
				case 28952: 
					result = "BLAKE2B-256";
					break;
				
				case 28953: 
					result = "BLAKE2B-384";
					break;
				
				case 28954: 
					result = "BLAKE2B-512";
					break;
				
				default: 
					throw new SBOfficeCommon.EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Algorithm);
				
			}
			return result;
		}
		
		/// <summary>
		/// Exact inverse of AgileEncryptionHashAlgorithmToString. All 18 names map back to the
		/// identifiers that method accepts, so hash identifiers survive a round trip unchanged.
		/// </summary>
		internal static int AgileEncryptionStringToHashAlgorithm(string Algorithm)
		{
			int result;
			if (Algorithm == "SHA1")
				result = 28929;
			else if (Algorithm == "SHA256")
				result = 28932;
			else if (Algorithm == "SHA384")
				result = 28933;
			else if (Algorithm == "SHA512")
				result = 28934;
			else if (Algorithm == "SHA3-256")
				result = 28946;
			else if (Algorithm == "SHA3-384")
				result = 28944;
			else if (Algorithm == "SHA3-512")
				result = 28945;
			else if (Algorithm == "BLAKE2S-128")
				result = 28947;
			else if (Algorithm == "BLAKE2S-160")
				result = 28948;
			else if (Algorithm == "BLAKE2S-224")
				result = 28949;
			else if (Algorithm == "BLAKE2S-256")
				result = 28950;
			else if (Algorithm == "BLAKE2B-160")
				result = 28951;
			else if (Algorithm == "BLAKE2B-256")
				result = 28952;
			else if (Algorithm == "BLAKE2B-384")
				result = 28953;
			else if (Algorithm == "BLAKE2B-512")
				result = 28954;
			else if (Algorithm == "MD5")
				result = 28930;
			else if (Algorithm == "MD4")
				result = 28936;
			else if (Algorithm == "RIPEMD160")
				result = 28937;
			else
				throw new SBOfficeCommon.EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Algorithm);
			return result;
		}
		
		/// <summary>
		/// Most identifiers become a W3C algorithm URI, but 28688 becomes the plain name "Blowfish
		/// CFB".
		/// </summary>
		internal static string OpenOfficeEncryptionAlgorithmToString(int Algorithm)
		{
			string result;
			switch (Algorithm)
			{
				
				case 28673: 
					result = "http://www.w3.org/2001/04/xmldsig-more#arcfour";
					break;
				
				case 28674: 
					result = "http://www.w3.org/2001/04/xmlenc#des-cbc";
					break;
				
				case 28675: 
					result = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
					break;
				
				case 28688: 
					result = "Blowfish CFB";
					break;
				
				case 28677: 
					result = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
					break;
				
				case 28678: 
					result = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
					break;
				
				case 28679: 
					result = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
					break;
				
				case 28697: 
					result = "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc";
					break;
				
				case 28698: 
					result = "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc";
					break;
				
				case 28699: 
					result = "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc";
					break;
				
				default: 
					throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Algorithm);
				
			}
			return result;
		}
		
		/// <summary>
		/// Accepts only the two Blowfish spellings, the three AES URIs and triple DES. The RC4, DES
		/// and Camellia strings produced by OpenOfficeEncryptionAlgorithmToString are not
		/// recognised here and throw 733441.
		/// </summary>
		internal static int OpenOfficeEncryptionStringToAlgorithm(string Algorithm)
		{
			int result;
			if (Algorithm == "Blowfish CFB" || Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#blowfish")
				result = 28688;
			else if (Algorithm == "http://www.w3.org/2001/04/xmlenc#aes128-cbc")
				result = 28677;
			else if (Algorithm == "http://www.w3.org/2001/04/xmlenc#aes192-cbc")
				result = 28678;
			else if (Algorithm == "http://www.w3.org/2001/04/xmlenc#aes256-cbc")
				result = 28679;
			else if (Algorithm == "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")
				result = 28675;
			else
				throw new SBOfficeCommon.EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Algorithm);
			return result;
		}
		
		/// <summary>
		/// Returns true only for these three exact strings; anything else, including null, gives
		/// false.
		/// </summary>
		internal static bool OpenOfficeChecksumStringIs1K(string Algorithm)
		{
			bool result = Algorithm == "SHA1/1K" || Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha1-1k" || Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha256-1k";
			return result;
		}
		
		
		
		
		/// <summary>
		/// Walks the records from the current position. The first record must have type 2057. The
		/// walk stops at a record of type 10, at a record of type 92, or when fewer than 4 bytes
		/// remain. It then rewinds and hashes everything except the body of the type-92 record.
		/// </summary>
		internal static void UpdateDigestForWorkbookStream(System.IO.Stream Stream, SBHashFunction.TElHashFunction HashFunc)
		{
			SBOfficeBinaryCore.TElOfficeWorkbookRecordInfo Info;
			System.UInt16 FPRSize = (System.UInt16) 0;
			long FPRPos = 0;
			// Remembered so the stream can be rewound after the scan; hashing must start from the
			// caller's position.
			long OrigPosition = Stream.Position;
            Info = new SBOfficeBinaryCore.TElOfficeWorkbookRecordInfo();
            try
			{
				Info.LoadFromStream(Stream);
				// If the first record is not type 2057, no scan happens, FPRSize stays 0 and the
				// first hashing branch below runs.
				if (Info.RecordType == 2057)
				{
					Stream.Position = Stream.Position + Info.RecordSize;
					while ((Stream.Position + 4 <= Stream.Length) && (Info.RecordType != 10))
					{
						Info.LoadFromStream(Stream);
						// Taken right after the header is read, so when the record is type 92 this
						// is the offset where its body starts.
						FPRPos = Stream.Position;
						if (Info.RecordType == 92)
						{
							FPRSize = Info.RecordSize;
							break;
						}
						else
							Stream.Position = Stream.Position + Info.RecordSize;
					}
				}
			}
			finally
			{
				object InfoObj = Info;
				SBUtils.__Global.FreeAndNil(ref InfoObj);
				Info = (SBOfficeBinaryCore.TElOfficeWorkbookRecordInfo) InfoObj;
			}
            Stream.Position = OrigPosition;
			// A type-92 record whose size is 0 also leaves FPRSize at 0 and is handled like "not
			// found".
			if (FPRSize == 0)
				HashFunc.UpdateStream(Stream, 0L);
			else
			{
				// Worked example: starting at 0, the type-92 body begins at 120 with size 10 and
				// the stream is 500 long. Bytes 0–119 are hashed, including that record's header,
				// then 120–129 are skipped, then 130–499 are hashed.
				HashFunc.UpdateStream(Stream, FPRPos - Stream.Position);
				Stream.Position = Stream.Position + FPRSize;
				HashFunc.UpdateStream(Stream, Stream.Length - Stream.Position);
			}
		}
		
		
		internal static string GetPrintableName(string Name)
		{
			int i;
			string result = "";
			if (Name != null)
			{
				for (i = 0; i < Name.Length; i++)
				{
					if (Name[i] >= 32)
						result += Name[i];
				}
			}
			return result;
		}
		
		internal static SBX509.TElX509Certificate ExtractCertificateFromAsyncState(SBDC.TElDCAsyncState State)
		{
			byte[] Buf = default(byte[]);
			SBDC.TElDCBaseMessage Msg;
			int Res;
			SBX509.TElX509Certificate result = null;
			// A null state, a missing response message or an empty certificate value each return
			// null rather than throwing. Callers must handle a null result.
			if (State == null)
				return result;
			// Only the first message of the response type is examined.
			Msg = State.FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
			if (Msg == null)
				return result;
			try
			{
				Buf = (Msg as SBDC.TElDCOperationResponseMessage).KeysRDN.GetFirstValueByOID(SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				// Null and zero-length buffers are treated alike through the length check.
				if ((Buf != null ? Buf.Length : 0) == 0)
				{
					return result;
				}
				// The new certificate belongs to this method until it is returned; on any failure
				// the catch below frees it before rethrowing.
				result = new SBX509.TElX509Certificate(null);
				try
				{
					// Loaded with an empty password string. A nonzero result code is turned into
					// error 733511 carrying that code.
					Res = result.LoadFromBufferAuto(Buf, 0, (Buf != null ? Buf.Length : 0), "");
					if (Res != 0)
					{
						throw new SBOfficeCommon.EElOfficeSecurityError(733511, Res, "Failed to load certificate from async state: {0}", Res);
					}
				}
				catch (System.Exception)
				{
					// Freeing before rethrowing means a failed load never leaks the half-built
					// certificate to the caller.
					object ResultObj = result;
					SBUtils.__Global.FreeAndNil(ref ResultObj);
					result = (SBX509.TElX509Certificate) ResultObj;
					throw;
				}
			}
			finally
			{
				// Runs on every path, including the early return for an empty buffer, so the
				// buffer is always released.
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
			// The caller owns the returned certificate and is responsible for freeing it.
			return result;
		}
		
	}
}
