/*
 * Describes the NeXTSTEP character set as an ASCII-derived charset with its own aliases, category,
 * description and class name. The nested MetaClass singleton stands for the type and builds
 * instances. The static constructor and __Global.InternalInitialize hand the singleton to
 * RegisterCharset in SBChSConvBase. InternalFinalize hands it to UnregisterCharset.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csNextStep

namespace csNextStep
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlNextStep: SBChSConvBase.TPlASCII
{
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// One metaclass object shared by the registry calls and GetMetaClass.
	    /// </summary>
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlNextStep); }

		public override Object @new()
		{ return new TPlNextStep();}
	}

	static TPlNextStep() {
		// Executes once, before first instance creation or static member use.
		SBChSConvBase.__Global.RegisterCharset(TPlNextStep.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Three comma-separated aliases, no spaces.
		String result; result = "nextstep,x-nextstep,next";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "Western European";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "NeXTSTEP";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlNextStep";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csNextStep Initialization 

namespace csNextStep
{
public static class __Global
{
    internal const String SNextStep = "NeXTSTEP";

public static void Initialize()
{
  // Registers only the first time; bIsInit stays false if InternalInitialize throws.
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
		SBChSConvBase.__Global.RegisterCharset(TPlNextStep.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlNextStep.MetaClass.Instance);
	}

}
}
#endregion
