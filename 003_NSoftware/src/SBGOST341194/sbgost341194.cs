/*
 * Computes the GOST R 34.11-94 hash over 32-byte blocks. Update hands input to the base class's
 * Process_Data, which passes each full block to Hash_Block. Final hashes the zero-padded tail,
 * then the bit length, then the running block sum. Process_Block derives four keys from H and the
 * block, encrypts H with them through the base cipher, and then mixes the result with psi rounds.
 * State carries over between calls, so Reset must come before a new message; Calculate calls it
 * itself.
 */
using System;
using System.IO;
using SBEncryptionUtils;
using SBGOSTCommon;
using SBMath;
using SBMath.Pkcs10;
using SBMath.Pkcs12;
using SBPKCS7;
using SBSharedResource;
using SBStrUtils;
using SBUtils;
namespace SBGOST341194
{
/// <summary>
/// Keeps the running hash state on top of the base cipher, whose key setup and encryption the step
/// function uses.
/// </summary>
public class TElGOSTMD : SBGOSTCommon.TElGOSTBase
{
    /// <summary>
    /// Singleton factory and type information for TElGOSTMD; its ArrayCopy, SetLength_BA and
    /// FillArray helpers do the buffer work throughout this file.
    /// </summary>
    public new class MetaClass : SBGOSTCommon.TElGOSTBase.MetaClass
    {
        public static readonly MetaClass Instance;
        static MetaClass()
        {
            Instance = new SBGOST341194.TElGOSTMD.MetaClass();
        }
        protected MetaClass() : base()
        {
        }
        public override Type ActualType()
        {
            return typeof(TElGOSTMD);
        }
        protected internal override uint GetBlockSize()
        {
            return TElGOSTMD.GetBlockSize();
        }
        public virtual int DigestSize()
        {
            return TElGOSTMD.DigestSize();
        }
        public object @new()
        {
            return new TElGOSTMD();
        }
        public object @new(byte[,] SubstBlock)
        {
            return new TElGOSTMD(SubstBlock);
        }
    }


    /// <summary>
    /// fH is the chaining value that Reset zeroes and Final returns; fS receives the encrypted H
    /// and becomes the next H; fM, fU, fV, fW and fTmp are scratch for one block.
    /// </summary>
    protected internal byte[] fH;
    protected internal byte[] fS;
    protected internal byte[] fM;
    protected internal byte[] fU;
    protected internal byte[] fV;
    protected internal byte[] fW;
    protected internal byte[] fTmp;
    /// <summary>
    /// Running sum of all hashed blocks modulo 2 to the 256th, hashed last in Final.
    /// </summary>
    protected internal byte[] fSum;
    /// <summary>
    /// Counts the real bytes hashed, so a padded tail adds its own length and not 32.
    /// </summary>
    protected internal long fTotalLen;
    protected internal static uint GetBlockSize()
    {
        uint result = 0;
        result = 32;
        return result;
    }

    /// <summary>
    /// Callback for each full block: advances H, adds the block to the checksum, and counts 32
    /// bytes.
    /// </summary>
    protected internal void Hash_Block(byte[] InBuf, int In_StartIdx)
    {
        this.Process_Block(InBuf, In_StartIdx);
        __Global.Sum_Blocks(ref this.fSum, InBuf, In_StartIdx);
        this.fTotalLen += 32;
    }

    /// <summary>
    /// Step function: the new H is psi^61(H xor psi(M xor psi^12(S))), where S holds the four
    /// 8-byte parts of H, each encrypted under its own derived key.
    /// </summary>
    protected internal void Process_Block(byte[] InBuf, int In_StartIdx)
    {
        // U := H
        MetaClass.Instance.ArrayCopy(this.fH, 0, ref this.fU, 0, 32);
        // M := InBuf
        MetaClass.Instance.ArrayCopy(InBuf, In_StartIdx, ref this.fM, 0, 32);
        // V := M;
        MetaClass.Instance.ArrayCopy(this.fM, 0, ref this.fV, 0, 32);
        // W := U xor V;
        __Global.XOR_Blocks(ref this.fW, this.fU, this.fV);
        // key := P(W);
        Permute_A(ref this.fTmp, this.fW);
        // The first key encrypts the 8 bytes of H at offset 0; the loop below covers offsets 8, 16
        // and 24 with keys two to four.
        this.int_SetKey(this.fTmp);
        this.int_Encrypt(this.fH, 0, ref this.fS, 0); ;
        byte R;
        int T;
        for (R = 2; R <= 4; R++)
        {
            // U is shifted by A and XORed with C[R-2], while V takes A twice; only C[1], used when
            // R is 3, is nonzero.
            A(ref this.fTmp, this.fU);
            __Global.XOR_Blocks(ref this.fU, this.fTmp, __Global.C[(R-2)]);
            A(ref this.fTmp, this.fV);
            A(ref this.fV, this.fTmp);
            __Global.XOR_Blocks(ref this.fW, this.fU, this.fV);
            Permute_A(ref this.fTmp, this.fW);
            this.int_SetKey(this.fTmp);
            // For R = 2 this gives T = 8, so the second key encrypts H[8..15] into S[8..15].
            T = (R - 1) * 8;
            this.int_Encrypt(this.fH, T, ref this.fS, T);
        }
        for (R = 1; R <= 12; R++)
        {
            psi(ref this.fS);
        }
        // The sequence of 12 psi rounds, XOR with M, one psi, XOR with the old H and then 61 psi
        // is fixed; changing it changes every digest.
        __Global.XOR_Blocks(ref this.fS, this.fS, this.fM);
        psi(ref this.fS);
        __Global.XOR_Blocks(ref this.fS, this.fS, this.fH);
        for (R = 1; R <= 61; R++)
        {
            psi(ref this.fS);
        }
        MetaClass.Instance.ArrayCopy(this.fS, 0, ref this.fH, 0, 32);
    }

    public static int DigestSize()
    {
        int result = 0;
        result = 32;
        return result;
    }

    /// <summary>
    /// Defaults to the substitution block of the CryptoPro parameter set.
    /// </summary>
    public TElGOSTMD() :
            this(MetaClass.Instance.MakeSubstBlock(SBGOSTCommon.__Global.SB_GOSTR3411_94_CryptoProParamSet))
    {
    }
    public TElGOSTMD(byte[,] SubstBlock) : base(SubstBlock)
    {
        // Fills the shared round constants on first construction, before any block is processed.
        __Global.Init_C();
        MetaClass.Instance.SetLength_BA(ref this.fS, 32);
        MetaClass.Instance.SetLength_BA(ref this.fH, 32);
        MetaClass.Instance.SetLength_BA(ref this.fM, 32);
        MetaClass.Instance.SetLength_BA(ref this.fU, 32);
        MetaClass.Instance.SetLength_BA(ref this.fV, 32);
        MetaClass.Instance.SetLength_BA(ref this.fW, 32);
        MetaClass.Instance.SetLength_BA(ref this.fTmp, 32);
        MetaClass.Instance.SetLength_BA(ref this.fSum, 32);
        MetaClass.Instance.SetLength_BA(ref this.fTail, 32);
    }

    public override void Destroy()
    {
        SBUtils.__Global.ReleaseArrays(ref this.fH, ref this.fS, ref this.fM, ref this.fU, ref this.fV, ref this.fW, ref this.fTmp, ref this.fSum);
        base.Destroy();
    }

    public override void Reset()
    {
        // H starts as all zeros, and the sum and length start again.
        base.Reset();
        MetaClass.Instance.FillArray(ref this.fH, 0); ;
        MetaClass.Instance.FillArray(ref this.fSum, 0);
        this.fTotalLen = 0;
    }

    public override void Clone(SBGOSTCommon.TElGOSTBase Source)
    {
        base.Clone(Source);
        // With a source of another type, only the base state is taken, and this object's hash
        // state stays as it was.
        if (!(Source is TElGOSTMD))
        {
            return;
        }
        TElGOSTMD SourceMD = Source as TElGOSTMD;
        this.fH = SBUtils.__Global.CloneArray(SourceMD.fH);
        this.fS = SBUtils.__Global.CloneArray(SourceMD.fS);
        this.fM = SBUtils.__Global.CloneArray(SourceMD.fM);
        this.fU = SBUtils.__Global.CloneArray(SourceMD.fU);
        this.fV = SBUtils.__Global.CloneArray(SourceMD.fV);
        this.fW = SBUtils.__Global.CloneArray(SourceMD.fW);
        this.fTmp = SBUtils.__Global.CloneArray(SourceMD.fTmp);
        this.fSum = SBUtils.__Global.CloneArray(SourceMD.fSum);
        this.fTotalLen = SourceMD.fTotalLen;
    }

    /// <summary>
    /// Hashes the zero-padded tail, then the bit length and the block sum, and returns H.
    /// </summary>
    public void Final(out byte[] Digest)
    {
        // A partial tail is zero-padded to 32 bytes and hashed; an empty tail adds no block.
        if (this.fTailLen > 0)
        {
            byte[] block = new byte[32];
            System.Array.Copy(this.fTail, 0, block, 0, this.fTailLen);
            this.Process_Block(block, 0);
            __Global.Sum_Blocks(ref this.fSum, block, 0);
            this.fTotalLen += this.fTailLen;
            this.fTailLen = 0;
        }
        byte[] len = new byte[32];
        // The length goes in as bits, little-endian in the first 8 bytes: 40 bytes gives 320 bits,
        // so len[0] = 0x40 and len[1] = 0x01.
        ulong bits = (ulong)this.fTotalLen * 8;
        for (int i = 0; i < 8; i++)
            len[i] = (byte)(bits >> (8 * i));
        this.Process_Block(len, 0);
        this.Process_Block(SBUtils.__Global.CloneArray(this.fSum), 0);
        Digest = SBUtils.__Global.CloneArray(this.fH);
    }

    public void Update(byte[] In_Buf, uint StartIndex, uint Len)
    {
        this.Process_Data(In_Buf, (int)(StartIndex), (int)(Len), this.Hash_Block);
    }

    /// <summary>
    /// One-shot form: it resets first, so any earlier state is discarded.
    /// </summary>
    public void Calculate(byte[] In_Buf, uint StartIndex, uint Len, out byte[] Digest)
    {
        this.Reset();
        this.Update(In_Buf, StartIndex, Len);
        this.Final(out Digest);
    }

    public void Calculate(Stream Source, uint Count, out byte[] Digest)
    {
        byte[] Buf = null;
        this.Reset();
        // A Count of 0 means the whole stream length.
        if (Count == 0)
        {
            Count = (uint)(Source.Length);
        }
        uint ChunkSize;
        if (Count > 16384)
        {
            ChunkSize = 16384;
        }
        else
        {
            ChunkSize = Count;
        }
        MetaClass.Instance.SetLength_BA(ref Buf, (int)(ChunkSize));
        uint TotalRead = 0;
        while (TotalRead < Count)
        {
            int BytesRead = Source.Read(Buf, 0, (int)(ChunkSize));
            if (BytesRead <= 0)
            {
                break;
            }
            this.Update(Buf, 0, (uint)(BytesRead));
            TotalRead += (uint)(BytesRead);
            // Shrinks the last read so no more than Count bytes are taken: with Count 40000 the
            // reads are 16384, 16384, then 7232. A read of zero bytes ends the loop early, and
            // what was read is still finished.
            if (TotalRead + 16384 > Count)
            {
                ChunkSize = Count - TotalRead;
            }
        }
        this.Final(out Digest);
        SBUtils.__Global.ReleaseArray(ref Buf);
    }

    public override SBGOSTCommon.TElGOSTBase.MetaClass GetMetaClass()
    {
        return SBGOST341194.TElGOSTMD.MetaClass.Instance;
    }

    /// <summary>
    /// Res[0..23] gets V[8..31] and Res[24..31] gets V[0..7] XOR V[8..15], so Res[24] = V[0] ^
    /// V[8].
    /// </summary>
    private static void A(ref byte[] Res, byte[] V)
    {
        byte[] Tmp = new byte[8];
        for (int I = 0; I <= 7; I++)
        {
            Tmp[I] = (byte)(V[I] ^ V[I + 8]);
        }
        MetaClass.Instance.ArrayCopy(V, 8, ref Res, 0, 24);
        for (int I = 0; I <= 7; I++)
        {
            Res[I + 24] = Tmp[I];
        }
    }

    /// <summary>
    /// Transposes the block: Res[4*I + k] = V[I + 8*k], so with I = 1 and k = 1, Res[5] = V[9].
    /// </summary>
    private static void Permute_A(ref byte[] Res, byte[] V)
    {
        int J;
        for (int I = 0; I <= 7; I++)
        {
            J = I * 4;
            Res[J] = V[I];
            Res[J + 1] = V[I + 8];
            Res[J + 2] = V[I + 16];
            Res[J + 3] = V[I + 24];
        }
    }

    /// <summary>
    /// One shift-register round: XORs the little-endian 16-bit words at byte offsets 0, 2, 4, 6, 24
    /// and 30, shifts bytes 2..31 down by two, and stores the result in bytes 30 and 31.
    /// </summary>
    private static void psi(ref byte[] Arr)
    {
        ushort Sum = (ushort)(__Global.Get_Short(Arr, 0) ^ __Global.Get_Short(Arr, 2) ^ __Global.Get_Short(Arr, 4) ^ __Global.Get_Short(Arr, 6) ^ __Global.Get_Short(Arr, 24) ^ __Global.Get_Short(Arr, 30));
        MetaClass.Instance.ArrayCopy(Arr, 2, ref Arr, 0, 30);
        __Global.Save_Short(ref Arr, 30, Sum);
    }
}

public class __Global
{
    public const int c_GOST_DigestSize = 32;
    /// <summary>
    /// Three round constants shared by all instances and filled once by Init_C: C[0] and C[2] are
    /// all zeros, and C[1] takes the bytes of C3.
    /// </summary>
    internal static byte[][] C = new byte[3][];
    internal const int c_GOST_DigestSize_1 = 31;
    internal static readonly byte[] C3 =  
		new byte[]{0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 
		0xFF, 0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0x00, 
		0x00, 0xFF, 0xFF, 0x00, 0xFF, 0x00, 0x00, 0xFF, 
		0xFF, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0x00, 0xFF};
    internal static void Init_C()
    {
        if (!(C[0] != null))
        {
            TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[0], c_GOST_DigestSize);
            TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[1], c_GOST_DigestSize);
            TElGOSTMD.MetaClass.Instance.SetLength_BA(ref C[2], c_GOST_DigestSize);
            TElGOSTMD.MetaClass.Instance.FillArray(ref C[0], 0);
            TElGOSTMD.MetaClass.Instance.FillArray(ref C[2], 0);
            for (int I = 0; I <= c_GOST_DigestSize_1; I++)
            {
                C[1][I] = C3[I];
            }
        }
    }

    /// <summary>
    /// Adds toAdd from StartIdx into Res as little-endian 256-bit numbers and drops the final
    /// carry: 0xFF + 0x02 in byte 0 leaves 0x01 and carries 1 into byte 1.
    /// </summary>
    internal static void Sum_Blocks(ref byte[] Res, byte[] toAdd, int StartIdx)
    {
        uint Carry = 0;
        uint temp;
        for (int I = 0; I <= c_GOST_DigestSize_1; I++)
        {
            temp = (uint)(Res[I]) + toAdd[StartIdx + I] + Carry;
            Res[I] = (byte)(temp & 0xFF);
            Carry = temp >> 8;
        }
    }

    /// <summary>
    /// Res may be the same array as V1 or V2, since each byte is read before it is written at the
    /// same index.
    /// </summary>
    internal static void XOR_Blocks(ref byte[] Res, byte[] V1, byte[] V2)
    {
        for (int I = 0; I <= c_GOST_DigestSize_1; I++)
        {
            Res[I] = (byte)(V1[I] ^ V2[I]);
        }
    }

    /// <summary>
    /// Writes the low byte first, which is little-endian.
    /// </summary>
    /// <summary>
    /// Reads the low byte first, as Save_Short writes it.
    /// </summary>
    internal static ushort Get_Short(byte[] Arr, int Start_Idx)
    {
        return (ushort)(Arr[Start_Idx] | (Arr[Start_Idx + 1] << 8));
    }

    /// <summary>
    /// Stores V so that Get_Short at the same index reads it back.
    /// </summary>
    internal static void Save_Short(ref byte[] Arr, int Start_Idx, ushort V)
    {
        Arr[Start_Idx] = (byte)(V & 0xFF);
        Arr[Start_Idx + 1] = (byte)((V >> 8) & 0xFF);
    }
}

/// <summary>
/// Empty subclass with the same static helpers.
/// </summary>
public class Unit : __Global
{
}

}
