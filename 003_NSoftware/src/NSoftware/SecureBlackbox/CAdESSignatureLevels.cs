/*
 * Twenty-three integer constants, 0 through 22, each equal to its numeric suffix, with no gaps
 * between them.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	[sbx200jk("CAdESSignatureLevel")]
	public class CAdESSignatureLevels {
		/// <summary>
		/// Level0 is 0, so an int field left at its default value already equals it.
		/// </summary>
		public const int Level0 = 0;
		
		public const int Level1 = 1;
		
		public const int Level2 = 2;
		
		public const int Level3 = 3;
		
		public const int Level4 = 4;
		
		public const int Level5 = 5;
		
		public const int Level6 = 6;
		
		public const int Level7 = 7;
		
		public const int Level8 = 8;
		
		public const int Level9 = 9;
		
		public const int Level10 = 10;
		
		public const int Level11 = 11;
		
		public const int Level12 = 12;
		
		public const int Level13 = 13;
		
		public const int Level14 = 14;
		
		public const int Level15 = 15;
		
		public const int Level16 = 16;
		
		public const int Level17 = 17;
		
		public const int Level18 = 18;
		
		public const int Level19 = 19;
		
		public const int Level20 = 20;
		
		public const int Level21 = 21;
		
		/// <summary>
		/// The highest constant; every value lies in 0 to 22, so one range check covers them all.
		/// </summary>
		public const int Level22 = 22;
		
		public CAdESSignatureLevels()
		{
		}
	}
}
