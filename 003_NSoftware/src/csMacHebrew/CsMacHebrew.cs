/*
 * Describes the Mac Hebrew character set as an ASCII-derived charset carrying its own aliases,
 * category and description. The nested MetaClass singleton identifies the type and builds
 * instances. That singleton is registered in the SBChSConvBase registry both by the static
 * constructor and by __Global.InternalInitialize. __Global.InternalFinalize unregisters it.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacHebrew

namespace csMacHebrew
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacHebrew: SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Hides the base metaclass so this one reports TPlMacHebrew and creates it.
	/// </summary>
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// Single shared metaclass object passed to RegisterCharset and UnregisterCharset.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacHebrew); }

		public override Object @new()
		{ return new TPlMacHebrew();}
	}

	static TPlMacHebrew() {
		// Executes once, when the class is first instantiated or a static member is first used.
		SBChSConvBase.__Global.RegisterCharset(TPlMacHebrew.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Alias names separated by commas with no spaces.
		String result; result = "x-mac-hebrew,10005,machebrew";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "Hebrew";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Hebrew (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacHebrew";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacHebrew Initialization 

namespace csMacHebrew
{
public static class __Global
{
    internal const String SMacHebrew = "Hebrew (Mac)";

public static void Initialize()
{
  // Skips registration once bIsInit is true.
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
		SBChSConvBase.__Global.RegisterCharset(TPlMacHebrew.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacHebrew.MetaClass.Instance);
	}

}
}
#endregion
