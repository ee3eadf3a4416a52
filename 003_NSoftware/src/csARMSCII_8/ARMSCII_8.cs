/*
 * Registers the Armenian ARMSCII-8 charset with the conversion framework. Registration happens
 * either from TPlARMSCII_8's static constructor or through Initialize, and InternalFinalize
 * unregisters it. TPlARMSCII_8 derives from TPlASCII and keeps its additional Unicode table. It
 * overrides only the aliases, category, description and class name.
 */
#pragma warning disable 1573, 1591
namespace csARMSCII_8
{


using SBChSConvBase;

using System;

public static class __Global
{
    /// <summary>
    /// bIsInit is set only after registration returns. Later calls then do nothing, and a call that
    /// throws leaves a retry possible.
    /// </summary>
    public static void Initialize() {
        if (!bIsInit) {
            InternalInitialize();
            bIsInit = true;
        }
    }
    
    internal static bool bIsInit = false;
    
    internal static void InternalInitialize() {
        SBChSConvBase.__Global.RegisterCharset(TPlARMSCII_8.MetaClass.Instance);
    }
    
    internal static void InternalFinalize()
    {
        SBChSConvBase.__Global.UnregisterCharset(TPlARMSCII_8.MetaClass.Instance);
    }
    
    internal const string SARMSCII_8 = "Armenian (ARMSCII-8)";
}

public class TPlARMSCII_8 : TPlASCII
{
    static TPlARMSCII_8()
    {
        SBChSConvBase.__Global.RegisterCharset(TPlARMSCII_8.MetaClass.Instance);
    }

    protected internal override string GetAliases()
    {
        string result = "armscii-8";

        return result;
    }

    public override string GetCategory()
    {
        string result = "South European";

        return result;
    }

    public override string GetDescription()
    {
        string result = "Armenian (ARMSCII-8)";

        return result;
    }

    public override string GetClassNameStr()
    {
        string result = "TPlARMSCII_8";

        return result;
    }

    public override SBChSConvBase.TPlCharset.MetaClass GetMetaClass()
    {
        return TPlARMSCII_8.MetaClass.Instance;
    }

    public TPlARMSCII_8() : base()
    {
    }

    #region MetaClass
    public new class MetaClass : SBChSConvBase.TPlASCII.MetaClass
    {
        public static readonly TPlARMSCII_8.MetaClass Instance;
        static MetaClass()
        {
            Instance = new TPlARMSCII_8.MetaClass();
        }

        protected MetaClass() : base()
        {
        }

        public override Type ActualType()
        {
            return typeof(TPlARMSCII_8);
        }

        public override object @new()
        {
            return new TPlARMSCII_8();
        }
    }
    #endregion
}
}
#pragma warning restore 1573, 1591
