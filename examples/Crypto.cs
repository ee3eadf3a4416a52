// 003: a certificate and a digest with the library's own classes, then a component call.
// dotnet run examples/Crypto.cs -- <certificate file (PEM or DER)> <any file>
#:project ../003_NSoftware/NSoftware.csproj

using System;
using System.IO;
using nsoftware.SecureBlackbox;
using SBX509;

var cert = new TElX509Certificate();
Console.WriteLine("LoadFromFileAuto: " + cert.LoadFromFileAuto(args[0], ""));
Console.WriteLine("Subject: " + cert.SubjectRDN.SaveToDNString());
Console.WriteLine("Issuer: " + cert.IssuerRDN.SaveToDNString());
Console.WriteLine("Valid: " + cert.ValidFrom.ToString("u") + " to " + cert.ValidTo.ToString("u"));

var digest = SBHashFunction.TElHashFunction.Hash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, File.ReadAllBytes(args[1]));
Console.WriteLine("SHA-256: " + Convert.ToHexString(digest).ToLowerInvariant());

// Components check the licence first; no key is set, so this ends in the library's licence error.
try
{
    using var manager = new Certificatemanager();
    manager.ImportFromFile(args[0], "");
}
catch (SBBaseClasses.EElLicenseError ex)
{
    Console.WriteLine("Certificatemanager.ImportFromFile: " + ex.GetType().Name + ": " + ex.Message);
}
