/*
 * Computes the two hashes that identify a certificate's issuer in an OCSP CertID: a digest of the
 * DER-encoded issuer name and a digest of the issuer's public key. It also builds small DER pieces
 * for OCSP requests: a nonce extension list, a generic extension and a hash AlgorithmIdentifier.
 * Process-wide state is a shared TElOCSPClientManager, created lazily under the global lock on the
 * first OCSPClientManagerAddRef call, and a default hash algorithm id read and written without
 * locking. TElOCSPResponderID holds a responder identity as a distinguished name plus a SHA-1 key
 * hash.
 */
using SBBaseClasses;
using SBUtils;








using SBTypes;

using SBBigIntegers;

using SBConstants;
using SBStrUtils;
using SBUtilsCore;
using SBASN1Tree;

using SBRandom;

using SBSHA;
using SBMD;
using SBHashFunction;
using SBCryptoProv;
using SBCustomCertStorage;
using SBX509;
using SBMessages;
using SBOCSPCommon;
using SBRDN;
using SBASN1;
using SBAlgorithmIdentifier;
using SBDSA;
using SBPublicKeyAlgorithm;
using SBECC;
using SBECCCommon;
using SBRSA;
using SBSocket;
using SBHTTPClient;
using SBPKCS7Utils;
using SBHTTPSConstants;
using SBHTTPSCommon;
using SBURLUtils;

namespace SBOCSPClient
{
	public class __Global
	{
		
		/// <summary>
		/// Option flags with the distinct bit values 1 and 2.
		/// </summary>
		public const int ocoIncludeVersion = 1;

		public const int ocoIncludeSupportedResponseTypes = 2;

		internal const string SInvalidOCSPResponse = "Invalid OCSP response";

		internal const string SInvalidSingleResponse = "Invalid single OCSP response";

		internal const string SUnsupportedSignatureAlgorithm = "Unsupported signature algorithm";

		internal const string SInternalOCSPSerializationError = "Internal OCSP serialization error";

		/// <summary>
		/// The null test here takes no lock, so two threads may both call
		/// InitializeOCSPClientManager, which tests again under the global lock so that only one
		/// instance is ever assigned.
		/// </summary>
		public static TElOCSPClientManager OCSPClientManagerAddRef()
		{
			if (G_OCSPClientManager == null) {
				InitializeOCSPClientManager();
			}
			TElOCSPClientManager result = G_OCSPClientManager;
			return result;
		}

		/// <summary>
		/// Has an empty body, so AddRef keeps no count and the shared manager is never freed
		/// through this pair of calls.
		/// </summary>
		public static void OCSPClientManagerRelease()
		{
			
		}

		public static int GetOCSPHashAlgorithm()
		{
			int result = G_OCSPHashAlgorithm;
			return result;
		}

		public static void SetOCSPHashAlgorithm(int Value)
		{
			G_OCSPHashAlgorithm = Value;
		}

		/// <summary>
		/// The name hash covers Cert's issuer name, or Issuer's subject name when Cert is null;
		/// both should be the same name. With a null Issuer, IssuerKeyHash comes back as an empty
		/// array and no key digest is computed.
		/// </summary>
		public static void GetOCSPCertID(TElX509Certificate Cert, TElX509Certificate Issuer, int DigestAlg, ref byte[] aIssuerNameHash, ref byte[] IssuerKeyHash)
		{
			TElHashFunction vHashFunction;
			
			byte[] Data = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				if (Cert != null) {
					Cert.IssuerRDN.SaveToTag(Tag);
				} else {
					Issuer.SubjectRDN.SaveToTag(Tag);
				}
				// Two-pass sizing: the first SaveToBuffer call, with a null buffer and Size 0,
				// reports the needed length, the buffer is grown, and the second call writes the
				// bytes. The trailing SetLength trims to the size actually written.
				int Size = 0;
				Tag.SaveToBuffer(ref Data, ref Size);
				SBUtils.__Global.SetLength(ref Data, Size);
				Tag.SaveToBuffer(ref Data, ref Size);
				SBUtils.__Global.SetLength(ref Data, Size);
			} finally {
				object tempObject0 = Tag;
				SBUtils.__Global.FreeAndNil(ref tempObject0);
				Tag = (TElASN1ConstrainedTag)tempObject0;
			}
			byte[] KeyBlob = null;
			if (Issuer != null) {
				// Same two-call pattern as the name buffer, first to learn the blob length and
				// then to fill it.
				int Idx = 0;
				Issuer.GetPublicKeyBlob(ref KeyBlob, ref Idx);
				SBUtils.__Global.SetLength(ref KeyBlob, Idx);
				Issuer.GetPublicKeyBlob(ref KeyBlob, ref Idx);
				SBUtils.__Global.SetLength(ref KeyBlob, Idx);
			} else {
				SBUtils.__Global.SetLength(ref KeyBlob, 0);
			}
			
			vHashFunction = new TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
			try {
				vHashFunction.Update(Data, 0, Data == null ? 0 : Data.Length);
				aIssuerNameHash = vHashFunction.Finish();
				
				// Reset is needed so that the key digest does not also cover the name bytes that
				// were already fed in.
				vHashFunction.Reset();
				if ((KeyBlob == null ? 0 : KeyBlob.Length) > 0) {
					vHashFunction.Update(KeyBlob, 0, KeyBlob == null ? 0 : KeyBlob.Length);
					IssuerKeyHash = vHashFunction.Finish();
				} else {
					IssuerKeyHash = SBUtils.__Global.EmptyArray();
				}
			} finally {
				object tempObject3 = vHashFunction;
				SBUtils.__Global.FreeAndNil(ref tempObject3);
				vHashFunction = (TElHashFunction)tempObject3;
			}
		}

		/// <summary>
		/// Same as the certificate overload, except that the name hashed is the issuer name
		/// recorded in the PKCS#7 signer entry, so no certificate for the signed object is needed.
		/// </summary>
		public static void GetOCSPCertID(TElPKCS7Issuer Signer, TElX509Certificate Issuer, int DigestAlg, ref byte[] aIssuerNameHash, ref byte[] IssuerKeyHash)
		{
			TElHashFunction vHashFunction;
			
			byte[] Data = null;
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try {
				Signer.Issuer.SaveToTag(Tag);
				int Size = 0;
				Tag.SaveToBuffer(ref Data, ref Size);
				SBUtils.__Global.SetLength(ref Data, Size);
				Tag.SaveToBuffer(ref Data, ref Size);
				SBUtils.__Global.SetLength(ref Data, Size);
			} finally {
				object tempObject4 = Tag;
				SBUtils.__Global.FreeAndNil(ref tempObject4);
				Tag = (TElASN1ConstrainedTag)tempObject4;
			}
			byte[] KeyBlob = null;
			if (Issuer != null) {
				int Idx = 0;
				Issuer.GetPublicKeyBlob(ref KeyBlob, ref Idx);
				SBUtils.__Global.SetLength(ref KeyBlob, Idx);
				Issuer.GetPublicKeyBlob(ref KeyBlob, ref Idx);
				SBUtils.__Global.SetLength(ref KeyBlob, Idx);
			} else {
				SBUtils.__Global.SetLength(ref KeyBlob, 0);
			}
			
			vHashFunction = new TElHashFunction(DigestAlg, (TElCustomCryptoProvider)null);
			try {
				vHashFunction.Update(Data, 0, Data == null ? 0 : Data.Length);
				aIssuerNameHash = vHashFunction.Finish();
				
				vHashFunction.Reset();
				if ((KeyBlob == null ? 0 : KeyBlob.Length) > 0) {
					vHashFunction.Update(KeyBlob, 0, KeyBlob == null ? 0 : KeyBlob.Length);
					IssuerKeyHash = vHashFunction.Finish();
				} else {
					IssuerKeyHash = SBUtils.__Global.EmptyArray();
				}
			} finally {
				object tempObject5 = vHashFunction;
				SBUtils.__Global.FreeAndNil(ref tempObject5);
				vHashFunction = (TElHashFunction)tempObject5;
			}
		}

		/// <summary>
		/// Assigned only inside InitializeOCSPClientManager while the global lock is held.
		/// </summary>
		internal static TElOCSPClientManager G_OCSPClientManager = null;

		internal static int G_OCSPHashAlgorithm = 28932;

		/// <summary>
		/// Returns the 160-bit SHA-1 digest as a 20-byte array.
		/// </summary>
		internal static byte[] SHA1Digest(byte[] d)
		{
			byte[] result;
			TMessageDigest160 vDigest;
			
			vDigest = SBSHA.__Global.HashSHA1(d);
			result = SBUtils.__Global.DigestToBinary160(vDigest);
			return result;
		}

		/// <summary>
		/// The algorithm is passed as OID bytes rather than an integer id, and only the first Size
		/// bytes are hashed after the same two-pass encoding used by GetOCSPCertID.
		/// </summary>
		internal static byte[] issuerNameHash(TElX509Certificate cert, byte[] Hash_OID)
		{
			byte[] result;
			TElASN1ConstrainedTag Tag;
			
			byte[] Data = null;
			Tag = TElASN1ConstrainedTag.CreateInstance();
			cert.IssuerRDN.SaveToTag(Tag);
			int Size = 0;
			Tag.SaveToBuffer(ref Data, ref Size);
			SBUtils.__Global.SetLength(ref Data, Size);
			Tag.SaveToBuffer(ref Data, ref Size);
			SBUtils.__Global.SetLength(ref Data, Size);
			TElHashFunction hash = new TElHashFunction(Hash_OID, (TElCustomCryptoProvider)null);
			try {
				hash.Update(Data, 0, Size);
				result = hash.Finish();
			} finally {
				object tempObject0 = hash;
				SBUtils.__Global.FreeAndNil(ref tempObject0);
				hash = (TElHashFunction)tempObject0;
			}
			SBUtils.__Global.ReleaseArray(ref Data);
			object tempObject1 = Tag;
			SBUtils.__Global.FreeAndNil(ref tempObject1);
			Tag = (TElASN1ConstrainedTag)tempObject1;
			return result;
		}

		/// <summary>
		/// GetPublicKeyBlob is called once with an out buffer here, unlike the two-call sizing in
		/// GetOCSPCertID; a null blob is hashed as zero bytes.
		/// </summary>
		internal static byte[] publicKeyHash(TElX509Certificate cert, byte[] Hash_OID)
		{
			byte[] result;
			
			byte[] BKey;
			cert.GetPublicKeyBlob(out BKey);
			TElHashFunction hash = new TElHashFunction(Hash_OID, (TElCustomCryptoProvider)null);
			try {
				hash.Update(BKey, 0, BKey == null ? 0 : BKey.Length);
				result = hash.Finish();
			} finally {
				object tempObject2 = hash;
				SBUtils.__Global.FreeAndNil(ref tempObject2);
				hash = (TElHashFunction)tempObject2;
			}
			SBUtils.__Global.ReleaseArray(ref BKey);
			return result;
		}

		/// <summary>
		/// Produces SEQUENCE { SEQUENCE { nonce OID, OCTET STRING value } }, which is an extension
		/// list holding one extension. seq1 is reused, shrunk to one slot to wrap the inner
		/// sequence.
		/// </summary>
		internal static byte[] WriteNonce(byte[] value)
		{
			byte[] result;
			
			
			byte[][] seq1 = null;
			SBUtils.__Global.SetLength(ref seq1, 2);
			seq1[0] = SBASN1.__Global.WriteOID((byte[])SBOCSPCommon.__Global.SB_OCSP_OID_NONCE);
			seq1[1] = SBASN1.__Global.WriteOctetString(value);
			byte[] seq2 = SBASN1.__Global.WriteArraySequence(seq1);
			SBUtils.__Global.SetLength(ref seq1, 1);
			seq1[0] = seq2;
			byte[] ret = SBASN1.__Global.WriteArraySequence(seq1);
			result = ret;
			return result;
		}

		/// <summary>
		/// When valueType is nonzero it is used as the tag byte around value, so 4 wraps value as
		/// an OCTET STRING. When valueType is 0, value must already be complete DER and is inserted
		/// as is.
		/// </summary>
		internal static byte[] WriteExtension(byte[] oid, byte[] value, int valueType)
		{
			byte[] result;
			
			byte[][] seq = null;
			SBUtils.__Global.SetLength(ref seq, 2);
			seq[0] = SBASN1.__Global.WriteOID(oid);
			if (valueType != 0) {
				seq[1] = SBASN1.__Global.WritePrimitive((byte)valueType, value);
			} else {
				seq[1] = value;
			}
			result = SBASN1.__Global.WriteArraySequence(seq);
			return result;
		}

		/// <summary>
		/// Builds an AlgorithmIdentifier whose parameters are an explicit ASN.1 NULL after the OID.
		/// </summary>
		internal static byte[] WriteHashAlgorithm(byte[] Hash_Oid)
		{
			byte[] result;
			
			
			byte[][] seq = null;
			SBUtils.__Global.SetLength(ref seq, 2);
			seq[0] = SBASN1.__Global.WriteOID(Hash_Oid);
			seq[1] = SBASN1.__Global.WriteNULL();
			result = SBASN1.__Global.WriteArraySequence(seq);
			return result;
		}

		/// <summary>
		/// The second null test under AcquireGlobalLock makes creation happen once even when
		/// callers race past the unlocked test in OCSPClientManagerAddRef.
		/// </summary>
		internal static void InitializeOCSPClientManager()
		{
			SBUtils.__Global.AcquireGlobalLock();
			try {
				if (G_OCSPClientManager == null) {
					G_OCSPClientManager = new TElOCSPClientManager();
					SBUtils.__Global.RegisterGlobalObject(G_OCSPClientManager);
				}
			} finally {
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}
	}

	/// <summary>
	/// Clear empties both the name and the key hash, but keeps the same FName object so that
	/// references from Name stay valid.
	/// </summary>
	public class TElOCSPResponderID : SBBaseClasses.TSBDisposableBase
	{
		
		protected internal TElRelativeDistinguishedName FName;

		protected internal byte[] FSHA1KeyHash;

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not alter this identity.
		/// </summary>
		protected internal void SetSHA1KeyHash(byte[] V)
		{
			FSHA1KeyHash = SBUtils.__Global.CloneArray(V);
		}

		public TElOCSPResponderID() : base()
		{
			FName = new TElRelativeDistinguishedName();
		}

		/// <summary>
		/// FName is owned by this object and freed before the base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			object tempObject0 = FName;
			SBUtils.__Global.FreeAndNil(ref tempObject0);
			FName = (TElRelativeDistinguishedName)tempObject0;
			base.Destroy();
		}

		public void Clear()
		{
			FSHA1KeyHash = SBUtils.__Global.EmptyArray();
			FName.Clear();
		}

		/// <summary>
		/// Returns the owned instance itself rather than a copy, so callers edit it in place and
		/// must not free it.
		/// </summary>
		public TElRelativeDistinguishedName Name
		{
			get
			{
				return FName;
			}
		}

		public byte[] SHA1KeyHash
		{
			get
			{
				return FSHA1KeyHash;
			}
			set
			{
				SetSHA1KeyHash(value);
			}
		}
	}
}
