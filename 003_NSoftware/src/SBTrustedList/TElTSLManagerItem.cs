/*
 * Holds the state kept for one trust status list source: its URL, an XML document, a list object,
 * a flag set by the creator, an integer state and two string logs. The constructor creates every
 * owned object empty and Destroy frees them, so callers fill the document, list and logs after
 * construction and must not use them after Destroy. The certificate validation handler fills the
 * validation log from a validator's internal logger.
 */
using System;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;

using SBUtils;
using SBTSLCommon;
using SBX509;
using SBXMLDefs;
using SBXMLUtils;
using SBTrustedListCore;
using SBXMLSec;
using SBCertValidator;
using SBXAdES;
using SBSHA;

namespace SBTrustedList
{
	using SBBaseClasses;
	using SBStringList;
	using SBXMLCore;
	using SBTSLProcessor;

	public class TElTSLManagerItem : TSBDisposableBase
	{
		private string FURL;
		private TElXMLDOMDocument FXMLDocument;
		private TElTrustServiceStatusList FTSL;
		private TElStringList FRetrieveLog;
		private TElStringList FValidationLog;
        private int FState;
        private bool FCustomTSL;

        /// <summary>
        /// Appends every line currently held by the validator's internal logger to the validation
        /// log, keeping their order.
        /// </summary>
        protected internal void HandleXAdESAfterCertificateValidateEvent(Object Sender,
            TElX509Certificate Cert,
            TElX509CertificateValidator CertValidator,
            TSBCertificateValidity Validity,
            int Reason)
        {
            int i;

            for (i = 0; i <= CertValidator.InternalLogger.Log.Count - 1; i++)
            {
                FValidationLog.Add(CertValidator.InternalLogger.Log[i]);
            }
        }

		public TElTSLManagerItem(string AURL, bool ACustomTSL) : base()
		{
			// Creates XML document instance
			FURL = AURL;
			FXMLDocument = new TElXMLDOMDocument();
			FTSL = new TElTrustServiceStatusList((TSBComponentBase)null);
			FRetrieveLog = new TElStringList();
			FValidationLog = new TElStringList();
			// State starts at zero, and after that it changes only through the State property.
			FState = 0;
            FCustomTSL = ACustomTSL;
		}

		public override void Destroy()
		{
			// Free allocated item
			object obj;

			SBUtils.__Global.ReleaseString(ref FURL);

			// FreeAndNil takes a ref object, and a ref argument must match its declared type
			// exactly, so each field goes through an object temporary and the nulled value is
			// written back to the field.
			obj = FRetrieveLog;
			SBUtils.__Global.FreeAndNil(ref obj);
			FRetrieveLog = (TElStringList)obj;

			obj = FValidationLog;
			SBUtils.__Global.FreeAndNil(ref obj);
			FValidationLog = (TElStringList)obj;

			obj = FXMLDocument;
			SBUtils.__Global.FreeAndNil(ref obj);
			FXMLDocument = (TElXMLDOMDocument)obj;

			obj = FTSL;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTSL = (TElTrustServiceStatusList)obj;

			base.Destroy();
		}

		public string URL
		{
			get
			{
				return FURL;
			}
		}
		public TElXMLDOMDocument XMLDocument
		{
			get
			{
				return FXMLDocument;
			}
		}
		public TElTrustServiceStatusList TSL
		{
			get
			{
				return FTSL;
			}
		}

        public bool CustomTSL
        {
            get
            {
                return FCustomTSL;
            }

            set
            {
                FCustomTSL = value;
            }
        }

		public int State
		{
			get
			{
				return FState;
			}
			set
			{
				FState = value;
			}
		}
		public TElStringList RetrieveLog
		{
			get
			{
				return FRetrieveLog;
			}
		}
		public TElStringList ValidationLog
		{
			get
			{
				return FValidationLog;
			}
		}
	}
}
