/*
 * Processing unit that pops the licensee name and the serial number from the stack into the shared
 * license record and returns 22 without checking either.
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
    internal class SB_SWS_C_351F1BEA : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation R = __Global.SwSGetLicense();
            // The licensee bytes are on top of the stack and are converted from UTF-8 to a string.
            // The serial number below them stays a raw byte array.
            R.FLicensee = SBStrUtils.__Global.UTF8ToStr((byte[])(__Global.SwSPopByteArray(Stack)));
            R.FSerialNumber = __Global.SwSPopByteArray(Stack);

            int result = 22;
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_351F1BEA.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_351F1BEA.MetaClass.Instance = new SB_SWS_C_351F1BEA.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_351F1BEA);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_351F1BEA();
            }
        }

    }
}
