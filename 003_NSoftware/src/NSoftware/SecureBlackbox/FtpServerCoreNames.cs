// Ftpserver's core is the glue's FTP server (sbx200int.sbx200by); the component and its settings/list wrappers name
// the core and its objects by these names. UserAccountListCore is also Httpserver's and Dcauthwebserver's name.
global using FtpServerCore = global::sbx200int.sbx200by;
global using FtpListEntryCore = global::sbx200bw;
global using TlsClientEntryCore = global::SBX200B.sbx200bn;
global using TlsSettingsCore = global::NSoftware.SecureBlackbox.LightChange.sbx200ag;
global using UserAccountListCore = global::sbx200ap;

namespace nsoftware.SecureBlackbox
{
	/// <summary>The FTP server component as its core's event sink (sbx200bx).</summary>
	public interface IFtpServerEventSink : sbx200bx
	{
	}

	/// <summary>A component as its core's owner: the core hands its supercore interceptions to it (sbx200p).</summary>
	public interface IComponentEventSink : sbx200p
	{
	}

	/// <summary>The GetXxx/SetXxx and operation names Ftpserver calls on its core (sbx200int.sbx200by).</summary>
	internal static class FtpServerCoreNames
	{
		public static bool GetActive(this sbx200int.sbx200by core) { return core.h(); }
		public static bool GetAllowAnonymous(this sbx200int.sbx200by core) { return core.w(); }
		public static void SetAllowAnonymous(this sbx200int.sbx200by core, bool value) { core.b(value); }
		public static string GetDataHost(this sbx200int.sbx200by core) { return core.n(); }
		public static void SetDataHost(this sbx200int.sbx200by core, string value) { core.c(value); }
		public static int GetDataPortRangeFrom(this sbx200int.sbx200by core) { return core.p(); }
		public static void SetDataPortRangeFrom(this sbx200int.sbx200by core, int value) { core.d(value); }
		public static int GetDataPortRangeTo(this sbx200int.sbx200by core) { return core.r(); }
		public static void SetDataPortRangeTo(this sbx200int.sbx200by core, int value) { core.e(value); }
		public static int GetHandshakeTimeout(this sbx200int.sbx200by core) { return core.t(); }
		public static void SetHandshakeTimeout(this sbx200int.sbx200by core, int value) { core.g(value); }
		public static string GetHost(this sbx200int.sbx200by core) { return core.k(); }
		public static void SetHost(this sbx200int.sbx200by core, string value) { core.a(value); }
		public static bool GetImplicitSSL(this sbx200int.sbx200by core) { return core.x(); }
		public static void SetImplicitSSL(this sbx200int.sbx200by core, bool value) { core.c(value); }
		public static string GetPassiveModeHost(this sbx200int.sbx200by core) { return core.m(); }
		public static void SetPassiveModeHost(this sbx200int.sbx200by core, string value) { core.b(value); }
		public static int GetPort(this sbx200int.sbx200by core) { return core.o(); }
		public static void SetPort(this sbx200int.sbx200by core, int value) { core.c(value); }
		public static bool GetReadOnly(this sbx200int.sbx200by core) { return core.v(); }
		public static void SetReadOnly(this sbx200int.sbx200by core, bool value) { core.a(value); }
		public static string GetRootDirectory(this sbx200int.sbx200by core) { return core.u(); }
		public static void SetRootDirectory(this sbx200int.sbx200by core, string value) { core.d(value); }
		public static int GetSessionTimeout(this sbx200int.sbx200by core) { return core.s(); }
		public static void SetSessionTimeout(this sbx200int.sbx200by core, int value) { core.f(value); }
		public static bool GetUseUTF8(this sbx200int.sbx200by core) { return core.y(); }
		public static void SetUseUTF8(this sbx200int.sbx200by core, bool value) { core.d(value); }

		public static sbx200u GetServerCertificates(this sbx200int.sbx200by core) { return core.j(); }
		public static void SetServerCertificates(this sbx200int.sbx200by core, sbx200u value) { core.a(value); }
		public static sbx200ap GetUsers(this sbx200int.sbx200by core) { return core.z(); }
		public static void SetUsers(this sbx200int.sbx200by core, sbx200ap value) { core.a(value); }
		public static NSoftware.SecureBlackbox.LightChange.sbx200af GetSocketSettings(this sbx200int.sbx200by core) { return core.aa(); }
		public static NSoftware.SecureBlackbox.LightChange.sbx200ag GetTLSSettings(this sbx200int.sbx200by core) { return core.ab(); }
		public static sbx200bw GetClientFileEntry(this sbx200int.sbx200by core) { return core.ac(); }
		/// <summary>ClientFileEntry: a copy of the entry is kept (null keeps none).</summary>
		public static void SetClientFileEntry(this sbx200int.sbx200by core, sbx200bw value) { core.a(value); }
		/// <summary>Hands the current ClientFileEntry to the connection's pending find/attributes request.</summary>
		public static void SetClientFileEntry(this sbx200int.sbx200by core, long connectionId) { core.c(connectionId); }
		public static NSoftware.SecureBlackbox.LightChange.sbx200ab GetExternalCrypto(this sbx200int.sbx200by core) { return core.ah(); }
		public static SBX200B.sbx200bn GetPinnedClient(this sbx200int.sbx200by core) { return core.ai(); }
		public static sbx200u GetPinnedClientChain(this sbx200int.sbx200by core) { return core.aj(); }

		public static void Start(this sbx200int.sbx200by core) { core.av(); }
		public static void Stop(this sbx200int.sbx200by core) { core.aw(); }
		public static byte[] GetClientBuffer(this sbx200int.sbx200by core, long connectionId) { return core.b(connectionId); }
		public static void SetClientBuffer(this sbx200int.sbx200by core, long connectionId, byte[] value) { core.a(connectionId, value); }
		public static void PinClient(this sbx200int.sbx200by core, long connectionId) { core.d(connectionId); }
		public static void DropClient(this sbx200int.sbx200by core, long connectionId, bool forced) { core.a(connectionId, forced); }
		/// <summary>One line (CRLF-ended) per connected client.</summary>
		public static string ListClients(this sbx200int.sbx200by core) { return core.ax(); }
	}
}
