/*
 * Romanian ISO-8859-16 charset derived from TPlASCII; its overrides return constant alias,
 * category, description and class-name strings, and its metaclass singleton yields the type and
 * new instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_16;

namespace csISO_8859_16
{
public class TPlISO_8859_16 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, on first use of the class, even when __Global.Initialize is
	/// not called.
	/// </summary>
	static TPlISO_8859_16()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_16.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Six aliases separated by commas, with no spaces.
		string result = "iso-8859-16,iso_8859-16:2001,iso_8859-16,latin10,l10,iso-ir-226";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Romanian (ISO-8859-16)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_16";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_16.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_16.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_16.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_16);
		}

		public override object @new()
		{
			return new TPlISO_8859_16();
		}
	}
}
}
