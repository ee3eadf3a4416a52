/*
 * Describes the 7-bit US-ASCII character set to the table-driven charset conversion framework, and
 * registers it when the class is first used. The static constructor passes the singleton MetaClass
 * to RegisterCharset. The overrides supply the alias list, the extra Unicode-to-byte table and the
 * display strings. The nested MetaClass lets the registry get the type and build instances.
 */
#pragma warning disable 1573, 1591
namespace SBChSConvBase
{
	using System;

public partial class TPlASCII : TPlTableCharset
{
    static TPlASCII()
    {
        SBChSConvBase.__Global.RegisterCharset(TPlASCII.MetaClass.Instance);
    }

    protected internal override string GetAliases()
    {

        // All aliases are held in one comma-separated string rather than an array.
        string result = "us-ascii,ansi_x3.4-1968,ANSI_X3.4-1986,ISO_646.irv:1991,ASCII,ISO646-US,us,IBM367,cp367,csASCII,iso-ir-6,20127";

        return result;
    }

    protected internal override byte[] GetAdditionalFromUCS()
    {
        byte[] result = (byte[])__Global.ASCIIAdditionalFromUCS;

        return result;
    }

    public override string GetCategory()
    {
        string result = "United States";

        return result;
    }

    public override string GetDescription()
    {
        string result = "US-ASCII (7 bit)";

        return result;
    }

    public override string GetClassNameStr()
    {
        string result = "TPlASCII";

        return result;
    }

    public override TPlCharset.MetaClass GetMetaClass()
    {
        return TPlASCII.MetaClass.Instance;
    }

    public TPlASCII() : base()
    {
    }

    #region MetaClass
    /// <summary>
    /// Hides the base MetaClass so that this charset has its own singleton, created once by the
    /// static constructor.
    /// </summary>
    public new class MetaClass : TPlTableCharset.MetaClass
    {
        public static readonly TPlASCII.MetaClass Instance;
        static MetaClass()
        {
            Instance = new TPlASCII.MetaClass();
        }
        protected MetaClass() : base()
        {
        }

        public override Type ActualType()
        {
            return typeof(TPlASCII);
        }

        public override object @new()
        {
            return new TPlASCII();
        }
    }
    #endregion
}
}
#pragma warning restore 1573, 1591
