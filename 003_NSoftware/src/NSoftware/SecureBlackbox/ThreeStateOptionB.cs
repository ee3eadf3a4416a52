/*
 * The same three values, 0 to 2, as ThreeStateOptionA, kept in a separate internal type.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	internal class ThreeStateOptionB {
		public const int Value0 = 0;
		
		public const int Value1 = 1;
		
		public const int Value2 = 2;
		
		public ThreeStateOptionB()
		{
		}
	}
}
