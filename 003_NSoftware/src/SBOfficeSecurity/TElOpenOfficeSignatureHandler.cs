/*
 * Creates, writes and checks XML digital signatures over the parts of an OpenDocument package. For
 * signing, the caller first collects signed entries (usually through AddDocument). One of the Sign
 * or InitiateAsyncSign overloads then reaches InternalSign, which builds the references and a
 * signature-time property, raises the prepare, before and after events, and saves the signature
 * document into a META-INF/documentsignatures*.xml stream. LoadFromXML goes the other way: it
 * parses a signature with a verifier, rebuilds the signed entries from its external references,
 * and reads the embedded certificates and the signature time. Validate tries candidate keys in
 * turn through InternalValidate, which checks the signature, the in-document references and then
 * each entry. IsCalculated separates the two phases: entries and digest method can change only
 * before it is set, and validation works only after.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

using SBBaseClasses;
using SBOffice;
using SBOfficeCommon;
using SBOfficePackage;
using SBOfficeXMLCore;
using SBUtils;
using SBDC;
using SBCustomCertStorage;
using SBX509;
using SBDCSec;
using SBRandom;
using SBXMLCore;
using SBXMLAdESIntf;
using SBXMLSec;
using SBXMLSig;
using SBXMLUtils;
using SBLists;
using SBStrUtils;
using SBTSPClient;

namespace SBOfficeSecurity
{
	public class TElOpenOfficeSignatureHandler : TElOpenOfficeCustomSignatureHandler
	{
		/// <summary>
		/// Signed entries owned by this handler; Reset and DeleteSignedEntry free them.
		/// </summary>
		private ArrayList FSignedEntries;
		private String FSignatureId;
		/// <summary>
		/// Id of the signature-time property, filled only by LoadFromXML when that property targets
		/// this signature; while it is empty, InternalValidate does not require a reference to it.
		/// </summary>
		private String FSignatureTimeId;
		/// <summary>
		/// Created by LoadFromXML; null means the signature was built in this session and must be
		/// reloaded before it can be validated.
		/// </summary>
		private TElXMLVerifier FVerifier;
		/// <summary>
		/// Certificates extracted from the loaded signature's key info; owned by the handler and
		/// freed in Destroy.
		/// </summary>
		private TElCustomCertStorage FCertificates;
		/// <summary>
		/// Extra candidates supplied by the caller for the parameterless Validate; the handler
		/// never frees them.
		/// </summary>
		private TElCustomCertStorage FCertStorage;
		private TElX509Certificate FSignerCertificate;
		private TElXMLKeyInfoData FSignerKeyData;
		private TElOfficeXMLDCDate FSignatureTime;
		/// <summary>
		/// Digest method for the signature-time reference, for the XAdES digests and for entries
		/// created by AddSignedEntry(String).
		/// </summary>
		private short FDigestMethod;
		/// <summary>
		/// FAsyncState and the three async fields after it are live only between
		/// BeginAsyncOperation and EndAsyncOperation; FAsyncState receives the pending state from
		/// the signer.
		/// </summary>
		private TElDCAsyncState FAsyncState;
		private Boolean FAsyncMode;
		private TElDCParameters FAsyncPars;
		private byte[] FAsyncData;
		private TElXAdESProcessor FXAdESProcessor;
		/// <summary>
		/// When true, the XAdES processor is freed when it is replaced, by Reset and by
		/// GenerateXAdES.
		/// </summary>
		private Boolean FOwnXAdESProcessor;
		private TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;
		private TSBOfficeXMLBeforeSignEvent FOnBeforeSign;
		private TSBOfficeXMLAfterSignEvent FOnAfterSign;

		/// <summary>
		/// Switches InternalSign into async mode for one Sign call. FAsyncState is cleared so that,
		/// if the call fails before InternalSign stores a new state, EndAsyncOperation returns null
		/// instead of a state left from an earlier call.
		/// </summary>
		private void BeginAsyncOperation(TElDCParameters Pars, byte[] AdditionalData)
		{
			FAsyncMode = true;
			FAsyncPars = Pars;
			FAsyncState = null;
			FAsyncData = SBUtils.__Global.CloneArray(AdditionalData);
		}

		/// <summary>
		/// Leaves async mode and hands back whatever state InternalSign stored; FAsyncData is kept
		/// until the next BeginAsyncOperation or Reset.
		/// </summary>
		private TElDCAsyncState EndAsyncOperation()
		{
			FAsyncMode = false;
			FAsyncPars = null;
			TElDCAsyncState Result = FAsyncState;
			return Result;
		}

		/// <summary>
		/// Shared by every Sign overload once its argument checks pass. KeyData is null only on the
		/// async path, where the key comes with CompleteAsyncSign. FCalculated is set only when
		/// every step, including the package write, succeeded; the signer is freed in every case.
		/// </summary>
		private void InternalSign(TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey)
		{
			// The manifest is flushed before any entry digest is computed, because the manifest
			// part is normally one of the signed entries.
			FPackage.FlushManifest();
			// A signature time set by the caller is kept; only an empty one is filled with the
			// current UTC time.
			if (String.IsNullOrEmpty(FSignatureTime.Value))
				FSignatureTime.ValueUTC = SBUtils.__Global.UTCNow();
			// A new signature document is built only when none was loaded. Its file name takes the
			// first free number: with documentsignatures.xml and documentsignatures1.xml present,
			// the loop stops at i = 2 and the path becomes META-INF/documentsignatures2.xml.
			if (FXMLDocument == null)
			{
				FXMLDocument = new TElXMLDOMDocument();
				FOwnXMLDocument = true;
				FXMLDocument.AppendChild(FXMLDocument.CreateElementNS("urn:oasis:names:tc:opendocument:xmlns:digitalsignature:1.0", "document-signatures"));
				String SigPath = "META-INF/documentsignatures";
				if (FPackage.StreamExists(SigPath + ".xml"))
				{
					int i = 1;
					for (;FPackage.StreamExists(SigPath + Convert.ToString(i) + ".xml"); i++);
					SigPath = SigPath + Convert.ToString(i);
				}
				FSignaturePath = SigPath + ".xml";
			}
			TElXMLSigner Signer = new TElXMLSigner(null);
			try
			{
				Signer.CryptoProviderManager = CryptoProviderManager;
				// Only a signing XAdES processor is passed on, so a verifier left over from
				// LoadFromXML is ignored. Qualifying properties are generated here only if
				// GenerateXAdES has not already produced them.
				if (FXAdESProcessor is TElXAdESSigner)
				{
					Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
					if (Signer.XAdESProcessor.QualifyingProperties == null)
						Signer.XAdESProcessor.Generate();
				}
				Signer.SignatureType = 4;
				Signer.CanonicalizationMethod = 1;
				Signer.SignatureMethod = SignatureMethod;
				int i;
				int stop = FSignedEntries.Count - 1;
				// Each entry yields one reference. A digest already present on the reference is
				// kept; otherwise the entry computes it now.
				for (i = 0;i <= stop; i++)
				{
					TElXMLReference Ref = (FSignedEntries[i] as TElOpenOfficeSignedEntry).CreateReference();
					if ((Ref.DigestValue == null ? 0 : Ref.DigestValue.Length) == 0)
						(FSignedEntries[i] as TElOpenOfficeSignedEntry).CalculateDigest(Ref);
					Signer.References.Add(Ref);
				}
				// The signature-time property gets a random id, and an Object-type reference to it
				// is added with the handler's digest method, so the signature covers the time.
				// This id is not stored in FSignatureTimeId; that field is filled only when the
				// signature is loaded again.
				String SigTimePropId = "idSignatureTime-" + Convert.ToString(SBRandom.__Global.SBRndGenerate(2147483647u));
				TElXMLReference SigTimeRef = new TElXMLReference();
				SigTimeRef.URI = "#" + SigTimePropId;
				SigTimeRef.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
				SigTimeRef.DigestMethod = FDigestMethod;
				Signer.References.Add(SigTimeRef);
				Signer.IncludeKey = IncludeKey;
				Signer.KeyData = KeyData;
				// OnPrepareSignature fires with all references and key settings in place but
				// before the signature is generated, so handlers can still change them.
				DoPrepareSignature(Signer);
				if (FAsyncMode)
					Signer.GenerateSignatureAsync();
				else
					Signer.GenerateSignature();
				// The id and the object are attached after generation but before Save. The Object
				// holds a SignatureProperties list whose single property targets this signature id
				// and wraps the dc:date element produced from FSignatureTime.
				Signer.Signature.SignaturePrefix = "#default";
				Signer.Signature.ID = FSignatureId;
				TElXMLObject Obj = new TElXMLObject();
				Signer.Signature.Objects.Add(Obj);
				TElXMLProperty Prop = new TElXMLProperty();
				Prop.ID = SigTimePropId;
				Prop.Target = "#" + Signer.Signature.ID;
				Prop.PropertyNode = FXMLDocument.CreateElement("dummy");
				Prop.OwnPropertyNode = true;
				TElXMLDOMElement DateElem = FSignatureTime.SaveToXML(FXMLDocument);
				SBXMLUtils.__Global.AddPrefixes(DateElem, "dc", "http://purl.org/dc/elements/1.1/");
				Prop.PropertyNode.AppendChild(DateElem);
				TElXMLSignatureProperties PropList = new TElXMLSignatureProperties();
				PropList.Add(Prop);
				Obj.DataList.Add(PropList);
				DoBeforeSign(Signer);
				// The signature is saved beneath the root document-signatures element. In async
				// mode the signer returns a pending state instead, and EndAsyncOperation later
				// hands it to the caller.
				TElXMLDOMNode SigRoot = FXMLDocument.DocumentElement;
				if (FAsyncMode)
					FAsyncState = Signer.InitiateAsyncSign(FAsyncPars, ref SigRoot, FAsyncData);
				else
					Signer.Save(ref SigRoot);
				DoAfterSign(Signer);
				// The package stream is written in both modes, so an async signature is stored in
				// its incomplete form first; CompleteAsyncSign later rewrites it through
				// UpdateSignature.
				FXMLElement = Signer.Signature.XMLElement;
				Stream Stream;
				if (FPackage.StreamExists(FSignaturePath))
					Stream = FPackage.GetStream(FSignaturePath, false);
				else
					Stream = FPackage.CreateStream(FSignaturePath, 65536);
				try
				{
					FXMLDocument.SaveToStream(Stream);
				}
				finally
				{
					FPackage.CloseStream(Stream);
				}
			}
			finally
			{
				Object TempSigner = Signer;
				SBUtils.__Global.FreeAndNil(ref TempSigner);
				Signer = (TElXMLSigner)TempSigner;
			}
			// Reached only if nothing above threw, so a failed sign leaves the handler
			// uncalculated and Sign can be called again.
			FCalculated = true;
		}

		/// <summary>
		/// Checks the signature value with whatever key data the caller placed on FVerifier, then
		/// the same-document references, then each signed entry. For example, if the signature and
		/// its in-document references are valid but one of three entries has a wrong digest, the
		/// result is ValidButNotEntries.
		/// </summary>
		private TSBOpenOfficeSignatureValidationStatus InternalValidate()
		{
			TSBOpenOfficeSignatureValidationStatus Result;
			if (FVerifier.ValidateSignature())
			{
				Result = TSBOpenOfficeSignatureValidationStatus.Valid;
				bool SigTimeRefOk = false;
				int i;
				int stop = FVerifier.References.Count - 1;
				for (i = 0;i <= stop; i++)
				{
					TElXMLReference Ref = FVerifier.References.get_ReferenceDefault(i);
					// Only references with an empty URI or a '#' fragment are checked here;
					// package-part references are covered by the entry loop below. Their target
					// node is resolved by hand: an empty URI means the whole signature document,
					// and '#id' means the element with that id.
					if ((Ref.URI == null ? 0 : Ref.URI.Length) == 0 || Ref.URI[0] == '#')
					{
						if ((Ref.URI == null ? 0 : Ref.URI.Length) == 0)
							Ref.URINode = FXMLElement.OwnerDocument.DocumentElement;
						else
						{
							// Records that the loaded signature-time property is referenced; if
							// FSignatureTimeId is set and no reference points at it, the result is
							// downgraded below.
							if (Ref.URI == "#" + FSignatureTimeId)
								SigTimeRefOk = true;
							String IdValue;
							if (SBXMLUtils.__Global.ExtractIdFromLocalURI(Ref.URI, out IdValue) && (IdValue == null ? 0 : IdValue.Length) > 0)
								Ref.URINode = SBXMLUtils.__Global.FindElementById(FXMLElement.OwnerDocument.DocumentElement, IdValue);
							SBUtils.__Global.ReleaseString(ref IdValue);
						}
						if (!(FVerifier.ValidateReference(Ref)))
							Result = TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest;
					}
				}
				if (!SigTimeRefOk && (FSignatureTimeId == null ? 0 : FSignatureTimeId.Length) > 0)
					Result = TSBOpenOfficeSignatureValidationStatus.InvalidReferenceDigest;
			}
			else if (FVerifier.KeyDataNeeded)
				Result = TSBOpenOfficeSignatureValidationStatus.NoCertificate;
			else
				Result = TSBOpenOfficeSignatureValidationStatus.InvalidSignature;
			// On a hard failure every entry is marked InvalidSignature without being hashed. With
			// Valid, NoCertificate or NoCACert the entries are still validated, but only Valid can
			// drop to ValidButNotEntries.
			if (Result != TSBOpenOfficeSignatureValidationStatus.Valid && Result != TSBOpenOfficeSignatureValidationStatus.NoCertificate && Result != TSBOpenOfficeSignatureValidationStatus.NoCACert)
			{
				int i;
				int stop1 = FSignedEntries.Count - 1;
				for (i = 0;i <= stop1; i++)
					(FSignedEntries[i] as TElOpenOfficeSignedEntry).FValidationStatus = TSBOpenOfficeEntryValidationStatus.InvalidSignature;
				return Result;
			}
			int i1;
			int stop2 = FSignedEntries.Count - 1;
			for (i1 = 0;i1 <= stop2; i1++)
			{
				if ((FSignedEntries[i1] as TElOpenOfficeSignedEntry).Validate() != TSBOpenOfficeEntryValidationStatus.Valid && Result == TSBOpenOfficeSignatureValidationStatus.Valid)
					Result = TSBOpenOfficeSignatureValidationStatus.ValidButNotEntries;
			}
			return Result;
		}

		/// <summary>
		/// Copies every certificate in the signature's key info into FCertificates, which the
		/// parameterless Validate tries first.
		/// </summary>
		private void LoadCertificates()
		{
			FVerifier.Signature.KeyInfo.ExtractAllCertificates(FCertificates);
		}

		/// <summary>
		/// Rebuilds the verifier and the entries from the current signature element. The XML
		/// document ownership flag is restored afterwards, so a reload never changes who frees the
		/// document.
		/// </summary>
		private void ReloadSignature()
		{
			Boolean OldOwnXMLDocument;
			OldOwnXMLDocument = FOwnXMLDocument;
			try
			{
				LoadFromXML(FXMLElement, FPackage, FSignaturePath);
			}
			finally
			{
				FOwnXMLDocument = OldOwnXMLDocument;
			}
		}

		private int GetSignedEntryCount()
		{
			int Result=FSignedEntries.Count;
			return Result;
		}

		/// <summary>
		/// Rejected once the signature is calculated. Entries already added keep the digest method
		/// they copied when they were created.
		/// </summary>
		private void SetDigestMethod(short Value)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			FDigestMethod = Value;
		}

		/// <summary>
		/// Assigning the current processor does nothing, which avoids freeing it and then storing
		/// the freed object. The ownership flag is left as it was, so it also decides whether the
		/// new processor is freed later.
		/// </summary>
		private void SetXAdESProcessor(TElXAdESProcessor Value)
		{
			if (Value == FXAdESProcessor)
				return;
			if (FOwnXAdESProcessor)
			{
				Object TempValue;
				TempValue = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref TempValue);
				FXAdESProcessor = (TElXAdESProcessor)TempValue;
			}
			FXAdESProcessor = Value;
		}

		/// <summary>
		/// Valid indexes run from 0 to SignedEntryCount - 1; any other index throws with the index
		/// in the message.
		/// </summary>
		private TElOpenOfficeSignedEntry GetSignedEntry(int Index)
		{
			TElOpenOfficeSignedEntry Result;
			if (Index >= 0 && Index < FSignedEntries.Count)
				Result = FSignedEntries[Index] as TElOpenOfficeSignedEntry;
			else
				throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
			return Result;
		}

		/// <summary>
		/// Each Do* method copies the delegate to a local before the null check, so a handler
		/// removed in the meantime cannot lead to a call through null.
		/// </summary>
		protected virtual void DoPrepareSignature(TElXMLSigner Signer)
		{
			TSBOfficeXMLPrepareSignatureEvent Handler = FOnPrepareSignature;
			if (Handler != null)
				Handler(this, Signer);
		}

		/// <summary>
		/// Raised after the signature-time object is attached, before the signature is saved or the
		/// async operation starts.
		/// </summary>
		protected virtual void DoBeforeSign(TElXMLSigner Signer)
		{
			TSBOfficeXMLBeforeSignEvent Handler = FOnBeforeSign;
			if (Handler != null)
				Handler(this, Signer);
		}

		/// <summary>
		/// Raised after Save or InitiateAsyncSign but before the package stream is written, so
		/// changes made to the document here are still stored.
		/// </summary>
		protected virtual void DoAfterSign(TElXMLSigner Signer)
		{
			TSBOfficeXMLAfterSignEvent Handler = FOnAfterSign;
			if (Handler != null)
				Handler(this, Signer);
		}

		/// <summary>
		/// Parses an existing signature element. It creates a fresh verifier with an owned XAdES
		/// verifier, locates the signature-time property, turns every external reference into a
		/// signed entry and gathers the embedded certificates.
		/// </summary>
		protected internal override void LoadFromXML(TElXMLDOMElement AElement, TElOpenOfficePackage APackage, String ASignaturePath)
		{
			TElXMLReference Ref;
			TElXMLSignatureProperties PropList;
			TElXMLProperty Prop;
			TElOpenOfficeSignedEntry Entry;
			TElXMLDOMElement SigTimeElem;
			String SigTimePropId=null;
			String AbsPath=null;
			base.LoadFromXML(AElement, APackage, ASignaturePath);
			FVerifier = new TElXMLVerifier(null);
			FVerifier.CryptoProviderManager = CryptoProviderManager;
			FOwnXAdESProcessor = true;
			FXAdESProcessor = new TElXAdESVerifier(null);
			FVerifier.XAdESProcessor = FXAdESProcessor as TElXAdESVerifier;
			FVerifier.Load(AElement);
			Prop = null;
			int i, j;
			int stop = FVerifier.Signature.Objects.Count - 1;
			// Takes the first property of the first non-empty SignatureProperties list found
			// across all objects; both loops stop as soon as one is found.
			for (i = 0;i <= stop; i++)
			{
				int stop1 = FVerifier.Signature.Objects.get_ObjectsDefault(i).DataList.Count - 1;
				for (j = 0;j <= stop1; j++)
				{
					if (FVerifier.Signature.Objects.get_ObjectsDefault(i).DataList[j] is TElXMLSignatureProperties)
					{
						PropList = FVerifier.Signature.Objects.get_ObjectsDefault(i).DataList[j] as TElXMLSignatureProperties;
						if (PropList.Count > 0)
						{
							Prop = PropList[0];
							break;
						}
					}
				}
				if (Prop != null)
					break;
			}
			// The digest method of the reference that points at that property becomes the
			// handler's, so entries added afterwards match the loaded signature.
			if (Prop != null)
			{
				SigTimePropId = Prop.ID;
				int stop2 = FVerifier.References.Count - 1;
				for (i = 0;i <= stop2; i++)
				{
					if (FVerifier.References.get_ReferenceDefault(i).URI == "#" + SigTimePropId)
					{
						FDigestMethod = FVerifier.References.get_ReferenceDefault(i).DigestMethod;
						break;
					}
				}
			}
			int stop3 = FVerifier.References.Count - 1;
			for (i = 0;i <= stop3; i++)
			{
				Ref = FVerifier.References.get_ReferenceDefault(i);
				// A non-empty URI that is not a fragment names a package part. It is converted
				// from IRI form and resolved against the root to get the entry path. If an entry
				// fails to load, it is freed and the exception rethrown; entries loaded before it
				// stay in the list.
				if ((Ref.URI == null ? 0 : Ref.URI.Length) > 0 && Ref.URI[0] != '#')
				{
					AbsPath = SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Ref.URI));
					Entry = new TElOpenOfficeSignedEntry(this);
					try
					{
						Entry.LoadFromReference(Ref, AbsPath);
						FSignedEntries.Add(Entry);
					}
					catch (Exception)
					{
						Object TempEntry=Entry;
						SBUtils.__Global.FreeAndNil(ref TempEntry);
						Entry = (TElOpenOfficeSignedEntry)TempEntry;
						throw;
					}
				}
			}
			FSignatureId = FVerifier.Signature.ID;
			// The time is adopted only if the property has no target or targets this signature's
			// id; otherwise FSignatureTimeId is left as it was. Without a dc:date child the id is
			// still recorded.
			if (Prop != null && (((Prop.Target == null ? 0 : Prop.Target.Length) == 0) || Prop.Target == "#" + FSignatureId))
			{
				FSignatureTimeId = Prop.ID;
				SigTimeElem = SBXMLUtils.__Global.FindChildElement(Prop.PropertyNode, "date", "http://purl.org/dc/elements/1.1/", "dc");
				if (SigTimeElem != null)
					FSignatureTime.LoadFromXML(SigTimeElem);
			}
			LoadCertificates();
			SBUtils.__Global.ReleaseString(ref AbsPath);
			SBUtils.__Global.ReleaseString(ref SigTimePropId);
		}

		/// <summary>
		/// Only ODF documents whose signature relationship is the OpenDocument digital signature
		/// namespace are handled.
		/// </summary>
		protected internal override Boolean IsSignatureTypeSupported(String RelType, TSBOfficeDocumentFormat DocumentFormat)
		{
			Boolean Result = (DocumentFormat == TSBOfficeDocumentFormat.odfOpenDocumentFormat && RelType == "urn:oasis:names:tc:opendocument:xmlns:digitalsignature:1.0");
			return Result;
		}

		/// <summary>
		/// Returns a new handler of this type with no owner.
		/// </summary>
		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
			TElOfficeCustomSecurityHandler Result = new TElOpenOfficeSignatureHandler();
			return Result;
		}

		/// <summary>
		/// Defaults: a random signature id of the form idSignature-&lt;number&gt;, a signature time
		/// written with seconds and without a time zone, an empty in-memory certificate storage,
		/// and no verifier or XAdES processor.
		/// </summary>
		public TElOpenOfficeSignatureHandler(TSBComponentBase Owner) : base(Owner)
		{
			FSignedEntries = new ArrayList();
			FSignatureTime = new TElOfficeXMLDCDate();
			FSignatureTime.DateTimeFormat = TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
			FSignatureTime.IncludeTimeZone = false;
			FCertificates = new TElMemoryCertStorage(null);
			FDigestMethod = 1;
			FSignatureId = "idSignature-" + Convert.ToString(SBRandom.__Global.SBRndGenerate(2147483647u));
			FSignatureTimeId = "";
			FVerifier = null;
			FSignerCertificate = null;
			FSignerKeyData = null;
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
			FXAdESProcessor = null;
			FOwnXAdESProcessor = false;
		}
		public TElOpenOfficeSignatureHandler() : this(null)
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification="Required for backward compatibility with VCL code")]
		public override void Destroy()
		{
			// Reset runs first, so entries, the verifier and any owned XAdES processor are freed
			// before the handler's own storages.
			Object TempFCertificates;
			Object TempFSignatureTime;
			Object TempFSignedEntries;
			Reset();
			TempFCertificates = FCertificates;
			SBUtils.__Global.FreeAndNil(ref TempFCertificates);
			FCertificates = (TElCustomCertStorage)TempFCertificates;
			TempFSignatureTime = FSignatureTime;
			SBUtils.__Global.FreeAndNil(ref TempFSignatureTime);
			FSignatureTime = (TElOfficeXMLDCDate)TempFSignatureTime;
			TempFSignedEntries = FSignedEntries;
			SBUtils.__Global.FreeAndNil(ref TempFSignedEntries);
			FSignedEntries = (ArrayList)TempFSignedEntries;
			SBUtils.__Global.ReleaseString(ref FSignatureId);
			SBUtils.__Global.ReleaseString(ref FSignatureTimeId);
			base.Destroy();
		}

		public override String GetName()
		{
			String Result = "Open Document Signature";
			return Result;
		}

		public override void Reset()
		{
			Object TempFVerifier=null;
			// Returns the handler to an unsigned, unloaded state and frees each entry before the
			// list is cleared. FSignatureId, FCertStorage, the event handlers and the
			// OwnXAdESProcessor flag are left untouched.
			base.Reset();
			int i;
			int stop = FSignedEntries.Count - 1;
			for (i = 0;i <= stop; i++)
			{
				(FSignedEntries[i] as TElOpenOfficeSignedEntry).Free();
				FSignedEntries[i] = null;
			}
			FSignedEntries.Clear();
			TempFVerifier = FVerifier;
			SBUtils.__Global.FreeAndNil(ref TempFVerifier);
			FVerifier = (TElXMLVerifier)TempFVerifier;
			FSignatureTime.Clear();
			FCertificates.Clear();
			FSignerCertificate = null;
			FSignerKeyData = null;
			FDigestMethod = 1;
			FSignatureTimeId = "";
			FAsyncMode = false;
			FAsyncState = null;
			FAsyncPars = null;
			FAsyncData = SBUtils.__Global.EmptyArray();
			// An owned XAdES processor is freed; one belonging to the caller is only dropped.
			if (FOwnXAdESProcessor)
			{
				TempFVerifier = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref TempFVerifier);
				FXAdESProcessor = (TElXAdESProcessor)TempFVerifier;
			}
			else
				FXAdESProcessor = null;
		}

		public void Sign(TElX509Certificate Certificate)
		{
			// Checks run in this order: already calculated, no package, no entries, no
			// certificate. A null certificate is accepted only in async mode. Signing then
			// continues with no key data and signature method 2, and the key arrives with
			// CompleteAsyncSign.
			if (this.IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedEntries.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			if (Certificate == null && !FAsyncMode)
				throw new EElOfficeSecurityError(733471, "No certificate");
			if (Certificate != null)
			{
				// Key info carries the certificate without a separate key value; it is freed after
				// InternalSign returns, whether or not signing succeeded.
				TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
				try
				{
					KeyData.Certificate = Certificate;
					KeyData.IncludeDataParams = 8;
					KeyData.IncludeKeyValue = false;
					// The signature method is derived from the certificate's public key algorithm
					// together with the handler's digest method.
					short SigMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(Certificate.PublicKeyAlgorithm, FDigestMethod, false);
					InternalSign(KeyData, SigMethod, true);
				}
				finally
				{
					Object TempKeyData=KeyData;
					SBUtils.__Global.FreeAndNil(ref TempKeyData);
					KeyData = (TElXMLKeyInfoX509Data)TempKeyData;
				}
			}
			else
			{
				InternalSign(null, 2, true);
			}
		}

		public void Sign(TElCustomCertStorage CertStorage)
		{
			if (this.IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedEntries.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			if (CertStorage == null)
				throw new EElOfficeSecurityError(733471, "No certificate");
			TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
			try
			{
				KeyData.CertStorage = CertStorage;
				KeyData.IncludeDataParams = 8;
				KeyData.IncludeKeyValue = false;
				short SigMethod;
				// The first certificate in the storage picks the signature method, while the whole
				// storage goes into key info. An empty storage throws, and the finally block still
				// frees KeyData.
				if (CertStorage.Count > 0)
					SigMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm(CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
				else
					throw new EElOfficeSecurityError(733471, "No certificate");
				InternalSign(KeyData, SigMethod, true);
			}
			finally
			{
				Object TempKeyData=KeyData;
				SBUtils.__Global.FreeAndNil(ref TempKeyData);
				KeyData = (TElXMLKeyInfoX509Data)TempKeyData;
			}
		}

		public void Sign(TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733473, "Cannot sign (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (FSignedEntries.Count == 0)
				throw new EElOfficeSecurityError(733476, "Nothing to sign");
			// The caller owns KeyData and chooses the signature method. Unlike the certificate
			// overloads, null key data is rejected even in async mode.
			if (KeyData == null)
				throw new EElOfficeSecurityError(733472, "No key data");
			InternalSign(KeyData, SignatureMethod, IncludeKey);
		}

		public TSBOpenOfficeSignatureValidationStatus Validate()
		{
			TSBOpenOfficeSignatureValidationStatus Result;
			// The license check comes first. Results of an earlier validation are cleared, so they
			// stay null if this one fails.
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!IsCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			// A signature created in this session has no verifier yet, so it is reloaded from its
			// element. A load error goes to the default exception handler; if that handler does
			// not rethrow, the signature is reported as InvalidSignature.
			if (FVerifier == null)
			{
				try
				{
					ReloadSignature();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOpenOfficeSignatureValidationStatus.InvalidSignature;
				}
			}
			// Candidates are tried in order: the embedded certificate indexed by get_Chains(0),
			// the other embedded certificates, those in CertStorage, then the non-X.509 key info
			// items of the signature. Any result other than CRLError stops the search and records
			// the key used. If no candidate exists, the result stays NoCertificate.
			Result = TSBOpenOfficeSignatureValidationStatus.NoCertificate;
			TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			FVerifier.KeyData = KeyData;
			try
			{
				TElX509Certificate Cert;
				if (FCertificates.ChainCount > 0)
				{
					Cert = FCertificates[FCertificates.get_Chains(0)];
					KeyData.Certificate = Cert;
					Result = InternalValidate();
					if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
					{
						FSignerCertificate = Cert;
						return Result;
					}
				}
				else
					Cert = null;
				int i;
				int stop = FCertificates.Count - 1;
				for (i = 0;i <= stop; i++)
				{
					// Skips the chain certificate already tried above.
					if (!(FCertificates[i] == Cert))
					{
						KeyData.Certificate = FCertificates[i];
						Result = InternalValidate();
						if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
						{
							FSignerCertificate = FCertificates[i];
							return Result;
						}
					}
				}
				if (FCertStorage != null)
				{
					stop = FCertStorage.Count - 1;
					for (i = 0;i <= stop; i++)
					{
						if (!(FCertStorage[i] == Cert))
						{
							KeyData.Certificate = FCertStorage[i];
							Result = InternalValidate();
							if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
							{
								FSignerCertificate = FCertStorage[i];
								return Result;
							}
						}
					}
				}
			}
			finally
			{
				// The temporary key data is freed and detached from the verifier before the key
				// info items are tried.
				Object TempKeyData=KeyData;
				SBUtils.__Global.FreeAndNil(ref TempKeyData);
				KeyData = (TElXMLKeyInfoX509Data)TempKeyData;
				FVerifier.KeyData = null;
			}
			int i1;
			int stop1 = FVerifier.Signature.KeyInfo.Count - 1;
			for (i1 = 0;i1 <= stop1; i1++)
			{
				// X.509 items are skipped because their certificates were already extracted into
				// FCertificates.
				if (FVerifier.Signature.KeyInfo.get_ItemsDefault(i1) is TElXMLKeyInfoData && !(FVerifier.Signature.KeyInfo.get_ItemsDefault(i1) is TElXMLKeyInfoX509Data))
				{
					FVerifier.KeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(i1) as TElXMLKeyInfoData;
					Result = InternalValidate();
					FVerifier.KeyData = null;
					if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
					{
						FSignerKeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault(i1) as TElXMLKeyInfoData;
						return Result;
					}
				}
			}
			return Result;
		}

		public TSBOpenOfficeSignatureValidationStatus Validate(TElX509Certificate Certificate)
		{
			TSBOpenOfficeSignatureValidationStatus Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// Same preparation as the parameterless Validate, but only the given certificate is
			// tried, and it becomes SignerCertificate unless the result is CRLError. A null
			// certificate is rejected before the calculation check.
			if (Certificate == null)
				throw new EElOfficeSecurityError(733471, "No certificate");
			if (!IsCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if (FVerifier == null)
			{
				try
				{
					ReloadSignature();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOpenOfficeSignatureValidationStatus.InvalidSignature;
				}
			}
			TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, CryptoProviderManager, null);
			KeyData.Certificate = Certificate;
			FVerifier.KeyData = KeyData;
			try
			{
				Result = InternalValidate();
			}
			finally
			{
				Object TempKeyData=KeyData;
				SBUtils.__Global.FreeAndNil(ref TempKeyData);
				KeyData = (TElXMLKeyInfoX509Data)TempKeyData;
			}
			if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
				FSignerCertificate = Certificate;
			return Result;
		}

		public TSBOpenOfficeSignatureValidationStatus Validate(TElXMLKeyInfoData KeyData)
		{
			TSBOpenOfficeSignatureValidationStatus Result;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			FSignerCertificate = null;
			FSignerKeyData = null;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// The caller's key data is used as it is and is not freed here; it becomes
			// SignerKeyData unless the result is CRLError.
			if (KeyData == null)
				throw new EElOfficeSecurityError(733472, "No key data");
			if (!IsCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			if (FVerifier == null)
			{
				try
				{
					ReloadSignature();
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					return TSBOpenOfficeSignatureValidationStatus.InvalidSignature;
				}
			}
			FVerifier.KeyData = KeyData;
			Result = InternalValidate();
			if (Result != TSBOpenOfficeSignatureValidationStatus.CRLError)
				FSignerKeyData = KeyData;
			return Result;
		}

		public void GenerateXAdES(short XAdESForm, TElX509Certificate SigningCertificate)
		{
			// Replaces any owned processor with a new owned XAdES signer whose digest methods
			// follow DigestMethod at this moment, so DigestMethod must be set first. Properties
			// are generated at once with the current UTC signing time; InternalSign then finds
			// them present and does not generate them again.
			if (FOwnXAdESProcessor)
			{
				Object TempValue;
				TempValue = FXAdESProcessor;
				SBUtils.__Global.FreeAndNil(ref TempValue);
				FXAdESProcessor = (TElXAdESProcessor)TempValue;
			}
			FOwnXAdESProcessor = true;
			TElXAdESSigner XAdESSigner = new TElXAdESSigner(null);
			FXAdESProcessor = XAdESSigner;
			XAdESSigner.XAdESVersion = 3;
			XAdESSigner.IgnoreTimestampFailure = false;
			XAdESSigner.SignedPropertiesReferenceDigestMethod = FDigestMethod;
			XAdESSigner.SigningCertificatesDigestMethod = FDigestMethod;
			// The signing certificate goes into a storage owned by the XAdES signer; with null, no
			// signing certificates are set.
			if (SigningCertificate != null)
			{
				XAdESSigner.SigningCertificates = new TElMemoryCertStorage(null);
				XAdESSigner.OwnSigningCertificates = true;
				XAdESSigner.SigningCertificates.Add(SigningCertificate, false);
			}
			XAdESSigner.SigningTime = SBUtils.__Global.UTCNow();
			XAdESSigner.Generate(XAdESForm);
		}

		public void GenerateXAdES(short XAdESForm, TElX509Certificate SigningCertificate, TElCustomTSPClient TSPClient)
		{
			// The time-stamp client is attached after the properties are generated and stays on
			// the processor that InternalSign hands to the signer.
			GenerateXAdES(XAdESForm, SigningCertificate);
			(FXAdESProcessor as TElXAdESSigner).TSPClient = TSPClient;
		}

		/// <summary>
		/// Each InitiateAsyncSign overload runs the matching Sign in async mode and returns the
		/// pending state. Pars is cleared and the async mode flag is turned off afterwards.
		/// </summary>
		public TElDCAsyncState InitiateAsyncSign()
		{
			TElDCAsyncState Result;
			// BeginAsyncOperation must come before Sign so that InternalSign takes the async
			// branch. If Sign throws, the finally still ends async mode and the exception
			// propagates instead of a state.
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				// Sign accepts this null certificate only because async mode is already on.
				Sign((TElX509Certificate)null);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(Certificate);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars)
		{
			TElDCAsyncState Result;
			// Overloads taking Pars forward them through FAsyncPars to the signer's
			// InitiateAsyncSign; the others pass null there.
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(Certificate);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
			try
			{
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			// AdditionalData is stored by BeginAsyncOperation and reaches the signer's
			// InitiateAsyncSign together with the pending request; overloads without it use an
			// empty array.
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElX509Certificate Certificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(Certificate);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage CertStorage, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(null, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign((TElX509Certificate)null);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}
		
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(Certificate);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(CertStorage);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElXMLKeyInfoData KeyData, short SignatureMethod, Boolean IncludeKey, byte[] AdditionalData)
		{
			TElDCAsyncState Result;
			// Pars, key data and extra data all reach InternalSign through the async fields set
			// just above.
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(KeyData, SignatureMethod, IncludeKey);
			}
			finally
			{
				TElDCAsyncState TempState;
				TempState = EndAsyncOperation();
				Result = TempState;
			}
			return Result;
		}

		public override void CompleteAsyncSign(TElDCAsyncState State)
		{
			TElX509Certificate Cert;
			// The certificate is taken from the completed state and always embedded; it is freed
			// once completion finishes or fails.
			Cert = __Global.ExtractCertificateFromAsyncState(State);
			try
			{
				CompleteAsyncSign(State, Cert, true);
			}
			finally
			{
				Object TempCert=Cert;
				SBUtils.__Global.FreeAndNil(ref TempCert);
				Cert = (TElX509Certificate)TempCert;
			}
		}

		public void CompleteAsyncSign(TElDCAsyncState State, TElX509Certificate Certificate, Boolean EmbedCertificate)
		{
			Object TempSigner;
			// Requires the signature document that InternalSign created or that was loaded
			// earlier.
			if (FXMLDocument == null)
				throw new EElOfficeSecurityError(733510, "Cannot complete async sign (no signature)");
			TElXMLSigner Signer = new TElXMLSigner(null);
			try
			{
				Signer.CryptoProviderManager = CryptoProviderManager;
				// The signing XAdES processor used when signing started is attached again.
				if (FXAdESProcessor is TElXAdESSigner)
					Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
				// When embedding, key info carries the certificate with its key value; otherwise
				// no key data is set on the signer.
				if (Certificate != null && EmbedCertificate)
				{
					TElXMLKeyInfoX509Data KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
					try
					{
						KeyData.Certificate = Certificate;
						KeyData.IncludeDataParams = 8;
						KeyData.IncludeKeyValue = true;
						Signer.KeyData = KeyData;
						Signer.IncludeKey = true;
						Signer.CompleteAsyncSign(FXMLDocument, State);
					}
					finally
					{
						Object TempKeyData=KeyData;
						SBUtils.__Global.FreeAndNil(ref TempKeyData);
						KeyData = (TElXMLKeyInfoX509Data)TempKeyData;
					}
				}
				else
					Signer.CompleteAsyncSign(FXMLDocument, State);
				// The completed document is written over the pending one, then reloaded so that
				// the verifier, certificates and signature time match the final signature.
				UpdateSignature();
				ReloadSignature();
			}
			finally
			{
				TempSigner = Signer;
				SBUtils.__Global.FreeAndNil(ref TempSigner);
				Signer = (TElXMLSigner)TempSigner;
			}
		}

		public void UpdateSignature()
		{
			// Requires an attached, calculated signature, and the stream at FSignaturePath must
			// already exist.
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			if (!IsCalculated)
				throw new EElOfficeSecurityError(733475, "Cannot validate (signature is not calculated)");
			Stream Stream = FPackage.GetStream(FSignaturePath, false);
			try
			{
				// Writes from the start and then truncates to the new length, so a shorter
				// document leaves no stale tail: 10,000 bytes overwritten by 9,800 leave a
				// 9,800-byte stream.
				Stream.Position = 0;
				FXMLDocument.SaveToStream(Stream);
				Stream.SetLength(Stream.Position);
			}
			finally
			{
				FPackage.CloseStream(Stream);
			}
		}

		public int AddSignedEntry(TElOpenOfficeSignedEntry Entry)
		{
			int Result;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733491, "Cannot modify signed entries (signature already calculated)");
			if (Entry == null)
				throw new EElOfficeSecurityError(733486, "No signed entry available");
			// Paths are compared with ComparePartURI, so the same part cannot be signed twice;
			// returns the new index.
			if (GetSignedEntryByPath(Entry.Path) != null)
				throw new EElOfficeSecurityError(733494, "Signed entry already exists");
			int TempResult=FSignedEntries.Add(Entry);
			Result = TempResult;
			return Result;
		}

		public int AddSignedEntry(String Path)
		{
			int Result;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733491, "Cannot modify signed entries (signature already calculated)");
			if (GetSignedEntryByPath(Path) != null)
				throw new EElOfficeSecurityError(733494, "Signed entry already exists");
			// The new entry takes the handler's current digest method; later DigestMethod changes
			// do not reach it.
			TElOpenOfficeSignedEntry Entry = new TElOpenOfficeSignedEntry(this, Path);
			Entry.FDigestMethod = FDigestMethod;
			int TempResult=FSignedEntries.Add(Entry);
			Result = TempResult;
			return Result;
		}

		public void InsertSignedEntry(int Index, TElOpenOfficeSignedEntry Entry)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733491, "Cannot modify signed entries (signature already calculated)");
			if (Entry == null)
				throw new EElOfficeSecurityError(733486, "No signed entry available");
			if (GetSignedEntryByPath(Entry.Path) != null)
				throw new EElOfficeSecurityError(733494, "Signed entry already exists");
			// Index follows ArrayList.Insert rules: 0 to SignedEntryCount, otherwise
			// ArgumentOutOfRangeException.
			FSignedEntries.Insert(Index, Entry);
		}

		public void DeleteSignedEntry(int Index)
		{
			if (IsCalculated)
				throw new EElOfficeSecurityError(733491, "Cannot modify signed entries (signature already calculated)");
			(FSignedEntries[Index] as TElOpenOfficeSignedEntry).Free();
			// The entry was freed just above, so any reference to it held elsewhere is no longer
			// usable. An out-of-range index throws from the list indexer before anything is freed.
			FSignedEntries.RemoveAt(Index);
		}

		public TElOpenOfficeSignedEntry GetSignedEntryByPath(String Path)
		{
			TElOpenOfficeSignedEntry Result;
			int i;
			// Linear search returning the first entry whose path matches, or null when none does.
			Result = null;
			int stop = FSignedEntries.Count - 1;
			for (i = 0;i <= stop; i++)
			{
				if (SBOfficeXMLCore.__Global.ComparePartURI((FSignedEntries[i] as TElOpenOfficeSignedEntry).Path, Path) == 0)
				{
					Result = FSignedEntries[i] as TElOpenOfficeSignedEntry;
					break;
				}
			}
			return Result;
		}

		public void AddDocument()
		{
			String MfEntryPath=null;
			if (IsCalculated)
				throw new EElOfficeSecurityError(733491, "Cannot modify signed entries (signature already calculated)");
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// The manifest and mimetype parts are added first as absolute paths. Then every
			// manifest file entry follows, except the root, directories, those two parts and
			// earlier signature files named META-INF/documentsignatures*. A manifest or mimetype
			// entry already present makes AddSignedEntry throw.
			AddSignedEntry("/META-INF/manifest.xml");
			AddSignedEntry("/mimetype");
			int i;
			int stop = FPackage.Manifest.Count - 1;
			for (i = 0;i <= stop; i++)
			{
				MfEntryPath = FPackage.Manifest[i].FullPath;
				// Manifest paths are relative IRIs, so each is converted to URI form and resolved
				// against the root before it is added.
				if (!(MfEntryPath == "/") && !(MfEntryPath == "mimetype") && !(MfEntryPath == "META-INF/manifest.xml") && !SBStrUtils.__Global.StringStartsWith(MfEntryPath, "META-INF/documentsignatures") && (MfEntryPath == null ? 0 : MfEntryPath.Length) > 0 && !(MfEntryPath[MfEntryPath.Length - 1] == '/'))
					AddSignedEntry(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(MfEntryPath)));
			}
			SBUtils.__Global.ReleaseString(ref MfEntryPath);
		}

		public Boolean IsDocumentSigned()
		{
			Boolean Result=false;
			String Path=null;
			String EntryPath=null;
			int i;
			if (FPackage == null)
				throw new EElOfficeSecurityError(733205, "The signature handler is not attached to a document");
			// True only when three checks pass: every manifest file other than the root and
			// directories has a signed entry, the manifest and mimetype parts are signed, and
			// every other signed entry still exists in the manifest. An empty manifest passes the
			// first check.
			try
			{
				int stop = FPackage.Manifest.Count - 1;
				for (i = 0;i <= stop; i++)
				{
					Path = FPackage.Manifest[i].FullPath;
					if (Path != "/" && (Path == null ? 0 : Path.Length) > 0 && !(Path[Path.Length - 1] == '/') && !(GetSignedEntryByPath(SBOfficeXMLCore.__Global.ResolveRelativePartURI("/", SBOfficeXMLCore.__Global.ConvertPartIRIToURI(Path))) != null))
						return false;
				}
				if (GetSignedEntryByPath("/META-INF/manifest.xml") == null || GetSignedEntryByPath("/mimetype") == null)
					return false;
				int stop1 = FSignedEntries.Count - 1;
				for (i = 0;i <= stop1; i++)
				{
					// Entry paths are converted back to IRI form to look them up in the manifest.
					EntryPath = this[i].Path;
					if (!(EntryPath == "/META-INF/manifest.xml") && !(EntryPath == "/mimetype") && !(FPackage.Manifest.GetFileEntryByFullPath(SBOfficeXMLCore.__Global.ConvertPartURIToIRI(EntryPath)) != null))
						return false;
				}
				Result = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref EntryPath);
				SBUtils.__Global.ReleaseString(ref Path);
			}
			return Result;
		}

		/// <summary>
		/// Setting goes through SetDigestMethod and fails once the signature is calculated.
		/// </summary>
		public short DigestMethod
		{
			get
			{
				return FDigestMethod;
			}
			set
			{
				SetDigestMethod(value);
			}
		}

		public int SignedEntryCount
		{
			get
			{
				return GetSignedEntryCount();
			}
		}

		[IndexerName("SignedEntries")]
		public TElOpenOfficeSignedEntry this[int Index]
		{
			get
			{
				return GetSignedEntry(Index);
			}
		}

		/// <summary>
		/// Filled from the loaded signature's key info and cleared by Reset; owned by the handler.
		/// </summary>
		public TElCustomCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}

		/// <summary>
		/// Set by a Validate overload to the certificate that produced a result other than
		/// CRLError; otherwise null.
		/// </summary>
		public TElX509Certificate SignerCertificate
		{
			get
			{
				return FSignerCertificate;
			}
		}

		/// <summary>
		/// Extra certificates the parameterless Validate tries after the embedded ones; Reset does
		/// not clear this property.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}

		/// <summary>
		/// Set by Validate(KeyData), or by the parameterless Validate when a non-X.509 key info
		/// item was used.
		/// </summary>
		public TElXMLKeyInfoData SignerKeyData
		{
			get
			{
				return FSignerKeyData;
			}
		}

		/// <summary>
		/// Editable before signing; InternalSign replaces an empty value with the current UTC time.
		/// </summary>
		public TElOfficeXMLDCDate SignatureTime
		{
			get
			{
				return FSignatureTime;
			}
		}

		/// <summary>
		/// Used as the Signature element's id and as the target of the signature-time property.
		/// Setting it involves no checks, and Reset keeps it.
		/// </summary>
		public String SignatureId
		{
			get
			{
				return FSignatureId;
			}
			set
			{
				FSignatureId = value;
			}
		}

		/// <summary>
		/// Set through SetXAdESProcessor, which frees the previous processor only if it is owned.
		/// </summary>
		public TElXAdESProcessor XAdESProcessor
		{
			get
			{
				return FXAdESProcessor;
			}
			set
			{
				SetXAdESProcessor(value);
			}
		}

		/// <summary>
		/// Decides whether the handler frees the processor; setting it does not touch the processor
		/// itself.
		/// </summary>
		public Boolean OwnXAdESProcessor
		{
			get
			{
				return FOwnXAdESProcessor;
			}
			set
			{
				FOwnXAdESProcessor = value;
			}
		}
		
		/// <summary>
		/// Handlers are combined, so several may subscribe; they run from DoPrepareSignature,
		/// DoBeforeSign and DoAfterSign.
		/// </summary>
		public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature {  add {FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent)Delegate.Combine(FOnPrepareSignature, value);} remove { FOnPrepareSignature = (TSBOfficeXMLPrepareSignatureEvent)Delegate.Remove(FOnPrepareSignature, value);} }
		public event TSBOfficeXMLBeforeSignEvent OnBeforeSign {  add {FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value);} remove { FOnBeforeSign = (TSBOfficeXMLBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value);} }
		public event TSBOfficeXMLAfterSignEvent OnAfterSign {  add {FOnAfterSign = (TSBOfficeXMLAfterSignEvent)Delegate.Combine(FOnAfterSign, value);} remove { FOnAfterSign = (TSBOfficeXMLAfterSignEvent)Delegate.Remove(FOnAfterSign, value);} }
		
		/// <summary>
		/// Returns the shared metaclass describing this handler type.
		/// </summary>
		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		
		new public class MetaClass : TElOpenOfficeCustomSignatureHandler.MetaClass
		{
			public static readonly MetaClass Instance;
			
			protected  MetaClass() : base() {}
			static MetaClass()
			{
				Instance = new MetaClass();
			}
			public override Type ActualType()
			{
				return typeof(TElOpenOfficeSignatureHandler);
			}
			public override Object @new(TSBComponentBase Owner)
			{
				return new TElOpenOfficeSignatureHandler(Owner);
			}
			
			public override Object @new()
			{
				return new TElOpenOfficeSignatureHandler();
			}
		}
	}
}
