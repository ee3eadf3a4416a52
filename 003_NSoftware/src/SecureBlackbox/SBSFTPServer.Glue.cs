// The SFTP server component's objects are the glue's (the FTP server core's and the SSH glue's): the owner proxy is
// the SFTP server events interface of ComponentEvents.cs, the file entry the glue SFTP listing entry, the offered
// public key the glue SSH key, the SSH settings / socket settings / external crypto / client entry the glue's.
global using SBSFTPServerOwnerProxy = global::ISFTPServerEvents;
global using TElSFTPFileEntry = global::SBSSHTypes.SFTPListEntry;
global using SBSFTPServerKey = global::SBSSHTypes.SSHKey;
global using SBSFTPSettings = global::sbx200f1;
global using SBSFTPSocketSettings = global::NSoftware.SecureBlackbox.LightChange.sbx200af;
global using SBSFTPExternalCrypto = global::NSoftware.SecureBlackbox.LightChange.sbx200ab;
global using SBSFTPClient = global::sbx200f4;
global using TUsersChangedEvent = global::sbx200ov;

using System;
using System.Collections.Generic;
using SBSSHServer;
using SBSimpleSFTPServer;

namespace SecureBlackbox
{
	/// <summary>
	/// The component's user accounts: the glue's account list (change events, unique names) under the names the
	/// component uses. The accounts' native users are what the SSH server checks passwords and keys against.
	/// </summary>
	public class TElSFTPUsers : sbx200ap
	{
		public sbx200hx GetUser(int Index)
		{
			return a(Index);
		}

		/// <summary>Index of the account with this name (case-insensitive), -1 if none.</summary>
		public int IndexOfUser(string Name)
		{
			return a(Name);
		}

		/// <summary>Makes this list a copy of the source's accounts (reported as a whole-list change).</summary>
		public void Copy(TElSFTPUsers Source)
		{
			c(Source);
		}
	}

	/// <summary>The server's host keys (glue SSH keys); Start puts them into the server's key storage.</summary>
	public class SBSFTPKeys : sbx200f5
	{
		/// <summary>Makes this list a copy of the source's keys.</summary>
		public void CloneFrom(SBSFTPKeys Source)
		{
			c(Source);
		}
	}

	/// <summary>The byte buffers kept per connection and handle (the FTP server core's manager, same rules).</summary>
	public class SBSFTPConnBufMgr : sbx200mh
	{
		public byte[] GetData(long ConnID, string Handle)
		{
			return a(ConnID, Handle);
		}

		public void SetData(long ConnID, string Handle, byte[] Data)
		{
			a(ConnID, Handle, Data);
		}

		public void SetData(long ConnID, string Handle, byte[] Data, int Offset, int Count)
		{
			a(ConnID, Handle, Data, Offset, Count);
		}

		public void FreeData(long ConnID, string Handle)
		{
			b(ConnID, Handle);
		}
	}

	/// <summary>
	/// File entries kept per connection and handle while an owner's handler fills or reads them. The entry is kept
	/// as given, not copied, and not owned: freeing a slot only forgets it (whoever made the entry frees it). Session
	/// handlers run on the sessions' threads, so every access is locked.
	/// </summary>
	public class FileEntryMgr : IDisposable
	{
		private readonly Dictionary<KeyValuePair<long, string>, TElSFTPFileEntry> Entries = new Dictionary<KeyValuePair<long, string>, TElSFTPFileEntry>();

		private static KeyValuePair<long, string> Key(long ConnID, string Handle)
		{
			return new KeyValuePair<long, string>(ConnID, Handle ?? "");
		}

		/// <summary>The entry of the connection and handle, null if none.</summary>
		public TElSFTPFileEntry GetEntry(long ConnID, string Handle)
		{
			lock (Entries)
			{
				TElSFTPFileEntry Entry;
				return Entries.TryGetValue(Key(ConnID, Handle), out Entry) ? Entry : null;
			}
		}

		/// <summary>Keeps the entry under the connection and handle (null forgets the slot).</summary>
		public void SetEntry(long ConnID, string Handle, TElSFTPFileEntry Entry)
		{
			lock (Entries)
			{
				if (Entry == null)
					Entries.Remove(Key(ConnID, Handle));
				else
					Entries[Key(ConnID, Handle)] = Entry;
			}
		}

		public void FreeEntry(long ConnID, string Handle)
		{
			lock (Entries)
			{
				Entries.Remove(Key(ConnID, Handle));
			}
		}

		public void Dispose()
		{
			lock (Entries)
			{
				Entries.Clear();
			}
		}
	}

	/// <summary>SFTP values between the component's numbering and the library's.</summary>
	public static class SBSFTPUtils
	{
		/// <summary>The component's file type number (SFTPFileTypes, the library's order) as the library's type; out of range is ftUnknown.</summary>
		public static SBSftpCommon.TSBSftpFileType ConvertFileType(int FileType)
		{
			if (FileType < (int)SBSftpCommon.TSBSftpFileType.ftFile || FileType > (int)SBSftpCommon.TSBSftpFileType.ftFIFO)
				return SBSftpCommon.TSBSftpFileType.ftUnknown;
			return (SBSftpCommon.TSBSftpFileType)FileType;
		}

		public static int ConvertFileType(SBSftpCommon.TSBSftpFileType FileType)
		{
			return sbx200tm.a(FileType);
		}

		/// <summary>The library's version set (bit n for version n, sbSFTP0 .. sbSFTP6) of the versions MinVersion..MaxVersion, kept to 0..6.</summary>
		public static short GetSFTPVersions(int MinVersion, int MaxVersion)
		{
			int Result = 0;
			for (int Version = Math.Max(MinVersion, 0); Version <= Math.Min(MaxVersion, 6); Version++)
				Result = Result | (1 << Version);
			return (short)Result;
		}
	}

	/// <summary>Settings of the SSH server side handed to the library's servers.</summary>
	public static class SBSSHServerUtils
	{
		/// <summary>
		/// The key exchange choice of the settings (KexAlgorithms: the Diffie-Hellman groups and the other methods a
		/// session offers) onto a session's SSH server, by the glue settings' list rule: entries split on ',' or ';',
		/// '-' disables, '+' or none enables, "all" switches every method, each enabled name gets the next lower
		/// priority from 10000. An empty list leaves the server's own choice. The sizes of generated groups are the
		/// library's (MinDHGroupSize/MaxDHGroupSize/CustomDHGroupIndex settings).
		/// </summary>
		public static void CloneDHGroups(TElSSHServer Server, SBSFTPSettings Settings)
		{
			string List = Settings.KexAlgorithms;
			if (string.IsNullOrEmpty(List))
				return;
			string[] Names = SBSSHConstants.__Global.SSH2KexStrings;
			int Next = 10000;
			foreach (string Entry in SBStrUtils.__Global.StringSplit(SBStrUtils.__Global.StringReplace(List, ",", ";"), ';', true))
			{
				if (string.IsNullOrEmpty(Entry))
					continue;
				bool Enable = Entry[0] != '-';
				string Name = (Entry[0] == '-' || Entry[0] == '+') ? Entry.Substring(1) : Entry;
				if (Name == "all")
				{
					for (int k = 0; k < Names.Length; k++)
						Server.set_KexAlgorithms(k, Enable);
					continue;
				}
				for (int k = 0; k < Names.Length; k++)
				{
					if (SBStrUtils.__Global.StringEquals(Name, Names[k], true))
					{
						Server.set_KexAlgorithms(k, Enable);
						if (Enable)
							Server.set_KexAlgorithmPriorities(k, Next--);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Before the server starts: the socket settings (a speed limit of 0 or less keeps the server's own, as the FTP
		/// server core does; IPv6) and the host keys, which replace what the server's key storage held.
		/// </summary>
		public static void InitServerParams(TElSimpleSFTPServer Server, SBSFTPSocketSettings SocketSettings, SBSFTPKeys Keys)
		{
			if (SocketSettings.IncomingSpeedLimit > 0)
				Server.IncomingSpeedLimit = SocketSettings.IncomingSpeedLimit;
			if (SocketSettings.OutgoingSpeedLimit > 0)
				Server.OutgoingSpeedLimit = SocketSettings.OutgoingSpeedLimit;
			Server.UseIPv6 = SocketSettings.UseIPv6;
			Server.KeyStorage.Clear();
			for (int i = 0; i < Keys.Count; i++)
				Server.KeyStorage.Add(Keys.a(i).NativeKey);
		}
	}
}

namespace SBSSHTypes
{
	public partial class SSHKey
	{
		/// <summary>Takes a copy of the library key (the SFTP server's offered public key).</summary>
		public void SetKey(SBSSHKeyStorage.TElSSHKey Key)
		{
			AssignNativeKey(Key);
		}
	}
}

public partial class sbx200f4
{
	/// <summary>Fills the entry from the simple server's connection record (the SFTP server's pinned client).</summary>
	public void CloneFrom(SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo Info)
	{
		a(Info);
	}
}

/// <summary>Assign of the glue SFTP listing entry under the SFTP server component's name.</summary>
public static class SFTPFileEntryAssign
{
	public static void Assign(this SBSSHTypes.SFTPListEntry Entry, SBSSHTypes.SFTPListEntry Source)
	{
		Entry.j(Source);
	}
}
