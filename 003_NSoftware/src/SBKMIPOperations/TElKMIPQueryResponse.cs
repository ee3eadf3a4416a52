/*
 * Holds a KMIP Query response batch item. It carries four lists of enumeration codes (operations,
 * object types, attestation types and client registration methods), optional vendor and server
 * text, a namespace string list and five lists of structured items. SaveToNode writes all of these
 * under a response payload node in a fixed order, LoadFromNode reads them back in any order and
 * reports bad fields through ParsingError, and Assign copies them from another query response. The
 * constructor creates every list that Clear, SaveToNode and LoadFromNode then use without null
 * checks, and Destroy releases them.
 */
namespace SBKMIPOperations
{

public class TElKMIPQueryResponse : TElKMIPResponseBatchItem
{
	/// <summary>
	/// The four ArrayList fields hold boxed ints added by the Add methods; the Get helpers unbox
	/// them with an (int) cast, which succeeds only for a boxed int.
	/// </summary>
	protected internal SBLists.ArrayList FOperations;
	
	protected internal SBLists.ArrayList FObjectTypes;
	
	protected internal string FVendorIdentification;
	
	protected internal string FServerInformation;
	
	protected internal SBStringList.TElStringList FApplicationNamespaces;
	
	protected internal SBKMIPCommon.TElKMIPExtensionInformationList FExtensionInformations;
	
	protected internal SBLists.ArrayList FAttestationTypes;
	
	protected internal SBKMIPAttributes.TElKMIPRNGParametersList FRNGParameters;
	
	protected internal SBKMIPCommon.TElKMIPProfileInformationList FProfileInformations;
	
	protected internal SBKMIPCommon.TElKMIPValidationInformationList FValidationInformations;
	
	protected internal SBKMIPCommon.TElKMIPCapabilityInformationList FCapabilityInformations;
	
	protected internal SBLists.ArrayList FClientRegistrationMethods;
	
	protected internal int GetOperations(int Index)
	{
		int result = 0;
		
		result = (int) (FOperations[Index]);
		return result;
	}
	
	protected internal int GetObjectTypes(int Index)
	{
		int result = 0;
		
		result = (int) (FObjectTypes[Index]);
		return result;
	}
	
	protected internal int GetAttestationTypes(int Index)
	{
		int result = 0;
		
		result = (int) (FAttestationTypes[Index]);
		return result;
	}
	
	protected internal int GetClientRegistrationMethods(int Index)
	{
		int result = 0;
		
		result = (int) (FClientRegistrationMethods[Index]);
		return result;
	}
	
	/// <summary>
	/// These count helpers back the public Count properties that Assign uses as loop bounds over
	/// the source.
	/// </summary>
	protected internal int GetOperationCount()
	{
		int result = 0;
		result = FOperations.Count;
		return result;
	}
	
	protected internal int GetObjectTypeCount()
	{
		int result = 0;
		result = FObjectTypes.Count;
		return result;
	}
	
	protected internal int GetAttestationTypeCount()
	{
		int result = 0;
		result = FAttestationTypes.Count;
		return result;
	}
	
	protected internal int GetClientRegistrationMethodCount()
	{
		int result = 0;
		result = FClientRegistrationMethods.Count;
		return result;
	}
	
	/// <summary>
	/// Each list is emptied in place, not replaced, so references already handed out by the
	/// collection properties stay valid across a reset. The Count &gt; 0 guards only skip the call
	/// on lists that are already empty.
	/// </summary>
	protected internal override void Clear()
	{
		base.Clear();
		FVendorIdentification = "";
		FServerInformation = "";
		if (FOperations.Count > 0)
			ClearOperations();
		if (FObjectTypes.Count > 0)
			ClearObjectTypes();
		FApplicationNamespaces.Clear();
		FExtensionInformations.Clear();
		if (FAttestationTypes.Count > 0)
			ClearAttestationTypes();
		FRNGParameters.Clear();
		FProfileInformations.Clear();
		FValidationInformations.Clear();
		FCapabilityInformations.Clear();
		if (FClientRegistrationMethods.Count > 0)
			ClearClientRegistrationMethods();
	}
	
	/// <summary>
	/// Both strings start empty, so the optional vendor and server fields are left out of a save
	/// until they are set.
	/// </summary>
	public TElKMIPQueryResponse(int ResultStatus, byte[] UniqueID = null) : base(SBKMIPCommon.__Global.SB_KMIP_OPERATION_QUERY, ResultStatus, UniqueID)
	{
		FVendorIdentification = "";
		FServerInformation = "";
		FOperations = new SBLists.ArrayList();
		FObjectTypes = new SBLists.ArrayList();
		FAttestationTypes = new SBLists.ArrayList();
		FClientRegistrationMethods = new SBLists.ArrayList();
		FApplicationNamespaces = new SBStringList.TElStringList();
		FExtensionInformations = new SBKMIPCommon.TElKMIPExtensionInformationList();
		FRNGParameters = new SBKMIPAttributes.TElKMIPRNGParametersList();
		FProfileInformations = new SBKMIPCommon.TElKMIPProfileInformationList();
		FValidationInformations = new SBKMIPCommon.TElKMIPValidationInformationList();
		FCapabilityInformations = new SBKMIPCommon.TElKMIPCapabilityInformationList();
	}
	
	public override void Destroy()
	{
		// Each field goes through an object-typed temporary because a ref argument must be a
		// variable of exactly the parameter's type, object; the cast back stores whatever
		// FreeAndNil left in it.
		object tmpObject = FOperations;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FOperations = (SBLists.ArrayList) tmpObject;
		tmpObject = FObjectTypes;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FObjectTypes = (SBLists.ArrayList) tmpObject;
		tmpObject = FApplicationNamespaces;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FApplicationNamespaces = (SBStringList.TElStringList) tmpObject;
		tmpObject = FExtensionInformations;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FExtensionInformations = (SBKMIPCommon.TElKMIPExtensionInformationList) tmpObject;
		tmpObject = FAttestationTypes;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FAttestationTypes = (SBLists.ArrayList) tmpObject;
		tmpObject = FRNGParameters;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FRNGParameters = (SBKMIPAttributes.TElKMIPRNGParametersList) tmpObject;
		tmpObject = FProfileInformations;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FProfileInformations = (SBKMIPCommon.TElKMIPProfileInformationList) tmpObject;
		tmpObject = FValidationInformations;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FValidationInformations = (SBKMIPCommon.TElKMIPValidationInformationList) tmpObject;
		tmpObject = FCapabilityInformations;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FCapabilityInformations = (SBKMIPCommon.TElKMIPCapabilityInformationList) tmpObject;
		tmpObject = FClientRegistrationMethods;
		SBUtils.__Global.FreeAndNil(ref tmpObject);
		FClientRegistrationMethods = (SBLists.ArrayList) tmpObject;
		base.Destroy();
	}
	
	/// <summary>
	/// The base checks are the only requirement, so a response whose lists are all empty is valid;
	/// if its status is not failed, it saves an empty payload container.
	/// </summary>
	public override bool IsSet()
	{
		bool result = false;
		result = base.IsSet();
		return result;
	}
	
	public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
	{
		int container = 0;
		int i = 0;
		
		if (!IsSet())
			throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
		base.SaveToNode(ANode);
		// Children go into the payload in this order: operations, object types, vendor, server,
		// namespaces, extension information, attestation types, RNG parameters, profile,
		// validation and capability information, then registration methods. LoadFromNode does not
		// depend on this order.
		if (FResultStatus != SBKMIPCommon.__Global.SB_KMIP_STATUS_OPERATION_FAILED)
		{
			container = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			for (i = 0; i <= FOperations.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION, SBKMIPCommon.__Global.SB_KMIP_TYPE_ENUMERATION, GetOperations(i), (byte[])null));
			for (i = 0; i <= FObjectTypes.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, SBKMIPCommon.__Global.SB_KMIP_TYPE_ENUMERATION, GetObjectTypes(i), (byte[])null));
			// An empty string stands for an absent field and produces no node.
			if (FVendorIdentification != "")
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION, SBKMIPCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FVendorIdentification));
			if (FServerInformation != "")
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_INFORMATION, SBKMIPCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FServerInformation));
			for (i = 0; i <= FApplicationNamespaces.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_APPLICATION_NAMESPACE, SBKMIPCommon.__Global.SB_KMIP_TYPE_TEXT_STRING, FApplicationNamespaces[i]));
			for (i = 0; i <= FExtensionInformations.Count - 1; i++)
				FExtensionInformations[i].SaveToNode(ANode[container][ANode[container].AddChildNode(null)]);
			for (i = 0; i <= FAttestationTypes.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE, SBKMIPCommon.__Global.SB_KMIP_TYPE_ENUMERATION, GetAttestationTypes(i), (byte[])null));
			for (i = 0; i <= FRNGParameters.Count - 1; i++)
				FRNGParameters[i].SaveToNode(ANode[container][ANode[container].AddChildNode(null)]);
			for (i = 0; i <= FProfileInformations.Count - 1; i++)
				FProfileInformations[i].SaveToNode(ANode[container][ANode[container].AddChildNode(null)]);
			for (i = 0; i <= FValidationInformations.Count - 1; i++)
				FValidationInformations[i].SaveToNode(ANode[container][ANode[container].AddChildNode(null)]);
			for (i = 0; i <= FCapabilityInformations.Count - 1; i++)
				FCapabilityInformations[i].SaveToNode(ANode[container][ANode[container].AddChildNode(null)]);
			for (i = 0; i <= FClientRegistrationMethods.Count - 1; i++)
				ANode[container].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD, SBKMIPCommon.__Global.SB_KMIP_TYPE_ENUMERATION, GetClientRegistrationMethods(i), (byte[])null));
		}
	}
	
	public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
	{
		int i = 0;
		int cnt = 0;
		SBKMIPEncodingCommon.TElKMIPNode child = default(SBKMIPEncodingCommon.TElKMIPNode);
		int op = 0;
		int ot = 0;
		int at = 0;
		int crm = 0;
		
		// These flags catch a repeated vendor or server field; repeatable fields need no such
		// tracking.
		bool dupVendor = false;
		bool dupServer = false;
		if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
		{
			// Clear runs first so that values from an earlier load or from manual setup are not
			// merged with the parsed ones.
			Clear();
			// A non-negative result is the index of the payload child; -1 skips field parsing and
			// goes straight to the IsSet check.
			cnt = BaseLoadFromNode(ANode, true);
			if (cnt > -1)
			{
				child = ANode[cnt];
				for (i = 0; i <= child.ChildNodesCount - 1; i++)
				{
					var withBlock = child[i];
					if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION))
					{
						// The value is added before its range is checked, so an out-of-range code
						// stays in the list and is also reported. For example, 0 or 42 is kept and
						// flagged, while 41 passes with no error. Object types (1 to 9),
						// attestation types (1 to 3) and registration methods (1 to 5) follow the
						// same order.
						op = withBlock.ValueAsInteger;
						AddOperation(op);
						if ((op < 1) || (op > 41))
							SBKMIPCommon.__Global.ParsingError(4, "Unknown Operation", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
					{
						ot = withBlock.ValueAsInteger;
						AddObjectType(ot);
						if ((ot < 1) || (ot > 9))
							SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VENDOR_IDENTIFICATION))
					{
						// On a repeated vendor field the error is reported and the later value
						// still replaces the earlier one; server information below works the same
						// way.
						if (dupVendor)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							dupVendor = true;
						FVendorIdentification = withBlock.ValueAsString;
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_INFORMATION))
					{
						if (dupServer)
							SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						else
							dupServer = true;
						FServerInformation = withBlock.ValueAsString;
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_APPLICATION_NAMESPACE))
					{
						// Namespaces are stored as they arrive, with no duplicate or value check.
						FApplicationNamespaces.Add(withBlock.ValueAsString);
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_EXTENSION_INFORMATION))
					{
						// Add() puts a new entry in the list before its LoadFromNode runs. If
						// loading throws, the catch reports a parsing error and that entry remains
						// in the list. The four structured lists below follow the same pattern.
						try
						{
							FExtensionInformations[FExtensionInformations.Add()].LoadFromNode(withBlock);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(5, "Invalid Extension Information", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTESTATION_TYPE))
					{
						at = withBlock.ValueAsInteger;
						AddAttestationType(at);
						if ((at < 1) || (at > 3))
							SBKMIPCommon.__Global.ParsingError(4, "Unknown Attestation Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RNG_PARAMETERS))
					{
						try
						{
							FRNGParameters[FRNGParameters.Add()].LoadFromNode(withBlock);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(5, "Invalid RNG Parameters", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_INFORMATION))
					{
						try
						{
							FProfileInformations[FProfileInformations.Add()].LoadFromNode(withBlock);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(5, "Invalid Profile Information", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDATION_INFORMATION))
					{
						try
						{
							FValidationInformations[FValidationInformations.Add()].LoadFromNode(withBlock);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(5, "Invalid Validation Information", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CAPABILITY_INFORMATION))
					{
						try
						{
							FCapabilityInformations[FCapabilityInformations.Add()].LoadFromNode(withBlock);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(5, "Invalid Capability Information", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(withBlock.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CLIENT_REGISTRATION_METHOD))
					{
						crm = withBlock.ValueAsInteger;
						AddClientRegistrationMethod(crm);
						if ((crm < 1) || (crm > 5))
							SBKMIPCommon.__Global.ParsingError(4, "Unknown Client Registration Method", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
					else
					{
						// A tag not matched above is passed to ParsingError and its value is not
						// stored.
						SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
			}
			// IsSet only defers to the base class, so this check covers only the fields read by
			// BaseLoadFromNode.
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
		else
		{
			// Clear is reached only when the tag matches, so a wrong tag leaves the stored fields
			// as they were.
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}
	}
	
	public override void Assign(TElKMIPResponseBatchItem Source)
	{
		int i = 0;
		
		// The type is checked before base.Assign, so a source of the wrong type raises
		// EElKMIPError and leaves this item unchanged.
		if (!(Source is TElKMIPQueryResponse))
			throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// The enumeration lists are filled through the public Add methods and the source's indexed
		// getters. The string list and the structured lists are copied with their own Assign.
		for (i = 0; i <= ((TElKMIPQueryResponse) Source).OperationCount - 1; i++)
			AddOperation(((TElKMIPQueryResponse) Source)[i]);
		for (i = 0; i <= ((TElKMIPQueryResponse) Source).ObjectTypeCount - 1; i++)
			AddObjectType(((TElKMIPQueryResponse) Source).get_ObjectTypes(i));
		FVendorIdentification = ((TElKMIPQueryResponse) Source).VendorIdentification;
		FServerInformation = ((TElKMIPQueryResponse) Source).ServerInformation;
		FApplicationNamespaces.Assign(((TElKMIPQueryResponse) Source).FApplicationNamespaces);
		FExtensionInformations.Assign(((TElKMIPQueryResponse) Source).ExtensionInformations);
		for (i = 0; i <= ((TElKMIPQueryResponse) Source).AttestationTypeCount - 1; i++)
			AddAttestationType(((TElKMIPQueryResponse) Source).get_AttestationTypes(i));
		FRNGParameters.Assign(((TElKMIPQueryResponse) Source).RNGParameters);
		FProfileInformations.Assign(((TElKMIPQueryResponse) Source).ProfileInformations);
		FValidationInformations.Assign(((TElKMIPQueryResponse) Source).ValidationInformations);
		FCapabilityInformations.Assign(((TElKMIPQueryResponse) Source).CapabilityInformations);
		for (i = 0; i <= ((TElKMIPQueryResponse) Source).ClientRegistrationMethodCount - 1; i++)
			AddClientRegistrationMethod(((TElKMIPQueryResponse) Source).get_ClientRegistrationMethods(i));
	}
	
	public void RemoveOperation(int Index)
	{
		FOperations.RemoveAt(Index);
	}
	
	public void RemoveObjectType(int Index)
	{
		FObjectTypes.RemoveAt(Index);
	}
	
	public void RemoveAttestationType(int Index)
	{
		FAttestationTypes.RemoveAt(Index);
	}
	
	public void RemoveClientRegistrationMethod(int Index)
	{
		FClientRegistrationMethods.RemoveAt(Index);
	}
	
	/// <summary>
	/// Returns whatever the list's Add returns; LoadFromNode and Assign discard it.
	/// </summary>
	public int AddOperation(int Operation)
	{
		int result = 0;
		result = FOperations.Add(Operation);
		return result;
	}
	
	public int AddObjectType(int ObjectType)
	{
		int result = 0;
		result = FObjectTypes.Add(ObjectType);
		return result;
	}
	
	public int AddAttestationType(int AttestationType)
	{
		int result = 0;
		result = FAttestationTypes.Add(AttestationType);
		return result;
	}
	
	public int AddClientRegistrationMethod(int ClientRegistrationMethod)
	{
		int result = 0;
		result = FClientRegistrationMethods.Add(ClientRegistrationMethod);
		return result;
	}
	
	public void ClearOperations()
	{
		FOperations.Clear();
	}
	
	public void ClearObjectTypes()
	{
		FObjectTypes.Clear();
	}
	
	public void ClearAttestationTypes()
	{
		FAttestationTypes.Clear();
	}
	
	public void ClearClientRegistrationMethods()
	{
		FClientRegistrationMethods.Clear();
	}
	
	/// <summary>
	/// IndexerName exposes this indexer as Operations to other .NET languages. C# allows only one
	/// indexer with a single int parameter, so the other enumeration lists are read through the
	/// get_ methods below.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Operations")]
	public int this[int Index]
	{
		get
		{
			return GetOperations(Index);
		}
	}
	
	public int get_ObjectTypes(int Index)
	{
		return GetObjectTypes(Index);
	}

	public int get_AttestationTypes(int Index)
	{
		return GetAttestationTypes(Index);
	}

	public int get_ClientRegistrationMethods(int Index)
	{
		return GetClientRegistrationMethods(Index);
	}

	public int OperationCount
	{
		get
		{
			return GetOperationCount();
		}
	}
	
	public int ObjectTypeCount
	{
		get
		{
			return GetObjectTypeCount();
		}
	}
	
	public int AttestationTypeCount
	{
		get
		{
			return GetAttestationTypeCount();
		}
	}
	
	public int ClientRegistrationMethodCount
	{
		get
		{
			return GetClientRegistrationMethodCount();
		}
	}
	
	/// <summary>
	/// The collection properties return the owned list objects themselves, so callers fill them in
	/// place, and Clear, Assign and Destroy act on those same objects.
	/// </summary>
	public SBStringList.TElStringList ApplicationNamespaces
	{
		get
		{
			return FApplicationNamespaces;
		}
	}
	
	public SBKMIPCommon.TElKMIPExtensionInformationList ExtensionInformations
	{
		get
		{
			return FExtensionInformations;
		}
	}
	
	public SBKMIPAttributes.TElKMIPRNGParametersList RNGParameters
	{
		get
		{
			return FRNGParameters;
		}
	}
	
	public SBKMIPCommon.TElKMIPProfileInformationList ProfileInformations
	{
		get
		{
			return FProfileInformations;
		}
	}
	
	public SBKMIPCommon.TElKMIPValidationInformationList ValidationInformations
	{
		get
		{
			return FValidationInformations;
		}
	}
	
	public SBKMIPCommon.TElKMIPCapabilityInformationList CapabilityInformations
	{
		get
		{
			return FCapabilityInformations;
		}
	}
	
	/// <summary>
	/// An empty string here means SaveToNode leaves the field out.
	/// </summary>
	public string VendorIdentification
	{
		get
		{
			return FVendorIdentification;
		}
		set
		{
			FVendorIdentification = value;
		}
	}
	
	/// <summary>
	/// The same rule applies here: an empty string is omitted on save, and LoadFromNode keeps the
	/// last server field it reads.
	/// </summary>
	public string ServerInformation
	{
		get
		{
			return FServerInformation;
		}
		set
		{
			FServerInformation = value;
		}
	}
	
}

} // SBKMIPOperations
