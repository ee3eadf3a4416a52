/*
 * Stores one integer for a CMC control attribute and converts it to and from ASN.1. Saving writes
 * the value as a bare INTEGER. Loading parses the buffer as a container that must hold exactly one
 * INTEGER element and reads it back. The nested metaclass singleton lets generic attribute code
 * learn the concrete type and create new instances.
 */
using System;

using SBASN1;
using SBASN1Tree;
using SBConstants;
using SBUtils;
using SBPKCS10;

namespace SBCMC
{

	public class TElAuthenticatedDataAttribute : TElControlAttribute
	{
		protected override byte[] GetOID()
		{
			byte[] result = (byte[])SBConstants.__Global.SB_CMC_OID_AUTH_DATA;
			return result;
		}
		
		private int FAuthPublish;
		
		private int GetAuthPublish() { int result; result = FAuthPublish; return result; }
		
		private void SetAuthPublish(int Value) { FAuthPublish = Value; }
		
		public TElAuthenticatedDataAttribute() 
			: base()
		{
			FAuthPublish = 0;
		}
		
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
			try {
				SBASN1Tree.__Global.ASN1WriteInteger(Tag, FAuthPublish);
				// Returns whatever Tag.SaveToBuffer reports; Buffer and Size are passed through by
				// ref, so the caller sees any change it makes to them.
				result = Tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				// The tag is freed in the finally block, so it is released whether encoding
				// succeeds or throws; FreeAndNil takes an object by ref, hence the round trip
				// through TMP0_.
				object TMP0_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP0_);
				Tag = (TElASN1SimpleTag)(TMP0_);
			}
			return result;
		}

        public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
            TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				// Any parse failure is reported as corruption, and so is any element count other
				// than one, for example two INTEGERs placed back to back.
				if ((!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				TElASN1SimpleTag AuthData = (TElASN1SimpleTag)(Tag.GetField(0));
				// Tag number 2 is the ASN.1 INTEGER; the false argument requires a primitive
				// element, not a constructed one.
				if (!AuthData.CheckType(2, false)) {
					throw new EElCertificateRequestError((string)("Control attribute values is corrupted"));
				}
				FAuthPublish = SBASN1Tree.__Global.ASN1ReadInteger(AuthData);
			} finally {
				object TMP0_ = (object)(Tag);
				SBUtils.__Global.FreeAndNil(ref TMP0_);
				Tag = (TElASN1ConstrainedTag)(TMP0_);
			}
		}

		public byte[] OID { get { return GetOID();} }

		public int AuthPublish { get { return GetAuthPublish(); } set { SetAuthPublish( value); } }
		
		public override TElControlAttribute.MetaClass GetMetaClass() { return MetaClass.Instance; }

        public class MetaClass : TElControlAttribute.MetaClass
		{
			protected MetaClass()
			{
			}

			public static readonly MetaClass Instance;

			public override System.Type ActualType() { return typeof(TElAuthenticatedDataAttribute); }

            public override object @new() { return new TElAuthenticatedDataAttribute(); }

            static MetaClass()
			{
                // Created once in the static constructor, so every GetMetaClass call returns the
                // same instance.
                Instance = new MetaClass();
			}
		}
	}
}
