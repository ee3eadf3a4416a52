/*
 * Loads a signed certificate trust list and uses it to find CA certificates. LoadFromBuffer
 * verifies the signed message and finds the signer among its embedded certificates. It validates
 * that signer with the caller's validator, and only an accepted signer lets ProcessCTL parse the
 * content into TElCTLItem entries through ProcessCTLItem. TElCTLManagerEntry downloads
 * "authroot.stl" from its base URL on the first FindCACertificate call. It matches a certificate's
 * authority key identifier, or the MD5 of its encoded issuer, against the entries, and fetches
 * each matching entry's certificate by hash. Its shared-resource lock serializes these lookups and
 * downloads.
 */
using System;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBX509;
using SBCustomCertStorage;
using SBCertValidator;
using SBHashFunction;
using SBRDN;
using SBSharedResource;
using SBHTTPSClient;
using SBBaseClasses;
using SBMessages;


namespace SBCertValidator
{
	public class TElCTL : TSBDisposableBase 
	{
		protected internal byte[] FSerialNumber;
		protected internal DateTime FTimestamp;
		/// <summary>
		/// Algorithm taken from the list's algorithm identifier, or 0x7FFF when there is none;
		/// DownloadCert hashes downloaded certificates with it.
		/// </summary>
		protected internal int FHashAlgorithm;
		protected internal SBLists.ArrayList FItems;
		/// <summary>
		/// Starts from the global G_IgnoreExpiredMSCTLSigningCert and decides whether
		/// LoadFromBuffer accepts a signer reported cvInvalid with reason 8.
		/// </summary>
		protected internal bool FIgnoreExpiredSigningCert;
		
		
		/// <summary>
		/// Expects one outer SEQUENCE of exactly five fields: a SEQUENCE, an INTEGER serial, a
		/// UTCTime or GeneralizedTime, an algorithm SEQUENCE and the entry SEQUENCE. Any mismatch
		/// returns silently, and entries are appended to FItems without clearing it first.
		/// </summary>
		protected internal void ProcessCTL(byte[] Buffer, int StartIndex, int Len)
		{
			SBASN1Tree.TElASN1ConstrainedTag Tag, CTL, SubjectID;
			int i;
			Tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if ( Tag.LoadFromBuffer(Buffer, StartIndex, Len) && 
					( Tag.Count == 1 && Tag.GetField(0).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true) ) )
				{
					CTL = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
					if ( CTL.Count != 5 || !CTL.GetField(0).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true) || 
						!CTL.GetField(1).CheckType(SBASN1Tree.__Global.SB_ASN1_INTEGER, false) ||
						( !CTL.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_UTCTIME, false) && !CTL.GetField(2).CheckType(SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME, false) ) ||
						!CTL.GetField(3).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true) || 
						!CTL.GetField(4).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true ) )
						return;
                    
					
					SubjectID = (SBASN1Tree.TElASN1ConstrainedTag)CTL.GetField(0);
					// The first OID of the first field must equal SB_OID_ROOT_LIST_SIGNER;
					// otherwise no serial, time or item is stored.
					if ( SubjectID.Count < 1 || !SubjectID.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false) || 
						!SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)SubjectID.GetField(0)).Content, SBConstants.__Global.SB_OID_ROOT_LIST_SIGNER ) )
						return;
					// Cloned because the tag tree, and the content it holds, is freed in the
					// finally block.
					FSerialNumber = SBUtils.__Global.CloneArray(((SBASN1Tree.TElASN1SimpleTag)CTL.GetField(1)).Content);
					// The second argument selects GeneralizedTime parsing when the tag is
					// GeneralizedTime, and UTCTime parsing otherwise.
					FTimestamp = SBUtils.__Global.UTCTimeToDateTime(
						((SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag)CTL.GetField(2)).Content))), 
						( (SBASN1Tree.TElASN1CustomTag)CTL.GetField(2) ).TagId == SBASN1Tree.__Global.SB_ASN1_GENERALIZEDTIME
						);
					//parse alg idfr
					SubjectID = (SBASN1Tree.TElASN1ConstrainedTag)CTL.GetField(3);
					// An empty identifier, or one whose first field is not an OID, leaves the
					// 0x7FFF marker.
					if ( SubjectID.Count > 0 && SubjectID.GetField(0).CheckType( SBASN1Tree.__Global.SB_ASN1_OBJECT, false ) )
						FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID( ( (SBASN1Tree.TElASN1SimpleTag)SubjectID.GetField(0) ).Content );
					else
						FHashAlgorithm = 0x7FFF;
					//process items
					SubjectID = (SBASN1Tree.TElASN1ConstrainedTag)CTL.GetField(4);
					// Entries that are not SEQUENCEs are skipped, not treated as errors.
					for (i = 0; i <= SubjectID.Count - 1; i++)
					{
						if (SubjectID.GetField(i).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true))
							ProcessCTLItem((SBASN1Tree.TElASN1ConstrainedTag) (SubjectID.GetField(i)));
					}
				}
			}
			finally
			{
				// FreeAndNil takes an object by reference, so the typed variable goes through an
				// object and is cast back.
				object tagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref tagObj);
				Tag = (SBASN1Tree.TElASN1ConstrainedTag) tagObj;
			}
		}
				
		/// <summary>
		/// An entry must be an OCTET STRING hash followed by a SET of attributes. Each attribute is
		/// a two-field SEQUENCE of an OID and a SET, and a value is read only when that SET holds a
		/// single OCTET STRING.
		/// </summary>
		protected internal void ProcessCTLItem(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElCTLItem item;
			SBASN1Tree.TElASN1ConstrainedTag list, prop;
			int i;
			byte[] attrid, attrvalue=null;
			
			if ( Tag.Count == 2 && Tag.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false) && 
				Tag.GetField(1).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED|SBASN1Tree.__Global.SB_ASN1_SET), true) )
			{
				item = new TElCTLItem();
				try
				{
					item.FHash = SBUtils.__Global.CloneArray( ( ( SBASN1Tree.TElASN1SimpleTag )Tag.GetField(0) ).Content );
					list = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(1);
					for ( i = 0; i <= list.Count - 1; i++)
					{
						if (list.GetField(i).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SEQUENCE), true) && 
							( (SBASN1Tree.TElASN1ConstrainedTag)(list.GetField(i)) ).Count == 2)
						{
							prop = (SBASN1Tree.TElASN1ConstrainedTag)(list.GetField(i));
							if (prop.GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OBJECT, false) &&
								prop.GetField(1).CheckType((byte)(SBASN1Tree.__Global.SB_ASN1_CONSTRUCTED | SBASN1Tree.__Global.SB_ASN1_SET), true))
							{
								attrid = ((SBASN1Tree.TElASN1SimpleTag)prop.GetField(0)).Content;
								if ( ( (SBASN1Tree.TElASN1ConstrainedTag) (prop.GetField(1)) ).Count == 1 && ( (SBASN1Tree.TElASN1ConstrainedTag) (prop.GetField(1)) ).GetField(0).CheckType(SBASN1Tree.__Global.SB_ASN1_OCTETSTRING, false) )
									attrvalue = ( (SBASN1Tree.TElASN1SimpleTag) ( (SBASN1Tree.TElASN1ConstrainedTag) (prop.GetField(1)) ).GetField(0) ).Content;
								item.FProps.Add(attrid, attrvalue, 0);
							}
							
						}
					}
					item.ExtractKnownProps();
				} 
				catch ( Exception )
				{
					// Any exception while filling the item, including one from ExtractKnownProps,
					// frees it to null, so the check below does not add it.
					object itemObj = item;
					SBUtils.__Global.FreeAndNil(ref itemObj);
					item = (SBCertValidator.TElCTLItem) itemObj;
				}
				if ( item != null )
					FItems.Add(item);
			}
		}
		
		protected internal TElCTLItem GetItem(int Index)
		{
			TElCTLItem result = FItems[Index] as TElCTLItem;
			return result;
		}
		
		protected internal int GetCount()
		{
			int result = FItems.Count;
			return result;
		}

		public TElCTL() : base()
		{
			FSerialNumber = SBUtils.__Global.EmptyArray();
			FTimestamp = SBUtils.__Global.EmptyDateTime();
			FHashAlgorithm = 0x7FFF;
			FItems = new SBLists.ArrayList();
			FIgnoreExpiredSigningCert = SBCertValidator.__Global.G_IgnoreExpiredMSCTLSigningCert;
		}
		
		public override void Destroy()
		{
			ClearItems();
			object itemsObj = FItems;
			SBUtils.__Global.FreeAndNil(ref itemsObj);
			FItems = (SBLists.ArrayList) itemsObj;
			base.Destroy();
		}
		
		public void ClearItems()
		{
			FItems.Clear();
		}
		
		/// <summary>
		/// The buffer is sized to the full stream length and filled with a single Read call before
		/// the data is handed to LoadFromBuffer.
		/// </summary>
		public void LoadFromStream(System.IO.Stream Stream, TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, (int) (Stream.Length));
			Stream.Read(buf, 0, (buf != null) ? buf.Length : 0);
			LoadFromBuffer(buf, 0, (buf != null) ? buf.Length : 0, 
				Validator, PinnedTrusted);
		}
		
		/// <summary>
		/// When Validator is null, the signature is still verified but the content is never parsed,
		/// so the list stays empty. A signer whose validity is not accepted also leaves it empty,
		/// with no exception.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Count, TElX509CertificateValidator Validator, 
			TElMemoryCertStorage PinnedTrusted)
		{
			SBMessages.TElMessageVerifier verifier;
			byte[] outbuf = null;
			int res, ocount;
			int i, j;
			TElX509Certificate cert;
			TSBCertificateValidity validity;
			int reason;
			
			validity = TSBCertificateValidity.cvOk;
			reason = 0;
			
			verifier = new SBMessages.TElMessageVerifier((SBBaseClasses.Component)null);
			try
			{
				ocount = Count;
				// ocount carries the output buffer's capacity into Verify and the extracted
				// content length back out.
				SBUtils.__Global.SetLength( ref outbuf, ocount);
				verifier.VerificationOptions = (short)(verifier.VerificationOptions | 0x40);
				res = verifier.Verify(Buffer, StartIndex, Count, outbuf, 0, ref ocount);
				if (res != 0)
					throw new SBBaseClasses.ESecureBlackboxError(2101,
						"Failed to load CTL");
				if (Validator != null)
				{
					cert = null;
					// Takes the first signer whose ID matches an embedded certificate. Because &&
					// binds tighter than ||, the length check of more than 4 bytes applies only to
					// the subject-key-identifier branch: a 20-byte identifier can match, a 4-byte
					// one cannot.
					for (i = 0; i <= verifier.CertIDCount - 1; i++ ) 
					{
						for (j = 0; j <= verifier.Certificates.Count-1; j++ ) 
						{
							if ( ( verifier[i].IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && 
								SBRDN.__Global.CompareRDN(verifier[i].Issuer, verifier.Certificates[j].IssuerRDN) && 
								SBUtils.__Global.CompareContent(verifier[i].SerialNumber, verifier.Certificates[j].SerialNumber) ) || 
								( verifier[i].IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier && 
								SBUtils.__Global.CompareContent(verifier[i].SubjectKeyIdentifier, verifier.Certificates[j].Extensions.SubjectKeyIdentifier.KeyIdentifier) ) &&
								( (verifier[i].SubjectKeyIdentifier != null ? verifier[i].SubjectKeyIdentifier.Length : 0) > 4 ))
							{
								cert = verifier.Certificates[j];
								break;
							}
						}
						if (cert != null )
							break;
					}
					if (cert != null )
					{
						if (PinnedTrusted != null)
						{
							// Pinned certificates are trusted only for this one Validate call; the
							// finally block removes them even if validation throws.
							Validator.AddTrustedCertificates(PinnedTrusted);
						}
						try
						{
							// The chain is validated at the signing time taken from the message,
							// with the message's own certificates as extra candidates.
							Validator.Validate(cert, verifier.Certificates, 
								true, verifier.SigningTime, ref validity, ref reason);
						}
						finally
						{
							if (PinnedTrusted != null)
							{
								Validator.RemoveTrustedCertificates(PinnedTrusted);
							}
						}
						// Accepted when the result is cvOk, or when it is cvInvalid with reason 8
						// and IgnoreExpiredSigningCert is set.
						if ( validity == TSBCertificateValidity.cvOk || 
							( validity == TSBCertificateValidity.cvInvalid && this.FIgnoreExpiredSigningCert &&
							reason == 8 ) )
						{
							this.ProcessCTL(outbuf, 0, ocount);
						}
					}
					else
					{
						// No embedded certificate matched any signer ID, so the list is rejected.
						throw new SBBaseClasses.ESecureBlackboxError(2101,
							"Failed to load CTL");
					}
				}
			}
			finally
			{
				object verifierObj = verifier;
				SBUtils.__Global.FreeAndNil(ref verifierObj);
				verifier = (SBMessages.TElMessageVerifier) verifierObj; 
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElCTLItem this[int Index]
		{
			get
			{
				return this.GetItem(Index);
			}
		}

		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}

		public bool IgnoreExpiredSigningCert
		{
			get
			{
				return FIgnoreExpiredSigningCert;
			}
			set
			{
				FIgnoreExpiredSigningCert = value;
			}
		}
	}
	
	public class TElCTLManagerEntry : TSBDisposableBase
	{
		/// <summary>
		/// Base URL prefix; file names are appended directly, so it has to end with the path
		/// separator.
		/// </summary>
		protected string FCtlURL;
		protected TElCTL FCtl;
		protected TElCTLManager FOwner;
		protected TElSharedResource FLock;
		
		
		/// <summary>
		/// The previous list is freed and a new empty one is created before downloading. Exceptions
		/// are swallowed, so after a failed download FCtl is non-null but empty, and
		/// FindCACertificate does not try the download again.
		/// </summary>
		protected void DownloadCTL(TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			TElHTTPSClient client;
			int res;
			System.IO.MemoryStream stream;
			object freed;
			
			if (FCtl != null )
			{
				freed = FCtl;
				SBUtils.__Global.FreeAndNil(ref freed);
				FCtl = (TElCTL) freed;
			}
			FCtl = new TElCTL();
			try
			{
				client = new TElHTTPSClient();
				stream = new System.IO.MemoryStream();
				try
				{
					client.OutputStream = stream;
					res = client.Get(this.FCtlURL + "authroot.stl");
					// Only 2xx responses are parsed; any other status leaves the new list empty.
					if ( res >= 200 && res < 300 )
					{
						// Rewinds the response stream, which the client left positioned at its
						// end.
						client.OutputStream.Position = 0;
						FCtl.LoadFromStream(client.OutputStream, Validator, PinnedTrusted);
					}
				}
				finally
				{
					freed = client;
					SBUtils.__Global.FreeAndNil(ref freed);
					client = (SBHTTPSClient.TElHTTPSClient) freed; 
					freed = stream;
					SBUtils.__Global.FreeAndNil(ref freed);
					stream = (System.IO.MemoryStream) freed;
				}
			}
			catch ( Exception )
			{
			}
		}
		
		/// <summary>
		/// Returns at once if the item already has a certificate. The file name is the item hash as
		/// text followed by ".crt".
		/// </summary>
		protected void DownloadCert(TElCTLItem Item)
		{
			if (Item.FCert != null)
				return;
			TElHTTPSClient client;
			int res;
			System.IO.MemoryStream stream;
			TElX509Certificate cert;
			string path;
			object freed;
			
			path = SBUtils.__Global.BinaryToString(Item.Hash) + ".crt";
			try
			{
				client = new TElHTTPSClient();
				stream = new System.IO.MemoryStream();
				try
				{
					client.OutputStream = stream;
					res = client.Get(FCtlURL + path);
					if ( res >= 200 && res < 300 )
					{
						client.OutputStream.Position = 0;
						// Accepts only a response under 8192 bytes whose hash, under the list's
						// algorithm, equals the item hash; otherwise Item.FCert stays null.
						if (client.OutputStream.Length < 8192 && 
							SBUtils.__Global.CompareContent(SBHashFunction.TElHashFunction.Hash(FCtl.FHashAlgorithm, stream.ToArray(), 0, (int)stream.Length), Item.Hash))
						{
							cert = new TElX509Certificate((TSBComponentBase)null);
							try
							{
								cert.LoadFromStream(client.OutputStream, 0);
								Item.FCert = cert;
							} 
							catch ( Exception )
							{
								// A response that fails to parse as a certificate is freed and the
								// item stays without one.
								freed = cert;
								SBUtils.__Global.FreeAndNil(ref freed);
								cert = (TElX509Certificate) freed;
							}
						}
					}
				}
				finally
				{
					freed = client;
					SBUtils.__Global.FreeAndNil(ref freed);
					client = (SBHTTPSClient.TElHTTPSClient) freed; 
					freed = stream;
					SBUtils.__Global.FreeAndNil(ref freed);
					stream = (System.IO.MemoryStream) freed;
				}
			}
			catch ( Exception )
			{
			}
		}
		
		/// <summary>
		/// Event handler that reports every certificate it is given as cvOk.
		/// </summary>
		protected void HandleEmptyCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			Validity = TSBCertificateValidity.cvOk;
		}
		
		public TElCTLManagerEntry() : base()
		{
			FLock = new SBSharedResource.TElSharedResource();
			FCtl = null;
			FCtlURL = "";
		}
		
		public override void Destroy()
		{
			object freed = FCtl;
			SBUtils.__Global.FreeAndNil(ref freed);
			FCtl = (SBCertValidator.TElCTL) freed;
			freed = FLock;
			SBUtils.__Global.FreeAndNil(ref freed);
			FLock = (SBSharedResource.TElSharedResource) freed;
			base.Destroy();
		}
		
		/// <summary>
		/// Returns false in every case; callers read the matches appended to List, which can
		/// receive several certificates or none.
		/// </summary>
		public bool FindCACertificate(TElX509Certificate Cert, SBLists.ArrayList List, TElX509CertificateValidator Validator, TElMemoryCertStorage PinnedTrusted)
		{
			int i;
			byte[] sKIDHash, sMD5Hash, encodedIssuer;
			TElCTLItem item;
			
			// Holds the write lock across the lazy list download and the per-item certificate
			// downloads.
			FLock.WaitToWrite();
			try
			{
				if (FCtl == null)
				{
					DownloadCTL(Validator, PinnedTrusted);
				}
				// The key identifier is compared only when it is non-empty, so a certificate
				// without one is matched by the issuer MD5 alone.
				sKIDHash = SBUtils.__Global.CloneArray( Cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier );
				encodedIssuer = Cert.EncodedIssuer;
				sMD5Hash = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, encodedIssuer, 0, ( encodedIssuer != null ? encodedIssuer.Length : 0 ) );
				for ( i = 0; i <= FCtl.Count - 1; i++ )
				{
					if ( ( ( (sKIDHash != null ? sKIDHash.Length : 0) > 0 ) && SBUtils.__Global.CompareContent( ( FCtl[i].KeyID ), sKIDHash ) ) ||
						SBUtils.__Global.CompareContent( ( FCtl[i].SubjectMD5Hash ), sMD5Hash ) )
					{
						item = FCtl[i];
						if (item.Cert == null)
							DownloadCert(item);
                        if (item.Cert != null)
							List.Add(item.Cert);
					}
				}
			}
			finally
			{
				// The lock is released even if a download or comparison throws.
				FLock.Done();
			}

			return false;
		}
		
		public string CtlURL
		{
			get
			{
				return FCtlURL;
			}
			set
			{
				FCtlURL = value;
			}
		}
		
		public TElCTLManager Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
	}
}
