/*
 * Holds the settings of a PKCS#11 crypto provider, exposes a process-wide provider instance, and
 * keeps a table of elliptic-curve parameters for lookups by curve OID. The options class gets its
 * defaults in Init, copies them from another options object in Assign, and publishes each setting
 * through a property. The shared provider is built on its first request under a global lock and is
 * then reused. The curve table is filled once in its constructor and then answers key-size and
 * membership queries by a linear scan. Two byte helpers strip leading zero bytes from buffers.
 */
using System;
using SBCryptoProv;
using SBConstants;
using SBUtils;
using SBBaseClasses;
using SBLists;
namespace SBCryptoProvPKCS11
{
	/// <summary>
	/// Settings object for the PKCS#11 provider; every setting is a plain field behind a get/set
	/// property, so nothing is checked when a value is set.
	/// </summary>
	public class TElPKCS11CryptoProviderOptions : TElCustomCryptoProviderOptions
	{
		/// <summary>
		/// Fields are protected internal so that provider code in this assembly can read them
		/// directly without going through the properties.
		/// </summary>
		protected internal bool FUseForPublicKeyOperations;
		
		protected internal bool FUseForSymmetricKeyOperations;
		
		protected internal bool FUseForHashingOperations;
		
		protected internal bool FUseForNonPrivateOperations;
		
		protected internal bool FForceUseForIndirectHashingOperations;
		
		protected internal bool FDelayedPublicKeyImport;
		
		protected internal bool FThreadSafe;
		
		protected internal bool FIgnoreReportedSupportedAlgorithms;
		
		protected internal bool FNormalizeSourceLength;
		
		protected internal string FOperationPIN;
		
		protected internal byte[] FDefRSAPublicExponent;
		
		protected internal bool FAutoDetectStructAlignment;
		
		protected internal bool FCreatePublicKeyObjects;
		
		protected internal bool FSmartKeyImport;
		
		/// <summary>
		/// The base class sets up its own state before the PKCS#11 defaults are applied, so a value
		/// set here is not undone by base initialisation.
		/// </summary>
		protected internal override void Init()
		{
			base.Init();
			FUseForPublicKeyOperations = true;
			FUseForSymmetricKeyOperations = false;
			FUseForHashingOperations = false;
			FUseForNonPrivateOperations = false;
			FForceUseForIndirectHashingOperations = false;
			FDelayedPublicKeyImport = true;
			FThreadSafe = false;
			FIgnoreReportedSupportedAlgorithms = false;
			FNormalizeSourceLength = true;
			FOperationPIN = "";
			// The default exponent is stored as a three-byte array created here, so each options
			// instance owns its own copy.
			SBUtils.Unit.SetLength(ref FDefRSAPublicExponent, 3);
			FDefRSAPublicExponent[0] = 1;
			FDefRSAPublicExponent[1] = 0;
			FDefRSAPublicExponent[2] = 1;
			FAutoDetectStructAlignment = false;
			FCreatePublicKeyObjects = true;
			FSmartKeyImport = true;
		}
		
		/// <summary>
		/// Stores a clone, so a later change to the caller's array does not change the option.
		/// </summary>
		protected internal void SetDefaultRSAPublicExponent(byte[] V)
		{
			FDefRSAPublicExponent = SBUtils.Unit.CloneArray(V);
		}
		
		/// <summary>
		/// The base settings are always copied. The PKCS#11 fields are copied only when the source
		/// is also a TElPKCS11CryptoProviderOptions; for any other options type those fields keep
		/// their current values.
		/// </summary>
		public override void Assign(TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			// The cast is repeated on each line, so a source of a different type is skipped as one
			// block instead of failing on the first field.
			if ((Options as TElPKCS11CryptoProviderOptions) != null)
			{
				FUseForPublicKeyOperations = (Options as TElPKCS11CryptoProviderOptions).FUseForPublicKeyOperations;
				FUseForSymmetricKeyOperations = (Options as TElPKCS11CryptoProviderOptions).FUseForSymmetricKeyOperations;
				FUseForHashingOperations = (Options as TElPKCS11CryptoProviderOptions).FUseForHashingOperations;
				FUseForNonPrivateOperations = (Options as TElPKCS11CryptoProviderOptions).FUseForNonPrivateOperations;
				FForceUseForIndirectHashingOperations = (Options as TElPKCS11CryptoProviderOptions).FForceUseForIndirectHashingOperations;
				FDelayedPublicKeyImport = (Options as TElPKCS11CryptoProviderOptions).FDelayedPublicKeyImport;
				FThreadSafe = (Options as TElPKCS11CryptoProviderOptions).FThreadSafe;
				FIgnoreReportedSupportedAlgorithms = (Options as TElPKCS11CryptoProviderOptions).FIgnoreReportedSupportedAlgorithms;
				FNormalizeSourceLength = (Options as TElPKCS11CryptoProviderOptions).FNormalizeSourceLength;
				FOperationPIN = (Options as TElPKCS11CryptoProviderOptions).FOperationPIN;
				// The exponent is cloned so that the two options objects do not share one array;
				// the other fields are value types or strings and are copied directly.
				FDefRSAPublicExponent = SBUtils.Unit.CloneArray((Options as TElPKCS11CryptoProviderOptions).FDefRSAPublicExponent);
				FAutoDetectStructAlignment = (Options as TElPKCS11CryptoProviderOptions).FAutoDetectStructAlignment;
				FCreatePublicKeyObjects = (Options as TElPKCS11CryptoProviderOptions).FCreatePublicKeyObjects;
				FSmartKeyImport = (Options as TElPKCS11CryptoProviderOptions).FSmartKeyImport;
			}
		}
		
		
		public bool UseForPublicKeyOperations
		{
			get { return FUseForPublicKeyOperations; }
			set { FUseForPublicKeyOperations = value; }
		}
		
		public bool UseForSymmetricKeyOperations
		{
			get { return FUseForSymmetricKeyOperations; }
			set { FUseForSymmetricKeyOperations = value; }
		}
		
		public bool UseForHashingOperations
		{
			get { return FUseForHashingOperations; }
			set { FUseForHashingOperations = value; }
		}
		
		public bool UseForNonPrivateOperations
		{
			get { return FUseForNonPrivateOperations; }
			set { FUseForNonPrivateOperations = value; }
		}
		
		public bool ForceUseForIndirectHashingOperations
		{
			get { return FForceUseForIndirectHashingOperations; }
			set { FForceUseForIndirectHashingOperations = value; }
		}
		
		public bool DelayedPublicKeyImport
		{
			get { return FDelayedPublicKeyImport; }
			set { FDelayedPublicKeyImport = value; }
		}
		
		public bool ThreadSafe
		{
			get { return FThreadSafe; }
			set { FThreadSafe = value; }
		}
		
		public bool IgnoreReportedSupportedAlgorithms
		{
			get { return FIgnoreReportedSupportedAlgorithms; }
			set { FIgnoreReportedSupportedAlgorithms = value; }
		}
		
		public bool NormalizeSourceLength
		{
			get { return FNormalizeSourceLength; }
			set { FNormalizeSourceLength = value; }
		}
		
		public string OperationPIN
		{
			get { return FOperationPIN; }
			set { FOperationPIN = value; }
		}
		
		/// <summary>
		/// The getter returns the stored array itself, so writing into the returned array changes
		/// the option, while the setter always stores a clone.
		/// </summary>
		public byte[] DefaultRSAPublicExponent
		{
			get { return FDefRSAPublicExponent; }
			set { SetDefaultRSAPublicExponent(value); }
		}
		
		public bool AutoDetectStructAlignment
		{
			get { return FAutoDetectStructAlignment; }
			set { FAutoDetectStructAlignment = value; }
		}
		
		public bool CreatePublicKeyObjects
		{
			get { return FCreatePublicKeyObjects; }
			set { FCreatePublicKeyObjects = value; }
		}

		public bool SmartKeyImport
		{
			get { return FSmartKeyImport; }
			set { FSmartKeyImport = value; }
		}
		
	}
}
namespace SBCryptoProvPKCS11
{
	public partial class __Global
	{
		/// <summary>
		/// These constants alias enum members so that code can name them without the enum type in
		/// front, matching the style of the other global units.
		/// </summary>
		public const TSBPKCS11CryptoObjectOperation pcooGenerateKeyPair = TSBPKCS11CryptoObjectOperation.pcooGenerateKeyPair;
		
		public const TSBPKCS11CryptoObjectOperation pcooGenerateKey = TSBPKCS11CryptoObjectOperation.pcooGenerateKey;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreatePublicKey = TSBPKCS11CryptoObjectOperation.pcooCreatePublicKey;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreatePrivateKey = TSBPKCS11CryptoObjectOperation.pcooCreatePrivateKey;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreateDomainParams = TSBPKCS11CryptoObjectOperation.pcooCreateDomainParams;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreateSecretKey = TSBPKCS11CryptoObjectOperation.pcooCreateSecretKey;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreateCertificate = TSBPKCS11CryptoObjectOperation.pcooCreateCertificate;
		
		public const TSBPKCS11CryptoObjectOperation pcooCreateData = TSBPKCS11CryptoObjectOperation.pcooCreateData;
		
		public const TSBPKCS11CryptoContextType cctUndefined = TSBPKCS11CryptoContextType.cctUndefined;
		
		public const TSBPKCS11CryptoContextType cctSymCrypto = TSBPKCS11CryptoContextType.cctSymCrypto;
		
		public const TSBPKCS11CryptoContextType cctPKICrypto = TSBPKCS11CryptoContextType.cctPKICrypto;
		
		public const TSBPKCS11CryptoContextType cctHash = TSBPKCS11CryptoContextType.cctHash;
		
		public const TSBPKCS11CryptoContextType cctHMAC = TSBPKCS11CryptoContextType.cctHMAC;
		
		public const TSBPKCS11CryptoContextOperation ccoUndefined = TSBPKCS11CryptoContextOperation.ccoUndefined;
		
		public const TSBPKCS11CryptoContextOperation ccoEncrypt = TSBPKCS11CryptoContextOperation.ccoEncrypt;
		
		public const TSBPKCS11CryptoContextOperation ccoDecrypt = TSBPKCS11CryptoContextOperation.ccoDecrypt;
		
		public const TSBPKCS11CryptoContextOperation ccoSign = TSBPKCS11CryptoContextOperation.ccoSign;
		
		public const TSBPKCS11CryptoContextOperation ccoVerify = TSBPKCS11CryptoContextOperation.ccoVerify;
		
		public const TSBPKCS11CryptoContextOperation ccoSignDetached = TSBPKCS11CryptoContextOperation.ccoSignDetached;
		
		public const TSBPKCS11CryptoContextOperation ccoVerifyDetached = TSBPKCS11CryptoContextOperation.ccoVerifyDetached;
		
		public const TSBPKCS11CryptoContextOperation ccoHash = TSBPKCS11CryptoContextOperation.ccoHash;

		/// <summary>
		/// Lazily created shared provider; it stays null until PKCS11CryptoProvider is first
		/// called.
		/// </summary>
		internal static TElCustomCryptoProvider G_PKCS11CryptoProv;
		
		/// <summary>
		/// Double-checked creation. The first null test avoids taking the lock once the instance
		/// exists, and the second test, made under the lock, stops two threads that both saw null
		/// from each building a provider.
		/// </summary>
		public static TElCustomCryptoProvider PKCS11CryptoProvider()
		{
			if (G_PKCS11CryptoProv == null)
			{
				SBUtils.Unit.AcquireGlobalLock();
				try
				{
					// This repeat test is what keeps a single instance when a second thread waited
					// on the lock while the first one created it.
					if (G_PKCS11CryptoProv == null)
					{
						G_PKCS11CryptoProv = new TElPKCS11CryptoProvider();
						// The new instance is passed to SBUtils.Unit.RegisterGlobalObject while
						// the lock is still held, before any caller can receive it.
						SBUtils.Unit.RegisterGlobalObject(G_PKCS11CryptoProv, 110, null);
					}
				}
				finally
				{
					SBUtils.Unit.ReleaseGlobalLock();
				}
			}
			return G_PKCS11CryptoProv;
		}
		
		/// <summary>
		/// Message texts for module, session and permission errors raised by the provider.
		/// </summary>
		internal const string SModuleNotFound = "PKCS#11 module not found";
		
		internal const string SSessionNotFound = "PKCS#11 session not found";
		
		internal const string SProviderRequiresElevatedPermissions = "TElPKCS11CryptoProvider requires elevated permissions";
		
		/// <summary>
		/// Scheme names kept as byte-array constants so they can be compared with algorithm-scheme
		/// parameters without a string conversion.
		/// </summary>
		public static readonly TByteArrayConst SB_ALGSCHEME_PKCS1 = (TByteArrayConst)"pkcs#1";
		
		public static readonly TByteArrayConst SB_ALGSCHEME_OAEP = (TByteArrayConst)"oaep";
		
		public static readonly TByteArrayConst SB_ALGSCHEME_PSS = (TByteArrayConst)"pss";
		
		public static TByteArrayConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (TByteArrayConst)"pkcs#1";
		
	}
}
namespace SBCryptoProvPKCS11
{
	/// <summary>
	/// Table of known elliptic curves, each holding a name, an OID byte array and a key size in
	/// bits; lookups match on the OID bytes only.
	/// </summary>
	internal class TElPKCS11ECParamsDirectory : TSBDisposableBase
	{
		/// <summary>
		/// Holds TElPKCS11KnownECCurveInfo items in the order they were added; that order decides
		/// which entry wins when two share an OID.
		/// </summary>
		protected ArrayList FKnownCurves;
		
		/// <summary>
		/// Called once from the constructor. Each call appends one entry, so the table order
		/// follows these lines and no name or OID is checked for repeats.
		/// </summary>
		protected void AddPredefinedCurves()
		{
			AddKnownCurve("secp112r1", SBUtils.Unit.CreateByteArrayConst(""), 112);
			AddKnownCurve("secp112r2", SBUtils.Unit.CreateByteArrayConst(""), 112);
			AddKnownCurve("secp128r1", SBUtils.Unit.CreateByteArrayConst(""), 128);
			AddKnownCurve("secp128r2", SBUtils.Unit.CreateByteArrayConst(""), 128);
			AddKnownCurve("secp160k1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "\t"), 160);
			AddKnownCurve("secp160r1", SBUtils.Unit.CreateByteArrayConst(""), 160);
			AddKnownCurve("secp160r2", SBUtils.Unit.CreateByteArrayConst(""), 160);
			AddKnownCurve("secp192k1", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("secp224k1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + " "), 224);
			AddKnownCurve("secp224r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "!"), 224);
			AddKnownCurve("secp256k1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "\n"), 256);
			AddKnownCurve("secp384r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "\""), 384);
			AddKnownCurve("secp521r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "#"), 521);
			AddKnownCurve("X9_62_prime192v1", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime192v2", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime192v3", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("X9_62_prime239v1", SBUtils.Unit.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime239v2", SBUtils.Unit.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime239v3", SBUtils.Unit.CreateByteArrayConst(""), 239);
			AddKnownCurve("X9_62_prime256v1", SBUtils.Unit.CreateByteArrayConst(""), 256);
			AddKnownCurve("sect113r1", SBUtils.Unit.CreateByteArrayConst(""), 113);
			AddKnownCurve("sect113r2", SBUtils.Unit.CreateByteArrayConst(""), 113);
			AddKnownCurve("sect131r1", SBUtils.Unit.CreateByteArrayConst(""), 131);
			AddKnownCurve("sect131r2", SBUtils.Unit.CreateByteArrayConst(""), 131);
			AddKnownCurve("sect163k1", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect163r1", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect163r2", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("sect193r1", SBUtils.Unit.CreateByteArrayConst(""), 193);
			AddKnownCurve("sect193r2", SBUtils.Unit.CreateByteArrayConst(""), 193);
			AddKnownCurve("sect233k1", SBUtils.Unit.CreateByteArrayConst(""), 233);
			AddKnownCurve("sect233r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "\x1B"), 233);
			AddKnownCurve("sect239k1", SBUtils.Unit.CreateByteArrayConst(""), 239);
			AddKnownCurve("sect283k1", SBUtils.Unit.CreateByteArrayConst(""), 283);
			AddKnownCurve("sect283r1", SBUtils.Unit.CreateByteArrayConst(""), 283);
			AddKnownCurve("sect409k1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "$"), 409);
			AddKnownCurve("sect409r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "%"), 409);
			AddKnownCurve("sect571k1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "&"), 571);
			AddKnownCurve("sect571r1", SBUtils.Unit.CreateByteArrayConst("\x2B\x81\x4" + "\0" + "'"), 571);
			AddKnownCurve("X9_62_c2pnb163v1", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb163v2", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb163v3", SBUtils.Unit.CreateByteArrayConst(""), 163);
			AddKnownCurve("X9_62_c2pnb176v1", SBUtils.Unit.CreateByteArrayConst(""), 176);
			AddKnownCurve("X9_62_c2tnb191v1", SBUtils.Unit.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2tnb191v2", SBUtils.Unit.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2tnb191v3", SBUtils.Unit.CreateByteArrayConst(""), 191);
			AddKnownCurve("X9_62_c2pnb208w1", SBUtils.Unit.CreateByteArrayConst("\x2a\x86" + "H" + "\xce" + "=\x3" + "\0" + "\n"), 208);
			AddKnownCurve("X9_62_c2tnb239v1", SBUtils.Unit.CreateByteArrayConst("\x2a\x86" + "H" + "\xce" + "=\x3" + "\0" + "\x0B"), 239);
			AddKnownCurve("X9_62_c2tnb239v2", SBUtils.Unit.CreateByteArrayConst("\x2a\x86" + "H" + "\xce" + "=\x3" + "\0" + "\x0C"), 239);
			AddKnownCurve("X9_62_c2tnb239v3", SBUtils.Unit.CreateByteArrayConst("\x2a\x86" + "H" + "\xce" + "=\x3" + "\0" + "\r"), 239);
			AddKnownCurve("X9_62_c2pnb272w1", SBUtils.Unit.CreateByteArrayConst(""), 272);
			AddKnownCurve("X9_62_c2pnb304w1", SBUtils.Unit.CreateByteArrayConst(""), 304);
			AddKnownCurve("X9_62_c2tnb359v1", SBUtils.Unit.CreateByteArrayConst(""), 359);
			AddKnownCurve("X9_62_c2pnb368w1", SBUtils.Unit.CreateByteArrayConst(""), 368);
			AddKnownCurve("X9_62_c2tnb431r1", SBUtils.Unit.CreateByteArrayConst(""), 431);
			AddKnownCurve("brainpoolP160r1", SBUtils.Unit.CreateByteArrayConst(""), 160);
			AddKnownCurve("brainpoolP160t1", SBUtils.Unit.CreateByteArrayConst(""), 160);
			AddKnownCurve("brainpoolP192r1", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("brainpoolP192t1", SBUtils.Unit.CreateByteArrayConst(""), 192);
			AddKnownCurve("brainpoolP224r1", SBUtils.Unit.CreateByteArrayConst(""), 224);
			AddKnownCurve("brainpoolP224t1", SBUtils.Unit.CreateByteArrayConst(""), 224);
			AddKnownCurve("brainpoolP256r1", SBUtils.Unit.CreateByteArrayConst(""), 256);
			AddKnownCurve("brainpoolP256t1", SBUtils.Unit.CreateByteArrayConst(""), 256);
			AddKnownCurve("brainpoolP320r1", SBUtils.Unit.CreateByteArrayConst(""), 320);
			AddKnownCurve("brainpoolP320t1", SBUtils.Unit.CreateByteArrayConst(""), 320);
			AddKnownCurve("brainpoolP384r1", SBUtils.Unit.CreateByteArrayConst(""), 384);
			AddKnownCurve("brainpoolP384t1", SBUtils.Unit.CreateByteArrayConst(""), 384);
			AddKnownCurve("brainpoolP512r1", SBUtils.Unit.CreateByteArrayConst(""), 512);
			AddKnownCurve("brainpoolP512t1", SBUtils.Unit.CreateByteArrayConst(""), 512);
			AddKnownCurve("curve25519", SBUtils.Unit.CreateByteArrayConst(""), 256);
		}
		
		/// <summary>
		/// The list must exist before AddPredefinedCurves runs, because AddKnownCurve appends to it
		/// directly.
		/// </summary>
		public TElPKCS11ECParamsDirectory() : base()
		{
			FKnownCurves = new ArrayList();
			AddPredefinedCurves();
		}
		
		/// <summary>
		/// The field is passed through an object local because the ref parameter is typed object,
		/// and the local is then stored back into the field before base cleanup runs.
		/// </summary>
		public override void Destroy()
		{
			object Curves = FKnownCurves;
			SBUtils.Unit.FreeAndNil(ref Curves);
			FKnownCurves = (ArrayList)Curves;
			base.Destroy();
		}
		
		/// <summary>
		/// Clones the OID so that the entry does not share the caller's array, then appends the
		/// entry without checking whether the name or OID is already present.
		/// </summary>
		public void AddKnownCurve(string Name, byte[] CurveOID, int KeyBits)
		{
			TElPKCS11KnownECCurveInfo Item;
			Item = new TElPKCS11KnownECCurveInfo();
			Item.FName = Name;
			Item.FOID = SBUtils.Unit.CloneArray(CurveOID);
			Item.FBits = KeyBits;
			FKnownCurves.Add(Item);
		}
		
		/// <summary>
		/// Scans in insertion order and returns the bit size of the first entry whose OID bytes
		/// match; it returns 0 when no entry matches, so 0 means unknown rather than a real size.
		/// </summary>
		public int GetKeyBits(byte[] CurveOID)
		{
			int i;
			int result;
			result = 0;
			for (i = 0; i <= FKnownCurves.Count - 1; i++)
			{
				if (SBUtils.Unit.CompareContent((FKnownCurves[i] as TElPKCS11KnownECCurveInfo).FOID, CurveOID))
				{
					result = (FKnownCurves[i] as TElPKCS11KnownECCurveInfo).FBits;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Uses the same first-match scan as GetKeyBits but reports only whether a match exists.
		/// </summary>
		public bool IsKnownCurve(byte[] CurveOID)
		{
			int i;
			bool result;
			result = false;
			for (i = 0; i <= FKnownCurves.Count - 1; i++)
			{
				if (SBUtils.Unit.CompareContent((FKnownCurves[i] as TElPKCS11KnownECCurveInfo).FOID, CurveOID))
				{
					result = true;
					break;
				}
			}
			return result;
		}
		
	}
}
namespace SBCryptoProvPKCS11
{
	public partial class __Global
	{
		/// <summary>
		/// Shared curve table, created on first use by PKCS11ECParamsDirectory.
		/// </summary>
		internal static TElPKCS11ECParamsDirectory G_PKCS11ECParamsDirectory;
		
		/// <summary>
		/// Builds the table on the first call and returns the same instance afterwards; unlike
		/// PKCS11CryptoProvider, no lock is taken.
		/// </summary>
		internal static TElPKCS11ECParamsDirectory PKCS11ECParamsDirectory()
		{
			if (G_PKCS11ECParamsDirectory == null)
			{
				G_PKCS11ECParamsDirectory = new TElPKCS11ECParamsDirectory();
			}
			return G_PKCS11ECParamsDirectory;
		}
		
		/// <summary>
		/// Returns a copy of the first Size bytes of Buffer without their leading zeros. For
		/// example, Buffer {0,0,5,7} with Size 4 stops at i = 2 and copies the two bytes {5,7}.
		/// When all Size bytes are zero, i reaches Size and a zero-length copy is requested. Size
		/// must not exceed Buffer.Length.
		/// </summary>
		internal static byte[] TruncateZeros(byte[] Buffer, int Size)
		{
			int i;
			byte[] result;
			i = 0;
			// The bound is tested before Buffer[i], so the scan never reads past Size even when
			// every byte is zero.
			while ((i <= Size - 1) && (Buffer[i] == 0))
			{
				i++;
			}
			// The count is Size - i, so bytes of Buffer beyond Size are never part of the result.
			result = SBUtils.Unit.CloneArray(Buffer, i, Size - i + 0);
			return result;
		}
		
		/// <summary>
		/// Strips leading zero bytes and never returns an empty result. For example, {0,0,1,2}
		/// becomes {1,2}, while {0,0}, an empty array or null each become the single byte {0}.
		/// </summary>
		internal static byte[] TrimParam(byte[] Par)
		{
			int i;
			byte[] result;
			i = 0;
			// Null is treated as length 0 here, so the loop does not run and Par is never indexed.
			while ((i < (Par != null ? Par.Length : 0)) && (Par[i] == 0))
			{
				i++;
			}
			result = SBStrUtils.Unit.Copy(Par, i, (Par != null ? Par.Length : 0) - i);
			// An empty result, from input that was null, empty or all zeros, is replaced by one
			// zero byte, so callers always get at least one byte.
			if ((result != null ? result.Length : 0) == 0)
			{
				SBUtils.Unit.SetLength(ref result, 1);
				result[0] = 0;
			}
			return result;
		}
		
	}
	
	/// <summary>
	/// Empty subclass that makes the __Global members reachable as SBCryptoProvPKCS11.Unit, in the
	/// same way other units are reached through their Unit class.
	/// </summary>
	public class Unit : __Global
	{
	}
}
