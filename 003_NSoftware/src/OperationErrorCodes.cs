/// <summary>
/// Nine consecutive integer constants, Code1 through Code9, numbered 39845889 to 39845897, so each
/// CodeN equals 39845888 plus N.
/// </summary>
public class OperationErrorCodes {
    public const int Code1 = 39845889;
    public const int Code2 = 39845890;
    public const int Code3 = 39845891;
    public const int Code4 = 39845892;
    public const int Code5 = 39845893;
    public const int Code6 = 39845894;
    public const int Code7 = 39845895;
    public const int Code8 = 39845896;
    public const int Code9 = 39845897;
    public OperationErrorCodes() {
    }
}
