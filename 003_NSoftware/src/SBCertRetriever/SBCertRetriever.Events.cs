/*
 * Declares a hook called with a certificate and a location of the given name type; a handler
 * returns a CA certificate through ref CACertificate.
 */
using System;
using System.Security;
using SBUtils;
using SBASN1;
using SBX509;
using SBDN;
using SBX509Ext;
using SBConstants;
using SBCertRetriever;
using SBHTTPSClient;
using SBSocket;
using SBStrUtils;
using SBSharedResource;
using SBAccessCredentials;


namespace SBCertRetriever
{
	public delegate void TSBCertificateRetrievalEvent(System.Object Sender, TElX509Certificate Certificate, TSBGeneralName NameType, string Location, ref TElX509Certificate CACertificate);
}
