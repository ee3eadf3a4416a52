/// <summary>The XAdES verifier core keeps the component's Profile setting (as the SOAP verifier core sbx200gj does).</summary>
public partial class sbx200hd
{
	private string _profile = "";

	public string get_Profile()
	{
		return _profile;
	}

	public void set_Profile(string value)
	{
		_profile = value;
	}
}
