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

namespace SBArcZip
{
	using System;

	public partial class TElZipUnixFileAttributes
	{
		/// <summary>
		/// Puts the type code in the top 4 bits of the raw value, the reverse of GetFileType.
		/// </summary>
		protected void SetFileType(TSBZipUnixFileType Value)
		{
			uint Code;
			switch (Value)
			{
				case TSBZipUnixFileType.uftNamedPipe: Code = 1; break;
				case TSBZipUnixFileType.uftCharacterSpecial: Code = 2; break;
				case TSBZipUnixFileType.uftDirectory: Code = 4; break;
				case TSBZipUnixFileType.uftBlockSpecial: Code = 6; break;
				case TSBZipUnixFileType.uftSymbolicLink: Code = 10; break;
				case TSBZipUnixFileType.uftSocket: Code = 12; break;
				default: Code = 8; break;
			}
			FRawAttributes = (FRawAttributes & 0x0FFFFFFFu) | (Code << 28);
		}

		/// <summary>
		/// Sets the 12 permission bits (rwx, SUID, SGID, sticky) above bit 15, the reverse of
		/// GetPermissions: 0x1A4 (octal 644) gives raw bits 0x01A40000.
		/// </summary>
		protected void SetPermissions(uint Value)
		{
			FRawAttributes = (FRawAttributes & 0xF000FFFFu) | ((Value & 4095u) << 16);
		}
	}

	public partial class TElZipDosFileAttributes
	{
		/// <summary>
		/// Only the low 16 bits of Value are used, as the date half; the time half is kept.
		/// </summary>
		protected void SetRawLastModDate(uint Value)
		{
			FRawLastMod = (FRawLastMod & 65535) + ((Value & 65535) << 16);
		}

		/// <summary>
		/// The DOS date packs (year - 1980) &lt;&lt; 9 | month &lt;&lt; 5 | day, the time
		/// hour &lt;&lt; 11 | minute &lt;&lt; 5 | second / 2. Out-of-range parts are clamped.
		/// </summary>
		protected DateTime GetModTime()
		{
			uint D = GetRawLastModDate();
			uint T = GetRawLastModTime();
			int Year = 1980 + (int)(D >> 9);
			int Month = Math.Min(12, Math.Max(1, (int)((D >> 5) & 15)));
			int Day = Math.Min(DateTime.DaysInMonth(Year, Month), Math.Max(1, (int)(D & 31)));
			int Hour = Math.Min(23, (int)(T >> 11));
			int Minute = Math.Min(59, (int)((T >> 5) & 63));
			int Second = Math.Min(59, (int)(T & 31) * 2);
			return new DateTime(Year, Month, Day, Hour, Minute, Second);
		}

		/// <summary>
		/// Dates before 1980 store 1980-01-01 00:00, the first DOS date.
		/// </summary>
		protected void SetModTime(DateTime Value)
		{
			if (Value.Year < 1980)
				Value = new DateTime(1980, 1, 1);
			uint D = (uint)(((Value.Year - 1980) << 9) | (Value.Month << 5) | Value.Day);
			uint T = (uint)((Value.Hour << 11) | (Value.Minute << 5) | (Value.Second / 2));
			FRawLastMod = (D << 16) | T;
		}
	}
}
