/*
 * Defines four CMC control attributes, each mapping its values to one DER SEQUENCE (tag 48) and
 * back. Each SaveToBuffer builds a temporary TElASN1ConstrainedTag tree, fills it in a fixed field
 * order and serialises it into the caller's buffer. Each LoadFromBuffer parses the buffer into
 * such a tree, checks the element count and the ASN.1 types, then reads the fields back in the
 * same order. Both paths free the temporary tree in a finally block, so it is released even when
 * an EElCertificateRequestError is thrown. A nested MetaClass singleton lets code holding only a
 * TElControlAttribute.MetaClass get each attribute's type and create a fresh instance.
 */
using System;
using SBUtils;
using SBCMC;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBPKCS10;
using SBAlgorithmIdentifier;
using SBX509;
using SBX509Ext;

namespace SBCMC
{
	/// <summary>
	/// Holds five values encoded in this order: a tagged request, a CMS content info, two algorithm
	/// identifiers, and a witness octet string.
	/// </summary>
	public class TElEncryptedPopAttribute : TElControlAttribute
	{
		/// <summary>
		/// The setter stores the object reference and Destroy passes it to FreeAndNil, so an object
		/// assigned here belongs to this attribute afterwards.
		/// </summary>
		private TElTaggedRequest FRequest;
		private TElContentInfo FCMS;
		private TElAlgorithmIdentifier FPOPAlgID;
		private TElAlgorithmIdentifier FWitnessAlgID;
		/// <summary>
		/// The constructor starts this as an empty array, so a save without setting it writes an
		/// empty octet string.
		/// </summary>
		private byte[] FWitness;
		
		protected override byte[] GetOID()
		{
			byte[] result;
			// The getter returns the shared constant from SBConstants, so OID has the same value
			// for every instance of this class.
			result = (byte[])SBConstants.__Global.SB_CMC_OID_ENCRYPTED_POP;
			return result;
		}

		private TElTaggedRequest GetRequest()
		{
			TElTaggedRequest result;
			result = FRequest;
			return result;
		}

		private void SetRequest(TElTaggedRequest Value)
		{
			FRequest = Value;
		}

		private TElContentInfo GetCMS()
		{
			TElContentInfo result;
			result = FCMS;
			return result;
		}

		private void SetCMS(TElContentInfo Value)
		{
			FCMS = Value;
		}

		private TElAlgorithmIdentifier GetPOPAlgID()
		{
			TElAlgorithmIdentifier result;
			result = FPOPAlgID;
			return result;
		}

		private void SetPOPAlgID(TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}

		private TElAlgorithmIdentifier GetWitnessAlgID()
		{
			TElAlgorithmIdentifier result;
			result = FWitnessAlgID;
			return result;
		}

		private void SetWitnessAlgID(TElAlgorithmIdentifier Value)
		{
			FWitnessAlgID = Value;
		}

		private byte[] GetWitness()
		{
			byte[] result;
			result = FWitness;
			return result;
		}

		/// <summary>
		/// Stores a copy of the value, so later changes to the caller's array do not reach the
		/// stored witness; the getter, however, returns the stored array itself.
		/// </summary>
		private void SetWitness(byte[] Value)
		{
			FWitness = SBUtils.__Global.CloneArray(Value);
		}
		public TElEncryptedPopAttribute() : base()
		{
			FRequest = null;
			FCMS = null;
			FPOPAlgID = null;
			FWitnessAlgID = null;
			FWitness = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Frees the four owned objects, checking each for null first because a freshly constructed
		/// attribute has all four set to null.
		/// </summary>
		public override void Destroy()
		{
			object o;
			if (FRequest != null) {
				o = FRequest;
				SBUtils.__Global.FreeAndNil(ref o);
				FRequest = (TElTaggedRequest)o;
			}
			if (FCMS != null) {
				o = FCMS;
				SBUtils.__Global.FreeAndNil(ref o);
				FCMS = (TElContentInfo)o;
			}
			if (FPOPAlgID != null) {
				o = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FPOPAlgID = (TElAlgorithmIdentifier)o;
			}
			if (FWitnessAlgID != null) {
				o = FWitnessAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FWitnessAlgID = (TElAlgorithmIdentifier)o;
			}
			base.Destroy();
		}
		

		/// <summary>
		/// All four object fields must be set before saving, because each one is dereferenced
		/// without a null check; only the witness has a non-null default.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag ct = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag st = default(TElASN1SimpleTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				// Tag 48 is the universal ASN.1 SEQUENCE tag; each later AddField call appends one
				// child, so the call order fixes the field order that LoadFromBuffer reads back.
				tag.TagId = 48;
				ct = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FRequest.SaveToTag(ct);
				ct = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FCMS.SaveToTag(ct);
				ct = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FPOPAlgID.SaveToTag(ct);
				ct = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FWitnessAlgID.SaveToTag(ct);
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				// The content comes from WriteOctetString, and header writing is turned off for
				// this tag so that it adds no header of its own.
				st.WriteHeader = false;
				st.Content = SBASN1.__Global.WriteOctetString(FWitness);
				// The return value and the updated Size come straight from the tree's own
				// SaveToBuffer.
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
			return result;
		}

		/// <summary>
		/// Replaces the current field values with those parsed from Buffer; any malformed structure
		/// raises EElCertificateRequestError.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				// The buffer must hold exactly one top-level element, and it must be constructed;
				// that element is the SEQUENCE whose children are read below.
				if (tag.Count != 1 || !tag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag ct = (TElASN1ConstrainedTag)tag.GetField(0);
				// Needs exactly five children: fields 2 and 3 must be SEQUENCEs and field 4 an
				// OCTET STRING (tag 4). Fields 0 and 1 are not type-checked here; the casts below
				// throw InvalidCastException if either is not a TElASN1ConstrainedTag.
				if (ct.Count != 5 || !ct.GetField(2).CheckType(48, true) ||
					!ct.GetField(3).CheckType(48, true) ||
					!ct.GetField(4).CheckType(4, false)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag es = (TElASN1ConstrainedTag)ct.GetField(0);
				FRequest = new TElTaggedRequest();
				FRequest.LoadFromTag(es);
				es = (TElASN1ConstrainedTag)ct.GetField(1);
				FCMS = new TElContentInfo();
				FCMS.LoadFromTag(es);
				es = (TElASN1ConstrainedTag)ct.GetField(2);
				FPOPAlgID = TElAlgorithmIdentifier.CreateFromTag(es);
				es = (TElASN1ConstrainedTag)ct.GetField(3);
				FWitnessAlgID = TElAlgorithmIdentifier.CreateFromTag(es);
				TElASN1SimpleTag st = (TElASN1SimpleTag)ct.GetField(4);
				// The witness is taken from the simple tag's Content directly, without calling
				// CloneArray as the Witness setter does.
				FWitness = st.Content;
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
		}
		

		public byte[] OID
		{
			get { return GetOID(); }
		}

		public TElTaggedRequest Request
		{
			get { return GetRequest(); }
			set { SetRequest(value); }
		}

		public TElContentInfo CMS
		{
			get { return GetCMS(); }
			set { SetCMS(value); }
		}

		public TElAlgorithmIdentifier POPAlgID
		{
			get { return GetPOPAlgID(); }
			set { SetPOPAlgID(value); }
		}

		public TElAlgorithmIdentifier WitnessAlgID
		{
			get { return GetWitnessAlgID(); }
			set { SetWitnessAlgID(value); }
		}

		public byte[] Witness
		{
			get { return GetWitness(); }
			set { SetWitness(value); }
		}
		

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElEncryptedPopAttribute.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton descriptor: the constructor is protected, so Instance, created once by the
		/// static constructor, is the only object of this class.
		/// </summary>
		public class MetaClass : TElControlAttribute.MetaClass
		{
			public readonly static MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElEncryptedPopAttribute);
			}

			public override object @new()
			{
				return new TElEncryptedPopAttribute();
			}
		}

	}

	/// <summary>
	/// Holds a body part id, a POP algorithm identifier and the POP bytes, encoded in that order as
	/// INTEGER, SEQUENCE and OCTET STRING.
	/// </summary>
	public class TElDecryptedPopAttribute : TElControlAttribute
	{
		private int FBodyPartId;
		private TElAlgorithmIdentifier FPOPAlgID;
		private byte[] FPOP;
		
		protected override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_DECRYPTED_POP;
			return result;
		}

		private int GetBodyPartId()
		{
			int result;
			result = FBodyPartId;
			return result;
		}

		private void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}

		private TElAlgorithmIdentifier GetPOPAlgID()
		{
			TElAlgorithmIdentifier result;
			result = FPOPAlgID;
			return result;
		}

		private void SetPOPAlgID(TElAlgorithmIdentifier Value)
		{
			FPOPAlgID = Value;
		}

		private byte[] GetPOP()
		{
			byte[] result;
			result = FPOP;
			return result;
		}

		/// <summary>
		/// Copies the array, so changes the caller makes afterwards do not affect the stored POP.
		/// </summary>
		private void SetPOP(byte[] Value)
		{
			FPOP = SBUtils.__Global.CloneArray(Value);
		}
		public TElDecryptedPopAttribute() : base()
		{
			FBodyPartId = 0;
			FPOPAlgID = null;
			FPOP = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Only the algorithm identifier is freed; the id is an int and the POP is a plain array.
		/// </summary>
		public override void Destroy()
		{
			object o;
			if (FPOPAlgID != null) {
				o = FPOPAlgID;
				SBUtils.__Global.FreeAndNil(ref o);
				FPOPAlgID = (TElAlgorithmIdentifier)o;
			}
			base.Destroy();
		}
		

		/// <summary>
		/// POPAlgID must be set before saving because it is dereferenced without a null check;
		/// BodyPartId defaults to 0 and POP defaults to an empty array.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag ct = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag st = default(TElASN1SimpleTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				tag.TagId = 48;
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				SBASN1Tree.__Global.ASN1WriteInteger(st, FBodyPartId);
				ct = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				FPOPAlgID.SaveToTag(ct);
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				// As in the encrypted attribute, header writing is turned off so the output of
				// WriteOctetString is stored with no extra header from this tag.
				st.WriteHeader = false;
				st.Content = SBASN1.__Global.WriteOctetString(FPOP);
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				if (tag.Count != 1 || !tag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag ct = (TElASN1ConstrainedTag)tag.GetField(0);
				// Needs three children: an INTEGER (tag 2) first and an OCTET STRING last. The
				// middle child is not type-checked; the cast below throws InvalidCastException if
				// it is not a TElASN1ConstrainedTag.
				if (ct.Count != 3 || !ct.GetField(0).CheckType(2, false) ||
					!ct.GetField(2).CheckType(4, false)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag es;
				TElASN1SimpleTag st = (TElASN1SimpleTag)ct.GetField(0);
				// The INTEGER is read into an int field, so the body part id is limited to values
				// that fit in an int.
				FBodyPartId = SBASN1Tree.__Global.ASN1ReadInteger(st);
				es = (TElASN1ConstrainedTag)ct.GetField(1);
				FPOPAlgID = TElAlgorithmIdentifier.CreateFromTag(es);
				st = (TElASN1SimpleTag)ct.GetField(2);
				FPOP = st.Content;
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
		}
		

		public byte[] OID
		{
			get { return GetOID(); }
		}

		public int BodyPartId
		{
			get { return GetBodyPartId(); }
			set { SetBodyPartId(value); }
		}

		public TElAlgorithmIdentifier POPAlgID
		{
			get { return GetPOPAlgID(); }
			set { SetPOPAlgID(value); }
		}

		public byte[] POP
		{
			get { return GetPOP(); }
			set { SetPOP(value); }
		}
		

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElDecryptedPopAttribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{
			public readonly static MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElDecryptedPopAttribute);
			}

			public override object @new()
			{
				return new TElDecryptedPopAttribute();
			}
		}

	}

	/// <summary>
	/// Holds one body part id plus a list of further ids, encoded as an INTEGER followed by a
	/// SEQUENCE of INTEGERs.
	/// </summary>
	public class TElLraPopWitnessAttribute : TElControlAttribute
	{
		private int FBodyPartId;
		/// <summary>
		/// The setter stores a copy; the getter hands back the stored array itself.
		/// </summary>
		private int[] FBodyIds;
		
		protected override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_LRA_POP_WITNESS;
			return result;
		}

		private int GetBodyPartId()
		{
			int result;
			result = FBodyPartId;
			return result;
		}

		private void SetBodyPartId(int Value)
		{
			FBodyPartId = Value;
		}

		private int[] GetBodyIds()
		{
			int[] result;
			result = FBodyIds;
			return result;
		}

		private void SetBodyIds(int[] Value)
		{
			FBodyIds = SBUtils.__Global.CloneArray(Value);
		}
		public TElLraPopWitnessAttribute() : base()
		{
			FBodyPartId = 0;
			// Starts the list at length 0, so a save before any ids are set writes an empty inner
			// SEQUENCE.
			SBUtils.__Global.SetLength(ref FBodyIds, 0);
		}

		/// <summary>
		/// Releases the id array before the base teardown; there are no owned objects to free.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FBodyIds);
			base.Destroy();
		}
		

		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag et = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag st = default(TElASN1SimpleTag);
			int I;
			int stop;
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				tag.TagId = 48;
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				SBASN1Tree.__Global.ASN1WriteInteger(st, FBodyPartId);
				// Marks the second child as a SEQUENCE (48) that will hold one INTEGER per id.
				et = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				et.TagId = 48;
				// A null array is treated as empty: stop becomes -1, the guard below fails and no
				// INTEGER is written.
				stop = ((FBodyIds != null) ? ((System.Array)FBodyIds).Length : 0) - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						st = (TElASN1SimpleTag)et.GetField(et.AddField(false));
						SBASN1Tree.__Global.ASN1WriteInteger(st, FBodyIds[I]);
						I++;
					} while (I != stop);
				}
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				if (tag.Count != 1 || !tag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag ct = (TElASN1ConstrainedTag)tag.GetField(0);
				// Besides the count and the INTEGER check, the element itself must be a SEQUENCE
				// and its second child a SEQUENCE; the number of children inside that inner
				// SEQUENCE is not limited.
				if (!ct.CheckType(48, true) || ct.Count != 2 ||
					!ct.GetField(0).CheckType(2, false) ||
					!ct.GetField(1).CheckType(48, true)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				FBodyPartId = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)ct.GetField(0));
				TElASN1ConstrainedTag es = (TElASN1ConstrainedTag)ct.GetField(1);
				// The array is resized to match the number of inner children before any values are
				// read, so its length always equals es.Count.
				SBUtils.__Global.SetLength(ref FBodyIds, es.Count);
				TElASN1SimpleTag st;
				int I;
				int stop = es.Count - 1;
				I = 0;
				if (I <= stop) {
					stop++;
					do {
						// A constructed child is skipped, so that slot keeps whatever value it had
						// after the resize instead of causing an error.
						if (!es.GetField(I).IsConstrained) {
							st = (TElASN1SimpleTag)es.GetField(I);
							FBodyIds[I] = SBASN1Tree.__Global.ASN1ReadInteger(st);
						}
						I++;
					} while (I != stop);
				}
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
		}
		

		public byte[] OID
		{
			get { return GetOID(); }
		}

		public int BodyPartId
		{
			get { return GetBodyPartId(); }
			set { SetBodyPartId(value); }
		}

		public int[] BodyIds
		{
			get { return GetBodyIds(); }
			set { SetBodyIds(value); }
		}
		

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElLraPopWitnessAttribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{
			public readonly static MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElLraPopWitnessAttribute);
			}

			public override object @new()
			{
				return new TElLraPopWitnessAttribute();
			}
		}

	}

	/// <summary>
	/// Holds an issuer name and a serial number, encoded as a SEQUENCE of a general name followed
	/// by an INTEGER.
	/// </summary>
	public class TElGetCertificateAttribute : TElControlAttribute
	{
		private TElGeneralName FIssuerName;
		/// <summary>
		/// The serial number is an int, so only values that fit in 32 bits can be written or read.
		/// </summary>
		private int FSerialNumber;
		
		protected override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])SBConstants.__Global.SB_CMC_OID_GET_CERT;
			return result;
		}

		private TElGeneralName GetIssuerName()
		{
			TElGeneralName result;
			result = FIssuerName;
			return result;
		}

		private void SetIssuerName(TElGeneralName Value)
		{
			FIssuerName = Value;
		}

		private int GetSerialNumber()
		{
			int result;
			result = FSerialNumber;
			return result;
		}

		private void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}
		public TElGetCertificateAttribute() : base()
		{
			FIssuerName = null;
			FSerialNumber = 0;
		}

		/// <summary>
		/// Clears the reference to the issuer name; unlike the other attributes here, it does not
		/// pass that object to FreeAndNil.
		/// </summary>
		public override void Destroy()
		{
			FIssuerName = null;
			base.Destroy();
		}
		

		/// <summary>
		/// IssuerName must be set before saving because it is dereferenced without a null check.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag st = default(TElASN1SimpleTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				tag.TagId = 48;
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				// The issuer name writes itself into a simple tag; the next child is the serial
				// number INTEGER.
				FIssuerName.SaveToTag(st);
				st = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				SBASN1Tree.__Global.ASN1WriteInteger(st, FSerialNumber);
				result = tag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
			return result;
		}

		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			object o;
			TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag);
			tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if (!tag.LoadFromBuffer(Buffer, StartIndex, Size)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				if (tag.Count != 1 || !tag.GetField(0).IsConstrained) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				TElASN1ConstrainedTag ct = (TElASN1ConstrainedTag)tag.GetField(0);
				// Needs a SEQUENCE of two children with an INTEGER second; the first child is
				// checked only through the LoadFromTag result below.
				if (!ct.CheckType(48, true) || ct.Count != 2 ||
					!ct.GetField(1).CheckType(2, false)) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				// A new general name is created on every load, replacing any previous reference; a
				// false result from LoadFromTag is reported as corrupt data.
				FIssuerName = new TElGeneralName();
				if (!FIssuerName.LoadFromTag(ct.GetField(0))) {
					throw new EElCertificateRequestError("Control attribute values is corrupted");
				}
				// The serial number is read only after the issuer name loads successfully, so a
				// bad name leaves FSerialNumber unchanged.
				FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)ct.GetField(1));
			} finally {
				o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
		}
		

		public byte[] OID
		{
			get { return GetOID(); }
		}

		public TElGeneralName IssuerName
		{
			get { return GetIssuerName(); }
			set { SetIssuerName(value); }
		}

		public int SerialNumber
		{
			get { return GetSerialNumber(); }
			set { SetSerialNumber(value); }
		}
		

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElGetCertificateAttribute.MetaClass.Instance;
		}

		public class MetaClass : TElControlAttribute.MetaClass
		{
			public readonly static MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElGetCertificateAttribute);
			}

			public override object @new()
			{
				return new TElGetCertificateAttribute();
			}
		}

	}

}
