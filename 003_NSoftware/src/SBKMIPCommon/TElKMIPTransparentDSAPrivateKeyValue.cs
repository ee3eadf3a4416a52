/*
 * Holds a transparent DSA private key as the byte arrays P, Q, G and X plus the inherited
 * attributes, all four of which IsSet requires. SaveToNode writes a key value node whose single
 * key material child carries P, Q, G and X in that order, then any attributes; LoadFromNode finds
 * that child through the base helper and picks the parameters out by tag. Setters, constructor and
 * loader route every array through CloneArray.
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
	public  class TElKMIPTransparentDSAPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FP;
		protected internal byte[] FQ;
		protected internal byte[] FG;
		protected internal byte[] FX;
	
		protected internal void SetP(byte[] Value)
		{
			FP = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetQ(byte[] Value)
		{
			FQ = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetG(byte[] Value)
		{
			FG = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetX(byte[] Value)
		{
			FX = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void Clear()
		{
			base.Clear();
			FP = SBUtils.__Global.EmptyArray();
			FQ = SBUtils.__Global.EmptyArray();
			FG = SBUtils.__Global.EmptyArray();
			FX = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Each argument goes through CloneArray; Clear is not called here, unlike in the DH key
		/// value constructor.
		/// </summary>
		public TElKMIPTransparentDSAPrivateKeyValue(byte[] P = null,  byte[] Q = null,  byte[] G = null,  byte[] X = null)  : base()
		{
			FP = SBUtils.__Global.CloneArray(P);
			FQ = SBUtils.__Global.CloneArray(Q);
			FG = SBUtils.__Global.CloneArray(G);
			FX = SBUtils.__Global.CloneArray(X);
		}
		
		public override bool IsSet()
		{
			bool result;
			// Null and empty both fail; all four parameters are mandatory, so SaveToNode and
			// LoadFromNode reject a value missing any one of them.
			result = ((FP != null ? FP.Length : 0) > 0) && ((FQ != null ? FQ.Length : 0) > 0) && ((FG != null ? FG.Length : 0) > 0) && ((FX != null ? FX.Length : 0) > 0);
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
			
			int nodeIndex;
			// All four parameters are written unconditionally because IsSet has already required
			// each of them.
			nodeIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FP));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FQ));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, 4, FG));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X, 4, FX));
			
			// Attributes go on ANode beside the key material child, and only when the list reports
			// IsSet.
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// Only a key value tag is accepted; anything else throws before the object is cleared,
			// so a wrong node leaves existing data intact.
			if (!SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
			Clear();
			int iAttrIndex;
			// iAttrIndex receives the key material child's index; the helper has already loaded
			// attributes and throws if that child is missing.
			iAttrIndex = LoadAttributesFromNode(ANode);
			SBKMIPEncodingCommon.TElKMIPNode tmpNode;
			tmpNode = ANode[iAttrIndex];
			int index;
			// Unknown tags are ignored and a repeated tag overwrites the earlier value, so two P
			// children leave the second in FP.
			index = 0;{ var _stop2 = tmpNode.ChildNodesCount - 1;
				if (index <= _stop2)
				{
					do
					{
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P))
						{
							FP = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q))
						{
							FQ = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G))
						{
							FG = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X))
						{
							FX = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						index++;
					}
					while (!(index > _stop2));
				}}
			
			// A key material child without all four parameters fails here, after the attributes
			// have already been loaded.
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
		}
		
		public override void Assign(TElKMIPKeyValue Source)
		{
			// A null Source fails the is test and throws.
			if (!(Source is TElKMIPTransparentDSAPrivateKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			FAttributes.Assign((Source as TElKMIPTransparentDSAPrivateKeyValue).FAttributes);
			P = (Source as TElKMIPTransparentDSAPrivateKeyValue).P;
			Q = (Source as TElKMIPTransparentDSAPrivateKeyValue).Q;
			G = (Source as TElKMIPTransparentDSAPrivateKeyValue).G;
			X = (Source as TElKMIPTransparentDSAPrivateKeyValue).X;
		}
		
		public byte[] P
		{
			get
			{
				return FP;
			}
			set
			{
				SetP(value);
			}
		}
		
		
		public byte[] Q
		{
			get
			{
				return FQ;
			}
			set
			{
				SetQ(value);
			}
		}
		
		
		public byte[] G
		{
			get
			{
				return FG;
			}
			set
			{
				SetG(value);
			}
		}
		
		
		public byte[] X
		{
			get
			{
				return FX;
			}
			set
			{
				SetX(value);
			}
		}
		
	}
	
}
