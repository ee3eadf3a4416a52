using System;
using System.Runtime.InteropServices;

#if !(NET35 || NET40 || NET45 || NETCOREAPP2_0 || NETSTANDARD1_3 || MONOANDROID || XAMARINIOS || WINDOWS_UWP)
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;

using Microsoft.Win32.SafeHandles;
#endif

using SBPKCS11Common;
using SBConstants;
using SBSamDataTypes;
using SBSamBackend;
using SBPKCS11RemoteAccess;
using SBPKCS11Exceptions;

namespace SBPKCS11Base
{
   public class TElPKCS11ProxyManagerLinux : TElPKCS11ProxyManager
{

   public TElPKCS11ProxyManagerLinux() : base()
   {
   }

   [DllImport("SecureBlackbox_PKCS11Proxy.so", CharSet=CharSet.Ansi, EntryPoint="LoadExternalModule", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MLoadExternalModule([MarshalAs(UnmanagedType.LPWStr)] string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="UnloadExternalModule", CallingConvention=CallingConvention.Cdecl)]
   public static extern void MUnloadExternalModule(long ExtHandle);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="Reinitialize", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MReinitialize(long ExtHandle);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="GetLastPKCS11ErrorInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MGetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Initialize", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Initialize", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Initialize(long ExtHandle, IntPtr pArgs);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Finalize", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Finalize(long ExtHandle, uint pReserved);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetInfo(long ExtHandle, ref SBPKCS11Common.TPKCS11Info pInfo);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetInfo(long ExtHandle, IntPtr pInfo);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetSlotList", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetSlotInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetTokenInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_OpenSession", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_OpenSession", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetSessionInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CloseSession", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CloseSession(long ExtHandle, uint hSession);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Login", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Login(long ExtHandle, uint hSession, int userType, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Logout", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Logout(long ExtHandle, uint hSession);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_FindObjectsInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_FindObjects", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_FindObjects", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_FindObjectsFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_FindObjectsFinal(long ExtHandle, uint hSession);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetAttributeValue", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetAttributeValue", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DestroyObject", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DestroyObject(long ExtHandle, uint hSession, uint hObject);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CreateObject", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CreateObject", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CreateObject(long ExtHandle, uint hSession, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Sign", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Decrypt", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Decrypt", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_WaitForSlotEvent", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetMechanismList", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetMechanismInfo", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_InitToken", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_InitPIN", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_InitPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pPin, uint ulPinLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SetPIN", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SetPIN(long ExtHandle, uint hSession, [MarshalAs(UnmanagedType.LPStr)] string pOldPin, uint ulOldLen, [MarshalAs(UnmanagedType.LPStr)] string pNewPin, uint ulNewLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CloseAllSessions", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CloseAllSessions(long ExtHandle, uint slotID);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetOperationState", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetOperationState(long ExtHandle, uint hSession, ref Byte pOperationState, ref uint pulOperationStateLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SetOperationState", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CopyObject", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CopyObject", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CopyObject(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetObjectSize", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SetAttributeValue", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SetAttributeValue", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_EncryptInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_EncryptInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_EncryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Encrypt", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_EncryptUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_EncryptFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Digest", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestKey(long ExtHandle, uint hSession, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignRecoverInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignRecoverInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignRecover", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref Byte pSignature, ref uint pulSignatureLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_Verify", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyFinal", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyRecoverInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyRecoverInit", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_VerifyRecover", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref Byte pData, ref uint pulDataLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DigestEncryptUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref Byte pEncryptedPart, ref uint pulEncryptedPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptDigestUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref Byte pPart, ref uint pulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SignEncryptUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref Byte pEncryptedPart, ref uint pulEncryptedPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DecryptVerifyUpdate", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref Byte pPart, ref uint pulPartLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GenerateKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GenerateKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GenerateKeyPair", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GenerateKeyPair", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_WrapKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref Byte pWrappedKey, ref uint pulWrappedKeyLen);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_WrapKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref Byte pWrappedKey, ref uint pulWrappedKeyLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_UnwrapKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_UnwrapKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DeriveKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey);
   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_DeriveKey", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_DeriveKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hBaseKey, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_SeedRandom", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GenerateRandom", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_GetFunctionStatus", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_GetFunctionStatus(long ExtHandle, uint hSession);

   [DllImport("SecureBlackbox_PKCS11Proxy.so", EntryPoint="C_CancelFunction", CallingConvention=CallingConvention.Cdecl)]
   public static extern uint MC_CancelFunction(long ExtHandle, uint hSession);


   override public uint LoadExternalModule(string ModuleName, ref long ExtHandle, IntPtr pPars, uint cbPars, ref int Alignment, ref int PointerSize, ref int LongIntSize)
   {
      uint result = MLoadExternalModule(ModuleName, ref ExtHandle, pPars, cbPars, ref Alignment, ref PointerSize, ref LongIntSize);
      return result;
   }

   override public void UnloadExternalModule(long ExtHandle)
   {
      MUnloadExternalModule(ExtHandle);
   }

   override public uint Reinitialize(long ExtHandle)
   {
      uint result = MReinitialize(ExtHandle);
      return result;
   }

   override public uint GetLastPKCS11ErrorInfo(long ExtHandle, IntPtr pBuffer, ref int cbSize)
   {
      uint result = MGetLastPKCS11ErrorInfo(ExtHandle, pBuffer, ref cbSize);
      return result;
   }

   override public uint C_Initialize(long ExtHandle, ref SBPKCS11Common.TPKCS11InitializeArgs pArgs)
   {
      uint result = MC_Initialize(ExtHandle, ref pArgs);
      return result;
   }
   override public uint C_Initialize(long ExtHandle, IntPtr pArgs)
   {
      uint result = MC_Initialize(ExtHandle, pArgs);
      return result;
   }

   override public uint C_Finalize(long ExtHandle, uint pReserved)
   {
      uint result = MC_Finalize(ExtHandle, pReserved);
      return result;
   }

   override public uint C_GetInfo(long ExtHandle, ref SBPKCS11Common.TPKCS11Info pInfo)
   {
      uint result = MC_GetInfo(ExtHandle, ref pInfo);
      return result;
   }
   override public uint C_GetInfo(long ExtHandle, IntPtr pInfo)
   {
      uint result = MC_GetInfo(ExtHandle, pInfo);
      return result;
   }

   override public uint C_GetSlotList(long ExtHandle, byte tokenPresent, IntPtr pSlotList, ref uint pulCount)
   {
      uint result = MC_GetSlotList(ExtHandle, tokenPresent, pSlotList, ref pulCount);
      return result;
   }

   override public uint C_GetSlotInfo(long ExtHandle, uint slotID, IntPtr pInfo)
   {
      uint result = MC_GetSlotInfo(ExtHandle, slotID, pInfo);
      return result;
   }

   override public uint C_GetTokenInfo(long ExtHandle, uint slotID, IntPtr pInfo)
   {
      uint result = MC_GetTokenInfo(ExtHandle, slotID, pInfo);
      return result;
   }

   override public uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, IntPtr NotifyProc, ref uint SessionHandle)
   {
      uint result = MC_OpenSession(ExtHandle, slotID, flags, CallbackData, NotifyProc, ref SessionHandle);
      return result;
   }
   override public uint C_OpenSession(long ExtHandle, uint slotID, uint flags, IntPtr CallbackData, TPKCS11NotifyCallback NotifyProc, ref uint SessionHandle)
   {
      uint result = MC_OpenSession(ExtHandle, slotID, flags, CallbackData, NotifyProc, ref SessionHandle);
      return result;
   }

   override public uint C_GetSessionInfo(long ExtHandle, uint hSession, IntPtr pInfo)
   {
      uint result = MC_GetSessionInfo(ExtHandle, hSession, pInfo);
      return result;
   }


   override public uint C_CloseSession(long ExtHandle, uint hSession)
   {
      uint result = MC_CloseSession(ExtHandle, hSession);
      return result;
   }

   override public uint C_Login(long ExtHandle, uint hSession, int userType, string pPin, uint ulPinLen)
   {
      uint result = MC_Login(ExtHandle, hSession, userType, pPin, ulPinLen);
      return result;
   }

   override public uint C_Logout(long ExtHandle, uint hSession)
   {
      uint result = MC_Logout(ExtHandle, hSession);
      return result;
   }

   override public uint C_FindObjectsInit(long ExtHandle, uint hSession, IntPtr pAttributes, uint ulCount)
   {
      uint result = MC_FindObjectsInit(ExtHandle, hSession, pAttributes, ulCount);
      return result;
   }

   override public uint C_FindObjects(long ExtHandle, uint hSession, ref uint phObject, uint ulMaxObjectCount, ref uint pulObjectCount)
   {
      uint result = MC_FindObjects(ExtHandle, hSession, ref phObject, ulMaxObjectCount, ref pulObjectCount);
      return result;
   }
   override public uint C_FindObjects(long ExtHandle, uint hSession, IntPtr phObject, uint ulMaxObjectCount, ref uint pulObjectCount)
   {
      uint result = MC_FindObjects(ExtHandle, hSession, phObject, ulMaxObjectCount, ref pulObjectCount);
      return result;
   }

   override public uint C_FindObjectsFinal(long ExtHandle, uint hSession)
   {
      uint result = MC_FindObjectsFinal(ExtHandle, hSession);
      return result;
   }

   override public uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount)
   {
      uint result = MC_GetAttributeValue(ExtHandle, hSession, hObject, pTemplate, ulCount);
      return result;
   }
   override public uint C_GetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount)
   {
      uint result = MC_GetAttributeValue(ExtHandle, hSession, hObject, ref pTemplate, ulCount);
      return result;
   }

   override public uint C_DestroyObject(long ExtHandle, uint hSession, uint hObject)
   {
      uint result = MC_DestroyObject(ExtHandle, hSession, hObject);
      return result;
   }

   override public uint C_CreateObject(long ExtHandle, uint hSession, IntPtr pTemplate, uint ulCount, ref uint hObject)
   {
      uint result = MC_CreateObject(ExtHandle, hSession, pTemplate, ulCount, ref hObject);
      return result;
   }
   override public uint C_CreateObject(long ExtHandle, uint hSession, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint hObject)
   {
      uint result = MC_CreateObject(ExtHandle, hSession, ref pTemplate, ulCount, ref hObject);
      return result;
   }

   override public uint C_SignInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_SignInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_SignInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_SignInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_Sign(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, ref uint pulSignatureLen)
   {
      uint result = MC_Sign(ExtHandle, hSession, pData, ulDataLen, pSignature, ref pulSignatureLen);
      return result;
   }

   override public uint C_DecryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_DecryptInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_DecryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_DecryptInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, IntPtr pulDataLen)
   {
      uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, pulDataLen);
      return result;
   }
   override public uint C_Decrypt(long ExtHandle, uint hSession, IntPtr pEncryptedData, uint ulEncryptedDataLen, IntPtr pData, ref uint pulDataLen)
   {
      uint result = MC_Decrypt(ExtHandle, hSession, pEncryptedData, ulEncryptedDataLen, pData, ref pulDataLen);
      return result;
   }

   override public uint C_WaitForSlotEvent(long ExtHandle, uint flags, ref uint pSlot, int pReserved)
   {
      uint result = MC_WaitForSlotEvent(ExtHandle, flags, ref pSlot, pReserved);
      return result;
   }

   override public uint C_GetMechanismList(long ExtHandle, uint slotID, IntPtr pMechanismList, ref uint pulCount)
   {
      uint result = MC_GetMechanismList(ExtHandle, slotID, pMechanismList, ref pulCount);
      return result;
   }

   override public uint C_GetMechanismInfo(long ExtHandle, uint slotID, uint mechanism_type, IntPtr pInfo)
   {
      uint result = MC_GetMechanismInfo(ExtHandle, slotID, mechanism_type, pInfo);
      return result;
   }

   override public uint C_InitToken(long ExtHandle, uint slotID, IntPtr pPin, uint ulPinLen, IntPtr pLabel)
   {
      uint result = MC_InitToken(ExtHandle, slotID, pPin, ulPinLen, pLabel);
      return result;
   }

   override public uint C_InitPIN(long ExtHandle, uint hSession, string pPin, uint ulPinLen)
   {
      uint result = MC_InitPIN(ExtHandle, hSession, pPin, ulPinLen);
      return result;
   }

   override public uint C_SetPIN(long ExtHandle, uint hSession, string pOldPin, uint ulOldLen, string pNewPin, uint ulNewLen)
   {
      uint result = MC_SetPIN(ExtHandle, hSession, pOldPin, ulOldLen, pNewPin, ulNewLen);
      return result;
   }


   override public uint C_CloseAllSessions(long ExtHandle, uint slotID)
   {
      uint result = MC_CloseAllSessions(ExtHandle, slotID);
      return result;
   }


   override public uint C_GetOperationState(long ExtHandle, uint hSession, ref Byte pOperationState, ref uint pulOperationStateLen)
   {
      uint result = MC_GetOperationState(ExtHandle, hSession, ref pOperationState, ref pulOperationStateLen);
      return result;
   }


   override public uint C_SetOperationState(long ExtHandle, uint hSession, IntPtr pOperationState, uint ulOperationStateLen, uint hEncryptionKey, uint hAuthenticationKey)
   {
      uint result = MC_SetOperationState(ExtHandle, hSession, pOperationState, ulOperationStateLen, hEncryptionKey, hAuthenticationKey);
      return result;
   }

   override public uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount, ref uint phNewObject)
   {
      uint result = MC_CopyObject(ExtHandle, hSession, hObject, pTemplate, ulCount, ref phNewObject);
      return result;
   }
   override public uint C_CopyObject(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phNewObject)
   {
      uint result = MC_CopyObject(ExtHandle, hSession, hObject, ref pTemplate, ulCount, ref phNewObject);
      return result;
   }

   override public uint C_GetObjectSize(long ExtHandle, uint hSession, uint hObject, ref uint pulSize)
   {
      uint result = MC_GetObjectSize(ExtHandle, hSession, hObject, ref pulSize);
      return result;
   }

   override public uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, IntPtr pTemplate, uint ulCount)
   {
      uint result = MC_SetAttributeValue(ExtHandle, hSession, hObject, pTemplate, ulCount);
      return result;
   }
   override public uint C_SetAttributeValue(long ExtHandle, uint hSession, uint hObject, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount)
   {
      uint result = MC_SetAttributeValue(ExtHandle, hSession, hObject, ref pTemplate, ulCount);
      return result;
   }

   override public uint C_EncryptInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_EncryptInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_EncryptInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_EncryptInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_Encrypt(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pEncryptedData, ref uint pulEncryptedDataLen)
   {
      uint result = MC_Encrypt(ExtHandle, hSession, pData, ulDataLen, pEncryptedData, ref pulEncryptedDataLen);
      return result;
   }

   override public uint C_EncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, IntPtr pEncryptedPart, ref uint pulEncryptedPartLen)
   {
      uint result = MC_EncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, pEncryptedPart, ref pulEncryptedPartLen);
      return result;
   }

   override public uint C_EncryptFinal(long ExtHandle, uint hSession, IntPtr pLastEncryptedPart, ref uint pulLastEncryptedPartLen)
   {
      uint result = MC_EncryptFinal(ExtHandle, hSession, pLastEncryptedPart, ref pulLastEncryptedPartLen);
      return result;
   }

   override public uint C_DecryptUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, IntPtr pPart, ref uint pulPartLen)
   {
      uint result = MC_DecryptUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, pPart, ref pulPartLen);
      return result;
   }

   override public uint C_DecryptFinal(long ExtHandle, uint hSession, IntPtr pLastPart, ref uint pulLastPartLen)
   {
      uint result = MC_DecryptFinal(ExtHandle, hSession, pLastPart, ref pulLastPartLen);
      return result;
   }

   override public uint C_DigestInit(long ExtHandle, uint hSession, IntPtr pMechanism)
   {
      uint result = MC_DigestInit(ExtHandle, hSession, pMechanism);
      return result;
   }
   override public uint C_DigestInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism)
   {
      uint result = MC_DigestInit(ExtHandle, hSession, ref pMechanism);
      return result;
   }

   override public uint C_Digest(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pDigest, ref uint pulDigestLen)
   {
      uint result = MC_Digest(ExtHandle, hSession, pData, ulDataLen, pDigest, ref pulDigestLen);
      return result;
   }

   override public uint C_DigestUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
   {
      uint result = MC_DigestUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
   }

   override public uint C_DigestKey(long ExtHandle, uint hSession, uint hKey)
   {
      uint result = MC_DigestKey(ExtHandle, hSession, hKey);
      return result;
   }

   override public uint C_DigestFinal(long ExtHandle, uint hSession, IntPtr pDigest, ref uint pulDigestLen)
   {
      uint result = MC_DigestFinal(ExtHandle, hSession, pDigest, ref pulDigestLen);
      return result;
   }

   override public uint C_SignUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
   {
      uint result = MC_SignUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
   }

   override public uint C_SignFinal(long ExtHandle, uint hSession, IntPtr pSignature, ref uint pulSignatureLen)
   {
      uint result = MC_SignFinal(ExtHandle, hSession, pSignature, ref pulSignatureLen);
      return result;
   }

   override public uint C_SignRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_SignRecoverInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_SignRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_SignRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_SignRecover(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, ref Byte pSignature, ref uint pulSignatureLen)
   {
      uint result = MC_SignRecover(ExtHandle, hSession, pData, ulDataLen, ref pSignature, ref pulSignatureLen);
      return result;
   }

   override public uint C_VerifyInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_VerifyInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_VerifyInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_VerifyInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_Verify(long ExtHandle, uint hSession, IntPtr pData, uint ulDataLen, IntPtr pSignature, uint ulSignatureLen)
   {
      uint result = MC_Verify(ExtHandle, hSession, pData, ulDataLen, pSignature, ulSignatureLen);
      return result;
   }

   override public uint C_VerifyUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen)
   {
      uint result = MC_VerifyUpdate(ExtHandle, hSession, pPart, ulPartLen);
      return result;
   }

   override public uint C_VerifyFinal(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen)
   {
      uint result = MC_VerifyFinal(ExtHandle, hSession, pSignature, ulSignatureLen);
      return result;
   }

   override public uint C_VerifyRecoverInit(long ExtHandle, uint hSession, IntPtr pMechanism, uint hKey)
   {
      uint result = MC_VerifyRecoverInit(ExtHandle, hSession, pMechanism, hKey);
      return result;
   }
   override public uint C_VerifyRecoverInit(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hKey)
   {
      uint result = MC_VerifyRecoverInit(ExtHandle, hSession, ref pMechanism, hKey);
      return result;
   }

   override public uint C_VerifyRecover(long ExtHandle, uint hSession, IntPtr pSignature, uint ulSignatureLen, ref Byte pData, ref uint pulDataLen)
   {
      uint result = MC_VerifyRecover(ExtHandle, hSession, pSignature, ulSignatureLen, ref pData, ref pulDataLen);
      return result;
   }

   override public uint C_DigestEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref Byte pEncryptedPart, ref uint pulEncryptedPartLen)
   {
      uint result = MC_DigestEncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, ref pEncryptedPart, ref pulEncryptedPartLen);
      return result;
   }

   override public uint C_DecryptDigestUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref Byte pPart, ref uint pulPartLen)
   {
      uint result = MC_DecryptDigestUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, ref pPart, ref pulPartLen);
      return result;
   }

   override public uint C_SignEncryptUpdate(long ExtHandle, uint hSession, IntPtr pPart, uint ulPartLen, ref Byte pEncryptedPart, ref uint pulEncryptedPartLen)
   {
      uint result = MC_SignEncryptUpdate(ExtHandle, hSession, pPart, ulPartLen, ref pEncryptedPart, ref pulEncryptedPartLen);
      return result;
   }

   override public uint C_DecryptVerifyUpdate(long ExtHandle, uint hSession, IntPtr pEncryptedPart, uint ulEncryptedPartLen, ref Byte pPart, ref uint pulPartLen)
   {
      uint result = MC_DecryptVerifyUpdate(ExtHandle, hSession, pEncryptedPart, ulEncryptedPartLen, ref pPart, ref pulPartLen);
      return result;
   }

   override public uint C_GenerateKey(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pTemplate, uint ulCount, ref uint phKey)
   {
      uint result = MC_GenerateKey(ExtHandle, hSession, pMechanism, pTemplate, ulCount, ref phKey);
      return result;
   }
   override public uint C_GenerateKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulCount, ref uint phKey)
   {
      uint result = MC_GenerateKey(ExtHandle, hSession, ref pMechanism, ref pTemplate, ulCount, ref phKey);
      return result;
   }

   override public uint C_GenerateKeyPair(long ExtHandle, uint hSession, IntPtr pMechanism, IntPtr pPublicKeyTemplate, uint ulPublicKeyAttributeCount, IntPtr pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
   {
      uint result = MC_GenerateKeyPair(ExtHandle, hSession, pMechanism, pPublicKeyTemplate, ulPublicKeyAttributeCount, pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
      return result;
   }
   override public uint C_GenerateKeyPair(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, ref SBPKCS11Common.TPKCS11Attribute pPublicKeyTemplate, uint ulPublicKeyAttributeCount, ref SBPKCS11Common.TPKCS11Attribute pPrivateKeyTemplate, uint ulPrivateKeyAttributeCount, ref uint phPublicKey, ref uint phPrivateKey)
   {
      uint result = MC_GenerateKeyPair(ExtHandle, hSession, ref pMechanism, ref pPublicKeyTemplate, ulPublicKeyAttributeCount, ref pPrivateKeyTemplate, ulPrivateKeyAttributeCount, ref phPublicKey, ref phPrivateKey);
      return result;
   }

   override public uint C_WrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hWrappingKey, uint hKey, ref Byte pWrappedKey, ref uint pulWrappedKeyLen)
   {
      uint result = MC_WrapKey(ExtHandle, hSession, pMechanism, hWrappingKey, hKey, ref pWrappedKey, ref pulWrappedKeyLen);
      return result;
   }
   override public uint C_WrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hWrappingKey, uint hKey, ref Byte pWrappedKey, ref uint pulWrappedKeyLen)
   {
      uint result = MC_WrapKey(ExtHandle, hSession, ref pMechanism, hWrappingKey, hKey, ref pWrappedKey, ref pulWrappedKeyLen);
      return result;
   }

   override public uint C_UnwrapKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey)
   {
      uint result = MC_UnwrapKey(ExtHandle, hSession, pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen, pTemplate, ulAttributeCount, ref phKey);
      return result;
   }
   override public uint C_UnwrapKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hUnwrappingKey, IntPtr pWrappedKey, uint ulWrappedKeyLen, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey)
   {
      uint result = MC_UnwrapKey(ExtHandle, hSession, ref pMechanism, hUnwrappingKey, pWrappedKey, ulWrappedKeyLen, ref pTemplate, ulAttributeCount, ref phKey);
      return result;
   }

   override public uint C_DeriveKey(long ExtHandle, uint hSession, IntPtr pMechanism, uint hBaseKey, IntPtr pTemplate, uint ulAttributeCount, ref uint phKey)
   {
      uint result = MC_DeriveKey(ExtHandle, hSession, pMechanism, hBaseKey, pTemplate, ulAttributeCount, ref phKey);
      return result;
   }
   override public uint C_DeriveKey(long ExtHandle, uint hSession, ref SBPKCS11Common.SB_CK_MECHANISM pMechanism, uint hBaseKey, ref SBPKCS11Common.TPKCS11Attribute pTemplate, uint ulAttributeCount, ref uint phKey)
   {
      uint result = MC_DeriveKey(ExtHandle, hSession, ref pMechanism, hBaseKey, ref pTemplate, ulAttributeCount, ref phKey);
      return result;
   }

   override public uint C_SeedRandom(long ExtHandle, uint hSession, IntPtr pSeed, uint ulSeedLen)
   {
      uint result = MC_SeedRandom(ExtHandle, hSession, pSeed, ulSeedLen);
      return result;
   }

   override public uint C_GenerateRandom(long ExtHandle, uint hSession, IntPtr pRandomData, uint ulRandomLen)
   {
      uint result = MC_GenerateRandom(ExtHandle, hSession, pRandomData, ulRandomLen);
      return result;
   }

   override public uint C_GetFunctionStatus(long ExtHandle, uint hSession)
   {
      uint result = MC_GetFunctionStatus(ExtHandle, hSession);
      return result;
   }

   override public uint C_CancelFunction(long ExtHandle, uint hSession)
   {
      uint result = MC_CancelFunction(ExtHandle, hSession);
      return result;
   }


}
}
