/*
 * Holds, for one protocol version, the wire name of every request and response message and the
 * message class each name maps to. Init builds an instance for the chosen version and publishes it
 * as Default, which stays null until Init runs. The constructor's switch fills each readonly name
 * field and its dictionary entry in the same statement, so a field and its entry always agree.
 * There are three name sets: V1_2, the short uppercase V1_3_Short, and V1_3, which is also used
 * for any other version value.
 */
using System;
using System.Collections.Generic;
using IRP.Common.Enumerator;
using IRP.Message;
using IRP.Message.Request;

namespace IRP.Infrastructure
{
    /// <summary>
    /// Only Init creates instances, because the constructor is private; once built, an instance's
    /// name fields cannot change.
    /// </summary>
    public class MessageTypes
    {
        /// <summary>
        /// Shared instance set by Init. It is null before the first Init call, and later calls
        /// replace it rather than update it, so a reference taken earlier keeps the old version's
        /// names.
        /// </summary>
        public static MessageTypes Default;

        /// <summary>
        /// Wire names for each message kind, assigned only in the constructor. A field the selected
        /// branch does not assign stays null: under V1_2, GetProfiles, Profiles, GetNodeCapability,
        /// NodeCapability, GetNode, Node, CreateNode and UpdateNode are all null.
        /// </summary>
        public readonly string GetCapabilities;
        public readonly string Capabilities;
        public readonly string StartTLS;
        public readonly string Quit;
        public readonly string Acknowledgement;
        public readonly string GetCACertificates;
        public readonly string CACertificates;
        public readonly string GetOIDCParams;
        public readonly string OIDCParams;
        public readonly string GetHierarchy;
        public readonly string Hierarchy;
        public readonly string GetProfiles;
        public readonly string Profiles;
        public readonly string Upa;
        public readonly string GetUser;
        public readonly string User;
        public readonly string GetUserCapability;
        public readonly string UserCapability;
        public readonly string GetNodeCapability;
        public readonly string NodeCapability;
        public readonly string GetNode;
        public readonly string Node;
        public readonly string CreateNode;
        public readonly string UpdateNode;
        public readonly string PutCsr;
        public readonly string GetCertificate;
        public readonly string Certificate;
        public readonly string PutCertificate;
        public readonly string GetKeaCertificate;
        public readonly string KeaCertificate;
        public readonly string GetKeyArchive;
        public readonly string KeyArchive;
        public readonly string GetPKCS12;
        public readonly string PKCS12;
        public readonly string PutKeyArchive;
        public readonly string PutPKCS12;
        public readonly string GetPKCS12List;
        public readonly string PKCS12List;
        /// <summary>
        /// Records which branch built this instance; it is a plain field, so changing it later
        /// alters no name field or dictionary entry.
        /// </summary>
        public ProtocolVersion Version;

        /// <summary>
        /// Maps each wire name of the selected version to the message class that carries it.
        /// Dictionary.Add throws on a repeated key, so names within one branch must be distinct.
        /// Several names share one class, so the map cannot be inverted from class to name.
        /// </summary>
        private Dictionary<string, Type> messageTypes;

        /// <summary>
        /// Each Add call assigns a readonly field inside its argument and uses the same string as
        /// the key; the assignment is allowed only because this is the constructor.
        /// </summary>
        private MessageTypes(ProtocolVersion pv)
        {
            Version = pv;
            messageTypes = new Dictionary<string, Type>();

            // Example: the acknowledgement response is Request_Status under V1_2, ACK under
            // V1_3_Short and Acknowledgement under V1_3, and all three map to the same
            // Acknowledgement response class.
            switch (pv)
            {
                // V1_2 set: underscore names, some shared with V1_3 such as Get_Capabilities, Quit
                // and Get_Certificate, and no profile or node messages.
                case ProtocolVersion.V1_2:
                    messageTypes.Add(GetCapabilities = "Get_Capabilities", typeof(GetCapabilities));
                    messageTypes.Add(Capabilities = "Capabilities", typeof(Message.Response.Capabilities));
                    messageTypes.Add(StartTLS = "STARTTLS", typeof(StartTls));
                    messageTypes.Add(Quit = "Quit", typeof(Quit));
                    messageTypes.Add(Acknowledgement = "Request_Status", typeof(Message.Response.Acknowledgement));
                    messageTypes.Add(GetCACertificates = "Get_CA_Certs", typeof(GetCACertificates));
                    messageTypes.Add(CACertificates = "CA_Certificates", typeof(Message.Response.CACertificates));
                    messageTypes.Add(GetOIDCParams = "Get_OIDC_Params", typeof(GetOIDCParams));
                    messageTypes.Add(OIDCParams = "OIDCParameters", typeof(Message.Response.OIDCParams));
                    // UPA keeps the same name in all three sets.
                    messageTypes.Add(Upa = "UPA", typeof(Message.Request.UPA));
                    messageTypes.Add(GetHierarchy = "Get_Hierarchy", typeof(Message.Request.GetHierarchy));
                    messageTypes.Add(Hierarchy = "Hierarchy_Info", typeof(Message.Response.Hierarchy));
                    messageTypes.Add(GetUser = "Get_User", typeof(Message.Request.GetUser));
                    messageTypes.Add(User = "User_Info", typeof(Message.Response.User));
                    // V1_2 has only the user capability pair; V1_3 reuses these same two classes
                    // for node capability as well.
                    messageTypes.Add(GetUserCapability = "Get_User_Capability_Info", typeof(Message.Request.GetEntityCapability));
                    messageTypes.Add(UserCapability = "User_Capability_Info", typeof(Message.Response.EntityCapability));
                    messageTypes.Add(PutCsr = "Put_CSR", typeof(Message.Request.PutCsr));
                    messageTypes.Add(GetCertificate = "Get_Certificate", typeof(Message.Request.GetCertificate));
                    messageTypes.Add(Certificate = "Certificate", typeof(Message.Response.Certificate));
                    messageTypes.Add(PutCertificate = "Put_Certificate", typeof(Message.Request.PutCertificate));
                    // The chained assignment gives GetKeaCertificate and KeaCertificate the same
                    // string, so a single dictionary entry covers both and maps to the
                    // GetKeaCertificate request class. In the V1_3 sets, by contrast, the KEA
                    // response name maps to the Certificate response class.
                    messageTypes.Add(GetKeaCertificate = KeaCertificate = "Get_KEA_Cert", typeof(Message.Request.GetKeaCertificate));
                    messageTypes.Add(GetKeyArchive = "Get_KeyArchive", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(KeyArchive = "KeyArchive", typeof(Message.Response.KeyArchive));
                    // The PKCS12 names reuse the key-archive request and response classes, and
                    // Put_PKCS12 below reuses PutKeyArchive; only the wire names differ.
                    messageTypes.Add(GetPKCS12 = "Get_PKCS12", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(PKCS12 = "PKCS12", typeof(Message.Response.KeyArchive));
                    messageTypes.Add(PutKeyArchive = "Put_KeyArchive", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(PutPKCS12 = "Put_PKCS12", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(GetPKCS12List = "Get_PKCS12_List", typeof(Message.Request.GetP12List));
                    messageTypes.Add(PKCS12List = "PKCS12_List", typeof(Message.Response.P12List));
                    break;
                // V1_3_Short set: compact uppercase tokens covering the same message kinds as
                // V1_3.
                case ProtocolVersion.V1_3_Short:
                    messageTypes.Add(GetCapabilities = "GETCAP", typeof(Message.Request.GetCapabilities));
                    messageTypes.Add(Capabilities = "CAPS", typeof(Message.Response.Capabilities));
                    messageTypes.Add(StartTLS = "STRTLS", typeof(Message.Request.StartTls));
                    messageTypes.Add(Quit = "QUIT", typeof(Message.Request.Quit));
                    messageTypes.Add(Acknowledgement = "ACK", typeof(Message.Response.Acknowledgement));
                    messageTypes.Add(GetCACertificates = "GETCACRTS", typeof(GetCACertificates));
                    messageTypes.Add(CACertificates = "CACRTS", typeof(Message.Response.CACertificates));

                    messageTypes.Add(GetOIDCParams = "GETOIDC", typeof(Message.Request.GetOIDCParams));
                    messageTypes.Add(OIDCParams = "OIDC", typeof(Message.Response.OIDCParams));
                    messageTypes.Add(Upa = "UPA", typeof(Message.Request.UPA));
                    messageTypes.Add(GetHierarchy = "GETHRCH", typeof(Message.Request.GetHierarchy));
                    messageTypes.Add(Hierarchy = "HRCH", typeof(Message.Response.Hierarchy));
                    messageTypes.Add(GetProfiles = "GETPRFLS", typeof(Message.Request.GetProfiles));
                    messageTypes.Add(Profiles = "PRFLS", typeof(Message.Response.Profiles));
                    messageTypes.Add(GetUser = "GETUSER", typeof(Message.Request.GetUser));
                    messageTypes.Add(User = "USER", typeof(Message.Response.User));
                    messageTypes.Add(GetUserCapability = "GETUCAP", typeof(Message.Request.GetEntityCapability));
                    messageTypes.Add(UserCapability = "UCAP", typeof(Message.Response.EntityCapability));
                    // Node capability reuses the GetEntityCapability request and EntityCapability
                    // response classes used for users; only the names GETNCAP and NCAP tell them
                    // apart.
                    messageTypes.Add(GetNodeCapability = "GETNCAP", typeof(Message.Request.GetEntityCapability));
                    messageTypes.Add(NodeCapability = "NCAP", typeof(Message.Response.EntityCapability));
                    messageTypes.Add(GetNode = "GETNODE", typeof(Message.Request.GetNode));
                    messageTypes.Add(Node = "NODE", typeof(Message.Response.Node));
                    messageTypes.Add(CreateNode = "CR8NODE", typeof(Message.Request.CreateNode));
                    // Update uses the CreateNode request class, so the name UPDTNODE is the only
                    // thing that distinguishes it from creation.
                    messageTypes.Add(UpdateNode = "UPDTNODE", typeof(Message.Request.CreateNode));
                    messageTypes.Add(PutCsr = "PUTCSR", typeof(Message.Request.PutCsr));
                    messageTypes.Add(GetCertificate = "GETCRT", typeof(Message.Request.GetCertificate));
                    messageTypes.Add(Certificate = "CRT", typeof(Message.Response.Certificate));
                    messageTypes.Add(PutCertificate = "PUTCRT", typeof(Message.Request.PutCertificate));
                    messageTypes.Add(GetKeaCertificate = "GETEACRT", typeof(Message.Request.GetKeaCertificate));
                    // The KEA certificate response gets its own name here but reuses the general
                    // Certificate response class.
                    messageTypes.Add(KeaCertificate = "EACRT", typeof(Message.Response.Certificate));
                    messageTypes.Add(GetKeyArchive = "GETARCH", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(KeyArchive = "ARCH", typeof(Message.Response.KeyArchive));
                    messageTypes.Add(GetPKCS12 = "GETP12", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(PKCS12 = "P12", typeof(Message.Response.KeyArchive));
                    messageTypes.Add(PutKeyArchive = "PUTARCH", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(PutPKCS12 = "PUTP12", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(GetPKCS12List = "GETP12S", typeof(Message.Request.GetP12List));
                    messageTypes.Add(PKCS12List = "P12S", typeof(Message.Response.P12List));
                    break;
                // V1_3 set, also chosen for any ProtocolVersion value not matched above, which
                // makes V1_3 both the fallback and the Init default.
                case ProtocolVersion.V1_3:
                default:
                    messageTypes.Add(GetCapabilities = "Get_Capabilities", typeof(Message.Request.GetCapabilities));
                    messageTypes.Add(Capabilities = "Capabilities", typeof(Message.Response.Capabilities));
                    messageTypes.Add(StartTLS = "Start_Tls", typeof(Message.Request.StartTls));
                    messageTypes.Add(Quit = "Quit", typeof(Message.Request.Quit));
                    messageTypes.Add(Acknowledgement = "Acknowledgement", typeof(Message.Response.Acknowledgement));
                    messageTypes.Add(GetCACertificates = "Get_CA_Certificates", typeof(GetCACertificates));
                    messageTypes.Add(CACertificates = "CA_Certificates", typeof(Message.Response.CACertificates));
                    messageTypes.Add(GetOIDCParams = "Get_OIDC_Params", typeof(GetOIDCParams));
                    messageTypes.Add(OIDCParams = "OIDC_Params", typeof(Message.Response.OIDCParams));
                    messageTypes.Add(Upa = "UPA", typeof(Message.Request.UPA));
                    messageTypes.Add(GetHierarchy = "Get_Hierarchy", typeof(Message.Request.GetHierarchy));
                    messageTypes.Add(Hierarchy = "Hierarchy", typeof(Message.Response.Hierarchy));
                    messageTypes.Add(GetProfiles = "Get_Profiles", typeof(Message.Request.GetProfiles));
                    messageTypes.Add(Profiles = "Profiles", typeof(Message.Response.Profiles));
                    messageTypes.Add(GetUser = "Get_User", typeof(Message.Request.GetUser));
                    messageTypes.Add(User = "User", typeof(Message.Response.User));
                    messageTypes.Add(GetUserCapability = "Get_User_Capability", typeof(Message.Request.GetEntityCapability));
                    messageTypes.Add(UserCapability = "User_Capability", typeof(Message.Response.EntityCapability));
                    messageTypes.Add(GetNodeCapability = "Get_Node_Capability", typeof(Message.Request.GetEntityCapability));
                    messageTypes.Add(NodeCapability = "Node_Capability", typeof(Message.Response.EntityCapability));
                    messageTypes.Add(GetNode = "Get_Node", typeof(Message.Request.GetNode));
                    messageTypes.Add(Node = "Node", typeof(Message.Response.Node));
                    messageTypes.Add(CreateNode = "Create_Node", typeof(Message.Request.CreateNode));
                    messageTypes.Add(UpdateNode = "Update_Node", typeof(Message.Request.CreateNode));
                    messageTypes.Add(PutCsr = "Put_Csr", typeof(Message.Request.PutCsr));
                    messageTypes.Add(GetCertificate = "Get_Certificate", typeof(Message.Request.GetCertificate));
                    messageTypes.Add(Certificate = "Certificate", typeof(Message.Response.Certificate));
                    messageTypes.Add(PutCertificate = "Put_Certificate", typeof(Message.Request.PutCertificate));
                    messageTypes.Add(GetKeaCertificate = "Get_Kea_Certificate", typeof(Message.Request.GetKeaCertificate));
                    messageTypes.Add(KeaCertificate = "Kea_Certificate", typeof(Message.Response.Certificate));
                    messageTypes.Add(GetKeyArchive = "Get_Key_Archive", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(KeyArchive = "Key_Archive", typeof(Message.Response.KeyArchive));
                    messageTypes.Add(GetPKCS12 = "Get_Pkcs12", typeof(Message.Request.GetKeyArchive));
                    messageTypes.Add(PKCS12 = "Pkcs12", typeof(Message.Response.KeyArchive));
                    messageTypes.Add(PutKeyArchive = "Put_Key_Archive", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(PutPKCS12 = "Put_Pkcs12", typeof(Message.Request.PutKeyArchive));
                    messageTypes.Add(GetPKCS12List = "Get_Pkcs12_List", typeof(Message.Request.GetP12List));
                    messageTypes.Add(PKCS12List = "Pkcs12_List", typeof(Message.Response.P12List));

                    break;
            }
        }

        /// <summary>
        /// Builds a fresh instance for the given version, V1_3 when none is given, and replaces
        /// Default with it.
        /// </summary>
        public static void Init(ProtocolVersion version = ProtocolVersion.V1_3) => Default = new MessageTypes(version);
    }
}
