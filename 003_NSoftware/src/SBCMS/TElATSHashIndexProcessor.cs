/*
 * Parses an encoded hash-index attribute value into three lists of hash values, for certificates,
 * revocation data and attributes. It then answers whether a given certificate, CRL or OCSP
 * response is among those hashes. Load fills the lists and sets FHashAlgorithm, either from an
 * algorithm identifier in the value or from a fixed default constant. The three Present methods
 * hash their input with that algorithm and compare the digest byte for byte against the
 * certificate list or the revocation-data list. Each list owns TElCMSHash items that Clear frees,
 * and Load should run before any Present method, since until then the lists are empty and the
 * algorithm is SB_ALGORITHM_UNKNOWN.
 */
using System;

namespace SBCMS
{
	public class TElATSHashIndexProcessor : SBBaseClasses.TSBDisposableBase
	{
		#region Attributes

		/// <summary>
		/// Every Present method digests its input with this algorithm, so it has to match the
		/// algorithm the stored hashes were made with.
		/// </summary>
		protected internal int FHashAlgorithm;
		
		/// <summary>
		/// These three lists hold TElCMSHash items owned by this object, and LoadHashes fills only
		/// the FHashValue of each item.
		/// </summary>
		protected internal SBLists.ArrayList FCertHashes;
		protected internal SBLists.ArrayList FRevInfoHashes;
		protected internal SBLists.ArrayList FAttrHashes;

		#endregion

		#region Lifecycle

		public TElATSHashIndexProcessor() : base()
		{
			// Stays unknown until Load either reads an algorithm identifier or applies the
			// default.
			FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
			FCertHashes = new SBLists.ArrayList();
			FRevInfoHashes = new SBLists.ArrayList();
			FAttrHashes = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clear runs first so the TElCMSHash items are freed while the lists still exist, and only
		/// then are the lists themselves freed.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object tmpobj_FCertHashes = FCertHashes;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FCertHashes);
			FCertHashes = (SBLists.ArrayList)tmpobj_FCertHashes;
			object tmpobj_FRevInfoHashes = FRevInfoHashes;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FRevInfoHashes);
			FRevInfoHashes = (SBLists.ArrayList)tmpobj_FRevInfoHashes;
			object tmpobj_FAttrHashes = FAttrHashes;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FAttrHashes);
			FAttrHashes = (SBLists.ArrayList)tmpobj_FAttrHashes;
			base.Destroy();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Returns the stored array itself rather than a copy; Index must lie in
		/// 0..CertHashesCount-1.
		/// </summary>
		protected internal byte[] GetCertHash(int Index)
		{
			byte[] result;
			result = (FCertHashes[Index] as TElCMSHash).FHashValue;
			return result;
		}

		protected internal int GetCertHashesCount()
		{
			int result;
			result = FCertHashes.Count;
			return result;
		}

		protected internal byte[] GetRevInfoHash(int Index)
		{
			byte[] result;
			result = (FRevInfoHashes[Index] as TElCMSHash).FHashValue;
			return result;
		}

		protected internal int GetRevInfoHashesCount()
		{
			int result;
			result = FRevInfoHashes.Count;
			return result;
		}

		protected internal byte[] GetAttributeHash(int Index)
		{
			byte[] result;
			result = (FAttrHashes[Index] as TElCMSHash).FHashValue;
			return result;
		}

		protected internal int GetAttributeHashesCount()
		{
			int result;
			result = FAttrHashes.Count;
			return result;
		}


		/// <summary>
		/// Frees every hash item in each list before emptying that list, so no list keeps freed
		/// objects; FHashAlgorithm is left unchanged.
		/// </summary>
		public void Clear()
		{
			int i;
			// stop is the last index, and the check skips the loop on an empty list; after stop++
			// the do-while runs i from 0 to Count-1, the same loop shape used throughout the
			// class.
			int stop = FCertHashes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					((SBCMS.TElCMSHash)(FCertHashes[i])).Free();
					i++;
				} while (i != stop);
			}

			FCertHashes.Clear();

			stop = FRevInfoHashes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					((SBCMS.TElCMSHash)(FRevInfoHashes[i])).Free();
					i++;
				} while (i != stop);
			}

			FRevInfoHashes.Clear();

			stop = FAttrHashes.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					((SBCMS.TElCMSHash)(FAttrHashes[i])).Free();
					i++;
				} while (i != stop);
			}

			FAttrHashes.Clear();
		}

		/// <summary>
		/// Appends one new TElCMSHash for each OCTET STRING child of Seq. Children of any other
		/// type are skipped without error, and List is not emptied first.
		/// </summary>
		private static void LoadHashes(SBASN1Tree.TElASN1ConstrainedTag  Seq, SBLists.ArrayList  List)
		{
			int i;
			SBCMS.TElCMSHash Item;
			int stop = Seq.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (Seq.GetField(i).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING), false))
					{
						Item = new SBCMS.TElCMSHash();
						// The content is cloned so the hash stays valid after Load frees the
						// parsed tree in its finally block.
						Item.FHashValue = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(i)).Content);
						List.Add(Item);
					}
					i++;
				} while (i != stop);
			}
		}

		/// <summary>
		/// Accepts exactly one top-level SEQUENCE holding either four SEQUENCEs (an algorithm
		/// identifier, then the three hash lists) or three SEQUENCEs (the hash lists alone). Any
		/// other shape, or an algorithm identifier that fails to parse, raises EElCMSError 9241.
		/// </summary>
		public void Load(byte [] Buffer, int StartIndex, int Count)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag, Seq;
			int First;
			byte [] OID, Parameters;
			OID = null;
			Parameters = null;
			Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (Tag.LoadFromBuffer(Buffer, StartIndex, Count) && (Tag.Count == 1) && (Tag.GetField(0).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)))
				{
					Seq = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
					if ((Seq.Count == 4) && (Seq.GetField(0).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)) && (Seq.GetField(1).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)) && (Seq.GetField(2).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)) && (Seq.GetField(3).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)))
					{
						// With four fields the lists start at index 1, so certificate, revocation
						// and attribute hashes come from fields 1, 2 and 3.
						First = 1;
						if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Seq.GetField(0), ref OID, ref Parameters, false) != 0)
						{
							throw new SBCMS.EElCMSError(9241, "Invalid ATSHashIndex attribute");
						}
						FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(OID);
					}
					else if ((Seq.Count == 3) && (Seq.GetField(0).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)) && (Seq.GetField(1).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)) && (Seq.GetField(2).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true)))
					{
						// Without an algorithm identifier the lists are fields 0, 1 and 2, and a
						// fixed default algorithm constant is assumed.
						First = 0;
						FHashAlgorithm = 28932;
					}
					else
					{
						throw new SBCMS.EElCMSError(9241, "Invalid ATSHashIndex attribute");
					}

					// Hashes are appended, so entries from an earlier Load remain unless Clear was
					// called first.
					LoadHashes(((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(First + 0))), FCertHashes);
					LoadHashes(((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(First + 1))), FRevInfoHashes);
					LoadHashes(((SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(First + 2))), FAttrHashes);
				}
				else
				{
					throw new SBCMS.EElCMSError(9241, "Invalid ATSHashIndex attribute");
				}
			}
			finally
			{
				// The parsed tree is freed whether parsing succeeded or threw.
				object tmpobj_ = Tag;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)tmpobj_;
			}
		}

		/// <summary>
		/// Serializes the certificate, digests the encoding with FHashAlgorithm and returns true at
		/// the first certificate hash that matches byte for byte. With no certificate hashes
		/// loaded, the result is false.
		/// </summary>
		public bool CertPresent(SBX509.TElX509Certificate  Cert)
		{
			bool result;
			SBHashFunction.TElHashFunction Engine;
			int ALength;
			byte[] Buffer;
			byte[] CertHash;
			int i;
			result = false;
			Buffer = null;
			ALength = 0;
			// The first call, with a null buffer, is used to get the needed length in ALength; the
			// buffer is then sized and the second call writes the encoding into it.
			Cert.SaveToBuffer(ref Buffer, ref ALength);
			SBUtils.__Global.SetLength(ref Buffer, ALength);
			Cert.SaveToBuffer(ref Buffer, ref ALength);
			Engine = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);

			try
			{
				Engine.Update(Buffer, 0, ALength);
				CertHash = Engine.Finish();
			}
			finally
			{
				object tmpobj_ = Engine;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Engine = (SBHashFunction.TElHashFunction)tmpobj_;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			int stop = CertHashesCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					// this[i] is the CertHashes indexer, which reads the certificate list through
					// GetCertHash.
					if (SBUtils.__Global.CompareMem(this[i], CertHash))
					{
						result = true;
						break;
					}
					i++;
				} while (i != stop);
			}
			SBUtils.__Global.ReleaseArray(ref CertHash);

			return result;
		}

		/// <summary>
		/// Follows the same steps as CertPresent but for a CRL, and compares against the
		/// revocation-data list, which it shares with OCSPResponsePresent.
		/// </summary>
		public bool CRLPresent(SBCRL.TElAbstractCRL  Crl)
		{
			bool result;
			SBHashFunction.TElHashFunction Engine;
			int ALength;
			byte[] Buffer;
			byte[] CrlHash;
			int i;
			result = false;
			Buffer = null;
			ALength = 0;
			Crl.SaveToBuffer(ref Buffer, ref ALength);
			SBUtils.__Global.SetLength(ref Buffer, ALength);
			Crl.SaveToBuffer(ref Buffer, ref ALength);
			Engine = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Engine.Update(Buffer, 0, ALength);
				CrlHash = Engine.Finish();
			}
			finally
			{
				object tmpobj_ = Engine;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Engine = (SBHashFunction.TElHashFunction)tmpobj_;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			int stop = RevInfoHashesCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBUtils.__Global.CompareMem(get_RevInfoHashes(i), CrlHash))
					{
						result = true;
						break;
					}
					i++;
				} while (i != stop);
			}
			SBUtils.__Global.ReleaseArray(ref CrlHash);

			return result;
		}

		/// <summary>
		/// Does not hash the response encoding by itself. It wraps the encoding in a constructed
		/// tag with id 161, holding the OCSP response OID followed by the response bytes, hashes
		/// that whole wrapper and compares the digest with the revocation-data hashes.
		/// </summary>
		public bool OCSPResponsePresent(SBOCSPClient.TElOCSPResponse  OcspResponse)
		{
			bool result;
			SBASN1Tree.TElASN1ConstrainedTag ResponseTag;
			SBASN1Tree.TElASN1SimpleTag OIDTag, SR;
			SBHashFunction.TElHashFunction Engine;
			int ALength;
			byte[] Buffer;
			byte[] RespHash;
			int i;
			result = false;
			Buffer = null;
			ResponseTag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				ResponseTag.TagId = 161;
				OIDTag = (SBASN1Tree.TElASN1SimpleTag)(ResponseTag.GetField(ResponseTag.AddField(false)));
				OIDTag.TagId = (int)(SBASN1Tree.__Global.SB_ASN1_OBJECT);
				OIDTag.Content = (byte[])(SBOCSPCommon.__Global.SB_OID_OCSP_RESPONSE);
				SR = (SBASN1Tree.TElASN1SimpleTag)(ResponseTag.GetField(ResponseTag.AddField(false)));
				// With WriteHeader off, the response bytes, already a complete encoding, are
				// written into the wrapper as they are, with no extra tag and length.
				SR.WriteHeader = false;
				ALength = 0;
				OcspResponse.Save(ref Buffer, 0, ref ALength);
				SBUtils.__Global.SetLength(ref Buffer, ALength);
				OcspResponse.Save(ref Buffer, 0, ref ALength);
				// Sets the buffer to the length reported by the second Save call.
				SBUtils.__Global.SetLength(ref Buffer, ALength);
				SR.Content = Buffer;
				SBUtils.__Global.ReleaseArray(ref Buffer);
				ALength = 0;
				ResponseTag.SaveToBuffer(ref Buffer, ref ALength);
				SBUtils.__Global.SetLength(ref Buffer, ALength);
				ResponseTag.SaveToBuffer(ref Buffer, ref ALength);
				SBUtils.__Global.SetLength(ref Buffer, ALength);
			}
			finally
			{
				object tmpobj_ = ResponseTag;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				ResponseTag = (SBASN1Tree.TElASN1ConstrainedTag)tmpobj_;
			}
			// Buffer now holds the wrapper encoding produced in the try block above, and ALength
			// is its length.
			Engine = new SBHashFunction.TElHashFunction(FHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Engine.Update(Buffer, 0, ALength);
				RespHash = Engine.Finish();
			}
			finally
			{
				object tmpobj_ = Engine;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Engine = (SBHashFunction.TElHashFunction)tmpobj_;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			int stop = RevInfoHashesCount - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					if (SBUtils.__Global.CompareMem(get_RevInfoHashes(i), RespHash))
					{
						result = true;
						break;
					}
					i++;
				} while (i != stop);
			}
			SBUtils.__Global.ReleaseArray(ref RespHash);

			return result;
		}

		#endregion

		#region Properties

		/// <summary>
		/// IndexerName gives this indexer the name CertHashes as seen from other .NET languages; C#
		/// callers use this[i].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertHashes")]
		public byte[] this[int Index]
		{ 
			get  
			{ 
				return GetCertHash(Index); 
			} 
		}

		public int CertHashesCount
		{ 
			get  
			{ 
				return GetCertHashesCount(); 
			} 
		}

		/// <summary>
		/// C# allows only one indexer name per class and CertHashes already uses it, so revocation
		/// hashes are read through this accessor method.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_RevInfoHashes(int Index)
		{
			return GetRevInfoHash(Index);
		}

		public int RevInfoHashesCount
		{ 
			get  
			{ 
				return GetRevInfoHashesCount(); 
			} 
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_AttributeHashes(int Index)
		{
			return GetAttributeHash(Index);
		}

		public int AttributeHashesCount
        { 
			get  
			{ 
				return GetAttributeHashesCount(); 
			} 
		}

		/// <summary>
		/// Reports the algorithm used by the Present checks; it is SB_ALGORITHM_UNKNOWN before a
		/// successful Load.
		/// </summary>
		public int HashAlgorithm
		{ 
			get  
			{ 
				return FHashAlgorithm; 
			} 
		}

		#endregion
	}
}
