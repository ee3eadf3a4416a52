/*
 * Processing unit that checks one integer from the stack against 586 XOR G_SwSID. A mismatch
 * returns 55 and sets bit 16 in FValidationFailures of the shared license record, while a match
 * returns 2 and leaves the record unchanged.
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
    internal class SB_SWS_C_231D8775 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation S;
            int result;
            // The comparison value changes with the global G_SwSID. With G_SwSID equal to 0, only
            // the integer 586 would pass.
            if (__Global.SwSPopInteger(Stack) != (int)(586U ^ __Global.G_SwSID))
            {
                result = 55;
                S = __Global.SwSGetLicense();
                // Bit 16 is OR-ed in, so failure bits already set by other units survive and none
                // are cleared here.
                S.FValidationFailures = (((long)(S.FValidationFailures)) | ((long)(16L)));
            }
            else
            {
                result = 2;
            }
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_231D8775.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_231D8775.MetaClass.Instance = new SB_SWS_C_231D8775.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_231D8775);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_231D8775();
            }
        }

    }
}
