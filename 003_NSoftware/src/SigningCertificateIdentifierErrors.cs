/// <summary>
/// Error codes for locating or matching a signing certificate, numbered consecutively from 26214401
/// to 26214411. They cover a missing or unfound certificate, bad identifier parts such as issuer,
/// serial number, digest or key identifier, and ambiguous matches.
/// </summary>
public class SigningCertificateIdentifierErrors {
    public const int NoCertificate = 26214401;
    public const int CertificateNotFound = 26214402;
    public const int InvalidIdentifier = 26214403;
    public const int UnsupportedIdentifierType = 26214404;
    public const int InvalidIssuer = 26214405;
    public const int InvalidSerialNumber = 26214406;
    public const int InvalidDigest = 26214407;
    public const int UnsupportedDigest = 26214408;
    public const int InvalidKeyIdentifier = 26214409;
    public const int MissingIssuerName = 26214410;
    public const int AmbiguousCertificate = 26214411;
}
