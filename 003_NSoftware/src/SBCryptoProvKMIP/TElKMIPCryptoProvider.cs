/*
 * Adapts a KMIP key-management server to the generic external crypto provider interface, so that
 * keys, objects and operations created here are carried out through a TElKMIPSession rather than
 * computed locally. Each Init method first asks IsOperationSupported, which combines the option
 * switches with the object types and operations the server reports. It then builds a
 * TElKMIPCryptoContext and, for symmetric, signing and hashing contexts, gets a correlation value
 * from the session. Update calls either stream data to the session at once or append it to the
 * context's spool, and the Final calls send the spool or close the server operation, caching the
 * answer in the context. Keys, objects and contexts are tracked in lists under one shared lock
 * when Options.StoreKeys is set, while opened key containers are always tracked; Init must run
 * before any other member and Deinit releases all of it.
 */
namespace SBCryptoProvKMIP
{
	using System;

	using SBUtils;
	using SBKMIP;
	using SBKMIPCommon;
	using SBLDAPTypes;
	using SBAlgorithmIdentifier;
	using SBCRL;
	using SBRevocationCommon;
	using SBRDN;
	using SBSubjectPublicKeyInfo;
	using SBASN1;
	using SBAttributeCertificateBase;
	using SBASN1Tree;
	using SBPKCS8;
	using SBCryptoProv;
	using SBPublicKeyCrypto;
	using SBConstants;
	using SBRSA;
	using SBDH;
	using SBPEM;
	using SBX509;
	using SBPrivateKeyInfo;
	using SBTypes;
	using SBConvert;
	using SBPKCS5;
	using SBRandom;
	using SBMath;
	using SBX509Extensions;
	using SBStrUtils;
	using SBPKCS7Utils;
	using SBPKCS10;
	using SBAttributeCertificate;
	using SBCryptoProvUtils;
	using SBDecoder;
	using SBCertificateBuilder;
	using SBHTTPConsts;
	using SBECDH;
	using SBDSABase;
	using SBECDSABase;
	using SBDSA;
	using SBECDSA;
	using SBPGPKey;
	using SBDSS;
	using SBECDSS;
	using SBECIES;
	using SBECMQV;
	using SBDL;
	using SBDHMQV;
	using SBDHES;
	using SBECGOST3410;
	using SBECGOST3410Common;
	using SBGOST3410Common;
	using SBGOST28147;
	using SBGOSTECConv;
	using SBDigest;
	using SBPKCS12;
	using SBKernelMode;
	using SBSharedResource;
	using SBBitConverter;
	using SBCPHash;
	using SBLists;
	using SBCPHashInfo;
	using SBStringList;
	using SBPKCS7;

	/// <summary>
	/// Every key, object and context handed out here is built with this provider as its owner, and
	/// the Clone, Release and Delete methods act only on items that OwnsObject reports as belonging
	/// to this instance.
	/// </summary>
	public class TElKMIPCryptoProvider : TElExternalCryptoProvider
	{
		/// <summary>
		/// Keys from CreateKey and CloneKey, added only when Options.StoreKeys is set; ReleaseKey
		/// and DeleteKey remove entries, and ClearKeys drops the references without freeing the
		/// keys.
		/// </summary>
		private ArrayList FKeys;
		/// <summary>
		/// Containers from OpenKeyContainer, added whether or not StoreKeys is set; ClearContainers
		/// closes each one before the list is emptied.
		/// </summary>
		private ArrayList FContainers;
		/// <summary>
		/// Contexts from the Init methods, added only under StoreKeys, so ReleaseCryptoContext has
		/// to cope with contexts that were never listed.
		/// </summary>
		private ArrayList FContexts;
		/// <summary>
		/// Objects from CreateObject and CloneObject, kept under the same StoreKeys switch as keys.
		/// </summary>
		private ArrayList FObjects;
		/// <summary>
		/// Write lock taken around every change to the four lists. It is created in Init and freed
		/// near the end of Deinit, so none of the list methods can run outside that window.
		/// </summary>
		private TElSharedResource FLock;

		new public class MetaClass : TElExternalCryptoProvider.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass() { Instance = new MetaClass(); }
			protected MetaClass() : base() { }

			public override Type ActualType() { return typeof(TElKMIPCryptoProvider); }

			/// <summary>
			/// Passes this metaclass to the static overload, which registers Instance as the
			/// default provider class.
			/// </summary>
			public override void SetAsDefault()
			{
				TElKMIPCryptoProvider.SetAsDefault(this);
			}

			public override object @new()
			{
				return new TElKMIPCryptoProvider();
			}

			public override object @new(TElCustomCryptoProviderOptions Options)
			{
				return new TElKMIPCryptoProvider(Options);
			}

		};

		/// <summary>
		/// Only forgets the references; the keys themselves are neither freed nor destroyed on the
		/// server.
		/// </summary>
		private void ClearKeys()
		{
			FLock.WaitToWrite();
			try
			{
				FKeys.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// Closes every open container with null parameters before emptying the list, so
		/// server-side sessions held by containers end before the references are lost.
		/// </summary>
		private void ClearContainers()
		{
			FLock.WaitToWrite();
			try
			{
				int i;
				// The loop bound is Count-1 and is then raised by one. With 3 containers, stop
				// goes 2 then 3 and i runs 0, 1, 2; with none, stop is -1, the test i <= stop
				// fails and the body never runs.
				int stop = FContainers.Count-1;
				i = 0;
				if (i <= stop)
				{
					stop++;
					do
					{
						(FContainers[i] as TElKMIPCryptoKeyContainer).Close(null);

						i++;
					} while (i != stop);
				}
				FContainers.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		private void ClearContexts()
		{
			FLock.WaitToWrite();
			try
			{
				FContexts.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		private void ClearObjects()
		{
			FLock.WaitToWrite();
			try
			{
				FObjects.Clear();
			}
			finally
			{
				FLock.Done();
			}
		}

		/// <summary>
		/// All server traffic goes through this session, which holds host, port, credentials,
		/// encoder and protocol version as set by SetProviderProp; it is created in Init and its
		/// settings are copied by Clone.
		/// </summary>
		internal protected TElKMIPSession FKMIPSession;

		/// <summary>
		/// The base class builds options through this, so FOptions is a
		/// TElKMIPCryptoProviderOptions and the casts in IsAlgorithmSupported and
		/// IsOperationSupported find the KMIP switches.
		/// </summary>
		internal protected override TElCustomCryptoProviderOptions CreateOptions()
		{
			TElCustomCryptoProviderOptions result;
			result = new TElKMIPCryptoProviderOptions();
			return result;
		}

		/// <summary>
		/// Fallback target for algorithm queries this provider declines: the manager this provider
		/// was attached to if there is one, otherwise the global default manager.
		/// </summary>
		internal protected TElCustomCryptoProviderManager ReturnCryptoProviderManager()
		{
			TElCustomCryptoProviderManager result;
			if (FCryptoProviderManager != null)
			{
				result = FCryptoProviderManager;
			}
			else
			{
				result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
			}
			return result;
		}

		#region Abstract methods

		/// <summary>
		/// Allocates all mutable state; the lists, the lock and the session are null until this
		/// runs.
		/// </summary>
		public override void Init()
		{
			FLock = new TElSharedResource();
			FKeys = new ArrayList();
			FContainers = new ArrayList();
			FContexts = new ArrayList();
			FObjects = new ArrayList();
			FKMIPSession = new TElKMIPSession();
		}

		/// <summary>
		/// The lists are cleared while FLock still exists, because each Clear method takes it; the
		/// lock is freed only after that, and the session goes last.
		/// </summary>
		public override void Deinit()
		{
			var provider = this;
			{
				provider.ClearKeys();
				provider.ClearContainers();
				provider.ClearContexts();
				provider.ClearObjects();
				// FreeAndNil takes a ref object, so each field passes through a temporary and is
				// written back, leaving the field null afterwards.
				Object keysObj = FKeys;
				SBUtils.__Global.FreeAndNil(ref keysObj);
				FKeys = (ArrayList)keysObj;
				Object containersObj = FContainers;
				SBUtils.__Global.FreeAndNil(ref containersObj);
				FContainers = (ArrayList)containersObj;
				Object contextsObj = FContexts;
				SBUtils.__Global.FreeAndNil(ref contextsObj);
				FContexts = (ArrayList)contextsObj;
				Object objectsObj = FObjects;
				SBUtils.__Global.FreeAndNil(ref objectsObj);
				FObjects = (ArrayList)objectsObj;
				Object lockObj = FLock;
				SBUtils.__Global.FreeAndNil(ref lockObj);
				FLock = (TElSharedResource)lockObj;
				Object sessionObj = FKMIPSession;
				SBUtils.__Global.FreeAndNil(ref sessionObj);
				FKMIPSession = (TElKMIPSession)sessionObj;
			}
		}

		public static void SetAsDefault()
		{
			TElKMIPCryptoProvider.SetAsDefault(TElKMIPCryptoProvider.MetaClass.Instance);
		}

		public static void SetAsDefault(TElCustomCryptoProvider.MetaClass ProviderClass)
		{
			ProviderClass.DoSetAsDefault(TElKMIPCryptoProvider.MetaClass.Instance);
		}

		/// <summary>
		/// The copy gets this provider's options and session settings but starts with empty key,
		/// object, context and container lists. Assign relies on the new provider's session already
		/// existing when its constructor returns.
		/// </summary>
		public override TElCustomCryptoProvider Clone()
		{
			var provider = this;
			{
				TElCustomCryptoProvider result;
				result = new TElKMIPCryptoProvider();
				result.Options.Assign(provider.Options);
				(result as TElKMIPCryptoProvider).FKMIPSession.Assign(FKMIPSession);
				return result;
			}
		}

		/// <summary>
		/// Decides in three steps: option switches for the algorithm's category, a mapping to a
		/// KMIP constant (the KMIP lookups return -1 when there is none), and, for all but hash
		/// algorithms, a server object type that matches. Example: a symmetric cipher with
		/// FUseForSymmetricKeyOperations on, a mapping other than -1 and a server list holding 2
		/// gives true; the same cipher with a null server list gives false. Mode is not used in the
		/// decision.
		/// </summary>
		public override bool IsAlgorithmSupported(int Algorithm, int Mode)
		{
			bool result;
			int i;
			TElKMIPCryptoProviderOptions Options;
			int[] ServerObjects;

			// Normalising first lets aliases of one algorithm reach the same category tests and
			// KMIP lookups.
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			Options = FOptions as TElKMIPCryptoProviderOptions;
			// A category switched off in the options refuses even algorithms the server could
			// handle; MAC algorithms fall under the hashing switch, not the symmetric one.
			if (((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !Options.FUseForSymmetricKeyOperations) || ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !Options.FUseForHashingOperations) || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !Options.FUseForPublicKeyOperations)))

			{
				result = false;
				return result;
			}

			// The branches are tried in this order, so an algorithm that counts as MAC is mapped
			// through the HMAC lookup and never reaches the symmetric branch.
			if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
			{
				result = !(SBKMIPCommon.__Global.KMIPHMACAlgorithm(Algorithm) == -1);
			}
			else
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
			{
				result = !(SBKMIPCommon.__Global.KMIPSymmetricKeyAlgorithm(Algorithm) == -1);
			}
			else
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
			{
				result = !(SBKMIPCommon.__Global.KMIPPublicKeyAlgorithm(Algorithm) == -1);
			}
			else
			if (SBConstants.__Global.IsHashAlgorithm(Algorithm))
			{
				result = !(SBKMIPCommon.__Global.KMIPHashAlgorithm(Algorithm) == -1);
			}
			else
				result = false;

			// Hash algorithms are accepted on the mapping alone; every other category also needs
			// the server's list of object types.
			if (result && !SBConstants.__Global.IsHashAlgorithm(Algorithm))
			{
				result = false;

				// Options.AlwaysCheckServer is handed to the session's lookup. A null answer
				// leaves result false for every category below.
				ServerObjects = FKMIPSession.ReadSupportedObjects(Options.AlwaysCheckServer);
				// The required object type values are 2 for symmetric algorithms, 3 or 4 for
				// public-key algorithms and 8 for MAC algorithms, compared as they stand.
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				{
					if (ServerObjects != null)
					{
						for (i = 0; i < ServerObjects.Length; i++)
						{
							if (ServerObjects[i] == 2)
							{
								result = true;
								break;
							}
						}
					}
				}
				else
				if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				{
					if (ServerObjects != null)
					{
						for (i = 0; i < ServerObjects.Length; i++)
						{
							if (ServerObjects[i] == 3 || ServerObjects[i] == 4)
							{
								result = true;
								break;
							}
						}
					}
				}
				else
				if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
				{
					if (ServerObjects != null)
					{
						for (i = 0; i < ServerObjects.Length; i++)
						{
							if (ServerObjects[i] == 8)
							{
								result = true;
								break;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Maps the OID with the second argument true and reuses the integer overload; AlgParams is
		/// not read.
		/// </summary>
		public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
		{
			bool result;
			result = IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
			return result;
		}

		/// <summary>
		/// First works out whether the options forbid the request, then checks the operation code
		/// against the server's operation list and the key's kind. EncryptInit passes 1,
		/// DecryptInit 2, SignInit 4, VerifyInit 6 and HashInit 7. Example: operation 1 with a
		/// symmetric algorithm, the symmetric switch on, 31 in the server list and a
		/// TElKMIPCryptoKey whose IsSecret is true gives true; the same call with a key of another
		/// class gives false.
		/// </summary>
		public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			bool result;
			int i;
			TElKMIPCryptoProviderOptions Options;
			int[] ServerOperations;

			Options = FOptions as TElKMIPCryptoProviderOptions;
			// Here result means "refuse": a disabled category refuses outright, and a public-key
			// algorithm with operation 1, 5 or 6 also refuses when FUseForNonPrivateOperations is
			// off.
			if (((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !Options.FUseForSymmetricKeyOperations) || ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !Options.FUseForHashingOperations) || (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !Options.FUseForPublicKeyOperations)))

			{
				result = true;
			}
			else
			{
				if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && (Operation == 1 || Operation == 5 || Operation == 6))
				{
					result = !Options.FUseForNonPrivateOperations;
				}
				else
					result = false;
			}

			if (result)
			{
				result = false;
				return result;
			}
			// Codes 12 and 11 are accepted without asking the server and 9 is always refused; only
			// the final non-null key test still applies to them.
			if (Operation == 12 || Operation == 11)
			{
				result = true;
			}
			else
			if (Operation == 9)
				result = false;
			else
			{
				result = false;

				// Same AlwaysCheckServer pass-through as in IsAlgorithmSupported; a null list
				// means no operation beyond 11 and 12 is supported.
				ServerOperations = FKMIPSession.ReadSupportedOperations(Options.AlwaysCheckServer);
				if (ServerOperations != null)
				{
					for (i = 0; i < ServerOperations.Length; i++)
					{
						// Pairs each caller code with the server code it needs; code 8 needs
						// server code 1 for symmetric or MAC algorithms and 2 for public-key ones,
						// and codes 3 and 4 share one server code, as do 5 and 6.
						if ((Operation == 1 && ServerOperations[i] == 31) ||
							(Operation == 2 && ServerOperations[i] == 32) ||
							((Operation == 3 || Operation == 4) && ServerOperations[i] == 33) ||
							((Operation == 5 || Operation == 6) && ServerOperations[i] == 34) ||
							(Operation == 7 && ServerOperations[i] == 39) ||
							(Operation == 8 && (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && ServerOperations[i] == 1) ||
							(Operation == 8 && SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && ServerOperations[i] == 2) ||
							(Operation == 10 && ServerOperations[i] == 37))
						{
							result = true;
							break;
						}
					}
				}

				// After the server agrees, the key must suit the operation. Encryption takes a
				// secret key for symmetric algorithms, or a public key only when Algorithm is
				// 29697; codes 2, 3 and 4 need a secret key and 5 and 6 a public one. Code 7 needs
				// a secret key only for MAC algorithms, and codes 8 and 10 add no key test.
				if (result)
				{
					if (Operation == 1)
					{
						result = Key is TElKMIPCryptoKey && ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && (Key as TElKMIPCryptoKey).IsSecret) || (Algorithm == 29697 && (Key as TElKMIPCryptoKey).IsPublic));
					}
					else
					if (Operation == 2)
					{
						result = Key is TElKMIPCryptoKey && (Key as TElKMIPCryptoKey).IsSecret;
					}
					else
					if (Operation == 3 || Operation == 4)
					{
						result = Key is TElKMIPCryptoKey && (Key as TElKMIPCryptoKey).IsSecret;
					}
					else
					if (Operation == 5 || Operation == 6)
					{
						result = Key is TElKMIPCryptoKey && (Key as TElKMIPCryptoKey).IsPublic;
					}
					else
					if (Operation == 7 && SBConstants.__Global.IsMACAlgorithm(Algorithm))
					{
						result = Key is TElKMIPCryptoKey && (Key as TElKMIPCryptoKey).IsSecret;
					}
				}
			}
			// A null key passes this test, but any non-null key must belong to this provider's key
			// class.
			result = result && ((Key != null) ? Key is TElKMIPCryptoKey : true);
			return result;
		}

		/// <summary>
		/// Mode is not forwarded: the integer overload is always called with 0.
		/// </summary>
		public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
		{
			bool result;
			result = IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), 0, Key, Params);
			return result;
		}

		/// <summary>
		/// For algorithms this provider supports, answers default key size and block size from
		/// GetDefaultKeyAndBlockLengths, each encoded by GetBufferFromInteger, and gives an empty
		/// array for any other property. Unsupported algorithms are answered by the crypto provider
		/// manager. The support test can reach the server.
		/// </summary>
		public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
		{
			byte[] result;
			var provider = this;
			{
				int BlockSize;
				int KeySize;
				KeySize = 0;
				BlockSize = 0;
				if (IsAlgorithmSupported(Algorithm, Mode))
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
					{
						__Global.GetDefaultKeyAndBlockLengths(Algorithm, ref KeySize, ref BlockSize);
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(KeySize);
					}
					else
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
					{
						__Global.GetDefaultKeyAndBlockLengths(Algorithm, ref KeySize, ref BlockSize);
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger(BlockSize);
					}
					else
					{
						result = SBUtils.__Global.EmptyArray();
					}
				}
				else
				{
					result = provider.ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
				}
				return result;
			}
		}

		/// <summary>
		/// An OID that maps to 32767 raises 88081 here; any other value goes to the integer
		/// overload, which may still hand it to the manager.
		/// </summary>
		public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
		{
			byte[] result;
			int Algorithm;
			Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
			if (Algorithm != (int) 32767)
			{
				result = GetAlgorithmProperty(Algorithm, Mode, PropID);
			}
			else
			{
				throw (Exception) new EElCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return result;
		}

		/// <summary>
		/// Reports class 3 for anything IsAlgorithmSupported accepts with Mode 0, and otherwise
		/// returns the manager's answer.
		/// </summary>
		public override int GetAlgorithmClass(int Algorithm)
		{
			int result;
			var provider = this;
			{
				if (IsAlgorithmSupported(Algorithm, 0))
				{
					result = 3;
				}
				else
				{
					result = provider.ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
				}
				return result;
			}
		}

		/// <summary>
		/// Same rule as the integer overload, with the support test done on the OID.
		/// </summary>
		public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
		{
			int result;
			var provider = this;
			{
				if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
				{
					result = 3;
				}
				else
				{
					result = provider.ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
				}
				return result;
			}
		}

		/// <summary>
		/// Reads the matching session setting: strings come back UTF-8 encoded and numbers through
		/// GetBufferFromInteger. An unknown PropID raises 88082, and the Default argument is not
		/// read.
		/// </summary>
		public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_HOST))
			{
				result = SBStrUtils.__Global.StrToUTF8(FKMIPSession.ServerHost);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_PORT))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FKMIPSession.ServerPort);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_ENCODER_TYPE))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int) FKMIPSession.EncoderType );
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_TYPE))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int) FKMIPSession.TransportType );
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_MAJOR_PROTOCOL_VERSION))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FKMIPSession.MajorProtocolVersion);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_MINOR_PROTOCOL_VERSION))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FKMIPSession.MinorProtocolVersion);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_USERNAME))
			{
				result = SBStrUtils.__Global.StrToUTF8(FKMIPSession.UserName);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_PASSWORD))
			{
				result = SBStrUtils.__Global.StrToUTF8(FKMIPSession.Password);
			}
			else
			{	
				throw (Exception) new EElKMIPCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
			}
			return result;
		}

		/// <summary>
		/// Mirror of GetProviderProp: UTF-8 values become strings and integer buffers are read with
		/// 0 as the fallback. An unknown PropID raises 88082.
		/// </summary>
		public override void SetProviderProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_HOST))
			{
				FKMIPSession.ServerHost = SBStrUtils.__Global.UTF8ToStr(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_PORT))
			{
				FKMIPSession.ServerPort = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_ENCODER_TYPE))
			{
				// Example: a buffer encoding 1 selects XML and 2 selects JSON; 0, 7 or any other
				// number selects TTLV.
				switch (SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0))
				{
					case 1:
						FKMIPSession.EncoderType = TSBKMIPCryptoEncoderType.kcetXML;
						break;
					case 2:
						FKMIPSession.EncoderType = TSBKMIPCryptoEncoderType.kcetJSON;
						break;
					default:
						FKMIPSession.EncoderType = TSBKMIPCryptoEncoderType.kcetTTLV;
						break;
				}
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_TRANSPORT_TYPE))
			{
				// Value is not read for this property; the transport is always set to kcttHTTP.
				FKMIPSession.TransportType = TSBKMIPCryptoTransportType.kcttHTTP;
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_MAJOR_PROTOCOL_VERSION))
			{
				FKMIPSession.MajorProtocolVersion = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_MINOR_PROTOCOL_VERSION))
			{
				FKMIPSession.MinorProtocolVersion = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_USERNAME))
			{
				FKMIPSession.UserName = SBStrUtils.__Global.UTF8ToStr(Value);
			}
			else
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_PASSWORD))
			{
				FKMIPSession.Password = SBStrUtils.__Global.UTF8ToStr(Value);
			}
			else
			{	
				throw (Exception) new EElKMIPCryptoProviderError(88082, "Unsupported property ({0})", SBUtils.__Global.BinaryToString(PropID));
			}
		}

		/// <summary>
		/// Returns the shared instance from the module-level KMIPCryptoProvider function rather
		/// than this object.
		/// </summary>
		public override TElCustomCryptoProvider GetDefaultInstance()
		{
			TElCustomCryptoProvider result;
			result = __Global.KMIPCryptoProvider();
			return result;
		}

		/// <summary>
		/// Only builds a local key bound to this provider and records the normalised algorithm;
		/// nothing is created on the server here, and Params is not used. The support check may
		/// query the server, and an unsupported algorithm raises 88081.
		/// </summary>
		public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null)
		{
			TElCustomCryptoKey result;
			Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
			if (IsAlgorithmSupported(Algorithm, Mode))
			{
				result = new TElKMIPCryptoKey(this);
				(result as TElKMIPCryptoKey).FAlgorithm = Algorithm;

				{
					if (FOptions.StoreKeys)
					{
						FLock.WaitToWrite();
						try
						{
							FKeys.Add(result);
						}
						finally
						{
							FLock.Done();
						}
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88081, Algorithm,  "Unsupported algorithm ({0})", Algorithm);
			}
			return result;
		}

		/// <summary>
		/// Support is checked with GetAlgorithmByOID(..., true), but the stored algorithm comes
		/// from GetAlgorithmByOID(..., false).
		/// </summary>
		public override TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
		{

			TElCustomCryptoKey result;
			if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
			{

				result = new TElKMIPCryptoKey(this);
				(result as TElKMIPCryptoKey).FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);

				{
					if (FOptions.StoreKeys)
					{
						FLock.WaitToWrite();
						try
						{
							FKeys.Add(result);
						}
						finally
						{
							FLock.Done();
						}
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88081,  "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			}
			return result;
		}

		/// <summary>
		/// Keys from another provider are rejected with 88070. The clone is listed only if it is
		/// not there yet, so a Clone that returns an already listed object does not appear twice.
		/// </summary>
		public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
		{
			if (!OwnsObject(Key))
			{
				throw (Exception) new EElKMIPCryptoProviderError(88070, "Invalid key material");
			}

			TElCustomCryptoKey result = Key.Clone(null);

			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FKeys.IndexOf(result) < 0)
					{
						FKeys.Add(result);
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			return result;
		}

		/// <summary>
		/// Frees the local key object and removes it from FKeys, but does not call DestroyKey, so
		/// the server-side object is left alone; DeleteKey is the path that destroys it. Keys this
		/// provider does not own are left untouched.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			int i;

			if (OwnsObject(Key))
			{
				FLock.WaitToWrite();
				try
				{
					i = FKeys.IndexOf(Key);
					if (i >= 0)
					{
						FKeys.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}

				Object keyObj = Key;
				SBUtils.__Global.FreeAndNil(ref keyObj);
				Key = (TElCustomCryptoKey)keyObj;
			}
		}

		/// <summary>
		/// The lock is released before DestroyKey runs, so the server request is made without
		/// holding FLock; the key is then freed and the caller's reference set to null.
		/// </summary>
		public override void DeleteKey(ref TElCustomCryptoKey Key)
		{
			int i;

			if (OwnsObject(Key))
			{
				FLock.WaitToWrite();
				try
				{
					i = FKeys.IndexOf(Key);
					if (i >= 0)
					{
						FKeys.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				(Key as TElKMIPCryptoKey).DestroyKey();

				Object keyObj = Key;
				SBUtils.__Global.FreeAndNil(ref keyObj);
				Key = (TElCustomCryptoKey)keyObj;
			}
		}
		
		/// <summary>
		/// Key unwrapping is not offered by this provider; every call raises 88066.
		/// </summary>
		public override TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			throw (Exception) new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Creates a local object bound to this provider; it is listed under the same StoreKeys
		/// switch that governs keys.
		/// </summary>
		public override TElCustomCryptoObject CreateObject(TElCPParameters Params = null)
		{
			TElCustomCryptoObject result;
			result = new TElKMIPCryptoObject(this);

			{
				if (FOptions.StoreKeys)
				{
					FLock.WaitToWrite();
					try
					{
						FObjects.Add(result);
					}
					finally
					{
						FLock.Done();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Same ownership check and single-listing rule as CloneKey, applied to objects.
		/// </summary>
		public override TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj)
		{
			if (!OwnsObject(Obj))
			{
				throw (Exception) new EElKMIPCryptoProviderError(88070, "Invalid key material");
			}

			TElCustomCryptoObject result = Obj.Clone(null);

			if (FOptions.StoreKeys)
			{
				FLock.WaitToWrite();
				try
				{
					if (FObjects.IndexOf(result) < 0)
					{
						FObjects.Add(result);
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			return result;
		}

		/// <summary>
		/// Removes and frees the local object without calling DestroyObject, unlike DeleteObject.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			int i;

			if (OwnsObject(Obj))
			{
				FLock.WaitToWrite();
				try
				{
					i = FObjects.IndexOf(Obj);
					if (i >= 0)
					{
						FObjects.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}

				Object objectObj = Obj;
				SBUtils.__Global.FreeAndNil(ref objectObj);
				Obj = (TElCustomCryptoObject)objectObj;
			}
		}

		/// <summary>
		/// Unlists the object, asks it to destroy itself through DestroyObject, then frees it and
		/// nulls the caller's reference.
		/// </summary>
		public override void DeleteObject(ref TElCustomCryptoObject Obj)
		{
			int i;

			if (OwnsObject(Obj))
			{
				FLock.WaitToWrite();
				try
				{
					i = FObjects.IndexOf(Obj);
					if (i >= 0)
					{
						FObjects.RemoveAt(i);
					}
				}
				finally
				{
					FLock.Done();
				}
				(Obj as TElKMIPCryptoObject).DestroyObject();

				Object objectObj = Obj;
				SBUtils.__Global.FreeAndNil(ref objectObj);
				Obj = (TElCustomCryptoObject)objectObj;
			}
		}

		/// <summary>
		/// The context is listed before the server call, and FLock stays held across that call, so
		/// other list changes wait for the server. Only symmetric contexts call the session's
		/// EncryptInit; public-key contexts send nothing until EncryptFinal. A refused operation
		/// raises 88067.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			TElKMIPCryptoContext context;
			if (IsOperationSupported(1, Algorithm, Mode, Key, Params))
			{

				result = new TElKMIPCryptoContext(Algorithm, Mode, Key, TSBKMIPCryptoContextOperation.ccoEncrypt, this, Params);
				FLock.WaitToWrite();
				try
				{
					if (FOptions.StoreKeys)
					{
						FContexts.Add(result);
					}
					try
					{
						context = result as TElKMIPCryptoContext;
						if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
						{
							// The correlation value returned by the server is copied into the
							// context, and every later EncryptUpdate and EncryptFinal for this
							// context sends it back.
							context.FCorrelationValue = SBUtils.__Global.CloneArray(FKMIPSession.EncryptInit(context.FActualUniqueIdentifier, context.Mode, context.Padding, context.FNonce, context.FTagSize ));
						}
					}
					catch (Exception)
					{
						// On failure the half-built context is unlisted and freed before the
						// exception is rethrown, so the caller never receives it.
						ReleaseCryptoContext(ref result);
						throw;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88067,  "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// The OID is mapped with the second argument false, like the other Init overloads except
		/// HashInit.
		/// </summary>
		public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			result = EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Same flow as EncryptInit with operation 2; only symmetric contexts get a server
		/// correlation value at this point.
		/// </summary>
		public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			TElKMIPCryptoContext context;
			if (IsOperationSupported(2, Algorithm, Mode, Key, Params))
			{
				result = new TElKMIPCryptoContext(Algorithm, Mode, Key, TSBKMIPCryptoContextOperation.ccoDecrypt, this, Params);
				FLock.WaitToWrite();
				try
				{
					if (FOptions.StoreKeys)
					{
						FContexts.Add(result);
					}
					try
					{
						context = result as TElKMIPCryptoContext;
						if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
						{
							context.FCorrelationValue = SBUtils.__Global.CloneArray(FKMIPSession.DecryptInit(context.FActualUniqueIdentifier, context.Mode, context.Padding, context.FNonce, context.FTagSize ));
						}
					}
					catch (Exception)
					{
						ReleaseCryptoContext(ref result);
						throw;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88067,  "Unsupported operation");
			}
			return result;
		}

		public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			result = DecryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Mode, Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Attached signatures are not offered: after the support check, Detached false raises
		/// 88066. Every signing context calls the session's SignInit with the key identifier,
		/// algorithm and the context's hash algorithm.
		/// </summary>
		public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			TElKMIPCryptoContext context;
			if (IsOperationSupported(4, Algorithm, 0, Key, Params))
			{
				if (!Detached)
				{
					throw (Exception) new EElKMIPCryptoProviderError(88066, "Feature not available");
				}

				result = new TElKMIPCryptoContext(Algorithm, 0, Key, TSBKMIPCryptoContextOperation.ccoSignDetached, this, Params);
				FLock.WaitToWrite();
				try
				{
					if (FOptions.StoreKeys)
					{
						FContexts.Add(result);
					}
					try
					{
						context = result as TElKMIPCryptoContext;
						context.FCorrelationValue = SBUtils.__Global.CloneArray(FKMIPSession.SignInit(context.FActualUniqueIdentifier, context.Algorithm, context.FHashAlgorithm));
					}
					catch (Exception)
					{
						ReleaseCryptoContext(ref result);
						throw;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88067,  "Unsupported operation");
			}
			return result;
		}

		public override TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			result = SignInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, Detached, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// No server call is made here; the signature slice is copied into the context and the
		/// whole check happens in VerifyFinal. The lock is taken only when the context is to be
		/// listed.
		/// </summary>
		public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			if (IsOperationSupported(6, Algorithm, 0, Key, Params))
			{

				result = new TElKMIPCryptoContext(Algorithm, 0, Key, TSBKMIPCryptoContextOperation.ccoVerifyDetached, this, Params);
				(result as TElKMIPCryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer,  SigStartIndex, SigSize);

				{
					if (FOptions.StoreKeys)
					{
						FLock.WaitToWrite();
						try
						{
							FContexts.Add(result);
						}
						finally
						{
							FLock.Done();
						}
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88067,  "Unsupported operation");
			}
			return result;
		}

		public override TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			result = VerifyInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, false), Key, SigBuffer,  SigStartIndex, SigSize, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// A null OutBuffer is treated as a size query and answered with OutSize 1. Otherwise no
		/// output is produced here (OutSize 0), because ciphertext appears only in EncryptFinal.
		/// Symmetric data goes to the server at once, while public-key data is appended to FSpool.
		/// </summary>
		public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				int dataLen;
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if (OutBuffer != null)
				{
					if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
					{
						byte[] encoded;
						encoded = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
						FKMIPSession.EncryptUpdate(context.FActualUniqueIdentifier, encoded, context.FCorrelationValue );
					}
					else
					if (context.FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
					{
						// Example: a spool of 10 bytes and InSize 6 grows the spool to 16 bytes,
						// and the new data is copied in at offset 10.
						dataLen = ((context.FSpool != null) ? context.FSpool.Length  : 0);
						SBUtils.__Global.SetLength(ref context.FSpool, dataLen + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, context.FSpool, dataLen, InSize);
					}
					OutSize = 0;
				}
				else
				{
					OutSize = 1;
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
		}

		/// <summary>
		/// Same rules as EncryptUpdate: symmetric data is streamed with the correlation value,
		/// public-key data is spooled for DecryptFinal, and OutSize is 0, or 1 for a size query.
		/// </summary>
		public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				int dataLen;
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if (OutBuffer != null)
				{
					if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
					{
						byte[] decoded;
						decoded = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
						FKMIPSession.DecryptUpdate(context.FActualUniqueIdentifier, decoded, context.FCorrelationValue );
					}
					else
					if (context.FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
					{
						dataLen = ((context.FSpool != null) ? context.FSpool.Length  : 0);
						SBUtils.__Global.SetLength(ref context.FSpool, dataLen + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, context.FSpool, dataLen, InSize);
					}
					OutSize = 0;
				}
				else
				{
					OutSize = 1;
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
		}

		/// <summary>
		/// Only public-key contexts are handled; each chunk is sent to the server at once with the
		/// correlation value from SignInit. Contexts of other types return without touching
		/// OutSize.
		/// </summary>
		public override void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if ((Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
				{
					if (OutBuffer != null)
					{
						byte[] data;
						data = SBUtils.__Global.CloneArray(InBuffer, InStartIndex, InSize);
						FKMIPSession.SignUpdate(context.FActualUniqueIdentifier, data, context.FCorrelationValue );
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
		}

		/// <summary>
		/// Verification data is only spooled locally; the server sees the whole message and the
		/// signature together in VerifyFinal.
		/// </summary>
		public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				if ((Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
				{
					if (OutBuffer != null)
					{
						int dataLen;
						TElKMIPCryptoContext context;
						context = Context as TElKMIPCryptoContext;
						dataLen = ((context.FSpool != null) ? context.FSpool.Length  : 0);
						SBUtils.__Global.SetLength(ref context.FSpool, dataLen + InSize);
						SBUtils.__Global.SBMove(InBuffer, InStartIndex, context.FSpool, dataLen, InSize);
						OutSize = 0;
					}
					else
					{
						OutSize = 1;
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}

		}

		/// <summary>
		/// The first call with no cached FData fetches the result: EncryptFinal for symmetric
		/// contexts, one Encrypt of the whole spool for public-key contexts. Later calls reuse the
		/// cache. Example: for a 256-byte result, a call with Buffer null sets Size 256, a call
		/// with Size 300 copies 256 bytes and sets Size 256, and a call with Size 100 raises 88080.
		/// </summary>
		public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				int size;
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if (((context.FData != null) ? context.FData.Length  : 0) == 0)
				{
					if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
					{
						context.FData = SBUtils.__Global.CloneArray(FKMIPSession.EncryptFinal(context.FActualUniqueIdentifier, context.FCorrelationValue ));
					}
					else
					if (context.FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
					{
						context.FData = SBUtils.__Global.CloneArray(FKMIPSession.Encrypt(context.FActualUniqueIdentifier, context.FSpool ));
					}
				}
				size = ((context.FData != null) ? context.FData.Length  : 0);
				if (Buffer == null)
				{
					// An empty result is still reported as size 1 on a query; because an empty
					// FData counts as not fetched, the next call asks the server again.
					Size = size;
					if (Size == 0)
					{
						Size = 1;
					}
				}
				else
				{
					if (Size < size)
					{
						throw (Exception) new EElKMIPCryptoProviderError(88080, "Buffer too small");
					}
					Size = size;
					SBUtils.__Global.SBMove(context.FData, 0, Buffer, StartIndex, Size);
				}
			}
		}

		/// <summary>
		/// Same caching and size rules as EncryptFinal, using DecryptFinal for symmetric contexts
		/// and a single Decrypt of the spool for public-key ones.
		/// </summary>
		public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				int size;
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if (((context.FData != null) ? context.FData.Length  : 0) == 0)
				{
					if (context.FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
					{
						context.FData = SBUtils.__Global.CloneArray(FKMIPSession.DecryptFinal(context.FActualUniqueIdentifier, context.FCorrelationValue ));
					}
					else
					if (context.FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
					{
						context.FData = SBUtils.__Global.CloneArray(FKMIPSession.Decrypt(context.FActualUniqueIdentifier, context.FSpool ));
					}
				}
				size = ((context.FData != null) ? context.FData.Length  : 0);
				if (Buffer == null)
				{
					Size = size;
					if (Size == 0)
					{
						Size = 1;
					}
				}
				else
				{
					if (Size < size)
					{
						throw (Exception) new EElKMIPCryptoProviderError(88080, "Buffer too small");
					}
					Size = size;
					SBUtils.__Global.SBMove(context.FData, 0, Buffer, StartIndex, Size);
				}
			}
		}

		/// <summary>
		/// Same caching and size rules as EncryptFinal for public-key contexts, whose signature
		/// comes from the session's SignFinal; other context types return without changing Buffer
		/// or Size.
		/// </summary>
		public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				if ((Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
				{
					int size;
					TElKMIPCryptoContext context;
					context = Context as TElKMIPCryptoContext;
					if (((context.FData != null) ? context.FData.Length  : 0) == 0)
					{
						context.FData = SBUtils.__Global.CloneArray(FKMIPSession.SignFinal(context.FActualUniqueIdentifier, context.FCorrelationValue ));
					}
					size = ((context.FData != null) ? context.FData.Length  : 0);
					if (Buffer == null)
					{
						Size = size;
						if (Size == 0)
						{
							Size = 1;
						}
					}
					else
					{
						if (Size < size)
						{
							throw (Exception) new EElKMIPCryptoProviderError(88080, "Buffer too small");
						}
						Size = size;
						SBUtils.__Global.SBMove(context.FData, 0, Buffer, StartIndex, Size);
					}
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
		}

		/// <summary>
		/// Sends the spooled data and stored signature in one Verify call and returns the session's
		/// result code. FOperationDone caches that code, so repeated calls do not repeat the
		/// request. Buffer and Size are not used.
		/// </summary>
		public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			int result;
			TElKMIPCryptoContext context;
			if (Context is TElKMIPCryptoContext)
			{
				context = Context as TElKMIPCryptoContext;
				if (context.FOperationDone)
				{
					result = context.FOperationResult;
				}
				else
				if (context.FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
				{
					result = FKMIPSession.Verify(context.FActualUniqueIdentifier, context.Algorithm, context.FHashAlgorithm, context.FSpool, context.FSignature );
					context.FOperationDone = true;
					context.FOperationResult = result;
				}
				else
				{
					throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
			return result;
		}

		/// <summary>
		/// Uses operation 7, which requires a secret key only for MAC algorithms. The session's
		/// HashInit returns the correlation value used by HashUpdate and HashFinal, with failure
		/// handled as in EncryptInit.
		/// </summary>
		public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			TElKMIPCryptoContext context;
			if (IsOperationSupported(7, Algorithm, 0, Key, Params))
			{
				result = new TElKMIPCryptoContext(Algorithm, 0, Key,  TSBKMIPCryptoContextOperation.ccoHash, this, Params);
				FLock.WaitToWrite();
				try
				{
					if (FOptions.StoreKeys)
					{
						FContexts.Add(result);
					}
					try
					{
						context = result as TElKMIPCryptoContext;
						context.FCorrelationValue = SBUtils.__Global.CloneArray(FKMIPSession.HashInit(context.FActualUniqueIdentifier, context.Algorithm));
					}
					catch (Exception)
					{
						ReleaseCryptoContext(ref result);
						throw;
					}
				}
				finally
				{
					FLock.Done();
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88067,  "Unsupported operation");
			}
			return result;
		}

		/// <summary>
		/// The OID goes through GetHashAlgorithmByOID rather than GetAlgorithmByOID, unlike the
		/// other Init overloads.
		/// </summary>
		public override TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			TElCustomCryptoContext result;
			result = HashInit(SBConstants.__Global.GetHashAlgorithmByOID(AlgOID), Key, Params, ProgressFunc, ProgressData);
			return result;
		}

		/// <summary>
		/// Both hash and HMAC contexts stream each chunk to the server at once; any other context
		/// type raises 88074.
		/// </summary>
		public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			if (Context is TElKMIPCryptoContext)
			{
				TElKMIPCryptoContext context;
				context = Context as TElKMIPCryptoContext;
				if (((Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctHash || (Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctHMAC))
				{
					byte[] data;
					data = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
					FKMIPSession.HashUpdate(context.FActualUniqueIdentifier, context.Algorithm, data, context.FCorrelationValue);
				}
				else
				{
					throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
		}

		/// <summary>
		/// Unlike the cipher and sign Finals, the digest is not cached in the context, so each call
		/// makes a new server request.
		/// </summary>
		public override byte[] HashFinal(TElCustomCryptoContext Context, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] result;
			TElKMIPCryptoContext context;
			if (Context is TElKMIPCryptoContext)
			{
				context = Context as TElKMIPCryptoContext;
				if ((Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctHash || (Context as TElKMIPCryptoContext).FContextType == TSBKMIPCryptoContextType.cctHMAC)
				{
					result = FKMIPSession.HashFinal(context.FActualUniqueIdentifier, context.Algorithm, context.FCorrelationValue);
				}
				else
				{
					throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
				}
			}
			else
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}
			return result;
		}

		/// <summary>
		/// Only contexts of this class created by this very provider are accepted; others raise
		/// 88074. The context is removed from FContexts if it was listed (it is absent when
		/// StoreKeys was off), then freed, and the caller's reference becomes null.
		/// </summary>
		public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
		{
			int i;
			if (!((Context is TElKMIPCryptoContext) && Object.ReferenceEquals(Context.CryptoProvider, this)))
			{
				throw (Exception) new EElKMIPCryptoProviderError(88074,  "Invalid context");
			}

			FLock.WaitToWrite();
			try
			{
				i = FContexts.IndexOf(Context);
				if (i >= 0)
				{
					FContexts.RemoveAt(i);
				}
			}
			finally
			{
				FLock.Done();
			}

			Object contextObj = Context;
			SBUtils.__Global.FreeAndNil(ref contextObj);
			Context = (TElCustomCryptoContext)contextObj;
		}

		/// <summary>
		/// Containers cannot be created here; every call raises 88066.
		/// </summary>
		public override TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			throw (Exception) new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Only the one unnamed container is known: a non-empty ID raises 88114, and access modes
		/// other than default or instant raise 88115. If Open fails, the container is freed before
		/// the exception is rethrown. A successful container is listed whatever StoreKeys says, so
		/// Deinit can close it.
		/// </summary>
		public override TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			TElCustomCryptoKeyContainer result;
			if (((ID != null) ? ID.Length  : 0) != 0)
			{
				throw (Exception) new EElKMIPCryptoProviderError(88114, "Key container not found");
			}

			if (AccessMode != TSBKeyContainerAccessMode.kcamDefault && AccessMode != TSBKeyContainerAccessMode.kcamInstant)
			{
				throw (Exception) new EElKMIPCryptoProviderError(88115, "Unsupported key container access mode");
			}

			result = new TElKMIPCryptoKeyContainer(this);
			try
			{
				(result as TElKMIPCryptoKeyContainer).Open(ID, AccessMode, ReadOnly, Params);
			}
			catch (Exception)
			{
				Object containerObj = result;
				SBUtils.__Global.FreeAndNil(ref containerObj);
				result = (TElCustomCryptoKeyContainer)containerObj;
				throw;
			}
			FLock.WaitToWrite();
			try
			{
				FContainers.Add(result);
			}
			finally
			{
				FLock.Done();
			}
			return result;
		}

		/// <summary>
		/// Unlists, closes with null parameters and frees a container this provider owns; others
		/// are left alone.
		/// </summary>
		public override void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
		{
			int index;

			if (OwnsObject(KeyContainer))
			{
				FLock.WaitToWrite();
				try
				{
					index = FContainers.IndexOf(KeyContainer);
					if (index >= 0)
					{
						FContainers.RemoveAt(index);
					}
				}
				finally
				{
					FLock.Done();
				}
				(KeyContainer as TElKMIPCryptoKeyContainer).Close(null);

				Object containerObj = KeyContainer;
				SBUtils.__Global.FreeAndNil(ref containerObj);
				KeyContainer = (TElCustomCryptoKeyContainer)containerObj;
			}
		}

		/// <summary>
		/// Containers cannot be deleted here; every call raises 88066.
		/// </summary>
		public override void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
		{
			throw (Exception) new EElKMIPCryptoProviderError(88066, "Feature not available");
		}

		/// <summary>
		/// Always reports exactly one container with the empty ID; the count is 1 even when IDList
		/// is null.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, TElCPParameters Params = null)
		{
			int result;
			result = 1;
			if (IDList != null)
			{
				IDList.Add("");
			}

			return result;
		}

		/// <summary>
		/// Example: StartIndex 0 with MaxCount 5 or -1 adds the empty ID and returns 1, while
		/// StartIndex 1, or StartIndex 0 with MaxCount 0, returns 0 and adds nothing.
		/// </summary>
		public override int ListKeyContainers(TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			int result;
			// Paging sees only index 0. Any other start index, or a MaxCount of 0, lists nothing;
			// a negative MaxCount means no limit.
			if (StartIndex == 0 && MaxCount != 0)
			{
				result = 1;
				if (IDList != null)
				{
					IDList.Add("");
				}

			}
			else
				result = 0;

			return result;
		}

		/// <summary>
		/// Only seeds the server generator with the given slice; Params is not used.
		/// </summary>
		public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null)
		{
			RandomSeed(BaseData,  BaseStartIndex, BaseDataSize);
		}

		/// <summary>
		/// The slice is copied and sent to the server, so the caller's array is not passed on.
		/// </summary>
		public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
		{
			byte[] seed;
			seed = SBUtils.__Global.CloneArray(Data, DataStartIndex, DataSize);
			FKMIPSession.RandomSeed(seed);
		}

		/// <summary>
		/// Asks the server for exactly Size bytes and copies them into Buffer at StartIndex. A null
		/// Buffer or a Size of 0 or less makes no server call and leaves Buffer unchanged.
		/// </summary>
		public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
		{
			if (Buffer != null && Size > 0)
			{
				byte[] random;
				random = FKMIPSession.RandomGenerate(Size);
				SBUtils.__Global.SBMove(random, 0, Buffer, StartIndex, Size);
			}
		}

		/// <summary>
		/// Bounded random integers are not offered; every call raises 88067.
		/// </summary>
		public override int RandomGenerate(int MaxValue)
		{
			throw (Exception) new EElKMIPCryptoProviderError(88067, "Unsupported operation");
		}

		public override TElCustomCryptoProvider.MetaClass GetMetaClass() { return MetaClass.Instance; }

		#endregion


		/// <summary>
		/// All setup happens in Init rather than in the constructors.
		/// </summary>
		public TElKMIPCryptoProvider() : base()
		{
			//we do nothing here
		}

		public TElKMIPCryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
		{
			//we do nothing here
		}

	}
}
