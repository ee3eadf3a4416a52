    /// <summary>
    ///  Provides supplementary methods.
    /// </summary>
    public class SSHCommonUtils {
        /// <summary>
        ///  Returns the key type name.
        /// </summary>
        /// <param name="keyType"></param>
        /// <returns></returns>
        /// <exclude/>
        public static string GetKeyTypeName(int keyType) {
            // Turns the key type codes 0 to 3 into names. Every other code gives "Not specified",
            // including the 0xFFFF that GetKeyType returns for a name it does not match.
            string result;
            switch (keyType) {
                default: {
                        result = "Not specified";
                        break;
                    }
                // Code 0 gives "RSA", which GetKeyType accepts again and maps back to 0. The same
                // holds for codes 1 to 3, so GetKeyType(GetKeyTypeName(k)) == k for k from 0 to 3.
                case 0:
                    {
                        result = "RSA";
                        break;
                    }
                case 1:
                    {
                        result = "DSS";
                        break;
                    }
                case 2:
                    {
                        result = "ECDSA";
                        break;
                    }
                case 3:
                    {
                        result = "EDDSA";
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        ///  Returns the key type by key type name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        /// <exclude/>
        public static int GetKeyType(string name) {
            // Starts at 0xFFFF (65535) so that an unmatched or unrecognised name falls through
            // every branch and returns that value. The branches are tried in order and the first
            // match wins. Each branch compares name against sbx200jo.a(n), where n is the code
            // that branch returns, and then against literal names. Every comparison passes true as
            // the third StringEquals argument.
            int result = 0xFFFF;
            // Code 0 is chosen when name matches sbx200jo.a(0) or the literal "RSA".
            if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(0), true) || SBStrUtils.__Global.StringEquals(name, "RSA", true))) {
                result = 0x0000;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(1), true) || SBStrUtils.__Global.StringEquals(name, "DSS", true))
                        || SBStrUtils.__Global.StringEquals(name, "DSA", true)) {
                // Code 1 accepts three forms: sbx200jo.a(1), "DSS" and "DSA". GetKeyTypeName(1)
                // gives back only "DSS", so a name of "DSA" comes back as "DSS" after a round
                // trip.
                result = 0x0001;
            } else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(2), true) || SBStrUtils.__Global.StringEquals(name, "ECDSA", true)) {
                // Code 2 is chosen for sbx200jo.a(2) or "ECDSA".
                result = 0x0002;
            } else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(3), true) || SBStrUtils.__Global.StringEquals(name, "EDDSA", true)) {
                // Code 3 is chosen for sbx200jo.a(3) or "EDDSA". This is the last branch, so any
                // other name leaves the preset 0xFFFF.
                result = 0x0003;
            }
            return result;
        }
        /// <summary>
        ///  Returns the curve type name.
        /// </summary>
        /// <param name="curve"></param>
        /// <returns></returns>
        /// <exclude/>
        public static string GetCurveName(int curve) {
            // Turns the curve codes 0 to 13 into names written without underscores, for example 1
            // gives "NISTP384". Any other code gives "Unknown", including the 0x7FFF that GetCurve
            // returns when no name matches.
            string result;
            switch (curve) {
                default: {
                        result = "Unknown";
                        break;
                    }
                // The code numbers here must stay in step with the branches of GetCurve. Otherwise
                // a name produced here would no longer map back to the same code.
                case 0:
                    {
                        result = "NISTP256";
                        break;
                    }
                case 1:
                    {
                        result = "NISTP384";
                        break;
                    }
                case 2:
                    {
                        result = "NISTP521";
                        break;
                    }
                case 3:
                    {
                        result = "NISTK163";
                        break;
                    }
                case 4:
                    {
                        result = "NISTP192";
                        break;
                    }
                case 5:
                    {
                        result = "NISTP224";
                        break;
                    }
                case 6:
                    {
                        result = "NISTK233";
                        break;
                    }
                case 7:
                    {
                        result = "NISTB233";
                        break;
                    }
                case 8:
                    {
                        result = "NISTK283";
                        break;
                    }
                case 9:
                    {
                        result = "NISTK409";
                        break;
                    }
                case 10:
                    {
                        result = "NISTB409";
                        break;
                    }
                case 11:
                    {
                        result = "NISTK571";
                        break;
                    }
                case 12:
                    {
                        result = "CURVE25519";
                        break;
                    }
                case 13:
                    {
                        result = "CURVE448";
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        ///  Returns the curve type the curve name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        /// <exclude/>
        public static int GetCurve(string name) {
            // Starts at 0x7FFF (32767), which is returned when no branch matches. The branches are
            // tried in order and the first match wins. Each branch accepts three forms:
            // sbx200jo.a(n) with n equal to the returned code, the underscored literal, and the
            // literal without an underscore. All comparisons pass true as the third StringEquals
            // argument.
            int result = 0x7FFF;
            // Both "NIST_P256" and "NISTP256" give 0. Because GetCurveName emits the form without
            // an underscore, GetCurve(GetCurveName(c)) == c for every c from 0 to 13.
            if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(0), true) || SBStrUtils.__Global.StringEquals(name, "NIST_P256", true))
                        || SBStrUtils.__Global.StringEquals(name, "NISTP256", true)) {
                result = 0x0000;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(1), true) || SBStrUtils.__Global.StringEquals(name, "NIST_P384", true))
                        || SBStrUtils.__Global.StringEquals(name, "NISTP384", true)) {
                // Code 1 for the P384 forms. Each branch below follows the same pattern, and its
                // returned code equals the index passed to sbx200jo.a.
                result = 0x0001;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(2), true) || SBStrUtils.__Global.StringEquals(name, "NIST_P521", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTP521", true)) {
                result = 0x0002;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(3), true) || SBStrUtils.__Global.StringEquals(name, "NIST_K163", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTK163", true)) {
                // Codes 3 and above do not follow curve size: K163 is 3 while P192 and P224 come
                // after it at 4 and 5. The numbers therefore cannot be ordered or compared by key
                // strength.
                result = 0x0003;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(4), true) || SBStrUtils.__Global.StringEquals(name, "NIST_P192", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTP192", true)) {
                result = 0x0004;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(5), true) || SBStrUtils.__Global.StringEquals(name, "NIST_P224", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTP224", true)) {
                result = 0x0005;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(6), true) || SBStrUtils.__Global.StringEquals(name, "NIST_K233", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTK233", true)) {
                result = 0x0006;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(7), true) || SBStrUtils.__Global.StringEquals(name, "NIST_B233", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTB233", true)) {
                result = 0x0007;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(8), true) || SBStrUtils.__Global.StringEquals(name, "NIST_K283", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTK283", true)) {
                result = 0x0008;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(9), true) || SBStrUtils.__Global.StringEquals(name, "NIST_K409", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTK409", true)) {
                result = 0x0009;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(10), true) || SBStrUtils.__Global.StringEquals(name, "NIST_B409", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTB409", true)) {
                result = 0x000A;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(11), true) || SBStrUtils.__Global.StringEquals(name, "NIST_K571", true)) ||
                        SBStrUtils.__Global.StringEquals(name, "NISTK571", true)) {
                result = 0x000B;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(12), true) || SBStrUtils.__Global.StringEquals(name, "CURVE_25519", true))
                        || SBStrUtils.__Global.StringEquals(name, "CURVE25519", true)) {
                // The two Edwards-style curve names use "CURVE_25519" and "CURVE25519" as their
                // literal forms instead of a NIST prefix.
                result = 0x000C;
            } else if ((SBStrUtils.__Global.StringEquals(name, sbx200jo.a(13), true) || SBStrUtils.__Global.StringEquals(name, "CURVE_448", true)) ||
                                    SBStrUtils.__Global.StringEquals(name, "CURVE448", true)) {
                result = 0x000D;
            }
            // The result is either a code from 0 to 13 or 0x7FFF. Callers can test for 0x7FFF to
            // detect an unmatched name.
            return result;
        }
        /// <summary>
        ///  Returns the key format.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        /// <exclude/>
        public static int KeyFormatToInt(SBSSHKeyStorage.TSBSSHKeyFormat format) {
            // Maps TSBSSHKeyFormat onto the integer codes 0 to 9, in the same order that
            // IntToKeyFormat expects.
            int result;
            switch (format) {
                default: {
                        // Enum values that are not listed map to 0, the same code as kfOpenSSH. A
                        // result of 0 therefore does not prove that the input was kfOpenSSH.
                        result = 0x0000;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH:
                    {
                        result = 0x0000;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH2:
                    {
                        result = 0x0001;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfIETF:
                    {
                        result = 0x0002;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY:
                    {
                        result = 0x0003;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfX509:
                    {
                        result = 0x0004;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfBinary:
                    {
                        result = 0x0005;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfSSH1:
                    {
                        result = 0x0006;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfPGP:
                    {
                        result = 0x0007;
                        break;
                    }
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfPKCS8:
                    {
                        result = 0x0008;
                        break;
                    }
                // kfPuTTY3 takes code 9, which is separate from kfPuTTY at code 3. The two must
                // not be merged, or the round trip through IntToKeyFormat would change the format.
                case SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY3:
                    {
                        result = 0x0009;
                        break;
                    }
            }
            return result;
        }
        /// <summary>
        ///  Returns the key storage format.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exclude/>
        public static SBSSHKeyStorage.TSBSSHKeyFormat IntToKeyFormat(int value) {
            // Performs the reverse of KeyFormatToInt for the codes 0 to 9, so
            // IntToKeyFormat(KeyFormatToInt(f)) == f for every listed format.
            SBSSHKeyStorage.TSBSSHKeyFormat result;
            switch (value) {
                default: {
                        // Any code outside 0 to 9, such as -1 or 10, silently becomes kfOpenSSH.
                        // An invalid value is therefore indistinguishable from code 0 once it has
                        // been converted.
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
                        break;
                    }
                case 0x0000:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH;
                        break;
                    }
                case 0x0001:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfOpenSSH2;
                        break;
                    }
                case 0x0002:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfIETF;
                        break;
                    }
                case 0x0003:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY;
                        break;
                    }
                case 0x0004:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfX509;
                        break;
                    }
                case 0x0005:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfBinary;
                        break;
                    }
                case 0x0006:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfSSH1;
                        break;
                    }
                case 0x0007:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfPGP;
                        break;
                    }
                case 0x0008:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfPKCS8;
                        break;
                    }
                case 0x0009:
                    {
                        result = SBSSHKeyStorage.TSBSSHKeyFormat.kfPuTTY3;
                        break;
                    }
            }
            return result;
        }
    }
