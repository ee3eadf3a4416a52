/*
 * South European ISO-8859-3 charset built on TPlASCII; each override returns a constant string,
 * and the metaclass singleton gives the concrete type and creates new instances.
 */
using System;
using SBChSConvBase;
using csISO_8859_3;

namespace csISO_8859_3
{
public class TPlISO_8859_3 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass when the class is first touched, which can happen without
	/// __Global.Initialize.
	/// </summary>
	static TPlISO_8859_3()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_3.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Eight aliases separated by commas; two use upper-case ISO_, and the last is the number
		// 28593.
		string result = "iso-8859-3,csISOLatin3,ISO_8859-3,ISO_8859-3:1988,iso-ir-109,l3,latin3,28593";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "South European (ISO-8859-3)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlISO_8859_3";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlISO_8859_3.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlISO_8859_3.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlISO_8859_3.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlISO_8859_3);
		}

		public override object @new()
		{
			return new TPlISO_8859_3();
		}
	}
}
}
