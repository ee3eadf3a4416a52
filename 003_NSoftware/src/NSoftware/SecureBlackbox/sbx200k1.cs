using System;

using SBX509;
using SBX509Ext;
using SBCRLStorage;
using SBCertRetriever;
using SBOCSPClient;

#pragma warning disable CS0219
#pragma warning disable CS0535
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
	#if DOCUMENTINTERNALS
	/// <include file="Help.xml" path="Docs/internals_class/code[@lang='cs']/node()"/>
	#else
	/// <exclude/>
	#endif
	public class sbx200k1 : sbx200s
	{
		protected sbx200af enf;
		protected sbx200ae eng;
		protected sbx200ag c;

		protected void a(object sender, TElX509Certificate certificate, TElX509Certificate caCertificate, TSBGeneralName location, string url, ref TElCustomCRLRetriever retriever)
		{
			if ((((retriever is SBHTTPCRL.TElHTTPCRLRetriever) && !(((retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient == null)))))
			{
				sbx200o5.a(((retriever as SBHTTPCRL.TElHTTPCRLRetriever).HTTPClient), enf, eng, c);
			}
			else if ((((retriever is SBLDAPCRL.TElLDAPCRLRetriever) && !(((retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient == null)))))
			{
				sbx200m9.a(((retriever as SBLDAPCRL.TElLDAPCRLRetriever).LDAPSClient), enf, eng, c, "");
			}
		}

		protected void a(object sender, TElX509Certificate certificate, TSBGeneralName location, string url, ref TElCustomCertificateRetriever retriever)
		{
			if ((((retriever is SBHTTPCertRetriever.TElHTTPCertificateRetriever) && !(((retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient == null)))))
			{
				sbx200o5.a(((retriever as SBHTTPCertRetriever.TElHTTPCertificateRetriever).HTTPClient), enf, eng, c);
			}
			else if ((((retriever is SBLDAPCertRetriever.TElLDAPCertificateRetriever) && !(((retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient == null)))))
			{
				sbx200m9.a(((retriever as SBLDAPCertRetriever.TElLDAPCertificateRetriever).LDAPSClient), enf, eng, c, "");
			}
		}

		protected void a(object sender, TElX509Certificate certificate, TElX509Certificate caCertificate, string url, ref TElOCSPClient client)
		{
			if ((((client is SBHTTPOCSPClient.TElHTTPOCSPClient) && !(((client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient == null)))))
			{
				sbx200o5.a(((client as SBHTTPOCSPClient.TElHTTPOCSPClient).HTTPClient), enf, eng, c);
			}
		}

		/// <exclude/>
		public sbx200k1(sbx200af proxySettings, sbx200ae tlsSettings, sbx200ag socketSettings)
		{
			enf = proxySettings;
			eng = tlsSettings;
			c = socketSettings;
		}

		/// <exclude/>
		public override void cj()
		{
			enf = null;
			eng = null;
			c = null;
			base.cj();
		}

		public void a(SBCertValidator.TElX509CertificateValidator validator)
		{
			sbx200k1 self = this;
			if (validator == null)
			{
				return ;
			}
			self.b(validator);
			validator.OnBeforeCRLRetrieverUse += new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(a);
			validator.OnBeforeCertificateRetrieverUse += new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(a);
			validator.OnBeforeOCSPClientUse += new SBCertValidator.TSBBeforeOCSPClientUseEvent(a);
		}

		public void b(SBCertValidator.TElX509CertificateValidator validator)
		{
			if (validator == null)
			{
				return ;
			}
			validator.OnBeforeCRLRetrieverUse -= new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(a);
			validator.OnBeforeCertificateRetrieverUse -= new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(a);
			validator.OnBeforeOCSPClientUse -= new SBCertValidator.TSBBeforeOCSPClientUseEvent(a);
		}
	}
}
