/// <summary>
/// A resource of the SAML SP server core that the host application supplies ("override"): its URL (a), whether the host
/// has said it has no more data (b), and the data it gave that is not read yet (c).
/// </summary>
public class sbx200s7
{
	public string a;
	public bool b;
	public byte[] c;
}
