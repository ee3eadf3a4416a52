/*
 * Represents a CRL that keeps only its raw encoding and reparses it on every certificate lookup
 * instead of holding a list of entries. InternalLoadCRL checks the outer three-element sequence,
 * passes the TBS part to ParseCertList with the certificate being looked for, records the TBS
 * position, requires the outer algorithm to equal FSignatureAlgorithm, and stores the signature.
 * Only a fully successful load copies Source into FCRLBinary. GetCertItem reruns that load against
 * FCRLBinary for one certificate, and IsPresent wraps GetCertItem. AddItemToList refuses every
 * item, so no entries are stored.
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
using SBBaseClasses;

namespace SBCRL
{
	[SBTypes.PopulateAsyncMethods(false)]
	public class TElRawCRL : TElAbstractCRL
	{
		
		// X509CRL ::= SEQUENCE{
		//      toBeSigned TBSCertList, -- serves as a placeholder for decoded tag rather than being an independent structure
		//      algorithmIdentifier AlgorithmIdentifier,
		//      signature BITSTRING
		// }
		//
		// TBSCertList ::= SEQUENCE {
		//      version Version OPTIONAL (default v1 = 0),
		//      signature AlgorithmIdentifier,
		//      issuer Name,
		//      thisUpdate Time,
		//      nextUpdate Time OPTIONAL (= NULL),
		//      revokedCertificates SEQUENCE [RevokedItem]* OPTIONAL (= NULL),
		//      crlExtensions [0] Extensions OPTIONAL(= NULL)
		// }
		//
		// RevokedItem ::= SEQUENCE {
		//      serialNumber INTEGER,
		//      revocationDate Time,
		//      crlEntryExtensions @see RFC2459
		// }
		// 
		// Time ::= CHOICE {
		//	utcTime		UTCTime,
		//	generalTime	GeneralizedTime
		// }

		protected internal override bool AddItemToList(TElRevocationItem Item)
		{
			// Returns false for every item without storing it.
			bool Result = false;			
			return Result;
		}

		protected internal int InternalLoadCRL(byte[] Source, bool LoadAllCerts, TElX509Certificate Cert, ref TElRevocationItem Item)
		{
			TElRawCRL t = this;
			Item = null;
			// 0x2201 is returned for structural failures of the outer sequence or signature,
			// 0x2204 for the algorithm element.
			int Result = 0x2201;
			TElASN1ConstrainedTag tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
			// trying to load outer sequence
					int res = tag.LoadFromBufferSingle(Source);
					if (res == -1)
						return Result;
					if (tag.Count != 1)
						return Result;
					
					TElASN1ConstrainedTag outerSequence = (TElASN1ConstrainedTag)tag.GetField(0);
					// Must be one constructed SEQUENCE of exactly three elements: TBS, algorithm
					// and signature.
					if (!outerSequence.IsConstrained || (outerSequence.TagId != SBASN1Tree.__Global.SB_ASN1_SEQUENCE) || (outerSequence.Count != 3))
						return Result;
	
					// trying to load tbsCertificate
					if (!outerSequence.GetField(0).IsConstrained)
						return Result;

					// Any nonzero result from ParseCertList is returned unchanged, before the TBS
					// offsets are recorded.
					Result = t.ParseCertList((TElASN1ConstrainedTag)outerSequence.GetField(0), LoadAllCerts, Cert, ref Item);
					
					if (Result != 0)
						return Result;				

					// Position and size of the TBS part within Source, kept only after it parsed.
					FTBSOffset = (int)outerSequence.GetField(0).TagOffset;
					FTBSLen = (int)outerSequence.GetField(0).TagSize;					

					// trying to load algorithm indentifier
					Result = 0x2204;
					if (!outerSequence.GetField(1).IsConstrained)
						return Result;
					
					TElAlgorithmIdentifier sa = null;
					try
					{
						sa = TElAlgorithmIdentifier.CreateFromTag((TElASN1ConstrainedTag)outerSequence.GetField(1));
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, t.InternalObjectID))
							throw;
						return Result;
					}
					object o = sa;
					// A mismatch with FSignatureAlgorithm returns 0x2204; sa is freed on both
					// branches.
					if (!sa.Equals(FSignatureAlgorithm))
					{
						SBUtils.__Global.FreeAndNil(ref o);
						sa = (TElAlgorithmIdentifier)o;
						return Result;
					}
					else
					{
						SBUtils.__Global.FreeAndNil(ref o);
						sa = (TElAlgorithmIdentifier)o;
					}
					
					// load signature
					if (outerSequence.GetField(2).IsConstrained || (outerSequence.GetField(2).TagId != SBASN1Tree.__Global.SB_ASN1_BIT_STRING))
					{
						Result = 0x2201;
						return Result;
					}
	
					FSignature = ((TElASN1SimpleTag)outerSequence.GetField(2)).Content;

					// removing the sign specification
					if (((FSignature==null ? 0 : FSignature.Length) > 0) && (FSignature[0] == 0))
					{
						TElRawCRL _t = this;
						_t.FSignature = SBUtils.__Global.CloneArray(FSignature, 1, (FSignature==null ? 0 : FSignature.Length) - 1);
					}
					
					Result = 0;
			}
			finally
			{
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o);
				tag = (TElASN1ConstrainedTag)o;
			}
			// Every failure returns from inside try, so only a load that reached Result 0 gets
			// here; the reference check skips the copy when GetCertItem passed FCRLBinary itself.
			if (Source != FCRLBinary)
			{
				SBUtils.__Global.ReleaseArray(ref FCRLBinary);
				FCRLBinary = SBUtils.__Global.CloneArray(Source);
			}
			return Result;

		}

		public TElRawCRL(SBBaseClasses.Component Owner)
		{
			// Owner is not used; delayed loading is off and legacy load mode on.
			FUseDelayedLoad = false;
			FUseLegacyLoadMode = true;
		}
		
		public TElRawCRL() : this(null)
		{

		}
		
		override public void Destroy()
		{
			base.Destroy();
		}
		
		override public void Assign(TElAbstractCRL Source)
		{
			base.Assign(Source);
		}
		
		override public TElAbstractCRL Clone()
		{
			// If Assign throws, the half-built clone is freed before the exception is rethrown.
			TElAbstractCRL Result = new TElRawCRL(null);
			try
			{
				Result.Assign(this);
			}
			catch (Exception)
			{
				object o = Result;
				SBUtils.__Global.FreeAndNil(ref o);
				Result = (TElAbstractCRL)o;
				throw;
			}
			return Result;
		}
		
		public override bool IsPresent(TElX509Certificate Certificate)
		{
			// The item is freed right away, so only presence is reported.
			TElRevocationItem it = GetCertItem(Certificate);
			bool Result = ((object)it != null);
			object o = it;
			SBUtils.__Global.FreeAndNil(ref o);
			it = (TElRevocationItem)o;
			return Result;
		}

		public override TElRevocationItem GetCertItem(TElX509Certificate Certificate)
		{
			TElRevocationItem item = null;
			// Each call reparses the whole stored binary; any nonzero load result yields null even
			// if an item had been set.
			if (InternalLoadCRL(FCRLBinary, false, Certificate, ref item) != 0)
				item = null;
			return item;
		}
	}
}
