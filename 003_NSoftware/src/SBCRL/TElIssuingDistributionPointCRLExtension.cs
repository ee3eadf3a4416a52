/*
 * Builds the DER encoding of the issuing distribution point extension from its fields. GetValue
 * adds each optional element in schema order only when it carries data: the [0] name list when it
 * has entries, each boolean only when true, and the [3] reason bit string only when
 * FReasonFlagsIncluded is set. Only encoding is defined here; no SetValue override is present. The
 * constructor creates the name list and Destroy frees it, and the properties read and write the
 * fields directly.
 */
#pragma warning disable 1591

using System;
using System.IO.Compression;
using SBASN1;
using SBASN1Tree;
using SBUtils;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBX509;
using SBSharedResource;
using SBRDN;
using SBAlgorithmIdentifier;
using SBLDAP;
using SBMessages;
using SBSendReceive;
using SBConstants;
using SBSimpleBTree;
using SBCryptoProv;
using SBGOSTCrypto;
using SBBinaryTreeBase;
using SBURI;
using SBStopWatch;
using SBHTTPAuth;
using SBHTTP;
using SBHTTPCommon;
using SBHTTPConnections;
using SBQueue;
using SBHTTPClient;
using SBESTConstants;
using SBESTCommon;
using SBESTClient;
using SBLDAPUtils;
using SBX509Base;
using SBX509Store;
using SBSmartCardCrypto;
using SBX509Ext;

namespace SBCRL
{
	public class TElIssuingDistributionPointCRLExtension : TElCustomExtension
	{
		/// <summary>
		/// Names for the [0] element; created in the constructor, freed in Destroy and handed out
		/// by reference.
		/// </summary>
		protected internal TElGeneralNames FDistributionPoint;
		/// <summary>
		/// Caller-side reason bits; GetValue remaps them into the bit-string layout, and bits
		/// outside the eleven it tests are dropped.
		/// </summary>
		protected internal int FReasonFlags = 0;
		protected internal bool FOnlyContainsUserCerts = false;
		protected internal bool FOnlyContainsCACerts = false;
		protected internal bool FOnlyContainsAttributeCerts = false;
		protected internal bool FIndirectCRL = false;
		protected internal bool FReasonFlagsIncluded = false; // Added to determine whether OnlySomeReasons is included or not, because if it is not included all reasons are assumed to be held in this CRL.
		
		//- TElCustomExtension abstraction -//		
		
		protected internal override void Clear()
		{
			FDistributionPoint.Clear();
			FReasonFlags = 0;
			FOnlyContainsUserCerts = false;
			FOnlyContainsCACerts = false;
			FOnlyContainsAttributeCerts = false;
			FIndirectCRL = false;
			FReasonFlagsIncluded = false;
		}
		
		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])__Global.SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT;
			return result;
		}
		
		protected internal override void SetOID(byte[] Value)
		{
			
		}
		
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			TElASN1ConstrainedTag ctag = null, ctag2 = null;
			TElASN1SimpleTag tag = null;
			int LOffset = 0;
			byte[] Buf = null;
			UInt16 flags = 0;
			
			try
			{
				// This is IssuingDistributionPoint CRLEntryExtension structure in ASN1 format:
				// IssuingDistributionPoint ::= SEQUENCE {
				// 	distributionPoint	     [0] DistributionPointName OPTIONAL,
				// 	onlyContainsUserCerts    [1] BOOLEAN DEFAULT FALSE,
				// 	onlyContainsCACerts      [2] BOOLEAN DEFAULT FALSE,
				// 	onlySomeReasons          [3] ReasonFlags OPTIONAL,
				// 	indirectCRL              [4] BOOLEAN DEFAULT FALSE,
				// 	onlyContainsAttributeCerts  [5] BOOLEAN DEFAULT FALSE}
				
				ctag = TElASN1ConstrainedTag.CreateInstance();
				ctag.TagId = SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				
				// Here we're adding distribution point field:
				if (FDistributionPoint.Count > 0)
				{
					ctag2 = (TElASN1ConstrainedTag)ctag.GetField(ctag.AddField(true));
					ctag2.TagId = 0xA0;
					
					// The names go into an inner field nested in the outer [0], giving [0] { [0]
					// names }, the fullName choice of DistributionPointName.
					ctag2 = (TElASN1ConstrainedTag)ctag2.GetField(ctag2.AddField(true));
					FDistributionPoint.SaveToTag(ctag2);
					
					// Retagging after SaveToTag makes the inner tag [0] regardless of what
					// SaveToTag set.
					ctag2.TagId = 0xA0;
				}
				 
				// Adding onlyContainsUserCerts field (default = false)
				if (FOnlyContainsUserCerts)
				{
					// Booleans are added only when true, since DER leaves out DEFAULT FALSE
					// values; 129 is context [1], primitive.
					tag = (TElASN1SimpleTag)ctag.GetField(ctag.AddField(false));
					SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
					tag.TagId = 129; // tag [1]
				}
				
				// If we need onlyContainsCACerts field we add it here:  (default = false)
				if (FOnlyContainsCACerts)
				{
					tag = (TElASN1SimpleTag)ctag.GetField(ctag.AddField(false));
					SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
					tag.TagId = 130; // [2]
				}
				
				// OnlySomeReasons field and ReasonFlagsIncluded property
				// should both appear in this extension, never appear alone.
				// So it is obvious and logical to compare their values in one condition:
				// Adding Reason Flags if needed
				if (FReasonFlagsIncluded)
				{
					// Included whenever the flag is set, even if FReasonFlags is 0, which writes a
					// bit string with no bits set.
					tag = (TElASN1SimpleTag)ctag.GetField(ctag.AddField(false));
					
					flags = 0;
					// 0x80, 0x100, 0x200, 0x400 and 1 keep their positions, while 2..0x40 are
					// reversed into 0x40..2. Example: FReasonFlags 0x0A (2 and 8) gives 0x40 |
					// 0x10 = 0x50.
					if ((0x400 & FReasonFlags) == 0x400)
						flags = (UInt16)(flags | 0x400);
					
					if ((0x200 & FReasonFlags) == 0x200)
						flags = (UInt16)(flags | 0x200);
					
					if ((0x100 & FReasonFlags) == 0x100)
						flags = (UInt16)(flags | 0x100);
					
					if ((0x80 & FReasonFlags) == 0x80)
						flags = (UInt16)(flags | 0x80);
					
					if ((1 & FReasonFlags) == 1)
						flags = (UInt16)(flags | 1);
					
					if ((2 & FReasonFlags) == 2)
						flags = (UInt16)(flags | 0x40);
					
					if ((4 & FReasonFlags) == 4)
						flags = (UInt16)(flags | 0x20);
					
					if ((8 & FReasonFlags) == 8)
                        flags = (UInt16)(flags | 0x10);
                    
					if ((0x10 & FReasonFlags) == 0x10)
						flags = (UInt16)(flags | 8);
					
					if ((0x20 & FReasonFlags) == 0x20)
						flags = (UInt16)(flags | 4);
					
					if ((0x40 & FReasonFlags) == 0x40)
						flags = (UInt16)(flags | 2);

					// Values above 255 need two big-endian bytes: 0x100 becomes 01 00; 0x50 fits
					// in the single byte 50.
					if (flags > 255)
						Buf = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordBE(flags));
					else
						Buf = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)flags));
					
					// Replaces the BIT STRING tag byte with 131, context [3] primitive; with
					// WriteHeader off the tag emits Buf as given, so Buf carries its own header.
					Buf[0] = 131;
					tag.WriteHeader = false;
					tag.Content = Buf;
					SBUtils.__Global.ReleaseArray(ref Buf);
				}
				
				// indirectCRL
				if (FIndirectCRL)
				{
					tag = (TElASN1SimpleTag)ctag.GetField(ctag.AddField(false));
					SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
					// 132 is context [4], primitive.
					tag.TagId = 132;
				}
				
				// onlyContainsAttributeCerts field 
				if (FOnlyContainsAttributeCerts)
				{
					tag = (TElASN1SimpleTag)ctag.GetField(ctag.AddField(false));
					SBASN1Tree.__Global.ASN1WriteBoolean(tag, true);
					tag.TagId = 133; // tag [5]
				}
				
				// Saving the whole thing as a SEQUENCE
				LOffset = 0;
				// Same two-pass save as elsewhere: the first call sizes the buffer, the second
				// fills it. Only ctag is freed; ctag2 and tag were taken from its fields.
				ctag.SaveToBuffer(ref Result, ref LOffset);
				SBUtils.__Global.SetLength(ref Result, LOffset);
				ctag.SaveToBuffer(ref Result, ref LOffset);
				SBUtils.__Global.SetLength(ref Result, LOffset);
			}
			finally
			{
				object o = ctag;
				SBUtils.__Global.FreeAndNil(ref o);
				ctag = (TElASN1ConstrainedTag)o;
			}
			return Result;			
		}

		public TElIssuingDistributionPointCRLExtension()
		{
			FDistributionPoint = new SBX509Ext.TElGeneralNames();
			FReasonFlagsIncluded = false;
		}
		
		override public void Destroy()
		{
			object o = FDistributionPoint;
			SBUtils.__Global.FreeAndNil(ref o);
			FDistributionPoint = (TElGeneralNames)o;
			base.Destroy();
		}
		
		public TElGeneralNames DistributionPoint {
			get {
				
				return FDistributionPoint;
			}
		}
		
		/// <summary>
		/// Setting this alone does not encode anything; ReasonFlagsIncluded must also be true.
		/// </summary>
		public int OnlySomeReasons {
			get {
				
				return FReasonFlags;
			}
			set {
				
				FReasonFlags = value;
			}
		}
		
		public bool OnlyContainsUserCerts {
			get {
				
				return FOnlyContainsUserCerts;
			}
			set {
				
				FOnlyContainsUserCerts = value;
			}
		}
		
		public bool OnlyContainsCACerts {
			get {
				
				return FOnlyContainsCACerts;
			}
			set {
				
				FOnlyContainsCACerts = value;
			}
		}
		
		public bool OnlyContainsAttributeCerts {
			get {
				
				return FOnlyContainsAttributeCerts;
			}
			set {
				
				FOnlyContainsAttributeCerts = value;
			}
		}
		
		public bool IndirectCRL {
			get {
				
				return FIndirectCRL;
			}
			set {
				
				FIndirectCRL = value;
			}
		}
		
		public bool ReasonFlagsIncluded {
			get {
				
				return FReasonFlagsIncluded;
			}
			set {
				
				FReasonFlagsIncluded = value;
			}
		}
		
	}
}
