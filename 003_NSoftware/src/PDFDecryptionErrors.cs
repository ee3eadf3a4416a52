/// <summary>
/// Integer error codes for PDF encryption and decryption failures, numbered consecutively from
/// 24117249. Besides decryption faults they include the NotEncrypted and AlreadyEncrypted states.
/// </summary>
public class PDFDecryptionErrors {
    public const int UnsupportedEncryption = 24117249;
    public const int InvalidPassword = 24117250;
    public const int InvalidCertificate = 24117251;
    public const int NoDecryptionCertificate = 24117252;
    public const int UnsupportedAlgorithm = 24117253;
    public const int InvalidKeyLength = 24117254;
    public const int CorruptedData = 24117255;
    public const int NotEncrypted = 24117256;
    public const int AlreadyEncrypted = 24117257;
    public const int DecryptionFailed = 24117258;
}
