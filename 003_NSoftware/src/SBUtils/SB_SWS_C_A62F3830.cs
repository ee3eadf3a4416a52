/*
 * Processing unit that pops a check integer, which must be 0, and then a value stored as FT1. It
 * also records the current tick count in FT2 of the shared license record.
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
    internal class SB_SWS_C_A62F3830 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation S = __Global.SwSGetLicense();
            int result;
            // Any nonzero value returns 55 and sets bit 64 in FValidationFailures, while 0 returns
            // 23. Either way the second pop below still runs, so the stack is consumed identically
            // on both paths.
            if (__Global.SwSPopInteger(Stack) != 0L)
            {
                result = 55;
                S.FValidationFailures = (((long)(S.FValidationFailures)) | ((long)(64L)));
            }
            else
            {
                result = 23;
            }
            S.FT1 = __Global.SwSPopInteger(Stack);
            // FT2 takes the local tick count right after FT1 is read, pairing the popped value
            // with the moment it was processed.
            S.FT2 = ((long)(__Global.GetTickCount()));
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_A62F3830.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_A62F3830.MetaClass.Instance = new SB_SWS_C_A62F3830.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_A62F3830);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_A62F3830();
            }
        }

    }
}
