/*
 * Processing unit that pops an encrypted byte array and decrypts it with the built-in symmetric
 * provider in CFB8 mode, using a key and IV taken from an embedded hex string. It then pushes the
 * plaintext back onto the stack. It returns 14 when decryption completes and 73 when any step
 * throws. The factory, cipher instance and key are created in nested try blocks, so each one is
 * freed even if a later step fails.
 */
using SBBaseClasses;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBEncoding;
using SBLDAPUtils;
using SBLicenseUtils;
using SBLists;
using SBN6Engine;
using SBRSACommon;
using SBRSA;
using SBStrUtils;
using SBUtils;
using System;

namespace SBUtils
{
    internal class SB_SWS_C_454AF610 : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey key;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory;
            byte[] encrypted;
            byte[] D = null;
            byte[] keyBytes;
            int len;
            object tmp2;
            int result;
            try
            {
                encrypted = __Global.SwSPopByteArray(Stack);
                // The hcupDisable policy keeps hardware acceleration out of this factory.
                factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable);
                try
                {
                    // The value 28677 is passed as the algorithm identifier. The unit that decodes
                    // the embedded RSA key uses the same identifier and mode, so the two must
                    // change together.
                    crypto = factory.CreateInstance(28677, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8);
                    try
                    {
                        key = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
                        try
                        {
                            // The decoded bytes must be at least 32 long. Bytes 0-15 become the
                            // key value and bytes 16-31 the IV.
                            keyBytes = SBEncoding.__Global.Base16DecodeString("KEY_AND_IV_HEX_PLACEHOLDER");
                            key.Value = __Global.CloneArray((byte[])keyBytes, 0, 16);
                            key.IV = __Global.CloneArray((byte[])keyBytes, 16, 16);
                            crypto.KeyMaterial = key;
                            len = 0;
                            // This is the sizing pass: D is null and len is 0. The len reported
                            // back is used to allocate D before the second call writes the
                            // plaintext into it.
                            crypto.Decrypt((byte[])encrypted, 0, (((byte[])encrypted) == null ? 0 : ((System.Array)((byte[])encrypted)).Length), ref D, 0, ref len);
                            __Global.SetLength(ref D, len);
                            crypto.Decrypt((byte[])encrypted, 0, (((byte[])encrypted) == null ? 0 : ((System.Array)((byte[])encrypted)).Length), ref D, 0, ref len);
                            // Trims D to the length reported by the second call.
                            __Global.SetLength(ref D, len);
                        }
                        finally
                        {
                            // FreeAndNil takes an object by reference, so each resource goes
                            // through tmp2. The blocks release the key, then the cipher, then the
                            // factory, which is the reverse of the order of creation.
                            tmp2 = key;
                            __Global.FreeAndNil(ref tmp2);
                            key = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey)tmp2;
                        }
                    }
                    finally
                    {
                        tmp2 = crypto;
                        __Global.FreeAndNil(ref tmp2);
                        crypto = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)tmp2;
                    }
                }
                finally
                {
                    tmp2 = factory;
                    __Global.FreeAndNil(ref tmp2);
                    factory = (SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)tmp2;
                }
                result = 14;
            }
            catch (Exception)
            {
                // Any exception lands here. D is still pushed below, so the next unit receives
                // null if the failure came before D was first sized.
                result = 73;
            }
            __Global.SwSPushByteArray(Stack, D);
            return result;
        }

        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_454AF610.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_454AF610.MetaClass.Instance = new SB_SWS_C_454AF610.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_454AF610);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_454AF610();
            }
        }

    }
}
