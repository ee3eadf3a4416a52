using System;
using SBUserStorage;

/// <summary>
/// Change notification of the user-account list: sender, index (-1 when the change is named by user or covers the
/// whole list), user name ("" unless named) and the kind of change (0 whole list, 1 added/inserted at index,
/// 2 removed by name, 3 account changed, named).
/// </summary>
public delegate void sbx200ov(object sender, int index, string name, int kind);

/// <summary>
/// The glue's user-account list ("UserAccountList" of sbx200hx items). Each account it holds is owned by it (the
/// account's <c>eby</c>), so the account asks it whether a rename is allowed (CanChangeName) and reports its own
/// changes through it (kind 3). With UniqueUsernames set, adding or inserting an account whose name (case-insensitive)
/// is already present raises 1048580 and leaves the list unchanged. OnChanged fires only while UseChangedEvent is set.
/// </summary>
[sbx200jf("UserAccountList", "UserAccount")]
public class sbx200ap : sbx200jp, System.Collections.IList
{
	protected internal bool useChangedEvent;
	protected internal bool uniqueUsernames;
	protected internal bool canChangeName;
	/// <summary>The OnChanged handlers (the accounts invoke them directly).</summary>
	protected internal new sbx200ov d;

	public sbx200ap()
	{
		useChangedEvent = false;
		uniqueUsernames = false;
		canChangeName = true;
	}

	public override sbx200jp a()
	{
		sbx200jp list = new sbx200ap();
		return list;
	}

	public override sbx200hl b()
	{
		sbx200hl item = new sbx200hx();
		return item;
	}

	public override void cj()
	{
		base.cj();
	}

	public override void c(sbx200jp source)
	{
		if (!(source is sbx200ap))
		{
			sbx200jo.c();
		}
		base.c(source);
	}

	public sbx200hx a(int index)
	{
		sbx200hx account = (sbx200hx) j(index);
		return account;
	}

	/// <summary>Index of the account with this user name (case-insensitive), -1 if none.</summary>
	public int a(string username)
	{
		int last = akn.Count - 1;
		for (int index = 0; index <= last; index++)
		{
			if (SBStrUtils.__Global.StringEquals(a(index).Username, username, true))
			{
				return index;
			}
		}
		return -1;
	}

	private void Fire(int index, string name, int kind)
	{
		if (useChangedEvent && d != null)
		{
			d(this, index, name, kind);
		}
	}

	private void CheckUnique(object item)
	{
		if (!uniqueUsernames || !(item is sbx200hx))
		{
			return;
		}
		string name = (item as sbx200hx).Username;
		int last = akn.Count - 1;
		for (int index = 0; index <= last; index++)
		{
			if (SBStrUtils.__Global.StringEquals(name, a(index).Username, true))
			{
				sbx200jo.b(1048580, "The user with this name already exists");
			}
		}
	}

	private void Own(int index)
	{
		sbx200hx account = akn[index] as sbx200hx;
		if (account != null)
		{
			account.eby = this;
		}
	}

	// after Assign: the copied accounts now belong to this list
	protected internal override void k(sbx200jp source)
	{
		int last = akn.Count - 1;
		for (int index = 0; index <= last; index++)
		{
			Own(index);
		}
		Fire(-1, "", 0);
	}

	// after Clear
	protected internal override void l()
	{
		Fire(-1, "", 0);
	}

	// before Add
	protected internal override void e(object item)
	{
		CheckUnique(item);
	}

	// after Add
	protected internal override void f(int index, object item)
	{
		Own(index);
		Fire(index, "", 1);
	}

	// before Insert
	protected internal override void m(int index, object item)
	{
		CheckUnique(item);
	}

	// after Insert
	protected internal override void n(int index, object item)
	{
		Own(index);
		Fire(index, "", 1);
	}

	// before Remove (by reference): reported while the account is still there
	protected internal override void g(object item)
	{
		if (useChangedEvent && item is sbx200hx)
		{
			Fire(-1, (item as sbx200hx).Username, 2);
		}
	}

	// before RemoveAt
	protected internal override void h(int index)
	{
		if (useChangedEvent)
		{
			Fire(-1, a(index).Username, 2);
		}
	}

	[System.Runtime.CompilerServices.IndexerName("UserAccounts")]
	public sbx200hx this[int index]
	{
		get
		{
			return a(index);
		}
	}

	public bool UseChangedEvent
	{
		get { return useChangedEvent; }
		set { useChangedEvent = value; }
	}

	public bool UniqueUsernames
	{
		get { return uniqueUsernames; }
		set { uniqueUsernames = value; }
	}

	public bool CanChangeName
	{
		get { return canChangeName; }
		set { canChangeName = value; }
	}

	public event sbx200ov OnChanged
	{
		add { d = (sbx200ov) Delegate.Combine(d, value); }
		remove { d = (sbx200ov) Delegate.Remove(d, value); }
	}
}
