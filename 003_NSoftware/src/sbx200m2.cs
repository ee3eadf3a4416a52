using System;

/// <summary>
/// The glue's TLS settings of the server components (item of ItemList; sbx200cc, sbx200m6, sbx200by, the SAML servers):
/// the TLS settings object sbx200ag (TLSMode, Versions, cipher suites, curves ...) that also applies itself to a server,
/// as sbx200m9 applies sbx200ag to a client: base configuration first, then versions, options, renegotiation mode,
/// and the cipher-suite and curve lists by name (same list grammar as the client's: items split on ',' or ';',
/// a leading '-' disables, '+' or nothing enables, "all" switches every one; enabled suites take priorities counting
/// down from 10000 in list order).
/// </summary>
public class sbx200m2 : sbx200ag
{
	private const short LastCipherSuite = SBSSLConstants.__Global.SB_SUITE_LAST;
	private const int LastCurve = 30;

	public sbx200m2() : base()
	{
	}

	public override sbx200hl i()
	{
		sbx200hl result = new sbx200m2();
		return result;
	}

	/// <summary>Applies the settings to a TLS server (a template or a connection's server).</summary>
	public void a(SBSSLServer.TElSSLServer A_0)
	{
		A_0.Configure(v());
		A_0.Versions = w();
		A_0.Options = x();
		A_0.RenegotiationAttackPreventionMode = y();
		SBSSLServer.TElSSLServer server = A_0;
		// the server's own int indexer is ECCurves and hides the base class's CipherSuites indexer (short)
		ApplyCipherSuites(Ciphersuites, (suite, enable) => ((SBSSLCommon.TElSSLClass)server)[suite] = enable,
			(suite, priority) => server.set_CipherSuitePriorities(suite, priority));
		ApplyCurves(ECCurves, (curve, enable) => server[curve] = enable);
	}

	/// <summary>Applies the settings to a simple TLS server (and the SAML/WebDAV servers built on it).</summary>
	public void a(SBSSLServer.TElSimpleSSLServer A_0)
	{
		A_0.Configure(v());
		A_0.Versions = w();
		A_0.Options = x();
		A_0.RenegotiationAttackPreventionMode = y();
		SBSSLServer.TElSimpleSSLServer server = A_0;
		ApplyCipherSuites(Ciphersuites, (suite, enable) => server[suite] = enable,
			(suite, priority) => server.set_CipherSuitePriorities(suite, priority));
		ApplyCurves(ECCurves, (curve, enable) => server.set_ECCurves(curve, enable));
	}

	private static string[] SplitList(string list)
	{
		if (sbx200jo.y(list))
			return null;
		return SBStrUtils.__Global.StringSplit(SBStrUtils.__Global.StringReplace(list, ",", ";"), ';', true);
	}

	/// <summary>Strips the sign of an item; false when it disables.</summary>
	private static bool ItemSign(ref string item)
	{
		bool enable = item[0] != '-';
		if ((item[0] == '-') || (item[0] == '+'))
			item = SBStrUtils.__Global.StringRemove(item, 0, 1);
		return enable;
	}

	private static void ApplyCipherSuites(string list, Action<short, bool> setSuite, Action<short, int> setPriority)
	{
		string[] items = SplitList(list);
		if (items == null)
			return;
		int priority = 10000;
		string[] names = SBSSLConstants.__Global.SSLCipherSuiteNames;
		short last = (short)Math.Min(LastCipherSuite, names.Length - 1);
		for (int i = 0; i < items.Length; i++)
		{
			string item = items[i];
			if (string.IsNullOrEmpty(item))
				continue;
			bool enable = ItemSign(ref item);
			if (item == "all")
			{
				for (short suite = 0; suite <= last; suite++)
					setSuite(suite, enable);
				continue;
			}
			for (short suite = 0; suite <= last; suite++)
			{
				if (SBStrUtils.__Global.StringEquals(item, names[suite], true))
				{
					setSuite(suite, enable);
					if (enable)
					{
						setPriority(suite, priority);
						priority--;
					}
					break;
				}
			}
		}
	}

	private static void ApplyCurves(string list, Action<int, bool> setCurve)
	{
		string[] items = SplitList(list);
		if (items == null)
			return;
		string[] names = SBSSLConstants.__Global.SSLEllipticCurvesNames;
		int last = Math.Min(LastCurve, names.Length);
		for (int i = 0; i < items.Length; i++)
		{
			string item = items[i];
			if (string.IsNullOrEmpty(item))
				continue;
			bool enable = ItemSign(ref item);
			if (item == "all")
			{
				for (int curve = 1; curve <= last; curve++)
					setCurve(curve, enable);
				continue;
			}
			for (int curve = 1; curve <= last; curve++)
			{
				if (SBStrUtils.__Global.StringEquals(item, names[curve - 1], true))
				{
					setCurve(curve, enable);
					break;
				}
			}
		}
	}
}
