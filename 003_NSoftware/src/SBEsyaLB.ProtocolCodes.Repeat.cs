// === file: ProtocolCodes.cs ===
public class ProtocolCodes
{
	public const int Code0 = 1536;
	public const int Code1 = 1537;
	public const int Code2 = 1538;
	public const int Code3 = 1539;
	public const int Code4 = 1540;
	public const int Code5 = 1541;
	public const int Code6 = 1542;
	public const int Code7 = 1543;
}
