/*
 * Processing unit that recovers data from an RSA-encrypted block on the stack. It first decrypts
 * an embedded Base64 blob with the same CFB8 cipher, key and IV scheme as the other symmetric
 * unit, and decodes the result as an RSA public key. It then RSA-decrypts the popped bytes with
 * that modulus and exponent and pushes the recovered bytes. The result is 38 on success, 3 when
 * RSA decryption reports failure, 93 on a length mismatch and 43 on any exception.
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
    internal class SB_SWS_C_85F4C6CB : TElSwSBaseProcessingUnit
    {
        public override int Process(SBLists.ArrayList Stack)
        {
            int expectedLength;
            byte[] encrypted;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey key;
            SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory;
            byte[] keyBytes, encryptedKey;

            byte[] D = null, D1 = null, D2 = null, D3 = null;
            int result;
            int len;
            int exponentLen = 0;
            // The expected length is on top of the stack and the encrypted bytes lie below it.
            // Both are popped before any check, so the stack is consumed the same way on every
            // path.
            expectedLength = (int)__Global.SwSPopInteger(Stack);
            encrypted = __Global.SwSPopByteArray(Stack);
            // A null array counts as length 0, so a null block with an expected length of 0 passes
            // this check and goes on to decryption.
            if ((((byte[])encrypted) == null ? 0 : ((System.Array)((byte[])encrypted)).Length) != expectedLength)
            {
                // Nothing is pushed on this path or in the catch block. A value is pushed only
                // after the RSA step completes, so a following unit gets no pushed value after 93
                // or 43.
                result = 93;
            }
            else
            {
                try
                {
                    encryptedKey = SBEncoding.__Global.Base64DecodeArray("wtj+FfsB4SjDkUPHDUARJ7iNwayw+mF0prBO27Sr5wBfNoarA3R2VQ8vLyQqzh/6lUdrYjFwGobWax5/W9gdabHjjDuJ4pVecjTTyjoFBfu+jsTj+I9SEkCgnnVn+XqtkSAyZsrUv5Tu678IS+ad6wxGIAvsdeniabzB7KwA5rX/f/ozGisQBKo9aNEuDcqmOJJwmELcRw9TUWrrJ1Cp++aW8zQj3s+6I0LanFsam/LM4sVj+7bJdy7rOQHLkENESpjYX8nP6GicCmYm9YD1GUA+osW5S4QP+GSgfnGksmBoWsYcfMqGknQiVd/ExfBjcrBTsLVM1Ycj9ortHpTaaDhsipxEIWBTOMCg1PCnlBlgKT0NVc78KIiIiCKEBp3tV/Jk0jj9");
                    factory = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupDisable);
                    object tmp2;
                    try
                    {
                        crypto = factory.CreateInstance(28677, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8);
                        try
                        {
                            key = new SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(SBCryptoProvBuiltIn.__Global.BuiltInCryptoProvider());
                            try
                            {
                                // Bytes 0-15 of the decoded hex string form the key and bytes
                                // 16-31 the IV.
                                keyBytes = SBEncoding.__Global.Base16DecodeString("KEY_AND_IV_HEX_PLACEHOLDER");
                                key.Value = __Global.CloneArray((byte[])keyBytes, 0, 16);
                                key.IV = __Global.CloneArray((byte[])keyBytes, 16, 16);
                                crypto.KeyMaterial = key;
                                len = 0;
                                // This is a two-pass call. The first run, with null D and len 0,
                                // yields the length used to size D, and the second fills D with
                                // the decoded key blob.
                                crypto.Decrypt((byte[])encryptedKey, 0, (((byte[])encryptedKey) == null ? 0 : ((System.Array)((byte[])encryptedKey)).Length), ref D, 0, ref len);
                                __Global.SetLength(ref D, len);
                                crypto.Decrypt((byte[])encryptedKey, 0, (((byte[])encryptedKey) == null ? 0 : ((System.Array)((byte[])encryptedKey)).Length), ref D, 0, ref len);
                                __Global.SetLength(ref D, len);
                            }
                            finally
                            {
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
                    int modulusLen = 0;
                    // DecodePublicKey follows the same size-then-fill pattern. The first call
                    // reports modulusLen and exponentLen, D1 and D2 are sized to them, and the
                    // second call fills them. D3 receives a third output that is not used
                    // afterwards.
                    SBRSA.__Global.DecodePublicKey(D, ref D1, ref modulusLen, ref D2, ref exponentLen, ref D3, false);
                    __Global.SetLength(ref D1, modulusLen);
                    __Global.SetLength(ref D2, exponentLen);
                    SBRSA.__Global.DecodePublicKey(D, ref D1, ref modulusLen, ref D2, ref exponentLen, ref D3, false);
                    __Global.SetLength(ref D1, modulusLen);
                    __Global.SetLength(ref D2, exponentLen);
                    len = 0;
                    // D is emptied so it can serve as the output buffer of the RSA step. The key
                    // blob it held is no longer read once D1 and D2 hold the modulus and exponent.
                    __Global.SetLength(ref D, 0);
                    // The boolean from this first call is ignored because the call only serves to
                    // set len. The repeated call below decides between 38 and 3.
                    SBRSA.__Global.Decrypt((byte[])encrypted, (byte[])D1, (byte[])D2, ref D, ref len, (SBRSA.TElRSAAntiTimingParams)null);
                    __Global.SetLength(ref D, len);
                    if (SBRSA.__Global.Decrypt((byte[])encrypted, (byte[])D1, (byte[])D2, ref D, ref len, (SBRSA.TElRSAAntiTimingParams)null))
                    {
                        __Global.SetLength(ref D, len);
                        result = 38;
                    }
                    else
                    {
                        result = 3;
                    }
                    // D is pushed on both the 38 and the 3 outcome. After 3, it holds whatever the
                    // failed call left in the buffer sized by the first pass.
                    __Global.SwSPushByteArray(Stack, D);
                }
                catch (Exception)
                {
                    result = 43;
                }
            }
            return result;

        }


        public override TElSwSBaseProcessingUnit.MetaClass GetMetaClass()
        {
            return SB_SWS_C_85F4C6CB.MetaClass.Instance;
        }


        public class MetaClass : TElSwSBaseProcessingUnit.MetaClass
        {
            public static readonly MetaClass Instance;
            
            protected MetaClass() : base()
            {
            }

            
            static MetaClass()
            {
                  SB_SWS_C_85F4C6CB.MetaClass.Instance = new SB_SWS_C_85F4C6CB.MetaClass();
            }


            public override System.Type ActualType()
            {
                return typeof(SB_SWS_C_85F4C6CB);
            }

            
            public override object @new()
            {
                return new SB_SWS_C_85F4C6CB();
            }
        }

    }
}
