/*
 * Produces and checks SSH2 public-key signatures for the client, using RSA, DSA, ECDSA and EdDSA.
 * The three SSH2Validate methods take the signature parts as they arrive on the wire. They build a
 * library key from the raw public key values, repack R and S into the library's signature format
 * where needed, and report whether VerifyDetached returns 0. SSH2CalculateSignature signs a
 * precomputed hash with the key at KeyIndex in FKeyStorage. It picks the algorithm branch from the
 * storage entry, then reshapes the raw signature to fit the negotiated key type and the peer's
 * quirks. It ends with the SSH algorithm name and the signature blob, each passed through
 * WriteString and joined. Fields such as FPublicKeyAlgorithm, FPreferredRSAPublicKeyAlg,
 * CertAuthMode, FIsTectia and FIsOpenSSH must already hold their negotiated values before signing.
 */
using System;
using SBConstants;
using SBSSHKeyStorage;
using SBPublicKeyCrypto;
using SBSSHCommon;
using SBSSHConstants;
using SBX509;
using SBUtils;

namespace SBSSHClient
{
	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// Verifies a DSA signature over M, given the public values P, Q, G and Y and the signature
		/// halves R and S. It returns false, not an exception, unless DefaultExceptionHandler asks
		/// for a rethrow.
		/// </summary>
		protected internal bool SSH2ValidateDSS(byte[] M, byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] R, byte[] S)
		{
			bool Result = false;
			TElDSAPublicKeyCrypto PublicKeyCrypto = null;
			TElDSAKeyMaterial KeyMaterial = null;
			byte[] SigBuf = null;
			int Size = 0;

			try
			{
				PublicKeyCrypto = new TElDSAPublicKeyCrypto(FCryptoProviderManager, null);

				Size = 0;
				// A null R or S is passed as length 0. The first call runs with Size 0 only to
				// learn the encoded length. SigBuf is sized to it, and the second call writes the
				// encoded signature into it.
				PublicKeyCrypto.EncodeSignature(R, 0, (R != null) ? R.Length : 0, S, 0, (S != null) ? S.Length : 0, ref SigBuf, 0, ref Size);
				SBUtils.__Global.SetLength(ref SigBuf, Size);
				PublicKeyCrypto.EncodeSignature(R, 0, (R != null) ? R.Length : 0, S, 0, (S != null) ? S.Length : 0, ref SigBuf, 0, ref Size);
				KeyMaterial = new TElDSAKeyMaterial(FCryptoProviderManager, null);

				// The four DSA domain and public values are imported as separate buffers, each
				// with its own length, so a null array becomes an empty one.
				KeyMaterial.ImportPublicKey(P, 0, (P != null) ? P.Length : 0, Q, 0, (Q != null) ? Q.Length : 0, G, 0, (G != null) ? G.Length : 0, Y, 0, (Y != null) ? Y.Length : 0);
				PublicKeyCrypto.KeyMaterial = KeyMaterial;
				// Only a return value of 0 counts as a valid signature. Any other code gives
				// false.
				Result = PublicKeyCrypto.VerifyDetached(M, 0, (M != null) ? M.Length : 0, SigBuf, 0, Size) == 0;
			}
			catch (Exception E)
			{
				// When the handler returns true, the exception propagates to the caller. Otherwise
				// the failure is reported as an invalid signature.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}

				Result = false;
			}
			finally
			{
				// Runs on every exit path, including the rethrow, so the key material, the crypto
				// object and the encoded buffer are always released.
				SBUtils.__Global.FreeAndNil(ref KeyMaterial);
				SBUtils.__Global.FreeAndNil(ref PublicKeyCrypto);
				SBUtils.__Global.ReleaseArray(ref SigBuf);
			}

			return Result;
		}

		/// <summary>
		/// Verifies an ECDSA signature over M. QX and QY are the public point coordinates, and
		/// CurveID is an index into SSH2EllipticCurvesConversionTable. R and S are repacked exactly
		/// as in SSH2ValidateDSS.
		/// </summary>
		protected internal bool SSH2ValidateECDSA(byte[] M, byte[] QX, byte[] QY, int CurveID, byte[] R, byte[] S)
		{
			bool Result = false;

			TElECDSAPublicKeyCrypto PublicKeyCrypto = null;
			TElECKeyMaterial KeyMaterial = null;
			byte[] SigBuf = null;
			int Size = 0;

			try
			{
				PublicKeyCrypto = new TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);

				Size = 0;
				PublicKeyCrypto.EncodeSignature(R, 0, (R != null) ? R.Length : 0, S, 0, (S != null) ? S.Length : 0, ref SigBuf, 0, ref Size);
				SBUtils.__Global.SetLength(ref SigBuf, Size);
				PublicKeyCrypto.EncodeSignature(R, 0, (R != null) ? R.Length : 0, S, 0, (S != null) ? S.Length : 0, ref SigBuf, 0, ref Size);

				// The hash is chosen from CurveID. For example, CurveID 9 gives 28934 and CurveID
				// 8 gives 28933, while an index not listed, such as 0, falls to 28932.
				// SSH2CalculateSignature uses the same index-to-hash mapping, so a signature and
				// its check agree.
				switch (CurveID)
				{
					case 1:
					case 8:
						PublicKeyCrypto.HashAlgorithm = 28933;
						break;

					case 2:
					case 9:
					case 10:
					case 11:
						PublicKeyCrypto.HashAlgorithm = 28934;
						break;

					default:
						PublicKeyCrypto.HashAlgorithm = 28932;
						break;
				}

				KeyMaterial = new TElECKeyMaterial(FCryptoProviderManager, null);
				try
				{
					// CurveID is turned into the library's curve value through the conversion
					// table. If that lookup throws, the method returns false at once, and the
					// outer finally still frees the objects.
					KeyMaterial.Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[CurveID];
				}
				catch (Exception E)
				{
					// The failure is logged at debug level only when a dumper exists and its level
					// is not ddlNone. Either way the result is false.
					if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSHClient", "SBSSHClient", "TElSSHClient", "SSH2ValidateECDSA", E);
					}
					return false;
				}

				// The point is imported from its separate X and Y coordinates after the curve is
				// set, so the import happens for the curve chosen from CurveID.
				KeyMaterial.ImportPublicKey(QX, 0, (QX != null) ? QX.Length : 0, QY, 0, (QY != null) ? QY.Length : 0);
				PublicKeyCrypto.KeyMaterial = KeyMaterial;
				Result = PublicKeyCrypto.VerifyDetached(M, 0, (M != null) ? M.Length : 0, SigBuf, 0, Size) == 0;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}

				Result = false;
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref KeyMaterial);
				SBUtils.__Global.FreeAndNil(ref PublicKeyCrypto);
				SBUtils.__Global.ReleaseArray(ref SigBuf);
			}

			return Result;
		}

		/// <summary>
		/// Verifies an EdDSA signature over M with the raw public key PubKey. CurveID 12 selects
		/// Ed25519 and 13 selects Ed448. Any other value returns false without verifying.
		/// </summary>
		protected internal bool SSH2ValidateEdDSA(byte[] M, int CurveID, byte[] PubKey, byte[] S)
		{
			bool Result = false;

			TElEdDSAPublicKeyCrypto PublicKeyCrypto = null;
			TElEdDSAKeyMaterial KeyMaterial = null;

			try
			{
				PublicKeyCrypto = new TElEdDSAPublicKeyCrypto(FCryptoProviderManager, null);
				// The hash algorithm is set to 28934 for both variants, before the curve is known.
				PublicKeyCrypto.HashAlgorithm = 28934;

				KeyMaterial = new TElEdDSAKeyMaterial();

				// The early return for an unknown CurveID still passes through the finally block,
				// which frees both objects.
				if (CurveID == 12)
					KeyMaterial.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
				else if (CurveID == 13)
					KeyMaterial.Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
				else
					return Result;

				// PubKey is assigned as the public share directly, with no copy or length check in
				// this method.
				KeyMaterial.PublicShare = PubKey;
				PublicKeyCrypto.KeyMaterial = KeyMaterial;

				// S is given to VerifyDetached unchanged. Unlike the DSA and ECDSA checks, there
				// is no EncodeSignature step.
				Result = PublicKeyCrypto.VerifyDetached(M, 0, (M != null) ? M.Length : 0, S, 0, (S != null) ? S.Length : 0) == 0;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
				{
					throw;
				}

				Result = false;
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref KeyMaterial);
				SBUtils.__Global.FreeAndNil(ref PublicKeyCrypto);
			}

			return Result;
		}

		/// <summary>
		/// Signs Hash with the key at KeyIndex and returns the SSH-formatted signature: the
		/// WriteString of the algorithm name followed by the WriteString of the signature. On a bad
		/// index, an unusable key or a handled exception, it returns an empty array.
		/// </summary>
		protected internal byte[] SSH2CalculateSignature(byte[] Hash, int KeyIndex)
		{
			byte[] Result = SBUtils.__Global.EmptyArray();


			byte[] R = null;
			byte[] S = null;
			int Size = 0;
			int RSiz = 0;
			int SSiz = 0;
			byte[] KeyID;
			TElRSAPublicKeyCrypto RSAPubKeyCrypto = null;
			TElDSAPublicKeyCrypto DSAPubKeyCrypto = null;
			TElECDSAPublicKeyCrypto ECDSAPubKeyCrypto = null;
			TElEdDSAPublicKeyCrypto EdDSAPubKeyCrypto = null;
			TElPublicKeyMaterial KeyMaterial;
			bool Cleanup;
			byte[] Item;
			try
			{

				Result = SBUtils.__Global.EmptyArray();
				// A null FKeyStorage, or a KeyIndex outside 0 to Count - 1, reports error 200 and
				// closes the connection before any key is touched.
				if ((FKeyStorage != null ? KeyIndex >= FKeyStorage.Count : true) || KeyIndex < 0)
				{
					DoError(200);
					CloseByError("Internal error");
					return Result;
				}

				// RSA key size check
				if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509
				    && SBX509.__Global.CertAlgorithmId(FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm) == 0
				    && FPublicKeyAlgorithm == 23
				    && ((TElRSAKeyMaterial)FKeyStorage[KeyIndex].Certificate.KeyMaterial).Bits < 2048)
				{
					// Reached when an X.509 RSA certificate has fewer than 2048 key bits while
					// FPublicKeyAlgorithm is 23. The session is closed with the same error 200 as
					// a bad index.
					DoError(200);
					CloseByError("Internal error");
					return Result;
				}

				// The RSA branch is taken for a storage entry with Algorithm 0, or for any X.509
				// entry whose certificate algorithm id is 0.
				if (FKeyStorage[KeyIndex].Algorithm == 0 ||
					(FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509  &&
					 SBX509.__Global.CertAlgorithmId(FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm) == 0))
				{
					try
					{
						RSAPubKeyCrypto = new TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
						try
						{
							// Certificate keys sign with the certificate's key material, and plain
							// keys with the entry's own. Cleanup is false on both paths, so the
							// finally below never frees material that belongs to the storage
							// entry.
							if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
							{
								KeyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
								Cleanup = false;
							}
							else
							{
								KeyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
								Cleanup = false;
							}

							try
							{
								RSAPubKeyCrypto.KeyMaterial = KeyMaterial;
								// Hash is already a digest. HashAlgorithm tells the signer which
								// digest it is rather than asking it to hash again.
								RSAPubKeyCrypto.InputIsHash = true;

								// For plain keys, the hash algorithm follows the negotiated RSA
								// variant (40 or 39), so it matches the name chosen later for
								// KeyID. X.509 keys use the fixed algorithm, except for the
								// 2048-bit variant (23), which matches its KeyID.
								if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
								{
									if (FPublicKeyAlgorithm == 23)
									{
										RSAPubKeyCrypto.HashAlgorithm = 28932;
									}
									else if (FPreferredRSAPublicKeyAlg == 40)
									{
										RSAPubKeyCrypto.HashAlgorithm = 28934;
									}
									else if (FPreferredRSAPublicKeyAlg == 39)
									{
										RSAPubKeyCrypto.HashAlgorithm = 28932;
									}
									else
									{
										RSAPubKeyCrypto.HashAlgorithm = 28929;
									}
								}
								else if (FPublicKeyAlgorithm == 23)
								{
									RSAPubKeyCrypto.HashAlgorithm = 28932;
								}
								else
								{
									RSAPubKeyCrypto.HashAlgorithm = 28929;
								}

								// This uses the same two-pass pattern as the checks. The first
								// SignDetached call with Size 0 gets the needed length, Result is
								// sized to it, and the second call writes the signature.
								Size = 0;
								RSAPubKeyCrypto.SignDetached(Hash, 0, (Hash!=null) ? Hash.Length : 0, ref Result, 0, ref Size);
								SBUtils.__Global.SetLength(ref Result, Size);
								RSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
								// Result is cut again to the Size the second call reports, so no
								// unused tail bytes remain.
								SBUtils.__Global.SetLength(ref Result, Size);
							}
							finally
							{
								if (Cleanup)
								{
									SBUtils.__Global.FreeAndNil(ref KeyMaterial);
								}
							}
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref RSAPubKeyCrypto);
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						{
							throw;
						}

						SBUtils.__Global.SetLength(ref Result, 0);
						return Result;
					}

					// Result is passed through TrimValueEx, controlled by the inverse of
					// FWrkArdFSecure1 and the signature Size, before the peer-specific fixes
					// below.
					__Global.TrimValueEx(ref Result, !FWrkArdFSecure1, Size);

					// For Tectia peers, a signature whose first byte is 128 or more gets a 0 byte
					// prepended. For example, a 256-byte value starting 0x9A becomes 257 bytes
					// starting 0x00 0x9A.
					if (FIsTectia)
					{
						if (((Result != null) ? Result.Length : 0) > 0 && Result[0] >= 128)
						{
							byte[] _Temp;
							_Temp = Result;

							Result = SBUtils.__Global.SBConcatArrays((byte)0, _Temp);

							SBUtils.__Global.ReleaseArray(ref _Temp);
						}
					}

					// For OpenSSH peers, the opposite is done. A leading 0 byte followed by a byte
					// of 128 or more is dropped, so 0x00 0x9A ... becomes 0x9A ... and is one byte
					// shorter.
					if (FIsOpenSSH)
					{
						if (((Result != null) ? Result.Length : 0) > 1 && Result[0] == 0 && Result[1] >= 128)
						{
							Result = SBUtils.__Global.CloneArray(Result, 1, ((Result != null) ? Result.Length : 0) - 1);
						}
					}

					// The algorithm name for certificate keys depends on whether
					// IsNewX509Algorithm accepts the negotiated algorithm, and then on
					// CertAuthMode. Only the non-standard mode uses the x509v3 RSA name.
					if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
					{
						if (IsNewX509Algorithm(FPublicKeyAlgorithm))
						{
							if (FPublicKeyAlgorithm == 23)
							{
								KeyID = SBSSHConstants.__Global.SSH_RSA2048_ID;
							}
							else
							{
								KeyID = SBSSHConstants.__Global.SSH_RSA_ID;
							}
						}
						else if (CertAuthMode == TSBSSHCertAuthMode.camStandard)
						{
							KeyID = SBSSHConstants.__Global.SSH_RSA_ID;
						}
						else
						{
							KeyID = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA;
						}
					}
					else if (FPreferredRSAPublicKeyAlg == 40)
					{
						// For plain keys, the name follows FPreferredRSAPublicKeyAlg with the same
						// 40/39/other split used for the hash above.
						KeyID = SBSSHConstants.__Global.SSH_RSA_SHA512_ID;
					}
					else if (FPreferredRSAPublicKeyAlg == 39)
					{
						KeyID = SBSSHConstants.__Global.SSH_RSA_SHA256_ID;
					}
					else
					{
						KeyID = SBSSHConstants.__Global.SSH_RSA_ID;
					}

					// The name and the signature are each written with WriteString and joined,
					// name first. The temporary buffers are then released.
					Item = SBSSHUtils.__Global.WriteString(KeyID, false);
					R = SBSSHUtils.__Global.WriteString(Result, false);
					Result = SBUtils.__Global.SBConcatArrays(Item, R);

					SBUtils.__Global.ReleaseArray(ref Item);
					SBUtils.__Global.ReleaseArray(ref R);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 1
				         || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509
				             && SBX509.__Global.CertAlgorithmId(FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm) == 4))
				{
					//DSA
					try
					{
						// This branch is taken when the entry at FSSH2LastKeyIndex - 1 has
						// Algorithm 1, or when the KeyIndex entry is an X.509 certificate with
						// algorithm id 4. Key material still comes from KeyIndex.
						DSAPubKeyCrypto = new TElDSAPublicKeyCrypto(FCryptoProviderManager, null);
						if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
						{
							KeyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
							Cleanup = false;
						}
						else
						{
							KeyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							Cleanup = false;
						}

						try
						{
							DSAPubKeyCrypto.KeyMaterial = KeyMaterial;
							DSAPubKeyCrypto.InputIsHash = true;

							// The DSA branch always declares the hash as 28929, whatever was
							// negotiated.
							DSAPubKeyCrypto.HashAlgorithm = 28929;
							Size = 0;
							DSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);
							DSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);

							// The library's encoded signature is split back into R and S with the
							// same two-pass sizing: once with zero sizes to learn the lengths,
							// then again to fill the buffers.
							RSiz = 0;
							SSiz = 0;
							DSAPubKeyCrypto.DecodeSignature(Result, 0, Size, ref R, 0, ref RSiz, ref S, 0, ref SSiz);
							SBUtils.__Global.SetLength(ref R, RSiz);
							SBUtils.__Global.SetLength(ref S, SSiz);
							DSAPubKeyCrypto.DecodeSignature(Result, 0, Size, ref R, 0, ref RSiz, ref S, 0, ref SSiz);
							SBUtils.__Global.SetLength(ref R, RSiz);
							SBUtils.__Global.SetLength(ref S, SSiz);

							// Leading zero bytes are stripped from R and S so the padding step
							// below starts from their minimal length.
							Item = R;
							R = SBUtils.__Global.TrimLeadingZeros(Item);
							SBUtils.__Global.ReleaseArray(ref Item);
							Item = S;
							S = SBUtils.__Global.TrimLeadingZeros(Item);
							SBUtils.__Global.ReleaseArray(ref Item);

							// Each half is left-padded with zeros to 20 bytes. For example, an R
							// of 19 bytes gets one 0 byte, so R followed by S is a fixed 40-byte
							// blob.
							Item = R;
							R = SBUtils.__Global.PrefixByteArray(Item, 20 - ((R != null) ? R.Length : 0), 0);
							SBUtils.__Global.ReleaseArray(ref Item);
							Item = S;
							S = SBUtils.__Global.PrefixByteArray(Item, 20 - ((S != null) ? S.Length : 0), 0);
							SBUtils.__Global.ReleaseArray(ref Item);
							Result = SBUtils.__Global.SBConcatArrays(R, S);
							SBUtils.__Global.ReleaseArray(ref R);
							SBUtils.__Global.ReleaseArray(ref S);
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref DSAPubKeyCrypto);
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						{
							throw;
						}

						SBUtils.__Global.SetLength(ref Result, 0);
						return Result;
					}

					// Only X.509 keys in the non-standard certificate mode use the x509v3 DSS
					// name. Every other case uses the plain DSS name.
					if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
					{
						if (IsNewX509Algorithm(FPublicKeyAlgorithm))
						{
							KeyID = SBSSHConstants.__Global.SSH_DSS_ID;
						}
						else if (CertAuthMode == TSBSSHCertAuthMode.camStandard)
						{
							KeyID = SBSSHConstants.__Global.SSH_DSS_ID;
						}
						else
						{
							KeyID = (byte[])SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS;
						}
					}
					else
					{
						KeyID = SBSSHConstants.__Global.SSH_DSS_ID;
					}

					Item = SBSSHUtils.__Global.WriteString(KeyID, false);
					R = SBSSHUtils.__Global.WriteString(Result, false);
					Result = SBUtils.__Global.SBConcatArrays(Item, R);
					SBUtils.__Global.ReleaseArray(ref Item);
					SBUtils.__Global.ReleaseArray(ref R);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 2)
				{
					int CurveID;
					int index;

					try
					{
						// This branch is taken when the entry at FSSH2LastKeyIndex - 1 has
						// Algorithm 2. The key material must be an elliptic-curve key, because it
						// is cast to TElECKeyMaterial to read its curve.
						ECDSAPubKeyCrypto = new TElECDSAPublicKeyCrypto(FCryptoProviderManager, null);
						if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
						{
							KeyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
							Cleanup = false;
						}
						else
						{
							KeyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							Cleanup = false;
						}
						try
						{
							ECDSAPubKeyCrypto.KeyMaterial = KeyMaterial;
							ECDSAPubKeyCrypto.InputIsHash = true;

							// detect the curve
							CurveID = ((TElECKeyMaterial)KeyMaterial).Curve;
							// The loop searches the conversion table in reverse, from the library
							// curve back to its SSH index, checking indices 0 to 13. The first
							// match wins.
							index = -1;
							for (int i = 0, _end_ = 13; i <= _end_; i++)
							{
								if (CurveID == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[i])
								{
									index = i;
									break;
								}
							}
							// A curve that is not in the table produces an empty result. There is
							// no error report and the connection stays open.
							if (index == -1)
							{
								SBUtils.__Global.SetLength(ref Result, 0);
								return Result;
							}
							else
							{
								// The found index chooses the hash with the same table as
								// SSH2ValidateECDSA. For example, index 2 gives 28934.
								switch (index)
								{
									case 1:
									case 8:
										ECDSAPubKeyCrypto.HashAlgorithm = 28933;
										break;

									case 2:
									case 9:
									case 10:
									case 11:
										ECDSAPubKeyCrypto.HashAlgorithm = 28934;
										break;

									default:
										ECDSAPubKeyCrypto.HashAlgorithm = 28932;
										break;
								}
							}

							Size = 0;
							ECDSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);
							ECDSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);

							RSiz = 0;
							SSiz = 0;
							ECDSAPubKeyCrypto.DecodeSignature(Result, 0, Size, ref R, 0, ref RSiz, ref S, 0, ref SSiz);
							SBUtils.__Global.SetLength(ref R, RSiz);
							SBUtils.__Global.SetLength(ref S, SSiz);
							ECDSAPubKeyCrypto.DecodeSignature(Result, 0, Size, ref R, 0, ref RSiz, ref S, 0, ref SSiz);
							SBUtils.__Global.SetLength(ref R, RSiz);
							SBUtils.__Global.SetLength(ref S, SSiz);

							Item = R;
							R = SBUtils.__Global.TrimLeadingZeros(Item);
							SBUtils.__Global.ReleaseArray(ref Item);
							Item = S;
							S = SBUtils.__Global.TrimLeadingZeros(Item);
							SBUtils.__Global.ReleaseArray(ref Item);

							// R and S are trimmed as in DSA but not padded. Each is encoded by
							// WriteInt, and the two are joined to form the signature body.
							Result = SBUtils.__Global.SBConcatArrays(__Global.WriteInt(R), __Global.WriteInt(S));
							SBUtils.__Global.ReleaseArray(ref R);
							SBUtils.__Global.ReleaseArray(ref S);
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref ECDSAPubKeyCrypto);
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						{
							throw;
						}

						SBUtils.__Global.SetLength(ref Result, 0);
						return Result;
					}

					// The algorithm name is the ECDSA prefix followed by the curve string at the
					// same index the loop found. For example, index 9 picks
					// SSH2CurveIdentifierStrings[9].
					KeyID = SBUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_ECDSA_ID, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[index]));
					Item = SBSSHUtils.__Global.WriteString(KeyID, false);
					R = SBSSHUtils.__Global.WriteString(Result, false);
					Result = SBUtils.__Global.SBConcatArrays(Item, R);

					SBUtils.__Global.ReleaseArray(ref Item);
					SBUtils.__Global.ReleaseArray(ref R);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == 3)
				{
					try
					{
						// This branch is taken when the entry at FSSH2LastKeyIndex - 1 has
						// Algorithm 3. The crypto object is built without FCryptoProviderManager,
						// and neither InputIsHash nor HashAlgorithm is set.
						EdDSAPubKeyCrypto = new TElEdDSAPublicKeyCrypto();
						try
						{
							// Only the entry's own key material is used here. There is no X.509
							// path for EdDSA.
							KeyMaterial = FKeyStorage[KeyIndex].KeyMaterial;

							EdDSAPubKeyCrypto.KeyMaterial = KeyMaterial;
							Size = 0;
							EdDSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);
							EdDSAPubKeyCrypto.SignDetached(Hash, 0, (Hash != null) ? Hash.Length : 0, ref Result, 0, ref Size);
							SBUtils.__Global.SetLength(ref Result, Size);
						}
						finally
						{
							SBUtils.__Global.FreeAndNil(ref EdDSAPubKeyCrypto);
						}
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						{
							throw;
						}

						SBUtils.__Global.SetLength(ref Result, 0);
						return Result;
					}

					// A CurveID of 12 on that entry gives the Ed25519 name. Any other value gives
					// the Ed448 name.
					if (FKeyStorage[FSSH2LastKeyIndex - 1].CurveID == 12)
						KeyID = SBSSHConstants.__Global.SSH_ED25519_ID;
					else
						KeyID = SBSSHConstants.__Global.SSH_ED448_ID;

					Item = SBSSHUtils.__Global.WriteString(KeyID, false);
					R = SBSSHUtils.__Global.WriteString(Result, false);
					Result = SBUtils.__Global.SBConcatArrays(Item, R);
					SBUtils.__Global.ReleaseArray(ref Item);
					SBUtils.__Global.ReleaseArray(ref R);
				}
			}
			finally
			{
				// Releases R and S on every exit from the method, including the early empty-result
				// returns in the inner blocks.
				SBUtils.__Global.ReleaseArray(ref R);
				SBUtils.__Global.ReleaseArray(ref S);
			}
			return Result;

		}
	}
}
