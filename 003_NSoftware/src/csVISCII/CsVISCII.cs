/*
 * Describes the VISCII character set as a table-based charset, giving its aliases, category,
 * description and class name. A nested MetaClass singleton reports the type and builds instances.
 * The static constructor and __Global.InternalInitialize register that singleton with
 * SBChSConvBase. InternalFinalize unregisters it, and __Global keeps the category and description
 * texts.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csVISCII

namespace csVISCII
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlVISCII: SBChSConvBase.TPlTableCharset
{
	public new class MetaClass: SBChSConvBase.TPlTableCharset.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// The new modifier hides the Instance inherited from TPlTableCharset.MetaClass, so this
	    /// singleton is the one that gets registered.
	    /// </summary>
	    public static new readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlVISCII); }

		public override Object @new()
		{ return new TPlVISCII();}
	}

	static TPlVISCII() {
		// Runs once, on first instantiation or static member access.
		SBChSConvBase.__Global.RegisterCharset(TPlVISCII.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Comma-separated aliases, no spaces.
		String result; result = "viscii,csVISCII,viscii1.1-1";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "South-West Asian";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Vietnamese (VISCII)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlVISCII";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csVISCII Initialization 

namespace csVISCII
{
public static class __Global
{
    internal const String SVISCIICategory = "South-West Asian";
    internal const String SVISCII = "Vietnamese (VISCII)";

public static void Initialize()
{
  // bIsInit is set only after InternalInitialize returns, so a failed registration is retried on
  // the next call.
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
		SBChSConvBase.__Global.RegisterCharset(TPlVISCII.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlVISCII.MetaClass.Instance);
	}

}
}
#endregion
