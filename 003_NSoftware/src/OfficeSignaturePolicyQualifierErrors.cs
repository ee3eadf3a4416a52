/// <summary>
/// Error code for a signature policy qualifier whose type is unsupported.
/// </summary>
public class OfficeSignaturePolicyQualifierErrors {
    public const int UnsupportedQualifierType = 25165825;
}
