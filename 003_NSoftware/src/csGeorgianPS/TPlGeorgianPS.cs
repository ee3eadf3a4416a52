/*
 * Georgian PS charset derived from TPlASCII, reporting its alias, category, description and class
 * name as constant strings, with a metaclass singleton that reports the type and builds instances.
 */
using System;
using SBChSConvBase;
using csGeorgianPS;

namespace csGeorgianPS
{
public class TPlGeorgianPS : TPlASCII
{
	/// <summary>
	/// The type's static constructor also registers the metaclass, once, before TPlGeorgianPS
	/// itself is first used.
	/// </summary>
	static TPlGeorgianPS()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlGeorgianPS.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// Only one alias, so no comma appears.
		string result = "georgian-ps";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Georgian (PS)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlGeorgianPS";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGeorgianPS.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlGeorgianPS.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGeorgianPS.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGeorgianPS);
		}

		public override object @new()
		{
			return new TPlGeorgianPS();
		}
	}
}
}
