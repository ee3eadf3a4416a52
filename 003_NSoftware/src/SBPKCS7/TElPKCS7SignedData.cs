/*
 * Models a PKCS#7 signed-data structure: signers, certificate, CRL and OCSP stores, a content
 * type, and content held as an ordered list of ASN.1 data sources. Content is read by
 * concatenating all parts, while serialization of the encapsulated content uses only the first
 * part through DataSource. PreSerialize caches DER blocks for certificates and CRLs and splits the
 * encapsulated-content encoding into the bytes before and after the content; both steps need
 * FOwner set and follow its UseImplicitContent and UseUndefSize options. SaveToBuffer and
 * SaveToStream let the owner's SaveSignedData build the whole tree and emit its first field.
 */
using System;
using SBASN1Tree;
using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBUtils;
using System.IO;
using SBLists;
using SBTypes;
using static SBUtils.__Global;

namespace SBPKCS7
{
	public class TElPKCS7SignedData : SBBaseClasses.TSBDisposableBase, IElPKCS7SignedDataCommon
	{
		internal int FVersion;

		internal ArrayList FSignerList;

		internal TElMemoryCertStorage FCertStorage;

		internal TElMemoryCRLStorage FCRLStorage;

		internal TElOCSPResponseStorage FOCSPStorage;

		internal TElPKCS7Message FOwner;

		internal byte[] FEncodedCertificates;

		internal byte[] FEncodedCRLs;

		/// <summary>
		/// Encoded bytes that precede the content bytes in the encapsulated-content structure, set
		/// by SerializeEnvelopedContent.
		/// </summary>
		internal byte[] FEnvelopedContentPrefix;

		/// <summary>
		/// Encoded bytes from the content end offset to the end of the stream; empty when there is
		/// no content.
		/// </summary>
		internal byte[] FEnvelopedContentPostfix;

		internal byte[] FEnvelopedContentPrefixDER;

		internal byte[] FContentType;

		/// <summary>
		/// Ordered TElASN1DataSource parts owned by this object and freed by ClearContentParts.
		/// </summary>
		internal ArrayList FContentParts;

		/// <summary>
		/// Non-null only while SerializeEnvelopedContent is writing; the write-begin and write-end
		/// handlers read its Position.
		/// </summary>
		internal MemoryStream FCurrContentSerializationStream;

		/// <summary>
		/// Stream position at which the content tag began writing its data, recorded by
		/// HandleContentTagContentWriteBegin.
		/// </summary>
		internal long FCurrContentSerializationStartOffset;

		internal long FCurrContentSerializationEndOffset;

		internal bool FIsMultipart;

		internal byte[] FRawMultipartContent;

		internal bool FPreserveCachedContent;

		internal bool FPreserveCachedElements;

		public TElPKCS7SignedData()
		{
			FCertStorage = new TElMemoryCertStorage(null);
			FCRLStorage = new TElMemoryCRLStorage();
			FOCSPStorage = new TElOCSPResponseStorage();
			FSignerList = new ArrayList();
			FContentParts = new ArrayList();
			FIsMultipart = false;
			// Starts with a zero-length raw multipart buffer rather than null.
			SetLength(ref FRawMultipartContent, 0);
			FPreserveCachedContent = false;
			FPreserveCachedElements = false;
		}

		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		/// <summary>
		/// Stores a clone made through DataSource.Clone, so the stored part is a separate object
		/// from the one passed in; returns Add's result.
		/// </summary>
		internal int AddContentPart(TElASN1DataSource DataSource)
		{
			TElASN1DataSource Source;
			int result;
			Source = new TElASN1DataSource();
			DataSource.Clone(Source);
			result = FContentParts.Add(Source);
			return result;
		}

		internal int AddContentPart(byte[] Data)
		{
			TElASN1DataSource Source;
			int result;
			Source = new TElASN1DataSource();
			Source.Init(Data);
			result = FContentParts.Add(Source);
			return result;
		}

		/// <summary>
		/// Uses the Size bytes of Buffer starting at StartIndex as a new part appended at the end.
		/// </summary>
		internal int AddContentPart(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1DataSource Source;
			int result;
			Source = new TElASN1DataSource();
			Source.Init(Buffer, StartIndex, Size);
			result = FContentParts.Add(Source);
			return result;
		}

		public int AddContentPart()
		{
			int result = FContentParts.Add(new TElASN1DataSource());
			return result;
		}

		internal TElMemoryCertStorage GetCertificates()
		{
			TElMemoryCertStorage result = FCertStorage;
			return result;
		}

		TElMemoryCertStorage IElPKCS7SignedDataCommon.GetCertificates() => GetCertificates();
		internal TElMemoryCRLStorage GetCRLs()
		{
			TElMemoryCRLStorage result = FCRLStorage;
			return result;
		}

		TElMemoryCRLStorage IElPKCS7SignedDataCommon.GetCRLs() => GetCRLs();
		internal TElOCSPResponseStorage GetOCSPs()
		{
			TElOCSPResponseStorage result = FOCSPStorage;
			return result;
		}

		TElOCSPResponseStorage IElPKCS7SignedDataCommon.GetOCSPs() => GetOCSPs();
		internal byte[] GetEncodedCertificates()
		{
			byte[] result = FEncodedCertificates;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEncodedCertificates() => GetEncodedCertificates();
		internal byte[] GetEncodedCRLs()
		{
			byte[] result = FEncodedCRLs;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEncodedCRLs() => GetEncodedCRLs();
		internal byte[] GetEnvelopedContentPrefix()
		{
			byte[] result = FEnvelopedContentPrefix;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefix() => GetEnvelopedContentPrefix();
		internal byte[] GetEnvelopedContentPostfix()
		{
			byte[] result = FEnvelopedContentPostfix;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPostfix() => GetEnvelopedContentPostfix();
		internal byte[] GetEnvelopedContentPrefixDER()
		{
			byte[] result = FEnvelopedContentPrefixDER;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetEnvelopedContentPrefixDER() => GetEnvelopedContentPrefixDER();
		internal int GetSignerCount()
		{
			int result = FSignerList.Count;
			return result;
		}

		int IElPKCS7SignedDataCommon.GetSignerCount() => GetSignerCount();

		internal int GetContentPartCount()
		{
			int result = FContentParts.Count;
			return result;
		}

		/// <summary>
		/// Concatenates each part's ToBuffer output in order, releasing each intermediate array;
		/// parts of 3 and 5 bytes give an 8-byte result, and no parts give an empty array.
		/// </summary>
		internal byte[] GetContent()
		{
			int i;
			byte[] PrevContent;
			byte[] result;
			result = EmptyArray();
			for (i = 0; i <= ContentPartCount - 1; i++)
			{
				PrevContent = result;
				result = SBConcatArrays(result, get_ContentParts(i).ToBuffer());
				ReleaseArray(ref PrevContent);
			}

			return result;
		}

		/// <summary>
		/// Replaces all existing parts with a single part wrapping Value.
		/// </summary>
		internal void SetContent(byte[] Value)
		{
			ClearContentParts();
			AddContentPart(Value);
		}

		/// <summary>
		/// Creates an empty part when there is none, so reading DataSource can grow the list;
		/// otherwise returns part 0 and ignores any later parts.
		/// </summary>
		internal TElASN1DataSource GetDataSource()
		{
			if (GetContentPartCount() == 0)
				FContentParts.Add(new TElASN1DataSource());
			return GetContentPart(0);
		}

		internal byte[] GetContentType()
		{
			byte[] result = FContentType;
			return result;
		}

		byte[] IElPKCS7SignedDataCommon.GetContentType() => GetContentType();
		internal void SetContentType(byte[] V)
		{
			FContentType = CloneArray(V);
		}

		void IElPKCS7SignedDataCommon.SetContentType(byte[] V)
		{
			SetContentType(V);
		}

		/// <summary>
		/// Rebuilds the [0] certificate and [1] CRL/OCSP encodings from the stores, keeping the
		/// existing ones only when PreserveCachedElements is set and one of them is non-empty.
		/// </summary>
		internal void SerializeCertsAndCRLs()
		{
			TElASN1ConstrainedTag Tmp;
			int Size;
			byte[] Buf;
			Buf = null;
			if ((FEncodedCertificates != null ? FEncodedCertificates.Length : 0) > 0 || (FEncodedCRLs != null ? FEncodedCRLs.Length : 0) > 0)
			{
				if (FPreserveCachedElements)
					return;
			}

			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (FCertStorage.Count > 0)
				{
					FOwner.SaveCertificates(FCertStorage, Tmp);
					Tmp.TagId = 0xA0;
					// Size 0 makes the first call report the length; the buffer is sized to it and
					// the second call writes the bytes.
					Size = 0;
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					FEncodedCertificates = CloneArray(Buf);
				}
				else
					FEncodedCertificates = EmptyArray();
				// Clears the certificate children so Tmp can carry the CRL block.
				Tmp.Clear();
				if (FCRLStorage.Count > 0 || FOCSPStorage.Count > 0)
				{
					FOwner.SaveCRLs(FCRLStorage, FOCSPStorage, Tmp);
					Tmp.TagId = 0xA1;
					Size = 0;
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					FEncodedCRLs = CloneArray(Buf);
				}
				else
					FEncodedCRLs = EmptyArray();
			}
			finally
			{
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Encodes the encapsulated content info, a SEQUENCE of the content-type OID and an
		/// optional [0] content, and caches only the bytes around the content.
		/// </summary>
		internal void SerializeEnvelopedContent()
		{
			TElASN1ConstrainedTag Tmp;
			TElASN1ConstrainedTag Tmp2;
			TElASN1SimpleTag Tag;
			int Size;
			byte[] Buf;
			byte[] Buf2;
			Buf = null;
			Buf2 = null;
			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tmp.TagId = 0x30;
				Tag = (Tmp.GetField(Tmp.AddField(false)) as TElASN1SimpleTag);
				Tag.TagId = 0x06;
				// A null or empty content type falls back to the PKCS#7 data OID.
				if ((FContentType != null ? FContentType.Length : 0) > 0)
					Tag.Content = CloneArray(FContentType);
				else
					Tag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;
				// With no content, the sequence holds only the OID and is stored whole as the
				// prefix, with an empty postfix.
				if (DataSource.Size > 0)
				{
					// Implicit mode puts the content directly in a [0] tag; otherwise [0] is
					// constructed and wraps an OCTET STRING (0x04) holding the content.
					if (FOwner.UseImplicitContent)
					{
						Tag = (Tmp.GetField(Tmp.AddField(false)) as TElASN1SimpleTag);
						Tag.TagId = 0xA0;
						DataSource.CloneVirtual(Tag.DataSource);
					}
					else
					{
						Tmp2 = (Tmp.GetField(Tmp.AddField(true)) as TElASN1ConstrainedTag);
						Tmp2.TagId = 0xA0;
						Tmp2.UndefSize = FOwner.UseUndefSize;
						Tag = (Tmp2.GetField(Tmp2.AddField(false)) as TElASN1SimpleTag);
						Tag.TagId = 0x04;
						DataSource.CloneVirtual(Tag.DataSource);
					}
					// The handlers record the stream position when the content tag starts and
					// finishes writing its data, marking where the content bytes lie.
					Tag.OnContentWriteBegin += HandleContentTagContentWriteBegin;
					Tag.OnContentWriteEnd += HandleContentTagContentWriteEnd;
					Tag.DataSource.SkipVirtualData = true;
					Tmp.UndefSize = FOwner.UseUndefSize;
					// Offsets are reset before each save so they only reflect this run.
					FCurrContentSerializationStartOffset = 0;
					FCurrContentSerializationEndOffset = 0;
					FCurrContentSerializationStream = new MemoryStream();
					try
					{
						Tmp.SaveToStream(FCurrContentSerializationStream);
						// Prefix is stream bytes from 0 up to the start offset; postfix runs from
						// the end offset to the stream's end. Example: length 50, start 20, end 35
						// give a 20-byte prefix and a 15-byte postfix.
						SetLength(ref Buf, (int)FCurrContentSerializationStartOffset);
						FCurrContentSerializationStream.Position = 0;
						FCurrContentSerializationStream.Read(Buf, 0, Buf != null ? (int)Buf.Length : 0);
						SetLength(ref Buf2, (int)(FCurrContentSerializationStream.Length - FCurrContentSerializationEndOffset));
						FCurrContentSerializationStream.Position = FCurrContentSerializationEndOffset;
						FCurrContentSerializationStream.Read(Buf2, 0, Buf2 != null ? (int)Buf2.Length : 0);
						FEnvelopedContentPrefix = CloneArray(Buf);
						FEnvelopedContentPostfix = CloneArray(Buf2);
					}
					finally
					{
						// The stream is freed in finally so it does not outlive this call even
						// when saving throws.
						FreeAndNil(ref FCurrContentSerializationStream);
					}
				}
				else
				{
					Tmp.UndefSize = FOwner.UseUndefSize;
					Size = 0;
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					Tmp.SaveToBuffer(ref Buf, 0, ref Size);
					SetLength(ref Buf, Size);
					FEnvelopedContentPrefix = CloneArray(Buf);
					FEnvelopedContentPostfix = EmptyArray();
				}
			}
			finally
			{
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Called by the content tag as it begins writing; valid only while
		/// FCurrContentSerializationStream is set.
		/// </summary>
		internal void HandleContentTagContentWriteBegin(object Sender)
		{
			FCurrContentSerializationStartOffset = FCurrContentSerializationStream.Position;
		}

		internal void HandleContentTagContentWriteEnd(object Sender)
		{
			FCurrContentSerializationEndOffset = FCurrContentSerializationStream.Position;
		}

		public TElPKCS7Signer GetSigner(int Index) => FSignerList[Index] as TElPKCS7Signer;

		[System.Runtime.CompilerServices.IndexerName("Signers")]
		public TElPKCS7Signer this[int Index] => GetSigner(Index);

		public TElASN1DataSource GetContentPart(int Index) => FContentParts[Index] as TElASN1DataSource;

		[System.Runtime.CompilerServices.SpecialName]
		public TElASN1DataSource get_ContentParts(int Index) => GetContentPart(Index);

		/// <summary>
		/// Frees the parts, the stores and each signer by repeatedly taking index 0 until the list
		/// is empty, then releases cached arrays before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			ClearContentParts();
			FreeAndNil(ref FContentParts);
			FreeAndNil(ref FCertStorage);
			FreeAndNil(ref FCRLStorage);
			FreeAndNil(ref FOCSPStorage);
			while (FSignerList.Count > 0)
			{
				((TElPKCS7Signer)FSignerList[0]).Free();
				FSignerList.RemoveAt(0);
			}

			FreeAndNil(ref FSignerList);
			ReleaseArrays(ref FEncodedCertificates, ref FEncodedCRLs, ref FEnvelopedContentPrefix, 
				ref FEnvelopedContentPostfix, ref FContentType, ref FRawMultipartContent);
			base.Destroy();
		}

		public void ClearContentParts()
		{
			int i;
			// Frees every part before clearing, since the list owns them.
			for (i = 0; i <= FContentParts.Count - 1; i++)
				((TElASN1DataSource)FContentParts[i]).Free();
			FContentParts.Clear();
		}

		public int AddSigner()
		{
			int result = FSignerList.Add(new TElPKCS7Signer());
			return result;
		}

		public bool RemoveSigner(int Index)
		{
			bool result;
			if (Index < FSignerList.Count)
			{
				((TElPKCS7Signer)FSignerList[Index]).Free();
				FSignerList.RemoveAt(Index);
				result = true;
			}
			else
				result = false;

			return result;
		}

		/// <summary>
		/// Has the owner build the whole signed-data tree into Tmp, then encodes its first field
		/// into a scratch buffer of the caller's Size; Size and the result come from that call, and
		/// bytes reach Buffer at StartIndex only on success. Returns false when the owner produced
		/// no fields.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElASN1ConstrainedTag Tmp;
			byte[] Buf;
			bool result;
			result = false;
			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveSignedData(Tmp);
				if (Tmp.Count > 0)
				{
					Buf = null;
					SetLength(ref Buf, Size);
					result = Tmp.GetField(0).SaveToBuffer(ref Buf, ref Size);
					if (result)
						SBMove(Buf, 0, Buffer, StartIndex, Size);

					ReleaseArray(ref Buf);
				}
			}
			finally
			{
				FreeAndNil(ref Tmp);
			}

			return result;
		}

		/// <summary>
		/// Builds the same owner-made tree as SaveToBuffer and writes its first field straight to
		/// Stream; nothing is written when the tree is empty.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			TElASN1ConstrainedTag Tmp;
			Tmp = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				FOwner.SaveSignedData(Tmp);
				if (Tmp.Count > 0)
					Tmp.GetField(0).SaveToStream(Stream);
			}
			finally
			{
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// When both flags are set, certificates and CRLs are serialized before the enveloped
		/// content.
		/// </summary>
		public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
		{
			if (SerializeCertsAndCrls)
				SerializeCertsAndCRLs();
			if (SerializeContent)
				SerializeEnvelopedContent();
		}


		public int Version
		{
			get
			{
				return FVersion;
			}

			set
			{
				FVersion = value;
			}
		}


		public int SignerCount => GetSignerCount();

		public TElMemoryCertStorage Certificates => GetCertificates();

		public TElMemoryCRLStorage CRLs => GetCRLs();

		public TElOCSPResponseStorage OCSPs => GetOCSPs();

		public byte[] Content
		{
			get => GetContent();
			set => SetContent(value);
		}

		public byte[] ContentType
		{
			get => GetContentType();
			set => SetContentType(value);
		}

		public int ContentPartCount => GetContentPartCount();

		/// <summary>
		/// Reading this property can add an empty content part.
		/// </summary>
		public TElASN1DataSource DataSource => GetDataSource();

		public byte[] EncodedCertificates => GetEncodedCertificates();

		public byte[] EncodedCRLs => GetEncodedCRLs();

		public byte[] EnvelopedContentPrefix => GetEnvelopedContentPrefix();

		public byte[] EnvelopedContentPostfix => GetEnvelopedContentPostfix();

		public byte[] EnvelopedContentPrefixDER => GetEnvelopedContentPrefixDER();

		public bool IsMultipart => FIsMultipart;

		public byte[] RawMultipartContent => FRawMultipartContent;

		public bool PreserveCachedContent
		{
			get
			{
				return FPreserveCachedContent;
			}

			set
			{
				FPreserveCachedContent = value;
			}
		}


		public bool PreserveCachedElements
		{
			get
			{
				return FPreserveCachedElements;
			}

			set
			{
				FPreserveCachedElements = value;
			}
		}
	}
}
