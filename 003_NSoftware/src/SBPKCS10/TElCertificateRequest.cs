/*
 * Builds, signs, parses and serializes PKCS#10 certificate requests, and exports the matching
 * private key as raw bytes, PEM or PVK. Generate picks or checks the key material and fills the
 * algorithm identifiers. It then writes CertificationRequestInfo (version, subject, public key
 * info, attributes), signs it through Sign, and re-parses its own output with LoadFromBuffer so
 * the parsed fields match the stored encoding. Loading runs LoadFromBuffer, then
 * ParseCertificateRequest, then ProcessAttributes, which fill the subject, attributes, extensions,
 * key material, signature and the exact signed bytes that ValidateSignature checks. FOptions bits
 * control name string tags, the subject key identifier and which extension-request OID is written.
 */
using System;
using System.IO;
using SBArrayUtils;
using SBASN1;
using SBASN1Tree;
using SBBaseClasses;
using SBCRL;
using SBCertChain;
using SBConstants;
using SBCustomCertStorage;
using SBHashFunction;
using SBMSKeyBlob;
using SBPEM;
using SBPKCS7;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBRC4;
using SBRDN;
using SBRandom;
using SBSymmetricCrypto;
using SBTypes;
using SBUtils;
using SBX509;
using SBX509Ext;
using SBAlgorithmIdentifier;

namespace SBPKCS10
{
	/// <summary>
	/// Holds one certificate request and owns the name, attribute, extension, key material and
	/// algorithm identifier objects in its fields. Destroy and the loading and generating paths
	/// free the ones they replace.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElCertificateRequest : TSBControlBase
	{
		/// <summary>
		/// Complete encoded request as last loaded or generated. The SaveToBuffer and PEM overloads
		/// emit exactly these bytes, so edits to Subject or Attributes appear in the output only
		/// after the next Generate.
		/// </summary>
		private Byte[] FSource;
		private TElRelativeDistinguishedName FName;
		private TElPKCS7Attributes FAttributes;
		/// <summary>
		/// Written as the INTEGER version; on load only the first content byte is taken.
		/// </summary>
		private Int32 FVersion;
		/// <summary>
		/// Subject public key bits, with the leading BIT STRING byte removed when it is zero, as
		/// ParseCertificateRequest stores them.
		/// </summary>
		private Byte[] FPublicKey;
		private TElAlgorithmIdentifier FSignatureAlgorithmIdentifier;
		/// <summary>
		/// Algorithm of the subject public key, written into SubjectPublicKeyInfo and kept apart
		/// from the signature algorithm above. WriteSubjectPublicKeyInfo returns an empty array
		/// while it is null.
		/// </summary>
		private TElAlgorithmIdentifier FAlgorithmIdentifier;
		private Byte[] FSignature;
		private TElCertificateExtensions FExtensions;
		/// <summary>
		/// Key used both to write the public key and to sign. After Generate it holds the private
		/// part too, while a parsed request has only the public part.
		/// </summary>
		private TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Exact encoded CertificationRequestInfo bytes copied from the input during parsing.
		/// ValidateSignature checks the signature against these bytes, not against a re-encoding.
		/// </summary>
		private Byte[] FTBS;
		/// <summary>
		/// Bit flags: 1 adds a subject key identifier extension, 2 writes the extensions attribute
		/// under the MS OID, and 4 retags subject name values before writing. The constructor sets
		/// 4.
		/// </summary>
		private Int16 FOptions;
		/// <summary>
		/// When true, Generate keeps and checks the current FKeyMaterial instead of generating a
		/// fresh key.
		/// </summary>
		private Boolean FPreserveKeyMaterial;

		/// <summary>
		/// Resets all parsed state before a new load. It empties the subject, attributes and
		/// extensions, drops the byte arrays, and frees the algorithm identifiers and key material
		/// so they come back null. FOptions, FPreserveKeyMaterial and FTBS are left unchanged.
		/// </summary>
		protected void ClearInfo()
		{
			FName.Count = 0;
			FAttributes.Count = 0;
			FVersion = 0;
			SBUtils.__Global.SetLength(ref FPublicKey, 0);
			SBUtils.__Global.SetLength(ref FSignature, 0);
			if (FAlgorithmIdentifier != null)
			{
				Object tempObject = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
			}
			if (FSignatureAlgorithmIdentifier != null)
			{
				Object tempObject2 = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject2;
			}
			if (FKeyMaterial != null)
			{
				Object tempObject3 = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject3);
				FKeyMaterial = (TElPublicKeyMaterial)tempObject3;
			}
			// FSource is cleared too, so SaveToBuffer has nothing to return until a load or
			// Generate completes.
			SBUtils.__Global.SetLength(ref FSource, 0);
			FExtensions.ClearExtensions();
		}

		/// <summary>
		/// The signature covers the encoded CertificationRequestInfo, so the info must be written
		/// before signing. Sign's result is stored in FSignature before WriteSignature encodes it,
		/// giving SEQUENCE { info, signatureAlgorithm, BIT STRING signature }.
		/// </summary>
		protected Byte[] WriteCertificateRequest()
		{
			var TempBuffers = new Byte[3][];
			TempBuffers[0] = WriteCertificationRequestInfo();
			FSignature = Sign(TempBuffers[0]);
			TempBuffers[1] = WriteSignatureAlgorithm();
			TempBuffers[2] = WriteSignature();
			var TempResult = SBASN1.__Global.WriteArraySequence(TempBuffers);
			return TempResult;
		}

		protected Byte[] WriteCertificationRequestInfo()
		{
			var TempList = new Byte[4][];
			// The version INTEGER comes first, in the order PKCS#10 defines for these four fields.
			TempList[0] = SBASN1.__Global.WriteInteger(FVersion, 2);
			TempList[1] = WriteName(FName);
			TempList[2] = WriteSubjectPublicKeyInfo();
			TempList[3] = WriteAttributes();
			return SBASN1.__Global.WriteArraySequence(TempList);
		}

		/// <summary>
		/// Encodes the signature AlgorithmIdentifier with the size-query pattern used throughout
		/// this class. A first SaveToBuffer call with size 0 only reports the needed length; the
		/// array is then sized and a second call fills it. A null identifier yields an empty array.
		/// </summary>
		protected Byte[] WriteSignatureAlgorithm()
		{
			if (FSignatureAlgorithmIdentifier == null)
			{
				return SBUtils.__Global.EmptyArray();
			}
			Int32 TempSize = 0;
			Byte[] Result = default;
			FSignatureAlgorithmIdentifier.SaveToBuffer(ref Result, ref TempSize);
			SBUtils.__Global.SetLength(ref Result, TempSize);
			if (TempSize > 0)
			{
				FSignatureAlgorithmIdentifier.SaveToBuffer(ref Result, ref TempSize);
				SBUtils.__Global.SetLength(ref Result, TempSize);
			}
			return Result;
		}

		protected Byte[] WriteSignature()
		{
			// FSignature holds the bare signature bytes; WriteBitString wraps them as a BIT
			// STRING.
			return SBASN1.__Global.WriteBitString(FSignature);
		}

		/// <summary>
		/// Encodes the subject name. With option bit 4 it first rewrites each value's string tag in
		/// the passed name itself, so the change persists on Subject. The email OID gets tag 22
		/// (IA5String) and every other attribute gets 19 (PrintableString). If SaveToTag fails the
		/// result is an empty array.
		/// </summary>
		protected Byte[] WriteName(TElRelativeDistinguishedName Name)
		{
			Int32 i;

			Int32 LastIndex;

			if ((FOptions & 4) != 0)
			{
				LastIndex = Name.Count - 1;
				i = 0;
				// Runs i from 0 to Count-1; an empty name skips the loop.
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						if (SBUtils.__Global.CompareContent(Name.get_OIDs(i), SBConstants.__Global.SB_CERT_OID_EMAIL))
						{
							Name.set_Tags(i, 22);
						}
						else
						{
							Name.set_Tags(i, 19);
						}
						i++;
					} while (i != LastIndex);
				}
			}
			Byte[] NameBuf = SBUtils.__Global.EmptyArray();
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Name.SaveToTag(Tag))
				{
					// i is reused as the size counter for the two-pass save: 0 asks for the
					// length, and the second call writes the bytes.
					i = 0;
					Tag.SaveToBuffer(ref NameBuf, ref i);
					SBUtils.__Global.SetLength(ref NameBuf, i);
					Tag.SaveToBuffer(ref NameBuf, ref i);
					SBUtils.__Global.SetLength(ref NameBuf, i);
				}
			}
			finally
			{
				Object tempObject = Tag;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Tag = (TElASN1ConstrainedTag)tempObject;
			}
			return NameBuf;
		}

		/// <summary>
		/// Builds SubjectPublicKeyInfo as SEQUENCE { AlgorithmIdentifier, BIT STRING key }.
		/// RawPublicKey is set on RSA material before SavePublic writes the key. A null public key
		/// identifier returns an empty array before the key is touched.
		/// </summary>
		protected Byte[] WriteSubjectPublicKeyInfo()
		{
			var TempList = new Byte[2][];
			Byte[] PublicKey = null;
			Byte[] AlgID = null;
			try
			{
				if (FAlgorithmIdentifier == null)
				{
					return SBUtils.__Global.EmptyArray();
				}
				if (FKeyMaterial is TElRSAKeyMaterial)
				{
					(FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
				}
				Int32 KeyLen = 0;
				// Size-query call: KeyLen starts at 0 and receives the length, then the second
				// call fills the sized array.
				FKeyMaterial.SavePublic(ref PublicKey, 0, ref KeyLen);
				SBUtils.__Global.SetLength(ref PublicKey, KeyLen);
				FKeyMaterial.SavePublic(ref PublicKey, 0, ref KeyLen);
				SBUtils.__Global.SetLength(ref PublicKey, KeyLen);
				PublicKey = SBASN1.__Global.WriteBitString(PublicKey);
				Int32 AlgIDSize = 0;
				FAlgorithmIdentifier.SaveToBuffer(ref AlgID, ref AlgIDSize);
				SBUtils.__Global.SetLength(ref AlgID, AlgIDSize);
				FAlgorithmIdentifier.SaveToBuffer(ref AlgID, ref AlgIDSize);
				SBUtils.__Global.SetLength(ref AlgID, AlgIDSize);
				SBUtils.__Global.SetLength(ref TempList, 2);
				TempList[0] = AlgID;
				TempList[1] = PublicKey;
				return SBASN1.__Global.WriteArraySequence(TempList);
			}
			finally
			{
				// The sequence is already encoded at this point, so the intermediate arrays are
				// released on every exit, including the early empty return.
				SBUtils.__Global.ReleaseArrays(ref PublicKey, ref AlgID);
				TempList = null;
			}
		}

		/// <summary>
		/// Writes the attribute set. Each attribute becomes SEQUENCE { OID, SET of its values },
		/// and the values are stored already encoded and copied in without re-encoding. When any
		/// extension is included or other extensions exist, one extra slot is added and
		/// WriteExtensionsAttribute fills it. Example: two attributes plus extensions give a
		/// three-element list passed to WriteA0.
		/// </summary>
		protected Byte[] WriteAttributes()
		{
			// The context struct carries the scratch lists so WriteExtensionsAttribute can reuse
			// them by reference.
			AttributeWriteContext lp = default;
			lp.Request = this;
			try
			{
				// Lst gets one slot per attribute, and TmpLst always holds two items: the OID and
				// the value set.
				SBUtils.__Global.SetLength(ref lp.Lst, FAttributes.Count);
				SBUtils.__Global.SetLength(ref lp.SetLst, 1);
				SBUtils.__Global.SetLength(ref lp.TmpLst, 2);
				Int32 LastAttrIndex = FAttributes.Count - 1;
				Int32 i = 0;
				if (i <= LastAttrIndex)
				{
					LastAttrIndex++;
					do
					{
						lp.TmpLst[0] = SBASN1.__Global.WriteOID(FAttributes[i]);
						// SetLst is resized to this attribute's value count on each pass, so an
						// attribute with no values yields an empty SET.
						SBUtils.__Global.SetLength(ref lp.SetLst, FAttributes.get_Values(i).Count);
						Int32 LastValueIndex = FAttributes.get_Values(i).Count - 1;
						{
							Int32 j = 0;
							if (j <= LastValueIndex)
							{
								LastValueIndex++;
								do
								{
									lp.SetLst[j] = FAttributes.get_Values(i)[j];
									j++;
								} while (j != LastValueIndex);
							}
						}
						lp.TmpLst[1] = SBASN1.__Global.WriteSet(lp.SetLst);
						lp.Lst[i] = SBASN1.__Global.WriteArraySequence(lp.TmpLst);
						i++;
					} while (i != LastAttrIndex);
				}
				if ((FExtensions.Included != 0) || (FExtensions.OtherCount > 0))
				{
					SBUtils.__Global.SetLength(ref lp.Lst, ((lp.Lst != null) ? lp.Lst.Length : 0) + 1);
					WriteExtensionsAttribute(ref lp);
				}
				var Result = SBASN1.__Global.WriteA0(lp.Lst);
				return Result;
			}
			finally
			{
				lp.Lst = null;
				lp.TmpLst = null;
				lp.SetLst = null;
			}
		}

		/// <summary>
		/// Signs the given bytes with FKeyMaterial under FSignatureAlgorithmIdentifier and returns
		/// the bare signature. Because InputIsHash is false, the crypto engine hashes S itself with
		/// the identifier's SignatureHashAlgorithm. It throws when either object is missing, when
		/// the identifier is not a signature algorithm, or when the factory cannot create an engine
		/// for it.
		/// </summary>
		protected Byte[] Sign(Byte[] S)
		{
			if ((FSignatureAlgorithmIdentifier == null) || (FKeyMaterial == null))
			{
				throw new EElCertificateRequestError("Private key is not available");
			}
			if (!FSignatureAlgorithmIdentifier.IsSignatureAlgorithm)
			{
				throw new EElCertificateRequestError("Invalid signature algorithm");
			}
			TElPublicKeyCrypto AlgMaterial;
			// The factory is needed only to create the engine and is freed before any signing.
			var AlgorithmFactory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				AlgMaterial = AlgorithmFactory.CreateInstance(FSignatureAlgorithmIdentifier.Algorithm);
			}
			finally
			{
				Object tempObject = AlgorithmFactory;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				AlgorithmFactory = (TElPublicKeyCryptoFactory)tempObject;
			}
			if (AlgMaterial == null)
			{
				throw new EElCertificateRequestError("Invalid public key algorithm");
			}
			Byte[] Result = default;
			try
			{
				AlgMaterial.KeyMaterial = FKeyMaterial;
				AlgMaterial.InputIsHash = false;
				AlgMaterial.HashAlgorithm = FSignatureAlgorithmIdentifier.SignatureHashAlgorithm;
				// RSA identifiers turn on UseAlgorithmPrefix, and RSA-PSS identifiers load their
				// parameters into the engine.
				if (FSignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier)
				{
					(AlgMaterial as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				if (FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
				{
					AlgMaterial.LoadParameters(FSignatureAlgorithmIdentifier);
				}
				Int32 ResultSize = 0;
				// Two-pass sign: the first call, with ResultSize 0, reports the length, and the
				// second writes the signature into the sized array.
				AlgMaterial.SignDetached(S, 0, (S != null) ? S.Length : 0, ref Result, 0, ref ResultSize);
				SBUtils.__Global.SetLength(ref Result, ResultSize);
				AlgMaterial.SignDetached(S, 0, (S != null) ? S.Length : 0, ref Result, 0, ref ResultSize);
				SBUtils.__Global.SetLength(ref Result, ResultSize);
			}
			finally
			{
				Object tempObject2 = AlgMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				AlgMaterial = (TElPublicKeyCrypto)tempObject2;
			}
			return Result;
		}

		/// <summary>
		/// Extracts certificate extensions from the parsed attributes. Any attribute with the
		/// standard or MS extension-request OID must have at least one value. Only the first value
		/// is read, as SEQUENCE OF Extension, and each entry goes to ExtReader, which fills
		/// FExtensions. Entries that are not SEQUENCEs or lack a leading OID are skipped silently,
		/// as is an Extension without an OCTET STRING value.
		/// </summary>
		protected void ProcessAttributes()
		{
			TElASN1ConstrainedTag ExtVal;
			TElASN1ConstrainedTag ExtSeq;
			TElASN1ConstrainedTag ExtFields;
			Byte[] ExtType;
			Int32 i;
			Byte[] ExtValue;
			Boolean ExtCrit;
			TElExtensionReader ExtReader;
			Int32 LastAttrIndex = FAttributes.Count - 1;
			Int32 j = 0;
			if (j <= LastAttrIndex)
			{
				LastAttrIndex++;
				do
				{
					if ((SBUtils.__Global.CompareContent(FAttributes[j], SBConstants.__Global.SB_OID_CERT_EXTENSIONS)) || (SBUtils.__Global.CompareContent(FAttributes[j], SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS)))
					{
						ExtVal = TElASN1ConstrainedTag.CreateInstance();
						ExtReader = new TElExtensionReader(FExtensions, false);
						try
						{
							// An extension attribute with no values is rejected outright, unlike
							// malformed entries inside it.
							if (FAttributes.get_Values(j).Count == 0)
							{
								throw new EElCertificateRequestError("Invalid PKCS10 data");
							}
							Byte[] ExtData = FAttributes.get_Values(j)[0];
							if (ExtVal.LoadFromBuffer(ExtData))
							{
								if ((ExtVal.Count == 1) && (ExtVal.GetField(0).CheckType(48, true)))
								{
									ExtSeq = (TElASN1ConstrainedTag)ExtVal.GetField(0);
									Int32 LastExtIndex = ExtSeq.Count - 1;
									i = 0;
									if (i <= LastExtIndex)
									{
										LastExtIndex++;
										do
										{
											if (ExtSeq.GetField(i).CheckType(48, true))
											{
												ExtFields = (TElASN1ConstrainedTag)ExtSeq.GetField(i);
												Int32 FieldIndex = 0;
												// Fields are read in order through FieldIndex: the
												// OID (tag 6) is required, the BOOLEAN critical flag
												// (tag 1) is optional, and the OCTET STRING value
												// (tag 4) follows.
												if ((FieldIndex < ExtFields.Count) && (ExtFields.GetField(FieldIndex).CheckType(6, false)))
												{
													ExtType = ((TElASN1SimpleTag)ExtFields.GetField(FieldIndex)).Content;
													FieldIndex += 1;
													if ((FieldIndex < ExtFields.Count) && (ExtFields.GetField(FieldIndex).CheckType(1, false)))
													{
														TElASN1SimpleTag CritTag = (TElASN1SimpleTag)ExtFields.GetField(FieldIndex);
														// Critical is true only for a one-byte BOOLEAN equal
														// to 255 (0xFF); any other content, or a missing
														// flag, counts as false.
														ExtCrit = ((CritTag.Content != null ? CritTag.Content.Length : 0) == 1) && (CritTag.Content[0] == 255);
														FieldIndex += 1;
													}
													else
													{
														ExtCrit = false;
													}
													if ((FieldIndex < ExtFields.Count) && (ExtFields.GetField(FieldIndex).CheckType(4, false)))
													{
														ExtValue = ((TElASN1SimpleTag)ExtFields.GetField(FieldIndex)).Content;
														ExtReader.ParseExtension(ExtType, ExtCrit, ExtValue);
													}
												}
											}
											i++;
										} while (i != LastExtIndex);
									}
								}
							}
						}
						finally
						{
							// Both helpers are freed for each matching attribute, so two extension
							// attributes each get their own reader, and both write into the same
							// FExtensions.
							Object tempObject3 = ExtVal;
							SBUtils.__Global.FreeAndNil(ref tempObject3);
							ExtVal = (TElASN1ConstrainedTag)tempObject3;
							Object tempObject4 = ExtReader;
							SBUtils.__Global.FreeAndNil(ref tempObject4);
							ExtReader = (TElExtensionReader)tempObject4;
						}
					}
					j++;
				} while (j != LastAttrIndex);
			}
		}

		/// <summary>
		/// Maps a parsed public key algorithm identifier to new key material, then loads the
		/// identifier's parameters and the public key bits into it. RSA, RSA-PSS and RSA-OAEP all
		/// give RSA material in raw public key mode, and the GOST types are picked by
		/// CertAlgorithmId values 23 and 24. Any other algorithm returns null, leaving the request
		/// without key material.
		/// </summary>
		protected TElPublicKeyMaterial CreateKeyMaterial(Byte[] KeyBlob, TElAlgorithmIdentifier KeyAlgorithm)
		{
			TElPublicKeyMaterial Result;
			if ((KeyAlgorithm is TElRSAAlgorithmIdentifier) || (KeyAlgorithm is TElRSAPSSAlgorithmIdentifier) || (KeyAlgorithm is TElRSAOAEPAlgorithmIdentifier))
			{
				Result = new TElRSAKeyMaterial();
				(Result as TElRSAKeyMaterial).RawPublicKey = true;
			}
			else if (KeyAlgorithm is TElDSAAlgorithmIdentifier)
			{
				Result = new TElDSAKeyMaterial();
			}
			else if (KeyAlgorithm is TElECAlgorithmIdentifier)
			{
				Result = new TElECKeyMaterial();
			}
			else if (KeyAlgorithm is TElEdDSAAlgorithmIdentifier)
			{
				Result = new TElEdDSAKeyMaterial();
			}
			else if (SBX509.__Global.CertAlgorithmId(KeyAlgorithm.Algorithm) == 23)
			{
				Result = new TElGOST94KeyMaterial();
			}
			else if (SBX509.__Global.CertAlgorithmId(KeyAlgorithm.Algorithm) == 24)
			{
				Result = new TElGOST2001KeyMaterial();
			}
			else
			{
				Result = null;
			}
			if (Result != null)
			{
				Result.LoadParameters(KeyAlgorithm);
				Result.LoadPublic(KeyBlob, 0, (KeyBlob != null) ? KeyBlob.Length : 0);
			}
			return Result;
		}

		/// <summary>
		/// With option bit 1 and key material present, sets Included bit 2 and stores a hash of the
		/// SavePublic output as the subject key identifier. It must therefore run after the key
		/// exists and before WriteCertificateRequest. Without bit 1, FExtensions is left unchanged.
		/// </summary>
		protected void SetupExtensions()
		{
			Byte[] PKData = null;
			Byte[] KeyID = null;
			try
			{
				// The is test also rejects null key material.
				if (((FOptions & 1) == 1) && (FKeyMaterial is TElPublicKeyMaterial))
				{
					FExtensions.Included = FExtensions.Included | 2;
					Int32 PKSize = 0;
					FKeyMaterial.SavePublic(ref PKData, 0, ref PKSize);
					SBUtils.__Global.SetLength(ref PKData, PKSize);
					FKeyMaterial.SavePublic(ref PKData, 0, ref PKSize);
					// Hash function 28929 is created without a crypto provider and freed once the
					// digest is taken.
					TElHashFunction H = new TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						H.Update(PKData, 0, PKSize);
						KeyID = H.Finish();
					}
					finally
					{
						Object tempObject = H;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						H = (TElHashFunction)tempObject;
					}
					FExtensions.SubjectKeyIdentifier.KeyIdentifier = KeyID;
				}
			}
			finally
			{
				PKData = null;
				KeyID = null;
			}
		}

		/// <summary>
		/// Rebuilds FAlgorithmIdentifier from newly loaded key material via SaveParameters. It
		/// frees FSignatureAlgorithmIdentifier without replacing it, so SignatureAlgorithm reads
		/// 65535 until Generate sets a new one. Only RSA, DSA, EC and EdDSA material get an
		/// identifier; for other key types it stays null. Nothing happens when no key is loaded.
		/// </summary>
		protected void AdjustAlgorithmValues()
		{
			if (FKeyMaterial == null)
			{
				return;
			}

			if (FAlgorithmIdentifier != null)
			{
				Object tempObject = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
			}

			if (FSignatureAlgorithmIdentifier != null)
			{
				Object tempObject2 = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject2;
			}

			if (FKeyMaterial is TElRSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElRSAAlgorithmIdentifier();
			}
			else if (FKeyMaterial is TElDSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElDSAAlgorithmIdentifier();
			}
			else if (FKeyMaterial is TElECKeyMaterial)
			{
				FAlgorithmIdentifier = new TElECAlgorithmIdentifier();
			}
			else if (FKeyMaterial is TElEdDSAKeyMaterial)
			{
				FAlgorithmIdentifier = new TElEdDSAAlgorithmIdentifier();
			}
			if (FAlgorithmIdentifier != null)
			{
				FKeyMaterial.SaveParameters(FAlgorithmIdentifier);
			}
		}

		/// <summary>
		/// Overrides the requested signature algorithm for DSA keys based on size. A nonzero Bits
		/// of at most 1024 gives 5, and up to 3072 gives 35; 0 or anything larger keeps the
		/// caller's value. Example: Bits 2048 returns 35 whatever was passed.
		/// </summary>
		protected Int32 AdjustDSASignatureAlgorithm(Int32 Bits, Int32 SignatureAlgorithm)
		{
			Int32 Result;
			if (Bits == 0)
			{
				Result = SignatureAlgorithm;
			}
			else if (Bits <= 1024)
			{
				Result = 5;
			}
			else if (Bits <= 2048)
			{
				Result = 35;
			}
			else if (Bits <= 3072)
			{
				Result = 35;
			}
			else
			{
				Result = SignatureAlgorithm;
			}
			return Result;
		}

		/// <summary>
		/// Returns 0 when no key is loaded.
		/// </summary>
		protected Int32 GetPublicKeySize()
		{
			Int32 Result;
			if (FKeyMaterial != null)
			{
				Result = FKeyMaterial.Bits;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}

		/// <summary>
		/// 65535 marks a missing signature algorithm identifier; GetPublicKeyAlgorithm uses the
		/// same value.
		/// </summary>
		protected Int32 GetSignatureAlgorithm()
		{
			Int32 Result;
			if (FSignatureAlgorithmIdentifier != null)
			{
				Result = FSignatureAlgorithmIdentifier.Algorithm;
			}
			else
			{
				Result = 65535;
			}
			return Result;
		}

		protected Int32 GetPublicKeyAlgorithm()
		{
			Int32 Result;
			if (FAlgorithmIdentifier != null)
			{
				Result = FAlgorithmIdentifier.Algorithm;
			}
			else
			{
				Result = 65535;
			}
			return Result;
		}

		private bool fxg;

		/// <summary>
		/// Owner is not used, and the base is constructed without it. Subject, attributes and
		/// extensions start empty and belong to this object. Key material and algorithm identifiers
		/// start null, so only loading, Generate or the LoadKey calls populate them.
		/// </summary>
		public TElCertificateRequest(TSBComponentBase Owner)  : base()
		{
			FName = new TElRelativeDistinguishedName();
			FAttributes = new TElPKCS7Attributes();
			FExtensions = new TElCertificateExtensions();
			fxg = false;
			FKeyMaterial = null;
			FSignatureAlgorithmIdentifier = null;
			FAlgorithmIdentifier = null;
			// By default only bit 4 is set, which turns on the subject retagging in WriteName.
			FOptions = 4;
			FPreserveKeyMaterial = false;
		}

		public TElCertificateRequest() : this(null)
		{
		}

		/// <summary>
		/// Frees every owned object and releases the byte arrays, including FTBS and FSource,
		/// before the base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			Object tempObject;
			if (FKeyMaterial != null)
			{
				tempObject = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FKeyMaterial = (TElPublicKeyMaterial)tempObject;
			}
			if (FSignatureAlgorithmIdentifier != null)
			{
				tempObject = FSignatureAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
			}
			if (FAlgorithmIdentifier != null)
			{
				tempObject = FAlgorithmIdentifier;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
			}
			tempObject = FExtensions;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FExtensions = (TElCertificateExtensions)tempObject;
			tempObject = FName;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FName = (TElRelativeDistinguishedName)tempObject;
			tempObject = FAttributes;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAttributes = (TElPKCS7Attributes)tempObject;
			SBUtils.__Global.ReleaseArrays(ref FSource, ref FPublicKey, ref FSignature, ref FTBS);
			base.Destroy();
		}

		/// <summary>
		/// Opens the file read-only with shared read and delegates to the stream overload. Errors
		/// that DefaultExceptionHandler does not rethrow leave the result at 0.
		/// </summary>
		public static Int32 DetectCertReqFileFormat(String FileName)
		{
			Int32 Result = 0;
			try
			{
				FileStream Stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				try
				{
					Result = DetectCertReqFileFormat(Stream);
				}
				finally
				{
					Stream.Close();
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, String.Empty))
					throw;
			}
			return Result;
		}

		/// <summary>
		/// Returns 1 if the remaining bytes load through LoadFromStream (DER or base64), 2 if they
		/// load as PEM, and 0 otherwise. The remaining data is copied into memory and the caller's
		/// stream position is restored, so detection does not consume the input. A temporary
		/// request object does the trial parses.
		/// </summary>
		public static Int32 DetectCertReqFileFormat(Stream Stream)
		{
			Int32 Result = 0;
			MemoryStream Mem = new MemoryStream();
			try
			{
				Int32 StreamPos = (Int32)Stream.Position;
				SBStreams.__Global.CopyStream(Stream, Mem, Stream.Length - Stream.Position);
				Mem.Position = 0;
				Stream.Position = (Int64)StreamPos;
				TElCertificateRequest Req = new TElCertificateRequest(null);
				try
				{
					try
					{
						Req.LoadFromStream(Mem);
						Result = 1;
						return Result;
					}
					catch (Exception Ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, String.Empty))
							throw;
					}
					// Rewinds the copy because the failed first attempt advanced it.
					Mem.Position = 0;
					try
					{
						Req.LoadFromStreamPEM(Mem);
						Result = 2;
						return Result;
					}
					catch (Exception Ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(Ex, String.Empty))
							throw;
					}
				}
				finally
				{
					Object tempObject = Req;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Req = (TElCertificateRequest)tempObject;
				}
			}
			finally
			{
				Mem.Close();
			}
			return Result;
		}

		/// <summary>
		/// Accepts DER, or base64 text in single-byte or Unicode form, which is decoded first. The
		/// license check runs before anything else. ClearInfo runs after decoding, so a parse
		/// failure leaves the object empty. Only one top-level element is parsed, and FSource keeps
		/// exactly its BytesRead bytes, so trailing data after the request is dropped.
		/// </summary>
		public void LoadFromBuffer(Byte[] Buffer)
		{
			Byte[] TempBuf = null;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet()) && !(SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			try
			{
				Int32 TempSize;
				if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
				{
					// The input length serves as the buffer size because base64 decoding only
					// shrinks data; TempSize comes back as the decoded length.
					TempSize = (Buffer != null) ? Buffer.Length : 0;
					SBUtils.__Global.SetLength(ref TempBuf, TempSize);
					SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref TempBuf, ref TempSize);
				}
				else if (SBPEM.__Global.IsBase64Sequence(Buffer, 0, (Buffer != null) ? Buffer.Length : 0))
				{
					TempSize = (Buffer != null) ? Buffer.Length : 0;
					SBUtils.__Global.SetLength(ref TempBuf, TempSize);
					SBEncoding.__Global.Base64Decode(Buffer, ref TempBuf, ref TempSize);
				}
				else
				{
					TempBuf = SBUtils.__Global.CloneArray(Buffer);
					TempSize = (Buffer != null) ? Buffer.Length : 0;
				}
				ClearInfo();
				TElASN1ConstrainedTag Root = TElASN1ConstrainedTag.CreateInstance();
				Int32 BytesRead = default;
				try
				{
					BytesRead = Root.LoadFromBufferSingle(TempBuf, 0, TempSize);
					if (BytesRead > 0)
					{
						// The root wrapper must hold exactly one SEQUENCE (tag 48).
						if ((Root.Count == 1) && (Root.GetField(0).CheckType(48, true)))
						{
							ParseCertificateRequest((TElASN1ConstrainedTag)Root.GetField(0), TempBuf);
						}
						else
						{
							RaiseInvalidData();
						}
					}
					else
					{
						RaiseInvalidData();
					}
				}
				finally
				{
					Object tempObject = Root;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Root = (TElASN1ConstrainedTag)tempObject;
				}
				FSource = SBUtils.__Global.CloneArray(TempBuf, 0, BytesRead);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Decodes PEM with the size-query pattern and passes the binary to LoadFromBuffer. The
		/// returned header name is not checked, and any nonzero decode status raises an error.
		/// </summary>
		public void LoadFromBufferPEM(Byte[] Buffer)
		{
			String HeaderName = null;
			Int32 BinSize;
			Byte[] BinBuf = null;
			BinSize = 0;
			SBPEM.__Global.Decode(Buffer, ref BinBuf, "", ref BinSize, ref HeaderName);
			SBUtils.__Global.SetLength(ref BinBuf, BinSize);
			Int32 Res = SBPEM.__Global.Decode(Buffer, ref BinBuf, "", ref BinSize, ref HeaderName);
			if (Res != 0)
			{
				throw new EElCertificateRequestError("Invalid PEM data");
			}
			LoadFromBuffer(BinBuf);
			SBUtils.__Global.ReleaseArray(ref BinBuf);
		}

		/// <summary>
		/// Count 0 means everything from the current position to the end; the bytes are read with a
		/// single Read call into a buffer of Count bytes.
		/// </summary>
		public void LoadFromStream(Stream Stream, Int32 Count = 0)
		{
			Byte[] Mem = null;
			if (Count == 0)
			{
				Count = (Int32)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Mem, Count);
			Stream.Read(Mem, 0, (Mem != null) ? Mem.Length : 0);
			LoadFromBuffer(Mem);
			SBUtils.__Global.ReleaseArray(ref Mem);
		}

		/// <summary>
		/// Same as LoadFromStream, but the bytes go through LoadFromBufferPEM.
		/// </summary>
		public void LoadFromStreamPEM(Stream Stream, Int32 Count = 0)
		{
			Byte[] Mem = null;
			if (Count == 0)
			{
				Count = (Int32)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Mem, Count);
			Stream.Read(Mem, 0, (Mem != null) ? Mem.Length : 0);
			LoadFromBufferPEM(Mem);
			SBUtils.__Global.ReleaseArray(ref Mem);
		}

		/// <summary>
		/// Creates a new request from numeric algorithm codes. It replaces both algorithm
		/// identifiers, then either generates a key of the requested type and size or, with
		/// PreserveKeyMaterial, checks that the held key has a private part and matches
		/// PublicKeyAlgorithm. It then records the key parameters, sets up extensions, writes and
		/// signs the request, and re-parses it. Example: PublicKeyAlgorithm 4 with Bits 2048
		/// changes SignatureAlgorithm to 35 before the identifier is created.
		/// </summary>
		public void Generate(Int32 PublicKeyAlgorithm, Int32 Bits, Int32 SignatureAlgorithm)
		{
			Byte[] TempBuf = default;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet()) && !(SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Seeds the random generator before any key is generated.
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			try
			{
				Object tempObject;
				if (FSignatureAlgorithmIdentifier != null)
				{
					tempObject = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				if (FAlgorithmIdentifier != null)
				{
					tempObject = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				if (PublicKeyAlgorithm == 4)
				{
					SignatureAlgorithm = AdjustDSASignatureAlgorithm(Bits, SignatureAlgorithm);
				}
				FSignatureAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(SignatureAlgorithm);
				FAlgorithmIdentifier = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
				if (!FPreserveKeyMaterial)
				{
					if (FKeyMaterial != null)
					{
						tempObject = FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						FKeyMaterial = (TElPublicKeyMaterial)tempObject;
					}
					// Codes 0 and 11 both give RSA material.
					if ((PublicKeyAlgorithm == 0) || (PublicKeyAlgorithm == 11))
					{
						FKeyMaterial = new TElRSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm == 4)
					{
						FKeyMaterial = new TElDSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm == 21)
					{
						FKeyMaterial = new TElECKeyMaterial();
						// Bits chooses the curve by threshold: up to 192 gives secp192r1, up to
						// 224 secp224r1, up to 256 secp256r1, up to 384 secp384r1, and anything
						// larger secp521r1. Example: Bits 300 selects secp384r1, and Bits 0
						// selects secp192r1.
						if (Bits <= 192)
						{
							(FKeyMaterial as TElECKeyMaterial).CurveOID = (Byte[])SBConstants.__Global.SB_OID_EC_SECP192R1;
						}
						else if (Bits <= 224)
						{
							(FKeyMaterial as TElECKeyMaterial).CurveOID = (Byte[])SBConstants.__Global.SB_OID_EC_SECP224R1;
						}
						else if (Bits <= 256)
						{
							(FKeyMaterial as TElECKeyMaterial).CurveOID = (Byte[])SBConstants.__Global.SB_OID_EC_SECP256R1;
						}
						else if (Bits <= 384)
						{
							(FKeyMaterial as TElECKeyMaterial).CurveOID = (Byte[])SBConstants.__Global.SB_OID_EC_SECP384R1;
						}
						else
						{
							(FKeyMaterial as TElECKeyMaterial).CurveOID = (Byte[])SBConstants.__Global.SB_OID_EC_SECP521R1;
						}
					}
					else if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm))
					{
						// EdDSA keys are accepted only with signature algorithm 93. Codes 88 to 91
						// pick the variant, and any other EdDSA code falls back to Ed25519.
						if (SignatureAlgorithm != 93)
						{
							throw new EElCertificateRequestError("Invalid signature algorithm");
						}
						FKeyMaterial = new TElEdDSAKeyMaterial();
						switch (PublicKeyAlgorithm)
						{
							case 88:
							(FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
							break;
							case 89:
							(FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd448;
							break;
							case 90:
							(FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519ph;
							break;
							case 91:
							(FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd448ph;
							break;

							default:
							(FKeyMaterial as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
							break;
						}
					}
					else if (PublicKeyAlgorithm == 23)
					{
						FKeyMaterial = new TElGOST94KeyMaterial();
					}
					else if (PublicKeyAlgorithm == 24)
					{
						FKeyMaterial = new TElGOST2001KeyMaterial();
					}
					else
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					// Key generation runs for every new key type, after any curve or variant has
					// been set on it.
					FKeyMaterial.Generate(Bits);
				}
				else
				{
					if (FKeyMaterial == null)
					{
						throw new EElCertificateRequestError("Private key is not available");
					}
					// A preserved key must carry its private part, because Sign needs it.
					if ((FKeyMaterial is TElPublicKeyMaterial) && (FKeyMaterial.SecretKey == false))
					{
						throw new EElCertificateRequestError("Private key is not available");
					}
					if (((PublicKeyAlgorithm == 0) || (PublicKeyAlgorithm == 11)) && !((FKeyMaterial is TElRSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm == 4) && !((FKeyMaterial is TElDSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm == 21) && !((FKeyMaterial is TElECKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(PublicKeyAlgorithm) && !((FKeyMaterial is TElEdDSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm == 23) && !((FKeyMaterial is TElGOST94KeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm == 24) && !((FKeyMaterial is TElGOST2001KeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
				}
				// Copies the key parameters into the public key identifier so SubjectPublicKeyInfo
				// describes the key.
				FKeyMaterial.SaveParameters(FAlgorithmIdentifier);
				SetupExtensions();
				// Signing happens inside WriteCertificateRequest, and FSource receives a copy of
				// the result.
				TempBuf = WriteCertificateRequest();
				SBUtils.__Global.SetLength(ref FSource, (TempBuf != null) ? TempBuf.Length : 0);
				SBUtils.__Global.SBMove(TempBuf, 0, FSource, 0, (FSource != null) ? FSource.Length : 0);
				// LoadFromBuffer runs ClearInfo, which frees FKeyMaterial, and re-parsing creates
				// public-only material. A clone holding the private part is therefore taken first
				// and put back afterwards. Re-parsing also sets FTBS and rebuilds the algorithm
				// identifiers from the written bytes.
				TElPublicKeyMaterial TempKey = FKeyMaterial.Clone() as TElPublicKeyMaterial;
				LoadFromBuffer(TempBuf);
				if (FKeyMaterial != null)
				{
					tempObject = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FKeyMaterial = (TElPublicKeyMaterial)tempObject;
				}
				FKeyMaterial = TempKey;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Same flow as the numeric overload, but driven by algorithm identifier objects. Both
		/// arguments are cloned, so the caller keeps ownership of them. There is no DSA size
		/// adjustment here. GOST material is chosen by the identifier's Algorithm value: 29700
		/// gives GOST94, and any other GOST3410 identifier gives GOST2001.
		/// </summary>
		public void Generate(TElAlgorithmIdentifier PublicKeyAlgorithm, Int32 Bits, TElAlgorithmIdentifier SignatureAlgorithm)
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet()) && !(SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			Byte[] TempBuf = default;
			try
			{
				Object tempObject;
				if (FSignatureAlgorithmIdentifier != null)
				{
					tempObject = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				if (FAlgorithmIdentifier != null)
				{
					tempObject = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				FSignatureAlgorithmIdentifier = SignatureAlgorithm.Clone();
				FAlgorithmIdentifier = PublicKeyAlgorithm.Clone();
				if (!(FPreserveKeyMaterial))
				{
					if (FKeyMaterial != null)
					{
						tempObject = FKeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						FKeyMaterial = (TElPublicKeyMaterial)tempObject;
					}
					if ((PublicKeyAlgorithm is TElRSAAlgorithmIdentifier) || (PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier))
					{
						FKeyMaterial = new TElRSAKeyMaterial();
						// RSA-PSS parameters are loaded before generation and again after it, so
						// the generated key carries them.
						if (PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
						{
							FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
						}
					}
					else if (PublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
					{
						FKeyMaterial = new TElDSAKeyMaterial();
					}
					else if (PublicKeyAlgorithm is TElECAlgorithmIdentifier)
					{
						Byte[] Curve = (PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve;
						// With no curve set, Bits picks one using the same thresholds as the
						// numeric overload. The curve is written into the caller's
						// PublicKeyAlgorithm object, not into the clone already held in
						// FAlgorithmIdentifier, which receives it later through SaveParameters.
						if ((Curve != null ? Curve.Length : 0) == 0)
						{
							if (Bits <= 192)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (Byte[])SBConstants.__Global.SB_OID_EC_SECP192R1;
							}
							else if (Bits <= 224)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (Byte[])SBConstants.__Global.SB_OID_EC_SECP224R1;
							}
							else if (Bits <= 256)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (Byte[])SBConstants.__Global.SB_OID_EC_SECP256R1;
							}
							else if (Bits <= 384)
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (Byte[])SBConstants.__Global.SB_OID_EC_SECP384R1;
							}
							else
							{
								(PublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (Byte[])SBConstants.__Global.SB_OID_EC_SECP521R1;
							}
						}
						FKeyMaterial = new TElECKeyMaterial();
						(FKeyMaterial as TElECKeyMaterial).LoadParameters(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier)
					{
						FKeyMaterial = new TElEdDSAKeyMaterial();
						(FKeyMaterial as TElEdDSAKeyMaterial).LoadParameters(PublicKeyAlgorithm);
					}
					else if (PublicKeyAlgorithm is TElGOST3410AlgorithmIdentifier)
					{
						if (PublicKeyAlgorithm.Algorithm == 29700)
						{
							FKeyMaterial = new TElGOST94KeyMaterial();
						}
						else
						{
							FKeyMaterial = new TElGOST2001KeyMaterial();
						}
						FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
					}
					else
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					FKeyMaterial.Generate(Bits);
					if (PublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
					{
						FKeyMaterial.LoadParameters(PublicKeyAlgorithm);
					}
				}
				else
				{
					if (FKeyMaterial == null)
					{
						throw new EElCertificateRequestError("Private key is not available");
					}
					if ((FKeyMaterial is TElPublicKeyMaterial) && (FKeyMaterial.SecretKey == false))
					{
						throw new EElCertificateRequestError("Private key is not available");
					}
					// Each check pairs an identifier type with the key material class it needs,
					// and a mismatch throws.
					if (((PublicKeyAlgorithm is TElRSAAlgorithmIdentifier) || (PublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier)) && !((FKeyMaterial is TElRSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm is TElDSAAlgorithmIdentifier) && !((FKeyMaterial is TElDSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm is TElECAlgorithmIdentifier) && !((FKeyMaterial is TElECKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier) && !((FKeyMaterial is TElEdDSAKeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm.Algorithm == 23) && !((FKeyMaterial is TElGOST94KeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
					if ((PublicKeyAlgorithm.Algorithm == 24) && !((FKeyMaterial is TElGOST2001KeyMaterial)))
					{
						throw new EElCertificateRequestError("Invalid public key algorithm");
					}
				}
				// From here the steps match the numeric overload: parameters, extensions, signing
				// and writing, then re-parsing while keeping a clone of the private key.
				FKeyMaterial.SaveParameters(FAlgorithmIdentifier);
				SetupExtensions();
				TempBuf = WriteCertificateRequest();
				SBUtils.__Global.SetLength(ref FSource, (TempBuf != null) ? TempBuf.Length : 0);
				SBUtils.__Global.SBMove(TempBuf, 0, FSource, 0, (FSource != null) ? FSource.Length : 0);
				TElPublicKeyMaterial TempKey = FKeyMaterial.Clone() as TElPublicKeyMaterial;
				LoadFromBuffer(TempBuf);
				if (FKeyMaterial != null)
				{
					tempObject = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FKeyMaterial = (TElPublicKeyMaterial)tempObject;
				}
				FKeyMaterial = TempKey;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Writes the stored encoding (FSource) as it is; nothing is rebuilt from the current
		/// fields.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			Byte[] Mem;
			this.SaveToBuffer(out Mem);
			Stream.Write(Mem, 0, (Mem != null) ? Mem.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Mem);
		}

		/// <summary>
		/// Writes the private key bytes returned by GetPrivateKey.
		/// </summary>
		public void SaveKeyToStream(Stream Stream)
		{
			Byte[] Mem;
			this.GetPrivateKey(out Mem);
			Stream.Write(Mem, 0, (Mem != null) ? Mem.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Mem);
		}

		/// <summary>
		/// Size -1 tells the sized overload to allocate the buffer itself.
		/// </summary>
		public Boolean SaveToBuffer(out Byte[] Buffer)
		{
			Buffer = null;
			Int32 TempSize = -1;
			var Result = this.SaveToBuffer(ref Buffer, ref TempSize);
			return Result;
		}

		/// <summary>
		/// Copies FSource into Buffer. Size -1 allocates Buffer at the exact length. A Size smaller
		/// than FSource returns false, sets Size to the needed length and copies nothing. Otherwise
		/// Size is set to the actual length. Example: with a 500-byte FSource, Size 100 returns
		/// false with Size set to 500.
		/// </summary>
		public Boolean SaveToBuffer(ref Byte[] Buffer, ref Int32 Size)
		{
			Boolean Result;
			if ((Size < ((FSource != null) ? FSource.Length : 0)) && (Size != -1))
			{
				Size = (FSource != null) ? FSource.Length : 0;
				Result = false;
				return Result;
			}
			if (Size == -1)
			{
				Size = (FSource != null) ? FSource.Length : 0;
				SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			else
			{
				Size = (FSource != null) ? FSource.Length : 0;
			}
			SBUtils.__Global.SBMove(FSource, 0, Buffer, 0, Size);
			Result = true;
			return Result;
		}

		/// <summary>
		/// Returns a copy, so changes to it do not affect the stored request.
		/// </summary>
		public Byte[] SaveToBuffer()
		{
			var Result = SBUtils.__Global.CloneArray(FSource);
			return Result;
		}

		/// <summary>
		/// The first call, with TempSize 0, only learns the PEM length. A nonpositive length
		/// returns the first call's result with Buffer still null.
		/// </summary>
		public Boolean SaveToBufferPEM(out Byte[] Buffer)
		{
			Buffer = null;
			Int32 TempSize = 0;
			var Result = this.SaveToBufferPEM(ref Buffer, ref TempSize);
			if (TempSize <= 0)
			{
				return Result;
			}
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			Result = this.SaveToBufferPEM(ref Buffer, ref TempSize);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			return Result;
		}

		/// <summary>
		/// PEM-encodes the DER from SaveToBuffer under the CERTIFICATE REQUEST label; Size follows
		/// the encoder's size-query convention.
		/// </summary>
		public Boolean SaveToBufferPEM(ref Byte[] Buffer, ref Int32 Size)
		{
			Byte[] Temp;
			SaveToBuffer(out Temp);
			var Result = SBPEM.__Global.Encode(Temp, ref Buffer, ref Size, "CERTIFICATE REQUEST", false, "");
			SBUtils.__Global.ReleaseArray(ref Temp);
			return Result;
		}

		public Byte[] SaveToBufferPEM()
		{
			Int32 TempSize = 0;
			byte[] TempBuf = default;
			SaveToBufferPEM(ref TempBuf, ref TempSize);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			SaveToBufferPEM(ref TempBuf, ref TempSize);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			return TempBuf;
		}

		public void SaveToStreamPEM(Stream Stream)
		{
			Byte[] TempBuf = null;
			Int32 TempSize = 0;
			SaveToBufferPEM(ref TempBuf, ref TempSize);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			SaveToBufferPEM(ref TempBuf, ref TempSize);
			Stream.Write(TempBuf, 0, TempSize);
			SBUtils.__Global.ReleaseArray(ref TempBuf);
		}

		/// <summary>
		/// A nonempty passphrase selects algorithm 28675 in CBC mode; an empty or null one selects
		/// 28682 with the default mode.
		/// </summary>
		public void SaveKeyToStreamPEM(Stream Stream, String Passphrase)
		{
			if ((Passphrase != null ? Passphrase.Length : 0) > 0)
			{
				this.SaveKeyToStreamPEM(Stream, 28675, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				this.SaveKeyToStreamPEM(Stream, 28682, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
		}

		/// <summary>
		/// Queries the size, encodes into a buffer of that size, then writes the reported number of
		/// bytes.
		/// </summary>
		public void SaveKeyToStreamPEM(Stream Stream, Int32 EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, String Passphrase)
		{
			Byte[] TempBuf = null;
			Int32 TempSize = 0;
			SaveKeyToBufferPEM(ref TempBuf, EncryptionAlgorithm, EncryptionMode, ref TempSize, Passphrase);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			SaveKeyToBufferPEM(ref TempBuf, EncryptionAlgorithm, EncryptionMode, ref TempSize, Passphrase);
			Stream.Write(TempBuf, 0, TempSize);
			SBUtils.__Global.ReleaseArray(ref TempBuf);
		}

		/// <summary>
		/// Chooses the encryption by passphrase length, in the same way as the stream overload that
		/// takes only a passphrase.
		/// </summary>
		public Boolean SaveKeyToBufferPEM(out Byte[] Buffer, String Passphrase)
		{
			Boolean Result;
			if ((Passphrase != null ? Passphrase.Length : 0) > 0)
			{
				Result = this.SaveKeyToBufferPEM(out Buffer, 28675, TSBSymmetricCryptoMode.cmCBC, Passphrase);
			}
			else
			{
				Result = this.SaveKeyToBufferPEM(out Buffer, 28682, TSBSymmetricCryptoMode.cmDefault, Passphrase);
			}
			return Result;
		}

		/// <summary>
		/// Starts from an empty buffer so the first call only reports the needed size, then encodes
		/// and trims.
		/// </summary>
		public Boolean SaveKeyToBufferPEM(out Byte[] Buffer, Int32 EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, String Passphrase)
		{
			Buffer = null;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			Int32 TempSize = 0;
			SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref TempSize, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			var Result = SaveKeyToBufferPEM(ref Buffer, EncryptionAlgorithm, EncryptionMode, ref TempSize, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			return Result;
		}

		/// <summary>
		/// Always uses 28675 with CBC, whether or not Passphrase is empty.
		/// </summary>
		public Boolean SaveKeyToBufferPEM(ref Byte[] Buffer, ref Int32 Size, String Passphrase)
		{
			var Result = SaveKeyToBufferPEM(ref Buffer, 28675, TSBSymmetricCryptoMode.cmCBC, ref Size, Passphrase);
			return Result;
		}

		/// <summary>
		/// Gets the raw private key through the size-query pattern, picks a PEM label from the key
		/// material type, and lets EncodeEx encrypt and encode it. When no private key is
		/// available, LocalSize stays 0 and the method returns false without touching Buffer or
		/// Size.
		/// </summary>
		public Boolean SaveKeyToBufferPEM(ref Byte[] Buffer, Int32 EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode, ref Int32 Size, String Passphrase)
		{
			Boolean Result = false;
			Byte[] PK = null;
			Int32 LocalSize = 0;
			SaveKeyToBuffer(ref PK, ref LocalSize);
			if (LocalSize == 0)
			{
				return Result;
			}
			try
			{
				SBUtils.__Global.SetLength(ref PK, LocalSize);
				SaveKeyToBuffer(ref PK, ref LocalSize);
				SBUtils.__Global.SetLength(ref PK, LocalSize);
				String BlobType;
				// Both GOST key types share the GOST PRIVATE KEY label, and unknown types fall
				// back to PRIVATE KEY.
				if (FKeyMaterial is TElRSAKeyMaterial)
				{
					BlobType = "RSA PRIVATE KEY";
				}
				else if (FKeyMaterial is TElDSAKeyMaterial)
				{
					BlobType = "DSA PRIVATE KEY";
				}
				else if (FKeyMaterial is TElECKeyMaterial)
				{
					BlobType = "EC PRIVATE KEY";
				}
				else if (FKeyMaterial is TElEdDSAKeyMaterial)
				{
					BlobType = "EDDSA PRIVATE KEY";
				}
				else if (FKeyMaterial is TElGOST94KeyMaterial)
				{
					BlobType = "GOST PRIVATE KEY";
				}
				else if (FKeyMaterial is TElGOST2001KeyMaterial)
				{
					BlobType = "GOST PRIVATE KEY";
				}
				else
				{
					BlobType = "PRIVATE KEY";
				}
				Result = SBPEM.__Global.EncodeEx(PK, ref Buffer, ref Size, BlobType, EncryptionAlgorithm, EncryptionMode, Passphrase);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref PK);
			}
			return Result;
		}

		/// <summary>
		/// Size-query wrapper over the three-argument overload, so it also uses 28675 with CBC.
		/// </summary>
		public Byte[] SaveKeyToBufferPEM(String Password)
		{
			Int32 TempSize = 0;
			byte[] Buffer = default;
			this.SaveKeyToBufferPEM(ref Buffer, ref TempSize, Password);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			this.SaveKeyToBufferPEM(ref Buffer, ref TempSize, Password);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			return Buffer;
		}

		/// <summary>
		/// Size-query wrapper: the first call normally reports the needed size, the second fills
		/// the buffer, and the second call's status is returned.
		/// </summary>
		public Int32 SaveKeyToBufferPVK(out Byte[] Buffer, String Password, Boolean UseStrongEncryption = true)
		{
			Buffer = null;
			Int32 TempSize = 0;
			this.SaveKeyToBufferPVK(ref Buffer, ref TempSize, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			var Result = this.SaveKeyToBufferPVK(ref Buffer, ref TempSize, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			return Result;
		}

		/// <summary>
		/// Writes the private key in PVK form: a header, then the salt when a password is given,
		/// then an MS key blob. With a password, the blob after its first 8 bytes is RC4-encrypted
		/// under a key derived from the password and a fresh 16-byte salt. Nonzero returns: 20483
		/// when the private key cannot be saved, 20485 when writing the blob fails, 20486 for a
		/// blob under 8 bytes, and 20487 when Size is too small, with Size set to the required
		/// length.
		/// </summary>
		public unsafe Int32 SaveKeyToBufferPVK(ref Byte[] Buffer, ref Int32 Size, String Password, Boolean UseStrongEncryption = true)
		{
			Byte[] Tmp = null;
			Byte[] KeyBlob = null;
			Byte[] OutputBlob = null;
			Byte[] Key = null;
			Byte[] Buf = null;
			try
			{
				Int32 BlobSize = 0;
				SaveKeyToBuffer(ref Tmp, ref BlobSize);
				if (BlobSize == 0)
				{
					var Result = 20483;
					return Result;
				}
				SBUtils.__Global.SetLength(ref Tmp, BlobSize);
				if (!(SaveKeyToBuffer(ref Tmp, ref BlobSize)))
				{
					var Result = 20483;
					return Result;
				}
				SBUtils.__Global.SetLength(ref Tmp, BlobSize);
				Byte KeyMetaType;
				// Only public key algorithms 0 and 4 can be written as PVK. Other types return
				// 20484.
				if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 0)
				{
					KeyMetaType = 1;
				}
				else if (SBX509.__Global.CertAlgorithmId(PublicKeyAlgorithm) == 4)
				{
					KeyMetaType = 2;
				}
				else
				{
					var Result = 20484;
					return Result;
				}
				Int32 KeySize = 0;
				SBMSKeyBlob.__Global.WriteMSKeyBlob(Tmp, ref KeyBlob, ref KeySize, KeyMetaType);
				if (KeySize <= 0)
				{
					var Result = 20485;
					return Result;
				}
				SBUtils.__Global.SetLength(ref KeyBlob, KeySize);
				if (!(SBMSKeyBlob.__Global.WriteMSKeyBlob(Tmp, ref KeyBlob, ref KeySize, KeyMetaType)))
				{
					var Result = 20485;
					return Result;
				}
				if (KeySize < 8)
				{
					var Result = 20486;
					return Result;
				}
				TPVKHeader Header = new TPVKHeader();
				if ((Password != null ? Password.Length : 0) > 0)
				{
					// Example: a 596-byte blob with a password needs 596 + 16 + sizeof(TPVKHeader)
					// bytes; without a password the 16 salt bytes are not counted.
					if (Size < KeySize + 16 + sizeof(TPVKHeader))
					{
						var Result = 20487;
						Size = KeySize + 16 + sizeof(TPVKHeader);
						return Result;
					}
					// Salt and key derivation happen only after the size check passes, so a size
					// query does no cryptographic work.
					OutputBlob = GenerateSalt();
					Key = SBX509.__Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), OutputBlob, !UseStrongEncryption);
					SBUtils.__Global.SetLength(ref Buf, KeySize - 8);
					// The first 8 bytes of the blob stay in clear; only the rest is encrypted and
					// copied back in place.
					SBUtils.__Global.SBMove(KeyBlob, 8, Buf, 0, (Buf != null) ? Buf.Length : 0);
					RC4Crypt(Key, ref Buf);
					SBUtils.__Global.SBMove(Buf, 0, KeyBlob, 8, KeySize - 8);
					Header.encrypted = 1;
					Header.saltlen = 16;
				}
				else
				{
					if (Size < sizeof(TPVKHeader) + KeySize)
					{
						var Result = 20487;
						Size = KeySize + sizeof(TPVKHeader);
						return Result;
					}
					Header.encrypted = 0;
					Header.saltlen = 0;
				}
				// The magic value is fixed. keytype mirrors KeyMetaType (1 or 2), and keylen is
				// the blob length.
				Header.magic = 2964713758;
				Header.reserved = 0;
				if (KeyMetaType == 1)
				{
					Header.keytype = 1;
				}
				else
				{
					Header.keytype = 2;
				}
				Header.keylen = (UInt32)KeySize;
				SBUtils.__Global.SBMove(SBX509.__Global.PVKHeaderToByteArray(Header), 0, Buffer, 0, sizeof(TPVKHeader));
				// Without a password, saltlen is 0 and OutputBlob is null, so this copies nothing
				// and the blob follows the header directly.
				SBUtils.__Global.SBMove(OutputBlob, 0, Buffer, sizeof(TPVKHeader), (Int32)Header.saltlen);
				SBUtils.__Global.SBMove(KeyBlob, 0, Buffer, sizeof(TPVKHeader) + (Int32)Header.saltlen, KeySize);
				Size = sizeof(TPVKHeader) + (Int32)Header.saltlen + KeySize;
				return 0;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp, ref KeyBlob, ref Buf, ref OutputBlob, ref Key);
			}
		}

		/// <summary>
		/// Uses the default of strong encryption.
		/// </summary>
		public Byte[] SaveKeyToBufferPVK(String Password)
		{
			Int32 TempSize = 0;
			Byte[] Buffer = default;
			this.SaveKeyToBufferPVK(ref Buffer, ref TempSize, Password);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			this.SaveKeyToBufferPVK(ref Buffer, ref TempSize, Password);
			SBUtils.__Global.SetLength(ref Buffer, TempSize);
			return Buffer;
		}

		/// <summary>
		/// Writes to the stream only when the second encode returns 0; the status is returned
		/// either way.
		/// </summary>
		public Int32 SaveKeyToStreamPVK(Stream Stream, String Password, Boolean UseStrongEncryption = true)
		{
			Byte[] TempBuf = null;
			Int32 TempSize = 0;
			SaveKeyToBufferPVK(ref TempBuf, ref TempSize, Password, UseStrongEncryption);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			var Result = SaveKeyToBufferPVK(ref TempBuf, ref TempSize, Password, UseStrongEncryption);
			if (Result == 0)
			{
				Stream.Write(TempBuf, 0, TempSize);
			}
			SBUtils.__Global.ReleaseArray(ref TempBuf);
			return Result;
		}

		/// <summary>
		/// Loads a private or public key from raw bytes through the key factory and makes it the
		/// request's key. If the factory throws and DefaultExceptionHandler does not rethrow, 20485
		/// is returned and the current key stays. On success the old key is freed, and
		/// AdjustAlgorithmValues rebuilds the public key identifier and clears the signature
		/// identifier.
		/// </summary>
		public Int32 LoadKeyFromBuffer(Byte[] Buffer, Int32 StartIndex, Int32 Size)
		{
			TElPublicKeyMaterial KeyMaterial;
			try
			{
				TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					KeyMaterial = Factory.CreateKeyInstance(Buffer, StartIndex, Size, "");
				}
				finally
				{
					Object tempObject = Factory;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Factory = (TElPublicKeyCryptoFactory)tempObject;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				var Result = 20485;
				return Result;
			}
			if (FKeyMaterial != null)
			{
				Object tempObject2 = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FKeyMaterial = (TElPublicKeyMaterial)tempObject2;
			}
			FKeyMaterial = KeyMaterial;
			AdjustAlgorithmValues();
			var Result2 = 0;
			return Result2;
		}

		/// <summary>
		/// Same as LoadKeyFromBuffer, but passes Passphrase to the factory for encrypted input.
		/// </summary>
		public Int32 LoadKeyFromBufferPEM(Byte[] Buffer, Int32 StartIndex, Int32 Size, String Passphrase)
		{
			TElPublicKeyMaterial KeyMaterial;
			try
			{
				TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					KeyMaterial = Factory.CreateKeyInstance(Buffer, StartIndex, Size, Passphrase);
				}
				finally
				{
					Object tempObject = Factory;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					Factory = (TElPublicKeyCryptoFactory)tempObject;
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				var Result = 20485;
				return Result;
			}
			if (FKeyMaterial != null)
			{
				Object tempObject2 = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				FKeyMaterial = (TElPublicKeyMaterial)tempObject2;
			}
			FKeyMaterial = KeyMaterial;
			AdjustAlgorithmValues();
			var Result2 = 0;
			return Result2;
		}

		/// <summary>
		/// Count 0 reads to the end, and a larger Count is capped at what remains. Example: with
		/// 100 bytes left, Count 500 reads 100.
		/// </summary>
		public Int32 LoadKeyFromStream(Stream Stream, Int32 Count = 0)
		{
			Byte[] Mem = null;
			if (Count == 0)
			{
				Count = (Int32)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (Int32)SBUtils.__Global.Min((Int64)Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Mem, Count);
			Stream.Read(Mem, 0, (Mem != null) ? Mem.Length : 0);
			var Result = LoadKeyFromBuffer(Mem, 0, (Mem != null) ? Mem.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Mem);
			return Result;
		}

		/// <summary>
		/// Same sizing as LoadKeyFromStream, with Passphrase passed on for PEM input.
		/// </summary>
		public Int32 LoadKeyFromStreamPEM(Stream Stream, String Passphrase, Int32 Count = 0)
		{
			Byte[] Mem = null;
			if (Count == 0)
			{
				Count = (Int32)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (Int32)SBUtils.__Global.Min((Int64)Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Mem, Count);
			Stream.Read(Mem, 0, (Mem != null) ? Mem.Length : 0);
			var Result = LoadKeyFromBufferPEM(Mem, 0, (Mem != null) ? Mem.Length : 0, Passphrase);
			SBUtils.__Global.ReleaseArray(ref Mem);
			return Result;
		}

		/// <summary>
		/// Copies another request into this one; Source's objects are cloned, not shared. ClearInfo
		/// runs first, so a null Source leaves this object cleared. ClearInfo has already freed
		/// FAlgorithmIdentifier, so only the copy is taken here.
		/// </summary>
		public void Assign(TElCertificateRequest Source)
		{
			ClearInfo();
			if (Source is TElCertificateRequest)
			{
				FSource = SBUtils.__Global.CloneArray(Source.FSource);
				Source.FName.CopyTo(FName);
				Source.FAttributes.Copy(FAttributes);
				FVersion = Source.FVersion;
				FPublicKey = SBUtils.__Global.CloneArray(Source.FPublicKey, 0, (Source.FPublicKey != null) ? Source.FPublicKey.Length : 0);
				FSignature = SBUtils.__Global.CloneArray(Source.FSignature, 0, (Source.FSignature != null) ? Source.FSignature.Length : 0);
				FExtensions.Assign(Source.FExtensions);
				Object tempObject;
				if (FKeyMaterial != null)
				{
					tempObject = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FKeyMaterial = (TElPublicKeyMaterial)tempObject;
				}
				if (Source.FKeyMaterial != null)
				{
					FKeyMaterial = Source.FKeyMaterial.Clone() as TElPublicKeyMaterial;
				}
				if (FSignatureAlgorithmIdentifier != null)
				{
					tempObject = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				if (Source.FSignatureAlgorithmIdentifier != null)
				{
					FSignatureAlgorithmIdentifier = Source.FSignatureAlgorithmIdentifier.Clone();
				}
				if (Source.FAlgorithmIdentifier != null)
				{
					FAlgorithmIdentifier = Source.FAlgorithmIdentifier.Clone();
				}
				FTBS = SBUtils.__Global.CloneArray(Source.FTBS, 0, (Source.FTBS != null) ? Source.FTBS.Length : 0);
				FOptions = Source.FOptions;
				FPreserveKeyMaterial = Source.FPreserveKeyMaterial;
			}
		}

		/// <summary>
		/// Checks the stored signature against FTBS using the request's own key. EdDSA verifies
		/// FTBS directly. Every other type first hashes FTBS with a hash chosen from the signature
		/// identifier, then verifies the digest; ECDSA with CertAlgorithmId 16 takes the key's
		/// recommended hash instead. Returns false when there is no signature identifier, the hash
		/// is unsupported, or no engine exists for the algorithm.
		/// </summary>
		public Boolean ValidateSignature()
		{
			Int32 Alg = 0;
			Byte[] Key = null;

			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet()) && !(SBUtils.__Global.SwSPackageIncluded(1)))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (FSignatureAlgorithmIdentifier == null)
			{
				var Result = false;
				return Result;
			}
			try
			{
				Boolean IsHash = true;
				if (FSignatureAlgorithmIdentifier is TElRSAAlgorithmIdentifier)
				{
					Alg = (FSignatureAlgorithmIdentifier as TElRSAAlgorithmIdentifier).HashAlgorithm;
				}
				else if (FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
				{
					Alg = (FSignatureAlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).HashAlgorithm;
				}
				else if (FSignatureAlgorithmIdentifier is TElDSAAlgorithmIdentifier)
				{
					Alg = (FSignatureAlgorithmIdentifier as TElDSAAlgorithmIdentifier).SignatureHashAlgorithm;
				}
				else if (FSignatureAlgorithmIdentifier is TElECDSAAlgorithmIdentifier)
				{
					if (SBX509.__Global.CertAlgorithmId(FSignatureAlgorithmIdentifier.Algorithm) == 16)
					{
						Alg = (FKeyMaterial as TElECKeyMaterial).RecommendedHashAlgorithm;
					}
					else
					{
						Alg = (FSignatureAlgorithmIdentifier as TElECDSAAlgorithmIdentifier).HashAlgorithm;
					}
				}
				else if (FSignatureAlgorithmIdentifier is TElEdDSAAlgorithmIdentifier)
				{
					IsHash = false;
				}
				else if (FSignatureAlgorithmIdentifier is TElGOST3411WithGOST3410AlgorithmIdentifier)
				{
					Alg = (FSignatureAlgorithmIdentifier as TElGOST3411WithGOST3410AlgorithmIdentifier).SignatureHashAlgorithm;
				}
				else
				{
					// Unknown signature identifiers get 32767, which then goes through the support
					// check below.
					Alg = 32767;
				}
				if (IsHash)
				{
					if (!(TElHashFunction.IsAlgorithmSupported(Alg, (SBCryptoProv.TElCustomCryptoProvider)null)))
					{
						var Result = false;
						return Result;
					}
					TElHashFunction HF = new TElHashFunction(Alg, (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						HF.Update(FTBS, 0, (FTBS != null) ? FTBS.Length : 0);
						Key = HF.Finish();
					}
					finally
					{
						Object tempObject = HF;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						HF = (TElHashFunction)tempObject;
					}
				}
				TElPublicKeyCryptoFactory AlgorithmFactory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				TElPublicKeyCrypto AlgMaterial;
				try
				{
					AlgMaterial = AlgorithmFactory.CreateInstance(FSignatureAlgorithmIdentifier.Algorithm);
				}
				finally
				{
					Object tempObject2 = AlgorithmFactory;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					AlgorithmFactory = (TElPublicKeyCryptoFactory)tempObject2;
				}
				try
				{
					if (AlgMaterial != null)
					{
						AlgMaterial.InputIsHash = IsHash;
						// UseAlgorithmPrefix and the PSS parameters are set the same way as in
						// Sign, so verification expects what Sign produces.
						if (AlgMaterial is TElRSAPublicKeyCrypto)
						{
							(AlgMaterial as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
						}
						if (FSignatureAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
						{
							AlgMaterial.LoadParameters(FSignatureAlgorithmIdentifier);
						}
					}
					else
					{
						var Result = false;
						return Result;
					}
					// The key is assigned after engine setup; Key holds the digest only when
					// IsHash is true.
					AlgMaterial.KeyMaterial = FKeyMaterial;
					if (IsHash)
					{
						// Only a status of 0 counts as a valid signature.
						var Result = ((Int32)AlgMaterial.VerifyDetached(Key, 0, (Key != null) ? Key.Length : 0, FSignature, 0, (FSignature != null) ? FSignature.Length : 0)) == 0;
						return Result;
					}
					else
					{
						var Result = ((Int32)AlgMaterial.VerifyDetached(FTBS, 0, (FTBS != null) ? FTBS.Length : 0, FSignature, 0, (FSignature != null) ? FSignature.Length : 0)) == 0;
						return Result;
					}
				}
				finally
				{
					Object tempObject3 = AlgMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObject3);
					AlgMaterial = (TElPublicKeyCrypto)tempObject3;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Key);
			}
		}

		/// <summary>
		/// Copies the RSA modulus and exponent using caller-supplied sizes. If either buffer is too
		/// small, both sizes are set to the needed lengths and false is returned with nothing
		/// copied. Returns false for non-RSA keys.
		/// </summary>
		public Boolean GetRSAParams(ref Byte[] PublicModulus, ref Int32 PublicModulusSize, ref Byte[] PublicExponent, ref Int32 PublicExponentSize)
		{
			Boolean Result;
			if (FKeyMaterial is TElRSAKeyMaterial)
			{
				TElRSAKeyMaterial TempKey = FKeyMaterial as TElRSAKeyMaterial;
				if (((TempKey.PublicModulus != null ? TempKey.PublicModulus.Length : 0) > PublicModulusSize) || ((TempKey.PublicExponent != null ? TempKey.PublicExponent.Length : 0) > PublicExponentSize))
				{
					PublicModulusSize = TempKey.PublicModulus != null ? TempKey.PublicModulus.Length : 0;
					PublicExponentSize = TempKey.PublicExponent != null ? TempKey.PublicExponent.Length : 0;
					Result = false;
				}
				else
				{
					PublicModulusSize = TempKey.PublicModulus != null ? TempKey.PublicModulus.Length : 0;
					PublicExponentSize = TempKey.PublicExponent != null ? TempKey.PublicExponent.Length : 0;
					SBUtils.__Global.SBMove(TempKey.PublicModulus, 0, PublicModulus, 0, PublicModulusSize);
					SBUtils.__Global.SBMove(TempKey.PublicExponent, 0, PublicExponent, 0, PublicExponentSize);
					Result = true;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Exports DSA P, Q, G and Y through ExportPublicKey, which receives the caller's sizes.
		/// The result is false when PSize was 0 on entry, so a size query reports false even when
		/// the export call succeeds. An exception that is not rethrown also gives false.
		/// </summary>
		public Boolean GetDSAParams(ref Byte[] P, ref Int32 PSize, ref Byte[] Q, ref Int32 QSize, ref Byte[] G, ref Int32 GSize, ref Byte[] Y, ref Int32 YSize)
		{
			Boolean Result;
			if (FKeyMaterial is TElDSAKeyMaterial)
			{
				TElDSAKeyMaterial TempKey = FKeyMaterial as TElDSAKeyMaterial;
				try
				{
					if (PSize == 0)
					{
						Result = false;
					}
					else
					{
						Result = true;
					}
					TempKey.ExportPublicKey(ref P, 0, ref PSize, ref Q, 0, ref QSize, ref G, 0, ref GSize, ref Y, 0, ref YSize);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					Result = false;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// The SaveKeyToBuffer overloads forward to GetPrivateKey.
		/// </summary>
		public Boolean SaveKeyToBuffer(out Byte[] Buffer)
		{
			return this.GetPrivateKey(out Buffer);
		}

		public Boolean SaveKeyToBuffer(ref Byte[] Buffer, ref Int32 Size)
		{
			var Result = this.GetPrivateKey(ref Buffer, ref Size);
			return Result;
		}

		/// <summary>
		/// Size-query pattern around GetPrivateKey: query, size the array, fill, trim.
		/// </summary>
		public Byte[] SaveKeyToBuffer()
		{
			Int32 TempSize = 0;
			Byte[] TempBuf = default;
			this.GetPrivateKey(ref TempBuf, ref TempSize);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			this.GetPrivateKey(ref TempBuf, ref TempSize);
			SBUtils.__Global.SetLength(ref TempBuf, TempSize);
			return TempBuf;
		}

		/// <summary>
		/// Size -1 makes the sized overload allocate the buffer.
		/// </summary>
		public Boolean GetPrivateKey(out Byte[] Buffer)
		{
			Buffer = null;
			Int32 TempSize = -1;
			return this.GetPrivateKey(ref Buffer, ref TempSize);
		}

		/// <summary>
		/// Writes the private key with SaveSecret. Size -1 makes it query, allocate, fill and trim,
		/// then return true. Any other Size is passed straight to SaveSecret, and the result only
		/// reflects whether Size was positive on entry. Without a private key it returns false and
		/// leaves Buffer and Size unchanged.
		/// </summary>
		public Boolean GetPrivateKey(ref Byte[] Buffer, ref Int32 Size)
		{
			Boolean Result;
			if ((FKeyMaterial != null) && (FKeyMaterial.SecretKey))
			{
				try
				{
					if (Size != -1)
					{
						if (Size > 0)
						{
							Result = true;
						}
						else
						{
							Result = false;
						}
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
					}
					else
					{
						Size = 0;
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						FKeyMaterial.SaveSecret(ref Buffer, 0, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						Result = true;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					Result = false;
				}
			}
			else
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Stores a clone of KeyMaterial, so the caller keeps ownership of its object, and puts RSA
		/// material in raw public key mode. Algorithm identifiers are not updated here; Generate
		/// sets them.
		/// </summary>
		public void SetKeyMaterial(TElPublicKeyMaterial KeyMaterial)
		{
			if (FKeyMaterial != null)
			{
				Object tempObject = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				FKeyMaterial = (TElPublicKeyMaterial)tempObject;
			}
			FKeyMaterial = KeyMaterial.Clone() as TElPublicKeyMaterial;
			if (FKeyMaterial is TElRSAKeyMaterial)
			{
				(FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
			}
		}

		/// <summary>
		/// Returns the live object: edits take effect at the next Generate, and WriteName may
		/// change its tags.
		/// </summary>
		public TElRelativeDistinguishedName Subject
		{
			get
			{
				return FName;
			}
		}

		/// <summary>
		/// Returns the live attribute list; values in it are written as already-encoded bytes.
		/// </summary>
		public TElPKCS7Attributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}

		public Int32 Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}

		/// <summary>
		/// Returns 65535 when no public key identifier is set.
		/// </summary>
		public Int32 PublicKeyAlgorithm
		{
			get
			{
				return GetPublicKeyAlgorithm();
			}
		}

		public Int32 SignatureAlgorithm
		{
			get
			{
				return GetSignatureAlgorithm();
			}
		}

		public TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
		{
			get
			{
				return FAlgorithmIdentifier;
			}
		}

		public TElAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get
			{
				return FSignatureAlgorithmIdentifier;
			}
		}

		public TElCertificateExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
		}

		public Int32 PublicKeySize
		{
			get
			{
				return GetPublicKeySize();
			}
		}

		public Int16 Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}

		public Boolean PreserveKeyMaterial
		{
			get
			{
				return FPreserveKeyMaterial;
			}
			set
			{
				FPreserveKeyMaterial = value;
			}
		}

		/// <summary>
		/// The object belongs to this request and is replaced by loads and Generate, so a reference
		/// held by a caller can be freed by those calls.
		/// </summary>
		public TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
		}

		/// <summary>
		/// Scratch lists shared by WriteAttributes and WriteExtensionsAttribute. Lst collects the
		/// encoded attributes, TmpLst holds the OID and value set of the one being built, and
		/// SetLst holds its values.
		/// </summary>
		private struct AttributeWriteContext
		{
			public TElCertificateRequest Request;
			public Byte[][] TmpLst;
			public Byte[][] SetLst;
			public Byte[][] Lst;
		}

		/// <summary>
		/// Fills the last slot of Lst, which WriteAttributes added, with the extensions attribute.
		/// Option bit 2 selects the MS OID, otherwise the standard one. The value set holds the
		/// single encoded extension list from TElExtensionWriter.
		/// </summary>
		private static void WriteExtensionsAttribute(ref TElCertificateRequest.AttributeWriteContext a)
		{
			TElExtensionWriter Writer = new TElExtensionWriter(a.Request.FExtensions, false);
			try
			{
				if ((2 & a.Request.Options) == 2)
				{
					a.TmpLst[0] = SBASN1.__Global.WriteOID((Byte[])SBConstants.__Global.SB_OID_CERT_EXTENSIONS_MS);
				}
				else
				{
					a.TmpLst[0] = SBASN1.__Global.WriteOID((Byte[])SBConstants.__Global.SB_OID_CERT_EXTENSIONS);
				}
				SBUtils.__Global.SetLength(ref a.SetLst, 1);
				a.SetLst[0] = Writer.WriteExtensions();
				a.TmpLst[1] = SBASN1.__Global.WriteSet(a.SetLst);
				a.Lst[((a.Lst != null) ? a.Lst.Length : 0) - 1] = SBASN1.__Global.WriteArraySequence(a.TmpLst);
			}
			finally
			{
				Object tempObject = Writer;
				SBUtils.__Global.FreeAndNil(ref tempObject);
				Writer = (TElExtensionWriter)tempObject;
			}
		}

		/// <summary>
		/// Raises the error that every structural check in parsing uses.
		/// </summary>
		public void RaiseInvalidData()
		{
			throw new EElCertificateRequestError("Invalid PKCS10 data");
		}

		/// <summary>
		/// Parses SEQUENCE { CertificationRequestInfo, AlgorithmIdentifier, BIT STRING }. The info
		/// must hold an INTEGER version, a SEQUENCE name, a SEQUENCE key info, and optionally a
		/// fourth element with tag 160; anything else raises. BinaryBuf must be the buffer Root was
		/// loaded from, because the tag offsets index into it.
		/// </summary>
		public void ParseCertificateRequest(TElASN1ConstrainedTag Root, Byte[] BinaryBuf)
		{
			if ((!(Root.CheckType(48, true))) || (Root.Count != 3))
			{
				RaiseInvalidData();
			}
			TElASN1ConstrainedTag Content;
			Byte[] TempBuf = default;
			try
			{
				if (!(Root.GetField(0).CheckType(48, true)))
				{
					RaiseInvalidData();
				}
				Content = (TElASN1ConstrainedTag)Root.GetField(0);
				if ((Content.Count < 3) || !(Content.GetField(0).CheckType(2, false)) || !(Content.GetField(1).CheckType(48, true)) || !(Content.GetField(2).CheckType(48, true)) || ((Content.Count == 4) && !(Content.GetField(3).CheckType(160, true))) || (Content.Count > 4))
				{
					RaiseInvalidData();
				}
				TempBuf = ((TElASN1SimpleTag)Content.GetField(0)).Content;
				if ((TempBuf != null ? TempBuf.Length : 0) > 0)
				{
					// Only the first content byte is used: content 00 gives 0, and an empty
					// INTEGER also gives 0.
					FVersion = TempBuf[0];
				}
				else
				{
					FVersion = 0;
				}
				FName.LoadFromTag((TElASN1ConstrainedTag)Content.GetField(1), false);
				TElASN1ConstrainedTag PubKeyInfo = (TElASN1ConstrainedTag)Content.GetField(2);
				if (PubKeyInfo.Count != 2)
				{
					RaiseInvalidData();
				}
				if (!(PubKeyInfo.GetField(0).CheckType(48, true)))
				{
					RaiseInvalidData();
				}
				if (!(PubKeyInfo.GetField(1).CheckType(3, false)))
				{
					RaiseInvalidData();
				}
				TempBuf = ((TElASN1SimpleTag)PubKeyInfo.GetField(1)).Content;
				// A leading zero byte is the BIT STRING unused-bits count and is dropped; a
				// nonzero first byte is kept.
				if (((TempBuf != null ? TempBuf.Length : 0) > 0) && (TempBuf[0] == 0))
				{
					TempBuf = SBUtils.__Global.CloneArray(TempBuf, 1,(TempBuf != null ? TempBuf.Length : 0) - 1);
				}
				if (FAlgorithmIdentifier != null)
				{
					Object tempObject = FAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					FAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject;
				}
				FAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)PubKeyInfo.GetField(0));
				if (FKeyMaterial != null)
				{
					Object tempObject2 = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref tempObject2);
					FKeyMaterial = (TElPublicKeyMaterial)tempObject2;
				}
				// Unsupported key algorithms give null key material, but parsing continues.
				FKeyMaterial = CreateKeyMaterial(TempBuf, FAlgorithmIdentifier);
				FPublicKey = SBUtils.__Global.CloneArray(TempBuf);
				if (Content.Count == 4)
				{
					// The shared helper fills FAttributes first, and ProcessAttributes then reads
					// the extensions out of them, so this order is required.
					SBPKCS7Utils.__Global.ProcessAttributes(Content.GetField(3), FAttributes);
					ProcessAttributes();
				}
				// FTBS receives the complete encoding of the info element, header included, taken
				// from its offset in BinaryBuf, because the signature covers those exact bytes.
				SBUtils.__Global.SetLength(ref FTBS, (Int32)Root.GetField(0).TagSize);
				SBUtils.__Global.SBMove(BinaryBuf, (Int32)Root.GetField(0).TagOffset, FTBS, 0, (FTBS != null) ? FTBS.Length : 0);
				if (!(Root.GetField(1).CheckType(48, true)))
				{
					RaiseInvalidData();
				}
				if (FSignatureAlgorithmIdentifier != null)
				{
					Object tempObject3 = FSignatureAlgorithmIdentifier;
					SBUtils.__Global.FreeAndNil(ref tempObject3);
					FSignatureAlgorithmIdentifier = (TElAlgorithmIdentifier)tempObject3;
				}
				FSignatureAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)Root.GetField(1));
				if (!(Root.GetField(2).CheckType(3, false)))
				{
					RaiseInvalidData();
				}
				TempBuf = ((TElASN1SimpleTag)Root.GetField(2)).Content;
				if (((TempBuf != null ? TempBuf.Length : 0) > 0) && (TempBuf[0] == 0))
				{
					TempBuf = SBUtils.__Global.CloneArray(TempBuf, 1,(TempBuf != null ? TempBuf.Length : 0) - 1);
				}
				FSignature = SBUtils.__Global.CloneArray(TempBuf);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
		}

		/// <summary>
		/// Returns 16 random bytes; the PVK header records this length as saltlen.
		/// </summary>
		private static Byte[] GenerateSalt()
		{
			Byte[] RandBytes = default;
			SBUtils.__Global.SetLength(ref RandBytes, 16);
			SBRandom.__Global.SBRndGenerate(ref RandBytes, RandBytes != null ? RandBytes.Length : 0);
			return RandBytes;
		}

		/// <summary>
		/// Runs RC4 over Buffer with Key and writes the result back into the same array. RC4 is
		/// symmetric, so the same call also decrypts.
		/// </summary>
		private static void RC4Crypt(Byte[] Key, ref Byte[] Buffer)
		{
			TRC4Context C = default;
			Byte[] B = null;
			SBRC4.__Global.Initialize(ref C, Key);
			SBRC4.__Global.Encrypt(ref C, Buffer, ref B, (UInt32)((Buffer != null) ? Buffer.Length : 0));
			SBUtils.__Global.SBMove(B, 0, Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			SBUtils.__Global.ReleaseArray(ref B);
		}
	}
}
