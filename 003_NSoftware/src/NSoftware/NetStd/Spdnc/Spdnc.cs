using System;

namespace Nsoftware.NetStd.Spdnc
{
	/// <summary>
	/// Base of the plain data structs of this namespace (ListEntry): Reset and Assign, overridden by each struct.
	/// The base holds no data of its own.
	/// </summary>
	public abstract class BaseBlock
	{
		protected BaseBlock()
		{
		}

		/// <summary>Sets the struct back to its defaults (the base has none).</summary>
		public virtual void Reset()
		{
		}

		/// <summary>Copies the fields of another struct of the same kind.</summary>
		public abstract void Assign(BaseBlock sourceObject);
	}

	/// <summary>Struct name, class id and dependencies of a data struct: the glue's struct attribute sbx200jd.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SBStructAttribute : nsoftware.async.ZalreNo.sbx200jd
	{
		public SBStructAttribute(string name, int id, string etc) : base(name, id, etc)
		{
		}
	}

	/// <summary>The enum alias of a property: the glue's sbx200jl.</summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue)]
	public sealed class SBArrayMapAttribute : nsoftware.async.ZalreNo.sbx200jl
	{
		public SBArrayMapAttribute(string enumAlias) : base(enumAlias)
		{
		}
	}

	/// <summary>Date text of the structs: ISO 8601, "" for the empty time (as the glue's FTP entry sbx200bw keeps it).</summary>
	public static class DateConverter
	{
		public static string DateToString(DateTime date)
		{
			return sbx200jo.d(date);
		}
	}
}
