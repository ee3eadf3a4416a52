using SBOfficeBinaryCore;
using System;
using System.Collections;
using System.Text;
using System.IO;
#if !NETSTANDARD2_0_OR_GREATER
using System.Net.Sockets;
#endif
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;

namespace SBOfficeBinaryCore {
public class TElOfficeCertificateInfo : TElOfficeBinaryObject
{
	private long FExpireTime;
	private long FSignTime;
	private int FAlgIDHash;
	private string FSignerName;
	private string FIssuerName;
	private byte[] FSignature;
	private byte[] FEncodedCertificate;
	private byte[] FIssuerBlob;
	private byte[] FSerialNumber;

	private void SetSignature(byte[] Value)
	{
		FSignature = SBUtils.__Global.CloneArray(Value);
	}

	private void SetEncodedCertificate(byte[] Value)
	{
		FEncodedCertificate = SBUtils.__Global.CloneArray(Value);
	}

	private void SetSerialNumber(byte[] Value)
	{
		FSerialNumber = SBUtils.__Global.CloneArray(Value);
	}

	private void SetIssuerBlob(byte[] Value)
	{
		FIssuerBlob = SBUtils.__Global.CloneArray(Value);
	}

	private int ReadBlobLength(Stream Stream)
	{
		uint Value = ReadUInt32(Stream);
		if ((Value > (uint)int.MaxValue) || (Stream.CanSeek && (long)Value > Stream.Length - Stream.Position))
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		return (int)Value;
	}

	public TElOfficeCertificateInfo()
	{
		SBUtils.__Global.SetLength(ref FSignerName, 0);
		SBUtils.__Global.SetLength(ref FIssuerName, 0);
		SBUtils.__Global.SetLength(ref FSignature, 0);
		SBUtils.__Global.SetLength(ref FEncodedCertificate, 0);
		SBUtils.__Global.SetLength(ref FIssuerBlob, 0);
		SBUtils.__Global.SetLength(ref FSerialNumber, 0);
		FAlgIDHash = 0;
	}

	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString(ref FSignerName);
		SBUtils.__Global.ReleaseString(ref FIssuerName);
		SBUtils.__Global.ReleaseArray(ref FSignature);
		SBUtils.__Global.ReleaseArray(ref FEncodedCertificate);
		SBUtils.__Global.ReleaseArray(ref FIssuerBlob);
		SBUtils.__Global.ReleaseArray(ref FSerialNumber);
		base.Destroy();
	}

	public override void LoadFromStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
		}

		int SignerNameLength = ReadInt32(Stream);
		int IssuerNameLength = ReadInt32(Stream);
		FExpireTime = __Global.SwapTimeEncoding(ReadInt64(Stream));
		FSignTime = __Global.SwapTimeEncoding(ReadInt64(Stream));
		FAlgIDHash = ReadInt32(Stream);
		SBUtils.__Global.SetLength(ref FSignature, ReadBlobLength(Stream));
		SBUtils.__Global.SetLength(ref FEncodedCertificate, ReadBlobLength(Stream));
		if (ReadUInt32(Stream) != 0u)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733968, "Invalid CertificateInfo version");
		}

		SBUtils.__Global.SetLength(ref FSerialNumber, ReadBlobLength(Stream));
		SBUtils.__Global.SetLength(ref FIssuerBlob, ReadBlobLength(Stream));
		if (ReadUInt32(Stream) != 0u)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733957, "Invalid reserved value");
		}

		FSignerName = ReadUnicodeStringPtr(Stream);
		if ((FSignerName != null ? FSignerName.Length : 0) != SignerNameLength)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733969, "Invalid CertificateInfo signer name length");
		}

		FIssuerName = ReadUnicodeStringPtr(Stream);
		if ((FIssuerName != null ? FIssuerName.Length : 0) != IssuerNameLength)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733970, "Invalid CertificateInfo issuer name length");
		}

		int Length = FSignature != null ? FSignature.Length : 0;
		if (Stream.Read(FSignature, 0, Length) != Length)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		FSignature = __Global.ReverseBuffer(FSignature);

		Length = FEncodedCertificate != null ? FEncodedCertificate.Length : 0;
		if (Stream.Read(FEncodedCertificate, 0, Length) != Length)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		Length = FSerialNumber != null ? FSerialNumber.Length : 0;
		if (Stream.Read(FSerialNumber, 0, Length) != Length)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		Length = FIssuerBlob != null ? FIssuerBlob.Length : 0;
		if (Stream.Read(FIssuerBlob, 0, Length) != Length)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}
	}

	public override void SaveToStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
		}

		GetBytes32(Stream, (uint)(FSignerName != null ? FSignerName.Length : 0));
		GetBytes32(Stream, (uint)(FIssuerName != null ? FIssuerName.Length : 0));
		WriteInt64(Stream, __Global.SwapTimeEncoding(FExpireTime));
		WriteInt64(Stream, __Global.SwapTimeEncoding(FSignTime));
		WriteInt32(Stream, FAlgIDHash);
		GetBytes32(Stream, (uint)(FSignature != null ? FSignature.Length : 0));
		GetBytes32(Stream, (uint)(FEncodedCertificate != null ? FEncodedCertificate.Length : 0));
		GetBytes32(Stream, 0u);
		GetBytes32(Stream, (uint)(FSerialNumber != null ? FSerialNumber.Length : 0));
		GetBytes32(Stream, (uint)(FIssuerBlob != null ? FIssuerBlob.Length : 0));
		GetBytes32(Stream, 0u);
		WriteUnicodeStringPtr(Stream, FSignerName);
		WriteUnicodeStringPtr(Stream, FIssuerName);

		byte[] Buf = __Global.ReverseBuffer(FSignature);
		try
		{
			Stream.Write(Buf, 0, Buf != null ? Buf.Length : 0);
			Stream.Write(FEncodedCertificate, 0, FEncodedCertificate != null ? FEncodedCertificate.Length : 0);
			Stream.Write(FSerialNumber, 0, FSerialNumber != null ? FSerialNumber.Length : 0);
			Stream.Write(FIssuerBlob, 0, FIssuerBlob != null ? FIssuerBlob.Length : 0);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	public long ExpireTime
	{
		get { return FExpireTime; }
		set { FExpireTime = value; }
	}

	public long SignTime
	{
		get { return FSignTime; }
		set { FSignTime = value; }
	}

	public int AlgIDHash
	{
		get { return FAlgIDHash; }
		set { FAlgIDHash = value; }
	}

	public string SignerName
	{
		get { return FSignerName; }
		set { FSignerName = value; }
	}

	public string IssuerName
	{
		get { return FIssuerName; }
		set { FIssuerName = value; }
	}

	public byte[] Signature
	{
		get { return FSignature; }
		set { SetSignature(value); }
	}

	public byte[] EncodedCertificate
	{
		get { return FEncodedCertificate; }
		set { SetEncodedCertificate(value); }
	}

	public byte[] SerialNumber
	{
		get { return FSerialNumber; }
		set { SetSerialNumber(value); }
	}

	public byte[] IssuerBlob
	{
		get { return FIssuerBlob; }
		set { SetIssuerBlob(value); }
	}
}

public abstract partial class TElOfficeBinaryObject : SBBaseClasses.TSBDisposableBase
{
	public abstract void LoadFromStream(Stream Stream);

	public abstract void SaveToStream(Stream Stream);

	protected byte ReadUInt8(Stream Stream)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 1);
		if (Stream.Read(Buf, 0, 1) != 1)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		byte Result = Buf[0];
		return Result;
	}

	protected string ReadUnicodeString(Stream Stream)
	{
		string Result;
		byte[] Buf = null;
		int Length = ReadInt32(Stream);
		if ((Length & 1) > 0)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		if ((Length < 0) || (Stream.CanSeek && (long)Length > Stream.Length - Stream.Position))
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		SBUtils.__Global.SetLength(ref Buf, Length);
		try
		{
			if ((long)Stream.Read(Buf, 0, Length) != (long)Length)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}

			Result = Encoding.Unicode.GetString(Buf, 0, Length);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		if ((Length & 2) > 0)
		{
			Stream.Position = Stream.Position + 2L;
		}

		return Result;
	}

	protected string ReadUTF8String(Stream Stream)
	{
		string Result;
		int Length = 0;
		byte[] Buf = null;
		Length = ReadInt32(Stream);
		if (Length == 0)
		{
			Result = null;
			return Result;
		}

		if ((Length < 0) || (Stream.CanSeek && (long)Length > Stream.Length - Stream.Position))
		{
			throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
		}

		SBUtils.__Global.SetLength(ref Buf, Length);
		try
		{
			if ((long)Stream.Read(Buf, 0, Length) != (long)Length)
			{
				throw new SBOfficeCommon.EElOfficeReadError(733954, "Failed to read value");
			}

			Result = Encoding.UTF8.GetString(Buf, 0, Length);
			if ((Length & 3) > 0)
			{
				Stream.Position = (Stream.Position | 3L) + 1L;
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		return Result;
	}

	protected void GetBytes8(Stream Stream, byte Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 1);
		Buf[0] = Value;
		Stream.Write(Buf, 0, 1);
	}

	protected void GetBytes16(Stream Stream, ushort Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 2);
		Buf[0] = (byte)Value;
		Buf[1] = (byte)(Value >> 8);
		Stream.Write(Buf, 0, 2);
	}

	protected void WriteInt32(Stream Stream, int Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 4);
		Buf[0] = (byte)Value;
		Buf[1] = (byte)(Value >> 8);
		Buf[2] = (byte)(Value >> 16);
		Buf[3] = (byte)(Value >> 24);
		Stream.Write(Buf, 0, 4);
	}

	protected void GetBytes32(Stream Stream, uint Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 4);
		Buf[0] = (byte)Value;
		Buf[1] = (byte)(Value >> 8);
		Buf[2] = (byte)(Value >> 16);
		Buf[3] = (byte)(Value >> 24);
		Stream.Write(Buf, 0, 4);
	}

	protected void WriteInt64(Stream Stream, long Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 8);
		Buf[0] = (byte)Value;
		Buf[1] = (byte)(Value >> 8);
		Buf[2] = (byte)(Value >> 16);
		Buf[3] = (byte)(Value >> 24);
		Buf[4] = (byte)(Value >> 32);
		Buf[5] = (byte)(Value >> 40);
		Buf[6] = (byte)(Value >> 48);
		Buf[7] = (byte)(Value >> 56);
		Stream.Write(Buf, 0, 8);
	}

	protected void WriteUnicodeStringPtr(Stream Stream, string Value)
	{
		byte[] Buf = Encoding.Unicode.GetBytes(Value);
		try
		{
			Stream.Write(Buf, 0, Buf != null ? Buf.Length : 0);
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}

		GetBytes16(Stream, 0);
	}

	protected void WriteUTF8String(Stream Stream, string Value)
	{
		if (SBStrUtils.__Global.StringIsEmpty(Value))
		{
			WriteInt32(Stream, 0);
			return;
		}

		byte[] Buf = null;
		try
		{
			Buf = Encoding.UTF8.GetBytes(Value);
			WriteInt32(Stream, Buf.Length);
			Stream.Write(Buf, 0, Buf.Length);
			if ((Buf.Length & 3) > 0)
			{
				int Count = 4 - (Buf.Length & 3);
				if (Buf.Length < 4)
				{
					SBUtils.__Global.SetLength(ref Buf, 4);
				}

				Buf[0] = 0;
				Buf[1] = 0;
				Buf[2] = 0;
				Buf[3] = 0;
				Stream.Write(Buf, 0, Count);
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	protected void WriteVersion(Stream Stream, SBOfficeCommon.TSBOfficeVersion Value)
	{
		byte[] Buf = null;
		SBUtils.__Global.SetLength(ref Buf, 4);
		Buf[0] = (byte)Value.Major;
		Buf[1] = (byte)(Value.Major >> 8);
		Buf[2] = (byte)Value.Minor;
		Buf[3] = (byte)(Value.Minor >> 8);
		Stream.Write(Buf, 0, 4);
	}

	protected TElOfficeBinaryObject()
	{
	}
}

public class TElOfficeDataSpaceMap : TElOfficeBinaryObject
{
	private SBLists.ArrayList FMapEntries;

	private int GetCount()
	{
		int Result = FMapEntries.Count;
		return Result;
	}

	private TElOfficeDataSpaceMapEntry GetMapEntry(int Index)
	{
		TElOfficeDataSpaceMapEntry Result;
		if ((Index >= 0) && (Index < Count))
		{
			Result = FMapEntries[Index] as TElOfficeDataSpaceMapEntry;
		}
		else
		{
			throw new SBOfficeCommon.EElOfficeError(733187, "Index out of bounds ({0})", Index);
		}

		return Result;
	}

	public TElOfficeDataSpaceMap()
	{
		FMapEntries = new SBLists.ArrayList();
	}

	public override void Destroy()
	{
		Clear();
		object Entries = FMapEntries;
		SBUtils.__Global.FreeAndNil(ref Entries);
		FMapEntries = (SBLists.ArrayList)Entries;
		base.Destroy();
	}

	public override void LoadFromStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
		}

		uint HeaderLength = ReadUInt32(Stream);
		if (HeaderLength != 8u)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733960, "Invalid DataSpacesMap header length");
		}

		uint EntryCount = ReadUInt32(Stream);
		while (EntryCount > 0u)
		{
			EntryCount--;
			TElOfficeDataSpaceMapEntry Entry = new TElOfficeDataSpaceMapEntry();
			try
			{
				Entry.LoadFromStream(Stream);
				Add(Entry);
			}
			catch (Exception)
			{
				object EntryObject = Entry;
				SBUtils.__Global.FreeAndNil(ref EntryObject);
				Entry = (TElOfficeDataSpaceMapEntry)EntryObject;
				throw;
			}
		}
	}

	public override void SaveToStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
		}

		GetBytes32(Stream, 8u);
		GetBytes32(Stream, (uint)FMapEntries.Count);
		for (int i = 0; i < FMapEntries.Count; i++)
		{
			(FMapEntries[i] as TElOfficeDataSpaceMapEntry).SaveToStream(Stream);
		}
	}

	public void Clear()
	{
		for (int i = 0; i < FMapEntries.Count; i++)
		{
			(FMapEntries[i] as TElOfficeDataSpaceMapEntry).Free();
			FMapEntries[i] = null;
		}

		FMapEntries.Clear();
	}

	public int Add(TElOfficeDataSpaceMapEntry AEntry)
	{
		int Result;
		if (AEntry != null)
		{
			Result = FMapEntries.Add(AEntry);
		}
		else
		{
			Result = -1;
		}

		return Result;
	}

	public void Insert(int Index, TElOfficeDataSpaceMapEntry AEntry)
	{
		if (AEntry != null)
		{
			FMapEntries.Insert(Index, AEntry);
		}
	}

	public void Delete(int Index)
	{
		if ((Index >= 0) && (Index < Count))
		{
			(FMapEntries[Index] as TElOfficeDataSpaceMapEntry).Free();
			FMapEntries.RemoveAt(Index);
		}
		else
		{
			throw new SBOfficeCommon.EElOfficeError(733187, "Index out of bounds ({0})", Index);
		}
	}

	public int Count
	{
		get { return GetCount(); }
	}

	[System.Runtime.CompilerServices.IndexerName("MapEntries")]
	public TElOfficeDataSpaceMapEntry this[int Index]
	{
		get { return GetMapEntry(Index); }
	}
}

public class TElOfficeDataSpaceDefinition : TElOfficeBinaryObject
{
	private SBStringList.TElStringList FTransformReferences;

	private int GetCount()
	{
		int Result = FTransformReferences.Count;
		return Result;
	}

	private string GetTransformReference(int Index)
	{
		string Result = FTransformReferences[Index];
		return Result;
	}

	public TElOfficeDataSpaceDefinition()
	{
		FTransformReferences = new SBStringList.TElStringList();
	}

	public override void Destroy()
	{
		Clear();
		object References = FTransformReferences;
		SBUtils.__Global.FreeAndNil(ref References);
		FTransformReferences = (SBStringList.TElStringList)References;
		base.Destroy();
	}

	public override void LoadFromStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
		}

		uint HeaderLength = ReadUInt32(Stream);
		if (HeaderLength != 8u)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733962, "Invalid DataSpacesDefinition header length");
		}

		uint ReferenceCount = ReadUInt32(Stream);
		while (ReferenceCount > 0u)
		{
			ReferenceCount--;
			string Reference = ReadUnicodeString(Stream);
			Add(Reference);
		}
	}

	public override void SaveToStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeWriteError(733956, "No Stream Available");
		}

		GetBytes32(Stream, 8u);
		GetBytes32(Stream, (uint)FTransformReferences.Count);
		for (int i = 0; i < FTransformReferences.Count; i++)
		{
			WriteUnicodeString(Stream, this[i]);
		}
	}

	public void Clear()
	{
		FTransformReferences.Clear();
	}

	public int Add(string ARef)
	{
		int Result = FTransformReferences.Add(ARef);
		return Result;
	}

	public void Insert(int Index, string ARef)
	{
		FTransformReferences.Insert(Index, ARef);
	}

	public void Delete(int Index)
	{
		FTransformReferences.RemoveAt(Index);
	}

	public int Count
	{
		get { return GetCount(); }
	}

	[System.Runtime.CompilerServices.IndexerName("TransformReferences")]
	public string this[int Index]
	{
		get { return GetTransformReference(Index); }
	}
}

public partial class TElOfficePowerPointRecordHeader : TElOfficeBinaryObject
{
	private byte FRecordVersion;
	private ushort FRecordInstance;
	private ushort FRecordType;
	private uint FRecordLength;

	public override void LoadFromStream(Stream Stream)
	{
		if (Stream == null)
		{
			throw new SBOfficeCommon.EElOfficeReadError(733956, "No Stream Available");
		}

		FRecordInstance = ReadUInt16(Stream);
		FRecordVersion = (byte)(FRecordInstance & 15);
		FRecordInstance >>= 4;
		FRecordType = ReadUInt16(Stream);
		FRecordLength = ReadUInt32(Stream);
	}

	public byte RecordVersion
	{
		get { return FRecordVersion; }
		set { FRecordVersion = value; }
	}

	public ushort RecordInstance
	{
		get { return FRecordInstance; }
		set { FRecordInstance = value; }
	}

	public ushort RecordType
	{
		get { return FRecordType; }
		set { FRecordType = value; }
	}

	public uint RecordLength
	{
		get { return FRecordLength; }
		set { FRecordLength = value; }
	}

	public TElOfficePowerPointRecordHeader()
	{
	}
}

}	// namespace SBOfficeBinaryCore
