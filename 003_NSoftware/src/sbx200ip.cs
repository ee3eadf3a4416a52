using System.Collections;

/// <summary>
/// Typed list of SAML authentication requests: new items are sbx200ff (the readable SAMLAuthnRequestInfo of SBSAML.cs), read through the SAMLAuthnRequests indexer;
/// it takes content only from a list of the same type.
/// </summary>
public class sbx200ip : sbx200jp, IList
{
	public override sbx200jp a()
	{
		return new sbx200ip();
	}

	public override sbx200hl b()
	{
		return new sbx200ff();
	}

	public sbx200ff a(int A_0)
	{
		return (sbx200ff)j(A_0);
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200ip))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLAuthnRequests")]
	public sbx200ff this[int A_0]
	{
		get { return a(A_0); }
	}
}
