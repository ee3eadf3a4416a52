/*
 * Builds and signs the signer information of a CMS signature. AdjustAttributes rebuilds the
 * signed-attribute list of FPKCS7Signer from the configured attribute objects and custom
 * attributes. SignSubject hashes the subject, puts that hash into the same list as a
 * message-digest attribute, and hashes the encoded attributes again. It then signs the result in
 * one of three ways: with a local key, through a caller's callback, or by creating an asynchronous
 * sign request that is returned in State. The CalculateDigest overloads and AddToDigest do the
 * hashing. GetSignedData and GetMessage follow FSubject links through nested signatures to reach
 * the message that contains them.
 */
using SBPublicKeyCrypto;
namespace SBCMS
{
    public partial class TElCMSSignature : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Signs the subject with the certificate's key and stores the resulting signer fields.
        /// When AsyncOperation is true, no signature is made here: a sign request is returned
        /// through State, and a random async ID is stored as an unsigned attribute. Ctx holds the
        /// certificate, algorithm, crypto object and signature bytes for the helper methods that
        /// take it by ref. Digest is always released in the outer finally block, whichever branch
        /// runs or throws.
        /// </summary>
        protected internal void SignSubject(SBX509.TElX509Certificate Cert, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, bool AsyncOperation, SBDCSec.TElDCParameters DCPars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
        {
            TElCMSSignature Self = this;
            abs Ctx;
            Ctx = default(abs);
            Ctx.fzv = this;
            Ctx.Cert = Cert;
            byte[] Digest = null;
            byte[] AsyncIDBytes = null;
            string AsyncId = null;
            try
            {
                // calculate the digest of the message
                if (FSubject is TElCMSSignature)
                {
                    // A signature subject makes this a signature over another signature: the hash
                    // covers that signer's EncryptedDigest, not any message content.
                    Digest = Self.CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
                }
                else if (FSubject is TElSignedCMSMessage || FSubject is TElSignedAndEnvelopedCMSMessage)
                {
                    // With FUseCachedDigests set, a hash already stored in the message's
                    // FContentHash for this digest algorithm is reused. Otherwise Digest is
                    // emptied so that the test below always computes a fresh hash.
                    if (FUseCachedDigests)
                        Digest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
                    else
                        SBUtils.__Global.SetLength(ref Digest, 0);
                    // Both a null and an empty cached hash mean a miss. The new hash is written
                    // back to FContentHash only if it is non-empty, so later signers using the
                    // same algorithm can reuse it.
                    if (Digest == null || Digest.Length == 0)
                    {
                        Digest = Self.CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
                        if (Digest != null && Digest.Length > 0)
                            (FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), Digest);
                    }
                }

                int j;
                // Signed attributes are used when the list already has entries or when bit 1 of
                // SigningOptions is set. In that case the signature covers the encoded attributes,
                // and the content hash appears only inside them.
                if (FPKCS7Signer.AuthenticatedAttributes.Count > 0 || (0 != (1 & Self.SigningOptions)))
                {
                    // Finds an existing message-digest attribute so it is overwritten rather than
                    // added twice. If none exists, the list grows by one and the new last slot is
                    // used.
                    int OffsetDigest = -1;
                    int J;
                    int ForJ;
                    ForJ = FPKCS7Signer.AuthenticatedAttributes.Count - 1;
                    J = 0;
                    if (J <= ForJ)
                    {
                        ForJ++;
                        do
                        {
                            if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[J], SBConstants.__Global.SB_OID_MESSAGE_DIGEST))
                            {
                                OffsetDigest = J;
                                break;
                            }
                            J++;
                        } while (J != ForJ);
                    }
                    if (OffsetDigest == -1)
                    {
                        OffsetDigest = FPKCS7Signer.AuthenticatedAttributes.Count;
                        FPKCS7Signer.AuthenticatedAttributes.Count = OffsetDigest + 1;
                    }

                    int OffsetSigningCertificate = -1;
                    // The signing-certificate attribute is searched for only when bit 64 of
                    // SigningOptions is set. This bit also places content type first in
                    // AdjustAttributes. Without the bit, OffsetSigningCertificate stays -1.
                    if (0 != (Self.SigningOptions & 64))
                    {
                        ForJ = FPKCS7Signer.AuthenticatedAttributes.Count - 1;
                        J = 0;
                        if (J <= ForJ)
                        {
                            ForJ++;
                            do
                            {
                                if (SBUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[J], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE))
                                {
                                    OffsetSigningCertificate = J;
                                    break;
                                }
                                J++;
                            } while (J != ForJ);
                        }
                    }
                    // With no signing-certificate attribute found, the hash is written into the
                    // digest slot found or added above, and any old values in that slot are
                    // cleared first.
                    if (OffsetSigningCertificate < 0)
                    {
                        FPKCS7Signer.AuthenticatedAttributes[OffsetDigest] = SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
                        FPKCS7Signer.AuthenticatedAttributes.get_Values(OffsetDigest).Clear();
                        FPKCS7Signer.AuthenticatedAttributes.get_Values(OffsetDigest).Add(WrapOctetString(ref Ctx, Digest));
                    }
                    else
                    {
                        // Entries from OffsetSigningCertificate to OffsetDigest-1 each move up one
                        // slot, which overwrites the old digest slot. The digest then goes into
                        // the signing-certificate slot. Example: [contentType, signingCert,
                        // signingTime, messageDigest] gives OffsetSigningCertificate=1 and
                        // OffsetDigest=3. Slot 3 takes signingTime, slot 2 takes signingCert, and
                        // slot 1 takes messageDigest, giving [contentType, messageDigest,
                        // signingCert, signingTime].
                        ForJ = OffsetSigningCertificate;
                        J = OffsetDigest - 1;
                        if (J >= ForJ)
                        {
                            ForJ--;
                            do
                            {
                                FPKCS7Signer.AuthenticatedAttributes[J + 1] = FPKCS7Signer.AuthenticatedAttributes[J];
                                FPKCS7Signer.AuthenticatedAttributes.get_Values(J + 1).Clear();
                                FPKCS7Signer.AuthenticatedAttributes.get_Values(J + 1).Assign(FPKCS7Signer.AuthenticatedAttributes.get_Values(J));
                                J--;
                            } while (J != ForJ);
                        }
                        FPKCS7Signer.AuthenticatedAttributes[OffsetSigningCertificate] = SBConstants.__Global.SB_OID_MESSAGE_DIGEST;
                        FPKCS7Signer.AuthenticatedAttributes.get_Values(OffsetSigningCertificate).Clear();
                        FPKCS7Signer.AuthenticatedAttributes.get_Values(OffsetSigningCertificate).Add(WrapOctetString(ref Ctx, Digest));
                    }

                    // The attribute encoding must be rebuilt before AuthenticatedAttributesPlain
                    // is read. The hash of that encoding replaces Digest, and this is the value
                    // that is actually signed.
                    FPKCS7Signer.RecalculateAuthenticatedAttributes(true);
                    Digest = Self.CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
                }
                else if (Remote && ExternalHashCalculation)
                {
                    // With no signed attributes there is no encoding to hand to an external
                    // hasher, because the remote branch would pass AuthenticatedAttributesPlain
                    // instead of the digest. So this combination is rejected.
                    throw new EElCMSError(9291, "Unsupported signing mode");
                }
                // sign the digest
                if (!AsyncOperation)
                {

                    // FPublicKeyAlgorithm overrides the certificate's key algorithm unless it
                    // holds the value 32767. In that case the certificate's own algorithm is used.
                    if (FPublicKeyAlgorithm != 32767)
                        Ctx.Alg = FPublicKeyAlgorithm;
                    else
                        Ctx.Alg = Ctx.Cert.PublicKeyAlgorithm;
                    // For normalized algorithm 29698, the key material is read as DSA key
                    // material. Its hash algorithm must equal the signer's digest algorithm, or
                    // error 9223 is raised.
                    if ((SBConstants.__Global.NormalizeAlgorithmConstant(Ctx.Alg) == 29698) && (SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) != (Ctx.Cert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).HashAlgorithm))
                    {
                        throw new EElCMSError(9223, "Invalid hash algorithm");
                    }
                    else if (Ctx.Alg == 21)
                    {
                        // Algorithm 21 is replaced by the signature algorithm that
                        // GetSigAlgorithmByHashAlgorithm maps from it and the digest's hash
                        // algorithm.
                        Ctx.Alg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(Ctx.Alg, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm));
                    }
                    Ctx.Crypto = null;
                    if (!Remote)
                    {
                        SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory;
                        // The factory is created with a null crypto provider. It is freed in the
                        // matching finally block, after the crypto instance it created has been
                        // freed in the inner one.
                        Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
                        try
                        {
                            {
                                Ctx.Crypto = Factory.CreateInstance(Ctx.Alg);
                                if (Ctx.Crypto == null)
                                {
                                    // A null result from CreateInstance means the factory has no
                                    // implementation for Ctx.Alg, and error 9248 reports the
                                    // value.
                                    throw new EElCMSError(9248, Ctx.Alg, "Unsupported algorithm: {0}", Ctx.Alg);
                                }
                                else
                                    try
                                    {
                                        // perform signing operation
                                        Ctx.ForcePSS = Ctx.Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto && FUsePSS;
                                        // InputIsHash tells the crypto object that Digest is
                                        // already a hash, so it is signed as given and not hashed
                                        // again. HashAlgorithm records which hash that is.
                                        Ctx.Crypto.KeyMaterial = Ctx.Cert.KeyMaterial;
                                        Ctx.Crypto.InputIsHash = true;
                                        Ctx.Crypto.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
                                        if (Ctx.ForcePSS)
                                        {
                                            (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
                                            // If the RSA key is in PSS format, salt size, MGF and
                                            // trailer come from the key itself. Otherwise only the
                                            // salt size is read from the key, and the MGF and
                                            // trailer take the fixed values 513 and 1.
                                            if (Ctx.Crypto.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial && (Ctx.Crypto.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
                                            {
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize = (Ctx.Crypto.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm = (Ctx.Crypto.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm;
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField = (Ctx.Crypto.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField;
                                            }
                                            else
                                            {
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize = (Ctx.Crypto.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm = 513;
                                                (Ctx.Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField = 1;
                                            }
                                        }

                                        // FOnBeforeSign receives the fully configured crypto
                                        // object, so a handler can still change its settings
                                        // before the signature is made.
                                        if (FOnBeforeSign != null)
                                        {
                                            FOnBeforeSign(this, Ctx.Crypto);
                                        }

                                        // The first SignDetached call starts with a zero length in
                                        // j, and the array is then sized to the j it reports. The
                                        // second call writes the signature, and the array is
                                        // trimmed to its final length.
                                        j = 0;
                                        Ctx.Crypto.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref Ctx.EncDigest, 0, ref j);
                                        SBUtils.__Global.SetLength(ref Ctx.EncDigest, j);
                                        Ctx.Crypto.SignDetached(Digest, 0, Digest != null ? Digest.Length : 0, ref Ctx.EncDigest, 0, ref j);
                                        SBUtils.__Global.SetLength(ref Ctx.EncDigest, j);
                                        // The finished signature in Ctx.EncDigest is passed to
                                        // ApplyDigestEncryption.
                                        ApplyDigestEncryption(ref Ctx);
                                    }
                                    finally
                                    {
                                        object TempObject;
                                        TempObject = Ctx.Crypto;
                                        // FreeAndNil takes an object by ref, so the typed field is
                                        // copied to a temporary, freed, and the result is assigned
                                        // back. The same pattern is used for every FreeAndNil in
                                        // this file.
                                        SBUtils.__Global.FreeAndNil(ref TempObject);
                                        Ctx.Crypto = (TElPublicKeyCrypto)TempObject;
                                    }
                            }
                        }
                        finally
                        {
                            object TempObject;
                            TempObject = Factory;
                            SBUtils.__Global.FreeAndNil(ref TempObject);
                            Factory = (TElPublicKeyCryptoFactory)TempObject;
                        }
                    }
                    else
                    {
                        // Remote signing skips the RSA-type check, so FUsePSS alone sets ForcePSS.
                        Ctx.ForcePSS = FUsePSS;
                        byte[] SignData;
                        // When the hash is computed externally, the callback gets the encoded
                        // signed attributes. Otherwise it gets the digest computed above.
                        if (ExternalHashCalculation)
                            SignData = FPKCS7Signer.AuthenticatedAttributesPlain;
                        else
                            SignData = Digest;
                        bool Signed;
                        // The callback must fill Ctx.EncDigest and return true. A missing callback
                        // counts as a failure, and both cases raise error 9266.
                        if (SignCallback != null)
                            Signed = SignCallback(this, Param, SignData, ref Ctx.EncDigest);
                        else
                            Signed = false;
                        if (!Signed)
                        {
                            throw new EElCMSError(9266, "Remote signing failed");
                        }
                        ApplyDigestEncryption(ref Ctx);
                    }
                    // The issuer and serial fields are filled only after a synchronous signature.
                    // The async branch leaves them as they are.
                    Self.AdjustIssuerFields(Ctx.Cert);
                }
                else
                {
                    // In async mode, the algorithm is chosen in this order: the certificate's
                    // algorithm when FPublicKeyAlgorithm is 32767 and a certificate exists, then
                    // DCPars when it has a value other than 32767, then FPublicKeyAlgorithm.
                    if (FPublicKeyAlgorithm == 32767 && Ctx.Cert != null)
                        Ctx.Alg = Ctx.Cert.PublicKeyAlgorithm;
                    else if (DCPars != null && DCPars.PublicKeyAlgorithm != 32767)
                        Ctx.Alg = DCPars.PublicKeyAlgorithm;
                    else
                        Ctx.Alg = FPublicKeyAlgorithm;
                    Ctx.Alg = SBConstants.__Global.NormalizeAlgorithmConstant(Ctx.Alg);
                    // After normalization, only algorithm 29697 is accepted for asynchronous
                    // signing. Any other value raises error 9248.
                    if (Ctx.Alg != 29697)
                    {
                        throw new EElCMSError(9248, Ctx.Alg, "Unsupported algorithm: {0}", Ctx.Alg);
                    }
                    // A new GUID string, as bytes, identifies this request. EncodeAsyncData packs
                    // it together with AdditionalData as the request's custom data.
                    AsyncIDBytes = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
                    byte[] CustomData = EncodeAsyncData(AsyncIDBytes, AdditionalData);
                    SBDCDef.TElDCX509SignParameters DCSignPars = new SBDCDef.TElDCX509SignParameters();
                    try
                    {
                        DCSignPars.UsePSS = FUsePSS;
                        // The PSS parameters follow the same rules as in local signing. When there
                        // is no certificate with RSA key material, they fall back to salt size 20,
                        // MGF 513 and trailer 1. FixedPSSParams is then set on the request.
                        if (FUsePSS)
                        {
                            if (Ctx.Cert != null && Ctx.Cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial)
                            {
                                DCSignPars.SaltSize = (Ctx.Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize;
                                if ((Ctx.Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
                                {
                                    DCSignPars.MGFAlgorithm = (Ctx.Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm;
                                    DCSignPars.TrailerField = (Ctx.Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField;
                                }
                                else
                                {
                                    DCSignPars.MGFAlgorithm = 513;
                                    DCSignPars.TrailerField = 1;
                                }
                            }
                            else
                            {
                                DCSignPars.SaltSize = 20;
                                DCSignPars.MGFAlgorithm = 513;
                                DCSignPars.TrailerField = 1;
                            }

                            DCSignPars.FixedPSSParams = true;
                        }

                        // The request gets its own copy of Digest, because the outer finally
                        // releases Digest once this method returns.
                        State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", SBUtils.__Global.CloneArray(Digest, 0, Digest != null ? Digest.Length : 0), SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), DCSignPars, true, CustomData, DCPars, ref AsyncId);
                        // The signature algorithm OID is set now, before any signature exists. It
                        // is the PSS OID with encoded parameters, plain rsaEncryption when bit
                        // 8192 of SigningOptions is set, or otherwise the OID chosen by
                        // GetRSASignatureAlgorithmOID for the digest algorithm.
                        if (FUsePSS)
                        {
                            FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAPSS;
                            FPKCS7Signer.DigestEncryptionAlgorithmParams = SBPublicKeyCrypto.TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(Self.DigestAlgorithm, DCSignPars.SaltSize, DCSignPars.MGFAlgorithm, DCSignPars.TrailerField);
                        }
                        else if (0 != (Self.SigningOptions & 8192))
                        {
                            FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
                        }
                        else
                        {
                            FPKCS7Signer.DigestEncryptionAlgorithm = GetRSASignatureAlgorithmOID(ref Ctx, Self.DigestAlgorithm);
                        }
                    }
                    finally
                    {
                        object TempObject;
                        TempObject = DCSignPars;
                        SBUtils.__Global.FreeAndNil(ref TempObject);
                        DCSignPars = (SBDCDef.TElDCX509SignParameters)TempObject;
                    }

                    // Adds one new custom unsigned attribute holding the generated ID, formatted
                    // with tag 19 under the async ID OID. It is always appended, even if an
                    // earlier call added one.
                    int OldUnsignedAttributesCount = FCustomUnsignedAttributes.Count;
                    FCustomUnsignedAttributes.Count = OldUnsignedAttributesCount + 1;
                    FCustomUnsignedAttributes[OldUnsignedAttributesCount] = __Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID;
                    FCustomUnsignedAttributes.get_Values(OldUnsignedAttributesCount).Add(SBASN1Tree.__Global.FormatAttributeValue(19, AsyncIDBytes));
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref Digest, ref Ctx.EncDigest);
                SBUtils.__Global.ReleaseArray(ref AsyncIDBytes);
            }
        }

        /// <summary>
        /// Clears the signed attributes and rebuilds them in a fixed order from this signature's
        /// settings, then appends the custom signed attributes and re-encodes the list. Each
        /// attribute with an Included flag is added only when that flag is set. Ctx carries this
        /// signature to the Add helpers.
        /// </summary>
        protected internal void AdjustAttributes()
        {
            TElCMSSignature Self = this;
            abt Ctx;
            Ctx = default(abt);
            Ctx.fzw = this;
            // clear any signed attributes
            FPKCS7Signer.AuthenticatedAttributes.Count = 0;

            byte[] Value = null;
            if (0 != (Self.SigningOptions & 64))
                AddContentTypeAttribute(ref Ctx);
            if (0 != (Self.SigningOptions & 2))
            {
                // GeneralizedTime is used when bit 8 of SigningOptions is set or when SigningTime
                // falls outside the range set by the two OADate constants. Otherwise UTCTime is
                // used. The range test reads the SigningTime property, while the encoding uses
                // FSigningTime.
                if (0 != (Self.SigningOptions & 8) || Self.SigningTime < SBUtils.__Global.DateTimeFromOADate(18264) || Self.SigningTime >= SBUtils.__Global.DateTimeFromOADate(54789))
                    Value = SBASN1.__Global.WritePrimitive(24, SBUtils.__Global.BytesOfString(SBUtils.__Global.DateTimeToGeneralizedTime(FSigningTime)));
                else
                    Value = SBASN1.__Global.WriteUTCTime(SBUtils.__Global.DateTimeToUTCTime(FSigningTime, false));
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNING_TIME, Value);
            }
            if (0 == (Self.SigningOptions & 64))
                AddContentTypeAttribute(ref Ctx);
            if (FSigningCertificate.Included)
            {
                Value = FSigningCertificate.GetValue();
                // Only the two ESS types add a signing-certificate attribute, each under its own
                // OID. Any other SigningCertificateType adds nothing, even when Included is set.
                if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
                    AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE, Value);
                else if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
                    AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2, Value);
            }
            if (FContentHints.Included)
            {
                Value = FContentHints.GetValue();
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_CONTENT_HINTS, Value);
            }
            // An empty or null MIME type is skipped. Otherwise it is UTF-8 encoded and written as
            // ASN.1 tag 12.
            if (FMimeType != null && FMimeType.Length > 0)
            {
                Value = SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(FMimeType));
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_MIME_TYPE, Value);
            }
            if (FSignaturePolicyStore.Included)
            {
                Value = FSignaturePolicyStore.GetValue();
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE, Value);
            }
            if (FContentIdentifier != null && FContentIdentifier.Length > 0)
            {
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_CONTENT_IDENTIFIER, SBASN1.__Global.WriteOctetString(FContentIdentifier));
            }
            if (FContentReference.Included)
            {
                Value = FContentReference.GetValue();
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_CONTENT_REFERENCE, Value);
            }
            if (FSignaturePolicy.Included)
            {
                Value = FSignaturePolicy.GetValue();
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNATURE_POLICY, Value);
            }
            if (FCommitmentTypeIndication.Included)
            {
                SBLists.TElByteArrayList L = new SBLists.TElByteArrayList();
                try
                {
                    // All commitment type values are collected and added as one attribute with
                    // several values, not as one attribute per value.
                    FCommitmentTypeIndication.GetValues(L);
                    AddSignedAttributeValues(ref Ctx, SBConstants.__Global.SB_OID_COMMITMENT_TYPE, L);
                }
                finally
                {
                    object TempObject;
                    TempObject = L;
                    SBUtils.__Global.FreeAndNil(ref TempObject);
                    L = (SBLists.TElByteArrayList)TempObject;
                }
            }
            if (FSignerLocation.Included)
            {
                Value = FSignerLocation.GetValue();
                AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNER_LOCATION, Value);
            }
            if (FSignerAttributes.Included)
            {
                Value = FSignerAttributes.GetValue();
                // Version 2 of signer attributes is written under the V2 OID, and every other
                // version under the plain OID.
                if (FSignerAttributes.Version == TSBCMSSignerAttributesVersion.saVersion2)
                    AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2, Value);
                else
                    AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES, Value);
            }
            int I, ForI;
            ForI = Self.ContentTimestampCount - 1;
            I = 0;
            // Each content timestamp is prepared with BeforeSave, then saved as its own attribute.
            // Several timestamps therefore give several attributes under the same OID.
            if (I <= ForI)
            {
                ForI++;
                do
                {
                    Self.get_ContentTimestamps(I).BeforeSave();
                    Value = Self.get_ContentTimestamps(I).Save();
                    AddSignedAttribute(ref Ctx, SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP, Value);
                    I++;
                } while (I != ForI);
            }

            // add custom attributes
            Ctx.OldCount = FPKCS7Signer.AuthenticatedAttributes.Count;
            // Custom attributes are appended after the built-in ones. Each target slot is cleared
            // first, and then every value is copied across one at a time. Duplicates of built-in
            // OIDs are not filtered out.
            FPKCS7Signer.AuthenticatedAttributes.Count = Ctx.OldCount + FCustomSignedAttributes.Count;
            int J, ForJ;
            ForJ = FCustomSignedAttributes.Count - 1;
            J = 0;
            if (J <= ForJ)
            {
                ForJ++;
                do
                {
                    FPKCS7Signer.AuthenticatedAttributes[Ctx.OldCount + J] = FCustomSignedAttributes[J];
                    FPKCS7Signer.AuthenticatedAttributes.get_Values(Ctx.OldCount + J).Clear();
                    int K, ForK;
                    ForK = FCustomSignedAttributes.get_Values(J).Count - 1;
                    K = 0;
                    if (K <= ForK)
                    {
                        ForK++;
                        do
                        {
                            FPKCS7Signer.AuthenticatedAttributes.get_Values(Ctx.OldCount + J).Add(FCustomSignedAttributes.get_Values(J)[K]);
                            K++;
                        } while (K != ForK);
                    }
                    J++;
                } while (J != ForJ);
            }
            // recalculate the ASN.1 representations
            FPKCS7Signer.RecalculateAuthenticatedAttributes(true);
            Ctx.OldCount = FPKCS7Signer.UnauthenticatedAttributes.Count;
        }
        /// <summary>
        /// Hashes one byte array with the algorithm named by AlgID. The OID is tried first as a
        /// hash algorithm and then as a signature algorithm mapped to its hash. If both lookups
        /// return 32767, the OID itself goes to the hash constructor. A null Data hashes zero
        /// bytes.
        /// </summary>
        protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
        {
            TElCMSSignature Self = this;
            TElCMSSignature Self1 = this;
            // Progress is reported before hashing, as (total, 0), and after, as (total, total). A
            // false return from DoProgress at either point raises the user-cancelled exception.
            if (!Self1.DoProgress(Data != null ? Data.Length : 0, 0))
                Self.RaiseCancelledByUserException();
            int HashAlgorithm;
            HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(AlgID);
            if (HashAlgorithm == 32767)
            {
                HashAlgorithm = SBConstants.__Global.GetSigAlgorithmByOID(AlgID);
                if (HashAlgorithm != 32767)
                    HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlgorithm);
            }
            SBHashFunction.TElHashFunction HashFunction;
            if (HashAlgorithm != 32767)
                HashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
            else
                HashFunction = new SBHashFunction.TElHashFunction(AlgID, (SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] Result;
            try
            {
                HashFunction.Update(Data, 0, Data != null ? Data.Length : 0);
                Result = HashFunction.Finish();
            }
            finally
            {
                object TempObject;
                TempObject = HashFunction;
                SBUtils.__Global.FreeAndNil(ref TempObject);
                HashFunction = (SBHashFunction.TElHashFunction)TempObject;
            }
            if (!Self.DoProgress(Data != null ? Data.Length : 0, Data != null ? Data.Length : 0))
                Self1.RaiseCancelledByUserException();
            return Result;
        }

        /// <summary>
        /// Hashes a content object with the signer's digest algorithm. There are three paths:
        /// content that is already a hash is returned as read, a matching hash in the content's
        /// known-hash list is returned as a copy, and otherwise the data is streamed in 64 KiB
        /// chunks.
        /// </summary>
        protected internal byte[] CalculateDigest(TElCMSContent Data)
        {
            TElCMSSignature Self = this;
            byte[] BytesRead = null;
            byte[] Result = null;
            long Offset;
            int BytesCount;
            SBHashFunction.TElHashFunction HashFunction;
            bool AfterPrefix;
            int PrefixLen, HashAlgorithm;
            byte LengthByte;
            if (Data.ContentIsHash)
            {
                // The whole content is read as one block, with Size cast to int, and returned
                // without hashing.
                SBUtils.__Global.SetLength(ref BytesRead, (int)Data.Size);
                Data.Read(ref BytesRead, 0, BytesRead != null ? BytesRead.Length : 0, 0);
                return BytesRead;
            }
            HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
            if (HashAlgorithm == 32767)
            {
                HashAlgorithm = SBConstants.__Global.GetSigAlgorithmByOID(FPKCS7Signer.DigestAlgorithm);
                if (HashAlgorithm != 32767)
                    HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlgorithm);
            }

            int I, ForI;
            ForI = Data.KnownHashCount - 1;
            I = 0;
            if (I <= ForI)
            {
                ForI++;
                do
                {
                    // Known hashes are matched on the resolved hash algorithm. If the OID resolved
                    // to 32767, a known hash stored under that value could match.
                    if (Data[I].HashAlgorithm == HashAlgorithm)
                    {
                        BytesRead = SBUtils.__Global.CloneArray(Data[I].HashValue);
                        return BytesRead;
                    }
                    I++;
                } while (I != ForI);
            }
            SBUtils.__Global.SetLength(ref BytesRead, 65536);
            try
            {
                if (!Self.DoProgress(Data.Size, 0))
                    Self.RaiseCancelledByUserException();
                if (HashAlgorithm != 32767)
                {
                    HashFunction = new SBHashFunction.TElHashFunction(HashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
                }
                else
                {
                    HashFunction = new SBHashFunction.TElHashFunction(FPKCS7Signer.DigestAlgorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
                }
                try
                {
                    Offset = 0;
                    AfterPrefix = false;
                    while (Offset < Data.Size)
                    {
                        BytesCount = Data.Read(ref BytesRead, 0, BytesRead != null ? BytesRead.Length : 0, Offset);
                        // In Authenticode mode, the first chunk drops its ASN.1 tag and length
                        // bytes before hashing. A length byte up to 128 gives a 2-byte prefix. A
                        // length byte such as 0x82 (130) gives 130-128=2 extra length bytes, so
                        // the prefix is 4. A length byte above 132 gives no prefix. If the prefix
                        // covers the whole first chunk, nothing from that chunk is hashed.
                        if (FAuthenticodeMode && !AfterPrefix)
                        {
                            PrefixLen = 0;
                            if (BytesCount >= 2)
                            {
                                LengthByte = BytesRead[1];
                                if (LengthByte <= 128)
                                    PrefixLen = 2;
                                else
                                {
                                    LengthByte -= 128;
                                    if (LengthByte <= 4)
                                        PrefixLen = LengthByte + 2;
                                }
                            }
                            if (PrefixLen < BytesCount)
                                HashFunction.Update(BytesRead, PrefixLen, BytesCount - PrefixLen);
                            AfterPrefix = true;
                        }
                        else
                        {
                            HashFunction.Update(BytesRead, 0, BytesCount);
                        }
                        Offset += BytesCount;
                        if (!Self.DoProgress(Data.Size, Offset))
                            Self.RaiseCancelledByUserException();
                        // The zero-length check comes after the progress call, so a content whose
                        // Size exceeds the data it can supply raises error 9281 instead of looping
                        // forever.
                        if (BytesCount == 0)
                            throw new EElCMSError(9281, "Unexpected end of data");
                    }
                    Result = HashFunction.Finish();
                }
                finally
                {
                    object TempObject;
                    TempObject = HashFunction;
                    SBUtils.__Global.FreeAndNil(ref TempObject);
                    HashFunction = (SBHashFunction.TElHashFunction)TempObject;
                }
                if (!Self.DoProgress(Data.Size, Data.Size))
                    Self.RaiseCancelledByUserException();
            }
            finally
            {
                // The read buffer is released on every exit from the streaming path. The two early
                // returns above never allocate it.
                SBUtils.__Global.ReleaseArray(ref BytesRead);
            }
            return Result;
        }

        /// <summary>
        /// Feeds a content object into a hash the caller owns, without finishing it. A non-empty
        /// RawContent is hashed whole unless ContentOnly is set. Otherwise Data is streamed in 64
        /// KiB chunks, and a zero-byte read before Size is reached raises error 9281.
        /// </summary>
        protected internal void AddToDigest(SBHashFunction.TElHashFunction HashFunc, TElCMSContent Data, bool ContentOnly)
        {
            byte[] BytesRead = null;
            long Offset;
            int BytesCount;
            byte[] RC;
            RC = Data.RawContent;
            if (RC != null && RC.Length > 0 && !ContentOnly)
            {
                HashFunc.Update(RC, 0, RC != null ? RC.Length : 0);
            }
            else
            {
                try
                {
                    SBUtils.__Global.SetLength(ref BytesRead, 65536);
                    Offset = 0;
                    while (Offset < Data.Size)
                    {
                        BytesCount = Data.Read(ref BytesRead, 0, BytesRead != null ? BytesRead.Length : 0, Offset);
                        HashFunc.Update(BytesRead, 0, BytesCount);
                        Offset += BytesCount;
                        if (BytesCount == 0)
                            throw new EElCMSError(9281, "Unexpected end of data");
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref BytesRead);
                }
            }
        }

        /// <summary>
        /// Sets the signer to version 1 and fills its issuer-and-serial identifier from Cert. It
        /// uses the serial number from GetOriginalSerialNumber and all entries of the certificate's
        /// issuer RDN.
        /// </summary>
        protected internal void AdjustIssuerFields(SBX509.TElX509Certificate Cert)
        {
            FPKCS7Signer.Version = 1;
            FPKCS7Signer.Issuer.SerialNumber = SBX509.__Global.GetOriginalSerialNumber(Cert);
            // Count is set first so every index written below exists. Each entry takes the value
            // and OID, both passed through CloneArray, plus the tag and group.
            FPKCS7Signer.Issuer.Issuer.Count = Cert.IssuerRDN.Count;
            int I, ForI;
            ForI = Cert.IssuerRDN.Count - 1;
            I = 0;
            if (I <= ForI)
            {
                ForI++;
                do
                {
                    FPKCS7Signer.Issuer.Issuer[I] = SBUtils.__Global.CloneArray(Cert.IssuerRDN[I]);
                    FPKCS7Signer.Issuer.Issuer.set_OIDs(I, SBUtils.__Global.CloneArray(Cert.IssuerRDN.get_OIDs(I)));
                    FPKCS7Signer.Issuer.Issuer.set_Tags(I, Cert.IssuerRDN.get_Tags(I));
                    FPKCS7Signer.Issuer.Issuer.set_Groups(I, Cert.IssuerRDN.get_Groups(I));
                    I++;
                } while (I != ForI);
            }
        }
        /// <summary>
        /// Follows FSubject through any chain of nested signatures to the message at its root and
        /// returns that message's signed-data object. The result is null when the message has no
        /// FMessage or when the chain ends at some other type.
        /// </summary>
        protected internal SBPKCS7.IElPKCS7SignedDataCommon GetSignedData()
        {
            object O = FSubject;
            SBPKCS7.IElPKCS7SignedDataCommon Result = null;
            while (true)
            {
                if (O is TElCMSSignature)
                {
                    O = (O as TElCMSSignature).FSubject;
                }
                else if (O is TElSignedAndEnvelopedCMSMessage)
                {
                    // The signed-and-enveloped case is tested before the plain signed message, so
                    // it matches first.
                    if ((O as TElSignedAndEnvelopedCMSMessage).FMessage != null)
                        Result = (O as TElSignedAndEnvelopedCMSMessage).FMessage.SignedAndEnvelopedData;
                    break;
                }
                else if (O is TElSignedCMSMessage)
                {
                    if ((O as TElSignedCMSMessage).FMessage != null)
                        Result = (O as TElSignedCMSMessage).FMessage.SignedData;
                    break;
                }
                else
                    break;
            }

            return Result;
        }
        /// <summary>
        /// Walks FSubject links through nested signatures and timestamps until it reaches a signed
        /// or signed-and-enveloped message. Any other element in the chain raises error 9282.
        /// </summary>
        protected internal TElSignedCMSMessage GetMessage()
        {
            object O = FSubject;
            TElSignedCMSMessage Result = null;
            while (true)
            {
                if (O is TElCMSSignature)
                {
                    O = (O as TElCMSSignature).FSubject;
                }
                else if (O is TElSignedCMSMessage || O is TElSignedAndEnvelopedCMSMessage)
                {
                    Result = O as TElSignedCMSMessage;
                    break;
                }
                else if (O is TElCMSTimestamp)
                {
                    O = (O as TElCMSTimestamp).FSubject;
                }
                else
                    throw new EElCMSError(9282, "Unknown element in signature chain");
            }

            return Result;
        }
    }

}
