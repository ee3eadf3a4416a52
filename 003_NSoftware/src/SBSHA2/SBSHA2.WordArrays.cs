namespace SBSHA2
{
	/// <summary>
	/// SHA-256 family word array (32-bit words); named only by using-aliases (SBXMLAdES); no member of it is read.
	/// </summary>
	public struct TSHA2_32bitWords
	{
	}

	/// <summary>
	/// SHA-512 family word array (64-bit words); named only by using-aliases (SBXMLAdES); no member of it is read.
	/// </summary>
	public struct TSHA2_64bitWords
	{
	}

	/// <summary>
	/// Array of 32-bit words; named only by using-aliases (SBXMLAdES); no member of it is read.
	/// </summary>
	public struct TLongWordArray
	{
	}
}

namespace SBSHA3
{
	/// <summary>
	/// Keccak state word array (64-bit words); named only by using-aliases (SBXMLAdES); no member of it is read.
	/// </summary>
	public struct TSHA3_64bitWords
	{
	}
}
