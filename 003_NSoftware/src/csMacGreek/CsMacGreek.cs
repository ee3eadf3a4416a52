/*
 * Describes the Mac Greek character set, inheriting its behaviour from the ASCII base. It
 * contributes only aliases, a category, a description and its class name. Its nested MetaClass
 * singleton is what the SBChSConvBase registry receives. The singleton goes in through the static
 * constructor or __Global.InternalInitialize, and InternalFinalize unregisters it.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacGreek

namespace csMacGreek
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacGreek: SBChSConvBase.TPlASCII
{
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// Shared singleton used for registration, unregistration and GetMetaClass.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacGreek); }

		public override Object @new()
		{ return new TPlMacGreek();}
	}

	static TPlMacGreek() {
		// C# runs this once, before the first instance or static member use.
		SBChSConvBase.__Global.RegisterCharset(TPlMacGreek.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Comma-separated alias list, no spaces.
		String result; result = "x-mac-greek,10006,macgreek";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "South European";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Greek (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacGreek";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacGreek Initialization 

namespace csMacGreek
{
public static class __Global
{
    internal const String SMacGreek = "Greek (Mac)";

public static void Initialize()
{
  // Registers only on the first successful call; bIsInit records that it has happened.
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
		SBChSConvBase.__Global.RegisterCharset(TPlMacGreek.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacGreek.MetaClass.Instance);
	}

}
}
#endregion
