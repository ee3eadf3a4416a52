// Stand-in for the macOS API: the native MacUtils class that 001_ApiDefinition binds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CoreFoundation;
using Foundation;
using Security;

namespace ObjCRuntime
{
    /// <summary>
    /// Answers init, ImportPKCS12:password:isExportable: (the PKCS#12 identities go into the keychain)
    /// and getDNSServers (the resolver's name servers).
    /// </summary>
    internal sealed class NativeMacUtils : NativeClass
    {
        public override string Name => "MacUtils";

        public override IntPtr Send(IntPtr self, string selector, IntPtr a1, IntPtr a2, byte a3)
        {
            switch (selector)
            {
                case "init":
                    return self;
                case "ImportPKCS12:password:isExportable:":
                    var data = Runtime.Get(a1) as NSData;
                    var password = CFString.FromHandle(a2);
                    return new IntPtr((int)ImportPKCS12(data?.ToArray(), password, a3 != 0));
                case "getDNSServers":
                    return Runtime.RegisterStrong(new NSArray(GetDNSServers()));
                default:
                    throw new InvalidOperationException($"-[MacUtils {selector}]: unrecognized selector");
            }
        }

        /// <summary>Imports every certificate of the PKCS#12 (with its private key, if any) into the keychain.</summary>
        internal static SecStatusCode ImportPKCS12(byte[] data, string password, bool isExportable)
        {
            if (data == null || password == null)
                return SecStatusCode.Param;
            X509Certificate2Collection certs;
            try
            {
                certs = X509CertificateLoader.LoadPkcs12Collection(data, password, X509KeyStorageFlags.Exportable);
            }
            catch (CryptographicException)
            {
                return SecStatusCode.AuthFailed;
            }
            var status = SecStatusCode.Success;
            foreach (var cert in certs)
            {
                var code = Keychain.AddIdentity(cert, isExportable);
                if (code != SecStatusCode.Success)
                    status = code;
            }
            return status;
        }

        internal static string[] GetDNSServers()
        {
            var servers = new List<string>();
            const string path = "/etc/resolv.conf";
            if (!File.Exists(path))
                return servers.ToArray();
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2 && parts[0] == "nameserver")
                    servers.Add(parts[1]);
            }
            return servers.ToArray();
        }
    }
}
