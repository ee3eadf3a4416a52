/*
 * Resolves a service's endpoints by DNS SRV lookup using the DnsClient library. It queries
 * _type._protocol.domain and turns each SRV answer into IP endpoints. A target that is an address
 * literal is used directly; any other target is resolved through the system resolver. The results
 * follow the order of the SRV answers, not their priority or weight.
 */
using System.Collections.Generic;
using DnsClient.Protocol;
using DnsClient;
using System.Linq;
using IRP.Common.Enumerator;
using System.Net;
using System;

namespace IRP.Net
{
    internal class ServiceDiscovery
    {
        internal static List<IPEndPoint> DiscoverEndPoints(string domain, Protocol protocol, string type = "irp")
        {
            var endPointList = new List<IPEndPoint>();
            var options = new LookupClientOptions()
            {
                UseTcpFallback = true,
                CacheFailedResults = false,
                ContinueOnDnsError = true,
                ContinueOnEmptyResponse = true,
                EnableAuditTrail = true,
                Timeout = TimeSpan.FromSeconds(Common.Constants.LOOKUP_TIMEOUT)
            };

            // For example, with the default type, a protocol named Tcp and domain d, this gives
            // _irp._tcp.d.
            var queryString = string.Format("_{0}._{1}.{2}", type.ToLower(), protocol.ToString().ToLower(), domain);
            var lq = new LookupClient(options);
            var result = lq.Query(queryString, DnsClient.QueryType.SRV, DnsClient.QueryClass.IN);

            foreach (SrvRecord record in result.Answers.SrvRecords())
            {
                var host = record.Target.ToString();
                var port = record.Port;
                IPAddress ip;
                // SRV targets end with a dot, which is trimmed only for this address-literal
                // check.
                if (IPAddress.TryParse(host.TrimEnd('.'), out ip))
                {
                    endPointList.Add(new IPEndPoint(ip, port));
                }
                else
                {
                    // A target with several addresses adds one endpoint per address, all on the
                    // SRV port. A failed resolution throws out of the method.
                    foreach (var addr in Dns.GetHostAddresses(host))
                    {
                        endPointList.Add(new IPEndPoint(addr, port));
                    }
                }
            }

            return endPointList;
        }
    }
}
