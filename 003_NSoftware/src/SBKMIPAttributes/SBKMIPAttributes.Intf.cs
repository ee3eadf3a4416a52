/*
 * Maps several KMIP attribute kinds (name, domain parameters, certificate identifier, digest,
 * usage limits, revocation reason) to and from TElKMIPNode trees, each class subclassing
 * TElKMIPAttribute. Every class follows the same cycle: Clear resets its fields, IsSet decides
 * whether the required fields are present, SaveToNode refuses to write unless IsSet holds, and
 * LoadFromNode clears, reads and then re-checks IsSet. Writing calls base.SaveToNode first and
 * then adds an Attribute Value child holding the class's own fields, or, for the revocation
 * reason, a child filled by the reason object. Reading finds the value child through
 * LoadFromBaseNode and picks fields out by tag. Assign copies from another instance of the same
 * class only, after base.Assign has run.
 */
using System;

using SBKMIPConstants;
using SBKMIPUtils;
using SBKMIPEncoding;
using SBKMIPEncodingCommon;



namespace SBKMIPAttributes 
{
	/// <summary>
	/// Holds a name string together with a name type; the type is limited to the two name-type
	/// constants accepted by SetNameType.
	/// </summary>
	public class TElKMIPNameAttribute : TElKMIPAttribute 
	{
		
		/// <summary>
		/// Empty after Clear, and IsSet treats an empty string as not set.
		/// </summary>
		protected internal String FNameValue;
		
		/// <summary>
		/// Zero after Clear, which IsSet reads as unset, because no accepted name-type constant is
		/// reached through this field until SetNameType runs.
		/// </summary>
		protected internal int FNameType;

		/// <summary>
		/// Only the uninterpreted-text-string and URI constants are accepted; any other value
		/// throws and leaves the current type unchanged, so the property setter and the loader
		/// share this check.
		/// </summary>
		protected internal void SetNameType(int Value)
		{
			switch (Value)
			{
				case SBKMIPConstants.__Global.KMIP_NAME_TYPE_UNINTERPRETED_TEXT_STRING : case SBKMIPConstants.__Global.KMIP_NAME_TYPE_URI : 
					FNameType = Value;
					break;
				default:
					throw new SBKMIPConstants.EElKMIPError("Unknown Name Type");
			}
		}

		/// <summary>
		/// Runs base.Clear first so base state is reset before the name fields go back to their
		/// unset values.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FNameType = 0;
			FNameValue = "";
		}

		/// <summary>
		/// Clear runs before FName is assigned, so whatever base.Clear resets cannot wipe the name
		/// written here. FMultiple marks this attribute kind as one that may occur more than once.
		/// </summary>
		public TElKMIPNameAttribute()
		{
			Clear();
			FName = "Name";
			FMultiple = true;
		}

		/// <summary>
		/// The chained parameterless constructor has already cleared the state and set FName, so
		/// only the value, the validated type and the base field FIndex are filled in here. An
		/// unknown NameType throws from the constructor.
		/// </summary>
		public TElKMIPNameAttribute(string NameValue, int NameType, int Index = 0) : this()
		{
			TElKMIPNameAttribute self = this;

			FNameValue = NameValue;
			self.SetNameType(NameType);
			FIndex = Index;
		}

		/// <summary>
		/// Both fields must be filled: for example, NameValue "abc" with the URI type passes, but
		/// "abc" with type 0 straight after Clear fails.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && (FNameValue != "" && FNameType > 0);
			return result;
		}

		/// <summary>
		/// After the base part is written, one Attribute Value child is appended, holding a
		/// text-string Name Value and an enumeration Name Type.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			int attrValueNodeIdx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NAME_VALUE, SBKMIPConstants.__Global.SB_KMIP_FORMAT_TEXT_STRING, FNameValue));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NAME_TYPE, SBKMIPConstants.__Global.SB_KMIP_FORMAT_ENUMERATION, FNameType));
		}

		/// <summary>
		/// A node whose tag is not Attribute is rejected before any state is touched. Otherwise the
		/// object is cleared first, so a failed load leaves it partly filled rather than in its
		/// earlier state.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPNameAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				// LoadFromBaseNode returns the index of the child that holds the value; a negative
				// index is treated as a malformed attribute.
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					TElKMIPNode attrValue = ANode[baseIdx];
					// Children with other tags are ignored. If a tag appears twice, the later
					// child overwrites the earlier one.
					for (int __del_i = 0; __del_i < attrValue.ChildNodesCount; __del_i++)
					{
						int i = __del_i;
						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NAME_VALUE))
						{
							FNameValue = attrValue[i].ValueAsString;
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NAME_TYPE))
						{
							// The switch repeats the check made by SetNameType, so an unknown type
							// throws the same error on either path.
							int nameType = attrValue[i].ValueAsInteger;
							switch (nameType)
							{
								case SBKMIPConstants.__Global.KMIP_NAME_TYPE_UNINTERPRETED_TEXT_STRING : 
								case SBKMIPConstants.__Global.KMIP_NAME_TYPE_URI : 
									self.SetNameType(nameType);
									break;
								default:
									throw new SBKMIPConstants.EElKMIPError("Unknown Name Type");
							}
						}
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// Run after the loop, so a node missing either the Name Value or the Name Type
				// child fails here even though each child read on its own succeeded.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// A source of any other attribute class is rejected before base.Assign runs, so a wrong
		/// source leaves this object unchanged.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPNameAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FNameValue = (Source as TElKMIPNameAttribute).NameValue;
			// Copied into the field directly, without going through SetNameType.
			FNameType = (Source as TElKMIPNameAttribute).NameType;
		}


		/// <summary>
		/// Unlike NameType, this setter performs no check; an empty value makes IsSet false.
		/// </summary>
		public String NameValue
		{
			get { return FNameValue;}
			set { FNameValue = value;}
		}

		public int NameType
		{
			get { return FNameType;}
			set 
			{ 
				TElKMIPNameAttribute self = this;
				self.SetNameType(value);
			}
		}
	} // class TElKMIPNameAttribute
	
	
 
	/// <summary>
	/// Holds an optional Q length and an optional recommended-curve code. FReadOnly is set in the
	/// constructor, and IsSupportedObject limits the attribute to key object types.
	/// </summary>
	public class TElKMIPCryptographicDomainParametersAttribute : TElKMIPAttribute 
	{
		
		protected internal int FQLength;
		
		/// <summary>
		/// Zero means absent. SetRecommendedCurve accepts only codes from 1 to 68.
		/// </summary>
		protected internal int FRecommendedCurve;

		/// <summary>
		/// Any value is stored, including zero and negatives; SaveToNode writes the Q length only
		/// when it is positive.
		/// </summary>
		protected internal void SetQLength(int Value)
		{
			FQLength = Value;
		}

		protected internal void SetRecommendedCurve(int Value)
		{
			// For example, 68 is stored, while 0 or 69 throws and leaves the previous curve in
			// place.
			if (Value >= 1 && Value <= 68)
			{
				FRecommendedCurve = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
			}
		}

		protected internal override void Clear()
		{
			base.Clear();
			FQLength = 0;
			FRecommendedCurve = 0;
		}

		/// <summary>
		/// Clear runs before FName and FReadOnly are assigned, so base.Clear cannot reset them.
		/// </summary>
		public TElKMIPCryptographicDomainParametersAttribute()
		{
			Clear();
			FName = "Cryptographic Domain Parameters";
			FReadOnly = true;
		}

		/// <summary>
		/// Adds no condition to the base check, because both fields are optional; an instance with
		/// neither field set still passes.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet();
			return result;
		}

		/// <summary>
		/// Each field is written only when it is positive. With QLength 0 and curve 0, the
		/// Attribute Value child is still added but has no children.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			int attrValueNodeIdx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE));
			if (FQLength > 0)
			{
				ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_QLENGTH, SBKMIPConstants.__Global.SB_KMIP_FORMAT_INTEGER, FQLength));
			}

			if (FRecommendedCurve > 0)
			{
				ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, SBKMIPConstants.__Global.SB_KMIP_FORMAT_ENUMERATION, FRecommendedCurve));
			}
		}

		/// <summary>
		/// Same load sequence as the name attribute: check the tag, clear, locate the value child,
		/// read children by tag, and re-check IsSet.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPCryptographicDomainParametersAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					TElKMIPNode attrValue = ANode[baseIdx];
					for (int __del_i = 0; __del_i < attrValue.ChildNodesCount; __del_i++)
					{
						int i = __del_i;
						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_QLENGTH))
						{
							self.SetQLength(attrValue[i].ValueAsInteger);
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
						{
							int rc = attrValue[i].ValueAsInteger;
							// Out-of-range codes are rejected here before the setter repeats the
							// same check, so the error text is the same either way.
							if (rc >= 1 && rc <= 68)
							{
								self.SetRecommendedCurve(rc);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
							}
						}
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}


		/// <summary>
		/// Returns true for public, private, split and PGP keys only; every other object type
		/// returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result;
			switch (ObjectType)
			{
				case SBKMIPConstants.__Global.KMIP_OBJTYPE_PUBLIC_KEY : case SBKMIPConstants.__Global.KMIP_OBJTYPE_PRIVATE_KEY : 
					case SBKMIPConstants.__Global.KMIP_OBJTYPE_SPLIT_KEY : case SBKMIPConstants.__Global.KMIP_OBJTYPE_PGP_KEY : result = true; break;
				default:
					result = false;
					break;
			}
			return result;
		}

		/// <summary>
		/// QLength and RecommendedCurve are copied straight into the fields, without
		/// SetRecommendedCurve's range check.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCryptographicDomainParametersAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FQLength = (Source as TElKMIPCryptographicDomainParametersAttribute).QLength;
			FRecommendedCurve = (Source as TElKMIPCryptographicDomainParametersAttribute).RecommendedCurve;
		}

		public int QLength
		{
			get { return FQLength;}
			// Writes the field directly; no range check applies to Q length.
			set { FQLength = value;}
		}

		public int RecommendedCurve
		{
			get { return FRecommendedCurve;}
			set 
			{ 
				TElKMIPCryptographicDomainParametersAttribute self = this;
				self.SetRecommendedCurve(value);
			}
		}
	} // class TElKMIPCryptographicDomainParametersAttribute
	
	
 
	/// <summary>
	/// Identifies a certificate by its issuer distinguished name and serial number, both held as
	/// byte arrays.
	/// </summary>
	public class TElKMIPX509CertificateIdentifierAttribute : TElKMIPAttribute 
	{
		/// <summary>
		/// Distinguished name representing the issuer of the X.509 certificate.
		/// </summary>
		protected internal byte[] FIssuerDistinguishedName;
		/// <summary>
		/// Serial (unique) number assigned to the certificate by the issuing authority.
		/// </summary>
		protected internal byte[] FCertificateSerialNumber;

		/// <summary>
		/// Stores a clone of the array, so later changes to the caller's array do not reach this
		/// object.
		/// </summary>
		protected internal void SetIssuerDistinguishedName(byte[] Value)
		{
			FIssuerDistinguishedName = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetCertificateSerialNumber(byte[] Value)
		{
			FCertificateSerialNumber = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FIssuerDistinguishedName = SBUtils.__Global.EmptyArray();
			FCertificateSerialNumber = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Unlike the other constructors, this one does not call Clear. Fields passed as null go
		/// through CloneArray, and IsSet then reports unset unless both arrays are non-empty.
		/// </summary>
		public TElKMIPX509CertificateIdentifierAttribute(byte[] IssuerDistinguishedName = null, byte[] CertificateSerialNumber = null)
		{
			FName = "X.509 Certificate Identifier";
			FReadOnly = true;
			FIssuerDistinguishedName = SBUtils.__Global.CloneArray(IssuerDistinguishedName);
			FCertificateSerialNumber = SBUtils.__Global.CloneArray(CertificateSerialNumber);
		}

		/// <summary>
		/// Both arrays must be non-null and contain at least one byte; an empty array counts the
		/// same as a missing one.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && (FIssuerDistinguishedName != null && FIssuerDistinguishedName.Length > 0 &&
				FCertificateSerialNumber != null && FCertificateSerialNumber.Length > 0);
			return result;
		}

		/// <summary>
		/// Both arrays are written as byte strings inside a single Attribute Value child, issuer
		/// first and serial number second.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			int attrValueNodeIdx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME, SBKMIPConstants.__Global.SB_KMIP_FORMAT_BYTE_STRING, FIssuerDistinguishedName));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER, SBKMIPConstants.__Global.SB_KMIP_FORMAT_BYTE_STRING, FCertificateSerialNumber));
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPX509CertificateIdentifierAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					TElKMIPNode attrValue = ANode[baseIdx];
					for (int __del_i = 0; __del_i < attrValue.ChildNodesCount; __del_i++)
					{
						int i = __del_i;
						if (SBUtils.__Global.CompareContent(attrValue[i].TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME))
						{
							// These two assignments take the node's array directly rather than
							// going through the cloning setters used elsewhere in the class.
							FIssuerDistinguishedName = attrValue[i].ValueAsByteArray;
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER))
						{
							FCertificateSerialNumber = attrValue[i].ValueAsByteArray;
						}
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// Fails when either the issuer or the serial child was missing or empty, because
				// Clear reset both fields to empty arrays.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Only the certificate object type is supported.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result = ObjectType == SBKMIPConstants.__Global.KMIP_OBJTYPE_CERTIFICATE;
			return result;
		}

		/// <summary>
		/// Goes through the setters, so this instance gets its own clones rather than sharing the
		/// source's arrays.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			TElKMIPX509CertificateIdentifierAttribute self = this;
			if (!(Source is TElKMIPX509CertificateIdentifierAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			self.SetIssuerDistinguishedName((Source as TElKMIPX509CertificateIdentifierAttribute).IssuerDistinguishedName);
			self.SetCertificateSerialNumber((Source as TElKMIPX509CertificateIdentifierAttribute).CertificateSerialNumber);
		}


		/// <summary>
		/// The getter returns the stored array itself, and the setter stores a clone of the value
		/// it is given.
		/// </summary>
		public byte[] IssuerDistinguishedName
		{
			get { return FIssuerDistinguishedName;}
			set 
			{
				TElKMIPX509CertificateIdentifierAttribute self = this; 
				self.SetIssuerDistinguishedName(value);
			}
		}

		public byte[] CertificateSerialNumber
		{
			get { return FCertificateSerialNumber;}
			set 
			{ 
				TElKMIPX509CertificateIdentifierAttribute self = this;
				self.SetCertificateSerialNumber(value);
			}
		}
	} // class TElKMIPX509CertificateIdentifierAttribute
	
	
 
	/// <summary>
	/// Holds a hashing-algorithm code, an optional digest value and an optional key-format code.
	/// FReadOnly and FMultiple are both set, so a read-only attribute may still occur several
	/// times.
	/// </summary>
	public class TElKMIPDigestAttribute : TElKMIPAttribute 
	{
		
		protected internal int FHashingAlgorithm;
		
		protected internal byte[] FDigestValue;
		
		protected internal int FKeyFormatType;

		/// <summary>
		/// Accepts codes from 1 to 13; for example, 14 throws and leaves the stored code unchanged.
		/// </summary>
		protected internal void SetHashingAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 13)
			{
				FHashingAlgorithm = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Hashing Algorithm");
			}
		}

		protected internal void SetDigestValue(byte[] Value)
		{
			FDigestValue = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Accepts codes from 1 to 21; zero is kept only as the value Clear sets, and it means
		/// absent.
		/// </summary>
		protected internal void SetKeyFormatType(int Value)
		{
			if (Value >= 1 && Value <= 21)
			{
				FKeyFormatType = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Key Format Type");
			}
		}

		protected internal override void Clear()
		{
			base.Clear();
			FHashingAlgorithm = 0;
			FKeyFormatType = 0;
			FDigestValue = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Clear comes first, so base.Clear cannot undo the FName, FReadOnly and FMultiple values
		/// set afterwards.
		/// </summary>
		public TElKMIPDigestAttribute()
		{
			Clear();
			FName = "Digest";
			FReadOnly = true;
			FMultiple = true;
		}

		/// <summary>
		/// Both codes are checked before the digest is cloned, so invalid input throws before any
		/// field changes. Passing KeyFormatType 0 throws here, even though 0 is the absent value
		/// that SaveToNode skips.
		/// </summary>
		public TElKMIPDigestAttribute(int HashingAlgorithm, byte[] Value, int KeyFormatType, int Index = 0) : this()
		{
			TElKMIPDigestAttribute self = this;

			self.SetHashingAlgorithm(HashingAlgorithm);
			self.SetKeyFormatType(KeyFormatType);
			FDigestValue = SBUtils.__Global.CloneArray(Value);
			FIndex = Index;
		}

		/// <summary>
		/// Only the hashing algorithm is required; the digest value and the key format are
		/// optional.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && FHashingAlgorithm > 0;
			return result;
		}

		/// <summary>
		/// The hashing algorithm is always written. The digest is written only when non-empty and
		/// the key format only when positive, so an attribute with only an algorithm produces a
		/// single child.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			int attrValueNodeIdx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM, SBKMIPConstants.__Global.SB_KMIP_FORMAT_ENUMERATION, FHashingAlgorithm));
			if (FDigestValue != null && FDigestValue.Length > 0)
			{
				ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGEST_VALUE, SBKMIPConstants.__Global.SB_KMIP_FORMAT_BYTE_STRING, FDigestValue));
			}

			if (FKeyFormatType > 0)
			{
				ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_FORMAT_TYPE, SBKMIPConstants.__Global.SB_KMIP_FORMAT_ENUMERATION, FKeyFormatType));
			}
		}

		/// <summary>
		/// Follows the same load sequence. Because Clear runs first, a node without Digest Value or
		/// Key Format Type leaves those fields empty or zero instead of keeping earlier values.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPDigestAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					TElKMIPNode attrValue = ANode[baseIdx];
					for (int __del_i = 0; __del_i < attrValue.ChildNodesCount; __del_i++)
					{
						int i = __del_i;
						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM))
						{
							// Checks the 1 to 13 range before SetHashingAlgorithm checks it again,
							// so both paths throw the same error.
							int ha = attrValue[i].ValueAsInteger;
							if (ha >= 1 && ha <= 13)
							{
								self.SetHashingAlgorithm(ha);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Hashing Algorithm");
							}
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGEST_VALUE))
						{
							self.SetDigestValue(attrValue[i].ValueAsByteArray);
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName,SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_FORMAT_TYPE))
						{
							int kft = attrValue[i].ValueAsInteger;
							if (kft >= 1 && kft <= 21)
							{
								self.SetKeyFormatType(kft);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Key Format Type");
							}
						}
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// Fails only when no valid Hashing Algorithm child was read, since that is the
				// only field IsSet demands.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// The digest is cloned through SetDigestValue, while both codes are copied straight into
		/// the fields without range checks.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			TElKMIPDigestAttribute self = this;

			if (!(Source is TElKMIPDigestAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FHashingAlgorithm = (Source as TElKMIPDigestAttribute).HashingAlgorithm;
			self.SetDigestValue((Source as TElKMIPDigestAttribute).DigestValue);
			FKeyFormatType = (Source as TElKMIPDigestAttribute).KeyFormatType;
		}


		public int HashingAlgorithm
		{
			get { return FHashingAlgorithm;}
			set 
			{ 
				TElKMIPDigestAttribute self = this;
				self.SetHashingAlgorithm(value);
			}
		}

		public byte[] DigestValue
		{
			get { return FDigestValue;}
			set 
			{ 
				TElKMIPDigestAttribute self = this;
				self.SetDigestValue(value);
			}
		}

		public int KeyFormatType
		{
			get { return FKeyFormatType;}
			set 
			{ 
				TElKMIPDigestAttribute self = this;
				self.SetKeyFormatType(value);
			}
		}
	} // class TElKMIPDigestAttribute
	
	
 
	/// <summary>
	/// Holds a usage total, a usage count and a unit. Separate flags record whether the total and
	/// the count were given, so zero remains a legal value for either.
	/// </summary>
	public class TElKMIPUsageLimitsAttribute : TElKMIPAttribute 
	{
		
		protected internal long FULTotal;
		
		protected internal long FULCount;
		
		protected internal int FULUnit;
		
		/// <summary>
		/// IsSet reads this flag instead of the value, so a total of 0 that was set explicitly
		/// counts as present.
		/// </summary>
		protected internal bool FIsSetULTotal;
		
		protected internal bool FIsSetULCount;

		/// <summary>
		/// Sets the presence flag as well, so any value, including 0 or a negative number, marks
		/// the total as given.
		/// </summary>
		protected internal void SetULTotal(long Value)
		{
			FIsSetULTotal = true;
			FULTotal = Value;
		}

		protected internal void SetULCount(long Value)
		{
			FIsSetULCount = true;
			FULCount = Value;
		}

		/// <summary>
		/// Only the byte and object unit constants are accepted; anything else throws without
		/// changing the stored unit.
		/// </summary>
		protected internal void SetULUnit(int Value)
		{
			switch (Value)
			{
				case SBKMIPConstants.__Global.KMIP_USAGE_LIMIT_UNIT_BYTE : case 
					SBKMIPConstants.__Global.KMIP_USAGE_LIMIT_UNIT_OBJECT : 
					FULUnit = Value;
					break;
				default:
					throw new SBKMIPConstants.EElKMIPError("Unknown Usage Limits Unit");
			}
		}

		/// <summary>
		/// Only the presence flags and the unit are reset. The old total and count values remain in
		/// their fields but are not considered set.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FIsSetULTotal = false;
			FIsSetULCount = false;
			FULUnit = 0;
		}

		public TElKMIPUsageLimitsAttribute()
		{
			Clear();
			FName = "Usage Limits";
		}

		/// <summary>
		/// All three values are stored through their setters, so the instance passes IsSet as far
		/// as these fields go. For example, (1000, 0, KMIP_USAGE_LIMIT_UNIT_BYTE) gives a total of
		/// 1000, a count of 0 and the byte unit.
		/// </summary>
		public TElKMIPUsageLimitsAttribute(long ULTotal, long ULCount, int ULUnit) : this()
		{
			TElKMIPUsageLimitsAttribute self = this;

			self.SetULTotal(ULTotal);
			self.SetULCount(ULCount);
			self.SetULUnit(ULUnit);
		}

		/// <summary>
		/// The total and the count must have been set through their setters, and the unit must be
		/// non-zero; the numeric values themselves are not range-checked.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && (FIsSetULTotal && FIsSetULCount 
				&& FULUnit > 0);
			return result;
		}

		/// <summary>
		/// All three children are always written, the total and count as long integers and the unit
		/// as an enumeration.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			int attrValueNodeIdx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_TOTAL, SBKMIPConstants.__Global.SB_KMIP_FORMAT_LONG_INTEGER, FULTotal));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_COUNT, SBKMIPConstants.__Global.SB_KMIP_FORMAT_LONG_INTEGER, FULCount));
			ANode[attrValueNodeIdx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_UNIT, SBKMIPConstants.__Global.SB_KMIP_FORMAT_ENUMERATION, FULUnit));
		}

		/// <summary>
		/// Follows the same load sequence. The total and count go through the setters, so reading
		/// either child also marks it present.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			TElKMIPUsageLimitsAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					TElKMIPNode attrValue = ANode[baseIdx];
					for (int __del_i = 0; __del_i < attrValue.ChildNodesCount; __del_i++)
					{
						int i = __del_i;
						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_TOTAL))
						{
							self.SetULTotal(attrValue[i].ValueAsInt64);
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_COUNT))
						{
							self.SetULCount(attrValue[i].ValueAsInt64);
						}

						if (SBUtils.__Global.CompareContent(attrValue[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USAGE_LIMITS_UNIT))
						{
							int ulUnit = attrValue[i].ValueAsInteger;
							// An unknown unit throws before SetULUnit is reached; the setter would
							// reject it the same way.
							switch (ulUnit)
							{
								case SBKMIPConstants.__Global.KMIP_USAGE_LIMIT_UNIT_BYTE : case 
									SBKMIPConstants.__Global.KMIP_USAGE_LIMIT_UNIT_OBJECT : 
									self.SetULUnit(ulUnit);
									break;
								default:
									throw new SBKMIPConstants.EElKMIPError("Unknown Usage Limits Unit");
							}
						}
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// Fails when the total, the count or the unit child was missing, because Clear
				// left the flags false or the unit at 0.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Accepts the symmetric, public, private, split and PGP key types; every other object type
		/// returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result;
			switch (ObjectType)
			{
				case SBKMIPConstants.__Global.KMIP_OBJTYPE_SYMMETRIC_KEY : case 
					SBKMIPConstants.__Global.KMIP_OBJTYPE_PUBLIC_KEY : case 
					SBKMIPConstants.__Global.KMIP_OBJTYPE_PRIVATE_KEY : case 
					SBKMIPConstants.__Global.KMIP_OBJTYPE_SPLIT_KEY : case SBKMIPConstants.__Global.KMIP_OBJTYPE_PGP_KEY : 
					result = true;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		/// <summary>
		/// The presence flags are copied along with the values, so the copy passes IsSet exactly
		/// when the source does, as far as these fields go.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPUsageLimitsAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FULTotal = (Source as TElKMIPUsageLimitsAttribute).ULTotal;
			FULCount = (Source as TElKMIPUsageLimitsAttribute).ULCount;
			FULUnit = (Source as TElKMIPUsageLimitsAttribute).ULUnit;
			FIsSetULTotal = (Source as TElKMIPUsageLimitsAttribute).IsSetULTotal;
			FIsSetULCount = (Source as TElKMIPUsageLimitsAttribute).IsSetULCount;
		}


		public long ULTotal
		{
			get { return FULTotal;}
			set 
			{ 
				TElKMIPUsageLimitsAttribute self = this;
				self.SetULTotal(value);
			}
		}

		public long ULCount
		{
			get { return FULCount;}
			set 
			{ 
				TElKMIPUsageLimitsAttribute self = this;
				self.SetULCount(value);
			}
		}

		public int ULUnit
		{
			get { return FULUnit;}
			set 
			{ 
				TElKMIPUsageLimitsAttribute self = this;
				self.SetULUnit(value);
			}
		}

		/// <summary>
		/// Read-only view of the presence flag; it becomes true only through SetULTotal or Assign.
		/// </summary>
		public bool IsSetULTotal
		{
			get { return FIsSetULTotal;}
		}

		public bool IsSetULCount
		{
			get { return FIsSetULCount;}
		}
	} // class TElKMIPUsageLimitsAttribute
	
	
 
 
	/// <summary>
	/// Wraps a TElKMIPRevocationReason object that this attribute creates and later frees, and
	/// forwards the reason code and message to it.
	/// </summary>
	public class TElKMIPRevocationReasonAttribute : TElKMIPAttribute 
	{
		/// <summary>
		/// Revocation reason applied to the object.
		/// </summary>
		protected internal TElKMIPRevocationReason FRevocationReason;

		/// <summary>
		/// These accessors read and write the wrapped object, so they need FRevocationReason to
		/// exist, which is true from construction until Destroy.
		/// </summary>
		protected internal int GetReasonCode()
		{
			int result = FRevocationReason.ReasonCode;
			return result;
		}

		protected internal string GetMessage()
		{
			string result = FRevocationReason.Message;
			return result;
		}

		protected internal void SetReasonCode(int Value)
		{
			FRevocationReason.ReasonCode = Value;
		}

		protected internal void SetMessage(String Value)
		{
			FRevocationReason.Message = Value;
		}

		/// <summary>
		/// Resets the wrapped object in place rather than replacing it, so the same instance stays
		/// in use for the attribute's whole life.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			FRevocationReason.Clear();
		}

		/// <summary>
		/// Clear is not called here; it calls FRevocationReason.Clear, which would find a null
		/// reference before the object below is created.
		/// </summary>
		public TElKMIPRevocationReasonAttribute()
		{
			FName = "Revocation Reason";
			FReadOnly = true;
			FRevocationReason = new TElKMIPRevocationReason();
		}

		/// <summary>
		/// The parameterless constructor has already created the reason object, so its fields can
		/// be set directly. The reason code is stored without any check.
		/// </summary>
		public TElKMIPRevocationReasonAttribute(int ReasonCode, String Message = "") : this()
		{
			FRevocationReason.ReasonCode = ReasonCode;
			FRevocationReason.Message = Message;
		}

		/// <summary>
		/// FreeAndNil takes a ref parameter typed object, so the field is copied into an object
		/// variable, freed and nulled there, and the null result is written back to the field. Any
		/// use of the reason after this point finds null.
		/// </summary>
		public override void Destroy()
		{
			object tempObject5 = FRevocationReason;
			SBUtils.__Global.FreeAndNil(ref tempObject5);
			FRevocationReason = (TElKMIPRevocationReason)tempObject5;
			base.Destroy();
		}

		public override bool IsSet()
		{
			// Whether the reason counts as set is decided entirely by the wrapped object's own
			// IsSet.
			bool result = base.IsSet() && FRevocationReason.IsSet();
			return result;
		}

		/// <summary>
		/// After the base part is written, one child is appended and handed to the reason object,
		/// which writes its own fields into it instead of this class building the value node.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}

			base.SaveToNode(ANode, SaveIndex);

			FRevocationReason.SaveToNode(ANode[ANode.AddChildNode(null)], true);
		}

		/// <summary>
		/// Follows the same tag check, clear and base lookup as the other classes, but gives the
		/// whole value child to the wrapped object to read.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			TElKMIPRevocationReasonAttribute self = this;

			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int baseIdx = self.LoadFromBaseNode(ANode);
				if (baseIdx >= 0)
				{
					FRevocationReason.LoadFromNode(ANode[baseIdx], true);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Copies into the existing wrapped object through its Assign, so no second reason object
		/// is created and the source's object is not shared.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPRevocationReasonAttribute))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FRevocationReason.Assign((Source as TElKMIPRevocationReasonAttribute).FRevocationReason);
		}


		/// <summary>
		/// Both accessors go through the wrapped object, so values set here are the ones SaveToNode
		/// writes.
		/// </summary>
		public int ReasonCode
		{
			get
			{
				TElKMIPRevocationReasonAttribute self = this;
				return self.GetReasonCode();
			}
			set
			{
				TElKMIPRevocationReasonAttribute self = this;
				self.SetReasonCode(value);
			}
		}

		public string Message
		{
			get
			{
				TElKMIPRevocationReasonAttribute self = this;
				return self.GetMessage();
			}
			set
			{
				TElKMIPRevocationReasonAttribute self = this;
				self.SetMessage(value);
			}
		}
	} // class TElKMIPRevocationReasonAttribute
	
	
} // namespace SBKMIPAttributes
