// 002: the IRP client against an IRP server (e.g. the stand-in in stubs/IrpServer).
// dotnet run examples/IrpClient.cs -- <host:port> <ca.pem> <user id> <password>
#:project ../002_IRP/IRP.csproj

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using IRP;
using IRP.Common;
using IRP.Common.Enumerator;
using IRP.Common.Interface;

var client = new Client(new List<IPEndPoint> { IPEndPoint.Parse(args[0]) },
    new CaTrust { Ca = X509Certificate2.CreateFromPem(File.ReadAllText(args[1])) });
try
{
    client.Connect(new Credential { EntityId = args[2], Passphrase = args[3] });
    Console.WriteLine("Capabilities: " + string.Join(", ",
        Enum.GetValues<ServerCapabilities>().Where(c => client.Capabilities.HasFlag(c))));

    var user = client.GetUser();
    Console.WriteLine("User: " + user.Id + " (" + user.Name + ", " + user.Organization + ")");
    client.Disconnect();
}
catch (Exception ex)
{
    Console.WriteLine(ex.GetType().Name + ": " + ex.Message);
}

// The caller's check of the server's TLS certificate: it must chain to the given CA.
class CaTrust : ITrustValidation
{
    public X509Certificate2 Ca;

    public bool ValidateTrust(X509Certificate2 cert)
    {
        using var chain = new X509Chain();
        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
        chain.ChainPolicy.CustomTrustStore.Add(Ca);
        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
        return chain.Build(cert);
    }
}
