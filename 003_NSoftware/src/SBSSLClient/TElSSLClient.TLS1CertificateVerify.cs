/*
 * Builds and sends the client's CertificateVerify, Finished and CertificateURL handshake messages,
 * and triggers ChangeCipherSpec. CertificateVerify hashes the handshake bytes gathered so far in
 * FByteHandshakeBuffer. It then takes a signing key from the first local certificate, a raw key, a
 * certificate-type handler or the first certificate URL entry, and signs locally or through
 * SignRemote. The body is laid out in FOutBuffer from offset 9 and passed to
 * TLS1SendOnHandshakeLayer. Finished stores its digest in FLastClientVerify and moves FTLS1State
 * forward, while CertificateURL serializes the configured URL list with big-endian length
 * prefixes.
 */
using System;

using SBSSLCommon;
using SBUtils;
using System.Net.Sockets;
using SBConstants;
using SBTickUtils;
using SBCustomCertStorage;
using SBCRL;
using SBASN1Tree;
using SBConfigurationStorage;
using SBSHA;
using SBCrypto;
using SBAES;
using SBHash;
using SBDSA;
using SBBaseCert;
using SBDHPublicKey;
using SBECC;
using SBHashFunction;
using SBECDH;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBSubjectPublicKeyInfo;
using SBCustomCrypto;
using SBX509;
using SBPKCS12;

namespace SBSSLClient
{
	#region Utility routines
	public partial class TElSSLClient : TElSSLClass
	{
		/// <summary>
		/// Body layout in FOutBuffer from offset 9: when FVersion is 16, two bytes of hash and
		/// signature algorithm codes come first, so signHashOffset is 2; other versions omit them
		/// and it is 0. Next come a 2-byte big-endian signature length and then the signature.
		/// DataLength, sent from offset 9, is SignatureLength + signHashOffset + 2; a 256-byte RSA
		/// signature with offset 2 gives 260 bytes in FOutBuffer[9..268].
		/// </summary>
		protected internal void TLS1SendCertificateVerify()
		{
			byte[] AHashMsgsMD5 = null;
			byte[] AHashMsgsSHA = null;
			byte[] AHashMsgs = null;
			int DataLength;
			int SignatureLength = 0;
			TElX509Certificate Certificate;
			TElKeyMaterial RawKey;
			bool CertURLs;
			bool LocalCertificates;
			bool RawKeyProvided;
			TElRSAPublicKeyCrypto RSA;
			TElDSAPublicKeyCrypto DSA;
			byte[] DER;
			TElRSAKeyMaterial RSAMaterial;
			TElDSAKeyMaterial DSAMaterial;
			TElECKeyMaterial ECMaterial;
			TElECDSAPublicKeyCrypto EC;
			TElSSLCertificateTypeHandler CertTypeHandler;
			int HashAlgorithm;
			TElHashFunction Hash;
			int signHashOffset = 0;
			int signHashSize;
			int signHashLength;
			HashAlgorithm = 32767;
			Certificate = null;
			DER = EmptyArray();
			RawKey = null;
			if ((SBDumper.__Global.Dumper != null) &&
				!(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendCertificateVerify", "Start");
			}

			try
			{
				// For versions other than 16 the input is a 36-byte concatenation: MD5 in bytes
				// 0–15, then SHA-1 in bytes 16–35, both over the same handshake bytes. The DSA and
				// EC branches later take only the SHA-1 part by starting at offset 16.
				if (this.FVersion != 16)
				{
					SetLength(ref AHashMsgs, 36);
					using (Hash = new TElHashFunction(SB_ALGORITHM_DGST_MD5))
					{
						Hash.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
						AHashMsgsMD5 = Hash.Finish();
					}
					using (Hash = new TElHashFunction(SB_ALGORITHM_DGST_SHA1))
					{
						Hash.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
						AHashMsgsSHA = Hash.Finish();
					}
					SBMove(AHashMsgsMD5, 0, AHashMsgs, 0, 16);
					SBMove(AHashMsgsSHA, 0, AHashMsgs, 16, 20);
				}
				else
				{
					// A DSA client signature algorithm forces SHA-1, whose 20-byte output matches
					// the fixed input length the DSA branch signs; other algorithms use the hash
					// derived from FClientCertHashAlgorithm.
					if (this.FClientCertSigAlgorithm == TSBSignatureAlgorithm.saDSA)
						HashAlgorithm = SB_ALGORITHM_DGST_SHA1;
					else
						HashAlgorithm = gos(this.FClientCertHashAlgorithm);
					try
					{
						using (Hash = new TElHashFunction(HashAlgorithm))
						{
							Hash.Update(FByteHandshakeBuffer, 0, FByteHandshakeBufferIndex);
							AHashMsgs = Hash.Finish();
						}
					}
					catch (System.Exception E)
					{
						// If the default handler asks for it the exception is rethrown. Otherwise
						// a failing hash ends the handshake with a fatal handshake_failure alert,
						// an error report and a closed connection, and no CertificateVerify is
						// sent; the outer finally still releases the hash arrays.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;
						SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adHandshakeFailure);
						DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adHandshakeFailure), true, false);
						DoCloseConnection(TSBCloseReason.crError);
						return;
					}
				}

				// Certificate URLs are used only when both this side and the peer enabled the
				// extension. Local X.509 certificates are used unless the peer enabled the client
				// certificate type extension with a type other than X.509. Among those other
				// types, a raw key comes from FClientRawKeys and any other type goes through a
				// handler.
				CertURLs = FExtensions.ClientCertURLs.Enabled && FPeerExtensions.ClientCertURLs.Enabled;
				LocalCertificates = !(FPeerExtensions.ClientCertificateType.Enabled && ((int)FPeerExtensions.ClientCertificateType.CertType != (int)SBSSLConstants.TElSSLCertificateType.ctX509));
				RawKeyProvided = FPeerExtensions.ClientCertificateType.Enabled && ((int)FPeerExtensions.ClientCertificateType.CertType == (int)SBSSLConstants.TElSSLCertificateType.ctRawKey);
				CertTypeHandler = null;

				if (!CertURLs)
				{
					if (LocalCertificates)
					{
						// Only the first entry of FClientCertificates is signed with.
						Certificate = FClientCertificates[0];
					}
					else
					{
						if (RawKeyProvided)
						{
							// An index of -1 means no raw key was selected, so the handshake is
							// aborted with a fatal bad_certificate alert.
							if (this.FClientRawKeyIndex == -1)
							{
								SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadCertificate);
								DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadCertificate), true, false);
								DoCloseConnection(TSBCloseReason.crError);
								return;
							}
							RawKey = FClientRawKeys[FClientRawKeyIndex];
						}
						else
						{
							// A null handler means the negotiated certificate type has no handler;
							// that aborts with bad_certificate just as a missing raw key does.
							CertTypeHandler = GetCertTypeHandler(FPeerExtensions.ClientCertificateType.CertType);
							if (CertTypeHandler == null)
							{
								SSLSendAlert(TSBAlertLevel.alFatal, TSBAlertDescription.adBadCertificate);
								DoError(ConvertAlertDescriptionToErrorCode(TSBAlertDescription.adBadCertificate), true, false);
								DoCloseConnection(TSBCloseReason.crError);
								return;
							}
						}
					}

					try
					{
						// The three branches test, in order, for RSA, DSA and EC key material from
						// whichever source was selected above. Any other key kind leaves
						// SignatureLength at 0, so DataLength becomes 2.
						if ((LocalCertificates &&
							(Certificate.KeyMaterial is TElRSAKeyMaterial)) || ((!LocalCertificates &&
							RawKeyProvided &&
							(RawKey is TElRSAKeyMaterial))) || ((!LocalCertificates &&
							!RawKeyProvided &&
							(CertTypeHandler.GetKeyMaterial() is TElRSAKeyMaterial))))
						{
							RSAMaterial = new TElRSAKeyMaterial();
							try
							{
								if (!LocalCertificates)
								{
									if (RawKeyProvided)
										RSAMaterial.Assign(RawKey);
									else
										RSAMaterial.Assign((CertTypeHandler).GetKeyMaterial());
								}
								else
								{
									RSAMaterial.Assign(Certificate.KeyMaterial);
								}

								RSA = new TElRSAPublicKeyCrypto();
								try
								{
									// Versions other than 16 sign the raw 36-byte MD5+SHA-1 value
									// without an algorithm prefix. Version 16 uses PKCS#1 with the
									// prefix and records the hash code and signature code 1 in
									// bytes 9 and 10.
									if (this.FVersion != 16)
									{
										RSA.CryptoType = TSBRSAPublicKeyCryptoType.rsapktSSL3;
										RSA.UseAlgorithmPrefix = false;
										signHashOffset = 0;
									}
									else
									{
										RSA.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
										RSA.UseAlgorithmPrefix = true;
										RSA.HashAlgorithm = HashAlgorithm;
										signHashOffset = 2;
										FOutBuffer[9] = (byte)gop(HashAlgorithm);
										FOutBuffer[10] = (byte)1;
									}

									RSA.InputIsHash = true;
									RSA.KeyMaterial = RSAMaterial;
									// The cap is the room left after the header and length field
									// in a 65536-byte span; with signHashOffset 2 it is 65536 − 13
									// = 65523. It is the output capacity given to SignDetached and
									// the upper bound a remote signature must not exceed.
									SignatureLength = 65536 - (9 + signHashOffset + 2);
									// Remote signing is used only when a remote certificate index
									// is set and an OnRemoteSign handler is assigned. Otherwise
									// the signature is made locally into DER and copied after the
									// length field.
									if (this.FRemoteSigningParams.CertificateIndex < 0 || this.FOnRemoteSign == null)
									{
										SetLength(ref DER, SignatureLength);
										RSA.SignDetached(AHashMsgs, 0, (AHashMsgs != null) ? AHashMsgs.Length : 0, ref DER, 0, ref SignatureLength);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									else
									{
										DER = SignRemote(RSAMaterial, RSA, AHashMsgs);
										if ((DER != null ? DER.Length : 0) > SignatureLength)
											RaiseInternalException();
										SignatureLength = (DER != null ? DER.Length : 0);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									// The length is written once the signature is known, as two
									// big-endian bytes; for 256 these are 0x01 and 0x00.
									FOutBuffer[9 + signHashOffset + 0] = (byte)((SignatureLength >> 8) & 0xff);
									FOutBuffer[9 + signHashOffset + 1] = (byte)((SignatureLength >> 0) & 0xff);
								}
								finally
								{
									SBUtils.__Global.FreeAndNil(ref RSA);
								}
							}
							finally
							{
								SBUtils.__Global.FreeAndNil(ref RSAMaterial);
							}
						}
						else if ((LocalCertificates &&
							(Certificate.KeyMaterial is TElDSAKeyMaterial)) || ((!LocalCertificates &&
							RawKeyProvided &&
							(RawKey is TElDSAKeyMaterial))) || ((!LocalCertificates &&
							!RawKeyProvided &&
							(CertTypeHandler.GetKeyMaterial() is TElDSAKeyMaterial))))
						{
							DSAMaterial = new TElDSAKeyMaterial();
							try
							{
								if (!LocalCertificates)
								{
									if (RawKeyProvided)
										DSAMaterial.Assign(RawKey);
									else
										DSAMaterial.Assign(CertTypeHandler.GetKeyMaterial());
								}
								else
								{
									DSAMaterial.Assign(Certificate.KeyMaterial);
								}

								// In version 16 DSA announces SHA-1 regardless of HashAlgorithm,
								// consistent with the forced SHA-1 hash earlier, and uses
								// signature code 2.
								if (this.FVersion == 16)
								{
									signHashOffset = 2;
									FOutBuffer[9] = (byte)gop(SB_ALGORITHM_DGST_SHA1);
									FOutBuffer[10] = (byte)2;
								}
								else
									signHashOffset = 0;
								DSA = new TElDSAPublicKeyCrypto();
								try
								{

									DSA.InputIsHash = true;
									DSA.KeyMaterial = DSAMaterial;
									SignatureLength = 65536 - (9 + signHashOffset + 2);
									// signHashSize is the start offset into AHashMsgs. A value of
									// 16 skips the MD5 part of the 36-byte value, so both versions
									// sign exactly 20 SHA-1 bytes.
									if (this.FVersion != 16)
										signHashSize = 0x10;
									else
										signHashSize = 0;
									if (this.FRemoteSigningParams.CertificateIndex < 0 || this.FOnRemoteSign == null)
									{
										SetLength(ref DER, SignatureLength);
										DSA.SignDetached(AHashMsgs, signHashSize, 20, ref DER, 0, ref SignatureLength);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									else
									{
										DER = SignRemote(DSAMaterial, DSA, CloneArray(AHashMsgs, signHashSize, 20));
										if ((DER != null ? DER.Length : 0) > SignatureLength)
											RaiseInternalException();
										SignatureLength = (DER != null ? DER.Length : 0);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									FOutBuffer[9 + signHashOffset + 0] = (byte)((SignatureLength >> 8) & 0xff);
									FOutBuffer[9 + signHashOffset + 1] = (byte)((SignatureLength >> 0) & 0xff);
								}
								finally
								{
									SBUtils.__Global.FreeAndNil(ref DSA);
								}
							}
							finally
							{
								SBUtils.__Global.FreeAndNil(ref DSAMaterial);
							}
						}
						else if ((LocalCertificates &&
							(Certificate.KeyMaterial is TElECKeyMaterial)) || ((!LocalCertificates &&
							RawKeyProvided &&
							(RawKey is TElECKeyMaterial))) || ((!LocalCertificates &&
							!RawKeyProvided &&
							(CertTypeHandler.GetKeyMaterial() is TElECKeyMaterial))))
						{
							ECMaterial = new TElECKeyMaterial();
							try
							{
								if (!LocalCertificates)
								{
									if (RawKeyProvided)
										ECMaterial.Assign(RawKey);
									else
										ECMaterial.Assign(CertTypeHandler.GetKeyMaterial());
								}
								else
								{
									ECMaterial.Assign(Certificate.KeyMaterial);
								}

								// EC uses signature code 3 with the negotiated hash code.
								if (this.FVersion == 16)
								{
									signHashOffset = 2;
									FOutBuffer[9] = (byte)gop(HashAlgorithm);
									FOutBuffer[10] = (byte)3;
								}
								else
									signHashOffset = 0;

								EC = new TElECDSAPublicKeyCrypto();
								try
								{
									EC.InputIsHash = true;
									EC.KeyMaterial = ECMaterial;
									EC.HashAlgorithm = HashAlgorithm;
									SignatureLength = 65536 - (9 + signHashOffset + 2);

									// Without version 16 the EC input is the 20 SHA-1 bytes at
									// offset 16. With it, the input is the whole single hash,
									// whose length depends on the negotiated algorithm.
									if (this.FVersion != 16)
									{
										signHashSize = 0x10;
										signHashLength = 0x14;
									} else
									{
										signHashSize = 0;
										signHashLength = AHashMsgs != null ? AHashMsgs.Length : 0;
									}

									if (FRemoteSigningParams.CertificateIndex < 0 || this.FOnRemoteSign == null)
									{
										SetLength(ref DER, SignatureLength);
										EC.SignDetached(AHashMsgs, signHashSize, signHashLength, ref DER, 0, ref SignatureLength);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									else
									{
										DER = SignRemote(ECMaterial, EC, CloneArray(AHashMsgs, signHashSize, signHashLength));
										if ((DER != null ? DER.Length : 0) > SignatureLength)
											RaiseInternalException();
										SignatureLength = (DER != null ? DER.Length : 0);
										SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
									}
									FOutBuffer[9 + signHashOffset + 0] = (byte)((SignatureLength >> 8) & 0xff);
									FOutBuffer[9 + signHashOffset + 1] = (byte)((SignatureLength >> 0) & 0xff);
								}
								finally
								{
									SBUtils.__Global.FreeAndNil(ref EC);
								}
							}
							finally
							{
								SBUtils.__Global.FreeAndNil(ref ECMaterial);
							}
						}
						else
							SignatureLength = 0;
					}
					catch (System.Exception E)
					{
						// On a signing failure the message still goes out, with SignatureLength 0
						// and bytes 9 and 10 cleared. DataLength then counts only signHashOffset
						// plus the 2-byte length field.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
							throw;
						SignatureLength = 0;
						FOutBuffer[9] = 0;
						FOutBuffer[10] = 0;
					}

					DataLength = SignatureLength + signHashOffset + 2;
				}
				else
				{
					

					// In the certificate URL path DataLength stays 0, so an empty body is sent,
					// unless the first URL entry holds a secret RSA key.
					DataLength = 0;

					if (FExtensions.ClientCertURLs.Count > 0 &&
						FExtensions.ClientCertURLs[0].PrivateKey.SecretKey &&
						FExtensions.ClientCertURLs[0].PrivateKey is TElRSAKeyMaterial)
					{
						try
						{
							if (FExtensions.ClientCertURLs[0].PrivateKey is TElRSAKeyMaterial)
							{
								RSA = new TElRSAPublicKeyCrypto();
								try
								{
									RSA.KeyMaterial = FExtensions.ClientCertURLs[0].PrivateKey as TElRSAKeyMaterial;
									RSA.InputIsHash = true;
									if (this.FVersion != 16)
									{
										RSA.UseAlgorithmPrefix = false;
										RSA.CryptoType = TSBRSAPublicKeyCryptoType.rsapktSSL3;
									}
									else
									{
										RSA.UseAlgorithmPrefix = true;
										RSA.CryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
										RSA.HashAlgorithm = HashAlgorithm;
										signHashOffset = 2;
										FOutBuffer[9] = (byte)gop(HashAlgorithm);
										FOutBuffer[10] = (byte)1;
									}
									

									if (this.FRemoteSigningParams.CertificateIndex < 0 || this.FOnRemoteSign == null)
									{
										// SignatureLength is reset to 0 before the first call. DER
										// is then resized to whatever length that call left in
										// SignatureLength before signing into it again.
										SignatureLength = 0;
										RSA.SignDetached(AHashMsgs, 0, (AHashMsgs != null) ? AHashMsgs.Length : 0, ref DER, 0, ref SignatureLength);

										SetLength(ref DER, SignatureLength);
										RSA.SignDetached(AHashMsgs, 0, (AHashMsgs != null) ? AHashMsgs.Length : 0, ref DER, 0, ref SignatureLength);
									}
									else
									{
										// Only the remote path sets a cap here, and it is used
										// solely to reject an oversized remote signature.
										SignatureLength = 65536 - (9 + signHashOffset + 2);
										DER = SignRemote(RSA.KeyMaterial, RSA, AHashMsgs);
										if ((DER != null ? DER.Length : 0) > SignatureLength)
											RaiseInternalException();
										SignatureLength = (DER != null ? DER.Length : 0);
									}
								}
								finally
								{
									SBUtils.__Global.FreeAndNil(ref RSA);
								}
							}
							else if (FExtensions.ClientCertURLs[0].PrivateKey is TElDSAKeyMaterial)
							{
								if (this.FVersion == 16)
								{
									signHashOffset = 2;
									FOutBuffer[9] = (byte)gop(SB_ALGORITHM_DGST_SHA1);
									FOutBuffer[10] = (byte)2;
								}
								else
									signHashOffset = 0;
								DSAMaterial = new TElDSAKeyMaterial();
								try
								{

									DSAMaterial.Assign(FExtensions.ClientCertURLs[0].PrivateKey as TElDSAKeyMaterial);

									DSA = new TElDSAPublicKeyCrypto();
									try
									{
										DSA.InputIsHash = true;
										DSA.KeyMaterial = DSAMaterial;
										SignatureLength = 65536 - (9 + signHashOffset + 2);
										if (this.FVersion != 16)
											signHashSize = 0x10;
										else
											signHashSize = 0;

										if (this.FRemoteSigningParams.CertificateIndex < 0 || this.FOnRemoteSign == null)
										{
											SetLength(ref DER, SignatureLength);
											DSA.SignDetached(AHashMsgs, signHashSize, 20, ref DER, 0, ref SignatureLength);
										}
										else
										{
											DER = SignRemote(DSAMaterial, DSA, CloneArray(AHashMsgs, signHashSize, 20));
											if ((DER != null ? DER.Length : 0) > SignatureLength)
												RaiseInternalException();
											SignatureLength = (DER != null ? DER.Length : 0);
										}
									}
									finally
									{
										SBUtils.__Global.FreeAndNil(ref DSA);
									}
								}
								finally
								{
									SBUtils.__Global.FreeAndNil(ref DSAMaterial);
								}
							}			
							else
								SignatureLength = 0;
						}
						catch (System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
								throw;
							SignatureLength = 0;
						}					
						// The length, the signature and DataLength are written once for every
						// outcome of this path, including a failure where SignatureLength is 0.
						FOutBuffer[9 + signHashOffset + 0] = (byte)((SignatureLength >> 8) & 0xff);
						FOutBuffer[9 + signHashOffset + 1] = (byte)((SignatureLength >> 0) & 0xff);
						SBMove(DER, 0, FOutBuffer, 9 + signHashOffset + 2, SignatureLength);
						DataLength = SignatureLength + signHashOffset + 2;				
					}
				}
				// The body is taken from FOutBuffer starting at index 9, for DataLength bytes.
				TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htCertificateVerify, FOutBuffer, 9, DataLength);
			}
			finally
			{
				// Runs on every exit, including the early returns after alerts.
				ReleaseArray(ref AHashMsgs);
				ReleaseArray(ref AHashMsgsMD5);
				ReleaseArray(ref AHashMsgsSHA);
			}
		}

		/// <summary>
		/// Only logs and delegates to TLS1SendOnChangeCipherSpecLayer.
		/// </summary>
		protected internal void TLS1SendChangeCipherSpec()
		{
			TElSSLClient self = this;
			if ((SBDumper.__Global.Dumper != null) &&
				!(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendChangeCipherSpec", "Start");
			}
			self.TLS1SendOnChangeCipherSpecLayer();
		}
		protected internal void TLS1SendClientFinished()
		{
			TElSSLClient self = this;
			byte[] AHashSrv;

			if ((SBDumper.__Global.Dumper != null) &&
				!(SBDumper.__Global.Dumper.Level == SBDumper.TSBDumperDetailLevel.ddlOff))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, self.InternalObjectID, "SSLClient", "SBSSLClient", "TElSSLClient", "TLS1SendClientFinished", "Start");
			}

			// With FSecureHandshake the client sequence number restarts at 0 before the Finished
			// message is sent.
			if (this.FSecureHandshake)
				this.FTLS1ClientSeqNum = 0;

			// Keys are derived here only on the first handshake; during renegotiation they are not
			// recalculated at this point.
			if (!this.FRenegotiating)
				self.TLS1CalculateKeys();

			AHashSrv = self.TLS1CalculateFinishedDigest(TSBRole.sClient);

			// The full digest is kept in FLastClientVerify, but only its first 12 bytes are copied
			// to FOutBuffer at offset 9 and sent.
			FLastClientVerify = AHashSrv;
			SBMove(AHashSrv, 0, FOutBuffer, 9, 12);
			self.TLS1SendOnHandshakeLayer(TSSL3HandshakeType.htFinished, FOutBuffer, 9, 12);

			// After a first handshake the state waits in FinishedSent, while on renegotiation it
			// returns directly to encrypted data transfer. The DTLS handshake message sequence is
			// reset afterwards.
			FTLS1State = TSSL3State.st3FinishedSent;
			if (this.FRenegotiating)
				FTLS1State = TSSL3State.st3EncryptedDataTransfer;

			this.FDTLSHandshakeMessageSeq = 0;
		}

		/// <summary>
		/// Message body: one chain-type byte, then a 2-byte big-endian length of all entries. Each
		/// entry is a 2-byte URL length, the URL bytes, a 1-byte hash flag and, when the flag is 1,
		/// a 20-byte hash.
		/// </summary>
		protected internal void TLS1SendClientCertificateURLs()
		{
			int i;
			byte[] AURLString = null;
			byte[] AURLEntry = null;
			byte[] AFullRec = null;
			try
			{
				SetLength(ref AFullRec, 3);
				// Any chain type other than individual certs or PKIPath returns before anything is
				// sent.
				if (this.FExtensions.ClientCertURLs.ChainType == TSBCertChainType.cctIndividualCerts)
				{
					AFullRec[0] = (byte)TSBCertChainType.cctIndividualCerts;
				}
				else if (this.FExtensions.ClientCertURLs.ChainType == TSBCertChainType.cctPKIPath)
				{
					AFullRec[0] = (byte)TSBCertChainType.cctPKIPath;
				}
				else
				{
					return;
				}
				SetLength(ref AURLString, 0);
				int j;
				int k = 0;
				// The loop runs i from 0 to Count-1, and upperBound is bumped so the do-while
				// stops after the last index. With Count 0 the loop is skipped, k stays 0 and a
				// 3-byte message is sent.
				int upperBound = FExtensions.ClientCertURLs.Count - 1;
				i = 0;
				if (i <= upperBound)
				{
					upperBound++;
					do
					{
						AURLString = BytesOfString(FExtensions.ClientCertURLs[i].URL);
						j = AURLString != null ? AURLString.Length : 0;

						/* URL is always present! */
						SetLength(ref AURLEntry, j + 3);

						AURLEntry[0] = (byte)((j >> 8) & 0xFF);
						AURLEntry[1] = (byte)((j >> 0) & 0xFF);

						SBMove(AURLString, 0, AURLEntry, 2, j);

						/* Process HashValue (currently only sha-1) */
						if (FExtensions.ClientCertURLs[i].Hash != null && FExtensions.ClientCertURLs[i].Hash.Length == 20)
						{
							// The entry grows from j+3 to j+23 to hold the 20-byte hash. For a
							// 10-byte URL an entry is 33 bytes with a hash and 13 without.
							SetLength(ref AURLEntry, j + 23);

							/* Hash is present, 1 byte. */
							AURLEntry[j + 2] = 1;

							SBMove(FExtensions.ClientCertURLs[i].Hash, 0, AURLEntry, j + 3, 20);

						}
						else
						{
							// A null hash, or one of any length other than 20, sets the flag to 0
							// and adds no hash bytes.
							AURLEntry[j + 2] = 0;
						}

						/* Add elements of this entry to the main sequence. */
						j = AURLEntry != null ? AURLEntry.Length : 0;
						// AFullRec grows by each entry, and k tracks the entries' total size,
						// excluding the 3-byte header.
						SetLength(ref AFullRec, 3 + k + j);

						SBMove(AURLEntry, 0, AFullRec, 3 + k, j);

						k += j;

						i++;
					}
					while (i != upperBound);
				}
				// Written after the loop, once k is final.
				AFullRec[1] = (byte)((k >> 8) & 0xFF);
				AFullRec[2] = (byte)((k >> 0) & 0xFF);

				/* ClientCertURL message header. Send the thing. */
				this.TLS1SendOnHandshakeLayer(
					TSSL3HandshakeType.htCertificateURL, AFullRec, 0,
					(AFullRec != null ? AFullRec.Length : 0));
			}
			finally
			{
				ReleaseArray(ref AURLString);
				ReleaseArray(ref AURLEntry);
				ReleaseArray(ref AFullRec);
			}
		}
	}
	#endregion
}
