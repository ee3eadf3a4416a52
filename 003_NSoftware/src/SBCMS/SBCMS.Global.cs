using SBConstants;

namespace SBCMS
{
	/// <summary>
	/// Unit-level members of SBCMS: commitment type OIDs (RFC 5126 5.11.1), the attribute OID of
	/// each timestamp type, and the marker attribute of asynchronous signing.
	/// </summary>
	public partial class __Global
	{
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_ORIGIN = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x01 });
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_RECEIPT = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x02 });
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_DELIVERY = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x03 });
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_SENDER = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x04 });
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_APPROVAL = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x05 });
		public static readonly TByteArrayConst SB_OID_CTI_PROOF_OF_CREATION = new TByteArrayConst(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x06, 0x06 });

		// Marks the unsigned attribute that carries asynchronous signing state; the value only
		// has to be told apart from real attribute OIDs within the library (same style as the
		// other private OIDs of the library).
		public static readonly TByteArrayConst SB_OID_MIVAZO_PKI_CMS_ASYNCID = "SB_OID_MIVAZO_PKI_CMS_ASYNCID";

		internal static long G_TickCounter = 0L;

		/// <summary>
		/// Only increments a shared counter.
		/// </summary>
		public static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>
		/// The unsigned attribute OID that holds a timestamp of the given type.
		/// </summary>
		public static byte[] GetTimestampTypeOID(TSBCMSTimestampType TimestampType)
		{
			switch (TimestampType)
			{
				case TSBCMSTimestampType.cvtESC: return SBConstants.__Global.SB_OID_ESCTIMESTAMP;
				case TSBCMSTimestampType.cvtCertsAndCRLs: return SBConstants.__Global.SB_OID_CERTCRLTIMESTAMP;
				case TSBCMSTimestampType.cvtArchive: return SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP;
				case TSBCMSTimestampType.cvtArchive2: return SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP2;
				case TSBCMSTimestampType.cvtArchive3: return SBConstants.__Global.SB_OID_ARCHIVETIMESTAMP3;
				case TSBCMSTimestampType.cvtContent: return SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP;
			}
			return SBConstants.__Global.SB_OID_TIMESTAMP_TOKEN;
		}
	}
}
