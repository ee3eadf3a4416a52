/*
 * Two lazily caching wrappers over a crypto key container, one bound to a key ID and the other to
 * an object ID. A cached value is obtained by acquiring the item from the container, reading from
 * it and releasing it, and is kept until Invalidate resets the cache. Attribute reads and writes
 * bypass the cache and acquire and release the item on every call. Whenever the container returns
 * null for the ID, a storage error is raised.
 */
using System;
using SBUniversalKeyStorage;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBCustomCrypto;
using SBCryptoProv;
using SBTypes;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBX509;
using SBCMSUtils;
using SBCMS;
using SBPKCS7;

namespace SBUniversalKeyStorage
{
	internal class TElUniversalKeyStorageContext : TSBDisposableBase
	{
	protected 
		internal  TElCustomCryptoKeyContainer FContainer;
	protected 
		internal  String FKeyID;
	protected 
		internal  TElKeyMaterial FKeyMaterial;
	protected 
		internal  byte[]  FKeyKeyID;
	protected 
		internal  bool FKeyKeyIDRetrieved;
	protected 
		internal  TElKeyMaterial GetKeyMaterial()
		{
			TElKeyMaterial Result = default(TElKeyMaterial);
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			TElPublicKeyCryptoFactory Factory = default(TElPublicKeyCryptoFactory);
			if (FKeyMaterial == null)
			{
				// Material is built once and reused afterwards; Invalidate calls Invalidate on it
				// but keeps the same object.
				Key = FContainer.AcquireKey(FKeyID, null);
				
				if (Key == null)
				{
					throw new EElUniversalKeyStorageError(151553, "Key not found");
				}
				try
				{
					// The material type follows the key's algorithm: symmetric material,
					// public-key material built by a temporary factory, or generic material for
					// any other algorithm.
					if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
						FKeyMaterial = new TElSymmetricKeyMaterial(Key,
							FContainer.CryptoProvider);
					else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
					{
						Factory = new TElPublicKeyCryptoFactory(FContainer.CryptoProvider);
						try
						{
							FKeyMaterial = Factory.CreateKeyInstance(Key);
						}
						finally
						{
							Object Temp = Factory;
							SBUtils.__Global.FreeAndNil(ref Temp);
							Factory = (TElPublicKeyCryptoFactory)Temp;
						}
					}
					else
					{
						FKeyMaterial = new TElKeyMaterial(Key,
							FContainer.CryptoProvider);
					}
				}
				catch (System.Exception)
				{
					// The key is released only when building the material fails; on success the
					// acquired key is passed into the material and not released here.
					FContainer.ReleaseKey(ref Key);
					throw;
				}
			}
			Result = FKeyMaterial;
			return Result;
		}

	protected 
		internal  byte[]  GetKeyKeyID()
		{
			byte[]  Result = default(byte[]);
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			if (!FKeyKeyIDRetrieved)
			{
				Key = FContainer.AcquireKey(FKeyID, null);

				if (Key == null)
				{
					throw new EElUniversalKeyStorageError(151553, "Key not found");
				}
				try
				{
					// The retrieved flag is set even if GetKeyProp throws, so a failed read is not
					// retried and later calls return the empty ID until Invalidate.
					try
					{
						FKeyKeyID = Key.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
					}
					finally
					{
						FKeyKeyIDRetrieved = true;
					}
				}
				finally
				{
					FContainer.ReleaseKey(ref Key);
				}
			}
			Result = FKeyKeyID;
			return Result;
		}

	protected 
		internal  void Invalidate()
		{
			if (FKeyMaterial != null)
				FKeyMaterial.Invalidate();
			// Resetting the flag makes the next KeyKeyID read query the container again.
			FKeyKeyID = SBUtils.__Global.EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

	public 
		 TElUniversalKeyStorageContext(TElCustomCryptoKeyContainer Container, String KeyID) : base()
		{
			FContainer = Container;
			FKeyID = KeyID;
			FKeyMaterial = null;
			FKeyKeyID = SBUtils.__Global.EmptyArray();
			FKeyKeyIDRetrieved = false;
		}

	public override void Destroy()
		{
			Object Temp = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FKeyMaterial = (TElKeyMaterial)Temp;
			base.Destroy();
		}

	public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			byte[] Result = default(byte[]);
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			Key = FContainer.AcquireKey(FKeyID, null);
			if (Key == null)
			{
				throw new EElUniversalKeyStorageError(151553, "Key not found");
			}
			try
			{
				// The key is released in finally, so it is returned to the container even when the
				// attribute call throws.
				Result = Key.GetKeyAttribute(AttrID, ref Protected, Default);
			}
			finally
			{
				FContainer.ReleaseKey(ref Key);
			}
			return Result;
		}

	public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			Key = FContainer.AcquireKey(FKeyID, null);
			if (Key == null)
			{
				throw new EElUniversalKeyStorageError(151553, "Key not found");
			}
			try
			{
				// Writes go straight to the key; no cached value in this context is refreshed by
				// them.
				Key.SetKeyAttribute(AttrID, AttrValue, Protected);
			}
			finally
			{
				FContainer.ReleaseKey(ref Key);
			}
		}

		public string KeyID
		{
			get
			{
				return FKeyID;
			}
		}

		public TElKeyMaterial KeyMaterial
		{
			get
			{
				return GetKeyMaterial();
			}
		}

		public byte[] KeyKeyID
		{
			get
			{
				return GetKeyKeyID();
			}
		}
	}

	internal class TElUniversalObjectStorageContext : TSBDisposableBase
	{
	protected 
		internal  TElUniversalKeyStorage FOwner;
	protected 
		internal  TElCustomCryptoKeyContainer FContainer;
	protected 
		internal  String FObjectID;
	protected 
		internal  byte[] FObject;
	protected 
		internal  byte[]  FObjectKeyID;
	protected 
		internal  bool FObjectKeyIDRetrieved;
	protected 
		internal  byte[] GetObject()
		{
			byte[] Result = default(byte[]);
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			// The cache is filled while FObject is null or empty. The constructor and Invalidate
			// set it to the empty array, so a context in either state queries the container on
			// the next read.
			if (FObject == null || FObject.Length == 0)
			{
				Obj = FContainer.AcquireObject(FObjectID, null);
				
				if (Obj == null)
				{
					throw new EElUniversalKeyStorageError(151555, "Object not found");
				}
				try
				{
					// If GetData returns an empty array, the cache stays empty and every later
					// read acquires the object again.
					FObject = Obj.GetData();
				}
				finally
				{
					FContainer.ReleaseObject(ref Obj);
				}
			}
			Result = FObject;
			return Result;
		}

	protected 
		internal  byte[]  GetObjectKeyID()
		{
			byte[]  Result = default(byte[]);
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			if (!FObjectKeyIDRetrieved)
			{
				Obj = FContainer.AcquireObject(FObjectID, null);

				if (Obj == null)
				{
					throw new EElUniversalKeyStorageError(151555, "Object not found");
				}

				try
				{
					// As with keys, the flag set in finally stops retries after a failed property
					// read until Invalidate clears it.
					try
					{
						FObjectKeyID = Obj.GetObjectProp((byte[])SBCryptoProv.__Global.SB_OBJPROP_ID,
							SBUtils.__Global.EmptyArray());
					}
					finally
					{
						FObjectKeyIDRetrieved = true;
					}
				}
				finally
				{
					FContainer.ReleaseObject(ref Obj);
				}
			}
			Result = FObjectKeyID;
			return Result;
		}

	protected 
		internal  void Invalidate()
		{
			// All three caches are reset, so the next ObjectValue and ObjectKeyID reads both go
			// back to the container.
			FObject = SBUtils.__Global.EmptyArray();
			FObjectKeyID = SBUtils.__Global.EmptyArray();
			FObjectKeyIDRetrieved = false;
		}

	public 
		 TElUniversalObjectStorageContext(TElUniversalKeyStorage Owner,
			TElCustomCryptoKeyContainer Container, String ObjectID) : base()
		{
			FOwner = Owner;
			FContainer = Container;
			FObjectID = ObjectID;
			FObjectKeyID = SBUtils.__Global.EmptyArray();
			FObjectKeyIDRetrieved = false;
			FObject = SBUtils.__Global.EmptyArray();
		}

	public override void Destroy()
		{
			Object Temp = FObject;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FObject = (byte[])Temp;
			base.Destroy();
		}

		public byte[] GetAttribute(byte[] AttrID, ref bool Protected, byte[] Default)
		{
			byte[] Result = default(byte[]);
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			Obj = FContainer.AcquireObject(FObjectID, null);
			if (Obj == null)
			{
				throw new EElUniversalKeyStorageError(151555, "Object not found");
			}
			try
			{
				// The object is acquired afresh for each attribute read and released in finally
				// even if the read throws.
				Result = Obj.GetObjectAttribute(AttrID, ref Protected, Default);
			}
			finally
			{
				FContainer.ReleaseObject(ref Obj);
			}
			return Result;
		}
		public void SetAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElCustomCryptoObject Obj = default(TElCustomCryptoObject);
			Obj = FContainer.AcquireObject(FObjectID, null);

			if (Obj == null)
			{
				throw new EElUniversalKeyStorageError(151555, "Object not found");
			}
			try
			{
				// Writes bypass the cached FObject, so ObjectValue keeps returning any previously
				// cached data until Invalidate.
				Obj.SetObjectAttribute(AttrID, AttrValue, Protected);
			}
			finally
			{
				FContainer.ReleaseObject(ref Obj);
			}
		}

		public string ObjectID
		{
			get
			{
				return FObjectID;
			}
		}

		public byte[] ObjectValue
		{
			get
			{
				return GetObject();
			}
		}
		public byte[] ObjectKeyID
		{
			get
			{
				return GetObjectKeyID();
			}
		}
	}
}
