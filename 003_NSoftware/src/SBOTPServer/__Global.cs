/*
 * String constants that name the OTP, HOTP and TOTP user kinds.
 */
namespace SBOTPServer
{
    public static class __Global
    {
        public const string OTPUser = "OTPUser";
        public const string HOTPUser = "HOTPUser";
        public const string TOTPUser = "TOTPUser";
    }
}
