namespace nsoftware.SecureBlackbox.GlueObjects
{
	/// <summary>The glue PDF signature list (sbx200ei): its item by index under the short name the verifier core reads it by.</summary>
	public partial class PDFSignatureList
	{
		public sbx200.sbx200ef a(int index)
		{
			return GetSignature(index);
		}
	}
}
