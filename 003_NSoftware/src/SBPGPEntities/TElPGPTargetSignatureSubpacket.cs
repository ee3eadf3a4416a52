/*
 * Handles signature subpacket type 31, laid out as a one-byte public key algorithm, a one-byte
 * hash algorithm, and the remaining bytes as the hash. LoadFromBuffer splits the body at offset 2,
 * and SaveToBuffer writes the parts back in the same order. SaveToBuffer uses a size-query step: a
 * null or short buffer only reports the needed length. The Hash setter stores a clone of the array
 * it is given, but the getter returns the stored array itself.
 */
using System;

namespace SBPGPEntities {
/// <summary>
/// Represents Target Signature subpacket.
/// </summary>
public class TElPGPTargetSignatureSubpacket : TElPGPSignatureSubpacket {
internal byte FPublicKeyAlgorithm;

internal byte FHashAlgorithm;

internal byte[] FHash;
internal override byte GetPacketType()
{
	byte result = (byte)(31);
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// Bodies shorter than 2 bytes are rejected, and exactly 2 bytes gives an empty hash; for
	// example, Size 22 yields two algorithm bytes and a 20-byte hash.
	if (Size < 2) {
		throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	}
	FPublicKeyAlgorithm = Buffer[0];
	FHashAlgorithm = Buffer[1];
	SBUtils.__Global.SetLength(ref FHash, Size - 2);
	SBUtils.__Global.SBMove(Buffer, 2, FHash, 0, Size - 2);
}

protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int headerSize = 2;
	byte[] hash = FHash;
	int hashLength;
	if (hash != null) {
		hashLength = ((Array)hash).Length;
	}
	else {
		hashLength = 0;
	}
	// A 20-byte hash gives needed = 22, and a null hash gives needed = 2.
	int needed = headerSize + hashLength;
	// When Buffer is null or too short, only Size is updated and nothing is written.
	if (Buffer != null ? Size < needed : true) {
		Size = needed;
		return;
	}
	Buffer[0] = FPublicKeyAlgorithm;
	Buffer[1] = FHashAlgorithm;
	// needed - 2 equals the hash length, so the hash fills the buffer from offset 2 onward.
	SBUtils.__Global.SBMove(FHash, 0, Buffer, 2, needed - 2);
	Size = needed;
}

protected internal void SetHash(byte[] HashValue)
{
	// Cloning means later changes to the caller's array do not alter what gets saved.
	FHash = SBUtils.__Global.CloneArray(HashValue);
}

/// <summary>
/// Releases any used memory.
/// </summary>
public override void Destroy()
{
	SBUtils.__Global.ReleaseArray(ref FHash);
	base.Destroy();
}

/// <summary>
/// Assigns one TElPGPTargetSignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPTargetSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	FPublicKeyAlgorithm = (Source as TElPGPTargetSignatureSubpacket).FPublicKeyAlgorithm;
	FHashAlgorithm = (Source as TElPGPTargetSignatureSubpacket).FHashAlgorithm;
	FHash = SBStrUtils.__Global.Copy((Source as TElPGPTargetSignatureSubpacket).FHash);
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPTargetSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPTargetSignatureSubpacket).Assign(this);
}

/// <summary>
/// Hash value of the origin signed data.
/// </summary>
public byte[] Hash
{
	get
	{
		// This returns the stored array itself, so editing it changes what SaveToBuffer writes.
		return FHash;
	}
	set
	{
		TElPGPTargetSignatureSubpacket subpacket = this;
		subpacket.SetHash(value);
	}
}

/// <summary>
/// Public key algorithm of the signature.
/// </summary>
public byte PublicKeyAlgorithm
{
	get
	{
		return FPublicKeyAlgorithm;
	}
	set
	{
		FPublicKeyAlgorithm = value;
	}
}

/// <summary>
/// The hash function used in the signature.
/// </summary>
public byte HashAlgorithm
{
	get
	{
		return FHashAlgorithm;
	}
	set
	{
		FHashAlgorithm = value;
	}
}

public TElPGPTargetSignatureSubpacket() : base() {
}

}
}
