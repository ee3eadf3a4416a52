/*
 * Typed list of sbx200fk items: a() yields a new empty list of this type, b() a new sbx200fk, and
 * the indexer casts what j returns. c tests the source list's type before calling base.c.
 */
using System.Collections;

public class sbx200iu : sbx200jp, IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200iu();
		return result;
	}

	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fk();
		return result;
	}

	public sbx200fk a(int A_0)
	{
		sbx200fk result = (sbx200fk)j(A_0);
		return result;
	}

	public sbx200iu()
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200iu))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLManageNameIDRequests")]
	public sbx200fk this[int A_0]
	{
		get { return a(A_0); }
	}
}
