/*
 * Processing unit that checks one integer from the stack against 33286 XOR G_SwSID. A mismatch
 * returns 55 and sets bit 32 in FValidationFailures of the shared license record, while a match
 * returns 61 and leaves the record unchanged.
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
    internal class SB_SWS_C_1B75FB73 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation S;
            int result;
            // The expected value is computed at run time from the global G_SwSID. With G_SwSID
            // equal to 0, the popped integer would have to be exactly 33286.
            if (__Global.SwSPopInteger(Stack) != (int)(33286U ^ __Global.G_SwSID))
            {
                result = 55;
                S = __Global.SwSGetLicense();
                // OR-ing keeps failure bits set by other units. This unit adds bit 32 and clears
                // none.
                S.FValidationFailures = (((long)(S.FValidationFailures)) | ((long)(32L)));
            }
            else
            {
                result = 61;
            }
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_1B75FB73.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_1B75FB73.MetaClass.Instance = new SB_SWS_C_1B75FB73.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_1B75FB73);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_1B75FB73();
            }
        }

    }
}
