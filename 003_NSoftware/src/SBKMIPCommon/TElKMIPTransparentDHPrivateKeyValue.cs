/*
 * Holds a transparent DH private key as the byte arrays P, Q, G, J and X plus the inherited
 * attributes. P, G and X are required by IsSet, while Q and J are optional and written only when
 * non-empty. SaveToNode nests the parameters inside one key material child of a key value node;
 * LoadFromNode reverses this by finding that child through the base helper and matching its
 * children by tag. Every setter and the loader pass arrays through CloneArray.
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
	public  class TElKMIPTransparentDHPrivateKeyValue : TElKMIPBasePlaintextKeyValue
	{
		protected internal byte[] FP;
		protected internal byte[] FQ;
		protected internal byte[] FG;
		protected internal byte[] FJ;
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
		
		protected internal void SetJ(byte[] Value)
		{
			FJ = SBUtils.__Global.CloneArray(Value);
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
			FJ = SBUtils.__Global.EmptyArray();
			FX = SBUtils.__Global.EmptyArray();
		}
		
		public TElKMIPTransparentDHPrivateKeyValue(byte[] P = null,  byte[] G = null,  byte[] X = null)  : base()
		{
			// Clear runs after the base constructor has created the attribute list it empties; it
			// also leaves Q and J as empty arrays, since no argument sets them.
			Clear();
			FP = SBUtils.__Global.CloneArray(P);
			FG = SBUtils.__Global.CloneArray(G);
			FX = SBUtils.__Global.CloneArray(X);
		}
		
		public override bool IsSet()
		{
			bool result;
			// Null and empty both count as unset; Q and J are not checked.
			result = ((FP != null ? FP.Length : 0) > 0) && ((FG != null ? FG.Length : 0) > 0) && ((FX != null ? FX.Length : 0) > 0);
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
			// Parameters go under this key material child, not directly under ANode; attributes
			// are appended to ANode afterwards.
			nodeIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_MATERIAL));
			
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_P, 4, FP));
			
			// Example: with P, G and X set, Q empty and J non-empty, the key material children
			// come out as P, G, J, X.
			if (((FQ != null ? FQ.Length : 0) > 0))
			{
				ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_Q, 4, FQ));
			}
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_G, 4, FG));
			
			if (((FJ != null ? FJ.Length : 0) > 0))
			{
				ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J, 4, FJ));
			}
			ANode[nodeIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X, 4, FX));
			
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
			Clear();
			int iAttrIndex;
			// iAttrIndex receives the key material child's index; the helper has already loaded
			// the attributes and throws if no such child exists.
			iAttrIndex = LoadAttributesFromNode(ANode);
			SBKMIPEncodingCommon.TElKMIPNode tmpNode;
			tmpNode = ANode[iAttrIndex];
			int index;
			// Children with other tags are skipped, and a repeated tag overwrites the earlier
			// value.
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
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_J))
						{
							FJ = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						if (SBUtils.__Global.CompareContent(tmpNode[index].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_X))
						{
							FX = SBUtils.__Global.CloneArray(tmpNode[index].ValueAsByteArray);
						}
						index++;
					}
					while (!(index > _stop2));
				}}
			
			// Catches a key material child lacking P, G or X; Q and J may be absent.
			if (!(IsSet()))
			{
				throw new EElKMIPError("Invalid Key Value");
			}
		}
		
		public override void Assign(TElKMIPKeyValue Source)
		{
			// A null Source fails the is test as well and throws.
			if (!(Source is TElKMIPTransparentDHPrivateKeyValue))
			{
				throw new EElKMIPError("Invalid type cast");
			}
			// Parameters go through the property setters and hence CloneArray; Q and J are copied
			// even when empty.
			FAttributes.Assign((Source as TElKMIPTransparentDHPrivateKeyValue).FAttributes);
			P = (Source as TElKMIPTransparentDHPrivateKeyValue).P;
			Q = (Source as TElKMIPTransparentDHPrivateKeyValue).Q;
			G = (Source as TElKMIPTransparentDHPrivateKeyValue).G;
			J = (Source as TElKMIPTransparentDHPrivateKeyValue).J;
			X = (Source as TElKMIPTransparentDHPrivateKeyValue).X;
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
		
		
		public byte[] J
		{
			get
			{
				return FJ;
			}
			set
			{
				SetJ(value);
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
