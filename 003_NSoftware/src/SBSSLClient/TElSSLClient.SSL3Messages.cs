/*
 * Builds and sends the client's SSL 3.0 handshake messages, protects outgoing records, and parses
 * incoming records and the ServerHello. Outgoing handshake bodies are written into the shared
 * FOutBuffer from offset 9 and handed to SSL3SendOnHandshakeLayer. Encrypted records get a MAC and
 * block padding, then pass through FOutputCrypto into FDecBuffer before SSL3SendOnRecordLayer.
 * Incoming records are decrypted, MAC-checked and stripped of padding once the server's cipher
 * applies, then dispatched by content type. ServerHello parsing fills FSSL3ServerRandom,
 * FSSL3SessionID and FSSL3CurrentCipherSuite, whose KeyExchangeAlgorithm later selects the branch
 * taken by SSL3SendClientKeyExchange.
 */
using System;
using SBUtils;
using SBRandom;
using SBCryptoProv;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBX509;
using SBSSLCommon;
using SBSSLConstants;
using SBCustomCrypto;
using SBBaseClasses;

namespace SBSSLClient
{
public partial class TElSSLClient : TElSSLClass
{
	/// <summary>
	/// Builds the ClientKeyExchange body for the key exchange of FSSL3CurrentCipherSuite. With RSA,
	/// the 48-byte FSSL3PreMasterSecret is encrypted under FRSAParams and sent without a length
	/// prefix. With DH, DHE or anonymous DH, the Encrypt output is sent behind a two-byte length,
	/// and the Decrypt output becomes FSSL3DHPreMasterSecret. Any other key exchange sends nothing.
	/// If the exception handler swallows an error, len falls to 0 and a body of zero length is
	/// sent.
	/// </summary>
	protected internal void SSL3SendClientKeyExchange()
	{
	  TElSSLClient dummy = this;

		int i;
		byte b;
		byte[] data = null;
		byte[] data1 = null;
		try
		{


        if ((int) FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == (int)SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA) {
			// The RSA pre-master secret starts with the client's highest offered version, not the
			// negotiated one. The 46 bytes after it are filled at random.
			FSSL3PreMasterSecret[0] = FClientMaxVersion.Major;
			FSSL3PreMasterSecret[1] = FClientMaxVersion.Minor;

			for (i = 2; i <= 47; i++)
			{
				b = (byte) (SBRandom.__Global.SBRndGenerate(255) + 1);
				FSSL3PreMasterSecret[i] = b;
			}
			int len = 0;
			try
			{
				TElRSAPublicKeyCrypto rsaCrypto = new TElRSAPublicKeyCrypto((TElCustomCryptoProvider)null);
				try
				{
					rsaCrypto.KeyMaterial = FRSAParams;
					rsaCrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
					len = 0;
					// The first Encrypt call, with a null buffer and len 0, only reports the
					// needed size. The array is then sized to it, and the second call produces the
					// ciphertext.
					rsaCrypto.Encrypt(FSSL3PreMasterSecret, 0, 48, ref data, 0, ref len);
					SBUtils.__Global.SetLength(ref data, len);
					rsaCrypto.Encrypt(FSSL3PreMasterSecret, 0, 48, ref data, 0, ref len);

					// Unless option bit 4 is set, a ciphertext shorter than the modulus is
					// left-padded with zeros. Example: with a 256-byte modulus and len 255, the
					// 255 bytes move to offset 1, byte 0 becomes zero, and len becomes 256.
					if ((4 & FOptions) == 0)
					{
						int module_size;
						byte[] modulus = FRSAParams.PublicModulus;
						if (modulus != null)
						{
							module_size = modulus.Length;
						}
						else
						{
							module_size = 0;
						}
						if (len < (int)module_size)
						{
							SBUtils.__Global.SetLength(ref data, module_size);
							SBUtils.__Global.SBMove(data, 0, data, module_size - len, len);
							SBUtils.__Global.FillChar(data, module_size - len, 0, 0);
							len = module_size;
						}
					}
				}
				finally
				{
					object temp = rsaCrypto;
					SBUtils.__Global.FreeAndNil(ref temp);
				}
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
					throw;
				len = 0;
			}


			SBUtils.__Global.SBMove(data, 0, FOutBuffer, 9, len);
			dummy.SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htClientKeyExchange, FOutBuffer, 9, len);
		}
		else if (((int) FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == (int)SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH) || ((int) FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == (int)SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE) || ((int) FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == (int)SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHanon))
		{
			// Here all 48 random bytes go to the DH key object with no version prefix.
			for (i = 0; i <= 47; i++)
			{
				b = (byte) (SBRandom.__Global.SBRndGenerate(255) + 1);
				FSSL3PreMasterSecret[i] = b;
			}
			int len = 0;
			try
			{
				TElDHPublicKeyCrypto DHCrypto = new TElDHPublicKeyCrypto((TElCustomCryptoProvider)null);
				try
				{
					DHCrypto.KeyMaterial = FDHParams;
					DHCrypto.CryptoType = TSBDHPublicKeyCryptoType.dhpktRaw;

					len = 0;
					// Encrypt and Decrypt follow the same size-then-fill pattern as the RSA
					// branch. Encrypt's output is what goes on the wire, and Decrypt's output is
					// the secret kept locally.
					DHCrypto.Encrypt(FSSL3PreMasterSecret, 0, 48, ref data, 0, ref len);
					SBUtils.__Global.SetLength(ref data, len);
					DHCrypto.Encrypt(FSSL3PreMasterSecret, 0, 48, ref data, 0, ref len);

					int derived_length;
					derived_length = 0;
					DHCrypto.Decrypt(FSSL3PreMasterSecret, 0, 48, ref data1, 0, ref derived_length);
					SBUtils.__Global.SetLength(ref data1, derived_length);
					DHCrypto.Decrypt(FSSL3PreMasterSecret, 0, 48, ref data1, 0, ref derived_length);
					SBUtils.__Global.SetLength(ref FSSL3DHPreMasterSecret, derived_length);
					SBUtils.__Global.SBMove(data1, 0, FSSL3DHPreMasterSecret, 0, derived_length);
					// Leading zero bytes are removed from the shared secret before it is stored as
					// the DH pre-master secret.
					FSSL3DHPreMasterSecret = SBUtils.__Global.TrimLeadingZeros(FSSL3DHPreMasterSecret);
				}
				finally
				{
					object temp = DHCrypto;
					SBUtils.__Global.FreeAndNil(ref temp);
				}
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
					throw;
				len = 0;
			}


			// Big-endian 16-bit length ahead of the DH value. For example, len 128 gives 0x00
			// 0x80, and the body sent is len + 2 bytes.
			FOutBuffer[9] = (byte) (len >> 8 & 255);
			FOutBuffer[10] = (byte) (len & 255);
			SBUtils.__Global.SBMove(data, 0, FOutBuffer, 11, (int)len);
			dummy.SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htClientKeyExchange, FOutBuffer, 9, len + 2);
		}
        } finally {
		  SBUtils.__Global.ReleaseArray(ref data);
		  SBUtils.__Global.ReleaseArray(ref data1);
        }
	}
	
	/// <summary>
	/// Sends the Certificate message listing every entry of FClientCertificates in order. Each
	/// certificate carries a 3-byte length, and the whole list carries an outer 3-byte length.
	/// Example: certificates of 1000 and 500 bytes give total_len 1506 and a body of 1509 bytes.
	/// With no certificates, a warning no_certificate alert is sent instead of a message.
	/// </summary>
	protected internal void SSL3SendClientCertificate()
	{
	  TElSSLClient dummy = this;

		if (FClientCertificates.Count > 0)
		{
			int i;
			int total_len = 0;

			for (i = 0; i <= FClientCertificates.Count - 1; i++)
			{
				// total_len counts each certificate plus its own 3-byte length prefix. The outer
				// prefix is not included, so total_len + 3 is passed as the body size.
				total_len += FClientCertificates[i].CertificateSize;
				total_len += 3;
			}

			int index = (int)0;
			FOutBuffer[9 + index + 0] = (byte) (total_len >> 16);
			FOutBuffer[9 + index + 1] = (byte) (total_len >> 8 & 255);
			FOutBuffer[9 + index + 2] = (byte) (total_len & 255);
			index += 3;

			for (i = 0; i <= FClientCertificates.Count - 1; i++)
			{
				int cert_len = FClientCertificates[i].CertificateSize;
				FOutBuffer[9 + index + 0] = (byte) (cert_len >> 16);
				FOutBuffer[9 + index + 1] = (byte) (cert_len >> 8 & 255);
				FOutBuffer[9 + index + 2] = (byte) (cert_len & 255);
				index += 3;
				SBUtils.__Global.SBMove(FClientCertificates[i].CertificateBinary, 0, FOutBuffer, 9 + index, cert_len);
				index += cert_len;
			}

			dummy.SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htCertificate, FOutBuffer, 9, total_len + 3);
		}
		else
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alWarning, TSBAlertDescription.adNoCertificate);
		}
	}
	
	/// <summary>
	/// Sends CertificateVerify using the SSL 3.0 hash construction and the key of
	/// FClientCertificates[0]. It computes MD5 and SHA-1 over the handshake messages so far, the
	/// master secret and pad1 (0x36). Each inner digest is then hashed again after the master
	/// secret and pad2 (0x5C). The 36 bytes are MD5 (16) followed by SHA-1 (20). The signature
	/// follows a two-byte length at FOutBuffer[9..10].
	/// </summary>
	protected internal void SSL3SendCertificateVerify()
	{
	  TElSSLClient dummy = this;

		const int MD5Algorithm = 28930;
		const int SHA1Algorithm = 28929;
		byte[] data = null;
		byte[] data1 = default(byte[]), data2 = default(byte[]);
		TElHashFunction MD5B;
		TElHashFunction SHA1B;
		byte[] PadBuffer = new byte[48];
		int len;
		byte[] h;
		int hLen;
		TElX509Certificate Cert;
		TElRSAPublicKeyCrypto rsaCrypto = null;
		TElRSAKeyMaterial rsaMaterial = null;
		TElDSAPublicKeyCrypto dsaCrypto = null;
		TElDSAKeyMaterial dsaMaterial = null;
		try
		{

			SBUtils.__Global.SetLength(ref data, 36);

			// Runs before the hashes, which read FSSL3MasterSecret.
			dummy.SSL3PreCalculateKeys();

			MD5B = new TElHashFunction(MD5Algorithm, (TElCustomCryptoProvider)null);
			SHA1B = new TElHashFunction(SHA1Algorithm, (TElCustomCryptoProvider)null);
			try
			{

				MD5B.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
				MD5B.Update(FSSL3MasterSecret, 0, 48);

				SHA1B.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
				SHA1B.Update(FSSL3MasterSecret, 0, 48);

				for (int i = 0; i <= 47; i++)
				{
					PadBuffer[i] = 54;
				}
				MD5B.Update(PadBuffer, 0, 48);
				// SSL 3.0 pads MD5 with 48 pad bytes but SHA-1 with only 40, so the same buffer is
				// used with two lengths.
				SHA1B.Update(PadBuffer, 0, 40);

				data1 = MD5B.Finish();
				data2 = SHA1B.Finish();
				// Reset clears the inner-hash state so the outer hash starts from the master
				// secret.
				MD5B.Reset();
				SHA1B.Reset();

				MD5B.Update(FSSL3MasterSecret, 0, 48);
				SHA1B.Update(FSSL3MasterSecret, 0, 48);

				for (int i = 0; i <= 47; i++)
				{
					PadBuffer[i] = 92;
				}
				MD5B.Update(PadBuffer, 0, 48);
				SHA1B.Update(PadBuffer, 0, 40);

				MD5B.Update(data1, 0, ( data1 != null ) ? (data1.Length) : (0));
				SHA1B.Update(data2, 0, ( data2 != null ) ? (data2.Length) : (0));

				data1 = MD5B.Finish();
				data2 = SHA1B.Finish();
			}
			finally
			{
				{
					object temp = MD5B;
					SBUtils.__Global.FreeAndNil(ref temp);
					MD5B = (TElHashFunction)temp;
				}
				{
					object temp = SHA1B;
					SBUtils.__Global.FreeAndNil(ref temp);
					SHA1B = (TElHashFunction)temp;
				}
			}
			// data holds the MD5 digest in bytes 0-15 and the SHA-1 digest in bytes 16-35.
			SBUtils.__Global.SBMove(data1, 0, data, 0, 16);
			SBUtils.__Global.SBMove(data2, 0, data, 16, 20);

			Cert = FClientCertificates[0];
			try
			{
				if (Cert.KeyMaterial is TElRSAKeyMaterial)
				{
					rsaMaterial = new TElRSAKeyMaterial((TElCustomCryptoProvider)null);
					try
					{
						rsaMaterial.Assign((TElKeyMaterial)Cert.KeyMaterial);

						rsaCrypto = new TElRSAPublicKeyCrypto((TElCustomCryptoProvider)null);
						try
						{
							// The RSA key signs all 36 bytes directly as a pre-computed hash,
							// using the SSL3 signature type with no algorithm identifier prefix.
							rsaCrypto.CryptoType = TSBRSAPublicKeyCryptoType.rsapktSSL3;
							rsaCrypto.InputIsHash = true;
							rsaCrypto.KeyMaterial = rsaMaterial;
							rsaCrypto.UseAlgorithmPrefix = false;

							// len is the room available from offset 11 of FOutBuffer. SignDetached
							// receives it as capacity and returns the bytes written. A remote
							// signature larger than this raises an internal exception.
							len = (int)65525;
              // Remote signing is used only when a signing certificate index is set and an
              // FOnRemoteSign handler exists. Otherwise the local key signs.
              if (FRemoteSigningParams.CertificateIndex < 0 || FOnRemoteSign == null) {
                  rsaCrypto.SignDetached(data, 0, 36, ref FOutBuffer, 11, ref len);
              } else {
                  h = dummy.SignRemote(rsaMaterial, rsaCrypto, SBUtils.__Global.CloneArray(data, (int)0, 36));
                  hLen = (h != null) ? h.Length : 0;
                  if (hLen > (int)len)
                      dummy.RaiseInternalException();
                  hLen = (h != null) ? h.Length : 0;
                  len = hLen;
                  SBUtils.__Global.SBMove(h, 0, FOutBuffer, 11, len);
              }
              FOutBuffer[9] = (byte) (len >> 8 & 255);
              FOutBuffer[10] = (byte) (len & 255);
						}
						finally
						{
							object temp = rsaCrypto;
							SBUtils.__Global.FreeAndNil(ref temp);
							rsaCrypto = (TElRSAPublicKeyCrypto)temp;
						}
					}
					finally
					{
						object temp = rsaMaterial;
						SBUtils.__Global.FreeAndNil(ref temp);
						rsaMaterial = (TElRSAKeyMaterial)temp;
					}
				}
				else if (Cert.KeyMaterial is TElDSAKeyMaterial)
				{
					dsaMaterial = new TElDSAKeyMaterial((TElCustomCryptoProvider)null);
					try
					{
						dsaMaterial.Assign((TElKeyMaterial)Cert.KeyMaterial);

						dsaCrypto = new TElDSAPublicKeyCrypto((TElCustomCryptoProvider)null);
						try
						{
							dsaCrypto.KeyMaterial = dsaMaterial;
							dsaCrypto.InputIsHash = true;

							len = (int)65525;
              if (FRemoteSigningParams.CertificateIndex < 0 || FOnRemoteSign == null) {
                  // DSA signs only the 20-byte SHA-1 part starting at offset 16. The MD5 part is
                  // not used.
                  dsaCrypto.SignDetached(data, 16, 20, ref FOutBuffer, 11, ref len);
              } else {
                  h = dummy.SignRemote(dsaMaterial, dsaCrypto, SBUtils.__Global.CloneArray(data, 16, 20));
                  hLen = (h != null) ? h.Length : 0;
                  if (hLen > (int)len)
                      dummy.RaiseInternalException();
                  hLen = (h != null) ? h.Length : 0;
                  len = hLen;
                  SBUtils.__Global.SBMove(h, 0, FOutBuffer, 11, len);
              }
              FOutBuffer[9] = (byte) (len >> 8 & 255);
              FOutBuffer[10] = (byte) (len & 255);
						}
						finally
						{
							object temp = dsaCrypto;
							SBUtils.__Global.FreeAndNil(ref temp);
							dsaCrypto = (TElDSAPublicKeyCrypto)temp;
						}
					}
					finally
					{
						object temp = dsaMaterial;
						SBUtils.__Global.FreeAndNil(ref temp);
						dsaMaterial = (TElDSAKeyMaterial)temp;
					}
				}
				else
				{
					len = (int)0;
				}
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
					throw;
				// When the handler swallows the error, the message still goes out, with a zero
				// length and no signature.
				len = (int)0;
				FOutBuffer[9] = 0;
				FOutBuffer[10] = 0;
			}

			dummy.SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htCertificateVerify, FOutBuffer, 9, len + 2);
        } finally {
		  SBUtils.__Global.ReleaseArray(ref data);
		  SBUtils.__Global.ReleaseArray(ref data1);
		  SBUtils.__Global.ReleaseArray(ref data2);
        }
	}
	
	protected internal void SSL3SendChangeCipherSpec()
	{
	  TElSSLClient dummy = this;

		dummy.SSL3SendOnChangeCipherSpecLayer();
	}
	
	/// <summary>
	/// Sends Finished, whose 36-byte digest from SSL3CalculateFinishedDigest is written at
	/// FOutBuffer offset 9. Keys are derived first only on a fresh handshake. When renegotiating,
	/// the state jumps straight to st3EncryptedDataTransfer instead of waiting in st3FinishedSent.
	/// </summary>
	protected internal void SSL3SendClientFinished()
	{
	  TElSSLClient dummy = this;

		if (!FRenegotiating)
			dummy.SSL3CalculateKeys();

		dummy.SSL3CalculateFinishedDigest(TSBRole.sClient, ref FOutBuffer, 9);
		dummy.SSL3SendOnHandshakeLayer(TSSL3HandshakeType.htFinished, FOutBuffer, 9, 36);
		FSSL3State = TSSL3State.st3FinishedSent;

		if (FRenegotiating)
			FSSL3State = TSSL3State.st3EncryptedDataTransfer;
	}
	
	/// <summary>
	/// Encrypts a record whose plaintext already sits in FOutBuffer from offset 5 for Len bytes.
	/// The MAC is appended in place at offset Len + 5, then block padding, and the result is
	/// encrypted into FDecBuffer and sent. EMLen goes in as 20 and comes back as the MAC length
	/// written.
	/// </summary>
	protected internal void SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType ContentType, int Len)
	{
	  TElSSLClient dummy = this;

		int i, EMLen, IVLen;
		TSBDigestAlgorithm alg;
		// During a secure handshake the previous suite's digest is used. The exception is a
		// handshake message whose type byte at FOutBuffer[5] equals SSL3HandshakeTypes[9], which
		// uses the current suite.
		if ((FSecureHandshake && !((int) ContentType == (int)SBSSLCommon.TSSL3ContentType.ctHandshake && FOutBuffer[5] == __Global.SSL3HandshakeTypes[9])))
		{
			alg = FSSL3PrevCipherSuite.DigestAlgorithm;
		}
		else
		{
			alg = FSSL3CurrentCipherSuite.DigestAlgorithm;
		}
		if ((alg == SBSSLCommon.TSBDigestAlgorithm.daNULL))
			EMLen = (int)0;
		else
		{
			EMLen = (int)20;
			dummy.SSL3CalculateMACData(FOutBuffer, (int)5, Len, ContentType, TSBRole.sClient, ref FOutBuffer, Len + 5, ref EMLen);
		}
		Len = Len + EMLen;

		if (!FOutputCrypto.IsStreamCipher)
		{
			// Padding is always 1 to BlockSize bytes, each holding IVLen - 1, so the last byte
			// gives the padding length. Example: Len 45 (25 data + 20 MAC) with an 8-byte block
			// gives 45 % 8 = 5 and IVLen 3. The padding is 02 02 02, for a total of 48 bytes.
			IVLen = FOutputCrypto.BlockSize - (Len % FOutputCrypto.BlockSize);
			for (i = 0; i <= IVLen - 1; i++)
			{
				FOutBuffer[5 + Len + i] = (byte) (IVLen - 1);
			}
			Len = Len + IVLen;
		}

	    // Len is both the input size and, by ref, the number of ciphertext bytes produced. That
	    // count is the size sent.
	    FOutputCrypto.EncryptUpdate(FOutBuffer, (int)5, Len, ref FDecBuffer, (int)0, ref Len);
		dummy.SSL3SendOnRecordLayer(ContentType, FDecBuffer, 0, Len);
	}
	
	/// <summary>
	/// Same record protection as the other overload, but the plaintext comes from the caller's
	/// Buffer. The MAC goes into a separate 20-byte array and the padding into its own array. The
	/// three pieces are encrypted by consecutive EncryptUpdate calls into FDecBuffer, with Index
	/// adding up the bytes each call produced.
	/// </summary>
	protected internal void SSL3SendEncrypted(SBSSLCommon.TSSL3ContentType ContentType, byte[] Buffer, int StartIndex, int Len)
	{
	  TElSSLClient dummy = this;

		byte[] data = null;
		int EMLen;
		byte[] data1 = null;
		try
		{

			SBUtils.__Global.SetLength(ref data, 20);
			int IVLen, Index, BytesToWrite;
			TSBDigestAlgorithm alg;
			// The suite choice still looks at the type byte at FOutBuffer[5], not at Buffer.
			if ((FSecureHandshake && !((int) ContentType == (int)SBSSLCommon.TSSL3ContentType.ctHandshake && FOutBuffer[5] == __Global.SSL3HandshakeTypes[9])))
			{
				alg = FSSL3PrevCipherSuite.DigestAlgorithm;
			}
			else
			{
				alg = FSSL3CurrentCipherSuite.DigestAlgorithm;
			}
			if ((alg == SBSSLCommon.TSBDigestAlgorithm.daNULL))
				EMLen = (int)0;
			else
			{
				EMLen = (int)20;
				dummy.SSL3CalculateMACData(Buffer, StartIndex, Len, ContentType, TSBRole.sClient, ref data, (int)0, ref EMLen);
			}
			if (FOutputCrypto.IsStreamCipher)
				IVLen = (int)0;
			else
				IVLen = FOutputCrypto.BlockSize - ((EMLen + Len) % FOutputCrypto.BlockSize);

			SBUtils.__Global.SetLength(ref data1, IVLen);
			for (int i = 0; i <= IVLen - 1; i++)
			{
				data1[i] = (byte) (IVLen - 1);
			}
			Index = (int)0;
			// Each call is given its input size plus one block as output capacity. BytesToWrite
			// then returns the bytes actually written.
			BytesToWrite = Len + (FOutputCrypto.BlockSize);
	        FOutputCrypto.EncryptUpdate(Buffer, StartIndex, Len, ref FDecBuffer, Index, ref BytesToWrite);
			Index = Index + BytesToWrite;
			BytesToWrite = EMLen + (FOutputCrypto.BlockSize);
	        FOutputCrypto.EncryptUpdate(data, 0, EMLen, ref FDecBuffer, Index, ref BytesToWrite);
			Index = Index + BytesToWrite;
			BytesToWrite = IVLen + (FOutputCrypto.BlockSize);
	        FOutputCrypto.EncryptUpdate(data1, 0, IVLen, ref FDecBuffer, Index, ref BytesToWrite);
			Index = Index + BytesToWrite;

			dummy.SSL3SendOnRecordLayer(ContentType, FDecBuffer, 0, Index);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref data);
			SBUtils.__Global.ReleaseArray(ref data1);
		}
	}
	
	/// <summary>
	/// Joins two pieces into FOutBuffer from offset 5, Len1 bytes then Len2 bytes, and sends them
	/// as one encrypted handshake record.
	/// </summary>
	protected internal void SSL3SendEncryptedHandshake(byte[] Buffer1, int StartIndex1, int Len1, byte[] Buffer2, int StartIndex2, int Len2)
	{
	  TElSSLClient dummy = this;

		int TotalLen = Len1 + Len2;
		SBUtils.__Global.SBMove(Buffer1, StartIndex1, FOutBuffer, 5, Len1);
		SBUtils.__Global.SBMove(Buffer2, StartIndex2, FOutBuffer, 5 + Len1, Len2);
		dummy.SSL3SendEncrypted(TSSL3ContentType.ctHandshake, TotalLen);
	}
	
	/// <summary>
	/// Processes one received record of Len bytes. The record is copied, decrypted and MAC-checked
	/// when the server's cipher applies. Its MAC and padding are removed, and it is handed to the
	/// parser for its content type. Each record that gets past the checks increments
	/// FSSL3ServerSeqNum, including alerts that close the connection. The early returns for failure
	/// do not increment it.
	/// </summary>
	protected internal void SSL3ParseOnRecordLayer(byte[] Buffer, int Len, SBSSLCommon.TSSL3ContentType ContentType)
	{
	  TElSSLClient dummy = this;

		int paddingLength;
		byte[] data = null;
		try
		{

		// A failed negotiation or a record of content type 5 ends the connection with a
		// handshake_failure error. No alert is sent.
		if (FNegotiationFailed || (int) ContentType == 5)
		{
			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
			DoCloseConnection(TSBCloseReason.crError);
			return;
		}

		SBUtils.__Global.SetLength(ref data, (int)Len);
		SBUtils.__Global.SBMove(Buffer, 0, data, 0, Len);

		TSBEncryptAlgorithm Alg;
		int IVSize, HashSize;
		bool IVCheckOK;
		bool MACCheckOK;
		// Records are decrypted and MAC-checked once the server's ChangeCipherSpec has been received
		// (its Finished, then application data), or throughout a secure handshake, where the
		// previous suite applies. Records before that, its ChangeCipherSpec too, are plaintext.
		if ((int) FSSL3State == (int)SBSSLClient.TSSL3State.st3EncryptedDataTransfer || (int) FSSL3State == (int)SBSSLClient.TSSL3State.st3ServerChangeCipherSpecReceived || FSecureHandshake)
		{
			IVCheckOK = true;

			if (FSecureHandshake)
			{
				Alg = FSSL3PrevCipherSuite.EncryptAlgorithm;
				IVSize = FSSL3PrevCipherSuite.IVSize;
				HashSize = FSSL3PrevCipherSuite.HashSize;
			}
			else
			{
				Alg = FSSL3CurrentCipherSuite.EncryptAlgorithm;
				IVSize = FSSL3CurrentCipherSuite.IVSize;
				HashSize = FSSL3CurrentCipherSuite.HashSize;
			}

			if ((Alg != SBSSLCommon.TSBEncryptAlgorithm.eaNULL))
			{
				dummy.SSL3DecryptRecord(data, ref data);
			}
			MACCheckOK = dummy.SSL3VerifyMAC(data, ContentType);
			if (IVSize > 0)
			{
				// The last decrypted byte is the padding length and must not exceed IVSize - 1.
				// Stream ciphers set paddingLength to -1, so the later subtraction removes only
				// the MAC.
				paddingLength = data[Len - 1];
				IVCheckOK = paddingLength <= (IVSize - 1);
			}
			else
			{
				paddingLength = -1;
			}

			// Example: a 48-byte block-cipher record with a 20-byte MAC and last byte 2 leaves 48
			// - (20 + 2 + 1) = 25 bytes of payload.
			Len = Len - (HashSize + paddingLength + 1);
			// Bad padding, a failed MAC, and a record too short for its MAC and padding all get
			// the same fatal bad_record_mac alert.
			if ((!IVCheckOK || !MACCheckOK || Len < 0))
			{
				dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadRecordMac);

				dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadRecordMac), true, false);
				DoCloseConnection(TSBCloseReason.crError);
				return;
			}
			SBUtils.__Global.SetLength(ref data, (int)Len);
		}
		switch ((int) ContentType)
		{

				case (int)SBSSLCommon.TSSL3ContentType.ctChangeCipherSpec:
					dummy.SSL3ParseOnChangeCipherSpecLayer();
					break;

				case (int)SBSSLCommon.TSSL3ContentType.ctApplicationData:
					dummy.SSL3ParseApplicationData(data);
					break;

				case (int)SBSSLCommon.TSSL3ContentType.ctAlert:


                    int dataLength = (data != null) ? data.Length : 0;
                    if (dataLength >= 2)
                    {
                        // A close_notify at warning level (1) closes normally and sets
                        // FSessionClosed. Any other alert is reported as an error, fatal when its
                        // level byte is 2.
                        if (data[0] == 1 && SBSSLCommon.__Global.ConvertSSLError(data[1]) == TSBAlertDescription.adCloseNotify)
                        {
                            DoCloseConnection(TSBCloseReason.crClose);
                            FSessionClosed = true;
                        }
                        else
    
                        {
                            dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.__Global.ConvertSSLError(data[1])), data[0] == 2, true);
                            DoCloseConnection(TSBCloseReason.crError);
                        }
                    }
                    else

                    {
                        // An alert shorter than two bytes closes the connection with an error but
                        // reports nothing.
                        DoCloseConnection(TSBCloseReason.crError);
                    }

					break;

				case (int)SBSSLCommon.TSSL3ContentType.ctHandshake:
					dummy.SSL3ParseOnHandshakeLayer(data);
					break;
			}

		FSSL3ServerSeqNum++;
        } finally {
		  SBUtils.__Global.ReleaseArray(ref data);
        }
	}
	
	protected internal void SSL3ParseOnAlertLevel(byte[] Buffer)
	{
	}
	
	/// <summary>
	/// Parses the ServerHello body: version (2 bytes), server random (32), session ID length (1),
	/// session ID, and cipher suite (2). A malformed field sends a fatal alert, reports the error
	/// and closes the connection. Version 2.0 gets insufficient_security, and anything else that is
	/// not 3.0 gets illegal_parameter.
	/// </summary>
	protected internal void SSL3ParseServerHello(byte[] Buffer)
	{
	  TElSSLClient dummy = this;

		int SessionIDLen;
		int bufferLength = (Buffer != null) ? Buffer.Length : 0;
		if (bufferLength < 2)
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adIllegalParameter);
			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
			DoCloseConnection(TSBCloseReason.crError);
			return;
		}
		if (Buffer[0] == 2 && Buffer[1] == 0)
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adInsufficientSecurity);

			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adInsufficientSecurity), true, false);
			DoCloseConnection(TSBCloseReason.crError);

			return;
		}
		if ((Buffer[0] != 3 || Buffer[1] != 0))
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adIllegalParameter);

			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
			DoCloseConnection(TSBCloseReason.crError);

			return;
		}
		FVersion = 2;
		// 35 bytes cover the version, the random and the session ID length byte.
		if (bufferLength < (int)35)
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adIllegalParameter);

			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
			DoCloseConnection(TSBCloseReason.crError);

			return;
		}
		SBUtils.__Global.SBMove(Buffer, (int)2, FSSL3ServerRandom, 0, (int)32);
		SessionIDLen = (int)Buffer[34];
		// Besides the session ID, two more bytes are required for the cipher suite. Example: a
		// 32-byte ID needs at least 69 bytes, with the suite at offsets 67 and 68.
		if ((SessionIDLen > 32 || (37 + SessionIDLen) > bufferLength))
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adIllegalParameter);

			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
			DoCloseConnection(TSBCloseReason.crError);

			return;
		}

		// If the server does not echo the session ID during renegotiation, the session is not
		// resumed. FRenegotiating and FKeyAvailable are cleared so that keys are negotiated
		// afresh.
		if (FRenegotiating && !SBUtils.__Global.CompareMem(FSSL3SessionID, 0, Buffer, (int)35, SessionIDLen))
		{
			FRenegotiating = false;
			FKeyAvailable = false;
		}

		SBUtils.__Global.SetLength(ref FSSL3SessionID, SessionIDLen);
		SBUtils.__Global.SBMove(Buffer, (int)35, FSSL3SessionID, 0, (int)SessionIDLen);
		FSSL3CurrentCipherSuite.First = Buffer[35 + SessionIDLen];
		FSSL3CurrentCipherSuite.Second = Buffer[36 + SessionIDLen];

		dummy.SSL3GetCipherSuite(FSSL3CurrentCipherSuite.First, FSSL3CurrentCipherSuite.Second);
		// A suite that SSL3GetCipherSuite maps to an index not accepted by GetCipherSuite is
		// rejected with illegal_parameter, before the state advances.
		if (!(GetCipherSuite(FSSL3CurrentCipherSuite.Index)))
		{
			dummy.SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adIllegalParameter);

			dummy.DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adIllegalParameter), true, false);
			DoCloseConnection(TSBCloseReason.crError);

			return;
		}
		FSSL3State = TSSL3State.st3ServerHelloReceived;
	}
}
}
