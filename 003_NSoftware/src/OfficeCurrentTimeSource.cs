/// <summary>
/// Integer codes selecting where the current time comes from: system clock, signing time, timestamp
/// or custom.
/// </summary>
public class OfficeCurrentTimeSource {
    public const int SystemClock = 0;
    public const int SigningTime = 1;
    public const int Timestamp = 2;
    public const int Custom = 3;
}
