/// <summary>The glue PGP signature's certification type read from the library signature (PGPValueConverter: 1..3 kept, else 0).</summary>
public static partial class sbx200qx
{
	public static int b(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.NormalizeIncomingValue(A_0);
	}
}
