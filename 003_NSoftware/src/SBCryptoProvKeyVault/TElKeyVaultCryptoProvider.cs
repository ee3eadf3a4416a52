/*
 * Exposes keys and certificates held in a remote key vault through the generic crypto provider
 * interface, so RSA and EC operations run on the vault rather than locally. Callers open the
 * single unnamed key container, which opens the vault connection; keys and objects carry a vault
 * name as their ID, and every lookup, encryption, signature and listing goes through FVault under
 * FVaultLock. Encrypt, decrypt and sign follow an Init/Update/Final pattern: Update only buffers
 * input in a TElKeyVaultCryptoContext, and Final makes the remote call and hands back the stored
 * result, with an optional size query first. Containers are always tracked in lists guarded by
 * FLock; keys, objects and contexts are tracked only when StoreKeys is set, and Deinit frees
 * whatever is tracked. Where both locks are held, FLock is taken first.
 */
#pragma warning disable 182, 108, 164, 114, 628, 108, 108, 108, 219, 219

using System;
using System.Collections;
using SBCryptoProvKeyVault;
using SBKeyVault;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBStringList;
using SBCryptoProv;
using SBHTTPSClient;
using SBArrayList;
using SBSharedResource;
using SBSimpleBinaryStorage;
using SBThreading;
using SBLists;
using SBTypes;
using SBCryptoProvManager;

namespace SBCryptoProvKeyVault
{
	/// <summary>
	/// All state is created in Init and torn down in Deinit, not in the constructors; instances
	/// come from the two constructors or from the nested MetaClass.
	/// </summary>
	public class TElKeyVaultCryptoProvider : SBCryptoProv.TElExternalCryptoProvider
	{
		/// <summary>
		/// Key containers opened by OpenKeyContainer. Its count also works as the reference count
		/// of the vault connection: the vault is opened when the list is empty and a container is
		/// added, and closed when the last one is released.
		/// </summary>
		private SBLists.ArrayList FContainers;
		/// <summary>
		/// Contexts made by the Init methods when StoreKeys is set; ReleaseCryptoContext removes
		/// them, and Deinit frees any that are left.
		/// </summary>
		private SBLists.ArrayList FContexts;
		/// <summary>
		/// Objects from CreateObject and CloneObject when StoreKeys is set; ReleaseObject removes
		/// them, and Deinit frees any that remain.
		/// </summary>
		private SBLists.ArrayList FObjects;
		/// <summary>
		/// Keys from CreateKey and CloneKey when StoreKeys is set; ReleaseKey removes them, and
		/// Deinit frees any that remain.
		/// </summary>
		private SBLists.ArrayList FKeys;
		/// <summary>
		/// Guards the four tracking lists. The container methods also hold it around opening and
		/// closing the vault, always taking it before FVaultLock.
		/// </summary>
		private SBThreading.TElCriticalSection FLock;
		/// <summary>
		/// HTTPS client attached to FVault in Init. It is owned here and freed in Deinit after the
		/// vault has been detached from it.
		/// </summary>
		private SBHTTPSClient.TElHTTPSClient FTransport;
		/// <summary>
		/// Vault client that holds the key, certificate and secret collections and performs every
		/// remote operation.
		/// </summary>
		private SBKeyVault.TElKeyVault FVault;
		/// <summary>
		/// Serialises every use of FVault made in this class, including the remote Encrypt,
		/// Decrypt, Sign and Verify calls.
		/// </summary>
		private SBThreading.TElCriticalSection FVaultLock;

		/// <summary>
		/// Normalised algorithm constants. IsAlgorithmSupported accepts only AlgorithmRSA and
		/// AlgorithmEC, and IsSignVerifySupported requires AlgorithmECDSA when signing with an EC
		/// key.
		/// </summary>
		private const int AlgorithmRSA = 29697;
		private const int AlgorithmEC = 29701;
		private const int AlgorithmECDSA = 29702;
		/// <summary>
		/// Hash values from GetHashAlgorithmByOID that signing and verification accept.
		/// </summary>
		private const int HashAlgorithmSHA256 = 28932;
		private const int HashAlgorithmSHA384 = 28933;
		private const int HashAlgorithmSHA512 = 28934;
		/// <summary>
		/// Values from GetAlgorithmByOID that are accepted as the MGF algorithm for PSS.
		/// </summary>
		private const int Mgf1AlgorithmSHA256 = 516;
		private const int Mgf1AlgorithmSHA384 = 517;
		private const int Mgf1AlgorithmSHA512 = 518;
		/// <summary>
		/// Operation codes compared with the Operation argument of IsOperationSupported and passed
		/// into TElKeyVaultCryptoContext.
		/// </summary>
		private const int OperationEncrypt = 1;
		private const int OperationDecrypt = 2;
		private const int OperationSign = 4;
		private const int OperationVerify = 6;
		private const int OperationExportKey = 8;
		private const int OperationEncapsulate = 11;
		private const int OperationDecapsulate = 12;
		/// <summary>
		/// Returned by GetAlgorithmClass for every algorithm this provider supports itself.
		/// </summary>
		private const int AlgorithmClassPublicKey = 3;
		/// <summary>
		/// Result codes returned by VerifyFinal.
		/// </summary>
		private const int VerificationOk = 0;
		private const int VerificationInvalidSignature = 1;
		private const int VerificationKeyNotFound = 2;
		private const int VerificationFailure = 3;

		/// <summary>
		/// Closes and frees every tracked container, then empties the list. Deinit calls it last
		/// among the Clear methods; the vault connection itself is closed later in Deinit.
		/// </summary>
		private void ClearContainers()
		{
			FLock.Acquire();
			try
			{
				for (int i = 0; i < FContainers.Count; i++)
				{
					TElCustomCryptoKeyContainer c = (TElCustomCryptoKeyContainer) FContainers[i];
					(c as TElKeyVaultCryptoKeyContainer).Close(null);
					// The slot is cleared before the object is freed, so the list never holds a
					// freed reference while the loop runs.
					FContainers[i] = null;
					object __temp_fh13 = c;
					// A ref argument must be a variable of type object, so the container goes
					// through a temporary; the cast back leaves the typed variable null.
					SBUtils.__Global.FreeAndNil(ref __temp_fh13);
					c = (SBCryptoProv.TElCustomCryptoKeyContainer) __temp_fh13;
				}
				FContainers.Clear();
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Frees every tracked context and empties FContexts. Deinit calls this first, before the
		/// keys those contexts were built from are freed.
		/// </summary>
		private void ClearContexts()
		{
			FLock.Acquire();
			try
			{
				for (int i = 0; i < FContexts.Count; i++)
				{
					TElCustomCryptoContext c = (TElCustomCryptoContext) FContexts[i];
					FContexts[i] = null;
					object __temp_fh14 = c;
					SBUtils.__Global.FreeAndNil(ref __temp_fh14);
					c = (SBCryptoProv.TElCustomCryptoContext) __temp_fh14;
				}
				FContexts.Clear();
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Frees every tracked key and empties FKeys; it uses the same slot-clearing and FreeAndNil
		/// pattern as ClearContainers.
		/// </summary>
		private void ClearKeys()
		{
			FLock.Acquire();
			try
			{
				for (int i = 0; i < FKeys.Count; i++)
				{
					TElCustomCryptoKey k = (TElCustomCryptoKey) FKeys[i];
					FKeys[i] = null;
					object __temp_fh15 = k;
					SBUtils.__Global.FreeAndNil(ref __temp_fh15);
					k = (SBCryptoProv.TElCustomCryptoKey) __temp_fh15;
				}
				FKeys.Clear();
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Frees every tracked object and empties FObjects, with the same pattern.
		/// </summary>
		private void ClearObjects()
		{
			FLock.Acquire();
			try
			{
				for (int i = 0; i < FObjects.Count; i++)
				{
					TElCustomCryptoObject o = (TElCustomCryptoObject) FObjects[i];
					FObjects[i] = null;
					object __temp_fh16 = o;
					SBUtils.__Global.FreeAndNil(ref __temp_fh16);
					o = (SBCryptoProv.TElCustomCryptoObject) __temp_fh16;
				}
				FObjects.Clear();
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Returns the manager assigned to this provider, or the process-wide default when none is
		/// set. It answers algorithm class and property questions that this provider does not
		/// handle itself.
		/// </summary>
		private SBCryptoProv.TElCustomCryptoProviderManager FindCryptoProviderManager()
		{
			SBCryptoProv.TElCustomCryptoProviderManager result;
			if (FCryptoProviderManager != null)
				result = FCryptoProviderManager;
			else
				result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			return result;
		}

		/// <summary>
		/// Accepts only RSA, and only with an RSA vault key. A missing or PKCS#1 scheme passes at
		/// once. OAEP passes if its hash is absent, SHA-1 or SHA-256, and any other scheme fails.
		/// Example: OAEP with SHA-384 passes the scheme check and returns false at the hash check.
		/// </summary>
		private bool IsEncryptDecryptSupported(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			byte[] VAsn1Value;
			bool result = false;
			if (Algorithm != AlgorithmRSA)
				return result;
			// The key's own algorithm must equal the requested one, so an EC key is refused even
			// when RSA is requested.
			if ((Key as TElKeyVaultCryptoKey).Algorithm != Algorithm)
				return result;
			VAsn1Value = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
			// A missing or empty scheme value is treated as PKCS#1.
			if (VAsn1Value != null && (VAsn1Value).Length > 0 && !SBUtils.__Global.CompareContent(VAsn1Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
			{
				if (!SBUtils.__Global.CompareContent(VAsn1Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
					return result;
				// A missing hash under OAEP is accepted and left to the vault call.
				VAsn1Value = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
				if (VAsn1Value != null && (VAsn1Value).Length > 0 && !SBUtils.__Global.CompareContent(VAsn1Value, SBConstants.__Global.SB_OID_SHA1) && !SBUtils.__Global.CompareContent(VAsn1Value, SBConstants.__Global.SB_OID_SHA256))
					return result;
			}
			result = true;
			return result;
		}

		/// <summary>
		/// First pairs the key with the requested algorithm: an RSA key needs AlgorithmRSA, an EC
		/// key needs AlgorithmECDSA, and any other key fails. A hash OID is then required and must
		/// map to SHA-256, SHA-384 or SHA-512. For RSA, PKCS#1 or a missing scheme passes; PSS
		/// passes when the MGF is absent or is MGF1 with one of those three hashes; any other
		/// scheme fails.
		/// </summary>
		private bool IsSignVerifySupported(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			byte[] VAsn1Value;
			int VUnsignedAlgorithm;
			string VCurve;
			bool result = false;
			switch ((Key as TElKeyVaultCryptoKey).Algorithm)
			{
				case AlgorithmRSA:
					if (Algorithm != AlgorithmRSA)
						return result;
					break;
				case AlgorithmEC:
					if (Algorithm != AlgorithmECDSA)
						return result;
					break;
				default:
					return result;
			}
			VAsn1Value = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
			// Unlike encryption, a missing hash is not allowed here; signing without
			// SB_CTXPROP_HASH_ALGORITHM is refused.
			if (VAsn1Value == null || !((VAsn1Value).Length > 0))
				return result;
			VUnsignedAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(VAsn1Value);
			if (VUnsignedAlgorithm != HashAlgorithmSHA256 && VUnsignedAlgorithm != HashAlgorithmSHA384 && VUnsignedAlgorithm != HashAlgorithmSHA512)
				return result;
			if (Algorithm == AlgorithmRSA)
			{
				VAsn1Value = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
				if (VAsn1Value != null && (VAsn1Value).Length > 0 && !SBUtils.__Global.CompareContent(VAsn1Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
				{
					if (!SBUtils.__Global.CompareContent(VAsn1Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
						return result;
					VAsn1Value = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM);
					if (VAsn1Value != null && (VAsn1Value).Length > 0)
					{
						VUnsignedAlgorithm = SBConstants.__Global.GetAlgorithmByOID(VAsn1Value, false);
						if (VUnsignedAlgorithm != Mgf1AlgorithmSHA256 && VUnsignedAlgorithm != Mgf1AlgorithmSHA384 && VUnsignedAlgorithm != Mgf1AlgorithmSHA512)
							return result;
					}
				}
			}
			else if (Algorithm == AlgorithmEC)
			{
				VCurve = (Key as TElKeyVaultCryptoKey).GetCurve();
				if ((SBStrUtils.__Global.StringEqualsIgnoreCase(VCurve, "P-256") || SBStrUtils.__Global.StringEqualsIgnoreCase(VCurve, "P-256K")) && VUnsignedAlgorithm != HashAlgorithmSHA256)
					return result;
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(VCurve, "P-384") && VUnsignedAlgorithm != HashAlgorithmSHA384)
					return result;
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(VCurve, "P-521") && VUnsignedAlgorithm != HashAlgorithmSHA512)
					return result;
			}
			result = true;
			return result;
		}

		private void ParseHost(string Url)
		{
			string VProtocol = SBStrUtils.__Global.EmptyString;
			string VKeyName = SBStrUtils.__Global.EmptyString;
			string VAuthority = SBStrUtils.__Global.EmptyString;
			string VHost = SBStrUtils.__Global.EmptyString;
			ushort VPort = 0;
			string VPath = SBStrUtils.__Global.EmptyString;
			string VQuery = SBStrUtils.__Global.EmptyString;
			string VFragment = SBStrUtils.__Global.EmptyString;
			string VName = SBStrUtils.__Global.EmptyString;
			int VDotPos;
			string VKnownDomain;
			try
			{
				SBStrUtils.__Global.ParseURL(Url, false, ref VProtocol, ref VKeyName, ref VAuthority, ref VHost, ref VPort, ref VPath, ref VQuery, ref VFragment, "https");
				// The protocol may be empty, "https" or "vault", compared case-insensitively;
				// anything else throws.
				if (!SBStrUtils.__Global.StringIsEmpty(VProtocol) && !SBStrUtils.__Global.StringEqualsIgnoreCase(VProtocol, "https") && !SBStrUtils.__Global.StringEqualsIgnoreCase(VProtocol, "vault"))
					throw new EElKeyVaultCryptoProviderError(88077, "Invalid protocol specified ({0})", VProtocol);
				// A host that is itself a recognised domain, or is empty, only selects the
				// environment and leaves VaultName unchanged. Credentials are not accepted in this
				// form.
				if (SetEnvironmentByDomain(VHost))
				{
					if (!SBStrUtils.__Global.StringIsEmpty(VKeyName) || !SBStrUtils.__Global.StringIsEmpty(VAuthority))
						throw new EElKeyVaultCryptoProviderError(88077, "No Key Vault name specified");
					return;
				}
				// Only the first dot splits the host. For "a.b." followed by a known domain, the
				// name is "a" and the remainder starts with "b.", which SetEnvironmentByDomain
				// rejects.
				VDotPos = SBStrUtils.__Global.StringIndexOf(VHost, '.');
				if (VDotPos < 0)
				{
					FVault.VaultName = VHost;
					FVault.Environment = TSBKeyVaultEnvironment.vaultCloud;
				}
				else
				{
					VName = SBStrUtils.__Global.StringSubstring(VHost, 0, VDotPos - 0);
					VKnownDomain = SBStrUtils.__Global.StringSubstring(VHost, VDotPos + 1);
					// The part after the dot must be a recognised domain. When it is,
					// SetEnvironmentByDomain has already set the environment as a side effect.
					if (!SetEnvironmentByDomain(VKnownDomain))
						throw new EElKeyVaultCryptoProviderError(88077, "Invalid host name specified ({0})", VHost);
					FVault.VaultName = VName;
					SBUtils.__Global.ReleaseString(ref VKnownDomain);
				}
				// Only 0 or 443 pass. By the time this throws, VaultName and the environment have
				// already been changed above.
				if (VPort != 0 && VPort != 443)
					throw new EElKeyVaultCryptoProviderError(88077, "Invalid port number specified ({0})", (int)VPort);
				// Credentials are overwritten only when at least one part is present, so a URL
				// without them keeps the ClientID and ClientSecret set earlier.
				if (!SBStrUtils.__Global.StringIsEmpty(VKeyName) || !SBStrUtils.__Global.StringIsEmpty(VAuthority))
				{
					FVault.ClientID = VKeyName;
					FVault.ClientSecret = VAuthority;
				}
			}
			finally
			{
				// Every parsed string is released on all paths, including the throws above.
				SBUtils.__Global.ReleaseString(ref VProtocol);
				SBUtils.__Global.ReleaseString(ref VKeyName);
				SBUtils.__Global.ReleaseString(ref VAuthority);
				SBUtils.__Global.ReleaseString(ref VHost);
				SBUtils.__Global.ReleaseString(ref VPath);
				SBUtils.__Global.ReleaseString(ref VQuery);
				SBUtils.__Global.ReleaseString(ref VFragment);
				SBUtils.__Global.ReleaseString(ref VName);
			}
		}

		/// <summary>
		/// Turns a vault key name into a new provider key. The name is looked up under FVaultLock,
		/// and the vault key type selects AlgorithmRSA or AlgorithmEC for CreateKey. The name is
		/// then stored as the key's SB_KEYPROP_ID. CreateKey runs after FVaultLock is released, so
		/// this method never holds that lock while CreateKey takes FLock.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoKey InternalAcquireKey(string Handle)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			SBKeyVault.TSBKeyVaultKeyType VKeyType = SBKeyVault.TSBKeyVaultKeyType.vaultKeyUnknown;
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(Handle);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				VKeyType = AKey.KeyType;
			}
			finally
			{
				FVaultLock.Release();
			}
			TElCustomCryptoKey result;
			// Vault key types other than RSA and EC throw.
			if (VKeyType == SBKeyVault.TSBKeyVaultKeyType.vaultKeyRSA)
				result = CreateKey(AlgorithmRSA, 0, null);
			else if (VKeyType == SBKeyVault.TSBKeyVaultKeyType.vaultKeyEC)
				result = CreateKey(AlgorithmEC, 0, null);
			else
				throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
			result.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.BytesOfString(Handle));
			return result;
		}

		/// <summary>
		/// Creates a provider object for an existing vault certificate name and records the name as
		/// SB_OBJPROP_ID. The existence check comes first, so no object is created for an unknown
		/// name.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoObject InternalAcquireObject(string Handle)
		{
			TElCustomCryptoObject result;
			FVaultLock.Acquire();
			try
			{
				if (!FVault.Certificates.Exists(Handle))
					throw new EElKeyVaultCryptoProviderError(88119, "Object with the provided handle was not found");
			}
			finally
			{
				FVaultLock.Release();
			}
			result = CreateObject(null);
			try
			{
				result.SetObjectProp(SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.BytesOfString(Handle));
			}
			catch (System.Exception)
			{
				// If setting the ID fails, the new object is handed to ReleaseObject before the
				// exception is rethrown, so a half-set object does not stay in FObjects.
				ReleaseObject(ref result);
				throw;
			}
			return result;
		}

		/// <summary>
		/// Deletes the named certificate in the vault under FVaultLock. DeleteObject calls it after
		/// the local object has been released.
		/// </summary>
		protected internal void InternalDeleteObject(string CertName)
		{
			FVaultLock.Acquire();
			try
			{
				FVault.Certificates.Delete(CertName);
			}
			finally
			{
				FVaultLock.Release();
			}
		}

		/// <summary>
		/// Maps the named vault key's type to AlgorithmRSA or AlgorithmEC, as InternalAcquireKey
		/// does, but without creating a key. A missing name or any other key type throws.
		/// </summary>
		protected internal int InternalGetKeyAlgorithm(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			SBKeyVault.TSBKeyVaultKeyType VKeyType = SBKeyVault.TSBKeyVaultKeyType.vaultKeyUnknown;
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				VKeyType = AKey.KeyType;
			}
			finally
			{
				FVaultLock.Release();
			}
			int result;
			if (VKeyType == SBKeyVault.TSBKeyVaultKeyType.vaultKeyRSA)
				result = AlgorithmRSA;
			else if (VKeyType == SBKeyVault.TSBKeyVaultKeyType.vaultKeyEC)
				result = AlgorithmEC;
			else
				throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
			return result;
		}

		/// <summary>
		/// Returns the Bits value the vault reports for the named key. A missing name throws
		/// instead of returning 0.
		/// </summary>
		protected internal int InternalGetKeyBits(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			int result = 0;
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				result = AKey.Bits;
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the Curve of the named key, which must be EC; RSA keys throw "Wrong key type".
		/// </summary>
		protected internal string InternalGetKeyCurve(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			string result = SBStrUtils.__Global.EmptyString;
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				if (AKey.KeyType != SBKeyVault.TSBKeyVaultKeyType.vaultKeyEC)
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				result = AKey.Curve;
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the E value of the named key, which must be RSA. A missing name or a non-RSA key
		/// throws.
		/// </summary>
		protected internal byte[] InternalGetKeyE(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] result = SBUtils.__Global.EmptyArray();
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				if (AKey.KeyType != SBKeyVault.TSBKeyVaultKeyType.vaultKeyRSA)
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				result = SBUtils.__Global.CloneArray(AKey.E);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the N value of the named key; as in InternalGetKeyE, only RSA keys pass.
		/// </summary>
		protected internal byte[] InternalGetKeyN(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] result = SBUtils.__Global.EmptyArray();
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				if (AKey.KeyType != SBKeyVault.TSBKeyVaultKeyType.vaultKeyRSA)
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				result = SBUtils.__Global.CloneArray(AKey.N);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the X value of the named key; only EC keys pass.
		/// </summary>
		protected internal byte[] InternalGetKeyX(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] result = SBUtils.__Global.EmptyArray();
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				if (AKey.KeyType != SBKeyVault.TSBKeyVaultKeyType.vaultKeyEC)
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				result = SBUtils.__Global.CloneArray(AKey.X);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the Y value of the named key; only EC keys pass.
		/// </summary>
		protected internal byte[] InternalGetKeyY(string KeyName)
		{
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] result = SBUtils.__Global.EmptyArray();
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(KeyName);
				if (AKey == null)
					throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
				if (AKey.KeyType != SBKeyVault.TSBKeyVaultKeyType.vaultKeyEC)
					throw new EElKeyVaultCryptoProviderError(88103, "Wrong key type");
				result = SBUtils.__Global.CloneArray(AKey.Y);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Returns the CER bytes of the named certificate. The return inside the try still runs the
		/// finally, so FVaultLock is always released.
		/// </summary>
		protected internal byte[] InternalGetObjectData(string CertName)
		{
			FVaultLock.Acquire();
			try
			{
				SBKeyVault.TElKeyVaultCertificate cert = FVault.Certificates.GetByName(CertName);
				if (cert == null)
					throw new EElKeyVaultCryptoProviderError(88119, "Object with the provided handle was not found");
				return SBUtils.__Global.CloneArray(cert.CER);
			}
			finally
			{
				FVaultLock.Release();
			}
		}

		/// <summary>
		/// Returns the length of the certificate's CER bytes, counting a null value as 0.
		/// </summary>
		protected internal int InternalGetObjectSize(string CertName)
		{
			SBKeyVault.TElKeyVaultCertificate cert;
			int result = 0;
			FVaultLock.Acquire();
			try
			{
				cert = FVault.Certificates.GetByName(CertName);
				if (cert == null)
					throw new EElKeyVaultCryptoProviderError(88119, "Object with the provided handle was not found");
				byte[] VBuff = cert.CER;
				result = (VBuff == null) ? (0) : ((VBuff).Length);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Loads the named secret and returns its content type and value. When Load returns false,
		/// both outputs stay empty strings and nothing is thrown.
		/// </summary>
		protected internal void InternalGetSecret(string SecretName, out string ContentType, out string Value)
		{
			ContentType = SBStrUtils.__Global.EmptyString;
			Value = SBStrUtils.__Global.EmptyString;
			FVaultLock.Acquire();
			try
			{
				if (FVault.Secrets.Load(SecretName))
				{
					SBKeyVault.TElKeyVaultSecret Secret = FVault.Secrets.GetByName(SecretName);
					ContentType = Secret.ContentType;
					Value = Secret.Value;
				}
			}
			finally
			{
				FVaultLock.Release();
			}
		}

		/// <summary>
		/// Imports key material as a certificate under Name. Alg selects ImportRSA, which takes
		/// Bits, or ImportEC, which takes Curve. The key with the same name is then loaded into
		/// FVault.Keys, where every key lookup in this class searches. The method returns the name
		/// the vault reports for the certificate; any other Alg throws before anything is sent.
		/// </summary>
		protected internal string InternalImport(string Name, int Alg, int Bits, string Curve, byte[] Data)
		{
			SBKeyVault.TElKeyVaultCertificate AKey;
			string result = SBStrUtils.__Global.EmptyString;
			FVaultLock.Acquire();
			try
			{
				if (Alg == AlgorithmRSA)
					AKey = FVault.Certificates.ImportRSA(Name, Bits, Data, SBStrUtils.__Global.EmptyString, false);
				else if (Alg == AlgorithmEC)
					AKey = FVault.Certificates.ImportEC(Name, Curve, Data, SBStrUtils.__Global.EmptyString, false);
				else
					throw new EElKeyVaultCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
				FVault.Keys.Load(Name);
				result = AKey.Name;
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Reads KeyExportable from the certificate with this name, not from FVault.Keys; a missing
		/// certificate throws.
		/// </summary>
		protected internal bool InternalIsKeyExportable(string KeyName)
		{
			SBKeyVault.TElKeyVaultCertificate VCertificate;
			bool result = false;
			FVaultLock.Acquire();
			try
			{
				VCertificate = FVault.Certificates.GetByName(KeyName);
				if (VCertificate == null)
					throw new EElKeyVaultCryptoProviderError(88119, "Object with the provided handle was not found");
				result = VCertificate.KeyExportable;
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// A certificate counts as exportable when its CER bytes are non-empty.
		/// </summary>
		protected internal bool InternalIsObjectExportable(string CertName)
		{
			SBKeyVault.TElKeyVaultCertificate VCertificate;
			bool result = false;
			FVaultLock.Acquire();
			try
			{
				VCertificate = FVault.Certificates.GetByName(CertName);
				if (VCertificate == null)
					throw new EElKeyVaultCryptoProviderError(88119, "Object with the provided handle was not found");
				byte[] VBuff = VCertificate.CER;
				result = !(((VBuff == null) ? (0) : ((VBuff).Length)) == 0);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Appends the names of enabled, managed vault keys to List and returns List.Count, which
		/// also counts any entries List already held. MaxCount 0 returns 0 at once, and -1 means no
		/// limit. With AssociatedWithHandle set, StartIndex 0 yields only that name when it exists;
		/// when it does not exist, the normal listing follows.
		/// </summary>
		protected internal int InternalListKeys(string AssociatedWithHandle, SBStringList.TElStringList List, int StartIndex, int MaxCount)
		{
			int i;
			int j;
			SBKeyVault.TElKeyVaultKey AKey;
			SBStringList.TElStringList VSortedList;
			int result = 0;
			if (MaxCount == 0)
				return result;
			FVaultLock.Acquire();
			try
			{
				// The key list is fetched again from the vault before every listing.
				FVault.Keys.List();
				if (FVault.Keys.Count == 0)
					return List.Count;
				if (!SBStrUtils.__Global.StringIsEmpty(AssociatedWithHandle))
				{
					// An associated handle yields at most one entry, so any page after the first
					// is empty.
					if (StartIndex > 0)
						return List.Count;
					if (FVault.Keys.Exists(AssociatedWithHandle))
					{
						List.Add(AssociatedWithHandle);
						return List.Count;
					}
				}
				// When the whole list is wanted, keys are filtered straight into List without a
				// temporary list.
				if (StartIndex == 0 && (MaxCount == -1 || MaxCount >= FVault.Keys.Count))
				{
					for (i = 0; i < FVault.Keys.Count; i++)
					{
						AKey = FVault.Keys.GetItem(i);
						if (AKey.Enabled && AKey.Managed)
							List.Add(AKey.Name);
					}
					return List.Count;
				}
				// The temporary list holds only eligible keys, so StartIndex and MaxCount count
				// filtered keys, not raw vault entries.
				VSortedList = new SBStringList.TElStringList();
				try
				{
					for (i = 0; i < FVault.Keys.Count; i++)
					{
						AKey = FVault.Keys.GetItem(i);
						if (AKey.Enabled && AKey.Managed)
							VSortedList.Add(AKey.Name);
					}
					if (VSortedList.Count == 0 || StartIndex >= VSortedList.Count)
						return List.Count;
					// Example with 5 eligible keys and StartIndex 2: MaxCount 2 gives j = 3 and
					// adds indices 2 and 3; MaxCount 10 or -1 gives j = 4 and adds indices 2 to 4.
					if (MaxCount == -1 || MaxCount > VSortedList.Count - StartIndex)
						j = VSortedList.Count - 1;
					else
						j = StartIndex + MaxCount - 1;
					for (i = StartIndex; i <= j; i++)
						List.Add(VSortedList[i]);
				}
				finally
				{
					// The temporary list is freed on every path, including the early return above.
					object __temp_fh17 = VSortedList;
					SBUtils.__Global.FreeAndNil(ref __temp_fh17);
					VSortedList = (SBStringList.TElStringList) __temp_fh17;
				}
			}
			finally
			{
				FVaultLock.Release();
			}
			result = List.Count;
			return result;
		}

		/// <summary>
		/// Uses the same paging as InternalListKeys over vault certificates, filtering on Enabled
		/// only. StartIndex is also checked against the raw certificate count before filtering, and
		/// the method returns early when it is past that count.
		/// </summary>
		protected internal int InternalListObjects(string AssociatedWithHandle, SBStringList.TElStringList List, int StartIndex, int MaxCount)
		{
			int i;
			int j;
			int k;
			SBKeyVault.TElKeyVaultCertificate VCertificate;
			SBStringList.TElStringList VSortedList;
			int result = 0;
			if (MaxCount == 0)
				return result;
			FVaultLock.Acquire();
			try
			{
				FVault.Certificates.List();
				k = FVault.Certificates.Count;
				if (k == 0 || StartIndex >= k)
					return List.Count;
				if (!SBStrUtils.__Global.StringIsEmpty(AssociatedWithHandle))
				{
					if (StartIndex > 0)
						return List.Count;
					if (FVault.Certificates.Exists(AssociatedWithHandle))
					{
						List.Add(AssociatedWithHandle);
						return List.Count;
					}
				}
				if (StartIndex == 0 && (MaxCount == -1 || MaxCount >= k))
				{
					for (i = 0; i < k; i++)
					{
						VCertificate = FVault.Certificates.GetItem(i);
						if (VCertificate.Enabled)
							List.Add(VCertificate.Name);
					}
					return List.Count;
				}
				VSortedList = new SBStringList.TElStringList();
				try
				{
					for (i = 0; i < k; i++)
					{
						VCertificate = FVault.Certificates.GetItem(i);
						if (VCertificate.Enabled)
							VSortedList.Add(VCertificate.Name);
					}
					if (VSortedList.Count == 0 || StartIndex >= VSortedList.Count)
						return List.Count;
					if (MaxCount == -1 || MaxCount > VSortedList.Count - StartIndex)
						j = VSortedList.Count - 1;
					else
						j = StartIndex + MaxCount - 1;
					for (i = StartIndex; i <= j; i++)
						List.Add(VSortedList[i]);
				}
				finally
				{
					object __temp_fh18 = VSortedList;
					SBUtils.__Global.FreeAndNil(ref __temp_fh18);
					VSortedList = (SBStringList.TElStringList) __temp_fh18;
				}
			}
			finally
			{
				FVaultLock.Release();
			}
			result = List.Count;
			return result;
		}

		/// <summary>
		/// Returns true when the name exists as a key or as a certificate, checking keys first. The
		/// returns inside the try return the preset true; only falling through both checks sets
		/// false.
		/// </summary>
		protected internal bool InternalObjectExists(string Name)
		{
			bool result = true;
			FVaultLock.Acquire();
			try
			{
				if (FVault.Keys.Exists(Name))
					return result;
				if (FVault.Certificates.Exists(Name))
					return result;
			}
			finally
			{
				FVaultLock.Release();
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Fetches both the key and the certificate lists again under a single hold of FVaultLock.
		/// </summary>
		protected internal void InternalRefresh()
		{
			FVaultLock.Acquire();
			try
			{
				FVault.Keys.List();
				FVault.Certificates.List();
			}
			finally
			{
				FVaultLock.Release();
			}
		}

		/// <summary>
		/// Creates all state: FLock and the tracking lists first, then FVaultLock, the vault and
		/// its HTTPS transport. The transport is attached to FVault here and detached again in
		/// Deinit.
		/// </summary>
		public override void Init()
		{
			base.Init();
			FLock = new SBThreading.TElCriticalSection();
			FContainers = new SBLists.ArrayList();
			FContexts = new SBLists.ArrayList();
			FKeys = new SBLists.ArrayList();
			FObjects = new SBLists.ArrayList();
			FVaultLock = new SBThreading.TElCriticalSection();
			FTransport = new SBHTTPSClient.TElHTTPSClient();
			FVault = new SBKeyVault.TElKeyVault();
			// AutoOpen is set before any container exists; OpenKeyContainer still calls Open
			// itself for the first container.
			FVault.AutoOpen = true;
			FVault.HTTPClient = FTransport;
		}

		/// <summary>
		/// Tears down in a fixed order. Under FLock it frees contexts, objects, keys and
		/// containers, then the lists themselves, and then FLock. Under FVaultLock it closes the
		/// vault, detaches it from the transport and frees both. Finally it frees FVaultLock and
		/// deinitialises the base class.
		/// </summary>
		public override void Deinit()
		{
			TElKeyVaultCryptoProvider __temp_this2 = this;
			FLock.Acquire();
			try
			{
				// Each Clear method acquires FLock again while this method already holds it.
				__temp_this2.ClearContexts();
				__temp_this2.ClearObjects();
				__temp_this2.ClearKeys();
				__temp_this2.ClearContainers();
				object __temp_objref114 = FContexts;
				SBUtils.__Global.FreeAndNil(ref __temp_objref114);
				FContexts = (SBLists.ArrayList) __temp_objref114;
				object __temp_objref115 = FObjects;
				SBUtils.__Global.FreeAndNil(ref __temp_objref115);
				FObjects = (SBLists.ArrayList) __temp_objref115;
				object __temp_objref116 = FKeys;
				SBUtils.__Global.FreeAndNil(ref __temp_objref116);
				FKeys = (SBLists.ArrayList) __temp_objref116;
				object __temp_objref117 = FContainers;
				SBUtils.__Global.FreeAndNil(ref __temp_objref117);
				FContainers = (SBLists.ArrayList) __temp_objref117;
			}
			finally
			{
				FLock.Release();
			}
			object __temp_objref118 = FLock;
			SBUtils.__Global.FreeAndNil(ref __temp_objref118);
			FLock = (SBThreading.TElCriticalSection) __temp_objref118;
			FVaultLock.Acquire();
			try
			{
				FVault.Close();
				// The vault drops its reference to FTransport before either object is freed.
				FVault.HTTPClient = null;
				object __temp_objref119 = FVault;
				SBUtils.__Global.FreeAndNil(ref __temp_objref119);
				FVault = (SBKeyVault.TElKeyVault) __temp_objref119;
				object __temp_objref120 = FTransport;
				SBUtils.__Global.FreeAndNil(ref __temp_objref120);
				FTransport = (SBHTTPSClient.TElHTTPSClient) __temp_objref120;
			}
			finally
			{
				FVaultLock.Release();
			}
			object __temp_objref121 = FVaultLock;
			SBUtils.__Global.FreeAndNil(ref __temp_objref121);
			FVaultLock = (SBThreading.TElCriticalSection) __temp_objref121;
			base.Deinit();
		}

		/// <summary>
		/// Cloning the provider is not supported; it always throws.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider Clone()
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Returns the provider from the module-level KeyVaultCryptoProvider function, not this
		/// instance.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider GetDefaultInstance()
		{
			SBCryptoProv.TElCustomCryptoProvider result = __Global.KeyVaultCryptoProvider();
			return result;
		}

		/// <summary>
		/// Registers this provider type as the default through the MetaClass singleton, the same as
		/// calling MetaClass.Instance.SetAsDefault().
		/// </summary>
		public static void SetAsDefault()
		{
			SetAsDefaultFor(TElKeyVaultCryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// Answers four properties: the host, given as the domain of the current environment, and
		/// the vault name, client ID and client secret. Any other ID throws, and Default is never
		/// used. An environment not handled by the switch yields null for the host.
		/// </summary>
		public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = default(byte[]);
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_HOST))
			{
				switch (FVault.Environment)
				{
					case TSBKeyVaultEnvironment.vaultCloud:
						result = SBUtils.__Global.BytesOfString("vault.azure.net");
						break;
					case TSBKeyVaultEnvironment.vaultChinaCloud:
						result = SBUtils.__Global.BytesOfString("vault.azure.cn");
						break;
					case TSBKeyVaultEnvironment.vaultUSGoverment:
						result = SBUtils.__Global.BytesOfString("vault.usgovcloudapi.net");
						break;
					case TSBKeyVaultEnvironment.vaultGermanCloud:
						result = SBUtils.__Global.BytesOfString("vault.microsoftazure.de");
						break;
					default:
						break;
				}
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_NAME))
			{
				result = SBUtils.__Global.BytesOfString(FVault.VaultName);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_CLIENTID))
			{
				result = SBUtils.__Global.BytesOfString(FVault.ClientID);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_CLIENTSECRET))
			{
				result = SBUtils.__Global.BytesOfString(FVault.ClientSecret);
			}
			else
				throw new EElKeyVaultCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
			return result;
		}

		/// <summary>
		/// The host property goes through ParseHost and can change the vault name, environment and
		/// credentials at once. The other three properties each set one FVault field, and unknown
		/// IDs throw.
		/// </summary>
		public override void SetProviderProp(byte[] PropID, byte[] Value)
		{
			TElKeyVaultCryptoProvider __temp_this3 = this;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_HOST))
			{
				string v = SBUtils.__Global.StringOfBytes(Value);
				__temp_this3.ParseHost(v);
				SBUtils.__Global.ReleaseString(ref v);
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_NAME))
				FVault.VaultName = SBUtils.__Global.StringOfBytes(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_CLIENTID))
				FVault.ClientID = SBUtils.__Global.StringOfBytes(Value);
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_VAULT_CLIENTSECRET))
				FVault.ClientSecret = SBUtils.__Global.StringOfBytes(Value);
			else
				throw new EElKeyVaultCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
		}

		/// <summary>
		/// Mode is ignored. After normalisation, only AlgorithmRSA and AlgorithmEC are accepted.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			bool result = false;
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			if (Algorithm != AlgorithmRSA && Algorithm != AlgorithmEC)
				return result;
			result = true;
			return result;
		}

		/// <summary>
		/// Resolves the OID with GetAlgorithmByOID(..., true) and defers to the integer overload,
		/// so AlgParams does not narrow the answer.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			bool result;
			result = IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
			return result;
		}

		/// <summary>
		/// Only keys of this provider's key type qualify. Encapsulation and decapsulation are
		/// accepted for any such key without further checks. Sign and verify, and encrypt and
		/// decrypt, go to the checks above with the requested algorithm. Key export and every other
		/// operation are refused, and Mode is not consulted.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			TElKeyVaultCryptoProvider __temp_this4 = this;
			bool result;
			if (!(Key is TElKeyVaultCryptoKey))
				result = false;
			else if (Operation == OperationDecapsulate || Operation == OperationEncapsulate)
				result = true;
			else if (Operation == OperationSign || Operation == OperationVerify)
				result = __temp_this4.IsSignVerifySupported(Algorithm, Key, Params);
			else if (Operation == OperationEncrypt || Operation == OperationDecrypt)
				result = __temp_this4.IsEncryptDecryptSupported(Algorithm, Key, Params);
			else if (Operation == OperationExportKey)
				result = false;
			else
				result = false;
			return result;
		}

		/// <summary>
		/// Converts the OID with GetAlgorithmByOID(..., true) and applies the integer overload's
		/// rules.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			bool result;
			result = IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Params);
			return result;
		}

		/// <summary>
		/// Supported algorithms are reported as AlgorithmClassPublicKey; anything else is delegated
		/// to the crypto provider manager.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			TElKeyVaultCryptoProvider __temp_this5 = this;
			int result;
			if (IsAlgorithmSupported(Algorithm, 0))
				result = AlgorithmClassPublicKey;
			else
				result = __temp_this5.FindCryptoProviderManager().GetAlgorithmClass(Algorithm);
			return result;
		}

		/// <summary>
		/// Same rule for the OID form: the local support check comes first, then the manager is
		/// asked.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			TElKeyVaultCryptoProvider __temp_this6 = this;
			int result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
				result = AlgorithmClassPublicKey;
			else
				result = __temp_this6.FindCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
			return result;
		}

		/// <summary>
		/// Algorithm properties always come from the manager; this provider supplies none of its
		/// own.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			TElKeyVaultCryptoProvider __temp_this7 = this;
			byte[] result = __temp_this7.FindCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
			return result;
		}

		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			TElKeyVaultCryptoProvider __temp_this8 = this;
			byte[] result = __temp_this8.FindCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
			return result;
		}

		/// <summary>
		/// Containers cannot be created; only the single unnamed container that OpenKeyContainer
		/// accepts exists.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// The single container cannot be deleted either; it is released with ReleaseKeyContainer.
		/// </summary>
		public override void DeleteKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Always reports one container with an empty ID, adding it when a list is given. The count
		/// is 1 even when IDList is null.
		/// </summary>
		public override int ListKeyContainers(SBStringList.TElStringList IDList, SBCryptoProv.TElCPParameters Params = null)
		{
			int result = 1;
			if (IDList != null)
				IDList.Add("");
			return result;
		}

		/// <summary>
		/// Example: StartIndex 0 with MaxCount 5 or -1 returns 1 and adds ""; StartIndex 1 returns
		/// 0 and adds nothing.
		/// </summary>
		public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			int result;
			// Only the first page can contain the single container. A MaxCount of 0 yields 0
			// here, and -1 means no limit.
			if ((StartIndex == 0) && ((MaxCount > 0) || (MaxCount == -1)))
			{
				result = 1;
				if (IDList != null)
					IDList.Add("");
			}
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Only the empty ID names a container, and only open-existing or create-or-open access is
		/// accepted. The first open connects the vault. Each call returns a new container object
		/// that is added to FContainers, whose count ReleaseKeyContainer uses to decide when to
		/// close the vault.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer OpenKeyContainer(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(ID))
				throw new EElKeyVaultCryptoProviderError(88114, "Key container not found");
			if (AccessMode != TSBKeyContainerAccessMode.ckcmOpenExisting && AccessMode != TSBKeyContainerAccessMode.ckcmCreateOrOpen)
				throw new EElKeyVaultCryptoProviderError(88115, "Unsupported key container access mode");
			FLock.Acquire();
			TElCustomCryptoKeyContainer result;
			try
			{
				// The emptiness test runs under FLock, so two callers cannot both see an empty
				// list and open the vault twice.
				if (FContainers.Count == 0)
				{
					FVaultLock.Acquire();
					try
					{
						FVault.Open();
					}
					finally
					{
						FVaultLock.Release();
					}
				}
				result = new TElKeyVaultCryptoKeyContainer(this);
				try
				{
					(result as TElKeyVaultCryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
				}
				catch (System.Exception)
				{
					object __temp_fh19 = result;
					SBUtils.__Global.FreeAndNil(ref __temp_fh19);
					result = (SBCryptoProv.TElCustomCryptoKeyContainer) __temp_fh19;
					throw;
				}
				FContainers.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Containers from another provider are ignored. The container leaves FContainers before it
		/// is closed. Errors from Close are swallowed so the container is still freed, and
		/// releasing the last container closes the vault.
		/// </summary>
		public override void ReleaseKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			if (!OwnsObject(KeyContainer))
				return;
			FLock.Acquire();
			try
			{
				FContainers.Remove(KeyContainer);
				try
				{
					(KeyContainer as TElKeyVaultCryptoKeyContainer).Close(null);
				}
				catch (System.Exception)
				{
				}
				object __temp_fh20 = KeyContainer;
				SBUtils.__Global.FreeAndNil(ref __temp_fh20);
				KeyContainer = (SBCryptoProv.TElCustomCryptoKeyContainer) __temp_fh20;
				if (FContainers.Count == 0)
				{
					FVaultLock.Acquire();
					try
					{
						FVault.Close();
					}
					finally
					{
						FVaultLock.Release();
					}
				}
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Clones a key owned by this provider. The clone is tracked in FKeys only when StoreKeys
		/// is set; otherwise the caller must release it.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CloneKey(SBCryptoProv.TElCustomCryptoKey Key)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			if (!OwnsObject(Key))
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material");
			result = Key.Clone(null);
			if (!FOptions.StoreKeys)
				return result;
			FLock.Acquire();
			try
			{
				FKeys.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Normalises the algorithm, rejects anything but RSA or EC, and sets the new key's
		/// FAlgorithm directly. InternalAcquireKey later attaches the vault name through
		/// SB_KEYPROP_ID.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(int Algorithm, int Mode, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			if (!IsAlgorithmSupported(Algorithm, Mode))
				throw new EElKeyVaultCryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
			result = new TElKeyVaultCryptoKey(this);
			(result as TElKeyVaultCryptoKey).FAlgorithm = Algorithm;
			if (!FOptions.StoreKeys)
				return result;
			FLock.Acquire();
			try
			{
				FKeys.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Support is checked through IsAlgorithmSupported, which uses GetAlgorithmByOID(...,
		/// true). The value stored as the key's algorithm comes from GetAlgorithmByOID(..., false).
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			if (!IsAlgorithmSupported(AlgOID, AlgParams, 0))
				throw new EElKeyVaultCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			result = new TElKeyVaultCryptoKey(this);
			(result as TElKeyVaultCryptoKey).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
			if (!FOptions.StoreKeys)
				return result;
			FLock.Acquire();
			try
			{
				FKeys.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Unwrapping keys is not offered; it always throws.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Keys cannot be deleted through this provider; only certificates can, through
		/// DeleteObject.
		/// </summary>
		public override void DeleteKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			throw new EElKeyVaultCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Keys from another provider are ignored rather than rejected. An owned key is removed
		/// from FKeys and freed, and the caller's variable is left null.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (!OwnsObject(Key))
				return;
			FLock.Acquire();
			try
			{
				FKeys.Remove(Key);
				object __temp_fh21 = Key;
				SBUtils.__Global.FreeAndNil(ref __temp_fh21);
				Key = (SBCryptoProv.TElCustomCryptoKey) __temp_fh21;
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Clones an owned object and tracks the clone only when StoreKeys is set; objects from
		/// another provider throw.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CloneObject(SBCryptoProv.TElCustomCryptoObject Obj)
		{
			SBCryptoProv.TElCustomCryptoObject result;
			if (!OwnsObject(Obj))
				throw new EElKeyVaultCryptoProviderError(88070, "Invalid key material");
			result = Obj.Clone(null);
			if (!FOptions.StoreKeys)
				return result;
			FLock.Acquire();
			try
			{
				FObjects.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// The new object carries no certificate name until InternalAcquireObject sets
		/// SB_OBJPROP_ID.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CreateObject(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result;
			result = new TElKeyVaultCryptoObject(this);
			if (!FOptions.StoreKeys)
				return result;
			FLock.Acquire();
			try
			{
				FObjects.Add(result);
			}
			finally
			{
				FLock.Release();
			}
			return result;
		}

		/// <summary>
		/// The name is read before ReleaseObject, which frees the object and nulls Obj; the vault
		/// certificate is then deleted by that name. If the remote delete throws, the local object
		/// has already been released.
		/// </summary>
		public override void DeleteObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			TElKeyVaultCryptoProvider __temp_this9 = this;
			if (!OwnsObject(Obj))
				return;
			string VName = (Obj as TElKeyVaultCryptoObject).Name;
			__temp_this9.ReleaseObject(ref Obj);
			__temp_this9.InternalDeleteObject(VName);
		}

		/// <summary>
		/// Objects from another provider are ignored. An owned object leaves FObjects and is freed,
		/// and the caller's variable is left null.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (!OwnsObject(Obj))
				return;
			FLock.Acquire();
			try
			{
				FObjects.Remove(Obj);
				object __temp_fh22 = Obj;
				SBUtils.__Global.FreeAndNil(ref __temp_fh22);
				Obj = (SBCryptoProv.TElCustomCryptoObject) __temp_fh22;
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Rejects keys of another provider, then requires IsOperationSupported for encryption,
		/// passing Mode as 0. The returned context only buffers input; no vault call happens until
		/// EncryptFinal.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (!OwnsObject(Key))
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!IsOperationSupported(OperationEncrypt, Algorithm, 0, Key, Params))
				throw new EElKeyVaultCryptoProviderError(88066, "Unsupported operation");
			result = new TElKeyVaultCryptoContext(OperationEncrypt, Key as TElKeyVaultCryptoKey, Params);
			if (FOptions.StoreKeys)
			{
				FLock.Acquire();
				try
				{
					FContexts.Add(result);
				}
				finally
				{
					FLock.Release();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the OID with GetAlgorithmByOID(..., false) and defers to the integer overload.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			result = EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// A null OutBuffer is a size query and is answered with 1. Otherwise the input slice is
		/// appended to the context and OutSize is set to 0, because output appears only in
		/// EncryptFinal. If the context already holds a finished result, it is reset first so the
		/// appended data starts a new message.
		/// </summary>
		public override void EncryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (OutBuffer == null)
			{
				OutSize = 1;
				return;
			}
			OutSize = 0;
			byte[] VTemp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			if ((Context as TElKeyVaultCryptoContext).IsFinished())
				(Context as TElKeyVaultCryptoContext).ResetResult();
			(Context as TElKeyVaultCryptoContext).AppendData(VTemp);
		}

		/// <summary>
		/// When the context is not finished, all buffered data is sent to the vault key named in
		/// the context under FVaultLock, and the result is stored in the context. Example with a
		/// 256-byte result: a call with a null Buffer sets Size to 256; a call with Size of 256 or
		/// more copies the bytes and sets Size to 256; Size 100 throws "Buffer too small".
		/// </summary>
		public override void EncryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			string VKeyName;
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] VResult;
			int VResultSize;
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!(Context as TElKeyVaultCryptoContext).IsFinished())
			{
				VKeyName = (Context as TElKeyVaultCryptoContext).KeyName;
				FVaultLock.Acquire();
				try
				{
					AKey = FVault.Keys.GetByName(VKeyName);
					// A key deleted from the vault since EncryptInit makes this call throw.
					if (AKey == null)
						throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
					VResult = AKey.Encrypt((Context as TElKeyVaultCryptoContext).EncryptionAlgorithm, (Context as TElKeyVaultCryptoContext).Data);
				}
				finally
				{
					FVaultLock.Release();
				}
				(Context as TElKeyVaultCryptoContext).StoreResult(VResult);
				SBUtils.__Global.ReleaseArray(ref VResult);
			}
			// A null result counts as length 0.
			VResultSize = ((((Context as TElKeyVaultCryptoContext).GetResult() != null) ? ((Context as TElKeyVaultCryptoContext).GetResult()) : (new byte[] {})).Length);
			if (Buffer == null)
			{
				Size = VResultSize;
			}
			else if (Size >= VResultSize)
			{
				Size = VResultSize;
				SBUtils.__Global.SBMove((Context as TElKeyVaultCryptoContext).GetResult(), 0, Buffer, StartIndex, VResultSize);
			}
			else
				throw new EElKeyVaultCryptoProviderError(88080, "Buffer too small");
		}

		/// <summary>
		/// Follows the same steps as EncryptInit but builds an OperationDecrypt context. The
		/// support check passes OperationEncrypt, which IsOperationSupported handles in the same
		/// branch as OperationDecrypt.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (!OwnsObject(Key))
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!IsOperationSupported(OperationEncrypt, Algorithm, 0, Key, Params))
				throw new EElKeyVaultCryptoProviderError(88066, "Unsupported operation");
			result = new TElKeyVaultCryptoContext(OperationDecrypt, Key as TElKeyVaultCryptoKey, Params);
			if (FOptions.StoreKeys)
			{
				FLock.Acquire();
				try
				{
					FContexts.Add(result);
				}
				finally
				{
					FLock.Release();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the OID with GetAlgorithmByOID(..., false) and defers to the integer overload.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			result = DecryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Buffers ciphertext exactly as EncryptUpdate buffers plaintext, including the size query
		/// and the reset of a finished context.
		/// </summary>
		public override void DecryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (OutBuffer == null)
			{
				OutSize = 1;
				return;
			}
			OutSize = 0;
			byte[] VTemp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			if ((Context as TElKeyVaultCryptoContext).IsFinished())
				(Context as TElKeyVaultCryptoContext).ResetResult();
			(Context as TElKeyVaultCryptoContext).AppendData(VTemp);
		}

		/// <summary>
		/// Mirrors EncryptFinal but calls AKey.Decrypt, with the same size query and "Buffer too
		/// small" rule.
		/// </summary>
		public override void DecryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			string VKeyName;
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] VResult;
			int VResultSize;
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!(Context as TElKeyVaultCryptoContext).IsFinished())
			{
				VKeyName = (Context as TElKeyVaultCryptoContext).KeyName;
				FVaultLock.Acquire();
				try
				{
					AKey = FVault.Keys.GetByName(VKeyName);
					if (AKey == null)
						throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
					VResult = AKey.Decrypt((Context as TElKeyVaultCryptoContext).EncryptionAlgorithm, (Context as TElKeyVaultCryptoContext).Data);
				}
				finally
				{
					FVaultLock.Release();
				}
				(Context as TElKeyVaultCryptoContext).StoreResult(VResult);
				SBUtils.__Global.ReleaseArray(ref VResult);
			}
			VResultSize = ((((Context as TElKeyVaultCryptoContext).GetResult() != null) ? ((Context as TElKeyVaultCryptoContext).GetResult()) : (new byte[] {})).Length);
			if (Buffer == null)
			{
				Size = VResultSize;
			}
			else if (Size >= VResultSize)
			{
				Size = VResultSize;
				SBUtils.__Global.SBMove((Context as TElKeyVaultCryptoContext).GetResult(), 0, Buffer, StartIndex, Size);
			}
			else
				throw new EElKeyVaultCryptoProviderError(88080, "Buffer too small");
		}

		/// <summary>
		/// Only detached signing is accepted; Detached false throws before the support check. The
		/// context keeps the data to be signed until SignFinal.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext SignInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (!OwnsObject(Key))
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if ((!Detached) || (!IsOperationSupported(OperationSign, Algorithm, 0, Key, Params)))
				throw new EElKeyVaultCryptoProviderError(88066, "Unsupported operation");
			result = new TElKeyVaultCryptoContext(OperationSign, Key as TElKeyVaultCryptoKey, Params);
			if (FOptions.StoreKeys)
			{
				FLock.Acquire();
				try
				{
					FContexts.Add(result);
				}
				finally
				{
					FLock.Release();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the OID with GetAlgorithmByOID(..., false) and defers to the integer overload.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			result = SignInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, Detached, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Buffers the data to be signed exactly as EncryptUpdate buffers its input.
		/// </summary>
		public override void SignUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (OutBuffer == null)
			{
				OutSize = 1;
				return;
			}
			OutSize = 0;
			byte[] VTemp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			if ((Context as TElKeyVaultCryptoContext).IsFinished())
				(Context as TElKeyVaultCryptoContext).ResetResult();
			(Context as TElKeyVaultCryptoContext).AppendData(VTemp);
		}

		/// <summary>
		/// Sends the buffered data with the context's SignatureAlgorithm to AKey.Sign under
		/// FVaultLock. The size query and the copy into Buffer follow EncryptFinal.
		/// </summary>
		public override void SignFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			string VKeyName;
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] VResult;
			int VResultSize;
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!(Context as TElKeyVaultCryptoContext).IsFinished())
			{
				VKeyName = (Context as TElKeyVaultCryptoContext).KeyName;
				FVaultLock.Acquire();
				try
				{
					AKey = FVault.Keys.GetByName(VKeyName);
					if (AKey == null)
						throw new EElKeyVaultCryptoProviderError(88117, "No key with the provided handle found");
					VResult = AKey.Sign((Context as TElKeyVaultCryptoContext).SignatureAlgorithm, (Context as TElKeyVaultCryptoContext).Data);
				}
				finally
				{
					FVaultLock.Release();
				}
				(Context as TElKeyVaultCryptoContext).StoreResult(VResult);
				SBUtils.__Global.ReleaseArray(ref VResult);
			}
			VResultSize = ((((Context as TElKeyVaultCryptoContext).GetResult() != null) ? ((Context as TElKeyVaultCryptoContext).GetResult()) : (new byte[] {})).Length);
			if (Buffer == null)
			{
				Size = VResultSize;
			}
			else if (Size >= VResultSize)
			{
				Size = VResultSize;
				SBUtils.__Global.SBMove((Context as TElKeyVaultCryptoContext).GetResult(), 0, Buffer, StartIndex, Size);
			}
			else
				throw new EElKeyVaultCryptoProviderError(88080, "Buffer too small");
		}

		/// <summary>
		/// Checks key ownership and operation support, requires a signature buffer, and stores the
		/// signature slice as the context's result. The data to verify is added later by
		/// VerifyUpdate.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			byte[] VTemp;
			if (!OwnsObject(Key))
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (!IsOperationSupported(OperationVerify, Algorithm, 0, Key, Params))
				throw new EElKeyVaultCryptoProviderError(88066, "Unsupported operation");
			if (SigBuffer == null)
				throw new EElKeyVaultCryptoProviderError(88150, "Bad parameter");
			VTemp = SBStrUtils.__Global.SBCopy(SigBuffer, SigStartIndex, SigSize);
			result = new TElKeyVaultCryptoContext(OperationVerify, Key as TElKeyVaultCryptoKey, Params);
			(result as TElKeyVaultCryptoContext).StoreResult(VTemp);
			SBUtils.__Global.ReleaseArray(ref VTemp);
			if (FOptions.StoreKeys)
			{
				FLock.Acquire();
				try
				{
					FContexts.Add(result);
				}
				finally
				{
					FLock.Release();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the OID with GetAlgorithmByOID(..., false) and defers to the integer overload.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			result = VerifyInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, SigBuffer, SigStartIndex, SigSize, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Appends data like SignUpdate but never resets the context, because its stored result is
		/// the signature from VerifyInit, which VerifyFinal reads back.
		/// </summary>
		public override void VerifyUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			if (OutBuffer == null)
			{
				OutSize = 1;
				return;
			}
			OutSize = 0;
			byte[] VTemp = SBStrUtils.__Global.SBCopy(InBuffer, InStartIndex, InSize);
			(Context as TElKeyVaultCryptoContext).AppendData(VTemp);
		}

		/// <summary>
		/// Asks the vault to check the buffered data against the stored signature. It returns
		/// VerificationOk or VerificationInvalidSignature, VerificationKeyNotFound when the key
		/// name no longer resolves, and VerificationFailure when the vault raises a server error;
		/// other exceptions propagate. Buffer and Size are not touched.
		/// </summary>
		public override int VerifyFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			string VKeyName;
			SBKeyVault.TElKeyVaultKey AKey;
			byte[] VSignature;
			int result;
			if (!(Context is TElKeyVaultCryptoContext))
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			if (Context.Provider != this)
				throw new EElKeyVaultCryptoProviderError(88075, "Invalid cryptographic provider");
			VKeyName = (Context as TElKeyVaultCryptoContext).KeyName;
			FVaultLock.Acquire();
			try
			{
				AKey = FVault.Keys.GetByName(VKeyName);
				// Returning here still runs the finally block, which releases FVaultLock.
				if (AKey == null)
					return VerificationKeyNotFound;
				VSignature = (Context as TElKeyVaultCryptoContext).GetResult();
				try
				{
					if (AKey.Verify((Context as TElKeyVaultCryptoContext).SignatureAlgorithm, (Context as TElKeyVaultCryptoContext).Data, VSignature))
						result = VerificationOk;
					else
						result = VerificationInvalidSignature;
				}
				catch (SBKeyVault.EElKeyVaultServerError)
				{
					result = VerificationFailure;
				}
				SBUtils.__Global.ReleaseArray(ref VSignature);
			}
			finally
			{
				FVaultLock.Release();
			}
			return result;
		}

		/// <summary>
		/// Hashing and random generation are not offered by this provider; each of these methods
		/// throws.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext HashInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override SBCryptoProv.TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void HashUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override byte[] HashFinal(SBCryptoProv.TElCustomCryptoContext Context, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		public override int RandomGenerate(int MaxValue)
		{
			throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Unlike ReleaseKey and ReleaseObject, a foreign or wrong-typed context throws instead of
		/// being ignored. A valid context leaves FContexts and is freed, and the caller's variable
		/// is left null.
		/// </summary>
		public override void ReleaseCryptoContext(ref SBCryptoProv.TElCustomCryptoContext Context)
		{
			if (!(Context is TElKeyVaultCryptoContext) || Context.CryptoProvider != this)
				throw new EElKeyVaultCryptoProviderError(88074, "Invalid context");
			FLock.Acquire();
			try
			{
				FContexts.Remove(Context);
				object __temp_fh23 = Context;
				SBUtils.__Global.FreeAndNil(ref __temp_fh23);
				Context = (SBCryptoProv.TElCustomCryptoContext) __temp_fh23;
			}
			finally
			{
				FLock.Release();
			}
		}

		/// <summary>
		/// Returns the singleton metaclass, which the provider framework uses to create and
		/// register this type.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return TElKeyVaultCryptoProvider.MetaClass.Instance;
		}

		/// <summary>
		/// Both constructors only forward to the base class; state is created in Init.
		/// </summary>
		public TElKeyVaultCryptoProvider() : base()
		{
		}

		public TElKeyVaultCryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}

		/// <summary>
		/// Calls DoSetAsDefault on the given metaclass, passing this provider's metaclass
		/// singleton.
		/// </summary>
		public static void SetAsDefaultFor(SBCryptoProv.TElCustomCryptoProvider.MetaClass Meta)
		{
			Meta.DoSetAsDefault(TElKeyVaultCryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// Selects FVault's environment from one of four known domains, compared
		/// case-insensitively; an empty value also selects vaultCloud. For anything else it returns
		/// false and leaves the environment unchanged. ParseHost relies on both the result and this
		/// side effect.
		/// </summary>
		public bool SetEnvironmentByDomain(string Value)
		{
			bool result = true;
			if (SBStrUtils.__Global.StringIsEmpty(Value) || SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "vault.azure.net"))
				FVault.Environment = TSBKeyVaultEnvironment.vaultCloud;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "vault.azure.cn"))
				FVault.Environment = TSBKeyVaultEnvironment.vaultChinaCloud;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "vault.usgovcloudapi.net"))
				FVault.Environment = TSBKeyVaultEnvironment.vaultUSGoverment;
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Value, "vault.microsoftazure.de"))
				FVault.Environment = TSBKeyVaultEnvironment.vaultGermanCloud;
			else
				result = false;
			return result;
		}

		public new class MetaClass : SBCryptoProv.TElExternalCryptoProvider.MetaClass
		{
			public static readonly TElKeyVaultCryptoProvider.MetaClass Instance;

			static MetaClass()
			{
				Instance = new TElKeyVaultCryptoProvider.MetaClass();
			}

			/// <summary>
			/// Protected, so code outside this hierarchy uses Instance instead of creating
			/// metaclass objects.
			/// </summary>
			protected MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElKeyVaultCryptoProvider);
			}

			/// <summary>
			/// Routes to the static SetAsDefaultFor with this metaclass.
			/// </summary>
			public override void SetAsDefault()
			{
				TElKeyVaultCryptoProvider.SetAsDefaultFor(this);
			}

			public override object @new()
			{
				return new TElKeyVaultCryptoProvider();
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
			{
				return new TElKeyVaultCryptoProvider(Options);
			}
		}
	}
} // namespace SBCryptoProvKeyVault
