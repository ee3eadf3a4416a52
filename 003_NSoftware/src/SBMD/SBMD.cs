// Message Digest unit

using SBUtils;


namespace SBMD
{
    /// <summary>
    /// MD2 running state; a default struct has null arrays, so Initialize must allocate the three
    /// 16-byte arrays before use.
    /// </summary>
    public struct TMD2Context
    {
        public long Size;
        public byte[] Checksum;
        public byte[] Buffer;
        public int BufSize;
        public byte[] State;

        public void Initialize()
        {
            Checksum = new byte[16];
            Buffer = new byte[16];
            State = new byte[16];
        }
    }

    /// <summary>
    /// MD5 running state; Initialize allocates only the 64-byte block buffer and leaves A–D, Size
    /// and BufSize untouched.
    /// </summary>
    public struct TMD5Context
    {
        public long Size;
        public byte[] Buffer;
        public uint BufSize;
        public uint A;
        public uint B;
        public uint C;
        public uint D;

        public void Initialize()
        {
            Buffer = new byte[64];
        }
    }

    public class Unit : __Global
    {
    }
}
