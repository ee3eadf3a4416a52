using System;
using System.IO;
using SBLists;
using SBPDFCore;
using SBSharedResource;

namespace SBPDFCore
{
	// Signature kinds as TElPDFSignature.SignatureType holds them (0 document, 1 FieldMDP, 2 DocMDP
	// certification, 3 timestamp); only the name the document's Close compares with stands here.
	public class TPDFSignatureType
	{
		public const short pstDocMDPSignatureType = 2;
	}
}

namespace SBPDF
{
	public partial class __Global
	{
		internal const string SPDFSecurityHandlerNotFound = "Security handler not found";

		internal const string SPDFEncodingHandlerNotFound = "Encoding handler not found";

		// Attribute identifiers of the values the document keeps in the additional data of an
		// asynchronous (DC) signing state: the offset of the Contents placeholder in the saved file,
		// its length in hex digits, and the caller's own data.
		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_OFFSET = SBUtils.__Global.BytesOfString("dcpdfsignatureoffset");

		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_LENGTH = SBUtils.__Global.BytesOfString("dcpdfsignaturelength");

		public static readonly byte[] SB_OID_DC_PDF_USER_DATA = SBUtils.__Global.BytesOfString("dcpdfuserdata");

		static __Global()
		{
			GlyphNamesStr = LatinGlyphNames;
			GlyphNamesIdx = LatinGlyphNameRuns;
			KnownSecurityHandlers = new ArrayList();
			KnownSecurityHandlersSynchronizer = new TElSharedResource();
			KnownEncodingHandlers = new ArrayList();
			KnownEncodingHandlersSynchronizer = new TElSharedResource();
		}

		// The registry keeps one instance per handler class: the lookups ask it for its name, its
		// kind (encryption/signature), the formats it supports and its metaclass. A class that is
		// already registered is not added twice.
		public static void RegisterSecurityHandler(TElPDFSecurityHandler.MetaClass HandlerClass)
		{
			if (HandlerClass == null)
			{
				return;
			}
			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try
			{
				for (int i = 0; i < KnownSecurityHandlers.Count; i++)
				{
					if (((TElPDFSecurityHandler)KnownSecurityHandlers[i]).GetMetaClass().ActualType() == HandlerClass.ActualType())
					{
						return;
					}
				}
				KnownSecurityHandlers.Add(HandlerClass.@new());
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}

		// Takes the handler of that class out of the registry; a class that is not registered is
		// left as it is.
		public static void UnregisterSecurityHandler(TElPDFSecurityHandler.MetaClass HandlerClass)
		{
			if (HandlerClass == null)
			{
				return;
			}
			KnownSecurityHandlersSynchronizer.WaitToWrite();
			try
			{
				for (int i = KnownSecurityHandlers.Count - 1; i >= 0; i--)
				{
					if (((TElPDFSecurityHandler)KnownSecurityHandlers[i]).GetMetaClass().ActualType() == HandlerClass.ActualType())
					{
						KnownSecurityHandlers.RemoveAt(i);
					}
				}
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
		}

		// Unit initialisation (the glue calls it before registering the handlers).
		public static void Initialize()
		{
			InternalInitialize();
		}

		// The standard 14 font a /BaseFont name stands for (ISO 32000-1, 9.6.2.2); psfUnknown for
		// any other font.
		internal static TSBPDFStandardType1Font GetPDFStandardType1Font(string BaseFont)
		{
			switch (BaseFont ?? "")
			{
				case "Helvetica": return TSBPDFStandardType1Font.psfHelvetica;
				case "Helvetica-Bold": return TSBPDFStandardType1Font.psfHelveticaBold;
				case "Helvetica-Oblique": return TSBPDFStandardType1Font.psfHelveticaOblique;
				case "Helvetica-BoldOblique": return TSBPDFStandardType1Font.psfHelveticaBoldOblique;
				case "Times-Roman": return TSBPDFStandardType1Font.psfTimesRoman;
				case "Times-Bold": return TSBPDFStandardType1Font.psfTimesBold;
				case "Times-Italic": return TSBPDFStandardType1Font.psfTimesItalic;
				case "Times-BoldItalic": return TSBPDFStandardType1Font.psfTimesBoldItalic;
				case "Courier": return TSBPDFStandardType1Font.psfCourier;
				case "Courier-Bold": return TSBPDFStandardType1Font.psfCourierBold;
				case "Courier-Oblique": return TSBPDFStandardType1Font.psfCourierOblique;
				case "Courier-BoldOblique": return TSBPDFStandardType1Font.psfCourierBoldOblique;
				case "Symbol": return TSBPDFStandardType1Font.psfSymbol;
				case "ZapfDingbats": return TSBPDFStandardType1Font.psfZapfDingbats;
				default: return TSBPDFStandardType1Font.psfUnknown;
			}
		}

		// Reads the character at Index of a UTF-16 string and moves Index past it: a surrogate pair
		// gives its code point and takes two units; a lone surrogate is returned as it stands.
		internal static uint UTF16ToUCS(string Str, ref int Index)
		{
			char C = Str[Index];
			Index++;
			if (char.IsHighSurrogate(C) && Index < Str.Length && char.IsLowSurrogate(Str[Index]))
			{
				uint Result = (uint)char.ConvertToUtf32(C, Str[Index]);
				Index++;
				return Result;
			}
			return C;
		}
	}

	public partial class TElPDFImage
	{
		// The mask colour ranges are kept as (min, max) pairs, one pair per colour component.
		protected internal int GetMaskColorComponentsMin(int Index)
		{
			if (FMaskColorComponents == null || Index < 0 || 2 * Index >= FMaskColorComponents.Count)
			{
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
			}
			return (int)FMaskColorComponents[2 * Index];
		}

		protected internal int GetMaskColorComponentsMax(int Index)
		{
			if (FMaskColorComponents == null || Index < 0 || 2 * Index + 1 >= FMaskColorComponents.Count)
			{
				throw new EElPDFError(720899, "Index out of bounds ({0})", Index);
			}
			return (int)FMaskColorComponents[2 * Index + 1];
		}
	}

	public partial class TElPDFSecurityHandler
	{
		// AES-CBC over a whole object: whole blocks go through the cipher, the rest waits in the
		// spool. For encryption the spool keeps 0..15 bytes, which FinalizeEncryptionAES pads into
		// the last block; for decryption it keeps the last whole block (1..16 bytes), whose padding
		// FinalizeDecryptionAES checks and strips. OutCount holds the room in OutBuffer on entry and
		// the bytes written on return; too little room gives false with OutCount set to the need.
		internal bool EncryptBlockAES(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			return ProcessBlockAES(true, InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
		}

		internal bool DecryptBlockAES(byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			return ProcessBlockAES(false, InBuffer, InStartIndex, InCount, ref OutBuffer, OutStartIndex, ref OutCount);
		}

		private bool ProcessBlockAES(bool Encrypt, byte[] InBuffer, int InStartIndex, int InCount, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
		{
			int SpoolLen = LengthOf(FSpool);
			int Total = SpoolLen + InCount;
			int Keep = Encrypt ? Total % 16 : (Total == 0 ? 0 : ((Total % 16 == 0) ? 16 : Total % 16));
			int Process = Total - Keep;
			if (OutCount < Process)
			{
				OutCount = Process;
				return false;
			}
			byte[] Data = new byte[Total];
			if (SpoolLen > 0)
			{
				Buffer.BlockCopy(FSpool, 0, Data, 0, SpoolLen);
			}
			if (InCount > 0)
			{
				Buffer.BlockCopy(InBuffer, InStartIndex, Data, SpoolLen, InCount);
			}
			int Written = Process;
			if (Process > 0)
			{
				if (Encrypt)
				{
					FCrypto.EncryptUpdate(Data, 0, Process, ref OutBuffer, OutStartIndex, ref Written);
				}
				else
				{
					FCrypto.DecryptUpdate(Data, 0, Process, ref OutBuffer, OutStartIndex, ref Written);
				}
			}
			FSpool = new byte[Keep];
			if (Keep > 0)
			{
				Buffer.BlockCopy(Data, Process, FSpool, 0, Keep);
			}
			OutCount = Written;
			return true;
		}

		// Usage-rights document hash, last section: the embedded files of the catalog's name tree,
		// ordered by name, each name and file specification hashed as objects.
		internal void HashEmbeddedFiles(SBHashFunction.TElHashFunction Context, ArrayList Stack)
		{
			TElPDFDictionary Root = FDocument.GetDocumentCatalog();
			if (Root == null)
			{
				return;
			}
			TElPDFDictionary Names = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Root, "Names", false);
			TElPDFDictionary Files = Names != null ? SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Names, "EmbeddedFiles", false) : null;
			if (Files == null)
			{
				return;
			}
			ArrayList Nodes = new ArrayList();
			ArrayList Pairs = new ArrayList();
			try
			{
				ExpandNameTree(Files, Nodes);
				for (int i = 0; i < Nodes.Count; i++)
				{
					TElPDFArray Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary((TElPDFDictionary)Nodes[i], "Names", false);
					if (Arr == null)
					{
						continue;
					}
					for (int j = 0; j + 1 < Arr.Count; j += 2)
					{
						TElPDFObject Name = Arr[j];
						if (Name is TElPDFRef && (Name as TElPDFRef).Obj != null)
						{
							Name = (Name as TElPDFRef).Obj.Obj;
						}
						if (Name is TElPDFString)
						{
							Pairs.Add(new TElPDFNameValuePair((TElPDFString)Name, Arr[j + 1]));
						}
					}
				}
				if (Pairs.Count > 1)
				{
					Pairs.Sort(new TEmbeddedFilesSortFunc());
				}
				for (int i = 0; i < Pairs.Count; i++)
				{
					TElPDFNameValuePair P = (TElPDFNameValuePair)Pairs[i];
					HashObject(Context, P.FName, Stack);
					HashObject(Context, P.FValue, Stack);
				}
			}
			finally
			{
				for (int i = 0; i < Pairs.Count; i++)
				{
					((TElPDFNameValuePair)Pairs[i]).Free();
				}
			}
		}
	}

	public partial class TElPDFDocument
	{
		private partial struct aec
		{
			// The widget appearance code reads the owning document under this name.
			public TElPDFDocument Document
			{
				get
				{
					return gwo;
				}
			}
		}

		private static TElPDFObject DerefObject(TElPDFObject Obj)
		{
			while (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
			{
				Obj = (Obj as TElPDFRef).Obj.Obj;
			}
			return Obj;
		}

		// True when a signature entry already stands for this signature dictionary.
		protected internal bool FindSignatureEntryByReference(TElPDFObject SigDict)
		{
			for (int i = 0; i < FSignatureEntries.Count; i++)
			{
				if ((FSignatureEntries[i] as TElPDFSignature).FObject == SigDict)
				{
					return true;
				}
			}
			return false;
		}

		// Fully qualified field name (ISO 32000-1, 12.7.3.2): the partial names (/T) of the field's
		// ancestors, joined by periods, followed by its own. Dict is the field or, for a signature
		// value, the signature dictionary itself, whose field is found through the form.
		protected internal string GetFullSignatureName(TElPDFDictionary Dict, string LocalName)
		{
			TElPDFDictionary Field = Dict;
			if (Field != null && SBPDFCore.__Global.GetNameObjectFromDictionary(Field, "Type", "", false) == "Sig")
			{
				Field = FindFieldOfSignature(Field);
				if (Field == null)
				{
					return LocalName;
				}
			}
			return GetFullFieldName(Field, LocalName);
		}

		private TElPDFDictionary FindFieldOfSignature(TElPDFDictionary SigDict)
		{
			TElPDFDictionary Catalog = GetDocumentCatalog();
			TElPDFDictionary Form = Catalog != null ? SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Catalog, "AcroForm", false) : null;
			TElPDFArray Fields = Form != null ? SBPDFCore.__Global.GetArrayObjectFromDictionary(Form, "Fields", false) : null;
			if (Fields == null)
			{
				return null;
			}
			ArrayList Queue = new ArrayList();
			for (int i = 0; i < Fields.Count; i++)
			{
				Queue.Add(Fields[i]);
			}
			for (int q = 0; q < Queue.Count && q < 100000; q++)
			{
				TElPDFDictionary F = DerefObject((TElPDFObject)Queue[q]) as TElPDFDictionary;
				if (F == null)
				{
					continue;
				}
				if (DerefObject(F.GetItemByName("V")) == SigDict)
				{
					return F;
				}
				TElPDFArray Kids = SBPDFCore.__Global.GetArrayObjectFromDictionary(F, "Kids", false);
				if (Kids != null)
				{
					for (int i = 0; i < Kids.Count; i++)
					{
						Queue.Add(Kids[i]);
					}
				}
			}
			return null;
		}

		// Attached files of the catalog's /Names /EmbeddedFiles name tree, in tree order: the name
		// string, the file specification (/F, /UF, /Desc, /AFRelationship) and its embedded file
		// stream (/EF /F, with /Subtype and the /Params size, dates and MD5 checksum). The data is
		// decoded only when the caller saves an attachment.
		protected internal void ExtractAttachedFilesInformation()
		{
			ClearAttachedFiles();
			TElPDFDictionary Names = GetDocumentNameDictionary();
			TElPDFDictionary Files = Names != null ? SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Names, "EmbeddedFiles", false) : null;
			if (Files == null)
			{
				return;
			}
			ArrayList Nodes = new ArrayList();
			FHandlerExpandNameTree(Files, Nodes);
			for (int n = 0; n < Nodes.Count; n++)
			{
				TElPDFArray Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary((TElPDFDictionary)Nodes[n], "Names", false);
				if (Arr == null)
				{
					continue;
				}
				for (int i = 0; i + 1 < Arr.Count; i += 2)
				{
					TElPDFString Name = DerefObject(Arr[i]) as TElPDFString;
					TElPDFDictionary Spec = DerefObject(Arr[i + 1]) as TElPDFDictionary;
					if (Name == null || Spec == null)
					{
						continue;
					}
					TElPDFFileAttachment Att = new TElPDFFileAttachment();
					Att.FObjectName = SBPDFCore.__Global.DecodeTextString(Name.BinaryValue);
					Att.FFilename = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Spec, "F", false));
					Att.FUnicodeFilename = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Spec, "UF", false));
					Att.FDescription = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Spec, "Desc", false));
					Att.FAssociatedFileRelationshipName = SBPDFCore.__Global.GetNameObjectFromDictionary(Spec, "AFRelationship", "", false);
					Att.FAttObj = Spec;
					Att.FNamesObj = Arr;
					TElPDFDictionary EF = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Spec, "EF", false);
					if (EF != null)
					{
						Att.FStreamObj = DerefObject(EF.GetItemByName("F")) as TElPDFStream;
						if (Att.FStreamObj == null)
						{
							Att.FStreamObj = DerefObject(EF.GetItemByName("UF")) as TElPDFStream;
						}
					}
					if (Att.FStreamObj != null)
					{
						TElPDFDictionary SD = Att.FStreamObj.Dict;
						Att.FSubType = SBPDFCore.__Global.GetNameObjectFromDictionary(SD, "Subtype", "", false);
						TElPDFDictionary Params = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(SD, "Params", false);
						if (Params != null)
						{
							Att.FSize = SBPDFCore.__Global.GetIntObjectFromDictionary(Params, "Size", 0, false);
							Att.FCreationDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Params, "CreationDate", false)));
							Att.FModificationDate = SBPDFCore.__Global.DecodePDFDate(SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Params, "ModDate", false)));
							Att.FMD5Checksum = SBPDFCore.__Global.GetStringObjectFromDictionary(Params, "CheckSum", false);
						}
					}
					Att.FModified = false;
					FAttachedFiles.Add(Att);
				}
			}
		}

		private void FHandlerExpandNameTree(TElPDFDictionary Dict, ArrayList List)
		{
			// Name tree nodes, the given node first, children after their parent.
			ArrayList Src = new ArrayList();
			Src.Add(Dict);
			List.Clear();
			while (Src.Count > 0 && List.Count < 100000)
			{
				TElPDFDictionary Node = (TElPDFDictionary)Src[0];
				Src.RemoveAt(0);
				List.Add(Node);
				TElPDFArray Kids = SBPDFCore.__Global.GetArrayObjectFromDictionary(Node, "Kids", false);
				if (Kids != null)
				{
					for (int i = Kids.Count - 1; i >= 0; i--)
					{
						TElPDFDictionary K = DerefObject(Kids[i]) as TElPDFDictionary;
						if (K != null && List.IndexOf(K) < 0)
						{
							Src.Insert(0, K);
						}
					}
				}
			}
		}

		// Brings the embedded-files name tree up to date with the attachment lists: removed
		// attachments leave their name tree array, new or re-initialised ones get an embedded file
		// stream (compressed, with /Params) and a file specification, and are entered into the
		// tree's root /Names array in name order (or replace their old entry). Returns true when
		// the document changed.
		protected internal bool RefreshAttachedFiles()
		{
			bool Changed = false;
			for (int i = 0; i < FRemovedAttachedFiles.Count; i++)
			{
				TElPDFFileAttachment Att = FRemovedAttachedFiles[i] as TElPDFFileAttachment;
				if (Att == null || Att.FNamesObj == null || Att.FAttObj == null)
				{
					continue;
				}
				for (int j = 0; j + 1 < Att.FNamesObj.Count; j += 2)
				{
					if (DerefObject(Att.FNamesObj[j + 1]) == Att.FAttObj)
					{
						Att.FNamesObj.Delete(j + 1);
						Att.FNamesObj.Delete(j);
						MarkChanged(Att.FNamesObj);
						Changed = true;
						break;
					}
				}
				Att.FNamesObj = null;
			}
			TElPDFArray RootNames = null;
			for (int i = 0; i < FAttachedFiles.Count; i++)
			{
				TElPDFFileAttachment Att = FAttachedFiles[i] as TElPDFFileAttachment;
				if (Att == null || !Att.FModified)
				{
					continue;
				}
				int ObjNum = 0, GenNum = 0;
				TElPDFStream Stm = SBPDFCore.__Global.CreateStream(FPDFFile);
				byte[] Data = SBUtils.__Global.EmptyArray();
				if (Att.FDataStream != null)
				{
					Data = Att.FDataStream.ToArray();
				}
				Stm.Stream = Data;
				SBPDFCore.__Global.AddNameObjectToDictionary(Stm.Dict, "Type", "EmbeddedFile", true);
				if ((Att.FSubType ?? "").Length > 0)
				{
					SBPDFCore.__Global.AddNameObjectToDictionary(Stm.Dict, "Subtype", Att.FSubType, true);
				}
				TElPDFDictionary Params = new TElPDFDictionary(FPDFFile);
				Params.Render = true;
				SBPDFCore.__Global.AddIntObjectToDictionary(Params, "Size", (int)Data.Length, true);
				if (!SBUtils.__Global.IsEmptyDateTime(Att.FCreationDate))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(Params, "CreationDate", SBUtils.__Global.BytesOfString(SBPDFCore.__Global.EncodePDFDate(Att.FCreationDate, false)), TPDFStringEncoding.seBinary, true);
				}
				if (!SBUtils.__Global.IsEmptyDateTime(Att.FModificationDate))
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(Params, "ModDate", SBUtils.__Global.BytesOfString(SBPDFCore.__Global.EncodePDFDate(Att.FModificationDate, false)), TPDFStringEncoding.seBinary, true);
				}
				if (SBUtils.__Global.Length(Att.FMD5Checksum) > 0)
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(Params, "CheckSum", Att.FMD5Checksum, TPDFStringEncoding.seHexadecimal, true);
				}
				Stm.Dict.Add("Params", Params);
				if (FCompress)
				{
					SBPDFCore.__Global.CompressStream(Stm, false);
				}
				CreateIndirectObject(Stm, ref ObjNum, ref GenNum);
				TElPDFDictionary EF = new TElPDFDictionary(FPDFFile);
				EF.Render = true;
				SBPDFCore.__Global.AddReferenceToDictionary(EF, "F", CreateReference(ObjNum, GenNum), true);

				TElPDFDictionary Spec = new TElPDFDictionary(FPDFFile);
				Spec.Render = true;
				string FileName = (Att.FFilename ?? "").Length > 0 ? Att.FFilename : Att.FObjectName;
				SBPDFCore.__Global.AddNameObjectToDictionary(Spec, "Type", "Filespec", true);
				SBPDFCore.__Global.AddStringObjectToDictionary(Spec, "F", SBPDFCore.__Global.EncodeTextString(FileName ?? ""), TPDFStringEncoding.seBinary, true);
				if ((Att.FUnicodeFilename ?? "").Length > 0)
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(Spec, "UF", SBPDFCore.__Global.EncodeTextString(Att.FUnicodeFilename), TPDFStringEncoding.seBinary, true);
				}
				if ((Att.FDescription ?? "").Length > 0)
				{
					SBPDFCore.__Global.AddStringObjectToDictionary(Spec, "Desc", SBPDFCore.__Global.EncodeTextString(Att.FDescription), TPDFStringEncoding.seBinary, true);
				}
				if ((Att.FAssociatedFileRelationshipName ?? "").Length > 0)
				{
					SBPDFCore.__Global.AddNameObjectToDictionary(Spec, "AFRelationship", Att.FAssociatedFileRelationshipName, true);
				}
				Spec.Add("EF", EF);
				CreateIndirectObject(Spec, ref ObjNum, ref GenNum);
				TElPDFRef SpecRef = CreateReference(ObjNum, GenNum);

				bool Replaced = false;
				if (Att.FNamesObj != null && Att.FAttObj != null)
				{
					for (int j = 0; j + 1 < Att.FNamesObj.Count; j += 2)
					{
						if (DerefObject(Att.FNamesObj[j + 1]) == Att.FAttObj)
						{
							Att.FNamesObj.Delete(j + 1);
							Att.FNamesObj.Insert(SpecRef, j + 1);
							MarkChanged(Att.FNamesObj);
							Replaced = true;
							break;
						}
					}
				}
				if (!Replaced)
				{
					if (RootNames == null)
					{
						RootNames = GetEmbeddedFilesRootNames();
					}
					if ((Att.FObjectName ?? "").Length == 0)
					{
						Att.FObjectName = FileName ?? "";
					}
					TElPDFString NameStr = new TElPDFString(FPDFFile);
					NameStr.BinaryValue = SBPDFCore.__Global.EncodeTextString(Att.FObjectName);
					int Pos = 0;
					while (Pos + 1 < RootNames.Count)
					{
						TElPDFString Other = DerefObject(RootNames[Pos]) as TElPDFString;
						if (Other != null && string.CompareOrdinal(SBUtils.__Global.StringOfBytes(Other.BinaryValue), SBUtils.__Global.StringOfBytes(NameStr.BinaryValue)) > 0)
						{
							break;
						}
						Pos += 2;
					}
					RootNames.Insert(NameStr, Pos);
					RootNames.Insert(SpecRef, Pos + 1);
					MarkChanged(RootNames);
					Att.FNamesObj = RootNames;
				}
				Att.FAttObj = Spec;
				Att.FStreamObj = Stm;
				Att.FModified = false;
				Changed = true;
			}
			return Changed;
		}

		// Fills in the signature just written by Save: the first entry that is not calculated yet
		// and has a Contents placeholder. The placeholder's place in the saved file gives the byte
		// range (everything but the hex string <...>), which is written over the padded ByteRange
		// array; the two ranges are hashed through the entry's handler and the signature (or, for
		// an asynchronous operation, the handler's pre-signature together with the placeholder's
		// offset and length and the caller's data) is written into the placeholder as hex digits.
		protected internal void InsertActualSignatureInformation(bool IncrementalUpdate)
		{
			TElPDFSignature Sig = null;
			for (int i = 0; i < FSignatureEntries.Count; i++)
			{
				TElPDFSignature S = FSignatureEntries[i] as TElPDFSignature;
				if (!S.FCalculated && S.FContentsObj != null && S.FByteRangeObj != null)
				{
					Sig = S;
					break;
				}
			}
			if (Sig == null)
			{
				return;
			}
			if (Sig.Handler == null)
			{
				throw new EElPDFSignatureError(721156, "No security handler available");
			}
			long ContentsStart = Sig.FContentsObj.Offset;
			long ContentsEnd = ContentsStart + Sig.FContentsObj.Size;
			long FileLen = FStream.Length;
			if (ContentsStart <= 0 || Sig.FContentsObj.Size < 2 || ContentsEnd > FileLen || Sig.FByteRangeObj.Offset <= 0)
			{
				throw new EElPDFSignatureError(721163, "Invalid signature contents");
			}
			string Range = "[0 " + ContentsStart.ToString() + " " + ContentsEnd.ToString() + " " + (FileLen - ContentsEnd).ToString();
			int RangeSize = (int)Sig.FByteRangeObj.Size;
			if (Range.Length + 1 > RangeSize)
			{
				throw new EElPDFSignatureError(721164, "Invalid signature byte range");
			}
			byte[] RangeBytes = SBUtils.__Global.BytesOfString(Range.PadRight(RangeSize - 1) + "]");
			gwh(FStream, Sig.FByteRangeObj.Offset, RangeBytes, 0, RangeBytes.Length);
			Sig.ClearByteRanges();
			Sig.AddByteRange(0, (int)ContentsStart);
			Sig.AddByteRange((int)ContentsEnd, (int)(FileLen - ContentsEnd));

			Sig.Handler.InitializeSigning(FPDFFile);
			Sig.Handler.BeginHashCalculation();
			gwi(Sig.Handler, 0, (int)ContentsStart);
			gwi(Sig.Handler, (int)ContentsEnd, (int)(FileLen - ContentsEnd));
			byte[] Hash = Sig.Handler.EndHashCalculation();
			int HexLen = (int)Sig.FContentsObj.Size - 2;
			byte[] Value;
			if (FAsyncMode)
			{
				SBRDN.TElRelativeDistinguishedName Data = new SBRDN.TElRelativeDistinguishedName();
				try
				{
					Data.Add(__Global.SB_OID_DC_PDF_SIGNATURE_OFFSET, SBUtils.__Global.BytesOfString(ContentsStart.ToString()));
					Data.Add(__Global.SB_OID_DC_PDF_SIGNATURE_LENGTH, SBUtils.__Global.BytesOfString(HexLen.ToString()));
					if (SBUtils.__Global.Length(FAsyncUserData) > 0)
					{
						Data.Add(__Global.SB_OID_DC_PDF_USER_DATA, FAsyncUserData);
					}
					Value = Sig.Handler.InitiateAsyncSign(Hash, 0, SBUtils.__Global.Length(Hash), FAsyncSignMethod, FAsyncPars, Data.SaveToBuffer(), ref FAsyncState);
				}
				finally
				{
					Data.Free();
				}
			}
			else
			{
				Value = Sig.Handler.SignHash(Hash, 0, SBUtils.__Global.Length(Hash));
			}
			WriteSignatureValue(Sig, ContentsStart, HexLen, Value);
			Sig.Handler.SigningCompleted(Sig.FContentsObj.Parent);
		}

		// Writes a signature value as hex digits into the Contents placeholder whose '<' is at
		// Offset, zero-filling the rest of the HexLen digits.
		private void WriteSignatureValue(TElPDFSignature Sig, long Offset, int HexLen, byte[] Value)
		{
			string Hex = SBUtils.__Global.BinaryToString(Value ?? SBUtils.__Global.EmptyArray());
			if (Hex.Length > HexLen)
			{
				throw new EElPDFError(721176, "No enough space for signature");
			}
			byte[] Bytes = SBUtils.__Global.BytesOfString(Hex.PadRight(HexLen, '0'));
			gwh(FStream, Offset + 1, Bytes, 0, Bytes.Length);
			Sig.FContentsObj.BinaryValue = SBUtils.__Global.CloneArray(Value ?? SBUtils.__Global.EmptyArray());
		}

		// After Update or Timestamp of a signature the file is not assembled again: each new value
		// is written in place into its signature's Contents string, which lies between the two
		// byte ranges the signature covers.
		protected internal void RefreshUpdatedSignatures()
		{
			for (int i = 0; i < FSignatureEntries.Count; i++)
			{
				TElPDFSignature Sig = FSignatureEntries[i] as TElPDFSignature;
				if (SBUtils.__Global.Length(Sig.FUpdatedSigValue) == 0)
				{
					continue;
				}
				if (Sig.ByteRangeCount != 2)
				{
					throw new EElPDFSignatureError(721164, "Invalid signature byte range");
				}
				long Offset = Sig[0].StartOffset + Sig[0].Count;
				int HexLen = Sig[1].StartOffset - (int)Offset - 2;
				if (HexLen <= 0 || Sig[1].StartOffset > FStream.Length)
				{
					throw new EElPDFSignatureError(721163, "Invalid signature contents");
				}
				WriteSignatureValue(Sig, Offset, HexLen, Sig.FUpdatedSigValue);
				SBUtils.__Global.ReleaseArray(ref Sig.FUpdatedSigValue);
			}
		}

		// Marks the object (and the indirect object holding it) to be written by the next save.
		private static void MarkChanged(TElPDFObject Obj)
		{
			Obj.Render = true;
			TElPDFObject P = Obj;
			while (P != null && !(P is TElPDFIndirect))
			{
				P.Render = true;
				P = P.Parent;
			}
			if (P is TElPDFIndirect)
			{
				(P as TElPDFIndirect).XrefAdd();
			}
		}

		// The /Names array of the embedded-files name tree's root, made (in a new /Names
		// dictionary of the catalog if need be) when the document has none.
		private TElPDFArray GetEmbeddedFilesRootNames()
		{
			TElPDFDictionary Catalog = GetDocumentCatalog();
			if (Catalog == null)
			{
				throw new EElPDFDocumentError(720969, "Invalid document catalog");
			}
			TElPDFDictionary Names = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Catalog, "Names", false);
			if (Names == null)
			{
				Names = new TElPDFDictionary(FPDFFile);
				Catalog.Add("Names", Names);
				MarkChanged(Names);
			}
			TElPDFDictionary Files = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Names, "EmbeddedFiles", false);
			if (Files == null)
			{
				Files = new TElPDFDictionary(FPDFFile);
				Names.Add("EmbeddedFiles", Files);
				MarkChanged(Files);
			}
			TElPDFArray Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(Files, "Names", false);
			if (Arr == null)
			{
				Arr = new TElPDFArray(FPDFFile);
				Files.Add("Names", Arr);
				MarkChanged(Arr);
			}
			return Arr;
		}
	}
}
