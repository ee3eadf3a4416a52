/*
 * Typed list of sbx200fj items: a() yields a new empty list of this type, b() a new sbx200fj, and
 * the indexer casts what j returns. c tests the source list's type before calling base.c.
 */
using System.Collections;

public class sbx200it : sbx200jp, IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200it();
		return result;
	}

	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fj();
		return result;
	}

	public sbx200fj a(int A_0)
	{
		sbx200fj result = (sbx200fj)j(A_0);
		return result;
	}

	public sbx200it()
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200it))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLLogoutRequests")]
	public sbx200fj this[int A_0]
	{
		get { return a(A_0); }
	}
}
