/*
 * Baltic ISO-8859-13 charset built on TPlASCII, returning fixed alias, category, description and
 * class-name strings, with a metaclass singleton giving the type and fresh instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_13;

namespace csISO_8859_13
{
public class TPlISO_8859_13 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, on first use of the class, even if __Global.Initialize never
	/// runs.
	/// </summary>
	static TPlISO_8859_13()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_13.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Five aliases separated by commas without spaces, including the short forms latin7 and
		// l7.
		string result = "iso-8859-13,iso_8859-13:1998,iso_8859-13,latin7,l7";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Central European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Baltic (ISO-8859-13)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_13";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_13.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_13.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_13.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_13);
		}

		public override object @new()
		{
			return new TPlISO_8859_13();
		}
	}
}
}
