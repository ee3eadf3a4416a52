/*
 * Central European ISO-8859-2 charset on TPlASCII, returning fixed alias, category, description
 * and class-name strings, with a metaclass singleton that reports the type and builds instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_2;

namespace csISO_8859_2
{
public class TPlISO_8859_2 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, before first use of the class, independent of
	/// __Global.Initialize.
	/// </summary>
	static TPlISO_8859_2()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_2.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Nine comma-separated aliases, from iso-8859-2 through the purely numeric 28592.
		string result = "iso-8859-2,csISOLatin2,iso_8859-2,iso_8859-2:1987,iso8859-2,iso-ir-101,l2,latin2,28592";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Central European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Central European (ISO-8859-2)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_2";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_2.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_2.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_2.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_2);
		}

		public override object @new()
		{
			return new TPlISO_8859_2();
		}
	}
}
}
