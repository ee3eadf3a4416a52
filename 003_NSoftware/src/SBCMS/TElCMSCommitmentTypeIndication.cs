/*
 * Represents a commitment-type indication as six boolean flags for known commitment OIDs plus a
 * list of other OIDs, and converts between these and a list of encoded values. GetValues emits one
 * SEQUENCE holding an OBJECT IDENTIFIER for each set flag, in a fixed order, and then one for each
 * custom identifier. SetValues clears everything and maps each decoded OID back to a flag or, if
 * the OID is unknown, to the custom list. The single-value GetValue and SetValue overrides throw,
 * so the list methods are the only way in or out, and every setter and Clear marks the inherited
 * FRecalculateValue flag.
 */
using System;

namespace SBCMS
{
	public class TElCMSCommitmentTypeIndication : TElCMSProperty
	{
		#region Attributes

		protected internal bool FProofOfOrigin;
		protected internal bool FProofOfReceipt;
		protected internal bool FProofOfDelivery;
		protected internal bool FProofOfSender;
		protected internal bool FProofOfApproval;
		protected internal bool FProofOfCreation;

		/// <summary>
		/// Holds raw OID contents without tag or length; GetValues wraps each one in a SEQUENCE,
		/// and SetValues adds only OIDs that match none of the six known ones.
		/// </summary>
		protected internal SBLists.TElByteArrayList FCustomIdentifiers;

		#endregion

		#region Lifecycle

		public TElCMSCommitmentTypeIndication() : base()
		{
			FCustomIdentifiers = new SBLists.TElByteArrayList();
		}

		public override void Destroy()
		{
			object tmpobj_FCustomIdentifiers = FCustomIdentifiers;
			SBUtils.__Global.FreeAndNil(ref tmpobj_FCustomIdentifiers);
			FCustomIdentifiers = (SBLists.TElByteArrayList)tmpobj_FCustomIdentifiers;
			base.Destroy();
		}
		#endregion

		#region Methods

		/// <summary>
		/// This is the object identifier of the property itself, distinct from the commitment OIDs
		/// it carries.
		/// </summary>
		protected internal override byte[] GetObjectID()
		{
			byte [] result;
			result = (byte[])(SBConstants.__Global.SB_OID_COMMITMENT_TYPE);
			return result;
		}

		protected internal override byte[] GetValue()
		{
			throw new EElCMSError("This method is not implemented. Use GetValues instead.");
		}

		protected internal override void SetValue(byte[]  Value)
		{
			throw new EElCMSError("This method is not implemented. Use SetValues instead.");
		}

		/// <summary>
		/// Appends to Values without clearing it first. For example, with origin and approval set
		/// plus one custom OID, three entries are added in the order origin, approval, custom.
		/// </summary>
		protected internal void GetValues(SBLists.TElByteArrayList  Values)
		{
			if (FProofOfOrigin)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_ORIGIN)));
			}

			if (FProofOfReceipt)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_RECEIPT)));
			}

			if (FProofOfDelivery)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_DELIVERY)));
			}

			if (FProofOfSender)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_SENDER)));
			}

			if (FProofOfApproval)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_APPROVAL)));
			}

			if (FProofOfCreation)
			{
				Values.Add(EncodeOID((byte[])(__Global.SB_OID_CTI_PROOF_OF_CREATION)));
			}

			int i;
			int stop = FCustomIdentifiers.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					Values.Add(EncodeOID(FCustomIdentifiers[i]));
					i++;
				} while (i != stop);
			}
		}

		/// <summary>
		/// A round trip is not exact. A known OID in the input sets its flag rather than entering
		/// the custom list, and repeats of a known OID collapse into one flag, while repeated
		/// unknown OIDs are each kept.
		/// </summary>
		protected internal void SetValues(SBLists.TElByteArrayList  Values)
		{
			Clear();

			int i;
			byte [] OID;
			OID = null;
			int stop = Values.Count - 1;
			i = 0;
			if (i <= stop)
			{
				stop++;
				do
				{
					OID = DecodeOID(Values[i]);
					// An entry that does not decode yields an empty array and is skipped; continue
					// jumps straight to the loop test, so i has to be advanced here.
					if (SBUtils.__Global.GetLength(ref OID) == 0)
					{
						i++;
						continue;
					}
					if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_ORIGIN)))
					{
						FProofOfOrigin = true;
					}
					else if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_RECEIPT)))
					{
						FProofOfReceipt = true;
					}
					else if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_DELIVERY)))
					{
						FProofOfDelivery = true;
					}
					else if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_SENDER)))
					{
						FProofOfSender = true;
					}
					else if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_APPROVAL)))
					{
						FProofOfApproval = true;
					}
					else if (SBUtils.__Global.CompareContent(OID, (byte[])(__Global.SB_OID_CTI_PROOF_OF_CREATION)))
					{
						FProofOfCreation = true;
					}
					else
					{
						// The OID is copied because the decoded array is released on the next
						// line.
						FCustomIdentifiers.Add(SBUtils.__Global.CloneArray(OID));
					}
					SBUtils.__Global.ReleaseArray(ref OID);
					i++;
				} while (i != stop);
			}
		}

		/// <summary>
		/// Each setter marks FRecalculateValue even when the value does not change, whereas edits
		/// made through CustomIdentifiers do not mark it.
		/// </summary>
		protected internal void SetProofOfOrigin(bool  Value)
		{
			FProofOfOrigin = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfReceipt(bool  Value)
		{
			FProofOfReceipt = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfDelivery(bool  Value)
		{
			FProofOfDelivery = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfSender(bool  Value)
		{
			FProofOfSender = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfApproval(bool  Value)
		{
			FProofOfApproval = Value;
			FRecalculateValue = true;
		}

		protected internal void SetProofOfCreation(bool  Value)
		{
			FProofOfCreation = Value;
			FRecalculateValue = true;
		}

		/// <summary>
		/// Builds SEQUENCE { OBJECT IDENTIFIER OID } and returns its encoding. The first
		/// SaveToBuffer, with a null buffer, supplies the size, and the second fills the sized
		/// buffer.
		/// </summary>
		private static byte[] EncodeOID(byte[] OID)
		{
			byte[] result;
			SBASN1Tree.TElASN1ConstrainedTag Tag;
			SBASN1Tree.TElASN1SimpleTag SubTag;
			int ALength;
			byte[] Buffer;
			Buffer = null;
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				SubTag = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
				SubTag.TagId = (int)(SBASN1Tree.__Global.SB_ASN1_OBJECT);
				SubTag.Content = OID;
				ALength = 0;
				Tag.SaveToBuffer(ref Buffer, ref ALength);
				SBUtils.__Global.SetLength(ref Buffer, ALength);
				Tag.SaveToBuffer(ref Buffer, ref ALength);
				SBUtils.__Global.SetLength(ref Buffer, ALength);
			}
			finally
			{
				object tmpobj_ = Tag;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)tmpobj_;
			}
			result = Buffer;
			return result;
		}

		/// <summary>
		/// Returns the content of the first element of a single top-level SEQUENCE when that
		/// element is an OBJECT IDENTIFIER, and an empty array otherwise. Elements after the first
		/// are ignored, and a parse failure gives the empty array instead of an error.
		/// </summary>
		private static byte[] DecodeOID(byte[] Value)
		{
			byte[] result;
			SBASN1Tree.TElASN1ConstrainedTag Tag, SubTag;
			result = SBUtils.__Global.EmptyArray();
			Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value) && (Tag.Count == 1) && Tag.GetField(0).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true))
				{
					SubTag = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0));
					if ((SubTag.Count > 0) && (SubTag.GetField(0).CheckType((int)(SBASN1Tree.__Global.SB_ASN1_OBJECT), false)))
					{
						result = ((SBASN1Tree.TElASN1SimpleTag)(SubTag.GetField(0))).Content;
					}
				}
			}
			finally
			{
				object tmpobj_ = Tag;
				SBUtils.__Global.FreeAndNil(ref tmpobj_);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag)tmpobj_;
			}
			return result;
		}

		#endregion

		#region Properties

		public bool ProofOfOrigin
		{ 
			get  
			{ 
				return FProofOfOrigin; 
			} 
			set  
			{ 
				SetProofOfOrigin(value); 
			} 
		}

		public bool ProofOfReceipt
		{ 
			get  
			{ 
				return FProofOfReceipt; 
			} 
			set  
			{ 
				SetProofOfReceipt(value); 
			} 
		}

		public bool ProofOfDelivery
		{ 
			get  
			{ 
				return FProofOfDelivery; 
			} 
			set  
			{ 
				SetProofOfDelivery(value); 
			} 
		}

		public bool ProofOfSender
		{ 
			get  
			{ 
				return FProofOfSender; 
			} 
			set  
			{ 
				SetProofOfSender(value); 
			} 
		}

		public bool ProofOfApproval
		{ 
			get  
			{ 
				return FProofOfApproval; 
			} 
			set  
			{ 
				SetProofOfApproval(value); 
			} 
		}

		public bool ProofOfCreation
		{ 
			get  
			{ 
				return FProofOfCreation; 
			} 
			set  
			{ 
				SetProofOfCreation(value); 
			} 
		}

		/// <summary>
		/// Returns the live list, so callers can add OIDs to it directly.
		/// </summary>
		public SBLists.TElByteArrayList CustomIdentifiers
		{ 
			get  
			{ 
				return FCustomIdentifiers; 
			} 
		}

		#endregion

		/// <summary>
		/// Resets the object to carry no commitments: all six flags become false and the custom
		/// list is emptied.
		/// </summary>
		public void Clear()
		{
			FCustomIdentifiers.Clear();
			FProofOfOrigin = false;
			FProofOfReceipt = false;
			FProofOfDelivery = false;
			FProofOfSender = false;
			FProofOfApproval = false;
			FProofOfCreation = false;
			FRecalculateValue = true;
		}
	}
}
