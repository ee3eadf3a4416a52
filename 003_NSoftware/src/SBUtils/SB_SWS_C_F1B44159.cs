/*
 * Processing unit that builds the license record's included and excluded product version lists
 * from stack data. It first expands a counted list of low/high ranges and a counted list of single
 * versions into a temporary array without duplicates. It then copies the entries between 1 and 127
 * into FIncludedVersions. Finally it pops a counted list of excluded versions and adds those
 * between 1 and 127 to FExcludedVersions, frees the temporary array in the finally block and
 * returns 40.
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
    internal class SB_SWS_C_F1B44159 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            int highVersion, lowVersion;
            int count, excludedCount, index, version, limit;

            TElSwSLicenseInformation R = __Global.SwSGetLicense();
            // temporary array of unique version items 
            TElIntegerArray VersionsArray = new TElIntegerArray();

            object tmp3;
            try
            {
                // Each range pops its low bound first and then its high bound. A count of 0 or
                // less pops no ranges.
                count = (int)__Global.SwSPopInteger(Stack);
                for (; count > 0; count--)
                {
                    lowVersion = (int)__Global.SwSPopInteger(Stack);
                    if (lowVersion <= 0)
                    {
                        // A low bound of 0 or less becomes 1 and a high bound of 0 or less becomes
                        // 127. For example, low 0 and high 3 expand to versions 1, 2 and 3.
                        lowVersion = 1;
                    }
                    highVersion = (int)__Global.SwSPopInteger(Stack);
                    if (highVersion <= 0)
                    {
                        highVersion = 127;
                    }
                    limit = highVersion;
                    version = lowVersion;
                    // A range whose low bound exceeds its high bound adds nothing. Raising limit
                    // by one makes the do-while include the high bound itself.
                    if (version <= limit)
                    {
                        limit++;
                        do
                        {
                            if (VersionsArray.FirstIndexOf(version) < 0)
                            {
                                VersionsArray.Add(version);
                            }
                            version++;
                        }
                        while (version != limit);
                    }
                }
                // Both counts are popped before any single version, so on the stack the excluded
                // count sits above the single-version values.
                count = (int)__Global.SwSPopInteger(Stack);
                excludedCount = (int)__Global.SwSPopInteger(Stack);
                limit = count - 2;
                index = 0;
                // This loop pops count - 1 values. With count 3 it reads two versions, and with
                // count 1 or less it reads none.
                if (index <= limit)
                {
                    limit++;
                    do
                    {
                        version = (int)__Global.SwSPopInteger(Stack);
                        if (VersionsArray.FirstIndexOf(version) < 0)
                        {
                            VersionsArray.Add(version);
                        }
                        index++;
                    }
                    while (index != limit);
                }
                limit = VersionsArray.Count - 1;
                index = 0;
                if (index <= limit)
                {
                    limit++;
                    do
                    {
                        // Range expansion can produce values above 127 when a high bound exceeds
                        // 127, and single versions can lie outside the range as well. This check
                        // keeps such entries out of the record.
                        if (
                            (1 <= VersionsArray[index]) && ((VersionsArray[index] <= 127))
                            &&
                            R.FIncludedVersions.FirstIndexOf(VersionsArray[index]) < 0)
                        {
                            R.FIncludedVersions.Add(VersionsArray[index]);
                        }
                        index++;
                    }
                    while (index != limit);
                }
                // Excluded versions follow the same counting rule and pop excludedCount - 1
                // values. Only new values between 1 and 127 are kept.
                limit = excludedCount - 2;
                index = 0;
                if (index <= limit)
                {
                    limit++;
                    do
                    {
                        version = (int)__Global.SwSPopInteger(Stack);
                        if (
                            (1 <= version) && ((version <= 127))
                            &&
                            R.FExcludedVersions.FirstIndexOf(version) < 0)
                        {
                            R.FExcludedVersions.Add(version);
                        }
                        index++;
                    }
                    while (index != limit);
                }
            }
            finally
            {
                // The temporary array is released here even if a pop throws. Any such exception
                // still propagates, because the method has no catch.
                tmp3 = VersionsArray;
                __Global.FreeAndNil(ref tmp3);
                VersionsArray = (TElIntegerArray)tmp3;
            }

            int result = 40;
            return result;
        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_F1B44159.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_F1B44159.MetaClass.Instance = new SB_SWS_C_F1B44159.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_F1B44159);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_F1B44159();
            }
        }

    }
}
