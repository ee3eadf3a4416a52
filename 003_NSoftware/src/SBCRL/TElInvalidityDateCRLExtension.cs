/*
 * Holds the invalidity date of a revoked entry as one DateTime. SetValue reads a tag-24 element
 * and parses its text as GeneralizedTime, retrying as UTCTime if that throws and the handler
 * allows it. GetValue always writes GeneralizedTime. The extension OID is fixed, so SetOID ignores
 * its input.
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
	public class TElInvalidityDateCRLExtension : TElCustomExtension
	{
		private DateTime FDate = new DateTime();
		
		//- TElCustomExtension abstraction -//
		
		protected internal override void Clear()
		{
			// Clear sets OLE date 0, while a rejected buffer in SetValue sets DateTime.MinValue,
			// so the two "empty" states differ.
			FDate = SBUtils.__Global.DateTimeFromOADate(0);
		}
		
		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])__Global.SB_OID_EXT_INVALIDITYDATE;
			return result;
		}
		
		protected internal override void SetOID(byte[] Value)
		{
			
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			int ElemLen = 0;
			byte[] Temp = null;
			string s = null;
			
			base.SetValue(Value);
			// Requires more than 3 bytes, tag 24 and a short-form length that fits in the buffer.
			if (((Value==null ? 0 : Value.Length) > 3) && (Value[0] == 24) && (Value[1] <= Value.Length - 2))
			{
				ElemLen = Value[1];
				SBUtils.__Global.SetLength(ref Temp, ElemLen);
				SBUtils.__Global.SBMove(Value, 2, Temp, 0, ElemLen);
				try
				{
					s = SBUtils.__Global.StringOfBytes(Temp);
					FDate = SBUtils.__Global.GeneralizedTimeToDateTime(s);
				}
				catch (Exception E)
				{
					// When the handler returns true the exception propagates; otherwise the same
					// bytes are parsed as UTCTime, whose own failure is not caught.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					FDate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(Temp), false);
				}
				SBUtils.__Global.ReleaseArray(ref Temp);
				SBUtils.__Global.ReleaseString(ref s);
			}
			else
				FDate = DateTime.MinValue;
		}

		protected internal override byte[] GetValue()
		{
			string s = SBUtils.__Global.DateTimeToGeneralizedTime(FDate);
			// Encodes as GeneralizedTime even when the value was loaded through the UTCTime
			// fallback.
			byte[] Result = SBASN1.__Global.WriteStringPrimitive(24, s);

			return Result;
		}
		
		public DateTime InvalidityDate {
			get {
				
				return FDate;
			}
			set {
				
				FDate = value;
			}
		}
		
		public TElInvalidityDateCRLExtension()
		{
			
		}
	}
}
