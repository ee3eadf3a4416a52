/// <summary>
/// Holds the standard media type strings for OCSP request and response bodies.
/// </summary>
public class OcspContentTypes {
    public const string Request = "application/ocsp-request";
    public const string Response = "application/ocsp-response";
}
