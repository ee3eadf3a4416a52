/*
 * Reads the XAdES qualifying properties of an XML signature, finds the signing certificates,
 * checks the timestamps and certificate chains, and can add new timestamps and validation data.
 * Load copies the signature parts into inherited fields, works out the version, form and
 * included-feature mask, matches certificates against the CertID lists, and builds six lists of
 * timestamp infos, one per timestamp kind. CheckTimestamp maps one info back to its XML timestamp
 * element and rehashes the covered data. InternalValidateTimestamps and Validate combine those
 * checks with chain validation into one validity value plus a bit mask of reasons. ClearTSPInfos
 * must run before any reload or teardown, because it frees every info object the lists hold.
 */
using System;

using SBBaseClasses;
using SBCustomCertStorage;
using SBLists;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBXMLAdES;
using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBXMLSig;

namespace SBXMLAdESIntf
{
	
	/// <summary>
	/// This component allows verification of XML digital signatures with XAdES signature extensions.
	/// </summary>
	/// <remarks><para>The component loads the qualifying properties of a signature,
	/// collects the signing certificates, validates the included timestamps and the
	/// certificate chains, and can add further timestamps and validation data to the signature.
	/// </para>
	/// </remarks>
	public class TElXAdESVerifier : TElXAdESProcessor
	{
		// timestamp kinds reported to the timestamp validation events
		private const int ValidationTimestampIndividualDataObjects = 1;
		/// <summary>
		/// These kinds are passed as the TimestampType argument to the OnTimestampValidationStart
		/// and OnTimestampValidationResult handlers, so code handling those events sees these
		/// numbers.
		/// </summary>
		private const int ValidationTimestampAllDataObjects = 2;
		private const int ValidationTimestampSignature = 3;
		private const int ValidationTimestampRefsOnly = 4;
		private const int ValidationTimestampSigAndRefs = 5;
		private const int ValidationTimestampArchive = 6;

		// timestamp kinds of the qualifying properties
		private const int TimestampSignature = 1;
		private const int TimestampRefsOnly = 2;
		private const int TimestampSigAndRefs = 3;
		private const int TimestampArchive = 7;
		private const int TimestampAllDataObjects = 8;
		private const int TimestampIndividualDataObjects = 16;
		/// <summary>
		/// In binary 39 is 32 + 7, so it keeps every bit of TimestampArchive; this is why the test
		/// (kind &amp; TimestampArchive) == TimestampArchive in CheckTimestamp is true for both
		/// archive kinds. Of the other kinds, 1, 2, 3 and 65 give 1, 2, 3 and 1, while 8, 16 and 64
		/// give 0.
		/// </summary>
		private const int TimestampArchiveV141 = 39;
		/// <summary>
		/// The V2 kinds are used only when a timestamp is added and when CheckTimestamp finds its
		/// target in a V2 element list. Otherwise their infos share the RefsOnly and SigAndRefs
		/// lists with the older kinds.
		/// </summary>
		private const int TimestampRefsOnlyV2 = 64;
		private const int TimestampSigAndRefsV2 = 65;
		
		/// <summary>
		/// Set only by Load(TElXMLProcessor). Validate returns invalid with reason 2 unless this
		/// holds a TElXMLVerifier, and LoadPKICache takes that verifier's signer certificate from
		/// here.
		/// </summary>
		protected internal TElXMLProcessor FVerifier;

		/// <summary>
		/// Certificates supplied by the caller. Load adds to SigningCertificates the ones that
		/// match a CertID entry, so this must be set before Load is called.
		/// </summary>
		protected internal TElCustomCertStorage FCertStorage;

		/// <summary>
		/// Taken as they stand from the signed signature properties during Load. Destroy only drops
		/// these references, it does not free them.
		/// </summary>
		protected internal TElXMLCertIDList FCertIDs;

		protected internal TElXMLCertIDListV2 FCertIDV2s;

		/// <summary>
		/// Points to one element of FSignatureTSPInfos and does not hold a separate object, so
		/// ClearTSPInfos sets it to null and does not free it.
		/// </summary>
		protected internal TElClientTSPInfo FTSPInfo;
		
		/// <summary>
		/// Each of the six lists below holds TElClientTSPInfo objects for one timestamp kind. The
		/// objects are freed only in ClearTSPInfos. An element's position in its list is the index
		/// that CheckTimestamp maps back to an XML timestamp element.
		/// </summary>
		protected internal ArrayList FIndividualDataObjectsTSPInfos;
		
		protected internal ArrayList FAllDataObjectsTSPInfos;
		
		protected internal ArrayList FSignatureTSPInfos;
		
		protected internal ArrayList FRefsOnlyTSPInfos;
		
		protected internal ArrayList FSigAndRefsTSPInfos;
		
		protected internal ArrayList FArchiveTSPInfos;

		/// <summary>
		/// Earliest time among the timestamps that pass validation in the signature, SigAndRefs and
		/// archive lists. It is set only by InternalValidateTimestamps and goes back to MinValue
		/// only in ClearTSPInfos.
		/// </summary>
		protected internal DateTime FCertifiedSigningTime;

		/// <summary>
		/// Latest time among the archive timestamps that pass validation.
		/// InternalValidateTimestamps updates it and ClearTSPInfos resets it.
		/// </summary>
		protected internal DateTime FLastArchivalTime;

		protected internal TSBXAdESTimestampValidationStartEvent FOnTimestampValidationStart;

		protected internal TSBXAdESTimestampValidationResultEvent FOnTimestampValidationResult;

		/// <summary>
		/// Frees every timestamp info in all six lists and empties them, and resets both derived
		/// times. Load, ReloadUnsignedSignatureProperties and Destroy call it before the lists are
		/// refilled or released.
		/// </summary>
		protected internal void ClearTSPInfos()
		{
			// Dropped first because it refers to an element of FSignatureTSPInfos that the loop
			// below frees.
			FTSPInfo = null;

			// Each slot is set to null right after its object is freed, so no freed object stays
			// reachable through a list before Clear runs.
			for (int i = 0; i <= FIndividualDataObjectsTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FIndividualDataObjectsTSPInfos[i]).Free();
				FIndividualDataObjectsTSPInfos[i] = null;
			}

			FIndividualDataObjectsTSPInfos.Clear();

			for (int i = 0; i <= FAllDataObjectsTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FAllDataObjectsTSPInfos[i]).Free();
				FAllDataObjectsTSPInfos[i] = null;
			}

			FAllDataObjectsTSPInfos.Clear();

			for (int i = 0; i <= FSignatureTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FSignatureTSPInfos[i]).Free();
				FSignatureTSPInfos[i] = null;
			}

			FSignatureTSPInfos.Clear();

			for (int i = 0; i <= FRefsOnlyTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FRefsOnlyTSPInfos[i]).Free();
				FRefsOnlyTSPInfos[i] = null;
			}

			FRefsOnlyTSPInfos.Clear();

			for (int i = 0; i <= FSigAndRefsTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FSigAndRefsTSPInfos[i]).Free();
				FSigAndRefsTSPInfos[i] = null;
			}

			FSigAndRefsTSPInfos.Clear();

			for (int i = 0; i <= FArchiveTSPInfos.Count - 1; i++)
			{
				((TElClientTSPInfo) FArchiveTSPInfos[i]).Free();
				FArchiveTSPInfos[i] = null;
			}

			FArchiveTSPInfos.Clear();

			// Reset here because InternalValidateTimestamps only lowers or raises these values, so
			// values from a previous signature would carry over.
			FCertifiedSigningTime = DateTime.MinValue;
			FLastArchivalTime = DateTime.MinValue;
		}

		/// <summary>
		/// Copies the parts of one signature into the shared fields and derives the state that the
		/// rest of the class reads. It returns early when the qualifying properties are null or
		/// empty. In that case the signing certificates have been cleared, but version, form and
		/// the other fields below keep whatever values they had before.
		/// </summary>
		protected internal void Load(TElXMLQualifyingProperties QProp, TElXMLQualifyingPropertiesReferenceList
			QPropRefList, SBXMLCore.TElXMLDOMElement SignedInfo, SBXMLCore.TElXMLDOMElement SignatureValue,
			SBXMLSec.TElXMLKeyInfo KeyInfo, SBXMLSec.TElXMLReferenceList AReferences, object AObjects)
		{
			// Clearing both caches first means nothing left from a previously loaded signature can
			// be mixed into this one.
			ClearTSPInfos();
			ClearPKICache();

			FQualifyingProperties = QProp;
			// The qualifying properties belong to the signature object, so this component is
			// marked as not owning them.
			FOwnQualifyingProperties = false;
			FQualifyingPropertiesReferences = QPropRefList;
			FSignedInfoElement = SignedInfo;
			FSignatureValueElement = SignatureValue;
			FKeyInfo = KeyInfo;
			FReferences = AReferences;
			FObjects = AObjects;

			FSigningCertificates.Clear();
			FSigningCertificates.CryptoProviderManager = FCryptoProviderManager;

			if ((FQualifyingProperties == null) || FQualifyingProperties.IsEmpty())
				return;

			FXAdESVersion = FQualifyingProperties.XAdESVersion;

			var usp = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			// A version 3 signature that contains any element known only to the newer schema is
			// treated as version 4. Example: version 3 with one ArchiveTimestampsV141 entry gives
			// FXAdESVersion = 4. The same rule applies when only RefsOnlyTimestampsV2 or
			// SigAndRefsTimestampsV2 entries, or only timestamp validation data, are present.
			if ((FXAdESVersion == 3) && (((usp.TimeStampValidationDataList.Count > 0)
					|| (usp.RefsOnlyTimestampsV2.Count > 0)
					|| (usp.SigAndRefsTimestampsV2.Count > 0))
				|| (usp.ArchiveTimestampsV141.Count > 0)))
			{
				FXAdESVersion = 4;
			}

			TElXMLSignedSignatureProperties ssp = FQualifyingProperties.SignedProperties.SignedSignatureProperties;
			FProductionPlace = ssp.SignatureProductionPlace;
			FProductionPlaceV2 = ssp.SignatureProductionPlaceV2;
			FSignerRole = ssp.SignerRole;
			FSignerRoleV2 = ssp.SignerRoleV2;

			// With no unsigned signature properties, the form comes only from the version: 1 for
			// version 1 and 3 for any other version. Otherwise the form read from the unsigned
			// properties is used.
			if (FQualifyingProperties.UnsignedProperties.IsEmpty() ||
				FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.IsEmpty())
			{
				if (FQualifyingProperties.XAdESVersion == 1)
					FXAdESForm = 1;
				else
					FXAdESForm = 3;
			}
			else
			{
				FXAdESForm = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.XAdESForm;
			}

			// When any V2 signed property is present (signing certificate, production place or
			// signer role), the form is converted with XAdESFormToExtendedForm. An extended form
			// of 15 is lowered to 14 when there is neither a SigAndRefs V2 timestamp nor a
			// RefsOnly V2 timestamp.
			if (!ssp.IsEmpty() &&
				((!ssp.SigningCertificateV2.IsEmpty()) || (!FProductionPlaceV2.IsEmpty())
				|| (!FSignerRoleV2.IsEmpty())))
			{
				FXAdESForm = SBXMLAdES.__Global.XAdESFormToExtendedForm(FXAdESForm);
				
				if ((FXAdESForm == 15)
					&& (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2.Count == 0)
					&& (FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2.Count == 0))
				{
					FXAdESForm = 14;
				}
			}

			// Without a signature policy identifier, form 3 becomes 2 and form 10 becomes 9.
			// Example: a version 3 signature with no unsigned properties, no V2 properties and no
			// policy goes 3 then 2.
			if (FXAdESForm == 3 && ssp.SignaturePolicyIdentifier.IsEmpty())
				FXAdESForm = 2;
			
			if (FXAdESForm == 10 && ssp.SignaturePolicyIdentifier.IsEmpty())
				FXAdESForm = 9;

			// Bit mask of the optional properties found: 1 is the signer role, 2 the production
			// place, 4 the V2 signer role and 8 the V2 production place. Example: a signer role
			// plus a V2 production place gives 1 + 8 = 9.
			FIncluded = 0;
			if (FSignerRole != null)
				FIncluded++;
			if (FSignerRoleV2 != null)
				FIncluded += 0x4;
			if (FProductionPlace != null)
				FIncluded += 0x2;
			if (FProductionPlaceV2 != null)
				FIncluded += 0x8;
			
			// An implied policy gives a null PolicyId, the same as a signature that has no
			// explicit policy id.
			if (ssp.SignaturePolicyIdentifier.SignaturePolicyImplied)
				FPolicyId = null;
			else
				FPolicyId = ssp.SignaturePolicyIdentifier.SignaturePolicyId;

			// If reading the signed time throws, DefaultExceptionHandler decides whether the
			// exception is rethrown. Otherwise SigningTime becomes MinValue and loading goes on.
			try
			{
				FSigningTime = ssp.SignedTimeUTC;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
				FSigningTime = DateTime.MinValue;
			}

			FCertIDs = ssp.SigningCertificate;
			FCertIDV2s = ssp.SigningCertificateV2;

			// fill signers only with those certificates that are included into certid
			if (FCertStorage != null)
			{
				// Each stored certificate is tested against both CertID lists. The IsPresent
				// checks stop a certificate that matches both lists from being added twice.
				for (int i = 0; i <= FCertStorage.Count - 1; i++)
				{
					if ((FCertIDs.HasCertificate(FCertStorage[i]) >= 0) && (!FSigningCertificates.IsPresent(FCertStorage[i]))) 
						FSigningCertificates.Add(FCertStorage[i], true);
					if ((FCertIDV2s.HasCertificate(FCertStorage[i]) >= 0) && (!FSigningCertificates.IsPresent(FCertStorage[i])))
						FSigningCertificates.Add(FCertStorage[i], true);
				}
			}

			// Certificates from the signature itself are searched only while fewer certificates
			// have been found than there are CertID entries. Example: 2 CertIDs and 1 certificate
			// found from storage starts the search. At this point ClearTSPInfos has emptied the
			// timestamp lists and they have not been reloaded yet, so no timestamp certificates
			// are included.
			if (FCertIDs.Count > FSigningCertificates.Count)
			{
				TElMemoryCertStorage allCerts = new TElMemoryCertStorage(null);
				try
				{
					ExtractAllCertificates(allCerts);
					for (int i = 0; i <= allCerts.Count - 1; i++)
					{
						if (FCertIDs.HasCertificate(allCerts[i]) >= 0 && !FSigningCertificates.IsPresent(allCerts[i]))
							FSigningCertificates.Add(allCerts[i], true);
					}
				}
				finally
				{
					object certs = allCerts;
					SBUtils.__Global.FreeAndNil(ref certs);
				}
			}

			// Same search for the V2 CertID list. The count is compared against the certificates
			// found so far for both lists together.
			if (FCertIDV2s.Count > FSigningCertificates.Count)
			{
				TElMemoryCertStorage allCerts = new TElMemoryCertStorage(null);
				try
				{
					ExtractAllCertificates(allCerts);
					for (int i = 0; i <= allCerts.Count - 1; i++)
					{
						if (FCertIDV2s.HasCertificate(allCerts[i]) >= 0 && !FSigningCertificates.IsPresent(allCerts[i]))
							FSigningCertificates.Add(allCerts[i], true);
					}
				}
				finally
				{
					object certs = allCerts;
					SBUtils.__Global.FreeAndNil(ref certs);
				}
			}

			// The timestamp lists are filled only now, after the signing certificates are settled.
			LoadUnsignedSignatureProperties();
			
			// If the PKI cache is marked loaded at this point, it is cleared so that LoadPKICache
			// rebuilds it later from the loaded state.
			if (FCacheLoaded)
				ClearPKICache();
		}

		/// <summary>
		/// Accepts only a TElXMLVerifier (anything else raises error 726295) and keeps it for
		/// LoadPKICache and Validate. It then loads from the verifier's parsed signature and
		/// references.
		/// </summary>
		public void Load(SBXMLSec.TElXMLProcessor Verifier)
		{
			if (!(Verifier is SBXMLSig.TElXMLVerifier))
				throw new EElXMLAdESError(726295, "Verifier processor expected");

			FVerifier = Verifier;
			var ver = Verifier as SBXMLSig.TElXMLVerifier;
			TElXMLSignature signature = ver.Signature;
			Load(signature.QualifyingProperties, signature.QualifyingPropertiesReferences,
				signature.SignedInfo.XMLElement, signature.SignatureValue.XMLElement,
				signature.KeyInfo, ver.References, signature.Objects);
		}

		/// <summary>
		/// Builds the cache once, because FCacheLoaded stops repeat calls. After the base cache is
		/// built, it adds the verifier's signer certificate if that certificate is not already
		/// cached.
		/// </summary>
		protected internal override void LoadPKICache()
		{
			if (FCacheLoaded)
				return;

			base.LoadPKICache();
			
			if ((FVerifier != null) && FVerifier is SBXMLSig.TElXMLVerifier
				&& ((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate != null)
				&& !FCachedCertificates.Contains((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate))
			{
				FCachedCertificates.Add((FVerifier as SBXMLSig.TElXMLVerifier).SignerCertificate, true);
			}
		}

		/// <summary>
		/// Called after the unsigned properties change. The base work runs first, then the cache
		/// and timestamp infos are dropped and rebuilt, so the infos match the current XML.
		/// </summary>
		protected internal override void ReloadUnsignedSignatureProperties()
		{
			base.ReloadUnsignedSignatureProperties();

			ClearPKICache();
			ClearTSPInfos();
			LoadUnsignedSignatureProperties();
		}
		
		/// <summary>
		/// Fills the six timestamp info lists from the qualifying properties, then picks the
		/// signature timestamp that covers this signature for the Timestamp property.
		/// FSignatureValueElement and FQualifyingProperties must already be set by Load.
		/// </summary>
		protected internal void LoadUnsignedSignatureProperties()
		{
			String s = null, signatureId;

			signatureId = FSignatureValueElement["Id"];
			TElXMLUnsignedSignatureProperties usp =
				FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties;
			LoadTimestampInfos(FIndividualDataObjectsTSPInfos,
				FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IndividualDataObjectsTimestamps);
			LoadTimestampInfos(FAllDataObjectsTSPInfos,
				FQualifyingProperties.SignedProperties.SignedDataObjectProperties.AllDataObjectsTimestamps);
			// For the RefsOnly, SigAndRefs and archive kinds, the older elements are loaded before
			// the newer ones into the same list. CheckTimestamp depends on this order: when an
			// index runs past the infos of the older list, it continues counting in the V2 list.
			LoadTimestampInfos(FSignatureTSPInfos, usp.SignatureTimestamps);
			LoadTimestampInfos(FRefsOnlyTSPInfos, usp.RefsOnlyTimestamps);
			LoadTimestampInfos(FRefsOnlyTSPInfos, usp.RefsOnlyTimestampsV2);
			LoadTimestampInfos(FSigAndRefsTSPInfos, usp.SigAndRefsTimestamps);
			LoadTimestampInfos(FSigAndRefsTSPInfos, usp.SigAndRefsTimestampsV2);
			LoadTimestampInfos(FArchiveTSPInfos, usp.ArchiveTimestamps);
			LoadTimestampInfos(FArchiveTSPInfos, usp.ArchiveTimestampsV141);

			TElXMLCustomTimestampList sigTimestamps =
				FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps;
			int index = -1;

			// How the covering timestamp is found depends on the version. Versions 1 and 2 take
			// the first timestamp that has a local URI naming the SignatureValue Id, read from
			// HashDataInfos in version 1 and Includes in version 2. Versions 3 and 4 set the index
			// to 0 when any timestamp has no Includes.
			switch (FXAdESVersion)
			{
				case 1:
					for (int i = 0; i <= sigTimestamps.Count - 1; i++)
					{
						for (int j = 0; j <= ((TElXMLTimestamp) sigTimestamps[i]).HashDataInfos.Count - 1; j++)
						{
							if (SBXMLUtils.__Global.ExtractIdFromLocalURI(((TElXMLTimestamp) sigTimestamps[i]).HashDataInfos[j].URI,
									out s) && (s == signatureId))
							{
								index = i;
								break;
							}
						}

						if (index >= 0)
							break;
					}
					break;

				case 2:
					for (int i = 0; i <= sigTimestamps.Count - 1; i++)
					{
						for (int j = 0;
							j <= ((TElXMLTimestamp_v1_2_2) sigTimestamps[i]).Includes.Count - 1;
							j++)
						{
							if (SBXMLUtils.__Global.ExtractIdFromLocalURI(((TElXMLTimestamp_v1_2_2) sigTimestamps[i]).Includes[j].URI,
									out s) && (s == signatureId))
							{
								index = i;
								break;
							}
						}

						if (index >= 0)
							break;
					}
					break;
				
				case 3:
				case 4:
					for (int i = 0; i <= sigTimestamps.Count - 1; i++)
					{
						if (((TElXMLGenericTimestamp) sigTimestamps[i]).Includes.Count == 0)
							index = 0;
					}
					break;
			}

			// FTSPInfo is left null when no timestamp matched, or when the list holds fewer infos
			// than the index found.
			if ((index >= 0) && (FSignatureTSPInfos.Count > index))
				FTSPInfo = FSignatureTSPInfos[index] as TElClientTSPInfo;

			SBUtils.__Global.ReleaseString(ref signatureId);
			SBUtils.__Global.ReleaseString(ref s);
		}

		/// <summary>
		/// Runs InspectTimestampArray over all six lists in a fixed order and returns the combined
		/// validity. Each kind has its own pair of invalid and incomplete reason bits. Example: an
		/// invalid individual data objects timestamp adds 0x10000, and an incomplete signature
		/// timestamp chain adds 0x200000.
		/// </summary>
		protected internal TSBXAdESValidity InternalValidateTimestamps(ref int Reasons)
		{
			TSBXAdESValidity result = TSBXAdESValidity.xsvValid;

			DateTime firstTime = DateTime.MinValue, lastTime = DateTime.MinValue;
			
			DateTime VM;
			
			// A ValidationMoment left at MinValue means the current UTC time is used. Timestamps
			// later than this moment are skipped.
			if (!SBUtils.__Global.DateTimeEquals(FValidationMoment, DateTime.MinValue))
				VM = FValidationMoment;
			else
				VM = SBUtils.__Global.UTCNow();

			// The firstTime and lastTime locals are scratch values for the kinds whose times are
			// not kept. Signature, SigAndRefs and archive timestamps lower FCertifiedSigningTime,
			// and only archive timestamps raise FLastArchivalTime.
			InspectTimestampArray(ref Reasons, FIndividualDataObjectsTSPInfos, ValidationTimestampIndividualDataObjects,
				ref result, ref firstTime, ref lastTime, 0x10000, 0x20000, VM);

			InspectTimestampArray(ref Reasons, FAllDataObjectsTSPInfos, ValidationTimestampAllDataObjects,
				ref result, ref firstTime, ref lastTime, 0x40000, 0x80000, VM);

			InspectTimestampArray(ref Reasons, FSignatureTSPInfos, ValidationTimestampSignature,
				ref result, ref FCertifiedSigningTime, ref lastTime, 0x100000, 0x200000, VM);

			InspectTimestampArray(ref Reasons, FRefsOnlyTSPInfos, ValidationTimestampRefsOnly,
				ref result, ref firstTime, ref lastTime, 0x400000, 0x800000, VM);

			InspectTimestampArray(ref Reasons, FSigAndRefsTSPInfos, ValidationTimestampSigAndRefs,
				ref result, ref FCertifiedSigningTime, ref lastTime, 0x1000000, 0x2000000, VM);

			InspectTimestampArray(ref Reasons, FArchiveTSPInfos, ValidationTimestampArchive,
				ref result, ref FCertifiedSigningTime, ref FLastArchivalTime, 0x4000000, 0x8000000, VM);

			return result;
		}

		/// <summary>
		/// Checks each info in one list and folds the outcome into Validity and Reasons. Validity
		/// only gets worse: valid can become incomplete or invalid, incomplete can become invalid,
		/// and invalid stays invalid. FirstTime and LastTime are widened only by timestamps that
		/// end fully valid, not incomplete.
		/// </summary>
		private void InspectTimestampArray(ref int Reasons, ArrayList TSPInfos, int TimestampType,
			ref TSBXAdESValidity Validity, ref DateTime FirstTime, ref DateTime LastTime, int InvalidReason,
			int IncompleteReason, DateTime VM)
		{
			TElClientTSPInfo tspInfo;
			for (int i = 0; i <= TSPInfos.Count - 1; i++)
			{
				tspInfo = (TElClientTSPInfo) TSPInfos[i];

				bool allow = true;
				bool checkChain = true;
				// The start handler can skip the timestamp (allow = false) or skip chain checking.
				// A skipped timestamp is reported as failed with an unvalidated chain, but it adds
				// no reason bits and leaves Validity unchanged.
				if (FOnTimestampValidationStart != null)
					FOnTimestampValidationStart(this, tspInfo, TimestampType, ref allow, ref checkChain);

				if (!allow)
				{
					if (FOnTimestampValidationResult != null)
						FOnTimestampValidationResult(this, tspInfo, TimestampType, false,
							TSBCertificateValidity.cvChainUnvalidated, 0);

					continue;
				}

				// A null entry still reaches the start handler first. It then counts as invalid
				// and is reported with a null info.
				if (tspInfo == null)
				{
					Reasons |= InvalidReason;
					Validity = TSBXAdESValidity.xsvInvalid;

					if (FOnTimestampValidationResult != null)
						FOnTimestampValidationResult(this, tspInfo, TimestampType, false,
							TSBCertificateValidity.cvChainUnvalidated, 0);

					continue; // nothing to check
				}

				// A timestamp dated after the validation moment is skipped without any result
				// event, reason bit or time update.
				if (SBUtils.__Global.DateTimeCompare(tspInfo.Time, VM) > 0)
				{
					continue;
				}

				// A nonzero LastValidationResult from parsing or a failed rehash in CheckTimestamp
				// makes the timestamp invalid, and its chain is not checked.
				if ((tspInfo.LastValidationResult != 0) || !CheckTimestamp(tspInfo))
				{
					Reasons |= InvalidReason;
					Validity = TSBXAdESValidity.xsvInvalid;

					if (FOnTimestampValidationResult != null)
						FOnTimestampValidationResult(this, tspInfo, TimestampType, false,
							TSBCertificateValidity.cvChainUnvalidated, 0);

					continue;
				}

				TSBXAdESValidity v;
				// With chain checking turned off, the timestamp counts as valid. The last-validity
				// fields are reset so that the result event reports an unvalidated chain and not
				// values left from an earlier check.
				if (checkChain)
				{
					v = ValidateCertificate(tspInfo.GetSignerCertificate());
				}
				else
				{
					FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
					FLastCertificateValidityReason = 0;

					v = TSBXAdESValidity.xsvValid;
				}

				if (FOnTimestampValidationResult != null)
					FOnTimestampValidationResult(this, tspInfo, TimestampType, true, FLastCertificateValidity,
						FLastCertificateValidityReason);

				if (v == TSBXAdESValidity.xsvIncomplete)
				{
					Reasons |= IncompleteReason;
					if (Validity == TSBXAdESValidity.xsvValid)
						Validity = TSBXAdESValidity.xsvIncomplete;
				}
				else if (v == TSBXAdESValidity.xsvInvalid)
				{
					Reasons |= InvalidReason;
					Validity = TSBXAdESValidity.xsvInvalid;
				}
				else
				{
					// MinValue means no time has been recorded yet, so the first valid timestamp
					// always sets both bounds. Example: valid times 10:00 then 09:00 give
					// FirstTime 09:00 and LastTime 10:00.
					if (SBUtils.__Global.DateTimeEquals(FirstTime, DateTime.MinValue) ||
						(SBUtils.__Global.DateTimeCompare(FirstTime, tspInfo.Time) > 0))
						FirstTime = tspInfo.Time;
					if (SBUtils.__Global.DateTimeEquals(LastTime, DateTime.MinValue) ||
						(SBUtils.__Global.DateTimeCompare(LastTime, tspInfo.Time) < 0))
						LastTime = tspInfo.Time;
				}
			}
		}

		/// <summary>
		/// True only after Load has found non-empty qualifying properties. IsEnabled reads it.
		/// </summary>
		protected internal bool GetIsEnabled()
		{
			bool result = ((FQualifyingProperties != null) && (! FQualifyingProperties.IsEmpty()));
			return result;
		}

		/// <summary>
		/// Returns 0 before any Load, when no CertID list is set.
		/// </summary>
		protected internal int GetCertIDCount()
		{
			int result;
			if (FCertIDs != null)
				result = FCertIDs.Count;
			else
				result = 0;
			return result;
		}

		/// <summary>
		/// Any index raises error 724995 while no list is set or when the index is outside 0 to
		/// Count - 1.
		/// </summary>
		public TElXMLCertID GetCertID(int Index)
		{
			TElXMLCertID result;
			if (FCertIDs != null && !(Index < 0) && Index < FCertIDs.Count)
				result = FCertIDs[Index];
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetCertIDV2Count()
		{
			int result;
			if (FCertIDV2s != null)
				result = FCertIDV2s.Count;
			else
				result = 0;
			return result;
		}

		public TElXMLCertIDV2 GetCertIDV2(int Index)
		{
			TElXMLCertIDV2 result;
			if (FCertIDV2s != null && !(Index < 0) && Index < FCertIDV2s.Count)
				result = FCertIDV2s[Index];
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		/// <summary>
		/// Changing the storage does not rebuild SigningCertificates. Only the next Load uses the
		/// new storage.
		/// </summary>
		protected internal void SetCertStorage(TElCustomCertStorage Value)
		{
			if (FCertStorage != Value)
			{
				FCertStorage = Value;
			}
		}

		protected internal int GetIndividualDataObjectsTimestampCount()
		{
			int result = FIndividualDataObjectsTSPInfos.Count;
			return result;
		}

		/// <summary>
		/// All six timestamp getters share this check: an index outside 0 to Count - 1 raises error
		/// 724995. The returned info stays owned by this component and is freed by the next
		/// ClearTSPInfos.
		/// </summary>
		public TElClientTSPInfo GetIndividualDataObjectsTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FIndividualDataObjectsTSPInfos.Count)
				result = FIndividualDataObjectsTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetAllDataObjectsTimestampCount()
		{
			int result = FAllDataObjectsTSPInfos.Count;
			return result;
		}

		public TElClientTSPInfo GetAllDataObjectsTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FAllDataObjectsTSPInfos.Count)
				result = FAllDataObjectsTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetSignatureTimestampCount()
		{
			int result = FSignatureTSPInfos.Count;
			return result;
		}

		public TElClientTSPInfo GetSignatureTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FSignatureTSPInfos.Count)
				result = FSignatureTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetRefsOnlyTimestampCount()
		{
			int result = FRefsOnlyTSPInfos.Count;
			return result;
		}

		public TElClientTSPInfo GetRefsOnlyTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FRefsOnlyTSPInfos.Count)
				result = FRefsOnlyTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetSigAndRefsTimestampCount()
		{
			int result = FSigAndRefsTSPInfos.Count;
			return result;
		}

		public TElClientTSPInfo GetSigAndRefsTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FSigAndRefsTSPInfos.Count)
				result = FSigAndRefsTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		protected internal int GetArchiveTimestampCount()
		{
			int result = FArchiveTSPInfos.Count;
			return result;
		}

		public TElClientTSPInfo GetArchiveTimestamp(int Index)
		{
			TElClientTSPInfo result;
			if (Index >= 0 && Index < FArchiveTSPInfos.Count)
				result = FArchiveTSPInfos[Index] as TElClientTSPInfo;
			else
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			return result;
		}

		/// <summary>
		/// Creates the signing certificate storage, owned by this component, and the six empty
		/// timestamp lists. The lists must exist before Load, because ClearTSPInfos iterates them
		/// without null checks.
		/// </summary>
		public TElXAdESVerifier(Component AOwner)
		{
			FSigningCertificates = new TElMemoryCertStorage(null);
			FOwnSigningCertificates = true;

			FIndividualDataObjectsTSPInfos = new ArrayList();
			FAllDataObjectsTSPInfos = new ArrayList();
			FSignatureTSPInfos = new ArrayList();
			FRefsOnlyTSPInfos = new ArrayList();
			FSigAndRefsTSPInfos = new ArrayList();
			FArchiveTSPInfos = new ArrayList();
			FCertifiedSigningTime = DateTime.MinValue;
			FLastArchivalTime = DateTime.MinValue;
		}

		public TElXAdESVerifier() : this(null)
		{

		}

		/// <summary>
		/// These references point into the qualifying properties, so they are only dropped here.
		/// The objects this component created are released below.
		/// </summary>
		public override void Destroy()
		{
			FCertIDs = null;
			FCertIDV2s = null;
			FPolicyId = null;
			FProductionPlace = null;
			FProductionPlaceV2 = null;
			FSignerRole = null;
			FSignerRoleV2 = null;
			FQualifyingPropertiesReferences = null;

			// FreeAndNil takes a ref object, so each field goes through an object variable and is
			// then assigned back from it.
			object obj = FSigningCertificates;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSigningCertificates = obj as TElCustomCertStorage;

			// Must run before the lists are released, because it walks the lists to free each info
			// they hold.
			ClearTSPInfos();

			obj = FIndividualDataObjectsTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FIndividualDataObjectsTSPInfos = obj as ArrayList;
			obj = FAllDataObjectsTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FAllDataObjectsTSPInfos = obj as ArrayList;
			obj = FSignatureTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSignatureTSPInfos = obj as ArrayList;
			obj = FRefsOnlyTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRefsOnlyTSPInfos = obj as ArrayList;
			obj = FSigAndRefsTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FSigAndRefsTSPInfos = obj as ArrayList;
			obj = FArchiveTSPInfos;
			SBUtils.__Global.FreeAndNil(ref obj);
			FArchiveTSPInfos = obj as ArrayList;

			base.Destroy();
		}
		
		/// <summary>
		/// Needs parsed qualifying properties with an XML element to attach to. Without them it
		/// raises error 726285 before the base class does anything.
		/// </summary>
		public override void AddCounterSignature(SBXMLSec.TElXMLProcessor Signer,
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			base.AddCounterSignature(Signer, Formatter);
		}

		/// <summary>
		/// Adds a signature timestamp through the inherited AddUnsignedPropertiesTimestamp and
		/// returns its index. The RefsOnly, SigAndRefs and archive variants below follow the same
		/// pattern with their own kind.
		/// </summary>
		public override int AddSignatureTimestamp(TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampSignature, Formatter);

			return tstampIndex;
		}

		public override int AddRefsOnlyTimestamp(TElCustomTSPClient ATSPClient,
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampRefsOnly, Formatter);

			return tstampIndex;
		}

		public int AddRefsOnlyTimestampV2(TElCustomTSPClient ATSPClient)
		{
			int result = AddRefsOnlyTimestampV2(ATSPClient, null);
			return result;
		}

		/// <summary>
		/// Calls UpgradeToXAdESv141 first, which raises error 726273 unless the version is 3 or 4,
		/// so a V2 timestamp cannot be added to a version 1 or 2 signature. The upgrade runs before
		/// the qualifying properties check, so a version 3 signature is already marked as 4 even
		/// when that check then fails.
		/// </summary>
		public int AddRefsOnlyTimestampV2(TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			UpgradeToXAdESv141();

			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampRefsOnlyV2, Formatter);

			return tstampIndex;
		}

		public override int AddSigAndRefsTimestamp(TElCustomTSPClient ATSPClient,
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampSigAndRefs, Formatter);

			return tstampIndex;
		}

		/// <summary>
		/// Overload that passes a null formatter.
		/// </summary>
		public int AddSigAndRefsTimestampV2(TElCustomTSPClient ATSPClient)
		{
			int result = AddSigAndRefsTimestampV2(ATSPClient, null);
			return result;
		}

		public int AddSigAndRefsTimestampV2(TElCustomTSPClient ATSPClient, 
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			UpgradeToXAdESv141();

			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampSigAndRefsV2, Formatter);

			return tstampIndex;
		}

		public override int AddArchiveTimestamp(TElCustomTSPClient ATSPClient,
			SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampArchive, Formatter);

			return tstampIndex;
		}

		public int AddArchiveTimestampV141(TElCustomTSPClient ATSPClient)
		{
			int result = AddArchiveTimestampV141(ATSPClient, null);
			return result;
		}

		/// <summary>
		/// Uses the same upgrade-then-check order as the other V2 methods, with the V1.4.1 archive
		/// kind.
		/// </summary>
		public int AddArchiveTimestampV141(TElCustomTSPClient ATSPClient, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			UpgradeToXAdESv141();

			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null)
				throw new EElXMLAdESError(726285, "QualifyingProperties object not found (or signature is not calculated).");

			int tstampIndex = AddUnsignedPropertiesTimestamp(ATSPClient,
				TimestampArchiveV141, Formatter);

			return tstampIndex;
		}

		/// <summary>
		/// Returns incomplete without changing anything when none of certificates, CRLs or OCSP
		/// responses is requested. Otherwise it puts the infos of all six lists into one temporary
		/// list, in the same order as validation, and passes it to the inherited overload.
		/// </summary>
		public override TSBXAdESValidity AddTimestampValidationData(bool IncludeCerts, bool IncludeCRLs,
			bool IncludeOCSPResponses, bool AllowCertsDuplication, bool AllowCRLsDuplication,
			bool AllowOCSPResponsesDuplication, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			TSBXAdESValidity result = TSBXAdESValidity.xsvIncomplete;
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;

			if (!IncludeCerts && !IncludeCRLs && !IncludeOCSPResponses)
				return result;

			ArrayList tspInfos = new ArrayList();

			try
			{
				CopyTSPInfos(tspInfos, FIndividualDataObjectsTSPInfos);
				CopyTSPInfos(tspInfos, FAllDataObjectsTSPInfos);
				CopyTSPInfos(tspInfos, FSignatureTSPInfos);
				CopyTSPInfos(tspInfos, FRefsOnlyTSPInfos);
				CopyTSPInfos(tspInfos, FSigAndRefsTSPInfos);
				CopyTSPInfos(tspInfos, FArchiveTSPInfos);

				result = AddTimestampValidationData(tspInfos, "", IncludeCerts, IncludeCRLs, IncludeOCSPResponses,
					AllowCertsDuplication, AllowCRLsDuplication, AllowOCSPResponsesDuplication, Formatter);
			}
			finally
			{
				object infos = tspInfos;
				SBUtils.__Global.FreeAndNil(ref infos);
			}

			return result;
		}

		/// <summary>
		/// Checks the data covered by the timestamp described by the given TElClientTSPInfo object.
		/// </summary>
		public bool CheckTimestamp(TElClientTSPInfo Info)
		{
			TElXMLCustomTimestampList tamperedList = null, tamperedList2 = null;
			TElXMLCustomTimestamp tamperedTarget = null;
			string url = null;
			int tStampType = 0;
			int targetIndex = -1;
			TElXMLNodeSet unsignedObjects = null;
			bool result = false;

			// The lists are searched in a fixed order and the first match wins. targetIndex stays
			// the position inside the matching list, and tamperedList2 is set only for kinds that
			// also have a V2 element list.
			for (int i = 0; i <= FIndividualDataObjectsTSPInfos.Count - 1; i++)
				if ((FIndividualDataObjectsTSPInfos[i] as TElClientTSPInfo) == Info)
				{
					tamperedList = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.IndividualDataObjectsTimestamps;
					tStampType = TimestampIndividualDataObjects;
					targetIndex = i;
					break;
				}
			
			if (targetIndex < 0)
			{
				for (int i = 0; i <= FAllDataObjectsTSPInfos.Count - 1; i++)
					if ((FAllDataObjectsTSPInfos[i] as TElClientTSPInfo) == Info)
					{
						tamperedList = FQualifyingProperties.SignedProperties.SignedDataObjectProperties.AllDataObjectsTimestamps;
						tStampType = TimestampAllDataObjects;
						targetIndex = i;
						break;
					}
			}

			if (targetIndex < 0)
				for (int i = 0; i <= FSignatureTSPInfos.Count - 1; i++)
					if ((FSignatureTSPInfos[i] as TElClientTSPInfo) == Info)
					{
						tamperedList = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SignatureTimestamps;
						tStampType = TimestampSignature;
						targetIndex = i;
						break;
					}
			
			if (targetIndex < 0)
				for (int i = 0; i <= FRefsOnlyTSPInfos.Count - 1; i++)
					if ((FRefsOnlyTSPInfos[i] as TElClientTSPInfo) == Info)
					{
						tamperedList = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestamps;
						tamperedList2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.RefsOnlyTimestampsV2;
						tStampType = TimestampRefsOnly;
						targetIndex = i;
						break;
					}
			
			if (targetIndex < 0)
				for (int i = 0; i <= FSigAndRefsTSPInfos.Count - 1; i++)
					if ((FSigAndRefsTSPInfos[i] as TElClientTSPInfo) == Info)
					{
						tamperedList = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestamps;
						tamperedList2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.SigAndRefsTimestampsV2;
						tStampType = TimestampSigAndRefs;
						targetIndex = i;
						break;
					}
			
			if (targetIndex < 0)
				for (int i = 0; i <= FArchiveTSPInfos.Count - 1; i++)
					if ((FArchiveTSPInfos[i] as TElClientTSPInfo) == Info)
					{
						tamperedList = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestamps;
						tamperedList2 = FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.ArchiveTimestampsV141;
						tStampType = TimestampArchive;
						targetIndex = i;
						break;
					}

			if (targetIndex < 0)
				return result;

			tamperedTarget = null;

			// A generic element can carry more than one info, so the flat index is walked down by
			// each element's info count. Example: counts [2, 3] and index 3: element 0 takes 2,
			// leaving 1, then element 1 has 3 > 1, so it is the target.
			if (tamperedList is TElXMLGenericTimestampList)
			{
				TElXMLGenericTimestampList genericTstampsList = tamperedList as TElXMLGenericTimestampList;

				int i = 0;
				// iterating the list to find the TElXMLGenericTimestamp containing the requested TElClientTSPInfo
				while (i < genericTstampsList.Count && genericTstampsList[i].TimestampInfoCount <= targetIndex)
				{
					targetIndex -= genericTstampsList[i].TimestampInfoCount;
					i++;
				}

				if (i < genericTstampsList.Count)
					tamperedTarget = genericTstampsList[i];
				else
				{
					// The index ran past every older element, so the rest is looked up in the V2
					// list. The kind is switched to the matching V2 kind so that the unsigned
					// objects chosen later fit the newer element.
					genericTstampsList = tamperedList2 as TElXMLGenericTimestampList;

					i = 0;

					while (i < genericTstampsList.Count && genericTstampsList[i].TimestampInfoCount <= targetIndex)
					{
						targetIndex -= genericTstampsList[i].TimestampInfoCount;
						i++;
					}

					if (i < genericTstampsList.Count)
					{
						tamperedTarget = genericTstampsList[i];

						if (tStampType == TimestampRefsOnly)
							tStampType = TimestampRefsOnlyV2;
						else if (tStampType == TimestampSigAndRefs)
							tStampType = TimestampSigAndRefsV2;
						else if (tStampType == TimestampArchive)
							tStampType = TimestampArchiveV141;
					}
				}

			}
			else if (targetIndex < tamperedList.Count)
				tamperedTarget = tamperedList[targetIndex];

			if (tamperedTarget == null)
				return result;

			SBXMLCore.TElXMLDOMElement root = FQualifyingProperties.XMLElement.OwnerDocument.DocumentElement;
			
			if (root == null)
				return result;

			switch (FXAdESVersion)
			{
				// Version 1 and 2 elements list their covered data explicitly. An empty URI is
				// bound to the document root and a local URI to the element with that Id, and the
				// element then checks itself.
				case 1:
				{
					if (!(tamperedTarget is TElXMLTimestamp))
						return result;

					TElXMLTimestamp targetTimestamp = tamperedTarget as TElXMLTimestamp;
					for (int i = 0; i <= targetTimestamp.HashDataInfos.Count - 1; i++)
					{
						if (string.IsNullOrEmpty(targetTimestamp.HashDataInfos[i].URI))
							targetTimestamp.HashDataInfos[i].URINode = root;
						else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(targetTimestamp.HashDataInfos[i].URI, out url)
							&& !string.IsNullOrEmpty(url))
							targetTimestamp.HashDataInfos[i].URINode = SBXMLUtils.__Global.FindElementById(root, url);
					}
					
					result = targetTimestamp.CheckTimestamp(Info, FCryptoProviderManager, null);
					break;
				}
				case 2:
				{
					if (!(tamperedTarget is TElXMLTimestamp_v1_2_2))
						return result;

					TElXMLTimestamp_v1_2_2 targetTimestamp = tamperedTarget as TElXMLTimestamp_v1_2_2;
					for (int i = 0; i <= targetTimestamp.Includes.Count - 1; i++)
					{
						if (string.IsNullOrEmpty(targetTimestamp.Includes[i].URI))
							targetTimestamp.Includes[i].URINode = root;
						else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(targetTimestamp.Includes[i].URI, out url)
							&& !string.IsNullOrEmpty(url))
							targetTimestamp.Includes[i].URINode = SBXMLUtils.__Global.FindElementById(root, url);
					}

					result = targetTimestamp.CheckTimestamp(Info, FCryptoProviderManager, null);
					break;
				}
				
				// In versions 3 and 4 an include that names referenced data is bound to the
				// signature reference with the same ID. If no such reference exists, or the
				// include is not referenced data, it is bound to the element found by Id.
				case 3:
				case 4:
				{
					if (!(tamperedTarget is TElXMLGenericTimestamp))
						return result;

					TElXMLGenericTimestamp targetTimestamp = tamperedTarget as TElXMLGenericTimestamp;
					for (int i = 0; i <= targetTimestamp.Includes.Count - 1; i++)
						if (SBXMLUtils.__Global.ExtractIdFromLocalURI(targetTimestamp.Includes[i].URI, out url)
							&& !string.IsNullOrEmpty(url))
						{
							if (targetTimestamp.Includes[i].ReferencedData)
							{
								for (int j = 0; j <= FReferences.Count - 1; j++)
									if (FReferences[j].ID == url)
									{
										targetTimestamp.Includes[i].URIReference = FReferences[j];
										break;
									}
							}

							if(!(targetTimestamp.Includes[i].ReferencedData && (targetTimestamp.Includes[i].URIReference != null)))
								targetTimestamp.Includes[i].URINode = SBXMLUtils.__Global.FindElementById(root, url);
						}

					// With no includes, the covered data is implicit and is fed to the element
					// piece by piece between StartTimestampCheck and FinishTimestampCheck.
					if (targetTimestamp.Includes.Count > 0)
						result = targetTimestamp.CheckTimestamp(Info, FCryptoProviderManager, null);
					else
					{
						targetTimestamp.CryptoProviderManager = FCryptoProviderManager;

						// Data object timestamps cover no unsigned properties, so for those two
						// kinds no node set is built and the loop below does not run.
						if(tStampType != TimestampIndividualDataObjects
							&& tStampType != TimestampAllDataObjects)
							unsignedObjects = GetUnsignedObjectsForTimestamping(FQualifyingProperties.UnsignedProperties.UnsignedSignatureProperties, targetTimestamp, tStampType);
						try
						{
							targetTimestamp.StartTimestampCheck(Info);

							// Archive kinds (7 and 39) and all data objects timestamps hash every
							// signature reference in order. For all data objects, the reference to
							// SignedProperties is left out, whether it is already resolved to that
							// element or points to it by Id.
							if (((tStampType & TimestampArchive) == TimestampArchive)
								|| (tStampType == TimestampAllDataObjects))
							{
								for (int i = 0; i <= FReferences.Count - 1; i++)
								{
									if (tStampType == TimestampAllDataObjects)
									{
										if (FReferences[i].URINode == FQualifyingProperties.SignedProperties.XMLElement)
											continue;

										if (!FReferences[i].IsURIResolved()
											&& (SBXMLUtils.__Global.ExtractIdFromLocalURI(FReferences[i].URI, out url))
											&& (!string.IsNullOrEmpty(url))
											&& (SBXMLUtils.__Global.FindElementById(root, url)
												== FQualifyingProperties.SignedProperties.XMLElement))
										{
											continue;
										}
									}
									targetTimestamp.AddTimestampData(FReferences[i]);
								}
							}

							// Every kind other than the two data object kinds then adds the
							// unsigned objects. Example: an archive timestamp hashes the
							// references first and then these nodes, while a signature timestamp
							// hashes only these nodes.
							if(!(tStampType == TimestampIndividualDataObjects)
								&& (!(tStampType == TimestampAllDataObjects)))
							{
								for (int i = 0; i <= unsignedObjects.Count - 1; i++)
									targetTimestamp.AddTimestampData(unsignedObjects[i]);
							}

							result = targetTimestamp.FinishTimestampCheck();
						}
						finally
						{
							object nodes = unsignedObjects;
							SBUtils.__Global.FreeAndNil(ref nodes);
						}
					}

					break;
				}
			}

			SBUtils.__Global.ReleaseString(ref url);
			return result;
		}

		/// <summary>
		/// Adds the certificates carried inside timestamps to those the base class extracts. Only
		/// infos that parsed without error contribute, and Certs.IndexOf keeps duplicates out.
		/// </summary>
		public override void ExtractAllCertificates(TElCustomCertStorage Certs)
		{
			base.ExtractAllCertificates(Certs);

			ExtractCertsFromTimestamp(Certs, FIndividualDataObjectsTSPInfos);
			ExtractCertsFromTimestamp(Certs, FAllDataObjectsTSPInfos);
			ExtractCertsFromTimestamp(Certs, FSignatureTSPInfos);
			ExtractCertsFromTimestamp(Certs, FRefsOnlyTSPInfos);
			ExtractCertsFromTimestamp(Certs, FSigAndRefsTSPInfos);
			ExtractCertsFromTimestamp(Certs, FArchiveTSPInfos);
		}

		/// <summary>
		/// Switches a XAdES v1.3.2 signature to XAdES v1.4.1.
		/// </summary>
		public void UpgradeToXAdESv141()
		{
			if (FXAdESVersion == 4)
				return;

			if (FXAdESVersion != 3)
				throw new EElXMLAdESError(726273, "Invalid XAdES version");

			FXAdESVersion = 4;
		}

		/// <summary>
		/// Performs full AdES signature validation.
		/// </summary>
		/// <param name="Reasons">An integer that identifies problems with signature validation.</param>
		/// <returns>The result of validation</returns>
		public TSBXAdESValidity Validate(ref int Reasons)
		{
			// Uses the signer certificate found from the signature and checks both timestamps and
			// the chain.
			TSBXAdESValidity result = Validate(null, true, true, ref Reasons);
			return result;
		}

		/// <summary>
		/// Performs full AdES signature validation using the given signing certificate.
		/// </summary>
		/// <param name="SigningCertificate">A certificate to be used for signature validation and chain building.</param>
		/// <param name="Reasons">An integer that identifies problems with signature validation.</param>
		/// <returns>The result of validation</returns>
		public TSBXAdESValidity Validate(SBX509.TElX509Certificate SigningCertificate, ref int Reasons)
		{
			TSBXAdESValidity result = Validate(SigningCertificate, true, true, ref Reasons);
			return result;
		}

		/// <summary>
		/// Performs full AdES signature validation.
		/// </summary>
		/// <remarks>
		/// <para>If no problems are found, Reasons is set to zero; otherwise it holds
		/// a combination of flags describing the problems encountered.
		/// </para>
		/// </remarks>
		/// <param name="SigningCertificate">A certificate to be used for signature validation and chain building.</param>
		/// <param name="ValidateChain">Defines whether the certificate chain
		/// should be validated (true) or not (false).</param>
		/// <param name="ValidateTimestamps">Defines whether TSP timestamps should be validated (true) or not (false).</param>
		/// <param name="Reasons">An integer that identifies problems with signature validation.</param>
		/// <returns>The result of validation</returns>
		public TSBXAdESValidity Validate(TElX509Certificate SigningCertificate, bool ValidateChain,
			bool ValidateTimestamps, ref int Reasons)
		{
			FLastCertificateValidity = TSBCertificateValidity.cvChainUnvalidated;
			FLastCertificateValidityReason = 0;

			if (FQualifyingProperties == null || FQualifyingProperties.XMLElement == null || !(FVerifier is SBXMLSig.TElXMLVerifier))
			{
				Reasons = 2;
				return TSBXAdESValidity.xsvInvalid;
			}

			var ver = FVerifier as SBXMLSig.TElXMLVerifier;
			
			try
			{
				// The PKI cache is loaded before the signer lookup and the chain checks, so those
				// can use the verifier's signer certificate and the other cached certificates.
				LoadPKICache();

				if (SigningCertificate == null)
					SigningCertificate = GetSignerCertificate();

				if (SigningCertificate == null)
				{
					Reasons = 4;
					return TSBXAdESValidity.xsvInvalid;
				}

				TElX509Certificate verCert = ver.SignerCertificate;
				if (verCert != null && !SigningCertificate.Equals(verCert))
				{
					Reasons = 64;
					return TSBXAdESValidity.xsvInvalid;
				}

				Reasons = 0;

				TSBXAdESValidity TempResult;
				// Timestamps are checked before the chain, so both contribute bits to the same
				// mask. Example: an incomplete signature timestamp chain gives 0x200000 and
				// incomplete; if the signing chain is then invalid, Reasons becomes 0x200000 | 32
				// and the result is invalid.
				if (ValidateTimestamps)
				{
					TempResult = InternalValidateTimestamps(ref Reasons);
				}
				else
				{
					TempResult = TSBXAdESValidity.xsvValid;
				}

				if (ValidateChain)
				{
					TSBXAdESValidity ChainValidity = ValidateCertificate(SigningCertificate);

					// An incomplete chain does not raise the result above a worse outcome from the
					// timestamps: it only turns valid into incomplete.
					if (ChainValidity == TSBXAdESValidity.xsvIncomplete)
					{
						Reasons |= 16;

						if (TempResult == TSBXAdESValidity.xsvValid)
							TempResult = TSBXAdESValidity.xsvIncomplete;
					}
					else if (ChainValidity == TSBXAdESValidity.xsvInvalid)
					{
						Reasons |= 32;
						TempResult = TSBXAdESValidity.xsvInvalid;
					}
				}

				return TempResult;
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
					throw;
				Reasons = 1;
				return TSBXAdESValidity.xsvInvalid;
			}
		}

		/// <summary>
		/// Copies references only. The destination list shares the same info objects with the
		/// source.
		/// </summary>
		private static void CopyTSPInfos(ArrayList Destination, ArrayList Source)
		{
			for (int i = 0; i <= Source.Count - 1; i++)
				Destination.Add(Source[i]);
		}

		/// <summary>
		/// Infos that are null or have a nonzero LastValidationResult are skipped, so certificates
		/// from timestamps that failed to parse are never added.
		/// </summary>
		private static void ExtractCertsFromTimestamp(TElCustomCertStorage Certs, ArrayList TSPInfos)
		{
			TElClientTSPInfo tsp;

			for (int i = 0; i <= TSPInfos.Count - 1; i++)
			{
				tsp = (TElClientTSPInfo) TSPInfos[i];
				if (tsp != null && tsp.LastValidationResult == 0)
				{
					for (int j = 0; j <= tsp.Certificates.Count - 1; j++)
					{
						if (Certs.IndexOf(tsp.Certificates[j]) < 0)
							Certs.Add(tsp.Certificates[j], true);
					}
				}
			}
		}

		/// <summary>
		/// Returns true if the component has XAdES qualifying properties loaded.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return GetIsEnabled();
			}
		}
		
		/// <summary>
		/// This property stores a combined set of features included in the signature.
		/// </summary>
		public int Included
		{
			get
			{
				return FIncluded;
			}
		}

		/// <summary>
		/// An array of CertIDs accessible with an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElXMLCertID this[int Index]
		{
			get
			{
				return GetCertID(Index);
			}
		}

		/// <summary>
		/// Returns the number of entries in the collection of CertIDs.
		/// </summary>
		public int CertIDCount
		{
			get
			{
				return GetCertIDCount();
			}
		}

		/// <summary>
		/// An array of CertIDV2 accessible with an index.
		/// </summary>
		public TElXMLCertIDV2 get_CertIDV2s(int Index)
		{
			return GetCertIDV2(Index);
		}

		/// <summary>
		/// Returns the number of entries in the collection of CertIDV2s.
		/// </summary>
		public int CertIDV2Count
		{
			get
			{
				return GetCertIDV2Count();
			}
		}

		/// <summary>
		/// Holds the signature policy identifier.
		/// </summary>
		public TElXMLSignaturePolicyId PolicyId
		{
			get
			{
				return FPolicyId;
			}
		}

		/// <summary>
		/// Holds the signature production place.
		/// </summary>
		public TElXMLSignatureProductionPlace ProductionPlace
		{
			get
			{
				return FProductionPlace;
			}
		}

		/// <summary>
		/// Holds the signature production place for XAdES v.1.2.2 and higher.
		/// </summary>
		public TElXMLSignatureProductionPlaceV2 ProductionPlaceV2
		{
			get
			{
				return FProductionPlaceV2;
			}
		}

		/// <summary>
		/// Holds the signature role.
		/// </summary>
		public TElXMLSignerRole SignerRole
		{
			get
			{
				return FSignerRole;
			}
		}

		/// <summary>
		/// Holds the signature role for XAdES v.1.2.2 and higher.
		/// </summary>
		public TElXMLSignerRoleV2 SignerRoleV2
		{
			get
			{
				return FSignerRoleV2;
			}
		}

		/// <summary>
		/// Certificates that are used for signing.
		/// </summary>
		public TElCustomCertStorage SigningCertificates
		{
			get
			{
				return FSigningCertificates;
			}
		}

		/// <summary>
		/// Holds the signing time, as specified in QualifyingProperties.
		/// </summary>
		public DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
		}
		
		/// <summary>
		/// Returns the time of the earliest valid signature, SigAndRefs or archive timestamp.
		/// </summary>
		public DateTime CertifiedSigningTime
		{
			get
			{
				return FCertifiedSigningTime;
			}
		}
		
		/// <summary>
		/// For a signature with timestamps returns the time of the latest valid archive timestamp.
		/// </summary>
		public DateTime LastArchivalTime
		{
			get
			{
				return FLastArchivalTime;
			}
		}

		/// <summary>
		/// Returns the TElClientTSPInfo object referring to the signature timestamp on the signature,
		/// or a null reference if no signature timestamp is present.
		/// </summary>
		public TElClientTSPInfo Timestamp
		{
			get
			{
				return FTSPInfo;
			}
		}

		public int IndividualDataObjectsTimestampCount
		{
			get
			{
				return GetIndividualDataObjectsTimestampCount();
			}
		}

		public TElClientTSPInfo get_IndividualDataObjectsTimestamps(int Index)
		{
			return GetIndividualDataObjectsTimestamp(Index);
		}

		public int AllDataObjectsTimestampCount
		{
			get
			{
				return GetAllDataObjectsTimestampCount();
			}
		}

		public TElClientTSPInfo get_AllDataObjectsTimestamps(int Index)
		{
			return GetAllDataObjectsTimestamp(Index);
		}

		public int SignatureTimestampCount
		{
			get
			{
				return GetSignatureTimestampCount();
			}
		}

		public TElClientTSPInfo get_SignatureTimestamps(int Index)
		{
			return GetSignatureTimestamp(Index);
		}

		public int RefsOnlyTimestampCount
		{
			get
			{
				return GetRefsOnlyTimestampCount();
			}
		}

		public TElClientTSPInfo get_RefsOnlyTimestamps(int Index)
		{
			return GetRefsOnlyTimestamp(Index);
		}

		public int SigAndRefsTimestampCount
		{
			get
			{
				return GetSigAndRefsTimestampCount();
			}
		}

		public TElClientTSPInfo get_SigAndRefsTimestamps(int Index)
		{
			return GetSigAndRefsTimestamp(Index);
		}

		public int ArchiveTimestampCount
		{
			get
			{
				return GetArchiveTimestampCount();
			}
		}

		public TElClientTSPInfo get_ArchiveTimestamps(int Index)
		{
			return GetArchiveTimestamp(Index);
		}

		public TElXMLTimeStampValidationDataList TimeStampValidationDataList
		{
			get
			{
				return GetTimeStampValidationDataList();
			}
		}

		/// <summary>
		/// The signature's TElXMLQualifyingProperties object.
		/// </summary>
		public TElXMLQualifyingProperties QualifyingProperties
		{
			get
			{
				return FQualifyingProperties;
			}
		}

		/// <summary>
		/// The references to the qualifying properties of the signature.
		/// </summary>
		public TElXMLQualifyingPropertiesReferenceList QualifyingPropertiesReferences
		{
			get
			{
				return FQualifyingPropertiesReferences;
			}
		}

		/// <summary>
		/// Computed in Load from the version, the unsigned properties, the V2 signed properties and
		/// the presence of a policy identifier.
		/// </summary>
		public short XAdESForm
		{
			get
			{
				return FXAdESForm;
			}
		}

		/// <summary>
		/// Can change after Load, because adding any V2 timestamp calls UpgradeToXAdESv141.
		/// </summary>
		public short XAdESVersion
		{
			get
			{
				return FXAdESVersion;
			}
		}

		/// <summary>
		/// Read during Load only, so assigning a new storage affects only later loads.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				SetCertStorage(value);
			}
		}

		/// <summary>
		/// Fires when the signature validation code needs a specific certificate.
		/// </summary>
		public event TSBXAdESRetrieveCertificateEvent OnRetrieveCertificate
		{
			add
			{
				FOnRetrieveCertificate = Delegate.Combine(FOnRetrieveCertificate, value) as TSBXAdESRetrieveCertificateEvent;
			}
			remove
			{
				FOnRetrieveCertificate = Delegate.Remove(FOnRetrieveCertificate, value) as TSBXAdESRetrieveCertificateEvent;
			}
		}

		/// <summary>
		/// Fires when the signature validation code needs a specific certificate.
		/// </summary>
		public event TSBXAdESRetrieveCertificateV2Event OnRetrieveCertificateV2
		{
			add
			{
				FOnRetrieveCertificateV2 = Delegate.Combine(FOnRetrieveCertificateV2, value) as TSBXAdESRetrieveCertificateV2Event;
			}
			remove
			{
				FOnRetrieveCertificateV2 = Delegate.Remove(FOnRetrieveCertificateV2, value) as TSBXAdESRetrieveCertificateV2Event;
			}
		}

		public event TSBXAdESRetrieveCRLEvent OnRetrieveCRL
		{
			add
			{
				FOnRetrieveCRL = Delegate.Combine(FOnRetrieveCRL, value) as TSBXAdESRetrieveCRLEvent;
			}
			remove
			{
				FOnRetrieveCRL = Delegate.Remove(FOnRetrieveCRL, value) as TSBXAdESRetrieveCRLEvent;
			}
		}

		public event TSBXAdESRetrieveOCSPResponseEvent OnRetrieveOCSPResponse
		{
			add
			{
				FOnRetrieveOCSPResponse = Delegate.Combine(FOnRetrieveOCSPResponse, value) as TSBXAdESRetrieveOCSPResponseEvent;
			}
			remove
			{
				FOnRetrieveOCSPResponse = Delegate.Remove(FOnRetrieveOCSPResponse, value) as TSBXAdESRetrieveOCSPResponseEvent;
			}
		}

		/// <summary>
		/// Handlers receive each timestamp before it is checked and can turn off the check or only
		/// the chain validation, through the two ref flags passed to them.
		/// </summary>
		public event TSBXAdESTimestampValidationStartEvent OnTimestampValidationStart
		{
			add
			{
				FOnTimestampValidationStart = Delegate.Combine(FOnTimestampValidationStart, value) as TSBXAdESTimestampValidationStartEvent;
			}
			remove
			{
				FOnTimestampValidationStart = Delegate.Remove(FOnTimestampValidationStart, value) as TSBXAdESTimestampValidationStartEvent;
			}
		}

		/// <summary>
		/// Fires once for each timestamp that is not skipped for lying after the validation moment.
		/// It reports whether the timestamp's data checked out, together with the chain validity
		/// and its reason.
		/// </summary>
		public event TSBXAdESTimestampValidationResultEvent OnTimestampValidationResult
		{
			add
			{
				FOnTimestampValidationResult = Delegate.Combine(FOnTimestampValidationResult, value) as TSBXAdESTimestampValidationResultEvent;
			}
			remove
			{
				FOnTimestampValidationResult = Delegate.Remove(FOnTimestampValidationResult, value) as TSBXAdESTimestampValidationResultEvent;
			}
		}
    }
}
