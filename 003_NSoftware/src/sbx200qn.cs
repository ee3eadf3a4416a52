using SBStringList;
using SBTrustedList;
using SBTrustedListCore;

/// <summary>
/// The components' qualified-status helper (TSL settings and the qualified-info settings by name). Its work is that of
/// the library's readable TElTrustedListConverter, so every member hands on to it: the status codes are the same
/// (TrustedListConst.ServiceStatus* = the components' sqs* constants).
/// </summary>
public static class sbx200qn
{
	/// <summary>The custom TSL list as the comma-joined text of the CustomTSLs setting.</summary>
	public static string a(TElStringList list)
	{
		return TElTrustedListConverter.UpdateStringFromStringList(list);
	}

	/// <summary>Fills the custom TSL list from the comma-separated text of the CustomTSLs setting.</summary>
	public static void a(string value, TElStringList list)
	{
		TElTrustedListConverter.UpdateStringListFromString(value, list);
	}

	/// <summary>True for a setting name that the qualified info answers ("Qualified..." and "TSL..." names).</summary>
	public static bool a(string name)
	{
		return TElTrustedListConverter.IsQualifiedSignatureForEU(name);
	}

	/// <summary>The value of a qualified-info setting read from the trusted list, provider, service and history entry found.</summary>
	public static string a(string name, TElTrustServiceStatusList tsl, TElTSLTSPType tsp, TElTSLTSPService service, TElTSLServiceHistoryInstance history)
	{
		return TElTrustedListConverter.GetConfigProperty(name, tsl, tsp, service, history);
	}

	/// <summary>The qualified status code of a service status URI.</summary>
	public static int b(string status)
	{
		return TElTrustedListConverter.ServiceStatusFromString(status);
	}
}
