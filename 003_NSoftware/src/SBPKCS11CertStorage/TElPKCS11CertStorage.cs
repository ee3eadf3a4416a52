/*
 * Presents the certificates and keys held on PKCS#11 tokens as a certificate storage. Open loads
 * the module named by DLLName, and OpenSession attaches sessions to it. Each session's certificate
 * and key objects are mirrored into two context lists: FCtxList backs Count and the Certificates
 * indexer, and FKeyCtxList backs Keys. A certificate is parsed only on first access, by
 * UpdateCertificate, which also links it to private and public key objects that match by subject
 * or ID. Add and AddKey write new objects to the token. Many list changes run under the
 * FSharedResource write lock, and bits of PKCS11Options steer several of the steps.
 */
using System;
using System.Runtime.InteropServices;
using SBTypes;
using SBSocket;
using SBConstants;
using SBUtils;
using SBX509;
using SBX520Types;
using SBCustomCertStorage;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBPKCS11Base;
using SBStrUtils;
using SBX509Ext;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using SBCustomCrypto;
using SBRandom;
using SBPKCS8;
using SBPFX;
using SBPEM;
using SBCryptoProvPKCS11;
using SBEncryptionUtils;
using SBDecryptionUtils;
using SBASN1Tree;
using SBCRL;
using SBHTTPUtils;
using SBLDAPUtils;
using SBDateTime;
using SBOpenSSLKeyStorage;
using SBJWKBase;
using SBJWKStorage;
using SBSHA3;
using SBDecryptionOptions;
using SBSHAKE;
using SBCMSUtils;
using SBBaseClasses;
using SBCommonCertStorage;
using SBLists;
using SBPKCS11CertStorage;
using SBDumper;

namespace SBPKCS11CertStorage
{
	/// <summary>
	/// Certificate storage backed by a loaded PKCS#11 module. It must be opened with Open, and then
	/// given at least one session with OpenSession, before certificates or keys can be read or
	/// added. Closing the storage, or changing DLLName while it is open, drops every session and
	/// context.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElPKCS11CertStorage : SBCustomCertStorage.TElCustomCertStorage
	{
		/// <summary>
		/// Metaclass singleton that returns the concrete type and creates new storages, with or
		/// without an owner component, for code that works through the base storage class.
		/// </summary>
		public class MetaClass : SBCustomCertStorage.TElCustomCertStorage.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected MetaClass() : base()
			{
			}
			
			public override Type ActualType()
			{
				return typeof(TElPKCS11CertStorage);
			}
			
			public object @new(SBBaseClasses.Component Owner)
			{
				return new TElPKCS11CertStorage(Owner);
			}

			public object @new()
			{
				return new TElPKCS11CertStorage();
			}

		}

		/// <summary>
		/// Module loaded by Open and set back to null by Close; every attribute read and every
		/// session open or close goes through it.
		/// </summary>
		protected internal SBPKCS11Base.TElPKCS11Module FModule;

		/// <summary>
		/// Counter raised by OpenSession and lowered by CloseSession, kept next to
		/// FSessionList.Count; the single-argument Add and Close both check it before they use any
		/// session.
		/// </summary>
		protected internal int FSessionCount;

		/// <summary>
		/// Sessions opened through this storage, in opening order. A session's position here is the
		/// SessionIndex that Add, AddKey, AddObject and RefreshObjectList take.
		/// </summary>
		protected internal SBLists.ArrayList FSessionList;

		/// <summary>
		/// Certificate contexts, one per certificate object across all sessions; a position in this
		/// list is the index used by Certificates, Remove and GetObjects.
		/// </summary>
		protected internal SBLists.ArrayList FCtxList;

		/// <summary>
		/// Key contexts built by AddKeyContext, one per secret, public or private key object that
		/// it can wrap; a position in this list is the index used by Keys, KeyIDs and RemoveKey.
		/// </summary>
		protected internal SBLists.ArrayList FKeyCtxList;

		/// <summary>
		/// Sixteen random bytes drawn in the constructor and exposed through UniqueID.
		/// </summary>
		protected internal byte[] FUniqueID;

		/// <summary>
		/// Set only at the end of a successful Open and cleared by Close; most public members throw
		/// error 88104 while it is false.
		/// </summary>
		protected internal bool FOpened;

		protected internal string FDLLName;

		protected internal SBPKCS11Base.TElPKCSNotifyEvent FOnNotification;

		protected internal SBPKCS11Base.TElPKCSSlotEventEvent FOnSlotEvent;

		/// <summary>
		/// The three platform size fields are passed to LoadModule only when Open runs, so changing
		/// them affects the next Open and not a module that is already loaded.
		/// </summary>
		protected internal int FPlatformPointerSize;

		protected internal int FPlatformLongIntSize;

		protected internal int FPlatformAlignment;

		/// <summary>
		/// Consumer object that OpenSession registers with each session's slot and that
		/// CloseSession removes again; its FOwner points back to this storage.
		/// </summary>
		protected internal TElPKCS11ConsumerCertStorage FPKCS11Consumer;

		/// <summary>
		/// Provider chosen by the user. When it is null, GetSuitableCryptoProvider falls back to
		/// the global PKCS#11 provider.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

		protected internal SBPKCS11Base.TSBPKCS11ThreadingMode FThreadingMode;

		protected internal SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode FSlotEventMonitoringMode;

		protected internal int FSlotEventMonitoringDelay;

		/// <summary>
		/// Slot monitoring thread, or null. It is created with FreeOnTerminate set, so after
		/// StopMonitoringThread only this reference is cleared.
		/// </summary>
		protected internal SBThreading.TElThread FMonitoringThread;

		protected internal bool FSynchronizeGUI;

		/// <summary>
		/// Bit flags tested all over the class. The constructor default of 42 sets bits 2, 8 and
		/// 32, and bit 512 is added on systems other than Windows.
		/// </summary>
		protected internal int FPKCS11Options;

		protected internal SBPKCS11Base.TSBPKCS11TokenAccessMode FTokenAccessMode;

		protected internal TSBPKCS11CertStorageImportOrder FImportOrder;

		protected internal SBPKCS11Base.TElPKCS11NSSParams FNSSParams;

		/// <summary>
		/// Normal GCHandle to this object, allocated in the constructor and freed in Destroy. While
		/// it is allocated, the garbage collector cannot reclaim the storage.
		/// </summary>
		protected internal GCHandle gchSelf;

		protected internal void AllocateHandle()
		{
			// Freeing a GCHandle twice throws, so this allocation must be balanced by exactly one
			// DeallocateHandle, which Destroy performs.
			gchSelf = GCHandle.Alloc(this);
		}

		protected internal void DeallocateHandle()
		{
			gchSelf.Free();
		}

		/// <summary>
		/// Frees and removes the certificate and key contexts that belong to Session, or every
		/// context when Session is null, and then flags the chains for rebuilding. The index only
		/// advances when nothing is removed, because RemoveAt shifts the next item into the current
		/// slot. Token objects are not touched; only the local mirrors are dropped.
		/// </summary>
		protected internal void ClearCerts(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			FSharedResource.WaitToWrite();
			try
			{
				int i = 0;
				while (i < FCtxList.Count)
				{
					// A null Session matches every context, which is how a full clear is
					// expressed.
					if ((Session != null) ? ((TElPKCS11StgCtx)FCtxList[i]).Session == Session : true )
					{
						((TElPKCS11StgCtx)FCtxList[i]).Free();
						FCtxList.RemoveAt(i);
					}
					else
					{
						i++;
					}
				}
				i = 0;
				while (i < FKeyCtxList.Count)
				{
					if ((Session != null) ? ((TElPKCS11StgCtx)FKeyCtxList[i]).Session == Session : true )
					{
						((TElPKCS11StgCtx)FKeyCtxList[i]).Free();
						FKeyCtxList.RemoveAt(i);
					}
					else
					{
						i++;
					}
				}
				// Certificates may have left the list, so chains built from the old contents must
				// be recomputed.
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Appends a certificate context for a token object and returns its index in FCtxList. The
		/// certificate itself is left null, so it is parsed later by UpdateCertificate through
		/// GetCertificates. No lock is taken here, so callers that need one must hold it. The
		/// object ID is read from the token now and stored in FID.
		/// </summary>
		protected internal int AddCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11X509CertificateObject Obj)
		{
			TElPKCS11CertStorage __self = this;
			TElPKCS11StgCtx Ctx = new TElPKCS11StgCtx();
			Ctx.SlotInfo = SessionInfo.Slot;
			Ctx.Session = SessionInfo;
			Ctx.Handle = Obj.Handle;
			Ctx.FObjectLabel = Obj.ObjectLabel;
			// Reads CKA_ID live from the token; an object without an ID gives an empty array.
			Ctx.FID = __self.GetObjectID(SessionInfo.Handle, Obj.Handle);
			Ctx.Cert = null;
			Ctx.SetCertStorageName();
            int Result = FCtxList.Add(Ctx);
            return Result;
		}

		protected internal void RemoveCertContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint Handle)
		{
			FSharedResource.WaitToWrite();
			try
			{
				for (int i = 0; i < FCtxList.Count; i++)
				{
					if (((TElPKCS11StgCtx)FCtxList[i]).Session == SessionInfo && ((TElPKCS11StgCtx)FCtxList[i]).Handle == Handle )
					{
						((TElPKCS11StgCtx)FCtxList[i]).Free();
						FCtxList.RemoveAt(i);
						break;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Wraps a secret, public or private key object in key material and appends a key context
		/// for it, returning the new index in FKeyCtxList. It returns -1 when the object is some
		/// other kind, or when it is a public or private key whose KeyType is 32767, because in
		/// both cases Mat stays null. If an exception occurs and DefaultExceptionHandler returns
		/// false, the exception is swallowed and -1 is returned.
		/// </summary>
		protected internal int AddKeyContext(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, SBPKCS11Base.TElPKCS11Object Obj)
		{
			TElPKCS11CertStorage __self = this;
			TElPKCS11StgCtx Ctx;
			SBCustomCrypto.TElKeyMaterial Mat;
			SBCryptoProv.TElCustomCryptoKey Key;
			int KeyType;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory Fact = null;
            int Result = -1;
            try 
            {
				Mat = null;
				if ( Obj is SBPKCS11Base.TElPKCS11SecretKeyObject )
				{
					// The crypto key receives the session and object handles as properties, so
					// that later operations on this material address the object on the token
					// instead of holding key bytes.
					Key = SessionInfo.CryptoProvider.CreateKey(28706, 0, null);
					try
					{
						Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(SessionInfo.Handle));
						Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
						Mat = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Key, SessionInfo.CryptoProvider);
					}
					catch (System.Exception)
					{
						// Releases the key only on failure. On success the key is owned by the
						// symmetric key material built from it.
						SessionInfo.CryptoProvider.ReleaseKey(ref Key);
                        throw;
                    }
				}
				else if ( Obj is SBPKCS11Base.TElPKCS11PublicKeyObject || Obj is SBPKCS11Base.TElPKCS11PrivateKeyObject )
				{
					KeyType = (Obj as SBPKCS11Base.TElPKCS11KeyObject).KeyType;
					if ( KeyType != 32767 )
					{
						Fact = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory(SessionInfo.CryptoProvider);
						try
						{	
							// The factory is used only to build an empty material instance of the
							// right algorithm, and it is freed right afterwards; Mat keeps working
							// without it.
							Mat = Fact.CreateKeyInstance(KeyType);
						}
						finally
						{
							object Tmp = Fact;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							Fact = (SBPublicKeyCrypto.TElPublicKeyCryptoFactory)Tmp;
						}
						try
						{
							Mat.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
							if ( Obj is SBPKCS11Base.TElPKCS11PublicKeyObject )
							{
								// Public key objects store their handle under both the key handle
								// and the public key handle properties, while private key objects
								// set only the key handle.
								Mat.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
							}
						}
						catch (System.Exception)
						{
							// Frees the half-built material before rethrowing, so a failed
							// property write does not leave an orphaned key.
							object Tmp = Mat;
							SBUtils.__Global.FreeAndNil(ref Tmp);
							Mat = (SBCustomCrypto.TElKeyMaterial)Tmp;
                            throw;
						}
					}
				}
				if (Mat == null)
				{
					return Result;
				}
				Ctx = new TElPKCS11StgCtx();
				Ctx.FCtxType = TSBPKCS11StgCtxType.sctKey;
				Ctx.SlotInfo = SessionInfo.Slot;
				Ctx.Session = SessionInfo;
				Ctx.Handle = Obj.Handle;
				Ctx.FObjectLabel = Obj.ObjectLabel;
				Ctx.FID = __self.GetObjectID(SessionInfo.Handle, Obj.Handle);
				Ctx.Cert = null;
				Ctx.Key = Mat;
				Result = FKeyCtxList.Add(Ctx);
            }
            catch (System.Exception __exception)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
                {
                    throw;
                }
            }
			return Result;
		}

		/// <summary>
		/// Callback entry for PKCS#11 session notifications. It maps the raw session handle to a
		/// session of this storage, and an unknown handle returns 0 without raising anything. Event
		/// 0 becomes flag 1 and any other event becomes flag 0 before DoNotification runs. The
		/// method returns 1 when a handler asks to abort and 0 otherwise.
		/// </summary>
		protected internal uint HandleNotification(uint hSession, uint aEvent)
		{
			bool bAbort; 
			uint flags;

			uint Result = 0;
			SBPKCS11Base.TElPKCS11SessionInfo Sess = null;
			for (int i = 0; i < FSessionList.Count; i++)
			{
				if (hSession == ((SBPKCS11Base.TElPKCS11SessionInfo)FSessionList[i]).Handle)
				{
					Sess = (SBPKCS11Base.TElPKCS11SessionInfo)FSessionList[i];
					break;
				}
			}
			if ( Sess != null )
			{
				switch (aEvent)
				{
					case 0:
					{
						flags = 1;
						break;
					}
					default:
					{
						flags = 0;
						break;
					}
				}
				bAbort = false;
				DoNotification(Sess, flags, ref bAbort);
				if ( bAbort )
				{
					Result = 1;
				}
			}
			return Result;
		}

		/// <summary>
		/// Raises OnNotification. A handler can set AbortOperation to true, which
		/// HandleNotification reports back as 1.
		/// </summary>
		protected internal virtual void DoNotification(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo, uint NotificationFlag, ref bool AbortOperation)
		{
			if (FOnNotification != null)
			{
				FOnNotification(this, SessionInfo, NotificationFlag, ref AbortOperation);
			}
		}

		/// <summary>
		/// Imports a key pair into the token as persistent objects and registers key contexts for
		/// the objects created. KeyMaterial must be TElPublicKeyMaterial carrying a secret part,
		/// and SessionIndex is not checked here, so the callers validate it first. The result is
		/// the index of the last context added: the public key context when both handles come back,
		/// or -1 when no handle comes back.
		/// </summary>
		protected internal int AddAsymmetricKeyPair(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable, bool PrivateKeyFirst)
		{
			TElPKCS11CertStorage __self = this;
			SBCryptoProv.TElCPParameters Params;
			byte[] DH_P = null;
			byte[] DH_G = null;
			SBPKCS11Base.TElPKCS11SessionInfo SessionInfo;
			SBCryptoProv.TElCustomCryptoKey Key;
			int Len;
			byte[] Buf = null;
			byte[] TmpBuf = {};
			uint Handle;

			int Result = -1;
			Params = new SBCryptoProv.TElCPParameters();
			try
			{
				// The object is created persistent on the token. The label and ID are added only
				// when non-empty, so an empty label or ID leaves those attributes to the provider.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
				
				if ( KeyLabel != null && KeyLabel.Length > 0 )
				{
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel);
				}

				if ( KeyID != null && KeyID.Length > 0 )
				{
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID);
				}
				// Exportable only clears the sensitive flag, and the private flag is always set
				// for imported pairs.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, SBCryptoProvUtils.__Global.GetBufferFromBool(!Exportable));
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
				// Option bit 2 decides whether a separate public key object is created next to the
				// private one. Bit 2 is on in the constructor default of 42.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, SBCryptoProvUtils.__Global.GetBufferFromBool((2 & __self.PKCS11Options) == 2));
				// Inverted here because the provider property asks for public-key-first and the
				// parameter asks for private-key-first.
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBLIC_KEY_FIRST, SBCryptoProvUtils.__Global.GetBufferFromBool(!PrivateKeyFirst));
				// Only DH and EC material contribute domain parameters (P and G, or the curve
				// OID). Other algorithms rely on the secret blob alone.
				if ( KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial )
				{
					DH_P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
					DH_G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, DH_P);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, DH_G);
				}
				else if ( KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial )
				{
					DH_P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, DH_P);
				}
				SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				Len = 0;
				(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref Buf, 0, ref Len);
				SBUtils.__Global.SetLength(ref Buf, Len);
				(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SaveSecret(ref Buf, 0, ref Len);
				SBUtils.__Global.SetLength(ref Buf, Len);
				// A temporary key of the same algorithm in the session's provider; ImportSecret
				// with the parameters creates the token objects through it.
				Key = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
				try
				{
					Key.ImportSecret(Buf, 0, Len, Params);
					// The handle properties come back empty or zero when the provider created no
					// object of that kind, and a zero handle is skipped.
					TmpBuf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
					Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(TmpBuf);
					if ( Handle != 0 )
					{
						Result = __self.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(Handle));
					}
					TmpBuf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
					Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(TmpBuf);
					if ( Handle != 0 )
					{
						// This overwrites the private key result, so a pair that yields both
						// handles reports the public key context's index.
						Result = __self.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(Handle));
					}
				}
				finally
				{
					// Only the provider-side key is released here; the token objects persist
					// because they were created with the persistent flag set.
					SessionInfo.CryptoProvider.ReleaseKey(ref Key);
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = (SBCryptoProv.TElCPParameters)Tmp;
				SBUtils.__Global.ReleaseArrays(ref TmpBuf, ref Buf, ref DH_P, ref DH_G);
			}
			return Result;
		}
		
		/// <summary>
		/// Imports only the public part of KeyMaterial as a persistent token object and registers
		/// key contexts for the returned handles. It follows the same flow as AddAsymmetricKeyPair,
		/// but sets no sensitive, private or create-public flags, and it also passes DSA domain
		/// parameters. The result is -1 when the provider returns no handle.
		/// </summary>
		protected internal int AddAsymmetricPublicKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, byte[] KeyLabel, byte[] KeyID, bool Exportable)
		{
			TElPKCS11CertStorage __self = this;
			SBCryptoProv.TElCPParameters Params;
			byte[] DH_P = null;
			byte[] DH_G = null;
			byte[] DH_Q;
			SBPKCS11Base.TElPKCS11SessionInfo SessionInfo;
			SBCryptoProv.TElCustomCryptoKey Key;
			int Len;
			byte[] Buf = null;
			byte[] TmpBuf = {};
			uint Handle;

			int Result = -1;
			Params = new SBCryptoProv.TElCPParameters();
			try
			{
				Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
				
				if ( KeyLabel != null && KeyLabel.Length > 0 )
				{
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, KeyLabel);
				}

				if ( KeyID != null && KeyID.Length > 0 )
				{
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, KeyID);
				}

				if ( KeyMaterial is SBPublicKeyCrypto.TElDHKeyMaterial )
				{
					DH_P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).P);
					DH_G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDHKeyMaterial).G);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, DH_P);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, DH_G);
				}
				else if ( KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial )
				{
					DH_P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P);
					DH_Q = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q);
					DH_G = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, DH_P);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, DH_Q);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, DH_G);
				}
				else if ( KeyMaterial is SBPublicKeyCrypto.TElECKeyMaterial )
				{
					DH_P = SBUtils.__Global.CloneArray((KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).CurveOID);
					Params.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, DH_P);
				}
				SessionInfo = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				Len = 0;
				(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref Buf, 0, ref Len);
				SBUtils.__Global.SetLength(ref Buf, Len);
				(KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SavePublic(ref Buf, 0, ref Len);
				SBUtils.__Global.SetLength(ref Buf, Len);
				Key = SessionInfo.CryptoProvider.CreateKey(KeyMaterial.CryptoKey.Algorithm, 0, null);
				try
				{
					Key.ImportPublic(Buf, 0, Len, Params);
					TmpBuf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
					Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(TmpBuf);
					if ( Handle != 0 )
					{
						Result = __self.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(Handle));
					}
					TmpBuf = Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
					Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(TmpBuf);
					if ( Handle != 0 )
					{
						Result = __self.AddKeyContext(SessionInfo, SessionInfo.GetObjectByHandle(Handle));
					}
				}
				finally
				{
					SessionInfo.CryptoProvider.ReleaseKey(ref Key);
				}
			}
			finally
			{
				object Tmp = Params;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Params = (SBCryptoProv.TElCPParameters)Tmp;
				SBUtils.__Global.ReleaseArrays(ref TmpBuf, ref Buf, ref DH_P, ref DH_G);
			}
			return Result;
		}

		/// <summary>
		/// Loads, or reloads, a context's certificate from its token object and links it to
		/// matching key objects. It returns Ctx.Cert. It throws when the handle no longer names an
		/// X.509 certificate object. Key lookup runs only when the parsed certificate has key
		/// material, and only when the certificate object has a non-empty ID or subject. A private
		/// key match wins the KeyHandle slot, and a public key match fills PublicKeyHandle, or
		/// KeyHandle when no private key exists. The whole method runs under the write lock.
		/// </summary>
		protected internal SBX509.TElX509Certificate UpdateCertificate(TElPKCS11StgCtx Ctx)
		{
			TElPKCS11CertStorage __self = this;
			byte[] DREnt;
			byte[] DRAttr;
            byte[] DRType;
			SBPKCS11Base.TElPKCS11Object Obj;
			SBPKCS11Base.TElPKCS11Object Key = null;
            bool KeyFound;

            SBX509.TElX509Certificate Result = null;
			// Each trace line is guarded so that nothing is formatted unless a dumper is installed
			// and its level is not ddlNone; the guards do not change behaviour.
			if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Starting UpdateCertificate()");
			}
			FSharedResource.WaitToWrite();
			try
			{
				// The first call creates the certificate object and binds it to the session's
				// provider, so that key operations run against this token.
				if ( Ctx.Cert == null )
				{
					Ctx.Cert = new SBX509.TElX509Certificate();
					Ctx.Cert.CryptoProvider = Ctx.Session.CryptoProvider;
				}
				if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving certificate PKCS#11 object");
				}
				Obj = Ctx.Session.GetObjectByHandle(Ctx.Handle);
				if ( !(Obj is SBPKCS11Base.TElPKCS11X509CertificateObject) )
				{
					throw new SBCustomCertStorage.EElCertStorageError("Unsupported certificate type");
				}
				if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Loading certificate binary into TElX509Certificate object");
				}
				DREnt = (Obj as SBPKCS11Base.TElPKCS11X509CertificateObject).Value;
				if ( DREnt != null && DREnt.Length > 0)
				{
					// An empty CKA_VALUE leaves the certificate as it was, so a new context keeps
					// an unloaded certificate instead of failing here.
					Ctx.Cert.LoadFromBuffer(DREnt);
				}
				if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
				{
					if ( Ctx.Cert.KeyMaterial != null ) 
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + Ctx.Cert.KeyMaterial.GetType().Name);
					}
					else
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
					}
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Setting auxiliary properties (BelongsTo and StorageName)");
				}
				// Marks the certificate as belonging to this storage type and stamps it with the
				// object's label, handle and ID, so that callers can find the token object again
				// from the certificate.
				Ctx.Cert.BelongsTo = 2;
				Ctx.SetCertStorageName();
				Ctx.Cert.PKCS11Label = Ctx.FObjectLabel;
				Ctx.Cert.PKCS11Handle = Ctx.Handle;
				Ctx.Cert.PKCS11ObjectID = Ctx.FID;
				if ( Ctx.Cert.KeyMaterial != null )
				{
					if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
					{
						if ( Ctx.Cert.KeyMaterial != null) 
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + Ctx.Cert.KeyMaterial.GetType().Name);
						}
						else
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
						}
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Clearing current private key setting");
					}
					// Loading an empty key buffer drops any key data the certificate already had,
					// so the handles set below are the only link to a private key.
					Ctx.Cert.LoadKeyFromBuffer(SBUtils.__Global.EmptyArray());
					if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
					{
						if ( Ctx.Cert.KeyMaterial != null) 
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + Ctx.Cert.KeyMaterial.GetType().Name);
						}
						else
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
						}
					}
					KeyFound = false;
					if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving object ID");
					}
					// The object ID is read again here instead of reusing Ctx.FID, so the lookup
					// uses the token's current value.
					DREnt = __self.GetObjectID(Ctx.Session.Handle, Ctx.Handle);
					if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving certificate subject");
					}
					DRAttr = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, SBPKCS11Types.__Global.SB_PKCS11_CKA_SUBJECT, SBUtils.__Global.EmptyArray());
					if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done, ID is " + SBStrUtils.__Global.IntToStr(DREnt == null ? 0 : DREnt.Length) + " bytes length, subject is " + SBStrUtils.__Global.IntToStr(DRAttr == null ? 0 : DRAttr.Length) + " bytes length");
					}
					// With neither an ID nor a subject there is nothing to match on, so the
					// certificate keeps no key links.
					if ( DREnt != null && DREnt.Length > 0 || DRAttr != null && DRAttr.Length > 0)
					{
						if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Looking up for the private key matching certificate's subject or ID");
						}
						// Finds a private key object by subject or ID in this session; option bit
						// 32, which is on in the constructor default, is passed as the last
						// argument.
						Key = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, DRAttr, DREnt, (32 & __self.PKCS11Options) == 32);
						if ( Key != null )
						{
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found, setting key handle...");
								if ( Ctx.Cert.KeyMaterial != null) 
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + Ctx.Cert.KeyMaterial.GetType().Name);
								}
								else
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
								}
								if ( Ctx.Cert.KeyMaterial != null) 
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial.ClassName is " + Ctx.Cert.KeyMaterial.ToString());
									if ( Ctx.Cert.KeyMaterial != null)
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial class is " + Ctx.Cert.KeyMaterial.GetType().Name);
									}
									else
									{
										SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Cert.KeyMaterial is NULL");
									}
								}
							}
							// The certificate's key material now points at the private key object
							// and the session, so signing or decryption through this certificate
							// runs on the token.
							Ctx.Cert.KeyMaterial.KeyHandle = Key.Handle;
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "...and session handle");
							}
							Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done");
							}
							KeyFound = true;
							Ctx.PrivKeyHandle = Key.Handle;
							try
							{
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving key type attribute");
								}
								DRType = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(__self.Module, Ctx.Session.Handle, Ctx.PrivKeyHandle, SBPKCS11Types.__Global.SB_PKCS11_CKA_KEY_TYPE, SBUtils.__Global.EmptyArray());
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done, type identifier length is " + SBStrUtils.__Global.IntToStr(DRType == null ? 0 : DRType.Length));
								}
								// Only a 4-byte CKA_KEY_TYPE value is decoded, in the machine's
								// byte order; other lengths leave KeyType unchanged.
								if ( DRType != null && DRType.Length == 4 )
								{
									Ctx.KeyType = (uint)(BitConverter.ToInt32(DRType, 0));
								}
							}
							catch (SBCustomCertStorage.EElCertStorageError E)
							{
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Got EElCertStorageError: " + E.Message);
								}
								// Storage errors with codes 106 or 17 while reading the key type
								// are ignored, and the key link stays in place; any other error
								// propagates.
								if (E.ErrorCode != 106 && E.ErrorCode != 17 )
								{
									throw;
								}
							}
							catch (System.Exception __exception)
							{

								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Got general exception: " + __exception.Message);
								}
								throw;
							}
						}
						else
						{
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object not found");
							}
						}
						if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Retrieving public key object");
						}
						// The public key is looked up even when a private key was found, so that
						// PubKeyHandle is filled whenever such an object exists.
						Key = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, DRAttr, DREnt, (32 & __self.PKCS11Options) == 32);
						if ( Key != null )
						{
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found. Setting public key handle.");
							}
							Ctx.PubKeyHandle = Key.Handle;
							if (! KeyFound )
							{
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object found, setting key handle...");
								}
								// Without a private key, the public key object becomes the
								// certificate's key handle, so public key operations still run on
								// the token.
								Ctx.Cert.KeyMaterial.KeyHandle = Key.Handle;
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "...and session handle");
								}
								Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
								if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
								{
									SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Done");
								}
							}
							else
							{
								// When a private key is present, the public key goes into the
								// separate PublicKeyHandle slot.
								Ctx.Cert.KeyMaterial.PublicKeyHandle = Key.Handle;
							}
						}
						else
						{
							if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
							{
								SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Key object not found");
							}
						}
					}
				}
				if ( SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != TSBDumperDetailLevel.ddlNone )
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, __self.InternalObjectID, "PKI", "SBPKCS11CertStorage", "TElPKCS11CertStorage", "UpdateCertificate", "Exiting UpdateCertificate()");
				}
				Result = Ctx.Cert;
			}
			finally
			{
				FSharedResource.Done();
			}
			return Result;
		}

		/// <summary>
		/// Restarts slot monitoring in the given mode. Any running thread is stopped first.
		/// semNoMonitoring only stops it, semAdvanced makes the new thread blocking, and any other
		/// mode makes it non-blocking. The thread frees itself on termination and forwards slot
		/// changes to HandleSlotEvent.
		/// </summary>
		protected internal void StartMonitoringThread(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Mode)
		{
			TElPKCS11CertStorage __self = this;
			bool BlockingMode;
			if ( FMonitoringThread != null )
			{
				// The current thread is always stopped first, so two monitors never run at once,
				// even when the mode does not change.
				__self.StopMonitoringThread();
			}
			if ( Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring )
			{
				return;
			}
			BlockingMode = Mode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semAdvanced;
			FMonitoringThread = new SBPKCS11Base.TElSlotEventMonitoringThread(FModule, FSynchronizeGUI, BlockingMode, FSlotEventMonitoringDelay);
			FMonitoringThread.FreeOnTerminate = true;
			(FMonitoringThread as SBPKCS11Base.TElSlotEventMonitoringThread).OnSlotEvent += HandleSlotEvent;
			FMonitoringThread.Resume();
		}

		/// <summary>
		/// Asks the thread to end and waits for it. Because of FreeOnTerminate, dropping the
		/// reference is enough and the thread is not freed here.
		/// </summary>
		protected internal void StopMonitoringThread()
		{
			if (FMonitoringThread != null)
			{
				FMonitoringThread.Terminate();
				FMonitoringThread.WaitFor();
				FMonitoringThread = null;
			}
		}

		/// <summary>
		/// Translates a raw slot ID into the module's slot info and raises OnSlotEvent. If no slot
		/// matches, the handler still runs with a null slot.
		/// </summary>
		protected internal void HandleSlotEvent(object Sender, uint SlotID)
		{
			SBPKCS11Base.TElPKCS11SlotInfo Slt = null;
			for (int i = 0; i < FModule.SlotCount; i++)
			{
				if (FModule.get_Slot(i).SlotID == SlotID )
				{
					Slt = FModule.get_Slot(i);
					break;
				}
			}
			if (FOnSlotEvent != null)
			{
				FOnSlotEvent(this, Slt);
			}
		}

		/// <summary>
		/// Resolves csioAuto against the session's token: token property 1 gives key-first,
		/// otherwise property 5 gives public-key-first, and otherwise the certificate goes first.
		/// Any explicit ImportOrder is returned unchanged.
		/// </summary>
		protected internal TSBPKCS11CertStorageImportOrder AdjustImportOrder(SBPKCS11Base.TElPKCS11SessionInfo Sess)
		{
			TSBPKCS11CertStorageImportOrder Result;
			if ( FImportOrder == TSBPKCS11CertStorageImportOrder.csioAuto )
			{
				if ( Sess.get_TokenProps(1) )
				{
					Result = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
				}
				else
				{
					if ( Sess.get_TokenProps(5) )
					{
						Result = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;
					}
					else
					{
						Result = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
					}
				}
			}
			else
			{
				Result = FImportOrder;
			}
			return Result;
		}

		protected internal int GetSessionCount()
		{
			int Result = FSessionList.Count;
			return Result;
		}

		/// <summary>
		/// Picks the user's provider if one is set, otherwise the global PKCS#11 provider.
		/// OpenSession clones this provider for each session, and Open sets the DLL path on it.
		/// </summary>
		protected internal SBCryptoProv.TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			SBCryptoProv.TElCustomCryptoProvider Result;
			if ( FCryptoProvider != null )
			{
				Result = FCryptoProvider;
			}
			else
			{
				Result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
			}
			return Result;
		}

		protected internal void SetCryptoProvider(SBCryptoProv.TElCustomCryptoProvider Value)
		{
			FCryptoProvider = Value;
		}

		/// <summary>
		/// TrySingleThreadedMode is a boolean view of ThreadingMode. Setting it to false switches
		/// to ptmDefault, even if another mode was set through ThreadingMode.
		/// </summary>
		protected internal bool GetTrySingleThreadedMode()
		{
			bool Result = FThreadingMode == SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
			return Result;
		}

		protected internal void SetTrySingleThreadedMode(bool Value)
		{
			if ( Value )
			{
				FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
			}
			else
			{
				FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmDefault;
			}
		}

		/// <summary>
		/// Count is the number of certificate contexts, not the number of token objects;
		/// ObjectCount gives that.
		/// </summary>
		protected internal override int GetCount()
		{
			int Result = FCtxList.Count;
			return Result;
		}

		/// <summary>
		/// Sums the object counts of all sessions. For example, sessions with 3 and 5 objects give
		/// 8, and this total is the bound for the global object index used by Objects and
		/// RemoveObject.
		/// </summary>
		protected internal int GetObjectCount()
		{
			int Result = 0;
			for (int i = 0; i < FSessionList.Count; i++)
			{
				Result = Result + (FSessionList[i] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
			}
			return Result;
		}

		protected internal int GetKeyCount()
		{
			int Result = FKeyCtxList.Count;
			return Result;
		}

		/// <summary>
		/// Reads the CKA_ID attribute from the token for the given session and object handles, with
		/// an empty array as the default.
		/// </summary>
		protected internal byte[] GetObjectID(uint hSession, uint hObject)
		{
            byte[] Result = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, hSession, hObject, SBPKCS11Types.__Global.SB_PKCS11_CKA_ID, SBUtils.__Global.EmptyArray());
			return Result;
		}

		protected internal void SetObjectID(uint hSession, uint hObject, byte[] Value)
		{
			SBPKCS11Base.TElPKCS11Utils.SetObjectAttribute(FModule, hSession, hObject, SBPKCS11Types.__Global.SB_PKCS11_CKA_ID, Value);
		}

		/// <summary>
		/// Changing the DLL name on an open storage closes it first, which drops every session, so
		/// the caller has to Open again. Assigning the same name does nothing.
		/// </summary>
		protected internal void SetDLLName(string Value)
		{
			TElPKCS11CertStorage __self = this;
			if ( FDLLName != Value )
			{
				if ( FOpened )
				{
					__self.Close();
				}
				FDLLName = Value;
			}
		}

		/// <summary>
		/// True for both standard and advanced monitoring.
		/// </summary>
		protected internal bool GetMonitorSlotEvents()
		{
			bool Result = FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard 
				|| FSlotEventMonitoringMode == SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semAdvanced ;
			return Result;
		}

		/// <summary>
		/// Only a real change is applied. Setting true while in advanced mode keeps advanced mode,
		/// and setting true otherwise chooses standard mode.
		/// </summary>
		protected internal void SetMonitorSlotEvents(bool Value)
		{
			TElPKCS11CertStorage __self = this;
			if ( Value != __self.GetMonitorSlotEvents() )
			{
				if ( Value )
				{
					__self.SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semStandard);
				}
				else
				{
					__self.SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring);
				}
			}
		}

		/// <summary>
		/// On a closed storage only the mode is stored, and Open starts the thread later. On an
		/// open storage the thread is restarted at once in the new mode.
		/// </summary>
		protected internal void SetSlotEventMonitoringMode(SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode Value)
		{
			TElPKCS11CertStorage __self = this;
			if ( Value != FSlotEventMonitoringMode )
			{
				if ( !FOpened )
				{
					FSlotEventMonitoringMode = Value;
				}
				else
				{
					__self.StartMonitoringThread(Value);
					FSlotEventMonitoringMode = Value;
				}
			}
		}

		protected internal SBPKCS11Base.TElPKCS11SessionInfo GetSession(int Index)
		{
			SBPKCS11Base.TElPKCS11SessionInfo Result = FSessionList[Index] as SBPKCS11Base.TElPKCS11SessionInfo;
			return Result;
		}

		/// <summary>
		/// Maps a global object index, counted across sessions in list order, to a session object.
		/// For example, with sessions of 3 and 5 objects, index 4 is object 1 of the second session
		/// (Curr runs 0, 1, 2, then 3, 4). A negative index passes the check, matches nothing and
		/// yields null.
		/// </summary>
		protected internal SBPKCS11Base.TElPKCS11Object GetPKCS11Object(int Index)
		{
			TElPKCS11CertStorage __self = this;
            if (Index >= __self.GetObjectCount())
            {
                throw (new SBPKCS11Base.EElPKCS11Error("Index out of bounds"));
            }
			int I;
			int Obj;
			int Curr;
            SBPKCS11Base.TElPKCS11SessionInfo Sess;

            SBPKCS11Base.TElPKCS11Object Result = null;
			Curr = 0;
			for (I = 0; I < FSessionList.Count; I++)
			{
				Sess = FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo;
				for (Obj = 0; Obj < Sess.ObjectCount; Obj++)
				{
					if (Curr == Index )
					{
						Result = Sess[Obj];
						break;
					}
					Curr++;
				}
				if (Result != null )
				{
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Returns the key material of a key context. The storage must be open, and the index must
		/// lie within FKeyCtxList.
		/// </summary>
		protected internal SBCustomCrypto.TElKeyMaterial GetKeys(int Index)
		{
			if (!FOpened)
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
            }
			if (Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
                throw (new SBCustomCertStorage.EElCertStorageError("Index out of bounds"));
            }
			SBCustomCrypto.TElKeyMaterial Result = (FKeyCtxList[Index] as TElPKCS11StgCtx).Key;
			return Result;
		}

		/// <summary>
		/// Reads the ID live from the token: from the context's own handle if it is set, otherwise
		/// from its public key handle, then from its private key handle. It returns an empty array
		/// when all three are zero.
		/// </summary>
		protected internal byte[] GetKeyID(int Index)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
            }
			if (Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
            }
			TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
			byte[] Result;
            if (Ctx.Handle != 0)
			{
				Result = __self.GetObjectID(Ctx.Session.Handle, Ctx.Handle);
			}
			else if (Ctx.PubKeyHandle != 0)
			{
				Result = __self.GetObjectID(Ctx.Session.Handle, Ctx.PubKeyHandle);
			}
			else if (Ctx.PrivKeyHandle != 0)
			{
                Result = __self.GetObjectID(Ctx.Session.Handle, Ctx.PrivKeyHandle);
			}
			else
			{
                Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		/// <summary>
		/// Writes the same ID to every non-zero handle of the context, so linked key objects keep
		/// matching IDs.
		/// </summary>
		protected internal void SetKeyID(int Index, byte[] Value)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
            }
			if (Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
			if (Ctx.Handle != 0 )
			{
				__self.SetObjectID(Ctx.Session.Handle, Ctx.Handle, Value);
			}
			if (Ctx.PubKeyHandle != 0 )
			{
				__self.SetObjectID(Ctx.Session.Handle, Ctx.PubKeyHandle, Value);
			}
			if (Ctx.PrivKeyHandle != 0 )
			{
				__self.SetObjectID(Ctx.Session.Handle, Ctx.PrivKeyHandle, Value);
			}
		}

		/// <summary>
		/// Returns the certificate at Index and parses it on first access through
		/// UpdateCertificate. Later calls return the cached object until a refresh rebuilds the
		/// context.
		/// </summary>
		public override SBX509.TElX509Certificate GetCertificates(int Index)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
            }
			if (Index < 0 || Index > FCtxList.Count - 1 )
			{
                throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
            }
			SBX509.TElX509Certificate Result = (FCtxList[Index] as TElPKCS11StgCtx).Cert;
			if (Result == null)
			{
				Result = __self.UpdateCertificate(FCtxList[Index] as TElPKCS11StgCtx);
			}
			return Result;
		}

		/// <summary>
		/// Default indexer exposed under the name Certificates; each read may trigger lazy parsing
		/// and key lookup.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Certificates")]
		public SBX509.TElX509Certificate this[int Index]
		{
            get
            {
                return GetCertificates(Index);
            }
        }

        /// <summary>
        /// Keys, KeyIDs, Session and Objects are exposed as indexed get and set methods that
        /// forward to the protected accessors and keep their checks.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public SBCustomCrypto.TElKeyMaterial get_Keys(int Index)
        {
            TElPKCS11CertStorage __self = this;
            return __self.GetKeys(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public byte[] get_KeyIDs(int Index)
        {
            TElPKCS11CertStorage __self = this;
            return __self.GetKeyID(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void set_KeyIDs(int Index, byte[] value)
        {
            TElPKCS11CertStorage __self = this;
            __self.SetKeyID(Index, value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SBPKCS11Base.TElPKCS11SessionInfo get_Session(int Index)
        {
            TElPKCS11CertStorage __self = this;
            return __self.GetSession(Index);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public SBPKCS11Base.TElPKCS11Object get_Objects(int Index)
        {
            TElPKCS11CertStorage __self = this;
            return __self.GetPKCS11Object(Index);
        }

        public int Count
		{
			get
			{
				return GetCount();
            }
        }

		public int KeyCount
		{
			get
			{
				TElPKCS11CertStorage __self = this;
				return __self.GetKeyCount();
            }
        }

		public int ObjectCount
		{
			get
			{
				TElPKCS11CertStorage __self = this;
				return __self.GetObjectCount();
            }
        }

		public int SessionCount
		{
			get
			{
				TElPKCS11CertStorage __self = this;
                return __self.GetSessionCount();
            }
        }

		public byte[] UniqueID
		{
			get
			{
                return FUniqueID;
            }
        }

		public SBPKCS11Base.TElPKCS11Module Module
		{
			get
			{
				return FModule;
            }
        }

		public bool Opened
		{
			get
			{
                return FOpened;
            }
        }

		public bool TrySingleThreadedMode
		{
			get
			{
				TElPKCS11CertStorage __self = this;
                return __self.GetTrySingleThreadedMode();
            }
			set
			{
				TElPKCS11CertStorage __self = this;
                __self.SetTrySingleThreadedMode(value);
			}
        }

		public SBPKCS11Base.TSBPKCS11ThreadingMode ThreadingMode
		{
			get
			{
                return FThreadingMode;
            }
			set
			{
                FThreadingMode = value;
			}
        }

		public bool MonitorSlotEvents
		{
			get
			{
				TElPKCS11CertStorage __self = this;
                return __self.GetMonitorSlotEvents();
            }
			set
			{
				TElPKCS11CertStorage __self = this;
                __self.SetMonitorSlotEvents(value);
			}
        }

		public SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode SlotEventMonitoringMode
		{
			get
			{
                return FSlotEventMonitoringMode;
            }
			set
			{
				TElPKCS11CertStorage __self = this;
                __self.SetSlotEventMonitoringMode(value);
			}
        }

		public int SlotEventMonitoringDelay
		{
			get
			{
                return FSlotEventMonitoringDelay;
            }
			set
			{
                FSlotEventMonitoringDelay = value;
			}
        }

		public bool SynchronizeGUI
		{
			get
			{
                return FSynchronizeGUI;
            }
			set
			{
                FSynchronizeGUI = value;
			}
        }

		public string DLLName
		{
			get
			{
                return FDLLName;
            }
			set
			{
				TElPKCS11CertStorage __self = this;
                __self.SetDLLName(value);
			}
        }

		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
                return FCryptoProvider;
            }
			set
			{
				TElPKCS11CertStorage __self = this;
                __self.SetCryptoProvider(value);
			}
        }

		public int PKCS11Options
		{
			get
			{
                return FPKCS11Options;
            }
			set
			{
                FPKCS11Options = value;
			}
        }

		public SBPKCS11Base.TSBPKCS11TokenAccessMode TokenAccessMode
		{
			get
			{
                return FTokenAccessMode;
            }
			set
			{
                FTokenAccessMode = value;
			}
        }

		public TSBPKCS11CertStorageImportOrder ImportOrder
		{
			get
			{
                return FImportOrder;
            }
			set
			{
                FImportOrder = value;
			}
        }

		public SBPKCS11Base.TElPKCS11NSSParams NSSParams
		{
			get
			{
                return FNSSParams;
            }
        }

		public int PlatformPointerSize
		{
			get
			{
                return FPlatformPointerSize;
            }
			set
			{
                FPlatformPointerSize = value;
			}
        }

		public int PlatformLongIntSize
		{
			get
			{
                return FPlatformLongIntSize;
            }
			set
			{
                FPlatformLongIntSize = value;
			}
        }

		public int PlatformAlignment
		{
			get
			{
                return FPlatformAlignment;
            }
			set
			{
                FPlatformAlignment = value;
			}
        }

	    public event SBPKCS11Base.TElPKCSNotifyEvent OnNotification
        {
            add
            {
                FOnNotification = Delegate.Combine(FOnNotification, value) as SBPKCS11Base.TElPKCSNotifyEvent;
            }
            remove
            {
                FOnNotification = Delegate.Remove(FOnNotification, value) as SBPKCS11Base.TElPKCSNotifyEvent;
            }
        }

	    public event SBPKCS11Base.TElPKCSSlotEventEvent OnSlotEvent
        {
            add
            {
                FOnSlotEvent = Delegate.Combine(FOnSlotEvent, value) as SBPKCS11Base.TElPKCSSlotEventEvent;
            }
            remove
            {
                FOnSlotEvent = Delegate.Remove(FOnSlotEvent, value) as SBPKCS11Base.TElPKCSSlotEventEvent;
            }
        }

		/// <summary>
		/// Sets the defaults. The threading mode tries single-threaded operation, monitoring is off
		/// with a delay of 1000, and SynchronizeGUI is on. Options are 42, plus bit 512 outside
		/// Windows. Import order is automatic. The pointer size follows the running process, with a
		/// long-int size of 4 and an alignment of 1. The unique ID is drawn, and the GC handle is
		/// allocated here.
		/// </summary>
		public TElPKCS11CertStorage(SBBaseClasses.Component Owner) : base(Owner)
		{
			TElPKCS11CertStorage __self = this;
            FThreadingMode = SBPKCS11Base.TSBPKCS11ThreadingMode.ptmTrySingleThreaded;
			FSessionList = new SBLists.ArrayList();
			FCtxList = new SBLists.ArrayList();
			FKeyCtxList = new SBLists.ArrayList();
			SBUtils.__Global.SetLength(ref FUniqueID, 16);
			// Fills all 16 bytes of FUniqueID with random data.
			SBRandom.__Global.SBRndGenerate(ref FUniqueID, (FUniqueID == null ? 0 : FUniqueID.Length));
			__self.AllocateHandle();
			FPKCS11Consumer = new TElPKCS11ConsumerCertStorage();
			FPKCS11Consumer.FOwner = this;
			FSlotEventMonitoringMode = SBPKCS11Base.TSBPKCS11SlotEventMonitoringMode.semNoMonitoring;
			FSlotEventMonitoringDelay = 1000;
			FSynchronizeGUI = true;
			FPKCS11Options = 42;
			if (!SBUtils.__Global.IsWindowsOS())
            {
				FPKCS11Options = FPKCS11Options | 512;
			}
			FTokenAccessMode = SBPKCS11Base.TSBPKCS11TokenAccessMode.tamCompatible;
			FImportOrder = TSBPKCS11CertStorageImportOrder.csioAuto;
			FNSSParams = new SBPKCS11Base.TElPKCS11NSSParams();
			FPlatformAlignment = 1;
			FPlatformPointerSize = IntPtr.Size;
			FPlatformLongIntSize = 4;
		}

		public TElPKCS11CertStorage() : this(null)
		{
		}

		/// <summary>
		/// Tears the storage down in dependency order: the monitor stops, Close releases the
		/// sessions, contexts and module while the lists still exist, and then the lists, the
		/// consumer and the NSS parameters are freed, and the GC handle is released.
		/// </summary>
		public override void Destroy()
		{
			TElPKCS11CertStorage __self = this;
            __self.StopMonitoringThread();
			__self.Close();
			object Tmp = FSessionList;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FSessionList = (SBLists.ArrayList)Tmp;
			Tmp = FCtxList;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FCtxList = (SBLists.ArrayList)Tmp;
			Tmp = FKeyCtxList;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FKeyCtxList = (SBLists.ArrayList)Tmp;
			Tmp = FPKCS11Consumer;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FPKCS11Consumer = (TElPKCS11ConsumerCertStorage)Tmp;
			Tmp = FNSSParams;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FNSSParams = (SBPKCS11Base.TElPKCS11NSSParams)Tmp;
			__self.DeallocateHandle();
			FModule = null;
			SBUtils.__Global.ReleaseArray(ref FUniqueID);
			FPKCS11Consumer = null;
			FCryptoProvider = null;
			base.Destroy();
		}

		/// <summary>
		/// Base-class override. It writes the certificate into session 0 as non-exportable, and it
		/// needs the storage to be open with at least one session.
		/// </summary>
		public override void Add(SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened || FSessionCount == 0)
            {
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			__self.Add(0, X509Certificate, CopyPrivateKey, false);
		}

		/// <summary>
		/// Adds a certificate to a chosen session with an empty ID and an empty label, so that the
		/// full overload derives both.
		/// </summary>
		public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey = true, bool Exportable = false)
		{
			TElPKCS11CertStorage __self = this;
			__self.Add(SessionIndex, X509Certificate, CopyPrivateKey, Exportable, SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray());
		}

		/// <summary>
		/// Writes a certificate, and optionally its key pair or public key, to the token, then
		/// registers a context for it. The label defaults to "issuer CN | subject CN". The ID is
		/// the given one, or the subject key identifier, or the certificate's SHA-1 hash. The same
		/// label and ID go on the key objects, so UpdateCertificate can pair them with the
		/// certificate. The key objects are written before or after the certificate, as the
		/// resolved import order says.
		/// </summary>
		public void Add(int SessionIndex, SBX509.TElX509Certificate X509Certificate, bool CopyPrivateKey, bool Exportable, byte[] ID, byte[] KeyLabel)
		{
			TElPKCS11CertStorage __self = this;
			SBX509.TElX509Certificate Cert;
			byte[] Buf = null;
			byte[] SubjectEnc
				, SerialNumberEnc
				, IssuerEnc;
			byte[] SKID = null;
			byte[] DREnt;
			byte[] CurrentCert = null;
            SBPKCS11Base.TElPKCS11AttributeList Attrs = null;
            int I;
			uint Handle;
			TElPKCS11StgCtx Ctx;
			SBPKCS11Base.TElPKCS11SessionInfo Sess;
			TSBPKCS11CertStorageImportOrder ImportOrder;
			bool SKIDFound;
            SBTypes.TMessageDigest160 Dig;
            byte[] DigestBuffer;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw (new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			}
			try
			{
				if (!FOpened)
				{
					throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
				}
				if (SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
				{
					throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
				}
				// A private key is required only when CopyPrivateKey is set, and it must also be
				// extractable, because its secret is serialized and imported again below.
				if (CopyPrivateKey && !X509Certificate.PrivateKeyExists)
				{
					throw (new SBX509.EElX509Error(20483, "Private key not found"));
				}
				if (CopyPrivateKey && X509Certificate.PrivateKeyExists && !X509Certificate.PrivateKeyExtractable)
				{
					throw (new SBX509.EElX509Error(20500, "Private key not extractable"));
				}
				FSharedResource.WaitToWrite();
				try
				{
					FRebuildChains = true;
					Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
					Cert = X509Certificate;
					// csioAuto is resolved against this session's token, so the same storage can
					// use different orders on different tokens.
					ImportOrder = __self.AdjustImportOrder(Sess);

					Attrs = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, 
						FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
					try
					{
						if ( KeyLabel == null || KeyLabel.Length == 0 )
						{
							// A missing label is built from both common names. Buf is also handed
							// on as the key label, so keys and certificate share it.
							Buf = SBUtils.__Global.BytesOfString(Cert.IssuerName.CommonName + " | " + Cert.SubjectName.CommonName);
						}
						else
						{
							Buf = SBUtils.__Global.CloneArray(KeyLabel);
						}
						
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_LABEL, Buf);

                        // subject
						SubjectEnc = Cert.WriteSubject();
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_SUBJECT, SubjectEnc);

                        // issuer
						IssuerEnc = Cert.WriteIssuer();
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_ISSUER, IssuerEnc);

                        // serial
						SerialNumberEnc = Cert.WriteSerialNumber();
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_SERIAL_NUMBER, SerialNumberEnc);

                        // ID
						if ( ID == null || ID.Length == 0 )
						{
							// With no ID given, the subject key identifier extension comes first,
							// and the SHA-1 hash of the certificate is the fallback when the
							// extension is empty. Either value is passed through BinaryToString
							// and BytesOfString before it is stored.
							SKID = Cert.WriteExtensionSubjectKeyIdentifier();
							if ( SKID == null || SKID.Length == 0 )
							{
								Dig = Cert.GetHashSHA1();
								DigestBuffer = SBUtils.__Global.DigestToByteArray160(Dig);
								SKID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(DigestBuffer));
							}
							else
							{
								SKID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(SKID));
							}
							// Option bit 8, which is on by default, keeps IDs unique: every object
							// in every session is compared with the candidate, and on a match the
							// candidate is replaced by 20 random bytes, converted the same way.
							// The loop repeats until no object carries that ID.
							if ((8 & FPKCS11Options) == 8)
							{
								while (true)
								{
									SKIDFound = false;
									for (I = 0; I < __self.ObjectCount; I++)
									{
										if (__self.get_Objects(I) is SBPKCS11Base.TElPKCS11X509CertificateObject)
										{
											DREnt = SBUtils.__Global.CloneArray((__self.get_Objects(I) as SBPKCS11Base.TElPKCS11X509CertificateObject).KeyID);
										}
										else if (__self.get_Objects(I) is SBPKCS11Base.TElPKCS11KeyObject)
                                        {
											DREnt = SBUtils.__Global.CloneArray((__self.get_Objects(I) as SBPKCS11Base.TElPKCS11KeyObject).KeyID);
                                        }
                                        else
                                        {
											DREnt = SBUtils.__Global.EmptyArray();
                                        }
										if (SBUtils.__Global.CompareContent(DREnt, SKID))
										{
											SKIDFound = true;
											break;
										}
									}
									if (SKIDFound)
									{
										SBUtils.__Global.SetLength(ref SKID, 20);
										SBRandom.__Global.SBRndGenerate(SKID, 0, (SKID == null ? 0 : SKID.Length));
										SKID = SBUtils.__Global.BytesOfString(SBUtils.__Global.BinaryToString(SKID));
									}
									else
									{
										break;
									}
								}
							}
						}
						else
						{
							SKID = SBUtils.__Global.CloneArray(ID);
						}
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_ID, SKID);

                        // val
						SBUtils.__Global.SetLength(ref CurrentCert, 0);
						I = 0;
						// Same measure-then-fill pattern: the first SaveToBuffer gives the encoded
						// size, and the second writes the certificate.
						Cert.SaveToBuffer(ref CurrentCert, ref I);
						SBUtils.__Global.SetLength(ref CurrentCert, I);
						Cert.SaveToBuffer(ref CurrentCert, ref I);
						Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_VALUE, CurrentCert);
						// With key-first or public-key-first order, the keys go in before
						// the certificate object is created. The last argument makes the pair
						// private-key-first only for csioKeyFirst. With certificate-first order,
						// the keys are written after the certificate further down.
						if (ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst 
							|| ImportOrder == TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst)
						{
							if ( CopyPrivateKey && X509Certificate.PrivateKeyExists && X509Certificate.PrivateKeyExtractable )
							{
								__self.AddAsymmetricKeyPair(SessionIndex, X509Certificate.KeyMaterial, Buf, SKID, Exportable, ImportOrder == TSBPKCS11CertStorageImportOrder.csioKeyFirst);
							}
							else
							{
								// Without a copyable private key, a public key object is still
								// written when option bit 2 is on.
								if ((2 & __self.PKCS11Options) == 2 )
                                {
									__self.AddAsymmetricPublicKey(SessionIndex, X509Certificate.KeyMaterial, Buf, SKID, Exportable);
                                }
                            }
						}
						// The certificate object is created on the token, and its global index is
						// mapped back to an object to read its handle for the new context.
						I = __self.AddObject(SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType.otX509Certificate, true, false, true, Attrs);
						Handle = __self.get_Objects(I).Handle;
					}
					finally
					{
						object Tmp = Attrs;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Attrs = (SBPKCS11Base.TElPKCS11AttributeList)Tmp;
					}
					// With certificate-first order the keys follow the certificate, with
					// private-key-first set for the pair.
					if ( ImportOrder == TSBPKCS11CertStorageImportOrder.csioCertificateFirst )
					{
						if ( CopyPrivateKey && X509Certificate.PrivateKeyExists && X509Certificate.PrivateKeyExtractable)
						{
							__self.AddAsymmetricKeyPair(SessionIndex, X509Certificate.KeyMaterial, Buf, SKID, Exportable, true);
						}
						else
						{
							if ((2 & __self.PKCS11Options) == 2 )
                            {
								__self.AddAsymmetricPublicKey(SessionIndex, X509Certificate.KeyMaterial, Buf, SKID, Exportable);
                            }
                        }
					}
					Ctx = new TElPKCS11StgCtx();
					try
					{
						Ctx.SlotInfo = Sess.Slot;
						Ctx.Session = Sess;
						Ctx.Handle = Handle;
						Ctx.Cert = new SBX509.TElX509Certificate();
						// The context holds a clone of the caller's certificate, rebound to the
						// session's provider, so the caller's object stays independent of the
						// storage.
						X509Certificate.Clone(Ctx.Cert, true);
						Ctx.Cert.CryptoProvider = Sess.CryptoProvider;
						Ctx.Cert.BelongsTo = 2;
						Ctx.SetCertStorageName();
						FCtxList.Add(Ctx);
					}
					catch (System.Exception)
					{
						object Tmp = Ctx;
						SBUtils.__Global.FreeAndNil(ref Tmp);
						Ctx = (TElPKCS11StgCtx)Tmp;
						throw;
					}
					// Links the new certificate to the key objects just written, by ID or subject,
					// and fills PrivKeyHandle and PubKeyHandle. UpdateCertificate takes the write
					// lock again while this method still holds it.
					__self.UpdateCertificate(Ctx);
				}
				finally
				{
					FSharedResource.Done();
				}
			}
			finally
			{
				Buf = null;
				SKID = null;
				DREnt = null;
				SerialNumberEnc = null;
				SubjectEnc = null;
				IssuerEnc = null;
				CurrentCert = null;
				DigestBuffer = null;
			}
		}

		/// <summary>
		/// Writes standalone key material to a session and returns the index of the key context
		/// created for it. Symmetric material becomes a generic secret object with its raw value
		/// and an optional label, and the ID is not written for it. Public key material becomes a
		/// pair when CopyPrivateKey is set and it holds a secret part; otherwise only the public
		/// part is written. Any other material throws.
		/// </summary>
		public int AddKey(int SessionIndex, SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
		{
			TElPKCS11CertStorage __self = this;
			SBPKCS11Base.TElPKCS11AttributeList Attrs;
			byte[] TmpBuf = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw (new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			}
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			SBPKCS11Base.TElPKCS11SessionInfo Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
            SBUtils.__Global.SetLength(ref TmpBuf, 0);
            int Result;
            try 
            {
	            if (KeyMaterial is SBSymmetricCrypto.TElSymmetricKeyMaterial)
	            {
		            TmpBuf = SBUtils.__Global.CloneArray((KeyMaterial as SBSymmetricCrypto.TElSymmetricKeyMaterial).Key);
		            Attrs = new SBPKCS11Base.TElPKCS11AttributeList(FModule.PlatformAlignment, FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
		            try
		            {
			            Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_KEY_TYPE, SBPKCS11Types.__Global.SB_PKCS11_CKK_GENERIC_SECRET);
			            Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_VALUE, TmpBuf);
			            if ( KeyLabel != null && KeyLabel.Length > 0 )
			            {
				            Attrs.Add(SBPKCS11Types.__Global.SB_PKCS11_CKA_LABEL, KeyLabel);
			            }
			            // The second flag receives the inverse of Exportable, and the returned
			            // index within the session is passed to AddKeyContext.
			            int I = Sess.AddObject(SBPKCS11Base.TSBPKCS11ObjectType.otSecretKey, true, !Exportable, true, Attrs);
			            return __self.AddKeyContext(Sess, Sess[I]);
		            }
		            finally
		            {
			            object Tmp = Attrs;
			            SBUtils.__Global.FreeAndNil(ref Tmp);
			            Attrs = (SBPKCS11Base.TElPKCS11AttributeList)Tmp;
		            }
	            }
	            else if (KeyMaterial is SBPublicKeyCrypto.TElPublicKeyMaterial)
	            {
		            if ( CopyPrivateKey && (KeyMaterial as SBPublicKeyCrypto.TElPublicKeyMaterial).SecretKey)
		            {
			            // This uses the ImportOrder property unresolved: only an explicit
			            // csioPublicKeyFirst puts the public key first, so csioAuto writes the
			            // private key first.
			            Result = __self.AddAsymmetricKeyPair(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable, ImportOrder != TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst);
		            }
		            else
		            {
			            Result = __self.AddAsymmetricPublicKey(SessionIndex, KeyMaterial, KeyLabel, ID, Exportable);
		            }
	            }
	            else
	            {
		            throw (new SBCustomCertStorage.EElCertStorageError("Unsupported key type"));
	            }
            }
            finally 
            {
	            TmpBuf = null;
            }
			return Result;
		}

		/// <summary>
		/// Shortcut that writes the key into session 0.
		/// </summary>
		public int AddKey(SBCustomCrypto.TElKeyMaterial KeyMaterial, bool CopyPrivateKey = true, bool Exportable = false, byte[] ID = null, byte[] KeyLabel = null)
        {
            TElPKCS11CertStorage __self = this;
            int Result = __self.AddKey(0, KeyMaterial, CopyPrivateKey, Exportable, ID, KeyLabel);
			return Result;
		}

		/// <summary>
		/// Does nothing on a closed storage. Otherwise it stops monitoring, logs out of and closes
		/// every session, and unloads the module. A session error that DefaultExceptionHandler
		/// swallows does not stop the module from being unloaded and the storage marked closed.
		/// </summary>
		public void Close()
		{
			TElPKCS11CertStorage __self = this;
			if (FOpened)
			{
				__self.StopMonitoringThread();
				try
				{
					if (FSessionCount > 0)
					{
						__self.CloseAllSessions(null);
					}
				}
				catch (System.Exception __exception)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
					{
						throw;
					}
				}
				SBPKCS11Base.__Global.ModuleList.UnloadModule(FModule);
				FModule = null;
				FOpened = false;
			}
		}

		public void CloseAllSessions(SBPKCS11Base.TElPKCS11SlotInfo SlotInfo)
		{
			TElPKCS11CertStorage __self = this;
            int I = 0;
			FSharedResource.WaitToWrite();
			try
			{
				while (I < FSessionList.Count)
				{
					if (SlotInfo != null && (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo).Slot == SlotInfo || SlotInfo == null)
					{
                        SBPKCS11Base.TElPKCS11SessionInfo Sess;
                        try
                        {
							Sess = FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo;
							try
							{
								Sess.Logout();
							}
							catch (System.Exception __exception)
							{
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
                                {
                                    throw;
                                }
                            }
                            __self.CloseSession(I);
                        }
                        catch (System.Exception __exception)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
                            {
								throw;
                            }
                        }
					}
					else
					{
						I++;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Loads the PKCS#11 module and marks the storage open; calling it again while open does
		/// nothing. The access mode comes from option bit 256, then bit 4096. Bits 1, 4, 64 and 512
		/// and the platform sizes are passed to LoadModule. The provider learns the DLL path, and
		/// monitoring starts in the configured mode.
		/// </summary>
		public void Open()
		{
			TElPKCS11CertStorage __self = this;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1) )
			{
				throw (new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use."));
			}
			if (FOpened)
			{
				return;
			}
			// A missing or empty DLL name throws before any module is loaded.
			if (FDLLName == null || FDLLName.Length == 0 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError("No PKCS#11 provider DLL has been specified"));
			}
            
            // Seeds the random generator with an empty buffer before the module is loaded.
            SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
            SBPKCS11Base.TSBPKCS11ProcAccess ProcessingMode;
			if ((256 & __self.PKCS11Options) == 256 )
			{
				ProcessingMode = SBPKCS11Base.TSBPKCS11ProcAccess.ppaGetProcAddress;
			}
			else
			{
				if ((4096 & FPKCS11Options) == 4096 )
				{
					ProcessingMode = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAutoRelaxed;
				}
				else
				{
					ProcessingMode = SBPKCS11Base.TSBPKCS11ProcAccess.ppaAuto;
				}
			}
			FModule = SBPKCS11Base.__Global.ModuleList.LoadModule(FDLLName, ProcessingMode, FThreadingMode, (1 
				                                          & __self.PKCS11Options) == 1, false, ((4
				                                          & __self.PKCS11Options) == 4),
                                           FNSSParams, (64 & __self.PKCS11Options) == 64,
                                           FPlatformPointerSize, FPlatformLongIntSize, FPlatformAlignment,
                                           (512 & __self.PKCS11Options) == 512, false);
			__self.GetSuitableCryptoProvider().SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_DLL_PATH, SBStrUtils.__Global.StrToUTF8(FDLLName));
			__self.StartMonitoringThread(FSlotEventMonitoringMode);
			// Set last, so an exception from loading leaves the storage closed, with no monitoring
			// thread started after it.
			FOpened = true;
		}

		/// <summary>
		/// Closes the session at the given index. It detaches the consumer from the slot, frees
		/// that session's contexts, removes the session from the list and closes it in the module.
		/// The session count is lowered even when the module call throws.
		/// </summary>
		public void CloseSession(int SessionIndex)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			FSharedResource.WaitToWrite();
			try
			{
				SBPKCS11Base.TElPKCS11SessionInfo Session = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
				Session.Slot.RemoveConsumer(FPKCS11Consumer);
				__self.ClearCerts(Session);
				FSessionList.Remove(Session);
				try
				{
					FModule.CloseSession(Session);
				}
				finally
				{
					FSessionCount = FSessionCount - 1;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Closes a session object, which must belong to this storage's session list; otherwise it
		/// throws before touching anything. The steps are the same as in the index overload.
		/// </summary>
		public void CloseSession(SBPKCS11Base.TElPKCS11SessionInfo Session)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
            int I = FSessionList.IndexOf(Session);
            if (I < 0)
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "The provided PKCS11 session was created by a different storage component"));
			}
			FSharedResource.WaitToWrite();
			try
			{
				Session.Slot.RemoveConsumer(FPKCS11Consumer);
				__self.ClearCerts(Session);
				FSessionList.Remove(Session);
				try
				{
					FModule.CloseSession(Session);
				}
				finally
				{
					FSessionCount = FSessionCount - 1;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Opens a session on the slot at SlotIndex and registers it. When option bit 4 is on, a
		/// module that already has a session refuses a second one. The session gets the token
		/// access mode, deep private key lookup from bit 2048, and its own clone of the provider
		/// bound to its handle. Unless bit 1024 is set, its objects are enumerated at once. Refresh
		/// errors go through DefaultExceptionHandler, and the session is returned either way.
		/// </summary>
		public SBPKCS11Base.TElPKCS11SessionInfo OpenSession(int SlotIndex, bool ReadOnly)
		{
			TElPKCS11CertStorage __self = this;
			SBPKCS11Base.TElPKCS11SessionInfo Session;
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (( 4 & FPKCS11Options) == 4 && (FModule.SessionCount > 0))
            {
				throw (new SBCustomCertStorage.EElCertStorageError("Only one session allowed"));
			}
			// The last argument is true when option bit 16 is clear.
			Session = FModule.OpenSessionEx(SlotIndex, ReadOnly, FPKCS11Consumer, (16 & FPKCS11Options) == 0);
			if (Session != null)
			{
				Session.TokenAccessMode = FTokenAccessMode;
				Session.UseDeepPrivateKeyLookup = (2048 & __self.PKCS11Options) == 2048;
				FSessionList.Add(Session);
				FSessionCount++;
				Session.Slot.AddConsumer(FPKCS11Consumer);
				Session.CryptoProvider = __self.GetSuitableCryptoProvider().Clone();
				Session.CryptoProvider.SetProviderProp(SBCryptoProv.__Global.SB_PROVPROP_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Session.Handle));
			}
			try
			{
				if ((1024 & FPKCS11Options) == 0 )
				{
					__self.RefreshObjectList(FSessionList.IndexOf(Session));
				}
			}
			catch (System.Exception __exception)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
				{
					throw;
				}
			}
			return Session;
		}

		/// <summary>
		/// Re-reads a session's objects from the token and rebuilds that session's certificate and
		/// key contexts. The session is acquired around the refresh and released even when the
		/// refresh fails. With option bit 4, every certificate in the storage is parsed at once
		/// instead of on first access, including those of other sessions.
		/// </summary>
		public void RefreshObjectList(int SessionIndex)
		{
			TElPKCS11CertStorage __self = this;
			int I;
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (SessionIndex < 0 || SessionIndex > FSessionList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			SBPKCS11Base.TElPKCS11SessionInfo Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
			Sess.ClearObjectInstances();
			Sess.AcquireSession();
			try
			{
				Sess.RefreshObjectList();
				__self.RefreshCertificateContexts(Sess);
				if ((4 & __self.PKCS11Options) == 4 )
				{
					for (I = 0; I < __self.Count; I++)
					{
						__self.GetCertificates(I);
					}
				}
				
			}
			finally
			{
				Sess.ReleaseSession();
			}
		}

		/// <summary>
		/// Drops this session's certificate contexts, then adds a fresh context for each
		/// certificate object, and does the same for key contexts, appending in object order. No
		/// lock is taken here. A key object that AddKeyContext cannot handle goes through
		/// DefaultExceptionHandler, so the remaining keys are still added when the handler swallows
		/// the error.
		/// </summary>
		public void RefreshCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
		{
			TElPKCS11CertStorage __self = this;
			int Index = 0;
			TElPKCS11StgCtx Ctx;
			object Tmp;
			while (Index < FCtxList.Count)
			{
				if ((FCtxList[Index] as TElPKCS11StgCtx).Session == SessionInfo)
				{
					Ctx = FCtxList[Index] as TElPKCS11StgCtx;
					FCtxList.RemoveAt(Index);
					Tmp = Ctx;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Ctx = (TElPKCS11StgCtx)Tmp;
				}
				else
				{
					Index++;
				}
			}

			int LI = SessionInfo.ObjectCount - 1;
			Index = 0;
			if (Index <= LI)
			{
				// The do-while runs from 0 to ObjectCount - 1. For example, 3 objects give LI = 3
				// and visit 0, 1 and 2, and a session without objects skips the loop.
				LI++;
				do
				{
					if (SessionInfo[Index] is SBPKCS11Base.TElPKCS11X509CertificateObject )
					{
						__self.AddCertContext(SessionInfo, SessionInfo[Index] as SBPKCS11Base.TElPKCS11X509CertificateObject);
					}
					Index++;
				}
				while (Index != LI);
			}

			int RIndex = 0;
			while (RIndex < FKeyCtxList.Count)
			{
				if ((FKeyCtxList[RIndex] as TElPKCS11StgCtx).Session == SessionInfo)
				{
					Ctx = FKeyCtxList[RIndex] as TElPKCS11StgCtx;
					FKeyCtxList.RemoveAt(RIndex);
					Tmp = Ctx;
					SBUtils.__Global.FreeAndNil(ref Tmp);
					Ctx = (TElPKCS11StgCtx)Tmp;
				}
				else
				{
					RIndex++;
				}
			}

			LI = SessionInfo.ObjectCount - 1;
			Index = 0;
			if (Index <= LI)
			{
				LI++;
				do
				{
					if (SessionInfo[Index] is SBPKCS11Base.TElPKCS11KeyObject )
					{
						try
						{
							__self.AddKeyContext(SessionInfo, SessionInfo[Index]);
						}
						catch (System.Exception __exception)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
							{
								throw;
							}
						}
					}
					Index++;
				}
				while (Index != LI);
			}
		}

		/// <summary>
		/// Refreshes handles in existing contexts without rebuilding them, walking the session's
		/// objects in order. Each certificate object updates the next certificate context of this
		/// session: its handle, private and public key handles, key type, and the loaded
		/// certificate's key material. Each key object writes its handles into the next key
		/// context's crypto key. Contexts of other sessions are skipped by the inner while loops.
		/// </summary>
		public void UpdateCertificateContexts(SBPKCS11Base.TElPKCS11SessionInfo SessionInfo)
		{
			TElPKCS11CertStorage __self = this;
			int Index = 0;
			int RIndex = 0;
			TElPKCS11StgCtx Ctx;
			int I;

            bool FoundCert;
            byte[] DREnt;
            byte[] DRAttr;
            byte[] DRType;
            SBPKCS11Base.TElPKCS11Object Obj;
            SBPKCS11Base.TElPKCS11Object Key;
			for (I = 0; I < SessionInfo.ObjectCount; I++)
			{
				// This pairs certificate objects with FCtxList entries by position. The Nth
				// certificate object in the session gets the handle of the Nth context of
				// this session. The
				// pairing only holds while FCtxList follows the order in which
				// RefreshCertificateContexts appended contexts from this session's object list.
				while (Index < FCtxList.Count && (FCtxList[Index] as TElPKCS11StgCtx).Session != SessionInfo)
				{
					Index++;
				}
				if (Index < FCtxList.Count && SessionInfo[I] is SBPKCS11Base.TElPKCS11X509CertificateObject )
				{
					FoundCert = false;
					Ctx = FCtxList[Index] as TElPKCS11StgCtx;
					Ctx.Handle = SessionInfo[I].Handle;
					DREnt = __self.GetObjectID(Ctx.Session.Handle, Ctx.Handle);
					DRAttr = SBPKCS11Base.TElPKCS11Utils.GetBufferTypeAttribute(FModule, Ctx.Session.Handle, Ctx.Handle, SBPKCS11Types.__Global.SB_PKCS11_CKA_SUBJECT, SBUtils.__Global.EmptyArray());
					if ( DREnt != null && DREnt.Length > 0 || DRAttr != null && DRAttr.Length > 0 )
					{
						// Same private and public key lookup as in UpdateCertificate, but an
						// unloaded certificate only gets its handle fields and is left null.
						Key = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPrivateKey, DRAttr, DREnt, (32 & __self.PKCS11Options) == 32);
						if ( Key != null )
						{
							if (Ctx.Cert != null)
							{
								Ctx.Cert.KeyMaterial.KeyHandle = Key.Handle;
								Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
							}
							FoundCert = true;
							Ctx.PrivKeyHandle = Key.Handle;
							try
							{
								DRType = SBPKCS11Base.TElPKCS11Utils.GetObjectAttribute(__self.Module, Ctx.Session.Handle, Ctx.PrivKeyHandle, SBPKCS11Types.__Global.SB_PKCS11_CKA_KEY_TYPE);
								if ( DRType != null && DRType.Length == 4 )
								{
									Ctx.KeyType = (uint)(BitConverter.ToInt32(DRType, 0));
								}
							}
							catch (SBCustomCertStorage.EElCertStorageError E)
							{
								// Storage errors with codes 106 or 17 are ignored here as well,
								// while any other error propagates.
								if (E.ErrorCode != 106 && E.ErrorCode != 17 )
								{
									throw;
                                }
                            }
						}
						Key = Ctx.Session.GetObjectBySubjectOrID(SBPKCS11Base.TSBPKCS11ObjectType.otPublicKey, DRAttr, DREnt, (32 & __self.PKCS11Options) == 32);
						if ( Key != null )
						{
							Ctx.PubKeyHandle = Key.Handle;
							if (!FoundCert && Ctx.Cert != null)
							{
								Ctx.Cert.KeyMaterial.KeyHandle = Key.Handle;
								Ctx.Cert.KeyMaterial.SessionHandle = Ctx.Session.Handle;
                            }
                        }
					}
					Index++;
				}
				while (RIndex < FKeyCtxList.Count && (FKeyCtxList[RIndex] as TElPKCS11StgCtx).Session != SessionInfo)
				{
					RIndex++;
				}
				if (RIndex < FKeyCtxList.Count 
					&& SessionInfo[I] is SBPKCS11Base.TElPKCS11KeyObject)
                {
					Ctx = FKeyCtxList[RIndex] as TElPKCS11StgCtx;
					Obj = SessionInfo[I];
                    // This pairs key objects with FKeyCtxList entries by position. The Nth key
                    // object found here updates the Nth key context of this session, so the list
                    // must hold key contexts in the same order as the session's key objects.
                    // RefreshCertificateContexts builds it that way.
                    if (Obj is SBPKCS11Base.TElPKCS11SecretKeyObject)
                    {
						Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SESSION_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(SessionInfo.Handle));
						Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
                    }
                    else
                    {
	                    if ( Obj is SBPKCS11Base.TElPKCS11PublicKeyObject || Obj is SBPKCS11Base.TElPKCS11PrivateKeyObject )
	                    {
							Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
		                    if ( Obj is SBPKCS11Base.TElPKCS11PublicKeyObject )
		                    {
							    Ctx.Key.CryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBCryptoProvUtils.__Global.GetBufferFromInt64(Obj.Handle));
		                    }
	                    }
                    }
                    RIndex++;
                }
            }
		}

		/// <summary>
		/// Deletes a certificate from the token together with its linked private and public key
		/// objects, drops and frees its context, and flags chain rebuilding. Then every remaining
		/// context runs through UpdateCertificate, which also parses certificates not loaded yet.
		/// Errors from that pass go through DefaultExceptionHandler.
		/// </summary>
		public override void Remove(int Index)
		{
			TElPKCS11CertStorage __self = this;
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (Index < 0 || Index > FCtxList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			FSharedResource.WaitToWrite();
			try
			{
				TElPKCS11StgCtx Ctx = FCtxList[Index] as TElPKCS11StgCtx;
				SBPKCS11Base.TElPKCS11SessionInfo Sess = Ctx.Session;
				// A zero handle means no key was linked, so only linked key objects are deleted.
				if (Ctx.PrivKeyHandle != 0 )
				{
					Sess.RemoveObjectByHandle(Ctx.PrivKeyHandle);
				}
				if (Ctx.PubKeyHandle != 0 )
				{
					Sess.RemoveObjectByHandle(Ctx.PubKeyHandle);
				}
				Sess.RemoveObjectByHandle(Ctx.Handle);
				FCtxList.Remove(Ctx);
				int J;
				object Tmp = Ctx;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Ctx = (TElPKCS11StgCtx)Tmp;
				FRebuildChains = true;
				try
				{
					for (J = 0; J < FCtxList.Count; J++)
					{
						__self.UpdateCertificate(FCtxList[J] as TElPKCS11StgCtx);
					}
				}
				catch (System.Exception __exception)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(__exception, __self.InternalObjectID))
					{
						throw;
					}
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Deletes every non-zero object linked to the key context and then frees the context.
		/// Certificate contexts that pointed at the same key objects keep their old handles.
		/// </summary>
		public void RemoveKey(int Index)
		{
			if (!FOpened)
			{
				throw(new SBCustomCertStorage.EElCertStorageError(88104, "PKCS#11 storage is not opened"));
			}
			if (Index < 0 || Index > FKeyCtxList.Count - 1 )
			{
				throw (new SBCustomCertStorage.EElCertStorageError(88104, "Index out of bounds"));
			}
			FSharedResource.WaitToWrite();
			try
			{
				TElPKCS11StgCtx Ctx = FKeyCtxList[Index] as TElPKCS11StgCtx;
				SBPKCS11Base.TElPKCS11SessionInfo Sess = Ctx.Session;
				if ( Ctx.PrivKeyHandle != 0 )
				{
					Sess.RemoveObjectByHandle(Ctx.PrivKeyHandle);
				}
				if ( Ctx.PubKeyHandle != 0 )
				{
					Sess.RemoveObjectByHandle(Ctx.PubKeyHandle);
				}
				if ( Ctx.Handle != 0 )
				{
					Sess.RemoveObjectByHandle(Ctx.Handle);
				}
				FKeyCtxList.Remove(Ctx);
				object Tmp = Ctx;
				SBUtils.__Global.FreeAndNil(ref Tmp);
				Ctx = (TElPKCS11StgCtx)Tmp;
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Adds an object to session 0 and returns its global index.
		/// </summary>
		public int AddObject(SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			TElPKCS11CertStorage __self = this;
			int Result = __self.AddObject(0, ObjectType, Token, Private, Modifiable, Attributes);
			return Result;
		}

		/// <summary>
		/// Creates an object in a session and converts its local index into a global one by adding
		/// the object counts of the earlier sessions. For example, with 3 objects in session 0 and
		/// a new object at local index 5 in session 1, the result is 8. No certificate context is
		/// created here, and neither the open state nor SessionIndex is checked.
		/// </summary>
		public int AddObject(int SessionIndex, SBPKCS11Base.TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			int Count = 0;
			for (int I = 0; I < SessionIndex; I++)
			{
				Count = Count + (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
			}
			SBPKCS11Base.TElPKCS11SessionInfo Sess = FSessionList[SessionIndex] as SBPKCS11Base.TElPKCS11SessionInfo;
            int Cnt = Sess.AddObject(ObjectType, Token, Private, Modifiable, Attributes);
            int Result = Count + Cnt;
			return Result;
		}

		/// <summary>
		/// Deletes the object at a global index, walking the sessions as GetPKCS11Object does. A
		/// certificate object's context is dropped first, while the handle is still readable. Key
		/// contexts are left as they are.
		/// </summary>
		public void RemoveObject(int Index)
		{
			TElPKCS11CertStorage __self = this;
			if (Index >= __self.GetObjectCount())
            {
                throw (new SBPKCS11Base.EElPKCS11Error("Index out of bounds"));
            }
			int I;
			int Obj;
			int Curr = 0;
			SBPKCS11Base.TElPKCS11SessionInfo Sess;
			bool Removed = false;
			for (I = 0; I < FSessionList.Count; I++)
			{
				Sess = FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo;
				for (Obj = 0; Obj < Sess.ObjectCount; Obj++)
				{
					if (Curr == Index )
					{
						// Only certificate objects have a context to drop here.
						if (Sess[Obj] is SBPKCS11Base.TElPKCS11X509CertificateObject )
						{
							__self.RemoveCertContext(Sess, Sess[Obj].Handle);
						}
						Sess.RemoveObject(Obj);
						Removed = true;
						break;
					}
					Curr++;
				}
				if (Removed )
				{
					break;
				}
			}
		}

		/// <summary>
		/// Deletes the given object, found by reference across all sessions, with the same
		/// certificate context cleanup; it throws when the object belongs to no session of this
		/// storage.
		/// </summary>
		public void RemoveObject(SBPKCS11Base.TElPKCS11Object Obj)
		{
			TElPKCS11CertStorage __self = this;
			int I;
			int O;
			bool Removed = false;
			SBPKCS11Base.TElPKCS11SessionInfo Sess;
			for (I = 0; I < FSessionList.Count; I++)
			{
				Sess = FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo;
				for (O = 0; O < Sess.ObjectCount; O++)
				{
					if (Sess[O] == Obj )
					{
						if (Sess[O] is SBPKCS11Base.TElPKCS11X509CertificateObject )
						{
							__self.RemoveCertContext(Sess, Sess[O].Handle);
						}
						Sess.RemoveObject(O);
						Removed = true;
						break;
					}
				}
				if (Removed )
				{
					break;
				}
			}
			if (!Removed)
			{
				throw (new SBPKCS11Base.EElPKCS11Error("Object not found"));
			}
		}

		/// <summary>
		/// Removes index 0 until ObjectCount reaches 0, which empties every session's object list
		/// and drops the certificate contexts along the way.
		/// </summary>
		public void ClearObjects()
		{
			TElPKCS11CertStorage __self = this;
			while (__self.ObjectCount > 0)
			{
				__self.RemoveObject(0);
			}
		}

		/// <summary>
		/// Copies the object at a global index within its own session, adds a certificate context
		/// when the copy is a certificate, and returns the copy's global index. That index is the
		/// object counts of the sessions before it plus the copy's local index.
		/// </summary>
		public int CopyObject(int Index, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			TElPKCS11CertStorage __self = this;
			int I;
			int Count;
			int NewIndex;
			int Result;
			SBPKCS11Base.TElPKCS11Object Obj = __self.get_Objects(Index);
			SBPKCS11Base.TElPKCS11Object NewObj;
			SBPKCS11Base.TElPKCS11SessionInfo Sess = Obj.Session;
			NewIndex = Sess.CopyObject(Obj, Token, Private, Modifiable, Attributes);
			NewObj = Sess[NewIndex];
			if (NewObj is SBPKCS11Base.TElPKCS11X509CertificateObject )
			{
				__self.AddCertContext(Sess, NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject);
			}
			I = 0;
			Count = 0;
			while (I < FSessionList.Count && (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo) != Sess )
			{
				Count = Count + (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
				I++;
			}
			Result = Count + NewIndex;
			return Result;
		}

		/// <summary>
		/// Same as the index overload, but starts from an object reference; the copy lands in the
		/// session that owns Obj.
		/// </summary>
		public int CopyObject(SBPKCS11Base.TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable, SBPKCS11Base.TElPKCS11AttributeList Attributes)
		{
			TElPKCS11CertStorage __self = this;
			int I;
			int Count;
			int NewIndex;
			int Result;
			SBPKCS11Base.TElPKCS11SessionInfo Sess = Obj.Session;
			NewIndex = Sess.CopyObject(Obj, Token, Private, Modifiable, Attributes);
			SBPKCS11Base.TElPKCS11Object NewObj = Sess[NewIndex];
			if (NewObj is SBPKCS11Base.TElPKCS11X509CertificateObject )
			{
				__self.AddCertContext(Sess, NewObj as SBPKCS11Base.TElPKCS11X509CertificateObject);
			}
			I = 0;
			Count = 0;
			while (I < FSessionList.Count && (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo) != Sess )
			{
				Count = Count + (FSessionList[I] as SBPKCS11Base.TElPKCS11SessionInfo).ObjectCount;
				I++;
			}
			Result = Count + NewIndex;
			return Result;
		}

		/// <summary>
		/// Returns the certificate, private key and public key objects behind a certificate
		/// context. The certificate is loaded first, so that UpdateCertificate has filled the key
		/// handles. Each output is null when its handle does not resolve to an object of the
		/// expected type.
		/// </summary>
		public void GetObjects(int CertIndex, ref SBPKCS11Base.TElPKCS11X509CertificateObject CertObject, ref SBPKCS11Base.TElPKCS11PrivateKeyObject PrivKeyObject, ref SBPKCS11Base.TElPKCS11PublicKeyObject PubKeyObject)
		{
			GetCertificates(CertIndex);
			TElPKCS11StgCtx Ctx = FCtxList[CertIndex] as TElPKCS11StgCtx;
			SBPKCS11Base.TElPKCS11Object Obj = Ctx.Session.GetObjectByHandle(Ctx.Handle);
			SBPKCS11Base.TElPKCS11Object PrivKey = Ctx.Session.GetObjectByHandle(Ctx.PrivKeyHandle);
			SBPKCS11Base.TElPKCS11Object PubKey = Ctx.Session.GetObjectByHandle(Ctx.PubKeyHandle);
			if (Obj is SBPKCS11Base.TElPKCS11X509CertificateObject )
			{
                CertObject = Obj as SBPKCS11Base.TElPKCS11X509CertificateObject;
			}
			else
			{
                CertObject = null;
			}
			if (PrivKey is SBPKCS11Base.TElPKCS11PrivateKeyObject )
			{
                PrivKeyObject = PrivKey as SBPKCS11Base.TElPKCS11PrivateKeyObject;
			}
			else
			{
                PrivKeyObject = null;
			}
			if (PubKey is SBPKCS11Base.TElPKCS11PublicKeyObject )
			{
                PubKeyObject = PubKey as SBPKCS11Base.TElPKCS11PublicKeyObject;
			}
			else
			{
                PubKeyObject = null;
			}
		}

	    /// <summary>
	    /// Returns the shared metaclass instance, so base-class code can learn the concrete type
	    /// and create new instances of it.
	    /// </summary>
	    public override SBCustomCertStorage.TElCustomCertStorage.MetaClass GetMetaClass()
	    {
	        return TElPKCS11CertStorage.MetaClass.Instance;
	    }
	}

}
