/*
 * Presents the objects in a PKCS#11 session as one key container, where keys, certificates and
 * data objects can be listed, added, generated and removed through the provider's module and
 * session. The create, add and generate paths find the session through the provider's module and
 * session handle, and throw when the module or session is missing. Listing goes through
 * ConditionallyListObjects, which walks a fresh snapshot of the session's objects and applies one
 * of two filter callbacks: one for key objects and one for all other objects. Keys are written by
 * importing into, or generating with, a temporary provider key, and the handle of the new token
 * object is read back as a string. Open must succeed before most methods work, it accepts only the
 * unnamed container, and Close ends that state.
 */
using System;
using SBCryptoProv;
using SBPKCS11Base;

namespace SBCryptoProvPKCS11
{
    internal partial class TElPKCS11CryptoKeyContainer : TElCustomCryptoKeyContainer
    {
        /// <summary>
        /// Open sets this and Close clears it. CheckOpened throws while it is false, so most public
        /// operations need a successful Open first.
        /// </summary>
        protected internal bool FOpened;
        /// <summary>
        /// Holds the ReadOnly flag passed to the last Open call, and GetIsReadOnly reports it. It
        /// starts false in the constructor.
        /// </summary>
        protected internal bool FReadOnly;
        /// <summary>
        /// The constructor creates this lock and Destroy frees it. Lock and Unlock take and give
        /// back its write side, so callers must pair them.
        /// </summary>
        protected internal SBSharedResource.TElSharedResource FLock;
        // Getters
        protected internal override bool GetIsPersistent()
        {
            // The container is reported as persistent in every state, which matches the persistent
            // flag the add paths put on the key objects they create.
            return true;
        }

        protected internal override bool GetIsReadOnly()
        {
            return FReadOnly;
        }

        protected internal override TSBKeyContainerAccessMode GetAccessMode()
        {
            // The access mode is always reported as instant. Open and SupportsAccessMode accept
            // only this mode and the default one.
            return TSBKeyContainerAccessMode.kcamInstant;
        }

        protected internal override string GetID()
        {
            // The container has no name of its own. Open accepts only a null or empty ID, so this
            // value is the one that reopens it.
            return "";
        }

        /// <summary>
        /// New containers cannot be created. The only container is the one bound to the provider's
        /// session, and it is reached through Open.
        /// </summary>
        protected internal override void CreateNew(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
        {
            throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
        }

        protected internal override void Open(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
        {
            // A null ID counts as length zero here, so null and empty both pass. Any named
            // container is reported as not found.
            if (((ID) != null ? (ID).Length : 0) != 0)
                throw new EElPKCS11CryptoProviderError(88114, "Key container not found");
            // Only default and instant pass, the same pair SupportsAccessMode returns true for.
            // Any other mode throws before either flag changes.
            switch (AccessMode)
            {
                case TSBKeyContainerAccessMode.kcamDefault:
                case TSBKeyContainerAccessMode.kcamInstant:
                    break;
                default:
                    throw new EElPKCS11CryptoProviderError(88115, "Unsupported key container access mode");
            }
            // Opening does not touch the token; it only sets the two flags. Calling Open a second
            // time just overwrites ReadOnly.
            FOpened = true;
            FReadOnly = ReadOnly;
        }

        protected internal override void Close(TElCPParameters Params = null)
        {
            // Closing a container that is not open throws; it is not silently ignored.
            CheckOpened();
            FOpened = false;
            
        }

        protected internal override void Delete(TElCPParameters Params = null)
        {
            // The container itself cannot be deleted. Only the objects inside it can be removed,
            // through RemoveKey and RemoveObject.
            throw new EElPKCS11CryptoProviderError(88066, "Feature not available");
        }

        /// <summary>
        /// ListKeys and ListObjects both use this listing routine. It walks the session's objects
        /// in order, passes each one to ConditionFunc, and pages over the matches. Result counts
        /// every match, while count counts only the matches at position StartIndex or later until
        /// MaxCount is reached, and count is what gets returned. A negative MaxCount means no
        /// limit. For example, with six matches, StartIndex 2 and MaxCount 3, matches 2, 3 and 4
        /// are added and 3 is returned. A null HandleList still yields the count, and a null
        /// ConditionFunc matches nothing, so the result is 0.
        /// </summary>
        protected internal int ConditionallyListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TSBPKCS11ConditionalListFunc ConditionFunc, TElCPParameters Params = null)
        {
            CheckOpened();
            TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;
            // The provider's current session handle selects the session. Without a session there
            // is no object list to read, so the method throws.
            TElPKCS11SessionInfo Session = Prov.FModule.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            SBLists.ArrayList Objs = new SBLists.ArrayList();
            int count;
            int i;
            TElPKCS11Object AssocObj;
            long HandleConv;
            int j;
            int Result;
            try
            {
                // Fills Objs with the session's objects. This method owns the list and frees every
                // entry in the outer finally, so handles are turned into strings before that
                // point.
                Session.RefreshObjectList(Objs);

                count = 0;
                Result = 0;

                // The association handle arrives as a string and is turned back into a numeric
                // handle. The object acquired for it is handed to every filter call so the filter
                // can compare handles or key IDs.
                if ((((AssociatedWithHandle) != null ? (AssociatedWithHandle).Length : 0) > 0))
                {
                    HandleConv = SBCryptoProvUtils.__Global.GetInt64PropFromString(AssociatedWithHandle, 0);
                    AssocObj = Session.AcquireObject((uint)HandleConv);
                }
                else
                    AssocObj = null;

                try
                {
                    // j holds the last index, so the loop covers indexes 0 through Count-1 and
                    // does nothing when the list is empty.
                    for (j = Objs.Count - 1, i = 0; i <= j; i++)
                        if ((ConditionFunc != null && (ConditionFunc(this, Objs[i] as TElPKCS11Object, ObjectType, AssocObj, null, Params))))
                        {
                            // StartIndex is compared with the number of matches seen so far, not
                            // with raw list positions, so objects that do not match never use up
                            // the skipped range.
                            if ((Result >= StartIndex) && ((count < MaxCount) || (MaxCount < 0)))
                            {
                                if (HandleList != null)
                                    HandleList.Add(SBCryptoProvUtils.__Global.GetStringFromInt64((long)((Objs[i] as TElPKCS11Object).Handle)));
                                count++;
                            }
                            // Result goes up for every match, including matches skipped before
                            // StartIndex or beyond MaxCount. It serves only as the match position
                            // and is not returned.
                            Result++;
                        }
                }
                finally
                {
                    // The associated object is released before the snapshot is freed, even when a
                    // filter call throws.
                    Session.ReleaseObject(ref AssocObj);
                }
            }
            finally
            {
                // Every snapshot object is freed and the list is emptied, whether the walk
                // succeeded or threw.
                for (j = Objs.Count - 1, i = 0; i <= j; i++)
                    (Objs[i] as TElPKCS11Object).Free();
                Objs.Clear();

            }

            // The return value is the number of handles added, or the number that would have been
            // added when HandleList is null. It is not the total number of matches.
            return count;
        }

        /// <summary>
        /// Filter used by ListKeys. It accepts only key objects, and only when no object type is
        /// given: any non-empty ObjType rejects every object, which is why ListKeys passes an empty
        /// array. When Pars is given, a non-empty ID property must equal the key's KeyID, and for
        /// public and private keys a non-empty subject property must also equal the key's Subject.
        /// When an associated object is given, the key passes only if it is that same object, or if
        /// it is a public or private key whose KeyID equals the KeyID of an associated public key,
        /// private key or certificate.
        /// </summary>
        protected internal bool KeyObjectConditionFunc(object Sender, TElPKCS11Object Obj, byte[] ObjType, TElPKCS11Object AssociatedWithObj, object Data, TElCPParameters Pars)
        {
            byte[] buf;
            bool Result;

            if (((ObjType) != null ? ((System.Array)ObjType).Length : 0) > 0)
                Result = false;
            else
            {
                Result = Obj is TElPKCS11KeyObject;
                if ((Result && Pars != null))
                {
                    // A missing ID parameter comes back as the empty default, and an empty filter
                    // value is skipped rather than matched, so only a non-empty ID narrows the
                    // list.
                    buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
                    if (((buf) != null ? ((System.Array)buf).Length : 0) != 0)
                        Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, buf);

                    // The subject test runs only while the ID test has passed, and only for public
                    // and private key objects. Other key objects skip it.
                    if ((Result && ((Obj is TElPKCS11PublicKeyObject) || (Obj is TElPKCS11PrivateKeyObject))))
                    {
                        buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
                        if (((buf) != null ? ((System.Array)buf).Length : 0) != 0)
                        {
                            if ((Obj is TElPKCS11PublicKeyObject))
                                Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11PublicKeyObject).Subject, buf);
                            else if ((Obj is TElPKCS11PrivateKeyObject))
                                Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11PrivateKeyObject).Subject, buf);
                        }
                    }
                }
                // The association test runs last, so it can only narrow a result that is already
                // true.
                if ((Result && AssociatedWithObj != null))
                {
                    // An object always counts as associated with itself, whatever its type.
                    if ((Obj.Handle == AssociatedWithObj.Handle))
                        Result = true;
                    else if (((Obj is TElPKCS11PublicKeyObject) || (Obj is TElPKCS11PrivateKeyObject)))
                    {
                        if (((AssociatedWithObj is TElPKCS11PublicKeyObject) || (AssociatedWithObj is TElPKCS11PrivateKeyObject)))
                            Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, (AssociatedWithObj as TElPKCS11KeyObject).KeyID);
                        else if ((AssociatedWithObj is TElPKCS11X509CertificateObject))
                            Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11KeyObject).KeyID, (AssociatedWithObj as TElPKCS11X509CertificateObject).KeyID);
                        else
                            Result = false;
                    }
                    else
                        Result = false;
                }
            }
            return Result;
        }

        /// <summary>
        /// Filter used by ListObjects. Key objects are always rejected. A non-empty ObjType narrows
        /// the result to certificates or to data objects by comparing it byte by byte with the two
        /// known type values, and any other type value rejects everything. An empty ObjType accepts
        /// every object that is not a key.
        /// </summary>
        protected internal bool NonKeyObjectConditionFunc(object Sender, TElPKCS11Object Obj, byte[] ObjType, TElPKCS11Object AssociatedWithObj, object Data, TElCPParameters Pars)
        {
            bool Result = !(Obj is TElPKCS11KeyObject);
            // This is true only when the object is not a key and a type filter was given.
            // Otherwise the type check below is skipped.
            bool IsMatchingObjType = Result && ((ObjType) != null ? ((System.Array)ObjType).Length : 0) > 0;
            byte[] buf;
            if (IsMatchingObjType)
            {
                if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
                    Result = Obj is TElPKCS11X509CertificateObject;
                else if (SBUtils.__Global.CompareContent(ObjType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
                    Result = Obj is TElPKCS11DataObject;
                else
                    Result = false;
            }

            // Only certificates are checked against the parameters, while data objects pass
            // whatever Pars holds. The ID, subject and issuer tests run in that order, each only
            // while the earlier ones matched, and a test whose parameter is empty is skipped.
            if ((Result && Obj is TElPKCS11X509CertificateObject && Pars != null))
            {
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
                if (((buf) != null ? ((System.Array)buf).Length : 0) != 0)
                    Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, buf);
                if (Result)
                {
                    buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
                    if (((buf) != null ? ((System.Array)buf).Length : 0) != 0)
                        Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).Subject, buf);
                    if (Result)
                    {
                        buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Pars, SBCryptoProv.__Global.SB_KEYPROP_ISSUER, SBUtils.__Global.EmptyArray());
                        if (((buf) != null ? ((System.Array)buf).Length : 0) != 0)
                            Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).Issuer, buf);
                    }
                }
            }
            // With an associated object, an object always matches itself. A certificate also
            // matches an associated key or certificate with the same KeyID, and matches any other
            // kind of associated object. Objects that are not certificates, such as data objects,
            // match only themselves.
            if ((Result && AssociatedWithObj != null))
            {
                if ((Obj.Handle == AssociatedWithObj.Handle))
                    Result = true;
                else if ((Obj is TElPKCS11X509CertificateObject))
                {
                    if (((AssociatedWithObj is TElPKCS11PublicKeyObject) || (AssociatedWithObj is TElPKCS11PrivateKeyObject)))
                        Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, (AssociatedWithObj as TElPKCS11KeyObject).KeyID);
                    else if ((AssociatedWithObj is TElPKCS11X509CertificateObject))
                        Result = SBUtils.__Global.CompareContent((Obj as TElPKCS11X509CertificateObject).KeyID, (AssociatedWithObj as TElPKCS11X509CertificateObject).KeyID);
                    else
                        Result = true;
                }
                else
                    Result = false;
            }
            return Result;
        }

        /// <summary>
        /// Called first in most public methods. It throws when Open has not run, or when Close has
        /// run since, and changes nothing.
        /// </summary>
        protected internal void CheckOpened()
        {
            if (!FOpened)
                throw new EElPKCS11CryptoProviderError(88116, "Container not opened");
        }

        /// <summary>
        /// Writes a secret key's raw value to the token as a new object and returns the object's
        /// handle as a string, or null when the session hands back no object. The attribute list is
        /// built with the module's platform settings. It is filled with a generic-secret key type,
        /// the key value, and an optional label and subject. The provider's attributes-prepared
        /// callback then receives the list, and can change it, before the object is created.
        /// </summary>
        protected internal string AddSymmetricKey(TElCustomCryptoKey Key, TElCPParameters Params)
        {
            CheckOpened();
            byte[] buf;
            TElPKCS11AttributeList Attrs;
            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11CryptoProvider Prov;
            TElPKCS11Object Obj = null;

            Prov = FCryptoProvider as TElPKCS11CryptoProvider;
            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            buf = SBUtils.__Global.CloneArray(Key.Value);
            Attrs = new SBPKCS11Base.TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);

            try
            {
                Attrs.Add((uint)SBPKCS11Base.__Global.CKA_KEY_TYPE, (uint)SBPKCS11Base.__Global.CKK_GENERIC_SECRET);
                Attrs.Add((uint)SBPKCS11Base.__Global.CKA_VALUE, buf);

                if (Params != null)
                {
                    // A PKCS#11-specific label takes precedence. The generic label is read only
                    // when the specific one is missing or empty, and no label is added when both
                    // are empty.
                    buf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL);
                    if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0))
                        buf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
                    if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                        Attrs.Add((uint)SBPKCS11Base.__Global.CKA_LABEL, buf);

                    // The subject follows the same order: the PKCS#11-specific value first, then
                    // the generic one, and nothing when both are empty.
                    buf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SUBJECT);
                    if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0))
                        buf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
                    if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                        Attrs.Add((uint)SBPKCS11Base.__Global.CKA_SUBJECT, buf);
                }

                // The callback runs after all attributes are in place and before the object is
                // created, so a handler sees the final list passed to AddObject.
                if (Prov.FOnAttributesPrepared != null)
                    Prov.FOnAttributesPrepared(this, Key, TSBPKCS11CryptoObjectOperation.pcooCreateSecretKey, Attrs,  null);

                // The provider's critical section is held only around object creation and the
                // handle read-back. The finally leaves it even when AddObject throws.
                Prov.EnterCS();
                try
                {
                    Session.AddObject(TSBPKCS11ObjectType.otSecretKey, true, true, true, Attrs, ref Obj);
                    if (Obj != null)
                    {
                        try
                        {
                            // The handle string is computed before the finally releases Obj. The
                            // inner finally and the LeaveCS finally both still run on this return
                            // path.
                            return SBCryptoProvUtils.__Global.GetStringFromInt64((long)Obj.Handle);
                        }
                        finally
                        {
                            Session.ReleaseObject(ref Obj);
                        }
                    }
                }
                finally
                {
                    Prov.LeaveCS();
                }
            }
            finally
            {
                // FreeAndNil takes a ref object, so the list goes through a temporary variable and
                // is cast back afterward.
                object o = Attrs;
                SBUtils.__Global.FreeAndNil(ref o);
                Attrs = (SBPKCS11Base.TElPKCS11AttributeList)o;
            }
            // Reached only when AddObject leaves Obj null. The caller then gets null instead of a
            // handle.
            return null;
        }

        /// <summary>
        /// Stores an existing key pair on the token. The private key's secret is exported and
        /// imported into a fresh provider key, and that import creates the token objects. The new
        /// private and public handles are then read back from the fresh key's properties. PubKey
        /// may be null, because it is used only as the first place to look for domain parameters.
        /// Both handle strings start empty, and each stays empty when the import leaves its handle
        /// at zero.
        /// </summary>
        protected internal void AddPublicKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
        {
            CheckOpened();

            // Both ref strings are emptied before any token work, so a handle the import does not
            // report shows up as empty rather than keeping the caller's old value.
            PubKeyHandle = SBUtils.__Global.StringOfChar('\0', 0);
            PrivKeyHandle = SBUtils.__Global.StringOfChar('\0', 0);

            TElCPParameters KeyPars;
            byte[] buf = null;
            byte[] buf1 = null;
            byte[] buf2 = null;
            byte[] ParamBuf;
            TElCustomCryptoKey NewKey;
            int Len;
            byte[] TempBuf = null;

            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;

            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");

            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            // Only the private key is required, because its secret is the material written to the
            // token.
            if (PrivKey == null)
                throw new EElPKCS11CryptoProviderError(88070, "Invalid key material");

            // KeyPars carries the properties for the import. The finally frees it whether or not
            // the import succeeds.
            KeyPars = new TElCPParameters();
            
            try
            {
                // The objects are requested as persistent and private. A public-key object is
                // requested only when the provider options have CreatePublicKeyObjects set.
                KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
                KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PRIVATE, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
                KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_PUBLIC, SBCryptoProvUtils.__Global.GetBufferFromBool((Prov.Options as TElPKCS11CryptoProviderOptions).CreatePublicKeyObjects));

                if (Params != null)
                {
                    // The ID is chosen in this order: the PKCS#11-specific ID, then the generic
                    // ID, then a generated ID when AutoGenerateKeyIDs is on. All of this sits
                    // inside the Params check, so a null Params gives no ID at all, not even a
                    // generated one.
                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) == 0))
                        ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                        ParamBuf = Prov.GenerateKeyID();
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, ParamBuf);

                    // Label and subject are copied only from their generic properties, and only
                    // when they are non-empty.
                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_LABEL, ParamBuf);

                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, ParamBuf);

                    // The sensitivity setting is passed through unchanged when the caller gives
                    // it, and is not added otherwise.
                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_SENSITIVE, ParamBuf);
                }
                
                // DH keys carry their prime and generator into the import. gkh looks up each value
                // on PubKey first and falls back to PrivKey when PubKey lacks it.
                if (PrivKey.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_DH)
                {
                    buf = SBUtils.__Global.CloneArray(gkh(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_DH_P));
                    buf1 = SBUtils.__Global.CloneArray(gkh(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_DH_G));
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, buf);
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, buf1);
                }
                else if ((PrivKey.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC) ||
                         (PrivKey.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA) ||
                         (PrivKey.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH)
                         )
                {
                    // For the three EC algorithm ids the curve is found the same way, PubKey
                    // first. Other algorithms add no domain properties here.
                    buf = SBUtils.__Global.CloneArray(gkh(PubKey, PrivKey, SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE));
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, buf);
                }
                // The secret is exported in two passes. The first call runs with Len at zero and
                // TempBuf unallocated, the buffer is then sized to the Len that call reports, and
                // the second call fills it. The final SetLength trims the buffer to the length the
                // second call leaves.
                Len = 0;
                PrivKey.ExportSecret(ref TempBuf, 0, ref Len, null);
                SBUtils.__Global.SetLength(ref TempBuf, Len);
                PrivKey.ExportSecret(ref TempBuf, 0, ref Len, null);
                SBUtils.__Global.SetLength(ref TempBuf, Len);
                // The provider creates this temporary key. Importing into it is what creates the
                // token objects, and the finally releases it so that only the token objects
                // remain.
                NewKey = Prov.CreateKey(PrivKey.Algorithm, 0, null);
                try
                {
                    // KeyPars sets the persistence, privacy, ID, label, subject and domain
                    // parameters that the import receives.
                    NewKey.ImportSecret(TempBuf, 0, Len, KeyPars);

                    buf2 = NewKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
                    // A handle of zero is treated as absent and leaves PrivKeyHandle empty. Any
                    // other value is turned into its string form.
                    uint prHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(buf2, 0);
                    if (prHandle != 0)
                        PrivKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long)prHandle);

                    // The public handle is read the same way, and PubKeyHandle stays empty when it
                    // is zero.
                    buf2 = NewKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint pbHandle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(buf2, 0);
                    if (pbHandle != 0)
                        PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long)pbHandle);
                }
                finally
                {
                    Prov.ReleaseKey(ref NewKey);
                }
            }
            finally
            {
                object o = KeyPars;
                SBUtils.__Global.FreeAndNil(ref o);
                KeyPars = (SBCryptoProv.TElCPParameters)o;
                // The buffers, including TempBuf with the exported secret, are released here after
                // both success and failure.
                SBUtils.__Global.ReleaseArrays(ref buf2, ref TempBuf, ref buf, ref buf1);
            }
        }

        /// <summary>
        /// Stores a public key only. The key is exported, imported into a fresh provider key with
        /// the persistent flag set, and the new object's handle is returned as a string, or an
        /// empty string when the import reports no handle. Unlike AddPublicKeyPair, it also copies
        /// DSA domain parameters, reads them only from Key itself, and sets neither the private nor
        /// the create-public property.
        /// </summary>
        protected internal string AddPublicKey(TElCustomCryptoKey Key, TElCPParameters Params)
        {
            CheckOpened();
            TElCPParameters KeyPars;
            byte[] buf1 = null;
            byte[] buf2 = null;
            byte[] buf = null;
            TElCustomCryptoKey NewKey;
            int ExpSize;
            byte[] TempBuf = null;

            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;

            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");

            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            KeyPars = new TElCPParameters();

            try
            {

                // Only persistence is set unconditionally. ID, label and subject follow the same
                // order and the same Params rule as in AddPublicKeyPair.
                KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PERSISTENT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
                if (Params != null)
                {
                    byte[] ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) == 0))
                        ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_ID);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                        ParamBuf = Prov.GenerateKeyID();
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_ID, ParamBuf);

                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_LABEL);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_LABEL, ParamBuf);

                    ParamBuf = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT);
                    if ((((ParamBuf) != null ? ((System.Array)ParamBuf).Length : 0) > 0))
                        KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, ParamBuf);
                }
                // Domain parameters come from the key itself: prime and generator for DH; P, Q and
                // G for DSA; and the curve for the three EC algorithm ids.
                if (Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_DH)
                {
                    buf1 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, null));
                    buf2 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, null));
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_P, buf1);
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DH_G, buf2);
                }
                else if (Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_DSA)
                {
                    buf1 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null));
                    buf2 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null));
                    byte[] buf3 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null));
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, buf1);
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, buf2);
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, buf3);
                }
                else if ((Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_EC) ||
                         (Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDSA) ||
                         (Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_ECDH))
                {
                    buf1 = SBUtils.__Global.CloneArray(Key.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, null));
                    KeyPars.Add(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, buf1);
                }
                // Uses the same two-pass sizing as the secret export in AddPublicKeyPair, here for
                // the public part.
                ExpSize = 0;
                Key.ExportPublic( ref TempBuf, 0, ref ExpSize, null);
                SBUtils.__Global.SetLength(ref TempBuf, ExpSize);
                Key.ExportPublic(ref TempBuf, 0, ref ExpSize, null);
                SBUtils.__Global.SetLength(ref TempBuf, ExpSize);
                NewKey = Prov.CreateKey(Key.Algorithm, 0, null);
                try
                {
                    NewKey.ImportPublic(TempBuf, 0, ExpSize, KeyPars);
                    // The key handle is tried first. When it is zero the public-key handle
                    // property is tried next, and when both are zero the result is an empty
                    // string.
                    buf = NewKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
                    uint Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(buf, 0);
                    if (Handle != 0)
                        return SBCryptoProvUtils.__Global.GetStringFromInt64((long)Handle);
                    else
                    {
                        buf = NewKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
                        Handle = (uint)SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(buf, 0);
                        if (Handle != 0)
                            return SBCryptoProvUtils.__Global.GetStringFromInt64((long)Handle);

                        else return "";
                    }

                }
                finally
                {
                    // The temporary key is released after the handle has been read, including on
                    // each return path above.
                    Prov.ReleaseKey(ref NewKey);
                }
            }
            finally
            {
                object o = KeyPars;
                SBUtils.__Global.FreeAndNil(ref o);
                KeyPars = (SBCryptoProv.TElCPParameters)o;
                SBUtils.__Global.ReleaseArrays(ref TempBuf, ref buf, ref buf1, ref buf2);
            }
        }

        /// <summary>
        /// Generates a secret key on the token through a provider key and returns the generated
        /// object's handle as a string. The ID is chosen before generation and set on the key. The
        /// caller's Params are copied into a new list, so the create-free-object flag added here is
        /// never written into the caller's list.
        /// </summary>
        protected internal string GenerateSymmetricKey(int Algorithm, int Bits, TElCPParameters Params)
        {
            CheckOpened();
            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;

            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            TElCustomCryptoKey Key = Prov.CreateKey(Algorithm, 0, null);
            try
            {
                TElCPParameters Pars;

                // The ID is chosen as the PKCS#11-specific ID, then the generic ID, then a
                // generated ID when AutoGenerateKeyIDs is on. These lookups use
                // GetBufferTypeParameter directly rather than a Params null check, so the
                // generated-ID step is not nested under Params here.
                byte[] buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBUtils.__Global.EmptyArray());
                if (((buf) != null ? ((System.Array)buf).Length : 0) == 0)
                    buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                    buf = (FCryptoProvider as TElPKCS11CryptoProvider).GenerateKeyID();
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, buf);

                Pars = new TElCPParameters();
                try
                {
                    if (Params != null)
                        Params.CopyTo(Pars);
                    // The flag goes only into the copy Pars, which is freed afterward. The
                    // caller's Params stay as they were.
                    Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
                    Key.Generate(Bits, Pars, null, null);
                    // The handle is read from the provider key's FHandle right after Generate. The
                    // outer finally releases the key only after this value has been computed.
                    return SBCryptoProvUtils.__Global.GetStringFromInt64((long)(Key as TElPKCS11CryptoKey).FHandle);

                }
                finally
                {
                    object o = Pars;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Pars = (SBCryptoProv.TElCPParameters)o;
                }

            }
            finally
            {
                Prov.ReleaseKey(ref Key);
            }
        }

        /// <summary>
        /// Generates a key pair on the token in the same way GenerateSymmetricKey generates a
        /// secret key. It reports the private object's handle and, when the pair has a separate
        /// public object, that object's handle too.
        /// </summary>
        protected internal void GeneratePublicKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params)
        {
            CheckOpened();

            // Both ref strings are emptied before generation, so a public handle that is not
            // reported stays empty.
            PubKeyHandle = SBUtils.__Global.StringOfChar('\0', 0);
            PrivKeyHandle = SBUtils.__Global.StringOfChar('\0', 0);

            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11CryptoProvider Prov = FCryptoProvider as TElPKCS11CryptoProvider;

            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            TElCustomCryptoKey Key = Prov.CreateKey(Algorithm, 0, null);

            try
            {
                TElCPParameters Pars;

                byte[] buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_PKCS11_ID, SBUtils.__Global.EmptyArray());
                if (((buf) != null ? ((System.Array)buf).Length : 0) == 0)
                    buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                    buf = (FCryptoProvider as TElPKCS11CryptoProvider).GenerateKeyID();
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ID, buf);

                Pars = new TElCPParameters();
                try
                {
                    if (Params != null)
                        Params.CopyTo(Pars);
                    Pars.Add(SBCryptoProv.__Global.SB_KEYPROP_PKCS11_CREATE_FREE_OBJECT, SBCryptoProvUtils.__Global.GetBufferFromBool(true));
                    Key.Generate(Bits, Pars, null, null);
                    PrivKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long)(Key as TElPKCS11CryptoKey).FHandle);
                    // A public handle that is zero, or equal to the private handle, is not
                    // reported, and PubKeyHandle stays empty in those cases.
                    if (((Key as TElPKCS11CryptoKey).FPubHandle != 0) && ((Key as TElPKCS11CryptoKey).FPubHandle != (Key as TElPKCS11CryptoKey).FHandle))
                        PubKeyHandle = SBCryptoProvUtils.__Global.GetStringFromInt64((long)(Key as TElPKCS11CryptoKey).FPubHandle);
                }
                finally
                {
                    object o = Pars;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Pars = (SBCryptoProv.TElCPParameters)o;
                }
            }
            finally
            {
                Prov.ReleaseKey(ref Key);
            }
        }
        
        /// <summary>
        /// Creates an X.509 certificate object from Size bytes of Data starting at StartIndex and
        /// returns its handle as a string. Label, subject, issuer, serial number and ID are added
        /// only when non-empty, and the ID falls back to a generated one when AutoGenerateKeyIDs is
        /// on. The attributes-prepared callback sees the list before creation. This method does not
        /// check the open state itself; AddObject does that before calling it.
        /// </summary>
        protected internal string CreateCertificateObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
        {
            TElPKCS11AttributeList Attrs;
            byte[] buf;
            TElPKCS11CryptoProvider Prov;
            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11Object Obj = null;

            Prov = FCryptoProvider as TElPKCS11CryptoProvider;
            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            Attrs = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
            try
            {
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_LABEL, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_LABEL, buf);
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_SUBJECT, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_SUBJECT, buf);
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ISSUER, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_ISSUER, buf);
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_SERIAL_NUMBER, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_SERIAL_NUMBER, buf);
                // Only the generic ID property is read here; there is no PKCS#11-specific variant
                // as in the key paths.
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_KEYPROP_ID, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                    buf = Prov.GenerateKeyID();
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_ID, buf);

                // The value attribute is built by CloneArray from the StartIndex and Size range of
                // Data.
                Attrs.Add((uint)(SBPKCS11Base.__Global.CKA_VALUE), SBUtils.__Global.CloneArray(Data, StartIndex, Size));

                if (Prov.FOnAttributesPrepared != null)
                    Prov.FOnAttributesPrepared(this, null, TSBPKCS11CryptoObjectOperation.pcooCreateCertificate, Attrs, null);
                Session.AddObject(TSBPKCS11ObjectType.otX509Certificate, true, false, true, Attrs, ref Obj);
                try
                {
                    // The handle is read inside a try whose finally releases Obj, so the session
                    // object is released after the string has been taken.
                    long Handle = (long)Obj.Handle;
                    return SBCryptoProvUtils.__Global.GetStringFromInt64(Handle);
                }
                finally
                {
                    Session.ReleaseObject(ref Obj);
                }
            }
            finally
            {
                object o = Attrs;
                SBUtils.__Global.FreeAndNil(ref o);
                Attrs = (SBPKCS11Base.TElPKCS11AttributeList)o;
            }
        }

        /// <summary>
        /// Creates a data object from the given byte range and returns its handle as a string. The
        /// object-ID property becomes CKA_OBJECT_ID, with a generated key ID used when it is empty
        /// and AutoGenerateKeyIDs is on. No label or other attribute is added before the callback
        /// runs. Like CreateCertificateObject, it relies on AddObject for the open check.
        /// </summary>
        protected internal string CreateDataObject(byte[] Data, int StartIndex, int Size, TElCPParameters Params)
        {
            TElPKCS11AttributeList Attrs;
            byte[] buf;
            TElPKCS11CryptoProvider Prov;
            TElPKCS11Module Module;
            TElPKCS11SessionInfo Session;
            TElPKCS11Object Obj = null;

            Prov = FCryptoProvider as TElPKCS11CryptoProvider;
            Module = Prov.FModule;
            if (Module == null)
                throw new EElPKCS11CryptoProviderError(88105, "PKCS#11 module not found");
            Session = Module.GetSessionByHandle(Prov.FSessionHandle);
            if (Session == null)
                throw new EElPKCS11CryptoProviderError(88104, "PKCS#11 session not found");

            Attrs = new TElPKCS11AttributeList(Module.PlatformAlignment, Module.PlatformPointerSize, Module.PlatformLongIntSize, Module.AnsiCPaddingMode);
            try
            {
                buf = SBCryptoProvUtils.__Global.GetBufferTypeParameter(Params, SBCryptoProv.__Global.SB_OBJPROP_ID, SBUtils.__Global.EmptyArray());
                if ((((buf) != null ? ((System.Array)buf).Length : 0) == 0) && (Prov.Options.AutoGenerateKeyIDs))
                    buf = Prov.GenerateKeyID();
                if ((((buf) != null ? ((System.Array)buf).Length : 0) > 0))
                    Attrs.Add((uint)SBPKCS11Base.__Global.CKA_OBJECT_ID, buf);

                Attrs.Add((uint)SBPKCS11Base.__Global.CKA_VALUE, SBUtils.__Global.CloneArray(Data, StartIndex, Size));

                if (Prov.FOnAttributesPrepared != null)
                    Prov.FOnAttributesPrepared(this, null, TSBPKCS11CryptoObjectOperation.pcooCreateData, Attrs, null);
                // Uses the same creation call as for certificates, with the data object type
                // instead.
                Session.AddObject(TSBPKCS11ObjectType.otData, true, false, true, Attrs, ref Obj);
                try
                {
                    long Handle = (long)Obj.Handle;
                    return SBCryptoProvUtils.__Global.GetStringFromInt64(Handle);
                }
                finally
                {
                    Session.ReleaseObject(ref Obj);
                }
            }
            finally
            {
                object o = Attrs;
                SBUtils.__Global.FreeAndNil(ref o);
                Attrs = (SBPKCS11Base.TElPKCS11AttributeList)o;
            }
        }

        #region overrides

        /// <summary>
        /// Returns true for the same two modes Open accepts, so a caller can test a mode before
        /// opening instead of catching the access-mode error.
        /// </summary>
        public override bool SupportsAccessMode(TSBKeyContainerAccessMode Mode)
        {
            bool result;
            switch (Mode)
            {
                case TSBKeyContainerAccessMode.kcamDefault:
                case TSBKeyContainerAccessMode.kcamInstant:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// A new container starts closed and writable, and Open must run before most methods work.
        /// The lock object lives as long as the container does.
        /// </summary>
        public TElPKCS11CryptoKeyContainer(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
        {
            FOpened = false;
            FReadOnly = false;
            FLock = new SBSharedResource.TElSharedResource();
        }

        public override void Destroy()
        {
            // FLock is freed before base.Destroy runs. It goes through a temporary variable
            // because FreeAndNil takes a ref object.
            object o = FLock;
            SBUtils.__Global.FreeAndNil(ref o);
            FLock = (SBSharedResource.TElSharedResource)o;
            base.Destroy();
        }

        /// <summary>
        /// Accepts only PKCS#11 keys whose container link points at this instance, and throws for
        /// any other key. The link is cleared before the provider releases the key, so the key no
        /// longer refers back to this container.
        /// </summary>
        public override void ReleaseKey(ref TElCustomCryptoKey Key)
        {
            CheckOpened();

            if ((Key is TElPKCS11CryptoKey) && ((Key as TElPKCS11CryptoKey).FKeyContainer == this))
            {
                (Key as TElPKCS11CryptoKey).FKeyContainer = null;
                FCryptoProvider.ReleaseKey(ref Key);
            }
            else
                throw new EElPKCS11CryptoProviderError(88118, "Key does not originate from this key container object");
        }

        /// <summary>
        /// Chooses a path by algorithm. Symmetric keys go to AddSymmetricKey, which returns a
        /// handle or null. Public-key algorithms go to AddPublicKey, which returns a handle or an
        /// empty string. Any other algorithm throws.
        /// </summary>
        public override string AddKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
        {
            CheckOpened();

            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Key.Algorithm))
                return AddSymmetricKey(Key, Params);
            else if (SBConstants.__Global.IsPublicKeyAlgorithm(Key.Algorithm))
                return AddPublicKey(Key, Params);
            else
                throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
        }

        /// <summary>
        /// Checks the open state and hands all the work, including the ref handle strings, to
        /// AddPublicKeyPair.
        /// </summary>
        public override void AddKeyPair(TElCustomCryptoKey PubKey, TElCustomCryptoKey PrivKey, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
        {
            CheckOpened();
            AddPublicKeyPair(PubKey, PrivKey, ref PubKeyHandle, ref PrivKeyHandle, Params);
        }

        /// <summary>
        /// Only symmetric algorithms can be generated here. Key pairs go through GenerateKeyPair.
        /// </summary>
        public override string GenerateKey(int Algorithm, int Bits, TElCPParameters Params = null)
        {
            CheckOpened();

            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
                return GenerateSymmetricKey(Algorithm, Bits, Params);
            else throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
        }

        /// <summary>
        /// Only public-key algorithms pass. The handles come back through the ref strings set by
        /// GeneratePublicKeyPair.
        /// </summary>
        public override void GenerateKeyPair(int Algorithm, int Bits, ref string PubKeyHandle, ref string PrivKeyHandle, TElCPParameters Params = null)
        {
            CheckOpened();
            if (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm))
                GeneratePublicKeyPair(Algorithm, Bits, ref PubKeyHandle, ref PrivKeyHandle, Params);
            else
                throw new EElPKCS11CryptoProviderError(88103, "Wrong key type");
        }

        /// <summary>
        /// Deletion is left entirely to the provider, and Params is not used.
        /// </summary>
        public override void RemoveKey(TElCustomCryptoKey Key, TElCPParameters Params = null)
        {
            CheckOpened();

            FCryptoProvider.DeleteKey(ref Key);
        }

        /// <summary>
        /// Looks up the key by its handle string with AcquireKey, then has the provider delete it.
        /// </summary>
        public override void RemoveKey(string Handle, TElCPParameters Params = null)
        {
            CheckOpened();
            TElCustomCryptoKey Key = AcquireKey(Handle, null);
            try
            {
                FCryptoProvider.DeleteKey(ref Key);
            }
            finally
            {

            }
        }

        /// <summary>
        /// StartIndex 0 and MaxCount -1 list every matching key. Paging is explained at
        /// ConditionallyListObjects.
        /// </summary>
        public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, TElCPParameters Params = null)
        {
            int Result = ListKeys(HandleList, AssociatedWithHandle, 0, -1, Params);
            return Result;
        }

        /// <summary>
        /// Lists key objects with KeyObjectConditionFunc. The object type must be an empty array,
        /// because that filter rejects every object when a type is given. The open check happens
        /// inside ConditionallyListObjects.
        /// </summary>
        public override int ListKeys(SBStringList.TElStringList HandleList, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
        {
            int Result = ConditionallyListObjects(HandleList, SBUtils.__Global.EmptyArray(), AssociatedWithHandle, StartIndex, MaxCount, KeyObjectConditionFunc, Params);
            return Result;
        }

        /// <summary>
        /// Removes every key the listing returns, one at a time. Each acquire and remove runs
        /// inside its own catch-all, so a key that fails to load or delete is skipped and the rest
        /// are still processed. The method does not report which keys failed.
        /// </summary>
        public override void ClearKeys()
        {
            CheckOpened();

            SBStringList.TElStringList Keys = new SBStringList.TElStringList();
            try
            {
                // The full handle list is taken before anything is deleted, so removing keys does
                // not disturb the loop.
                ListKeys(Keys, "", null);
                TElCustomCryptoKey Key;
                for (int i = 0, loopTo = Keys.Count - 1; i <= loopTo; i++)
                {
                    try
                    {
                        Key = AcquireKey(Keys[i], null);
                        try
                        {
                            if (Key != null)
                            {
                                RemoveKey(Key);
                            }
                        }
                        finally
                        {
                        }
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }
            finally
            {
                object o = Keys;
                SBUtils.__Global.FreeAndNil(ref o);
                Keys = (SBStringList.TElStringList)o;
            }
        }

        /// <summary>
        /// Accepts only PKCS#11 objects acquired through this container, and throws for any other
        /// object. The container link is cleared before the provider releases the object.
        /// </summary>
        public override void ReleaseObject(ref TElCustomCryptoObject Obj)
        {
            CheckOpened();

            if ((Obj is TElPKCS11CryptoObject) && ((Obj as TElPKCS11CryptoObject).KeyContainer == this))
            {
                (Obj as TElPKCS11CryptoObject).SetKeyContainer(null);
                FCryptoProvider.ReleaseObject(ref Obj);
            }
            else
                throw new EElPKCS11CryptoProviderError(88121, "Object was not acquired from this container");
        }

        /// <summary>
        /// Serializes the object into a memory stream through GetData, then stores the stream's
        /// contents under the object's own type. The stream is freed afterward, whether or not the
        /// add succeeded.
        /// </summary>
        public override string AddObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
        {
            string Result;
            System.IO.MemoryStream MemStream;

            CheckOpened();

            MemStream = new System.IO.MemoryStream();
            try
            {
                Obj.GetData(MemStream);
                // Rewinding is needed because the stream overload reads from the current position
                // and counts only the bytes after it.
                MemStream.Position = 0;
                Result = AddObject(Obj.ObjectType, MemStream, MemStream.Length, Params);
            }
            finally
            {
                object o = MemStream;
                SBUtils.__Global.FreeAndNil(ref o);
                MemStream = (System.IO.MemoryStream)o;
            }
            return Result;
        }

        /// <summary>
        /// Creates an object of the given type with an empty value.
        /// </summary>
        public override string AddObject(byte[] ObjectType, TElCPParameters Params = null)
        {
            string Result;
            CheckOpened();
            Result = AddObject(ObjectType, SBUtils.__Global.EmptyArray(), 0, 0, Params);
            return Result;
        }

        /// <summary>
        /// Only certificate and data types are accepted, matched by byte content, and the chosen
        /// creator takes Size bytes from StartIndex. Any other type throws.
        /// </summary>
        public override string AddObject(byte[] ObjectType, byte[] Data, int StartIndex, int Size, TElCPParameters Params = null)
        {
            CheckOpened();
            string res;
            if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE))
                res = CreateCertificateObject(Data, StartIndex, Size, Params);
            else if (SBUtils.__Global.CompareContent(ObjectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA))
                res = CreateDataObject(Data, StartIndex, Size, Params);
            else
                throw new EElPKCS11CryptoProviderError(88123, "Unsupported object type");
            return res;
        }

        /// <summary>
        /// Reads up to Count bytes from the current stream position and stores them as an object of
        /// ObjectType. A negative Count means the rest of the stream; otherwise Count is capped at
        /// what remains. For example, with Length 100, Position 40 and Count 80, Count becomes 60.
        /// </summary>
        public override string AddObject(byte[] ObjectType, System.IO.Stream Stream, long Count, TElCPParameters Params = null)
        {
            byte[] Data = null;
            if (Count < 0)
                Count = Stream.Length - Stream.Position;
            else
                Count = SBUtils.__Global.Min(Stream.Length - Stream.Position, Count);

            // The count is cast to int to size the buffer.
            SBUtils.__Global.SetLength(ref Data, (int)Count);

            try
            {
                // Reads until the buffer is full or the stream ends, and stores only the bytes
                // actually read.
                int Done = SBStreams.__Global.StreamRead(Stream, ref Data, 0, ((Data) != null ? ((System.Array)Data).Length : 0));
                // Done is passed on instead of the buffer length, so a short read stores only the
                // bytes actually received.
                return AddObject(ObjectType, Data, 0, Done, Params);
            }
            finally
            {
                // The temporary buffer is released after the object has been created, or after
                // creation has failed.
                SBUtils.__Global.ReleaseArray(ref Data);
            }
        }

        /// <summary>
        /// Looks up the object by its handle string with AcquireObject, then has the provider
        /// delete it.
        /// </summary>
        public override void RemoveObject(string Handle, TElCPParameters Params = null)
        {
            CheckOpened();
            TElCustomCryptoObject Obj = AcquireObject(Handle, null);
            try
            {
                FCryptoProvider.DeleteObject(ref Obj);
            }
            finally
            {

            }
        }

        /// <summary>
        /// Deletion is left entirely to the provider, and Params is not used.
        /// </summary>
        public override void RemoveObject(TElCustomCryptoObject Obj, TElCPParameters Params = null)
        {
            CheckOpened();
            FCryptoProvider.DeleteObject(ref Obj);
        }

        /// <summary>
        /// StartIndex 0 and MaxCount -1 list every matching object of the given type.
        /// </summary>
        public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, TElCPParameters Params = null)
        {
            int Result = ListObjects(HandleList, ObjectType, AssociatedWithHandle, 0, -1, Params);
            return Result;
        }

        /// <summary>
        /// Lists objects that are not keys, using NonKeyObjectConditionFunc. An empty ObjectType
        /// lists every such object, and the association handle narrows the list as that filter
        /// describes.
        /// </summary>
        public override int ListObjects(SBStringList.TElStringList HandleList, byte[] ObjectType, string AssociatedWithHandle, int StartIndex, int MaxCount, TElCPParameters Params = null)
        {
            int Result = ConditionallyListObjects(HandleList, ObjectType, AssociatedWithHandle, StartIndex, MaxCount, NonKeyObjectConditionFunc, Params);
            return Result;
        }

        /// <summary>
        /// Works like ClearKeys, but for objects that are not keys. All handles are listed first
        /// with no type filter, then each one is acquired and removed, and failures are skipped
        /// without notice.
        /// </summary>
        public override void ClearObjects()
        {
            CheckOpened();
            SBStringList.TElStringList Objs = new SBStringList.TElStringList();
            try
            {
                ListObjects(Objs, SBUtils.__Global.EmptyArray(), "", null);
                TElCustomCryptoObject Obj;
                for (int i = 0, loopTo = Objs.Count - 1; i <= loopTo; i++)
                {
                    try
                    {
                        Obj = AcquireObject(Objs[i], null);
                        try
                        {
                            if (Obj != null)
                            {
                                RemoveObject(Obj);
                            }
                        }
                        finally
                        {
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
            finally
            {
                object o = Objs;
                SBUtils.__Global.FreeAndNil(ref o);
                Objs = (SBStringList.TElStringList)o;
            }
        }

        public override TElCustomCryptoKeyContainer Clone(TElCPParameters Params = null)
        {
            // Containers of this type cannot be copied; every call throws.
            throw new EElPKCS11CryptoProviderError(88122, "Cannot clone this container");
        }

        /// <summary>
        /// Waits for write access on FLock, and each call must be matched by Unlock, which calls
        /// Done. The open check runs first, so Unlock must come before Close; otherwise Unlock
        /// throws before Done is reached.
        /// </summary>
        public override void Lock()
        {
            CheckOpened();
            FLock.WaitToWrite();
        }

        public override void Unlock()
        {
            CheckOpened();
            // Done releases the access taken by Lock.
            FLock.Done();
        }

        public override void Update(TElCPParameters Params = null)
        {
            // Nothing is held back in this class, because each add and generate method creates its
            // object through the session right away. Update therefore has nothing to do.
            return;
        }

        public override void Commit(TElCPParameters Params = null)
        {
            // Commit has nothing to write, for the same reason as Update.
            return; 
        }

        public override void Persistentiate(TElCPParameters Params = null)
        {
            // Objects written by the add paths already carry the persistent flag, so there is
            // nothing to make persistent here.
            return;
        }

        public override byte[] GetContainerProp(byte[] PropID, byte[] Default = null)
        {
            // Container properties are not stored. The caller's default is returned for every ID.
            return Default;
        }

        /// <summary>
        /// The value is discarded, so a later GetContainerProp still returns the caller's default.
        /// </summary>
        public override void SetContainerProp(byte[] PropID, byte[] Value)
        {
            // do nothing
        }

        public override byte[] GetContainerAttribute(byte[] AttrID, ref bool Protected, byte[] Default = null)
        {
            // Attributes are not stored either. Protected is always reported false and the default
            // is returned.
            Protected = false;
            return Default;
        }

        /// <summary>
        /// The attribute and its protection flag are discarded.
        /// </summary>
        public override void SetContainerAttribute(byte[] AttrID, byte[] AttrValue, bool Protected)
        {
        }

        public override TElCustomCryptoKeyContainer.MetaClass GetMetaClass()
        {
            // Returns the shared metaclass object, which builds containers of this type.
            return TElPKCS11CryptoKeyContainer.MetaClass.Instance;
        }

        /// <summary>
        /// Returns the PropID value from Key1, or from Key2 when Key1 is null or its value is null
        /// or empty. For example, when the public key lacks the EC curve, the private key's curve
        /// is used. Either key may be null, and when both are, the initial empty array is returned.
        /// </summary>
        private static byte[] gkh(TElCustomCryptoKey Key1, TElCustomCryptoKey Key2, byte[] PropID)
        {
            byte[] Result = SBUtils.__Global.EmptyArray();
            if (Key1 != null)
                Result = Key1.GetKeyProp(PropID, null);
            if ((((Result) != null ? ((System.Array)Result).Length : 0) == 0) && (Key2 != null))
                Result = Key2.GetKeyProp(PropID, null);
            return Result;
        }

        public class MetaClass : TElCustomCryptoKeyContainer.MetaClass
        {
            /// <summary>
            /// The static constructor creates this once. The constructor is protected, so outside
            /// code reaches the type only through this instance.
            /// </summary>
            public static readonly MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public override System.Type ActualType()
            {
                return typeof(TElPKCS11CryptoKeyContainer);
            }

            /// <summary>
            /// Returns a new, closed container, which the caller must Open before use.
            /// </summary>
            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElPKCS11CryptoKeyContainer(CryptoProvider);
            }
        }
        #endregion
    }
}
