/*
 * Eight consecutive integer constants, 0 through 7, each equal to its suffix, so a single check
 * for 0 to 7 covers every one.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	[sbx200jk("CAdESTimestampType")]
	public class CAdESTimestampTypes {
		public const int Type0 = 0;
		
		public const int Type1 = 1;
		
		public const int Type2 = 2;
		
		public const int Type3 = 3;
		
		public const int Type4 = 4;
		
		public const int Type5 = 5;
		
		public const int Type6 = 6;
		
		public const int Type7 = 7;
		
		public CAdESTimestampTypes()
		{
		}
	}
}
