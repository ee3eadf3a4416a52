/*
 * Wraps a key block as a public key object. SaveToNode writes a public key node and has the key
 * block fill a new child; LoadFromNode checks the tag, clears the block, feeds each key block
 * child to it in order and then requires IsSet, which is just the block's own IsSet. The block is
 * created in the constructor and freed in Destroy.
 */
using System;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBKMIPConstants;
using Generics;
using SBKMIPEncodingCommon;

namespace SBKMIPCommon
{
	public  class TElKMIPPublicKeyObject : TElKMIPObject
	{
		protected internal TElKMIPKeyBlock FKeyBlock;
	
		protected internal void Clear()
		{
			FKeyBlock.Clear();
		}
		
		public TElKMIPPublicKeyObject() :  base()
		{
			FKeyBlock = new SBKMIPCommon.TElKMIPKeyBlock();
		}
		
		/// <summary>
		/// Chains to the parameterless constructor so the key block exists before its format type
		/// is set.
		/// </summary>
		public TElKMIPPublicKeyObject(int KeyFormatType)  : this()
		{
			FKeyBlock.KeyFormatType = KeyFormatType;
		}
		
		public override void Destroy()
		{
			object keyBlock = FKeyBlock;
			SBUtils.__Global.FreeAndNil(ref keyBlock);
			FKeyBlock = (TElKMIPKeyBlock)keyBlock;
			base.Destroy();
		}
		
		public override bool IsSet()
		{
			bool result;
			result = FKeyBlock.IsSet();
			return result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Object");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY;
			ANode.TagType = 1;
			// AddChildNode(null) returns the new child's index, and the key block saves itself
			// into that child.
			FKeyBlock.SaveToNode(ANode[ANode.AddChildNode(null)]);
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY))
			{
				Clear();
				{ var _stop2 = ANode.ChildNodesCount - 1;
					int i;
					i = 0;
					if (i <= _stop2)
					{
						do
						{
							if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_BLOCK))
							{
								FKeyBlock.LoadFromNode(ANode[i]);
							}
							i++;
						}
						while (!(i > _stop2));
					}}
				
				if (!(IsSet()))
				{
					throw new EElKMIPError("Invalid Object");
				}
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		public override void Assign(TElKMIPObject Source)
		{
			if (!(Source is TElKMIPPublicKeyObject))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FKeyBlock.Assign((Source as TElKMIPPublicKeyObject).KeyBlock);
		}
		
		public TElKMIPKeyBlock KeyBlock
		{
			get
			{
				return FKeyBlock;
			}
		}
		
	}
	
}
