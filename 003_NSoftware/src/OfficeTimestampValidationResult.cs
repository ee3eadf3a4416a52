/// <summary>
/// Timestamp validation outcomes numbered 4608 to 4612: valid, invalid, unverified, missing and
/// failed.
/// </summary>
public class OfficeTimestampValidationResult {
    public const int Valid = 4608;
    public const int Invalid = 4609;
    public const int Unverified = 4610;
    public const int Missing = 4611;
    public const int Failed = 4612;
}
