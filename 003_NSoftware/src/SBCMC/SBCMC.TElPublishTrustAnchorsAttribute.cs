/*
 * Holds a sequence number, a hash algorithm and a list of anchor hashes for a CMC control
 * attribute. It encodes them as an ASN.1 SEQUENCE of an INTEGER, an AlgorithmIdentifier and a
 * SEQUENCE OF OCTET STRING. SaveToBuffer builds that tree from the fields, and LoadFromBuffer
 * checks its shape and fills the fields back in. The attribute holds its algorithm identifier,
 * which Destroy frees.
 */
using System;

using SBASN1;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBConstants;
using SBUtils;
using SBPKCS10;

namespace SBCMC
{

	public class TElPublishTrustAnchorsAttribute : TElControlAttribute
	{
		protected override byte[] GetOID()
		{
			byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_TRUSTED_ANCHORS;
			return result;
		}
		
		private int FSeqNumber;
		private TElAlgorithmIdentifier FHashAlgorithm;
		/// <summary>
		/// Each entry is the raw content of one OCTET STRING; the constructor starts it as an empty
		/// array.
		/// </summary>
		private byte[][] FAnchorHashes;
		
		private int GetSeqNumber() { int result; result = FSeqNumber; return result; }
		
		private void SetSeqNumber(int Value) { FSeqNumber = Value; }
		
		private TElAlgorithmIdentifier GetHashAlgorithm() { TElAlgorithmIdentifier result; result = FHashAlgorithm; return result; }
		
		private void SetHashAlgorithm(TElAlgorithmIdentifier Value) { FHashAlgorithm = Value; }
		
		private byte[][] GetAnchorHashes() { byte[][] result; result = FAnchorHashes; return result; }
		
		private void SetAnchorHashes(byte[][] Value) { FAnchorHashes = Value; }
		
		public TElPublishTrustAnchorsAttribute() 
			: base()
		{
			FSeqNumber = 0;
			FHashAlgorithm = null;
			SBUtils.__Global.SetLength(ref FAnchorHashes, 0);
		}

		public override void Destroy()
		{
			// Frees the identifier whether it was loaded or assigned through HashAlgorithm, so any
			// identifier assigned that way is freed along with the attribute.
			if (FHashAlgorithm != null) {
				object TMP0_ = (object)(FHashAlgorithm);
				SBUtils.__Global.FreeAndNil(ref TMP0_);
				FHashAlgorithm = (TElAlgorithmIdentifier)(TMP0_);
			}
			base.Destroy();
		}

		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				Tag.TagId = 48;
				TElASN1SimpleTag SeqNumber = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(SeqNumber, FSeqNumber);
				TElASN1ConstrainedTag AlgID = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				// HashAlgorithm must be assigned before saving, because it is dereferenced here
				// without a null check.
				FHashAlgorithm.SaveToTag(AlgID);
				// AlgID is reused for the SEQUENCE that holds the hashes.
				AlgID = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				AlgID.TagId = 48;
				int i, TMP0, TMP1;
				// A null or empty array gives TMP0 = -1, so an empty SEQUENCE is written. With two
				// hashes, TMP0 is 1, and the loop runs for i = 0 and 1.
				TMP0 = ((FAnchorHashes != null ? ((System.Array)(FAnchorHashes)).Length : 0) - 1);
				i = 0;
				if (i <= TMP0) {
					TMP1 = TMP0 + 1;
					do {
						SeqNumber = (TElASN1SimpleTag)(AlgID.GetField(AlgID.AddField(false)));
						SeqNumber.WriteHeader = false;
						SeqNumber.Content = SBASN1.__Global.WriteOctetString((byte[])(FAnchorHashes[i]));
						i++;
					} while (i != TMP1);
				}
				result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				object TMP2_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP2_);
				Tag = (TElASN1ConstrainedTag)(TMP2_);
			}
			return result;
		}

        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if ((!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
                TElASN1ConstrainedTag TmpTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
                // Exactly three children are required. Children 0 and 2 are type-checked here,
                // while child 1 is passed to CreateFromTag as it is.
                if (!TmpTag.CheckType(48, true) || TmpTag.Count != 3 || !TmpTag.GetField(0).CheckType(2, false) || !TmpTag.GetField(2).CheckType(48, true))
                {
                    throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
                }
                FSeqNumber = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)(TmpTag.GetField(0)));
				// A new identifier replaces the field on every load.
				FHashAlgorithm = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)(TmpTag.GetField(1)));
				TElASN1ConstrainedTag AnchorHashSeq = (TElASN1ConstrainedTag)(TmpTag.GetField(2));
				// The array is sized before the entries are checked. A non-OCTET STRING at index k
				// leaves it at full length, with entries from k onward not filled by this load.
				SBUtils.__Global.SetLength(ref FAnchorHashes, AnchorHashSeq.Count);
				int i, TMP0;
				TElASN1SimpleTag AnchorHash;
				TMP0 = ((AnchorHashSeq.Count) - 1);
				i = 0;
				if (i <= TMP0) {
					TMP0++;
					do {
						AnchorHash = (TElASN1SimpleTag)(AnchorHashSeq.GetField(i));
						if (!AnchorHash.CheckType(4, false)) {
							throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
						}
						FAnchorHashes[i] = AnchorHash.Content;
						i++;
					} while (i != TMP0);
				}
			} finally {
				object TMP1_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP1_);
				Tag = (TElASN1ConstrainedTag)(TMP1_);
			}
		}

		public byte[] OID { get { return GetOID();} }

		public int SeqNumber { get { return GetSeqNumber(); } set { SetSeqNumber( value); } }

		public TElAlgorithmIdentifier HashAlgorithm { get { return GetHashAlgorithm(); } set { SetHashAlgorithm( value); } }

		/// <summary>
		/// The getter returns the stored array itself, so changes to it alter what SaveToBuffer
		/// writes.
		/// </summary>
		public byte[][] AnchorHashes { get { return GetAnchorHashes(); } set { SetAnchorHashes( value); } }
		
		public override TElControlAttribute.MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass : TElControlAttribute.MetaClass
		{
			protected MetaClass()
			{
			}

			public static readonly MetaClass Instance;

			public override System.Type ActualType() { return typeof(TElPublishTrustAnchorsAttribute); }

            public override object @new() { return new TElPublishTrustAnchorsAttribute(); }

            static MetaClass()
			{
                Instance = new MetaClass();
			}
		}
	}
}
