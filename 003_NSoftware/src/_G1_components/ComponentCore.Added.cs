// The names the component files give the certificate core (the glue's sbx200w, which the Certificate wrapper
// takes) and the certificate list core (sbx200u, which the CertificateList wrapper takes).
global using CoreCertificate = global::sbx200w;
global using CoreCertificateList = global::sbx200u;

using System;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The base of the component cores the G1 files name ComponentCore: the core base sbx200t (settings, charset,
	/// sync root, the error an event handler raised) with the accessors the components call through this name.
	/// </summary>
	public abstract class ComponentCore : sbx200t
	{
		protected ComponentCore(object owner, object syncObj) : base(owner, syncObj)
		{
		}

		public object GetSyncRoot()
		{
			return ft();
		}

		public void SetSyncRoot(object value)
		{
			h(value);
		}

		public string GetCharset()
		{
			return ar();
		}

		/// <summary>Reads ("Name") or sets ("Name=Value") a configuration setting of the core.</summary>
		public virtual string Config(string configurationString)
		{
			return ce(configurationString);
		}

		/// <summary>Takes the error an event handler of the component raised (kept as the core's reported error).</summary>
		public void SetPendingException(sbx200n error)
		{
			a(error);
		}

		/// <summary>The error an event handler raised, as reported to the core (null when none).</summary>
		public Exception GetPendingException()
		{
			return fu();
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
