using SBArcZip;
using SBASN1;
using SBUtils;
using SBDQ;
using SBPublicKeyBridge;
using SBPublicKeyCore;
using SBX509;
using SBStrUtils;
using SBBaseClasses;
using SBXMLCore;
using SBUtilsCore;
using SBTypes;
using SBLists;
using SBOfficeCommon;
using SBOoXmlCore;
using SBOfficeXMLCore;
using SBOfficePackageCommon;
using SBOfficePackage;
using SBOfficeXmlEnc;
using SBOfficeCrypto;
using SBOfficeXmlDSig;
using SBOOXmlDSig;
using SBOpenOfficeDSig;
using SBCryptoProv;
using SBRDN;
using SBPDFDSIG;
using SBPDFCore;
using SBOOXmlEnc;
using SBOpenOfficeEnc;
using SBCDFCore;
using SBBinarySearch;

namespace SBOffice {

	#region Public types

	/// <summary>
	///  Represents a wrapper for an Open Office document.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElOpenOfficeDocument : TSBDisposableBase {
		private TElOpenOfficePackage FPackage;
		private TSBOfficeCloseTemporaryStreamEvent FOnCloseTemporaryStream;
		private TSBOfficeCreateTemporaryStreamEvent FOnCreateTemporaryStream;
		private ArrayList FSignaturesDocuments;
		private TElXMLDOMDocument FMainSignaturesDocument;
		private string FMainSignaturesPath;
		private ArrayList FSignatureHandlers;
		private ArrayList FOwnSignatureHandlers;
		private TElOfficeCustomEncryptionHandler FEncryptionHandler;
		private bool FOwnEncryptionHandler;
		private bool FEncrypted;
		private TSBOpenOfficeDocumentType FDocumentType;
		private TElOpenOfficePackage FTempPackage;
		private System.IO.Stream FTempDataStream;
		private bool FOwnTempDataStream;


		private void ExtractDocumentInfo() {
			FDocumentType = SBOfficeXMLCore.__Global.GetOpenDocumentTypeFromMimeType(FPackage.MimeType);
			ExtractEncryptionInfo();
			ExtractSignatureInfo();
		}


		/// <summary>
		/// Only the first encrypted manifest entry is looked at. The handler is always requested
		/// for version 1.0, whatever the document says. If no handler is registered for that
		/// version, FEncrypted stays true but FEncryptionHandler is null, and DecryptTo will then
		/// reject the document.
		/// </summary>
		private void ExtractEncryptionInfo() {
			TSBOfficeVersion ver;
			int i;

			for (i = 0; i <= FPackage.Manifest.Count - 1; i++) {
				if (FPackage.Manifest[i].IsEncrypted) {
					FEncrypted = true;
					ver.Major = 1;
					ver.Minor = 0;
					FEncryptionHandler = __Global.GetOpenDocumentEncryptionHandler(ver);
					if (FEncryptionHandler != null) {
						FOwnEncryptionHandler = true;
						((TElOpenOfficeCustomEncryptionHandler)FEncryptionHandler).LoadFromManifest(FPackage.Manifest, FPackage);
					}

					break;
				}
			}
		}


		/// <summary>
		/// Loads every entry under META-INF whose name contains "signature". A file is kept only
		/// when its root element is document-signatures. The first such file becomes the target for
		/// any signatures added later.
		/// </summary>
		private void ExtractSignatureInfo() {
			TElZipArchiveDirectoryEntry dirEnt = FPackage.ZipReader.Directory.EntryWithPath("META-INF");
			// A package without a META-INF directory has no signatures, so there is nothing more
			// to load.
			if (dirEnt == null || !dirEnt.IsDirectory)
				return;

			System.IO.Stream strm;
			TElXMLDOMDocument xml;
			TElXMLDOMNode sig;
			TElOpenOfficeCustomSignatureHandler handler;
			object obj;
			for (int index = 0; index <= dirEnt.EntriesCount - 1; index++) {
				if (SBStrUtils.__Global.StringIndexOf(dirEnt[index].FileName, "signature") >= 0) {
					strm = FPackage.GetStream(dirEnt[index].Path);
					if (strm == null)
						continue;

					try {
						xml = new TElXMLDOMDocument();
						try {
							xml.LoadFromStream(strm);
						}
						catch (System.Exception) {
							obj = xml;
							SBUtils.__Global.FreeAndNil(ref obj);
							xml = (TElXMLDOMDocument)obj;
							throw;
						}

						// Other XML files whose names contain "signature" are freed at once and
						// are not tracked.
						if (xml.DocumentElement.LocalName == "document-signatures") {
							FSignaturesDocuments.Add(xml);
							if (FMainSignaturesDocument == null) {
								FMainSignaturesDocument = xml;
								FMainSignaturesPath = dirEnt[index].Path;
							}

							// Only direct children of the root element that are XML-DSig Signature
							// elements are picked up (node type 1 is an element). Any other child
							// nodes are skipped.
							for (sig = xml.DocumentElement.FirstChild; sig != null; sig = sig.NextSibling) {
								if (sig.NodeType == 1 && sig.LocalName == "Signature" && sig.NamespaceURI == "http://www.w3.org/2000/09/xmldsig#") {
									// The handler is chosen by the namespace of the root element,
									// so every signature in one file gets the same kind of
									// handler.
									handler = __Global.GetOpenDocumentSignatureHandler(xml.DocumentElement.NamespaceURI);
									if (handler != null) {
										try {
											handler.LoadFromXML(sig as TElXMLDOMElement, FPackage, dirEnt[index].Path);
										}
										catch (System.Exception E) {
											// Unless the global exception handler asks for the
											// error to be rethrown, a signature that fails to load
											// is kept as an invalid-signature handler holding the
											// error text. This way one bad signature does not hide
											// the others.
											if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
												throw;
											}

											obj = handler;
											SBUtils.__Global.FreeAndNil(ref obj);
											handler = (TElOpenOfficeCustomSignatureHandler)obj;
											handler = new TElOpenOfficeInvalidSignatureHandler();
											handler.LoadFromXML(sig as TElXMLDOMElement, FPackage, dirEnt[index].Path);
											((TElOpenOfficeInvalidSignatureHandler)handler).FErrorMessage = E.Message;
										}
									}
									else {
										handler = new TElOpenOfficeUnsupportedSignatureHandler();
										handler.LoadFromXML(sig as TElXMLDOMElement, FPackage, dirEnt[index].Path);
									}

									// Handlers made while loading are always owned by the
									// document, and Close frees them.
									FSignatureHandlers.Add(handler);
									FOwnSignatureHandlers.Add(handler);
								}
							}
						}
						else {
							obj = xml;
							SBUtils.__Global.FreeAndNil(ref obj);
							xml = (TElXMLDOMDocument)obj;
						}
					}
					finally {
						FPackage.CloseStream(strm);
					}
				}
			}
		}


		/// <summary>
		/// Always returns a usable stream. If no subscriber supplies one, or a subscriber leaves it
		/// null, an owned MemoryStream is made. In that case FreeOnClose is forced to true,
		/// whatever the subscriber set.
		/// </summary>
		private void DoCreateTemporaryStream(long ExpectedSize, ref System.IO.Stream Stream, ref bool FreeOnClose) {
			Stream = null;
			FreeOnClose = true;

			if (this.FOnCreateTemporaryStream != null) {
				this.FOnCreateTemporaryStream(this, ExpectedSize, ref Stream, ref FreeOnClose);
			}

			if (Stream == null) {
				Stream = new System.IO.MemoryStream();
				FreeOnClose = true;
			}
		}


		/// <summary>
		/// Owned streams are freed here. A stream the subscriber kept ownership of is handed back
		/// through OnCloseTemporaryStream instead, so the subscriber can dispose of it.
		/// </summary>
		private void DoCloseTemporaryStream(System.IO.Stream Stream, bool FreeOnClose) {
			if (FreeOnClose) {
				object obj = Stream;
				SBUtils.__Global.FreeAndNil(ref obj);
				Stream = (System.IO.Stream)obj;
			}
			else {
				if (this.FOnCloseTemporaryStream != null) {
					this.FOnCloseTemporaryStream(this, Stream);
				}
			}
		}


		private void HandleCreateTemporaryStream(object Sender, long ExpectedSize, ref System.IO.Stream Stream, ref bool FreeOnClose) {
			if (this.FOnCreateTemporaryStream != null) {
				this.FOnCreateTemporaryStream(Sender, ExpectedSize, ref Stream, ref FreeOnClose);
			}
		}


		private void HandleCloseTemporaryStream(object Sender, System.IO.Stream Stream) {
			if (this.FOnCloseTemporaryStream != null) {
				this.FOnCloseTemporaryStream(Sender, Stream);
			}
		}

		/// <summary>
		/// Supplies entry data while a new package is written. When the source is encrypted, the
		/// data is decrypted into a temporary stream. Otherwise it is encrypted into one, using the
		/// entry from the package being built. Paths with no manifest entry are passed through raw
		/// from the source package.
		/// </summary>
		private void HandleGetDataStream(object Sender, string Path, ref System.IO.Stream Stream) {
			System.IO.Stream encStrm;
			TElOpenOfficeXMLManifestFileEntry manifestEntr;

			if (FEncrypted) {
				// Only one temporary data stream is kept at a time, so any stream left from the
				// previous entry is released before a new one is made.
				if (FTempDataStream != null) {
					DoCloseTemporaryStream(FTempDataStream, FOwnTempDataStream);
				}

				FTempDataStream = null;
				FOwnTempDataStream = false;
				manifestEntr = FPackage.Manifest.GetFileEntryByFullPath(Path);
				if (manifestEntr == null) {
					Stream = FPackage.GetStream(Path);
				}
				else {
					encStrm = FPackage.GetStream(Path);
					try {
						DoCreateTemporaryStream(encStrm.Length, ref FTempDataStream, ref FOwnTempDataStream);
						((TElOpenOfficeCustomEncryptionHandler)FEncryptionHandler).DecryptStream(encStrm, FTempDataStream, manifestEntr);
						FTempDataStream.Position = 0;
						Stream = FTempDataStream;
					}
					finally {
						FPackage.CloseStream(encStrm);
					}
				}
			}
			else {
				if (FTempDataStream != null) {
					DoCloseTemporaryStream(FTempDataStream, FOwnTempDataStream);
				}

				FTempDataStream = null;
				FOwnTempDataStream = false;
				// In the plain case the lookup goes to FTempPackage, the package being built by
				// EncryptTo. This field is only set for the length of that call, so this branch
				// relies on it not being null.
				manifestEntr = FTempPackage.Manifest.GetFileEntryByFullPath(Path);
				if (manifestEntr == null) {
					Stream = FPackage.GetStream(Path);
				}
				else {
					encStrm = FPackage.GetStream(Path);
					try {
						DoCreateTemporaryStream(encStrm.Length, ref FTempDataStream, ref FOwnTempDataStream);
						((TElOpenOfficeCustomEncryptionHandler)FEncryptionHandler).EncryptStream(encStrm, FTempDataStream, manifestEntr);
						FTempDataStream.Position = 0;
						Stream = FTempDataStream;
					}
					finally {
						FPackage.CloseStream(encStrm);
					}
				}
			}
		}


		private void HandleCloseDataStream(object Sender, System.IO.Stream Stream) {
			// A stream handed out by HandleGetDataStream may be either the shared temporary stream
			// or a raw stream from the source package. Each kind must be released through its own
			// owner.
			if (FTempDataStream == Stream) {
				if (FTempDataStream != null) {
					DoCloseTemporaryStream(FTempDataStream, FOwnTempDataStream);
				}

				FTempDataStream = null;
				FOwnTempDataStream = false;
			}
			else {
				FPackage.CloseStream(Stream);
			}
		}


		/// <summary>
		/// A document that is already signed cannot be encrypted, and neither can one that is
		/// already encrypted.
		/// </summary>
		private bool GetEncryptable() {
			bool result = (!FEncrypted) && (!IsSigned);
			return result;
		}


		private bool GetIsSigned() {
			bool result = (SignatureHandlerCount > 0);
			return result;
		}


		private bool GetSignable() {
			bool result = (!FEncrypted);
			return result;
		}


		private int GetSignatureHandlerCount() {
			int result = FSignatureHandlers.Count;
			return result;
		}


		/// <summary>
		/// The handler cannot be swapped once a loaded document is found to be encrypted, because
		/// the handler holds that document's key data.
		/// </summary>
		private void SetEncryptionHandler(TElOfficeCustomEncryptionHandler Value) {
			if (FEncrypted) {
				throw new EElOfficeDocumentError(733203, "Cannot change encryption handler");
			}

			FEncryptionHandler = Value;
		}


		private TElOpenOfficeCustomSignatureHandler GetSignatureHandler(int Index) {
			TElOpenOfficeCustomSignatureHandler result;
			if (Index < 0 || Index >= FSignatureHandlers.Count) {
				throw new EElOfficeDocumentError(733187, "Index out of bounds ({0})", Index);
			}

			result = FSignatureHandlers[Index] as TElOpenOfficeCustomSignatureHandler;
			return result;
		}


		public TElOpenOfficeDocument() {
			FSignaturesDocuments = new ArrayList();
			FSignatureHandlers = new ArrayList();
			FOwnSignatureHandlers = new ArrayList();
			FOwnEncryptionHandler = false;
			FDocumentType = TSBOpenOfficeDocumentType.Unknown;
		}


		public override void Destroy() {
			Close();
			object obj = FSignaturesDocuments;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignaturesDocuments = (ArrayList)obj;
			obj = FSignatureHandlers;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignatureHandlers = (ArrayList)obj;
			obj = FOwnSignatureHandlers;
			SBUtils.__Global.FreeAndNil(ref obj);
			FOwnSignatureHandlers = (ArrayList)obj;
			base.Destroy();
		}


		/// <summary>
		///  Opens an Open Office document using the given package.
		/// </summary>
		/// <param name="APackage">
		///  <see cref="TElOpenOfficePackage"/> instance opened for the document to be opened.
		/// </param>
		/// <remarks>
		///  The <b>Close</b> method must be called to close the document before freeing it.
		/// </remarks>
		public void Open(TElOpenOfficePackage APackage) {
			// Any document already open is closed first, so its handlers, streams and package are
			// released before the new package is taken over. The given package is freed by Close
			// later, just as a package created internally would be.
			Close();
			FPackage = APackage;
			FPackage.OnCreateTemporaryStream += HandleCreateTemporaryStream;
			FPackage.OnCloseTemporaryStream += HandleCloseTemporaryStream;

			ExtractDocumentInfo();
		}


		/// <summary>
		///  Opens an Open Office document from the given <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="Stream">
		///  Input <see cref="System.IO.Stream"/>.
		/// </param>
		/// <remarks>
		///  The <b>Close</b> method must be called to close the document before freeing it.
		/// </remarks>
		public void Open(System.IO.Stream Stream) {
			Open(Stream, false, false);
		}


		/// <summary>
		///  Opens an Open Office document from the given <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="Stream">
		///  Input <see cref="System.IO.Stream"/>.
		/// </param>
		/// <param name="OwnStream">
		///  True to free the stream are the wrapper is closed, or false otherwise.
		/// </param>
		/// <remarks>
		///  The <b>Close</b> method must be called to close the document before freeing it.
		/// </remarks>
		public void Open(System.IO.Stream Stream, bool OwnStream) {
			Open(Stream, OwnStream, false);
		}


		/// <summary>
		///  Opens an Open Office document from the given <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="Stream">
		///  Input <see cref="System.IO.Stream"/>.
		/// </param>
		/// <param name="OwnStream">
		///  True to free the stream are the wrapper is closed, or false otherwise.
		/// </param>
		/// <param name="ReadOnly">
		///  True to open the document in read-only mode, preventing a file-based signature
		///  from being appended to it.
		/// </param>
		/// <remarks>
		///  The <b>Close</b> method must be called to close the document before freeing it.
		/// </remarks>
		public void Open(System.IO.Stream Stream, bool OwnStream, bool ReadOnly) {
			Close();
			FPackage = new TElOpenOfficePackage();
			FPackage.OnCreateTemporaryStream += HandleCreateTemporaryStream;
			FPackage.OnCloseTemporaryStream += HandleCloseTemporaryStream;
			FPackage.Open(Stream, OwnStream, ReadOnly);
			ExtractDocumentInfo();
		}


		/// <summary>
		///  Opens an Open Office document from the given <see cref="System.IO.Stream"/>.
		/// </summary>
		/// <param name="Stream">
		///  Input <see cref="System.IO.Stream"/>.
		/// </param>
		/// <param name="StreamOffset">
		///  Offset in the given stream where the document data begins.
		/// </param>
		/// <param name="OwnStream">
		///  True to free the stream are the wrapper is closed, or false otherwise.
		/// </param>
		/// <param name="ReadOnly">
		///  True to open the document in read-only mode, preventing a file-based signature
		///  from being appended to it.
		/// </param>
		/// <param name="ZipReader">
		///  An instance of <see cref="SBArcZip.TElZipReader"/> to be used internally.
		/// </param>
		/// <remarks>
		///  The <b>Close</b> method must be called to close the document before freeing it.
		/// </remarks>
		public void Open(System.IO.Stream Stream, long StreamOffset, bool OwnStream,
			bool ReadOnly, SBArcZip.TElZipReader ZipReader) {

			Close();
			FPackage = new TElOpenOfficePackage();
			FPackage.OnCreateTemporaryStream += HandleCreateTemporaryStream;
			FPackage.OnCloseTemporaryStream += HandleCloseTemporaryStream;
			FPackage.Open(Stream, StreamOffset, OwnStream, ReadOnly, ZipReader);
			ExtractDocumentInfo();
		}


		/// <summary>
		///  Closes the document.
		/// </summary>
		public void Close() {
			int i;

			// Only owned handlers are freed. Handlers added with OwnHandler false are simply
			// dropped from the list.
			for (i = 0; i <= FOwnSignatureHandlers.Count - 1; i++) {
				((TElOpenOfficeCustomSignatureHandler)FOwnSignatureHandlers[i]).Free();
				FOwnSignatureHandlers[i] = null;
			}

			FOwnSignatureHandlers.Clear();
			FSignatureHandlers.Clear();

			for (i = 0; i <= FSignaturesDocuments.Count - 1; i++) {
				((TElXMLDOMDocument)FSignaturesDocuments[i]).Free();
				FSignaturesDocuments[i] = null;
			}

			FSignaturesDocuments.Clear();
			FMainSignaturesDocument = null;
			FMainSignaturesPath = "";

			object obj;
			if (FOwnEncryptionHandler) {
				obj = FEncryptionHandler;
				SBUtils.__Global.FreeAndNil(ref obj);
				FEncryptionHandler = (TElOfficeCustomEncryptionHandler)obj;
			}
			else {
				FEncryptionHandler = null;
			}

			FOwnEncryptionHandler = false;
			FEncrypted = false;
			// The package is freed before the temporary data stream is released, so the package
			// can no longer reach that stream through its events.
			obj = FPackage;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPackage = (TElOpenOfficePackage)obj;
			if (FTempDataStream != null) {
				DoCloseTemporaryStream(FTempDataStream, FOwnTempDataStream);
			}

			FTempDataStream = null;
			FOwnTempDataStream = false;
			FDocumentType = TSBOpenOfficeDocumentType.Unknown;
		}


		/// <summary>
		///  Saves all known changes before closing the document.
		/// </summary>
		/// <remarks>
		///  Calling this method is essential if you wish to call the <see cref="AddSignature(TElOpenOfficeCustomSignatureHandler, bool)"/>
		///  method afterwards (e.g., if you want to countersign the signature).
		/// </remarks>
		public void Flush() {
			if (FPackage == null) {
				throw new EElOfficeDocumentError(733195, "Document is not opened");
			}

			FPackage.Flush();
		}


		/// <summary>
		///  Decrypts an encrypted document using the document's encryption handler and
		///  saves the decrypted data in the given stream.
		/// </summary>
		/// <param name="NewStream">
		///  Output <see cref="System.IO.Stream"/> to save the decrypted data in.
		/// </param>
		/// <remarks>
		///  The document should have been encrypted using <see cref="TElOpenOfficeCustomEncryptionHandler"/>,
		///  with its <i>Cipher</i> and <i>Credentials</i> properties assigned using
		///  appropriate encryption data and key.
		/// </remarks>
		public void DecryptTo(System.IO.Stream NewStream) {
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			if (!FEncrypted) {
				throw new EElOfficeDocumentError(733196, "Document is not encrypted");
			}

			if (!((FEncryptionHandler) is TElOpenOfficeCustomEncryptionHandler)) {
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			}

			// The new package is written straight into NewStream, which it does not own. The
			// mimetype and manifest.xml entries are skipped, because the package writes them
			// itself. Entry data is pulled lazily through HandleGetDataStream.
			TElOpenOfficePackage tempPackage = new TElOpenOfficePackage();
			try {
				tempPackage.CreateNew(NewStream, false);
				tempPackage.MimeType = FPackage.MimeType;
				FillDecryptionPackage(FPackage.ZipReader.Directory, tempPackage);

				tempPackage.OnGetDataStream += HandleGetDataStream;
				tempPackage.OnCloseDataStream += HandleCloseDataStream;
				for (int index = 0; index <= FPackage.Manifest.Count - 1; index++) {
					TElOpenOfficeXMLManifestFileEntry entry = FPackage.Manifest[index];
					// The root entry "/" is left out of the copied manifest, so the new package
					// adds it itself.
					if (entry.FullPath == "/") {
						continue;
					}

					// Size is not copied here, unlike in EncryptTo. Encryption details are also
					// left off the new entries, so the output is written as plain data.
					TElOpenOfficeXMLManifestFileEntry newEntry = new TElOpenOfficeXMLManifestFileEntry();
					newEntry.FullPath = entry.FullPath;
					newEntry.MediaType = entry.MediaType;
					newEntry.PreferredViewMode = entry.PreferredViewMode;
					newEntry.Version = entry.Version;
					tempPackage.Manifest.Add(newEntry);
				}

				tempPackage.Close();
			}
			finally {
				object obj = tempPackage;
				SBUtils.__Global.FreeAndNil(ref obj);
				tempPackage = (TElOpenOfficePackage)obj;
			}
		}

		/// <summary>
		///  Encrypts an unencrypted document using the document's encryption handler and
		///  saves the encrypted data in the given stream.
		/// </summary>
		/// <param name="NewStream">
		///  Output <see cref="System.IO.Stream"/> to save the encrypted data in.
		/// </param>
		/// <remarks>
		///  The document should not have been encrypted before, and its <i>EncryptionHandler</i>
		///  property should be assigned a valid instance of <see cref="TElOpenOfficeCustomEncryptionHandler"/>,
		///  with its <i>Cipher</i> and <i>Credentials</i> properties assigned using
		///  appropriate encryption data and key.
		/// </remarks>
		public void EncryptTo(System.IO.Stream NewStream) {
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			if (IsEncrypted) {
				throw new EElOfficeDocumentError(733215, "Cannot encrypt encrypted document");
			}

			if (!((FEncryptionHandler) is TElOpenOfficeCustomEncryptionHandler)) {
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			}

			TElOpenOfficePackage tempPackage = new TElOpenOfficePackage();
			// FTempPackage has to be set before any data is requested. HandleGetDataStream looks
			// up encryption entries in this package, and the field is cleared again in the finally
			// block.
			FTempPackage = tempPackage;
			try {
				tempPackage.CreateNew(NewStream, false);
				tempPackage.MimeType = FPackage.MimeType;
				FillEncryptionPackage(FPackage.ZipReader.Directory, tempPackage);

				tempPackage.OnGetDataStream += HandleGetDataStream;
				tempPackage.OnCloseDataStream += HandleCloseDataStream;
				for (int index = 0; index <= FPackage.Manifest.Count - 1; index++) {
					TElOpenOfficeXMLManifestFileEntry entry = FPackage.Manifest[index];
					if (entry.FullPath == "/") {
						continue;
					}

					TElOpenOfficeXMLManifestFileEntry newEntry = new TElOpenOfficeXMLManifestFileEntry();
					newEntry.FullPath = entry.FullPath;
					newEntry.MediaType = entry.MediaType;
					newEntry.PreferredViewMode = entry.PreferredViewMode;
					newEntry.Size = entry.Size;
					newEntry.Version = entry.Version;
					tempPackage.Manifest.Add(newEntry);
				}

				// The package is flushed before it is closed so the manifest entries added above
				// get written out.
				tempPackage.Flush();
				tempPackage.Close();
			}
			finally {
				FTempPackage = null;
				object obj = tempPackage;
				SBUtils.__Global.FreeAndNil(ref obj);
				tempPackage = (TElOpenOfficePackage)obj;
			}
		}

		/// <summary>
		///  Appends a signature to the document.
		/// </summary>
		/// <param name="Handler">
		///  An instance of <see cref="TElOpenOfficeCustomSignatureHandler"/> to create and append the signature with.
		/// </param>
		/// <returns>
		///  Index of the new signature.
		/// </returns>
		/// <remarks>
		///  Please note that once you append a signature to the document, you will not be able to
		///  modify the document's contens. Continue adding signatures as necessary.
		/// </remarks>
		public int AddSignature(TElOpenOfficeCustomSignatureHandler Handler) {
			int result = AddSignature(Handler, false);
			return result;
		}


		/// <summary>
		///  Appends a signature to the document.
		/// </summary>
		/// <param name="Handler">
		///  An instance of <see cref="TElOpenOfficeCustomSignatureHandler"/> to create and append the signature with.
		/// </param>
		/// <param name="OwnHandler">
		///  True to free the handler upon the document close, or false otherwise.
		/// </param>
		/// <returns>
		///  Index of the new signature.
		/// </returns>
		/// <remarks>
		///  Please note that once you append a signature to the document, you will not be able to
		///  modify the document's contens. Continue adding signatures as necessary.
		/// </remarks>
		public int AddSignature(TElOpenOfficeCustomSignatureHandler Handler, bool OwnHandler) {
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			System.IO.Stream strm;
			string tmp;
			int handlerIndex, counter;
			// The signatures file is created the first time a signature is added. Its name is
			// documentsignatures.xml, or the first numbered name that is still free. For example,
			// if documentsignatures.xml and documentsignatures1.xml already exist,
			// documentsignatures2.xml is used.
			if (FMainSignaturesDocument == null) {
				tmp = "META-INF/documentsignatures";
				if (FPackage.StreamExists(tmp + ".xml")) {
					counter = 1;
					for (; FPackage.StreamExists(tmp + SBStrUtils.__Global.IntToStr(counter) + ".xml"); counter++) {
						;
					}

					tmp = tmp + SBStrUtils.__Global.IntToStr(counter);
				}

				FMainSignaturesPath = tmp + ".xml";
				SBUtils.__Global.ReleaseString(ref tmp);
				FMainSignaturesDocument = new TElXMLDOMDocument();
				FSignaturesDocuments.Add(FMainSignaturesDocument);
				FMainSignaturesDocument.AppendChild(FMainSignaturesDocument.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:digitalsignature:1.0", "document-signatures"));
				// An empty document-signatures root is written now, so the path exists in the
				// package before the handler signs into it. The value 65536 is passed to
				// CreateStream as given.
				strm = FPackage.CreateStream(FMainSignaturesPath, 65536);
				try {
					FMainSignaturesDocument.SaveToStream(strm);
				}
				finally {
					FPackage.CloseStream(strm);
				}
			}

			// The handler is reset and bound to this package and to the main signatures file.
			// Every new signature therefore goes into that one file.
			Handler.Reset();
			Handler.FPackage = Package;
			Handler.FXMLDocument = FMainSignaturesDocument;
			Handler.FSignaturePath = FMainSignaturesPath;
			handlerIndex = FSignatureHandlers.Add(Handler);
			// If the document does not own the handler, the caller must free it after the document
			// is closed.
			if (OwnHandler) {
				FOwnSignatureHandlers.Add(Handler);
			}

			return handlerIndex;
		}


		/// <summary>
		///  Deletes a signature from the document's signatures database.
		/// </summary>
		/// <param name="Index">
		///  Zero-based index of the signature to be deleted.
		/// </param>
		/// <remarks>
		///  The document must be open in read-write mode to have its signatures
		///  deleted.
		///  Please note that once you remove a signature from the document you
		///  will not be able to make signed modifications to it. Continue deleting
		///  signatures as necessary.
		/// </remarks>
		public void RemoveSignature(int Index) {
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21)) {
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (1 - SBUtils.__Global.GetTimeLen() != 0)
				__Global.TickCounter();
			// The indexer throws for an index that is out of range, before anything is changed.
			TElOpenOfficeCustomSignatureHandler handler = this[Index];
			if (handler.XMLElement != null) {
				handler.XMLElement.ParentNode.RemoveChild(handler.XMLElement);
				handler.FXMLElement = null;
				// The signatures file is rewritten in place. SetLength trims the old tail, because
				// the XML got shorter when the element was removed.
				System.IO.Stream strm = FPackage.GetStream(handler.FSignaturePath, false);
				try {
					handler.FXMLDocument.SaveToStream(strm);
					strm.SetLength(strm.Position);
				}
				finally {
					FPackage.CloseStream(strm);
				}

				handler.Reset();
			}

			FSignatureHandlers.RemoveAt(Index);
			// A handler is freed only if the document owns it. A handler owned by the caller is
			// still valid after it has been removed from the list.
			int ownHandlerIndex = FOwnSignatureHandlers.IndexOf(handler);
			if (ownHandlerIndex >= 0) {
				FOwnSignatureHandlers.RemoveAt(ownHandlerIndex);
				object obj = handler;
				SBUtils.__Global.FreeAndNil(ref obj);
				handler = (TElOpenOfficeCustomSignatureHandler)obj;
			}
		}


		/// <summary>
		///  Completes an asynchronous signing operation.
		/// </summary>
		/// <param name="Handler">
		///  <see cref="TElOpenOfficeCustomSignatureHandler"/> instance whose <b>Sign</b> method was called
		///  in the document's AsyncSign event handler.
		/// </param>
		/// <param name="State">
		///  The object representing the state of the signing process.
		/// </param>
		public void CompleteAsyncSign(TElOpenOfficeCustomSignatureHandler Handler, SBDC.TElDCAsyncState State) {
			Handler.CompleteAsyncSign(State);
		}


		/// <summary>
		///  Returns the type of this document.
		/// </summary>
		public TSBOpenOfficeDocumentType DocumentType {
			get {
				return FDocumentType;
			}
		}


		/// <summary>
		///  If True, the document can be encrypted.
		/// </summary>
		/// <remarks>
		///  A document may become non-encryptable after you sign it or add signatures.
		/// </remarks>
		public bool Encryptable {
			get {
				return GetEncryptable();
			}
		}


		/// <summary>
		///  If True, the document can have signatures appended.
		/// </summary>
		/// <remarks>
		///  A document may become non-signable after you encrypt it.
		/// </remarks>
		public bool Signable {
			get {
				return GetSignable();
			}
		}


		/// <summary>
		///  If True, the document is encrypted.
		/// </summary>
		public bool IsEncrypted {
			get {
				return FEncrypted;
			}
		}


		/// <summary>
		///  If True, the document has digital signature attached to it.
		/// </summary>
		public bool IsSigned {
			get {
				return GetIsSigned();
			}
		}


		/// <summary>
		///  The custom encryption handler used with the document.
		/// </summary>
		public TElOfficeCustomEncryptionHandler EncryptionHandler {
			get {
				return FEncryptionHandler;
			}
			set {
				SetEncryptionHandler(value);
			}
		}


		/// <summary>
		///  If True, the document will free the current encryption handler when complete.
		/// </summary>
		/// <remarks>
		///  If the <i>EncryptionHandler</i> property is assigned multiple times, multiple
		///  objects assigned will only be freed when the document is closed.
		/// </remarks>
		public bool OwnEncryptionHandler {
			get {
				return FOwnEncryptionHandler;
			}
			set {
				FOwnEncryptionHandler = value;
			}
		}


		/// <summary>
		///  Returns the number of signature handlers associated with the document.
		/// </summary>
		public int SignatureHandlerCount {
			get {
				return GetSignatureHandlerCount();
			}
		}


		/// <summary>
		///  Allows retrieval of a signature handler instance associated with the
		///  document by itsz index.
		/// </summary>
		/// <param name="Index">
		///  Zero-based index of the signature handler.
		/// </param>
		/// <value>
		///  Instance of <see cref="TElOpenOfficeCustomSignatureHandler"/>
		///  corresponding to the document object with the given index.
		/// </value>
		[System.Runtime.CompilerServices.IndexerName("SignatureHandlers")]
		public TElOpenOfficeCustomSignatureHandler this[int Index] {
			get {
				return GetSignatureHandler(Index);
			}
		}


		/// <summary>
		///  Returns the package the document is opened from.
		/// </summary>
		public TElOpenOfficePackage Package {
			get {
				return FPackage;
			}
		}

		/// <summary>
		///  Occurs when the document needs a temporary stream.
		/// </summary>
		/// <remarks>
		///  If the event handler does not free the stream before returning, <see cref="SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent"/>
		///  event will be fired when either the temporary stream is about to be destroyed or the document is closed.
		/// </remarks>
		public event SBOfficeCommon.TSBOfficeCreateTemporaryStreamEvent OnCreateTemporaryStream {
			add {
				FOnCreateTemporaryStream = System.Delegate.Combine(FOnCreateTemporaryStream, value) as TSBOfficeCreateTemporaryStreamEvent;
			}

			remove {
				FOnCreateTemporaryStream = System.Delegate.Remove(FOnCreateTemporaryStream, value) as TSBOfficeCreateTemporaryStreamEvent;
			}
		}

		/// <summary>
		///  Occurs when the document releases a temporary stream.
		/// </summary>
		public event SBOfficeCommon.TSBOfficeCloseTemporaryStreamEvent OnCloseTemporaryStream {
			add {
				FOnCloseTemporaryStream = System.Delegate.Combine(FOnCloseTemporaryStream, value) as TSBOfficeCloseTemporaryStreamEvent;
			}

			remove {
				FOnCloseTemporaryStream = System.Delegate.Remove(FOnCloseTemporaryStream, value) as TSBOfficeCloseTemporaryStreamEvent;
			}
		}


		/// <summary>
		/// Walks the archive recursively and creates an entry in the new package for every file.
		/// mimetype and META-INF/manifest.xml are skipped, because the new package makes those
		/// itself.
		/// </summary>
		private void FillDecryptionPackage(TElZipArchiveDirectoryEntry ArcEntry, TElOpenOfficePackage NewPackage) {
			int i;

			for (i = 0; i <= ArcEntry.EntriesCount - 1; i++) {
				if (ArcEntry[i].IsDirectory) {
					FillDecryptionPackage(ArcEntry[i], NewPackage);
				}
				else if (ArcEntry[i].Path != "mimetype" && ArcEntry[i].Path != SBStrUtils.__Global.PathNormalizeSlashes("META-INF\\manifest.xml")) {
					NewPackage.CreateEntry(ArcEntry[i].Path);
				}
			}
		}


		private void FillEncryptionPackage(TElZipArchiveDirectoryEntry ArcEntry, TElOpenOfficePackage NewPackage) {
			int i;

			for (i = 0; i <= ArcEntry.EntriesCount - 1; i++) {
				if (ArcEntry[i].IsDirectory) {
					FillEncryptionPackage(ArcEntry[i], NewPackage);
				}
				else if (ArcEntry[i].Path != "mimetype" && ArcEntry[i].Path != SBStrUtils.__Global.PathNormalizeSlashes("META-INF\\manifest.xml")) {
					NewPackage.CreateEntry(ArcEntry[i].Path);
				}
			}
		}

	}


	/// <summary>
	///  Base class for Open Office encryption handlers.
	/// </summary>
	public abstract class TElOfficeCustomEncryptionHandler : TElOfficeCustomSecurityHandler {
		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() {
			return TElOfficeCustomEncryptionHandler.MetaClass.Instance;
		}


		public class MetaClass : TElOfficeCustomSecurityHandler.MetaClass {
			public static readonly TElOfficeCustomEncryptionHandler.MetaClass Instance = new TElOfficeCustomEncryptionHandler.MetaClass();

			protected MetaClass() {
			}

			public override System.Type ActualType() {
				return typeof(TElOfficeCustomEncryptionHandler);
			}

			public override object @new(SBBaseClasses.TSBComponentBase Owner) {
				throw new System.Exception("abstract method");
			}

			public override object @new() {
				throw new System.Exception("abstract method");
			}
		}

		protected TElOfficeCustomEncryptionHandler(TSBComponentBase Owner) : base(Owner) {
		}

		protected TElOfficeCustomEncryptionHandler() : base() {
		}
	}

	#endregion
}
