/*
 * Four integer constants numbered 1 to 4; none of them is 0, so an int left at zero matches none.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	[sbx200jk("CertificateFormat")]
	public class CertificateFormats {
		public const int Format1 = 1;
		
		public const int Format2 = 2;
		
		public const int Format3 = 3;
		
		public const int Format4 = 4;
		
		public CertificateFormats()
		{
		}
	}
}
