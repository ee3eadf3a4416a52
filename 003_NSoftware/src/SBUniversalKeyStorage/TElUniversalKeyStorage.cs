/*
 * Presents one crypto-provider key container as indexed lists of keys and data objects. Open or
 * CreateNew gets the container from the working provider, which is the assigned one or else the
 * default manager's default, and RefreshContent mirrors the container's key IDs into FContexts.
 * AddKey, CreateKey and AddObject write to the container and then append one context for each ID
 * the container returns. Callers reach keys, objects and their attributes by list index, so
 * indexes shift after a removal. A non-null FContainer is the only open/closed flag, and Close
 * frees every context before it releases the container.
 */
using System;

using SBConstants;
using SBCryptoProv;
using SBCryptoProvManager;
using SBCryptoProvUtils;
using SBCustomCrypto;
using SBLists;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;
using SBStrUtils;
using SBUtils;

namespace SBUniversalKeyStorage 
{
	public class TElUniversalKeyStorage : SBBaseClasses.TSBComponentBase
	{
	    public class MetaClass
	    {
	        public static readonly MetaClass Instance = new MetaClass();

	        protected MetaClass() { }

	        public virtual Type ActualType() 
	        { 
	            return typeof(TElUniversalKeyStorage); 
	        }

	        virtual public Object @new()
	        {
	            return new TElUniversalKeyStorage();
	        }

	        public virtual int ListStorages(TElCustomCryptoProvider CryptoProvider, TElStringList IDList) 
	        {
	            return SBUniversalKeyStorage.TElUniversalKeyStorage.ListStoragesImpl(this, CryptoProvider, IDList);
	        }

	    }

	    public virtual MetaClass GetMetaClass() 
	    {
	        return TElUniversalKeyStorage.MetaClass.Instance;
	    }
	    /// <summary>
	    /// The caller's chosen provider. It may stay null, and then GetWorkingCryptoProvider falls
	    /// back to the default provider.
	    /// </summary>
	    protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// The open container. It is non-null exactly while the storage is open, and InternalClose
		/// resets it even when releasing the container fails.
		/// </summary>
		protected internal TElCustomCryptoKeyContainer FContainer;
		/// <summary>
		/// Holds one TElUniversalKeyStorageContext per key ID. Positions in this list are the
		/// public key indexes used by Keys, KeyIDs, RemoveKey and the Find methods.
		/// </summary>
		protected internal ArrayList FContexts;
		/// <summary>
		/// Holds data-object contexts. In this class, entries are appended only by AddObject.
		/// </summary>
		protected internal ArrayList FObjectContexts;
		/// <summary>
		/// Holds contexts whose keys disappeared from the container during RefreshContent. They are
		/// invalidated instead of freed, and InternalClose frees them.
		/// </summary>
		protected internal ArrayList FOrphanage;
		/// <summary>
		/// Starts at -1. SetupOptionalGenerateParameters uses it only when it lies between 25088
		/// and 25168.
		/// </summary>
		protected internal int FDefaultECCurve;
		/// <summary>
		/// Refused while open, because InternalClose releases the container through the provider
		/// resolved at close time, and that must be the same provider that opened it.
		/// </summary>
		protected internal void SetCryptoProvider(TElCustomCryptoProvider Value)
		{
			if (FContainer != null) 
			{
				throw new EElUniversalKeyStorageError("Cannot change the cryptoprovider for an opened storage");
			}
			FCryptoProvider = Value;
		}

		protected internal void CheckStorageOpened()
		{
			if (FContainer == null) 
			{
				throw new EElUniversalKeyStorageError("Storage is not opened");
			}
		}

		protected internal void CheckStorageNotOpened()
		{
			if (FContainer != null) 
			{
				throw new EElUniversalKeyStorageError("Storage is already open");
			}
		}

		/// <summary>
		/// Resolved on each call instead of being cached. It throws when no provider is assigned
		/// and the default manager has no default provider either.
		/// </summary>
		protected internal TElCustomCryptoProvider GetWorkingCryptoProvider()
		{
			TElCustomCryptoProvider result;
			if (FCryptoProvider != null) 
			{
				result = FCryptoProvider;
			}
			else
			{
				result = SBCryptoProvManager.__Global.DefaultCryptoProviderManager().DefaultCryptoProvider;
			}
			if (result == null) 
			{
				throw new EElUniversalKeyStorageError("Cryptoprovider not found");
			}
			return result;
		}

		/// <summary>
		/// An empty ID, as passed by CreateNew(bool), goes to the provider unchanged. The content
		/// is read at once so that KeyCount covers any keys the container already holds.
		/// </summary>
		protected internal virtual void InternalCreate(bool Persistent, string ID)
		{
			TElCustomCryptoProvider cp;
			cp = GetWorkingCryptoProvider();
			FContainer = cp.CreateKeyContainer(Persistent, ID, TSBKeyContainerAccessMode.kcamDefault, null);
			RefreshContent();
		}

		protected internal virtual void InternalOpen(string ID)
		{
			TElCustomCryptoProvider cp;
			cp = GetWorkingCryptoProvider();
			FContainer = cp.OpenKeyContainer(ID, TSBKeyContainerAccessMode.kcamDefault, false, null);
			RefreshContent();
		}

		/// <summary>
		/// Order matters here: contexts are freed first, then the lists are cleared, then the
		/// container is released, and FContainer is always set to null. Each step sits in a finally
		/// block, so a failure in one step does not skip the later ones.
		/// </summary>
		protected internal virtual void InternalClose()
		{
			int i;
			TElCustomCryptoProvider cp;
			try 
			{
				cp = GetWorkingCryptoProvider();
				try 
				{
					try 
					{
						{
							// Counted-loop idiom used throughout this file: the body runs for 0 to
							// stop, and the guard skips it when the list is empty, because stop is
							// then -1.
							int stop = FContexts.Count - 1;
							i = 0;
							if (i <= stop)
							do 
							{
								((TElUniversalKeyStorageContext)FContexts[i]).Free();
								i ++;
							} 
							while (!(i == stop + 1)); 
						}

						{
							int stop = FOrphanage.Count - 1;
							i = 0;
							if (i <= stop)
							do 
							{
								((TElUniversalKeyStorageContext)FOrphanage[i]).Free();
								i ++;
							} 
							while (!(i == stop + 1)); 
						}

						{
							int stop = FObjectContexts.Count - 1;
							i = 0;
							if (i <= stop)
							do 
							{
								((TElUniversalObjectStorageContext)FObjectContexts[i]).Free();
								i ++;
							} 
							while (!(i == stop + 1)); 
						}
					}
					finally 
					{
						FContexts.Clear();
						FOrphanage.Clear();
						FObjectContexts.Clear();
					}
				}
				finally 
				{
					// Passed by ref, so the provider receives the field itself rather than a copy
					// of the reference.
					cp.ReleaseKeyContainer(ref FContainer);
				}
			}
			finally 
			{
				// Runs even if freeing or releasing throws, so the storage always ends up in the
				// closed state.
				FContainer = null;
			}
		}

		/// <summary>
		/// Reconciles FContexts with the container's current key IDs. Example: contexts A and B,
		/// with the container listing B and C, leaves A invalidated in FOrphanage, B kept, and a
		/// new context C appended after B.
		/// </summary>
		protected internal virtual void RefreshContent()
		{
			TElStringList keys;
			TElUniversalKeyStorageContext ctx;
			int Result;
			int i;
			keys = new TElStringList();
			try 
			{
				FContainer.ListKeys(keys, "", null);
				i = 0;
				// i advances only when a context is kept, because RemoveAt shifts the next context
				// into slot i.
				while (i < FContexts.Count)
				{
					ctx = (TElUniversalKeyStorageContext)FContexts[i];
					Result = keys.IndexOf(ctx.KeyID);
					if (Result < 0)
					{
						ctx.Invalidate();
						FOrphanage.Add(ctx);
						FContexts.RemoveAt(i);
					}
					else
					{
						// Dropping the matched ID leaves only IDs without a context in keys. If an
						// ID is listed twice, one copy matches and the other gets a new context.
						keys.RemoveAt(Result);
						i ++;
					}
				}
				{
					int stop = keys.Count - 1;
					i = 0;
					if (i <= stop)
					do 
					{
						ctx = new TElUniversalKeyStorageContext(FContainer, keys[i]);
						FContexts.Add(ctx);
						i ++;
					} 
					while (!(i == stop + 1)); 
				}
			}
			finally 
			{
				object param = keys;
				SBUtils.__Global.FreeAndNil(ref param);
				keys = (TElStringList)param;
			}
		}

		/// <summary>
		/// The index is not range-checked here, so a bad index surfaces as the ArrayList's
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected internal TElKeyMaterial GetKey(int Index)
		{
			TElKeyMaterial result;
			result = ((TElUniversalKeyStorageContext)FContexts[Index]).KeyMaterial;
			return result;
		}

		protected internal byte[] GetKeyKeyID(int Index)
		{
			byte[] result;
			result = ((TElUniversalKeyStorageContext)FContexts[Index]).KeyKeyID;
			return result;
		}

		protected internal int GetKeyCount()
		{
			int result;
			result = FContexts.Count;
			return result;
		}

		protected internal string GetKeyID(int Index)
		{
			string result;
			result = ((TElUniversalKeyStorageContext)FContexts[Index]).KeyID;
			return result;
		}

		protected internal virtual string GetID()
		{
			string result;
			result = FContainer.ID;
			return result;
		}

		protected internal byte[] GetObject(int Index)
		{
			byte[] result;
			result = ((TElUniversalObjectStorageContext)FObjectContexts[Index]).ObjectValue;
			return result;
		}

		protected internal int GetObjectCount()
		{
			int result;
			result = FObjectContexts.Count;
			return result;
		}

		/// <summary>
		/// Sets a curve property only for algorithm 29701. A curve in FDefaultECCurve's accepted
		/// range is used as is; otherwise the curve is picked from the bit size.
		/// </summary>
		protected internal void SetupOptionalGenerateParameters(int Algorithm, int Bits, TElCPParameters Pars)
		{
			int[] cbs;
			int[] cbids;
			int i;
			// cbs and cbids are parallel 26-entry tables, which is why the loop stops at index 25.
			// Entry i of cbs selects entry i of cbids.
			cbs = new int[]{112, 113, 128, 131, 160, 163, 176, 191, 192, 193, 208, 224, 233, 239, 256, 272, 283, 304, 359, 368, 384, 409, 431, 512, 521, 571};
			cbids = new int[]{25089, 25104, 25091, 25106, 25093, 25108, 25130, 25131, 25096, 25111, 25136, 25098, 25113, 25115, 25100, 25142, 25116, 25143, 25144, 25145, 25102, 25118, 25146, 25165, 25103, 25120};
			if (Algorithm == 29701) 
			{
				// The default -1 fails this range test, so a fresh storage always takes the
				// bit-size lookup.
				if (!(FDefaultECCurve >= 25088 && FDefaultECCurve <= 25168))
				{
					{
						int stop = 25;
						i = 0;
						if (i <= stop)
						do 
						{
							// Needs an exact match. For example, Bits 256 is found at index 14 and
							// adds 25100. A bit size missing from cbs adds no curve, leaving the
							// choice to the container.
							if (Bits == cbs[i])
							{
								Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(cbids[i]), 
									0);
								break;
							}
							i ++;
						} 
						while (!(i == stop + 1)); 
					}
				}
				else
				{
					Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE_INT, SBCryptoProvUtils.__Global.GetBufferFromInteger(FDefaultECCurve), 
						0);
				}
			}
		}

		/// <summary>
		/// Exposed under the indexer name Keys and returns the KeyMaterial of the context at Index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Keys")]
		public TElKeyMaterial this[int Index]
		{
			get { return GetKey(Index); }
		}

		public int KeyCount
		{
			get { return GetKeyCount(); }
		}

		/// <summary>
		/// SpecialName marks this as an accessor of an indexed KeyIDs property. It returns the
		/// context's KeyKeyID bytes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_KeyIDs(int Index)
		{
			return GetKeyKeyID(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_Objects(int Index)
		{
			return GetObject(Index);
		}

		public int ObjectCount
		{
			get { return GetObjectCount(); }
		}

		public string ID
		{
			get { return GetID(); }
		}

		public TElCustomCryptoProvider CryptoProvider
		{
			get { return FCryptoProvider; }
			set { SetCryptoProvider(value); }
		}

		public int DefaultECCurve
		{
			get { return FDefaultECCurve; }
			set { FDefaultECCurve = value; }
		}

		/// <summary>
		/// Uses the given provider directly; unlike Open, it does not fall back to the default
		/// provider.
		/// </summary>
		public static int ListStorages(TElCustomCryptoProvider CryptoProvider, TElStringList IDList)
		{
			return ListStoragesImpl(TElUniversalKeyStorage.MetaClass.Instance, CryptoProvider, IDList);
		}

		/// <summary>
		/// No container is opened here; the lists start empty and DefaultECCurve starts at -1.
		/// </summary>
		public TElUniversalKeyStorage() : base()
		{
			FContainer = null;
			FContexts = new ArrayList();
			FObjectContexts = new ArrayList();
			FOrphanage = new ArrayList();
			FDefaultECCurve = -1;
		}

		/// <summary>
		/// Closes first if the storage is open, so contexts are freed before the lists holding
		/// them. base.Destroy runs even if that fails.
		/// </summary>
		public override void Destroy()
		{
			try 
			{
				if (FContainer != null) 
				{
					Close();
				}
				object param = FContexts;
				SBUtils.__Global.FreeAndNil(ref param);
				FContexts = (ArrayList)param;
				param = FObjectContexts;
				SBUtils.__Global.FreeAndNil(ref param);
				FObjectContexts = (ArrayList)param;
				param = FOrphanage;
				SBUtils.__Global.FreeAndNil(ref param);
				FOrphanage = (ArrayList)param;
			}
			finally 
			{
				base.Destroy();
			}
		}

		/// <summary>
		/// Both overloads refuse to run on an already open storage, so an open container is never
		/// overwritten without being released.
		/// </summary>
		public void CreateNew(bool Persistent)
		{
			CheckStorageNotOpened();
			InternalCreate(Persistent, "");
		}

		public void CreateNew(bool Persistent, string StorageID)
		{
			CheckStorageNotOpened();
			InternalCreate(Persistent, StorageID);
		}

		public void Open()
		{
			CheckStorageNotOpened();
			InternalOpen("");
		}

		public void Open(string StorageID)
		{
			CheckStorageNotOpened();
			InternalOpen(StorageID);
		}

		public void Close()
		{
			CheckStorageOpened();
			InternalClose();
		}

		/// <summary>
		/// Hands pending changes to the container. Whether anything is deferred depends on the
		/// container's access mode (see IsTransactional).
		/// </summary>
		public void Commit()
		{
			CheckStorageOpened();
			FContainer.Commit(null);
		}

		/// <summary>
		/// The container reloads its state first, so RefreshContent reconciles against current IDs
		/// and not cached ones.
		/// </summary>
		public void Refresh()
		{
			CheckStorageOpened();
			FContainer.Update(null);
			RefreshContent();
		}

		/// <summary>
		/// True only when the container's access mode is kcamTransacted.
		/// </summary>
		public bool IsTransactional()
		{
			bool result;
			CheckStorageOpened();
			result = FContainer.AccessMode == TSBKeyContainerAccessMode.kcamTransacted;
			return result;
		}

		/// <summary>
		/// Copies private parts by default.
		/// </summary>
		public int AddKey(TElKeyMaterial Key)
		{
			int result;
			result = AddKey(Key, true);
			return result;
		}

		public int AddKey(TElKeyMaterial Key, bool CopyPrivateKey)
		{
			int result;
			// EmptyArray fails the length test in the main overload, so no SB_KEYPROP_ID is set.
			result = AddKey(Key, CopyPrivateKey, SBUtils.__Global.EmptyArray());
			return result;
		}

		/// <summary>
		/// Returns the index of the last context added: the private-key context when its ID differs
		/// from the public one, otherwise the public one. If the container returns no IDs, it
		/// returns -1.
		/// </summary>
		public int AddKey(TElKeyMaterial Key, bool CopyPrivateKey, byte[] KeyID)
		{
			string publK;
			string privK;
			TElUniversalKeyStorageContext ctx;
			TElCPParameters pars;
			int result;
			CheckStorageOpened();
			result = -1;
			publK = "";
			privK = "";
			pars = new TElCPParameters();
			try 
			{
				if (KeyID != null && ((System.Array)KeyID).Length > 0)
				{
					pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}
				// The single-key path covers symmetric keys and public-key material when private
				// parts are not requested or not present. The pair path therefore runs only for
				// public-key material with a secret key and CopyPrivateKey set. Any other key type
				// throws 151554.
				if ((Key is TElPublicKeyMaterial && (!CopyPrivateKey || !((TElPublicKeyMaterial)Key).SecretKey)) || Key is TElSymmetricKeyMaterial)
				{
					publK = FContainer.AddKey(Key.CryptoKey, pars);
				}
				else if (Key is TElPublicKeyMaterial && CopyPrivateKey)
				{
					FContainer.AddKeyPair(null, Key.CryptoKey, ref publK, ref privK, pars);
				}
				else
				{
					throw new EElUniversalKeyStorageError(151554, "Unsupported key type");
				}
				if (publK != null && publK.Length > 0)
				{
					ctx = new TElUniversalKeyStorageContext(FContainer, publK);
					result = FContexts.Add(ctx);
				}
				// If the container gives the same ID for both halves, only one context is added.
				if (privK != null && privK.Length > 0 && !SBStrUtils.__Global.StringEquals(publK, privK))
				{
					ctx = new TElUniversalKeyStorageContext(FContainer, privK);
					result = FContexts.Add(ctx);
				}
			}
			finally 
			{
				object param = pars;
				SBUtils.__Global.FreeAndNil(ref param);
				pars = (TElCPParameters)param;
			}
			return result;
		}

		public int CreateKey(int Algorithm, int Bits)
		{
			int result;
			result = CreateKey(Algorithm, Bits, SBUtils.__Global.EmptyArray());
			return result;
		}

		/// <summary>
		/// Generated keys are recorded just like added ones. For example, a pair returned as IDs
		/// "p" and "s" yields two contexts and returns the index of "s".
		/// </summary>
		public int CreateKey(int Algorithm, int Bits, byte[] KeyID)
		{
			string publK;
			string privK;
			TElUniversalKeyStorageContext ctx;
			TElCPParameters pars;
			int result;
			CheckStorageOpened();
			result = -1;
			publK = "";
			privK = "";
			pars = new TElCPParameters();
			try 
			{
				if (KeyID != null && ((System.Array)KeyID).Length > 0)
				{
					pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}
				// Must come before generation so that any curve property is in pars when the
				// container generates the key.
				SetupOptionalGenerateParameters(Algorithm, Bits, pars);
				// Symmetric algorithms give one ID in publK, and public-key algorithms fill publK
				// and privK. Any other algorithm throws 151554.
				if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				{
					publK = FContainer.GenerateKey(Algorithm, Bits, pars);
				}
				else if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				{
					FContainer.GenerateKeyPair(Algorithm, Bits, ref publK, ref privK, pars);
				}
				else
				{
					throw new EElUniversalKeyStorageError(151554, "Unsupported key type");
				}
				if (publK != null && publK.Length > 0)
				{
					ctx = new TElUniversalKeyStorageContext(FContainer, publK);
					result = FContexts.Add(ctx);
				}
				if (privK != null && privK.Length > 0 && !SBStrUtils.__Global.StringEquals(publK, privK))
				{
					ctx = new TElUniversalKeyStorageContext(FContainer, privK);
					result = FContexts.Add(ctx);
				}
			}
			finally 
			{
				object param = pars;
				SBUtils.__Global.FreeAndNil(ref param);
				pars = (TElCPParameters)param;
			}
			return result;
		}

		/// <summary>
		/// Removes by key handle when the context has loaded key material, and forgets that
		/// material afterwards; otherwise it removes by the stored ID string. The list entry is
		/// removed even if freeing the context throws.
		/// </summary>
		public void RemoveKey(int Index)
		{
			if (((TElUniversalKeyStorageContext)FContexts[Index]).FKeyMaterial != null)
			{
				FContainer.RemoveKey(((TElUniversalKeyStorageContext)FContexts[Index]).FKeyMaterial.CryptoKey, null);
				((TElUniversalKeyStorageContext)FContexts[Index]).FKeyMaterial.ForgetKey();
			}
			else
			{
				FContainer.RemoveKey(((TElUniversalKeyStorageContext)FContexts[Index]).FKeyID, null);
			}
			try 
			{
				((TElUniversalKeyStorageContext)FContexts[Index]).Free();
			}
			finally 
			{
				FContexts.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Always removes index 0, because each removal shifts the rest down.
		/// </summary>
		public void ClearKeys()
		{
			TElUniversalKeyStorage dThis;
			dThis = this;
			while (FContexts.Count > 0)
			{
				dThis.RemoveKey(0);
			}
		}

		/// <summary>
		/// The container filters its keys by KeyID. The result is the first context from StartFrom
		/// onward whose ID appears in that filtered list, or -1. A StartFrom past the last index
		/// gives -1.
		/// </summary>
		public int FindKey(byte[] KeyID, int StartFrom)
		{
			TElUniversalKeyStorage dThis;
			int i;
			TElStringList keys;
			int j;
			TElCPParameters pars;
			int result;
			result = -1;
			dThis = this;
			keys = new TElStringList();
			try 
			{
				pars = new TElCPParameters();
				try 
				{
					// KeyID is added even when it is empty, unlike in AddKey and AddObject.
					pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
					FContainer.ListKeys(keys, "", pars);
					{
						int stop = dThis.KeyCount - 1;
						i = StartFrom;
						if (i <= stop)
						do 
						{
							{
								int stop1 = keys.Count - 1;
								j = 0;
								if (j <= stop1)
								do 
								{
									// Each context is checked against every listed ID, so the cost
									// is the number of contexts times the number of matches.
									if (SBStrUtils.__Global.StringEquals(((TElUniversalKeyStorageContext)FContexts[i]).FKeyID, keys[j]))
									{
										result = i;
										break;
									}
									j ++;
								} 
								while (!(j == stop1 + 1)); 
							}

							if (result >= 0)
							{
								break;
							}
							i ++;
						} 
						while (!(i == stop + 1)); 
					}
				}
				finally 
				{
					object param = pars;
					SBUtils.__Global.FreeAndNil(ref param);
					pars = (TElCPParameters)param;
				}
			}
			finally 
			{
				object param = keys;
				SBUtils.__Global.FreeAndNil(ref param);
				keys = (TElStringList)param;
			}
			return result;
		}

		public int FindKey(byte[] KeyID)
		{
			int result;
			result = FindKey(KeyID, 0);
			return result;
		}

		/// <summary>
		/// Compares each context's attribute value byte-wise with AttrValue, starting at StartFrom.
		/// A missing attribute is read as an empty array, and the protection flag is ignored.
		/// </summary>
		public int FindKeyByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			TElUniversalKeyStorage dThis;
			int i;
			bool prot;
			int result;
			result = -1;
			dThis = this;
			prot = false;
			{
				int stop = dThis.KeyCount - 1;
				i = StartFrom;
				if (i <= stop)
				do 
				{
					if (SBUtils.__Global.CompareContent(((TElUniversalKeyStorageContext)FContexts[i]).GetAttribute(AttrID, ref prot, SBUtils.__Global.EmptyArray()), AttrValue))
					{
						result = i;
						break;
					}
					i ++;
				} 
				while (!(i == stop + 1)); 
			}

			return result;
		}

		public int AddObject(byte[] ObjectValue)
		{
			int result;
			result = AddObject(ObjectValue, SBUtils.__Global.EmptyArray());
			return result;
		}

		/// <summary>
		/// Throws 151556 if the container returns no ID. A null ObjectValue is sent with length 0.
		/// </summary>
		public int AddObject(byte[] ObjectValue, byte[] KeyID)
		{
			TElCPParameters pars;
			string id;
			TElUniversalObjectStorageContext objCtx;
			int result;
			result = -1;
			pars = new TElCPParameters();
			try 
			{
				if (KeyID != null && ((System.Array)KeyID).Length > 0)
				{
					pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
				}
				id = FContainer.AddObject(SBCryptoProv.__Global.SB_OBJTYPE_DATA, ObjectValue, 0, ObjectValue != null ? ObjectValue.Length : 0, pars);
				if (id != null && id.Length > 0)
				{
					objCtx = new TElUniversalObjectStorageContext(this, FContainer, id);
					result = FObjectContexts.Add(objCtx);
				}
				else
				{
					throw new EElUniversalKeyStorageError(151556, "Failed to add object");
				}
			}
			finally 
			{
				object param = pars;
				SBUtils.__Global.FreeAndNil(ref param);
				pars = (TElCPParameters)param;
			}
			return result;
		}

		/// <summary>
		/// Deletes the object in the container by its ID and then frees the context. The list entry
		/// is removed even if freeing fails.
		/// </summary>
		public void RemoveObject(int Index)
		{
			FContainer.RemoveObject(((TElUniversalObjectStorageContext)FObjectContexts[Index]).FObjectID, null);
			try 
			{
				((TElUniversalObjectStorageContext)FObjectContexts[Index]).Free();
			}
			finally 
			{
				FObjectContexts.RemoveAt(Index);
			}
		}

		/// <summary>
		/// Always removes index 0, for the same reason as ClearKeys.
		/// </summary>
		public void ClearObjects()
		{
			TElUniversalKeyStorage dThis;
			dThis = this;
			while (FObjectContexts.Count > 0)
			{
				dThis.RemoveObject(0);
			}
		}

		/// <summary>
		/// Works like FindKey, but over data objects listed by the container for the given KeyID.
		/// </summary>
		public int FindObject(byte[] KeyID, int StartFrom)
		{
			TElUniversalKeyStorage dThis;
			int i;
			TElStringList keys;
			int j;
			TElCPParameters pars;
			int result;
			result = -1;
			dThis = this;
			keys = new TElStringList();
			try 
			{
				pars = new TElCPParameters();
				try 
				{
					pars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, KeyID, 0);
					FContainer.ListObjects(keys, SBCryptoProv.__Global.SB_OBJTYPE_DATA, "", pars);
					{
						int stop = dThis.ObjectCount - 1;
						i = StartFrom;
						if (i <= stop)
						do 
						{
							{
								int stop1 = keys.Count - 1;
								j = 0;
								if (j <= stop1)
								do 
								{
									if (SBStrUtils.__Global.StringEquals(((TElUniversalObjectStorageContext)FObjectContexts[i]).FObjectID, keys[j]))
									{
										result = i;
										break;
									}
									j ++;
								} 
								while (!(j == stop1 + 1)); 
							}

							if (result >= 0)
							{
								break;
							}
							i ++;
						} 
						while (!(i == stop + 1)); 
					}
				}
				finally 
				{
					object param = pars;
					SBUtils.__Global.FreeAndNil(ref param);
					pars = (TElCPParameters)param;
				}
			}
			finally 
			{
				object param = keys;
				SBUtils.__Global.FreeAndNil(ref param);
				keys = (TElStringList)param;
			}
			return result;
		}

		public int FindObject(byte[] KeyID)
		{
			int result;
			result = FindObject(KeyID, 0);
			return result;
		}

		/// <summary>
		/// Works like FindKeyByAttribute, but over object contexts.
		/// </summary>
		public int FindObjectByAttribute(byte[] AttrID, byte[] AttrValue, int StartFrom = 0)
		{
			TElUniversalKeyStorage dThis;
			int i;
			bool prot;
			int result;
			result = -1;
			dThis = this;
			prot = false;
			{
				int stop = dThis.ObjectCount - 1;
				i = StartFrom;
				if (i <= stop)
				do 
				{
					if (SBUtils.__Global.CompareContent(((TElUniversalObjectStorageContext)FObjectContexts[i]).GetAttribute(AttrID, ref prot, SBUtils.__Global.EmptyArray()), AttrValue))
					{
						result = i;
						break;
					}
					i ++;
				} 
				while (!(i == stop + 1)); 
			}

			return result;
		}

		/// <summary>
		/// Default and Protected pass straight through to the context, which decides the value
		/// returned for a missing attribute.
		/// </summary>
		public byte[] GetKeyAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] result;
			result = ((TElUniversalKeyStorageContext)FContexts[Index]).GetAttribute(AttrID, ref Protected, Default);
			return result;
		}

		/// <summary>
		/// Writes through the context at Index; as elsewhere, the index is not range-checked here.
		/// </summary>
		public void SetKeyAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			((TElUniversalKeyStorageContext)FContexts[Index]).SetAttribute(AttrID, AttrValue, Protected);
		}

		public byte[] GetObjectAttribute(int Index, byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			byte[] result;
			result = ((TElUniversalObjectStorageContext)FObjectContexts[Index]).GetAttribute(AttrID, ref Protected, Default);
			return result;
		}

		public void SetObjectAttribute(int Index, byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			((TElUniversalObjectStorageContext)FObjectContexts[Index]).SetAttribute(AttrID, AttrValue, Protected);
		}

		/// <summary>
		/// _ClassType is taken so the meta class and the static form share this body. IDList is
		/// filled by the provider, and its return value is passed back as is.
		/// </summary>
		public static int ListStoragesImpl(TElUniversalKeyStorage.MetaClass _ClassType, TElCustomCryptoProvider CryptoProvider, TElStringList IDList)
		{
			int result;
			result = CryptoProvider.ListKeyContainers(IDList, null);
			return result;
		}

	}
}
