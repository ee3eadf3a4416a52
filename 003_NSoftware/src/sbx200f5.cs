/*
 * Typed list of sbx200f0 items tagged SSHKeyList/SSHKey: a creates an empty list, b creates an
 * empty item, and the Keys indexer casts the base j(index) result to sbx200f0.
 */
using System.Collections.Generic;
using System.Collections;

[sbx200jf("SSHKeyList", "SSHKey")]
public class sbx200f5 : sbx200jp, IList
{
    public override sbx200jp a()
	{
		sbx200jp result = (sbx200jp)(new sbx200f5());
		return result;
	}

    public override sbx200hl b()
	{
		sbx200hl result = (sbx200hl)(new sbx200f0());
		return result;
	}

    public sbx200f0 a(int index)
	{
		sbx200f0 result = (sbx200f0)this.j(index);
		return result;
	}

    [System.Runtime.CompilerServices.IndexerName("Keys")]
    public sbx200f0 this[int index]
    {
        get { return this.a(index); }
    }

    public sbx200f5()
    {
    }

    public override void cj()
    {
        base.cj();
    }

    /// <summary>
    /// A source that is not a sbx200f5 goes to sbx200jo.c() before base.c handles it.
    /// </summary>
    public override void c(sbx200jp source)
	{
	    if ((source as sbx200f5) == null)
		    sbx200jo.c();
		base.c(source);
	}
}
