/*
 * Defines KMIP models for split keys, PGP keys, a wrapped key value that holds raw bytes, and key
 * wrapping data, each of which converts to and from a TElKMIPNode tree. Setters store values, mark
 * a matching IsSet flag for the plain integer fields, and reject enumerated codes that fall
 * outside their range. SaveToNode refuses to write an object whose IsSet check fails, writes fixed
 * child tags, and leaves out optional members that are empty. LoadFromNode checks the node's own
 * tag, clears the object, scans every child by tag, and checks IsSet again at the end. The split
 * and PGP key objects each own a TElKMIPKeyBlock that is created in the constructor and released
 * in Destroy, and the key wrapping data holds its own instances of its two key information
 * objects.
 */
namespace SBKMIPCommon
{
	
	using System;

	/// <summary>
	/// Holds an integer part count, a part identifier, a threshold and a method code from 1 to 4,
	/// an optional prime field size byte array, and an owned key block.
	/// </summary>
	public class TElKMIPSplitKeyObject : TElKMIPObject
	{
		
		protected internal int FSplitKeyParts;
		
		protected internal int FKeyPartIdentifier;
		
		protected internal int FSplitKeyThreshold;
		
		protected internal int FSplitKeyMethod;
		
		protected internal byte[] FPrimeFieldSize;
		
		protected internal TElKMIPKeyBlock FKeyBlock;
		
		/// <summary>
		/// These flags are set by the matching setters. Clear resets them but leaves the integer
		/// values in place, so readers must check the flag rather than the number.
		/// </summary>
		protected internal bool FIsSetSplitKeyParts;
		
		protected internal bool FIsSetKeyPartIdentifier;
		
		protected internal bool FIsSetSplitKeyThreshold;

		protected internal void SetSplitKeyParts(int Value)
		{
			FIsSetSplitKeyParts = true;
			FSplitKeyParts = Value;
		}

		protected internal void SetKeyPartIdentifier(int Value)
		{
			FIsSetKeyPartIdentifier = true;
			FKeyPartIdentifier = Value;
		}

		protected internal void SetSplitKeyThreshold(int Value)
		{
			FIsSetSplitKeyThreshold = true;
			FSplitKeyThreshold = Value;
		}

		/// <summary>
		/// Only codes 1 to 4 are accepted: for example, 0 or 5 throws and keeps the previous
		/// method. Zero is left only by Clear, and IsSet relies on that to mean unset.
		/// </summary>
		protected internal void SetSplitKeyMethod(int Value)
		{
			if (Value >= 1 && Value <= 4)
			{
				FSplitKeyMethod = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Split Key Method");
			}
		}

		/// <summary>
		/// A null or empty array here is later omitted by SaveToNode, because the optional prime
		/// field size child is written only when it has bytes.
		/// </summary>
		protected internal void SetPrimeFieldSize(byte[] Value)
		{
			FPrimeFieldSize = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Sets the method to 0 and clears the three flags, so IsSet fails until every field is set
		/// again. It also empties the key block, which means FKeyBlock must already exist; that is
		/// why the constructor creates it before calling Clear.
		/// </summary>
		protected internal void Clear()
		{
			FSplitKeyMethod = 0;
			FIsSetSplitKeyParts = false;
			FIsSetKeyPartIdentifier = false;
			FIsSetSplitKeyThreshold = false;
			FPrimeFieldSize = SBUtils.__Global.EmptyArray();
			FKeyBlock.Clear();
		}

		public TElKMIPSplitKeyObject()
		{
			FKeyBlock = new TElKMIPKeyBlock();
			Clear();
		}

		/// <summary>
		/// Goes through the setters, so an out-of-range method throws here. The key block receives
		/// only its format type, so IsSet still depends on the key block's own state.
		/// </summary>
		public TElKMIPSplitKeyObject(int SplitKeyParts, int KeyPartIdentifier, int SplitKeyThreshold, int SplitKeyMethod, int KeyFormatType) : this()
		{
			SetSplitKeyParts(SplitKeyParts);
			SetKeyPartIdentifier(KeyPartIdentifier);
			SetSplitKeyThreshold(SplitKeyThreshold);
			SetSplitKeyMethod(SplitKeyMethod);
			FKeyBlock.KeyFormatType = KeyFormatType;
		}

		/// <summary>
		/// The key block passes through an object-typed local because FreeAndNil takes its argument
		/// by ref. Whatever the helper leaves in that local is stored back before the base class
		/// runs.
		/// </summary>
		public override void Destroy()
		{
			object tempObj = FKeyBlock;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FKeyBlock = (TElKMIPKeyBlock)tempObj;
			base.Destroy();
		}

		/// <summary>
		/// Method &gt; 0 stands in for a set flag, since only 1 to 4 can be stored once Clear has
		/// run.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = FIsSetSplitKeyParts && FIsSetKeyPartIdentifier && FIsSetSplitKeyThreshold && FSplitKeyMethod > 0 && FKeyBlock.IsSet();
			return Result;
		}

		/// <summary>
		/// Writes the children in a fixed order: parts, identifier, threshold, method, the optional
		/// prime field size, then the key block. The index returned by AddChildNode(null) selects
		/// the child node that the key block then writes into.
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Object");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY;
			ANode.TagType = 1;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_PARTS, 2, FSplitKeyParts, null));
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_PART_IDENTIFIER, 2, FKeyPartIdentifier, null));
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_THRESHOLD, 2, FSplitKeyThreshold, null));
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_METHOD, 5, FSplitKeyMethod, null));
			// A null or zero-length array is skipped, so loading a node that has no such child
			// keeps the empty array set by Clear.
			if ((FPrimeFieldSize == null ? 0 : FPrimeFieldSize.Length) > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_FIELD_SIZE, 4, FPrimeFieldSize));
			}
			FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
		}

		/// <summary>
		/// Children are matched by tag in any order. Unknown tags are skipped, and a repeated tag
		/// overwrites the earlier value. A node with no children skips the loop and then fails
		/// IsSet, which throws Invalid Object.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY))
			{
				Clear();
				int i = 0;
				int tmp = ANode.ChildNodesCount - 1;
				if (i <= tmp)
				{
					do
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_PARTS))
						{
							SetSplitKeyParts(ANode[i].ValueAsInteger);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_PART_IDENTIFIER))
						{
							SetKeyPartIdentifier(ANode[i].ValueAsInteger);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_THRESHOLD))
						{
							SetSplitKeyThreshold(ANode[i].ValueAsInteger);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY_METHOD))
						{
							// The range is checked here and again in the setter, so either path
							// raises the same error for a code outside 1 to 4.
							int LMethod = ANode[i].ValueAsInteger;
							if (LMethod >= 1 && LMethod <= 4)
							{
								SetSplitKeyMethod(LMethod);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Split Key Method");
							}
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIME_FIELD_SIZE))
						{
							FPrimeFieldSize = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK))
						{
							FKeyBlock.LoadFromNode(ANode[i]);
						}
						i++;
					}
					while (i <= tmp);
				}
				// Catches a missing required child: for example, a node with parts, identifier,
				// method and key block but no threshold throws here.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Object");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Copies the fields and flags directly and bypasses the setters, so the source's method
		/// code is taken without a range check. The key block is assigned into the existing owned
		/// block rather than replaced.
		/// </summary>
		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPSplitKeyObject))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			FSplitKeyParts = (Source as TElKMIPSplitKeyObject).SplitKeyParts;
			FKeyPartIdentifier = (Source as TElKMIPSplitKeyObject).KeyPartIdentifier;
			FSplitKeyThreshold = (Source as TElKMIPSplitKeyObject).SplitKeyThreshold;
			FSplitKeyMethod = (Source as TElKMIPSplitKeyObject).SplitKeyMethod;
			FPrimeFieldSize = (Source as TElKMIPSplitKeyObject).PrimeFieldSize;
			FKeyBlock.Assign((Source as TElKMIPSplitKeyObject).KeyBlock);
			FIsSetSplitKeyParts = (Source as TElKMIPSplitKeyObject).IsSetSplitKeyParts;
			FIsSetKeyPartIdentifier = (Source as TElKMIPSplitKeyObject).IsSetKeyPartIdentifier;
			FIsSetSplitKeyThreshold = (Source as TElKMIPSplitKeyObject).IsSetSplitKeyThreshold;
		}

		public int SplitKeyParts
		{
			get
			{
				return FSplitKeyParts;
			}
			set
			{
				SetSplitKeyParts(value);
			}
		}

		public int KeyPartIdentifier
		{
			get
			{
				return FKeyPartIdentifier;
			}
			set
			{
				SetKeyPartIdentifier(value);
			}
		}

		public int SplitKeyThreshold
		{
			get
			{
				return FSplitKeyThreshold;
			}
			set
			{
				SetSplitKeyThreshold(value);
			}
		}

		public int SplitKeyMethod
		{
			get
			{
				return FSplitKeyMethod;
			}
			set
			{
				SetSplitKeyMethod(value);
			}
		}

		public byte[] PrimeFieldSize
		{
			get
			{
				return FPrimeFieldSize;
			}
			set
			{
				SetPrimeFieldSize(value);
			}
		}

		/// <summary>
		/// Read-only: callers change the owned block in place, and Destroy releases it.
		/// </summary>
		public TElKMIPKeyBlock KeyBlock
		{
			get
			{
				return FKeyBlock;
			}
		}

		public bool IsSetSplitKeyParts
		{
			get
			{
				return FIsSetSplitKeyParts;
			}
		}

		public bool IsSetKeyPartIdentifier
		{
			get
			{
				return FIsSetKeyPartIdentifier;
			}
		}

		public bool IsSetSplitKeyThreshold
		{
			get
			{
				return FIsSetSplitKeyThreshold;
			}
		}
	}

	/// <summary>
	/// Follows the same pattern as the split key object, with one required integer version and an
	/// owned key block.
	/// </summary>
	public class TElKMIPPGPKeyObject : TElKMIPObject
	{
		
		protected internal int FKeyVersion;
		
		protected internal TElKMIPKeyBlock FKeyBlock;
		
		protected internal bool FIsSetKeyVersion;

		protected internal void SetKeyVersion(int Value)
		{
			FIsSetKeyVersion = true;
			FKeyVersion = Value;
		}

		/// <summary>
		/// Resets only the flag. FKeyVersion keeps its old number until a setter or Assign changes
		/// it.
		/// </summary>
		protected internal void Clear()
		{
			FIsSetKeyVersion = false;
			FKeyBlock.Clear();
		}

		public TElKMIPPGPKeyObject()
		{
			FKeyBlock = new TElKMIPKeyBlock();
			Clear();
		}

		public TElKMIPPGPKeyObject(int KeyVersion, int KeyFormatType) : this()
		{
			SetKeyVersion(KeyVersion);
			FKeyBlock.KeyFormatType = KeyFormatType;
		}

		public override void Destroy()
		{
			object tempObj = FKeyBlock;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FKeyBlock = (TElKMIPKeyBlock)tempObj;
			base.Destroy();
		}

		/// <summary>
		/// Both the version flag and the key block must be set; otherwise SaveToNode and
		/// LoadFromNode throw.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = FIsSetKeyVersion && FKeyBlock.IsSet();
			return Result;
		}

		/// <summary>
		/// Writes the version child first and the key block as the second child, into a node whose
		/// index comes from AddChildNode(null).
		/// </summary>
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Object");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY;
			ANode.TagType = 1;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY_VERSION, 2, FKeyVersion, null));
			FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
		}

		/// <summary>
		/// Scans the children by tag and ignores unknown ones. A missing version or key block ends
		/// in Invalid Object after the loop.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY))
			{
				Clear();
				int i = 0;
				int tmp = ANode.ChildNodesCount - 1;
				if (i <= tmp)
				{
					do
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY_VERSION))
						{
							SetKeyVersion(ANode[i].ValueAsInteger);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK))
						{
							FKeyBlock.LoadFromNode(ANode[i]);
						}
						i++;
					}
					while (i <= tmp);
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Object");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Assigns the key block into the existing owned block, then copies the version and its
		/// flag without calling the setter.
		/// </summary>
		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPPGPKeyObject))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			FKeyBlock.Assign((Source as TElKMIPPGPKeyObject).KeyBlock);
			FKeyVersion = (Source as TElKMIPPGPKeyObject).KeyVersion;
			FIsSetKeyVersion = (Source as TElKMIPPGPKeyObject).IsSetKeyVersion;
		}

		public int KeyVersion
		{
			get
			{
				return FKeyVersion;
			}
			set
			{
				SetKeyVersion(value);
			}
		}

		public TElKMIPKeyBlock KeyBlock
		{
			get
			{
				return FKeyBlock;
			}
		}

		public bool IsSetKeyVersion
		{
			get
			{
				return FIsSetKeyVersion;
			}
		}
	}

	/// <summary>
	/// A key value made of a single byte array, which is written as the whole value of a key value
	/// node and has no child nodes.
	/// </summary>
	public class TElKMIPWrappedKeyValue : TElKMIPKeyValue
	{
		
		protected internal byte[] FKey;
		public TElKMIPWrappedKeyValue(byte[] Key)
		{
			FKey = SBUtils.__Global.CloneArray(Key);
		}

		/// <summary>
		/// Counts as set only when the array is non-null and has at least one byte.
		/// </summary>
		public override bool IsSet()
		{
			bool Result = (FKey == null ? 0 : FKey.Length) > 0;
			return Result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 8;
			ANode.ValueAsByteArray = FKey;
		}

		/// <summary>
		/// When the tag matches, replaces the stored bytes with the node's byte value. Any other
		/// tag throws and leaves the old bytes untouched.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				FKey = SBUtils.__Global.CloneArray(ANode.ValueAsByteArray);
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		public override void Assign(TElKMIPKeyValue Source)
		{
			if (!(Source is TElKMIPWrappedKeyValue))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			FKey = SBUtils.__Global.CloneArray((Source as TElKMIPWrappedKeyValue).Key);
		}

		public byte[] Key
		{
			get
			{
				return FKey;
			}
		}
	}

	/// <summary>
	/// Holds a wrapping method code from 1 to 5, optional encryption and MAC/signature key
	/// information objects kept as separate instances of its own, optional MAC/signature and
	/// IV/counter/nonce bytes, and an optional encoding option of 1 or 2.
	/// </summary>
	public class TElKMIPKeyWrappingData : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal int FWrappingMethod;
		
		protected internal TElKMIPKeyInformation FEncryptionKeyInformation;
		
		protected internal TElKMIPKeyInformation FMACSignatureKeyInformation;
		
		protected internal byte[] FMACSignature;
		
		protected internal byte[] FIVCounterNonce;
		
		/// <summary>
		/// Zero means the option is absent, and SaveToNode then leaves it out.
		/// </summary>
		protected internal int FEncodingOption;

		/// <summary>
		/// Accepts 1 to 5; for example, 6 throws. Clear stores 0, which makes IsSet fail until a
		/// valid method is set.
		/// </summary>
		protected internal void SetWrappingMethod(int Value)
		{
			if (Value >= 1 && Value <= 5)
			{
				FWrappingMethod = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Wrapping Method");
			}
		}

		/// <summary>
		/// Releases any current instance first, then builds a new one and copies Value into it, so
		/// the caller's object stays separate from this one. Passing null performs only the
		/// release.
		/// </summary>
		protected internal void SetEncryptionKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FEncryptionKeyInformation != null)
			{
				object tempObj = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)tempObj;
			}
			if (Value != null)
			{
				FEncryptionKeyInformation = new TElKMIPKeyInformation("");
				FEncryptionKeyInformation.Assign(Value);
			}
		}

		protected internal void SetMACSignatureKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FMACSignatureKeyInformation != null)
			{
				object tempObj = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)tempObj;
			}
			if (Value != null)
			{
				FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
				FMACSignatureKeyInformation.Assign(Value);
			}
		}

		protected internal void SetMACSignature(byte[] Value)
		{
			FMACSignature = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetIVCounterNonce(byte[] Value)
		{
			FIVCounterNonce = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Only 1 or 2 are accepted, so the absent value 0 can be restored only through Clear.
		/// </summary>
		protected internal void SetEncodingOption(int Value)
		{
			if (Value >= 1 && Value <= 2)
			{
				FEncodingOption = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Encoding Option");
			}
		}

		/// <summary>
		/// Both fields are set to null before Clear runs, so Clear's release checks find no
		/// instance to free.
		/// </summary>
		public TElKMIPKeyWrappingData()
		{
			FEncryptionKeyInformation = null;
			FMACSignatureKeyInformation = null;
			Clear();
		}

		public TElKMIPKeyWrappingData(int WrappingMethod) : this()
		{
			SetWrappingMethod(WrappingMethod);
		}

		public override void Destroy()
		{
			if (FEncryptionKeyInformation != null)
			{
				object tempObj = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)tempObj;
			}
			if (FMACSignatureKeyInformation != null)
			{
				object tempObj2 = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)tempObj2;
			}
			base.Destroy();
		}

		/// <summary>
		/// Releases both key information objects and replaces the two byte arrays with empty ones.
		/// Setting the method to 0 makes IsSet false until a method is assigned.
		/// </summary>
		public void Clear()
		{
			FWrappingMethod = 0;
			FEncodingOption = 0;
			if (FEncryptionKeyInformation != null)
			{
				object tempObj = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FEncryptionKeyInformation = (TElKMIPKeyInformation)tempObj;
			}
			if (FMACSignatureKeyInformation != null)
			{
				object tempObj2 = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation)tempObj2;
			}
			FMACSignature = SBUtils.__Global.EmptyArray();
			FIVCounterNonce = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Only the wrapping method is required; every other member is optional.
		/// </summary>
		public bool IsSet()
		{
			bool Result = FWrappingMethod > 0;
			return Result;
		}

		/// <summary>
		/// Each optional member is written only when present: key information when it is non-null
		/// and set, byte arrays when non-empty, and the encoding option when it is above 0. Each
		/// key information object is told which role, encryption or MAC/signature, to write under.
		/// </summary>
		public void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Key Wrapping Data");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_DATA;
			ANode.TagType = 1;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD, 5, FWrappingMethod, null));
			if (FEncryptionKeyInformation != null && FEncryptionKeyInformation.IsSet())
			{
				FEncryptionKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], SBKMIPConstants.TSBKMIPKeyInformationType.kitEncryption);
			}
			if (FMACSignatureKeyInformation != null && FMACSignatureKeyInformation.IsSet())
			{
				FMACSignatureKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], SBKMIPConstants.TSBKMIPKeyInformationType.kitMACSignature);
			}
			if ((FMACSignature == null ? 0 : FMACSignature.Length) > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MACSIGNATURE, 8, FMACSignature));
			}
			if ((FIVCounterNonce == null ? 0 : FIVCounterNonce.Length) > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE, 8, FIVCounterNonce));
			}
			if (FEncodingOption > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION, 5, FEncodingOption, null));
			}
		}

		/// <summary>
		/// Clear runs first, so key information from an earlier state is released before fresh
		/// instances are created for the matching children.
		/// </summary>
		public void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_DATA))
			{
				Clear();
				int i = 0;
				int tmp = ANode.ChildNodesCount - 1;
				if (i <= tmp)
				{
					do
					{
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD))
						{
							int LWrappingMethod = ANode[i].ValueAsInteger;
							if (LWrappingMethod >= 1 && LWrappingMethod <= 5)
							{
								SetWrappingMethod(LWrappingMethod);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Wrapping Method");
							}
						}
						// A new instance is created for each matching child, and that instance's
						// LoadFromNode decides whether the child's content is accepted.
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION))
						{
							FEncryptionKeyInformation = new TElKMIPKeyInformation("");
							FEncryptionKeyInformation.LoadFromNode(ANode[i]);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
						{
							FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
							FMACSignatureKeyInformation.LoadFromNode(ANode[i]);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MACSIGNATURE))
						{
							FMACSignature = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IVCOUNTERNONCE))
						{
							FIVCounterNonce = SBUtils.__Global.CloneArray(ANode[i].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION))
						{
							int LEncodingOption = ANode[i].ValueAsInteger;
							if (LEncodingOption >= 1 && LEncodingOption <= 2)
							{
								SetEncodingOption(LEncodingOption);
							}
							else
							{
								throw new SBKMIPConstants.EElKMIPError("Unknown Encoding Option");
							}
						}
						i++;
					}
					while (i <= tmp);
				}
				// Throws when no wrapping method child was present, even if other children were
				// loaded.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Key Wrapping Data");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// Clear first releases the current key information, so the setters then build copies of
		/// the source's objects. The method and encoding option are copied directly without range
		/// checks. A null Source throws on its first property read.
		/// </summary>
		public void Assign(TElKMIPKeyWrappingData Source)
		{
			Clear();
			FWrappingMethod = Source.WrappingMethod;
			FEncodingOption = Source.EncodingOption;
			SetMACSignature(Source.MACSignature);
			SetIVCounterNonce(Source.IVCounterNonce);
			SetEncryptionKeyInformation(Source.EncryptionKeyInformation);
			SetMACSignatureKeyInformation(Source.MACSignatureKeyInformation);
		}

		public int WrappingMethod
		{
			get
			{
				return FWrappingMethod;
			}
			set
			{
				SetWrappingMethod(value);
			}
		}

		/// <summary>
		/// The getter returns the owned instance, which may be null; the setter stores a copy
		/// through SetEncryptionKeyInformation.
		/// </summary>
		public TElKMIPKeyInformation EncryptionKeyInformation
		{
			get
			{
				return FEncryptionKeyInformation;
			}
			set
			{
				SetEncryptionKeyInformation(value);
			}
		}

		public TElKMIPKeyInformation MACSignatureKeyInformation
		{
			get
			{
				return FMACSignatureKeyInformation;
			}
			set
			{
				SetMACSignatureKeyInformation(value);
			}
		}

		public byte[] MACSignature
		{
			get
			{
				return FMACSignature;
			}
			set
			{
				SetMACSignature(value);
			}
		}

		public byte[] IVCounterNonce
		{
			get
			{
				return FIVCounterNonce;
			}
			set
			{
				SetIVCounterNonce(value);
			}
		}

		public int EncodingOption
		{
			get
			{
				return FEncodingOption;
			}
			set
			{
				SetEncodingOption(value);
			}
		}
	}
}
