/*
 * Defines the attribute-certificate extensions and nested ASN.1 structures (target information,
 * no-revocation, proxy info, attribute specs, clear attributes, AA controls, classification bits,
 * clearance and role syntax), and converts each between its fields and an ASN.1 tag tree. Every
 * structure offers a LoadFromTag/SaveToTag pair, and a parent calls its children's pair on
 * sub-tags it creates or reads, so one encode or decode walks down the whole nesting. Extension
 * classes plug into TElACExtension by overriding GetValue/SetValue or by setting FPKIXExtension to
 * a PKIX extension object. Container classes own the children they hold and free them in Destroy.
 * Malformed input raises EElAttrCertificateError with code 37377.
 */
using System;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBCustomCertStorage;
using SBCertValidation;
using SBUtilityClasses;
using SBTypes;
using SBASN1Tree;
using SBX509;
using SBX509Ext;
using SBRevocationCommon;
using System.Runtime.CompilerServices;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBPEM;
using SBLists;
using SBSymmetricCrypto;
using static SBASN1Tree.__Global;
using static SBAttrCert.__Global;











namespace SBAttrCert
{
	/// <summary>
	/// Target-information extension, marked critical, whose value is the DER encoding of the owned
	/// FTargets collection.
	/// </summary>
	public class TElACTargetInformationExtension : TElACExtension
	{
		protected internal TElACTargets FTargets;

		/// <summary>
		/// Returns a copy of the stored raw value when one exists, so bytes set through SetValue
		/// are handed back unchanged; otherwise it encodes FTargets afresh on every call.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			byte[] Result;
			int BytesNeeded;
			TElASN1ConstrainedTag ExtTag;
			byte[] ExtOctets = null;
            
			if ((FValue != null) && (FValue.Length > 0)) 
				Result = SBUtils.__Global.CloneArray(FValue);
			else
			{
				BytesNeeded = 0;
				ExtTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					FTargets.SaveToTag(ExtTag);
					// First pass with an empty buffer and a size of 0 only reports the size
					// needed; the buffer is then sized and the second pass writes the bytes, and
					// the last SetLength trims to the length actually written.
					ExtTag.SaveToBuffer(ref ExtOctets, ref BytesNeeded);
					SBUtils.__Global.SetLength(ref ExtOctets, BytesNeeded);
					ExtTag.SaveToBuffer(ref ExtOctets, ref BytesNeeded);
					SBUtils.__Global.SetLength(ref ExtOctets, BytesNeeded);
				}
				finally { object Obj = ExtTag; SBUtils.__Global.FreeAndNil(ref Obj); }
				Result = ExtOctets;
			}
			return Result;
		}


		/// <summary>
		/// Stores the raw bytes through the base class before parsing, so FValue holds them even if
		/// parsing then raises. The outer tag must hold exactly one child, which is read as the
		/// targets structure.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag ExtTag;
			TElASN1ConstrainedTag TargetsExtTag; 

			base.SetValue(Value);

			ExtTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (ExtTag.LoadFromBuffer(Value))
				{
					if (ExtTag.Count != 1)
						RaiseInvalidExtensionError();
					TargetsExtTag = ExtTag.GetField(0) as TElASN1ConstrainedTag;
					// Decoded targets go into the existing FTargets object, which this extension
					// owns and frees in Destroy.
					FTargets.LoadFromTag(TargetsExtTag);
				}
				else
					RaiseInvalidExtensionError();
			}
			finally { object Obj = ExtTag; SBUtils.__Global.FreeAndNil(ref Obj); }
		}


		public TElACTargetInformationExtension() : base()
		{
			FTargets = new TElACTargets();
			FCritical = true;
			FOID = SB_OID_AC_TARGET_INFORMATION;
		}


		public override void Destroy()
		{
			object Obj = FTargets;
			SBUtils.__Global.FreeAndNil(ref Obj); FTargets = null;

			base.Destroy();
		}


		public TElACTargets Targets
		{
			get { return FTargets; }
		}
	}


	/// <summary>
	/// Authority key identifier for attribute certificates; encoding is delegated to the PKIX
	/// extension object assigned in the constructor.
	/// </summary>
	public class TElACAuthorityKeyIdentifierExtension : TElACExtension
	{
		public TElACAuthorityKeyIdentifierExtension() : base()
		{
			FPKIXExtension = new TElAuthorityKeyIdentifierExtension();
		}


		public override void Destroy()
		{
			base.Destroy();
		}
	}


	/// <summary>
	/// Authority information access for attribute certificates, delegated to a PKIX extension
	/// object in the same way.
	/// </summary>
	public class TElACAuthorityInformationAccessExtension : TElACExtension
	{
		public TElACAuthorityInformationAccessExtension() : base()
		{
			FPKIXExtension = new TElAuthorityInformationAccessExtension();
		}


		public override void Destroy()
		{
			base.Destroy();
		}
	}


	/// <summary>
	/// CRL distribution points for attribute certificates, delegated to a PKIX extension object in
	/// the same way.
	/// </summary>
	public class TElACCRLDistributionPointsExtension : TElACExtension
	{
		public TElACCRLDistributionPointsExtension() : base()
		{
			FPKIXExtension = new TElCRLDistributionPointsExtension();
		}


		public override void Destroy()
		{
			base.Destroy();
		}
	}


	/// <summary>
	/// Non-critical extension whose value is always an ASN.1 NULL, whatever bytes were set.
	/// </summary>
	public class TElNoRevocationExtension : TElACExtension
	{
		/// <summary>
		/// Builds a NULL tag with empty content and serialises it with the same two-pass sizing as
		/// the target-information extension. The result is rebuilt on every call, and the stored
		/// FValue is not consulted.
		/// </summary>
		protected internal override byte[] GetValue()
		{
			TElASN1SimpleTag ExtTag;
			int BytesNeeded;
			byte[] Result = null;

			ExtTag = TElASN1SimpleTag.CreateInstance();
			try
			{
				ExtTag.TagId = SB_ASN1_NULL;
				ExtTag.Content = SBUtils.__Global.EmptyArray();
				BytesNeeded = 0;
				ExtTag.SaveToBuffer(ref Result, ref BytesNeeded);
				SBUtils.__Global.SetLength(ref Result, BytesNeeded);
				ExtTag.SaveToBuffer(ref Result, ref BytesNeeded);
				SBUtils.__Global.SetLength(ref Result, BytesNeeded);
			}
			finally { object Obj = ExtTag; SBUtils.__Global.FreeAndNil(ref Obj); }

			return Result;
		}


		public TElNoRevocationExtension() : base()
		{
			FCritical = false;
			FOID = SB_OID_AC_NO_REV_AVAIL;
		}


        public override void Destroy()
        {
            base.Destroy();
        }
	}


	/// <summary>
	/// List of TElACTargets objects, each encoded as one element of an outer SEQUENCE.
	/// </summary>
	public class TElACProxyInfo : TSBDisposableBase
	{
		/// <summary>
		/// Out-of-range indices yield null rather than an exception, and the indexer relies on
		/// this.
		/// </summary>
		protected internal TElACTargets GetTarget(int Index)
		{
			if ((Index >= 0) && (Index < FTargets.Count))
				return FTargets[Index] as TElACTargets;
			else
				return null;
		}

        /// <summary>
        /// Holds TElACTargets instances that this object owns: Destroy frees every entry.
        /// </summary>
        protected internal ArrayList FTargets;

		protected internal int GetTargetsCount()
		{
			return FTargets.Count;
		}

        public TElACProxyInfo() : base()
		{
			FTargets = new ArrayList();
		}


		public override void Destroy()
		{
			int i;

			for (i = 0; i <= FTargets.Count - 1; i++)
				(FTargets[i] as TElACTargets).Free();
			object Obj = FTargets;
			SBUtils.__Global.FreeAndNil(ref Obj); FTargets = null;

			base.Destroy();
		}


		/// <summary>
		/// Appends to the current list without clearing it first. A child that fails to parse is
		/// freed before the error propagates, while targets already appended stay in the list.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElACTargets Targets;

			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			for (i = 0; i <= Tag.Count - 1; i++)
			{
				Targets = new TElACTargets();
				try
				{
					Targets.LoadFromTag(Tag.GetField(i) as TElASN1ConstrainedTag);
					FTargets.Add(Targets);
				}
				catch
				{
					Targets.Free();
					throw;
				}
			}
		}


		/// <summary>
		/// Writes one constructed child per target, in list order, under a SEQUENCE tag.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1ConstrainedTag TargetsTag;

			Tag.TagId = SB_ASN1_SEQUENCE;
			for (i = 0; i <= FTargets.Count - 1; i++)
			{
				TargetsTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				(FTargets[i] as TElACTargets).SaveToTag(TargetsTag);
			}
		}


		/// <summary>
		/// The passed object becomes owned by this list and will be freed in Destroy. The return
		/// value is its index.
		/// </summary>
		public int AddTargets(TElACTargets Value)
		{
			return FTargets.Add(Value);
		}


		/// <summary>
		/// Only drops the reference; the removed object is not freed here. Out-of-range indices are
		/// ignored.
		/// </summary>
		public void RemoveTargets(int Index)
		{
			if ((Index >= 0) && (Index < FTargets.Count))
				FTargets.RemoveAt(Index);
		}


		[IndexerName("Targets")]
		public TElACTargets this[int Index]
		{
			get { return GetTarget(Index); }
		}


		public int TargetsCount
		{
			get { return GetTargetsCount(); }
		}
	}


	/// <summary>
	/// Set of attribute-type OIDs, kept as the raw content bytes of OBJECT IDENTIFIER tags.
	/// </summary>
	public class TElACAttrSpec : TSBDisposableBase
	{
		protected internal TElByteArrayList FOIDs;

		public TElACAttrSpec() : base()
		{
			FOIDs = new TElByteArrayList();
		}


		public override void Destroy()
		{
			object Obj = FOIDs;
			SBUtils.__Global.FreeAndNil(ref Obj); FOIDs = null;

			base.Destroy();
		}


		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1SimpleTag OIDTag;

			// Besides a plain SEQUENCE it accepts the [0] and [1] constructed tags, because
			// TElACAAControls stores permitted and excluded specs under those implicit tags.
			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true) && !Tag.CheckType(SB_ASN1_A0, true) && !Tag.CheckType(SB_ASN1_A1, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			for (i = 0; i <= Tag.Count - 1; i++)
			{
				// Each child's content bytes are taken as an OID without checking the child's tag
				// type, and they are appended to any OIDs already held.
				OIDTag = Tag.GetField(i) as TElASN1SimpleTag;
				FOIDs.Add(OIDTag.Content);
			}
		}


		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1SimpleTag OIDTag;

			// Always writes SEQUENCE; a caller that needs a context tag must overwrite TagId after
			// this call, as TElACAAControls does.
			Tag.TagId = SB_ASN1_SEQUENCE;
			for (i = 0; i <= FOIDs.Count - 1; i++)
			{
				OIDTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				OIDTag.TagId = SB_ASN1_OBJECT;
				OIDTag.Content = FOIDs[i];
			}
		}


		public TElByteArrayList OIDs
		{
			get { return FOIDs; }
		}
	}


	/// <summary>
	/// Clear-attributes structure: an issuer general name, a serial held as raw INTEGER content
	/// bytes, and an owned list of TElACAttribute objects.
	/// </summary>
	public class TElACClearAttrs : TSBDisposableBase
	{
		protected internal TElACAttribute GetAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FAttrs.Count))
				return FAttrs[Index] as TElACAttribute;
			else
				return null;
		}


		protected internal int GetAttributeCount()
		{
			return FAttrs.Count;
		}


		protected internal ArrayList FAttrs;
        protected internal TElGeneralName FACIssuer;
        protected internal byte[] FACSerial;

        
		public TElACClearAttrs() : base()
		{
			FAttrs = new ArrayList();
			FACIssuer = new TElGeneralName();
			FACSerial = SBUtils.__Global.EmptyArray();
		}


		public override void Destroy()
		{
			int i;
			object Obj;

			for (i = 0; i <= FAttrs.Count - 1; i++)
				(FAttrs[i] as TElACAttribute).Free();
			Obj = FAttrs;
			SBUtils.__Global.FreeAndNil(ref Obj); FAttrs = null;
			Obj = FACIssuer;
			SBUtils.__Global.FreeAndNil(ref Obj); FACIssuer = null;
			base.Destroy();
		}


		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag AttrsTag, AttrTag;
			TElASN1SimpleTag SerialTag;
			int i;
			TElACAttribute Attr;

			// Requires exactly three fields, in the order issuer name, INTEGER serial, and
			// SEQUENCE of attributes. Any other count or type raises the format error.
			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if (Tag.Count != 3)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			AttrsTag = Tag.GetField(0) as TElASN1ConstrainedTag;
			FACIssuer.LoadFromTag(AttrsTag);
			SerialTag = Tag.GetField(1) as TElASN1SimpleTag;
			if (!SerialTag.CheckType(SB_ASN1_INTEGER, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			// The INTEGER content is kept as-is, so leading sign bytes are preserved.
			FACSerial = SerialTag.Content;
			AttrsTag = Tag.GetField(2) as TElASN1ConstrainedTag;
			if (!AttrsTag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			// Attributes are appended to the existing list. A failing attribute is freed before
			// rethrowing, and earlier ones stay.
			for (i = 0; i <= AttrsTag.Count - 1; i++)
			{
				AttrTag = AttrsTag.GetField(i) as TElASN1ConstrainedTag;
				Attr = new TElACAttribute();
				try
				{
					Attr.LoadFromTag(AttrTag);
					FAttrs.Add(Attr);
				}
				catch
				{
					Attr.Free();
					throw;
				}
			}
		}


		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag AttrsTag;
			TElASN1ConstrainedTag AttrTag;
			TElASN1SimpleTag SimpleTag;
			int i;

			// Writes the issuer and serial as fields 0 and 1; the attributes SEQUENCE is added
			// only when at least one attribute is held.
			Tag.TagId = SB_ASN1_SEQUENCE;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			FACIssuer.SaveToTag(SimpleTag);
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
			SimpleTag.Content = FACSerial;
			if (FAttrs.Count > 0)
			{
				AttrsTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				AttrsTag.TagId = SB_ASN1_SEQUENCE;
				for (i = 0; i <= FAttrs.Count - 1; i++)
				{
					AttrTag = AttrsTag.GetField(AttrsTag.AddField(true)) as TElASN1ConstrainedTag;
					(FAttrs[i] as TElACAttribute).SaveToTag(AttrTag);
				}
			}
		}


		/// <summary>
		/// The added attribute becomes owned by this object and is freed in Destroy.
		/// </summary>
		public int AddAttributes(TElACAttribute Value)
		{
			return FAttrs.Add(Value);
		}


		/// <summary>
		/// Removes without freeing the attribute; out-of-range indices are ignored.
		/// </summary>
		public void RemoveAttribute(int Index)
		{
			if ((Index >= 0) && (Index < FAttrs.Count))
				FAttrs.RemoveAt(Index);
		}


		public TElGeneralName ACIssuer
		{
			get { return FACIssuer; }
		}


		public byte[] ACSerial
		{
			get { return FACSerial; }
			set { FACSerial = value; }
		}


		[IndexerName("Attributes")]
		public TElACAttribute this[int Index]
		{
			get { return GetAttribute(Index); }
		}


		public int AttributeCount
		{
			get { return GetAttributeCount(); }
		}
	}


	/// <summary>
	/// AA controls: optional path length, optional permitted and excluded attribute specs, and a
	/// trailing permit flag. Specs assigned through the properties are owned and freed in Destroy.
	/// </summary>
	public class TElACAAControls : TSBDisposableBase
	{
		protected internal int FPathLenConstraint;
		protected internal TElACAttrSpec FPermittedAttrs;
		protected internal TElACAttrSpec FExcludedAttrs;
		protected internal bool FPermitSpecified;

		public TElACAAControls() : base()
		{
			// A value of -1 marks the path length as absent; SaveToTag writes it only when it is 0
			// or more.
			FPathLenConstraint = -1;
			FPermitSpecified = true;
		}


		public override void Destroy()
		{
			object Obj;

			Obj = FPermittedAttrs;
			SBUtils.__Global.FreeAndNil(ref Obj); FPermittedAttrs = null;
			Obj = FExcludedAttrs;
			SBUtils.__Global.FreeAndNil(ref Obj); FExcludedAttrs = null;
			base.Destroy();
		}


		/// <summary>
		/// Accepts 1 to 4 fields. The last field is always read as the permit boolean, and each
		/// earlier field is dispatched by its tag: INTEGER for path length, [0] for permitted
		/// specs, [1] for excluded specs, and anything else is rejected. With exactly one field,
		/// only the boolean is read.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1SimpleTag SimpleTag;
			object Obj;

			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if ((Tag.Count == 0) || (Tag.Count > 4))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			SimpleTag = Tag.GetField(Tag.Count - 1) as TElASN1SimpleTag;
			FPermitSpecified = ASN1ReadBoolean(SimpleTag);
			for (i = 0; i <= Tag.Count - 2; i++)
				switch (Tag.GetField(i).TagId)
				{
					case SB_ASN1_INTEGER:
						SimpleTag = Tag.GetField(i) as TElASN1SimpleTag;
						FPathLenConstraint = ASN1ReadInteger(SimpleTag);
						break;

					case SB_ASN1_A0:
						// A fresh spec object replaces any previous reference. On a parse failure
						// it is freed and set to null before rethrowing, so the field never keeps
						// a half-loaded spec.
						FPermittedAttrs = new TElACAttrSpec();
						try
						{
							FPermittedAttrs.LoadFromTag(Tag.GetField(i) as TElASN1ConstrainedTag);
						}
						catch
						{
							Obj = FPermittedAttrs;
							SBUtils.__Global.FreeAndNil(ref Obj); FPermittedAttrs = null;
							throw;
						}
						break;

					case SB_ASN1_A1:
						FExcludedAttrs = new TElACAttrSpec();
						try
						{
							FExcludedAttrs.LoadFromTag(Tag.GetField(i) as TElASN1ConstrainedTag);
						}
						catch
						{
							Obj = FExcludedAttrs;
							SBUtils.__Global.FreeAndNil(ref Obj); FExcludedAttrs = null;
							throw;
						}
						break;

					default:
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				}
		}


		/// <summary>
		/// Field order is path length, permitted, excluded, then the boolean, which matches
		/// LoadFromTag's rule that the boolean comes last.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag;

			Tag.TagId = SB_ASN1_SEQUENCE;
			if (FPathLenConstraint >= 0)
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				ASN1WriteInteger(SimpleTag, FPathLenConstraint);
			}
			if (FPermittedAttrs != null)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				FPermittedAttrs.SaveToTag(ConstrainedTag);
				// The tag must be set after SaveToTag, because TElACAttrSpec.SaveToTag sets
				// SEQUENCE and would overwrite a tag set earlier.
				ConstrainedTag.TagId = SB_ASN1_A0;
			}
			if (FExcludedAttrs != null)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				FExcludedAttrs.SaveToTag(ConstrainedTag);
				ConstrainedTag.TagId = SB_ASN1_A1;
			}
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			ASN1WriteBoolean(SimpleTag, FPermitSpecified);
		}


		public int PathLenConstraint
		{
			get { return FPathLenConstraint; }
			set { FPathLenConstraint = value; }
		}


		public TElACAttrSpec PermittedAttrs
		{
			get { return FPermittedAttrs; }
			set { FPermittedAttrs = value; }
		}


		public TElACAttrSpec ExcludedAttrs
		{
			get { return FExcludedAttrs; }
			set { FExcludedAttrs = value; }
		}


		public bool PermitSpecified
		{
			get { return FPermitSpecified; }
			set { FPermitSpecified = value; }
		}
	}


	/// <summary>
	/// Classification bit flags. Bits 0 to 5 map to the six boolean fields, and FValue keeps the
	/// raw bit string so any other bits survive a load and save.
	/// </summary>
	public class TElACClassList : TSBDisposableBase
	{
		/// <summary>
		/// Bit 0 is the least significant bit of the last byte. For example, with a 1-byte value,
		/// Index 5 gives ByteIndex 0 and mask 0x20; with a 2-byte value, Index 9 gives ByteIndex 0
		/// and mask 0x02. FValue must hold at least Index/8+1 bytes.
		/// </summary>
		protected internal bool GetBit(int Index)
		{
			int ByteIndex, BitIndex;
			bool Result;

			ByteIndex = FValue.Length - Index / 8 - 1;
			BitIndex = Index % 8;
			Result = (FValue[ByteIndex] & (1 << BitIndex)) != 0;

			return Result;
		}


		/// <summary>
		/// Uses the same byte and bit mapping as GetBit. It sets or clears only that bit and leaves
		/// the other bits of the byte unchanged.
		/// </summary>
		protected internal void SetBit(int Index, bool Value)
		{
			int ByteIndex, BitIndex;

			ByteIndex = FValue.Length - Index / 8 - 1;
			BitIndex = Index % 8;
			if (Value)
				FValue[ByteIndex] = (byte)(FValue[ByteIndex] | (1 << BitIndex));
			else
				FValue[ByteIndex] = (byte)(FValue[ByteIndex] & (~(1 << BitIndex)));
		}


		protected internal bool FUnmarked;
		protected internal bool FUnclassified;
		protected internal bool FRestricted;
		protected internal bool FConfidential;
		protected internal bool FSecret;
		protected internal bool FTopSecret;
		protected internal byte[] FValue;

		/// <summary>
		/// Starts with a single zero byte, so bits 0 to 7 are addressable. Only the Unclassified
		/// flag is set, and it reaches FValue at the next SaveToTag.
		/// </summary>
		public TElACClassList() : base()
		{
			FUnclassified = true;
			SBUtils.__Global.SetLength(ref FValue, 1);
		}


		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FValue);

			base.Destroy();
		}


		/// <summary>
		/// Accepts a universal BIT STRING or the implicit [1] primitive tag used inside
		/// TElACClearance. An empty decoded value is rejected, because GetBit needs at least one
		/// byte.
		/// </summary>
		public void LoadFromTag(TElASN1SimpleTag Tag)
		{
			if (!Tag.CheckType(SB_ASN1_BITSTRING, false) && !Tag.CheckType(SB_ASN1_A1_PRIMITIVE, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FValue = ACReadBitString(Tag.Content);
			if ((FValue == null) || (FValue.Length == 0))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FUnmarked = GetBit(0);
			FUnclassified = GetBit(1);
			FRestricted = GetBit(2);
			FConfidential = GetBit(3);
			FSecret = GetBit(4);
			FTopSecret = GetBit(5);
		}


		/// <summary>
		/// Copies the six flags into FValue before encoding, so flag changes made through the
		/// properties reach the output. The tag is always set to BIT STRING here.
		/// </summary>
		public void SaveToTag(TElASN1SimpleTag Tag)
		{
			SetBit(0, FUnmarked);
			SetBit(1, FUnclassified);
			SetBit(2, FRestricted);
			SetBit(3, FConfidential);
			SetBit(4, FSecret);
			SetBit(5, FTopSecret);
			Tag.TagId = SB_ASN1_BITSTRING;
			Tag.Content = ACWriteBitString(FValue);
		}


		public bool Unmarked
		{
			get { return FUnmarked; }
			set { FUnmarked = value; }
		}


		public bool Unclassified
		{
			get { return FUnclassified; }
			set { FUnclassified = value; }
		}


		public bool Restricted
		{
			get { return FRestricted; }
			set { FRestricted = value; }
		}


		public bool Confidential
		{
			get { return FConfidential; }
			set { FConfidential = value; }
		}


		public bool Secret
		{
			get { return FSecret; }
			set { FSecret = value; }
		}


		public bool TopSecret
		{
			get { return FTopSecret; }
			set { FTopSecret = value; }
		}


		/// <summary>
		/// Replacing the raw bytes does not update the flags until LoadFromTag is called. SaveToTag
		/// writes the flags over bits 0 to 5 of whatever bytes are set.
		/// </summary>
		public byte[] Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
	}


	/// <summary>
	/// Clearance: a policy ID held as raw content bytes, an owned class list, and an owned list of
	/// security categories.
	/// </summary>
	public class TElACClearance : TSBDisposableBase
	{
		protected internal TElACSecurityCategory GetSecurityCategory(int Index)
		{
			if ((Index >= 0) && (Index < FSecurityCategories.Count))
				return FSecurityCategories[Index] as TElACSecurityCategory;
			else
				return null;
		}


		protected internal int GetSecurityCategoryCount()
		{
			return FSecurityCategories.Count;
		}


		protected internal byte[] FPolicyID;
		protected internal TElACClassList FClassList;
		protected internal ArrayList FSecurityCategories;

		public TElACClearance() : base()
		{
			FClassList = new TElACClassList();
			FPolicyID = SBUtils.__Global.EmptyArray();
			FSecurityCategories = new ArrayList();
		}


		public override void Destroy()
		{
			int i;
			object Obj;

			for (i = 0; i <= FSecurityCategories.Count - 1; i++)
				(FSecurityCategories[i] as TElACSecurityCategory).Free();
			Obj = FClassList;
			SBUtils.__Global.FreeAndNil(ref Obj); FClassList = null;
			Obj = FSecurityCategories;
			SBUtils.__Global.FreeAndNil(ref Obj); FSecurityCategories = null;
			SBUtils.__Global.ReleaseArray(ref FPolicyID);

			base.Destroy();
		}


		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag SecurityCategoryTag;
			TElASN1ConstrainedTag CategoryTag;
			TElASN1SimpleTag SimpleTag;
			TElACSecurityCategory SecurityCategory;
			int i;

			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			// Expects two or three fields: a primitive [0] policy ID, a primitive [1] class list,
			// and an optional SET of security categories.
			if ((Tag.Count != 2) && (Tag.Count != 3))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			SimpleTag = Tag.GetField(0) as TElASN1SimpleTag;
			if (!SimpleTag.CheckType(SB_ASN1_A0_PRIMITIVE, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FPolicyID = SimpleTag.Content;
			SimpleTag = Tag.GetField(1) as TElASN1SimpleTag;
			if (!SimpleTag.CheckType(SB_ASN1_A1_PRIMITIVE, false))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			FClassList.LoadFromTag(SimpleTag);
			if (Tag.Count == 3)
			{
				SecurityCategoryTag = Tag.GetField(2) as TElASN1ConstrainedTag;
				if (!SecurityCategoryTag.CheckType(SB_ASN1_SET, true))
					throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
				// Categories are appended to the existing list. A failing category is freed before
				// rethrowing.
				for (i = 0; i <= SecurityCategoryTag.Count - 1; i++)
				{
					CategoryTag = SecurityCategoryTag.GetField(i) as TElASN1ConstrainedTag;
					SecurityCategory = new TElACSecurityCategory();
					try
					{
						SecurityCategory.LoadFromTag(CategoryTag);
						FSecurityCategories.Add(SecurityCategory);
					}
					catch
					{
						SecurityCategory.Free();
						throw;
					}
				}
			}
		}


		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag SecurityCategoriesTag;
			TElASN1ConstrainedTag SecurityCategoryTag;
			TElACSecurityCategory SecurityCategory;

			Tag.TagId = SB_ASN1_SEQUENCE;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_A0_PRIMITIVE;
			SimpleTag.Content = FPolicyID;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			// TElACClassList.SaveToTag sets BIT STRING, so the implicit [1] tag has to be applied
			// after it.
			FClassList.SaveToTag(SimpleTag);
			SimpleTag.TagId = SB_ASN1_A1_PRIMITIVE;
			// The SET of security categories is written only when it is non-empty, matching the
			// optional third field that LoadFromTag reads.
			if (FSecurityCategories.Count > 0)
			{
				SecurityCategoriesTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				SecurityCategoriesTag.TagId = SB_ASN1_SET;
				for (i = 0; i <= FSecurityCategories.Count - 1; i++)
				{
					SecurityCategoryTag = SecurityCategoriesTag.GetField(SecurityCategoriesTag.AddField(true)) as TElASN1ConstrainedTag;
					SecurityCategory = FSecurityCategories[i] as TElACSecurityCategory;
					SecurityCategory.SaveToTag(SecurityCategoryTag);
				}
			}
		}


		/// <summary>
		/// The added category becomes owned and is freed in Destroy.
		/// </summary>
		public int AddSecurityCategory(TElACSecurityCategory Value)
		{
			return FSecurityCategories.Add(Value);
		}


		/// <summary>
		/// Removes without freeing the category; out-of-range indices are ignored.
		/// </summary>
		public void RemoveSecurityCategory(int Index)
		{
			if ((Index >= 0) && (Index < FSecurityCategories.Count))
				FSecurityCategories.RemoveAt(Index);
		}


		public byte[] PolicyID
		{
			get { return FPolicyID; }
			set { FPolicyID = value; }
		}


		public TElACClassList ClassList
		{
			get { return FClassList; }
		}


		[IndexerName("SecurityCategories")]
		public TElACSecurityCategory this[int Index]
		{
			get { return GetSecurityCategory(Index); }
		}


		public int SecurityCategoriesCount
		{
			get { return GetSecurityCategoryCount(); }
		}


	}


	/// <summary>
	/// Role syntax: an optional role authority (general names) and a mandatory role name.
	/// FRoleAuthority stays null until it is loaded or assigned.
	/// </summary>
	public class TElACRoleSyntax : TSBDisposableBase
	{
		protected internal TElGeneralNames FRoleAuthority;
		protected internal TElGeneralName FRoleName;

		public TElACRoleSyntax() : base()
		{
			FRoleName = new TElGeneralName();
		}


		public override void Destroy()
		{
			object Obj;

			Obj = FRoleName;
			SBUtils.__Global.FreeAndNil(ref Obj); FRoleName = null;
			Obj = FRoleAuthority;
			SBUtils.__Global.FreeAndNil(ref Obj); FRoleAuthority = null;

			base.Destroy();
		}


		/// <summary>
		/// Accepts one or two fields, each either in the primitive implicit form ([0]/[1]
		/// primitive) or in a constructed [0]/[1] wrapper holding exactly one child. [0] fills the
		/// authority and [1] fills the role name. Any other tag, or the absence of a role name,
		/// raises the format error.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag ConstrainedTag, ConstrainedTag2;
			int i;
			bool NameRead;
			object Obj;

			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			if ((Tag.Count != 1) && (Tag.Count != 2))
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			NameRead = false;
			for (i = 0; i <= Tag.Count - 1; i++)
			{
				ConstrainedTag = Tag.GetField(i) as TElASN1ConstrainedTag;
				if (ConstrainedTag.TagId == SB_ASN1_A0_PRIMITIVE)
				{
					// When the authority fails to load, the newly created object is freed and the
					// field is set to null before throwing.
					FRoleAuthority = new TElGeneralNames();
					if (!FRoleAuthority.LoadFromTag(ConstrainedTag, false))
					{
						Obj = FRoleAuthority;
						SBUtils.__Global.FreeAndNil(ref Obj); FRoleAuthority = null;
						throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
					}
				}
				else
					if (ConstrainedTag.TagId == SB_ASN1_A1_PRIMITIVE)
					{
						NameRead = FRoleName.LoadFromTag(ConstrainedTag);
						if (!NameRead)
							throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
					}
					else
						if (ConstrainedTag.TagId == SB_ASN1_A0)
						{
							if (ConstrainedTag.Count != 1)
								throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
							ConstrainedTag2 = ConstrainedTag.GetField(0) as TElASN1ConstrainedTag;
							FRoleAuthority = new TElGeneralNames();
							if (!FRoleAuthority.LoadFromTag(ConstrainedTag2, false))
							{
								Obj = FRoleAuthority;
								SBUtils.__Global.FreeAndNil(ref Obj); FRoleAuthority = null;
								throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
							}
						}
						else
							if (ConstrainedTag.TagId == SB_ASN1_A1)
							{
								if (ConstrainedTag.Count != 1)
									throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
								ConstrainedTag2 = ConstrainedTag.GetField(0) as TElASN1ConstrainedTag;
								NameRead = FRoleName.LoadFromTag(ConstrainedTag2);
								if (!NameRead)
									throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
							}
							else
								throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
			}
			// NameRead is true only after a role name loads, so an input holding only an authority
			// is rejected here.
			if (!NameRead)
				throw new EElAttrCertificateError(37377, "Wrong attribute certificate format");
		}


		/// <summary>
		/// Always writes in the primitive implicit form. Each tag is applied after the child's own
		/// SaveToTag, which would otherwise set its own tag over it.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			TElASN1ConstrainedTag ConstrainedTag;
			TElASN1SimpleTag SimpleTag;

			Tag.TagId = SB_ASN1_SEQUENCE;
			if (FRoleAuthority != null)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				FRoleAuthority.SaveToTag(ConstrainedTag);
				ConstrainedTag.TagId = SB_ASN1_A0_PRIMITIVE;
			}
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			FRoleName.SaveToTag(SimpleTag);
			SimpleTag.TagId = SB_ASN1_A1_PRIMITIVE;
		}


		/// <summary>
		/// An assigned authority is freed in Destroy along with the role name.
		/// </summary>
		public TElGeneralNames RoleAuthority
		{
			get { return FRoleAuthority; }
			set { FRoleAuthority = value; }
		}


		public TElGeneralName RoleName
		{
			get { return FRoleName; }
		}
	}
}
