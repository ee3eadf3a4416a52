using System;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBUtils;
using SBKMIPKeyStructures;
using SBKMIPFunctionalitiesCommon;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPAttributes {
	/// <summary>
	/// Class for the Application Specific Information object attribute.
	/// </summary>
	public class TElKMIPApplicationSpecificInformationAttribute : TElKMIPAttribute {
		
		#region Class-specific methods and properties
		protected internal string FApplicationNamespace;
		protected internal string FApplicationData;
		#endregion
		
		#region Public methods
		protected internal override void Clear() {
			base.Clear();
			FApplicationNamespace = "";
			FApplicationData = "";
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPApplicationSpecificInformationAttribute.
		/// </summary>
		/// <param name="ApplicationNamespace">Application Namespace.</param>
		/// <param name="ApplicationData">Additional Data.</param>
		/// <param name="Index">Application. Index.</param>
		public TElKMIPApplicationSpecificInformationAttribute(string ApplicationNamespace = "", string ApplicationData = "", int Index = 0) : base()
		{
			FApplicationNamespace = ApplicationNamespace;
			FApplicationData = ApplicationData;
			FIndex = Index;
			FName = "Application Specific Information";
			FMultiple = true;
		}
		
		/// <summary>
		/// Returns true if the Application Specific Information is set.
		/// </summary>
		/// <returns></returns>
		public override bool IsSet() {
			// Only the namespace is required; an attribute with a namespace and empty data still
			// counts as set. Application Data is optional and is left out of the saved node when
			// empty.
			bool result = base.IsSet() && (FApplicationNamespace != "");
			return result;
		}
		
		/// <summary>
		/// Saves the Application Specific Information Attribute Structure into the node.
		/// </summary>
		/// <param name="ANode">The node to fill.</param>
		/// <param name="SaveIndex">Whether to save index.</param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true ) {
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			
			int n = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_APPLICATION_NAMESPACE, SB_KMIP_TYPE_TEXT_STRING, FApplicationNamespace));
			// An empty Application Data string is not written at all. Loading such a node leaves
			// FApplicationData as the empty string set by Clear, so a save and load round trip
			// keeps it the same.
			if (FApplicationData != "") {
				ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_APPLICATION_DATA, SB_KMIP_TYPE_TEXT_STRING, FApplicationData));
			}

		}
		
		/// <summary>
		/// Loads the Attribute data from the specified node. 
		/// </summary>
		/// <param name="ANode">The node to load from.</param>
		public override void LoadFromNode(TElKMIPNode ANode) {
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE)) {
				Clear();
				int i;
				// LoadFromBaseNode returns the index of the Attribute Value child, or a negative
				// number when there is none. A negative result is treated as malformed input.
				int idx = LoadFromBaseNode(ANode);
				if (idx >= 0) {
					TElKMIPNode r = ANode[idx];
					// _stop is the last child index. For zero children it is -1, and the guard
					// below skips the do-while loop, which would otherwise run once and index past
					// the end.
					int _stop = r.ChildNodesCount - 1;
					i = 0;
					if (i <= _stop) {
						do {
							// Children are matched by tag in any order. If a tag is repeated, the
							// last occurrence wins, and unknown tags are ignored.
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_APPLICATION_NAMESPACE)) {
								FApplicationNamespace = r[i].ValueAsString;
							}
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_APPLICATION_DATA)) {
								FApplicationData = r[i].ValueAsString;
							}

							i++;
						} while (!(i == _stop + 1));
					}
				} else {
					throw new EElKMIPError("Invalid Attribute");
				}

				// The check is run again after loading, so a node with no namespace is rejected
				// even though its tag and structure were valid.
				if (!IsSet()) {
					throw new EElKMIPError("Invalid Attribute");
				}
			} else {
				throw new EElKMIPError("Wrong Tag Name");
			}

		}
		
		/// <summary>
		/// Assigns data and properties from another Application Specific Information object.
		/// </summary>
		/// <param name="Source">Source object.</param>
		public override void Assign(TElKMIPAttribute Source) {
			// Assign accepts only the same concrete class. Any other attribute type throws before
			// the base state is touched, so a failed assign leaves this object unchanged.
			if (!(Source is TElKMIPApplicationSpecificInformationAttribute)) {
				throw new EElKMIPError("Invalid type cast");
			}
			
			base.Assign(Source);
			FApplicationNamespace = (Source as TElKMIPApplicationSpecificInformationAttribute).ApplicationNamespace;
			FApplicationData = (Source as TElKMIPApplicationSpecificInformationAttribute).ApplicationData;
		}
		
		/// <summary>
		/// Application Namespace Type.
		/// </summary>
		public string ApplicationNamespace {
			get { return FApplicationNamespace; }
			set { FApplicationNamespace = value; }
		}
		
		/// <summary>
		/// Application Data.
		/// </summary>
		public string ApplicationData {
			get { return FApplicationData; }
			set { FApplicationData = value; }
		}
		#endregion
	}
	
	/// <summary>
	/// Class for the Alternative Name object attribute.
	/// </summary>
	public class TElKMIPAlternativeNameAttribute : TElKMIPAttribute {
		
		#region Class-specific methods and properties
		protected internal string FNameValue;
		protected internal int FNameType;
		/// <summary>
		/// Alternative name types are limited to 1 through 7. Zero is kept as the "unset" value
		/// that Clear writes, and the setter rejects it.
		/// </summary>
		protected internal void SetNameType(int Value) {
			if ((Value >= 1 && Value <= 7)) {
				FNameType = Value;
			} else {
				throw new EElKMIPError("Unknown Alternative Name Type");
			}
		}
		#endregion
		
		#region Public methods
		protected internal override void Clear() {
			base.Clear();
			FNameType = 0;
			FNameValue = "";
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPAlternativeNameAttribute.
		/// </summary>
		public TElKMIPAlternativeNameAttribute() : base()
		{
			// Clear runs first so the name type starts at 0. The parameterised constructor then
			// goes through SetNameType, so an out-of-range type throws during construction.
			Clear();
			FName = "Alternative Name";
			FMultiple = true;
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPAlternativeNameAttribute.
		/// </summary>
		/// <param name="NameValue"></param>
		/// <param name="NameType"></param>
		/// <param name="Index"></param>
		public TElKMIPAlternativeNameAttribute(string NameValue, int NameType, int Index = 0) : this()
		{
			FNameValue = NameValue;
			SetNameType(NameType);
			FIndex = Index;
		}
		
		/// <summary>
		/// Returns true if the Alternative Name is set.
		/// </summary>
		/// <returns></returns>
		public override bool IsSet() {
			// Both a type and a non-empty value are needed. A fresh instance from the
			// parameterless constructor is therefore not set until both are assigned.
			bool result = base.IsSet() && ((FNameType > 0) && (FNameValue != ""));
			return result;
		}
		
		/// <summary>
		/// Saves the Alternative Name Attribute Structure into the node.
		/// </summary>
		/// <param name="ANode">The node to fill.</param>
		/// <param name="SaveIndex">Whether to save index.</param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true ) {
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			
			int n = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE, SB_KMIP_TYPE_TEXT_STRING, FNameValue));
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE, SB_KMIP_TYPE_ENUMERATION, FNameType, null));
		}
		
		/// <summary>
		/// Loads the Attribute data from the specified node. 
		/// </summary>
		/// <param name="ANode">The node to load from.</param>
		public override void LoadFromNode(TElKMIPNode ANode) {
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE)) {
				Clear();
				int i;
				int idx = LoadFromBaseNode(ANode);
				if (idx >= 0) {
					TElKMIPNode r = ANode[idx];
					int _stop = r.ChildNodesCount - 1;
					i = 0;
					if (i <= _stop) {
						do {
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE)) {
								int _id = r[i].ValueAsInteger;
								// This range test repeats the one in SetNameType. An out-of-range
								// type from the wire throws the same error as a bad value set in
								// code.
								if ((_id >= 1 && _id <= 7)) {
									SetNameType(_id);
								} else {
									throw new EElKMIPError("Unknown Alternative Name Type");
								}
							}
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE)) {
								FNameValue = r[i].ValueAsString;
							}

							i++;
						} while (!(i == _stop + 1));
					}
				} else {
					throw new EElKMIPError("Invalid Attribute");
				}

				if (!IsSet()) {
					throw new EElKMIPError("Invalid Attribute");
				}
			} else {
				throw new EElKMIPError("Wrong Tag Name");
			}

		}

		/// <summary>
		/// Assigns data and properties from another Alternative Name object.
		/// </summary>
		/// <param name="Source">Source object.</param>
		public override void Assign(TElKMIPAttribute Source) {
			if (!(Source is TElKMIPAlternativeNameAttribute)) {
				throw new EElKMIPError("Invalid type cast");
			}
			
			base.Assign(Source);
			FNameValue = (Source as TElKMIPAlternativeNameAttribute).NameValue;
			// The type is copied straight into the field without SetNameType. Copying from an
			// unset source therefore carries 0 across instead of throwing.
			FNameType = (Source as TElKMIPAlternativeNameAttribute).NameType;
		}
		
		/// <summary>
		/// Name Value.
		/// </summary>
		public string NameValue {
			get { return FNameValue; }
			set { FNameValue = value; }
		}
		
		/// <summary>
		/// Name Type.
		/// </summary>
		public int NameType {
			get { return FNameType; }
			set { SetNameType(value); }
		}
		#endregion
	}
	
	/// <summary>
	/// Class for the Key Value Location object attribute.
	/// </summary>
	public class TElKMIPKeyValueLocationAttribute : TElKMIPAttribute {
		
		#region Class-specific methods and properties
		protected internal string FLocationValue;
		protected internal int FLocationType;
		protected internal void SetLocationType(int Value) {
			// Only location types 1 and 2 are accepted. Zero marks an unset location.
			if ((Value >= 1 && Value <= 2)) {
				FLocationType = Value;
			} else {
				throw new EElKMIPError("Unknown Key Value Location Type");
			}
		}
		#endregion
		
		#region Public methods
		protected internal override void Clear() {
			base.Clear();
			FLocationType = 0;
			FLocationValue = "";
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPKeyValueLocationAttribute.
		/// </summary>
		public TElKMIPKeyValueLocationAttribute() : base()
		{
			Clear();
			FName = "Key Value Location";
			FMultiple = true;
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPKeyValueLocationAttribute.
		/// </summary>
		/// <param name="LocationValue"></param>
		/// <param name="LocationType"></param>
		/// <param name="Index"></param>
		public TElKMIPKeyValueLocationAttribute(string LocationValue, int LocationType, int Index = 0) : this()
		{
			FLocationValue = LocationValue;
			// The value is stored before the type is checked. If the type is rejected, the
			// constructor throws and the half-built object is discarded.
			SetLocationType(LocationType);
			FIndex = Index;
		}
		
		/// <summary>
		/// Returns true if the Key Value Location is set.
		/// </summary>
		/// <returns></returns>
		public override bool IsSet() {
			bool result = base.IsSet() && ((FLocationType > 0) && (FLocationValue != ""));
			return result;
		}
		
		/// <summary>
		/// Saves the Key Value Location Attribute Structure into the node.
		/// </summary>
		/// <param name="ANode">The node to fill.</param>
		/// <param name="SaveIndex">Whether to save index.</param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true ) {
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			
			int n = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE, SB_KMIP_TYPE_TEXT_STRING, FLocationValue));
			ANode[n].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE, SB_KMIP_TYPE_ENUMERATION, FLocationType, null));
		}
		
		/// <summary>
		/// Loads the Attribute data from the specified node. 
		/// </summary>
		/// <param name="ANode">The node to load from.</param>
		public override void LoadFromNode(TElKMIPNode ANode) {
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE)) {
				Clear();
				int i;
				int idx = LoadFromBaseNode(ANode);
				if (idx >= 0) {
					TElKMIPNode r = ANode[idx];
					int _stop = r.ChildNodesCount - 1;
					i = 0;
					if (i <= _stop) {
						do {
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE)) {
								int _id = r[i].ValueAsInteger;
								// This repeats the 1 to 2 range test in SetLocationType, so an
								// invalid type read from a node throws just like an invalid type
								// set in code.
								if ((_id >= 1 && _id <= 2)) {
									SetLocationType(_id);
								} else {
									throw new EElKMIPError("Unknown Key Value Location Type");
								}
							}
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE)) {
								FLocationValue = r[i].ValueAsString;
							}

							i++;
						} while (!(i == _stop + 1));
					}
				} else {
					throw new EElKMIPError("Invalid Attribute");
				}

				if (!IsSet()) {
					throw new EElKMIPError("Invalid Attribute");
				}
			} else {
				throw new EElKMIPError("Wrong Tag Name");
			}

		}
		
		/// <summary>
		/// Checks if the Object with specified type can have the Key Value Location Attribute.
		/// </summary>
		/// <param name="ObjectType"></param>
		/// <returns></returns>
		public override bool IsSupportedObject(int ObjectType) {
			// Only object types 2, 4, 5 and 7 may carry this attribute. Every other type,
			// including 0, reports as unsupported.
			bool result;
			result = (
				ObjectType == 2 || ObjectType == 4 ||
				ObjectType == 5 || ObjectType == 7);
			return result;
		}
		
		/// <summary>
		/// Assigns data and properties from another Key Value Location object.
		/// </summary>
		/// <param name="Source">Source object.</param>
		public override void Assign(TElKMIPAttribute Source) {
			if (!(Source is TElKMIPKeyValueLocationAttribute)) {
				throw new EElKMIPError("Invalid type cast");
			}
			
			base.Assign(Source);
			FLocationValue = (Source as TElKMIPKeyValueLocationAttribute).LocationValue;
			// Like the alternative name copy, this bypasses the setter, so a source type of 0 is
			// copied without an error.
			FLocationType = (Source as TElKMIPKeyValueLocationAttribute).LocationType;
		}
		
		/// <summary>
		/// Location Value.
		/// </summary>
		public string LocationValue {
			get { return FLocationValue; }
			set { FLocationValue = value; }
		}
		
		/// <summary>
		/// Location Type.
		/// </summary>
		public int LocationType {
			get { return FLocationType; }
			set { SetLocationType(value); }
		}
		#endregion
	}
	
	/// <summary>
	/// Class for the RNG Parameters object attribute.
	/// </summary>
	public class TElKMIPRNGParametersAttribute : TElKMIPAttribute {
		
		#region Class-specific properties and methods
		protected internal TElKMIPRNGParameters FPRNGParameters;
		
		protected internal int GetRNGAlgorithm() {
			int result = FPRNGParameters.RNGAlgorithm;
			return result;
		}
		protected internal int GetCryptographicAlgorithm() {
			int result = FPRNGParameters.CryptographicAlgorithm;
			return result;
		}
		protected internal int GetCryptographicLength() {
			int result = FPRNGParameters.CryptographicLength;
			return result;
		}
		protected internal int GetHashingAlgorithm() {
			int result = FPRNGParameters.HashingAlgorithm;
			return result;
		}
		protected internal int GetDRBGAlgorithm() {
			int result = FPRNGParameters.DRBGAlgorithm;
			return result;
		}
		protected internal int GetRecommendedCurve() {
			int result = FPRNGParameters.RecommendedCurve;
			return result;
		}
		protected internal int GetFIPS186Variation() {
			int result = FPRNGParameters.FIPS186Variation;
			return result;
		}
		protected internal bool GetPredictionResistance() {
			bool result = FPRNGParameters.PredictionResistance;
			return result;
		}
		protected internal void SetRNGAlgorithm(int Value) {
			FPRNGParameters.RNGAlgorithm = Value;
		}
		protected internal void SetCryptographicAlgorithm(int Value) {
			FPRNGParameters.CryptographicAlgorithm = Value;
		}
		protected internal void SetCryptographicLength(int Value) {
			FPRNGParameters.CryptographicLength = Value;
		}
		protected internal void SetHashingAlgorithm(int Value) {
			FPRNGParameters.HashingAlgorithm = Value;
		}
		protected internal void SetDRBGAlgorithm(int Value) {
			FPRNGParameters.DRBGAlgorithm = Value;
		}
		protected internal void SetRecommendedCurve(int Value) {
			FPRNGParameters.RecommendedCurve = Value;
		}
		protected internal void SetFIPS186Variation(int Value) {
			FPRNGParameters.FIPS186Variation = Value;
		}
		protected internal void SetPredictionResistance(bool Value) {
			FPRNGParameters.PredictionResistance = Value;
		}
		#endregion
		
		#region Public methods and properties
		protected internal override void Clear() {
			base.Clear();
			// The parameters object is reused, not replaced. It must already exist, so Clear may
			// only run after the constructor has created it.
			FPRNGParameters.Clear();
		}
		
		/// <summary>
		/// Creates an instace of TElKMIPRNGParametersAttribute.
		/// </summary>
		public TElKMIPRNGParametersAttribute() : base()
		{
			// The base constructor runs before FPRNGParameters is assigned. Any base logic that
			// reaches this class's Clear at that point would find the field still null.
			FName = "Random Number Generator";
			FReadOnly = true;
			FPRNGParameters = new TElKMIPRNGParameters();
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPRNGParametersAttribute.
		/// </summary>
		/// <param name="RNGAlgorithm"></param>
		public TElKMIPRNGParametersAttribute(int RNGAlgorithm) : this()
		{
			FPRNGParameters.RNGAlgorithm = RNGAlgorithm;
		}

		/// <summary>
		/// Destroys the TElKMIPRNGParametersAttribute object and frees all allocated resourses.
		/// </summary>
		public override void Destroy() {
			// The parameters object is released before the base teardown; the local object
			// variable is needed because FreeAndNil takes a ref object, and the field is then
			// written back as null.
			object LocalObject = FPRNGParameters; FreeAndNil(ref LocalObject); FPRNGParameters = (TElKMIPRNGParameters)LocalObject;
			base.Destroy();
		}
		
		/// <summary>
		/// Checks if the RNG Parameters attributes is set.
		/// </summary>
		/// <returns></returns>
		public override bool IsSet() {
			bool result = base.IsSet() && FPRNGParameters.IsSet();
			return result;
		}

		/// <summary>
		/// Saves the RNG Parameters attribute into the specified node.
		/// </summary>
		/// <param name="ANode">The node to fill.</param>
		/// <param name="SaveIndex">Whether to save index.</param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true ) {
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Attribute");
			}
			
			base.SaveToNode(ANode, SaveIndex);
			int n = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE));
			// The RNG parameters are written into a fresh child of the Attribute Value node. The
			// empty child is created first and its index is used at once, so the parameters object
			// fills that slot itself.
			FPRNGParameters.SaveToNode(ANode[n][ANode[n].AddChildNode(null)]);
		}

		/// <summary>
		/// Loads the Attribute from the node.
		/// </summary>
		/// <param name="ANode">The source node.</param>
		public override void LoadFromNode(TElKMIPNode ANode) {
			if (CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE)) {
				Clear();
				int i;
				int idx = LoadFromBaseNode(ANode);
				if (idx >= 0) {
					TElKMIPNode r = ANode[idx];
					int _stop = r.ChildNodesCount - 1;
					i = 0;
					if (i <= _stop) {
						do {
							// Only an RNG Parameters child is read. If there are several, each one
							// loads into the same object in turn, and the last one decides the
							// outcome.
							if (CompareContent(r[i].TagName, SB_KMIP_TAG_RNG_PARAMETERS)) {
								FPRNGParameters.LoadFromNode(r[i]);
							}

							i++;
						} while (!(i == _stop + 1));
					}
				} else {
					throw new EElKMIPError("Invalid Attribute");
				}

				if (!IsSet()) {
					throw new EElKMIPError("Invalid Attribute");
				}
			} else {
				throw new EElKMIPError("Wrong Tag Name");
			}

		}

		/// <summary>
		/// Assigns the contents of another TElKMIPRNGParametersAttribute to this object.
		/// </summary>
		/// <param name="Source">Source object.</param>
		public override void Assign(TElKMIPAttribute Source) {
			if (!(Source is TElKMIPRNGParametersAttribute)) {
				throw new EElKMIPError("Invalid type cast");
			}
			
			base.Assign(Source);
			// The source's parameter object is copied into this instance's own object rather than
			// shared, so each attribute keeps ownership of its parameters.
			FPRNGParameters.Assign((Source as TElKMIPRNGParametersAttribute).FPRNGParameters);
		}
		
		/// <summary>
		/// RNG Algorithm.
		/// </summary>
		public int RNGAlgorithm {
			get { return GetRNGAlgorithm(); }
			set { SetRNGAlgorithm(value); }
		}
		
		/// <summary>
		/// Cryptographic Algorithm.
		/// </summary>
		public int CryptographicAlgorithm {
			get { return GetCryptographicAlgorithm(); }
			set { SetCryptographicAlgorithm(value); }
		}
		
		/// <summary>
		/// Cryptographic Length.
		/// </summary>
		public int CryptographicLength {
			get { return GetCryptographicLength(); }
			set { SetCryptographicLength(value); }
		}
		
		/// <summary>
		/// Hashing Algorithm.
		/// </summary>
		public int HashingAlgorithm {
			get { return GetHashingAlgorithm(); }
			set { SetHashingAlgorithm(value); }
		}
		
		/// <summary>
		/// DRBG Algorithm.
		/// </summary>
		public int DRBGAlgorithm {
			get { return GetDRBGAlgorithm(); }
			set { SetDRBGAlgorithm(value); }
		}
		
		/// <summary>
		/// Recommended Curve.
		/// </summary>
		public int RecommendedCurve {
			get { return GetRecommendedCurve(); }
			set { SetRecommendedCurve(value); }
		}
		
		/// <summary>
		/// FIPS 186 Variation.
		/// </summary>
		public int FIPS186Variation {
			get { return GetFIPS186Variation(); }
			set { SetFIPS186Variation(value); }
		}
		
		/// <summary>
		/// Prediction Resistance.
		/// </summary>
		public bool PredictionResistance {
			get { return GetPredictionResistance(); }
			set { SetPredictionResistance(value); }
		}
		#endregion
	}
	
	/// <summary>
	/// This gives the namespace's global helpers a class name of their own.
	/// </summary>
	public class Unit : __Global {}
	
	/// <summary>
	/// Class for the Revocation Reason object attribute.
	/// </summary>
	public class TElKMIPRevocationReason : TSBDisposableBase {
		
		#region Class-specific methods and properties
		protected internal int FReasonCode;
		protected internal string FMessage;
		protected internal void SetReasonCode(int Value) {
			// Revocation reason codes are limited to 1 through 7. A value of 0 means no reason is
			// set.
			if ((Value >= 1 && Value <= 7)) {
				FReasonCode = Value;
			} else {
				throw new EElKMIPError("Unknown Revocation Reason Code");
			}
		}
		#endregion
		
		#region Public methods
		
		/// <summary>
		/// Creates an instance of TElKMIPRevocationReason.
		/// </summary>
		public TElKMIPRevocationReason() : base()
		{
			Clear();
		}
		
		/// <summary>
		/// Creates an instance of TElKMIPRevocationReason.
		/// </summary>
		/// <param name="ReasonCode"></param>
		public TElKMIPRevocationReason(int ReasonCode) : this()
		{
			// An out-of-range code throws here, after Clear has already reset the fields.
			SetReasonCode(ReasonCode);
		}
		
		/// <summary>
		/// Clears the Revocation Reason.
		/// </summary>
		public void Clear() {
			FReasonCode = 0;
			FMessage = "";
		}
		
		/// <summary>
		/// Checks if the Revocation Reason is set.
		/// </summary>
		/// <returns></returns>
		public bool IsSet() {
			bool result = FReasonCode > 0;
			return result;
		}

		/// <summary>
		/// Saves the Revocation Reason structure into the specified node.
		/// </summary>
		/// <param name="ANode">The node to fill.</param>
		/// <param name="AsAttributeValue">Whether to save as the Attribute Value subnode.</param>
		public void SaveToNode(TElKMIPNode ANode, bool AsAttributeValue = false ) {
			if (!IsSet()) {
				throw new EElKMIPError("Invalid Revocation Reason");
			}
			
			// The same structure can be written under either of two tags. The caller chooses the
			// tag, and the same flag must be passed to LoadFromNode for the tag check to match.
			if (AsAttributeValue) {
				ANode.TagName = SB_KMIP_TAG_ATTRIBUTE_VALUE;
			} else {
				ANode.TagName = SB_KMIP_TAG_REVOCATION_REASON;
			}
			
			// The node is turned into a structure in place. Any tag, type or children it already
			// had are not removed, so callers should pass a fresh node.
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_REASON_CODE, SB_KMIP_TYPE_ENUMERATION, FReasonCode, null));
			// An empty message is left out. After loading, a missing message reads back as the
			// empty string set by Clear.
			if (FMessage != "") {
				ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_MESSAGE, SB_KMIP_TYPE_TEXT_STRING, FMessage));
			}

		}
		
		/// <summary>
		/// Loads the Revocation Reason structure from the specified node.
		/// </summary>
		/// <param name="ANode">The node to load from.</param>
		/// <param name="AsAttributeValue">Whether to load from the Attribute Value.</param>
		public void LoadFromNode(TElKMIPNode ANode, bool AsAttributeValue = false ) {
			if ((AsAttributeValue && CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE_VALUE)) || (!AsAttributeValue && CompareContent(ANode.TagName, SB_KMIP_TAG_REVOCATION_REASON))) {
				Clear();
				int i;
				int _id;
				// Here the children are read straight from ANode, not from an Attribute Value
				// child, because the attribute wrapper is handled by the caller.
				int _stop = ANode.ChildNodesCount - 1;
				i = 0;
				if (i <= _stop) {
					do {
						if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_REVOCATION_REASON_CODE)) {
							_id = ANode[i].ValueAsInteger;
							if ((_id >= 1 && _id <= 7)) {
								SetReasonCode(_id);
							} else {
								throw new EElKMIPError("Unknown Revocation Reason Code");
							}
						}
						if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_REVOCATION_MESSAGE)) {
							FMessage = ANode[i].ValueAsString;
						}

						i++;
					} while (!(i == _stop + 1));
				}

				// A structure with only a message and no reason code is rejected.
				if (!IsSet()) {
					throw new EElKMIPError("Invalid Cryptographic Parameters");
				}
			} else {
				throw new EElKMIPError("Wrong Tag Name");
			}

		}

		/// <summary>
		/// Assigns the contents of the supplied Revocation Reason structure.
		/// </summary>
		/// <param name="Source">Source object.</param>
		public void Assign(TElKMIPRevocationReason Source) {
			// Both fields are copied with no range check, so an unset source copies its code of 0
			// as it is.
			FReasonCode = Source.ReasonCode;
			FMessage = Source.Message;
		}
		
		/// <summary>
		/// Revocation Reason Code.
		/// </summary>
		public int ReasonCode {
			get { return FReasonCode; }
			set { SetReasonCode(value); }
		}
		
		/// <summary>
		/// Revocation Message.
		/// </summary>
		public string Message {
			get { return FMessage; }
			set { FMessage = value; }
		}
		#endregion
	}
}
