/*
 * Defines KMIP attribute objects that turn themselves into TElKMIPNode trees and read themselves
 * back, plus a cryptographic-parameters record that is saved as a single structure node. The
 * attribute classes share one round trip. The constructor clears the object and sets its name and
 * flags. SaveToNode refuses an unset value, lets the base class write its part, then appends one
 * Attribute Value child. LoadFromNode requires an Attribute tag, clears, takes the value child
 * index from LoadFromBaseNode, range-checks the value and then re-checks IsSet. Enumerated values
 * stay plain integers that are checked against fixed ranges. The parameters record writes one
 * child per field and skips fields that are zero or whose set flag is off.
 */
using System;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBUtils;

using SBDumper;
using SBBaseClasses;

namespace SBKMIPAttributes
{
	/// <summary>
	/// Integer attribute that holds one enumerated signature algorithm code and accepts only 1 to
	/// 16; an object may carry several of these, told apart by index.
	/// </summary>
	public class TElKMIPDigitalSignatureAlgorithmAttribute : TElKMIPIntegerAttribute
	{
		/// <summary>
		/// Validates before storing, so FValue never holds a code outside 1..16; for example 17
		/// raises "Unknown Digital Signature Algorithm" and leaves the previous value in place.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			if (Value >= 1 && Value <= 16)
			{
				FValue = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
			}
		}
		
		public TElKMIPDigitalSignatureAlgorithmAttribute() : base()
		{
			// Resets the inherited value state before the metadata below is set, so a freshly
			// built instance reports not set until SetValue runs.
			Clear();
			FName = "Digital Signature Algorithm";
			FReadOnly = true;
			// Allows more than one instance of this attribute per object; the index passed to the
			// second constructor tells them apart.
			FMultiple = true;
		}
		
		/// <summary>
		/// Chains to the parameterless constructor first, so the name and flags are in place before
		/// the value is validated; an out-of-range Value throws from inside the constructor.
		/// </summary>
		public TElKMIPDigitalSignatureAlgorithmAttribute(int Value, int Index = 0) : this()
		{
			SetValue(Value);
			FIndex = Index;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Appends the value child after the base output, with type code 5 and the digital
			// signature algorithm tag as the extra argument, so the value follows the base
			// children in the node.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				// LoadFromBaseNode reads the shared attribute fields from ANode; a negative result
				// is treated as "no value child" and rejected below.
				int i = LoadFromBaseNode(ANode);
				if (i >= 0)
				{
					int Value = ANode[i].ValueAsInteger;
					// Repeats the SetValue range rule, so a stored code of 0 or 17 fails with the
					// same message whether it comes from a caller or from a node.
					if (Value >= 1 && Value <= 16)
					{
						SetValue(Value);
					}
					else
					{
						throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// Final guard, so a node that passes the parsing steps still cannot leave the
				// attribute in an unset state.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Accepts object type codes 1 and 9 only; every other code returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			{
				int _p_1 = ObjectType;
				if ((_p_1 == 1 || _p_1 == 9))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
	
	public class TElKMIPCryptographicLengthAttribute : TElKMIPIntegerAttribute
	{
		/// <summary>
		/// Stores any integer without a range check, unlike the enumerated attributes, so 0 and
		/// negative lengths are accepted here.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			FValue = Value;
		}
		
		public TElKMIPCryptographicLengthAttribute() : base()
		{
			Clear();
			FName = "Cryptographic Length";
			FReadOnly = true;
		}
		
		public TElKMIPCryptographicLengthAttribute(int Value) : this()
		{
			SetValue(Value);
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Writes the length with type code 2 and no extra tag argument, unlike the enumerated
			// attributes in this file.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int i = LoadFromBaseNode(ANode);
				if (i >= 0)
				{
					SetValue(ANode[i].ValueAsInteger);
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
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Supported for object type codes 1 through 5 and 9; for example, 6 returns false.
		/// </summary>
		public override bool IsSupportedObject(int ObjectType)
		{
			{
				int _p_1 = ObjectType;
				if ((_p_1 == 1 || _p_1 == 2 || _p_1 == 3 || _p_1 == 4 || _p_1 == 5 || _p_1 == 9))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
	
	/// <summary>
	/// Integer attribute for an object's state code, limited to 1..6. It is read-only and
	/// single-valued, and IsSupportedObject is not overridden.
	/// </summary>
	public class TElKMIPStateAttribute : TElKMIPIntegerAttribute
	{
		protected internal override void SetValue(int Value)
		{
			// The same 1..6 rule is repeated in LoadFromNode, so a node carrying 7 raises "Unknown
			// State" before SetValue is reached.
			if (Value >= 1 && Value <= 6)
			{
				FValue = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown State");
			}
		}
		
		public TElKMIPStateAttribute() : base()
		{
			Clear();
			FName = "State";
			FReadOnly = true;
		}
		
		public TElKMIPStateAttribute(int Value) : this()
		{
			SetValue(Value);
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Saved with type code 5 and the state tag as the extra argument, the same pattern as
			// the signature algorithm attribute.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_STATE));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int i = LoadFromBaseNode(ANode);
				if (i >= 0)
				{
					int Value = ANode[i].ValueAsInteger;
					if (Value >= 1 && Value <= 6)
					{
						SetValue(Value);
					}
					else
					{
						throw new SBKMIPConstants.EElKMIPError("Unknown State");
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
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
	}
	
	/// <summary>
	/// Gets all of its storage, saving, loading and copying from TElKMIPDateTimeAttribute; it adds
	/// only its name and the read-only flag.
	/// </summary>
	public class TElKMIPDeactivationDateAttribute : TElKMIPDateTimeAttribute
	{
		/// <summary>
		/// The base constructor has already called Clear, so only the name and flag are set here.
		/// </summary>
		public TElKMIPDeactivationDateAttribute() : base()
		{
			FName = "Deactivation Date";
			FReadOnly = true;
		}
		
		public TElKMIPDeactivationDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	
	/// <summary>
	/// Base class for attributes whose value is a DateTime; since DateTime cannot be null,
	/// FIsSetValue tracks whether a value has been assigned.
	/// </summary>
	public class TElKMIPDateTimeAttribute : TElKMIPAttribute
	{
		protected internal System.DateTime FValue;
		/// <summary>
		/// True only after SetValue or Assign from a set source; Clear turns it off, and IsSet
		/// reports it directly.
		/// </summary>
		protected internal bool FIsSetValue;
		protected internal override void Clear()
		{
			base.Clear();
			FIsSetValue = false;
		}
		/// <summary>
		/// Sets the flag together with the value, so any DateTime, including DateTime.MinValue,
		/// counts as set.
		/// </summary>
		protected internal void SetValue(System.DateTime Value)
		{
			FIsSetValue = true;
			FValue = Value;
		}
		
		public TElKMIPDateTimeAttribute()
		{
			Clear();
		}
		
		public override bool IsSet()
		{
			bool Result = FIsSetValue;
			return Result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, FValue));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				this.Clear();
				int i = LoadFromBaseNode(ANode);
				if (i >= 0)
				{
					try
					{
						// ValueAsDateTime may throw for a child that cannot be read as a date; the
						// catch below handles that case.
						System.DateTime DT = ANode[i].ValueAsDateTime;
						SetValue(DT);
					}
					catch (System.Exception E)
					{
						// Diagnostics are written only when a global dumper exists and its level
						// is not dlNone; they record the message and then dump the whole offending
						// node.
						if (SBDumper.__Global.Dumper != null && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPDateTimeAttribute", "LoadFromNode", E.Message);
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPDateTimeAttribute", "LoadFromNode", "Node with an error:");
							SBKMIPEncodingCommon.__Global.DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPDateTimeAttribute", "LoadFromNode", ANode);
						}
						new SBKMIPConstants.EElKMIPError("Invalid Attribute");
					};
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				// If the conversion above threw, SetValue never ran after Clear, so FIsSetValue is
				// still false and this check raises "Invalid Attribute".
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Copies the base fields first, then the value and its set flag; a source of any other
		/// attribute class raises "Invalid type cast" before anything changes.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPDateTimeAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FValue = (Source as TElKMIPDateTimeAttribute).Value;
			// Copying the flag keeps an unset source unset, even though FValue still receives its
			// default DateTime.
			FIsSetValue = (Source as TElKMIPDateTimeAttribute).IsSetValue;
		}
		
		/// <summary>
		/// The setter goes through SetValue, so assigning through the property also marks the
		/// attribute as set.
		/// </summary>
		public System.DateTime Value { get { return FValue; } set { SetValue(value); } }
		public bool IsSetValue { get { return FIsSetValue; } }
	}
	
	/// <summary>
	/// Holds the optional fields of a KMIP cryptographic parameters structure. Zero means "absent"
	/// for the integer fields, and two flags cover the boolean and the counter value, where zero or
	/// false can be real values.
	/// </summary>
	public class TElKMIPCryptographicParameters : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The six enumerated fields are range-checked by their setters: block cipher mode 1..17,
		/// padding 1..10, hashing 1..13, key role 1..21, signature 1..16 and algorithm 1..27.
		/// </summary>
		protected internal int FBlockCipherMode;
		protected internal int FPaddingMethod;
		protected internal int FHashingAlgorithm;
		protected internal int FKeyRoleType;
		protected internal int FDigitalSignatureAlgorithm;
		protected internal int FCryptographicAlgorithm;
		protected internal bool FRandomIV;
		/// <summary>
		/// The five length fields below have no range check; SaveToNode writes a length only when
		/// it is greater than zero.
		/// </summary>
		protected internal int FIVLength;
		protected internal int FTagLength;
		protected internal int FFixedFieldLength;
		protected internal int FInvocationFieldLength;
		protected internal int FCounterLength;
		protected internal int FInitialCounterValue;
		/// <summary>
		/// Needed because false and 0 are valid values for RandomIV and InitialCounterValue, so
		/// these flags, not the values, decide whether the fields are written.
		/// </summary>
		protected internal bool FIsSetRandomIV;
		protected internal bool FIsSetInitialCounterValue;
		/// <summary>
		/// Like the other enumerated setters, this throws on an out-of-range code, so 0 cannot be
		/// set through it and Clear is the only way back to "absent".
		/// </summary>
		protected internal void SetBlockCipherMode(int Value)
		{
			if (Value >= 1 && Value <= 17)
			{
				FBlockCipherMode = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Block Cipher Mode");
			}
		}
		protected internal void SetPaddingMethod(int Value)
		{
			if (Value >= 1 && Value <= 10)
			{
				FPaddingMethod = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Padding Method");
			}
		}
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
		protected internal void SetKeyRoleType(int Value)
		{
			if (Value >= 1 && Value <= 21)
			{
				FKeyRoleType = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Key Role Type");
			}
		}
		protected internal void SetDigitalSignatureAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 16)
			{
				FDigitalSignatureAlgorithm = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
			}
		}
		protected internal void SetCryptographicAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 27)
			{
				FCryptographicAlgorithm = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Cryptographic Algorithm");
			}
		}
		
		/// <summary>
		/// Setting either value, including false, marks the field present; for example RandomIV =
		/// false is still saved.
		/// </summary>
		protected internal void SetRandomIV(bool Value)
		{
			FIsSetRandomIV = true;
			FRandomIV = Value;
		}
		protected internal void SetIVLength(int Value)
		{
			FIVLength = Value;
		}
		protected internal void SetTagLength(int Value)
		{
			FTagLength = Value;
		}
		protected internal void SetFixedFieldLength(int Value)
		{
			FFixedFieldLength = Value;
		}
		protected internal void SetInvocationFieldLength(int Value)
		{
			FInvocationFieldLength = Value;
		}
		protected internal void SetCounterLength(int Value)
		{
			FCounterLength = Value;
		}
		
		/// <summary>
		/// An initial counter value of 0 is saved because the flag is set here, unlike
		/// CounterLength, where 0 is skipped.
		/// </summary>
		protected internal void SetInitialCounterValue(int Value)
		{
			FIsSetInitialCounterValue = true;
			FInitialCounterValue = Value;
		}
		
		public TElKMIPCryptographicParameters()
		{
			Clear();
		}
		
		/// <summary>
		/// Resets every field that SaveToNode checks to "absent". FRandomIV and
		/// FInitialCounterValue keep their old values, but their flags are cleared, so those values
		/// are not written.
		/// </summary>
		public void Clear()
		{
			FHashingAlgorithm = 0;
			FCryptographicAlgorithm = 0;
			FBlockCipherMode = 0;
			FPaddingMethod = 0;
			FKeyRoleType = 0;
			FDigitalSignatureAlgorithm = 0;
			FIVLength = 0;
			FTagLength = 0;
			FFixedFieldLength = 0;
			FInvocationFieldLength = 0;
			FCounterLength = 0;
			FIsSetRandomIV = false;
			FIsSetInitialCounterValue = false;
		}
		
		/// <summary>
		/// Returns true in every case, so the IsSet guards in SaveToNode and LoadFromNode do not
		/// throw.
		/// </summary>
		public bool IsSet()
		{
			bool Result = true;
			return Result;
		}
		
		/// <summary>
		/// AsAttributeValue picks the node's own tag: Attribute Value when the record sits inside
		/// an attribute, otherwise Cryptographic Parameters. LoadFromNode must get the same flag to
		/// accept the node.
		/// </summary>
		public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool AsAttributeValue = false)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Cryptographic Parameters");
			}
			if (AsAttributeValue)
			{
				ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE;
			}
			else
			{
				ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS;
			}
			// Marks ANode with type code 1 so the fields below become its children; existing
			// children of ANode are not removed first.
			ANode.TagType = 1;
			// Each field is written only when greater than zero, in fixed order; for example mode
			// 2 with hashing 0 yields a single block cipher mode child.
			if (FBlockCipherMode > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BLOCK_CIPHER_MODE, 5, FBlockCipherMode));
			}
			if (FPaddingMethod > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PADDING_METHOD, 5, FPaddingMethod));
			}
			if (FHashingAlgorithm > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM, 5, FHashingAlgorithm));
			}
			if (FKeyRoleType > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_ROLE_TYPE, 5, FKeyRoleType));
			}
			if (FDigitalSignatureAlgorithm > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM, 5, FDigitalSignatureAlgorithm));
			}
			if (FCryptographicAlgorithm > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, 5, FCryptographicAlgorithm));
			}
			// The two flag-guarded fields are written even when their values are false or 0.
			if (FIsSetRandomIV)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RANDOM_IV, FRandomIV));
			}
			if (FIVLength > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IV_LENGTH, 2, FIVLength));
			}
			if (FTagLength > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TAG_LENGTH, 2, FTagLength));
			}
			if (FFixedFieldLength > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIXED_FIELD_LENGTH, 2, FFixedFieldLength));
			}
			if (FInvocationFieldLength > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INVOCATION_FIELD_LENGTH, 2, FInvocationFieldLength));
			}
			if (FCounterLength > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COUNTER_LENGTH, 2, FCounterLength));
			}
			if (FIsSetInitialCounterValue)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIAL_COUNTER_VALUE, 2, FInitialCounterValue));
			}
		}
		
		public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool AsAttributeValue = false)
		{
			// Accepts the tag that matches the AsAttributeValue mode and rejects the other with
			// "Wrong Tag Name", so a saved node must be loaded with the same flag value.
			if (AsAttributeValue && SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE) || !AsAttributeValue && SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS))
			{
				Clear();
				{
					int i = 0;
					// stop is the last child index; with zero children it is -1, so the guard
					// below skips the loop and the record stays cleared.
					int stop = ANode.ChildNodesCount - 1;
					int BlockCipherModeValue = 0;
					int PaddingMethodValue = 0;
					int HashingAlgorithmValue = 0;
					int KeyRoleTypeValue = 0;
					int DigitalSignatureAlgorithmValue = 0;
					int CryptographicAlgorithmValue = 0;
					if (i <= stop)
					{
						// Incrementing stop turns it into the child count, so the do-while runs
						// for i = 0 up to count - 1; with 3 children stop goes 2 to 3 and i visits
						// 0, 1 and 2.
						stop++;
						do
						{
							// Each child is compared against every known tag. Children with other
							// tags are ignored, and when a tag repeats, the later child overwrites
							// the earlier value.
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BLOCK_CIPHER_MODE))
							{
								BlockCipherModeValue = ANode[i].ValueAsInteger;
								if (BlockCipherModeValue >= 1 && BlockCipherModeValue <= 17)
								{
									SetBlockCipherMode(BlockCipherModeValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Block Cipher Mode");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PADDING_METHOD))
							{
								PaddingMethodValue = ANode[i].ValueAsInteger;
								if (PaddingMethodValue >= 1 && PaddingMethodValue <= 10)
								{
									SetPaddingMethod(PaddingMethodValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Padding Method");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM))
							{
								HashingAlgorithmValue = ANode[i].ValueAsInteger;
								if (HashingAlgorithmValue >= 1 && HashingAlgorithmValue <= 13)
								{
									SetHashingAlgorithm(HashingAlgorithmValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Hashing Algorithm");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_ROLE_TYPE))
							{
								KeyRoleTypeValue = ANode[i].ValueAsInteger;
								if (KeyRoleTypeValue >= 1 && KeyRoleTypeValue <= 21)
								{
									SetKeyRoleType(KeyRoleTypeValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Key Role Type");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM))
							{
								DigitalSignatureAlgorithmValue = ANode[i].ValueAsInteger;
								if (DigitalSignatureAlgorithmValue >= 1 && DigitalSignatureAlgorithmValue <= 16)
								{
									SetDigitalSignatureAlgorithm(DigitalSignatureAlgorithmValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Digital Signature Algorithm");
								}
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
							{
								CryptographicAlgorithmValue = ANode[i].ValueAsInteger;
								if (CryptographicAlgorithmValue >= 1 && CryptographicAlgorithmValue <= 27)
								{
									SetCryptographicAlgorithm(CryptographicAlgorithmValue);
								}
								else
								{
									throw new SBKMIPConstants.EElKMIPError("Unknown Cryptographic Algorithm");
								}
							}
							// The remaining fields are passed straight to their setters; the
							// length fields take any integer here.
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RANDOM_IV))
							{
								SetRandomIV(ANode[i].ValueAsBoolean);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IV_LENGTH))
							{
								SetIVLength(ANode[i].ValueAsInteger);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TAG_LENGTH))
							{
								SetTagLength(ANode[i].ValueAsInteger);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIXED_FIELD_LENGTH))
							{
								SetFixedFieldLength(ANode[i].ValueAsInteger);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INVOCATION_FIELD_LENGTH))
							{
								SetInvocationFieldLength(ANode[i].ValueAsInteger);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COUNTER_LENGTH))
							{
								SetCounterLength(ANode[i].ValueAsInteger);
							}
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIAL_COUNTER_VALUE))
							{
								SetInitialCounterValue(ANode[i].ValueAsInteger);
							}
							i++;
						}
						while (!(i == stop));
					}
				}
				// The record is cleared at the start of a load, so fields missing from the node
				// end up absent rather than keeping earlier values.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Cryptographic Parameters");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Copies the source's values through its getters into the fields directly, so the range
		/// setters do not run again; Source must not be null.
		/// </summary>
		public void Assign(TElKMIPCryptographicParameters Source)
		{
			FBlockCipherMode = Source.BlockCipherMode;
			FPaddingMethod = Source.PaddingMethod;
			FHashingAlgorithm = Source.HashingAlgorithm;
			FKeyRoleType = Source.KeyRoleType;
			FDigitalSignatureAlgorithm = Source.DigitalSignatureAlgorithm;
			FCryptographicAlgorithm = Source.CryptographicAlgorithm;
			FRandomIV = Source.RandomIV;
			FIVLength = Source.IVLength;
			FTagLength = Source.TagLength;
			FFixedFieldLength = Source.FixedFieldLength;
			FInvocationFieldLength = Source.InvocationFieldLength;
			FCounterLength = Source.CounterLength;
			FInitialCounterValue = Source.InitialCounterValue;
			// Copying both flags makes the copy write exactly the same optional fields as the
			// source.
			FIsSetRandomIV = Source.IsSetRandomIV;
			FIsSetInitialCounterValue = Source.IsSetInitialCounterValue;
		}
		
		/// <summary>
		/// Each setter routes through its Set method, so the range rules and set flags apply to
		/// property assignment as well.
		/// </summary>
		public int BlockCipherMode { get { return FBlockCipherMode; } set { SetBlockCipherMode(value); } }
		public int PaddingMethod { get { return FPaddingMethod; } set { SetPaddingMethod(value); } }
		public int HashingAlgorithm { get { return FHashingAlgorithm; } set { SetHashingAlgorithm(value); } }
		public int KeyRoleType { get { return FKeyRoleType; } set { SetKeyRoleType(value); } }
		public int DigitalSignatureAlgorithm { get { return FDigitalSignatureAlgorithm; } set { SetDigitalSignatureAlgorithm(value); } }
		public int CryptographicAlgorithm { get { return FCryptographicAlgorithm; } set { SetCryptographicAlgorithm(value); } }
		public bool RandomIV { get { return FRandomIV; } set { SetRandomIV(value); } }
		public int IVLength { get { return FIVLength; } set { SetIVLength(value); } }
		public int TagLength { get { return FTagLength; } set { SetTagLength(value); } }
		public int FixedFieldLength { get { return FFixedFieldLength; } set { SetFixedFieldLength(value); } }
		public int InvocationFieldLength { get { return FInvocationFieldLength; } set { SetInvocationFieldLength(value); } }
		public int CounterLength { get { return FCounterLength; } set { SetCounterLength(value); } }
		public int InitialCounterValue { get { return FInitialCounterValue; } set { SetInitialCounterValue(value); } }
		public bool IsSetRandomIV { get { return FIsSetRandomIV; } }
		public bool IsSetInitialCounterValue { get { return FIsSetInitialCounterValue; } }
	}
	
	public class TElKMIPStringAttribute : TElKMIPAttribute
	{
		/// <summary>
		/// Clear resets this to an empty string; IsSet is not overridden here, so the base class
		/// decides whether the attribute counts as set.
		/// </summary>
		protected internal string FValue;
		protected internal override void Clear()
		{
			base.Clear();
			FValue = "";
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Written with type code 7 after the base children, mirroring the integer and date
			// attributes.
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 7, FValue));
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int i = LoadFromBaseNode(ANode);
				if (i >= 0)
				{
					// Read without any content check, so any string, including an empty one, is
					// stored as given.
					FValue = ANode[i].ValueAsString;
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
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Requires a TElKMIPStringAttribute source and raises "Invalid type cast" for other types
		/// before the base fields are copied.
		/// </summary>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPStringAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FValue = (Source as TElKMIPStringAttribute).Value;
		}
		
		/// <summary>
		/// The setter writes the field directly with no validation, unlike the enumerated integer
		/// attributes.
		/// </summary>
		public string Value { get { return FValue; } set { FValue = value; } }
	}
}
