// Stand-in for the IRP management server: its settings, from command-line arguments or IRP_SERVER_* environment variables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace IrpServer
{
    public class UserSeed
    {
        public string Id;
        public string Password;
        public bool Licensed = true;
    }

    public class ServerSettings
    {
        public string Host = "127.0.0.1";
        public int Port = 4343;
        public List<UserSeed> Users = new List<UserSeed>();
        public string CaFile;
        public bool AutoApprove;
        public List<string> Capabilities = new List<string> { "TLS", "SCA", "UPA", "OIDC", "KEYESCROW", "KEYRECOVERY" };
        public string Organization = "IRP Stand-in";
        public string ContactEmail = "pki-admin@irp-stand-in.example";
        public string ContactPhone = "+1 555 0100";
        public string OidcClientId = "irp-stand-in";
        public string OidcIssuer = "https://127.0.0.1/oidc";
        public List<string> OidcAdditionalIssuers = new List<string>();
        public bool Quiet;

        public const string Usage =
@"IrpServer [--host 127.0.0.1] [--port 4343] [--user ID:PASSWORD[:nolicense]]... [--ca-file PATH]
          [--auto-approve] [--capabilities TLS,SCA,UPA,OIDC,KEYESCROW,KEYRECOVERY] [--organization NAME]
          [--contact-email ADDRESS] [--contact-phone NUMBER]
          [--oidc-client-id ID] [--oidc-issuer URI] [--oidc-additional-issuers URI,URI] [--quiet]
Each option may also come from the environment: IRP_SERVER_HOST, IRP_SERVER_PORT, IRP_SERVER_USERS
(ID:PASSWORD pairs separated by ';'), IRP_SERVER_CA_FILE, IRP_SERVER_AUTO_APPROVE (1/true),
IRP_SERVER_CAPABILITIES, IRP_SERVER_ORGANIZATION, IRP_SERVER_CONTACT_EMAIL, IRP_SERVER_CONTACT_PHONE, IRP_SERVER_OIDC_CLIENT_ID, IRP_SERVER_OIDC_ISSUER,
IRP_SERVER_OIDC_ADDITIONAL_ISSUERS. Arguments win over the environment.";

        public static ServerSettings Load(string[] args, Func<string, string> env)
        {
            var s = new ServerSettings();
            s.Apply("host", env("IRP_SERVER_HOST"));
            s.Apply("port", env("IRP_SERVER_PORT"));
            foreach (var user in (env("IRP_SERVER_USERS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                s.Apply("user", user);
            s.Apply("ca-file", env("IRP_SERVER_CA_FILE"));
            var auto = env("IRP_SERVER_AUTO_APPROVE");
            if (auto == "1" || string.Equals(auto, "true", StringComparison.OrdinalIgnoreCase))
                s.AutoApprove = true;
            s.Apply("capabilities", env("IRP_SERVER_CAPABILITIES"));
            s.Apply("organization", env("IRP_SERVER_ORGANIZATION"));
            s.Apply("contact-email", env("IRP_SERVER_CONTACT_EMAIL"));
            s.Apply("contact-phone", env("IRP_SERVER_CONTACT_PHONE"));
            s.Apply("oidc-client-id", env("IRP_SERVER_OIDC_CLIENT_ID"));
            s.Apply("oidc-issuer", env("IRP_SERVER_OIDC_ISSUER"));
            s.Apply("oidc-additional-issuers", env("IRP_SERVER_OIDC_ADDITIONAL_ISSUERS"));

            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--"))
                    throw new ArgumentException("Unknown argument: " + args[i]);
                string name = args[i].Substring(2);
                if (name == "auto-approve") { s.AutoApprove = true; continue; }
                if (name == "quiet") { s.Quiet = true; continue; }
                if (i + 1 >= args.Length || !s.Apply(name, args[i + 1]))
                    throw new ArgumentException("Unknown argument or missing value: " + args[i]);
                i++;
            }
            return s;
        }

        private bool Apply(string name, string value)
        {
            if (value == null)
                return true;
            switch (name)
            {
                case "host": Host = value; break;
                case "port": Port = int.Parse(value); break;
                case "ca-file": CaFile = value; break;
                case "capabilities": Capabilities = Split(value); break;
                case "organization": Organization = value; break;
                case "contact-email": ContactEmail = value; break;
                case "contact-phone": ContactPhone = value; break;
                case "oidc-client-id": OidcClientId = value; break;
                case "oidc-issuer": OidcIssuer = value; break;
                case "oidc-additional-issuers": OidcAdditionalIssuers = Split(value); break;
                case "user":
                    var parts = value.Split(':');
                    if (parts.Length < 2 || parts[0].Length == 0)
                        throw new ArgumentException("A user is ID:PASSWORD[:nolicense], got: " + value);
                    Users.Add(new UserSeed { Id = parts[0], Password = parts[1], Licensed = !(parts.Length > 2 && parts[2] == "nolicense") });
                    break;
                default: return false;
            }
            return true;
        }

        private static List<string> Split(string value) =>
            value.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
    }
}
