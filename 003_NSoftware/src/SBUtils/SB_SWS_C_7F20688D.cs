/*
 * Processing unit that does no stack work. Running it always throws EElLicenseError, reporting
 * that the license key does not fit the current product version.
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
    internal class SB_SWS_C_7F20688D : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            // Nothing is popped before the throw, so the stack stays as the caller passed it and
            // no result code is returned.
            throw new SBBaseClasses.EElLicenseError("The provided license key cannot be used with current version of the product. Please contact support to get a new key.");
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_7F20688D.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_7F20688D.MetaClass.Instance = new SB_SWS_C_7F20688D.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_7F20688D);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_7F20688D();
            }
        }

    }
}
