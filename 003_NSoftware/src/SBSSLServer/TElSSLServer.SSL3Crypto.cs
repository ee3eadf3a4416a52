/*
 * Implements the server's SSL 3.0 record protection and handshake digests, plus a few DTLS
 * helpers. SSL3InitializeKeys builds the input and output symmetric ciphers from the negotiated
 * suite's key material. Only after that succeeds does it record the suite in PrevCipherSuite,
 * which SSL3CalculateMAC and SSL3VerifyMAC read when FSecureHandshake is set. Outgoing records go
 * through SSL3Encrypt, which encrypts data, MAC and padding. Incoming records are decrypted in
 * place by SSL3Decrypt and then checked by SSL3VerifyMAC, which calls SSL3CalculateMAC. The
 * Finished and client-verify routines derive 36-byte MD5 plus SHA-1 values from clones of the
 * running handshake hashes, and the DTLS methods queue change-cipher-spec items into outgoing or
 * incoming flights.
 */
using System;
using SBTrustedRootsStorage;
using SBCustomCertStorage;
using SBSNMP;
using SBUDPDatagram;
using SBUtils;
using SBX509;
using SBSocket;
using SBVCLUtils;
using SBConstants;
using SBStrUtils;
using SBUtilsCore;
using SBHashFunction;
using SBBaseClasses;
using SBRSA;
using SBSSLConstants;
using SBHMAC;
using SBCustomCertStorageCore;
using SBAlgebraicMath;
using SBSymmetricCrypto;
using SBSSH2Utils;
using SBSSHCommon;
using SBSymmetricCryptoCore;
using SBSSH2Constants;
using SBDNS;
using SBDSA;
using SBRDN;
using SBSymmetricKeyDecoy;
using SBASN1;
using SBASN1Spec;
using SBCommonAuthenticationConstants;
using SBCommonAuthenticationUtils;
using SBDiffieHellman;
using SBECC;
using SBHashFunctionCore;
using SBCrypto;
using SBSSLCommon;
using SBX509Logo;
using SBSSHFileCore;
using SBEncoding32;
using SBECPrivateKeyInfo;
using SBHexEncoding;
using SBKerberosMessages;
using SBLDAPMessages;
using SBLDAPSupplementary;
using SBLDAPUtils;
using SBMessageDigest5;
using SBMime;
using SBMurmurHash2;
using SBOTPConstants;
using SBOTPUtils;
using SBParser;
using SBPGPUtils;
using SBPGPKeys;
using SBPKCS10Utils;
using SBPKCS12Utils;
using SBPEM;
using SBPKCS5;
using SBPKCS8Utils;
using SBQueue;
using SBRadiusAttributes;
using SBPOP3Utils;
using SBRadiusConstants;
using SBOTPMessages;
using SBProviders;
using SBRadiusUtils;
using SBCommonMessages;
using SBCommonMessagesCore;
using SBProxy;
using SBCustomCertStorageBase;
using SBCAStorage;
using DWORD = System.UInt32;
using PVOID = System.IntPtr;
namespace SBSSLServer
{
	public partial class TElSSLServer : TElSSLClass
	{
		/// <summary>
		/// Creates and keys the two record ciphers for the current cipher suite. On any failure it
		/// raises an illegal-parameter error, closes the connection and sets FError instead of
		/// leaving half-built ciphers active.
		/// </summary>
		protected internal void SSL3InitializeKeys()
		{
			var Self = this;
			// Trace output is written only when a dumper exists and its level is not ddlNone.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3InitializeKeys", "Start");

			// Starts at a value that no case below assigns, so an encryption algorithm missing
			// from the switch passes this value to the factory unchanged.
			var CryptoAlgorithm = 32767;
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = default(SBSymmetricCrypto.TElSymmetricCryptoFactory);
			// Maps the suite's encryption algorithm to the numeric identifier the crypto factory
			// expects; the identifiers are used exactly as given.
			switch (FSSL3SecureParams.CipherSuite.EncryptAlgorithm) {
				case SBSSLCommon.TSBEncryptAlgorithm.eaNULL :
					CryptoAlgorithm = 28682;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC4 :
					CryptoAlgorithm = 28673;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaDES :
					CryptoAlgorithm = 28674;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.ea3DES :
					CryptoAlgorithm = 28675;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA :
					CryptoAlgorithm = 28692;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC2 :
					CryptoAlgorithm = 28676;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128 :
					CryptoAlgorithm = 28677;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES256 :
					CryptoAlgorithm = 28679;
					break;
				case SBSSLCommon.TSBEncryptAlgorithm.eaSeed :
					CryptoAlgorithm = 28704;
					break;
			}
			// Drops any ciphers left from an earlier key setup before new ones are built.
			Self.ResetCryptos();
			try {
				Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				try {
					// Each direction gets its own instance, so each keeps its own key, IV and
					// cipher state.
					FInputCrypto = Factory.CreateInstance(CryptoAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
					FOutputCrypto = Factory.CreateInstance(CryptoAlgorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
				}
				finally { object __TmpObj0 = Factory; SBUtils.__Global.FreeAndNil(ref __TmpObj0); Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory) __TmpObj0; }
			}
			catch (Exception E) {
				// Creation errors are swallowed unless the default handler asks for a rethrow; a
				// failed creation then shows up as a null crypto in the check below.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
			}

			if (FInputCrypto == null || FOutputCrypto == null) {
				Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adIllegalParameter), true, false);
				Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
				FError = true;
				return;
			}


			try {
				// Incoming records come from the client, so decryption uses the client write key
				// and IV; outgoing records use the server write values.
				FInputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				FInputKeyMaterial.Key = FSSL3SecureParams.ClientWriteKey;
				FInputKeyMaterial.IV = FSSL3SecureParams.ClientWriteIV;
				FOutputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
				FOutputKeyMaterial.Key = FSSL3SecureParams.ServerWriteKey;
				FOutputKeyMaterial.IV = FSSL3SecureParams.ServerWriteIV;
				FInputCrypto.KeyMaterial = FInputKeyMaterial;
				// Padding is off because SSL3Encrypt appends the SSL 3.0 padding itself and
				// SSL3VerifyMAC finds it through the trailing length byte.
				FInputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
				FOutputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				FInputCrypto.InitializeDecryption();
				FOutputCrypto.InitializeEncryption();
				// Set only after both ciphers are initialized, so PrevCipherSuite names the suite
				// the active ciphers were built from.
				FSSL3SecureParams.PrevCipherSuite = FSSL3SecureParams.CipherSuite;
			}
			catch (Exception E) {
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID)) throw;
				// A failure while keying is reported the same way as a missing crypto:
				// illegal-parameter error, closed connection, FError set.
				Self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adIllegalParameter), true, false);
				Self.DoCloseConnection(SBUtils.TSBCloseReason.crError);
				FError = true;
			}
		}

		/// <summary>
		/// Computes the SSL 3.0 record MAC, hash(secret + pad2 + hash(secret + pad1 + seq + type +
		/// length + data)), over Size bytes of Buffer. It writes the MAC into ResultBuffer at
		/// ResultStartIndex and sets ResultSize to 16 for MD5, 20 for SHA-1, or 0 for any other
		/// digest. EndPoint selects the write MAC secret and sequence counter. ResultBuffer is not
		/// resized here.
		/// </summary>
		protected internal void SSL3CalculateMAC(byte[] Buffer, int StartIndex, int Size, byte ContentType, TSBEndPoint EndPoint, ref byte[] ResultBuffer, int ResultStartIndex, ref int ResultSize)
		{
			var Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3CalculateMAC", "Start");
			SBHashFunction.TElHashFunction Hash;
			byte[] InnerHash;
			byte[] LocalBuffer = null;
			byte[] TempBuffer = null;
			long V;
			byte[] PartialSize = null;


			// Scratch space: 48 pad bytes (MD5 uses all 48, SHA-1 only the first 40), 8 bytes for
			// the sequence number and 2 for the length.
			SBUtils.__Global.SetLength(ref LocalBuffer, 48);
			SBUtils.__Global.SetLength(ref TempBuffer, 8);
			SBUtils.__Global.SetLength(ref PartialSize, 2);

			SBSSLCommon.TSBDigestAlgorithm CryptoAlgorithm;
			// When FSecureHandshake is set, the digest comes from PrevCipherSuite, the suite the
			// current ciphers were keyed with, rather than from CipherSuite.
			if (FSecureHandshake)
				CryptoAlgorithm = FSSL3SecureParams.PrevCipherSuite.DigestAlgorithm;
			else
				CryptoAlgorithm = FSSL3SecureParams.CipherSuite.DigestAlgorithm;

			switch(CryptoAlgorithm) {
				case SBSSLCommon.TSBDigestAlgorithm.daMD5 :

					Hash = new SBHashFunction.TElHashFunction(28930);
					try {
						// Only the first 16 bytes of the secret are hashed, matching the MD5
						// output size.
						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							Hash.Update(FSSL3SecureParams.ServerWriteMACSecret, 0, 16);
						else
							Hash.Update(FSSL3SecureParams.ClientWriteMACSecret, 0, 16);

						for (V = 0; V <= 47; V++) {
							LocalBuffer[V] = 0x36;
						}
						Hash.Update(LocalBuffer);

						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							V = FServerSeqNum;
						else
							V = FClientSeqNum;

						// The sequence number is hashed as 8 big-endian bytes; for example, 258
						// becomes 00 00 00 00 00 00 01 02.
						TempBuffer[0] = (byte)((V >> 56) & 0xFFu);
						TempBuffer[1] = (byte)((V >> 48) & 0xFFu);
						TempBuffer[2] = (byte)((V >> 40) & 0xFFu);
						TempBuffer[3] = (byte)((V >> 32) & 0xFFu);
						TempBuffer[4] = (byte)((V >> 24) & 0xFFu);
						TempBuffer[5] = (byte)((V >> 16) & 0xFFu);
						TempBuffer[6] = (byte)((V >> 8) & 0xFFu);
						TempBuffer[7] = (byte)((V) & 0xFFu);

						Hash.Update(TempBuffer);
						Hash.Update(SBUtils.__Global.GetByteArrayFromByte(ContentType));

						// The length is hashed as 2 big-endian bytes; Size 300 gives 01 2C. Sizes
						// above 65535 keep only their low 16 bits here, while all Size bytes are
						// still hashed below.
						PartialSize[0] = (byte)(Size >> 8);
						PartialSize[1] = (byte)(Size & 0xFF);

						Hash.Update(PartialSize);
						Hash.Update(Buffer, StartIndex, Size);

						InnerHash = Hash.Finish();
						// Reset lets the same hash object compute the outer pass over secret, pad2
						// and the inner digest.
						Hash.Reset();

						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							Hash.Update(FSSL3SecureParams.ServerWriteMACSecret, 0, 16);
						else
							Hash.Update(FSSL3SecureParams.ClientWriteMACSecret, 0, 16);

						for (V = 0; V <= 47; V++) {
							LocalBuffer[V] = 0x5C;
						}
						Hash.Update(LocalBuffer);
						Hash.Update(InnerHash);

						SBUtils.__Global.ReleaseArray(ref InnerHash);
						InnerHash = Hash.Finish();


						ResultSize = InnerHash == null ? 0 : InnerHash.Length;
						SBUtils.__Global.SBMove(InnerHash, 0, ResultBuffer, ResultStartIndex, ResultSize);
						SBUtils.__Global.ReleaseArray(ref InnerHash);


					}
					finally { object __TmpObj1 = Hash; SBUtils.__Global.FreeAndNil(ref __TmpObj1); Hash = (SBHashFunction.TElHashFunction) __TmpObj1; }
				break;
				case SBSSLCommon.TSBDigestAlgorithm.daSHA :

					Hash = new SBHashFunction.TElHashFunction(28929);
					try {

						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							Hash.Update(FSSL3SecureParams.ServerWriteMACSecret, 0, 20);
						else
							Hash.Update(FSSL3SecureParams.ClientWriteMACSecret, 0, 20);

						// SHA-1 uses 40 pad bytes instead of 48, so only that part of LocalBuffer
						// is filled and hashed.
						for (V = 0; V <= 39; V++) {
							LocalBuffer[V] = 0x36;
						}
						Hash.Update(LocalBuffer, 0, 40);

						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							V = FServerSeqNum;
						else
							V = FClientSeqNum;

						TempBuffer[0] = (byte)((V >> 56) & 0xFFu);
						TempBuffer[1] = (byte)((V >> 48) & 0xFFu);
						TempBuffer[2] = (byte)((V >> 40) & 0xFFu);
						TempBuffer[3] = (byte)((V >> 32) & 0xFFu);
						TempBuffer[4] = (byte)((V >> 24) & 0xFFu);
						TempBuffer[5] = (byte)((V >> 16) & 0xFFu);
						TempBuffer[6] = (byte)((V >> 8) & 0xFFu);
						TempBuffer[7] = (byte)((V) & 0xFFu);

						Hash.Update(TempBuffer);
						Hash.Update(SBUtils.__Global.GetByteArrayFromByte(ContentType));

						PartialSize[0] = (byte)(Size >> 8);
						PartialSize[1] = (byte)(Size & 0xFF);

						Hash.Update(PartialSize);
						Hash.Update(Buffer, StartIndex, Size);

						InnerHash = Hash.Finish();
						Hash.Reset();

						if (EndPoint == SBSSLServer.TSBEndPoint.epServer)
							Hash.Update(FSSL3SecureParams.ServerWriteMACSecret, 0, 20);
						else
							Hash.Update(FSSL3SecureParams.ClientWriteMACSecret, 0, 20);

						for (V = 0; V <= 39; V++) {
							LocalBuffer[V] = 0x5C;
						}
						Hash.Update(LocalBuffer, 0, 40);
						Hash.Update(InnerHash);

						SBUtils.__Global.ReleaseArray(ref InnerHash);
						InnerHash = Hash.Finish();


						ResultSize = InnerHash == null ? 0 : InnerHash.Length;
						SBUtils.__Global.SBMove(InnerHash, 0, ResultBuffer, ResultStartIndex, ResultSize);
						SBUtils.__Global.ReleaseArray(ref InnerHash);


					}
					finally { object __TmpObj2 = Hash; SBUtils.__Global.FreeAndNil(ref __TmpObj2); Hash = (SBHashFunction.TElHashFunction) __TmpObj2; }
					break;
				// Any other digest leaves ResultBuffer untouched and reports a zero-length MAC.
				default  :
					ResultSize = 0;
					break;
			}

			SBUtils.__Global.ReleaseArray(ref LocalBuffer);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			SBUtils.__Global.ReleaseArray(ref PartialSize);
		}

		/// <summary>
		/// Builds the 36-byte SSL 3.0 Finished value for the given side. MD5 and SHA-1 each compute
		/// hash(master + pad2 + hash(messages + sender + master + pad1)), and the results are
		/// concatenated, MD5 first. DigestBuffer is resized to 36 bytes.
		/// </summary>
		protected internal void SSL3CalculateFinishedDigest(TSBEndPoint EndPoint, ref byte[] DigestBuffer)
		{
			var Self = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3CalculateFinishedDigest", "Start");
			SBHashFunction.TElHashFunction MD5;
			SBHashFunction.TElHashFunction SHA;
			byte[] MD5Hash;
			byte[] SHAHash;
			byte[] B;

			byte[] LocalBuffer = null;


			SBUtils.__Global.SetLength(ref LocalBuffer, 48);
			// Chooses the sender label for the side whose Finished message is being computed.
			if (EndPoint == SBSSLServer.TSBEndPoint.epClient) {
				B = (byte[])SBSSLConstants.__Global.SB_SSL_CLNT;
			}
			else {
				B = (byte[])SBSSLConstants.__Global.SB_SSL_SRVR;
			}


			// Clones are hashed so that FHandshakeMD5 and FHandshakeSHA1 keep accumulating
			// handshake messages, unaffected by this computation.
			MD5 = FHandshakeMD5.Clone();
			SHA = FHandshakeSHA1.Clone();


			MD5.Update(B);
			SHA.Update(B);

			// With a null key exchange the master secret is left out of both passes.
			if (FSSL3SecureParams.CipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL) {
				MD5.Update(FSSL3SecureParams.MasterSecret, 0, 48);
				SHA.Update(FSSL3SecureParams.MasterSecret, 0, 48);
			};

			SBUtils.__Global.ReleaseArray(ref B);

			long V;
			for (V = 0; V <= 47; V++) {
				LocalBuffer[V] = 0x36;
			}
			// Both hashes read from the same pad buffer: MD5 takes 48 bytes and SHA-1 takes 40.
			MD5.Update(LocalBuffer, 0, 48);
			SHA.Update(LocalBuffer, 0, 40);


			MD5Hash = MD5.Finish();
			SHAHash = SHA.Finish();

			// Reset reuses the clones for the outer pass.
			MD5.Reset();
			SHA.Reset();

			if (FSSL3SecureParams.CipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL) {
				MD5.Update(FSSL3SecureParams.MasterSecret, 0, 48);
				SHA.Update(FSSL3SecureParams.MasterSecret, 0, 48);
			}

			for (V = 0; V <= 47; V++) {
				LocalBuffer[V] = 0x5C;
			}
			MD5.Update(LocalBuffer, 0, 48);
			SHA.Update(LocalBuffer, 0, 40);

			MD5.Update(MD5Hash);
			SBUtils.__Global.ReleaseArray(ref MD5Hash);

			SHA.Update(SHAHash);
			SBUtils.__Global.ReleaseArray(ref SHAHash);


			MD5Hash = MD5.Finish();
			SHAHash = SHA.Finish();

			// Layout of the result: bytes 0 to 15 hold the MD5 value and bytes 16 to 35 the SHA-1
			// value.
			SBUtils.__Global.SetLength(ref DigestBuffer, 36);

			SBUtils.__Global.SBMove(MD5Hash, 0, DigestBuffer, 0, 16);
			SBUtils.__Global.SBMove(SHAHash, 0, DigestBuffer, 16, 20);

			SBUtils.__Global.ReleaseArray(ref MD5Hash);
			SBUtils.__Global.ReleaseArray(ref SHAHash);

			SBUtils.__Global.ReleaseArray(ref LocalBuffer);
		}

		/// <summary>
		/// Computes the SSL 3.0 certificate-verify hashes over the handshake so far. It uses the
		/// same two-pass MD5 and SHA-1 construction as the Finished digest, but with no sender
		/// label and with the master secret always included. Buffer is not resized, so the caller
		/// must supply at least 36 bytes.
		/// </summary>
		protected internal void SSL3CalculateClientVerify(ref byte[] Buffer)
		{
			SBHashFunction.TElHashFunction MD5;
			SBHashFunction.TElHashFunction SHA;
			byte[] MD5Hash;
			byte[] SHAHash;


			byte[] LocalBuffer = null;


			SBUtils.__Global.SetLength(ref LocalBuffer, 48);


			// Cloning keeps the running handshake hashes usable after this call.
			MD5 = FHandshakeMD5.Clone();
			SHA = FHandshakeSHA1.Clone();

			MD5.Update(FSSL3SecureParams.MasterSecret, 0, 48);
			SHA.Update(FSSL3SecureParams.MasterSecret, 0, 48);

			long V;
			for (V = 0; V <= 47; V++) {
				LocalBuffer[V] = 0x36;
			}
			MD5.Update(LocalBuffer, 0, 48);
			SHA.Update(LocalBuffer, 0, 40);


			MD5Hash = MD5.Finish();
			SHAHash = SHA.Finish();

			MD5.Reset();
			SHA.Reset();

			MD5.Update(FSSL3SecureParams.MasterSecret, 0, 48);
			SHA.Update(FSSL3SecureParams.MasterSecret, 0, 48);

			for (V = 0; V <= 47; V++) {
				LocalBuffer[V] = 0x5C;
			}
			MD5.Update(LocalBuffer, 0, 48);
			SHA.Update(LocalBuffer, 0, 40);

			MD5.Update(MD5Hash);
			SBUtils.__Global.ReleaseArray(ref MD5Hash);

			SHA.Update(SHAHash);
			SBUtils.__Global.ReleaseArray(ref SHAHash);


			MD5Hash = MD5.Finish();
			SHAHash = SHA.Finish();

			SBUtils.__Global.SBMove(MD5Hash, 0, Buffer, 0, 16);
			SBUtils.__Global.SBMove(SHAHash, 0, Buffer, 16, 20);

			SBUtils.__Global.ReleaseArray(ref MD5Hash);
			SBUtils.__Global.ReleaseArray(ref SHAHash);

			SBUtils.__Global.ReleaseArray(ref LocalBuffer);
		}

		/// <summary>
		/// Decrypts Size bytes of an incoming record in place with the input cipher, copying the
		/// plaintext back over Buffer at StartIndex. The MAC and padding stay in the data for
		/// SSL3VerifyMAC.
		/// </summary>
		protected internal void SSL3Decrypt(ref byte[] Buffer, int StartIndex, int Size)
		{
			var Self = this;
			int ResultSize;
			byte[] LocalBuffer = null;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Decrypt", "Buffer: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Decrypt", Buffer, StartIndex, Size);
			}

			// Output room is the input size plus one block; for example, 64 bytes with an 8-byte
			// block needs 72. FDecBuffer is reused when it is large enough, otherwise a temporary
			// buffer is allocated and then released.
			ResultSize = Size + FInputCrypto.BlockSize;
			if (ResultSize <= (FDecBuffer == null ? 0 : FDecBuffer.Length)) {
				FInputCrypto.DecryptUpdate(Buffer, StartIndex, Size, ref FDecBuffer, 0, ref ResultSize);
				// ResultSize, as updated by DecryptUpdate, limits how much is copied back.
				SBUtils.__Global.SBMove(FDecBuffer, 0, Buffer, StartIndex, ResultSize);
			}
			else {
				SBUtils.__Global.SetLength(ref LocalBuffer, ResultSize);
				try {
					FInputCrypto.DecryptUpdate(Buffer, StartIndex, Size, ref LocalBuffer, 0, ref ResultSize);
					SBUtils.__Global.SBMove(LocalBuffer, 0, Buffer, StartIndex, ResultSize);
				}
				finally { SBUtils.__Global.ReleaseArray(ref LocalBuffer); }
			}

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Decrypt", Buffer, StartIndex, ResultSize);
			}
		}

		/// <summary>
		/// Encrypts an outgoing record as data, then MAC, then padding, through three EncryptUpdate
		/// calls on one cipher, so cipher state carries across the pieces. EncSize returns the
		/// total number of bytes written from EncStartIndex.
		/// </summary>
		protected internal void SSL3Encrypt(byte[] Buffer, int StartIndex, int Size, byte[] MAC, int MACStartIndex, int MACSize, ref byte[] EncBuffer, int EncStartIndex, ref int EncSize)
		{
			var Self = this;
			int BlocksInUse;
			byte[] Block = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Encrypt", "Input: ");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Encrypt", Buffer, 0, Size);
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Encrypt", MAC, 0, MACSize);
			}

			// Stream ciphers need no padding.
			if (FOutputCrypto.IsStreamCipher) {
				BlocksInUse = 0;
			}
			else {
				// Block ciphers always get 1 to BlockSize bytes of padding. With block size 8, 13
				// data bytes and a 20-byte MAC, 33 % 8 = 1, so 7 bytes are added; a total that is
				// already a multiple of 8 gets a full 8.
				BlocksInUse = FOutputCrypto.BlockSize - ((Size + MACSize) % FOutputCrypto.BlockSize);
			}

			SBUtils.__Global.SetLength(ref Block, BlocksInUse);

			long I;
			// Every padding byte holds BlocksInUse - 1, so the last byte gives the padding length
			// excluding itself; 7 padding bytes are each 6.
			for (I = 0; I <= BlocksInUse - 1; ++I) {
				Block[I] = (byte)(BlocksInUse - 1);
			}
			int TempSize;
			EncSize = 0;

			// Each call is given its input size plus one block as output room. TempSize comes back
			// as the number of bytes actually written and advances the write position.
			TempSize = Size + FOutputCrypto.BlockSize;
			FOutputCrypto.EncryptUpdate(Buffer, StartIndex, Size, ref EncBuffer, EncStartIndex, ref TempSize);
			EncSize += TempSize;

			TempSize = MACSize + FOutputCrypto.BlockSize;
			FOutputCrypto.EncryptUpdate(MAC, MACStartIndex, MACSize, ref EncBuffer, EncStartIndex + EncSize, ref TempSize);
			EncSize += TempSize;

			TempSize = BlocksInUse + FOutputCrypto.BlockSize;
			FOutputCrypto.EncryptUpdate(Block, 0, BlocksInUse, ref EncBuffer, EncStartIndex + EncSize, ref TempSize);
			EncSize += TempSize;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3Encrypt", EncBuffer, 0, EncSize);
			}
			SBUtils.__Global.ReleaseArray(ref Block);
		}

		/// <summary>
		/// Checks the MAC of a decrypted record from the client, laid out as content, then MAC,
		/// then (for block ciphers) padding ending in its length byte. Returns true on a match,
		/// false otherwise, and true for any digest other than MD5 or SHA-1.
		/// </summary>
		protected internal bool SSL3VerifyMAC(byte[] Buffer, int StartIndex, int Size, byte ContentType)
		{
			bool Result;
			var Self = this;
			byte[] OurMAC = null;
			int ResultSize, PadLength;
			byte[] ResultBuffer = null;

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "SSL3VerifyMAC", "Start");

			SBSSLCommon.TSBDigestAlgorithm CryptoAlgorithm;
			SBSSLCommon.TSBEncryptAlgorithm EncryptAlgorithm;
			// Digest and cipher follow the same suite choice as SSL3CalculateMAC, so both agree on
			// the MAC length and layout.
			if (FSecureHandshake) {
				CryptoAlgorithm = FSSL3SecureParams.PrevCipherSuite.DigestAlgorithm;
				EncryptAlgorithm = FSSL3SecureParams.PrevCipherSuite.EncryptAlgorithm;
			}
			else {
				CryptoAlgorithm = FSSL3SecureParams.CipherSuite.DigestAlgorithm;
				EncryptAlgorithm = FSSL3SecureParams.CipherSuite.EncryptAlgorithm;
			}

			SBUtils.__Global.SetLength(ref OurMAC, 20);

			// For block ciphers the last byte is the padding length. RC4 and NULL have no padding,
			// so PadLength is -1 and PadLength + 1 removes nothing.
			if ((EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaRC4) && (EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaNULL)) {
				if (Size >= 1) {
					PadLength = Buffer[StartIndex + Size - 1];
				}
				else {
					PadLength = 0;
				}
			}
			else {
				PadLength = -1;
			}

			switch (CryptoAlgorithm) {
				case SBSSLCommon.TSBDigestAlgorithm.daMD5 :

					ResultSize = 20;
					// If the MAC and padding cannot fit, a MAC is still computed over whatever
					// remains and compared with itself before returning false.
					if ((Size - 16 - (PadLength + 1)) < 0) {
						Self.SSL3CalculateMAC(Buffer, StartIndex, (int)(SBUtils.__Global.Max(Size - 16, 0)), ContentType, SBSSLServer.TSBEndPoint.epClient, ref OurMAC, 0, ref ResultSize);
						SBUtils.__Global.CompareMem(OurMAC, 0, OurMAC, 0, 16);
						Result = false;
					}
					else {
						Self.SSL3CalculateMAC(Buffer, StartIndex, Size - 16 - (PadLength + 1), ContentType, SBSSLServer.TSBEndPoint.epClient, ref OurMAC, 0, ref ResultSize);
						// The 16-byte MAC sent by the client sits directly after the content, and
						// ResultSize must show at least 16 computed bytes.
						Result = (ResultSize >= 16) && SBUtils.__Global.CompareMem(OurMAC, 0, Buffer, StartIndex + Size - 16 - (PadLength + 1), 16);
					}

				break;
				case SBSSLCommon.TSBDigestAlgorithm.daSHA :

					ResultSize = 20;
					// Content length is Size minus the MAC, the padding and its length byte. For
					// example, Size 64 with last byte 7 gives 64 - 20 - 8 = 36, with the MAC at
					// offset 36.
					if ((Size - 20 - (PadLength + 1)) < 0) {
						Self.SSL3CalculateMAC(Buffer, StartIndex, (int)(SBUtils.__Global.Max(Size - 20, 0)), ContentType, SBSSLServer.TSBEndPoint.epClient, ref OurMAC, 0, ref ResultSize);
						SBUtils.__Global.CompareMem(OurMAC, 0, OurMAC, 0, 20);
						Result = false;
					}
					else {
						Self.SSL3CalculateMAC(Buffer, StartIndex, Size - 20 - (PadLength + 1), ContentType, SBSSLServer.TSBEndPoint.epClient, ref OurMAC, 0, ref ResultSize);
						Result = (ResultSize >= 20) && SBUtils.__Global.CompareMem(OurMAC, 0, Buffer, StartIndex + Size - 20 - (PadLength + 1), 20);
					}
					break;
				default  :
					// Unrecognized digests are accepted without a check.
					Result = true;
					break;
			}

			SBUtils.__Global.ReleaseArray(ref OurMAC);
			SBUtils.__Global.ReleaseArray(ref ResultBuffer);

			return Result;
		}

		/// <summary>
		/// Looks up Index among the 46 entries of SSL3Suites and fills a suite record from the
		/// parallel property tables at that position. If Index is not found, the properties of
		/// entry 0 are used while Index keeps the value passed in. Third, key exchange bits, public
		/// key bits and group are zeroed.
		/// </summary>
		protected internal TSSLCipherSuite SSL3GetCipherSuite(int Index)
		{
			TSSLCipherSuite result = default(TSSLCipherSuite);
			int I;
			int Num = 0;
			for (I = 0; I <= 45; I++) {
				if (__Global.SSL3Suites[I] == Index) {
					Num = I;
					break;
				}
			}
			result.Index = (short)(Index);
			result.first = __Global.SSL3SuitesFirsts[Num];
			result.second = __Global.SSL3SuitesSeconds[Num];
			result.third = 0;
			result.Exportable = __Global.SSL3SuitesExportables[Num];
			result.EncryptAlgorithm = __Global.SSL3SuitesEncryptions[Num];
			result.DigestAlgorithm = __Global.SSL3SuitesDigests[Num];
			result.KeyExchangeAlgorithm = __Global.SSL3SuitesExchanges[Num];
			result.HashSize = (byte)(__Global.SSL3SuitesHashSizes[Num]);
			result.KeySize = (byte)(__Global.SSL3SuitesKeySizes[Num]);
			result.IVSize = (byte)(__Global.SSL3SuitesIVSizes[Num]);
			result.BlockSize = (byte)(__Global.SSL3SuitesIVSizes[Num]);
			result.SignatureAlgorithm = __Global.SSL3SuitesSignatures[Num];
			result.KeyExchangeBits = 0;
			result.PublicKeyBits = 0;
			result.KeyExchangeGroup = 0;
			return result;
		}

		/// <summary>
		/// Finds a suite by its two identifier bytes, matched against the first and second tables.
		/// Unlike the other overload, Index receives the table position, and an unmatched pair
		/// falls back to entry 0.
		/// </summary>
		protected internal TSSLCipherSuite SSL3GetCipherSuite(int Byte1, int Byte2)
		{
			TSSLCipherSuite result = default(TSSLCipherSuite);
			int I;
			int Num = 0;
			for (I = 0; I <= 45; I++) {
				if ((__Global.SSL3SuitesFirsts[I] == Byte1) && (__Global.SSL3SuitesSeconds[I] == Byte2)) {
					Num = I;
					break;
				}
			}
			result.Index = (short)(Num);
			result.first = __Global.SSL3SuitesFirsts[Num];
			result.second = __Global.SSL3SuitesSeconds[Num];
			result.third = 0;
			result.Exportable = __Global.SSL3SuitesExportables[Num];
			result.EncryptAlgorithm = __Global.SSL3SuitesEncryptions[Num];
			result.DigestAlgorithm = __Global.SSL3SuitesDigests[Num];
			result.KeyExchangeAlgorithm = __Global.SSL3SuitesExchanges[Num];
			result.HashSize = (byte)(__Global.SSL3SuitesHashSizes[Num]);
			result.KeySize = (byte)(__Global.SSL3SuitesKeySizes[Num]);
			result.IVSize = (byte)(__Global.SSL3SuitesIVSizes[Num]);
			result.BlockSize = (byte)(__Global.SSL3SuitesIVSizes[Num]);
			result.SignatureAlgorithm = __Global.SSL3SuitesSignatures[Num];
			result.KeyExchangeBits = 0;
			result.PublicKeyBits = 0;
			result.KeyExchangeGroup = 0;
			return result;
		}

		/// <summary>
		/// Queues an outgoing change-cipher-spec message into the current DTLS flight, then moves
		/// the server to its next epoch.
		/// </summary>
		protected internal void DTLSScheduleChangeCipherSpecMessage(byte[] Buffer, int StartIndex, int Size)
		{
			var Self = this;
			// When bit value 2 of Options is set, the handshake message sequence is written
			// big-endian into bytes 1 and 2 of Buffer before queuing; sequence 5 gives 00 05.
			if ((2 & Self.Options) == 2) {
				Buffer[1] = (byte)((FDTLSHandshakeMessageSeq >> 8) & 0xFF);
				Buffer[2] = (byte)((FDTLSHandshakeMessageSeq) & 0xFF);
			}
			// The item is created before FTLS1ServerEpoch is incremented, so it carries the epoch
			// in force before this change.
			FDTLSFlight.Add(new SBSSLCommon.TElDTLSFlightItem(SBSSLCommon.TSSL3ContentType.ctChangeCipherSpec, SBUtils.__Global.EmptyArray(), 0, 0, Buffer, StartIndex, Size, FTLS1ServerEpoch));
			// Next epoch
			FTLS1ServerEpoch++;
			// Sequence numbering restarts after the epoch changes.
			Self.DTLSResetSequenceNumber(true);
		}

		/// <summary>
		/// Heartbeat records are parsed by the TLS routine.
		/// </summary>
		protected internal void DTLSParseOnHeartbeatLayer(byte[] Buffer, int StartIndex, int Size)
		{
			var Self = this;
			Self.TLS1ParseOnHeartbeatLayer(Buffer, StartIndex, Size);
		}

		/// <summary>
		/// Handles a received change-cipher-spec. It saves the current packet window and starts a
		/// fresh one, appends a change-cipher-spec marker to the incoming flight, then tries to
		/// process that flight.
		/// </summary>
		protected internal void DTLSParseOnChangeCipherSpecLayer(byte[] Buffer, int StartIndex, int Len)
		{
			var Self = this;
			Self.DTLSSavePacketWindow();
			Self.DTLSResetPacketWindow();
			FDTLSIncomingFlight.Add(new SBSSLCommon.TElDTLSFlightItem(SBSSLCommon.TSSL3ContentType.ctChangeCipherSpec));
			Self.DTLSAttemptProcessFlight();
		}
	} // class TElSSLServer
} // namespace SBSSLServer
