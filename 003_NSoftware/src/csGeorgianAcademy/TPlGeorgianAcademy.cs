/*
 * Georgian Academy charset built on TPlASCII; each override returns a fixed string, and the nested
 * metaclass singleton gives code that holds only the metaclass the concrete Type and new
 * instances.
 */
using System;
using SBChSConvBase;
using csGeorgianAcademy;

namespace csGeorgianAcademy
{
public class TPlGeorgianAcademy : TPlASCII
{
	/// <summary>
	/// Registers the metaclass the first time the class itself is touched, so registration can also
	/// happen without __Global.Initialize.
	/// </summary>
	static TPlGeorgianAcademy()
	{
		SBChSConvBase.__Global.RegisterCharset(TPlGeorgianAcademy.MetaClass.Instance);
	}

	protected internal override string GetAliases()
	{
		// A single alias, so the list holds no comma.
		string result = "georgian-academy";
		return result;
	}

	public override string GetCategory()
	{
		string result = "South European";
		return result;
	}

	public override string GetDescription()
	{
		string result = "Georgian (Academy)";
		return result;
	}

	public override string GetClassNameStr()
	{
		string result = "TPlGeorgianAcademy";
		return result;
	}

	public override TPlCharset.MetaClass GetMetaClass()
	{
		return TPlGeorgianAcademy.MetaClass.Instance;
	}

	public class MetaClass : TPlASCII.MetaClass
	{
		public static readonly TPlGeorgianAcademy.MetaClass Instance;

		protected MetaClass() { }

		static MetaClass()
		{
			Instance = new TPlGeorgianAcademy.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TPlGeorgianAcademy);
		}

		public override object @new()
		{
			return new TPlGeorgianAcademy();
		}
	}
}
}
