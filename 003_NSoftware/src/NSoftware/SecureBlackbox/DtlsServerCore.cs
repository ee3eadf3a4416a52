// Dtlsserver's core is the glue's DTLS server (sbx200bt); the component is its event sink (sbx200bs).
global using DtlsServerCore = global::sbx200bt;
global using IDtlsServerEventSink = global::sbx200bs;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The GetXxx/SetXxx and operation names Dtlsserver calls on its core (sbx200bt).</summary>
	internal static class DtlsServerCoreNames
	{
		public static bool GetActive(this sbx200bt core) { return core.Active; }
		public static int GetBoundPort(this sbx200bt core) { return core.BoundPort; }
		public static int GetErrorOrigin(this sbx200bt core) { return core.ErrorOrigin; }
		public static void SetErrorOrigin(this sbx200bt core, int value) { core.ErrorOrigin = value; }
		public static int GetErrorSeverity(this sbx200bt core) { return core.ErrorSeverity; }
		public static void SetErrorSeverity(this sbx200bt core, int value) { core.ErrorSeverity = value; }
		public static sbx200ab GetExternalCrypto(this sbx200bt core) { return core.ExternalCrypto; }
		public static string GetHost(this sbx200bt core) { return core.Host; }
		public static void SetHost(this sbx200bt core, string value) { core.Host = value; }
		public static SBX200B.sbx200bn GetPinnedClient(this sbx200bt core) { return core.PinnedClient; }
		public static sbx200u GetPinnedClientChain(this sbx200bt core) { return core.PinnedClientChain; }
		public static int GetPort(this sbx200bt core) { return core.Port; }
		public static void SetPort(this sbx200bt core, int value) { core.Port = value; }
		public static int GetPortRangeFrom(this sbx200bt core) { return core.PortRangeFrom; }
		public static void SetPortRangeFrom(this sbx200bt core, int value) { core.PortRangeFrom = value; }
		public static int GetPortRangeTo(this sbx200bt core) { return core.PortRangeTo; }
		public static void SetPortRangeTo(this sbx200bt core, int value) { core.PortRangeTo = value; }
		public static sbx200u GetServerCertificates(this sbx200bt core) { return core.ServerCertificates; }
		public static void SetServerCertificates(this sbx200bt core, sbx200u value) { core.ServerCertificates = value; }
		public static sbx200af GetSocketSettings(this sbx200bt core) { return core.SocketSettings; }
		public static sbx200ag GetTLSSettings(this sbx200bt core) { return core.TLSSettings; }
		public static string GetWebsiteName(this sbx200bt core) { return core.WebsiteName; }
		public static void SetWebsiteName(this sbx200bt core, string value) { core.WebsiteName = value; }

		/// <summary>Closes the connection (forced: at once, without the closure alert); an unknown ID does nothing.</summary>
		public static void DropClient(this sbx200bt core, long connectionId, bool forced) { core.b(connectionId, forced); }
		/// <summary>One "id|address|port" line (CRLF-ended) per connection.</summary>
		public static string ListClients(this sbx200bt core) { return core.ab(); }
		public static void PinClient(this sbx200bt core, long connectionId) { core.e(connectionId); }
		public static void SendData(this sbx200bt core, long connectionId, byte[] buffer) { core.b(connectionId, buffer); }
		public static bool SendKeepAlive(this sbx200bt core, long connectionId) { return core.f(connectionId); }
		public static void SendText(this sbx200bt core, long connectionId, string text) { core.a(connectionId, text); }
		public static void Start(this sbx200bt core) { core.ac(); }
		public static void Stop(this sbx200bt core) { core.ad(); }
	}
}
