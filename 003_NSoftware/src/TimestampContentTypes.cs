/// <summary>
/// Two string constants holding the timestamp query and timestamp response content-type values.
/// </summary>
public class TimestampContentTypes {
    public const string Query = "application/timestamp-query";
    public const string Response = "application/timestamp-response";
    public TimestampContentTypes() {
    }
}
