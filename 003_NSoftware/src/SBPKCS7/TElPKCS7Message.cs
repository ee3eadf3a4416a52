/*
 * Reads and writes PKCS#7/CMS messages by translating between an ASN.1 tag tree held in FMessage
 * and one typed content object per supported content type. Loading (LoadFromBuffer or
 * LoadFromStream) clears earlier state and parses the bytes into FMessage. ProcessMessage then
 * unwraps the outer ContentInfo, matches its OID and passes the inner tag to the matching Process*
 * routine, which checks the field order, fills the content object and returns 0 or an ERROR_*
 * code. Saving (SaveToBuffer or SaveToStream) clears FMessage, lets SaveMessage rebuild a
 * ContentInfo from ContentType and the matching Save* routine, and then serializes the tree. The
 * content objects are created once in the constructor and reused by every load and save, and
 * FUseUndefSize is shared by both directions.
 */
using System;

using System.IO;

using SBUtils;

using SBASN1;
using SBASN1Tree;
using SBASN1Common;

using System.Runtime.InteropServices;// Marshalling.

using SBX509;
using SBPKCS10;

using SBBlowfish;
using SBRSA;
using SBDSA;
using SBECC;

using SBCustomCertStorage;
using SBPEM;

using System.Collections;

using SBLists;

using SBRDN;

using SBConstants;

using System.Diagnostics;// Debugger

using System.Text;// Encoding


using SBCryptoProv;

using System.Collections.Generic; //List

using SBBaseClasses;

using SBCRL;
using SBCRLStorage;
using SBOCSPClient;
using SBOCSPStorage;
using SBAlgorithmIdentifier;

using static SBUtils.__Global;
using static SBASN1Tree.__Global;
using static SBBaseClasses.__Global;
using static SBPKCS7.__Global;

namespace SBPKCS7
{
	/// <summary>
	/// Holds one message as a tag tree plus typed content objects; only the content object matching
	/// FContentType is meaningful after a load or used by a save.
	/// </summary>
	public class TElPKCS7Message : TSBDisposableBase
	{
		/// <summary>
		/// Identifier octets of the ASN.1 tags checked and written here: universal BOOLEAN,
		/// INTEGER, OCTET STRING, OBJECT IDENTIFIER, UTF8String, IA5String, SEQUENCE and SET, 36
		/// (0x24) for a constructed OCTET STRING, 128 for a primitive context-specific [0] and 160
		/// to 163 for constructed context-specific [0] to [3].
		/// </summary>
		private const byte ASN1BOOL = 1;
		private const byte ASN1INT = 2;
		private const byte ASN1OCT = 4;
		private const byte ASN1OID = 6;
		private const byte ASN1UTF8STRING = 12;
		private const byte ASN1IA5STRING = 22;
		private const byte ASN1OCT_CONSTRUCTED = 36;
		private const byte ASN1SEQ = 48;
		private const byte ASN1SET = 49;
		private const byte ASN1IMPLICIT0 = 128;
		/// <summary>
		/// Shares the value 128 with ASN1IMPLICIT0 but is used as a length octet: 0x80 after a tag
		/// id marks indefinite length, which hbv writes and closes with a pair of zero bytes.
		/// </summary>
		private const byte ASN1_UNDEF_SIZE_FLAG = 128;
		private const byte ASN1CONSTR0 = 160;
		private const byte ASN1CONSTR1 = 161;
		private const byte ASN1CONSTR2 = 162;
		private const byte ASN1CONSTR3 = 163;

		/// <summary>
		/// Return codes of the Process* and Load* methods; 0 means success, and most failures
		/// report one of these numbers instead of throwing.
		/// </summary>
		private const int ERROR_INVALID_ASN_DATA = 7681;
		private const int ERROR_NO_DATA = 7682;
		private const int ERROR_INVALID_CONTENT_INFO = 7683;
		private const int ERROR_UNKNOWN_DATA_TYPE = 7684;
		private const int ERROR_INVALID_DATA = 7685;
		private const int ERROR_INVALID_ENVELOPED_DATA = 7686;
		private const int ERROR_UNSUPPORTED_ENVELOPED_DATA_VERSION = 7687;
		private const int ERROR_INVALID_ENCRYPTED_CONTENT_INFO = 7688;
		private const int ERROR_INVALID_RECIPIENT_INFOS = 7689;
		private const int ERROR_INVALID_RECIPIENT_INFO = 7690;
		private const int ERROR_UNSUPPORTED_RECIPIENT_INFO_VERSION = 7691;
		private const int ERROR_INVALID_ENCRYPTED_KEY = 7692;
		private const int ERROR_INVALID_SIGNED_DATA = 7695;
		private const int ERROR_UNSUPPORTED_SIGNED_DATA_VERSION = 7696;
		private const int ERROR_INVALID_SIGNER_INFOS = 7697;
		private const int ERROR_NO_SIGNER_LIST = 7700;
		private const int ERROR_INVALID_DIGESTED_DATA = 7702;
		private const int ERROR_UNSUPPORTED_DIGESTED_DATA_VERSION = 7703;
		private const int ERROR_INVALID_ENCRYPTED_DATA = 7704;
		private const int ERROR_UNSUPPORTED_ENCRYPTED_DATA_VERSION = 7705;
		private const int ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA = 7706;
		private const int ERROR_UNSUPPORTED_SIGNED_AND_ENVELOPED_DATA_VERSION = 7707;
		private const int ERROR_INVALID_AUTHENTICATED_DATA = 7708;
		private const int ERROR_UNSUPPORTED_AUTHENTICATED_DATA_VERSION = 7709;
		private const int ERROR_INVALID_COMPRESSED_DATA = 7710;
		private const int ERROR_INVALID_COMPRESSED_CONTENT = 7711;
		private const int ERROR_INVALID_TIMESTAMPED_DATA = 7712;
		private const int ERROR_UNSUPPORTED_TIMESTAMPED_DATA_VERSION = 7713;
		private const int ERROR_MESSAGE_TOO_LARGE = 7715;
		private const int ERROR_INVALID_AUTH_ENVELOPED_DATA = 7716;
		private const int ERROR_UNSUPPORTED_AUTH_ENVELOPED_DATA_VERSION = 7717;
		private const int ERROR_INVALID_ORIGINATOR_INFO = 7718;
		
		/// <summary>
		/// Tag tree of the whole message; loading fills it, saving clears and rebuilds it, and its
		/// ReadOnly flag is passed on when SignedData and AuthenticatedData content is attached.
		/// </summary>
		private TElASN1ConstrainedTag FMessage;
		
		/// <summary>
		/// Set on load from the ContentInfo OID. With FNoOuterContentInfo it must be set by the
		/// caller beforehand, since it alone then picks the parser. On save it picks the OID and
		/// the writer.
		/// </summary>
		private TSBPKCS7ContentType FContentType;
		
		/// <summary>
		/// Payload for ctData, or the whole encoded inner element (header included) for ctUnknown;
		/// SaveMessage writes it back inside the [0] wrapper.
		/// </summary>
		private byte[] FData = null;
		
		/// <summary>
		/// Read only by SaveSignedData: true puts the content straight into a primitive [0], false
		/// wraps an OCTET STRING in a constructed [0].
		/// </summary>
		private bool FUseImplicitContent;
		
		/// <summary>
		/// Indefinite-length choice for the constructed tags that the Save* routines create;
		/// defaults to true and is overwritten from the input's SignedData SEQUENCE whenever a
		/// SignedData message is parsed.
		/// </summary>
		private bool FUseUndefSize;
		
		/// <summary>
		/// Content objects, one per content type, created in the constructor and freed in Destroy;
		/// a load refills the one that matches the parsed type.
		/// </summary>
		private TElPKCS7EnvelopedData FEnvelopedData;
		
		private TElPKCS7CompressedData FCompressedData;
		
		private TElPKCS7SignedData FSignedData;
		
		private TElPKCS7DigestedData FDigestedData;
		
		private TElPKCS7EncryptedData FEncryptedData;
		
		private TElPKCS7SignedAndEnvelopedData FSignedAndEnvelopedData;
		
		private TElPKCS7AuthenticatedData FAuthenticatedData;
		
		private TElPKCS7TimestampedData FTimestampedData;

		private TElPKCS7AuthEnvelopedData FAuthEnvelopedData;

		/// <summary>
		/// When true, the first tag of the loaded tree is taken as the content itself, with no
		/// ContentInfo SEQUENCE around it, so no OID is available and FContentType decides the
		/// parser. SaveMessage does not read this flag and always writes the outer wrapper.
		/// </summary>
		private bool FNoOuterContentInfo;

		/// <summary>
		/// True by default: an unrecognized content-type OID is accepted and its content kept raw
		/// by ProcessUnknownData instead of failing with ERROR_UNKNOWN_DATA_TYPE.
		/// </summary>
		private bool FAllowUnknownContentTypes;

		/// <summary>
		/// OID bytes of an unrecognized content type, recorded on load and written back by
		/// SaveMessage when FContentType is ctUnknown.
		/// </summary>
		private byte[] FCustomContentType = null;

		#region PROTECTED

		#region METHODS

		/// <summary>
		/// Unwraps the ContentInfo in FMessage field 0 (a SEQUENCE of an OID and an explicit [0]
		/// that holds the content) and dispatches on the OID. The [0] is only checked for being
		/// constructed and non-empty, and its first child becomes InnerContent. A ContentInfo with
		/// only the OID leaves InnerContent null; ProcessData and ProcessUnknownData treat that as
		/// empty data.
		/// </summary>
		protected internal int ProcessMessage()
		{
			TElASN1CustomTag Tag, ContentType, InnerContent;

			byte[] BufOID = EmptyArray();

			int result;

			// must contain at least one tag
			if (FMessage.Count < 1)
				return ERROR_NO_DATA;

			// With the wrapper expected, field 0 must be a constructed SEQUENCE whose first
			// element is a primitive OID; anything else is ERROR_INVALID_CONTENT_INFO.
			if (!FNoOuterContentInfo)
			{
				Tag = FMessage.GetField(0);

				if (!Tag.CheckType(ASN1SEQ, true))
					return ERROR_INVALID_CONTENT_INFO;

				if ((Tag as TElASN1ConstrainedTag).Count < 1)
					return ERROR_INVALID_CONTENT_INFO;

				ContentType = (Tag as TElASN1ConstrainedTag).GetField(0);

				if (!ContentType.IsConstrained && ContentType.TagId == ASN1OID)
				{
					// contains OID
				}
				else
					return ERROR_INVALID_CONTENT_INFO;

				// The content is optional: a SEQUENCE holding only the OID leaves InnerContent
				// null.
				if ((Tag as TElASN1ConstrainedTag).Count >= 2)
				{
					InnerContent = (Tag as TElASN1ConstrainedTag).GetField(1);

					if (!InnerContent.IsConstrained)
						return ERROR_INVALID_CONTENT_INFO;
					// unwrap explicit
					if ((InnerContent as TElASN1ConstrainedTag).Count < 1)
						return ERROR_INVALID_CONTENT_INFO;

					// The explicit [0] is dropped here so that each Process* routine receives the
					// content's own tag, not the wrapper.
					InnerContent = (InnerContent as TElASN1ConstrainedTag).GetField(0);
				}
				else
					InnerContent = null;
			}
			else
			{
				// Without the wrapper there is no OID, so the chain below falls back to comparing
				// the FContentType the caller already set.
				InnerContent = FMessage.GetField(0);
				ContentType = null;
			}

			// BufOID holds the raw OID content bytes, which CompareContent tests against each
			// known content-type OID in turn.
			if (ContentType != null)
				BufOID = (ContentType as TElASN1SimpleTag).Content;
			else
				BufOID = EmptyArray();

			// Each test matches either by OID, when a ContentInfo was read, or by the preset
			// FContentType, when it was not. The first match sets FContentType and runs its
			// parser. Example: with NoOuterContentInfo true and ContentType preset to
			// ctSignedData, the data test fails because ContentType is null and FContentType
			// differs, and the signed-data test succeeds.
			if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctData)))
			{
				FContentType = TSBPKCS7ContentType.ctData;

				result = ProcessData(InnerContent);
			}
			else
			{
				if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_SIGNED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctSignedData)))
				{
					FContentType = TSBPKCS7ContentType.ctSignedData;

					result = ProcessSignedData(InnerContent);
				}
				else
				{
					if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_ENVELOPED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctEnvelopedData)))
					{
						FContentType = TSBPKCS7ContentType.ctEnvelopedData;

						result = ProcessEnvelopedData(InnerContent);
					}
					else
					{
						if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_COMPRESSED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctCompressedData)))
						{
							FContentType = TSBPKCS7ContentType.ctCompressedData;
							result = ProcessCompressedData(InnerContent);
						}
						else
						{
							if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData)))
							{
								FContentType = TSBPKCS7ContentType.ctSignedAndEnvelopedData;

								result = ProcessSignedEnvelopedData(InnerContent);
							}
							else
							{
								if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_DIGESTED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctDigestedData)))
								{
									FContentType = TSBPKCS7ContentType.ctDigestedData;

									result = ProcessDigestData(InnerContent);
								}
								else
								{
									if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_ENCRYPTED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctEncryptedData)))
									{
										FContentType = TSBPKCS7ContentType.ctEncryptedData;

										result = ProcessEncryptedData(InnerContent);
									}
									else
									{
										if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_AUTHENTICATED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctAuthenticatedData)))
										{
											FContentType = TSBPKCS7ContentType.ctAuthenticatedData;

											result = ProcessAuthenticatedData(InnerContent);
										}
										else
										{
											if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_TIMESTAMPED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctTimestampedData)))
											{
												FContentType = TSBPKCS7ContentType.ctTimestampedData;

												result = ProcessTimestampedData(InnerContent);
											}
											else
											{
												if (((ContentType != null) && (CompareContent(BufOID, SB_OID_PKCS7_AUTH_ENVELOPED_DATA))) || ((ContentType == null) && (FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)))
												{
													FContentType = TSBPKCS7ContentType.ctAuthEnvelopedData;

													result = ProcessAuthEnvelopedData(InnerContent);
												}
												else
												{
													// The OID is kept only if there was one. With no
													// wrapper and an FContentType that matches no
													// branch, FCustomContentType stays as the load's
													// Clear left it, which is empty.
													if (FAllowUnknownContentTypes)
													{
														FContentType = TSBPKCS7ContentType.ctUnknown;
														if (ContentType != null)
															FCustomContentType = BufOID;
														result = ProcessUnknownData(InnerContent);
													}
													else
														result = ERROR_UNKNOWN_DATA_TYPE;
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

		/// <summary>
		/// Copies an OCTET STRING into FData. A constructed (segmented) string is flattened through
		/// SaveContentToBuffer, and a primitive one hands over its Content. A null tag gives empty
		/// data and 0; any other tag number gives ERROR_INVALID_DATA.
		/// </summary>
		protected internal virtual int ProcessData(TElASN1CustomTag Tag)
		{
			int i;

			int result;

			if (Tag == null)
			{
				SetLength(ref FData, 0);

				return 0;
			}

			// The test uses TagNum; whether the string is segmented is decided next by
			// IsConstrained.
			if (Tag.TagNum != ASN1OCT)
				return ERROR_INVALID_DATA;

			if (Tag.IsConstrained)
			{
				// i carries the buffer size in and the needed size out: the first call with 0
				// reports the length, FData is resized to it, the second call writes into a buffer
				// of that size, and the last SetLength trims to the reported length.
				i = 0;

				(Tag as TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref i);

				SetLength(ref FData, i);

				(Tag as TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref i);

				SetLength(ref FData, i);
			}
			else
				FData = (Tag as TElASN1SimpleTag).Content;

			result = 0;
			return result;
		}

		/// <summary>
		/// Unlike ProcessData, this accepts any tag. The tag, constructed or not, is stored with
		/// its own header through SaveToBuffer.
		/// </summary>
		protected internal virtual int ProcessUnknownData(TElASN1CustomTag Tag)
		{
			int i;

			int result;

			if (Tag == null)
			{
				SetLength(ref FData, 0);

				return 0;
			}

			// Same size-then-write pair as ProcessData, but SaveToBuffer includes the tag's own
			// header, so FData holds a complete element that SaveMessage later writes without
			// adding another header.
			i = 0;

			Tag.SaveToBuffer(ref FData, ref i);

			SetLength(ref FData, i);

			Tag.SaveToBuffer(ref FData, ref i);

			SetLength(ref FData, i);

			result = 0;
			return result;
		}

		/// <summary>
		/// Parses SignedData: version INTEGER, digestAlgorithms SET, encapsulated ContentInfo
		/// SEQUENCE, optional [0] certificates, optional [1] CRLs and the SignerInfos SET; at least
		/// four fields are required. Besides filling FSignedData, it records the header bytes
		/// around the content through hbv and keeps the raw certificate and CRL blocks, so that
		/// SaveSignedData can emit them again byte for byte.
		/// </summary>
		protected internal virtual int ProcessSignedData(TElASN1CustomTag Tag)
		{
			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;

			byte[] Buf = null;
			byte[] Buf1 = null;
			byte[] Buf2 = null;

			int i, result;

			Buf = EmptyArray();

			// Cleared first so that a message without certificates or CRLs keeps no bytes from an
			// earlier load; SaveSignedData treats empty as nothing cached.
			FSignedData.FEncodedCertificates = EmptyArray();
			FSignedData.FEncodedCRLs = EmptyArray();

			
			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_SIGNED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			if (CTag.Count < 4)
				return ERROR_INVALID_SIGNED_DATA;

			if (CTag.GetField(0).IsConstrained || CTag.GetField(0).TagId != ASN1INT)
				return ERROR_INVALID_SIGNED_DATA;

			// Copies the input's length style, so a later save uses the same definite or
			// indefinite form for every tag that reads FUseUndefSize.
			FUseUndefSize = Tag.UndefSize;

			STag = CTag.GetField(0) as TElASN1SimpleTag;

			Buf = STag.Content;
			// Only the last byte of the INTEGER is read as the version, and values above 5 are
			// rejected. Example: content 03 gives version 3, and content 06 gives
			// ERROR_UNSUPPORTED_SIGNED_DATA_VERSION.
			if (Buf == null || Buf.Length < 1 || Buf[Buf.Length - 1] > 5)
				return ERROR_UNSUPPORTED_SIGNED_DATA_VERSION;

			FSignedData.FVersion = Buf[Buf.Length - 1];

			// The digest algorithm SET is only checked for shape here; SaveSignedData builds it
			// again from the signers' digest algorithms.
			if (!CTag.GetField(1).IsConstrained || CTag.GetField(1).TagId != ASN1SET)
				return ERROR_INVALID_SIGNED_DATA;

			
			if (!CTag.GetField(2).IsConstrained || CTag.GetField(2).TagId != ASN1SEQ)
				return ERROR_INVALID_SIGNED_DATA;

			// Content parts from a previous load are dropped before ProcessContentInfo attaches
			// the new ones and returns the content-type OID in Buf.
			SignedData.ClearContentParts();
			if (!__Global.ProcessContentInfo(CTag.GetField(2) as TElASN1ConstrainedTag, SignedData, FMessage.ReadOnly, ref Buf))
				return ERROR_INVALID_SIGNED_DATA;

			SignedData.ContentType = Buf;
			// hbv resets Buf as an out parameter, so the content type must be stored before this
			// call. It returns the header bytes before and after the content and a definite-length
			// form of the prefix; SaveSignedData uses these to put a raw payload back in place.
			hbv(CTag.GetField(2) as TElASN1ConstrainedTag, ref Buf1, ref Buf2, ref Buf);

			FSignedData.FEnvelopedContentPrefix = Buf1;
			FSignedData.FEnvelopedContentPostfix = Buf2;
			FSignedData.FEnvelopedContentPrefixDER = Buf;


			// Field 3 may be certificates [0], CRLs [1] or the SignerInfos SET. Each Count test
			// makes sure that one more field remains for the signer infos. Example: six fields
			// (version, digests, content, [0], [1], SET) take the path [0], then [1], then signer
			// infos at field 5.
			if ((CTag.GetField(3).IsConstrained) && (CTag.GetField(3).TagId == ASN1CONSTR0) && (CTag.Count > 4))
			{
				// ProcessCertificates clears FCertStorage and loads each certificate; the whole
				// [0] element, header included, is also kept in FEncodedCertificates.
				try
				{
					ProcessCertificates(CTag.GetField(3) as TElASN1ConstrainedTag, FSignedData.FCertStorage);

					i = 0;
					CTag.GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref i);
					SetLength(ref FSignedData.FEncodedCertificates, i);
					CTag.GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref i);
					SetLength(ref FSignedData.FEncodedCertificates, i);
				}
				catch (Exception E)
				{
					// DefaultExceptionHandler decides whether the exception is rethrown; if it is
					// not, the parse ends with ERROR_INVALID_SIGNED_DATA.
					if (DefaultExceptionHandler(E, ""))
						throw;

					result = ERROR_INVALID_SIGNED_DATA;
					return result;
				}

				// After the certificates, field 4 is either [1] CRLs, in which case the signer
				// infos must be field 5, or the signer info SET itself.
				if ((CTag.GetField(4).IsConstrained) && (CTag.GetField(4).TagId == ASN1CONSTR1) && (CTag.Count > 5))
				{
					try
					{
						// ProcessCRLs also sends OCSP responses found in the [1] block to
						// FOCSPStorage, and the raw [1] element is kept in FEncodedCRLs.
						ProcessCRLs(CTag.GetField(4) as TElASN1ConstrainedTag, FSignedData.FCRLStorage, FSignedData.FOCSPStorage);

						i = 0;
						CTag.GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref i);
						SetLength(ref FSignedData.FEncodedCRLs, i);
						CTag.GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref i);
						SetLength(ref FSignedData.FEncodedCRLs, i);
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E, ""))
							throw;

						result = ERROR_INVALID_SIGNED_DATA;
						return result;
					}

					if ((CTag.GetField(5).IsConstrained) && (CTag.GetField(5).TagId == ASN1SET))
						result = ProcessSignerInfos(CTag.GetField(5), SignedData.FSignerList);
					else
						return ERROR_INVALID_SIGNED_DATA;
				}
				else if ((CTag.GetField(4).IsConstrained) && (CTag.GetField(4).TagId == ASN1SET))
					result = ProcessSignerInfos(CTag.GetField(4), SignedData.FSignerList);
				else
					return ERROR_INVALID_SIGNED_DATA;
			}
			else if ((CTag.GetField(3).IsConstrained) && (CTag.GetField(3).TagId == ASN1CONSTR1) && (CTag.Count > 4))
			{
				// CRLs without certificates: the signer info SET must follow at field 4.
				if ((CTag.GetField(4).IsConstrained) && (CTag.GetField(4).TagId == ASN1SET))
					result = ProcessSignerInfos(CTag.GetField(4), SignedData.FSignerList);
				else
					return ERROR_INVALID_SIGNED_DATA;
			}
			else if ((CTag.GetField(3).IsConstrained) && (CTag.GetField(3).TagId == ASN1SET))
				result = ProcessSignerInfos(CTag.GetField(3), SignedData.FSignerList);
			else
				return ERROR_INVALID_SIGNED_DATA;

			return result;
		}

		/// <summary>
		/// Parses EnvelopedData: version INTEGER, optional [0] originator info, RecipientInfos SET,
		/// EncryptedContentInfo SEQUENCE and optional [1] unprotected attributes. At least three
		/// fields are required.
		/// </summary>
		protected internal virtual int ProcessEnvelopedData(TElASN1CustomTag Tag)
		{
			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;
			int i, result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_ENVELOPED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			if (CTag.Count < 3)
				return ERROR_INVALID_ENVELOPED_DATA;

			if (CTag.GetField(0).IsConstrained || CTag.GetField(0).TagId != ASN1INT)
				return ERROR_INVALID_ENVELOPED_DATA;

			STag = CTag.GetField(0) as TElASN1SimpleTag;

			// Only the last content byte is tested, so versions 0 and 2 pass; for example, 1 gives
			// ERROR_UNSUPPORTED_ENVELOPED_DATA_VERSION.
			if ((STag.Content[STag.Content.Length - 1] != 0) && (STag.Content[STag.Content.Length - 1] != 2))
				return ERROR_UNSUPPORTED_ENVELOPED_DATA_VERSION;

			// i tracks the next field, because the optional [0] moves every later field one place
			// along.
			i = 1;

			if (CTag.GetField(i).CheckType(ASN1CONSTR0, true))
			{
				result = ProcessOriginatorInfo(CTag.GetField(i), FEnvelopedData.FOriginatorCertificates, FEnvelopedData.FOriginatorCRLs);

				if (result != 0)
					return result;

				++i;
			}

			// ProcessRecipientInfos rejects anything that is not a constructed SET and appends to
			// FRecipientList.
			result = ProcessRecipientInfos(CTag.GetField(i) as TElASN1ConstrainedTag, FEnvelopedData.FRecipientList);

			if (result != 0)
				return result;

			++i;

			if (i >= CTag.Count || !CTag.GetField(i).IsConstrained || CTag.GetField(i).TagId != ASN1SEQ)
				return ERROR_INVALID_ENVELOPED_DATA;

			result = ProcessEncryptedContentInfo(CTag.GetField(i) as TElASN1ConstrainedTag, FEnvelopedData.EncryptedContent);

			++i;

			// no unprotected attributes - ok
			if (i >= CTag.Count)
				return result;

			// is something other than unprotectd attributes
			if (!CTag.GetField(i).CheckType(ASN1CONSTR1, true))
				return ERROR_INVALID_ENVELOPED_DATA;

			// Attributes inside the [1] go into FUnprotectedAttributes, and the result of parsing
			// them becomes the method's result.
			result = SBPKCS7Utils.__Global.ProcessAttributes(CTag.GetField(i), FEnvelopedData.FUnprotectedAttributes);

			return result;
		}

		/// <summary>
		/// Parses CompressedData: exactly three fields, version 0, a compression
		/// AlgorithmIdentifier whose OID must be the zlib OID, and the encapsulated content
		/// (content-type OID and [0]). The bytes are not inflated here; each primitive OCTET STRING
		/// piece is attached to FCompressedData as a content part, in order.
		/// </summary>
		protected internal virtual int ProcessCompressedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag CTag, CTag1, CTag2;

			int i, j, result;

			if (!Tag.CheckType(ASN1SEQ, true) || (Tag as TElASN1ConstrainedTag).Count != 3)
				return ERROR_INVALID_COMPRESSED_DATA;
			CTag = Tag as TElASN1ConstrainedTag;
			// The version must be exactly the one-byte value 0; FVersion is then set to 0.
			if (!CTag.GetField(0).CheckType(ASN1INT, false) || !CompareContent((CTag.GetField(0) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return ERROR_INVALID_COMPRESSED_DATA;
			FCompressedData.FVersion = 0;
			if (!CTag.GetField(1).CheckType(ASN1SEQ, true) || !CTag.GetField(2).CheckType(ASN1SEQ, true))
				return ERROR_INVALID_COMPRESSED_DATA;
			CTag1 = CTag.GetField(1) as TElASN1ConstrainedTag;
			// Any algorithm other than zlib is rejected; elements after the OID in that SEQUENCE
			// are not read.
			if (!CTag1.GetField(0).CheckType(ASN1OID, false) ||
				!CompareContent((CTag1.GetField(0) as TElASN1SimpleTag).Content, SB_OID_PKCS7_COMPRESSION_ZLIB))
				return ERROR_INVALID_COMPRESSED_DATA;
			CTag1 = CTag.GetField(2) as TElASN1ConstrainedTag;
			if ((CTag1.Count < 2) || (!CTag1.GetField(0).CheckType(ASN1OID, false)) || (!CTag1.GetField(1).CheckType(ASN1CONSTR0, true)))
				return ERROR_INVALID_COMPRESSED_DATA;
			FCompressedData.ContentType = (CTag1.GetField(0) as TElASN1SimpleTag).Content;
			// Children of the [0] may be primitive OCTET STRINGs or constructed ones whose own
			// children are primitive; each primitive piece becomes one content part.
			if (CTag1.GetField(1).IsConstrained)
			{
				for (i = 0; i < (CTag1.GetField(1) as TElASN1ConstrainedTag).Count; i++)
				{
					// Example: [0] { 24 { 04 'ab', 04 'cd' }, 04 'ef' } gives three parts in that
					// order; a segment that is not a primitive OCTET STRING gives
					// ERROR_INVALID_COMPRESSED_CONTENT.
					if ((CTag1.GetField(1) as TElASN1ConstrainedTag).GetField(i).CheckType(ASN1OCT_CONSTRUCTED, true))
					{
						CTag2 = (CTag1.GetField(1) as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag;
						for (j = 0; j < CTag2.Count; j++)
						{
							if (!CTag2.GetField(j).CheckType(ASN1OCT, false))
							{
								result = ERROR_INVALID_COMPRESSED_CONTENT;
								return result;
							}
							FCompressedData.AddContentPart((CTag2.GetField(j) as TElASN1SimpleTag).DataSource);
						}
					}
					else
					{
						if (!(CTag1.GetField(1) as TElASN1ConstrainedTag).GetField(i).CheckType(ASN1OCT, false))
						{
							result = ERROR_INVALID_COMPRESSED_CONTENT;
							return result;
						}
						FCompressedData.AddContentPart(((CTag1.GetField(1) as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).DataSource);
					}
				}
			}
			else
				FCompressedData.AddContentPart((CTag1.GetField(1) as TElASN1SimpleTag).DataSource);

			return 0;
		}

		/// <summary>
		/// Parses PKCS#7 SignedAndEnvelopedData: version must be 1, RecipientInfos SET at field 1,
		/// EncryptedContentInfo at field 3, then from field 4 optional [0] certificates, optional
		/// [1] CRLs and the signer infos. Field 2, the digest algorithms, is not read;
		/// SaveSignedAndEnvelopedData builds it from the signers.
		/// </summary>
		protected internal virtual int ProcessSignedEnvelopedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag CTag;

			int i, result;

			FSignedAndEnvelopedData.FEncodedCertificates = EmptyArray();
			FSignedAndEnvelopedData.FEncodedCRLs = EmptyArray();


			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			// Five fields is the minimum: version, recipients, digest algorithms, encrypted
			// content and signer infos.
			if (CTag.Count < 5)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			if (CTag.GetField(0).IsConstrained || CTag.GetField(0).TagId != ASN1INT)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			// The version content must be exactly the single byte 01.
			if (!CompareContent((CTag.GetField(0) as TElASN1SimpleTag).Content, BytesOfString("\x01")))
				return ERROR_UNSUPPORTED_SIGNED_AND_ENVELOPED_DATA_VERSION;

			if (!CTag.GetField(1).IsConstrained || CTag.GetField(1).TagId != ASN1SET)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			result = ProcessRecipientInfos(CTag.GetField(1), FSignedAndEnvelopedData.FRecipientList);

			if (result != 0)
				return result;

			
			if (!CTag.GetField(3).IsConstrained)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			result = ProcessEncryptedContentInfo(CTag.GetField(3) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FEncryptedContent);

			if (result != 0)
				return result;

			if (!CTag.GetField(4).IsConstrained)
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			// Same optional-block walk as ProcessSignedData, one field later. With [0] present,
			// field 5 is either [1] CRLs, followed by signer infos at field 6, or the signer info
			// SET itself. Raw [0] and [1] bytes are kept for SaveSignedAndEnvelopedData.
			if ((CTag.GetField(4).TagId == ASN1CONSTR0) && (CTag.Count > 5))
			{
				try
				{
					ProcessCertificates(CTag.GetField(4) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FCertStorage);

					i = 0;
					CTag.GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates, ref i);

					SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, i);

					CTag.GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates, ref i);

					SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, i);
				}
				catch (Exception E)
				{
					// Returns an error code unless the handler asks for a rethrow, the same rule
					// as in ProcessSignedData written the other way round.
					if (!DefaultExceptionHandler(E, ""))
					{
						result = ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
						return result;
					}
					else
						throw;
				}

				if ((CTag.GetField(5).TagId == ASN1CONSTR1) && (CTag.Count > 6))
				{
					try
					{
						ProcessCRLs(CTag.GetField(5) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FCRLStorage, FSignedAndEnvelopedData.FOCSPStorage);

						i = 0;
						CTag.GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs, ref i);

						SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, i);

						CTag.GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs, ref i);

						SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, i);
					}
					catch (Exception E)
					{
						if (!DefaultExceptionHandler(E, ""))
						{
							result = ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
							return result;
						}
						else
							throw;
					}

					// ProcessSignerInfos only requires field 6 to be constructed before walking
					// its children.
					result = ProcessSignerInfos(CTag.GetField(6), FSignedAndEnvelopedData.FSignerList);
				}
				else if (CTag.GetField(5).TagId == ASN1SET)
					result = ProcessSignerInfos(CTag.GetField(5), FSignedAndEnvelopedData.FSignerList);
				else
					result = ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;
			}
			else if ((CTag.GetField(4).TagId == ASN1CONSTR1) && (CTag.Count > 5))
			{
				// CRLs without certificates: field 5 must then be the signer info SET.
				if (!CTag.GetField(5).IsConstrained || CTag.GetField(5).TagId != ASN1SET)
					return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

				result = ProcessSignerInfos(CTag.GetField(5), FSignedAndEnvelopedData.FSignerList);
			}
			else if (CTag.GetField(4).TagId == ASN1SET)
				result = ProcessSignerInfos(CTag.GetField(4), FSignedAndEnvelopedData.FSignerList);
			else
				return ERROR_INVALID_SIGNED_AND_ENVELOPED_DATA;

			return result;
		}

		/// <summary>
		/// Parses DigestedData: exactly four fields, version 0, digest AlgorithmIdentifier,
		/// encapsulated ContentInfo and the digest OCTET STRING. The content bytes go to
		/// FDigestedData.FContent and the digest to FDigest. The digest is stored, not checked
		/// against the content.
		/// </summary>
		protected internal virtual int ProcessDigestData(TElASN1CustomTag Tag)
		{
			byte[] PrecomputedDigest = null;
			TElASN1ConstrainedTag CTag;
			byte[] buf = null;

			int i, result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_DIGESTED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			if (CTag.Count != 4)
				return ERROR_INVALID_DIGESTED_DATA;

			if (CTag.GetField(0).TagId != ASN1INT || CTag.GetField(0).IsConstrained)
				return ERROR_INVALID_DIGESTED_DATA;

			if (!CompareContent((CTag.GetField(0) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return ERROR_UNSUPPORTED_DIGESTED_DATA_VERSION;

			// The algorithm OID and its parameter bytes are written directly into FDigestedData's
			// fields.
			SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(CTag.GetField(1), ref FDigestedData.FDigestAlgorithm,
				ref FDigestedData.FDigestAlgorithmParams, false);

			if (!CTag.GetField(2).IsConstrained)
				return ERROR_INVALID_DIGESTED_DATA;

			// This ProcessContentInfo overload fills a byte buffer and is run twice: first from an
			// empty buffer with i = 0 to get the size, then again after the buffer is resized.
			i = 0;
			SetLength(ref buf, i);
			__Global.ProcessContentInfo(CTag.GetField(2) as TElASN1ConstrainedTag, ref buf, ref i, ref PrecomputedDigest);
			SetLength(ref buf, i);

			__Global.ProcessContentInfo(CTag.GetField(2) as TElASN1ConstrainedTag, ref buf, ref i, ref PrecomputedDigest);
			SetLength(ref buf, i);
			FDigestedData.FContent = buf;

			if (CTag.GetField(3).IsConstrained || CTag.GetField(3).TagId != ASN1OCT)
				return ERROR_INVALID_DIGESTED_DATA;

			FDigestedData.FDigest = (CTag.GetField(3) as TElASN1SimpleTag).Content;

			result = 0;
			return result;
		}

		/// <summary>
		/// Parses EncryptedData: exactly two fields, version 0 and an EncryptedContentInfo that
		/// fills FEncryptedData.FEncryptedContent. An added element such as unprotected attributes
		/// makes Count 3, and the parse fails with ERROR_INVALID_ENCRYPTED_DATA.
		/// </summary>
		protected internal virtual int ProcessEncryptedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag CTag;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_ENCRYPTED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			if (CTag.Count != 2)
				return ERROR_INVALID_ENCRYPTED_DATA;

			if (CTag.GetField(0).IsConstrained || CTag.GetField(0).TagId != ASN1INT)
				return ERROR_INVALID_ENCRYPTED_DATA;

			if (!CompareContent((CTag.GetField(0) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return ERROR_UNSUPPORTED_ENCRYPTED_DATA_VERSION;

			if (!CTag.GetField(1).IsConstrained)
				return ERROR_INVALID_ENCRYPTED_DATA;

			result = ProcessEncryptedContentInfo(CTag.GetField(1) as TElASN1ConstrainedTag, FEncryptedData.FEncryptedContent);

			return result;
		}

		/// <summary>
		/// Parses AuthenticatedData by walking the fields with i and checking that one remains
		/// before each read: version 0, optional [0] originator info, recipient infos, MAC
		/// AlgorithmIdentifier, optional [1] digest algorithm, encapsulated content, optional [2]
		/// authenticated attributes, the MAC OCTET STRING and optional [3] unauthenticated
		/// attributes. Each optional element present moves i by one.
		/// </summary>
		protected internal virtual int ProcessAuthenticatedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag CTag;
			
			int i, result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			i = 0;

			if ((i >= CTag.Count) || CTag.GetField(i).IsConstrained || CTag.GetField(i).TagId != ASN1INT)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			if (!CompareContent((CTag.GetField(i) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return ERROR_UNSUPPORTED_AUTHENTICATED_DATA_VERSION;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			if (CTag.GetField(i).CheckType(ASN1CONSTR0, true))
			{
				result = ProcessOriginatorInfo(CTag.GetField(i), FAuthenticatedData.FOriginatorCertificates, FAuthenticatedData.FOriginatorCRLs);

				if (result != 0)
					return result;

				++i;
			}

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			result = ProcessRecipientInfos(CTag.GetField(i), FAuthenticatedData.FRecipientList);

			if (result != 0)
				return result;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(CTag.GetField(i), ref FAuthenticatedData.FMacAlgorithm,
				ref FAuthenticatedData.FMacAlgorithmParams, false);

			if (result != 0)
				return result;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			// The last argument is true only for this [1]-tagged digest algorithm, unlike the
			// untagged MAC algorithm above.
			if (CTag.GetField(i).TagId == ASN1CONSTR1)
			{
				result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(CTag.GetField(i), ref FAuthenticatedData.FDigestAlgorithm,
					ref FAuthenticatedData.FDigestAlgorithmParams, true);

				if (result != 0)
					return result;

				++i;
			}

			if (i >= CTag.Count || !CTag.GetField(i).IsConstrained)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			FAuthenticatedData.ClearContentParts();
			// The content is attached as content parts of FAuthenticatedData in FMessage's
			// ReadOnly mode, and its content-type OID goes into FContentType.
			if (!__Global.ProcessContentInfo(CTag.GetField(i) as TElASN1ConstrainedTag, FAuthenticatedData, FMessage.ReadOnly, ref FAuthenticatedData.FContentType))
				return ERROR_INVALID_AUTHENTICATED_DATA;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			if ((CTag.GetField(i).TagId == ASN1CONSTR2) && (CTag.GetField(i).IsConstrained))
			{
				result = SBPKCS7Utils.__Global.ProcessAttributes(CTag.GetField(i), FAuthenticatedData.FAuthenticatedAttributes);

				if (result != 0)
					return result;

				++i;
			}

			if (i >= CTag.Count || CTag.GetField(i).TagId != ASN1OCT || CTag.GetField(i).IsConstrained)
				return ERROR_INVALID_AUTHENTICATED_DATA;

			FAuthenticatedData.FMac = (CTag.GetField(i) as TElASN1SimpleTag).Content;

			++i;

			// Anything after the MAC must be a constructed [3]; any other trailing element is an
			// error rather than being ignored.
			if (i < CTag.Count)
			{
				if ((!CTag.GetField(i).IsConstrained) || (CTag.GetField(i).TagId != ASN1CONSTR3))
					return ERROR_INVALID_AUTHENTICATED_DATA;

				result = SBPKCS7Utils.__Global.ProcessAttributes(CTag.GetField(i), FAuthenticatedData.FUnauthenticatedAttributes);
			}

			return result;
		}

		/// <summary>
		/// Parses TimeStampedData: version 1, optional IA5String data URI, optional metadata
		/// SEQUENCE, optional content OCTET STRING and a final constructed [0] of evidence, which
		/// must be the last field. Each evidence entry is a SEQUENCE of a timestamp SEQUENCE and an
		/// optional second SEQUENCE, and their encodings are stored per entry.
		/// </summary>
		protected internal virtual int ProcessTimestampedData(TElASN1CustomTag Tag)
		{
			int i, j, k, len;
			TElASN1ConstrainedTag CTag, CTag1;
			byte[] bufder = null;

			int result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_TIMESTAMPED_DATA;

			i = 0;

			CTag = Tag as TElASN1ConstrainedTag;

			if ((i >= CTag.Count) || CTag.GetField(i).IsConstrained || CTag.GetField(i).TagId != ASN1INT)
				return ERROR_INVALID_TIMESTAMPED_DATA;

			if (!CompareContent((CTag.GetField(i) as TElASN1SimpleTag).Content, GetByteArrayFromByte(1)))
				return ERROR_UNSUPPORTED_TIMESTAMPED_DATA_VERSION;

			++i;

			if (i < CTag.Count && CTag.GetField(i).CheckType(ASN1IA5STRING, false))
			{
				FTimestampedData.DataURI = (CTag.GetField(i) as TElASN1SimpleTag).Content;

				++i;
			}
			else
				FTimestampedData.DataURI = EmptyArray();

			// i < Count - 1 keeps the last field for the [0] evidence, so a SEQUENCE in the last
			// position is never taken as metadata. Example: fields (INTEGER, SEQUENCE, [0]) give
			// Count 3 and i 1, and 1 < 2 lets the metadata be read.
			if (i < CTag.Count - 1 && CTag.GetField(i).CheckType(ASN1SEQ, true))
			{
				FTimestampedData.MetaDataAvailable = true;

				// CTag is redirected to the metadata SEQUENCE here and set back to the outer
				// SEQUENCE from Tag before i moves past the metadata.
				CTag = CTag.GetField(i) as TElASN1ConstrainedTag;

				if (CTag.Count < 1 || !CTag.GetField(0).CheckType(ASN1BOOL, false))
					return ERROR_INVALID_TIMESTAMPED_DATA;

				FTimestampedData.HashProtected = ASN1ReadBoolean(CTag.GetField(0) as TElASN1SimpleTag);

				j = 1;

				if (j < CTag.Count && CTag.GetField(j).CheckType(ASN1UTF8STRING, false))
				{
					FTimestampedData.FileName = (CTag.GetField(j) as TElASN1SimpleTag).Content;

					++j;
				}
				else
					FTimestampedData.FileName = EmptyArray();

				if (j < CTag.Count && CTag.GetField(j).CheckType(ASN1IA5STRING, false))
				{
					FTimestampedData.MediaType = (CTag.GetField(j) as TElASN1SimpleTag).Content;

					++j;
				}
				else
					FTimestampedData.MediaType = EmptyArray();

				// A metadata element that is not in the last position at this point must be a SET;
				// its contents are not stored.
				if ((j < CTag.Count - 1) && (!CTag.GetField(j).CheckType(ASN1SET, true)))
					return ERROR_INVALID_TIMESTAMPED_DATA;

				CTag = Tag as TElASN1ConstrainedTag;

				++i;
			}
			else
				FTimestampedData.MetaDataAvailable = false;

			// Content parts are reset before the optional content is attached; for a constructed
			// OCTET STRING only its primitive segments are added, and other children are skipped
			// silently.
			FTimestampedData.ClearContentParts();
			// this is not mandatory
			if ((i < CTag.Count - 1) && (CTag.GetField(i).CheckType(ASN1OCT, false)))
			{
				FTimestampedData.AddContentPart((CTag.GetField(i) as TElASN1SimpleTag).DataSource);

				++i;
			}
			else if ((i < CTag.Count - 1) && (CTag.GetField(i).CheckType(ASN1OCT_CONSTRUCTED, true)))
			{
				CTag1 = CTag.GetField(i) as TElASN1ConstrainedTag;
				for (j = 0; j < CTag1.Count; j++)
				{
					if (CTag1.GetField(j).CheckType(ASN1OCT, false))
					{
						FTimestampedData.AddContentPart((CTag1.GetField(j) as TElASN1SimpleTag).DataSource);
					}
				}

				++i;
			}

			// After the optional fields, i must be exactly the last index and that field a
			// constructed [0]. Example: Count 4 with i at 2 means one unrecognized element is
			// left, and the data is rejected.
			if ((i != CTag.Count - 1) || (!CTag.GetField(i).CheckType(ASN1CONSTR0, true)))
				return ERROR_INVALID_TIMESTAMPED_DATA;

			CTag = CTag.GetField(i) as TElASN1ConstrainedTag;

			// Timestamps from an earlier load are removed; each entry then gets a new slot from
			// AddTimestamp, whose index k addresses it.
			FTimestampedData.ClearTimestamps();

			// now add        

			for (j = 0; j < CTag.Count; j++)
			{
				if (!CTag.GetField(j).CheckType(ASN1SEQ, true))
					return ERROR_INVALID_TIMESTAMPED_DATA;

				TElASN1ConstrainedTag CTag2 = CTag.GetField(j) as TElASN1ConstrainedTag;

				if (!CTag2.GetField(0).CheckType(ASN1SEQ, true))
					return ERROR_INVALID_TIMESTAMPED_DATA;

				k = FTimestampedData.AddTimestamp();

				// The timestamp SEQUENCE is encoded with its header by the size-then-write pair.
				// CloneArray keeps the stored value apart from bufder, which is reused for the
				// encodings below.
				len = 0;
				(CTag2.GetField(0) as TElASN1ConstrainedTag).SaveToBuffer(ref bufder, 0, ref len);
				SetLength(ref bufder, len);
				(CTag2.GetField(0) as TElASN1ConstrainedTag).SaveToBuffer(ref bufder, 0, ref len);
				SetLength(ref bufder, len);

				FTimestampedData[k].EncodedTimestamp = CloneArray(bufder);

				// A second element, if any, must be a SEQUENCE, and a third is not allowed; its
				// encoding goes to EncodedCRL.
				if (CTag2.Count > 1)
				{
					if (CTag2.Count > 2 || !CTag2.GetField(1).CheckType(ASN1SEQ, true))
						return ERROR_INVALID_TIMESTAMPED_DATA;
					len = 0;
					CTag2.GetField(1).SaveToBuffer(ref bufder, 0, ref len);
					SetLength(ref bufder, len);
					CTag2.GetField(1).SaveToBuffer(ref bufder, 0, ref len);
					FTimestampedData[k].EncodedCRL = bufder;
				}

				// EncodedValue holds the whole evidence entry, header included.
				len = 0;
				CTag2.SaveToBuffer(ref bufder, 0, ref len);
				SetLength(ref bufder, len);
				CTag2.SaveToBuffer(ref bufder, 0, ref len);
				FTimestampedData[k].EncodedValue = bufder;
			}



			ReleaseArray(ref bufder);

			result = 0;
			return result;
		}

		/// <summary>
		/// Parses AuthEnvelopedData with the same index walk as ProcessAuthenticatedData: version
		/// 0, optional [0] originator info, recipient infos, the authenticated
		/// EncryptedContentInfo, optional [2] authenticated attributes, the MAC OCTET STRING and
		/// optional [3] unauthenticated attributes.
		/// </summary>
		protected internal virtual int ProcessAuthEnvelopedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag CTag;

			int i, result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			CTag = Tag as TElASN1ConstrainedTag;

			i = 0;

			if ((i >= CTag.Count) || CTag.GetField(i).IsConstrained || CTag.GetField(i).TagId != ASN1INT)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			if (!CompareContent((CTag.GetField(i) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return ERROR_UNSUPPORTED_AUTH_ENVELOPED_DATA_VERSION;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			if (CTag.GetField(i).CheckType(ASN1CONSTR0, true))
			{
				result = ProcessOriginatorInfo(CTag.GetField(i), FAuthEnvelopedData.FOriginatorCertificates, FAuthEnvelopedData.FOriginatorCRLs);

				if (result != 0)
					return result;

				++i;
			}

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			result = ProcessRecipientInfos(CTag.GetField(i), FAuthEnvelopedData.FRecipientList);

			if (result != 0)
				return result;

			++i;

			if (i >= CTag.Count || !CTag.GetField(i).IsConstrained)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			result = ProcessEncryptedContentInfo(CTag.GetField(i) as TElASN1ConstrainedTag, FAuthEnvelopedData.FAuthEncryptedContent);

			if (result != 0)
				return result;

			++i;

			if (i >= CTag.Count)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			if ((CTag.GetField(i).TagId == ASN1CONSTR2) && (CTag.GetField(i).IsConstrained))
			{
				result = SBPKCS7Utils.__Global.ProcessAttributes(CTag.GetField(i), FAuthEnvelopedData.FAuthenticatedAttributes);

				if (result != 0)
					return result;

				++i;
			}

			if (i >= CTag.Count || CTag.GetField(i).TagId != ASN1OCT || CTag.GetField(i).IsConstrained)
				return ERROR_INVALID_AUTH_ENVELOPED_DATA;

			FAuthEnvelopedData.FMac = (CTag.GetField(i) as TElASN1SimpleTag).Content;
			++i;

			if (i < CTag.Count)
			{
				if ((!CTag.GetField(i).IsConstrained) || (CTag.GetField(i).TagId != ASN1CONSTR3))
					return ERROR_INVALID_AUTH_ENVELOPED_DATA;

				result = SBPKCS7Utils.__Global.ProcessAttributes(CTag.GetField(i), FAuthEnvelopedData.FUnauthenticatedAttributes);
			}

			return result;
		}

		/// <summary>
		/// Appends one TElPKCS7Recipient per SET element and parses it. The recipient is added
		/// before parsing, so on failure the list already holds the partly filled entry, later
		/// elements are left unparsed, and the error is returned. The list is appended to and never
		/// cleared here.
		/// </summary>
		protected internal int ProcessRecipientInfos(TElASN1CustomTag Tag, SBLists.ArrayList RecipientList)
		{
			TElASN1ConstrainedTag CTag;
			TElPKCS7Recipient Recipient;

			int i, result;

			if ((!Tag.IsConstrained) || (Tag.TagId != ASN1SET))
				return ERROR_INVALID_RECIPIENT_INFOS;

			CTag = Tag as TElASN1ConstrainedTag;

			for (i = 0; i < CTag.Count; i++)
			{
				Recipient = new TElPKCS7Recipient();
				RecipientList.Add(Recipient);

				result = this.ProcessRecipientInfo(CTag.GetField(i), Recipient);

				if (result != 0)
					return result;
			}

			result = 0;
			return result;
		}

		/// <summary>
		/// Accepts only a SEQUENCE of at least four fields: version INTEGER, IssuerAndSerialNumber,
		/// key-encryption AlgorithmIdentifier and the encrypted key OCTET STRING; the fields are
		/// read in that order into Recipient.
		/// </summary>
		protected internal virtual int ProcessRecipientInfo(TElASN1CustomTag Tag, TElPKCS7Recipient Recipient)
		{
			int result;
			TElASN1ConstrainedTag CTag;

			TElASN1SimpleTag STag;

			if ((!Tag.IsConstrained) || (Tag.TagId != ASN1SEQ))
				return ERROR_INVALID_RECIPIENT_INFO;

			CTag = Tag as TElASN1ConstrainedTag;

			if (CTag.Count < 4)
				return ERROR_INVALID_RECIPIENT_INFO;

			if (CTag.GetField(0).IsConstrained || CTag.GetField(0).TagId != ASN1INT)
				return ERROR_INVALID_RECIPIENT_INFO;

			STag = CTag.GetField(0) as TElASN1SimpleTag;

			// Only the last version byte is tested, and it must be 0.
			if (STag.Content[STag.Content.Length - 1] != 0)
				return ERROR_UNSUPPORTED_RECIPIENT_INFO_VERSION;

			result = __Global.ProcessIssuerAndSerialNumber(CTag.GetField(1), Recipient.Issuer);

			if (result != 0)
				return result;

			result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(CTag.GetField(2), ref Recipient.FKeyEncryptionAlgorithm, ref Recipient.FKeyEncryptionAlgorithmParams, false);

			if (result != 0)
				return result;

			// Besides the OID and parameter bytes above, a structured TElAlgorithmIdentifier is
			// built from the same tag.
			Recipient.FKeyEncryptionAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag(CTag.GetField(2) as TElASN1ConstrainedTag);

			if (CTag.GetField(3).IsConstrained || CTag.GetField(3).TagId != ASN1OCT)
				return ERROR_INVALID_ENCRYPTED_KEY;

			Recipient.FEncryptedKey = (CTag.GetField(3) as TElASN1SimpleTag).Content;

			return 0;
		}

		/// <summary>
		/// Walks the [0] originator info: a constructed [0] child is loaded as certificates, a
		/// constructed [1] child as CRLs with no OCSP storage, and other children are ignored. The
		/// result is 0 once the outer tag passes.
		/// </summary>
		protected internal int ProcessOriginatorInfo(TElASN1CustomTag Tag, TElCustomCertStorage OriginatorCertificates, TElCustomCRLStorage OriginatorCRLs)
		{
			TElASN1ConstrainedTag CTag;

			int i, result;

			if (Tag.CheckType(ASN1CONSTR0, true) == false)
				return ERROR_INVALID_ORIGINATOR_INFO;

			CTag = Tag as TElASN1ConstrainedTag;

			for (i = 0; i < CTag.Count; i++)
			{
				if (CTag.GetField(i).CheckType(ASN1CONSTR0, true))
					this.ProcessCertificates(CTag.GetField(i) as TElASN1ConstrainedTag, OriginatorCertificates);
				else if (CTag.GetField(i).CheckType(ASN1CONSTR1, true))
					this.ProcessCRLs(CTag.GetField(i) as TElASN1ConstrainedTag, OriginatorCRLs, null);
			}

			result = 0;
			return result;
		}

		/// <summary>
		/// Reads an EncryptedContentInfo: content-type OID, content-encryption AlgorithmIdentifier
		/// and the ciphertext, which must be present here. The ciphertext is either a primitive [0]
		/// or a constructed [0] made only of primitive OCTET STRING segments, and it is attached as
		/// content parts without being decrypted.
		/// </summary>
		protected internal int ProcessEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			TElASN1CustomTag CTag;

			int i, result;

			if (!Tag.IsConstrained || Tag.TagId != ASN1SEQ)
				return ERROR_INVALID_ENCRYPTED_CONTENT_INFO;

			if (Tag.Count < 3)
				return ERROR_INVALID_ENCRYPTED_CONTENT_INFO;

			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != ASN1OID)
				return ERROR_INVALID_ENCRYPTED_CONTENT_INFO;

			EncryptedContent.FContentType = (Tag.GetField(0) as TElASN1SimpleTag).Content;

			result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref EncryptedContent.FContentEncryptionAlgorithm,
				ref EncryptedContent.FContentEncryptionAlgorithmParams, false);

			if (result != 0)
				return result;

			EncryptedContent.ClearContentParts();

			CTag = Tag.GetField(2);

			// Example: a constructed [0] { 04 .., 04 .. } gives two parts and a primitive [0]
			// gives one, while a universal OCTET STRING in that position is rejected.
			if (!((CTag.IsConstrained && (CTag.TagId == ASN1CONSTR0)) || (!CTag.IsConstrained && (CTag.TagId == ASN1IMPLICIT0))))
				return ERROR_INVALID_ENCRYPTED_CONTENT_INFO;

			
			if (CTag.IsConstrained)
			{
				for (i = 0; i < (CTag as TElASN1ConstrainedTag).Count; i++)
				{
					if (((CTag as TElASN1ConstrainedTag).GetField(i).IsConstrained) || ((CTag as TElASN1ConstrainedTag).GetField(i).TagId != ASN1OCT))
						return ERROR_INVALID_ENCRYPTED_CONTENT_INFO;

					EncryptedContent.AddContentPart(((CTag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).DataSource);
				}
			}
			else
				EncryptedContent.AddContentPart((CTag as TElASN1SimpleTag).DataSource);

			result = 0;
			return result;
		}

		/// <summary>
		/// Empties Storage, then encodes each child of Tag with its header, loads it into one
		/// reused TElX509Certificate and adds it to Storage. A child that fails to load is skipped
		/// unless DefaultExceptionHandler asks for a rethrow, so the storage can end up with fewer
		/// entries than Tag has children.
		/// </summary>
		protected internal void ProcessCertificates(TElASN1ConstrainedTag Tag, TElCustomCertStorage Storage)
		{
			TElX509Certificate Certificate;

			int i, j;

			byte[] Buf = null;

			// Removing index 0 until Count is 0 empties the storage one entry at a time.
			while (Storage.Count > 0)
				Storage.Remove(0);

			Certificate = new TElX509Certificate((TSBComponentBase)null);

			for (i = 0; i < Tag.Count; i++)
			{
				j = 0;
				try
				{
					SetLength(ref Buf, j);
					Tag.GetField(i).SaveToBuffer(ref Buf, ref j);
					SetLength(ref Buf, j);
					Tag.GetField(i).SaveToBuffer(ref Buf, ref j);
					Certificate.LoadFromBuffer(Buf);

					Storage.Add(Certificate, true);
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, ""))
						throw;
				}
			}

			ReleaseArray(ref Buf);

			// FreeAndNil takes an object by reference, so the certificate is passed through
			// TempObj and the result assigned back.
			object TempObj = Certificate;
			FreeAndNil(ref TempObj);
			Certificate = (TElX509Certificate)TempObj;
		}

		/// <summary>
		/// Clears Storage, then goes through the elements of the [1] block. A constructed SEQUENCE
		/// is loaded as a CRL and added to Storage. A constructed [1] holding exactly an OID and a
		/// value is loaded as an OCSP response when the OID is one of the two OCSP OIDs and
		/// OcspStorage is not null. Other elements are ignored, and the finally block releases the
		/// buffer and the reused CRL object.
		/// </summary>
		protected internal void ProcessCRLs(TElASN1ConstrainedTag Tag, TElCustomCRLStorage Storage, TElOCSPResponseStorage OcspStorage)
		{
			TElCertificateRevocationList CRL;
			TElASN1ConstrainedTag CTag; 
			int i, j;
			byte[] buf = null;
			TElOCSPResponse resp;

			// Only the CRL storage is cleared; OCSP responses are appended to whatever OcspStorage
			// already holds.
			Storage.Clear();
			CRL = new TElCertificateRevocationList((SBBaseClasses.Component)null);

			try
			{
				for (i = 0; i < Tag.Count; i++)
				{
					if (Tag.GetField(i).CheckType(ASN1SEQ, true))
					{
						j = 0;
						try
						{
							// Add CRL to Storage.
							SetLength(ref buf, j);
							Tag.GetField(i).SaveToBuffer(ref buf, ref j);
							SetLength(ref buf, j);
							Tag.GetField(i).SaveToBuffer(ref buf, ref j);
							// The CRL is loaded from the explicit length j produced by the second
							// SaveToBuffer call.
							CRL.LoadFromBuffer(buf, 0, j);

							Storage.Add(CRL);
						}
						catch (Exception E)
						{
							if (DefaultExceptionHandler(E, ""))
								throw;
						}
					}
					else if (Tag.GetField(i).CheckType(ASN1CONSTR1, true))
					{
						// Process OCSP responses.
						CTag = (TElASN1ConstrainedTag)Tag.GetField(i);
						// Only the value element, field 1, is encoded and loaded, not the OID. A
						// null OcspStorage, as ProcessOriginatorInfo passes, skips these entries.
						if ((CTag.Count == 2) && (CTag.GetField(0).CheckType(ASN1OID, false)) && (CompareContent(((TElASN1SimpleTag)CTag.GetField(0)).Content, SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE)) && (OcspStorage != null))
						{

							j = 0;
							CTag.GetField(1).SaveToBuffer(ref buf, ref j);
							SetLength(ref buf, j);
							CTag.GetField(1).SaveToBuffer(ref buf, ref j);
							SetLength(ref buf, j);

							// The response object is freed after Add whether or not Load succeeds;
							// an exception from Load is not caught inside the loop and ends the
							// whole walk.
							resp = new TElOCSPResponse();
							// Add to the storage.
							try
							{
								resp.Load(buf, 0, j);
								OcspStorage.Add(resp);
							}
							finally
							{                        
								object tmpObj = resp;
								FreeAndNil(ref tmpObj);
								resp = (TElOCSPResponse)tmpObj;
							}
						}
						else if ((CTag.Count == 2) && (CTag.GetField(0).CheckType(ASN1OID, false)) && (CompareContent(((TElASN1SimpleTag)CTag.GetField(0)).Content, SBOCSPCommon.__Global.SB_OCSP_OID_BASIC_RESPONSE)) && (OcspStorage != null))
						{
							j = 0;
							CTag.GetField(1).SaveToBuffer(ref buf, ref j);
							SetLength(ref buf, j);
							CTag.GetField(1).SaveToBuffer(ref buf, ref j);
							SetLength(ref buf, j);

							resp = new TElOCSPResponse();
							// Add to the storage.
							try
							{
								resp.Load(buf, 0, j);
								OcspStorage.Add(resp);
							}
							finally
							{                        
								object tmpObj = resp;
								FreeAndNil(ref tmpObj);
								resp = (TElOCSPResponse)tmpObj;
							}
						}
					}
				}
			}
			finally
			{
				ReleaseArray(ref buf);

				object tmpObj = CRL;
				FreeAndNil(ref tmpObj);
				CRL = (TElCertificateRevocationList)tmpObj;
			}
		}

		/// <summary>
		/// Appends one TElPKCS7Signer per child of Tag and parses it with ProcessSignerInfo,
		/// stopping at the first nonzero result, which is returned while the failing signer stays
		/// in the list. An empty SET gives 0 and adds no signers.
		/// </summary>
		protected internal int ProcessSignerInfos(TElASN1CustomTag Tag, SBLists.ArrayList SignerList)
		{
			TElPKCS7Signer Signer;

			int i, result;

			if (!Tag.IsConstrained)
				return ERROR_INVALID_SIGNER_INFOS;

			// A null list gives ERROR_NO_SIGNER_LIST instead of being used.
			if (SignerList == null)
				return ERROR_NO_SIGNER_LIST;

			result = 0;
			for (i = 0; i < (Tag as TElASN1ConstrainedTag).Count; i++)
			{
				Signer = new TElPKCS7Signer();
				SignerList.Add(Signer);

				result = __Global.ProcessSignerInfo((Tag as TElASN1ConstrainedTag).GetField(i), Signer);

				if (result != 0)
					break;
			}

			return result;
		}

		/// <summary>
		/// Resets only the raw data and the custom OID; the content objects and FContentType keep
		/// their values, and callers clear FMessage separately.
		/// </summary>
		protected internal void Clear()
		{
			SetLength(ref FData, 0);
			FCustomContentType = EmptyArray();
		}

		/// <summary>
		/// Appends an EnvelopedData SEQUENCE to Tag: version from FEnvelopedData.Version, [0]
		/// originator info only when originator certificates or CRLs exist, the recipient SET, the
		/// EncryptedContentInfo and, only when present, the [1] unprotected attributes. This is the
		/// order ProcessEnvelopedData reads.
		/// </summary>
		protected internal void SaveEnvelopedData(TElASN1ConstrainedTag Tag)
		{

			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;

			// AddField returns the index of the new child, which GetField then fetches; true
			// creates a constructed tag and false a simple one.
			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;
			CTag.UndefSize = FUseUndefSize;

			STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FEnvelopedData.Version);

			if (FEnvelopedData.FOriginatorCertificates.Count > 0 || FEnvelopedData.FOriginatorCRLs.Count > 0)
				this.SaveOriginatorInfo(CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag,
				FEnvelopedData.FOriginatorCertificates, FEnvelopedData.FOriginatorCRLs);

			this.SaveRecipientInfos(CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag,
				FEnvelopedData.FRecipientList);

			this.SaveEncryptedContentInfo(CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag,
				FEnvelopedData.FEncryptedContent);

			if (FEnvelopedData.FUnprotectedAttributes.Count > 0)
			{
				TElASN1ConstrainedTag UnprotectedAttrsTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
				// SaveAttributes writes a SET, and the tag id is replaced afterwards with [1], so
				// the attributes are encoded as [1] rather than as SET.
				SBPKCS7Utils.__Global.SaveAttributes(UnprotectedAttrsTag, FEnvelopedData.FUnprotectedAttributes, ASN1SET);
				UnprotectedAttrsTag.TagId = ASN1CONSTR1;
			}
		}

		/// <summary>
		/// Writes CompressedData: version 0, a SEQUENCE holding the zlib OID, and the encapsulated
		/// content SEQUENCE with the content-type OID (the data OID when none is set) and a [0]
		/// holding the compressed bytes. The bytes come from FCompressedData.DataSource when it is
		/// set, otherwise from a copy of CompressedContent.
		/// </summary>
		protected internal void SaveCompressedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;
			CTag.UndefSize = FUseUndefSize;

			// Children are addressed by the fixed indexes 0, 1 and 2, which holds because CTag was
			// just created empty.
			CTag.AddField(false);
			(CTag.GetField(0) as TElASN1SimpleTag).TagId = ASN1INT;
			(CTag.GetField(0) as TElASN1SimpleTag).Content = GetByteArrayFromByte(0);
			CTag.AddField(true);
			(CTag.GetField(1) as TElASN1ConstrainedTag).TagId = ASN1SEQ;
			(CTag.GetField(1) as TElASN1ConstrainedTag).AddField(false);
			(((CTag.GetField(1) as TElASN1ConstrainedTag).GetField(0)) as TElASN1SimpleTag).TagId = ASN1OID;
			(((CTag.GetField(1) as TElASN1ConstrainedTag).GetField(0)) as TElASN1SimpleTag).Content = (byte[])SB_OID_PKCS7_COMPRESSION_ZLIB;
			CTag.AddField(true);

			CTag = (CTag.GetField(2) as TElASN1ConstrainedTag);
			CTag.TagId = ASN1SEQ;
			CTag.UndefSize = FUseUndefSize;
			TElASN1SimpleTag S_CTag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			S_CTag.TagId = ASN1OID;
			if ((FCompressedData.ContentType != null) && (FCompressedData.ContentType.Length > 0))
				S_CTag.Content = CloneArray(FCompressedData.ContentType);
			else
				S_CTag.Content = (byte[])SB_OID_PKCS7_DATA;
			CTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1CONSTR0;
			CTag.UndefSize = FUseUndefSize;
			S_CTag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			// With a positive FragmentSize the simple tag is marked as a constructed OCTET STRING
			// and given that size; otherwise it is a plain OCTET STRING.
			if (FCompressedData.FragmentSize > 0)
			{
				S_CTag.TagId = ASN1OCT_CONSTRUCTED;
				S_CTag.FragmentSize = FCompressedData.FragmentSize;
			}
			else
				S_CTag.TagId = ASN1OCT;

			if (FCompressedData.DataSource == null)
				S_CTag.Content = CloneArray(FCompressedData.CompressedContent);
			else
				FCompressedData.DataSource.Clone(S_CTag.DataSource);
		}

		/// <summary>
		/// Writes TimeStampedData in the order ProcessTimestampedData reads it: version 1, the data
		/// URI only if non-empty, the metadata SEQUENCE only when MetaDataAvailable, the content
		/// OCTET STRING only when there is data, then the [0] evidence. Stored encodings already
		/// carry their headers and are written with WriteHeader false.
		/// </summary>
		protected internal void SaveTimestampedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;
			CTag.UndefSize = FUseUndefSize;

			TElASN1ConstrainedTag CTag1;

			TElASN1SimpleTag STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			ASN1WriteInteger(STag, 1);

			if ((FTimestampedData.DataURI != null) && (FTimestampedData.DataURI.Length > 0))
			{
				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1IA5STRING;
				STag.Content = FTimestampedData.DataURI;
			}

			if (FTimestampedData.MetaDataAvailable)
			{
				CTag1 = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
				CTag1.TagId = ASN1SEQ;

				STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
				ASN1WriteBoolean(STag, FTimestampedData.HashProtected);

				if ((FTimestampedData.FileName != null) && (FTimestampedData.FileName.Length > 0))
				{
					STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = ASN1UTF8STRING;
					STag.Content = FTimestampedData.FileName;
				}

				if ((FTimestampedData.MediaType != null) && (FTimestampedData.MediaType.Length > 0))
				{
					STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = ASN1IA5STRING;
					STag.Content = FTimestampedData.MediaType;
				}
			}

			// The negated test reads: write the content unless DataSource is null and Content is
			// null or empty.
			if (!((FTimestampedData.DataSource == null) && ((FTimestampedData.Content == null) || (FTimestampedData.Content.Length == 0))))
			{
				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OCT;

				if (FTimestampedData.DataSource == null)
					STag.Content = CloneArray(FTimestampedData.Content);
				else
					FTimestampedData.DataSource.Clone(STag.DataSource);
			}

			CTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1CONSTR0;
			// Each evidence entry is rebuilt as a SEQUENCE of the stored timestamp encoding and,
			// if non-empty, the stored CRL encoding; EncodedValue is not used here.
			for (int i = 0; i < FTimestampedData.TimestampCount; i++)
			{
				CTag1 = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
				CTag1.TagId = ASN1SEQ;

				STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = FTimestampedData[i].EncodedTimestamp;

				if ((FTimestampedData[i].EncodedCRL != null) && (FTimestampedData[i].EncodedCRL.Length > 0))
				{
					STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
					STag.WriteHeader = false;
					STag.Content = FTimestampedData[i].EncodedCRL;
				}
			}
		}

		/// <summary>
		/// Turns Tag into a SET and appends one recipient info per list element, in list order.
		/// </summary>
		protected internal void SaveRecipientInfos(TElASN1ConstrainedTag Tag, SBLists.ArrayList RecipientList)
		{
			Tag.TagId = ASN1SET;
			
			int i;
			TElASN1ConstrainedTag CTag;
			for (i = 0; i < RecipientList.Count; i++)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				this.SaveRecipientInfo(CTag, RecipientList[i] as TElPKCS7Recipient);
			}
		}

		/// <summary>
		/// Writes version 0, IssuerAndSerialNumber, the key-encryption AlgorithmIdentifier and a
		/// copy of the encrypted key, the four fields ProcessRecipientInfo reads.
		/// </summary>
		protected internal void SaveRecipientInfo(TElASN1ConstrainedTag Tag, TElPKCS7Recipient Recipient)
		{
			Tag.TagId = ASN1SEQ;

			TElASN1ConstrainedTag CTag;
			TElASN1SimpleTag STag;

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte(0);

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			__Global.SaveIssuerAndSerialNumber(CTag, Recipient.FIssuer);

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, Recipient.FKeyEncryptionAlgorithm, Recipient.FKeyEncryptionAlgorithmParams, 0, true);

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OCT;
			STag.Content = CloneArray(Recipient.FEncryptedKey);
		}

		/// <summary>
		/// Writes the [0] originator info with a [0] block of certificates and a [1] block of CRLs,
		/// each only when its storage has entries. Each item is encoded by the size-then-write pair
		/// and stored with WriteHeader false, because the saved bytes are already a complete
		/// element.
		/// </summary>
		protected internal void SaveOriginatorInfo(TElASN1ConstrainedTag Tag,
			TElCustomCertStorage OriginatorCertificates, TElCustomCRLStorage OriginatorCRLs)
		{
			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;

			byte[] Buf = null;
			int i, j;

			Tag.TagId = ASN1CONSTR0;

			if (OriginatorCertificates.Count > 0)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				CTag.TagId = ASN1CONSTR0;

				for (i = 0; i < OriginatorCertificates.Count; i++)
				{
					j = 0;
					OriginatorCertificates[i].SaveToBuffer(ref Buf, ref j);
					SetLength(ref Buf, j);
					OriginatorCertificates[i].SaveToBuffer(ref Buf, ref j);
					SetLength(ref Buf, j);

					STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
					STag.WriteHeader = false;
					STag.Content = CloneArray(Buf);
				}
			}

			if (OriginatorCRLs.Count > 0)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				CTag.TagId = ASN1CONSTR1;

				for (i = 0; i < OriginatorCRLs.Count; i++)
				{
					j = 0;
					OriginatorCRLs[i].SaveToBuffer(ref Buf, ref j);
					SetLength(ref Buf, j);
					OriginatorCRLs[i].SaveToBuffer(ref Buf, ref j);
					SetLength(ref Buf, j);

					STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
					STag.WriteHeader = false;
					STag.Content = CloneArray(Buf);
				}
			}
		}

		/// <summary>
		/// Writes the content-type OID, the content-encryption AlgorithmIdentifier and the
		/// ciphertext. By default the ciphertext goes into an OCTET STRING inside a constructed
		/// [0]; with FUseImplicitContentEncoding it goes into a primitive [0].
		/// ProcessEncryptedContentInfo accepts both forms.
		/// </summary>
		protected internal void SaveEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;

			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OID;
			// do not use references here
			STag.Content = CloneArray(EncryptedContent.FContentType);

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;

			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, EncryptedContent.FContentEncryptionAlgorithm, EncryptedContent.FContentEncryptionAlgorithmParams, 0, true);

			if (!EncryptedContent.FUseImplicitContentEncoding)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				CTag.TagId = ASN1CONSTR0;
				CTag.UndefSize = FUseUndefSize;

				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OCT;
			}
			else
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1IMPLICIT0;
			}

			// The ciphertext comes from DataSource when it is set, otherwise from a copy of
			// EncryptedContent.
			if (EncryptedContent.DataSource == null)
				STag.Content = CloneArray(EncryptedContent.EncryptedContent);
			else
				EncryptedContent.DataSource.Clone(STag.DataSource);
		}


		/// <summary>
		/// Writes SignedData: version, the SET of distinct digest algorithms used by signers, the
		/// encapsulated content, certificates [0], CRLs [1] and the signer info SET. Content,
		/// certificates and CRLs each come either from the object model or, when the
		/// PreserveCached* flags are set and cached bytes exist, from the exact bytes kept at parse
		/// time, written with WriteHeader false.
		/// </summary>
		protected internal void SaveSignedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag, AlgTag;
			TElByteArrayList digests;
			byte[] Buf = null;
			byte[] FullContent = null;

            // Tag is rebound to the new SignedData SEQUENCE, and every later field is appended to
            // it.
            Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
            Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;


			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FSignedData.Version);


			// save digest algorithms
			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SET;

			// this list should contain all digests of signers
			digests = new TElByteArrayList();

			try
			{
				int i;

				// Duplicates are skipped, so signers with digest OIDs A, A, B give the list A, B
				// in signer order.
				for (i = 0; i < FSignedData.SignerCount; i++)
				{
					// search for an digest in the list; if it is not found, add it
					if (digests.IndexOf(FSignedData[i].FDigestAlgorithm) == -1)
						digests.Add(FSignedData[i].FDigestAlgorithm);
				}

				// now save all digests into SET
				for (i = 0; i < digests.Count; i++)
				{
					AlgTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
					SetLength(ref Buf, 0);
					// Buf is emptied on each pass and passed as the parameter bytes of each digest
					// AlgorithmIdentifier.
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgTag, digests[i], Buf, 0, true);
				}
			}
			finally
			{
				object TempObj = digests;
				FreeAndNil(ref TempObj);
				digests = (TElByteArrayList)TempObj;
			}

			// save content
			if (!SignedData.PreserveCachedContent || ((SignedData.RawMultipartContent == null) || (SignedData.RawMultipartContent.Length == 0)))
			{
				
				// Rebuilt path, taken when PreserveCachedContent is off or RawMultipartContent is
				// empty: a ContentInfo with the stored content-type OID, or the data OID when none
				// is set.
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				CTag.TagId = ASN1SEQ;

				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OID;

				if ((FSignedData.FContentType != null) && (FSignedData.FContentType.Length > 0))
					STag.Content = CloneArray(FSignedData.FContentType);
				else
					STag.Content = (byte[])SB_OID_PKCS7_DATA;


				// save content and its digest
				if (FSignedData.DataSource.Size > 0)
				{
					// Implicit form: the data is the content of a primitive [0]. Explicit form: a
					// constructed [0] wraps an OCTET STRING that holds the data.
					if (FUseImplicitContent)
					{
						STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
						STag.TagId = ASN1CONSTR0;

						FSignedData.DataSource.Clone(STag.DataSource);
					}
					else
					{
						TElASN1ConstrainedTag CTag1 = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
						CTag1.TagId = ASN1CONSTR0;
						CTag1.UndefSize = FUseUndefSize;

						STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
						STag.TagId = ASN1OCT;
						FSignedData.DataSource.Clone(STag.DataSource);
					}

					CTag.UndefSize = FUseUndefSize;
				}
				else
				{
					// With an empty DataSource only the OID is written, which is the
					// detached-content form.
					CTag.UndefSize = FUseUndefSize;
				}
			}
			else
			{
				
				// Cached path: prefix, raw payload and postfix are joined into one buffer that is
				// written verbatim. Example: a 12-byte prefix, a 100-byte payload and a 4-byte
				// postfix give a 116-byte element copied as it is.
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;

				STag.WriteHeader = false;

				SetLength(ref FullContent, (int)FSignedData.EnvelopedContentPrefix.Length + FSignedData.RawMultipartContent.Length + FSignedData.EnvelopedContentPostfix.Length);
				SBMove(FSignedData.FEnvelopedContentPrefix, 0, FullContent, 0, FSignedData.EnvelopedContentPrefix.Length);
				SBMove(FSignedData.RawMultipartContent, 0, FullContent, FSignedData.EnvelopedContentPrefix.Length, FSignedData.RawMultipartContent.Length);
				SBMove(FSignedData.FEnvelopedContentPostfix, 0, FullContent, FSignedData.EnvelopedContentPrefix.Length + FSignedData.RawMultipartContent.Length, FSignedData.EnvelopedContentPostfix.Length);
				STag.Content = FullContent;
				SBUtils.__Global.ReleaseArray(ref FullContent);

			}


			
			// Cached certificate bytes from ProcessSignedData already include the [0] header, so
			// they are written with WriteHeader false; otherwise a [0] block is built from
			// FCertStorage only if it holds certificates.
			if (!SignedData.PreserveCachedElements || (SignedData.FEncodedCertificates == null) || (SignedData.FEncodedCertificates.Length == 0))
			{
				if (FSignedData.FCertStorage.Count > 0)
				{
					TElASN1ConstrainedTag CTag1 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					this.SaveCertificates(FSignedData.FCertStorage, CTag1);
					CTag1.TagId = ASN1CONSTR0;
				}
			}
			else
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = this.SignedData.FEncodedCertificates;
			}

			
			// CRLs follow the same rule; the rebuilt [1] block is written when either CRLs or OCSP
			// responses exist.
			if (!SignedData.PreserveCachedElements || (SignedData.FEncodedCRLs == null) || (SignedData.FEncodedCRLs.Length == 0))
			{
				if ((FSignedData.FCRLStorage.Count > 0) || (FSignedData.FOCSPStorage.Count > 0))
				{
					TElASN1ConstrainedTag CTag1 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					this.SaveCRLs(FSignedData.FCRLStorage, FSignedData.FOCSPStorage, CTag1);
					CTag1.TagId = ASN1CONSTR1;
				}
			}
			else
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = this.SignedData.FEncodedCRLs;
			}

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			this.SaveSignerInfos(CTag, FSignedData.FSignerList);
		}

		/// <summary>
		/// Appends each certificate's stored binary as a child without header, so Tag's content is
		/// the concatenated encoded certificates; the caller sets Tag's id. Buf is sized to
		/// CertificateSize and filled from CertificateBinary before a copy is stored.
		/// </summary>
		protected internal void SaveCertificates(TElCustomCertStorage Storage, TElASN1ConstrainedTag Tag)
		{
			int i;

			TElASN1SimpleTag STag;

			byte[] Buf = null;

			for (i = 0; i < Storage.Count; i++)
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;

				SetLength(ref Buf, Storage[i].CertificateSize);
				SBMove(Storage[i].CertificateBinary, 0, Buf, 0, Buf.Length);

				STag.Content = CloneArray(Buf);
			}

			ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Writes every CRL as a child without header, then each OCSP response as a constructed [1]
		/// of the OCSP response OID and the saved response, the layout that ProcessCRLs recognizes
		/// through that OID.
		/// </summary>
		protected internal void SaveCRLs(TElCustomCRLStorage Storage, TElOCSPResponseStorage OcspStorage, TElASN1ConstrainedTag Tag)
		{
			int i, j;

			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;

			byte[] Buf = null;

			for (i = 0; i < Storage.Count; i++)
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;

				j = 0;
				Storage[i].SaveToBuffer(ref Buf, ref j);
				SetLength(ref Buf, j);
				Storage[i].SaveToBuffer(ref Buf, ref j);
				SetLength(ref Buf, j);
				STag.Content = CloneArray(Buf);
			}

			// Save OCSP Responses
			if (OcspStorage != null)
			{
				for (i = 0; i < OcspStorage.Count; i++)
				{
					CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					CTag.TagId = ASN1CONSTR1;

					STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = ASN1OID;
					STag.Content = (byte[])SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE;

					STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
					STag.WriteHeader = false;

					j = 0;
					OcspStorage[i].Save(ref Buf, 0, ref j);
					SetLength(ref Buf, j);
					OcspStorage[i].Save(ref Buf, 0, ref j);
					SetLength(ref Buf, j);

					STag.Content = CloneArray(Buf);
				}
			}

			ReleaseArray(ref Buf);
		}

		/// <summary>
		/// Turns Tag into a SET and appends one signer info per list entry, in list order.
		/// </summary>
		protected internal void SaveSignerInfos(TElASN1ConstrainedTag Tag, SBLists.ArrayList SignerList)
		{
			Tag.TagId = ASN1SET;

			int i;
			TElASN1ConstrainedTag CTag;
			for (i = 0; i < SignerList.Count; i++)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

				__Global.SaveSignerInfo(CTag, SignerList[i] as TElPKCS7Signer);
			}
		}
		/// <summary>
		/// Writes DigestedData: version, digest AlgorithmIdentifier, a ContentInfo always typed as
		/// data that holds FContent in an OCTET STRING inside an explicit [0], and the stored
		/// digest. Nothing is recomputed, so FDigest must already match FContent.
		/// </summary>
		protected internal void SaveDigestedData(TElASN1ConstrainedTag Tag)
		{ 

			TElASN1ConstrainedTag CTag;

			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;


			TElASN1SimpleTag STag;
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FDigestedData.FVersion);

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, FDigestedData.FDigestAlgorithm, FDigestedData.FDigestAlgorithmParams, 0, true);


			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;

			STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OID;
			STag.Content = (byte[])SB_OID_PKCS7_DATA;

			CTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1CONSTR0;
			STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OCT;

			STag.Content = CloneArray(FDigestedData.FContent);

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OCT;
			STag.Content = CloneArray(FDigestedData.FDigest);
		}

		/// <summary>
		/// Writes only the version and the EncryptedContentInfo, matching the two-field rule in
		/// ProcessEncryptedData.
		/// </summary>
		protected internal void SaveEncryptedData(TElASN1ConstrainedTag Tag)
		{
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag STag;
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FEncryptedData.FVersion);

			this.SaveEncryptedContentInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FEncryptedData.FEncryptedContent);
		}

		/// <summary>
		/// Writes the recipient SET, a digest algorithm SET built from the signers' distinct digest
		/// algorithms, the EncryptedContentInfo, optional certificates [0] and CRLs [1] (cached or
		/// rebuilt as in SaveSignedData) and the signer infos. These are the field positions
		/// ProcessSignedEnvelopedData reads.
		/// </summary>
		protected internal void SaveSignedAndEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag STag;

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FSignedAndEnvelopedData.FVersion);

			this.SaveRecipientInfos(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FRecipientList);

			TElASN1ConstrainedTag CTag;

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SET;

			TElByteArrayList digests;

			digests = new TElByteArrayList();

			try
			{
				int i;

				for (i = 0; i < FSignedAndEnvelopedData.SignerCount; i++)
				{
					if (digests.IndexOf(FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm) == -1)
						digests.Add(FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm);
				}

				for (i = 0; i < digests.Count; i++)
				{
					TElASN1ConstrainedTag AlgTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
					// Null is passed as the parameters here, where SaveSignedData passes an empty
					// buffer.
					SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(AlgTag, digests[i], null, 0, true);
				}
			}
			finally
			{
				object TempObj = digests;
				FreeAndNil(ref TempObj);
				digests = (TElByteArrayList)TempObj;
			}

			this.SaveEncryptedContentInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FEncryptedContent);

			if (!SignedAndEnvelopedData.PreserveCachedElements || (FSignedAndEnvelopedData.FEncodedCertificates == null) || (FSignedAndEnvelopedData.FEncodedCertificates.Length == 0))
			{
				if (FSignedAndEnvelopedData.FCertStorage.Count > 0)
				{
					TElASN1ConstrainedTag CTag1 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					this.SaveCertificates(FSignedAndEnvelopedData.FCertStorage, CTag1);
					CTag1.TagId = ASN1CONSTR0;
				}
			}
			else
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = FSignedAndEnvelopedData.FEncodedCertificates;
			}

			if (!SignedAndEnvelopedData.PreserveCachedElements || (FSignedAndEnvelopedData.FEncodedCRLs == null) || (FSignedAndEnvelopedData.FEncodedCRLs.Length == 0))
			{
				if ((FSignedAndEnvelopedData.FCRLStorage.Count > 0) || (FSignedAndEnvelopedData.FOCSPStorage.Count > 0))
				{
					TElASN1ConstrainedTag CTag1 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					this.SaveCRLs(FSignedAndEnvelopedData.FCRLStorage, FSignedAndEnvelopedData.FOCSPStorage, CTag1);
					CTag1.TagId = ASN1CONSTR1;
				}
			}
			else
			{
				STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				STag.WriteHeader = false;
				STag.Content = FSignedAndEnvelopedData.FEncodedCRLs;
			}

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			this.SaveSignerInfos(CTag, FSignedAndEnvelopedData.FSignerList);

		}

		/// <summary>
		/// Writes AuthenticatedData in the order ProcessAuthenticatedData reads it. The [1] digest
		/// algorithm is written only when authenticated attributes exist. The content is one OCTET
		/// STRING for at most one content part, otherwise a constructed OCTET STRING with one
		/// segment per part. The MAC is written as stored.
		/// </summary>
		protected internal void SaveAuthenticatedData(TElASN1ConstrainedTag Tag)
		{
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag STag;
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FAuthenticatedData.FVersion);

			if (FAuthenticatedData.FOriginatorCertificates.Count > 0 || FAuthenticatedData.FOriginatorCRLs.Count > 0)
				this.SaveOriginatorInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag,
					FAuthenticatedData.FOriginatorCertificates, FAuthenticatedData.FOriginatorCRLs);

			this.SaveRecipientInfos(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FAuthenticatedData.FRecipientList);

			TElASN1ConstrainedTag CTag;

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, FAuthenticatedData.FMacAlgorithm, null, 0, true);

			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				// 0xA1 is passed as the tag for this AlgorithmIdentifier, the [1] form
				// ProcessAuthenticatedData looks for after the MAC algorithm.
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(CTag, FAuthenticatedData.FDigestAlgorithm, null, 0xA1, true);
			}

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1SEQ;

			STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OID;
			STag.Content = FAuthenticatedData.FContentType;

			CTag = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1CONSTR0;

			// Example: three content parts give [0] { 24 { 04, 04, 04 } }, while zero or one part
			// gives [0] { 04 } filled from DataSource.
			if (FAuthenticatedData.ContentPartCount <= 1)
			{
				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OCT;

				FAuthenticatedData.DataSource.Clone(STag.DataSource);
			}
			else
			{
				TElASN1ConstrainedTag CTag1 = CTag.GetField(CTag.AddField(true)) as TElASN1ConstrainedTag;
				CTag1.TagId = ASN1OCT_CONSTRUCTED;

				int i;

				for (i = 0; i < FAuthenticatedData.ContentPartCount; i++)
				{
					STag = CTag1.GetField(CTag1.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = ASN1OCT;

					FAuthenticatedData.get_ContentParts(i).Clone(STag.DataSource);
				}
			}

			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                SBPKCS7Utils.__Global.SaveAttributes(CTag, FAuthenticatedData.FAuthenticatedAttributes,ASN1SET);
				CTag.TagId = ASN1CONSTR2;
			}

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OCT;
			STag.Content = FAuthenticatedData.FMac;



			if (FAuthenticatedData.FUnauthenticatedAttributes.Count > 0)
			{
				CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                SBPKCS7Utils.__Global.SaveAttributes(CTag, FAuthenticatedData.FUnauthenticatedAttributes, ASN1SET);
				CTag.TagId = ASN1CONSTR3;
			}
		}

		/// <summary>
		/// Writes AuthEnvelopedData: version, optional originator info, recipients, the
		/// authenticated EncryptedContentInfo, optional [2] authenticated attributes, the MAC OCTET
		/// STRING and optional [3] unauthenticated attributes. The MAC comes from FMacDataSource
		/// when it is set, otherwise from a copy of FMac.
		/// </summary>
		protected internal void SaveAuthEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = ASN1SEQ;
			Tag.UndefSize = FUseUndefSize;

			TElASN1SimpleTag STag;
			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1INT;
			STag.Content = GetByteArrayFromByte((byte) FAuthEnvelopedData.FVersion);

			if (FAuthEnvelopedData.FOriginatorCertificates.Count > 0 || FAuthEnvelopedData.FOriginatorCRLs.Count > 0)
				this.SaveOriginatorInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag,
					FAuthEnvelopedData.FOriginatorCertificates, FAuthEnvelopedData.FOriginatorCRLs);

			this.SaveRecipientInfos(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FAuthEnvelopedData.FRecipientList);

			this.SaveEncryptedContentInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, FAuthEnvelopedData.FAuthEncryptedContent);

			if (FAuthEnvelopedData.FAuthenticatedAttributes.Count > 0)
			{
				TElASN1ConstrainedTag CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                SBPKCS7Utils.__Global.SaveAttributes(CTag, FAuthEnvelopedData.FAuthenticatedAttributes, ASN1SET);
				CTag.TagId = ASN1CONSTR2;
			}

			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OCT;
			if (FAuthEnvelopedData.FMacDataSource != null)
				FAuthEnvelopedData.FMacDataSource.Clone(STag.DataSource);
            else
			    STag.Content = CloneArray(FAuthEnvelopedData.FMac);

			if (FAuthEnvelopedData.FUnauthenticatedAttributes.Count > 0)
			{
				TElASN1ConstrainedTag CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                SBPKCS7Utils.__Global.SaveAttributes(CTag, FAuthEnvelopedData.FUnauthenticatedAttributes, ASN1SET);
				CTag.TagId = ASN1CONSTR3;
			}
		}

		/// <summary>
		/// Builds the ContentInfo inside Tag: an OID tag and a [0] wrapper are added before the
		/// type is looked at, then the OID is filled in and the writer for FContentType fills the
		/// [0]. With ctUnknown and no custom OID, the OID tag and [0] stay without content.
		/// </summary>
		protected internal void SaveMessage(TElASN1ConstrainedTag Tag)
		{

			TElASN1SimpleTag STag;
			TElASN1ConstrainedTag CTag;


			STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			STag.TagId = ASN1OID;

			CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			CTag.TagId = ASN1CONSTR0;
			CTag.UndefSize = FUseUndefSize;

			if (FContentType == TSBPKCS7ContentType.ctEnvelopedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_ENVELOPED_DATA;
				this.SaveEnvelopedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_SIGNED_DATA;
				this.SaveSignedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctDigestedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_DIGESTED_DATA;
				this.SaveDigestedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_ENCRYPTED_DATA;
				this.SaveEncryptedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_DATA;
				// For ctData a new OCTET STRING holding a copy of FData goes inside the [0].
				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OCT;
				STag.Content = CloneArray(FData);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA;
				this.SaveSignedAndEnvelopedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctAuthenticatedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_AUTHENTICATED_DATA;
				this.SaveAuthenticatedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctCompressedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_COMPRESSED_DATA;
				this.SaveCompressedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctTimestampedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_TIMESTAMPED_DATA;
				this.SaveTimestampedData(CTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				STag.Content = (byte[])SB_OID_PKCS7_AUTH_ENVELOPED_DATA;
				this.SaveAuthEnvelopedData(CTag);
			}
			else if ((FContentType == TSBPKCS7ContentType.ctUnknown) && (FCustomContentType != null) && (FCustomContentType.Length > 0))
			{
				STag.Content = FCustomContentType;
				STag = CTag.GetField(CTag.AddField(false)) as TElASN1SimpleTag;
				STag.TagId = ASN1OCT;
				// FData from ProcessUnknownData already holds a complete element with its header,
				// so it is written as it is.
				STag.WriteHeader = false;
				STag.Content = CloneArray(FData);
			}
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not reach FData.
		/// </summary>
		protected internal void SetData(byte[] V)
		{
			FData = CloneArray(V);
		}

		protected internal void SetCustomContentType(byte[] V)
		{
			FCustomContentType = CloneArray(V);
		}
		#endregion

		#endregion

		#region PUBLIC

		#region METHODS

		/// <summary>
		/// Creates the empty tag tree and all content objects; FOwner is set for enveloped,
		/// compressed, signed, encrypted, signed-and-enveloped and auth-enveloped data, but not for
		/// digested, authenticated or timestamped data. Defaults: explicit content tagging,
		/// indefinite lengths on save, an outer ContentInfo expected and unknown content types
		/// accepted.
		/// </summary>
		public TElPKCS7Message() : base()
		{
			FMessage = TElASN1ConstrainedTag.CreateInstance();

			FEnvelopedData = new TElPKCS7EnvelopedData();
			FEnvelopedData.FOwner = this;

			FCompressedData = new TElPKCS7CompressedData();
			FCompressedData.FOwner = this;

			FSignedData = new TElPKCS7SignedData();
			FSignedData.FOwner = this;

			FDigestedData = new TElPKCS7DigestedData();

			FEncryptedData = new TElPKCS7EncryptedData();
			FEncryptedData.FOwner = this;

			FSignedAndEnvelopedData = new TElPKCS7SignedAndEnvelopedData();
			FSignedAndEnvelopedData.FOwner = this;

			FAuthenticatedData = new TElPKCS7AuthenticatedData();

			FTimestampedData = new TElPKCS7TimestampedData();

			FAuthEnvelopedData = new TElPKCS7AuthEnvelopedData();
			FAuthEnvelopedData.FOwner = this;

			FUseImplicitContent = false;
			FUseUndefSize = true;
			FNoOuterContentInfo = false;
            FAllowUnknownContentTypes = true;
			FCustomContentType = EmptyArray();
		}

		/// <summary>
		/// Frees the tree and every content object, each through a TempObj round trip so that the
		/// fields end up null, releases the byte arrays, and runs the base Destroy last.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FMessage;
			FreeAndNil(ref TempObj);
			FMessage = (TElASN1ConstrainedTag)TempObj;

			TempObj = FEnvelopedData;
			FreeAndNil(ref TempObj);
			FEnvelopedData = (TElPKCS7EnvelopedData)TempObj;

			TempObj = FCompressedData;
			FreeAndNil(ref TempObj);
			FCompressedData = (TElPKCS7CompressedData)TempObj;

			TempObj = FSignedData;
			FreeAndNil(ref TempObj);
			FSignedData = (TElPKCS7SignedData)TempObj;

			TempObj = FDigestedData;
			FreeAndNil(ref TempObj);
			FDigestedData = (TElPKCS7DigestedData)TempObj;

			TempObj = FEncryptedData;
			FreeAndNil(ref TempObj);
			FEncryptedData = (TElPKCS7EncryptedData)TempObj;

			TempObj = FSignedAndEnvelopedData;
			FreeAndNil(ref TempObj);
			FSignedAndEnvelopedData = (TElPKCS7SignedAndEnvelopedData)TempObj;

			TempObj = FAuthenticatedData;
			FreeAndNil(ref TempObj);
			FAuthenticatedData = (TElPKCS7AuthenticatedData)TempObj;

			TempObj = FTimestampedData;
			FreeAndNil(ref TempObj);
			FTimestampedData = (TElPKCS7TimestampedData)TempObj;

			TempObj = FAuthEnvelopedData;
			FreeAndNil(ref TempObj);
			FAuthEnvelopedData = (TElPKCS7AuthEnvelopedData)TempObj;

			ReleaseArrays(ref FData, ref FCustomContentType);

			base.Destroy();
		}

		/// <summary>
		/// Clears FData, the custom OID and the tag tree; the content objects keep their data and
		/// FContentType is unchanged.
		/// </summary>
		public void Reset()
		{
			TElPKCS7Message tempElPKCS7Message;
			tempElPKCS7Message = this;

			tempElPKCS7Message.Clear();
			FMessage.Clear();

		}

		/// <summary>
		/// Accepts the encoded bytes or their Base64 text, in Unicode or single-byte form; Base64
		/// is decoded into Buf first, and any other input is copied. One top-level element is
		/// parsed into FMessage. A parse failure clears the tree and returns an error code;
		/// otherwise ProcessMessage's result is returned. Buf is released on every exit.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			TElPKCS7Message tempElPKCS7Message;
			tempElPKCS7Message = this;


			int result, i, Size, Len;

			byte[] Buf = null;

			FMessage.Clear();
			tempElPKCS7Message.Clear();

			try
			{
				// A null Buffer is handled as length 0.
				Len = (Buffer != null) ? Buffer.Length : 0;

				if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, Len))
				{
					// Size starts at the input length, an upper bound for the decoded output, and
					// the decoder sets it to the number of bytes produced, which is what the
					// parser receives.
					Size = Len;
					SetLength(ref Buf, Size);
					SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref Buf, ref Size);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, Len))
				{
					Size = Len;
					SetLength(ref Buf, Size);
					SBEncoding.__Global.Base64Decode(Buffer, ref Buf, ref Size);
				}
				else
				{
					Buf = CloneArray(Buffer);
					Size = Len;
				}

				i = 0;
				try
				{
					// -1 from LoadFromBufferSingle means failure. A restriction-violation
					// exception becomes ERROR_MESSAGE_TOO_LARGE, and other exceptions become
					// ERROR_INVALID_ASN_DATA unless the handler asks for a rethrow.
					i = FMessage.LoadFromBufferSingle(Buf, 0, Size);
					if (i == -1)
						result = ERROR_INVALID_ASN_DATA;
					else
						result = 0;
				}
				catch (EElASN1RestrictionViolationError)
				{
					// message is too large
					result = ERROR_MESSAGE_TOO_LARGE;
				}
				catch (Exception E)
				{
					if (DefaultExceptionHandler(E, ""))
						throw;

					result = ERROR_INVALID_ASN_DATA;
				}

				// A failed parse clears the partly built tree, and ProcessMessage runs only after
				// a complete parse.
				if (result != 0)
					FMessage.Clear();
				else
					result = tempElPKCS7Message.ProcessMessage();
			}
			finally
			{
				ReleaseArray(ref Buf);
			}

			return result;
		}

		/// <summary>
		/// FMessage itself becomes the ContentInfo SEQUENCE, so SaveMessage adds the OID and [0]
		/// straight to it; the bool result and the Size handling come from FMessage.SaveToBuffer.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			

			TElPKCS7Message tempElPKCS7Message;
			tempElPKCS7Message = this;
			bool result;

			FMessage.Clear();

			FMessage.TagId = ASN1SEQ;
			FMessage.UndefSize = FUseUndefSize;

			tempElPKCS7Message.SaveMessage(FMessage);

			result = FMessage.SaveToBuffer(ref Buffer, ref Size);

			return result;
		}

		public int LoadFromStream(Stream Stream, int Count = 0)
		{
			TElPKCS7Message tempElPKCS7Message;
			tempElPKCS7Message = this;
			int result;

			FMessage.Clear();

			tempElPKCS7Message.Clear();

			// Stream loading sets MaxSimpleTagLength to 8192 before parsing, and it does no Base64
			// detection.
			FMessage.MaxSimpleTagLength = 8192;

			if (!FMessage.LoadFromStreamSingle(Stream, (long)Count))
			{
				result = ERROR_INVALID_ASN_DATA;

				FMessage.Clear();

				return result;
			}

			result = tempElPKCS7Message.ProcessMessage();


			return result;
		}

		public int LoadFromStream(Stream Stream, bool ReadOnly, int Count = 0)
		{
			TElPKCS7Message tempElPKCS7Message;
			tempElPKCS7Message = this;
			int result;

			FMessage.Clear();

			tempElPKCS7Message.Clear();

			FMessage.MaxSimpleTagLength = 8192;

			// ReadOnly is handed to the parser, and SignedData and AuthenticatedData content is
			// later attached in the same mode through FMessage.ReadOnly.
			if (!FMessage.LoadFromStreamSingle(Stream, ReadOnly, (long)Count))
			{
				result = ERROR_INVALID_ASN_DATA;

				FMessage.Clear();

				return result;
			}

			result = tempElPKCS7Message.ProcessMessage();


			return result;
		}

		/// <summary>
		/// Builds the tree the same way as SaveToBuffer and writes it to Stream.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			TElPKCS7Message tempElPKCS7Message;
			

			tempElPKCS7Message = this;

			FMessage.Clear();

			FMessage.TagId = ASN1SEQ;
			FMessage.UndefSize = FUseUndefSize;

			tempElPKCS7Message.SaveMessage(FMessage);

			FMessage.SaveToStream(Stream);
		}




		#endregion

		#region PROPERTIES
		/// <summary>
		/// Setting it matters before a load only when NoOuterContentInfo is true, and before a save
		/// it chooses the writer.
		/// </summary>
		public TSBPKCS7ContentType ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				FContentType = value;
			}
		}

		/// <summary>
		/// The getter returns the stored array itself, while the setter stores a copy through
		/// SetData.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return FData;
			}

			set
			{
				TElPKCS7Message tempElPKCS7Message;
				tempElPKCS7Message = this;
				tempElPKCS7Message.SetData(value);
			}
		}

		public TElPKCS7EnvelopedData EnvelopedData
		{
			get
			{
				return FEnvelopedData;
			}
		}

		public TElPKCS7CompressedData CompressedData
		{
			get
			{
				return FCompressedData;
			}
		}

		public TElPKCS7SignedData SignedData
		{
			get
			{
				return FSignedData;
			}
		}

		public TElPKCS7DigestedData DigestedData
		{
			get
			{
				return FDigestedData;
			}
		}

		public TElPKCS7EncryptedData EncryptedData
		{
			get
			{
				return FEncryptedData;
			}
		}

		public TElPKCS7SignedAndEnvelopedData SignedAndEnvelopedData
		{
			get
			{
				return FSignedAndEnvelopedData;
			}
		}

		public TElPKCS7AuthenticatedData AuthenticatedData
		{
			get
			{
				return FAuthenticatedData;
			}
		}

		public TElPKCS7TimestampedData TimestampedData
		{
			get
			{
				return FTimestampedData;
			}
		}

		public TElPKCS7AuthEnvelopedData AuthEnvelopedData
		{
			get
			{
				return FAuthEnvelopedData;
			}
		}

		public bool UseImplicitContent
		{
			get
			{
				return FUseImplicitContent;
			}

			set
			{
				FUseImplicitContent = value;
			}
		}

		public bool UseUndefSize
		{
			get
			{
				return FUseUndefSize;
			}

			set
			{
				FUseUndefSize = value;
			}
		}

		public bool NoOuterContentInfo
		{
			get
			{
				return FNoOuterContentInfo;
			}

			set
			{
				FNoOuterContentInfo = value;
			}
		}
        
        public bool AllowUnknownContentTypes
        {
            get
            {
                return FAllowUnknownContentTypes;
            }
            set
            {
                FAllowUnknownContentTypes = value;
            }
        }

		/// <summary>
		/// The setter copies through SetCustomContentType, and the getter returns the stored array.
		/// </summary>
		public byte[] CustomContentType
		{
			get
			{
				return FCustomContentType;
			}

			set
			{
				TElPKCS7Message tempElPKCS7Message;
				tempElPKCS7Message = this;

				tempElPKCS7Message.SetCustomContentType(value);
			}
		}



		#endregion


		#endregion


		#region SBPKCSMessage
		/// <summary>
		/// Works out the header bytes around the signed content inside the encapsulated ContentInfo
		/// EnvDataTag. Prefix gets the headers as encoded, covering the SEQUENCE, OID, [0] and
		/// inner string. Postfix gets one zero pair per indefinite length. PrefixDER is a
		/// definite-length version of Prefix, sized from the total of FSignedData's content parts;
		/// with no indefinite length it is a copy of Prefix.
		/// </summary>
		public void hbv(TElASN1ConstrainedTag EnvDataTag, ref byte[] Prefix, ref byte[] Postfix, ref byte[] PrefixDER)
		{

			byte[] buf = null, EncOid = null;
			int i;
			Postfix = EmptyArray();
			Prefix = EmptyArray();
			PrefixDER = EmptyArray();

			TElASN1CustomTag tag;
			long size;

			bool undefSize = false;
			Byte tagID = ASN1OCT;

			size = 0;
			// size is the total payload length, summed from FSignedData's content parts, which
			// ProcessContentInfo filled just before this call.
			for (i = 0; i<FSignedData.ContentPartCount; i++)
				size += FSignedData.get_ContentParts(i).Size;

			// A ContentInfo with only the OID: Prefix is the full encoding of the SEQUENCE, and
			// Postfix stays empty.
			if (EnvDataTag.Count == 1 && EnvDataTag.GetField(0).CheckType(ASN1OID, false))
			{   // tag without header
				// save OID only //
				i = 0;
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref i);
				SetLength(ref Prefix, i);
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref i);
				SetLength(ref Prefix, i);
			}
			else if (EnvDataTag.Count >= 2 && EnvDataTag.GetField(0).CheckType(ASN1OID, false)
				&& EnvDataTag.GetField(1).CheckType(ASN1CONSTR0, true))
			{ // sequence of EnvData OID and EnvData content
				// save outer info //
				if (EnvDataTag.UndefSize)
				{
					// Indefinite length: the tag id is followed by the single byte 0x80, and the
					// matching 00 00 goes into Postfix.
					Prefix = SBConcatArrays(EnvDataTag.TagId, GetByteArrayFromByte((byte) ASN1_UNDEF_SIZE_FLAG));
					Postfix = BytesOfString("\0\0");
					undefSize = true;
				}
				else
					Prefix = ASN1WriteTagAndLength(EnvDataTag.TagId, EnvDataTag.TagContentSize);

				// save OID //
				i = 0;
				EnvDataTag.GetField(0).SaveToBuffer(ref buf, ref i);
				SetLength(ref buf, i);
				EnvDataTag.GetField(0).SaveToBuffer(ref buf, ref i);
				SetLength(ref buf, i);

				EncOid = CloneArray(buf);
				Prefix = SBConcatArrays(Prefix, buf);

				// save explicit tagged EnvelopedContent prefix //
				if (EnvDataTag.GetField(1).UndefSize)
				{
					Prefix = SBConcatArrays(Prefix, SBConcatArrays(EnvDataTag.GetField(1).TagId,
						GetByteArrayFromByte((byte) ASN1_UNDEF_SIZE_FLAG)));

					// Zero pairs are added at the front, so the innermost element closes first;
					// for example, SEQUENCE and [0] both indefinite give Postfix 00 00 00 00.
					Postfix = SBConcatArrays(BytesOfString("\0\0"), Postfix);

					undefSize = true;
				}
				else // explicit tag
					Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(EnvDataTag.GetField(1).TagId, EnvDataTag.GetField(1).TagContentSize));

				// save DER prefix //
				tag = (EnvDataTag.GetField(1) as TElASN1ConstrainedTag).GetField(0);
				tagID = tag.TagId;
				// An indefinite primitive inner string adds its tag, 0x80 and its own 00 00; an
				// indefinite constructed one adds nothing to Prefix but still sets undefSize.
				if (tag.UndefSize)
				{
					if (!tag.IsConstrained)
					{
						Prefix = SBConcatArrays(Prefix, SBConcatArrays(tag.TagId,
							GetByteArrayFromByte((byte) ASN1_UNDEF_SIZE_FLAG)));
						Postfix = SBConcatArrays(BytesOfString("\0\0"), Postfix);
					}

					undefSize = true;
				}
				else if (!tag.IsConstrained)
				{
					// A definite primitive inner string gets a header sized from its DataSource; a
					// definite constructed OCTET STRING uses its content size.
					Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(tag.TagId, (tag as TElASN1SimpleTag).DataSource.Size));
				}
				else if (tag.TagNum == ASN1OCT)
				{
					Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(tag.TagId, tag.TagContentSize));
				}
			}

			// Rebuilds the headers from the inside out with definite lengths. Example: size 100
			// gives 04 64, then A0 66 (2 + 100), and with an 11-byte encoded OID the SEQUENCE
			// length is 2 + 2 + 11 + 100 = 115, giving 30 73.
			if (undefSize)
			{
				buf = ASN1WriteTagAndLength(tagID, size);

				buf = SBConcatArrays(ASN1WriteTagAndLength(ASN1CONSTR0, buf.Length + size), buf);

				buf = SBConcatArrays(EncOid, buf);

				PrefixDER = SBConcatArrays(ASN1WriteTagAndLength(ASN1SEQ, buf.Length + size), buf);
			}
			else
				PrefixDER = CloneArray(Prefix);

		}

		#endregion

	}

}
