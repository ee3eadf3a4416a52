/*
 * Encodes and decodes two CMS attribute values as ASN.1 DER, each built as a TElASN1ConstrainedTag
 * tree that is freed in a finally block. TElCMSRevocationValues holds lists of CRL and OCSP
 * response objects plus one "other" revocation entry. Any change marks the cached encoding stale,
 * and GetValue rebuilds it only then. TElCMSSignerIdentifier reads and writes a certificate
 * identifier (a hash, optionally followed by issuer and serial) in one of three layouts picked by
 * SignerIdentifierType, so that type must be set before Load or Save. It can also be filled from a
 * certificate (Import) or tested against one (Corresponds).
 */
using System;
using System.Runtime.CompilerServices;
using SBLists;
using SBASN1;
using SBConstants;
using SBCRL;
using SBX509Ext;
using SBUtils;
using SBOCSPClient;
using SBHashFunction;
using SBASN1Tree;
using SBX509;
using SBPKCS7Utils;

namespace SBCMS
{
	/// <summary>
	/// Revocation values attribute: owns the CRL and OCSP response objects in its lists and frees
	/// them when they are cleared or removed. FRecalculateValue marks whether the cached encoding
	/// in FValue still matches the lists.
	/// </summary>
	public class TElCMSRevocationValues : TElCMSProperty
	{
		
		/// <summary>
		/// Object identifier bytes of the optional "other" revocation entry; an empty or null value
		/// means GetValue writes no such entry.
		/// </summary>
		protected internal byte[] FOtherRevType;
		
		/// <summary>
		/// Encoded value paired with FOtherRevType; it is written and read back as a whole element
		/// without being parsed.
		/// </summary>
		protected internal byte[] FOtherRevValues;
		
		/// <summary>
		/// Owned TElAbstractCRL instances, addressed by index through the CRLs indexer.
		/// </summary>
		protected internal ArrayList FCRLs;
		
		/// <summary>
		/// Owned TElOCSPResponse instances, addressed by index through get_OCSPResponses.
		/// </summary>
		protected internal ArrayList FOCSPResponses;
		
		protected internal override byte[] GetObjectID()
		{
			byte[] result = SBConstants.__Global.SB_OID_REVOCATION_VALUES;
			return result;
		}
		
		protected internal int GetCRLCount()
		{
			int result = FCRLs.Count;
			return result;
		}
		
		protected internal int GetOCSPResponseCount()
		{
			int result = FOCSPResponses.Count;
			return result;
		}
		
		/// <summary>
		/// Returns the DER encoding SEQUENCE { [0xa0] SEQUENCE of CRLs, [0xa1] SEQUENCE of OCSP
		/// responses, [0xa2] SEQUENCE { OID, value } }, leaving out each section that is empty.
		/// When the cache is not stale, it returns a copy of FValue. After a rebuild it stores a
		/// copy in FValue, so later changes to the returned array do not touch the cache.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] result = default;
			TElASN1ConstrainedTag Tag = default;
			TElASN1ConstrainedTag Field = default;
			TElASN1ConstrainedTag ItemsField = default;
			TElASN1SimpleTag FieldItem = default;
			int i = 0;
			int Count = 0;
			byte[] temp = SBUtils.__Global.EmptyArray();
			
			try
			{
				if (FRecalculateValue) 
				{
					Tag = TElASN1ConstrainedTag.CreateInstance();
					try 
					{
						Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
						
						if (GetCRLCount() > 0) 
						{
							Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							Field.TagId = 0xa0;
							
							ItemsField = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(Field.AddField(true))));
							ItemsField.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
							
							for (i = 0; i < GetCRLCount(); i++) 
							{
								FieldItem = ((SBASN1Tree.TElASN1SimpleTag)(ItemsField.GetField(ItemsField.AddField(false))));
								// With WriteHeader off, the item's content is emitted as is, so it
								// must already be a complete CRL encoding; the CRL's own output is
								// placed here.
								FieldItem.WriteHeader = false;
								
								// Two-pass sizing: the first SaveToBuffer call, starting with
								// Count 0 on an empty buffer, yields the needed length. The buffer
								// is resized to it, and the second call writes the bytes. The same
								// pattern recurs throughout this file.
								Count = 0;
								GetCRL(i).SaveToBuffer(ref temp, ref Count);
								SBUtils.__Global.SetLength(ref temp, Count);
								GetCRL(i).SaveToBuffer(ref temp, ref Count);
								SBUtils.__Global.SetLength(ref temp, Count);
								
								FieldItem.Content = temp;
							}
						}
						
						if (GetOCSPResponseCount() > 0) 
						{
							Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							Field.TagId = 0xa1;
							
							ItemsField = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(Field.AddField(true))));
							ItemsField.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
							
							for (i = 0; i < GetOCSPResponseCount(); i++) 
							{
								FieldItem = ((SBASN1Tree.TElASN1SimpleTag)(ItemsField.GetField(ItemsField.AddField(false))));
								FieldItem.WriteHeader = false;
								
								Count = 0;
								// Only the basic response part is saved, starting at offset 0 of
								// the buffer.
								GetOCSPResponse(i).SaveBasic(ref temp, 0, ref Count);
								SBUtils.__Global.SetLength(ref temp, Count);
								GetOCSPResponse(i).SaveBasic(ref temp, 0, ref Count);
								SBUtils.__Global.SetLength(ref temp, Count);
								
								FieldItem.Content = temp;
							}
						}
						
						// The other-revocation section depends only on the type OID being present,
						// so a value set without a type is not encoded.
						if ((FOtherRevType != null ? FOtherRevType.Length : 0) > 0) 
						{
							Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
							Field.TagId = 0xa2;
							
							ItemsField = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(Field.AddField(true))));
							ItemsField.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
							
							FieldItem = ((SBASN1Tree.TElASN1SimpleTag)(ItemsField.GetField(ItemsField.AddField(false))));
							FieldItem.TagId = SBASN1Tree.__Global.SB_ASN1_OBJECT;
							FieldItem.Content = FOtherRevType;
							FieldItem = ((SBASN1Tree.TElASN1SimpleTag)(ItemsField.GetField(ItemsField.AddField(false))));
							// The stored value goes out without a header of its own, right after
							// the OID inside the inner SEQUENCE.
							FieldItem.WriteHeader = false;
							
							FieldItem.Content = FOtherRevValues;
						}
						
						Count = 0;
						Tag.SaveToBuffer(ref result, ref Count);
						SBUtils.__Global.SetLength(ref result, Count);
						Tag.SaveToBuffer(ref result, ref Count);
						SBUtils.__Global.SetLength(ref result, Count);
					}
					finally
					{
						object __tempObject0 = Tag;
						SBUtils.__Global.FreeAndNil(ref __tempObject0);
						Tag = (TElASN1ConstrainedTag) __tempObject0;
					}
					SBUtils.__Global.ReleaseArray(ref FValue);
					FValue = SBUtils.__Global.CloneArray(result);
				}
				else
				{
					result = SBUtils.__Global.CloneArray(FValue);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref temp);
			}
			return result;
		}
		
		/// <summary>
		/// Parses an encoding shaped like GetValue's output. Existing entries are cleared first.
		/// The three optional sections are expected in order [0xa0], [0xa1], [0xa2]. Index moves
		/// forward only when a section matches, so a missing section lets the next tag be tried at
		/// the same position. For example, a SEQUENCE holding only [0xa1] fails the [0xa0] test at
		/// index 0 and then matches [0xa1] at index 0.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			Clear();
			base.SetValue(Value);
			
			TElASN1ConstrainedTag Tag = default;
			TElASN1ConstrainedTag Values = default;
			TElASN1ConstrainedTag Field = default;
			int Items = 0;
			int Index = 0;
			int Cnt = 0;
			int SavedLen = 0;
			byte[] temp = SBUtils.__Global.EmptyArray();
			
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try 
			{
				if (!Tag.LoadFromBuffer(Value)) 
				{
					throw new EElCMSError(9219, "Invalid revocation values");
				}
				
				// The buffer must decode to exactly one top-level SEQUENCE; anything else,
				// including trailing data, is rejected with error 9219.
				if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
				{
					throw new EElCMSError(9219, "Invalid revocation values");
				}
				
				Values = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
				
				Index = 0;
				// An empty SEQUENCE is valid and leaves all lists empty.
				if (Index >= Values.Count)
					return;
				
				if (Values.GetField(Index).CheckType(0xa0, true)) 
				{
					Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Values.GetField(Index)));
					// A [0xa0] whose content is not exactly one SEQUENCE is skipped silently, yet
					// Index still advances past it.
					if ((Field.Count == 1) && Field.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(0)));
						for (Cnt = 0; Cnt <= Field.Count - 1; Cnt++) 
						{
							// Each element is re-serialized to bytes so the CRL object can parse
							// it from its own buffer.
							SavedLen = 0;
							Field.GetField(Cnt).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							Field.GetField(Cnt).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							
							// A slot is added first and filled afterwards. A non-zero load result
							// removes it again, so malformed CRLs are dropped without aborting the
							// parse.
							Items = AddCRL();
							try 
							{
								if (!(this[Items].LoadFromBuffer(temp, 0, SavedLen) == 0)) 
								{
									RemoveCRL(Items);
								}
							}
							catch (Exception __exception0)
							{
								Exception E = __exception0;
								// When the default handler returns true the exception propagates;
								// otherwise the half-loaded entry is removed and parsing goes on
								// with the next element.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SBCMSGM.pas (50): "))
								{
									throw;
								}
								RemoveCRL(Items);
							}
						}
					}
					Index++;
				}
				
				if (Index >= Values.Count)
					return;
				
				if (Values.GetField(Index).CheckType(0xa1, true)) 
				{
					Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Values.GetField(Index)));
					if ((Field.Count == 1) && Field.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(0)));
						for (Cnt = 0; Cnt <= Field.Count - 1; Cnt++) 
						{
							SavedLen = 0;
							Field.GetField(Cnt).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							Field.GetField(Cnt).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							
							Items = AddOCSPResponse();
							try 
							{
								// Unlike CRLs, an OCSP entry is dropped only when Load throws and
								// the handler does not ask for a rethrow.
								get_OCSPResponses(Items).Load(temp, 0, SavedLen);
							}
							catch (Exception __exception1)
							{
								Exception E = __exception1;
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "SBCMSGM.pas (51): "))
								{
									throw;
								}
								RemoveOCSPResponse(Items);
							}
						}
					}
					Index++;
				}
				
				if (Index >= Values.Count)
					return;
				
				if (Values.GetField(Index).CheckType(0xa2, true)) 
				{
					Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Values.GetField(Index)));
					if ((Field.Count == 1) && Field.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						Field = ((SBASN1Tree.TElASN1ConstrainedTag)(Field.GetField(0)));
						// The other-revocation entry is taken only when the inner SEQUENCE has
						// exactly two elements and the first is an OID; anything else is ignored.
						if ((Field.Count == 2) && Field.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false)) 
						{
							FOtherRevType = ((SBASN1Tree.TElASN1SimpleTag)(Field.GetField(0))).Content;
							SavedLen = 0;
							Field.GetField(1).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							Field.GetField(1).SaveToBuffer(ref temp, ref SavedLen);
							SBUtils.__Global.SetLength(ref temp, SavedLen);
							// The second element is kept in its full encoded form, header
							// included, matching how GetValue writes it back without adding a
							// header.
							FOtherRevValues = SBUtils.__Global.CloneArray(temp);
						}
					}
				}
			}
			finally
			{
				object __tempObject1 = Tag;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				Tag = (TElASN1ConstrainedTag) __tempObject1;
				SBUtils.__Global.ReleaseArray(ref temp);
			}
			
			// Marks the value just loaded as matching the parsed lists, so GetValue can return the
			// cached copy without re-encoding.
			FRecalculateValue = false;
		}
		
		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not change the attribute.
		/// </summary>
		protected internal void SetOtherRevType(byte[] Value)
		{
			FOtherRevType = SBUtils.__Global.CloneArray(Value);
			FRecalculateValue = true;
		}
		
		protected internal void SetOtherRevValues(byte[] Value)
		{
			FOtherRevValues = SBUtils.__Global.CloneArray(Value);
			FRecalculateValue = true;
		}
		
		public SBCRL.TElAbstractCRL GetCRL(int Index)
		{
			SBCRL.TElAbstractCRL result = FCRLs[Index] as SBCRL.TElAbstractCRL;
			return result;
		}
		
		public SBOCSPClient.TElOCSPResponse GetOCSPResponse(int Index)
		{
			SBOCSPClient.TElOCSPResponse result = FOCSPResponses[Index] as SBOCSPClient.TElOCSPResponse;
			return result;
		}

		/// <summary>
		/// Both lists start empty; the constructor does not set the other-revocation fields.
		/// </summary>
		public TElCMSRevocationValues()
		{
			{
				FCRLs = new ArrayList();
				FOCSPResponses = new ArrayList();
			}
		}
		
		/// <summary>
		/// Frees every CRL and OCSP response object, then the lists and the other-revocation
		/// arrays, before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			ClearCRLs();
			ClearOCSPResponses();
			{
				object __tempObject2 = FCRLs;
				SBUtils.__Global.FreeAndNil(ref __tempObject2);
				FCRLs = (SBLists.ArrayList) __tempObject2;
				__tempObject2 = FOCSPResponses;
				SBUtils.__Global.FreeAndNil(ref __tempObject2);
				FOCSPResponses = (SBLists.ArrayList) __tempObject2;
				SBUtils.__Global.ReleaseArrays(ref FOtherRevType, ref FOtherRevValues);
			}
			base.Destroy();
		}
		
		/// <summary>
		/// Adds an empty CRL object and returns its index; the caller fills it through the CRLs
		/// indexer, as SetValue does.
		/// </summary>
		public int AddCRL()
		{
			int result = FCRLs.Add(new SBCRL.TElCertificateRevocationList(null));
			FRecalculateValue = true;
			return result;
		}
		
		public int AddOCSPResponse()
		{
			int result = FOCSPResponses.Add(new SBOCSPClient.TElOCSPResponse());
			FRecalculateValue = true;
			return result;
		}
		
		/// <summary>
		/// Frees the CRL object before removing it, so references to it taken earlier through the
		/// indexer must not be used afterwards.
		/// </summary>
		public void RemoveCRL(int Index)
		{
			(FCRLs[Index] as SBCRL.TElAbstractCRL).Free();
			FCRLs.RemoveAt(Index);
			FRecalculateValue = true;
		}
		
		public void RemoveOCSPResponse(int Index)
		{
			FOCSPResponses.RemoveAt(Index);
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Frees each owned CRL before emptying the list and marks the cached encoding stale.
		/// </summary>
		public void ClearCRLs()
		{
			int i = 0;
			for (i = 0; i <= FCRLs.Count - 1; i++)
			{
				(FCRLs[i] as SBCRL.TElAbstractCRL).Free();
			}
			FCRLs.Clear();
			FRecalculateValue = true;
		}
		
		public void ClearOCSPResponses()
		{
			int i = 0;
			for (i = 0; i <= FOCSPResponses.Count - 1; i++)
			{
				(FOCSPResponses[i] as SBOCSPClient.TElOCSPResponse).Free();
			}
			FOCSPResponses.Clear();
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Removes only the CRLs and OCSP responses; OtherRevType and OtherRevValues are kept.
		/// </summary>
		public void Clear()
		{
			ClearCRLs();
			ClearOCSPResponses();
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Read-only access by position to the owned CRLs, exposed under the indexer name CRLs; an
		/// index outside 0..CRLCount-1 fails in the list lookup.
		/// </summary>
		[IndexerName("CRLs")]
		public SBCRL.TElAbstractCRL this[int Index] => GetCRL(Index);
		
		public SBOCSPClient.TElOCSPResponse get_OCSPResponses(int Index)
		{
			return GetOCSPResponse(Index);
		}
		
		public int CRLCount => GetCRLCount();
		
		public int OCSPResponseCount => GetOCSPResponseCount();
		
		// Properties
		public byte[] OtherRevType
		{
			get
			{
				return FOtherRevType;
			}
			set
			{
				SetOtherRevType(value);
			}
		}
		
		public byte[] OtherRevValues
		{
			get
			{
				return FOtherRevValues;
			}
			set
			{
				SetOtherRevValues(value);
			}
		}
	}
	
	/// <summary>
	/// Certificate identifier made of a hash of the whole certificate encoding plus an optional
	/// issuer name and serial number. FSignerIdentifierType decides which ASN.1 layout Load expects
	/// and Save writes.
	/// </summary>
	public class TElCMSSignerIdentifier : SBBaseClasses.TSBDisposableBase
	{
		
		// Certificate hash value and algorithm
		protected internal TElCMSHash FHash;
		
		// Issuer of the signer certificate
		protected internal TElGeneralNames FIssuer;
		
		// Signer certificate serial number
		protected internal byte[] FSerialNumber;
		
		/// <summary>
		/// Selects the encoding used by Load and Save. Clear resets it to sitESSCertID, so it must
		/// be set again after Clear and before Load.
		/// </summary>
		protected internal TSBCMSSignerIdentifierType FSignerIdentifierType;
		
		/// <summary>
		/// Reads the hash part according to FSignerIdentifierType, counting in i how many leading
		/// fields it used. The issuer and serial are then read only when exactly one field follows.
		/// For example, sitESSCertIDV2 with an algorithm SEQUENCE and a hash sets i to 2, so a
		/// three-field SEQUENCE takes its third field as IssuerSerial. FIssuer and FSerialNumber
		/// are not reset first, so they keep earlier values when no IssuerSerial is present.
		/// </summary>
		protected internal void Load(byte[] Value)
		{
			// ESSCertId {
			//     certHash                 Hash,
			//     issuerSerial             IssuerSerial OPTIONAL }
			
			// IssuerSerial ::= SEQUENCE {
			//     issuer                   GeneralNames,
			//     serialNumber             CertificateSerialNumber }
			
			TElASN1ConstrainedTag Tag = default;
			TElASN1ConstrainedTag INTFld = default;
			TElASN1ConstrainedTag IssuerSerial = default;
			TElASN1ConstrainedTag Item = default;
			TElASN1SimpleTag Field = default;
			
			int i = 0;
			byte[] HashAlgId = null;
			byte[] HashAlgParam = null;
			
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try 
			{
				if (!Tag.LoadFromBuffer(Value)) 
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				
				if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				
				INTFld = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
				// The outer SEQUENCE must have between one and three fields; other counts raise
				// error 9222.
				if ((INTFld.Count < 1) || (INTFld.Count > 3)) 
				{
					throw new EElCMSError(9222, "Invalid signer identifier");
				}
				
				
				i = 0;
				
				if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID) 
				{
					if (INTFld.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false)) 
					{
						FHash.FHashValue = ((SBASN1Tree.TElASN1SimpleTag)(INTFld.GetField(0))).Content;
					}
					else
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
					
					// The sitESSCertID layout has no algorithm field, so the algorithm is fixed to
					// 28929, the same code Save requires for this type.
					FHash.FHashAlgorithm = 28929;
					i++;
				}
				else if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2) 
				{
					if (INTFld.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						int ErrorCode = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(INTFld.GetField(0), ref HashAlgId, ref HashAlgParam, false);
						try 
						{
							if (ErrorCode != 0) 
							{
								throw new EElCMSError(9223, ErrorCode, "PKCS7 read error {0}", ErrorCode);
							}
							
							FHash.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(HashAlgId);
							// When the OID lookup yields 32767, the OID is tried again as a
							// signature-algorithm OID, and that algorithm's hash is used.
							if (FHash.FHashAlgorithm == 32767)
							{
								FHash.FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByOID(HashAlgId));
							}
							FHash.FHashAlgorithmParams = SBUtils.__Global.CloneArray(HashAlgParam);
							
							if (INTFld.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false)) 
							{
								FHash.FHashValue = ((SBASN1Tree.TElASN1SimpleTag)(INTFld.GetField(1))).Content;
							}
							else
							{
								throw new EElCMSError(9222, "Invalid signer identifier");
							}
							
							i += 2;
						}
						finally
						{
							SBUtils.__Global.ReleaseArrays(ref HashAlgId, ref HashAlgParam);
						}
					}
					else if (INTFld.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false)) 
					{
						FHash.FHashValue = ((SBASN1Tree.TElASN1SimpleTag)(INTFld.GetField(0))).Content;
						// A V2 identifier with no algorithm field gets 28932; Save leaves the
						// algorithm field out for exactly this code, so the two round-trip.
						FHash.FHashAlgorithm = 28932;
						i++;
					}
					else
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
				}
				else
				{
					// Every other type reads either a full hash SEQUENCE through TElCMSHash or a
					// bare OCTET STRING, which is taken as algorithm 28929.
					if (INTFld.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						FHash.LoadFromTag(((SBASN1Tree.TElASN1CustomTag)(INTFld.GetField(0))));
					}
					else if (INTFld.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false)) 
					{
						FHash.FHashValue = ((SBASN1Tree.TElASN1SimpleTag)(INTFld.GetField(0))).Content;
						FHash.FHashAlgorithm = 28929;
					}
					else
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
					
					i++;
				}
				
				if (INTFld.Count == (i + 1)) 
				{
					if (!INTFld.GetField(i).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) 
					{
						throw new EElCMSError(9222, "Invalid signer identifier");
					}
					
					IssuerSerial = ((SBASN1Tree.TElASN1ConstrainedTag)(INTFld.GetField(i)));
					// An IssuerSerial that does not have exactly a SEQUENCE and an INTEGER is
					// ignored silently, while a non-SEQUENCE in that position raises an error.
					if ((IssuerSerial.Count == 2) && IssuerSerial.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true) && IssuerSerial.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false)) 
					{
						Item = ((SBASN1Tree.TElASN1ConstrainedTag)(IssuerSerial.GetField(0)));
						Field = ((SBASN1Tree.TElASN1SimpleTag)(IssuerSerial.GetField(1)));
						FIssuer.LoadFromTag(Item, false);
						FSerialNumber = Field.Content;
					}
				}
			}
			finally
			{
				object __tempObject0 = Tag;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				Tag = (TElASN1ConstrainedTag) __tempObject0;
			}
		}
		
		/// <summary>
		/// Writes the layout that Load reads for the current type. Issuer and serial are added as a
		/// SEQUENCE only when FIssuer has entries. The serial bytes go into an INTEGER exactly as
		/// stored.
		/// </summary>
		protected internal byte[] Save()
		{
			byte[] result = default;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			TElASN1ConstrainedTag Item = default;
			TElASN1ConstrainedTag INTFld = default;
			TElASN1SimpleTag Field = default;
			int Cnt = 0;
			try 
			{
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				
				if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID) 
				{
					// sitESSCertID can carry only algorithm 28929 with a 20-byte hash, because no
					// algorithm field is written to name anything else.
					if ((FHash.FHashAlgorithm != 28929) || ((FHash.FHashValue != null ? FHash.FHashValue.Length : 0) != 20)) 
					{
						throw new EElCMSError(9225, "Invalid hash value");
					}
					
					Field = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
					Field.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
					Field.Content = FHash.FHashValue;
				}
				else if (FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertIDV2) 
				{
					// The AlgorithmIdentifier is left out for 28932, which Load restores as the
					// implied algorithm when only an OCTET STRING is present.
					if (FHash.FHashAlgorithm != 28932) 
					{
						Item = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
						SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(Item, SBConstants.__Global.GetOIDByHashAlgorithm(FHash.FHashAlgorithm), FHash.FHashAlgorithmParams, 0, true);
					}
					
					Field = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
					Field.TagId = SBASN1Tree.__Global.SB_ASN1_OCTETSTRING;
					Field.Content = FHash.FHashValue;
				}
				else
				{
					Item = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)))); //Hash
					Item.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
					FHash.SaveToTag(Item);
				}
				
				if (FIssuer.Count > 0) 
				{
					Item = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
					Item.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
					INTFld = ((SBASN1Tree.TElASN1ConstrainedTag)(Item.GetField(Item.AddField(true)))); //Issuer
					Field = ((SBASN1Tree.TElASN1SimpleTag)(Item.GetField(Item.AddField(false)))); //SerialNumber
					FIssuer.SaveToTag(INTFld);
					Field.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
					Field.Content = FSerialNumber;
				}
				
				Cnt = 0;
				Tag.SaveToBuffer(ref result, ref Cnt);
				SBUtils.__Global.SetLength(ref result, Cnt);
				Tag.SaveToBuffer(ref result, ref Cnt);
				SBUtils.__Global.SetLength(ref result, Cnt);
			}
			finally
			{
				object __tempObject0 = Tag;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				Tag = (TElASN1ConstrainedTag) __tempObject0;
			}
			
			return result;
		}

		/// <summary>
		/// Both owned helpers exist before Clear runs, because Clear resets them; a new identifier
		/// starts as sitESSCertID with an empty serial.
		/// </summary>
		public TElCMSSignerIdentifier()
		{
			{
				FIssuer = new TElGeneralNames();
				FHash = new TElCMSHash();
				Clear();
			}
		}


		public override void Destroy()
		{
			{
				object __tempObject1 = FIssuer;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FIssuer = (TElGeneralNames) __tempObject1;
				__tempObject1 = FHash;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				FHash = (TElCMSHash) __tempObject1;
				SBUtils.__Global.ReleaseArray(ref FSerialNumber);
				base.Destroy();
			}
		}

		/// <summary>
		/// Function loads corresponding certificate information to CMS identification structure.
		/// </summary>
		/// <param name="Cert">
		/// Certificate to load
		/// </param>
		/// <param name="HashAlgorithm">
		/// Hash algorithm to use if Signer Identifier type is other than sitESSCertID.
		/// </param>
		public void Import(SBX509.TElX509Certificate Cert, int HashAlgorithm = 28929)
		{
			int BufLen = 0;
			byte[] Buf = null;
			if ((FSignerIdentifierType == TSBCMSSignerIdentifierType.sitESSCertID) && (HashAlgorithm != 28929)) 
			{
				throw new EElCMSError(9248, "ESSCertID type supports only SHA1 hash algorithm");
			}
			
			try 
			{
				FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Cert);
				
				FIssuer.Clear();
				FIssuer.Add();
				FIssuer[0].NameType = TSBGeneralName.gnDirectoryName;
				FIssuer[0].DirectoryName.Assign(Cert.IssuerRDN);
				
				// The hash is computed with FHash.HashAlgorithm, read back after this assignment,
				// so Corresponds later hashes with the same setting.
				FHash.HashAlgorithm = HashAlgorithm;
				
				BufLen = 0;
				Cert.SaveToBuffer(ref Buf, ref BufLen);
				SBUtils.__Global.SetLength(ref Buf, BufLen);
				Cert.SaveToBuffer(ref Buf, ref BufLen);
				SBUtils.__Global.SetLength(ref Buf, BufLen);
				
				TElHashFunction HashFunction = new TElHashFunction(FHash.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
				byte[] HashValue;
				try 
				{
					HashFunction.Update(Buf, 0, BufLen);
					HashValue = HashFunction.Finish();
				}
				finally
				{
					object __tempObject0 = HashFunction;
					SBUtils.__Global.FreeAndNil(ref __tempObject0);
				}

				FHash.FHashValue = HashValue;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
			}
		}
		
		/// <summary>
		/// Resets the hash, serial and issuer, and also puts SignerIdentifierType back to
		/// sitESSCertID.
		/// </summary>
		public void Clear()
		{
			FHash.Clear();
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FIssuer.Clear();
			FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
		}

		/// <summary>
		/// This method determines if the identifier corresponds to the supplied certificate.
		/// </summary>
		/// <param name="Cert">
		/// Certificate to search in the identifier.
		/// </param>
		/// <returns>
		/// Function returns true if the identifier corresponds to the supplied certificate.
		/// </returns>
		public bool Corresponds(SBX509.TElX509Certificate Cert)
		{
			bool result = false;
			byte[] Buf = default;
			int BufLen = 0;
			TElHashFunction Hash = default;
			byte[] HashValue = default;
			result = false;
			if (((FSerialNumber != null ? FSerialNumber.Length : 0) > 0) && !SBUtils.__Global.CompareContent(FSerialNumber, SBX509.__Global.GetOriginalSerialNumber(Cert))) 
			{
				return result;
			}
			
			if ((FIssuer.Count > 0) && !SBRDN.__Global.CompareRDN(FIssuer[0].DirectoryName, Cert.IssuerRDN)) 
			{
				return result;
			}

			try 
			{
				BufLen = 0;
				Cert.SaveToBuffer(ref Buf, ref BufLen);
				SBUtils.__Global.SetLength(ref Buf, BufLen);
				Cert.SaveToBuffer(ref Buf, ref BufLen);
				SBUtils.__Global.SetLength(ref Buf, BufLen);

				Hash = new TElHashFunction(FHash.HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
				try 
				{
					Hash.Update(Buf, 0, BufLen);
					HashValue = Hash.Finish();
				}
				finally
				{
					object __tempObject0 = Hash;
					SBUtils.__Global.FreeAndNil(ref __tempObject0);
					Hash = (TElHashFunction) __tempObject0;
				}

				// The result depends on the stored hash matching a fresh hash of the certificate's
				// encoding made with the stored algorithm.
				result = SBUtils.__Global.CompareContent(HashValue, FHash.FHashValue);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Buf);
				SBUtils.__Global.ReleaseArray(ref HashValue);
			}
			return result;
		}
		
		// Properties
		// Returns hash information about the selected identifier
		public TElCMSHash Hash => FHash;

		// Returns identifier issuer.
		public TElGeneralNames Issuer => FIssuer;

		// Returns serial number of the selected identifier.
		public byte[] SerialNumber => FSerialNumber;

		// Gets and sets type of the CMS identifier.
		public TSBCMSSignerIdentifierType SignerIdentifierType
		{
			get
			{
				return FSignerIdentifierType;
			}
			set
			{
				FSignerIdentifierType = value;
			}
		}
	}
}
