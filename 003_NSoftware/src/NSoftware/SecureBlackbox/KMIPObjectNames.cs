namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx names the KMIPObject wrapper calls on the glue's KMIP object (SBUserStorage.sbx200ic).</summary>
	internal static class KMIPObjectNames
	{
		public static string GetUniqueIdentifier(this SBUserStorage.sbx200ic o) { return o.c(); }
		public static int GetObjectType(this SBUserStorage.sbx200ic o) { return o.e(); }
		public static string GetSigAlgorithm(this SBUserStorage.sbx200ic o) { return o.f(); }
		public static string GetKeyAlgorithm(this SBUserStorage.sbx200ic o) { return o.g(); }
		public static int GetKeyLength(this SBUserStorage.sbx200ic o) { return o.h(); }
		public static string GetID(this SBUserStorage.sbx200ic o) { return o.j(); }
	}
}
