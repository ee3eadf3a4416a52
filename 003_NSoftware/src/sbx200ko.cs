/// <summary>
/// Integer values 0 to 3 naming ASiC signature types, with 3 meaning unknown.
/// </summary>
[ sbx200jk("ASiCSignatureType") ]
public class sbx200ko {
    public const int SB_ASICT_BASIC           = 0;
    public const int SB_ASICT_WITH_TIMESTAMP  = 1;
    public const int SB_ASICT_WITH_ARCHIVE_TS = 2;
    public const int SB_ASICT_UNKNOWN         = 3;
}
