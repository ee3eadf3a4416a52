/*
 * Thai ISO-8859-11 charset over TPlASCII, returning constant alias, category, description and
 * class-name strings, with a nested metaclass singleton that yields the type and creates
 * instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_11;

namespace csISO_8859_11
{
public class TPlISO_8859_11 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, before the class is first used, apart from any call to
	/// __Global.Initialize.
	/// </summary>
	static TPlISO_8859_11()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_11.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Holds one alias, so no comma appears.
		string result = "iso-8859-11";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South-West Asian";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Thai (ISO-8859-11/TIS-620)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_11";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_11.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_11.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_11.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_11);
		}

		public override object @new()
		{
			return new TPlISO_8859_11();
		}
	}
}
}
