namespace SBTSPCommon
{
	public partial class __Global
	{
		// Authenticode time-stamp request (SPC_TIME_STAMP_REQUEST_OBJID, 1.3.6.1.4.1.311.3.2.1).
		public static readonly SBConstants.TByteArrayConst SB_TSP_OID_AUTHENTICODE_TIMESTAMP = SBConstants.__Global.SB_OID_SPC_TIMESTAMP_REQUEST;
		// RFC 3161: id-ct-TSTInfo (1.2.840.113549.1.9.16.1.4), the content type of a time-stamp token.
		public static readonly SBConstants.TByteArrayConst SB_OID_TSTINFO = new SBConstants.TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x01, 0x04 });
	}
}

namespace SBASN1Tree
{
	public partial class __Global
	{
		public const int SB_ASN1_OBJECT_ID = SB_ASN1_OBJECT;
	}
}
