/// <summary>
/// Maps the hash names SHA1, SHA256 and SHA512 to the algorithm codes 29441, 29443 and 29445. Any
/// other name is passed with code 1048577 to sbx200jo.b, and if that call returns, the SHA1 code
/// 29441 comes back.
/// </summary>
public class OfficeThumbprintAlgorithm {
        public static int FromName(string Name) {
            int result = 29441;
            if (SBStrUtils.__Global.StringEquals(Name, "SHA1", true)) {
                result = 29441;
            } else if (SBStrUtils.__Global.StringEquals(Name, "SHA256", true)) {
                result = 29443;
            } else if (SBStrUtils.__Global.StringEquals(Name, "SHA512", true)) {
                result = 29445;
            } else {
                sbx200jo.b(1048577, "Unsupported hash algorithm");
            }

            return result;
        }
}
