/*
 * Declares a table-based charset class that overrides only its class name and metaclass. A nested
 * MetaClass singleton reports this type and builds new instances of it.
 */
#region Using directives

using System;

using SBConstants;
using SBUtils;

using SBChSConvBase;

#endregion

#region Package csShiftJIS

namespace csShiftJIS
{
/// <summary>
/// *  Basic character set description.
/// </summary>
public class TPlShiftJISData: SBChSConvBase.TPlTableCharset
{
	public new class MetaClass: SBChSConvBase.TPlTableCharset.MetaClass
	{
	    protected MetaClass()
	    { }
	    /// <summary>
	    /// The new modifier hides the Instance inherited from TPlTableCharset.MetaClass, so this
	    /// name yields the metaclass for this class.
	    /// </summary>
	    public static new readonly MetaClass Instance = new MetaClass();
	    
	    public override System.Type ActualType()
	    { return typeof(TPlShiftJISData); }

		/// <summary>
		/// Each call returns a fresh object.
		/// </summary>
		public override Object @new()
		{ return new TPlShiftJISData();}
	}

	public override string GetClassNameStr()
	{
		String result; result = "TPlShiftJISData";
		return result;
	}

	public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
	{ return MetaClass.Instance; }
}
}
#endregion
