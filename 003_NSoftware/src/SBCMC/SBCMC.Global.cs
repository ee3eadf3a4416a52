namespace SBCMC
{
	public partial class __Global
	{
		/// <summary>
		/// Reason flags from the content of the BIT STRING WriteReasonFlags makes (its inverse): the
		/// octets after the unused-bits count as one big-endian number, whose bits 2..64 stand mirrored
		/// in the low octet.
		/// </summary>
		internal static int ReadReasonFlags(byte[] Content)
		{
			int I = 0;
			for (int k = 1; Content != null && k < Content.Length && k <= 2; k++)
				I = (I << 8) | Content[k];
			int Flags = I & (1 | 128 | 256 | 512 | 1024);
			if ((I & 64) == 64) Flags |= 2;
			if ((I & 32) == 32) Flags |= 4;
			if ((I & 16) == 16) Flags |= 8;
			if ((I & 8) == 8) Flags |= 16;
			if ((I & 4) == 4) Flags |= 32;
			if ((I & 2) == 2) Flags |= 64;
			return Flags;
		}
	}
}

namespace SBConstants
{
	public partial class __Global
	{
		// RFC 5272 3.2: id-cct-PKIData (1.3.6.1.5.5.7.12.2), the content type of a full PKI request.
		public static readonly TByteArrayConst SB_CMC_OID_PKI_DATA = new TByteArrayConst(new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x0C, 0x02 });
	}
}
