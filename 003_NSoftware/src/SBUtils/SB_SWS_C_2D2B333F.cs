/*
 * Processing unit that checks one integer from the stack against 35617 XOR G_SwSID. A mismatch
 * returns 55 and sets bit 4 in FValidationFailures of the shared license record, while a match
 * returns 10 and leaves the record unchanged.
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
    internal class SB_SWS_C_2D2B333F : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation S;
            int result;
            // The popped integer is consumed whether or not it matches. With G_SwSID equal to 0,
            // the expected value is 35617.
            if (__Global.SwSPopInteger(Stack) != (int)(35617U ^ __Global.G_SwSID))
            {
                result = 55;
                S = __Global.SwSGetLicense();
                // OR-ing adds bit 4 without clearing other bits, so several failing units can
                // accumulate their flags in one record.
                S.FValidationFailures = (((long)(S.FValidationFailures)) | ((long)(4L)));
            }
            else
            {
                result = 10;
            }
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_2D2B333F.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_2D2B333F.MetaClass.Instance = new SB_SWS_C_2D2B333F.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_2D2B333F);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_2D2B333F();
            }
        }

    }
}
