/*
 * Binds the PKCS#11 function set exported by a native proxy library to managed code and exposes it
 * through overrides of TElPKCS11ProxyManager. Several exports are declared as two overloads that
 * share one entry point: an IntPtr form for memory the caller marshals itself, and a ref form that
 * lets the runtime marshal a struct, byte or count. Each override forwards its arguments to the
 * matching extern and returns the native uint result code unchanged, with no checks or exceptions.
 * Every call after LoadExternalModule passes the ExtHandle it produced, so a module must be loaded
 * before any C_ call and unloaded after the last one.
 */
using System;
using System.Runtime.InteropServices;

namespace SBPKCS11Base
{
  /// <summary>
  /// Holds no instance state: every member is either a static extern stub or an instance override
  /// that calls one, so one instance can serve any number of loaded modules, each told apart only
  /// by its ExtHandle. PKCS#11 failures surface only as nonzero return values, though the runtime
  /// itself can still throw if the native library or one of its entry points cannot be found.
  /// </summary>
  public class TElPKCS11ProxyManagerWin : TElPKCS11ProxyManager
  {
    /// <summary>
    /// CharSet.Ansi would apply to strings by default, but the explicit LPWStr on ModuleName takes
    /// precedence, so the module path crosses as a UTF-16 null-terminated string. ExtHandle is
    /// written by the native side and is the key every later stub needs; Alignment, PointerSize and
    /// LongIntSize also come back through refs, so whatever the caller put in them may be replaced.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LoadExternalModule")]
    public static extern uint MLoadExternalModule([MarshalAs(UnmanagedType.LPWStr)] string ModuleName,
      ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize);
    /// <summary>
    /// There is no result code, so managed code cannot tell whether the unload succeeded; the
    /// handle passed here is the one LoadExternalModule wrote.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "UnloadExternalModule")]
    public static extern void MUnloadExternalModule(long ExtHandle);
    /// <summary>
    /// Takes nothing but the module handle, so any state that gets reset is chosen entirely on the
    /// native side; the uint result is the only feedback.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Reinitialize")]
    public static extern uint MReinitialize(long ExtHandle);
    /// <summary>
    /// cbSize is in/out: the caller states the capacity of pBuffer and the native side may write a
    /// different count back, so read cbSize after the call instead of assuming the whole buffer
    /// holds data.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetLastPKCS11ErrorInfo")]
    public static extern uint MGetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize);
    /// <summary>
    /// Passes the address of a marshaled TPKCS11InitializeArgs; because the parameter is ref,
    /// fields the native side writes are copied back into the caller's struct when the call
    /// returns.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Initialize")]
    public static extern uint MC_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs);
    /// <summary>
    /// Same entry point with a raw pointer, which is how IntPtr.Zero reaches the module; PKCS#11
    /// treats a null argument block as one with every field empty.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Initialize")]
    public static extern uint MC_Initialize(long ExtHandle, IntPtr pArgs);
    /// <summary>
    /// pReserved is declared as a uint rather than a pointer; PKCS#11 requires the reserved
    /// argument to be null, so 0 is the value to pass.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Finalize")]
    public static extern uint MC_Finalize(long ExtHandle, uint pReserved);
    /// <summary>
    /// The ref overload fills a managed TPKCS11Info through marshaling; the IntPtr overload below
    /// writes into caller-owned unmanaged memory that must be large enough for the native structure
    /// and must be decoded by the caller, for example with Marshal.PtrToStructure.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetInfo")]
    public static extern uint MC_GetInfo(long ExtHandle, ref SBPKCS11Common.TPKCS11Info pInfo);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetInfo")]
    public static extern uint MC_GetInfo(long ExtHandle, IntPtr pInfo);
    /// <summary>
    /// tokenPresent is a one-byte flag: 0 lists every slot, any other value only slots holding a
    /// token. IntPtr.Zero for pSlotList is the PKCS#11 size query, writing just the count into
    /// pulCount. With 3 slots the first call sets pulCount to 3, the caller allocates room for 3
    /// IDs, leaves pulCount at 3 and calls again; if a slot appeared in between, the module reports
    /// a too-small buffer instead.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetSlotList")]
    public static extern uint MC_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount);
    /// <summary>
    /// Both info calls take a slot ID from C_GetSlotList and write a fixed-size native structure to
    /// pInfo; nothing is marshaled back, so the caller owns both the allocation and its decoding.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetSlotInfo")]
    public static extern uint MC_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetTokenInfo")]
    public static extern uint MC_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo);
    /// <summary>
    /// The IntPtr form lets NotifyProc be IntPtr.Zero, meaning no notification callback.
    /// SessionHandle receives the new session's handle, the hSession that every later session call
    /// takes.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_OpenSession")]
    public static extern uint MC_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle);
    /// <summary>
    /// This form has the runtime turn a TPKCS11NotifyCallback delegate into a native function
    /// pointer. That pointer stays valid only while the delegate is reachable, and neither this
    /// stub nor its override keeps a reference, so the caller must hold the delegate for as long as
    /// the session can call it.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_OpenSession")]
    public static extern uint MC_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetSessionInfo")]
    public static extern uint MC_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo);
    /// <summary>
    /// Closing a session ends any find, sign, encrypt, digest or verify operation still active on
    /// it, and session objects created through it are destroyed.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CloseSession")]
    public static extern uint MC_CloseSession(long ExtHandle, uint hSession);
    /// <summary>
    /// userType follows PKCS#11 numbering, where 0 is the security officer and 1 the normal user.
    /// The PIN crosses as a narrow null-terminated string, and ulPinLen must be its byte length
    /// after that conversion; for a PIN of 1234 that is 4. Characters the narrow encoding cannot
    /// hold may be replaced during conversion, which changes the PIN the token sees.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Login")]
    public static extern uint MC_Login(long ExtHandle, uint hSession, int userType, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);
    /// <summary>
    /// Login state is shared by all of the application's sessions on a token, so logging out
    /// through one session logs out all of them.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Logout")]
    public static extern uint MC_Logout(long ExtHandle, uint hSession);
    /// <summary>
    /// Starts a search: pAttributes points at ulCount marshaled attribute entries to match, and a
    /// count of 0 matches every object the session can see. Only one search may be active per
    /// session, so C_FindObjectsFinal must run before the next C_FindObjectsInit.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_FindObjectsInit")]
    public static extern uint MC_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount);
    /// <summary>
    /// The ref uint form passes the address of one handle, which for a blittable uint is the
    /// caller's own variable; passing ref arr[0] of a 10-element uint array allows ulMaxObjectCount
    /// up to 10. pulObjectCount receives how many handles were written.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_FindObjects")]
    public static extern uint MC_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
    /// <summary>
    /// The IntPtr form takes an unmanaged buffer of ulMaxObjectCount handle slots; calling
    /// repeatedly until pulObjectCount comes back 0 walks the full result set.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_FindObjects")]
    public static extern uint MC_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
    /// <summary>
    /// Ends the search begun by C_FindObjectsInit, which frees the session to start another one.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_FindObjectsFinal")]
    public static extern uint MC_FindObjectsFinal(long ExtHandle, uint hSession);
    /// <summary>
    /// pTemplate points at ulCount attribute entries whose value pointers are filled in place. In
    /// PKCS#11 an entry with a null value pointer gets only its length written, so a first call
    /// sizes the buffers and a second fetches the data: a 20-byte attribute first reports 20, then
    /// the caller points the entry at 20 bytes and calls again.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetAttributeValue")]
    public static extern uint MC_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
    /// <summary>
    /// The ref overload marshals a TPKCS11Attribute and copies it back after the call, so the
    /// length the module writes shows up in the caller's struct.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetAttributeValue")]
    public static extern uint MC_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);
    /// <summary>
    /// A destroyed object's handle must not be passed to any later call; for a token object the
    /// removal is permanent.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DestroyObject")]
    public static extern uint MC_DestroyObject(long ExtHandle, uint hSession, uint hObject);
    /// <summary>
    /// hObject receives the handle of the new object; which attributes the template must carry
    /// depends on the object class it sets.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CreateObject")]
    public static extern uint MC_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CreateObject")]
    public static extern uint MC_CreateObject(long ExtHandle, uint hSession, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject);
    /// <summary>
    /// Binds a mechanism and key to the session for signing; the IntPtr form takes a mechanism
    /// structure the caller already laid out in unmanaged memory, while the ref form below marshals
    /// an SB_CK_MECHANISM.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignInit")]
    public static extern uint MC_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignInit")]
    public static extern uint MC_SignInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// pulSignatureLen is in/out: with pSignature set to IntPtr.Zero the module writes only the
    /// signature length, so a 2048-bit RSA key reports 256 and the caller allocates 256 bytes for a
    /// second call. Success, or any failure other than a too-small buffer, ends the signing
    /// operation, so another C_SignInit is needed before the next signature.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Sign")]
    public static extern uint MC_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen);
    /// <summary>
    /// Same mechanism-and-key pairing as the sign init, but for decryption; it must precede
    /// C_Decrypt, C_DecryptUpdate and the combined decrypt updates.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptInit")]
    public static extern uint MC_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptInit")]
    public static extern uint MC_DecryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// This form takes pulDataLen as a raw pointer, so the caller supplies an unmanaged slot for
    /// the length and reads it back itself; the form below uses ref uint and lets the runtime copy
    /// the length in and out.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Decrypt")]
    public static extern uint MC_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Decrypt")]
    public static extern uint MC_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen);
    /// <summary>
    /// Unless flags carry the PKCS#11 don't-block flag, the call may hold the calling thread until
    /// a slot event arrives. pSlot receives the slot whose state changed, and pReserved goes out as
    /// an int where PKCS#11 expects a null pointer, so 0 is what to pass.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_WaitForSlotEvent")]
    public static extern uint MC_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved);
    /// <summary>
    /// Uses the same two-call pattern as C_GetSlotList: IntPtr.Zero for pMechanismList returns the
    /// count in pulCount, then a buffer with that many entries receives the slot's mechanism types.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetMechanismList")]
    public static extern uint MC_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount);
    /// <summary>
    /// mechanism_type is one of the values returned by C_GetMechanismList; pInfo is caller-owned
    /// memory for the native info structure.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetMechanismInfo")]
    public static extern uint MC_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo);
    /// <summary>
    /// Both PIN and label cross as raw pointers, so the caller encodes them; PKCS#11 expects the
    /// label as 32 bytes padded with blanks and not null-terminated, and ulPinLen gives the PIN
    /// length because the PIN need not be terminated either.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_InitToken")]
    public static extern uint MC_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel);
    /// <summary>
    /// Sets the normal user's PIN and, in PKCS#11, works only in a read/write session logged in as
    /// security officer; ulPinLen counts bytes of the narrow conversion, as for C_Login.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_InitPIN")]
    public static extern uint MC_InitPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);
    /// <summary>
    /// Both PINs are converted independently, each with its own byte length; an old PIN of 1234 and
    /// a new PIN of 567890 give 4 and 6.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SetPIN")]
    public static extern uint MC_SetPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pOldPin, uint ulOldLen, [MarshalAs(UnmanagedType.LPStr)] string pNewPin, uint ulNewLen);
    /// <summary>
    /// Closes every session the application holds on the slot, which also logs the token out once
    /// the last session is gone.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CloseAllSessions")]
    public static extern uint MC_CloseAllSessions(long ExtHandle, uint slotID);
    /// <summary>
    /// The state blob is written through ref byte, which for a blittable byte passes the address of
    /// the caller's element; ref buf[0] with pulOperationStateLen set to buf.Length lets the module
    /// fill the array. A ref cannot be null, so the size query with a null buffer cannot be
    /// expressed through this form.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetOperationState")]
    public static extern uint MC_GetOperationState(long ExtHandle, uint hSession, ref byte pOperationState, ref uint pulOperationStateLen);
    /// <summary>
    /// Restores a blob saved by C_GetOperationState; hEncryptionKey and hAuthenticationKey name
    /// keys the blob does not carry, and 0 stands for no key in PKCS#11.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SetOperationState")]
    public static extern uint MC_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey);
    /// <summary>
    /// Copies an object, with the template overriding attributes of the copy; phNewObject receives
    /// the new handle while hObject stays valid.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CopyObject")]
    public static extern uint MC_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CopyObject")]
    public static extern uint MC_CopyObject(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject);
    /// <summary>
    /// pulSize receives the object's size in bytes as the module measures it.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetObjectSize")]
    public static extern uint MC_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize);
    /// <summary>
    /// Writes the template's values onto an existing object; read-only attributes or an
    /// unmodifiable object produce a nonzero result.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SetAttributeValue")]
    public static extern uint MC_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SetAttributeValue")]
    public static extern uint MC_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);
    /// <summary>
    /// Prepares the session for C_Encrypt, or for the C_EncryptUpdate and C_EncryptFinal sequence;
    /// one init serves either a single-part or a multi-part encryption, not both.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_EncryptInit")]
    public static extern uint MC_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_EncryptInit")]
    public static extern uint MC_EncryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// Single-part encryption takes the whole input in one call, with pulEncryptedDataLen in/out as
    /// for C_Sign. With a 16-byte block cipher and padding, 20 bytes of input need 32 bytes of
    /// output.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Encrypt")]
    public static extern uint MC_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen);
    /// <summary>
    /// An update may return fewer bytes than it received because a block cipher holds back partial
    /// blocks; with a 16-byte block, feeding 20 bytes yields 16 and keeps 4 for the next update or
    /// the final call.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_EncryptUpdate")]
    public static extern uint MC_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen);
    /// <summary>
    /// Flushes the held-back input and ends the operation; pulLastEncryptedPartLen may come back 0
    /// when nothing was held back and no padding applies.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_EncryptFinal")]
    public static extern uint MC_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen);
    /// <summary>
    /// Decryption mirrors encryption: output per update can lag input, and a padded mode may keep
    /// the last full block until C_DecryptFinal so the padding can be stripped there.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptUpdate")]
    public static extern uint MC_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptFinal")]
    public static extern uint MC_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen);
    /// <summary>
    /// Starts a hash; the mechanism carries only the algorithm, so no key handle is taken.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestInit")]
    public static extern uint MC_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestInit")]
    public static extern uint MC_DigestInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism);
    /// <summary>
    /// Single-part hash with the usual length query; a SHA-256 mechanism reports 32 bytes.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Digest")]
    public static extern uint MC_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen);
    /// <summary>
    /// Feeds one chunk into the running hash; updates can be interleaved with C_DigestKey until
    /// C_DigestFinal.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestUpdate")]
    public static extern uint MC_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
    /// <summary>
    /// Hashes the value of the secret key hKey as the next input, without the key bytes passing
    /// through managed memory.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestKey")]
    public static extern uint MC_DigestKey(long ExtHandle, uint hSession, uint hKey);
    /// <summary>
    /// Produces the digest and ends the operation, except when the call only queries the length or
    /// the buffer is too small.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestFinal")]
    public static extern uint MC_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen);
    /// <summary>
    /// Multi-part signing: after C_SignInit, any number of updates followed by C_SignFinal; once an
    /// update has been made, C_Sign can no longer finish that operation.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignUpdate")]
    public static extern uint MC_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignFinal")]
    public static extern uint MC_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen);
    /// <summary>
    /// Prepares signing with message recovery, where the data is embedded in the signature; the key
    /// and mechanism must both support recovery.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignRecoverInit")]
    public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignRecoverInit")]
    public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// The caller passes its buffer's first element as pSignature and states the capacity in
    /// pulSignatureLen, which then returns the signature length.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignRecover")]
    public static extern uint MC_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref byte pSignature, ref uint pulSignatureLen);
    /// <summary>
    /// Binds the verification key, usually a public key handle, and the mechanism to the session.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyInit")]
    public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyInit")]
    public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// Nothing is written back: the outcome is the return value alone, 0 for a valid signature and
    /// nonzero for an invalid one or any other failure, so callers must test the code rather than
    /// expect a boolean.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_Verify")]
    public static extern uint MC_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen);
    /// <summary>
    /// Multi-part verification; C_VerifyFinal takes the signature and, like C_Verify, answers only
    /// through its return code.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyUpdate")]
    public static extern uint MC_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyFinal")]
    public static extern uint MC_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen);
    /// <summary>
    /// Prepares recovery of data embedded in a signature, pairing with the signing-with-recovery
    /// calls above.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyRecoverInit")]
    public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyRecoverInit")]
    public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);
    /// <summary>
    /// pData takes the caller's buffer through ref byte with its capacity in pulDataLen, and the
    /// recovered data's length comes back there.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_VerifyRecover")]
    public static extern uint MC_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen);
    /// <summary>
    /// The four combined updates run two operations on one session at once, so both matching inits
    /// must have been called first, here C_DigestInit and C_EncryptInit. Each writes output only
    /// for its encrypting or decrypting half, through a ref byte buffer with an in/out length.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DigestEncryptUpdate")]
    public static extern uint MC_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
    /// <summary>
    /// Needs C_DecryptInit and C_DigestInit; the plaintext written to pPart is also what gets
    /// hashed.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptDigestUpdate")]
    public static extern uint MC_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);
    /// <summary>
    /// Needs C_SignInit and C_EncryptInit; the same input is both signed and encrypted.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SignEncryptUpdate")]
    public static extern uint MC_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
    /// <summary>
    /// Needs C_DecryptInit and C_VerifyInit; the decrypted output feeds the verification, which
    /// C_VerifyFinal completes.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DecryptVerifyUpdate")]
    public static extern uint MC_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);
    /// <summary>
    /// Generates a secret key on the token; phKey receives its handle.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GenerateKey")]
    public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GenerateKey")]
    public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey);
    /// <summary>
    /// Takes two independent templates with their own counts, one per half of the pair, and writes
    /// both handles.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GenerateKeyPair")]
    public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GenerateKeyPair")]
    public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
    /// <summary>
    /// Encrypts the key hKey under hWrappingKey and writes the wrapped bytes into the caller's
    /// buffer given as ref byte; pulWrappedKeyLen carries capacity in and length out.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_WrapKey")]
    public static extern uint MC_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_WrapKey")]
    public static extern uint MC_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
    /// <summary>
    /// The reverse of wrapping: pWrappedKey stays a raw pointer in both forms, while the template
    /// describes the new key object whose handle lands in phKey.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_UnwrapKey")]
    public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_UnwrapKey")]
    public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);
    /// <summary>
    /// Derives a new key from hBaseKey; mechanisms such as ECDH carry their extra inputs, for
    /// example the peer's public value, inside the mechanism's parameter block.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DeriveKey")]
    public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_DeriveKey")]
    public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hBaseKey, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);
    /// <summary>
    /// Mixes ulSeedLen bytes at pSeed into the token's generator; a module without a seedable
    /// generator answers with a nonzero code.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_SeedRandom")]
    public static extern uint MC_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen);
    /// <summary>
    /// Writes ulRandomLen random bytes to pRandomData, which must already hold that many bytes;
    /// asking for 32 fills 32.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GenerateRandom")]
    public static extern uint MC_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen);
    /// <summary>
    /// Both legacy calls take only a session; PKCS#11 expects current modules to report that
    /// functions do not run in parallel, and the code comes straight back from the module.
    /// </summary>
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_GetFunctionStatus")]
    public static extern uint MC_GetFunctionStatus(long ExtHandle, uint hSession);
    [DllImport("SecureBlackbox_PKCS11Proxy", CallingConvention = CallingConvention.Cdecl, EntryPoint = "C_CancelFunction")]
    public static extern uint MC_CancelFunction(long ExtHandle, uint hSession);

    /// <summary>
    /// The refs are forwarded as refs, so whatever the native side writes into ExtHandle and the
    /// three layout values reaches the caller's own variables.
    /// </summary>
    public override uint LoadExternalModule(string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize)
    {
      uint result = MLoadExternalModule(ModuleName, ref ExtHandle, pPars, cbPars, ref Alignment, ref PointerSize, ref LongIntSize);
      return result;
    }

    public override void UnloadExternalModule(long ExtHandle)
    {
      MUnloadExternalModule(ExtHandle);
    }

    public override uint Reinitialize(long ExtHandle)
    {
      uint result = MReinitialize(ExtHandle);
      return result;
    }

    public override uint GetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize)
    {
      uint result = MGetLastPKCS11ErrorInfo(ExtHandle, pBuffer, ref cbSize);
      return result;
    }

    /// <summary>
    /// The ref is forwarded rather than copied into a local, so changes the native side makes to
    /// the argument struct land in the caller's struct.
    /// </summary>
    public override uint C_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs)
    {
      uint result = MC_Initialize(ExtHandle, ref pArgs);
      return result;
    }

    public override uint C_Initialize(long ExtHandle, IntPtr pArgs)
    {
      uint result = MC_Initialize(ExtHandle, pArgs);
      return result;
    }

    public override uint C_Finalize(long ExtHandle, uint pReserved)
    {
      uint result = MC_Finalize(ExtHandle, pReserved);
      return result;
    }

    public override uint C_GetInfo(long ExtHandle, ref SBPKCS11Common.TPKCS11Info pInfo)
    {
      uint result = MC_GetInfo(ExtHandle, ref pInfo);
      return result;
    }

    public override uint C_GetInfo(long ExtHandle, IntPtr pInfo)
    {
      uint result = MC_GetInfo(ExtHandle, pInfo);
      return result;
    }

    /// <summary>
    /// pulCount is forwarded by ref, so the count written by the size-query call is visible to the
    /// caller before the second call.
    /// </summary>
    public override uint C_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount)
    {
      uint result = MC_GetSlotList(ExtHandle, tokenPresent, pSlotList, ref pulCount);
      return result;
    }


    public override uint C_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo)
    {
      uint result = MC_GetSlotInfo(ExtHandle, slotID, pInfo);
      return result;
    }

    public override uint C_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo)
    {
      uint result = MC_GetTokenInfo(ExtHandle, slotID, pInfo);
      return result;
    }

    public override uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle)
    {
      uint result = MC_OpenSession(ExtHandle, slotID, flags, CallbackData, NotifyProc, ref SessionHandle);
      return result;
    }

    /// <summary>
    /// Overload resolution picks the stub by the type of NotifyProc, so a delegate argument goes
    /// through the delegate-marshaling stub and an IntPtr through the raw one.
    /// </summary>
    public override uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle)
    {
      uint result = MC_OpenSession(ExtHandle, slotID, flags, CallbackData, NotifyProc, ref SessionHandle);
      return result;
    }

    public override uint C_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo)
    {
      uint result = MC_GetSessionInfo(ExtHandle, hSession, pInfo);
      return result;
    }

    public override uint C_CloseSession(long ExtHandle, uint hSession)
    {
      uint result = MC_CloseSession(ExtHandle, hSession);
      return result;
    }

    /// <summary>
    /// The PIN string is passed on unchanged and only converted inside the extern stub, so ulPinLen
    /// must be computed from the converted bytes, not string.Length, when the two differ.
    /// </summary>
    public override uint C_Login(long ExtHandle, uint hSession, int userType, string pPin, uint ulPinLen)
    {
      uint result = MC_Login(ExtHandle, hSession, userType, pPin, ulPinLen);
      return result;
    }

    public override uint C_Logout(long ExtHandle, uint hSession)
    {
      uint result = MC_Logout(ExtHandle, hSession);
      return result;
    }

    public override uint C_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount)
    {
      uint result = MC_FindObjectsInit(ExtHandle, hSession, pAttributes, ulCount);
      return result;
    }

    /// <summary>
    /// Forwarding phObject by ref keeps the address the caller supplied, so ref arr[0] reaches the
    /// native side as a pointer into that array.
    /// </summary>
    public override uint C_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount)
    {
      uint result = MC_FindObjects(ExtHandle, hSession, ref phObject, ulMaxObjectCount, ref pulObjectCount);
      return result;
    }

    public override uint C_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount)
    {
      uint result = MC_FindObjects(ExtHandle, hSession, phObject, ulMaxObjectCount, ref pulObjectCount);
      return result;
    }

    public override uint C_FindObjectsFinal(long ExtHandle, uint hSession)
    {
      uint result = MC_FindObjectsFinal(ExtHandle, hSession);
      return result;
    }

    public override uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount)
    {
      uint result = MC_GetAttributeValue(ExtHandle, hSession, hObject, pTemplate, ulCount);
      return result;
    }

    public override uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount)
    {
      uint result = MC_GetAttributeValue(ExtHandle, hSession, hObject, ref pTemplate, ulCount);
      return result;
    }

    public override uint C_DestroyObject(long ExtHandle, uint hSession, uint hObject)
    {
      uint result = MC_DestroyObject(ExtHandle, hSession, hObject);
      return result;
    }

    public override uint C_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject)
    {
      uint result = MC_CreateObject(ExtHandle, hSession, pTemplate, ulCount, ref hObject);
      return result;
    }

    public override uint C_CreateObject(long ExtHandle, uint hSession, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject)
    {
      uint result = MC_CreateObject(ExtHandle, hSession, ref pTemplate, ulCount, ref hObject);
      return result;
    }

    public override uint C_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_SignInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_SignInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_SignInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    /// <summary>
    /// A too-small-buffer code is returned as is; pulSignatureLen then holds the needed size, and
    /// retrying with a larger buffer is up to the caller.
    /// </summary>
    public override uint C_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen)
    {
      uint result = MC_Sign(ExtHandle, hSession, pData, ulDataLen, pSignature, ref pulSignatureLen);
      return result;
    }

    public override uint C_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_DecryptInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_DecryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_DecryptInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    /// <summary>
    /// Chosen when the caller already has an unmanaged slot for the output length.
    /// </summary>
    public override uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen)
    {
      uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, pulDataLen);
      return result;
    }

    public override uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen)
    {
      uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, ref  pulDataLen);
      return result;
    }

    /// <summary>
    /// The native wait runs on the calling thread; nothing here moves it elsewhere.
    /// </summary>
    public override uint C_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved)
    {
      uint result = MC_WaitForSlotEvent(ExtHandle, flags, ref pSlot, pReserved);
      return result;
    }

    public override uint C_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount)
    {
      uint result = MC_GetMechanismList(ExtHandle, slotID, pMechanismList, ref pulCount);
      return result;
    }

    public override uint C_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo)
    {
      uint result = MC_GetMechanismInfo(ExtHandle, slotID, mechanism_type, pInfo);
      return result;
    }

    public override uint C_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel)
    {
      uint result = MC_InitToken(ExtHandle, slotID, pPin, ulPinLen, pLabel);
      return result;
    }

    public override uint C_InitPIN(long ExtHandle, uint hSession, string pPin, uint ulPinLen)
    {
      uint result = MC_InitPIN(ExtHandle, hSession, pPin, ulPinLen);
      return result;
    }

    public override uint C_SetPIN(long ExtHandle, uint hSession, string pOldPin, uint ulOldLen, string pNewPin, uint ulNewLen)
    {
      uint result = MC_SetPIN(ExtHandle, hSession, pOldPin, ulOldLen, pNewPin, ulNewLen);
      return result;
    }

    public override uint C_CloseAllSessions(long ExtHandle, uint slotID)
    {
      uint result = MC_CloseAllSessions(ExtHandle, slotID);
      return result;
    }

    /// <summary>
    /// pOperationState is forwarded by ref, so the module writes straight into the caller's buffer
    /// element and the bytes after it.
    /// </summary>
    public override uint C_GetOperationState(long ExtHandle, uint hSession, ref byte pOperationState, ref uint pulOperationStateLen)
    {
      uint result = MC_GetOperationState(ExtHandle, hSession, ref pOperationState, ref pulOperationStateLen);
      return result;
    }

    public override uint C_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey)
    {
      uint result = MC_SetOperationState(ExtHandle, hSession, pOperationState,
        ulOperationStateLen, hEncryptionKey, hAuthenticationKey);
      return result;
    }

    public override uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject)
    {
      uint result = MC_CopyObject(ExtHandle, hSession, hObject, pTemplate, ulCount, ref phNewObject);
      return result;
    }

    public override uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject)
    {
      uint result = MC_CopyObject(ExtHandle, hSession, hObject, ref pTemplate, ulCount, ref phNewObject);
      return result;
    }

    public override uint C_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize)
    {
      uint result = MC_GetObjectSize(ExtHandle, hSession, hObject, ref pulSize);
      return result;
    }

    public override uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount)
    {
      uint result = MC_SetAttributeValue(ExtHandle, hSession, hObject, pTemplate, ulCount);
      return result;
    }

    public override uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount)
    {
      uint result = MC_SetAttributeValue(ExtHandle, hSession, hObject, ref pTemplate, ulCount);
      return result;
    }

    public override uint C_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_EncryptInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_EncryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_EncryptInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    public override uint C_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen)
    {
      uint result = MC_Encrypt(ExtHandle, hSession, pData, ulDataLen, pEncryptedData, ref pulEncryptedDataLen);
      return result;
    }

    public override uint C_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen)
    {
      uint result = MC_EncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, pEncryptedPart, ref pulEncryptedPartLen);
      return result;
    }

    public override uint C_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen)
    {
      uint result = MC_EncryptFinal(ExtHandle, hSession, pLastEncryptedPart, ref pulLastEncryptedPartLen);
      return result;
    }

    public override uint C_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen)
    {
      uint result = MC_DecryptUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, pPart, ref pulPartLen);
      return result;
    }

    public override uint C_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen)
    {
      uint result = MC_DecryptFinal(ExtHandle, hSession, pLastPart, ref pulLastPartLen);
      return result;
    }

    public override uint C_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism)
    {
      uint result = MC_DigestInit(ExtHandle, hSession, pMechanism);
      return result;
    }

    public override uint C_DigestInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism)
    {
      uint result = MC_DigestInit(ExtHandle, hSession, ref pMechanism);
      return result;
    }

    public override uint C_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen)
    {
      uint result = MC_Digest(ExtHandle, hSession, pData, ulDataLen, pDigest, ref pulDigestLen);
      return result;
    }

    public override uint C_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
    {
      uint result = MC_DigestUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
    }

    public override uint C_DigestKey(long ExtHandle, uint hSession, uint hKey)
    {
      uint result = MC_DigestKey(ExtHandle, hSession, hKey);
      return result;
    }

    public override uint C_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen)
    {
      uint result = MC_DigestFinal(ExtHandle, hSession, pDigest, ref pulDigestLen);
      return result;
    }

    public override uint C_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
    {
      uint result = MC_SignUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
    }

    public override uint C_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen)
    {
      uint result = MC_SignFinal(ExtHandle, hSession, pSignature, ref pulSignatureLen);
      return result;
    }

    public override uint C_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_SignRecoverInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_SignRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    public override uint C_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref byte pSignature, ref uint pulSignatureLen)
    {
      uint result = MC_SignRecover(ExtHandle, hSession, pData, ulDataLen, ref pSignature, ref pulSignatureLen);
      return result;
    }

    public override uint C_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_VerifyInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_VerifyInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_VerifyInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    /// <summary>
    /// The verification result is the returned code; no output parameter exists to inspect
    /// afterwards.
    /// </summary>
    public override uint C_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen)
    {
      uint result = MC_Verify(ExtHandle, hSession, pData, ulDataLen, pSignature, ulSignatureLen);
      return result;
    }

    public override uint C_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
    {
      uint result = MC_VerifyUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
    }

    public override uint C_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen)
    {
      uint result = MC_VerifyFinal(ExtHandle, hSession, pSignature, ulSignatureLen);
      return result;
    }

    public override uint C_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
    {
      uint result = MC_VerifyRecoverInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
    }

    public override uint C_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
    {
      uint result = MC_VerifyRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
    }

    public override uint C_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen)
    {
      uint result = MC_VerifyRecover(ExtHandle, hSession, pSignature, ulSignatureLen, ref pData, ref pulDataLen);
      return result;
    }

    /// <summary>
    /// Forwards the ref byte and length refs, so encrypted output and its length appear directly in
    /// the caller's buffer and variable.
    /// </summary>
    public override uint C_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen)
    {
      uint result = MC_DigestEncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, ref pEncryptedPart, ref pulEncryptedPartLen);
      return result;
    }

    public override uint C_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen)
    {
      uint result = MC_DecryptDigestUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, ref pPart, ref pulPartLen);
      return result;
    }

    public override uint C_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen)
    {
      uint result = MC_SignEncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, ref pEncryptedPart, ref pulEncryptedPartLen);
      return result;
    }

    public override uint C_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen)
    {
      uint result = MC_DecryptVerifyUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, ref pPart, ref pulPartLen);
      return result;
    }

    public override uint C_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey)
    {
      uint result = MC_GenerateKey(ExtHandle, hSession, pMechanism, pTemplate, ulCount, ref phKey);
      return result;
    }

    public override uint C_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey)
    {
      uint result = MC_GenerateKey(ExtHandle, hSession, ref pMechanism, ref pTemplate, ulCount, ref phKey);
      return result;
    }

    public override uint C_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
    {
      uint result = MC_GenerateKeyPair(ExtHandle, hSession, pMechanism, pPublicKeyTemplate, ulPublicKeyAttributeCount, pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
      return result;
    }

    /// <summary>
    /// Both output handles are forwarded by ref, so the caller's two variables receive the public
    /// and private key handles directly.
    /// </summary>
    public override uint C_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
    {
      uint result = MC_GenerateKeyPair(ExtHandle, hSession, ref pMechanism, ref pPublicKeyTemplate, ulPublicKeyAttributeCount,
        ref pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
      return result;
    }

    public override uint C_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen)
    {
      uint result = MC_WrapKey(ExtHandle, hSession, pMechanism, hWrappingKey, hKey, ref pWrappedKey, ref pulWrappedKeyLen);
      return result;
    }

    public override uint C_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen)
    {
      uint result = MC_WrapKey(ExtHandle, hSession, ref pMechanism, hWrappingKey, hKey, ref pWrappedKey, ref pulWrappedKeyLen);
      return result;
    }

    public override uint C_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey)
    {
      uint result = MC_UnwrapKey(ExtHandle, hSession, pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen, pTemplate, ulAttributeCount, ref phKey);
      return result;
    }

    /// <summary>
    /// The wrapped bytes stay an IntPtr even in this overload, so only the mechanism and template
    /// are marshaled by the runtime.
    /// </summary>
    public override uint C_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey)
    {
      uint result = MC_UnwrapKey(ExtHandle, hSession, ref pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen, ref pTemplate, ulAttributeCount, ref phKey);
      return result;
    }

    public override uint C_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey)
    {
      uint result = MC_DeriveKey(ExtHandle, hSession, pMechanism, hBaseKey, pTemplate, ulAttributeCount, ref phKey);
      return result;
    }

    public override uint C_DeriveKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hBaseKey, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey)
    {
      uint result = MC_DeriveKey(ExtHandle, hSession, ref pMechanism, hBaseKey, ref pTemplate, ulAttributeCount, ref phKey);
      return result;
    }

    public override uint C_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen)
    {
      uint result = MC_SeedRandom(ExtHandle, hSession, pSeed, ulSeedLen);
      return result;
    }

    public override uint C_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen)
    {
      uint result = MC_GenerateRandom(ExtHandle, hSession, pRandomData, ulRandomLen);
      return result;
    }

    public override uint C_GetFunctionStatus(long ExtHandle, uint hSession)
    {
      uint result = MC_GetFunctionStatus(ExtHandle, hSession);
      return result;
    }

    /// <summary>
    /// Returns whatever code the module gives for the session; no local state changes either way.
    /// </summary>
    public override uint C_CancelFunction(long ExtHandle, uint hSession)
    {
      uint result = MC_CancelFunction(ExtHandle, hSession);
      return result;
    }
  }
}
