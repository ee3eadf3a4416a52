/*
 * Describes the Georgian GEOSTD8 charset on top of TPlASCII, returning fixed alias, category,
 * description and class-name strings, with a metaclass singleton for type lookup and construction.
 */
using System;
using SBChSConvBase;
using csGEOSTD8;

namespace csGEOSTD8
{
public class TPlGEOSTD8 : TPlASCII
{
	/// <summary>
	/// Runs once, before the first instance is created or a static member is used, and registers
	/// the metaclass on its own, apart from __Global.Initialize.
	/// </summary>
	static TPlGEOSTD8()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlGEOSTD8.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		string result = "geostd8,geo8-gov";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Georgian (GEOSTD8)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlGEOSTD8";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGEOSTD8.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlGEOSTD8.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGEOSTD8.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGEOSTD8);
		}

		public override object @new()
		{
			return new TPlGEOSTD8();
		}
	}
}
}
