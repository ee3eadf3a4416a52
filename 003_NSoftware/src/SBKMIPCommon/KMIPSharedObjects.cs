/*
 * Maps KMIP managed-object classes and tags to new, empty object instances, and models two KMIP
 * structures: a key wrapping specification and a transparent symmetric key value. Both structures
 * follow the same pattern. Setters validate codes or clone input, and IsSet reports whether the
 * mandatory content is present. SaveToNode refuses to write an unset object and builds a
 * TElKMIPNode tree. LoadFromNode checks the node's tag, clears the object, reads the known
 * children and raises EElKMIPError if the result is still unset. Assign copies another instance's
 * content, taking private copies of owned objects and arrays.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBAsn1Tree;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPCommon;
using SBX509;

namespace SBKMIPCommon
{
	/// <summary>
	/// Creates empty managed objects, either matching the class of an existing object or chosen
	/// from a tag read off the wire.
	/// </summary>
	public class TElKMIPObjectFactory : TSBDisposableBase
	{
		
		public TElKMIPObjectFactory()
		{
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Returns a new, empty object of the first class in the chain that Source belongs to; no
		/// content is copied from Source. Any other class, and a null Source (for which every "is"
		/// test is false), raises EElKMIPError.
		/// </summary>
		public TElKMIPObject CreateInstance(TElKMIPObject Source)
		{
			if (Source is TElKMIPCertificateObject)
				return new TElKMIPCertificateObject();
			if (Source is TElKMIPSymmetricKeyObject)
				return new TElKMIPSymmetricKeyObject();
			if (Source is TElKMIPPublicKeyObject)
				return new TElKMIPPublicKeyObject();
			if (Source is TElKMIPPrivateKeyObject)
				return new TElKMIPPrivateKeyObject();
			if (Source is TElKMIPSplitKeyObject)
				return new TElKMIPSplitKeyObject();
			if (Source is TElKMIPSecretDataObject)
				return new TElKMIPSecretDataObject();
			if (Source is TElKMIPOpaqueObject)
				return new TElKMIPOpaqueObject();
			if (Source is TElKMIPPGPKeyObject)
				return new TElKMIPPGPKeyObject();
			throw new EElKMIPError("Unknown Object");
		}
		
		/// <summary>
		/// Compares the tag bytes by content against each known managed-object tag in turn; a tag
		/// that matches none raises EElKMIPError.
		/// </summary>
		public TElKMIPObject CreateInstance(byte[] ATag)
		{
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE))
				return new TElKMIPCertificateObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SYMMETRIC_KEY))
				return new TElKMIPSymmetricKeyObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY))
				return new TElKMIPPublicKeyObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY))
				return new TElKMIPPrivateKeyObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SPLIT_KEY))
				return new TElKMIPSplitKeyObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SECRET_DATA))
				return new TElKMIPSecretDataObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPAQUE_OBJECT))
				return new TElKMIPOpaqueObject();
			if (SBUtils.__Global.CompareContent(ATag, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PGP_KEY))
				return new TElKMIPPGPKeyObject();
			throw new EElKMIPError("Unknown Object");
		}
	}

	/// <summary>
	/// Holds the wrapping method, optional encryption and MAC/signature key information, attribute
	/// names and encoding option, and owns the two key information objects it holds.
	/// </summary>
	public class TELKMPKeyWrappingSpecification : TSBDisposableBase
	{
		protected SBStringList.TElStringList FAttributeNames;

		/// <summary>
		/// Zero means unset; the setter accepts only 1 to 5. IsSet, and therefore SaveToNode and
		/// LoadFromNode, depend on this field alone.
		/// </summary>
		protected internal int FWrappingMethod;

		protected internal TElKMIPKeyInformation FEncryptionKeyInformation;

		protected internal TElKMIPKeyInformation FMACSignatureKeyInformation;

		/// <summary>
		/// Zero means absent, and then no Encoding Option child is written; the setter accepts only
		/// 1 and 2.
		/// </summary>
		protected internal int FEncodingOption;

		protected internal void  SetWrappingMethod(int Value)
		{
			if (Value >= 1 && Value <= 5)
			{
				FWrappingMethod = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Wrapping Method");
			}
		}

		/// <summary>
		/// Frees the held object first, then stores a fresh object filled by Assign, so the
		/// specification keeps its own copy and the caller keeps ownership of Value; null just
		/// leaves the field null.
		/// </summary>
		protected internal void  SetEncryptionKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FEncryptionKeyInformation != null)
			{
				object temp_object;
				temp_object = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FEncryptionKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			if (Value != null)
			{
				FEncryptionKeyInformation = new TElKMIPKeyInformation("");
				FEncryptionKeyInformation.Assign(Value);
			}
		}

		protected internal void  SetMACSignatureKeyInformation(TElKMIPKeyInformation Value)
		{
			if (FMACSignatureKeyInformation != null)
			{
				object temp_object;
				temp_object = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			if (Value != null)
			{
				FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
				FMACSignatureKeyInformation.Assign(Value);
			}
		}

		protected internal void  SetEncodingOption(int Value)
		{
			if (Value >= 1 && Value <= 2)
			{
				FEncodingOption = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Encoding Option");
			}
		}

		/// <summary>
		/// Only the upper bound is checked here: an index equal to or above Count raises
		/// EElKMIPError.
		/// </summary>
		protected internal string GetAttributeNames(int Index)
		{
			string result;
			if (Index < FAttributeNames.Count)
			{
				result = FAttributeNames[Index];
			}
			else
			{
				throw new EElKMIPError("List index out of bounds");
			}
			return result;
		}

		protected internal int GetAttributeNamesCount()
		{
			int result = FAttributeNames.Count;
			return result;
		}

		public TELKMPKeyWrappingSpecification() : base()
		{
			FAttributeNames = new SBStringList.TElStringList();
			FEncryptionKeyInformation = null;
			FMACSignatureKeyInformation = null;
			Clear();
		}

		public TELKMPKeyWrappingSpecification(int WrappingMethod) : this()
		{
			SetWrappingMethod(WrappingMethod);
		}

		public override void  Destroy()
		{
			object temp_object;
			if (FEncryptionKeyInformation != null)
			{
				temp_object = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FEncryptionKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			if (FMACSignatureKeyInformation != null)
			{
				temp_object = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			temp_object = FAttributeNames;
			SBUtils.__Global.FreeAndNil(ref temp_object);
			FAttributeNames = (SBStringList.TElStringList) temp_object;
			base.Destroy();
		}
		
		/// <summary>
		/// Brings the object back to the unset state: both codes become 0, both key information
		/// objects are freed and set to null, and the attribute name list is emptied.
		/// </summary>
		public void  Clear()
		{
			FWrappingMethod = 0;
			FEncodingOption = 0;
			object temp_object;
			if (FEncryptionKeyInformation != null)
			{
				temp_object = FEncryptionKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FEncryptionKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			if (FMACSignatureKeyInformation != null)
			{
				temp_object = FMACSignatureKeyInformation;
				SBUtils.__Global.FreeAndNil(ref temp_object);
				FMACSignatureKeyInformation = (TElKMIPKeyInformation) temp_object;
			}
			ClearAttributeNames();
		}
		
		public bool IsSet()
		{
			bool result = FWrappingMethod > 0;
			return result;
		}
		
		/// <summary>
		/// Writes a structure (KMIP item type 1) holding the wrapping method as an enumeration
		/// (type 5), any key information that is set, each attribute name as a text string (type 7)
		/// in list order, and the encoding option only when it is non-zero.
		/// </summary>
		public void  SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Wrapping Specification");
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD, 5, FWrappingMethod));
			if ((FEncryptionKeyInformation != null) && FEncryptionKeyInformation.IsSet())
			{
				// AddChildNode returns the index of the new child, which the key information then
				// fills in; the kind argument lets one class be saved in either role.
				FEncryptionKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], SBKMIPConstants.TSBKMIPKeyInformationType.kitEncryption);
			}
			if ((FMACSignatureKeyInformation != null) && FMACSignatureKeyInformation.IsSet())
			{
				FMACSignatureKeyInformation.SaveToNode(ANode[ANode.AddChildNode(null)], SBKMIPConstants.TSBKMIPKeyInformationType.kitMACSignature);
			}
			for (int I = 0; I < FAttributeNames.Count; I++)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME, 7, FAttributeNames[I]));
			}
			if (FEncodingOption > 0)
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION, 5, FEncodingOption));
		}
		
		/// <summary>
		/// Children are matched by tag in any order, and tags it does not know are skipped.
		/// Out-of-range codes raise EElKMIPError, and so does a missing wrapping method.
		/// </summary>
		public void  LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION))
			{
				Clear();
				for (int I = 0; I < ANode.ChildNodesCount; I++)
				{
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD))
					{
						int TempWrappingMethod = ANode[I].ValueAsInteger;
						if (TempWrappingMethod >= 1 && TempWrappingMethod <= 5)
						{
							SetWrappingMethod(TempWrappingMethod);
						}
						else
						{
							throw new EElKMIPError("Unknown Wrapping Method");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION))
					{
						FEncryptionKeyInformation = new TElKMIPKeyInformation("");
						FEncryptionKeyInformation.LoadFromNode(ANode[I]);
					}
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
					{
						FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
						FMACSignatureKeyInformation.LoadFromNode(ANode[I]);
					}
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
						AddAttributeName(ANode[I].ValueAsString);
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION))
					{
						int TempOption = ANode[I].ValueAsInteger;
						if (TempOption >= 1 && TempOption <= 2)
						{
							SetEncodingOption(TempOption);
						}
						else
						{
							throw new EElKMIPError("Unknown Encoding Option");
						}
					}
				}
				// For example, a node with only Attribute Name children loads the names but still
				// fails here because FWrappingMethod stays 0.
				if (!IsSet())
					throw new EElKMIPError("Invalid Key Wrapping Specification");
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Clear runs first, so nothing from the previous content survives. Key information is
		/// copied through the setters, which duplicate it rather than share Source's objects.
		/// </summary>
		public void  Assign(TELKMPKeyWrappingSpecification Source)
		{
			Clear();
			// Copied directly rather than through the setters, so an unset source (0) copies as 0
			// instead of raising an error.
			FWrappingMethod = Source.WrappingMethod;
			FEncodingOption = Source.EncodingOption;
			FAttributeNames.Assign(Source.FAttributeNames);
			SetEncryptionKeyInformation(Source.EncryptionKeyInformation);
			SetMACSignatureKeyInformation(Source.MACSignatureKeyInformation);
		}

		public void  RemoveAttributeName(int Index)
		{
			FAttributeNames.RemoveAt(Index);
		}

		public int AddAttributeName(string AttributeName)
		{
			int result = FAttributeNames.Add(AttributeName);
			return result;
		}

		public void  ClearAttributeNames()
		{
			FAttributeNames.Clear();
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

		/// <summary>
		/// Makes the indexer visible to other .NET languages under the name AttributeNames instead
		/// of the default Item.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AttributeNames")]
		public string this[int Index]
		{
			get
			{
				return GetAttributeNames(Index);
			}
		}

		public int AttributeNamesCount
		{
			get
			{
				return GetAttributeNamesCount();
			}
		}
	}
	
	/// <summary>
	/// A symmetric key value whose key material is a single raw key byte string, plus optional
	/// attributes handled by the base class.
	/// </summary>
	public class TElKMIPTransparentSymmetricKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FKey;
		
		/// <summary>
		/// Stores a clone, so later changes to the caller's array do not reach this object.
		/// </summary>
		protected internal void  SetKey(byte[] Value)
		{
			FKey = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void  Clear()
		{
			base.Clear();
			FKey = SBUtils.__Global.EmptyArray();
		}
		
		public TElKMIPTransparentSymmetricKeyValue(byte[] Key = null) : base()
		{
			FKey = SBUtils.__Global.CloneArray(Key);
		}
		
		public override bool IsSet()
		{
			// A null array and a zero-length array both count as unset, whatever CloneArray
			// returns for a null constructor argument.
			bool result = ((FKey != null)?FKey.Length:0) > 0;
			return result;
		}
		
		public override void  SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Key Value");
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			// The key sits one level down: Key Value contains Key Material, which holds the Key as
			// a byte string (type 8).
			int KeyMaterialNodeIndex = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			ANode[KeyMaterialNodeIndex].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY, 8, FKey));
			// Attributes are appended by the attribute object itself to the Key Value node, after
			// the Key Material child.
			if (FAttributes.IsSet())
				FAttributes.SaveToParentNode(ANode);
		}
		
		public override void  LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				Clear();
				// The index returned here is used as the position of the Key Material child inside
				// ANode.
				int KeyMaterialNodeIndex = LoadAttributesFromNode(ANode);
				TElKMIPNode KeyMaterialNode = ANode[KeyMaterialNodeIndex];
				for (int I = 0; I < KeyMaterialNode.ChildNodesCount; I++)
				{
					// If several Key children are present, the last one wins; other children are
					// ignored.
					if (SBUtils.__Global.CompareContent(KeyMaterialNode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY))
						FKey = SBUtils.__Global.CloneArray(KeyMaterialNode[I].ValueAsByteArray);
				}
				if (!IsSet())
					throw new EElKMIPError("Invalid Key Value");
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		public override void  Assign(TElKMIPKeyValue Source)
		{
			// Only another transparent symmetric key value is accepted; any other key value class
			// raises EElKMIPError before anything is changed.
			if (!(Source is TElKMIPTransparentSymmetricKeyValue))
				throw new EElKMIPError("Invalid type cast");
			FAttributes.Assign(((TElKMIPTransparentSymmetricKeyValue) Source).FAttributes);
			SetKey(((TElKMIPTransparentSymmetricKeyValue) Source).Key);
		}
		
		public byte[] Key
		{
			get
			{
				return FKey;
			}
			
			set
			{
				SetKey(value);
			}
			
		}

	}
}
