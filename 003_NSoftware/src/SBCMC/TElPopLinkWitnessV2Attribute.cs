/*
 * Holds the pop-link-witness-v2 control: a key-generation algorithm identifier, a MAC algorithm
 * identifier and a witness byte string. These are encoded as an ASN.1 SEQUENCE of two
 * algorithm-identifier SEQUENCEs followed by an OCTET STRING. SaveToBuffer builds that tree from
 * the fields, and LoadFromBuffer validates the same three-child shape before replacing them. The
 * attribute owns both identifiers and frees them in Destroy, including objects assigned through
 * the properties. MetaClass supplies a factory for this concrete type.
 */
namespace SBCMC
{
    public class TElPopLinkWitnessV2Attribute : TElControlAttribute  {
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FKeyGenAlgID;
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FMacAlgID;
		private byte[]/* array */ FWitness;
		protected override byte[]/* array */ GetOID() {
			byte[]/* array */ result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS_V2;
			return result;
		}
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetKeyGenAlgID() {
			SBAlgorithmIdentifier.TElAlgorithmIdentifier result;
			result = FKeyGenAlgID;
			return result;
		}
		
		private void SetKeyGenAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value) {
			FKeyGenAlgID = Value;
		}
		
		private SBAlgorithmIdentifier.TElAlgorithmIdentifier GetMacAlgID() {
			SBAlgorithmIdentifier.TElAlgorithmIdentifier result;
			result = FMacAlgID;
			return result;
		}
		
		private void SetMacAlgID(SBAlgorithmIdentifier.TElAlgorithmIdentifier Value) {
			FMacAlgID = Value;
		}
		
		private byte[]/* array */ GetWitness() {
			byte[]/* array */ result;
			result = FWitness;
			return result;
		}
		
		private void SetWitness(byte[]/* array */ Value) {
			FWitness = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElPopLinkWitnessV2Attribute() {
			// Both identifiers start null, so they must be assigned or loaded before SaveToBuffer,
			// which dereferences them.
			FKeyGenAlgID = null;
			FMacAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}
		
		public override void  Destroy() {
			// One object-typed temporary serves both fields, because FreeAndNil needs an exactly
			// typed ref variable. Each field is copied back after its release.
			object TmpAlgID = null;
			if (FKeyGenAlgID != null) {
				TmpAlgID = FKeyGenAlgID;
				SBUtils.__Global.FreeAndNil(ref TmpAlgID);
				FKeyGenAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TmpAlgID;
			}
			
			if (FMacAlgID != null) {
				TmpAlgID = FMacAlgID;
				SBUtils.__Global.FreeAndNil(ref TmpAlgID);
				FMacAlgID = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)TmpAlgID;
			}
			
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[]/* array */ Buffer, int StartIndex, ref int Size) {
			bool result;
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1ConstrainedTag Seq;
			SBASN1Tree.TElASN1SimpleTag Simple;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				// AddField(true) adds a constrained child, which the identifier's SaveToTag then
				// fills. The key-generation identifier comes first and the MAC identifier second.
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FKeyGenAlgID.SaveToTag(Seq);
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
				FMacAlgID.SaveToTag(Seq);
				Simple = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				// With the header switched off, this child contributes its Content, and that
				// Content is already the output of WriteOctetString. The witness is therefore not
				// wrapped a second time.
				Simple.WriteHeader = false;
				Simple.Content = SBASN1.__Global.WriteOctetString(FWitness);
				result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				object TmpTag = Tag;
				SBUtils.__Global.FreeAndNil(ref TmpTag);
			}
			return result;
		}
		
		public override void LoadFromBuffer(byte[]/* array */ Buffer, int StartIndex, int Size) {
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1ConstrainedTag Seq;
			SBASN1Tree.TElASN1ConstrainedTag AlgSeq;
			SBASN1Tree.TElASN1SimpleTag Simple;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				// The buffer's single top-level element becomes child 0 of the fresh container.
				// More than one element, or a primitive one, is rejected.
				if ((Tag.Count != 1) || !(Tag.GetField(0).IsConstrained)) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
				// Order matters: exactly three children are required. Children 0 and 1 must be
				// constrained SEQUENCEs (key-generation, then MAC identifier), and child 2 must be
				// a primitive OCTET STRING.
				if ((Seq.Count != 3) || !(Seq.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || !(Seq.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || !(Seq.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false))) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				AlgSeq = (SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(0));
				// The objects returned by CreateFromTag are stored directly in the fields, and
				// Destroy later frees them.
				FKeyGenAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(AlgSeq);
				AlgSeq = (SBASN1Tree.TElASN1ConstrainedTag)(Seq.GetField(1));
				FMacAlgID = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(AlgSeq);
				Simple = (SBASN1Tree.TElASN1SimpleTag)(Seq.GetField(2));
				// The witness is taken from the OCTET STRING child's Content and stored directly,
				// without going through SetWitness.
				FWitness = Simple.Content;
			} finally {
				object TmpTag = Tag;
				SBUtils.__Global.FreeAndNil(ref TmpTag);
			}
			
		}
		
		public byte[]/* array */ OID {
			get {
				return GetOID();
			}
		}
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyGenAlgID {
			get {
				return GetKeyGenAlgID();
			}
			set {
				SetKeyGenAlgID(value);
			}
		}
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier MacAlgID {
			get {
				return GetMacAlgID();
			}
			set {
				SetMacAlgID(value);
			}
		}
		
		public byte[]/* array */ Witness {
			get {
				return GetWitness();
			}
			set {
				SetWitness(value);
			}
		}

        public override TElControlAttribute.MetaClass GetMetaClass() { return TElPopLinkWitnessV2Attribute.MetaClass.Instance; }
        public class MetaClass : TElControlAttribute.MetaClass {
            public static readonly MetaClass Instance = new TElPopLinkWitnessV2Attribute.MetaClass();
            protected MetaClass () : base () {
      }
            public override System.Type ActualType() { return typeof(TElPopLinkWitnessV2Attribute); }
            public override object @new() { return new TElPopLinkWitnessV2Attribute(); }
        }
    }
}
