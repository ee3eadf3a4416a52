/*
 * Defines six control attribute types that each report a fixed OID constant and move their values
 * to and from encoded bytes through SaveToBuffer and LoadFromBuffer. The CRL request and
 * revocation request types build and walk an ASN.1 tree: a SEQUENCE whose first child is an issuer
 * name, followed by fixed and optional fields. The remaining four types wrap a single byte array
 * as an OCTET STRING. Optional fields are left out on save while they hold a default (the OLE date
 * 0, zero, or an empty array or string); on load they are matched by position and tag, and any
 * mismatch raises EElCertificateRequestError. Each type frees what it owns in Destroy and has a
 * singleton MetaClass that reports its type and creates default instances.
 */
using System;

namespace SBCMC
{

	/// <summary>
	/// Holds a CRL request: a required issuer name plus an optional CRL name, time and reason
	/// flags. Each optional field is omitted from the encoding while it keeps its default.
	/// </summary>
	public class TElGetCRLAttribute : SBCMC.TElControlAttribute
	{
		/// <summary>
		/// Owned by this object: Destroy frees it, and LoadFromBuffer replaces it with a newly
		/// parsed name. SaveToBuffer calls SaveToTag on it without a null check, so it must be
		/// assigned before saving.
		/// </summary>
		private SBRDN.TElRelativeDistinguishedName FIssuerName;

		/// <summary>
		/// Optional; null means no CRL name is written. LoadFromBuffer leaves it null when the
		/// second child does not parse as a general name.
		/// </summary>
		private SBX509Ext.TElGeneralName FCRLName;

		/// <summary>
		/// DateTimeFromOADate(0) is the unset marker: SaveToBuffer skips the time field while FTime
		/// equals it.
		/// </summary>
		private System.DateTime FTime;

		/// <summary>
		/// Zero means no reason flags. Any nonzero value is written as a BIT STRING through
		/// WriteReasonFlags.
		/// </summary>
		private int FReasonFlags;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_GET_CRL);
		}

		private SBRDN.TElRelativeDistinguishedName GetIssuerName()
		{
			return FIssuerName;
		}

		/// <summary>
		/// The assigned name becomes owned by this attribute, since Destroy frees whatever
		/// FIssuerName holds.
		/// </summary>
		private void SetIssuerName(SBRDN.TElRelativeDistinguishedName Value)
		{
			FIssuerName = Value;
		}

		private SBX509Ext.TElGeneralName GetCRLName()
		{
			return FCRLName;
		}

		/// <summary>
		/// As with the issuer name, whatever object is stored here is freed by Destroy.
		/// </summary>
		private void SetCRLName(SBX509Ext.TElGeneralName Value)
		{
			FCRLName = Value;
		}

		private System.DateTime GetTime()
		{
			return FTime;
		}

		private void SetTime(System.DateTime Value)
		{
			FTime = Value;
		}

		private int GetReasons()
		{
			return FReasonFlags;
		}

		private void SetReasons(int Value)
		{
			FReasonFlags = Value;
		}

		/// <summary>
		/// Every optional field starts at its unset marker, so a fresh instance encodes only the
		/// issuer name.
		/// </summary>
		public TElGetCRLAttribute() :
				base()
		{
			FIssuerName = null;
			FCRLName = null;
			FTime = SBUtils.__Global.DateTimeFromOADate(0);
			FReasonFlags = 0;
		}

		/// <summary>
		/// Each owned name is passed through FreeAndNil, and the value written back from V replaces
		/// the field before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			object V;

			if (FIssuerName != null)
			{
				V = FIssuerName;
				SBUtils.__Global.FreeAndNil(ref V);
				FIssuerName = (SBRDN.TElRelativeDistinguishedName)(V);
			}

			if (FCRLName != null)
			{
				V = FCRLName;
				SBUtils.__Global.FreeAndNil(ref V);
				FCRLName = (SBX509Ext.TElGeneralName)(V);
			}

			base.Destroy();
		}

		/// <summary>
		/// Builds a SEQUENCE (tag 48) whose first child is a constructed tag filled by the issuer
		/// name, then appends the CRL name, time and reason flags only when each is set. The result
		/// and the final Size come from Root.SaveToBuffer. The tree is freed in the finally block
		/// whether or not encoding succeeds.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag Root;
			SBASN1Tree.TElASN1ConstrainedTag Container;
			SBASN1Tree.TElASN1SimpleTag Tag;
			object V;

			Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Root.TagId = 48;
				// AddField(true) creates a constructed child and returns its index; GetField turns
				// that index back into the tag the issuer name writes into.
				Container = (SBASN1Tree.TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
				FIssuerName.SaveToTag(Container);
				if (FCRLName != null)
				{
					// AddField(false) adds a primitive child, which TElGeneralName.SaveToTag
					// fills.
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					FCRLName.SaveToTag(Tag);
				}

				if (FTime != SBUtils.__Global.DateTimeFromOADate(0))
				{
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					// With WriteHeader off, this tag adds no header of its own, so the bytes from
					// WriteGeneralizedTime are written as they stand.
					Tag.WriteHeader = false;
					Tag.Content = SBASN1.__Global.WriteGeneralizedTime(FTime);
				}

				if (FReasonFlags != 0)
				{
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					// Same pattern as the time field: the bytes from WriteReasonFlags are emitted
					// without an extra header.
					Tag.WriteHeader = false;
					Tag.Content = SBCMC.__Global.WriteReasonFlags(FReasonFlags);
				}

				Result = Root.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				V = Root;
				SBUtils.__Global.FreeAndNil(ref V);
				Root = (SBASN1Tree.TElASN1ConstrainedTag)(V);
			}

			return Result;
		}

		/// <summary>
		/// Parses a buffer that must hold exactly one constructed element with one to four
		/// children. The issuer name comes first, and the optional fields that follow are matched
		/// by position and ASN.1 tag. A parse failure or an unexpected tag throws
		/// EElCertificateRequestError. Optional fields absent from the input keep their current
		/// values.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Root;
			SBASN1Tree.TElASN1ConstrainedTag Container;
			SBASN1Tree.TElASN1CustomTag Tag;
			int I;
			bool HaveIssuer;
			object V;

			Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Root.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				if (Root.Count != 1 || !Root.GetField(0).IsConstrained)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				Container = (SBASN1Tree.TElASN1ConstrainedTag)(Root.GetField(0));
				// One issuer name plus at most the three optional fields gives the allowed range
				// of 1 to 4 children.
				if (Container.Count < 1 || Container.Count > 4)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				if (!Container.GetField(0).IsConstrained)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Container.GetField(0));
				FIssuerName = new SBRDN.TElRelativeDistinguishedName();
				if (!FIssuerName.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(Tag), false))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				I = 1;
				// HaveIssuer records that the second child was already tried as a CRL name and
				// rejected, so it is not tried again.
				HaveIssuer = false;
				while (I < Container.Count)
				{
					Tag = (SBASN1Tree.TElASN1CustomTag)(Container.GetField(I));
					// Only index 1 can be a CRL name. If it does not parse, the name is freed and
					// the loop continues without advancing I, so the same child is checked again
					// as a time or reason flags. Example: children [issuer, GeneralizedTime, BIT
					// STRING] give I=1 (name fails, retry), I=1 (time), I=2 (reasons).
					if (I == 1 && !HaveIssuer)
					{
						FCRLName = new SBX509Ext.TElGeneralName();
						if (!FCRLName.LoadFromTag(Tag))
						{
							V = FCRLName;
							SBUtils.__Global.FreeAndNil(ref V);
							FCRLName = (SBX509Ext.TElGeneralName)(V);
							HaveIssuer = true;
							continue;
						}
					}
					else if ((I == 1 || I == 2) && (Tag.CheckType(24, false)))
					{
						FTime = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
					}
					else if (Tag.CheckType(3, false))
					{
						FReasonFlags = SBCMC.__Global.ReadReasonFlags(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content);
					}
					else
					{
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}

					I++;
				}
			}
			finally
			{
				// The parsed tree is freed even when one of the checks above throws.
				V = Root;
				SBUtils.__Global.FreeAndNil(ref V);
				Root = (SBASN1Tree.TElASN1ConstrainedTag)(V);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public SBRDN.TElRelativeDistinguishedName IssuerName
		{
			get
			{
				return GetIssuerName();
			}

			set
			{
				SetIssuerName(value);
			}
		}

		public SBX509Ext.TElGeneralName CRLName
		{
			get
			{
				return GetCRLName();
			}

			set
			{
				SetCRLName(value);
			}
		}

		public System.DateTime Time
		{
			get
			{
				return GetTime();
			}

			set
			{
				SetTime(value);
			}
		}

		public int Reasons
		{
			get
			{
				return GetReasons();
			}

			set
			{
				SetReasons(value);
			}
		}

		/// <summary>
		/// Returns the shared MetaClass singleton for this type.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElGetCRLAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElGetCRLAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElGetCRLAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElGetCRLAttribute);
			}

			public override object @new()
			{
				return new TElGetCRLAttribute();
			}
		}
	}

	/// <summary>
	/// Holds a revocation request. Issuer name, serial number and reason are always encoded; an
	/// invalidity date, shared secret and comment follow only when set.
	/// </summary>
	public class TElRevocationRequestAttribute : TElControlAttribute
	{
		/// <summary>
		/// Owned and freed by Destroy. It must be assigned before SaveToBuffer, which calls
		/// SaveToTag on it unchecked.
		/// </summary>
		private SBRDN.TElRelativeDistinguishedName FIssuerName;

		/// <summary>
		/// Written as an ASN.1 INTEGER and read back with ASN1ReadInteger into an int.
		/// </summary>
		private int FSerialNumber;

		/// <summary>
		/// Starts at 1. It is encoded as an INTEGER whose tag is then changed to 10 (ENUMERATED).
		/// </summary>
		private int FReason;

		/// <summary>
		/// DateTimeFromOADate(0) marks the date as unset, and SaveToBuffer then omits it.
		/// </summary>
		private System.DateTime FInvalidityDate;

		/// <summary>
		/// Null or empty means no shared secret is written. After LoadFromBuffer, it holds the
		/// parsed tag's Content array directly rather than going through SetSharedSecret.
		/// </summary>
		private byte[] FSharedSecret;

		/// <summary>
		/// A null or empty string is left out of the encoding; otherwise it is written as a
		/// UTF8String.
		/// </summary>
		private string FComment;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_REVOKE_REQUEST);
		}

		private SBRDN.TElRelativeDistinguishedName GetIssuerName()
		{
			return FIssuerName;
		}

		private void SetIssuerName(SBRDN.TElRelativeDistinguishedName Value)
		{
			FIssuerName = Value;
		}

		private int GetSerialNumber()
		{
			return FSerialNumber;
		}

		private void SetSerialNumber(int Value)
		{
			FSerialNumber = Value;
		}

		private int GetReason()
		{
			return FReason;
		}

		private void SetReason(int Value)
		{
			FReason = Value;
		}

		private System.DateTime GetInvalidityDate()
		{
			return FInvalidityDate;
		}

		private void SetInvalidityDate(System.DateTime Value)
		{
			FInvalidityDate = Value;
		}

		private byte[] GetSharedSecret()
		{
			return FSharedSecret;
		}

		private void SetSharedSecret(byte[] Value)
		{
			FSharedSecret = SBUtils.__Global.CloneArray(Value);
		}

		private string GetComment()
		{
			return FComment;
		}

		private void SetComment(string Value)
		{
			FComment = Value;
		}

		/// <summary>
		/// With these defaults, a new instance encodes as the issuer name, serial 0 and reason 1
		/// with no optional fields.
		/// </summary>
		public TElRevocationRequestAttribute() :
				base()
		{
			FIssuerName = null;
			FSerialNumber = 0;
			FReason = 1;
			FInvalidityDate = SBUtils.__Global.DateTimeFromOADate(0);
			FSharedSecret = SBUtils.__Global.EmptyArray();
			FComment = ((string)(""));
		}

		/// <summary>
		/// Only the issuer name is an owned object here; the array and string fields are not
		/// released.
		/// </summary>
		public override void Destroy()
		{
			object V;

			if (FIssuerName != null)
			{
				V = FIssuerName;
				SBUtils.__Global.FreeAndNil(ref V);
				FIssuerName = (SBRDN.TElRelativeDistinguishedName)(V);
			}

			base.Destroy();
		}

		/// <summary>
		/// Writes a SEQUENCE of issuer name, serial, reason and whichever optional fields are set,
		/// always in that order. LoadFromBuffer relies on this order when it matches fields by
		/// position.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			SBASN1Tree.TElASN1ConstrainedTag Root;
			SBASN1Tree.TElASN1ConstrainedTag Container;
			SBASN1Tree.TElASN1SimpleTag Tag;
			object V;

			Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Root.TagId = 48;
				Container = (SBASN1Tree.TElASN1ConstrainedTag)(Root.GetField(Root.AddField(true)));
				FIssuerName.SaveToTag(Container);
				Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(Tag, FSerialNumber);
				Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
				SBASN1Tree.__Global.ASN1WriteInteger(Tag, FReason);
				// ASN1WriteInteger produces an INTEGER, so the tag id is switched to 10
				// (ENUMERATED) afterwards. LoadFromBuffer requires tag 10 at this position.
				Tag.TagId = 10;
				if (FInvalidityDate != SBUtils.__Global.DateTimeFromOADate(0))
				{
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					// As in TElGetCRLAttribute, WriteHeader is turned off so the pre-encoded bytes
					// stand alone.
					Tag.WriteHeader = false;
					Tag.Content = SBASN1.__Global.WriteGeneralizedTime(FInvalidityDate);
				}

				if (FSharedSecret != null && FSharedSecret.Length > 0)
				{
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					Tag.WriteHeader = false;
					Tag.Content = SBASN1.__Global.WriteOctetString(FSharedSecret);
				}

				if (FComment != null && FComment.Length > 0)
				{
					Tag = (SBASN1Tree.TElASN1SimpleTag)(Root.GetField(Root.AddField(false)));
					Tag.WriteHeader = false;
					Tag.Content = SBASN1.__Global.WriteUTF8String(FComment);
				}

				Result = Root.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				V = Root;
				SBUtils.__Global.FreeAndNil(ref V);
				Root = (SBASN1Tree.TElASN1ConstrainedTag)(V);
			}

			return Result;
		}

		/// <summary>
		/// Expects one constructed element with 3 to 6 children. The first three are the issuer
		/// name, an INTEGER serial and an ENUMERATED reason, followed by up to three optional
		/// children. Missing optional fields keep their existing values.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			SBASN1Tree.TElASN1ConstrainedTag Root;
			SBASN1Tree.TElASN1ConstrainedTag Container;
			SBASN1Tree.TElASN1CustomTag Tag;
			int I;
			object V;

			Root = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Root.LoadFromBuffer(Buffer, StartIndex, Size))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				if (Root.Count != 1 || !Root.GetField(0).IsConstrained)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				Container = (SBASN1Tree.TElASN1ConstrainedTag)(Root.GetField(0));
				if (Container.Count < 3 || Container.Count > 6)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				if (!Container.GetField(0).IsConstrained)
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				Tag = (SBASN1Tree.TElASN1ConstrainedTag)(Container.GetField(0));
				FIssuerName = new SBRDN.TElRelativeDistinguishedName();
				if (!FIssuerName.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)(Tag), false))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				Tag = (SBASN1Tree.TElASN1CustomTag)(Container.GetField(1));
				if (!Tag.CheckType(2, false))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				FSerialNumber = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(Tag)));
				Tag = (SBASN1Tree.TElASN1CustomTag)(Container.GetField(2));
				if (!Tag.CheckType(10, false))
				{
					throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
				}

				FReason = SBASN1Tree.__Global.ASN1ReadInteger(((SBASN1Tree.TElASN1SimpleTag)(Tag)));
				// Optional fields are matched by position and tag. GeneralizedTime is accepted
				// only at index 3, OCTET STRING (tag 4) at index 3 or 4, and UTF8String (tag 12)
				// at any later index. Example: [issuer, INTEGER, ENUMERATED, OCTET STRING,
				// UTF8String] sets the shared secret at I=3 and the comment at I=4.
				I = 3;
				while (I < Container.Count)
				{
					Tag = (SBASN1Tree.TElASN1CustomTag)(Container.GetField(I));
					if (I == 3 && Tag.CheckType(24, false))
					{
						FInvalidityDate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content));
					}
					else if ((I == 3 || I == 4) && Tag.CheckType(4, false))
					{
						FSharedSecret = ((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content;
					}
					else if (Tag.CheckType(12, false))
					{
						FComment = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)(Tag)).Content);
					}
					else
					{
						throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
					}

					I++;
				}
			}
			finally
			{
				V = Root;
				SBUtils.__Global.FreeAndNil(ref V);
				Root = (SBASN1Tree.TElASN1ConstrainedTag)(V);
			}
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public SBRDN.TElRelativeDistinguishedName IssuerName
		{
			get
			{
				return GetIssuerName();
			}

			set
			{
				SetIssuerName(value);
			}
		}

		public int SerialNumber
		{
			get
			{
				return GetSerialNumber();
			}

			set
			{
				SetSerialNumber(value);
			}
		}

		public int Reason
		{
			get
			{
				return GetReason();
			}

			set
			{
				SetReason(value);
			}
		}

		public System.DateTime InvalidityDate
		{
			get
			{
				return GetInvalidityDate();
			}

			set
			{
				SetInvalidityDate(value);
			}
		}

		public byte[] SharedSecret
		{
			get
			{
				return GetSharedSecret();
			}

			set
			{
				SetSharedSecret(value);
			}
		}

		public string Comment
		{
			get
			{
				return GetComment();
			}

			set
			{
				SetComment(value);
			}
		}

		/// <summary>
		/// Returns this type's MetaClass singleton.
		/// </summary>
		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElRevocationRequestAttribute.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton that reports TElRevocationRequestAttribute and builds default instances of it.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElRevocationRequestAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElRevocationRequestAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElRevocationRequestAttribute);
			}

			public override object @new()
			{
				return new TElRevocationRequestAttribute();
			}
		}
	}

	/// <summary>
	/// Carries one byte array, encoded as a single OCTET STRING with no surrounding structure.
	/// </summary>
	public class TElRegistrationInformationAttribute : TElControlAttribute
	{
		private byte[] FRegInfo;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_REG_INFO);
		}

		private byte[] GetRegInfo()
		{
			return FRegInfo;
		}

		/// <summary>
		/// The setter goes through CloneArray, whereas LoadFromBuffer assigns the parsed array
		/// directly.
		/// </summary>
		private void SetRegInfo(byte[] Value)
		{
			FRegInfo = SBUtils.__Global.CloneArray(Value);
		}

		public TElRegistrationInformationAttribute() :
				base()
		{
			FRegInfo = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FRegInfo);
			base.Destroy();
		}

		/// <summary>
		/// Encodes FRegInfo into a temporary array first, so its exact length is known before
		/// anything is written to Buffer. Unlike the other single-value attributes here, it also
		/// refuses a null Buffer or one too short past StartIndex.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			byte[] tmpBuf;

			tmpBuf = SBASN1.__Global.WriteOctetString(FRegInfo);
			try
			{
				// When the buffer is too small from StartIndex on, Size is set to the required
				// length and false is returned, so the caller can resize and retry.
				if (tmpBuf.Length > Size || Buffer == null || Buffer.Length < StartIndex + tmpBuf.Length)
				{
					Size = tmpBuf.Length;
					Result = false;
				}
				else
				{
					Size = tmpBuf.Length;
					Result = true;
					// The bytes are copied to Buffer starting at StartIndex.
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}

			return Result;
		}

		/// <summary>
		/// Copies Size bytes from StartIndex and reads one simple value from them. The value is
		/// accepted only if its content is non-empty and the read leaves Offset at 4; otherwise
		/// EElCertificateRequestError is thrown.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int Offset = 0;
			byte[] Reg;

			Reg = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Offset);
			if (Reg == null || Reg.Length == 0 || Offset != 4)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}

			FRegInfo = Reg;
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public byte[] RegInfo
		{
			get
			{
				return GetRegInfo();
			}

			set
			{
				SetRegInfo(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElRegistrationInformationAttribute.MetaClass.Instance;
		}

		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElRegistrationInformationAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElRegistrationInformationAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElRegistrationInformationAttribute);
			}

			public override object @new()
			{
				return new TElRegistrationInformationAttribute();
			}
		}
	}

	/// <summary>
	/// Uses the same single OCTET STRING layout as TElRegistrationInformationAttribute, here
	/// holding response information bytes.
	/// </summary>
	public class TElResponseInformationAttribute : TElControlAttribute
	{
		private byte[] FResponseInfo;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_RESPONSE_INFO);
		}

		private byte[] GetResponseInfo()
		{
			return FResponseInfo;
		}

		private void SetResponseInfo(byte[] Value)
		{
			FResponseInfo = SBUtils.__Global.CloneArray(Value);
		}

		public TElResponseInformationAttribute() :
				base()
		{
			FResponseInfo = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FResponseInfo);
			base.Destroy();
		}

		/// <summary>
		/// Returns false, with Size set to the needed length, when the caller's Size is smaller.
		/// Only Size is compared, so Buffer must really have Size bytes of room from StartIndex.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			byte[] tmpBuf;

			tmpBuf = SBASN1.__Global.WriteOctetString(FResponseInfo);
			try
			{
				if (tmpBuf.Length > Size)
				{
					Size = tmpBuf.Length;
					Result = false;
				}
				else
				{
					Size = tmpBuf.Length;
					Result = true;
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}

			return Result;
		}

		/// <summary>
		/// Same check as the other single-value loaders: content must be non-empty and the read
		/// must leave Offset at 4, or EElCertificateRequestError is thrown.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int Offset = 0;
			byte[] RspInfo;

			RspInfo = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Offset);
			if (RspInfo == null || RspInfo.Length == 0 || Offset != 4)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}

			FResponseInfo = RspInfo;
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public byte[] ResponseInfo
		{
			get
			{
				return GetResponseInfo();
			}

			set
			{
				SetResponseInfo(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElResponseInformationAttribute.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton that reports TElResponseInformationAttribute and creates default instances of
		/// it.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElResponseInformationAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElResponseInformationAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElResponseInformationAttribute);
			}

			public override object @new()
			{
				return new TElResponseInformationAttribute();
			}
		}
	}

	/// <summary>
	/// Uses the same single OCTET STRING layout, here for query-pending bytes.
	/// </summary>
	public class TElQueryPendingAttribute : TElControlAttribute
	{
		private byte[] FQueryPending;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_QUERY_PENDING);
		}

		private byte[] GetQueryPending()
		{
			return FQueryPending;
		}

		private void SetQueryPending(byte[] Value)
		{
			FQueryPending = SBUtils.__Global.CloneArray(Value);
		}

		public TElQueryPendingAttribute() :
				base()
		{
			FQueryPending = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FQueryPending);
			base.Destroy();
		}

		/// <summary>
		/// Capacity is judged only by Size, as in TElResponseInformationAttribute, and the encoded
		/// bytes land at StartIndex.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			byte[] tmpBuf;

			tmpBuf = SBASN1.__Global.WriteOctetString(FQueryPending);
			try
			{
				if (tmpBuf.Length > Size)
				{
					Size = tmpBuf.Length;
					Result = false;
				}
				else
				{
					Size = tmpBuf.Length;
					Result = true;
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}

			return Result;
		}

		/// <summary>
		/// Accepts only non-empty content with Offset left at 4; the parsed array replaces
		/// FQueryPending without going through the setter.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int Offset = 0;
			byte[] Query;

			Query = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Offset);
			if (Query == null || Query.Length == 0 || Offset != 4)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}

			FQueryPending = Query;
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public byte[] QueryPending
		{
			get
			{
				return GetQueryPending();
			}

			set
			{
				SetQueryPending(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElQueryPendingAttribute.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton that reports TElQueryPendingAttribute and creates default instances of it.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElQueryPendingAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElQueryPendingAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElQueryPendingAttribute);
			}

			public override object @new()
			{
				return new TElQueryPendingAttribute();
			}
		}
	}

	/// <summary>
	/// Uses the same single OCTET STRING layout, holding the pop link random bytes.
	/// </summary>
	public class TElPopLinkRandomAttribute : TElControlAttribute
	{
		private byte[] FPopLinkRandom;

		protected override byte[] GetOID()
		{
			return (byte[])(SBConstants.__Global.SB_CMC_OID_POP_LINK_RANDOM);
		}

		private byte[] GetPopLinkRandom()
		{
			return FPopLinkRandom;
		}

		private void SetPopLinkRandom(byte[] Value)
		{
			FPopLinkRandom = SBUtils.__Global.CloneArray(Value);
		}

		public TElPopLinkRandomAttribute() :
				base()
		{
			FPopLinkRandom = SBUtils.__Global.EmptyArray();
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FPopLinkRandom);
			base.Destroy();
		}

		/// <summary>
		/// On success, Size is set to the exact encoded length; when the caller's Size is too
		/// small, nothing is written and false is returned.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool Result = false;
			byte[] tmpBuf;

			tmpBuf = SBASN1.__Global.WriteOctetString(FPopLinkRandom);
			try
			{
				if (tmpBuf.Length > Size)
				{
					Size = tmpBuf.Length;
					Result = false;
				}
				else
				{
					Size = tmpBuf.Length;
					Result = true;
					SBUtils.__Global.SBMove(tmpBuf, 0, Buffer, StartIndex, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref tmpBuf);
			}

			return Result;
		}

		/// <summary>
		/// Throws EElCertificateRequestError unless one non-empty simple value is read and Offset
		/// ends at 4.
		/// </summary>
		public override void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int Offset = 0;
			byte[] Random;

			Random = SBASN1Tree.__Global.ASN1ReadSimpleValue(SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size), ref Offset);
			if (Random == null || Random.Length == 0 || Offset != 4)
			{
				throw new SBPKCS10.EElCertificateRequestError("Control attribute values is corrupted");
			}

			FPopLinkRandom = Random;
		}

		public byte[] OID
		{
			get
			{
				return GetOID();
			}
		}
		public byte[] PopLinkRandom
		{
			get
			{
				return GetPopLinkRandom();
			}

			set
			{
				SetPopLinkRandom(value);
			}
		}

		public override TElControlAttribute.MetaClass GetMetaClass()
		{
			return TElPopLinkRandomAttribute.MetaClass.Instance;
		}

		/// <summary>
		/// Singleton that reports TElPopLinkRandomAttribute and creates default instances of it.
		/// </summary>
		public new class MetaClass : TElControlAttribute.MetaClass
		{
			public static readonly TElPopLinkRandomAttribute.MetaClass Instance;
			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new TElPopLinkRandomAttribute.MetaClass();
			}

			public override System.Type ActualType()
			{
				return typeof(TElPopLinkRandomAttribute);
			}

			public override object @new()
			{
				return new TElPopLinkRandomAttribute();
			}
		}
	}
}
