/*
 * Builds and writes the client's outgoing SSL 2.0 and SSL 3.0 messages: the SSL 2.0 client hello,
 * master key, certificate, finished and error messages, and the SSL 3.0 record, handshake,
 * change-cipher-spec and alert framing. Most senders assemble the message in the shared
 * FOutBuffer, leaving room for the record header at the front (2 bytes for SSL 2.0 plain records,
 * 5 for SSL 3.0, plus 4 more for a handshake header), then hand it to a record-layer sender that
 * writes through DoSend, or to an encrypted sender. The SSL 2.0 hello, master key and finished
 * senders set FSSL2State before sending, and every record sender here bumps the client sequence
 * counter. SSL3Init resets SSL 3.0 counters, states and receive buffers, and SSL3Negotiate picks
 * the TLS or SSL 3.0 hello from the same version bit that SSL3Init checks.
 */
using System;

using SBUtils;
using SBConstants;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBX509;
using SBRandom;
using SBSSLCommon;
using SBSSLConstants;
using SBCustomCertStorage;
using SBCryptoProv;
using SBCustomCrypto;
using SBBaseClasses;
using SBPrivateKeyStorage;

namespace SBSSLClient
{

	public partial class TElSSLClient : SBSSLCommon.TElSSLClass
	{
		/// <summary>
		/// Sends an SSL 2.0 record with a three-byte header (top bit clear, third byte the padding
		/// count), followed by up to three byte arrays sent one after another without being joined
		/// first. The length counts only arguments that are byte arrays; a null argument adds
		/// nothing and is skipped when sending.
		/// </summary>
		protected internal void SSL2SendOnRecordLayer(object Buffer1, object Buffer2, object Buffer3, byte Padding)
		{
			byte[] TempBuffer = null;
			try
			{
				int Len = 0;
				if (Buffer1 != null)
				{
					Len = Len + ((Buffer1 is byte[]) ? (((byte[])(
						Buffer1))?.Length ?? 0) : 0);
				}
				if (Buffer2 != null)
				{
					Len = Len + ((Buffer2 is byte[]) ? (((byte[])(
						Buffer2))?.Length ?? 0) : 0);
				}
				if (Buffer3 != null)
				{
					Len = Len + ((Buffer3 is byte[]) ? (((byte[])(
						Buffer3))?.Length ?? 0) : 0);
				}

				// SSL2 client connection
				FSSL2ClientSequenceNumber++;
				// The header goes out in its own DoSend call, then each body part; its length
				// covers all parts, so they form one record. Example: parts of 10 and 6 bytes with
				// padding 6 give the header bytes 0x00, 0x10, 0x06.
				SBUtils.__Global.SetLength(ref TempBuffer, 3);
				TempBuffer[0] = (byte)((Len >> 8) & 0x7f);
				TempBuffer[1] = (byte)(Len & 0xff);
				TempBuffer[2] = Padding;
				DoSend(TempBuffer);
				if (Buffer1 != null)
				{
					DoSend(Buffer1 as byte[]);
				}
				if (Buffer2 != null)
				{
					DoSend(Buffer2 as byte[]);
				}
				if (Buffer3 != null)
				{
					DoSend(Buffer3 as byte[]);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TempBuffer);
			}
		}

		/// <summary>
		/// Sends an SSL 2.0 record with a two-byte header written into FOutBuffer, whose body must
		/// already sit at offset 2 with length Size. Bit 128 marks the header form without padding,
		/// and Size is limited to 15 bits. Example: Size 34 gives 0x80 0x22, and 36 bytes are sent.
		/// </summary>
		protected internal void SSL2SendOnRecordLayer(int Size)
		{
			FOutBuffer[0] = (byte)(128 | ((Size >> 8) & 0x7f));
			FOutBuffer[1] = (byte)(Size & 0xff);
			FSSL2ClientSequenceNumber++;
			DoSend(FOutBuffer, 0, Size + 2);
		}

		/// <summary>
		/// Builds the client finished message (type byte 3 followed by the connection ID) at
		/// FOutBuffer offset 0, leaving no room for a header, and passes it to SSL2SendEncrypted. A
		/// null connection ID sends the type byte alone.
		/// </summary>
		protected internal void SSL2SendClientFinish()
		{
			TElSSLClient This = this;
			FSSL2State = TSSL2State.stClientFinishedSent;
			FOutBuffer[0] = 3;
			SBUtils.__Global.SBMove(FSSL2ConnectionID, 0, FOutBuffer, 1, (FSSL2ConnectionID != null) ? (((System.Array)(
				FSSL2ConnectionID))?.Length ?? 0) : 0);
			This.SSL2SendEncrypted(FOutBuffer, 0, ((FSSL2ConnectionID != null) ? ((((System.Array)(
				FSSL2ConnectionID))?.Length ?? 0)) : 0) + 1);
		}

		/// <summary>
		/// Lays out the SSL 2.0 client hello body from FOutBuffer[2]: type 1, version bytes 0 and
		/// 2, cipher spec length, session ID length, challenge length 16, then the cipher triples,
		/// the session ID and the challenge.
		/// </summary>
		protected internal void SSL2SendClientHello()
		{
			TElSSLClient This = this;
			int IdLen = 0;
			int i = 0;
			FOutBuffer[2] = 1;
			FOutBuffer[3] = 0;
			FOutBuffer[4] = 2;
			// Each cipher kind takes three bytes, so the length is the count times three. With no
			// cipher suites it is zero and the copy loop below writes nothing.
			int CSLen = ((FSSL2ClientCipherSuites != null) ? (((System.Array)(
				FSSL2ClientCipherSuites))?.Length ?? 0) : 0) * 3;
			FOutBuffer[5] = (byte)((CSLen >> 8) & 0xff);
			FOutBuffer[6] = (byte)(CSLen & 0xff);
			// A cached session ID is offered only when renegotiating. Otherwise its length is
			// written as zero and nothing is copied.
			if (FRenegotiating)
			{
				IdLen = (FSSL2SessionID != null) ? (((System.Array)(
					FSSL2SessionID))?.Length ?? 0) : 0;
				FOutBuffer[7] = (byte)((IdLen >> 8) & 0xff);
				FOutBuffer[8] = (byte)(IdLen & 0xff);
			}
			else
			{
				IdLen = 0;
				FOutBuffer[7] = 0;
				FOutBuffer[8] = 0;
			}
			FOutBuffer[9] = 0;
			FOutBuffer[10] = 16;
			// The pre-check plus the incremented bound make the do-while run i from 0 to count-1
			// and skip it entirely for an empty list. The same pattern is used for the session ID
			// and the challenge.
			i = 0;
			int cs_ubound_2 = ((FSSL2ClientCipherSuites != null) ? (((System.Array)(
				FSSL2ClientCipherSuites))?.Length ?? 0) : 0) - 1;
			if (i <= cs_ubound_2)
			{
				cs_ubound_2++;
				do
				{
					FOutBuffer[i * 3 + 11] = FSSL2ClientCipherSuites[i].First;
					FOutBuffer[i * 3 + 12] = FSSL2ClientCipherSuites[i].Second;
					FOutBuffer[i * 3 + 13] = FSSL2ClientCipherSuites[i].Third;
					i++;
				} while (i != cs_ubound_2);
			}
			if (FRenegotiating)
			{
				cs_ubound_2 = IdLen - 1;
				i = 0;
				if (i <= cs_ubound_2)
				{
					cs_ubound_2++;
					do
					{
						// The session ID starts right after the cipher specs, at offset 11+CSLen.
						FOutBuffer[CSLen + 11 + i] = FSSL2SessionID[i];
						i++;
					} while (i != cs_ubound_2);
				}
			}
			// The 16-byte challenge is kept in FSSL2Challenge, not only copied into the message,
			// so it can be read again after this hello is sent.
			SBUtils.__Global.SetLength(ref FSSL2Challenge, 16);
			cs_ubound_2 = 16;
			i = 1;
			if (i <= cs_ubound_2)
			{
				cs_ubound_2++;
				do
				{
					FSSL2Challenge[i - 1 + (0)] = (byte)(SBRandom.__Global.SBRndGenerate(256));
					i++;
				} while (i != cs_ubound_2);
			}
			SBUtils.__Global.SBMove(FSSL2Challenge, 0, FOutBuffer, CSLen + 11 + IdLen, 16);
			FSSL2State = TSSL2State.stClientHelloSent;
			// The body is 9 fixed bytes plus CSLen, IdLen and the 16 challenge bytes, hence
			// CSLen+25+IdLen. Example: 3 suites and no session ID give 9+9+16 = 34.
			This.SSL2SendOnRecordLayer(CSLen + 25 + IdLen);
		}

		/// <summary>
		/// Sizes a master key for the current cipher, fills it with random bytes, derives the
		/// session keys, RSA-encrypts the secret part with FRSAParams and sends the client master
		/// key message. A failure in key derivation or encryption that the default handler does not
		/// rethrow sends a handshake-failure alert, reports the error and closes the connection
		/// instead.
		/// </summary>
		protected internal void SSL2SendClientMasterKey()
		{
			TElSSLClient This = this;
			int MasterKeyKeyOffset = 0;
			int MasterKeyStringCount = 0;
			int MasterKeyLength = 0;
			int MessageOffset = 0;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto Encryptor = default(SBPublicKeyCrypto.TElRSAPublicKeyCrypto);
			byte[] ClearKey = null;
			try
			{
				int i = 0;
				// Clear master key
				if ((FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaRC4) || (FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaRC2) || (FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaIDEA))
				{
					SBUtils.__Global.SetLength(ref FSSL2MasterKey, 16);
				}
				else
				{
					if ((FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaDES))
					{
						SBUtils.__Global.SetLength(ref FSSL2MasterKey, 8);
					}
					else
					{
						if ((FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.ea3DES))
						{
							SBUtils.__Global.SetLength(ref FSSL2MasterKey, 24);
						}
					}
				}
				// The lengths are 16 bytes for RC4, RC2 and IDEA, 8 for DES and 24 for 3DES. Any
				// other algorithm leaves FSSL2MasterKey at its current length.
				int _in_2 = ((FSSL2MasterKey != null) ? (((System.Array)(
					FSSL2MasterKey))?.Length ?? 0) : 0);
				for (i = 1; i <= _in_2; i++)
				{
					// Each random value is shifted up by one before it is stored.
					FSSL2MasterKey[i - 1 + (0)] = (byte)((uint)(SBRandom.__Global.SBRndGenerate(254)) + 1);
				}
				try
				{
					// Keys are derived before encryption, so a derivation failure stops the
					// handshake before anything is sent.
					This.SSL2GenerateKeys();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, This.InternalObjectID))
						throw;
					This.SSL2SendAlert(TSBAlertDescription.adHandshakeFailure);
					This.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
					DoCloseConnection(TSBCloseReason.crError);
					return;
				}
				// Non-export suites encrypt the whole key and send no clear part. Export suites
				// send the first 11 bytes in clear and encrypt the 5 bytes starting at key length
				// minus 5, held in MasterKeyStringCount. Example: a 16-byte key sends bytes 0..10
				// in clear and encrypts bytes 11..15.
				if (!FSSL2CurrentCipherSuite.Exportable)
				{
					MasterKeyKeyOffset = 0;
					MasterKeyStringCount = 0;
					MasterKeyLength = ((FSSL2MasterKey != null) ? (((System.Array)(
						FSSL2MasterKey))?.Length ?? 0) : 0);
				}
				else
				{
					MasterKeyKeyOffset = 11;
					MasterKeyStringCount = (((FSSL2MasterKey != null) ? (((System.Array)(
						FSSL2MasterKey))?.Length ?? 0) : 0) - 4) - 1;
					MasterKeyLength = 5;
				}
				try
				{
					Encryptor = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
					try
					{
						Encryptor.KeyMaterial = FRSAParams;
						Encryptor.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						// The first Encrypt call starts with an output size of zero and is used to
						// learn the needed length in i. ClearKey is then sized to i and Encrypt
						// runs again to fill it, and i keeps the encrypted length for the fields
						// below.
						i = 0;
						Encryptor.Encrypt(FSSL2MasterKey, MasterKeyStringCount, MasterKeyLength, ref ClearKey, 0, ref i);
						SBUtils.__Global.SetLength(ref ClearKey, i);
						Encryptor.Encrypt(FSSL2MasterKey, MasterKeyStringCount, MasterKeyLength, ref ClearKey, 0, ref i);
					}
					finally
					{
						object TempObj = Encryptor;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Encryptor = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, This.InternalObjectID))
						throw;
					This.SSL2SendAlert(TSBAlertDescription.adHandshakeFailure);
					This.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
					DoCloseConnection(TSBCloseReason.crError);
					return;
				}
				// Lays out the client master key body from FOutBuffer[2]: type 2, the first server
				// cipher kind, the clear key length, the encrypted key length, the key argument
				// length, then the clear key bytes, the encrypted key and the key argument.
				FOutBuffer[2] = 2;
				FOutBuffer[3] = FSSL2ServerCipherSuites[0].First;
				FOutBuffer[4] = FSSL2ServerCipherSuites[0].Second;
				FOutBuffer[5] = FSSL2ServerCipherSuites[0].Third;
				FOutBuffer[6] = (byte)((MasterKeyKeyOffset) >> 8);
				FOutBuffer[7] = (byte)((MasterKeyKeyOffset) & 0xff);
				FOutBuffer[8] = (byte)((i) >> 8);
				FOutBuffer[9] = (byte)((i) & 0xff);
				// MasterKeyStringCount is reused here as the key argument length: 8 bytes of
				// FSSL2InitVector for DES, 3DES, IDEA and RC2, and none otherwise.
				if (FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaDES || FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.ea3DES || FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaIDEA || FSSL2CurrentCipherSuite.EncryptAlgorithm == TSBEncryptAlgorithm.eaRC2)
				{
					MasterKeyStringCount = 8;
				}
				else
				{
					MasterKeyStringCount = 0;
				}
				FOutBuffer[10] = (byte)((MasterKeyStringCount) >> 8);
				FOutBuffer[11] = (byte)((MasterKeyStringCount) & 0xff);
				SBUtils.__Global.SBMove(FSSL2MasterKey, 0, FOutBuffer, 12, MasterKeyKeyOffset);
				MessageOffset = MasterKeyKeyOffset + 12;
				SBUtils.__Global.SBMove(ClearKey, 0, FOutBuffer, MessageOffset, i);
				MessageOffset = MessageOffset + i;
				if (MasterKeyStringCount > 0)
				{
					SBUtils.__Global.SBMove(FSSL2InitVector, 0, FOutBuffer, i + MasterKeyKeyOffset + 12, MasterKeyStringCount);
				}
				FSSL2State = TSSL2State.stClientMasterKeySent;
				// MessageOffset counts from the start of FOutBuffer, so the two header bytes are
				// subtracted. Example: non-export RC4 with a 64-byte encrypted key gives 12+0+64-2
				// = 74.
				This.SSL2SendOnRecordLayer(MessageOffset - 2 + MasterKeyStringCount);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ClearKey);
			}
		}

		/// <summary>
		/// Builds the SSL 2.0 client certificate message. It takes an MD5 digest over the client
		/// read key, the client write key, the certificate challenge data and the server
		/// certificate, signs it with the first entry of FClientCertificates, and sends the
		/// certificate and signature encrypted.
		/// </summary>
		protected internal void SSL2SendClientCertificate()
		{
			TElSSLClient This = this;
			int DataToSignLen = 0;
			int SignatureLength = 0;
			byte[] DataToSign = default(byte[]);
			byte[] Mac = default(byte[]);
			byte[] Signature = null;
			try
			{
				DataToSign = SBUtils.__Global.SBConcatArrays(FSSL2ClientReadKey, FSSL2ClientWriteKey);
				DataToSignLen = (DataToSign != null) ? (((System.Array)(
					DataToSign))?.Length ?? 0) : 0;
				// The joined keys are extended in place. A null challenge or server certificate
				// contributes zero bytes.
				SBUtils.__Global.SetLength(ref DataToSign, DataToSignLen + ((FSSL2CertificateChallengeData != null) ? (((System.Array)(
					FSSL2CertificateChallengeData))?.Length ?? 0) : 0) + ((FSSL2ServerCertificate != null) ? (((System.Array)(
						FSSL2ServerCertificate))?.Length ?? 0) : 0));
				SBUtils.__Global.SBMove(FSSL2CertificateChallengeData, 0, DataToSign, DataToSignLen + 0, (FSSL2CertificateChallengeData != null) ? (((System.Array)(
					FSSL2CertificateChallengeData))?.Length ?? 0) : 0);
				SBUtils.__Global.SBMove(FSSL2ServerCertificate, 0, DataToSign, DataToSignLen + ((FSSL2CertificateChallengeData != null) ? (((System.Array)(
					FSSL2CertificateChallengeData))?.Length ?? 0) : 0) + 0, (FSSL2ServerCertificate != null) ? (((System.Array)(
						FSSL2ServerCertificate))?.Length ?? 0) : 0);
				// Calculate hash of secret
				// Get hash
				SBHashFunction.TElHashFunction HashFunction = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_MD5);
				try
				{
					HashFunction.Update(DataToSign, 0, (DataToSign != null) ? (((System.Array)(
						DataToSign))?.Length ?? 0) : 0);
					Mac = HashFunction.Finish();
				}
				finally
				{
					object TempObj = HashFunction;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					HashFunction = (SBHashFunction.TElHashFunction)TempObj;
				}
				SBX509.TElX509Certificate Cert = FClientCertificates[0];
				SBPublicKeyCrypto.TElRSAKeyMaterial KeyMaterial;
				try
				{
					KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial();
					try
					{
						KeyMaterial.Assign(Cert.KeyMaterial);
						// The engine is set up to sign a precomputed MD5 digest with PKCS#1
						// padding and an algorithm prefix, using a copy of the certificate's key
						// material.
						SBPublicKeyCrypto.TElRSAPublicKeyCrypto SignEngine = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION);
						try
						{
							SignEngine.KeyMaterial = KeyMaterial;
							SignEngine.InputIsHash = true;
							SignEngine.UseAlgorithmPrefix = true;
							SignEngine.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
							// Signing happens locally unless a remote certificate index is set and
							// an OnRemoteSign handler exists. In that case SignRemote produces the
							// signature, and a result longer than 8064 bytes raises an internal
							// exception.
							if (FRemoteSigningParams.CertificateIndex < 0 || FOnRemoteSign == null)
							{
								SignatureLength = 0;
								// This uses the same size query as for the master key: the first
								// call learns the length, the second fills the signature, and the
								// array is then trimmed to the final length.
								SignEngine.SignDetached(Mac, 0, (Mac != null) ? (((System.Array)(
									Mac))?.Length ?? 0) : 0, ref Signature, 0, ref SignatureLength);
								SBUtils.__Global.SetLength(ref Signature, SignatureLength);
								SignEngine.SignDetached(Mac, 0, (Mac != null) ? (((System.Array)(
									Mac))?.Length ?? 0) : 0, ref Signature, 0, ref SignatureLength);
								SBUtils.__Global.SetLength(ref Signature, SignatureLength);
							}
							else
							{
								Signature = This.SignRemote(KeyMaterial, SignEngine, Mac);
								if (((Signature != null) ? (((System.Array)(
									Signature))?.Length ?? 0) : 0) > 8064)
								{
									This.RaiseInternalException();
								}
								SignatureLength = (Signature != null) ? (((System.Array)(
									Signature))?.Length ?? 0) : 0;
							}
						}
						finally
						{
							object TempObj = SignEngine;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							SignEngine = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)TempObj;
						}
					}
					finally
					{
						object TempObj = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						KeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)TempObj;
					}
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, This.InternalObjectID))
						throw;
					// If the handler does not rethrow, the message is still built, with
					// SignatureLength set to zero.
					SignatureLength = 0;
				}
				// The certificate is cut short if needed so that certificate plus signature stays
				// within 65530 bytes. This keeps both 16-bit length fields and the body in range.
				int CertDataLength = (int)(SBUtils.__Global.Min((Cert.CertificateSize), (long)(65530 - ((Signature != null) ? (((System.Array)(
					Signature))?.Length ?? 0) : 0))));
				// The body starts at offset 0 for SSL2SendEncrypted: type 8, certificate type 1,
				// certificate length, response length, then the certificate and the signature.
				FOutBuffer[0] = 8;
				FOutBuffer[1] = 1;
				FOutBuffer[2] = (byte)((CertDataLength) >> 8);
				FOutBuffer[3] = (byte)((CertDataLength) & 0xff);
				FOutBuffer[4] = (byte)((SignatureLength) >> 8);
				FOutBuffer[5] = (byte)((SignatureLength) & 0xff);
				SBUtils.__Global.SBMove(Cert.CertificateBinary, 0, FOutBuffer, 6, CertDataLength);
				SBUtils.__Global.SBMove(Signature, 0, FOutBuffer, 6 + CertDataLength, (Signature != null) ? (((System.Array)(
					Signature))?.Length ?? 0) : 0);
				This.SSL2SendEncrypted(FOutBuffer, 0, 6 + CertDataLength + ((Signature != null) ? (((System.Array)(
					Signature))?.Length ?? 0) : 0));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DataToSign);
				SBUtils.__Global.ReleaseArray(ref Mac);
				SBUtils.__Global.ReleaseArray(ref Signature);
			}
		}
		/// <summary>
		/// Maps an alert description to a two-byte SSL 2.0 error message: first byte 0, second byte
		/// the error code. Several descriptions share a code (for example, bad MAC and handshake
		/// failure both give 1), and any description not listed gives 0.
		/// </summary>
		protected internal void SSL2SendAlert(SBSSLCommon.TSBAlertDescription AlertDescription)
		{
			TElSSLClient This = this;
			byte[] Buff = new byte[]{
				0,
				0
			};
			switch(AlertDescription)
			{
				case TSBAlertDescription.adUnexpectedMessage:
				case TSBAlertDescription.adBadRecordMac:
				case TSBAlertDescription.adDecryptionFailed:
				case TSBAlertDescription.adHandshakeFailure:
					Buff[1] = 1;
					break;
				case TSBAlertDescription.adNoCertificate:
					Buff[1] = 2;
					break;
				case TSBAlertDescription.adBadCertificate:
				case TSBAlertDescription.adCertificateExpired:
				case TSBAlertDescription.adCertificateUnknown:
					Buff[1] = 4;
					break;
				case TSBAlertDescription.adUnsupportedCertificate:
					Buff[1] = 6;
					break;
				case TSBAlertDescription.adInsufficientSecurity:
					Buff[1] = 71;
					break;
				default:
					Buff[1] = 0;
					break;
			}
			// In encrypted data transfer the error goes through SSL2SendEncrypted; in any other
			// state it is sent as a plain record.
			if (FSSL2State == TSSL2State.stEncryptedDataTransfer)
			{
				This.SSL2SendEncrypted(Buff, 0, 2);
			}
			else
			{
				This.SSL2SendOnRecordLayer(Buff, SBUtils.__Global.EmptyArray());
			}
		}
		/// <summary>
		/// Prepares the client for an SSL 3.0 or TLS handshake. It sets version 3.0, loads the SSL
		/// 3.0 cipher suites, adds the TLS 1 suites when bit value 4 of FVersions is set, and
		/// resets both handshake states to st3Alone.
		/// </summary>
		protected internal void SSL3Init()
		{
			TElSSLClient This = this;
			SBSSLConstants.TSSLVersion Version = new SBSSLConstants.TSSLVersion();
			Version.Major = ((byte)(3));
			Version.Minor = ((byte)(0));
			This.FSSLVersion = Version;

			This.SSL3GetCipherSuites();
			if ((This.FVersions & 4) == 4)
			{
				This.TLS1GetCipherSuites();
			}
			FSSL3State = TSSL3State.st3Alone;
			FTLS1State = TSSL3State.st3Alone;
			FSSL3ClientSeqNum = 0; //client seq no.
			FSSL3ServerSeqNum = 0; //server seq no.
			FByteHandshakeBufferIndex = 0; // Init the indexes
			FHandshakeBufferToSecretIndex = 0;
			FHandshakeBufferCHSHIndex = 0;
			FByteBufferIndex = 0;
			// The receiver first waits for 5 bytes, the size of the SSL 3.0 record header that
			// SSL3SendOnRecordLayer writes.
			FByteBufferNeeded = 5;
			FSSL3ReceiveState = SBSSLCommon.TSBReceiveState.rsRecordHeaderWanted;
			This.FVersion = 2; //Version of connection, start from SSL2
			FKeyAvailable = false;
		}

		protected internal void SSL3DeInit()
		{
			TElSSLClient This = this;
			/* Send an alert_close_notify */
			FSessionClosed = true;
			This.SSL3SendAlert(SBSSLCommon.TSBAlertLevel.alWarning, SBSSLCommon.TSBAlertDescription.adCloseNotify);
		}

		protected internal void SSL3Negotiate()
		{
			TElSSLClient This = this;
			// Bit value 4 of FVersions, the same test SSL3Init uses to add the TLS 1 suites,
			// selects the TLS hello. Otherwise an SSL 3.0 hello is sent.
			if ((This.FVersions & 4) == 4) 
				This.SSL3TLS1SendClientHello();
			else
			{
				This.SSL3SendClientHello();
			}
		}
		/// <summary>
		/// Frames one SSL 3.0 record: the payload is copied to FOutBuffer[5], and a 5-byte header
		/// (content type, version 3.0, 16-bit length) is written in front. Callers may pass
		/// FOutBuffer itself with StartIndex 5, as the alert and change-cipher-spec senders do, so
		/// the data is copied onto itself. The counter is incremented after sending.
		/// </summary>
		protected internal void SSL3SendOnRecordLayer(SBSSLCommon.TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len)
		{
			SBUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 5, Len);
			FOutBuffer[0] = __Global.SSL3ContentTypes[((int)(ContentType))];
			FOutBuffer[1] = 3;
			FOutBuffer[2] = 0;
			FOutBuffer[3] = (byte)((Len >> 8) & 0xff);
			FOutBuffer[4] = (byte)(Len & 0xff);
			DoSend(FOutBuffer, 0, Len + 5);
			FSSL3ClientSeqNum++;
		}

		/// <summary>
		/// Applies the same framing to two pieces placed back to back, such as a 4-byte handshake
		/// header and its body. Here the counter is incremented before sending, and only the low 16
		/// bits of Len1+Len2 are written to the header.
		/// </summary>
		protected internal void SSL3SendOnRecordLayer(SBSSLCommon.TSSL3ContentType ContentType, byte[] Buffer1, int StartIndex1, int Len1, byte[] Buffer2, int StartIndex2, int Len2)
		{
			FSSL3ClientSeqNum++;
			SBUtils.__Global.SBMove(Buffer1, StartIndex1, FOutBuffer, 5, Len1);
			SBUtils.__Global.SBMove(Buffer2, StartIndex2, FOutBuffer, 5 + Len1, Len2);
			FOutBuffer[0] = __Global.SSL3ContentTypes[((int)(ContentType))];
			FOutBuffer[1] = 3;
			FOutBuffer[2] = 0;
			FOutBuffer[3] = (byte)(((Len1 + Len2) >> 8) & 0xff);
			FOutBuffer[4] = (byte)((Len1 + Len2) & 0xff);
			DoSend(FOutBuffer, 0, Len1 + Len2 + 5);
		}
		/// <summary>
		/// Sends the one-byte change cipher spec message (value 1 at FOutBuffer[5]). The counter is
		/// reset to 0 for a plain handshake and to -1 when renegotiating; on the plain path
		/// SSL3SendOnRecordLayer increments after sending, so -1 becomes 0 once the record is out.
		/// A secure handshake passes only the length to SSL3SendEncrypted and leaves the byte in
		/// FOutBuffer.
		/// </summary>
		protected internal void SSL3SendOnChangeCipherSpecLayer()
		{

			TElSSLClient This = this;
			FSSL3State = TSSL3State.st3ClientChangeCipherSpecSent;
			if (!FSecureHandshake)
				FSSL3ClientSeqNum = 0;
			if (FRenegotiating)
				FSSL3ClientSeqNum = -1;
			FOutBuffer[5] = 1;
			if (!FSecureHandshake)
				This.SSL3SendOnRecordLayer(TSSL3ContentType.ctChangeCipherSpec, FOutBuffer, 5, 1);
			else
			{
				This.SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType.ctChangeCipherSpec, 1);
			}

		}
		/// <summary>
		/// Writes the 4-byte handshake header (type and 24-bit length) at FOutBuffer[5..8], and
		/// feeds both header and body to SSL3AddToHash before sending, so every message sent here
		/// enters the handshake hash. Finished is copied behind the header and always sent through
		/// SSL3SendEncrypted. Other messages are encrypted only during a secure handshake and are
		/// otherwise sent as one plain record.
		/// </summary>
		protected internal void SSL3SendOnHandshakeLayer(SBSSLCommon.TSSL3HandshakeType HandshakeType, byte[] Buffer, int StartIndex, int Len)
		{
			TElSSLClient This = this;
			FOutBuffer[5] = __Global.SSL3HandshakeTypes[((int)(HandshakeType))];
			FOutBuffer[6] = (byte)(Len >> 16);
			FOutBuffer[7] = (byte)((Len >> 8) & 0xff);

			FOutBuffer[8] = (byte)(Len & 0xff);
			This.SSL3AddToHash(FOutBuffer, 5, 4);
			This.SSL3AddToHash(Buffer, StartIndex, Len);
			if (HandshakeType == TSSL3HandshakeType.htFinished)
			{
				SBUtils.__Global.SBMove(Buffer, StartIndex, FOutBuffer, 9, Len);
				This.SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType.ctHandshake, Len + 4);

			}
			else
			{
				if (FSecureHandshake)
					This.SSL3SendEncryptedHandshake(FOutBuffer, 5, 4, Buffer, StartIndex, Len);
				else
					This.SSL3SendOnRecordLayer(TSSL3ContentType.ctHandshake, FOutBuffer, 5, 4, Buffer, StartIndex, Len);
			}
		}

		/// <summary>
		/// Writes the two alert bytes at FOutBuffer[5..6], the level (1 for warning, 2 for any
		/// other level) and the description code, and sends them as an alert record.
		/// </summary>
		protected internal void SSL3SendAlert(SBSSLCommon.TSBAlertLevel AlertLevel, SBSSLCommon.TSBAlertDescription AlertDescription)
		{
			TElSSLClient This = this;
			if (AlertLevel == TSBAlertLevel.alWarning)
			{
				FOutBuffer[5] = 1;
			}
			else
			{
				FOutBuffer[5] = 2;
			}
			switch(AlertDescription)
			{
				
				case TSBAlertDescription.adCloseNotify:
					FOutBuffer[6] = 0;
					break;
				case TSBAlertDescription.adUnexpectedMessage:
					FOutBuffer[6] = 10;
					break;
				case TSBAlertDescription.adBadRecordMac:
					FOutBuffer[6] = 20;
					break;
				case TSBAlertDescription.adDecompressionFailure:
					FOutBuffer[6] = 30;
					break;
				case TSBAlertDescription.adHandshakeFailure:
					FOutBuffer[6] = 40;
					break;
				case TSBAlertDescription.adNoCertificate:
					FOutBuffer[6] = 41;
					break;
				case TSBAlertDescription.adBadCertificate:
					FOutBuffer[6] = 42;
					break;
				case TSBAlertDescription.adUnsupportedCertificate:
					FOutBuffer[6] = 43;
					break;
				case TSBAlertDescription.adCertificateRevoked:
					FOutBuffer[6] = 44;
					break;
				case TSBAlertDescription.adCertificateExpired:
					FOutBuffer[6] = 45;
					break;
				case TSBAlertDescription.adCertificateUnknown:
					FOutBuffer[6] = 46;
					break;
				case TSBAlertDescription.adIllegalParameter:
					FOutBuffer[6] = 47;
					break;
				case TSBAlertDescription.adInsufficientSecurity:
					FOutBuffer[6] = 71;
					break;
			}
			// Alerts are encrypted from the point the client Finished has been sent and in the
			// later states listed here. In all other states they go out as plain records.
			if (FSSL3State == TSSL3State.st3FinishedSent || FSSL3State == TSSL3State.st3ServerChangeCipherSpecReceived || FSSL3State == TSSL3State.st3ServerFinishedReceived || FSSL3State == TSSL3State.st3EncryptedDataTransfer)
				This.SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType.ctAlert, 2);
			else
			{
				This.SSL3SendOnRecordLayer(SBSSLCommon.TSSL3ContentType.ctAlert, FOutBuffer, 5, 2);
			}
			// Only a warning-level close-notify closes the connection here; other alerts do not
			// close it in this method.
			if ((AlertLevel == TSBAlertLevel.alWarning) && (AlertDescription == TSBAlertDescription.adCloseNotify))
				DoCloseConnection(SBUtils.TSBCloseReason.crClose);
		}
	}
}
