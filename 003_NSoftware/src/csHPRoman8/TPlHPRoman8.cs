/*
 * HP Roman-8 charset on top of TPlASCII, overriding the alias, category, description and
 * class-name strings and exposing a metaclass singleton for type lookup and creation.
 */
using System;
using SBChSConvBase;
using csHPRoman8;

namespace csHPRoman8
{
public class TPlHPRoman8 : TPlASCII
{
	/// <summary>
	/// Registers the metaclass once, when the class is first used, independent of
	/// __Global.Initialize.
	/// </summary>
	static TPlHPRoman8()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlHPRoman8.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Five comma-separated names with no spaces between them.
		string result = "hp-roman8,roman8,r8,csHPRoman8,X-roman8";
		return result;
	}

	public override string GetCategory()
	{
		string result = "Western European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "HP Roman-8";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlHPRoman8";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlHPRoman8.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlHPRoman8.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlHPRoman8.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlHPRoman8);
		}

		public override object @new()
		{
			return new TPlHPRoman8();
		}
	}
}
}
