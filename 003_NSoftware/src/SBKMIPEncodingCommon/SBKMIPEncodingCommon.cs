/*
 * Maps textual names to numeric KMIP flag values and offers a small character lookup helper, all
 * as static members of the partial __Global class. CryptographicUsageMaskValue and
 * StorageStatusMaskValue each compare the given name, through SBStrUtils StringEquals, against the
 * CamelCase form of a fixed list of labels and return the value of the first label that matches.
 * The two differ on a name that matches nothing: the usage mask lookup yields 0, while the storage
 * status lookup throws EElKMIPError. The methods share no state, so they can be called in any
 * order.
 */
using System;
using SBKMIPConstants;

namespace SBKMIPEncodingCommon
{
    public partial class __Global
    {
        /// <summary>
        /// Returns a single-bit flag for one usage name, so results for several names can be OR-ed
        /// into a combined mask. For example, "Sign" gives 1 and "Encrypt" gives 4, which together
        /// make 5. Each candidate label goes through CamelCase before the comparison, so the match
        /// is made against that converted form rather than the literal text shown. The 20
        /// recognized labels map to 1 through 524288, each value twice the one before it.
        /// </summary>
        internal static int CryptographicUsageMaskValue(String Name)
        {
            // Starts at 0, which is also the value left when no label matches.
            int __FunctionResult = 0;
            // The chain is tested from top to bottom and stops at the first equal label. Since the
            // labels are distinct, the order only affects how many comparisons are made.
            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Sign")))
            {
                __FunctionResult = 1;
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Verify")))
                {
                    __FunctionResult = 2;
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Encrypt")))
                    {
                        __FunctionResult = 4;
                    }
                    else
                    {
                        if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Decrypt")))
                        {
                            __FunctionResult = 8;
                        }
                        else
                        {
                            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Wrap Key")))
                            {
                                __FunctionResult = 16;
                            }
                            else
                            {
                                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Unwrap Key")))
                                {
                                    __FunctionResult = 32;
                                }
                                else
                                {
                                    if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Export")))
                                    {
                                        __FunctionResult = 64;
                                    }
                                    else
                                    {
                                        if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("MAC Generate")))
                                        {
                                            __FunctionResult = 128;
                                        }
                                        else
                                        {
                                            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("MAC Verify")))
                                            {
                                                __FunctionResult = 256;
                                            }
                                            else
                                            {
                                                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Derive Key")))
                                                {
                                                    __FunctionResult = 512;
                                                }
                                                else
                                                {
                                                    // The parenthesised words belong to the label
                                                    // itself, so the name must match the CamelCase form
                                                    // of the whole string, brackets included.
                                                    if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Content Commitment (Non Repudiation)")))
                                                    {
                                                        __FunctionResult = 1024;
                                                    }
                                                    else
                                                    {
                                                        if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Key Agreement")))
                                                        {
                                                            __FunctionResult = 2048;
                                                        }
                                                        else
                                                        {
                                                            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Certificate Sign")))
                                                            {
                                                                __FunctionResult = 4096;
                                                            }
                                                            else
                                                            {
                                                                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("CRL Sign")))
                                                                {
                                                                    __FunctionResult = 8192;
                                                                }
                                                                else
                                                                {
                                                                    if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Generate Cryptogram")))
                                                                    {
                                                                        __FunctionResult = 16384;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Validate Cryptogram")))
                                                                        {
                                                                            __FunctionResult = 32768;
                                                                        }
                                                                        else
                                                                        {
                                                                            // Values from 65536 upward need more than 16 bits,
                                                                            // so a mask that holds these flags needs at least
                                                                            // the 32-bit int this method returns.
                                                                            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Translate Encrypt")))
                                                                            {
                                                                                __FunctionResult = 65536;
                                                                            }
                                                                            else
                                                                            {
                                                                                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Translate Decrypt")))
                                                                                {
                                                                                    __FunctionResult = 131072;
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Translate Wrap")))
                                                                                    {
                                                                                        __FunctionResult = 262144;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Translate Unwrap")))
                                                                                        {
                                                                                            __FunctionResult = 524288;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // An unknown name yields 0 instead of an error.
                                                                                            // Because 0 sets no bit, OR-ing it into a mask
                                                                                            // leaves the mask unchanged, and callers that must
                                                                                            // reject unknown names have to test for 0
                                                                                            // themselves.
                                                                                            __FunctionResult = 0;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return __FunctionResult;
        }

        /// <summary>
        /// Maps one of two storage status labels to its flag, 1 or 2, again comparing against the
        /// CamelCase form of each label. Unlike CryptographicUsageMaskValue, a name that matches
        /// nothing is an error, so a caller building a mask from a list of names stops at the first
        /// unknown entry.
        /// </summary>
        internal static int StorageStatusMaskValue(String Name)
        {
            int __FunctionResult = 0;
            if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("On-line storage")))
            {
                __FunctionResult = 1;
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(Name, __Global.CamelCase("Archival storage")))
                {
                    __FunctionResult = 2;
                }
                else
                {
                    // Throwing here means bad input gets no return value at all; the 0 initialiser
                    // above is never handed back to a caller.
                    throw new EElKMIPError("Unknown Storage Status Mask");
                }
            }
            return __FunctionResult;
        }

        /// <summary>
        /// Linear search that reports whether C occurs anywhere in Arr.
        /// </summary>
        private static bool CharInArray(char C, char[] Arr)
        {
            int I = 0;
            bool __FunctionResult = false;
            __FunctionResult = false;
            // A null array counts as empty: the length becomes 0 and the end bound -1, so the loop
            // body never runs and the result stays false. For an array of 3 chars the bound is 2,
            // and indices 0 to 2 are checked.
            int __ForEndVar0 = (((Arr != null) ? Arr.Length : 0) - 1);
            for (I = 0; I <= __ForEndVar0; I++)
            {
                if (Arr[I] == C)
                {
                    __FunctionResult = true;
                    // Stops at the first match, since later duplicates cannot change a true
                    // result.
                    break;
                }
            }
            return __FunctionResult;
        }
    }

    /// <summary>
    /// Adds no members of its own; everything it offers is inherited from __Global.
    /// </summary>
    public class Unit : __Global
    {
    }
}
