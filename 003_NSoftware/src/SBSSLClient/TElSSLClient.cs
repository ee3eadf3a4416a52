/*
 * Runs the client side of an SSL 2.0 connection inside TElSSLClient. SSL2Initialize resets the
 * state and builds the offered cipher list through SSL2GetCipherSuites, and SSL2Negotiate then
 * sends either an SSL2-only hello or a combined hello. Each incoming record goes through
 * SSL2ParseOnRecordLayer, which strips the MAC and padding once encryption is active.
 * SSL2ParseRecord then dispatches each handshake message by its first byte and the current
 * FSSL2State. SSL2GenerateKeys uses MD5 to derive keys for each direction from the master key,
 * challenge and connection ID, and builds the ciphers that SSL2SendEncrypted uses; the client and
 * server sequence counters are shared between these methods.
 */
using System;
using System.Collections;

using SBUtils;
using SBConstants;

namespace SBSSLClient
{
	using TElSSLClass = SBSSLCommon.TElSSLClass; 

	public partial class TElSSLClient : TElSSLClass
	{
		/// <summary>
		/// Derives the client read and write keys from FSSL2MasterKey, FSSL2Challenge and
		/// FSSL2ConnectionID, and builds FOutputCrypto (write key, encryption) and FInputCrypto
		/// (read key, decryption) for the current cipher suite. Every key block is MD5(master key,
		/// one index byte, challenge, connection ID), where the index byte is 48, 49 or 50. The
		/// challenge and connection ID must already be set by the handshake before this runs.
		/// </summary>
		protected internal  void SSL2GenerateKeys()
		{
			SBHashFunction.TElHashFunction Hash = null;
			byte[] MasterKey = null;
			byte[] KeyBase = null;
			byte[] IV = null;

			try 
			{
				// Block ciphers get an 8-byte all-zero IV, and RC4 gets an empty one. Both
				// directions share this single IV array.
				if (FSSL2CurrentCipherSuite.EncryptAlgorithm != SBSSLCommon.TSBEncryptAlgorithm.eaRC4)
				{
					SBUtils.__Global.SetLength(ref IV, 8);
					SBUtils.__Global.FillChar(IV, (IV != null ? IV.Length : 0), 0, 0);
				}
				else
					IV = SBUtils.__Global.EmptyArray();

				// The factory is needed only to create the cipher instances and is freed in the
				// finally block below. The cipher instances outlive it.
				SBSymmetricCrypto.TElSymmetricCryptoFactory cf = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
				try {
					cf.CryptoProviderManager = FCryptoProviderManager;

                    switch (FSSL2CurrentCipherSuite.EncryptAlgorithm)
                    {
						// RC4, RC2 and IDEA take a whole MD5 output as each key: index byte 48
						// gives the read key and index byte 49 gives the write key, each sized to
						// the digest length.
						case SBSSLCommon.TSBEncryptAlgorithm.eaRC4:
						case SBSSLCommon.TSBEncryptAlgorithm.eaRC2:
						case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA:
							{
								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)48), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									// FreeAndNil takes an object by ref, so the hash goes through
									// an object variable and is cast back; after the call, Hash is
									// left null.
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SetLength(ref FSSL2ClientReadKey, (KeyBase != null ? KeyBase.Length : 0));
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientReadKey, 0, (KeyBase != null ? KeyBase.Length : 0));

								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)49), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SetLength(ref FSSL2ClientWriteKey, (KeyBase != null ? KeyBase.Length : 0));
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientWriteKey, 0, (KeyBase != null ? KeyBase.Length : 0));

								// The output side encrypts with the write key and the input side
								// decrypts with the read key; mixing these up would make every
								// record unreadable to the peer.
								FOutputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FOutputKeyMaterial.Key = FSSL2ClientWriteKey;
								FOutputKeyMaterial.IV = IV;
								FInputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FInputKeyMaterial.Key = FSSL2ClientReadKey;
								FInputKeyMaterial.IV = IV;
								// The numeric algorithm codes passed to CreateInstance select the
								// cipher. RC4 uses the default (stream) mode, and the block
								// ciphers use CBC.
								if (FSSL2CurrentCipherSuite.EncryptAlgorithm == SBSSLCommon.TSBEncryptAlgorithm.eaRC4)
								{
									FOutputCrypto = cf.CreateInstance(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
									FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
									FInputCrypto = cf.CreateInstance(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
									FInputCrypto.KeyMaterial = FInputKeyMaterial;
								} 
								else
								if (FSSL2CurrentCipherSuite.EncryptAlgorithm == SBSSLCommon.TSBEncryptAlgorithm.eaRC2)
								{
									FOutputCrypto = cf.CreateInstance(28676, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
									FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
									FInputCrypto = cf.CreateInstance(28676, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
									FInputCrypto.KeyMaterial = FInputKeyMaterial;
								} 
								else
								if (FSSL2CurrentCipherSuite.EncryptAlgorithm == SBSSLCommon.TSBEncryptAlgorithm.eaIDEA)
								{
									FOutputCrypto = cf.CreateInstance(28692, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
									FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
									FInputCrypto = cf.CreateInstance(28692, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
									FInputCrypto.KeyMaterial = FInputKeyMaterial;
								} 
								break;
							}
						// DES splits a single MD5 output: bytes 0..7 become the read key and bytes
						// 8..15 become the write key.
						case SBSSLCommon.TSBEncryptAlgorithm.eaDES:
							{
								SBUtils.__Global.SetLength(ref FSSL2ClientReadKey, 0x8 /* 8 */);
								SBUtils.__Global.SetLength(ref FSSL2ClientWriteKey, 0x8 /* 8 */);
								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)48), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientReadKey, 0, 8);
								SBUtils.__Global.SBMove(KeyBase, 8, FSSL2ClientWriteKey, 0, 8);

								FOutputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FOutputKeyMaterial.Key = FSSL2ClientWriteKey;
								FOutputKeyMaterial.IV = IV;
								FInputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FInputKeyMaterial.Key = FSSL2ClientReadKey;
								FInputKeyMaterial.IV = IV;
								FOutputCrypto = cf.CreateInstance(28674, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
								FInputCrypto = cf.CreateInstance(28674, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								FInputCrypto.KeyMaterial = FInputKeyMaterial;
								break;
							}
						// 3DES needs two 24-byte keys built from three MD5 outputs. Hash 48 fills
						// read key bytes 0..15. Hash 49 gives its bytes 0..7 to read key bytes
						// 16..23 and its bytes 8..15 to write key bytes 0..7. Hash 50 fills write
						// key bytes 8..23.
						case SBSSLCommon.TSBEncryptAlgorithm.ea3DES:
							{
								SBUtils.__Global.SetLength(ref FSSL2ClientReadKey, 0x18 /* 24 */);
								SBUtils.__Global.SetLength(ref FSSL2ClientWriteKey, 0x18 /* 24 */);
								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)48), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientReadKey, 0, 0x10 /* 16 */);
								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)49), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientReadKey, 0x10 /* 16 */, 8);
								SBUtils.__Global.SBMove(KeyBase, 8, FSSL2ClientWriteKey, 0, 8);
								Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5, (SBCryptoProv.TElCustomCryptoProvider)null);
								try {
									Hash.Update(FSSL2MasterKey, 0, (FSSL2MasterKey != null ? FSSL2MasterKey.Length : 0));
									Hash.Update(SBUtils.__Global.GetByteArrayFromByte((byte)50), 0, 1);
									Hash.Update(FSSL2Challenge, 0, (FSSL2Challenge != null ? FSSL2Challenge.Length : 0));
									Hash.Update(FSSL2ConnectionID, 0, (FSSL2ConnectionID != null ? FSSL2ConnectionID.Length : 0));
									KeyBase = Hash.Finish();
								} finally {
									object HashObj = Hash;
									SBUtils.__Global.FreeAndNil(ref HashObj); 
									Hash = (SBHashFunction.TElHashFunction)HashObj;
								}
								SBUtils.__Global.SBMove(KeyBase, 0, FSSL2ClientWriteKey, 0x8 /* 8 */, 0x10 /* 16 */);
								FOutputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FOutputKeyMaterial.Key = FSSL2ClientWriteKey;
								FOutputKeyMaterial.IV = IV;
								FInputKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
								FInputKeyMaterial.Key = FSSL2ClientReadKey;
								FInputKeyMaterial.IV = IV;
								FOutputCrypto = cf.CreateInstance(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								FOutputCrypto.KeyMaterial = FOutputKeyMaterial;
								FInputCrypto = cf.CreateInstance(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
								FInputCrypto.KeyMaterial = FInputKeyMaterial;
								break;
							}
                    }
				} finally {
                    object FactoryObj = cf;
					SBUtils.__Global.FreeAndNil(ref FactoryObj); 
					cf = (SBSymmetricCrypto.TElSymmetricCryptoFactory)FactoryObj;
				}
				// Padding is turned off because SSL2SendEncrypted pads the clear data to a whole
				// block itself. Incoming padding is removed using FSSL2PaddingLength.
				if (FOutputCrypto != null)
				{
					FOutputCrypto.InitializeEncryption();
					FOutputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				}

				if (FInputCrypto != null)
				{
					FInputCrypto.InitializeDecryption();
					FInputCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				}

				// Sequence counters restart once the keys are in place: the server count goes to 0
				// and the client count to 1. Both feed the MAC computation.
				FSSL2ServerSequenceNumber = 0;
				FSSL2ClientSequenceNumber = 0x1 /* 1 */;

			} finally {
				SBUtils.__Global.ReleaseArray(ref KeyBase);
				SBUtils.__Global.ReleaseArray(ref MasterKey);
				SBUtils.__Global.ReleaseArray(ref IV);
			}
		}

		/// <summary>
		/// Fills FSSL2ClientCipherSuites with the enabled SSL2 suites that the crypto provider
		/// supports, in the order set by TCipherSuiteSortFuncClass. Each entry is three bytes taken
		/// from the parallel SSL2SuitesFirsts/Seconds/Thirds tables at the suite's table index.
		/// </summary>
		protected internal  void SSL2GetCipherSuites()
		{
			TElSSLClient self = this;

			int count = 0;
			// The first pass counts the enabled suites among table entries 0..6 to size the array.
			// The provider check in the second pass can only shrink that count.
			for (int i = 0; i <= 0x6 /* High(SSL2Suites) */ ; ++i)
			{
				if (self.GetCipherSuite(__Global.SSL2Suites[i]))
					count++;
			}

			FSSL2ClientCipherSuites = new TSSL2CipherSuite[count];
			
			// With no suite enabled, the array stays empty and no sort list is created.
			if (count > 0)
			{
				SBLists.ArrayList sortList = new SBLists.ArrayList();
				try {
					for (int i = 0; i <= 0x6 /* High(SSL2Suites) */ ; ++i)
					{
						if (self.GetCipherSuite(__Global.SSL2Suites[i]))
						{
							if (IsCipherSuiteSupportedByCryptoProvider(__Global.SSL2SuitesEncryptions[i], SBSSLCommon.TSBDigestAlgorithm.daMD5, SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL, SBSSLCommon.TSBSignatureAlgorithm.saRSA))
							{
								// The helper keeps the table index i so that, after sorting, the
								// three code bytes can still be looked up in the parallel tables.
								TElCipherSuiteSortHelper helper = new TElCipherSuiteSortHelper(__Global.SSL2Suites[i], i, this);
								sortList.Add(helper);
							}
						}
					}

					sortList.Sort(new TCipherSuiteSortFuncClass());

					for (int i = 0; i <= sortList.Count - 1; ++i)
					{
						FSSL2ClientCipherSuites[i].First = __Global.SSL2SuitesFirsts[(sortList[i] as TElCipherSuiteSortHelper).FPrivateIndex];
						FSSL2ClientCipherSuites[i].Second = __Global.SSL2SuitesSeconds[(sortList[i] as TElCipherSuiteSortHelper).FPrivateIndex];
						FSSL2ClientCipherSuites[i].Third = __Global.SSL2SuitesThirds[(sortList[i] as TElCipherSuiteSortHelper).FPrivateIndex];
					}

					// The array is trimmed to the number of suites that passed the provider check.
					// For example, 5 enabled suites with 2 unsupported leave 3 entries.
					object suitesObj = FSSL2ClientCipherSuites;
					SBUtils.__Global.SetLength(ref suitesObj, sortList.Count); 
					FSSL2ClientCipherSuites = (SBSSLClient.TSSL2CipherSuite[])suitesObj;
				} finally {
					object listObj = sortList;
					SBUtils.__Global.FreeAndNil(ref listObj); 
					sortList = (SBLists.ArrayList)listObj;	
				}
			}	
		}

		/// <summary>
		/// Puts the client in its starting SSL 2.0 state: version 2.0, zeroed sequence counters,
		/// every handshake state machine idle, and a freshly built cipher list.
		/// </summary>
		protected internal  void SSL2Initialize()
		{
			TElSSLClient self = this;

			SBSSLConstants.TSSLVersion version;
			version.Major = 2;
			version.Minor = 0;
			self.FSSLVersion = version;

			FSSL2ClientSequenceNumber = 0;
			FSSL2ReceiveState = SBSSLCommon.TSBReceiveState.rsRecordHeaderWanted;
			FSSL2ServerSequenceNumber = 0;
			FSSL2State = SBSSLClient.TSSL2State.stAlone;
			FSSL3State = SBSSLClient.TSSL3State.st3Alone;
			FTLS1State = SBSSLClient.TSSL3State.st3Alone;
			self.SSL2GetCipherSuites();
			FByteBufferIndex = 0;
			// The receiver first waits for 2 bytes, which matches the two-byte record header
			// written by SSL2SendOnRecordLayer.
			FByteBufferNeeded = 0x2 /* 2 */;
			self.FVersion = 0x1 /* SSLv2 */;
			FKeyAvailable = false;
		}

		/// <summary>
		/// If FVersions has bit 0x2 or bit 0x4 set, the SSL3 and TLS1 cipher lists are prepared
		/// first, because the combined hello built by SSL23SendClientHello needs them. Otherwise
		/// only an SSL2 hello is sent.
		/// </summary>
		protected internal  void SSL2Negotiate()
		{
			TElSSLClient self = this;

			if ((self.FVersions & 0x6) != 0)
			{
				self.SSL3GetCipherSuites();
				self.TLS1GetCipherSuites();
				self.SSL23SendClientHello();
			}
			else
				self.SSL2SendClientHello();
		}

		/// <summary>
		/// Handles one received record body of Size bytes. The server sequence number goes up
		/// before parsing, so it counts every received record.
		/// </summary>
		protected internal  void SSL2ParseOnRecordLayer(byte[] Buffer, int Size)
		{
			TElSSLClient self = this;

			byte[] DecryptedBuffer = null;
			try {
				FSSL2ServerSequenceNumber++;
				// Until the server hello has been processed, records arrive in clear and are
				// parsed as they are.
				if (FSSL2State == TSSL2State.stClientHelloSent)
					self.SSL2ParseRecord(SBStrUtils.__Global.Copy(Buffer, 0, Size));
				else
				{
					// The record is decrypted in a copy; the leading HashSize bytes (the MAC) and
					// the trailing FSSL2PaddingLength bytes are then cut off. For example, Size 40
					// with HashSize 16 and no padding moves bytes 16..39 to 0..23 and leaves 24
					// bytes.
					DecryptedBuffer = SBStrUtils.__Global.Copy(Buffer, 0, Size);
					self.SSL2DecryptRecord(ref  DecryptedBuffer);
					int toCopy = Size - FSSL2CurrentCipherSuite.HashSize - FSSL2PaddingLength;
					SBUtils.__Global.SBMove(DecryptedBuffer, FSSL2CurrentCipherSuite.HashSize, DecryptedBuffer, 0, toCopy);
					SBUtils.__Global.SetLength(ref DecryptedBuffer, toCopy);

					self.SSL2ParseRecord(DecryptedBuffer);
				}

			} finally {
				SBUtils.__Global.ReleaseArray(ref DecryptedBuffer);
			}
		}

		/// <summary>
		/// Dispatches a handshake message by its type byte (Buffer[0]), and only while the
		/// connection is not yet in encrypted data transfer. Each type is accepted only in the
		/// states listed; otherwise an unexpected-message error is raised. Type 0 goes to
		/// SSL2ParseError, and other type values are ignored.
		/// </summary>
		protected internal  void SSL2ParseRecord(byte[] Buffer)
		{
			TElSSLClient self = this;

			if (FSSL2State != TSSL2State.stEncryptedDataTransfer)
				switch (Buffer[0]) {
					case (byte)4: case (byte)5: case (byte)6: case (byte)7: 
						if (Buffer[0] == (byte)7)
						{
							if ((FSSL2State == TSSL2State.stClientFinishedSent) || (FSSL2State == TSSL2State.stClientMasterKeySent))
								self.SSL2ParseRequestCertificate(Buffer);
							else
							if (FSSL2State != TSSL2State.stEncryptedDataTransfer)
								self.SSL2Error(SBSSLCommon.TSBAlertDescription.adUnexpectedMessage, false);
						}
						else
							switch (Buffer[0]) {
								case (byte)4: 
									if (FSSL2State == TSSL2State.stClientHelloSent)
										self.SSL2ParseServerHello(Buffer);
									else
										self.SSL2Error(SBSSLCommon.TSBAlertDescription.adUnexpectedMessage, false);
									break;
								case (byte)5: 
									if ((FSSL2State == TSSL2State.stServerVerifyReceived) || (FSSL2State == TSSL2State.stClientMasterKeySent))
										self.SSL2ParseServerVerify(Buffer);
									else
										self.SSL2Error(SBSSLCommon.TSBAlertDescription.adUnexpectedMessage, false);
									break;
								case (byte)6: 
									if ((FSSL2State == TSSL2State.stClientMasterKeySent) || (FSSL2State == TSSL2State.stClientFinishedSent))
										self.SSL2ParseServerFinished(Buffer);
									else
										self.SSL2Error(SBSSLCommon.TSBAlertDescription.adUnexpectedMessage, false);
									break;
							}
						break;
					case (byte)0: 
						self.SSL2ParseError(Buffer);
						break;
				}
		}

		/// <summary>
		/// Takes every byte after the type byte as the new session ID, then marks the connection
		/// active and reports it open. An empty buffer leaves FSSL2SessionID unchanged.
		/// </summary>
		protected internal  void SSL2ParseServerFinished(byte[] Buffer)
		{
			TElSSLClient self = this;

			if ((Buffer != null ? Buffer.Length : 0) > 0)
			{
				SBUtils.__Global.SetLength(ref FSSL2SessionID, (Buffer != null ? Buffer.Length : 0) - 1);
				if ((Buffer != null ? Buffer.Length : 0) > 0)
					SBUtils.__Global.SBMove(Buffer, 1, FSSL2SessionID, 0, (Buffer != null ? Buffer.Length : 0) - 1);	
			}
			FSSL2State = TSSL2State.stEncryptedDataTransfer;
			FActive = true;
			self.DoOpenConnectionInternal();
		}

		/// <summary>
		/// The server verify message must be the type byte followed by exactly the client
		/// challenge, so its length must be challenge length + 1 (for example, 17 bytes for a
		/// 16-byte challenge). Any mismatch is a handshake failure.
		/// </summary>
		protected internal  void SSL2ParseServerVerify(byte[] Buffer)
		{
			TElSSLClient self = this;

			if ((Buffer != null ? Buffer.Length : 0) != (FSSL2Challenge != null ? FSSL2Challenge.Length : 0) + 0x1  /* 1 */)
				self.SSL2Error(SBSSLCommon.TSBAlertDescription.adHandshakeFailure, false);
			else
			if (!SBUtils.__Global.CompareMem(Buffer, 0x1 /* 1 */, FSSL2Challenge, 0))
				self.SSL2Error(SBSSLCommon.TSBAlertDescription.adHandshakeFailure, false);
			else
			if (!FRenegotiating)
				self.SSL2SendClientFinish();
		}

		/// <summary>
		/// Stores the bytes from index 2 onward as the certificate challenge, marks client
		/// authentication as requested, and then gathers a client certificate chain from one of
		/// three sources before sending it.
		/// </summary>
		protected internal  void SSL2ParseRequestCertificate(byte[] Buffer)
		{
			TElSSLClient self = this;

			byte[] Pk = null;
			byte[] CertData = null;
			try {
				int Len = (Buffer != null ? Buffer.Length : 0);
				if (Buffer[1] != (byte)1)
					self.SSL2SendAlert(SBSSLCommon.TSBAlertDescription.adHandshakeFailure);

				SBUtils.__Global.SetLength(ref FSSL2CertificateChallengeData, Len - 2);
				SBUtils.__Global.SBMove(Buffer, 2, FSSL2CertificateChallengeData, 0, Len - 2);

				FCertificateRequestReceived = true;

				FConnectionInfo.ClientAuthRequested = true;

				// FClientCertStorage has priority; RequestCertificateChain is used only when the
				// storage is empty or absent and FOnCertificateNeededEx is set. If neither yields
				// a certificate, the connection is closed with a no-certificate error.
				if (((FClientCertStorage != null) && (FClientCertStorage.Count > 0)) || (FOnCertificateNeededEx != null))
				{
					if ((FClientCertStorage != null) && (FClientCertStorage.Count > 0))
						self.CopyClientCertificates(); else
						self.RequestCertificateChain();
					if (FClientCertificates.Count > 0)
						self.SSL2SendClientCertificate();
					else
					{
						self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adNoCertificate), true, false);
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
					}

				}
				else
				{
					// The last source gets two 4096-byte buffers, and DoCertificateNeeded reports
					// the used lengths through PkLen and CertDataLen. A zero or negative length
					// means nothing was supplied.
					int PkLen = 4096;
					int CertDataLen = 4096;
					SBUtils.__Global.SetLength(ref Pk, PkLen);
					SBUtils.__Global.SetLength(ref CertData, CertDataLen);

					DoCertificateNeeded(ref Pk, ref PkLen, ref CertData, ref CertDataLen, TClientCertificateType.ccRSA);
					if ((PkLen <= 0) || (CertDataLen <= 0))
					{
						self.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adBadCertificate), true, false);
						DoCloseConnection(SBUtils.TSBCloseReason.crError);
					}
					else
					{
						SBX509.TElX509Certificate x509 = new SBX509.TElX509Certificate(null);
						x509.LoadFromBuffer(Pk);
						x509.LoadKeyFromBuffer(CertData);
						FClientCertificates.Add(x509, true);
						self.SSL2SendClientCertificate();
					}

				}

			} finally {
				SBUtils.__Global.ReleaseArray(ref Pk);
				SBUtils.__Global.ReleaseArray(ref CertData);
			}
		}

		/// <summary>
		/// Sends Size bytes of Buffer from StartIndex as one encrypted record. The clear data is
		/// padded to the cipher block with random bytes, the MAC is computed over the padded data,
		/// and MAC and data are encrypted back to back so that the cipher state runs across both.
		/// </summary>
		protected internal  void SSL2SendEncrypted(byte[] Buffer, int StartIndex, int Size)
		{
			TElSSLClient self = this;

			int X;
			byte[] ClearData = null;
			uint PadLen;
			byte[] TempData = null;
			byte[] MAC = null;

			try {
				// A block cipher always adds between 1 and BlockSize bytes: with block size 8,
				// Size 13 gets 3 pad bytes and Size 16 gets a full block of 8.
				if (FOutputCrypto.IsStreamCipher)
					PadLen = 0;
				else
					PadLen = (uint)(FOutputCrypto.BlockSize - Size % FOutputCrypto.BlockSize);

				SBUtils.__Global.SetLength(ref ClearData, Size + (int)PadLen);
				SBUtils.__Global.SBMove(Buffer, StartIndex, ClearData, 0, Size);
				SBRandom.__Global.SBRndGenerate(ClearData, Size, (int)PadLen);
				Size += (int)PadLen;
				X = 16;
				SBUtils.__Global.SetLength(ref TempData, 16);

				//calculate MAC
				self.SSL2CalcMACData(ClearData, 0, Size, TSSL2SequenceNumberOwner.snClient, ref TempData);
				X = (TempData != null ? TempData.Length : 0);
				SBUtils.__Global.SetLength(ref MAC, X + Size);
				// encrypt 
				FOutputCrypto.EncryptUpdate(TempData, 0, X, ref  MAC, 0, ref  X);
				FOutputCrypto.EncryptUpdate(ClearData, 0, Size, ref  MAC, X, ref  Size);
				//send it
				if (PadLen != 0)
					self.SSL2SendOnRecordLayer(SBUtils.__Global.CloneArray(MAC, 0, X), SBUtils.__Global.CloneArray(MAC, X, Size), SBUtils.__Global.EmptyArray(), (byte)PadLen);
				else
					self.SSL2SendOnRecordLayer(SBUtils.__Global.CloneArray(MAC, 0, X), SBUtils.__Global.CloneArray(MAC, X, Size));
			} finally {
				SBUtils.__Global.ReleaseArray(ref ClearData);
				SBUtils.__Global.ReleaseArray(ref TempData);
				SBUtils.__Global.ReleaseArray(ref MAC);
			}
		}

		/// <summary>
		/// Writes a two-byte header and then both buffers. The total length is kept in 15 bits, and
		/// the high bit of the first byte is always set. For example, 300 bytes gives header bytes
		/// 0x81 and 0x2C.
		/// </summary>
		protected internal  void SSL2SendOnRecordLayer(byte[] Buffer1, byte[] Buffer2)
		{
			byte[] Header = null;
			int BufferLen;

			try {
				BufferLen = (Buffer1 != null ? Buffer1.Length : 0) + (Buffer2 != null ? Buffer2.Length : 0);
				// Every record sent through here advances the client sequence number, whether it
				// is encrypted or not.
				FSSL2ClientSequenceNumber++;
				SBUtils.__Global.SetLength(ref Header, 2);
				Header[0] = (byte)(BufferLen >> 8 & 0x7F | 0x80);
				Header[1] = (byte)(BufferLen & 0xFF);
				DoSend(Header);
				DoSend(Buffer1);
				DoSend(Buffer2);
			} finally {
				SBUtils.__Global.ReleaseArray(ref Header);
			}
		}
	}

}
