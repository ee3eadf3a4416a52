/*
 * Describes the Mac Gaelic character set as an ASCII-based charset and supplies its aliases,
 * category and description. A nested MetaClass singleton reports the concrete type and creates
 * instances. The static constructor and __Global.InternalInitialize each hand that singleton to
 * RegisterCharset. InternalFinalize removes it again. __Global also keeps the category and
 * description texts as constants.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacGaelic

namespace csMacGaelic
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacGaelic: SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Metaclass bound to TPlMacGaelic, so registry code can create the charset through it.
	/// </summary>
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// One shared instance per process; registration and GetMetaClass both use this object.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacGaelic); }

		public override Object @new()
		{ return new TPlMacGaelic();}
	}

	static TPlMacGaelic() {
		// Executes once, on first instantiation or first static member access.
		SBChSConvBase.__Global.RegisterCharset(TPlMacGaelic.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Two comma-separated names with no spaces between them.
		String result; result = "x-mac-gaelic,macgaelic";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "North European";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Gaelic (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacGaelic";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacGaelic Initialization 

namespace csMacGaelic
{
public static class __Global
{
    internal const String SMacGaelicCategory = "North European";
    internal const String SMacGaelic = "Gaelic (Mac)";

public static void Initialize()
{
  // bIsInit keeps repeat calls from registering twice.
  if (!bIsInit)
  {
    InternalInitialize();
    bIsInit = true;
  }
}

	internal static bool bIsInit = false;
    
    internal static void InternalInitialize()
    {
    	// RegisterCharset
		SBChSConvBase.__Global.RegisterCharset(TPlMacGaelic.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacGaelic.MetaClass.Instance);
	}

}
}
#endregion
