using System;
using System.IO;

namespace SBTar
{
	// Entry writing of the low-level TAR writer, as the PGP writer packs several files (POSIX ustar
	// header block, the data, zero padding to 512 octets; Flush writes the end blocks).
	public partial class TElTarWriterLow
	{
		private static void PutOctal(byte[] Header, int Offset, int Width, long Value)
		{
			// Width - 1 octal digits, zero-padded, then NUL.
			string S = Convert.ToString(Value, 8).PadLeft(Width - 1, '0');
			for (int i = 0; i < Width - 1; i++)
				Header[Offset + i] = (byte)S[i];
			Header[Offset + Width - 1] = 0;
		}

		/// <summary>
		/// Adds an entry named Name with modification time Time holding Count octets of Source
		/// from its position (0: to its end).
		/// </summary>
		public void AddFile(Stream Source, string Name, DateTime Time, long Count)
		{
			long Size = Count > 0 ? Count : Source.Length - Source.Position;
			byte[] Header = new byte[512];
			byte[] NameBytes = System.Text.Encoding.UTF8.GetBytes(Name ?? "");
			if (NameBytes.Length > 100)
				throw new EElTarErrorLow(__Global.SErrorCreateFile);
			Array.Copy(NameBytes, Header, NameBytes.Length);
			PutOctal(Header, 100, 8, FTarMode != 0 ? FTarMode : 0x1A4); // 0644
			PutOctal(Header, 108, 8, FTarUID);
			PutOctal(Header, 116, 8, FTarGID);
			PutOctal(Header, 124, 12, Size);
			PutOctal(Header, 136, 12, (long)Math.Max(0, (Time.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds));
			Header[156] = (byte)'0';
			// POSIX magic "ustar" NUL and version "00" (the unit's reader checks the first five octets).
			for (int i = 0; i < 5; i++)
				Header[257 + i] = (byte)"ustar"[i];
			Header[263] = (byte)'0';
			Header[264] = (byte)'0';
			for (int i = 148; i < 156; i++)
				Header[i] = (byte)' ';
			long Sum = 0;
			foreach (byte B in Header)
				Sum += B;
			PutOctal(Header, 148, 7, Sum);
			Header[155] = (byte)' ';
			FTarStream.Write(Header, 0, 512);
			byte[] Buf = new byte[SBTar.__Global.TAR_BUFFER_SIZE];
			long Left = Size;
			while (Left > 0)
			{
				int N = Source.Read(Buf, 0, (int)Math.Min(Buf.Length, Left));
				if (N <= 0)
					throw new EElTarErrorLow(__Global.SErrorRead);
				FTarStream.Write(Buf, 0, N);
				Left -= N;
			}
			int Pad = (int)((512 - Size % 512) % 512);
			if (Pad > 0)
				FTarStream.Write(new byte[Pad], 0, Pad);
		}
	}
}
