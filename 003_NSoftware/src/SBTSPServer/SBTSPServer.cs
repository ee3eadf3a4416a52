/*
 * Implements the responder side of a time-stamp service, where a request is parsed into shared
 * fields and a signed reply is then built from them. ProcessRequest accepts raw DER or base64 text
 * and recognises either an RFC 3161 request or one marked with the Authenticode timestamp OID. It
 * stores the message imprint, policy, nonce, certificate flag, hash algorithm or Authenticode
 * payload in fields of the server and its TSPInfo. CreateReply must follow a successful
 * ProcessRequest. It signs with the first certificate that has a private key, covering either the
 * payload or a TSTInfo from CreateTSTInfo, and returns base64 CMS, a bare token or a
 * status-plus-token response.
 */
using System;

using System.IO;

using SBTSPCommon;

using SBLists;

using SBASN1Tree;

using SBBaseClasses;

using SBX509Ext;

using SBCustomCertStorage;

using SBCMS;

using static SBUtils.__Global;

using static SBASN1.__Global;
using static SBASN1Tree.__Global;

using static SBStreams.__Global;

using static SBConstants.__Global;

using static SBTSPCommon.__Global;

namespace SBTSPServer
{
	public class TElCustomTSPServer : TElTSPClass
	{
		/// <summary>
		/// Bit flag ORed into SigningOptions to embed certificates, and masked out of the TST
		/// options when the request did not ask for them.
		/// </summary>
		private const int SignOptIncludeCertificate = 16;
		/// <summary>
		/// Bit flag added by CreateReply only when the signing time falls outside the UTCTime
		/// range.
		/// </summary>
		private const int SignOptUseGeneralizedTime = 8;
		/// <summary>
		/// Base option set assigned whole to TST signatures before the two flags above are added or
		/// cleared.
		/// </summary>
		private const int SignOptTspDefaults = 66743;

		/// <summary>
		/// Signed CMS message that CreateReply fills and saves; created in the constructor and
		/// freed in Destroy.
		/// </summary>
		protected TElSignedCMSMessage FSigner;
		protected bool FCertReq;
		/// <summary>
		/// Complete DER encoding of the request's MessageImprint sequence, inserted unchanged into
		/// TSTInfo.
		/// </summary>
		protected byte[] FMessageImprint;
		/// <summary>
		/// Holds a full encoded OID (tag, length and content) taken from the request, or is empty
		/// when the request named no policy.
		/// </summary>
		protected byte[] FReqPolicy;
		/// <summary>
		/// Raw OID content without tag or length; CreateTSTInfo wraps it as an OID only when
		/// FReqPolicy is empty.
		/// </summary>
		protected byte[] FDefaultPolicy;
		protected bool FIncludeNonce;
		protected int FPKIFailureInfo;
		protected TElServerTSPInfo FTSPInfo;
		/// <summary>
		/// Only a reference: the storage stays owned by whoever assigned it, and Destroy just drops
		/// it.
		/// </summary>
		protected TElCustomCertStorage FCertificates;
		protected bool FIsAuthenticode;
		protected byte[] FAuthenticodeBinary;
		protected bool FProduceTspTokenOnly;

		protected TSBTSPServerBeforeSignEvent FOnBeforeSign;

		protected TSBTSPServerAfterSignEvent FOnAfterSign;

		/// <summary>
		/// Raised after the signature is configured but before Sign, so handlers can still adjust
		/// the message or signature settings.
		/// </summary>
		protected void DoBeforeSign(TElSignedCMSMessage CMS)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(this, CMS);
		}

		/// <summary>
		/// Raised after Sign and before the message is saved into the reply stream.
		/// </summary>
		protected void DoAfterSign(TElSignedCMSMessage CMS)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(this, CMS);
		}

		/// <summary>
		/// Builds the TSTInfo sequence in this order: version, policy, imprint, serial number,
		/// time, then the optional accuracy, nonce and TSA name, each written only when its flag is
		/// set. It reads the values ProcessRequest stored plus the caller-set TSPInfo fields.
		/// </summary>
		protected byte[] CreateTSTInfo()
		{
			byte[] b;
			byte[] temps;
			int sn;
			byte[] accut = null;
			TElByteArrayList tsl;
			TElASN1SimpleTag tag;
			object obj;

			// All three accuracy parts are written even when zero. For example, Sec=1, Milli=500
			// and Micro=0 give INTEGER 1, [0] 500 and [1] 0, with the last two as implicit context
			// tags 0x80 and 0x81.
			if (FTSPInfo.AccuracySet)
			{
				tsl = new TElByteArrayList();
				try
				{
					tsl.Add(WriteInteger(FTSPInfo.AccuracySec, SB_ASN1_INTEGER));
					tsl.Add(WriteInteger(FTSPInfo.AccuracyMilli, 0x80));
					tsl.Add(WriteInteger(FTSPInfo.AccuracyMicro, 0x81));
					accut = WriteListSequence(tsl);
				}
				finally
				{
					obj = tsl;
					FreeAndNil(ref obj);
					tsl = null;
				}
			}

			tsl = new TElByteArrayList();
			try
			{
				tsl.Add(WriteInteger(1, SB_ASN1_INTEGER));

				// A policy from the request is already a full OID encoding and is added as is;
				// otherwise the default content bytes get their OID tag here.
				if (FReqPolicy != null && FReqPolicy.Length > 0)
				{
					tsl.Add(FReqPolicy);
				}
				else
				{
					tsl.Add(WritePrimitive(SB_ASN1_OBJECT_ID, FDefaultPolicy));
				}
				// FMessageImprint is empty unless ProcessRequest parsed an RFC 3161 request.
				tsl.Add(FMessageImprint);

				temps = FTSPInfo.SerialNumber;

				tsl.Add(WriteInteger(temps, SB_ASN1_INTEGER));
				tsl.Add(WriteGeneralizedTime(FTSPInfo.Time));

				if (FTSPInfo.AccuracySet)
				{
					tsl.Add(accut);
				}

				// The nonce content bytes from the request are rewrapped as an INTEGER unchanged,
				// so the reply echoes the exact value sent.
				if (FIncludeNonce)
				{
					tsl.Add(WritePrimitive(SB_ASN1_INTEGER, FTSPInfo.Nonce));
				}

				// accut is reused here as scratch because the accuracy bytes were already added to
				// the list.
				if (FTSPInfo.TSAName != null && FTSPInfo.TSANameSet)
				{
					tag = TElASN1SimpleTag.CreateInstance();
					try
					{
						FTSPInfo.TSAName.SaveToTag(tag);
						sn = 0;
						// The first SaveToBuffer call with a zero-length buffer only reports the
						// needed size in sn; the second call writes into a buffer of that size.
						SetLength(ref accut, sn);
						tag.SaveToBuffer(ref accut, ref sn);
						ReleaseArray(ref accut);
						SetLength(ref accut, sn);
						tag.SaveToBuffer(ref accut, ref sn);
						SetLength(ref accut, sn);
						b = accut;
						// 0xA0 wraps the encoded name as the constructed context tag [0] required
						// for the TSA field.
						accut = WritePrimitive(0xA0, accut);
						ReleaseArray(ref b);
						tsl.Add(accut);
						ReleaseArray(ref accut);
					}
					finally
					{
						obj = tag;
						FreeAndNil(ref obj);
						tag = null;
					}
				}

				b = WriteListSequence(tsl);
			}
			finally
			{
				obj = tsl;
				FreeAndNil(ref obj);
				tsl = null;
			}
			return b;
		}

		/// <summary>
		/// Returns 0 when the request was accepted and -1 for any undecodable or malformed input,
		/// unless the default exception handler chooses to rethrow.
		/// </summary>
		protected int ProcessRequest(byte[] Request)
		{
			TElASN1ConstrainedTag Root, MsgImprint, MessageImprint, tag;
			TElASN1SimpleTag simple;
			int offset;
			int i;
			int result;
			object obj;
			
			byte[] data = null;

			CheckLicenseKey();

			if (SwSLicenseKeySet() && !SwSPackageIncluded(1))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			
			SBRandom.__Global.SBRndSeed(EmptyArray());

			try
			{
				// Trying to unpack the request
				if (SBPEM.__Global.IsBase64UnicodeSequence(Request, 0, (Request != null) ? Request.Length : 0))
				{
					// Decoded output is never longer than its base64 input, so the input length is
					// the buffer capacity. offset goes in as that capacity and comes back as the
					// decoded length, and the buffer is then trimmed to it.
					SetLength(ref data, (Request != null) ? Request.Length : 0);
					offset = (Request != null) ? Request.Length : 0;
					SBEncoding.__Global.Base64UnicodeDecode(Request, ref data, ref offset);
					SetLength(ref data, offset);
				}
				else
				if (SBPEM.__Global.IsBase64Sequence(Request, 0, (Request != null) ? Request.Length : 0))
				{
					SetLength(ref data, (Request != null) ? Request.Length : 0);
					offset = (Request != null) ? Request.Length : 0;
					SBEncoding.__Global.Base64Decode(Request, ref data, ref offset);
					SetLength(ref data, offset);
				}
				else
					data = CloneArray(Request);

				// parsing the asn.1 structure
				result = -1;
				// Cleared for every request so that a certificate request or nonce from an earlier
				// call cannot leak into this reply.
				FCertReq = false;
				FIncludeNonce = false;
				try
				{
					Root = TElASN1ConstrainedTag.CreateInstance();
					try
					{
						try
						{
							// -1 means the buffer did not hold a single complete ASN.1 element.
							i = Root.LoadFromBufferSingle(data);
							if (i == -1)
								return result;
						}
						catch (Exception E)
						{
							// The handler decides whether the exception propagates; if it does
							// not, the request just counts as malformed.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								throw;
							else
								return result;
						}

						// first level
						if (Root.Count == 0)
							return result;
						tag = Root.GetField(0) as TElASN1ConstrainedTag;
						if (tag == null || !tag.IsConstrained)
							return result;
						// second level
						// command, parameters
						if (tag.Count < 2) return result;
						FIsAuthenticode = false;
						simple = tag.GetField(0) as TElASN1SimpleTag;
						// A first field holding the Authenticode timestamp OID selects that
						// format; otherwise the first field must be the RFC 3161 version.
						if (simple != null && !simple.IsConstrained && (simple.TagId == SB_ASN1_OBJECT_ID) 
							&& CompareContent(simple.Content, SB_TSP_OID_AUTHENTICODE_TIMESTAMP))
							FIsAuthenticode = true;

						if (FIsAuthenticode)
						{
							// expecting [0] {pkcs7-data , ...} here
							// verify the http://msdn2.microsoft.com/en-us/library/ms537361.aspx
							MsgImprint = tag.GetField(1) as TElASN1ConstrainedTag;
							if (MsgImprint == null || !MsgImprint.IsConstrained)
								return result;
							simple = MsgImprint.GetField(0) as TElASN1SimpleTag;
							if (simple == null || simple.IsConstrained || simple.TagId != SB_ASN1_OBJECT_ID)
								return result;
							if (CompareContent(simple.Content, SBTSPCommon.__Global.SB_TSP_OID_PKCS7_DATA))
							{
								// The second child of the content info is expected to be a
								// container whose first element is an OCTET STRING.
								MsgImprint = MsgImprint.GetField(1) as TElASN1ConstrainedTag;
								if (MsgImprint == null)
									return result;
								simple = MsgImprint.GetField(0) as TElASN1SimpleTag;
								if (simple == null || simple.IsConstrained || simple.TagId != SB_ASN1_OCTETSTRING)
									return result;

								// The payload to sign is stored and 0 is returned at once, so
								// imprint, hash algorithm, policy and nonce are not read on this
								// path.
								FAuthenticodeBinary = simple.Content;
								return 0;
							}
							else
								return result;
						}
						else
						{
							// RFC 3161 :
							// check if version (1) is present
							if ((simple == null) || simple.IsConstrained || (simple.TagId != SB_ASN1_INTEGER) 
								|| SBASN1Tree.__Global.ASN1ReadInteger(simple) != 1)
								return result;


							// At this point the version check has passed, so field 1 must be the
							// MessageImprint sequence.
							MsgImprint = tag.GetField(1) as TElASN1ConstrainedTag;
							if (MsgImprint == null || !MsgImprint.IsConstrained)
								return result;

							// get the message inprint
							offset = 0;
							// Same two-pass encoding as in CreateTSTInfo: first measure, then
							// write the complete sequence.
							SetLength(ref FMessageImprint, offset);
							MsgImprint.SaveToBuffer(ref FMessageImprint, ref offset);
							SetLength(ref FMessageImprint, offset);
							MsgImprint.SaveToBuffer(ref FMessageImprint, ref offset);
							SetLength(ref FMessageImprint, offset);

							// get the hash algorithm
							MessageImprint = MsgImprint.GetField(0) as TElASN1ConstrainedTag;
							if (MessageImprint == null || !MessageImprint.IsConstrained)
								return result;
							simple = MessageImprint.GetField(0) as TElASN1SimpleTag;
							if (simple == null || simple.IsConstrained || simple.TagId != SB_ASN1_OBJECT_ID)
								return result;

							FTSPInfo.FHashAlgorithm = GetHashAlgorithmByOID(simple.Content);
							// 0xFFFF marks a hash OID that GetHashAlgorithmByOID does not
							// recognise, and the request is rejected.
							if (FTSPInfo.FHashAlgorithm == 0xFFFF)
								return result;

							// get the policy
							i = 2;
							// Optional fields are matched in fixed order: policy OID, then nonce
							// INTEGER, then certReq BOOLEAN. i advances only past a field that
							// matched, so absent ones are skipped.
							SetLength(ref FReqPolicy, 0);
							simple = tag.GetField(i) as TElASN1SimpleTag;
							if (simple != null && !simple.IsConstrained && (simple.TagId == SB_ASN1_OBJECT_ID))
							{
								offset = 0;
								FReqPolicy = WritePrimitive(SB_ASN1_OBJECT_ID, simple.Content);
								i++;
								simple = tag.GetField(i) as TElASN1SimpleTag;
							}

							// get the nonce
							if (simple != null && !simple.IsConstrained && (simple.TagId == SB_ASN1_INTEGER))
							{
								FTSPInfo.SetNonce(simple.Content);
								FIncludeNonce = true;
								i++;
								simple = tag.GetField(i) as TElASN1SimpleTag;
							}

							// see if we need to include the certificate
							FCertReq = false;
							if (simple != null && !simple.IsConstrained && (simple.TagId == SB_ASN1_BOOLEAN))
							{
								// Any non-zero BOOLEAN content counts as true.
								FCertReq = (SBASN1Tree.__Global.ASN1ReadInteger(simple) > 0);
							}
						}
					}
					finally
					{
						obj = Root;
						FreeAndNil(ref obj);
						Root = null;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					else
						return result;
				}
				return 0;
			}
			finally
			{
				ReleaseArray(ref data);
			}
		}

		/// <summary>
		/// Returns false when no certificate with a private key is available, and true after Reply
		/// is filled. ServerResult and FailureInfo only reach the status-plus-token form.
		/// </summary>
		protected bool CreateReply(int ServerResult, int FailureInfo, ref byte[] Reply)
		{
			byte[] TSTInfo = null, MessageImprint = null, Accuracy = null;
			TElByteArrayList TSAList = null;
			int idx, i;
			TElCMSSignature SD;
			MemoryStream MSS;
			TElCustomCertStorage CS;
			object obj;

			try
			{
				// specify the signing certificate
				idx = -1;
				// The first certificate whose private key exists becomes the signer; the rest of
				// the storage is only used as the chain to embed.
				if (Certificates != null)
				{
					for (i = 0; i <= Certificates.Count - 1; i++)
					{
						if (Certificates[i].PrivateKeyExists)
						{
							idx = i;
							break;
						}
					}
				}
				if (idx == -1)
				{
					// not found any cert with private key
					return false;
				}

				if (FIsAuthenticode) 
				{
					// This path signs the stored payload as plain PKCS#7 data with a SHA-256
					// fingerprint and always embeds certificates.
					FSigner.ContentType = SB_OID_PKCS7_DATA;
					FSigner.CreateNew(FAuthenticodeBinary, 0, (FAuthenticodeBinary != null) ? FAuthenticodeBinary.Length : 0);
					SD = FSigner[FSigner.AddSignature()];
					SD.SigningTime = FTSPInfo.Time;
					SD.FingerprintAlgorithm = SB_ALGORITHM_DGST_SHA256;
					SD.SigningOptions = SD.SigningOptions | SignOptIncludeCertificate;

					this.DoBeforeSign(FSigner);
					SD.Sign(Certificates[idx], Certificates);
					this.DoAfterSign(FSigner);

					MSS = new MemoryStream();
					try
					{
						FSigner.Save(MSS);

						StreamSetPosition(MSS, 0);

						Reply = StreamReadAll(MSS);
					}
					finally
					{
						obj = MSS;
						FreeAndNil(ref obj);
						MSS = null;
					}

					// A non-empty result is returned as base64 text ending in CRLF; an empty one
					// is left empty.
					if (((Reply != null) ? Reply.Length : 0) > 0)
						Reply = BytesOfString(SBEncoding.__Global.Base64EncodeString(StringOfBytes(Reply), true) + "\r\n");
					
				} 
				else 
				{
					// The RFC 3161 path signs TSTInfo content, embedding certificates only when
					// the request set certReq.
					TSTInfo = CreateTSTInfo();

					SetLength(ref MessageImprint, 0);
					SetLength(ref Reply, 0);

					FSigner.CreateNew(TSTInfo, 0, (TSTInfo != null) ? TSTInfo.Length : 0);
					FSigner.ContentType = SB_OID_TSTINFO;
					FSigner.UseUndefSize = false;
					SD = FSigner[FSigner.AddSignature()];
					SD.SigningTime = FTSPInfo.Time;
					SD.FingerprintAlgorithm = SB_ALGORITHM_DGST_SHA256;
					SD.SigningOptions = SignOptTspDefaults;
					if (FCertReq) 
					{
						SD.SigningOptions = SD.SigningOptions | SignOptIncludeCertificate;
						CS = Certificates;
					} 
					else 
					{
						SD.SigningOptions = SD.SigningOptions & ~SignOptIncludeCertificate;
						CS = null;
					}
					// The digest follows the request's imprint algorithm, with SHA-1 as the
					// fallback when it is marked unknown.
					if (FTSPInfo.FHashAlgorithm != SB_ALGORITHM_UNKNOWN) 
					{
						SD.DigestAlgorithm = FTSPInfo.FHashAlgorithm;
					} 
					else 
					{
						SD.DigestAlgorithm = SB_ALGORITHM_DGST_SHA1;
					}
					// UTCTime covers only 1950 through 2049, so any time outside that range needs
					// GeneralizedTime.
					if (FTSPInfo.Time >= new DateTime(2050, 1, 1) || FTSPInfo.Time < new DateTime(1950, 1, 1)) 
					// GMT format should be used
						SD.SigningOptions = SD.SigningOptions | SignOptUseGeneralizedTime;

					MSS = new MemoryStream();
					try
					{
						this.DoBeforeSign(FSigner);
						SD.Sign(Certificates[idx], CS);
						this.DoAfterSign(FSigner);

						FSigner.Save(MSS);

						StreamSetPosition(MSS, 0);

						MessageImprint = StreamReadAll(MSS);
					}
					finally
					{
						obj = MSS;
						FreeAndNil(ref obj);
						MSS = null;
					}

					// When only the token is wanted, the signed CMS is returned without the status
					// wrapper.
					if (ProduceTspTokenOnly)
					{
						Reply = CloneArray(MessageImprint);
						return true;
					}
					
					// create the full response
					TSAList = new TElByteArrayList();
					try
					{
						// Status info is the result INTEGER followed by FailureInfo as a four-byte
						// big-endian bit string; for example, FailureInfo 0 yields four zero
						// bytes.
						TSAList.Add(WriteInteger(ServerResult, SB_ASN1_INTEGER));
						TSAList.Add(WriteBitString(GetByteArrayFromDWordBE((uint)FailureInfo)));
						TSTInfo = WriteListSequence(TSAList);
					}
					finally
					{
					obj = TSAList;
					FreeAndNil(ref obj);
					TSAList = null;
					}

					// The final response is the sequence of the status info followed by the signed
					// token.
					TSAList = new TElByteArrayList();
					try
					{
						TSAList.Add(TSTInfo);
						TSAList.Add(MessageImprint);
						TSTInfo = WriteListSequence(TSAList);
					}
					finally
					{
					obj = TSAList;
					FreeAndNil(ref obj);
					TSAList = null;
					}

					Reply = CloneArray(TSTInfo);
				}

				return true;
			}
			finally
			{
				ReleaseArrays(ref TSTInfo, ref MessageImprint, ref Accuracy);
				TSAList = null;
			}
		}

		/// <summary>
		/// Stores the reference itself, not a copy, so later changes to the storage affect the next
		/// reply.
		/// </summary>
		protected void SetCertificates(TElCustomCertStorage Value)
		{
			if (!ReferenceEquals(FCertificates, Value))
				FCertificates = Value;
		}

		protected void SetDefaultPolicy(byte[] V)
		{
			// A copy is kept, so later changes to the caller's array do not alter the policy.
			FDefaultPolicy = CloneArray(V);
		}

		public TElCustomTSPServer(TSBComponentBase Owner)  : base()
		{
			FTSPInfo = new TElServerTSPInfo();
			FSigner = new TElSignedCMSMessage();
			FDefaultPolicy = BytesOfString("");
			FProduceTspTokenOnly = false;
		}

		public TElCustomTSPServer() : this(null)
		{
		}

		/// <summary>
		/// Frees the owned info object and signer, but only drops the certificate storage
		/// reference, since the caller owns it.
		/// </summary>
		public override void Destroy()
		{
			object o1;
			o1 = FTSPInfo;
			FreeAndNil(ref o1);
			FTSPInfo = o1 as TElServerTSPInfo;
			object o2 = FSigner;
			FreeAndNil(ref o2);
			FSigner = o2 as TElSignedCMSMessage;
			FCertificates = null;
			ReleaseArrays(ref FMessageImprint, ref FReqPolicy, ref FDefaultPolicy, ref FAuthenticodeBinary);
			base.Destroy();
		}

		public TElServerTSPInfo TSPInfo
		{
			get
			{
				return FTSPInfo;
			}
		}

		public byte[] DefaultPolicy
		{
			get
			{
				return FDefaultPolicy;
			}

			set
			{
				SetDefaultPolicy(value);
			}
		}

		public bool IsAuthenticode
		{
			get
			{
				return FIsAuthenticode;
			}
		}
		
		public byte[] MessageImprint
		{
			get
			{
				return FMessageImprint;
			}
		}

		public bool ProduceTspTokenOnly
		{
			get
			{
				return FProduceTspTokenOnly;
			}

			set
			{
				FProduceTspTokenOnly = value;
			}
		}

		public TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}

			set
			{
				SetCertificates(value);
			}
		}

		public event TSBTSPServerBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBTSPServerBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBTSPServerBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);
			}
		}

		public event TSBTSPServerAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBTSPServerAfterSignEvent)Delegate.Combine(FOnAfterSign, value);
			}
			remove
			{
				FOnAfterSign = (TSBTSPServerAfterSignEvent)Delegate.Remove(FOnAfterSign, value);
			}
		}
	}


	//   INTERNAL INTERFACE FOR RESPONDER


	public class TElServerTSPInfo : TElTSPInfo
	{
		/// <summary>
		/// Set by ProcessRequest from the request's imprint algorithm and read by CreateReply to
		/// choose the digest.
		/// </summary>
		protected internal int FHashAlgorithm;

		protected internal void SetNonce(byte[] N)
		{
			// Copied so the stored nonce is unaffected by later changes to the request buffer.
			FNonce = CloneArray(N);
		}

		public override byte[] Nonce
		{
			get
			{
				return FNonce;
			}

			set
			{
				SetNonce(value);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}

		public DateTime Time
		{
			get
			{
				return FTime;
			}

			set
			{
				FTime = value;
			}
		}

		public int AccuracySec
		{
			get
			{
				return FAccuracySec;
			}

			set
			{
				FAccuracySec = value;
			}
		}

		public int AccuracyMilli
		{
			get
			{
				return FAccuracyMilli;
			}

			set
			{
				FAccuracyMilli = value;
			}
		}

		public int AccuracyMicro
		{
			get
			{
				return FAccuracyMicro;
			}

			set
			{
				FAccuracyMicro = value;
			}
		}

		public override TElGeneralName TSAName
		{
			get
			{
				return FTSAName;
			}
		}

		public override TElTSPInfo.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public TElServerTSPInfo()
		{
		}

		/// <summary>
		/// Lets code that works through TElTSPInfo.MetaClass learn this concrete type and create
		/// instances of it.
		/// </summary>
		public new class MetaClass : TElTSPInfo.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType() { return typeof(TElServerTSPInfo); }
			public override object @new() { return new TElServerTSPInfo(); }
		}
	}
    
}
