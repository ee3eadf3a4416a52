using System;

/// <summary>
/// The glue's PGP value names: NSoftware/SecureBlackbox/sbx200qx.cs holds this table under its readable name
/// (nsoftware.SecureBlackbox.PGPValueConverter); each member hands on to the same conversion there (the overload
/// picked by the argument's type, as the callers PGPKey.cs, sbx200eq.cs and SBOpenPGPImpl write them).
/// </summary>
public static partial class sbx200qx
{
	/// <summary>Public-key algorithm code -> name.</summary>
	public static string l(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.PublicKeyAlgorithmToName(A_0);
	}

	/// <summary>Hash algorithm code -> name ("Auto" for 0).</summary>
	public static string k(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.HashAlgorithmToName(A_0);
	}

	/// <summary>Symmetric algorithm code -> name.</summary>
	public static string j(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.SymmetricAlgorithmToName(A_0);
	}

	/// <summary>Curve code -> name.</summary>
	public static string m(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.CurveToName(A_0);
	}

	/// <summary>Curve name -> code.</summary>
	public static int e(string A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.NameToCurve(A_0);
	}

	/// <summary>Signature class -> dense index.</summary>
	public static int e(int A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.SignatureClassToIndex(A_0);
	}

	public static int a(SBPGPConstants.TSBPGPProtectionType A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.ProtectionTypeToValue(A_0);
	}

	public static int a(SBPGPStreams.TSBPGPSignatureValidity A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.SignatureValidityToValue(A_0);
	}

	public static int a(SBPGPUtils.TSBPGPSignatureType A_0)
	{
		return nsoftware.SecureBlackbox.PGPValueConverter.SignatureTypeToValue(A_0);
	}
}
