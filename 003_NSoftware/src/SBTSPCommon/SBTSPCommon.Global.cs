namespace SBTSPCommon
{
	/// <summary>
	/// Unit-level constants of SBTSPCommon.
	/// </summary>
	public partial class __Global
	{
		/// <summary>id-data, 1.2.840.113549.1.7.1: the content type a timestamp request may name.</summary>
		public static readonly byte[] SB_TSP_OID_PKCS7_DATA = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 };
	}
}
