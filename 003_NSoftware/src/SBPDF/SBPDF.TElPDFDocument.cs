/*
 * Walks and edits the parsed object tree of a loaded PDF file. One method gathers the top-level
 * indirect objects of the document root, plus any requested extra objects and newly added ones. It
 * expands them into the full set of reachable objects and hands each string and stream to a
 * caller's callback, reporting progress as it goes. Another method fills an ID array with two
 * equal hex strings drawn from a hash of the time, the stream length and the tick count. A third
 * strips removed signature fields out of the form field array, along with references to them, then
 * saves the file if anything changed.
 */
using System;

using SBPDFSecurity;

using SBX509;

using SBCustomCertStorage;

using SBPDFPrivateSecurity;

using SBTypes;

using SBPDFStatements;

using SBPDFEncryption;

using SBConstants;

using SBUtils;

using SBLDAPUtils;


using SBStrUtils;


using SBPKCS7;

using SBIntX;

using SBPKIConstants;

using SBSPC;

using SBDL;

using SBActiveUtils;

using SBRandom;

using SBPDFCore;


using SBPKIUtils;

using SBPDFDSS;

using SBRSA;

using SBPKCS7Utils;

using System.Text;

using SBAsn1Tree;

using SBPDFRS;

using SBASN1;

using SBTSPCommon;

using SBHMAC;

using SBTSPClient;

using SBRCW;

using SBGSM;

using SBBaseClasses;

using SBDateTime;

using SBPDFWindow;

using SBEncoding;

using SBLists;

using SBTimestamp;

using SBEncryptedData;

using SBPDFTypes;

using SBPDFDocumentQueries;

using SBPDFConverters;

using SBHashTable;

using SBPDFEdit;

using SBCrypto;

using SBPDF;

using SBPKIBlobs;

using SBX509LdapStorage;

using SBCustomCertStorageLdapBase;

using SBPDFDocumentQueries_Utils;

namespace SBPDF
{
	public partial class TElPDFDocument : TSBControlBase {

		/// <summary>
		/// Builds a seed list and lets CollectOpaqueObjects expand it into ActualObjects. It then
		/// calls Callback once for each string or stream found there, and a false return aborts
		/// with an exception. IncludeStrings and IncludeStreams reach the collector through data,
		/// and nothing is passed on when Callback is null.
		/// </summary>
		protected internal void EnumerateStringsAndStreams(TSBPDFCallbackFunc Callback, bool IncludeStrings = true, bool IncludeStreams = true, int Start = 0, bool IncludeModifiedObjects = false, ArrayList IncludeObjects = null, bool DecryptionMode = false)
		{
			// Collects all the strings and streams from the cross-references down the DocumentRoot.
			
			TElPDFDocument q = this;
			aea data = new aea();
			data.IncludeStrings = IncludeStrings; data.IncludeStreams = IncludeStreams;
			ArrayList Objects = new ArrayList();
			ArrayList ActualObjects = new ArrayList();
			Object Obj;
			TElPDFRef XRef;
			TElPDFXrefEntry xrefe;
			int I;
			data.gwm = q;
			try { 
				// preparing initial list to scan: all the top-level entities
				for (I = Start; I < q.DocumentRoot.Count; I ++) {
					if ((q.DocumentRoot[I] is TElPDFRef)
						&& ((q.DocumentRoot[I] as TElPDFRef).Obj != null)) {
						Objects.Add(((q.DocumentRoot[I] as TElPDFRef).Obj).Obj);
					}
					// Progress runs from 0 to 45 in this loop: with Start 0 and 10 root entries,
					// entry 5 reports 5*45/10 = 22. When Start is equal to or above the count, the
					// loop body never runs, so the division is never reached with a zero divisor.
					if (!q.DoProgress((int)(I * 45 / (q.DocumentRoot.Count - Start)))) {
						throw new EElPDFDocumentError(720901, "Operation was interrupted by user");
					}
				}
				// also adding all the objects marked as requiring inclusion
				if (IncludeObjects != null) {
					for (I = 0; I <= IncludeObjects.Count - 1; I++) {
						// Indirect references are replaced by the object they point to, so the
						// same object is not listed twice, once as a reference and once directly.
						Obj = (IncludeObjects[I] as TElPDFObject);
						if ((Obj is TElPDFRef) && ((Obj as TElPDFRef).Obj != null)) {
							Obj = (Obj as TElPDFRef).Obj.Obj;
						}
						if (Objects.IndexOf(Obj) < 0) Objects.Add(Obj);
					}
				}
				if (IncludeModifiedObjects) {
					// Only indirect objects in the file root whose XrefAdded check is true are
					// taken here.
					for (I = 0; I <= q.FPDFFile.Root.Count - 1; I++) {
						Obj = q.FPDFFile.Root[I];
						if ((Obj is TElPDFRef)
							&& ((Obj as TElPDFRef).Obj != null)
							&& ((Obj as TElPDFRef).Obj).XrefAdded()) {
							Obj = (Obj as TElPDFRef).Obj.Obj;
							if (Objects.IndexOf(Obj) < 0) Objects.Add(Obj);
						}
					}
				}
				// now scanning the preparing list
				
				CollectOpaqueObjects(ref data, Objects, ActualObjects);
				// In decryption mode, objects stored in object streams are taken back out of the
				// result: their strings came in with the decrypted object stream. After that the
				// stream decrypt hook is cleared, so later reads return the raw data.
				if (DecryptionMode) {
					for (I = 0; I <= q.DocumentRoot.Count - 1; I++) {
						if (q.DocumentRoot[I] is TElPDFRef) {
							XRef = q.DocumentRoot[I] as TElPDFRef;
							if (XRef.Obj != null) {
								xrefe = q.PDFFile.GetXRefEntry(XRef.ObjNumber, XRef.GenNumber);
								if (xrefe != null
									&& (xrefe.EntryType == TPDFXrefEntryType.etObjStream)) {
									RemoveObjectTree(ref data, ActualObjects, XRef.Obj.Obj);
								}
							}
						}
					}
					q.FPDFFile.FOnDecryptStream = null;
				}
				for (I = 0; I <= ActualObjects.Count - 1; I++) {
					if (((ActualObjects[I] is TElPDFStream) || (ActualObjects[I] is TElPDFString)) && (Callback != null)) {
						if (!Callback(ActualObjects[I] as TElPDFObject)) {
							throw new EElPDFDocumentError(720897, "Internal error {0}", "ElPDFDocument.EnumerateStringsAndStreams.1");
						}
						// Reports the final stretch, from 84 up to just under 100. With 4 objects,
						// index 2 gives 84 + 32/4 = 92. Progress is reported only for strings and
						// streams.
						if (!q.DoProgress(84 + 16 * I / ActualObjects.Count)) {
							throw new EElPDFDocumentError(720901, "Operation was interrupted by user");
						}
					}
				}
			}
			finally {
				{
					// Both lists are freed even when the callback or a progress check throws.
					Object ListObj = Objects;
					SBUtils.__Global.FreeAndNil(ref ListObj); Objects = (ArrayList)ListObj;
				}
				{
					Object ListObj = ActualObjects;
					SBUtils.__Global.FreeAndNil(ref ListObj); ActualObjects = (ArrayList)ListObj;
				}
			}
		}

		/// <summary>
		/// Appends two hexadecimal strings to Obj and sets its Render flag. The bytes are the MD5
		/// digest of the current time text, the stream length and the tick count as eight hex
		/// digits, so they differ from call to call.
		/// </summary>
		protected internal void GenerateDocumentID(TElPDFArray Obj)
		{
			// Generates a new document ID for future use.
			
			TElPDFString S1 = new TElPDFString(FPDFFile);
			TElPDFString S2 = new TElPDFString(FPDFFile);
			string RandStrPrefix = default(string);
			byte[] RandStr = null;

			try { 
				RandStrPrefix = DateTime.Now.ToString();
				RandStrPrefix += SBStrUtils.__Global.IntToStr(FStream.Length);
				RandStrPrefix += SBUtils.__Global.GetTickCount().ToString("X8");

				TMessageDigest128 digest = SBMD.__Global.HashMD5(SBUtils.__Global.BytesOfString(RandStrPrefix));
				SBUtils.__Global.SetLength(ref RandStr, 16);
				SBUtils.__Global.SBMove(SBUtils.__Global.DigestToByteArray128(digest), 0, RandStr, 0, 16);
			
				S1.Encoding = TPDFStringEncoding.seHexadecimal;
				S2.Encoding = TPDFStringEncoding.seHexadecimal;
				// Both strings get one and the same 16-byte array as their value.
				S1.BinaryValue = RandStr;
				S2.BinaryValue = RandStr;
				Obj.Render = true;
				Obj.Add(S1);
				Obj.Add(S2);
			}
			finally {
				// The seed text and the byte array are released whether or not the steps above
				// throw.
				SBUtils.__Global.ReleaseString(ref RandStrPrefix);
				SBUtils.__Global.ReleaseArray(ref RandStr);
			}
		}

		/// <summary>
		/// Does nothing unless FRemovedSignatures holds entries. Follows the trailer's Root to
		/// AcroForm and then to its Fields array, passing each object reached through an indirect
		/// reference to XrefAdd. An AcroForm that is neither such a reference nor a direct
		/// dictionary, including a missing one, raises an error, as does a Fields entry that is not
		/// an array.
		/// </summary>
		protected internal void RemoveDeletedSignatures()
		{
			
			aeb Data = new aeb();
			Data.gwn = this;

			if (FRemovedSignatures.Count > 0) {
				TElPDFObject RootOfDoc = FPDFFile.Trailer.GetItemByName("Root");
				Data.Changed = false;

				if (RootOfDoc != null && RootOfDoc is TElPDFRef
					&& ((RootOfDoc as TElPDFRef).Obj != null) && (RootOfDoc as TElPDFRef).Obj.Obj is TElPDFDictionary) {
					(RootOfDoc as TElPDFRef).Obj.XrefAdd();
					RootOfDoc = (RootOfDoc as TElPDFRef).Obj.Obj as TElPDFDictionary;
					(RootOfDoc as TElPDFDictionary).Render = true;

					TElPDFObject AcroForm = (RootOfDoc as TElPDFDictionary).GetItemByName("AcroForm");

					if (AcroForm != null && AcroForm is TElPDFRef
						&& ((AcroForm as TElPDFRef).Obj != null) && (AcroForm as TElPDFRef).Obj.Obj is TElPDFDictionary) {
						(AcroForm as TElPDFRef).Obj.XrefAdd();
						AcroForm = (AcroForm as TElPDFRef).Obj.Obj as TElPDFDictionary;
					}
					else if (!(AcroForm is TElPDFDictionary))
						throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");

					(AcroForm as TElPDFDictionary).Render = true;

					TElPDFObject Fields = (AcroForm as TElPDFDictionary).GetItemByName("Fields");

					if (Fields != null && Fields is TElPDFRef
						&& (Fields as TElPDFRef).Obj != null && (Fields as TElPDFRef).Obj.Obj is TElPDFArray) {
						(Fields as TElPDFRef).Obj.XrefAdd();
						Fields = (Fields as TElPDFRef).Obj.Obj as TElPDFArray;
					}
					else if (Fields is TElPDFArray)
						(Fields as TElPDFArray).Render = true;
					else
						throw new EElPDFDocumentError(720969, "Invalid AcroForm entry");

					(Fields as TElPDFArray).Render = true;

					Data.Processed = new ArrayList();
					Data.Removed = new ArrayList();
					try {
						// Walks the fields from last to first, so that removing an entry from the
						// array does not shift the ones still to be visited.
						for (int I = (int)(Fields as TElPDFArray).Count - 1; I >= 0; I --)
							RemoveSignatureField(ref Data, (Fields as TElPDFArray)[I], Fields as TElPDFArray);

						// Processed is emptied so the reference pass below starts with nothing
						// marked as visited.
						Data.Processed.Clear();

						// The reference pass over the trailer runs only when the field pass
						// removed something.
						for (int I = 0; I != Data.Removed.Count; I = Data.Removed.Count)
							RemoveReferencesToRemoved(ref Data, FPDFFile.Trailer);
					}
					finally {
						{
							Object ListObj = Data.Processed;
							SBUtils.__Global.FreeAndNil(ref ListObj); Data.Processed = (ArrayList)ListObj;
						}
						{
							Object ListObj = Data.Removed;
							SBUtils.__Global.FreeAndNil(ref ListObj); Data.Removed = (ArrayList)ListObj;
						}
					}
				}

				// Changed starts false here, and the file is saved only if it is true after the
				// passes.
				if (Data.Changed)
					FPDFFile.Save();
			}
		}
		

	}
}
