/*
 * Holds settings for signing requests and signs a request hash through a pluggable handler.
 * TElDCParameters owns a TElDCSecurityParameters, which owns a built-in PKCS1 handler and can also
 * hold a handler supplied by the caller. GetAppropriateSignatureHandler returns the caller's
 * handler when one is set and the built-in one otherwise. The PSK handler turns a hash into a
 * salted HMAC chain keyed by its secret. It takes the hash algorithm from the parameters it is
 * given and records the salt and key ID in the signature parameter list.
 */
using SBBaseClasses;
using SBDC;
using SBRDN;
using SBStringList;
using SBHashFunction;
using SBCryptoProv;
using SBCustomCertStorage;

namespace SBDCSec
{
    /// <summary>
    /// The objects behind the read-only properties Parameters, SecurityParameters and
    /// SigningCertInfo are created in the constructor and freed in Destroy. Configure them in
    /// place, and do not keep references to them after Destroy.
    /// </summary>
    public class TElDCParameters : TSBDisposableBase
    {
        protected internal TSBDCAsyncSignMethod FAsyncSignMethod;
        protected internal TElRelativeDistinguishedName FParameters;
        protected internal TElDCSecurityParameters FSecurityParameters;
        protected internal TElRelativeDistinguishedName FSigningCertInfo;
        protected internal TSBDCRequestedCertificatesOption FRequestedCertificates;
        protected internal int FPublicKeyAlgorithm;
        protected internal string FDocumentID;

        public TElDCParameters() : base()
        {
            FParameters = new TElRelativeDistinguishedName();
            FAsyncSignMethod = TSBDCAsyncSignMethod.asmPKCS1;
            FSecurityParameters = new TElDCSecurityParameters();
            FSigningCertInfo = new TElRelativeDistinguishedName();
            FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
            FPublicKeyAlgorithm = 32767;
            FDocumentID = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            // Each field is copied into an object variable because FreeAndNil takes an object by
            // ref. The result is then written back, so the field holds whatever FreeAndNil leaves
            // there.
            object tmpFParameters = FParameters;
            SBUtils.__Global.FreeAndNil(ref tmpFParameters);
            FParameters = (TElRelativeDistinguishedName)tmpFParameters;
            object tmpFSecurityParameters = FSecurityParameters;
            SBUtils.__Global.FreeAndNil(ref tmpFSecurityParameters);
            FSecurityParameters = (TElDCSecurityParameters)tmpFSecurityParameters;
            object tmpFSigningCertInfo = FSigningCertInfo;
            SBUtils.__Global.FreeAndNil(ref tmpFSigningCertInfo);
            FSigningCertInfo = (TElRelativeDistinguishedName)tmpFSigningCertInfo;
            base.Destroy();
        }

        public TSBDCAsyncSignMethod AsyncSignMethod { get => FAsyncSignMethod; set => FAsyncSignMethod = value; }

        public TElRelativeDistinguishedName SigningCertInfo { get => FSigningCertInfo; }

        public TSBDCRequestedCertificatesOption RequestedCertificates { get => FRequestedCertificates; set => FRequestedCertificates = value; }

        public TElRelativeDistinguishedName Parameters { get => FParameters; }

        public TElDCSecurityParameters SecurityParameters { get => FSecurityParameters; }

        public int PublicKeyAlgorithm { get => FPublicKeyAlgorithm; set => FPublicKeyAlgorithm = value; }

        public string DocumentID { get => FDocumentID; set => FDocumentID = value; }
    }

    /// <summary>
    /// Signs with a pre-shared secret rather than a key pair. KeyID and KeySecret must both be
    /// non-empty before SignHash is called.
    /// </summary>
    public class TElDCClientPSKRequestSignatureHandler : TElDCClientRequestSignatureHandler
    {
        protected string FKeyID;
        protected string FKeySecret;
        public TElDCClientPSKRequestSignatureHandler() : base()
        {
        }

        public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
        {
            TElHMACKeyMaterial HMACMaterial;
            TElHashFunction Hasher; 
            string Key;
            int Algorithm;
            int i;
            byte[] Result;
            byte[] Salt = default;

            // KeyID is checked before any salt or key material is produced. KeySecret is checked
            // later, inside the try, so a failure there still frees the HMAC key material.
            if (FKeyID == null || FKeyID.Length == 0)
            {
                throw new EElDCSigningError("Empty PSK KeyID is not allowed");
            }
            // A fresh 16-byte random salt is drawn on every call, so signing the same hash twice
            // gives different results.
            SBUtils.__Global.SetLength(ref Salt, 16);
            SBRandom.__Global.SBRndGenerate(Salt, 0, Salt != null ? Salt.Length : 0);
            HMACMaterial = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
            try
            {
                Key = FKeySecret;
                if (Key == null || Key.Length == 0)
                {
                    throw new EElDCSigningError("Empty PSK KeySecret is not allowed");
                }
                // The HMAC key is the secret string passed through BytesOfString. The HMAC
                // algorithm is derived from Pars.SecurityParameters.HashAlgorithm, so Pars must
                // not be null.
                HMACMaterial.Key = SBUtils.__Global.BytesOfString(Key);
                Algorithm = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(Pars.SecurityParameters.HashAlgorithm);
                Result = SBUtils.__Global.CloneArray(Hash);
                // Runs exactly 1024 rounds (i from 0 to 1023), starting from the input hash. Each
                // round computes the HMAC of the salt followed by the previous result, so the
                // output has the HMAC's length rather than the input hash's length.
                for (i = 0; i <= 1023; i++)
                {
                    // A new hasher is created and freed in every round, while all 1024 rounds
                    // share the same key material.
                    Hasher = new TElHashFunction(Algorithm, HMACMaterial);
                    try
                    {
                        Hasher.Update(Salt, 0, Salt != null ? Salt.Length : 0);
                        Hasher.Update(Result, 0, Result != null ? Result.Length : 0);
                        Result = Hasher.Finish();
                    }
                    finally
                    {
                        object tmpHasher = Hasher;
                        SBUtils.__Global.FreeAndNil(ref tmpHasher);
                        Hasher = (TElHashFunction)tmpHasher;
                    }

                }

            }
            finally
            {
                object tmpHMACMaterial = HMACMaterial;
                SBUtils.__Global.FreeAndNil(ref tmpHMACMaterial);
                HMACMaterial = (TElHMACKeyMaterial)tmpHMACMaterial;
            }
            // The salt and KeyID are appended as name=value strings only after the chain
            // completes, so an exception thrown earlier leaves SigParams untouched.
            SigParams.Add("Salt=" + SBUtils.__Global.BinaryToString(Salt, 0, Salt != null ? Salt.Length : 0));
            SigParams.Add("KeyID=" + FKeyID);
            return Result;
        }

        public override string GetName()
        {
            string Result = "psk";
            return Result;
        }


        public string KeyID { get => FKeyID; set => FKeyID = value; }

        public string KeySecret { get => FKeySecret; set => FKeySecret = value; }
    }

    /// <summary>
    /// Both SignHash and GetName throw EElDCSigningError here, so any handler meant for real use
    /// must override both.
    /// </summary>
    public class TElDCClientRequestSignatureHandler : TSBDisposableBase
    {
        public virtual byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
        {
            throw new EElDCSigningError("Unsupported operation");
        }

        public virtual string GetName()
        {
            throw new EElDCSigningError("Unsupported operation");
        }

        public TElDCClientRequestSignatureHandler() : base()
        {
        }
    }

    /// <summary>
    /// Only the built-in PKCS1 handler is created and freed by this class. The caller assigns
    /// SignatureHandler and CertStorage, and Destroy does not free either of them.
    /// </summary>
    public class TElDCSecurityParameters : TSBDisposableBase
    {
        protected internal bool FUseAuthenticatedRequests;
        protected internal TElDCClientRequestSignatureHandler FSignatureHandler;
        protected internal TElDCClientPKCS1RequestSignatureHandler FInternalSignatureHandler;
        protected internal int FHashAlgorithm;
        protected internal TElMemoryCertStorage FCertStorage;
        protected internal bool FIncludeCertificates;
        public TElDCSecurityParameters() : base()
        {
            FInternalSignatureHandler = new TElDCClientPKCS1RequestSignatureHandler();
            FUseAuthenticatedRequests = false;
            FHashAlgorithm = 28932;
            FIncludeCertificates = true;
        }

        public override void Destroy()
        {
            object tmpFInternalSignatureHandler = FInternalSignatureHandler;
            SBUtils.__Global.FreeAndNil(ref tmpFInternalSignatureHandler);
            FInternalSignatureHandler = (TElDCClientPKCS1RequestSignatureHandler)tmpFInternalSignatureHandler;
            base.Destroy();
        }

        /// <summary>
        /// Returns the caller's SignatureHandler when one is assigned and the built-in PKCS1
        /// handler otherwise. Setting SignatureHandler back to null brings the built-in handler
        /// back into use.
        /// </summary>
        public TElDCClientRequestSignatureHandler GetAppropriateSignatureHandler()
        {
            TElDCClientRequestSignatureHandler Result;
            if (FSignatureHandler != null)
            {
                Result = FSignatureHandler;
            }
            else
            {
                Result = FInternalSignatureHandler;
            }

            return Result;
        }


        public bool UseAuthenticatedRequests { get => FUseAuthenticatedRequests; set => FUseAuthenticatedRequests = value; }

        public TElDCClientRequestSignatureHandler SignatureHandler { get => FSignatureHandler; set => FSignatureHandler = value; }

        public int HashAlgorithm { get => FHashAlgorithm; set => FHashAlgorithm = value; }

        public TElMemoryCertStorage CertStorage { get => FCertStorage; set => FCertStorage = value; }

        public bool IncludeCertificates { get => FIncludeCertificates; set => FIncludeCertificates = value; }
    }
}
