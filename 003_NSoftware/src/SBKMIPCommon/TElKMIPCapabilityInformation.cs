/*
 * Holds the capability values a KMIP server reports and converts them to and from a TElKMIPNode
 * tree. Three boolean capabilities each carry a separate "is set" flag, while four enumeration
 * codes use 0 to mean absent and accept only small positive ranges through their setters.
 * SaveToNode writes a Capability Information structure node with one child for each present value.
 * LoadFromNode resets the object with Clear, then walks the children by tag and routes each value
 * through the same range-checking setters. Assign copies every field and flag straight from
 * another instance.
 */
using System;
using SBUtils;
using SBKMIPConstants;
using SBBaseClasses;
using SBTimeStamping;
using SBKMIPEncodingCommon;
using SBStrUtils;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPCommon
{
	/// <summary>
	///   Encapsulates information about the capabilities of a KMIP server.
	/// </summary>
	public class TElKMIPCapabilityInformation : TSBDisposableBase
	{
	    /// <summary>
	    /// Values of the three boolean capabilities. Each is meaningful only when its matching
	    /// FIsSet flag is true, because false is itself a valid value and cannot signal absence.
	    /// </summary>
	    protected internal bool FStreamingCapability;
	    protected internal bool FAsynchronousCapability;
	    protected internal bool FAttestationCapability;
	    /// <summary>
	    /// Enumeration codes, where 0 means absent. A code of 0 is the only way SaveToNode leaves
	    /// one of these fields out. The setters accept 1 to 3, except destroy action, which accepts
	    /// 1 to 7.
	    /// </summary>
	    protected internal int FUnwrapMode;
	    protected internal int FDestroyAction;
	    protected internal int FShreddingAlgorithm;
	    protected internal int FRNGMode;

	    protected internal bool FIsSetStreamingCapability;
	    protected internal bool FIsSetAsynchronousCapability;
	    protected internal bool FIsSetAttestationCapability;

	    /// <summary>
	    /// Setting a boolean capability also raises its flag, so even writing false makes
	    /// SaveToNode emit the field.
	    /// </summary>
	    protected internal void SetStreamingCapability(bool Value)
		{
			FIsSetStreamingCapability = true;
			FStreamingCapability = Value;
		}

		protected internal void SetAsynchronousCapability(bool Value)
		{
			FIsSetAsynchronousCapability = true;
			FAsynchronousCapability = Value;
		}

		protected internal void SetAttestationCapability(bool Value)
		{
			FIsSetAttestationCapability = true;
			FAttestationCapability = Value;
		}



		/// <summary>
		/// Out-of-range codes raise EElKMIPError and leave the field unchanged. A setter cannot
		/// assign 0, so only Clear or Assign can return a field to absent.
		/// </summary>
		protected internal void SetUnwrapMode(int Value)
		{
			if ((Value >= 1) && (Value <= 3))
				FUnwrapMode = Value;
			else
				throw new EElKMIPError("Unknown Unwrap Mode");
		}

		protected internal void SetDestroyAction(int Value)
		{
			if ((Value >= 1) && (Value <= 7))
				FDestroyAction = Value;
			else
				throw new EElKMIPError("Unknown Destroy Action");
		}
		protected internal void SetShreddingAlgorithm(int Value)
		{
			if ((Value >= 1) && (Value <= 3))
				FShreddingAlgorithm = Value;
			else
				throw new EElKMIPError("Unknown Shredding Algorithm");
		}

		protected internal void SetRNGMode(int Value)
		{
			if ((Value >= 1) && (Value <= 3))
				FRNGMode = Value;
			else
				throw new EElKMIPError("Unknown RNG Mode");
		}

        /// <summary>
        /// Drops the three flags but keeps the stored boolean values, which stay hidden from
        /// SaveToNode until they are set again. The four enumeration codes go back to 0.
        /// </summary>
        protected internal void Clear()
        {
            FIsSetStreamingCapability = false;
            FIsSetAsynchronousCapability = false;
            FIsSetAttestationCapability = false;

            FUnwrapMode = 0;
            FDestroyAction = 0;
            FShreddingAlgorithm = 0;
            FRNGMode = 0;
        }

        /// <summary>
        /// Construction of <see cref="TElKMIPCapabilityInformation" />.
        /// </summary>
        public TElKMIPCapabilityInformation() : base()
        {
            Clear();
        }

        /// <summary>
		///   Verifies the Capability Information object.
		/// </summary>
		/// <returns>
		///   Always true, as no field is required.
		/// </returns>
		public bool IsSet()
		{
            // Returns true for any combination of fields, since none is required.
            bool result = true;
            return result;
        }

		/// <summary>
		///   Saves the Capability information object into the specified node.
		/// </summary>
		/// <param name="ANode">
		///   <see cref="TElKMIPNode"/> In which the object will be saved.
		/// </param>
		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Capability Information");
			}
			else
			{
                // The caller's node is turned into a structure node. Children are appended to any
                // it already holds, so repeated calls on one node add repeated children.
                ANode.TagName = SB_KMIP_TAG_CAPABILITY_INFORMATION;
                ANode.TagType = (int)EElKMIPType.elktStructure;

				if (FIsSetStreamingCapability)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_STREAMING_CAPABILITY,
                                                       FStreamingCapability ));
				}
				if (FIsSetAsynchronousCapability)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY,
                                                       FAsynchronousCapability));
				}
				if (FIsSetAttestationCapability)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_CAPABILITY,
                                                       FAttestationCapability));
				}

                // The int constructor stores the code as its decimal string and, when no enum tag
                // name is given, reuses the child's own tag as the enum tag name. For example,
                // FUnwrapMode 2 yields an Unwrap Mode enumeration child whose value string is "2".
                if (FUnwrapMode > 0)
                { 
				    ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNWRAP_MODE,
                                                       (int)EElKMIPType.elktEnumeration,
                                                       FUnwrapMode));
                }

                if (FDestroyAction > 0)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DESTROY_ACTION,
                                                       (int)EElKMIPType.elktEnumeration,
                                                       FDestroyAction));
				}
				if (FShreddingAlgorithm > 0)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SHREDDING_ALGORITHM,
                                                       (int)EElKMIPType.elktEnumeration,
                                                       FShreddingAlgorithm));
				}
				if (FRNGMode > 0)
				{
					ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RNG_MODE,
                                                       (int)EElKMIPType.elktEnumeration,
                                                       FRNGMode));
				}
			}
		}

		/// <summary>
		///   Loads into the Object the data from the node.
		/// </summary>
		/// <param name="ANode">
		///   <see cref="TElKMIPNode"/> Containing the required data.
		/// </param>
		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_CAPABILITY_INFORMATION))
			{
				// Resetting first means any capability missing from the node stays absent (flag
				// false or code 0) instead of keeping an earlier value.
				Clear();
				int I;
				int unwrapMode;
				int destroyAction;
				int sheaddingAlgorithm;
				int rngMode;
				// Children are matched by tag and children with other tags are skipped. When a tag
				// repeats, the last occurrence wins.
				for (I = 0; I < ANode.ChildNodesCount; I++)
				{
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_STREAMING_CAPABILITY))
					{
						SetStreamingCapability(ANode[I].ValueAsBoolean);
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_ASYNCHRONOUS_CAPABILITY))
					{
						SetAsynchronousCapability(ANode[I].ValueAsBoolean);
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_ATTESTATION_CAPABILITY))
					{
						SetAttestationCapability(ANode[I].ValueAsBoolean);
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_UNWRAP_MODE))
					{
						// ValueAsInteger falls back to 0 for text that does not parse, so a
						// malformed value fails this range check and raises the error. An error
						// thrown here leaves the object holding only what was loaded before it,
						// since Clear has already run.
						unwrapMode = ANode[I].ValueAsInteger;
						if ((unwrapMode >= 1) && (unwrapMode <= 3))
							SetUnwrapMode(unwrapMode);
						else
							throw new EElKMIPError("Unknown Unwrap Mode");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_DESTROY_ACTION))
					{
						destroyAction = ANode[I].ValueAsInteger;
						if ((destroyAction >= 1) && (destroyAction <= 7))
							SetDestroyAction(destroyAction);
						else
							throw new EElKMIPError("Unknown Destroy Action");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_SHREDDING_ALGORITHM))
					{
						sheaddingAlgorithm = ANode[I].ValueAsInteger;
						if ((sheaddingAlgorithm >= 1) && (sheaddingAlgorithm <= 3))
							SetShreddingAlgorithm(sheaddingAlgorithm);
						else
							throw new EElKMIPError("Unknown Shredding Algorithm");
					}
					if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_RNG_MODE))
					{
						rngMode = ANode[I].ValueAsInteger;
						if ((rngMode >= 1) && (rngMode <= 3))
							SetRNGMode(rngMode);
						else
							throw new EElKMIPError("Unknown RNG Mode");
					}
				}
				if (!IsSet())
				{
					throw new EElKMIPError("Invalid Capability Information");
				}
			}
			else
			{
				// Raised before Clear runs, so a node with another tag leaves the current values
				// untouched.
				throw new EElKMIPError("Wrong Tag Name");
			}

		}

		/// <summary>
		///   Assigns all the given properties of the <paramref name="Source"/> to this instance of <see cref="TElKMIPCapabilityInformation"/> object.
		/// </summary>
		/// <param name="Source">
		///   The <see cref="TElKMIPCapabilityInformation"/> to copy.
		/// </param>
		public void Assign(TElKMIPCapabilityInformation Source)
		{
			// Reads through the source's properties but writes the fields directly, so a source
			// code of 0 is copied as absent instead of being rejected by the setters. Source must
			// not be null, since its properties are read without a check.
			FStreamingCapability = Source.StreamingCapability;
			FAsynchronousCapability = Source.AsynchronousCapability;
			FAttestationCapability = Source.AttestationCapability;
			FUnwrapMode = Source.UnwrapMode;
			FDestroyAction = Source.DestroyAction;
			FShreddingAlgorithm = Source.ShreddingAlgorithm;
			FRNGMode = Source.RNGMode;
			FIsSetStreamingCapability = Source.IsSetStreamingCapability;
			FIsSetAsynchronousCapability = Source.IsSetAsynchronousCapability;
			FIsSetAttestationCapability = Source.IsSetAttestationCapability;
		}


		#region Properties

		/// <summary>
		/// These property setters go through the Set methods, so assigning a boolean marks it
		/// present and assigning an enumeration code outside its range throws.
		/// </summary>
		public bool StreamingCapability
		{
			get
			{
				return FStreamingCapability;
			}

			set
			{
				SetStreamingCapability(value);
			}
		}

		public bool AsynchronousCapability
		{
			get
			{
				return FAsynchronousCapability;
			}

			set
			{
				SetAsynchronousCapability(value);
			}
		}

		public bool AttestationCapability
		{
			get
			{
				return FAttestationCapability;
			}

			set
			{
				SetAttestationCapability(value);
			}
		}

		public int UnwrapMode
		{
			get
			{
				return FUnwrapMode;
			}

			set
			{
				SetUnwrapMode(value);
			}
		}

		public int DestroyAction
		{
			get
			{
				return FDestroyAction;
			}

			set
			{
				SetDestroyAction(value);
			}
		}

		public int ShreddingAlgorithm
		{
			get
			{
				return FShreddingAlgorithm;
			}

			set
			{
				SetShreddingAlgorithm(value);
			}
		}

		public int RNGMode
		{
			get
			{
				return FRNGMode;
			}

			set
			{
				SetRNGMode(value);
			}
		}

		/// <summary>
		/// Read-only flags telling whether the matching boolean was set by a property, LoadFromNode
		/// or Assign. Clear resets them to false.
		/// </summary>
		public bool IsSetStreamingCapability
		{
			get
			{
				return FIsSetStreamingCapability;
			}
		}

		public bool IsSetAsynchronousCapability
		{
			get
			{
				return FIsSetAsynchronousCapability;
			}
		}

        public bool IsSetAttestationCapability
		{
			get
			{
				return FIsSetAttestationCapability;
			}
		}

		#endregion
	}


}
