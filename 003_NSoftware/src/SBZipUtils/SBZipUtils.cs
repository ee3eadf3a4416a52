namespace SBZipUtils
{
	#region Import Dependencies

	using System;

	using SBRijndael;

	using SBCryptoProv;

	using SBCRC;

	using SBHashUtils;

	using SBXMLTypes;

	using SBXMLUtils;

	using SBUtils;

	using SBStrUtils;

	#endregion

	#region Unit Body

	public class __Global
	{
		/// <summary>
		/// CRC-32 table (reflected polynomial 0xEDB88320) for the classic ZIP key update, which
		/// steps the keys one byte at a time through the raw table.
		/// </summary>
		private static readonly uint[] CRC32Table = BuildCRC32Table();

		private static uint[] BuildCRC32Table()
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
				t[i] = c;
			}
			return t;
		}

		#region Constants and Structures

		// ZIP LFH signature
		public const uint ZIP_SIGNATURE_LOCAL_FILE_HEADER = 0x04034b50;
		// ZIP data descriptor signature
		public const uint ZIP_SIGNATURE_DATA_DESCRIPTOR = 0x08074b50;
		// ZIP archive decryption data signature
		public const uint ZIP_SIGNATURE_ARCHIVE_EXTRA_DATA = 0x08064b50;
		// ZIP CD file header signature
		public const uint ZIP_SIGNATURE_CENTRAL_FILE_HEADER = 0x02014b50;
		// ZIP digital signature signature
		public const uint ZIP_SIGNATURE_DIGITAL_SIGNATURE = 0x05054b50;
		// ZIP end-of-central-dir signature
		public const uint ZIP_SIGNATURE_END_OF_CENTRAL_DIR = 0x06054b50;
		// ZIP64 end-of-central-dir signature
		public const uint ZIP64_SIGNATURE_END_OF_CENTRAL_DIR = 0x06064b50;
		// ZIP64 end-of-central-dir locator signature
		public const uint ZIP64_SIGNATURE_END_OF_CENTRAL_DIR_LOCATOR = 0x07064b50;

		// ZIP compression methods
		// Stored (no compression)
		public const int ZIP_COMPRESSION_STORED = 0x0000; // Stored (no compression)
		// Shrunk
		public const int ZIP_COMPRESSION_SHRUNK = 0x0001; // Shrunk
		// Reduce (with compression factor 1)
		public const int ZIP_COMPRESSION_REDUCE_1 = 0x0002; // Reduce (with compression factor 1)
		// Reduce (with compression factor 2)
		public const int ZIP_COMPRESSION_REDUCE_2 = 0x0003; // Reduce (with compression factor 2)
		// Reduce (with compression factor 3)
		public const int ZIP_COMPRESSION_REDUCE_3 = 0x0004; // Reduce (with compression factor 3)
		// Reduce (with compression factor 4)
		public const int ZIP_COMPRESSION_REDUCE_4 = 0x0005; // Reduce (with compression factor 4)
		// Imploded
		public const int ZIP_COMPRESSION_IMPLODE = 0x0006; // Imploded
		// Tokenizing compression algorithm
		public const int ZIP_COMPRESSION_TOKENIZING = 0x0007; // Tokenizing compression algorithm
		// Deflated
		public const int ZIP_COMPRESSION_DEFLATE = 0x0008; // Deflated
		// Enhanced Deflating (Deflate64) [PK]
		public const int ZIP_COMPRESSION_DEFLATE64 = 0x0009; // Enhanced Deflating (Deflate64) [PK]
		// Terse (old)
		public const int ZIP_COMPRESSION_TERSE_OLD = 0x000a; // Terse (old)
		// BZIP2
		public const int ZIP_COMPRESSION_BZIP2 = 0x000c; // BZIP2
		// LZMA
		public const int ZIP_COMPRESSION_LZMA = 0x000e; // LZMA
		// Terse (new)
		public const int ZIP_COMPRESSION_TERSE_NEW = 0x0012; // Terse (new)
		// LZ77
		public const int ZIP_COMPRESSION_LZ77 = 0x0013; // LZ77
		// WavPack
		public const int ZIP_COMPRESSION_WAVPACK = 0x0061; // WavPack
		// PPMD version I, Rev. 1
		public const int ZIP_COMPRESSION_PPMD_V1 = 0x0062; // PPMD version I, Rev. 1
		// WinZip AES encryption method
		public const int ZIP_COMPRESSION_WINZIP_AES = 0x0063; // WinZip AES encryption method
		// Unknown compression method
		public const int ZIP_COMPRESSION_UNKNOWN = 0xffff; // Unknown compression method

		// Indicates that file data are encrypted
		public const uint ZIP_GENERAL_FLAG_ENCRYPTED = 0x0001; // Indicates that file data are encrypted
		// Implode method, 8K dictionary
		public const uint ZIP_GENERAL_FLAG_IMPLODE_8K_DICTIONARY = 0x0002; // Implode method, 8K dictionary
		// Implode method, 3 trees
		public const uint ZIP_GENERAL_FLAG_IMPLODE_3_TREES = 0x0004; // Implode method, 3 trees
		// Mask for deflate options
		public const uint ZIP_GENERAL_FLAG_DEFLATE_MASK = 0x0006; // Mask for deflate options
		// Deflate options -- normal compression
		public const uint ZIP_GENERAL_FLAG_DEFLATE_NORMAL = 0x0000; // Deflate options -- normal compression
		// Deflate options -- maximum compression
		public const uint ZIP_GENERAL_FLAG_DEFLATE_MAXIMUM = 0x0002; // Deflate options -- maximum compression
		// Deflate options -- fast deflate
		public const uint ZIP_GENERAL_FLAG_DEFLATE_FAST = 0x0004; // Deflate options -- fast deflate
		// Deflate options -- super fast deflate
		public const uint ZIP_GENERAL_FLAG_DEFLATE_SUPER_FAST = 0x0006; // Deflate options -- super fast deflate
		// LZMA EOS token is used in the compressed data
		public const uint ZIP_GENERAL_FLAG_LZMA_EOS_USED = 0x0002; // LZMA EOS token is used in the compressed data
		// Patched data
		public const uint ZIP_GENERAL_FLAG_PATCHED_DATA = 0x0020; // Patched data
		// Strong encryption
		public const uint ZIP_GENERAL_FLAG_STRONG_ENCRYPTION = 0x0040; // Strong encryption
		// File name and comment are UTF-8
		public const uint ZIP_GENERAL_FLAG_UTF8_FILENAMES = 0x0800; // File name and comment are UTF-8
		// Local header values are masked
		public const uint ZIP_GENERAL_FLAG_MASK_LOCAL_HEADER = 0x2000; // Local header values are masked
		// Data descriptor presence mask
		public const uint ZIP_GENERAL_FLAG_DATA_DESCRIPTOR = 0x0008; // Data descriptor presence mask

		// MS-DOS and OS/2 (F.A.T. file systems)
		public const int ZIP_FILEATTR_MSDOS = 0; // MS-DOS and OS/2 (F.A.T. file systems)
		// Amiga
		public const int ZIP_FILEATTR_AMIGA = 1; // Amiga
		// VMS
		public const int ZIP_FILEATTR_OpenVMS = 2; // VMS
		// Unix
		public const int ZIP_FILEATTR_UNIX = 3; // Unix
		// VM/CMS
		public const int ZIP_FILEATTR_VM_CMS = 4; // VM/CMS
		// Atari ST
		public const int ZIP_FILEATTR_ATARI_ST = 5; // Atari ST
		// OS/2 H.P.F.S.
		public const int ZIP_FILEATTR_OS2_HPFS = 6; // OS/2 H.P.F.S.
		// Macintosh
		public const int ZIP_FILEATTR_MACINTOSH = 7; // Macintosh
		// Z-System
		public const int ZIP_FILEATTR_ZSYSTEM = 8; // Z-System
		// CP/M
		public const int ZIP_FILEATTR_CP_M = 9; // CP/M
		// Windows N.T.F.S.
		public const int ZIP_FILEATTR_WIN_NTFS = 10; // Windows N.T.F.S.
		// M.V.S. (O.S./390 - Z/OS)
		public const int ZIP_FILEATTR_MVS = 11; // M.V.S. (O.S./390 - Z/OS)
		// VSE
		public const int ZIP_FILEATTR_VSE = 12; // VSE
		// Acorn Risc
		public const int ZIP_FILEATTR_ACORN_RISC = 13; // Acorn Risc
		// VFAT
		public const int ZIP_FILEATTR_VFAT = 14; // VFAT
		// Alternate MVS
		public const int ZIP_FILEATTR_ALT_MVS = 15; // Alternate MVS
		// BeOS
		public const int ZIP_FILEATTR_BEOS = 16; // BeOS
		// Tandem file system
		public const int ZIP_FILEATTR_TANDEM = 17; // Tandem file system
		// OS/400
		public const int ZIP_FILEATTR_OS400 = 18; // OS/400
		// OS X (Darwin)
		public const int ZIP_FILEATTR_OSX = 19; // OS X (Darwin)

		// Version 1.0
		public const int ZIP_VERSION_1_0 = 10; // Version 1.0
		// Version 1.1 (volume labels, etc.)
		public const int ZIP_VERSION_1_1 = 11; // Version 1.1 (volume labels, etc.)
		// Version 2.0
		public const int ZIP_VERSION_2_0 = 20; // Version 2.0
		// 2.1
		public const int ZIP_VERSION_2_1 = 21; // 2.1
		// 2.5 -- file is compressed using Deflate64
		public const int ZIP_VERSION_2_5 = 25; // 2.5 -- file is compressed using Deflate64
		// 2.7 -- file is compressed using PPMd+
		public const int ZIP_VERSION_2_7 = 27; // 2.7 -- file is compressed using PPMd+
		// 4.5 -- file uses ZIP64 format extensions
		public const int ZIP_VERSION_4_5 = 45; // 4.5 -- file uses ZIP64 format extensions
		// 4.6 -- file is compressed using BZIP2
		public const int ZIP_VERSION_4_6 = 46; // 4.6 -- file is compressed using BZIP2
		// 5.0 -- file is encrypted using DES and has corresponding digital signature
		public const int ZIP_VERSION_5_0 = 50; // 5.0 -- file is encrypted using DES and has corresponding digital signature
		// 5.1 -- file is encrypted using RC2 (incorrect)
		public const int ZIP_VERSION_5_1 = 51; // 5.1 -- file is encrypted using RC2 (incorrect)
		// 5.2 -- file is encrypted using RC2 or 3DES
		public const int ZIP_VERSION_5_2 = 52; // 5.2 -- file is encrypted using RC2 or 3DES
		// 6.1 -- file is encrypted using strong encryption (incorrectly)
		public const int ZIP_VERSION_6_1 = 61; // 6.1 -- file is encrypted using strong encryption (incorrectly)
		// 6.2 -- file is encrypted using strong encryption algorithms
		public const int ZIP_VERSION_6_2 = 62; // 6.2 -- file is encrypted using strong encryption algorithms
		// 6.3 -- file uses UTF-8 encoding
		public const int ZIP_VERSION_6_3 = 63; // 6.3 -- file uses UTF-8 encoding

		// Zip64 extended information extra field
		public const int ZIP_EXTENSION_ZIP64 = 0x0001; // Zip64 extended information extra field
		// PKWARE AV Info
		public const int ZIP_EXTENSION_AV_INFO = 0x0007; // PKWARE AV Info 
		// PKWARE OS/2
		public const int ZIP_EXTENSION_PFS = 0x0008; // PKWARE OS/2
		// OS/2 extended attributes (also Info-ZIP)
		public const int ZIP_EXTENSION_OS2 = 0x0009; // OS/2 extended attributes (also Info-ZIP)
		// NTFS timestamps and permissions
		public const int ZIP_EXTENSION_NTFS = 0x000a; // NTFS timestamps and permissions
		// Open VMS
		public const int ZIP_EXTENSION_OPENVMS = 0x000c; // Open VMS
		// UNIX
		public const int ZIP_EXTENSION_UNIX = 0x000d; // UNIX
		// Contains fields for encrypted central directory
		public const int ZIP_EXTENSION_DESCRIPTORS = 0x000e; // Contains fields for encrypted central directory
		// Patch descriptor
		public const int ZIP_EXTENSION_PATCH = 0x000f; // Patch descriptor
		// PKCS#7 store for X.509 certificates
		public const int ZIP_EXTENSION_PKCS7_STORE = 0x0014; // PKCS#7 store for X.509 certificates
		// Signature information for a single file
		public const int ZIP_EXTENSION_FILE_SIGNATURE = 0x0015; // Signature information for a single file
		// Signature information for the CD
		public const int ZIP_EXTENSION_CDIR_SIGNATURE = 0x0016; // Signature information for the CD
		// Strong encryption header with key and parameters
		public const int ZIP_EXTENSION_STRONG_ENCRYPTION = 0x0017; // Strong encryption header with key and parameters
		// Record management
		public const int ZIP_EXTENSION_RECORD_MANAGEMENT = 0x0018; // Record management
		// PKCS#7 encryption recipient certificate list
		public const int ZIP_EXTENSION_PKCS7_RECIPIENTS = 0x0019; // PKCS#7 encryption recipient certificate list
		// IBM attributes
		public const int ZIP_EXTENSION_IBM_ATTRIBUTES = 0x0065; // IBM attributes
		// IBM attributes (compressed)
		public const int ZIP_EXTENSION_IBM_ATTRIBUTES_CMP = 0x0066; // IBM attributes (compressed)
		// POSZIP 4690 (reserved or unsupported)
		public const int ZIP_EXTENSION_POSZIP_4690 = 0x4690; // POSZIP 4690 (reserved or unsupported)
		// Extended timestamp
		public const int ZIP_EXTENSION_EXTENDED_TIMESTAMP = 0x5455; // Extended timestamp
		// Info-ZIP Unix (original; also OS/2, NT, etc.)
		public const int ZIP_EXTENSION_UNIX1 = 0x5855; // Info-ZIP Unix (original; also OS/2, NT, etc.)
		// Info-ZIP Unix (newer)
		public const int ZIP_EXTENSION_UNIX2 = 0x7855; // Info-ZIP Unix (newer)
		// Info-ZIP new Unix
		public const int ZIP_EXTENSION_UID_GID = 0x7875; // Info-ZIP new Unix
		// WinZIP AES encryption data
		public const int ZIP_EXTENSION_WINZIP_AES = 0x9901; // WinZIP AES encryption data
		// Info-ZIP Unicode path
		public const int ZIP_EXTENSION_UTF8_FILE_NAME = 0x7075; // Info-ZIP Unicode path

		// NTFS extra field tag value 1
		public const int ZIP_NTFS_TAG1 = 0x0001; // NTFS extra field tag value 1

		// No hash operation
		public const int ZIP_HASH_NONE = 0x0000; // No hash operation
		// CRC-32
		public const int ZIP_HASH_CRC32 = 0x0001; // CRC-32
		// MD5
		public const int ZIP_HASH_MD5 = 0x8003; // MD5
		// SHA-1
		public const int ZIP_HASH_SHA1 = 0x8004; // SHA-1
		// RIPEMD-160
		public const int ZIP_HASH_RIPEMD160 = 0x8007; // RIPEMD-160
		// SHA-256
		public const int ZIP_HASH_SHA256 = 0x800c; // SHA-256
		// SHA-384
		public const int ZIP_HASH_SHA384 = 0x800d; // SHA-384
		// SHA-512
		public const int ZIP_HASH_SHA512 = 0x800e; // SHA-512

		// No encryption algorithm
		public const int ZIP_ENCRYPTION_NONE = 0x0000; // No encryption algorithm
		// DES
		public const int ZIP_ENCRYPTION_DES = 0x6601; // DES
		// RC2 w/40-bit keys
		public const int ZIP_ENCRYPTION_RC2_OLD = 0x6602; // RC2 w/40-bit keys
		// 3DES w/168-bit key
		public const int ZIP_ENCRYPTION_3DES168 = 0x6603; // 3DES w/168-bit key
		// 3DES w/112-bit key
		public const int ZIP_ENCRYPTION_3DES112 = 0x6609; // 3DES w/112-bit key
		// AES with 128-bit key
		public const int ZIP_ENCRYPTION_AES128 = 0x660e; // AES with 128-bit key
		// AES with 192-bit key
		public const int ZIP_ENCRYPTION_AES192 = 0x660f; // AES with 192-bit key
		// AES with 256-bit key
		public const int ZIP_ENCRYPTION_AES256 = 0x6610; // AES with 256-bit key
		// RC2 w/variable keys
		public const int ZIP_ENCRYPTION_RC2_NEW = 0x6702; // RC2 w/variable keys
		// Blowfish
		public const int ZIP_ENCRYPTION_BLOWFISH = 0x6720; // Blowfish
		// Twofish
		public const int ZIP_ENCRYPTION_TWOFISH = 0x6721; // Twofish
		// RC4 encryption
		public const int ZIP_ENCRYPTION_RC4 = 0x6801; // RC4 encryption
		// Unknown algorithm
		public const int ZIP_ENCRYPTION_UNKNOWN = 0xffff; // Unknown algorithm

		// If this flag is set, then password-based encryption is used for the file
		public const int ZIP_STRONG_ENCR_PASSWORD_NEEDED = 0x0001; // If this flag is set, then password-based encryption is used for the file
		// If this flag is set, then certificate-based encryption is used for the file
		public const int ZIP_STRONG_ENCR_CERTIFICATE_NEEDED = 0x0002; // If this flag is set, then certificate-based encryption is used for the file
		// If set, no OAEP padding is used if is not compatible with crypto toolkit
		public const int ZIP_STRONG_ENCR_NO_OAEP = 0x0100; // If set, no OAEP padding is used if is not compatible with crypto toolkit
		// If set, then 3DES are used instead of RC2 if the recipient doesn't support RC2
		public const int ZIP_STRONG_ENCR_USE_3DES = 0x4000; // If set, then 3DES are used instead of RC2 if the recipient doesn't support RC2
		#endregion


		/// <summary>
		/// Writes the low 16 bits of Value in little-endian order, as every multi-byte ZIP field is
		/// stored. Example: 0x1234 becomes 34 12. Bits above 16 are dropped, and Buffer must have
		/// room at Index + 1.
		/// </summary>
		public static void UINT16ToBuffer(ref byte[] Buffer, int Index, uint Value)
		{
			Buffer[Index] = (byte)((Value) & 0xFF);
			Buffer[Index + 1] = (byte)((Value >> 8) & 0xFF);
		}

		/// <summary>
		/// Little-endian 32-bit write. Example: 0x04034b50 becomes 50 4B 03 04, which is the
		/// local-header signature as it appears on disk.
		/// </summary>
		public static void UINT32ToBuffer(ref byte[] Buffer, int Index, uint Value)
		{
			Buffer[Index] = (byte)((Value) & 0xFF);

			Buffer[Index + 1] = (byte)((Value >> 8) & 0xFF);

			Buffer[Index + 2] = (byte)((Value >> 16) & 0xFF);

			Buffer[Index + 3] = (byte)((Value >> 24) & 0xFF);
		}

		/// <summary>
		/// Little-endian 64-bit write for ZIP64 fields. Buffer must hold 8 bytes from Index.
		/// </summary>
		public static void UINT64ToBuffer(ref byte[] Buffer, int Index, ulong Value)
		{
			Buffer[Index] = (byte)((Value) & 0xFF);
			Buffer[Index + 1] = (byte)((Value >> 8) & 0xFF);
			Buffer[Index + 2] = (byte)((Value >> 16) & 0xFF);
			Buffer[Index + 3] = (byte)((Value >> 24) & 0xFF);

			Buffer[Index + 4] = (byte)((Value >> 32) & 0xFF);
			Buffer[Index + 5] = (byte)((Value >> 40) & 0xFF);
			Buffer[Index + 6] = (byte)((Value >> 48) & 0xFF);
			Buffer[Index + 7] = (byte)((Value >> 56) & 0xFF);
		}

		/// <summary>
		/// Little-endian reads matching the writes above: 34 12 gives 0x1234.
		/// </summary>
		public static ushort BufferToUINT16(byte[] Buffer, int Index)
		{
			return (ushort)(Buffer[Index] | (Buffer[Index + 1] << 8));
		}

		public static uint BufferToUINT32(byte[] Buffer, int Index)
		{
			return (uint)Buffer[Index] | ((uint)Buffer[Index + 1] << 8) | ((uint)Buffer[Index + 2] << 16) | ((uint)Buffer[Index + 3] << 24);
		}

		public static ulong BufferToUINT64(byte[] Buffer, int Index)
		{
			return (ulong)BufferToUINT32(Buffer, Index) | ((ulong)BufferToUINT32(Buffer, Index + 4) << 32);
		}

		/// <summary>
		/// Returns a new reversed copy and leaves the input unchanged. A null input gives an empty
		/// array.
		/// </summary>
		public static byte[] ReverseBuffer(byte[] Buffer)
		{
			byte[] Result;
			int I;

			{ var __tempInput = Buffer;
				Result = new byte[((__tempInput != null)?__tempInput.Length:0)];
			}

			int Count = (Buffer != null)?Buffer.Length:0;
			{
				int stop = Count - 1;
				for (I = 0; I <= stop; I++)
					Result[I] = Buffer[Count - I - 1];
			}

			return Result;
		}

		/// <summary>
		/// Sets the fixed starting key values of the classic scheme. Every archive starts from the
		/// same state, and only the password bytes passed to ZipUpdateKeys make the keys differ.
		/// Call this before each entry, because a context that was already used continues the
		/// previous keystream.
		/// </summary>
		public static void ZipInitializeEncryption(ref TSBZIPEncryptionContext Context)
		{
			Context.K0 = 0x12345678;

			Context.K1 = 0x23456789;

			Context.K2 = 0x34567890;
		}

		/// <summary>
		/// Runs each byte of Buffer[Index..Index+Size-1] through the three-key update of the
		/// classic password scheme without producing output. A caller feeds the password bytes here
		/// after ZipInitializeEncryption and before the 12-byte encryption header. With Size of
		/// zero or less the loop body never runs and the keys stay unchanged.
		/// </summary>
		public static void ZipUpdateKeys(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size)
		{
			int I;

			int stop = Index + Size - 1;
			for (I = Index; I <= stop; I++)
			{
				// Update key values
				Context.K0 = CRC32Table[(int)(Context.K0 ^ Buffer[I]) & 0xFF] ^ Context.K0 >> 8;

				// Only the low byte of K0 is added. K1 is a uint, so the multiply-add below wraps
				// modulo 2^32 as the scheme requires.
				Context.K1 = Context.K1 + (uint)(Context.K0 & 0xFF);

				Context.K1 = Context.K1 * 0x08088405 + 1;

				// Only the top byte of the fresh K1 feeds K2, so K1 must be updated before K2 in
				// every round.
				Context.K2 = CRC32Table[(int)(Context.K2 ^ (Context.K1 >> 24)) & 0xFF] ^ Context.K2 >> 8;
			}
		}

		/// <summary>
		/// The key update is driven by the plaintext byte Buffer[Index + I], not by the ciphertext.
		/// ZipDecrypt must feed the same byte, its decrypted output, so both sides keep identical
		/// K0/K1/K2. Changing either side alone makes every byte after the first decode wrongly.
		/// </summary>
		public static void ZipEncrypt(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size, ref byte[] OutBuffer, int OutIndex)
		{
			int I;

			uint Tmp = default(uint);

			int stop = Size - 1;
			for (I = 0; I <= stop; I++)
			{
				// Produce encryption stream byte
				Tmp = (uint)((Context.K2 & 0xFFFF) | 2);

				Tmp = (uint)((int)(Tmp * (Tmp ^ 1)) >> 8);

				// Perform encryption
				OutBuffer[OutIndex + I] = (byte)(Buffer[Index + I] ^ Tmp);

				// Update keys
				Context.K0 = CRC32Table[(int)(Context.K0 ^ Buffer[Index + I]) & 0xFF] ^ Context.K0 >> 8;

				Context.K1 = Context.K1 + (uint)(Context.K0 & 0xFF);

				Context.K1 = Context.K1 * 0x08088405 + 1;

				Context.K2 = CRC32Table[(int)(Context.K2 ^ (Context.K1 >> 24)) & 0xFF] ^ Context.K2 >> 8;
			}
		}

		/// <summary>
		/// Mirror of ZipEncrypt. The keystream byte is computed before the keys change, and the
		/// keys are then updated with OutBuffer[OutIndex + I], the recovered plaintext. Buffer and
		/// OutBuffer may hold the same array at the same offset because each input byte is read
		/// before its output slot is written.
		/// </summary>
		public static void ZipDecrypt(ref TSBZIPEncryptionContext Context, byte[] Buffer, int Index, int Size, ref byte[] OutBuffer, int OutIndex)
		{
			int I;

			uint Tmp = default(uint);

			int stop = Size - 1;
			for (I = 0; I <= stop; I++)
			{
				// Produce encryption stream byte
				Tmp = (uint)((Context.K2 & 0xFFFF) | 2);

				Tmp = (uint)((int)(Tmp * (Tmp ^ 1)) >> 8);

				// Perform decryption
				OutBuffer[OutIndex + I] = (byte)(Buffer[Index + I] ^ Tmp);

				// Update keys
				Context.K0 = CRC32Table[(int)(Context.K0 ^ OutBuffer[OutIndex + I]) & 0xFF] ^ Context.K0 >> 8;

				Context.K1 = Context.K1 + (uint)(Context.K0 & 0xFF);

				Context.K1 = Context.K1 * 0x08088405 + 1;

				Context.K2 = CRC32Table[(int)(Context.K2 ^ (Context.K1 >> 24)) & 0xFF] ^ Context.K2 >> 8;
			}
		}

		/// <summary>
		/// Maps a ZIP hash ID to the toolkit's numeric hash ID. Any unlisted value, including
		/// ZIP_HASH_NONE and ZIP_HASH_CRC32, yields 0x7fff. The nested switch only splits the cases
		/// and does not change the result.
		/// </summary>
		public static int ZipHashAlgorithmToSBB(int Algorithm)
		{
			int Result;
			switch (Algorithm)
			{
				// SHA-256
				case ZIP_HASH_SHA256:	// SHA-256
					Result = 0x7104;
					break;
				// SHA-384
				case ZIP_HASH_SHA384:	// SHA-384
					Result = 0x7105;
					break;
				// SHA-512
				case ZIP_HASH_SHA512:	// SHA-512
					Result = 0x7106;
					break;
				default:
					// MD5
					switch (Algorithm)
					{
						case ZIP_HASH_MD5:	// MD5
							Result = 0x7102;
							break;
						// SHA-1
						case ZIP_HASH_SHA1:	// SHA-1
							Result = 0x7101;
							break;
						// RIPEMD-160
						case ZIP_HASH_RIPEMD160:	// RIPEMD-160
							Result = 0x7109;
							break;
						default:
							Result = 0x7fff;
							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// Reverse of ZipHashAlgorithmToSBB for the six cryptographic hashes. Unknown IDs return 0,
		/// which equals ZIP_HASH_NONE, not the 0x7fff used in the other direction.
		/// </summary>
		public static int SBBHashAlgorithmToZip(int Algorithm)
		{
			int Result;
			switch (Algorithm)
			{
				//MD5
				case 0x7102:	// MD5
					Result = ZIP_HASH_MD5;
					break;
				// SHA-1
				case 0x7101:	// SHA-1
					Result = ZIP_HASH_SHA1;
					break;
				// RIPEMD-160
				case 0x7109:	// RIPEMD-160
					Result = ZIP_HASH_RIPEMD160;
					break;
				default:
					switch (Algorithm)
					{
						case 0x7104:	// SHA-256
							Result = ZIP_HASH_SHA256;
							break;
						// SHA-384
						case 0x7105:	// SHA-384
							Result = ZIP_HASH_SHA384;
							break;
						// SHA-512
						case 0x7106:	// SHA-512
							Result = ZIP_HASH_SHA512;
							break;
						default:
							Result = 0;
							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// Both 3DES codes map to the same toolkit ID 0x7003, and both RC2 codes map to 0x7004. The
		/// key length has to come from ZipCipherDefaultKeySize, not from this ID. Unknown codes
		/// yield 0x7FFF.
		/// </summary>
		public static int ZipSymmetricAlgorithmToSBB(int Algorithm)
		{
			int Result;
			switch (Algorithm)
			{
				// DES
				case ZIP_ENCRYPTION_DES:	// DES
					Result = 0x7002;
					break;
				default:
					// RC2 w/40-bit keys
					switch (Algorithm)
					{
						case ZIP_ENCRYPTION_RC2_OLD:	// RC2 w/40-bit keys
							Result = 0x7004;
							break;
						// 3DES w/168-bit key
						case ZIP_ENCRYPTION_3DES168:	// 3DES w/168-bit key
							Result = 0x7003;
							break;
						// 3DES w/112-bit key
						case ZIP_ENCRYPTION_3DES112:	// 3DES w/112-bit key
							Result = 0x7003;
							break;
						// AES with 128-bit key
						case ZIP_ENCRYPTION_AES128:	// AES with 128-bit key
							Result = 0x7005;
							break;
						// AES with 192-bit key
						case ZIP_ENCRYPTION_AES192:	// AES with 192-bit key
							Result = 0x7006;
							break;
						// AES with 256-bit key
						case ZIP_ENCRYPTION_AES256:	// AES with 256-bit key
							Result = 0x7007;
							break;
						default:
							switch (Algorithm)
							{
								case ZIP_ENCRYPTION_RC2_NEW:	// RC2 w/variable keys
									Result = 0x7004;
									break;
								// Blowfish
								case ZIP_ENCRYPTION_BLOWFISH:	// Blowfish
									Result = 0x7010;
									break;
								// Twofish
								case ZIP_ENCRYPTION_TWOFISH:	// Twofish
									Result = 0x7011;
									break;
								// RC4 encryption
								case ZIP_ENCRYPTION_RC4:	// RC4 encryption
									Result = 0x7001;
									break;
								default:
									Result = 0x7FFF;
									break;
							}

							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// Returns a key length in bits. DES is given 64, which counts the parity bits. For an
		/// unknown code the result is 0x7FFF, which is not a usable bit count, so callers must
		/// check for it.
		/// </summary>
		public static int ZipCipherDefaultKeySize(int Algorithm)
		{
			int Result;
			switch (Algorithm)
			{
				// DES
				case ZIP_ENCRYPTION_DES:	// DES
					Result = 64;
					break;
				default:
					// RC2 w/40-bit keys
					switch (Algorithm)
					{
						case ZIP_ENCRYPTION_RC2_OLD:	// RC2 w/40-bit keys
							Result = 40;
							break;
						// 3DES w/168-bit key
						case ZIP_ENCRYPTION_3DES168:	// 3DES w/168-bit key
							Result = 168;
							break;
						// 3DES w/112-bit key
						case ZIP_ENCRYPTION_3DES112:	// 3DES w/112-bit key
							Result = 112;
							break;
						// AES with 128-bit key
						case ZIP_ENCRYPTION_AES128:	// AES with 128-bit key
							Result = 128;
							break;
						// AES with 192-bit key
						case ZIP_ENCRYPTION_AES192:	// AES with 192-bit key
							Result = 192;
							break;
						// AES with 256-bit key
						case ZIP_ENCRYPTION_AES256:	// AES with 256-bit key
							Result = 256;
							break;
						default:
							switch (Algorithm)
							{
								case ZIP_ENCRYPTION_RC2_NEW:	// RC2 w/variable keys
									Result = 40;
									break;
								// Blowfish
								case ZIP_ENCRYPTION_BLOWFISH:	// Blowfish
									Result = 128;
									break;
								// Twofish
								case ZIP_ENCRYPTION_TWOFISH:	// Twofish
									Result = 128;
									break;
								// RC4 encryption
								case ZIP_ENCRYPTION_RC4:	// RC4 encryption
									Result = 128;
									break;
								default:
									Result = 0x7FFF;
									break;
							}

							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// Returns the IV length in bytes, which is the cipher block size. RC4 is a stream cipher
		/// and gets 0. Unknown codes also get 0, so a 0 result does not by itself mean RC4.
		/// </summary>
		public static int ZipCipherIVSize(int Algorithm)
		{
			int Result;
			switch (Algorithm)
			{
				// RC2 w/40-bit keys
				case ZIP_ENCRYPTION_RC2_OLD:	// RC2 w/40-bit keys
					Result = 8;
					break;
				// DES
				case ZIP_ENCRYPTION_DES:	// DES
				// 3DES w/168-bit key
				case ZIP_ENCRYPTION_3DES168:	// 3DES w/168-bit key
				// RC2 w/variable keys
				case ZIP_ENCRYPTION_RC2_NEW:	// RC2 w/variable keys
				// 3DES w/112-bit key
				case ZIP_ENCRYPTION_3DES112:	// 3DES w/112-bit key
				// Blowfish
				case ZIP_ENCRYPTION_BLOWFISH:	// Blowfish
					Result = 8;
					break;
				// AES with 128-bit key
				case ZIP_ENCRYPTION_AES128:	// AES with 128-bit key
				// AES with 192-bit key
				case ZIP_ENCRYPTION_AES192:	// AES with 192-bit key
				// AES with 256-bit key
				case ZIP_ENCRYPTION_AES256:	// AES with 256-bit key
				// Twofish
				case ZIP_ENCRYPTION_TWOFISH:	// Twofish
					Result = 16;
					break;
				// RC4 encryption
				case ZIP_ENCRYPTION_RC4:	// RC4 encryption
					Result = 0;
					break;
				default:
					Result = 0;
					break;
			}

			return Result;
		}

		/// <summary>
		/// Unlisted methods, including ZIP_COMPRESSION_WINZIP_AES and ZIP_COMPRESSION_UNKNOWN, are
		/// shown as "Unknown (n)" with n in decimal.
		/// </summary>
		public static string ZipCompressionMethodName(uint CompressionMethod)
		{
			string Result;
			switch (CompressionMethod)
			{
				// Stored (no compression)
				case ZIP_COMPRESSION_STORED:	// Stored (no compression)
					Result = "Stored";
					break;
				// Shrunk
				case ZIP_COMPRESSION_SHRUNK:	// Shrunk
					Result = "Shrunk";
					break;
				default:
					switch (CompressionMethod)
					{
						// Reduce (with compression factor 1)
						case ZIP_COMPRESSION_REDUCE_1:	// Reduce (with compression factor 1)
							Result = "Reduce (1)";
							break;
						// Reduce (with compression factor 2)
						case ZIP_COMPRESSION_REDUCE_2:	// Reduce (with compression factor 2)
							Result = "Reduce (2)";
							break;
						// Reduce (with compression factor 3)
						case ZIP_COMPRESSION_REDUCE_3:	// Reduce (with compression factor 3)
							Result = "Reduce (3)";
							break;
						// Reduce (with compression factor 4)
						case ZIP_COMPRESSION_REDUCE_4:	// Reduce (with compression factor 4)
							Result = "Reduce (4)";
							break;
						// Imploded
						case ZIP_COMPRESSION_IMPLODE:	// Imploded
							Result = "Implode";
							break;
						// Tokenizing compression algorithm
						case ZIP_COMPRESSION_TOKENIZING:	// Tokenizing compression algorithm
							Result = "Tokenizing";
							break;
						// Deflated
						case ZIP_COMPRESSION_DEFLATE:	// Deflated
							Result = "Deflate";
							break;
						// Enhanced Deflating (Deflate64) [PK]
						case ZIP_COMPRESSION_DEFLATE64:	// Enhanced Deflating (Deflate64) [PK]
							Result = "Deflate64";
							break;
						// Terse (old)
						case ZIP_COMPRESSION_TERSE_OLD:	// Terse (old)
							Result = "Terse (old)";
							break;
						// BZIP2
						case ZIP_COMPRESSION_BZIP2:	// BZIP2
							Result = "BZip2";
							break;
						// LZMA
						case ZIP_COMPRESSION_LZMA:	// LZMA
							Result = "LZMA";
							break;
						// Terse (new)
						case ZIP_COMPRESSION_TERSE_NEW:	// Terse (new)
							Result = "Terse (new)";
							break;
						// LZ77
						case ZIP_COMPRESSION_LZ77:	// LZ77
							Result = "LZ77";
							break;
						// WavPack
						case ZIP_COMPRESSION_WAVPACK:	// WavPack
							Result = "WavPack";
							break;
						// PPMD version I, Rev. 1
						case ZIP_COMPRESSION_PPMD_V1:	// PPMD version I, Rev. 1
							Result = "PPMD v1";
							break;
						default:
							Result = "Unknown (" + SBStrUtils.__Global.IntToStr((long)CompressionMethod) + ")";
							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// ZIP_ENCRYPTION_UNKNOWN gets its own "unknown" label. Every other unlisted code is shown
		/// with its decimal value.
		/// </summary>
		public static string ZipEncryptionAlgorithmName(uint EncryptionAlgorithm)
		{
			string Result;
			switch (EncryptionAlgorithm)
			{
				// No encryption algorithm
				case ZIP_ENCRYPTION_NONE:	// No encryption algorithm
					Result = "none";
					break;
				// DES
				case ZIP_ENCRYPTION_DES:	// DES
					Result = "DES";
					break;
				default:
					// RC2 w/40-bit keys
					switch (EncryptionAlgorithm)
					{
						case ZIP_ENCRYPTION_RC2_OLD:	// RC2 w/40-bit keys
							Result = "RC2 (old)";
							break;
						// 3DES w/168-bit key
						case ZIP_ENCRYPTION_3DES168:	// 3DES w/168-bit key
							Result = "3DES-168 (192)";
							break;
						// 3DES w/112-bit key
						case ZIP_ENCRYPTION_3DES112:	// 3DES w/112-bit key
							Result = "3DES-112 (128)";
							break;
						// AES with 128-bit key
						case ZIP_ENCRYPTION_AES128:	// AES with 128-bit key
							Result = "AES128";
							break;
						// AES with 192-bit key
						case ZIP_ENCRYPTION_AES192:	// AES with 192-bit key
							Result = "AES192";
							break;
						// AES with 256-bit key
						case ZIP_ENCRYPTION_AES256:	// AES with 256-bit key
							Result = "AES256";
							break;
						default:
							switch (EncryptionAlgorithm)
							{
								case ZIP_ENCRYPTION_RC2_NEW:	// RC2 w/variable keys
									Result = "RC2 (new)";
									break;
								// Blowfish
								case ZIP_ENCRYPTION_BLOWFISH:	// Blowfish
									Result = "Blowfish";
									break;
								// Twofish
								case ZIP_ENCRYPTION_TWOFISH:	// Twofish
									Result = "Twofish";
									break;
								// RC4 encryption
								case ZIP_ENCRYPTION_RC4:	// RC4 encryption
									Result = "RC4";
									break;
								// Unknown algorithm
								case ZIP_ENCRYPTION_UNKNOWN:	// Unknown algorithm
									Result = "unknown";
									break;
								default:
									Result = "Unknown (" + SBStrUtils.__Global.IntToStr((long)EncryptionAlgorithm) + ")";
									break;
							}

							break;
					}

					break;
			}

			return Result;
		}

		/// <summary>
		/// Formats a version byte as major.minor. The low byte is divided by 10 for the major part
		/// and the value modulo 10 gives the minor part. Example: 45 gives "4.5" and 63 gives
		/// "6.3".
		/// </summary>
		public static string ZipVersionStr(uint Version)
		{
			string Result = SBStrUtils.__Global.IntToStr((int)((Version & 0xFF) / 10)) + "." + SBStrUtils.__Global.IntToStr((long)(Version % 10));
			return Result;
		}


		/// <summary>
		/// Always "utf-8", matching StrToOEM and StrFromOEM, so names are never read or written in
		/// a DOS code page here.
		/// </summary>
		public static string OEMEncodingName()
		{
			string Result = "utf-8";
			return Result;
		}

		public static string ANSIEncodingName()
		{
			string Result = "utf-8";
			return Result;
		}


		/// <summary>
		/// Copies Size bytes from one absolute position to another. When Source and Dest are the
		/// same stream, the two position branches below give overlap-safe behaviour like memmove.
		/// The loop stops early when Read returns 0, so a short source copies fewer than Size bytes
		/// without reporting it. Equal positions on one stream copy nothing.
		/// </summary>
		public static void CopyStreamPart(System.IO.Stream Source, long SourcePosition, System.IO.Stream Dest, long DestPosition, long Size)
		{
			byte[] Buffer = null;
			// Chunks are 0x40000 bytes (262144). The cast of Min(Size, 0x40000) to int is
			// therefore always in range, even for a 64-bit Size.
			SBUtils.__Global.SetLength(ref Buffer, 0x40000);
			int Len;

			if (Source != Dest)
			{
				Source.Seek(SourcePosition, System.IO.SeekOrigin.Begin);

				Dest.Seek(DestPosition, System.IO.SeekOrigin.Begin);

				while (Size > 0)
				{
					Len = (int)SBUtils.__Global.Min(Size, 0x40000);

					Len = Source.Read(Buffer, 0, Len);

					Dest.Write(Buffer, 0, Len);

					Size -= Len;

					// A zero-length read means the source is exhausted. Without this break the
					// loop would never end, because Size would not shrink.
					if (Len == 0)
						break;
				}
			}
			else
			{
				// The source lies after the destination, so the copy goes front to back. Each
				// chunk is read before the region it overwrites is reached. Both streams are
				// sought on every pass because one file position serves both reads and writes.
				if (SourcePosition > DestPosition)
				{
					while (Size > 0)
					{
						Len = (int)SBUtils.__Global.Min(Size, 0x40000);

						Source.Seek(SourcePosition, System.IO.SeekOrigin.Begin);
						Len = Source.Read(Buffer, 0, Len);
						Dest.Seek(DestPosition, System.IO.SeekOrigin.Begin);

						Dest.Write(Buffer, 0, Len);

						Size -= Len;

						SourcePosition += Len;

						DestPosition += Len;

						if (Len == 0)
							break;
					}
				}
				else
				{
					// The source lies before the destination, so the copy goes back to front. A
					// forward copy would overwrite source bytes before reading them. Example:
					// copying 10 bytes from 0 to 4 reads bytes 0..9 first and then writes 4..13 in
					// a single chunk.
					if (SourcePosition < DestPosition)
					{
						SourcePosition += Size;

						DestPosition += Size;

						while (Size > 0)
						{
							Len = (int)SBUtils.__Global.Min(Size, 0x40000);

							// The positions were moved to the end of the range above, so each
							// chunk starts Len bytes before the current end. Len here is still the
							// requested length, not the count actually read.
							Source.Seek(SourcePosition - Len, System.IO.SeekOrigin.Begin);
							Len = Source.Read(Buffer, 0, Len);
							Dest.Seek(DestPosition - Len, System.IO.SeekOrigin.Begin);

							Dest.Write(Buffer, 0, Len);

							SourcePosition -= Len;

							DestPosition -= Len;

							Size -= Len;

							if (Len == 0)
								break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Encoding.UTF8.GetBytes throws ArgumentNullException for a null string.
		/// </summary>
		internal static byte[] StrToOEM(string St)
		{
			byte[] Result = System.Text.Encoding.UTF8.GetBytes(St);
			return Result;
		}

		internal static string StrFromOEM(byte[] Bt)
		{
			// A null array is treated as length 0 and gives an empty string.
			string Result = System.Text.Encoding.UTF8.GetString(Bt, 0, (Bt != null) ? Bt.Length : 0);
			return Result;
		}
	}

	public class Unit : __Global
	{}


	#endregion

}
