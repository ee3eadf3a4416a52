using System;
using Constants = nsoftware.SecureBlackbox.Constants;
using Zip = SBZipUtils.__Global;

/// <summary>
/// The archive components' encryption algorithm names (the component constants SB_SYMMETRIC_ALGORITHM_*) and the ZIP
/// strong-encryption algorithm IDs: a(name) the ID, b(ID) the name, a(ID) the WinZip AES key size of an AES ID.
/// </summary>
public static class sbx200kf
{
	// Name of each ID; the first row of a name is the ID that name gives (3DES: 168-bit key, RC2: variable keys).
	static readonly object[][] Rows = new object[][] {
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_DES, Zip.ZIP_ENCRYPTION_DES },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_3DES, Zip.ZIP_ENCRYPTION_3DES168 },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_3DES, Zip.ZIP_ENCRYPTION_3DES112 },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_RC2, Zip.ZIP_ENCRYPTION_RC2_NEW },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_RC2, Zip.ZIP_ENCRYPTION_RC2_OLD },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_AES128, Zip.ZIP_ENCRYPTION_AES128 },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_AES192, Zip.ZIP_ENCRYPTION_AES192 },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_AES256, Zip.ZIP_ENCRYPTION_AES256 },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_BLOWFISH, Zip.ZIP_ENCRYPTION_BLOWFISH },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_TWOFISH, Zip.ZIP_ENCRYPTION_TWOFISH },
		new object[] { Constants.SB_SYMMETRIC_ALGORITHM_RC4, Zip.ZIP_ENCRYPTION_RC4 },
	};

	/// <summary>The ZIP algorithm ID of a name (case ignored); ZIP_ENCRYPTION_UNKNOWN for a name not in the table.</summary>
	public static uint a(string A_0)
	{
		foreach (object[] row in Rows)
		{
			if (SBStrUtils.__Global.StringEquals(A_0, (string)row[0], true))
			{
				return (uint)(int)row[1];
			}
		}
		return (uint)Zip.ZIP_ENCRYPTION_UNKNOWN;
	}

	/// <summary>The name of a ZIP algorithm ID; "" for an ID not in the table.</summary>
	public static string b(uint A_0)
	{
		foreach (object[] row in Rows)
		{
			if ((uint)(int)row[1] == A_0)
			{
				return (string)row[0];
			}
		}
		return "";
	}

	/// <summary>The WinZip AES key size (bits) of an AES algorithm ID; other IDs give 128, the writer's default size.</summary>
	public static uint a(uint A_0)
	{
		switch (A_0)
		{
			case Zip.ZIP_ENCRYPTION_AES192:
				return 192;
			case Zip.ZIP_ENCRYPTION_AES256:
				return 256;
			default:
				return 128;
		}
	}
}
