/*
 * Models three KMIP attribute kinds and a factory that picks the concrete attribute class for an
 * existing attribute, a name string or a parsed attribute node. The three kinds are a single
 * boolean value, the X.509 certificate subject names and the X.509 certificate issuer names. Each
 * attribute follows one cycle: Clear resets it, LoadFromNode clears and then reads the value child
 * found by the base class, and SaveToNode refuses to write unless IsSet holds. LoadFromNode also
 * rejects its own result when IsSet is false afterwards. When reading, the factory's node overload
 * returns an empty instance chosen by the attribute name, which the caller then loads; Assign
 * copies values between two instances of the same class.
 */
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPAttributes
{
	/// <summary>
	/// Holds one boolean attribute value. A separate set flag is needed because false is a legal
	/// value, so the value field alone cannot tell an unset attribute from one set to false.
	/// </summary>
	public class TElKMIPBooleanAttribute : TElKMIPAttribute
	{
		protected internal bool FValue;
		protected internal bool FIsSetValue;

		/// <summary>
		/// Every path that stores a value goes through here or Assign, so storing a value here also
		/// marks it as set.
		/// </summary>
		protected internal void SetValue(bool Value)
		{
			this.FIsSetValue = true;
			this.FValue = Value;
		}
		/// <summary>
		/// Only the flag is reset and FValue keeps its old contents. This is harmless because IsSet
		/// and SaveToNode look at the flag first.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FIsSetValue = false;
		}

		/// <summary>
		/// Both the base attribute state and the value flag must hold, so a freshly cleared
		/// instance reports false even if FValue is true.
		/// </summary>
		public override bool IsSet()
		{
			bool result = base.IsSet() && this.FIsSetValue;
			return result;
		}

		/// <summary>
		/// Writes the base fields first, then appends a single attribute value child holding the
		/// boolean, so the value follows whatever the base writes. When the attribute is unset it
		/// throws before touching ANode, so a failed save adds nothing.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, this.FValue));
		}
		/// <summary>
		/// Clears first so that a reused instance drops any old value. LoadFromBaseNode's result is
		/// used as the index of the value child, with a negative result meaning there is none; that
		/// child is read as a boolean. The final IsSet check also applies the base class's own
		/// conditions.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			int n2 = 0;
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				n2 = base.LoadFromBaseNode(ANode);
				if (n2 >= 0)
				{
					this.SetValue(ANode[n2].ValueAsBoolean);
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!this.IsSet())
				{
					throw new EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Copies the set flag along with the value, so assigning from an unset source leaves this
		/// instance unset rather than set to false. A source that is not a boolean attribute,
		/// including null, is rejected before base.Assign runs.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if ((Source as TElKMIPBooleanAttribute) == null)
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.FValue = ((TElKMIPBooleanAttribute)Source).Value;
			this.FIsSetValue = ((TElKMIPBooleanAttribute)Source).IsSetValue;
		}
		public bool Value
		{
			get
			{
				return this.FValue;
			}

			set
			{
				this.SetValue(value);
			}
		}

		public bool IsSetValue
		{
			get
			{
				return this.FIsSetValue;
			}
		}
	}

	/// <summary>
	/// Maps an attribute to a new, empty object of the matching concrete class and holds no state
	/// of its own.
	/// </summary>
	public class TElKMIPAttributeFactory : TSBDisposableBase
	{
		public TElKMIPAttributeFactory()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Returns a blank instance of the same class as Source, not one holding its values; the
		/// caller fills it, for example with Assign. The type tests run top to bottom and the first
		/// match wins, so a class derived from one tested earlier would get the earlier class; keep
		/// subclasses above their bases. The common attribute test comes last and carries over
		/// Source.Name. Null or an unlisted type falls through to the error.
		/// </summary>
		public TElKMIPAttribute CreateInstance(TElKMIPAttribute Source)
		{
			TElKMIPAttribute result;
			if ((Source as TElKMIPUniqueIdentifierAttribute) != null)
			{
				// Constructors that take arguments receive empty strings, zero or nulls here; the
				// real values arrive later through Assign or LoadFromNode.
				result = new TElKMIPUniqueIdentifierAttribute("");
			}
			else if ((Source as TElKMIPNameAttribute) != null)
			{
				result = new TElKMIPNameAttribute();
			}
			else if ((Source as TElKMIPObjectTypeAttribute) != null)
			{
				result = new TElKMIPObjectTypeAttribute();
			}
			else if ((Source as TElKMIPCryptographicAlgorithmAttribute) != null)
			{
				result = new TElKMIPCryptographicAlgorithmAttribute();
			}
			else if ((Source as TElKMIPCryptographicLengthAttribute) != null)
			{
				result = new TElKMIPCryptographicLengthAttribute();
			}
			else if ((Source as TElKMIPCryptographicParametersAttribute) != null)
			{
				result = new TElKMIPCryptographicParametersAttribute();
			}
			else if ((Source as TElKMIPCryptographicDomainParametersAttribute) != null)
			{
				result = new TElKMIPCryptographicDomainParametersAttribute();
			}
			else if ((Source as TElKMIPCertificateTypeAttribute) != null)
			{
				result = new TElKMIPCertificateTypeAttribute();
			}
			else if ((Source as TElKMIPCertificateLengthAttribute) != null)
			{
				result = new TElKMIPCertificateLengthAttribute();
			}
			else if ((Source as TElKMIPX509CertificateIdentifierAttribute) != null)
			{
				result = new TElKMIPX509CertificateIdentifierAttribute(null, null);
			}
			else if ((Source as TElKMIPX509CertificateSubjectAttribute) != null)
			{
				result = new TElKMIPX509CertificateSubjectAttribute();
			}
			else if ((Source as TElKMIPX509CertificateIssuerAttribute) != null)
			{
				result = new TElKMIPX509CertificateIssuerAttribute();
			}
			else if ((Source as TElKMIPDigitalSignatureAlgorithmAttribute) != null)
			{
				result = new TElKMIPDigitalSignatureAlgorithmAttribute();
			}
			else if ((Source as TElKMIPDigestAttribute) != null)
			{
				result = new TElKMIPDigestAttribute();
			}
			else if ((Source as TElKMIPCryptographicUsageMaskAttribute) != null)
			{
				result = new TElKMIPCryptographicUsageMaskAttribute();
			}
			else if ((Source as TElKMIPLeaseTimeAttribute) != null)
			{
				result = new TElKMIPLeaseTimeAttribute();
			}
			else if ((Source as TElKMIPUsageLimitsAttribute) != null)
			{
				result = new TElKMIPUsageLimitsAttribute();
			}
			else if ((Source as TElKMIPStateAttribute) != null)
			{
				result = new TElKMIPStateAttribute();
			}
			else if ((Source as TElKMIPInitialDateAttribute) != null)
			{
				result = new TElKMIPInitialDateAttribute();
			}
			else if ((Source as TElKMIPActivationDateAttribute) != null)
			{
				result = new TElKMIPActivationDateAttribute();
			}
			else if ((Source as TElKMIPProcessStartDateAttribute) != null)
			{
				result = new TElKMIPProcessStartDateAttribute();
			}
			else if ((Source as TElKMIPProtectStopDateAttribute) != null)
			{
				result = new TElKMIPProtectStopDateAttribute();
			}
			else if ((Source as TElKMIPDeactivationDateAttribute) != null)
			{
				result = new TElKMIPDeactivationDateAttribute();
			}
			else if ((Source as TElKMIPDestroyDateAttribute) != null)
			{
				result = new TElKMIPDestroyDateAttribute();
			}
			else if ((Source as TElKMIPCompromiseOccurrenceDateAttribute) != null)
			{
				result = new TElKMIPCompromiseOccurrenceDateAttribute();
			}
			else if ((Source as TElKMIPCompromiseDateAttribute) != null)
			{
				result = new TElKMIPCompromiseDateAttribute();
			}
			else if ((Source as TElKMIPRevocationReasonAttribute) != null)
			{
				result = new TElKMIPRevocationReasonAttribute();
			}
			else if ((Source as TElKMIPArchiveDateAttribute) != null)
			{
				result = new TElKMIPArchiveDateAttribute();
			}
			else if ((Source as TElKMIPObjectGroupAttribute) != null)
			{
				result = new TElKMIPObjectGroupAttribute("", 0);
			}
			else if ((Source as TElKMIPFreshAttribute) != null)
			{
				result = new TElKMIPFreshAttribute();
			}
			else if ((Source as TElKMIPLinkAttribute) != null)
			{
				result = new TElKMIPLinkAttribute();
			}
			else if ((Source as TElKMIPApplicationSpecificInformationAttribute) != null)
			{
				result = new TElKMIPApplicationSpecificInformationAttribute("", "", 0);
			}
			else if ((Source as TElKMIPContactInformationAttribute) != null)
			{
				result = new TElKMIPContactInformationAttribute("");
			}
			else if ((Source as TElKMIPLastChangeDateAttribute) != null)
			{
				result = new TElKMIPLastChangeDateAttribute();
			}
			else if ((Source as TElKMIPAlternativeNameAttribute) != null)
			{
				result = new TElKMIPAlternativeNameAttribute();
			}
			else if ((Source as TElKMIPKeyValuePresentAttribute) != null)
			{
				result = new TElKMIPKeyValuePresentAttribute();
			}
			else if ((Source as TElKMIPKeyValueLocationAttribute) != null)
			{
				result = new TElKMIPKeyValueLocationAttribute();
			}
			else if ((Source as TElKMIPOriginalCreationDateAttribute) != null)
			{
				result = new TElKMIPOriginalCreationDateAttribute();
			}
			else if ((Source as TElKMIPRNGParametersAttribute) != null)
			{
				result = new TElKMIPRNGParametersAttribute();
			}
			else if ((Source as TElKMIPCommonAttribute) != null)
			{
				// The name is the only thing taken from Source, because this class has no fixed
				// name of its own to set.
				result = new TElKMIPCommonAttribute(Source.Name, "");
			}
			else
			{
				throw new EElKMIPError("Unknown Attribute Name");
			}
			return result;
		}
		/// <summary>
		/// Matches AName against the fixed list of KMIP attribute names with StringEquals and
		/// returns a blank instance of the matching class. Unlike the overload above, an unknown
		/// name does not raise an error; it yields a common attribute that keeps AName. For
		/// example, "Activation Date" gives a TElKMIPActivationDateAttribute, while "x-Custom"
		/// gives a TElKMIPCommonAttribute named "x-Custom".
		/// </summary>
		public TElKMIPAttribute CreateInstance(string AName)
		{
			TElKMIPAttribute result;
			if (StringEquals(AName, "Unique Identifier", true))
			{
				result = new TElKMIPUniqueIdentifierAttribute("");
			}
			else if (StringEquals(AName, "Name", true))
			{
				result = new TElKMIPNameAttribute();
			}
			else if (StringEquals(AName, "Object Type", true))
			{
				result = new TElKMIPObjectTypeAttribute();
			}
			else if (StringEquals(AName, "Cryptographic Algorithm", true))
			{
				result = new TElKMIPCryptographicAlgorithmAttribute();
			}
			else if (StringEquals(AName, "Cryptographic Length", true))
			{
				result = new TElKMIPCryptographicLengthAttribute();
			}
			else if (StringEquals(AName, "Cryptographic Parameters", true))
			{
				result = new TElKMIPCryptographicParametersAttribute();
			}
			else if (StringEquals(AName, "Cryptographic Domain Parameters", true))
			{
				result = new TElKMIPCryptographicDomainParametersAttribute();
			}
			else if (StringEquals(AName, "Certificate Type", true))
			{
				result = new TElKMIPCertificateTypeAttribute();
			}
			else if (StringEquals(AName, "Certificate Length", true))
			{
				result = new TElKMIPCertificateLengthAttribute();
			}
			else if (StringEquals(AName, "X.509 Certificate Identifier", true))
			{
				result = new TElKMIPX509CertificateIdentifierAttribute(null, null);
			}
			else if (StringEquals(AName, "X.509 Certificate Subject", true))
			{
				result = new TElKMIPX509CertificateSubjectAttribute();
			}
			else if (StringEquals(AName, "X.509 Certificate Issuer", true))
			{
				result = new TElKMIPX509CertificateIssuerAttribute();
			}
			else if (StringEquals(AName, "Digital Signature Algorithm", true))
			{
				result = new TElKMIPDigitalSignatureAlgorithmAttribute();
			}
			else if (StringEquals(AName, "Digest", true))
			{
				result = new TElKMIPDigestAttribute();
			}
			else if (StringEquals(AName, "Cryptographic Usage Mask", true))
			{
				result = new TElKMIPCryptographicUsageMaskAttribute();
			}
			else if (StringEquals(AName, "Lease Time", true))
			{
				result = new TElKMIPLeaseTimeAttribute();
			}
			else if (StringEquals(AName, "Usage Limits", true))
			{
				result = new TElKMIPUsageLimitsAttribute();
			}
			else if (StringEquals(AName, "State", true))
			{
				result = new TElKMIPStateAttribute();
			}
			else if (StringEquals(AName, "Initial Date", true))
			{
				result = new TElKMIPInitialDateAttribute();
			}
			else if (StringEquals(AName, "Activation Date", true))
			{
				result = new TElKMIPActivationDateAttribute();
			}
			else if (StringEquals(AName, "Process Start Date", true))
			{
				result = new TElKMIPProcessStartDateAttribute();
			}
			else if (StringEquals(AName, "Protect Stop Date", true))
			{
				result = new TElKMIPProtectStopDateAttribute();
			}
			else if (StringEquals(AName, "Deactivation Date", true))
			{
				result = new TElKMIPDeactivationDateAttribute();
			}
			else if (StringEquals(AName, "Destroy Date", true))
			{
				result = new TElKMIPDestroyDateAttribute();
			}
			else if (StringEquals(AName, "Compromise Occurrence Date", true))
			{
				result = new TElKMIPCompromiseOccurrenceDateAttribute();
			}
			else if (StringEquals(AName, "Compromise Date", true))
			{
				result = new TElKMIPCompromiseDateAttribute();
			}
			else if (StringEquals(AName, "Revocation Reason", true))
			{
				result = new TElKMIPRevocationReasonAttribute();
			}
			else if (StringEquals(AName, "Archive Date", true))
			{
				result = new TElKMIPArchiveDateAttribute();
			}
			else if (StringEquals(AName, "Object Group", true))
			{
				result = new TElKMIPObjectGroupAttribute("", 0);
			}
			else if (StringEquals(AName, "Fresh", true))
			{
				result = new TElKMIPFreshAttribute();
			}
			else if (StringEquals(AName, "Link", true))
			{
				result = new TElKMIPLinkAttribute();
			}
			else if (StringEquals(AName, "Application Specific Information", true))
			{
				result = new TElKMIPApplicationSpecificInformationAttribute("", "", 0);
			}
			else if (StringEquals(AName, "Contact Information", true))
			{
				result = new TElKMIPContactInformationAttribute("");
			}
			else if (StringEquals(AName, "Last Change Date", true))
			{
				result = new TElKMIPLastChangeDateAttribute();
			}
			else if (StringEquals(AName, "Alternative Name", true))
			{
				result = new TElKMIPAlternativeNameAttribute();
			}
			else if (StringEquals(AName, "Key Value Present", true))
			{
				result = new TElKMIPKeyValuePresentAttribute();
			}
			else if (StringEquals(AName, "Key Value Location", true))
			{
				result = new TElKMIPKeyValueLocationAttribute();
			}
			else if (StringEquals(AName, "Original Creation Date", true))
			{
				result = new TElKMIPOriginalCreationDateAttribute();
			}
			else if (StringEquals(AName, "Random Number Generator", true))
			{
				result = new TElKMIPRNGParametersAttribute();
			}
			else
			{
				result = new TElKMIPCommonAttribute(AName, "");
			}
			return result;
		}
		/// <summary>
		/// Finds the attribute name inside a serialized attribute node and hands it to the string
		/// overload. The returned instance is still empty and must then receive the same node
		/// through LoadFromNode. For example, a node whose children are a name "State" and a value
		/// yields a TElKMIPStateAttribute with no value yet.
		/// </summary>
		public TElKMIPAttribute CreateInstance(TElKMIPNode ANode)
		{
			int i2 = 0;
			int n2 = 0;
			string s2 = null;
			TElKMIPAttribute result;
			// Only a node tagged as an attribute is accepted; anything else raises "Wrong Tag
			// Name" before its children are read.
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				s2 = "";
				n2 = ANode.ChildNodesCount - 1;
				// Stops at the first attribute name child, and any later name child is ignored.
				for (i2 = 0; i2 <= n2; i2++)
				{
					if (CompareContent(ANode[i2].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
					{
						s2 = ANode[i2].ValueAsString;
						break;
					}
				}
				// s2 starts empty, so a missing name child and a name child holding an empty
				// string both end in "Invalid Attribute".
				if (s2 != "")
				{
					result = this.CreateInstance(s2);
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
			return result;
		}
	}

	/// <summary>
	/// Holds a distinguished name and a list of alternative names, each as raw bytes, kept in the
	/// order they were added or read.
	/// </summary>
	public class TElKMIPX509CertificateSubjectAttribute : TElKMIPAttribute
	{
		protected internal byte[] FSubjectDistinguishedName;
		protected internal byte[][] FSubjectAlternativeName;

		/// <summary>
		/// Stores the value through CloneArray, the same helper the constructor and
		/// AddSubjectAlternativeName use for incoming arrays.
		/// </summary>
		protected internal void SetSubjectDistinguishedName(byte[] Value)
		{
			this.FSubjectDistinguishedName = CloneArray(Value);
		}
		/// <summary>
		/// Index must lie between 0 and SubjectAlternativeNameCount - 1. There is no check beyond
		/// the array's own, which throws IndexOutOfRangeException outside that range.
		/// </summary>
		protected internal byte[] GetSubjectAlternativeNames(int Index)
		{
			byte[] result;
			result = this.FSubjectAlternativeName[Index];
			return result;
		}

		/// <summary>
		/// A null array counts as zero names, so callers can loop on the count without testing for
		/// null.
		/// </summary>
		protected internal int GetSubjectAlternativeNameCount()
		{
			int result;
			byte[][] b = this.FSubjectAlternativeName;
			result = b != null ? b.Length : 0;
			return result;
		}
		/// <summary>
		/// Sets the distinguished name to an empty array rather than null and drops all alternative
		/// names, so IsSet stays false until something is loaded or assigned.
		/// </summary>
		protected internal override void Clear()
		{
			base.Clear();
			this.FSubjectDistinguishedName = EmptyArray();
			this.ClearSubjectAlternativeNames();
		}
		/// <summary>
		/// Starts from the cleared state, then fixes the KMIP name and marks the attribute
		/// read-only.
		/// </summary>
		public TElKMIPX509CertificateSubjectAttribute() : base()
		{
			this.Clear();
			this.FName = "X.509 Certificate Subject";
			this.FReadOnly = true;
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the name and read-only flag are
		/// already in place. It then sizes the list to the input, using zero for null, and stores
		/// each entry through CloneArray.
		/// </summary>
		public TElKMIPX509CertificateSubjectAttribute(byte[] SubjectDistinguishedName, byte[][] SubjectAlternativeName) : this()
		{
			int i2 = 0;
			this.FSubjectDistinguishedName = CloneArray(SubjectDistinguishedName);
			SetLength(ref this.FSubjectAlternativeName, SubjectAlternativeName != null ? SubjectAlternativeName.Length : 0);
			if (SubjectAlternativeName != null)
			{
				for (i2 = 0; i2 < SubjectAlternativeName.Length; i2++)
				{
					this.FSubjectAlternativeName[i2] = CloneArray(SubjectAlternativeName[i2]);
				}
			}
		}
		/// <summary>
		/// The subject counts as set when either part has content: a non-empty distinguished name,
		/// or at least one alternative name even if the distinguished name is empty. The issuer
		/// class below is stricter.
		/// </summary>
		public override bool IsSet()
		{
			bool result;
			result = base.IsSet() && ((this.FSubjectDistinguishedName != null ? this.FSubjectDistinguishedName.Length : 0) > 0 || (this.FSubjectAlternativeName != null ? this.FSubjectAlternativeName.Length : 0) > 0);
			return result;
		}

		/// <summary>
		/// Writes one attribute value child that holds the distinguished name first and then one
		/// child per alternative name, in list order. The distinguished name child is written even
		/// when it is empty, which can happen here because IsSet accepts alternative names alone.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			int i2 = 0;
			int n2 = 0;
			int i3 = 0;
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// AddChildNode returns the index of the new value child, and that index is used to
			// reach the child when adding the name nodes.
			i2 = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[i2].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME, 8, this.FSubjectDistinguishedName));
			n2 = (this.FSubjectAlternativeName != null ? this.FSubjectAlternativeName.Length : 0) - 1;
			for (i3 = 0; i3 <= n2; i3++)
			{
				ANode[i2].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME, 8, this.FSubjectAlternativeName[i3]));
			}
		}
		/// <summary>
		/// Clears first, then walks every child of the value node. A distinguished name child
		/// replaces the current one, so with several only the last remains, and each alternative
		/// name child is appended in order. Unrecognised children are skipped. The distinguished
		/// name is stored as ValueAsByteArray returns it rather than through
		/// SetSubjectDistinguishedName, whereas alternative names go through
		/// AddSubjectAlternativeName.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			int n2 = 0;
			int i3 = 0;
			int n3 = 0;
			TElKMIPNode xNodeValue = null;
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				n2 = base.LoadFromBaseNode(ANode);
				if (n2 >= 0)
				{
					xNodeValue = ANode[n2];
					n3 = xNodeValue.ChildNodesCount - 1;
					for (i3 = 0; i3 <= n3; i3++)
					{
						if (CompareContent(xNodeValue[i3].TagName, SB_KMIP_TAG_SUBJECT_DISTINGUISHED_NAME))
						{
							this.FSubjectDistinguishedName = xNodeValue[i3].ValueAsByteArray;
						}
						if (CompareContent(xNodeValue[i3].TagName, SB_KMIP_TAG_SUBJECT_ALTERNATIVE_NAME))
						{
							this.AddSubjectAlternativeName(xNodeValue[i3].ValueAsByteArray);
						}
					}
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				// Rejects a value node that carried neither a non-empty distinguished name nor any
				// alternative name.
				if (!this.IsSet())
				{
					throw new EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Only object type 1 is accepted, and every other value returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result;
			result = ObjectType == 1;
			return result;
		}
		/// <summary>
		/// Replaces both parts from Source. The distinguished name goes through the setter, and the
		/// alternative names are rebuilt by clearing this list and re-adding Source's entries
		/// through its indexer, in order.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if ((Source as TElKMIPX509CertificateSubjectAttribute) == null)
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.SetSubjectDistinguishedName((Source as TElKMIPX509CertificateSubjectAttribute).SubjectDistinguishedName);
			this.ClearSubjectAlternativeNames();
			int i2 = 0;
			for (i2 = 0; i2 <= (Source as TElKMIPX509CertificateSubjectAttribute).SubjectAlternativeNameCount - 1; i2++)
			{
				this.AddSubjectAlternativeName((Source as TElKMIPX509CertificateSubjectAttribute)[i2]);
			}
		}
		/// <summary>
		/// Grows the list by one and returns the new entry's index, which equals the old count. For
		/// example, with two names stored it returns 2 and the count becomes 3.
		/// </summary>
		public int AddSubjectAlternativeName(byte[] SubjectAlternativeName)
		{
			int result;
			result = this.FSubjectAlternativeName != null ? this.FSubjectAlternativeName.Length : 0;
			SetLength(ref this.FSubjectAlternativeName, result + 1);
			this.FSubjectAlternativeName[result] = CloneArray(SubjectAlternativeName);
			return result;
		}
		/// <summary>
		/// Each entry is passed to ReleaseArray before the list length is set to zero; a null or
		/// empty list skips the loop.
		/// </summary>
		public void ClearSubjectAlternativeNames()
		{
			int i2 = 0;
			for (i2 = 0; i2 <= (this.FSubjectAlternativeName != null ? this.FSubjectAlternativeName.Length : 0) - 1; i2++)
			{
				ReleaseArray(ref this.FSubjectAlternativeName[i2]);
			}
			SetLength(ref this.FSubjectAlternativeName, 0);
		}
		public byte[] SubjectDistinguishedName
		{
			get
			{
				return this.FSubjectDistinguishedName;
			}

			set
			{
				this.SetSubjectDistinguishedName(value);
			}
		}

		/// <summary>
		/// IndexerName publishes this indexer under the name SubjectAlternativeNames in metadata,
		/// which is the name languages without C# indexer syntax see.
		/// </summary>
		[IndexerName("SubjectAlternativeNames")]
		public byte[] this[int Index]
		{
			get
			{
				return this.GetSubjectAlternativeNames(Index);
			}
		}
		public int SubjectAlternativeNameCount
		{
			get
			{
				return this.GetSubjectAlternativeNameCount();
			}
		}
	}

	/// <summary>
	/// Uses the same layout and the same load, save and assign cycle as the subject attribute, but
	/// for the issuer's distinguished and alternative names.
	/// </summary>
	public class TElKMIPX509CertificateIssuerAttribute : TElKMIPAttribute
	{
		protected internal byte[] FIssuerDistinguishedName;
		protected internal byte[][] FIssuerAlternativeName;

		protected internal void SetIssuerDistinguishedName(byte[] Value)
		{
			this.FIssuerDistinguishedName = CloneArray(Value);
		}
		protected internal byte[] GetIssuerAlternativeNames(int Index)
		{
			byte[] result;
			result = this.FIssuerAlternativeName[Index];
			return result;
		}

		protected internal int GetIssuerAlternativeNameCount()
		{
			int result;
			byte[][] b = this.FIssuerAlternativeName;
			result = b != null ? b.Length : 0;
			return result;
		}
		protected internal override void Clear()
		{
			base.Clear();
			this.FIssuerDistinguishedName = EmptyArray();
			this.ClearIssuerAlternativeNames();
		}
		public TElKMIPX509CertificateIssuerAttribute() : base()
		{
			this.Clear();
			this.FName = "X.509 Certificate Issuer";
			this.FReadOnly = true;
		}

		public TElKMIPX509CertificateIssuerAttribute(byte[] IssuerDistinguishedName, byte[][] IssuerAlternativeName) : this()
		{
			int i2 = 0;
			this.FIssuerDistinguishedName = CloneArray(IssuerDistinguishedName);
			SetLength(ref this.FIssuerAlternativeName, IssuerAlternativeName != null ? IssuerAlternativeName.Length : 0);
			if (IssuerAlternativeName != null)
			{
				for (i2 = 0; i2 < IssuerAlternativeName.Length; i2++)
				{
					this.FIssuerAlternativeName[i2] = CloneArray(IssuerAlternativeName[i2]);
				}
			}
		}
		/// <summary>
		/// Unlike the subject, only a non-empty distinguished name makes the issuer set.
		/// Alternative names alone are not enough, so loading a value node that has them but no
		/// distinguished name fails.
		/// </summary>
		public override bool IsSet()
		{
			bool result;
			result = base.IsSet() && (this.FIssuerDistinguishedName != null ? this.FIssuerDistinguishedName.Length : 0) > 0;
			return result;
		}

		/// <summary>
		/// Because IsSet requires a distinguished name, the first child written under the value
		/// node always has content here.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			int i2 = 0;
			int n2 = 0;
			int i3 = 0;
			if (!this.IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			i2 = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[i2].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME, 8, this.FIssuerDistinguishedName));
			n2 = (this.FIssuerAlternativeName != null ? this.FIssuerAlternativeName.Length : 0) - 1;
			for (i3 = 0; i3 <= n2; i3++)
			{
				ANode[i2].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME, 8, this.FIssuerAlternativeName[i3]));
			}
		}
		/// <summary>
		/// Uses the same scan as the subject loader: the last distinguished name child wins, and
		/// alternative name children are appended in order.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			int n2 = 0;
			int i3 = 0;
			int n3 = 0;
			TElKMIPNode xNodeValue = null;
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				n2 = base.LoadFromBaseNode(ANode);
				if (n2 >= 0)
				{
					xNodeValue = ANode[n2];
					n3 = xNodeValue.ChildNodesCount - 1;
					for (i3 = 0; i3 <= n3; i3++)
					{
						if (CompareContent(xNodeValue[i3].TagName, SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME))
						{
							this.FIssuerDistinguishedName = xNodeValue[i3].ValueAsByteArray;
						}
						if (CompareContent(xNodeValue[i3].TagName, SB_KMIP_TAG_ISSUER_ALTERNATIVE_NAME))
						{
							this.AddIssuerAlternativeName(xNodeValue[i3].ValueAsByteArray);
						}
					}
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!this.IsSet())
				{
					throw new EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Like the subject, this accepts only object type 1.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool result;
			result = ObjectType == 1;
			return result;
		}
		/// <summary>
		/// Mirrors the subject Assign: this list is cleared, then the source's alternative names
		/// are read back through its indexer and added in order.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if ((Source as TElKMIPX509CertificateIssuerAttribute) == null)
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			this.SetIssuerDistinguishedName((Source as TElKMIPX509CertificateIssuerAttribute).IssuerDistinguishedName);
			this.ClearIssuerAlternativeNames();
			int i2 = 0;
			for (i2 = 0; i2 <= (Source as TElKMIPX509CertificateIssuerAttribute).IssuerAlternativeNameCount - 1; i2++)
			{
				this.AddIssuerAlternativeName((Source as TElKMIPX509CertificateIssuerAttribute)[i2]);
			}
		}
		/// <summary>
		/// Returns the old count as the new index, so the first call on an empty list returns 0.
		/// </summary>
		public int AddIssuerAlternativeName(byte[] IssuerAlternativeName)
		{
			int result;
			result = this.FIssuerAlternativeName != null ? this.FIssuerAlternativeName.Length : 0;
			SetLength(ref this.FIssuerAlternativeName, result + 1);
			this.FIssuerAlternativeName[result] = CloneArray(IssuerAlternativeName);
			return result;
		}
		public void ClearIssuerAlternativeNames()
		{
			int i2 = 0;
			for (i2 = 0; i2 <= (this.FIssuerAlternativeName != null ? this.FIssuerAlternativeName.Length : 0) - 1; i2++)
			{
				ReleaseArray(ref this.FIssuerAlternativeName[i2]);
			}
			SetLength(ref this.FIssuerAlternativeName, 0);
		}
		public byte[] IssuerDistinguishedName
		{
			get
			{
				return this.FIssuerDistinguishedName;
			}

			set
			{
				this.SetIssuerDistinguishedName(value);
			}
		}

		/// <summary>
		/// Publishes this indexer under the name IssuerAlternativeNames in metadata.
		/// </summary>
		[IndexerName("IssuerAlternativeNames")]
		public byte[] this[int Index]
		{
			get
			{
				return this.GetIssuerAlternativeNames(Index);
			}
		}
		public int IssuerAlternativeNameCount
		{
			get
			{
				return this.GetIssuerAlternativeNameCount();
			}
		}
	}
}
