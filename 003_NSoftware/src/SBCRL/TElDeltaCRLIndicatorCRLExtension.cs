/*
 * Holds a single number for the delta CRL indicator extension as big-endian bytes without a DER
 * header. SetValue strips an INTEGER tag and short length into FBinaryNumber, and GetValue adds
 * them back. The Number property converts between those bytes and an int; BinaryNumber exposes the
 * bytes directly. An empty array stands for zero in every path.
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
using SBProviders;
using SBProvidersImpl;

namespace SBCRL
{
	public class TElDeltaCRLIndicatorCRLExtension : TElCustomExtension
	{
		/// <summary>
		/// Magnitude bytes only, no tag or length; empty means zero.
		/// </summary>
		private byte[] FBinaryNumber = null;
		
		//- TElCustomExtension abstraction -//
		
		protected internal override void Clear()
		{
			FBinaryNumber = SBUtils.__Global.EmptyArray();
		}
		
		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])__Global.SB_OID_EXT_DELTACRLINDICATOR;
			return result;
		}
		
		protected internal override void SetOID(byte[] Value)
		{
			
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			int ElemLen = 0;
			byte[] Temp = null;
			
			base.SetValue(Value);
			// Needs a tag and length byte, tag 2 (INTEGER), and a length that fits the rest; on
			// any failure FBinaryNumber keeps its old value. Example: 02 02 01 00 gives ElemLen 2
			// and FBinaryNumber {01, 00}.
			if ((Value==null ? 0 : Value.Length) < 2) return;
			if (Value[0] != 2) return;
			ElemLen = Value[1];
			if (ElemLen > Value.Length - 2) return;
			SBUtils.__Global.SetLength(ref Temp, ElemLen);
			SBUtils.__Global.SBMove(Value, 2, Temp, 0, ElemLen);
			FBinaryNumber = Temp;
		}
		
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			
			if ((FBinaryNumber==null ? 0 : FBinaryNumber.Length) == 0)
			{
				// A zero number encodes as INTEGER 02 01 00 instead of an empty body.
				SBUtils.__Global.SetLength(ref Result, 3);
				Result[0] = 2;
				Result[1] = 1;
				Result[2] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, 2 + (FBinaryNumber==null ? 0 : FBinaryNumber.Length));
				Result[0] = 2;
				// The length is written as one short-form byte taken from the array length.
				Result[1] = (byte)(FBinaryNumber==null ? 0 : FBinaryNumber.Length);
				SBUtils.__Global.SBMove(FBinaryNumber, 0, Result, 2, FBinaryNumber==null ? 0 : FBinaryNumber.Length);
			}
			return Result;
		}
		
		protected internal int GetNumber()
		{
			int i = 0;
			int ii = 0;
			int Result = 0;
			
			if ((FBinaryNumber==null ? 0 : FBinaryNumber.Length) == 0)
				Result = 0;
			else
			{
				// Anything over 4 bytes throws EElCRLError rather than truncating.
				if ((FBinaryNumber==null ? 0 : FBinaryNumber.Length) > 4)
					throw new EElCRLError("Number is too long to fit into 32 bit integer");
				Result = 0;
				ii = 0;
				// Walks from the last byte upward, shifting each 8 bits further. Example: {01, 00}
				// gives 00 | (01 << 8) = 256.
				for(i = ((FBinaryNumber==null ? 0 : FBinaryNumber.Length) - 1) + 1 - 1; i >= 0; i--)
				{
					Result = (int)(Result|(int)(FBinaryNumber[i-0] << ii));
					ii += 8;
				}
			}
			return Result;
		}
		
		protected internal void SetNumber(int Value)
		{
			int i = 0;
			
			byte[] LArr = null;
			if (Value == 0)
				SBUtils.__Global.SetLength(ref FBinaryNumber, 0);
			else
			{
				LArr = SBUtils.__Global.GetBytes32((uint)Value);
				i = 0;
				// Value is nonzero here, so LArr has a nonzero byte and the scan stops before
				// index 4; the skipped leading zeros are left out of FBinaryNumber.
				while ((LArr[i]==0) && (i < 4))
					i++;
				SBUtils.__Global.SetLength(ref FBinaryNumber, 4 - i);
				SBUtils.__Global.SBMove(LArr, i, FBinaryNumber, 0, FBinaryNumber==null ? 0 : FBinaryNumber.Length);
				SBUtils.__Global.ReleaseArray(ref LArr);
			}
		}
		
		protected internal void SetBinaryNumber(byte[] Value)
		{
			FBinaryNumber = SBUtils.__Global.CloneArray(Value);
		}
		
		public int Number {
			get {
				
				return GetNumber();
			}
			set {
				
				SetNumber(value);
			}
		}
		
		public byte[] BinaryNumber {
			get {
				
				// Returns the stored array itself, so a caller changing its bytes changes what
				// GetValue encodes.
				return FBinaryNumber;
			}
			set {
				
				SetBinaryNumber(value);
			}
		}
		
		public TElDeltaCRLIndicatorCRLExtension()
		{
			
		}
	}
}
