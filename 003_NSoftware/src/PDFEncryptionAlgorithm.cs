/// <summary>
/// PDF encryption algorithm codes numbered 4352 to 4359, covering RC4, AES variants, identity,
/// custom and unknown.
/// </summary>
public class PDFEncryptionAlgorithm {
    public const int Rc4Bit40 = 4352;
    public const int Rc4Bit128 = 4353;
    public const int Aes128 = 4354;
    public const int Aes256 = 4355;
    public const int Aes256Revision6 = 4356;
    public const int Identity = 4357;
    public const int Custom = 4358;
    public const int Unknown = 4359;
}
