/*
 * Produces one-time passwords from a stored key secret and password length. TElOTPClient holds the
 * secret, the length and a hash algorithm number. The counter client (TElHOTPClient) and the time
 * client (TElTOTPClient) each own a password generator. On every GetPassword call they run a
 * license check, seed the random source, copy the current settings into their generator and return
 * what it produces. Each class has a MetaClass singleton that reports the concrete type and builds
 * new instances from a secret and a length.
 */
namespace SBOTPClient
{

    using System;
    using SBOTPCommon;
    using SBUtils;
    using SBRandom;
    using SBBaseClasses;
    using static SBUtils.__Global;
    using static SBRandom.__Global;
    [SBTypes.PopulateAsyncMethods(true)]

    public class TElHOTPClient : TElOTPClient
    {
        /// <summary>
        /// Created once in the constructor and then reused. GetPassword copies the current settings
        /// into it before every use, so later changes made through KeySecret or PasswordLen take
        /// effect.
        /// </summary>
        private TElHOTPPasswordGenerator FHOTPPasswordGenerator;

        public TElHOTPClient(byte[] KeySecret, int PasswordLength) : base(KeySecret, PasswordLength)
        {
            // Runs after the base constructor, so it replaces whatever hash algorithm value the
            // base left in place.
            FHashAlgorithm = 29441; //set hotp hashing algorithm
            // PasswordLen reads the value the base constructor has just stored, so it equals
            // PasswordLength here.
            FHOTPPasswordGenerator = new TElHOTPPasswordGenerator(KeySecret, PasswordLen);
        }

        /// <summary>
        /// Frees the owned generator before the base releases the secret. FreeAndNil takes an
        /// object by reference, so the field goes through a local and receives the value written
        /// back.
        /// </summary>
        public override void Destroy()
        {
            object Obj = FHOTPPasswordGenerator;
            FreeAndNil(ref Obj);
            FHOTPPasswordGenerator = (TElHOTPPasswordGenerator)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Returns the password for the given counter value by delegating to the generator after
        /// the license check.
        /// </summary>
        public string GetPassword(int Counter)
        {
            string Result;
            CheckLicenseKey();
            // Throws only when a license key is set and lacks package 1; with no key set, the
            // outcome is left to CheckLicenseKey.
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            SBRndSeed(new byte[0]);

            // Copying the secret and length here keeps the generator in step with property changes
            // made after construction.
            FHOTPPasswordGenerator.KeySecret = FKeySecret;
            FHOTPPasswordGenerator.PasswordLen = FPasswordLen;
            Result = FHOTPPasswordGenerator.GeneratePassword(Counter);
            return Result;
        }

        public override TElOTPClient.MetaClass GetMetaClass()
        {
            return SBOTPClient.TElHOTPClient.MetaClass.Instance;
        }

        /// <summary>
        /// Hides the base MetaClass with one that reports and builds TElHOTPClient. Code holding
        /// only a TElOTPClient.MetaClass can therefore create the matching subtype.
        /// </summary>
        new public class MetaClass : TElOTPClient.MetaClass
        {
            /// <summary>
            /// Single shared instance, built once by the static constructor; the protected
            /// constructor keeps other code from creating more.
            /// </summary>
            public static readonly TElHOTPClient.MetaClass Instance;
            static MetaClass()
            {
                Instance = new SBOTPClient.TElHOTPClient.MetaClass();
            }
            protected MetaClass()
            {
            }
            public override System.Type ActualType()
            {
                return typeof(TElHOTPClient);
            }
            public override object @new(byte[] KeySecret, int PasswordLength)
            {
                return new TElHOTPClient(KeySecret, PasswordLength);
            }
        }
    }
    [SBTypes.PopulateAsyncMethods(true)]

    public class TElOTPClient : TElOTPClass
    {
        /// <summary>
        /// Set by the subclass constructors. The time client exposes it as HashAlgorithm and copies
        /// it into its generator on every call.
        /// </summary>
        protected int FHashAlgorithm;

        /// <summary>
        /// Passes no owner to the base class and stores the CloneArray result of the given secret.
        /// </summary>
        public TElOTPClient(byte[] KeySecret, int PasswordLength) : base(null)
        {
            FKeySecret = CloneArray(KeySecret);
            FPasswordLen = PasswordLength;
        }

        /// <summary>
        /// Releases the stored secret array before base teardown.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref FKeySecret);
            base.Destroy();
        }

        /// <summary>
        /// Goes through the virtual accessors of TElOTPClass, so a new value is stored as its
        /// CloneArray result.
        /// </summary>
        public byte[] KeySecret { get => GetKeySecret(); set => SetKeySecret(value); }
        public int PasswordLen { get => FPasswordLen; set => FPasswordLen = value; }

        public virtual MetaClass GetMetaClass()
        {
            return SBOTPClient.TElOTPClient.MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly TElOTPClient.MetaClass Instance;
            static MetaClass()
            {
                Instance = new SBOTPClient.TElOTPClient.MetaClass();
            }
            protected MetaClass()
            {
            }
            public virtual System.Type ActualType()
            {
                return typeof(TElOTPClient);
            }
            public virtual object @new(byte[] KeySecret, int PasswordLength)
            {
                return new TElOTPClient(KeySecret, PasswordLength);
            }
        }
    }
    [SBTypes.PopulateAsyncMethods(true)]

    public class TElTOTPClient : TElOTPClient
    {
        private TElTOTPPasswordGenerator FTOTPPasswordGenerator;
        /// <summary>
        /// Defaults to 30 in the constructor and is handed to the generator as TimeInterval on
        /// every call.
        /// </summary>
        protected int FTimeInterval;

        public TElTOTPClient(byte[] KeySecret, int PasswordLength) : base(KeySecret, PasswordLength)
        {
            FHashAlgorithm = 29441;
            FTimeInterval = 30;
            // Passes the constructor argument directly; at this point it equals the stored length.
            FTOTPPasswordGenerator = new TElTOTPPasswordGenerator(KeySecret, PasswordLength);
        }

        public override void Destroy()
        {
            object Obj = FTOTPPasswordGenerator;
            FreeAndNil(ref Obj);
            FTOTPPasswordGenerator = (TElTOTPPasswordGenerator)Obj;
            base.Destroy();
        }

        /// <summary>
        /// Uses the current UTC time from UTCNow.
        /// </summary>
        public string GetPassword()
        {
            string Result = GetPassword(UTCNow());
            return Result;
        }

        /// <summary>
        /// Takes the moment explicitly, so a password can be produced for any time, for example a
        /// neighbouring interval.
        /// </summary>
        public string GetPassword(DateTime Time)
        {
            string Result;
            CheckLicenseKey();
            if ((SwSLicenseKeySet()) && (!SwSPackageIncluded(1)))
            {
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            }

            SBRndSeed(new byte[0]);

            FTOTPPasswordGenerator.KeySecret = FKeySecret;
            FTOTPPasswordGenerator.PasswordLen = FPasswordLen;
            // Unlike the counter client, this also copies the hash algorithm and interval. Changes
            // made through HashAlgorithm and TimeInterval therefore apply on the next call.
            FTOTPPasswordGenerator.HashAlgorithm = FHashAlgorithm;
            FTOTPPasswordGenerator.TimeInterval = FTimeInterval;

            Result = FTOTPPasswordGenerator.GeneratePassword(Time);
            return Result;
        }

        public int TimeInterval { get => FTimeInterval; set => FTimeInterval = value; }
        public int HashAlgorithm { get => FHashAlgorithm; set => FHashAlgorithm = value; }

        public override TElOTPClient.MetaClass GetMetaClass()
        {
            return SBOTPClient.TElTOTPClient.MetaClass.Instance;
        }

        new public class MetaClass : TElOTPClient.MetaClass
        {
            public static readonly TElTOTPClient.MetaClass Instance;
            static MetaClass()
            {
                Instance = new SBOTPClient.TElTOTPClient.MetaClass();
            }
            protected MetaClass()
            {
            }
            public override System.Type ActualType()
            {
                return typeof(TElTOTPClient);
            }
            public override object @new(byte[] KeySecret, int PasswordLength)
            {
                return new TElTOTPClient(KeySecret, PasswordLength);
            }
        }
    }
}
