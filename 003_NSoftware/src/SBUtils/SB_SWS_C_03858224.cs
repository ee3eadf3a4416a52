/*
 * Processing unit that moves three stack values into the shared license record returned by
 * SwSGetLicense: a decoded creation timestamp into FCreated, a raw byte array into FMagic and an
 * integer into FKeyVersion.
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
    internal class SB_SWS_C_03858224 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            TElSwSLicenseInformation R = __Global.SwSGetLicense();
            // The pops run in a fixed order, so whatever fills the stack must leave the timestamp
            // bytes on top, the FMagic bytes under them and the key version below both.
            R.FCreated = __Global.SwSDecodeTimestamp(__Global.SwSPopByteArray(Stack));
            R.FMagic = __Global.SwSPopByteArray(Stack);
            R.FKeyVersion = (int)__Global.SwSPopInteger(Stack);

            // Nothing popped here is checked, so the unit returns 49 whatever values it received.
            int result = 49;
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_03858224.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_03858224.MetaClass.Instance = new SB_SWS_C_03858224.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_03858224);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_03858224();
            }
        }

    }
}
