/*
 * Western European ISO-8859-15 charset over TPlASCII, returning fixed alias, category, description
 * and class-name strings, plus a metaclass singleton for the type and new instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_15;

namespace csISO_8859_15
{
public class TPlISO_8859_15 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, when the class is first used, apart from __Global.Initialize.
	/// </summary>
	static TPlISO_8859_15()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_15.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Six comma-separated aliases; latin9 and Latin-9 both appear, differing in case and
		// hyphen.
		string result = "iso-8859-15,iso_8859-15:1998,iso_8859-15,latin9,l9,Latin-9";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Western European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Western European (ISO-8859-15)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_15";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_15.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_15.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_15.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_15);
		}

		public override object @new()
		{
			return new TPlISO_8859_15();
		}
	}
}
}
