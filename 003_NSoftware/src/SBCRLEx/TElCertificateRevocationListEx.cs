/*
 * Builds a certificate revocation list signed with a certificate's private key and returns it as
 * DER bytes, PEM text or a stream write. SaveToBuffer picks a signature algorithm from the
 * certificate's key type and PreferredHashAlgorithm, copies the certificate subject into the
 * issuer, encodes the to-be-signed part through SaveCertList, signs it via SignCertList and wraps
 * all three parts in one SEQUENCE. The buffer overloads share a size protocol: Size -1 makes the
 * method allocate the buffer, and a Size that is too small returns 8717 with the needed size. The
 * stream and PEM methods call the buffer methods twice, first only to learn the size.
 */
using System;
using SBUtils;
using SBConstants;
using SBTypes;
using SBVIO;
using SBASN1Tree;
using SBPublicKeyCrypto;
using SBAlgorithmIdentifier;
using SBASN1;
using SBX509;
using SBCRL;
namespace SBCRLEx
{
	[PopulateAsyncMethods(true)]
	public class TElCertificateRevocationListEx: TElCertificateRevocationList
	{
		/// <summary>
		/// Hash preference read by SaveToBuffer's switches; a value a switch does not list falls to
		/// that branch's default algorithm.
		/// </summary>
		private int FPreferredHashAlg;

		/// <summary>
		/// Bytes last signed for real by SignCertList; once non-empty, GetTBS returns a copy of
		/// these instead of the base encoding.
		/// </summary>
		private byte[] FTBS;

		/// <summary>
		/// Signs Buffer with the certificate's key under FSignatureAlgorithm. When SizeCheck is
		/// true it only measures the signature length and returns zeros of that length.
		/// </summary>
		protected byte[] SignCertList(byte[] Buffer, TElX509Certificate Certificate, bool SizeCheck)
		{
			byte[] Result = default;
			TElPublicKeyCrypto _PubKeyCrypto;
			TElPublicKeyMaterial _KeyMaterial;
			int Size = 0;
			TElPublicKeyCryptoFactory __Self1 = new TElPublicKeyCryptoFactory(null);
			try
			{
				// The factory is needed only to create the engine, so it is freed at once; the
				// engine is freed in the later finally.
				_PubKeyCrypto = __Self1.CreateInstance(FSignatureAlgorithm.Algorithm);
				_KeyMaterial = Certificate.KeyMaterial;
			}
			finally
			{
				object __Self2 = __Self1;
				SBUtils.__Global.FreeAndNil(ref __Self2);
				__Self1 = (TElPublicKeyCryptoFactory)__Self2;
			}
			// Either missing object stops signing with an exception rather than an error code.
			if (_PubKeyCrypto == null || _KeyMaterial == null)
			{
				throw new EElCRLError(SBCRLEx.__Global.SCryptoOrKeyMaterialEmpty);
			}
			try
			{
				// Both key material and engine load the algorithm's parameters so that settings
				// such as PSS options agree.
				_KeyMaterial.LoadParameters(FSignatureAlgorithm);
				_PubKeyCrypto.KeyMaterial = _KeyMaterial;
				if (_PubKeyCrypto is TElRSAPublicKeyCrypto)
				{
					(_PubKeyCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				_PubKeyCrypto.LoadParameters(FSignatureAlgorithm);
				Size = 0;
				// Called with Size 0, this only reports the signature length into Size, which then
				// sizes Result.
				_PubKeyCrypto.SignDetached(Buffer, 0, Buffer != null ? Buffer.Length : 0, ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				if (!SizeCheck)
				{
					// On a real pass the second call fills the sized array, and both the input and
					// the signature are kept for GetTBS and FSignature.
					_PubKeyCrypto.SignDetached(Buffer, 0, Buffer != null ? Buffer.Length : 0, ref Result, 0, ref Size);
					SBUtils.__Global.SetLength(ref Result, Size);
					SBUtils.__Global.SetLength(ref FTBS, Buffer != null ? Buffer.Length : 0);
					SBUtils.__Global.SetLength(ref FSignature, Size);
					SBUtils.__Global.SBMove(Buffer, 0, FTBS, 0, FTBS != null ? FTBS.Length : 0);
					SBUtils.__Global.SBMove(Result, 0, FSignature, 0, FSignature != null ? FSignature.Length : 0);
				}
				else
				{
					// No signature is made here; the zero-filled array still has the reported
					// length, so the encoding built from it has its final size.
					SBUtils.__Global.FillChar(Result, Size, (byte)0, 0);
				}
			}
			finally
			{
				object __Self3 = _PubKeyCrypto;
				SBUtils.__Global.FreeAndNil(ref __Self3);
				_PubKeyCrypto = (TElPublicKeyCrypto)__Self3;
			}

			return Result;
		}

		protected internal override byte[] GetTBS()
		{
			byte[] Result;
			// An empty FTBS means nothing has been signed yet, so the base class encoding is used.
			if ((FTBS != null ? FTBS.Length : 0) > 0)
			{
				Result = SBUtils.__Global.CloneArray(FTBS);
			}
			else
			{
				Result = base.GetTBS();
			}

			return Result;
		}

		public TElCertificateRevocationListEx(SBBaseClasses.Component Owner)
		{
			// 32767 matches no case in any switch, so each key type gets its default algorithm
			// until PreferredHashAlgorithm is set.
			FPreferredHashAlg = 32767;
		}

		public TElCertificateRevocationListEx() : this(null)
		{
		}

		/// <summary>
		/// Passing Size -1 makes the other overload allocate Buffer to the exact encoded length.
		/// </summary>
		public int SaveToBuffer(out byte[] Buffer, TElX509Certificate Certificate)
		{
			int Size = -1;
			Buffer = null;
			int Result = SaveToBuffer(ref Buffer, ref Size, Certificate);
			return Result;
		}

		/// <summary>
		/// Size -1 allocates Buffer. Otherwise Size is the caller's capacity: Size 0 also triggers
		/// a size-only signing pass, and a result that does not fit returns 8717.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size, TElX509Certificate Certificate)
		{
			int Result = default;
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet() && !(SBUtils.__Global.SwSPackageIncluded(0x1))))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			byte[] Arr = null;
			try
			{
				TElASN1ConstrainedTag RCerts;
				TElASN1ConstrainedTag RCert;
				TElASN1ConstrainedTag CTag;
				TElASN1SimpleTag STag;
				int Len;
				int SignAlg;
				int OutSize;
				// Fails before any state changes when the certificate has no private key.
				if (!Certificate.PrivateKeyExists)
				{
					return 8714;
				}

				// Maps the key algorithm and hash preference to an algorithm code. Example: a key
				// that CertAlgorithmId reports as 4 with preference 28935 gives 34, and any
				// unlisted preference gives 5. Unsupported key types return 8715.
				if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 0)
				{
					switch (FPreferredHashAlg)
					{
						case 28929: SignAlg = 3; break;
						case 28930: SignAlg = 2; break;
						case 28931: SignAlg = 1; break;
						case 28932: SignAlg = 8; break;
						case 28933: SignAlg = 9; break;
						case 28934: SignAlg = 10; break;
						case 28935: SignAlg = 7; break;
						case 28937: SignAlg = 13; break;
						case 28943: SignAlg = 48; break;
						case 28944: SignAlg = 50; break;
						case 28945: SignAlg = 51; break;
						case 28946: SignAlg = 49; break;
						case 28947: SignAlg = 62; break;
						case 28948: SignAlg = 63; break;
						case 28949: SignAlg = 64; break;
						case 28950: SignAlg = 65; break;
						case 28951: SignAlg = 66; break;
						case 28952: SignAlg = 67; break;
						case 28953: SignAlg = 68; break;
						case 28954: SignAlg = 69; break;
						default: SignAlg = 3; break;
					}
				}
				else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 11)
				{
					SignAlg = 11;
				}
				else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 4)
				{
					switch (FPreferredHashAlg)
					{
						case 28929: SignAlg = 5; break;
						case 28935: SignAlg = 34; break;
						case 28932: SignAlg = 35; break;
						case 28943: SignAlg = 60; break;
						case 28946: SignAlg = 61; break;
						case 28949: SignAlg = 86; break;
						case 28950: SignAlg = 87; break;
						default: SignAlg = 5; break;
					}
				}
				else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 21)
				{
					switch (FPreferredHashAlg)
					{
						case 28929: SignAlg = 15; break;
						case 28935: SignAlg = 17; break;
						case 28932: SignAlg = 18; break;
						case 28933: SignAlg = 19; break;
						case 28934: SignAlg = 20; break;
						case 28943: SignAlg = 56; break;
						case 28946: SignAlg = 57; break;
						case 28944: SignAlg = 58; break;
						case 28945: SignAlg = 59; break;
						case 28947: SignAlg = 78; break;
						case 28948: SignAlg = 79; break;
						case 28949: SignAlg = 80; break;
						case 28950: SignAlg = 81; break;
						case 28951: SignAlg = 82; break;
						case 28952: SignAlg = 83; break;
						case 28953: SignAlg = 84; break;
						case 28954: SignAlg = 85; break;
						case 28937: SignAlg = 32; break;
						default: SignAlg = 15; break;
					}
				}
				else if (SBX509.__Global.IsEDDSAPublicKeyAlgorithm(Certificate.PublicKeyAlgorithm))
				{
					SignAlg = 93;
				}
				else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 23)
				{
					SignAlg = 25;
				}
				else if (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm) == 24)
				{
					SignAlg = 26;
				}
				else
				{
					return 8715;
				}

				// The previous identifier is freed before being replaced so that each save starts
				// from a fresh algorithm.
				if (FSignatureAlgorithm != null)
				{
					object __Self1 = FSignatureAlgorithm;
					SBUtils.__Global.FreeAndNil(ref __Self1);
					FSignatureAlgorithm = (TElAlgorithmIdentifier)__Self1;
				}
				try
				{
					FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SignAlg);
				}
				catch (System.Exception __Exc)
				{
					System.Exception E = __Exc;
					// The handler decides whether the exception propagates; otherwise the failure
					// becomes error code 8706.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}

					return 8706;
				}
				// A PSS certificate key supplies its own PSS parameters in place of the defaults.
				if (FSignatureAlgorithm is TElRSAPSSAlgorithmIdentifier && Certificate.PublicKeyAlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
				{
					FSignatureAlgorithm.Assign(Certificate.PublicKeyAlgorithmIdentifier);
				}

				// The issuer becomes a copy of the signer's subject, entry by entry, so that later
				// changes to the certificate do not alter it.
				FIssuer.Count = Certificate.SubjectRDN.Count;
				Len = Certificate.SubjectRDN.Count - 1;
				for (int Index = 0; Index <= Len; Index++)
				{
					FIssuer.set_OIDs(Index, SBUtils.__Global.CloneArray(Certificate.SubjectRDN.get_OIDs(Index)));
					FIssuer[Index] = SBUtils.__Global.CloneArray(Certificate.SubjectRDN[Index]);
					FIssuer.set_Tags(Index, Certificate.SubjectRDN.get_Tags(Index));
					FIssuer.set_Groups(Index, Certificate.SubjectRDN.get_Groups(Index));
				}
				// Builds the outer SEQUENCE of TBS list, signature algorithm and BIT STRING
				// signature, in that order.
				RCerts = TElASN1ConstrainedTag.CreateInstance();
				RCerts.TagId = (byte)SBASN1Tree.__Global.SB_ASN1_SEQUENCE;
				CTag = (TElASN1ConstrainedTag)RCerts.GetField(RCerts.AddField(true));
				SaveCertList(CTag, Certificate);
				RCert = (TElASN1ConstrainedTag)RCerts.GetField(RCerts.AddField(true));
				FSignatureAlgorithm.SaveToTag(RCert);
				STag = (TElASN1SimpleTag)RCerts.GetField(RCerts.AddField(false));
				STag.TagId = (byte)SBASN1Tree.__Global.SB_ASN1_BIT_STRING;
				// The first SaveToBuffer with an empty array only sets OutSize; the second writes
				// into the array sized from it.
				OutSize = 0;
				SBUtils.__Global.SetLength(ref Arr, 0);
				CTag.SaveToBuffer(ref Arr, ref OutSize);
				SBUtils.__Global.SetLength(ref Arr, OutSize);
				CTag.SaveToBuffer(ref Arr, ref OutSize);
				SBUtils.__Global.SetLength(ref Arr, OutSize);
				try
				{
					// The leading 0 octet is the BIT STRING unused-bits count. A caller Size of 0
					// selects the size-only signing pass.
					STag.Content = SBUtils.__Global.SBConcatArrays((byte)0, SignCertList(Arr, Certificate, Size == 0));
				}
				catch (System.Exception __Exc)
				{
					System.Exception E = __Exc;
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}

					return 8715;
				}

				if ((STag.Content != null ? STag.Content.Length : 0) == 0)
				{
					Result = 8716;
				}
				else
				{
					OutSize = 0;
					SBUtils.__Global.SetLength(ref Buffer, 0);
					RCerts.SaveToBuffer(ref Buffer, ref OutSize);
					// Example: OutSize 1200 with Size 0 sets Size to 1232 and returns 8717, so a
					// retry with a 1232-byte buffer fits.
					if (OutSize > Size && Size != -1)
					{
						Size = OutSize + 32;
						Result = 8717;
					}
					else
					{
						if (Size == -1)
						{
							Size = OutSize;
							SBUtils.__Global.SetLength(ref Buffer, Size);
						}
						RCerts.SaveToBuffer(ref Buffer, ref OutSize);
						Size = OutSize;
						Result = 0;
						// A successful save keeps its own copy of the output as the list's binary
						// form.
						SBUtils.__Global.SetLength(ref FCRLBinary, Size);
						SBUtils.__Global.SBMove(Buffer, 0, FCRLBinary, 0, FCRLBinary != null ? FCRLBinary.Length : 0);
					}
				}
				object __Self2 = RCerts;
				SBUtils.__Global.FreeAndNil(ref __Self2);
				RCerts = (TElASN1ConstrainedTag)__Self2;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Arr);
			}

			return Result;
		}

		/// <summary>
		/// Starts from Size -1, so the PEM overload allocates Buffer itself.
		/// </summary>
		public int SaveToBufferPEM(out byte[] Buffer, TElX509Certificate Certificate, string Passphrase = "")
		{
			int Size = -1;
			Buffer = null;
			int Result = SaveToBufferPEM(ref Buffer, ref Size, Certificate, Passphrase);
			return Result;
		}

		public int SaveToBufferPEM(ref byte[] Buffer, ref int Size, TElX509Certificate Certificate, string Passphrase = "")
		{
			int Result = default;
			byte[] RawCRL = default;
			try
			{
				// The DER form is always produced in full here, whatever Size the caller passed.
				Result = SaveToBuffer(out RawCRL, Certificate);
				if (Result != 0)
				{
					return Result;
				}

				// Returns 8716 when PEM encoding fails.
				if (!SBPEM.__Global.Encode(RawCRL, ref Buffer, ref Size, "X509 CRL", false, Passphrase))
				{
					Result = 8716;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref RawCRL);
			}

			return Result;
		}

		/// <summary>
		/// The first call's result is ignored; only the Size it leaves is used to allocate _Buffer
		/// for the second call.
		/// </summary>
		public int SaveToStream(System.IO.Stream Stream, TElX509Certificate Certificate)
		{
			int Size = default;
			int Result = default;
			byte[] _Buffer = null;
			try
			{
				Size = 0;
				SBUtils.__Global.SetLength(ref _Buffer, 0);
				SaveToBuffer(ref _Buffer, ref Size, Certificate);
				SBUtils.__Global.SetLength(ref _Buffer, Size);
				Result = SaveToBuffer(ref _Buffer, ref Size, Certificate);
				if (Result == 0)
				{
					Stream.Write(_Buffer, 0, Size);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref _Buffer);
			}

			return Result;
		}

		/// <summary>
		/// Uses the same two-call pattern as SaveToStream, through the PEM buffer method.
		/// </summary>
		public int SaveToStreamPEM(System.IO.Stream Stream, TElX509Certificate Certificate, string Passphrase = "")
		{
			int Size = default;
			int Result = default;
			byte[] _Buffer = null;
			try
			{
				Size = 0;
				SaveToBufferPEM(ref _Buffer, ref Size, Certificate, Passphrase);
				SBUtils.__Global.SetLength(ref _Buffer, Size);
				Result = SaveToBufferPEM(ref _Buffer, ref Size, Certificate, Passphrase);
				if (Result != 0)
				{
					return Result;
				}

				Stream.Write(_Buffer, 0, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref _Buffer);
			}

			return Result;
		}
		/// <summary>
		/// Read by the next SaveToBuffer call; changing it does not alter a list already saved.
		/// </summary>
		public int PreferredHashAlgorithm
		{
			get
			{
				return FPreferredHashAlg;
			}

			set
			{
				FPreferredHashAlg = value;
			}
		}
	}
}
