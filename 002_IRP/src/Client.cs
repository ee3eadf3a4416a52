using IRP.Common;
using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using IRP.Common.Extension;
using IRP.Common.Interface;
using IRP.Infrastructure;
using IRP.Message.Request;
using IRP.Message.Response;
using IRP.Net;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace IRP
{
    /// <summary>
    /// This client class provides IRP protocol support
    /// </summary>
    public class Client
    {
        private readonly List<System.Net.IPEndPoint> _ep;
        private readonly string _domain;
        private readonly ITrustValidation _trustValidation;
        private Net.TcpClient _tcpClient;
        private X509Certificate2 _keaCert;


        /// <summary>
        /// Finds IRP server with IRP SRV record
        /// </summary>
        /// <param name="domain">Shows the AD domain name. i.e: abc.com</param>
        /// <param name="protocol">Shows the Protocol to connect to endpoints (TCP)</param>
        /// <returns>List of IP End Points</returns>
        public static List<System.Net.IPEndPoint> FindService(string domain, Protocol protocol = Protocol.TCP)
        {
            // "irp" is the SRV service label to look up under the given domain.
            return ServiceDiscovery.DiscoverEndPoints(domain, protocol, "irp");
        }

        /// <summary>
        /// Sets or gets the user credential for user+pass authentication.
        /// This requires user password be set before attempting to connect
        /// otherwise this authentication step would be skipped.
        /// </summary>
        public Credential Credential { get; set; }

        /// <summary>
        /// Gets the current connection status of the client which helps to determine
        /// the correct point of the procedure. For instance, if already authentication
        /// has been done, it can skip the authentication and makes GetPolicy request as
        /// the initial step.
        /// </summary>
        public ConnectionState ConnectionState { get; private set; }

        /// <summary>
        /// Shows the main client IPEndpoint in use for communicating with IRP Server.
        /// </summary>
        public System.Net.IPEndPoint ConnectedEndPoint { get; private set; }

        /// <summary>
        /// Gets the current IRP server capbilities
        /// </summary>
        public ServerCapabilities Capabilities { get; private set; }

        /// <summary>
        /// Gets the Client's Identity which is the combination of
        /// user id or  node id + hw mac + public key hash
        /// </summary>
        public string ClientId { get; private set; }

        /// <summary>
        /// Initializes IRP client with required endpoints, IP end points would be
        /// tried respectively until a connection is established by providing a minimum
        /// of IrpEndpoint IP property. Additionally, providing given port and weight
        /// could have the same affect as it uses DNS SRV. After establishing a connection
        /// initial parameter: domain is sent to let the server choose the correct profiles.
        /// </summary>
        /// <param name="ep">List of IRP server IP end points</param>
        /// <param name="trustValidation">Represents IRP Server TLS certificate validation which is a requirement for the first SwitchSecureChannel</param>
        /// <param name="protocolVersion">IRP Protocol version to be supported</param>
        /// <param name="domain">(Optional) Domain name is used if it has been published as parameter in srv record</param>
        public Client(List<System.Net.IPEndPoint> ep, ITrustValidation trustValidation,
            ProtocolVersion protocolVersion = ProtocolVersion.V1_3, string domain = null)
        {
            _ep = ep;
            _domain = domain;
            _trustValidation = trustValidation;

            // The message type table is process-wide, so creating a Client with another version
            // changes it for every existing Client.
            MessageTypes.Init(protocolVersion);
        }

        /// <summary>
        /// Connects to IRP server and fetches the server capabilities without authentication.
        /// </summary>
        public void TryConnect()
        {
            // Create a new tcp client
            InitTcp();

            // Fetch server capabilities
            GetServerCapabilities();
        }

        /// <summary>
        /// Indicates whether the client is successfully authenticated or not.
        /// </summary>
        /// <returns>True if authenticated</returns>
        public bool IsAuthenticated()
        {
            // STRONG_AUTHENTICATED comes from client-certificate TLS, and AUTHENTICATED from the
            // password. Both count as signed in.
            return ConnectionState == ConnectionState.AUTHENTICATED ||
                ConnectionState == ConnectionState.STRONG_AUTHENTICATED;
        }

        /// <summary>
        /// (Advanced) Blocking call which Attempts to connect to the an IRP Server and proceed
        /// with the required authentication. In some cases, This method Waits forever on
        /// unresponsive server and immediately returns operation if server becomes available.
        /// This is IMPORTANT to note that if a timeout is required this method
        /// must be executed on an independent thread.
        ///
        /// Main connection steps (Optional steps are skipped based on supported server capabilities)
        /// + Initialize the TCP/IP socket and connect to the server on the first match endpoint).
        /// + Verify server certificate: If the certificate is not valid terminates the connection.
        /// + STARTTLS: Switches from clear text to TLS protocol
        /// + Authenticate Entity: Client certificate if provided, otherwise user id and password
        /// + Send initial information like Target Domain(if it is populated from SRV record)
        /// </summary>
        /// <param name="credential">Client user credential</param>
        public void Connect(Credential credential)
        {
            Credential = credential;
            // Credential is assigned before the null check, so a null argument still overwrites
            // any earlier Credential before the exception is thrown.
            credential.ThrowIfNull(new ArgumentNullException(nameof(credential)));

            // true forces a new socket, capabilities fetch and authentication even if the client
            // is already connected.
            VerifyConnection(true);
        }

        /// <summary>
        /// Gets the entity capability by entity name. Either by node or user.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="entityCap">The capability to query</param>
        /// <param name="entityId">Entity id: hostname.hw.hash, email or OIDC ID</param>
        /// <param name="eType">Node or User</param>
        /// <param name="assign">Would entity be assigned to capability class if it's not already assigned</param>
        /// <param name="forceConnect">Reinitialize the connection and authenticate the transaction if already connected</param>
        /// <returns>Entity capabilities</returns>
        /// <exception cref="Exception">[ErrEntityCapFailed] Get of requested entity capability has failed or not supported.</exception>
        public Common.EntityCapability GetEntityCapability(EntityCapabilities entityCap, string entityId = null,
            EntityType eType = EntityType.USER, bool assign = false, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            GetEntityCapability gecReq = new GetEntityCapability { Capability = entityCap, Assign = assign };
            if (eType == EntityType.NODE)
                gecReq.NodeId = entityId;
            else
                gecReq.UserId = entityId;

            Message.Response.EntityCapability res;
            try
            {
                res = gecReq.Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    // Reconnect and repeat the whole request. This repeats on every connection
                    // error with no retry limit, because each retry goes through
                    // VerifyConnection(true) again.
                    return GetEntityCapability(entityCap, entityId, eType, assign, true);
                }
                throw;
            }

            // The server status is checked only after a successful exchange, so a status error is
            // never retried as a connection error.
            res.ThrowIfError(string.Format(Resources.ErrEntityCapFailed, entityId));

            return res.Parse(entityCap);
        }

        /// <summary>
        /// Gets the OIDC parameters (client_id, allowed issuers, etc.)
        /// You may use this response to configure npgina.json file of the credential provider.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="forceConnect">Reinitialize the connection and authenticate the transaction if already connected</param>
        /// <returns>OIDC essential parameters (Client-Id, Issuer and Additional Issuers)</returns>
        /// <exception cref="Exception">[ErrOidcFailed] Failed to get OIDC parameters</exception>
        public Common.OIDCParams GetOidcParameters(bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Message.Response.OIDCParams res;
            try
            {
                GetOIDCParams req = new GetOIDCParams { Domain = _domain };
                res = req.Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetOidcParameters(true);
                }
                throw;
            }

            res.ThrowIfError(Resources.ErrOidcFailed);

            return new Common.OIDCParams
            {
                ClientId = res.ClientId,
                Issuer = res.Issuer,
                AdditionalIssuers = res.AdditionalIssuers,
            };
        }

        /// <summary>
        /// Gets list of profiles by ProfileType. This method inherently handles the automatic
        /// error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="pType">Profile type</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>List of Profiles</returns>
        /// <exception cref="Exception">[policyFailed] Get Profile request has failed.</exception>
        public List<Profile> GetProfile(ProfileType pType = ProfileType.CERTIFICATE, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            List<Profile> profiles;
            try
            {
                profiles = GetPolicy(new GetProfiles { ProfileType = pType });
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetProfile(pType, true);
                }
                throw;
            }
            return profiles;
        }

        /// <summary>
        /// Gets list of profiles by ProfileName. This method inherently handles the automatic
        /// error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="profileName">Exact profile name</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>List of Profiles</returns>
        /// <exception cref="Exception">Get Profile request has failed.</exception>
        public List<Profile> GetProfile(string profileName, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            List<Profile> profiles;
            try
            {
                profiles = GetPolicy(new GetProfiles { ProfileName = profileName });
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetProfile(profileName, true);
                }
                throw;
            }
            return profiles;
        }

        /// <summary>
        /// Gets list of profiles by multiple ProfileTypes. This method inherently handles
        /// the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="pTypes">Collection of profile types</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>All types of profiles in one collection</returns>
        /// <exception cref="Exception">[policyFailed] Get Profile request has failed.</exception>
        public List<Profile> GetProfile(bool forceConnect = false, params ProfileType[] pTypes)
        {
            VerifyConnection(forceConnect);

            // The HashSet drops duplicate types, so each type is requested once. An empty array
            // returns an empty list without any request.
            HashSet<ProfileType> set = new HashSet<ProfileType>(pTypes);

            List<Profile> profiles = new List<Profile>();
            foreach (var pType in set)
            {
                try
                {
                    // forceConnect is passed on to each type, so with true every type triggers its
                    // own reconnect and authentication.
                    profiles.AddRange(GetProfile(pType, forceConnect));
                }
                catch (Exception)
                {
                    // Do not fail failure of one type as other type may succeed
                }
            }

            return profiles;
        }

        /// <summary>
        /// Gets the hierarchy certificate chain. This method inherently handles the automatic
        /// error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="hierarchyName">Hierarchy X509 Common Name</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>Collection of all HA hierarchies with sharing the same X509 Common Name</returns>
        /// <exception cref="Exception">[ErrHierarchyCaFailed, ErrHierarchyFailed] Get hierarchy request has failed.</exception>
        public Common.Hierarchy GetHierarchy(string hierarchyName = null, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Common.Hierarchy hierarchy;
            try
            {
                CACertificates res = new GetCACertificates { HierarchyName = hierarchyName }.Execute(_tcpClient);
                res.ThrowIfError(string.Format(Resources.ErrHierarchyCaFailed, hierarchyName));

                hierarchy = new Common.Hierarchy
                {
                    CaCertificates = res.Certificate?.Select(x => x.ParseXCertificate()).ToList()
                };

                // Only for Authenticated and Strong authenticated clients, the following CA properties should be fetched
                // otherwise the server may deny the request and state connection state to close
                if (ConnectionState != ConnectionState.AUTHENTICATED && ConnectionState != ConnectionState.STRONG_AUTHENTICATED)
                {
                    return hierarchy;
                }

                Message.Response.Hierarchy ca = new GetHierarchy { HierarchyName = hierarchyName }.Execute(_tcpClient);
                ca.ThrowIfError(string.Format(Resources.ErrHierarchyFailed, hierarchyName));

                hierarchy.Name = ca.HierarchyName;
                hierarchy.CrlDpUri = ca.CrlDpUri;
                hierarchy.AiaCaCrtUri = ca.AiaCaCrtUri;
                hierarchy.AiaOcspUri = ca.AiaOcspUri;
                hierarchy.ContactName = ca.ContactName;
                hierarchy.ContactEmail = ca.ContactEmail;
                hierarchy.ContactPhone = ca.ContactPhone;
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetHierarchy(hierarchyName, true);
                }
                throw;
            }

            return hierarchy;
        }

        /// <summary>
        /// Returns the user requested. If no id is requested current user will be used if authenticated.
        /// Different systems address users with different schema. For instance, email is a common form, but it is
        /// not always the case. Exact user id to be queried is defined with server configuration.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="userId">Identifier for the user (Email is a common form but not always)</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>Requested user information mainly Email address</returns>
        /// <exception cref="Exception">[ErrGetUserFailed] Cannot get user information.</exception>
        public Common.User GetUser(string userId = null, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Message.Response.User res;
            try
            {
                res = new GetUser { UserId = userId }.Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetUser(userId, true);
                }
                throw;
            }

            // The second resource is used as the message for a not-found status.
            res.ThrowIfError(string.Format(Resources.ErrGetUserFailed, userId), Resources.ErrUserNotFound);

            return res.Parse();
        }

        /// <summary>
        /// Returns the node requested. If no id is requested current node would be returned.
        /// Node is the host machine in this scope which participates in the IRP communication.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="nodeId">Identifier for the host machine</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>Requested node information including node id, corporation and department</returns>
        public Common.Node GetNode(string nodeId = null, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Message.Response.Node res;
            try
            {
                res = new GetNode { NodeId = nodeId }.Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetNode(nodeId, true);
                }
                throw;
            }

            res.ThrowIfError(string.Format(Resources.ErrGetNodeFailed, nodeId), Resources.ErrNodeNotFound);

            return res.Parse();
        }

        /// <summary>
        /// Registers a new node in IRP system. The node should be claimed as new and target domain should be known.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="node">Target node to be registered in IRP system</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <exception cref="Exception">[ErrRegNodeFailed] Register node request has failed.</exception>
        public void RegisterNode(Common.Node node, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Acknowledgement res;
            try
            {
                res = node.ParseForCreate().Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    RegisterNode(node, true);
                    return;
                }
                throw;
            }

            // Status-specific mapping to registration errors is done by this extension.
            res.ThrowIfRegNodeError();
        }

        /// <summary>
        /// Updates INFORMATIONAL fields of the node in IRP system. Only mutable fields will be sent to the server.
        /// For instance, assigned OUs cannot be updated this way.
        /// This method inherently handles the automatic error handling, reconnections, keep alive, etc.
        /// Once the command is called with forceConnect directive,
        /// the client checks the connectivity and initial the connection if necessary.
        /// This step is seamless regardless of state of the client.
        /// If client was in authenticated state, it attempts automatically to reconnect
        /// and authenticate.
        /// </summary>
        /// <param name="node">Target node to be registered in IRP system</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <exception cref="Exception">[ErrUpdateNodeFailed] Update node request has failed.</exception>
        public void UpdateNode(Common.Node node, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Acknowledgement res;
            try
            {
                res = node.ParseForUpdate().Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    UpdateNode(node, true);
                    return;
                }
                throw;
            }

            res.ThrowIfUpdateNodeError();
        }

        /// <summary>
        /// Returns the key archive from IRP server. This resource is used for read operations and each time retrieves
        /// archive from server. If original certificate has been created by IRP service key escrow, it can be
        /// re-emerged again by this method. In deferred private key creation, to recover the key, current user should be
        /// authorized to access the certificate whether it is the issuer user or the certificate subject.
        /// </summary>
        /// <param name="archiveName">X509 common name of certificate</param>
        /// <param name="forceConnect">Use this parameter only when you need to reconnect and authenticate to the server.</param>
        /// <returns>Certificate collection containing clients and issuer certificates archived.</returns>
        public List<Common.Certificate> GetKeyArchive(string archiveName, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            IEnumerable<Common.Certificate> certificates;
            try
            {
                // Without KEYESCROW the archive is read as plain PKCS12 copies, which need no
                // passphrase exchange.
                if (!Capabilities.HasFlag(ServerCapabilities.KEYESCROW))
                {
                    // This path returns only certificate content converted from PEM, with no key
                    // loaded. Entries that fail are left out, not reported.
                    return GetAllPkcs12(archiveName);
                }

                // KEYESCROW without KEYRECOVERY fails here, before any random passphrase is
                // generated or sent.
                ValidationExtension.ThrowIfFails(Capabilities.HasFlag(ServerCapabilities.KEYRECOVERY),
                    "You may have backup certificates which cannot be installed directly. Please contact your administrator to recover them.");

                // Generate a random Passphrase to protect the archive
                string secureRandom = CryptoExtension.GenerateSecureRandom(24);

                // Encrypt passphrase with key escrow certificate
                var keaCert = GetKeaCertificate();
                ValidationExtension.ThrowIfNull(keaCert,
                $"Failed to get key archive ({archiveName}): Invalid key escrow certificate");
                // Only the form encrypted with the escrow agent certificate is sent. The plain
                // passphrase stays in this process for ParseCertificate.
                string encrypted = CryptoExtension.Encrypt(keaCert, secureRandom);

                // Prepare the certificate
                GetKeyArchive certReq = new GetKeyArchive
                {
                    ArchiveName = archiveName,
                    Passphrase = encrypted
                };
                KeyArchive res = certReq.Execute(_tcpClient);
                res.ThrowIfError($"Failed to fetch archive ({archiveName})");

                // The Select is deferred. Parsing runs at the ToList after the try block, so a
                // parse failure there is not checked for connection errors. A null Archives list
                // gives a null result.
                certificates = res.Archives?.Select(x =>
                {
                    Common.Certificate cert = x.ParseCertificate(secureRandom,
                        X509KeyStorageFlags.Exportable | X509KeyStorageFlags.MachineKeySet);
                    cert.CertificateName = archiveName;
                    return cert;
                });
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetKeyArchive(archiveName, true);
                }
                throw;
            }


            // ToList runs the deferred archive parsing here, outside the try block.
            return certificates?.ToList();
        }

        /// <summary>
        /// Gets a previously requested certificate by its name and creation time
        /// </summary>
        /// <param name="createdDate">The date/time that the certificate was initially created (provided by the client application)</param>
        /// <param name="certificateName">Certificate name of the request; the client id is used if empty</param>
        /// <param name="forceConnect">Internal directive to forcefully initialize and reconnect - Not intended to use outside of the library or advanced</param>
        /// <returns>Requested certificate</returns>
        /// <exception cref="Exception">PolicyViolation, StaleSubmission, DuplicateRequest, etc.</exception>
        public Common.Certificate GetCertificate(DateTime createdDate, string certificateName = null,
            bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            Common.Certificate cert;
            try
            {
                Message.Response.Certificate res = new GetCertificate
                {
                    CertificateName = string.IsNullOrEmpty(certificateName) ? ClientId : certificateName,
                    CreationTime = createdDate
                }.Execute(_tcpClient);

                res.ThrowIfGetCertError();

                // An empty password is passed because the returned content is expected to need
                // none.
                cert = res.Cert.ParseCertificate("", X509KeyStorageFlags.DefaultKeySet);
                cert.CreationTime = res.CreationTime;
                cert.Status = res.CertStatus;
                cert.CertificateName = res.CertificateName;

                cert.Load();
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return GetCertificate(createdDate, certificateName, true);
                }
                throw;
            }

            return cert;
        }

        /// <summary>
        /// Requests a certificate with provided CSR
        /// </summary>
        /// <param name="csr">Certificate signing request content</param>
        /// <param name="certificateName">Assigns a custom unique certificate name for the request</param>
        /// <param name="profileName">Assigns a custom profile name for the request</param>
        /// <param name="certType">Certificate type, which Authentication or Encipherment</param>
        /// <param name="validityDays">Unused parameter (May be used by the server in the future)</param>
        /// <param name="forceConnect">Internal directive to forcefully initialize and reconnect - Not intended to use outside of the library or advanced</param>
        /// <returns>Requested certificate</returns>
        /// <exception cref="Exception">PolicyViolation, StaleSubmission, DuplicateRequest, etc.</exception>
        public Common.Certificate RequestNewCertificate(byte[] csr, string certificateName,
            string profileName = null, CertificateType? certType = null, int? validityDays = null, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);
            Common.Certificate cert;

            try
            {
                // The creation time is taken in UTC before submission, and together with the name
                // it identifies the request. A retry after a connection error builds a new time,
                // so it submits a new request rather than resending the old one.
                DateTime creationTime = DateTime.UtcNow;
                PutCsr csrReq = new PutCsr
                {
                    CsrName = certificateName,
                    Csr = Encoding.UTF8.GetString(csr),
                    CreationTime = creationTime,
                    Profile_Name = profileName,
                    CertType = certType.GetValueOrDefault(),
                    Validity_Days = validityDays.GetValueOrDefault()
                };
                Acknowledgement ack = csrReq.Execute(_tcpClient);

                ack.ThrowIfPutCsrError();

                // The server's creation time wins when it is present, so the follow-up
                // GetCertificate asks for the record under the key the server actually stored.
                creationTime = ack.CreationTime != default(DateTime) ? ack.CreationTime : creationTime;

                GetCertificate getCert = new GetCertificate
                {
                    CertificateName = certificateName,
                    CreationTime = creationTime,
                    ProfileName = profileName,
                    CertType = certType.GetValueOrDefault()
                };
                // This is the private overload. It may sleep and retry, or return a REQUESTED
                // placeholder instead of an issued certificate.
                cert = GetCertificate(getCert);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    return RequestNewCertificate(csr, certificateName, profileName, certType, validityDays, true);
                }
                throw;
            }

            return cert;
        }

        /// <summary>
        /// Publish certificate to IRP Server as a PUBLIC CERTIFICATE. This is a public resource and available to all users of the same
        /// organization. Certificate should be compiled to PKIX with or without header post-fix statements.
        /// Since Anchor v2.12.0.0 the certificate does not published automatically after private key escrow. This function needs to be used
        /// for other cases that client wants to publish the certificate.
        /// </summary>
        /// <param name="certificate">Certificate with loaded content</param>
        /// <param name="profileName">Target profile to publish certificate</param>
        /// <param name="certType">Certificate Type</param>
        /// <param name="forceConnect">Reinitialize the connection and authenticate the transaction if already connected</param>
        /// <exception cref="Exception">[pki_error] If anything unknowingly goes wrong it will be reported as status: PKI_ERROR</exception>
        public void PublishCertificate(Common.Certificate certificate,
            string profileName = null, CertificateType? certType = null, bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            // The request is built outside the try block, so a null certificate or null RawContent
            // throws directly and is never retried.
            PutCertificate publishRequest = new PutCertificate
            {
                Cert = Convert.ToBase64String(certificate.RawContent),
                CertificateName = certificate.CertificateName,
                CreationTime = certificate.CreationTime,
                ProfileName = profileName,
                CertType = certType.GetValueOrDefault()
            };

            Acknowledgement res;
            try
            {
                res = publishRequest.Execute(_tcpClient);
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    PublishCertificate(certificate, profileName, certType, true);
                    return;
                }
                throw;
            }

            res.ThrowIfError($"Failed to publish certificate: {certificate.CertificateName}");
        }

        /// <summary>
        /// Escrows existing certificate's private key as a KEY ARCHIVE. This is a private resource and only owner of certificate
        /// would be able to access it through GetKeyArchive. If server is not supporting KEYESCROW service, the certificate is stored as a non-escrowed PKCS12 copy.
        /// </summary>
        /// <param name="certificate">Existing device certificate to escrow</param>
        /// <param name="archiveName">Target name of the key archive on the server. Any existing record will be overwritten with the given name.</param>
        /// <param name="passphrase">Passphrase to protect private key of archive. This password is different from certificate password.</param>
        /// <param name="creationTime">Certificate creation time. Used as a unique key with certificate name</param>
        public void EscrowKey(X509Certificate2 certificate, string archiveName, string passphrase = null, DateTime creationTime = default(DateTime))
        {
            // Without a passphrase, a random one is used both to export the PFX and, encrypted, to
            // escrow it. The caller never sees it, so only the server-side escrow path can recover
            // it.
            string secureRandom = passphrase ?? CryptoExtension.GenerateSecureRandom(24);

            // binary format
            var bytes = certificate.Export(X509ContentType.Pfx, secureRandom);
            EscrowKey(bytes, archiveName, secureRandom, creationTime);
        }

        /// <summary>
        /// Escrows raw certificate in p12/pfx format as a KEY ARCHIVE. This is a private resource and only owner of certificate
        /// would be able to access it through GetKeyArchive. If server is not supporting KEYESCROW service, the certificate is stored as a non-escrowed PKCS12 copy.
        /// </summary>
        /// <param name="certContent">Existing device certificate to escrow in binary PFX format</param>
        /// <param name="archiveName">Target name of the key archive on the server. Any existing record will be overwritten with the given name.</param>
        /// <param name="passphrase">Passphrase to protect private key of archive. This password is different from certificate password.</param>
        /// <param name="creationTime">Certificate creation time. Used as a unique key with certificate name</param>
        /// <param name="forceConnect">Internal directive to forcefully initialize and reconnect - Not intended to use outside of the library or advanced</param>
        public void EscrowKey(byte[] certContent, string archiveName, string passphrase, DateTime creationTime = default(DateTime), bool forceConnect = false)
        {
            VerifyConnection(forceConnect);

            try
            {
                // Without KEYESCROW the PFX is stored as a plain PKCS12 copy, and the passphrase
                // is not sent.
                if (!Capabilities.HasFlag(ServerCapabilities.KEYESCROW))
                {
                    PutPKCS12Internal(archiveName, certContent, creationTime);
                    return;
                }

                // Encrypt passphrase with key escrow certificate
                var keaCert = GetKeaCertificate();
                ValidationExtension.ThrowIfNull(keaCert,
                $"Failed to get key archive ({archiveName}): Invalid key escrow certificate");
                // The passphrase reaches the server only encrypted to the escrow agent
                // certificate. A null passphrase here goes straight to Encrypt, because this
                // overload does not generate one.
                string encrypted = CryptoExtension.Encrypt(keaCert, passphrase);

                // Prepare the certificate
                PutKeyArchive certReq = new PutKeyArchive
                {
                    ArchiveName = archiveName,
                    Passphrase = encrypted,
                    CreationTime = creationTime,
                    Archive = certContent
                };
                Acknowledgement res = certReq.Execute(_tcpClient);
                res.ThrowIfError($"Failed to escrow key: {archiveName}");
            }
            catch (Exception e)
            {
                if (IsConnectionError(e))
                {
                    EscrowKey(certContent, archiveName, passphrase, creationTime, true);
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Disposes all connections gracefully; a quit message is sent to the server before the socket is closed.
        /// </summary>
        public void Disconnect()
        {
            if (_tcpClient == null)
            {
                return;
            }

            // Quit is best-effort. The socket is disposed and the state set to CLOSED even if
            // sending fails.
            try
            {
                new Quit().Execute(_tcpClient);
            }
            catch
            {
                /* It might be called on a closed socket */
            }

            _tcpClient.Dispose();
            ConnectionState = ConnectionState.CLOSED;
        }

        #region Private methods

        /// <summary>
        /// Initiates a TCP Client object and tries to connect to all given IRP server endpoints.
        /// </summary>
        private void InitTcp()
        {
            // A new TcpClient is created each time without disposing the previous one. Connect
            // tries the endpoints in list order.
            _tcpClient = new Net.TcpClient(_ep)
            {
                VerifyPeerCert = true,
                TrustValidation = _trustValidation
            };

            // Try to connect to server synchronously
            _tcpClient.Connect();
            // Connect is synchronous and may block indefinitely on an unresponsive server, which
            // is why the Connect documentation asks for a separate thread when a timeout is
            // needed.
            ConnectionState = ConnectionState.CONNECTED;
            ConnectedEndPoint = (System.Net.IPEndPoint)_tcpClient.RemoteEndPoint;
        }

        /// <summary>
        /// Handles all authentication methods available in this version
        ///
        /// Any authentication issue will be handled by exceptions. ErrorStatus would be returned often as
        /// AccessFailure, AccessForbidden, AccessExpired or AccessDenied.
        ///
        /// With PASSWORD-AUTH method credential is a combination of User Id + Credential(Password)
        /// </summary>
        /// <exception cref="IrpException">Server does not support TLS</exception>
        private void Authenticate()
        {
            // Channel bind and security

            ValidationExtension.ThrowIfFails(Capabilities.HasFlag(ServerCapabilities.TLS),
                new IrpException(Resources.ErrTlsNotSupported, ""));

            // A client certificate takes precedence over a password. Authentication then comes
            // from the TLS handshake alone, and no UPA message is sent.
            if (Credential.ClientCert?.XCert != null)
            {
                // Load client certificate if provided manually
                _tcpClient.Clientcert = Credential.ClientCert?.XCert;
                SwitchToSecureChannel();
                // strongly authenticated:  can refute full-auth status
                ConnectionState = ConnectionState.STRONG_AUTHENTICATED;
            }
            else
            {
                AuthenticateEntity(Credential);
                // authenticated: can refute credential failure
                ConnectionState = ConnectionState.AUTHENTICATED;

                ClientId = Credential.EntityId;
            }
        }

        private void GetServerCapabilities()
        {
            Message.Response.Capabilities capabilitiesRes = new GetCapabilities { Domain = _domain }.Execute(_tcpClient);
            capabilitiesRes.ThrowIfError("Failed to fetch server capabilities.");

            foreach (var item in capabilitiesRes.Capability)
            {
                // Unknown capability strings are ignored, so a newer server does not break an
                // older client.
                if (!Enum.TryParse(item, out ServerCapabilities capability))
                {
                    // We may not be capable to understand everything so unknown values should be just passed
                    continue;
                }

                // Flags are only ORed in and never cleared, so capabilities from an earlier
                // connection on the same Client remain after reconnecting to a server that lacks
                // them.
                Capabilities |= capability;
            }
        }

        /// <summary>
        /// Sends the start-tls command to server and switches to TLS secure socket
        /// </summary>
        private void SwitchToSecureChannel()
        {
            // This makes the call idempotent, because a second StartTls on an already secured
            // stream would not be understood.
            if (_tcpClient.Issecure)
            {
                return;
            }

            StartTls startTlsReq = new StartTls();
            Acknowledgement starttlsRes = startTlsReq.Execute(_tcpClient);
            // The server must acknowledge StartTls before the handshake begins. Without that, the
            // client would start TLS while the server still expects clear text.
            starttlsRes.ThrowIfError(Resources.ErrTlsFailed);

            _tcpClient.StartTLS();
            ConnectionState = ConnectionState.SECURED;
        }

        private void AuthenticateEntity(Credential credential)
        {
            SwitchToSecureChannel();

            // Authenticate user
            UPA upaReq = new UPA
            {
                UserId = credential.EntityId,
                Credential = credential.Passphrase,
                Domain = _domain
            };
            Acknowledgement res = upaReq.Execute(_tcpClient);

            // Since back-off state is handled, exceptions would refer to general credential failures
            if (res.Status == ResponseStatus.ACCESS_FAILURE)
            {
                throw new InvalidCredentialException();
            }

            res.ThrowIfError(string.Format(Resources.ErrAuthFailed, credential.EntityId));
            ConnectionState = ConnectionState.AUTHENTICATED;
        }

        /// <summary>
        /// Send a policy request and return back the certificate profiles.
        /// </summary>
        /// <param name="req">The profile request, by profile type or profile name.</param>
        /// <returns>List of certificate profiles</returns>
        private List<Profile> GetPolicy(GetProfiles req)
        {
            Message.Response.Profiles profReq = req.Execute(_tcpClient);
            profReq.ThrowIfError(Resources.ErrPolicyFailed);
            return profReq.Parse();
        }

        /// <summary>
        /// Gets the key escrow agent certificate of the server (fetched once and cached)
        /// </summary>
        /// <returns>Key escrow agent certificate</returns>
        private X509Certificate2 GetKeaCertificate()
        {
            // The escrow agent certificate is cached for the lifetime of the Client and survives
            // reconnects, so it is fetched at most once per server session.
            if (_keaCert == null)
            {
                GetKeaCertificate req = new GetKeaCertificate();
                Message.Response.Certificate res = req.Execute(_tcpClient);
                res.ThrowIfError("Failed to fetch key escrow certificate");
                _keaCert = res.Cert.ParseXCertificate();
            }

            return _keaCert;
        }

        private List<Common.Certificate> GetAllPkcs12(string entityName, int maxCount = 100, int lastIndex = -1)
        {
            // entityName is used as both name and filter. Only the first page of up to 100 entries
            // after index -1 is read.
            var p12List = new GetP12List { P12Name = entityName, Filter = entityName, MaxCount = maxCount, LastIndex = lastIndex };

            var bulkRes = p12List.Execute(_tcpClient);
            bulkRes.ThrowIfError("Failed to fetch p12 list");

            var certificates = new List<Common.Certificate>();
            foreach (var item in bulkRes.KeyArchiveList)
            {
                var name = item.ArchiveName;
                var creationTime = item.CreationTime;

                try
                {
                    GetPKCS12 getP12 = new GetPKCS12 { ArchiveName = name, CreationTime = creationTime };

                    var p12 = getP12.Execute(_tcpClient);
                    p12.ThrowIfError($"Failed to fetch p12 record: {name}|{creationTime}");

                    var cert = new Common.Certificate
                    {
                        RawContent = p12.Archives[0].PemToDer(PemHeader.CERTIFICATE),
                        CreationTime = p12.CreationTime,
                        CertificateName = p12.ArchiveName
                    };
                    certificates.Add(cert);
                }
                catch (Exception)
                {
                    // Any inner p12 errors may occur by data corruption or access issues, so just skip them
                }
            }

            return certificates;
        }

        /// <summary>
        /// Puts PKSC12 certificate to IRP System as a non-escrowed copy of certificate. This service may not be supported by the server.
        /// </summary>
        /// <param name="p12Name">Name of resource</param>
        /// <param name="p12Content">Encoded certificate</param>
        /// <param name="creationTime">Certificate creation time</param>
        private void PutPKCS12Internal(string p12Name, byte[] p12Content, DateTime creationTime)
        {
            PutPKCS12 req = new PutPKCS12 { ArchiveName = p12Name, CreationTime = creationTime, Archive = p12Content };
            var ack = req.Execute(_tcpClient);
            ack.ThrowIfError("Failed to put pkcs12: " + p12Name);
        }

        /// <summary>
        /// Sends the certificate request to IRP server and receives the certificate
        /// after checking for the correct status code.
        /// </summary>
        /// <param name="certReq">A certificate GetCertificate type which holds the request of GetCertificate</param>
        /// <returns>Certificate</returns>
        /// <exception cref="IrpException">[unauthorized] Unauthorized (node) certificate request by profile deny rule.</exception>
        /// <exception cref="IrpException">[pki_error] Anything unknowingly.</exception>
        /// <exception cref="IrpException">[already_exists] Certificate has been requested/issued targeting the same id (3-tupple key).</exception>
        /// <exception cref="IrpException">[policy_violation] Any profile requirement is not met such as: subject name, eku, key size/strength, key usage, etc.</exception>
        /// <exception cref="IrpException">[stale_submission] Certificate request is expired as there is a newer one.</exception>
        /// <exception cref="IrpException">[cert_request_rejected] Certificate request is rejected by the signer or explicitly a profile deny rule.</exception>
        private Common.Certificate GetCertificate(GetCertificate certReq)
        {
            Message.Response.Certificate getCertRes = certReq.Execute(_tcpClient);

            // The status code and the RetryAfter field tell whether the certificate is ready,
            // should be retried now, or is still pending on the server
            if (getCertRes.Status == ResponseStatus.SUCCESS)
            {
                Common.Certificate cert = new Common.Certificate() { CertContent = getCertRes.Cert, CertificateName = getCertRes.CertificateName };
                // If the server omits the creation time, the time from the request is kept. That
                // time is part of the key needed to fetch the same certificate later.
                cert.CreationTime = getCertRes.CreationTime != default(DateTime) ? getCertRes.CreationTime : certReq.CreationTime;
                cert.Status = getCertRes.CertStatus;

                cert.Load();
                return cert;
            }
            // Recoverable failure: wait for the given time and request again
            if (getCertRes.Status == ResponseStatus.RECOVERABLE_FAILURE)
            {
                // RetryAfter is in seconds, so a value of 30 blocks this thread for 30 s before
                // the same request is sent again. There is no cap on the number of rounds, which
                // means a server that keeps returning RECOVERABLE_FAILURE keeps this call blocked.
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(getCertRes.RetryAfter));
                return GetCertificate(certReq);
            }

            // A non-success status that carries a positive RetryAfter means the request is still
            // pending. The caller gets a REQUESTED placeholder with no certificate content, and
            // can retry it later with the same name and creation time.
            if (getCertRes.RetryAfter > 0)
            {
                return new Common.Certificate
                {
                    CertificateName = getCertRes.CertificateName,
                    CreationTime = getCertRes.CreationTime != default(DateTime) ? getCertRes.CreationTime : certReq.CreationTime,
                    Status = CertificateStatus.REQUESTED,
                    RetryAfter = TimeSpan.FromSeconds(getCertRes.RetryAfter),
                };
            }

            // This is reached only for a failure without RetryAfter. The null return is reached
            // only when ThrowIfError does not throw for the status.
            getCertRes.ThrowIfError("Failed to get certificate: " + certReq.CertificateName);
            return null;
        }

        /// <summary>
        /// When forced, this method reconnects to the server, fetches the server capabilities
        /// and performs the required authentication.
        /// </summary>
        /// <param name="forceConnect">Reconnect and authenticate; nothing is done otherwise</param>
        private void VerifyConnection(bool forceConnect = false)
        {
            // A false value does nothing at all, so callers rely on the socket opened earlier by
            // Connect or TryConnect. If no socket was ever opened, _tcpClient stays null until a
            // forced call creates one.
            if (!forceConnect)
            {
                return;
            }

            // The state is read before InitTcp, because InitTcp resets ConnectionState to
            // CONNECTED and the earlier authentication would otherwise be lost.
            var autheniticated = ConnectionState == ConnectionState.AUTHENTICATED ||
                ConnectionState == ConnectionState.STRONG_AUTHENTICATED;

            // Re-Connect to same endpoint if applicable
            InitTcp();
            GetServerCapabilities();

            // Once it was authenticated or a credential is set, re-authenticate
            if (Credential != null || autheniticated)
            {
                // Authenticate reads Credential. A client that has only called TryConnect, and has
                // no Credential set, stays unauthenticated on a forced reconnect.
                Authenticate();
            }
        }

        /// <summary>
        /// Verify whether the current connected is connected to the server and connection state
        /// </summary>
        /// <returns>True if the operation should be retried on a new connection</returns>
        private bool IsConnectionError(Exception e)
        {
            // SSL wrapped stream may also fail due to "Internal protocol error" message due to unknown reason.
            // It may also lie in a nested IO socket timeout. In these cases the connection is closed
            // and the error is passed on to the caller instead of retrying.
            // Otherwise, a lost connection is handled by a new connection
            // and if there is a protocol/certificate issue, it would kick back
            if (e.Message.Equals("Internal protocol failure.") ||
                (e is System.IO.IOException && e.InnerException != null &&
                (e.InnerException as SocketException)?.ErrorCode == (int)SocketError.TimedOut))
            {
                // Disconnect sends Quit, disposes the socket and sets the state to CLOSED. A later
                // call must therefore pass forceConnect to reopen the connection.
                Disconnect();
                return false;
            }

            // Any other exception on a dropped socket tells the caller to reconnect and retry.
            // Exceptions on a live socket, such as protocol or status errors, propagate unchanged.
            return !_tcpClient.Connected;
        }

        #endregion
    }
}
