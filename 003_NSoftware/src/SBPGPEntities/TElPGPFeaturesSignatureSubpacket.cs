using System;

namespace SBPGPEntities {
/// <summary>
/// Represents Features(30) signature subpacket.
/// </summary>
public class TElPGPFeaturesSignatureSubpacket : TElPGPSignatureSubpacket {
internal bool FModificationDetection;

internal bool FAEADDataPackets;

internal bool FV5KeyPackets;

internal byte[] FOrigData;
/// <summary>
/// Subpacket type 30.
/// </summary>
internal override byte GetPacketType()
{
	byte result = (byte)(30);
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// An empty body carries no flag byte, so it is rejected.
	if (Size < 1) {
		throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	}
	// Bit 0 (value 1) is modification detection, bit 1 (value 2) is AEAD data packets and bit 2
	// (value 4) is V5 key packets. Other bits are not read into fields.
	FModificationDetection = (Buffer[0] & 1) == 1;
	FAEADDataPackets = (Buffer[0] & 2) == 2;
	FV5KeyPackets = (Buffer[0] & 4) == 4;
	// The whole loaded body is kept so that SaveToBuffer can write it back byte for byte,
	// including any bits and trailing bytes not mapped to fields.
	FOrigData = SBUtils.__Global.CloneArray(Buffer, 0, Size);
}

/// <summary>
/// Size-query protocol: when Buffer is null or Size is too small, only Size is set to the required
/// length and nothing is written. The caller then allocates and calls again.
/// </summary>
protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	byte[] origData = FOrigData;
	int origLength;
	if (origData != null) {
		origLength = ((Array)origData).Length;
	}
	else {
		origLength = 0;
	}
	byte flags;
	int needed;
	// With kept data the required size is its full length. Otherwise it is a single flag byte.
	if (origLength > 0) {
		byte[] source = FOrigData;
		int sourceLength;
		if (source != null) {
			sourceLength = ((Array)source).Length;
		}
		else {
			sourceLength = 0;
		}
		needed = sourceLength;
	}
	else {
		needed = 1;
	}
	if (Buffer != null ? Size < needed : true) {
		Size = needed;
		return;
	}
	byte[] current = FOrigData;
	int currentLength;
	if (current != null) {
		currentLength = ((Array)current).Length;
	}
	else {
		currentLength = 0;
	}
	// When loaded data is present it is written verbatim, except that bits 0-2 of the first byte
	// are taken from the three boolean fields. Otherwise the flag byte is built from the fields alone.
	if (currentLength > 0) {
		SBUtils.__Global.SBMove(FOrigData, 0, Buffer, 0, needed);
		Buffer[0] = (byte)((Buffer[0] & 0xF8) | (FModificationDetection ? 1 : 0) | (FAEADDataPackets ? 2 : 0) | (FV5KeyPackets ? 4 : 0));
	}
	else {
		// For example, ModificationDetection and V5KeyPackets set give 1 | 4 = 5.
		flags = (byte)(0);
		if (FModificationDetection) {
			flags |= 1;
		}
		if (FAEADDataPackets) {
			flags |= 2;
		}
		if (FV5KeyPackets) {
			flags |= 4;
		}
		Buffer[0] = flags;
	}
	Size = needed;
}

/// <summary>
/// Initializes a new instance of the TElPGPFeaturesSignatureSubpacket class.
/// </summary>
public TElPGPFeaturesSignatureSubpacket() : base() {
}

/// <summary>
/// Assigns one TElPGPFeaturesSignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	// The base copy runs before the type check, so a mismatched Source may already have changed
	// base state when the exception is thrown.
	base.Assign(Source);
	if (!(Source is TElPGPFeaturesSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	FModificationDetection = (Source as TElPGPFeaturesSignatureSubpacket).FModificationDetection;
	FAEADDataPackets = (Source as TElPGPFeaturesSignatureSubpacket).FAEADDataPackets;
	FV5KeyPackets = (Source as TElPGPFeaturesSignatureSubpacket).FV5KeyPackets;
	// The kept body is cloned so the two instances do not share one array.
	FOrigData = SBUtils.__Global.CloneArray((Source as TElPGPFeaturesSignatureSubpacket).FOrigData);
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPFeaturesSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPFeaturesSignatureSubpacket).Assign(this);
}

/// <summary>
/// Indicates whether the modification detection feature is present and supported.
/// </summary>
public bool ModificationDetection
{
	get
	{
		return FModificationDetection;
	}
	set
	{
		FModificationDetection = value;
	}
}

/// <summary>
/// Indicates whether AEAD data packets are supported.
/// </summary>
public bool AEADDataPackets
{
	get
	{
		return FAEADDataPackets;
	}
	set
	{
		FAEADDataPackets = value;
	}
}

/// <summary>
/// Indicates whether V5 key packets are supported.
/// </summary>
public bool V5KeyPackets
{
	get
	{
		return FV5KeyPackets;
	}
	set
	{
		FV5KeyPackets = value;
	}
}

}
}
