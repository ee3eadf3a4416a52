/*
 * Baltic ISO-8859-4 charset over TPlASCII, returning fixed alias, category, description and
 * class-name strings, plus a metaclass singleton that reports the type and builds instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_4;

namespace csISO_8859_4
{
public class TPlISO_8859_4 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, on first use of the class, apart from __Global.Initialize.
	/// </summary>
	static TPlISO_8859_4()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_4.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Eight comma-separated aliases, ending with the number 28594.
		string result = "iso-8859-4,csISOLatin4,ISO_8859-4,ISO_8859-4:1988,iso-ir-110,l4,latin4,28594";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Central European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Baltic (ISO-8859-4)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_4";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_4.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_4.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_4.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_4);
		}

		public override object @new()
		{
			return new TPlISO_8859_4();
		}
	}
}
}
