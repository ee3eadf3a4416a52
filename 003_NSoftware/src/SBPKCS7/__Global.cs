/*
 * Encodes and decodes PKCS#7/CMS structures on an ASN.1 tag tree: ContentInfo wrappers, SignerInfo
 * records and the IssuerAndSerialNumber signer identifier. ProcessContentInfo checks the outer
 * SEQUENCE and then either copies the embedded content into a caller buffer or hands it, whole or
 * in parts, to a signed or authenticated data object. ProcessSignerInfo clears a TElPKCS7Signer
 * and walks the SignerInfo fields in order. It passes the signer identifier to
 * ProcessIssuerAndSerialNumber and algorithms and attributes to SBPKCS7Utils, while a by-ref state
 * struct collects each field's encoding. SaveSignerInfo and SaveIssuerAndSerialNumber build tag
 * trees from the signer's fields, and the parsers return integer codes, zero for success, that
 * RaisePKCS7Error turns into exceptions.
 */
using System;
using SBUtils;
using SBConstants;
using SBProgress;
using SBRandom;
using SBHashFunction;
using SBMAC;
using SBBlockCipher;
using SBStreamCipher;
using SBASN1Tree;
using SBASN1;
using SBPKCS7Utils;
using SBMath;
using SBDSAConsts;
using SBDSAUtils;
using SBRSAKeyStorage;
using SBRSA;
using SBRSAConsts;
using SBDH;
using SBECUtils;
using SBECC;
using SBX509;
using SBCRL;
using SBPEM;
using SBTypes;
using SBStringUtils;
using SBOCSPCommon;
using SBOCSPClient;
using SBHTTPClient;
using SBKeyStorage;
using SBKeyMaterial;
using SBCustomCertStorage;
using SBHTTPConnectionManager;
using SBTSPCommon;
using SBTSPClient;
using SBX509Extensions;
using SBSymmetricCrypto;
using SBWinCertStorage;
using SBEncryptionUtils;
using SBCMSUtils;
using SBBinaryTreeUtils;
using SBServerCertValidation;
using SBCustomLog;
using SBLDAPTypes;
using SBLDAPConfig;
using SBLDAP;
using SBDNSStorage;


namespace SBPKCS7
{
	public class __Global
	{
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x01";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_SIGNED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x02";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_ENVELOPED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x03";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x04";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_DIGESTED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x05";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_ENCRYPTED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x07\x06";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_AUTHENTICATED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x09\x10\x01\x02";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_COMPRESSED_DATA = "\x2A\x86\x48\x86\xF7\x0D\x01\x09\x10\x01\x09";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_AUTH_ENVELOPED_DATA = "\x2A\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x17";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_TIMESTAMPED_DATA = "\x2A\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x1B";
		public static readonly SBConstants.TByteArrayConst SB_OID_PKCS7_COMPRESSION_ZLIB = "\x2B\x06\x01\x04\x01\x82\x37\x11\x01";
		/// <summary>
		/// Validates a ContentInfo (SEQUENCE of an OID and an optional [0] wrapper) and copies its
		/// content into the caller's Buffer, with Size as the capacity on entry and the written
		/// length on exit; returns false on any structural mismatch or when Buffer is too small.
		/// </summary>
		public static bool ProcessContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, ref byte[] Buffer, ref int Size, ref byte[] ContentType)
		{
			bool Result = false;
			if (Tag.TagId != 0x30)
				return Result;
			if (Tag.Count < 1 || Tag.Count > 2)
				return Result;
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 0x06)
				return Result;
			// The returned ContentType is the OID tag's own Content array, and it is assigned
			// before the [0] checks, so it is set even when the method later returns false.
			ContentType = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0))).Content;
			if (Tag.Count == 2)
			{
				if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 0xA0)
					return Result;
				if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).Count < 1)
					return Result;
				// A primitive inner tag has its content bytes copied directly; only the capacity
				// check stands between it and the copy.
				if (!((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0).IsConstrained)
				{
					int LenSize = Size;
					int LenContent = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content != null ? ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content.Length : 0;
					// Example: Size 10 and a 16-byte content set Size to 16 and return false, so
					// the caller can grow Buffer to 16 bytes and call again; a null Content counts
					// as length 0 and always fits.
					if (LenSize < LenContent)
					{
						Size = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content != null ? ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content.Length : 0;
						Result = false;
					}
					else
					{
						Size = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content != null ? ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content.Length : 0;
						SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Content, 0, Buffer, 0, Size);
						Result = true;
					}
				}
				else
				{
					// A constructed tag numbered 4 (a chunked OCTET STRING) saves only its
					// content, while any other constructed value is saved with its own tag and
					// length; either way the callee decides success and the final Size.
					if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0)).TagNum == 0x04)
						Result = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveContentToBuffer(ref Buffer, ref Size);
					else
						Result = ((SBASN1Tree.TElASN1CustomTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveToBuffer(ref Buffer, ref Size);
				}
			}
			else
			{
				// With no [0] field the ContentInfo carries no content, which counts as success
				// with zero bytes.
				Size = 0;
				Result = true;
			}
			return Result;
		}
		/// <summary>
		/// Same ContentInfo validation as the buffer variant, but the content is fed to a PKCS7
		/// data object through AddContentPart instead of a caller buffer.
		/// </summary>
		public static bool ProcessContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, object PKCS7Data, bool ReadOnly, ref byte[] ContentType)
		{
			byte[] Buffer1 = null;
			byte[] Buffer2 = null;
			int Size, I;
			bool Result = false;
			if (Tag.TagId != 0x30)
				return Result;
			if (Tag.Count < 1 || Tag.Count > 2)
				return Result;
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 0x06)
				return Result;
			ContentType = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(0))).Content;
			if (Tag.Count == 2)
			{
				if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 0xA0)
					return Result;
				if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).Count < 1)
					return Result;
				if (!((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0).IsConstrained)
				{
					// For primitive content the tag's DataSource is passed on rather than a copied
					// array, and a signed-data target is marked as non-multipart.
					if (PKCS7Data is TElPKCS7AuthenticatedData)
						((TElPKCS7AuthenticatedData)(PKCS7Data)).AddContentPart(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).DataSource);
					else if (PKCS7Data is TElPKCS7SignedData)
					{
						((TElPKCS7SignedData)(PKCS7Data)).FIsMultipart = false; 
						((TElPKCS7SignedData)(PKCS7Data)).AddContentPart(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).DataSource);
					}
					else if (PKCS7Data is TElPKCS7DigestedData)
					{
						// A digested-data target is rejected here, even though the ContentInfo
						// itself passed validation.
						Result = false; 
						return Result;
					}
					// Targets of any other type receive no content, yet the call still reports
					// success.
					Result = true;
				}
				else
				{
					// In read-only mode each chunk of a constructed OCTET STRING becomes a
					// separate content part instead of being merged into one buffer.
					if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0)).TagNum == 0x04 && ReadOnly)
					{
						I = 0;
						// The do-while visits I = 0 through Count - 1; the enclosing if keeps it
						// from running when there are no chunks, since the post-increment test
						// would otherwise skip past the end.
						if (I <= ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Count - 1)
						{
							do
							{
								if (PKCS7Data is TElPKCS7AuthenticatedData)
									((TElPKCS7AuthenticatedData)(PKCS7Data)).AddContentPart(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).GetField(I))).DataSource);
								else if (PKCS7Data is TElPKCS7SignedData)
								{
									((TElPKCS7SignedData)(PKCS7Data)).FIsMultipart = true; 
									((TElPKCS7SignedData)(PKCS7Data)).AddContentPart(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).GetField(I))).DataSource);
								}
							}
							while (I++ != ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).Count - 1);
						}
					}
					else
					{
						// Buffer2 gets the full encoding of the inner tag, using the two-call
						// pattern: the first SaveToBuffer with Size 0 gives the length the buffer
						// is then sized to, and the second fills it.
						Size = 0;
						((SBASN1Tree.TElASN1CustomTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveToBuffer(ref Buffer2, ref Size);
						SBUtils.__Global.SetLength(ref Buffer2, Size);
						((SBASN1Tree.TElASN1CustomTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveToBuffer(ref Buffer2, ref Size);
						SBUtils.__Global.SetLength(ref Buffer2, Size);
						// For a chunked OCTET STRING, Buffer1 holds the merged chunk contents; for
						// any other constructed tag it is a copy of the full encoding, so Size is
						// the length of whichever buffer was built last.
						if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0)).TagNum == 0x04)
						{
							Size = 0;
							((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveContentToBuffer(ref Buffer1, ref Size);
							SBUtils.__Global.SetLength(ref Buffer1, Size);
							((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1))).GetField(0))).SaveContentToBuffer(ref Buffer1, ref Size);
							SBUtils.__Global.SetLength(ref Buffer1, Size);
						}
						else
							Buffer1 = (byte[])(SBUtils.__Global.CloneArray(Buffer2));
						// Signed-data targets also keep a copy of the full encoding in
						// FRawMultipartContent and are marked multipart, whatever the inner tag's
						// number.
						if (PKCS7Data is TElPKCS7AuthenticatedData)
							((TElPKCS7AuthenticatedData)(PKCS7Data)).AddContentPart(Buffer1, 0, Size);
						else if (PKCS7Data is TElPKCS7SignedData)
						{
							((TElPKCS7SignedData)(PKCS7Data)).AddContentPart(Buffer1, 0, Size); 
							((TElPKCS7SignedData)(PKCS7Data)).FRawMultipartContent = (byte[])(SBUtils.__Global.CloneArray(Buffer2)); 
							((TElPKCS7SignedData)(PKCS7Data)).FIsMultipart = true;
						}
						else if (PKCS7Data is TElPKCS7DigestedData)
						{
							Result = false; 
							return Result;
						}
						SBUtils.__Global.ReleaseArray(ref Buffer1);
						SBUtils.__Global.ReleaseArray(ref Buffer2);
					}
					Result = true;
				}
			}
			else
			{
				Size = 0;
				Result = true;
			}
			return Result;
		}
		/// <summary>
		/// State shared by reference among the SignerInfo parsing helpers: Sz is the size scratch
		/// for two-call encodings, Buf the scratch encoding buffer, and SignerInfo the object being
		/// filled.
		/// </summary>
		private struct PKCS7ProcessSignerInfo_LN
		{
			public int Sz;
			public byte[] Buf;
			public TElPKCS7Signer SignerInfo;
		}
		/// <summary>
		/// Aliases of the TSBPKCS7ContentType members so callers of this class can use the names
		/// without qualifying them.
		/// </summary>
		public const TSBPKCS7ContentType ctData = TSBPKCS7ContentType.ctData;
		public const TSBPKCS7ContentType ctSignedData = TSBPKCS7ContentType.ctSignedData;
		public const TSBPKCS7ContentType ctEnvelopedData = TSBPKCS7ContentType.ctEnvelopedData;
		public const TSBPKCS7ContentType ctSignedAndEnvelopedData = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
		public const TSBPKCS7ContentType ctDigestedData = TSBPKCS7ContentType.ctDigestedData;
		public const TSBPKCS7ContentType ctEncryptedData = TSBPKCS7ContentType.ctEncryptedData;
		public const TSBPKCS7ContentType ctAuthenticatedData = TSBPKCS7ContentType.ctAuthenticatedData;
		public const TSBPKCS7ContentType ctCompressedData = TSBPKCS7ContentType.ctCompressedData;
		public const TSBPKCS7ContentType ctTimestampedData = TSBPKCS7ContentType.ctTimestampedData;
		public const TSBPKCS7ContentType ctAuthEnvelopedData = TSBPKCS7ContentType.ctAuthEnvelopedData;
		public const TSBPKCS7ContentType ctUnknown = TSBPKCS7ContentType.ctUnknown;
		/// <summary>
		/// Builds a SignerInfo SEQUENCE in Tag from Signer's fields; it also overwrites
		/// Signer.FVersion to match the identifier form it writes.
		/// </summary>
		public static void SaveSignerInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7Signer Signer)
		{
			int I;
			SBASN1Tree.TElASN1SimpleTag Simple;
			SBASN1Tree.TElASN1ConstrainedTag Constrained;
			Tag.TagId = 0x30;
			I = Tag.AddField(false);
			Simple = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(I)));
			Simple.TagId = 0x02;
			// The version follows the signer identifier form: 1 for issuer and serial number, 3
			// for anything else, which is written as a subject key identifier.
			if (Signer.FIssuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber)
				Signer.FVersion = 1;
			else
				Signer.FVersion = 3;
			Simple.Content = SBUtils.__Global.GetByteArrayFromByte((byte)(Signer.FVersion));
			if (Signer.FVersion == 1)
			{
				I = Tag.AddField(true);
				Constrained = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(I)));
				SaveIssuerAndSerialNumber(Constrained, Signer.FIssuer);
			}
			else
			{
				// Tag 0x80 is the primitive context-specific [0] form that ProcessSignerInfo
				// recognises as a subject key identifier.
				I = Tag.AddField(false);
				Simple = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(I)));
				Simple.TagId = 0x80;
				Simple.Content = (byte[])(Signer.FIssuer.SubjectKeyIdentifier);
			}
			I = Tag.AddField(true);
			Constrained = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(I)));
			// The digest algorithm is written without parameters, and its last argument is fixed
			// to true, the position where the signature algorithm passes
			// FWriteNullInDigestEncryptionAlgID.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Constrained, Signer.FDigestAlgorithm, null, 0, true);
			if (Signer.FAuthenticatedAttributes.Count > 0)
			{
				I = Tag.AddField(true);
				Constrained = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(I)));
				// SaveAttributes builds the set with tag 0x31, and the tag is then changed to [0],
				// the implicit tag SignerInfo uses for authenticated attributes.
				SBPKCS7Utils.__Global.SaveAttributes(Constrained, Signer.FAuthenticatedAttributes, 0x31);
				Constrained.TagId = 0xA0;
			}
			I = Tag.AddField(true);
			Constrained = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(I)));
			// FWriteNullInDigestEncryptionAlgID is the flag ProcessSignerInfo derives from whether
			// the parsed AlgorithmIdentifier had a parameters field, so a parsed signer is written
			// back in the same shape.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Constrained, Signer.FDigestEncryptionAlgorithm, Signer.FDigestEncryptionAlgorithmParams, 0, Signer.FWriteNullInDigestEncryptionAlgID);
			I = Tag.AddField(false);
			Simple = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(I)));
			Simple.TagId = 0x04;
			// The signature bytes are cloned, so later changes to the tag do not reach
			// Signer.FEncryptedDigest.
			Simple.Content = (byte[])(SBUtils.__Global.CloneArray(Signer.FEncryptedDigest));
			if (Signer.FUnauthenticatedAttributes.Count > 0)
			{
				I = Tag.AddField(true);
				Constrained = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(I)));
				// Unauthenticated attributes are written only when present and are tagged [1],
				// matching the 0xA1 test in ProcessSignerInfo.
				SBPKCS7Utils.__Global.SaveAttributes(Constrained, Signer.FUnauthenticatedAttributes, 0x31);
				Constrained.TagId = 0xA1;
			}
		}
		/// <summary>
		/// Parses a SignerInfo tag into SignerInfo and returns 0 on success or a nonzero error
		/// code. Field positions shift by one when the optional [0] attributes are present. Along
		/// the way each parsed field's encoding is appended to FArchivalEncodedValue.
		/// </summary>
		public static int ProcessSignerInfo(SBASN1Tree.TElASN1CustomTag Tag, TElPKCS7Signer SignerInfo)
		{
			PKCS7ProcessSignerInfo_LN coro = new PKCS7ProcessSignerInfo_LN();
			
			int Result;
			
			SBPKCS7Utils.TElPKCS7Attributes Attributes1;
			
			coro.SignerInfo = SignerInfo;
			// Clearing first keeps values from an earlier parse from lingering in fields this
			// parse does not reach.
			ClearSignerInfo(ref coro);
			coro.Sz = 0;
			// Two-call encoding: the first SaveToBuffer with Sz 0 gives the length used to size
			// Buf, and the second writes into it.
			Tag.SaveToBuffer(ref coro.Buf, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.Buf, coro.Sz);
			Tag.SaveToBuffer(ref coro.Buf, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.Buf, coro.Sz);
			// FEncodedValue holds the whole tag's encoding and is set before any validation, so it
			// is filled even when the tag is later rejected.
			coro.SignerInfo.FEncodedValue = (byte[])(SBUtils.__Global.CloneArray(coro.Buf));
			coro.SignerInfo.FAuthenticatedAttributes.Count = 0;
			coro.SignerInfo.FUnauthenticatedAttributes.Count = 0;
			coro.SignerInfo.FArchivalEncodedValue = (byte[])(SBUtils.__Global.EmptyArray());
			if (!Tag.IsConstrained || Tag.TagId != 0x30)
			{
				Result = 7699;
				return Result;
			}
			// At least five fields are needed: version, signer identifier, digest algorithm,
			// signature algorithm and signature; this also guarantees that field 3 exists for the
			// attribute test below.
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).Count < 5)
			{
				Result = 7699;
				return Result;
			}
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0).IsConstrained || ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0).TagId != 0x02)
			{
				Result = 7699;
				return Result;
			}
			// The version must encode as 0, 1 or 3 or the error is 7698; the value read is not
			// stored, because FVersion is set from the identifier form below.
			if (!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0))).Content, SBUtils.__Global.GetByteArrayFromByte((byte)1)) && !SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0))).Content, SBUtils.__Global.GetByteArrayFromByte((byte)3)) && !SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0))).Content, SBUtils.__Global.GetByteArrayFromByte((byte)0)))
			{
				Result = 7698;
				return Result;
			}
			// Each accepted field's encoding is appended to FArchivalEncodedValue in field order,
			// so after a full parse it holds every field except the unauthenticated attributes.
			PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0));
			coro.Sz = 0;
			Tag.SaveToBuffer(ref coro.SignerInfo.FContent, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.SignerInfo.FContent, coro.Sz);
			Tag.SaveToBuffer(ref coro.SignerInfo.FContent, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.SignerInfo.FContent, coro.Sz);
			// Issuer and serial object
			Result = -1;
			// A SEQUENCE here is an issuer and serial number (version 1); a primitive [0] is a
			// subject key identifier (version 3); any other form leaves Result at -1, which is
			// returned as the error.
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1).CheckType(0x30, true))
			{
				coro.SignerInfo.FVersion = 1;
				Result = ProcessIssuerAndSerialNumber(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1), coro.SignerInfo.FIssuer);
			}
			else if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1).CheckType(0x80, false))
			{
				coro.SignerInfo.FVersion = 3;
				// The subject key identifier is the tag's own Content array, stored without a
				// copy.
				coro.SignerInfo.FIssuer.SubjectKeyIdentifier = ((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1))).Content;
				coro.SignerInfo.FIssuer.IssuerType = SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier;
				Result = 0;
			}
			if (Result != 0)
				return Result;
			PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1));
			// digestAlgorithm
			Result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(2), ref coro.SignerInfo.FDigestAlgorithm, ref coro.SignerInfo.FDigestAlgorithmParams, false);
			// Parameters of the digest algorithm go to FDigestAlgorithmParams, which
			// SaveSignerInfo does not write back.
			if (Result != 0)
				return Result;
			PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(2));
			// authenticatedAttributes
			int ret3=3;
			// ret3 is the index of the next field to read; it starts at 3 and moves past the [0]
			// attributes only when they are present.
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).IsConstrained && ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).TagId == 0xA0)
			{
				Result = SBPKCS7Utils.__Global.ProcessAttributes(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(3), coro.SignerInfo.FAuthenticatedAttributes);
				if (Result != 0)
					return Result;
				coro.Sz = 0;
				// The raw authenticated attributes are re-encoded into
				// FAuthenticatedAttributesPlain with the two-call pattern after the buffer is
				// reset to empty.
				SBUtils.__Global.SetLength(ref coro.SignerInfo.FAuthenticatedAttributesPlain, coro.Sz);
				((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(3).SaveToBuffer(ref coro.SignerInfo.FAuthenticatedAttributesPlain, ref coro.Sz);
				SBUtils.__Global.SetLength(ref coro.SignerInfo.FAuthenticatedAttributesPlain, coro.Sz);
				((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(3).SaveToBuffer(ref coro.SignerInfo.FAuthenticatedAttributesPlain, ref coro.Sz);
				// The first byte, the tag, is changed from the [0] tag to the SET tag 0x31, the
				// form in which CMS signs authenticated attributes.
				coro.SignerInfo.FAuthenticatedAttributesPlain[0] = 0x31;
				// A sorted copy of the attributes is also encoded, so the signer keeps both the
				// received order and the lexicographic order, each starting with the SET tag.
				Attributes1 = new SBPKCS7Utils.TElPKCS7Attributes();
				try
				{
					coro.SignerInfo.FAuthenticatedAttributes.Copy(Attributes1);
					Attributes1.SortLexicographically();
					coro.Sz = 0;
					SBUtils.__Global.SetLength(ref coro.SignerInfo.FSortedAuthenticatedAttributesPlain, coro.Sz);
					Attributes1.SaveToBuffer(ref coro.SignerInfo.FSortedAuthenticatedAttributesPlain, ref coro.Sz);
					SBUtils.__Global.SetLength(ref coro.SignerInfo.FSortedAuthenticatedAttributesPlain, coro.Sz);
					Attributes1.SaveToBuffer(ref coro.SignerInfo.FSortedAuthenticatedAttributesPlain, ref coro.Sz);
					coro.SignerInfo.FSortedAuthenticatedAttributesPlain[0] = 0x31;
				}
				finally
				{
					// The temporary attribute list is freed whether or not sorting or encoding
					// throws.
					Object AttributesObject = Attributes1;SBUtils.__Global.FreeAndNil(ref AttributesObject); Attributes1 = (SBPKCS7Utils.TElPKCS7Attributes)AttributesObject;
				}
				ret3 = ret3+1;
				PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(3));
			}
			// digestEncryptionAlgorithm
			Result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3), ref coro.SignerInfo.FDigestEncryptionAlgorithm, ref coro.SignerInfo.FDigestEncryptionAlgorithmParams, false);
			// Example: with attributes, field 4 is the signature algorithm and field 5 the
			// signature; without them, fields 3 and 4.
			if (Result != 0)
				return Result;
			// More than one child means the AlgorithmIdentifier had a parameters field, such as
			// NULL; SaveSignerInfo uses this to reproduce it.
			coro.SignerInfo.FWriteNullInDigestEncryptionAlgID = ((SBASN1Tree.TElASN1ConstrainedTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3))).Count > 1;
			PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3));
			ret3 = ret3+1;
			// With attributes present, the five-field minimum does not ensure a signature field
			// exists, so the index is checked against Count here.
			if (ret3 >= ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).Count)
			{
				Result = 7699;
				return Result;
			}
			// encryptedDigest
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).IsConstrained || ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).TagId != 0x04)
			{
				Result = 7699;
				return Result;
			}
			// The signature is the tag's own Content array, stored without cloning.
			coro.SignerInfo.FEncryptedDigest = (byte[])(((SBASN1Tree.TElASN1SimpleTag)(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3))).Content);
			PKCS7ProcessSignerInfo_SetPlainText(ref coro, ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3));
			// unauthenticatedAttributes
			ret3 = ret3+1;
			// Unauthenticated attributes are optional, so running out of fields here is success.
			if (ret3 >= ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).Count)
			{
				Result = 0;
				return Result;
			}
			// A trailing field that is not a constructed [1] is ignored without error.
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).IsConstrained && ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3).TagId == 0xA1)
			{
				Result = SBPKCS7Utils.__Global.ProcessAttributes(((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(ret3), coro.SignerInfo.FUnauthenticatedAttributes);
				if (Result != 0)
					return Result;
			}
			// Only this success path releases the scratch buffer; FArchivalEncodedValue already
			// holds copies of what it collected.
			SBUtils.__Global.ReleaseArray(ref coro.Buf);
			Result = 0;
			return Result;
		}
		/// <summary>
		/// A zero code means success and does nothing; any other code is thrown as EElPKCS7Error
		/// with the code passed both as the error number and as the argument for the %d in
		/// sPKCS7Error.
		/// </summary>
		public static void RaisePKCS7Error(int ErrorCode)
		{
			if (ErrorCode != 0)
				throw new EElPKCS7Error(ErrorCode, sPKCS7Error, ErrorCode);
		}
		public __Global()
        {
        }
        internal const string sPKCS7Error = "PKCS#7 error #%d";
		/// <summary>
		/// Writes Issuer as a SEQUENCE of a Name and a serial-number INTEGER; the Name is a
		/// SEQUENCE of SETs, each holding SEQUENCEs of an OID and a value.
		/// </summary>
		internal static void SaveIssuerAndSerialNumber(SBASN1Tree.TElASN1ConstrainedTag Tag, SBPKCS7Utils.TElPKCS7Issuer Issuer)
		{
			int I, prevGroup;
			SBASN1Tree.TElASN1ConstrainedTag Constrained1, Constrained2, Constrained3;
			SBASN1Tree.TElASN1SimpleTag Simple;
			
			Tag.TagId = 0x30;
			Constrained1 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
			Constrained1.TagId = 0x30;
			prevGroup = -1;
			Constrained2 = null;
			// Consecutive entries with the same group number share one SET. Example: groups 0, 1,
			// 1, 2 give three SETs, the second holding two pairs; a group number that reappears
			// after a different one starts a new SET.
			for (I = 0; I <= Issuer.Issuer.Count - 1; I++)
			{
				if (Issuer.Issuer.get_Groups(I) != prevGroup || Constrained2 == null)
				{
					Constrained2 = (((SBASN1Tree.TElASN1ConstrainedTag)(Constrained1.GetField(Constrained1.AddField(true)))));
					Constrained2.TagId = 0x31;
					prevGroup = Issuer.Issuer.get_Groups(I);
				}
				Constrained3 = (((SBASN1Tree.TElASN1ConstrainedTag)(Constrained2.GetField(Constrained2.AddField(true)))));
				Constrained3.TagId = 0x30;
				Simple = ((SBASN1Tree.TElASN1SimpleTag)(Constrained3.GetField(Constrained3.AddField(false))));
				Simple.TagId = 0x06;
				Simple.Content = (byte[])(SBUtils.__Global.CloneArray(Issuer.Issuer.get_OIDs(I)));
				Simple = ((SBASN1Tree.TElASN1SimpleTag)(Constrained3.GetField(Constrained3.AddField(false))));
				// Each value keeps the tag recorded for it, so string types read by
				// ProcessIssuerAndSerialNumber are written back unchanged.
				Simple.TagId = Issuer.Issuer.get_Tags(I);
				Simple.Content = (byte[])(SBUtils.__Global.CloneArray(Issuer.Issuer[I]));
			}
			Simple = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			Simple.TagId = 0x02;
			Simple.Content = (byte[])(SBUtils.__Global.CloneArray(Issuer.SerialNumber));
		}
		/// <summary>
		/// Parses an IssuerAndSerialNumber into Issuer and appends one entry per name attribute; it
		/// returns 0, or 7693 on any structural mismatch. Entries appended before a failure stay in
		/// the list.
		/// </summary>
		internal static int ProcessIssuerAndSerialNumber(SBASN1Tree.TElASN1CustomTag Tag, SBPKCS7Utils.TElPKCS7Issuer Issuer)
		{
			int Result;
			SBASN1Tree.TElASN1CustomTag IandS, Container, Tag2;
			int I, J, Index;
			byte[] Buffer = null;
			byte _Tag;
			
			if (!Tag.IsConstrained || Tag.TagId != 0x30)
			{
				Result = 7693;
				return Result;
			}
			if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).Count < 2)
			{
				Result = 7693;
				return Result;
			}
			// The first field must be the issuer Name, a SEQUENCE whose children are the SETs
			// walked below.
			IandS = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(0);
			if (!(IandS.IsConstrained) || IandS.TagId != 0x30)
			{
				Result = 7693;
				return Result;
			}
			// Each SET must be non-empty and contain only SEQUENCEs of exactly two fields, an OID
			// followed by a value.
			for (I = 0; I <= ((SBASN1Tree.TElASN1ConstrainedTag)(IandS)).Count - 1; I++)
			{
				Container = ((SBASN1Tree.TElASN1ConstrainedTag)(IandS)).GetField(I);
				if (!(Container.IsConstrained) || Container.TagId != 0x31)
				{
					Result = 7693;
					return Result;
				}
				// Container contains sequences: OID and value are inside them
				if (((SBASN1Tree.TElASN1ConstrainedTag)(Container)).Count < 1)
				{
					Result = 7693;
					return Result;
				}
				for (J = 0; J <= ((SBASN1Tree.TElASN1ConstrainedTag)(Container)).Count - 1; J++)
				{
					Tag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(Container)).GetField(J);
					if (!(Tag2.IsConstrained) || Tag2.TagId != 0x30)
					{
						Result = 7693;
						return Result;
					}
					// Tag2 contains OID-Value pair
					if (((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).Count != 2)
					{
						Result = 7693;
						return Result;
					}
					// OID
					if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(0)).IsConstrained || (((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(0)).TagId != 0x06)
					{
						Result = 7693;
						return Result;
					}
					// A constructed value is kept as its full re-encoding, two-call style, and
					// recorded under tag 0x04 instead of its own tag.
					if ((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(1)).IsConstrained)
					{
						Index = 0;
						SBUtils.__Global.SetLength(ref Buffer, Index);
						((SBASN1Tree.TElASN1CustomTag)((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(1)))).SaveToBuffer(ref Buffer, ref Index);
						SBUtils.__Global.SetLength(ref Buffer, Index);
						((SBASN1Tree.TElASN1CustomTag)((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(1)))).SaveToBuffer(ref Buffer, ref Index);
						_Tag = (byte)(0x04);
					}
					else
					{
						// A primitive value keeps its content array, without a copy, and its own
						// tag.
						Buffer = ((SBASN1Tree.TElASN1SimpleTag)((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(1)))).Content;
						_Tag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(1).TagId;
					}
					// Appending grows the list by one and fills the new last slot; the caller is
					// expected to clear the list first, as ProcessSignerInfo does through
					// ClearSignerInfo.
					Issuer.Issuer.Count = Issuer.Issuer.Count + 1;
					Issuer.Issuer.set_OIDs(Issuer.Issuer.Count - 1, ((SBASN1Tree.TElASN1SimpleTag)((((SBASN1Tree.TElASN1ConstrainedTag)(Tag2)).GetField(0)))).Content);
					Issuer.Issuer[Issuer.Issuer.Count - 1] = (byte[])(Buffer);
					Issuer.Issuer.set_Tags(Issuer.Issuer.Count - 1, _Tag);
					// The group is the index of the enclosing SET, which is what lets
					// SaveIssuerAndSerialNumber rebuild the same SET boundaries.
					Issuer.Issuer.set_Groups(Issuer.Issuer.Count - 1, I);
				}
			}
			// Serial number
			Tag2 = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag)).GetField(1);
			// The second field must be a primitive INTEGER; its content bytes are stored as the
			// serial number without any numeric conversion.
			if (Tag2.IsConstrained || Tag2.TagId != 0x02)
			{
				Result = 7693;
				return Result;
			}
			Issuer.SerialNumber = ((SBASN1Tree.TElASN1SimpleTag)(Tag2)).Content;
			Issuer.IssuerType = SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber;
			Result = 0;
			return Result;
		}
		/// <summary>
		/// Re-encodes one SignerInfo field into coro.Buf and appends those bytes to
		/// FArchivalEncodedValue, so repeated calls build the fields' encodings in call order.
		/// </summary>
		private static void PKCS7ProcessSignerInfo_SetPlainText(ref PKCS7ProcessSignerInfo_LN coro, SBASN1Tree.TElASN1CustomTag CustomTag)
		{
			coro.Sz = 0;
			CustomTag.SaveToBuffer(ref coro.Buf, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.Buf, coro.Sz);
			CustomTag.SaveToBuffer(ref coro.Buf, ref coro.Sz);
			SBUtils.__Global.SetLength(ref coro.Buf, coro.Sz);
			coro.SignerInfo.FArchivalEncodedValue = (byte[])(SBUtils.__Global.SBConcatArrays(coro.SignerInfo.FArchivalEncodedValue, coro.Buf));
		}
		/// <summary>
		/// Appends to FArchivalEncodedValue the encoding of AttrOID as an OID tag, then the
		/// encoding of a copy of AttrValue as content under the SET tag 0x31; coro.Sz is reused as
		/// the size scratch.
		/// </summary>
		private static void PKCS7ProcessSignerInfo_AddPair(ref PKCS7ProcessSignerInfo_LN coro, byte[] AttrOID, byte[] AttrValue)
		{
			SBASN1Tree.TElASN1SimpleTag TempTag;
			byte[] TempArray = null;
			
			TempTag = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
			try
			{
				TempTag.Content = (byte[])(AttrOID);
				TempTag.TagId = 0x06;
				coro.Sz = 0;
				TempTag.SaveToBuffer(ref TempArray, ref coro.Sz);
				SBUtils.__Global.SetLength(ref TempArray, coro.Sz);
				TempTag.SaveToBuffer(ref TempArray, ref coro.Sz);
				SBUtils.__Global.SetLength(ref TempArray, coro.Sz);
				coro.SignerInfo.FArchivalEncodedValue = (byte[])(SBUtils.__Global.SBConcatArrays(coro.SignerInfo.FArchivalEncodedValue, TempArray));
				TempTag.Content = (byte[])(SBUtils.__Global.CloneArray(AttrValue));
				TempTag.TagId = 0x31;
				coro.Sz = 0;
				TempTag.SaveToBuffer(ref TempArray, ref coro.Sz);
				SBUtils.__Global.SetLength(ref TempArray, coro.Sz);
				TempTag.SaveToBuffer(ref TempArray, ref coro.Sz);
				SBUtils.__Global.SetLength(ref TempArray, coro.Sz);
				coro.SignerInfo.FArchivalEncodedValue = (byte[])(SBUtils.__Global.SBConcatArrays(coro.SignerInfo.FArchivalEncodedValue, TempArray));
				SBUtils.__Global.ReleaseArray(ref TempArray);
			}
			finally
			{
				// The temporary tag is freed even if an encoding step throws.
				Object TempObject = TempTag;SBUtils.__Global.FreeAndNil(ref TempObject); TempTag = (SBASN1Tree.TElASN1SimpleTag)(TempObject);
			}
		}
		/// <summary>
		/// Resets every parsed field of the signer to an empty array or zero count, so a failed
		/// parse leaves no data from an earlier one in those fields.
		/// </summary>
		private static void ClearSignerInfo(ref PKCS7ProcessSignerInfo_LN coro)
		{
			coro.SignerInfo.FVersion = 0;
			coro.SignerInfo.FIssuer.Issuer.Clear();
			coro.SignerInfo.FIssuer.SerialNumber = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FIssuer.SubjectKeyIdentifier = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FDigestAlgorithm = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FDigestAlgorithmParams = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FAuthenticatedAttributes.Count = 0;
			coro.SignerInfo.FUnauthenticatedAttributes.Count = 0;
			coro.SignerInfo.FDigestEncryptionAlgorithm = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FDigestEncryptionAlgorithmParams = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FEncryptedDigest = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FAuthenticatedAttributesPlain = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FSortedAuthenticatedAttributesPlain = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FContent = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FEncodedValue = (byte[])(SBUtils.__Global.EmptyArray());
			coro.SignerInfo.FArchivalEncodedValue = (byte[])(SBUtils.__Global.EmptyArray());
		}
	}
}
