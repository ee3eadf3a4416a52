/*
 * Holds the two values of the CMC confirm-cert-acceptance control, an issuer general name and an
 * integer serial number, and converts them to and from an ASN.1 SEQUENCE. SaveToBuffer writes the
 * issuer name and then the serial number as the SEQUENCE's two children. LoadFromBuffer checks for
 * the same shape before filling the fields. The attribute owns the issuer name object, so Destroy
 * frees whatever it holds, including an object assigned through IssuerName. The nested MetaClass
 * lets code that holds only the base metaclass create this concrete type.
 */
namespace SBCMC
{
    public class TElConfirmCertAcceptanceAttribute : TElControlAttribute  {
		private SBX509Ext.TElGeneralName FIssuerName;
		private int FSerialNumber;
		protected override byte[]/* array */ GetOID() {
			byte[]/* array */ result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_CONFIRM_CERT_ACCEPTANCE;
			return result;
		}
		
		private SBX509Ext.TElGeneralName GetIssuerName() {
			SBX509Ext.TElGeneralName result;
			result = FIssuerName;
			return result;
		}
		
		private void SetIssuerName(SBX509Ext.TElGeneralName Value) {
			FIssuerName = Value;
		}
		
		private int GetSerialNumber() {
			int result;
			result = FSerialNumber;
			return result;
		}
		
		private void SetSerialNumber(int Value) {
			FSerialNumber = Value;
		}
		
		public TElConfirmCertAcceptanceAttribute() {
			FIssuerName = null;
			FSerialNumber = 0;
		}
		
		public override void  Destroy() {
			// FreeAndNil takes its argument by ref, and a ref argument must match the variable's
			// declared type exactly. The field therefore goes through an object-typed temporary
			// and is copied back afterwards.
			object TmpName = null;
			if (FIssuerName != null) {
				TmpName = FIssuerName;
				SBUtils.__Global.FreeAndNil(ref TmpName);
				FIssuerName = (SBX509Ext.TElGeneralName)TmpName;
			}
			
			base.Destroy();
		}
		
		public override bool SaveToBuffer(ref byte[]/* array */ Buffer, int StartIndex, ref int Size) {
			bool result;
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1SimpleTag Simple;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				Simple = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				// FIssuerName must be assigned or loaded before saving, because it is null after
				// the default constructor and is dereferenced here.
				FIssuerName.SaveToTag(Simple);
				Simple = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(Simple, FSerialNumber);
				// The outer tag is itself the SEQUENCE, so the buffer receives a single SEQUENCE
				// element. The bool and the updated Size come straight from Tag.SaveToBuffer.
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
			SBASN1Tree.TElASN1SimpleTag Simple;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				// Loading into a fresh container makes each top-level element of the buffer a
				// child of Tag. A valid value therefore yields exactly one constrained child.
				if ((Tag.Count != 1) || !(Tag.GetField(0).IsConstrained)) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				Seq = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
				// The second child must be an INTEGER, but the first is not type-checked here.
				// Accepting or rejecting it is left to TElGeneralName.LoadFromTag.
				if (!(Seq.CheckType(SBASN1Tree.__Global.SB_ASN1_SEQUENCE, true)) || !(Seq.Count == 2) || !(Seq.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false))) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				FIssuerName = new SBX509Ext.TElGeneralName();
				if (!(FIssuerName.LoadFromTag(Seq.GetField(0)))) {
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}
				
				Simple = (SBASN1Tree.TElASN1SimpleTag)(Seq.GetField(1));
				FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger(Simple);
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
		
		public SBX509Ext.TElGeneralName IssuerName {
			get {
				return GetIssuerName();
			}
			set {
				SetIssuerName(value);
			}
		}
		
		public int SerialNumber {
			get {
				return GetSerialNumber();
			}
			set {
				SetSerialNumber(value);
			}
		}

        public override TElControlAttribute.MetaClass GetMetaClass() { return TElConfirmCertAcceptanceAttribute.MetaClass.Instance; }
        public class MetaClass : TElControlAttribute.MetaClass {
            public static readonly MetaClass Instance = new TElConfirmCertAcceptanceAttribute.MetaClass();
            protected MetaClass () : base () {
      }
            public override System.Type ActualType() { return typeof(TElConfirmCertAcceptanceAttribute); }
            public override object @new() { return new TElConfirmCertAcceptanceAttribute(); }
        }
    }
}
