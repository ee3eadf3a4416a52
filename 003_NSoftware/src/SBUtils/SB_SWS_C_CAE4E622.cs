/*
 * Processing unit that reads four (integer, timestamp bytes) pairs from the stack and uses them to
 * set the use-from, use-to, built-from and built-to limits of the shared license record. In each
 * pair, an empty byte array means no timestamp is given, and the integer must then equal a fixed
 * constant XOR G_SwSID. A non-empty array is decoded into a timestamp and merged with the value
 * already stored. The result is 56 when every check passes and 55 if any fails.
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
    internal class SB_SWS_C_CAE4E622 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            byte[] S;
            int I;
            TElSwSLicenseInformation R;
            System.DateTime D = new System.DateTime();

            // The result is only ever changed to 55 and never set back, so one failed pair makes
            // the unit return 55 even if later pairs pass.
            int result = 56;
            R = __Global.SwSGetLicense();
            // Each pair pops its integer first and then its bytes. The four pairs are read in the
            // fixed order use-from, use-to, built-from, built-to.
            I = (int)__Global.SwSPopInteger(Stack);
            S = __Global.SwSPopByteArray(Stack);
            if ((((byte[])S) == null ? 0 : ((System.Array)((byte[])S)).Length) == 0)
            {
                // With G_SwSID equal to 0, an empty use-from entry would need the integer 12079 to
                // pass.
                if (I != (int)(12079U ^ __Global.G_SwSID))
                {
                    result = 55;
                    // Both use-time checks share bit 4 and both build-time checks share bit 8, so
                    // the flags cannot tell which bound of a pair failed.
                    R.FValidationFailures = (((long)(R.FValidationFailures)) | ((long)(4L)));
                }
            }
            else
            {
                D = __Global.SwSDecodeTimestamp(S);
                // An empty stored value is always replaced. Otherwise the stored start is replaced
                // only when DateTimeBefore(stored, decoded) holds, so across repeated runs it
                // moves in one direction only.
                if ((((__Global.IsEmptyDateTime((System.DateTime)(R.FUseFromTime)))) ? true : (__Global.DateTimeBefore((System.DateTime)(R.FUseFromTime), (System.DateTime)(D)))))
                {
                    R.FUseFromTime = D;
                }
            }
            I = (int)__Global.SwSPopInteger(Stack);
            S = __Global.SwSPopByteArray(Stack);
            if ((((byte[])S) == null ? 0 : ((System.Array)((byte[])S)).Length) == 0)
            {
                if (I != (int)(35228U ^ __Global.G_SwSID))
                {
                    result = 55;
                    R.FValidationFailures = (((long)(R.FValidationFailures)) | ((long)(4L)));
                }
            }
            else
            {
                D = __Global.SwSDecodeTimestamp(S);
                // The end bound mirrors the start rule with DateTimeAfter. A stored end is
                // replaced when it is empty or when DateTimeAfter(stored, decoded) holds.
                if ((((__Global.IsEmptyDateTime((System.DateTime)(R.FUseToTime)))) ? true : (__Global.DateTimeAfter((System.DateTime)(R.FUseToTime), (System.DateTime)(D)))))
                {
                    R.FUseToTime = D;
                }
            }
            I = (int)__Global.SwSPopInteger(Stack);
            S = __Global.SwSPopByteArray(Stack);
            if ((((byte[])S) == null ? 0 : ((System.Array)((byte[])S)).Length) == 0)
            {
                if (I != (int)(12318U ^ __Global.G_SwSID))
                {
                    result = 55;
                    R.FValidationFailures = (((long)(R.FValidationFailures)) | ((long)(8L)));
                }
            }
            else
            {
                D = __Global.SwSDecodeTimestamp(S);
                // The built-from bound uses the same merge rule as use-from, applied to
                // FBuiltFromTime.
                if ((((__Global.IsEmptyDateTime((System.DateTime)(R.FBuiltFromTime)))) ? true : (__Global.DateTimeBefore((System.DateTime)(R.FBuiltFromTime), (System.DateTime)(D)))))
                {
                    R.FBuiltFromTime = D;
                }
            }
            I = (int)__Global.SwSPopInteger(Stack);
            S = __Global.SwSPopByteArray(Stack);
            if ((((byte[])S) == null ? 0 : ((System.Array)((byte[])S)).Length) == 0)
            {
                if (I != (int)(55578U ^ __Global.G_SwSID))
                {
                    result = 55;
                    R.FValidationFailures = (((long)(R.FValidationFailures)) | ((long)(8L)));
                }
            }
            else
            {
                D = __Global.SwSDecodeTimestamp(S);
                if ((((__Global.IsEmptyDateTime((System.DateTime)(R.FBuiltToTime)))) ? true : (__Global.DateTimeAfter((System.DateTime)(R.FBuiltToTime), (System.DateTime)(D)))))
                {
                    R.FBuiltToTime = D;
                }
            }
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_CAE4E622.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_CAE4E622.MetaClass.Instance = new SB_SWS_C_CAE4E622.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_CAE4E622);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_CAE4E622();
            }
        }

    }
}
