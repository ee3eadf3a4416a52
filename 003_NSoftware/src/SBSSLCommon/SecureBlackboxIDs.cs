/*
 * Groups four static holder classes, each with one public field: a compression algorithm, two
 * option values and an extension disposition. None is initialized in these declarations, so each
 * starts at zero.
 */
namespace SBSSLCommon
{
	internal static class TSBSSLCompressionAlgorithm
	{
        public static short gTSBSSLCompressionAlgorithm_caNull;
	}

	internal static class TSBSSLOption
	{
        public static short gTSBSSLOption_ssoCompatibleMode;
	}

	internal static class TSBSSLOptions
	{
        public static short gTSBSSLOptions_ssoCompatibleMode;
	}

	internal static class TSBSSLExtensionDispositions
	{
        public static int gTSBSSLExtensionDispositions_extAppend;
	}
}
