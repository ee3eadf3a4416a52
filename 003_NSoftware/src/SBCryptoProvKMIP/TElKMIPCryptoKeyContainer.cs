/*
 * Presents the objects of a KMIP session as a key container: keys and certificates are added,
 * generated, acquired, listed and removed through the owning TElKMIPCryptoProvider and its
 * FKMIPSession. Open, with an empty ID, must succeed before nearly every other member, because
 * each entry point runs CheckOpened, and writing members also run CheckNotReadOnly. Adds and
 * generates create a temporary provider key or object, let it do the work, return its handle
 * string and release the temporary. Listing fetches the session's whole object list, filters each
 * entry with one of two condition functions, and pages the matches by StartIndex and MaxCount.
 * Container-level props, attributes, cloning, creation and deletion return defaults, do nothing,
 * or throw.
 */
using System;
using System.IO;
using SBLists;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvKMIP;
using SBCryptoProvUtils;
using SBSharedResource;
using SBStrUtils;
using SBStringList;
using SBUtils;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBCryptoProvUtils.__Global;


namespace SBCryptoProvKMIP
{
	/// <summary>
	/// Instances are normally made through MetaClass.@new. Keys and objects handed out by
	/// AcquireKey or AcquireObject hold a back-reference to this container, and the matching
	/// Release methods check that reference.
	/// </summary>
	internal class TElKMIPCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		#region Public

		/// <summary>
		/// A new container starts closed and writable, so Open must be called before use. The
		/// shared lock is created here and freed in Destroy.
		/// </summary>
		public TElKMIPCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = new TElSharedResource();

		}

		public override void Destroy()
		{
			// FreeAndNil takes a ref object, so the field is passed through an object-typed
			// temporary and the nulled value is written back.
			object tempObject = FLock;
			FreeAndNil(ref tempObject);
			FLock = (TElSharedResource)tempObject;
			base.Destroy();

		}

		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			TElKMIPSession session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession;
			if (session == null)
				throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
			// A result of 32767 from GetKeyAlgorithm is the case treated as "no key with this
			// handle"; any other value is passed to CreateKey as the algorithm.
			int alg  = session.GetKeyAlgorithm(Handle);
			TElCustomCryptoKey result;
			if (alg != 32767)
			{
				result = FCryptoProvider.CreateKey(alg, 0, Params);
				// If tagging the key fails, including when the provider did not return a
				// TElKMIPCryptoKey and the cast yields null, the half-built key is released before
				// the exception is rethrown, so it does not leak.
				try
				{
					// The KMIP unique identifier prop is what ties the local key object to the
					// server-side object named by Handle.
					result.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_UNIQUEIDENIFIER, BytesOfString(Handle));
					(result as TElKMIPCryptoKey).FKeyContainer = this;
				}
				catch (Exception)
				{
					FCryptoProvider.ReleaseKey(ref result);
					throw;
				}

			}
			else
				throw new EElKMIPCryptoProviderError(88117, "No key with the provided handle found");
			return result;

		}

		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			this.CheckOpened();
			// Only keys whose FKeyContainer is this container are accepted; any other key causes
			// error 88118. The back-reference is cleared before the provider releases the key.
			if ((Key is TElKMIPCryptoKey) && ((Key as TElKMIPCryptoKey).FKeyContainer == this))
			{
				(Key as TElKMIPCryptoKey).FKeyContainer = null;
				FCryptoProvider.ReleaseKey(ref Key);
			}
			else
				throw new EElKMIPCryptoProviderError(88118, "Key does not originate from this key container object");

		}

		public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			string result;
			this.CheckOpened();
			this.CheckNotReadOnly();
			// Symmetric and public-key algorithms take separate import paths. Any other algorithm,
			// including one that is neither, is rejected with 88103.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
				result = this.AddSymmetricKey(Key, Params);
			else
				if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
				result = this.AddPublicKey(Key, Params);
			else
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			return result;

		}

		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			this.AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);

		}

		public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
		{
			string result;
			this.CheckOpened();
			this.CheckNotReadOnly();
			// Only symmetric algorithms can be generated here; key pairs go through
			// GenerateKeyPair.
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				result = this.GenerateSymmetricKey(Algorithm, Bits, Params);
			else
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");
			return result;

		}

		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				this.GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			else
				throw new EElKMIPCryptoProviderError(88103, "Wrong key type");

		}

		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			// The key is passed straight to the provider for deletion. No check is made that it
			// was acquired from this container.
			FCryptoProvider.DeleteKey(ref Key);

		}

		public override void RemoveKey(string Handle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			// An unknown handle fails inside AcquireKey with 88117 before anything is deleted.
			TElCustomCryptoKey _key = this.AcquireKey(Handle);
			FCryptoProvider.DeleteKey(ref _key);

		}

		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			// A MaxCount of -1 removes the upper limit, so this overload lists every matching key
			// from the first one.
			int result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
			return result;

		}

		public override int ListKeys(TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			// An empty ObjectType is passed because KeyObjectConditionFunc rejects every entry
			// when a type filter is given.
			int result = this.ConditionallyListObjects(HandleList, EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, new TSBKMIPConditionalListFunc(this.KeyObjectConditionFunc), Params);
			return result;

		}

		/// <summary>
		/// Each handle is acquired and removed in turn. An error on one entry, including the
		/// read-only check inside RemoveKey, is swallowed so the loop goes on to the next handle,
		/// and ClearKeys itself reports nothing.
		/// </summary>
		public override void ClearKeys()
		{
			this.CheckOpened();
			TElStringList _list = new TElStringList();
			try
			{
				// The handles are gathered before any removal, so the loop walks a fixed snapshot
				// rather than a list that shrinks as keys are deleted.
				this.ListKeys(_list, "", null);
				int stop = _list.Count - 1;
				TElCustomCryptoKey _key = null;
				for (int i = 0; i <= stop; i++)
				{
					try
					{
						_key = this.AcquireKey(_list[i], null);
						if (_key != null)
							this.RemoveKey(_key, null);
					}
					catch (Exception)
					{
						//ignored
					}

				}
			}
			finally
			{
				object tempObject = _list;
				FreeAndNil(ref tempObject);
				_list = (TElStringList)tempObject;
			}

		}

		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			// Unlike AcquireKey, this does not ask the session whether the handle exists; it only
			// creates an object and tags it with the handle.
			TElCustomCryptoObject result = FCryptoProvider.CreateObject(Params);
			try
			{
				result.SetObjectProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_UNIQUEIDENIFIER, BytesOfString(Handle));
				(result as TElKMIPCryptoObject).SetKeyContainer(this);
			}
			catch (Exception)
			{
				FCryptoProvider.ReleaseObject(ref result);
				throw;
			}
			return result;

		}

		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			this.CheckOpened();
			// Only objects acquired from this container are accepted. The back-reference is
			// cleared before the provider release, and any other object causes error 88121.
			if ((Obj is TElKMIPCryptoObject) && ((Obj as TElKMIPCryptoObject).KeyContainer == this))
			{
				(Obj as TElKMIPCryptoObject).SetKeyContainer(null);
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
				throw new EElKMIPCryptoProviderError(88121, "Object was not acquired from this container");

		}

		public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			string result;
			this.CheckOpened();
			MemoryStream _stream = new MemoryStream();
			try
			{
				// The object serialises itself into a memory stream. The stream is rewound so the
				// stream overload reads from the start; left at the end, Stream.Length - Position
				// would be 0 and nothing would be stored.
				Obj.GetData(_stream);
				_stream.Position = 0;
				result = this.AddObject(Obj.ObjectType, _stream, _stream.Length, Params);
			}
			finally
			{
				object tempObject = _stream;
				FreeAndNil(ref tempObject);
				_stream = (MemoryStream)tempObject;
			}
			return result;

		}

		public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
		{
			this.CheckOpened();
			// With no data, a certificate type reaches CreateCertificateObject with Size 0, and a
			// data type still throws 88066.
			string result = AddObject(ObjectType, EmptyArray(), 0, 0, Params);
			return result;

		}

		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
		{
			string result;
			this.CheckOpened();
			// The type is chosen by comparing bytes against the two known object-type constants;
			// any other type raises 88123.
			if (CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				result = this.CreateCertificateObject(Data, StartIndex, Size, Params);
			else
				if (CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				result = this.CreateDataObject(Data, StartIndex, Size, Params);
			else
				throw new EElKMIPCryptoProviderError(88123, "Unsupported object type");
			return result;

		}

		public override string AddObject(byte[] ObjectType, Stream Stream, long Count, TElCPParameters Params = null)
		{
			byte[] _buf = null;
			// A negative Count means "the rest of the stream". Otherwise Count is clamped to what
			// remains: with Length 100, Position 40 and Count 200, Count becomes 60.
			if (Count < 0)
				Count = Stream.Length - Stream.Position;
			else
				Count = Math.Min(Stream.Length - Stream.Position, Count);
			SetLength(ref _buf, (int)(Count));
			try
			{
				// Read is repeated until the buffer is full or the stream ends, and only the bytes
				// read are stored.
				int _done = SBStreams.__Global.StreamRead(Stream, ref _buf, 0, _buf != null ? _buf.Length : 0);
				TElKMIPCryptoKeyContainer tempVar = this;
				return tempVar.AddObject(ObjectType, _buf, 0, _done, Params);
			}
			finally
			{
				// The temporary buffer is released whether or not the add succeeds.
				ReleaseArray(ref _buf);
			}

		}

		public override void RemoveObject(string Handle, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			// The handle is wrapped into an object by AcquireObject and then deleted through the
			// provider. AcquireObject does not look the handle up first, so whether deletion
			// succeeds depends on the provider.
			TElCustomCryptoObject _obj = this.AcquireObject(Handle);
			FCryptoProvider.DeleteObject(ref _obj);

		}

		public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			FCryptoProvider.DeleteObject(ref Obj);

		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			int result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
			return result;

		}

		public override int ListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
		{
			// The same paging routine as ListKeys is used, with the non-key filter so that key
			// objects never appear in the result.
			int result = this.ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, new TSBKMIPConditionalListFunc(this.NonKeyObjectConditionFunc), Params);
			return result;

		}

		public override void ClearObjects()
		{
			this.CheckOpened();
			TElStringList _list = new TElStringList();
			try
			{
				// An empty type and an empty association list every non-key object. As in
				// ClearKeys, failures on single entries are swallowed.
				this.ListObjects(_list, EmptyArray(), "", null);
				int stop = _list.Count - 1;
				TElCustomCryptoObject _obj = null;
				for (int i = 0; i <= stop; i++)
				{
					try
					{
						_obj = this.AcquireObject(_list[i], null);
						if (_obj != null)
							this.RemoveObject(_obj, null);
					}
					catch (Exception)
					{
						//ignored
					}

				}
			}
			finally
			{
				object tempObject = _list;
				FreeAndNil(ref tempObject);
				_list = (TElStringList)tempObject;
			}

		}

		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88122, "Cannot clone this container");

		}

		public override void Lock()
		{
			this.CheckOpened();
			// Lock takes the shared resource for writing, so it is exclusive, and each Lock must
			// be paired with an Unlock. Both require an open container, so closing in between
			// makes Unlock throw.
			FLock.WaitToWrite();

		}

		public override void Unlock()
		{
			this.CheckOpened();
			FLock.Done();

		}

		public override void Update(TElCPParameters Params = null)
		{
		}

		public override void Commit(TElCPParameters Params = null)
		{
		}

		public override void Persistentiate(TElCPParameters Params = null)
		{
		}

		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = Default;
			return result;

		}

		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
		}

		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			// No container attribute is stored, so Protected is always reported false and the
			// caller's default comes back.
			Protected = false;
			byte[] result = Default;
			return result;

		}

		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
		}

		public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;

		}

		public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			bool result;
			// These two modes match the ones Open accepts. Any other mode makes Open fail with
			// 88115.
			result = (Mode == TSBKeyContainerAccessMode.kcamDefault) || (Mode == TSBKeyContainerAccessMode.kcamInstant);
			return result;

		}

		#endregion

		#region Internal

		/// <summary>
		/// Set only by Open and cleared only by Close; CheckOpened reads it at nearly every entry
		/// point.
		/// </summary>
		protected internal bool FOpened;

		/// <summary>
		/// Captured from the ReadOnly argument of Open and enforced by CheckNotReadOnly on every
		/// writing member.
		/// </summary>
		protected internal bool FReadOnly;

		/// <summary>
		/// Guards Lock and Unlock. It is owned by this container, created in the constructor and
		/// freed in Destroy.
		/// </summary>
		protected internal TElSharedResource FLock;

		protected internal override bool GetIsPersistent()
		{
			bool result = true;
			return result;

		}

		protected internal override bool GetIsReadOnly()
		{
			bool result = FReadOnly;
			return result;

		}

		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			TSBKeyContainerAccessMode result = TSBKeyContainerAccessMode.kcamInstant;
			return result;

		}

		protected internal override string GetID()
		{
			// The container has no ID of its own, which fits Open accepting only an empty ID.
			string result = "";
			return result;

		}

		protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");

		}

		protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
		{
			// Only the single unnamed container exists, so any non-empty ID is reported as not
			// found. The checks run before FOpened is set, so a failed Open leaves the container
			// closed.
			if (((ID == null) ? 0 : ID.Length) > 0)
				throw new EElKMIPCryptoProviderError(88114, "Key container not found");
			if (!((AccessMode == TSBKeyContainerAccessMode.kcamDefault) || (AccessMode == TSBKeyContainerAccessMode.kcamInstant)))
				throw new EElKMIPCryptoProviderError(88115, "Unsupported key container access mode");
			FOpened = true;
			FReadOnly = ReadOnly;

		}

		protected internal override void Close(TElCPParameters Params = null)
		{
			// Closing an already closed container throws 88116 rather than being ignored.
			this.CheckOpened();
			FOpened = false;

		}

		protected internal override void Delete(TElCPParameters Params = null)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");

		}

		/// <summary>
		/// Walks the session's refreshed object list and pages the entries accepted by
		/// ConditionFunc. Matches before StartIndex are counted but skipped, and at most MaxCount
		/// are added unless MaxCount is negative. Example: with StartIndex 2, MaxCount 3 and 10
		/// matches, matches 0 and 1 are skipped, 2 to 4 are added, and the result is 3. A null
		/// HandleList still gets the count returned.
		/// </summary>
		protected internal int ConditionallyListObjects(TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TSBKMIPConditionalListFunc ConditionFunc, TElCPParameters Params = null)
		{
			this.CheckOpened();
			TElKMIPSession session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession;
			if (session == null)
				throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
			ArrayList _objs = new ArrayList(); // of TElKMIPCryptoKeyContainerObjectContext
			int _result;
			string _assocWith;
			int _start;
			int i, stop;
			try
			{
				// The contexts that the session puts into the list are owned here and are freed in
				// the finally block, even when the filter throws.
				session.RefreshObjectList(_objs);
				// A non-empty association handle is turned into that object's ID attribute value,
				// and the condition functions receive this value rather than the raw handle.
				if (!StringIsEmpty(AssociatedWithHandle))
					_assocWith = StringOfBytes(session.GetAttributeValue(AssociatedWithHandle, SBCryptoProv.__Global.SB_OBJPROP_ID, EmptyArray()));
				else
					_assocWith = "";
				_result = 0;
				_start = 0;
				stop = _objs.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					// A null ConditionFunc accepts nothing, so the result is 0.
					if ((ConditionFunc != null) && ConditionFunc((object)this, (_objs[i] as TElKMIPCryptoKeyContainerObjectContext), ObjectType, _assocWith, null, Params))
					{
						if ((_start >= StartIndex) && ((_result < MaxCount) || (MaxCount < 0)))
						{
							if (HandleList != null)
								HandleList.Add((_objs[i] as TElKMIPCryptoKeyContainerObjectContext).UniqueIdentifier);
							_result++;
						}
						_start++;
					}
				}
			}
			finally
			{
				stop = _objs.Count - 1;
				for (i = 0; i <= stop; i++)
					(_objs[i] as TElKMIPCryptoKeyContainerObjectContext).Free();
				_objs.Clear();
			}
			return _result;

		}

		/// <summary>
		/// Accepts key objects only, and rejects every entry whenever a non-empty ObjType is given.
		/// Non-empty KEYPROP_ID and KEYPROP_SUBJECT values in Pars must match the entry's KeyID and
		/// Subject byte for byte. An association then matches either through the entry's own ID
		/// attribute or through its Links.
		/// </summary>
		protected internal bool KeyObjectConditionFunc(object Sender, TElKMIPCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, string AssociatedWithHandle, object Data, TElCPParameters Pars)
		{
			bool result;
			byte[] _assoc;
			TElKMIPSession session;
			if (((ObjType == null) ? 0 : ObjType.Length) > 0)
				result = false;
			else
			{
				result = ObjCtx.IsKeyObject();
				if (result && (Pars != null))
				{
					_assoc = GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ID, EmptyArray());
					if (((_assoc != null) ? _assoc.Length : 0) > 0)
						result = CompareContent(ObjCtx.KeyID, _assoc);
					// The subject is only tested while the ID test still holds, so each filter can
					// only narrow the result.
					if (result)
					{
						_assoc = GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, EmptyArray());
						if (((_assoc != null) ? _assoc.Length : 0) > 0)
							result = CompareContent(ObjCtx.Subject, _assoc);
					}
				}
				if (result && (!StringIsEmpty(AssociatedWithHandle)))
				{
					// Looking up each candidate's ID attribute queries the session once per key
					// that is still a candidate at this point.
					session = (FCryptoProvider as TElKMIPCryptoProvider).FKMIPSession;
					if (session == null)
						throw new EElKMIPCryptoProviderError(88104, "KMIP session not found");
					if (StringEquals(StringOfBytes(session.GetAttributeValue(ObjCtx.UniqueIdentifier, SBCryptoProv.__Global.SB_OBJPROP_ID, EmptyArray())), AssociatedWithHandle))
						result = true;
					else
						if (ObjCtx.Links.IndexOf(AssociatedWithHandle) > -1)
						result = true;
					else
						result = false;
				}
			}
			return result;

		}

		/// <summary>
		/// Accepts non-key objects, optionally narrowed to certificates or data by ObjType; an
		/// unknown ObjType rejects everything. Only certificates are filtered by ID, Subject and
		/// Issuer from Pars. An association matches on the entry's UniqueIdentifier, or on its
		/// Links for certificates only.
		/// </summary>
		protected internal bool NonKeyObjectConditionFunc(object Sender, TElKMIPCryptoKeyContainerObjectContext ObjCtx, byte[] ObjType, string AssociatedWithHandle, object Data, TElCPParameters Pars)
		{
			bool result;
			byte[] _assoc;
			result = !ObjCtx.IsKeyObject();
			if (result && (((ObjType != null) ? ObjType.Length : 0) > 0))
			{
				if (CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
					result = ObjCtx.IsCertificateObject();
				else
					if (CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
					result = ObjCtx.IsDataObject();
				else
					result = false;
			}
			if (result && ObjCtx.IsCertificateObject() && (Pars != null))
			{
				// The ID filter here is read from the SB_OBJPROP_ID parameter, while
				// KeyObjectConditionFunc reads SB_KEYPROP_ID; both compare against ObjCtx.KeyID.
				_assoc = GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_OBJPROP_ID, EmptyArray());
				if (((_assoc != null) ? _assoc.Length : 0) > 0)
					result = CompareContent(ObjCtx.KeyID, _assoc);
				if (result)
				{
					_assoc = GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, EmptyArray());
					if (((_assoc != null) ? _assoc.Length : 0) > 0)
						result = CompareContent(ObjCtx.Subject, _assoc);
					if (result)
					{
						_assoc = GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ISSUER, EmptyArray());
						if (((_assoc != null) ? _assoc.Length : 0) > 0)
							result = CompareContent(ObjCtx.Issuer, _assoc);
					}
				}
			}
			if (result && (!StringIsEmpty(AssociatedWithHandle)))
			{
				if (StringEquals(ObjCtx.UniqueIdentifier, AssociatedWithHandle))
					result = true;
				else
					if (ObjCtx.IsCertificateObject())
					result = ObjCtx.Links.IndexOf(AssociatedWithHandle) > -1;
				else
					result = false;
			}
			return result;

		}

		protected internal void CheckOpened()
		{
			if (!FOpened)
				throw new EElKMIPCryptoProviderError(88116, "Container not opened");

		}

		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
				throw new EElKMIPCryptoProviderError(88148, "Container is read-only");

		}

		protected internal string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			// A fresh provider key with the same algorithm and mode receives the caller's key
			// value. Only the KEYPROP_ID parameter is carried over, and only when it is non-empty.
			TElCustomCryptoKey _k = provider.CreateKey(Key.Algorithm, Key.Mode, null);
			try
			{
				_k.Value = Key.Value;
				if (Params != null)
				{
					byte[] _val = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
					if (_val != null? _val.Length > 0: false)
						_k.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, _val);
				}
				// Only the handle string leaves this method; the temporary key object is released
				// in finally, whether or not the assignments succeed.
				return _k.KeyHandle;
			}
			finally
			{
				provider.ReleaseKey(ref _k);
			}

		}

		protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			TElCPParameters _pars_ = null;
			byte[] p = null;
			byte[] g = null;
			byte[] val;
			TElCustomCryptoKey _k;
			int vallen;
			byte[] value = null;
			byte[] value2 = null;
			this.CheckOpened();
			this.CheckNotReadOnly();
			// Both handles are cleared first, so a run that yields no public handle leaves
			// PubKeyHandle empty.
			PubKeyHandle = "";
			PrivKeyHandle = "";
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			if (PrivKey == null)
				throw new EElKMIPCryptoProviderError(88070, "Invalid key material");
			// When only a private key is given and it also reports IsPublic, it serves as the
			// source of the public part as well.
			if ((PubKey == null) && PrivKey.IsPublic)
				PubKey = PrivKey;
			_pars_ = new TElCPParameters();
			try
			{
				// Every import carries the provider option that decides whether public key objects
				// are created, plus the caller's non-empty ID and Subject values.
				_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_KMIP_CREATE_PUBLIC, GetBufferFromBool((provider.Options as TElKMIPCryptoProviderOptions).CreatePublicKeyObjects), 0);
				if (Params != null)
				{
					val = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
					if (val != null? val.Length > 0: false)
						_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, val, 0);
					val = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
					if (val != null? val.Length > 0: false)
						_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, val, 0);
				}
				// For algorithm 29703 the DH_P and DH_G values are copied, and for 29701, 29702
				// and 29705 the EC_CURVE_INT value is copied. Each is taken from PubKey first and
				// from PrivKey when PubKey has none.
				if (PrivKey.Algorithm == 29703)
				{
					p = CloneArray(GetEitherKeyProp(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_DH_P));
					g = CloneArray(GetEitherKeyProp(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_DH_G));
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, p, 0);
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, g, 0);
				}
				else
					if ((PrivKey.Algorithm == 29701) || (PrivKey.Algorithm == 29702) || (PrivKey.Algorithm == 29705))
				{
					val = CloneArray(GetEitherKeyProp(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT));
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, val, 0);
				}
				// The first export is made with a zero length so that vallen receives the size
				// needed. The array is sized to that, filled by the second call, and trimmed to
				// the final vallen.
				vallen = 0;
				PrivKey.ExportSecret(ref value, 0, ref vallen, null);
				SetLength(ref value, vallen);
				PrivKey.ExportSecret(ref value, 0, ref vallen, null);
				SetLength(ref value, vallen);
				_k = provider.CreateKey(PrivKey.Algorithm, 0, null);
				try
				{
					_k.ImportSecret(value, 0, vallen, _pars_);
					PrivKeyHandle = _k.KeyHandle;
					// The import may already have produced a public object; its identifier comes
					// back as the KMIP_PUBLIC_UNIQUEIDENIFIER prop of the new key.
					value2 = _k.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER, EmptyArray());
					PubKeyHandle = StringOfBytes(value2);
					// The public part is imported into the same key object only when no public
					// handle came back from the secret import and a public key is available.
					if (StringIsEmpty(PubKeyHandle) && (PubKey != null))
					{
						vallen = 0;
						PubKey.ExportPublic(ref value, 0, ref vallen, null);
						SetLength(ref value, vallen);
						PubKey.ExportPublic(ref value, 0, ref vallen, null);
						SetLength(ref value, vallen);
						_k.ImportPublic(value, 0, vallen, _pars_);
						value2 = _k.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER, EmptyArray());
						PubKeyHandle = StringOfBytes(value2);
					}
				}
				finally
				{
					provider.ReleaseKey(ref _k);
				}
			}
			finally
			{
				object tempObject = _pars_;
				FreeAndNil(ref tempObject);
				_pars_ = (TElCPParameters)tempObject;
				// The parameter set and every temporary array are released on both success and
				// failure.
				ReleaseArrays(ref value2, ref value, ref p, ref g);
			}

		}

		protected internal string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			string result;
			TElCPParameters _pars_ = null;
			byte[] p = null;
			byte[] g = null;
			byte[] q = null;
			TElCustomCryptoKey _k;
			int vallen;
			byte[] value = null;
			byte[] value2 = null;
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			_pars_ = new TElCPParameters();
			try
			{
				_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_KMIP_CREATE_PUBLIC, GetBufferFromBool((provider.Options as TElKMIPCryptoProviderOptions).CreatePublicKeyObjects), 0);
				if (Params != null)
				{
					byte[] val = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
					if (val != null? val.Length > 0: false)
						_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, val, 0);
					val = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
					if (val != null? val.Length > 0: false)
						_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, val, 0);
				}
				// Domain parameters are copied by algorithm: DH_P and DH_G for 29703, DSA_P, DSA_Q
				// and DSA_G for 29698, and EC_CURVE_INT for 29701, 29702 and 29705. Other
				// algorithms get no extra parameters.
				if (Key.Algorithm == 29703)
				{
					p = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, null));
					g = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, null));
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, p, 0);
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, g, 0);
				}
				else
					if (Key.Algorithm == 29698)
				{
					p = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null));
					q = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null));
					g = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null));
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, p, 0);
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, q, 0);
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, g, 0);
				}
				else
					if ((Key.Algorithm == 29701) || (Key.Algorithm == 29702) || (Key.Algorithm == 29705))
				{
					p = CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, null));
					_pars_.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, p, 0);
				}
				// A key that holds secret material is exported and imported as a secret, so the
				// private form is stored. Otherwise only its public part is stored.
				if (Key.IsSecret)
				{
					vallen = 0;
					Key.ExportSecret(ref value, 0, ref vallen, null);
					SetLength(ref value, vallen);
					Key.ExportSecret(ref value, 0, ref vallen, null);
					SetLength(ref value, vallen);
				}
				else
				{
					vallen = 0;
					Key.ExportPublic(ref value, 0, ref vallen, null);
					SetLength(ref value, vallen);
					Key.ExportPublic(ref value, 0, ref vallen, null);
					SetLength(ref value, vallen);
				}
				_k = provider.CreateKey(Key.Algorithm, 0, null);
				try
				{
					// A secret import returns the key handle, while a public import returns the
					// public unique identifier that the key reports afterwards.
					if (Key.IsSecret)
					{
						_k.ImportSecret(value, 0, vallen, _pars_);
						result = _k.KeyHandle;
					}
					else
					{
						_k.ImportPublic(value, 0, vallen, _pars_);
						value2 = _k.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_KMIP_PUBLIC_UNIQUEIDENIFIER, EmptyArray());
						result = StringOfBytes(value2);
					}
					return result;
				}
				finally
				{
					provider.ReleaseKey(ref _k);
				}
			}
			finally
			{
				object tempObject = _pars_;
				FreeAndNil(ref tempObject);
				_pars_ = (TElCPParameters)tempObject;
				ReleaseArrays(ref value, ref value2, ref p, ref g, ref q);
			}

		}

		protected internal string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
		{
			string result;
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			// Params goes to both CreateKey and Generate. Bits is passed through unchanged.
			TElCustomCryptoKey _k = provider.CreateKey(Algorithm, 0, Params);
			try
			{
				_k.Generate(Bits, Params);
				result = _k.KeyHandle;
				return result;
			}
			finally
			{
				provider.ReleaseKey(ref _k);
			}

		}

		protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			this.CheckOpened();
			this.CheckNotReadOnly();
			PubKeyHandle = "";
			PrivKeyHandle = "";
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			TElCustomCryptoKey _k = provider.CreateKey(Algorithm, 0, null);
			try
			{
				_k.Generate(Bits, Params);
				// The two identifiers are read from fields of the KMIP key object after
				// generation, not through key props.
				PrivKeyHandle = (_k as TElKMIPCryptoKey).FUniqueIdentifier;
				PubKeyHandle = (_k as TElKMIPCryptoKey).FPublicUniqueIdentifier;
			}
			finally
			{
				provider.ReleaseKey(ref _k);
			}

		}

		protected internal string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			string result;
			this.CheckOpened();
			this.CheckNotReadOnly();
			TElKMIPCryptoProvider provider = FCryptoProvider as TElKMIPCryptoProvider;
			TElCustomCryptoObject _obj = provider.CreateObject(Params);
			try
			{
				(_obj as TElKMIPCryptoObject).FObjectClass = TSBKMIPCryptoObjectType.cotCert;
				(_obj as TElKMIPCryptoObject).FKeyID = GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, EmptyArray());
				_obj.PutData(Data, StartIndex, Size);
				result = _obj.ObjectHandle;
				return result;
			}
			finally
			{
				provider.ReleaseObject(ref _obj);
			}

		}

		protected internal string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			throw new EElKMIPCryptoProviderError(88066, "Feature not available");

		}

		/// <summary>
		/// Returns Key1's value for PropID, or Key2's when Key1 is null or gives a null or empty
		/// value. For example, a public key without DH_P falls back to the private key's DH_P.
		/// </summary>
		private static byte[] GetEitherKeyProp(TElCustomCryptoKey Key1, TElCustomCryptoKey Key2, byte[] PropID)
		{
			byte[] result = EmptyArray();
			if (Key1 != null)
				result = Key1.GetKeyProp(PropID, null);
			if ((((result != null) ? result.Length : 0) == 0) && (Key2 != null))
				result = Key2.GetKeyProp(PropID, null);
			return result;

		}

		#endregion

		public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
		{
			/// <summary>
			/// Created once in the static constructor and returned by GetMetaClass.
			/// </summary>
			public static readonly TElKMIPCryptoKeyContainer.MetaClass Instance;
			protected MetaClass() {}
			static MetaClass() { Instance = new TElKMIPCryptoKeyContainer.MetaClass(); }
			public override Type ActualType() { return typeof(TElKMIPCryptoKeyContainer); }
			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElKMIPCryptoKeyContainer(CryptoProvider); }
		}

	}
}
