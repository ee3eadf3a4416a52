namespace SBKMIPConstants
{
	/// <summary>KMIP item types, valued as the type byte of a TTLV item.</summary>
	public enum TKMIPDataType
	{
		dtStructure = 0x01,
		dtInteger = 0x02,
		dtLongInteger = 0x03,
		dtBigInteger = 0x04,
		dtEnumeration = 0x05,
		dtBoolean = 0x06,
		dtTextString = 0x07,
		dtByteString = 0x08,
		dtDateTime = 0x09,
		dtInterval = 0x0A
	}

	/// <summary>Node type codes as TElKMIPNode.TagType holds them (the TTLV type byte).</summary>
	public enum EElKMIPType
	{
		elktStructure = 0x01,
		elktInteger = 0x02,
		elktLongInteger = 0x03,
		elktBigInteger = 0x04,
		elktEnumeration = 0x05,
		elktBoolean = 0x06,
		elktTextString = 0x07,
		elktByteString = 0x08,
		elktDateTime = 0x09,
		elktInterval = 0x0A
	}

	public enum EElKMIPItemType : uint
	{
		Structure = 0x01,
		Integer = 0x02,
		LongInteger = 0x03,
		BigInteger = 0x04,
		Enumeration = 0x05,
		Boolean = 0x06,
		TextString = 0x07,
		ByteString = 0x08,
		DateTime = 0x09,
		Interval = 0x0A
	}
}

namespace SBKMIPConstants
{
	/// <summary>KMIP Credential Type enumeration values.</summary>
	public enum TKMIPCredentialType
	{
		ctUsernameAndPassword = 1,
		ctDevice = 2,
		ctAttestation = 3
	}
}
