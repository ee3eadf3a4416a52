using System;
using System.IO;
using SBArcZip;

namespace SBOfficePackage
{
	public partial class TElOpenOfficePackage
	{
		/// <summary>
		/// Writes the package back to its stream: the manifest is flushed, a new ZIP is built with
		/// the type marker first and stored, every part the reader holds (less the deleted ones)
		/// and every part created since, each entry's data coming from the part's current stream.
		/// The new ZIP replaces the package bytes from the package offset on, the part caches are
		/// dropped and the reader is opened again on the written package. A read-only package is
		/// left as it is.
		/// </summary>
		public void Flush()
		{
			if (!FOpened || FIsReadOnly)
				return;
			FlushManifest();
			Stream Temp = null;
			bool FreeTemp = true;
			TElZipWriter ZipWriter = new TElZipWriter();
			try
			{
				ZipWriter.CreateArchive();
				ZipWriter.OnCompressionStreamNeeded += HandleCompressionStreamNeeded;
				ZipWriter.OnCompressionFinished += HandleCompressionFinished;
				if (GetStream("mimetype") is Stream MimeStream)
				{
					CloseStream(MimeStream);
					ApplyEntryCompression(ZipWriter.Directory.AddEntry("mimetype"));
				}
				if (FZipReader.Opened)
					AddDirectoryEntries(ZipWriter, FZipReader.Directory);
				for (int I = 0; I < FStreamList.Count; I++)
				{
					TElOfficeZipStreamInfo Info = FStreamList[I] as TElOfficeZipStreamInfo;
					if (Info != null && !Info.CustomData && ZipWriter.Directory.EntryWithPath(Info.Path) == null)
						ApplyEntryCompression(ZipWriter.Directory.AddEntry(Info.Path));
				}
				DoCreateTemporaryStream(0, ref Temp, ref FreeTemp);
				ZipWriter.Compress(Temp);
			}
			finally
			{
				ZipWriter.Free();
			}
			try
			{
				if (FZipReader.Opened)
					FZipReader.Close();
				FStream.Position = FStreamOffset;
				Temp.Position = 0;
				Temp.CopyTo(FStream);
				FStream.SetLength(FStream.Position);
			}
			finally
			{
				DoCloseTemporaryStream(Temp, FreeTemp);
			}
			for (int I = 0; I < FStreamList.Count; I++)
			{
				TElOfficeZipStreamInfo Info = FStreamList[I] as TElOfficeZipStreamInfo;
				if (Info.CustomData)
				{
					if (Info.Stream != null && FOnCloseDataStream != null)
						FOnCloseDataStream(this, Info.Stream);
				}
				else
					DoCloseTemporaryStream(Info.Stream, Info.FreeOnClose);
				Info.Stream = null;
				Info.Free();
			}
			FStreamList.Clear();
			FDeletedPathes.Clear();
			FStream.Position = FStreamOffset;
			FZipReader.Open(FStream);
		}
	}
}

namespace SBOfficePackage
{
	public partial class TElOfficeZipPackage
	{
		private void AddZipEntries(TElZipWriter ZipWriter, TElZipArchiveDirectoryEntry DirEntry)
		{
			for (int I = 0; I <= DirEntry.EntriesCount - 1; I++)
			{
				TElZipArchiveDirectoryEntry Entry = DirEntry[I];
				if (Entry.IsDirectory)
				{
					AddZipEntries(ZipWriter, Entry);
					continue;
				}
				if (FDeletedPathes.IndexOf(Entry.Path) >= 0)
					continue;
				AdjustPartCompressionLevel(ZipWriter.Directory.AddEntry(Entry.Path));
			}
		}

		/// <summary>
		/// The package as a ZIP stream. While no part was written, created or deleted this is the
		/// source stream itself; otherwise a new ZIP is built once in a temporary stream (kept
		/// until CloseZipPackageStream) from every stored entry less the deleted ones and every
		/// part created since, each entry's data coming from the part's current stream.
		/// </summary>
		public override Stream GetZipPackageStream()
		{
			if (FZipPackageStream != null)
				return FZipPackageStream;
			bool Changed = FDeletedPathes.Count > 0 || !FZipReader.Opened;
			for (int I = 0; I < FStreamList.Count; I++)
				if (FStreamList[I] is TElOfficeZipStreamInfo Info && !Info.IsReadOnly)
					Changed = true;
			if (!Changed)
				return FStream;
			TElZipWriter ZipWriter = new TElZipWriter();
			try
			{
				ZipWriter.CreateArchive();
				ZipWriter.OnCompressionStreamNeeded += HandleCompressionStreamNeeded;
				ZipWriter.OnCompressionFinished += HandleCompressionFinished;
				if (FZipReader.Opened)
					AddZipEntries(ZipWriter, FZipReader.Directory);
				for (int I = 0; I < FStreamList.Count; I++)
				{
					TElOfficeZipStreamInfo Info = FStreamList[I] as TElOfficeZipStreamInfo;
					if (Info != null && !Info.CustomData && ZipWriter.Directory.EntryWithPath(Info.Path) == null)
						AdjustPartCompressionLevel(ZipWriter.Directory.AddEntry(Info.Path));
				}
				Stream Result = null;
				bool FreeOnClose = true;
				DoCreateTemporaryStream(0, ref Result, ref FreeOnClose);
				FZipPackageStream = Result;
				FOwnZipPackageStream = FreeOnClose;
				ZipWriter.Compress(FZipPackageStream);
				FZipPackageStream.Position = 0;
			}
			finally
			{
				ZipWriter.Free();
			}
			return FZipPackageStream;
		}
	}
}
