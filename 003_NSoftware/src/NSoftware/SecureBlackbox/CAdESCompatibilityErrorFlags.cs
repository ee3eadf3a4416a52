/*
 * Seventeen integer constants, each a distinct single bit from 1 (bit 0) up to 65536 (bit 16), so
 * any subset combines with bitwise OR into one int and each one is tested with AND.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// CAdESCompatibilityErrors
	/// </summary>
	[sbx200jk("CAdESCompatibilityErrors")]
	public class CAdESCompatibilityErrorFlags {
		public const int ErrorBit0 = 1;
		
		public const int ErrorBit1 = 2;
		
		public const int ErrorBit2 = 4;
		
		public const int ErrorBit3 = 8;
		
		public const int ErrorBit4 = 16;
		
		public const int ErrorBit5 = 32;
		
		public const int ErrorBit6 = 64;
		
		public const int ErrorBit7 = 128;
		
		public const int ErrorBit8 = 256;
		
		public const int ErrorBit9 = 512;
		
		public const int ErrorBit10 = 1024;
		
		public const int ErrorBit11 = 2048;
		
		public const int ErrorBit12 = 4096;
		
		public const int ErrorBit13 = 8192;
		
		public const int ErrorBit14 = 16384;
		
		public const int ErrorBit15 = 32768;
		
		/// <summary>
		/// The highest flag; with all seventeen flags set, the combined value is 131071.
		/// </summary>
		public const int ErrorBit16 = 65536;
		
		public CAdESCompatibilityErrorFlags()
		{
		}
	}
}
