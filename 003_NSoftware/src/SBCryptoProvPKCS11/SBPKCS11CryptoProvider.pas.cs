/*
 * Runs one PKCS#11 cryptographic operation behind the generic crypto-context interface. The
 * constructors record the algorithm, mode, key, operation and provider, then call Init. Init
 * classifies the algorithm, applies caller parameters through SetContextProp, builds a mechanism
 * structure laid out for the module's platform, acquires a provider session and calls
 * PrepareOperation. PrepareOperation chooses the mechanism and key handle for the operation; for
 * detached signing or verifying over raw data it may instead open a hash context from another
 * provider. Destroy undoes each of these and releases the session last.
 */
using System;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBUtils;
using SBConstants;
using SBPKCS11Base;
using SBPKCS11Common;
using SBDynStruct;
using SBX509;
using SBTypes;
using SBASN1Tree;
using SBASN1;
namespace SBCryptoProvPKCS11
{
	internal class TElPKCS11CryptoContext : TElCustomCryptoContext
	{
		/// <summary>
		/// Algorithm constant, taken as given or resolved from an OID by the second constructor;
		/// every lookup in PrepareOperation is keyed on it.
		/// </summary>
		protected internal int FAlgorithm;

		protected internal TElCustomCryptoKey FKey;
		
		/// <summary>
		/// Handle actually handed to the token; it may be a temporary copy of FKey, and stays 0
		/// when no branch of PrepareOperation sets it.
		/// </summary>
		protected internal uint FActualKeyHandle;

		/// <summary>
		/// True only when FActualKeyHandle is a copy created by PrepareOperation, so Destroy
		/// removes that object from the session.
		/// </summary>
		protected internal System.Boolean FReleaseKeyHandle;

		/// <summary>
		/// Set when the encrypt path replaced FKey with a separate public-key object, so Destroy
		/// releases that object through its own provider.
		/// </summary>
		protected internal System.Boolean FReleaseKeyObject;

		protected internal byte[] FSpool;

		protected internal byte[] FSignSource;

		/// <summary>
		/// Chosen by Init from the algorithm class; PrepareOperation branches on it for encrypt and
		/// decrypt.
		/// </summary>
		protected internal TSBPKCS11CryptoContextType FContextType;

		protected internal int FHashAlgorithm;

		protected internal System.Boolean FInputIsHash;

		protected internal byte[] FHashFuncOID;

		/// <summary>
		/// Software hash context, opened only for detached sign or verify over unhashed input when
		/// no combined mechanism is chosen.
		/// </summary>
		protected internal TElCustomCryptoContext FHashContext;

		protected internal TSBPKCS11CryptoContextOperation FOperation;

		protected internal System.Boolean FUseAlgorithmPrefix;

		protected internal System.Boolean FUseOAEP;

		protected internal System.Boolean FUsePSS;

		protected internal int FMode;

		protected internal uint FSessionHandle;

		/// <summary>
		/// Created in Init, before PrepareOperation fills it; Destroy frees it.
		/// </summary>
		protected internal SB_CK_MECHANISM FMechanism;

		protected internal byte[] FMechanismParameter;

		/// <summary>
		/// -1 means no combined hash-and-sign mechanism was chosen; otherwise it holds that
		/// mechanism's number.
		/// </summary>
		protected internal Int32 FSpecSignMechanism;

		protected internal byte[] FSignature;

		protected internal System.Boolean FOperationDone;

		protected internal int FOperationResult;

		/// <summary>
		/// Keeps FMechanismParameter fixed in memory so the raw address stored in
		/// FMechanism.pParameter stays valid.
		/// </summary>
		protected internal System.Runtime.InteropServices.GCHandle FMechanismParameterPin;

		/// <summary>
		/// Frees any earlier pin first, so repeated calls leave only one pinned buffer, then pins a
		/// private copy of Data.
		/// </summary>
		protected internal void SetMechanismParameter(byte[] Data)
		{
			if (FMechanismParameterPin.IsAllocated)
			{
				FMechanismParameterPin.Free();
			}
			TElPKCS11CryptoContext __FMechanismParameter = this;
			byte[] __ClonedArray7 = Data;
			__FMechanismParameter .FMechanismParameter =  SBUtils.__Global.CloneArray(__ClonedArray7, 0, (Data != null)
				? (Data.Length - 0)
				: (System.Int32)(0));
			FMechanismParameterPin = System.Runtime.InteropServices.GCHandle.Alloc( FMechanismParameter, System.Runtime.InteropServices.GCHandleType.Pinned);
		}

		protected internal override int GetAlgorithm()
		{
			int __tmp__result = FAlgorithm;
			return __tmp__result;
		}

		protected internal override int GetAlgorithmClass()
		{
			int __tmp__result = FProvider.GetAlgorithmClass(FAlgorithm);
			return __tmp__result;
		}

		protected internal override int GetKeySize()
		{
			 // A context without a key reports size 0.
			 return (FKey != null) ? FKey.Bits : (System.Int32) (0);
		}

		protected internal override void SetKeySize(int Value)
		{
			throw new  EElPKCS11CryptoProviderError(88091, "Cannot modify read-only property");
		}

		protected internal override int GetBlockSize()
		{
			throw new  EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetBlockSize(int Value)
		{
			throw new  EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override int GetDigestSize()
		{
			throw new  EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		protected internal override void SetDigestSize(int Value)
		{
			throw new  EElPKCS11CryptoProviderError(88066, "Unsupported feature");
		}

		/// <summary>
		/// Reports 0 whatever mode was passed to the constructor; FMode is read only inside
		/// PrepareOperation.
		/// </summary>
		protected internal override int GetMode()
		{
			int __tmp__result = 0;
			return __tmp__result;
		}

		protected internal override void SetMode(int Value)
		{
			throw new  EElPKCS11CryptoProviderError("Cannot modify read-only property");
		}

		protected internal override int GetPadding()
		{
			int __tmp__result = 0;
			return __tmp__result;
		}

		protected internal override void SetPadding(int Value)
		{
		}

		protected internal void Init(TElCPParameters Params)
		{
			TElPKCS11CryptoContext __self = this;
			// Checks run public-key, symmetric, hash, then MAC, so an algorithm matching several
			// groups takes the first.
			if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
			{
				FContextType = TSBPKCS11CryptoContextType.cctPKICrypto;
			}
			else
			{
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
				{
					FContextType = TSBPKCS11CryptoContextType.cctSymCrypto;
				}
				else
				{
					if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm))
					{
						FContextType = TSBPKCS11CryptoContextType.cctHash;
					}
					else
					{
						if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
						{
							FContextType = TSBPKCS11CryptoContextType.cctHMAC;
						}
						else
						{
							FContextType = TSBPKCS11CryptoContextType.cctUndefined;
						}
					}
				}
			}
			
			// Parameters are applied before PrepareOperation, so the hash algorithm, input-is-hash
			// flag and scheme set here shape the mechanism choice.
			if (Params != null)
			{
				for (int i = 0; i <= Params.Count - 1; i++)
				{
					SetContextProp(Params.get_OIDs(i), Params[i]);
				}
			}
			
			// Uses the module's alignment, pointer size, long size and padding mode so the
			// unmanaged library reads the structure with its own layout.
			FMechanism = new SB_CK_MECHANISM( ((TElPKCS11CryptoProvider) FProvider).FModule.PlatformAlignment, ((TElPKCS11CryptoProvider) FProvider)
				.FModule.PlatformPointerSize, ((TElPKCS11CryptoProvider) FProvider).FModule.PlatformLongIntSize, ((TElPKCS11CryptoProvider) FProvider)
				.FModule.AnsiCPaddingMode);
			FHashContext = null;
			((TElPKCS11CryptoProvider) FProvider).AcquireSession();
			FSessionHandle = ((TElPKCS11CryptoProvider) FProvider).FSessionHandle;
			__self.PrepareOperation();
		}

		protected internal void PrepareOperation()
		{
			TElPKCS11CryptoContext __self = this;
			TElCustomCryptoProvider Prov;
			System.Int32 Index;
			TElPKCS11AlgorithmInfo AlgInfo;
			System.Boolean IsPaddingNeeded;
			TElCustomCryptoKey NewKey;
			Prov = null;
			TElPKCS11AlgorithmInfo GeneralAlgInfo = null;
			TElPKCS11AlgorithmInfo SpecificAlgInfo = null;
			IsPaddingNeeded = false;
			// Detached sign or verify over input that is already a hash sets nothing here.
			if ((FOperation == TSBPKCS11CryptoContextOperation.ccoSignDetached) || (FOperation == TSBPKCS11CryptoContextOperation.ccoVerifyDetached))
			{
				if (!FInputIsHash)
				{
					// Looks up a general mechanism and a combined hash-and-sign mechanism, each
					// kept only if the session's slot supports it.
					GetAlgorithmInfosForProvider(FAlgorithm, FHashAlgorithm, ref GeneralAlgInfo, ref SpecificAlgInfo);
					// With the provider option on, a supported combined mechanism is always used.
					if ( ((TElPKCS11CryptoProviderOptions) FProvider.Options).FForceUseForIndirectHashingOperations &&  SpecificAlgInfo != null )
					{
						FSpecSignMechanism= (int) (SpecificAlgInfo.Mechanism);
					}
					
					// Without the option, the combined mechanism is used only when the slot lacks
					// the general one; a slot supporting both therefore hashes in software.
					if ((GeneralAlgInfo == null) && (SpecificAlgInfo != null))
					{
						FSpecSignMechanism= (int) (SpecificAlgInfo.Mechanism);
					}
					
					// No combined mechanism: a provider for the hash is found through the manager,
					// and its context is kept in FHashContext until Destroy.
					if (FSpecSignMechanism == -1)
					{
						Prov = ((TElPKCS11CryptoProvider) FProvider).ReturnCryptoProviderManager().GetSuitableProvider(7, FHashAlgorithm, 0, null, null);
						FHashContext = Prov.HashInit(FHashAlgorithm, null, null, null, null);
					}
					
				}
			}
			else
			{
				if (((FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt) || (FOperation == TSBPKCS11CryptoContextOperation.ccoDecrypt)) && (FContextType == TSBPKCS11CryptoContextType.cctSymCrypto))
				{
					// Padding is requested for FMode 2 or 0; with any other mode the converter is
					// asked for a non-padding entry.
					IsPaddingNeeded = (FMode == 2) || (FMode == 0);
					Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, FMode, 1, IsPaddingNeeded);
					if (Index < 0)
					{
						// A negative index means the converter has no entry for this algorithm,
						// mode and padding combination.
						throw new EElPKCS11CryptoProviderError(88081, __self.Algorithm, "Unsupported algorithm ({0})", __self.Algorithm);
					}
					
					AlgInfo= SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
					// A generic secret key is copied into a key of the concrete algorithm; this
					// context owns the copy and Destroy deletes it.
					if (((TElPKCS11CryptoKey) FKey).IsGenericSecret())
					{
						FActualKeyHandle = ((TElPKCS11CryptoKey) FKey).CreateRealSymmetricKeyCopy(FAlgorithm, FMode);
						FReleaseKeyHandle = true;
					}
					else
					{
						FActualKeyHandle = ((TElPKCS11CryptoKey) FKey).FHandle;
						FReleaseKeyHandle = false;
					}
					
					FMechanism.mechanism = AlgInfo.Mechanism;
					// Only entries whose Mode is 2 take the key's IV as the mechanism parameter,
					// passed as a pinned copy together with its length.
					if (AlgInfo.Mode == 2)
					{
						__self.SetMechanismParameter(((TElPKCS11CryptoKey) FKey).IV);
						FMechanism.pParameter = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(FMechanismParameter, 0);
						FMechanism.ulParameterLen = ((uint) ((FMechanismParameter == null) ? 0 : FMechanismParameter.Length));
					}
					else
					{
						FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
						FMechanism.ulParameterLen = 0;
					}
					
				}
				else
				{
					if ((FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt || FOperation == TSBPKCS11CryptoContextOperation.ccoDecrypt) && (FContextType == TSBPKCS11CryptoContextType.cctPKICrypto))
					{
						// For encryption the public part of the key is used; when GetPublic
						// returns null or FKey itself, FKey stays and is not released later.
						if (FOperation == TSBPKCS11CryptoContextOperation.ccoEncrypt) {
						
						NewKey = ((TElPKCS11CryptoKey) FKey).GetPublic();
						if (NewKey == null) {
							NewKey = FKey;
						}
						else {
							if (NewKey != FKey) {
								FKey= NewKey;
								FReleaseKeyObject = true;
							}
						}
						
						FActualKeyHandle = ((TElPKCS11CryptoKey) NewKey).FHandle;
						FReleaseKeyHandle = false;
						}
						// IsPaddingNeeded is still false on this path, since only the symmetric
						// branch sets it.
						Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, FMode,1, IsPaddingNeeded);
						if (Index < 0)
						{
							throw new EElPKCS11CryptoProviderError(88081, __self.Algorithm, "Unsupported algorithm ({0})", __self.Algorithm);
						}
						
						AlgInfo= SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
						FMechanism.mechanism = AlgInfo.Mechanism;
						FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
						FMechanism.ulParameterLen = 0;
					}
					else
					{
						if (FOperation == TSBPKCS11CryptoContextOperation.ccoSign)
						{
							// Signing looks up an entry without padding; the mechanism takes no
							// parameter.
							Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(FAlgorithm, 0, 7, false);
							if (Index < 0)
							{
								throw new EElPKCS11CryptoProviderError(88081, __self.Algorithm, "Unsupported algorithm ({0})", __self.Algorithm);
							}
							
							AlgInfo= SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
							FMechanism.mechanism = AlgInfo.Mechanism;
							FMechanism.ulParameterLen = 0;
							FMechanism.pParameter = SBDynStruct.__Global.NullPtr();
							// For MAC signing a generic secret key's handle is used directly and
							// never deleted; other key kinds leave the handle at 0.
							if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
							{
								if (((TElPKCS11CryptoKey) FKey).IsGenericSecret())
								{
									FActualKeyHandle = ((TElPKCS11CryptoKey) FKey).FHandle;
									FReleaseKeyHandle = false;
								}
								else
								{
									FActualKeyHandle = 0;
									FReleaseKeyHandle = false;
								}
								
							}
							
						}
						
					}
					
				}
				
			}
			
		}

		protected internal int GetUsedHashFunction()
		{
			int __tmp__result = FHashAlgorithm;
			return __tmp__result;
		}

		protected internal byte[] GetUsedHashFunctionOID()
		{
			TElPKCS11CryptoContext __self = this;
			// A non-empty explicit hash OID wins and is returned as a copy; otherwise the OID is
			// derived from FHashAlgorithm. For example, with FHashFuncOID null the result comes
			// from GetOIDByHashAlgorithm.
			byte[] __tmp__result = ((FHashFuncOID != null) ? ((System.Int32) (FHashFuncOID.Length)) : 0) > 0 ? SBUtils.__Global.CloneArray(FHashFuncOID, 0, (FHashFuncOID != null) ? (FHashFuncOID.Length - 0) : (System.Int32) (0)) : SBConstants.__Global.GetOIDByHashAlgorithm(__self.GetUsedHashFunction());
			return __tmp__result;
		}

		/// <summary>
		/// Never returns null: throws 88105 when the provider is not a PKCS#11 provider or has no
		/// module.
		/// </summary>
		protected internal TElPKCS11Module GetModule()
		{
			TElPKCS11Module __tmp__result = null;
			if ((this.FProvider is TElPKCS11CryptoProvider) && (((TElPKCS11CryptoProvider) FProvider).FModule != null))
			{
				__tmp__result = ((TElPKCS11CryptoProvider) FProvider).FModule;
			}
			
			if (__tmp__result == null)
			{
				throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
			}
			
			return __tmp__result;
		}

		/// <summary>
		/// Linear search of the module's sessions for FSessionHandle; the first match is returned,
		/// and 88104 is thrown when none matches.
		/// </summary>
		protected internal TElPKCS11SessionInfo GetSession()
		{
			TElPKCS11CryptoContext __self = this;
			TElPKCS11Module Module;
			System.Int32 i = 0;
			TElPKCS11SessionInfo __tmp__result = null;
			Module = __self.GetModule();
			for (int i1 = 0; i1 <= Module.SessionCount - 1; i1++)
			{
				i = i1;
				if (Module[i].Handle == FSessionHandle)
				{
					__tmp__result = Module[i];
					break;
				}
				
			}
			
			if (__tmp__result == null)
			{
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			
			return __tmp__result;
		}
		
		/// <summary>
		/// Fields are set before Init because Init and PrepareOperation read them; the session
		/// handle stored here is refreshed by Init after AcquireSession.
		/// </summary>
		public TElPKCS11CryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation , TElCustomCryptoProvider Prov , TElCPParameters Params) : base()
		{
			TElPKCS11CryptoContext __self = this;
			FKey = Key;
			FAlgorithm = Algorithm;
			FOperation = Operation;
			FProvider = Prov;
			FSessionHandle = ((TElPKCS11CryptoProvider) Prov).FSessionHandle;
			FMode = Mode;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = 0;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			FMechanism = null;
			__self.Init(Params);
		}

		public TElPKCS11CryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBPKCS11CryptoContextOperation Operation , TElCustomCryptoProvider Prov , TElCPParameters Params) : base()
		{
			TElPKCS11CryptoContext __self = this;
			Int32 Alg;
			// The algorithm is resolved from the OID before any field is set, so the rest follows
			// the same path as the other constructor.
			Alg = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			FKey = Key;
			FAlgorithm = Alg;
			FOperation = Operation;
			FProvider = Prov;
			FSessionHandle = ((TElPKCS11CryptoProvider) Prov).FSessionHandle;
			FMode = Mode;
			FUseAlgorithmPrefix = true;
			FActualKeyHandle = 0;
			FReleaseKeyHandle = false;
			FReleaseKeyObject = false;
			FOperationDone = false;
			FOperationResult = -1;
			FSpecSignMechanism = -1;
			FMechanism = null;
			__self.Init(Params);
		}

		public override void Destroy()
		{
			TElPKCS11CryptoContext __self = this;
			// The temporary key is removed while the session is still held; the finally block
			// releases the session even if a cleanup step throws.
			try
			{
				if (FReleaseKeyHandle)
				{
					// GetSession throws 88104 if the session is no longer listed by the module.
					__self.GetSession().RemoveObjectByHandle(FActualKeyHandle);
				}
				
				if (FReleaseKeyObject && (FKey != null))
				{
					FKey.CryptoProvider.ReleaseKey(ref FKey);
				}
				
				if ((FHashContext != null) && (FHashContext.CryptoProvider != null))
				{
					FHashContext.CryptoProvider.ReleaseCryptoContext(ref FHashContext);
				}
				
				if (FMechanismParameterPin.IsAllocated)
				{
					FMechanismParameterPin.Free();
				}
				
				if (FMechanism != null)
				{
					
					{
						// FreeAndNil takes an object reference, so the mechanism goes through a
						// temporary and the result is written back into FMechanism.
						object __tempObject = FMechanism;
						try
						{
							SBUtils.__Global.FreeAndNil(ref __tempObject);
						}
						finally
						{
							FMechanism = (SBPKCS11Common.SB_CK_MECHANISM) (System.Object) __tempObject;
						}
					}
				}
				
			}
			finally
			{
				((TElPKCS11CryptoProvider) FProvider).ReleaseSession();
			}
			base.Destroy();
		}

		public override Int64 EstimateOutputSize(Int64 InSize)
		{
			// Key bytes plus one, whatever InSize is. For example, a 2048-bit key gives 2048 >> 3
			// = 256, plus 1 = 257; with no key the result is 1.
			Int64 __tmp__result = (GetKeySize() >> 3) + 1;
			return __tmp__result;
		}

		public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
		{
			throw new  EElPKCS11CryptoProviderError(88093, "Cannot clone a context");
		}

		/// <summary>
		/// Unknown property IDs return Default unchanged.
		/// </summary>
		public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
		{
			byte[] __tmp__result;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
			{
				__tmp__result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
			}
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
				{
					__tmp__result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
				}
				else
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
					{
						__tmp__result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
						{
							__tmp__result = SBUtils.__Global.CloneArray(FHashFuncOID);
						}
						else
						{
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
							{
								// OAEP is checked before PSS, and PKCS#1 is reported when neither
								// flag is set.
								if (FUseOAEP)
								{
									__tmp__result = __Global.SB_ALGSCHEME_OAEP;
								}
								else
								{
									if (FUsePSS)
									{
										__tmp__result = __Global.SB_ALGSCHEME_PSS;
									}
									else
									{
										__tmp__result = __Global.SB_ALGSCHEME_PKCS1;
									}
									
								}
								
							}
							else
							{
								__tmp__result = Default;
							}
							
						}
						
					}
					
				}
				
			}
			
			return __tmp__result;
		}

		/// <summary>
		/// Unknown property IDs are ignored; setting a property after construction does not rerun
		/// PrepareOperation.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
			{
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
			}
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
				{
					FInputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
				}
				else
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
					{
						FHashFuncOID = SBUtils.__Global.CloneArray(Value);
					}
					else
					{
						if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
						{
							FUseAlgorithmPrefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
						}
						else
						{
							if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
							{
								// Each accepted scheme sets both flags, so at most one of OAEP and
								// PSS is ever true; any other value throws 88083.
								if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS1))
								{
									FUseOAEP = false;
									FUsePSS = false;
								}
								else
								{
									if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_OAEP))
									{
										FUseOAEP = true;
										FUsePSS = false;
									}
									else
									{
										if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PSS))
										{
											FUseOAEP = false;
											FUsePSS = true;
										}
										else
										{
											throw new EElPKCS11CryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
										}
										
									}
									
								}
								
							}
							
						}
						
					}
					
				}
				
			}
			
		}

		/// <summary>
		/// Throws 88104 if the provider's module has no session with FSessionHandle; otherwise it
		/// resets both outputs to null before searching.
		/// </summary>
		public void GetAlgorithmInfosForProvider(int Algorithm, int HashAlgorithm, ref TElPKCS11AlgorithmInfo GeneralAlgInfo, ref TElPKCS11AlgorithmInfo SpecificAlgInfo)
		{
			int i, Index;
			TElPKCS11SessionInfo SessionInfo = ((TElPKCS11CryptoProvider) FProvider).FModule.GetSessionByHandle(FSessionHandle);
			if (SessionInfo == null)
			{
				throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");
			}
			
			GeneralAlgInfo = null;
			SpecificAlgInfo = null;
			// The general entry is kept only if its mechanism number appears in the slot's list of
			// supported mechanisms.
			Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().Find(Algorithm, 0, 4, true);
			if (Index >= 0)
			{
				i=0;
				while ((i <= SessionInfo.Slot.SupportedPKCS11MechanismCount - 1))
				{
					if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].Mechanism == SessionInfo.Slot.get_SupportedPKCS11Mechanisms(i))
					{
						GeneralAlgInfo= SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
						break;
					}
					
					i++;
				}
				
			}
			
			// The combined entry is looked up from Algorithm together with the context's
			// FHashAlgorithm and is kept under the same slot-support check.
			Index = SBPKCS11Base.__Global.PKCS11AlgorithmConverter().FindSignatureAlgorithmInfo(Algorithm, FHashAlgorithm);
			if (Index >= 0)
			{
				for (i=0; i <= SessionInfo.Slot.SupportedPKCS11MechanismCount - 1; i++)
				{
					if (SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index].Mechanism == SessionInfo.Slot.get_SupportedPKCS11Mechanisms(i))
					{
						SpecificAlgInfo= SBPKCS11Base.__Global.PKCS11AlgorithmConverter()[Index];
						break;
					}
					
				}
				
			}
			
		}
	}
}
