// Glue the root Office verifier core (OfficeVerifier.cs, sbx200dw) names: its event delegates (shaped as the owner's
// Fire* calls of the same events), the status -> result conversion and the signed part's short names.

/// <summary>A signature was found: signer issuer, serial, subject key id, whether its certificate is known; the handler may turn off signature/chain validation.</summary>
public delegate void sbx200p0(string A_0, byte[] A_1, byte[] A_2, bool A_3, bool[] A_4, bool[] A_5);

/// <summary>A signature was validated: signer issuer, serial, subject key id, validation result.</summary>
public delegate void sbx200p1(string A_0, byte[] A_1, byte[] A_2, int A_3);

/// <summary>
/// Office signature / signed part statuses -> the component's validation results (0 valid, 1 unknown, 2 corrupted,
/// 3 signer not found, 4 failure). A signature whose own value checks out is valid (0) even when it doesn't cover every
/// part or its chain is not trusted (the parts and the chain have results of their own); a bad value or digest is
/// corrupted (2); a missing signing certificate is 3; a part that isn't there is a failure (4), one not signed unknown.
/// </summary>
public static class sbx200p4
{
	public static int a(SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.Valid:
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotParts:
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.ValidButNotPackageObject:
				return 0;
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidPackageObjectReferenceDigest:
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidApplicationObjectReferenceDigest:
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.InvalidReferenceDigest:
				return 2;
			case SBOfficeSecurity.TSBOfficeOpenXMLSignatureValidationStatus.NoCertificate:
				return 3;
			default:
				return 1;
		}
	}

	public static int a(SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.Valid:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.ValidButNotEntries:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.ValidButNotTrusted:
				return 0;
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidApplicationObjectReferenceDigest:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest:
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.BadTimestamp:
				return 2;
			case SBOfficeSecurity.TSBOfficeBinarySignatureValidationStatus.NoCertificate:
				return 3;
			default:
				return 1;
		}
	}

	public static int a(SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.Valid:
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.ValidButNotEntries:
				return 0;
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest:
				return 2;
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.NoCertificate:
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.NoCACert:
				return 3;
			case SBOfficeSecurity.TSBOpenOfficeSignatureValidationStatus.CRLError:
				return 4;
			default:
				return 1;
		}
	}

	public static int a(SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.Valid:
				return 0;
			case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidDigest:
			case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.InvalidContentType:
				return 2;
			case SBOfficeSecurity.TSBOfficeOpenXMLPartValidationStatus.PartIsMissing:
				return 4;
			default:
				return 1;
		}
	}

	public static int a(SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.Valid:
				return 0;
			case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.InvalidDigest:
				return 2;
			case SBOfficeSecurity.TSBOfficeBinaryEntryValidationStatus.EntryIsMissing:
				return 4;
			default:
				return 1;
		}
	}

	public static int a(SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus A_0)
	{
		switch (A_0)
		{
			case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.Valid:
				return 0;
			case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.InvalidSignature:
			case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.InvalidDigest:
				return 2;
			case SBOfficeSecurity.TSBOpenOfficeEntryValidationStatus.EntryIsMissing:
				return 4;
			default:
				return 1;
		}
	}
}

namespace nsoftware.SecureBlackbox.GlueObjects
{
	/// <summary>The signed part under the verifier core's names: edl its signature's index, edq its validation result, a(..) = Assign.</summary>
	public partial class OfficeSignedPart
	{
		public int edl
		{
			get { return signatureIndex; }
			set { signatureIndex = value; }
		}

		public int edq
		{
			get { return signatureValidity; }
			set { signatureValidity = value; }
		}

		public void a(SBOfficeSecurity.TElOfficeOpenXMLSignedPart A_0) { Assign(A_0); }
		public void a(SBOfficeSecurity.TElOfficeBinarySignedEntry A_0) { Assign(A_0); }
		public void a(SBOfficeSecurity.TElOpenOfficeSignedEntry A_0) { Assign(A_0); }
	}
}
