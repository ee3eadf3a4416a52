/// <summary>
/// Integer codes named for ASiC certificate validation: one success and three failures.
/// </summary>
public class sbx200km
{
    public const int SB_ASICCV_OK = 8192;
    public const int SB_ASICCV_NOT_ASICS = 8193;
    public const int SB_ASICCV_INVALID_ASICS = 8194;
    public const int SB_ASICCV_SIGNER_CERT_NOT_FOUND = 8195;
}
