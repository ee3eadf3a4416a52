// Stand-in for the IRP management server: message names, request reading and reply writing on the wire.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace IrpServer
{
    /// <summary>Every request the IRP client sends.</summary>
    public enum Msg
    {
        Unknown, GetCapabilities, StartTls, Quit, Upa, GetCACertificates, GetOIDCParams, GetHierarchy, GetProfiles,
        GetUser, GetUserCapability, GetNodeCapability, GetNode, CreateNode, UpdateNode, PutCsr, GetCertificate,
        PutCertificate, GetKeaCertificate, GetKeyArchive, GetPKCS12, PutKeyArchive, PutPKCS12, GetPKCS12List
    }

    /// <summary>The three name sets: 1.2, long-form 1.3 and short-form 1.3 (both 1.3 forms carry "1.3").</summary>
    public enum Dialect { V1_2, V1_3, V1_3_Short }

    /// <summary>Reply status codes as they stand on the wire.</summary>
    public static class Status
    {
        public const int Success = 0, Fatal = 1, Service = 2, Request = 3, Access = 4, Application = 5, Internal = 6, Recoverable = 7;
    }

    /// <summary>A failed request: the status and failure text the reply carries.</summary>
    public class IrpError : Exception
    {
        public readonly int Status;
        public readonly int RetryAfter;

        public IrpError(int status, string text, int retryAfter = 0) : base(text)
        {
            Status = status;
            RetryAfter = retryAfter;
        }
    }

    public static class Wire
    {
        private const string Ack12 = "Request_Status", Ack13 = "Acknowledgement", Ack13S = "ACK";

        // message, request names (1.2, 1.3, 1.3 short), reply names (1.2, 1.3, 1.3 short); null where a version lacks it
        private static readonly (Msg msg, string[] req, string[] res)[] Table =
        {
            (Msg.GetCapabilities, new[] { "Get_Capabilities", "Get_Capabilities", "GETCAP" }, new[] { "Capabilities", "Capabilities", "CAPS" }),
            (Msg.StartTls, new[] { "STARTTLS", "Start_Tls", "STRTLS" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.Quit, new[] { "Quit", "Quit", "QUIT" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.Upa, new[] { "UPA", "UPA", "UPA" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.GetCACertificates, new[] { "Get_CA_Certs", "Get_CA_Certificates", "GETCACRTS" }, new[] { "CA_Certificates", "CA_Certificates", "CACRTS" }),
            (Msg.GetOIDCParams, new[] { "Get_OIDC_Params", "Get_OIDC_Params", "GETOIDC" }, new[] { "OIDCParameters", "OIDC_Params", "OIDC" }),
            (Msg.GetHierarchy, new[] { "Get_Hierarchy", "Get_Hierarchy", "GETHRCH" }, new[] { "Hierarchy_Info", "Hierarchy", "HRCH" }),
            (Msg.GetProfiles, new[] { null, "Get_Profiles", "GETPRFLS" }, new[] { null, "Profiles", "PRFLS" }),
            (Msg.GetUser, new[] { "Get_User", "Get_User", "GETUSER" }, new[] { "User_Info", "User", "USER" }),
            (Msg.GetUserCapability, new[] { "Get_User_Capability_Info", "Get_User_Capability", "GETUCAP" }, new[] { "User_Capability_Info", "User_Capability", "UCAP" }),
            (Msg.GetNodeCapability, new[] { null, "Get_Node_Capability", "GETNCAP" }, new[] { null, "Node_Capability", "NCAP" }),
            (Msg.GetNode, new[] { null, "Get_Node", "GETNODE" }, new[] { null, "Node", "NODE" }),
            (Msg.CreateNode, new[] { null, "Create_Node", "CR8NODE" }, new[] { null, Ack13, Ack13S }),
            (Msg.UpdateNode, new[] { null, "Update_Node", "UPDTNODE" }, new[] { null, Ack13, Ack13S }),
            (Msg.PutCsr, new[] { "Put_CSR", "Put_Csr", "PUTCSR" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.GetCertificate, new[] { "Get_Certificate", "Get_Certificate", "GETCRT" }, new[] { "Certificate", "Certificate", "CRT" }),
            (Msg.PutCertificate, new[] { "Put_Certificate", "Put_Certificate", "PUTCRT" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.GetKeaCertificate, new[] { "Get_KEA_Cert", "Get_Kea_Certificate", "GETEACRT" }, new[] { "Get_KEA_Cert", "Kea_Certificate", "EACRT" }),
            (Msg.GetKeyArchive, new[] { "Get_KeyArchive", "Get_Key_Archive", "GETARCH" }, new[] { "KeyArchive", "Key_Archive", "ARCH" }),
            (Msg.GetPKCS12, new[] { "Get_PKCS12", "Get_Pkcs12", "GETP12" }, new[] { "PKCS12", "Pkcs12", "P12" }),
            (Msg.PutKeyArchive, new[] { "Put_KeyArchive", "Put_Key_Archive", "PUTARCH" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.PutPKCS12, new[] { "Put_PKCS12", "Put_Pkcs12", "PUTP12" }, new[] { Ack12, Ack13, Ack13S }),
            (Msg.GetPKCS12List, new[] { "Get_PKCS12_List", "Get_Pkcs12_List", "GETP12S" }, new[] { "PKCS12_List", "Pkcs12_List", "P12S" }),
        };

        public static string DateText(DateTime utc) => utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);

        /// <summary>Normalises a creation time to the wire text in UTC; null when missing or unreadable.</summary>
        public static string NormTime(string text)
        {
            if (string.IsNullOrWhiteSpace(text) ||
                !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime dt))
                return null;
            return DateText(dt);
        }

        /// <summary>The time a client sends when it has none (DateTime.MinValue / default).</summary>
        public static bool IsUnset(string normTime) => normTime == null || normTime.StartsWith("0001-01-01");

        /// <summary>Returns the parsed message when the buffer holds one complete XML document, else null.</summary>
        public static XDocument TryParse(byte[] buffer, int length)
        {
            try
            {
                using var ms = new MemoryStream(buffer, 0, length);
                using var reader = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                return XDocument.Load(reader);
            }
            catch (XmlException)
            {
                return null;
            }
        }

        public static string AckName(Dialect d) => d == Dialect.V1_2 ? Ack12 : d == Dialect.V1_3 ? Ack13 : Ack13S;

        public static string ReplyName(Msg msg, Dialect d)
        {
            foreach (var row in Table)
                if (row.msg == msg)
                    return row.res[(int)d];
            return AckName(d);
        }

        public static Request Read(XDocument doc)
        {
            var root = doc.Root;
            var req = new Request { Root = root };
            req.Type = Field(root, "Message_Type") ?? "";
            req.VersionText = Field(root, "Protocol_Version") ?? "";
            req.MessageId = Field(root, "Message_ID", "Message_Id") ?? "0";
            bool v12 = req.VersionText == "1.2";
            req.Dialect = v12 ? Dialect.V1_2 : Dialect.V1_3;
            req.Known = v12 || req.VersionText == "1.3";
            foreach (var row in Table)
            {
                if (v12 && row.req[0] == req.Type) { req.Msg = row.msg; break; }
                if (!v12 && row.req[1] == req.Type) { req.Msg = row.msg; break; }
                if (!v12 && row.req[2] == req.Type) { req.Msg = row.msg; req.Dialect = Dialect.V1_3_Short; break; }
            }
            return req;
        }

        /// <summary>First of the given child elements that is present (the versions spell some fields differently).</summary>
        public static string Field(XElement parent, params string[] names)
        {
            foreach (var name in names)
            {
                var e = parent.Element(name);
                if (e != null)
                    return e.Value;
            }
            return null;
        }
    }

    public class Request
    {
        public XElement Root;
        public string Type;
        public string VersionText;
        public string MessageId;
        public Dialect Dialect;
        public Msg Msg;
        public bool Known;

        public bool V12 => Dialect == Dialect.V1_2;

        public string Get(params string[] names)
        {
            var value = Wire.Field(Root, names);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>Key/value block such as Attributes: element names are XML-encoded keys.</summary>
        public List<KeyValuePair<string, string>> GetPairs(string name)
        {
            var block = Root.Element(name);
            if (block == null)
                return null;
            return block.Elements().Select(e => new KeyValuePair<string, string>(XmlConvert.DecodeName(e.Name.LocalName), e.Value)).ToList();
        }
    }

    /// <summary>One reply: header fields come from the request, body elements are added by the handler.</summary>
    public class Reply
    {
        public int Status;
        public string Failure;
        public int RetryAfter;
        public readonly List<XElement> Body = new List<XElement>();

        public Reply Add(string name, object value)
        {
            if (value == null)
                return this;
            if (value is bool b)
                value = b ? "true" : "false";
            Body.Add(new XElement(name, value));
            return this;
        }

        public Reply Add(XElement element)
        {
            Body.Add(element);
            return this;
        }

        public byte[] ToBytes(Request req, string replyType)
        {
            var msg = new XElement("Message",
                new XElement("Message_Type", replyType),
                new XElement("Protocol_Version", req.Known ? req.VersionText : "1.3"),
                new XElement(req.V12 ? "Message_Id" : "Message_ID", req.MessageId),
                new XElement("Message_Request_Type", req.Type),
                new XElement("Status", Status));
            if (Failure != null)
                msg.Add(new XElement("Failure_Info", Failure));
            if (RetryAfter > 0)
                msg.Add(new XElement("Retry_After", RetryAfter));
            msg.Add(Body);

            using var ms = new MemoryStream();
            var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (var writer = XmlWriter.Create(ms, settings))
                new XDocument(new XDeclaration("1.0", "utf-8", null), msg).Save(writer);
            return ms.ToArray();
        }
    }
}
