// The names the component files give the certificate core (the glue's sbx200w, which the Certificate wrapper
// takes) and the certificate list core (sbx200u, which the CertificateList wrapper takes).
global using CoreCertificate = global::sbx200w;
global using CoreCertificateList = global::sbx200u;
// The core base as the component files name it (Messagesigner.cs aliases ComponentCore to sbx200t itself).
global using ComponentCore = global::sbx200t;
// Messagetimestamper's names for the core base (cast to it for the sync root and reported errors) and for the
// supercore-interception side of the component.
global using ISbxCore = global::sbx200t;
global using ISbxComponent = nsoftware.SecureBlackbox.sbx200p;

using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The accessors the component files call on their core through the name ComponentCore (the core base sbx200t,
	/// as Messagesigner.cs names it): sync root, charset, configuration settings, and the error an event handler of the
	/// component raised.
	/// </summary>
	public static class ComponentCoreAccess
	{
		public static object GetSyncRoot(this sbx200t core)
		{
			return core.ft();
		}

		public static void SetSyncRoot(this sbx200t core, object value)
		{
			core.h(value);
		}

		public static string GetCharset(this sbx200t core)
		{
			return core.ar();
		}

		/// <summary>Reads ("Name") or sets ("Name=Value") a configuration setting of the core.</summary>
		public static string Config(this sbx200t core, string configurationString)
		{
			return core.ce(configurationString);
		}

		/// <summary>Takes the error an event handler of the component raised (kept as the core's reported error).</summary>
		public static void SetPendingException(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}

		/// <summary>The same under Messagetimestamper's name; an error of another type is kept wrapped in sbx200n.</summary>
		public static void ReportError(this sbx200t core, Exception error)
		{
			core.a(error);
		}

		/// <summary>The same under Messageencryptor's name.</summary>
		public static void ReportException(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}

		/// <summary>The same under Oauthclient's name.</summary>
		public static void ReportEventError(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}

		/// <summary>The same under Xmldecryptor's and Xadesverifier's name.</summary>
		public static void HandleEventException(this sbx200t core, sbx200n error)
		{
			core.a(error);
		}
	}

	/// <summary>A component that takes the core's supercore interceptions (sbx200p under the component files' name).</summary>
	public interface ISupercoreInterceptSink : sbx200p
	{
	}

	/// <summary>The events the certificate storage core fires on its component.</summary>
	public interface ICertificatestorageEventSink : ISupercoreInterceptSink
	{
		void FireError(int errorCode, string description);
		void FireNotification(string eventID, string eventParam);
		/// <summary>Asks for a password; the handler's answer comes back in password[0], a cancel in cancel[0].</summary>
		void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel);
	}
}
