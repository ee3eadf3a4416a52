/*
 * Declares a hook that returns, through ref Cert, a certificate matching the given lookup.
 */
using System;
using SBCustomCertStorage;
using SBX509;

namespace SBCMSUtils
{
	public delegate void TSBCMSCertificateNeededEvent(System.Object Sender, TElCertificateLookup Lookup, ref TElX509Certificate Cert);
}
