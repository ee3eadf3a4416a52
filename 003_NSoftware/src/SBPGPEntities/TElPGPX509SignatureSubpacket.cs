/*
 * Handles signature subpacket type 100: three leading bytes followed by an X.509 certificate.
 * LoadFromBuffer keeps the three bytes and hands the rest to TElX509Certificate. SaveToBuffer
 * first asks the certificate for its encoded length, then either reports the total or writes the
 * header and certificate. The certificate object is created in the constructor, exposed read-only,
 * and freed in Destroy.
 */
using System;
using SBX509;
using SBBaseClasses;

namespace SBPGPEntities {
/// <summary>
/// Represents X.509 Signature subpacket.
/// </summary>
public class TElPGPX509SignatureSubpacket : TElPGPSignatureSubpacket {
internal byte FByte1;

internal byte FByte2;

internal byte FByte3;

internal TElX509Certificate FCertificate;
internal override byte GetPacketType()
{
	byte result = (byte)(100);
	return result;
}

protected internal override void LoadFromBuffer(byte[] Buffer, int Size)
{
	// At least 4 bytes are needed: the three header bytes plus at least one certificate byte.
	if (Size < 4) {
		throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	}
	FByte1 = Buffer[0];
	FByte2 = Buffer[1];
	FByte3 = Buffer[2];
	try {
		// The certificate is parsed from offset 3 over the remaining Size - 3 bytes.
		FCertificate.LoadFromBuffer(Buffer, 3, Size - 3);
	}
	catch (Exception ex) {
		// If the default handler returns true, the original exception is rethrown; otherwise the
		// failure is reported as an invalid subpacket.
		if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) {
			throw;
		}
		throw new SBPGPExceptions.EElPGPInvalidSignatureSubpacketException("Invalid signature subpacket");
	}
}

protected internal override void SaveToBuffer(ref byte[] Buffer, ref int Size)
{
	int certSize;
	byte[] certData = null;
	try {
		certSize = (int)(0);
		// With certSize 0, this first call is used only to learn the certificate's encoded length.
		FCertificate.SaveToBuffer(ref Buffer, ref certSize);
		// The total is 3 header bytes plus the certificate; for example, an 800-byte certificate
		// needs 803.
		if (Buffer != null ? Size < 3 + certSize : true) {
			Size = 3 + certSize;
			return;
		}
		Size = 3 + certSize;
		Buffer[0] = FByte1;
		Buffer[1] = FByte2;
		Buffer[2] = FByte3;
		// The certificate is written into a temporary array of its own size, then copied into the
		// output at offset 3.
		SBUtils.__Global.SetLength(ref certData, certSize);
		FCertificate.SaveToBuffer(ref certData, ref certSize);
		SBUtils.__Global.SBMove(certData, 0, Buffer, 3, certSize);
	}
	finally {
		// The finally block releases the temporary array on every path, including the early
		// size-only return.
		SBUtils.__Global.ReleaseArray(ref certData);
	}
}

/// <summary>
/// Initializes a new instance of the TElPGPX509SignatureSubpacket class.
/// </summary>
public TElPGPX509SignatureSubpacket() : base() {
	FCertificate = new TElX509Certificate((TSBComponentBase)null);
	// Unless LoadFromBuffer or Assign replaces them, these three values are written as the header
	// bytes.
	FByte1 = 1;
	FByte2 = 1;
	FByte3 = 4;
}

/// <summary>
/// Releases any used memory.
/// </summary>
public override void Destroy()
{
	object certificate = FCertificate;
	SBUtils.__Global.FreeAndNil(ref certificate);
	FCertificate = (TElX509Certificate)certificate;
	base.Destroy();
}

/// <summary>
/// Assigns one TElPGPX509SignatureSubpacket instance to another.
/// </summary>
/// <param name="Source">The source instance.</param>
public override void Assign(object Source)
{
	base.Assign(Source);
	if (!(Source is TElPGPX509SignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	FByte1 = (Source as TElPGPX509SignatureSubpacket).FByte1;
	FByte2 = (Source as TElPGPX509SignatureSubpacket).FByte2;
	FByte3 = (Source as TElPGPX509SignatureSubpacket).FByte3;
	(Source as TElPGPX509SignatureSubpacket).FCertificate.Clone(FCertificate, false);
}

public override void AssignTo(object Dest)
{
	if (!(Dest is TElPGPX509SignatureSubpacket)) {
		throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
	}
	(Dest as TElPGPX509SignatureSubpacket).Assign(this);
}

/// <summary>
/// Specifies X.509 certificate used for signing.
/// </summary>
public TElX509Certificate Certificate
{
	get
	{
		// There is no setter, so the same certificate object lasts for the subpacket's life and is
		// changed in place.
		return FCertificate;
	}
}

}
}
