/*
 * Wraps a nested PGP signature entity as signature subpacket type 32. Loading copies the subpacket
 * body into the entity's FBuffer and then calls BodyLoaded. Saving calls BeforeSave and writes out
 * the entity's FInternalBuffer. SaveToBuffer works in two steps: if the caller passes a null or
 * too small buffer, it only reports the needed size through Size. Destroy frees whatever entity
 * FSignature holds at that time, including one set through the Signature property.
 */
using System;
using SBX509;
using SBBaseClasses;
using SBPGPBase;

namespace SBPGPEntities {
/// <summary>
/// Represents Embedded Signature signature subpacket.
/// </summary>
public class TElPGPEmbeddedSignatureSignatureSubpacket : TElPGPSignatureSubpacket {
internal TElPGPSignatureEntity FSignature;
internal override byte GetPacketType()
{
	byte result = (byte)(32);
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	base.LoadFromBuffer(Buffer, Size);
	// FBuffer is resized to exactly Size first, so the copy below has room for the whole body.
	SBUtils.__Global.SetLength(ref FSignature.FBuffer, Size);
	SBUtils.__Global.SBMove(Buffer, 0, FSignature.FBuffer, 0, Size);
	// BodyLoaded runs only after all Size bytes are in FBuffer, so the entity sees the complete
	// body.
	FSignature.BodyLoaded();
}

protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	// BeforeSave runs on every call, including a size query, so the length read from
	// FInternalBuffer matches the current state.
	FSignature.BeforeSave();
	byte[] internalBuffer = FSignature.FInternalBuffer;
	int length;
	if (internalBuffer != null) {
		length = ((Array)internalBuffer).Length;
	}
	else {
		length = 0;
	}
	int needed = length;
	// A null Buffer, or one with Size below the needed length, only reports the length; for
	// example, needed 50 and Size 0 sets Size to 50 and copies nothing.
	if (Size >= needed ? !(Buffer != null) : true) {
		Size = needed;
		return;
	}
	SBUtils.__Global.SBMove(FSignature.FInternalBuffer, 0, Buffer, 0, needed);
	Size = needed;
}

/// <summary>
/// Initializes a new instance of the TElPGPEmbeddedSignatureSignatureSubpacket class.
/// </summary>
public TElPGPEmbeddedSignatureSignatureSubpacket() : base() {
	FSignature = new TElPGPSignatureEntity();
}

/// <summary>
/// Releases any used memory.
/// </summary>
public override void Destroy()
{
	object signature = FSignature;
	SBUtils.__Global.FreeAndNil(ref signature);
	FSignature = (TElPGPSignatureEntity)signature;
	base.Destroy();
}

/// <summary>
/// Assigns one TElPGPEmbeddedSignatureSignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPEmbeddedSignatureSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	FSignature.Assign((Source as TElPGPEmbeddedSignatureSignatureSubpacket).FSignature);
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPEmbeddedSignatureSignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPEmbeddedSignatureSignatureSubpacket).Assign(this);
}

/// <summary>
/// The packet contained in the signature.
/// </summary>
public TElPGPSignatureEntity Signature
{
	get
	{
		return FSignature;
	}
	set
	{
		// The setter replaces the reference without freeing the previous entity.
		FSignature = value;
	}
}

}
}
