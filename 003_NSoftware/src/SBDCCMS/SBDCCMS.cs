/*
 * Checks a CMS signature for the server. The signature and hash bytes are copied into memory
 * streams and opened as a signed CMS message, which must hold exactly one signature. The signing
 * certificate is taken from the message or, failing that, from the certificate-needed event. The
 * signature is then validated, and the message's certificates are passed to the
 * certificate-validate event, which must approve them. Each failure is raised as EElDCServerError,
 * and every object created along the way is freed in nested finally blocks.
 */
using System;
using System.IO;
using SBUtils;
using SBCMS;
using SBCustomCertStorage;
using SBStrUtils;
using SBX509;
using SBPKICommon;
using SBDumper;
using SBStringList;
using SBDCServer;

namespace SBDCCMS
{
    /// <summary>
    /// Error type for this handler; each constructor only forwards its arguments unchanged to the
    /// matching EElDCServerError constructor.
    /// </summary>
    internal class EElDCCMSSignOperationHandlerError : EElDCServerError
    {
        public EElDCCMSSignOperationHandlerError(string AMessage) : base(AMessage) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

        public EElDCCMSSignOperationHandlerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }

    /// <summary>
    /// Implements signature operation handler for CMS
    /// </summary>
    public class TElDCServerCMSRequestSignatureHandler : TElDCServerRequestSignatureHandler
    {
        /// <summary>
        /// Holds the combined handlers for OnCertificateValidate; null until a handler is added.
        /// </summary>
        protected TSBDCServerCertificateValidateEvent FOnCertificateValidate;
        protected TSBDCServerCertificateNeededEvent FOnCertificateNeeded;

        /// <summary>
        /// Asks subscribers for the signer's certificate when the message does not carry it;
        /// FreeOnFinish tells the caller whether it must free the returned certificate.
        /// </summary>
        protected void DoCertificateNeeded(ref TElX509Certificate Cert, ref bool FreeOnFinish)
        {
            if (FOnCertificateNeeded != null)
            {
                // Cert and FreeOnFinish are passed by ref, so with several combined handlers each
                // sees the previous handler's values and the last one decides.
                FOnCertificateNeeded(this, null, ref Cert, ref FreeOnFinish);
            }
            else
            {
                // Without a subscriber the outputs are reset, so the caller sees no certificate
                // and frees nothing.
                Cert = null;
                FreeOnFinish = false;
            }
        }

        /// <summary>
        /// Result starts false, so a handler that leaves it untouched rejects the certificate. If
        /// no handler is attached, validation always fails.
        /// </summary>
        protected bool DoCertificateValidate(TElX509Certificate SigningCert, TElMemoryCertStorage OtherCerts)
        {
            bool Result = false;
            if (FOnCertificateValidate != null)
                FOnCertificateValidate(this, SigningCert, OtherCerts, ref Result);
            return Result;
        }

        public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, TElStringList SigParams)
        {
            // Dumps the inputs only when a global dumper exists and its level is not ddlNone; null
            // arrays are dumped with length 0.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS",
                    "TElDCCMSSignOperationHandler", "ValidateSignature", "Signature:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS",
                    "TElDCCMSSignOperationHandler", "ValidateSignature", Signature, 0, Signature != null ? Signature.Length : 0);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS",
                    "TElDCCMSSignOperationHandler", "ValidateSignature", "Hash:");
                SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS",
                    "TElDCCMSSignOperationHandler", "ValidateSignature", Hash, 0, Hash != null ? Hash.Length : 0);
                SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCCMS",
                    "TElDCCMSSignOperationHandler", "ValidateSignature", "HashAlgorithm: " + SBStrUtils.__Global.IntToStr(HashAlgorithm));
            }

            TElSignedCMSMessage Msg = new TElSignedCMSMessage();
            MemoryStream SigStream = new MemoryStream();
            MemoryStream HashStream = new MemoryStream();
            object ToFree;
            try
            {
                try
                {
                    // Null Hash or Signature writes zero bytes instead of failing on Length.
                    HashStream.Write(Hash, 0, Hash != null ? Hash.Length : 0);
                    SigStream.Write(Signature, 0, Signature != null ? Signature.Length : 0);
                    // Both positions are reset to 0 after writing so that Open reads each stream
                    // from its start.
                    HashStream.Position = 0;
                    SigStream.Position = 0;

                    Msg.Open(SigStream, HashStream, 0, 0);

                    // Zero or several signatures are both rejected, which lets the rest of the
                    // method address the single signer as Msg[0].
                    if (Msg.SignatureCount != 1)
                        throw new EElDCServerError("Unsupported signature form");

                    // MCS holds a certificate supplied by the event and is attached to the message
                    // only in that case; when the message already has the certificate, MCS stays
                    // empty and unused.
                    TElMemoryCertStorage MCS = new TElMemoryCertStorage(null);
                    try
                    {
                        TElX509Certificate Cert = Msg[0].FindSigningCertificate();

                        bool CertFOF = false;
                        if (Cert == null)
                        {
                            // CertFOF receives the handler's ownership flag for the returned
                            // certificate.
                            DoCertificateNeeded(ref Cert, ref CertFOF);
                            if (Cert == null)
                                throw new EElDCServerError("Originator's certificate was not found");
                            MCS.Add(Cert, true);
                            // CertStorage is set before Validate below so that validation can find
                            // the externally supplied certificate.
                            Msg.CertStorage = MCS;
                        }

                        try
                        {
                            // Any result other than csvValid is treated as an invalid signature;
                            // the certificate itself is not judged here.
                            TSBCMSSignatureValidity Val = Msg[0].Validate();
                            if (Val != TSBCMSSignatureValidity.csvValid)
                                throw new EElDCServerError("Invalid signature");

                            TElMemoryCertStorage ChainCerts = new TElMemoryCertStorage(null);
                            try
                            {
                                // The message's certificates are collected into a temporary
                                // storage so the event handler sees the chain alongside the
                                // signing certificate.
                                Msg.ExtractAllCertificates(ChainCerts);
                                // Cert is either the certificate found in the message or the one
                                // the event supplied.
                                if (!DoCertificateValidate(Cert, ChainCerts))
                                    throw new EElDCServerError("Failed to validate the originator's certificate");
                            }
                            finally
                            {
                                // ToFree is an object variable because FreeAndNil takes an object
                                // by reference.
                                ToFree = ChainCerts;
                                SBUtils.__Global.FreeAndNil(ref ToFree);
                            }
                        }
                        finally
                        {
                            // The certificate is freed only when the certificate-needed handler
                            // asked for it; a certificate found in the message is not freed here.
                            if (CertFOF)
                            {
                                ToFree = Cert;
                                SBUtils.__Global.FreeAndNil(ref ToFree);
                            }
                        }
                    }
                    finally
                    {
                        ToFree = MCS;
                        SBUtils.__Global.FreeAndNil(ref ToFree);
                    }
                }
                finally
                {
                    // Both streams are freed even if opening or validation threw.
                    ToFree = SigStream;
                    SBUtils.__Global.FreeAndNil(ref ToFree);
                    ToFree = HashStream;
                    SBUtils.__Global.FreeAndNil(ref ToFree);
                }
            }
            finally
            {
                // The message is freed last, after everything that was read from it.
                ToFree = Msg;
                SBUtils.__Global.FreeAndNil(ref ToFree);
            }
        }

        public override string GetName()
        {
            // The name is a constant, so every instance reports the same identifier.
            return "pkcs7";
        }

        /// <summary>
        /// Occurs when a RequestSigner instance needs to validate a certificate
        /// </summary>
        public event TSBDCServerCertificateValidateEvent OnCertificateValidate
        {
            // Handlers are combined rather than replaced, so several can be attached; because
            // Result is passed by ref, the value left by the last handler is the one used.
            add { FOnCertificateValidate = (TSBDCServerCertificateValidateEvent)Delegate.Combine(FOnCertificateValidate, value); }
            remove { FOnCertificateValidate = (TSBDCServerCertificateValidateEvent)Delegate.Remove(FOnCertificateValidate, value); }
        }
        /// <summary>
        /// Occurs, when a RequestSigner instance needs a "someone's" certificate
        /// </summary>
        public event TSBDCServerCertificateNeededEvent OnCertificateNeeded
        {
            // Combined in the same way; the certificate and ownership flag left by the last
            // handler in the chain are what ValidateSignature receives.
            add { FOnCertificateNeeded = (TSBDCServerCertificateNeededEvent)Delegate.Combine(FOnCertificateNeeded, value); }
            remove { FOnCertificateNeeded = (TSBDCServerCertificateNeededEvent)Delegate.Remove(FOnCertificateNeeded, value); }
        }
    }
}
