/*
 * Typed list of sbx200fl items: a() yields a new empty list of this type, b() a new sbx200fl, and
 * the indexer casts what j returns. c tests the source list's type before calling base.c.
 */
using System.Collections;

public class sbx200iv : sbx200jp, IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200iv();
		return result;
	}

	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fl();
		return result;
	}

	public sbx200fl a(int A_0)
	{
		sbx200fl result = (sbx200fl)j(A_0);
		return result;
	}

	public sbx200iv()
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200iv))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLNameIDMappingRequests")]
	public sbx200fl this[int A_0]
	{
		get { return a(A_0); }
	}
}
