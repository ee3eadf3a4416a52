/*
 * Checks time-based one-time passwords. Each check loads a key, password length, time interval and
 * hash algorithm into one shared generator, produces the expected password for the given moment
 * and compares it with the supplied string. The user-ID overloads take these settings from the
 * first matching TOTP user in the inherited storage, and the user-object overload reads them from
 * that object before passing them to the settings overload. When the exact step does not match and
 * Delta is positive, neighbouring steps are tried in widening order. A nested metaclass lets code
 * create this server type through the base metaclass.
 */
using System;
using System.Runtime.CompilerServices;
using SBHMAC;
using SBHashFunction;
using SBOTPCommon;
using SBTypes;
using SBUtils;
using static SBUtils.__Global;

namespace SBOTPServer
{
    [PopulateAsyncMethods(true)]
    public class TElTOTPServer : TElOTPServer
    {
        /// <summary>
        /// Shared by all checks; each one overwrites its settings, so the generator keeps those of
        /// the most recent call.
        /// </summary>
        private TElTOTPPasswordGenerator FTOTPPasswordGenerator;

        public TElTOTPServer(TElOTPUserStorage OTPUserStorage) : base(OTPUserStorage)
        {
            // The generator starts with an empty key and zero length; every check assigns all four
            // settings before it generates a password.
            byte[] Dummy = EmptyArray();
            int HashLen = 0;
            FTOTPPasswordGenerator = new TElTOTPPasswordGenerator(Dummy, HashLen);
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    
        /// <summary>
        /// Checks against the current UTC time.
        /// </summary>
        public bool IsPasswordValid(string UserId, string Password)
        {
            bool result = IsPasswordValid(UserId, Password, UTCNow());
            return result;
        }

        public bool IsPasswordValid(string UserId, string Password, DateTime Time)
        {
            CheckLicenseKey();
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)) )
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            string Res;
            int I;
            bool Found;
            bool result = false;
            // A missing or empty storage and an unknown ID each raise EElOTPError instead of
            // returning false, so callers can tell these cases apart from a wrong password.
            if (FOTPUserStorage == null)
            {
                throw new EElOTPError("User storage is not set");
            }

            if (FOTPUserStorage.Count == 0)
            {
                throw new EElOTPError("User storage is empty");
            }

            SBRandom.__Global.SBRndSeed(EmptyArray());
            Found = false;
            for (var index = 0; index <= FOTPUserStorage.Count - 1; index++)
            {
                I = index;
                // A user whose ID matches but which is not a TOTP user is passed over, and the
                // search continues to later entries.
                if ((FOTPUserStorage[I].FUserID == UserId) && (FOTPUserStorage[I] is TElTOTPUser))
                {
                    FTOTPPasswordGenerator.PasswordLen = FOTPUserStorage[I].FPasswordLen;
                    FTOTPPasswordGenerator.KeySecret = FOTPUserStorage[I].FKeySecret;
                    FTOTPPasswordGenerator.TimeInterval = (FOTPUserStorage[I] as TElTOTPUser).FTimeInterval;
                    FTOTPPasswordGenerator.HashAlgorithm = (FOTPUserStorage[I] as TElTOTPUser).FHashAlgorithm;
                    Found = true;
                    break;
                }
            }
            if (!Found)
            {
                throw new EElOTPError("User is not found in storage");
            }

            // The password is compared as an exact string match.
            Res = FTOTPPasswordGenerator.GeneratePassword(Time);
            if (Res == Password)
            {
                result = true;
            }
            // Steps are tried alternately ahead of and behind the given time. With Delta 2 and a
            // 30-second interval, the order is T, T+30, T-30, T+60, T-60, and the search stops at
            // the first match, so there are at most 2*Delta+1 generations.
            if ((!result) && (FDelta > 0))
            {
                for (var index = 1; index <= FDelta; index++)
                {
                    I = index;
                    Res = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, I * FTOTPPasswordGenerator.TimeInterval));
                    if (Res == Password)
                    {
                        result = true;
                        break;
                    }
                    Res = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, -I * FTOTPPasswordGenerator.TimeInterval));
                    if (Res == Password)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
    
        /// <summary>
        /// Uses the current UTC time, like the ID overload.
        /// </summary>
        public bool IsPasswordValid(TElTOTPUser User, string Password)
        {
            bool result = IsPasswordValid(User, Password, UTCNow());
            return result;
        }

        public bool IsPasswordValid(TElTOTPUser User, string Password, DateTime Time)
        {
            bool result = IsPasswordValid(User.FKeySecret, User.FPasswordLen, User.FTimeInterval, User.FHashAlgorithm, Password, Time);
            return result;
        }

        /// <summary>
        /// Unlike the ID overloads, this needs no storage. It applies the given settings to the
        /// shared generator and then uses the same exact-step and Delta search.
        /// </summary>
        public bool IsPasswordValid(byte[] KeySecret, int PasswordLen, int TimeInterval, int HashAlgorithm, string Password, DateTime Time)
        {
            string Res;
            int I;
            bool result = false;
            CheckLicenseKey();
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)) )
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            SBRandom.__Global.SBRndSeed(EmptyArray());
            FTOTPPasswordGenerator.KeySecret = KeySecret;
            FTOTPPasswordGenerator.PasswordLen = PasswordLen;
            FTOTPPasswordGenerator.TimeInterval = TimeInterval;
            FTOTPPasswordGenerator.HashAlgorithm = HashAlgorithm;

            Res = FTOTPPasswordGenerator.GeneratePassword(Time);
            if (Res == Password)
            {
                result = true;
            }
            if ((!result) && (FDelta > 0))
            {
                // Delta is copied once, so the number of steps tried is fixed when the search
                // begins.
                int endDelta = FDelta;
                for (int index = 1; index <= endDelta; index++)
                {
                    I = index;
                    Res = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, I * FTOTPPasswordGenerator.TimeInterval));
                    if (Res == Password)
                    {
                        result = true;
                        break;
                    }
                    Res = FTOTPPasswordGenerator.GeneratePassword(DateTimeAddSeconds(Time, -I * FTOTPPasswordGenerator.TimeInterval));
                    if (Res == Password)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the derived singleton, so code working with a base server reference gets a
        /// metaclass that creates TElTOTPServer.
        /// </summary>
        public override TElOTPServer.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Hides the base Instance with its own singleton and overrides both members so they report
        /// and construct this type.
        /// </summary>
        public new class MetaClass : TElOTPServer.MetaClass
        {
            public new static readonly MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElTOTPServer);
            }

            public override object @new(TElOTPUserStorage OTPUserStorage)
            {
                return new TElTOTPServer(OTPUserStorage);
            }
        }
    }
}
