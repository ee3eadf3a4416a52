using System;
using System.IO;
using SBAlgorithmIdentifier;
using SBBaseClasses;
using SBPublicKeyCrypto;
using SBX509Ext;

namespace SBX509
{
    public partial class TElX509Certificate : TSBControlBase {
      /// <summary>
      /// Shows the certificate in the Windows certificate dialog and returns whether the dialog
      /// call succeeded. Owner is passed as the parent window handle.
      /// </summary>
      public bool View(System.IntPtr Owner)
      {
        SBWinCertStorage.TElWinCertStorage MemStore = null;

        TElX509Certificate Cert;
        SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT cvcs;
        uint Dummy = 0;
        System.IntPtr P;
        bool result = false;
        object refParam;

        MemStore = null;
        Cert = this;
        // The dialog needs a CryptoAPI context. A certificate without a handle is first added to a
        // temporary in-memory store, and the store's copy is shown instead.
        if (Cert.CertHandle == System.IntPtr.Zero)
        {
          try
          {
            MemStore = new SBWinCertStorage.TElWinCertStorage();
            MemStore.StorageType = SBWinCertStorage.TSBStorageType.stMemory;
            MemStore.Add(this, true);
            Cert = MemStore[0];
          }
          catch (Exception E)
          {
            // If the handler does not ask for a rethrow, the failure is reported as false without
            // showing anything.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
            {
              throw;
            }
            return result;
          }
        }

        try
        {
          cvcs = new SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT();
          try
          {
            // dwSize must hold the marshalled size of the structure.
            cvcs.dwSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf((object)cvcs);
            cvcs.hwndParent = Owner;
            // Every optional member is zeroed, so the dialog opens with defaults: no title,
            // purposes, extra stores or extra pages.
            cvcs.dwFlags = 0;
            cvcs.szTitle = null;
            cvcs.pCertContext = Cert.CertHandle;
            cvcs.cPurposes = 0;
            cvcs.Union = System.IntPtr.Zero;
            cvcs.fpCryptProviderDataTrustedUsage = 0;
            cvcs.idxSigner = 0;
            cvcs.idxCert = 0;
            cvcs.fCounterSigner = 0;
            cvcs.idxCounterSigner = 0;
            cvcs.cStores = 0;
            cvcs.rgszPurposes = System.IntPtr.Zero;
            cvcs.rghStores = System.IntPtr.Zero;
            cvcs.cPropSheetPages = 0;
            cvcs.rgPropSheetPages = System.IntPtr.Zero;
            cvcs.nStartPage = 0;
            // The structure is marshalled into unmanaged memory for the call. That memory is freed
            // even if the call throws.
            P = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf((object)cvcs));
            try
            {
              System.Runtime.InteropServices.Marshal.StructureToPtr((object)cvcs, P, false);
              result = (SBWinCrypt.__Global.CryptUIDlgViewCertificate(P, ref Dummy) != 0);
            }
            finally
            {
              System.Runtime.InteropServices.Marshal.FreeHGlobal(P);
            }
          }
          finally
          {
            refParam = cvcs;
            SBUtils.__Global.FreeAndNil(ref refParam);
            cvcs = (SBWinCrypt.CRYPTUI_VIEWCERTIFICATE_STRUCT)refParam;
          }
        }
        finally
        {
          // The temporary store exists only when a handle had to be created. Freeing it ends the
          // lifetime of the store's copy, so this happens after the dialog returns.
          if (MemStore != null)
          {
            refParam = MemStore;
            SBUtils.__Global.FreeAndNil(ref refParam);
            MemStore = (SBWinCertStorage.TElWinCertStorage)refParam;
          }
        }

        return result;
      }
    }
}
