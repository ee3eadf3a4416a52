/*
 * Holds the server handshake secrets for a connection: one struct for SSL2 and one for SSL3 and
 * later. Each has a Cleanup that releases every byte-array field through
 * SBUtils.Unit.ReleaseArray. Because both are structs, Cleanup acts only on the instance it is
 * called on. Calling it on a copy leaves the stored variable's fields still pointing at their
 * arrays.
 */
using SBUtils;
using SBSymmetricCrypto;
using SBMath;
using SBPublicKeyCrypto;
using SBPrivateKeyInfo;
using SBRSA;
using SBASN1;
using SBASN1Tree;
using SBASN1OBjectID;
using SBSSLConstants;
using SBSSLCommon;
using SBHashFunction;

namespace SBSSLServer
{
	/// <summary>
	/// SSL2 handshake state: session and connection identifiers, the challenge, the chosen cipher
	/// suite, and the keys and secrets that sit next to MasterKey.
	/// </summary>
	public struct TSSL2SecureParams
	{
		public byte[] SessionID;
		public byte[] Challenge;
		public byte[] ConnectionID;
		public TSSLCipherSuite CipherSuite;
		public byte[] MasterKey;
		public byte[] ClientWriteMACSecret;
		public byte[] ServerWriteMACSecret;
		public byte[] ClientWriteKey;
		public byte[] ServerWriteKey;
		public byte[] ClientWriteIV;
		public byte[] ServerWriteIV;
		public byte[] CertificateChallenge;

		/// <summary>
		/// Releases all eleven array fields; CipherSuite is not an array and keeps its value.
		/// </summary>
		public void Cleanup()
		{
			SBUtils.Unit.ReleaseArray(ref SessionID);
			SBUtils.Unit.ReleaseArray(ref Challenge);
			SBUtils.Unit.ReleaseArray(ref ConnectionID);
			SBUtils.Unit.ReleaseArray(ref MasterKey);
			SBUtils.Unit.ReleaseArray(ref ClientWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref ServerWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref ClientWriteKey);
			SBUtils.Unit.ReleaseArray(ref ServerWriteKey);
			SBUtils.Unit.ReleaseArray(ref ClientWriteIV);
			SBUtils.Unit.ReleaseArray(ref ServerWriteIV);
			SBUtils.Unit.ReleaseArray(ref CertificateChallenge);
		}
	} /* TSSL2SecureParams */
	
	/// <summary>
	/// SSL3/TLS handshake state. The Prev fields sit alongside the current ones, so two sets of
	/// cipher suite and MAC secrets are held at the same time.
	/// </summary>
	public struct TSSL3SecureParams
	{
		public byte[] ClientRandom;
		public byte[] ServerRandom;
		public byte[] SessionID;
		public TSSLCipherSuite PrevCipherSuite;
		public TSSLCipherSuite CipherSuite;
		public byte[] MasterSecret;
		public byte[] ClientWriteMACSecret;
		public byte[] ServerWriteMACSecret;
		public byte[] PrevClientWriteMACSecret;
		public byte[] PrevServerWriteMACSecret;
		public byte[] ClientWriteKey;
		public byte[] ServerWriteKey;
		public byte[] ClientWriteIV;
		public byte[] ServerWriteIV;

		/// <summary>
		/// Releases the current and Prev MAC secrets together; PrevCipherSuite and CipherSuite are
		/// left as they are.
		/// </summary>
		public void Cleanup()
		{
			SBUtils.Unit.ReleaseArray(ref ClientRandom);
			SBUtils.Unit.ReleaseArray(ref ServerRandom);
			SBUtils.Unit.ReleaseArray(ref SessionID);
			SBUtils.Unit.ReleaseArray(ref MasterSecret);
			SBUtils.Unit.ReleaseArray(ref ClientWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref ServerWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref PrevClientWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref PrevServerWriteMACSecret);
			SBUtils.Unit.ReleaseArray(ref ClientWriteKey);
			SBUtils.Unit.ReleaseArray(ref ServerWriteKey);
			SBUtils.Unit.ReleaseArray(ref ClientWriteIV);
			SBUtils.Unit.ReleaseArray(ref ServerWriteIV);
		}
	} /* TSSL3SecureParams */
}
