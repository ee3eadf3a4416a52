namespace SBASiCContainer
{
	public static partial class __Global
	{
		/// <summary>
		/// Brings a part URI of the container to its normal form: backslashes become '/', the
		/// name starts with one '/', empty and "." segments go, and ".." removes the segment
		/// before it.
		/// </summary>
		internal static string NormalizePartURI(string URI)
		{
			if (string.IsNullOrEmpty(URI))
				return "/";
			System.Collections.Generic.List<string> Kept = new System.Collections.Generic.List<string>();
			foreach (string Part in URI.Replace('\\', '/').Split('/'))
			{
				if (Part.Length == 0 || Part == ".")
					continue;
				if (Part == "..")
				{
					if (Kept.Count > 0)
						Kept.RemoveAt(Kept.Count - 1);
					continue;
				}
				Kept.Add(Part);
			}
			return "/" + string.Join("/", Kept);
		}
	}
}

namespace SBXMLConsts
{
	/// <summary>
	/// Kinds of XML signature methods, as TElXMLSigner/TElXMLVerifier.SignatureMethodType holds
	/// them: 0 a public-key signature, 1 an HMAC.
	/// </summary>
	public static class TSBXMLSignatureMethod
	{
		public const short sgnRSA = 0;
		public const short sgnHMAC = 1;
	}
}
