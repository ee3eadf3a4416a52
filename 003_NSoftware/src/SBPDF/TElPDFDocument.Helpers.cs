/*
 * Helpers for the PDF document class. They write bytes at fixed stream offsets, add new numbered
 * indirect objects and references to them, flatten Kids trees of form fields, and collect
 * signature Contents strings and their DigestValue strings. They also raise the progress and
 * temporary-stream events, free the owned lists during Reset, and prepare the catalog before an
 * MDP-style signature. FLastObjectNum is shared state: CreateIndirectObject hands out
 * FLastObjectNum + 1, and Reset sets it back to zero. A new object is usually made with
 * CreateIndirectObject first, whose ref outputs then go to CreateReference to build the pointer
 * stored elsewhere.
 */
using System;
using System.Collections;
using System.IO;

using SBCustomCertStorage;
using SBSharedResource;
using SBDigitalSignature;
using SBPKCS12;
using SBPublicKeyCrypto;
using SBPublicKeyCrypto2;
using SBPublicKeyCryptoKeys;
using SBCertificateCrypto;
using SBCertStorage;
using SBConstants;
using SBCryptoProv;
using SBStandardCertStorage;
using SBPDFViewer;
using SBPDFStamperPDFOnly;
using SBAnnotationPDFOnly;
using SBDigitalSignatureCustomStorage;
using SBPKCS12Custom;
using SBStringList;
using SBPointArray;
using SBRectangle;
using SBRevocationCommon;
using SBRevocationStorage;
using SBRevocation;
using SBBlackbox;
using SBBlackboxUtil;
using SBMessageStorage;
using SBGraphics;
using SBCustomError;
using SBJSONBase;
using SBWinCert;
using SBPDFCore;
using SBLists;

using SBUtils;

namespace SBPDF
{
	public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Writes Size bytes at the absolute Offset, then restores the caller's position, so the
		/// stream must support seeking.
		/// </summary>
		protected internal void WriteChunkToStream(Stream Stream, long Offset, byte[] Buffer, int StartIndex, 
			int Size)
		{
			long Position;
			Position = Stream.Position;
			Stream.Position = Offset;
			Stream.Write(Buffer, StartIndex, Size);
			Stream.Position = Position;
		}

		/// <summary>
		/// Gives Obj the next free object number with generation 0, adds it to the file and to the
		/// xref, and returns the numbers through the ref parameters. For example, with
		/// FLastObjectNum 10 the object becomes 11 0, SetObjectCount gets 12 and FLastObjectNum
		/// ends at 11.
		/// </summary>
		protected internal SBPDFCore.TElPDFIndirect CreateIndirectObject(SBPDFCore.TElPDFObject Obj, 
			ref int ObjNum, ref int GenNum)
		{
		    TElPDFIndirect indirect;
			// Objects with no trailing bytes get the file's newline, so the next item written is
			// not glued to this one.
			if ((Obj.After == null) || (Obj.After.Length == 0))
			{
				Obj.After = SBUtils.__Global.BytesOfString(FPDFFile.NewLine);
			}
	
			indirect = new TElPDFIndirect(this.FPDFFile);
			indirect.Obj = Obj;
			indirect.ObjNumber = this.FLastObjectNum + 1;
			indirect.GenNumber = 0;

			ObjNum = indirect.ObjNumber;
			GenNum = indirect.GenNumber;

			// The indirect is added to the file before XrefAdd registers it.
			this.FPDFFile.Add(indirect);
			indirect.XrefAdd();	
			
			// This runs before the increment, so the count passed is the new object number plus
			// one.
			this.SetObjectCount(this.FLastObjectNum + 2);
			this.FLastObjectNum++;
			return indirect;
		}

		/// <summary>
		/// Builds a reference to ObjNum/GenNum whose number separator is a single space; it creates
		/// no object itself.
		/// </summary>
		protected internal SBPDFCore.TElPDFRef CreateReference(int ObjNum, int GenNum)
		{
		    TElPDFRef reference;
			reference = new TElPDFRef(this.FPDFFile);
			reference.Between = SBUtils.__Global.BytesOfString(" ");
			reference.SetNumbers(ObjNum,GenNum);
			return reference;
		}

		/// <summary>
		/// Flattens the tree under RootObj into a list of dictionaries, root first and each node
		/// followed by its kids. A reference as root is resolved first. A root that is not a
		/// dictionary gives null instead of an empty list.
		/// </summary>
		protected internal SBLists.ArrayList ExpandKids(SBPDFCore.TElPDFObject RootObj)
		{
			SBPDFCore.TElPDFObject Obj;
			int i, j, k;

			if ((RootObj is TElPDFRef) && (((TElPDFRef)(RootObj)).Obj != null))
				RootObj = ((TElPDFRef)(RootObj)).Obj.Obj;

            SBLists.ArrayList Result = null;

			if (!(RootObj is TElPDFDictionary))
				return Result;

            Result = new SBLists.ArrayList();
			try
			{
				Result.Add(RootObj);

				// Result grows while it is walked, so the bound is read on every pass. Children go
				// right after their parent, in Kids order, which keeps a depth-first, pre-order layout.
				// For example, with root R and kids A and B, the list becomes R, A, B, and A's
				// kids then land after A.
				for (j = 0; j < Result.Count; j++)
				{
					Obj = ((TElPDFDictionary)(Result[j])).GetItemByName("Kids");

					if ((Obj is TElPDFRef) && (((TElPDFRef)(Obj)).Obj != null))
						Obj = ((TElPDFRef)(Obj)).Obj.Obj;

					if (Obj is TElPDFArray)
					{
                        // k is where the next child goes: right after the parent, then after each
                        // sibling already placed.
                        int ci1 = (int)(((TElPDFArray)(Obj)).Count - 1);
                        k = j + 1;
						for (i = 0; i <= ci1; i++)
						{
							RootObj = ((TElPDFArray)(Obj))[i];

							if ((RootObj is TElPDFRef) && (((TElPDFRef)(RootObj)).Obj != null))
								RootObj = ((TElPDFRef)(RootObj)).Obj.Obj;

							// Dictionaries already in the list are skipped, so a Kids cycle or a
							// shared kid cannot loop forever or appear twice.
							if ((RootObj is TElPDFDictionary) && 
							(Result.IndexOf(RootObj) < 0))
								Result.Insert(k++, RootObj);
						}
					}
				}
			}
			catch (System.Exception)
			{
				// The partial list is freed before rethrowing, so a failure leaves the caller
				// nothing to release.
				object tempObj = Result;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Result = (SBLists.ArrayList)tempObj;
				throw;
			}

            return Result;
		}

		/// <summary>
		/// Replaces the contents of F in place with every listed dictionary followed by its
		/// descendants in pre-order. Each entry of F must be a TElPDFDictionary, since entries are
		/// cast without a check.
		/// </summary>
		protected internal void ExpandFields(SBLists.ArrayList F)
		{
			SBLists.ArrayList Temp;
			SBPDFCore.TElPDFObject Obj;
			SBPDFCore.TElPDFObject Child;
			int i, j;

			Temp = new SBLists.ArrayList();
			try
			{
                int ci1 = F.Count - 1;
			    for (i = 0; i <= ci1; i++)
			    {
			        // F is copied to Temp and emptied, and then refilled while Temp is walked.
			        Temp.Add(F[i]);
			    }
                F.Clear();

				for (j = 0;  j < Temp.Count; j++)
				{
					// Temp grows while it is walked, so Count is read on every pass.
					Obj = ((TElPDFDictionary)(Temp[j])).GetItemByName("Kids");

					if ((Obj is TElPDFRef) && (((TElPDFRef)(Obj)).Obj != null))
						Obj = ((TElPDFRef)(Obj)).Obj.Obj;

					if (Obj is TElPDFArray)
					{
						int ci2 = (int)(((TElPDFArray)(Obj)).Count - 1);
						for (i = 0; i <= ci2; i++)
						{
							Child = ((TElPDFArray)(Obj))[i];

							if ((Child is TElPDFRef) && (((TElPDFRef)(Child)).Obj != null))
								Child = ((TElPDFRef)(Child)).Obj.Obj;

							// For parent j, child i goes to j+1+i, or to the end when that lies
							// past the list. For example, Temp [A, D] with A's kids B, C becomes
							// [A, B, C, D]. A child already in F, such as an ancestor, is not
							// queued again.
							if ((Child is TElPDFDictionary) && 
							(F.IndexOf(Child) < 0))
								if (i + 1 > Temp.Count - j)
									Temp.Add(Child);
								else
									Temp.Insert(i + 1 + j, Child);
						}
					}

					// A node reaches F only after its kids are queued, and only once.
					if (F.IndexOf(Temp[j]) < 0)
						F.Add(Temp[j]);
				}
			}
			finally
			{
				object tempObj = Temp;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				Temp = (SBLists.ArrayList)tempObj;
			}
		}

		/// <summary>
		/// Fills List with the signature Contents strings found in the document, then appends the
		/// DigestValue strings from those signatures' Reference entries. List is cleared first, so
		/// any earlier contents are lost.
		/// </summary>
		protected internal void GetSignatureContentsObj(SBLists.ArrayList List)
		{
			SBPDFCore.TElPDFObject Obj;
			SBPDFCore.TElPDFObject ObjTemp;
			SBPDFCore.TElPDFObject FieldType;
			SBPDFCore.TElPDFObject Item;
			SBPDFCore.TElPDFArray Array;
			SBLists.ArrayList Fields;
			SBLists.ArrayList Temp;
            string TypeKey = null;
			int i, j, n;

			List.Clear();

			if (!this.FEncrypted)
			{
				// Unencrypted path: everything is reached from the catalog. This needs trailer
				// Root to be a reference to a dictionary; otherwise this branch adds nothing.
				ObjTemp = this.FPDFFile.Trailer.GetItemByName("Root");
				if ((ObjTemp != null) && (ObjTemp is TElPDFRef) && 
				(((TElPDFRef)(ObjTemp)).Obj.Obj is TElPDFDictionary))
				{
					// The usage-rights signature is reached through Perms, then UR3, then
					// Contents, resolving a reference at each step.
					Obj = ((TElPDFDictionary)(((TElPDFRef)(ObjTemp)).Obj.Obj)).GetItemByName("Perms");

					if (Obj is TElPDFRef)
						Obj = ((TElPDFRef)(Obj)).Obj.Obj;

					if ((Obj != null) && (Obj is TElPDFDictionary))
					{
						Obj = ((TElPDFDictionary)(Obj)).GetItemByName("UR3");

						if (Obj is TElPDFRef)
							Obj = ((TElPDFRef)(Obj)).Obj.Obj;

						if (Obj is TElPDFDictionary)
						{
							Obj =  ((TElPDFDictionary)(Obj)).GetItemByName("Contents");
							if (Obj is SBPDFCore.TElPDFString)
								List.Add(Obj);
						}
					}

					Obj = ((TElPDFDictionary)(((TElPDFRef)(ObjTemp)).Obj.Obj)).GetItemByName("AcroForm");

					if (Obj is TElPDFRef)
						Obj = ((TElPDFRef)(Obj)).Obj.Obj;

					if ((Obj != null) && (Obj is TElPDFDictionary))
					{
						Obj = ((TElPDFDictionary)(Obj)).GetItemByName("Fields");

						// A Fields reference is followed only when it points to an array.
						if ((Obj != null) && (Obj is TElPDFRef) &&
						(((TElPDFRef)(Obj)).Obj.Obj is TElPDFArray))
							Obj = ((TElPDFRef)(Obj)).Obj.Obj;

						if ((Obj != null) && (Obj is TElPDFArray))
						{
							Array = (TElPDFArray)(Obj);

							Fields = new SBLists.ArrayList();
							try
							{
								int ci2 = (int)(Array.Count - 1);
								for (i = 0; i <= ci2; i++)
								{
									// Entries that are not dictionaries are dropped here, because
									// ExpandFields casts every entry to a dictionary.
									if (Array[i] is TElPDFRef)
										Obj = ((TElPDFRef)(Array[i])).Obj.Obj;
									else
										Obj = Array[i];

									if (Obj is TElPDFDictionary)
										Fields.Add(Obj);
								}

								// After expansion, Fields also holds nested kid fields, so
								// signatures deep in the form tree are found.
								ExpandFields(Fields);

                                int ci3 = Fields.Count - 1;
								for (i = 0; i <= ci3; i++)
								{
									Item = (TElPDFObject)(Fields[i]);

									if (Item is TElPDFRef)
										Item = ((TElPDFRef)(Item)).Obj.Obj;

									if (Item is TElPDFDictionary)
									{
										FieldType = ((TElPDFDictionary)(Item)).GetItemByName("FT");

										// The FT name is compared in lower case, so Sig matches in
										// any case.
										if ((FieldType is TElPDFName) &&
											(SBStrUtils.__Global.StringToLowerInvariant(((TElPDFName)(FieldType)).Name) == "sig"))
										{
											// The signature dictionary sits under V, and its
											// Contents string is collected.
											Obj = ((TElPDFDictionary)(Item)).GetItemByName("V");

											if (Obj is TElPDFRef)
												Obj = ((TElPDFRef)(Obj)).Obj.Obj;

											if (Obj is TElPDFDictionary)
											{
												Obj = ((TElPDFDictionary)(Obj)).GetItemByName("Contents");

												if (Obj is TElPDFString)
													List.Add(Obj);
											}
										}
									}
								}
							}
							finally
							{
								object tempObj = Fields;
								SBUtils.__Global.FreeAndNil(ref tempObj);
								Fields = (SBLists.ArrayList)tempObj;
							}
						}
					}
				}
			}
			else
			{
				try
				{
                    // Encrypted path: instead of walking from the catalog, every top-level object
                    // of the file is classified on its own.
                    int ci3 = (int)(FPDFFile.Root.Count - 1);
					for (i = 0; i <= ci3; i++)
					{
						Obj = ((TElPDFObject)(FPDFFile.Root[i]));

						if (Obj is TElPDFRef)
						{
							try
							{
								// If resolving a reference fails, DefaultExceptionHandler decides
								// whether to rethrow; otherwise the entry is skipped.
								if (((TElPDFRef)(Obj)).Obj != null)
									Obj = ((TElPDFRef)(Obj)).Obj.Obj;
								else
									Obj = null;
							}
							catch (System.Exception e)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
								    throw;
								Obj = null;
							}
						}
						else
						{
							if (Obj is TElPDFIndirect)
								Obj = ((TElPDFIndirect)(Obj)).Obj;
						}

						if (Obj is TElPDFDictionary)
						{
							// The kind is taken from Type, or from FT when Type is missing.
							TypeKey = SBPDFCore.__Global.GetNameObjectFromDictionary((TElPDFDictionary)(Obj), "Type", 
								"", false);

                            if (string.IsNullOrEmpty(TypeKey))
								TypeKey = 
									SBPDFCore.__Global.GetNameObjectFromDictionary((TElPDFDictionary)(Obj), "FT", 
									"", false);

							// For the catalog, the scan moves to its Perms dictionary, which is
							// taken as found and not resolved through a reference. Clearing
							// TypeKey sends it to the UR3 lookup below, and a catalog without such
							// Perms is skipped.
							if (SBUtils.__Global.CompareStr(TypeKey, "Catalog") == 0)
							{
								Obj = ((TElPDFDictionary)(Obj)).GetItemByName("Perms");

								if (!(Obj is TElPDFDictionary))
									continue;
								TypeKey = "";
							}

							if (string.IsNullOrEmpty(TypeKey))
							{
								// An untyped dictionary holding UR3 is replaced by the UR3
								// dictionary, whose own Type then decides. A UR3 that is not a
								// dictionary skips the entry.
								FieldType = ((TElPDFDictionary)(Obj)).GetItemByName("UR3");

								if (FieldType != null)
								{
									if (!(FieldType is TElPDFDictionary))
										continue;
									Obj = FieldType;
									TypeKey = SBPDFCore.__Global.GetNameObjectFromDictionary((TElPDFDictionary)(Obj), "Type", 
										"", false);
								}
							}

							// A dictionary counts as a signature when typed Sig or DocTimeStamp,
							// or when it has both SubFilter and ByteRange whatever its type.
							if ((SBUtils.__Global.CompareStr(TypeKey, "Sig") == 0) ||
								(SBUtils.__Global.CompareStr(TypeKey, "DocTimeStamp") == 0) ||
								(((TElPDFDictionary)(Obj)).GetItemByName("SubFilter") != null &&
								((TElPDFDictionary)(Obj)).GetItemByName("ByteRange") != null))
							{
								Obj = ((TElPDFDictionary)(Obj)).GetItemByName("Contents");

								if (Obj is TElPDFString)
									List.Add(Obj);
							}
						}
					}
				}
				finally
				{
                    // TypeKey is released even when the scan throws.
                    SBUtils.__Global.ReleaseString(ref TypeKey);
				}
			}

			// Second pass: for each Contents string, its parent dictionary's Reference array is
			// searched for DigestValue strings.
			Temp = new SBLists.ArrayList();
			try
			{
				// n is fixed before the loop, and new strings wait in Temp, so appended digests
				// are not scanned in turn. List ends with all Contents first, then all digests.
				n = List.Count - 1;
				for (i = 0; i <= n; i++)
				{
					if (List[i] is TElPDFString)
					{
						Item = ((TElPDFString)(List[i])).Parent;

						if (Item is TElPDFDictionary)
						{
							Item = SBPDFCore.__Global.GetArrayObjectFromDictionary((TElPDFDictionary)(Item), 
								"Reference", false);

							if (Item is TElPDFArray)
							{
								Array = (TElPDFArray)(Item);
								
								for (j = 0; j <= Array.Count - 1; j++)
								{
									Item = Array[j];

									if (Item is TElPDFRef)
										Item = ((TElPDFRef)(Item)).Obj.Obj;

									if (Item is TElPDFDictionary)
									{
										Obj = ((TElPDFDictionary)(Item)).GetItemByName("DigestValue");

										if (Obj is TElPDFString)
											Temp.Add(Obj);
									}
								}
							}
						}
					}
				}

                int cj2 = Temp.Count - 1;
			    for (j = 0; j <= cj2; j++)
			    {
			        List.Add(Temp[j]);
			    }
			}
			finally
			{
				object tempObj2 = Temp;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				Temp = (SBLists.ArrayList)tempObj2;
			}
		}

		/// <summary>
		/// Returns true to go on and false when the handler sets Cancel; with no handler it always
		/// returns true.
		/// </summary>
		protected internal bool DoProgress(int Percent)
		{
            bool Cancel = false;
			if (FOnProgress != null)
				FOnProgress.Invoke(this, Percent, ref Cancel);

            bool Result = ! Cancel;
            return Result;
		}

		/// <summary>
		/// Both fields are reset first, so the handler starts from no stream. If it supplies none,
		/// a MemoryStream is used and marked for freeing by the document through
		/// FDestroyTempStream.
		/// </summary>
		protected internal Stream CreateTemporaryStream()
		{
			FDestroyTempStream = false;
			FTempStream = null;
			if (FOnCreateTemporaryStream != null)
				FOnCreateTemporaryStream.Invoke(this, ref FTempStream, ref FDestroyTempStream);

			if (FTempStream == null)
			{
				FTempStream = new MemoryStream();
				FDestroyTempStream = true;
			}

			Stream Result = FTempStream;
			return Result;
		}

		/// <summary>
		/// Frees each requirement, nulls its slot, then empties the list; the same free-null-clear
		/// pattern is used by the Clear methods below.
		/// </summary>
		protected internal void ClearDocumentRequirements()
		{
		    int i;
            int ci4 = FDocumentRequirements.Count - 1;
			for (i = 0; i <= ci4; i++)
			{
				(FDocumentRequirements[i] as TElPDFRequirement).Free();
				FDocumentRequirements[i] = null;
			}
			FDocumentRequirements.Clear();
		}

		protected internal void ClearPageInfos()
		{
            int i;
		    int ci5 = FPageInfos.Count - 1;
			for (i = 0; i <= ci5; i++)
			{
				(FPageInfos[i] as TElPDFPageInfo).Free();
				FPageInfos[i] = null;
			}
			FPageInfos.Clear();
		}

		protected internal void ClearEmptySignatureFields()
		{
            int i;
			int ci6 = FEmptySigFields.Count - 1;
			for (i = 0; i <= ci6; i++)
			{
				(FEmptySigFields[i] as TElPDFSignatureInfo).Free();
				FEmptySigFields[i] = null;
			}
			FEmptySigFields.Clear();
		}

		protected internal void ClearActivatedSecurityHandlers()
		{
			// Handlers are freed only when the document owns them, and FHandler is dropped in that
			// case. The list is emptied either way, so handlers it does not own are only
			// forgotten.
			if (FOwnActivatedSecurityHandlers)
			{
				FHandler = null;
			    int i;
				TElPDFSecurityHandler SH;
				int ci7 = FActivatedSecurityHandlers.Count - 1;
				for (i = 0; i <= ci7; i++)
				{
					SH = (FActivatedSecurityHandlers[i] as TElPDFSecurityHandler);
					FActivatedSecurityHandlers[i] = null;
					object tempObj = SH;
					SBUtils.__Global.FreeAndNil(ref tempObj);
					SH = (TElPDFSecurityHandler)tempObj;
				}
			}
			FActivatedSecurityHandlers.Clear();
		}

		/// <summary>
		/// Returns the document to its unopened state. Close runs first, then flags and counters
		/// are reset and the owned lists are freed. Because FLastObjectNum goes back to zero, later
		/// CreateIndirectObject calls start numbering from 1.
		/// </summary>
		protected internal void Reset()
		{
			TElPDFDocument Self = this;
			Self.Close(false);
			Self.ClearSignatures();
			Self.ClearRemovedSignatures();
			FLastObjectNum = 0;
			FUsedSignatureNames.Clear();
			FEncrypted = false;
			FDecrypted = false;
			FDecryptedObjectsCount = 0;
		    FSignAndEncrypt = false;
			FOpened = false;
			FSignatureUpdatePerformed = false;
			FDocChangedBySecHandler = false;

			Self.ClearActivatedSecurityHandlers();
			Self.ClearDocumentRequirements();
		    Self.ClearPageInfos();
		    Self.ClearEmptySignatureFields();
			Self.ClearAttachedFiles();
			
			FRemovedAttachedFiles.Clear();
			FDSSRevocationInfo.Clear();
		}

		/// <summary>
		/// Returns false only when catalog Names, Templates and Names lead to a non-empty array. No
		/// catalog, a missing link or an empty array all give true.
		/// </summary>
		protected internal bool DocumentSupportsMDP()
		{
		    TElPDFDocument sThisDocument = this;
		    TElPDFDictionary sDocCatalog;
		    TElPDFObject sDocumentTemplates;
		    bool result = true;

            sDocCatalog = sThisDocument.GetDocumentCatalog();
		    if (sDocCatalog != null)
		    {

		        sDocumentTemplates = sDocCatalog.GetItemByName("Names");
                if (sDocumentTemplates is TElPDFRef)
		            sDocumentTemplates = ((TElPDFRef) (sDocumentTemplates)).Obj.Obj;

		        if (sDocumentTemplates is TElPDFDictionary)
		        {
		            sDocumentTemplates = ((TElPDFDictionary) (sDocumentTemplates)).GetItemByName("Templates");
		            if (sDocumentTemplates is TElPDFRef)
		                sDocumentTemplates = ((TElPDFRef) (sDocumentTemplates)).Obj.Obj;

		            if (sDocumentTemplates is TElPDFDictionary)
		            {
		                sDocumentTemplates = ((TElPDFDictionary) (sDocumentTemplates)).GetItemByName("Names");
                        if (sDocumentTemplates is TElPDFRef)
		                    sDocumentTemplates = ((TElPDFRef) (sDocumentTemplates)).Obj.Obj;
		                if (sDocumentTemplates is TElPDFArray && ((TElPDFArray) (sDocumentTemplates)).Count > 0)
		                    result = false;
		            }
		        }
		    }

		    return result;
		}

		/// <summary>
		/// Prepares the document for an MDP-style signature in two stages. First, an AcroForm DR
		/// that points to the same object as some page's resources is swapped for its own copy.
		/// Second, when FInclude is set, the Legal dictionary is filled in from
		/// FLegalContentAttestation.
		/// </summary>
		protected internal void NormalizeDocumentForMDP()
		{
			TElPDFDocument sThisDocument = this;
			TElPDFDictionary page, docCatalog;
			TElPDFObject res, form, tempObj, parent, dr;
			SBLists.ArrayList resArr;
			int refNum = 0;
			int genNum = 0;
			bool isSame;
			resArr = new SBLists.ArrayList();
			try
			{
			    int ci7 = sThisDocument.PageInfoCount - 1;
				for (int i = 0; i <= ci7; i++)
				{
					page = sThisDocument[i].FPageObj;
					// A page without its own Resources takes them from the nearest Parent that has
					// some. The walk stops when a parent is not a dictionary or the chain ends.
					res = page.GetItemByName("Resources");
					if (res == null)
					{
						parent = page.GetItemByName("Parent");
						while (parent != null)
						{
						    if (parent is TElPDFRef)
						        parent = ((TElPDFRef) (parent)).Obj.Obj;

							if (parent is TElPDFDictionary)
							{
								tempObj = ((TElPDFDictionary)(parent)).GetItemByName("Resources");
								if (tempObj != null)
								{
									res = tempObj;
									break;
								}
								else 
									parent = ((TElPDFDictionary)(parent)).GetItemByName("Parent");
							}
							else
								break;
						}
					}
					//we put all object means as it may refer to the same object
					if (res is TElPDFRef) //TElPDFDictionary = dict, TElPDFRef = Ref
						resArr.Add(res);
				}

				// The catalog comes from the trailer Root reference, and only when that points to
				// a dictionary.
				docCatalog = null;
				tempObj = FPDFFile.Trailer.GetItemByName("Root");
				if ((tempObj != null) && (tempObj is TElPDFRef) && (((TElPDFRef)(tempObj)).Obj.Obj is TElPDFDictionary))
					docCatalog = (TElPDFDictionary)(((TElPDFRef)(tempObj)).Obj.Obj);
				if (docCatalog != null && docCatalog is TElPDFDictionary)
				{
					form = ((TElPDFDictionary) (docCatalog)).GetItemByName("AcroForm");
                    if (form is TElPDFRef)
                        form = ((TElPDFRef) (form)).Obj.Obj;
					if (form is TElPDFDictionary)
					{
						dr = ((TElPDFDictionary)(form)).GetItemByName("DR");
						isSame = false;
						if (dr is TElPDFRef)
						{
                            int ci8 = resArr.Count - 1;
							for (int i = 0; i <= ci8; i++)
							{
								// Matching uses object and generation numbers, because two
								// separate reference objects can point to the same dictionary.
								if ((resArr[i] as SBPDFCore.TElPDFRef).ObjNumber == (dr as TElPDFRef).ObjNumber &&
									(resArr[i] as SBPDFCore.TElPDFRef).GenNumber == (dr as TElPDFRef).GenNumber)
								{
									isSame = true;
									break;
								}
							}
						}
						//if the same dictionary, replace the reference of the dictionary with a dedicated copies.
						if (isSame)
						{
							if (dr is TElPDFRef)
								dr = ((TElPDFRef) (dr)).Obj.Obj;
						    if (dr is TElPDFDictionary)
						    {
						        // The copy becomes a new indirect object, and refNum/genNum,
						        // filled by CreateIndirectObject, point DR at it, so pages keep
						        // the original.
						        TElPDFDictionary cpDict = (TElPDFDictionary) (((TElPDFDictionary) (dr)).CreateCopy());
						        cpDict.Render = true;
						        sThisDocument.CreateIndirectObject(cpDict, ref refNum, ref genNum);
						        ((TElPDFDictionary) (form)).SetItemByName("DR", sThisDocument.CreateReference(refNum, genNum));
						    }
						}
					}
				}
			}
			finally
			{
				object tempObj2 = resArr;
				SBUtils.__Global.FreeAndNil(ref tempObj2);
				resArr = (SBLists.ArrayList)tempObj2;
			}

			if (FLegalContentAttestation.FInclude)
			{
				docCatalog = sThisDocument.GetDocumentCatalog();
				if (docCatalog != null)
				{
					TElPDFDictionary legal;
					legal = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(docCatalog, "Legal", false);

					// A missing Legal dictionary is created as a new indirect object and linked
					// from the catalog.
					if (legal == null)
					{
						legal = new TElPDFDictionary(FPDFFile);
						legal.Render = true;
						sThisDocument.CreateIndirectObject(legal, ref refNum, ref genNum);
						docCatalog.SetItemByName("Legal", sThisDocument.CreateReference(refNum, genNum));
					}

					// A negative counter leaves its key unwritten, and zero or more is written.
					if (FLegalContentAttestation.FJavascriptActions >= 0)
						legal.AddInt("JavaScriptActions", FLegalContentAttestation.FJavascriptActions, true);
					if (FLegalContentAttestation.FLaunchActions >= 0)
						legal.AddInt("LaunchActions", FLegalContentAttestation.FLaunchActions, true);
					if (FLegalContentAttestation.FURIActions >= 0)
						legal.AddInt("URIActions", FLegalContentAttestation.FURIActions, true);
					if (FLegalContentAttestation.FMovieActions >= 0)
						legal.AddInt("MovieActions", FLegalContentAttestation.FMovieActions, true);
					if (FLegalContentAttestation.FSoundActions >= 0)
						legal.AddInt("SoundActions", FLegalContentAttestation.FSoundActions, true);
					if (FLegalContentAttestation.FHideAnnotationActions >= 0)
						legal.AddInt("HideAnnotationActions", FLegalContentAttestation.FHideAnnotationActions, true);
					if (FLegalContentAttestation.FGoToRemoteActions >= 0)
						legal.AddInt("GoToRemoteActions", FLegalContentAttestation.FGoToRemoteActions, true);
					if (FLegalContentAttestation.FAlternateImages >= 0)
						legal.AddInt("AlternateImages", FLegalContentAttestation.FAlternateImages, true);
					if (FLegalContentAttestation.FExternalStreams >= 0)
						legal.AddInt("ExternalStreams", FLegalContentAttestation.FExternalStreams, true);
					if (FLegalContentAttestation.FTrueTypeFonts >= 0)
						legal.AddInt("TrueTypeFonts", FLegalContentAttestation.FTrueTypeFonts, true);
					if (FLegalContentAttestation.FExternalRefXObjects >= 0)
						legal.AddInt("ExternalRefXobjects", FLegalContentAttestation.FExternalRefXObjects, true);
					if (FLegalContentAttestation.FExternalOPIDicts >= 0)
						legal.AddInt("ExternalOPIdicts", FLegalContentAttestation.FExternalOPIDicts, true);
					if (FLegalContentAttestation.FNonEmbeddedFonts >= 0)
						legal.AddInt("NonEmbeddedFonts", FLegalContentAttestation.FNonEmbeddedFonts, true);
					if (FLegalContentAttestation.FDevDepGSOP >= 0)
						legal.AddInt("DevDepGS_OP", FLegalContentAttestation.FDevDepGSOP, true);
					if (FLegalContentAttestation.FDevDepGSHT >= 0)
						legal.AddInt("DevDepGS_HT", FLegalContentAttestation.FDevDepGSHT, true);
					if (FLegalContentAttestation.FDevDepGSTR >= 0)
						legal.AddInt("DevDepGS_TR", FLegalContentAttestation.FDevDepGSTR, true);
					if (FLegalContentAttestation.FDevDepGSUCR >= 0)
						legal.AddInt("DevDepGS_UCR", FLegalContentAttestation.FDevDepGSUCR, true);
					if (FLegalContentAttestation.FDevDepGSBG >= 0)
						legal.AddInt("DevDepGS_BG", FLegalContentAttestation.FDevDepGSBG, true);
					if (FLegalContentAttestation.FDevDepGSFL >= 0)
						legal.AddInt("DevDepGS_FL", FLegalContentAttestation.FDevDepGSFL, true);
					if (FLegalContentAttestation.FAnnotations >= 0)
						legal.AddInt("Annotations", FLegalContentAttestation.FAnnotations, true);
					// OptionalContent is written only when true.
					if (FLegalContentAttestation.FOptionalContent)
						legal.AddBoolean("OptionalContent", FLegalContentAttestation.FOptionalContent, true);

                    // Attestation is written as a binary-encoded string, and only when not null or
                    // empty.
                    string s1 = FLegalContentAttestation.FAttestation;
                    int ci9;
                    if (s1 != null)
		                ci9 = s1.Length;
		            else
		                ci9 = 0;
					if (ci9 > 0)
						legal.AddString("Attestation", FLegalContentAttestation.FAttestation, SBPDFCore.TPDFStringEncoding.seBinary, true);
				}

			}
		}

		/// <summary>
		/// Frees each removed-signature record, nulls its slot, then empties the list.
		/// </summary>
		protected internal void ClearRemovedSignatures()
		{
		    int i;
		    int ci10 = FRemovedSignatures.Count - 1;
			for (i = 0; i <= ci10; i++)
			{
				(FRemovedSignatures[i] as TElPDFRemovedSignatureInfo).Free();
				FRemovedSignatures[i] = null;
			}
			FRemovedSignatures.Clear();
		}

        /// <summary>
        /// Passes the file's progress to the document's OnProgress with the document as sender, and
        /// hands Cancel back by ref, so a cancel set by the handler reaches the caller.
        /// </summary>
        protected internal void HandlePDFFileProgress(object Sender, int Percent, ref bool Cancel)
        {
            if (FOnProgress != null)
                FOnProgress.Invoke(this, Percent, ref Cancel);
        }

		/// <summary>
		/// Frees records in both the attached and the removed-attachment lists, then empties both.
		/// </summary>
		protected internal void ClearAttachedFiles()
		{
		    int i;
		    int ci11 = FAttachedFiles.Count - 1;
			for (i = 0; i <= ci11; i++)
			{
				(FAttachedFiles[i] as TElPDFFileAttachment).Free();
				FAttachedFiles[i] = null;
			}

            int ci12 = FRemovedAttachedFiles.Count - 1;
            for (i = 0; i <= ci12; i++)
			{
				(FRemovedAttachedFiles[i] as TElPDFFileAttachment).Free();
				FRemovedAttachedFiles[i] = null;
			}

			FAttachedFiles.Clear();
			FRemovedAttachedFiles.Clear();
		}
	}
}
