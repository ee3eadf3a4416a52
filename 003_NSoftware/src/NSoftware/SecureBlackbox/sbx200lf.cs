using System;

using SBX509;
using SBStringList;
using SBHTTPSClient;
using SBCertValidator;
using SBTrustedList;
using SBTrustedListCore;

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
	public class sbx200lf : sbx200s
	{
		private bool useDefaultTSLs;
		private SBStringList.TElStringList customTSLs;
		private int qualified;
		private SBTrustedList.TElTrustServiceStatusList tsl;
		private SBTrustedListCore.TElTSLTSPType tsp;
		private SBTrustedListCore.TElTSLTSPService tspService;
		private SBTrustedListCore.TElTSLServiceHistoryInstance tspServiceHistoryInstance;

		private string GetCustomTSLs()
		{
			string result = sbx200qn.a(customTSLs);
			return result;
		}

		private void SetCustomTSLs(string value)
		{
			sbx200qn.a(value, customTSLs);
		}

		/// <exclude/>
		public sbx200lf()
		{
			useDefaultTSLs = false;
			customTSLs = new SBStringList.TElStringList();
			qualified = 0;
			tsl = null;
			tsp = null;
			tspService = null;
			tspServiceHistoryInstance = null;
		}

		/// <exclude/>
		public override void cj()
		{
			object list = customTSLs;
			sbx200jo.a(ref list);
			customTSLs = (SBStringList.TElStringList)list;
			tsl = null;
			tsp = null;
			tspService = null;
			tspServiceHistoryInstance = null;
			base.cj();
		}

		public void e()
		{
			qualified = 0;
			tsl = null;
			tsp = null;
			tspService = null;
			tspServiceHistoryInstance = null;
		}

		public string b(string name)
		{
			string result = sbx200qn.a(name, tsl, tsp, tspService, tspServiceHistoryInstance);
			return result;
		}

		public void a(SBX509.TElX509Certificate certificate, SBHTTPSClient.TElHTTPSClient httpClient, SBCertValidator.TElX509CertificateValidator validator, System.DateTime validationMoment)
		{
			string status = SBTrustedList.__Global.TSLManager().GetQualifiedStatusEx(certificate, useDefaultTSLs, customTSLs, httpClient, validator, validationMoment, ref tsl, ref tsp, ref tspService, ref tspServiceHistoryInstance);
			qualified = sbx200qn.b(status);
		}

		public bool f()
		{
			bool result = !(useDefaultTSLs) ? (customTSLs != null && customTSLs.Count > 0) : true;
			return result;
		}

		public bool g()
		{
			bool result = customTSLs != null && customTSLs.Count > 0;
			return result;
		}

		public int Qualified
		{
			get
			{
				return qualified;
			}
			set
			{
				qualified = value;
			}
		}

		public bool UseDefaultTSLs
		{
			get
			{
				return useDefaultTSLs;
			}
			set
			{
				useDefaultTSLs = value;
			}
		}

		public string CustomTSLs
		{
			get
			{
				sbx200lf self = this;
				return self.GetCustomTSLs();
			}
			set
			{
				sbx200lf self = this;
				self.SetCustomTSLs(value);
			}
		}

		public SBTrustedList.TElTrustServiceStatusList TSL
		{
			get
			{
				return tsl;
			}
			set
			{
				tsl = value;
			}
		}

		public SBTrustedListCore.TElTSLTSPType TSP
		{
			get
			{
				return tsp;
			}
			set
			{
				tsp = value;
			}
		}

		public SBTrustedListCore.TElTSLTSPService TSPService
		{
			get
			{
				return tspService;
			}
			set
			{
				tspService = value;
			}
		}

		public SBTrustedListCore.TElTSLServiceHistoryInstance TSPServiceHistoryInstance
		{
			get
			{
				return tspServiceHistoryInstance;
			}
			set
			{
				tspServiceHistoryInstance = value;
			}
		}
	}
}
