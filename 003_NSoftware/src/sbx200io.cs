using System.Collections;

/// <summary>
/// Typed list of SAML authentication queries: new items are sbx200fe (the readable SAMLAuthnQueryInfo of SBSAML.cs), read through the SAMLAuthnQueries indexer;
/// it takes content only from a list of the same type.
/// </summary>
public class sbx200io : sbx200jp, IList
{
	public override sbx200jp a()
	{
		return new sbx200io();
	}

	public override sbx200hl b()
	{
		return new sbx200fe();
	}

	public sbx200fe a(int A_0)
	{
		return (sbx200fe)j(A_0);
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200io))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLAuthnQueries")]
	public sbx200fe this[int A_0]
	{
		get { return a(A_0); }
	}
}
