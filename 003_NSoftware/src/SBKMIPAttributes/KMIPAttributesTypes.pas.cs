using System;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBDumper;
using SBUtils;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;
using static SBDumper.__Global;
/// <summary>
/// KMIP Attributes Types
/// </summary>

namespace SBKMIPAttributes
{

	#region TElKMIPAttribute

	/// <summary>
	/// Base for one named attribute of a managed object. Each subclass fixes its name in its
	/// constructor and must reject any node whose name differs from it.
	/// </summary>
	public abstract class TElKMIPAttribute : TSBDisposableBase
	{
		/// <summary>
		/// Attribute Name
		/// </summary>
		protected internal String FName;
		/// <summary>
		/// Attribute Index
		/// </summary>
		protected internal int FIndex;
		/// <summary>
		/// Attribute ReadOnly
		/// </summary>
		protected internal bool FReadOnly;
		/// <summary>
		/// Attribute Multiple
		/// </summary>
		protected internal bool FMultiple;

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public abstract void LoadFromNode(TElKMIPNode ANode);

		/// <summary>
		/// Internal Set Index
		/// </summary>
		/// <param name="Value">Value</param>
        /// <remarks> Value - [in] </remarks>
		protected internal void SetIndex(int Value)

		{
			// Only attributes that allow multiple instances keep an index; for single-instance
			// attributes any index is forced to 0, so SaveToNode never writes an index for them.
			if(FMultiple)
				FIndex = Value;
			else
				FIndex = 0;
		}

		/// <summary>
		/// Internal Load Base Attribute
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		/// <returns>Index of Value child node (-1 if not exists)</returns>
		protected internal int LoadFromBaseNode(TElKMIPNode ANode)

		{
			int b;
			String HN;
			// Stays -1 when no value child exists. Callers treat a negative result as an invalid
			// attribute.
			int Result = -1;
			HN = "";
			int stop = ANode.ChildNodesCount - 1;
			b = 0;
			if (b <= stop)
			{
				// The loop runs from 0 while b differs from the count, so the body runs once per
				// child; the surrounding check skips it entirely when there are no children.
				stop++;
				do
				{
					// The three tag checks are independent, not else-if. If a tag repeats, the
					// last occurrence wins: the last name, the last index and the position of the
					// last value child.
					if (CompareContent(ANode[b].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
					{
						HN = ANode[b].ValueAsString;
					}
					if (CompareContent(ANode[b].TagName, SB_KMIP_TAG_ATTRIBUTE_INDEX))
					{
						// The index read here bypasses SetIndex, so a single-instance attribute
						// can still take a nonzero index from the wire.
						FIndex = ANode[b].ValueAsInteger;
					}
					if (CompareContent(ANode[b].TagName, SB_KMIP_TAG_ATTRIBUTE_VALUE))
					{
						Result = b;
					}
					b++;
				}
				while (b != stop);
			}
			// The name check runs after the whole child scan, so the name child may appear in any
			// position. A missing or empty name, or one different from FName, rejects the node.
			// The comparison is against this instance's own name, so each subclass accepts only
			// nodes carrying its own attribute name.
			if (SBStrUtils.__Global.StringIsEmpty(HN) || !SBStrUtils.__Global.StringEquals(HN, FName))
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			return Result;
		}

		/// <summary>
		/// Clear Attribute
		/// </summary>
		protected internal virtual void Clear()

		{
			FIndex = 0;
		}

		/// <summary>
		/// Create Instance of TElKMIPAttribute 
		/// </summary>
		public TElKMIPAttribute() : base()
		{
			FName = "";
			FIndex = 0;
			FReadOnly = false;
			FMultiple = false;
		}

		/// <summary>
		/// Destroy Instance of TElKMIPAttribute 
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
		}

		/// <summary>
		/// Check if Attribute is Set
		/// </summary>
		/// <returns>True if Set</returns>
		public virtual bool IsSet()
		{
			// Only the name is checked here. Subclasses add their own value checks on top of this.
			bool Result = FName != "";
			return Result;
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public virtual void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			// This rewrites the tag and type of the node it is given and appends children; it does
			// not clear existing children first. Callers should pass a fresh node.
			ANode.TagName = SB_KMIP_TAG_ATTRIBUTE;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_NAME, 7, FName));
			// The index is written only when it is positive and the caller asks for it. An index
			// of 0 is the default and is never emitted, so a round trip through the node keeps it
			// as 0.
			if (FIndex > 0 && SaveIndex)
			{
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_INDEX, 2, FIndex, null));
			}
		}

		/// <summary>
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public virtual void Assign(TElKMIPAttribute Source)
		{
			// Reads the source through the public Index property, so the index is copied as is,
			// without passing through SetIndex.
			FIndex = Source.Index;
			FName = Source.Name;
		}

		/// <summary>
		/// This method is intended to be overridden in classes descending from
		/// this one.
		/// The method should return True when argument corresponds to the Object 
		/// Type value this attribute may be associated with.
		/// </summary>
		/// <param name="ObjectType">Object Type value to be tested</param>
		/// <returns>True if this object type is supported by attribute</returns>
        /// <remarks> ObjectType - [in]</remarks>
		public virtual bool IsSupportedObject(int ObjectType)
		{
			// By default an attribute may attach to any object type. Subclasses narrow this.
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// Attribute Name
		/// </summary>
		public String Name => FName;

		/// <summary>
		/// Attribute Index
		/// </summary>
		public int Index
		{
			get { return FIndex; }
			set
			{
				// Routed through SetIndex so that single-instance attributes always keep an index
				// of 0.
				SetIndex(value); 
			}
		}

		/// <summary>
		/// Attribute ReadOnly
		/// </summary>
		public bool ReadOnly => FReadOnly;

		/// <summary>
		/// Attribute Multiple
		/// </summary>
		public bool Multiple => FMultiple;
	}

	/// <summary>
	/// TElKMIPAttribute
	/// </summary>
	#endregion

	#region TElKMIPIntegerAttribute

	public abstract class TElKMIPIntegerAttribute : TElKMIPAttribute
	{

		/// <summary>
		/// Attribute Value
		/// </summary>
		protected internal int FValue;
		protected internal abstract void SetValue(int Value);
		protected internal override void Clear()
		{
			base.Clear();
			FValue = 0;
		}
		/// <summary>
		/// Check if Attribute is Set
		/// </summary>
		/// <returns>True if Set</returns>
		public override bool IsSet()
		{
			// A value of 0 (the Clear state) or any negative value means unset. SaveToNode
			// therefore refuses to write such an attribute, and LoadFromNode rejects a node that
			// produced one.
			bool Result = base.IsSet() && FValue > 0;
			return Result;
		}

		/// <summary>
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public override void Assign(TElKMIPAttribute Source)
		{
			// Only another integer attribute is accepted. Any integer subclass passes, so the
			// value is copied without this class's SetValue range check.
			if (!(Source is TElKMIPIntegerAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FValue = ((TElKMIPIntegerAttribute)Source).Value;
		}

		/// <summary>
		/// Attribute Value
		/// </summary>
		public int Value
		{
			get { return FValue; }
			set
			{
				SetValue(value); 
			}
		}
		public TElKMIPIntegerAttribute()
		{
		}
	}

	/// <summary>
	/// TElKMIPIntegerAttribute
	/// </summary>
	#endregion

	#region TElKMIPObjectTypeAttribute

	public class TElKMIPObjectTypeAttribute : TElKMIPIntegerAttribute
	{

		/// <summary>
		/// Set Value
		/// </summary>
		/// <param name="Value">Value</param>
		protected internal override void SetValue(int Value)
		{
			// Accepts only 1 through 9 inclusive; anything else throws instead of being clamped.
			// For example, 0 and 10 are both rejected.
			if (Value >= 1 && Value <= 9)
			{
				FValue = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Object Type");
			}
		}

		/// <summary>
		/// Create Instance of TElKMIPObjectTypeAttribute 
		/// </summary>
		public TElKMIPObjectTypeAttribute() : base()
		{
			// Clear runs before the name is set. It only resets the index and the value, so the
			// name is unaffected.
			Clear();
			FName = "Object Type";
			FReadOnly = true;
		}

		/// <summary>
		/// Create Instance of TElKMIPObjectTypeAttribute 
		/// </summary>
		/// <param name="Value">Object Type Value</param>
        /// <remarks> Value - [in] </remarks>
		public TElKMIPObjectTypeAttribute(int Value) : this()
		{
			// Chained to the parameterless constructor first, so the name and the read-only flag
			// are already set when the value is validated.
			SetValue(Value);
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// The value child carries the object-type tag as its enumeration context alongside the
			// integer.
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SB_KMIP_TAG_OBJECT_TYPE));
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				// Resets the index and value first, so fields from an earlier load cannot survive
				// a partial or failing load.
				Clear();
				int I = LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					int V;
					V = ANode[I].ValueAsInteger;
					// This repeats SetValue's range check so that a bad value on the wire throws
					// the same error before any assignment. The later IsSet check then also
					// catches a missing name.
					if (V >= 1 && V <= 9)
					{
						SetValue(V);
					}
					else
					{
						throw new EElKMIPError("Unknown Object Type");
					}
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
	}

	/// <summary>
	/// TElKMIPObjectTypeAttribute
	/// </summary>
	#endregion

	#region TElKMIPCommonAttribute

	public class TElKMIPCommonAttribute : TElKMIPAttribute
	{

		/// <summary>
		/// Attribute Value
		/// </summary>
		protected internal String FValue;
		/// <summary>
		/// Also resets the string value to empty. IsSet does not look at the value, so an empty
		/// value still counts as set.
		/// </summary>
		protected internal override void Clear()

		{
			base.Clear();
			FValue = "";
		}
		/// <summary>
		/// Create Instance of TElKMIPCommonAttribute 
		/// </summary>
		/// <param name="Name">Attribute Name</param>
		/// <param name="Value">Attribute Value</param>
        /// <remarks> Name - [in]</remarks>
        /// <remarks> Value - [in]</remarks>
		public TElKMIPCommonAttribute(String Name, String Value = "") : base()
		{
			// The name comes from the caller, so any name can be used. LoadFromNode then accepts
			// only nodes whose name matches it exactly.
			FValue = Value;
			FName = Name;
			FMultiple = true;
		}
		/// <summary>
		/// Check if Attribute is Set
		/// </summary>
		/// <returns>True if Set</returns>
		public override bool IsSet()
		{
			// The value is ignored, so an attribute with a name and an empty value is still saved
			// and loaded.
			bool Result = base.IsSet();
			return Result;
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 7, FValue));
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I = LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					// If there are several value children, the string of the last one is kept.
					FValue = ANode[I].ValueAsString;
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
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
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCommonAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// The name is already copied by the base Assign; this second copy gives the same
			// result.
			FName = ((TElKMIPCommonAttribute)Source).Name;
			FValue = ((TElKMIPCommonAttribute)Source).Value;
		}

		/// <summary>
		/// Attribute Name
		/// </summary>
		public new String Name
		{
			get { return FName; }
			set
			{
				FName = value; 
			}
		}

		/// <summary>
		/// Attribute Value
		/// </summary>
		public String Value
		{
			get { return FValue; }
			set
			{
				FValue = value; 
			}
		}
	}

	/// <summary>
	/// TElKMIPCommonAttribute
	/// </summary>
	#endregion

	#region TElKMIPLinkAttribute

	public class TElKMIPLinkAttribute : TElKMIPAttribute
	{

		/// <summary>
		/// Link Type
		/// </summary>
		protected internal int FLinkType;
		/// <summary>
		/// Object Identifier
		/// </summary>
		protected internal String FObjectIdentifier;
		protected internal void SetLinkType(int Value)

		{
			// Link types are limited to 257 through 267 inclusive, so both 256 and 268 throw.
			if (Value >= 257 && Value <= 267)
			{
				FLinkType = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown LinkType");
			}
		}
		protected internal override void Clear()

		{
			base.Clear();
			// Zero lies outside the valid link range, so after Clear, IsSet stays false until a
			// valid type is loaded or set.
			FLinkType = 0;
			FObjectIdentifier = "";
		}
		/// <summary>
		/// Create Instance of TElKMIPLinkAttribute 
		/// </summary>
		public TElKMIPLinkAttribute() : base()
		{
			Clear();
			FName = "Link";
			FMultiple = true;
		}

		/// <summary>
		/// Create Instance of TElKMIPLinkAttribute 
		/// </summary>
		/// <param name="LinkType">Link Type</param>
		/// <param name="ObjectIdentifier">Object Identifier</param>
		/// <param name="Index">Index</param>
        /// <remarks> LinkType - [in]</remarks>
        /// <remarks> ObjectIdentifier - [in]</remarks>
        /// <remarks> Index - [in]</remarks>
		public TElKMIPLinkAttribute(int LinkType, String ObjectIdentifier, int Index = 0) : this()
		{

			SetLinkType(LinkType);
			FObjectIdentifier = ObjectIdentifier;
			// The index is written straight to the field, not through SetIndex. This class allows
			// multiple instances, so SetIndex would keep it unchanged anyway.
			FIndex = Index;
		}
		/// <summary>
		/// Check if Attribute is Set
		/// </summary>
		/// <returns>True if Set</returns>
		public override bool IsSet()
		{
			// Needs a name, a link type above 0 and a non-empty identifier. After LoadFromNode
			// this makes both the link-type child and the identifier child required.
			bool Result = base.IsSet() && (FLinkType > 0) && (FObjectIdentifier != "");
			return Result;
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// The value child is a structure that holds both the link type and the linked
			// identifier.
			int I = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[I].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LINK_TYPE, 5, FLinkType, null));
			ANode[I].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER, 7, FObjectIdentifier));
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I;
				I = LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					int NI;
					TElKMIPNode N = ANode[I];
					int stop = N.ChildNodesCount - 1;
					int b = 0;
					if (b <= stop)
					{
						stop++;
						do
						{
							// Both tags are matched in one pass, in any order. A later duplicate
							// replaces the earlier one, and other children are ignored.
							if (CompareContent(N[b].TagName, SB_KMIP_TAG_LINK_TYPE))
							{
								NI = N[b].ValueAsInteger;
								// This check comes before SetLinkType so that an out-of-range type
								// on the wire throws the same error.
								if (NI >= 257 && NI <= 267)
								{
									SetLinkType(NI);
								}
								else
								{
									throw new EElKMIPError("Unknown LinkType");
								}
							}
							if (CompareContent(N[b].TagName, SB_KMIP_TAG_LINKED_OBJECT_IDENTIFIER))
							{
								FObjectIdentifier = N[b].ValueAsString;
							}
							b++;
						}
						while (b != stop);
					}
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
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
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPLinkAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// Copied into the fields directly. The source was already range-checked when its value
			// was set.
			FLinkType = ((TElKMIPLinkAttribute)Source).LinkType;
			FObjectIdentifier = ((TElKMIPLinkAttribute)Source).ObjectIdentifier;
		}

		/// <summary>
		/// Link Type
		/// </summary>
		public int LinkType
		{
			get { return FLinkType; }
			set
			{
				SetLinkType(value); 
			}
		}

		/// <summary>
		/// Object Identifier
		/// </summary>
		public String ObjectIdentifier
		{
			get { return FObjectIdentifier; }
			set
			{
				FObjectIdentifier = value; 
			}
		}
	}

	/// <summary>
	/// TElKMIPLinkAttribute
	/// </summary>
	#endregion

	#region TElKMIPCryptographicAlgorithmAttribute

	public class TElKMIPCryptographicAlgorithmAttribute : TElKMIPIntegerAttribute
	{
		protected internal override void SetValue(int Value)
		{
			// Accepts only 1 through 27 inclusive; anything else throws.
			if (Value >= 1 && Value <= 27)
			{
				FValue = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Cryptographic Algorithm");
			}
		}

		/// <summary>
		/// Create Instance of TElKMIPCryptographicAlgorithmAttribute 
		/// </summary>
		public TElKMIPCryptographicAlgorithmAttribute() : base()
		{
			Clear();
			FName = "Cryptographic Algorithm";
			FReadOnly = true;
		}
		/// <summary>
		/// Create Instance of TElKMIPCryptographicAlgorithmAttribute 
		/// </summary>
		/// <param name="Value">Cryptographic Algorithm Value</param>
        /// <remarks> Value - [in] </remarks>
		public TElKMIPCryptographicAlgorithmAttribute(int Value) : this()
		{
			SetValue(Value);
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM));
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I = LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					int V;
					V = ANode[I].ValueAsInteger;
					// Mirrors SetValue's range so that an out-of-range value from the node is
					// rejected with the same message.
					if (V >= 1 && V <= 27)
					{
						SetValue(V);
					}
					else
					{
						throw new EElKMIPError("Unknown Cryptographic Algorithm");
					}
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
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
		/// This method is intended to be overridden in classes descending from
		/// this one.
		/// The method should return True when argument corresponds to the Object 
		/// Type value this attribute may be associated with.
		/// </summary>
		/// <param name="ObjectType">Object Type value to be tested</param>
		/// <returns>True if this object type is supported by attribute</returns>
        /// <remarks> ObjectType - [in]</remarks>
		public override bool IsSupportedObject(int ObjectType)
		{
			bool Result = false;
			// Only object types 1 to 5 and 9 can carry this attribute; 6, 7, 8 and any other value
			// return false.
			switch (ObjectType)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 9:
					Result = true;
					break;
			}
			return Result;
		}
	}

	/// <summary>
	/// TElKMIPCryptographicAlgorithmAttribute
	/// </summary>
	#endregion

	#region TElKMIPCryptographicParametersAttribute

	public class TElKMIPCryptographicParametersAttribute : TElKMIPAttribute
	{
		/// <summary>
		/// Cryptographic Parameters
		/// </summary>
		protected internal TElKMIPCryptographicParameters FCryptographicParameters;

		protected internal int GetBlockCipherMode()
		{
			int Result = FCryptographicParameters.BlockCipherMode;
			return Result;
		}
		protected internal int GetPaddingMethod()
		{
			int Result = FCryptographicParameters.PaddingMethod;
			return Result;
		}
		protected internal int GetHashingAlgorithm()
		{
			int Result = FCryptographicParameters.HashingAlgorithm;
			return Result;
		}
		protected internal int GetKeyRoleType()
		{
			int Result = FCryptographicParameters.KeyRoleType;
			return Result;
		}
		protected internal int GetDigitalSignatureAlgorithm()
		{
			int Result = FCryptographicParameters.DigitalSignatureAlgorithm;
			return Result;
		}
		protected internal int GetCryptographicAlgorithm()
		{
			int Result = FCryptographicParameters.CryptographicAlgorithm;
			return Result;
		}
		protected internal bool GetRandomIV()
		{
			bool Result = FCryptographicParameters.RandomIV;
			return Result;
		}
		protected internal int GetIVLength()
		{
			int Result = FCryptographicParameters.IVLength;
			return Result;
		}
		protected internal int GetTagLength()
		{
			int Result = FCryptographicParameters.TagLength;
			return Result;
		}
		protected internal int GetFixedFieldLength()
		{
			int Result = FCryptographicParameters.FixedFieldLength;
			return Result;
		}
		protected internal int GetInvocationFieldLength()
		{
			int Result = FCryptographicParameters.InvocationFieldLength;
			return Result;
		}
		protected internal int GetCounterLength()
		{
			int Result = FCryptographicParameters.CounterLength;
			return Result;
		}
		protected internal int GetInitialCounterValue()
		{
			int Result = FCryptographicParameters.InitialCounterValue;
			return Result;
		}

		protected internal void SetBlockCipherMode(int Value)

		{
			FCryptographicParameters.BlockCipherMode = Value;
		}
		protected internal void SetPaddingMethod(int Value)

		{
			FCryptographicParameters.PaddingMethod = Value;
		}
		protected internal void SetHashingAlgorithm(int Value)

		{
			FCryptographicParameters.HashingAlgorithm = Value;
		}
		protected internal void SetKeyRoleType(int Value)

		{
			FCryptographicParameters.KeyRoleType = Value;
		}
		protected internal void SetDigitalSignatureAlgorithm(int Value)

		{
			FCryptographicParameters.DigitalSignatureAlgorithm = Value;
		}
		protected internal void SetCryptographicAlgorithm(int Value)

		{
			FCryptographicParameters.CryptographicAlgorithm = Value;
		}
		protected internal void SetRandomIV(bool Value)

		{
			FCryptographicParameters.RandomIV = Value;
		}
		protected internal void SetIVLength(int Value)

		{
			FCryptographicParameters.IVLength = Value;
		}
		protected internal void SetTagLength(int Value)

		{
			FCryptographicParameters.TagLength = Value;
		}
		protected internal void SetFixedFieldLength(int Value)

		{
			FCryptographicParameters.FixedFieldLength = Value;
		}
		protected internal void SetInvocationFieldLength(int Value)

		{
			FCryptographicParameters.InvocationFieldLength = Value;
		}
		protected internal void SetCounterLength(int Value)

		{
			FCryptographicParameters.CounterLength = Value;
		}
		protected internal void SetInitialCounterValue(int Value)

		{
			FCryptographicParameters.InitialCounterValue = Value;
		}

		/// <summary>
		/// Clear is never called from this constructor. The parameters object starts in its own
		/// freshly created state.
		/// </summary>
		protected internal override void Clear()

		{
			base.Clear();
			FCryptographicParameters.Clear();
		}
		/// <summary>
		/// Create Instance of TElKMIPCryptographicParametersAttribute 
		/// </summary>
		public TElKMIPCryptographicParametersAttribute() : base()
		{
			// The parameters object is owned by this attribute. It is created here and freed in
			// Destroy, so it is never null while the attribute is alive.
			FCryptographicParameters = new TElKMIPCryptographicParameters();
			FName = "Cryptographic Parameters";
			FMultiple = true;
		}
		/// <summary>
		/// Destroy Instance of TElKMIPCryptographicParametersAttribute 
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FCryptographicParameters;
			// FreeAndNil works on an object reference, so the field is routed through a temporary
			// and the null result is written back to the field.
			FreeAndNil(ref TempObj);
			FCryptographicParameters = (TElKMIPCryptographicParameters)TempObj;
			base.Destroy();
		}
		/// <summary>
		/// Check if Attribute is Set
		/// </summary>
		/// <returns>True if Set</returns>
		public override bool IsSet()
		{
			// Requires at least one parameter to be set in the nested parameters object, not only
			// the attribute name.
			bool Result = base.IsSet() && FCryptographicParameters.IsSet();
			return Result;
		}

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="SaveIndex">If True also save Index</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> SaveIndex - [in] </remarks>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Adds an empty child and lets the parameters object fill it in. The true argument is
			// passed through unchanged to the parameters object's SaveToNode.
			FCryptographicParameters.SaveToNode(ANode[ANode.AddChildNode(null)], true);
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int I = LoadFromBaseNode(ANode);
				if (I >= 0)
				{
					// The value child is handed to the parameters object, which reads the fields
					// itself.
					FCryptographicParameters.LoadFromNode(ANode[I], true);
				}
				else
				{
					throw new EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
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
		/// This method is intended to be overridden in classes descending from
		/// this one.
		/// The method should return True when argument corresponds to the Object 
		/// Type value this attribute may be associated with.
		/// </summary>
		/// <param name="ObjectType">Object Type value to be tested</param>
		/// <returns>True if this object type is supported by attribute</returns>
        /// <remarks> ObjectType - [in]</remarks>
		public override bool IsSupportedObject(int ObjectType)
		{
			// Same object-type rule as the cryptographic algorithm attribute: types 1 to 5 and 9
			// only.
			bool Result = false;
			switch (ObjectType)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 9:
					Result = true;
					break;
			}
			return Result;
		}

		/// <summary>
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCryptographicParametersAttribute))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// Copies the parameter contents into this attribute's own parameters object. The
			// source object is not shared.
			FCryptographicParameters.Assign(((TElKMIPCryptographicParametersAttribute)Source).FCryptographicParameters);
		}

		/// <summary>
		/// Assign Attribute
		/// </summary>
		/// <param name="Source">Source</param>
        /// <remarks> Source - [in] </remarks>
		public void Assign(TElKMIPCryptographicParameters Source)
		{
			FCryptographicParameters.Assign(Source);
		}

		/// <summary>
		/// Block Cipher Mode
		/// </summary>
		public int BlockCipherMode
		{
			get {
				return GetBlockCipherMode(); }
			set
			{
				SetBlockCipherMode(value); 
			}
		}

		/// <summary>
		/// Padding Method
		/// </summary>
		public int PaddingMethod
		{
			get {
				return GetPaddingMethod(); }
			set
			{
				SetPaddingMethod(value); 
			}
		}

		/// <summary>
		/// Hashing Algorithm
		/// </summary>
		public int HashingAlgorithm
		{
			get {
				return GetHashingAlgorithm(); }
			set
			{
				SetHashingAlgorithm(value); 
			}
		}

		/// <summary>
		/// Key Role Type
		/// </summary>
		public int KeyRoleType
		{
			get {
				return GetKeyRoleType(); }
			set
			{
				SetKeyRoleType(value); 
			}
		}

		/// <summary>
		/// Digital Signature Algorithm
		/// </summary>
		public int DigitalSignatureAlgorithm
		{
			get {
				return GetDigitalSignatureAlgorithm(); }
			set
			{
				SetDigitalSignatureAlgorithm(value); 
			}
		}

		/// <summary>
		/// Cryptographic Algorithm
		/// </summary>
		public int CryptographicAlgorithm
		{
			get {
				return GetCryptographicAlgorithm(); }
			set
			{
				SetCryptographicAlgorithm(value); 
			}
		}

		/// <summary>
		/// Random IV
		/// </summary>
		public bool RandomIV
		{
			get {
				return GetRandomIV(); }
			set
			{
				SetRandomIV(value); 
			}
		}

		/// <summary>
		/// IV Length
		/// </summary>
		public int IVLength
		{
			get {
				return GetIVLength(); }
			set
			{
				SetIVLength(value); 
			}
		}

		/// <summary>
		/// Tag Length
		/// </summary>
		public int TagLength
		{
			get {
				return GetTagLength(); }
			set
			{
				SetTagLength(value); 
			}
		}

		/// <summary>
		/// Fixed Field Length
		/// </summary>
		public int FixedFieldLength
		{
			get {
				return GetFixedFieldLength(); }
			set
			{
				SetFixedFieldLength(value); 
			}
		}

		/// <summary>
		/// Invocation Field Length
		/// </summary>
		public int InvocationFieldLength
		{
			get {
				return GetInvocationFieldLength(); }
			set
			{
				SetInvocationFieldLength(value); 
			}
		}

		/// <summary>
		/// Counter Length
		/// </summary>
		public int CounterLength
		{
			get {
				return GetCounterLength(); }
			set
			{
				SetCounterLength(value); 
			}
		}

		/// <summary>
		/// InitialCounter Value
		/// </summary>
		public int InitialCounterValue
		{
			get {
				return GetInitialCounterValue(); }
			set
			{
				SetInitialCounterValue(value); 
			}
		}
	}

	/// <summary>
	/// TElKMIPCryptographicParametersAttribute
	/// </summary>
	#endregion

	#region TElKMIPTemplateAttribute

	public class TElKMIPTemplateAttribute : TElKMIPAttributesList
	{

		/// <summary>
		/// Save Attribute to Node
		/// </summary>
		/// <param name="ANode">Node</param>
		/// <param name="TemplateType">Template Type</param>
        /// <remarks> ANode - [in] </remarks>
        /// <remarks> TemplateType - [in] </remarks>
		public void SaveToNode(TElKMIPNode ANode, TSBKMIPTemplateAttributeType TemplateType = TSBKMIPTemplateAttributeType.tatDefault)
		{
			// An empty or unset list is refused rather than written as an empty template.
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Template Attribute");
			}
			// Any other enum value leaves the node's existing tag name in place.
			switch (TemplateType)
			{
				case TSBKMIPTemplateAttributeType.tatDefault:
					ANode.TagName = SB_KMIP_TAG_TEMPLATE_ATTRIBUTE;
					break;
				case TSBKMIPTemplateAttributeType.tatCommon:
					ANode.TagName = SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE;
					break;
				case TSBKMIPTemplateAttributeType.tatPrivate:
					ANode.TagName = SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE;
					break;
				case TSBKMIPTemplateAttributeType.tatPublic:
					ANode.TagName = SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE;
					break;
			}
			ANode.TagType = 1;
			SaveToParentNode(ANode);
		}

		/// <summary>
		/// Load Attribute from Node
		/// </summary>
		/// <param name="ANode">Node</param>
        /// <remarks> ANode - [in] </remarks>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			// Any of the four template tags is accepted. The type that was used is not kept, so
			// saving again with the default type can change the tag.
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE) || CompareContent(ANode.TagName, SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE) || CompareContent(ANode.TagName, SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE) || CompareContent(ANode.TagName, SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
			{
				// Existing items are dropped first, so the loaded list reflects only this node.
				Clear();
				int b;
				int I;
				TElKMIPAttributeFactory AF = new TElKMIPAttributeFactory();
				try
				{
					int stop = ANode.ChildNodesCount - 1;
					b = 0;
					if (b <= stop)
					{
					stop++;
					do
					{
						// Children that are not attributes are skipped silently.
						if (CompareContent(ANode[b].TagName, SB_KMIP_TAG_ATTRIBUTE))
						{
							try
							{
								// The factory picks the concrete attribute class from the child.
								// The new item is added to the list before it loads, so if its
								// load throws, it stays in the list.
								I = Add(AF.CreateInstance(ANode[b]));
								if (I >= 0)
								{
									GetItems(I).LoadFromNode(ANode[b]);
								}
								else
								{
									throw new EElKMIPError("Invalid Template Attribute");
								}
							}
							catch (Exception E)
							{
								// Diagnostic output only runs when a dumper is attached and
								// enabled. The exception is always re-thrown, so one bad attribute
								// stops the whole template load.
								if ((Dumper != null) && (Dumper.Level != TSBDumperDetailLevel.ddlNone))
								{
									Dumper.WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPTemplateAttribute", "LoadFromNode", E.Message);
									Dumper.WriteString(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPTemplateAttribute", "LoadFromNode", "Node with an error:");
									DumperKMIPNode(TSBDumperDetailLevel.ddlError, InternalObjectID, "KMIPCommon", "SBKMIPAttributes", "TElKMIPTemplateAttribute", "LoadFromNode", ANode);
								}
								throw;
							}
						}
					b++;
					}
					while (b != stop);
					}
				}
				finally
				{

					// The factory is freed in the finally block, whether the loop ends normally or
					// an attribute throws.
					object TempObj = AF;
					FreeAndNil(ref TempObj);
					AF = (TElKMIPAttributeFactory)TempObj;
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
	}

	/// <summary>
	/// TElKMIPTemplateAttribute
	/// </summary>
	#endregion
}
