/*
 * Wraps one PKCS#11 session on a slot: it opens and closes the session, logs in and out, changes
 * PINs, and keeps a list of wrapper objects for the token objects it has found or created.
 * RefreshObjectList pulls object handles from C_FindObjects into that list, and AddObject and
 * CopyObject append the objects they create; lookups by handle, subject or ID search the list. The
 * Acquire* methods may instead return temporary objects that are not in the list, and
 * ReleaseObject frees only those. The login count on the slot is shared with the slot's other
 * sessions, and the slot's consumers are told to rescan after a real login or logout. In on-demand
 * mode, each operation opens the session with AcquireSession and closes it with ReleaseSession,
 * replaying the stored PIN on reopen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using SBUtils;
using SBPKCS11Common;
using SBStrUtils;
using SBTypes;
using SBSharedResource;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBBaseClasses;
using SBLists;
using static SBUtils.__Global;
using static SBPKCS11Common.__Global;
using static SBCryptoProv.__Global;
using static SBCryptoProvUtils.__Global;
using static SBBaseClasses.__Global;

namespace SBPKCS11Base
{
	[PopulateAsyncMethods(true)]
	public partial class TElPKCS11SessionInfo : TSBDisposableBase
	{
		protected internal TElPKCS11Consumer FConsumer;
		protected internal TElPKCS11SlotInfo FSlot;
		protected internal TElPKCS11Module FModule;
		/// <summary>
		/// Native session handle passed to every C_* call. Close and ReleaseSession treat 0 as "no
		/// session".
		/// </summary>
		protected internal uint FHandle;
		protected internal TElCustomCryptoProvider FCryptoProvider;
		/// <summary>
		/// Owned list of TElPKCS11Object wrappers. Every object in it is freed by
		/// ClearObjectInstances, and ReleaseObject leaves objects in it alive.
		/// </summary>
		protected internal ArrayList FObjectList;
		/// <summary>
		/// Write lock taken by ClearObjectInstances while it empties FObjectList.
		/// </summary>
		protected internal TElSharedResource FSharedResource;
		protected internal TSBPKCS11TokenAccessMode FTokenAccessMode;
		/// <summary>
		/// When true, the native session exists only between AcquireSession and the matching
		/// ReleaseSession, and Close just forgets the handle.
		/// </summary>
		protected internal bool FOnDemandMode;
		protected internal bool FOpened;
		/// <summary>
		/// Nesting depth of AcquireSession calls. Only the first call opens the session and only
		/// the last release closes it.
		/// </summary>
		protected internal int FAcquiredCount;
		protected internal bool FLoggedIn;
		/// <summary>
		/// PIN kept after an on-demand Login so that AcquireSession can log in again each time it
		/// reopens the session. Logout empties it.
		/// </summary>
		protected internal string FLastPIN;
		protected internal int FUserType;
		/// <summary>
		/// Flags passed unchanged to C_OpenSession by AcquireSession.
		/// </summary>
		protected internal uint FOpenFlags;
		protected internal bool FRequestNotifications;
		protected internal TSBPKCS11TextEncodingMode FTextEncodingMode;
		/// <summary>
		/// When set, RefreshObjectList runs a second search limited to private keys if the full
		/// search found none.
		/// </summary>
		protected internal bool FUseDeepPrivateKeyLookup;

		/// <summary>
		/// Defaults: cached token access is off, notifications are requested, text is sent in
		/// standard encoding, on-demand mode is off, and no session is open or logged in.
		/// </summary>
		public TElPKCS11SessionInfo() : base()
		{
			FCryptoProvider = null;
			FSharedResource = new TElSharedResource();
			FTokenAccessMode = TSBPKCS11TokenAccessMode.tamCompatible;
			FObjectList = new ArrayList();
			FOnDemandMode = false;
			FOpened = false;
			FLoggedIn = false;
			FAcquiredCount = 0;
			FRequestNotifications = true;
			FTextEncodingMode = TSBPKCS11TextEncodingMode.temStandard;
			FUseDeepPrivateKeyLookup = false;
		}

		/// <summary>
		/// The crypto provider and the object wrappers are freed before FSharedResource, because
		/// ClearObjectInstances locks that resource and would fail if it were freed first. Objects
		/// on the token are left as they are.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			if (FCryptoProvider != null)
			{
				TempObj = FCryptoProvider;
				// FreeAndNil takes a ref object, so each field goes through a temporary and the
				// result is copied back into the typed field.
				FreeAndNil(ref TempObj);
				FCryptoProvider = (TElCustomCryptoProvider)TempObj;
			}
			ClearObjectInstances();
			TempObj = FObjectList;
			FreeAndNil(ref TempObj);
			FObjectList = (ArrayList)TempObj;
			TempObj = FSharedResource;
			FreeAndNil(ref TempObj);
			FSharedResource = (TElSharedResource)TempObj;

			base.Destroy();
		}


		/// <summary>
		/// Creates the object on the token through the reference overload and appends the wrapper
		/// to FObjectList. Returns the new list index, or -1 when no wrapper came back.
		/// </summary>
		public int AddObject(TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes)
		{
			TElPKCS11Object NewObj = null;
			AddObject(ObjectType, Token, Private, Modifiable, Attributes, ref NewObj);
			
			if (NewObj != null)
			{
				return FObjectList.Add(NewObj);
			}
			else
			{
				return -1;
			}
		}

        /// <summary>
        /// Same as the overload above, but the template gets no CKA_PRIVATE or CKA_MODIFIABLE
        /// entry.
        /// </summary>
        public int AddObject(TSBPKCS11ObjectType ObjectType, bool Token, TElPKCS11AttributeList Attributes)
        {
            TElPKCS11Object NewObj = null;
            AddObject(ObjectType, Token, Attributes, ref NewObj);
			
            if (NewObj != null)
            {
                return FObjectList.Add(NewObj);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Builds a creation template, calls C_CreateObject, and returns a new wrapper in NewObj
        /// without adding it to FObjectList. An unsupported type or a failed create raises, and
        /// NewObj then stays null.
        /// </summary>
        public void AddObject(TSBPKCS11ObjectType ObjectType, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
		{
			// The attribute list is laid out to match the loaded module's alignment, pointer size
			// and long size, so that the serialized template matches the library's C structures.
			TElPKCS11AttributeList ModAttrs = new TElPKCS11AttributeList(FModule.PlatformAlignment,
				FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
			uint ObjectHandle = 0;
			TElPKCS11Object.MetaClass ResultClass;
			uint Class;
			byte[] AttributeBuffer = null;
			NewObj = null;

			try
			{
				// With null Attributes the template holds only the attributes this method adds
				// itself.
				if (Attributes != null)
				{
					ModAttrs.Assign(Attributes);
				}

				#region Calculate object class and add type-specific attributes

				// Picks the wrapper class and the CKO_* class value. Certificate types also get
				// CKA_CERTIFICATE_TYPE appended. Hardware-feature, mechanism and vendor-defined
				// types, and any other value, raise "Unsupported object type" before the token is
				// touched.
				switch (ObjectType)
				{
					case (TSBPKCS11ObjectType.otData):
						ResultClass = TElPKCS11DataObject.MetaClass.Instance;
						Class = CKO_DATA;
						break;
					case (TSBPKCS11ObjectType.otCertificate):
					case (TSBPKCS11ObjectType.otX509Certificate):
						ResultClass = TElPKCS11X509CertificateObject.MetaClass.Instance;
						Class = CKO_CERTIFICATE;
						ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_X_509);
						break;
					case (TSBPKCS11ObjectType.otWTLSCertificate):
						ResultClass = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
						Class = CKO_CERTIFICATE;
						ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_WTLS);
						break;
					case (TSBPKCS11ObjectType.otX509AttributeCertificate):
						ResultClass = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
						Class = CKO_CERTIFICATE;
						ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_X_509_ATTR_CERT);
						break;
					case (TSBPKCS11ObjectType.otPublicKey):
						ResultClass = TElPKCS11PublicKeyObject.MetaClass.Instance;
						Class = CKO_PUBLIC_KEY;
						break;
					case (TSBPKCS11ObjectType.otPrivateKey):
						ResultClass = TElPKCS11PrivateKeyObject.MetaClass.Instance;
						Class = CKO_PRIVATE_KEY;
						break;
					case (TSBPKCS11ObjectType.otSecretKey):
						ResultClass = TElPKCS11SecretKeyObject.MetaClass.Instance;
						Class = CKO_SECRET_KEY;
						break;
					case (TSBPKCS11ObjectType.otDomainParameters):
						ResultClass = TElPKCS11DomainParametersObject.MetaClass.Instance;
						Class = CKO_DOMAIN_PARAMETERS;
						break;
                    case (TSBPKCS11ObjectType.otHardwareFeature):
                    case (TSBPKCS11ObjectType.otMechanism):
                    case (TSBPKCS11ObjectType.otVendorDefined):
                        throw new EElPKCS11ModuleError("Unsupported object type");
                    default:
						throw new EElPKCS11ModuleError("Unsupported object type");
				}

				#endregion

				// CKA_TOKEN is inserted at 0 first and CKA_CLASS is inserted at 0 after it, so the
				// template starts CKA_CLASS, CKA_TOKEN, followed by the caller's attributes.
				ModAttrs.Insert(0, CKA_TOKEN, Token);
				ModAttrs.Insert(0, CKA_CLASS, Class);
				ModAttrs.Add(CKA_PRIVATE, Private);
				// CKA_MODIFIABLE is sent only when token property 4 is set by UpdateTokenInfo.
				// Otherwise the Modifiable argument is ignored.
				if (FTokenProps[4])
					ModAttrs.Add(CKA_MODIFIABLE, Modifiable);

				// creating the object
				int Size = 0;
				GCHandle hnd;
				IntPtr AttrPtr;
				int res;
				
				// Two passes: serializing to IntPtr.Zero only reports the needed size in Size, and
				// the second pass writes into the buffer of that size.
				ModAttrs.Serialize(IntPtr.Zero, ref Size);
				SetLength(ref AttributeBuffer, Size);
				// The buffer is pinned so the address given to the native call stays valid until
				// hnd.Free in the finally block.
				hnd = GCHandle.Alloc(AttributeBuffer, GCHandleType.Pinned);
				try
				{
					AttrPtr = Marshal.UnsafeAddrOfPinnedArrayElement(AttributeBuffer, 0);
					ModAttrs.Serialize(AttrPtr, ref Size);
					res = (int)__Global.PKCS11ProxyManager.C_CreateObject(FModule.HLib,
						FHandle,
						AttrPtr,
						(uint)ModAttrs.Count,
						ref ObjectHandle);
					// When the first call returns 0x06, the identical call is made once more with
					// the same template. Whatever the second call returns is what gets checked.
					if (res == 0x06)
					{
						res = (int)__Global.PKCS11ProxyManager.C_CreateObject(FModule.HLib,
							FHandle,
							AttrPtr,
							(uint)ModAttrs.Count,
							ref ObjectHandle);
					}
					__Global.PKCS11CheckError(FModule.HLib, 20, (uint)res);
				}
				finally
				{
					hnd.Free();
				}

				// getting object's attributes and populating the fields
				NewObj = ResultClass.@new(FModule, this, FSlot, ObjectHandle, FTokenAccessMode == TSBPKCS11TokenAccessMode.tamCached, FCryptoProvider) as TElPKCS11Object;
			}
			finally
			{
				// Runs on success and on any raise, including the unsupported-type raise, so the
				// template list is always freed.
				object TempObj;
				TempObj = ModAttrs;
				FreeAndNil(ref TempObj);
				ModAttrs = (TElPKCS11AttributeList)TempObj;
				AttributeBuffer = null;
			}
		}


        /// <summary>
        /// Same flow as the overload above, minus the CKA_PRIVATE and CKA_MODIFIABLE entries.
        /// </summary>
        public void AddObject(TSBPKCS11ObjectType ObjectType, bool Token,
            TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
        {
            TElPKCS11AttributeList ModAttrs = new TElPKCS11AttributeList(FModule.PlatformAlignment,
                FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
            uint ObjectHandle = 0;
            TElPKCS11Object.MetaClass ResultClass;
            uint Class;
            byte[] AttributeBuffer = null;
			NewObj = null;

            try
            {
                if (Attributes != null)
                {
                    ModAttrs.Assign(Attributes);
                }

                #region Calculate object class and add type-specific attributes

                switch (ObjectType)
                {
                    case TSBPKCS11ObjectType.otData:
                        ResultClass = TElPKCS11DataObject.MetaClass.Instance;
                        Class = CKO_DATA;
                        break;
                    case TSBPKCS11ObjectType.otCertificate:
                    case TSBPKCS11ObjectType.otX509Certificate:
                        ResultClass = TElPKCS11X509CertificateObject.MetaClass.Instance;
                        Class = CKO_CERTIFICATE;
                        ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_X_509);
                        break;
                    case TSBPKCS11ObjectType.otWTLSCertificate:
                        ResultClass = TElPKCS11WTLSCertificateObject.MetaClass.Instance;
                        Class = CKO_CERTIFICATE;
                        ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_WTLS);
                        break;
                    case TSBPKCS11ObjectType.otX509AttributeCertificate:
                        ResultClass = TElPKCS11X509AttributeCertificateObject.MetaClass.Instance;
                        Class = CKO_CERTIFICATE;
                        ModAttrs.Add(CKA_CERTIFICATE_TYPE, CKC_X_509_ATTR_CERT);
                        break;
                    case TSBPKCS11ObjectType.otPublicKey:
                        ResultClass = TElPKCS11PublicKeyObject.MetaClass.Instance;
                        Class = CKO_PUBLIC_KEY;
                        break;
                    case TSBPKCS11ObjectType.otPrivateKey:
                        ResultClass = TElPKCS11PrivateKeyObject.MetaClass.Instance;
                        Class = CKO_PRIVATE_KEY;
                        break;
                    case TSBPKCS11ObjectType.otSecretKey:
                        ResultClass = TElPKCS11SecretKeyObject.MetaClass.Instance;
                        Class = CKO_SECRET_KEY;
                        break;
                    case TSBPKCS11ObjectType.otDomainParameters:
                        ResultClass = TElPKCS11DomainParametersObject.MetaClass.Instance;
                        Class = CKO_DOMAIN_PARAMETERS;
                        break;
                    case TSBPKCS11ObjectType.otHardwareFeature:
                    case TSBPKCS11ObjectType.otMechanism:
                    case TSBPKCS11ObjectType.otVendorDefined:
                        throw new EElPKCS11ModuleError("Unsupported object type");
                    default:
                        throw new EElPKCS11ModuleError("Unsupported object type");
                }
                #endregion

                // Resulting order is CKA_CLASS, CKA_TOKEN, then the caller's attributes and any
                // certificate type.
                ModAttrs.Insert(0, CKA_TOKEN, Token);
                ModAttrs.Insert(0, CKA_CLASS, Class);

                // creating the object
                int Size = 0;
                GCHandle hnd;
                IntPtr AttrPtr;
                int res;
				
                ModAttrs.Serialize(IntPtr.Zero, ref Size);
                SetLength(ref AttributeBuffer, Size);
                hnd = GCHandle.Alloc(AttributeBuffer, GCHandleType.Pinned);
                try
                {
                    AttrPtr = Marshal.UnsafeAddrOfPinnedArrayElement(AttributeBuffer, 0);
                    ModAttrs.Serialize(AttrPtr, ref Size);

                    res = (int)__Global.PKCS11ProxyManager.C_CreateObject(FModule.HLib,
                        FHandle,
                        AttrPtr,
                        (uint)ModAttrs.Count,
                        ref ObjectHandle);
                    if (res == 0x06)
                    {
                        res = (int)__Global.PKCS11ProxyManager.C_CreateObject(FModule.HLib,
                            FHandle,
                            AttrPtr,
                            (uint)ModAttrs.Count,
                            ref ObjectHandle);
                    }
                    __Global.PKCS11CheckError(FModule.HLib, 20, (uint)res);
                }
                finally
                {
                    hnd.Free();
                }

                // getting object's attributes and populating the fields
                NewObj = ResultClass.@new(FModule, this, FSlot, ObjectHandle, FTokenAccessMode ==
					TSBPKCS11TokenAccessMode.tamCached, FCryptoProvider) as TElPKCS11Object;
            }
            finally
            {
                object TempObj;
                TempObj = ModAttrs;
                FreeAndNil(ref TempObj);
                ModAttrs = (TElPKCS11AttributeList)TempObj;
                AttributeBuffer = null;
            }
        }


		/// <summary>
		/// Wraps a handle produced elsewhere, such as by key generation, and stores it in
		/// FObjectList. Returns the index that AddObjectToList reports.
		/// </summary>
		public int AddGeneratedObject(uint Handle)
		{
			return AddObjectToList(Handle, FObjectList);
		}

		/// <summary>
		/// Destroys the object on the token using the object's own session handle, then drops it
		/// from the list and frees the wrapper. If the error check raises, the list is left
		/// unchanged. An out-of-range Index raises from the ArrayList.
		/// </summary>
		public void RemoveObject(int Index)
		{
			TElPKCS11Object Obj = FObjectList[Index] as TElPKCS11Object;

			__Global.PKCS11CheckError(FModule.HLib, 22, __Global.PKCS11ProxyManager.C_DestroyObject(FModule.HLib,
				Obj.FSession.Handle,
				Obj.FHandle));

			FObjectList.RemoveAt(Index);
			object TempObj = Obj;
			FreeAndNil(ref TempObj);
			Obj = (TElPKCS11Object)TempObj;
		}

		/// <summary>
		/// An object found in the list goes through RemoveObject(int). An unlisted object is
		/// destroyed and freed only when it belongs to this session, by reference or by equal
		/// session handle. Any other object is left untouched.
		/// </summary>
		public void RemoveObject(TElPKCS11Object Obj)
		{
			int i = FObjectList.IndexOf(Obj);

			if (i >= 0)
			{
				RemoveObject(i);
			}
			else if (ReferenceEquals(Obj.Session, this) || ((Obj.Session != null) && (Obj.Session.Handle == this.Handle)))
			{
				__Global.PKCS11CheckError(FModule.HLib, 22, __Global.PKCS11ProxyManager.C_DestroyObject(FModule.HLib,
					this.Handle,
					Obj.FHandle));

				object TempObj = Obj;
				FreeAndNil(ref TempObj);
				Obj = (TElPKCS11Object)TempObj;
			}
		}

		/// <summary>
		/// Linear search by native handle. Only the first match is removed, and an unknown handle
		/// does nothing.
		/// </summary>
		public void RemoveObjectByHandle(uint Handle)
		{
			int i;
			int Idx = -1;

			for (i = 0; i <= FObjectList.Count - 1; i++)
			{
				if ((FObjectList[i] as TElPKCS11Object).FHandle == Handle)
				{
					Idx = i;
					break;
				}
			}

			if (Idx >= 0)
			{
				RemoveObject(Idx);
			}
		}

		/// <summary>
		/// Unlike ClearObjectInstances, this destroys every listed object on the token. A failure
		/// part way through leaves the rest in the list.
		/// </summary>
		public void ClearObjects()
		{
			while (ObjectCount > 0)
			{
				RemoveObject(0);
			}
		}

		/// <summary>
		/// Obj.Clone makes the copy on the token. The copy is appended, and its index in
		/// FObjectList is returned.
		/// </summary>
		public int CopyObject(int Index, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes)
		{
			TElPKCS11Object Obj = this[Index];
			TElPKCS11Object NewObj = Obj.Clone(Token, Private, Modifiable, Attributes);

			return FObjectList.Add(NewObj);
		}

		/// <summary>
		/// Only listed objects can be copied this way. Unknown ones raise "Object not found".
		/// </summary>
		public int CopyObject(TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes)
		{
			int i = FObjectList.IndexOf(Obj);

			if (i < 0)
			{
				throw new EElPKCS11ModuleError("Object not found");
			}

			return CopyObject(i, Token, Private, Modifiable, Attributes);
		}

		/// <summary>
		/// A listed source gives a listed copy. An unlisted source gives an unlisted clone that the
		/// caller must free, for example with ReleaseObject.
		/// </summary>
		public void CopyObject(TElPKCS11Object Obj, bool Token, bool Private, bool Modifiable,
			TElPKCS11AttributeList Attributes, ref TElPKCS11Object NewObj)
		{
			int i = FObjectList.IndexOf(Obj);

			if (i >= 0)
			{
				i = CopyObject(Obj, Token, Private, Modifiable, Attributes);
				NewObj = this[i];
			}
			else
			{
				NewObj = Obj.Clone(Token, Private, Modifiable, Attributes);
			}
		}

		/// <summary>
		/// Returns the first listed object whose Handle equals Handle, or null. The token is not
		/// queried.
		/// </summary>
		public TElPKCS11Object GetObjectByHandle(uint Handle)
		{
			int i;
			TElPKCS11Object Result = null;

			for (i = 0; i <= ObjectCount - 1; i++)
			{
				if (this[i].Handle == Handle)
				{
					Result = this[i];
					break;
				}
			}

			return Result;
		}

		/// <summary>
		/// Strict form: both subject and ID must be acceptable.
		/// </summary>
		public TElPKCS11Object GetObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject, 
			byte[] ID)
		{
			TElPKCS11Object Result = GetObjectBySubjectOrID(ObjectType, Subject, ID, true, true);
			return Result;
		}

        public TElPKCS11Object GetObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
            byte[] ID, bool SubjectMustMatch, bool IDMustMatch)
        {
            TElPKCS11Object Result = InternalGetObjectBySubjectOrID(FObjectList, ObjectType, Subject, ID,
                SubjectMustMatch, IDMustMatch);
			
            return Result;
        }

		/// <summary>
		/// Tries the strict match first. If that finds nothing and SmartKeySearch is set, it
		/// retries with neither subject nor ID required, so a match on either one is enough.
		/// </summary>
		public TElPKCS11Object GetObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
			byte[] ID, bool SmartKeySearch)
		{
			TElPKCS11Object Result;

			Result = GetObjectBySubjectOrID(ObjectType, Subject, ID, true, true);
			if ((Result == null) && (SmartKeySearch))
			{
				Result = GetObjectBySubjectOrID(ObjectType, Subject, ID, false, false);
			}

			return Result;
		}

		/// <summary>
		/// Scans List for the first object of exactly ObjectType whose stored subject or key ID
		/// matches the search values. Types without a subject or ID keep empty values, and reads
		/// that raise are treated as empty unless DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		protected internal TElPKCS11Object InternalGetObjectBySubjectOrID(ArrayList List,
			TSBPKCS11ObjectType ObjectType, byte[] Subject, byte[] ID, 
			bool SubjectMustMatch, bool IDMustMatch)
		{
			int i;
			byte[] S;
			byte[] I;
			bool SubjectMatches, IDMatches;
			bool SubjectNeeded, IDNeeded;
			bool SubjectOK, IDOK;

			TElPKCS11Object Result = null;

			for (i = 0; i <= List.Count - 1; i++)
			{
				if ((List[i] as TElPKCS11Object).FObjectType == ObjectType)
				{
					S = EmptyArray();
					try
					{
						switch (ObjectType)
						{
							case (TSBPKCS11ObjectType.otX509Certificate):
								S = (List[i] as TElPKCS11X509CertificateObject).Subject;
								break;
							case (TSBPKCS11ObjectType.otWTLSCertificate):
								S = (List[i] as TElPKCS11WTLSCertificateObject).Subject;
								break;
							case (TSBPKCS11ObjectType.otPublicKey):
								S = (List[i] as TElPKCS11PublicKeyObject).Subject;
								break;
							case (TSBPKCS11ObjectType.otPrivateKey):
								S = (List[i] as TElPKCS11PrivateKeyObject).Subject;
								break;
						}

						// A subject of the single byte 0, or the bytes of the string "0\0", is
						// treated as empty, so it acts like a missing subject.
						if (CompareContent(S, GetByteArrayFromByte(0x00)))
						{
							S = EmptyArray();
						}
						else if (CompareContent(S, BytesOfString("0\0")))
						{
							S = EmptyArray();
						}

					}
					catch (System.Exception NeedException)
					{
                        if (DefaultExceptionHandler(NeedException, ""))
							throw;
					}


                    I = EmptyArray();
					try
					{
						switch (ObjectType)
						{
							case (TSBPKCS11ObjectType.otX509Certificate):
								I = (List[i] as TElPKCS11X509CertificateObject).KeyID;
								break;
							case (TSBPKCS11ObjectType.otPublicKey):
								I = (List[i] as TElPKCS11PublicKeyObject).KeyID;
								break;
							case (TSBPKCS11ObjectType.otPrivateKey):
								I = (List[i] as TElPKCS11PrivateKeyObject).KeyID;
								break;
						}
					}
                    catch (System.Exception NeedException)
                    {
                        if (DefaultExceptionHandler(NeedException, ""))
							throw;
                    }

                    // SubjectNeeded and IDNeeded are true when the object's stored value is empty.
                    // An empty stored value is accepted for any search value.
                    SubjectNeeded = (S == null ? 0 : S.Length) == 0;
					IDNeeded = (I == null ? 0 : I.Length) == 0;
					SubjectMatches = CompareContent(Subject, S);
					IDMatches = CompareContent(ID, I);
					SubjectOK = SubjectMatches || SubjectNeeded;
					IDOK = IDMatches || IDNeeded;
					// Example: an object has an empty subject and ID X. A search for subject A and
					// ID X passes because the ID matches and the empty subject is acceptable. A
					// search for A and Y fails the strict test, and with neither value required it
					// still fails, since nothing actually matched.
					if (((SubjectOK || (!SubjectMustMatch)) && 
						(IDOK || (!IDMustMatch))) && 
						(SubjectMatches || IDMatches))
					{
						Result = List[i] as TElPKCS11Object;
						break;
					}
				}
			}

			return Result;
		}


        /// <summary>
        /// Returns a listed object when one has this handle. Otherwise it wraps the handle in a
        /// temporary list and returns that wrapper unlisted, and the caller must then pass it to
        /// ReleaseObject.
        /// </summary>
        public TElPKCS11Object AcquireObject(uint Handle)
        {
            TElPKCS11Object Result = GetObjectByHandle(Handle);
            if (Result == null)
            {
                ArrayList tempList = new ArrayList();
                try
                {
                    AddObjectToList(Handle, tempList);
                    if (tempList.Count > 0)
                    {
                        Result = tempList[0] as TElPKCS11Object;
                    }
                }
                finally
                {
                    object TempObj = tempList;
                    FreeAndNil(ref TempObj);
                    tempList = (ArrayList)TempObj;
                }
            }

            return Result;
        }


        /// <summary>
        /// Listed objects belong to the session, so only the caller's reference is cleared.
        /// Anything else was created for the caller and is freed here.
        /// </summary>
        public void ReleaseObject(ref TElPKCS11Object Obj)
		{
			int i;
			bool bFound = false;

			for (i = 0; i <= FObjectList.Count - 1; i++)
			{
				if (ReferenceEquals(FObjectList[i], Obj))
				{
					bFound = true;
					break;
				}
			}

			if (bFound)
			{
				Obj = null;
			}
			else
			{
				object TempObj = Obj;
				FreeAndNil(ref TempObj);
				Obj = (TElPKCS11Object)TempObj;
			}
		}


        /// <summary>
        /// Strict form of the search below.
        /// </summary>
        public TElPKCS11Object AcquireObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
            byte[] ID)
        {
            TElPKCS11Object Result = AcquireObjectBySubjectOrID(ObjectType, Subject, ID, true, true);
            return Result;
        }

        /// <summary>
        /// Searches the cached list first. On a miss it enumerates the token into a temporary list,
        /// keeps at most one match, and returns it unlisted, so the caller must release it.
        /// </summary>
        public TElPKCS11Object AcquireObjectBySubjectOrID(TSBPKCS11ObjectType ObjectType, byte[] Subject,
            byte[] ID, bool SubjectMustMatch, bool IDMustMatch)
        {
            TElPKCS11Object Result = InternalGetObjectBySubjectOrID(FObjectList, ObjectType, Subject, ID,
                SubjectMustMatch, IDMustMatch);
            if (Result == null)
            {
                ArrayList tempList = new ArrayList();
                try
                {
                    RefreshObjectList(tempList);
                    Result = InternalGetObjectBySubjectOrID(tempList, ObjectType, Subject, ID,
                        SubjectMustMatch, IDMustMatch);
                }
                finally
                {
                    int i;

                    // Every temporary wrapper except the returned one is freed, and so are all of
                    // them when nothing matched.
                    for (i = 0; i <= tempList.Count - 1; i++)
                    {
                        if (!ReferenceEquals(tempList[i], Result))
                        {
                            (tempList[i] as TElPKCS11Object).Free();
                        }
                    }

                    object TempObj = tempList;
                    FreeAndNil(ref TempObj);
                    tempList = (ArrayList)TempObj;
                }
            }

            return Result;
        }


		/// <summary>
		/// Returns true when a session handle was given up. In on-demand mode no native call is
		/// made, because ReleaseSession closes the session. Errors from C_CloseSession are handed
		/// to DefaultExceptionHandler, and the handle is zeroed unless that rethrows.
		/// </summary>
		public bool Close()
		{
			bool Result;

			if (FOnDemandMode)
			{
				FHandle = 0;
				Result = true;
			}
			else if (Handle != 0)
			{
				try
				{
					__Global.PKCS11CheckError(FSlot.FModule.HLib, 13,
						__Global.PKCS11ProxyManager.C_CloseSession(FSlot.FModule.HLib, FHandle));
				}
                catch (System.Exception SomeException)
                {
                    if (DefaultExceptionHandler(SomeException, ""))
						throw;
				}
				FHandle = 0;
				Result = true;
			}
			else
			{
				Result = false;
			}

			return Result;
		}

		/// <summary>
		/// Logs the session in. Only the first login on a slot calls C_Login, and later ones just
		/// raise the slot counter. Example: sessions A and B log in, the counter goes 0 to 1 with
		/// C_Login and then 1 to 2 with no call.
		/// </summary>
		public void Login(int UserType, string PIN)
		{
			int i;

			// On-demand sessions refuse a second login, and they store the PIN and user type for
			// AcquireSession to replay whenever the session is reopened.
			if (FOnDemandMode)
			{
				if (FLoggedIn)
				{
					throw new EElPKCS11Error("Already logged in");
				}

				AcquireSession();
				FLastPIN = PIN;
				FUserType = UserType;
			}

			try
			{
				if (FSlot.FLoggedIn == 0)
				{
					string s1;
					string s2;
					int i1;
					int i2;
					int res;

					// The PIN is sent when the slot needs one or one was given. Otherwise an empty
					// string with length 0 is sent.
					if (FSlot.PinNeeded() || ((PIN != null ? PIN.Length : 0) > 0))
					{
						s1 = PIN;
						i1 = PIN != null ? PIN.Length : 0;
					}
					else
					{
						s1 = "";
						i1 = 0;
					}
					s2 = s1;
					i2 = i1;

					if (FTextEncodingMode != TSBPKCS11TextEncodingMode.temUTF8)
					{
						res = (int)__Global.PKCS11ProxyManager.C_Login(FSlot.FModule.HLib, FHandle, UserType, s1,
							(uint)i1);
					}
					else
					{
						res = (int)__Global.PKCS11ProxyManager.C_Login(FSlot.FModule.HLib, FHandle, UserType, s2,
							(uint)i2);
					}
					// CKR_USER_ALREADY_LOGGED_IN counts as success, because the token may already
					// be logged in through another session.
					if ((res != CKR_USER_ALREADY_LOGGED_IN) && (res != CKR_OK))
					{
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 18, (uint)res);
					}

					TPKCS11SessionInfo sessionInfo = new TPKCS11SessionInfo(FModule.PlatformAlignment,
						FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
					try
					{
						IntPtr sessionInfoPtr = sessionInfo.GetPointer();
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 15,
							__Global.PKCS11ProxyManager.C_GetSessionInfo(FSlot.FModule.HLib,
							FHandle, sessionInfoPtr));
						sessionInfo.Deserialize();
					}
					finally
					{
						object TempObj = sessionInfo;
						FreeAndNil(ref TempObj);
						sessionInfo = (TPKCS11SessionInfo)TempObj;
					}

					// After a real login, each consumer of the slot rescans, since private objects
					// may now be visible.
					for (i = 0; i <= FSlot.FConsumers.Count - 1; i++)
					{
						(FSlot.FConsumers[i] as TElPKCS11Consumer).RescanContents(this);
					}
				}

				// Reached only when C_Login succeeded or was skipped, so a failed login leaves
				// both counters unchanged.
				FSlot.FLoggedIn = FSlot.FLoggedIn + 1;
				FLoggedIn = true;
			}
			finally
			{
				if (FOnDemandMode)
				{
					ReleaseSession();
				}
			}
		}

		/// <summary>
		/// Lowers the slot's shared login count. C_Logout runs and consumers rescan only when the
		/// count reaches 0. In the Login example, B logging out takes it from 2 to 1 with no call,
		/// and A then takes it from 1 to 0 and calls C_Logout.
		/// </summary>
		public void Logout()
		{
			int i;

			if (FOnDemandMode)
			{
				if (!FLoggedIn)
				{
					throw new EElPKCS11Error("Not logged in");
				}

				AcquireSession();
				FLastPIN = "";
			}

			try
			{
				// A count already at 0 makes no call, but this session is still marked logged out.
				if (FSlot.FLoggedIn > 0)
				{
					FSlot.FLoggedIn = FSlot.FLoggedIn - 1;
					if (FSlot.FLoggedIn == 0)
					{
						__Global.PKCS11CheckError(FSlot.FModule.HLib, 19,
							__Global.PKCS11ProxyManager.C_Logout(FSlot.FModule.HLib, FHandle));
						for (i = 0; i <= FSlot.FConsumers.Count - 1; i++)
						{
							(FSlot.FConsumers[i] as TElPKCS11Consumer).RescanContents(this);
						}
					}
				}

				FLoggedIn = false;
			}
			finally
			{
				if (FOnDemandMode)
				{
					ReleaseSession();
				}
			}
		}


		/// <summary>
		/// Frees every wrapper and empties the list under the shared write lock. Objects on the
		/// token are not destroyed.
		/// </summary>
		public void ClearObjectInstances()
		{

			FSharedResource.WaitToWrite();
			try
			{
				int i;

				for (i = 0; i <= FObjectList.Count - 1; i++)
				{
					(FObjectList[i] as TElPKCS11Object).Free();
				}
				FObjectList.Clear();
			}
			finally
			{
				FSharedResource.Done();
			}
		}

		/// <summary>
		/// Adds the token's current objects to the session's own list.
		/// </summary>
		public void RefreshObjectList()
		{
			RefreshObjectList(FObjectList);
		}


		/// <summary>
		/// Enumerates every object visible to the session and adds a wrapper for each handle to
		/// List through AddObjectToList. Search results CKR_ATTRIBUTE_TYPE_INVALID and
		/// CKR_ATTRIBUTE_VALUE_INVALID leave the list unchanged without raising, and other failures
		/// go to PKCS11CheckError.
		/// </summary>
		public void RefreshObjectList(ArrayList List)
		{
			uint Res;
			TElUlongArray AR = null;
			byte[] Buf = null;
			uint GotObjects = 0;
			int i;
			uint ObjHandle;
			int ObjIdx;
			GCHandle hnd, hnd1;
			IntPtr AttrPtr;
			byte[] AttrBuffer = null;
			TElPKCS11AttributeList Attrs;
			bool PrivateObjectsFound = false;

			if (FOnDemandMode)
			{
				AcquireSession();
			}

			try
			{
				// An empty template (null pointer, count 0) asks the token for all objects.
				Res = __Global.PKCS11ProxyManager.C_FindObjectsInit(FModule.HLib, Handle, IntPtr.Zero, 0);
				try
				{
					// If the module returns CKR_ARGUMENTS_BAD for a null template, the call is
					// repeated with a pointer to a 1024-byte buffer and a count of 0.
					if (Res == CKR_ARGUMENTS_BAD)
					{
						SetLength(ref AttrBuffer, 1024);
						hnd1 = GCHandle.Alloc(AttrBuffer, GCHandleType.Pinned);
						Res = __Global.PKCS11ProxyManager.C_FindObjectsInit(FModule.HLib, Handle,
							Marshal.UnsafeAddrOfPinnedArrayElement(AttrBuffer, 0), 0);
						hnd1.Free();
					}
					if (Res == CKR_OK)
					{
						AR = new TElUlongArray(FModule.PlatformAlignment, FModule.PlatformPointerSize,
							FModule.PlatformLongIntSize, 16, FModule.AnsiCPaddingMode);
						while (true)
						{
							// Each batch asks for up to 16 handles: 16 times 8 bytes is 128 for
							// 64-bit CK_ULONG, and 16 times 4 bytes is 64 for 32-bit.
							if (AR.Is64)
							{
								SetLength(ref Buf, 128);
							}
							else
							{
								SetLength(ref Buf, 64);
							}
							hnd = GCHandle.Alloc(Buf, GCHandleType.Pinned);
							Res = __Global.PKCS11ProxyManager.C_FindObjects(FModule.HLib, Handle, 
								Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0), 16, ref GotObjects);
							hnd.Free();
							// Stopping on zero also keeps GotObjects - 1, which is unsigned, from
							// wrapping around in the loop bound below.
							if (Res != CKR_OK || GotObjects == 0) break;
							AR.Deserialize(Buf);
							for (i = 0; i <= GotObjects - 1; i++)
							{
								if (AR.Is64)
								{
									ObjHandle = (uint)AR.Buf64[i];
								}
								else
								{
									ObjHandle = AR.Buf32[i];
								}
								// Private keys are tracked so that the deep lookup below runs only
								// when none were found.
								ObjIdx = AddObjectToList(ObjHandle, List);
								if (List[ObjIdx] is TElPKCS11PrivateKeyObject)
								{
									PrivateObjectsFound = true;
								}
							}
							// A short batch means the search is exhausted. A full batch of 16 goes
							// round for another.
							if (GotObjects < 16) break;
						}
					}
					else if (Res != CKR_ATTRIBUTE_TYPE_INVALID && Res != CKR_ATTRIBUTE_VALUE_INVALID)
					{
						__Global.PKCS11CheckError(FModule.HLib, 26, Res);
					}
				}
				finally
				{
					// C_FindObjectsFinal runs even after a failed or raising init, so the session
					// is not left in a search state.
					__Global.PKCS11ProxyManager.C_FindObjectsFinal(FModule.HLib, FHandle);

					object TempObj = AR;
					FreeAndNil(ref TempObj);
					AR = (TElUlongArray)TempObj;
				}

				// Some tokens list private keys only when asked for them directly, so this repeats
				// the search with the single template attribute CKA_CLASS = CKO_PRIVATE_KEY and
				// adds what it finds.
				if (FUseDeepPrivateKeyLookup && (!PrivateObjectsFound))
				{
					Attrs = new TElPKCS11AttributeList(FModule.PlatformAlignment,
						FModule.PlatformPointerSize, FModule.PlatformLongIntSize, FModule.AnsiCPaddingMode);
					try
					{
						Attrs.Add(CKA_CLASS, CKO_PRIVATE_KEY);

						i = 0;
						Attrs.Serialize(IntPtr.Zero, ref i);
						SetLength(ref AttrBuffer, i);
						hnd1 = GCHandle.Alloc(AttrBuffer, GCHandleType.Pinned);
						try
						{
							AttrPtr = Marshal.UnsafeAddrOfPinnedArrayElement(AttrBuffer, 0);
							Attrs.Serialize(AttrPtr, ref i);
							Res = __Global.PKCS11ProxyManager.C_FindObjectsInit(FModule.HLib, FHandle,
								AttrPtr, 1);
						}
						finally
						{
							hnd1.Free();
						}
					}
					finally
					{
						object TempObj = Attrs;
						FreeAndNil(ref TempObj);
						Attrs = (TElPKCS11AttributeList)TempObj;
					}
					try
					{
						if (Res == CKR_OK)
						{
							AR = new TElUlongArray(FModule.PlatformAlignment, FModule.PlatformPointerSize,
								FModule.PlatformLongIntSize, 16, FModule.AnsiCPaddingMode);
							while (true)
							{
								if (AR.Is64)
								{
									SetLength(ref Buf, 128);
								}
								else
								{
									SetLength(ref Buf, 64);
								}
								hnd = GCHandle.Alloc(Buf, GCHandleType.Pinned);
								Res = __Global.PKCS11ProxyManager.C_FindObjects(FModule.HLib, Handle, 
									Marshal.UnsafeAddrOfPinnedArrayElement(Buf, 0), 16, ref GotObjects);
								hnd.Free();
								if (Res != CKR_OK || GotObjects == 0) break;
								AR.Deserialize(Buf);
								for (i = 0; i <= GotObjects - 1; i++)
								{
									if (AR.Is64)
									{
										ObjHandle = (uint)AR.Buf64[i];
									}
									else
									{
										ObjHandle = AR.Buf32[i];
									}
									ObjIdx = AddObjectToList(ObjHandle, List);
								}
								if (GotObjects < 16) break;
							}
						}
						else if (Res != CKR_ATTRIBUTE_TYPE_INVALID && Res != CKR_ATTRIBUTE_VALUE_INVALID)
						{
							__Global.PKCS11CheckError(FModule.HLib, 26, Res);
						}
					}
					finally
					{
						__Global.PKCS11ProxyManager.C_FindObjectsFinal(FModule.HLib, FHandle);

						object TempObj = AR;
						FreeAndNil(ref TempObj);
						AR = (TElUlongArray)TempObj;

					}
				}
			}
			finally
			{
				if (FOnDemandMode)
				{
					ReleaseSession();
				}
			}
		}


		/// <summary>
		/// For on-demand sessions, opens the native session on the first acquire and counts nested
		/// acquires. Example: acquire opens and sets the count to 1, a nested acquire makes it 2,
		/// and the matching releases go 2 to 1 and then close at 1. In normal mode it does nothing.
		/// </summary>
		public void AcquireSession()
		{
			string PIN;
			int PINLength;

			if (!FOnDemandMode)
			{
				return;
			}

			if (FAcquiredCount > 0)
			{
				FAcquiredCount++;
				return;
			}

			if (!FModule.FInit)
			{
				FModule.InitModule();
			}
			try
			{
				// With notifications on, the module's self handle and the shared notify callback
				// are registered with the session.
				if (FRequestNotifications)
				{
					__Global.PKCS11CheckError(FModule.HLib, 12,
						 __Global.PKCS11ProxyManager.C_OpenSession(FModule.HLib, FSlot.FSlotID,
						FOpenFlags, (IntPtr)FModule.gchSelf, __Global.PKCS11NotifyCallbackEvent, ref FHandle));
				}
				else
				{
					__Global.PKCS11CheckError(FModule.HLib, 12,
						__Global.PKCS11ProxyManager.C_OpenSession(FModule.HLib, FSlot.FSlotID, 
						FOpenFlags, IntPtr.Zero, IntPtr.Zero, ref FHandle));
				}
			}
			catch (EElPKCS11ModuleError moduleError)
			{
				// A write-protected token marks the slot read-only, and the error is then raised
				// to the caller.
				if (moduleError.ErrorCode == CKR_TOKEN_WRITE_PROTECTED)
				{
					FSlot.FReadOnly = true;
				}
				throw;
			}

			// The new handle is passed to the crypto provider as a 64-bit buffer, so that provider
			// operations use this session.
			FAcquiredCount = 1;
			FCryptoProvider.SetProviderProp(SB_PROVPROP_SESSION_HANDLE,
				GetBufferFromInt64((long)(ulong)FHandle));
			// A login made earlier survives the closing and reopening: the stored PIN and user
			// type are replayed, and consumers are told to update their contents.
			if (FLoggedIn)
			{
				if (FSlot.PinNeeded() || ((FLastPIN != null ? FLastPIN.Length : 0) > 0))
				{
					PIN = FLastPIN;
					PINLength = FLastPIN != null ? FLastPIN.Length : 0;
				}
				else
				{
					PIN = "";
					PINLength = 0;
				}
				int LoginRes = (int)__Global.PKCS11ProxyManager.C_Login(FSlot.FModule.HLib, FHandle,
					FUserType, PIN, (uint)PINLength);
				if ((LoginRes != CKR_USER_ALREADY_LOGGED_IN) && (LoginRes != CKR_OK))
				{
					__Global.PKCS11CheckError(FSlot.FModule.HLib, 18, (uint)LoginRes);
				}

				for (int i = 0; i <= FSlot.FConsumers.Count - 1; i++)
				{
					(FSlot.FConsumers[i] as TElPKCS11Consumer).UpdateContents(this);
				}
			}
		}

		/// <summary>
		/// Undoes one AcquireSession. Only the last release closes the native session and finalizes
		/// the module. Close errors go to DefaultExceptionHandler, and unless it rethrows, the
		/// count still returns to 0.
		/// </summary>
		public void ReleaseSession()
		{
			if (!FOnDemandMode)
			{
				return;
			}

			if (FAcquiredCount > 1)
			{
				FAcquiredCount--;
				return;
			}


			try
			{
				__Global.PKCS11CheckError(FSlot.FModule.HLib, 13,
					 __Global.PKCS11ProxyManager.C_CloseSession(FSlot.FModule.HLib, FHandle));
			}
			catch (System.Exception SomeException)
			{
                if (DefaultExceptionHandler(SomeException, "")) 
					throw;

			}

			if (FModule.FInit)
			{
				FModule.FinalModule();
			}

			FAcquiredCount = 0;
		}

		/// <summary>
		/// Sets the normal user's PIN through C_InitPIN. A null or empty Pin is sent as an empty
		/// string with length 0. The length is the string's character count.
		/// </summary>
		public void InitPIN(string Pin)
		{
			string PW;
			int Size;

			if (FOnDemandMode)
			{
				AcquireSession();
			}

			try
			{
				if ((Pin != null ? Pin.Length : 0) > 0)
				{
					PW = Pin;
					Size = Pin != null ? Pin.Length : 0;
				}
				else
				{
					PW = "";
					Size = 0;
				}
				__Global.PKCS11CheckError(FSlot.FModule.HLib, 10,
					__Global.PKCS11ProxyManager.C_InitPIN(FSlot.FModule.HLib, FHandle, PW, (uint)Size));
			}
			finally
			{
				if (FOnDemandMode)
				{
					ReleaseSession();
				}
			}
		}

		/// <summary>
		/// Changes the PIN with C_SetPIN. Each null or empty value becomes an empty string with
		/// length 0. On-demand sessions are opened and closed around the call.
		/// </summary>
		public void SetPIN(string OldPin, string NewPin)
		{
			string PW1;
			string PW2;
			int Size1;
			int Size2;

			if (FOnDemandMode)
			{
				AcquireSession();
			}

			try
			{
				if ((OldPin != null ? OldPin.Length : 0) > 0)
				{
					PW1 = OldPin;
					Size1 = OldPin != null ? OldPin.Length : 0;
				}
				else
				{
					PW1 = "";
					Size1 = 0;
				}
				if ((NewPin != null ? NewPin.Length : 0) > 0)
				{
					PW2 = NewPin;
					Size2 = NewPin != null ? NewPin.Length : 0;
				}
				else
				{
					PW2 = "";
					Size2 = 0;
				}

				__Global.PKCS11CheckError(FSlot.FModule.HLib,
					11,
					__Global.PKCS11ProxyManager.C_SetPIN(FSlot.FModule.HLib, FHandle, 
					PW1, (uint)Size1, PW2, (uint)Size2));
			}
			finally
			{
				if (FOnDemandMode)
				{
					ReleaseSession();
				}
			}
		}


        ///////////////////////////////////////////////////////////
        //          Properties                                   //
        ///////////////////////////////////////////////////////////

        public TElPKCS11Consumer Consumer
		{
			get
			{
				return FConsumer;
			}
		}


		public TElPKCS11SlotInfo Slot
		{
			get
			{
				return FSlot;
			}
		}

		public uint Handle
		{
			get
			{
				return FHandle;
			}
		}


		/// <summary>
		/// May be null. GetSuitableCryptoProvider then falls back to the global PKCS#11 provider,
		/// while AddObject passes this field as it is.
		/// </summary>
		public TElCustomCryptoProvider CryptoProvider
		{
			set
			{
				FCryptoProvider = value;
			}
			get
			{
				return FCryptoProvider;
			}
		}

		public int ObjectCount
		{
			get
			{
				return GetObjectCount();
			}
		}

		/// <summary>
		/// Exposes the flags set by UpdateTokenInfo. Valid indexes are 0 to 5, and any other index
		/// raises.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool get_TokenProps(int Index)
		{
			return GetTokenProp(Index);
		}

		/// <summary>
		/// Read-only access to the listed wrappers by position, with no bounds check beyond the
		/// ArrayList's own.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Objects")]
		public TElPKCS11Object this[int Index]
		{
			get
			{
				return GetObjects(Index);
			}
		}

		/// <summary>
		/// With tamCached, newly created wrappers are built with the cached flag set to true.
		/// </summary>
		public TSBPKCS11TokenAccessMode TokenAccessMode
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

		public TSBPKCS11TextEncodingMode TextEncodingMode
		{
			get
			{
				return FTextEncodingMode;
			}
			set
			{
				FTextEncodingMode = value;
			}
		}

		public bool IsOnDemandSession
		{
			get
			{
				return FOnDemandMode;
			}
		}

		/// <summary>
		/// Takes effect on the next RefreshObjectList.
		/// </summary>
		public bool UseDeepPrivateKeyLookup
		{
			get
			{
				return FUseDeepPrivateKeyLookup;
			}
			set
			{
				FUseDeepPrivateKeyLookup = value;
			}
		}

		#region Internal functions
		/// <summary>
		/// Prefers the provider set on this session. Without one it returns the library's shared
		/// PKCS#11 provider.
		/// </summary>
		protected internal TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			TElCustomCryptoProvider Result;

			if (FCryptoProvider != null)
			{
				Result = FCryptoProvider;
			}
			else
			{
				Result = SBCryptoProvPKCS11.__Global.PKCS11CryptoProvider();
			}

			return Result;
		}

		/// <summary>
		/// Clears all six token flags, then sets some of them when the slot's token model or
		/// manufacturer text matches certain known strings. Equality checks need exact text, and
		/// the substring checks accept any model containing the text.
		/// </summary>
		protected internal void UpdateTokenInfo()
		{
			int i;

			for (i = 0; i <= 5; i++)
			{
				FTokenProps[i] = false;
			}

			if (CompareStr(FSlot.TokenModel, ("Certgate microSD")) == 0)
			{
				FTokenProps[0] = true;
			}

			if (CompareStr(FSlot.SlotManufacturerID, ("KOBIL Systems GmbH")) == 0 && 
				CompareStr(FSlot.TokenModel, ("4.3B")) == 0)
			{
				FTokenProps[0] = true;
			}

			if (SBStrUtils.__Global.StringIndexOf(Slot.TokenModel, "eToken CardOS") >= 0)
			{
				FTokenProps[1] = true;
				FTokenProps[2] = true;
				FTokenProps[3] = true;
				FTokenProps[4] = true;
			}

			if (SBStrUtils.__Global.StringIndexOf(Slot.TokenModel, "ACOS5-64") >= 0)
			{
				FTokenProps[5] = true;
			}

		}

		protected internal TElPKCS11Object GetObjects(int Index)
		{
			return FObjectList[Index] as TElPKCS11Object;
		}

		protected internal int GetObjectCount()
		{
			return FObjectList.Count;
		}

		protected internal bool GetTokenProp(int Index)
		{
			return FTokenProps[Index];
		}

		/// <summary>
		/// Six per-token flags filled by UpdateTokenInfo. Index 4 controls whether AddObject sends
		/// CKA_MODIFIABLE.
		/// </summary>
		protected internal bool[] FTokenProps = new bool[6];
		#endregion
	}
}
