/*
 * Signs a precomputed hash with RSA PKCS#1 for a DC request. SignHash takes the first certificate
 * in the security parameters' storage that has a private key. It configures an RSA signer for that
 * key, lets OnBeforeSign subscribers adjust the signer, and returns the signature bytes. When
 * certificate inclusion is enabled, it also appends the signing certificate and all the other
 * stored certificates to SigParams. Debug output goes to the global dumper when one is set with a
 * level other than none.
 */
using System;
using SBStringList;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBRDN;
using SBPublicKeyCrypto;
using SBMath;
using SBMessageDigest;
using SBCustomCertStorage;
using SBCRL;
using SBX509;
using SBCertValidation;
using SBHTTPClient;
using SBCertificateAttributes;
using SBCertificateRevocationChecker;
namespace SBDCSec{
public class TElDCClientPKCS1RequestSignatureHandler : TElDCClientRequestSignatureHandler  {
    protected TSBDCBeforePKCS1SignEvent FOnBeforeSign;
    public TElDCClientPKCS1RequestSignatureHandler() : base() {
    }

    public override string GetName() {
        string Result = "";
        Result = "pkcs1";
        return Result;
    }

    /// <summary>
    /// Hash must already be the digest computed with Pars.SecurityParameters.HashAlgorithm. The
    /// signer treats it as a hash and does not hash it again.
    /// </summary>
    public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams) {
        byte[] Result = null;
        int ResultLen = 0;
        TElRSAPublicKeyCrypto Pkc = null;
        SBX509.TElX509Certificate SignCert = null;
        int i = 0;
        if (((SBDumper.__Global.Dumper != null)) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", "Hash:");
        if (((SBDumper.__Global.Dumper != null)) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone))
            SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", Hash, 0, ((Hash != null)) ? ((Hash).Length) : (0));
        // Both a missing storage and a storage without any private-key certificate raise the same
        // error. When several certificates hold keys, the first one in storage order signs.
        if ((Pars.SecurityParameters.CertStorage == null))
            throw new EElDCSigningError("No signing certificate found");
        SignCert = null;
        for (i = 0; i <= Pars.SecurityParameters.CertStorage.Count - 1; i++) {
            if (Pars.SecurityParameters.CertStorage[i].PrivateKeyExists) {
                SignCert = Pars.SecurityParameters.CertStorage[i];
                break;
            }
        } 
        if ((SignCert == null))
            throw new EElDCSigningError("No signing certificate found");
        Pkc = new TElRSAPublicKeyCrypto();
        try {
            Pkc.InputIsHash = true;
            Pkc.HashAlgorithm = Pars.SecurityParameters.HashAlgorithm;
            // With the algorithm prefix enabled, the hash algorithm identifier is wrapped with the
            // hash before RSA signing, as PKCS#1 v1.5 does. The HashAlgorithm set just above
            // therefore has to match the algorithm that produced Hash.
            Pkc.UseAlgorithmPrefix = true;
            Pkc.KeyMaterial = SignCert.KeyMaterial;
            // Subscribers run after the key and options are set, so anything they change on the
            // signer overrides those settings for this signature only.
            if (((FOnBeforeSign != null))) {
                FOnBeforeSign(this, Pkc);
            } 
            // The first call starts with a zero length and a null buffer, so it only reports the
            // size it needs. The buffer is then sized to that, the second call writes the
            // signature, and the final SetLength trims the result to the length actually written.
            ResultLen = 0;
            Pkc.SignDetached(Hash, 0, ((Hash != null)) ? ((Hash).Length) : (0), ref Result, 0, ref ResultLen);
            SBUtils.__Global.SetLength(ref Result, ResultLen);
            Pkc.SignDetached(Hash, 0, ((Hash != null)) ? ((Hash).Length) : (0), ref Result, 0, ref ResultLen);
            SBUtils.__Global.SetLength(ref Result, ResultLen);
            if (Pars.SecurityParameters.IncludeCertificates) {
                // Certificates go into SigParams as "name=value" strings, with the DER bytes
                // turned into text by BinaryToString. Exactly one SigningCertificate entry is
                // added, followed by one OtherCertificate entry for each stored certificate that
                // does not equal the signer.
                SigParams.Add("SigningCertificate=" + SBUtils.__Global.BinaryToString(SignCert.CertificateBinary, 0, SignCert.CertificateSize));
                for (i = 0; i <= Pars.SecurityParameters.CertStorage.Count - 1; i++) {
                    if (!Pars.SecurityParameters.CertStorage[i].Equals(SignCert))
                        SigParams.Add("OtherCertificate=" + SBUtils.__Global.BinaryToString(Pars.SecurityParameters.CertStorage[i].CertificateBinary, 0, Pars.SecurityParameters.CertStorage[i].CertificateSize));
                }
            } 
        }
        finally
        {
            object PkcObj = Pkc;
            SBUtils.__Global.FreeAndNil(ref PkcObj);
            Pkc = null;
        }

        // Logging runs after the signer is freed and reads only SigParams and the result, so a
        // failed signing leaves no result dump.
        if (((SBDumper.__Global.Dumper != null)) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperLevel.dlNone)) {
            if ((SigParams != null)) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", "SigParams: " + SBStrUtils.__Global.IntToStr(SigParams.Count));
                for (i = 0; i <= SigParams.Count - 1; i++) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", SigParams[i]);
                } 
            } 
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", "Result:");
            SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCSec", "TElDCClientPKCS1RequestSignatureHandler", "SignHash", Result, 0, ((Result != null)) ? ((Result).Length) : (0));
        } 
        return Result;
    }
    public event TSBDCBeforePKCS1SignEvent OnBeforeSign
    {
        add
        {
            // Handlers are combined into one multicast delegate, so every subscriber runs in the
            // order it was added.
            FOnBeforeSign = System.Delegate.Combine(FOnBeforeSign, value) as TSBDCBeforePKCS1SignEvent; 
        }
        remove
        {
            FOnBeforeSign = System.Delegate.Remove(FOnBeforeSign, value) as TSBDCBeforePKCS1SignEvent; 
        }
    }

} // TElDCClientPKCS1RequestSignatureHandler

} // SBDCSec.
