using System;
using SBUtils;
using SBProviderInterfaces;
using SBCustomCertStorage;
using SBBaseClasses;
using SBSocket;
using SBKMIPConstants;
using SBStrUtils;
using SBLists;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPEncodingCommon
{
	/// <summary>
	///   Represents a generic KMIP node for both structures and fields.
	/// </summary>
	/// <remarks>
	///   The <see cref="TElKMIPNode">TElKMIPNode</see> Class offers possibility to add new child nodes or access existing ones by index in an array-like manner.
	/// </remarks>
	public class TElKMIPNode : TSBDisposableBase
	{
		/// <summary>
		/// Every value is kept as text in FValue, and the typed getters parse that text on each
		/// call.
		/// </summary>
		private byte[] FTagName;
		private int FTagType;
		private string FValue;
		private DateTime FDateTimeValue;
		/// <summary>
		/// This is filled only by the string and byte-array constructors and by
		/// SetValueAsByteArray. The other setters leave it as it was, which is null after the
		/// default constructor.
		/// </summary>
		private byte[] FByteArrayValue;
		private byte[] FEnumTagName;
		private ArrayList FChildNodes;

		/// <summary>
		/// True only when EnumTagName is the cryptographic usage mask tag or the storage status
		/// mask tag.
		/// </summary>
		private bool GetIsMask()
		{
			return CompareContent(FEnumTagName, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK) ||
				CompareContent(FEnumTagName, SB_KMIP_TAG_STORAGE_STATUS_MASK);
		}


		private void SetTagName(byte[] Value)
		{
            // The array is copied, so later changes to the caller's array do not alter the node.
            FTagName = CloneArray(Value);
		}

		private void SetEnumTagName(byte[] Value)
		{
            FEnumTagName = CloneArray(Value);
		}

		private TElKMIPNode GetChildNodes(int Index)
		{
			TElKMIPNode Result;
			
			// An index at or past Count gives null instead of throwing.
			if (Index < FChildNodes.Count)
				Result = (FChildNodes[Index] as TElKMIPNode);
			else
				Result = null;
			
			return Result;
		}

		private int GetChildNodesCount()
		{			
			int Result = FChildNodes.Count;
			
			return Result;
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
        public TElKMIPNode()
        {
            // The defaults are an empty tag name, the structure type, an empty value and no
            // children.
            FTagName = EmptyArray();
            FTagType = (int)EElKMIPType.elktStructure;
            FValue = "";
            FEnumTagName = EmptyArray();
            FDateTimeValue = EmptyDateTime();

			FChildNodes = new ArrayList();
        }

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName) :
            this()
        {
			FTagName = CloneArray(TagName);
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		TagType - specifies the type of the node
		///		Value - specifies the value of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName, int TagType, string Value) :
            this()
        {
			FTagName = CloneArray(TagName);
			FTagType = TagType;
			FValue = Value;
            // The UTF-8 bytes are also stored so ValueAsByteArray works for nodes built from a
            // string.
            FByteArrayValue = StrToUTF8(Value);
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		TagType - specifies the type of the node
		///		Value - specifies the value of the node
		///     EnumTagName - specifies the tag name of the enumeration; the node's tag name is used if null
		/// </remarks>
		public TElKMIPNode(byte[] TagName, int TagType, int Value, byte[] EnumTagName = null) :
			this(TagName, TagType, IntToStr(Value))
        {
			// With no enumeration tag name given, the node's own tag is used. For example, an
			// unwrap mode node gets the unwrap mode tag as its EnumTagName.
			if (EnumTagName == null)
				FEnumTagName = CloneArray(FTagName);
			else
				FEnumTagName = CloneArray(EnumTagName);
	
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		TagType - specifies the type of the node
		///		Value - specifies the value of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName, int TagType, long Value) :
            this(TagName, TagType, IntToStr(Value))
        {
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		Value - specifies the value of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName, bool Value) :
            this(TagName, (int)EElKMIPType.elktBoolean, SBBoolToStr(Value))
        {
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		Value - specifies the value of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName, DateTime Value) :
			this()
		{
			FTagName = CloneArray(TagName);
			FTagType = (int)EElKMIPType.elktDateTime;
			// Both the text and the DateTime are kept. ValueAsDateTime returns the stored
			// DateTime, not a value parsed back from the text.
			FValue = DateTimeToString(Value);
			FDateTimeValue = Value;
		}

		/// <summary>
		/// TElKMIPNode.Create
		/// Creates an instance of the TElKMIPNode class
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		TagName - specifies the name of the node
		///		TagType - specifies the type of the node
		///		Value - specifies the value of the node
		/// </remarks>
		public TElKMIPNode(byte[] TagName, int TagType, byte[] Value) :
            this()
        {
			FTagName = CloneArray(TagName);
			FTagType = TagType;
			FValue = UTF8ToStr(Value);
			FByteArrayValue = CloneArray(Value);
		}

		/// <summary>
		/// TElKMIPNode.Destroy
		/// Destroys an instance of the TElKMIPNode class and frees any memory associated with the instance
		/// </summary>
		public override void Destroy()
		{
			// Children are cleared before the list itself is freed and set to null.
			if (FChildNodes.Count > 0)
			{
				ClearChildNodes();
			}
			object ChildNodesTemp = FChildNodes;
			FreeAndNil(ref ChildNodesTemp);
			FChildNodes = (ArrayList)ChildNodesTemp;

            base.Destroy();
        }

		#region Getters and Setters

		/// <summary>
		/// TElKMIPNode.GetValueAsString/TElKMIPNode.ValueAsString
		/// Gets the value of the TElKMIPNode instance in a string representation
		/// </summary>
		public string GetValueAsString()
		{
			string Result = FValue;
			return Result;
		}

		/// <summary>
		/// TElKMIPNode.GetValueAsInteger/TElKMIPNode.ValueAsInteger
		/// Gets the value of the TElKMIPNode instance in an integer representation
		/// </summary>
		public int GetValueAsInteger()
		{
			// Text that does not parse gives 0, so "abc" reads the same as a stored 0.
			int Result = StrToIntDef(FValue, 0);

			return Result;
		}

		/// <summary>
		/// TElKMIPNode.GetValueAsInt64/TElKMIPNode.ValueAsInt64
		/// Gets the value of the TElKMIPNode instance in a 64-bit integer representation
		/// </summary>
		public Int64 GetValueAsInt64()
		{
			// The same rule applies here: text that does not parse gives 0.
			Int64 Result = StrToInt64Def(FValue, 0);
			return Result;
		}

		/// <summary>
		/// TElKMIPNode.GetValueAsBoolean/TElKMIPNode.ValueAsBoolean
		/// Gets the value of the TElKMIPNode instance in a boolean representation
		/// </summary>
		public bool GetValueAsBoolean()
		{
			bool Result;

			Result = SBStrToBool(FValue);

			return Result;
		}
		/// <summary>
		/// TElKMIPNode.GetValueAsDateTime/TElKMIPNode.ValueAsDateTime
		/// Gets the value of the TElKMIPNode instance in a date time representation
		/// </summary>
		public DateTime GetValueAsDateTime()
		{
			DateTime Result = FDateTimeValue;
			return Result;
		}

		/// <summary>
		/// TElKMIPNode.GetValueAsByteArray/TElKMIPNode.ValueAsByteArray
		/// Gets the value of the TElKMIPNode instance in a byte array representation
		/// </summary>
		public byte[] GetValueAsByteArray()
		{		
			byte[] Result = FByteArrayValue;
			return Result;
		}

		/// <summary>
		/// TElKMIPNode.SetValueAsString/TElKMIPNode.ValueAsString
		/// Sets the value of the TElKMIPNode instance in a string representation
		/// </summary>
		public void SetValueAsString(string Value)
		{		
				FValue = Value;
				FByteArrayValue = StrToUTF8(Value);
		}

		/// <summary>
		/// TElKMIPNode.SetValueAsInteger/TElKMIPNode.ValueAsInteger
		/// Sets the value of the TElKMIPNode instance in an integer representation
		/// </summary>
		public void SetValueAsInteger(int Value)
		{
				// Only the text changes; FByteArrayValue and FDateTimeValue keep their earlier
				// contents.
				FValue = IntToStr(Value);
		}

		/// <summary>
		/// TElKMIPNode.SetValueAsInt64/TElKMIPNode.ValueAsInt64
		/// Sets the value of the TElKMIPNode instance in a 64-bit integer representation
		/// </summary>
		public void SetValueAsInt64(Int64 Value)
		{
				FValue = IntToStr(Value);
		}
		
		/// <summary>
		/// TElKMIPNode.SetValueAsBoolean/TElKMIPNode.ValueAsBoolean
		/// Sets the value of the TElKMIPNode instance in a boolean representation
		/// </summary>
		public void SetValueAsBoolean(bool Value)
		{
			FValue = SBBoolToStr(Value);
		}

		/// <summary>
		/// TElKMIPNode.SetValueAsDateTime/TElKMIPNode.ValueAsDateTime
		/// Sets the value of the TElKMIPNode instance in a date time representation
		/// </summary>
		public void SetValueAsDateTime(DateTime Value)
		{
			// The text and the DateTime are updated together so the string and DateTime getters
			// agree.
			FValue = DateTimeToString(Value);
			FDateTimeValue = Value;
		}

		/// <summary>
		/// TElKMIPNode.SetValueAsByteArray/TElKMIPNode.ValueAsByteArray
		/// Sets the value of the TElKMIPNode instance in a byte array representation
		/// </summary>
		public void SetValueAsByteArray(byte[] Value)
		{
				// The text and the byte copy are both updated, so the string and byte-array
				// getters stay consistent.
				FValue = UTF8ToStr(Value);
				FByteArrayValue = CloneArray(Value);
		}

        #endregion           

		/// <summary>
		/// TElKMIPNode.RemoveChildNode
		/// Removes the specified child node from the node
		/// </summary>
		/// <remarks>
		/// Parameters:		
		///		Index - the index of the node to remove
		/// </remarks>
		public void RemoveChildNode(int Index)
		{
			(FChildNodes[Index] as TElKMIPNode).Free();
            // The child is freed before it is removed, so a reference the caller still holds must
            // not be used afterwards.
            FChildNodes.RemoveAt(Index);
		}

		/// <summary>
		/// TElKMIPNode.AddChildNode
		/// Adds the specified child node to the node
		/// </summary>
		/// <remarks>
		/// Parameters:
		///		ChildNode - the child node to add
		///		Returns the index at which the child node was added
		/// </remarks>
		public int AddChildNode(TElKMIPNode ChildNode = null)
		{
			int Result;

			// A null argument adds a new empty structure node. In both cases the index of the
			// added child is returned.
			if (ChildNode == null)
				Result = FChildNodes.Add(new TElKMIPNode());
			else
				Result = FChildNodes.Add(ChildNode);

			return Result;			
		}
		/// <summary>
		/// TElKMIPNode.ClearChildNodes
		/// Clears away all child nodes from the node
		/// </summary>
		public void ClearChildNodes()
		{
			// This only drops the references in the list; it does not call Free on the children.
			FChildNodes.Clear();
		}

		#region Properties
		/// <summary>
		/// TElKMIPNode.TagName
		/// Gets or sets the name of the instance
		/// </summary>
		public byte[] TagName
		{
			get
			{
				return FTagName;
			}
			set { SetTagName(value); }
		}

		/// <summary>
		/// TElKMIPNode.TagType
		/// Gets or sets the type of the instance, one of EElKMIPType 
		/// </summary>
		public int TagType
		{
			get
			{
				return FTagType;
			}
			// The value is not checked against EElKMIPType.
			set { FTagType = value; }
		}

		/// <summary>
		/// TElKMIPNode.IsMask
		/// Indicates whether the node is a bit mask of enumerations or a single value enumeration
		/// </summary>
		public bool IsMask
		{
			get
			{
                return GetIsMask();
			}
		}

		/// <summary>
		/// TElKMIPNode.EnumTagName
		/// Stores the Tag name of the enumerations
		/// </summary>
		public byte[] EnumTagName
		{
			get
			{
				return FEnumTagName;
			}
			set { SetEnumTagName(value); }
		}

		public string ValueAsString
		{
			get { return GetValueAsString(); }
			set { SetValueAsString(value); }
		}

		public int ValueAsInteger
		{
			get { return GetValueAsInteger(); }
            set { SetValueAsInteger(value); }
        }

        public long ValueAsInt64
		{
			get { return GetValueAsInt64(); }
			set { SetValueAsInt64(value); }
		}

		public bool ValueAsBoolean
		{
			get { return GetValueAsBoolean(); }
			set { SetValueAsBoolean(value); }
		}

		public DateTime ValueAsDateTime
		{
			get { return GetValueAsDateTime(); }
			set { SetValueAsDateTime(value); }
		}

		public byte[] ValueAsByteArray
		{
			get { return GetValueAsByteArray(); }
			set { SetValueAsByteArray(value); }
		}


		/// <summary>
		/// Other .NET languages see this indexer under the name ChildNodes.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ChildNodes")]
        public TElKMIPNode this[int Index]
		{
			get
			{
				return GetChildNodes(Index);
			}
		}

		/// <summary>
		/// TElKMIPNode.ChildNodesCount
		/// Gets the number of child nodes
		/// </summary>
		public int ChildNodesCount
		{
			get
			{
				return GetChildNodesCount();
			}
		}
		#endregion

	}
}
