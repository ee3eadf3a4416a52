/*
 * Converts tar entry headers between raw bytes and per-field byte arrays. FillItem gives every
 * field of a TElTarEntryLow its fixed width. ByteToBaseHeader and ByteToUStarHeader split a buffer
 * into those fields at fixed offsets, and BaseHeaderToByte and UStarHeaderToByte write them back
 * into a 257-byte and an 88-byte buffer. The reading methods copy as many bytes as each field
 * already holds, so FillItem must run on an entry before it is filled from bytes. Smaller helpers
 * produce space-padded octal text, strip trailing zero bytes, and split or build DateTime values.
 */
using System ;
using System . IO ;

using SBUtils ;

namespace SBTar {

	public  class __Global 
	{
		#region Constants

		/// <summary>
		/// These public const messages are compiled into any code that uses them, so changing the
		/// text means rebuilding callers in other assemblies.
		/// </summary>
		public const String SErrorCreateTarFile = "TAR file can\'t be created" ;

		public const String SErrorCreateFile = "File can\'t be created" ;

		public const String SErrorOpenFile = "TAR file can\'t be open" ;

		public const String SErrorIndexFile = "Out of TAR library index" ;

		public const String SErrorRepos = "Out of TAR" ;

		public const String SErrorCorrupted = "Corrupted data" ;

		public const String SErrorRead = "Error while reading file" ;

		public const String SErrorWrite = "Error while writing file" ;

		public const String SErrorAttr = "Error while setting file attributes" ;

		/// <summary>
		/// Eight characters, "ustar" followed by three spaces, matching the 8-byte Magic field that
		/// FillItem allocates.
		/// </summary>
		public const String TarMagic = "ustar   " ;

		/// <summary>
		/// Sum of the base field widths set in FillItem: 100 + 8 + 8 + 8 + 12 + 12 + 8 + 1 + 100 =
		/// 257. This equals LinkName's offset 157 plus its 100 bytes.
		/// </summary>
		public const int BaseSize = 257 ;

		/// <summary>
		/// Sum of the extended field widths: 8 + 32 + 32 + 8 + 8 = 88, ending where DevMinor at
		/// offset 80 plus 8 bytes stops.
		/// </summary>
		public const int UStarSize = 88 ;

		internal const int TAR_BUFFER_SIZE = 10240 ;

		#endregion

		#region Methods

		/// <summary>
		/// Takes only the time of day, dropping the date part of TD. Each part fits a ushort: hour
		/// 0..23, minute and second 0..59, millisecond 0..999.
		/// </summary>
		internal static void DecodeTime( DateTime TD , ref ushort H , ref ushort M , ref ushort S , ref ushort MS ) 
		{
			H = ( (ushort)( TD . Hour ) ) ;
			M = ( (ushort)( TD . Minute ) ) ;
			S = ( (ushort)( TD . Second ) ) ;
			MS = ( (ushort)( TD . Millisecond ) ) ;
		}

		/// <summary>
		/// The result always falls on day one of year one, so only its time of day is meaningful.
		/// Out-of-range input such as H = 24 makes the DateTime constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static DateTime EncodeTime( ushort H , ushort M , ushort S , ushort MS ) 
		{
			System.DateTime result ;
			result = new DateTime ( 1 , 1 , 1 , H , M , S , MS ) ;
			return result ;
		}

		/// <summary>
		/// Returns midnight of the given day. An impossible date such as Y = 0 or month 2 day 30
		/// makes the DateTime constructor throw ArgumentOutOfRangeException.
		/// </summary>
		internal static DateTime EncodeDate( ushort Y , ushort M , ushort D ) 
		{
			System.DateTime result ;
			result = new DateTime ( Y , M , D ) ;
			return result ;
		}

		internal static String Dec2Oct( long Dec , int Len ) 
		{
			String result ;
			result = "" ;
			// Each pass takes the low three bits as one octal digit and puts it in front. For Dec
			// = 420 the passes give digit 4 (Dec 52), digit 4 (Dec 6), then digit 6 (Dec 0),
			// producing "644". If Dec starts at 0 the loop is skipped and no zero digit is
			// written.
			while ( Dec != 0 ) {
				result = SBStrUtils . __Global . IntToStr ( Dec % 8 ) + result ;
				Dec >>= 3 ;
			}
			// Pads on the left with spaces, not zeros, and never truncates. With Len = 7, "644"
			// becomes "    644". With Len = 3 and Dec = 512, the 4-character "1000" is returned as
			// is.
			while ( ( result != null ) && ( result . Length < Len ) ) {
				result = " " + result ;
			}
			return result ;
		}

		/// <summary>
		/// Reads fields from these offsets in B: Name 0, Mode 100, UID 108, GID 116, Size 124,
		/// MTime 136, CheckSum 148, Link 156 and LinkName 157. Each copy count is the field's
		/// current length, or 0 for a null field. So the fields need FillItem's widths, and B needs
		/// 257 bytes, for a full header to be read.
		/// </summary>
		internal static void ByteToBaseHeader( byte[] B , ref TElBaseTarHeaderLow Base ) 
		{
			byte[] B0 = B ;
			int B1 = 0 ;
			byte[] Dest0 = Base . Name ;
			int Dest1 = 0 ;
			SBUtils . __Global . SBMove ( B0 , B1 , Dest0 , Dest1 , ( Base . Name != null ) ? ( ( Base . Name ) . Length ) : ( 0 ) ) ;
			byte[] B2 = B ;
			int B3 = 100 ;
			byte[] Dest2 = Base . Mode ;
			int Dest3 = 0 ;
			SBUtils . __Global . SBMove ( B2 , B3 , Dest2 , Dest3 , ( Base . Mode != null ) ? ( ( Base . Mode ) . Length ) : ( 0 ) ) ;
			byte[] B4 = B ;
			int B5 = 108 ;
			byte[] Dest4 = Base . UID ;
			int Dest5 = 0 ;
			SBUtils . __Global . SBMove ( B4 , B5 , Dest4 , Dest5 , ( Base . UID != null ) ? ( ( Base . UID ) . Length ) : ( 0 ) ) ;
			byte[] B6 = B ;
			int B7 = 116 ;
			byte[] Dest6 = Base . GID ;
			int Dest7 = 0 ;
			SBUtils . __Global . SBMove ( B6 , B7 , Dest6 , Dest7 , ( Base . GID != null ) ? ( ( Base . GID ) . Length ) : ( 0 ) ) ;
			byte[] B8 = B ;
			int B9 = 124 ;
			byte[] Dest8 = Base . Size ;
			int Dest9 = 0 ;
			SBUtils . __Global . SBMove ( B8 , B9 , Dest8 , Dest9 , ( Base . Size != null ) ? ( ( Base . Size ) . Length ) : ( 0 ) ) ;
			byte[] B10 = B ;
			int B11 = 136 ;
			byte[] Dest10 = Base . MTime ;
			int Dest11 = 0 ;
			SBUtils . __Global . SBMove ( B10 , B11 , Dest10 , Dest11 , ( Base . MTime != null ) ? ( ( Base . MTime ) . Length ) : ( 0 ) ) ;
			byte[] B12 = B ;
			int B13 = 148 ;
			byte[] Dest12 = Base . CheckSum ;
			int Dest13 = 0 ;
			int Dest14 = 0 ;
			Dest14 = ( Base . CheckSum != null ) ? ( ( Base . CheckSum ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B12 , B13 , Dest12 , Dest13 , Dest14 ) ;
			byte[] B14 = B ;
			int B15 = 156 ;
			byte[] Dest15 = Base . Link ;
			int Dest16 = 0 ;
			int Dest17 = 0 ;
			Dest17 = ( Base . Link != null ) ? ( ( Base . Link ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B14 , B15 , Dest15 , Dest16 , Dest17 ) ;
			byte[] B16 = B ;
			int B17 = 157 ;
			byte[] Dest18 = Base . LinkName ;
			int Dest19 = 0 ;
			int Dest20 = 0 ;
			Dest20 = ( Base . LinkName != null ) ? ( ( Base . LinkName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B16 , B17 , Dest18 , Dest19 , Dest20 ) ;
		}

		/// <summary>
		/// Reverse of ByteToBaseHeader. It starts from a BaseSize buffer and writes each field at
		/// the same offsets, using the field's own length as the count. Correct placement relies on
		/// the widths FillItem sets.
		/// </summary>
		internal static byte[] BaseHeaderToByte( TElBaseTarHeaderLow Base ) 
		{
			byte[] result = new byte[] {};
			SBUtils . __Global . SetLength ( ref  result , BaseSize ) ;
			byte[] Src0 = Base . Name ;
			int Src1 = 0 ;
			byte[] B0 = result ;
			int B1 = 0 ;
			int B2 = 0 ;
			B2 = ( Base . Name != null ) ? ( ( Base . Name ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src0 , Src1 , B0 , B1 , B2 ) ;
			byte[] Src2 = Base . Mode ;
			int Src3 = 0 ;
			byte[] B3 = result ;
			int B4 = 100 ;
			int B5 = 0 ;
			B5 = ( Base . Mode != null ) ? ( ( Base . Mode ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src2 , Src3 , B3 , B4 , B5 ) ;
			byte[] Src4 = Base . UID ;
			int Src5 = 0 ;
			byte[] B6 = result ;
			int B7 = 108 ;
			int B8 = 0 ;
			B8 = ( Base . UID != null ) ? ( ( Base . UID ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src4 , Src5 , B6 , B7 , B8 ) ;
			byte[] Src6 = Base . GID ;
			int Src7 = 0 ;
			byte[] B9 = result ;
			int B10 = 116 ;
			int B11 = 0 ;
			B11 = ( Base . GID != null ) ? ( ( Base . GID ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src6 , Src7 , B9 , B10 , B11 ) ;
			byte[] Src8 = Base . Size ;
			int Src9 = 0 ;
			byte[] B12 = result ;
			int B13 = 124 ;
			int B14 = 0 ;
			B14 = ( Base . Size != null ) ? ( ( Base . Size ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src8 , Src9 , B12 , B13 , B14 ) ;
			byte[] Src10 = Base . MTime ;
			int Src11 = 0 ;
			byte[] B15 = result ;
			int B16 = 136 ;
			int B17 = 0 ;
			B17 = ( Base . MTime != null ) ? ( ( Base . MTime ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src10 , Src11 , B15 , B16 , B17 ) ;
			byte[] Src12 = Base . CheckSum ;
			int Src13 = 0 ;
			byte[] B18 = result ;
			int B19 = 148 ;
			int B20 = 0 ;
			B20 = ( Base . CheckSum != null ) ? ( ( Base . CheckSum ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src12 , Src13 , B18 , B19 , B20 ) ;
			byte[] Src14 = Base . Link ;
			int Src15 = 0 ;
			byte[] B21 = result ;
			int B22 = 156 ;
			int B23 = 0 ;
			B23 = ( Base . Link != null ) ? ( ( Base . Link ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src14 , Src15 , B21 , B22 , B23 ) ;
			byte[] Src16 = Base . LinkName ;
			int Src17 = 0 ;
			byte[] B24 = result ;
			int B25 = 157 ;
			int B26 = 0 ;
			B26 = ( Base . LinkName != null ) ? ( ( Base . LinkName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src16 , Src17 , B24 , B25 , B26 ) ;
			return result ;
		}

		/// <summary>
		/// Reads a TAR octal number field: "0000644" gives 420; an empty field gives 0.
		/// </summary>
		internal static long Oct2Dec(string Oct)
		{
			return SBTarUtils.__Global.Oct2Dec(Oct);
		}

		/// <summary>
		/// Offsets here count from the start of B, not from the start of the base header: Magic 0,
		/// UName 8, GName 40, DevMajor 72, DevMinor 80. B must therefore begin at the magic field
		/// and hold 88 bytes for a full copy.
		/// </summary>
		internal static void ByteToUStarHeader( byte[] B , ref TElUStarTarHeaderLow UStar ) 
		{
			byte[] B0 = B ;
			int B1 = 0 ;
			byte[] Dest0 = UStar . Magic ;
			int Dest1 = 0 ;
			int Dest2 = 0 ;
			Dest2 = ( UStar . Magic != null ) ? ( ( UStar . Magic ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B0 , B1 , Dest0 , Dest1 , Dest2 ) ;
			byte[] B2 = B ;
			int B3 = 8 ;
			byte[] Dest3 = UStar . UName ;
			int Dest4 = 0 ;
			int Dest5 = 0 ;
			Dest5 = ( UStar . UName != null ) ? ( ( UStar . UName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B2 , B3 , Dest3 , Dest4 , Dest5 ) ;
			byte[] B4 = B ;
			int B5 = 40 ;
			byte[] Dest6 = UStar . GName ;
			int Dest7 = 0 ;
			int Dest8 = 0 ;
			Dest8 = ( UStar . GName != null ) ? ( ( UStar . GName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B4 , B5 , Dest6 , Dest7 , Dest8 ) ;
			byte[] B6 = B ;
			int B7 = 72 ;
			byte[] Dest9 = UStar . DevMajor ;
			int Dest10 = 0 ;
			int Dest11 = 0 ;
			Dest11 = ( UStar . DevMajor != null ) ? ( ( UStar . DevMajor ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B6 , B7 , Dest9 , Dest10 , Dest11 ) ;
			byte[] B8 = B ;
			int B9 = 80 ;
			byte[] Dest12 = UStar . DevMinor ;
			int Dest13 = 0 ;
			int Dest14 = 0 ;
			Dest14 = ( UStar . DevMinor != null ) ? ( ( UStar . DevMinor ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( B8 , B9 , Dest12 , Dest13 , Dest14 ) ;
		}

		/// <summary>
		/// Writes into an UStarSize buffer at the same offsets that ByteToUStarHeader reads, so the
		/// two methods mirror each other when the fields have FillItem's widths.
		/// </summary>
		internal static byte[] UStarHeaderToByte( TElUStarTarHeaderLow UStar ) 
		{
			byte[] result = new byte[] {};
			SBUtils . __Global . SetLength ( ref  result , UStarSize ) ;
			byte[] Src0 = UStar . Magic ;
			int Src1 = 0 ;
			byte[] B0 = result ;
			int B1 = 0 ;
			int B2 = 0 ;
			B2 = ( UStar . Magic != null ) ? ( ( UStar . Magic ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src0 , Src1 , B0 , B1 , B2 ) ;
			byte[] Src2 = UStar . UName ;
			int Src3 = 0 ;
			byte[] B3 = result ;
			int B4 = 8 ;
			int B5 = 0 ;
			B5 = ( UStar . UName != null ) ? ( ( UStar . UName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src2 , Src3 , B3 , B4 , B5 ) ;
			byte[] Src4 = UStar . GName ;
			int Src5 = 0 ;
			byte[] B6 = result ;
			int B7 = 40 ;
			int B8 = 0 ;
			B8 = ( UStar . GName != null ) ? ( ( UStar . GName ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src4 , Src5 , B6 , B7 , B8 ) ;
			byte[] Src6 = UStar . DevMajor ;
			int Src7 = 0 ;
			byte[] B9 = result ;
			int B10 = 72 ;
			int B11 = 0 ;
			B11 = ( UStar . DevMajor != null ) ? ( ( UStar . DevMajor ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src6 , Src7 , B9 , B10 , B11 ) ;
			byte[] Src8 = UStar . DevMinor ;
			int Src9 = 0 ;
			byte[] B12 = result ;
			int B13 = 80 ;
			int B14 = 0 ;
			B14 = ( UStar . DevMinor != null ) ? ( ( UStar . DevMinor ) . Length ) : ( 0 ) ;
			SBUtils . __Global . SBMove ( Src8 , Src9 , B12 , B13 , B14 ) ;
			return result ;
		}

		/// <summary>
		/// The widths set here become the copy counts in all four conversion methods. They add up
		/// to BaseSize (257) for Base and UStarSize (88) for UStar.
		/// </summary>
		internal static void FillItem( ref TElTarEntryLow Item ) 
		{
			SBUtils . __Global . SetLength ( ref  Item . Base . Name , 100 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . Mode , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . UID , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . GID , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . Size , 12 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . MTime , 12 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . CheckSum , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . Link , 1 ) ;
			SBUtils . __Global . SetLength ( ref  Item . Base . LinkName , 100 ) ;
			SBUtils . __Global . SetLength ( ref  Item . UStar . Magic , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . UStar . UName , 32 ) ;
			SBUtils . __Global . SetLength ( ref  Item . UStar . GName , 32 ) ;
			SBUtils . __Global . SetLength ( ref  Item . UStar . DevMajor , 8 ) ;
			SBUtils . __Global . SetLength ( ref  Item . UStar . DevMinor , 8 ) ;
		}

		/// <summary>
		/// Returns B's bytes up to and including the last nonzero byte; zero bytes before that
		/// point are kept.
		/// </summary>
		internal static byte[] TruncArray( byte[] B ) 
		{
			byte[] result = new byte[] {};
			int Len = 0 ;
			Len = ( B != null ? ( B ) . Length : 0 ) - 1 ;
			// Walks back from the end while the byte is 0. For {65, 66, 0, 0}, Len goes 3, 2, 1
			// and stops at 66, giving a 2-byte result. An empty, all-zero or null B leaves Len at
			// -1 and yields length 0.
			while ( ( Len >= 0 ) && ( B [ Len ] == 0 ) ) {
				Len -- ;
			}
			SBUtils . __Global . SetLength ( ref  result , Len + 1 ) ;
			SBUtils . __Global . SBMove ( B , 0 , result , 0 , Len + 1 ) ;
			return result ;
		}

		#endregion

		
		public __Global() {
		}
	}
	
	/// <summary>
	/// Internal tar error type derived directly from ESecureBlackboxError. It has the same nineteen
	/// constructor shapes as the PGP exceptions, each with an empty body that forwards its
	/// arguments to the base.
	/// </summary>
	internal class EElTarErrorLow : SBBaseClasses . ESecureBlackboxError 
	{
		
		public EElTarErrorLow( String AMessage   ) : base(AMessage) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessage   ) : base(AErrorCode, AMessage) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessage   ) : base(AErrorCode, ASupplErrorCode, AMessage) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessage , System . Exception InnerException   ) : base(AErrorCode, AMessage, InnerException) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessage , bool AInsertErrorCodeToMessage   ) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , String Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , String Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , String AMessageFormat , int Param1 , int Param2 , int Param3 , int Param4   ) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , int Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessageFormat , int Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
		
		public EElTarErrorLow( int AErrorCode , int ASupplErrorCode , String AMessageFormat , String Param1 , String Param2   ) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) 
		{
		
		}
	}

	/// <summary>
	/// Derives from __Global and adds only a constructor, so the same constants and static helpers
	/// can also be reached through the Unit type name.
	/// </summary>
	public class Unit : __Global 
	{
		
		public Unit() {
		}
	}
}
