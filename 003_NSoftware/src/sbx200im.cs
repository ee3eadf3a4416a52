using System.Collections;

/// <summary>
/// Typed list of SAML assertion-ID requests: new items are sbx200fc (the readable SAMLAssertionIDRequestInfo of SBSAML.cs), read through the SAMLAssertionIDRequests indexer;
/// it takes content only from a list of the same type.
/// </summary>
public class sbx200im : sbx200jp, IList
{
	public override sbx200jp a()
	{
		return new sbx200im();
	}

	public override sbx200hl b()
	{
		return new sbx200fc();
	}

	public sbx200fc a(int A_0)
	{
		return (sbx200fc)j(A_0);
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200im))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLAssertionIDRequests")]
	public sbx200fc this[int A_0]
	{
		get { return a(A_0); }
	}
}
