/*
 * Keeps a key container in memory as a TElBuiltInCryptoKeyContainerFile and reads or writes it
 * whole through the attached file-system adapter, using the container ID as the file name. Each
 * key or object entry is exposed to callers as a numeric handle string. FObjectList holds one
 * context per entry, which also records the key or object instances acquired from it. Open or
 * CreateNew must run before most calls, which check FOpened. Additions and removals change only
 * memory until Commit or Persistentiate writes the file, and Update discards them by reloading.
 * Listing walks the contexts through one of two filter callbacks, and password prompts from the
 * file are forwarded to events on the built-in provider.
 */
namespace SBCryptoProvBuiltIn
{
	using System;
	using System.IO;

	using SBCryptoProv;

	/// <summary>
	/// Reset returns the container to a closed, empty state. Open, CreateNew, Close, Update and
	/// Destroy all call it before completing their own work.
	/// </summary>
	public class TElBuiltInCryptoKeyContainer : TElCustomCryptoKeyContainer
	{
		/// <summary>
		/// Set only after a container has been fully created or loaded. CheckOpened throws while it
		/// is false, and Reset clears it.
		/// </summary>
		protected internal bool FOpened;
		
		/// <summary>
		/// Taken from the Open argument. CheckNotReadOnly, Commit and Persistentiate refuse writes
		/// while it is true, and CreateNew and Reset clear it.
		/// </summary>
		protected internal bool FReadOnly;
		
		/// <summary>
		/// Shared-resource lock used here only by Lock and Unlock. The container's own methods do
		/// not take it, so callers must pair those two calls themselves.
		/// </summary>
		protected internal SBSharedResource.TElSharedResource FLock;
		
		/// <summary>
		/// In-memory image of the container: key entries, object entries and container attributes.
		/// Its password events are wired to this class's handlers in the constructor.
		/// </summary>
		protected internal TElBuiltInCryptoKeyContainerFile FContainerFile;
		
		/// <summary>
		/// Adapter path of the backing file. An empty value means the container lives only in
		/// memory, which is what GetIsPersistent reports.
		/// </summary>
		protected internal string FContainerID;
		
		/// <summary>
		/// One TElBuiltInCryptoKeyContainerObjectContext per key or object entry, carrying its
		/// handle and the instances acquired from it. The contexts are owned by this list and freed
		/// on removal or Reset.
		/// </summary>
		protected internal SBLists.ArrayList FObjectList;
		
		/// <summary>
		/// Next handle to hand out. Reset sets it back to 1, so after every open or reload, handle
		/// strings from before may name a different entry.
		/// </summary>
		protected internal long FNextAvailableHandle;

		/// <summary>
		/// Persistent means a non-empty ID; a null ID and an empty one both count as length 0.
		/// </summary>
		protected internal override bool GetIsPersistent()
		{
			bool result;
			string LContainerID;
			
			LContainerID = FContainerID;
			
			result = !((LContainerID == null ? 0 : LContainerID.Length) == 0);
			
			return result;
		}

		protected internal override bool GetIsReadOnly()
		{
			bool result;
			result = FReadOnly;
			return result;
		}

		/// <summary>
		/// Reports transactional whatever mode Open was given, matching how changes stay in
		/// FContainerFile until Commit writes them.
		/// </summary>
		protected internal override TSBKeyContainerAccessMode GetAccessMode()
		{
			TSBKeyContainerAccessMode result;
			result = TSBKeyContainerAccessMode.kcamTransactional;
			return result;
		}

		protected internal override string GetID()
		{
			string result;
			result = FContainerID;
			return result;
		}

		/// <summary>
		/// With a non-empty ID, creates the backing file and writes the freshly reset, empty
		/// container into it. With an empty ID the container stays in memory only. The Persistent
		/// and AccessMode arguments are not consulted.
		/// </summary>
		protected internal override void CreateNew(bool Persistent, string ID,
			TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			Stream LStream = null;

			// Reset runs first so the file written below holds no entries from a previous
			// container and handles start at 1.
			Reset();
			
			if ((ID == null ? 0 : ID.Length) > 0)
			{
				LFSAdapter = FContainerFile.CurrentFSAdapter();
				if (LFSAdapter == null)
					throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");

				// An existing file with this ID raises an error before anything is written, so
				// CreateNew never overwrites.
				if (LFSAdapter.FileExists(ID))
					throw new EElBuiltInCryptoProviderError(88141, "Container file already exists");

				if (LFSAdapter.GetFileStream(ID, 0x00000004, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref LStream) != 0)
					throw new EElBuiltInCryptoProviderError(88142, "Cannot create container file");
				
				try
				{
					SaveContainerToStream(LStream);
				}
				finally
				{
					object LObj = LStream;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LStream = LObj as Stream;
				}
				// The ID is recorded only after the save succeeds; if the save throws, FOpened
				// stays false.
				FContainerID = ID;
			}
			else
				FContainerID = ID;
			
			// A newly created container is always writable.
			FOpened = true;
			FReadOnly = false;
		}

		/// <summary>
		/// Loads an existing container file into memory and gives every key and object in it a
		/// fresh handle.
		/// </summary>
		protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly,
			TElCPParameters Params = null)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			Stream LStream = null;
			int LResult;
			
			// Only the default and transactional modes are accepted, the same two that
			// SupportsAccessMode reports.
			switch (AccessMode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamTransactional: break;
				default:
					throw new EElBuiltInCryptoProviderError(88115, "Unsupported key container access mode");
			}
			
			if ((ID == null ? 0 : ID.Length) == 0)
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");

			LFSAdapter = FContainerFile.CurrentFSAdapter();
			if (LFSAdapter == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			// Reset comes after the argument and adapter checks, so those failures leave a
			// currently open container untouched. Any failure from here on leaves the container
			// closed and empty.
			Reset();
			
			// The file is opened deny-write only for the load and freed in the finally block, so
			// no stream to it stays open afterwards.
			LResult = LFSAdapter.GetFileStream(ID, 0x00000001, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref LStream);
			if (LResult != 0)
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				LoadContainerFromStream(LStream);
				// RefreshAll empties the context list, so every entry gets a new handle in file
				// order, keys first and then objects. Example: two keys and one object receive
				// handles 1, 2 and 3.
				UpdateObjectList(true);
			}
			finally
			{
				object LObj = LStream;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LStream = LObj as Stream;
			}
			
			// The flags and ID are set last, so an exception during the load leaves FOpened false.
			FOpened = true;
			FReadOnly = ReadOnly;
			FContainerID = ID;
		}

		/// <summary>
		/// Writes nothing and leaves no file open; unsaved changes are dropped by Reset.
		/// </summary>
		protected internal override void Close(TElCPParameters Params = null)
		{
			CheckOpened();
			Reset();
		}

		/// <summary>
		/// Closes the container and then deletes its backing file through the adapter.
		/// </summary>
		protected internal override void Delete(TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			
			string LContainerID;
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			
			// The ID is captured before Close, because the Reset inside Close clears FContainerID.
			LContainerID = FContainerID;
			Close();
			
			LFSAdapter = FContainerFile.CurrentFSAdapter();
			if (LFSAdapter == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");

			LFSAdapter.FileDelete(LContainerID);
		}

		/// <summary>
		/// Walks FObjectList in order and asks ConditionFunc whether each context matches. Matches
		/// before StartIndex are skipped, and at most MaxCount are taken; a negative MaxCount means
		/// no limit. Handles go into HandleList when it is non-null, and the return value counts
		/// the taken matches either way. Example: with seven matches, StartIndex 2 and MaxCount 3
		/// yield the third to fifth matches and return 3. A null ConditionFunc matches nothing.
		/// </summary>
		protected internal int ConditionallyListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType,
			string AssociatedWithHandle, int StartIndex, int MaxCount, TSBBuiltInConditionalListFunc ConditionFunc,
			TElCPParameters Params = null)
		{
			int LIndex;
			int LResultCount;
			int LMatchCount;
			TElBuiltInCryptoKeyContainerObjectContext LAssociatedWithObjCtx;
			long LAssociatedWithHandle;
			
			LResultCount = 0;
			LMatchCount = 0;
			
			CheckOpened();
			
			// AssociatedWithHandle is parsed with 0 as the fallback. When no context has that
			// handle, GetObjectByHandle returns null and the filter receives null, which behaves
			// the same as no association.
			if ((AssociatedWithHandle == null ? 0 : AssociatedWithHandle.Length) > 0)
			{
				LAssociatedWithHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(AssociatedWithHandle, 0);
				LAssociatedWithObjCtx = GetObjectByHandle(LAssociatedWithHandle);
			}
			else
				LAssociatedWithObjCtx = null;
			
			for (LIndex = 0; LIndex != FObjectList.Count; LIndex++)
			{
				if ((ConditionFunc != null) && ConditionFunc(this, FObjectList[LIndex] as TElBuiltInCryptoKeyContainerObjectContext, ObjectType, LAssociatedWithObjCtx, null, Params))
				{
					// LMatchCount counts every match, taken or not, so StartIndex is measured in
					// matches rather than list positions.
					if ((LMatchCount >= StartIndex) && ((MaxCount < 0) || (LResultCount < MaxCount)))
					{
						if (HandleList != null)
							HandleList.Add(SBCryptoProvUtils.__Global.GetStringFromInt64((FObjectList[LIndex] as TElBuiltInCryptoKeyContainerObjectContext).FHandle));
						LResultCount++;
					}
					LMatchCount++;
				}
			}

			return LResultCount;
		}

		/// <summary>
		/// Filter used by ListKeys. It matches key contexts only when ObjType is empty, then
		/// narrows the result by the key ID and subject given in Pars and by association.
		/// </summary>
		protected internal bool KeyObjectConditionFunc(object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx,
			byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, object Data, 
			TElCPParameters Pars)
		{
			bool result;
			byte[] LBuf;
			
			// Any non-empty ObjType makes this filter reject everything; ListKeys always passes an
			// empty array.
			result = !((ObjType == null) || (ObjType.Length == 0));
			
			if (result)
				result = false;
			else
			{
				result = ObjCtx.IsKeyObject();
				if (result && (Pars != null))
				{
					// A missing or empty ID or subject parameter imposes no constraint; a
					// non-empty one must equal the entry's value byte for byte.
					LBuf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ID,
						SBUtils.__Global.EmptyArray());
					if ((LBuf != null) && (LBuf.Length > 0))
						result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), LBuf);

					if (result)
					{
						LBuf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT,
							SBUtils.__Global.EmptyArray());
						
						if ((LBuf != null) && (LBuf.Length > 0))
							result = SBUtils.__Global.CompareContent(ObjCtx.Subject(), LBuf);
					}
				}

				// With an association, the associated entry always matches itself. Another key
				// entry matches when its KeyID equals that of an associated asymmetric key or
				// certificate, which is how the two halves of a pair, stored with one shared ID,
				// are linked. Anything else is rejected.
				if (result && (AssociatedWithObjCtx != null))
				{
					if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
						result = true;
					else if (ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo)
					{
						if (AssociatedWithObjCtx.IsKeyObject() && AssociatedWithObjCtx.IsAsymmetricKeyObject())
							result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						else
						{
							if (AssociatedWithObjCtx.IsCertificateObject())
								result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
							else
								result = false;
						}
					}
					else
						result = false;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Filter used by ListObjects. It excludes key entries, then filters by object type,
		/// certificate properties and association.
		/// </summary>
		protected internal bool NonKeyObjectConditionFunc(object Sender, TElBuiltInCryptoKeyContainerObjectContext ObjCtx, 
			byte[] ObjType, TElBuiltInCryptoKeyContainerObjectContext AssociatedWithObjCtx, object Data,
			TElCPParameters Pars)
		{
			bool result;
			byte[] LBuf;

			result = !(ObjCtx.FObject is TElBuiltInCryptoKeyContainerFileKeyInfo);
			// A non-empty ObjType must be the certificate or data type, and any other type matches
			// nothing. An empty ObjType lets both kinds through.
			if (result && (ObjType != null) && (ObjType.Length > 0))
			{
				if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
					result = ObjCtx.IsCertificateObject();
				else
				{
					if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
						result = ObjCtx.IsDataObject();
					else
						result = false;
				}
			}

			// Property filters apply only to certificates; data objects pass them unchecked. Each
			// non-empty parameter among ID, subject and issuer must match, checked in that order.
			if (result && ObjCtx.IsCertificateObject() && (Pars != null))
			{
				LBuf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_OBJPROP_ID,
					SBUtils.__Global.EmptyArray());
				if ((LBuf != null) && (LBuf.Length > 0))
					result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), LBuf);

				if (result)
				{
					LBuf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT,
						SBUtils.__Global.EmptyArray());
					if ((LBuf != null) && (LBuf.Length > 0))
						result = SBUtils.__Global.CompareContent(ObjCtx.Subject(), LBuf);

					if (result)
					{
						LBuf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ISSUER,
							SBUtils.__Global.EmptyArray());
						if ((LBuf != null) && (LBuf.Length > 0))
							result = SBUtils.__Global.CompareContent(ObjCtx.Issuer(), LBuf);
					}
				}
			}
			
			// With an association, the associated entry matches itself. A certificate matches an
			// associated asymmetric key or certificate by equal KeyID, and matches any other kind
			// of associated entry. Data objects never match a different entry.
			if (result && (AssociatedWithObjCtx != null))
			{
				if (ObjCtx.FHandle == AssociatedWithObjCtx.FHandle)
					result = true;
				else if (ObjCtx.IsCertificateObject())
				{
					if (AssociatedWithObjCtx.IsAsymmetricKeyObject())
						result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
					else
					{
						if (AssociatedWithObjCtx.IsCertificateObject())
							result = SBUtils.__Global.CompareContent(ObjCtx.KeyID(), AssociatedWithObjCtx.KeyID());
						else
							result = true;
					}
				}
				else
					result = false;
			}
			
			return result;
		}

		/// <summary>
		/// Guard called by most operations; it throws rather than returning a status.
		/// </summary>
		protected internal void CheckOpened()
		{
			if (!FOpened)
				throw new EElBuiltInCryptoProviderError(88116, "Container not opened");
		}

		/// <summary>
		/// Guard called by most mutating operations; Commit and Persistentiate test FReadOnly
		/// directly instead.
		/// </summary>
		protected internal void CheckNotReadOnly()
		{
			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
		}

		/// <summary>
		/// Exports the key's secret in standard format and stores it as a new key entry with
		/// optional label, ID and subject attributes and default protection. Returns the handle of
		/// the new entry. The caller keeps ownership of Key, because the entry holds only the
		/// exported bytes.
		/// </summary>
		protected internal string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			int LIndex;
			TElCPParameters LTempParams;
			byte[] LKeyData = null;
			byte[] LKeyLabel;
			byte[] LKeySubject;
			byte[] LKeyID;
			int I;
			long LHandle;

			CheckOpened();
			CheckNotReadOnly();
			
			
			LTempParams = new TElCPParameters();
			try
			{
				// The standard-format flag is also passed by AcquireKey when importing, so the
				// stored bytes round-trip.
				LTempParams.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));

				I = 0;
				Key.ExportSecret(ref LKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LKeyData, I);
				
				Key.ExportSecret(ref LKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LKeyData, I);
			}
			finally
			{
				object LObj = LTempParams;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LTempParams = LObj as TElCPParameters;
			}
			
			if (Params != null)
			{
				LKeyLabel = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				LKeySubject = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				LKeyID = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				LKeyLabel = SBUtils.__Global.EmptyArray();
				LKeySubject = SBUtils.__Global.EmptyArray();
				LKeyID = SBUtils.__Global.EmptyArray();
			}
			
			// A generated ID is used only when the caller gave none and the provider option asks
			// for it.
			if (((LKeyID == null ? 0 : LKeyID.Length) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				LKeyID = (FCryptoProvider as TElBuiltInCryptoProvider).GenerateKeyID();
			}
			
			LIndex = FContainerFile.AddKey();
			// This type code is one that AcquireKey accepts and imports with ImportSecret.
			FContainerFile[LIndex].EncapsulatedKey.KeyType = 0x00000004;
			FContainerFile[LIndex].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[LIndex].EncapsulatedKey.Value = LKeyData;

			// Each attribute is stored only when non-empty, so a missing label leaves no attribute
			// at all rather than an empty one.
			if ((LKeyLabel == null ? 0 : LKeyLabel.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LKeyLabel, 0x00000004);
			if ((LKeyID == null ? 0 : LKeyID.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LKeyID, 0x00000004);
			if ((LKeySubject == null ? 0 : LKeySubject.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, LKeySubject, 0x00000004);
			
			FContainerFile[LIndex].EncapsulatedKey.AddDefaultProtection();
			
			// The context holds the live file entry, so the handle and the entry stay tied
			// together until removal or Reset.
			LHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LHandle, FContainerFile[LIndex], true));
			return SBCryptoProvUtils.__Global.GetStringFromInt64(LHandle);
		}

		/// <summary>
		/// Stores a private and a public key entry from one pair and returns both handles. Both
		/// entries carry the same label, ID and subject, so the key filter can associate them by
		/// ID.
		/// </summary>
		protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey,
			ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
		{
			int LPubKeyIndex;
			int LPrivKeyIndex;
			TElCPParameters LTempParams;
			int I;
            TElBuiltInCryptoProvider LProv;		
			byte[] LPubKeyData = null;
			byte[] LPrivKeyData = null;
			byte[] LKeyLabel;
			byte[] LKeySubject;
			byte[] LKeyID;
			long LPubKeyHandle;
			long LPrivKeyHandle;

			CheckOpened();
			CheckNotReadOnly();
			
			// Both handles are cleared first, so a caller sees empty strings if anything below
			// throws.
			PubKeyHandle = "";
			PrivKeyHandle = "";
            LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			
			if (PrivKey == null)
				throw new EElBuiltInCryptoProviderError(88070, "Invalid key material");
				
			// With no separate public key, the public part is exported from the private key; this
			// is how GeneratePublicKeyPair calls this method.
			if (PubKey == null)
				PubKey = PrivKey;

			LTempParams = new TElCPParameters();
			try
			{
				LTempParams.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT,SBCryptoProvUtils.__Global.GetBufferFromBool(true));
			
				I = 0;
				PrivKey.ExportSecret(ref LPrivKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LPrivKeyData, I);
				
				PrivKey.ExportSecret(ref LPrivKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LPrivKeyData, I);
				
				I = 0;
				PubKey.ExportPublic(ref LPubKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LPubKeyData, I);
				
				PubKey.ExportPublic(ref LPubKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LPubKeyData, I);
			}
			finally
			{
				object LObj = LTempParams;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LTempParams = LObj as TElCPParameters;
			}
			
			if (Params != null)
			{
				LKeyLabel = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				LKeySubject = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				LKeyID = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				LKeyLabel = SBUtils.__Global.EmptyArray();
				LKeySubject = SBUtils.__Global.EmptyArray();
				LKeyID = SBUtils.__Global.EmptyArray();
			}
			
			if (((LKeyID == null ? 0 : LKeyID.Length) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				LKeyID = (FCryptoProvider as TElBuiltInCryptoProvider).GenerateKeyID();
			}
			
			LPrivKeyIndex = FContainerFile.AddKey();
			// The private entry gets the code that AcquireKey imports with ImportSecret, and the
			// public entry below gets the code it imports with ImportPublic.
			FContainerFile[LPrivKeyIndex].EncapsulatedKey.KeyType = 0x00000002;
			FContainerFile[LPrivKeyIndex].EncapsulatedKey.Algorithm = PrivKey.Algorithm;
			FContainerFile[LPrivKeyIndex].EncapsulatedKey.Value = LPrivKeyData;
			if ((LKeyLabel == null ? 0 : LKeyLabel.Length) > 0)
				FContainerFile[LPrivKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LKeyLabel, 0x00000004);
			if ((LKeyID == null ? 0 : LKeyID.Length) > 0)
				FContainerFile[LPrivKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LKeyID, 0x00000004);
			if ((LKeySubject == null ? 0 : LKeySubject.Length) > 0)
				FContainerFile[LPrivKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, LKeySubject, 0x00000004);
			FContainerFile[LPrivKeyIndex].EncapsulatedKey.AddDefaultProtection();
				
			LPubKeyIndex = FContainerFile.AddKey();
			FContainerFile[LPubKeyIndex].EncapsulatedKey.KeyType = 0x00000001;
			FContainerFile[LPubKeyIndex].EncapsulatedKey.Algorithm = PubKey.Algorithm;
			FContainerFile[LPubKeyIndex].EncapsulatedKey.Value = LPubKeyData;
			
			if ((LKeyLabel == null ? 0 : LKeyLabel.Length) > 0)
				FContainerFile[LPubKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LKeyLabel, 0x00000004);
			if ((LKeyID == null ? 0 : LKeyID.Length) > 0)
				FContainerFile[LPubKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LKeyID, 0x00000004);
			if ((LKeySubject == null ? 0 : LKeySubject.Length) > 0)
				FContainerFile[LPubKeyIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, LKeySubject, 0x00000004);
			FContainerFile[LPubKeyIndex].EncapsulatedKey.AddDefaultProtection();
			
			// Handles are taken private first. Example: with FNextAvailableHandle at 5, the
			// private key gets 5 and the public key 6.
			LPrivKeyHandle = GetNextAvailableHandle();
			LPubKeyHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LPrivKeyHandle, FContainerFile[LPrivKeyIndex], true));
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LPubKeyHandle, FContainerFile[LPubKeyIndex], true));
			
			PrivKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(LPrivKeyHandle);
			PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64(LPubKeyHandle);
		}

		/// <summary>
		/// Stores the public part of Key as a single public key entry, with the same attribute, ID
		/// and handle rules as AddSymmetricKey.
		/// </summary>
		protected internal string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
		{
			int LIndex;
			int I;
            TElBuiltInCryptoProvider LProv;		
			TElCPParameters LTempParams;
			byte[] LKeyData = null;
			byte[] LKeyLabel;
			byte[] LKeySubject;
			byte[] LKeyID;
			long LHandle;
			string result = "";

			CheckOpened();
			CheckNotReadOnly();
			
			LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			
			LTempParams = new TElCPParameters();
			try
			{
				LTempParams.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT,SBCryptoProvUtils.__Global.GetBufferFromBool(true));
				
				I = 0;
				// Uses ExportPublic with the same two-pass sizing. AddKey routes every public-key
				// algorithm here, so only the public part of such a key is kept.
				Key.ExportPublic(ref LKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LKeyData, I);
				
				Key.ExportPublic(ref LKeyData, 0, ref I, LTempParams);
				SBUtils.__Global.SetLength(ref LKeyData, I);
			}
			finally
			{
				object LObj = LTempParams;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LTempParams = LObj as TElCPParameters;
			}
			
			if (Params != null)
			{
				LKeyLabel = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
				LKeySubject = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
				LKeyID = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
			}
			else
			{
				LKeyLabel = SBUtils.__Global.EmptyArray();
				LKeySubject = SBUtils.__Global.EmptyArray();
				LKeyID = SBUtils.__Global.EmptyArray();
			}
			
			if (((LKeyID == null ? 0 : LKeyID.Length) == 0) && FCryptoProvider.Options.AutoGenerateKeyIDs)
			{
				LKeyID = (FCryptoProvider as TElBuiltInCryptoProvider).GenerateKeyID();
			}
			
			LIndex = FContainerFile.AddKey();
			FContainerFile[LIndex].EncapsulatedKey.KeyType = 0x00000001;
			FContainerFile[LIndex].EncapsulatedKey.Algorithm = Key.Algorithm;
			FContainerFile[LIndex].EncapsulatedKey.Value = LKeyData;
			
			if ((LKeyLabel == null ? 0 : LKeyLabel.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LKeyLabel, 0x00000004);
			if ((LKeyID == null ? 0 : LKeyID.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LKeyID, 0x00000004);
			if ((LKeySubject == null ? 0 : LKeySubject.Length) > 0)
				FContainerFile[LIndex].EncapsulatedKey.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, LKeySubject, 0x00000004);
			
			FContainerFile[LIndex].EncapsulatedKey.AddDefaultProtection();
			
			LHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LHandle, FContainerFile[LIndex], true));
			result = SBCryptoProvUtils.__Global.GetStringFromInt64(LHandle);
			return result;
		}

		/// <summary>
		/// Generates a temporary key of the given size and stores an exported copy through
		/// AddSymmetricKey. The temporary is released in the finally block even when storing fails,
		/// and the stored entry does not depend on it afterwards.
		/// </summary>
		protected internal string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
		{
			TElBuiltInCryptoProvider LProv;
			TElCustomCryptoKey LKey = null;

			CheckOpened();
			CheckNotReadOnly();
			
			LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			LKey = LProv.CreateKey(Algorithm, 0, null);
			try
			{
				LKey.Generate(Bits, Params, null, null);
				return AddSymmetricKey(LKey, Params);	
			}
			finally
			{
				LProv.ReleaseKey(ref LKey);
			}
		}

		/// <summary>
		/// The generated key is passed as the private key with a null public key, so
		/// AddPublicKeyPair derives both entries from it. The temporary is released in the finally
		/// block whatever happens.
		/// </summary>
		protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle,
			TElCPParameters Params)
		{
			TElBuiltInCryptoProvider LProv;
			TElCustomCryptoKey LKey = null;

			CheckOpened();
			CheckNotReadOnly();
			
			LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			LKey = LProv.CreateKey(Algorithm, 0, null);
			try
			{
				LKey.Generate(Bits, Params, null, null);
				AddPublicKeyPair(null, LKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
			}
			finally
			{
				LProv.ReleaseKey(ref LKey);
			}
		}

		/// <summary>
		/// Adds a certificate entry holding Size bytes of Data starting at StartIndex. ID, label,
		/// subject, issuer and serial number from Params are stored as attributes when non-empty.
		/// </summary>
		protected internal string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			int LIndex;
			TElBuiltInCryptoProvider LProv;
			byte[] LObjLabel, LObjSubject, LObjIssuer, LObjID, LObjSerNum;
			long LHandle;
			string result;

			CheckOpened();
			CheckNotReadOnly();
			
			LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			
			LIndex = FContainerFile.AddObject();
			
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.ObjectType = SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE;
			// The bytes are copied, so later changes to the caller's Data do not reach the stored
			// entry.
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.ObjectData = SBUtils.__Global.CloneArray(Data, StartIndex, Size);
			
			LObjID = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, 
				SBUtils.__Global.EmptyArray());
			if (((LObjID == null ? 0 : LObjID.Length) == 0) && LProv.Options.AutoGenerateKeyIDs)
				LObjID = LProv.GenerateKeyID();
			if ((LObjID != null) && (LObjID.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LObjID, 0x00000004);
			
			// Label, subject, issuer and serial number are read from the object-property
			// parameters, not the key ones.
			LObjLabel = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_LABEL, 
				SBUtils.__Global.EmptyArray());
			if ((LObjLabel != null) && (LObjLabel.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LObjLabel, 0x00000004);
			
			LObjSubject = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_SUBJECT, 
				SBUtils.__Global.EmptyArray());
			if ((LObjSubject != null) && (LObjSubject.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SUBJECT, LObjSubject, 0x00000004);
			
			LObjIssuer = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_ISSUER, 
				SBUtils.__Global.EmptyArray());
			if ((LObjIssuer != null) && (LObjIssuer.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ISSUER, LObjIssuer, 0x00000004);
			
			LObjSerNum = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_SERIAL_NUMBER, 
				SBUtils.__Global.EmptyArray());
			if ((LObjSerNum != null) && (LObjSerNum.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_SERIAL_NUMBER, LObjSerNum, 0x00000004);
			
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.AddDefaultProtection();
			
			LHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LHandle, FContainerFile.get_Objects(LIndex), true));
			result = SBCryptoProvUtils.__Global.GetStringFromInt64(LHandle);
			return result;
		}

		/// <summary>
		/// Works like CreateCertificateObject but stores the data object type and only the ID and
		/// label attributes.
		/// </summary>
		protected internal string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
		{
			int LIndex;
			TElBuiltInCryptoProvider LProv;
			byte[] LObjLabel;
			byte[] LObjID;
			long LHandle;
			string result;

			CheckOpened();
			CheckNotReadOnly();
			
			LProv = FCryptoProvider as TElBuiltInCryptoProvider;
			LIndex = FContainerFile.AddObject();
			
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.ObjectType = SBCryptoProv.__Global.SB_OBJTYPE_DATA;
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.ObjectData = SBUtils.__Global.CloneArray(Data, StartIndex, Size);
			
			LObjID = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, 
				SBUtils.__Global.EmptyArray());
			if (((LObjID == null ? 0 : LObjID.Length) == 0) && LProv.Options.AutoGenerateKeyIDs)
				LObjID = LProv.GenerateKeyID();
			if ((LObjID != null) && (LObjID.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_ID, LObjID, 0x00000004);
			
			LObjLabel = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_LABEL, 
				SBUtils.__Global.EmptyArray());
			if ((LObjLabel != null) && (LObjLabel.Length > 0))
				FContainerFile.get_Objects(LIndex).EncapsulatedObject.Attributes.Add(SBCryptoProvBuiltIn.__Global.SB_OID_MIVAZO_KS_OBJPROP_LABEL, LObjLabel, 0x00000004);
			
			FContainerFile.get_Objects(LIndex).EncapsulatedObject.AddDefaultProtection();
			
			LHandle = GetNextAvailableHandle();
			FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(LHandle, FContainerFile.get_Objects(LIndex), true));
			result = SBCryptoProvUtils.__Global.GetStringFromInt64(LHandle);
			return result;
		}

		/// <summary>
		/// The adapter is kept on FContainerFile. File operations here fetch it through
		/// CurrentFSAdapter and throw when none is attached.
		/// </summary>
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FContainerFile.FileSystemAdapter = Value;
		}

		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter result;
			
			result = FContainerFile.FileSystemAdapter;
			
			return result;
		}

		/// <summary>
		/// Clears the file image, the flags and the ID, restarts handles at 1 and frees every
		/// context. Update checks for acquired instances before calling it, because those instances
		/// point at the contexts freed here.
		/// </summary>
		protected internal void Reset()
		{
			int I;
			
			FContainerFile.Reset();
			FOpened = false;
			FReadOnly = false;
			FContainerID = "";
			FNextAvailableHandle = 1;
			
			for (I = 0; I != FObjectList.Count; I++)
				(FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).Free();
			
			FObjectList.Clear();
		}

        /// <summary>
        /// Persistence goes through these two wrappers, so the on-disk format is entirely
        /// FContainerFile's.
        /// </summary>
        protected internal void SaveContainerToStream(System.IO.Stream Stm)
        {
            FContainerFile.SaveToStream(Stm);
        }

        protected internal void LoadContainerFromStream(System.IO.Stream Stm)
        {
            FContainerFile.LoadFromStream(Stm);
        }

        /// <summary>
        /// Brings FObjectList in line with the entries of FContainerFile. Contexts are first marked
        /// untouched, and entries found in the list mark their context touched. Entries not found
        /// get a new context and handle. Finally, untouched contexts are freed and removed.
        /// </summary>
        protected internal void UpdateObjectList(bool RefreshAll)
        {
            int i, j;
            bool LFound;
            
            // RefreshAll frees all contexts first, so every entry then receives a new handle; Open
            // and Update always pass true.
            if (RefreshAll)
            {
                for (i = 0; i != FObjectList.Count; i++)
                    (FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).Free();

                FObjectList.Clear();
            }
            for (i = 0; i != FObjectList.Count; i++)
                (FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).FTouched = false;

            for (i = 0; i != FContainerFile.KeyCount; i++) 
            {
                LFound = false;
                for (j = 0; j != FObjectList.Count; j++)
                {
                    if (Object.ReferenceEquals(FContainerFile[i], FObjectList[j]))
                    {
                        (FObjectList[j] as TElBuiltInCryptoKeyContainerObjectContext).FTouched = true;
                        LFound = true;
                        break;
                    }
                }
                
                // New contexts are created for keys before objects, each in file order, which
                // fixes the handle order after a load.
                if (!LFound)
                    FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(GetNextAvailableHandle(), FContainerFile[i], true));
            }

            for (i = 0; i != FContainerFile.ObjectCount; i++) 
            {
                LFound = false;
                for (j = 0; j != FObjectList.Count; j++)
                {
                    if (Object.ReferenceEquals(FContainerFile.get_Objects(i), FObjectList[j]))
                    {
                        (FObjectList[j] as TElBuiltInCryptoKeyContainerObjectContext).FTouched = true;
                        LFound = true;
                        break;
                    }
                }
                
                if (!LFound)
                    FObjectList.Add(new TElBuiltInCryptoKeyContainerObjectContext(GetNextAvailableHandle(), FContainerFile.get_Objects(i), true));
            }

            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // context into position i.
            for (i = 0; i < FObjectList.Count; ) 
            {
                if (!(FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).FTouched) 
                {
                    (FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).Free();
					FObjectList.RemoveAt(i);
                }
                else
                	i++;
            }
        }

        /// <summary>
        /// Returns the current value and then increments the counter. Handles start at 1 and are
        /// never 0, which is the value an unparseable handle string turns into, so such strings
        /// find nothing.
        /// </summary>
        protected internal long GetNextAvailableHandle()
        {
            long result = FNextAvailableHandle;
            FNextAvailableHandle++;
            return result;
        }

        /// <summary>
        /// Linear search by handle; returns null rather than throwing when nothing matches.
        /// </summary>
        protected internal TElBuiltInCryptoKeyContainerObjectContext GetObjectByHandle(long Handle)
        {
            int i;
            TElBuiltInCryptoKeyContainerObjectContext result = null;
            
            for (i = 0; i != FObjectList.Count; i++)
            {
                if ((FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext).FHandle == Handle) 
                {
                    result = FObjectList[i] as TElBuiltInCryptoKeyContainerObjectContext;
                    break;
                }
            }
            
            return result;
        }

		/// <summary>
		/// Forwards the file's request for a protection password to the provider's event. The
		/// element and protection are wrapped in a temporary info object that is freed after the
		/// call. Without a built-in provider or a handler, it answers an empty password and
		/// DoContinue false.
		/// </summary>
		protected internal void HandleContainerFileProtPasswordNeeded(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref string Password, ref string PasswordHint, ref bool DoContinue)
		{
			TElBuiltInProtectedObjectInfo LObjInfo = null;
			
			if ((CryptoProvider is TElBuiltInCryptoProvider) && ((CryptoProvider as TElBuiltInCryptoProvider).FOnProtectionPasswordNeeded != null))
			{
				LObjInfo = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					(CryptoProvider as TElBuiltInCryptoProvider).FOnProtectionPasswordNeeded(this, LObjInfo, ref Password, ref PasswordHint, ref DoContinue);
				}
				finally
				{
					object LObj = LObjInfo;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LObjInfo = LObj as TElBuiltInProtectedObjectInfo;
				}
			}
			else
			{
				Password = "";
				PasswordHint = "";
				DoContinue = false;				
			}
		}

		/// <summary>
		/// Forwards the request for the password needed to remove protection in the same way; the
		/// file's hint is passed through as a read-only value.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordNeeded(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, string PasswordHint, ref string Password, ref bool DoContinue)
		{
			TElBuiltInProtectedObjectInfo LObjInfo = null;
			
			if ((CryptoProvider is TElBuiltInCryptoProvider) && ((CryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordNeeded != null))
			{
				LObjInfo = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					(CryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordNeeded(this, LObjInfo, PasswordHint, ref Password, ref DoContinue);
				}
				finally
				{
					object LObj = LObjInfo;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LObjInfo = LObj as TElBuiltInProtectedObjectInfo;
				}
			}
			else
			{
				Password = "";
				DoContinue = false;	
			}
		}

		/// <summary>
		/// Asks the provider's handler whether to retry after a wrong password. Without a handler,
		/// TryAgain is set to false so the attempt ends.
		/// </summary>
		protected internal void HandleContainerFileUnprotPasswordInvalid(object Sender, TElBuiltInCryptoKeyContainerFileEncapsulatedElement Element, TElBuiltInCryptoKeyContainerFileProtectionInfo Protection, ref bool TryAgain)
		{
			TElBuiltInProtectedObjectInfo LObjInfo = null;
			
			if ((CryptoProvider is TElBuiltInCryptoProvider) && ((CryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordInvalid != null))
			{
				LObjInfo = new TElBuiltInProtectedObjectInfo(Protection, Element);
				try
				{
					(CryptoProvider as TElBuiltInCryptoProvider).FOnUnprotectionPasswordInvalid(this, LObjInfo, ref TryAgain);
				}
				finally
				{
					object LObj = LObjInfo;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LObjInfo = LObj as TElBuiltInProtectedObjectInfo;
				}
			}
			else
				TryAgain = false;
		}

		/// <summary>
		/// Reports the same two modes that Open accepts.
		/// </summary>
		public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
		{
			bool result;
			
			switch (Mode)
			{
				case TSBKeyContainerAccessMode.kcamDefault:
				case TSBKeyContainerAccessMode.kcamTransactional:
					result = true;
					break;
				default:
					result = false;
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Starts closed with an empty container image. The three handlers attached here route
		/// password prompts raised during later loads and unprotection to the provider's events.
		/// </summary>
		public TElBuiltInCryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FOpened = false;
			FReadOnly = false;
			FLock = new SBSharedResource.TElSharedResource();
			FContainerFile = new TElBuiltInCryptoKeyContainerFile(CryptoProvider);
			FContainerFile.OnProtectionPasswordNeeded += HandleContainerFileProtPasswordNeeded;
			FContainerFile.OnUnprotectionPasswordNeeded += HandleContainerFileUnprotPasswordNeeded;
			FContainerFile.OnUnprotectionPasswordInvalid += HandleContainerFileUnprotPasswordInvalid;
			FObjectList = new SBLists.ArrayList();
			FNextAvailableHandle = 1;
		}

		/// <summary>
		/// Reset runs first so the contexts are freed while FObjectList and FContainerFile still
		/// exist; base.Destroy runs last.
		/// </summary>
		public override void Destroy()
		{
			object LObj;

			Reset();
			LObj = FLock;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FLock = LObj as SBSharedResource.TElSharedResource;
			LObj = FContainerFile;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FContainerFile = LObj as TElBuiltInCryptoKeyContainerFile;
			LObj = FObjectList;
			SBUtils.__Global.FreeAndNil(ref LObj);
			FObjectList = LObj as SBLists.ArrayList;

			base.Destroy();
		}

		/// <summary>
		/// Finds the context with the handle and unprotects its key entry if needed. It then
		/// creates a provider key of the stored algorithm, imports the stored bytes and records the
		/// key in the context's acquired list. Each call makes a separate key object, which must
		/// come back through ReleaseKey or RemoveKey before the entry can be removed by handle or
		/// the container updated.
		/// </summary>
		public override TElCustomCryptoKey AcquireKey(string Handle, TElCPParameters Params = null)
		{
			int I;
			long LHandle;
			TElBuiltInCryptoKeyContainerFileKeyInfo LKeyInfo;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey LEncKey;
			byte[] LKeyValue;
			TElCPParameters LTempParams;
			TElCustomCryptoKey result = null;
			
			CheckOpened();
			LHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			for (I = 0; I != FObjectList.Count; I++)
			{
				if ((FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FHandle == LHandle) 
				{
					// A handle that belongs to a certificate or data object is rejected here as an
					// unsupported format rather than reported as not found.
					if (!((FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FObject is TElBuiltInCryptoKeyContainerFileKeyInfo))
						throw new EElBuiltInCryptoProviderError(88085, "Unsupported key format");
					LKeyInfo = (FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FObject as TElBuiltInCryptoKeyContainerFileKeyInfo;
					LEncKey = LKeyInfo.GetInnermostElement() as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
					if (!LEncKey.IsUnprotected)
					{
						// Unprotecting may raise the password events. The loop then walks down to
						// the innermost element, which holds the plain value and type.
						FContainerFile.UnprotectElementChain(LEncKey);

						for (; LEncKey.InnerElement != null; LEncKey = LEncKey.InnerElement as TElBuiltInCryptoKeyContainerFileEncapsulatedKey);
					}

					// Only the four listed type codes are accepted; the import below covers the
					// codes written by the add methods.
					if ((LEncKey.KeyType != 0x00000001) && 
						(LEncKey.KeyType != 0x00000002) &&
						(LEncKey.KeyType != 0x00000003) &&
						(LEncKey.KeyType != 0x00000004))
						throw new EElBuiltInCryptoProviderError(88146, "Unsupported key type");

					// The key is tied to this container and context before the import, which lets
					// ReleaseKey and RemoveKey recognise it later.
					result = FCryptoProvider.CreateKey(LEncKey.Algorithm, 0, null);
					try
					{
						(result as TElBuiltInCryptoKey).FHandle = LHandle;
						(result as TElBuiltInCryptoKey).FKeyContainer = this;
						(result as TElBuiltInCryptoKey).FContext = FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext;
						
						LKeyValue = LEncKey.FValue;
						
						LTempParams = new TElCPParameters();
						try
						{
							LTempParams.Add(SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT,SBCryptoProvUtils.__Global.GetBufferFromBool(true));
							
							// Entries written by AddSymmetricKey and the private half of a pair go
							// through ImportSecret, and public entries go through ImportPublic.
							// The standard-format flag matches the one used on export.
							if (LEncKey.KeyType == 0x00000004)
								result.ImportSecret(LKeyValue, 0, ((LKeyValue == null) ? 0 : LKeyValue.Length), LTempParams);
							else if (LEncKey.KeyType == 0x00000001)
								result.ImportPublic(LKeyValue, 0, ((LKeyValue == null) ? 0 : LKeyValue.Length), LTempParams);
							else if (LEncKey.KeyType == 0x00000002)
								result.ImportSecret(LKeyValue, 0, ((LKeyValue == null) ? 0 : LKeyValue.Length), LTempParams);
						}
						finally
						{
							object LObj = LTempParams;
							SBUtils.__Global.FreeAndNil(ref LObj);
							LTempParams = LObj as TElCPParameters;
						}
						
						(FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Add(result);
					}
					catch(Exception)
					{
						// On any failure the partly built key is released and the exception
						// rethrown. In that case the key is not in the acquired list.
						FCryptoProvider.ReleaseKey(ref result);
						throw;
					}
					
					break;
				}
			}
			
			// Result is null here only when no context had the handle, since every other failure
			// throws.
			if (result == null)
				throw new EElBuiltInCryptoProviderError(88117, "No key with the provided handle found");
				
			return result;
		}

		/// <summary>
		/// Unlinks a key acquired from this container and hands it to the provider for release. A
		/// key from anywhere else raises an error.
		/// </summary>
		public override void ReleaseKey(ref TElCustomCryptoKey Key)
		{
			CheckOpened();
			if (((Key is TElBuiltInCryptoKey) && (Object.ReferenceEquals((Key as TElBuiltInCryptoKey).FKeyContainer, this))))
			{
				if ((Key as TElBuiltInCryptoKey).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
					
					LObjCtx = (Key as TElBuiltInCryptoKey).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					// Dropping the key from the acquired list is what later lets RemoveKey by
					// handle and Update proceed.
					LObjCtx.FAcquiredObjects.Remove(Key);
					
					(Key as TElBuiltInCryptoKey).FKeyContainer = null;
					(Key as TElBuiltInCryptoKey).FContext = null;
					
					FCryptoProvider.ReleaseKey(ref Key);
				}
			}
			else
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			
		}

		/// <summary>
		/// Routes by algorithm: symmetric keys store their secret, and public-key algorithms store
		/// only their public part through AddPublicKey. A private key is stored through AddKeyPair
		/// instead.
		/// </summary>
		public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			string result = "";
			
			CheckOpened();
			CheckNotReadOnly();

			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
				result = AddSymmetricKey(Key, Params);
			else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
				result = AddPublicKey(Key, Params);
			else
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			
			return result;
		}

		/// <summary>
		/// Applies the public checks, then runs the shared pair routine; PubKey may be null, in
		/// which case both parts come from PrivKey.
		/// </summary>
		public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, 
			TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			
			AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
		}

		/// <summary>
		/// Accepts only symmetric algorithms; public-key generation goes through GenerateKeyPair.
		/// </summary>
		public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
		{
			string result = "";
			
			CheckOpened();
			CheckNotReadOnly();
			
			if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
				result = GenerateSymmetricKey(Algorithm, Bits, Params);
			else
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
			
			return result;
		}

		public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, 
			TElCPParameters Params = null)
		{
			CheckOpened();
			CheckNotReadOnly();
			
			if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
				GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
			else
				throw new EElBuiltInCryptoProviderError(88103, "Wrong key type");
		}

		/// <summary>
		/// Removes the entry behind an acquired key and releases that key. The only outstanding
		/// acquisition allowed is Key itself, so any other acquired instance of the same entry
		/// blocks removal.
		/// </summary>
		public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
		{
			int I;
			int LIndex;

			CheckOpened();
			CheckNotReadOnly();

			if (((Key is TElBuiltInCryptoKey) && (Object.ReferenceEquals((Key as TElBuiltInCryptoKey).FKeyContainer, this))))
			{
				if ((Key as TElBuiltInCryptoKey).FContext != null)
				{
					TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
					
					LObjCtx = (Key as TElBuiltInCryptoKey).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					// Example: an acquired list of [Key] or [] passes; [other] or [Key, other]
					// throws.
					if ((LObjCtx.FAcquiredObjects.Count >= 1) && ((LObjCtx.FAcquiredObjects.Count != 1) || (!Object.ReferenceEquals(LObjCtx.FAcquiredObjects[0],Key))))
							throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					
					LIndex = -1;
					// The file entry is found by reference to the context's object and removed
					// from the file image before the context is freed.
					for (I = 0; I != FContainerFile.KeyCount; I++)
					{
						if (Object.ReferenceEquals(FContainerFile[I], LObjCtx.FObject))
						{
							LIndex = I;
							break;
						}
					}
					
					if (LIndex >= 0)
						FContainerFile.RemoveKey(LIndex);
					FObjectList.Remove(LObjCtx);
					LObjCtx.FAcquiredObjects.Remove(Key);
					object LObj = LObjCtx;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LObjCtx = LObj as TElBuiltInCryptoKeyContainerObjectContext;
					FCryptoProvider.ReleaseKey(ref Key);
				}
			}
			else
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
		}

		/// <summary>
		/// Removes a key entry by handle. Unlike the key overload, it refuses while any instance at
		/// all is still acquired from that entry.
		/// </summary>
		public override void RemoveKey(string Handle, TElCPParameters Params = null)
		{
			int I;
			int LIndex;
			long LHandle;
			TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
			
			CheckOpened();
			CheckNotReadOnly();

			LHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			
			LObjCtx = null;
			for (I = 0; I != FObjectList.Count; I++) 
			{
				if ((FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FHandle == LHandle) 
				{
					LObjCtx = FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext;
					break;
				}
			}

			if (LObjCtx == null)
				throw new EElBuiltInCryptoProviderError(88118, "Key does not originate from this key container object");
			
			if (LObjCtx.FAcquiredObjects.Count > 0)
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			
			LIndex = -1;
			for (I = 0; I != FContainerFile.KeyCount; I++)
			{
				if (Object.ReferenceEquals(FContainerFile[I], LObjCtx.FObject))
				{
					LIndex = I;
					break;
				}
			}
			
			if (LIndex >= 0)
				FContainerFile.RemoveKey(LIndex);
			FObjectList.Remove(LObjCtx);
			object LObj = LObjCtx;
			SBUtils.__Global.FreeAndNil(ref LObj);
			LObjCtx = LObj as TElBuiltInCryptoKeyContainerObjectContext;
		}

		/// <summary>
		/// Lists all matching keys: StartIndex 0 and MaxCount -1 mean no paging.
		/// </summary>
		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			int result;
			
			result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);

			return result;
		}

		/// <summary>
		/// Runs the paging walk with the key filter and an empty type, the only type that filter
		/// accepts.
		/// </summary>
		public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, int StartIndex,
			int MaxCount, TElCPParameters Params = null)
		{
			int result;

			result = ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex,
				MaxCount, KeyObjectConditionFunc, Params);
			
			return result;
		}

		/// <summary>
		/// Handles are collected first because RemoveKey changes FObjectList. Errors are swallowed
		/// key by key, so keys still acquired somewhere stay and the rest are removed.
		/// </summary>
		public override void ClearKeys()
		{
			SBStringList.TElStringList LHandleList = null;
			int I;
			
			CheckOpened();
			CheckNotReadOnly();
			
			LHandleList = new SBStringList.TElStringList();
			try
			{
				ListKeys(LHandleList, "");
				for (I = 0; I != LHandleList.Count; I++)
				{
					try
					{
						RemoveKey(LHandleList[I]);
					}
					catch(Exception)
					{

					}
				}
			}
			finally
			{
				object LObj = LHandleList;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LHandleList = LObj as SBStringList.TElStringList;
			}
		}

		/// <summary>
		/// Returns a provider object tied to a certificate or data entry. Key handles and unknown
		/// handles both raise the same not-found error.
		/// </summary>
		public override TElCustomCryptoObject AcquireObject(string Handle, TElCPParameters Params = null)
		{
			long LHandle;
			TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject LEncObj;
			TElCustomCryptoObject result = null;

			CheckOpened();
			LHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			
			LObjCtx = GetObjectByHandle(LHandle);
			
			if (LObjCtx != null)
			{
				if (!LObjCtx.IsKeyObject())
				{
					LEncObj = LObjCtx.FObject.GetInnermostElement() as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
					// As in AcquireKey, unprotection may prompt for a password before the loop
					// descends to the innermost element.
					if (!LEncObj.IsUnprotected)
					{
						FContainerFile.UnprotectElementChain(LEncObj);
						for (; LEncObj.InnerElement != null; LEncObj = LEncObj.InnerElement as TElBuiltInCryptoKeyContainerFileEncapsulatedObject);
					}

					result = FCryptoProvider.CreateObject(null);
					try
					{
						(result as TElBuiltInCryptoObject).FHandle = LHandle;
						(result as TElBuiltInCryptoObject).FKeyContainer = this;
						(result as TElBuiltInCryptoObject).FContext = LObjCtx;
						// The object is recorded in the context's acquired list, which blocks
						// RemoveObject by handle and Update until it is released.
						LObjCtx.FAcquiredObjects.Add(result);
					}
					catch(Exception)
					{
						FCryptoProvider.ReleaseObject(ref result);
						throw;
					}
				}
				else
					throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
			}
			else
				throw new EElBuiltInCryptoProviderError(88119, "Object with the provided handle was not found");
				
			return result;
		}

		/// <summary>
		/// Unlinks the object from this container and its context, sets its handle to 0 and lets
		/// the provider release it. An object from elsewhere raises an error.
		/// </summary>
		public override void ReleaseObject(ref TElCustomCryptoObject Obj)
		{
			CheckOpened();
			
			if ((Obj is TElBuiltInCryptoObject) && (Object.ReferenceEquals((Obj as TElBuiltInCryptoObject).KeyContainer, this)))
			{
				(Obj as TElBuiltInCryptoObject).SetKeyContainer(null);
				((Obj as TElBuiltInCryptoObject).FContext as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Remove(Obj);
				(Obj as TElBuiltInCryptoObject).FContext = null;
				(Obj as TElBuiltInCryptoObject).FHandle = 0;
				
				FCryptoProvider.ReleaseObject(ref Obj);
			}
			else
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}

		/// <summary>
		/// Serialises Obj into a memory stream and adds it as a new entry of Obj's type. The stream
		/// is rewound so the stream overload reads it from the start.
		/// </summary>
		public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			MemoryStream ObjStm = null;
			string result;

			CheckOpened();
			CheckNotReadOnly();
			
			ObjStm = new MemoryStream();
			try
			{
				Obj.GetData(ObjStm);
				ObjStm.Position = 0;
				result = AddObject(Obj.ObjectType, ObjStm, ObjStm.Length, Params);
			}
			finally
			{
				object LObj = ObjStm;
				SBUtils.__Global.FreeAndNil(ref LObj);
				ObjStm = LObj as MemoryStream;
			}
			
			return result;
		}

		/// <summary>
		/// Adds an entry of the given type with no data.
		/// </summary>
		public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
		{
			string result;
			
			CheckOpened();
			CheckNotReadOnly();
			
			result = AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
			
			return result;
		}

		/// <summary>
		/// Only the certificate and data types can be stored; any other type raises an error.
		/// </summary>
		public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
		{
			string result;
			
			CheckOpened();
			CheckNotReadOnly();
			
			if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
				result = CreateCertificateObject(Data, StartIndex, Size, Params);
			else if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
				result = CreateDataObject(Data, StartIndex, Size, Params);
			else
				throw new EElBuiltInCryptoProviderError(88123, "Unsupported object type");
				
			return result;
		}

		/// <summary>
		/// A Count below 0 means the rest of the stream; otherwise Count is capped at what remains.
		/// Example: for length 100 at position 30, Count -1 or 90 gives 70, and Count 50 gives 50.
		/// </summary>
		public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, TElCPParameters Params = null)
		{
			byte[] LObjData = null;

			string result;

			CheckOpened();
			CheckNotReadOnly();
			
			if (Count < 0)
				Count = Stream.Length - Stream.Position;
			else
				Count = SBUtils.__Global.Min(Stream.Length - Stream.Position, Count);
				
			SBUtils.__Global.SetLength(ref LObjData, (int)Count);
			try
			{
				// Read is repeated until the buffer is full or the stream ends. The buffer is then
				// trimmed to the bytes actually read.
				SBUtils.__Global.SetLength(ref LObjData, SBStreams.__Global.StreamRead(Stream, ref LObjData, 0, (LObjData == null ? 0 : LObjData.Length)));
				result = AddObject(ObjectType, LObjData, 0, (LObjData == null ? 0 : LObjData.Length), Params);
			}
			finally
			{
				// The create methods copy the bytes, so freeing this buffer does not affect the
				// stored entry.
				SBUtils.__Global.ReleaseArray(ref LObjData);
			}
			return result;
		}

		/// <summary>
		/// Removes a certificate or data entry by handle, refusing while any instance is still
		/// acquired from it.
		/// </summary>
		public override void RemoveObject(string Handle, TElCPParameters Params = null)
		{
			int I;
			int LIndex;
			long LHandle;
			TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
			
			CheckOpened();
			CheckNotReadOnly();
			
			LHandle = SBCryptoProvUtils.__Global.GetInt64PropFromString(Handle, 0);
			
			LObjCtx = null;
			for (I = 0; I != FObjectList.Count; I++)
			{
				if ((FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FHandle == LHandle) 
				{
					LObjCtx = FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext;
					break;
				}
			}

			if (LObjCtx == null)
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");

			if (LObjCtx.FAcquiredObjects.Count > 0)
				throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
			
			LIndex = -1;
			// Only object entries are searched, by reference to the context's object.
			for (I = 0; I != FContainerFile.ObjectCount; I++)
			{
				if (Object.ReferenceEquals(FContainerFile.get_Objects(I), LObjCtx.FObject))
				{
					LIndex = I;
					break;
				}
			}
			
			if (LIndex >= 0)
				FContainerFile.RemoveObject(LIndex);
			FObjectList.Remove(LObjCtx);
			object LObj = LObjCtx;
			SBUtils.__Global.FreeAndNil(ref LObj);
			LObjCtx = LObj as TElBuiltInCryptoKeyContainerObjectContext;
		}

		/// <summary>
		/// Follows the same rule as RemoveKey with a key: only Obj itself may still be acquired.
		/// Obj is released after its entry is removed.
		/// </summary>
		public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
		{
			int I;
			int LIndex;
			
			CheckOpened();
			CheckNotReadOnly();
			
			if ((Obj is TElBuiltInCryptoObject) && (Object.ReferenceEquals((Obj as TElBuiltInCryptoObject).FKeyContainer,this)))
			{
				if ((Obj as TElBuiltInCryptoObject).FContext != null)
				{
					
					TElBuiltInCryptoKeyContainerObjectContext LObjCtx;
					
					LObjCtx = (Obj as TElBuiltInCryptoObject).FContext as TElBuiltInCryptoKeyContainerObjectContext;
					if ((LObjCtx.FAcquiredObjects.Count >= 1) && ((LObjCtx.FAcquiredObjects.Count != 1) || (!Object.ReferenceEquals(LObjCtx.FAcquiredObjects[0],Obj))))
							throw new EElBuiltInCryptoProviderError(88147, "There exist unreleased references to the object");
					
					LIndex = -1;
					for (I = 0; I != FContainerFile.ObjectCount; I++)
					{
						if (Object.ReferenceEquals(FContainerFile.get_Objects(I), LObjCtx.FObject))
						{
							LIndex = I;
							break;
						}
					}
					
					if (LIndex >= 0)
						FContainerFile.RemoveObject(LIndex);
					FObjectList.Remove(LObjCtx);
					LObjCtx.FAcquiredObjects.Remove(Obj);
					object LObj = LObjCtx;
					SBUtils.__Global.FreeAndNil(ref LObj);
					LObjCtx = LObj as TElBuiltInCryptoKeyContainerObjectContext;
					FCryptoProvider.ReleaseObject(ref Obj);
				}
			}
			else
				throw new EElBuiltInCryptoProviderError(88121, "Object was not acquired from this container");
		}

		/// <summary>
		/// Lists all matching objects without paging.
		/// </summary>
		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
		{
			int result;
			
			result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
			
			return result;
		}

		/// <summary>
		/// Runs the paging walk with the non-key filter, so an empty type lists certificates and
		/// data together.
		/// </summary>
		public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex,
			int MaxCount, TElCPParameters Params = null)
		{
			int result;

			result = ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount,
				NonKeyObjectConditionFunc, Params);
			
			return result;
		}

		/// <summary>
		/// Uses the same snapshot-then-remove pattern as ClearKeys. Entries that cannot be removed,
		/// such as those with acquired instances, are skipped silently.
		/// </summary>
		public override void ClearObjects()
		{
			SBStringList.TElStringList LHandleList = null;
			int I;
			
			CheckOpened();
			CheckNotReadOnly();
			
			LHandleList = new SBStringList.TElStringList();
			try
			{
				ListObjects(LHandleList, SBUtils.__Global.EmptyArray(), "");
				
				for (I = 0; I != LHandleList.Count; I++)
				{
					try
					{
						RemoveObject(LHandleList[I]);
					}
					catch(Exception)
					{

					}
				}
			}
			finally
			{
				object LObj = LHandleList;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LHandleList = LObj as SBStringList.TElStringList;
			}
		}

		/// <summary>
		/// Cloning is not supported; this call always throws.
		/// </summary>
		public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
		{
			throw new EElBuiltInCryptoProviderError(88122, "Cannot clone this container");
		}

		/// <summary>
		/// Takes the write side of FLock; it must be balanced by Unlock, which calls Done.
		/// </summary>
		public override void Lock()
		{
			CheckOpened();
			FLock.WaitToWrite();
		}


		public override void Unlock()
		{
			CheckOpened();
			FLock.Done();
		}

		/// <summary>
		/// Discards in-memory changes and reloads the container from its file, keeping the ID and
		/// the read-only flag. It refuses while any acquired key or object is outstanding, because
		/// Reset frees every context and handles are reissued from 1.
		/// </summary>
		public override void Update(TElCPParameters Params = null)
		{
            int I;
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			Stream LStream = null;
            int LResult;
            string FContainerID2;
            bool FReadOnly2;

			CheckOpened();
            
            for (I = 0; I != FObjectList.Count; I++)
            {
                if ((FObjectList[I] as TElBuiltInCryptoKeyContainerObjectContext).FAcquiredObjects.Count > 0)
                    throw new EElBuiltInCryptoKeyContainerFileError(88147, "There exist unreleased references to the object");
            }
            
            // The ID and flag are copied to locals because Reset clears the fields.
            FContainerID2 = FContainerID;
            FReadOnly2 = FReadOnly;
			
			if ((FContainerID2 == null ? 0 : FContainerID2.Length) == 0)
				throw new EElBuiltInCryptoProviderError(88114, "Key container not found");

			LFSAdapter = FContainerFile.CurrentFSAdapter();
			if (LFSAdapter == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
            Reset();
			
			LResult = LFSAdapter.GetFileStream(FContainerID2, 0x00000001, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref LStream);
			if (LResult != 0)
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
            	LoadContainerFromStream(LStream);
				UpdateObjectList(true);
			}
			finally
			{
				object LObj = LStream;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LStream = LObj as Stream;
			}
			
			// These are restored only after a successful load; if the load throws, the container
			// is left closed and empty.
			FContainerID = FContainerID2;
			FReadOnly = FReadOnly2;
            FOpened = true;
		}

		/// <summary>
		/// Writes the whole in-memory container over its file, which is opened exclusively for the
		/// write. Nothing is merged with what the file held before.
		/// </summary>
		public override void Commit(TElCPParameters Params = null)
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			Stream LStream = null;
			int LResult;
			
			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");
				
            LFSAdapter = FContainerFile.CurrentFSAdapter();
			if (LFSAdapter == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");

			LResult = LFSAdapter.GetFileStream(FContainerID, 0x00000004, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref LStream);
			if (LResult != 0)
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				SaveContainerToStream(LStream);
			}
			finally
			{
				object LObj = LStream;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LStream = LObj as Stream;
			}
		}

		/// <summary>
		/// Turns an in-memory container into a file-backed one. It requires no current ID, a
		/// writable container, and Params carrying the container ID, which is read as UTF-8.
		/// </summary>
		public override void Persistentiate(TElCPParameters Params = null)
		{
			int LIndex;
			string LContainerID;
			int LResult;
			SBCustomFSAdapter.TElCustomFileSystemAdapter LFSAdapter;
			Stream LStream = null;
			
			if (IsPersistent)
				throw new EElBuiltInCryptoKeyContainerFileError(88149, "Container is persistent");

			if (FReadOnly)
				throw new EElBuiltInCryptoProviderError(88148, "Container is read-only");

			if (Params == null)
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");

			// A missing ID parameter is reported as a bad parameter, just as null Params is.
			LIndex = Params.IndexOf(SBCryptoProv.__Global.SB_CONTAINERPROP_ID);
			if (LIndex < 0)
				throw new EElBuiltInCryptoKeyContainerFileError(88150, "Bad parameter");

			// The ID is assigned only after the file is written, so on failure the container
			// stays non-persistent.
			LContainerID = SBStrUtils.__Global.UTF8ToStr(Params[LIndex]);
			
			LFSAdapter = FContainerFile.CurrentFSAdapter();
			if (LFSAdapter == null)
				throw new EElBuiltInCryptoProviderError(88140, "No file system adapter attached");
			
			LResult = LFSAdapter.GetFileStream(LContainerID, 0x00000004, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref LStream);
			if (LResult != 0)
				throw new EElBuiltInCryptoProviderError(88143, "Cannot access container file");
			try
			{
				SaveContainerToStream(LStream);
			}
			finally
			{
				object LObj = LStream;
				SBUtils.__Global.FreeAndNil(ref LObj);
				LStream = LObj as Stream;
			}
			FContainerID = LContainerID;
		}

		/// <summary>
		/// Only the container ID is known here, returned as its UTF-8 bytes; every other property
		/// returns Default.
		/// </summary>
		public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;

			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
				result = SBStrUtils.__Global.StrToUTF8(FContainerID);
			else
				result = Default;

			return result;
		}

		/// <summary>
		/// The ID cannot be set this way and raises an error; Persistentiate assigns it. Other
		/// property IDs are accepted and ignored.
		/// </summary>
		public override void SetContainerProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CONTAINERPROP_ID))
				throw new EElBuiltInCryptoKeyContainerFileError(88091, "Cannot change read-only property");
		}

		/// <summary>
		/// Searches the attribute entries in order, looking only inside those whose innermost
		/// element is unprotected, and returns the first value whose OID equals AttrID. When found,
		/// Protected is set to true; otherwise Default is returned and Protected stays false. It
		/// does not check that the container is open.
		/// </summary>
		public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement LElement;
			byte[] result;
			int I, J;
			bool LFound;
			
			result = Default;
			Protected = false;
			
			LFound = false;
			for (I = 0; I != FContainerFile.AttributeCount; I++)
			{
				LElement = FContainerFile.get_Attributes(I).GetInnermostElement();
				if ((LElement != null) && LElement.IsUnprotected)
				{
					for (J = 0; J != LElement.Attributes.Count; J++)
					{
						if (SBUtils.__Global.CompareContent(LElement.Attributes.get_OIDs(J), AttrID)) 
						{
							result = LElement.Attributes[J];
							Protected = true;
							LFound = true;
							break;
						}
					}
				}
				
				if (LFound)
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Overwrites the first matching attribute inside an unprotected entry. When none matches,
		/// the attribute is appended to a new first entry with default protection, or to the
		/// innermost element of the existing first entry. The Protected argument is not consulted.
		/// </summary>
		public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
		{
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement LElement;
			int I, J, LIndex;
			bool LFound;
			
			CheckOpened();
			CheckNotReadOnly();
			
			LFound = false;
			for (I = 0; I != FContainerFile.AttributeCount; I++)
			{
				LElement = FContainerFile.get_Attributes(I).GetInnermostElement();
				if ((LElement != null) && LElement.IsUnprotected)
				{
					for (J = 0; J != LElement.Attributes.Count; J++)
					{
						if (SBUtils.__Global.CompareContent(LElement.Attributes.get_OIDs(J), AttrID)) 
						{
							LElement.Attributes[J] = AttrValue;
							LFound = true;
							break;
						}
					}
				}
				
				if (LFound)
					break;
			}
			
			if (!LFound)
			{
				// A new attribute entry is created only when the container has none at all.
				if (FContainerFile.AttributeCount == 0)
				{
					LIndex = FContainerFile.AddAttribute();
					FContainerFile.get_Attributes(LIndex).EncapsulatedAttribute.Attributes.Add(AttrID, AttrValue, 0);
				    FContainerFile.get_Attributes(LIndex).EncapsulatedAttribute.AddDefaultProtection();
				}
                else
                {
                    LElement = FContainerFile.get_Attributes(0).GetInnermostElement();
                    LElement.Attributes.Add(AttrID, AttrValue, 0);
                }
			}
		}

        /// <summary>
        /// Must be set before CreateNew with an ID, Open, Delete, Update, Commit or Persistentiate,
        /// since each of these throws without an adapter.
        /// </summary>
        public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
        {
        	get {
                return GetFileSystemAdapter();
            }
        	set {
                SetFileSystemAdapter(value);
            }
        }
		/// <summary>
		/// Returns the shared MetaClass so the framework can create containers of this type without
		/// naming the class.
		/// </summary>
		public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass() { return TElBuiltInCryptoKeyContainer.MetaClass.Instance; }

		new public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
		{
			public static readonly TElBuiltInCryptoKeyContainer.MetaClass Instance;

			// disallow creation of instances, prevent sealing
			protected MetaClass()
				: base()
			{ }

			static MetaClass()
			{
				Instance = new TElBuiltInCryptoKeyContainer.MetaClass();
			}

			public override Type ActualType() { return typeof(TElBuiltInCryptoKeyContainer); }

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInCryptoKeyContainer(CryptoProvider);
			}
		}
	}
}
