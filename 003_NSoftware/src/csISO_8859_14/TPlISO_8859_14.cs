/*
 * Celtic ISO-8859-14 charset on TPlASCII; each override returns a constant string, and the
 * metaclass singleton gives the concrete type and new instances to code holding only the
 * metaclass.
 */
using System;
using SBChSConvBase;
using csISO_8859_14;

namespace csISO_8859_14
{
public class TPlISO_8859_14 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, before the class is first used, independent of
	/// __Global.Initialize.
	/// </summary>
	static TPlISO_8859_14()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_14.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Seven comma-separated aliases with no spaces.
		string result = "iso-8859-14,iso_8859-14:1998,iso_8859-14,latin8,l8,iso-celtic,iso-ir-199";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Western European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Celtic (ISO-8859-14)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_14";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_14.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_14.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_14.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_14);
		}

		public override object @new()
		{
			return new TPlISO_8859_14();
		}
	}
}
}
