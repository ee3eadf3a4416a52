/*
 * Generates EC key pairs and converts EC private keys to and from an ASN.1 structure. GenerateEx
 * draws a nonzero random scalar below N and multiplies the base point (X, Y) by it, choosing the
 * point routine from FldType. ExternalGenerateEx copies the curve inputs and passes them to
 * IntExternalGenerate, which throws here, so its exception handler decides the outcome.
 * EncodePrivateKey writes SEQUENCE {INTEGER 1, OCTET STRING D, [0] curve OID, [1] BIT STRING
 * point}, and DecodePrivateKey reads the same layout back. GenerateEx, ExternalGenerateEx and
 * DecodePrivateKey share a size protocol: when the caller's sizes are too small, they report the
 * needed sizes and return false so the caller can retry with larger buffers.
 */
using System;
using SecureBlackbox.Base;
using SBASN1Tree;
using SBBaseClasses;
using SBConstants;
using SBECCommon;
using SBECMath;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBUtils;

namespace SBECDSA
{
public partial class __Global
    {
        internal const string SInvalidECParameter = "Invalid EC parameter";
        /// <summary>
        /// Message for the exception GenerateEx throws when FldType matches neither
        /// point-multiplication branch.
        /// </summary>
        internal const string SUnsupportedField = "Unsupported field";
        /// <summary>
        /// Computes a key pair on the curve given by A, B, base point (X, Y), order N and field P,
        /// where D is a random scalar in 1..N-1 and Q = D·(X, Y). The ref sizes carry the caller's
        /// buffer capacities in and carry the required lengths out on the too-small path.
        /// </summary>
        public static bool GenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int FldType, int Fld, ref byte[] D,
        ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
            {
            TLInt LA, LB, LP, LX, LY, LN, LD, LQx, LQy, LRnd;
            int ol, fl;
            bool result = default(bool);
            result = false;
            // ol is the byte length of N, so a 256-bit N gives (256+7)>>3 = 32; it bounds the
            // private scalar D.
            ol = (SBUtils.__Global.BufferBitCount(N, 0, (N != null) ? ((Array)N).Length : 0) + 7) >> 3;
            // For FldType 24577 the coordinate length is the byte length of P. For other types one
            // bit is dropped first, so a 257-bit P yields (257+6)>>3 = 32 instead of 33.
            if (FldType == 24577)
                fl = (SBUtils.__Global.BufferBitCount(P, 0, (P != null) ? ((Array)P).Length : 0) + 7) >> 3;
            else
                fl = (SBUtils.__Global.BufferBitCount(P, 0, (P != null) ? ((Array)P).Length : 0) + 7 - 1) >> 3;
            // When any buffer is too small, the needed sizes are reported and false is returned
            // without touching D, Qx or Qy, so the caller can allocate and retry.
            if (DSize < ol || QxSize < fl || QySize < fl)
                {
                DSize = ol;
                QxSize = fl;
                QySize = fl;
                return result;
                }
            // All ten big integers are created before the try so that the finally block can
            // destroy each one unconditionally.
            SBMath.__Global.LCreate(out LX);
            SBMath.__Global.LCreate(out LY);
            SBMath.__Global.LCreate(out LA);
            SBMath.__Global.LCreate(out LB);
            SBMath.__Global.LCreate(out LN);
            SBMath.__Global.LCreate(out LP);
            SBMath.__Global.LCreate(out LD);
            SBMath.__Global.LCreate(out LQx);
            SBMath.__Global.LCreate(out LQy);
            SBMath.__Global.LCreate(out LRnd);
            try
            {
            SBUtils.__Global.PointerToLInt(ref LP, P, (P != null) ? ((Array)P).Length : 0);
            SBUtils.__Global.PointerToLInt(ref LN, N, (N != null) ? ((Array)N).Length : 0);
            // Coordinates and curve coefficients are converted relative to LP, so P must be loaded
            // first.
            SBECCommon.__Global.BufferToFieldElement(X, ref LX, LP);
            SBECCommon.__Global.BufferToFieldElement(Y, ref LY, LP);
            SBECCommon.__Global.BufferToFieldElement(A, ref LA, LP);
            SBECCommon.__Global.BufferToFieldElement(B, ref LB, LP);
            // Draws a random value as long as N, reduces it modulo N and repeats while the result
            // is zero, giving D in 1..N-1.
            do
            {
            SBMath.__Global.LGenerate(ref LRnd, LN.Length);
            SBMath.__Global.LModEx(LRnd, LN, ref LD);
            } while(!(!(SBMath.__Global.LNull(LD))));
            // FldType 24577 selects ECPFpExpJA, and 24578 selects ECPF2mPExpLDA, which also takes
            // B. Both compute (LQx, LQy) = LD·(LX, LY) with Fld passed through.
            if (FldType == 24577)
                SBECMath.__Global.ECPFpExpJA(LX, LY, LP, LA, LD, ref LQx, ref LQy, Fld);
            else if (FldType == 24578)
                SBECMath.__Global.ECPF2mPExpLDA(LX, LY, LA, LB, LP, LD, ref LQx, ref LQy, Fld);
            else
                throw new SBECMath.EElECError(SUnsupportedField);
            // Output is written only after the multiplication succeeds. An exception from the
            // multiplication leaves D, Qx and Qy unwritten and propagates after the finally block
            // runs.
            SBUtils.__Global.LIntToPointerTrunc(LD, ref D, ref DSize);
            SBUtils.__Global.LIntToPointerTrunc(LQx, ref Qx, ref QxSize);
            SBUtils.__Global.LIntToPointerTrunc(LQy, ref Qy, ref QySize);
            result = true;
            }
            finally
            {
            // Runs on success and on exceptions, releasing every big integer, including the secret
            // LD and the random value LRnd.
            SBMath.__Global.LDestroy(ref LX);
            SBMath.__Global.LDestroy(ref LY);
            SBMath.__Global.LDestroy(ref LA);
            SBMath.__Global.LDestroy(ref LB);
            SBMath.__Global.LDestroy(ref LN);
            SBMath.__Global.LDestroy(ref LP);
            SBMath.__Global.LDestroy(ref LD);
            SBMath.__Global.LDestroy(ref LQx);
            SBMath.__Global.LDestroy(ref LQy);
            SBMath.__Global.LDestroy(ref LRnd);
            }
            return result;
            }
        /// <summary>
        /// Has the same contract as GenerateEx but delegates key generation to IntExternalGenerate,
        /// with the curve also identified by CurveID and CurveOID.
        /// </summary>
        public static bool ExternalGenerateEx(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int CurveID, byte[] CurveOID,
        int FldType, int Fld, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize, ref byte[] Qy, ref int QySize)
            {
            int ol, fl;
            byte[] lD = null, lQx = null, lQy = null, lA, lB, lX, lY, lN, lP;
            bool result = default(bool);
            result = false;
            ol = (SBUtils.__Global.BufferBitCount(N, 0, (N != null) ? ((Array)N).Length : 0) + 7) >> 3;
            if (FldType == 24577)
                fl = (SBUtils.__Global.BufferBitCount(P, 0, (P != null) ? ((Array)P).Length : 0) + 7) >> 3;
            else
                fl = (SBUtils.__Global.BufferBitCount(P, 0, (P != null) ? ((Array)P).Length : 0) + 7 - 1) >> 3;
            // This is the same size check as in GenerateEx. On success, though, the sizes are
            // overwritten with whatever lengths the external generator returned.
            if (DSize < ol || QxSize < fl || QySize < fl)
                {
                DSize = ol;
                QxSize = fl;
                QySize = fl;
                return result;
                }
            try
            {
            // The generator works on clones, so the caller's curve arrays are never passed to it
            // directly.
            lA = SBUtils.__Global.CloneArray(A);
            lB = SBUtils.__Global.CloneArray(B);
            lX = SBUtils.__Global.CloneArray(X);
            lY = SBUtils.__Global.CloneArray(Y);
            lN = SBUtils.__Global.CloneArray(N);
            lP = SBUtils.__Global.CloneArray(P);
            try
            {
            // IntExternalGenerate as defined below always throws EElNotImplementedError, so
            // control goes to the catch block.
            IntExternalGenerate(lA, lB, lX, lY, lN, lP, CurveID, CurveOID, FldType, Fld, out lD, out lQx, out lQy);
            DSize = (lD != null) ? ((Array)lD).Length : 0;
            QxSize = (lQx != null) ? ((Array)lQx).Length : 0;
            QySize = (lQy != null) ? ((Array)lQy).Length : 0;
            // CopyOrCloneArray receives D, Qx and Qy by reference, so it may copy into the
            // caller's arrays or replace them.
            SBStrUtils.__Global.CopyOrCloneArray(lD, 0, (lD != null) ? ((Array)lD).Length : 0, ref D);
            SBStrUtils.__Global.CopyOrCloneArray(lQx, 0, (lQx != null) ? ((Array)lQx).Length : 0, ref Qx);
            SBStrUtils.__Global.CopyOrCloneArray(lQy, 0, (lQy != null) ? ((Array)lQy).Length : 0, ref Qy);
            result = true;
            }
            finally
            {
            // Releases the clones and any generated key material whether or not generation
            // succeeded.
            SBUtils.__Global.ReleaseArrays(
                                            ref lA, ref lB, ref lX, ref lY, ref lN, ref lP, ref lD, ref lQx, ref lQy);
            }
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides for each exception whether to rethrow it; if it
                // does not, the method returns false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                throw;
            else
                result = false;
            }
            return result;
            }
        /// <summary>
        /// Serializes D and the public point (Qx, Qy) with the curve OID selected by Curve and
        /// returns the result of SaveToBuffer, which writes the encoded bytes.
        /// </summary>
        public static bool EncodePrivateKey(byte[] D, byte[] Qx, byte[] Qy, int Curve,
        ref byte[] OutBuffer, ref int OutSize)
            {
            TElASN1ConstrainedTag  Tag,
            ECTag;
            TElASN1SimpleTag  Atag;
            byte[] Buf = default(byte[]);
            Tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
            // The root is a SEQUENCE (tag 48), and its first child is an INTEGER (tag 2) holding
            // version 1.
            Tag.TagId = 48;
            Atag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
            Atag.TagId = 2;
            Atag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)1);
            Atag = ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
            Atag.TagId = 4;
            // D goes into an OCTET STRING (tag 4) as given, with no padding or trimming.
            SBUtils.__Global.SetLength(ref Buf, (D != null) ? ((Array)D).Length : 0);
            SBUtils.__Global.SBMove(D, 0, Buf, 0, (D != null) ? ((Array)D).Length : 0);
            Atag.Content = SBUtils.__Global.CloneArray(Buf);
            // Context tag [0] (160) wraps an OBJECT IDENTIFIER (tag 6) that names the curve.
            ECTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
            ECTag.TagId = 160;
            Atag = ((SBASN1Tree.TElASN1SimpleTag)(ECTag.GetField(ECTag.AddField(false))));
            Atag.TagId = 6;
            // Each listed Curve code maps to one OID constant, and DecodePrivateKey applies the
            // inverse mapping.
            switch (Curve)
            {
                case 25097:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECP192R1);
                    break;
                case 25108:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT163K1);
                    break;
                case 25099:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECP224R1);
                    break;
                case 25113:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT233K1);
                    break;
                case 25114:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT233R1);
                    break;
                case 25116:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT283K1);
                    break;
                case 25101:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECP256R1);
                    break;
                case 25102:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECP384R1);
                    break;
                case 25118:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT409K1);
                    break;
                case 25119:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT409R1);
                    break;
                case 25103:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECP521R1);
                    break;
                case 25120:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_SECT571K1);
                    break;
                case 25167:
                    Atag.Content = SBUtils.__Global.CloneArray((byte[])SBConstants.__Global.SB_OID_EC_CURVE25519);
                    break;
            }
            // Context tag [1] (161) wraps a BIT STRING (tag 3) that holds the public point.
            ECTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
            ECTag.TagId = 161;
            Atag = ((SBASN1Tree.TElASN1SimpleTag)(ECTag.GetField(ECTag.AddField(false))));
            // The point layout is a zero unused-bits byte, the uncompressed marker 4, then Qx and
            // Qy, so 32-byte coordinates give 66 bytes.
            SBUtils.__Global.SetLength(ref Buf, ((Qx != null) ? ((Array)Qx).Length : 0) + ((Qy != null) ? ((Array)Qy).Length : 0) + 2);
            Buf[0] = 0;
            Buf[1] = 4;
            SBUtils.__Global.SBMove(Qx, 0, Buf, 2, (Qx != null) ? ((Array)Qx).Length : 0);
            SBUtils.__Global.SBMove(Qy, 0, Buf, 2 + ((Qx != null) ? ((Array)Qx).Length : 0), (Qy != null) ? ((Array)Qy).Length : 0);
            Atag.TagId = 3;
            Atag.Content = SBUtils.__Global.CloneArray(Buf);
            return Tag.SaveToBuffer(ref OutBuffer, ref OutSize);
            }
            finally
            {
            // FreeAndNil takes an object by reference, hence the round trip through tempVar.
            object tempVar = Tag;
            SBUtils.__Global.FreeAndNil(ref tempVar);
            Tag = (TElASN1ConstrainedTag)tempVar;
            SBUtils.__Global.ReleaseArray(ref Buf);
            }
            }
        /// <summary>
        /// Parses the layout that EncodePrivateKey writes. Malformed input throws
        /// EElBasicCryptoError, while buffers that are too small make it return false after writing
        /// the needed sizes. D, Qx, Qy and Curve are written only when result is true.
        /// </summary>
        public static bool DecodePrivateKey(byte[] Buffer, ref byte[] D, ref int DSize, ref byte[] Qx, ref int QxSize,
        ref byte[] Qy, ref int QySize, ref int Curve)
            {
            TElASN1ConstrainedTag  Tag,
            SeqTag,
            ECCurveTag = null,
            ECPointTag = null;
            int i, SepC;
            int PointSepC = 0;
            int OIDLen = default(int);
            int TmpQLen = default(int);
            int DLen = default(int);
            byte[] S = default(byte[]);
            bool result = default(bool);
            result = false;
            Tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
            // Input is accepted only if it loads and its first element is a constructed SEQUENCE
            // whose first two children are an INTEGER and an OCTET STRING.
            if (!(Tag.LoadFromBuffer(Buffer)))
                throw new SBBaseClasses.EElBasicCryptoError("");
            if (Tag.Count < 1 || Tag.GetField(0).TagId != 48 || !(Tag.GetField(0).IsConstrained))
                throw new SBBaseClasses.EElBasicCryptoError("");
            SeqTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(0)));
            if (!(SeqTag.CheckType(48, true)) || SeqTag.Count < 2 || !(SeqTag.GetField(0).CheckType(2, false)) ||
            !(SeqTag.GetField(1).CheckType(4, false)))
                throw new SBBaseClasses.EElBasicCryptoError("");
            // Optional fields start at index 2 and may come in any order. Zero lengths mean the
            // field was not found.
            OIDLen = 0;
            TmpQLen = 0;
            if (SeqTag.Count > 2)
                for (i = 2; i <= SeqTag.Count - 1; i ++)
                {
                if (SeqTag.GetField(i).CheckType(161, true))
                    {
                    ECPointTag = ((SBASN1Tree.TElASN1ConstrainedTag)(SeqTag.GetField(i)));
                    if (ECPointTag.Count != 0)
                        {
                        TmpQLen = (((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content != null) ? ((Array)((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content).Length : 0;
                        // Skips the BIT STRING unused-bits byte if it is zero; PointSepC ends up
                        // as the offset of Qx.
                        if (TmpQLen > 0 && ((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content[0] == 0)
                            {
                            PointSepC = 1;
                            TmpQLen -= 1;
                            }
                        else
                            PointSepC = 0;
                        // Only an uncompressed point (marker 4) is accepted, and each coordinate
                        // gets half of the remaining bytes. For example, 66 bytes become 65 after
                        // the zero byte, then (65-1)>>1 = 32, with Qx at offset 2 and Qy at offset
                        // 34. Any other marker sets TmpQLen to 0, so no point is returned.
                        if (TmpQLen > 0 && ((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content[PointSepC] == 4)
                            {
                            TmpQLen = (TmpQLen - 1) >> 1;
                            PointSepC ++;
                            }
                        else
                            TmpQLen = 0;
                        }
                    }
                if (SeqTag.GetField(i).CheckType(160, true))
                    {
                    ECCurveTag = ((SBASN1Tree.TElASN1ConstrainedTag)(SeqTag.GetField(i)));
                    // Only the OID length is noted here, and the curve is matched after the size
                    // check.
                    OIDLen = (((SBASN1Tree.TElASN1SimpleTag)(ECCurveTag.GetField(0))).Content != null) ? ((Array)((SBASN1Tree.TElASN1SimpleTag)(ECCurveTag.GetField(0))).Content).Length : 0;
                    }
                }
            DLen = (((SBASN1Tree.TElASN1SimpleTag)(SeqTag.GetField(1))).Content != null) ? ((Array)((SBASN1Tree.TElASN1SimpleTag)(SeqTag.GetField(1))).Content).Length : 0;
            // A leading zero byte of D is skipped, so SepC is the copy offset and DLen is the
            // copied length.
            if (DLen > 0 && ((SBASN1Tree.TElASN1SimpleTag)(SeqTag.GetField(1))).Content[0] == 0)
                {
                SepC = 1;
                DLen -= 1;
                }
            else
                SepC = 0;
            // Sizes are always written back, so a call with zero sizes works as a query for the
            // needed lengths.
            if (DSize < DLen || QxSize < TmpQLen || QySize < TmpQLen)
                result = false;
            else
                result = true;
            DSize = DLen;
            QxSize = TmpQLen;
            QySize = TmpQLen;
            if (result)
            {
            SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)(SeqTag.GetField(1))).Content, SepC, D, 0, DSize);
            // Qx and Qy are copied only when a valid point was found; otherwise their arrays are
            // left untouched and their sizes are 0.
            if (QxSize > 0)
                {
                SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content, PointSepC, Qx, 0, QxSize);
                SBUtils.__Global.SBMove(((SBASN1Tree.TElASN1SimpleTag)(ECPointTag.GetField(0))).Content, PointSepC + QxSize, Qy, 0, QySize);
                }
            // Curve stays -1 when there is no curve tag or when its OID matches none of the
            // constants.
            Curve = -1;
            if (OIDLen > 0)
                {
                S = ((SBASN1Tree.TElASN1SimpleTag)(ECCurveTag.GetField(0))).Content;
                // Compares the first ConstLength bytes of S with each OID in turn, and the first
                // match sets Curve.
                if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECP192R1), 0, S, 0,
                                                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP192R1)))
                    Curve = 25097;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECP256R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP256R1)))
                    Curve = 25101;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT163K1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT163K1)))
                    Curve = 25108;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECP224R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP224R1)))
                    Curve = 25099;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT233K1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT233K1)))
                    Curve = 25113;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT233R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT233R1)))
                    Curve = 25114;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT283K1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT283K1)))
                    Curve = 25116;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECP384R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP384R1)))
                    Curve = 25102;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT409K1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT409K1)))
                    Curve = 25118;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT409R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT409R1)))
                    Curve = 25119;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECP521R1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECP521R1)))
                    Curve = 25103;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_SECT571K1), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_SECT571K1)))
                    Curve = 25120;
                else if (SBUtils.__Global.CompareMem(SBUtils.__Global.BytesOfString((string)SBConstants.__Global.SB_OID_EC_CURVE25519), 0, S, 0,
                SBUtils.__Global.ConstLength(SBConstants.__Global.SB_OID_EC_CURVE25519)))
                    Curve = 25167;
                }
            }
            }
            finally
            {
            // Frees the parsed tree on every path, including the throws above.
            object tempVar = Tag;
            SBUtils.__Global.FreeAndNil(ref tempVar);
            Tag = (TElASN1ConstrainedTag)tempVar;
            }
            return result;
            }
        /// <summary>
        /// Returns false, consistent with IntExternalGenerate below, which throws.
        /// </summary>
        public static bool ExternalGenerationSupported()
            {
            bool result = default(bool);
            result = false;
            return result;
            }
        /// <summary>
        /// Throws EElNotImplementedError unconditionally, so ExternalGenerateEx relies on its
        /// exception handler for the outcome.
        /// </summary>
        internal static void IntExternalGenerate(byte[] A, byte[] B, byte[] X, byte[] Y, byte[] N, byte[] P, int CurveID, byte[] CurveOID,
        int FldType, int Fld, out byte[] D, out byte[] Qx,
        out byte[] Qy)
            {
            throw new SBBaseClasses.EElNotImplementedError("Method not implemented for the active platform: SBECDSA.IntExternalGenerate()");
            }

    }

/// <summary>
/// Exposes the static members of __Global under the name Unit.
/// </summary>
public class Unit : __Global
    {

    }
}
