/*
 * Checks one-time passwords against the HMAC-based counter scheme, using a single password
 * generator owned by the server. Each overload sets that generator's key secret and password
 * length, generates the password for the starting counter and, if it does not match, tries the
 * next FDelta counters. The starting values come from a user found by ID in the storage passed to
 * the constructor, from a user object, or straight from the arguments. None of the overloads
 * changes a user's stored counter. The nested MetaClass gives a singleton that reports the type
 * and builds new servers from a storage.
 */
using System;
using SBUtils;
using SBHMAC;
using SBOTPCommon;
using SBHashFunction;
using SBRandom;
using SBTypes;
using static SBUtils.__Global;

namespace SBOTPServer
{
    [PopulateAsyncMethods(true)]
    public class TElHOTPServer : TElOTPServer
    {
        /// <summary>
        /// Shared by all three IsPasswordValid overloads; each call overwrites its key secret and
        /// password length before generating anything.
        /// </summary>
        private TElHOTPPasswordGenerator FHOTPPasswordGenerator;

        public TElHOTPServer(TElOTPUserStorage OTPUserStorage) : base(OTPUserStorage)
        {
            byte[] Dummy;
            int HashLen;
            Dummy = EmptyArray();
            HashLen = 0;

            // The generator is built with placeholder values; every validation assigns the real
            // key secret and password length before GeneratePassword is called.
            FHOTPPasswordGenerator = new TElHOTPPasswordGenerator(Dummy, HashLen);

        }
         
        public override void Destroy()
        {

            object Obj = FHOTPPasswordGenerator;
            // FreeAndNil works on a local object reference, so the result is cast back to clear
            // the field before the base class is destroyed.
            FreeAndNil(ref Obj);
            FHOTPPasswordGenerator = Obj as TElHOTPPasswordGenerator;
            base.Destroy();
        }

        /// <summary>
        /// Looks the user up by ID in the attached storage, then checks the password against that
        /// user's counter and the look-ahead window.
        /// </summary>
        public bool IsPasswordValid(string UserId, string Password)
        {
            string Res;
            int I, Counter;
            bool Found;
            bool result;
            // The same license gate runs first in all three overloads: it throws EElLicenseError
            // only when a license key is set and package 1 is not included.
            CheckLicenseKey();
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)) )
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            result = false;
            // A missing storage and an empty storage throw different EElOTPError messages before
            // any search is done.
            if (FOTPUserStorage == null)
            {
                throw new EElOTPError("User storage is not set");
            }

            if (FOTPUserStorage.Count == 0)
            {
                throw new EElOTPError("User storage is empty");
            }

            SBRandom.__Global.SBRndSeed(EmptyArray());
            Counter = -1;
            Found = false;
            // Linear search that stops at the first entry with an equal ID that is also a
            // TElHOTPUser; an entry with the same ID but another user type is skipped.
            for (var index = 0; index <= FOTPUserStorage.Count - 1; index++)
            {
                I = index;
                if ((FOTPUserStorage[I].FUserID == UserId) && (FOTPUserStorage[I] is TElHOTPUser))
                {
                    FHOTPPasswordGenerator.PasswordLen = FOTPUserStorage[I].FPasswordLen;
                    FHOTPPasswordGenerator.KeySecret = FOTPUserStorage[I].FKeySecret;
                    Counter = (FOTPUserStorage[I] as TElHOTPUser).FCounter;
                    Found = true;
                    break;
                }
            }
            if (!Found)
            {
                throw new EElOTPError("User is not found in storage");
            }
            // The stored counter is tried first; an exact string comparison decides the match.
            Res = FHOTPPasswordGenerator.GeneratePassword(Counter);
            if (Res == Password)
            {
                result = true;
            }
            // Look-ahead window: with Counter 5 and FDelta 3, counters 6, 7 and 8 are tried after
            // 5, stopping at the first match; FDelta of zero or less means only the exact counter
            // is accepted.
            if ((!result) && (FDelta > 0))
            {
                int endDelta = FDelta;
                for (int index = 1; index <= endDelta; index++)
                {
                    I = index;
                    Res = FHOTPPasswordGenerator.GeneratePassword(Counter + I);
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
        /// Skips the storage and uses the given user's counter, key secret and password length
        /// directly; a null user throws NullReferenceException when FCounter is read.
        /// </summary>
        public bool IsPasswordValid(TElHOTPUser User, string Password)
        {

            String Res;
            int I, Counter;
            bool result = false;
            CheckLicenseKey();
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)) )
            {
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            SBRandom.__Global.SBRndSeed(EmptyArray());
            Counter = User.FCounter;
            FHOTPPasswordGenerator.KeySecret = User.FKeySecret;
            FHOTPPasswordGenerator.PasswordLen = User.FPasswordLen;
            
            Res = FHOTPPasswordGenerator.GeneratePassword(Counter);
            if (Res == Password)
            {
                result = true;
            }
            if ((!result) && (FDelta > 0))
            {
                int endDelta = FDelta;
                for (int index = 1; index <= endDelta; index++)
                {
                    I = index;
                    Res = FHOTPPasswordGenerator.GeneratePassword(Counter + I);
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
        /// Validates against values supplied by the caller, so no user object or storage is needed;
        /// Counter is the first counter tried.
        /// </summary>
        public bool IsPasswordValid(byte[] KeySecret, int PasswordLen, int Counter, string Password)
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
            FHOTPPasswordGenerator.KeySecret = KeySecret;
            FHOTPPasswordGenerator.PasswordLen = PasswordLen;
            Res = FHOTPPasswordGenerator.GeneratePassword(Counter);
            if (Res == Password)
            {
                result = true;
            }
            if ((!result) && (FDelta > 0))
            {
                int endDelta = FDelta;
                for (int index = 1; index <= endDelta; index++)
                {
                    I = index;
                    Res = FHOTPPasswordGenerator.GeneratePassword(Counter + I);
                    if (Res == Password)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public override TElOTPServer.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        /// <summary>
        /// Singleton metaclass: the static constructor creates Instance once, and the override of
        /// GetMetaClass returns it.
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
                return typeof(TElHOTPServer);
            }

            /// <summary>
            /// Creates a new server bound to the given user storage.
            /// </summary>
            public override object @new(TElOTPUserStorage OTPUserStorage)
            {
                return new TElHOTPServer(OTPUserStorage);
            }
        }
    }
}
