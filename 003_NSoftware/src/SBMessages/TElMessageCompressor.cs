// A type written here because only the glue's MessageCompressorImpl uses it; no other file defines it.
// The counterpart of TElMessageDecompressor: CMS CompressedData (RFC 3274) with the zlib algorithm, written through the
// library's own PKCS#7 message (SaveCompressedData), the zlib stream made by .NET's ZLibStream.
using System;
using System.IO;
using System.IO.Compression;
using SBBaseClasses;
using SBPKCS7;

namespace SBMessages
{
	public class TElMessageCompressor : TElMessageProcessor
	{
		private int FCompressionLevel = 6;
		private byte[] FContentType = SBUtils.__Global.EmptyArray();
		private int FFragmentSize = 65536;
		private bool FUseUndefSize;

		public TElMessageCompressor(Component AOwner) : base(AOwner)
		{
		}

		public TElMessageCompressor() : this(null)
		{
		}

		/// <summary>
		/// Compresses InCount bytes of InStream (0: all up to its end) into a CompressedData message written to
		/// OutStream. The inner content type is ContentType (id-data when empty). Returns 0.
		/// </summary>
		public int Compress(Stream InStream, Stream OutStream, long InCount = 0)
		{
			SBUtils.__Global.CheckLicenseKey();
			byte[] compressed;
			using (MemoryStream packed = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(packed, ToLevel(FCompressionLevel), true))
				{
					byte[] buf = new byte[32768];
					long left = InCount > 0 ? InCount : long.MaxValue;
					while (left > 0)
					{
						int read = InStream.Read(buf, 0, (int)Math.Min(buf.Length, left));
						if (read <= 0)
							break;
						z.Write(buf, 0, read);
						left -= read;
					}
				}
				compressed = packed.ToArray();
			}
			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				msg.ContentType = TSBPKCS7ContentType.ctCompressedData;
				msg.UseUndefSize = FUseUndefSize;
				msg.CompressedData.ContentType = (FContentType != null && FContentType.Length > 0) ? SBUtils.__Global.CloneArray(FContentType) : SBUtils.__Global.EmptyArray();
				msg.CompressedData.FragmentSize = FFragmentSize;
				msg.CompressedData.CompressedContent = compressed;
				msg.SaveToStream(OutStream);
			}
			finally
			{
				object freeTarget = msg;
				SBUtils.__Global.FreeAndNil(ref freeTarget);
			}
			return 0;
		}

		// zlib levels 1..9 onto the deflate levels .NET offers; 0 stores, and a level out of 0..9 is taken as 6, as the
		// library's zlib unit does.
		private static CompressionLevel ToLevel(int level)
		{
			if (level < 0 || level > 9)
				level = 6;
			if (level == 0)
				return System.IO.Compression.CompressionLevel.NoCompression;
			if (level <= 3)
				return System.IO.Compression.CompressionLevel.Fastest;
			if (level <= 6)
				return System.IO.Compression.CompressionLevel.Optimal;
			return System.IO.Compression.CompressionLevel.SmallestSize;
		}

		public int CompressionLevel
		{
			get { return FCompressionLevel; }
			set { FCompressionLevel = value; }
		}

		/// <summary>OID (content bytes) of the compressed content's type; empty means id-data.</summary>
		public byte[] ContentType
		{
			get { return FContentType; }
			set { FContentType = SBUtils.__Global.CloneArray(value); }
		}

		/// <summary>A positive size writes the compressed content as a chunked constructed octet string.</summary>
		public int FragmentSize
		{
			get { return FFragmentSize; }
			set { FFragmentSize = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}
	}
}
