using System.Collections;

/// <summary>
/// Typed list of SAML artifacts: new items are sbx200fb (the readable SAMLArtifactInfo of SBSAML.cs), read through the SAMLArtifacts indexer;
/// it takes content only from a list of the same type.
/// </summary>
public class sbx200il : sbx200jp, IList
{
	public override sbx200jp a()
	{
		return new sbx200il();
	}

	public override sbx200hl b()
	{
		return new sbx200fb();
	}

	public sbx200fb a(int A_0)
	{
		return (sbx200fb)j(A_0);
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200il))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLArtifacts")]
	public sbx200fb this[int A_0]
	{
		get { return a(A_0); }
	}
}
