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
	public partial class sbx200k8
	{
		private bool registered;

		private void RegisterRetrievers()
		{
			sbx200k8 self = this;
			if ((sbx200mf.a().AutoRegisterRevocationRetrievers))
			{
				try
				{
					self.RegisterHttpCertificateRetriever();
				}
				catch (System.Exception)
				{
				}
				try
				{
					self.RegisterHttpCrlRetriever();
				}
				catch (System.Exception)
				{
				}
				try
				{
					self.RegisterHttpOcspClient();
				}
				catch (System.Exception)
				{
				}
				try
				{
					self.RegisterLdapCertificateRetriever();
				}
				catch (System.Exception)
				{
				}
				try
				{
					self.RegisterLdapCrlRetriever();
				}
				catch (System.Exception)
				{
				}
			}
		}

		private void UnregisterRetrievers()
		{
		}

		public void i()
		{
			sbx200k8 self = this;
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				try
				{
					self.RegisterRetrievers();
				}
				catch (System.Exception)
				{
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		public void j()
		{
			sbx200k8 self = this;
			if (!(registered))
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (!(registered))
					{
						try
						{
							self.RegisterRetrievers();
							registered = true;
						}
						catch (System.Exception)
						{
						}
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
		}

		public void k()
		{
			sbx200k8 self = this;
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				try
				{
					self.UnregisterRetrievers();
					registered = false;
				}
				catch (System.Exception)
				{
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		private void RegisterHttpCertificateRetriever()
		{
			SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();
		}

		private void RegisterHttpCrlRetriever()
		{
			SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
		}

		private void RegisterHttpOcspClient()
		{
			SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
		}

		private void RegisterLdapCertificateRetriever()
		{
			SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory();
		}

		private void RegisterLdapCrlRetriever()
		{
			SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory();
		}

		public static sbx200k8 a()
		{
			if (sbx200sf.a == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (sbx200sf.a == null)
					{
						sbx200sf.a = new sbx200k8();
						SBUtils.__Global.RegisterGlobalObject(sbx200sf.a);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			sbx200k8 instance = sbx200sf.a;
			return instance;
		}
	}
}
