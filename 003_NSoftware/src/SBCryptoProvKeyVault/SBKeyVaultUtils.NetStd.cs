/*
 * Implements the single key container of the Key Vault crypto provider. It mostly forwards to the
 * provider's Internal methods and keeps its own state only for private keys that are waiting for a
 * certificate. Importing a key pair takes two calls in order. AddKeyPair checks the private key
 * (RSA of 2048, 3072 or 4096 bits, or one of four EC curves), exports its secret data and keeps it
 * in FTempKeys under a handle built from the supplied or generated key ID. AddObject, given an
 * X.509 certificate and the same key ID in Params, then joins the certificate and that key into a
 * PFX blob and hands it to InternalImport. Keys, objects and listings otherwise come from the
 * provider; acquired items are tied to this container so the release methods can check where they
 * came from.
 */
using System;
using SBBase64;
using SBCrypto;
using SBConstants;
using SBASN1Tree;
using SBJWT;
using SBJSON;
using SBZStream;
using SBRSA;
using SBDSA;
using SBECC;
using SBPEM;
using SBPKCS8;
using SBPKCS11;
using SBPKCS12;
using SBPublicKeyCrt;
using SBPrivateKeyCrt;
using SBKDF;
using SBKDFIntf;
using SBECNamedCurves;
using SBAzureAD;
using SBHTTPSConnection;
using SBHTTPSConnectionIntf;
using SBHTTPSClient;
using SBSSH2KeyStorage;
using SBSSHTransport;
using SBSSHKeyStorageIntf;
using SBkrb5keytab;
using SBCustomCertStorage;
using SBStringList;
using SBCryptoProvUtils;
using SBStrUtils;
using SBUtils;
using SBRSAKeyXmlFormatUpgrade;
using SBDSAKeyXmlFormatUpgrade;
using SBECCKeyXmlFormatUpgrade;
using SBEd25519Ed448KeyXmlFormatUpgrade;
using SBSHA;
using SBMD;
using SBMath;
using SBHMAC;
using SBPasswordProcessing;
using SBAES;
using SBRandom;
using SBBlowfish;
using SBTDES;
using SBPBKDF2Base;
using SBPBKDF1;
using SBPBKDF2;
using SBOAEP;
using SBPSS;
using SBAsymmetricCrypto;
using SBKeyNoteSignatures;
using SBKeyNoteVerifier;
using SBKeyNoteManager;
using SBPGPUtils;
using SBPGPConsts;
using SBTripleDES;
using SBPKCS8BaseInfo;
using SBPFX;
using SBPKCS8Utils;
using SBCryptoProv;
using SBStringUtils;
using SBFieldArithmetics;
using SBDHKeyXmlFormatUpgrade;
using SBDSAUtils;
using SBECCConstants;
using SBECCrypto;
using SBPGPAntispam;
using SBFile;
using SBMIME;
using SBAlgorithmIdentifier;
using SBASN1;
using SBConstantHeap;
using SBConstants;
using SBDH;
using SBDHKeyCertAdapters;
using SBDynArray;
using SBECKeyXmlFormatUpgrade;
using SBEd25519Ed448KeyCertAdapters;
using SBError;
using SBKeyNote;
using SBPSSParams;
using SBPSSParamsProxy;
using SBPKIXAttrCertProxy;
using SBPGPCertStorage;
using SBPGPKeyStorage;
using SBPGPKR;
using SBPGPKRCommon;
using SBPGPKRCore;
using SBPGPKRFile;
using SBPGPSubprocess;
using SBPGPKeyring;
using SBPGPKeyringPGPKR;
using SBSHA3;
using SBSHAKE;
using SBPKIXAttrCert;
using SBCustomCertStorageProxy;
using SBWinCertStorage;
using SBPGPKey;
using SBPGPKeyringClasses;
using SBPGPMessageProcessing;
using SBPGPMessages;
using SBPGPMessagesCommon;
using SBPGPParserClasses;
using SBPGPSignatureInfo;
using SBX509;
using SBX509KeyStore;
using SBPGPKeyringIntf;
using SBTCPCustomClient;
using SBBlockCipher;
using SBBlockCipherIntf;
using SBAES128KeyWrap;
using SBCMSAAD;
using SBRDN;
using SBTSPIntf;
using SBX509Ext;
using SBX509ExtIntf;
using SBCRL;
using SBCustomCertStorageIntf;
using SBX509Common;
using SBSymmetricCrypto;
using SBCMSRecipientInfo;
using SBCMSCore;
using SBCMSCMSCore;
using SBCMSAttributes;
using SBCMSAuthDataMessage;
using SBStreams;
using SBODBCCertStorage;
using SBLDAPCertStorage;
using SBMSCertStorage;
using TTimer = System.Threading.Timer;

namespace SBCryptoProvKeyVault
{
	#region TElKeyVaultCryptoKeyContainer

	/// <summary>
	/// Instances are made by the MetaClass factory below or directly with a provider. The provider
	/// must be a TElKeyVaultCryptoProvider, because most members cast FCryptoProvider to that type.
	/// </summary>
	internal class TElKeyVaultCryptoKeyContainer : SBCryptoProv.TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Access mode set by Open and reset to kcamDefault by Close. Open checks
		/// SupportsAccessMode first, so only kcamDefault or kcamLocalMachine is ever stored.
		/// </summary>
		protected internal SBCryptoProv.TSBKeyContainerAccessMode FAccessMode;

		/// <summary>
		/// Critical section taken by Lock and released by Unlock, so callers must pair those two
		/// calls. Destroy frees it.
		/// </summary>
		protected internal SBThreading.TElCriticalSection FLock;

		/// <summary>
		/// Read-only flag given to Open and reported by GetIsReadOnly. Close clears it.
		/// </summary>
		protected internal bool FReadOnly;

		/// <summary>
		/// Pending private keys. Each string is a key handle, and the object attached to it is a
		/// TElKeyVaultTempKey that owns the exported key bytes. The list is created by the first
		/// AddTempKey; AddObject removes an entry once it has been imported, and ClearTempKeys
		/// frees what is left.
		/// </summary>
		protected internal SBStringList.TElStringList FTempKeys;

		/// <summary>
		/// Stores RSA key data with its bit size under the handle made from ID and returns the list
		/// index. The list is created on first use with CaseSensitive off, which governs how the
		/// IndexOf lookups in this class compare handles.
		/// </summary>
		protected internal int AddTempKey(int Bits, byte[] ID, byte[] Value)
		{
			if (FTempKeys == null)
			{
				FTempKeys = new SBStringList.TElStringList();
				FTempKeys.CaseSensitive = false;
			}
			string name = SBUtils.Unit.StringOfBytes(ID);
			int result = FTempKeys.AddObject(name, new TElKeyVaultTempKey(Bits, Value));
			SBUtils.Unit.ReleaseString(ref name);
			return result;
		}

		/// <summary>
		/// Same as the bit-size overload, but records an EC curve name such as P-384 in place of a
		/// bit size.
		/// </summary>
		protected internal int AddTempKey(string Curve, byte[] ID, byte[] Value)
		{
			if (FTempKeys == null)
			{
				FTempKeys = new SBStringList.TElStringList();
				FTempKeys.CaseSensitive = false;
			}
			string name = SBUtils.Unit.StringOfBytes(ID);
			int result = FTempKeys.AddObject(name, new TElKeyVaultTempKey(Curve, Value));
			SBUtils.Unit.ReleaseString(ref name);
			return result;
		}

		/// <summary>
		/// Rejects a caller-supplied key ID, with the same error, in three cases: the name fails
		/// IsNameValid, a pending temp key already uses it, or the provider reports an existing
		/// object with that name. Only IDs taken from Params are checked; generated IDs skip this
		/// method.
		/// </summary>
		protected internal void CheckKeyID(byte[] ID)
		{
			string name = SBUtils.Unit.StringOfBytes(ID);
			if (!SBKeyVault.TElKeyVaultUtils.IsNameValid(name))
			{
				throw new EElKeyVaultCryptoProviderError(88069, "Invalid key property");
			}
			if ((FTempKeys != null) && (FTempKeys.IndexOf(name) >= 0))
			{
				throw new EElKeyVaultCryptoProviderError(88069, "Invalid key property");
			}
			if ((FCryptoProvider as TElKeyVaultCryptoProvider).InternalObjectExists(name))
			{
				throw new EElKeyVaultCryptoProviderError(88069, "Invalid key property");
			}
			SBUtils.Unit.ReleaseString(ref name);
		}

		/// <summary>
		/// Frees every temp key and then the list itself, leaving FTempKeys null so that AddTempKey
		/// creates a new list. Each slot is set to null before its object is freed.
		/// </summary>
		protected internal void ClearTempKeys()
		{
			if (FTempKeys == null)
			{
				return;
			}
			for (int i = 0; i < FTempKeys.Count; i++)
			{
				object tempKey = FTempKeys.get_Objects(i) as TElKeyVaultTempKey;
				FTempKeys.set_Objects(i, null);
				SBUtils.Unit.FreeAndNil(ref tempKey);
			}
			FTempKeys.Clear();
			// The list goes to FreeAndNil through an object variable because a ref argument must
			// match the parameter type exactly. The result is then copied back into the typed
			// field.
			object list = FTempKeys;
			SBUtils.Unit.FreeAndNil(ref list);
			FTempKeys = (SBStringList.TElStringList)list;
		}

		/// <summary>
		/// Resets only the state recorded by Open. Pending temp keys are kept.
		/// </summary>
		protected internal override void Close(SBCryptoProv.TElCPParameters Params = null)
		{
			FAccessMode = SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault;
			FReadOnly = false;
		}

		protected internal override void CreateNew(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		protected internal override void Delete(SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Builds a key ID from a new GUID string by taking a substring two characters shorter than
		/// it, starting at position 1; a 38-character string gives 36 characters. BytesOfString
		/// gives the result the same form as IDs read from Params.
		/// </summary>
		protected internal byte[] GenerateKeyID()
		{
			string guid = SBUtils.Unit.GenerateGUID();
			guid = SBStrUtils.Unit.StringSubstring(guid, 1, ((guid) != null ? ((guid).Length) : 0) - 2);
			return SBUtils.Unit.BytesOfString(guid);
		}

		protected internal override SBCryptoProv.TSBKeyContainerAccessMode GetAccessMode()
		{
			return FAccessMode;
		}

		/// <summary>
		/// Finds the curve name of an EC key and returns one of the four curve constants, or an
		/// empty string. The integer curve property is tried first and matched against four known
		/// values. If it is missing, unreadable or unmatched, the curve OID property is compared
		/// with the secp256r1, secp256k1, secp384r1 and secp521r1 OIDs. GetKeyProp errors are
		/// caught, so a key without a property moves on to the next check and does not fail.
		/// </summary>
		protected internal string GetECKeyCurve(SBCryptoProv.TElCustomCryptoKey Key)
		{
			string result = SBStrUtils.Unit.EmptyString;
			byte[] curveProp;
			try
			{
				curveProp = Key.GetKeyProp(SBCryptoProv.Unit.SB_KEYPROP_EC_CURVE_INT, SBUtils.Unit.EmptyArray());
			}
			catch (Exception)
			{
				curveProp = SBUtils.Unit.EmptyArray();
			}
			if (((curveProp) != null ? ((curveProp).Length) : 0) != 0)
			{
				switch (SBCryptoProvUtils.Unit.GetIntegerPropFromBuffer(curveProp, 0))
				{
					case 25101:
						result = __Global.CP256;
						break;
					case 25100:
						result = __Global.CP256K;
						break;
					case 25102:
						result = __Global.CP384;
						break;
					case 25103:
						result = __Global.CP521;
						break;
				}
				// An unrecognized integer leaves result empty, so the OID check below still runs.
				if (!SBStrUtils.Unit.StringIsEmpty(result))
				{
					return result;
				}
			}

			try
			{
				curveProp = Key.GetKeyProp(SBCryptoProv.Unit.SB_KEYPROP_EC_CURVE, SBUtils.Unit.EmptyArray());
			}
			catch (Exception)
			{
				curveProp = SBUtils.Unit.EmptyArray();
			}
			if (((curveProp) != null ? ((curveProp).Length) : 0) != 0)
			{
				if (SBUtils.Unit.CompareContent(curveProp, SBConstants.Unit.SB_OID_EC_SECP256R1))
				{
					result = __Global.CP256;
				}
				else if (SBUtils.Unit.CompareContent(curveProp, SBConstants.Unit.SB_OID_EC_SECP256K1))
				{
					result = __Global.CP256K;
				}
				else if (SBUtils.Unit.CompareContent(curveProp, SBConstants.Unit.SB_OID_EC_SECP384R1))
				{
					result = __Global.CP384;
				}
				else if (SBUtils.Unit.CompareContent(curveProp, SBConstants.Unit.SB_OID_EC_SECP521R1))
				{
					result = __Global.CP521;
				}
			}
			return result;
		}

		/// <summary>
		/// Only the unnamed container exists, which matches Open accepting only an empty ID.
		/// </summary>
		protected internal override string GetID()
		{
			return SBStrUtils.Unit.EmptyString;
		}

		protected internal override bool GetIsPersistent()
		{
			return true;
		}

		protected internal override bool GetIsReadOnly()
		{
			return FReadOnly;
		}

		/// <summary>
		/// Exports the secret key material in two calls. The first call, with an empty buffer and
		/// size 0, is used only to fill size. The buffer is then resized, exported into, and
		/// trimmed to the size the second call reports. A null key gives an empty array, which
		/// AddKeyPair treats as invalid key material.
		/// </summary>
		protected internal byte[] GetKeyData(SBCryptoProv.TElCustomCryptoKey Key)
		{
			byte[] result = SBUtils.Unit.EmptyArray();
			if (Key == null)
			{
				return result;
			}
			int size = 0;
			Key.ExportSecret(ref result, 0, ref size, null);
			SBUtils.Unit.SetLength(ref result, size);
			Key.ExportSecret(ref result, 0, ref size, null);
			SBUtils.Unit.SetLength(ref result, size);
			return result;
		}

		/// <summary>
		/// Reads the caller's key ID from the SB_KEYPROP_ID parameter. With no Params the result is
		/// empty, which makes AddKeyPair generate an ID and makes AddObject fail.
		/// </summary>
		protected internal byte[] GetKeyID(SBCryptoProv.TElCPParameters Params)
		{
			if (Params == null)
			{
				return SBUtils.Unit.EmptyArray();
			}
			return Params.GetFirstValueByOID(SBCryptoProv.Unit.SB_KEYPROP_ID);
		}

		/// <summary>
		/// Returns the key size when it is 2048, 3072 or 4096 bits, and 0 otherwise. A 1024-bit key
		/// gives 0, which AddKeyPair turns into an error.
		/// </summary>
		protected internal int GetRSAKeyBits(SBCryptoProv.TElCustomCryptoKey Key)
		{
			int bits = Key.Bits;
			if ((bits != 2048) && (bits != 3072) && (bits != 4096))
			{
				bits = 0;
			}
			return bits;
		}

		/// <summary>
		/// Accepts only the empty ID, so a named container is reported as not found before the
		/// access mode is checked.
		/// </summary>
		protected internal override void Open(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			if (!SBStrUtils.Unit.StringIsEmpty(ID))
			{
				throw new EElKeyVaultCryptoProviderError(88114, "Key container not found");
			}
			if (!SupportsAccessMode(AccessMode))
			{
				throw new EElKeyVaultCryptoProviderError(88115, "Unsupported key container access mode");
			}
			FAccessMode = AccessMode;
			FReadOnly = ReadOnly;
		}

		/// <summary>
		/// The temp-key list stays null until the first AddTempKey.
		/// </summary>
		public TElKeyVaultCryptoKeyContainer(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FAccessMode = SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault;
			FLock = new SBThreading.TElCriticalSection();
			FReadOnly = false;
			FTempKeys = null;
		}

		/// <summary>
		/// Frees pending key data first, then the lock, then runs the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			ClearTempKeys();
			object lockObject = FLock;
			SBUtils.Unit.FreeAndNil(ref lockObject);
			FLock = (SBThreading.TElCriticalSection)lockObject;
			base.Destroy();
		}

		public override SBCryptoProv.TElCustomCryptoKeyContainer Clone(SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88122, "Cannot clone this container");
		}

		/// <summary>
		/// Commit and Persistentiate do nothing; the container always reports itself as persistent.
		/// </summary>
		public override void Commit(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		/// <summary>
		/// Container attributes and properties are not stored. The getters return the caller's
		/// Default, and the setters ignore their input.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			return Default;
		}

		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			return Default;
		}

		public override void Lock()
		{
			FLock.Acquire();
		}

		public override void Persistentiate(SBCryptoProv.TElCPParameters Params = null)
		{
		}

		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
		}

		/// <summary>
		/// Only kcamDefault and kcamLocalMachine pass. Open relies on this check.
		/// </summary>
		public override bool SupportsAccessMode(SBCryptoProv.TSBKeyContainerAccessMode Mode)
		{
			return (Mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault) || (Mode == SBCryptoProv.TSBKeyContainerAccessMode.kcamLocalMachine);
		}

		public override void Unlock()
		{
			FLock.Release();
		}

		/// <summary>
		/// Asks the provider to refresh its view of the vault. Params is not used.
		/// </summary>
		public override void Update(SBCryptoProv.TElCPParameters Params = null)
		{
			(FCryptoProvider as TElKeyVaultCryptoProvider).InternalRefresh();
		}

		/// <summary>
		/// A handle that matches a pending temp key returns a new key object that carries only the
		/// algorithm and the handle, has FTempKey set and has no container assigned. Any other
		/// handle goes to the provider, and the result is tied to this container so that ReleaseKey
		/// accepts it.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey AcquireKey(string Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			if (FTempKeys != null)
			{
				int index = FTempKeys.IndexOf(Handle);
				if (index >= 0)
				{
					TElKeyVaultTempKey tempKey = FTempKeys.get_Objects(index) as TElKeyVaultTempKey;
					TElKeyVaultCryptoKey key = new TElKeyVaultCryptoKey(FCryptoProvider);
					key.FAlgorithm = tempKey.Algorithm;
					key.FName = Handle;
					key.FTempKey = true;
					return key;
				}
			}
			SBCryptoProv.TElCustomCryptoKey result = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalAcquireKey(Handle);
			(result as TElKeyVaultCryptoKey).SetKeyContainer(this);
			return result;
		}

		/// <summary>
		/// Single keys cannot be added here; keys enter only as pairs through AddKeyPair.
		/// </summary>
		public override string AddKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88103, "Secret key not found");
		}

		/// <summary>
		/// Validates the private key and stores its exported data as a temp key. Nothing reaches
		/// the vault until AddObject receives a certificate for the same key ID. Only PrivKeyHandle
		/// is assigned, and PubKey is not read.
		/// </summary>
		public override void AddKeyPair(SBCryptoProv.TElCustomCryptoKey PubKey, SBCryptoProv.TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			if ((PrivKey == null) || !PrivKey.IsSecret || !PrivKey.IsExportable)
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material");
			}
			int bits = 0;
			string curve = SBStrUtils.Unit.EmptyString;
			// The first case is the algorithm whose size is checked with GetRSAKeyBits; the second
			// is the one whose curve is checked with GetECKeyCurve. Any other algorithm value is
			// rejected, with the value included in the message.
			switch (PrivKey.Algorithm)
			{
				case 29697:
					bits = GetRSAKeyBits(PrivKey);
					if (bits == 0)
					{
						throw new EElKeyVaultCryptoProviderError(88066, "Key Vault supports RSA keys of 2048, 3072 and 4096 bits size");
					}
					break;
				case 29701:
					curve = GetECKeyCurve(PrivKey);
					if (SBStrUtils.Unit.StringIsEmpty(curve))
					{
						throw new EElKeyVaultCryptoProviderError(88066, "Key Vault supports EC keys with P-256, P-256K, P-384 and P-521 curves");
					}
					break;
				default:
					throw new EElKeyVaultCryptoProviderError(88081, "Unsupported algorithm ({0})", PrivKey.Algorithm);
			}

			// A supplied ID must pass CheckKeyID; an empty one is replaced by a generated ID.
			byte[] keyID = GetKeyID(Params);
			if (((keyID) != null ? ((keyID).Length) : 0) == 0)
			{
				keyID = GenerateKeyID();
			}
			else
			{
				CheckKeyID(keyID);
			}

			byte[] keyData = GetKeyData(PrivKey);
			if (((keyData) != null ? ((keyData).Length) : 0) == 0)
			{
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material");
			}

			// Bits or curve is recorded, depending on the branch taken above, because
			// InternalImport needs it later.
			if (PrivKey.Algorithm == 29697)
			{
				AddTempKey(bits, keyID, keyData);
			}
			else
			{
				AddTempKey(curve, keyID, keyData);
			}

			// The returned handle is the key ID as a string. It is the same string used as the
			// temp-key name, and AddObject later looks it up.
			PrivKeyHandle = SBUtils.Unit.StringOfBytes(keyID);
			SBUtils.Unit.ReleaseArray(ref keyID);
			SBUtils.Unit.ReleaseArray(ref keyData);
		}

		public override void ClearKeys()
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Key generation is not offered. Keys enter only through AddKeyPair.
		/// </summary>
		public override string GenerateKey(int Algorithm, int Bits, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			return ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
		}

		/// <summary>
		/// StartIndex must be 0 or more, and MaxCount -1 or more. The shorter overload passes -1
		/// together with StartIndex 0. MaxCount 0 returns 0 without calling the provider; otherwise
		/// the provider fills HandleList and its result is returned.
		/// </summary>
		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			if ((StartIndex < 0) || (MaxCount < -1))
			{
				throw new EElKeyVaultCryptoProviderError(88150, "Bad parameter");
			}
			if (MaxCount == 0)
			{
				return 0;
			}
			return (FCryptoProvider as TElKeyVaultCryptoProvider).InternalListKeys(AssociatedWithHandle, HandleList, StartIndex, MaxCount);
		}

		/// <summary>
		/// Only keys whose KeyContainer is this instance can be released here; the provider then
		/// releases them.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (!(Key is TElKeyVaultCryptoKey) || ((Key as TElKeyVaultCryptoKey).KeyContainer != this))
			{
				throw new EElKeyVaultCryptoProviderError(88118, "Key does not originate from this key container object");
			}
			FCryptoProvider.ReleaseKey(ref Key);
		}

		public override void RemoveKey(string Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RemoveKey(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Objects always come from the provider and are tied to this container, so that
		/// ReleaseObject accepts them.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject AcquireObject(string Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalAcquireObject(Handle);
			(result as TElKeyVaultCryptoObject).SetKeyContainer(this);
			return result;
		}

		public override string AddObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override string AddObject(byte[] ObjectType, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Completes an import started by AddKeyPair. The certificate in Data, starting at
		/// StartIndex for Size bytes, is combined with the stored private key into a PFX and passed
		/// to InternalImport together with the recorded algorithm, bits and curve. Params must
		/// carry the key ID used for AddKeyPair. The method returns the handle the provider gives
		/// back.
		/// </summary>
		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null)
		{
			if (!SBUtils.Unit.CompareContent(ObjectType, SBCryptoProv.Unit.SB_OBJTYPE_X509CERTIFICATE))
			{
				throw new EElKeyVaultCryptoProviderError(88123, "Unsupported object type");
			}

			byte[] keyID = GetKeyID(Params);
			if ((((keyID) != null ? ((keyID).Length) : 0) == 0) || (FTempKeys == null))
			{
				throw new EElKeyVaultCryptoProviderError(88098, "No key with the provided handle found");
			}
			string handle = SBUtils.Unit.StringOfBytes(keyID);
			int index = FTempKeys.IndexOf(handle);
			if (index < 0)
			{
				throw new EElKeyVaultCryptoProviderError(88098, "No key with the provided handle found");
			}

			// Algorithm, bits and curve are copied out here because the temp key is freed before
			// InternalImport is called.
			TElKeyVaultTempKey tempKey = FTempKeys.get_Objects(index) as TElKeyVaultTempKey;
			int algorithm = tempKey.Algorithm;
			int bits = tempKey.Bits;
			string curve = tempKey.Curve;

			SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			object temp;
			try
			{
				// The certificate is loaded first, then the stored key data. If either step fails,
				// the certificate is freed and a load error is thrown, and the temp key stays in
				// place for another attempt.
				cert.LoadFromBuffer(Data, StartIndex, Size);
				cert.LoadKeyFromBuffer(tempKey.Data, 0, (tempKey.Data) != null ? ((tempKey.Data).Length) : 0);
			}
			catch (Exception)
			{
				temp = cert;
				SBUtils.Unit.FreeAndNil(ref temp);
				cert = (SBX509.TElX509Certificate)temp;
				throw new EElKeyVaultCryptoProviderError(88110, "Cannot load a certificate");
			}

			// From this point the temp key is gone, so if export or import fails, AddKeyPair must
			// store the key again.
			FTempKeys.RemoveAt(index);
			temp = tempKey;
			SBUtils.Unit.FreeAndNil(ref temp);
			tempKey = (TElKeyVaultTempKey)temp;

			// The PFX is produced in two calls. The first, with an empty buffer and Size 0, must
			// return the status 7956 checked below and sets Size. The buffer is then sized, and
			// the second call must return 0. The password given is the empty string.
			byte[] pfxData = SBUtils.Unit.EmptyArray();
			Size = 0;
			int saveResult = cert.SaveToBufferPFX(ref pfxData, 0, ref Size, SBStrUtils.Unit.EmptyString);
			if (saveResult != 7956)
			{
				throw new EElKeyVaultCryptoProviderError(88133, "Cannot import a certificate");
			}
			SBUtils.Unit.SetLength(ref pfxData, Size);
			saveResult = cert.SaveToBufferPFX(ref pfxData, 0, ref Size, SBStrUtils.Unit.EmptyString);
			if (saveResult != 0)
			{
				throw new EElKeyVaultCryptoProviderError(88133, "Cannot import a certificate");
			}

			// The handle returned by the provider replaces the temp-key handle as this method's
			// result.
			handle = (FCryptoProvider as TElKeyVaultCryptoProvider).InternalImport(handle, algorithm, bits, curve, pfxData);
			SBUtils.Unit.ReleaseArray(ref pfxData);
			SBUtils.Unit.ReleaseString(ref curve);
			return handle;
		}

		/// <summary>
		/// Reads Count bytes from the stream and passes them to the buffer overload. Read is
		/// repeated until Count bytes arrive or the stream ends, and only the bytes read are passed.
		/// </summary>
		public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, SBCryptoProv.TElCPParameters Params = null)
		{
			byte[] buffer = null;
			SBUtils.Unit.SetLength(ref buffer, (int)Count);
			int total = SBStreams.__Global.StreamRead(Stream, ref buffer, 0, (int)Count);
			string result = AddObject(ObjectType, buffer, 0, total, Params);
			SBUtils.Unit.ReleaseArray(ref buffer);
			return result;
		}

		public override void ClearObjects()
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, SBCryptoProv.TElCPParameters Params = null)
		{
			return ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
		}

		/// <summary>
		/// Only certificate objects are listed; any other type returns 0 without asking the
		/// provider. Unlike ListKeys, this method does no range check on StartIndex or MaxCount.
		/// </summary>
		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			if (!SBUtils.Unit.CompareContent(ObjectType, SBCryptoProv.Unit.SB_OBJTYPE_X509CERTIFICATE))
			{
				return 0;
			}
			return (FCryptoProvider as TElKeyVaultCryptoProvider).InternalListObjects(AssociatedWithHandle, HandleList, StartIndex, MaxCount);
		}

		/// <summary>
		/// Only objects whose KeyContainer is this instance can be released here; the provider then
		/// releases them.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (!(Obj is TElKeyVaultCryptoObject) || ((Obj as TElKeyVaultCryptoObject).KeyContainer != this))
			{
				throw new EElKeyVaultCryptoProviderError(88121, "Object was not acquired from this container");
			}
			FCryptoProvider.ReleaseObject(ref Obj);
		}

		/// <summary>
		/// Deletion by handle goes straight to the provider, with no check of where the object came
		/// from.
		/// </summary>
		public override void RemoveObject(string Handle, SBCryptoProv.TElCPParameters Params = null)
		{
			(FCryptoProvider as TElKeyVaultCryptoProvider).InternalDeleteObject(Handle);
		}

		/// <summary>
		/// Deletion by object goes to the provider's DeleteObject.
		/// </summary>
		public override void RemoveObject(SBCryptoProv.TElCustomCryptoObject Obj, SBCryptoProv.TElCPParameters Params = null)
		{
			FCryptoProvider.DeleteObject(ref Obj);
		}

		public class MetaClass : SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass
		{
			public static readonly TElKeyVaultCryptoKeyContainer.MetaClass Instance = new TElKeyVaultCryptoKeyContainer.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElKeyVaultCryptoKeyContainer);
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			{
				return new TElKeyVaultCryptoKeyContainer(CryptoProvider);
			}
		}

		public override SBCryptoProv.TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return TElKeyVaultCryptoKeyContainer.MetaClass.Instance;
		}
	}

	#endregion
}
