/*
 * Maps the hold instruction code extension between an encoded OBJECT IDENTIFIER and the
 * TElInstructionCode enum. SetValue extracts the OID body and matches it against the call-issuer
 * and reject OIDs, falling back to icNone. GetValue writes tag 6, a one-byte length and the OID
 * that matches FCode. The OID of the extension itself is fixed, so SetOID ignores its input.
 */
#pragma warning disable 1591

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
	public class TElHoldInstructionCodeCRLExtension : TElCustomExtension
	{
		/// <summary>
		/// Starts as icNone, which Clear and any unrecognized input also restore.
		/// </summary>
		private TElInstructionCode FCode = TElInstructionCode.icNone;
		
		//- TElCustomExtension abstraction -//
		
		protected internal override void Clear()
		{
			FCode = TElInstructionCode.icNone;
			
		}
		
		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])__Global.SB_OID_EXT_HOLDINSTRUCTIONCODE;
			return result;
		}
		
		protected internal override void SetOID(byte[] Value)
		{
			
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			int ElemLen = 0;
			byte[] tmpOID = null;
			
			base.SetValue(Value);
			// Needs more than 3 bytes, tag 6 and a length no larger than the bytes after the
			// header; unlike a partial parse, any rejection here resets FCode to icNone.
			if (((Value==null ? 0 : Value.Length) > 3) && (Value[0] == 6) && (Value[1] <= Value.Length - 2))
			{
				ElemLen = Value[1];
				SBUtils.__Global.SetLength(ref tmpOID, ElemLen);
				SBUtils.__Global.SBMove(Value, 2, tmpOID, 0, ElemLen);
				
				// Only exact matches of the extracted body count; an unknown but valid OID still
				// yields icNone.
				if (SBUtils.__Global.CompareContent(tmpOID, __Global.SB_OID_EXT_HIC_CALLISSUER))
					FCode = TElInstructionCode.icCallIssuer;
				else if (SBUtils.__Global.CompareContent(tmpOID, __Global.SB_OID_EXT_HIC_REJECT))
					FCode = TElInstructionCode.icReject;
				else
					FCode = TElInstructionCode.icNone;
				
			}
			else
				FCode = TElInstructionCode.icNone;
			
			SBUtils.__Global.ReleaseArray(ref tmpOID);
		}
		
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			
			// icNone is still written, as the "none" OID, rather than omitted; every code that is
			// neither icNone nor icCallIssuer takes the final reject branch.
			if (FCode == TElInstructionCode.icNone)
			{
				// Tag 6, one length byte cast from the OID length, then the OID body.
				Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte(6), SBUtils.__Global.GetByteArrayFromByte((byte)__Global.SB_OID_EXT_HIC_NONE.Length()), (byte[])__Global.SB_OID_EXT_HIC_NONE);
			}
			else
				if (FCode == TElInstructionCode.icCallIssuer)
			{
				Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte(6), SBUtils.__Global.GetByteArrayFromByte((byte)__Global.SB_OID_EXT_HIC_CALLISSUER.Length()), (byte[])__Global.SB_OID_EXT_HIC_CALLISSUER);
			}
			else
			{
				Result = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte(6), SBUtils.__Global.GetByteArrayFromByte((byte)__Global.SB_OID_EXT_HIC_REJECT.Length()), (byte[])__Global.SB_OID_EXT_HIC_REJECT);
			}
			return Result;
		}
		
		public TElInstructionCode Code {
			get {
				
				return FCode;
			}
			set {
				
				FCode = value;
			}
		}
		
		public TElHoldInstructionCodeCRLExtension()
		{
			
		}
	}
}
