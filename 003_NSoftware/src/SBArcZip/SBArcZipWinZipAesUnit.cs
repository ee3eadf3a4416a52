/*
 * Provides WinZip AES stages for ZIP entries. The shared base resolves the password and derives
 * key bytes with a PBKDF2 loop over a keyed-hash PRF at 1000 iterations. It also owns the HMAC and
 * AES contexts and counter buffers, releasing them in Destroy after closing any open run. At the
 * start of each run, the decrypting unit picks the salt size from the entry's AES key size, clears
 * its header and authentication state, and computes how many payload bytes follow the salt.
 */
using SBHashFunction;
using SBSymmetricCrypto;
using System;
namespace SBArcZip
{
    internal class TElZipWinZipAesDecryptingUnit : TElZipWinZipAesBaseUnit
    {
        protected uint FSaltSize;
        protected byte[] FHeaderData;
        protected bool FHeaderRead;
        protected bool FAuthCodeRead;
        /// <summary>
        /// Bytes of the entry's compressed data left after the salt and a further 12 bytes; for a
        /// 256-bit key and CompressedSize 1000, this is 1000 - 16 - 12 = 972.
        /// </summary>
        protected ulong FDataToProcess;
        protected byte[] FStreamHMAC;
        public TElZipWinZipAesDecryptingUnit() : base()
        {
        }

        public override void Destroy()
        {
            // An unfinished run is closed before the buffers are released.
            if (FProcessingInProgress)
                FinalizeProcessing();
            SBUtils.__Global.ReleaseArray(ref FHeaderData);
            SBUtils.__Global.ReleaseArray(ref FStreamHMAC);
            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // Key size 128, 192 or 256 selects an 8, 12 or 16 byte salt, and any other value
            // throws EElZipError; ProcessingEntry must be set before this call.
            if (FProcessingEntry.WinZipAesKeySize == 128u)
                FSaltSize = 8U;
            else if (FProcessingEntry.WinZipAesKeySize == 192u)
                FSaltSize = 12U;
            else if (FProcessingEntry.WinZipAesKeySize == 256u)
                FSaltSize = 16U;
            else
                throw new SBZipUtils.EElZipError(124944, "Invalid key size");
            FHeaderRead = false;
            // Header and HMAC buffers are emptied so state from an earlier run is not reused.
            SBUtils.__Global.SetLength(ref FHeaderData, 0);
            FDataToProcess = FProcessingEntry.CompressedSize - FSaltSize - 12UL;
            SBUtils.__Global.SetLength(ref FStreamHMAC, 0);
            FAuthCodeRead = false;
        }

        public override void FinalizeProcessing()
        {
            base.FinalizeProcessing();
        }
    }

    internal class TElZipWinZipAesBaseUnit : TElZipProcessingUnit
    {
        protected string FPassword;
        protected TSBZipPasswordNeededEvent FOnPasswordNeeded;
        protected TElHashFunction FHMACCtx;
        protected TElHMACKeyMaterial FHMACKey;
        protected TElSymmetricCrypto FAESCtx;
        protected TElSymmetricKeyMaterial FAESKey;
        protected byte[] FCTRTail;
        protected byte[] FCounter;
        protected bool FUseOwnCtr;

        /// <summary>
        /// Computes one keyed hash of Salt under APassword. It creates and frees its own key and
        /// hash objects on every call, even if Update or Finish throws.
        /// </summary>
        protected byte[] PRFHMACSHA1(byte[] APassword, byte[] Salt)
        {
            TElHashFunction Hash;
            var Key = new TElHMACKeyMaterial(FCryptoProviderManager, null);
            Key.Key = APassword;
            Hash = new TElHashFunction(29441, Key, FCryptoProviderManager, null);
            try
            {
                Hash.Update(Salt);
                return Hash.Finish();
            }
            finally
            {
                object Obj = Hash;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Key;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        protected byte[] DeriveKeyPBKDF2(byte[] APassword, byte[] Salt, int KeySize)
        {
            byte[] result = null;
            byte[] T = null;
            byte[] U = null;
            int IndexBlockCount, MaxC, I, J;
            int To1;
            IndexBlockCount = (KeySize - 1) / 20 + 1;
            byte[] DK = default;
            SBUtils.__Global.SetLength(ref DK, IndexBlockCount * 20);
            SBUtils.__Global.SetLength(ref T, 20);
            To1 = IndexBlockCount - 1;
            I = 0;
            if (0 <= To1)
            {
                do
                {
                    SBUtils.__Global.FillByteArray(T, 0, 20, 0);
                    // A null Salt is treated as empty, so U then holds only the four-byte block
                    // number.
                    SBUtils.__Global.SetLength(ref U, ((Salt != null) ? Salt.Length : 0) + 4);
                    SBUtils.__Global.SBMove(Salt, 0, U, 0, (Salt != null) ? Salt.Length : 0);
                    SBUtils.__Global.GetBytes32(Convert.ToUInt32(I + 1), ref U, (Salt != null) ? Salt.Length : 0);
                    MaxC = 999;
                    var to3 = MaxC;
                    for (J = 0; J <= to3; J++)
                    {
                        U = PRFHMACSHA1(APassword, U);
                        var to2 = 19;
                        // IndexBlockCount is reused as the byte index here; the outer loop's bound
                        // was already copied into To1, so the block count is unaffected. Only the
                        // first 20 bytes of each PRF output are read.
                        for (IndexBlockCount = 0; IndexBlockCount <= to2; IndexBlockCount++)
                            T[IndexBlockCount] = Convert.ToByte(T[IndexBlockCount] ^ U[IndexBlockCount]);
                    }
                    SBUtils.__Global.SBMove(T, 0, DK, I * 20, 20);
                    I += 1;
                }
                while (I != To1 + 1);
            }
            SBUtils.__Global.SetLength(ref DK, KeySize);
            SBUtils.__Global.ReleaseArrays(ref T, ref U);
            result = DK;
            return result;
        }

        /// <summary>
        /// A non-empty stored password wins. Otherwise the OnPasswordNeeded handler decides, and
        /// with neither, an empty passphrase and Cancel = true are returned.
        /// </summary>
        protected void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
        {
            if (FPassword != null && FPassword.Length > 0)
            {
                Passphrase = FPassword;
                Cancel = false;
            }
            else if (FOnPasswordNeeded != null)
                FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
            else
            {
                Passphrase = "";
                Cancel = true;
            }
        }

        public TElZipWinZipAesBaseUnit() : base()
        {
            FOnPasswordNeeded = null;
            FPassword = "";
            FHMACCtx = null;
            FHMACKey = null;
            FAESCtx = null;
            FAESKey = null;
            SBUtils.__Global.SetLength(ref FCounter, 0);
            SBUtils.__Global.SetLength(ref FCTRTail, 0);
            FUseOwnCtr = false;
        }

        public override void Destroy()
        {
            if (FProcessingInProgress)
                FinalizeProcessing();
            object Obj;
            // Each key object is freed together with its context, under the context's null check.
            if (FHMACCtx != null)
            {
                Obj = FHMACCtx;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FHMACCtx = Obj as TElHashFunction;
                Obj = FHMACKey;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FHMACKey = Obj as TElHMACKeyMaterial;
            }
            if (FAESCtx != null)
            {
                Obj = FAESCtx;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FAESCtx = Obj as TElSymmetricCrypto;
                Obj = FAESKey;
                SBUtils.__Global.FreeAndNil(ref Obj);
                FAESKey = Obj as TElSymmetricKeyMaterial;
            }
            SBUtils.__Global.ReleaseArray(ref FCTRTail);
            SBUtils.__Global.ReleaseArray(ref FCounter);
            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            // With the FIPS-compliant provider manager, the counter and tail buffers are emptied
            // and FUseOwnCtr is set for this run; with any other manager or none, it is cleared.
            if (FCryptoProviderManager != null && FCryptoProviderManager is SBCryptoProvManager.TElFIPSCompliantCryptoProviderManager)
            {
                SBUtils.__Global.SetLength(ref FCounter, 0);
                SBUtils.__Global.SetLength(ref FCTRTail, 0);
                FUseOwnCtr = true;
            }
            else
                FUseOwnCtr = false;
        }

        public string Password
        {
            get
            {
                return FPassword;
            }

            set
            {
                FPassword = value;
            }
        }

        public TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            get
            {
                return FOnPasswordNeeded;
            }

            set
            {
                FOnPasswordNeeded = value;
            }
        }
    }
}
