/// <summary>
/// Integer error codes for a validator: invalid parameter, no signature found, validation failed.
/// </summary>
public class OfficeCAdESLTValidatorErrors {
    public const int InvalidParameter = 22020097;
    public const int NoSignatureFound = 22020098;
    public const int ValidationFailed = 22020099;
}
