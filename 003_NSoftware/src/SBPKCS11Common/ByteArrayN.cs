/*
 * Fixed-size byte blocks of 16, 32 and 64 bytes for marshalling to and from unmanaged memory. Each
 * struct lists one byte field per position, so the bytes sit inline in the struct, whereas a
 * byte[] field would hold only a reference. Sequential layout with Pack = 1 keeps fields in
 * declaration order at consecutive offsets, so Marshal.SizeOf gives exactly the byte count.
 */
namespace SBPKCS11Common
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ByteArray16
    {
        /// <summary>
        /// V0 is the first byte at offset 0; each Vn lies at offset n.
        /// </summary>
        public byte V0;
        public byte V1;
        public byte V2;
        public byte V3;
        public byte V4;
        public byte V5;
        public byte V6;
        public byte V7;
        public byte V8;
        public byte V9;
        public byte V10;
        public byte V11;
        public byte V12;
        public byte V13;
        public byte V14;
        /// <summary>
        /// Last field of the 16-byte block; adding or removing a field changes the size native code
        /// sees.
        /// </summary>
        public byte V15;
    }

    /// <summary>
    /// Same pattern at 32 bytes, with fields V0 through V31.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ByteArray32
    {
        public byte V0;
        public byte V1;
        public byte V2;
        public byte V3;
        public byte V4;
        public byte V5;
        public byte V6;
        public byte V7;
        public byte V8;
        public byte V9;
        public byte V10;
        public byte V11;
        public byte V12;
        public byte V13;
        public byte V14;
        public byte V15;
        public byte V16;
        public byte V17;
        public byte V18;
        public byte V19;
        public byte V20;
        public byte V21;
        public byte V22;
        public byte V23;
        public byte V24;
        public byte V25;
        public byte V26;
        public byte V27;
        public byte V28;
        public byte V29;
        public byte V30;
        /// <summary>
        /// V31 ends the block at offset 31, for a total of 32 bytes.
        /// </summary>
        public byte V31;
    }

    /// <summary>
    /// 64-byte variant of the same layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ByteArray64
    {
        /// <summary>
        /// V0 through V63 sit at offsets 0 to 63, so Marshal.SizeOf returns 64.
        /// </summary>
        public byte V0;
        public byte V1;
        public byte V2;
        public byte V3;
        public byte V4;
        public byte V5;
        public byte V6;
        public byte V7;
        public byte V8;
        public byte V9;
        public byte V10;
        public byte V11;
        public byte V12;
        public byte V13;
        public byte V14;
        public byte V15;
        public byte V16;
        public byte V17;
        public byte V18;
        public byte V19;
        public byte V20;
        public byte V21;
        public byte V22;
        public byte V23;
        public byte V24;
        public byte V25;
        public byte V26;
        public byte V27;
        public byte V28;
        public byte V29;
        public byte V30;
        public byte V31;
        public byte V32;
        public byte V33;
        public byte V34;
        public byte V35;
        public byte V36;
        public byte V37;
        public byte V38;
        public byte V39;
        public byte V40;
        public byte V41;
        public byte V42;
        public byte V43;
        public byte V44;
        public byte V45;
        public byte V46;
        public byte V47;
        public byte V48;
        public byte V49;
        public byte V50;
        public byte V51;
        public byte V52;
        public byte V53;
        public byte V54;
        public byte V55;
        public byte V56;
        public byte V57;
        public byte V58;
        public byte V59;
        public byte V60;
        public byte V61;
        public byte V62;
        public byte V63;
    }
}
