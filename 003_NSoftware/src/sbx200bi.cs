/// <summary>The glue's list of crypto key objects ("CryptoKeyList" of "CryptoKey"): the key storage core's Keys and SelectedKeys.</summary>
[sbx200jf("CryptoKeyList", "CryptoKey")]
public class sbx200bi : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		return new sbx200bi();
	}

	public override sbx200hl b()
	{
		return new sbx200bf();
	}

	public sbx200bf a(int A_0)
	{
		return (sbx200bf)j(A_0);
	}

	public sbx200bi()
	{
	}

	/// <summary>Copies only from another key list; any other list type is refused.</summary>
	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200bi))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}
}
