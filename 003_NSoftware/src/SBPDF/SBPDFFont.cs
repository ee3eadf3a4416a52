/*
 * Holds the revocation material kept for a PDF public-key signature (CRLs, OCSP responses,
 * certificates and extra naming attributes) and builds the PDF dictionaries for composite (Type0)
 * fonts, CID fonts, font descriptors and CID system info. The font objects turn their fields into
 * a dictionary in CreateDict or CreateFontDict, and AddToDocument registers that dictionary as an
 * indirect object, storing its object and generation numbers in FObjNum and FGenNum. Other
 * dictionaries point at a sub-object through those stored numbers, so a referenced object has to
 * be added before the object that refers to it. Byte payloads such as encoding data, glyph maps,
 * CID sets and font programs are each written as a separate compressed stream object and
 * referenced by number. Empty strings, empty arrays and zero or unset numbers are mostly left out
 * of the output.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBArray;
using SBPDFCore;
using SBPDFUtils;
using SBX509;
using SBX520Attributes;
using SBCustomCertStorage;
using SBCRL;
using SBRDN;
using SBLists;
using SBStrUtils;
namespace SBPDF
{
	/// <summary>
	/// Owns four containers, all created in the constructor and freed in Destroy; CRL entries are
	/// objects that this class frees itself, while OCSP responses are plain byte arrays.
	/// </summary>
	public class TElPDFPublicKeyRevocationInfo  : TSBDisposableBase
	{
		/// <summary>
		/// Each entry comes from AddCRL through the CRL object factory and is freed by RemoveCRL or
		/// ClearCRLs, so entries must not be freed by callers.
		/// </summary>
		protected internal ArrayList FCRLs;

		/// <summary>
		/// One byte array per response; a slot made by AddOCSPResponse holds an empty array until
		/// SetOCSPResponse fills it.
		/// </summary>
		protected internal TElByteArrayList FOCSPResponses;

		protected internal TElMemoryCertStorage FCertificates;

		protected internal TElRelativeDistinguishedName FOtherInfo;

		protected internal int GetCRLCount() {
			int Result;
			int Count;
			Count = FCRLs.Count;
			Result = Count;
			return Result;
		}

		protected internal int GetOCSPResponseCount() {
			int Result;
			int Count;
			Count = FOCSPResponses.Count;
			Result = Count;
			return Result;
		}

		/// <summary>
		/// There is no bounds check here, so an index outside 0..CRLCount-1 is handled by the list
		/// itself.
		/// </summary>
		public TElAbstractCRL GetCRL(int Index) {
			TElAbstractCRL Result;
			Result = FCRLs[Index] as TElAbstractCRL;
			return Result;
		}

		public byte[] GetOCSPResponse(int Index) {
			byte[] Result;
			byte[] temp;
			temp = FOCSPResponses[Index];
			Result = temp;
			return Result;
		}

		/// <summary>
		/// The slot must already exist, so a new response is stored by calling AddOCSPResponse for
		/// an index and then setting that index, as Assign does.
		/// </summary>
		public void SetOCSPResponse(int Index, byte[] Value) {
			FOCSPResponses[Index] = Value;
		}

		public TElPDFPublicKeyRevocationInfo() {
			FCRLs = new ArrayList();
			FOCSPResponses = new TElByteArrayList();
			FOtherInfo = new TElRelativeDistinguishedName();
			FCertificates = new TElMemoryCertStorage(null);
		}

		/// <summary>
		/// ClearCRLs runs before the list is freed so each CRL object is freed first. FreeAndNil
		/// needs a ref of type object, so each field goes through temp and is cast back, which
		/// leaves it null.
		/// </summary>
		public override void Destroy() {
			ClearCRLs();
			ClearOCSPResponses();
			object temp;
			temp = FCertificates;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCertificates = temp as TElMemoryCertStorage;
			temp = FCRLs;
			SBUtils.__Global.FreeAndNil(ref temp);
			FCRLs = temp as ArrayList;
			temp = FOCSPResponses;
			SBUtils.__Global.FreeAndNil(ref temp);
			FOCSPResponses = temp as TElByteArrayList;
			temp = FOtherInfo;
			SBUtils.__Global.FreeAndNil(ref temp);
			FOtherInfo = temp as TElRelativeDistinguishedName;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the current contents with a copy of Source.
		/// </summary>
		public void Assign(TElPDFPublicKeyRevocationInfo Source) {
			this.Assign(Source, true);
		}

		/// <summary>
		/// With Clear false the source items are appended, and duplicates are not filtered: a
		/// target holding 2 CRLs that takes a source with 1 ends with 3. Each CRL is copied into a
		/// new factory object, and each OCSP response is copied by adding a slot and then setting
		/// it.
		/// </summary>
		public void Assign(TElPDFPublicKeyRevocationInfo Source, bool Clear) {
			int i;
			int TempI;
			if (Clear) {
				this.Clear();
			}
			// Certificates are exported from the source storage into this one rather than shared.
			Source.FCertificates.ExportTo(this.FCertificates);
			int index;
			for (i = 0, TempI = Source.FCRLs.Count - 1; i <= TempI; i++) {
				index = this.AddCRL();
				try {
					this[index].Assign(Source.FCRLs[i] as TElAbstractCRL);
				}
				catch (Exception ex) {
					// When the global handler returns true the exception propagates and the copy
					// stops partway; otherwise the loop goes on.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
						throw ;
					// Drops the slot whose copy failed, so no blank CRL is left in the list.
					this.RemoveCRL(index);
				}
			}
			for (i = 0, TempI = Source.FOCSPResponses.Count - 1; i <= TempI; i++) {
				index = this.AddOCSPResponse();
				this.set_OCSPResponses(index, Source.get_OCSPResponses(i));
			}
			FOtherInfo.Assign(Source.FOtherInfo);
		}

		/// <summary>
		/// Returns the index of a new, empty CRL, which the caller fills through the CRLs indexer.
		/// </summary>
		public int AddCRL() {
			int Result;
			int result;
			result = FCRLs.Add(SBCRL.__Global.CRLObjectFactory().CreateDefaultCRLObject());
			Result = result;
			return Result;
		}

		/// <summary>
		/// Frees the CRL before removing it; entries after Index move down by one.
		/// </summary>
		public void RemoveCRL(int Index) {
			(FCRLs[Index] as TElCertificateRevocationList).Free();
			FCRLs.RemoveAt(Index);
		}

		/// <summary>
		/// Each object is freed and its slot nulled before the list is emptied, so no freed object
		/// stays reachable through the list.
		/// </summary>
		public void ClearCRLs() {
			for (int i = 0, TempI1 = FCRLs.Count - 1; i <= TempI1; i++) {
				(FCRLs[i] as TElCertificateRevocationList).Free();
				FCRLs[i] = null;
			}
			FCRLs.Clear();
		}

		/// <summary>
		/// Uses SameCRL with true on each stored CRL and stops at the first match; an empty list
		/// gives false.
		/// </summary>
		public bool ContainsCRL(TElAbstractCRL Crl) {
			bool Result;
			Result = false;
			for (int i = 0, TempI1 = FCRLs.Count - 1; i <= TempI1; i++) {
				if (this[i].SameCRL(Crl, true)) {
					Result = true;
					break;
				}
			}
			return Result;
		}

		/// <summary>
		/// Appends an empty array and returns its index for a later SetOCSPResponse.
		/// </summary>
		public int AddOCSPResponse() {
			int Result;
			Result = FOCSPResponses.Add(SBUtils.__Global.EmptyArray());
			return Result;
		}

		public void RemoveOCSPResponse(int Index) {
			FOCSPResponses.Delete(Index);
		}

		public void ClearOCSPResponses() {
			FOCSPResponses.Clear();
		}

		/// <summary>
		/// Matches by bytes, not by reference. A null array counts as length 0, and the lengths
		/// must be equal before CompareMem reads ResponseLength bytes. For example, with stored
		/// lengths 10 and 12 and a 12-byte search, only the second entry is compared.
		/// </summary>
		public bool ContainsOCSPResponse(byte[] Response) {
			bool Result;
			byte[] StoredResponse;
			int ResponseLength;
			Result = false;
			StoredResponse = SBUtils.__Global.EmptyArray();
			try {
				ResponseLength = (Response != null? Response.Length : 0);
				for (int i = 0, TempI1 = OCSPResponseCount - 1; i <= TempI1; i++) {
					StoredResponse = get_OCSPResponses(i);
					if ((ResponseLength == (StoredResponse != null? StoredResponse.Length : 0)) && SBUtils.__Global.CompareMem(Response, 0, StoredResponse, 0, ResponseLength)) {
						Result = true;
						break;
					}
				}
			}
			finally
			{
				// Runs whether the loop ends on a match, at the end or by an exception.
				SBUtils.__Global.ReleaseArray(ref StoredResponse);
			}
			return Result;
		}

		/// <summary>
		/// Empties all four containers, freeing the CRL objects on the way.
		/// </summary>
		public void Clear() {
			FCertificates.Clear();
			ClearCRLs();
			ClearOCSPResponses();
			FOtherInfo.Clear();
		}

		/// <summary>
		/// Gives true only when certificates, OCSP responses, CRLs and other-info attributes are
		/// all empty.
		/// </summary>
		public bool IsEmpty() {
			bool Result;
			Result = ((FCertificates.Count == 0) && (FOCSPResponses.Count == 0) && (FCRLs.Count == 0) && (FOtherInfo.Count == 0));
			return Result;
		}
		/// <summary>
		/// A read-only indexer exposed under the name CRLs; it goes through GetCRL.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CRLs")]
		public TElAbstractCRL this [int Index]
		{
			get { return GetCRL(Index); }
		}
		/// <summary>
		/// This accessor pair gives indexed access to the OCSP responses; Assign copies responses
		/// through it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_OCSPResponses(int Index)
		{
			return GetOCSPResponse(Index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_OCSPResponses(int Index, byte[] value)
		{
			SetOCSPResponse(Index, value);
		}
		public int CRLCount {
			get { return GetCRLCount(); }
		}

		public int OCSPResponseCount
		{
			get { return GetOCSPResponseCount(); }
		}

		public TElMemoryCertStorage Certificates
		{
			get { return FCertificates; }
		}

		public TElRelativeDistinguishedName OtherInfo
		{
			get { return FOtherInfo; }
		}
	}

	/// <summary>
	/// Writes a Type0 font: the base dictionary plus an Encoding entry and a one-element
	/// DescendantFonts array.
	/// </summary>
	public class TElPDFCompositeFont  : TElPDFCustomFont
	{
		/// <summary>
		/// A single descendant font, even though the output key is an array. It is only referenced:
		/// Destroy drops it without freeing it.
		/// </summary>
		protected internal TElPDFCustomFont FDescendantFonts;

		/// <summary>
		/// The encoding as a name; it is used only when FEncodingData is empty.
		/// </summary>
		protected internal string FEncoding;

		/// <summary>
		/// Raw encoding bytes. When present they are written as a stream and take precedence over
		/// FEncoding.
		/// </summary>
		protected internal byte[] FEncodingData;

		/// <summary>
		/// Builds on the base font dictionary, then adds Encoding and DescendantFonts, adding the
		/// descendant font to the document first if it has not been added.
		/// </summary>
		protected internal override TElPDFDictionary CreateFontDict(TElPDFDocument Doc) {
			TElPDFDictionary Result;
			TElPDFArray DescendantFontsArray;
			TElPDFStream Stream;
			int ObjNum = 0;
			int GenNum = 0;
			Result = base.CreateFontDict(Doc);
			// When both forms are set, the data wins. For example, with a name and 200 bytes of
			// data, only a stream reference is written under Encoding.
			if ((FEncodingData != null? FEncodingData.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FEncodingData;
				SBPDFCore.__Global.CompressStream(Stream, false);
				// CreateIndirectObject fills ObjNum and GenNum, and the reference below is built
				// from them.
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "Encoding", Doc.CreateReference(ObjNum, GenNum));
			}
			else {
				if ((FEncoding != null? FEncoding.Length : 0) > 0) {
					SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Encoding", FEncoding);
				}
			}
			// A null descendant means no DescendantFonts key is written at all.
			if (FDescendantFonts != null) {
				// FObjNum 0 means the descendant has not been added yet; checking it keeps an
				// already-added descendant from being written a second time.
				if (FDescendantFonts.FObjNum == 0) {
					FDescendantFonts.AddToDocument(Doc);
				}
				DescendantFontsArray = new TElPDFArray(Doc.FPDFFile);
				DescendantFontsArray.Render = true;
				DescendantFontsArray.Add(Doc.CreateReference(FDescendantFonts.FObjNum, FDescendantFonts.FGenNum));
				Result.Add(SBUtils.__Global.BytesOfString("DescendantFonts"), DescendantFontsArray);
			}
			return Result;
		}

		public TElPDFCompositeFont()
		 : base() {
			// The base dictionary writes this subtype.
			FSubtype = "Type0";
			FEncoding = SBStrUtils.__Global.EmptyString;
			FDescendantFonts = null;
			SBUtils.__Global.SetLength(ref FEncodingData, 0);
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FEncodingData);
			SBUtils.__Global.ReleaseString(ref FEncoding);
			FDescendantFonts = null;
			base.Destroy();
		}

		public TElPDFCustomFont DescendantFonts
		{
			get { return FDescendantFonts; }
			set { FDescendantFonts = value; }
		}

		public string Encoding
		{
			get { return FEncoding; }
			set { FEncoding = value; }
		}

		public byte[] EncodingData
		{
			get { return FEncodingData; }
			set { FEncodingData = value; }
		}
	}

	/// <summary>
	/// Writes a CID font dictionary whose system info and descriptor are referenced by their stored
	/// object numbers, with optional width and glyph-map entries.
	/// </summary>
	public class TElPDFCIDFont  : TElPDFCustomFont
	{
		protected internal TElPDFCIDSystemInfo FCIDSystemInfo;

		protected internal TElPDFCIDFontDescriptor FFontDescriptor;

		/// <summary>
		/// Default width, written as DW only when it is greater than 0.
		/// </summary>
		protected internal int FDW;

		protected internal TElPDFMetricW FW;

		/// <summary>
		/// Written as DW2 only when it holds exactly two values.
		/// </summary>
		protected internal int[] FDW2;

		protected internal TElPDFMetricW2 FW2;

		/// <summary>
		/// The CIDToGIDMap as a name; it is used only when FCIDToGIDMapData is empty.
		/// </summary>
		protected internal string FCIDToGIDMap;

		protected internal byte[] FCIDToGIDMapData;

		protected internal override TElPDFDictionary CreateFontDict(TElPDFDocument Doc) {
			TElPDFDictionary Result;
			TElPDFArray A;
			TElPDFStream Stream;
			int ObjNum = 0;
			int GenNum = 0;
			Result = base.CreateFontDict(Doc);
			// System info and descriptor are not added here, so the caller must call AddToDocument
			// on them beforehand; otherwise these references carry their initial numbers of 0.
			if (FCIDSystemInfo != null) {
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "CIDSystemInfo", Doc.CreateReference(FCIDSystemInfo.FObjNum, FCIDSystemInfo.FGenNum));
			}
			if (FFontDescriptor != null) {
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "FontDescriptor", Doc.CreateReference(FFontDescriptor.FObjNum, FFontDescriptor.FGenNum));
			}
			if (FDW > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "DW", FDW);
			}
			// W is written only when the metric holds entries; its array is built by the metric
			// object itself.
			if (FW.FCount > 0) {
				Result.Add(SBUtils.__Global.BytesOfString("W"), FW.CreateWidthArray(Doc));
			}
			// For example, {880, -1000} becomes a two-number array, while arrays of length 1 or 3
			// are skipped without error.
			if ((FDW2 != null? FDW2.Length : 0) == 2) {
				A = new TElPDFArray(Doc.FPDFFile);
				A.Render = true;
				SBPDFCore.__Global.AddIntObjectToArray(A, FDW2[0]);
				SBPDFCore.__Global.AddIntObjectToArray(A, FDW2[1]);
				Result.Add(SBUtils.__Global.BytesOfString("DW2"), A);
			}
			if (FW2.FCount > 0) {
				Result.Add(SBUtils.__Global.BytesOfString("W2"), FW2.CreateWidthArray(Doc));
			}
			// Same precedence as Encoding in the composite font: map bytes become a compressed
			// stream, and the name is the fallback.
			if ((this.CIDToGIDMapData != null? this.CIDToGIDMapData.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FCIDToGIDMapData;
				SBPDFCore.__Global.CompressStream(Stream, false);
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "CIDToGIDMap", Doc.CreateReference(ObjNum, GenNum));
			}
			else {
				if ((this.CIDToGIDMap != null? this.CIDToGIDMap.Length : 0) > 0) {
					SBPDFCore.__Global.AddNameObjectToDictionary(Result, "CIDToGIDMap", FCIDToGIDMap);
				}
			}
			return Result;
		}

		/// <summary>
		/// W and W2 are created here and owned by the font, so Destroy frees them.
		/// </summary>
		public TElPDFCIDFont()
		 : base() {
			FCIDToGIDMap = SBStrUtils.__Global.EmptyString;
			SBUtils.__Global.SetLength(ref FCIDToGIDMapData, 0);
			FW = new TElPDFMetricW();
			FW2 = new TElPDFMetricW2();
			FCIDSystemInfo = null;
			FFontDescriptor = null;
			FDW = 0;
			SBUtils.__Global.SetLength(ref FDW2, 0);
		}

		/// <summary>
		/// The metric objects are freed, but the system info and descriptor are only dropped,
		/// because the font does not own them.
		/// </summary>
		public override void Destroy() {
			object temp;
			temp = FW;
			SBUtils.__Global.FreeAndNil(ref temp);
			FW = temp as TElPDFMetricW;
			temp = FW2;
			SBUtils.__Global.FreeAndNil(ref temp);
			FW2 = temp as TElPDFMetricW2;
			SBUtils.__Global.ReleaseString(ref FCIDToGIDMap);
			SBUtils.__Global.ReleaseArray(ref FCIDToGIDMapData);
			SBUtils.__Global.ReleaseArray(ref FDW2);
			FCIDSystemInfo = null;
			FFontDescriptor = null;
			base.Destroy();
		}

		public TElPDFCIDSystemInfo CIDSystemInfo
		{
			get { return FCIDSystemInfo; }
			set { FCIDSystemInfo = value; }
		}

		public TElPDFCIDFontDescriptor FontDescriptor
		{
			get { return FFontDescriptor; }
			set { FFontDescriptor = value; }
		}

		public int DW
		{
			get { return FDW; }
			set { FDW = value; }
		}

		public TElPDFMetricW W
		{
			get { return FW; }
		}

		public int[] DW2
		{
			get { return FDW2; }
			set { FDW2 = value; }
		}

		public TElPDFMetricW2 W2
		{
			get { return FW2; }
			set { FW2 = value; }
		}

		public string CIDToGIDMap
		{
			get { return FCIDToGIDMap; }
			set { FCIDToGIDMap = value; }
		}

		public byte[] CIDToGIDMapData
		{
			get { return FCIDToGIDMapData; }
			set { FCIDToGIDMapData = value; }
		}
	}

	/// <summary>
	/// Extends the base font descriptor with the Lang and CIDSet entries.
	/// </summary>
	public class TElPDFCIDFontDescriptor  : TElPDFFontDescriptor
	{
		protected internal string FLang;

		protected internal byte[] FCIDSet;

		/// <summary>
		/// The base dictionary is built first and the CID-specific keys are added to it.
		/// </summary>
		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc) {
			TElPDFDictionary Result;
			TElPDFStream Stream;
			int ObjNum = 0;
			int GenNum = 0;
			Result = base.CreateDict(Doc);
			if ((FLang != null? FLang.Length : 0) > 0) {
				SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Lang", FLang);
			}
			// The CID set bytes go into their own compressed stream object, referenced by number.
			if ((FCIDSet != null? FCIDSet.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FCIDSet;
				SBPDFCore.__Global.CompressStream(Stream, false);
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "CIDSet", Doc.CreateReference(ObjNum, GenNum));
			}
			return Result;
		}

		public TElPDFCIDFontDescriptor()
		 : base() {
			FLang = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FLang);
			base.Destroy();
		}

		public string Lang
		{
			get { return FLang; }
			set { FLang = value; }
		}

		public byte[] CIDSet
		{
			get { return FCIDSet; }
			set { FCIDSet = value; }
		}
	}

	/// <summary>
	/// Writes a FontDescriptor dictionary from metrics, flags and optional embedded font programs.
	/// </summary>
	public class TElPDFFontDescriptor  : TElPDFCustomFontObject
	{
		protected internal string FFontName;

		protected internal string FFontFamily;

		protected internal string FFontStretch;

		protected internal int FFontWeight;

		protected internal int FFlags;

		protected internal int FFontBBoxX1;

		protected internal int FFontBBoxX2;

		protected internal int FFontBBoxY1;

		protected internal int FFontBBoxY2;

		protected internal double FItalicAngle;

		protected internal int FAscent;

		protected internal int FDescent;

		protected internal int FLeading;

		protected internal int FCapHeight;

		protected internal int FXHeight;

		protected internal int FStemV;

		protected internal int FStemH;

		protected internal int FAvgWidth;

		protected internal int FMaxWidth;

		protected internal int FMissingWidth;

		protected internal byte[] FFontFile;

		protected internal byte[] FFontFile2;

		protected internal byte[] FFontFile3;

		protected internal string FCharSet;

		/// <summary>
		/// Type, FontName, Flags and ItalicAngle are always written; every other entry is written
		/// only when it is set.
		/// </summary>
		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc) {
			TElPDFDictionary Result;
			TElPDFStream Stream;
			int ObjNum = 0;
			int GenNum = 0;
			Result = new TElPDFDictionary(Doc.FPDFFile);
			Result.Render = true;
			SBPDFCore.__Global.AddNameObjectToDictionary(Result, "Type", "FontDescriptor");
			// FontName is written even when empty, unlike the optional string entries below.
			SBPDFCore.__Global.AddNameObjectToDictionary(Result, "FontName", FFontName);
			if ((FFontFamily != null? FFontFamily.Length : 0) > 0) {
				// The family is encoded as a PDF text string and written in binary string form;
				// CharSet below is handled the same way.
				SBPDFCore.__Global.AddStringObjectToDictionary(Result, "FontFamily", SBPDFCore.__Global.EncodeTextString(FFontFamily), TPDFStringEncoding.seBinary);
			}
			if ((FFontStretch != null? FFontStretch.Length : 0) > 0) {
				SBPDFCore.__Global.AddNameObjectToDictionary(Result, "FontStretch", FFontStretch);
			}
			if (FFontWeight > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "FontWeight", FFontWeight);
			}
			SBPDFCore.__Global.AddIntObjectToDictionary(Result, "Flags", FFlags);
			// The box is written only when at least one coordinate is not 0. The default
			// all-zero box is left out.
			if ((FFontBBoxX1 != 0) || (FFontBBoxY1 != 0) || (FFontBBoxX2 != 0) || (FFontBBoxY2 != 0)) {
				SBPDFCore.__Global.AddRectangleObjectToDictionary(Result, "FontBBox", FFontBBoxX1, FFontBBoxY1, FFontBBoxX2, FFontBBoxY2);
			}
			SBPDFCore.__Global.AddRealObjectToDictionary(Result, "ItalicAngle", FItalicAngle);
			// Ascent and Descent are tested with != 0, so a negative value is still written; the
			// metrics below need a value greater than 0.
			if (FAscent != 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "Ascent", FAscent);
			}
			if (FDescent != 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "Descent", FDescent);
			}
			if (FLeading > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "Leading", FLeading);
			}
			if (FCapHeight > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "CapHeight", FCapHeight);
			}
			if (FXHeight > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "XHeight", FXHeight);
			}
			if (FStemV > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "StemV", FStemV);
			}
			if (FStemH > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "StemH", FStemH);
			}
			if (FAvgWidth > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "AvgWidth", FAvgWidth);
			}
			if (FMaxWidth > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "MaxWidth", FMaxWidth);
			}
			if (FMissingWidth > 0) {
				SBPDFCore.__Global.AddIntObjectToDictionary(Result, "MissingWidth", FMissingWidth);
			}
			// Each non-empty font program gets its own compressed stream object. ObjNum and GenNum
			// are reused for each stream, since each reference is built right after its object is
			// created.
			if ((FFontFile != null? FFontFile.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FFontFile;
				SBPDFCore.__Global.CompressStream(Stream, false);
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "FontFile", Doc.CreateReference(ObjNum, GenNum));
			}
			if ((FFontFile2 != null? FFontFile2.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FFontFile2;
				SBPDFCore.__Global.CompressStream(Stream, false);
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "FontFile2", Doc.CreateReference(ObjNum, GenNum));
			}
			if ((FFontFile3 != null? FFontFile3.Length : 0) > 0) {
				Stream = SBPDFCore.__Global.CreateStream(Doc.FPDFFile);
				Stream.Stream = FFontFile3;
				SBPDFCore.__Global.CompressStream(Stream, false);
				Doc.CreateIndirectObject(Stream, ref ObjNum, ref GenNum);
				SBPDFCore.__Global.AddReferenceToDictionary(Result, "FontFile3", Doc.CreateReference(ObjNum, GenNum));
			}
			if ((FCharSet != null? FCharSet.Length : 0) > 0) {
				SBPDFCore.__Global.AddStringObjectToDictionary(Result, "CharSet", SBPDFCore.__Global.EncodeTextString(FCharSet), TPDFStringEncoding.seBinary);
			}
			return Result;
		}

		public TElPDFFontDescriptor()
		 : base() {
			FFontName = SBStrUtils.__Global.EmptyString;
			FFontFamily = SBStrUtils.__Global.EmptyString;
			FFontStretch = SBStrUtils.__Global.EmptyString;
			FCharSet = SBStrUtils.__Global.EmptyString;
			FFontWeight = 0;
			FFlags = 0;
			FFontBBoxX1 = 0;
			FFontBBoxX2 = 0;
			FFontBBoxY1 = 0;
			FFontBBoxY2 = 0;
			FItalicAngle = 0;
			FAscent = 0;
			FDescent = 0;
			FLeading = 0;
			FCapHeight = 0;
			FXHeight = 0;
			FStemV = 0;
			FStemH = 0;
			FAvgWidth = 0;
			FMaxWidth = 0;
			FMissingWidth = 0;
			SBUtils.__Global.SetLength(ref FFontFile, 0);
			SBUtils.__Global.SetLength(ref FFontFile2, 0);
			SBUtils.__Global.SetLength(ref FFontFile3, 0);
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseArray(ref FFontFile);
			SBUtils.__Global.ReleaseArray(ref FFontFile2);
			SBUtils.__Global.ReleaseArray(ref FFontFile3);
			SBUtils.__Global.ReleaseString(ref FFontName);
			SBUtils.__Global.ReleaseString(ref FFontFamily);
			SBUtils.__Global.ReleaseString(ref FFontStretch);
			SBUtils.__Global.ReleaseString(ref FCharSet);
			base.Destroy();
		}

		public string FontName
		{
			get { return FFontName; }
			set { FFontName = value; }
		}

		public string FontFamily
		{
			get { return FFontFamily; }
			set { FFontFamily = value; }
		}

		public string FontStretch
		{
			get { return FFontStretch; }
			set { FFontStretch = value; }
		}

		public int FontWeight
		{
			get { return FFontWeight; }
			set { FFontWeight = value; }
		}

		public int Flags
		{
			get { return FFlags; }
			set { FFlags = value; }
		}

		public int FontBBoxX1
		{
			get { return FFontBBoxX1; }
			set { FFontBBoxX1 = value; }
		}

		public int FontBBoxX2
		{
			get { return FFontBBoxX2; }
			set { FFontBBoxX2 = value; }
		}

		public int FontBBoxY1
		{
			get { return FFontBBoxY1; }
			set { FFontBBoxY1 = value; }
		}

		public int FontBBoxY2
		{
			get { return FFontBBoxY2; }
			set { FFontBBoxY2 = value; }
		}

		public double ItalicAngle
		{
			get { return FItalicAngle; }
			set { FItalicAngle = value; }
		}

		public int Ascent
		{
			get { return FAscent; }
			set { FAscent = value; }
		}

		public int Descent
		{
			get { return FDescent; }
			set { FDescent = value; }
		}

		public int Leading
		{
			get { return FLeading; }
			set { FLeading = value; }
		}

		public int CapHeight
		{
			get { return FCapHeight; }
			set { FCapHeight = value; }
		}

		public int XHeight
		{
			get { return FXHeight; }
			set { FXHeight = value; }
		}

		public int StemV
		{
			get { return FStemV; }
			set { FStemV = value; }
		}

		public int StemH
		{
			get { return FStemH; }
			set { FStemH = value; }
		}

		public int AvgWidth
		{
			get { return FAvgWidth; }
			set { FAvgWidth = value; }
		}

		public int MaxWidth
		{
			get { return FMaxWidth; }
			set { FMaxWidth = value; }
		}

		public int MissingWidth
		{
			get { return FMissingWidth; }
			set { FMissingWidth = value; }
		}

		public byte[] FontFile
		{
			get { return FFontFile; }
			set { FFontFile = value; }
		}

		public byte[] FontFile2
		{
			get { return FFontFile2; }
			set { FFontFile2 = value; }
		}

		public byte[] FontFile3
		{
			get { return FFontFile3; }
			set { FFontFile3 = value; }
		}

		public string CharSet
		{
			get { return FCharSet; }
			set { FCharSet = value; }
		}
	}

	/// <summary>
	/// Writes Registry, Ordering and Supplement, always all three, even when the strings are empty
	/// or Supplement is 0.
	/// </summary>
	public class TElPDFCIDSystemInfo  : TElPDFCustomFontObject
	{
		protected internal string FRegistry;

		protected internal string FOrdering;

		protected internal int FSupplement;

		protected internal override TElPDFDictionary CreateDict(TElPDFDocument Doc) {
			TElPDFDictionary Result;
			Result = new TElPDFDictionary(Doc.FPDFFile);
			Result.Render = true;
			// Both strings go through EncodeTextString and are written in binary string form.
			SBPDFCore.__Global.AddStringObjectToDictionary(Result, "Registry", SBPDFCore.__Global.EncodeTextString(FRegistry), TPDFStringEncoding.seBinary);
			SBPDFCore.__Global.AddStringObjectToDictionary(Result, "Ordering", SBPDFCore.__Global.EncodeTextString(FOrdering), TPDFStringEncoding.seBinary);
			SBPDFCore.__Global.AddIntObjectToDictionary(Result, "Supplement", FSupplement);
			return Result;
		}

		public TElPDFCIDSystemInfo()
		 : base() {
			FRegistry = SBStrUtils.__Global.EmptyString;
			FOrdering = SBStrUtils.__Global.EmptyString;
			FSupplement = 0;
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FRegistry);
			SBUtils.__Global.ReleaseString(ref FOrdering);
			base.Destroy();
		}

		public string Registry
		{
			get { return FRegistry; }
			set { FRegistry = value; }
		}

		public string Ordering
		{
			get { return FOrdering; }
			set { FOrdering = value; }
		}

		public int Supplement
		{
			get { return FSupplement; }
			set { FSupplement = value; }
		}
	}

	/// <summary>
	/// Base class for font sub-objects. FObjNum and FGenNum stay 0 until AddToDocument assigns
	/// them, and other dictionaries use these numbers to reference the object.
	/// </summary>
	public abstract class TElPDFCustomFontObject  : TSBDisposableBase
	{
		protected internal int FObjNum;

		protected internal int FGenNum;

		protected internal abstract TElPDFDictionary CreateDict(TElPDFDocument Doc);

		/// <summary>
		/// Builds the subclass dictionary, then stores it in the document as an indirect object.
		/// CreateIndirectObject writes the assigned numbers straight into FObjNum and FGenNum.
		/// </summary>
		protected internal TElPDFIndirect AddToDocument(TElPDFDocument Doc) {
			TElPDFIndirect Result;
			TElPDFDictionary Dict;
			Dict = CreateDict(Doc);
			Result = Doc.CreateIndirectObject(Dict, ref FObjNum, ref FGenNum);
			return Result;
		}

		public TElPDFCustomFontObject()
		 : base() {
			FObjNum = 0;
			FGenNum = 0;
		}
	}

}
