// Item wrappers whose core is a glue object that is already built (the class carries the wrapper's name in the glue
// attribute): the wrapper's XxxImpl/XxxCore/XxxObject is that object.
global using ArchivedFileObject = global::SBSSHKeyUtils.sbx200hq;
global using SSHInfoImpl = global::sbx200fy;
// The ArchivedFileList wrapper (in Archivewriter.cs): its core list is the glue's "ArchivedFileList" (sbx200v), whose items
// are the archived-file entries above; its Clone fills the plain ObjectList of the wrapper lists.
global using ArchivedFileCore = global::SBSSHKeyUtils.sbx200hq;
global using ArchivedFileListCore = global::sbx200v;
global using CoreObjectList = global::nsoftware.SecureBlackbox.ObjectList;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The GetXxx/SetXxx the ArchivedFile wrapper calls on its core, the glue's archived-file entry (sbx200hq, joined as
	/// ArchivedFileObject): its own properties under the accessor names.
	/// </summary>
	internal static class ArchivedFileObjectNames
	{
		public static string GetPath(this sbx200hq entry)
		{
			return entry.Path;
		}

		public static string GetFolder(this sbx200hq entry)
		{
			return entry.Folder;
		}

		public static string GetFileName(this sbx200hq entry)
		{
			return entry.FileName;
		}

		public static void SetFileName(this sbx200hq entry, string value)
		{
			entry.FileName = value;
		}

		public static string GetMTime(this sbx200hq entry)
		{
			return entry.MTime;
		}

		public static void SetMTime(this sbx200hq entry, string value)
		{
			entry.MTime = value;
		}

		public static long GetSize(this sbx200hq entry)
		{
			return entry.Size;
		}

		public static long GetCompressedSize(this sbx200hq entry)
		{
			return entry.CompressedSize;
		}

		public static bool GetDirectory(this sbx200hq entry)
		{
			return entry.Directory;
		}

		public static bool GetNewFile(this sbx200hq entry)
		{
			return entry.NewFile;
		}

		public static int GetEncryptionType(this sbx200hq entry)
		{
			return entry.EncryptionType;
		}

		public static string GetEncryptionAlgorithm(this sbx200hq entry)
		{
			return entry.EncryptionAlgorithm;
		}

		public static int GetEncryptionKeyLength(this sbx200hq entry)
		{
			return entry.EncryptionKeyLength;
		}

		public static bool GetSigned(this sbx200hq entry)
		{
			return entry.Signed;
		}

		public static int GetSignatureCount(this sbx200hq entry)
		{
			return entry.SignatureCount;
		}

		public static string GetLocalPath(this sbx200hq entry)
		{
			return entry.LocalPath;
		}

		public static void SetLocalPath(this sbx200hq entry, string value)
		{
			entry.LocalPath = value;
		}

		public static int GetDataSource(this sbx200hq entry)
		{
			return entry.DataSource;
		}

		public static void SetDataSource(this sbx200hq entry, int value)
		{
			entry.DataSource = value;
		}

		public static int GetAction(this sbx200hq entry)
		{
			return entry.Action;
		}

		public static void SetAction(this sbx200hq entry, int value)
		{
			entry.Action = value;
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx the SSHInfo wrapper calls on its core, the glue's SSH connection info (sbx200fy): its own properties.</summary>
	internal static class SSHInfoImplNames
	{
		public static string GetClientKeyAlgorithm(this sbx200fy info)
		{
			return info.ClientKeyAlgorithm;
		}

		public static int GetClientKeyBits(this sbx200fy info)
		{
			return info.ClientKeyBits;
		}

		public static string GetClientKeyFingerprint(this sbx200fy info)
		{
			return info.ClientKeyFingerprint;
		}

		public static string GetCloseReason(this sbx200fy info)
		{
			return info.CloseReason;
		}

		public static string GetCompressionAlgorithmInbound(this sbx200fy info)
		{
			return info.CompressionAlgorithmInbound;
		}

		public static string GetCompressionAlgorithmOutbound(this sbx200fy info)
		{
			return info.CompressionAlgorithmOutbound;
		}

		public static string GetEncryptionAlgorithmInbound(this sbx200fy info)
		{
			return info.EncryptionAlgorithmInbound;
		}

		public static string GetEncryptionAlgorithmOutbound(this sbx200fy info)
		{
			return info.EncryptionAlgorithmOutbound;
		}

		public static int GetInboundEncryptionKeyBits(this sbx200fy info)
		{
			return info.InboundEncryptionKeyBits;
		}

		public static string GetKexAlgorithm(this sbx200fy info)
		{
			return info.KexAlgorithm;
		}

		public static int GetKexBits(this sbx200fy info)
		{
			return info.KexBits;
		}

		public static string GetKexLines(this sbx200fy info)
		{
			return info.KexLines;
		}

		public static string GetMacAlgorithmInbound(this sbx200fy info)
		{
			return info.MacAlgorithmInbound;
		}

		public static string GetMacAlgorithmOutbound(this sbx200fy info)
		{
			return info.MacAlgorithmOutbound;
		}

		public static int GetOutboundEncryptionKeyBits(this sbx200fy info)
		{
			return info.OutboundEncryptionKeyBits;
		}

		public static string GetPublicKeyAlgorithm(this sbx200fy info)
		{
			return info.PublicKeyAlgorithm;
		}

		public static int GetServerKeyBits(this sbx200fy info)
		{
			return info.ServerKeyBits;
		}

		public static string GetServerKeyFingerprint(this sbx200fy info)
		{
			return info.ServerKeyFingerprint;
		}

		public static string GetServerSoftwareName(this sbx200fy info)
		{
			return info.ServerSoftwareName;
		}

		public static long GetTotalBytesReceived(this sbx200fy info)
		{
			return info.TotalBytesReceived;
		}

		public static long GetTotalBytesSent(this sbx200fy info)
		{
			return info.TotalBytesSent;
		}

		public static int GetVersion(this sbx200fy info)
		{
			return info.Version;
		}
	}
}
