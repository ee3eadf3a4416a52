/*
 * Exposes objects and cryptographic operations held on a KMIP server through the generic
 * crypto-provider object and context interfaces. The object class keeps only a local binding: the
 * server's unique identifier, an object class and a key ID. Reads of size, data and attributes go
 * back to the provider's shared FKMIPSession each time. Setting the unique-identifier property
 * binds the object by reloading it from the server, and PutData registers a new certificate there.
 * The context class records the algorithm, mode, key, operation and settings for one operation.
 * Its constructors classify the algorithm, apply each parameter through SetContextProp, and then
 * pick which of the key's server identifiers the operation will use.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBX509;
using SBCryptoProv;
using SBASN1Tree;
using SBKMIPCommon;
using SBCryptoProvUtils;
namespace SBCryptoProvKMIP
{
/// <summary>
/// Stands for one server-side object by its unique identifier and class (certificate, data or
/// unknown). An empty identifier means no object is bound, and most members then return empty
/// values or do nothing.
/// </summary>
internal class TElKMIPCryptoObject : TElCustomCryptoObject
{
	/// <summary>
	/// Server-assigned identifier. ReloadObject sets it, and so does RegisterObject through the ref
	/// argument in PutData; Reset and DestroyObject clear it.
	/// </summary>
	protected internal string FUniqueIdentifier;
	protected internal TSBKMIPCryptoObjectType FObjectClass;
	/// <summary>
	/// Value of the server's SB_OBJPROP_ID attribute, read on reload and passed back as the ID when
	/// a certificate is registered.
	/// </summary>
	protected internal byte[] FKeyID;
	/// <summary>
	/// Returns true unconditionally, so every instance reports itself exportable; GetIsPersistent
	/// below does the same for persistence.
	/// </summary>
	protected internal override bool GetIsExportable()
	{
		bool result = false;
		result = true;
		return result;
	}
	
	protected internal override bool GetIsPersistent()
	{
		bool result = false;
		result = true;
		return result;
	}
	
	protected internal override string GetObjectHandle()
	{
		string result = "";
		result = FUniqueIdentifier;
		return result;
	}
	
	/// <summary>
	/// Each call is a server round trip through GetObjectSize. The units differ by class: bytes for
	/// certificates and opaque data, but the key block's cryptographic length for secret data.
	/// </summary>
	protected internal override long GetSize()
	{
		long result = 0;
		if (!(SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier)))
		{
			result = (long)(GetObjectSize(FUniqueIdentifier));
		} else
		{
			result = 0;
		}
		return result;
	}
	
	protected internal void SetKeyContainer(TElCustomCryptoKeyContainer Container)
	{
		FKeyContainer = Container;
	}
	
	/// <summary>
	/// Deactivation comes before destruction because KMIP only lets a server destroy objects that
	/// are not in the Active state. Afterwards the local identifier and class are cleared so the
	/// instance reads as unbound.
	/// </summary>
	protected internal void DestroyObject()
	{
		TElKMIPSession session = null;
		if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
		{
			return;
		}
		session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
		session.DeactivateObjectIfActive(FUniqueIdentifier);
		session.DestroyObject(FUniqueIdentifier);
		FUniqueIdentifier = "";
		FObjectClass = TSBKMIPCryptoObjectType.cotUnknown;
	}
	
	/// <summary>
	/// An empty identifier returns before Reset, so the current binding is kept. Otherwise Reset
	/// runs first, so a server object that is none of certificate, secret data or opaque leaves
	/// this instance unbound.
	/// </summary>
	protected internal void ReloadObject(string UniqueIdentifier)
	{
		TElKMIPSession session = null;
		TElKMIPObject KMIPObj = null;
		if (SBStrUtils.__Global.StringIsEmpty(UniqueIdentifier))
		{
			return;
		}
		Reset();
		session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
		KMIPObj = session.ReadObject(UniqueIdentifier);
		if (KMIPObj is TElKMIPCertificateObject)
		{
			FUniqueIdentifier = UniqueIdentifier;
			FObjectClass = TSBKMIPCryptoObjectType.cotCert;
			// The key ID comes from the server attribute, with an empty array when the attribute
			// is absent.
			FKeyID = session.GetAttributeValue(UniqueIdentifier, (byte[])SBCryptoProv.__Global.SB_OBJPROP_ID, new byte[] {  });
		}
		else if ((KMIPObj is TElKMIPSecretDataObject) || (KMIPObj is TElKMIPOpaqueObject))
		{
			FUniqueIdentifier = UniqueIdentifier;
			FObjectClass = TSBKMIPCryptoObjectType.cotData;
			FKeyID = session.GetAttributeValue(UniqueIdentifier, (byte[])SBCryptoProv.__Global.SB_OBJPROP_ID, new byte[] {  });
		}
	}
	
	/// <summary>
	/// Reads the whole object from the server just to measure it; a null value array or an
	/// unrecognised object type yields 0 rather than an exception.
	/// </summary>
	protected internal int GetObjectSize(string UniqueIdentifier)
	{
		int result = 0;
		TElKMIPSession session = null;
		TElKMIPObject KMIPObj = null;
		if (!(SBStrUtils.__Global.StringIsEmpty(UniqueIdentifier)))
		{
			session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
			KMIPObj = session.ReadObject(UniqueIdentifier);
			if (KMIPObj is TElKMIPCertificateObject)
			{
				byte[] certValue = ((TElKMIPCertificateObject)KMIPObj).CertificateValue; result = (certValue != null ? certValue.Length : 0);
			} else if (KMIPObj is TElKMIPSecretDataObject)
			{
				result = ((TElKMIPSecretDataObject)KMIPObj).KeyBlock.CryptographicLength;
			} else if (KMIPObj is TElKMIPOpaqueObject)
			{
				byte[] opaqueValue = ((TElKMIPOpaqueObject)KMIPObj).DataValue; result = (opaqueValue != null ? opaqueValue.Length : 0);
			} else
			{
				result = 0;
			}
		} else
		{
			result = 0;
		}
		return result;
	}
	
	public TElKMIPCryptoObject(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
	{
		Reset();
	}
	
	/// <summary>
	/// Only the identifier and class are copied onto the newly created object; FKeyID is not copied
	/// here.
	/// </summary>
	public override TElCustomCryptoObject Clone(TElCPParameters Params = null)
	{
		TElKMIPCryptoObject ResultObj = null;
		TElCustomCryptoObject result = null;
		result = FCryptoProvider.CreateObject(Params);
		ResultObj = (TElKMIPCryptoObject)result;
		ResultObj.FUniqueIdentifier = FUniqueIdentifier;
		ResultObj.FObjectClass = FObjectClass;
		return result;
	}
	
	public override void Clear()
	{
		Reset();
	}
	
	/// <summary>
	/// Drops only the local binding; the object on the server is left untouched. Clear does the
	/// same.
	/// </summary>
	public override void Reset()
	{
		FUniqueIdentifier = "";
		FObjectClass = TSBKMIPCryptoObjectType.cotUnknown;
		SBUtils.__Global.SetLength(ref FKeyID, 0);
	}
	
	/// <summary>
	/// Persistentiate, Update and Commit have empty bodies because changes are sent to the server
	/// as they are made, by SetObjectAttribute and PutData.
	/// </summary>
	public override void Persistentiate(TElCPParameters Params = null)
	{
	}
	
	public override void Update(TElCPParameters Params = null)
	{
	}
	
	public override void Commit(TElCPParameters Params = null)
	{
	}
	
	/// <summary>
	/// FKeyID is handed out as the same array, not a copy, so a caller writing into it changes this
	/// object's key ID. Unknown property IDs return Default.
	/// </summary>
	public override byte[] GetObjectProp(byte[] PropID, byte[] Default = null)
	{
		byte[] result = null;
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_KMIP_UNIQUEIDENIFIER))
		{
			result = SBUtils.__Global.BytesOfString(FUniqueIdentifier);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_OBJECT_TYPE))
		{
			if (FObjectClass == TSBKMIPCryptoObjectType.cotData)
			{
				result = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_DATA;
			} else if (FObjectClass == TSBKMIPCryptoObjectType.cotCert)
			{
				result = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
			} else
			{
				result = (byte[])SBCryptoProv.__Global.SB_OBJTYPE_UNKNOWN;
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_ID))
		{
			result = FKeyID;
		} else
		{
			result = Default;
		}
		return result;
	}
	
	/// <summary>
	/// Only the unique-identifier property is writable, and other IDs are ignored without error.
	/// For example, the bytes of "abc" lead to ReloadObject("abc"), which rebinds this instance to
	/// that server object.
	/// </summary>
	public override void SetObjectProp(byte[] PropID, byte[] Value)
	{
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_OBJPROP_KMIP_UNIQUEIDENIFIER))
		{
			ReloadObject(SBUtils.__Global.StringOfBytes(Value));
		}
	}
	
	/// <summary>
	/// The Protected flag is neither read nor set. When no object is bound the result is null, not
	/// Default.
	/// </summary>
	public override byte[] GetObjectAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
	{
		byte[] result = null;
		TElKMIPSession session = null;
		if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
		{
			return result;
		}
		session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
		result = session.GetAttributeValue(FUniqueIdentifier, AttrID, Default);
		return result;
	}
	
	/// <summary>
	/// Writes straight to the server through AddEditAttribute; Protected is ignored, and nothing
	/// happens while unbound.
	/// </summary>
	public override void SetObjectAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
	{
		TElKMIPSession session = null;
		if (SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier))
		{
			return;
		}
		session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
		session.AddEditAttribute(FUniqueIdentifier, AttrID, AttrValue);
	}
	
	/// <summary>
	/// Returns a copy of the stored value. The local class is checked before the server is
	/// contacted. Secret data yields its key material only when the key value is plaintext;
	/// otherwise the result stays empty.
	/// </summary>
	public override byte[] GetData()
	{
		byte[] result = new byte[] {  };
		TElKMIPSession session = null;
		TElKMIPObject KMIPObj = null;
		if (!(SBStrUtils.__Global.StringIsEmpty(FUniqueIdentifier)) && ((FObjectClass == TSBKMIPCryptoObjectType.cotCert) || (FObjectClass == TSBKMIPCryptoObjectType.cotData)))
		{
			session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
			KMIPObj = session.ReadObject(FUniqueIdentifier);
			if (KMIPObj is TElKMIPCertificateObject)
			{
				result = SBUtils.__Global.CloneArray(((TElKMIPCertificateObject)KMIPObj).CertificateValue);
			} else if (KMIPObj is TElKMIPSecretDataObject)
			{
				TElKMIPKeyValue keyValue = null;
				keyValue = ((TElKMIPSecretDataObject)KMIPObj).KeyBlock.KeyValue;
				if (keyValue is TElKMIPPlaintextKeyValue)
				{
					result = SBUtils.__Global.CloneArray(((TElKMIPPlaintextKeyValue)keyValue).KeyMaterial);
				}
			} else if (KMIPObj is TElKMIPOpaqueObject)
			{
				result = SBUtils.__Global.CloneArray(((TElKMIPOpaqueObject)KMIPObj).DataValue);
			}
		}
		return result;
	}
	
	/// <summary>
	/// The temporary array is released in finally, even when the write throws.
	/// </summary>
	public override void GetData(Stream Stream)
	{
		byte[] dataValue = null;
		dataValue = GetData();
		try
		{
			Stream.Write(dataValue, 0, (dataValue != null ? dataValue.Length : 0));
		} finally
		{
			SBUtils.__Global.ReleaseArray(ref dataValue);
		}
	}
	
	/// <summary>
	/// The buffer is sized from Length, so the stream must support Length. Read is repeated until
	/// the buffer is full or the stream ends, and only the bytes read are written.
	/// </summary>
	public override void PutData(Stream Data)
	{
		byte[] dataValue = null;
		SBUtils.__Global.SetLength(ref dataValue, (int)(Data.Length));
		try
		{
			PutData(dataValue, 0, SBStreams.__Global.StreamRead(Data, ref dataValue, 0, dataValue != null ? dataValue.Length : 0));
		} finally
		{
			SBUtils.__Global.ReleaseArray(ref dataValue);
		}
	}
	
	/// <summary>
	/// Data is accepted only for certificate-class objects and is registered as a new certificate.
	/// RegisterObject writes the resulting identifier into FUniqueIdentifier. The given range is
	/// cloned, so the caller's buffer is not kept.
	/// </summary>
	public override void PutData(byte[] Data, int StartIndex, int Count)
	{
		TElKMIPSession session = null;
		TElKMIPCertificateObject KMIPObj = null;
		if (FObjectClass == TSBKMIPCryptoObjectType.cotCert)
		{
			session = ((TElKMIPCryptoProvider)FCryptoProvider).FKMIPSession;
			KMIPObj = new TElKMIPCertificateObject();
			try
			{
				KMIPObj.CertificateType = 1;
				KMIPObj.CertificateValue = SBUtils.__Global.CloneArray(Data, StartIndex, Count);
				session.RegisterObject(KMIPObj, FKeyID, ref FUniqueIdentifier);
			} finally
			{
				// The temporary certificate object is freed whether or not registration succeeds.
				object objToFree = KMIPObj;
				SBUtils.__Global.FreeAndNil(ref objToFree);
				KMIPObj = (TElKMIPCertificateObject)objToFree;
			}
		} else
		{
			throw new EElKMIPCryptoProviderError(88124, "Cannot change object");
		}
	}
	
	public override TElCustomCryptoObject.MetaClass GetMetaClass()
	{
		return TElKMIPCryptoObject.MetaClass.Instance;
	}
	
	/// <summary>
	/// Lets the provider create instances through a class reference; a single static Instance
	/// exists because the constructor is protected.
	/// </summary>
	public new class MetaClass : TElCustomCryptoObject.MetaClass
	{
		public static readonly TElKMIPCryptoObject.MetaClass Instance = new TElKMIPCryptoObject.MetaClass();
		
		protected MetaClass()
		{
		}
		
		public override Type ActualType()
		{
			return typeof(TElKMIPCryptoObject);
		}
		
		public override Object @new(TElCustomCryptoProvider CryptoProvider)
		{
			return new TElKMIPCryptoObject(CryptoProvider);
		}
	}
}

}

namespace SBCryptoProvKMIP
{
/// <summary>
/// Holds the settings of one cryptographic operation that runs against a key stored on the server.
/// </summary>
internal class TElKMIPCryptoContext : TElCustomCryptoContext
{
	protected internal int FAlgorithm;
	/// <summary>
	/// Identifier the server operation uses. Init chooses it from either the key's private-side or
	/// public identifier, depending on the operation.
	/// </summary>
	protected internal string FActualUniqueIdentifier;
	protected internal TElCustomCryptoKey FKey;
	protected internal byte[] FSpool;
	protected internal byte[] FCorrelationValue;
	protected internal byte[] FData;
	protected internal TSBKMIPCryptoContextType FContextType;
	protected internal int FHashAlgorithm;
	protected internal bool FInputIsHash;
	protected internal int FPadding;
	protected internal TSBKMIPCryptoContextOperation FOperation;
	protected internal bool FUseAlgorithmPrefix;
	protected internal bool FUseOAEP;
	protected internal bool FUsePSS;
	protected internal int FMode;
	protected internal byte[] FSignature;
	protected internal bool FOperationDone;
	protected internal int FOperationResult;
	protected internal byte[] FHashFuncOID;
	/// <summary>
	/// The nonce and tag size below can only be read or written in symmetric contexts whose mode is
	/// 6 or 7.
	/// </summary>
	protected internal byte[] FNonce;
	protected internal int FTagSize;
	protected internal override int GetAlgorithm()
	{
		int result = 0;
		result = FAlgorithm;
		return result;
	}
	
	protected internal override int GetAlgorithmClass()
	{
		int result = 0;
		result = FProvider.GetAlgorithmClass(FAlgorithm);
		return result;
	}
	
	/// <summary>
	/// Taken from the key's bit count, or 0 when there is no key.
	/// </summary>
	protected internal override int GetKeySize()
	{
		int result = 0;
		if (FKey != null)
		{
			result = FKey.Bits;
		} else
		{
			result = 0;
		}
		return result;
	}
	
	/// <summary>
	/// Key size is read-only, while block size and digest size are unsupported in both directions;
	/// each of these accessors always throws.
	/// </summary>
	protected internal override void SetKeySize(int Value)
	{
		throw new EElKMIPCryptoProviderError(88091, "Cannot modify read-only property");
	}
	
	protected internal override int GetBlockSize()
	{
		throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
	}
	
	protected internal override void SetBlockSize(int Value)
	{
		throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
	}
	
	protected internal override int GetDigestSize()
	{
		throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
	}
	
	protected internal override void SetDigestSize(int Value)
	{
		throw new EElKMIPCryptoProviderError(88066, "Unsupported feature");
	}
	
	protected internal override int GetMode()
	{
		int result = 0;
		result = FMode;
		return result;
	}
	
	/// <summary>
	/// Only symmetric contexts accept a mode or padding; any other context type throws.
	/// </summary>
	protected internal override void SetMode(int Value)
	{
		if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
		{
			FMode = Value;
		} else
		{
			throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
		}
	}
	
	protected internal override int GetPadding()
	{
		int result = 0;
		result = FPadding;
		return result;
	}
	
	protected internal override void SetPadding(int Value)
	{
		if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
		{
			FPadding = Value;
		} else
		{
			throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
		}
	}
	
	/// <summary>
	/// The context type is set first because SetContextProp checks it for padding, nonce and tag
	/// size. Parameters are then applied in index order, so a repeated ID keeps its last value.
	/// Finally the server identifier is picked, e.g. encryption with a public-key algorithm uses
	/// FPublicUniqueIdentifier, while symmetric encryption uses FUniqueIdentifier.
	/// </summary>
	protected internal void Init(TElCPParameters Params)
	{
		int i = 0;
		if (SBConstants.__Global.IsPublicKeyAlgorithm(FAlgorithm))
		{
			FContextType = TSBKMIPCryptoContextType.cctPKICrypto;
		} else if (SBConstants.__Global.IsSymmetricKeyAlgorithm(FAlgorithm))
		{
			FContextType = TSBKMIPCryptoContextType.cctSymCrypto;
		} else if (SBConstants.__Global.IsHashAlgorithm(FAlgorithm))
		{
			FContextType = TSBKMIPCryptoContextType.cctHash;
		} else if (SBConstants.__Global.IsMACAlgorithm(FAlgorithm))
		{
			FContextType = TSBKMIPCryptoContextType.cctHMAC;
		} else
		{
			FContextType = TSBKMIPCryptoContextType.cctUndefined;
		}
		if (Params != null)
		{
			{
				// i runs from 0 to Count-1; with Count 0 the stop value is -1 and no parameter is
				// applied.
				int stop__1 = Params.Count - 1;
				if (i <= stop__1)
				{
					while (true)
					{
						SetContextProp(Params.get_OIDs(i), Params[i]);
						if (i == stop__1)
						{
							break;
						}
						i ++;
					}
				}
			}
		}
		// Only the plain-hash branch leaves FKey unused; every other listed branch dereferences it
		// as a TElKMIPCryptoKey. Operations not listed leave the identifier unset.
		if (((FOperation == TSBKMIPCryptoContextOperation.ccoDecrypt) || (FOperation == TSBKMIPCryptoContextOperation.ccoSign)) || (FOperation == TSBKMIPCryptoContextOperation.ccoSignDetached))
		{
			FActualUniqueIdentifier = ((TElKMIPCryptoKey)FKey).FUniqueIdentifier;
		} else if (FOperation == TSBKMIPCryptoContextOperation.ccoEncrypt)
		{
			if (FContextType == TSBKMIPCryptoContextType.cctPKICrypto)
			{
				FActualUniqueIdentifier = ((TElKMIPCryptoKey)FKey).FPublicUniqueIdentifier;
			} else
			{
				FActualUniqueIdentifier = ((TElKMIPCryptoKey)FKey).FUniqueIdentifier;
			}
		} else if ((FOperation == TSBKMIPCryptoContextOperation.ccoVerify) || (FOperation == TSBKMIPCryptoContextOperation.ccoVerifyDetached))
		{
			FActualUniqueIdentifier = ((TElKMIPCryptoKey)FKey).FPublicUniqueIdentifier;
		} else if (FOperation == TSBKMIPCryptoContextOperation.ccoHash)
		{
			if (FContextType == TSBKMIPCryptoContextType.cctHMAC)
			{
				FActualUniqueIdentifier = ((TElKMIPCryptoKey)FKey).FUniqueIdentifier;
			} else
			{
				FActualUniqueIdentifier = "";
			}
		}
	}
	
	/// <summary>
	/// The defaults are a SHA-1 hash, padding 1 (the value SetContextProp maps PKCS5 to), the
	/// algorithm prefix on, and the operation not done, with result -1. Init runs last so that
	/// parameters can override these defaults.
	/// </summary>
	public TElKMIPCryptoContext(int Algorithm, int Mode, TElCustomCryptoKey Key, TSBKMIPCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
	{
		FKey = Key;
		FAlgorithm = Algorithm;
		FOperation = Operation;
		FMode = Mode;
		FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		FPadding = 1;
		FProvider = Prov;
		FUseAlgorithmPrefix = true;
		FOperationDone = false;
		FOperationResult = -1;
		SBUtils.__Global.SetLength(ref FCorrelationValue, 0);
		SBUtils.__Global.SetLength(ref FData, 0);
		SBUtils.__Global.SetLength(ref FNonce, 0);
		FTagSize = 0;
		Init(Params);
	}
	
	/// <summary>
	/// The algorithm is resolved from its OID; AlgParams is not used by this constructor.
	/// </summary>
	public TElKMIPCryptoContext(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TSBKMIPCryptoContextOperation Operation, TElCustomCryptoProvider Prov, TElCPParameters Params) : base()
	{
		FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
		FKey = Key;
		FAlgorithm = Algorithm;
		FOperation = Operation;
		FMode = Mode;
		FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		FPadding = 1;
		FProvider = Prov;
		FUseAlgorithmPrefix = true;
		FOperationDone = false;
		FOperationResult = -1;
		SBUtils.__Global.SetLength(ref FCorrelationValue, 0);
		SBUtils.__Global.SetLength(ref FData, 0);
		SBUtils.__Global.SetLength(ref FNonce, 0);
		FTagSize = 0;
		Init(Params);
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	
	/// <summary>
	/// Estimates the key size in bytes plus one and ignores InSize. For example, a 2048-bit key
	/// gives 2048 &gt;&gt; 3 = 256, plus 1 = 257.
	/// </summary>
	public override long EstimateOutputSize(long InSize)
	{
		long result = (GetKeySize() >> 3) + 1;
		return result;
	}
	
	/// <summary>
	/// Contexts cannot be cloned; this always throws.
	/// </summary>
	public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
	{
		throw new EElKMIPCryptoProviderError(88093, "Cannot clone a context");
	}
	
	/// <summary>
	/// The hash algorithm is returned as its OID. The scheme reports OAEP when set, then PSS, and
	/// otherwise PKCS1. Unknown IDs return Default.
	/// </summary>
	public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
	{
		byte[] result = null;
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromBool(FUseAlgorithmPrefix);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
		{
			result = SBConstants.__Global.GetOIDByAlgorithm(FHashAlgorithm);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromBool(FInputIsHash);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
		{
			result = SBUtils.__Global.CloneArray(FHashFuncOID);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				if ((FMode == 6) || (FMode == 7))
				{
					result = SBUtils.__Global.CloneArray(FNonce);
				} else
				{
					throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
			} else
			{
				throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				if ((FMode == 6) || (FMode == 7))
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger(FTagSize);
				} else
				{
					throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
			} else
			{
				throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
		{
			if (FUseOAEP)
			{
				result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_OAEP;
			} else if (FUsePSS)
			{
				result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PSS;
			} else
			{
				result = (byte[])SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1;
			}
		} else
		{
			result = Default;
		}
		return result;
	}
	
	/// <summary>
	/// Unknown property IDs are ignored without error. InputIsHash accepts only false and
	/// UseAlgorithmPrefix accepts only true, so both flags keep their fixed values and any other
	/// value throws.
	/// </summary>
	public override void SetContextProp(byte[] PropID, byte[] Value)
	{
		if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM))
		{
			// An empty OID leaves the current hash algorithm unchanged.
			if ((Value != null ? Value.Length : 0) > 0)
			{
				FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(Value, false);
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH))
		{
			bool InputIsHash = false;
			InputIsHash = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			if (InputIsHash)
			{
				throw new EElKMIPCryptoProviderError(88083, "Unsupported InputIsHash value ({0})", SBUtils.__Global.BinaryToString(Value));
			}
			FInputIsHash = false;
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID))
		{
			FHashFuncOID = SBUtils.__Global.CloneArray(Value);
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX))
		{
			bool prefix = false;
			prefix = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			if (!(prefix))
			{
				throw new EElKMIPCryptoProviderError(88083, "Unsupported UseAlgorithmPrefix value ({0})", SBUtils.__Global.BinaryToString(Value));
			}
			FUseAlgorithmPrefix = true;
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_PADDING_TYPE))
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				// PKCS5 maps to padding 1 and ANSI X9.23 to 2; an empty value maps to 0, and
				// anything else throws.
				if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_PKCS5))
				{
					Padding = 1;
				} else if (SBUtils.__Global.CompareContent(Value, __Global.SB_ALGSCHEME_ANSIX923))
				{
					Padding = 2;
				} else
				{
					if ((Value != null ? Value.Length : 0) == 0)
					{
						Padding = 0;
					} else
					{
						throw new EElKMIPCryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
					}
				}
			} else
			{
				throw new EElKMIPCryptoProviderError("Not a symmetric cipher context");
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				if ((FMode == 6) || (FMode == 7))
				{
					FNonce = SBUtils.__Global.CloneArray(Value);
				} else
				{
					throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
			} else
			{
				throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			if (FContextType == TSBKMIPCryptoContextType.cctSymCrypto)
			{
				if ((FMode == 6) || (FMode == 7))
				{
					FTagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				} else
				{
					throw new EElKMIPCryptoProviderError(88076, "Invalid cipher mode of operation");
				}
			} else
			{
				throw new EElKMIPCryptoProviderError(88092, "Not a symmetric cipher context");
			}
		} else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME))
		{
			// Each accepted scheme sets both flags, so at most one of OAEP and PSS is ever true.
			if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
			{
				FUseOAEP = false;
				FUsePSS = false;
			} else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
			{
				FUseOAEP = true;
				FUsePSS = false;
			} else if (SBUtils.__Global.CompareContent(Value, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
			{
				FUseOAEP = false;
				FUsePSS = true;
			} else
			{
				throw new EElKMIPCryptoProviderError(88083, "Unsupported property value ({0})", SBUtils.__Global.BinaryToString(Value));
			}
		}
	}
}

}
