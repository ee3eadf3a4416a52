/*
 * ISO-8859-10 charset derived from TPlASCII; its overrides return constant alias, category,
 * description and class-name strings, and its metaclass singleton hands out the Type and new
 * instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_10;

namespace csISO_8859_10
{
public class TPlISO_8859_10 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass when the class is first used, which can happen without
	/// __Global.Initialize being called.
	/// </summary>
	static TPlISO_8859_10()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_10.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Seven names separated by commas, with no spaces.
		string result = "iso-8859-10,iso_8859-10:1992,iso_8859-10,latin6,l6,csISOLatin6,iso-ir-157";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Central European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Nordic (ISO-8859-10)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_10";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_10.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_10.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_10.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_10);
		}

		public override object @new()
		{
			return new TPlISO_8859_10();
		}
	}
}
}
