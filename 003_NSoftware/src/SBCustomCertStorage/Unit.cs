/*
 * Provides the constants and one helper for looking up certificates in a storage. The numeric
 * options are single-bit flags that callers OR together into sets, and each group (lc, lo, dlo,
 * kulo, cso, fcso) reuses the same low bits. IsIssuerCertificate decides whether one certificate
 * could have issued another. It first requires matching names and, when strict, also matching key
 * identifiers if both certificates have the needed extensions. The small static classes at the end
 * each hold a zero Default for a flag type.
 */
using SBX509;
using SBRDN;
using SBLists;
using System;

#pragma warning disable 0108     

namespace SBCustomCertStorage
{
	public partial class __Global
	{
		/// <summary>
		/// These copy enum members into plain constants so callers can use them without the enum
		/// type name.
		/// </summary>
		public const TSBKeySizeLookupOption ksloSmaller = TSBKeySizeLookupOption.ksloSmaller;
		public const TSBKeySizeLookupOption ksloGreater = TSBKeySizeLookupOption.ksloGreater;
		public const TSBKeySizeLookupOption ksloBetween = TSBKeySizeLookupOption.ksloBetween;
		public const TSBFileCertStorageAccessType csatImmediate = TSBFileCertStorageAccessType.csatImmediate;
		public const TSBFileCertStorageAccessType csatOnDemand = TSBFileCertStorageAccessType.csatOnDemand;
		/// <summary>
		/// Each lc value is one bit; for example, lcIssuer | lcSubject gives 0x0003, which selects
		/// both criteria.
		/// </summary>
		public const Int16 lcIssuer = 0x0001;
		public const Int16 lcSubject = 0x0002;
		public const Int16 lcValidity = 0x0004;
		public const Int16 lcPublicKeyAlgorithm = 0x0008;
		public const Int16 lcSignatureAlgorithm = 0x0010;
		public const Int16 lcPublicKeySize = 0x0020;
		public const Int16 lcAuthorityKeyIdentifier = 0x0040;
		public const Int16 lcSubjectKeyIdentifier = (short)0x0080;
		public const Int16 lcKeyUsage = 0x0100;
		public const Int16 lcEmail = 0x0200;
		public const Int16 lcSerialNumber = 0x0400;
		public const Int16 lcPublicKeyHash = 0x0800;
		public const Int16 lcCertificateHash = 0x1000;
		/// <summary>
		/// These values overlap the lc bits (0x0001 is both loExactMatch and lcIssuer), so a value
		/// only has meaning within its own group.
		/// </summary>
		public const Int16 loExactMatch = 0x0001;
		public const Int16 loMatchAll = 0x0002;
		public const Int16 loCompareRDNAsStrings = 0x0004;
		public const Int16 dloBefore = 0x0001;
		public const Int16 dloAfter = 0x0002;
		public const Int16 dloBetween = 0x0004;
		public const Int16 kuloMatchAll = 0x0001;
		public const Int16 csoStrictChainBuilding = 0x0001;
		public const Int16 csoIgnoreInvalidCertificates = 0x0002;
		/// <summary>
		/// The file storage save options are typed int, unlike the Int16 groups above.
		/// </summary>
		public const int fcsoSaveOnDestroy = 0x0001;
		public const int fcsoSaveOnFilenameChange = 0x0002;
		public const int fcsoSaveOnChange = 0x0004;
		internal static readonly byte[] PKCS7OID = new byte[] { (byte)0x2A, (byte)0x86, (byte)0x48, (byte)0x86, (byte)0xF7, (byte)0x0D, (byte)0x01, (byte)0x07, (byte)0x02 };
		internal static readonly byte[] PKCS7Data = new byte[] { (byte)0x2A, (byte)0x86, (byte)0x48, (byte)0x86, (byte)0xF7, (byte)0x0D, (byte)0x01, (byte)0x07, (byte)0x01 };
		internal const string SNoSignedData = "No signed data found";
		internal const string SUnableToMountStorage = "Unable to mount file storage";
		/// <summary>
		/// Returns true when the issuer name in Subject equals the subject name in Issuer attribute
		/// by attribute, regardless of attribute order. With StrictChainBuilding, it may also
		/// require the key identifiers to match.
		/// </summary>
		public static bool IsIssuerCertificate(SBX509.TElX509Certificate Subject, SBX509.TElX509Certificate Issuer, bool StrictChainBuilding)
		{
			bool result = false;
			SBRDN.TElRelativeDistinguishedName IssuerRDN = null;
			SBRDN.TElRelativeDistinguishedName SubjectRDN = null;
			int I = 0;
			SBLists.TElByteArrayList ValList = null;
			IssuerRDN = Subject.IssuerRDN;
			SubjectRDN = Issuer.SubjectRDN;
			// Names with a different attribute count can never match, so the method returns false
			// before any list is created.
			if (IssuerRDN.Count != SubjectRDN.Count)
			{
				return result;
			}
			ValList = new SBLists.TElByteArrayList();
			try
			{
				result = true;
				int LastIndex = IssuerRDN.Count - 1;
				// For each attribute in Subject's issuer name, it collects the values that
				// Issuer's subject name holds under the same OID and requires this value to be
				// among them. For example, CN=A,O=B matches O=B,CN=A.
				for (I = 0; I <= LastIndex; I++)
				{
					SubjectRDN.GetValuesByOID(IssuerRDN.get_OIDs(I), ValList);
					if (ValList.IndexOf(IssuerRDN[I]) == -1)
					{
						result = false;
						break;
					}
				}
			}
			finally
			{
				{
					// FreeAndNil takes a ref object, so the list goes through an object local; the
					// finally block runs even if a lookup throws.
					object ListObj = ValList;
					SBUtils.__Global.FreeAndNil(ref ListObj);
					ValList = (SBLists.TElByteArrayList)ListObj;
				}
			}
			if (!result)
			{
				return result;
			}
			// Without strict chain building, a name match alone is enough.
			if (!StrictChainBuilding)
			{
				return result;
			}
			// Key identifiers are compared only when both flag tests pass; otherwise the name
			// match result stands.
			if ((2 & Issuer.Extensions.Included) == 2 && (1 & Subject.Extensions.Included) == 1)
			{
				result = SBUtils.__Global.CompareContent(Issuer.Extensions.SubjectKeyIdentifier.KeyIdentifier, Subject.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
			}
			return result;
		}
	}
	/// <summary>
	/// An empty subclass, so the same constants and helper can be reached through the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}
	internal static partial class TSBLookupCriterion
	{
		/// <summary>
		/// Each Default here is zero, which means no flag is set.
		/// </summary>
		public static int Default = default(int);
	}
	internal static partial class TSBLookupCriteria
	{
		public static int Default = default(int);
	}
	internal static partial class TSBLookupOption
	{
		public static short Default = default(short);
	}
	internal static partial class TSBLookupOptions
	{
		public static short Default = default(short);
	}
	internal static partial class TSBDateLookupOption
	{
		public static short Default = default(short);
	}
	internal static partial class TSBDateLookupOptions
	{
		public static short Default = default(short);
	}
	internal static partial class TSBKeyUsageLookupOption
	{
		public static short Default = default(short);
	}
	internal static partial class TSBKeyUsageLookupOptions
	{
		public static short Default = default(short);
	}
	internal static partial class TSBFileCertStorageSaveOption
	{
		public static short Default = default(short);
	}
	internal static partial class TSBFileCertStorageSaveOptions
	{
		public static short Default = default(short);
	}
}
