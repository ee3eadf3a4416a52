/*
 * Describes the Mac Thai character set as a subclass of the ASCII charset, with its own aliases,
 * category, description and class name. A nested MetaClass singleton reports the type and creates
 * instances for the SBChSConvBase registry. The static constructor and __Global.InternalInitialize
 * register that singleton, and InternalFinalize unregisters it. __Global also stores the category
 * and description texts.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacThai

namespace csMacThai
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacThai: SBChSConvBase.TPlASCII
{
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// Single metaclass object used for registration and by GetMetaClass.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacThai); }

		public override Object @new()
		{ return new TPlMacThai();}
	}

	static TPlMacThai() {
		// C# calls this once, on first instantiation or static member access.
		SBChSConvBase.__Global.RegisterCharset(TPlMacThai.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Three comma-separated aliases, no spaces.
		String result; result = "x-mac-thai,10021,macthai";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "South-West Asian";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Thai (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacThai";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacThai Initialization 

namespace csMacThai
{
public static class __Global
{
    internal const String SMacThaiCategory = "South-West Asian";
    internal const String SMacThai = "Thai (Mac)";

public static void Initialize()
{
  // Repeat calls do nothing once bIsInit is true.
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
		SBChSConvBase.__Global.RegisterCharset(TPlMacThai.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacThai.MetaClass.Instance);
	}

}
}
#endregion
