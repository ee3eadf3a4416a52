using SBJSON;
using SBJWCrypto;
using SBPublicKeyCrypto;

/// <summary>
/// Owner interface of the public-key crypto core (sbb200.sbx200.sbx200ez keeps an owner of this type and raises
/// nothing through it).
/// </summary>
public interface sbx200ey
{
}

/// <summary>
/// Verification outcomes of the public-key crypto core as the components' signature validation results
/// (svtValid 0, svtUnknown 1, svtCorrupted 2, svtSignerNotFound 3, svtFailure 4).
/// </summary>
public static class sbx200mw
{
	/// <summary>Result of a raw (non-JWS) verification.</summary>
	public static int a(TSBPublicKeyVerificationResult A_0)
	{
		switch (A_0)
		{
			case TSBPublicKeyVerificationResult.pkvrSuccess:
				return 0;
			case TSBPublicKeyVerificationResult.pkvrInvalidSignature:
				return 2;
			case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
				return 3;
			default:
				return 4;
		}
	}

	/// <summary>
	/// Result of the JWS validation the signature object just ran (valid when any of its signatures was
	/// accepted, else the first signature's outcome; unknown when nothing was validated), and the protected and
	/// unprotected headers it read handed out as independent copies into the two cells (a JSON array when the
	/// JWS carried several signatures, null when a header is empty); the cells' earlier values are released.
	/// </summary>
	public static int a(TElJWSignature A_0, ref TElJsonEntity A_1, ref TElJsonEntity A_2)
	{
		Put(ref A_1, A_0.ProtectedHeaders, A_0.ProtectedHeader);
		Put(ref A_2, A_0.UnprotectedHeaders, A_0.UnprotectedHeader);
		TSBJWValidationResult[] results = A_0.ValidationResults;
		if (results == null || results.Length == 0)
		{
			return 1;
		}
		if (A_0.IsValidationSuccess(results))
		{
			return 0;
		}
		switch (results[0])
		{
			case TSBJWValidationResult.jwvrInvalidSignature:
				return 2;
			case TSBJWValidationResult.jwvrKeyNotFound:
				return 3;
			default:
				return 4;
		}
	}

	private static void Put(ref TElJsonEntity cell, TElJsonArray several, TElJsonObject single)
	{
		object released = cell;
		sbx200jo.a(ref released);
		cell = null;
		TElJsonEntity source = (several != null && several.Length > 0) ? (TElJsonEntity)several : single;
		if (source == null)
		{
			return;
		}
		string text = source.Write();
		if (text == "{}" || text == "[]" || text.Length == 0)
		{
			return;
		}
		cell = TElJsonEntity.Read(text);
	}
}

/// <summary>The core's names of the JSON details' header cells (sbx200mw fills them by reference).</summary>
public partial class JWSettings
{
	public ref SBJSON.TElJsonEntity bor => ref protectedHeader;
	public ref SBJSON.TElJsonEntity bos => ref unprotectedHeader;
}
