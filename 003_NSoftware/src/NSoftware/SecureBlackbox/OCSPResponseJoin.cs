// The OCSP response wrapper's core is the glue's OCSP response object (sbx200dj); its list wrapper's core is the glue's
// typed list of them (sbx200ad, which the components hand to new OCSPResponseList(...)).
global using OCSPResponseObject = global::SBX200t.sbx200dj;
global using OCSPResponseImpl = global::SBX200t.sbx200dj;
global using OCSPResponseListImpl = global::NSoftware.SecureBlackbox.LightChange.sbx200ad;

using System.Collections;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx the OCSPResponse wrapper calls on its core: the glue object's own properties.</summary>
	internal static class OCSPResponseObjectNames
	{
		public static byte[] GetBytes(this SBX200t.sbx200dj response)
		{
			return response.Bytes;
		}

		public static int GetEntryCount(this SBX200t.sbx200dj response)
		{
			return response.EntryCount;
		}

		public static string GetIssuer(this SBX200t.sbx200dj response)
		{
			return response.Issuer;
		}

		public static string GetIssuerRDN(this SBX200t.sbx200dj response)
		{
			return response.IssuerRDN;
		}

		public static string GetLocation(this SBX200t.sbx200dj response)
		{
			return response.Location;
		}

		public static string GetProducedAt(this SBX200t.sbx200dj response)
		{
			return response.ProducedAt;
		}
	}

	/// <summary>The list wrappers' (CRLList, OCSPResponseList) names for the wrapping enumerator and its delegate.</summary>
	public static class Helpers
	{
		public delegate object WrapDelegate(object item);

		public class EnumeratorWrapper : WrappingEnumerator
		{
			public EnumeratorWrapper(IEnumerator inner, WrapDelegate wrap) : base(inner, new nsoftware.SecureBlackbox.WrapDelegate(wrap))
			{
			}
		}
	}
}
