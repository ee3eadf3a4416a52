/*
 * Processing unit that does no stack work. Running it always throws EElLicenseError, reporting
 * that the license key does not allow the current process's executable name.
 */
using SBBaseClasses;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBEncoding;
using SBLDAPUtils;
using SBLicenseUtils;
using SBLists;
using SBN6Engine;
using SBRSACommon;
using SBRSA;
using SBStrUtils;
using SBUtils;
using System;

namespace SBUtils
{
    internal class SB_SWS_C_DA8336E2 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            // The exception is thrown before any pop, so the stack is left unchanged and no result
            // code is returned.
            throw new SBBaseClasses.EElLicenseError("The provided license key is not valid for use with the executable name of the current process");
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_DA8336E2.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_DA8336E2.MetaClass.Instance = new SB_SWS_C_DA8336E2.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_DA8336E2);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_DA8336E2();
            }
        }

    }
}
