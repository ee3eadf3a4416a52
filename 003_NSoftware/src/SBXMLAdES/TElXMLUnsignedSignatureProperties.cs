/*
 * Holds the unsigned signature properties of an XAdES signature and reads and writes them as one
 * XML element: counter signatures, timestamp lists, certificate and revocation references and
 * values, and an Id. The constructor picks the timestamp list types by version. Reference and
 * value objects are created lazily by their getters, several of which throw for versions 1 or 2.
 * LoadFromXML fills these members and then derives XAdESForm from what it found. SaveToXML writes
 * members in a fixed order and stops at a point chosen by XAdESForm, so the form set before saving
 * decides how much is written.
 */
using System;

using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;

namespace SBXMLAdES {
  #pragma warning disable 1591

  /// <summary>
  /// Owns every list and reference object held in its fields: Clear and Destroy free them,
  /// including objects handed in through the property setters.
  /// </summary>
  public class TElXMLUnsignedSignatureProperties : TElXMLAdESElement {
		/// <summary>
		/// Empty by default. SetID rejects it for versions 1 and 2, and LoadFromXML and SaveToXML
		/// ignore it for those versions.
		/// </summary>
		protected string FID;

		/// <summary>
		/// Every write in this class, including the constructor's default of 8, goes through the
		/// XAdESForm setter and its version checks. SaveToXML and IsEmpty both branch on this
		/// value.
		/// </summary>
		protected short FXAdESForm;

		/// <summary>
		/// Created in every constructor and not replaced afterwards, so IsEmpty, Clear and
		/// SaveToXML use it without a null check.
		/// </summary>
		protected TElXMLCounterSignatureList FCounterSignatures;

		/// <summary>
		/// The concrete list type depends on the version and is chosen in the constructor. It stays
		/// null for versions outside 1 to 4.
		/// </summary>
		protected TElXMLCustomTimestampList FSignatureTimestamps;

		protected TElXMLCompleteCertificateRefs FCompleteCertificateRefs;

		/// <summary>
		/// Created by its getter with version 4, whatever FVersion is.
		/// </summary>
		protected TElXMLCertIDListV2 FCompleteCertificateRefsV2;

		protected TElXMLCompleteRevocationRefs FCompleteRevocationRefs;

		protected TElXMLCompleteCertificateRefs FAttributeCertificateRefs;

		protected TElXMLCertIDListV2 FAttributeCertificateRefsV2;

		protected TElXMLCompleteRevocationRefs FAttributeRevocationRefs;

		protected TElXMLCustomTimestampList FRefsOnlyTimestamps;

		/// <summary>
		/// This list, the other V2 and V141 timestamp lists and FTimeStampValidationDataList are
		/// created only for versions 3 and 4. They stay null otherwise, so every use checks for
		/// null.
		/// </summary>
		protected TElXMLCustomTimestampList FRefsOnlyTimestampsV2;

		protected TElXMLCustomTimestampList FSigAndRefsTimestamps;

		protected TElXMLCustomTimestampList FSigAndRefsTimestampsV2;

		protected TElXMLCertificateValues FCertificateValues;

		protected TElXMLRevocationValues FRevocationValues;

		protected TElXMLCertificateValues FAttrAuthoritiesCertValues;

		protected TElXMLRevocationValues FAttributeRevocationValues;

		protected TElXMLCustomTimestampList FArchiveTimestamps;

		protected TElXMLCustomTimestampList FArchiveTimestampsV141;

		protected TElXMLTimeStampValidationDataList FTimeStampValidationDataList;

		/// <summary>
		/// Returns a new instance for the given version with the default element name and
		/// SupportedV141 false, through the one-argument constructor.
		/// </summary>
		protected override TElXMLAdESElement CreateInstance(short AVersion) {
			TElXMLAdESElement result = new TElXMLUnsignedSignatureProperties(AVersion);
			return result;
		}

		/// <summary>
		/// Lazy getter that throws for versions 1 and 2 before creating anything. Otherwise it
		/// creates the object on first use under the element name AttrAuthoritiesCertValues and
		/// returns that same object until Clear or Destroy frees it.
		/// </summary>
		protected TElXMLCertificateValues GetAttrAuthoritiesCertValues() {
			if (FVersion == 1 || FVersion == 2) {
				throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
			}
			if (FAttrAuthoritiesCertValues == null) {
				FAttrAuthoritiesCertValues = new TElXMLCertificateValues(FVersion, "AttrAuthoritiesCertValues");
			}
			TElXMLCertificateValues result = FAttrAuthoritiesCertValues;
			return result;
		}

		/// <summary>
		/// Unlike the V2 and attribute value getters, only version 1 is rejected here, so version 2
		/// may hold attribute certificate references.
		/// </summary>
		protected TElXMLCompleteCertificateRefs GetAttributeCertificateRefs() {
			if (FVersion == 1) {
				throw new EElXMLAdESError(726278, "Property not supported in specified XAdES version.");
			}
			if (FAttributeCertificateRefs == null) {
				FAttributeCertificateRefs = new TElXMLCompleteCertificateRefs(FVersion, "AttributeCertificateRefs");
			}
			TElXMLCompleteCertificateRefs result = FAttributeCertificateRefs;
			return result;
		}

		/// <summary>
		/// The list is built for version 4 regardless of FVersion, with the true flag passed on to
		/// TElXMLCertIDListV2.
		/// </summary>
		protected TElXMLCertIDListV2 GetAttributeCertificateRefsV2() {
			if (FVersion == 1 || FVersion == 2) {
				throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
			}
			if (FAttributeCertificateRefsV2 == null) {
				FAttributeCertificateRefsV2 = new TElXMLCertIDListV2(4, "AttributeCertificateRefsV2", true);
			}
			TElXMLCertIDListV2 result = FAttributeCertificateRefsV2;
			return result;
		}

		protected TElXMLCompleteRevocationRefs GetAttributeRevocationRefs() {
			if (FVersion == 1) {
				throw new EElXMLAdESError(726278, "Property not supported in specified XAdES version.");
			}
			if (FAttributeRevocationRefs == null) {
				FAttributeRevocationRefs = new TElXMLCompleteRevocationRefs(FVersion, "AttributeRevocationRefs");
			}
			TElXMLCompleteRevocationRefs result = FAttributeRevocationRefs;
			return result;
		}

		/// <summary>
		/// Same version rule as AttrAuthoritiesCertValues: versions 1 and 2 throw, and later
		/// versions get a lazily created object with its own element name.
		/// </summary>
		protected TElXMLRevocationValues GetAttributeRevocationValues() {
			if (FVersion == 1 || FVersion == 2) {
				throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
			}
			if (FAttributeRevocationValues == null) {
				FAttributeRevocationValues = new TElXMLRevocationValues(FVersion, "AttributeRevocationValues");
			}
			TElXMLRevocationValues result = FAttributeRevocationValues;
			return result;
		}

		/// <summary>
		/// No version check, so every version may hold certificate values. It uses the one-argument
		/// constructor, so the element name comes from TElXMLCertificateValues itself.
		/// </summary>
		protected TElXMLCertificateValues GetCertificateValues() {
			if (FCertificateValues == null) {
				FCertificateValues = new TElXMLCertificateValues(FVersion);
			}
			TElXMLCertificateValues result = FCertificateValues;
			return result;
		}

		/// <summary>
		/// Created on first use for any version. LoadFromXML reaches it through the property, so
		/// the object exists only once it has been read or requested.
		/// </summary>
		protected TElXMLCompleteCertificateRefs GetCompleteCertificateRefs() {
			if (FCompleteCertificateRefs == null) {
				FCompleteCertificateRefs = new TElXMLCompleteCertificateRefs(FVersion);
			}
			TElXMLCompleteCertificateRefs result = FCompleteCertificateRefs;
			return result;
		}

		/// <summary>
		/// Throws for versions 1 and 2. Like the attribute V2 list, it is created for version 4
		/// whatever FVersion is.
		/// </summary>
		protected TElXMLCertIDListV2 GetCompleteCertificateRefsV2() {
			if (FVersion == 1 || FVersion == 2) {
				throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
			}
			if (FCompleteCertificateRefsV2 == null) {
				FCompleteCertificateRefsV2 = new TElXMLCertIDListV2(4, "CompleteCertificateRefsV2", true);
			}
			TElXMLCertIDListV2 result = FCompleteCertificateRefsV2;
			return result;
		}

		/// <summary>
		/// Shared by both form chains: IsEmpty checks it for form 5 and for form 12.
		/// </summary>
		protected TElXMLCompleteRevocationRefs GetCompleteRevocationRefs() {
			if (FCompleteRevocationRefs == null) {
				FCompleteRevocationRefs = new TElXMLCompleteRevocationRefs(FVersion);
			}
			TElXMLCompleteRevocationRefs result = FCompleteRevocationRefs;
			return result;
		}

		/// <summary>
		/// Lazy and open to every version, like GetCertificateValues.
		/// </summary>
		protected TElXMLRevocationValues GetRevocationValues() {
			if (FRevocationValues == null) {
				FRevocationValues = new TElXMLRevocationValues(FVersion);
			}
			TElXMLRevocationValues result = FRevocationValues;
			return result;
		}

		/// <summary>
		/// Only the version is checked: for versions 3 and above any string, including null or
		/// empty, is stored. SaveToXML writes it only when it is non-empty.
		/// </summary>
		protected void SetID(string Value) {
			if (FVersion == 1 || FVersion == 2) {
				throw new EElXMLAdESError(726279, "Property not supported in specified XAdES version.");
			}
			FID = Value;
		}

		/// <summary>
		/// Rejects value 1 unless the version is 1, values 2 and 3 when the version is 1, and any
		/// value IsExtendedXAdESForm accepts when the version is 1 or 2. For example, version 2
		/// with value 1 throws and version 2 with value 3 is stored. When it throws, the field
		/// keeps its old value.
		/// </summary>
		protected void SetXAdESForm(short Value) {
			if (((Value == 1) && (FVersion != 1)) || (((Value == 2) || (Value == 3)) && (FVersion == 1))) {
				throw new EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
			}
			if ((FVersion == 1 || FVersion == 2) && __Global.IsExtendedXAdESForm(Value)) {
				throw new EElXMLAdESError(726280, "XAdES form not supported by this XAdES version.");
			}
			FXAdESForm = Value;
		}

		/// <summary>
		/// Uses the default element name UnsignedSignatureProperties with SupportedV141 false.
		/// </summary>
		public TElXMLUnsignedSignatureProperties(short AVersion) : this(AVersion, "UnsignedSignatureProperties", false) {
		}

		public TElXMLUnsignedSignatureProperties(short AVersion, string AName) : this(AVersion, AName, false) {
		}

		/// <summary>
		/// The base constructor sets FVersion, which the switch below reads to pick the timestamp
		/// list types.
		/// </summary>
		public TElXMLUnsignedSignatureProperties(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141) {
			TElXMLUnsignedSignatureProperties self = this;
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCounterSignatures = new TElXMLCounterSignatureList();
			// Versions 3 and 4 share one branch that also builds the V2, V141 and validation data
			// lists. Any other version leaves every timestamp list null.
			switch(FVersion) {
				case 1: 
					FSignatureTimestamps = new TElXMLTimestampList();
					FSigAndRefsTimestamps = new TElXMLTimestampList();
					FRefsOnlyTimestamps = new TElXMLTimestampList();
					FArchiveTimestamps = new TElXMLTimestampList();
					break;
				case 2: 
					FSignatureTimestamps = new TElXMLTimestampList_v1_2_2();
					FSigAndRefsTimestamps = new TElXMLTimestampList_v1_2_2();
					FRefsOnlyTimestamps = new TElXMLTimestampList_v1_2_2();
					FArchiveTimestamps = new TElXMLTimestampList_v1_2_2();
					break;
				case 3: 
				case 4: 
					FSignatureTimestamps = new TElXMLGenericTimestampList();
					FSigAndRefsTimestamps = new TElXMLGenericTimestampList();
					FRefsOnlyTimestamps = new TElXMLGenericTimestampList();
					FArchiveTimestamps = new TElXMLGenericTimestampList();
					FArchiveTimestampsV141 = new TElXMLGenericTimestampList();
					FTimeStampValidationDataList = new TElXMLTimeStampValidationDataList();
					FSigAndRefsTimestampsV2 = new TElXMLGenericTimestampList();
					FRefsOnlyTimestampsV2 = new TElXMLGenericTimestampList();
					break;
			}
			// Assigned through the property so the setter's checks run. If they reject form 8 for
			// this version, construction throws.
			self.XAdESForm = 8;
		}

		/// <summary>
		/// Frees every owned member, whether created eagerly or lazily. Each field goes through a
		/// local object variable because the ref parameter is typed object, and the result is cast
		/// back into the field. The base Destroy runs last, after this class's members are handled.
		/// </summary>
		public override void Destroy() {
			object o;
			o = FCounterSignatures;
			SBUtils.__Global.FreeAndNil(ref o);
			FCounterSignatures = (TElXMLCounterSignatureList) o;
			o = FAttrAuthoritiesCertValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttrAuthoritiesCertValues = (TElXMLCertificateValues) o;
			o = FAttributeCertificateRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeCertificateRefs = (TElXMLCompleteCertificateRefs) o;
			o = FAttributeCertificateRefsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeCertificateRefsV2 = (TElXMLCertIDListV2) o;
			o = FAttributeRevocationRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeRevocationRefs = (TElXMLCompleteRevocationRefs) o;
			o = FAttributeRevocationValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeRevocationValues = (TElXMLRevocationValues) o;
			o = FCompleteCertificateRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteCertificateRefs = (TElXMLCompleteCertificateRefs) o;
			o = FCompleteCertificateRefsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteCertificateRefsV2 = (TElXMLCertIDListV2) o;
			o = FCompleteRevocationRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteRevocationRefs = (TElXMLCompleteRevocationRefs) o;
			o = FCertificateValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificateValues = (TElXMLCertificateValues) o;
			o = FRevocationValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FRevocationValues = (TElXMLRevocationValues) o;
			o = FSignatureTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FSignatureTimestamps = (TElXMLCustomTimestampList) o;
			o = FSigAndRefsTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FSigAndRefsTimestamps = (TElXMLCustomTimestampList) o;
			o = FSigAndRefsTimestampsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FSigAndRefsTimestampsV2 = (TElXMLCustomTimestampList) o;
			o = FRefsOnlyTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FRefsOnlyTimestamps = (TElXMLCustomTimestampList) o;
			o = FRefsOnlyTimestampsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FRefsOnlyTimestampsV2 = (TElXMLCustomTimestampList) o;
			o = FArchiveTimestamps;
			SBUtils.__Global.FreeAndNil(ref o);
			FArchiveTimestamps = (TElXMLCustomTimestampList) o;
			o = FArchiveTimestampsV141;
			SBUtils.__Global.FreeAndNil(ref o);
			FArchiveTimestampsV141 = (TElXMLCustomTimestampList) o;
			o = FTimeStampValidationDataList;
			SBUtils.__Global.FreeAndNil(ref o);
			FTimeStampValidationDataList = (TElXMLTimeStampValidationDataList) o;
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source) {
			throw new EElXMLAdESError("Not implemented");
		}

		/// <summary>
		/// Unlike Destroy, the counter signature and timestamp lists are emptied but kept. The
		/// lazily created reference and value objects are freed, so their getters build fresh ones
		/// on next use. The base Clear runs first, and the form returns to the constructor's
		/// default of 8.
		/// </summary>
		public override void Clear() {
			TElXMLUnsignedSignatureProperties self = this;
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCounterSignatures.Clear();
			object o;
			o = FAttrAuthoritiesCertValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttrAuthoritiesCertValues = (TElXMLCertificateValues) o;
			o = FAttributeCertificateRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeCertificateRefs = (TElXMLCompleteCertificateRefs) o;
			o = FAttributeCertificateRefsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeCertificateRefsV2 = (TElXMLCertIDListV2) o;
			o = FAttributeRevocationRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeRevocationRefs = (TElXMLCompleteRevocationRefs) o;
			o = FAttributeRevocationValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FAttributeRevocationValues = (TElXMLRevocationValues) o;
			o = FCompleteCertificateRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteCertificateRefs = (TElXMLCompleteCertificateRefs) o;
			o = FCompleteCertificateRefsV2;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteCertificateRefsV2 = (TElXMLCertIDListV2) o;
			o = FCompleteRevocationRefs;
			SBUtils.__Global.FreeAndNil(ref o);
			FCompleteRevocationRefs = (TElXMLCompleteRevocationRefs) o;
			o = FCertificateValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FCertificateValues = (TElXMLCertificateValues) o;
			o = FRevocationValues;
			SBUtils.__Global.FreeAndNil(ref o);
			FRevocationValues = (TElXMLRevocationValues) o;
			// Null checks are needed because which timestamp lists exist depends on the version
			// chosen in the constructor.
			if (FSignatureTimestamps != null) {
				FSignatureTimestamps.Clear();
			}
			if (FSigAndRefsTimestamps != null) {
				FSigAndRefsTimestamps.Clear();
			}
			if (FSigAndRefsTimestampsV2 != null) {
				FSigAndRefsTimestampsV2.Clear();
			}
			if (FRefsOnlyTimestamps != null) {
				FRefsOnlyTimestamps.Clear();
			}
			if (FRefsOnlyTimestampsV2 != null) {
				FRefsOnlyTimestampsV2.Clear();
			}
			if (FArchiveTimestamps != null) {
				FArchiveTimestamps.Clear();
			}
			if (FArchiveTimestampsV141 != null) {
				FArchiveTimestampsV141.Clear();
			}
			if (FTimeStampValidationDataList != null) {
				FTimeStampValidationDataList.Clear();
			}
			self.XAdESForm = 8;
		}

		/// <summary>
		/// Starts from whether the Id is null or empty, then walks down from the current form. Each
		/// switch checks the members of one level and hands the next lower form to the following
		/// switch. Example: form 6 checks the SigAndRefs and RefsOnly lists, falls to 5 for the
		/// reference objects, then to 4 for the signature timestamps. Members above the current
		/// form are never examined.
		/// </summary>
		public override bool IsEmpty() {
			TElXMLUnsignedSignatureProperties self = this;
			short TempXAdESForm = self.XAdESForm;
			string tempsrc = FID;
			bool result = string.ReferenceEquals(tempsrc, null) || (tempsrc.Length == 0);
			// Forms 8 down to 4 make one chain. Forms 16 down to 11 make a second chain that
			// checks the V2 members instead of the original ones where both exist.
			switch(TempXAdESForm) {
				case 8: 
					result = result && ((FArchiveTimestamps == null ? 0 : FArchiveTimestamps.Count) == 0);
					result = result && ((FArchiveTimestampsV141 == null ? 0 : FArchiveTimestampsV141.Count) == 0);
					TempXAdESForm = 7;
					break;
			}
			switch(TempXAdESForm) {
				case 7: 
					result = result && ((FCertificateValues == null) || FCertificateValues.IsEmpty());
					result = result && ((FRevocationValues == null) || FRevocationValues.IsEmpty());
					result = result && ((FAttrAuthoritiesCertValues == null) || FAttrAuthoritiesCertValues.IsEmpty());
					result = result && ((FAttributeRevocationValues == null) || FAttributeRevocationValues.IsEmpty());
					TempXAdESForm = 6;
					break;
			}
			switch(TempXAdESForm) {
				case 6: 
					result = result && ((FSigAndRefsTimestamps == null ? 0 : FSigAndRefsTimestamps.Count) == 0);
					result = result && ((FRefsOnlyTimestamps == null ? 0 : FRefsOnlyTimestamps.Count) == 0);
					TempXAdESForm = 5;
					break;
			}
			switch(TempXAdESForm) {
				case 5: 
					result = result && ((FCompleteCertificateRefs == null) || FCompleteCertificateRefs.IsEmpty());
					result = result && ((FCompleteRevocationRefs == null) || FCompleteRevocationRefs.IsEmpty());
					result = result && ((FAttributeCertificateRefs == null) || FAttributeCertificateRefs.IsEmpty());
					result = result && ((FAttributeRevocationRefs == null) || FAttributeRevocationRefs.IsEmpty());
					TempXAdESForm = 4;
					break;
			}
			// Case 4 ends the first chain with a break, so no later switch matches. Case 16 starts
			// the second chain by handing 15 to the next switch.
			switch(TempXAdESForm) {
				case 4: 
					result = result && ((FSignatureTimestamps == null ? 0 : FSignatureTimestamps.Count) == 0);
					break;
				case 16: 
					result = result && ((FArchiveTimestamps == null ? 0 : FArchiveTimestamps.Count) == 0);
					result = result && ((FArchiveTimestampsV141 == null ? 0 : FArchiveTimestampsV141.Count) == 0);
					TempXAdESForm = 15;
					break;
			}
			// Forms 15 and 14 check the same value objects. Form 14 enters here directly and skips
			// the archive timestamp checks.
			switch(TempXAdESForm) {
				case 15: 
				case 14: 
					result = result && ((FCertificateValues == null) || FCertificateValues.IsEmpty());
					result = result && ((FRevocationValues == null) || FRevocationValues.IsEmpty());
					result = result && ((FAttrAuthoritiesCertValues == null) || FAttrAuthoritiesCertValues.IsEmpty());
					result = result && ((FAttributeRevocationValues == null) || FAttributeRevocationValues.IsEmpty());
					TempXAdESForm = 13;
					break;
			}
			switch(TempXAdESForm) {
				case 13: 
					result = result && ((FSigAndRefsTimestampsV2 == null ? 0 : FSigAndRefsTimestampsV2.Count) == 0);
					result = result && ((FRefsOnlyTimestampsV2 == null ? 0 : FRefsOnlyTimestampsV2.Count) == 0);
					TempXAdESForm = 12;
					break;
			}
			switch(TempXAdESForm) {
				case 12: 
					// Form 12 checks the V2 certificate list by count, together with the
					// revocation references that both chains share.
					result = result && ((FCompleteCertificateRefsV2 == null ? 0 : FCompleteCertificateRefsV2.Count) == 0);
					result = result && ((FCompleteRevocationRefs == null) || FCompleteRevocationRefs.IsEmpty());
					result = result && ((FAttributeCertificateRefsV2 == null ? 0 : FAttributeCertificateRefsV2.Count) == 0);
					result = result && ((FAttributeRevocationRefs == null) || FAttributeRevocationRefs.IsEmpty());
					TempXAdESForm = 11;
					break;
			}
			switch(TempXAdESForm) {
				case 11: 
					result = result && ((FSignatureTimestamps == null ? 0 : FSignatureTimestamps.Count) == 0);
					break;
			}
			// Counter signatures are checked for every form. Forms 1, 2, 3, 9 and 10 match none of
			// the switches, so for them only the Id and the counter signatures decide the result.
			result = result && (FCounterSignatures.Count == 0);
			return result;
		}

		/// <summary>
		/// Reads on top of the current contents: found child elements are loaded into existing or
		/// newly created members, and timestamps are appended to their lists. Call Clear first when
		/// reusing an object. After loading, the form is set from what is present.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element) {
			TElXMLUnsignedSignatureProperties self = this;
			TElXMLDOMElement NestedElement;
			TElXMLDOMNode Node;
			TElXMLCounterSignature CounterSignature;
			TElXMLTimeStampValidationData TimeStampValidationData;
			string TempStr = null;
			base.LoadFromXML(Element);
			// The Id attribute is read only for versions 3 and above. For versions 1 and 2 it is
			// reset to empty.
			if (FVersion == 1 || FVersion == 2) {
				FID = "";
			} else {
				FID = Element["Id"];
			}
			// Going through the property calls the lazy getter, so the member is created only when
			// its element is found. V2 and attribute elements are looked up only for versions
			// whose getters accept them, which keeps those getters from throwing.
			NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CompleteCertificateRefs", FNamespaceURI);
			if (NestedElement != null) {
				self.CompleteCertificateRefs.LoadFromXML(NestedElement);
			}
			if (FVersion != 1 && FVersion != 2) {
				// V2 elements are looked up in a fixed namespace rather than in FNamespaceURI.
				NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CompleteCertificateRefsV2", "http://uri.etsi.org/01903/v1.4.1#");
				if (NestedElement != null) {
					self.CompleteCertificateRefsV2.LoadFromXML(NestedElement);
				}
			}
			NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CompleteRevocationRefs", FNamespaceURI);
			if (NestedElement != null) {
				self.CompleteRevocationRefs.LoadFromXML(NestedElement);
			}
			if (FVersion != 1) {
				NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AttributeCertificateRefs", FNamespaceURI);
				if (NestedElement != null) {
					self.AttributeCertificateRefs.LoadFromXML(NestedElement);
				}
				if (FVersion != 2) {
					NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AttributeCertificateRefsV2", "http://uri.etsi.org/01903/v1.4.1#");
					if (NestedElement != null) {
						self.AttributeCertificateRefsV2.LoadFromXML(NestedElement);
					}
				}
				NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AttributeRevocationRefs", FNamespaceURI);
				if (NestedElement != null) {
					self.AttributeRevocationRefs.LoadFromXML(NestedElement);
				}
			}
			NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "CertificateValues", FNamespaceURI);
			if (NestedElement != null) {
				self.CertificateValues.LoadFromXML(NestedElement);
			}
			NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "RevocationValues", FNamespaceURI);
			if (NestedElement != null) {
				self.RevocationValues.LoadFromXML(NestedElement);
			}
			if (FVersion != 1 && FVersion != 2) {
				NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AttrAuthoritiesCertValues", FNamespaceURI);
				if (NestedElement != null) {
					self.AttrAuthoritiesCertValues.LoadFromXML(NestedElement);
				}
				NestedElement = SBXMLSec.__Global.FindChildElementXAdES(Element, "AttributeRevocationValues", FNamespaceURI);
				if (NestedElement != null) {
					self.AttributeRevocationValues.LoadFromXML(NestedElement);
				}
			}
			// A second pass goes over all children in document order to collect the repeatable
			// elements. Nodes other than elements (NodeType 1 in the DOM) are skipped.
			try {
				Node = Element.FirstChild;
				while (Node != null) {
					if (Node.NodeType == 1) {
						// Lower-casing the local name makes the match case-insensitive. The
						// namespace is checked only for the V2 timestamps, the archive timestamps
						// and the validation data.
						TempStr = SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName);
						if (TempStr == "countersignature") {
							CounterSignature = new TElXMLCounterSignature(FVersion);
							// If loading fails, the new counter signature is freed before the
							// exception propagates, so the list never holds a partly loaded item.
							// Validation data below follows the same pattern.
							try {
								CounterSignature.LoadFromXML((TElXMLDOMElement) Node);
								FCounterSignatures.Add(CounterSignature);
							}
							catch (Exception) {
								object o;
								o = CounterSignature;
								SBUtils.__Global.FreeAndNil(ref o);
								CounterSignature = (TElXMLCounterSignature) o;
								throw;
							}
						}
						else if (TempStr == "signaturetimestamp") {
							__Global.LoadTimestamp(FSignatureTimestamps, (TElXMLDOMElement) Node, FVersion, "SignatureTimeStamp");
						}
						else if (TempStr == "sigandrefstimestamp") {
							__Global.LoadTimestamp(FSigAndRefsTimestamps, (TElXMLDOMElement) Node, FVersion, "SigAndRefsTimeStamp");
						}
						else if ((FSigAndRefsTimestampsV2 != null) && (TempStr == "sigandrefstimestampv2") && (Node.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")) {
							__Global.LoadTimestamp(FSigAndRefsTimestampsV2, (TElXMLDOMElement) Node, 4, "SigAndRefsTimeStampV2");
						}
						else if (TempStr == "refsonlytimestamp") {
							__Global.LoadTimestamp(FRefsOnlyTimestamps, (TElXMLDOMElement) Node, FVersion, "RefsOnlyTimeStamp");
						}
						else if ((FRefsOnlyTimestampsV2 != null) && (TempStr == "refsonlytimestampv2") && (Node.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")) {
							__Global.LoadTimestamp(FRefsOnlyTimestampsV2, (TElXMLDOMElement) Node, 4, "RefsOnlyTimeStampV2");
						}
						else if (TempStr == "archivetimestamp") {
							if (Node.NamespaceURI == FNamespaceURI) {
								__Global.LoadTimestamp(FArchiveTimestamps, (TElXMLDOMElement) Node, FVersion, "ArchiveTimeStamp");
							}
							else if ((FArchiveTimestampsV141 != null) && (Node.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#")) {
								__Global.LoadTimestamp(FArchiveTimestampsV141, (TElXMLDOMElement) Node, 4, "ArchiveTimeStamp");
							}
						}
						else if ((TempStr == "timestampvalidationdata") && (Node.NamespaceURI == "http://uri.etsi.org/01903/v1.4.1#") && (FTimeStampValidationDataList != null)) {
							TimeStampValidationData = new TElXMLTimeStampValidationData(4);
							try {
								TimeStampValidationData.LoadFromXML((TElXMLDOMElement) Node);
								FTimeStampValidationDataList.Add(TimeStampValidationData);
							}
							catch (Exception) {
								object o;
								o = TimeStampValidationData;
								SBUtils.__Global.FreeAndNil(ref o);
								TimeStampValidationData = (TElXMLTimeStampValidationData) o;
								throw;
							}
						}
					}
					Node = Node.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref TempStr);
			}
			// Picks the highest base form its members support, testing from the top down. Example:
			// CertificateValues plus one SignatureTimeStamp gives 7, because values are tested
			// before timestamps. With nothing present the form is 1 for version 1 and 3 otherwise.
			// Attribute references and attribute values do not affect this choice.
			if ((FArchiveTimestampsV141 != null) && (FArchiveTimestampsV141.Count > 0)) {
				self.XAdESForm = 8;
			}
			else if ((FArchiveTimestamps != null) && (FArchiveTimestamps.Count > 0)) {
				self.XAdESForm = 8;
			}
			else if (((FCertificateValues != null) && !FCertificateValues.IsEmpty()) || ((FRevocationValues != null) && !FRevocationValues.IsEmpty())) {
				self.XAdESForm = 7;
			}
			else if (((FSigAndRefsTimestamps != null) && (FSigAndRefsTimestamps.Count > 0)) || ((FRefsOnlyTimestamps != null) && (FRefsOnlyTimestamps.Count > 0))) {
				self.XAdESForm = 6;
			}
			else if (((FCompleteCertificateRefs != null) && !FCompleteCertificateRefs.IsEmpty()) || ((FCompleteRevocationRefs != null) && !FCompleteRevocationRefs.IsEmpty())) {
				self.XAdESForm = 5;
			}
			else if ((FSignatureTimestamps != null) && (FSignatureTimestamps.Count > 0)) {
				self.XAdESForm = 4;
			}
			else if (FVersion == 1) {
				self.XAdESForm = 1;
			}
			else {
				self.XAdESForm = 3;
			}
			// For versions other than 1 and 2, the base form is mapped through
			// XAdESFormToExtendedForm once per condition met: once for non-empty V2 certificate
			// references and once more for V2 timestamps. With V2 timestamps, any result other
			// than 14, 15 or 16 becomes 13. Without them, a form of 15 is lowered to 14.
			if (FVersion != 1 && FVersion != 2) {
				if ((FCompleteCertificateRefsV2 != null) && !FCompleteCertificateRefsV2.IsEmpty()) {
					self.XAdESForm = __Global.XAdESFormToExtendedForm(self.XAdESForm);
				}
				if (((FSigAndRefsTimestampsV2 != null) && (FSigAndRefsTimestampsV2.Count > 0)) || ((FRefsOnlyTimestampsV2 != null) && (FRefsOnlyTimestampsV2.Count > 0))) {
					self.XAdESForm = __Global.XAdESFormToExtendedForm(self.XAdESForm);
					if ((self.XAdESForm != 16) && (self.XAdESForm != 15) && (self.XAdESForm != 14)) {
						self.XAdESForm = 13;
					}
				}
				else if (self.XAdESForm == 15) {
					self.XAdESForm = 14;
				}
			}
		}

		/// <summary>
		/// Writes the Id, then the counter signatures for every form, then groups of members in a
		/// fixed order, returning after the last group the form includes. Example: form 5 writes
		/// counter signatures, signature timestamps and reference objects, then returns before the
		/// SigAndRefs timestamps. Forms absent from every early return, such as 8 and 16, write
		/// everything, including archive timestamps and validation data.
		/// </summary>
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
			TElXMLUnsignedSignatureProperties self = this;
			int i;
			TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			if (!((FVersion == 1 || FVersion == 2)) && (FID != null) && (FID.Length > 0)) {
				result["Id"] = FID;
			}
			// Loop bounds: with Count 0, stop is -1 and the body never runs. With Count 3, it runs
			// for i = 0, 1, 2 and ends when the post-increment compares 2 with stop.
			int stop = FCounterSignatures.Count - 1;
			i = 0;
			if (i <= stop) {
				do {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FCounterSignatures[i], Document);
				} while (i++ != stop);
			}
			if (((XAdESForm == 1) || (XAdESForm == 2) || (XAdESForm == 3) || (XAdESForm == 9) || (XAdESForm == 10))) {
				return result;
			}
			if (FSignatureTimestamps != null) {
				int stop0 = FSignatureTimestamps.Count - 1;
				i = 0;
				if (i <= stop0) {
					do {
						// Each timestamp's name is overwritten before it is appended, so the
						// output element name follows the list it sits in, not the name it was
						// loaded or created with.
						FSignatureTimestamps[i].FName = "SignatureTimeStamp";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FSignatureTimestamps[i], Document);
					} while (i++ != stop0);
				}
			}
			if (((self.XAdESForm == 4) || (self.XAdESForm == 11))) {
				return result;
			}
			// Within each group, both the original and the V2 members are written when non-empty,
			// whichever chain the form belongs to. Null or empty members are left out.
			if ((FCompleteCertificateRefs != null) && !FCompleteCertificateRefs.IsEmpty()) {
				TElXMLCustomFormatter.AppendElement(Formatter, result, FCompleteCertificateRefs, Document);
			}
			if ((FCompleteCertificateRefsV2 != null) && !FCompleteCertificateRefsV2.IsEmpty()) {
				TElXMLCustomFormatter.AppendElement(Formatter, result, FCompleteCertificateRefsV2, Document);
			}
			if ((FCompleteRevocationRefs != null) && !FCompleteRevocationRefs.IsEmpty()) {
				TElXMLCustomFormatter.AppendElement(Formatter, result, FCompleteRevocationRefs, Document);
			}
			// Attribute reference objects are skipped for version 1, matching the getters that
			// throw for it. The attribute values below are skipped for versions 1 and 2.
			if (FVersion != 1) {
				if ((FAttributeCertificateRefs != null) && !FAttributeCertificateRefs.IsEmpty()) {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FAttributeCertificateRefs, Document);
				}
				if ((FAttributeCertificateRefsV2 != null) && !FAttributeCertificateRefsV2.IsEmpty()) {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FAttributeCertificateRefsV2, Document);
				}
				if ((FAttributeRevocationRefs != null) && !FAttributeRevocationRefs.IsEmpty()) {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FAttributeRevocationRefs, Document);
				}
			}
			if (((self.XAdESForm == 5) || (self.XAdESForm == 12))) {
				return result;
			}
			if (FSigAndRefsTimestamps != null) {
				int stop1 = FSigAndRefsTimestamps.Count - 1;
				i = 0;
				if (i <= stop1) {
					do {
						FSigAndRefsTimestamps[i].FName = "SigAndRefsTimeStamp";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FSigAndRefsTimestamps[i], Document);
					} while (i++ != stop1);
				}
			}
			if (FSigAndRefsTimestampsV2 != null) {
				int stop2 = FSigAndRefsTimestampsV2.Count - 1;
				i = 0;
				if (i <= stop2) {
					do {
						FSigAndRefsTimestampsV2[i].FName = "SigAndRefsTimeStampV2";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FSigAndRefsTimestampsV2[i], Document);
					} while (i++ != stop2);
				}
			}
			if (FRefsOnlyTimestamps != null) {
				int stop3 = FRefsOnlyTimestamps.Count - 1;
				i = 0;
				if (i <= stop3) {
					do {
						FRefsOnlyTimestamps[i].FName = "RefsOnlyTimeStamp";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FRefsOnlyTimestamps[i], Document);
					} while (i++ != stop3);
				}
			}
			if (FRefsOnlyTimestampsV2 != null) {
				int stop4 = FRefsOnlyTimestampsV2.Count - 1;
				i = 0;
				if (i <= stop4) {
					do {
						FRefsOnlyTimestampsV2[i].FName = "RefsOnlyTimeStampV2";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FRefsOnlyTimestampsV2[i], Document);
					} while (i++ != stop4);
				}
			}
			if (((self.XAdESForm == 6) || (self.XAdESForm == 13))) {
				return result;
			}
			if ((FCertificateValues != null) && !FCertificateValues.IsEmpty()) {
				TElXMLCustomFormatter.AppendElement(Formatter, result, FCertificateValues, Document);
			}
			if ((FRevocationValues != null) && !FRevocationValues.IsEmpty()) {
				TElXMLCustomFormatter.AppendElement(Formatter, result, FRevocationValues, Document);
			}
			if (FVersion != 1 && FVersion != 2) {
				if ((FAttrAuthoritiesCertValues != null) && !FAttrAuthoritiesCertValues.IsEmpty()) {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FAttrAuthoritiesCertValues, Document);
				}
				if ((FAttributeRevocationValues != null) && !FAttributeRevocationValues.IsEmpty()) {
					TElXMLCustomFormatter.AppendElement(Formatter, result, FAttributeRevocationValues, Document);
				}
			}
			if (((self.XAdESForm == 7) || (self.XAdESForm == 14) || (self.XAdESForm == 15))) {
				return result;
			}
			if (FArchiveTimestamps != null) {
				int stop5 = FArchiveTimestamps.Count - 1;
				i = 0;
				if (i <= stop5) {
					do {
						FArchiveTimestamps[i].FName = "ArchiveTimeStamp";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FArchiveTimestamps[i], Document);
					} while (i++ != stop5);
				}
			}
			// V141 archive timestamps are written after the others and under the same element
			// name.
			if (FArchiveTimestampsV141 != null) {
				int stop6 = FArchiveTimestampsV141.Count - 1;
				i = 0;
				if (i <= stop6) {
					do {
						FArchiveTimestampsV141[i].FName = "ArchiveTimeStamp";
						TElXMLCustomFormatter.AppendElement(Formatter, result, FArchiveTimestampsV141[i], Document);
					} while (i++ != stop6);
				}
			}
			if (FTimeStampValidationDataList != null) {
				int stop7 = FTimeStampValidationDataList.Count - 1;
				i = 0;
				if (i <= stop7) {
					do {
						TElXMLCustomFormatter.AppendElement(Formatter, result, FTimeStampValidationDataList[i], Document);
					} while (i++ != stop7);
				}
			}
			return result;
		}

		/// <summary>
		/// The getter returns the stored form; the setter applies SetXAdESForm's version rules and
		/// throws on a rejected value.
		/// </summary>
		public short XAdESForm {
			get {
				return FXAdESForm;
			}
			set {
				TElXMLUnsignedSignatureProperties self = this;
				self.SetXAdESForm(value);
			}
		}

		/// <summary>
		/// The getter returns the field with no version check; the setter goes through SetID, which
		/// throws for versions 1 and 2.
		/// </summary>
		public string ID {
			get {
				return FID;
			}
			set {
				TElXMLUnsignedSignatureProperties self = this;
				self.SetID(value);
			}
		}

		/// <summary>
		/// There is no setter, so the list created in the constructor stays in place for the
		/// object's lifetime.
		/// </summary>
		public TElXMLCounterSignatureList CounterSignatures {
			get {
				return FCounterSignatures;
			}
		}

		/// <summary>
		/// No lazy creation here: it returns null for versions outside 1 to 4.
		/// </summary>
		public TElXMLCustomTimestampList SignatureTimestamps {
			get {
				return FSignatureTimestamps;
			}
		}

		/// <summary>
		/// The getter creates the object on first use. The setter stores the given object directly
		/// with no version check, and Clear and Destroy then free whatever object the field holds.
		/// </summary>
		public TElXMLCompleteCertificateRefs CompleteCertificateRefs {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetCompleteCertificateRefs();
			}
			set {
				FCompleteCertificateRefs = value;
			}
		}

		public TElXMLCompleteRevocationRefs CompleteRevocationRefs {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetCompleteRevocationRefs();
			}
			set {
				FCompleteRevocationRefs = value;
			}
		}

		/// <summary>
		/// The setter skips the version check that the getter applies, but SaveToXML still leaves
		/// this member out for version 1.
		/// </summary>
		public TElXMLCompleteCertificateRefs AttributeCertificateRefs {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetAttributeCertificateRefs();
			}
			set {
				FAttributeCertificateRefs = value;
			}
		}

		public TElXMLCompleteRevocationRefs AttributeRevocationRefs {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetAttributeRevocationRefs();
			}
			set {
				FAttributeRevocationRefs = value;
			}
		}

		public TElXMLCustomTimestampList SigAndRefsTimestamps {
			get {
				return FSigAndRefsTimestamps;
			}
		}

		public TElXMLCustomTimestampList RefsOnlyTimestamps {
			get {
				return FRefsOnlyTimestamps;
			}
		}

		public TElXMLCertificateValues CertificateValues {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetCertificateValues();
			}
			set {
				FCertificateValues = value;
			}
		}

		public TElXMLRevocationValues RevocationValues {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetRevocationValues();
			}
			set {
				FRevocationValues = value;
			}
		}

		public TElXMLCertificateValues AttrAuthoritiesCertValues {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetAttrAuthoritiesCertValues();
			}
			set {
				FAttrAuthoritiesCertValues = value;
			}
		}

		public TElXMLRevocationValues AttributeRevocationValues {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetAttributeRevocationValues();
			}
			set {
				FAttributeRevocationValues = value;
			}
		}

		public TElXMLCustomTimestampList ArchiveTimestamps {
			get {
				return FArchiveTimestamps;
			}
		}

		/// <summary>
		/// Null for versions other than 3 and 4, since only that constructor branch creates it.
		/// </summary>
		public TElXMLCustomTimestampList ArchiveTimestampsV141 {
			get {
				return FArchiveTimestampsV141;
			}
		}

		public TElXMLTimeStampValidationDataList TimeStampValidationDataList {
			get {
				return FTimeStampValidationDataList;
			}
		}

		/// <summary>
		/// The getter throws for versions 1 and 2. The setter stores the value with no check, and
		/// SaveToXML writes a non-empty list whatever the version.
		/// </summary>
		public TElXMLCertIDListV2 CompleteCertificateRefsV2 {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetCompleteCertificateRefsV2();
			}
			set {
				FCompleteCertificateRefsV2 = value;
			}
		}

		public TElXMLCertIDListV2 AttributeCertificateRefsV2 {
			get {
				TElXMLUnsignedSignatureProperties self = this;
				return self.GetAttributeCertificateRefsV2();
			}
			set {
				FAttributeCertificateRefsV2 = value;
			}
		}

		public TElXMLCustomTimestampList SigAndRefsTimestampsV2 {
			get {
				return FSigAndRefsTimestampsV2;
			}
		}

		public TElXMLCustomTimestampList RefsOnlyTimestampsV2 {
			get {
				return FRefsOnlyTimestampsV2;
			}
		}

  public new class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass {
    public new static readonly TElXMLUnsignedSignatureProperties.MetaClass Instance;
    protected MetaClass() : base() {
    }

    static MetaClass() {
      Instance = new TElXMLUnsignedSignatureProperties.MetaClass();
    }

    public override System.Type ActualType() {
      return typeof(TElXMLUnsignedSignatureProperties);
    }

    public object @new(short AVersion) {
      return new TElXMLUnsignedSignatureProperties(AVersion);
    }

    public object @new(short AVersion, string AName) {
      return new TElXMLUnsignedSignatureProperties(AVersion, AName);
    }

    public override object @new(short AVersion, string AName, bool SupportedV141) {
      return new TElXMLUnsignedSignatureProperties(AVersion, AName, SupportedV141);
    }
  }

  /// <summary>
  /// Returns the shared MetaClass instance rather than building a new one per call.
  /// </summary>
  public override TElXMLAdESElement.MetaClass GetMetaClass() {
    return SBXMLAdES.TElXMLUnsignedSignatureProperties.MetaClass.Instance;
  }
}

}
