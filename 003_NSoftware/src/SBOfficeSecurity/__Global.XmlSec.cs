namespace SBOfficeSecurity
{
	using System;
	using SBUtils;

	public partial class __Global
	{

		/// <summary>
		/// Plain and 1K forms give the same hash code. Whether only the first kilobyte is covered
		/// has to be asked of OpenOfficeChecksumStringIs1K. Names not listed here go to the XML
		/// signature digest lookup.
		/// </summary>
		internal static int OpenOfficeChecksumStringToAlgorithm(string Algorithm)
		{
			int result;
			if (Algorithm == "SHA1" || Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha1")
				result = 28929;
			else if (Algorithm == "SHA1/1K" || Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha1-1k")
				result = 28929;
			else if (Algorithm == "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha256-1k")
				result = 28932;
			else
				result = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(Algorithm));
			return result;
		}

		/// <summary>
		/// "SHA1" and the xmldsig sha256 URI are matched here; any other string goes to the XML
		/// signature digest lookup.
		/// </summary>
		internal static int OpenOfficeDigestStringToAlgorithm(string Algorithm)
		{
			int result;
			if (Algorithm == "SHA1")
				result = 28929;
			else if (Algorithm == "http://www.w3.org/2000/09/xmldsig#sha256")
				result = 28932;
			else
				result = SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.URIToDigestMethod(Algorithm));
			return result;
		}

		/// <summary>
		/// FirstKB picks the 1K name only for the two codes handled here. For other algorithms it
		/// has no effect and the generic digest URI is returned.
		/// </summary>
		internal static string OpenOfficeChecksumAlgorithmToString(int Algorithm, bool FirstKB)
		{
			string result;
			if (Algorithm == 28929)
			{
				if (FirstKB)
					result = "SHA1/1K";
				else
					result = "SHA1";
			}
			else if (Algorithm == 28932)
			{
				if (FirstKB)
					result = "urn:oasis:names:tc:opendocument:xmlns:manifest:1.0#sha256-1k";
				else
					result = "SHA256";
			}
			else
				result = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(Algorithm));
			return result;
		}

		/// <summary>
		/// Inverse of OpenOfficeDigestStringToAlgorithm for the two codes matched there; other
		/// codes get the generic digest URI.
		/// </summary>
		internal static string OpenOfficeDigestAlgorithmToString(int Algorithm)
		{
			string result;
			if (Algorithm == 28929)
				result = "SHA1";
			else if (Algorithm == 28932)
				result = "http://www.w3.org/2000/09/xmldsig#sha256";
			else
				result = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.HashAlgorithmToDigestMethod(Algorithm));
			return result;
		}

		/// <summary>
		/// Maps DigestMethod to a hash algorithm, hashes the stream as
		/// UpdateDigestForWorkbookStream does, and frees the hash object even when hashing throws.
		/// </summary>
		internal static byte[] CalculateDigestForWorkbookStream(System.IO.Stream Stream, short DigestMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			SBHashFunction.TElHashFunction H;
			var result = new byte[0];
			H = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (SBCryptoProv.TElCPParameters)null, Manager, Prov);
			try
			{
				UpdateDigestForWorkbookStream(Stream, H);
				result = H.Finish();
			}
			finally
			{
				object HObj = H;
				SBUtils.__Global.FreeAndNil(ref HObj);
				H = (SBHashFunction.TElHashFunction) HObj;
			}
			return result;
		}

		
		internal static byte[] CalculateDigestForPowerPointCurrentUserStream(System.IO.Stream Stream, short DigestMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			SBHashFunction.TElHashFunction H;
			var result = new byte[0];
			H = new SBHashFunction.TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (SBCryptoProv.TElCPParameters)null, Manager, Prov);
			try
			{
				result = H.Finish();
			}
			finally
			{
				object HObj = H;
				SBUtils.__Global.FreeAndNil(ref HObj);
				H = (SBHashFunction.TElHashFunction) HObj;
			}
			return result;
		}

	}
}
