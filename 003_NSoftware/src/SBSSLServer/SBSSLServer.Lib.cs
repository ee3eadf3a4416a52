/*
 * Builds and sends the server's key-exchange handshake message for the negotiated cipher suite,
 * laying its bytes out directly in the shared FOutBuffer. An optional PSK identity-hint block is
 * written first, and its size becomes LenOffset, the start of everything after it. The
 * key-exchange algorithm then picks one of three layouts: EC parameters plus a public point, DH
 * P/G/Y, or SRP N/G/salt/B. For RSA, DSA or ECDSA suites, the client random, the server random and
 * the parameter bytes are then hashed and signed, and the signature is appended. Any failure sends
 * a fatal alert, reports an error and closes the connection before returning.
 */
using TElCustomCryptoProvider = SBCryptoProv.TElCustomCryptoProvider;

using System;


namespace SBSSLServer
{
	public partial class TElSSLServer : SBSSLCommon.TElSSLClass
	{
		/// <summary>
		/// Called with FTLS1SecureParams, FECParams, FDSSParams, FSRPParams and the certificate/key
		/// storage already set up by the handshake. FOutBuffer must be large enough for the whole
		/// message, because every write indexes it directly without bounds checks.
		/// </summary>
		protected internal void TLS1SendServerKeyExchange()
		{
			#region Local variables
			const int HashSHA1 = 28929;
			const int HashMD5 = 28930;
			const int VersionTLS12 = 16;
			const int HandshakeServerKeyExchange = 12;
			const int TlsWrongCurve = 25088;
			// Scratch lengths reused by every branch. In the EC branch, Sizes[2] also holds the
			// signature length. In the SRP branch, the four slots hold the salt, G, N and B
			// lengths.
			int[] Sizes = {0,0,0,0};
			int Ptr, KeyLen, Len, Ln, LenOffset = 0, SigLen;
			SBHashFunction.TElHashFunction MD;
			object Obj;
			byte[] Tmp = null, Tmp2 = null, PSKIdentityHint = null, OutSignature = null,
				P = null, G = null, Y = null, SRPP = null, SRPG = null, SRPs = null, SRPB = null;
			SBPublicKeyCrypto.TElDSAPublicKeyCrypto DSA;
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto ECDSA;
			SBPublicKeyCrypto.TElDHKeyMaterial KeyMaterial;
			#endregion
			// Null-safe length, so a missing array counts as zero bytes everywhere below.
			int ByteArrayLen(byte[] Arr)
			{
				return (Arr == null) ? 0 : Arr.Length;
			}
			// Debug trace, written only when a dumper exists and its level is not ddlNoDump.
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNoDump))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSLServer", "SBSSLServer", "TElSSLServer", "TLS1SendServerKeyExchange", "Start");
			}
			
			// In/out size for FECParams.SavePublic: the first call reports the needed size here,
			// and the second fills the buffer.
			int oPtr = 0; 
			
			int tmpByteArraySize = 0;
			// Starts these working arrays as empty rather than null, so the later SavePublic size
			// query receives an existing zero-length buffer.
			SBUtils.__Global.SetLength(ref P, tmpByteArraySize);
			SBUtils.__Global.SetLength(ref G, tmpByteArraySize);
			SBUtils.__Global.SetLength(ref Y, tmpByteArraySize);
			SBUtils.__Global.SetLength(ref SRPB, tmpByteArraySize);
			try
			
			{
				SBUtils.__Global.SetLength(ref PSKIdentityHint, 0);
				SBSSLCommon.TElSSLCertificateTypeHandler Handler;
				bool Result;
				if ((((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHEPSK)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSAPSK)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK))))
				{
					// The hint is UTF-8 encoded and prefixed with a two-byte big-endian length.
					// For example, a three-character ASCII hint gives bytes 00 03 followed by the
					// three characters, and LenOffset becomes 5.
					PSKIdentityHint = SBStrUtils.__Global.StrToUTF8(FExtensions.PSKIdentityHint);
					Sizes[0] = ByteArrayLen( PSKIdentityHint);
					// A plain kaPSK suite with no hint sends no key-exchange message at all. The
					// other PSK suites still emit the two zero length bytes and continue.
					if ((((Sizes[0] == 0)) && (((int)(FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm) == ((int)(SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK))))))
					{
						return;
					}
					FOutBuffer[0] = (byte)((Sizes[0] >> 8) & 255);
					FOutBuffer[1] = (byte)(Sizes[0] & 255);
					SBUtils.__Global.SBMove(PSKIdentityHint, 0, FOutBuffer, 2, Sizes[0]);
					LenOffset = Sizes[0] + 2;
				}
				else
				{
					// Non-PSK suites, including kaSRP, start their parameters at offset 0, so
					// LenOffset is zero in the SRP path below.
					LenOffset = 0;
				}
				if ((((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_ECDSA)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_anon)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK))))
				{
					// The first byte after the hint is the curve type, and it decides whether a
					// curve identifier or explicit curve parameters follow.
					FOutBuffer[0+LenOffset] = (byte)((FECCurveType & 255));
					if (FECCurveType == 3)
					{
						// GetTlsCurveByCurve maps the internal curve to its two-byte wire
						// identifier. TlsWrongCurve means there is no such mapping, which ends the
						// handshake with illegal_parameter.
						KeyLen = SBSSLCommon.__Global.GetTlsCurveByCurve( FECParams.Curve);
						if ((KeyLen == (TlsWrongCurve)))
						{
							TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adIllegalParameter);

							DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adIllegalParameter), true, false);

							DoCloseConnection(SBUtils.TSBCloseReason.crError);
							return;
						}
						FOutBuffer[1+LenOffset] = (byte)(((KeyLen >> 8) & 255));
						FOutBuffer[2+LenOffset] = (byte)((KeyLen & 255));
						Ptr = 3+LenOffset;
					}
					else
					{
						if (FECCurveType == 1)
						{
							// Curve type 1 writes P with a two-byte length. Any type other than 1
							// or 3 writes a fixed block of M, K1, K2 and K3, each a two-byte
							// big-endian value, with the literal marker bytes shown.
							P = FECParams.P;
							Sizes[0] = ByteArrayLen( P);
							FOutBuffer[1+LenOffset] = (byte)(((Sizes[0] >> 8) & 255));
							FOutBuffer[2+LenOffset] = (byte)((Sizes[0] & 255));
							SBUtils.__Global.SBMove(P, 0, FOutBuffer, 3+LenOffset, Sizes[0]);
							Ptr = 3+Sizes[0]+LenOffset;
						}
						else
						{
							FOutBuffer[1+LenOffset] = 2;
							FOutBuffer[2+LenOffset] = (byte)(((FECParams.M >> 8) & 255));
							FOutBuffer[3+LenOffset] = (byte)((FECParams.M & 255));
							FOutBuffer[4+LenOffset] = 2;
							FOutBuffer[5+LenOffset] = 2;
							FOutBuffer[6+LenOffset] = (byte)(((FECParams.K1 >> 8) & 255));
							FOutBuffer[7+LenOffset] = (byte)((FECParams.K1 & 255));
							FOutBuffer[8+LenOffset] = 2;
							FOutBuffer[9+LenOffset] = (byte)(((FECParams.K2 >> 8) & 255));
							FOutBuffer[10+LenOffset] = (byte)((FECParams.K2 & 255));
							FOutBuffer[11+LenOffset] = 2;
							FOutBuffer[12+LenOffset] = (byte)(((FECParams.K3 >> 8) & 255));
							FOutBuffer[13+LenOffset] = (byte)((FECParams.K3 & 255));
							Ptr = 14+LenOffset;
						}
						// Both explicit forms then append A, B, Base and N, each with a two-byte
						// length, and close with a marker byte and a two-byte H. Ptr advances by 2
						// plus each field's size.
						P = FECParams.A;
						Sizes[0] = ByteArrayLen( P);
						FOutBuffer[0+Ptr] = (byte)(((Sizes[0] >> 8) & 255));
						FOutBuffer[1+Ptr] = (byte)((Sizes[0] & 255));
						SBUtils.__Global.SBMove(P, 0, FOutBuffer, 2+Ptr, Sizes[0]);
						Ptr += 2+Sizes[0];
						P = FECParams.B;
						Sizes[0] = ByteArrayLen( P);
						FOutBuffer[0+Ptr] = (byte)(((Sizes[0] >> 8) & 255));
						FOutBuffer[1+Ptr] = (byte)((Sizes[0] & 255));
						SBUtils.__Global.SBMove(P, 0, FOutBuffer, 2+Ptr, Sizes[0]);
						Ptr += 2+Sizes[0];
						P = FECParams.Base;
						Sizes[0] = ByteArrayLen( P);
						FOutBuffer[0+Ptr] = (byte)(((Sizes[0] >> 8) & 255));
						FOutBuffer[1+Ptr] = (byte)((Sizes[0] & 255));
						SBUtils.__Global.SBMove(P, 0, FOutBuffer, 2+Ptr, Sizes[0]);
						Ptr += 2+Sizes[0];
						P = FECParams.N;
						Sizes[0] = ByteArrayLen( P);
						FOutBuffer[0+Ptr] = (byte)(((Sizes[0] >> 8) & 255));
						FOutBuffer[1+Ptr] = (byte)((Sizes[0] & 255));
						SBUtils.__Global.SBMove(P, 0, FOutBuffer, 2+Ptr, Sizes[0]);
						Ptr += 2+Sizes[0];
						FOutBuffer[0+Ptr] = (byte)2;
						FOutBuffer[1+Ptr] = (byte)(((FECParams.H >> 8) & 255));
						FOutBuffer[2+Ptr] = (byte)((FECParams.H & 255));
						Ptr += 3;
					}
					Sizes[0] = 0;
					// Two specific curve identifiers skip SavePublic and copy FECParams.Y as the
					// public value. All other curves serialize the point through SavePublic.
					if ((((FECParams.Curve != 25167)) && ((FECParams.Curve != 25168))))
					{
						// The first call only learns the encoded size into oPtr. After the buffer
						// is resized, the second call writes the point, which is then copied with
						// a one-byte length prefix, so points over 255 bytes would have their
						// length truncated.
						FECParams.SavePublic(ref P, 0, ref oPtr);
						SBUtils.__Global.SetLength(ref P, oPtr);
						FECParams.SavePublic(ref P,0, ref oPtr);
						FOutBuffer[0+Ptr] = (byte)((oPtr & 255));
						SBUtils.__Global.SBMove(P, 0, FOutBuffer, 1+Ptr, oPtr);
						Sizes[0] = oPtr;
					}
					else
					{
						Sizes[0] = ByteArrayLen( FECParams.Y);
						FOutBuffer[0+Ptr] = (byte)((Sizes[0] & 255));
						SBUtils.__Global.SBMove(FECParams.Y, 0, FOutBuffer, 1+Ptr, Sizes[0]);
					}
					Ptr += 1+Sizes[0];
					// A value of -2 means no signature, so Ptr+Sizes[2]+2 at the send equals Ptr.
					// For example, with ECDH_anon and parameters ending at Ptr = 70, exactly 70
					// bytes are sent.
					Sizes[2] = -2;
					if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saRSA))
					{
						if ((FVersion != VersionTLS12))
						{
							// Before TLS 1.2, the signed value is a 36-byte concatenation: the
							// HashMD5 digest in bytes 0–15 and the HashSHA1 digest in bytes 16–35.
							// Both digests cover ClientRandom (32 bytes), ServerRandom (32 bytes)
							// and the parameter bytes written so far.
							SBUtils.__Global.SetLength(ref Tmp2, 36);
							MD = new SBHashFunction.TElHashFunction(HashMD5, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, 0, Ptr);
								Tmp = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 0, 16);
							SBUtils.__Global.ReleaseArray(ref Tmp);
							MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, 0, Ptr);
								Tmp = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 16, 20);
							SBUtils.__Global.ReleaseArray(ref Tmp);
						}
						else
						{
							// At TLS 1.2, a single digest is taken with the certificate's hash
							// algorithm. The two algorithm bytes are written after hashing, so
							// they are not part of the signed data, and Ptr moves past them.
							MD = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, 0, Ptr);
								Tmp2 = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							FOutBuffer[Ptr] = (byte)(gib(FCertHashAlgorithm));
							FOutBuffer[Ptr+1] = (byte)(1);
							Ptr += 2;
						}
						// The signing key comes from one of three sources: raw-key storage, a
						// certificate-type handler for non-X.509 certificate types, or the X.509
						// certificate store. Each gives a capacity of key size plus 16 and signs
						// into FOutBuffer at Ptr+2, leaving room for the length prefix.
						if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
						{
							if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
							{
								Sizes[2] = FKeyStorage[FCertificateIndex].Bits+16;
								Result = SignRSAKey(FKeyStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref Sizes[2]);
							}
							else
							{
								// A non-X.509, non-raw certificate type needs a registered
								// handler. Without one, the handshake fails with no_certificate.
								Handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
								if (Handler == null)
								{
									TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adNoCertificate);

									DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adNoCertificate), true, false);

									DoCloseConnection(SBUtils.TSBCloseReason.crError);
									return;
								}
								Sizes[2] = Handler.GetPublicKeySize()+16;
								Result = SignRSAKey(Handler.GetKeyMaterial(), Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref Sizes[2]);
							}
						}
						else
						{
							Sizes[2] = FCertStorage[FCertificateIndex].GetPublicKeySize()+16;
							Result = SignRSA(FCertStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref Sizes[2]);
						}
						// A failed RSA signature aborts with internal_error and also sets FError,
						// which the other failure paths here do not set.
						if (!(Result))
						{
							TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adInternalError);
							DoError(73735, true, false);
							DoCloseConnection(SBUtils.TSBCloseReason.crError);
							FError = true;
							return;
						}
						// The signer updated Sizes[2] to the actual signature length, and that
						// length is written in front of the signature.
						FOutBuffer[Ptr] = (byte)(((Sizes[2] >> 8) & 255));
						FOutBuffer[Ptr+1] = (byte)((Sizes[2] & 255));
					}
					else if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saDSA))
					{
						// DSA always signs the first 20 bytes of a HashSHA1 digest over the two
						// randoms and the parameters, regardless of protocol version.
						MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
						try
						{
							MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
							MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
							MD.Update(FOutBuffer, 0, Ptr);
							Tmp = MD.Finish();
						}
						finally
						{
							Obj = MD;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
						try
						{
							DSA = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto((TElCustomCryptoProvider)null);
							try
							{
								DSA.KeyMaterial = FDSSParams;
								DSA.InputIsHash = true;
								// Signs locally unless remote signing is configured for this same
								// certificate index and the FOnRemoteSign handler is assigned.
								if ((((FRemoteSigningParams.CertificateIndex != FCertificateIndex)) || ((FOnRemoteSign == null))))
								{
									// The first SignDetached call, with a zero length, only
									// reports the required signature size. The buffer is then
									// sized and the second call produces the signature.
									Sizes[2] = 0;
									DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref Sizes[2]);
									SBUtils.__Global.SetLength(ref OutSignature, Sizes[2]);
									DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref Sizes[2]);
								}
								else
								{
									OutSignature = SignRemote(FDSSParams, DSA, Tmp);
									// A remote signature must be non-empty and fit the buffer with
									// a margin. For example, with Ptr = 300 it may be at most
									// 65536-300-512 = 64724 bytes, otherwise an internal exception
									// is raised.
									if ((((ByteArrayLen(OutSignature) == 0)) || ((ByteArrayLen(OutSignature) > (65536-Ptr-512)))))
									{
										RaiseInternalException();
									}
									Sizes[2] = ByteArrayLen( OutSignature);
								}
							}
							finally
							{
								SBUtils.__Global.ReleaseArray(ref Tmp);
								Obj = DSA;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
						}
						catch(System.Exception E)
						{
							// The shared handler decides whether to rethrow. If it does not, the
							// message goes out with a zero-length signature.
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ((SBSSLCommon.TElSSLClass)(this)).InternalObjectID ))
								throw;
							Sizes[2] = 0;
						}
						if ((FVersion == VersionTLS12))
						{
							// TLS 1.2 adds the two signature-and-hash bytes before the signature
							// length. The second byte is 2 for DSA, matching 1 for RSA and 3 for
							// ECDSA elsewhere in this method.
							FOutBuffer[Ptr] = gib(HashSHA1);
							FOutBuffer[Ptr+1] = (byte)(2);
							Ptr += 2;
						}
						FOutBuffer[Ptr] = (byte)(((Sizes[2] >> 8) & 255));
						FOutBuffer[Ptr+1] = (byte)((Sizes[2] & 255));
						SBUtils.__Global.SBMove(OutSignature, 0, FOutBuffer, Ptr+2, Sizes[2]);
					}
					else if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saECDSA))
					{
						// The ECDSA digest defaults to HashSHA1. At TLS 1.2, when the peer sent
						// its signature-algorithms list, the first entry whose signature code is 3
						// and whose hash code is 3, 4, 5 or 6 selects the hash through gic.
						Len = HashSHA1;
						if (((FVersion == VersionTLS12) && (FPeerExtensions.SignatureAlgorithms.Enabled)))
						{
							Ln = FPeerExtensions.SignatureAlgorithms.Count-1;
							KeyLen = 0;
							// The condition means KeyLen <= Count-1. An empty list gives Ln = -1,
							// the loop body never runs, and HashSHA1 is kept.
							for (; ((KeyLen < Ln) || (KeyLen == Ln)); KeyLen++)
							{
								if ((FPeerExtensions.SignatureAlgorithms.get_SignatureAlgorithms(KeyLen) == 3))
								{
									if ((((FPeerExtensions.SignatureAlgorithms[KeyLen] == 3)) || ((FPeerExtensions.SignatureAlgorithms[KeyLen] == 4)) || ((FPeerExtensions.SignatureAlgorithms[KeyLen] == 5)) || ((FPeerExtensions.SignatureAlgorithms[KeyLen] == 6))))
									{
										Len = gic(FPeerExtensions.SignatureAlgorithms[KeyLen]);
										break;
									}
								}
							}
						}
						MD = new SBHashFunction.TElHashFunction(Len, (TElCustomCryptoProvider)null);
						try
						{
							MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
							MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
							MD.Update(FOutBuffer, 0, Ptr);
							Tmp = MD.Finish();
						}
						finally
						{
							Obj = MD;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
						try
						{
							ECDSA = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto((TElCustomCryptoProvider)null);
							try
							{
								ECDSA.KeyMaterial = FECParams;
								ECDSA.InputIsHash = true;
								if ((((FRemoteSigningParams.CertificateIndex != FCertificateIndex)) || ((FOnRemoteSign == null))))
								{
									Sizes[2] = 0;
									// Unlike the DSA path, the whole digest is signed, since its
									// length depends on the hash chosen above.
									ECDSA.SignDetached(Tmp, 0, ByteArrayLen( Tmp), ref OutSignature, 0, ref Sizes[2]);
									SBUtils.__Global.SetLength(ref OutSignature, Sizes[2]);
									ECDSA.SignDetached(Tmp, 0, ByteArrayLen( Tmp), ref OutSignature, 0, ref Sizes[2]);
								}
								else
								{
									OutSignature = SignRemote(FECParams, ECDSA, Tmp);
									if ((((ByteArrayLen(OutSignature) == 0)) || ((ByteArrayLen(OutSignature) > (65536-Ptr-512)))))
									{
										RaiseInternalException();
									}
									Sizes[2] = ByteArrayLen( OutSignature);
								}
							}
							finally
							{
								SBUtils.__Global.ReleaseArray(ref Tmp);
								Obj = ECDSA;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
						}
						catch(System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ((SBSSLCommon.TElSSLClass)(this)).InternalObjectID ))
								throw;
							Sizes[2] = 0;
						}
						if ((FVersion == VersionTLS12))
						{
							// The hash byte is taken from the digest actually used (Len), so the
							// advertised algorithm matches the signature.
							FOutBuffer[Ptr] = gib(Len);
							FOutBuffer[Ptr+1] = (byte)(3);
							Ptr += 2;
						}
						FOutBuffer[Ptr] = (byte)(((Sizes[2] >> 8) & 255));
						FOutBuffer[Ptr+1] = (byte)((Sizes[2] & 255));
						SBUtils.__Global.SBMove(OutSignature, 0, FOutBuffer, Ptr+2, Sizes[2]);
					}
					// The total length is the parameter bytes, plus the optional two algorithm
					// bytes already counted in Ptr, plus the two-byte signature length and the
					// signature itself.
					TLS1SendOnHandshakeLayer(HandshakeServerKeyExchange, FOutBuffer, 0, Ptr+Sizes[2]+2);
				}
				else
				{
					if ((((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHanon)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHEPSK))))
					{
						KeyMaterial = new SBPublicKeyCrypto.TElDHKeyMaterial((TElCustomCryptoProvider)null);
						try
						{
							// The shared server environment holds the DH group. It is read under
							// its shared lock, and the parameters are copied into a local key
							// material before the lock is released.
							__Global.SSLServerEnvironment().FSharedResource.WaitToRead();
							try
							{
								// A configured minimum above the environment's current size makes
								// the environment regenerate its DH group at the minimum length
								// before copying.
								if ((((FMinDHKeyLength != 0)) && ((__Global.SSLServerEnvironment().FBits < FMinDHKeyLength))))
								{
									__Global.SSLServerEnvironment().RegenerateDH(FMinDHKeyLength);
								}
								KeyMaterial.Assign(__Global.SSLServerEnvironment().FDHParams);
								// Result is reused as a flag: fresh per-connection DH values are
								// made when either the environment or this server asks for unique
								// keys. Otherwise, the Y copied from the environment is sent.
								Result = __Global.SSLServerEnvironment().UseUniqueDHKeys ? true : FUseUniqueDHKeys;
							}
							finally
							{
								__Global.SSLServerEnvironment().FSharedResource.Done();
							}
							P = KeyMaterial.P;
							G = KeyMaterial.G;
							Sizes[0] = ByteArrayLen( P);
							Sizes[1] = ByteArrayLen( G);
							if (Result)
							{
								GenerateDHPrivateAndPublicValues(KeyMaterial, __Global.SSLServerEnvironment().Bits);
							}
							Y = KeyMaterial.Y;
							Sizes[2] = ByteArrayLen( Y);
							// The parameters actually sent are kept in FKeyExchangeDHParams, so
							// the later key computation uses the same group and private value.
							FKeyExchangeDHParams.Assign(KeyMaterial);
							// The bodies are placed first and their length prefixes written
							// afterwards, so the layout is len(P) P len(G) G len(Y) Y after
							// LenOffset. For example, with LenOffset 0, a 256-byte P, a 1-byte G
							// and a 256-byte Y give Ptr = 2+256+2+1+2+256 = 519.
							SBUtils.__Global.SBMove(P, 0, FOutBuffer, 2+LenOffset, Sizes[0]);
							SBUtils.__Global.SBMove(G, 0, FOutBuffer, 2+LenOffset+Sizes[0]+2, Sizes[1]);
							SBUtils.__Global.SBMove(Y, 0, FOutBuffer, 2+LenOffset+Sizes[0]+2+Sizes[1]+2, Sizes[2]);
						}
						finally
						{
							Obj = KeyMaterial;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
						FOutBuffer[0+LenOffset] = (byte)(((Sizes[0] >> 8) & 255));
						FOutBuffer[1+LenOffset] = (byte)((Sizes[0] & 255));
						FOutBuffer[2+Sizes[0]+LenOffset] = (byte)(((Sizes[1] >> 8) & 255));
						FOutBuffer[2+Sizes[0]+1+LenOffset] = (byte)((Sizes[1] & 255));
						FOutBuffer[2+Sizes[0]+2+Sizes[1]+LenOffset] = (byte)(((Sizes[2] >> 8) & 255));
						FOutBuffer[2+Sizes[0]+2+Sizes[1]+1+LenOffset] = (byte)((Sizes[2] & 255));
						Ptr = 2+LenOffset+Sizes[0]+2+Sizes[1]+2+Sizes[2];
						// As in the EC path, -2 makes the final length Ptr when no signature is
						// attached, as with kaDHanon.
						SigLen = -2;
						if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saRSA))
						{
							if ((FVersion != VersionTLS12))
							{
								SBUtils.__Global.SetLength(ref Tmp2, 36);
								MD = new SBHashFunction.TElHashFunction(HashMD5, (TElCustomCryptoProvider)null);
								try
								{
									MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
									MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
									// The hashed span is the three values plus their six length
									// bytes.
									MD.Update(FOutBuffer, 0, Sizes[0]+Sizes[1]+Sizes[2]+6);
									Tmp = MD.Finish();
								}
								finally
								{
									Obj = MD;
									SBUtils.__Global.FreeAndNil(ref Obj);
								}
								SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 0, 16);
								SBUtils.__Global.ReleaseArray(ref Tmp);
								MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
								try
								{
									MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
									MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
									MD.Update(FOutBuffer, 0, Sizes[0]+Sizes[1]+Sizes[2]+6);
									Tmp = MD.Finish();
								}
								finally
								{
									Obj = MD;
									SBUtils.__Global.FreeAndNil(ref Obj);
								}
								SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 16, 20);
							}
							else
							{
								MD = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (TElCustomCryptoProvider)null);
								try
								{
									MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
									MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
									MD.Update(FOutBuffer, 0, Sizes[0]+Sizes[1]+Sizes[2]+6);
									Tmp2 = MD.Finish();
									// The two algorithm bytes are written after Finish has
									// produced the digest, so they stay outside the signed range.
									FOutBuffer[Ptr] = (byte)(gib(FCertHashAlgorithm));
									FOutBuffer[Ptr+1] = (byte)(1);
									Ptr += 2;
								}
								finally
								{
									Obj = MD;
									SBUtils.__Global.FreeAndNil(ref Obj);
								}
							}
							if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
							{
								if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
								{
									SigLen = FKeyStorage[FCertificateIndex].Bits+16;
									Result = SignRSAKey(FKeyStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
								}
								else
								{
									Handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
									if (Handler == null)
									{
										TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adNoCertificate);

										DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adNoCertificate), true, false);

										DoCloseConnection(SBUtils.TSBCloseReason.crError);
										return;
									}
									SigLen = Handler.GetPublicKeySize()+16;
									Result = SignRSAKey(Handler.GetKeyMaterial(), Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
								}
							}
							else
							{
								SigLen = FCertStorage[FCertificateIndex].GetPublicKeySize()+16;
								Result = SignRSA(FCertStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
							}
							if (!(Result))
							{
								TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adInternalError);
								DoError(73735, true, false);
								DoCloseConnection(SBUtils.TSBCloseReason.crError);
								FError = true;
								return;
							}
							FOutBuffer[Ptr] = (byte)(((SigLen >> 8) & 255));
							FOutBuffer[Ptr+1] = (byte)((SigLen & 255));
						}
						else if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saDSA))
						{
							MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, 0, Sizes[0]+Sizes[1]+Sizes[2]+6);
								Tmp = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							try
							{
								DSA = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto((TElCustomCryptoProvider)null);
								try
								{
									DSA.KeyMaterial = FDSSParams;
									DSA.InputIsHash = true;
									if ((((FRemoteSigningParams.CertificateIndex != FCertificateIndex)) || ((FOnRemoteSign == null))))
									{
										SigLen = 0;
										DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref SigLen);
										SBUtils.__Global.SetLength(ref OutSignature, SigLen);
										DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref SigLen);
									}
									else
									{
										OutSignature = SignRemote(FDSSParams, DSA, Tmp);
										if ((((ByteArrayLen(OutSignature) == 0)) || ((ByteArrayLen(OutSignature) > (65536-Sizes[0]-Sizes[1]-Sizes[2]-512)))))
										{
											RaiseInternalException();
										}
										SigLen = ByteArrayLen( OutSignature);
									}
								}
								finally
								{
									Obj = DSA;
									SBUtils.__Global.FreeAndNil(ref Obj);
								}
							}
							catch(System.Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ((SBSSLCommon.TElSSLClass)(this)).InternalObjectID ))
									throw;
								SigLen = 0;
							}
							Ptr = Sizes[0]+Sizes[1]+Sizes[2]+6;
							if ((FVersion == VersionTLS12))
							{
								FOutBuffer[Ptr] = gib(HashSHA1);
								FOutBuffer[Ptr+1] = (byte)(2);
								Ptr += 2;
							}
							FOutBuffer[Ptr] = (byte)(((SigLen >> 8) & 255));
							FOutBuffer[Ptr+1] = (byte)((SigLen & 255));
							SBUtils.__Global.SBMove(OutSignature, 0, FOutBuffer, Ptr+2, SigLen);
						}
						TLS1SendOnHandshakeLayer(HandshakeServerKeyExchange, FOutBuffer, 0, Ptr+SigLen+2);
					}
					else
					{
						// A PSK suite that reaches this point (kaPSK with a hint, or kaRSAPSK)
						// sends only the identity-hint block. Exchange algorithms that match none
						// of the branches send nothing here.
						if ((((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK)) || ((FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm == SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSAPSK))))
						{
							TLS1SendOnHandshakeLayer(HandshakeServerKeyExchange, FOutBuffer, 0, LenOffset);
						}
					}
				} 
				// SRP is tested separately, after the chain above. Since kaSRP matches none of the
				// earlier branches, only this block sends for SRP suites.
				if (((int)FTLS1SecureParams.CipherSuite.KeyExchangeAlgorithm) == ((int)SBSSLCommon.TSBKeyExchangeAlgorithm.kaSRP))
				{
					SRPs = FSRPParams.Salt;
					Sizes[0] = ByteArrayLen( SRPs);
					SRPG = FSRPParams.G;
					Sizes[1] = ByteArrayLen( SRPG);
					SRPP = FSRPParams.N;
					Sizes[2] = ByteArrayLen( SRPP);
					SRPB = FSRPParams.B;
					Sizes[3] = ByteArrayLen( SRPB);
					// The layout is N, G, salt and B, with two-byte lengths except for the salt,
					// which has a one-byte length. That makes 7 length bytes, which is why Ptr and
					// the hashed span add 7.
					SBUtils.__Global.SBMove(SRPP, 0, FOutBuffer, LenOffset+2, Sizes[2]);
					SBUtils.__Global.SBMove(SRPG, 0, FOutBuffer, LenOffset+2+Sizes[2]+2, Sizes[1]);
					SBUtils.__Global.SBMove(SRPs, 0, FOutBuffer, LenOffset+2+Sizes[2]+2+Sizes[1]+1, Sizes[0]);
					SBUtils.__Global.SBMove(SRPB, 0, FOutBuffer, LenOffset+2+Sizes[2]+2+Sizes[1]+1+Sizes[0]+2, Sizes[3]);
					FOutBuffer[LenOffset+0] = (byte)(((Sizes[2] >> 8) & 255));
					FOutBuffer[LenOffset+1] = (byte)((Sizes[2] & 255));
					FOutBuffer[LenOffset+2+Sizes[2]] = (byte)(((Sizes[1] >> 8) & 255));
					FOutBuffer[LenOffset+2+Sizes[2]+1] = (byte)((Sizes[1] & 255));
					// Only the low byte of the salt length is stored, so the salt must stay under
					// 256 bytes for the prefix to match the data.
					FOutBuffer[LenOffset+2+Sizes[2]+2+Sizes[1]] = (byte)((Sizes[0] & 255));
					FOutBuffer[LenOffset+2+Sizes[2]+2+Sizes[1]+1+Sizes[0]] = (byte)(((Sizes[3] >> 8) & 255));
					FOutBuffer[LenOffset+2+Sizes[2]+2+Sizes[1]+1+Sizes[0]+1] = (byte)((Sizes[3] & 255));
					Ptr = LenOffset+Sizes[0]+Sizes[1]+Sizes[2]+Sizes[3]+7;
					SigLen = -2;
					if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saRSA))
					{
						if ((FVersion != VersionTLS12))
						{
							SBUtils.__Global.SetLength(ref Tmp2, 36);
							MD = new SBHashFunction.TElHashFunction(HashMD5, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								// The RSA hash starts at LenOffset and covers the SRP parameters
								// and their length bytes.
								MD.Update(FOutBuffer, LenOffset, Sizes[0]+Sizes[1]+Sizes[2]+Sizes[3]+7);
								Tmp = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 0, 16);
							SBUtils.__Global.ReleaseArray(ref Tmp);
							MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, LenOffset, Sizes[0]+Sizes[1]+Sizes[2]+Sizes[3]+7);
								Tmp = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							SBUtils.__Global.SBMove(Tmp, 0, Tmp2, 16, 20);
							SBUtils.__Global.ReleaseArray(ref Tmp);
						}
						else
						{
							MD = new SBHashFunction.TElHashFunction(FCertHashAlgorithm, (TElCustomCryptoProvider)null);
							try
							{
								MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
								MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
								MD.Update(FOutBuffer, LenOffset, Sizes[0]+Sizes[1]+Sizes[2]+Sizes[3]+7);
								Tmp2 = MD.Finish();
							}
							finally
							{
								Obj = MD;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
							FOutBuffer[Ptr] = (byte)(gib(FCertHashAlgorithm));
							FOutBuffer[Ptr+1] = (byte)(1);
							Ptr += 2;
						}
						if (FSelectedServerCertificateType != SBSSLConstants.TElSSLCertificateType.ctX509)
						{
							if (FSelectedServerCertificateType == SBSSLConstants.TElSSLCertificateType.ctRawKey)
							{
								SigLen = FKeyStorage[FCertificateIndex].Bits+16;
								Result = SignRSAKey(FKeyStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
							}
							else
							{
								Handler = GetCertTypeHandler(FExtensions.ServerCertificateType.CertType);
								if (Handler == null)
								{
									TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adNoCertificate);

									DoError(SBSSLCommon.__Global.ConvertAlertDescriptionToErrorCode(SBSSLCommon.TSBAlertDescription.adNoCertificate), true, false);

									DoCloseConnection(SBUtils.TSBCloseReason.crError);
									return;
								}
								SigLen = Handler.GetPublicKeySize()+16;
								Result = SignRSAKey(Handler.GetKeyMaterial(), Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
							}
						}
						else
						{
							SigLen = FCertStorage[FCertificateIndex].GetPublicKeySize()+16;
							Result = SignRSA(FCertStorage[FCertificateIndex], Tmp2, 0, ByteArrayLen( Tmp2), ref FOutBuffer, Ptr+2, ref SigLen);
						}
						if (!(Result))
						{
							TLS1SendServerAlert((byte)SBSSLCommon.TSBAlertLevel.alFatal,(byte)SBSSLCommon.TSBAlertDescription.adInternalError);
							DoError(73735, true, false);
							DoCloseConnection(SBUtils.TSBCloseReason.crError);
							FError = true;
							return;
						}
						FOutBuffer[Ptr] = (byte)(((SigLen >> 8) & 255));
						FOutBuffer[Ptr+1] = (byte)((SigLen & 255));
					}
					else if (((int)FTLS1SecureParams.CipherSuite.SignatureAlgorithm) == ((int)SBSSLCommon.TSBSignatureAlgorithm.saDSA))
					{
						MD = new SBHashFunction.TElHashFunction(HashSHA1, (TElCustomCryptoProvider)null);
						try
						{
							MD.Update(FTLS1SecureParams.ClientRandom, 0, 32);
							MD.Update(FTLS1SecureParams.ServerRandom, 0, 32);
							MD.Update(FOutBuffer, 0, Sizes[1]+Sizes[0]+Sizes[2]+Sizes[3]+7);
							Tmp = MD.Finish();
						}
						finally
						{
							Obj = MD;
							SBUtils.__Global.FreeAndNil(ref Obj);
						}
						try
						{
							DSA = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto();
							try
							{
								DSA.KeyMaterial = FDSSParams;
								DSA.InputIsHash = true;
								if ((((FRemoteSigningParams.CertificateIndex != FCertificateIndex)) || ((FOnRemoteSign == null))))
								{
									SigLen = 0;
									DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref SigLen);
									SBUtils.__Global.SetLength(ref OutSignature, SigLen);
									DSA.SignDetached(Tmp, 0, 20, ref OutSignature, 0, ref SigLen);
								}
								else
								{
									OutSignature = SignRemote(FDSSParams, DSA, Tmp);
									// The 519 margin is the remote-signature headroom of 512 plus
									// the 7 SRP length bytes.
									if ((((ByteArrayLen(OutSignature) == 0)) || ((ByteArrayLen(OutSignature) > (65536-Sizes[1]-Sizes[0]-Sizes[2]-Sizes[3]-519)))))
									{
										RaiseInternalException();
									}
									SigLen = ByteArrayLen( OutSignature);
								}
							}
							finally
							{
								SBUtils.__Global.ReleaseArray(ref Tmp);
								Obj = DSA;
								SBUtils.__Global.FreeAndNil(ref Obj);
							}
						}
						catch(System.Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ((SBSSLCommon.TElSSLClass)(this)).InternalObjectID ))
								throw;
							SigLen = 0;
						}
						Ptr = Sizes[1]+Sizes[0]+Sizes[2]+Sizes[3]+7;
						if ((FVersion == VersionTLS12))
						{
							FOutBuffer[Ptr] = gib(HashSHA1);
							FOutBuffer[Ptr+1] = (byte)(2);
							Ptr += 2;
						}
						FOutBuffer[Ptr] = (byte)(((SigLen >> 8) & 255));
						FOutBuffer[Ptr+1] = (byte)((SigLen & 255));
						SBUtils.__Global.SBMove(OutSignature, 0, FOutBuffer, Ptr+2, SigLen);
					}
					// In this path LenOffset is always zero, so the length is the parameters, the
					// optional algorithm bytes, the two-byte length and the signature.
					TLS1SendOnHandshakeLayer(HandshakeServerKeyExchange, FOutBuffer, 0, Ptr+2+SigLen+LenOffset);
				}
			}
			finally
			{
				// Cleanup runs on every exit, including the early alert returns. It releases the
				// digest, hint and signature buffers and drops the references to parameter arrays
				// that may belong to the key objects.
				SBUtils.__Global.ReleaseArray(ref Tmp2);
				SBUtils.__Global.ReleaseArray(ref PSKIdentityHint);
				SBUtils.__Global.ReleaseArray(ref OutSignature);
				P = null;
				G = null;
				Y = null;
				SRPP = null;
				SRPG = null;
				SRPs = null;
				SRPB = null;
			}
		}
	}
}
