using SBXMLSAMLBind;

/// <summary>SAML values the reader core converts (beside the bindings of sbx200ss.SAMLBindings.cs).</summary>
public static partial class sbx200ss
{
	/// <summary>The POST binding's mode (component constants: client 0, server 1) as the library's mode (same order).</summary>
	public static TSBSAMLPOSTBindingMode b(int A_0)
	{
		return A_0 == 1 ? TSBSAMLPOSTBindingMode.spmServer : TSBSAMLPOSTBindingMode.spmClient;
	}

	/// <summary>The kind of data a binding carried (none, request, response, artifact) as its number: no component enum lists them.</summary>
	public static int a(TSBSAMLDataType A_0)
	{
		return (int)A_0;
	}
}
