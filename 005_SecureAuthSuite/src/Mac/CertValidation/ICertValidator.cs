namespace Secure.Auth.Suite.Mac.CertValidation
{
    public enum RevocationFlags
    {
        None,
        CRL,
        OCSP,
        CRLOCSP,
        CheckAll
    }

    public interface ICertValidator
    {
        string GetLastError();
        bool CheckRevocation(RevocationFlags revocationFlag);
        bool ValidateChain();
        bool ValidateExpiry(int offset);
        bool ValidateSMIME(string email);
    }
}
