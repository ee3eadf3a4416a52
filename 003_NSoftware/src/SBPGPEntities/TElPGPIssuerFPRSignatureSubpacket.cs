using System;

namespace SBPGPEntities {
/// <summary>
/// Details of the key, which created the signature.
/// </summary>
public class TElPGPIssuerFPRSignatureSubpacket : TElPGPSignatureSubpacket {
internal byte[] FBody;
internal override byte GetPacketType()
{
	// Subpacket type 33.
	byte result = (byte)(33);
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	base.LoadFromBuffer(Buffer, Size);
	// The body is stored as raw bytes with no length check, so any size, including zero, is
	// accepted.
	SBUtils.__Global.SetLength(ref FBody, Size);
	SBUtils.__Global.SBMove(Buffer, 0, FBody, 0, Size);
}

protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	byte[] body = FBody;
	int length;
	if (body != null) {
		length = ((Array)body).Length;
	}
	else {
		length = 0;
	}
	int needed = length;
	// Returns only the required size unless Buffer is non-null and large enough. A null body
	// counts as length 0.
	if (Size >= needed ? !(Buffer != null) : true) {
		Size = needed;
		return;
	}
	SBUtils.__Global.SBMove(FBody, 0, Buffer, 0, needed);
	Size = needed;
}

/// <summary>
/// Initializes a new instance of the TElPGPIssuerFPRSignatureSubpacket class.
/// </summary>
public TElPGPIssuerFPRSignatureSubpacket() : base() {
	// Starts as an empty array so that Save reports 0 before any load.
	FBody = SBUtils.__Global.EmptyArray();
}

/// <summary>
/// Releases any used memory.
/// </summary>
public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FBody);
	base.Destroy();
}

/// <summary>
/// Assigns one TElPGPIssuerFPRSignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPIssuerFPRSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	// Cloned so the two instances hold separate arrays.
	FBody = SBUtils.__Global.CloneArray((Source as TElPGPIssuerFPRSignatureSubpacket).FBody);
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPIssuerFPRSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPIssuerFPRSignatureSubpacket).Assign(this);
}

/// <summary>
/// Body of the subpacket.
/// </summary>
public byte[] Body
{
	get
	{
		return FBody;
	}
	set
	{
		// Stores the caller's array itself, without copying it.
		FBody = value;
	}
}

}
}
