/*
 * Models a CRL extension whose payload is a list of general names kept in FIssuer. SetValue parses
 * a DER buffer into that list, and GetValue serializes the list back through an ASN.1 tag. The
 * constructor creates the list, Clear empties it and Destroy frees it. The OID is fixed, so SetOID
 * discards whatever it is given.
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
	public class TElCertificateIssuerCRLExtension : TElCustomExtension
	{
		/// <summary>
		/// Created in the constructor and freed in Destroy; the Issuer property returns this same
		/// object, so callers edit the names in place.
		/// </summary>
		private TElGeneralNames FIssuer;
		
		//- TElCustomExtension abstraction -//
		
		protected internal override void Clear()
		{
			FIssuer.Clear();
		}
		
		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])__Global.SB_OID_EXT_CERTIFICATEISSUER;
			return result;
		}
		
		/// <summary>
		/// Empty on purpose: GetOID always returns the fixed OID, so a value assigned here is
		/// dropped.
		/// </summary>
		protected internal override void SetOID(byte[] Value)
		{
			
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			// base.SetValue runs before parsing, so it receives the buffer even when the parse
			// below rejects it.
			base.SetValue(Value);
			TElASN1ConstrainedTag ctag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// The list is loaded only when the buffer parses and its first element is
				// constructed; otherwise FIssuer keeps its earlier names and no error is raised.
				if ((ctag.LoadFromBuffer(Value)) && (ctag.Count >= 1) && ctag.GetField(0).IsConstrained)
					FIssuer.LoadFromTag((TElASN1ConstrainedTag)ctag.GetField(0), false);
			}
			finally
			{
				object o = ctag;
				SBUtils.__Global.FreeAndNil(ref o);
				ctag = (TElASN1ConstrainedTag)o;
			}
		}
		
		protected internal override byte[] GetValue()
		{
			byte[] Result = null;
			TElASN1ConstrainedTag ctag = TElASN1ConstrainedTag.CreateInstance(); 
			
			try
			{				
				FIssuer.SaveToTag(ctag);
				// Pos acts as an in/out size: the first save into the empty buffer reports the
				// needed length, the buffer is sized to it, the second save fills it, and the last
				// SetLength trims to what was written.
				int Pos = 0;
				SBUtils.__Global.SetLength(ref Result, 0);
				ctag.SaveToBuffer(ref Result, ref Pos);
				SBUtils.__Global.SetLength(ref Result, Pos);
				ctag.SaveToBuffer(ref Result, ref Pos);
				SBUtils.__Global.SetLength(ref Result, Pos);
			}
			finally
			{
				object o = ctag;
				SBUtils.__Global.FreeAndNil(ref o);
				ctag = (TElASN1ConstrainedTag)o;
			}
			return Result;

		}
		
		public TElCertificateIssuerCRLExtension()
		{
			FIssuer = new SBX509Ext.TElGeneralNames();
		}
		
		override public void Destroy()
		{
			object o = FIssuer;
			SBUtils.__Global.FreeAndNil(ref o);
			FIssuer = (TElGeneralNames)o;
			base.Destroy();
		}
		
		public TElGeneralNames Issuer {
			get {
				
				return FIssuer;
			}
		}
	}
}
