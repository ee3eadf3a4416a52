/// <summary>
/// Integer result codes named for ASiC validation outcomes: one success code and five failure
/// kinds.
/// </summary>
public class sbx200kl
{
    public const int SB_ASICV_OK = 16777217;
    public const int SB_ASICV_NOT_ASICS = 16777218;
    public const int SB_ASICV_INVALID_ASICS = 16777219;
    public const int SB_ASICV_SIGNER_NOT_FOUND = 16777220;
    public const int SB_ASICV_INVALID_SIGNATURE_NAME = 16777221;
    public const int SB_ASICV_INVALID_SIGNATURE_CMS = 16777222;
}
