/*
 * Keeps a signature subpacket as an opaque byte body plus the type number passed to its
 * constructor. GetPacketType reports that stored number, and the body is written back unchanged,
 * so it survives a load and save. The parameterless constructor leaves the type at 0. SaveToBuffer
 * reports the body length when the buffer is null or too small.
 */
using System;

namespace SBPGPEntities {
/// <summary>
/// Represents a signature subpacket, specific type of which is not supported by the library.
/// </summary>
public class TElPGPUnknownSignatureSubpacket : TElPGPSignatureSubpacket {
protected internal byte FPacketType;

protected internal byte[] FData;
internal override byte GetPacketType()
{
	byte result = FPacketType;
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// After SetLength the array length equals Size, so the copy below moves exactly Size bytes.
	SBUtils.__Global.SetLength(ref FData, Size);
	byte[] source = Buffer;
	int sourceIndex = 0;
	byte[] dest = FData;
	int destIndex = 0;
	byte[] data = FData;
	int dataLength;
	if (data != null) {
		dataLength = ((Array)data).Length;
	}
	else {
		dataLength = 0;
	}
	SBUtils.__Global.SBMove(source, sourceIndex, dest, destIndex, dataLength);
}

protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int bufferSize = Size;
	byte[] data = FData;
	int dataLength;
	if (data != null) {
		dataLength = ((Array)data).Length;
	}
	else {
		dataLength = 0;
	}
	// For a null or short buffer, Size becomes the body length and the method returns without
	// writing.
	if (Buffer == null ? true : bufferSize < dataLength) {
		ref int requiredSize = ref Size;
		byte[] requiredData = FData;
		int requiredLength;
		if (requiredData != null) {
			requiredLength = ((Array)requiredData).Length;
		}
		else {
			requiredLength = 0;
		}
		requiredSize = requiredLength;
		return;
	}
	ref int writtenSize = ref Size;
	byte[] writtenData = FData;
	int writtenLength;
	if (writtenData != null) {
		writtenLength = ((Array)writtenData).Length;
	}
	else {
		writtenLength = 0;
	}
	writtenSize = writtenLength;
	// Size was just set to the body length, so exactly the body is copied; an empty body writes
	// nothing.
	SBUtils.__Global.SBMove(FData, 0, Buffer, 0, Size);
}

/// <summary>
/// Initializes a new instance of the TElPGPUnknownSignatureSubpacket class.
/// </summary>
public TElPGPUnknownSignatureSubpacket() : base() {
}

public TElPGPUnknownSignatureSubpacket(byte PktType) : base() {
	FPacketType = PktType;
}

/// <summary>
/// Assigns one TElPGPUnknownSignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPUnknownSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	FData = SBUtils.__Global.CloneArray((Source as TElPGPUnknownSignatureSubpacket).FData);
	// The type number is copied along with the body, so the assigned object reports the same
	// subpacket type.
	FPacketType = (Source as TElPGPUnknownSignatureSubpacket).FPacketType;
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPUnknownSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPUnknownSignatureSubpacket).Assign(this);
}

}
}
