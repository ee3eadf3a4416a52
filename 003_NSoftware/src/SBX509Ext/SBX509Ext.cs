/*
 * Holds typed X.509 certificate extensions: authority key identifier, key usage, private key usage
 * period, policy mappings and subject/issuer alternative names, plus plain value holders for name
 * forms and policy qualifiers. Each extension class overrides the TElCustomExtension hooks.
 * SetValue passes the raw bytes to the base class, then parses them with a TElASN1ConstrainedTag
 * that is freed in a finally block. It requires exactly one top-level element and calls
 * RaiseInvalidExtensionError otherwise. The authority key identifier and alternative name classes
 * also override GetValue. It returns a clone of a held raw encoding, or re-encodes the typed
 * fields when none is held. Owned child objects are released through FreeAndNil in Clear and
 * Destroy.
 */
using System;
using System.Collections.Generic;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBTypes;
using SBConstants;
using SBBaseClasses;
using SBLists;
using System.Runtime.CompilerServices;
using SBX509;
namespace SBX509Ext
{
	#region Interface

	/// <summary>
	/// Parses/produces the Authority Key Identifier extension.
	/// </summary>
	public class TElAuthorityKeyIdentifierExtension : TElCustomExtension
	{
		/// <summary>
		/// Content of the keyIdentifier field. SetValue fills it from either an implicit [0]
		/// primitive element or a [0] constructed element that wraps an OCTET STRING.
		/// </summary>
		protected internal byte[] FKeyIdentifier;
		/// <summary>
		/// Owned by this extension. It is created in the constructor and again in Clear, and freed
		/// in Clear and Destroy, so it is non-null between construction and Destroy.
		/// </summary>
		protected internal TElGeneralNames FAuthorityCertIssuer;
		protected internal byte[] FAuthorityCertSerial;

		protected internal override void Clear()
		{
			SBUtils.__Global.SetLength(ref FKeyIdentifier, 0);
			SBUtils.__Global.SetLength(ref FAuthorityCertSerial, 0);
			// The issuer list is freed and replaced by a new empty instance. A reference taken
			// earlier from AuthorityCertIssuer therefore no longer refers to this extension's
			// list.
			object Obj; Obj = FAuthorityCertIssuer; SBUtils.__Global.FreeAndNil(ref Obj); FAuthorityCertIssuer = (TElGeneralNames)Obj;
			FAuthorityCertIssuer = new TElGeneralNames();
		}

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER;
			return Result;
		}

		/// <summary>
		/// Left empty, so assigning an OID has no effect and GetOID keeps returning the fixed
		/// authority key identifier OID.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag FromTag = null;
			TElASN1ConstrainedTag AKI = default(TElASN1ConstrainedTag);
			int i = 0;
			base.SetValue(Value);
			FromTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FromTag.LoadFromBuffer(Value))
				{
					// The payload must be exactly one SEQUENCE (tag 0x30). Anything else, or a
					// buffer that fails to load, raises the invalid-extension error.
					if ((FromTag.Count == 1) && ((TElASN1CustomTag)FromTag.GetField(0)).CheckType(48, true))
					{
						AKI = ((TElASN1ConstrainedTag)FromTag.GetField(0));
						// i walks the optional fields in their fixed order [0], [1], [2]. A field
						// that is present advances i, and a missing one leaves it unchanged.
						// Example: a SEQUENCE holding only a [2] serial fails the first two checks
						// at index 0 and matches the third at index 0.
						i = 0;
						if ((AKI.Count > i) && ((TElASN1CustomTag)AKI.GetField(i)).CheckType(128, false))
						{
							FKeyIdentifier = ((TElASN1SimpleTag)AKI.GetField(i)).Content;
							i++;
						}
						else if (AKI.Count > i && ((TElASN1ConstrainedTag)AKI.GetField(i)).CheckType(160, true))
						{
							// In the constructed [0] form, the key identifier is taken only when
							// the first child is an OCTET STRING (tag 4). i advances even when
							// that check fails.
							if (((TElASN1ConstrainedTag)AKI.GetField(i)).Count > 0 && ((TElASN1ConstrainedTag)AKI.GetField(i)).GetField(0).CheckType(4, false)) FKeyIdentifier = ((TElASN1SimpleTag)((TElASN1ConstrainedTag)AKI.GetField(i)).GetField(0)).Content;
							i++;
						}
						if ((AKI.Count > i) && ((TElASN1ConstrainedTag)AKI.GetField(i)).CheckType(161, true))
						{
							// Tag 161 is [1] constructed (authorityCertIssuer). It is loaded into
							// the existing issuer list rather than a new one.
							FAuthorityCertIssuer.LoadFromTag((TElASN1ConstrainedTag)AKI.GetField(i), true);
							i++;
						}
						if ((AKI.Count > i) && ((TElASN1CustomTag)AKI.GetField(i)).CheckType(130, false))
						{
							// Tag 130 is [2] primitive (authorityCertSerialNumber). It is the last
							// field checked, so i is not advanced.
							FAuthorityCertSerial = SBUtils.__Global.CloneArray(((TElASN1SimpleTag)AKI.GetField(i)).Content);
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				// Runs on both success and error paths, so the temporary parse tree is released
				// even when RaiseInvalidExtensionError is reached.
				object Obj; Obj = FromTag; SBUtils.__Global.FreeAndNil(ref Obj); FromTag = (TElASN1ConstrainedTag)Obj;
			}
		}

		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			int cnt = 0;
			TElASN1ConstrainedTag toSeq = null;
			TElByteArrayList subTags = null;
			// When raw bytes are held in FValue, they are returned as a clone and the typed fields
			// are not re-encoded. Property changes affect the output only while FValue is empty.
			if ((FValue != null ? FValue.Length : 0) > 0)
			{
				Result = (byte[])SBUtils.__Global.CloneArray(FValue);
			}
			else
			{
				subTags = new TElByteArrayList();
				try
				{
					Result = SBASN1.__Global.WriteOctetString(KeyIdentifier);
					// Overwrites the OCTET STRING tag byte 0x04 with 0x80, turning the element
					// into the implicitly tagged [0] keyIdentifier. This element is written first
					// and unconditionally.
					Result[0] = 128;
					subTags.Add(Result);
					// The issuer element is emitted only when the list has at least one name.
					if (AuthorityCertIssuer.Count > 0)
					{
						toSeq = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							AuthorityCertIssuer.SaveToTag(toSeq);
							cnt = 0;
							// The first call, with cnt set to 0, leaves the required size in cnt.
							// The buffer is resized and the second call writes the encoding, after
							// which the buffer is trimmed to the written length.
							toSeq.SaveToBuffer(ref Result, ref cnt);
							SBUtils.__Global.SetLength(ref Result, cnt);
							toSeq.SaveToBuffer(ref Result, ref cnt);
							SBUtils.__Global.SetLength(ref Result, cnt);
						}
						finally
						{
							object Obj; Obj = toSeq; SBUtils.__Global.FreeAndNil(ref Obj); toSeq = (TElASN1ConstrainedTag)Obj;
						}
						// The GeneralNames SEQUENCE tag 0x30 is replaced by 0xA1, making it the
						// implicitly tagged [1] authorityCertIssuer.
						Result[0] = 161;
						subTags.Add(Result);
					}
					Result = AuthorityCertSerial;
					// The serial is emitted as [2] primitive only when it is non-empty. The fields
					// end up wrapped in a single SEQUENCE in the order [0], [1], [2].
					if ((Result != null ? Result.Length : 0) != 0)
					{
						subTags.Add(SBASN1.__Global.WritePrimitive(130, Result));
					}
					Result = SBASN1.__Global.WriteListSequence(subTags);
				}
				finally
				{
					object Obj; Obj = subTags; SBUtils.__Global.FreeAndNil(ref Obj); subTags = (TElByteArrayList)Obj;
				}
			}
			return Result;
		}

		/// <summary>
		/// Both setters store the array through CloneArray, while the getters return the stored
		/// field itself.
		/// </summary>
		protected internal void SetKeyIdentifier(byte[] V)
		{
			FKeyIdentifier = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetAuthorityCertSerial(byte[] V)
		{
			FAuthorityCertSerial = SBUtils.__Global.CloneArray(V);
		}

		public TElAuthorityKeyIdentifierExtension()
		{
			FAuthorityCertIssuer = new TElGeneralNames();
		}

		public override void Destroy()
		{
			// The owned issuer list is freed before the base class tears down the rest of the
			// extension.
			object Obj; Obj = FAuthorityCertIssuer; SBUtils.__Global.FreeAndNil(ref Obj); FAuthorityCertIssuer = (TElGeneralNames)Obj;
			base.Destroy();
		}

		/// <remarks>
		/// This string property specifies the octet string being carried within the identifier.
		/// </remarks>
		public byte[] KeyIdentifier
		{
			get { return FKeyIdentifier; }
			set { SetKeyIdentifier(value); }
		}

		/// <remarks>
		/// This read-only property will point to a <see cref="TElGeneralNames"/> object that resembles the AuthorityCertIssuer field of this extension.
		/// </remarks>
		public TElGeneralNames AuthorityCertIssuer { get { return FAuthorityCertIssuer; } }

		/// <remarks>
		/// This string property specifies the serial number of the issuer's certificate being carried within the identifier.
		/// </remarks>
		public byte[] AuthorityCertSerial { get { return FAuthorityCertSerial; } set { SetAuthorityCertSerial(value); } }
	}



	/// <summary>
	/// Represents a EDI Party Name name
	/// </summary>
	public class TElEDIPartyName
	{
		internal string FNameAssigner;
		internal string FPartyName;

		public TElEDIPartyName()
		{
		}

		public string NameAssigner { get { return FNameAssigner; } set { FNameAssigner = value; } }

		public string PartyName { get { return FPartyName; } set { FPartyName = value; } }
	}

	/// <summary>
	/// Represents an OtherName name.
	/// </summary>
	public class TElOtherName
	{
		/// <summary>
		/// Both values are raw byte arrays. This class performs no encoding or OID validation on
		/// them.
		/// </summary>
		internal byte[] FOID;
		internal byte[] FValue;

		internal void SetOID(byte[] V)
		{
			FOID = SBUtils.__Global.CloneArray(V);
		}

		internal void SetValue(byte[] V)
		{
			FValue = SBUtils.__Global.CloneArray(V);
		}

		public TElOtherName()
		{
		}

		public byte[] OID { get { return FOID; } set { SetOID(value); } }

		public byte[] Value { get { return FValue; } set { SetValue(value); } }
	}

	/// <summary>
	/// Represents a permanent identifier.
	/// </summary>
	public class TElPermanentIdentifier
	{
		protected internal byte[] FPermanentIdentifier;
		protected internal byte[] FAssigner;

		protected internal void SetPermanentIdentifier(byte[] V)
		{
			FPermanentIdentifier = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetAssigner(byte[] V)
		{
			FAssigner = SBUtils.__Global.CloneArray(V);
		}

		public TElPermanentIdentifier()
		{
		}

		public byte[] PermanentIdentifier { get { return FPermanentIdentifier; } set { SetPermanentIdentifier(value); } }

		public byte[] Assigner { get { return FAssigner; } set { SetAssigner(value); } }
	}



	/// <summary>
	/// Parses/produces the key usage extension of the certificate.
	/// </summary>
	public class TElKeyUsageExtension : TElCustomExtension
	{
		/// <summary>
		/// The nine flags correspond, in declaration order, to bits 0 to 8 of the KeyUsage BIT
		/// STRING.
		/// </summary>
		protected internal bool FDigitalSignature;
		protected internal bool FNonRepudiation;
		protected internal bool FKeyEncipherment;
		protected internal bool FDataEncipherment;
		protected internal bool FKeyAgreement;
		protected internal bool FKeyCertSign;
		protected internal bool FCRLSign;
		protected internal bool FEncipherOnly;
		protected internal bool FDecipherOnly;

		protected internal override void Clear()
		{
			FDigitalSignature = false;
			FNonRepudiation = false;
			FKeyEncipherment = false;
			FDataEncipherment = false;
			FKeyAgreement = false;
			FKeyCertSign = false;
			FCRLSign = false;
			FEncipherOnly = false;
			FDecipherOnly = false;
		}

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])__Global.SB_CERT_OID_KEY_USAGE;
			return Result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag FromTag = null;
			int Count = 0;
			byte[] Bits = null;
			SBUtils.__Global.SetLength(ref Bits, 0);
			base.SetValue(Value);
			FromTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FromTag.LoadFromBuffer(Value))
				{
					// The single top-level element must be a BIT STRING (tag 3).
					if ((FromTag.Count == 1) && ((TElASN1CustomTag)FromTag.GetField(0)).CheckType(3, false))
					{
						Bits = ((TElASN1SimpleTag)FromTag.GetField(0)).Content;
						Count = ((Bits != null) ? (Bits.Length) : (0));
						// The first content byte of a DER BIT STRING is the unused-bits count, so
						// the flags start at Bits[1] with bit 0 as the most significant bit.
						// Example: content {0x05, 0xA0} gives 0xA0 = 0x80 | 0x20, so
						// DigitalSignature and KeyEncipherment are true and the other flags in
						// that byte are false.
						if (Count >= 2)
						{
							FDigitalSignature = ((Bits[1] & 0x80) == 0x80);
							FNonRepudiation = ((Bits[1] & 0x40) == 0x40);
							FKeyEncipherment = ((Bits[1] & 0x20) == 0x20);
							FDataEncipherment = ((Bits[1] & 0x10) == 0x10);
							FKeyAgreement = ((Bits[1] & 8) == 8);
							FKeyCertSign = ((Bits[1] & 4) == 4);
							FCRLSign = ((Bits[1] & 2) == 2);
							FEncipherOnly = ((Bits[1] & 1) == 1);
						}
						// decipherOnly is bit 8, the top bit of the second flag byte. With only
						// two content bytes this method leaves DecipherOnly as it was. With fewer
						// than two bytes it assigns no flag at all.
						if (Count >= 3)
						{
							FDecipherOnly = ((Bits[2] & 0x80) == 0x80);
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object Obj; Obj = FromTag; SBUtils.__Global.FreeAndNil(ref Obj); FromTag = (TElASN1ConstrainedTag)Obj;
			}
		}

		public bool DigitalSignature { get { return FDigitalSignature; } set { FDigitalSignature = value; } }
		public bool NonRepudiation { get { return FNonRepudiation; } set { FNonRepudiation = value; } }
		public bool KeyEncipherment { get { return FKeyEncipherment; } set { FKeyEncipherment = value; } }
		public bool DataEncipherment { get { return FDataEncipherment; } set { FDataEncipherment = value; } }
		public bool KeyAgreement { get { return FKeyAgreement; } set { FKeyAgreement = value; } }
		public bool KeyCertSign { get { return FKeyCertSign; } set { FKeyCertSign = value; } }
		public bool CRLSign { get { return FCRLSign; } set { FCRLSign = value; } }
		public bool EncipherOnly { get { return FEncipherOnly; } set { FEncipherOnly = value; } }
		public bool DecipherOnly { get { return FDecipherOnly; } set { FDecipherOnly = value; } }
	}

	/// <summary>
	/// Parses/produces the private key usage period extension of the certificate.
	/// </summary>
	public class TElPrivateKeyUsagePeriodExtension : TElCustomExtension
	{
		protected internal DateTime FNotBefore;
		protected internal DateTime FNotAfter;

		protected internal override void Clear()
		{
			// Clear widens the period to the full DateTime range. A bound that SetValue does not
			// find keeps this value unless something else assigns it.
			FNotBefore = DateTime.MinValue;
			FNotAfter = DateTime.MaxValue;
		}

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD;
			return Result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag FromTag = null;
			TElASN1ConstrainedTag PKUP = default(TElASN1ConstrainedTag);
			int i = 0;
			base.SetValue(Value);
			FromTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FromTag.LoadFromBuffer(Value))
				{
					if ((FromTag.Count == 1) && ((TElASN1CustomTag)FromTag.GetField(0)).CheckType(48, true))
					{
						PKUP = ((TElASN1ConstrainedTag)FromTag.GetField(0));
						i = 0;
						// notBefore is an implicit [0] primitive (0x80) GeneralizedTime. Its
						// content bytes are turned into a string and parsed by
						// GeneralizedTimeToDateTime.
						if ((PKUP.Count > i) && ((TElASN1CustomTag)PKUP.GetField(i)).CheckType(128, false))
						{
							FNotBefore = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)PKUP.GetField(i)).Content));
							i++;
						}
						// notAfter is [1] primitive (0x81). Because i advances only when notBefore
						// was present, a lone notAfter at index 0 is still found.
						if ((PKUP.Count > i) && ((TElASN1CustomTag)PKUP.GetField(i)).CheckType(129, false))
						{
							FNotAfter = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)PKUP.GetField(i)).Content));
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object Obj; Obj = FromTag; SBUtils.__Global.FreeAndNil(ref Obj); FromTag = (TElASN1ConstrainedTag)Obj;
			}
		}

		public System.DateTime NotBefore { get { return FNotBefore; } set { FNotBefore = value; } }
		public System.DateTime NotAfter { get { return FNotAfter; } set { FNotAfter = value; } }
	}



	/// <summary>
	/// Holds one policy qualifier, either a CPS URI string or a user notice. The user notice object
	/// is created in the constructor and freed in Destroy, so the read-only UserNotice property is
	/// non-null until then.
	/// </summary>
	public class TElSinglePolicyQualifier : TSBDisposableBase
	{
		protected internal string FCPSURI;
		protected internal TElUserNotice FUserNotice;

		public TElSinglePolicyQualifier()
		{
			FUserNotice = new TElUserNotice();
		}

		public override void Destroy()
		{
			object Obj; Obj = FUserNotice; SBUtils.__Global.FreeAndNil(ref Obj); FUserNotice = (TElUserNotice)Obj;
			SBUtils.__Global.ReleaseString(ref  FCPSURI);
			base.Destroy();
		}

		public string CPSURI { get { return FCPSURI; } set { FCPSURI = value; } }
		public TElUserNotice UserNotice { get { return FUserNotice; } }
	}

	/// <summary>
	/// Represents a user notice policy qualifier.
	/// </summary>
	public class TElUserNotice : IDisposable, IElDisposalTarget
	{
		protected internal string FOrganization;
		/// <summary>
		/// Notice numbers are stored as a plain int array. A null array counts as zero entries.
		/// </summary>
		protected internal int[] FNoticeNumbers;
		protected internal string FExplicitText;
		protected internal TElDisposalHelper FDisposalHelper;

		protected internal int GetNoticeNumbersCount()
		{
			int[] Numbers = FNoticeNumbers;
			int Result = (Numbers != null ? Numbers.Length : 0);
			return Result;
		}

		protected internal void SetNoticeNumbersCount(int Value)
		{
			// Resizes the array through SetLength. The count set here is the upper limit checked
			// by the indexer.
			SBUtils.__Global.SetLength(ref FNoticeNumbers, Value);
		}

		/// <summary>
		/// used to obtain NoticeNumbers[Index] the notice number by index
		/// </summary>
		/// <remarks>
		/// Call the <see cref="GetNoticeNumbersCount"/> method to find the number of notice numbers
		/// present in the structure.<br/>
		/// If the index is not less than the number of notice numbers, an
		/// <see cref="EElCertificateError"/> is raised.
		/// </remarks>
		/// <param name="Index">A zero-based index into the array of notice numbers.</param>
		/// <returns>Returns the value of the specified notice number.</returns>
		public int GetNoticeNumbers(int Index)
		{
			int Result;
			int Number;
			// A null array gives a length of 0, so on an empty notice any index from 0 up raises
			// EElCertificateError.
			if (Index >= ((FNoticeNumbers != null)? FNoticeNumbers.Length : 0)) throw new EElCertificateError("List index out of bounds");
			Number = FNoticeNumbers[Index];
			Result = Number;
			return Result;
		}

		/// <summary>
		/// used to assign NoticeNumbers[Index] the notice number by index
		/// </summary>
		/// <remarks>
		/// If the index is not less than the number of notice numbers, an
		/// <see cref="EElCertificateError"/> is raised and the value is not stored.
		/// </remarks>
		/// <param name="Index">A zero-based index into the array of notice numbers.</param>
		/// <param name="Value">Specifies the value to assign to the specified notice number.</param>
		public void SetNoticeNumbers(int Index, int Value)
		{
			if (Index >= ((FNoticeNumbers != null) ? FNoticeNumbers.Length : 0)) throw new EElCertificateError("List index out of bounds");
			FNoticeNumbers[Index] = Value;
		}

		public TElUserNotice()
		{
			FDisposalHelper = new TElDisposalHelper();
		}

		public virtual void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref  FOrganization);
			SBUtils.__Global.ReleaseArray(ref  FNoticeNumbers);
			SBUtils.__Global.ReleaseString(ref  FExplicitText);
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		public string Organization
		{
			get { return FOrganization; }
			set { FOrganization = value; }
		}

		[System.Runtime.CompilerServices.IndexerName("NoticeNumbers")]
		public int this[int Index]
		{
			get 
			{
				return GetNoticeNumbers(Index);
			}
			set
			{
				SetNoticeNumbers(Index, value);
			}
		}

		public int NoticeNumbersCount
		{
			get
			{
				return GetNoticeNumbersCount();
			}
			set
			{
				SetNoticeNumbersCount(value);
			}
		}

		public string ExplicitText
		{
			get { return FExplicitText; }
			set { FExplicitText = value; }
		}
	}



	/// <summary>
	/// Parses/produces the policy mapping extension.
	/// </summary>
	public class TElPolicyMappingsExtension : TElCustomExtension
	{
		/// <summary>
		/// Holds TElPolicyMapping objects owned by this extension. ClearList, SetCount, Remove and
		/// Destroy free each item they take out of the list.
		/// </summary>
		protected internal ArrayList FList;

		protected internal void ClearList()
		{
			TElPolicyMapping P = null;
			while (FList.Count > 0)
			{
				// Items are freed and removed from the end until the list is empty.
				object Obj; Obj = (P = FList[FList.Count - 1] as TElPolicyMapping); SBUtils.__Global.FreeAndNil(ref Obj); P = (TElPolicyMapping)Obj;
				FList.RemoveAt(FList.Count - 1);
			}
		}

		protected internal override void Clear()
		{
			ClearList();
		}

		protected internal int GetCount()
		{
			int Result = FList.Count;
			return Result;
		}

		protected internal void SetCount(int Value)
		{
			TElPolicyMapping P = null;
			// Shrinking frees the trailing mappings. Growing appends new empty TElPolicyMapping
			// objects, whose OIDs stay unset until assigned.
			if (Value < FList.Count)
			{
				while (FList.Count > Value)
				{
					P = FList[FList.Count - 1] as TElPolicyMapping;
					FList.RemoveAt(FList.Count - 1);
					object Obj; Obj = P; SBUtils.__Global.FreeAndNil(ref Obj); P = (TElPolicyMapping)Obj;
				}
			}
			else
			{
				while (FList.Count < Value)
				{
					FList.Add(new TElPolicyMapping());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] Result = (byte[])__Global.SB_CERT_OID_POLICY_MAPPINGS;
			return Result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag FromTag = null;
			TElASN1ConstrainedTag PM = null;
			TElASN1ConstrainedTag M = null;
			int m = 0;
			base.SetValue(Value);
			FromTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FromTag.LoadFromBuffer(Value))
				{
					if ((FromTag.Count == 1) && ((TElASN1CustomTag)FromTag.GetField(0)).CheckType(48, true))
					{
						PM = ((TElASN1ConstrainedTag)FromTag.GetField(0));
						// LastIndex is -1 for an empty outer SEQUENCE. The m <= LastIndex guard
						// then skips the loop, and no mapping is added.
						int LastIndex = PM.Count - 1;
						m = 0;
						if (m <= LastIndex)
						{
							for (;;)
							{
								{
									if (PM.GetField(m).CheckType(48, true))
									{
										M = ((TElASN1ConstrainedTag)PM.GetField(m));
										// Each mapping must be a SEQUENCE of exactly two OBJECT
										// IDENTIFIERs (tag 6): issuerDomainPolicy first, then
										// subjectDomainPolicy.
										if (M.Count == 2 && M.GetField(0).CheckType(6, false) && M.GetField(1).CheckType(6, false))
										{
											// Setting Count one higher appends a new empty mapping
											// through SetCount, which is then filled at NewIndex.
											// Mappings are therefore appended after whatever
											// entries Count already held.
											int NewIndex = Count;
											Count = NewIndex + 1;
											((TElPolicyMapping)this[NewIndex]).IssuerDomainPolicy = ((TElASN1SimpleTag)M.GetField(0)).Content;
											((TElPolicyMapping)this[NewIndex]).SubjectDomainPolicy = ((TElASN1SimpleTag)M.GetField(1)).Content;
										}
										else
										{
											RaiseInvalidExtensionError();
										}
									}
									else
									{
										RaiseInvalidExtensionError();
									}
								}
								// The loop runs for m = 0 through LastIndex inclusive. Example:
								// three mappings give LastIndex 2, and the body runs for m = 0, 1
								// and 2 before the break.
								if (m == LastIndex) break;
								m++;
							}
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object Obj; Obj = FromTag; SBUtils.__Global.FreeAndNil(ref Obj); FromTag = (TElASN1ConstrainedTag)Obj;
			}
		}

		/// <summary>
		/// used to obtain an item at the specified index
		/// </summary>
		/// <param name="Index">A zero-based index.</param>
		/// <returns>Returns <see cref="TElPolicyMapping"/> class describing the object.</returns>
		public TElPolicyMapping GetPolicies(int Index)
		{
			// The index goes straight to the ArrayList, so an index outside 0 to Count-1 raises
			// the ArrayList's out-of-range exception.
			TElPolicyMapping Result = FList[Index] as TElPolicyMapping;
			return Result;
		}

		public TElPolicyMappingsExtension()
		{
			FList = new ArrayList();
		}

		public override void Destroy()
		{
			ClearList();
			// Mappings are freed before the list itself.
			object Obj; Obj = FList; SBUtils.__Global.FreeAndNil(ref Obj); FList = (ArrayList)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Removes an item at the specified index.
		/// </summary>
		/// <param name="Index">A zero-based index.</param>
		public void Remove(int Index)
		{
			// The mapping is freed and then removed, so later items shift down by one index.
			TElPolicyMapping P = FList[Index] as TElPolicyMapping;
			object Obj; Obj = P; SBUtils.__Global.FreeAndNil(ref Obj); P = (TElPolicyMapping)Obj;
			FList.RemoveAt(Index);
		}

		/// <remarks>
		/// This property returns the count of items in the extension. One item is an instance of class <see cref="TElPolicyMapping"/> that represents a pair of
		/// issuerDomainPolicy and subjectDomainPolicy OIDs.
		/// </remarks>
		public int Count
		{
			get 
			{
				return GetCount();
			}
			set
			{
				SetCount(value);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Policies")]
		public TElPolicyMapping this[int Index]
		{
			get 
			{
				return GetPolicies(Index);
			}
		}
	}

	/// <summary>
	/// Represents a PolicyMapping object that stores a pair of policy OIDs. See RFC 5280.
	/// </summary>
	public class TElPolicyMapping : IDisposable, IElDisposalTarget
	{
		/// <summary>
		/// Both OIDs are held as raw encoded content bytes. The setters store them through
		/// CloneArray.
		/// </summary>
		protected internal byte[] FIssuerDomainPolicy;
		protected internal byte[] FSubjectDomainPolicy;
		protected internal TElDisposalHelper FDisposalHelper;

		protected internal void SetIssuerDomainPolicy(byte[] V)
		{
			FIssuerDomainPolicy = SBUtils.__Global.CloneArray(V);
		}

		protected internal void SetSubjectDomainPolicy(byte[] V)
		{
			FSubjectDomainPolicy = SBUtils.__Global.CloneArray(V);
		}

		public TElPolicyMapping()
		{
			FDisposalHelper = new TElDisposalHelper();
		}

		public virtual void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref  FIssuerDomainPolicy, ref  FSubjectDomainPolicy);
		}

		public void Dispose()
		{
			FDisposalHelper.DisposeOfMe(this, true);
		}

		/// <remarks>
		/// This property contains an OID representing an issuerDomainPolicy (a "from" policy).
		/// </remarks>
		public byte[] IssuerDomainPolicy { get { return FIssuerDomainPolicy; } set { SetIssuerDomainPolicy(value); } }

		/// <remarks>
		/// This property contains an OID representing a subjectDomainPolicy (a "to" policy).
		/// </remarks>
		public byte[] SubjectDomainPolicy { get { return FSubjectDomainPolicy; } set { SetSubjectDomainPolicy(value); } }
	}



	/// <summary>
	/// Parses/produces the subject/ issuer alternative name extension.
	/// </summary>
	public class TElAlternativeNameExtension : TElCustomExtension
	{
		/// <summary>
		/// Owned GeneralNames list. Clear replaces it with a new empty instance, and Destroy frees
		/// it.
		/// </summary>
		protected internal TElGeneralNames FContent;
		/// <summary>
		/// Chosen in the constructor. It selects the default OID when no OID has been assigned.
		/// </summary>
		protected internal bool FIssuerAltName;

		protected internal override void Clear()
		{
			object Obj; Obj = FContent; SBUtils.__Global.FreeAndNil(ref Obj); FContent = (TElGeneralNames)Obj;
			FContent = new TElGeneralNames();
		}

		protected internal override byte[] GetOID()
		{
			byte[] Result;
			// An OID accepted by SetOID takes precedence. Otherwise the default follows
			// FIssuerAltName.
			if ((FOID != null ? FOID.Length : 0) > 0)
			{
				Result = (byte[])SBUtils.__Global.CloneArray(FOID);
			}
			else if (FIssuerAltName)
			{
				Result = (byte[])__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME;
			}
			else
			{
				Result = (byte[])__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME;
			}
			return Result;
		}

		protected internal override void SetOID(byte[] Value)
		{
			// Only the subject or issuer alternative name OID is stored. Any other value leaves
			// FOID unchanged.
			if (SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME)
				|| SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME)) 
				FOID = SBUtils.__Global.CloneArray(Value); 
		}

		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag FromTag = null;
			base.SetValue(Value);
			FromTag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FromTag.LoadFromBuffer(Value))
				{
					if ((FromTag.Count == 1) && ((TElASN1CustomTag)FromTag.GetField(0)).CheckType(48, true))
					{
						// The top-level element must be a single SEQUENCE, which is loaded as the
						// GeneralNames list itself.
						FContent.LoadFromTag((TElASN1ConstrainedTag)FromTag.GetField(0), false);
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
			finally
			{
				object Obj; Obj = FromTag; SBUtils.__Global.FreeAndNil(ref Obj); FromTag = (TElASN1ConstrainedTag)Obj;
			}
		}

		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			TElASN1ConstrainedTag toTag = null;
			int cnt = 0;
			// As in the authority key identifier, a held raw encoding is returned as a clone, and
			// FContent is encoded only when FValue is empty.
			if ((FValue != null ? FValue.Length : 0) > 0)
			{
				Result = (byte[])SBUtils.__Global.CloneArray(FValue);
			}
			else
			{
				toTag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					FContent.SaveToTag(toTag);
					cnt = 0;
					// Same two-pass pattern: the first call reports the required size in cnt, and
					// the second call writes into the resized buffer. The GeneralNames SEQUENCE is
					// returned without retagging.
					toTag.SaveToBuffer(ref Result, ref cnt);
					SBUtils.__Global.SetLength(ref Result, cnt);
					toTag.SaveToBuffer(ref Result, ref cnt);
					SBUtils.__Global.SetLength(ref Result, cnt);
				}
				finally
				{
					object Obj; Obj = toTag; SBUtils.__Global.FreeAndNil(ref Obj); toTag = (TElASN1ConstrainedTag)Obj;
				}
			}
			return Result;
		}

		public TElAlternativeNameExtension(bool IssuerAltName)
		{
			FContent = new TElGeneralNames();
			FIssuerAltName = IssuerAltName;
		}

		public override void Destroy()
		{
			object Obj; Obj = FContent; SBUtils.__Global.FreeAndNil(ref Obj); FContent = (TElGeneralNames)Obj;
			base.Destroy();
		}

		public TElGeneralNames Content { get { return FContent; } }
	}
	#endregion
}
