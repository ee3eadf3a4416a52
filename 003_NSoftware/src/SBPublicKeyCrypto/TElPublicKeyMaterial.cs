/*
 * Holds one provider-owned crypto key and exposes its settings as properties, such as a
 * certificate context, PINs, and PKCS#11 and CNG handles, each encoded into a key property buffer.
 * Stream and array load and save overloads funnel into buffer methods, which this class only
 * throws from, and Save and Load pick the secret or the public form. Keys are generated either
 * inline through Generate or on a worker thread. BeginGenerate starts the worker,
 * OnThreadTerminate records its outcome and EndGenerate polls for that outcome, with FBusy
 * blocking overlapping work. A nested singleton metaclass acts as a factory and reports the
 * provider's maximum public key size.
 */
#nullable enable

using System;
using SBAlgorithmIdentifier;
using static SBBaseClasses.__Global;
using static SBConstants.__Global;
using SBCryptoProv;
using static SBCryptoProv.__Global;
using static SBCryptoProvManager.__Global;
using static SBCryptoProvUtils.__Global;
using SBCustomCrypto;
using SBPublicKeyCrypto;
using static SBStrUtils.__Global;
using SBThreading;
using static SBThreading.__Global;
using SBTypes;
using static SBUtils.__Global;
using System.IO;

namespace SBPublicKeyCrypto
{
[PopulateAsyncMethods(true)]
public partial class TElPublicKeyMaterial : TElKeyMaterial
{
    
    /// <summary>
    /// Set by BeginGenerate and cleared by EndGenerate or CancelAsyncOperation. While it is set,
    /// BeginGenerate and the Prepare methods throw, Generate does nothing and the handler setter
    /// ignores changes.
    /// </summary>
    protected internal bool FBusy;
    
    protected internal TElCustomCryptoProviderManager? FProviderManager;
    
    protected internal TSBKeyStoreFormat FStoreFormat;
    
    /// <summary>
    /// OnThreadTerminate writes this after the success and error fields, so a poller that sees it
    /// true reads a complete result.
    /// </summary>
    protected internal bool FAsyncOperationFinished;
    
    protected internal bool FAsyncOperationSucceeded;
    
    protected internal string? FAsyncOperationError;
    
    protected internal TSBAsyncOperationFinishedEvent? FOnAsyncOperationFinished;
    
    protected internal TElThread? FWorkingThread;
    
    /// <summary>
    /// Skips leading tab, LF, CR and space bytes, then checks that the dash marker starts at the
    /// first other byte. Input that is all whitespace leaves i at Start + Size and returns false.
    /// Because the length test is strict, at least one byte must follow the marker, so a buffer
    /// holding only whitespace and the marker also returns false.
    /// </summary>
    protected internal bool IsPEM(byte[] Buffer, int Start, int Size)
    {
        var i = Start;
        while (i < Start + Size && ((Buffer[i] == 9) || (Buffer[i] == 10) || (Buffer[i] == 13) || (Buffer[i] == 32)))
            i++;
        
        return (i + ConstLength(FiveDashesByteArray) < Start + Size) && CompareMem(FiveDashesByteArray, 0, Buffer, i, ConstLength(FiveDashesByteArray));
    }
    
    /// <summary>
    /// Generate calls this. The base class has no algorithm and throws.
    /// </summary>
    protected internal virtual void InternalGenerate(int Bits)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// Runs when the worker thread ends: copies its result and error, sets the finished flag so a
    /// waiter in EndGenerate or CancelAsyncOperation sees the result fields already filled, then
    /// notifies the handler, which may call EndGenerate.
    /// </summary>
    protected internal void OnThreadTerminate(object Sender)
    {
        FAsyncOperationSucceeded = (FWorkingThread as TElPublicKeyMaterialWorkingThread)!.Success;
        FAsyncOperationError = (FWorkingThread as TElPublicKeyMaterialWorkingThread)!.ErrorMessage;
        FWorkingThread = null;
        FAsyncOperationFinished = true;
        if (FOnAsyncOperationFinished != null)
            FOnAsyncOperationFinished(this, FAsyncOperationSucceeded);
    }
    
    /// <summary>
    /// Each accessor below reads or writes one property of the assigned key, so a key must be
    /// assigned before any of them is used.
    /// </summary>
    protected internal IntPtr GetCertHandle()
    {
        var result = SBCryptoProvUtils.__Global.GetPointerFromBuffer(
            FCryptoKey!.GetKeyProp(SB_KEYPROP_WIN32_CERTCONTEXT, EmptyArray()));
        
        return result;
    }
    
    protected internal void SetCertHandle(IntPtr Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_WIN32_CERTCONTEXT, SBCryptoProvUtils.__Global.GetBufferFromPointer(Value));
    }
    
    /// <summary>
    /// PINs are stored as UTF-8 bytes and decoded back to a string when read.
    /// </summary>
    protected internal string GetKeyExchangePIN()
    {
        var result = UTF8ToStr(FCryptoKey!.GetKeyProp(SB_KEYPROP_WIN32_KEYEXCHANGEPIN, EmptyArray()));
        return result;
    }
    
    protected internal void SetKeyExchangePIN(string Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_WIN32_KEYEXCHANGEPIN, StrToUTF8(Value));
    }
    
    protected internal string GetSignaturePIN()
    {
        var result = UTF8ToStr(FCryptoKey!.GetKeyProp(SB_KEYPROP_WIN32_SIGNATUREPIN, EmptyArray()));
        return result;
    }
    
    protected internal void SetSignaturePIN(string Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_WIN32_SIGNATUREPIN, StrToUTF8(Value));
    }
    
    /// <summary>
    /// The PKCS#11 handles are stored as 64-bit values, and the cast to uint keeps only the low 32
    /// bits on read.
    /// </summary>
    protected internal uint GetKeyHandle()
    {
        var result = (uint) GetInt64PropFromBuffer(FCryptoKey!.GetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, EmptyArray()), 0);
        return result;
    }
    
    protected internal void SetKeyHandle(uint Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_PKCS11_KEY_HANDLE, GetBufferFromInt64(Value));
    }
    
    protected internal uint GetPublicKeyHandle()
    {
        var result = (uint) GetInt64PropFromBuffer(FCryptoKey!.GetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, EmptyArray()), 0);
        return result;
    }
    
    protected internal void SetPublicKeyHandle(uint Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_PKCS11_PUBKEY_HANDLE, GetBufferFromInt64(Value));
    }
    
    protected internal uint GetSessionHandle()
    {
        var result = (uint) GetInt64PropFromBuffer(FCryptoKey!.GetKeyProp(SB_KEYPROP_PKCS11_SESSION_HANDLE, EmptyArray()), 0);
        return result;
    }
    
    protected internal void SetSessionHandle(uint Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_PKCS11_SESSION_HANDLE, GetBufferFromInt64(Value));
    }
    
    /// <summary>
    /// Reads back the same 64-bit encoding that the setter writes.
    /// </summary>
    protected internal IntPtr GetCNGKeyHandle()
    {
        var result = (IntPtr) GetInt64PropFromBuffer(FCryptoKey!.GetKeyProp(SB_KEYPROP_WIN32_CNG_KEY_HANDLE, EmptyArray()), 0);
        return result;
    }
    
    protected internal void SetCNGKeyHandle(IntPtr Value)
    {
        // The handle is widened to 64 bits before storing, so its full value is kept.
        FCryptoKey!.SetKeyProp(SB_KEYPROP_WIN32_CNG_KEY_HANDLE, GetBufferFromInt64((long) Value));
    }
    
    protected internal IntPtr GetCNGProvHandle()
    {
        var result = (IntPtr) GetInt64PropFromBuffer(FCryptoKey!.GetKeyProp(SB_KEYPROP_WIN32_CNG_PROV_HANDLE, EmptyArray()), 0);
        return result;
    }
    
    protected internal void SetCNGProvHandle(IntPtr Value)
    {
        FCryptoKey!.SetKeyProp(SB_KEYPROP_WIN32_CNG_PROV_HANDLE, GetBufferFromInt64((long) Value));
    }
    
    /// <summary>
    /// The base class always reports the key material as not valid.
    /// </summary>
    protected internal override bool GetValid()
    {
        var result = false;
        return result;
    }
    
    /// <summary>
    /// With no key assigned, this getter and the next two return false instead of failing.
    /// </summary>
    protected internal bool GetIsPublicKey()
    {
        bool result;
        if (FCryptoKey != null)
            result = FCryptoKey.IsPublic;
        else 
            result = false;
        
        return result;
    }
    
    protected internal bool GetIsSecretKey()
    {
        bool result;
        if (FCryptoKey != null)
            result = FCryptoKey.IsSecret;
        else 
            result = false;
        
        return result;
    }
    
    protected internal override bool GetExportable()
    {
        bool result;
        if (FCryptoKey != null)
            result = FCryptoKey.IsExportable;
        else 
            result = false;
        
        return result;
    }
    
    /// <summary>
    /// Changes are ignored while an async generation runs, so the handler that OnThreadTerminate
    /// calls stays fixed. The OnAsyncOperationFinished event accessors do not check FBusy.
    /// </summary>
    protected internal void SetOnAsyncOperationFinished(TSBAsyncOperationFinishedEvent Value)
    {
        if (FBusy)
            return;
        
        FOnAsyncOperationFinished = Value;
    }
    
    /// <summary>
    /// The local flag covers thread-based generation. Otherwise the key's own state is asked, and
    /// that needs a key to be assigned.
    /// </summary>
    protected internal virtual bool GetAsyncOperationFinished()
    {
        var result = FAsyncOperationFinished;
        if (!result)
            result = FCryptoKey!.AsyncOperationFinished();
        
        return result;
    }
    
    public bool PublicKey
    { 
        get => GetIsPublicKey();
    }
    
    public bool SecretKey
    { 
        get => GetIsSecretKey();
    }
    
    public IntPtr CertHandle
    { 
        get => GetCertHandle();
        set => SetCertHandle(value);
    }
    
    public string KeyExchangePIN
    { 
        get => GetKeyExchangePIN();
        set => SetKeyExchangePIN(value);
    }
    
    public string SignaturePIN
    { 
        get => GetSignaturePIN();
        set => SetSignaturePIN(value);
    }
    
    public uint KeyHandle
    { 
        get => GetKeyHandle();
        set => SetKeyHandle(value);
    }
    
    public uint PublicKeyHandle
    { 
        get => GetPublicKeyHandle();
        set => SetPublicKeyHandle(value);
    }
    
    public uint SessionHandle
    { 
        get => GetSessionHandle();
        set => SetSessionHandle(value);
    }
    
    public IntPtr CNGKeyHandle
    { 
        get => GetCNGKeyHandle();
        set => SetCNGKeyHandle(value);
    }
    
    public IntPtr CNGProvHandle
    { 
        get => GetCNGProvHandle();
        set => SetCNGProvHandle(value);
    }
    
    public bool Busy
    { 
        get => FBusy;
    }
    
    public TSBKeyStoreFormat StoreFormat
    { 
        get => FStoreFormat;
        set => FStoreFormat = value;
    }
    
    public bool AsyncOperationFinished
    { 
        get => GetAsyncOperationFinished();
    }
    
    /// <summary>
    /// Handlers are combined into the same delegate field that the setter replaces outright.
    /// </summary>
    public event TSBAsyncOperationFinishedEvent? OnAsyncOperationFinished
    {
        add => FOnAsyncOperationFinished = Delegate.Combine((Delegate?) FOnAsyncOperationFinished, (Delegate?) value) as TSBAsyncOperationFinishedEvent;
        remove => FOnAsyncOperationFinished = Delegate.Remove((Delegate?) FOnAsyncOperationFinished, (Delegate?) value) as TSBAsyncOperationFinishedEvent;
    }
    
    public TElPublicKeyMaterial() : this((TElCustomCryptoProvider?)null)
    {
    }

    /// <summary>
    /// A null provider is replaced by the default manager's default provider. No key exists until
    /// one is generated, loaded or assigned.
    /// </summary>
    public TElPublicKeyMaterial(TElCustomCryptoProvider? Prov)
    {
        if (Prov == null)
            Prov = DefaultCryptoProviderManager().DefaultCryptoProvider;
        
        FProvider = Prov;
        FCryptoKey = null;
        FBusy = false;
        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FOnAsyncOperationFinished = null;
        FAsyncOperationError = "";
        FWorkingThread = null;
        FStoreFormat = TSBKeyStoreFormat.ksfRaw;
    }
    
    /// <summary>
    /// The manager is defaulted only when Prov is null. If a provider is given with a null manager,
    /// FProviderManager stays null.
    /// </summary>
    public TElPublicKeyMaterial(TElCustomCryptoProviderManager? Manager, TElCustomCryptoProvider? Prov)
    {
        if (Prov == null)
        {
            if (Manager == null)
                Manager = DefaultCryptoProviderManager();
            
            Prov = Manager.DefaultCryptoProvider;
        }
        
        FProvider = Prov;
        FProviderManager = Manager;
        FCryptoKey = null;
        FBusy = false;
        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FOnAsyncOperationFinished = null;
        FAsyncOperationError = "";
        FWorkingThread = null;
        FStoreFormat = TSBKeyStoreFormat.ksfRaw;
    }
    
    /// <summary>
    /// The key is handed back to the provider that owns it before the references are dropped.
    /// </summary>
    public override void Destroy()
    {
        if (FCryptoKey != null)
            FProvider!.ReleaseKey(ref FCryptoKey);
        
        FProvider = null;
        FProviderManager = null;
        FWorkingThread = null;
        base.Destroy();
    }
    
    /// <summary>
    /// Goes through the base metaclass singleton, which reads the provider's options.
    /// </summary>
    public static int GetMaxPublicKeySize(TElCustomCryptoProvider? Prov)
    {
        return MetaClass.Instance.GetMaxPublicKeySize(Prov);
    }
    
    /// <summary>
    /// Releases the old key first. It then clones the given key through that key's own provider,
    /// which becomes this object's provider, and the caller keeps ownership of Key.
    /// </summary>
    public override void AssignCryptoKey(TElCustomCryptoKey Key)
    {
        if (FProvider != null && FCryptoKey != null)
            FProvider.ReleaseKey(ref FCryptoKey);
        
        FCryptoKey = Key.CryptoProvider!.CloneKey(Key);
        FProvider = Key.CryptoProvider;
    }
    
    /// <summary>
    /// Unlike BeginGenerate, a call made during an async generation is silently ignored instead of
    /// throwing.
    /// </summary>
    public override void Generate(int Bits)
    {
        if (FBusy)
            return;
        
        InternalGenerate(Bits);
    }
    
    public virtual void LoadPublic(byte[] Buffer, int Index, int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// A Count of 0 means the rest of the stream from its current position, so a 100-byte stream at
    /// position 40 yields a 60-byte buffer. Stream.Read may return fewer bytes than asked, and only
    /// the bytes actually read are parsed.
    /// </summary>
    public void LoadPublic(Stream Stream, int Count = 0)
    {
        byte[]? buf = null;
        if (Count == 0)
            Count = (int) (Stream.Length - Stream.Position);
        
        try
        {
            SetLength(ref buf, Count);
            Count = Stream.Read(buf, 0, Count);
            LoadPublic(buf, 0, Count);
        }
        finally
        {
            ReleaseArray(ref buf);
        }
    }
    
    public virtual void LoadSecret(byte[] Buffer, int Index, int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// Same sizing and short-read handling as the LoadPublic stream overload.
    /// </summary>
    public void LoadSecret(Stream Stream, int Count = 0)
    {
        byte[]? buf = null;
        if (Count == 0)
            Count = (int) (Stream.Length - Stream.Position);
        
        try
        {
            SetLength(ref buf, Count);
            Count = Stream.Read(buf, 0, Count);
            LoadSecret(buf, 0, Count);
        }
        finally
        {
            ReleaseArray(ref buf, true);
        }
    }
    
    public virtual void SavePublic(ref byte[] Buffer, int Index, ref int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// Works in two passes. The first call passes an empty buffer and size 0 so the buffer method
    /// can report the needed size in sz. The buffer is then sized to that, the second call fills
    /// it, and the result is trimmed to the size the second call reports.
    /// </summary>
    public byte[] SavePublic()
    {
        var sz = 0;
        byte[] result = null!;
        SavePublic(ref result, 0, ref sz);
        SetLength(ref result, sz);
        SavePublic(ref result, 0, ref sz);
        SetLength(ref result, sz);
        return result;
    }
    
    /// <summary>
    /// Uses the same two-pass sizing as the array overload, but writes only the first sz bytes and
    /// releases the buffer afterwards.
    /// </summary>
    public virtual void SavePublic(Stream Stream)
    {
        byte[] buf = null!;
        var sz = 0;
        
        SavePublic(ref buf, 0, ref sz);
        SetLength(ref buf, sz);
        SavePublic(ref buf, 0, ref sz);
        Stream.Write(buf, 0, sz);
        ReleaseArray(ref buf);
    }
    
    public virtual void SaveSecret(ref byte[] Buffer, int Index, ref int Size)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// Mirrors SavePublic's two-pass sizing for the private part.
    /// </summary>
    public byte[] SaveSecret()
    {
        var sz = 0;
        byte[] result = null!;
        SaveSecret(ref result, 0, ref sz);
        SetLength(ref result, sz);
        SaveSecret(ref result, 0, ref sz);
        SetLength(ref result, sz);
        return result;
    }
    
    public virtual void SaveSecret(Stream Stream)
    {
        byte[] buf = null!;
        var sz = 0;
        
        SaveSecret(ref buf, 0, ref sz);
        SetLength(ref buf, sz);
        SaveSecret(ref buf, 0, ref sz);
        Stream.Write(buf, 0, sz);
        ReleaseArray(ref buf, true);
    }
    
    public virtual void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public virtual void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    /// <summary>
    /// A key that holds a secret part is saved in its secret form; otherwise only the public part
    /// is written.
    /// </summary>
    public override void Save(Stream Stream)
    {
        if (SecretKey)
            SaveSecret(Stream);
        else 
            SavePublic(Stream);
    }
    
    /// <summary>
    /// Tries the secret form first. If that throws, it rewinds to the saved position and reads the
    /// public form, so the stream must be seekable. An exception accepted by the default handler is
    /// rethrown instead of falling back.
    /// </summary>
    public override void Load(Stream Stream, int Count = 0)
    {
        var pos = (int) Stream.Position;
        var _isException = true;
        try
        {
            LoadSecret(Stream, Count);
            _isException = false;
        }
        catch (Exception E) when (DefaultExceptionHandler(E, this.InternalObjectID))
        {
            throw;
        }
        catch (Exception)
        {
            _isException = true;
        }
        if (_isException)
        {
            Stream.Position = pos;
            LoadPublic(Stream, Count);
        }
    }
    
    public virtual void LoadFromXML(string Str)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public virtual string SaveToXML(bool IncludePrivateKey = false)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public override TElKeyMaterial Clone()
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public virtual bool Matches(TElKeyMaterial Source)
    {
        throw new EElPublicKeyCryptoError("Unsupported operation");
    }
    
    public virtual void ClearSecret()
    {
    }
    
    public virtual void ClearPublic()
    {
    }
    
    /// <summary>
    /// Clears the public part first, then the secret part; both are no-ops in this class.
    /// </summary>
    public void Clear()
    {
        ClearPublic();
        ClearSecret();
    }
    
    /// <summary>
    /// The result flags are reset before the worker exists, so a stale result from an earlier run
    /// cannot satisfy EndGenerate. Resume is called only after Bits and FreeOnTerminate are set on
    /// the worker.
    /// </summary>
    public void BeginGenerate(int Bits)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");
        
        FAsyncOperationFinished = false;
        FAsyncOperationSucceeded = false;
        FBusy = true;
        FWorkingThread = new TElPublicKeyMaterialWorkingThread(this);
        (FWorkingThread as TElPublicKeyMaterialWorkingThread)!.Bits = Bits;
        FWorkingThread.FreeOnTerminate = true;
        FWorkingThread.Resume();
    }
    
    /// <summary>
    /// Polls every 50 ms until the worker's result is recorded. FBusy is cleared before a failure
    /// is thrown, so a new operation can begin either way. The worker's error message stays in
    /// FAsyncOperationError and is not part of the exception.
    /// </summary>
    public void EndGenerate()
    {
        if (!FBusy)
            throw new EElPublicKeyCryptoError("No async operation pending");
        
        while (!FAsyncOperationFinished)
            Sleep(50);
        
        FBusy = false;
        if (!FAsyncOperationSucceeded)
            throw new EElPublicKeyCryptoError("Async operation failed");
    }
    
    /// <summary>
    /// With a running worker, Terminate only requests a stop, so the loop waits until
    /// OnThreadTerminate has recorded the outcome. With no worker, any key preparation started by
    /// the Prepare methods is cancelled instead. Either way FBusy ends cleared.
    /// </summary>
    public void CancelAsyncOperation()
    {
        if (FBusy && FWorkingThread != null)
        {
            FWorkingThread.Terminate();
            while (!FAsyncOperationFinished)
                Sleep(50);
        }
        else 
            FCryptoKey!.CancelPreparation();
        
        FBusy = false;
    }
    
    /// <summary>
    /// Passes MultiUse to the key unchanged and needs a key to be assigned.
    /// </summary>
    public virtual void PrepareForEncryption(bool MultiUse = false)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");
        
        FCryptoKey!.PrepareForEncryption(MultiUse);
    }
    
    public virtual void PrepareForSigning(bool MultiUse = false)
    {
        if (FBusy)
            throw new EElPublicKeyCryptoError("Async operation pending");
        
        FCryptoKey!.PrepareForSigning(MultiUse);
    }
    
    public virtual MetaClass GetMetaClass()
    {
        return MetaClass.Instance;
    }
    
    /// <summary>
    /// Returns the provider's configured maximum public key size, using the default manager's
    /// default provider when Prov is null.
    /// </summary>
    public static int gcm(MetaClass Meta, TElCustomCryptoProvider? Prov)
    {
        if (Prov == null)
            Prov = DefaultCryptoProviderManager().DefaultCryptoProvider;
        
        var result = Prov!.Options.MaxPublicKeySize;
        return result;
    }
    
    /// <summary>
    /// A singleton built by the static constructor. Its virtual factory and size members let a
    /// derived metaclass produce another concrete type.
    /// </summary>
    public class MetaClass
    {
        
        public static readonly MetaClass Instance;
        
        protected MetaClass()
        {
        }
        
        static MetaClass()
        {
            Instance = new MetaClass();
        }
        
        public virtual Type ActualType()
        {
            return typeof(TElPublicKeyMaterial);
        }
        
        public virtual object @new(TElCustomCryptoProvider? Prov)
        {
            return new TElPublicKeyMaterial(Prov);
        }
        
        public virtual object @new(TElCustomCryptoProviderManager? Manager, TElCustomCryptoProvider? Prov)
        {
            return new TElPublicKeyMaterial(Manager, Prov);
        }
        
        public virtual object @new()
        {
            return new TElPublicKeyMaterial();
        }
        
        /// <summary>
        /// Routes back to the static gcm, passing this metaclass.
        /// </summary>
        public virtual int GetMaxPublicKeySize(TElCustomCryptoProvider? Prov)
        {
            return TElPublicKeyMaterial.gcm(this, Prov);
        }
    }
}
}
