/*
 * Holds a KMIP nonce as two byte arrays, an ID and a value, and converts it to and from a Nonce
 * node. The constructor, the setters and Assign store clones of their input, while the getters
 * return the stored arrays themselves. SaveToNode and LoadFromNode both require IsSet, so both
 * arrays must be non-empty.
 */
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBAsn1Tree;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBStringList;

namespace SBKMIPCommon
{
	public class TElKMIPNonce : TSBDisposableBase
	{
		protected internal byte[] FID;
		
		protected internal byte[] FValue;
		
		protected internal void SetID(byte[] Value)
		{
			FID = SBUtils.__Global.CloneArray(Value);
		}
		
		protected internal void SetValue(byte[] Value)
		{
			FValue = SBUtils.__Global.CloneArray(Value);
		}
		
		public TElKMIPNonce(byte[] ID = null, byte[] Value = null)
		{
			FID = SBUtils.__Global.CloneArray(ID);
			FValue = SBUtils.__Global.CloneArray(Value);
		}
		
		public void  Clear()
		{
			FID = SBUtils.__Global.EmptyArray();
			FValue = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Both parts are required: a null or empty array in either one makes the nonce unset.
		/// </summary>
		public bool  IsSet()
		{
			bool result = ((FID != null)?FID.Length:0) > 0 && ((FValue != null)?FValue.Length:0) > 0;
			return result;
		}
		
		public void  SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Nonce");
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE;
			ANode.TagType = 1;
			// Both are written as byte strings (type 8), the ID first.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_ID, 8, FID));
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_VALUE, 8, FValue));
		}
		
		public void  LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE))
			{
				Clear();
				for (int I = 0; I < ANode.ChildNodesCount; I++)
				{
					// A later duplicate child overwrites an earlier one, and children with other
					// tags are ignored.
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_ID))
						FID = SBUtils.__Global.CloneArray(ANode[I].ValueAsByteArray);
					if (SBUtils.__Global.CompareContent(ANode[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_NONCE_VALUE))
						FValue = SBUtils.__Global.CloneArray(ANode[I].ValueAsByteArray);
				}
				if (!IsSet())
					throw new EElKMIPError("Invalid Nonce");
			}
			else
			{
				throw new EElKMIPError("Wrong Tag Name");
			}
		}
		
		/// <summary>
		/// Clones Source's arrays instead of sharing them, so later changes to Source do not reach
		/// this nonce.
		/// </summary>
		public void  Assign(TElKMIPNonce Source)
		{
			SetID(Source.ID);
			SetValue(Source.Value);
		}
		
		public byte[] ID
		{
			get
			{
				return FID;
			}
			
			set
			{
				SetID(value);
			}
			
		}
		
		public byte[] Value
		{
			get
			{
				return FValue;
			}
			
			set
			{
				SetValue(value);
			}
			
		}
	}
}
