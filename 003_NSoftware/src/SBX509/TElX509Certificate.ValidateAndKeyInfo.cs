/*
 * Implements part of a certificate class. It writes the certificate or its key to a file chosen by
 * a numeric format code, and it checks the certificate's signature with its own key or with an
 * issuing certificate's key. It also exposes the public-key material and hashes of it. The save
 * methods open a FileStream, hand it to a per-format stream writer, and free it on every path. The
 * two validators pick a verifier class from the pairing of signature and public-key algorithm,
 * then verify the signed byte range of FPData against Signature. The parameter getters use a
 * size-probe protocol, which the key-hash methods and a blob overload satisfy by calling twice.
 */
using System;
using System.IO;
#pragma warning disable 1591

namespace SBX509
{
	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Saves the certificate to file in the specified format.
		/// </summary>
		public int SaveToFile(string Filename, string Password, int Format)
		{
			// Format 1 writes through SaveToStream, 2 through SaveToStreamPEM with Password, 3
			// through SaveToStreamPFX and 4 through SaveToStreamSPC. Any other value returns -1,
			// and the results of cases 3 and 4 are passed back unchanged.
			TElX509Certificate Self = this;
			System.IO.FileStream aStream;
			int Result = 0;
			// FileMode.Create creates or truncates the file before Format is examined, so an
			// unrecognised Format still leaves an empty file at Filename. If the constructor
			// throws, the exception escapes before the try, and there is no stream to free.
			aStream = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
			try
			{
				switch (Format)
				{
					case 1:
					{
						// The case 1 and 2 writers return nothing, so success keeps the initial 0.
						// An exception is offered to DefaultExceptionHandler: a true result
						// rethrows it, and false turns it into the -1 result.
						try
						{
							Self.SaveToStream(aStream);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							{
								throw;
							}
							Result = -1;
						}
						
						break;
					}
					
					case 2:
					{
						try
						{
							Self.SaveToStreamPEM(aStream, Password);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							{
								throw;
							}
							Result = -1;
						}
						
						break;
					}
					
					case 3:
					{
						// These cases have no inner try, so exceptions from the PFX and SPC
						// writers reach the caller, after the finally has freed the stream.
						Result = Self.SaveToStreamPFX((Stream)aStream, Password);
						break;
					}
					
					case 4:
					{
						Result = Self.SaveToStreamSPC(aStream);
						break;
					}
					
					default:
					{
						Result = -1;
						break;
					}
					
				}
				return Result;
			}
			finally
			{
				// The finally runs on every path, including the return and any rethrow, so the
				// file handle is always released. FreeAndNil takes a ref object, which is why the
				// stream is copied into a local first.
				object StreamObject = aStream;
				SBUtils.__Global.FreeAndNil(ref StreamObject);
			}
		}
		
		/// <summary>
		/// Saves the key to file in the specified format.
		/// </summary>
		public int SaveKeyToFile(string Filename, string Password, int Format)
		{
			// Mirrors SaveToFile but with key writers: 1 is the plain key stream, 2 PEM, 3 the
			// same PFX writer SaveToFile uses, 4 PVK (passing true) and 5 the NET writer. Other
			// values give -1, and the same file-creation, handler and freeing rules apply.
			TElX509Certificate Self = this;
			System.IO.FileStream aStream;
			int Result = 0;
			aStream = new System.IO.FileStream(Filename, System.IO.FileMode.Create);
			try
			{
				switch (Format)
				{
					case 1:
					{
						try
						{
							Self.SaveKeyToStream(aStream);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							{
								throw;
							}
							Result = -1;
						}
						
						break;
					}
					
					case 2:
					{
						try
						{
							Self.SaveKeyToStreamPEM((Stream)aStream, Password);
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
							{
								throw;
							}
							Result = -1;
						}
						
						break;
					}
					
					case 3:
					{
						Result = Self.SaveToStreamPFX((Stream)aStream, Password);
						break;
					}
					
					case 4:
					{
						Result = Self.SaveKeyToStreamPVK(aStream, Password, true);
						break;
					}
					
					case 5:
					{
						Result = Self.SaveKeyToStreamNET(aStream, Password);
						break;
					}
					
					default:
					{
						Result = -1;
						break;
					}
					
				}
				return Result;
			}
			finally
			{
				object StreamObject = aStream;
				SBUtils.__Global.FreeAndNil(ref StreamObject);
			}
		}
		
		/// <summary>
		/// Validates the signature of a self-signed certificate.
		/// </summary>
		public bool Validate()
		{
			TElX509Certificate Self = this;
			SBPublicKeyCrypto.TElPublicKeyCrypto VerifyCrypto;
			bool Result;
			// CheckLicenseKey runs outside the try, so any exception it raises reaches the caller
			// without passing through DefaultExceptionHandler.
			SBUtils.__Global.CheckLicenseKey();
			try
			{
				Result = false;
				// Only self-signed certificates are checked here, because the certificate's own
				// FKeyMaterial serves as the verification key. The method also returns false when
				// no signature algorithm was parsed.
				if (!Self.SelfSigned)
				{
					return Result;
				}
				
				if (Self.FSignatureAlgorithm == null)
				{
					return Result;
				}
				
				// The verifier is chosen by pairing the signature identifier type with the public
				// key's numeric algorithm id. An RSA-PSS identifier accepts id 0 or 11, plain RSA
				// only 0, DSA 4 and ECDSA 21. EdDSA accepts any id IsEDDSAPublicKeyAlgorithm
				// approves. The two GOST cases match on both ids, 23 with 25 and 24 with 26. Any
				// other combination returns false without verifying.
				if ((Self.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier && (__Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 0 || __Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 11)))
				{
					// Both RSA branches turn on UseAlgorithmPrefix on the verifier.
					VerifyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
					(VerifyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				else
				{
					if ((Self.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier && __Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 0))
					{
						VerifyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
						(VerifyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
					}
					else
					{
						if ((Self.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier && __Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 4))
						{
							VerifyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
						}
						else
						{
							if ((__Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 21 && Self.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier))
							{
								VerifyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
							}
							else
							{
								if ((__Global.IsEDDSAPublicKeyAlgorithm(__Global.CertAlgorithmId(Self.PublicKeyAlgorithm)) && Self.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier))
								{
									// For EdDSA, the Variant of the subject key's identifier is
									// copied onto SignatureAlgorithmIdentifier, so a call to
									// Validate changes that identifier's state. The cast assumes
									// the subject key identifier is itself an EdDSA identifier.
									VerifyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
									(Self.SignatureAlgorithmIdentifier as SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier).Variant = (Self.FtbsCertificate.SubjectPublicKeyInfo.PublicKeyAlgorithmIdentifier as SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier).Variant;
								}
								else
								{
									if ((__Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 23 && __Global.CertAlgorithmId(Self.SignatureAlgorithm) == 25))
									{
										VerifyCrypto = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
									}
									else
									{
										if ((__Global.CertAlgorithmId(Self.PublicKeyAlgorithm) == 24 && __Global.CertAlgorithmId(Self.SignatureAlgorithm) == 26))
										{
											VerifyCrypto = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
										}
										else
										{
											return Result;
										}
									}
								}
							}
						}
					}
				}
				
				try
				{
					// Key material is assigned before LoadParameters reads the signature
					// algorithm. InputIsHash false means the verifier hashes the signed bytes
					// itself. Only FCertificateSize bytes starting at FCertificateOffset within
					// FPData are verified, and a null Signature is passed with length 0. A
					// VerifyDetached result of 0 counts as valid; any other value counts as
					// invalid.
					VerifyCrypto.KeyMaterial = Self.FKeyMaterial;
					VerifyCrypto.LoadParameters(Self.FSignatureAlgorithm);
					VerifyCrypto.InputIsHash = false;
					Result = (VerifyCrypto.VerifyDetached(Self.FPData, Self.FCertificateOffset, Self.FCertificateSize, Self.Signature, 0, (Self.Signature != null ? Self.Signature.Length : 0)) == 0);
				}
				finally
				{
					// The verifier is freed even when verification throws; the exception then
					// continues to the outer catch.
					object CryptoObject = VerifyCrypto;
					SBUtils.__Global.FreeAndNil(ref CryptoObject);
				}
			}
			catch (Exception E)
			{
				// Exceptions from verifier selection or verification go to
				// DefaultExceptionHandler. If it does not ask for a rethrow the method returns
				// false, so false covers both an invalid signature and a failure.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
				{
					throw;
				}
				Result = false;
			}
			return Result;
		}
		
		/// <summary>
		/// Validates certificate's signature with another certificate.
		/// </summary>
		public bool ValidateWithCA(TElX509Certificate CACertificate)
		{
			// Dispatch is on this certificate's FSignatureAlgorithm, and the CA's public key must
			// match it. An RSA identifier needs CA id 0, and PSS needs 0 or 11. Signature ids 5,
			// 34 or 35 need a DSA identifier on the CA, ECDSA needs id 21, and EdDSA needs an id
			// IsEDDSAPublicKeyAlgorithm approves. Signature ids 25 and 26 need CA ids 23 and 24. A
			// mismatch or any other signature algorithm returns false. Only the signature is
			// checked, not names or SelfSigned.
			TElX509Certificate Self = this;
			SBPublicKeyCrypto.TElPublicKeyCrypto VerifyCrypto;
			bool Result = false;
			try
			{
				if (FSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier)
				{
					if (__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) != 0)
					{
						return Result;
					}
					
					VerifyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
				}
				else
				{
					if (FSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier)
					{
						if (!(__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) == 0 || __Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) == 11))
						{
							return Result;
						}
						
						VerifyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
					}
					else
					{
						if ((__Global.CertAlgorithmId(FSignatureAlgorithm.Algorithm) == 5 || __Global.CertAlgorithmId(FSignatureAlgorithm.Algorithm) == 34 || __Global.CertAlgorithmId(FSignatureAlgorithm.Algorithm) == 35))
						{
							if (!(CACertificate.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElDSAAlgorithmIdentifier))
							{
								return Result;
							}
							
							VerifyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
						}
						else
						{
							if (FSignatureAlgorithm is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier)
							{
								if (__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) != 21)
								{
									return Result;
								}
								
								VerifyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
							}
							else
							{
								if (FSignatureAlgorithm is SBAlgorithmIdentifier.TElEdDSAAlgorithmIdentifier)
								{
									if (!__Global.IsEDDSAPublicKeyAlgorithm(__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm)))
									{
										return Result;
									}
									
									VerifyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
								}
								else
								{
									if (__Global.CertAlgorithmId(FSignatureAlgorithm.Algorithm) == 25)
									{
										if (__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) != 23)
										{
											return Result;
										}
										
										VerifyCrypto = new SBPublicKeyCrypto.TElGOST94PublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
									}
									else
									{
										if (__Global.CertAlgorithmId(FSignatureAlgorithm.Algorithm) == 26)
										{
											if (__Global.CertAlgorithmId(CACertificate.PublicKeyAlgorithm) != 24)
											{
												return Result;
											}
											
											VerifyCrypto = new SBPublicKeyCrypto.TElGOST2001PublicKeyCrypto(Self.SignatureAlgorithm, Self.FCryptoProviderManager, Self.FCryptoProvider);
										}
										else
										{
											return Result;
										}
									}
								}
							}
						}
					}
				}
				
				try
				{
					// The CA's KeyMaterial is the verification key, while the parameters, signed
					// bytes and Signature come from this certificate. The same rule as in Validate
					// applies: 0 means valid.
					VerifyCrypto.KeyMaterial = CACertificate.KeyMaterial;
					VerifyCrypto.LoadParameters(Self.FSignatureAlgorithm);
					VerifyCrypto.InputIsHash = false;
					Result = (VerifyCrypto.VerifyDetached(Self.FPData, Self.FCertificateOffset, Self.FCertificateSize, Self.Signature, 0, (Self.Signature != null ? Self.Signature.Length : 0)) == 0);
				}
				finally
				{
					object CryptoObject = VerifyCrypto;
					SBUtils.__Global.FreeAndNil(ref CryptoObject);
				}
			}
			catch (Exception E)
			{
				// In any branch that touches CACertificate, a null argument raises an exception
				// that is caught here and passed to the handler.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Self.InternalObjectID))
				{
					throw;
				}
				Result = false;
			}
			return Result;
		}
		
		/// <summary>
		/// GetRSAParams encapsulated in a function.
		/// </summary>
		public bool GetRSAParams(ref byte[] RSAModulus, ref int RSAModulusSize, ref byte[] RSAPublicKey, ref int RSAPublicKeySize)
		{
			// Follows a size-probe protocol. When the key is not RSA, it returns false and leaves
			// both sizes untouched. If either caller size is smaller than needed, both sizes are
			// set to the required lengths and it returns false with nothing copied. Otherwise both
			// arrays are copied and the sizes set to their lengths. Example: with a 256-byte
			// modulus and 3-byte exponent, a call with sizes 0 and 0 reports 256 and 3 and returns
			// false. A second call with arrays of those lengths returns true.
			TElX509Certificate Self = this;
			byte[] PublicModulus = null;
			byte[] PublicExponent = null;
			bool Result = false;
			SBUtils.__Global.SetLength(ref PublicModulus, 0);
			SBUtils.__Global.SetLength(ref PublicExponent, 0);
			if (Self.FKeyMaterial != null && Self.FKeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
			{
				PublicModulus = (Self.FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
				PublicExponent = (Self.FKeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicExponent;
				if (RSAModulusSize < (PublicModulus != null ? PublicModulus.Length : 0) || RSAPublicKeySize < (PublicExponent != null ? PublicExponent.Length : 0))
				{
					RSAModulusSize = (PublicModulus != null ? PublicModulus.Length : 0);
					RSAPublicKeySize = (PublicExponent != null ? PublicExponent.Length : 0);
					return Result;
				}
				
				SBUtils.__Global.SBMove(PublicModulus, 0, RSAModulus, 0, (PublicModulus != null ? PublicModulus.Length : 0));
				SBUtils.__Global.SBMove(PublicExponent, 0, RSAPublicKey, 0, (PublicExponent != null ? PublicExponent.Length : 0));
				RSAModulusSize = (PublicModulus != null ? PublicModulus.Length : 0);
				RSAPublicKeySize = (PublicExponent != null ? PublicExponent.Length : 0);
				Result = true;
			}
			return Result;
		}
		
		/// <summary>
		/// GetDSSParams encapsulated in a function.
		/// </summary>
		public bool GetDSSParams(ref byte[] DSSP, ref int DSSPSize, ref byte[] DSSQ, ref int DSSQSize, ref byte[] DSSG, ref int DSSGSize, ref byte[] DSSY, ref int DSSYSize)
		{
			// Uses the same protocol for the four DSA values P, Q, G and Y. If any single caller
			// size is too small, all four required sizes are reported and nothing is copied.
			TElX509Certificate Self = this;
			byte[] P = null;
			byte[] Q = null;
			byte[] G = null;
			byte[] Y = null;
			bool Result = false;
			SBUtils.__Global.SetLength(ref P, 0);
			SBUtils.__Global.SetLength(ref Q, 0);
			SBUtils.__Global.SetLength(ref G, 0);
			SBUtils.__Global.SetLength(ref Y, 0);
			if (Self.FKeyMaterial != null && Self.FKeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)
			{
				P = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P;
				Q = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q;
				G = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G;
				Y = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Y;
				if ((P != null ? P.Length : 0) > DSSPSize || (Q != null ? Q.Length : 0) > DSSQSize || (G != null ? G.Length : 0) > DSSGSize || (Y != null ? Y.Length : 0) > DSSYSize)
				{
					DSSPSize = (P != null ? P.Length : 0);
					DSSQSize = (Q != null ? Q.Length : 0);
					DSSGSize = (G != null ? G.Length : 0);
					DSSYSize = (Y != null ? Y.Length : 0);
					return Result;
				}
				
				DSSPSize = (P != null ? P.Length : 0);
				DSSQSize = (Q != null ? Q.Length : 0);
				DSSGSize = (G != null ? G.Length : 0);
				DSSYSize = (Y != null ? Y.Length : 0);
				SBUtils.__Global.SBMove(P, 0, DSSP, 0, DSSPSize);
				SBUtils.__Global.SBMove(Q, 0, DSSQ, 0, DSSQSize);
				SBUtils.__Global.SBMove(G, 0, DSSG, 0, DSSGSize);
				SBUtils.__Global.SBMove(Y, 0, DSSY, 0, DSSYSize);
				Result = true;
			}
			return Result;
		}
		
		/// <summary>
		/// GetDHParams encapsulated in a function.
		/// </summary>
		public bool GetDHParams(ref byte[] DHP, ref int DHPSize, ref byte[] DHG, ref int DHGSize, ref byte[] DHY, ref int DHYSize)
		{
			// Uses the same protocol for the three DH values P, G and Y taken from
			// TElDHKeyMaterial.
			TElX509Certificate Self = this;
			byte[] P = null;
			byte[] G = null;
			byte[] Y = null;
			bool Result = false;
			SBUtils.__Global.SetLength(ref P, 0);
			SBUtils.__Global.SetLength(ref G, 0);
			SBUtils.__Global.SetLength(ref Y, 0);
			if (Self.FKeyMaterial != null && Self.FKeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial)
			{
				P = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P;
				G = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G;
				Y = (Self.FKeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).Y;
				if ((P != null ? P.Length : 0) > DHPSize || (G != null ? G.Length : 0) > DHGSize || (Y != null ? Y.Length : 0) > DHYSize)
				{
					DHPSize = (P != null ? P.Length : 0);
					DHGSize = (G != null ? G.Length : 0);
					DHYSize = (Y != null ? Y.Length : 0);
					return Result;
				}
				
				DHPSize = (P != null ? P.Length : 0);
				DHGSize = (G != null ? G.Length : 0);
				DHYSize = (Y != null ? Y.Length : 0);
				SBUtils.__Global.SBMove(P, 0, DHP, 0, DHPSize);
				SBUtils.__Global.SBMove(G, 0, DHG, 0, DHGSize);
				SBUtils.__Global.SBMove(Y, 0, DHY, 0, DHYSize);
				Result = true;
			}
			return Result;
		}
		
		/// <summary>
		/// Use GetPublicKeyBlob to obtain the public key blob of the certificate.
		/// </summary>
		public bool GetPublicKeyBlob(ref byte[] Buffer, ref int Size)
		{
			// Size is set to the blob length on every return, copied or not, so a call with Size 0
			// learns the required length. A null FPublicKeyBlob counts as length 0, so that call
			// succeeds.
			TElX509Certificate Self = this;
			bool Result;
			if ((Self.FPublicKeyBlob != null ? Self.FPublicKeyBlob.Length : 0) > Size)
			{
				Result = false;
			}
			else
			{
				SBUtils.__Global.SBMove(Self.FPublicKeyBlob, 0, Buffer, 0, (Self.FPublicKeyBlob != null ? Self.FPublicKeyBlob.Length : 0));
				Result = true;
			}
			Size = (Self.FPublicKeyBlob != null ? Self.FPublicKeyBlob.Length : 0);
			return Result;
		}
		
		/// <summary>
		/// The first call only learns Size. The buffer is then sized and the second call fills it.
		/// The returned array holds exactly Size bytes, and the temporary buffer is released.
		/// </summary>
		public void GetPublicKeyBlob(out byte[] Buffer)
		{
			TElX509Certificate Self = this;
			byte[] TempBuffer = null;
			int Size = 0;
			Self.GetPublicKeyBlob(ref TempBuffer, ref Size);
			SBUtils.__Global.SetLength(ref TempBuffer, Size);
			Self.GetPublicKeyBlob(ref TempBuffer, ref Size);
			Buffer = SBUtils.__Global.CloneArray(TempBuffer, 0, Size);
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
		}
		
		/// <summary>
		/// Single-call form that returns FPublicKeyBlob through CloneArray, with no size
		/// negotiation.
		/// </summary>
		public byte[] GetPublicKeyBlob()
		{
			TElX509Certificate Self = this;
			byte[] _ = SBUtils.__Global.CloneArray(Self.FPublicKeyBlob);
			return _;
		}
		
		/// <summary>
		/// Use GetFullPublicKeyInfo to get public key algorithm parameters in addition to the public key blob.
		/// </summary>
		public byte[] GetFullPublicKeyInfo()
		{
			// Returns FFullData of the subject public key info, which is broader than the blob and
			// is what GetZIPCertIdentifier hashes.
			TElX509Certificate Self = this;
			byte[] _ = SBUtils.__Global.CloneArray(Self.FtbsCertificate.SubjectPublicKeyInfo.FFullData);
			return _;
		}
		
		/// <summary>
		/// Returns the MD5 hash of the whole certificate.
		/// </summary>
		public SBTypes.TMessageDigest128 GetHashMD5()
		{
			TElX509Certificate Self = this;
			// The MD5 and SHA hashes here cover all of FPData, whereas Validate uses only a range
			// of it. A null FPData is hashed as length 0.
			SBTypes.TMessageDigest128 _ = SBMD.__Global.HashMD5(Self.FPData, (uint)((Self.FPData != null ? Self.FPData.Length : 0)));
			return _;
		}
		
		/// <summary>
		/// Returns the SHA-1 hash of the whole certificate.
		/// </summary>
		public SBTypes.TMessageDigest160 GetHashSHA1()
		{
			TElX509Certificate Self = this;
			SBTypes.TMessageDigest160 _ = SBSHA.__Global.HashSHA1(Self.FPData, (uint)((Self.FPData != null ? Self.FPData.Length : 0)));
			return _;
		}
		
		/// <summary>
		/// Returns the SHA-256 hash of the whole certificate.
		/// </summary>
		public SBTypes.TMessageDigest256 GetHashSHA256()
		{
			TElX509Certificate Self = this;
			SBTypes.TMessageDigest256 _ = SBSHA2.__Global.HashSHA256(Self.FPData, 0, (uint)((Self.FPData != null ? Self.FPData.Length : 0)));
			return _;
		}
		
		/// <summary>
		/// Returns the SHA-1 hash of the public key.
		/// </summary>
		public SBTypes.TMessageDigest160 GetKeyHashSHA1()
		{
			// When PublicKeyAlgorithm is 0, only the modulus is hashed, with leading zero bytes
			// removed. The modulus is fetched through GetRSAParams' probe-then-fetch pair of
			// calls, and the exponent is not hashed. Any other algorithm hashes the raw subject
			// public key info, FRawData.
			TElX509Certificate Self = this;
			int RSAModulusSize = 0;
			int RSAPublicExponentSize = 0;
			byte[] Modulus = null;
			byte[] PublicExponent = null;
			SBTypes.TMessageDigest160 Result;
			int i = 0;
			if (Self.PublicKeyAlgorithm == 0)
			{
				RSAModulusSize = 0;
				Self.GetRSAParams(ref Modulus, ref RSAModulusSize, ref PublicExponent, ref RSAPublicExponentSize);
				SBUtils.__Global.SetLength(ref Modulus, RSAModulusSize);
				SBUtils.__Global.SetLength(ref PublicExponent, RSAPublicExponentSize);
				Self.GetRSAParams(ref Modulus, ref RSAModulusSize, ref PublicExponent, ref RSAPublicExponentSize);
				// Example: a 257-byte modulus beginning 00 C5 stops i at 1, so the 256 bytes from
				// offset 1 are hashed. An empty or all-zero modulus leaves i equal to
				// RSAModulusSize, and the empty array is hashed instead.
				while (i < RSAModulusSize && Modulus[i] == 0)
				{
					i++;
				}
				
				if (i < RSAModulusSize)
				{
					Result = SBSHA.__Global.HashSHA1(SBUtils.__Global.CloneArray(Modulus, i, RSAModulusSize - i));
				}
				else
				{
					Result = SBSHA.__Global.HashSHA1(SBUtils.__Global.EmptyArray());
				}
				
			}
			else
			{
				Result = SBSHA.__Global.HashSHA1(Self.FtbsCertificate.FSubjectPublicKeyInfo.FRawData);
			}
			
			// Releases the temporary arrays on both branches.
			SBUtils.__Global.ReleaseArrays(ref Modulus, ref PublicExponent);
			return Result;
		}
		
		/// <summary>
		/// Returns the SHA-256 hash of the public key.
		/// </summary>
		public SBTypes.TMessageDigest256 GetKeyHashSHA256()
		{
			// Works like GetKeyHashSHA1 but with SHA-256. The trimmed copy of the modulus is
			// released right after hashing.
			TElX509Certificate Self = this;
			int RSAModulusSize = 0;
			int RSAPublicExponentSize = 0;
			byte[] Modulus = null;
			byte[] PublicExponent = null;
			SBTypes.TMessageDigest256 Result;
			byte[] TempModulus;
			int i = 0;
			if (Self.PublicKeyAlgorithm == 0)
			{
				RSAModulusSize = 0;
				Self.GetRSAParams(ref Modulus, ref RSAModulusSize, ref PublicExponent, ref RSAPublicExponentSize);
				SBUtils.__Global.SetLength(ref Modulus, RSAModulusSize);
				SBUtils.__Global.SetLength(ref PublicExponent, RSAPublicExponentSize);
				Self.GetRSAParams(ref Modulus, ref RSAModulusSize, ref PublicExponent, ref RSAPublicExponentSize);
				while (i < RSAModulusSize && Modulus[i] == 0)
				{
					i++;
				}
				
				if (i < RSAModulusSize)
				{
					TempModulus = SBUtils.__Global.CloneArray(Modulus, i, RSAModulusSize - i);
					Result = SBSHA2.__Global.HashSHA256(TempModulus, 0, (uint)((TempModulus != null ? TempModulus.Length : 0)));
					SBUtils.__Global.ReleaseArray(ref TempModulus);
				}
				else
				{
					Result = SBSHA2.__Global.HashSHA256(SBUtils.__Global.EmptyArray(), 0, 0);
				}
				
			}
			else
			{
				Result = SBSHA2.__Global.HashSHA256(Self.FtbsCertificate.FSubjectPublicKeyInfo.FRawData, 0, (uint)((Self.FtbsCertificate.FSubjectPublicKeyInfo.FRawData != null ? Self.FtbsCertificate.FSubjectPublicKeyInfo.FRawData.Length : 0)));
			}
			
			SBUtils.__Global.ReleaseArrays(ref Modulus, ref PublicExponent);
			return Result;
		}
		
		/// <summary>
		/// Calculates the hash of the whole certificate using the given algorithm.
		/// </summary>
		public byte[] GetCertificateHash(int Alg)
		{
			TElX509Certificate Self = this;
			// Alg is passed straight to TElHashFunction.Hash, over the whole of FPData.
			byte[] _ = SBHashFunction.TElHashFunction.Hash(Alg, Self.FPData, 0, (Self.FPData != null ? Self.FPData.Length : 0));
			return _;
		}
		
		public byte[] GetZIPCertIdentifier()
		{
			TElX509Certificate Self = this;
			SBHashFunction.TElHashFunction aHashFunction;
			byte[] aSPKI = Self.GetFullPublicKeyInfo();
			aHashFunction = null;
			try
			{
				// Hashes the full public key info with algorithm 28929 and no crypto provider.
				// Finish produces the return value before the finally frees the hash function and
				// releases aSPKI.
				aHashFunction = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
				aHashFunction.Update(aSPKI);
				return aHashFunction.Finish();
			}
			finally
			{
				object HashFunctionObject = aHashFunction;
				SBUtils.__Global.FreeAndNil(ref HashFunctionObject);
				SBUtils.__Global.ReleaseArray(ref aSPKI);
			}
		}
		
		/// <summary>
		/// Returns the effective key length, in bits.
		/// </summary>
		public int GetPublicKeySize()
		{
			TElX509Certificate Self = this;
			int _;
			// Returns 0 when no key material is loaded, so 0 means no key rather than a zero-bit
			// key.
			if (Self.FKeyMaterial != null)
			{
				_ = Self.FKeyMaterial.Bits;
			}
			else
			{
				_ = 0;
			}
			return _;
		}
		
		/// <summary>
		/// Determines if the private key stored in the certificate is valid.
		/// </summary>
		public bool IsKeyValid()
		{
			TElX509Certificate Self = this;
			bool Result = false;
			// Returns false whenever PrivateKeyExists is false, without consulting the key
			// material. Otherwise the answer comes from FKeyMaterial.Valid.
			if (!Self.PrivateKeyExists)
			{
				return Result;
			}
			
			Result = Self.FKeyMaterial.Valid;
			return Result;
		}
		
		public byte[] WriteSerialNumber()
		{
			TElX509Certificate Self = this;
			byte[] _;
			// A null or empty serial number is written as the integer 0 instead of an empty value.
			if ((Self.FtbsCertificate.SerialNumber != null ? Self.FtbsCertificate.SerialNumber.Length : 0) > 0)
			{
				_ = SBASN1.__Global.WriteInteger(Self.FtbsCertificate.SerialNumber, 2);
			}
			else
			{
				_ = SBASN1.__Global.WriteInteger(0, 2);
			}
			return _;
		}
		
		public byte[] WriteExtensionSubjectKeyIdentifier()
		{
			TElX509Certificate Self = this;
			SBX509Ext.TElExtensionWriter aExtWriter;
			// The writer is built over this certificate's extension collection, and it is freed in
			// the finally after the encoded extension has been obtained.
			aExtWriter = new SBX509Ext.TElExtensionWriter(Self.FCertificateExtensions, true);
			try
			{
				return aExtWriter.WriteExtensionSubjectKeyIdentifier();
			}
			finally
			{
				object ExtWriterObject = aExtWriter;
				SBUtils.__Global.FreeAndNil(ref ExtWriterObject);
			}
		}
	}
}
