namespace SBSSHPKCS11KeyStorage
{
	using System;
	using SBPublicKeyCrypto;
	using SBPKCS11Defs;
	using SBPKCS11ProviderIntf;
	using SBPKCS11Base;
	using SBCryptoProvPKCS11;
	using SBCryptoProv;
	using SBSSH;
	using SBUtils;
	using SBThreading;
	using SBLists;
	using SBConstants;
	using SBSSHKeyStorage;
	using SBSSHCommon;
	using SBSSHConstants;
	using SBSSHUtils;
	using SBTypedCertStore;
	using SBCertKeyManager;
	using SBBaseClasses;
	using SBCustomCrypto;
	using SBStrUtils;
	using SBSSHCertUtils;
	using SBx509;
	using SBPKCS12;
	using SBCMSUtils;
	using SBRandom;
	using SBASN1Tree;
	using System.IO;
	using SBASN1;
	using SBPEM;
	using SBMath;
	using SBHMAC;
	using SBPKCS5;
	using SBLDAPTypes;
	using SBCryptoProvUtils;
	using SBRandomProvider;
	using static SBUtils.__Global;
	using static SBCryptoProv.__Global;
	using static SBCryptoProvUtils.__Global;
	using static SBCryptoProvPKCS11.__Global;
	using static SBBaseClasses.__Global;
	using static SBRandom.__Global;
	using static SBStrUtils.__Global;
	using static SBPKCS11Base.__Global;

	/// <summary>
	/// SSH key storage backed by the PKCS#11 hardware devices.
	/// </summary>
	/// <remarks>
	/// This component allows to transparently use private keys residing in PKCS#11 hardware devices such as smartcards or crypto cards alongside
	/// with other <see cref="T:SBSSHKeyStorage.TElSSHCustomKeyStorage" />-derived components.
	/// </remarks>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSSHPKCS11KeyStorage : TElSSHCustomKeyStorage
	{
		protected internal TElPKCS11Module FModule;

		protected internal byte[] FUniqueID;

		protected internal bool FOpened;

		protected internal TElCustomCryptoProvider FCryptoProvider;

		protected internal bool FTrySingleThreadedMode;

		protected internal TSBPKCS11SlotEventMonitoringMode FSlotEventMonitoringMode;

		protected internal int FSlotEventMonitoringDelay;

		protected internal TElThread FMonitoringThread;

		protected internal bool FSynchronizeGUI;

		protected internal int FPKCS11Options;

		protected internal TSBPKCS11TokenAccessMode FTokenAccessMode;

		protected internal string FDLLName;

		protected internal TElPKCSSlotEventEvent FOnSlotEvent;

		protected internal TElPKCSNotifyEvent FOnNotification;

		protected internal ArrayList FSessionList;

		protected internal ArrayList FKeyCtxList;

		protected internal int FSessionCount;

		protected internal TElSSHPKCS11ConsumerKeyStorage FPKCS11Consumer;

		protected internal TElPKCS11NSSParams FNSSParams;

		protected internal int FPlatformPointerSize;

		protected internal int FPlatformLongIntSize;

		protected internal int FPlatformAlignment;

		protected internal override int GetCount()
		{
			int result = default(int);
			result = FKeyCtxList.Count;
			return result;
		}

		protected internal void SetDLLName(string S)
		{
			if (FDLLName != S)
			{
				if (FOpened)
				{
					Close();
				}
				FDLLName = S;
			}
		}

		protected internal bool GetMonitorSlotEvents()
		{
			bool result = default(bool);
			result = (FSlotEventMonitoringMode == TSBPKCS11SlotEventMonitoringMode.semStandard) || (FSlotEventMonitoringMode == TSBPKCS11SlotEventMonitoringMode.semStandardEx);
			return result;
		}

		protected internal void SetMonitorSlotEvents(bool Value)
		{
			if (Value != GetMonitorSlotEvents())
			{
				if (Value)
				{
					SetSlotEventMonitoringMode(TSBPKCS11SlotEventMonitoringMode.semStandard);
				}
				else
				{
					SetSlotEventMonitoringMode(TSBPKCS11SlotEventMonitoringMode.semNoMonitoring);
				}
			}
		}

		protected internal void SetSlotEventMonitoringMode(TSBPKCS11SlotEventMonitoringMode Value)
		{
			if (Value != FSlotEventMonitoringMode)
			{
				if (!FOpened)
				{
					FSlotEventMonitoringMode = Value;
				}
				else
				{
					// While the storage is open, the thread is restarted in the new mode before
					// the field changes. Setting the mode to no monitoring therefore just stops
					// the thread.
					StartMonitoringThread(Value);
					FSlotEventMonitoringMode = Value;
				}
			}
		}

		protected internal void SetCryptoProvider(TElCustomCryptoProvider Value)
		{
			FCryptoProvider = Value;
		}

		protected internal void StartMonitoringThread(TSBPKCS11SlotEventMonitoringMode Mode)
		{
			// Replacing the monitor always stops the old thread first, so at most one monitoring
			// thread runs. Stopping blocks until that thread has finished.
			if (FMonitoringThread != null)
			{
				StopMonitoringThread();
			}
			if (Mode == TSBPKCS11SlotEventMonitoringMode.semNoMonitoring)
			{
				return;
			}
			// Only the extended standard mode also asks the thread for smartcard slot events;
			// plain standard mode does not.
			bool EnableScardSlotEvents = (Mode) == (TSBPKCS11SlotEventMonitoringMode.semStandardEx);
			FMonitoringThread = new TElSlotEventMonitoringThread(FModule, FSynchronizeGUI, EnableScardSlotEvents, FSlotEventMonitoringDelay);
			// The thread frees itself when it ends, so this object keeps only a reference and
			// drops it in StopMonitoringThread.
			FMonitoringThread.FreeOnTerminate = true;
			((((TElSlotEventMonitoringThread)(object)FMonitoringThread)) as TElSlotEventMonitoringThread).OnSlotEvent += new TElSlotEventMonitoringThreadEvent(HandleSlotEvent);
			FMonitoringThread.Resume();
		}

		protected internal void StopMonitoringThread()
		{
			if (FMonitoringThread != null)
			{
				FMonitoringThread.Terminate();
				// Waiting here means no slot event handler can run after this returns, and a later
				// Close or Destroy finds no thread left.
				FMonitoringThread.WaitFor();
				FMonitoringThread = null;
			}
		}

		/// <summary>
		/// Runs on the monitoring thread. It maps the device slot ID back to this module's slot
		/// object, and if the slot is no longer listed the event is dropped without notice.
		/// </summary>
		protected internal void HandleSlotEvent(object Sender, uint SlotID)
		{
			int i;
			TElPKCS11SlotInfo Slot = default(TElPKCS11SlotInfo);
			Slot = null;
			unchecked
			{
				int stop = FModule.SlotCount - 1;
				for (i = 0; i <= stop; i++)
				{
					if (FModule.get_Slot(i).SlotID == SlotID)
					{
						Slot = FModule.get_Slot(i);
						break;
					}
				}
			}
			if ((Slot != null) && (FOnSlotEvent != null))
			{
				FOnSlotEvent(this, Slot);
			}
		}

		protected internal TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			TElCustomCryptoProvider result = default(TElCustomCryptoProvider);
			if (FCryptoProvider != null)
			{
				result = FCryptoProvider;
			}
			else
			{
				result = PKCS11CryptoProvider();
			}
			return result;
		}

		protected internal void RefreshObjectList(int SessionIndex)
		{
			if (!FOpened)
			{
				throw new EElSSHKeyStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ((SessionIndex < 0) || (SessionIndex > (FSessionList.Count - 1)))
			{
				throw new EElSSHKeyStorageError(88104, "Index out of bounds");
			}
			TElPKCS11SessionInfo SessionInfo = default(TElPKCS11SessionInfo);
			SessionInfo = FSessionList[SessionIndex] as TElPKCS11SessionInfo;
			SessionInfo.ClearObjectInstances();
			SessionInfo.RefreshObjectList();
			RefreshKeyContexts(SessionInfo);
		}

		protected internal void RefreshKeyContexts(TElPKCS11SessionInfo SessionInfo)
		{
			int i;
			unchecked
			{
				i = 0;
				// This is a remove-in-place scan: the index moves forward only when nothing was
				// removed, so the entry that slides down into position i is still checked.
				while (i < FKeyCtxList.Count)
				{
					if ((FKeyCtxList[i] as TElPKCS11SSHKey).FSession == SessionInfo)
					{
						TElPKCS11SSHKey tmpKeyCtx;
						object tempObject1 = null;
						tmpKeyCtx = FKeyCtxList[i] as TElPKCS11SSHKey;
						FKeyCtxList.RemoveAt(i);
						tempObject1 = tmpKeyCtx;
						SBUtils.__Global.FreeAndNil(ref tempObject1);
						tmpKeyCtx = (TElPKCS11SSHKey)(tempObject1);
					}
					else
					{
						i++;
					}
				}
				// Rebuilds the contexts from the session's current objects. A public and a private
				// object with the same key ID merge into one context inside AddKeyContext.
				int stop = SessionInfo.ObjectCount - 1;
				for (i = 0; i <= stop; i++)
				{
					if (SessionInfo[i] is TElPKCS11KeyObject)
					{
						try
						{
							AddKeyContext(SessionInfo, SessionInfo[i]);
						}
						catch (System.Exception ex)
						{
							// A key that fails to load is skipped unless the default handler asks
							// for a rethrow, so one bad object does not stop the other keys from
							// being listed.
							if (DefaultExceptionHandler(ex, InternalObjectID))
							{
								throw;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps a device session handle to a session. Event 0 becomes notification flag 1, and
		/// every other event becomes 0. The return value is 1 only when the handler set
		/// AbortOperation.
		/// </summary>
		protected internal uint HandleNotification(uint hSession, uint aEvent)
		{
			uint result = default(uint);
			bool AbortOperation = false;
			uint NotificationFlag = 0;
			int i;
			TElPKCS11SessionInfo SessionInfo = default(TElPKCS11SessionInfo);
			result = 0;
			SessionInfo = null;
			unchecked
			{
				int stop = FSessionList.Count - 1;
				for (i = 0; i <= stop; i++)
				{
					if (hSession == (FSessionList[i] as TElPKCS11SessionInfo).Handle)
					{
						SessionInfo = FSessionList[i] as TElPKCS11SessionInfo;
						break;
					}
				}
			}
			// Notifications for sessions this storage did not open are ignored and return 0.
			if (SessionInfo != null)
			{
				switch (((uint)(aEvent)))
				{
					case 0:
						NotificationFlag = 1;
						break;
					default:
						NotificationFlag = 0;
						break;
				}
				AbortOperation = false;
				DoNotification(SessionInfo, NotificationFlag, ref AbortOperation);
				if (AbortOperation)
				{
					result = 1;
				}
			}
			return result;
		}

		protected internal virtual void DoNotification(TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
		{
			if (FOnNotification != null)
			{
				FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
			}
		}

		protected internal void ClearKeys(TElPKCS11SessionInfo Session)
		{
			FSharedResource.WaitToWrite();
			try
			{
				int i;
				unchecked
				{
					i = 0;
					while (i < FKeyCtxList.Count)
					{
						// A null Session matches every entry, so ClearKeys(null) frees all key
						// contexts.
						if ((Session != null) ? (((TElPKCS11SSHKey)(FKeyCtxList[i] as TElPKCS11SSHKey))).FSession == Session : true)
						{
							((TElPKCS11SSHKey)(FKeyCtxList[i] as TElPKCS11SSHKey)).Free();
							FKeyCtxList.RemoveAt(i);
						}
						else
						{
							i++;
						}
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Returns the index of the context that was created or updated, or -1 when the object is
		/// not a public or private key or cannot be used.
		/// </summary>
		protected internal int AddKeyContext(TElPKCS11SessionInfo SessionInfo, TElPKCS11Object Obj)
		{
			TElPKCS11SSHKey Key = default(TElPKCS11SSHKey);
			TElPublicKeyMaterial KeyMaterial = default(TElPublicKeyMaterial);
			int KeyType = 0;
			TElPublicKeyCryptoFactory Factory = default(TElPublicKeyCryptoFactory);
			byte[] ID = null;
			int I = 0;
			bool Priv = false;
			UInt32 PubHandle = 0;
			UInt32 PrivHandle = 0;
			int R = -1;
			try
			{
				PubHandle = 0;
				PrivHandle = 0;
				Key = null;
				if (Obj is TElPKCS11PublicKeyObject)
				{
					ID = (Obj as TElPKCS11PublicKeyObject).KeyID;
					PubHandle = Obj.Handle;
				}
				else
				{
					if (Obj is TElPKCS11PrivateKeyObject)
					{
						ID = (Obj as TElPKCS11PrivateKeyObject).KeyID;
						PrivHandle = Obj.Handle;
					}
					else
					{
						R = -1;
						return R;
					}
				}
				// Key contexts are matched by the device key ID alone. A public object and a
				// private object that share an ID end up in one context holding both handles.
				unchecked
				{
					int stop = Count - 1;
					for (I = 0; I <= stop; I++)
					{
						if (CompareContent((this[I] as TElPKCS11SSHKey).FKeyID, ID))
						{
							Key = this[I] as TElPKCS11SSHKey;
							R = I;
							break;
						}
					}
				}
				if (Key == null)
				{
					KeyType = ((TElPKCS11KeyObject)Obj).KeyType;
					Priv = false;
					// A key object of this type gets no context; R is still -1 here.
					if (KeyType == 32767)
					{
						return R;
					}
					Factory = new TElPublicKeyCryptoFactory(SessionInfo.CryptoProvider);
					try
					{
						KeyMaterial = Factory.CreateKeyInstance((int)KeyType);
					}
					finally
					{
						object tempObject2 = null;
						tempObject2 = Factory;
						SBUtils.__Global.FreeAndNil(ref tempObject2);
						Factory = (TElPublicKeyCryptoFactory)(tempObject2);
					}
					// If setting a property fails, the new key material is freed before rethrowing
					// so it is not left behind. The context that would own it does not exist yet.
					try
					{
						KeyMaterial.CryptoKey.SetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, GetBufferFromInt64(Obj.Handle));
						if (Obj is TElPKCS11PublicKeyObject)
						{
							KeyMaterial.CryptoKey.SetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, GetBufferFromInt64(Obj.Handle));
						}
						else
						{
							if (Obj is TElPKCS11PrivateKeyObject)
							{
								// A private object sets only the general key handle property, and
								// not the public key handle property.
								Priv = true;
							}
						}
					}
					catch (System.Exception )
					{
						object tempObject3 = null;
						tempObject3 = KeyMaterial;
						SBUtils.__Global.FreeAndNil(ref tempObject3);
						KeyMaterial = (TElPublicKeyMaterial)(tempObject3);
						throw;
					}
					Key = new TElPKCS11SSHKey();
					Key.FSession = SessionInfo;
					Key.FKeyID = ID;
					Key.IntSetKeyMaterial(KeyMaterial);
					Key.IntSetIsPrivate(Priv);
					switch (((int)KeyType))
					{
						case 29697:
							Key.IntSetAlgorithm(0);
							break;
						case 29698:
							Key.IntSetAlgorithm(1);
							break;
						default:
							Key.IntSetAlgorithm(65535);
							break;
					}
					if (PubHandle != 0)
					{
						Key.FPubHandle = PubHandle;
					}
					if (PrivHandle != 0)
					{
						Key.FPrivHandle = PrivHandle;
					}
					Key.Update();
					// The key is added at the end, so its index equals the old count. For example,
					// with 3 contexts the new key is at index 3.
					R = FKeyCtxList.Add(Key);
				}
				else
				{
					// The existing context gains the other half of the pair. A private object also
					// marks the whole context as private.
					if (Obj is TElPKCS11PublicKeyObject)
					{
						Key.KeyMaterial.CryptoKey.SetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, GetBufferFromInt64(Obj.Handle));
					}
					else
					{
						if (Obj is TElPKCS11PrivateKeyObject)
						{
							Key.KeyMaterial.CryptoKey.SetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, GetBufferFromInt64(Obj.Handle));
							Key.IntSetIsPrivate(true);
						}
					}
					if (PubHandle != 0)
					{
						Key.FPubHandle = PubHandle;
					}
					if (PrivHandle != 0)
					{
						Key.FPrivHandle = PrivHandle;
					}
					Key.Update();
				}
			}
			catch (System.Exception ex)
			{
				if (DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
			}
			finally
			{
				// The ID array is released even though Key.FKeyID may refer to it. Whether that
				// array is copied depends on ReleaseArray and is not shown here.
				ReleaseArray(ref ID);
			}
			return R;
		}

		protected internal int AddAsymmetricKeyPair(int SessionIndex, TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable)
		{
			int result = -1;
			TElCPParameters Attributes = default(TElCPParameters);
			byte[] P = null;
			byte[] G = null;
			TElPKCS11SessionInfo SessionInfo = default(TElPKCS11SessionInfo);
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			int Size = 0;
			byte[] Secret = null;
			byte[] Attr = default(byte[]);
			int I = 0;
			try
			{
				result = -1;
				Attributes = new TElCPParameters();
				try
				{
					// Keys are always stored as persistent and private device objects. Sensitive
					// is the inverse of Exportable, and bit 2 of PKCS11Options decides whether a
					// matching public object is also created.
					Attributes.Add(SB_KEYPROP_PKCS11_PERSISTENT, GetBufferFromBool(true), 0);
					if (((KeyLabel) != (null)?((System.Array)KeyLabel).Length:0) > 0)
					{
						Attributes.Add(SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
					}
					if (((KeyID) != (null)?((System.Array)KeyID).Length:0) > 0)
					{
						Attributes.Add(SB_KEYPROP_PKCS11_ID, KeyID, 0);
					}
					Attributes.Add(SB_KEYPROP_PKCS11_SENSITIVE, GetBufferFromBool(!(Exportable)), 0);
					Attributes.Add(SB_KEYPROP_PKCS11_PRIVATE, GetBufferFromBool(true), 0);
					Attributes.Add(SB_KEYPROP_PKCS11_CREATE_PUBLIC, GetBufferFromBool((FPKCS11Options & 2) == 2), 0);
					if (KeyMaterial is TElDHKeyMaterial)
					{
						P = (KeyMaterial as TElDHKeyMaterial).P;
						G = (KeyMaterial as TElDHKeyMaterial).G;
						Attributes.Add(SB_KEYPROP_DH_P, P, 0);
						Attributes.Add(SB_KEYPROP_DH_G, G, 0);
					}
					SessionInfo = FSessionList[SessionIndex] as TElPKCS11SessionInfo;
					// SaveSecret is called first with an empty buffer to get the size, then again
					// to fill the buffer after it has been sized.
					Size = 0;
					(KeyMaterial as TElPublicKeyMaterial).SaveSecret(ref Secret, 0, ref Size);
					SetLength(ref Secret, Size);
					(KeyMaterial as TElPublicKeyMaterial).SaveSecret(ref Secret, 0, ref Size);
					SetLength(ref Secret, Size);
					Key = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
					try
					{
						Key.ImportSecret(Secret, 0, Size, Attributes);
						Attr = Key.GetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, EmptyArray());
						// A handle of 0 means the provider did not create that object. When both
						// handles come back, the result is the index returned by the public key
						// call, and both calls reach the same context through the shared ID.
						I = GetIntegerPropFromBuffer(Attr, 0);
						if (I != 0)
						{
							result = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle((UInt32)(I)));
						}
						Attr = Key.GetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, EmptyArray());
						I = GetIntegerPropFromBuffer(Attr, 0);
						if (I != 0)
						{
							result = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle((UInt32)(I)));
						}
					}
					finally
					{
						// The provider key is always released: once the objects are registered
						// with the session, the storage uses its own contexts and no longer needs
						// this key.
						SessionInfo.CryptoProvider.ReleaseKey(ref Key);
					}
				}
				finally
				{
					object tempObject4 = null;
					tempObject4 = Attributes;
					SBUtils.__Global.FreeAndNil(ref tempObject4);
					Attributes = (TElCPParameters)(tempObject4);
				}
			}
			finally
			{
				ReleaseArray(ref P);
				ReleaseArray(ref G);
				ReleaseArray(ref Secret);
				ReleaseArray(ref Attr);
			}
			return result;
		}

		protected internal int AddAsymmetricPublicKey(int SessionIndex, TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable)
		{
			int result = -1;
			TElCPParameters Attributes = default(TElCPParameters);
			byte[] P = null;
			byte[] G = null;
			TElPKCS11SessionInfo SessionInfo = default(TElPKCS11SessionInfo);
			TElCustomCryptoKey Key = default(TElCustomCryptoKey);
			int Size = 0;
			byte[] Secret = null;
			byte[] Attr = default(byte[]);
			int I = 0;
			try
			{
				result = -1;
				Attributes = new TElCPParameters();
				try
				{
					Attributes.Add(SB_KEYPROP_PKCS11_PERSISTENT, GetBufferFromBool(true), 0);
					if (((KeyLabel) != (null)?((System.Array)KeyLabel).Length:0) > 0)
					{
						Attributes.Add(SB_KEYPROP_PKCS11_LABEL, KeyLabel, 0);
					}
					if (((KeyID) != (null)?((System.Array)KeyID).Length:0) > 0)
					{
						Attributes.Add(SB_KEYPROP_PKCS11_ID, KeyID, 0);
					}
					if (KeyMaterial is TElDHKeyMaterial)
					{
						P = (KeyMaterial as TElDHKeyMaterial).P;
						G = (KeyMaterial as TElDHKeyMaterial).G;
						Attributes.Add(SB_KEYPROP_DH_P, P, 0);
						Attributes.Add(SB_KEYPROP_DH_G, G, 0);
					}
					SessionInfo = FSessionList[SessionIndex] as TElPKCS11SessionInfo;
					Size = 0;
					(KeyMaterial as TElPublicKeyMaterial).SavePublic(ref Secret, 0, ref Size);
					SetLength(ref Secret, Size);
					(KeyMaterial as TElPublicKeyMaterial).SavePublic(ref Secret, 0, ref Size);
					SetLength(ref Secret, Size);
					Key = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
					try
					{
						Key.ImportPublic(Secret, 0, Size, Attributes);
						Attr = Key.GetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, EmptyArray());
						I = GetIntegerPropFromBuffer(Attr, 0);
						if (I != 0)
						{
							result = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle((UInt32)(I)));
						}
						Attr = Key.GetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, EmptyArray());
						I = GetIntegerPropFromBuffer(Attr, 0);
						if (I != 0)
						{
							result = AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle((UInt32)(I)));
						}
					}
					finally
					{
						SessionInfo.CryptoProvider.ReleaseKey(ref Key);
					}
				}
				finally
				{
					object tempObject5 = null;
					tempObject5 = Attributes;
					SBUtils.__Global.FreeAndNil(ref tempObject5);
					Attributes = (TElCPParameters)(tempObject5);
				}
			}
			finally
			{
				ReleaseArray(ref P);
				ReleaseArray(ref G);
				ReleaseArray(ref Secret);
				ReleaseArray(ref Attr);
			}
			return result;
		}

		public override TElSSHKey GetKeys(int Index)
		{
			TElSSHKey result = FKeyCtxList[Index] as TElSSHKey;
			return result;
		}

		public TElSSHPKCS11KeyStorage()
		{
			// Defaults: no slot monitoring, a poll delay of 1000 ms, and PKCS11Options = 2, so
			// public objects are created and public-only keys are stored.
			FTrySingleThreadedMode = true;
			FSessionList = new ArrayList();
			FKeyCtxList = new ArrayList();
			FSlotEventMonitoringMode = TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
			FSlotEventMonitoringDelay = 1000;
			FSynchronizeGUI = true;
			FPKCS11Options = 2;
			FTokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
			FPKCS11Consumer = new TElSSHPKCS11ConsumerKeyStorage();
			FPKCS11Consumer.FOwner = this;
			// UniqueID is 16 random bytes generated once for each instance.
			SetLength(ref FUniqueID, 16);
			byte[] tempVar0 = FUniqueID;
			SBRndGenerate(ref tempVar0, ((tempVar0) != (null)?((System.Array)tempVar0).Length:0));
			FUniqueID = (byte[])(tempVar0);
			FNSSParams = new TElPKCS11NSSParams();
			FPlatformAlignment = 1;
			// The pointer size follows the current process, while the long size defaults to 4
			// bytes and the alignment to 1.
			FPlatformPointerSize = IntPtr.Size;
			FPlatformLongIntSize = 4;
		}

		public override void Destroy()
		{
			// The monitor is stopped before Close so that no slot event touches the module while
			// it is being unloaded. Close also stops it, so the second stop does nothing.
			StopMonitoringThread();
			Close();
			object tempObject6 = null;
			tempObject6 = FSessionList;
			SBUtils.__Global.FreeAndNil(ref tempObject6);
			FSessionList = (ArrayList)(tempObject6);
			tempObject6 = FKeyCtxList;
			SBUtils.__Global.FreeAndNil(ref tempObject6);
			FKeyCtxList = (ArrayList)(tempObject6);
			tempObject6 = FNSSParams;
			SBUtils.__Global.FreeAndNil(ref tempObject6);
			FNSSParams = (TElPKCS11NSSParams)(tempObject6);
			base.Destroy();
		}

		/// <summary>
		/// Opens the PKCS#11 service provider.
		/// </summary>
		/// <remarks>
		/// <para>Call <b>Open</b> to open the PKCS#11 service provider (a library which operates the smartcard or crypto board).</para>
		/// <para>You must specify the <see cref="P:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.DLLName" /> property prior to calling this method. When done
		/// working with the provider, call <see cref="M:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Close" /> to close it.</para>
		/// </remarks>
		public void Open()
		{
			SBUtils.__Global.CheckLicenseKey();
			if ((SwSLicenseKeySet()) && (!(SwSPackageIncluded(1))))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			// Calling Open a second time does nothing; it does not reload a changed module.
			if (FOpened)
			{
				return;
			}
			if ((DLLName) == (null) ? true : ((DLLName).Length) == 0)
			{
				throw new EElSSHKeyStorageError("No PKCS#11 provider DLL has been specified");
			}
			TSBPKCS11ProcAccess ProcAccess = default(TSBPKCS11ProcAccess);
			// PKCS11Options bits used here: 256 selects GetProcAddress resolution, and 1, 4, 64
			// and 512 are passed straight on to LoadModule.
			if ((PKCS11Options & 256) == 256)
			{
				ProcAccess = TSBPKCS11ProcAccess.ppaGetProcAddress;
			}
			else
			{
				ProcAccess = TSBPKCS11ProcAccess.ppaAuto;
			}
			FModule = ModuleList.LoadModule(FDLLName, ProcAccess, TSBPKCS11ThreadingMode.ptmDefault, (PKCS11Options & 1) == 1, false, (PKCS11Options & 4) == 4, FNSSParams, (PKCS11Options & 64) == 64, FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment, (PKCS11Options & 512) == 512, false);
			// The shared provider records the module path before any session clones it in
			// OpenSession.
			GetSuitableCryptoProvider().SetProviderProp(SB_PROVPROP_DLL_PATH, StrToUTF8(FDLLName));
			// The monitoring thread needs FModule, so it starts only after the module has loaded.
			StartMonitoringThread(FSlotEventMonitoringMode);
			FOpened = true;
		}

		/// <summary>
		/// Closes the PKCS#11 service provider.
		/// </summary>
		/// <remarks>
		/// Call <b>Close</b> to close the service provider opened via <see cref="M:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Open" />.
		/// Sessions that are still open are logged out and closed before the provider is closed.
		/// </remarks>
		public void Close()
		{
			if (FOpened)
			{
				StopMonitoringThread();
				try
				{
					// Errors while closing sessions go to the default handler, so the module is
					// still unloaded unless that handler asks for a rethrow.
					if (FSessionCount > 0)
					{
						CloseAllSessions(null);
					}
				}
				catch (System.Exception ex)
				{
					if (DefaultExceptionHandler(ex, InternalObjectID))
					{
						throw;
					}
				}
				ModuleList.UnloadModule(FModule);
				FModule = null;
				FOpened = false;
			}
		}

		/// <summary>
		/// Opens a PKCS#11 session.
		/// </summary>
		/// <param name="SlotIndex">Specifies the index of the slot inside the smartcard reader to operate with.</param>
		/// <param name="ReadOnly">Specifies whether the session will be read-only.</param>
		/// <returns>
		/// <b>None</b> if no session could be created, or an instance of <see cref="T:SBPKCS11Base.TElPKCS11SessionInfo" /> stating
		/// the parameters of the created session if successful.
		/// </returns>
		/// <remarks>
		/// Call this method to open a PKCS#11 session with the smartcard and asocciate it with the key storage. The new
		/// session will be accounted and its keys (if any) will be available via <see cref="P:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Keys" />.
		/// </remarks>
		public TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
		{
			if (!FOpened)
			{
				throw new EElSSHKeyStorageError(88104, "PKCS#11 storage is not opened");
			}
			// Bit 16 of PKCS11Options, when set, turns off the last option passed to
			// OpenSessionEx.
			TElPKCS11SessionInfo Session = FModule.OpenSessionEx(SlotIndex, ReadOnly, FPKCS11Consumer, (FPKCS11Options & 16) == 0);
			if (Session != null)
			{
				FSessionList.Add(Session);
				FSessionCount++;
				Session.Slot.AddConsumer(FPKCS11Consumer);
				// Each session gets its own provider clone, bound to the session handle, so keys
				// created through it land in that session.
				Session.CryptoProvider = GetSuitableCryptoProvider().Clone();
				Session.CryptoProvider.SetProviderProp(SB_PROVPROP_SESSION_HANDLE, GetBufferFromInt64(Session.Handle));
			}
			try
			{
				// When no session was opened, IndexOf returns -1 and RefreshObjectList throws an
				// index error. That error goes to the default handler, and null may be returned.
				RefreshObjectList(FSessionList.IndexOf(Session));
			}
			catch (System.Exception ex)
			{
				if (DefaultExceptionHandler(ex, InternalObjectID))
				{
					throw;
				}
			}
			return Session;
		}

		/// <summary>
		/// Closes a PKCS#11 session.
		/// </summary>
		/// <param name="SessionIndex">Specifies the index of the session to close.</param>
		/// <remarks>
		/// Call this method to close a PKCS#11 session. The keys available in the session will no longer be accessible,
		/// and their instances in <see cref="P:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Keys" /> will be deleted.
		/// </remarks>
		public void CloseSession(int SessionIndex)
		{
			if (!FOpened)
			{
				throw new EElSSHKeyStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ((SessionIndex < 0) || (SessionIndex > (FSessionList.Count - 1)))
			{
				throw new EElSSHKeyStorageError(88104, "Index out of bounds");
			}
			// The write lock is taken again by ClearKeys on the same thread, so FSharedResource
			// must allow this nested write.
			FSharedResource.WaitToWrite();
			try
			{
				TElPKCS11SessionInfo Session = default(TElPKCS11SessionInfo);
				Session = FSessionList[SessionIndex] as TElPKCS11SessionInfo;
				// The consumer is detached and the keys are freed before the device session is
				// closed, so no context keeps pointing at a session that is gone.
				Session.Slot.RemoveConsumer(FPKCS11Consumer);
				ClearKeys(Session);
				FSessionList.Remove(Session);
				try
				{
					FModule.CloseSession(Session);
				}
				finally
				{
					// The count drops even when the module fails to close the session, because the
					// session has already been taken out of the list.
					FSessionCount--;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Closes all PKCS#11 sessions currently open.
		/// </summary>
		/// <param name="Slot">If not <b>None</b>, specifies the slot inside the smart card reader for which sessions are to be closed.</param>
		/// <remarks>
		/// Call this method to close all PKCS#11 sessions. The keys available in the session will no longer be accessible,
		/// and their instances in <see cref="P:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Keys" /> will be deleted. The smart card will also
		/// be logged off prior to closing the session.
		/// </remarks>
		public void CloseAllSessions(TElPKCS11SlotInfo Slot)
		{
			int i;
			i = 0;
			FSharedResource.WaitToWrite();
			try
			{
				while (i < FSessionList.Count)
				{
					// A null Slot matches every session. The index does not advance after a close
					// because CloseSession removes entry i.
					if ((Slot != null) ? (((TElPKCS11SessionInfo)(FSessionList[i] as TElPKCS11SessionInfo))).Slot == Slot : true)
					{
						TElPKCS11SessionInfo C;
						System.Exception E;
						try
						{
							C = FSessionList[i] as TElPKCS11SessionInfo;
							try
							{
								// A logout failure that the handler swallows still lets the
								// session be closed.
								C.Logout();
							}
							catch (System.Exception ex)
							{
								E = ex;
								if (DefaultExceptionHandler(E, InternalObjectID))
								{
									throw;
								}
							}
							CloseSession(i);
						}
						catch (System.Exception ex)
						{
							E = ex;
							if (DefaultExceptionHandler(E, InternalObjectID))
							{
								throw;
							}
						}
					}
					else
					{
						i++;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <overload> Adds a key to the key storage
		/// </overload>
		/// <summary>
		/// Adds a key to the key storage.
		/// </summary>
		/// <param name="Key">The key to add.</param>
		public override void Add(TElSSHKey Key)
		{
			// Stores into session 0 and copies the private key when one is present. The key is
			// non-exportable, and the ID and label come from the key itself.
			Add(0, Key, true, false, EmptyArray(), EmptyArray());
		}

		/// <summary>
		/// Adds a public or key pair to the key storage and optionally stores it in the currently active session.
		/// </summary>
		/// <param name="SessionIndex">The index of the session to store key(s) in.</param>
		/// <param name="Key">The key to add.</param>
		/// <param name="CopyPrivateKey">Specifies whether to store a private key, if the key in question is a key pair.</param>
		/// <param name="Exportable">Specifies whether to store the key sensitive attribute (where available).</param>
		/// <param name="ID">The ID that identifies the key within the smartcard. If empty, the system will assign a default ID to it.</param>
		/// <param name="KeyLabel">A human-readable label associated with the key. If empty, the system will assign the label based upon the <see cref="P:SBSSHKeyStorage.TElSSHKey.Comment" /> property.</param>
		public void Add(int SessionIndex, TElSSHKey Key, bool CopyPrivateKey, bool Exportable, byte[] ID, byte[] KeyLabel)
		{
			byte[] Lb = default(byte[]);
			byte[] D160 = default(byte[]);
			byte[] Dst = null;
			SBUtils.__Global.CheckLicenseKey();
			if ((SwSLicenseKeySet()) && (!(SwSPackageIncluded(1))))
			{
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (!FOpened)
			{
				throw new EElSSHKeyStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ((SessionIndex < 0) || (SessionIndex > (FSessionList.Count - 1)))
			{
				throw new EElSSHKeyStorageError(88104, "Index out of bounds");
			}
			FSharedResource.WaitToWrite();
			try
			{
				// An empty label falls back to the key comment in UTF-8. An empty ID falls back to
				// the 20-byte SHA-1 fingerprint of the key.
				if (((KeyLabel) != (null)?((System.Array)KeyLabel).Length:0) == 0)
				{
					Lb = StrToUTF8(Key.Comment);
				}
				else
				{
					Lb = KeyLabel;
				}
				if (((ID) != (null)?((System.Array)ID).Length:0) == 0)
				{
					Dst = DigestToBinary160(Key.FingerprintSHA1);
					D160 = BytesOfString(BinaryToString(Dst));
				}
				else
				{
					D160 = ID;
				}
				// The pair is stored only when the key has a private part that can be extracted.
				// Otherwise the public part is stored only when bit 2 of PKCS11Options is set, and
				// if not, nothing is stored.
				if (CopyPrivateKey && Key.IsPrivate && Key.IsExtractable)
				{
					AddAsymmetricKeyPair(SessionIndex, Key.KeyMaterial, Lb, D160, Exportable);
				}
				else if ((FPKCS11Options & 2) == 2)
				{
					AddAsymmetricPublicKey(SessionIndex, Key.KeyMaterial, Lb, D160, Exportable);
				}
			}
			finally
			{
				FSharedResource.Done();
				ReleaseArray(ref Lb);
				ReleaseArray(ref D160);
				ReleaseArray(ref Dst);
			}
		}

		public override void Remove(int Index)
		{
			if (!FOpened)
			{
				throw new EElSSHKeyStorageError(88104, "PKCS#11 storage is not opened");
			}
			if ((Index < 0) || (Index > (FKeyCtxList.Count - 1)))
			{
				throw new EElSSHKeyStorageError(88104, "Index out of bounds");
			}
			FSharedResource.WaitToWrite();
			try
			{
				TElPKCS11SSHKey Key = default(TElPKCS11SSHKey);
				TElPKCS11SessionInfo Session = default(TElPKCS11SessionInfo);
				Key = FKeyCtxList[Index] as TElPKCS11SSHKey;
				Session = Key.FSession;
				// Handles are nonzero only when that half exists. Both device objects are deleted
				// before the context is dropped.
				if (Key.FPrivHandle != 0)
				{
					Session.RemoveObjectByHandle(Key.FPrivHandle);
				}
				if (Key.FPubHandle != 0)
				{
					Session.RemoveObjectByHandle(Key.FPubHandle);
				}
				FKeyCtxList.Remove(Key);
				Key.Dispose();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		public override void Clear()
		{
			// Each Remove shifts the list down by one, so removing index 0 until Count reaches 0
			// deletes every key from the device.
			while (Count > 0)
			{
				Remove(0);
			}
		}

		public override int IndexOf(TElSSHKey Key)
		{
			int result = default(int);
			int i;
			byte[] MD5 = default(byte[]);
			byte[] SHA1 = default(byte[]);
			byte[] MD = null;
			byte[] SH = null;
			try
			{
				result = -1;
				MD5 = DigestToBinary128(Key.FingerprintMD5);
				SHA1 = DigestToBinary160(Key.FingerprintSHA1);
				unchecked
				{
					int stop = Count - 1;
					for (i = 0; i <= stop; i++)
					{
						MD = DigestToBinary128(GetKeys(i).FingerprintMD5);
						SH = DigestToBinary160(GetKeys(i).FingerprintSHA1);
						// A stored key matches only when both the MD5 and the SHA-1 fingerprints
						// are equal. The result is -1 when no key matches.
						if ((CompareContent(MD5, MD)) && (CompareContent(SHA1, SH)))
						{
							result = i;
							break;
						}
					}
				}
			}
			finally
			{
				ReleaseArray(ref MD5);
				ReleaseArray(ref SHA1);
				ReleaseArray(ref MD);
				ReleaseArray(ref SH);
			}
			return result;
		}

		public override int LoadPublic(Stream F, int Count = 0)
		{
			throw new EElSSHKeyStorageError("Component does not support serialization");
		}

		public override int LoadPublic(string Filename)
		{
			throw new EElSSHKeyStorageError("Component does not support serialization");
		}

		public override int SavePublic(Stream F)
		{
			throw new EElSSHKeyStorageError("Component does not support serialization");
		}

		public override int SavePublic(string Filename)
		{
			throw new EElSSHKeyStorageError("Component does not support serialization");
		}

		public TElPKCS11Module Module { get { return FModule; } }

		public bool Opened { get { return FOpened; } }

		/// <summary>
		/// Returns the unique key storage ID.
		/// </summary>
		/// <remarks>
		/// Read the <b>UniqueID</b> property to find the unique key storage ID, a random value generated when the storage is created.
		/// </remarks>
		public byte[] UniqueID { get { return FUniqueID; } }

		/// <summary>
		/// Specifies the path to the PKCS#11 module.
		/// </summary>
		/// <remarks>
		/// Set the <b>DLLName</b> property with the path and filename of the PKCS#11 module (device-specific) to use with the smartcard.
		/// Before use, the key storage must be opened via a call to <see cref="M:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.Open" />.
		/// </remarks>
		public string DLLName { get { return FDLLName; } set { SetDLLName(value); } }

		/// <summary>
		/// Tries opening the PKCS#11 provider in the single-threaded mode, if available.
		/// </summary>
		public bool TrySingleThreadedMode { get { return FTrySingleThreadedMode; } set { FTrySingleThreadedMode = value; } }

		/// <summary>
		/// Enables and disables monitoring of post-call slot events.
		/// </summary>
		public bool MonitorSlotEvents { get { return GetMonitorSlotEvents(); } set { SetMonitorSlotEvents(value); } }

		/// <summary>
		/// Enables and disables monitoring of slot events.
		/// </summary>
		public TSBPKCS11SlotEventMonitoringMode SlotEventMonitoringMode { get { return FSlotEventMonitoringMode; } set { SetSlotEventMonitoringMode(value); } }

		/// <summary>
		/// Specifies the delay between checks for slot event changes (in milliseconds).
		/// </summary>
		public int SlotEventMonitoringDelay { get { return FSlotEventMonitoringDelay; } set { FSlotEventMonitoringDelay = value; } }

		public bool SynchronizeGUI { get { return FSynchronizeGUI; } set { FSynchronizeGUI = value; } }

		/// <summary>
		/// Specifies a crypto provider to be associated with an open PKCS#11 session.
		/// </summary>
		/// <remarks>
		/// PKCS#11 session uses a crypto provider to perform cryptography-related operations, including key creation and destruction.
		/// Normally, when a session is opened a clone of default engine crypto provider is created and associated with the session.
		/// Alternately, you can specify a different crypto provider for the key storage by assigning it to the <b>CryptoProvider</b> property.
		/// </remarks>
		public TElCustomCryptoProvider CryptoProvider { get { return FCryptoProvider; } set { SetCryptoProvider(value); } }

		public int PKCS11Options { get { return FPKCS11Options; } set { FPKCS11Options = value; } }

		public TSBPKCS11TokenAccessMode TokenAccessMode { get { return FTokenAccessMode; } set { FTokenAccessMode = value; } }

		public TElPKCS11NSSParams NSSParams { get { return FNSSParams; } }

		public int PlatformPointerSize { get { return FPlatformPointerSize; } set { FPlatformPointerSize = value; } }

		public int PlatformLongIntSize { get { return FPlatformLongIntSize; } set { FPlatformLongIntSize = value; } }

		public int PlatformAlignment { get { return FPlatformAlignment; } set { FPlatformAlignment = value; } }

		/// <summary>
		/// Defined the event handler for <see cref="E:SBSSHPKCS11KeyStorage.TElSSHPKCS11KeyStorage.OnSlotEvent" /> event.
		/// </summary>
		public event TElPKCSSlotEventEvent OnSlotEvent { add { FOnSlotEvent = ((TElPKCSSlotEventEvent)(MulticastDelegate.Combine(FOnSlotEvent, value))); } remove { FOnSlotEvent = ((TElPKCSSlotEventEvent)(MulticastDelegate.Remove(FOnSlotEvent, value))); } }

		public event TElPKCSNotifyEvent OnNotification { add { FOnNotification = ((TElPKCSNotifyEvent)(MulticastDelegate.Combine(FOnNotification, value))); } remove { FOnNotification = ((TElPKCSNotifyEvent)(MulticastDelegate.Remove(FOnNotification, value))); } }
	}
}
