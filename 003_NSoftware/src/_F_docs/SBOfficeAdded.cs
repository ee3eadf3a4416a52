namespace SBOfficeXMLCore
{
	/// <summary>
	/// Other names of the relationship target modes (TSBOfficeOpenXMLTargetMode).
	/// </summary>
	public static class TSBOfficeXMLTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode xtmInternal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode xtmExternal = TSBOfficeOpenXMLTargetMode.External;
	}

	public static class TSBOfficeXMLRelationshipTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode Internal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode External = TSBOfficeOpenXMLTargetMode.External;
	}

	public static class TElOfficeOpenXMLRelationshipTargetMode
	{
		public const TSBOfficeOpenXMLTargetMode Internal = TSBOfficeOpenXMLTargetMode.Internal;
		public const TSBOfficeOpenXMLTargetMode External = TSBOfficeOpenXMLTargetMode.External;
	}
}

namespace SBOffice
{
	public static class TRelTargetMode
	{
		public const SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode tmInternal = SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.Internal;
		public const SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode tmExternal = SBOfficeXMLCore.TSBOfficeOpenXMLTargetMode.External;
	}
}

namespace SBOfficeSecurity
{
	/// <summary>
	/// Flags of the binary-document EncryptionHeader: CryptoAPI encryption (0x04), document
	/// properties left unencrypted (0x08), external provider (0x10), AES (0x20).
	/// </summary>
	public enum TEncryptionHeaderFlags : uint
	{
		efCryptoAPI = 0x04,
		efDocProps = 0x08,
		efExternal = 0x10,
		efAES = 0x20,
	}
}
