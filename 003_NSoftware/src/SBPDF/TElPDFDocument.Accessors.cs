/*
 * Provides accessors over the loaded PDF file held in FPDFFile, plus the document's constructor,
 * Destroy and Open. Most getters start at the trailer or the document catalog and follow indirect
 * references (TElPDFRef.Obj.Obj) until they reach the dictionary, array or stream they need. Some
 * getters throw EElPDFDocumentError when the resolved object has the wrong type, while others
 * return null. Count and indexed getters read the internal lists that loading fills. Open must
 * succeed before the document counts as opened, and SetDecryptionMode is refused once it has.
 */
using System;
using System.IO;
using SBDC;
using SBDCSec;
using SBLists;
using SBPDFCore;
using SBRDN;
using SBStringList;
using SBX509;

namespace SBPDF
{
	/// <summary>Used to process PDF documents.</summary>
	public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Clears RevInfo and refills it from the catalog's DSS dictionary, reading its Certs,
		/// OCSPs and CRLs arrays in that order. If the catalog has no DSS dictionary, RevInfo is
		/// simply left empty.
		/// </summary>
		protected internal void ExtractRevocationInfoFromDSS(TElPDFPublicKeyRevocationInfo RevInfo)
		{
			TElPDFDictionary Catalog;
			TElPDFDictionary DSS;
			TElPDFArray Arr;
			TElX509Certificate Cert;
			int i;
			int Idx;
			byte[] TmpArray = null;
			// TmpArray holds each entry's decompressed bytes in turn, and the finally block
			// releases it once at the end.
			SBUtils.__Global.SetLength(ref TmpArray, 0);
			try
			{
				RevInfo.Clear();
				Catalog = GetDocumentCatalog();
				DSS = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Catalog, "DSS", false);
				if (DSS != null)
				{
					Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSS, "Certs", false);
					if (Arr != null)
					{
						for (i = 0; i <= Arr.Count - 1; i++)
						{
							// Only an array entry that is an indirect reference resolving to a
							// stream is used; any other entry is skipped without error.
							if (Arr[i] is TElPDFRef && ((TElPDFRef)Arr[i]).Obj != null && (((TElPDFRef)Arr[i]).Obj.Obj) is TElPDFStream)
							{
								TmpArray = ((TElPDFStream)((TElPDFRef)Arr[i]).Obj.Obj).DecompressedStream;
								Cert = new TElX509Certificate(null);
								try
								{
									// A null buffer is passed with length 0, so LoadFromBuffer
									// decides what an empty certificate means.
									Cert.LoadFromBuffer(TmpArray, 0, ((TmpArray != null) ? (TmpArray.Length) : (0)));
									RevInfo.Certificates.Add(Cert, true);
								}
								catch (Exception E)
								{
									// When DefaultExceptionHandler returns false, the failure is
									// swallowed and the loop moves on to the next certificate, so
									// one bad entry does not stop the rest.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
										throw;
								}
								finally
								{
									// FreeAndNil takes a ref object, so the certificate goes
									// through an object temporary. The temporary certificate is
									// freed here whether or not loading succeeded.
									object tmpCert = Cert;
									SBUtils.__Global.FreeAndNil(ref tmpCert);
									Cert = (TElX509Certificate)tmpCert;
								}
							}
						}
					}

					Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSS, "OCSPs", false);
					if (Arr != null)
					{
						for (i = 0; i <= Arr.Count - 1; i++)
						{
							if (Arr[i] is TElPDFRef && ((TElPDFRef)Arr[i]).Obj != null && (((TElPDFRef)Arr[i]).Obj.Obj) is TElPDFStream)
							{
								TmpArray = ((TElPDFStream)((TElPDFRef)Arr[i]).Obj.Obj).DecompressedStream;
								// OCSP responses are stored as raw bytes without parsing: a slot
								// is added first and then filled by index.
								Idx = RevInfo.AddOCSPResponse();
								RevInfo.set_OCSPResponses(Idx, TmpArray);
							}
						}
					}

					Arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(DSS, "CRLs", false);
					if (Arr != null)
					{
						for (i = 0; i <= Arr.Count - 1; i++)
						{
							if (Arr[i] is TElPDFRef && ((TElPDFRef)Arr[i]).Obj != null && (((TElPDFRef)Arr[i]).Obj.Obj) is TElPDFStream)
							{
								TmpArray = ((TElPDFStream)((TElPDFRef)Arr[i]).Obj.Obj).DecompressedStream;
								// The CRL slot is created before parsing so that LoadFromBuffer
								// can run on RevInfo[Idx], which means a failed load must remove
								// the slot again.
								Idx = RevInfo.AddCRL();
								int LoadResult = -1;
								try
								{
									LoadResult = RevInfo[Idx].LoadFromBuffer(TmpArray);
								}
								catch (Exception E)
								{
									// If the handler asks for a rethrow, the half-built CRL is
									// removed first so RevInfo keeps no empty slot.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
									{
										RevInfo.RemoveCRL(Idx);
										throw;
									}
								}

								// LoadResult starts at -1, so a swallowed exception also removes
								// the slot. For example, if an exception is swallowed, LoadResult
								// stays at -1 and the CRL at Idx is removed. If loading returns 0,
								// the CRL is kept.
								if (LoadResult != 0)
									RevInfo.RemoveCRL(Idx);
							}
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpArray);
			}
		}
		
		/// <summary>
		/// Returns the trailer's ID array. When the entry is missing and the document is not
		/// encrypted, it generates a new ID and stores it in the trailer, so this getter can change
		/// the document.
		/// </summary>
		protected internal TElPDFArray GetDocumentID()
		{
			TElPDFDictionary trailer = FPDFFile.Trailer;
			TElPDFObject tmpObj = trailer.GetItemByName("ID");
			TElPDFArray ret;
			// Only an object that is itself an array is accepted; no reference is followed, and
			// any other present value throws 720972.
			if (tmpObj != null && tmpObj is TElPDFArray)
				ret = (TElPDFArray)tmpObj;
			else if (tmpObj == null)
			{
				if (FEncrypted)
				{
					// document is encrypted, do not add new doc ID
					ret = null;
				}
				else
				{
					tmpObj = new TElPDFArray(FPDFFile);
					this.GenerateDocumentID((TElPDFArray)tmpObj);
					trailer.SetItemByName("ID", tmpObj);
					ret = (TElPDFArray)tmpObj;
				}
			}
			else
				throw new EElPDFDocumentError(720972, "Invalid document ID");
			return ret;
		}
		
		protected internal int GetDocumentVersion()
		{
			int tmpResult = FPDFFile.Version;
			return tmpResult;
		}
		
		/// <summary>
		/// Changing the version is refused once any signature entry has FCalculated set. The loop
		/// checks every entry and throws at the first calculated one.
		/// </summary>
		protected internal void SetDocumentVersion(int Version)
		{
			int i;
			for (i = 0; i <= FSignatureEntries.Count - 1; i++)
			{
				if (((TElPDFSignature)FSignatureEntries[i]).FCalculated)
				{
					throw new EElPDFDocumentError(720979, "Cannot modify version in signed document");
				}
			}

			FPDFFile.Version = Version;
		}
		
		protected internal TElPDFArray GetDocumentRoot()
		{
			TElPDFArray tmpResult = FPDFFile.Root;
			return tmpResult;
		}
		
		protected internal int GetSignatureEntryCount()
		{
			int tmpResult = FSignatureEntries.Count;
			return tmpResult;
		}
		
		/// <summary>
		/// For an encrypted document, the trailer's Encrypt entry must be a resolvable reference to
		/// a dictionary. Encryption data is then extracted into the new handler before it is
		/// assigned.
		/// </summary>
		protected internal void SetHandler(TElPDFSecurityHandler Value)
		{
			if (this.Encrypted)
			{
				TElPDFDictionary trailer = FPDFFile.Trailer;
				TElPDFObject encObj = trailer.GetItemByName("Encrypt");
				if (encObj != null && (encObj) is TElPDFRef && ((TElPDFRef)encObj).Obj != null)
				{
					encObj = ((TElPDFRef)encObj).Obj.Obj;
					if (encObj != null && (encObj) is TElPDFDictionary)
					{
						TElPDFDictionary encDict = (TElPDFDictionary)encObj;
						this.ExtractEncryptionInformation(encDict, Value);
					}
				}
			}
			// The handler gets a back-reference to this document, so Value must not be null.
			FHandler = Value;
			Value.FDocument = this;
		}
		
		/// <summary>
		/// If the trailer has no Size entry, a new TElPDFReal is added. The value is written only
		/// when the entry is a TElPDFReal; an existing Size of another type is left unchanged.
		/// </summary>
		protected internal void SetObjectCount(int Value)
		{
			TElPDFObject tmpObj = FPDFFile.Trailer.GetItemByName("Size");
			if (tmpObj == null)
			{
				tmpObj = new TElPDFReal(FPDFFile);
				FPDFFile.Trailer.Add(SBUtils.__Global.BytesOfString("Size"), tmpObj);
			}
			if (tmpObj is TElPDFReal)
				((TElPDFReal)tmpObj).IntValue = Value;
		}
		
		/// <summary>
		/// Walks Root, then Pages, then the first element of Kids, following exactly one reference
		/// at each step. A missing or malformed Root throws 720970. Failures after the Root step
		/// only leave the result null, as does an empty Kids array.
		/// </summary>
		protected internal TElPDFDictionary GetFirstPage()
		{
			TElPDFObject tmpObj;
			TElPDFDictionary ret = null;
			tmpObj = FPDFFile.Trailer.GetItemByName("Root");
			if (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null && ((TElPDFRef)tmpObj).Obj.Obj is TElPDFDictionary)
			{
				tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
				tmpObj = ((TElPDFDictionary)tmpObj).GetItemByName("Pages");
				if (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null && ((TElPDFRef)tmpObj).Obj.Obj is TElPDFDictionary)
				{
					tmpObj = SBPDFCore.__Global.GetArrayObjectFromDictionary((TElPDFDictionary)((TElPDFRef)tmpObj).Obj.Obj, "Kids", false);
					if (tmpObj != null && ((TElPDFArray)tmpObj).Count > 0)
					{
						tmpObj = ((TElPDFArray)tmpObj)[0];
						if (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null && ((TElPDFRef)tmpObj).Obj.Obj is TElPDFDictionary)
						{
							ret = (TElPDFDictionary)((TElPDFRef)tmpObj).Obj.Obj;
						}
					}
				}
			}
			else
				throw new EElPDFDocumentError(720970, "Invalid ROOT entry");
			return ret;
		}
		
		/// <summary>
		/// Follows any chain of references from the trailer's Root entry. A missing Root returns
		/// null. A chain ending in a non-dictionary, or in a reference whose Obj is null, throws
		/// 720973.
		/// </summary>
		protected internal TElPDFDictionary GetDocumentCatalog()
		{
			TElPDFDictionary ret;
			TElPDFObject tmpObj = FPDFFile.Trailer.GetItemByName("Root");
			if (tmpObj != null)
			{
				while (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null)
					tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
				if (!(tmpObj is TElPDFDictionary))
				{
					throw new EElPDFDocumentError(720973, 
					                              "Invalid document ({0})", "Bad document catalog");
				}
				ret = (TElPDFDictionary)tmpObj;
			}
			else
				ret = null;
			return ret;
		}
		
		/// <summary>
		/// Same resolution as GetDocumentCatalog but for the trailer's Info entry. It returns null
		/// when Info is absent and throws 720974 when Info does not resolve to a dictionary.
		/// </summary>
		protected internal TElPDFDictionary GetDocumentInfoDictionary()
		{
			TElPDFDictionary ret;
			TElPDFObject tmpObj = FPDFFile.Trailer.GetItemByName("Info");
			if (tmpObj != null)
			{
				while (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null)
					tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
				if (!(tmpObj is TElPDFDictionary))
				{
					throw new EElPDFDocumentError(720974, 
					                              "Invalid document ({0})", "Bad information dictionary");
				}
				ret = (TElPDFDictionary)tmpObj;
			}
			else
				ret = null;
			return ret;
		}
		
		/// <summary>
		/// Unlike GetDocumentNames, this getter never throws for a wrong type. It returns null when
		/// the catalog is missing, when Names is missing, or when Names does not resolve to a
		/// dictionary.
		/// </summary>
		protected internal TElPDFDictionary GetDocumentNameDictionary()
		{
			TElPDFDictionary catalog;
			TElPDFObject tmpObj;
			TElPDFDictionary ret = null;
			catalog = this.GetDocumentCatalog();
			if (catalog != null)
			{
				tmpObj = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(catalog, "Names", false);
				if (tmpObj != null)
				{
					while (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null)
						tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
					if (tmpObj is TElPDFDictionary)
					{
						ret = (TElPDFDictionary)tmpObj;
					}
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Resolves the catalog's Pages entry through references and requires the final object to
		/// be a TElPDFArray, throwing 720975 otherwise. It returns null when the catalog or the
		/// Pages entry is absent.
		/// </summary>
		protected internal TElPDFArray GetDocumentPages()
		{
			TElPDFDictionary catalog;
			TElPDFObject tmpObj;
			TElPDFArray ret = null;
			catalog = this.GetDocumentCatalog();
			if (catalog != null)
			{
				tmpObj = catalog.GetItemByName("Pages");
				if (tmpObj != null)
				{
					while (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null)
						tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
					if (!(tmpObj is TElPDFArray))
					{
						throw new EElPDFDocumentError(720975, 
						                              "Invalid document ({0})", "Invalid pages dictionary");
					}
					ret = (TElPDFArray)tmpObj;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Resolves the catalog's Requirements entry the same way. It returns null when the catalog
		/// or entry is absent and throws 720976 when the entry does not resolve to an array.
		/// </summary>
		protected internal TElPDFArray GetDocumentRequirementsArray()
		{
			TElPDFDictionary catalog;
			TElPDFObject tmpObj;
			TElPDFArray ret = null;
			catalog = this.GetDocumentCatalog();
			if (catalog != null)
			{
				tmpObj = catalog.GetItemByName("Requirements");
				if (tmpObj != null)
				{
					while (tmpObj is TElPDFRef && ((TElPDFRef)tmpObj).Obj != null)
						tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
					if (!(tmpObj is TElPDFArray))
					{
						throw new EElPDFDocumentError(720976, 
						                              "Invalid document ({0})", "Invalid requirements dictionary");
					}
					ret = (TElPDFArray)tmpObj;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Reads the catalog's Names entry directly and throws 720977 when it does not resolve to a
		/// dictionary. This is the strict counterpart of GetDocumentNameDictionary.
		/// </summary>
		protected internal TElPDFDictionary GetDocumentNames()
		{
			TElPDFDictionary catalog;
			TElPDFObject tmpObj;
			TElPDFDictionary ret = null;
			catalog = this.GetDocumentCatalog();
			if (catalog != null)
			{
				tmpObj = catalog.GetItemByName("Names");
				if (tmpObj != null)
				{
					while (tmpObj is TElPDFRef)
						tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
					if (!(tmpObj is TElPDFDictionary))
					{
						throw new EElPDFDocumentError(720977, 
						                              "Invalid document ({0})", "Invalid names dictionary");
					}
					ret = (TElPDFDictionary)tmpObj;
				}
			}
			return ret;
		}
		
		protected internal bool GetEncrypted()
		{
			bool tmpResult = FEncrypted;
			return tmpResult;
		}
		
		protected internal bool GetSigned()
		{
			// A document counts as signed as soon as FSignatureEntries has at least one entry,
			// whether or not that signature is calculated.
			bool tmpResult = FSignatureEntries.Count > 0;
			return tmpResult;
		}
		
		protected internal int GetDocumentRequirementCount()
		{
			int tmpResult = FDocumentRequirements.Count;
			return tmpResult;
		}
		
		protected internal int GetPageInfoCount()
		{
			int tmpResult = FPageInfos.Count;
			return tmpResult;
		}
		
		protected internal int GetEmptySignatureFieldCount()
		{
			int tmpResult = FEmptySigFields.Count;
			return tmpResult;
		}
		
		protected internal int GetAttachedFileCount()
		{
			int tmpResult = FAttachedFiles.Count;
			return tmpResult;
		}
		
		/// <summary>
		/// The decryption mode can only be changed before Open sets FOpened. After that it throws
		/// 720980.
		/// </summary>
		protected internal void SetDecryptionMode(short Value)
		{
			if (FOpened)
			{
				throw new EElPDFDocumentError(720980, "Cannot change DecryptionMode property for opened document");
			}
			FDecryptionMode = Value;
		}
		
		/// <summary>
		/// Returns an empty array unless the catalog's Metadata entry is a resolvable reference to
		/// a stream. It reads the stream's Stream property, not DecompressedStream as the DSS
		/// reader does.
		/// </summary>
		protected internal byte[] GetXMPMetadataContent()
		{
			TElPDFDocument _this = this;
			TElPDFDictionary Catalog;
			TElPDFObject tmpObj;
			byte[] ret = SBUtils.__Global.EmptyArray();
			Catalog = this.DocumentCatalog;
			if (Catalog == null)
				return ret;
			
			tmpObj = Catalog.GetItemByName("Metadata");
			if (!(tmpObj is TElPDFRef) || ((TElPDFRef)tmpObj).Obj == null)
				return ret;
			
			tmpObj = ((TElPDFRef)tmpObj).Obj.Obj;
			if (tmpObj is TElPDFStream)
			{
				ret = ((TElPDFStream)tmpObj).Stream;
			}
			return ret;
		}
		
		/// <summary>
		/// A missing catalog throws 720973. A Metadata entry that is not a resolvable reference to
		/// a stream is removed first, so the creation branch below handles it the same way as an
		/// absent entry.
		/// </summary>
		protected internal void SetXMPMetadataContent(byte[] Value)
		{
			TElPDFDocument _this = this;
			TElPDFDictionary Catalog;
			TElPDFObject tmpObj;
			TElPDFRef aRef;
			TElPDFStream strm;
			int objectNumber = 0;
			int revNumber = 0;
			
			Catalog = this.DocumentCatalog;
			if (Catalog == null)
				throw new EElPDFDocumentError(720973, 
				                              "Invalid document ({0})", "Bad document catalog");
			
			tmpObj = Catalog.GetItemByName("Metadata");
			if (tmpObj != null && (!(tmpObj is TElPDFRef) || ((TElPDFRef)tmpObj).Obj == null || !(((TElPDFRef)tmpObj).Obj.Obj is TElPDFStream)))
			{
				Catalog.RemoveItemByName("Metadata");
				tmpObj = null;
			}
			
			if (tmpObj == null)
			{
				// The new metadata stream is tagged with Type Metadata and Subtype XML. It is made
				// an indirect object, and the catalog gets a reference to it.
				strm = SBPDFCore.__Global.CreateStream(FPDFFile);
				strm.Stream = Value;
				SBPDFCore.__Global.AddNameObjectToDictionary(strm.Dict, "Type", "Metadata");
				SBPDFCore.__Global.AddNameObjectToDictionary(strm.Dict, "Subtype", "XML");
				this.CreateIndirectObject(strm, ref objectNumber, ref revNumber);
				SBPDFCore.__Global.AddReferenceToDictionary(Catalog, "Metadata", this.CreateReference(objectNumber, revNumber));
				// The catalog itself gained an entry, so its enclosing indirect object also gets
				// XrefAdd. A catalog whose parent is not a TElPDFIndirect is not marked.
				if (Catalog.Parent is TElPDFIndirect)
					((TElPDFIndirect)Catalog.Parent).XrefAdd();
			}
			else
			{
				// An existing metadata stream is reused: its contents are replaced, and its
				// indirect object is marked with XrefAdd.
				aRef = (TElPDFRef)tmpObj;
				strm = (TElPDFStream)aRef.Obj.Obj;
				strm.Stream = Value;
				aRef.Obj.XrefAdd();
			}
			
		}
		
		/// <summary>
		/// Stores the async method, parameters and user data in fields, then runs Close(true),
		/// which reads them during the close. The finally block resets FAsyncMode and releases the
		/// user data, so these fields hold only during this call. The result is whatever
		/// FAsyncState holds after Close.
		/// </summary>
		protected internal TElDCAsyncState InternalInitiateAsyncOperation(TSBDCAsyncSignMethod AsyncSignMethod, TElDCParameters Pars, byte[] UserData)
		{
			TElPDFDocument _this = this;
			FAsyncMode = true;
			FAsyncSignMethod = AsyncSignMethod;
			FAsyncPars = Pars;
			FAsyncUserData = SBUtils.__Global.CloneArray(UserData);
			try
			{
				this.Close(true);
				return FAsyncState;
			}
			finally
			{
				FAsyncMode = false;
				SBUtils.__Global.ReleaseArray(ref FAsyncUserData);
			}
		}
		
		/// <summary>Obtains an electronic signature entry.</summary>
		/// <param name="Index">Index of the entry to return.<br></param>
		/// <returns>
		/// The signature record object. This object provides access to the signing certificate, revocation info entries
		///           and properties of the signature.
		///         </returns>
		/// <remarks>
		/// <p>This method may be used to obtain an entry from the list of certificates that were retrieved from the PDF
		///           file. Note, that this method expects a zero-based index, as the first signature has index 0.</p>
		///         </remarks>
		public TElPDFSignature GetSignatureEntry(int Index)
		{
			TElPDFSignature tmpResult;
			// Valid indexes are 0 to Count - 1. For example, with 3 entries, Index 3 or -1 throws
			// EElPDFError 720899. The as cast yields null for an element of another type.
			if (Index >= 0 && Index < FSignatureEntries.Count)
			{
				tmpResult = FSignatureEntries[Index] as TElPDFSignature;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, 
				                                "Index out of bounds ({0})", Index);
			}
			return tmpResult;
		}
		
		/// <summary>Retrieves a certain requirement from the requirements list.</summary>
		/// <param name="Index">The index of the requirement object to return.<br></param>
		/// <returns>
		/// A requirement object located at the specified position in the list.
		///         </returns>
		/// <remarks>
		/// <p>This method is used to contain a requirement object at a certain position in the list.</p>
		///         </remarks>
		public TElPDFRequirement GetDocumentRequirement(int Index)
		{
			TElPDFRequirement tmpResult;
			// Same bounds rule as GetSignatureEntry: an index outside 0 to Count - 1 throws
			// 720899.
			if (Index >= 0 && Index < FDocumentRequirements.Count)
			{
				tmpResult = FDocumentRequirements[Index] as TElPDFRequirement;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, 
				                                "Index out of bounds ({0})", Index);
			}
			return tmpResult;
		}
		
		/// <summary>Returns a page for a certain document page number.</summary>
		/// <param name="Index">The index of the page information structure to return.<br></param>
		/// <returns>
		/// A PDF page information object at specified index. Nil is returned if information on the requested page could
		///           not be collected.
		///         </returns>
		/// <remarks>
		/// <p>The method allows the developer to retrieve information about a certain page. This information can be
		///           modified later and applied to the page.</p>
		///         </remarks>
		public TElPDFPageInfo GetPageInfo(int Index)
		{
			TElPDFPageInfo tmpResult;
			// Same bounds rule: an index outside 0 to Count - 1 throws 720899 instead of returning
			// null.
			if (Index >= 0 && Index < FPageInfos.Count)
			{
				tmpResult = FPageInfos[Index] as TElPDFPageInfo;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, 
				                                "Index out of bounds ({0})", Index);
			}
			return tmpResult;
		}
		
		/// <summary>Returns a certain empty signature widget information object.</summary>
		/// <param name="Index">The index of the object to return.<br></param>
		/// <returns>
		/// An object that encodes information about a signature field that was allocated in the PDF document but which
		///           was not used for a signature.
		///         </returns>
		/// <remarks>
		/// <p>This method allows the developer to retrieve information on a certain empty signature widget. Using the
		///           object that is returned, it is possible to extract information about the widget including its properties
		///           and the text that is associated with it.</p>
		///         </remarks>
		public TElPDFSignatureInfo GetEmptySignatureField(int Index)
		{
			TElPDFSignatureInfo tmpResult;
			// Same bounds rule: an index outside 0 to Count - 1 throws 720899.
			if (Index >= 0 && Index < FEmptySigFields.Count)
			{
				tmpResult = FEmptySigFields[Index] as TElPDFSignatureInfo;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, 
				                                "Index out of bounds ({0})", Index);
			}
			return tmpResult;
		}
		
		/// <summary>Returns an object describing a file attachment at a given index.</summary>
		/// <param name="Index">The index of the file attachment.<br></param>
		/// <returns>
		/// The file attachment stored at the specified index.
		///         </returns>
		/// <remarks>
		/// <p>The method allows to obtain a file attachment stored in the document at a given index.</p>
		///         </remarks>
		public TElPDFFileAttachment GetAttachedFile(int Index)
		{
			TElPDFFileAttachment tmpResult;
			// Same bounds rule: an index outside 0 to Count - 1 throws 720899.
			if (Index >= 0 && Index < FAttachedFiles.Count)
			{
				tmpResult = FAttachedFiles[Index] as TElPDFFileAttachment;
			}
			else
			{
				throw new SBPDFCore.EElPDFError(720899, 
				                                "Index out of bounds ({0})", Index);
			}
			return tmpResult;
		}
		
		public TElPDFDocument() : base()
		{
			// Sets up empty lists, a fresh TElPDFFile and cleared flags. No file content is loaded
			// until Open, and FDSSRevocationInfo starts empty.
			FSignatureEntries = new ArrayList();
			FRemovedSignatures = new ArrayList();
			FPDFFile = new TElPDFFile(null);
			FStream = null;
			FHandler = null;
			FUsedSignatureNames = new TElStringList();
			FLinearized = false;
			FActivateSecurityHandlers = true;
			FOwnActivatedSecurityHandlers = true;
			FActivatedSecurityHandlers = new ArrayList();
			FEncrypted = false;
			FDecrypted = false;
			FDecryptedObjectsCount = 0;
			FSignAndEncrypt = false;
			FOpened = false;
			FRealStream = null;
			FTempStream = null;
			FDestroyTempStream = false;
			FDocumentRequirements = new ArrayList();
			FPageInfos = new ArrayList();
			FCompress = false;
			FEmptySigFields = new ArrayList();
			FAttachedFiles = new ArrayList();
			FRemovedAttachedFiles = new ArrayList();
			FAssemblyOptions = 1;
			FSignatureUpdatePerformed = false;
			FDocChangedBySecHandler = false;
			FDecryptionMode = 0;
			FAsyncMode = false;
			FAsyncSignMethod = TSBDCAsyncSignMethod.asmPKCS1;
			FAsyncPars = null;
			FAdobe8Compatibility = true;
			FExtractSignaturesFromPages = true;
			FLegalContentAttestation = new TElPDFLegalContentAttestation();
			FSignatureCustomDataName = "MivaZo.SecureBlackbox.AttachedData";
			FLastObjectNum = 0;
			FAsyncState = null;
			FDSSRevocationInfo = new TElPDFPublicKeyRevocationInfo();
		}
		
		public override void Destroy()
		{
			TElPDFDocument _this = this;
			object tmpObj;
			// Close(false) runs first, while FPDFFile and all lists still exist.
			_this.Close(false);
			
			tmpObj = FPDFFile;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FPDFFile = (TElPDFFile)tmpObj;
			
			// Each list that has a Clear method is cleared before the list object itself is freed.
			// FRemovedAttachedFiles is freed without a Clear call.
			_this.ClearSignatures();
			tmpObj = FSignatureEntries;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FSignatureEntries = (ArrayList)tmpObj;
			_this.ClearRemovedSignatures();
			tmpObj = FRemovedSignatures;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FRemovedSignatures = (ArrayList)tmpObj;
			tmpObj = FUsedSignatureNames;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FUsedSignatureNames = (TElStringList)tmpObj;
			_this.ClearActivatedSecurityHandlers();
			tmpObj = FActivatedSecurityHandlers;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FActivatedSecurityHandlers = (ArrayList)tmpObj;
			_this.ClearDocumentRequirements();
			tmpObj = FDocumentRequirements;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FDocumentRequirements = (ArrayList)tmpObj;
			_this.ClearPageInfos();
			tmpObj = FPageInfos;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FPageInfos = (ArrayList)tmpObj;
			_this.ClearEmptySignatureFields();
			tmpObj = FEmptySigFields;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FEmptySigFields = (ArrayList)tmpObj;
			_this.ClearAttachedFiles();
			tmpObj = FAttachedFiles;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FAttachedFiles = (ArrayList)tmpObj;
			tmpObj = FRemovedAttachedFiles;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FRemovedAttachedFiles = (ArrayList)tmpObj;
			tmpObj = FLegalContentAttestation;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FLegalContentAttestation = (TElPDFLegalContentAttestation)tmpObj;
			tmpObj = FDSSRevocationInfo;
			SBUtils.__Global.FreeAndNil(ref tmpObj);
			FDSSRevocationInfo = (TElPDFPublicKeyRevocationInfo)tmpObj;
			SBUtils.__Global.ReleaseString(ref FSignatureCustomDataName);
			// FAsyncState is only dropped here, not freed.
			FAsyncState = null;
			base.Destroy();
		}
		
		/// <summary>Extracts asynchronous operation state data using the given handler.</summary>
		/// <param name="Handler">A security handler object.<br></param>
		/// <param name="State">Asynchronous operation state object.<br></param>
		/// <returns>
		/// Additional data that was provided by the signing operation initiator via the InitiateSign call.
		///         </returns>
		/// <remarks>
		/// <p>This function works from inside a secure handler's SignEx event handler. It accepts the asynchronous
		///           operation state object that was passed by SecureBlackbox in this event's parameters. The function will
		///           return additional data that may have been supplied by the operation initiator in the InitiateSign call. If
		///           no additional data is present, an empty array will be returned.</p>
		///         </remarks>
		public static byte[] ExtractAdditionalDataFromAsyncState(TElPDFSecurityHandler Handler, TElDCAsyncState State)
		{
			// Asks the handler for the async data stored in State and parses it as a relative
			// distinguished name. It returns a copy of the value of the first attribute whose OID
			// equals SB_OID_DC_PDF_USER_DATA, or an empty array when no attribute matches.
			byte[] ret;
			TElRelativeDistinguishedName Name;
			int i;
			byte[] res = SBUtils.__Global.EmptyArray();
			ret = Handler.ExtractAsyncData(State);
			Name = new TElRelativeDistinguishedName();
			try
			{
				// Empty async data skips parsing, so Name stays empty, the loop does not run and
				// the result is empty.
				if ((ret != null ? ret.Length : 0) > 0)
					Name.LoadFromBuffer(ret, 0, ret != null ? ret.Length : 0, false);
				try
				{
					for (i = 0; i <= Name.Count - 1; i++)
					{
						if (SBUtils.__Global.CompareContent(Name.get_OIDs(i), __Global.SB_OID_DC_PDF_USER_DATA))
						{
							res = SBUtils.__Global.CloneArray(Name[i]);
							break;
						}
					}
				}
				catch (Exception E)
				{
					// Errors raised while scanning attributes are either rethrown or turned into
					// EElPDFError 721211, depending on DefaultExceptionHandler. Errors from
					// LoadFromBuffer above are outside this try and pass through unchanged.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
						throw;
					else
						throw new SBPDFCore.EElPDFError(721211, "Bad asynchronous operation state");
				}
			}
			finally
			{
				// Name is freed and the handler's raw data released on every path, including
				// exceptions.
				object tmpName = Name;
				SBUtils.__Global.FreeAndNil(ref tmpName);
				Name = (TElRelativeDistinguishedName)tmpName;
				SBUtils.__Global.ReleaseArray(ref ret);
			}
			return res;
		}

		public void Open(Stream Stream)
		{
			TElPDFDocument _this = this;
			// A license key is required. When one is set, it must include package 5, otherwise
			// EElLicenseError is thrown before any reading.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(5))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBUtils.__Global.GetTimeLen() != 1)
				SBPDFUtils.__Global.TickCounter();
			
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			
			// Reset clears prior state before the input is copied into a fresh temporary stream.
			// Parsing then reads FTempStream, not the caller's stream.
			_this.Reset();
			_this.CreateTemporaryStream();
			SBStreams.__Global.CopyStreamNoSeek(Stream, FTempStream, 0);
			FStream = FTempStream;
			// If loading fails, FStream is cleared and the exception propagates. FRealStream and
			// FOpened are left unset, so the document stays unopened.
			try
			{
				_this.LoadFromStream(FStream, 0);
			}
			catch (Exception)
			{
				FStream = null;
				throw;
			}
			// The caller's stream is recorded only after a successful load. Setting FOpened here
			// is what later blocks SetDecryptionMode.
			FRealStream = Stream;
			FOpened = true;
		}
	}
}
