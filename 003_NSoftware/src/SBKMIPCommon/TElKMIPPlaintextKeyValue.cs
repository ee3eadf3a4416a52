/*
 * Holds a key value as one opaque byte array plus the inherited attributes. SaveToNode writes a
 * key value node with a key material child followed by any attributes; LoadFromNode clears the
 * object, lets the base helper load attributes and locate the key material child, then takes its
 * bytes. IsSet, which needs at least one byte, guards both directions.
 */
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBKMIPConstants;
using SBKMIPAttributes;
using Generics;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public  class TElKMIPPlaintextKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FKeyMaterial;
	
		protected internal void SetKeyMaterial(byte[] Value)
		{
			FKeyMaterial = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void Clear()
		{
			base.Clear();
			FKeyMaterial = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// With the default null argument IsSet stays false until KeyMaterial is set, so SaveToNode
		/// would throw.
		/// </summary>
		public TElKMIPPlaintextKeyValue(byte[] KeyMaterial = null)  : base()
		{
			FKeyMaterial = SBUtils.__Global.CloneArray(KeyMaterial);
		}
		
		public override bool IsSet()
		{
			bool result;
			result = ((FKeyMaterial != null ? FKeyMaterial.Length : 0) > 0);
			return result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL, 8, FKeyMaterial));
			
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
			// Resets the attributes and key material before loading, so nothing from an earlier
			// load mixes with this node's content.
			Clear();
			int indexOfkeyMaterial;
			indexOfkeyMaterial = LoadAttributesFromNode(ANode);
			FKeyMaterial = SBUtils.__Global.CloneArray(ANode[indexOfkeyMaterial].ValueAsByteArray);
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
		}
		
		public override void Assign(TElKMIPKeyValue Source)
		{
			// A null Source fails the is test and throws too.
			if (!(Source is TElKMIPPlaintextKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FAttributes.Assign((Source as TElKMIPPlaintextKeyValue).FAttributes);
			KeyMaterial = (Source as TElKMIPPlaintextKeyValue).KeyMaterial;
		}
		
		public byte[] KeyMaterial
		{
			get
			{
				return FKeyMaterial;
			}
			set
			{
				SetKeyMaterial(value);
			}
		}
		
	}
	
}
