using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using IRP.Common;
using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using Secure.Auth.Suite.Common.Extensions;
using Secure.Auth.Suite.Mac.CertValidation;
using Secure.Auth.Suite.Mac.Data;
using Secure.Auth.Suite.Mac.Extensions;
using Secure.Auth.Suite.Mac.Utilities;

namespace Secure.Auth.Suite.Common.Models.IRP
{
    /// <summary>
    /// A node certificate with the state the app gives it: Active, Expired, Revoked, NotInstalled
    /// or NotActivated.
    /// </summary>
    public class NodeCertificate
    {
        public Certificate Certificate;
        public string CertStatus;
    }

    /// <summary>
    /// The IRP client of the app: the library client for the account's server, plus the node and
    /// certificate jobs of this device.
    /// </summary>
    public partial class IrpClient : global::IRP.Client
    {
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public IrpClient(List<IPEndPoint> ep, ITrustValidation trustValidation, string domain)
            : base(ep, trustValidation, ProtocolVersion.V1_3, domain)
        {
        }

        /// <summary>
        /// A client for the server of the domain: the server named by the SAS_IRP_SERVER setting
        /// (host:port) when it is set, otherwise the one the domain's DNS SRV record names.
        /// </summary>
        internal static IrpClient Create(string domain)
        {
            var setting = Environment.GetEnvironmentVariable(Constants.IrpServerVariable);
            List<IPEndPoint> endPoints;
            if (setting.IsNotNullNorEmpty())
            {
                var idx = setting.LastIndexOf(':');
                var port = int.Parse(setting.Substring(idx + 1));
                endPoints = Dns.GetHostAddresses(setting.Substring(0, idx)).Select(x => new IPEndPoint(x, port)).ToList();
            }
            else
            {
                endPoints = FindService(domain);
            }

            log.Info($"IRP server for {domain}: {string.Join(", ", endPoints)}");
            if (endPoints.Count == 0)
                throw new IrpException(Mac.Resources.ErrIrpConnectionFailed, $"No IRP service found for {domain}");

            return new IrpClient(endPoints, new TrustValidation(), domain);
        }

        /// <summary>
        /// The certificate of this node (or of the given name) and its state.
        /// </summary>
        public NodeCertificate GetCertificate(string certificateName, bool forceConnect)
        {
            Certificate cert;
            try
            {
                cert = GetCertificate(default(DateTime), certificateName ?? SystemInformation.Instance.VendorDeviceId, forceConnect);
            }
            catch (ObjectNotFoundException)
            {
                return new NodeCertificate { CertStatus = "NotInstalled" };
            }

            string status;
            if (cert.Status == CertificateStatus.REVOKED)
                status = "Revoked";
            else if (cert.Status == CertificateStatus.EXPIRED || (cert.XCert != null && cert.XCert.NotAfter < DateTime.Now))
                status = "Expired";
            else if (cert.Status == CertificateStatus.RETRIEVED)
                status = "Active";
            else if (cert.Status == CertificateStatus.ISSUED)
                status = "NotInstalled";
            else
                status = "NotActivated";

            return new NodeCertificate { Certificate = cert, CertStatus = status };
        }

        /// <summary>
        /// Registers this machine as a node.
        /// </summary>
        public void RegisterNode()
        {
            RegisterNode(new Node
            {
                Status = NodeStatus.INACTIVE,
                Id = SystemInformation.Instance.VendorDeviceId,
                Name = SystemInformation.Instance.DeviceName,
                MacId = SystemInformation.Instance.MacAddress,
                SerialNumber = SystemInformation.Instance.SerialNumber
            }, false);
        }

        /// <summary>
        /// The protocol has no message to remove a node, and a node's status is set by the
        /// server's administrator, not by the client; the nearest message is the node update,
        /// sent with the node marked DEACTIVATED (the server keeps its own status).
        /// </summary>
        public void UnRegisterNode(string nodeId)
        {
            var node = GetNode(nodeId, false);
            node.Status = NodeStatus.DEACTIVATED;
            UpdateNode(node, false);
        }

        /// <summary>
        /// TLS trust of the server: its chain must end in a trusted authority of the database or
        /// in a certificate of the file SAS_IRP_CA names; with none of these the system's trust
        /// decides.
        /// </summary>
        private class TrustValidation : ITrustValidation
        {
            public bool ValidateTrust(X509Certificate2 cert)
            {
                var anchors = new X509Certificate2Collection();
                var caFile = Environment.GetEnvironmentVariable(Constants.IrpCaVariable);
                if (caFile.IsNotNullNorEmpty())
                    anchors.ImportFromPemFile(caFile);
                using (var dbCtx = new AppDbContext())
                    anchors.AddRange(dbCtx.GetTrustedAuthorities(cert.ComputeDNHash(true)));

                ICertValidator validator = anchors.Count > 0
                    ? new TrustedAuthoritiesCertValidator(cert, anchors)
                    : new AppleCertValidator(cert);
                var trusted = validator.ValidateExpiry(0) && validator.ValidateChain();
                log.Info($"IRP server certificate {cert.Subject}: {(trusted ? "trusted" : validator.GetLastError())}");
                return trusted;
            }
        }
    }
}
