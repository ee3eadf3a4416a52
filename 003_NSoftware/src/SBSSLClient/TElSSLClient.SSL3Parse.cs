/*
 * Handles the client side of an SSL 3.0 handshake once the server's messages arrive: the
 * certificate request, key exchange, hello-done, hello-request, Finished and change-cipher-spec
 * messages. Each parser moves FSSL3State forward and, at hello-done or renegotiation, sends the
 * client's reply flight in protocol order. Shared state ties the methods together:
 * FByteHandshakeBuffer with FByteHandshakeBufferIndex holds the handshake transcript, and the
 * master secret, randoms, MAC secrets and sequence numbers feed the SSL3 MD5/SHA-1 constructions.
 * FSecureHandshake chooses whether MACs use the previous or the current cipher suite. Failures
 * send an alert, report the error and close the connection.
 */
using System;
using SBUtils;
using SBConstants;
using SBX509;
using SBSSLCommon;
using SBBaseClasses;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBHashFunction;
using SBCryptoProv;
using static SBSSLCommon.__Global;
using Globals = SBUtils.__Global;

namespace SBSSLClient
{
	public partial class TElSSLClient : SBSSLCommon.TElSSLClass
	{
		/// <summary>
		/// Algorithm identifiers passed to TElHashFunction; every hash object built in this file
		/// uses one of these two.
		/// </summary>
		private const int SSL3HashAlgorithmSHA1 = 28929;
		private const int SSL3HashAlgorithmMD5 = 28930;

		/// <summary>
		/// Parses a CertificateRequest body: a count byte, that many certificate-type bytes, then
		/// the acceptable-CA list. It then picks a client certificate source: the preset storage,
		/// the extended event, or DoCertificateNeeded with raw buffers.
		/// </summary>
		protected internal void SSL3ParseCertificateRequest(byte[] Buffer)
        {
            byte[] Core = null;
            byte[] KeyBlob = null;

            try
            {
                int i;
                TClientCertificateType Holder;
                TElX509Certificate Certificate;
                // The body must hold the count byte plus Buffer[0] type bytes. For example,
                // Buffer[0] = 2 needs at least 3 bytes, and the CA list starts at index 3.
                if (((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) < 1 ||
                    ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) < Buffer[0] + 1)
                {
                    SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adHandshakeFailure);
                    DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false
                    );
                    DoCloseConnection(SBUtils.TSBCloseReason.crError);
                    return;
                }
                i = 0;
                i += Buffer[0] + 1;
                // The CA list is everything after the type bytes; a rejected list is a fatal
                // handshake failure.
                if (!ProcessAcceptableCAs(Buffer, i, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - i
                ))
                {
                    SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adHandshakeFailure);
                    DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false
                    );
                    DoCloseConnection(SBUtils.TSBCloseReason.crError);
                    return;
                }
                // These flags are set before any certificate is found, so SSL3ParseServerHelloDone
                // will still send a Certificate message even if none is supplied.
                FCertificateRequestReceived = true;
                FConnectionInfo.ClientAuthRequested = true;
                    // A non-empty preset storage takes priority, and neither the event nor
                    // DoCertificateNeeded is consulted.
                    if ((FClientCertStorage != null) && FClientCertStorage.Count > 0)
                    {
                        CopyClientCertificates();
                        return;
                    }

                if (FOnCertificateNeededEx != null)
                {
                    // raise event
                    RequestCertificateChain();
                    return;
                }
                // Starts as ccRSA, so an empty type list (Buffer[0] = 0) skips the loop and asks
                // for an RSA certificate.
                Holder = TClientCertificateType.ccRSA;

                int t = Buffer[0]-1;
                int w;
                // Each listed type overwrites Holder, so the last entry wins. For example, types
                // {1, 2} give ccDSS, and an unknown code such as 5 gives ccRSA.
                for (w = 0; w <= t; w++)
                {
                    switch (Buffer[1 + w])
                    {
                        // short rsa_sign         = 1,
                        // short dss_sign         = 2,
                        // short rsa_fixed_dh     = 3,
                        // short dss_fixed_dh     = 4 }
                        case (byte)1:
                            Holder = TClientCertificateType.ccRSA;
                            break;
                        case (byte)2:
                            Holder = TClientCertificateType.ccDSS;
                            break;
                        case (byte)3:
                            Holder = TClientCertificateType.ccRSADH;
                            break;
                        case (byte)4:
                            Holder = TClientCertificateType.ccDSSDH;
                            break;
                        default:
                            Holder = TClientCertificateType.ccRSA;
                            break;

                    }
                }
                // Default value for size of DEC! DER structure.
                int CoreSize = 4096;
                // Both buffers are preset to 4096 bytes and their sizes passed by reference, so
                // the handler can report how much it wrote.
                int KeyBlobSize = 4096;
                Globals.SetLength(ref Core, 4096);
                Globals.SetLength(ref KeyBlob, 4096);
                DoCertificateNeeded(ref Core, ref CoreSize, ref KeyBlob, ref KeyBlobSize, Holder);
                // A handler that leaves CoreSize at 0 or below supplies no certificate, and the
                // request is answered with none.
                if (CoreSize > 0)
                {
                    // A certificate without a key cannot sign CertificateVerify, so that case is
                    // treated as a bad certificate and the connection is closed.
                    if (KeyBlobSize <= 0)
                    {
                        DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadCertificate), true, false
                        );
                        DoCloseConnection(SBUtils.TSBCloseReason.crError);
                        return;
                    }
                    Certificate = new TElX509Certificate(null);
                    try
                    {
                        Certificate.LoadFromBuffer(Core);
                        Certificate.LoadKeyFromBuffer(KeyBlob);
                        FClientCertificates.Add(Certificate, true);
                    }
                    catch (System.Exception E)
                    {
                            // DefaultExceptionHandler decides whether the load error propagates;
                            // if it returns false the error is swallowed and no certificate is
                            // added.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            {
                                throw;
                            }
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns, so both temporary blobs
                // are released.
                Globals.ReleaseArray(ref Core);
                Globals.ReleaseArray(ref KeyBlob);
            }
        }

        /// <summary>
        /// Dispatches the whole message to the DHE or RSA parser according to the negotiated key
        /// exchange. For any other algorithm nothing is parsed, but the state still advances.
        /// </summary>
        protected internal void SSL3ParseServerKeyExchange(byte[] Buffer)
        {
            if ( FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaDHE )
                SSLParseDHEKeyExchange(Buffer, 0, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)));
            else if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm == TSBKeyExchangeAlgorithm.kaRSA)
                SSLParseRSAKeyExchange(Buffer, 0, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)));
            FSSL3State = TSSL3State.st3ServerKeyExchangeReceived;
		}

		/// <summary>
		/// Sends the client's flight in the order SSL 3.0 requires: Certificate, ClientKeyExchange,
		/// CertificateVerify, ChangeCipherSpec, Finished.
		/// </summary>
		protected internal void SSL3ParseServerHelloDone()
		{
			FSSL3State = TSSL3State.st3ServerHelloDoneReceived;
			
			// Anonymous-DH and NULL key exchange never send a client certificate, even if one was
			// requested.
			if (FCertificateRequestReceived &&
				((FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaDHanon) && (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaNULL)))
				SSL3SendClientCertificate();
			
			if( FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaNULL )
				SSL3SendClientKeyExchange();
			
			// CertificateVerify is sent only when a certificate was actually added, because it
			// needs that certificate's key to sign.
			if (FCertificateRequestReceived && (FClientCertificates.Count > 0) &&
				((FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaDHanon) && (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != TSBKeyExchangeAlgorithm.kaNULL)))
				SSL3SendCertificateVerify();
			
			SSL3SendChangeCipherSpec();
			
			// Must come after SSL3SendChangeCipherSpec, since Finished is the first message
			// protected by the new keys.
			SSL3SendClientFinished();
		}

		/// <summary>
		/// A server HelloRequest starts a new handshake only if DoRenegotiationRequest allows it.
		/// </summary>
		protected internal void SSL3ParseServerHelloRequest()
		{
			if (DoRenegotiationRequest())
			{
				// Marks the following handshake as running under existing keys (see SSL3VerifyMAC
				// and SSL3CalculateMACData). Resetting the index empties the transcript so the
				// next Finished digests cover only the new handshake.
				FSecureHandshake = true;
				FByteHandshakeBufferIndex = 0;

				SSL3SendClientHello();
			}
			else
			{
				// A refusal is a warning-level no_renegotiation alert; DoError gets false where
				// the fatal paths pass true, and the connection is not closed.
				SSL3SendAlert(TSBAlertLevel.alWarning, TSBAlertDescription.adNoRenegotiation);

				DoError(ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adNoRenegotiation), false, false
				);
            }
        }

		/// <summary>
		/// Checks the server's Finished: the 36-byte body must equal the locally computed MD5 (16
		/// bytes) followed by SHA-1 (20 bytes) over the transcript with the server's sender label.
		/// </summary>
		protected internal void SSL3ParseServerFinished(byte[] Buffer)
		{
			byte[] PRFResult = null; // PRF Result.
            byte[] Header = new byte[4];

            try
			{
				Globals.SetLength(ref PRFResult, 36);

				// Data should be of exact length
				SSL3CalculateFinishedDigest(TSBRole.sServer, ref PRFResult, 0);
				// A length other than 36 fails before any bytes are compared, so a short buffer is
				// never read past its end.
				if (((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) != 36 || !(
				Globals.CompareMem(PRFResult, 0, Buffer, 0, 36)))
				{
					SSL3SendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adHandshakeFailure);

					// or DecryptError
					DoError(ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adHandshakeFailure), true, false
					);
					DoCloseConnection(SBUtils.TSBCloseReason.crError);
					return;
				}

				FSSL3State = TSSL3State.st3ServerFinishedReceived;
				// The server-finished state is passed straight through; the connection ends up in
				// encrypted data transfer and is marked active.
				FSSL3State = TSSL3State.st3EncryptedDataTransfer;
				FActive = true;

				// When renegotiating, the server's Finished arrives before the client's, so the
				// client must answer with its own ChangeCipherSpec and Finished.
				if (FRenegotiating)
				{
					// Rebuilds the 4-byte handshake header (type 20, 24-bit length) and appends
					// header and body to the transcript. This must happen before
					// SSL3SendClientFinished so the client's digest covers the server's Finished.
					// Only the low length byte is set, which holds the 36 checked above.
					Header[0] = (byte)20;
					Header[1] = 0;
					Header[2] = 0;
					Header[3] = (byte)((Buffer == null) ? (0) : (((System.Array)Buffer).Length));
					SSL3AddToHash(Header, 0, 4);
					SSL3AddToHash(Buffer, 0, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)));

					SSL3SendChangeCipherSpec();
					SSL3SendClientFinished();
					DoOpenConnectionInternal();

				}
				else
					DoOpenConnectionInternal();
			}
			finally
			{
				Globals.ReleaseArray(ref PRFResult);
			}
		}

		protected internal void SSL3ParseApplicationData(byte[] Buffer)
		{
			DoData(Buffer);
		}

		/// <summary>
		/// Decrypts P into FDecBuffer; DecryptUpdate replaces PSize with the number of bytes
		/// produced, and that many are copied to DestP. DestP must already be at least that large.
		/// </summary>
		protected internal void SSL3DecryptRecord(byte[] P, ref byte[] DestP)
		{
			int PSize = ((P == null) ? (0) : (((System.Array)P).Length));
			FInputCrypto.DecryptUpdate(P, 0, PSize, ref FDecBuffer, 0, ref PSize);
			Globals.SBMove(FDecBuffer, 0, DestP, 0, PSize);
		}

		/// <summary>
		/// Checks the MAC at the end of a decrypted record. The record layout is data, then
		/// HashSize MAC bytes, then the padding bytes.
		/// </summary>
		protected internal bool SSL3VerifyMAC(byte[] Buffer, TSSL3ContentType ContentType)
		{
			int TotalPadLen;
			byte[] CalcMAC = null;
			int CalcMACSize;
			TSBDigestAlgorithm DA;
			TSBEncryptAlgorithm EA;
			int HashSize;
			bool Result;
			try
			{
				// Handshake messages that follow the digest computation are secure,
				// since we do verify the Finished message.
				if (FSecureHandshake)
				{
					// Use previous cipher suite for MAC generation
					DA = FSSL3PrevCipherSuite.DigestAlgorithm;
					EA = FSSL3PrevCipherSuite.EncryptAlgorithm;
					HashSize = FSSL3PrevCipherSuite.HashSize;
				}
				else
				{
					// Use current cipher suite for MAC generation
					DA = FSSL3CurrentCipherSuite.DigestAlgorithm;
					EA = FSSL3CurrentCipherSuite.EncryptAlgorithm;
					HashSize = FSSL3CurrentCipherSuite.HashSize;
				}
				// With no digest algorithm, the record carries no MAC and is accepted.
				if (DA == TSBDigestAlgorithm.daNULL)
				{
					return true;
				}
				if (((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) < 1)
				{
					return false;
				}

				// Calculate the total padding length of the block.
				if (EA == TSBEncryptAlgorithm.eaRC2 || EA == TSBEncryptAlgorithm.eaRC4)
				{
					TotalPadLen = 0;
				}
				else
					TotalPadLen = Buffer[((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - 1] + 1;
				// 20 bytes is SHA-1's output size, the largest MAC here. SSL3CalculateMACData
				// refuses any MACSize below 20.
				CalcMACSize = 20;
				// Max hash size SHA1
				Globals.SetLength(ref CalcMAC, 20);

				// If we have a valid message with all data available, calculate the correct
				// Hash value and compare it to the one contained in the record.
				if (((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - HashSize - TotalPadLen >= 0 && ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - HashSize - TotalPadLen < ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)))
				{
					SSL3CalculateMACData(Buffer, 0, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - HashSize - TotalPadLen, ContentType, TSBRole.sServer, ref CalcMAC, 0
					, ref CalcMACSize);

					// A size mismatch (MD5's 16 against a suite HashSize of 20, for example) fails
					// even if the leading bytes match.
					Result = HashSize == CalcMACSize && Globals.CompareMem(Buffer, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - HashSize - TotalPadLen
					, CalcMAC, 0, CalcMACSize);
				}
				else
				{
					// When the lengths don't fit, a MAC is still computed over everything but the
					// last HashSize bytes. The record then goes through the same hashing work as a
					// valid one, and false is returned.
					SSL3CalculateMACData(Buffer, 0, (int)Globals.Max(((Buffer == null) ? (0) : (((System.Array)Buffer).Length)) - HashSize, 0), ContentType, TSBRole.sServer, ref CalcMAC, 0
					, ref CalcMACSize);
					// This is needed for RC4-MD5 cipherspec, as padding needs to be caclulated always.
					// Dummy usage of CompareMem prevents compiler warning
					Globals.CompareMem(CalcMAC, 0, CalcMAC, 0, CalcMACSize);
					// bad MAC detected rather late
					Result = false;
				}
			}
			finally
			{
				Globals.ReleaseArray(ref CalcMAC);
			}
			
			return Result;
		}

		/// <summary>
		/// Derives one 16-byte key block as MD5(master secret + SHA-1(Buffer + master secret +
		/// server random + client random)). Buffer is the per-block prefix, and the caller supplies
		/// a different one for each block.
		/// </summary>
		protected internal void SSL3CalculateSingleKeyBlock(byte[] Buffer, ref byte[] OutputBuffer)
		{
			TElHashFunction MD5, SHA;
			byte[] Inter = default(byte[]);
			byte[] KeyMaterial = default(byte[]);
			try
			{
				MD5 = new TElHashFunction(SSL3HashAlgorithmMD5, (TElCustomCryptoProvider)null);
				SHA = new TElHashFunction(SSL3HashAlgorithmSHA1, (TElCustomCryptoProvider)null);
				try
				{
					// SHA-1 reads fixed lengths: 48 bytes of master secret and 32 bytes of each
					// random. These fields must be at least that long.
					SHA.Update(Buffer, 0, ((Buffer == null) ? (0) : (((System.Array)Buffer).Length)));
					SHA.Update(FSSL3MasterSecret, 0, 48);
					SHA.Update(FSSL3ServerRandom, 0, 32);
					SHA.Update(FSSL3ClientRandom, 0, 32);
					Inter = SHA.Finish();

					MD5.Update(FSSL3MasterSecret, 0, 48);
					MD5.Update(Inter, 0, 20);
					KeyMaterial = MD5.Finish();
				}
				finally
				{
					// Both hash objects are freed even if hashing throws; KeyMaterial has already
					// been taken by then.
					object _TmpVar4 = (object)(SHA);
					Globals.FreeAndNil(ref _TmpVar4);
					SHA = (TElHashFunction)_TmpVar4;
					_TmpVar4 = (object)(MD5);
					Globals.FreeAndNil(ref _TmpVar4);
					MD5 = (TElHashFunction)_TmpVar4;
				}
				// MD5 gives exactly 16 bytes, and OutputBuffer is resized to that length.
				Globals.SetLength(ref OutputBuffer, 16);
				Globals.SBMove(KeyMaterial, 0, OutputBuffer, 0, 16);
			}
			finally
			{
				Globals.ReleaseArray(ref Inter);
				Globals.ReleaseArray(ref KeyMaterial);
			}
		}

        /// <summary>
        /// Computes the SSL 3.0 record MAC: hash(secret + pad2 + hash(secret + pad1 + seq + type +
        /// length + data)). The result is written to MacBuffer at MacStartIndex, and MACSize is set
        /// to the digest length (16 for MD5, 20 for SHA-1, 0 otherwise).
        /// </summary>
        protected internal void SSL3CalculateMACData(byte[] Buffer, int StartIndex, int Len, 
            TSSL3ContentType ContentType, TSBRole Side, ref byte[] MacBuffer, int MacStartIndex, ref int MACSize)
        {
            byte[] Holder = new byte[1];
            TElHashFunction MD5, SHA;
            byte[] MD5Result = null;
            byte[] SHA1Result = null;
            long SeqNum;
            int i;
            byte[] PadBuffer = new byte[48];
            byte[] SeqBuf = new byte[8];
            byte[] pSeqNum = null;
            // The caller must offer at least 20 bytes of room, enough for SHA-1. Less than that
            // yields MACSize 0 with nothing written.
            if (MACSize < 20)
            {
                MACSize = 0;
                return;
            }
            try
            {
                TSBDigestAlgorithm DigestAlgorithm;
                int HashSize;
                // During a renegotiated handshake the old suite's MAC applies, except for a client
                // handshake message whose first byte is 20 (Finished), which uses the current
                // suite.
                if ((FSecureHandshake && !(ContentType == TSSL3ContentType.ctHandshake  && Buffer[StartIndex] == (byte)20 
                && Side == TSBRole.sClient)))
                {
                    // Use previous cipher suite for MAC generation
                    DigestAlgorithm = FSSL3PrevCipherSuite.DigestAlgorithm;
                    HashSize = FSSL3PrevCipherSuite.HashSize;
                }
                else
                {
                    // Use current cipher suite for MAC generation
                    DigestAlgorithm = FSSL3CurrentCipherSuite.DigestAlgorithm;
                    HashSize = FSSL3CurrentCipherSuite.HashSize;
                }
                if (DigestAlgorithm == TSBDigestAlgorithm.daMD5)
                {
                    MD5 = new TElHashFunction(SSL3HashAlgorithmMD5, (TElCustomCryptoProvider)null);
                    try
                    {
                        if (Side == TSBRole.sClient)
                        {
                            // Only the first HashSize bytes of the MAC secret are hashed.
                            MD5.Update(FSSL3ClientWriteMACSecret, 0, HashSize);
                        }
                        else
                        {
                            MD5.Update(FSSL3ServerWriteMACSecret, 0, HashSize);
                        }
                        // MD5 uses 48 pad bytes and SHA-1 uses 40, so each hash block lines up the
                        // same way.
                        for (i = 0; i <= 47; i++)
                        {
                            PadBuffer[i] = 54; // $36
                        }
                        MD5.Update(PadBuffer, 0, 48);
                        // The sequence number is the one of the side that wrote the record, so
                        // verifying server records uses FSSL3ServerSeqNum.
                        if (Side == TSBRole.sServer)
                        {
                            SeqNum = FSSL3ServerSeqNum;
                        }
                        else
                        {
                            SeqNum = FSSL3ClientSeqNum;
                        }
                        // Reversing BitConverter's little-endian bytes gives the big-endian 64-bit
                        // form on little-endian hosts. For example, SeqNum 1 becomes 00 00 00 00
                        // 00 00 00 01.
                        pSeqNum = BitConverter.GetBytes(SeqNum);
                        for (i = 0; i <= 7; i++)
                        {
                            SeqBuf[i] = pSeqNum[7 - i];
                        }
                        MD5.Update(SeqBuf, 0, ((SeqBuf == null) ? (0) : (((System.Array)SeqBuf).Length)));
                        // Maps the content type to its record-layer byte. An unlisted type leaves
                        // Holder[0] unchanged, which is 0 on this first use.
                        switch (ContentType)
                        {
                            case TSSL3ContentType.ctAlert:
                                Holder[0] = (byte)21;
                                break;
                            case TSSL3ContentType.ctApplicationData:
                                Holder[0] = (byte)23;
                                break;
                            case TSSL3ContentType.ctChangeCipherSpec:
                                Holder[0] = (byte)20;
                                break;
                            case TSSL3ContentType.ctHandshake:
                                Holder[0] = (byte)22;
                                break;
                            case TSSL3ContentType.ctHeartbeat:
                                Holder[0] = (byte)24;
                                break;
                            default:
                                break;
                        }
                        MD5.Update(Holder, 0, 1);
                        // Length goes in as two big-endian bytes. For example, Len 300 gives 0x01
                        // then 0x2C, and any bits above 16 are dropped.
                        Holder[0] = (byte)((Len >> 8) & 0xff);
                        MD5.Update(Holder, 0, 1);
                        Holder[0] = (byte)(Len & 0xff);
                        MD5.Update(Holder, 0, 1);

                        MD5.Update(Buffer, StartIndex, Len);
                        MD5Result = MD5.Finish();

                        // The same hash object is reset and reused for the outer hash over secret,
                        // pad2 and the inner digest.
                        MD5.Reset();
                        if (Side == TSBRole.sClient)
                        {
                            MD5.Update(FSSL3ClientWriteMACSecret, 0, HashSize);
                        }
                        else
                        {
                            MD5.Update(FSSL3ServerWriteMACSecret, 0, HashSize);
                        }
                        for (i = 0; i <= 47; i++)
                        {
                            PadBuffer[i] = 92; // $5c
                        }
                        MD5.Update(PadBuffer, 0, 48);
                        MD5.Update(MD5Result, 0, ((MD5Result == null) ? (0) : (((System.Array)MD5Result).Length)));
                        MD5Result = MD5.Finish();
                    }
                    finally
                    {
                        object _TmpVar6 = (object)(MD5);
                        Globals.FreeAndNil(ref _TmpVar6);
                        MD5 = (TElHashFunction)_TmpVar6;
                    }
                    // Copies all 16 MD5 bytes; MacBuffer needs MacStartIndex + 16 bytes of room.
                    Globals.SBMove(MD5Result, 0, MacBuffer, MacStartIndex, (int)MD5Result.Length);
                    MACSize = (int)MD5Result.Length;
                }
                else if (DigestAlgorithm == TSBDigestAlgorithm.daSHA)
                {
                    // Same construction as the MD5 branch, with SHA-1 and 40-byte pads.
                    SHA = new TElHashFunction(SSL3HashAlgorithmSHA1, (TElCustomCryptoProvider)null);
                    try
                    {
                        if (Side == TSBRole.sClient)
                        {
                            SHA.Update(FSSL3ClientWriteMACSecret, 0, HashSize);
                        }
                        else
                        {
                            SHA.Update(FSSL3ServerWriteMACSecret, 0, HashSize);
                        }
                        for (i = 0; i <= 39; i++)
                        {
                            PadBuffer[i] = 54;
                        }
                        SHA.Update(PadBuffer, 0, 40);
                        if (Side == TSBRole.sServer)
                        {
                            SeqNum = FSSL3ServerSeqNum;
                        }
                        else
                        {
                            SeqNum = FSSL3ClientSeqNum;
                        }
                        pSeqNum = BitConverter.GetBytes(SeqNum);
                        for (i = 0; i <= 7; i++)
                        {
                            SeqBuf[i] = pSeqNum[7 - i];
                        }
                        SHA.Update(SeqBuf, 0, ((SeqBuf == null) ? (0) : (((System.Array)SeqBuf).Length)));
                        switch (ContentType)
                        {
                            case TSSL3ContentType.ctAlert:
                                Holder[0] = (byte)21;
                                break;
                            case TSSL3ContentType.ctApplicationData:
                                Holder[0] = (byte)23;
                                break;
                            case TSSL3ContentType.ctChangeCipherSpec:
                                Holder[0] = (byte)20;
                                break;
                            case TSSL3ContentType.ctHandshake:
                                Holder[0] = (byte)22;
                                break;
                            case TSSL3ContentType.ctHeartbeat:
                                Holder[0] = (byte)24;
                                break;
                            default:
                                break;
                        }
                        SHA.Update(Holder, 0, 1);
                        Holder[0] = (byte)((Len >> 8) & 0xff);
                        SHA.Update(Holder, 0, 1);
                        Holder[0] = (byte)(Len & 0xff);
                        SHA.Update(Holder, 0, 1);

                        SHA.Update(Buffer, StartIndex, Len);
                        SHA1Result = SHA.Finish();

                        SHA.Reset();
                        if (Side == TSBRole.sClient)
                        {
                            SHA.Update(FSSL3ClientWriteMACSecret, 0, HashSize);
                        }
                        else
                        {
                            SHA.Update(FSSL3ServerWriteMACSecret, 0, HashSize);
                        }
                        for (i = 0; i <= 39; i++)
                        {
                            PadBuffer[i] = 92;
                        }
                        SHA.Update(PadBuffer, 0, 40);
                        SHA.Update(SHA1Result, 0, ((SHA1Result == null) ? (0) : (((System.Array)SHA1Result).Length)));
                        SHA1Result = SHA.Finish();
                        Globals.SBMove(SHA1Result, 0, MacBuffer, MacStartIndex, (int)SHA1Result.Length);
                    }
                    finally
                    {
                        object _TmpVar7 = (object)(SHA);
                        Globals.FreeAndNil(ref _TmpVar7);
                        SHA = (TElHashFunction)_TmpVar7;
                    }
                    // 20 for SHA-1. Any other digest algorithm falls through to 0, and MacBuffer
                    // is left untouched.
                    MACSize = ((SHA1Result == null) ? (0) : (((System.Array)SHA1Result).Length));
                }
                else
                {
                    MACSize = 0;
                }
            }
            finally
            {
                Globals.ReleaseArray(ref MD5Result);
                Globals.ReleaseArray(ref SHA1Result);
                Globals.ReleaseArray(ref pSeqNum);
            }
        }

        /// <summary>
        /// Computes the 36-byte SSL 3.0 Finished value for one side: MD5 then SHA-1, each as
        /// hash(master + pad2 + hash(transcript + sender + master + pad1)). It writes 16 bytes at
        /// StartIndex and 20 at StartIndex + 16.
        /// </summary>
        protected internal void SSL3CalculateFinishedDigest(TSBRole Side, ref byte[] DigestBuffer, int StartIndex)
        {
            TElHashFunction SHA, MD5;
            byte[] Sender = default(byte[]);
            byte[] PadBuffer = new byte[48];
            byte[] SHADigest, MD5Digest;
            int i;
            SHADigest = default(byte[]);
            MD5Digest = default(byte[]);

            try
            {
                SHA = new TElHashFunction(SSL3HashAlgorithmSHA1, (TElCustomCryptoProvider)null);
                MD5 = new TElHashFunction(SSL3HashAlgorithmMD5, (TElCustomCryptoProvider)null);
                try
                {
                    // Only the first FByteHandshakeBufferIndex bytes count, so the transcript is
                    // whatever SSL3AddToHash has appended since the last reset.
                    SHA.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
                    MD5.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
                    if (Side == TSBRole.sClient)
                        Sender = (byte[])(SBSSLConstants.__Global.SB_SSL_CLNT);
                    else
                        Sender = (byte[])(SBSSLConstants.__Global.SB_SSL_SRVR);

                    // The 4-byte sender label makes the client and server values differ over the
                    // same transcript.
                    SHA.Update(Sender, 0, 4);
                    // With NULL key exchange the master secret is left out of every stage of both
                    // hashes.
                    if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL)
                    {
                        SHA.Update(FSSL3MasterSecret, 0, 48);
                    }
                    MD5.Update(Sender, 0, 4);
                    if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL)
                    {
                        MD5.Update(FSSL3MasterSecret, 0, 48);
                    }
                    for (i = 0; i <= 47; i++)
                        PadBuffer[i] = 54; // $36

                    // SHA-1 takes 40 pad bytes and MD5 takes 48 from the same buffer.
                    SHA.Update(PadBuffer, 0, 40);
                    MD5.Update(PadBuffer, 0, 48);

                    SHADigest = SHA.Finish();

                    // The buffer is refilled with pad2 before either outer hash starts.
                    for (i = 0; i <= 47; i++)
                    {
                        PadBuffer[i] = 92; // $5c
                    }
                    SHA.Reset();
                    if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL)
                        SHA.Update(FSSL3MasterSecret, 0, 48);
                    SHA.Update(PadBuffer, 0, 40);
                     SHA.Update(SHADigest, 0, ((SHADigest == null) ? (0) : (((System.Array)SHADigest).Length)));
                     // MD5's inner digest is finished only now; the MD5 object has held its inner
                     // state untouched while the SHA outer hash was fed.
                     MD5Digest = MD5.Finish();
                    MD5.Reset();
                    if (FSSL3CurrentCipherSuite.KeyExchangeAlgorithm != SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL)
                        MD5.Update(FSSL3MasterSecret, 0, 48);
                    MD5.Update(PadBuffer, 0, 48);
                    MD5.Update(MD5Digest, 0, ((MD5Digest == null) ? (0) : (((System.Array)MD5Digest).Length)));
                    SHADigest = SHA.Finish();
                    MD5Digest = MD5.Finish();

                }
                finally
                {
                    object _TmpVar8 = (object)(SHA);
                    Globals.FreeAndNil(ref _TmpVar8);
                    SHA = (TElHashFunction)_TmpVar8;
                    _TmpVar8 = (object)(MD5);
                    Globals.FreeAndNil(ref _TmpVar8);
                    MD5 = (TElHashFunction)_TmpVar8;
                }
                // DigestBuffer needs StartIndex + 36 bytes of room.
                Globals.SBMove(MD5Digest, 0, DigestBuffer, StartIndex + 0, 16);
                Globals.SBMove(SHADigest, 0, DigestBuffer, StartIndex + 16, 20);
            }
            finally
            {
                Globals.ReleaseArray(ref Sender);
                Globals.ReleaseArray(ref SHADigest);
                Globals.ReleaseArray(ref MD5Digest);
            }
        }

		/// <summary>
		/// Appends Len bytes to the handshake transcript. The buffer is not grown here, so it must
		/// already have room past FByteHandshakeBufferIndex.
		/// </summary>
		protected internal void SSL3AddToHash(byte[] Buffer, int StartIndex, int Len)
		{
			Globals.SBMove(Buffer, StartIndex, FByteHandshakeBuffer, FByteHandshakeBufferIndex, Len);
			FByteHandshakeBufferIndex = FByteHandshakeBufferIndex + Len;
		}

		/// <summary>
		/// Runs when the server's ChangeCipherSpec arrives; from then on the server's records are
		/// read with the new keys.
		/// </summary>
		protected internal void SSL3ParseOnChangeCipherSpecLayer()
		{
			FSSL3State = TSSL3State.st3ServerChangeCipherSpecReceived;
			if (!FRenegotiating)
			{
				// On a first handshake nothing is set here. After a HelloRequest, FSecureHandshake
				// calls for the new input keys to be installed.
				if (FSecureHandshake)
				{
					SSL3SetInputKeys();
				}
				// The server's sequence count restarts for the records that follow
				// ChangeCipherSpec.
				FSSL3ServerSeqNum = -1;
			}
			else
			{
				// When renegotiating, the whole key set is recalculated before the server's next
				// records are read.
				SSL3CalculateKeys();
				FSSL3ServerSeqNum = -1;
			}
		}
	}
}
