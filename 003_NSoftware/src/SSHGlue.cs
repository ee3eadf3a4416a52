// The SSH glue objects of the component layer are the readable classes of SBSSHTypes/SBSSHTypes.cs (SSH key,
// SFTP listing entry): the obfuscated callers name them sbx200f0 / sbx200fz, the component wrappers SSHKeyImpl /
// SFTPListEntryImpl (same "SSHKey" 2352 / "SFTPListEntry" 1282 attributes as the lists sbx200f5 / sbx200i3 name).
global using sbx200f0 = global::SBSSHTypes.SSHKey;
global using SSHKeyImpl = global::SBSSHTypes.SSHKey;
global using sbx200fz = global::SBSSHTypes.SFTPListEntry;
global using SFTPListEntryImpl = global::SBSSHTypes.SFTPListEntry;

using System;

/// <summary>
/// SSH key values in the components' numbering (the glue SSH key reads its native key through these): key
/// format, curve and algorithm. The numbering is SSHCommonUtils' (ZalreNo.SSHCommon.cs), which the component
/// enums SSHKeyFormats share (ckfOpenSSH 0 .. ckfPKCS8 8, as TSBSSHKeyFormat); curve 0..13 and algorithm 0..3
/// are the native key's own CurveID / Algorithm codes.
/// </summary>
public static class sbx200tl
{
	/// <summary>Key format of the native key as the component's number.</summary>
	public static int a(SBSSHKeyStorage.TSBSSHKeyFormat A_0)
	{
		return SSHCommonUtils.KeyFormatToInt(A_0);
	}

	/// <summary>Curve name of a native curve code.</summary>
	public static string b(int A_0)
	{
		return SSHCommonUtils.GetCurveName(A_0);
	}

	/// <summary>Algorithm name of a native key algorithm code (RSA, DSS, ECDSA, EDDSA).</summary>
	public static string c(int A_0)
	{
		return SSHCommonUtils.GetKeyTypeName(A_0);
	}

	/// <summary>Component key format number to the native format.</summary>
	public static SBSSHKeyStorage.TSBSSHKeyFormat a(int A_0)
	{
		return SSHCommonUtils.IntToKeyFormat(A_0);
	}

	/// <summary>Algorithm name to the native code (0xFFFF when unknown).</summary>
	public static int a(string A_0)
	{
		return SSHCommonUtils.GetKeyType(A_0);
	}

	/// <summary>Curve name to the native code (0x7FFF when unknown).</summary>
	public static int b(string A_0)
	{
		return SSHCommonUtils.GetCurve(A_0);
	}
}

/// <summary>SFTP values in the components' numbering.</summary>
public static class sbx200tm
{
	/// <summary>
	/// SFTP file type as the component's SftpFileType number: the component enum SFTPFileTypes (cftFile 0 ..
	/// cftFIFO 8) lists the native TSBSftpFileType members in the same order.
	/// </summary>
	public static int a(SBSftpCommon.TSBSftpFileType A_0)
	{
		return (int)A_0;
	}
}
