/*
 * Stores a raw pop-link-witness byte string and encodes it as a single ASN.1 OCTET STRING.
 * SaveToBuffer reports the required size when the caller's space is too small, and LoadFromBuffer
 * extracts the string's value bytes back into the field.
 */
namespace SBCMC
{
    public class TElPopLinkWitnessAttribute : TElControlAttribute  {
		private byte[]/* array */ FPopLinkWitness;
		protected override byte[]/* array */ GetOID() {
			byte[]/* array */ result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_POP_LINK_WITNESS;
			return result;
		}
		
		private byte[]/* array */ GetPopLinkWitness() {
			byte[]/* array */ result;
			result = FPopLinkWitness;
			return result;
		}
		
		private void SetPopLinkWitness(byte[]/* array */ Value) {
			FPopLinkWitness = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElPopLinkWitnessAttribute() {
			FPopLinkWitness = SBUtils.__Global.EmptyArray();
		}
		
		public override void  Destroy() {
			SBUtils.__Global.ReleaseArray(ref FPopLinkWitness);
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[]/* array */ Buffer, int StartIndex, ref int Size) {
			bool result;
			byte[]/* array */ TmpBuf;
			TmpBuf = SBASN1.__Global.WriteOctetString(FPopLinkWitness);
			try {
				// If the encoding does not fit in Size, Size is set to the needed length and false
				// is returned without touching Buffer. For example, a 22-byte encoding with Size
				// 16 returns false and sets Size to 22, so the caller can allocate that much and
				// call again.
				if (((TmpBuf == null) ? 0 : TmpBuf.Length) > Size) {
					Size = (TmpBuf == null) ? 0 : TmpBuf.Length;
					result = false;
				} else {
					Size = (TmpBuf == null) ? 0 : TmpBuf.Length;
					result = true;
					// The copy lands at StartIndex of Buffer.
					SBUtils.__Global.SBMove(TmpBuf, 0, Buffer, StartIndex, Size);
				}
			} finally {
				// TmpBuf is released on both paths, after its bytes have been measured or copied.
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
			}
			
			return result;
		}
		
		public override void LoadFromBuffer(byte[]/* array */ Buffer, int StartIndex, int Size) {
			int LenStart = 0;
			byte[]/* array */ Work;
			// Only the Size bytes starting at StartIndex are parsed, and LenStart is filled in by
			// ASN1ReadSimpleValue.
			Work = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref LenStart);
			// An empty value or a LenStart other than 4 is rejected. As a result, a zero-length
			// witness cannot be loaded, even though the constructor starts the field as an empty
			// array.
			if ((((Work == null) ? 0 : Work.Length) == 0) || (LenStart != 4)) {
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}
			
			FPopLinkWitness = Work;
		}
		
		public byte[]/* array */ OID {
			get {
				return GetOID();
			}
		}
		
		public byte[]/* array */ PopLinkWitness {
			get {
				return GetPopLinkWitness();
			}
			set {
				SetPopLinkWitness(value);
			}
		}

        public override TElControlAttribute.MetaClass GetMetaClass() { return TElPopLinkWitnessAttribute.MetaClass.Instance; }
        public class MetaClass : TElControlAttribute.MetaClass {
            public static readonly MetaClass Instance = new TElPopLinkWitnessAttribute.MetaClass();
            protected MetaClass () : base () {
      }
            public override System.Type ActualType() { return typeof(TElPopLinkWitnessAttribute); }
            public override object @new() { return new TElPopLinkWitnessAttribute(); }
        }
    }
}
