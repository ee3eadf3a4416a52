/// <summary>
/// Seven list classes derive from sbx200jp and implement IList, each tied to one item type. Each
/// overrides a() to return a new empty list of its own class and b() to return a new item of its
/// own type, so code holding only an sbx200jp can create a matching list or item. Six of them
/// override c(list) to call sbx200jo.c() when the argument is not their own class, then pass it to
/// base.c. The first three add a typed a(int) and a read-only indexer over the base j(index).
/// </summary>
public class sbx200iz : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200iz();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fp();
		return result;
	}
	public sbx200fp a(int index)
	{
		sbx200iz self = this;
		// The cast relies on each stored item being an sbx200fp, the type b() creates; any other
		// item type makes it throw InvalidCastException.
		sbx200fp result = (sbx200fp)self.j(index);
		return result;
	}
	public sbx200iz()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		// The 'is' test also accepts subclasses of sbx200iz; any other sbx200jp reaches
		// sbx200jo.c() before base.c is called.
		if (!(list is sbx200iz))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
	/// <summary>
	/// IndexerName changes the indexer's metadata name from Item to POSTBindings, which is what
	/// languages without indexers see; the getter only forwards to a(index).
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("POSTBindings")]
	public sbx200fp this[int index]
	{
		get
		{
			sbx200iz self = this;
			return self.a(index);
		}
	}
}
public class sbx200i0 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i0();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fq();
		return result;
	}
	public sbx200fq a(int index)
	{
		sbx200i0 self = this;
		sbx200fq result = (sbx200fq)self.j(index);
		return result;
	}
	public sbx200i0()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i0))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
	/// <summary>
	/// Same pattern as above, with RedirectBindings as the indexer name and sbx200fq as the item
	/// type.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("RedirectBindings")]
	public sbx200fq this[int index]
	{
		get
		{
			sbx200i0 self = this;
			return self.a(index);
		}
	}
}
public class sbx200i1 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i1();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fr();
		return result;
	}
	public sbx200fr a(int index)
	{
		sbx200i1 self = this;
		sbx200fr result = (sbx200fr)self.j(index);
		return result;
	}
	public sbx200i1()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i1))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
	[System.Runtime.CompilerServices.IndexerName("SAMLResponses")]
	public sbx200fr this[int index]
	{
		get
		{
			sbx200i1 self = this;
			return self.a(index);
		}
	}
}
/// <summary>
/// From here on the classes have no typed a(int) or indexer, so items are reached only through base
/// or IList members.
/// </summary>
[sbx200jf("SSHInfoList", "SSHInfo")]
public class sbx200i2 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i2();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fy();
		return result;
	}
	public sbx200i2()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i2))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
}
[sbx200jf("SFTPListEntryList", "SFTPList")]
public class sbx200i3 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i3();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200fz();
		return result;
	}
	public sbx200i3()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i3))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
}
[sbx200jf("SSHSettingsList", "SSHSettings")]
public class sbx200i4 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i4();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200f1();
		return result;
	}
	public sbx200i4()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i4))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
}
public class sbx200i5 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i5();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200f4();
		return result;
	}
	public sbx200i5()
	{
	}
	public override void cj()
	{
		base.cj();
	}
	public override void c(sbx200jp list)
	{
		if (!(list is sbx200i5))
		{
			sbx200jo.c();
		}
		base.c(list);
	}
}
/// <summary>
/// Unlike the other classes, sbx200i6 does not override c, so base.c receives any sbx200jp with no
/// class check first.
/// </summary>
public class sbx200i6 : sbx200jp, System.Collections.IList
{
	public override sbx200jp a()
	{
		sbx200jp result = new sbx200i6();
		return result;
	}
	public override sbx200hl b()
	{
		sbx200hl result = new sbx200f8();
		return result;
	}
	public sbx200i6()
	{
	}
	public override void cj()
	{
		base.cj();
	}
}
