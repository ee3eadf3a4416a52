/*
 * Builds, signs and encodes new X.509 certificates on top of TElX509Certificate. A certificate can
 * be self-signed or issued by a CA certificate held in FCACert, and the algorithms can come from a
 * numeric constant, from algorithm identifier objects or from a PKCS#10 request. A Generate call
 * sets FGenerate and resolves the key, signature and signing-key identifiers through
 * SetupAlgorithmIdentifiers, which AlgorithmsCorrespond then checks. It then creates or adopts key
 * material in FGenKeyMaterial and hands off to FinishGeneration. FinishGeneration installs the
 * key, fills empty key identifiers, encodes and signs the certificate through InternalSaveToBuffer
 * and the Write* DER builders, and reloads the result into the object. The asynchronous path
 * (BeginGenerate, EndGenerate, CancelGeneration) keeps its state in FGenerationToken, and Sign and
 * Verify wrap message signing around this certificate.
 */
using System;
using SBUtils;
using SBTypes;
using SBBaseClasses;
using SBConstants;
using SBRDN;
using SBLists;
using SBAlgorithmIdentifier;
using SBPublicKeyCrypto;
using SBCustomCertStorage;
using SBX509;
using SBASN1;
using SBPKCS10;
using SBHashFunction;
using SBMessages;
using SBX509Ext;
using SBASN1Tree;
using SBRandom;
using SBStrUtils;
using SBCryptoProv;
using SBPunycode;
using SBPKIAsync;


namespace SBX509Ex
{
	[global::SBTypes.PopulateAsyncMethods(true)]
	public partial class TElX509CertificateEx : SBX509.TElX509Certificate
	{
		/// <summary>
		/// Set by UpdateGenerationParams for the request path. While it is true,
		/// SetupAlgorithmIdentifiers does not replace the requested algorithms with the
		/// certificate's existing ones, even when the key families differ.
		/// </summary>
		protected internal bool FGeneratingFromRequest;
		/// <summary>
		/// When true, Generate reuses FKeyMaterial instead of creating a key. Generate then
		/// requires FKeyMaterial to exist and, when no CA is available, to hold its secret part.
		/// </summary>
		protected internal bool FPreserveKeyMaterial;
		/// <summary>
		/// Identifier of the key that signs the certificate: a clone of the CA's public key
		/// identifier when FCAAvailable, otherwise one built from the subject's own key algorithm.
		/// Generate checks it against FGenSignatureAlgorithm with AlgorithmsCorrespond.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenSigningKeyAlgorithm;
		/// <summary>
		/// Identifier written into SubjectPublicKeyInfo. GenerateKeyMaterial and
		/// WriteSubjectPublicKey read its runtime type to choose the key material class and the
		/// public key encoder.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenPublicKeyAlgorithm;
		/// <summary>
		/// Identifier encoded both inside the TBS part and after it. WriteSignatureValue also reads
		/// its runtime type to choose the signer class.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier FGenSignatureAlgorithm;
		/// <summary>
		/// Key material being prepared. FinishGeneration moves it into FKeyMaterial and sets this
		/// field to null, so it holds a value only between key creation and that hand-off.
		/// </summary>
		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial FGenKeyMaterial;
		/// <summary>
		/// True while a synchronous generation runs. While it is set, InternalSaveToBuffer builds
		/// and signs a fresh encoding instead of copying FPData. It is cleared in
		/// FinishGeneration's finally block and in the catch blocks of Generate.
		/// </summary>
		protected internal bool FGenerate;
		/// <summary>
		/// Token of a pending asynchronous key generation. Null means nothing is pending, which
		/// EndGenerate and CancelGeneration reject with an error.
		/// </summary>
		protected internal SBPKIAsync.TElPublicKeyComputationToken FGenerationToken;
		/// <summary>
		/// When non-empty, GenerateKeyMaterial assigns it as KeyID to the key material it creates,
		/// before the key is generated. The constructor starts it as an empty array.
		/// </summary>
		protected internal byte[] FAltKeyID;
		/// <summary>
		/// Hash constant used to choose signature algorithms. At 32767, the constructor's default,
		/// SetupAlgorithmIdentifiers derives the CA signing hash from the requested algorithm, and
		/// ComposeSigAlgorithmFromPKAndHashAlgorithms falls to its default entries.
		/// </summary>
		protected internal int FPreferredHashAlg;
		protected internal bool FSaveDefaultASN1Tags;
		
		/// <summary>
		/// SBUtils FreeAndNil takes an object by ref, so the typed reference passes through an
		/// object temporary. Whatever the call leaves there is cast back into the caller's
		/// variable, which lets fields of any class type be passed directly.
		/// </summary>
		private static void FreeAndNilRef<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}
		
		/// <summary>
		/// Copies the CA certificate's subject into this certificate's issuer data: the TName
		/// fields WriteIssuer falls back to, and the full RDN. It must run after FCACert is loaded,
		/// as both SetCACertificate overloads do.
		/// </summary>
		protected internal void AdjustCACertificateProperties()
		{
			FNewIssuer.Country = FCACert.SubjectName.Country;
			FNewIssuer.StateOrProvince = FCACert.SubjectName.StateOrProvince;
			FNewIssuer.Locality = FCACert.SubjectName.Locality;
			FNewIssuer.Organization = FCACert.SubjectName.Organization;
			FNewIssuer.OrganizationUnit = FCACert.SubjectName.OrganizationUnit;
			FNewIssuer.CommonName = FCACert.SubjectName.CommonName;
			FNewIssuer.EMailAddress = FCACert.SubjectName.EMailAddress;
			FIssuerRDN.Assign(FCACert.SubjectRDN);
			// The CA key identifier is taken from the CA's SubjectKeyIdentifier extension only
			// when bit 2 of its Included mask is set, and is empty otherwise. FinishGeneration
			// later copies FCAKeyIdentifier into an empty AuthorityKeyIdentifier.
			if ((2 & FCACert.Extensions.Included) == 2)
			{
				FCAKeyIdentifier = SBUtils.__Global.CloneArray(FCACert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
			}
			else
			{
				FCAKeyIdentifier = SBUtils.__Global.EmptyArray();
			}
		}
		
		/// <summary>
		/// Prepares the request path on the target certificate. The request's key becomes
		/// FKeyMaterial, and both flags are set so that Generate reuses that key and
		/// SetupAlgorithmIdentifiers keeps the identifiers it is given. It is called after
		/// ClearData and before Generate.
		/// </summary>
		protected internal void UpdateGenerationParams(SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial)
		{
			FKeyMaterial = KeyMaterial;
			FGeneratingFromRequest = true;
			FPreserveKeyMaterial = true;
		}
		
		protected internal override void ClearData()
		{
			base.ClearData();
		}
		
        /// <summary>
        /// Resolves a numeric Algorithm into the three generation identifiers.
        /// GetKeyAndSignatureAlgorithm splits it into a key family and a signature id. With a CA,
        /// the signature id is recomputed from the CA's key family, so the CA signs in its own
        /// algorithm. Example without a CA: Algorithm 8 gives key family 0, signature 8 and signing
        /// key family 0.
        /// </summary>
        protected internal void SetupAlgorithmIdentifiers(int Algorithm)
        {
            int PublicKeyAlgorithm = 0;
            int SigAlgorithm = 0;
            int CASignAlgorithm;
            int CAKeyAlgorithm = 0;
            GetKeyAndSignatureAlgorithm(Algorithm, FPreferredHashAlg, ref PublicKeyAlgorithm, ref SigAlgorithm);
            // Applies only to a preserved key outside the request path. If the requested family
            // differs from that of the key already held, the held key's algorithms are used
            // instead, because that key is the one written into the certificate.
            if ((FPreserveKeyMaterial && !FGeneratingFromRequest) && !(SBConstants.__Global.NormalizeAlgorithmConstant(PublicKeyAlgorithm) == SBConstants.__Global.NormalizeAlgorithmConstant(this.PublicKeyAlgorithm)))
            {
                PublicKeyAlgorithm = SBX509.__Global.CertAlgorithmId(this.PublicKeyAlgorithm);
                SigAlgorithm = SBX509.__Global.CertAlgorithmId(this.SignatureAlgorithm);
            }
            // The CA signing hash is the preferred hash or, at the 32767 default, the hash
            // GetHashAlgorithmBySigAlgorithm derives from the requested Algorithm. Only
            // SigAlgorithm from this call feeds the identifiers below.
            if (FCAAvailable)
            {
                if (FPreferredHashAlg == 32767)
                {
                    CASignAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Algorithm);
                }
                else
                {
                    CASignAlgorithm = FPreferredHashAlg;
                }
                GetKeyAndSignatureAlgorithm(SBX509.__Global.CertAlgorithmId(FCACert.PublicKeyAlgorithm), CASignAlgorithm, ref CAKeyAlgorithm, ref SigAlgorithm);
            }
            // 32767 is what the mapping functions return for an unknown input. If either half
            // fails, generation stops before any existing identifier is freed.
            if (PublicKeyAlgorithm == 32767 || SigAlgorithm == 32767)
            {
                throw new EElX509Error("Unknown algorithm");
            }
            // Identifiers left from an earlier run are freed before the new ones are created, so
            // repeated calls do not pile up objects.
            FreeAndNilRef(ref FGenPublicKeyAlgorithm);
            FreeAndNilRef(ref FGenSignatureAlgorithm);
            FreeAndNilRef(ref FGenSigningKeyAlgorithm);
            FGenPublicKeyAlgorithm = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
            FGenSignatureAlgorithm = TElAlgorithmIdentifier.CreateByAlgorithm(SigAlgorithm);
            // GOST families 23 and 24 get a default public key parameter set, assigned through a
            // cast to TElGOST3410AlgorithmIdentifier.
            if (PublicKeyAlgorithm == 23)
            {
                (FGenPublicKeyAlgorithm as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_GOST_R3410_1994_PARAM_CP_A;
            }
            else if (PublicKeyAlgorithm == 24)
            {
                (FGenPublicKeyAlgorithm as TElGOST3410AlgorithmIdentifier).PublicKeyParamSet = (byte[])SBConstants.__Global.SB_OID_EC_GOST_CP_A;
            }
            // EdDSA ids 88, 90, 89 and 91 select Ed25519, Ed25519ph, Ed448 and Ed448ph
            // respectively. Any other EdDSA identifier, such as one built for id 92, is set to
            // Ed25519.
            if (PublicKeyAlgorithm == 88)
            {
                (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
            }
            else if (PublicKeyAlgorithm == 90)
            {
                (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = TSBEdDSAAlgorithmVariant.edvEd25519ph;
            }
            else if (PublicKeyAlgorithm == 89)
            {
                (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = TSBEdDSAAlgorithmVariant.edvEd448;
            }
            else if (PublicKeyAlgorithm == 91)
            {
                (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = TSBEdDSAAlgorithmVariant.edvEd448ph;
            }
            else if (FGenPublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier)
            {
                (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
            }
            // With a CA, the signing key identifier is a clone of the CA's. Otherwise the new key
            // signs itself, and for EdDSA the signature identifier takes the key's variant so that
            // the two agree.
            if (FCAAvailable)
            {
                FGenSigningKeyAlgorithm = FCACert.PublicKeyAlgorithmIdentifier.Clone();
            }
            else
            {
                FGenSigningKeyAlgorithm = TElAlgorithmIdentifier.CreateByAlgorithm(PublicKeyAlgorithm);
                if (FGenPublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier && FGenSignatureAlgorithm is TElEdDSAAlgorithmIdentifier)
                {
                    (FGenSignatureAlgorithm as TElEdDSAAlgorithmIdentifier).Variant = (FGenPublicKeyAlgorithm as TElEdDSAAlgorithmIdentifier).Variant;
                }
            }
        }
		
        /// <summary>
        /// Identifier-based counterpart of the numeric overload. It stores clones, so the caller
        /// keeps ownership of its arguments and may free them afterwards. The same preserved-key
        /// override applies, but the signature identifier is not adjusted to a CA key, so
        /// Generate's AlgorithmsCorrespond check rejects a pair that does not fit.
        /// </summary>
        protected internal void SetupAlgorithmIdentifiers(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm)
        {
            if ((FPreserveKeyMaterial && !FGeneratingFromRequest) && !(SBConstants.__Global.NormalizeAlgorithmConstant(KeyAlgorithm.Algorithm) == SBConstants.__Global.NormalizeAlgorithmConstant(this.PublicKeyAlgorithm)))
            {
                KeyAlgorithm = this.PublicKeyAlgorithmIdentifier;
                SignatureAlgorithm = this.SignatureAlgorithmIdentifier;
            }
            // Null arguments, or null current identifiers after the override, stop generation here
            // before any field is freed.
            if (KeyAlgorithm == null || SignatureAlgorithm == null)
            {
                throw new SBX509.EElX509Error("Unknown algorithm");
            }
            FreeAndNilRef(ref FGenPublicKeyAlgorithm);
            FreeAndNilRef(ref FGenSignatureAlgorithm);
            FreeAndNilRef(ref FGenSigningKeyAlgorithm);
            FGenPublicKeyAlgorithm = KeyAlgorithm.Clone();
            FGenSignatureAlgorithm = SignatureAlgorithm.Clone();
            if (FCAAvailable)
            {
                FGenSigningKeyAlgorithm = FCACert.PublicKeyAlgorithmIdentifier.Clone();
            }
            else
            {
                FGenSigningKeyAlgorithm = KeyAlgorithm.Clone();
            }
        }
		
		/// <summary>
		/// Keeps only the signature half of GetKeyAndSignatureAlgorithm. The result is 32767 for an
		/// unknown key family. Example: key family 4 with hash 28935 gives 34.
		/// </summary>
		protected internal int SelectSignatureAlgorithm(int KeyAlgorithm, int PrefHashAlg)
		{
			int UnusedVar = 0;
			int Result = 0;
			GetKeyAndSignatureAlgorithm(KeyAlgorithm, PrefHashAlg, ref UnusedVar, ref Result);
			return Result;
		}
		
		/// <summary>
		/// Reduces the key identifier to its numeric id and builds a signature identifier for that
		/// id and the preferred hash. For TElRSAPSSAlgorithmIdentifier and
		/// TElGOST3410AlgorithmIdentifier keys, the key identifier is then assigned over the result
		/// so that its state carries over. The caller owns the returned object.
		/// </summary>
		protected internal SBAlgorithmIdentifier.TElAlgorithmIdentifier SelectSignatureAlgorithmIdentifier(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, int PrefHashAlg)
		{
			int SigAlgorithm = SelectSignatureAlgorithm(SBX509.__Global.CertAlgorithmId(KeyAlgorithm.Algorithm), PrefHashAlg);
			SBAlgorithmIdentifier.TElAlgorithmIdentifier Result = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(SigAlgorithm);
			if (KeyAlgorithm is TElRSAPSSAlgorithmIdentifier || KeyAlgorithm is TElGOST3410AlgorithmIdentifier)
			{
				Result.Assign(KeyAlgorithm);
			}
			return Result;
		}
		
        /// <summary>
        /// Checks numerically whether OperationAlgorithm is a signature id that the key family of
        /// KeyAlgorithm can produce. Families 0 and 21 accept lists of ids, family 4 a shorter
        /// list, 23 only 25, 24 only 26, and 88 to 92 only 93; any other family gives false.
        /// Example: key family 21 with signature 52 gives true, and family 4 with signature 3 gives
        /// false.
        /// </summary>
        protected internal bool AlgorithmsCorrespond(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier OperationAlgorithm)
        {
            int KeyAlgID = SBX509.__Global.CertAlgorithmId(KeyAlgorithm.Algorithm);
            int OpAlgID = SBX509.__Global.CertAlgorithmId(OperationAlgorithm.Algorithm);
            bool Result;
            if (KeyAlgID == 0)
            {
                // The same list as the first signature-id group in GetKeyAndSignatureAlgorithm,
                // plus 0, 11 and 12.
                Result = !(OpAlgID != 0 && OpAlgID != 2 && OpAlgID != 1 && OpAlgID != 3 && OpAlgID != 7 && OpAlgID != 8 && OpAlgID != 9 && OpAlgID != 10 && OpAlgID != 48 && OpAlgID != 49 &&
                OpAlgID != 50 && OpAlgID != 51 && OpAlgID != 62 && OpAlgID != 63 && OpAlgID != 64 && OpAlgID != 65 && OpAlgID != 66 && OpAlgID != 67 && OpAlgID != 68 && OpAlgID != 69 && OpAlgID != 13 &&
                OpAlgID != 11 && OpAlgID != 12);
            }
            else if (KeyAlgID == 11)
            {
                // Families 11 and 12 also require the two identifier objects to be equal, not just
                // their ids.
                Result = (OpAlgID == 11) && KeyAlgorithm.Equals(OperationAlgorithm);
            }
            else if (KeyAlgID == 12)
            {
                Result = (OpAlgID == 12) && KeyAlgorithm.Equals(OperationAlgorithm);
            }
            else if (KeyAlgID == 4)
            {
                Result = !(OpAlgID != 5 && OpAlgID != 34 && OpAlgID != 35 && OpAlgID != 60 && OpAlgID != 61 && OpAlgID != 86 && OpAlgID != 87);
            }
            else if (KeyAlgID == 23)
            {
                Result = OpAlgID == 25;
            }
            else if (KeyAlgID == 24)
            {
                Result = OpAlgID == 26;
            }
            else if (KeyAlgID == 21)
            {
                Result = !(OpAlgID != 15 && OpAlgID != 17 && OpAlgID != 18 && OpAlgID != 19 && OpAlgID != 20 && OpAlgID != 52 && OpAlgID != 53 && OpAlgID != 54 && OpAlgID != 55 && OpAlgID != 70 &&
                OpAlgID != 71 && OpAlgID != 72 && OpAlgID != 73 && OpAlgID != 74 && OpAlgID != 75 && OpAlgID != 76 && OpAlgID != 77 && OpAlgID != 16 && OpAlgID != 22);
            }
            else if (KeyAlgID == 92 || KeyAlgID == 88 || KeyAlgID == 89 || KeyAlgID == 90 || KeyAlgID == 91)
            {
                Result = OpAlgID == 93;
            }
            else
            {
                Result = false;
            }
            return Result;
        }
		
		/// <summary>
		/// Splits an algorithm constant into a public key family and a signature id. Bare families
		/// 0, 4 and 21 get a signature id from ComposeSigAlgorithmFromPKAndHashAlgorithms; a listed
		/// signature id keeps its value and maps to its family. Ids 12 and 6 have no signature id
		/// (32767), EdDSA ids 88 to 92 sign with 93, and GOST ids map to fixed pairs. Example: 60
		/// gives 4 and 60, and 21 with hash 28943 gives 21 and 52.
		/// </summary>
		protected internal void GetKeyAndSignatureAlgorithm(int Algorithm, int PrefHashAlg, ref int PublicKeyAlgorithm, ref int SignatureAlgorithm)
		{
			if (Algorithm == 0)
			{
				PublicKeyAlgorithm = 0;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if (!(Algorithm != 2 && Algorithm != 1 && Algorithm != 3 && Algorithm != 7 && Algorithm != 8 && Algorithm != 9 && Algorithm != 10 && Algorithm != 48 && Algorithm != 49 && Algorithm != 50 && Algorithm != 51 && Algorithm != 62 && Algorithm != 63 && Algorithm != 64
			&& Algorithm != 65 && Algorithm != 66 && Algorithm != 67 && Algorithm != 68 && Algorithm != 69 && Algorithm != 13))
			{
				PublicKeyAlgorithm = 0;
				SignatureAlgorithm = Algorithm;
			}
			else if (Algorithm == 11)
			{
				PublicKeyAlgorithm = 11;
				SignatureAlgorithm = 11;
			}
			else if (Algorithm == 12)
			{
				PublicKeyAlgorithm = 12;
				SignatureAlgorithm = 32767;
			}
			else if (Algorithm == 4)
			{
				PublicKeyAlgorithm = 4;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if (!(Algorithm != 5 && Algorithm != 34 && Algorithm != 35 && Algorithm != 60 && Algorithm != 61 && Algorithm != 86 && Algorithm != 87))
			{
				PublicKeyAlgorithm = 4;
				SignatureAlgorithm = Algorithm;
			}
			else if (Algorithm == 6)
			{
				PublicKeyAlgorithm = 6;
				SignatureAlgorithm = 32767;
			}
			else if (Algorithm == 21)
			{
				PublicKeyAlgorithm = 21;
				SignatureAlgorithm = ComposeSigAlgorithmFromPKAndHashAlgorithms(Algorithm, PrefHashAlg);
			}
			else if (!(Algorithm != 15 && Algorithm != 17 && Algorithm != 18 && Algorithm != 19 && Algorithm != 20 && Algorithm != 52 && Algorithm != 53 && Algorithm != 54 && Algorithm != 55 && Algorithm != 70 && Algorithm != 71
			&& Algorithm != 72 && Algorithm != 73 && Algorithm != 74 && Algorithm != 75 && Algorithm != 76 && Algorithm != 77 && Algorithm != 16 && Algorithm != 22))
			{
				PublicKeyAlgorithm = 21;
				SignatureAlgorithm = Algorithm;
			}
			else if (Algorithm == 88 || Algorithm == 89 || Algorithm == 90 || Algorithm == 91 || Algorithm == 92)
			{
				PublicKeyAlgorithm = Algorithm;
				SignatureAlgorithm = 93;
			}
			else if (Algorithm == 23 || Algorithm == 25)
			{
				PublicKeyAlgorithm = 23;
				SignatureAlgorithm = 25;
			}
			else if (Algorithm == 24 || Algorithm == 26)
			{
				PublicKeyAlgorithm = 24;
				SignatureAlgorithm = 26;
			}
			else
			{
				// Unknown constants mark both outputs 32767, which SetupAlgorithmIdentifiers turns
				// into an "Unknown algorithm" error.
				PublicKeyAlgorithm = 32767;
				SignatureAlgorithm = 32767;
			}
		}
		
        /// <summary>
        /// Maps a hash constant to a signature id through fixed tables for families 0, 4 and 21. An
        /// unlisted hash, including the 32767 default, falls back to 3, 5 or 15. Ids 88 to 91 give
        /// 93, and any other family gives 32767. Example: hash 28946 gives 49 for family 0 and 53
        /// for family 21.
        /// </summary>
        protected internal int ComposeSigAlgorithmFromPKAndHashAlgorithms(int Algorithm, int PrefHashAlg)
        {
            int Result;
            if (Algorithm == 0)
            {
                switch (PrefHashAlg)
                {
                    case 28930:
                        {
                            Result = 2;
                            break;
                        }
                    case 28931:
                        {
                            Result = 1;
                            break;
                        }
                    case 28929:
                        {
                            Result = 3;
                            break;
                        }
                    case 28935:
                        {
                            Result = 7;
                            break;
                        }
                    case 28932:
                        {
                            Result = 8;
                            break;
                        }
                    case 28933:
                        {
                            Result = 9;
                            break;
                        }
                    case 28934:
                        {
                            Result = 10;
                            break;
                        }
                    case 28943:
                        {
                            Result = 48;
                            break;
                        }
                    case 28946:
                        {
                            Result = 49;
                            break;
                        }
                    case 28944:
                        {
                            Result = 50;
                            break;
                        }
                    case 28945:
                        {
                            Result = 51;
                            break;
                        }
                    case 28947:
                        {
                            Result = 62;
                            break;
                        }
                    case 28948:
                        {
                            Result = 63;
                            break;
                        }
                    case 28949:
                        {
                            Result = 64;
                            break;
                        }
                    case 28950:
                        {
                            Result = 65;
                            break;
                        }
                    case 28951:
                        {
                            Result = 66;
                            break;
                        }
                    case 28952:
                        {
                            Result = 67;
                            break;
                        }
                    case 28953:
                        {
                            Result = 68;
                            break;
                        }
                    case 28954:
                        {
                            Result = 69;
                            break;
                        }
                    case 28937:
                        {
                            Result = 13;
                            break;
                        }
                    default:
                        {
                            Result = 3;
                            break;
                        }
                }
            }
            else if (Algorithm == 4)
            {
                switch (PrefHashAlg)
                {
                    case 28929:
                        {
                            Result = 5;
                            break;
                        }
                    case 28935:
                        {
                            Result = 34;
                            break;
                        }
                    case 28932:
                        {
                            Result = 35;
                            break;
                        }
                    case 28943:
                        {
                            Result = 60;
                            break;
                        }
                    case 28946:
                        {
                            Result = 61;
                            break;
                        }
                    case 28949:
                        {
                            Result = 86;
                            break;
                        }
                    case 28950:
                        {
                            Result = 87;
                            break;
                        }
                    // Family 4 has fewer entries than the other two tables. A hash such as 28933,
                    // which maps for families 0 and 21, falls back to 5 here.
                    default:
                        {
                            Result = 5;
                            break;
                        }
                }
            }
            else if (Algorithm == 21)
            {
                switch (PrefHashAlg)
                {
                    case 28929:
                        {
                            Result = 15;
                            break;
                        }
                    case 28935:
                        {
                            Result = 17;
                            break;
                        }
                    case 28932:
                        {
                            Result = 18;
                            break;
                        }
                    case 28933:
                        {
                            Result = 19;
                            break;
                        }
                    case 28934:
                        {
                            Result = 20;
                            break;
                        }
                    case 28943:
                        {
                            Result = 52;
                            break;
                        }
                    case 28946:
                        {
                            Result = 53;
                            break;
                        }
                    case 28944:
                        {
                            Result = 54;
                            break;
                        }
                    case 28945:
                        {
                            Result = 55;
                            break;
                        }
                    case 28947:
                        {
                            Result = 70;
                            break;
                        }
                    case 28948:
                        {
                            Result = 71;
                            break;
                        }
                    case 28949:
                        {
                            Result = 72;
                            break;
                        }
                    case 28950:
                        {
                            Result = 73;
                            break;
                        }
                    case 28951:
                        {
                            Result = 74;
                            break;
                        }
                    case 28952:
                        {
                            Result = 75;
                            break;
                        }
                    case 28953:
                        {
                            Result = 76;
                            break;
                        }
                    case 28954:
                        {
                            Result = 77;
                            break;
                        }
                    default:
                        {
                            Result = 15;
                            break;
                        }
                }
            }
            else if (Algorithm == 88 || Algorithm == 89 || Algorithm == 90 || Algorithm == 91)
            {
                Result = 93;
            }
            else
            {
                Result = 32767;
            }
            return Result;
        }
		
        /// <summary>
        /// Creates a new key pair in FGenKeyMaterial, choosing the class by the runtime type of
        /// FGenPublicKeyAlgorithm, so SetupAlgorithmIdentifiers must run first. Bits sets the size
        /// for the RSA, DSA, DH and GOST 23 branches; the EC, EdDSA and GOST 24 branches call
        /// Generate(0). A type that matches no branch leaves the field null, which FinishGeneration
        /// then rejects.
        /// </summary>
        protected internal void GenerateKeyMaterial(int Bits)
        {
            if (FGenPublicKeyAlgorithm == null)
            {
                throw new SBX509.EElX509Error("Internal Error. Please contact ZalreNo support for details.");
            }
            // Any key left from an earlier run is freed first.
            FreeAndNilRef(ref FGenKeyMaterial);
            if (FGenPublicKeyAlgorithm is TElRSAAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier)
            {
                FGenKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProvider);
                // The RSA, EC, EdDSA and GOST branches load parameters from the identifier before
                // calling Generate; the DSA and DH branches do not.
                FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
                // In every branch the alternate key ID is applied before Generate runs.
                if (FAltKeyID != null && FAltKeyID.Length > 0)
                {
                    FGenKeyMaterial.KeyID = FAltKeyID;
                }
                FGenKeyMaterial.Generate(Bits);
            }
            else if (FGenPublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
            {
                FGenKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProvider);
                if (FAltKeyID != null && FAltKeyID.Length > 0)
                {
                    FGenKeyMaterial.KeyID = FAltKeyID;
                }
                FGenKeyMaterial.Generate(Bits);
            }
            else if (FGenPublicKeyAlgorithm is TElDHAlgorithmIdentifier)
            {
                FGenKeyMaterial = new SBPublicKeyCrypto.TElDHKeyMaterial(FCryptoProvider);
                if (FAltKeyID != null && FAltKeyID.Length > 0)
                {
                    FGenKeyMaterial.KeyID = FAltKeyID;
                }
                FGenKeyMaterial.Generate(Bits);
            }
            else if (FGenPublicKeyAlgorithm is TElECAlgorithmIdentifier)
            {
                // Without a named curve, the curve is chosen from Bits and written back into
                // FGenPublicKeyAlgorithm, so SubjectPublicKeyInfo later names it. Upper bounds of
                // 192, 224, 256 and 384 select the first four constants, and anything larger
                // selects SECP521R1. Example: 300 gives SECP384R1, and 0 gives SECP192R1.
                if ((FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve == null || (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve.Length == 0)
                {
                    if (Bits <= 192)
                    {
                        (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (byte[])SBConstants.__Global.SB_OID_EC_SECP192R1;
                    }
                    else if (Bits <= 224)
                    {
                        (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (byte[])SBConstants.__Global.SB_OID_EC_SECP224R1;
                    }
                    else if (Bits <= 256)
                    {
                        (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (byte[])SBConstants.__Global.SB_OID_EC_SECP256R1;
                    }
                    else if (Bits <= 384)
                    {
                        (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (byte[])SBConstants.__Global.SB_OID_EC_SECP384R1;
                    }
                    else
                    {
                        (FGenPublicKeyAlgorithm as TElECAlgorithmIdentifier).Curve = (byte[])SBConstants.__Global.SB_OID_EC_SECP521R1;
                    }
                }
                FGenKeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProvider);
                FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
                if (FAltKeyID != null && FAltKeyID.Length > 0)
                {
                    FGenKeyMaterial.KeyID = FAltKeyID;
                }
                FGenKeyMaterial.Generate(0);
            }
            else if (FGenPublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier)
            {
                FGenKeyMaterial = new SBPublicKeyCrypto.TElEdDSAKeyMaterial(FCryptoProvider);
                FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
                if (FAltKeyID != null && FAltKeyID.Length > 0)
                {
                    FGenKeyMaterial.KeyID = FAltKeyID;
                }
                FGenKeyMaterial.Generate(0);
            }
            else if (FGenPublicKeyAlgorithm is TElGOST3410AlgorithmIdentifier)
            {
                // One GOST identifier class covers two key families, so the numeric id selects the
                // 94 or the 2001 key material.
                if (SBX509.__Global.CertAlgorithmId(FGenPublicKeyAlgorithm.Algorithm) == 23)
                {
                    FGenKeyMaterial = new SBPublicKeyCrypto.TElGOST94KeyMaterial(FCryptoProvider);
                    FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
                    if (FAltKeyID != null && FAltKeyID.Length > 0)
                    {
                        FGenKeyMaterial.KeyID = FAltKeyID;
                    }
                    FGenKeyMaterial.Generate(Bits);
                }
                else if (SBX509.__Global.CertAlgorithmId(FGenPublicKeyAlgorithm.Algorithm) == 24)
                {
                    FGenKeyMaterial = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(FCryptoProvider);
                    FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
                    if (FAltKeyID != null && FAltKeyID.Length > 0)
                    {
                        FGenKeyMaterial.KeyID = FAltKeyID;
                    }
                    FGenKeyMaterial.Generate(0);
                }
            }
        }
		
        /// <summary>
        /// Turns the prepared key into a finished certificate. It installs the key, chooses the
        /// signing key, fills empty key identifiers, then encodes, signs and reloads both the
        /// certificate and the key. FGenerate is cleared in the finally block whether or not these
        /// steps succeed.
        /// </summary>
        protected internal void FinishGeneration()
        {
            int Header = 0;
            int BuffLen = 0;
            byte[] TempBuffer1 = null;
            byte[] TempBuffer2 = null;
            byte[] PublicKey = null;
            try
            {
                if (FGenKeyMaterial == null)
                {
                    throw new SBX509.EElX509Error("Internal Error. Please contact ZalreNo support for details.");
                }
                // The old key is freed before the new one replaces it. For a preserved key,
                // Generate has already nulled FKeyMaterial, so this free does not release the key
                // being kept.
                FreeAndNilRef(ref FKeyMaterial);
                FKeyMaterial = FGenKeyMaterial;
                FGenKeyMaterial = null;
                if (FCAAvailable)
                {
                    // The signing key is only referenced: it is either the CA certificate's key or
                    // the same object as FKeyMaterial.
                    FSigningKey = FCACert.KeyMaterial;
                }
                else
                {
                    FSigningKey = FKeyMaterial;
                }
                // For DSA and EC keys, the key's parameters are saved back into the public key
                // identifier, so WriteSubjectPublicKeyInfo encodes the parameters the key actually
                // uses.
                if (FGenPublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
                {
                    FKeyMaterial.SaveParameters(FGenPublicKeyAlgorithm);
                }
                if (FGenPublicKeyAlgorithm is TElECAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElECDSAAlgorithmIdentifier)
                {
                    FKeyMaterial.SaveParameters(FGenPublicKeyAlgorithm);
                }
                // Size-then-fill: the first SavePublic, given an empty buffer, reports the length
                // in Header; the array is sized to that length and the second call writes the
                // bytes.
                Header = 0;
                FKeyMaterial.SavePublic(ref PublicKey, 0, ref Header);
                SBUtils.__Global.SetLength(ref PublicKey, Header);
                FKeyMaterial.SavePublic(ref PublicKey, 0, ref Header);
                // The key identifier is the digest of the encoded public key, computed with hash
                // constant 28929 and no crypto provider.
                TElHashFunction Hash = new TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    Hash.Update(PublicKey, 0, Header);
                    FOurKeyIdentifier = Hash.Finish();
                }
                finally
                {
                    FreeAndNilRef(ref Hash);
                }
                // The computed value becomes the SubjectKeyIdentifier only when bit 2 of Included
                // is set and no identifier was already given.
                if ((FCertificateExtensions.Included & 2) == 2 && (FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier == null || FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier.Length == 0))
                {
                    FCertificateExtensions.SubjectKeyIdentifier.KeyIdentifier = FOurKeyIdentifier;
                }
                // For bit 1 with an empty value, the authority identifier is the CA's key
                // identifier or, for a self-signed certificate, the certificate's own. In the
                // self-signed case the subject and authority identifiers match.
                if ((FCertificateExtensions.Included & 1) == 1 && (FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier == null || FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier.Length == 0))
                {
                    if (FCAAvailable)
                    {
                        FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier = FCAKeyIdentifier;
                    }
                    else
                    {
                        FCertificateExtensions.AuthorityKeyIdentifier.KeyIdentifier = FOurKeyIdentifier;
                    }
                }
                // Both buffers start at 16384 bytes, and a certificate encoding larger than that
                // makes InternalSaveToBuffer return false and this method throw. FGenerate is
                // still true at this point, which makes InternalSaveToBuffer build and sign
                // instead of copying.
                Header = 16384;
                BuffLen = 16384;
                SBUtils.__Global.SetLength(ref TempBuffer1, Header);
                SBUtils.__Global.SetLength(ref TempBuffer2, BuffLen);
                if (!InternalSaveToBuffer(ref TempBuffer1, ref Header))
                {
                    throw new SBX509.EElX509Error("Internal Error. Please contact ZalreNo support for details.");
                }
                // The key is saved before LoadFromBuffer and loaded again after it, so both the
                // parsed certificate and its key come from the fresh encodings.
                SaveKeyToBuffer(ref TempBuffer2, ref BuffLen);
                LoadFromBuffer(TempBuffer1, 0, Header);
                LoadKeyFromBuffer(TempBuffer2, 0, BuffLen);
            }
            finally
            {
                FGenerate = false;
                SBUtils.__Global.ReleaseArrays(ref TempBuffer1, ref TempBuffer2);
            }
        }
		
		/// <summary>
		/// Assembles the TBSCertificate SEQUENCE in fixed order: version, serial number, signature
		/// algorithm, issuer, validity, subject and SubjectPublicKeyInfo. The extensions are added
		/// as an eighth element when any standard extension bit is set or other extensions exist.
		/// The signature and key parts read the FGen identifiers, so setup and key generation must
		/// come first.
		/// </summary>
		protected internal byte[] WriteTBSCertificate()
		{
			byte[][] Values = null;
			bool HasExtensions = FCertificateExtensions.Included != 0 || (FCertificateExtensions.OtherCount > 0);
			if (HasExtensions)
			{
				SBUtils.__Global.SetLength(ref Values, 8);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Values, 7);
			}
			Values[0] = WriteVersion();
			Values[1] = WriteSerialNumber();
			Values[2] = WriteSignature();
			Values[3] = WriteIssuer();
			Values[4] = WriteValidity();
			Values[5] = WriteSubject();
			Values[6] = WriteSubjectPublicKeyInfo();
			if (HasExtensions)
			{
                // A writer is created for each call and freed in finally. The SaveDefaultASN1Tags
                // setting is passed through to it.
                TElExtensionWriter Writer = new TElExtensionWriter(FCertificateExtensions, true);
                try
                {
                    Writer.SaveDefaultASN1Tags = FSaveDefaultASN1Tags;
                    Values[7] = Writer.WriteExtensions();
                }
                finally
                {
                    FreeAndNilRef(ref Writer);
                }
			}
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Encodes FGenSignatureAlgorithm for the field that follows the TBS part. It rejects a
		/// missing identifier and one that is not a signature algorithm.
		/// </summary>
		protected internal byte[] WriteSignatureAlgorithm()
		{
			if (FGenSignatureAlgorithm == null)
			{
				throw new SBX509.EElX509Error("Invalid signature algorithm");
			}
			if (!FGenSignatureAlgorithm.IsSignatureAlgorithm)
			{
				throw new SBX509.EElX509Error("Invalid signature algorithm");
			}
			int Size = 0;
			byte[] Buffer = null;
			// Size-then-fill: the first save reports the size and the second writes the bytes. The
			// last SetLength trims the array to the length actually written.
			FGenSignatureAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			FGenSignatureAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return Buffer;
		}
		
        /// <summary>
        /// Signs the encoded TBSCertificate with FSigningKey and returns the signature wrapped in a
        /// BIT STRING. The signer class follows the runtime type of FGenSignatureAlgorithm, with
        /// GOST identifiers split by id 25 or 26. Any other type throws before a signer is created,
        /// so the finally block never sees an unassigned signer.
        /// </summary>
        protected internal byte[] WriteSignatureValue(byte[] TBSCertificate)
        {
            int BuffLen = 0;
            byte[] Buffer = null;
            SBPublicKeyCrypto.TElPublicKeyCrypto Signer;
            byte[] Result = SBUtils.__Global.EmptyArray();
            if (FGenSignatureAlgorithm is TElRSAAlgorithmIdentifier || FGenSignatureAlgorithm is TElRSAPSSAlgorithmIdentifier)
            {
                Signer = new TElRSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
                (Signer as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
            }
            else if (FGenSignatureAlgorithm is TElDSAAlgorithmIdentifier)
            {
                Signer = new TElDSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
            }
            else if (FGenSignatureAlgorithm is TElECDSAAlgorithmIdentifier)
            {
                Signer = new TElECDSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
            }
            else if (FGenSignatureAlgorithm is TElGOST3411WithGOST3410AlgorithmIdentifier && SBX509.__Global.CertAlgorithmId(FGenSignatureAlgorithm.Algorithm) == 25)
            {
                Signer = new TElGOST94PublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
            }
            else if (FGenSignatureAlgorithm is TElGOST3411WithGOST3410AlgorithmIdentifier && SBX509.__Global.CertAlgorithmId(FGenSignatureAlgorithm.Algorithm) == 26)
            {
                Signer = new TElGOST2001PublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
            }
            else if (FGenSignatureAlgorithm is TElEdDSAAlgorithmIdentifier)
            {
                Signer = new TElEdDSAPublicKeyCrypto(FGenSignatureAlgorithm.Algorithm);
            }
            else
            {
                throw new SBX509.EElX509Error("Invalid signature algorithm");
            }
            try
            {
                Signer.LoadParameters(FGenSignatureAlgorithm);
                // InputIsHash is false, so the signer receives the raw TBS bytes rather than a
                // digest.
                Signer.InputIsHash = false;
                Signer.KeyMaterial = FSigningKey;
                BuffLen = 0;
                // SignDetached is called twice: the first call, with BuffLen 0, obtains the
                // signature length, and the second writes into the sized buffer. A null TBS is
                // passed with length 0.
                Signer.SignDetached(TBSCertificate, 0, (TBSCertificate != null) ? TBSCertificate.Length : 0, ref Buffer, 0, ref BuffLen);
                SBUtils.__Global.SetLength(ref Buffer, BuffLen);
                Signer.SignDetached(TBSCertificate, 0, (TBSCertificate != null) ? TBSCertificate.Length : 0, ref Buffer, 0, ref BuffLen);
                SBUtils.__Global.SetLength(ref Buffer, BuffLen);
                Result = SBASN1.__Global.WriteBitString(Buffer);
            }
            finally
            {
                FreeAndNilRef(ref Signer);
            }
            return Result;
        }
		
		/// <summary>
		/// Adjusts FtbsCertificate.Version in place, then writes it as an explicit INTEGER holding
		/// Version minus one. Any extensions raise it to at least 3, and it is then clamped to
		/// 1..4. Example: Version 0 without extensions becomes 1 and is written as 0, and Version 2
		/// with extensions becomes 3 and is written as 2.
		/// </summary>
		protected internal byte[] WriteVersion()
		{
			if (Extensions.Included != 0 || Extensions.OtherCount > 0)
			{
				if (FtbsCertificate.Version < 3)
				{
					FtbsCertificate.Version = 3;
				}
			}
			if (FtbsCertificate.Version < 1)
			{
				FtbsCertificate.Version = 1;
			}
			if (FtbsCertificate.Version > 4)
			{
				FtbsCertificate.Version = 4;
			}
			byte[] Result = SBASN1.__Global.WriteExplicit(SBASN1.__Global.WriteInteger(FtbsCertificate.Version - 1, 2));
			return Result;
		}
		
		/// <summary>
		/// Produces the same encoding of FGenSignatureAlgorithm as WriteSignatureAlgorithm, without
		/// its checks, so the algorithm inside the TBS part and the one after it match.
		/// </summary>
		protected internal byte[] WriteSignature()
		{
			int Size = 0;
			byte[] Buffer = null;
			FGenSignatureAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			FGenSignatureAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			return Buffer;
		}
		
		/// <summary>
		/// Encodes the validity SEQUENCE of NotBefore and NotAfter, deciding the type of each date
		/// separately. A year below 2050 gives UTCTime, and a later year gives GeneralizedTime.
		/// Example: a NotAfter in 2049 uses UTCTime, and one in 2050 uses GeneralizedTime.
		/// </summary>
		protected internal byte[] WriteValidity()
		{
			byte[][] Values = null;
			SBUtils.__Global.SetLength(ref Values, 2);
			if (FtbsCertificate.Validity.NotBefore.Year < 2050)
			{
				Values[0] = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FtbsCertificate.Validity.NotBefore, false));
			}
			else
			{
				Values[0] = SBASN1.__Global.WriteGeneralizedTime(FtbsCertificate.Validity.NotBefore);
			}
			if (FtbsCertificate.Validity.NotAfter.Year < 2050)
			{
				Values[1] = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FtbsCertificate.Validity.NotAfter, false));
			}
			else
			{
				Values[1] = SBASN1.__Global.WriteGeneralizedTime(FtbsCertificate.Validity.NotAfter);
			}
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Encodes SubjectPublicKeyInfo as a SEQUENCE of the FGenPublicKeyAlgorithm encoding and
		/// the BIT STRING from WriteSubjectPublicKey. For DSA and EC, the identifier already holds
		/// the parameters that FinishGeneration saved into it.
		/// </summary>
		protected internal byte[] WriteSubjectPublicKeyInfo()
		{
			byte[][] Values = null;
			int Size = 0;
			byte[] Buffer = null;
			FGenPublicKeyAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			FGenPublicKeyAlgorithm.SaveToBuffer(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			SBUtils.__Global.SetLength(ref Values, 2);
			Values[0] = Buffer;
			Values[1] = WriteSubjectPublicKey();
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Builds a two-element SEQUENCE from an attribute type and value that are already encoded.
		/// The list is freed before returning.
		/// </summary>
		protected internal byte[] WriteAttributeTypeAndValue(byte[] AttributeType, byte[] AttributeValue)
		{
			SBLists.TElByteArrayList Values = new SBLists.TElByteArrayList();
			Values.Add(AttributeType);
			Values.Add(AttributeValue);
			byte[] Result = SBASN1.__Global.WriteListSequence(Values);
			FreeAndNilRef(ref Values);
			return Result;
		}
		
        /// <summary>
        /// Dispatches on the runtime type of FGenPublicKeyAlgorithm to the matching public key
        /// writer, and returns null when no branch matches. Each writer returns an empty array when
        /// FKeyMaterial is not the key class its identifier implies.
        /// </summary>
        protected internal byte[] WriteSubjectPublicKey()
        {
            byte[] Result = null;
            if (FGenPublicKeyAlgorithm is TElRSAAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier)
            {
                Result = WriteRSAPublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElDHAlgorithmIdentifier)
            {
                Result = WriteDHPublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
            {
                Result = WriteDSAPublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElECAlgorithmIdentifier)
            {
                Result = WriteECPublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElEdDSAAlgorithmIdentifier)
            {
                Result = WriteEdDSAPublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElGOST3410AlgorithmIdentifier && SBX509.__Global.CertAlgorithmId(FGenPublicKeyAlgorithm.Algorithm) == 23)
            {
                Result = WriteGOST94PublicKey();
            }
            else if (FGenPublicKeyAlgorithm is TElGOST3410AlgorithmIdentifier && SBX509.__Global.CertAlgorithmId(FGenPublicKeyAlgorithm.Algorithm) == 24)
            {
                Result = WriteGOST2001PublicKey();
            }
            return Result;
        }
		
        /// <summary>
        /// Wraps the RSA key's SavePublic output in a BIT STRING. RawPublicKey is set before saving
        /// and stays set on FKeyMaterial after the call.
        /// </summary>
        protected internal byte[] WriteRSAPublicKey()
        {
            int BufferLen = 0;
            byte[] Buffer = null;
            byte[] Result;
            if (!(FKeyMaterial is TElRSAKeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
            BufferLen = 0;
            (FKeyMaterial as TElRSAKeyMaterial).RawPublicKey = true;
            FKeyMaterial.SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            FKeyMaterial.SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            Result = SBASN1.__Global.WriteBitString(Buffer);
            return Result;
        }
		
		/// <summary>
		/// Encodes the DSA public value Y as an INTEGER inside a BIT STRING. The intermediate
		/// INTEGER buffer is released once it has been wrapped.
		/// </summary>
		protected internal byte[] WriteDSAPublicKey()
		{
			byte[] YValue = SBUtils.__Global.EmptyArray();
			byte[] Buffer = SBUtils.__Global.EmptyArray();
			byte[] Result;
			if (!(FKeyMaterial is TElDSAKeyMaterial))
			{
				Result = SBUtils.__Global.EmptyArray();
				return Result;
			}
			YValue = SBUtils.__Global.CloneArray((FKeyMaterial as TElDSAKeyMaterial).Y);
			Buffer = SBASN1.__Global.WriteInteger(YValue, 2);
			Result = SBASN1.__Global.WriteBitString(Buffer);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}
		
        /// <summary>
        /// Wraps the EC key material's SavePublic output in a BIT STRING, sizing the buffer by a
        /// first call with length 0.
        /// </summary>
        protected internal byte[] WriteECPublicKey()
        {
            byte[] Buffer = null;
            int BufferLen = 0;
            byte[] Result;
            if (!(FKeyMaterial is TElECKeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
            BufferLen = 0;
            (FKeyMaterial as TElECKeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            (FKeyMaterial as TElECKeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            Result = SBASN1.__Global.WriteBitString(Buffer);
            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }
		
        /// <summary>
        /// Follows the same pattern as the EC writer for EdDSA key material, with a final trim of
        /// the buffer to the written length.
        /// </summary>
        protected internal byte[] WriteEdDSAPublicKey()
        {
            int BufferLen = 0;
            byte[] Buffer = null;
            byte[] Result;
            if (!(FKeyMaterial is TElEdDSAKeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
            BufferLen = 0;
            FKeyMaterial.SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            FKeyMaterial.SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            Result = SBASN1.__Global.WriteBitString(Buffer);
            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }
		
		/// <summary>
		/// Encodes the DH public value Y as an INTEGER inside a BIT STRING. YValue is reused to
		/// hold the INTEGER encoding, so both the cloned Y and the intermediate encoding get
		/// released.
		/// </summary>
		protected internal byte[] WriteDHPublicKey()
		{
			byte[] YValue = null;
			byte[] Result = null;
            if (!(FKeyMaterial is TElDHKeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
			YValue = SBUtils.__Global.CloneArray((FKeyMaterial as TElDHKeyMaterial).Y);
			Result = SBASN1.__Global.WriteInteger(YValue, 2);
			SBUtils.__Global.ReleaseArray(ref YValue);
			YValue = Result;
			Result = SBASN1.__Global.WriteBitString(Result);
			SBUtils.__Global.ReleaseArray(ref YValue);
			return Result;
		}
		
        /// <summary>
        /// GOST 94 public keys are wrapped twice: the SavePublic bytes become an OCTET STRING,
        /// which is then placed in a BIT STRING.
        /// </summary>
        protected internal byte[] WriteGOST94PublicKey()
        {
            int BufferLen = 0;
            byte[] Buffer = null;
            byte[] Result;
            if (!(FKeyMaterial is TElGOST94KeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
            BufferLen = 0;
            (FKeyMaterial as TElGOST94KeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            (FKeyMaterial as TElGOST94KeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            Result = SBASN1.__Global.WriteBitString(SBASN1.__Global.WriteOctetString(Buffer));
            SBUtils.__Global.ReleaseArray(ref Buffer);
            return Result;
        }
		
        /// <summary>
        /// Applies the same double wrapping as WriteGOST94PublicKey to GOST 2001 key material.
        /// </summary>
        protected internal byte[] WriteGOST2001PublicKey()
        {
            int BufferLen = 0;
            byte[] Buffer = null;
            byte[] Result;
            if (!(FKeyMaterial is TElGOST2001KeyMaterial))
            {
                Result = SBUtils.__Global.EmptyArray();
                return Result;
            }
            BufferLen = 0;
            (FKeyMaterial as TElGOST2001KeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            SBUtils.__Global.SetLength(ref Buffer, BufferLen);
            (FKeyMaterial as TElGOST2001KeyMaterial).SavePublic(ref Buffer, 0, ref BufferLen);
            Result = SBASN1.__Global.WriteBitString(SBASN1.__Global.WriteOctetString(Buffer));
            return Result;
        }
		
		/// <summary>
		/// Encodes a SEQUENCE whose only element is the built-in standard attributes made from
		/// Value.
		/// </summary>
		protected internal byte[] WriteORAddress(byte[] Value)
		{
			byte[][] Values = null;
			SBUtils.__Global.SetLength(ref Values, 1);
			Values[0] = WriteBuiltInStandardAttributes(Value);
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Writes Value as a PrintableString, places it in a primitive element with tag value 97,
		/// and returns a one-element SEQUENCE of that element.
		/// </summary>
		protected internal byte[] WriteBuiltInStandardAttributes(string Value)
		{
			byte[][] Values = null;
			SBUtils.__Global.SetLength(ref Values, 1);
			byte[] PrintableValue = SBASN1.__Global.WritePrintableString(Value);
			Values[0] = SBASN1.__Global.WritePrimitive(97, PrintableValue);
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Byte-array form of the string overload, which also releases the intermediate element
		/// after the SEQUENCE is built.
		/// </summary>
		protected internal byte[] WriteBuiltInStandardAttributes(byte[] Value)
		{
			byte[][] Values = new byte[1][];
			byte[] PrintableValue = SBASN1.__Global.WritePrintableString(Value);
			Values[0] = SBASN1.__Global.WritePrimitive(97, PrintableValue);
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			SBUtils.__Global.ReleaseArray(ref Values[0]);
			return Result;
		}
		
        /// <summary>
        /// Encodes one policy as a SEQUENCE of the policy OID and a SEQUENCE of qualifiers. A CPS
        /// URI takes precedence over a user notice, and a qualifier with neither is left out. The
        /// qualifier SEQUENCE is added even when it is empty. All lists are freed in finally
        /// blocks.
        /// </summary>
        protected internal byte[] WritePolicyInformation(SBX509Ext.TElSinglePolicyInformation P)
        {
            SBLists.TElByteArrayList PValues = new SBLists.TElByteArrayList();
            SBLists.TElByteArrayList PQualValues = new SBLists.TElByteArrayList();
            SBLists.TElByteArrayList QValues = new SBLists.TElByteArrayList();
            try
            {
                PValues.Add(SBASN1.__Global.WriteOID(P.PolicyIdentifier));
                for (int i = 0, _end_ = P.QualifierCount - 1; i <= _end_; i++)
                {
                    TElSinglePolicyQualifier Q = P[i];
                    if (Q.CPSURI != null && Q.CPSURI.Length > 0)
                    {
                        // QValues is shared by all qualifiers and is cleared before each one is
                        // built.
                        QValues.Clear();
                        QValues.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_ID_QT_CPS)));
                        QValues.Add(SBASN1.__Global.WriteStringPrimitive(22, Q.CPSURI));
                        PQualValues.Add(SBASN1.__Global.WriteListSequence(QValues));
                    }
                    else if ((Q.UserNotice.Organization != null && Q.UserNotice.Organization.Length > 0) || (Q.UserNotice.ExplicitText != null && Q.UserNotice.ExplicitText.Length > 0) || Q.UserNotice.NoticeNumbersCount > 0)
                    {
                        QValues.Clear();
                        // Notice layout: Second holds the organization string (element tag 22) and
                        // a SEQUENCE of notice numbers as INTEGERs. First holds SEQUENCE(Second)
                        // and the explicit text as a VisibleString, and the qualifier value is
                        // SEQUENCE(First). The organization and the numbers are written even when
                        // only the text is set.
                        SBLists.TElByteArrayList First = new SBLists.TElByteArrayList();
                        SBLists.TElByteArrayList Second = new SBLists.TElByteArrayList();
                        SBLists.TElByteArrayList Second2 = new SBLists.TElByteArrayList();
                        try
                        {
                            QValues.Add(SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString(SBConstants.__Global.SB_OID_ID_QT_UNOTICE)));
                            Second.Add(SBASN1.__Global.WriteStringPrimitive(22, Q.UserNotice.Organization));
                            for (int j = 0, _end_2 = Q.UserNotice.NoticeNumbersCount - 1; j <= _end_2; j++)
                            {
                                Second2.Add(SBASN1.__Global.WriteInteger(Q.UserNotice[j], 2));
                            }
                            Second.Add(SBASN1.__Global.WriteListSequence(Second2));
                            First.Add(SBASN1.__Global.WriteListSequence(Second));
                            First.Add(SBASN1.__Global.WriteVisibleString(Q.UserNotice.ExplicitText));
                            QValues.Add(SBASN1.__Global.WriteListSequence(First));
                            PQualValues.Add(SBASN1.__Global.WriteListSequence(QValues));
                        }
                        finally
                        {
                            FreeAndNilRef(ref First);
                            FreeAndNilRef(ref Second);
                            FreeAndNilRef(ref Second2);
                        }
                    }
                }
                PValues.Add(SBASN1.__Global.WriteListSequence(PQualValues));
                return SBASN1.__Global.WriteListSequence(PValues);
            }
            finally
            {
                FreeAndNilRef(ref PValues);
                FreeAndNilRef(ref PQualValues);
                FreeAndNilRef(ref QValues);
            }
        }
		
		/// <summary>
		/// Encodes a distribution point SEQUENCE of up to three optional parts in order: the name
		/// (bit 1, non-empty), the reasons (bit 4) and the CRL issuer (bit 2, non-empty). The first
		/// byte of each part is overwritten with a fixed tag value before it is added. The element
		/// arrays are released once the SEQUENCE is built.
		/// </summary>
		protected internal byte[] WriteDistributionPoint(SBX509Ext.TElDistributionPoint P)
		{
			byte[][] Values = null;
			byte[] Buffer = null;
			SBUtils.__Global.SetLength(ref Values, 0);
			if (((P.Included & 1) == 1) && P.Name.Count > 0)
			{
                // The name is saved through a constrained ASN.1 tag using size-then-fill. Its
                // leading byte is set to 160, and WritePrimitive with 160 then wraps it again.
                SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    P.Name.SaveToTag(T);
                    int RawValueSize = 0;
                    T.SaveToBuffer(ref Buffer, ref RawValueSize);
                    SBUtils.__Global.SetLength(ref Buffer, RawValueSize);
                    T.SaveToBuffer(ref Buffer, ref RawValueSize);
                    SBUtils.__Global.SetLength(ref Buffer, RawValueSize);
                    Buffer[0] = 160;
                }
                finally
                {
                    FreeAndNilRef(ref T);
                }
				SBUtils.__Global.SetLength(ref Values, 1);
				Values[0] = SBASN1.__Global.WritePrimitive(160, Buffer);
			}
			// Reason flags are remapped bit by bit into a 16-bit value. 1024 becomes 32768, 512
			// becomes 128 and 1 stays 1, while 2, 4, 8, 16, 32 and 64 become 64, 32, 16, 8, 4 and
			// 2. Example: flags 2 and 4 give 64 + 32 = 96.
			if ((P.Included & 4) == 4)
			{
				ushort Reasons = 0;
				if ((P.ReasonFlags & 1024) == 1024)
				{
					Reasons = (ushort)(Reasons | 32768);
				}
				if ((P.ReasonFlags & 512) == 512)
				{
					Reasons = (ushort)(Reasons | 128);
				}
				if ((P.ReasonFlags & 1) == 1)
				{
					Reasons = (ushort)(Reasons | 1);
				}
				if ((P.ReasonFlags & 2) == 2)
				{
					Reasons = (ushort)(Reasons | 64);
				}
				if ((P.ReasonFlags & 4) == 4)
				{
					Reasons = (ushort)(Reasons | 32);
				}
				if ((P.ReasonFlags & 8) == 8)
				{
					Reasons = (ushort)(Reasons | 16);
				}
				if ((P.ReasonFlags & 16) == 16)
				{
					Reasons = (ushort)(Reasons | 8);
				}
				if ((P.ReasonFlags & 32) == 32)
				{
					Reasons = (ushort)(Reasons | 4);
				}
				if ((P.ReasonFlags & 64) == 64)
				{
					Reasons = (ushort)(Reasons | 2);
				}
				// A value above 255 is written with GetByteArrayFromWordLE; otherwise only the low
				// byte is written. Example: flag 1024 gives 32768 and takes the two-byte form,
				// while flags 2 and 4 give the single byte 96.
				if (Reasons > 255)
				{
					Buffer = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromWordLE(Reasons));
				}
				else
				{
					Buffer = SBASN1.__Global.WriteBitString(SBUtils.__Global.GetByteArrayFromByte((byte)(Reasons & 255)));
				}
				// The BIT STRING's leading tag byte is replaced with 129.
				Buffer[0] = 129;
				// Values grows by one whether it is null or already holds the name element.
				if (Values != null)
				{
					SBUtils.__Global.SetLength(ref Values, ((System.Array)Values).Length + 1);
				}
				else
				{
					SBUtils.__Global.SetLength(ref Values, 1);
				}
				Values[((System.Array)Values).Length - 1] = Buffer;
			}
			if (((P.Included & 2) == 2) && P.CRLIssuer.Count > 0)
			{
                SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    P.CRLIssuer.SaveToTag(T);
                    int RawValueSize = 0;
                    T.SaveToBuffer(ref Buffer, ref RawValueSize);
                    SBUtils.__Global.SetLength(ref Buffer, RawValueSize);
                    T.SaveToBuffer(ref Buffer, ref RawValueSize);
                    SBUtils.__Global.SetLength(ref Buffer, RawValueSize);
                    // The CRL issuer encoding gets leading byte 162 and, unlike the name, is added
                    // without a further wrapper.
                    Buffer[0] = 162;
                }
                finally
                {
                    FreeAndNilRef(ref T);
                }
				if (Values != null)
				{
					SBUtils.__Global.SetLength(ref Values, ((System.Array)Values).Length + 1);
				}
				else
				{
					SBUtils.__Global.SetLength(ref Values, 1);
				}
				Values[((System.Array)Values).Length - 1] = Buffer;
			}
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			if (Values != null)
			{
				for (int i = 0; i < Values.Length; i++)
				{
					SBUtils.__Global.ReleaseArray(ref Values[i]);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Encodes an RDN as a SEQUENCE with one SET per entry, each holding SEQUENCE(OID,
		/// PrintableString value). Entry tags and the UseUTF8 setting are not consulted. An RDN
		/// with no entries gives an empty SEQUENCE.
		/// </summary>
		protected internal byte[] WriteName(SBRDN.TElRelativeDistinguishedName Name)
		{
			byte[][] Values = null;
			byte[][] RDNAttrValues = null;
			byte[][] RDNValues = null;
			SBUtils.__Global.SetLength(ref Values, Name.Count);
			SBUtils.__Global.SetLength(ref RDNAttrValues, 2);
			SBUtils.__Global.SetLength(ref RDNValues, 1);
			for (int i = 0, _end_ = Name.Count - 1; i <= _end_; i++)
			{
				RDNAttrValues[0] = SBASN1.__Global.WriteOID(Name.get_OIDs(i));
				RDNAttrValues[1] = SBASN1.__Global.WritePrintableString(Name[i]);
				RDNValues[0] = SBASN1.__Global.WriteArraySequence(RDNAttrValues);
				Values[i] = SBASN1.__Global.WriteSet(RDNValues);
			}
			byte[] Result = SBASN1.__Global.WriteArraySequence(Values);
			return Result;
		}
		
		/// <summary>
		/// Follows the size contract used throughout this code: if Size is too small, it sets Size
		/// to the required length and returns false; otherwise it copies the bytes, sets Size to
		/// the length written and returns true. Outside generation it copies the stored FPData.
		/// During generation it builds SEQUENCE(TBS, signature algorithm, signature value).
		/// Example: Size 16384 with a 17000-byte result returns false and sets Size to 17000.
		/// </summary>
		protected internal bool InternalSaveToBuffer(ref byte[] P, ref int Size)
		{
			TElX509CertificateEx self = this;
			byte[][] Values = null;
			byte[] CombinedBuffer = SBUtils.__Global.EmptyArray();
			bool Result;
			if (!FGenerate)
			{
				if (Size < FAllSize)
				{
					Size = FAllSize;
					Result = false;
				}
				else
				{
					Size = FAllSize;
					if (Size > 0)
					{
						SBUtils.__Global.SBMove(FPData, 0, P, 0, FAllSize);
					}
					Result = true;
				}
			}
			else
			{
				SBUtils.__Global.SetLength(ref Values, 3);
				Values[0] = self.WriteTBSCertificate();
				Values[1] = self.WriteSignatureAlgorithm();
				// The signature is computed over exactly the TBS bytes stored in Values[0], so the
				// signed data is the data that gets encoded.
				Values[2] = self.WriteSignatureValue(Values[0]);
				CombinedBuffer = SBASN1.__Global.WriteArraySequence(Values);
				// Encoding and signing happen before this size check, so a call with a buffer that
				// is too small still computes a signature.
				if ((CombinedBuffer != null ? ((System.Array)CombinedBuffer).Length : 0) > Size)
				{
					Result = false;
					Size = (CombinedBuffer != null ? ((System.Array)CombinedBuffer).Length : 0);
				}
				else
				{
					SBUtils.__Global.SBMove(CombinedBuffer, 0, P, 0, (CombinedBuffer != null) ? CombinedBuffer.Length : 0);
					Size = (CombinedBuffer != null) ? CombinedBuffer.Length : 0;
					Result = true;
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Stores CloneArray's result. GenerateKeyMaterial assigns it as the KeyID of keys created
		/// afterwards.
		/// </summary>
		protected internal void SetAltKeyID(byte[] V)
		{
			FAltKeyID = SBUtils.__Global.CloneArray(V);
		}
		
		/// <summary>
		/// Rejects serial numbers longer than 20 bytes before passing them to the base class; null
		/// values and values of up to 20 bytes go through. SetLongSerialNumber writes
		/// FtbsCertificate.SerialNumber directly and so skips this check.
		/// </summary>
		protected internal override void SetSerialNumber(byte[] Value)
		{
			if (Value != null && Value.Length > 20)
			{
				throw new EElX509Error("Serial number too long (longer than 20 bytes). Use SetLongSerialNumber method to override the check.");
			}
			base.SetSerialNumber(Value);
		}

        /// <summary>
        /// Starts with no generation state, an empty alternate key ID and preferred hash 32767,
        /// under which the CA signing hash is derived from the requested algorithm.
        /// </summary>
        public TElX509CertificateEx(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
        {
            FGeneratingFromRequest = false;
            FPreserveKeyMaterial = false;
            FGenSigningKeyAlgorithm = null;
            FGenSignatureAlgorithm = null;
            FGenPublicKeyAlgorithm = null;
            FGenKeyMaterial = null;
            FGenerationToken = null;
            FAltKeyID = SBUtils.__Global.EmptyArray();
            FPreferredHashAlg = 32767;
            FSaveDefaultASN1Tags = false;
        }

        public TElX509CertificateEx() : this((SBBaseClasses.TSBComponentBase)null)
        {
        }
		
		/// <summary>
		/// Frees the generation token, the three generation identifiers, any pending key material
		/// and the alternate key ID before base destruction.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNilRef(ref FGenerationToken);
			FreeAndNilRef(ref FGenSigningKeyAlgorithm);
			FreeAndNilRef(ref FGenSignatureAlgorithm);
			FreeAndNilRef(ref FGenPublicKeyAlgorithm);
			FreeAndNilRef(ref FGenKeyMaterial);
			SBUtils.__Global.ReleaseArray(ref FAltKeyID);
			base.Destroy();
		}
		
        /// <summary>
        /// Encodes the issuer Name. With an empty IssuerRDN, it is built from the FNewIssuer fields
        /// in fixed order (country, state, locality, organization, unit, common name, e-mail), with
        /// one single-attribute SET per non-empty field. Text uses UTF8String or PrintableString
        /// according to UseUTF8, and e-mail uses IA5String. With a non-empty IssuerRDN, its entries
        /// are written in order and FNewIssuer is ignored.
        /// </summary>
        public override byte[] WriteIssuer()
        {
            byte[][] Values = null;
            byte[][] Values2 = null;
            byte[][] Values3 = null;
            // Values holds the current OID and value, and Values3 the content of the one-element
            // SET. Both are overwritten for each attribute, and only Values2 accumulates results,
            // growing by one per field written.
            SBUtils.__Global.SetLength(ref Values, 2);
            SBUtils.__Global.SetLength(ref Values3, 1);
            SBUtils.__Global.SetLength(ref Values2, 0);
            int CurrValueIdx;
            if (FIssuerRDN.Count == 0)
            {
                if (FNewIssuer.Country != null && FNewIssuer.Country.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Country);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Country);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.StateOrProvince != null && FNewIssuer.StateOrProvince.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.StateOrProvince);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.StateOrProvince);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.Locality != null && FNewIssuer.Locality.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Locality);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Locality);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.Organization != null && FNewIssuer.Organization.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.Organization);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.Organization);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.OrganizationUnit != null && FNewIssuer.OrganizationUnit.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.OrganizationUnit);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.OrganizationUnit);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.CommonName != null && FNewIssuer.CommonName.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewIssuer.CommonName);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewIssuer.CommonName);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewIssuer.EMailAddress != null && FNewIssuer.EMailAddress.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL);
                    Values[1] = SBASN1.__Global.WriteIA5String(FNewIssuer.EMailAddress);
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                // An empty Values2 means no field was set, which is error 20490. Example: with
                // only Country and CommonName set, the result is two SETs, country first.
                if (Values2 == null || (((System.Array)Values2).Length == 0))
                {
                    throw new SBBaseClasses.EElCertificateError(20490, "Issuer fields are empty");
                }
            }
            else
            {
                SBUtils.__Global.SetLength(ref Values2, FIssuerRDN.Count);
                for (int j = 0, _end_ = FIssuerRDN.Count - 1; j <= _end_; j++)
                {
                    Values[0] = SBASN1.__Global.WriteOID(FIssuerRDN.get_OIDs(j));
                    // For an entry with tag 0, the string type is chosen here: IA5String for the
                    // e-mail OID, otherwise according to UseUTF8. A non-zero tag is used directly
                    // as the element tag around the raw value.
                    if (FIssuerRDN.get_Tags(j) == 0)
                    {
                        if (SBUtils.__Global.CompareContent(SBConstants.__Global.SB_CERT_OID_EMAIL, FIssuerRDN.get_OIDs(j)))
                        {
                            Values[1] = SBASN1.__Global.WriteIA5String(FIssuerRDN[j]);
                        }
                        else if (UseUTF8)
                        {
                            Values[1] = SBASN1.__Global.WriteUTF8String(FIssuerRDN[j]);
                        }
                        else
                        {
                            Values[1] = SBASN1.__Global.WritePrintableString(FIssuerRDN[j]);
                        }
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrimitive(FIssuerRDN.get_Tags(j), FIssuerRDN[j]);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    Values2[j] = SBASN1.__Global.WriteSet(Values3);
                }
            }
            byte[] Result = SBASN1.__Global.WriteArraySequence(Values2);
            return Result;
        }
		
        /// <summary>
        /// Mirror of WriteIssuer for the subject. It reads FSubjectRDN and FNewSubject and throws
        /// error 20491 when all the fallback fields are empty. The sample generators and the
        /// request path fill SubjectRDN, so their certificates take the RDN branch.
        /// </summary>
        public override byte[] WriteSubject()
        {
            byte[][] Values = null;
            byte[][] Values2 = null;
            byte[][] Values3 = null;
            SBUtils.__Global.SetLength(ref Values, 2);
            SBUtils.__Global.SetLength(ref Values3, 1);
            SBUtils.__Global.SetLength(ref Values2, 0);
            int CurrValueIdx;
            if (FSubjectRDN.Count == 0)
            {
                if (FNewSubject.Country != null && FNewSubject.Country.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0006"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Country);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Country);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.StateOrProvince != null && FNewSubject.StateOrProvince.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0008"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.StateOrProvince);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.StateOrProvince);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.Locality != null && FNewSubject.Locality.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u0007"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Locality);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Locality);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.Organization != null && FNewSubject.Organization.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\n"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.Organization);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.Organization);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.OrganizationUnit != null && FNewSubject.OrganizationUnit.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID(SBUtils.__Global.BytesOfString("U\u0004\u000B"));
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.OrganizationUnit);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.OrganizationUnit);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.CommonName != null && FNewSubject.CommonName.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
                    if (UseUTF8)
                    {
                        Values[1] = SBASN1.__Global.WriteUTF8String(FNewSubject.CommonName);
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrintableString(FNewSubject.CommonName);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (FNewSubject.EMailAddress != null && FNewSubject.EMailAddress.Length > 0)
                {
                    Values[0] = SBASN1.__Global.WriteOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL);
                    Values[1] = SBASN1.__Global.WriteIA5String(FNewSubject.EMailAddress);
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    CurrValueIdx = ((Values2 != null) ? ((System.Array)Values2).Length : 0);
                    SBUtils.__Global.SetLength(ref Values2, CurrValueIdx + 1);
                    Values2[CurrValueIdx] = SBASN1.__Global.WriteSet(Values3);
                }
                if (Values2 == null || (((System.Array)Values2).Length == 0))
                {
                    throw new SBBaseClasses.EElCertificateError(20491, "Subject fields are empty");
                }
            }
            else
            {
                SBUtils.__Global.SetLength(ref Values2, FSubjectRDN.Count);
                for (int j = 0, _end_ = FSubjectRDN.Count - 1; j <= _end_; j++)
                {
                    Values[0] = SBASN1.__Global.WriteOID(FSubjectRDN.get_OIDs(j));
                    if (FSubjectRDN.get_Tags(j) == 0)
                    {
                        if (SBUtils.__Global.CompareContent(FSubjectRDN.get_OIDs(j), SBConstants.__Global.SB_CERT_OID_EMAIL))
                        {
                            Values[1] = SBASN1.__Global.WriteIA5String(FSubjectRDN[j]);
                        }
                        else if (UseUTF8)
                        {
                            Values[1] = SBASN1.__Global.WriteUTF8String(FSubjectRDN[j]);
                        }
                        else
                        {
                            Values[1] = SBASN1.__Global.WritePrintableString(FSubjectRDN[j]);
                        }
                    }
                    else
                    {
                        Values[1] = SBASN1.__Global.WritePrimitive(FSubjectRDN.get_Tags(j), FSubjectRDN[j]);
                    }
                    Values3[0] = SBASN1.__Global.WriteArraySequence(Values);
                    Values2[j] = SBASN1.__Global.WriteSet(Values3);
                }
            }
            byte[] Result = SBASN1.__Global.WriteArraySequence(Values2);
            return Result;
        }
		
		/// <summary>
		/// Sets the fields WriteIssuer falls back to when IssuerRDN is empty.
		/// AdjustCACertificateProperties overwrites them when a CA certificate is set.
		/// </summary>
		public void SetIssuer(SBX509.TName Issuer)
		{
			FNewIssuer = Issuer;
		}
		
		/// <summary>
		/// Sets the fields WriteSubject falls back to when SubjectRDN is empty.
		/// </summary>
		public void SetSubject(SBX509.TName Subject)
		{
			FNewSubject = Subject;
		}
		
		/// <summary>
		/// Assigns the serial number with no length limit, unlike the checked SetSerialNumber path.
		/// </summary>
		public void SetLongSerialNumber(byte[] Value)
		{
			FtbsCertificate.SerialNumber = Value;
		}
		
		/// <summary>
		/// Generates the certificate and, unless PreserveKeyMaterial is set, a new key of
		/// DWordsInEncryptKey × 32 bits; for example, 64 gives 2048 bits and 32 gives 1024. After
		/// the license check, it validates a preserved key, resolves and cross-checks the
		/// algorithms, obtains the key and runs FinishGeneration. Any exception clears FGenerate
		/// and is rethrown. The CA signs when FCAAvailable; otherwise the certificate is
		/// self-signed.
		/// </summary>
		public void Generate(int Algorithm, int DWordsInEncryptKey)
		{
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			FGenerate = true;
			try
			{
				// A preserved key must exist. Without a CA it must also hold its secret part,
				// because it will sign the certificate itself; with a CA, a public-only key is
				// enough, as on the request path.
				if (FPreserveKeyMaterial && FKeyMaterial == null)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}
				if (FPreserveKeyMaterial && !FKeyMaterial.SecretKey && !FCAAvailable)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}
				self.SetupAlgorithmIdentifiers(Algorithm);
				// The signing key's family must be able to produce the chosen signature id.
				// Example: a CA key of family 21 combined with signature 3 fails here.
				if (!self.AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
				{
					throw new SBX509.EElX509Error("Signature algorithm mismatch");
				}
				if (!FPreserveKeyMaterial)
				{
					self.GenerateKeyMaterial(DWordsInEncryptKey * 32);
				}
				else
				{
					// The preserved key is moved into FGenKeyMaterial and FKeyMaterial is nulled,
					// so FinishGeneration's free of the old FKeyMaterial does not release this key
					// before taking it back.
					FGenKeyMaterial = FKeyMaterial;
					FKeyMaterial = null;
				}
				self.FinishGeneration();
			}
			catch (System.Exception)
			{
				FGenerate = false;
				throw;
			}
		}
		
		/// <summary>
		/// Generates an X.509 certificate from request
		/// </summary>
		/// <remarks>
		/// <para>Generates an X.509 certificate from SBPKCS10.TElCertificateRequest. 
		/// </para>
		/// </remarks>
		/// <param name="Request">
		/// The PKCS#10 request which presents the certificates public key and 
		/// certificate parameters.
		/// </param>
		/// <param name="Certificate">A valid pointer to the certificate.</param>
		/// <param name="CopySubjectFromRequest">Indicates whether the certificate subject should be taken from the request or should be copied from this SBX509.TElX509Certificate.</param>
		/// <seealso cref="SBPKCS10.TElCertificateRequest"/>
		public void Generate(SBPKCS10.TElCertificateRequest Request, TElX509CertificateEx Certificate, bool CopySubjectFromRequest = true)
		{
			TElX509CertificateEx self = this;
			// Passes a null signature identifier, which makes the four-argument overload derive
			// one from this certificate's key.
			self.Generate(Request, Certificate, (SBAlgorithmIdentifier.TElAlgorithmIdentifier)null, CopySubjectFromRequest);
		}
		
		/// <summary>
		/// Generates an X.509 certificate from request
		/// </summary>
		/// <remarks>
		/// <para>Generates an X.509 certificate from SBPKCS10.TElCertificateRequest. 
		/// </para>
		/// </remarks>
		/// <param name="Request">
		/// The PKCS#10 request which presents the certificates public key and 
		/// certificate parameters.
		/// </param>
		/// <param name="Certificate">A valid pointer to the certificate.</param>
		/// <param name="CopySubjectFromRequest">Indicates whether the certificate subject should be taken from the request or should be copied from this SBX509.TElX509Certificate.</param>
		/// <param name="SignatureAlgorithm">An algorithm to use for the signature calculation. Specify null to have the signature algorithm selected automatically.</param>
		/// <seealso cref="SBPKCS10.TElCertificateRequest"/>
		public void Generate(SBPKCS10.TElCertificateRequest Request, TElX509CertificateEx Certificate, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, bool CopySubjectFromRequest = true)
		{
			// This certificate acts as the CA and must hold a private key. The request's signature
			// is checked before anything in Certificate is changed.
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (!self.PrivateKeyExists)
			{
				throw new SBBaseClasses.EElCertificateError("Private key not found");
			}
			if (Certificate == null)
			{
				throw new SBBaseClasses.EElCertificateError("Invalid pointer");
			}
			if (!Request.ValidateSignature())
			{
				throw new SBBaseClasses.EElCertificateError("Invalid request signature");
			}
			Certificate.ClearData();
			Certificate.SetCACertificate((SBX509.TElX509Certificate)this);
			Certificate.CAAvailable = true;
			if (CopySubjectFromRequest)
			{
				// The subject is copied entry by entry with cloned OIDs and values and the
				// request's tags, so WriteSubject writes any non-zero tag as given in the request.
				Certificate.SubjectRDN.Count = Request.Subject.Count;
				for (int i = 0, _end_ = Request.Subject.Count - 1; i <= _end_; i++)
				{
					Certificate.SubjectRDN.set_OIDs(i, SBUtils.__Global.CloneArray(Request.Subject.get_OIDs(i)));
					Certificate.SubjectRDN[i] = SBUtils.__Global.CloneArray(Request.Subject[i]);
					Certificate.SubjectRDN.set_Tags(i, Request.Subject.get_Tags(i));
				}
			}
			// UpdateGenerationParams receives a Clone of the request key and sets both flags that
			// make Generate adopt it instead of creating a key.
			Certificate.UpdateGenerationParams(Request.KeyMaterial.Clone() as SBPublicKeyCrypto.TElPublicKeyMaterial);
			SBAlgorithmIdentifier.TElAlgorithmIdentifier SelectedSignatureAlgorithm;
			if (SignatureAlgorithm == null)
			{
				// Without an explicit identifier, the signature algorithm is derived from this
				// CA's public key identifier and this object's preferred hash, not the target's.
				SelectedSignatureAlgorithm = self.SelectSignatureAlgorithmIdentifier(PublicKeyAlgorithmIdentifier, FPreferredHashAlg);
			}
			else
			{
				SelectedSignatureAlgorithm = SignatureAlgorithm.Clone();
			}
			try
			{
				// Bits is 0 because the request key is reused and no key is generated.
				// SelectedSignatureAlgorithm may be freed afterwards because
				// SetupAlgorithmIdentifiers stores a clone.
				Certificate.Generate(Request.PublicKeyAlgorithmIdentifier, SelectedSignatureAlgorithm, 0);
			}
			finally
			{
				FreeAndNilRef(ref SelectedSignatureAlgorithm);
			}
		}
		
		/// <summary>
		/// Issues the certificate from Parent. It raises error 20483 if Parent has no private key,
		/// copies Parent in as the CA, sets CAAvailable and delegates to the numeric Generate.
		/// </summary>
		public void Generate(SBX509.TElX509Certificate Parent, int Algorithm, int DWordsInEncryptKey)
		{
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}
			self.SetCACertificate(Parent);
			self.CAAvailable = true;
			self.Generate(Algorithm, DWordsInEncryptKey);
		}
		
		/// <summary>
		/// Identifier-based Generate. It follows the same sequence as the numeric overload, using
		/// Bits directly as the key size.
		/// </summary>
		public void Generate(SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Bits)
		{
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			FGenerate = true;
			try
			{
				if (FPreserveKeyMaterial && FKeyMaterial == null)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}
				if (FPreserveKeyMaterial && !FKeyMaterial.SecretKey && !FCAAvailable)
				{
					throw new SBX509.EElX509Error("Private key not found");
				}
				// Unlike the numeric path, the signature identifier is not recomputed from the CA
				// key. A CA-issued certificate therefore needs a signature identifier that fits
				// the CA key, or the next check throws.
				self.SetupAlgorithmIdentifiers(KeyAlgorithm, SignatureAlgorithm);
				if (!self.AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
				{
					throw new SBX509.EElX509Error("Signature algorithm mismatch");
				}
				if (!FPreserveKeyMaterial)
				{
					self.GenerateKeyMaterial(Bits);
				}
				else
				{
					FGenKeyMaterial = FKeyMaterial;
					FKeyMaterial = null;
				}
				self.FinishGeneration();
			}
			catch (System.Exception)
			{
				FGenerate = false;
				throw;
			}
		}
		
		/// <summary>
		/// Parent-based form of the identifier Generate, with the same private key check and CA
		/// setup as the numeric Parent overload.
		/// </summary>
		public void Generate(SBX509.TElX509Certificate Parent, SBAlgorithmIdentifier.TElAlgorithmIdentifier KeyAlgorithm, SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithm, int Bits)
		{
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}
			self.SetCACertificate(Parent);
			self.CAAvailable = true;
			self.Generate(KeyAlgorithm, SignatureAlgorithm, Bits);
		}
		
		/// <summary>
		/// Produces a self-signed certificate even when a CA certificate is set, by clearing
		/// FCAAvailable for the duration of Generate and restoring the saved value after it
		/// returns.
		/// </summary>
		public void CAGenerate(int Algorithm, int DWordsInEncryptKey)
		{
			TElX509CertificateEx self = this;
			bool CAAvailable = FCAAvailable;
			FCAAvailable = false;
			self.Generate(Algorithm, DWordsInEncryptKey);
			FCAAvailable = CAAvailable;
		}
		/// <summary>Generates a sample certificate with the specified subject name.</summary>
		/// <remarks>
		/// <para>Use this method to prepare an in-memory certificate filled with appropriate values that can be used by integration and test code that requires a certificate.</para>
		/// <para>The certificate is generated as RSA, 1024 bits.</para>
		/// </remarks>
		/// <param name="Subject">Subject name (CN attribute).</param>
		/// <seealso cref="GenerateSampleForTLSServer"/>
		/// <seealso cref="GenerateSampleForTLSClient"/>
		/// <seealso cref="GenerateSampleForSMIME"/>
		public void GenerateSample(string Subject)
		{
			TElX509CertificateEx self = this;
			// Validity runs for one year from the current UTC time.
			self.ValidFrom = SBUtils.__Global.UTCNow();
			self.ValidTo = SBUtils.__Global.DateTimeAddYears(self.ValidFrom, 1);
			self.SubjectRDN.Clear();
			// Each subject entry is added with a tag number; because it is non-zero, WriteSubject
			// uses it as the element tag.
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8("US"), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_ORGANIZATION, SBStrUtils.__Global.StrToUTF8("Big Company, Inc."), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(Subject), 12);
			// The issuer is set equal to the subject.
			self.IssuerRDN.Assign(self.SubjectRDN);
			self.Extensions.ClearExtensions();
			self.Extensions.BasicConstraints.CA = false;
			self.Extensions.BasicConstraints.PathLenConstraint = 0;
			self.Extensions.KeyUsage.DigitalSignature = true;
			self.Extensions.KeyUsage.NonRepudiation = true;
			self.Extensions.KeyUsage.KeyEncipherment = true;
			self.Extensions.KeyUsage.KeyAgreement = true;
			// 260 is 256 + 4. Bits 1 and 2 are not set, so FinishGeneration fills no key
			// identifiers for this sample.
			self.Extensions.Included = 260;
			// Algorithm 8 resolves to key family 0 with signature 8, and 32 DWords give 32 × 32 =
			// 1024 bits.
			self.Generate(8, 32);
		}

		/// <summary>Generates a sample certificate suitable for use as a TLS server.</summary>
		/// <remarks>
		/// <para>Use this method to prepare an in-memory certificate filled with appropriate values that can be used by integration and test code that requires a certificate for use in TLS.</para>
		/// <para>The certificate is generated as RSA, 2048 bits.</para>
		/// </remarks>
		/// <param name="Subject">Subject name (CN attribute).</param>
		/// <seealso cref="GenerateSample"/>
		/// <seealso cref="GenerateSampleForTLSClient"/>
		/// <seealso cref="GenerateSampleForSMIME"/>
		public void GenerateSampleForTLSServer(string Subject)
		{
			TElX509CertificateEx self = this;
			self.ValidFrom = SBUtils.__Global.UTCNow();
			self.ValidTo = SBUtils.__Global.DateTimeAddYears(self.ValidFrom, 1);
			self.SubjectRDN.Clear();
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8("US"), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_ORGANIZATION, SBStrUtils.__Global.StrToUTF8("Big Company, Inc."), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(Subject), 12);
			self.IssuerRDN.Assign(self.SubjectRDN);
			// The serial number is the UTF-8 form of a 16-character random string.
			self.SerialNumber = SBStrUtils.__Global.StrToUTF8(SBRandom.__Global.SBRndString(16));
			self.Extensions.KeyUsage.KeyAgreement = true;
			self.Extensions.KeyUsage.DigitalSignature = true;
			self.Extensions.ExtendedKeyUsage.ServerAuthentication = true;
			self.Extensions.BasicConstraints.CA = false;
			// One alternative name entry is added: an IP address when Subject parses as one,
			// otherwise a DNS name.
			int NewSANIndex = self.Extensions.SubjectAlternativeName.Content.Add();
			if (SBPunycode.__Global.IsIPAddress(Subject))
			{
				self.Extensions.SubjectAlternativeName.Content[NewSANIndex].NameType = SBX509Ext.TSBGeneralName.gnIPAddress;
				self.Extensions.SubjectAlternativeName.Content[NewSANIndex].IpAddress = Subject;
			}
			else
			{
				self.Extensions.SubjectAlternativeName.Content[NewSANIndex].NameType = SBX509Ext.TSBGeneralName.gnDNSName;
				self.Extensions.SubjectAlternativeName.Content[NewSANIndex].DNSName = Subject;
			}
			// The bits are ORed into the existing mask, so extensions already included stay. Bits
			// 1 and 2 make FinishGeneration fill the subject and authority key identifiers, and
			// this server variant also adds 64.
			self.Extensions.Included = self.Extensions.Included | (4 | 2048 | 256 | 1 | 2 | 64);
			// 64 DWords give 64 × 32 = 2048 bits.
			self.Generate(8, 64);
		}

		/// <summary>Generates a sample certificate suitable for use as a TLS client.</summary>
		/// <remarks>
		/// <para>Use this method to prepare an in-memory certificate filled with appropriate values that can be used by integration and test code that requires a certificate for use in TLS.</para>
		/// <para>The certificate is generated as RSA, 2048 bits.</para>
		/// </remarks>
		/// <param name="Subject">Subject name (CN attribute).</param>
		/// <seealso cref="GenerateSample"/>
		/// <seealso cref="GenerateSampleForTLSServer"/>
		/// <seealso cref="GenerateSampleForSMIME"/>
		public void GenerateSampleForTLSClient(string Subject)
		{
			TElX509CertificateEx self = this;
			self.ValidFrom = SBUtils.__Global.UTCNow();
			self.ValidTo = SBUtils.__Global.DateTimeAddYears(self.ValidFrom, 1);
			self.SubjectRDN.Clear();
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8("US"), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_ORGANIZATION, SBStrUtils.__Global.StrToUTF8("Big Company, Inc."), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(Subject), 12);
			self.IssuerRDN.Assign(self.SubjectRDN);
			self.SerialNumber = SBStrUtils.__Global.StrToUTF8(SBRandom.__Global.SBRndString(16));
			self.Extensions.KeyUsage.KeyAgreement = true;
			self.Extensions.KeyUsage.DigitalSignature = true;
			self.Extensions.ExtendedKeyUsage.ClientAuthentication = true;
			self.Extensions.BasicConstraints.CA = false;
			// Uses the same mask as the server variant without 64, and adds no alternative name.
			self.Extensions.Included = self.Extensions.Included | (4 | 2048 | 256 | 1 | 2);
			self.Generate(8, 64);
		}

		/// <summary>Generates a sample certificate suitable for use as an S/MIME certificate.</summary>
		/// <remarks>
		/// <para>Use this method to prepare an in-memory certificate filled with appropriate values that can be used by integration and test code that requires a certificate for use in S/MIME.</para>
		/// <para>The certificate is generated as RSA, 2048 bits.</para>
		/// <para>The certificates subject is CN=<paramref name="Subject"/>, E=<paramref name="Subject"/>.</para>
		/// </remarks>
		/// <param name="Subject">Subject name (CN attribute).</param>
		/// <seealso cref="GenerateSample"/>
		/// <seealso cref="GenerateSampleForTLSServer"/>
		/// <seealso cref="GenerateSampleForTLSClient"/>
		public void GenerateSampleForSMIME(string Subject)
		{
			TElX509CertificateEx self = this;
			self.ValidFrom = SBUtils.__Global.UTCNow();
			self.ValidTo = SBUtils.__Global.DateTimeAddYears(self.ValidFrom, 1);
			self.SubjectRDN.Clear();
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COUNTRY, SBStrUtils.__Global.StrToUTF8("US"), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_ORGANIZATION, SBStrUtils.__Global.StrToUTF8("Big Company, Inc."), 19);
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME, SBStrUtils.__Global.StrToUTF8(Subject), 12);
			// The e-mail entry repeats Subject, with tag 12 like the common name.
			self.SubjectRDN.Add((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL, SBStrUtils.__Global.StrToUTF8(Subject), 12);
			self.IssuerRDN.Assign(self.SubjectRDN);
			self.SerialNumber = SBStrUtils.__Global.StrToUTF8(SBRandom.__Global.SBRndString(16));
			self.Extensions.KeyUsage.DigitalSignature = true;
			self.Extensions.ExtendedKeyUsage.EmailProtection = true;
			self.Extensions.BasicConstraints.CA = false;
			self.Extensions.Included = self.Extensions.Included | (4 | 2048 | 256 | 1 | 2);
			self.Generate(8, 64);
		}
		
		/// <summary>
		/// Asynchronous counterpart of the Parent-based numeric Generate. It performs the same
		/// Parent check and CA setup, then BeginGenerate(Algorithm, DWordsInEncryptKey) starts the
		/// work, which EndGenerate completes.
		/// </summary>
		public void BeginGenerate(SBX509.TElX509Certificate Parent, int Algorithm, int DWordsInEncryptKey)
		{
			TElX509CertificateEx self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (!Parent.PrivateKeyExists)
			{
				SBX509.__Global.RaiseX509Error(20483);
			}
			self.SetCACertificate(Parent);
			self.CAAvailable = true;
			self.BeginGenerate(Algorithm, DWordsInEncryptKey);
		}
		
		/// <summary>
		/// Completes an asynchronous generation. It discards any FGenKeyMaterial and takes the
		/// finished key from the global async calculator: the RSA path for the RSA identifier
		/// types, the DSA path for DSA, an error otherwise. The token is freed in every case, and
		/// FinishGeneration runs only if the key was obtained. After a failure, a further
		/// EndGenerate reports that nothing is being generated.
		/// </summary>
		public void EndGenerate()
		{
			TElX509CertificateEx self = this;
			if (FGenerationToken == null)
			{
				throw new SBX509.EElX509Error("Certificate is not being generated (use BeginGenerate() method)");
			}
			try
			{
				FreeAndNilRef(ref FGenKeyMaterial);
				if (FGenPublicKeyAlgorithm is TElRSAAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
				{
					self.EndRSAKeyGeneration();
				}
				else if (FGenPublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
				{
					self.EndDSAKeyGeneration();
				}
				else
				{
					throw new SBX509.EElX509Error("Invalid public key algorithm");
				}
			}
			finally
			{
				FreeAndNilRef(ref FGenerationToken);
			}
			self.FinishGeneration();
		}
		
		/// <summary>
		/// Cancels the pending generation and frees the token, the public key identifier and the
		/// signature identifier, even if Cancel throws. With no token it throws.
		/// </summary>
		public void CancelGeneration()
		{
			if (FGenerationToken != null)
			{
				try
				{
					FGenerationToken.Cancel();
				}
				finally
				{
					FreeAndNilRef(ref FGenerationToken);
					FreeAndNilRef(ref FGenPublicKeyAlgorithm);
					FreeAndNilRef(ref FGenSignatureAlgorithm);
				}
			}
			else
			{
				throw new SBX509.EElX509Error("Certificate is not being generated (use BeginGenerate() method)");
			}
		}
		
		/// <summary>
		/// Returns false both when no generation is pending and when the pending one has not
		/// finished.
		/// </summary>
		public bool AsyncOperationFinished()
		{
			bool Result = FGenerationToken != null && FGenerationToken.Finished;
			return Result;
		}
		
		/// <summary>
		/// Loads the CA certificate from an encoded buffer into FCACert, creating it on first use
		/// and reusing it afterwards. It then copies the CA's subject and key identifier into this
		/// certificate's issuer data.
		/// </summary>
		public void SetCACertificate(byte[] Buffer)
		{
			TElX509CertificateEx self = this;
			if (FCACert == null)
			{
				FCACert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			}
			FCACert.LoadFromBuffer(Buffer);
			self.AdjustCACertificateProperties();
		}
		
		/// <summary>
		/// Clones Cert into FCACert, a separate object created here, then updates the issuer data
		/// from it.
		/// </summary>
		public void SetCACertificate(SBX509.TElX509Certificate Cert)
		{
			TElX509CertificateEx self = this;
			if (FCACert == null)
			{
				FCACert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			}
			Cert.Clone(FCACert, true);
			self.AdjustCACertificateProperties();
		}
		
		/// <summary>
		/// Loads the private key into FCACert, whose KeyMaterial FinishGeneration uses as the
		/// signing key, so a CA certificate must be set first.
		/// </summary>
		public void SetCAPrivateKey(byte[] Buffer)
		{
			FCACert.LoadKeyFromBuffer(Buffer);
		}

        /// <summary>
        /// Signs InBuffer as a message with this certificate, placed in a temporary memory storage
        /// that a TElMessageSigner uses with hash constant 28929. It returns true when the signer
        /// returns 0, and OutBuffer and OutSize follow the signer's own buffer contract. Signer and
        /// storage are freed in finally.
        /// </summary>
        public bool Sign(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool Detached = false, bool IncludeCertificates = true)
        {
            SBMessages.TElMessageSigner Signer;
            SBCustomCertStorage.TElMemoryCertStorage MemoryStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            Signer = new SBMessages.TElMessageSigner((SBBaseClasses.Component)null);
            try
            {
                MemoryStorage.Add(this, true);
                Signer.CertStorage = MemoryStorage;
                Signer.HashAlgorithm = 28929;
                Signer.IncludeCertificates = IncludeCertificates;
                return Signer.Sign(InBuffer, ref OutBuffer, ref OutSize, Detached) == 0;
            }
            finally
            {
                FreeAndNilRef(ref Signer);
                FreeAndNilRef(ref MemoryStorage);
            }
        }

        /// <summary>
        /// The first call signs a zero-filled buffer of InCount bytes only to learn the output
        /// size; if OutCount is smaller, the method returns false with the needed size. Otherwise
        /// it copies the real input, signs again into a buffer of that size and copies the result
        /// to OutBuffer at OutStartIndex.
        /// </summary>
        public bool Sign(byte[] InBuffer, int InStartIndex, int InCount, byte[] OutBuffer, int OutStartIndex, ref int OutCount, bool Detached = false, bool IncludeCertificates = true)
        {
            TElX509CertificateEx self = this;
            byte[] SignBuffer = null;
            byte[] LocalOutBuffer = null;
            SBUtils.__Global.SetLength(ref SignBuffer, InCount);
            int LocalOutCount = 0;
            self.Sign(SignBuffer, ref LocalOutBuffer, ref LocalOutCount, Detached, IncludeCertificates);
            if (LocalOutCount > OutCount)
            {
                OutCount = LocalOutCount;
                return false;
            }
            SBUtils.__Global.SBMove(InBuffer, InStartIndex, SignBuffer, 0, InCount);
            SBUtils.__Global.SetLength(ref LocalOutBuffer, LocalOutCount);
            bool Result = self.Sign(SignBuffer, ref LocalOutBuffer, ref LocalOutCount, Detached, IncludeCertificates);
            if (Result)
            {
                SBUtils.__Global.SBMove(LocalOutBuffer, 0, OutBuffer, OutStartIndex, LocalOutCount);
                OutCount = LocalOutCount;
            }
            return Result;
        }

        /// <summary>
        /// Verifies Signature with this certificate as the only certificate in the verifier's
        /// storage. A detached signature is checked directly against InBuffer. An enveloped one is
        /// verified with size-then-fill to extract its content, and passes only if that content
        /// matches InBuffer in length and bytes.
        /// </summary>
        public bool Verify(byte[] InBuffer, byte[] Signature)
        {
            bool Result;
            int OutCount;
            byte[] LocalInBuffer = null;
            SBCustomCertStorage.TElMemoryCertStorage MemoryStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
            SBMessages.TElMessageVerifier Verifier = new SBMessages.TElMessageVerifier((SBBaseClasses.Component)null);
            try
            {
                Verifier.CertStorage = MemoryStorage;
                MemoryStorage.Add(this, true);
                OutCount = 0;

                bool Detached = TElMessageVerifier.IsSignatureDetached(Signature);

                if (Detached)
                {
                    Result = Verifier.VerifyDetached(InBuffer, Signature) == 0;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref LocalInBuffer, 0);
                    Verifier.Verify(Signature, ref LocalInBuffer, ref OutCount);
                    SBUtils.__Global.SetLength(ref LocalInBuffer, OutCount);
                    Result = Verifier.Verify(Signature, ref LocalInBuffer, ref OutCount) == 0;
                    // Example: an enveloped signature over 10 bytes, checked against an 11-byte
                    // InBuffer, returns false even if the signature itself verifies.
                    Result = Result && (((InBuffer != null) ? InBuffer.Length : 0) == OutCount) && SBUtils.__Global.CompareMem(InBuffer, LocalInBuffer);
                }
            }
            finally
            {
                FreeAndNilRef(ref MemoryStorage);
                FreeAndNilRef(ref Verifier);
            }
            return Result;
        }

        /// <summary>
        /// Copies the given slices into new arrays and verifies them with the two-array overload.
        /// </summary>
        public bool Verify(byte[] InBuffer, int InStartIndex, int InCount, byte[] SigBuffer, int SigStartIndex, int SigCount)
        {
            TElX509CertificateEx self = this;
            byte[] Data = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InCount);
            byte[] Signature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigCount);
            bool Result = self.Verify(Data, Signature);
            return Result;
        }
		
		/// <summary>
		/// When true, Generate builds the certificate around the key already in FKeyMaterial
		/// instead of generating one.
		/// </summary>
		public bool PreserveKeyMaterial
		{
			get
			{
				return FPreserveKeyMaterial;
			}
			set
			{
				FPreserveKeyMaterial = value;
			}
		}
		
		/// <summary>
		/// The getter returns the stored array itself, while the setter stores a copy through
		/// SetAltKeyID.
		/// </summary>
		public byte[] AltKeyID
		{
			get
			{
				return FAltKeyID;
			}
			set
			{
				TElX509CertificateEx self = this;
				self.SetAltKeyID(value);
			}
		}
		
		/// <summary>
		/// At 32767, the choice falls to the defaults in SetupAlgorithmIdentifiers and
		/// ComposeSigAlgorithmFromPKAndHashAlgorithms.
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
		
		/// <summary>
		/// Passed to TElExtensionWriter when WriteTBSCertificate encodes the extensions.
		/// </summary>
		public bool SaveDefaultASN1Tags
		{
			get
			{
				return FSaveDefaultASN1Tags;
			}
			set
			{
				FSaveDefaultASN1Tags = value;
			}
		}
		
		public override SBX509.TElX509Certificate.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
        /// <summary>
        /// Fetches the finished RSA key using FGenerationToken. A first call with no buffer reports
        /// the size, and the second fills the buffer and must return true. The bytes are loaded as
        /// the secret key into new RSA key material after its parameters are loaded from
        /// FGenPublicKeyAlgorithm.
        /// </summary>
        public void EndRSAKeyGeneration()
        {
            int KeyMaterialSize = 0;
            byte[] KeyMaterial = null;
            KeyMaterialSize = 0;
            SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndRSAGeneration(FGenerationToken, KeyMaterial, 0, ref KeyMaterialSize);
            SBUtils.__Global.SetLength(ref KeyMaterial, KeyMaterialSize);
            if (!SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndRSAGeneration(FGenerationToken, KeyMaterial, 0, ref KeyMaterialSize))
            {
                throw new SBBaseClasses.EElCertificateError("Internal Error. Please contact ZalreNo support for details.");
            }
            FGenKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProvider);
            FGenKeyMaterial.LoadParameters(FGenPublicKeyAlgorithm);
            FGenKeyMaterial.LoadSecret(KeyMaterial, 0, KeyMaterialSize);
        }

        /// <summary>
        /// DSA counterpart of EndRSAKeyGeneration, which loads the secret bytes without loading
        /// parameters from the identifier first.
        /// </summary>
        public void EndDSAKeyGeneration()
        {
            int KeyMaterialSize = 0;
            byte[] KeyMaterial = null;
            KeyMaterialSize = 0;
            SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndDSAGeneration(FGenerationToken, KeyMaterial, 0, ref KeyMaterialSize);
            SBUtils.__Global.SetLength(ref KeyMaterial, KeyMaterialSize);
            if (!SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndDSAGeneration(FGenerationToken, KeyMaterial, 0, ref KeyMaterialSize))
            {
                throw new SBBaseClasses.EElCertificateError("Internal Error. Please contact ZalreNo support for details.");
            }
            FGenKeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProvider);
            FGenKeyMaterial.LoadSecret(KeyMaterial, 0, KeyMaterialSize);
        }
		
		/// <summary>
		/// Metaclass that reports TElX509CertificateEx as its type and constructs instances with or
		/// without an owner. Instance is the shared object that GetMetaClass returns.
		/// </summary>
		public class MetaClass : SBX509.TElX509Certificate.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElX509CertificateEx);
			}
            public object @new(SBBaseClasses.TSBComponentBase Owner)
            {
                return new TElX509CertificateEx(Owner);
            }
            public object @new()
            {
                return new TElX509CertificateEx();
            }
		}
	}
}
