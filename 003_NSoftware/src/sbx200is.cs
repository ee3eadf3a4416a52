/*
 * Typed list of sbx200fi items: a() yields a new empty list of this type, b() a new sbx200fi, and
 * the indexer casts what j returns. c tests the source list's type before calling base.c.
 */
using System.Collections;

public class sbx200is : sbx200jp, IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200is();
		return result;
	}

	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fi();
		return result;
	}

	public sbx200fi a(int A_0)
	{
		sbx200fi result = (sbx200fi)j(A_0);
		return result;
	}

	public sbx200is()
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200is))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLAuthzDecisionQueries")]
	public sbx200fi this[int A_0]
	{
		get { return a(A_0); }
	}
}
