namespace SBArcZip
{
	public partial class TElZipArchiveDirectoryEntry
	{
		/// <summary>
		/// Strong-encryption signature infos of the entry (TElZipStrongEncryptionSignatureInfo),
		/// owned by the entry.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSignatures;

		/// <summary>
		/// The compatibility code is the high byte of VersionMadeBy; the version byte is kept.
		/// </summary>
		protected internal void SetFileAttributesCompatibility(byte Value)
		{
			VersionMadeBy = ((uint)Value << 8) | (VersionMadeBy & 0xFF);
		}

		public TElZipStrongEncryptionSignatureInfo[] Signatures
		{
			get
			{
				TElZipStrongEncryptionSignatureInfo[] Result = new TElZipStrongEncryptionSignatureInfo[FSignatures.Count];
				for (int i = 0; i < Result.Length; i++)
					Result[i] = FSignatures[i] as TElZipStrongEncryptionSignatureInfo;
				return Result;
			}
		}
	}
}
