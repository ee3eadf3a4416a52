// Stand-in for the IRP management server: one client connection and the answer to every message the IRP client sends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Linq;

namespace IrpServer
{
    public sealed class Session
    {
        private static readonly string[] CapabilityNames =
            { "UNKNOWN", "SECUREEMAIL", "ESCROW", "PUBLISHERMDM", "HARDWARETOKEN", "SECUREFILE", "RETROCRYPT", "SECUREAUTHENTICATION", "DEVICE" };
        private static readonly string[] V2CertTypes =
            { "kUnknown", "kCLIENTAUTH", "kEndEntityServer", "kSMIMESIGN", "kSMIMEENC", "kSMIME", "kSCARDAUTH", "kCodeSign", "kDocSign", "kDeviceAuth", "kOCSPSign", "kVMC", "kTimeStamp" };
        private const int MaxMessage = 8 * 1024 * 1024;

        private readonly StandInServer _server;
        private readonly Store _store;
        private readonly string _peer;
        private readonly Stream _raw;
        private Stream _stream;
        private bool _secure;
        private bool _startTls;
        /// <summary>Signed-in user (by password, or the owner of the client certificate).</summary>
        private string _user;
        /// <summary>Node signed in by its client certificate.</summary>
        private string _node;

        public Session(StandInServer server, Stream stream, string peer)
        {
            _server = server;
            _store = server.Store;
            _raw = _stream = stream;
            _peer = peer;
        }

        public void Run()
        {
            while (true)
            {
                var doc = ReadMessage();
                if (doc == null)
                    return;
                var req = Wire.Read(doc);
                var reply = new Reply();
                try
                {
                    reply = Handle(req);
                }
                catch (IrpError e)
                {
                    reply = new Reply { Status = e.Status, Failure = e.Message, RetryAfter = e.RetryAfter };
                }
                catch (Exception e)
                {
                    // Anything unforeseen is still answered, so the client never sees a dropped connection.
                    reply = new Reply { Status = Status.Internal, Failure = e.Message };
                }
                string replyType = (req.Msg == Msg.Unknown ? null : Wire.ReplyName(req.Msg, req.Dialect)) ?? Wire.AckName(req.Dialect);
                var bytes = reply.ToBytes(req, replyType);
                _stream.Write(bytes, 0, bytes.Length);
                _stream.Flush();
                _server.Log($"{_peer}: {req.Type} ({req.VersionText}) -> {replyType} status {reply.Status}" +
                            (reply.Failure != null ? ": " + reply.Failure : ""));

                if (req.Msg == Msg.Quit)
                    return;
                if (_startTls)
                {
                    _startTls = false;
                    StartTls();
                }
            }
        }

        /// <summary>Reads until the bytes form one whole XML message; null when the client closed the connection.</summary>
        private XDocument ReadMessage()
        {
            var buffer = new byte[64 * 1024];
            int length = 0;
            while (true)
            {
                if (length == buffer.Length)
                {
                    if (buffer.Length >= MaxMessage)
                        throw new IOException("Message too large");
                    Array.Resize(ref buffer, buffer.Length * 2);
                }
                int read = _stream.Read(buffer, length, buffer.Length - length);
                if (read == 0)
                    return null;
                length += read;
                var doc = Wire.TryParse(buffer, length);
                if (doc != null)
                    return doc;
            }
        }

        private void StartTls()
        {
            var ssl = new SslStream(_raw, false);
            ssl.AuthenticateAsServer(new SslServerAuthenticationOptions
            {
                ServerCertificateContext = SslStreamCertificateContext.Create(_server.Pki.Tls, new X509Certificate2Collection(_server.Pki.Ca), true),
                ClientCertificateRequired = true,
                CertificateRevocationCheckMode = X509RevocationMode.NoCheck,
                RemoteCertificateValidationCallback = ValidateClientCertificate
            });
            _stream = ssl;
            _secure = true;

            if (ssl.RemoteCertificate is X509Certificate2 clientCert)
            {
                lock (_store.Lock)
                {
                    var record = _store.FindBySerial(clientCert.SerialNumber);
                    _user = record.Owner;
                    _node = _store.Nodes.ContainsKey(record.Name) ? _store.Nodes[record.Name].Id : null;
                }
                _server.Log($"{_peer}: signed in by client certificate {clientCert.Subject} as {(_node != null ? "node " + _node : "user " + _user)}");
            }
        }

        /// <summary>No certificate: password sign-in follows. A certificate must be one this server issued and not blocked.</summary>
        private bool ValidateClientCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (certificate == null)
                return true;
            if (!Has("SCA"))
                return false;
            var cert = certificate as X509Certificate2 ?? new X509Certificate2(certificate);
            if (!_server.Pki.IssuedByCa(cert))
                return false;
            lock (_store.Lock)
            {
                var record = _store.FindBySerial(cert.SerialNumber);
                if (record == null)
                    return false;
                return !(_store.Nodes.TryGetValue(record.Name, out var node) && node.Status == NodeStatus.Blocked);
            }
        }

        private bool Has(string capability) => _server.Settings.Capabilities.Contains(capability, StringComparer.OrdinalIgnoreCase);

        private void RequireAuth()
        {
            if (_user == null)
                throw new IrpError(Status.Access, "Authentication is required for this request");
        }

        private static string Required(string value, string name)
        {
            if (string.IsNullOrEmpty(value))
                throw new IrpError(Status.Request, name + " is required");
            return value;
        }

        private static int Int(string value, int fallback)
        {
            return int.TryParse(value, out int v) ? v : fallback;
        }

        private Reply Handle(Request req)
        {
            if (!req.Known)
                throw new IrpError(Status.Request, "Unsupported protocol version " + req.VersionText);
            switch (req.Msg)
            {
                case Msg.GetCapabilities: return GetCapabilities();
                case Msg.StartTls: return StartTlsRequest();
                case Msg.Quit: return new Reply();
                case Msg.Upa: return Upa(req);
                case Msg.GetCACertificates: return GetCACertificates(req);
                case Msg.GetOIDCParams: return GetOidcParams(req);
                case Msg.GetHierarchy: return GetHierarchy(req);
                case Msg.GetProfiles: return GetProfiles(req);
                case Msg.GetUser: return GetUser(req);
                case Msg.GetUserCapability: return GetEntityCapability(req, false);
                case Msg.GetNodeCapability: return GetEntityCapability(req, true);
                case Msg.GetNode: return GetNode(req);
                case Msg.CreateNode: return CreateNode(req);
                case Msg.UpdateNode: return UpdateNode(req);
                case Msg.PutCsr: return PutCsr(req);
                case Msg.GetCertificate: return GetCertificate(req);
                case Msg.PutCertificate: return PutCertificate(req);
                case Msg.GetKeaCertificate: return GetKeaCertificate(req);
                case Msg.PutKeyArchive: return PutKeyArchive(req);
                case Msg.GetKeyArchive: return GetKeyArchive(req);
                case Msg.PutPKCS12: return PutPkcs12(req);
                case Msg.GetPKCS12List: return GetPkcs12List(req);
                case Msg.GetPKCS12: return GetPkcs12(req);
                default: throw new IrpError(Status.Request, "Unknown message type " + req.Type);
            }
        }

        private Reply GetCapabilities()
        {
            var reply = new Reply();
            foreach (var capability in _server.Settings.Capabilities)
                reply.Add("Capability", capability);
            return reply.Add("User_Capability", true);
        }

        private Reply StartTlsRequest()
        {
            if (!Has("TLS"))
                throw new IrpError(Status.Service, "TLS is not enabled on this server");
            if (_secure)
                throw new IrpError(Status.Request, "TLS is already started");
            _startTls = true;
            return new Reply();
        }

        private Reply Upa(Request req)
        {
            if (!Has("UPA"))
                throw new IrpError(Status.Service, "Password authentication is not enabled on this server");
            if (!_secure)
                throw new IrpError(Status.Request, "Start_Tls is required before UPA");
            string id = req.Get("User_Id", "UserID");
            string password = req.Get("Credential", "Password");
            lock (_store.Lock)
            {
                if (id == null || !_store.Users.TryGetValue(id, out var user) || user.Password != password)
                    throw new IrpError(Status.Access, "Invalid user id or password");
                _user = user.Id;
                _node = null;
            }
            var reply = new Reply();
            if (req.V12)
                reply.Add("UserId", _user);
            return reply;
        }

        private void CheckHierarchy(string name)
        {
            if (name != null && !string.Equals(name, _server.Pki.HierarchyName, StringComparison.OrdinalIgnoreCase))
                throw new IrpError(Status.Application, $"Hierarchy {name} does not exist");
        }

        private Reply GetCACertificates(Request req)
        {
            CheckHierarchy(req.Get("Hierarchy_Name"));
            return new Reply()
                .Add("Hierarchy_Name", _server.Pki.HierarchyName)
                .Add("Certificate", _server.Pki.Ca.ExportCertificatePem());
        }

        private Reply GetOidcParams(Request req)
        {
            if (!Has("OIDC"))
                throw new IrpError(Status.Service, "OIDC is not enabled on this server");
            var reply = new Reply()
                .Add(req.V12 ? "ClientID" : "Client_Id", _server.Settings.OidcClientId)
                .Add("Issuer", _server.Settings.OidcIssuer);
            foreach (var issuer in _server.Settings.OidcAdditionalIssuers)
                reply.Add("AdditionalIssuers", issuer);
            return reply;
        }

        private Reply GetHierarchy(Request req)
        {
            RequireAuth();
            CheckHierarchy(req.Get("Hierarchy_Name"));
            var reply = new Reply()
                .Add("Hierarchy_Name", _server.Pki.HierarchyName)
                .Add(req.V12 ? "ContactName" : "Contact_Name", _server.Settings.Organization + " PKI administrator")
                .Add(req.V12 ? "ContactEmail" : "Contact_Email", _server.Settings.ContactEmail)
                .Add(req.V12 ? "ContactPhone" : "Contact_Phone", _server.Settings.ContactPhone);
            if (req.V12)
            {
                // 1.2 has no profile messages: the profiles travel as "type:years:keystore" entries of the hierarchy.
                lock (_store.Lock)
                {
                    var first = _store.Profiles.First();
                    reply.Add("RenewalDays", first.RenewalDays).Add("ValidationFrequency", first.ValidationSeconds)
                         .Add("UserRevocation", first.AllowRevocation);
                    foreach (var p in _store.Profiles)
                        reply.Add("Certificate_Types", $"{V2CertTypes[p.CertType]}:{Math.Max(1, p.ValidityDays / 365)}:{(p.KeystoreType == 4 ? "kCSP" : "kAOSStore")}");
                }
            }
            return reply;
        }

        private ProfileRecord FindProfile(string name)
        {
            return _store.Profiles.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                   ?? throw new IrpError(Status.Application, $"Profile {name} does not exist");
        }

        private Reply GetProfiles(Request req)
        {
            RequireAuth();
            string name = req.Get("Profile_Name");
            int type = Int(req.Get("Profile_Type"), 0);
            var reply = new Reply();
            lock (_store.Lock)
            {
                var profiles = name != null ? new List<ProfileRecord> { FindProfile(name) }
                             : type == 0 || type == 1 ? _store.Profiles.ToList() : new List<ProfileRecord>();
                foreach (var p in profiles)
                {
                    reply.Add(new XElement("Certificate_Profile",
                        new XElement("Profile_Name", p.Name),
                        new XElement("Hierarchy_Name", _server.Pki.HierarchyName),
                        new XElement("Certificate_Type", p.CertType),
                        new XElement("Renewal_Threshold", p.RenewalDays),
                        new XElement("Validation_Threshold", p.ValidationSeconds),
                        new XElement("Allow_Revocation", p.AllowRevocation ? "true" : "false"),
                        new XElement("Validity_Days", p.ValidityDays),
                        new XElement("Key_Algorithm", p.KeyAlgorithm),
                        new XElement("Hash_Algorithm", p.HashAlgorithm),
                        new XElement("Keystore_Type", p.KeystoreType),
                        new XElement("Keystore_Name", p.KeystoreName),
                        new XElement("Keystore_Auto", p.KeystoreAuto ? "true" : "false")));
                }
            }
            return reply;
        }

        private Reply GetUser(Request req)
        {
            RequireAuth();
            string id = req.Get("User_Id", "UserID") ?? _user;
            lock (_store.Lock)
            {
                if (!_store.Users.TryGetValue(id, out var user))
                    throw new IrpError(Status.Application, $"User {id} does not exist");
                return new Reply()
                    .Add(req.V12 ? "UserID" : "User_Id", user.Id)
                    .Add("Upn", user.Id)
                    .Add("Common_Name", user.Name)
                    .Add("Email_Address", user.Email)
                    .Add("Organization", user.Organization);
            }
        }

        private Reply GetEntityCapability(Request req, bool node)
        {
            RequireAuth();
            string capability = req.Get("Capability", "UserCapability");
            if (!CapabilityNames.Contains(capability))
                throw new IrpError(Status.Request, $"Unknown capability {capability}");
            bool assign = string.Equals(req.Get("Assign"), "true", StringComparison.OrdinalIgnoreCase);
            string entity, status;
            lock (_store.Lock)
            {
                HashSet<string> assigned;
                UserRecord owner;
                if (node)
                {
                    entity = req.Get("Node_Id");
                    if (!_store.Nodes.TryGetValue(entity, out var n))
                        throw new IrpError(Status.Application, $"Node {entity} does not exist");
                    assigned = n.Capabilities;
                    owner = _store.Users[n.Owner];
                }
                else
                {
                    entity = req.Get("User_Id") ?? _user;
                    if (!_store.Users.TryGetValue(entity, out owner))
                        throw new IrpError(Status.Application, $"User {entity} does not exist");
                    assigned = owner.Capabilities;
                }
                if (!owner.Licensed)
                    throw new IrpError(Status.Application, $"User {owner.Id} has no valid license");
                if (assign)
                    assigned.Add(capability);
                status = assigned.Contains(capability) ? "VALID" : "AVAILABLE";
            }
            string token = _server.Pki.CapabilityToken(entity, capability, status, DateTime.UtcNow.AddDays(365));
            return new Reply().Add(req.V12 ? "Data" : "Capability_Token", token);
        }

        private Reply GetNode(Request req)
        {
            RequireAuth();
            string id = req.Get("Node_Id", "NodeId");
            lock (_store.Lock)
            {
                NodeRecord node;
                if (id == null)
                    node = _node != null ? _store.Nodes[_node]
                         : _store.Nodes.Values.Where(n => n.Owner == _user).OrderBy(n => n.Registered).LastOrDefault();
                else
                    _store.Nodes.TryGetValue(id, out node);
                if (node == null)
                    throw new IrpError(Status.Application, id == null ? "Node does not exist" : $"Node {id} does not exist");
                if (node.Owner != _user)
                    throw new IrpError(Status.Access, $"Not authorized to read node {node.Id}");
                return new Reply()
                    .Add("Node_Id", node.Id).Add("Node_Name", node.Name).Add("Mac_Id", node.MacId).Add("Serial_No", node.SerialNo)
                    .Add("Organization_Unit", node.OrgUnit).Add("Organization", node.Organization).Add("Locality", node.Locality)
                    .Add("StateOrProvince", node.StateOrProvince).Add("Country_Code", node.Country).Add("Node_Status", node.Status)
                    .Add(new XElement("Attributes", node.Attributes.Where(a => a.Key.Length > 0)
                        .Select(a => new XElement(XmlConvert.EncodeName(a.Key), a.Value))));
            }
        }

        private static void ReadNodeFields(Request req, NodeRecord node)
        {
            node.Name = req.Get("Node_Name");
            node.MacId = req.Get("Mac_Id");
            node.SerialNo = req.Get("Serial_No");
            node.OrgUnit = req.Get("Organization_Unit");
            node.Organization = req.Get("Organization");
            node.Locality = req.Get("Locality");
            node.StateOrProvince = req.Get("StateOrProvince");
            node.Country = req.Get("Country_Code");
            node.Attributes = req.GetPairs("Attributes") ?? node.Attributes;
        }

        /// <summary>Checks shared by node creation and update: licence, block and a MAC address held by another user's node.</summary>
        private void CheckNodeRules(string id, string mac, NodeRecord existing)
        {
            if (!_store.Users[_user].Licensed)
                throw new IrpError(Status.Application, $"User {_user} has no valid license");
            if (existing != null && existing.Status == NodeStatus.Blocked)
                throw new IrpError(Status.Application, $"Node {id} is blocked from performing this action");
            if (!string.IsNullOrEmpty(mac) && _store.Nodes.Values.Any(n => n.Owner != _user && string.Equals(n.MacId, mac, StringComparison.OrdinalIgnoreCase)))
                throw new IrpError(Status.Application, $"Device {mac} is already registered to other(s)");
        }

        private Reply CreateNode(Request req)
        {
            RequireAuth();
            string id = Required(req.Get("Node_Id", "NodeId"), "Node_Id");
            lock (_store.Lock)
            {
                _store.Nodes.TryGetValue(id, out var existing);
                CheckNodeRules(id, req.Get("Mac_Id"), existing);
                if (existing != null)
                    throw new IrpError(Status.Application, $"Node {id} is already registered");
                var node = new NodeRecord
                {
                    Id = id,
                    Owner = _user,
                    Registered = DateTime.UtcNow,
                    Status = _server.Settings.AutoApprove ? NodeStatus.Allowed : NodeStatus.Inactive
                };
                ReadNodeFields(req, node);
                _store.Nodes[id] = node;
            }
            _server.Log(_server.Settings.AutoApprove
                ? $"node {id} registered by {_user} and approved (auto-approve)"
                : $"node {id} registered by {_user}, pending approval: type 'approve {id}'");
            return new Reply();
        }

        private Reply UpdateNode(Request req)
        {
            RequireAuth();
            string id = Required(req.Get("Node_Id", "NodeId"), "Node_Id");
            lock (_store.Lock)
            {
                if (!_store.Nodes.TryGetValue(id, out var node))
                    throw new IrpError(Status.Application, $"No such entity: node {id}");
                if (node.Owner != _user)
                    throw new IrpError(Status.Access, $"Not authorized to update node {id}");
                CheckNodeRules(id, req.Get("Mac_Id"), node);
                ReadNodeFields(req, node);
            }
            return new Reply();
        }

        private static void CheckKey(CertificateRequest csr, ProfileRecord profile)
        {
            int need = new[] { 0, 2048, 3072, 4096, 2048, 3072, 4096, 224, 256, 384, 521 }[Math.Clamp(profile.KeyAlgorithm, 0, 10)];
            string oid = csr.PublicKey.Oid.Value;
            bool ok;
            if (profile.KeyAlgorithm <= 3)
                ok = oid == "1.2.840.113549.1.1.1" && csr.PublicKey.GetRSAPublicKey().KeySize >= need;
            else if (profile.KeyAlgorithm >= 7)
                ok = oid == "1.2.840.10045.2.1" && csr.PublicKey.GetECDsaPublicKey().KeySize == need;
            else
                ok = oid == "1.2.840.10040.4.1" && csr.PublicKey.GetDSAPublicKey().KeySize >= need;
            if (!ok)
                throw new IrpError(Status.Application, $"Policy violation: the CSR key does not meet profile {profile.Name}");
        }

        private Reply PutCsr(Request req)
        {
            RequireAuth();
            string name = Required(req.Get("Csr_Name", "CSR_Name"), "Csr_Name");
            string created = Wire.NormTime(req.Get("Creation_Time", "Created"));
            if (Wire.IsUnset(created))
                created = Wire.DateText(DateTime.UtcNow);
            var csr = Pki.LoadCsr(Required(req.Get("Csr", "CSR"), "Csr"));
            string profileName = req.Get("Profile_Name");
            int type = Int(req.Get("Certificate_Type"), 0);
            lock (_store.Lock)
            {
                var profile = profileName != null ? FindProfile(profileName)
                            : _store.Profiles.FirstOrDefault(p => type == 0 || p.CertType == type)
                              ?? throw new IrpError(Status.Application, $"No profile for certificate type {type}");
                CheckKey(csr, profile);
                if (_store.Certificates.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Created == created))
                    throw new IrpError(Status.Application, $"Certificate request {name} ({created}) already exists");
                if (_store.Certificates.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Owner != _user))
                    throw new IrpError(Status.Access, $"Not authorized to request certificate {name}");
                _store.Nodes.TryGetValue(name, out var node);
                if (node != null && node.Owner != _user)
                    throw new IrpError(Status.Access, $"Not authorized to request certificate {name}");
                if (node != null && node.Status == NodeStatus.Blocked)
                    throw new IrpError(Status.Application, $"Node {name} is blocked from performing this action");

                var record = new CertRecord { Name = name, Created = created, Owner = _user, Profile = profile, CertType = profile.CertType, PendingCsr = csr };
                _store.Certificates.Add(record);
                if (node != null && node.Status == NodeStatus.Inactive)
                    _server.Log($"certificate request {name} waits for approval of node {name}");
                else
                    Issue(_server, record);
            }
            return new Reply().Add("Creation_Time", created);
        }

        /// <summary>Signs a stored certificate request with the CA.</summary>
        public static void Issue(StandInServer server, CertRecord record)
        {
            record.Cert = server.Pki.Sign(record.PendingCsr, record.Profile.ValidityDays, record.CertType);
            record.PendingCsr = null;
            server.Log($"issued {record.Name} ({record.Created}): {record.Cert.Subject}, serial {record.Cert.SerialNumber}");
        }

        private Reply GetCertificate(Request req)
        {
            RequireAuth();
            string name = Required(req.Get("Certificate_Name"), "Certificate_Name");
            string created = Wire.NormTime(req.Get("Creation_Time", "Created"));
            lock (_store.Lock)
            {
                var record = _store.FindCertificate(name, created)
                             ?? throw new IrpError(Status.Request, $"Certificate {name} does not exist");
                if (record.Owner != _user && !record.Published)
                    throw new IrpError(Status.Access, $"Not authorized to read certificate {name}");
                if (record.Cert == null)
                    throw new IrpError(Status.Application, $"Certificate request {name} is pending approval of node {name}", 30);

                int status = record.Cert.NotAfter.ToUniversalTime() < DateTime.UtcNow ? 4 : record.Retrieved ? 2 : 1;
                record.Retrieved = true;
                var reply = new Reply()
                    .Add("Certificate", record.Cert.ExportCertificatePem())
                    .Add("Certificate_Name", record.Name)
                    .Add("Certificate_Type", req.V12 ? V2CertTypes[record.CertType] : record.CertType.ToString());
                if (!req.V12)
                    reply.Add("Profile_Name", record.Profile?.Name).Add("Creation_Time", record.Created)
                         .Add("Certificate_Status", status).Add("Serial_No", record.Cert.SerialNumber);
                return reply;
            }
        }

        private Reply PutCertificate(Request req)
        {
            RequireAuth();
            X509Certificate2 cert;
            try
            {
                cert = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(Required(req.Get("Certificate", "PKCS7"), "Certificate")));
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                throw new IrpError(Status.Request, "Invalid certificate: " + e.Message);
            }
            string name = req.Get("Certificate_Name") ?? cert.GetNameInfo(X509NameType.SimpleName, false);
            string created = Wire.NormTime(req.Get("Creation_Time", "Created"));
            if (Wire.IsUnset(created))
                created = Wire.DateText(cert.NotBefore.ToUniversalTime());
            lock (_store.Lock)
            {
                var profile = req.Get("Profile_Name") is string profileName ? FindProfile(profileName) : null;
                var record = _store.Certificates.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase) && c.Created == created);
                if (record != null && record.Owner != _user)
                    throw new IrpError(Status.Access, $"Not authorized to publish certificate {name}");
                if (record == null)
                {
                    record = new CertRecord { Name = name, Created = created, Owner = _user, Profile = profile, CertType = profile?.CertType ?? Int(req.Get("Certificate_Type"), 0) };
                    _store.Certificates.Add(record);
                }
                record.Cert = cert;
                record.PendingCsr = null;
                record.Published = true;
            }
            _server.Log($"published {name} ({created}): {cert.Subject}");
            return new Reply();
        }

        private Reply GetKeaCertificate(Request req)
        {
            RequireAuth();
            if (!Has("KEYESCROW"))
                throw new IrpError(Status.Service, "Key escrow is not enabled on this server");
            return new Reply()
                .Add("Certificate", _server.Pki.Kea.ExportCertificatePem())
                .Add("Certificate_Name", _server.Pki.Kea.GetNameInfo(X509NameType.SimpleName, false));
        }

        private static byte[] Content(Request req)
        {
            try
            {
                return Convert.FromBase64String(Required(req.Get("Pkcs12", "PKCS12", "Key_Archive", "KeyArchive"), "Pkcs12"));
            }
            catch (FormatException)
            {
                throw new IrpError(Status.Request, "Archive content is not base64");
            }
        }

        private string ArchiveTime(Request req)
        {
            string created = Wire.NormTime(req.Get("Creation_Time", "Created"));
            return Wire.IsUnset(created) ? Wire.DateText(DateTime.UtcNow) : created;
        }

        private Reply PutKeyArchive(Request req)
        {
            RequireAuth();
            if (!Has("KEYESCROW"))
                throw new IrpError(Status.Service, "Key escrow is not enabled on this server");
            string name = Required(req.Get("Pkcs12_Name", "PKCS12_Name", "Archive_Name"), "Pkcs12_Name");
            string passphrase = _server.Pki.DecryptPassphrase(Required(req.Get("Passphrase", "Password"), "Passphrase"));
            var content = Content(req);
            try
            {
                X509CertificateLoader.LoadPkcs12Collection(content, passphrase);
            }
            catch (CryptographicException)
            {
                throw new IrpError(Status.Application, $"Archive {name} cannot be opened with the escrowed passphrase");
            }
            lock (_store.Lock)
            {
                _store.Archives.RemoveAll(a => a.Owner == _user && a.Name == name && a.Passphrase != null);
                _store.Archives.Add(new ArchiveRecord { Owner = _user, Name = name, Created = ArchiveTime(req), Content = content, Passphrase = passphrase });
            }
            _server.Log($"escrowed key archive {name} of {_user}");
            return new Reply();
        }

        private Reply GetKeyArchive(Request req)
        {
            RequireAuth();
            if (!Has("KEYESCROW") || !Has("KEYRECOVERY"))
                throw new IrpError(Status.Service, "Key recovery is not enabled on this server");
            string name = Required(req.Get("Archive_Name", "PKCS12_Name", "Pkcs12_Name"), "Archive_Name");
            string passphrase = _server.Pki.DecryptPassphrase(Required(req.Get("Passphrase", "Password"), "Passphrase"));
            List<ArchiveRecord> archives;
            lock (_store.Lock)
                archives = _store.Archives.Where(a => a.Owner == _user && a.Name == name && a.Passphrase != null).ToList();
            if (archives.Count == 0)
                throw new IrpError(Status.Application, $"Archive {name} does not exist");

            var reply = new Reply().Add(req.V12 ? "PKCS12_Name" : "Archive_Name", name);
            foreach (var archive in archives)
            {
                // Re-protect the escrowed keys under the passphrase the client sent for this retrieval.
                var collection = X509CertificateLoader.LoadPkcs12Collection(archive.Content, archive.Passphrase, X509KeyStorageFlags.Exportable);
                reply.Add(req.V12 ? "KeyArchive" : "Key_Archive", Convert.ToBase64String(collection.Export(X509ContentType.Pkcs12, passphrase)));
            }
            return reply;
        }

        private Reply PutPkcs12(Request req)
        {
            RequireAuth();
            string name = Required(req.Get("Pkcs12_Name", "PKCS12_Name"), "Pkcs12_Name");
            var content = Content(req);
            if (X509Certificate2.GetCertContentType(content) != X509ContentType.Pkcs12)
                throw new IrpError(Status.Request, $"Archive {name} is not a PKCS#12");
            string created = ArchiveTime(req);
            lock (_store.Lock)
            {
                _store.Archives.RemoveAll(a => a.Owner == _user && a.Name == name && a.Created == created && a.Passphrase == null);
                _store.Archives.Add(new ArchiveRecord { Owner = _user, Name = name, Created = created, Content = content });
            }
            _server.Log($"stored PKCS#12 copy {name} ({created}) of {_user}");
            return new Reply();
        }

        private Reply GetPkcs12List(Request req)
        {
            RequireAuth();
            string filter = req.Get("Filter") ?? req.Get("Pkcs12_Name", "PKCS12_Name");
            int max = Int(req.Get("Max_Count"), 0);
            int last = Int(req.Get("Last_Index"), -1);
            List<ArchiveRecord> page;
            lock (_store.Lock)
            {
                var all = _store.Archives.Where(a => a.Owner == _user && a.Passphrase == null && (filter == null || a.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)))
                                         .OrderBy(a => a.Name, StringComparer.Ordinal).ThenBy(a => a.Created, StringComparer.Ordinal).Skip(last + 1);
                page = (max > 0 ? all.Take(max) : all).ToList();
            }
            var reply = new Reply();
            foreach (var a in page)
            {
                if (req.V12)
                    reply.Add("PKCS12_Name", a.Name);
                else
                    reply.Add(new XElement("Pkcs12", new XElement("Pkcs12_Name", a.Name), new XElement("Creation_Time", a.Created)));
            }
            return reply;
        }

        private Reply GetPkcs12(Request req)
        {
            RequireAuth();
            string name = Required(req.Get("Pkcs12_Name", "PKCS12_Name"), "Pkcs12_Name");
            string created = Wire.NormTime(req.Get("Creation_Time", "Created"));
            ArchiveRecord archive;
            lock (_store.Lock)
            {
                var byName = _store.Archives.Where(a => a.Owner == _user && a.Name == name && a.Passphrase == null);
                archive = Wire.IsUnset(created) ? byName.OrderBy(a => a.Created, StringComparer.Ordinal).LastOrDefault()
                                                : byName.FirstOrDefault(a => a.Created == created);
            }
            if (archive == null)
                throw new IrpError(Status.Application, $"Archive {name} does not exist");
            return new Reply()
                .Add(req.V12 ? "PKCS12_Name" : "Pkcs12_Name", archive.Name)
                .Add(req.V12 ? "Created" : "Creation_Time", archive.Created)
                .Add(req.V12 ? "PKCS12" : "Pkcs12", Convert.ToBase64String(archive.Content));
        }
    }
}
