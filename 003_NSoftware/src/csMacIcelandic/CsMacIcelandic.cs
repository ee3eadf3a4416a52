/*
 * Describes the Mac Icelandic character set by subclassing the ASCII charset and overriding only
 * its aliases, category, description and class name. A nested MetaClass singleton lets the
 * SBChSConvBase registry know the type and create instances. Registration goes through the static
 * constructor and __Global.InternalInitialize, and removal through InternalFinalize.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacIcelandic

namespace csMacIcelandic
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacIcelandic: SBChSConvBase.TPlASCII
{
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// Singleton shared by registration and GetMetaClass.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacIcelandic); }

		public override Object @new()
		{ return new TPlMacIcelandic();}
	}

	static TPlMacIcelandic() {
		// Runs a single time per application domain, before first instance or static access.
		SBChSConvBase.__Global.RegisterCharset(TPlMacIcelandic.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Three comma-separated aliases, no spaces.
		String result; result = "x-mac-icelandic,10079,maciceland";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "Central European";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Icelandic (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacIcelandic";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacIcelandic Initialization 

namespace csMacIcelandic
{
public static class __Global
{
    internal const String SMacIcelandic = "Icelandic (Mac)";

public static void Initialize()
{
  // InternalInitialize runs before the flag is set, so a failed registration is retried on the
  // next call.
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
		SBChSConvBase.__Global.RegisterCharset(TPlMacIcelandic.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacIcelandic.MetaClass.Instance);
	}

}
}
#endregion
