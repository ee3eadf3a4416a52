/*
 * Models a ZIP entry extension that carries a signature record: a version, a hash-algorithm code,
 * an issuer name, a serial number and signature bytes, all held as raw bytes. LoadFromBuffer
 * parses a record and checks each length against the bytes left before it copies. SaveToBuffer
 * writes the fields back out. GetBodySize gives the byte count that SaveToBuffer both checks the
 * caller's Size against and reports back. The constructor fills defaults, Assign takes the values
 * of another instance of the same class, and Destroy releases the three arrays before the base
 * class tears down.
 */
using System;
using SBUtils;
using SBZipUtils;
using SBZipEntities;
namespace SBZipEntities
{
    /// <summary>
    /// The body layout it reads and writes is a 16-bit version, a 16-bit hash code, a 16-bit
    /// inner-block length, the inner block, a 16-bit signature length, then the signature.
    /// </summary>
    public class TElZipEntitySignatureExtension : TElZipEntityExtension
    {
        protected uint FVersion;
        protected uint FHashAlgorithm;
        protected byte[] FIssuerName;
        protected byte[] FSerialNumber;
        protected byte[] FSignature;
        protected override int GetBodySize()
        {
            int T;
            // The 24 fixed bytes are 8 from the four 16-bit fields plus 16 from the inner block's
            // four 32-bit words. For example, a 10-byte issuer, a 4-byte serial and a 128-byte
            // signature give 24 + 10 + 4 + 128 = 166.
            T = 24 + (FIssuerName == null ? 0 : FIssuerName.Length) + (FSerialNumber == null ? 0 : FSerialNumber.Length) + (FSignature == null ? 0 : FSignature.Length);
            return T;
        }
        public TElZipEntitySignatureExtension() : base()
        {
            // Version 1 is the only value LoadFromBuffer accepts. The arrays start empty rather
            // than null, so GetBodySize and SaveToBuffer see zero lengths.
            FExtensionType = 21u;
            FVersion = 1u;
            FHashAlgorithm = 32772u;
            FIssuerName = SBUtils.__Global.EmptyArray();
            FSerialNumber = SBUtils.__Global.EmptyArray();
            FSignature = SBUtils.__Global.EmptyArray();
        }
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FIssuerName);
            SBUtils.__Global.ReleaseArray(ref FSerialNumber);
            SBUtils.__Global.ReleaseArray(ref FSignature);
            base.Destroy();
        }
        public override void Assign(TElZipEntityExtension Source)
        {
            // This runs before the type check, so with a source of another type the inherited
            // fields are already replaced when the error is thrown.
            base.Assign(Source);
            if (!(Source is TElZipEntitySignatureExtension))
                throw new EElZipError("Invalid type cast");
            FVersion = (Source as TElZipEntitySignatureExtension).Version;
            FHashAlgorithm = (Source as TElZipEntitySignatureExtension).HashAlgorithm;
            // The byte arrays go through CloneArray here, whereas the property setters keep the
            // caller's reference.
            FIssuerName = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).IssuerName);
            FSerialNumber = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).SerialNumber);
            FSignature = SBUtils.__Global.CloneArray((Source as TElZipEntitySignatureExtension).Signature);
        }
        public override void LoadFromBuffer(byte[] Buffer, int Index, int Size)
        {
            int I = 0;
            // Eight bytes covers the three leading 16-bit fields plus the final signature length.
            // Size then tracks the bytes left, and each later check keeps every read and copy
            // within it.
            if (Size < 8)
                throw new EElZipError("Extensions parsing error");
            FVersion = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            Index += 2;
            Size -= 2;
            if (FVersion != 1u)
                throw new EElZipError("Extensions parsing error");
            FHashAlgorithm = SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            Index += 2;
            Size -= 2;
            I = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            Index += 2;
            Size -= 2;
            // The inner block must at least hold its three 32-bit header words (12 bytes) and must
            // fit in what remains.
            if ((I < 0xC) || (Size < I))
                throw new EElZipError("Extensions parsing error");
            // The block's first two 32-bit words are both lengths and must agree. J is kept for
            // the cross-check after the serial number.
            I = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
            int J = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index + 4);
            Index += 8;
            Size -= 8;
            if ((I != J) || (Size + 4 < I))
                throw new EElZipError("Extensions parsing error");
            I = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
            Index += 4;
            Size -= 4;
            // A 32-bit value above int.MaxValue turns negative after the cast, which is why I < 0
            // is tested. Size - 4 reserves room for the serial number's length word.
            if ((I < 0) || (Size - 4 < I))
                throw new EElZipError("Extensions parsing error");
            SBUtils.__Global.SetLength(ref FIssuerName, I);
            SBUtils.__Global.SBMove(Buffer, Index, FIssuerName, 0, I);
            Index += I;
            Size -= I;
            I = (int)SBZipUtils.__Global.BufferToUINT32(Buffer, Index);
            Index += 4;
            Size -= 4;
            if ((I < 0) || (Size < I))
                throw new EElZipError("Extensions parsing error");
            SBUtils.__Global.SetLength(ref FSerialNumber, I);
            SBUtils.__Global.SBMove(Buffer, Index, FSerialNumber, 0, I);
            Index += I;
            Size -= I;
            // Both byte strings plus their two 4-byte length words must equal J minus 4. For
            // example, a 10-byte issuer and a 4-byte serial need J = 26.
            if ((FSerialNumber == null ? 0 : FSerialNumber.Length) + (FIssuerName == null ? 0 : FIssuerName.Length) + 8 != J - 4)
                throw new EElZipError("Extensions parsing error");
            if (Size < 2)
                throw new EElZipError("Extensions parsing error");
            I = (int)SBZipUtils.__Global.BufferToUINT16(Buffer, Index);
            // The signature must end the body exactly, with no trailing bytes. Index is not
            // advanced past the length word, so the copy starts at Index + 2.
            if (Size != (I + 2))
                throw new EElZipError("Extensions parsing error");
            SBUtils.__Global.SetLength(ref FSignature, I);
            if (I > 0)
                SBUtils.__Global.SBMove(Buffer, Index + 2, FSignature, 0, I);
        }
        public override bool SaveToBuffer(ref byte[] Buffer, int Index, ref int Size)
        {
            bool result = false;
            byte[] TempBuffer = null;
            // Too small a Size is not an error. The needed size is written back and false is
            // returned, so a caller can allocate and call again.
            if (Size < BodySize)
            {
                Size = BodySize;
                return result;
            }
            // Builds the inner block: the total length twice, then the issuer length and bytes,
            // then the serial length and bytes.
            SBUtils.__Global.SetLength(ref TempBuffer, 16 + (FIssuerName == null ? 0 : FIssuerName.Length) + (FSerialNumber == null ? 0 : FSerialNumber.Length));
            SBZipUtils.__Global.UINT32ToBuffer(ref TempBuffer, 0, (uint)(TempBuffer == null ? 0 : TempBuffer.Length));
            SBZipUtils.__Global.UINT32ToBuffer(ref TempBuffer, 4, (uint)(TempBuffer == null ? 0 : TempBuffer.Length));
            SBZipUtils.__Global.UINT32ToBuffer(ref TempBuffer, 8, (uint)(FIssuerName == null ? 0 : FIssuerName.Length));
            SBUtils.__Global.SBMove(FIssuerName, 0, TempBuffer, 12, FIssuerName == null ? 0 : FIssuerName.Length);
            SBZipUtils.__Global.UINT32ToBuffer(ref TempBuffer, 12 + (FIssuerName == null ? 0 : FIssuerName.Length), (uint)(FSerialNumber == null ? 0 : FSerialNumber.Length));
            SBUtils.__Global.SBMove(FSerialNumber, 0, TempBuffer, 16 + (FIssuerName == null ? 0 : FIssuerName.Length), FSerialNumber == null ? 0 : FSerialNumber.Length);
            // The outer fields go at Index, Index + 2 and Index + 4, the inner block at Index + 6,
            // and the signature length and signature right after the block, matching GetBodySize's
            // count.
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index, FVersion);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 2, FHashAlgorithm);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, Index + 4, (uint)(TempBuffer == null ? 0 : TempBuffer.Length));
            SBUtils.__Global.SBMove(TempBuffer, 0, Buffer, Index + 6, TempBuffer == null ? 0 : TempBuffer.Length);
            SBZipUtils.__Global.UINT16ToBuffer(ref Buffer, (Index + 6) + (TempBuffer == null ? 0 : TempBuffer.Length), (uint)(FSignature == null ? 0 : FSignature.Length));
            SBUtils.__Global.SBMove(FSignature, 0, Buffer, (Index + 8) + (TempBuffer == null ? 0 : TempBuffer.Length), FSignature == null ? 0 : FSignature.Length);
            SBUtils.__Global.ReleaseArray(ref TempBuffer);
            result = true;
            Size = BodySize;
            return result;
        }
        /// <summary>
        /// This is read-only. It is set to 1 by the constructor, and by LoadFromBuffer, which
        /// throws on any other value.
        /// </summary>
        public uint Version
        {
            get
            {
                return FVersion;
            }
        }
        public uint HashAlgorithm
        {
            get
            {
                return FHashAlgorithm;
            }
            set
            {
                FHashAlgorithm = value;
            }
        }
        /// <summary>
        /// The setter stores the given array itself, not a copy. A null array is counted as zero
        /// bytes by GetBodySize and SaveToBuffer.
        /// </summary>
        public byte[] IssuerName
        {
            get
            {
                return FIssuerName;
            }
            set
            {
                FIssuerName = value;
            }
        }
        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }
            set
            {
                FSerialNumber = value;
            }
        }
        /// <summary>
        /// Its length must fit the 16-bit length word that SaveToBuffer writes and LoadFromBuffer
        /// reads.
        /// </summary>
        public byte[] Signature
        {
            get
            {
                return FSignature;
            }
            set
            {
                FSignature = value;
            }
        }
    }
}
