/*
 * Declares the abstract gateway through which the library calls a loaded PKCS#11 (Cryptoki)
 * module. Every operation names its target module by the long handle that LoadExternalModule
 * produced, and it returns the module's uint status code instead of throwing. Most C_ members come
 * in pairs: one takes a raw IntPtr to memory already laid out for the native side, and the other
 * takes a managed structure by reference, so the caller chooses how to marshal. TElPKCS11Utils
 * passes Module.HLib as that handle, treats a zero status as success and hands any other status to
 * PKCS11CheckError. As Cryptoki requires, a module is initialized before slot and session calls
 * and finalized before it is unloaded.
 */
using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBDynStruct;
using SBPKCS11Common;
using System;

namespace SBPKCS11Base
{
    /// <summary>
    /// A subclass supplies the actual loading and dispatch, and callers keep only the long handle.
    /// Each member after the first two returns a status rather than raising, so a caller that
    /// ignores the result silently loses the failure.
    /// </summary>
    public abstract class TElPKCS11ProxyManager
    {
        /// <summary>
        /// Returns a status and, by reference, the handle for all later calls plus three layout
        /// values for the loaded module; pPars and cbPars pass an untyped parameter block as a
        /// pointer and a byte count.
        /// </summary>
        public abstract uint LoadExternalModule(string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize);
        /// <summary>
        /// Has no status result, so a caller cannot learn from the return value whether unloading
        /// succeeded.
        /// </summary>
        public abstract void UnloadExternalModule(long ExtHandle);

        public abstract uint Reinitialize(long ExtHandle);
        /// <summary>
        /// cbSize carries the size of pBuffer in and is passed by reference so the implementation
        /// can report a length back.
        /// </summary>
        public abstract uint GetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize);

        /// <summary>
        /// The by-reference overload marshals a managed argument block; the IntPtr overload below
        /// allows a null pointer, which Cryptoki treats as default initialization.
        /// </summary>
        public abstract uint C_Initialize(long ExtHandle, ref TPKCS11InitializeArgs pArgs);
        public abstract uint C_Initialize(long ExtHandle, IntPtr pArgs);
        /// <summary>
        /// Cryptoki requires the reserved argument of C_Finalize to be null, so callers pass 0
        /// here.
        /// </summary>
        public abstract uint C_Finalize(long ExtHandle, uint pReserved);

        public abstract uint C_GetInfo(long ExtHandle, ref TPKCS11Info pInfo);
        public abstract uint C_GetInfo(long ExtHandle, IntPtr pInfo);
        /// <summary>
        /// Follows the Cryptoki length convention: a null pSlotList asks only for the number of
        /// slots in pulCount. A second call with a buffer of that many entries fills it and updates
        /// the count.
        /// </summary>
        public abstract uint C_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount);
        public abstract uint C_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo);
        public abstract uint C_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo);

        /// <summary>
        /// One overload passes the notification routine as a raw pointer and the other as a
        /// TPKCS11NotifyCallback delegate. SessionHandle receives the hSession value that every
        /// session-level member below expects.
        /// </summary>
        public abstract uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle);
        public abstract uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle);
        public abstract uint C_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo);
        public abstract uint C_CloseSession(long ExtHandle, uint hSession);
        /// <summary>
        /// The PIN arrives as a string, with its length given separately in ulPinLen.
        /// </summary>
        public abstract uint C_Login(long ExtHandle, uint hSession, int userType, string pPin, uint ulPinLen);
        public abstract uint C_Logout(long ExtHandle, uint hSession);

        /// <summary>
        /// Starts a search that C_FindObjects continues and C_FindObjectsFinal ends. Cryptoki
        /// allows only one active search per session, so the final call is needed before another
        /// init.
        /// </summary>
        public abstract uint C_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount);
        /// <summary>
        /// Returns up to ulMaxObjectCount handles per call. A pulObjectCount of 0 means the search
        /// is exhausted, so callers loop until then.
        /// </summary>
        public abstract uint C_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
        public abstract uint C_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
        public abstract uint C_FindObjectsFinal(long ExtHandle, uint hSession);

        /// <summary>
        /// TElPKCS11Utils.GetObjectAttribute calls this overload twice: first with a null value
        /// pointer to learn the length, then with a pinned buffer of that length.
        /// </summary>
        public abstract uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
        public abstract uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount);

        public abstract uint C_DestroyObject(long ExtHandle, uint hSession, uint hObject);

        public abstract uint C_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject);
        public abstract uint C_CreateObject(long ExtHandle, uint hSession, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject);

        public abstract uint C_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        /// <summary>
        /// The Init calls select the mechanism and key for the session; the matching single-part or
        /// Update/Final calls must follow on the same hSession.
        /// </summary>
        public abstract uint C_SignInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
        /// <summary>
        /// With a null pSignature, Cryptoki returns only the required length in pulSignatureLen.
        /// Callers then allocate that many bytes and call again.
        /// </summary>
        public abstract uint C_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen);

        public abstract uint C_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        public abstract uint C_DecryptInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
        /// <summary>
        /// The two overloads differ only in how the output length travels: as a raw pointer here,
        /// or by reference below.
        /// </summary>
        public abstract uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen);
        public abstract uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen);

        /// <summary>
        /// pSlot receives the slot that raised the event.
        /// </summary>
        public abstract uint C_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved);

        public abstract uint C_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount);
        public abstract uint C_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo);

        public abstract uint C_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel);
        public abstract uint C_InitPIN(long ExtHandle, uint hSession, string pPin, uint ulPinLen);
        public abstract uint C_SetPIN(long ExtHandle, uint hSession, string pOldPin, uint ulOldLen, string pNewPin, uint ulNewLen);

        public abstract uint C_CloseAllSessions(long ExtHandle, uint slotID);
        /// <summary>
        /// The state buffer is passed as its first byte by reference, with its size in
        /// pulOperationStateLen.
        /// </summary>
        public abstract uint C_GetOperationState(long ExtHandle, uint hSession, ref byte pOperationState, ref uint pulOperationStateLen);
        public abstract uint C_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey);

        public abstract uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject);
        public abstract uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject);
        public abstract uint C_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize);
        public abstract uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
        public abstract uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref TPKCS11Attribute pTemplate, uint ulCount);

        public abstract uint C_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        public abstract uint C_EncryptInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
        public abstract uint C_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen);
        public abstract uint C_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen);
        public abstract uint C_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen);

        public abstract uint C_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen);
        public abstract uint C_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen);

        /// <summary>
        /// Digesting uses either a single C_Digest call or a sequence of C_DigestUpdate and
        /// C_DigestKey calls closed by C_DigestFinal, after this init.
        /// </summary>
        public abstract uint C_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism);
        public abstract uint C_DigestInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism);
        public abstract uint C_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen);

        public abstract uint C_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
        public abstract uint C_DigestKey(long ExtHandle, uint hSession, uint hKey);
        public abstract uint C_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen);

        public abstract uint C_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
        public abstract uint C_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen);

        public abstract uint C_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        public abstract uint C_SignRecoverInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
        public abstract uint C_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref byte pSignature, ref uint pulSignatureLen);

        public abstract uint C_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        public abstract uint C_VerifyInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);

        /// <summary>
        /// Signature validity is reported only through the returned status code; there is no
        /// separate output flag.
        /// </summary>
        public abstract uint C_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen);

        public abstract uint C_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);
        public abstract uint C_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen);

        public abstract uint C_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
        public abstract uint C_VerifyRecoverInit(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hKey);
        public abstract uint C_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref byte pData, ref uint pulDataLen);

        /// <summary>
        /// The combined update calls work only while both of their operations have been initialized
        /// on the same session.
        /// </summary>
        public abstract uint C_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
        public abstract uint C_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);

        public abstract uint C_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref byte pEncryptedPart, ref uint pulEncryptedPartLen);
        public abstract uint C_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref byte pPart, ref uint pulPartLen);

        public abstract uint C_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey);
        public abstract uint C_GenerateKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, ref TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey);
        /// <summary>
        /// Takes separate templates and attribute counts for the public and private keys, and
        /// returns both new handles by reference.
        /// </summary>
        public abstract uint C_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint
            ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
        public abstract uint C_GenerateKeyPair(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, ref TPKCS11Attribute pPublicKeyTemplate, uint
            ulPublicKeyAttributeCount, ref TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);

        /// <summary>
        /// The wrapped key is written starting at the referenced byte. With the usual Cryptoki
        /// convention, pulWrappedKeyLen reports the size needed when the buffer is too small.
        /// </summary>
        public abstract uint C_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
        public abstract uint C_WrapKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref byte pWrappedKey, ref uint pulWrappedKeyLen);
        public abstract uint C_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint
            ulAttributeCount, ref uint phKey);
        public abstract uint C_UnwrapKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref TPKCS11Attribute
            pTemplate, uint ulAttributeCount, ref uint phKey);
        public abstract uint C_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
        public abstract uint C_DeriveKey(long ExtHandle, uint hSession, ref SB_CK_MECHANISM pMechanism, uint hBaseKey, ref TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint
            phKey);

        /// <summary>
        /// C_SeedRandom mixes caller data into the token's generator, and C_GenerateRandom fills
        /// ulRandomLen bytes at pRandomData.
        /// </summary>
        public abstract uint C_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen);
        public abstract uint C_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen);

        /// <summary>
        /// Under Cryptoki these two legacy parallel-function calls report that functions are not
        /// parallel; they remain for completeness of the function set.
        /// </summary>
        public abstract uint C_GetFunctionStatus(long ExtHandle, uint hSession);
        public abstract uint C_CancelFunction(long ExtHandle, uint hSession);
    }
}
