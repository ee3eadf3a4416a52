/*
 * Forwards a PKCS#11-style call set to the native proxy library on macOS. Each override further
 * down passes its arguments unchanged to the extern of the same shape declared above it and
 * returns the native status code as it gets it, with no check and no exception. The class keeps no
 * state of its own. The only value shared across calls is the ExtHandle that LoadExternalModule
 * writes, which every later call carries as its first argument. So loading must come first,
 * C_Initialize must come before any slot or session work, and UnloadExternalModule must come last.
 */
using System;
using System.Runtime.InteropServices;

namespace SBPKCS11Base
{
    public class TElPKCS11ProxyManagerMac : TElPKCS11ProxyManager
    {
        /// <summary>
        /// The loader entry point. The explicit LPWStr MarshalAs on ModuleName takes precedence
        /// over the Ansi CharSet on the attribute, so the module path goes out as a null-terminated
        /// UTF-16 string. ExtHandle, Alignment, PointerSize and LongIntSize are passed by
        /// reference, so the native side can write all four. Callers should read them only after
        /// this call returns. pPars and cbPars pass an opaque block and its byte count straight
        /// through.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "LoadExternalModule", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MLoadExternalModule([MarshalAs(UnmanagedType.LPWStr)] string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize);

        /// <summary>
        /// Returns void, so an unload gives managed code no status to inspect. Once this returns,
        /// the handle should be treated as dead.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "UnloadExternalModule", CallingConvention = CallingConvention.Cdecl)]
        public static extern void MUnloadExternalModule(long ExtHandle);

        /// <summary>
        /// Takes only the handle, so whatever the native side resets is keyed by that handle alone.
        /// The uint it returns is the only sign of success.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "Reinitialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MReinitialize(long ExtHandle);

        /// <summary>
        /// cbSize is passed by reference, so the native side can write back through it. The caller
        /// passes the capacity of pBuffer in bytes and reads cbSize again after the call before it
        /// interprets the buffer.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "GetLastPKCS11ErrorInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MGetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize);

        /// <summary>
        /// This overload and the next both bind the same native C_Initialize. This one passes the
        /// address of a caller-owned TPKCS11InitializeArgs struct.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs);

        /// <summary>
        /// With an IntPtr, IntPtr.Zero can be sent, which PKCS#11 reads as "no initialization
        /// arguments" (no locking callbacks). The ref-struct overload above cannot express a null
        /// pointer.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Initialize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Initialize(long ExtHandle, IntPtr pArgs);

        /// <summary>
        /// PKCS#11 reserves this argument and requires it to be NULL_PTR, so callers pass 0 here.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Finalize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Finalize(long ExtHandle,  uint pReserved);

        /// <summary>
        /// Fills the caller's TPKCS11Info through a reference. The struct layout must match the
        /// native structure field for field, or the returned fields land in the wrong places.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetInfo(long ExtHandle,  ref SBPKCS11Common.TPKCS11Info pInfo);

        /// <summary>
        /// The raw-pointer form of C_GetInfo. The caller owns the unmanaged memory at pInfo and
        /// must size it for the native info structure before calling.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetInfo(long ExtHandle, IntPtr pInfo);

        /// <summary>
        /// tokenPresent is sent as a one-byte CK_BBOOL: 0 lists every slot, and nonzero lists only
        /// slots with a token. Under PKCS#11, IntPtr.Zero in pSlotList makes the library report
        /// just the count in pulCount. A second call then passes a buffer with room for that many
        /// slot IDs. For example, a first call that yields 3 is followed by a call with space for 3
        /// IDs and pulCount = 3.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetSlotList", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetSlotList(long ExtHandle,  byte tokenPresent, IntPtr pSlotList, ref uint pulCount);

        /// <summary>
        /// slotID is one of the values C_GetSlotList returned. pInfo points to caller-allocated
        /// memory that the native side fills.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetSlotInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetSlotInfo(long ExtHandle,  uint slotID, IntPtr pInfo);

        /// <summary>
        /// This works like C_GetSlotInfo but for the token in the slot. PKCS#11 returns an error
        /// code when the slot has no token, and that code reaches the caller unchanged.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetTokenInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetTokenInfo(long ExtHandle,  uint slotID, IntPtr pInfo);

        /// <summary>
        /// NotifyProc here is a raw function pointer, and IntPtr.Zero means no notification
        /// callback. SessionHandle receives the new session's handle. Every session-level call
        /// below takes that handle as hSession.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_OpenSession", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_OpenSession(long ExtHandle,  uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle);

        /// <summary>
        /// Binds the same entry point but marshals a managed delegate to a native function pointer.
        /// That pointer stays valid only while the delegate is reachable from managed code, so the
        /// caller must hold a reference to NotifyProc for as long as the session can invoke it.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_OpenSession", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle);

        /// <summary>
        /// pInfo must point to caller memory sized for the native session-info structure. The
        /// native side writes the slot, state and flags into it.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetSessionInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetSessionInfo(long ExtHandle,  uint hSession, IntPtr pInfo);

        /// <summary>
        /// Under PKCS#11, closing a session destroys the session objects created in it, and any
        /// handle to them becomes invalid after this returns.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CloseSession", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CloseSession(long ExtHandle,  uint hSession);

        /// <summary>
        /// The PIN goes out as a null-terminated ANSI string, but the native side is also given
        /// ulPinLen explicitly. Keep the two consistent: "1234" is sent with ulPinLen = 4. userType
        /// carries the PKCS#11 user kind (CKU_SO = 0, CKU_USER = 1).
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Login", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Login(long ExtHandle,  uint hSession, int userType, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);

        /// <summary>
        /// Logs out the login state that the session's slot shares. PKCS#11 applies the logout to
        /// every session on that token, not just hSession.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Logout", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Logout(long ExtHandle,  uint hSession);

        /// <summary>
        /// pAttributes points to ulCount contiguous attribute entries used as the search template.
        /// A count of 0 matches every object visible to the session.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_FindObjectsInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_FindObjectsInit(long ExtHandle,  uint hSession, IntPtr pAttributes, uint ulCount);

        /// <summary>
        /// This overload writes found handles through a single ref uint. Unless the caller passes
        /// the first element of an array big enough for more, ulMaxObjectCount must be 1. The
        /// caller repeats the call until pulObjectCount comes back 0.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_FindObjects", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_FindObjects(long ExtHandle,  uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount);

        /// <summary>
        /// The raw-pointer form lets the caller hand over an unmanaged array of ulMaxObjectCount
        /// handle slots. pulObjectCount reports how many of them were filled.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_FindObjects", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount);

        /// <summary>
        /// Ends the search that C_FindObjectsInit started. PKCS#11 allows only one active search
        /// per session, so this must run before the next C_FindObjectsInit on hSession.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_FindObjectsFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_FindObjectsFinal(long ExtHandle,  uint hSession);

        /// <summary>
        /// pTemplate points to ulCount attribute entries. In PKCS#11, an entry whose value pointer
        /// is null gets only its length filled in, which gives the usual pattern: query the
        /// lengths, allocate, then call again.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetAttributeValue(long ExtHandle,  uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);

        /// <summary>
        /// The ref form passes the address of one TPKCS11Attribute. For ulCount greater than 1, the
        /// caller passes the first element of an array so the entries sit contiguously after it.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);

        /// <summary>
        /// The native library checks that hObject belongs to a session it can modify. A refusal
        /// comes back as a nonzero status.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DestroyObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DestroyObject(long ExtHandle,  uint hSession, uint hObject);

        /// <summary>
        /// Creates an object from a template of ulCount attributes at pTemplate. hObject is passed
        /// by reference and receives the new object's handle.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CreateObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CreateObject(long ExtHandle,  uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject);

        /// <summary>
        /// The same native entry point as above, taking the template by reference. The first
        /// element of an attribute array must be passed when ulCount is more than 1.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CreateObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CreateObject(long ExtHandle, uint hSession, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject);

        /// <summary>
        /// Starts a signing operation on hSession with the mechanism found at pMechanism and the
        /// key hKey. Either C_Sign, or C_SignUpdate followed by C_SignFinal, must follow to finish
        /// it.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignInit(long ExtHandle,  uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The struct form passes the address of a caller-held SB_CK_MECHANISM, so any parameter
        /// pointer inside it must stay valid until this call returns.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// pulSignatureLen is in/out: on entry it holds the capacity of pSignature, and on return
        /// the bytes written. For an RSA-2048 key the caller passes 256 and gets 256 back. Under
        /// PKCS#11, IntPtr.Zero in pSignature only reports the needed length and keeps the
        /// operation active.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Sign", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Sign(long ExtHandle,  uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen);

        /// <summary>
        /// Begins decryption with the mechanism at pMechanism and key hKey. Until C_Decrypt or
        /// C_DecryptFinal completes or fails, the session holds the active decrypt operation.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptInit(long ExtHandle,  uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The ref-struct form of C_DecryptInit, with the same rule on inner parameter pointers as
        /// the signing variant.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptInit(long ExtHandle,  uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// In this overload the length is itself a raw pointer. The caller places the capacity of
        /// pData in unmanaged memory at pulDataLen and reads the written length back from there
        /// afterwards.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Decrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Decrypt(long ExtHandle,  uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen);

        /// <summary>
        /// The managed-length form: pulDataLen goes in as the capacity of pData and comes back as
        /// the plaintext length. For example, a 256-byte RSA block may decrypt to 32 bytes, and
        /// pulDataLen then reads 32.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Decrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Decrypt(long ExtHandle,  uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen);

        /// <summary>
        /// pSlot receives the slot where an event happened. flags can request a non-blocking check,
        /// in which case PKCS#11 returns a "no event" status instead of waiting. pReserved should
        /// be 0.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_WaitForSlotEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_WaitForSlotEvent(long ExtHandle,  uint flags, ref uint pSlot, int pReserved);

        /// <summary>
        /// Uses the same two-call pattern as C_GetSlotList. First it gets pulCount with
        /// IntPtr.Zero, then it fills a buffer of that many mechanism types.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetMechanismList", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetMechanismList(long ExtHandle,  uint slotID, IntPtr pMechanismList, ref uint pulCount);

        /// <summary>
        /// mechanism_type is a value returned by C_GetMechanismList. pInfo receives key-size limits
        /// and flags into caller-owned memory.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetMechanismInfo", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetMechanismInfo(long ExtHandle,  uint slotID, uint mechanism_type, IntPtr pInfo);

        /// <summary>
        /// Unlike C_Login, this takes the PIN as a raw pointer plus an explicit length, so no
        /// string marshaling happens. In PKCS#11, pLabel must point to a 32-byte, blank-padded
        /// label.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_InitToken", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_InitToken(long ExtHandle,  uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel);

        /// <summary>
        /// Sets the normal user's PIN, which PKCS#11 allows only in a session logged in as the
        /// security officer. The string is marshaled to ANSI, with the length given separately.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_InitPIN", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_InitPIN(long ExtHandle,  uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);

        /// <summary>
        /// Both PINs are marshaled as separate ANSI strings, each with its own explicit length.
        /// ulOldLen and ulNewLen must match the two strings respectively.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SetPIN", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SetPIN(long ExtHandle,  uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pOldPin, uint ulOldLen, [MarshalAs(UnmanagedType.LPStr)] string pNewPin, uint ulNewLen);

        /// <summary>
        /// Acts on a slot, not a session. Every session handle opened on slotID becomes invalid.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CloseAllSessions", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CloseAllSessions(long ExtHandle, uint slotID);

        /// <summary>
        /// pOperationState is the first byte of a caller buffer and pulOperationStateLen holds its
        /// capacity. Because the argument is a ref byte, no null buffer can be sent from this
        /// overload to ask for the size first.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetOperationState", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetOperationState(long ExtHandle,  uint hSession, ref byte pOperationState, ref uint pulOperationStateLen);

        /// <summary>
        /// Restores state saved by C_GetOperationState. The encryption and authentication key
        /// handles are the ones the saved operation needs, or 0 when it needs none.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SetOperationState", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SetOperationState(long ExtHandle,  uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey);

        /// <summary>
        /// hObject is the source object. The template at pTemplate overrides selected attributes on
        /// the copy, and phNewObject receives the new handle.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CopyObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CopyObject(long ExtHandle,  uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject);

        /// <summary>
        /// The ref-template form of C_CopyObject. With ulCount 0, the copy keeps all source
        /// attributes.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CopyObject", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CopyObject(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject);

        /// <summary>
        /// pulSize receives an approximate size in bytes. PKCS#11 allows the library to report that
        /// the size is unavailable through a special value instead of failing.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetObjectSize", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetObjectSize(long ExtHandle,  uint hSession, uint hObject, ref uint pulSize);

        /// <summary>
        /// Writes ulCount attributes from the template onto hObject. The native library may refuse
        /// attributes that cannot change after creation and returns a nonzero status for them.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SetAttributeValue(long ExtHandle,  uint hSession, uint hObject, IntPtr pTemplate,
            uint ulCount);

        /// <summary>
        /// The ref form of C_SetAttributeValue. The first element of a contiguous attribute array
        /// must be passed when ulCount is more than 1.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SetAttributeValue", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);

        /// <summary>
        /// Starts encryption on hSession. The mechanism bytes at pMechanism must stay valid for the
        /// duration of the call.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_EncryptInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_EncryptInit(long ExtHandle,  uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The struct-reference variant of C_EncryptInit, bound to the same native symbol.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_EncryptInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_EncryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// A single-part encrypt: pulEncryptedDataLen is capacity in, bytes produced out. With
        /// AES-CBC-PAD, 20 plaintext bytes become 32 ciphertext bytes, so at least 32 must be
        /// offered.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Encrypt", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Encrypt(long ExtHandle,  uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen);

        /// <summary>
        /// Each update may emit fewer or more bytes than it receives. With a block cipher, feeding
        /// 10 bytes can return 0 bytes and keep the 10 buffered for the next update.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_EncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_EncryptUpdate(long ExtHandle,  uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen);

        /// <summary>
        /// Flushes the buffered tail, including padding. After this returns successfully, the
        /// session no longer has an active encrypt operation.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_EncryptFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_EncryptFinal(long ExtHandle,  uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen);

        /// <summary>
        /// The multi-part decrypt counterpart: pulPartLen follows the same capacity-in/written-out
        /// rule as in C_EncryptUpdate.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptUpdate(long ExtHandle,  uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen);

        /// <summary>
        /// Emits the last plaintext bytes and ends the decrypt operation. With a padded mode, this
        /// is where a padding error surfaces as a nonzero status.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptFinal(long ExtHandle,  uint hSession, IntPtr pLastPart, ref uint pulLastPartLen);

        /// <summary>
        /// Digest mechanisms take no key, so unlike the other Init calls this one has no hKey
        /// argument.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestInit(long ExtHandle,  uint hSession, IntPtr pMechanism);

        /// <summary>
        /// The struct form of C_DigestInit, bound to the same native symbol.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism);

        /// <summary>
        /// A one-shot hash. For SHA-256, pulDigestLen must offer at least 32 and comes back as 32.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Digest", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Digest(long ExtHandle,  uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen);

        /// <summary>
        /// Adds ulPartLen bytes at pPart to a digest started by C_DigestInit. Calls may be repeated
        /// any number of times before C_DigestFinal.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestUpdate(long ExtHandle,  uint hSession, IntPtr pPart, uint ulPartLen);

        /// <summary>
        /// Mixes the value of the secret key hKey into the running digest without the key bytes
        /// ever reaching managed memory.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestKey(long ExtHandle,  uint hSession, uint hKey);

        /// <summary>
        /// Returns the finished digest into pDigest, with capacity and written length in
        /// pulDigestLen, and ends the digest operation.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestFinal(long ExtHandle,  uint hSession, IntPtr pDigest, ref uint pulDigestLen);

        /// <summary>
        /// Feeds data into a signature started by C_SignInit. The signature itself comes only from
        /// C_SignFinal.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);

        /// <summary>
        /// Produces the signature for all parts fed so far, and follows the same length rule as
        /// C_Sign.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen);

        /// <summary>
        /// Starts a sign-with-recovery operation, where the data can later be recovered from the
        /// signature by C_VerifyRecover.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignRecoverInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The struct-reference form of C_SignRecoverInit.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignRecoverInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// The output is a ref byte, so the caller passes element 0 of a byte array large enough
        /// for the signature. pulSignatureLen carries that array's length in and the written count
        /// out.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignRecover", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref byte pSignature, ref uint pulSignatureLen);

        /// <summary>
        /// Starts verification with the public key or secret key hKey, using the mechanism at
        /// pMechanism.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The ref-struct variant of C_VerifyInit.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// Reports the verification result only through the status code: a mismatched signature
        /// arrives as a nonzero code such as CKR_SIGNATURE_INVALID, not as a boolean.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_Verify", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen);

        /// <summary>
        /// Accumulates data for a multi-part verification. The decision arrives only from
        /// C_VerifyFinal.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);

        /// <summary>
        /// Takes the full signature and returns the verdict as a status code, ending the verify
        /// operation.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyFinal", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen);

        /// <summary>
        /// Starts the recovery side that matches C_SignRecoverInit.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyRecoverInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);

        /// <summary>
        /// The struct-reference form of C_VerifyRecoverInit.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyRecoverInit", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// pData is element 0 of a caller byte array that receives the recovered data. pulDataLen
        /// carries its capacity in and the recovered length out.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_VerifyRecover", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen);

        /// <summary>
        /// Feeds one part into both an active digest and an active encrypt operation on the same
        /// session. The ciphertext goes into the ref byte buffer, with the same length rule as
        /// above.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DigestEncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);

        /// <summary>
        /// The reverse pairing: decrypts a part and feeds the plaintext into the active digest,
        /// writing the plaintext to pPart.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptDigestUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);

        /// <summary>
        /// Feeds one part to both an active sign and an active encrypt operation, writing only the
        /// ciphertext back.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SignEncryptUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);

        /// <summary>
        /// Decrypts a part and feeds the plaintext to the active verify operation, writing the
        /// plaintext to pPart.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DecryptVerifyUpdate", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);

        /// <summary>
        /// Generates a secret key inside the token. The template at pTemplate sets its attributes,
        /// and phKey receives the new handle.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GenerateKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey);

        /// <summary>
        /// Both the mechanism and the template are passed by reference. A multi-attribute template
        /// must be the first element of a contiguous array.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GenerateKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey);

        /// <summary>
        /// Two templates are sent, one for each half of the pair, each with its own count. Both new
        /// handles are written back through the two ref arguments.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GenerateKeyPair", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate,
            uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);

        /// <summary>
        /// The all-reference form of C_GenerateKeyPair. Each template reference must start a
        /// contiguous array of its stated count.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GenerateKeyPair", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate,
            uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);

        /// <summary>
        /// Exports hKey encrypted under hWrappingKey into the byte array starting at pWrappedKey.
        /// pulWrappedKeyLen gives the array length in and the bytes used out.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_WrapKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);

        /// <summary>
        /// The mechanism-by-reference form of C_WrapKey, with the same output rules.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_WrapKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);

        /// <summary>
        /// Imports a wrapped key: ulWrappedKeyLen bytes at pWrappedKey are decrypted with
        /// hUnwrappingKey, and a new key is created whose attributes come from the template.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_UnwrapKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate,
            uint ulAttributeCount, ref uint phKey);

        /// <summary>
        /// The reference form of C_UnwrapKey. The wrapped bytes still travel as a raw pointer, so
        /// that memory must stay valid for the call.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_UnwrapKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate,
            uint ulAttributeCount, ref uint phKey);

        /// <summary>
        /// Creates a new key from hBaseKey. Mechanism parameters such as a peer's public value
        /// travel inside the structure at pMechanism.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DeriveKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);

        /// <summary>
        /// The reference form of C_DeriveKey, bound to the same native symbol.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_DeriveKey", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hBaseKey, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);

        /// <summary>
        /// Mixes ulSeedLen bytes from pSeed into the token's generator. Tokens that do not accept
        /// seeding return a nonzero status.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_SeedRandom", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen);

        /// <summary>
        /// Fills ulRandomLen bytes at pRandomData. The caller must own at least that many bytes
        /// there; asking for 16 needs a 16-byte buffer.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GenerateRandom", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen);

        /// <summary>
        /// PKCS#11 keeps this call only for legacy parallel functions, and current libraries answer
        /// it with a fixed "not parallel" status.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_GetFunctionStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_GetFunctionStatus(long ExtHandle, uint hSession);

        /// <summary>
        /// Like C_GetFunctionStatus, this is a legacy call that modern libraries answer with a
        /// fixed status code.
        /// </summary>
        [DllImport("SecureBlackbox_PKCS11Proxy.dylib", EntryPoint = "C_CancelFunction", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint MC_CancelFunction(long ExtHandle, uint hSession);
        /// <summary>
        /// On success ExtHandle identifies the loaded module. Every other method in this class
        /// needs that value, so nothing else may be called before this one returns.
        /// </summary>
        public override uint LoadExternalModule(string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize)
        {
            uint result = MLoadExternalModule(ModuleName, ref ExtHandle, pPars, cbPars, ref Alignment, ref PointerSize, ref LongIntSize);
            return result;
        }

        /// <summary>
        /// After this runs, the ExtHandle must not be passed to any method here again, since it no
        /// longer refers to a loaded module.
        /// </summary>
        public override void UnloadExternalModule(long ExtHandle)
        {
            MUnloadExternalModule(ExtHandle);
        }

        /// <summary>
        /// Passes the status straight back. The caller decides from it whether the handle is still
        /// usable.
        /// </summary>
        public override uint Reinitialize(long ExtHandle)
        {
            uint result = MReinitialize(ExtHandle);
            return result;
        }

        /// <summary>
        /// Leaves cbSize holding whatever the native side wrote, so the caller's variable reflects
        /// the reported size after the call.
        /// </summary>
        public override uint GetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize)
        {
            uint result = MGetLastPKCS11ErrorInfo(ExtHandle, pBuffer, ref cbSize);
            return result;
        }

        /// <summary>
        /// The ref pass-through lets any fields the native side writes land in the caller's struct,
        /// not in a copy local to this method.
        /// </summary>
        public override uint C_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs)
        {
            uint result = MC_Initialize(ExtHandle, ref pArgs);
            return result;
        }

        /// <summary>
        /// Use this overload to send IntPtr.Zero when no initialization arguments are needed.
        /// </summary>
        public override uint C_Initialize(long ExtHandle, IntPtr pArgs)
        {
            uint result = MC_Initialize(ExtHandle, pArgs);
            return result;
        }

        /// <summary>
        /// After a successful finalize, a new C_Initialize is needed before slot or session calls
        /// work again.
        /// </summary>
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
        /// pulCount travels by reference both ways, so one variable serves the count query and the
        /// fill call.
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

        /// <summary>
        /// Choose this form when the callback is already a native function pointer or absent.
        /// </summary>
        public override uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle)
        {
            uint result = MC_OpenSession(ExtHandle, slotID, flags, CallbackData, NotifyProc, ref SessionHandle);
            return result;
        }

        /// <summary>
        /// The delegate reaches the native side only for the duration of this call's marshaling.
        /// Keeping it alive afterwards is the caller's job.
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
        /// ulPinLen is not derived from pPin here, so whatever length the caller gives is what the
        /// native side uses.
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
        /// Writes at most ulMaxObjectCount handles starting at phObject, so with a single uint the
        /// caller must ask for 1.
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

        public override uint C_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate,
            uint ulCount, ref uint hObject)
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
        /// The native side writes the plaintext length into the memory pulDataLen points to, not
        /// into any managed variable.
        /// </summary>
        public override uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen)
        {
            uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, pulDataLen);
            return result;
        }

        /// <summary>
        /// The caller's pulDataLen variable changes in place from capacity to written length.
        /// </summary>
        public override uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen)
        {
            uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, ref pulDataLen);
            return result;
        }

        /// <summary>
        /// pSlot is updated in the caller's variable only when the native side reports an event.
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
        /// The caller's ref byte must be the first element of an array, or the native side would
        /// write past a single byte.
        /// </summary>
        public override uint C_GetOperationState(long ExtHandle, uint hSession, ref byte pOperationState, ref uint pulOperationStateLen)
        {
            uint result = MC_GetOperationState(ExtHandle, hSession, ref pOperationState, ref pulOperationStateLen);
            return result;
        }

        /// <summary>
        /// pOperationState must point to the exact bytes and length saved earlier, or PKCS#11
        /// reports the saved state as invalid.
        /// </summary>
        public override uint C_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey)
        {
            uint result = MC_SetOperationState(ExtHandle, hSession, pOperationState, ulOperationStateLen, hEncryptionKey, hAuthenticationKey);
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

        public override uint C_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism,
            uint hKey)
        {
            uint result = MC_SignRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
            return result;
        }

        /// <summary>
        /// The signature lands in the caller's array starting at the element passed as pSignature.
        /// </summary>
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

        public override uint C_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature,
            uint ulSignatureLen)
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

        public override uint C_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism,
            uint hKey)
        {
            uint result = MC_VerifyRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
            return result;
        }

        /// <summary>
        /// The recovered data lands starting at the element passed as pData. pulDataLen gives how
        /// many bytes are valid.
        /// </summary>
        public override uint C_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen)
        {
            uint result = MC_VerifyRecover(ExtHandle, hSession, pSignature, ulSignatureLen, ref pData, ref pulDataLen);
            return result;
        }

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

        public override uint C_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate,
            uint ulCount, ref uint phKey)
        {
            uint result = MC_GenerateKey(ExtHandle, hSession, pMechanism, pTemplate, ulCount, ref phKey);
            return result;
        }

        public override uint C_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey)
        {
            uint result = MC_GenerateKey(ExtHandle, hSession, ref pMechanism, ref pTemplate, ulCount, ref phKey);
            return result;
        }

        /// <summary>
        /// Both key handles are written only when the native status reports success. The caller
        /// should not rely on them otherwise.
        /// </summary>
        public override uint C_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
        {
            uint result = MC_GenerateKeyPair(ExtHandle, hSession, pMechanism, pPublicKeyTemplate, ulPublicKeyAttributeCount, pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
            return result;
        }

        /// <summary>
        /// The templates for the two keys are independent: ulPublicKeyAttributeCount and
        /// ulPrivateKeyAttributeCount count separate arrays.
        /// </summary>
        public override uint C_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
        {
            uint result = MC_GenerateKeyPair(ExtHandle, hSession, ref pMechanism, ref pPublicKeyTemplate, ulPublicKeyAttributeCount,
                ref pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
            return result;
        }

        /// <summary>
        /// pulWrappedKeyLen must hold the length of the byte array behind pWrappedKey before the
        /// call.
        /// </summary>
        public override uint C_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen)
        {
            uint result = MC_WrapKey(ExtHandle, hSession, pMechanism, hWrappingKey, hKey, ref pWrappedKey, ref pulWrappedKeyLen);
            return result;
        }

        public override uint C_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen)
        {
            uint result = MC_WrapKey(ExtHandle, hSession, ref pMechanism, hWrappingKey, hKey, ref pWrappedKey,
                ref pulWrappedKeyLen);
            return result;
        }

        /// <summary>
        /// phKey receives the handle of the unwrapped key in the caller's variable.
        /// </summary>
        public override uint C_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey)
        {
            uint result = MC_UnwrapKey(ExtHandle, hSession, pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen, pTemplate, ulAttributeCount, ref phKey);
            return result;
        }

        public override uint C_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey)
        {
            uint result = MC_UnwrapKey(ExtHandle, hSession, ref pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen,
                ref pTemplate, ulAttributeCount, ref phKey);
            return result;
        }

        /// <summary>
        /// phKey receives the derived key's handle. hBaseKey stays as it was.
        /// </summary>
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

        /// <summary>
        /// The native side writes directly into the caller's unmanaged buffer, and nothing in this
        /// method copies or clears it.
        /// </summary>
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
        /// As with every method here, the returned status is the caller's only signal.
        /// </summary>
        public override uint C_CancelFunction(long ExtHandle, uint hSession)
        {
            uint result = MC_CancelFunction(ExtHandle, hSession);
            return result;
        }
    }
}
