/*
 * Connects an HTTPS client's certificate-validation events to the validation settings inherited
 * from sbx200kx, and records the outcome in connectionInfo. After a(client) subscribes the three
 * handlers, the client's events drive the flow. The prepared event tunes the validator. The
 * finished and validate events compute an accept flag, let OnTLSCertValidate subscribers see it,
 * and set validity. On acceptance they load clientCertStorage from the TLS client chain and hand
 * it to the client. ck, cl and cm extend the base name-based configuration with five TLS names,
 * and cj releases owned objects before the base does the same.
 */
using System.Collections;
using System;

namespace nsoftware.SecureBlackbox
{
	public class sbx200k2 : sbx200kx
	{
		/// <summary>
		/// Holds every OnTLSCertValidate subscription combined into one delegate; it is null when
		/// nobody has subscribed, so callers test it before invoking.
		/// </summary>
		protected sbx200k6 tlsCertValidateHandler;

		/// <summary>
		/// Internal object owned by this class; tlsClientChain either refers to this same instance
		/// or is null, never to a caller's object.
		/// </summary>
		protected sbx200u tlsClientChainStorage;

		protected sbx200u tlsClientChain;

		protected sbx200u tlsServerChain;

		protected SBCustomCertStorage.TElMemoryCertStorage clientCertStorage;

		protected sbx200br connectionInfo;

		/// <summary>
		/// When true, a certificate counts as acceptable even if the validator did not report cvOk;
		/// it starts false.
		/// </summary>
		protected bool tlsCertificateValidByDefault;

		protected bool useValidatorSettingsForTLSValidation;

		/// <summary>
		/// Assigning the current reference again does nothing. A non-null value is passed to the
		/// storage's c and the field is pointed back at the storage, so the getter returns the
		/// internal object, not the one assigned. Null clears the storage and makes the getter
		/// return null.
		/// </summary>
		protected void SetTLSClientChain(sbx200u value)
		{
			if (value != tlsClientChain)
			{
				if (value != null)
				{
					tlsClientChainStorage.c((sbx200jp)value);
					tlsClientChain = tlsClientChainStorage;
				}
				else
				{
					tlsClientChainStorage.Clear();
					tlsClientChain = null;
				}
			}
		}

		protected void HandleCertificateValidate(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			sbx200k2 thisValue = this;
			if (!(sender is SBSimpleSSL.TElCustomSimpleSSLClient))
			{
				return;
			}
			SBSimpleSSL.TElCustomSimpleSSLClient tElCustomSimpleSSLClient = (SBSimpleSSL.TElCustomSimpleSSLClient)sender;
			// The client-auth flag is captured before any decision so it is recorded even when the
			// certificate is rejected.
			connectionInfo.bjj = tElCustomSimpleSSLClient.ConnectionInfo.ClientAuthRequested;
			// Only a certificate with no chain, or the one at position 0 of its own chain, goes
			// through the accept decision; any other certificate in the chain is set to cvOk
			// directly.
			if ((certificate.Chain == null) ? true : certificate.Chain[0].Equals(certificate))
			{
				sbx200kk.a(certificate, tlsServerChain, true);
				// The starting accept value is validity == cvOk OR TLSCertificateValidByDefault;
				// for example, cvInvalid with the default flag true still starts as accepted.
				bool[] array = sbx200jo.b(validity == SBX509.TSBCertificateValidity.cvOk || thisValue.TLSCertificateValidByDefault);
				if (tlsCertValidateHandler != null)
				{
					tlsCertValidateHandler(tElCustomSimpleSSLClient.RemoteHost, tElCustomSimpleSSLClient.RemoteIP, array);
				}
				// Subscribers receive the array and may change its content; the array as left
				// after them decides between cvOk and cvInvalid.
				if (sbx200jo.a(array))
				{
					validity = SBX509.TSBCertificateValidity.cvOk;
					// On acceptance the client storage is filled from the configured chain, or
					// emptied when TLSClientChain is null, and then assigned to the client.
					if (tlsClientChain != null)
					{
						sbx200kk.a(tlsClientChain, clientCertStorage, true);
					}
					else
					{
						clientCertStorage.Clear();
					}
					tElCustomSimpleSSLClient.ClientCertStorage = clientCertStorage;
				}
				else
				{
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}

		protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			sbx200k2 thisValue = this;
			// The base class's own validator settings are applied only when
			// UseValidatorSettingsForTLSValidation is set, while the tuner step always runs.
			if (thisValue.UseValidatorSettingsForTLSValidation)
			{
				thisValue.a(validator);
			}
			certValidatorTuner.a(validator);
		}

		protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			sbx200k2 thisValue = this;
			if (!(sender is SBSimpleSSL.TElCustomSimpleSSLClient))
			{
				return;
			}
			SBSimpleSSL.TElCustomSimpleSSLClient tElCustomSimpleSSLClient = (SBSimpleSSL.TElCustomSimpleSSLClient)sender;
			// The validator's log text is appended with +=, so the log grows across certificates
			// and connections for as long as connectionInfo is kept.
			connectionInfo.ValidationLog += validator.InternalLogger.Log.Text;
			connectionInfo.ChainValidationResult = sbx200kj.a(validity);
			connectionInfo.ChainValidationDetails = sbx200kj.q(reason);
			connectionInfo.bjj = tElCustomSimpleSSLClient.ConnectionInfo.ClientAuthRequested;
			sbx200kk.a(certificate, tlsServerChain, true);
			// Without AutoValidateCertificates the validity from the validator is left untouched,
			// but the log, results and server chain step above still run.
			if (thisValue.TLSSettings.AutoValidateCertificates)
			{
				bool[] array = sbx200jo.b(validity == SBX509.TSBCertificateValidity.cvOk || thisValue.TLSCertificateValidByDefault);
				if (tlsCertValidateHandler != null)
				{
					tlsCertValidateHandler(tElCustomSimpleSSLClient.RemoteHost, tElCustomSimpleSSLClient.RemoteIP, array);
				}
				if (sbx200jo.a(array))
				{
					validity = SBX509.TSBCertificateValidity.cvOk;
					if (tlsClientChain != null)
					{
						sbx200kk.a(tlsClientChain, clientCertStorage, true);
					}
					else
					{
						clientCertStorage.Clear();
					}
					tElCustomSimpleSSLClient.ClientCertStorage = clientCertStorage;
				}
				else
				{
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			// Runs whether or not the decision branch ran, pairing with the certValidatorTuner.a
			// call made when the validator was prepared.
			certValidatorTuner.b(validator);
		}

		public sbx200k2()
		{
			tlsClientChainStorage = new sbx200u();
			// TLSClientChain is non-null from construction, so a new instance starts with the
			// internal storage rather than no chain.
			tlsClientChain = tlsClientChainStorage;
			tlsServerChain = new sbx200u();
			clientCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			connectionInfo = new sbx200br();
			tlsCertificateValidByDefault = false;
			useValidatorSettingsForTLSValidation = false;
		}

		public override void cj()
		{
			// The public reference is dropped first. Each owned object then goes through
			// sbx200jo.a by reference and the result is written back, and the base runs last for
			// its own fields.
			tlsClientChain = null;
			object obj = tlsClientChainStorage;
			sbx200jo.a(ref obj);
			tlsClientChainStorage = (sbx200u)obj;
			obj = tlsServerChain;
			sbx200jo.a(ref obj);
			tlsServerChain = (sbx200u)obj;
			obj = clientCertStorage;
			sbx200jo.a(ref obj);
			clientCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = connectionInfo;
			sbx200jo.a(ref obj);
			connectionInfo = (sbx200br)obj;
			base.cj();
		}

		public override bool ck(string name)
		{
			// The nested negated conditionals reduce to a plain OR: true when the base knows the
			// name or it equals any of these five names.
			return !(!(!(!(!base.ck(name) ? SBStrUtils.__Global.StringEquals(name, "UseValidatorSettingsForTLSValidation", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TLSClientAuthRequested", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TLSValidationLog", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TLSChainValidationResult", true) : true) ? SBStrUtils.__Global.StringEquals(name, "TLSChainValidationDetails", true) : true;
		}

		public override string cl(string name)
		{
			sbx200k2 thisValue = this;
			string result;
			if (SBStrUtils.__Global.StringEquals(name, "TLSClientAuthRequested", true))
			{
				result = sbx200t.lj.akm.a(thisValue.ConnectionInfo.ClientAuthRequested);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSValidationLog", true))
			{
				result = sbx200t.lj.akm.a(thisValue.ConnectionInfo.ValidationLog);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSChainValidationResult", true))
			{
				result = sbx200t.lj.akm.a((long)thisValue.ConnectionInfo.ChainValidationResult);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "TLSChainValidationDetails", true))
			{
				result = sbx200t.lj.akm.a((long)thisValue.ConnectionInfo.ChainValidationDetails);
			}
			else if (SBStrUtils.__Global.StringEquals(name, "UseValidatorSettingsForTLSValidation", true))
			{
				result = sbx200t.lj.akm.a(useValidatorSettingsForTLSValidation);
			}
			else
			{
				result = base.cl(name);
			}
			return result;
		}

		/// <summary>
		/// Only UseValidatorSettingsForTLSValidation is writable here; the four result names are
		/// read-only in cl and, like any other name, fall through to base.cm.
		/// </summary>
		public override void cm(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "UseValidatorSettingsForTLSValidation", true))
			{
				useValidatorSettingsForTLSValidation = sbx200t.lj.akm.a(value, useValidatorSettingsForTLSValidation);
			}
			else
			{
				base.cm(name, value);
			}
		}

		public override void cn()
		{
			// The base clears the five native stores first; the TLS client storage is cleared
			// after.
			base.cn();
			clientCertStorage.Clear();
		}

		/// <summary>
		/// Each call adds another subscription for every handler, so calling it twice on one client
		/// runs each handler twice per event.
		/// </summary>
		public void a(SBHTTPSClient.TElHTTPSClient client)
		{
			client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HandleCertificateValidate);
			client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(HandleCertValidatorPrepared);
			client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(HandleCertValidatorFinished);
		}

		public bool TLSCertificateValidByDefault
		{
			get
			{
				return tlsCertificateValidByDefault;
			}
			set
			{
				tlsCertificateValidByDefault = value;
			}
		}

		public bool UseValidatorSettingsForTLSValidation
		{
			get
			{
				return useValidatorSettingsForTLSValidation;
			}
			set
			{
				useValidatorSettingsForTLSValidation = value;
			}
		}

		public sbx200u TLSClientChain
		{
			get
			{
				return tlsClientChain;
			}
			set
			{
				sbx200k2 thisValue = this;
				thisValue.SetTLSClientChain(value);
			}
		}

		public sbx200u TLSServerChain
		{
			get
			{
				return tlsServerChain;
			}
		}

		public sbx200br ConnectionInfo
		{
			get
			{
				return connectionInfo;
			}
		}

		/// <summary>
		/// Subscriptions are merged into tlsCertValidateHandler with Delegate.Combine and removed
		/// with Delegate.Remove.
		/// </summary>
		public event sbx200k6 OnTLSCertValidate
		{
			add
			{
				tlsCertValidateHandler = (sbx200k6)System.Delegate.Combine(tlsCertValidateHandler, value);
			}
			remove
			{
				tlsCertValidateHandler = (sbx200k6)System.Delegate.Remove(tlsCertValidateHandler, value);
			}
		}
	}
}
