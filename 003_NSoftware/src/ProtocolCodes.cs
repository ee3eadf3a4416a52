/// <summary>
/// Two integer constants, Code0 equal to 5632 and Code1 equal to 5633.
/// </summary>
public class ProtocolCodes {
    public const int Code0 = 5632;
    public const int Code1 = 5633;
    public ProtocolCodes() {
    }
}
