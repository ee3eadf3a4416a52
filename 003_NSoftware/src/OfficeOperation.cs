/// <summary>
/// Integer codes for Office operations, numbered consecutively from 2048 for Load through 2054 for
/// Timestamp.
/// </summary>
public class OfficeOperation {
    public const int Load = 2048;
    public const int Save = 2049;
    public const int Sign = 2050;
    public const int Verify = 2051;
    public const int Encrypt = 2052;
    public const int Decrypt = 2053;
    public const int Timestamp = 2054;
}
