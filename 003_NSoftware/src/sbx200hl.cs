using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the glue's copyable objects: i() makes an empty object of the same class, j(source) copies the
/// state of another object of that class into this one, ex() gives a copy made of both; cj() (from sbx200s)
/// releases what the object owns.
/// </summary>
public class sbx200hl : sbx200s
{
	/// <summary>A new, empty object of this class; every copyable class provides it.</summary>
	public virtual sbx200hl i()
	{
		sbx200jo.a();
		return null;
	}

	/// <summary>Copies the state of the source into this object.</summary>
	public virtual void j(sbx200hl A_0)
	{
	}

	/// <summary>A copy of this object: a new one of the same class with this one's state.</summary>
	public virtual sbx200hl ex()
	{
		sbx200hl copy = i();
		copy.j(this);
		return copy;
	}
}

/// <summary>Converts one item of a list into the object handed out for it.</summary>
public delegate object sbx200hm(object A_0);

/// <summary>Sorts through a comparer of either kind (an IComparer or a typed IComparer&lt;T&gt;).</summary>
public class sbx200jw : IComparer, IComparer<object>
{
	Comparison<object> compare;

	public void a(IComparer A_0)
	{
		compare = A_0 != null ? new Comparison<object>(A_0.Compare) : null;
	}

	public void a<T>(IComparer<T> A_0)
	{
		compare = A_0 != null ? new Comparison<object>((x, y) => A_0.Compare((T)x, (T)y)) : null;
	}

	public int Compare(object x, object y)
	{
		return compare != null ? compare(x, y) : Comparer.Default.Compare(x, y);
	}
}

/// <summary>Copies of byte arrays (serial numbers, key identifiers) so the object never shares the caller's buffer.</summary>
public static class sbx200jt
{
	public static byte[] a(byte[] A_0)
	{
		return A_0 == null ? new byte[0] : (byte[])A_0.Clone();
	}

	public static byte[] a(byte[] A_0, int A_1, int A_2)
	{
		return sbx200jo.a(A_0, A_1, A_2);
	}
}
