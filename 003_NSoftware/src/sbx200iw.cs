/*
 * Typed list of sbx200fm items: a() yields a new empty list of this type, b() a new sbx200fm, and
 * the indexer casts what j returns. c tests the source list's type before calling base.c.
 */
using System.Collections;

public class sbx200iw : sbx200jp, IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200iw();
		return result;
	}

	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fm();
		return result;
	}

	public sbx200fm a(int A_0)
	{
		sbx200fm result = (sbx200fm)j(A_0);
		return result;
	}

	public sbx200iw()
	{
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp A_0)
	{
		if (!(A_0 is sbx200iw))
		{
			sbx200jo.c();
		}
		base.c(A_0);
	}

	[System.Runtime.CompilerServices.IndexerName("SAMLAssertionInfos")]
	public sbx200fm this[int A_0]
	{
		get { return a(A_0); }
	}
}
