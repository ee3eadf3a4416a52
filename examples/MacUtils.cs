// 001: the MacUtils binding on the macOS stand-in.
// dotnet run examples/MacUtils.cs -- <file.p12> <password>
#:project ../001_ApiDefinition/ApiDefinition.csproj
#:property PublishAot=false

using System;
using System.IO;
using Foundation;
using PrivoDor;

var utils = new MacUtils();

// 0, or the keychain's status code (-25293 wrong password, -25299 already in the keychain).
var status = utils.ImportPKCS12(NSData.FromArray(File.ReadAllBytes(args[0])), args[1], false);
Console.WriteLine("ImportPKCS12: " + status);

Console.WriteLine("DNSServers: " + string.Join(", ", utils.DNSServers));
