namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
	{
		///<summary>
		///Sets a Validate server response.
		///</summary>
		///<param name="ResultStatus">Indicates the success or failure of the request. Can be one of the TSBKMIPResultStatus constants.</param>
		///<param name="ValidityIndicator">Indicates whether the certificate chain was deemed valid by the server. Can be one of the TSBKMIPValidityIndicator constants.</param>
		///<param name="UniqueID">Must be equal to the Unique Identifier attribute from an existing managed cryptographic object. Returned only in case of success. </param>
		///<param name="MessageExtension">Specifies an extension to be added to the message. If no extension is required, set MessageExtension.Tag property to KMIPConst_MessageExtensionTag. Supported in KMIP 1.1 and higher. </param>
		///<param name="AsynchronousCorrelationValue">Specifies a correlation value to be added to the message and used for identifying asynchronously executed batch items. Supported in KMIP 1.1 and higher.</param>
		///<remarks>Call this method within the OnValidate event handler. </remarks>
		public void Validate(int ResultStatus, int ValidityIndicator, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int index;
			// All tracing is skipped when no dumper is installed or its level is zero, so none of
			// these strings are built in that case. Tracing only reads the arguments and never
			// changes the response.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (string)"Creating response message with result for Validate request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (string)("ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (string)("ValidityIndicator: " + SBStrUtils.__Global.IntToStr(ValidityIndicator)));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (string)"UniqueID:");
				// A null UniqueID is traced with length 0 rather than dereferenced, so a failed
				// result without an identifier can still be logged.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (byte[])UniqueID, (int)0, (int)((UniqueID == null) ? 0 : UniqueID.Length));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (string)"Asynchronous Correlation Value:");
				// Same null handling as for UniqueID: a missing correlation value is written as
				// zero bytes.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Validate", (byte[])AsynchronousCorrelationValue, (int)0, (int)((AsynchronousCorrelationValue == null) ? 0 : AsynchronousCorrelationValue.Length));
			}
			// Adds a batch item to the shared response message and returns its position; every
			// later step addresses the item through this index. The response is cast to
			// TElKMIPValidateResponse, so the item created for this operation code must be of that
			// type, otherwise the cast yields null and setting ValidityIndicator throws.
			index = FResponseMessage.AddBatchItem(23, ResultStatus);
			FResponseMessage[index].UniqueID = (byte[])UniqueID;
			((SBKMIPOperations.TElKMIPValidateResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPValidateResponse)).ValidityIndicator = (int)ValidityIndicator;
			// A null MessageExtension leaves whatever extension the new item already has
			// untouched, rather than overwriting it with null.
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = (SBKMIPOperations.TElKMIPMessageExtension)MessageExtension;
			}
			// Unlike MessageExtension, the correlation value is assigned even when null, so
			// passing null clears it on the item.
			FResponseMessage[index].AsynchronousCorrelationValue = (byte[])AsynchronousCorrelationValue;
			// The item is checked only after every field has been set, so IsSet sees the final
			// state. If it reports missing data the item is removed before throwing, so a rejected
			// call leaves the response message as it was before the call instead of holding a
			// half-filled batch item.
			if (!FResponseMessage[index].IsSet())
			{
				// Removal must come before the throw; once the exception propagates nothing else
				// would take the incomplete item out of the outgoing message.
				FResponseMessage.RemoveBatchItem(index);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}
		
		///<summary>
		///Sets a Query server response.
		///</summary>
		///<param name="ResultStatus">Indicates the success or failure of the request. Can be one of the TSBKMIPResultStatus constants.</param>
		///<param name="Operations">Lists of operations supported by the KMIP server, with duplicate entries allowed.</param>
		///<param name="ObjectTypes">Lists of cryptographic object types supported by the KMIP server, with duplicate entries allowed. Such types include symmetric keys, asymmetric keys, certificates, secret data and opaque objects. This parameter existing attributes stored in the key server as well as managed using the operations in this specification. Even though an object type may not be explicitly returned by the Query operation, if the server supports operations that can manipulate the object type, then the object type should be available to be imported and manipulated using those supported operations.</param>
		///<param name="VendorIdentification">Information to uniquely identify the vendor (e.g. vendor name, model name, etc...)</param>
		///<param name="ServerInformation">Vendor specific information about the KMIP server (e.g. version number).</param>
		///<param name="ApplicationNamespaces">A list of the namespaces for supported vendor extensions implemented by a KMIP Server.</param>
		///<param name="ExtensionInformations">A list of name/tag/type information for the vendor extensions defined for the KMIP server. The name of the vendor extension is the registered vendor identifier for the KMIP implementer followed by the vendor-defined extension name (e.g., "x-ACME-EXT").</param>
		///<param name="AttestationTypes">A list of KMIP server attestation types, with duplicate entries allowed and expressed using the TSBKMIPAttestationType constants. For example, if a KMIP server can build two types of Attestation structures for a client, one that includes a TPMQuote, and one that includes a Credential, then the server would return a list with two entries [KMIPConst_AttestationType_TPM_QUOTE, KMIPConst_AttestationType_Credential]</param>
		///<param name="RNGParameters">Provides the information necessary to configure a Random Number Generator for Split Key functionality. Returned only if supported by the key management server and typically not intended for general usage.</param>
		///<param name="ProfileInformations">A list of supported KMIP profiles that have been implemented by a KMIP Server, excluding consideration of which client profiles may exist.</param>
		///<param name="ValidationInformations">A list of validations for the KMIP server.</param>
		///<param name="CapabilityInformations">A list of additional server capabilities.</param>
		///<param name="ClientRegistrationMethods">A list of supported client registration methods, with duplicate entries allowed, expressed using the TSBKMIPClientRegistrationMethod constants. For example, if a KMIP server only allows the createpair/kmip-cred/x509 registration method (TSBKMIPClientRegistrationMethod.cremkcx509), then the server would return a list with one entry [cremkcx509].</param>
		///<param name="UniqueID">An identifier whose value corresponds to the vendor identification value returned in the client Query request.</param>
		///<param name="MessageExtension">Specifies an extension to be added to the message. If no extension is required, set MessageExtension.Tag property to KMIPConst_MessageExtensionTag. Supported in KMIP 1.1 and higher. </param>
		///<param name="AsynchronousCorrelationValue">Specifies a correlation value to be added to the message and used for identifying asynchronously executed batch items. Supported in KMIP 1.1 and higher.</param>
		public void Query(int ResultStatus, int[] Operations = null, int[] ObjectTypes = null, string VendorIdentification = "", string ServerInformation = "", string[] ApplicationNamespaces = null, SBKMIPCommon.TElKMIPExtensionInformationList ExtensionInformations = null, int[] AttestationTypes = null, SBKMIPAttributes.TElKMIPRNGParametersList RNGParameters = null, SBKMIPCommon.TElKMIPProfileInformationList ProfileInformations = null, SBKMIPCommon.TElKMIPValidationInformationList ValidationInformations = null, SBKMIPCommon.TElKMIPCapabilityInformationList CapabilityInformations = null, int[] ClientRegistrationMethods = null, byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int index;
			int i;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Creating response message with result for Query request");
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus)));
				// Each array is traced as a comma-separated line. For example, {1, 5, 9} becomes
				// "Operations: 1, 5, 9": the loop adds every element except the last with a
				// trailing ", ", and the last is appended separately.
				if ((Operations == null ? 0 : Operations.Length) > 0)
				{
					string s = "Operations: ";
					if (Operations != null)
					{
						for (i = 0; i < Operations.Length - 1; i++)
						{
							s = s + SBStrUtils.__Global.IntToStr(Operations[i]) + ", ";
						}
					}
					// This line is reached only when the length check above passed, so the array
					// is non-null and non-empty and index Length - 1 is valid. An empty array
					// instead takes the "empty" branch below.
					s = s + SBStrUtils.__Global.IntToStr(Operations[((Operations == null) ? 0 : Operations.Length) - 1]);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)s);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Operations: empty");
				}
				if ((ObjectTypes == null ? 0 : ObjectTypes.Length) > 0)
				{
					string s = "ObjectTypes: ";
					if (ObjectTypes != null)
					{
						for (i = 0; i < ObjectTypes.Length - 1; i++)
						{
							s = s + SBStrUtils.__Global.IntToStr(ObjectTypes[i]) + ", ";
						}
					}
					s = s + SBStrUtils.__Global.IntToStr(ObjectTypes[((ObjectTypes == null) ? 0 : ObjectTypes.Length) - 1]);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)s);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"ObjectTypes: empty");
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Vendor Identification: " + VendorIdentification));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Server Information: " + ServerInformation));
				// Same join as for Operations. The strings are concatenated as they are, so a null
				// entry adds nothing to the text.
				if ((ApplicationNamespaces == null ? 0 : ApplicationNamespaces.Length) > 0)
				{
					string s = "Application Namespaces: ";
					if (ApplicationNamespaces != null)
					{
						for (i = 0; i < ApplicationNamespaces.Length - 1; i++)
						{
							s = s + ApplicationNamespaces[i] + ", ";
						}
					}
					s = s + ApplicationNamespaces[((ApplicationNamespaces == null) ? 0 : ApplicationNamespaces.Length) - 1];
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)s);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Application Namespaces: empty");
				}
				// List arguments are traced one field per line for each entry. Both a null list
				// and an empty list are logged as "NULL".
				if ((ExtensionInformations != null) && (ExtensionInformations.Count > 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Extension Informations:");
					for (i = 0; i < ExtensionInformations.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Name: " + ExtensionInformations[i].ExtensionName));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Tag: " + SBStrUtils.__Global.IntToStr(ExtensionInformations[i].ExtensionTag)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Type: " + SBStrUtils.__Global.IntToStr(ExtensionInformations[i].ExtensionType)));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Extension Informations: NULL");
				}
				// Attestation types are traced with the same join as Operations. Null and empty
				// arrays both log "empty".
				if ((AttestationTypes == null ? 0 : AttestationTypes.Length) > 0)
				{
					string s = "Attestation Types: ";
					if (AttestationTypes != null)
					{
						for (i = 0; i < AttestationTypes.Length - 1; i++)
						{
							s = s + SBStrUtils.__Global.IntToStr(AttestationTypes[i]) + ", ";
						}
					}
					s = s + SBStrUtils.__Global.IntToStr(AttestationTypes[((AttestationTypes == null) ? 0 : AttestationTypes.Length) - 1]);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)s);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Attestation Types: empty");
				}
				// Prints every RNG parameter field of each entry. Boolean fields go through
				// SBBoolToStr, and the numeric fields are written as plain integers.
				if ((RNGParameters != null) && (RNGParameters.Count > 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"RNG Parameters:");
					for (i = 0; i < RNGParameters.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("RNG Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].RNGAlgorithm)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Cryptographic Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].CryptographicAlgorithm)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Cryptographic Length: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].CryptographicLength)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Hashing Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].HashingAlgorithm)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("DRBG Algorithm: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].DRBGAlgorithm)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Recommended Curve: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].RecommendedCurve)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("FIPS186 Variation: " + SBStrUtils.__Global.IntToStr(RNGParameters[i].FIPS186Variation)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Prediction Resistance: " + SBUtils.__Global.SBBoolToStr(RNGParameters[i].PredictionResistance)));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"RNG Parameters: NULL");
				}
				if ((ProfileInformations != null) && (ProfileInformations.Count > 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Profile Informations:");
					for (i = 0; i < ProfileInformations.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Profile Name: " + SBStrUtils.__Global.IntToStr(ProfileInformations[i].ProfileName)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Server URI: " + ProfileInformations[i].ServerURI));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Server Port: " + SBStrUtils.__Global.IntToStr(ProfileInformations[i].ServerPort)));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Profile Informations: NULL");
				}
				if ((ValidationInformations != null) && (ValidationInformations.Count > 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Validation Informations:");
					for (i = 0; i < ValidationInformations.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Authority Type: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationAuthorityType)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Authority Country: " + ValidationInformations[i].ValidationAuthorityCountry));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Authority URI: " + ValidationInformations[i].ValidationAuthorityURI));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Version Major: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationVersionMajor)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Version Minor: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationVersionMinor)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Type: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationType)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Level: " + SBStrUtils.__Global.IntToStr(ValidationInformations[i].ValidationLevel)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Certificate Identifier: " + ValidationInformations[i].ValidationCertificateIdentifier));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Certificate URI: " + ValidationInformations[i].ValidationCertificateURI));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Vendor URI: " + ValidationInformations[i].ValidationVendorURI));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Validation Informations: NULL");
				}
				if ((CapabilityInformations != null) && (CapabilityInformations.Count > 0))
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Capability Informations:");
					for (i = 0; i < CapabilityInformations.Count; i++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Streaming Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].StreamingCapability)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Asynchronous Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].AsynchronousCapability)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Attestation Capability: " + SBUtils.__Global.SBBoolToStr(CapabilityInformations[i].AttestationCapability)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Unwrap Mode: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].UnwrapMode)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Destroy Action: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].DestroyAction)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("Shredding Algorithm: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].ShreddingAlgorithm)));
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)("RNG Mode: " + SBStrUtils.__Global.IntToStr(CapabilityInformations[i].RNGMode)));
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Capability Informations: NULL");
				}
				// Client registration methods use the same join as the other integer arrays.
				if ((ClientRegistrationMethods == null ? 0 : ClientRegistrationMethods.Length) > 0)
				{
					string s = "Client Registration Methods: ";
					if (ClientRegistrationMethods != null)
					{
						for (i = 0; i < ClientRegistrationMethods.Length - 1; i++)
						{
							s = s + SBStrUtils.__Global.IntToStr(ClientRegistrationMethods[i]) + ", ";
						}
					}
					s = s + SBStrUtils.__Global.IntToStr(ClientRegistrationMethods[((ClientRegistrationMethods == null) ? 0 : ClientRegistrationMethods.Length) - 1]);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)s);
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Client Registration Methods: empty");
				}
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"UniqueID:");
				// A null UniqueID or correlation value is written with length 0 instead of being
				// dereferenced.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (byte[])UniqueID, (int)0, (int)((UniqueID == null) ? 0 : UniqueID.Length));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (string)"Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, (string)"KMIPServer", (string)"SBKMIPServer", (string)"TElKMIPBaseServer", (string)"Query", (byte[])AsynchronousCorrelationValue, (int)0, (int)((AsynchronousCorrelationValue == null) ? 0 : AsynchronousCorrelationValue.Length));
			}
			// Creates the Query batch item and keeps its index. Every following cast expects
			// TElKMIPQueryResponse, so the item produced for this operation code must be of that
			// type.
			index = FResponseMessage.AddBatchItem(24, ResultStatus);
			// UniqueID is assigned even when null, which leaves the item without an identifier.
			FResponseMessage[index].UniqueID = (byte[])UniqueID;
			// A null array adds nothing; an empty array does the same. Entries are added one by
			// one in the caller's order, and duplicates are kept because nothing here filters
			// them.
			if (Operations != null)
			{
				for (i = 0; i < Operations.Length; i++)
				{
					((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).AddOperation(Operations[i]);
				}
			}
			if (ObjectTypes != null)
			{
				for (i = 0; i < ObjectTypes.Length; i++)
				{
					((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).AddObjectType(ObjectTypes[i]);
				}
			}
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).VendorIdentification = (string)VendorIdentification;
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).ServerInformation = (string)ServerInformation;
			if (ApplicationNamespaces != null)
			{
				for (i = 0; i < ApplicationNamespaces.Length; i++) {
					((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).ApplicationNamespaces.Add((string)ApplicationNamespaces[i]);
				}
			}
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).ExtensionInformations.Assign((SBKMIPCommon.TElKMIPExtensionInformationList)ExtensionInformations);
			if (AttestationTypes != null)
			{
				for (i = 0; i < AttestationTypes.Length; i++)
				{
					((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).AddAttestationType(AttestationTypes[i]);
				}
			}
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).RNGParameters.Assign((SBKMIPAttributes.TElKMIPRNGParametersList)RNGParameters);
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).ProfileInformations.Assign((SBKMIPCommon.TElKMIPProfileInformationList)ProfileInformations);
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).ValidationInformations.Assign((SBKMIPCommon.TElKMIPValidationInformationList)ValidationInformations);
			((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).CapabilityInformations.Assign((SBKMIPCommon.TElKMIPCapabilityInformationList)CapabilityInformations);
			if (ClientRegistrationMethods != null)
			{
				for (i = 0; i < ClientRegistrationMethods.Length; i++)
				{
					((SBKMIPOperations.TElKMIPQueryResponse)(FResponseMessage[index] as SBKMIPOperations.TElKMIPQueryResponse)).AddClientRegistrationMethod(ClientRegistrationMethods[i]);
				}
			}
			// The message extension is attached only when one is given, so an existing value is
			// not cleared by a null argument.
			if (MessageExtension != null)
			{
				FResponseMessage[index].MessageExtension = (SBKMIPOperations.TElKMIPMessageExtension)MessageExtension;
			}
			FResponseMessage[index].AsynchronousCorrelationValue = (byte[])AsynchronousCorrelationValue;
			// The check runs after all fields are set, including the optional lists. On failure
			// the item is removed before the throw so that the response message does not keep an
			// incomplete Query item.
			if (!FResponseMessage[index].IsSet())
			{
				FResponseMessage.RemoveBatchItem(index);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
			}
		}
	}
}
