/*
 * Holds a transparent DSA public key as the byte arrays P, Q, G and Y together with the inherited
 * attributes. It mirrors the DSA private key value with Y in place of X: IsSet demands all four,
 * SaveToNode nests them in order under one key material child of a key value node and appends
 * attributes, and LoadFromNode clears, lets the base helper load attributes and locate that child,
 * then matches its children by tag.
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
	public  class TElKMIPTransparentDSAPublicKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FP;
		protected internal byte[] FQ;
		protected internal byte[] FG;
		protected internal byte[] FY;
	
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
		
		protected internal void SetY(byte[] Value)
		{
			FY = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal override void Clear()
		{
			base.Clear();
			FP = SBUtils.__Global.EmptyArray();
			FQ = SBUtils.__Global.EmptyArray();
			FG = SBUtils.__Global.EmptyArray();
			FY = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Arguments pass through CloneArray; Clear is not called here, so the attribute list
		/// starts as the base constructor created it.
		/// </summary>
		public TElKMIPTransparentDSAPublicKeyValue(byte[] P = null,  byte[] Q = null,  byte[] G = null,  byte[] Y = null)  : base()
		{
			FP = SBUtils.__Global.CloneArray(P);
			FQ = SBUtils.__Global.CloneArray(Q);
			FG = SBUtils.__Global.CloneArray(G);
			FY = SBUtils.__Global.CloneArray(Y);
		}
		
		public override bool IsSet()
		{
			bool result;
			// A null or zero-length array in any of the four fields makes this false.
			result = ((FP != null ? FP.Length : 0) > 0) && ((FQ != null ? FQ.Length : 0) > 0) && ((FG != null ? FG.Length : 0) > 0) && ((FY != null ? FY.Length : 0) > 0);
			return result;
		}
		
		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// Saving an incomplete key throws before ANode is touched, so the node keeps its
			// earlier tag and children.
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE;
			ANode.TagType = 1;
			
			int nodeIndex;
			// Created with only a tag, this child acts as a container; the four parameters are
			// added to it rather than to ANode.
			nodeIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FP));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FQ));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, 4, FG));
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y, 4, FY));
			
			if (FAttributes.IsSet())
			{
				FAttributes.SaveToParentNode(ANode);
			}
		}
		
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// The tag is checked before Clear, so a node of the wrong kind leaves the current
			// parameters and attributes intact.
			if (!SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_VALUE))
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
			// Resets attributes and parameters so a node lacking some parameter cannot pass IsSet
			// with values left from an earlier load.
			Clear();
			int iAttrIndex;
			iAttrIndex = LoadAttributesFromNode(ANode);
			SBKMIPEncodingCommon.TElKMIPNode tmpNode;
			tmpNode = ANode[iAttrIndex];
			int index;
			// Example: children P, Q, G, Y, P leave FP holding the second P; a child with any
			// other tag is skipped.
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
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Y))
						{
							FY = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						index++;
					}
					while (!(index > _stop2));
				}}
			
			// Rejects a key material child that lacked any of P, Q, G or Y.
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
		}
		
		public override void Assign(TElKMIPKeyValue Source)
		{
			// Also throws for null, because null is never an instance of the class.
			if (!(Source is TElKMIPTransparentDSAPublicKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			// Parameters are copied through the setters, so each passes through CloneArray.
			FAttributes.Assign((Source as TElKMIPTransparentDSAPublicKeyValue).FAttributes);
			P = (Source as TElKMIPTransparentDSAPublicKeyValue).P;
			Q = (Source as TElKMIPTransparentDSAPublicKeyValue).Q;
			G = (Source as TElKMIPTransparentDSAPublicKeyValue).G;
			Y = (Source as TElKMIPTransparentDSAPublicKeyValue).Y;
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
		
		
		public byte[] Y
		{
			get
			{
				return FY;
			}
			set
			{
				SetY(value);
			}
		}
		
	}
	
}
