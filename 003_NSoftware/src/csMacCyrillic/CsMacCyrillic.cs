/*
 * Describes the Mac Cyrillic character set on top of the ASCII base class by giving its aliases,
 * category and description. It also hooks the set into the SBChSConvBase charset registry. A
 * nested MetaClass singleton stands for the type. Both the static constructor and
 * __Global.InternalInitialize pass that singleton to RegisterCharset, and InternalFinalize passes
 * it to UnregisterCharset.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csMacCyrillic

namespace csMacCyrillic
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlMacCyrillic: SBChSConvBase.TPlASCII
{
	/// <summary>
	/// Hides the inherited MetaClass with one bound to this type, so a caller holding the metaclass
	/// can build this charset without naming the class.
	/// </summary>
	public new class MetaClass: SBChSConvBase.TPlASCII.MetaClass
	{
	    protected MetaClass()
	    { }
	    public static readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlMacCyrillic); }

		/// <summary>
		/// Each call builds a fresh charset object.
		/// </summary>
		public override Object @new()
		{ return new TPlMacCyrillic();}
	}

	static TPlMacCyrillic() {
		// Runs once per application domain, before the first instance is made or a static member
		// is used.
		SBChSConvBase.__Global.RegisterCharset(TPlMacCyrillic.MetaClass.Instance);
	}
	
	protected internal override String GetAliases()
	{
		// Comma-separated and without spaces; the Ukrainian Mac names map to this same class.
		String result; result = "x-mac-cyrillic,10007,maccyrillic,maccyr,x-mac-ukraine,10017,macukraine,macukr";
		return result;
	}
	
	public override String GetCategory()
	{
		String result; result = "Cyrillic";
		return result;
	}
	
	public override String GetDescription()
	{
		String result; result = "Cyrillic (Mac)";
		return result;
	}
	
	public override string GetClassNameStr()
	{
		String result; result = "TPlMacCyrillic";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion

#region Package csMacCyrillic Initialization 

namespace csMacCyrillic
{
public static class __Global
{
    internal const String SMacCyrillic = "Cyrillic (Mac)";

public static void Initialize()
{
  // The flag is set only after InternalInitialize returns, so a throw leaves it false and a later
  // call tries again.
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
		SBChSConvBase.__Global.RegisterCharset(TPlMacCyrillic.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
    	// UnregisterCharset
		SBChSConvBase.__Global.UnregisterCharset(TPlMacCyrillic.MetaClass.Instance);
	}

}
}
#endregion
