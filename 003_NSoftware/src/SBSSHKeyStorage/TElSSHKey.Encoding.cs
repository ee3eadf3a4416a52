/*
 * Builds the byte and text encodings used when writing keys: length-prefixed strings and
 * multiprecision integers, base64 text wrapped at 70 characters, and 3DES-CBC encryption or
 * decryption of a blob with a zero IV and no padding. WriteSSH1PublicKey turns two big integers
 * and a comment from the state's key data into one space-separated decimal text line. It writes
 * the result into State.Buffer, or reports the needed size when the buffer is too small.
 * UpdateHeaders keeps the "Subject: " and "Comment: " header lines in step with the stored subject
 * and comment bytes. EncodeSSH1PrivateFields decodes the stored RSA private key, packs selected
 * fields behind four check bytes, pads the result to 8-byte blocks and, given a passphrase,
 * encrypts it in three chained encrypt/decrypt/encrypt passes.
 */
using System;
using SBSSHKeyStorage;
using SBSSHCommon;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBDSA;
using SBStringList;
using SBSymmetricCrypto;
using SBUtils;
using SBRandom;
using SBEncoding;
using SBMath;
using SBASN1;
using SBASN1Tree;
using SBX509;
using SBCustomCertStorage;
using SBBaseClasses;
using SBStrUtils;
namespace SBSSHKeyStorage
{
    public partial class TElSSHKey : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Decrypts Blob in place with 3DES in CBC mode, using an all-zero 8-byte IV and no
        /// padding. Because padding is off, the length of Blob must be a whole number of 8-byte
        /// cipher blocks.
        /// </summary>
        private static void Decrypt3DESBlob(byte[] Key, ref byte[] Blob)
        {

            TEl3DESSymmetricCrypto Crypto = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
            Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
            TElSymmetricKeyMaterial Mtr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
            try
            {
                Mtr.Key = Key;
                Mtr.IV = SBUtils.__Global.ZeroArray(8);
                Crypto.KeyMaterial = Mtr;
                byte[] tmpBuf = null;
                // Decrypt writes its output into Blob itself, so the ciphertext is first copied
                // into tmpBuf to keep input and output as separate arrays.
                int tmpU = ((Blob != null) ? ((System.Array)Blob).Length : 0);
                SBUtils.__Global.SetLength(ref (tmpBuf), tmpU);
                SBUtils.__Global.SBMove(Blob, 0, tmpBuf, 0, tmpU);
                // tmpU is both the input length and, by ref, the output capacity. The plaintext
                // therefore has the same length as the ciphertext.
                Crypto.Decrypt((tmpBuf), 0, tmpU, ref (Blob), 0, ref (tmpU));
                SBUtils.__Global.ReleaseArray(ref (tmpBuf));
            }
            finally
            {
                // Both the cipher and the key material are freed even if decryption throws.
                object Obj = Crypto;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Mtr;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// Returns a 4-byte length prefix followed by the integer bytes, and makes sure the value
        /// starts with a zero byte. Buf must be non-empty, because Buf[0] is read before any length
        /// check.
        /// </summary>
        private static byte[] EncodeMPInt(byte[] Buf)
        {
            byte[] result = null;
            byte[] temp = null;
            // Any leading byte other than zero gets a zero byte in front. For example, {0x80,0x01}
            // becomes the 3-byte body {0x00,0x80,0x01}, and {0x01} also becomes {0x00,0x01}.
            if (Buf[0] != 0)
            {
                SBUtils.__Global.SetLength(ref (temp), ((Buf != null) ? ((System.Array)Buf).Length : 0) + 1);
                temp[0] = 0;
                SBUtils.__Global.SBMove(Buf, 0, temp, 1, ((Buf != null) ? ((System.Array)Buf).Length : 0));
            }
            else
            {
                temp = SBStrUtils.__Global.SBCopy(Buf);
            }
            // The prefix counts the body after the zero byte is added, so it is 3 in the first
            // example above.
            result = SBUtils.__Global.GetBytes32((uint)(((temp != null) ? ((System.Array)temp).Length : 0)));
            byte[] tempResult = SBUtils.__Global.SBConcatArrays(result, temp);
            SBUtils.__Global.ReleaseArrays(ref (result), ref (temp));
            return tempResult;
        }

        /// <summary>
        /// Returns a 4-byte length prefix followed by Buf. A null Buf gives a length of zero.
        /// </summary>
        private static byte[] EncodeString(byte[] Buf)
        {
            byte[] result = SBUtils.__Global.GetBytes32((uint)(((Buf != null) ? ((System.Array)Buf).Length : 0)));
            byte[] tempResult = SBUtils.__Global.SBConcatArrays(result, Buf);
            SBUtils.__Global.ReleaseArray(ref (result));
            return tempResult;
        }

        private static byte[] EncodeStrings(byte[] B1, byte[] B2, byte[] B3)
        {
            // One length prefix covers B1, B2 and B3 together, so the three parts are read back as
            // a single string, not three. Null parts count as zero bytes.
            byte[] result = SBUtils.__Global.GetBytes32((uint)(((B1 != null) ? ((System.Array)B1).Length : 0) + ((B2 != null) ? ((System.Array)B2).Length : 0) + ((B3 != null) ? ((System.Array)B3).Length : 0)));
            byte[] tempResult = SBUtils.__Global.SBConcatArrays(B1, B2, B3);
            byte[] resultResult = SBUtils.__Global.SBConcatArrays(result, tempResult);
            SBUtils.__Global.ReleaseArrays(ref (result), ref (tempResult));
            return resultResult;
        }

        /// <summary>
        /// Converts S to UTF-8 and wraps the bytes as a length-prefixed string. The temporary UTF-8
        /// buffer is released after EncodeString has copied it into the concatenation.
        /// </summary>
        private byte[] EncodeUTF8String(string S)
        {
            byte[] temp = SBStrUtils.__Global.StrToUTF8(S);
            byte[] result = EncodeString(temp);
            SBUtils.__Global.ReleaseArray(ref (temp));
            return result;
        }

        /// <summary>
        /// Replaces Res with a new array holding Res followed by Buf, then releases the old array.
        /// Callers must not keep using the previous reference.
        /// </summary>
        private static void AppendBytes(ref byte[] Res, byte[] Buf)
        {
            byte[] tempObj = Res;
            Res = SBUtils.__Global.SBConcatArrays(tempObj, Buf);
            SBUtils.__Global.ReleaseArray(ref (tempObj));
        }

        /// <summary>
        /// Works like AppendBytes but appends two buffers in one concatenation, in the order Buf1
        /// then Buf2.
        /// </summary>
        private static void AppendBytesPair(ref byte[] Res, byte[] Buf1, byte[] Buf2)
        {
            byte[] tempObj = Res;
            Res = SBUtils.__Global.SBConcatArrays(tempObj, Buf1, Buf2);
            SBUtils.__Global.ReleaseArray(ref (tempObj));
        }

        /// <summary>
        /// Base64-encodes Buf without line breaks, then adds a newline after every 70th character.
        /// The text always ends in exactly one newline.
        /// </summary>
        private static string EncodeBase64Lines(byte[] Buf)
        {
            string result = SBStrUtils.__Global.EmptyString;
            string temp = SBEncoding.__Global.Base64EncodeArray(Buf, false);
            for (int i = 1, stop = ((temp != null) ? temp.Length : 0); i <= stop; i++)
            {
                result = result + new string(temp[i - 1], 1);
                // Example: 140 characters get a newline after characters 70 and 140, and no
                // newline is added at the end. 100 characters get one newline after character 70,
                // and the final check adds one after character 100.
                if (i % 70 == 0)
                    result = result + "\n";
            }
            // Reads the last character, so the base64 text must be non-empty for this index to be
            // valid.
            if (result[((result != null) ? result.Length : 0) - 1] != '\n')
                result = result + "\n";
            return result;
        }

        /// <summary>
        /// Writes a text line into State.Buffer: a decimal bit count, a space, the decimal digits
        /// of n, a space, the decimal digits of e, a space, the comment bytes and a newline. It
        /// returns 0 on success. It returns 3335 with State.Size set to the needed length when the
        /// buffer is too small. It returns 3334 when an exception is handled here.
        /// </summary>
        private static int WriteSSH1PublicKey(ref aev State)
        {
            int Result = default;
            byte[] W = null;
            byte[] s = null;

            try
            {
                TLInt n, e, q, t;
                SBMath.__Global.LCreate(out n);
                SBMath.__Global.LCreate(out e);
                SBMath.__Global.LCreate(out q);
                SBMath.__Global.LCreate(out t);
                try
                {
                    // n is loaded from FRSAPublicExponent and e from FRSAPublicModulus. The bit
                    // count written first is taken from e.
                    SBUtils.__Global.PointerToLInt(ref n, State.hdy.FRSAPublicExponent, ((State.hdy.FRSAPublicExponent != null) ? ((System.Array)State.hdy.FRSAPublicExponent).Length : 0));
                    SBUtils.__Global.PointerToLInt(ref e, State.hdy.FRSAPublicModulus, ((State.hdy.FRSAPublicModulus != null) ? ((System.Array)State.hdy.FRSAPublicModulus).Length : 0));
                    int Bits = (int)(SBMath.__Global.LBitCount(e));
                    SBUtils.__Global.SetLength(ref (W), 8);
                    SBUtils.__Global.SetLength(ref (s), 8);
                    int j = 0;
                    // Digits come out least significant first, so W holds them reversed. For
                    // example, 1024 bits fills W with "4201", and the copy loop then writes "1024"
                    // into s. A bit count of zero writes no digits and leaves a lone space at
                    // s[0].
                    while (Bits > 0)
                    {
                        W[j] = (byte)(Bits % 10 + 48);
                        Bits /= 10;
                        j++;
                    }
                    int i = j;
                    s[i] = 32;
                    for (int stop = i - 1, i1 = 0; i1 <= stop; i1++)
                        s[i1] = W[i - 1 - i1];
                    // i now points just past the space, where the next number starts.
                    i++;
                    Bits = (int)(SBMath.__Global.LBitCount(n));
                    // A b-bit number has at most (b+2)/3 decimal digits. For example, 10 bits
                    // gives 4, enough for 1023. This bounds W and the growth of s, with one byte
                    // extra for the trailing space.
                    SBUtils.__Global.SetLength(ref (W), ((Bits + 2) / 3));
                    SBUtils.__Global.SetLength(ref (s), ((Bits + 2) / 3) + i + 1);
                    j = 0;
                    // Repeated division by 10 peels off one decimal digit per pass, with the
                    // remainder in t.Digits[0]. This consumes n, so n is zero afterwards. A zero
                    // value produces no digits at all.
                    while (!(SBMath.__Global.LNull(n)))
                    {
                        SBMath.__Global.LDivSh(n, 10, q, t);
                        W[j] = (byte)(t.Digits[0] + 48);
                        SBMath.__Global.LCopy(ref n, q);
                        j++;
                    }
                    int k = j;
                    for (int stop = k - 1, j1 = 0; j1 <= stop; j1++)
                        s[i + j1] = W[k - 1 - j1];
                    // The space after the digits is written at s[i+k], and i then moves past it.
                    s[i + k] = 32;
                    i += k + 1;
                    Bits = (int)(SBMath.__Global.LBitCount(e));
                    SBUtils.__Global.SetLength(ref (W), ((Bits + 2) / 3));
                    // This time s is sized without the extra byte. It is resized again below
                    // before the comment and newline are written.
                    SBUtils.__Global.SetLength(ref (s), ((Bits + 2) / 3) + i);
                    j = 0;
                    while (!(SBMath.__Global.LNull(e)))
                    {
                        SBMath.__Global.LDivSh(e, 10, q, t);
                        W[j] = (byte)(t.Digits[0] + 48);
                        SBMath.__Global.LCopy(ref e, q);
                        j++;
                    }
                    k = j;
                    for (int stop = k - 1, j1 = 0; j1 <= stop; j1++)
                        s[i + j1] = W[k - 1 - j1];
                    s[i + k] = 32;
                    i += k + 1;
                    // The comment bytes are copied as they are, and k counts them plus the
                    // terminating newline (byte 10).
                    W = SBUtils.__Global.CloneArray(State.hdy.FComment);
                    k = ((W != null) ? ((System.Array)W).Length : 0) + 1;
                    SBUtils.__Global.SetLength(ref (s), i + k);
                    SBUtils.__Global.SBMove(W, 0, s, i, k - 1);
                    s[i + k - 1] = 10;
                    // The caller's buffer is too small. State.Size reports the exact length
                    // needed, and nothing is copied, so the caller can retry with a larger buffer.
                    if (State.Size < i + k)
                    {
                        State.Size = i + k;
                        Result = 3335;
                        return Result;
                    }
                    State.Size = i + k;
                    SBUtils.__Global.SBMove(s, 0, State.Buffer, 0, State.Size);
                    Result = 0;
                    return Result;
                }
                finally
                {
                    SBMath.__Global.LDestroy(ref (n));
                    SBMath.__Global.LDestroy(ref (e));
                    SBMath.__Global.LDestroy(ref (q));
                    SBMath.__Global.LDestroy(ref (t));
                    SBUtils.__Global.ReleaseArrays(ref (s), ref (W));
                }
            }
            catch (System.Exception E)
            {
                // When DefaultExceptionHandler returns true the exception propagates. Otherwise it
                // is turned into error code 3334.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    throw;
                Result = 3334;
                return Result;
            }
        }

        /// <summary>
        /// For each header starting with "Subject: " or "Comment: ", rewrites the line when its
        /// value differs from FSubject or FComment. Afterwards it adds a missing header, but only
        /// when the stored value is non-empty.
        /// </summary>
        private static void UpdateHeaders(ref aev State)
        {
            int E = 0;
            byte[] Value = null;
            bool SubjectFound = false, CommentFound = false;

            for (int stop = State.hdy.FHeaders.Count - 1, i = 0; i <= stop; i++)
                if (SBStrUtils.__Global.StringStartsWith(State.hdy.FHeaders[i], "Subject: "))
                {
                    // E is the UTF-8 byte length of the header. 9 is the byte length of the
                    // "Subject: " prefix, so Value holds just the header value. For example,
                    // "Subject: ab" gives E=11 and a 2-byte value.
                    E = ((SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i]) != null) ? ((System.Array)SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i])).Length : 0);
                    SBUtils.__Global.SetLength(ref (Value), E - 9);
                    SBUtils.__Global.SBMove(SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i]), 9, Value, 0, ((Value != null) ? ((System.Array)Value).Length : 0));
                    // The value is compared byte-wise with the stored subject, and the line is
                    // rebuilt only when the length or the content differs. Every matching header
                    // is handled this way, so duplicates are all rewritten.
                    if (((Value != null) ? ((System.Array)Value).Length : 0) != ((State.hdy.FSubject != null) ? ((System.Array)State.hdy.FSubject).Length : 0) || !(SBUtils.__Global.CompareMem(Value, 0, State.hdy.FSubject, 0, ((Value != null) ? ((System.Array)Value).Length : 0))))
                        State.hdy.FHeaders[i] = "Subject: " + SBStrUtils.__Global.UTF8ToStr(State.hdy.FSubject);
                    // An existing header counts as found even if FSubject is empty. The line is
                    // then rewritten to the bare prefix rather than removed.
                    SubjectFound = true;
                }
                else
                    if (SBStrUtils.__Global.StringStartsWith(State.hdy.FHeaders[i], "Comment: "))
                    {
                        E = ((SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i]) != null) ? ((System.Array)SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i])).Length : 0);
                        SBUtils.__Global.SetLength(ref (Value), E - 9);
                        SBUtils.__Global.SBMove(SBStrUtils.__Global.StrToUTF8(State.hdy.FHeaders[i]), 9, Value, 0, ((Value != null) ? ((System.Array)Value).Length : 0));
                        if (((Value != null) ? ((System.Array)Value).Length : 0) != ((State.hdy.FComment != null) ? ((System.Array)State.hdy.FComment).Length : 0) || !(SBUtils.__Global.CompareMem(Value, 0, State.hdy.FComment, 0, ((Value != null) ? ((System.Array)Value).Length : 0))))
                            State.hdy.FHeaders[i] = "Comment: " + SBStrUtils.__Global.UTF8ToStr(State.hdy.FComment);
                        CommentFound = true;
                    }
            // A new header is added only when none was found and the stored value is non-empty, so
            // an empty subject never creates a line.
            if (!SubjectFound && ((State.hdy.FSubject != null) ? ((System.Array)State.hdy.FSubject).Length : 0) > 0)
                State.hdy.FHeaders.Add("Subject: " + SBStrUtils.__Global.UTF8ToStr(State.hdy.FSubject));
            if (!CommentFound && ((State.hdy.FComment != null) ? ((System.Array)State.hdy.FComment).Length : 0) > 0)
                State.hdy.FHeaders.Add("Comment: " + SBStrUtils.__Global.UTF8ToStr(State.hdy.FComment));
            SBUtils.__Global.ReleaseArray(ref (Value));
        }

        /// <summary>
        /// Encrypts Blob in place with 3DES-CBC, a zero IV and no padding, mirroring
        /// Decrypt3DESBlob. The Blob length must be a multiple of 8.
        /// </summary>
        private static void Encrypt3DESBlob(ref aew State, byte[] Key, ref byte[] Blob)
        {

            TEl3DESSymmetricCrypto Crypto = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode.cmCBC, null);
            Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
            TElSymmetricKeyMaterial Mtr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
            try
            {
                Mtr.Key = Key;
                Mtr.IV = SBUtils.__Global.ZeroArray(8);
                Crypto.KeyMaterial = Mtr;
                int S = ((Blob != null) ? ((System.Array)Blob).Length : 0);
                // Input and output are the same array, and S serves as both the input length and
                // the output capacity.
                Crypto.Encrypt(Blob, 0, S, ref (Blob), 0, ref (S));
            }
            finally
            {
                object Obj = Crypto;
                SBUtils.__Global.FreeAndNil(ref Obj);
                Obj = Mtr;
                SBUtils.__Global.FreeAndNil(ref Obj);
            }
        }

        /// <summary>
        /// Returns the packed private fields, encrypted when State.Passphrase is non-empty. Returns
        /// an empty array if the key blob cannot be decoded or any field comes back with a size of
        /// zero.
        /// </summary>
        private static byte[] EncodeSSH1PrivateFields(ref aew State)
        {
            byte[] result = default;
            byte[] Modulus = null, PublicExponent = null, PrivateExponent = null, Prime1 = null, Prime2 = null, Coefficient = null, Exponent1 = null, Exponent2 = null, AllFields = null, Digest = null, KeyBuf = null;

            SBUtils.__Global.SetLength(ref (result), 0);
            int ModulusSize = 0, PublicExponentSize = 0, PrivateExponentSize = 0, Prime1Size = 0, Prime2Size = 0, CoefficientSize = 0, Exponent1Size = 0, Exponent2Size = 0;
            try
            {
                int Offset, Skip, TotalSize;
                uint Value;
                object Obj;
                SBPublicKeyCrypto.TElRSAKeyMaterial RSAMtr = new SBPublicKeyCrypto.TElRSAKeyMaterial();
                try
                {
                    // The first call passes null buffers, only to learn the size of each RSA
                    // component.
                    RSAMtr.DecodePrivateKey(State.hdz.FKeyBlob, 0, ((State.hdz.FKeyBlob != null) ? ((System.Array)State.hdz.FKeyBlob).Length : 0), ref (Modulus), 0, ref (ModulusSize), ref (PublicExponent), 0, ref (PublicExponentSize), ref (PrivateExponent), 0, ref (PrivateExponentSize), ref (Prime1), 0, ref (Prime1Size), ref (Prime2), 0, ref (Prime2Size), ref (Exponent1), 0, ref (Exponent1Size), ref (Exponent2), 0, ref (Exponent2Size), ref (Coefficient), 0, ref (CoefficientSize));
                    if (ModulusSize <= 0 || PublicExponentSize <= 0 || PrivateExponentSize <= 0 || Prime1Size <= 0 || Prime2Size <= 0 || Exponent1Size <= 0 || Exponent2Size <= 0 || CoefficientSize <= 0)
                    {
                        return result;
                    }
                    // Each buffer is now allocated to its reported size before the second call
                    // fills it.
                    SBUtils.__Global.SetLength(ref (Modulus), ModulusSize);
                    SBUtils.__Global.SetLength(ref (PublicExponent), PublicExponentSize);
                    SBUtils.__Global.SetLength(ref (PrivateExponent), PrivateExponentSize);
                    SBUtils.__Global.SetLength(ref (Prime1), Prime1Size);
                    SBUtils.__Global.SetLength(ref (Prime2), Prime2Size);
                    SBUtils.__Global.SetLength(ref (Coefficient), CoefficientSize);
                    SBUtils.__Global.SetLength(ref (Exponent1), Exponent1Size);
                    SBUtils.__Global.SetLength(ref (Exponent2), Exponent2Size);
                    if (!(RSAMtr.DecodePrivateKey(State.hdz.FKeyBlob, 0, ((State.hdz.FKeyBlob != null) ? ((System.Array)State.hdz.FKeyBlob).Length : 0), ref (Modulus), 0, ref (ModulusSize), ref (PublicExponent), 0, ref (PublicExponentSize), ref (PrivateExponent), 0, ref (PrivateExponentSize), ref (Prime1), 0, ref (Prime1Size), ref (Prime2), 0, ref (Prime2Size), ref (Exponent1), 0, ref (Exponent1Size), ref (Exponent2), 0, ref (Exponent2Size), ref (Coefficient), 0, ref (CoefficientSize))))
                    {
                        return result;
                    }
                }
                finally
                {
                    Obj = RSAMtr;
                    SBUtils.__Global.FreeAndNil(ref (Obj));
                }
                // The allocation allows 4 check bytes plus a 2-byte length and the full stored
                // size for each of the four fields written. Trimmed leading bytes only shrink the
                // used part, which Offset tracks.
                SBUtils.__Global.SetLength(ref (AllFields), 4 + PrivateExponentSize + 2 + Prime1Size + 2 + Prime2Size + 2 + CoefficientSize + 2);
                // The check block is two random bytes written twice, so bytes 0-1 equal bytes 2-3.
                // Only the low 16 bits of Value are used.
                Value = SBRandom.__Global.SBRndGenerate(65535u);
                AllFields[0] = (byte)((Value >> 8) & 0xFF);
                AllFields[1] = (byte)(Value & 0xFF);
                AllFields[2] = (byte)((Value >> 8) & 0xFF);
                AllFields[3] = (byte)(Value & 0xFF);
                Offset = 4;
                // The value from hdq is written as a 2-byte big-endian count and treated as a bit
                // count: only the last (Value+7)>>3 bytes of the field are copied. For example, a
                // 129-byte field with Value 1024 keeps 128 bytes and skips 1.
                Value = (uint)(hdq(ref (State), PrivateExponent));
                Skip = PrivateExponentSize - (int)((Value + 7) >> 3);
                AllFields[Offset] = (byte)((Value >> 8) & 0xFF);
                AllFields[Offset + 1] = (byte)(Value & 0xFF);
                SBUtils.__Global.SBMove(PrivateExponent, Skip, AllFields, Offset + 2, PrivateExponentSize - Skip);
                Offset += 2 + PrivateExponentSize - Skip;
                // The fields go in a fixed order: private exponent, coefficient, Prime2, then
                // Prime1. Modulus, public exponent and the two exponents are decoded but not
                // written here.
                Value = (uint)(hdq(ref (State), Coefficient));
                Skip = CoefficientSize - (int)((Value + 7) >> 3);
                AllFields[Offset] = (byte)((Value >> 8) & 0xFF);
                AllFields[Offset + 1] = (byte)(Value & 0xFF);
                SBUtils.__Global.SBMove(Coefficient, Skip, AllFields, Offset + 2, CoefficientSize - Skip);
                Offset += 2 + CoefficientSize - Skip;
                Value = (uint)(hdq(ref (State), Prime2));
                Skip = Prime2Size - (int)((Value + 7) >> 3);
                AllFields[Offset] = (byte)((Value >> 8) & 0xFF);
                AllFields[Offset + 1] = (byte)(Value & 0xFF);
                SBUtils.__Global.SBMove(Prime2, Skip, AllFields, Offset + 2, Prime2Size - Skip);
                Offset += 2 + Prime2Size - Skip;
                Value = (uint)(hdq(ref (State), Prime1));
                Skip = Prime1Size - (int)((Value + 7) >> 3);
                AllFields[Offset] = (byte)((Value >> 8) & 0xFF);
                AllFields[Offset + 1] = (byte)(Value & 0xFF);
                SBUtils.__Global.SBMove(Prime1, Skip, AllFields, Offset + 2, Prime1Size - Skip);
                Offset += 2 + Prime1Size - Skip;
                TotalSize = Offset;
                // Pads the total to a whole number of 8-byte blocks for the unpadded cipher. For
                // example, 331 bytes grows by 5 to 336.
                if (TotalSize % 8 != 0)
                {
                    TotalSize += 8 - (TotalSize % 8);
                    SBUtils.__Global.SetLength(ref (AllFields), TotalSize);
                }
                SBUtils.__Global.SetLength(ref (Digest), 0);
                // The passphrase is hashed, and two 8-byte keys are taken from the digest: bytes
                // 0-7 and bytes 8-15. The digest must therefore be at least 16 bytes long.
                if (((State.Passphrase != null) ? State.Passphrase.Length : 0) > 0)
                {
                    TElHashFunction Hash = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider)null);
                    Digest = SBUtils.__Global.BytesOfString(State.Passphrase);
                    Hash.Update((Digest));
                    Digest = Hash.Finish();
                    Obj = Hash;
                    SBUtils.__Global.FreeAndNil(ref (Obj));
                    SBUtils.__Global.SetLength(ref (KeyBuf), 8);
                    SBUtils.__Global.FillChar(KeyBuf, 8, 0, 0);
                    // All three passes share one cipher object with a zero-filled IV and no
                    // padding. Only the key is swapped between passes.
                    TElSymmetricCrypto Crypto = new SBSymmetricCrypto.TElSymmetricCrypto(28674, TSBSymmetricCryptoMode.cmCBC, null);
                    Crypto.Padding = TSBSymmetricCipherPadding.cpNone;
                    TElSymmetricKeyMaterial Mtr = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
                    Mtr.IV = KeyBuf;
                    SBUtils.__Global.SBMove(Digest, 0, KeyBuf, 0, 8);
                    Mtr.Key = KeyBuf;
                    try
                    {
                        SBUtils.__Global.SetLength(ref (result), TotalSize);
                        Crypto.KeyMaterial = Mtr;
                        Offset = TotalSize;
                        // First pass: encrypt AllFields into result under digest bytes 0-7.
                        Crypto.Encrypt(AllFields, 0, TotalSize, ref (result), 0, ref (Offset));
                        SBUtils.__Global.SBMove(Digest, 8, KeyBuf, 0, 8);
                        Crypto.KeyMaterial.Key = KeyBuf;
                        Offset = TotalSize;
                        // Second pass: decrypt result back into AllFields under digest bytes 8-15.
                        Crypto.Decrypt(result, 0, TotalSize, ref (AllFields), 0, ref (Offset));
                        SBUtils.__Global.SBMove(Digest, 0, KeyBuf, 0, 8);
                        Crypto.KeyMaterial.Key = KeyBuf;
                        Offset = TotalSize;
                        // Third pass: encrypt AllFields into result under digest bytes 0-7 again,
                        // which gives the final output.
                        Crypto.Encrypt(AllFields, 0, TotalSize, ref (result), 0, ref (Offset));
                    }
                    finally
                    {
                        Obj = Crypto;
                        SBUtils.__Global.FreeAndNil(ref (Obj));
                        Obj = Mtr;
                        SBUtils.__Global.FreeAndNil(ref (Obj));
                    }
                }
                else
                    result = SBUtils.__Global.CloneArray(AllFields);
            }
            finally
            {
                // All intermediate key material and buffers are released whether encoding
                // succeeds, returns early or throws.
                SBUtils.__Global.ReleaseArrays(ref (Modulus), ref (PublicExponent), ref (PrivateExponent), ref (Prime1), ref (Prime2), ref (Coefficient), ref (Exponent1), ref (Exponent2));
                SBUtils.__Global.ReleaseArrays(ref (AllFields), ref (Digest), ref (KeyBuf));
            }
            return result;
        }
    }
}
