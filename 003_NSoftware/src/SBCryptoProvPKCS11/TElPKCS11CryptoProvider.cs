/*
 * Wraps a PKCS#11 driver as a crypto provider, sending symmetric, hash, MAC, public-key and random
 * operations to a token through one session picked by FSessionHandle. Callers get keys, objects,
 * contexts and a single key container from it, and contexts follow an Init, Update, Final
 * sequence. Symmetric, hash and MAC data stream straight to the driver, while public-key encrypt,
 * decrypt, sign and verify input is spooled or hashed in memory and handed over at Final. FLock
 * guards the tracking lists, and FTokenLock, when the ThreadSafe option is set, serialises driver
 * calls. Init creates the lists and locks the other methods use, and Deinit tears them down with
 * the locks freed last.
 */
using SBCryptoProv;
using SBLists;
using SBPKCS11Base;
using SBPKCS11Common;
using SBSharedResource;
using SBStringList;
using SBStrUtils;
using SBUtils;
using System;
using System.Runtime.InteropServices;
namespace SBCryptoProvPKCS11
{
	public partial class TElPKCS11CryptoProvider : TElExternalCryptoProvider
	{
		/// <summary>
		/// Keys handed out by CreateKey and CloneKey while the StoreKeys option is on; ReleaseKey
		/// and DeleteKey take entries out, and Deinit clears the rest.
		/// </summary>
		private SBLists.ArrayList FKeys;

		/// <summary>
		/// Key containers opened by OpenKeyContainer; unlike keys and objects they are tracked
		/// whatever StoreKeys says, and ClearContainers closes each one.
		/// </summary>
		private SBLists.ArrayList FContainers;

		/// <summary>
		/// Contexts from the Init methods, added only under StoreKeys; ReleaseCryptoContext removes
		/// an entry before freeing the context.
		/// </summary>
		private SBLists.ArrayList FContexts;

		/// <summary>
		/// Crypto objects from CreateObject and CloneObject, tracked under StoreKeys like FKeys.
		/// </summary>
		private SBLists.ArrayList FObjects;

		/// <summary>
		/// Guards the four tracking lists; every change to them happens between WaitToWrite and
		/// Done.
		/// </summary>
		private SBSharedResource.TElSharedResource FLock;

		/// <summary>
		/// Serialises calls into the driver through EnterCS and LeaveCS, and only when the
		/// ThreadSafe option is on.
		/// </summary>
		private SBSharedResource.TElSharedResource FTokenLock;

		/// <summary>
		/// Driver library path handed to LoadModule; SetProviderProp changes it and reloads the
		/// module when it differs.
		/// </summary>
		private string FDLLPath;

		/// <summary>
		/// Loaded PKCS#11 module whose HLib is passed to every driver call; it stays null until
		/// ResetDriver or Clone loads one, and CheckDriverAvailability throws on null.
		/// </summary>
		protected internal SBPKCS11Base.TElPKCS11Module FModule;

		/// <summary>
		/// Session the provider works in; it is copied into each key and object created here, and
		/// random and support checks look it up in FModule. Init sets it to 0.
		/// </summary>
		protected internal uint FSessionHandle;

		/// <summary>
		/// Delegate chain behind the OnAttributesPrepared event.
		/// </summary>
		protected internal SBCryptoProvPKCS11.TSBPKCS11CryptoProviderAttributesPreparedEvent FOnAttributesPrepared;

		/// <summary>
		/// Empties FKeys under FLock; the key objects themselves are not freed here.
		/// </summary>
		private void ClearKeys()
		{
			this.FLock.WaitToWrite();
			try
			{
				this.FKeys.Clear();
			}
			finally
			{
				this.FLock.Done();
			}
		}

		/// <summary>
		/// Closes each tracked container with Close(null) before dropping the list entries, so
		/// Deinit leaves no container open.
		/// </summary>
		private void ClearContainers()
		{
			this.FLock.WaitToWrite();
			try
			{
				int lastIndex = this.FContainers.Count - 1;
				for (int i = 0; i <= lastIndex; i++)
				{
					(this.FContainers[i] as SBCryptoProvPKCS11.TElPKCS11CryptoKeyContainer).Close(null);
				}
				this.FContainers.Clear();
			}
			finally
			{
				this.FLock.Done();
			}
		}

		/// <summary>
		/// Empties FContexts under FLock without freeing the contexts.
		/// </summary>
		private void ClearContexts()
		{
			this.FLock.WaitToWrite();
			try
			{
				this.FContexts.Clear();
			}
			finally
			{
				this.FLock.Done();
			}
		}

		/// <summary>
		/// Empties FObjects under FLock without freeing the objects.
		/// </summary>
		private void ClearObjects()
		{
			this.FLock.WaitToWrite();
			try
			{
				this.FObjects.Clear();
			}
			finally
			{
				this.FLock.Done();
			}
		}

		/// <summary>
		/// Public-key decryption of a whole buffer on the token. It returns false with OutSize set
		/// to the size needed when the output is too small, hands OAEP contexts to the software
		/// path, and otherwise runs C_DecryptInit, the optional per-operation login and C_Decrypt
		/// in one locked span.
		/// </summary>
		private bool DecryptPKI(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] source = null;
			this.CheckDriverAvailability();
			// The context must come from this provider type, since its key handle and session are
			// read below.
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tokenContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			if (tokenContext.FUseOAEP)
			{
				return this.DecryptPKIOAEP(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
			}
			bool result = false;
			// The first gate wants room for one key-length block, (Bits - 1 >> 3) + 1 bytes, where
			// the subtraction binds before the shift. A 2048-bit key gives 2047 >> 3 = 255, plus
			// 1, so 256 bytes; a caller passing OutSize 0 gets 256 back with false, which is how
			// DecryptFinal probes for the size.
			if (OutSize < (tokenContext.FKey.Bits - 1 >> 3) + 1)
			{
				OutSize = (tokenContext.FKey.Bits - 1 >> 3) + 1;
				return result;
			}
			// The native mechanism struct is laid out with the module's alignment, pointer size,
			// long size and padding mode so its memory matches what the driver reads.
			SBPKCS11Common.SB_CK_MECHANISM mechanism = new SBPKCS11Common.SB_CK_MECHANISM(this.FModule.PlatformAlignment, this.FModule.PlatformPointerSize, this.FModule.PlatformLongIntSize, this.FModule.AnsiCPaddingMode);
			try
			{
				int requiredSize;
				// Only algorithm 29697 gets a mechanism (code 1, with no parameter); any other
				// algorithm throws before the driver is touched.
				if (tokenContext.Algorithm == 29697)
				{
					mechanism.mechanism = 1u;
					mechanism.pParameter = SBDynStruct.__Global.NullPtr();
					mechanism.ulParameterLen = 0u;
					requiredSize = Size;
				}
				else
				{
					throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88073, "Certificate algorithm ({0}) does not support encryption", tokenContext.Algorithm);
				}
				// A null OutBuffer also counts as a size query and returns the input size without
				// calling the driver.
				if (requiredSize > OutSize || OutBuffer == null)
				{
					OutSize = requiredSize;
					result = false;
				}
				else
				{
					// The init, the login and the decrypt stay under one token lock so no other
					// thread's call can slip between C_DecryptInit and C_Decrypt on the same
					// session.
					this.EnterCS();
					try
					{
						IntPtr mechanismPtr = mechanism.GetPointer();
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 33, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DecryptInit(this.FModule.HLib, (tokenContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle, mechanismPtr, (tokenContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FHandle));
						// The per-operation PIN is given after C_DecryptInit has started the
						// operation on the key and before C_Decrypt runs.
						this.OptionallyAuthenticateOperation((tokenContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FHandle);
						// With NormalizeSourceLength, the ciphertext is brought to exactly the key
						// length when possible: short input is left-padded with zeros and long
						// input loses leading zero bytes.
						if ((this.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).NormalizeSourceLength)
						{
							int keySize = (tokenContext.FKey.Bits - 1 >> 3) + 1;
							// Example with a 256-byte key: a 254-byte input gets 2 zero bytes in
							// front and lands at offset 2 of a 256-byte buffer.
							if (Size < keySize)
							{
								SBUtils.__Global.SetLength(ref source, keySize);
								SBUtils.__Global.FillChar(source, 0, (byte)(keySize - Size), 0);
								SBUtils.__Global.SBMove(Buffer, StartIndex, source, keySize - Size, Size);
							}
							else if (Size > keySize)
							{
								// Leading zeros are skipped only while the rest still exceeds the
								// key size; a 258-byte input starting with two zeros becomes 256
								// bytes, while one starting with a nonzero byte is passed on at
								// 258 bytes.
								int skipped = 0;
								while (Buffer[StartIndex + skipped] == 0 && Size - skipped > keySize && skipped < Size)
								{
									skipped++;
								}
								SBUtils.__Global.SetLength(ref source, Size - skipped);
								SBUtils.__Global.SBMove(Buffer, StartIndex + skipped, source, 0, Size - skipped);
							}
							else
							{
								source = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
							}
						}
						else
						{
							source = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
						}
						// outLength carries OutSize into C_Decrypt and comes back as the number of
						// plaintext bytes written at OutStartIndex.
						uint outLength = (uint)OutSize;
						// Both arrays are pinned so their addresses stay fixed while the driver
						// reads and writes them; the handles are freed before the error check so a
						// throw cannot leave them pinned.
						GCHandle sourceHandle = GCHandle.Alloc(source, GCHandleType.Pinned);
						GCHandle outHandle = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
						uint decryptResult;
						try
						{
							decryptResult = SBPKCS11Base.__Global.PKCS11ProxyManager.C_Decrypt(this.FModule.HLib, (tokenContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle, Marshal.UnsafeAddrOfPinnedArrayElement(source, 0), (uint)((source == null) ? 0 : source.Length), Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref outLength);
						}
						finally
						{
							sourceHandle.Free();
							outHandle.Free();
						}
						// The driver's return code is checked only after unpinning; a failure
						// throws and result stays false.
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 34, decryptResult);
						OutSize = (int)outLength;
						result = true;
					}
					finally
					{
						this.LeaveCS();
					}
				}
			}
			finally
			{
				// The mechanism struct is freed on every path, including the size query and the
				// throw for unsupported algorithms.
				object freeObj = mechanism;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				mechanism = (freeObj as SBPKCS11Common.SB_CK_MECHANISM);
			}
			return result;
		}

		/// <summary>
		/// Software OAEP decryption: the token key must be exportable, its secret is copied into a
		/// key from another provider found through the crypto provider manager, and that provider
		/// decrypts with parameters built by FillOaepParameters.
		/// </summary>
		private bool DecryptPKIOAEP(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareOperationState state = default(SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareOperationState);
			byte[] secret = null;
			bool result = false;
			// Here the size gate is (Bits >> 3) + 1, so a 2048-bit key asks for 256 + 1 = 257
			// bytes, and a smaller OutSize gets that value back with false.
			int keySize = (((Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FKey.Bits >> 3) + 1);
			if (OutSize < keySize)
			{
				OutSize = keySize;
				return result;
			}
			state.TokenCtx = (Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext);
			// A key that cannot be exported cannot feed the software path, so the call stops with
			// an error.
			if (!state.TokenCtx.FKey.IsExportable)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
			}
			state.Pars = new SBCryptoProv.TElCPParameters();
			try
			{
				FillOaepParameters(ref state);
				SBCryptoProv.TElCustomCryptoProviderManager manager = this.ReturnCryptoProviderManager();

				// Asks the manager for a provider that accepts operation 2 on algorithm 29697 with
				// this key and these parameters, then creates an empty key there to receive the
				// secret.
				SBCryptoProv.TElCustomCryptoProvider suitableProvider = manager.GetSuitableProvider(2, 29697, 0, state.TokenCtx.FKey, state.Pars);
				SBCryptoProv.TElCustomCryptoKey secretKey = suitableProvider.CreateKey(29697, 0, null);
				try
				{
					// ExportSecret runs twice: first with size 0 to learn secretSize, then into a
					// buffer of that length.
					int secretSize = 0;
					state.TokenCtx.FKey.ExportSecret(ref secret, 0, ref secretSize, null);
					SBUtils.__Global.SetLength(ref secret, secretSize);
					state.TokenCtx.FKey.ExportSecret(ref secret, 0, ref secretSize, null);
					secretKey.ImportSecret(secret, 0, secretSize, null);
					// The decrypted bytes and their count go straight into the caller's OutBuffer
					// and OutSize.
					suitableProvider.Decrypt(29697, 0, secretKey, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, state.Pars, null, null);
				}
				finally
				{
					// The software key is released even when export, import or decryption throws.
					suitableProvider.ReleaseKey(ref secretKey);
				}
			}
			finally
			{
				object freeObj = state.Pars;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				state.Pars = (freeObj as SBCryptoProv.TElCPParameters);
			}
			return result;
		}

		/// <summary>
		/// Software PSS signing, built like DecryptPKIOAEP: the exportable token key is copied into
		/// a key from a suitable provider, which signs with parameters from FillPssParameters.
		/// </summary>
		private bool SignPKIPSS(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareSigningState state = default(SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareSigningState);
			byte[] secret = null;
			bool result = false;
			// Same gate as the OAEP path, (Bits >> 3) + 1 bytes, for example 257 for a 2048-bit
			// key.
			int keySize = (((Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FKey.Bits >> 3) + 1);
			if (OutSize < keySize)
			{
				OutSize = keySize;
				return result;
			}
			state.TokenCtx = (Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext);
			if (!state.TokenCtx.FKey.IsExportable)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88107, "Failed to export secret key");
			}
			state.Pars = new SBCryptoProv.TElCPParameters();
			try
			{
				FillPssParameters(ref state);
				SBCryptoProv.TElCustomCryptoProviderManager manager = this.ReturnCryptoProviderManager();

				// Operation 4 is asked for here, where the OAEP path asks for operation 2.
				SBCryptoProv.TElCustomCryptoProvider suitableProvider = manager.GetSuitableProvider(4, 29697, 0, state.TokenCtx.FKey, state.Pars);
				SBCryptoProv.TElCustomCryptoKey secretKey = suitableProvider.CreateKey(29697, 0, null);
				try
				{
					int secretSize = 0;
					state.TokenCtx.FKey.ExportSecret(ref secret, 0, ref secretSize, null);
					SBUtils.__Global.SetLength(ref secret, secretSize);
					state.TokenCtx.FKey.ExportSecret(ref secret, 0, ref secretSize, null);
					secretKey.ImportSecret(secret, 0, secretSize, null);
					// The software provider signs detached, writing the signature and its length
					// into the caller's OutBuffer and OutSize.
					suitableProvider.Sign(29697, secretKey, true, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, state.Pars, null, null);
				}
				finally
				{
					suitableProvider.ReleaseKey(ref secretKey);
				}
			}
			finally
			{
				object freeObj = state.Pars;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				state.Pars = (freeObj as SBCryptoProv.TElCPParameters);
			}
			return result;
		}

		/// <summary>
		/// Starts a token-side sign operation with the context's FSpecSignMechanism and no
		/// parameter, then gives the per-operation PIN; SignUpdate then streams data into it with
		/// C_SignUpdate.
		/// </summary>
		private void InitSigningForImplicitHashing(SBCryptoProv.TElCustomCryptoContext Context)
		{
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			SBPKCS11Common.SB_CK_MECHANISM mechanism = new SBPKCS11Common.SB_CK_MECHANISM(this.FModule.PlatformAlignment, this.FModule.PlatformPointerSize, this.FModule.PlatformLongIntSize, this.FModule.AnsiCPaddingMode);
			try
			{
				mechanism.mechanism = (uint)tElPKCS11CryptoContext.FSpecSignMechanism;
				mechanism.pParameter = SBDynStruct.__Global.NullPtr();
				mechanism.ulParameterLen = 0u;
				IntPtr mechanismPtr = mechanism.GetPointer();
				this.EnterCS();
				try
				{
					// C_SignInit runs on the key's own session and handle, not on the provider's
					// FSessionHandle.
					SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 42, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignInit(this.FModule.HLib, (tElPKCS11CryptoContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle, mechanismPtr, (tElPKCS11CryptoContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FHandle));
					this.OptionallyAuthenticateOperation((tElPKCS11CryptoContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FHandle);
				}
				finally
				{
					this.LeaveCS();
				}
			}
			finally
			{
				object freeObj = mechanism;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				mechanism = (freeObj as SBPKCS11Common.SB_CK_MECHANISM);
			}
		}

		/// <summary>
		/// Wraps Hash in a DER structure: an outer SEQUENCE (tag 48) holding an inner SEQUENCE of
		/// the OID (tag 6) and a NULL parameter, then an OCTET STRING (tag 4) with the hash. Each
		/// length is written as one byte. For a 9-byte OID and a 32-byte hash the OID part is 11
		/// bytes, 13 with the NULL, 15 once wrapped; the octet string adds 34 for 49, and the outer
		/// wrap gives 51.
		/// </summary>
		private byte[] AddAlgorithmPrefix(byte[] OID, byte[] Hash)
		{
			byte[] array = SBUtils.__Global.SBConcatArrays((byte)6, (byte)((OID == null) ? 0 : OID.Length), OID);
			array = SBUtils.__Global.SBConcatArrays(array, SBUtils.__Global.BytesOfString("\u0005\0"));
			array = SBUtils.__Global.SBConcatArrays((byte)48, (byte)((array == null) ? 0 : array.Length), array);
			array = SBUtils.__Global.SBConcatArrays(array, SBUtils.__Global.SBConcatArrays((byte)4, (byte)((Hash == null) ? 0 : Hash.Length), Hash));
			return SBUtils.__Global.SBConcatArrays((byte)48, (byte)((array == null) ? 0 : array.Length), array);
		}

		/// <summary>
		/// Drops the current module reference and loads the one at FDLLPath, using the options'
		/// AutoDetectStructAlignment setting.
		/// </summary>
		private void ResetDriver()
		{
			if (this.FModule != null)
			{
				SBPKCS11Base.__Global.ModuleList.UnloadModule(this.FModule);
			}
			// FModule is cleared before loading so that a LoadModule that throws leaves null
			// behind, which CheckDriverAvailability then reports.
			this.FModule = null;
			this.FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(this.FDLLPath, SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto, SBPKCS11Base.TSBPKCS11ThreadingMode.ptmDefault, false, (this.FOptions as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).AutoDetectStructAlignment);
		}

		/// <summary>
		/// Throws when no module is loaded; in this class DecryptPKI checks it before touching the
		/// driver.
		/// </summary>
		private void CheckDriverAvailability()
		{
			if (this.FModule == null)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88106, "Driver not found");
			}
		}

		/// <summary>
		/// Supplies the PKCS#11 options type; the many casts of Options and FOptions to
		/// TElPKCS11CryptoProviderOptions depend on it.
		/// </summary>
		protected internal override SBCryptoProv.TElCustomCryptoProviderOptions CreateOptions()
		{
			SBCryptoProv.TElCustomCryptoProviderOptions result = new SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions();
			return result;
		}

		/// <summary>
		/// Takes the token lock only when FThreadSafe is set; every EnterCS must be paired with
		/// LeaveCS in a finally, and the option should not change between the two calls, since each
		/// checks it separately.
		/// </summary>
		protected internal void EnterCS()
		{
			if ((this.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).FThreadSafe)
			{
				this.FTokenLock.WaitToWrite();
			}
		}

		/// <summary>
		/// Releases the token lock under the same FThreadSafe test as EnterCS.
		/// </summary>
		protected internal void LeaveCS()
		{
			if ((this.Options as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).FThreadSafe)
			{
				this.FTokenLock.Done();
			}
		}

		/// <summary>
		/// Uses the manager assigned to this provider and falls back to the default manager when
		/// none is set.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProviderManager ReturnCryptoProviderManager()
		{
			SBCryptoProv.TElCustomCryptoProviderManager result;
			if (this.FCryptoProviderManager != null)
			{
				result = this.FCryptoProviderManager;
			}
			else
			{
				result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			}
			return result;
		}

		/// <summary>
		/// Builds a key ID from 8 random bytes turned into a string by BinaryToString and then into
		/// UTF-8 bytes; the raw random buffer is released in finally.
		/// </summary>
		protected internal byte[] GenerateKeyID()
		{
			byte[] randomBytes = null;
			SBUtils.__Global.SetLength(ref randomBytes, 8);
			byte[] result;
			try
			{
				SBRandom.__Global.SBRndGenerate(randomBytes, 0, (randomBytes == null) ? 0 : randomBytes.Length);
				string s = SBUtils.__Global.BinaryToString(randomBytes);
				result = SBStrUtils.__Global.StrToUTF8(s);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref randomBytes);
			}
			return result;
		}

		/// <summary>
		/// Looks the session up by FSessionHandle and marks it acquired; no null check is made, so
		/// the handle must name a session of FModule.
		/// </summary>
		protected internal void AcquireSession()
		{
			SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
			sessionByHandle.AcquireSession();
		}

		/// <summary>
		/// Counterpart of AcquireSession for the same session.
		/// </summary>
		protected internal void ReleaseSession()
		{
			this.FModule.GetSessionByHandle(this.FSessionHandle).ReleaseSession();
		}

		/// <summary>
		/// Gives a per-operation PIN when the OperationPIN option is non-empty and the object's
		/// boolean attribute 514 reads true, read with false as its default. Callers run it right
		/// after an Init call on the key, inside the token lock.
		/// </summary>
		protected internal void OptionallyAuthenticateOperation(uint Handle)
		{
			string fOperationPIN = (this.FOptions as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).FOperationPIN;
			if (((fOperationPIN != null) ? fOperationPIN.Length : 0) != 0)
			{
				bool booleanAttribute = SBPKCS11Base.TElPKCS11Utils.GetBooleanAttribute(this.FModule, this.FSessionHandle, Handle, 514u, false);
				if (booleanAttribute)
				{
					SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
					if (sessionByHandle != null)
					{
						if (SBDumper.__Global.Dumper != null && (int)SBDumper.__Global.Dumper.Level != 0)
						{
							// Debug trace only; it runs when a dumper exists and its level is not
							// zero, and it logs a fixed message, not the PIN.
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "PKI", "SBCryptoProvPKCS11", "TElPKCS11CryptoProvider", "OptionallyAuthenticateOperation", "Providing per-operation PIN");
						}
						string pin = (this.FOptions as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions).FOperationPIN;
						string text;
						int pinLength;
						if (((pin != null) ? pin.Length : 0) > 0)
						{
							text = pin;
							pinLength = pin.Length;
						}
						else
						{
							text = "";
							pinLength = 0;
						}
						// Login with user type 2 on the session found by handle; the PIN is passed
						// with its character count as length.
						int loginResult = (int)SBPKCS11Base.__Global.PKCS11ProxyManager.C_Login(this.FModule.HLib, sessionByHandle.Handle, 2, text, (uint)pinLength);
						// A return of 0 or 145 is accepted; any other code is turned into an
						// exception by PKCS11CheckError.
						if (loginResult != 0)
						{
							if (loginResult != 145)
							{
								SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 18, (uint)loginResult);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates both locks and all four lists and resets the module and session; the other
		/// methods assume these exist.
		/// </summary>
		public override void Init()
		{
			this.FModule = null;
			this.FLock = new SBSharedResource.TElSharedResource();
			this.FTokenLock = new SBSharedResource.TElSharedResource();
			this.FKeys = new SBLists.ArrayList();
			this.FContainers = new SBLists.ArrayList();
			this.FContexts = new SBLists.ArrayList();
			this.FObjects = new SBLists.ArrayList();
			this.FSessionHandle = 0u;
		}

		/// <summary>
		/// Tears down in a fixed order: the Clear methods need FLock, so lists are emptied and
		/// freed first, then the module is unloaded, and the locks are freed last.
		/// </summary>
		public override void Deinit()
		{
			this.ClearKeys();
			this.ClearContainers();
			this.ClearContexts();
			this.ClearObjects();
			object obj = this.FKeys;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FKeys = (obj as SBLists.ArrayList);
			obj = this.FContainers;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FContainers = (obj as SBLists.ArrayList);
			obj = this.FContexts;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FContexts = (obj as SBLists.ArrayList);
			obj = this.FObjects;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FObjects = (obj as SBLists.ArrayList);
			// The module list is checked for null too, so teardown does not fail when that global
			// list is already gone.
			if (this.FModule != null && SBPKCS11Base.__Global.ModuleList != null)
			{
				SBPKCS11Base.__Global.ModuleList.UnloadModule(this.FModule);
			}
			this.FModule = null;
			obj = this.FLock;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FLock = (obj as SBSharedResource.TElSharedResource);
			obj = this.FTokenLock;
			SBUtils.__Global.FreeAndNil(ref obj);
			this.FTokenLock = (obj as SBSharedResource.TElSharedResource);
		}

		/// <summary>
		/// Makes this provider class the default through its MetaClass singleton.
		/// </summary>
		public static void SetAsDefault()
		{
			SetAsDefaultFor(SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// The clone copies the options, DLL path and session handle, and loads its own reference
		/// to the same module rather than sharing FModule.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider Clone()
		{
			SBCryptoProv.TElCustomCryptoProvider clone = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
			clone.Options.Assign(this.Options);
			(clone as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).FDLLPath = this.FDLLPath;
			(clone as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(this.FDLLPath, SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto, SBPKCS11Base.TSBPKCS11ThreadingMode.ptmDefault, false, false);
			(clone as SBCryptoProvPKCS11.TElPKCS11CryptoProvider).FSessionHandle = this.FSessionHandle;
			return clone;
		}

		/// <summary>
		/// True when the options allow this algorithm's class and, unless
		/// IgnoreReportedSupportedAlgorithms is set, when some PKCS#11 mechanism mapped to the
		/// algorithm and mode appears in the session slot's supported list.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions options = this.FOptions as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions;
			bool result;
			// Symmetric, hash or MAC, and public-key algorithms are each refused when the option
			// that enables that class is off, before any session is consulted.
			if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !options.FUseForSymmetricKeyOperations) || ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !options.FUseForHashingOperations) || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !options.FUseForPublicKeyOperations))
			{
				result = false;
			}
			else
			{
				if (!options.FIgnoreReportedSupportedAlgorithms)
				{
					// The session must exist; a handle not known to the module throws rather than
					// returning false.
					SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
					if (sessionByHandle == null)
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
					}
					result = false;
					SBLists.ArrayList algorithmInfos = new SBLists.ArrayList();
					try
					{
						SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, algorithmInfos);
						int lastInfo = algorithmInfos.Count - 1;
						// Outer loop over candidate mappings and inner loop over slot mechanisms;
						// the first match sets result and both loops stop.
						for (int i = 0; i <= lastInfo; i++)
						{
							int lastMechanism = sessionByHandle.Slot.SupportedPKCS11MechanismCount - 1;
							for (int j = 0; j <= lastMechanism; j++)
							{
								if ((algorithmInfos[i] as SBPKCS11Base.TElPKCS11AlgorithmInfo).Mechanism == sessionByHandle.Slot.get_SupportedPKCS11Mechanisms(j))
								{
									result = true;
									break;
								}
							}
							if (result)
							{
								break;
							}
						}
					}
					finally
					{
						object freeObj = algorithmInfos;
						SBUtils.__Global.FreeAndNil(ref freeObj);
						algorithmInfos = (freeObj as SBLists.ArrayList);
					}
				}
				else
				{
					// With reported algorithms ignored, anything that passes the option gate
					// counts as supported.
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Maps the OID to an algorithm constant and uses the integer check; AlgParams is not
		/// consulted.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			int algorithmByOID = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			bool result = this.IsAlgorithmSupported(algorithmByOID, Mode);
			return result;
		}

		/// <summary>
		/// Same option gate as IsAlgorithmSupported, plus a gate for public operations, then a slot
		/// mechanism check tied to the operation, with a fallback for signing that combines the key
		/// and hash algorithms.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions options = this.FOptions as SBCryptoProvPKCS11.TElPKCS11CryptoProviderOptions;
			bool result;
			if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !options.FUseForSymmetricKeyOperations) || ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !options.FUseForHashingOperations) || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !options.FUseForPublicKeyOperations))
			{
				result = false;
			}
			else
			{
				bool isPublicOperation;
				if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				{
					// For public-key algorithms operations 1, 5 and 6 count as public, and they
					// are refused when UseForNonPrivateOperations is off.
					isPublicOperation = (Operation == 1 || Operation == 5 || Operation == 6);
				}
				else
				{
					isPublicOperation = false;
				}
				if (isPublicOperation && !options.FUseForNonPrivateOperations)
				{
					result = false;
				}
				else
				{
					if (!options.FIgnoreReportedSupportedAlgorithms)
					{
						SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
						if (sessionByHandle == null)
						{
							throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
						}
						// Operation 11 only needs the algorithm converter to know some mapping;
						// the slot's mechanism list and the key type are not checked.
						if (Operation == 11)
						{
							SBLists.ArrayList algorithmInfos = new SBLists.ArrayList();
							try
							{
								SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, algorithmInfos);
								result = (algorithmInfos.Count > 0);
							}
							finally
							{
								object freeObj = algorithmInfos;
								SBUtils.__Global.FreeAndNil(ref freeObj);
								algorithmInfos = (freeObj as SBLists.ArrayList);
							}
						}
						else
						{
							result = false;
							// Looks up the single mapping for this algorithm, mode and operation,
							// then compares its mechanism against every mechanism the slot
							// reports.
							int infoIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, Mode, Operation, true);
							if (infoIndex >= 0)
							{
								int lastMechanism = sessionByHandle.Slot.SupportedPKCS11MechanismCount - 1;
								for (int i = 0; i <= lastMechanism; i++)
								{
									if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[infoIndex].Mechanism == sessionByHandle.Slot.get_SupportedPKCS11Mechanisms(i))
									{
										result = true;
										break;
									}
								}
							}
							// A signing request with no direct mechanism may still be served by a
							// combined hash-and-sign mechanism when the parameters name a hash and
							// do not mark the input as already hashed.
							if (!result && Operation == 4 && Params != null)
							{
								bool inputIsHash = false;
								// 32767 is the default meaning no hash algorithm was given; it
								// blocks the fallback unless a parameter sets a real one.
								int hashAlgorithm = 32767;
								int lastParam = Params.Count - 1;
								for (int i = 0; i <= lastParam; i++)
								{
									if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
									{
										inputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Params[i], false);
									}
									else
									{
										if (SBUtils.__Global.CompareContent(Params.get_OIDs(i), SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
										{
											hashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Params[i], false);
										}
									}
								}
								if (!inputIsHash && hashAlgorithm != 32767)
								{
									infoIndex = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().FindSignatureAlgorithmInfo(Algorithm, hashAlgorithm);
									if (infoIndex >= 0)
									{
										int lastMechanism = sessionByHandle.Slot.SupportedPKCS11MechanismCount - 1;
										for (int i = 0; i <= lastMechanism; i++)
										{
											if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[infoIndex].Mechanism == sessionByHandle.Slot.get_SupportedPKCS11Mechanisms(i))
											{
												result = true;
												break;
											}
										}
									}
								}
							}
							// Even with a mechanism found, the key must be null or a key from this
							// provider type.
							result = (result && (Key == null || Key is SBCryptoProvPKCS11.TElPKCS11CryptoKey));
						}
					}
					else
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The OID is mapped to an algorithm constant and the integer check runs with Mode 0,
		/// whatever Mode the caller passed; AlgParams is not used.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			int algorithmByOID = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			bool result = this.IsOperationSupported(Operation, algorithmByOID, 0, Key, Params);
			return result;
		}

		/// <summary>
		/// For an algorithm this provider supports it returns an empty array; otherwise the
		/// question is passed to the crypto provider manager.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			byte[] result;
			if (this.IsAlgorithmSupported(Algorithm, Mode))
			{
				result = SBUtils.__Global.EmptyArray();
			}
			else
			{
				result = this.ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
			}
			return result;
		}

		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			byte[] result;
			if (this.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
			{
				result = SBUtils.__Global.EmptyArray();
			}
			else
			{
				result = this.ReturnCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
			}
			return result;
		}

		/// <summary>
		/// Reports class 3 for algorithms this provider supports, checked with mode 0, and asks the
		/// manager for the rest.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			int result;
			if (this.IsAlgorithmSupported(Algorithm, 0))
			{
				result = 3;
			}
			else
			{
				result = this.ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
			}
			return result;
		}

		/// <summary>
		/// OID form of GetAlgorithmClass with the same rule.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			int result;
			if (this.IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = 3;
			}
			else
			{
				result = this.ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
			}
			return result;
		}

		/// <summary>
		/// Only two properties are readable: the DLL path as UTF-8 bytes and the session handle as
		/// a 64-bit buffer; any other ID throws.
		/// </summary>
		public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH))
			{
				result = SBStrUtils.__Global.StrToUTF8(this.FDLLPath);
			}
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE))
				{
					// The 32-bit handle is widened to 64 bits without sign extension, so a handle
					// above 2^31 stays positive.
					result = SBCryptoProvUtils.__Global.GetBufferFromInt64((long)((ulong)this.FSessionHandle));
				}
				else
				{
					throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
				}
			}
			return result;
		}

		/// <summary>
		/// Setting the DLL path reloads the driver, and setting the session handle switches the
		/// session; any other ID throws.
		/// </summary>
		public override void SetProviderProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH))
			{
				string text = SBStrUtils.__Global.UTF8ToStr(Value);
				// The paths are compared ignoring case under the current culture, so changing only
				// the letter case does not reload the driver.
				if (string.Compare(this.FDLLPath, text, StringComparison.CurrentCultureIgnoreCase) != 0)
				{
					this.FDLLPath = text;
					this.ResetDriver();
				}
			}
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE))
				{
					// The 64-bit value is cut to its low 32 bits, since session handles are held
					// as uint.
					uint sessionHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(Value, 0);
					if (sessionHandle != this.FSessionHandle)
					{
						this.FSessionHandle = sessionHandle;
						// Without a loaded module only the handle changes; the slot lookup is
						// skipped.
						if (this.FModule != null)
						{
							int lastSession = this.FModule.SessionCount - 1;
							for (int i = 0; i <= lastSession; i++)
							{
								if (this.FModule[i].Handle == this.FSessionHandle)
								{
									SBPKCS11Base.TElPKCS11SlotInfo tElPKCS11SlotInfo = this.FModule[i].Slot;
									if (tElPKCS11SlotInfo != null)
									{
										// A slot that reports no mechanisms is refreshed, because
										// the support checks compare against this list and would
										// answer false for everything while it is empty.
										if (tElPKCS11SlotInfo.SupportedPKCS11MechanismCount == 0)
										{
											tElPKCS11SlotInfo.RefreshSupportedAlgorithms();
										}
									}
									break;
								}
							}
						}
					}
				}
				else
				{
					throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
				}
			}
		}

		/// <summary>
		/// Returns the global PKCS#11 provider instance, not this object.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoProvider GetDefaultInstance()
		{
			SBCryptoProv.TElCustomCryptoProvider result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
			return result;
		}

		/// <summary>
		/// Creates an empty key bound to this provider for a supported algorithm, copying in the
		/// normalized algorithm and the current session handle; later changes to FSessionHandle do
		/// not move existing keys.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(int Algorithm, int Mode, SBCryptoProv.TElCPParameters Params = null)
		{
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			SBCryptoProv.TElCustomCryptoKey result;
			if (this.IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoKey(this);
				(result as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FAlgorithm = Algorithm;
				(result as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle = this.FSessionHandle;
				// Keys are tracked for Deinit only when StoreKeys is on.
				if (this.FOptions.StoreKeys)
				{
					this.FLock.WaitToWrite();
					try
					{
						this.FKeys.Add(result);
					}
					finally
					{
						this.FLock.Done();
					}
				}
			}
			else
			{
				// Unsupported algorithms throw, and no key is created.
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88081, Algorithm, "Unsupported algorithm ({0})", Algorithm);
			}
			return result;
		}

		/// <summary>
		/// OID form of CreateKey; the stored algorithm comes from a second OID lookup with its flag
		/// set to false.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoKey result;
			if (this.IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoKey(this);
				(result as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
				(result as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle = this.FSessionHandle;
				if (this.FOptions.StoreKeys)
				{
					this.FLock.WaitToWrite();
					try
					{
						this.FKeys.Add(result);
					}
					finally
					{
						this.FLock.Done();
					}
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return result;
		}

		/// <summary>
		/// Clones a key this provider owns; foreign keys throw. The clone is listed under StoreKeys
		/// unless it is already there.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey CloneKey(SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (!base.OwnsObject(Key))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88070, "Invalid key material");
			}
			SBCryptoProv.TElCustomCryptoKey tElCustomCryptoKey = Key.Clone(null);
			if (this.FOptions.StoreKeys)
			{
				this.FLock.WaitToWrite();
				try
				{
					if (this.FKeys.IndexOf(tElCustomCryptoKey) < 0)
					{
						this.FKeys.Add(tElCustomCryptoKey);
					}
				}
				finally
				{
					this.FLock.Done();
				}
			}
			return tElCustomCryptoKey;
		}

		/// <summary>
		/// Frees a key this provider owns after removing it from FKeys and dropping its object;
		/// keys from other providers are silently ignored. Key comes back as null.
		/// </summary>
		public override void ReleaseKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (base.OwnsObject(Key))
			{
				this.FLock.WaitToWrite();
				int index;
				try
				{
					index = this.FKeys.IndexOf(Key);
					if (index >= 0)
					{
						this.FKeys.RemoveAt(index);
					}
				}
				finally
				{
					this.FLock.Done();
				}
				(Key as SBCryptoProvPKCS11.TElPKCS11CryptoKey).DropObject();
				object freeObj = Key;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				Key = (freeObj as SBCryptoProv.TElCustomCryptoKey);
			}
		}

		/// <summary>
		/// Like ReleaseKey but also deletes the key's object on the token through its session,
		/// under the token lock, before freeing the wrapper.
		/// </summary>
		public override void DeleteKey(ref SBCryptoProv.TElCustomCryptoKey Key)
		{
			if (base.OwnsObject(Key))
			{
				this.FLock.WaitToWrite();
				int index;
				try
				{
					index = this.FKeys.IndexOf(Key);
					if (index >= 0)
					{
						this.FKeys.RemoveAt(index);
					}
				}
				finally
				{
					this.FLock.Done();
				}
				// The session comes from the key itself, so deletion happens in the session the
				// key was created in.
				SBPKCS11Base.TElPKCS11SessionInfo session = (Key as SBCryptoProvPKCS11.TElPKCS11CryptoKey).GetSession();
				this.EnterCS();
				try
				{
					SBPKCS11Base.TElPKCS11Object tElPKCS11Object = session.AcquireObject((Key as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FHandle);
					session.RemoveObject(tElPKCS11Object);
				}
				finally
				{
					this.LeaveCS();
				}
				object freeObj = Key;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				Key = (freeObj as SBCryptoProv.TElCustomCryptoKey);
			}
		}

		/// <summary>
		/// Decrypts an encrypted key with Key and wraps the plaintext as a new key from whichever
		/// provider handles EncKeyAlgOID.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] keyValue = null;
			if (!(Key is SBCryptoProvPKCS11.TElPKCS11CryptoKey))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88085, "Unsupported key material");
			}
			int outSize = 0;
			// The first Decrypt, with a null buffer and size 0, only returns the needed size; the
			// buffer is then sized, and the second call does the work with the caller's parameters
			// and progress callback.
			this.Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref keyValue, 0, ref outSize, null, null, null);
			SBUtils.__Global.SetLength(ref keyValue, outSize);
			int actualOutSize = outSize;
			this.Decrypt(KeyAlgOID, KeyAlgParams, 0, Key, EncKey, EncKeyStartIndex, EncKeySize, ref keyValue, 0, ref actualOutSize, Params, ProgressFunc, ProgressData);
			// The buffer is cut to the byte count the second call actually wrote, which may be
			// less than the probed size.
			SBUtils.__Global.SetLength(ref keyValue, actualOutSize);
			SBCryptoProv.TElCustomCryptoProviderManager manager = this.ReturnCryptoProviderManager();

			// The result key comes from a provider chosen for EncKeyAlgOID, not necessarily this
			// one, and its Value is set to the decrypted bytes.
			SBCryptoProv.TElCustomCryptoProvider suitableProvider = manager.GetSuitableProvider4(EncKeyAlgOID, EncKeyAlgParams, 0);
			SBCryptoProv.TElCustomCryptoKey tElCustomCryptoKey = suitableProvider.CreateKey(EncKeyAlgOID, EncKeyAlgParams, Params);
			tElCustomCryptoKey.Value = keyValue;
			return tElCustomCryptoKey;
		}

		/// <summary>
		/// Creates an object bound to this provider and its current session, listed under
		/// StoreKeys.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CreateObject(SBCryptoProv.TElCPParameters Params = null)
		{
			SBCryptoProv.TElCustomCryptoObject result = new SBCryptoProvPKCS11.TElPKCS11CryptoObject(this);
			(result as SBCryptoProvPKCS11.TElPKCS11CryptoObject).FSessionHandle = this.FSessionHandle;
			if (this.FOptions.StoreKeys)
			{
				this.FLock.WaitToWrite();
				try
				{
					this.FObjects.Add(result);
				}
				finally
				{
					this.FLock.Done();
				}
			}
			return result;
		}

		/// <summary>
		/// Clones an object this provider owns, following the same rules as CloneKey.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoObject CloneObject(SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (!base.OwnsObject(Obj))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88070, "Invalid key material");
			}
			SBCryptoProv.TElCustomCryptoObject tElCustomCryptoObject = Obj.Clone(null);
			if (this.FOptions.StoreKeys)
			{
				this.FLock.WaitToWrite();
				try
				{
					if (this.FObjects.IndexOf(tElCustomCryptoObject) < 0)
					{
						this.FObjects.Add(tElCustomCryptoObject);
					}
				}
				finally
				{
					this.FLock.Done();
				}
			}
			return tElCustomCryptoObject;
		}

		/// <summary>
		/// Frees an owned object after removing it from FObjects and dropping its object; others
		/// are ignored.
		/// </summary>
		public override void ReleaseObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (base.OwnsObject(Obj))
			{
				this.FLock.WaitToWrite();
				int index;
				try
				{
					index = this.FObjects.IndexOf(Obj);
					if (index >= 0)
					{
						this.FObjects.RemoveAt(index);
					}
				}
				finally
				{
					this.FLock.Done();
				}
				(Obj as SBCryptoProvPKCS11.TElPKCS11CryptoObject).DropObject();
				object freeObj = Obj;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				Obj = (freeObj as SBCryptoProv.TElCustomCryptoObject);
			}
		}

		/// <summary>
		/// Removes an owned object from the token through its own session, then frees the wrapper.
		/// </summary>
		public override void DeleteObject(ref SBCryptoProv.TElCustomCryptoObject Obj)
		{
			if (base.OwnsObject(Obj))
			{
				this.FLock.WaitToWrite();
				int index;
				try
				{
					index = this.FObjects.IndexOf(Obj);
					if (index >= 0)
					{
						this.FObjects.RemoveAt(index);
					}
				}
				finally
				{
					this.FLock.Done();
				}
				SBPKCS11Base.TElPKCS11SessionInfo session = (Obj as SBCryptoProvPKCS11.TElPKCS11CryptoObject).GetSession();
				this.EnterCS();
				try
				{
					SBPKCS11Base.TElPKCS11Object tElPKCS11Object = session.AcquireObject((Obj as SBCryptoProvPKCS11.TElPKCS11CryptoObject).FHandle);
					session.RemoveObject(tElPKCS11Object);
				}
				finally
				{
					this.LeaveCS();
				}
				object freeObj = Obj;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				Obj = (freeObj as SBCryptoProv.TElCustomCryptoObject);
			}
		}

		/// <summary>
		/// Checks support for operation 1, builds an encrypt context, registers it, and starts
		/// C_EncryptInit on its session with the context's mechanism and actual key handle.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(1, Algorithm, Mode, Key, Params))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(Algorithm, Mode, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoEncrypt, this, Params);
				// FLock is taken before the token lock here, the same order HashInit and
				// DecryptInit use; keeping that order avoids two threads holding the locks in
				// reverse.
				this.FLock.WaitToWrite();
				try
				{
					if (this.FOptions.StoreKeys)
					{
						this.FContexts.Add(result);
					}
					try
					{
						this.EnterCS();
						try
						{
							IntPtr mechanismPtr = (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FMechanism.GetPointer();
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 29, SBPKCS11Base.__Global.PKCS11ProxyManager.C_EncryptInit(this.FModule.HLib, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSessionHandle, mechanismPtr, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FActualKeyHandle));
						}
						finally
						{
							this.LeaveCS();
						}
					}
					catch (Exception)
					{
						// A failed C_EncryptInit releases the context before the error is
						// rethrown, so the caller never receives a context that was half set up.
						this.ReleaseCryptoContext(ref result);
						throw;
					}
				}
				finally
				{
					this.FLock.Done();
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Maps the OID to an algorithm constant and uses the integer overload; AlgParams is
			// not used.
			SBCryptoProv.TElCustomCryptoContext result = this.EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Builds and registers a decrypt context; only symmetric algorithms start C_DecryptInit
		/// here, while public-key decryption starts inside DecryptPKI when DecryptFinal runs.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(2, Algorithm, Mode, Key, Params))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(Algorithm, Mode, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoDecrypt, this, Params);
				this.FLock.WaitToWrite();
				try
				{
					if (this.FOptions.StoreKeys)
					{
						this.FContexts.Add(result);
					}
					if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
					{
						this.EnterCS();
						try
						{
							IntPtr mechanismPtr = (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FMechanism.GetPointer();
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 33, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DecryptInit(this.FModule.HLib, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSessionHandle, mechanismPtr, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FActualKeyHandle));
						}
						finally
						{
							this.LeaveCS();
						}
					}
				}
				finally
				{
					this.FLock.Done();
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// OID form; it builds the context from the OID and registers it under StoreKeys, and it
		/// makes no driver call.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(2, AlgOID, AlgParams, Mode, Key, Params))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(AlgOID, AlgParams, Mode, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoDecrypt, this, Params);
				if (this.FOptions.StoreKeys)
				{
					this.FLock.WaitToWrite();
					try
					{
						this.FContexts.Add(result);
					}
					finally
					{
						this.FLock.Done();
					}
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// Signing is available only in detached form; a context whose FSpecSignMechanism is set
		/// gets its token sign operation started at once.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext SignInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(4, Algorithm, 0, Key, Params))
			{
				// The detached check comes after the support check, so an unsupported request
				// reports "Unsupported operation" first.
				if (!Detached)
				{
					throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88066, "Feature not available");
				}
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(Algorithm, 0, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoSignDetached, this, Params);
				if (this.FOptions.StoreKeys)
				{
					this.FLock.WaitToWrite();
					try
					{
						this.FContexts.Add(result);
					}
					finally
					{
						this.FLock.Done();
					}
				}
				// With -1 meaning no combined mechanism, the context keeps hashing in software and
				// signs at SignFinal instead.
				if ((result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSpecSignMechanism != -1)
				{
					this.InitSigningForImplicitHashing(result);
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		public override SBCryptoProv.TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, bool Detached, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(4, AlgOID, AlgParams, 0, Key, Params))
			{
				if (!Detached)
				{
					throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88066, "Feature not available");
				}
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(AlgOID, AlgParams, 0, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoSignDetached, this, Params);
				if (this.FOptions.StoreKeys)
				{
					this.FLock.WaitToWrite();
					try
					{
						this.FContexts.Add(result);
					}
					finally
					{
						this.FLock.Done();
					}
				}
				if ((result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSpecSignMechanism != -1)
				{
					this.InitSigningForImplicitHashing(result);
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// Builds a detached verify context on the key's public counterpart when GetPublic returns
		/// one, otherwise on the key itself, and keeps a copy of the signature for the final step.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result = null;
			if (this.IsOperationSupported(6, Algorithm, 0, Key, Params))
			{
				// The cast assumes Key is a PKCS#11 key; the support check has already refused
				// other key types unless the options skip that check.
				SBCryptoProv.TElCustomCryptoKey tElCustomCryptoKey = (Key as SBCryptoProvPKCS11.TElPKCS11CryptoKey).GetPublic();
				if (tElCustomCryptoKey == null)
				{
					tElCustomCryptoKey = Key;
				}
				try
				{
					// CloneArray copies the signature bytes, so the caller may reuse SigBuffer
					// after this returns.
					result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(Algorithm, 0, tElCustomCryptoKey, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoVerifyDetached, this, Params);
					(result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
					if (tElCustomCryptoKey != Key)
					{
						(result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FReleaseKeyObject = true;
					}
					if (this.FOptions.StoreKeys)
					{
						this.FLock.WaitToWrite();
						try
						{
							this.FContexts.Add(result);
						}
						finally
						{
							this.FLock.Done();
						}
					}
				}
				catch (Exception error)
				{
					// When the default handler asks for a rethrow the exception propagates;
					// otherwise it is swallowed and a separate public key is released.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(error, this.InternalObjectID))
					{
						throw;
					}
					if (tElCustomCryptoKey != Key)
					{
						tElCustomCryptoKey.CryptoProvider.ReleaseKey(ref tElCustomCryptoKey);
					}
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// OID form of VerifyInit with the same key choice and cleanup rules.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result = null;
			if (this.IsOperationSupported(6, AlgOID, AlgParams, 0, Key, Params))
			{
				SBCryptoProv.TElCustomCryptoKey tElCustomCryptoKey = (Key as SBCryptoProvPKCS11.TElPKCS11CryptoKey).GetPublic();
				if (tElCustomCryptoKey == null)
				{
					tElCustomCryptoKey = Key;
				}
				try
				{
					// This overload builds the context from the public key it obtained, and flags
					// that public key for release when it is a separate object.
					result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(AlgOID, AlgParams, 0, tElCustomCryptoKey, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoVerifyDetached, this, Params);
					(result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
					if (tElCustomCryptoKey != Key)
					{
						(result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FReleaseKeyObject = true;
					}
					if (this.FOptions.StoreKeys)
					{
						this.FLock.WaitToWrite();
						try
						{
							this.FContexts.Add(result);
						}
						finally
						{
							this.FLock.Done();
						}
					}
				}
				catch (Exception error)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(error, this.InternalObjectID))
					{
						throw;
					}
					if (tElCustomCryptoKey != Key)
					{
						tElCustomCryptoKey.CryptoProvider.ReleaseKey(ref tElCustomCryptoKey);
					}
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// For symmetric contexts the input goes to C_EncryptUpdate and the output is written at
		/// once; for public-key contexts the input is appended to FSpool and encrypted only in
		/// EncryptFinal.
		/// </summary>
		public override void EncryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int spoolSize = 0;
			uint outLength = 0u;
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctSymmetric)
			{
				this.EnterCS();
				try
				{
					// Both arrays are pinned for the driver call and released in reverse order by
					// the nested finally blocks.
					GCHandle inHandle = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
					try
					{
						GCHandle outHandle = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
						try
						{
							IntPtr inPtr = Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex);
							IntPtr outPtr = Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex);
							// outLength carries the caller's capacity into C_EncryptUpdate, and the
							// driver overwrites it with the number of bytes written.
							outLength = (uint)OutSize;
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 31, SBPKCS11Base.__Global.PKCS11ProxyManager.C_EncryptUpdate(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, inPtr, (uint)InSize, outPtr, ref outLength));
							OutSize = (int)outLength;
						}
						finally
						{
							outHandle.Free();
						}
					}
					finally
					{
						inHandle.Free();
					}
				}
				finally
				{
					this.LeaveCS();
				}
			}
			else
			{
				if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
				{
					// A non-null OutBuffer means real data: the spool grows by InSize, for example
					// from 10 to 30 bytes when 20 arrive, and no output is produced yet.
					if (OutBuffer != null)
					{
						byte[] spool = tElPKCS11CryptoContext.FSpool;
						spoolSize = ((spool != null) ? spool.Length : 0);
						SBUtils.__Global.SetLength(ref tElPKCS11CryptoContext.FSpool, spoolSize + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, tElPKCS11CryptoContext.FSpool, spoolSize, InSize);
						OutSize = 0;
					}
					else
					{
						// A null OutBuffer is treated as a size query and answered with 1.
						OutSize = 1;
					}
				}
			}
		}

		/// <summary>
		/// Mirror of EncryptUpdate for decryption, except that context types other than public-key
		/// and symmetric throw instead of doing nothing.
		/// </summary>
		public override void DecryptUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int spoolSize = 0;
			uint outLength = 0u;
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
			{
				if (OutBuffer != null)
				{
					byte[] spool = tElPKCS11CryptoContext.FSpool;
					spoolSize = ((spool != null) ? spool.Length : 0);
					SBUtils.__Global.SetLength(ref tElPKCS11CryptoContext.FSpool, spoolSize + InSize);
					SBUtils.__Global.SBMove(InBuffer, InStartIndex, tElPKCS11CryptoContext.FSpool, spoolSize, InSize);
					OutSize = 0;
					return;
				}
				OutSize = 1;
			}
			else
			{
				if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctSymmetric)
				{
					this.EnterCS();
					try
					{
						GCHandle inHandle = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
						try
						{
							GCHandle outHandle = GCHandle.Alloc(OutBuffer, GCHandleType.Pinned);
							try
							{
								IntPtr inPtr = Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex);
								IntPtr outPtr = Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex);
								// outLength carries the caller's capacity into C_DecryptUpdate, and
								// the driver overwrites it with the number of bytes written.
								outLength = (uint)OutSize;
								SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 35, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DecryptUpdate(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, inPtr, (uint)InSize, outPtr, ref outLength));
								OutSize = (int)outLength;
							}
							finally
							{
								outHandle.Free();
							}
						}
						finally
						{
							inHandle.Free();
						}
						return;
					}
					finally
					{
						this.LeaveCS();
					}
				}
				// Reached only when the context is neither public-key nor symmetric.
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
		}

		/// <summary>
		/// Feeds signing data for public-key contexts: prehashed input is spooled, a context with a
		/// token sign mechanism streams to C_SignUpdate, and any other context updates its software
		/// hash context.
		/// </summary>
		public override void SignUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			if ((Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
			{
				if (OutBuffer != null)
				{
					SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
					// With FInputIsHash set the input is already the digest, so it is collected
					// whole in FSpool for SignFinal.
					if (tElPKCS11CryptoContext.FInputIsHash)
					{
						byte[] fSpool = tElPKCS11CryptoContext.FSpool;
						int spoolSize = (fSpool != null) ? fSpool.Length : 0;
						SBUtils.__Global.SetLength(ref tElPKCS11CryptoContext.FSpool, spoolSize + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, tElPKCS11CryptoContext.FSpool, spoolSize, InSize);
						OutSize = 0;
					}
					else
					{
						if (tElPKCS11CryptoContext.FSpecSignMechanism != -1)
						{
							this.EnterCS();
							try
							{
								GCHandle inHandle = GCHandle.Alloc(InBuffer, GCHandleType.Pinned);
								try
								{
									IntPtr inPtr = Marshal.UnsafeAddrOfPinnedArrayElement(InBuffer, InStartIndex);
									// The data goes to the key's session, where
									// InitSigningForImplicitHashing started C_SignInit.
									SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 44, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignUpdate(this.FModule.HLib, (tElPKCS11CryptoContext.FKey as SBCryptoProvPKCS11.TElPKCS11CryptoKey).FSessionHandle, inPtr, (uint)InSize));
								}
								finally
								{
									inHandle.Free();
								}
							}
							finally
							{
								this.LeaveCS();
							}
						}
						else
						{
							// The software hash is updated through the hash context's own
							// provider, which may be a different provider.
							tElPKCS11CryptoContext.FHashContext.CryptoProvider.HashUpdate(tElPKCS11CryptoContext.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
						}
						OutSize = 0;
					}
				}
				else
				{
					// A null OutBuffer is answered with 1, as in EncryptUpdate.
					OutSize = 1;
				}
			}
		}

		/// <summary>
		/// Verify data is only collected here: prehashed input is spooled and other input feeds the
		/// software hash context; this method makes no token call.
		/// </summary>
		public override void VerifyUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			if ((Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
			{
				if (OutBuffer != null)
				{
					SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
					if (tElPKCS11CryptoContext.FInputIsHash)
					{
						byte[] fSpool = tElPKCS11CryptoContext.FSpool;
						int spoolSize = (fSpool != null) ? fSpool.Length : 0;
						SBUtils.__Global.SetLength(ref tElPKCS11CryptoContext.FSpool, spoolSize + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, tElPKCS11CryptoContext.FSpool, spoolSize, InSize);
						OutSize = 0;
					}
					else
					{
						tElPKCS11CryptoContext.FHashContext.CryptoProvider.HashUpdate(tElPKCS11CryptoContext.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
						OutSize = 0;
					}
				}
				else
				{
					OutSize = 1;
				}
			}
		}

		/// <summary>
		/// Finishes encryption: symmetric contexts call C_EncryptFinal, and public-key contexts
		/// encrypt the whole spool with C_Encrypt, first to learn the length and then into the
		/// caller's buffer.
		/// </summary>
		public override void EncryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] spool = SBUtils.__Global.EmptyArray();
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctSymmetric)
			{
				this.EnterCS();
				try
				{
					// Size goes in as the capacity and comes back as the number of bytes
					// C_EncryptFinal wrote.
					uint outLength = (uint)Size;
					GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
					try
					{
						IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 32, SBPKCS11Base.__Global.PKCS11ProxyManager.C_EncryptFinal(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, bufferPtr, ref outLength));
						Size = (int)outLength;
					}
					finally
					{
						bufferHandle.Free();
					}
					return;
				}
				finally
				{
					this.LeaveCS();
				}
			}
			else
			{
				if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
				{
					this.EnterCS();
					try
					{
						uint outLength = 0u;
						spool = tElPKCS11CryptoContext.FSpool;
						GCHandle spoolHandle = GCHandle.Alloc(spool, GCHandleType.Pinned);
						try
						{
							IntPtr spoolPtr = Marshal.UnsafeAddrOfPinnedArrayElement(spool, 0);
							// The first C_Encrypt passes a null output pointer, so per PKCS#11 it
							// only reports the ciphertext length in outLength and leaves the
							// operation active for the second call.
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 30, SBPKCS11Base.__Global.PKCS11ProxyManager.C_Encrypt(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, spoolPtr, (uint)((spool == null) ? 0 : spool.Length), IntPtr.Zero, ref outLength));
						}
						finally
						{
							spoolHandle.Free();
						}
						// With no buffer the caller only gets the size; 0 is reported as 1.
						if (Buffer == null)
						{
							Size = (int)outLength;
							if (Size == 0)
							{
								Size = 1;
							}
						}
						else
						{
							// The capacity is checked against the probed length before the real
							// call, so a short buffer throws before anything is written.
							if ((uint)Size < outLength)
							{
								throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88080, "Buffer is too small");
							}
							GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
							try
							{
								spoolHandle = GCHandle.Alloc(spool, GCHandleType.Pinned);
								try
								{
									IntPtr spoolPtr = Marshal.UnsafeAddrOfPinnedArrayElement(spool, 0);
									IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
									SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 30, SBPKCS11Base.__Global.PKCS11ProxyManager.C_Encrypt(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, spoolPtr, (uint)((spool == null) ? 0 : spool.Length), bufferPtr, ref outLength));
								}
								finally
								{
									spoolHandle.Free();
								}
							}
							finally
							{
								bufferHandle.Free();
							}
							Size = (int)outLength;
						}
						return;
					}
					finally
					{
						this.LeaveCS();
					}
				}
			}
		}

		/// <summary>
		/// Finishes decryption: public-key contexts decrypt the spool through DecryptPKI after a
		/// size probe, symmetric contexts call C_DecryptFinal, and any other context type reports
		/// Size 0.
		/// </summary>
		public override void DecryptFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] probeBuffer = null;
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
			if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
			{
				int requiredSize = 0;
				// A null probeBuffer with requiredSize 0 fails the size gate in DecryptPKI, which
				// returns the needed length without calling the driver; for a 2048-bit key that is
				// 256 bytes.
				this.DecryptPKI(tElPKCS11CryptoContext, tElPKCS11CryptoContext.FSpool, 0, (tElPKCS11CryptoContext.FSpool == null) ? 0 : tElPKCS11CryptoContext.FSpool.Length, ref probeBuffer, 0, ref requiredSize);
				if (Buffer == null)
				{
					Size = requiredSize;
					// A zero size is reported as 1 so a caller does not read it as nothing to
					// allocate; otherwise the probed size is left in Size.
					if (Size == 0)
					{
						Size = 1;
						return;
					}
				}
				else
				{
					if (Size < requiredSize)
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88080, "Buffer is too small");
					}
					// The real call runs with the caller's buffer and capacity, and DecryptPKI
					// replaces Size with the byte count the driver wrote.
					this.DecryptPKI(tElPKCS11CryptoContext, tElPKCS11CryptoContext.FSpool, 0, (tElPKCS11CryptoContext.FSpool == null) ? 0 : tElPKCS11CryptoContext.FSpool.Length, ref Buffer, StartIndex, ref Size);
					return;
				}
				return;
			}
			if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctSymmetric)
			{
				this.EnterCS();
				try
				{
					// As in EncryptFinal, Size is both the capacity in and the byte count out.
					uint outLength = (uint)Size;
					GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
					try
					{
						IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 36, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DecryptFinal(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, bufferPtr, ref outLength));
						Size = (int)outLength;
					}
					finally
					{
						bufferHandle.Free();
					}
					return;
				}
				finally
				{
					this.LeaveCS();
				}
			}
			Size = 0;
		}

		/// <summary>
		/// Builds the data to sign once per context and signs it through SignPKI, after a size
		/// probe when the caller passes no buffer.
		/// </summary>
		public override void SignFinal(SBCryptoProv.TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] probeBuffer = null;
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			if ((Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctPublicKey)
			{
				SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
				byte[] fSignSource = tElPKCS11CryptoContext.FSignSource;
				int requiredSize = (fSignSource != null) ? fSignSource.Length : 0;
				// FSignSource is built only when empty, so a size query followed by the real call
				// signs the same bytes; the hash context is released the first time and could not
				// be finalized again.
				if (requiredSize == 0)
				{
					if (tElPKCS11CryptoContext.FInputIsHash)
					{
						// Prehashed input is signed as collected in the spool.
						tElPKCS11CryptoContext.FSignSource = SBUtils.__Global.CloneArray(tElPKCS11CryptoContext.FSpool);
					}
					else
					{
						byte[] hash;
						if (tElPKCS11CryptoContext.FHashContext != null)
						{
							// The digest is copied before the hash context is released through its
							// own provider, so the bytes stay valid afterwards.
							hash = SBUtils.__Global.CloneArray(tElPKCS11CryptoContext.FHashContext.CryptoProvider.HashFinal(tElPKCS11CryptoContext.FHashContext, null, null, null));
							if (tElPKCS11CryptoContext.FHashContext.CryptoProvider != null)
							{
								tElPKCS11CryptoContext.FHashContext.CryptoProvider.ReleaseCryptoContext(ref tElPKCS11CryptoContext.FHashContext);
							}
						}
						else
						{
							// With no hash context the data to sign starts empty.
							hash = SBUtils.__Global.EmptyArray();
						}
						tElPKCS11CryptoContext.FSignSource = SBUtils.__Global.CloneArray(hash);
					}
					// The algorithm prefix is added only when the context asks for it and the
					// algorithm is none of 29698, 29701 and 29702.
					if (tElPKCS11CryptoContext.FUseAlgorithmPrefix && tElPKCS11CryptoContext.Algorithm != 29698 && tElPKCS11CryptoContext.Algorithm != 29701 && tElPKCS11CryptoContext.Algorithm != 29702)
					{
						tElPKCS11CryptoContext.FSignSource = this.AddAlgorithmPrefix(tElPKCS11CryptoContext.GetUsedHashFunctionOID(), tElPKCS11CryptoContext.FSignSource);
					}
				}
				requiredSize = 0;
				// The first SignPKI call gets a null buffer and size 0, which yields the signature
				// size in requiredSize.
				this.SignPKI(tElPKCS11CryptoContext, tElPKCS11CryptoContext.FSignSource, 0, (tElPKCS11CryptoContext.FSignSource == null) ? 0 : tElPKCS11CryptoContext.FSignSource.Length, ref probeBuffer, 0, ref requiredSize);
				if (Buffer == null)
				{
					Size = requiredSize;
					if (Size == 0)
					{
						Size = 1;
						return;
					}
				}
				else
				{
					if (Size < requiredSize)
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88080, "Buffer is too small");
					}
					// A SignPKI that returns false at this stage becomes a "Signing failed" error
					// rather than a silent short result.
					if (!this.SignPKI(tElPKCS11CryptoContext, tElPKCS11CryptoContext.FSignSource, 0, (tElPKCS11CryptoContext.FSignSource == null) ? 0 : tElPKCS11CryptoContext.FSignSource.Length, ref Buffer, StartIndex, ref Size))
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88094, "Signing failed");
					}
				}
			}
		}

		/// <summary>
		/// Starts a token hash with C_DigestInit, or for MAC algorithms a token sign with
		/// C_SignInit on the context's key, then gives the per-operation PIN for that key handle.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext HashInit(int Algorithm, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			SBCryptoProv.TElCustomCryptoContext result;
			if (this.IsOperationSupported(7, Algorithm, 0, Key, Params))
			{
				result = new SBCryptoProvPKCS11.TElPKCS11CryptoContext(Algorithm, 0, Key, SBCryptoProvPKCS11.TSBPKCS11CryptoContextOperation.ccoHash, this, Params);
				// The context is registered and the driver call made while FLock is held, then the
				// token lock inside it.
				this.FLock.WaitToWrite();
				try
				{
					if (this.FOptions.StoreKeys)
					{
						this.FContexts.Add(result);
					}
					this.EnterCS();
					try
					{
						IntPtr mechanismPtr = (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FMechanism.GetPointer();
						if (!SBConstants.__Global.IsMACAlgorithm(Algorithm))
						{
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 37, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DigestInit(this.FModule.HLib, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSessionHandle, mechanismPtr));
						}
						else
						{
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 42, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignInit(this.FModule.HLib, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FSessionHandle, mechanismPtr, (result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FActualKeyHandle));
						}
						this.OptionallyAuthenticateOperation((result as SBCryptoProvPKCS11.TElPKCS11CryptoContext).FActualKeyHandle);
					}
					finally
					{
						this.LeaveCS();
					}
				}
				finally
				{
					this.FLock.Done();
				}
			}
			else
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// Maps the OID to a hash algorithm; 32767 marks an unknown OID and is reported as an
		/// unsupported algorithm.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int hashAlgorithmByOID = SBConstants.__Global.GetHashAlgorithmByOID(AlgOID);
			if (hashAlgorithmByOID == 32767)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			SBCryptoProv.TElCustomCryptoContext result = this.HashInit(hashAlgorithmByOID, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Streams data into the token: hash contexts use C_DigestUpdate and MAC contexts use
		/// C_SignUpdate; any other context type throws inside the token lock, which finally still
		/// releases.
		/// </summary>
		public override void HashUpdate(SBCryptoProv.TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			this.EnterCS();
			try
			{
				SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
				if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctHash)
				{
					GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
					try
					{
						IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 39, SBPKCS11Base.__Global.PKCS11ProxyManager.C_DigestUpdate(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, bufferPtr, (uint)Size));
					}
					finally
					{
						bufferHandle.Free();
					}
				}
				else
				{
					if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctMAC)
					{
						GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
						try
						{
							IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
							SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 44, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignUpdate(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, bufferPtr, (uint)Size));
						}
						finally
						{
							bufferHandle.Free();
						}
					}
					else
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
					}
				}
			}
			finally
			{
				this.LeaveCS();
			}
		}

		/// <summary>
		/// Finishes a hash or MAC on the token and returns the digest cut to the length the driver
		/// reports.
		/// </summary>
		public override byte[] HashFinal(SBCryptoProv.TElCustomCryptoContext Context, SBCryptoProv.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] digest = null;
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext))
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			this.EnterCS();
			byte[] result;
			try
			{
				SBCryptoProvPKCS11.TElPKCS11CryptoContext tElPKCS11CryptoContext = Context as SBCryptoProvPKCS11.TElPKCS11CryptoContext;
				if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctHash)
				{
					// The buffer is sized from the algorithm's digest size in bits; 256 bits gives
					// 256 >> 3 = 32 bytes.
					uint digestLength = (uint)(SBUtils.__Global.GetDigestSizeBits(tElPKCS11CryptoContext.FAlgorithm) >> 3);
					SBUtils.__Global.SetLength(ref digest, (int)digestLength);
					GCHandle digestHandle = GCHandle.Alloc(digest, GCHandleType.Pinned);
					uint callResult;
					try
					{
						IntPtr digestPtr = Marshal.UnsafeAddrOfPinnedArrayElement(digest, 0);
						callResult = SBPKCS11Base.__Global.PKCS11ProxyManager.C_DigestFinal(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, digestPtr, ref digestLength);
					}
					finally
					{
						digestHandle.Free();
					}
					// The result code is checked after unpinning; on success the array is cut to
					// digestLength, for example 20 if a driver wrote 20 of 32 bytes.
					SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 41, callResult);
					SBUtils.__Global.SetLength(ref digest, (int)digestLength);
					result = SBUtils.__Global.CloneArray(digest);
				}
				else
				{
					if (tElPKCS11CryptoContext.FContextType == SBCryptoProvPKCS11.TSBPKCS11CryptoContextType.cctMAC)
					{
						uint digestLength = (uint)(SBUtils.__Global.GetDigestSizeBits(tElPKCS11CryptoContext.FAlgorithm) >> 3);
						SBUtils.__Global.SetLength(ref digest, (int)digestLength);
						GCHandle digestHandle = GCHandle.Alloc(digest, GCHandleType.Pinned);
						uint callResult;
						try
						{
							IntPtr digestPtr = Marshal.UnsafeAddrOfPinnedArrayElement(digest, 0);
							callResult = SBPKCS11Base.__Global.PKCS11ProxyManager.C_SignFinal(this.FModule.HLib, tElPKCS11CryptoContext.FSessionHandle, digestPtr, ref digestLength);
						}
						finally
						{
							digestHandle.Free();
						}
						SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 45, callResult);
						SBUtils.__Global.SetLength(ref digest, (int)digestLength);
						result = SBUtils.__Global.CloneArray(digest);
					}
					else
					{
						throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
					}
				}
			}
			finally
			{
				this.LeaveCS();
			}
			return result;
		}

		/// <summary>
		/// Only contexts this instance created may be released; the context is removed from
		/// FContexts if listed, then freed, and the caller's reference becomes null.
		/// </summary>
		public override void ReleaseCryptoContext(ref SBCryptoProv.TElCustomCryptoContext Context)
		{
			if (!(Context is SBCryptoProvPKCS11.TElPKCS11CryptoContext) || Context.CryptoProvider != this)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88074, "Invalid context");
			}
			this.FLock.WaitToWrite();
			int index;
			try
			{
				index = this.FContexts.IndexOf(Context);
				if (index >= 0)
				{
					this.FContexts.RemoveAt(index);
				}
			}
			finally
			{
				this.FLock.Done();
			}
			object freeObj = Context;
			SBUtils.__Global.FreeAndNil(ref freeObj);
			Context = (freeObj as SBCryptoProv.TElCustomCryptoContext);
		}

		/// <summary>
		/// Persistent containers cannot be created here; this always throws.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, SBCryptoProv.TElCPParameters Params = null)
		{
			throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// A single unnamed container exists: a non-empty ID reports not found, and only the
		/// default and instant access modes are accepted.
		/// </summary>
		public override SBCryptoProv.TElCustomCryptoKeyContainer OpenKeyContainer(string ID, SBCryptoProv.TSBKeyContainerAccessMode AccessMode, bool ReadOnly, SBCryptoProv.TElCPParameters Params = null)
		{
			if (ID != null && ID.Length != 0)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88114, "Key container not found");
			}
			if (AccessMode != SBCryptoProv.TSBKeyContainerAccessMode.kcamDefault && AccessMode != SBCryptoProv.TSBKeyContainerAccessMode.kcamInstant)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88115, "Unsupported key container access mode");
			}
			SBCryptoProv.TElCustomCryptoKeyContainer tElCustomCryptoKeyContainer = new SBCryptoProvPKCS11.TElPKCS11CryptoKeyContainer(this);
			try
			{
				(tElCustomCryptoKeyContainer as SBCryptoProvPKCS11.TElPKCS11CryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
			}
			catch (Exception)
			{
				// A container whose Open throws is freed before the error is rethrown, so it is
				// never listed.
				object freeObj = tElCustomCryptoKeyContainer;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				tElCustomCryptoKeyContainer = (freeObj as SBCryptoProv.TElCustomCryptoKeyContainer);
				throw;
			}
			// Opened containers are listed whatever StoreKeys says, so Deinit can close them.
			this.FLock.WaitToWrite();
			try
			{
				this.FContainers.Add(tElCustomCryptoKeyContainer);
			}
			finally
			{
				this.FLock.Done();
			}
			return tElCustomCryptoKeyContainer;
		}

		/// <summary>
		/// Removes an owned container from the list, closes it and frees it; containers from
		/// elsewhere are ignored.
		/// </summary>
		public override void ReleaseKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			if (base.OwnsObject(KeyContainer))
			{
				this.FLock.WaitToWrite();
				int index;
				try
				{
					index = this.FContainers.IndexOf(KeyContainer);
					if (index >= 0)
					{
						this.FContainers.RemoveAt(index);
					}
				}
				finally
				{
					this.FLock.Done();
				}
				(KeyContainer as SBCryptoProvPKCS11.TElPKCS11CryptoKeyContainer).Close(null);
				object freeObj = KeyContainer;
				SBUtils.__Global.FreeAndNil(ref freeObj);
				KeyContainer = (freeObj as SBCryptoProv.TElCustomCryptoKeyContainer);
			}
		}

		/// <summary>
		/// Containers cannot be deleted; this always throws.
		/// </summary>
		public override void DeleteKeyContainer(ref SBCryptoProv.TElCustomCryptoKeyContainer KeyContainer)
		{
			throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Reports the single unnamed container as one empty ID and returns 1, and the count is
		/// still 1 when IDList is null.
		/// </summary>
		public override int ListKeyContainers(SBStringList.TElStringList IDList, SBCryptoProv.TElCPParameters Params = null)
		{
			int result = 1;
			if (IDList != null)
			{
				IDList.Add("");
			}
			return result;
		}

		/// <summary>
		/// The single container appears only on the first page, StartIndex 0 with room for at least
		/// one entry; a negative MaxCount means no limit.
		/// </summary>
		public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, SBCryptoProv.TElCPParameters Params = null)
		{
			int result;
			if (StartIndex == 0 && MaxCount != 0)
			{
				result = 1;
				if (IDList != null)
				{
					IDList.Add("");
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Seeds the token's generator; the parameters are not used.
		/// </summary>
		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, SBCryptoProv.TElCPParameters Params = null)
		{
			this.RandomSeed(BaseData, BaseStartIndex, BaseDataSize);
		}

		/// <summary>
		/// Passes the seed bytes to C_SeedRandom on the current session; a handle the module does
		/// not know throws first.
		/// </summary>
		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
			if (sessionByHandle == null)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			// Data is pinned and the address starts at DataStartIndex, so DataSize bytes from
			// there must lie inside the array.
			GCHandle dataHandle = GCHandle.Alloc(Data, GCHandleType.Pinned);
			try
			{
				IntPtr dataPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Data, DataStartIndex);
				SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 63, SBPKCS11Base.__Global.PKCS11ProxyManager.C_SeedRandom(this.FModule.HLib, sessionByHandle.Handle, dataPtr, (uint)DataSize));
			}
			finally
			{
				dataHandle.Free();
			}
		}

		/// <summary>
		/// Fills Size bytes of Buffer at StartIndex from C_GenerateRandom on the current session;
		/// the array must already be large enough.
		/// </summary>
		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			SBPKCS11Base.TElPKCS11SessionInfo sessionByHandle = this.FModule.GetSessionByHandle(this.FSessionHandle);
			if (sessionByHandle == null)
			{
				throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			GCHandle bufferHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
			try
			{
				IntPtr bufferPtr = Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
				SBPKCS11Base.__Global.PKCS11CheckError(this.FModule.HLib, 64, SBPKCS11Base.__Global.PKCS11ProxyManager.C_GenerateRandom(this.FModule.HLib, sessionByHandle.Handle, bufferPtr, (uint)Size));
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		/// <summary>
		/// Bounded random integers are not offered here; this always throws.
		/// </summary>
		public override int RandomGenerate(int MaxValue)
		{
			throw new SBCryptoProvPKCS11.EElPKCS11CryptoProviderError(88067, "Unsupported operation");
		}

		/// <summary>
		/// Adds and removes handlers on FOnAttributesPrepared by combining delegates; these
		/// accessors take no lock.
		/// </summary>
		public event SBCryptoProvPKCS11.TSBPKCS11CryptoProviderAttributesPreparedEvent OnAttributesPrepared
		{
			add
			{
				this.FOnAttributesPrepared = (Delegate.Combine(this.FOnAttributesPrepared, value) as SBCryptoProvPKCS11.TSBPKCS11CryptoProviderAttributesPreparedEvent);
			}
			remove
			{
				this.FOnAttributesPrepared = (Delegate.Remove(this.FOnAttributesPrepared, value) as SBCryptoProvPKCS11.TSBPKCS11CryptoProviderAttributesPreparedEvent);
			}
		}

		/// <summary>
		/// Exposes the loaded module, which is null when no driver is loaded.
		/// </summary>
		public SBPKCS11Base.TElPKCS11Module Module
		{
			get
			{
				return this.FModule;
			}
		}

		public override SBCryptoProv.TElCustomCryptoProvider.MetaClass GetMetaClass()
		{
			return SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass.Instance;
		}

		public TElPKCS11CryptoProvider()
		{
		}

		public TElPKCS11CryptoProvider(SBCryptoProv.TElCustomCryptoProviderOptions Options) : base(Options)
		{
		}

		/// <summary>
		/// Registers this class's MetaClass singleton as the default on the given metaclass.
		/// </summary>
		public static void SetAsDefaultFor(SBCryptoProv.TElCustomCryptoProvider.MetaClass metaClass)
		{
			metaClass.DoSetAsDefault(SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// Builds the parameter list that drives the software OAEP decryption, taking the hash
		/// algorithm, hash function OID and input flag from the token context and naming the OAEP
		/// scheme.
		/// </summary>
		private static void FillOaepParameters(ref SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareOperationState state)
		{
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(state.TokenCtx.FHashAlgorithm), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(state.TokenCtx.FInputIsHash), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, state.TokenCtx.FHashFuncOID, 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, SBCryptoProvPKCS11.__Global.SB_ALGSCHEME_OAEP, 0);
		}

		/// <summary>
		/// Builds the parameters for software PSS signing: prefix use, the context's hash algorithm
		/// and hash function OID, input marked as already hashed, and the PSS scheme.
		/// </summary>
		private static void FillPssParameters(ref SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SoftwareSigningState state)
		{
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(state.TokenCtx.FHashAlgorithm), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, state.TokenCtx.FHashFuncOID, 0);
			state.Pars.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, SBCryptoProvPKCS11.__Global.SB_ALGSCHEME_PSS, 0);
		}

		/// <summary>
		/// Class factory for the provider: a singleton built in the static constructor that reports
		/// the provider type and creates instances with or without options.
		/// </summary>
		public class MetaClass : SBCryptoProv.TElExternalCryptoProvider.MetaClass
		{
			public static readonly SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass Instance;

			protected MetaClass()
			{
			}

			/// <summary>
			/// The static constructor runs before Instance is first read, so Instance is never seen
			/// as null.
			/// </summary>
			static MetaClass()
			{
				SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass.Instance = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(SBCryptoProvPKCS11.TElPKCS11CryptoProvider);
			}

			public override void SetAsDefault()
			{
				SBCryptoProvPKCS11.TElPKCS11CryptoProvider.SetAsDefaultFor(this);
			}

			public override object @new()
			{
				return new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
			}

			public override object @new(SBCryptoProv.TElCustomCryptoProviderOptions Options)
			{
				return new SBCryptoProvPKCS11.TElPKCS11CryptoProvider(Options);
			}
		}

		/// <summary>
		/// Carries the parameter list and token context between DecryptPKIOAEP and
		/// FillOaepParameters; Pars is owned and freed by the caller.
		/// </summary>
		private struct SoftwareOperationState
		{
			public SBCryptoProv.TElCPParameters Pars;

			public SBCryptoProvPKCS11.TElPKCS11CryptoContext TokenCtx;
		}

		/// <summary>
		/// Same pair for SignPKIPSS and FillPssParameters.
		/// </summary>
		private struct SoftwareSigningState
		{
			public SBCryptoProv.TElCPParameters Pars;

			public SBCryptoProvPKCS11.TElPKCS11CryptoContext TokenCtx;
		}
	}
}
