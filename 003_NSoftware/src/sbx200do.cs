/*
 * Loads and releases the Office document that derived classes such as sbx200dn work on, and
 * answers named reads about it. OpenDocument takes the input from InputFile, InputStream or
 * InputBytes and sets document and, for stream or byte input, documentStream. CloseDocument
 * releases both but leaves the caller's InputStream alone, so callers put their work between the
 * two calls, as sbx200dn.ad does. In between, cb serves TempPath and SignatureLine properties, and
 * DocumentFormat reports the format as a number.
 */
using System;
using System.IO;

public partial class sbx200do : sbx200kg {
	protected SBOffice.TElOfficeDocument document;
	/// <summary>
	/// Holds either the caller's inputStream or a stream built from inputBytes; both release paths
	/// skip it when it equals inputStream.
	/// </summary>
	protected Stream documentStream;
	protected string inputFile;
	protected byte[] inputBytes;
	protected Stream inputStream;
	protected string tempPath;

	protected void OpenDocument() {
		sbx200do self = this;
		// A zero-length InputBytes counts as no input, the same as null.
		if (sbx200jo.y(self.inputFile) && self.inputStream == null && ((self.inputBytes == null ? 0 : self.inputBytes.Length) == 0)) {
			sbx200jo.b(1048578, "Neither input filename nor an input stream have been provided");
		}

		// Only a file plus a stream is rejected; a file wins over bytes, and a stream wins over
		// bytes.
		if (sbx200jo.y(self.inputFile) == false && !(self.inputStream == null)) {
			sbx200jo.b(1048578, "Either input filename or input stream should be specified, but not both");
		}

		// A missing path gets its own code before any document object is created.
		if (sbx200jo.y(self.inputFile) == false && System.IO.File.Exists(self.inputFile) == false) {
			sbx200jo.b(24117249, "The input file does not exist");
		}

		self.document = new SBOffice.TElOfficeDocument();
		try {
			if (!sbx200jo.y(self.inputFile)) {
				self.document.Open(self.inputFile, true);
			} else {
				if (self.inputStream == null) {
					self.documentStream = sbx200ki.b(self.inputBytes);
				} else {
					self.documentStream = self.inputStream;
				}

				self.document.Open(self.documentStream, false, true);
			}
		} catch (Exception ex) {
			object obj = self.document;
			sbx200jo.a(ref obj);
			self.document = (SBOffice.TElOfficeDocument)obj;
			if (self.documentStream != null && self.documentStream != self.inputStream)  {
				obj = self.documentStream;
				sbx200jo.a(ref obj);
				self.documentStream = null;
			}

			sbx200ki.a(ex, "Failed to load the Office file");
		}
	}

	/// <summary>
	/// Needs a document from OpenDocument, since a null one makes Close throw
	/// NullReferenceException. The release steps sit in finally, so they run even if Close fails.
	/// </summary>
	protected void CloseDocument() {
		sbx200do self = this;
		try {
			self.document.Close();
		} finally {
			object obj = self.document;
			sbx200jo.a(ref obj);
			self.document = (SBOffice.TElOfficeDocument)obj;
			if (self.documentStream != null && self.documentStream != self.inputStream)  {
				obj = self.documentStream;
				sbx200jo.a(ref obj);
				self.documentStream = null;
			}
		}
	}
	
	/// <summary>
	/// SignatureLineCount is answered first and gives 0 when there is no OpenXML document; every
	/// other name gives an empty string in that case. When sbx200jo.q accepts the name, sbx200jo.s
	/// and sbx200jo.r supply the bare name and the index; otherwise index 0 is used.
	/// </summary>
	protected string GetSignatureLineProperty(string A_0) {
		sbx200do self = this;
		string ret = default(string);
		try {
			if (SBStrUtils.__Global.StringEquals(A_0, "SignatureLineCount", true)) {
				if (self.document == null || self.document.OpenXMLDocument == null) {
					ret = sbx200do.no.a.a(0);
				} else {
					ret = sbx200do.no.a.a(self.document.OpenXMLDocument.SignatureLineCount);
				}

				return ret;
			}

			if (self.document == null || self.document.OpenXMLDocument == null) {
				ret = sbx200do.no.a.a("");
				return ret;
			}

			string propertyName;
			Int32 index;
			if (sbx200jo.q(A_0)) {
				propertyName = sbx200jo.s(A_0);
				index = sbx200jo.r(A_0);
			} else {
				propertyName = A_0;
				index = 0;
			}

			// Valid indexes run from 0 to SignatureLineCount - 1; with 2 lines, index 2 is out of
			// bounds, and with no lines every index is.
			if (index < 0 || index >= self.document.OpenXMLDocument.SignatureLineCount) {
				sbx200jo.b(1048580, "Property index out of bound");
			}

			SBOffice.TElOfficeOpenXMLSignatureLine line = self.document.OpenXMLDocument[index];
			if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAllowComments", true)) {
				ret = sbx200do.no.a.a(line.AllowComments);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineAdditionalSignatureInfo", true)) {
				ret = sbx200do.no.a.a(line.AdditionalSignatureInfo);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineID", true)) {
				ret = sbx200do.no.a.a(line.ID);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineImageData", true)) {
				ret = sbx200do.no.a.a(line.ImageData);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderId", true)) {
				ret = sbx200do.no.a.a(line.SignatureProviderId);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureProviderUrl", true)) {
				ret = sbx200do.no.a.a(line.SignatureProviderUrl);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineShowSignDate", true)) {
				ret = sbx200do.no.a.a(line.ShowSignDate);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigningInstructions", true)) {
				ret = sbx200do.no.a.a(line.SigningInstructions);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner", true)) {
				ret = sbx200do.no.a.a(line.SuggestedSigner);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSigner2", true)) {
				ret = sbx200do.no.a.a(line.SuggestedSigner2);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSuggestedSignerEmail", true)) {
				ret = sbx200do.no.a.a(line.SuggestedSignerEmail);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSigned", true)) {
				ret = sbx200do.no.a.a(line.SignatureHandler != null);
			} else if (SBStrUtils.__Global.StringEquals(propertyName, "SignatureLineSignatureIndex", true)) {
				// Stays -1 when the line is unsigned or its handler is not found in the list.
				// Handlers are compared by reference, and the cast selects the package's handler
				// indexer rather than the signature-line indexer used above.
				Int32 signatureIndex = -1;
				if (line.SignatureHandler != null) {
					Int32 count = self.document.OpenXMLDocument.SignatureHandlerCount - 1;
					Int32 handlerIndex = 0;
					if (handlerIndex <= count) {
						count++;
						do {
							if (((SBOffice.TElOfficeOpenXMLPackage)self.document.OpenXMLDocument)[handlerIndex] == line.SignatureHandler) {
								signatureIndex = handlerIndex;
								break;
							}

							handlerIndex++;
						} while (handlerIndex != count);
					}
				}

				ret = sbx200do.no.a.a(signatureIndex);
			} else {
				sbx200jo.x("Unknown config property name: " + A_0);
			}
		} catch (sbx200n) {
			throw;
		} catch (Exception ex) {
			sbx200ki.a(ex, 1048580, "Invalid value");
		}

		return ret;
	}

	public string d0() {
		string ret = inputFile;
		return ret;
	}

	public void ay(string A_0) {
		inputFile = A_0;
	}

	public Stream d1() {
		Stream ret = inputStream;
		return ret;
	}

	public void c(Stream A_0) {
		inputStream = A_0;
	}

	public byte[] d2() {
		byte[] ret = inputBytes;
		return ret;
	}

	public void c(byte[] A_0) {
		inputBytes = sbx200jo.a(A_0);
	}

	public string d3() {
		string ret = tempPath;
		return ret;
	}

	public void az(string A_0) {
		tempPath = A_0;
	}

	/// <summary>
	/// Returns 1 for binary, 2 for OpenXML, 3 for OpenXPS and 4 for OpenDocument, and 0 for a null
	/// document or any other format.
	/// </summary>
	public Int32 d4() {
		sbx200do self = this;
		Int32 ret;
		if (self.document == null) {
			ret = 0;
			return ret;
		}

		if (self.document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfBinary) {
			ret = 1;
		} else if (self.document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenXML) {
			ret = 2;
		} else if (self.document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenXPS) {
			ret = 3;
		} else if (self.document.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.dfOpenDocument) {
			ret = 4;
		} else {
			ret = 0;
		}

		return ret;
	}

	protected override string cb(string A_0) {
		sbx200do self = this;
		string ret;
		// Every name starting with SignatureLine, including SignatureLineCount, is routed to
		// GetSignatureLineProperty.
		if (SBStrUtils.__Global.StringStartsWith(A_0, "SignatureLine", true)) {
			ret = self.GetSignatureLineProperty(A_0);
		} else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true)) {
			ret = sbx200do.no.a.a(self.TempPath);
		} else {
			ret = base.cb(A_0);
		}

		return ret;
	}

	protected override void cc(string A_0, string A_1) {
		sbx200do self = this;
		if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true)) {
			self.TempPath = sbx200do.no.a.b(A_1);
		} else {
			base.cc(A_0, A_1);
		}
	}

	[sbx200ji]
	protected string TempPath {
		get {
			sbx200do self = this;
			return self.d3();
		}
		set {
			sbx200do self = this;
			self.az(value);
		}
	}

	/// <summary>
	/// inputBytes stays null until assigned, which OpenDocument treats like an empty array.
	/// </summary>
	public sbx200do(object A_0, object A_1) : base(A_0, A_1) {
		sbx200do self = this;
		self.document = null;
		self.documentStream = null;
		self.inputFile = "";
		self.inputStream = null;
		self.tempPath = "";
		SBOfficeSecurity.__Global.Initialize();
	}

	public override void cj() {
		sbx200do self = this;
		object obj = self.document;
		sbx200jo.a(ref obj);
		self.document = (SBOffice.TElOfficeDocument)obj;
		base.cj();
	}

	/// <summary>
	/// Both static methods forward the shared descriptor no.a to sbx200t, through b and a
	/// respectively; no.cg and no.ch make the same calls.
	/// </summary>
	public static void e() {
		sbx200do.b(sbx200do.no.a);
	}

	public static void c() {
		sbx200do.a(sbx200do.no.a);
	}

	public byte[] InputBytes {
		get {
			sbx200do self = this;
			return self.d2();
		}
		set {
			sbx200do self = this;
			self.c(value);
		}
	}

	public string InputFile {
		get {
			sbx200do self = this;
			return self.d0();
		}
		set {
			sbx200do self = this;
			self.ay(value);
		}
	}

	public Stream InputStream {
		get {
			sbx200do self = this;
			return self.d1();
		}
		set {
			sbx200do self = this;
			self.c(value);
		}
	}

	[sbx200jl("OfficeDocumentFormat")]
	public Int32 DocumentFormat {
		get {
			sbx200do self = this;
			return self.d4();
		}
	}

	public override sbx200t.lj cd() {
		return sbx200do.no.a;
	}

	new public static void b(sbx200t.lj A_0) {
		sbx200t.b(A_0);
	}

	new public static void a(sbx200t.lj A_0) {
		sbx200t.a(A_0);
	}

	new public class no : sbx200kg.li {
		public static readonly new sbx200do.no a;

		protected no() {
		}

		static no() {
			sbx200do.no.a = new sbx200do.no();
		}

		public override Type ce() {
			return typeof(sbx200do);
		}

		public override object cf(object A_0, object A_1) {
			return new sbx200do(A_0, A_1);
		}

		public override void cg() {
			sbx200do.b(this);
		}

		public override void ch() {
			sbx200do.a(this);
		}
	}
}
