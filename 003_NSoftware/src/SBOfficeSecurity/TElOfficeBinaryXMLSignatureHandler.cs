/*
 * Signs and checks binary compound-file Office documents with an XML signature kept as a stream
 * inside the "_xmlsignatures" storage. To sign, PrepareForSigning walks the root storage and fills
 * FSignedEntries with stream paths, skipping names in the exclusion lists. InternalSign then
 * digests each stream into a manifest and adds a signature-time property and the info objects. It
 * signs either at once or by starting an async operation, and writes the XML as UTF-8 without a
 * BOM into a new stream. To check, LoadFromStream parses that stream into FVerifier and rebuilds
 * the entry list, signing time and certificate store. The Validate overloads feed key material to
 * InternalValidate, which checks the signature, its references and then every stream in the file.
 * InitiateAsyncSign wraps Sign between BeginAsyncOperation and EndAsyncOperation, and
 * CompleteAsyncSign later finishes the stored document and rewrites the stream.
 */
using System;
using SBCustomCertStorage;
using SBOfficeCommon;
using SBOffice;
using SBTSPClient;
using SBOfficeXMLCore;
using SBX509;
using SBXMLSec;
using SBXMLSig;
using SBXMLAdESIntf;
using SBXMLCharsets;
using SBXMLCore;
using SBCompoundFile;
using SBDC;
using SBDCSec;
using SBUtils;
using SBLists;
using SBBaseClasses;
namespace SBOfficeSecurity
{
	public class TElOfficeBinaryXMLSignatureHandler : SBOffice.TElOfficeBinaryCustomSignatureHandler
	{
		/// <summary>
		/// Parsed signature XML, set only by LoadFromStream; CompleteAsyncSign and UpdateSignature
		/// work on it, and a null value makes them and Validate reload it from
		/// FSignatureStreamEntry.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument FSignatureDocument;
		/// <summary>
		/// Verifier built from FSignatureDocument; its KeyData is swapped per candidate key during
		/// validation.
		/// </summary>
		protected SBXMLSig.TElXMLVerifier FVerifier;
		/// <summary>
		/// Owned list of TElOfficeBinarySignedEntry items; Reset and PrepareForSigning free every
		/// item before clearing it.
		/// </summary>
		protected SBLists.ArrayList FSignedEntries;
		/// <summary>
		/// Memory store of certificates taken from the signature's KeyInfo by LoadCertificates;
		/// Validate tries these before FCertStorage.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage FCertificates;
		/// <summary>
		/// Extra certificates from the caller, tried last by the parameterless Validate; Destroy
		/// does not free this store.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Certificate that produced a result other than InvalidSignature in the last Validate
		/// call, or null.
		/// </summary>
		protected SBX509.TElX509Certificate FSignerCertificate;
		/// <summary>
		/// Non-X509 key data or caller key data that validated in the last Validate call, or null.
		/// </summary>
		protected SBXMLSec.TElXMLKeyInfoData FSignerKeyData;
		protected SBOfficeXMLCore.TElOfficeXMLSignatureTime FSignatureTime;
		protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 FSignatureInfoV1;
		/// <summary>
		/// Digest algorithm for new references; starts at 1, is restored by Reset and is
		/// overwritten from the package-object reference when a signature is loaded.
		/// </summary>
		protected short FDigestMethod;
		protected SBXMLAdESIntf.TElXAdESProcessor FXAdESProcessor;
		/// <summary>
		/// When true, this handler frees FXAdESProcessor in Reset, GenerateXAdES and
		/// SetXAdESProcessor.
		/// </summary>
		protected bool FOwnXAdESProcessor;
		/// <summary>
		/// Async bookkeeping: FAsyncMode switches InternalSign from GenerateSignature/Save to their
		/// async forms, and FAsyncState receives the state returned by Signer.InitiateAsyncSign.
		/// </summary>
		protected SBDC.TElDCAsyncState FAsyncState;
		protected bool FAsyncMode;
		protected SBDCSec.TElDCParameters FAsyncPars;
		protected byte[] FAsyncData;
		protected TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;
		protected TSBOfficeXMLBeforeSignEvent FOnBeforeSign;
		protected TSBOfficeXMLAfterSignEvent FOnAfterSign;
		protected int GetSignedEntryCount()
		{
			int result;
			result = FSignedEntries.Count;
			return result;
		}
		
		protected SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 GetSignatureInfoV2()
		{
			SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 result;
			// The V2 block lives inside the V1 object, so both properties refer to the same
			// signature info data.
			result = FSignatureInfoV1.SignatureInfoV2;
			return result;
		}
		
		protected void SetDigestMethod(short Value)
		{
			// Changing the digest after signing would leave the stored signature out of step with
			// the property, so it is refused.
			if (IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestMethod = Value;
		}
		
		protected void SetXAdESProcessor(SBXMLAdESIntf.TElXAdESProcessor Value)
		{
			// Assigning the same object again returns early, so an owned processor is not freed
			// and then kept as a dangling value.
			if (Value == FXAdESProcessor)
				return;
			// The ownership flag is left as is here, so callers set OwnXAdESProcessor separately
			// to say who frees the new processor.
			if (FOwnXAdESProcessor)
			{
				object t = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref t);
				FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor) t;
			}
			FXAdESProcessor = Value;
		}
		
		protected void BeginAsyncOperation(SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			// FAsyncState is cleared so that EndAsyncOperation returns null if Sign throws before
			// InternalSign reaches InitiateAsyncSign.
			FAsyncMode = true;
			FAsyncPars = Pars;
			FAsyncState = null;
			// The additional data is copied, so the caller may reuse its array after
			// InitiateAsyncSign returns.
			FAsyncData = SBUtils.__Global.CloneArray(AdditionalData);
		}
		
		protected SBDC.TElDCAsyncState EndAsyncOperation()
		{
			SBDC.TElDCAsyncState result;
			// Called from the finally blocks of InitiateAsyncSign, so async mode is switched off
			// even when Sign throws; in that case the exception still propagates.
			FAsyncMode = false;
			FAsyncPars = null;
			result = FAsyncState;
			return result;
		}
		
		protected TElOfficeBinarySignedEntry GetSignedEntry(int Index)
		{
			TElOfficeBinarySignedEntry result;
			// Valid indexes run from 0 to Count - 1; anything else raises error 733187 with the
			// index in the message.
			if ((0 <= Index) && (Index < FSignedEntries.Count))
				result = FSignedEntries[Index] as TElOfficeBinarySignedEntry;
			else
				throw new SBOfficeCommon.EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
			return result;
		}
		
		/// <summary>
		/// Runs after references and key data are set and before the signature is generated, so
		/// handlers can still change signer settings.
		/// </summary>
		protected virtual void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnPrepareSignature != null)
				FOnPrepareSignature(this, Signer);
		}
		
		/// <summary>
		/// Runs after the manifest, signature time and info objects are attached and right before
		/// Save or InitiateAsyncSign.
		/// </summary>
		protected virtual void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnBeforeSign != null)
				FOnBeforeSign(this, Signer);
		}

		/// <summary>
		/// Runs after the XML is saved into the in-memory document and before it is written to the
		/// compound file.
		/// </summary>
		protected virtual void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{
			if (FOnAfterSign != null)
				FOnAfterSign(this, Signer);
		}

		/// <summary>
		/// Builds a stream name that follows the greatest existing stream name in the storage,
		/// using the compound-file name order.
		/// </summary>
		protected string GenerateSignatureName(SBCompoundFile.TElCompoundFileStorageEntry StorageEntry)
		{
			string name;string result;
			SBCompoundFile.TElCompoundFileCustomEntry entry;
			int cmp;
			name = "";
			SBUtils.__Global.SetLength(ref name, 0);
			// Only stream children take part; sub-storages in the same storage are ignored when
			// finding the greatest name.
			entry = StorageEntry.GetFirstChild();
			while (entry != null)
			{
				if (entry is SBCompoundFile.TElCompoundFileStreamEntry)
				{
					cmp = SBCompoundFile.__Global.CompareDirectoryEntryNames(name, entry.Name);
					if (cmp < 0)
						name = entry.Name;
				}
				entry = StorageEntry.GetNextEntry(entry);
			}
			// An empty storage gets a random number from SBRndGenerate(10000) with "0" appended.
			if ((name == null ? 0 : name.Length) == 0)
			{
				name = SBStrUtils.__Global.IntToStr((long) SBRandom.__Global.SBRndGenerate(10000)) + "0";
				result = name;
				return result;
			}
			// The last character is bumped by one; e.g. greatest name "1" gives '2' and the result
			// "2", while a last character of '9' gives ':', which falls outside '1'..'9', so "9"
			// becomes "90".
			cmp = name[(name == null ? 0 : name.Length) - 1] + 1;
			if ((cmp >= '1') && (cmp <= '9'))
				name = name.Substring(0, ((name == null ? 0 : name.Length) - 1)) + ((char) cmp);
			else
				name = name + "0";
			result = name;
			return result;
		}
		
		/// <summary>
		/// Returns the digest of one stream; the path picks the digest routine, and the stream is
		/// always closed afterwards.
		/// </summary>
		protected internal byte[] CalculateEntryDigest(SBCompoundFile.TElCompoundFileStreamEntry StreamEntry, string Path, short DigestMethod)
		{
			byte[] result;SBCompoundFile.TElCompoundFileVirtualStream Stream;
			result = null;
			Stream = StreamEntry.Stream;
			try
			{

				// Rewinding first makes the digest cover the stream from its first byte, whatever
				// position an earlier reader left.
				Stream.Position = 0;
				// Paths are compared with exact, case-sensitive string equality, so only
				// "/Workbook" written this way takes the workbook-specific routine.
				if (Path == "/Workbook")
					result = __Global.CalculateDigestForWorkbookStream(Stream, DigestMethod, FCryptoProviderManager, null);
				else if ((Path == "/Current User") && (FStorage.RootEntry.StreamExists("PowerPoint Document")))
					result = __Global.CalculateDigestForPowerPointCurrentUserStream(Stream, DigestMethod, FCryptoProviderManager, null);
				else
					result = SBXMLSec.__Global.CalculateDigestStream(Stream, 0, DigestMethod, FCryptoProviderManager, null);
			}
			finally
			{
				Stream.Close();
			}
			return result;
		}

		/// <summary>
		/// Resolves a slash- or backslash-separated path from the root storage to a stream entry,
		/// returning null for an empty path.
		/// </summary>
		protected internal SBCompoundFile.TElCompoundFileStreamEntry GetStreamEntry(string Path)
		{
			SBCompoundFile.TElCompoundFileStreamEntry result;
			SBCompoundFile.TElCompoundFileStorageEntry Entry;
			int i;
			int start;
			result = null;
			if ((Path == null ? 0 : Path.Length) == 0)
				return result;
			Entry = FStorage.RootEntry;
			i = 0;
			// One leading separator is skipped, so "/Workbook" and "Workbook" resolve alike.
			if ((Path[i] == '/') || (Path[i] == '\\'))
				++i;
			// Walkthrough for "/Sub/Data" (length 9): i starts at 1, the inner scan stops at the
			// '/' at 4, and GetSubStorage("Sub") runs with i moving to 5. The next scan reaches 8,
			// which is not below 8, so GetStream("Data") supplies the result.
			while ((i < (Path == null ? 0 : Path.Length) - 1) && (Entry != null))
			{
				start = i;
				while ((i < (Path == null ? 0 : Path.Length) - 1) && (Path[i] != '/') && (Path[i] != '\\'))
					++i;
				if (i < (Path == null ? 0 : Path.Length) - 1)
				{
					// A missing sub-storage leaves Entry null, which ends the loop with a null
					// result.
					Entry = Entry.GetSubStorage(SBStrUtils.__Global.StringSubstring(Path, start, i - start));
					++i;
				}
				else
					result = Entry.GetStream(SBStrUtils.__Global.StringSubstring(Path, start));
			}
			return result;
		}
		
		protected internal void InternalSign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, 
			bool IncludeKey)
		{
			// With no entries yet, the list is built on demand, and a document whose streams are
			// all excluded cannot be signed.
			if (FSignedEntries.Count == 0)
			{
				this.PrepareForSigning();

				if (FSignedEntries.Count == 0)
					throw new SBOfficeCommon.EElOfficeSecurityError(733476, "Nothing to sign");
			}
			// Shared workbooks are rejected before any XML is built.
			if (SBOffice.__Global.IsSharedWorkbook(FStorage))
				throw new SBOfficeCommon.EElOfficeSecurityError(733208, "Cannot sign shared workbook");
			// A signing time set by the caller is kept; only an empty one is stamped with the
			// current UTC time.
			if ((FSignatureTime.Value == null ? 0 : FSignatureTime.Value.Length) == 0)
				FSignatureTime.ValueUTC = SBUtils.__Global.UTCNow();

			TElXMLDOMDocument Document = new TElXMLDOMDocument();
			TElXMLSigner Signer = new TElXMLSigner(null);
			try
			{

				Signer.CryptoProviderManager = CryptoProviderManager;
				// Only a TElXAdESSigner is attached; a verifier left over from loading is ignored,
				// and qualifying properties are generated here only if GenerateXAdES has not
				// already done so.
				if (FXAdESProcessor is TElXAdESSigner)
				{
					Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
					if (Signer.XAdESProcessor.QualifyingProperties == null)
						Signer.XAdESProcessor.Generate();
				}

				Signer.SignatureType = 4;
				Signer.CanonicalizationMethod = 1;
				Signer.SignatureMethod = SignatureMethod;

				// Set up references
				TElXMLReference Ref = new TElXMLReference();
				// This reference covers the package object built below, which in turn lists every
				// stream digest in its manifest.
				Ref.URI = "#idPackageObject";
				Ref.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
				Ref.DigestMethod = FDigestMethod;
				Signer.References.Add(Ref);

				// The signature info object adds its own references with the same digest method.
				FSignatureInfoV1.CreateReferences(Signer.References, FDigestMethod);

				// Set up key data
				Signer.IncludeKey = IncludeKey;
				Signer.KeyData = KeyData;
				// Set up additional parameters, if any
				DoPrepareSignature(Signer);

				// Sign
				if (FAsyncMode)
					Signer.GenerateSignatureAsync();
				else
					Signer.GenerateSignature();

				// Add package-specific data
				Signer.Signature.ID = "idPackageSignature";
				TElXMLObject Obj = new TElXMLObject();
				Signer.Signature.Objects.Add(Obj);
				Obj.ID = "idPackageObject";

				// Create Manifest (list of references to signed entries)
				TElXMLManifest Mnfst = new TElXMLManifest();
				Obj.DataList.Add(Mnfst);
				int index;
				for (index = 0; index <= FSignedEntries.Count - 1; index++)
				{
					// A digest already on an entry is kept; only entries without one are hashed
					// now, using each entry's own digest method.
					if (((FSignedEntries[index] as TElOfficeBinarySignedEntry).DigestValue == null ? 0 : (FSignedEntries[index] as TElOfficeBinarySignedEntry).DigestValue.Length) == 0)
						(FSignedEntries[index] as TElOfficeBinarySignedEntry).DigestValue = this.CalculateEntryDigest(this.GetStreamEntry((FSignedEntries[index] as TElOfficeBinarySignedEntry).Path), (FSignedEntries[index] as TElOfficeBinarySignedEntry).Path, (FSignedEntries[index] as TElOfficeBinarySignedEntry).DigestMethod);
					Ref = (FSignedEntries[index] as TElOfficeBinarySignedEntry).CreateReference();
					Mnfst.Add(Ref);
				}

				// Create Signature Properties (signature information)
				TElXMLProperty Prop = new TElXMLProperty();
				Prop.ID = "idSignatureTime";
				Prop.Target = "#" + Signer.Signature.ID;
				// The signature time XML is placed under a wrapper element created in the same
				// document, which becomes the property's node.
				Prop.PropertyNode = Document.CreateElement("dummy");
				Prop.OwnPropertyNode = true;

				Prop.PropertyNode.AppendChild(FSignatureTime.SaveToXML(Document));

				TElXMLSignatureProperties Props = new TElXMLSignatureProperties();
				Props.Add(Prop);
				Obj.DataList.Add(Props);

				// Create SignatureInfoV1 objects
				FSignatureInfoV1.CreateObjects(Signer.Signature.Objects, Prop.Target, Document, null);
				DoBeforeSign(Signer);
				TElXMLDOMNode Node = Document;
				// In async mode nothing is signed yet; the state from InitiateAsyncSign is stored
				// for EndAsyncOperation to return, and the half-built XML is still written to the
				// stream below.
				if (FAsyncMode)
					FAsyncState = Signer.InitiateAsyncSign(FAsyncPars, ref Node, FAsyncData);
				else
					Signer.Save(ref Node);

				DoAfterSign(Signer);

				// Save to the compound file
				if (!FStorage.RootEntry.SubStorageExists("_xmlsignatures"))
					FStorage.RootEntry.CreateSubStorage("_xmlsignatures");
				SBCompoundFile.TElCompoundFileStorageEntry Storage = FStorage.RootEntry.GetSubStorage("_xmlsignatures");
				string name = this.GenerateSignatureName(Storage);
				// The new stream is remembered, since ReloadSignature, UpdateSignature and
				// CompleteAsyncSign all read or rewrite it later.
				FSignatureStreamEntry = Storage.CreateStream(name);
				SBUtils.__Global.ReleaseString(ref name);
				SBCompoundFile.TElCompoundFileVirtualStream SigStream = FSignatureStreamEntry.Stream;
				try
				{

					// The stream is new, so writing from position 0 without truncating leaves no
					// stale bytes.
					SigStream.Position = 0;
					// No BOM is written: the signature is saved from the very beginning of the stream
					TElXMLUTF8Codec Codec = new TElXMLUTF8Codec();
					try
					{

						Codec.WriteBOM = false;
						Document.SaveToStream(SigStream, 0, Codec);
					}
					finally
					{
						object t = Codec;
						SBUtils.__Global.FreeAndNil(ref t);
						Codec = (TElXMLUTF8Codec) t;
					}
				}
				finally
				{
					SigStream.Close();
				}
			}
			finally
			{
				// Signer and Document are freed on success and failure alike; after an async
				// start, CompleteAsyncSign therefore reloads the XML from the stream.
				object t = Signer;
				SBUtils.__Global.FreeAndNil(ref t);
				Signer = (TElXMLSigner) t;
				t = Document;
				SBUtils.__Global.FreeAndNil(ref t);
				Document = (TElXMLDOMDocument) t;
			}

			// The handler only counts as calculated when every step above succeeded; an exception
			// leaves it unsigned and still editable.
			FCalculated = true;
		}
		
		protected internal TSBOfficeBinarySignatureValidationStatus
			InternalValidate()
		{
			TSBOfficeBinarySignatureValidationStatus result;int index;bool b;
			// If the signature value checks out, each reference is checked next; otherwise the
			// answer depends only on whether key data was missing.
			if (FVerifier.ValidateSignature())
			{
				result = TSBOfficeBinarySignatureValidationStatus.Valid;
				b = false;
				for (index = 0; index <= FVerifier.References.Count - 1; index++)
				{
 
					// b records whether any reference points at the package object, because a
					// signature without one is treated as invalid even if every digest matches.
					if (FVerifier.References[index].URI == "#idPackageObject")
						b = true;
					if (!FVerifier.ValidateReference(FVerifier.References[index]))
					{
						// A bad package-object digest is final and stops the loop, while other bad
						// digests only set InvalidReferenceDigest, which a later bad package
						// reference can still overwrite.
						if (FVerifier.References[index].URI == "#idPackageObject")
						{
							result = TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest;
							break;
						}
						result = TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest;
					}
				}
				// The info-object references are checked only when every XML reference passed. For
				// example, references [#idPackageObject good, #x bad] give InvalidReferenceDigest,
				// and this check is skipped.
				if ((result == TSBOfficeBinarySignatureValidationStatus.Valid) && 
					!FSignatureInfoV1.CheckReferences(FVerifier.References))
					result = TSBOfficeBinarySignatureValidationStatus.InvalidApplicationObjectReferenceDigest;
				if (!b)
					result = TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest;
			}
			else if (FVerifier.KeyDataNeeded)
				result = TSBOfficeBinarySignatureValidationStatus.NoCertificate;
			else
				result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
			// On any failure outside these three statuses every signed entry is marked
			// InvalidSignature and the streams are not hashed at all.
			if ((result != TSBOfficeBinarySignatureValidationStatus.Valid) && (result != TSBOfficeBinarySignatureValidationStatus.BadTimestamp) && (result != TSBOfficeBinarySignatureValidationStatus.ValidButNotTrusted))
			{

				for (index = 0; index <= FSignedEntries.Count - 1; index++)
					(FSignedEntries[index] as TElOfficeBinarySignedEntry).FValidationStatus = TSBOfficeBinaryEntryValidationStatus.InvalidSignature;
				return result;
			}
			// Entry checking can only lower Valid to ValidButNotEntries and never changes other
			// statuses.
			if (!this.InternalValidateEntries() && (result == TSBOfficeBinarySignatureValidationStatus.Valid))
				result = TSBOfficeBinarySignatureValidationStatus.ValidButNotEntries;
			return result;
		}

		protected internal bool InternalValidateEntries()
		{
			bool result;SBCompoundFile.TElCompoundFileCustomEntry Cr;int index;bool b;
			result = true;
			// Every entry starts as EntryIsMissing, so an entry whose stream is no longer in the
			// file keeps that status after the walk.
			for (index = 0; index <= FSignedEntries.Count - 1; index++)
				(FSignedEntries[index] as TElOfficeBinarySignedEntry).FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryIsMissing;
			Cr = FStorage.RootEntry.GetFirstChild();
			while (Cr != null)
			{
				b = false;
				// Storages and streams are checked against separate exclusion lists, with the
				// compound-file name comparison; a null list excludes nothing.
				if (Cr is SBCompoundFile.TElCompoundFileStorageEntry)
				{
					if (__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES != null)
					{
						for (index = 0; index <= __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES.Length - 1; index++)
						{

							if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES[index], Cr.Name) == 0)
							{
								b = true;
								break;
							}
						}
					}
				}
				else
					if (__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES != null)
					{
						for (index = 0; index <= __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES.Length - 1; index++)
						{
						
							if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES[index], Cr.Name) == 0)
							{
								b = true;
								break;
							}
						}
					}
				if (!b)
				{
					if (Cr is SBCompoundFile.TElCompoundFileStreamEntry)
						result = this.ValidateXmlSignedEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStreamEntry, "/") && result;
					else
						result = this.ValidateXmlSignedStorageEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStorageEntry, "/" + Cr.Name + "/") && result;
				}
				Cr = FStorage.RootEntry.GetNextEntry(Cr);
			}
			return result;
		}
		
		protected internal void LoadCertificates()
		{
			// Certificates come from the signature's KeyInfo; Validate reads them from
			// FCertificates.
			FVerifier.Signature.KeyInfo.ExtractAllCertificates(FCertificates);
		}
		
		protected internal override void LoadFromStream(System.IO.Stream Stream, SBCompoundFile.TElCompoundFileStreamEntry StreamEntry)
		{
			int index;
			SBXMLSig.TElXMLObject Obj;
			SBXMLSig.TElXMLManifest Mnfst;
			SBXMLSec.TElXMLReference r;
			SBXMLSig.TElXMLSignatureProperties Props;
			SBXMLCore.TElXMLDOMElement Elem;
			TElOfficeBinarySignedEntry Item;
			
			// The base class handles the stream first, then the XML is parsed from the stream's
			// current position.
			base.LoadFromStream(Stream, StreamEntry);
			FSignatureDocument = new TElXMLDOMDocument();
			FSignatureDocument.LoadFromStream(Stream);
			
			FVerifier = new TElXMLVerifier(null);
			// The handler owns this XAdES verifier, so Reset frees it.
			FOwnXAdESProcessor = true;
			FXAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
			FVerifier.XAdESProcessor = FXAdESProcessor as TElXAdESVerifier;
			
			FVerifier.Load(FSignatureDocument.DocumentElement);
			FVerifier.CryptoProviderManager = CryptoProviderManager;

			// New references get the same digest method as the loaded package-object reference;
			// without one, the current value stays.
			for (index = 0; index <= FVerifier.References.Count - 1; index++)
				if (FVerifier.References[index].URI == "#idPackageObject")
				{
					FDigestMethod = FVerifier.References[index].DigestMethod;
					break;
				}
			Obj = null;
			for (index = 0; index <= FVerifier.Signature.Objects.Count - 1; index++)
				if (FVerifier.Signature.Objects[index].ID == "idPackageObject")
				{
					Obj = FVerifier.Signature.Objects[index];
					break;
				}

			if (Obj == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733477, "The package-specific Object element not found");

			// The package object must hold exactly two items, a manifest and a
			// signature-properties block, in either order; anything else raises 733478.
			if (Obj.DataList.Count != 2)
				throw new SBOfficeCommon.EElOfficeSecurityError(733478, "Invalid package-specific Object element");
				
			 if ((Obj.DataList[0] is SBXMLSig.TElXMLManifest) && (Obj.DataList[1] is SBXMLSig.TElXMLSignatureProperties))
 			 {
				Mnfst = Obj.DataList[0] as TElXMLManifest;
				Props = Obj.DataList[1] as TElXMLSignatureProperties;
 			 }
			else if ((Obj.DataList[1] is SBXMLSig.TElXMLManifest) && (Obj.DataList[0] is SBXMLSig.TElXMLSignatureProperties))
 			 {
				Mnfst = Obj.DataList[1] as TElXMLManifest;
				Props = Obj.DataList[0] as TElXMLSignatureProperties;
 			 }
			else throw new SBOfficeCommon.EElOfficeSecurityError(733478, "Invalid package-specific Object element");
			
			for (index = 0; index <= Mnfst.Count - 1; index++)
			{
				r = Mnfst[index];
				// Manifest references with any transform are rejected, since entry digests are
				// taken over raw stream bytes.
				if (r.TransformChain.Count > 0)
					throw new SBOfficeCommon.EElOfficeSecurityError(733480, "Invalid transform in package-specific Manifest element");
				Item = new TElOfficeBinarySignedEntry(this);
				try
				{
					Item.LoadFromReference(r);
					FSignedEntries.Add(Item);
				}
				catch (Exception)
				{
					// An entry that fails to load is freed before the exception is rethrown, so no
					// half-loaded item reaches FSignedEntries.
					object t = Item;
					SBUtils.__Global.FreeAndNil(ref t);
					Item = (TElOfficeBinarySignedEntry) t;
					throw;
				}
			}
			for (index = 0; index <= Props.Count - 1; index++)
				if ((Props[index].ID == "idSignatureTime") && (((Props[index].Target == null ? 0 : Props[index].Target.Length) == 0) || (Props[index].Target == "#" + FVerifier.Signature.ID)))
				{
					Elem = SBXMLUtils.__Global.FindChildElement(Props[index].PropertyNode, "SignatureTime", "http://schemas.openxmlformats.org/package/2006/digital-signature", "");
					if (Elem != null)
						FSignatureTime.LoadFromXML(Elem);
				}

			FSignatureInfoV1.LoadFromObjectList(FVerifier.Signature.Objects);

			this.LoadCertificates();
		}
		
		/// <summary>
		/// Re-parses the signature from its stored stream; needed after a signature is created,
		/// because InternalSign keeps no parsed copy.
		/// </summary>
		protected internal void ReloadSignature()
		{
			SBCompoundFile.TElCompoundFileVirtualStream Stream;
			if (FSignatureStreamEntry == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			Stream = FSignatureStreamEntry.Stream;
			try
			{

				// The stream may have been read or written before, so it is rewound so that
				// parsing starts at the first byte.
				Stream.Position = 0;
				this.LoadFromStream(Stream, FSignatureStreamEntry);
			}
			finally
			{
				Stream.Close();
			}
		}
		
		protected internal override bool 
			IsSignatureTypeSupported(string SigType, SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
		{
			bool result;
			// Only binary documents whose signature type string matches exactly are handled here.
			result = (DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary) &&
				(SigType == "urn:schemas-mivazo-com:xmlsignatures");
			return result;
		}
		
		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
			TElOfficeCustomSecurityHandler result;
			result = new TElOfficeBinaryXMLSignatureHandler();
			return result;
		}
		
		/// <summary>
		/// The helper objects are created here and freed in Destroy; FCertStorage is left unset
		/// until the caller assigns it.
		/// </summary>
		public TElOfficeBinaryXMLSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
			FSignatureTime = new TElOfficeXMLSignatureTime();
			FSignatureInfoV1 = new TElOfficeXMLSignatureInfoV1();
			FCertificates = new TElMemoryCertStorage(null);
			FSignedEntries = new SBLists.ArrayList();
			FDigestMethod = 1;
			FSignatureDocument = null;
			FVerifier = null;
			FSignerCertificate = null;
			FSignerKeyData = null;
			FXAdESProcessor = null;
			FOwnXAdESProcessor = false;
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
		}
		
		public TElOfficeBinaryXMLSignatureHandler() : this(null)
		{
		}
		
		public override void Destroy()
		{
			object t;
			// Reset runs first so entries, the parsed document, the verifier and an owned XAdES
			// processor are freed before the containers below.
			Reset();
			t = FSignedEntries;
			SBUtils.__Global.FreeAndNil(ref t);
			FSignedEntries = (SBLists.ArrayList) t;
			t = FCertificates;
			SBUtils.__Global.FreeAndNil(ref t);
			FCertificates = (SBCustomCertStorage.TElCustomCertStorage) t;
			t = FSignatureInfoV1;
			SBUtils.__Global.FreeAndNil(ref t);
			FSignatureInfoV1 = (TElOfficeXMLSignatureInfoV1) t;
			t = FSignatureTime;
			SBUtils.__Global.FreeAndNil(ref t);
			FSignatureTime = (TElOfficeXMLSignatureTime) t;
			base.Destroy();
		}

		public override string GetName()
		{
			string result;
			result = "Binary XML Digital Signature";
			return result;
		}
		
		public override void Reset()
		{
			int index;
			base.Reset();
			for (index = 0; index <= FSignedEntries.Count - 1; index++)
			{
				(FSignedEntries[index] as TElOfficeBinarySignedEntry).Free();
				FSignedEntries[index] = null;
			}
			FSignedEntries.Clear();
			object t = FSignatureDocument;
			SBUtils.__Global.FreeAndNil(ref t);
			FSignatureDocument = (TElXMLDOMDocument) t;
			t = FVerifier;
			SBUtils.__Global.FreeAndNil(ref t);
			FVerifier = (TElXMLVerifier) t;
			FSignatureTime.Clear();
			FSignatureInfoV1.Clear();
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			// Signing settings return to their defaults; the OwnXAdESProcessor flag itself is left
			// unchanged.
			FDigestMethod = 1;
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
			// A processor owned by the handler is freed; a processor owned by the caller is only
			// dropped.
			if (FOwnXAdESProcessor)
			{
				t = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref t);
				FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor) t;
			}
			else
				FXAdESProcessor = null;
		}
		
		/// <summary>
		/// Rebuilds the signed-entry list from the current file; call it again after adding
		/// streams, and set DigestMethod before it, since each entry copies the value.
		/// </summary>
		public void PrepareForSigning()
		{
			SBCompoundFile.TElCompoundFileCustomEntry Cr;int index;bool b;
			if (IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// Entries from an earlier call or from a loaded signature are freed so the list
			// reflects only the present streams.
			for (index = 0; index <= FSignedEntries.Count - 1; index++)
			{
				(FSignedEntries[index] as TElOfficeBinarySignedEntry).Free();
				FSignedEntries[index] = null;
			}
			FSignedEntries.Clear();
			Cr = FStorage.RootEntry.GetFirstChild();
			while (Cr != null)
			{
				b = false;
				if (Cr is SBCompoundFile.TElCompoundFileStorageEntry)
				{
					if (__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES != null)
					{
						for (index = 0; index <= __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES.Length - 1; index++)
							if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES[index], Cr.Name) == 0)
							{
								b = true;
								break;
							}
					}
				}
				else
				{
					if (__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES != null)
					{
						for (index = 0; index <= __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES.Length - 1; index++)
							if (SBCompoundFile.__Global.CompareDirectoryEntryNames(__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES[index], Cr.Name) == 0)
							{
								b = true;
								break;
							}
					}
				}
				if (!b)
				{
					// Root streams get paths like "/Workbook"; storages are walked recursively
					// with a "/Name/" prefix, so a stream "Data" in storage "Sub" gets
					// "/Sub/Data".
					if (Cr is SBCompoundFile.TElCompoundFileStreamEntry)
						this.AddXmlSignedEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStreamEntry, "/");
					else
						this.AddXmlSignedStorageEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStorageEntry, "/" + Cr.Name + "/");
				}
				Cr = FStorage.RootEntry.GetNextEntry(Cr);
			}
		}
		
		public void Sign(SBX509.TElX509Certificate Certificate)
		{
			// Embeds the certificate by default.
			this.Sign(Certificate, true);
		}

		public void Sign(SBX509.TElX509Certificate Certificate, bool EmbedCertificate)
		{
			if (IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// A null certificate is accepted only in async mode, where the signing key is supplied
			// later through the async state.
			if ((Certificate == null) && !FAsyncMode)
				throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
			if (Certificate != null)
			{
				TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
	 			try
	 			{

					KeyData.Certificate = Certificate;
					// The signature method follows the certificate's public key algorithm together
					// with the current DigestMethod.
					KeyData.IncludeDataParams = 8;
					KeyData.IncludeKeyValue = true;
					short sm = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
					this.InternalSign(KeyData, sm, EmbedCertificate);
	 			}
	 			finally
	 			{
					 // The key data is freed once InternalSign returns, since the signer that used
					 // it has already been freed there.
					 object t = KeyData;
					SBUtils.__Global.FreeAndNil(ref t);
					 KeyData = (SBXMLSec.TElXMLKeyInfoX509Data) t;
 	 			}
			}
			else
				this.InternalSign(null, 2, EmbedCertificate);
		}

		public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage)  
		{
			if (IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (CertStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
			TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
 			try
 			{

				KeyData.CertStorage = CertStorage;
				KeyData.IncludeDataParams = 8;
				KeyData.IncludeKeyValue = true;
				short sm;
				// The first certificate in the store picks the signature method; an empty store
				// raises 733471, and this overload always embeds the key data.
				if (CertStorage.Count > 0)
					sm = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
				else
					throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
				this.InternalSign(KeyData, sm, true);
			}
			finally
			{
				 object t = KeyData;
				SBUtils.__Global.FreeAndNil(ref t);
				 KeyData = (SBXMLSec.TElXMLKeyInfoX509Data) t;
			}
		}

		public void Sign(SBXMLSec.TElXMLKeyInfoData KeyData, short SignatureMethod, 
			bool EmbedKeyInSignature)
		{
			if (IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (KeyData == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733472, "No key data");
			// The caller's key data and signature method are used as given, and the caller keeps
			// ownership of KeyData.
			this.InternalSign(KeyData, SignatureMethod, EmbedKeyInSignature);
		}

		public TSBOfficeBinarySignatureValidationStatus Validate()
		{
			TSBOfficeBinarySignatureValidationStatus result;int index;SBXMLSec.TElXMLKeyInfoX509Data KeyData;SBX509.TElX509Certificate Cert;
			// The license check can throw before any state changes.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			// Results from an earlier validation are cleared first, so they stay null whenever
			// this call ends without a match.
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if ((FVerifier == null) || (FSignatureDocument == null))
			{
				try
				{

					// A handler that has not parsed its signature yet, such as one that has just
					// signed, loads it from the stored stream first.
					this.ReloadSignature();
				}
				catch (Exception e)
				{
					// DefaultExceptionHandler decides whether a load error propagates or is
					// reported as InvalidSignature.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
						throw;
					else
					{
						result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
						return result;
					}
				}
			}
			// NoCertificate is returned when there is no candidate key at all; after a failed
			// attempt the value becomes InvalidSignature.
			result = TSBOfficeBinarySignatureValidationStatus.NoCertificate;
			
			KeyData = new TElXMLKeyInfoX509Data(false, this.CryptoProviderManager, null);
			FVerifier.KeyData = KeyData;
 			try
 			{
				// The certificate that the first chain points to is tried first, then each other
				// embedded certificate, then each certificate in CertStorage; the first result
				// other than InvalidSignature wins.
				if (FCertificates.ChainCount > 0)
				{
					Cert = FCertificates[FCertificates.get_Chains(0)];
					KeyData.Certificate = Cert;
					result = this.InternalValidate();
					if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
					{
						FSignerCertificate = Cert;
						return result;
					}
				}
				else
					Cert = null;
				for (index = 0; index <= FCertificates.Count - 1; index++)
				{
 
					// The certificate already tried through the chain is skipped to avoid
					// validating twice with it.
					if (FCertificates[index] != Cert)
					{
						KeyData.Certificate = FCertificates[index];
						result = this.InternalValidate();
						if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
						{
							FSignerCertificate = FCertificates[index];
							return result;
						}
					}
				}
				if (FCertStorage != null)
				{
					for (index = 0; index <= FCertStorage.Count - 1; index++)
					{
 
						if (FCertStorage[index] != Cert)
						{
							KeyData.Certificate = FCertStorage[index];
							result = this.InternalValidate();
							if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
							{
								FSignerCertificate = FCertStorage[index];
								return result;
							}
						}
					}
				}
			}
			finally
			{
				// The temporary X509 key data is freed and detached from the verifier even when a
				// match returns early.
				object t = KeyData;
				SBUtils.__Global.FreeAndNil(ref t);
				KeyData = (SBXMLSec.TElXMLKeyInfoX509Data) t;
				FVerifier.KeyData = null;
			}
			// Non-certificate key information embedded in the signature, such as a bare key value,
			// is tried last, one entry at a time.
			for (index = 0; index <= FVerifier.Signature.KeyInfo.Count - 1; index++)
				if ((FVerifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoData) && 
					!(FVerifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data))
				{
					FVerifier.KeyData = FVerifier.Signature.KeyInfo[index] as TElXMLKeyInfoData;
					result = this.InternalValidate();
					FVerifier.KeyData = null;
					if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
					{
						FSignerKeyData = FVerifier.Signature.KeyInfo[index] as TElXMLKeyInfoData;
						return result;
					}
				}
			
			return result;
		}
		
		public TSBOfficeBinarySignatureValidationStatus 
			Validate(SBX509.TElX509Certificate Certificate)
		{
			TSBOfficeBinarySignatureValidationStatus result;SBXMLSec.TElXMLKeyInfoX509Data KeyData;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// Only this certificate is tried; embedded certificates and CertStorage are ignored.
			if (Certificate == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733471, "No certificate");
			if (!IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if ((FVerifier == null) || (FSignatureDocument == null))
			{
				try
				{

					this.ReloadSignature();
				}
				catch (Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
						throw;
					else
					{
						result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
						return result;
					}
				}
			}
			KeyData = new TElXMLKeyInfoX509Data(false, this.CryptoProviderManager, null);
			KeyData.Certificate = Certificate;
			FVerifier.KeyData = KeyData;
			try
			{
				result = this.InternalValidate();
			}
			finally
			{
				object t = KeyData;
				SBUtils.__Global.FreeAndNil(ref t);
				KeyData = (SBXMLSec.TElXMLKeyInfoX509Data) t;
			}
			// Any result other than InvalidSignature, including reference or entry failures, still
			// records the certificate as the signer.
			if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
				FSignerCertificate = Certificate;
			return result;
		}
		
		public TSBOfficeBinarySignatureValidationStatus
			Validate(SBXMLSec.TElXMLKeyInfoData KeyData)
		{
			TSBOfficeBinarySignatureValidationStatus result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (KeyData == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733472, "No key data");
			if (!IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if ((FVerifier == null) || (FSignatureDocument == null))
			{
				try
				{

					this.ReloadSignature();
				}
				catch (Exception e)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
						throw;
					else
					{
						result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
						return result;
					}
				}
			}
			// The caller's key data is assigned to the verifier and is not freed here.
			FVerifier.KeyData = KeyData;
			result = this.InternalValidate();
			if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
				FSignerKeyData = KeyData;
			return result;
		}
		
		/// <summary>
		/// Replaces any owned XAdES processor with a new XAdES signer owned by this handler; call
		/// it before Sign so InternalSign finds the qualifying properties already generated.
		/// </summary>
		public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate)
		{
			if (FOwnXAdESProcessor)
			{
				object t = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref t);
				FXAdESProcessor = (SBXMLAdESIntf.TElXAdESProcessor) t;
			}
			FOwnXAdESProcessor = true;
			TElXAdESSigner Signer = new TElXAdESSigner(null);
			FXAdESProcessor = Signer;
			Signer.XAdESVersion = 3;
			Signer.IgnoreTimestampFailure = false;
			// Both digest settings copy DigestMethod as it stands now; changing DigestMethod
			// afterwards does not update them.
			Signer.SignedPropertiesReferenceDigestMethod = FDigestMethod;
			Signer.SigningCertificatesDigestMethod = FDigestMethod;
	 		if (SigningCertificate != null)
	 		{

				// The signing certificate goes into a store owned by the XAdES signer, not into
				// the handler's own stores.
				Signer.SigningCertificates = new TElMemoryCertStorage(null);
				Signer.OwnSigningCertificates = true;
				Signer.SigningCertificates.Add(SigningCertificate, false);
	 		}

			Signer.SigningTime = SBUtils.__Global.UTCNow();
			// Signing time is the current UTC time, and generation happens right away.
			Signer.Generate(XAdESForm);
		}

		public void GenerateXAdES(short XAdESForm, SBX509.TElX509Certificate SigningCertificate, 
			SBTSPClient.TElCustomTSPClient TSPClient)
		{
			this.GenerateXAdES(XAdESForm, SigningCertificate);
			(FXAdESProcessor as TElXAdESSigner).TSPClient = TSPClient;
		}
		
		/// <summary>
		/// Starts signing with no certificate; the async state returned is what CompleteAsyncSign
		/// takes to finish the signature.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign()
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign((SBX509.TElX509Certificate) null);
			}
			finally
			{
				// The state is fetched in finally so async mode is switched off even when Sign
				// throws.
				result = this.EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Each overload below follows the same pattern: start async mode, call the matching Sign
		/// overload, and return the state collected by EndAsyncOperation.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(Certificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, 
			bool EmbedCertificate)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}

			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(CertStorage);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			
			return result;
		}
		
		/// <summary>
		/// Overloads that take Pars pass them to Signer.InitiateAsyncSign through FAsyncPars.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign((SBX509.TElX509Certificate) null);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, 
			bool EmbedCertificate)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(CertStorage);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{

				this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		/// <summary>
		/// Overloads that take AdditionalData have it copied in BeginAsyncOperation and passed to
		/// Signer.InitiateAsyncSign.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{

				this.Sign((SBX509.TElX509Certificate) null);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, 
			byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{

				this.Sign(Certificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBX509.TElX509Certificate Certificate, 
			bool EmbedCertificate, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{

				this.Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBCustomCertStorage.TElCustomCertStorage CertStorage, 
			byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{

				this.Sign(CertStorage);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{

				this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		/// <summary>
		/// Combines external parameters and extra data with no certificate, which Sign allows only
		/// because async mode is on.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{

				this.Sign((SBX509.TElX509Certificate) null);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBX509.TElX509Certificate Certificate, 
			bool EmbedCertificate, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{

				this.Sign(Certificate, EmbedCertificate);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, 
			byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{

				this.Sign(CertStorage);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		/// <summary>
		/// The caller's key data and signature method are used, with both Pars and extra data
		/// passed through.
		/// </summary>
		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBXMLSec.TElXMLKeyInfoData KeyData, 
			short SignatureMethod, bool EmbedKeyInSignature, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{

				this.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
			}
			finally
			{
				result = this.EndAsyncOperation();
			}
			return result;
		}
		
		public override void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			// The certificate read from the state is embedded in the finished signature and freed
			// afterwards.
			SBX509.TElX509Certificate Cert = __Global.ExtractCertificateFromAsyncState(State);
			try
			{

				this.CompleteAsyncSign(State, Cert, true);
			}
			finally
			{
				object t = Cert;
				SBUtils.__Global.FreeAndNil(ref t);
				Cert = (SBX509.TElX509Certificate) t;
			}
		}
		
		public void CompleteAsyncSign(SBDC.TElDCAsyncState State, SBX509.TElX509Certificate Certificate, 
			bool EmbedCertificate)
		{
			// After InitiateAsyncSign no parsed copy exists, so the half-built XML is read back
			// from the signature stream.
			if (FSignatureDocument == null)
				this.ReloadSignature();
			TElXMLSigner Signer = new TElXMLSigner(null);
			try
			{

				Signer.CryptoProviderManager = CryptoProviderManager;
				if (FXAdESProcessor is TElXAdESSigner)
					Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
				// Key data is added to the XML only when a certificate is given and embedding is
				// requested; otherwise the document is completed as it was started.
				if ((Certificate != null) && EmbedCertificate)
				{
					TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
		 			try
		 			{

						KeyData.Certificate = Certificate;
						KeyData.IncludeDataParams = 8;
						KeyData.IncludeKeyValue = true;
						Signer.KeyData = KeyData;
						Signer.IncludeKey = true;
						Signer.CompleteAsyncSign(FSignatureDocument, State);
		 			}
		 			finally
		 			{
						object t = KeyData;
						SBUtils.__Global.FreeAndNil(ref t);
						KeyData = (SBXMLSec.TElXMLKeyInfoX509Data) t;
		 			}
				}
				else
					Signer.CompleteAsyncSign(FSignatureDocument, State);
				// The completed document is written over the old stream, then parsed again so the
				// verifier and entries match the final XML.
				this.UpdateSignature();
				this.ReloadSignature();
			}
			finally
			{
				object t = Signer;
				SBUtils.__Global.FreeAndNil(ref t);
				Signer = (TElXMLSigner) t;
			}
		}
		
		/// <summary>
		/// Writes FSignatureDocument back to the signature stream, from the start and without a
		/// BOM.
		/// </summary>
		public void UpdateSignature()
		{
			SBCompoundFile.TElCompoundFileVirtualStream Stream;
			if (FStorage == null)
				throw new SBOfficeCommon.EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!IsCalculated)
				throw new SBOfficeCommon.EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			// The stream entry was set by InternalSign or by loading; the checks above only ensure
			// the handler is attached and calculated.
			Stream = FSignatureStreamEntry.Stream;
			try
			{

				Stream.Position = 0;
				TElXMLUTF8Codec Codec = new TElXMLUTF8Codec();
				try
				{

					Codec.WriteBOM = false;
					FSignatureDocument.SaveToStream(Stream, 0, Codec);
				}
				finally
				{
					object t = Codec;
					SBUtils.__Global.FreeAndNil(ref t);
					Codec = (TElXMLUTF8Codec) t;
				}
				// Truncating at the write position drops old bytes when the new XML is shorter;
				// e.g. 5000 old bytes and 4800 new leave a 4800-byte stream.
				Stream.SetLength(Stream.Position);
			}
			finally
			{
				Stream.Close();
			}
		}
		
		public short DigestMethod
		{
			get
			{
				return FDigestMethod;
			}
			set
			{
				// The setter throws once the signature is calculated.
				this.SetDigestMethod(value);
			}
		}
		
		public int SignedEntryCount
		{
			get
			{
				return this.GetSignedEntryCount();
			}
		}
		
		/// <summary>
		/// The indexer is exposed under the name SignedEntries and raises error 733187 for indexes
		/// outside 0..Count-1.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("SignedEntries")]
		public TElOfficeBinarySignedEntry this[int Index]
		{
			get
			{
				return this.GetSignedEntry(Index);
			}
		}
		
		public SBCustomCertStorage.TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}
		
		public SBX509.TElX509Certificate SignerCertificate
		{
			get
			{
				return FSignerCertificate;
			}
		}
		
		public SBCustomCertStorage.TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				// The store is kept by reference and is not freed by this handler.
				FCertStorage = value;
			}
	 	}
		
		public SBXMLSec.TElXMLKeyInfoData SignerKeyData
		{
			get
			{
				return FSignerKeyData;
			}
		}
		
		public SBOfficeXMLCore.TElOfficeXMLSignatureTime SignatureTime
		{
			get
			{
				return FSignatureTime;
			}
		}
		
		public SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 SignatureInfoV1
		{
			get
			{
				return FSignatureInfoV1;
			}
		}
		
		public SBOfficeXMLCore.TElOfficeXMLSignatureInfoV2 SignatureInfoV2
		{
			get
			{
				return this.GetSignatureInfoV2();
			}
		}
		
		public SBXMLAdESIntf.TElXAdESProcessor XAdESProcessor
		{
			get
			{
				return FXAdESProcessor;
			}
			set
			{
				// Goes through SetXAdESProcessor, which frees the previous processor if the
				// handler owns it.
				this.SetXAdESProcessor(value);
			}
		}
		
		public bool OwnXAdESProcessor
		{
			get
			{
				return FOwnXAdESProcessor;
			}
			set
			{
				// Set this to match whoever frees the processor assigned through XAdESProcessor.
				FOwnXAdESProcessor = value;
			}
		}
		
		public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature
		{
			add
			{
				// Handlers are combined into a multicast delegate; DoPrepareSignature runs them in
				// the order they were added.
				FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent) Delegate.Combine(FOnPrepareSignature, value);
			}
			remove
			{
				FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent) Delegate.Remove(FOnPrepareSignature, value);
			}
		}
		
		public event TSBOfficeXMLBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent) Delegate.Combine(FOnBeforeSign, value);
			}
			remove
			{
				FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent) Delegate.Remove(FOnBeforeSign, value);
			}
		}
		
		public event TSBOfficeXMLAfterSignEvent OnAfterSign
		{
			add
			{
				FOnAfterSign = (TSBOfficeXMLAfterSignEvent) Delegate.Combine(FOnAfterSign, value);
			}
			remove
			{
				FOnAfterSign = (TSBOfficeXMLAfterSignEvent) Delegate.Remove(FOnAfterSign, value);
			}
		}

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeBinaryXMLSignatureHandler.MetaClass.Instance;
		}

		/// <summary>
		/// Checks one stream against the signed entry with the same path and returns true only when
		/// a stored digest matches a fresh one.
		/// </summary>
		public bool ValidateXmlSignedEntryWithPath(SBCompoundFile.TElCompoundFileStreamEntry StreamEntry, string Path)
		{
			int index, found;
			TElOfficeBinarySignedEntry Item;
			byte[] Digest = null;
			bool result;
			try
			{
				result = false;
				found = -1;
				for (index = 0; index <= FSignedEntries.Count - 1; index++)
					if (SBCompoundFile.__Global.CompareDirectoryEntryNames((FSignedEntries[index] as TElOfficeBinarySignedEntry).Path, Path + StreamEntry.Name) == 0)
					{
						found = index;
						break;
					}
				// A stream with no signed entry gets a temporary item marked EntryNotSigned that
				// is not added to FSignedEntries, and the result stays false.
				if (found < 0)
				{
					Item = new TElOfficeBinarySignedEntry(this);
					Item.FPath = Path + StreamEntry.Name;
					Item.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryNotSigned;
				}
				else
				{
					Item = FSignedEntries[found] as TElOfficeBinarySignedEntry;
					// An entry without a stored digest counts as not signed rather than as a bad
					// digest.
					if ((Item.DigestValue == null ? 0 : Item.DigestValue.Length) == 0)
						Item.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryNotSigned;
					else
					{
						// The digest is recomputed with the entry's own path and method, so the
						// workbook and current-user special cases apply as they did at signing.
						Digest = this.CalculateEntryDigest(StreamEntry, Item.Path, Item.DigestMethod);
						if (SBUtils.__Global.CompareMem(Digest, Item.DigestValue))
						{
							Item.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.Valid;
							result = true;
						}
						else
							Item.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.InvalidDigest;
					}
				}
			}
			finally
			{
				// The computed digest is released whether the comparison succeeds, fails or
				// throws.
				SBUtils.__Global.ReleaseArray(ref Digest);
			}
			return result;
		}

		/// <summary>
		/// Validates every stream below a storage, recursing into sub-storages with the path
		/// extended by "Name/"; the result is true only if every stream passed.
		/// </summary>
		public bool ValidateXmlSignedStorageEntryWithPath(SBCompoundFile.TElCompoundFileStorageEntry StorageEntry, string Path)
		{
			SBCompoundFile.TElCompoundFileCustomEntry Cr;
			bool result = true;
			Cr = StorageEntry.GetFirstChild();
			while (Cr != null)
			{
				if (Cr is SBCompoundFile.TElCompoundFileStreamEntry)
					result = this.ValidateXmlSignedEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStreamEntry, Path) && result;
				else
					result = this.ValidateXmlSignedStorageEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStorageEntry, Path + Cr.Name + "/") && result;
				Cr = FStorage.RootEntry.GetNextEntry(Cr);
			}
			return result;
		}

		/// <summary>
		/// Adds a signed entry for one stream with path prefix plus name, a fixed content type and
		/// the current DigestMethod; its digest is computed later by InternalSign.
		/// </summary>
		public void AddXmlSignedEntryWithPath(SBCompoundFile.TElCompoundFileStreamEntry StreamEntry, string Path)
		{
			TElOfficeBinarySignedEntry Item = new TElOfficeBinarySignedEntry(this);
			Item.FPath = Path + StreamEntry.Name;
			Item.FContentType = "application/octet-stream";
			Item.FDigestMethod = FDigestMethod;
			FSignedEntries.Add(Item);
		}

		/// <summary>
		/// Adds entries for every stream below a storage, recursing into sub-storages with the path
		/// extended by "Name/"; the return value is always true.
		/// </summary>
		public bool AddXmlSignedStorageEntryWithPath(SBCompoundFile.TElCompoundFileStorageEntry StorageEntry, string Path)
		{
			SBCompoundFile.TElCompoundFileCustomEntry Cr;
			bool result = true;
			Cr = StorageEntry.GetFirstChild();
			while (Cr != null)
			{
				if (Cr is SBCompoundFile.TElCompoundFileStreamEntry)
					this.AddXmlSignedEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStreamEntry, Path);
				else
					this.AddXmlSignedStorageEntryWithPath(Cr as SBCompoundFile.TElCompoundFileStorageEntry, Path + Cr.Name + "/");
				Cr = FStorage.RootEntry.GetNextEntry(Cr);
			}
			return result;
		}
		
        /// <summary>
        /// Type descriptor whose factory methods create handlers of this class.
        /// </summary>
        public class MetaClass : SBOffice.TElOfficeBinaryCustomSignatureHandler.MetaClass
            {
		 public static readonly TElOfficeBinaryXMLSignatureHandler.MetaClass Instance;
		 protected MetaClass() {}
		 /// <summary>
		 /// The single instance is built once by the static constructor and returned by
		 /// GetMetaClass.
		 /// </summary>
		 static MetaClass()
		 {
			 Instance = new TElOfficeBinaryXMLSignatureHandler.MetaClass();
		 }
		 public override System.Type ActualType()
		 {
			 return (typeof(TElOfficeBinaryXMLSignatureHandler));
		 }
		 public override Object @new(SBBaseClasses.TSBComponentBase Owner)
	      {
			 return (new TElOfficeBinaryXMLSignatureHandler(Owner));
		 }
		 public override Object @new()
 	      {
			 return (new TElOfficeBinaryXMLSignatureHandler());
		 }
	 }
	}
}
