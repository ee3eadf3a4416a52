/*
 * Checks the server's host key and its signature over the key-exchange hash during an SSH client
 * handshake. ValidateKex first loads HashBuf into a typed digest chosen by HashAlg. It then asks
 * each registered auth handler in turn to recognise the host-key algorithm name. If none does, it
 * matches FHostAlg against the negotiated FSSH2Params.ServerHostKeyAlgorithm. Handlers then get
 * the first chance to verify the signature; only when none claims it does the method parse the key
 * itself for each algorithm family, offer a TElSSHKey to DoKeyValidate for approval, and verify
 * the signature with the RSA, DSS, ECDSA, certificate or EdDSA helpers. Every rejection reports a
 * code through DoError, closes the connection with CloseByError and returns false.
 */
using System;

using SBTypes;
using SBX509;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBPublicKeyCrypto;
using SBCryptoProv;
using SBCustomCertStorage;
using SBOCSPStorage;
using SBBaseClasses;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
	
		
		/// <summary>
		/// FHostAlg is the host-key algorithm name, PubKeyStr the server's key blob, CertBody the
		/// certificate bytes used by the X.509 branches, Signature the server's signature blob and
		/// HashBuf the exchange hash. HashAlg selects how HashBuf is read as a digest. The method
		/// returns true only when the key and the signature are both accepted; on every false
		/// return the connection has already been closed.
		/// </summary>
		protected internal bool ValidateKex(byte[] FHostAlg , byte[] PubKeyStr , byte[] CertBody , byte[] Signature , byte[] HashBuf , int HashAlg)
		{
			// Only these three values select SHA-256, SHA-384 or SHA-512; any other HashAlg value
			// is treated as a 20-byte SHA-1 digest everywhere below.
			const int SB_ALGORITHM_CNT_SHA256 = 28932;
			const int SB_ALGORITHM_CNT_SHA384 = 28933;
			const int SB_ALGORITHM_CNT_SHA512 = 28934;
			// These are the local values of Algo. A number returned by a handler is interpreted by
			// the same switch cases further down.
			const int sshaRSA = 1;
			const int sshaDSS = 2;
			const int sshaX509RSA = 3;
			const int sshaX509DSA = 4;
			const int sshaECDSA = 5;
			const int sshaX509RSA_SSH = 6;
			const int sshaX509DSA_SSH = 7;
			const int sshaX509RSA_SHA2 = 8;
			const int sshaX509ECDSA_SHA2 = 9;
			const int sshaED25519 = 10;
			const int sshaED448 = 11;
			// Error codes passed to DoError before each CloseByError.
			const int SB_SSH_ERROR_INVALID_PACKET = 6;
			const int SB_SSH_ERROR_INCOMPATIBLE_ALGO = 103;
			const int SB_SSH_ERROR_KEY_NOT_VERIFIABLE = 109;
			// Values assigned to TElSSHKey.Algorithm before the key is offered to DoKeyValidate.
			const int SSH_KEY_ALGORITHM_RSA = 0;
			const int SSH_KEY_ALGORITHM_DSA = 1;
			const int SSH_KEY_ALGORITHM_ECDSA = 2;
			const int SSH_KEY_ALGORITHM_ED = 3;
			// Compared with Cert2.PublicKeyAlgorithm to make sure a certificate carries the key
			// type that was negotiated.
			const int SB_CERT_ALGORITHM_ID_RSA = 0;
			const int SB_CERT_ALGORITHM_ID_DSA = 4;
			
			// result is also the by-ref approval flag handed to DoKeyValidate in each branch.
			bool result = false;
			TElSSHClient lp = this;
			bool IsReady;
			int I;
			int OK;
			int Algo;
			int Res;
			TMessageDigest160 SHA1Digest;
			TMessageDigest256 SHA256Digest;
			TMessageDigest384 SHA384Digest;
			TMessageDigest512 SHA512Digest;
			int j;
			string StrError = null;
			TElSSHAuthHandler AuthHandler;
			byte[] RSAn = null;
			byte[] RSAe = null;
			byte[] SigAlg = null;
			byte[] DSSQ = null;
			byte[] ECCQX = null;
			byte[] ECCQY = null;
			byte[] ECCPoint = null;
			byte[] ED = null;
			byte[] RSASig = null;
			byte[] DSSR = null;
			byte[] DSSS = null;
			byte[] ECCR = null;
			byte[] ECCS = null;
			byte[] HashValue = null;
			byte[] DSSPP = null, DSSGG = null, DSSYY = null, ECCPP = null, Temp = null;
			TElX509Certificate Cert2 = null;
			int plen, glen, qlen, ylen, len;
			TElSSHKey PubKey = null;
			object Obj;
			bool IsValid;
			TElRSAPublicKeyCrypto RSA;
			TElRSAKeyMaterial RSAMat;
			string CurveID;
			TElCustomCertStorage CertStore;
			TElOCSPResponseStorage OCSPStore;
			
			// All four digests start zeroed; the switch below fills only the one matching HashAlg,
			// and later code reads only that same one.
			SHA1Digest = default(TMessageDigest160);
			SHA256Digest = default(TMessageDigest256);
			SHA384Digest = default(TMessageDigest384);
			SHA512Digest = default(TMessageDigest512);
			RSAn = null;
			RSAe = null;
			DSSQ = null;
			ECCQX = null;
			ECCQY = null;
			ED = null;
			RSASig = null;
			DSSR = null;
			DSSS = null;
			ECCR = null;
			ECCS = null;
			
			try{
				switch (HashAlg)
				{
					// HashBuf must hold at least the digest length from offset 0: 32, 48, 64 or 20
					// bytes respectively.
					case SB_ALGORITHM_CNT_SHA256 :SBUtils.__Global.ByteArrayToDigest256(HashBuf, 0, ref SHA256Digest);
						 break;
					case SB_ALGORITHM_CNT_SHA384 :SBUtils.__Global.ByteArrayToDigest384(HashBuf, 0, ref SHA384Digest);
						 break;
					case SB_ALGORITHM_CNT_SHA512 :SBUtils.__Global.ByteArrayToDigest512(HashBuf, 0, ref SHA512Digest);
						 break;
					default :SBUtils.__Global.ByteArrayToDigest160(HashBuf, 0, ref SHA1Digest);
						 break;
				}
			
				// Handlers are indexed from 0, and the first null marks the end of the list. The
				// loop stops at the end of the list or at the first handler that returns something
				// other than -1. Example: handler 0 returns -1 and handler 1 returns 5, so Algo
				// becomes 5.
				I = 0;
				Algo = - 1;
				do 
				{
					AuthHandler = lp.GetAuthHandler(I);
                    I++;
					if (AuthHandler != null)
						Algo = AuthHandler.GetAlgorithmFromClientKexDHReply(FHostAlg);
				}
				while (!((AuthHandler == null) || (Algo != - 1)));
				// No handler recognised the name, so the built-in table applies. Most entries
				// require both the exact name and the matching negotiated ServerHostKeyAlgorithm
				// value.
				if (Algo == - 1)
				{
					// The ECDSA entry is different: it compares only the first SSH_ECDSA_ID.Length
					// bytes of FHostAlg and ignores the negotiated value, so any name starting
					// with that prefix selects sshaECDSA.
					if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_ID) && ((lp.FSSH2Params.ServerHostKeyAlgorithm == 1) || (lp.FSSH2Params.ServerHostKeyAlgorithm == 39) || (lp.FSSH2Params.ServerHostKeyAlgorithm == 40)))
						Algo = sshaRSA;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_DSS_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 0))
						Algo = sshaDSS;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509_SIGN_RSA_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 2))
						Algo = sshaX509RSA;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509_SIGN_DSS_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 3))
						Algo = sshaX509DSA;
					else if (SBUtils.__Global.CompareMem(FHostAlg, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, (SBSSHConstants.__Global.SSH_ECDSA_ID == null) ? 0 : SBSSHConstants.__Global.SSH_ECDSA_ID.Length))
						Algo = sshaECDSA;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 21))
						Algo = sshaX509RSA_SSH;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 22))
						Algo = sshaX509DSA_SSH;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 23))
						Algo = sshaX509RSA_SHA2;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm >= 24 && lp.FSSH2Params.ServerHostKeyAlgorithm <= 36))
						Algo = sshaX509ECDSA_SHA2;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED25519_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 37))
						Algo = sshaED25519;
					else if (SBUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED448_ID) && (lp.FSSH2Params.ServerHostKeyAlgorithm == 38))
						Algo = sshaED448;
				}
				
				// Neither the handlers nor the built-in table matched, so the algorithm is treated
				// as incompatible.
				if (Algo == - 1)
				{
					lp.DoError(SB_SSH_ERROR_INCOMPATIBLE_ALGO);
					lp.CloseByError("Key exchange failed");
					return false;
				}
				
				// Second pass over the handlers. A handler that returns true takes over the
				// signature check and reports through OK, where 0 means accepted, and through
				// StrError for the message. The loop ends at the first such handler or at the end
				// of the list.
				IsReady = false;
				OK = 0;
				StrError = "";
				I = 0;
				do 
				{
					AuthHandler = lp.GetAuthHandler(I);
                    I++;
					if (AuthHandler != null)
						IsReady = AuthHandler.ValidateServerSignature(Algo, PubKeyStr, Signature, HashBuf, HashAlg, ref OK, ref StrError);
				}
				while (!((AuthHandler == null) || IsReady));
				
				// When a handler took the check, the built-in parsing and the DoKeyValidate call
				// below are skipped entirely. An OK of 0 goes straight to the final return true.
				if (IsReady)
				{
					// A non-zero OK becomes both the DoError code and, with StrError, the close
					// reason.
					if (OK != 0)
					{
						if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Handler reported problem: " + StrError);
						}
						
						lp.DoError(OK);
						lp.CloseByError(StrError);
						return false;
					}
				}
				else
				{
					// Cert2 stays null on the plain-key paths. Its being non-null later tells the
					// key-building code to import from the certificate.
					Cert2 = null;
					
					// Each case builds a public key, lets DoKeyValidate veto it, then checks
					// Signature against the digest or hash.
					switch (Algo)
					{
						
						case sshaRSA: 
						case sshaX509RSA: 
							if (Algo == sshaRSA)
							{
								try
								{
									// The plain RSA blob is three 4-byte-length-prefixed strings:
									// the name, then e, then n. e starts at 4 plus the name
									// length, and n starts 4 bytes after e's data. Example: a
									// 7-byte name and a 3-byte e give e at offset 11 and n at
									// offset 18.
									RSAe = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 4 + FHostAlg.Length, PubKeyStr.Length);
									RSAn = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 8 + FHostAlg.Length + RSAe.Length, PubKeyStr.Length);
								}
								catch (Exception E)
								{
									// When DefaultExceptionHandler returns true, the exception
									// propagates; otherwise any parse failure is reported as an
									// invalid packet.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.3");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							else
							{
								// Certificate path: CertBody is parsed, and a non-RSA certificate
								// is rejected by throwing. The catch below turns that into an
								// invalid-packet error.
								Cert2 = new TElX509Certificate((TSBComponentBase)null);
								try
								{
									Cert2.LoadFromBuffer(CertBody);
									if (Cert2.PublicKeyAlgorithm != SB_CERT_ALGORITHM_ID_RSA)
										throw(new EElSSHSilentException("Certificate algorithm does not match the negotiated one")); 
									
									// GetRSAParams is called twice. The first call, with zero
									// lengths, only reports the needed sizes in len and plen.
									// After the buffers are sized, the second call fills them and
									// may lower the lengths, so the arrays are trimmed again. A
									// size of zero or less rejects the certificate.
									len = 0;
									plen = 0;
									Cert2.GetRSAParams(ref RSAn, ref len, ref RSAe, ref plen);
									if (len <= 0 || plen <= 0)
									{
										if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
										{
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
										}
										
										lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
										lp.CloseByError("Invalid packet");
										return false;
									}
									SBUtils.__Global.SetLength(ref RSAn, len);
									SBUtils.__Global.SetLength(ref RSAe, plen);
									Cert2.GetRSAParams(ref RSAn, ref len, ref RSAe, ref plen);
									SBUtils.__Global.SetLength(ref RSAn, len);
									SBUtils.__Global.SetLength(ref RSAe, plen);
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									// The certificate is freed on this failure path because the
									// normal release below is never reached.
									Obj = Cert2;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert2 = (TElX509Certificate)Obj;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.4");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							
							// For a certificate, Import runs first, and then Algorithm, exponent
							// and modulus are set explicitly from RSAe and RSAn. result is preset
							// to true, so the key is accepted unless DoKeyValidate sets it false.
							PubKey = new TElSSHKey();
							try
							{
								if (Cert2 != null)
								{
									PubKey.Import(Cert2);
									Obj = Cert2;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert2 = (TElX509Certificate)Obj;
								}
								
								PubKey.Algorithm = SSH_KEY_ALGORITHM_RSA;
								PubKey.RSAPublicExponent = RSAe;
								PubKey.RSAPublicModulus = RSAn;
								result = true;
								lp.DoKeyValidate(PubKey, ref result);
							}
							
							finally
							{
								// PubKey is freed even if DoKeyValidate throws. The signature
								// check below works from RSAn and RSAe, not from PubKey.
								Obj = PubKey;
								SBUtils.__Global.FreeAndNil(ref Obj);
								PubKey = (TElSSHKey)Obj;
							}
							
							if (!result)
							{
								lp.DoError(SB_SSH_ERROR_KEY_NOT_VERIFIABLE);
								lp.CloseByError("Host key not verifiable");
								return false;
							}
							
							try
							{
								// The signature blob is a length-prefixed algorithm name followed
								// by the length-prefixed signature bytes, which start at 4 plus
								// the name length.
								SigAlg = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature.Length);
								RSASig = SBSSHUtils.__Global.ReadBuffer(Signature, 4 + SigAlg.Length, Signature.Length);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
									throw ;
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.5");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							// The signature name is checked only for negotiated values 1 and 2.
							// Value 1 accepts three RSA names, and value 2 accepts only the X.509
							// RSA name; other negotiated values pass this step unchecked.
							if (((lp.FSSH2Params.ServerHostKeyAlgorithm == 1) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_RSA_ID) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_RSA_SHA512_ID)) || ((lp.FSSH2Params.ServerHostKeyAlgorithm == 2) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_X509_SIGN_RSA_ID)))
							{
								lp.DoError(SB_SSH_ERROR_INCOMPATIBLE_ALGO);
								lp.CloseByError("Key exchange failed");
								return false;
							}
							
							IsValid = true;
							try
							{
								// The RSA key is loaded from n and e, and the typed digest is
								// verified against RSASig; VerifyDetached returning 0 means the
								// signature is valid. The nested finally blocks free the key
								// material first and the RSA object second.
								RSA = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
								try
								{
									RSAMat = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
									try
									{
										RSAMat.LoadPublic(RSAn, 0, RSAn.Length, RSAe, 0, RSAe.Length);
										RSA.KeyMaterial = RSAMat;
										switch (HashAlg)
										{
											case SB_ALGORITHM_CNT_SHA256 :IsValid = RSA.VerifyDetached(SBUtils.__Global.DigestToByteArray256(SHA256Digest), 0, 32, RSASig, 0, RSASig.Length) == 0;
												 break;
											case SB_ALGORITHM_CNT_SHA384 :IsValid = RSA.VerifyDetached(SBUtils.__Global.DigestToByteArray384(SHA384Digest), 0, 48, RSASig, 0, RSASig.Length) == 0;
												 break;
											case SB_ALGORITHM_CNT_SHA512 :IsValid = RSA.VerifyDetached(SBUtils.__Global.DigestToByteArray512(SHA512Digest), 0, 64, RSASig, 0, RSASig.Length) == 0;
												 break;
											default :IsValid = RSA.VerifyDetached(SBUtils.__Global.DigestToByteArray160(SHA1Digest), 0, 20, RSASig, 0, RSASig.Length) == 0;
												 break;
										}
									}
									
									finally
									{
										Obj = RSAMat;
										SBUtils.__Global.FreeAndNil(ref Obj);
										RSAMat = (TElRSAKeyMaterial)Obj;
									}
								}
								
								finally
								{
									Obj = RSA;
									SBUtils.__Global.FreeAndNil(ref Obj);
									RSA = (TElRSAPublicKeyCrypto)Obj;
								}
							}
							
							catch (Exception E)
							{
								// Any exception during verification that is not rethrown counts as
								// an invalid signature.
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
									throw ;
								IsValid = false;
							}
							
							if (!IsValid)
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.7");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							break;
						
						case sshaDSS: 
						case sshaX509DSA: 
							if (Algo == sshaDSS)
							{
								try
								{
									// Temp reads the name only to learn its length. 3 +
									// Temp.Length + 1 equals 4 plus the name length, which is
									// where p starts. q, g and y each follow 4 bytes after the
									// previous field's data. Example: a 7-byte name puts p at
									// offset 11.
									Temp = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr.Length);
									DSSPP = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1, PubKeyStr.Length);
									DSSQ = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1 + 4 + DSSPP.Length, PubKeyStr.Length);
									DSSGG = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1 + 4 + DSSPP.Length + 4 + DSSQ.Length, PubKeyStr.Length);
									DSSYY = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1 + 4 + DSSPP.Length + 4 + DSSQ.Length + 4 + DSSGG.Length, PubKeyStr.Length);
									SBUtils.__Global.ReleaseArray(ref Temp);
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.9");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							else
							{
								Cert2 = new TElX509Certificate((TSBComponentBase)null);
								try
								{
									Cert2.LoadFromBuffer(CertBody);
									if (Cert2.PublicKeyAlgorithm != SB_CERT_ALGORITHM_ID_DSA)
										throw(new EElSSHSilentException("Certificate algorithm does not match the negotiated one")); 
									
									// This is the same size-then-fill pattern as the RSA
									// certificate path, applied to p, q, g and y. Here the
									// certificate is freed inside this block because the return
									// skips the catch.
									plen = 0;
									qlen = 0;
									glen = 0;
									ylen = 0;
									Cert2.GetDSSParams(ref DSSPP, ref plen, ref DSSQ, ref qlen, ref DSSGG, ref glen, ref DSSYY, ref ylen);
									if (plen <= 0 || qlen <= 0 || glen <= 0 || ylen <= 0)
									{
										Obj = Cert2;
										SBUtils.__Global.FreeAndNil(ref Obj);
										Cert2 = (TElX509Certificate)Obj;
										if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
										{
											SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
										}
										
										lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
										lp.CloseByError("Invalid packet");
										return false;
									}
									SBUtils.__Global.SetLength(ref DSSPP, plen);
									SBUtils.__Global.SetLength(ref DSSQ, qlen);
									SBUtils.__Global.SetLength(ref DSSGG, glen);
									SBUtils.__Global.SetLength(ref DSSYY, ylen);
									Cert2.GetDSSParams(ref DSSPP, ref plen, ref DSSQ, ref qlen, ref DSSGG, ref glen, ref DSSYY, ref ylen);
									SBUtils.__Global.SetLength(ref DSSPP, plen);
									SBUtils.__Global.SetLength(ref DSSQ, qlen);
									SBUtils.__Global.SetLength(ref DSSGG, glen);
									SBUtils.__Global.SetLength(ref DSSYY, ylen);
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									Obj = Cert2;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert2 = (TElX509Certificate)Obj;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							
							// The DSA key follows the RSA pattern. Import runs only for
							// certificates; the explicit p, q, g and y values are set afterwards,
							// and DoKeyValidate may veto the key.
							PubKey = new TElSSHKey();
							try
							{
								if (Cert2 != null)
								{
									PubKey.Import(Cert2);
									Obj = Cert2;
									SBUtils.__Global.FreeAndNil(ref Obj);
									Cert2 = (TElX509Certificate)Obj;
								}
								
								PubKey.Algorithm = SSH_KEY_ALGORITHM_DSA;
								PubKey.DSSP = DSSPP;
								PubKey.DSSQ = DSSQ;
								PubKey.DSSG = DSSGG;
								PubKey.DSSY = DSSYY;
								result = true;
								lp.DoKeyValidate(PubKey, ref result);
							}
							
							finally
							{
								Obj = PubKey;
								SBUtils.__Global.FreeAndNil(ref Obj);
								PubKey = (TElSSHKey)Obj;
							}
							
							if (!result)
							{
								lp.DoError(SB_SSH_ERROR_KEY_NOT_VERIFIABLE);
								lp.CloseByError("Host key not verifiable");
								return false;
							}
							
							// j is the offset of the 40 bytes that hold r followed by s. In every
							// accepted form, the signature length equals j + 40. For the
							// x509v3-sign-dss form, j is 4 length bytes plus 15 name bytes plus 4
							// more length bytes, giving 23, and 63 = 23 + 40. A bare 40-byte
							// signature uses j = 0.
							if (SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, Signature) && (Signature.Length == 55))
								j = 15;
							else if (SBUtils.__Global.ArrayStartsWith(SBUtils.__Global.BytesOfString("\0\0\0\u000Fx509v3-sign-dss"), Signature) && (Signature.Length == 63))
								j = 23;
							else if (Signature.Length == 40)
								j = 0;
							else if (SBUtils.__Global.ArrayStartsWith(SBUtils.__Global.BytesOfString("\0\0\0\u000Cpgp-sign-dss"), Signature) && (Signature.Length == 81))
								j = 41;
							else
							{
								
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.12");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							// HashValue receives the digest bytes, 32, 48, 64 or 20 long according
							// to the same HashAlg choice made at the start.
							switch (HashAlg)
							{
								case SB_ALGORITHM_CNT_SHA256 :SBUtils.__Global.SetLength(ref HashValue, 32);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(SHA256Digest), 0, HashValue, 0, 32);
									 break;
								case SB_ALGORITHM_CNT_SHA384 :SBUtils.__Global.SetLength(ref HashValue, 48);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray384(SHA384Digest), 0, HashValue, 0, 48);
									 break;
								case SB_ALGORITHM_CNT_SHA512 :SBUtils.__Global.SetLength(ref HashValue, 64);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(SHA512Digest), 0, HashValue, 0, 64);
									 break;
								default :SBUtils.__Global.SetLength(ref HashValue, 20);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(SHA1Digest), 0, HashValue, 0, 20);
									 break;
							}
							
							// r and s are fixed at 20 bytes each: r is Signature[j..j+19] and s is
							// Signature[j+20..j+39].
							SBUtils.__Global.SetLength(ref DSSR, 20);
							SBUtils.__Global.SetLength(ref DSSS, 20);
							SBUtils.__Global.SBMove(Signature, 0 + j, DSSR, 0, 20);
							SBUtils.__Global.SBMove(Signature, 0 + j + 20, DSSS, 0, 20);
							// SSH2ValidateDSS checks r and s against the digest using the domain
							// parameters taken from the blob or the certificate.
							if (!lp.SSH2ValidateDSS(HashValue, DSSPP, DSSQ, DSSGG, DSSYY, DSSR, DSSS))
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.13");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							
							break;
						
						case sshaECDSA: 
							try
							{
								// The ECDSA blob holds the name, the curve identifier string and
								// the encoded point, each length-prefixed. The curve identifier
								// starts at 4 plus the name length.
								Temp = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr.Length);
								ECCPP = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1, PubKeyStr.Length);
								ECCPoint = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1 + 4 + ECCPP.Length, PubKeyStr.Length);
								SBUtils.__Global.ReleaseArray(ref Temp);
							}
							catch (Exception E)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
									throw ;
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.9");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							// The curve name is matched against entries 0 to 13 of
							// SSH2CurveIdentifierStrings. The matching index becomes both the
							// key's CurveID and the curve argument for SSH2ValidateECDSA; a name
							// with no match rejects the packet.
							CurveID = SBUtils.__Global.StringOfBytes(ECCPP);
							Res = -1;
							
							for (j = 0; j <= 13; j++)
							{
								if (SBUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[j], CurveID) == 0)
								{
									Res = j;
									break;
								}
							}
							
							if (Res == - 1)
							{
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							PubKey = new TElSSHKey();
							try
							{
								PubKey.Algorithm = SSH_KEY_ALGORITHM_ECDSA;
								PubKey.CurveID = Res;
								
								// Only an uncompressed point is accepted: a leading byte 4
								// followed by X and Y of equal length. The early return still
								// frees PubKey through the finally block.
								if (ECCPoint[0] != 4)
								{
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
								
								// Example: a 65-byte point gives len = 64 >> 1 = 32, so X is bytes
								// 1 to 32 and Y is bytes 33 to 64.
								len = (ECCPoint.Length - 1) >> 1;
								SBUtils.__Global.SetLength(ref ECCQX, len);
								SBUtils.__Global.SetLength(ref ECCQY, len);
								SBUtils.__Global.SBMove(ECCPoint, 1, ECCQX, 0, len);
								SBUtils.__Global.SBMove(ECCPoint, (1 + len), ECCQY, 0, len);
								
								PubKey.ECCQX = ECCQX;
								PubKey.ECCQY = ECCQY;
								result = true;
								lp.DoKeyValidate(PubKey, ref result);
							}
							
							finally
							{
								Obj = PubKey;
								SBUtils.__Global.FreeAndNil(ref Obj);
								PubKey = (TElSSHKey)Obj;
							}
							
							if (!result)
							{
								lp.DoError(SB_SSH_ERROR_KEY_NOT_VERIFIABLE);
								lp.CloseByError("Host key not verifiable");
								return false;
							}
							
							// The signature must begin with one of the two ECDSA prefixes; any
							// other start rejects the packet before any hashing work is done.
							if (!SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, Signature) && !SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
							{
								
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.12");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							switch (HashAlg)
							{
								case SB_ALGORITHM_CNT_SHA256 :SBUtils.__Global.SetLength(ref HashValue, 32);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray256(SHA256Digest), 0, HashValue, 0, 32);
									 break;
								case SB_ALGORITHM_CNT_SHA384 :SBUtils.__Global.SetLength(ref HashValue, 48);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray384(SHA384Digest), 0, HashValue, 0, 48);
									 break;
								case SB_ALGORITHM_CNT_SHA512 :SBUtils.__Global.SetLength(ref HashValue, 64);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray512(SHA512Digest), 0, HashValue, 0, 64);
									 break;
								default :SBUtils.__Global.SetLength(ref HashValue, 20);
									 SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray160(SHA1Digest), 0, HashValue, 0, 20);
									 break;
							}
							
							
							// j skips the matched prefix and lands on a length-prefixed inner
							// blob. That blob holds r and then s, each as its own length-prefixed
							// string; s starts at 4 plus r's length inside it.
							if (SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
								j = 25;
							else
								j = 23;
							
							Temp = SBSSHUtils.__Global.ReadBuffer(Signature, j, Signature.Length);
							ECCR = SBSSHUtils.__Global.ReadBuffer(Temp, 0, Temp.Length);
							ECCS = SBSSHUtils.__Global.ReadBuffer(Temp, 4 + ECCR.Length, Temp.Length);
							SBUtils.__Global.ReleaseArray(ref Temp);
							
							// SSH2ValidateECDSA checks r and s against the digest using the point
							// coordinates and the curve index Res found earlier.
							if (!lp.SSH2ValidateECDSA(HashValue, ECCQX, ECCQY, Res, ECCR, ECCS))
							{
								if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.13");
								}
								
								lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
								lp.CloseByError("Invalid packet");
								return false;
							}
							
							
							break;
						
						case sshaX509RSA_SSH: 
						case sshaX509DSA_SSH: 
						case sshaX509RSA_SHA2: 
						case sshaX509ECDSA_SHA2: 
							// Certificate-based key types. KeyBlob2Key parses CertBody into a key
							// and fills CertStore and OCSPStore. Both stores live until the outer
							// finally of this case, because CertStore[0] is still needed for the
							// signature check.
							CertStore = new TElMemoryCertStorage((Component)null);
							OCSPStore = new TElOCSPResponseStorage();
							try
							{
								PubKey = lp.KeyBlob2Key(CertBody, CertStore, OCSPStore);
								try
								{
									result = true;
									lp.DoKeyValidate(PubKey, ref result);
									// IsValid carries the certificate callback's result, so an
									// empty store or a false result from either callback causes
									// rejection.
									IsValid = true;
									lp.DoCertificateValidate(CertStore, OCSPStore, ref IsValid);

                                    if (CertStore.Count == 0 || !result || !IsValid)
                                    {
                                        lp.DoError(SB_SSH_ERROR_KEY_NOT_VERIFIABLE);
                                        lp.CloseByError("Host key not verifiable");
                                        return false;
                                    }
								}
								
								finally
								{
									// Only the key is freed here; the certificate store stays
									// alive for the signature check.
									Obj = PubKey;
									SBUtils.__Global.FreeAndNil(ref Obj);
									PubKey = (TElSSHKey)Obj;
								}
								
								try
								{
									// This uses the same name-then-signature layout as the plain
									// RSA signature parse.
									SigAlg = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature.Length);
									RSASig = SBSSHUtils.__Global.ReadBuffer(Signature, 4 + SigAlg.Length, Signature.Length);
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.14");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
								
								// Negotiated values 21, 22 and 23 require an exact signature-name
								// match. Values 24 to 36 only require that the name starts with
								// SSH_X509V3_ECDSA_SHA2_ID.
								if (((lp.FSSH2Params.ServerHostKeyAlgorithm == 21) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_RSA_ID)) || ((lp.FSSH2Params.ServerHostKeyAlgorithm == 22) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_DSS_ID)) || ((lp.FSSH2Params.ServerHostKeyAlgorithm == 23) && !SBUtils.__Global.CompareContent(SigAlg, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID)) || ((lp.FSSH2Params.ServerHostKeyAlgorithm >= 24 && lp.FSSH2Params.ServerHostKeyAlgorithm <= 36) && !SBUtils.__Global.CompareMem(SigAlg, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID, 0, (SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID == null) ? 0 : SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length)))
								{
									lp.DoError(SB_SSH_ERROR_INCOMPATIBLE_ALGO);
									lp.CloseByError("Key exchange failed");
									return false;
								}
								
								// SSH2ValidateSignature receives the raw key blob, the signature
								// bytes, the undigested HashBuf and the first stored certificate.
								// CertStore.Count was already checked to be non-zero, so index 0
								// exists.
								if (!lp.SSH2ValidateSignature(PubKeyStr, RSASig, HashBuf, CertStore[0]))
								{
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.15");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							
							finally
							{
								// The OCSP store is freed before the certificate store, on
								// success, on early return and on exceptions.
								Obj = OCSPStore;
								SBUtils.__Global.FreeAndNil(ref Obj);
								OCSPStore = (TElOCSPResponseStorage)Obj;
								Obj = CertStore;
								SBUtils.__Global.FreeAndNil(ref Obj);
								CertStore = (TElCustomCertStorage)Obj;
							}
							
							
							break;
						
						default: 
							// The Ed25519 and Ed448 codes are handled in this default case.
							if (Algo == sshaED25519 || Algo == sshaED448)
							{
								try
								{
									// The Ed blob is the name followed by the length-prefixed
									// public key, which starts at 4 plus the name length.
									Temp = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr.Length);
									ED = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + Temp.Length + 1, PubKeyStr.Length);
									SBUtils.__Global.ReleaseArray(ref Temp);
								}
								catch (Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, lp.InternalObjectID))
										throw ;
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.16");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
								
								// Res is stored as the key's CurveID and later passed to
								// SSH2ValidateEdDSA as the curve selector.
								switch (Algo)
								{
									case sshaED25519: 
										Res = 12;
										break;
									
									case sshaED448: 
										Res = 13;
										break;
									
									default: 
										lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
										lp.CloseByError("Invalid packet");
										return false;
									
								}
								
								// The Ed key follows the same approval pattern: result starts
								// true, DoKeyValidate may clear it, and PubKey is freed in the
								// finally block.
								PubKey = new TElSSHKey();
								try
								{
									PubKey.Algorithm = SSH_KEY_ALGORITHM_ED;
									PubKey.CurveID = Res;
									PubKey.EdPublic = ED;
									result = true;
									lp.DoKeyValidate(PubKey, ref result);
								}
								
								finally
								{
									Obj = PubKey;
									SBUtils.__Global.FreeAndNil(ref Obj);
									PubKey = (TElSSHKey)Obj;
								}
								
								if (!result)
								{
									lp.DoError(SB_SSH_ERROR_KEY_NOT_VERIFIABLE);
									lp.CloseByError("Host key not verifiable");
									return false;
								}

								// j is where the length-prefixed signature bytes begin after the
								// matched Ed25519 or Ed448 prefix. A signature with neither prefix
								// is rejected.
								if (SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, Signature))
									j = 15;
								else if (SBUtils.__Global.ArrayStartsWith((byte[])SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, Signature))
									j = 13;
								else
								{
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.17");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
								
								// For EdDSA, HashValue is a copy of the whole HashBuf rather than
								// a typed digest, so HashAlg plays no part in this branch.
								HashValue = SBUtils.__Global.CloneArray(HashBuf);
								ECCS = SBSSHUtils.__Global.ReadBuffer(Signature, j, Signature.Length);
								if (!lp.SSH2ValidateEdDSA(HashValue, Res, ED, ECCS))
								{
									if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != 0))
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, lp.InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.18");
									}
									
									lp.DoError(SB_SSH_ERROR_INVALID_PACKET);
									lp.CloseByError("Invalid packet");
									return false;
								}
							}
							
							break;
					}
				}
				
				
				
				// Reached when a handler accepted the signature with OK equal to 0, or when the
				// chosen built-in branch passed every check.
				return true;
			}
			finally
			{
				// This runs on every exit, including each early return and any rethrown exception.
				// It releases the error string and every working array; arrays a branch never
				// touched are still null.
				SBUtils.__Global.ReleaseString(ref StrError);
				SBUtils.__Global.ReleaseArray(ref RSAe);
				SBUtils.__Global.ReleaseArray(ref RSAn);
				SBUtils.__Global.ReleaseArray(ref SigAlg);
				SBUtils.__Global.ReleaseArray(ref RSASig);
				SBUtils.__Global.ReleaseArray(ref Temp);
				SBUtils.__Global.ReleaseArray(ref HashValue);
				SBUtils.__Global.ReleaseArray(ref DSSPP);
				SBUtils.__Global.ReleaseArray(ref DSSQ);
				SBUtils.__Global.ReleaseArray(ref DSSGG);
				SBUtils.__Global.ReleaseArray(ref DSSYY);
				SBUtils.__Global.ReleaseArray(ref DSSR);
				SBUtils.__Global.ReleaseArray(ref DSSS);
				SBUtils.__Global.ReleaseArray(ref ECCPP);
				SBUtils.__Global.ReleaseArray(ref ECCPoint);
				SBUtils.__Global.ReleaseArray(ref ECCQX);
				SBUtils.__Global.ReleaseArray(ref ECCQY);
				SBUtils.__Global.ReleaseArray(ref ECCR);
				SBUtils.__Global.ReleaseArray(ref ECCS);
				SBUtils.__Global.ReleaseArray(ref ED);
			}
		}
	}
}
