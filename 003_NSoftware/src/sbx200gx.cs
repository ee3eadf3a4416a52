// The Usermanager component's core ("UserManager" 606 in the component's licence check), on the
// component-core base sbx200kg. It keeps the accounts as the glue's user-account list (sbx200ap of sbx200hx) and stores
// them through the library's user store (SBUsers.TElUniversalUsers: RC4-protected users file under a password) and one
// user through the universal user's own data blob, as the readable TElUserManagerComponent (other framework) does.
using System.IO;
using SBUsers;

public class sbx200gx : sbx200kg
{
	protected sbx200ap users;
	// false after Users was set to null: saves and single-user loads then refuse; a whole load attaches the list again
	protected bool present;

	public sbx200gx(object A_0, object A_1) : base(A_0, A_1)
	{
		users = new sbx200ap();
		present = true;
	}

	public override void cj()
	{
		object list = users;
		sbx200jo.a(ref list);
		users = (sbx200ap)list;
		base.cj();
	}

	/// <summary>The accounts (null once set to null).</summary>
	public sbx200ap f()
	{
		return present ? users : null;
	}

	/// <summary>Copies the given accounts in (the list stays this core's own); null empties it and marks it absent.</summary>
	public void a(sbx200ap value)
	{
		if ((object)value == (object)users)
		{
			present = true;
			return;
		}
		if (value != null)
		{
			users.c(value);
			present = true;
		}
		else
		{
			users.Clear();
			present = false;
		}
	}

	private void CheckPresent()
	{
		if (!present)
			sbx200jo.b(1048578, "The user list is empty");
	}

	private TElUniversalUsers ToStore()
	{
		TElUniversalUsers store = new TElUniversalUsers(null);
		for (int i = 0; i < users.Count; i++)
			store.AddUser(users.a(i).NativeUser.Clone());
		return store;
	}

	// A load replaces the accounts with copies of the loaded users (looked up by name, as the store keeps them).
	private void FromStore(TElUniversalUsers store)
	{
		for (int i = 0; i < store.Count; i++)
		{
			TElUniversalUser native = store.FindUniversalUser(store[i].Name);
			if (native != null)
			{
				sbx200hx account = new sbx200hx();
				account.a(native);
				users.Add(account);
			}
		}
	}

	private static void Release(ref TElUniversalUsers store)
	{
		object o = store;
		sbx200jo.a(ref o);
		store = (TElUniversalUsers)o;
	}

	private static void Release(ref Stream stream)
	{
		object o = stream;
		sbx200jo.a(ref o);
		stream = (Stream)o;
	}

	/// <summary>Save: all accounts to a users file protected by the password.</summary>
	public void a(string fileName, string password)
	{
		CheckPresent();
		TElUniversalUsers store = ToStore();
		try
		{
			store.Save(fileName, password);
		}
		finally
		{
			Release(ref store);
		}
	}

	/// <summary>SaveToStream: all accounts as a users file protected by the password.</summary>
	public void a(Stream stream, string password)
	{
		CheckPresent();
		TElUniversalUsers store = ToStore();
		try
		{
			store.SaveToStream(stream, password);
		}
		finally
		{
			Release(ref store);
		}
	}

	/// <summary>Load: the accounts of a users file (the current ones are dropped first).</summary>
	public void b(string fileName, string password)
	{
		users.Clear();
		present = true;
		TElUniversalUsers store = new TElUniversalUsers(null);
		try
		{
			store.Load(fileName, password);
			FromStore(store);
		}
		finally
		{
			Release(ref store);
		}
	}

	/// <summary>LoadFromStream: the accounts of a users file read from the stream.</summary>
	public void b(Stream stream, string password)
	{
		users.Clear();
		present = true;
		TElUniversalUsers store = new TElUniversalUsers(null);
		try
		{
			store.LoadFromStream(stream, password);
			FromStore(store);
		}
		finally
		{
			Release(ref store);
		}
	}

	// the data blob of one user (GetData asked once for its size, then filled)
	private byte[] UserData(int index)
	{
		TElUniversalUser native = users.a(index).NativeUser;
		int size = 0;
		byte[] buffer = SBUtils.__Global.EmptyArray();
		native.GetData(ref buffer, ref size);
		SBUtils.__Global.SetLength(ref buffer, size);
		native.GetData(ref buffer, ref size);
		SBUtils.__Global.SetLength(ref buffer, size);
		return buffer;
	}

	private void SetUserData(int index, byte[] data)
	{
		// the account's own user takes the data (the account and its list see the change)
		users.a(index).NativeUser.SetData(data, data != null ? data.Length : 0);
	}

	/// <summary>SaveUser: one account's data blob to a file (made only once the data is there).</summary>
	public void a(int index, string path)
	{
		CheckPresent();
		byte[] data = UserData(index);
		Stream output = sbx200ki.d(path);
		try
		{
			SBStreams.__Global.StreamWrite(output, data);
		}
		finally
		{
			Release(ref output);
		}
	}

	/// <summary>SaveUserToStream: one account's data blob to the caller's stream (left open).</summary>
	public void a(int index, Stream stream)
	{
		CheckPresent();
		SBStreams.__Global.StreamWrite(stream, UserData(index));
	}

	/// <summary>LoadUser: one account's data from a file written by SaveUser.</summary>
	public void b(int index, string path)
	{
		CheckPresent();
		Stream input = sbx200ki.e(path);
		try
		{
			SetUserData(index, SBStreams.__Global.StreamReadAll(input));
		}
		finally
		{
			Release(ref input);
		}
	}

	/// <summary>LoadUserFromStream: one account's data from the rest of the stream.</summary>
	public void b(int index, Stream stream)
	{
		CheckPresent();
		SetUserData(index, SBStreams.__Global.StreamReadAll(stream));
	}
}
