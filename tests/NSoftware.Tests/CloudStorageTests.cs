using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using SBAzureFileServiceDataStorage;
using SBDataStorageUtils;
using SBHTTPSClient;

namespace NSoftware.Tests
{
	public class CloudStorageTests
	{
		// The signing members are protected: a subclass reaches them without a request.
		sealed class AzureFiles : TElAzureFileServiceDataStorage
		{
			public TElHTTPSClient Client => FHttpClient;

			public void Prepare(string method, string share, string path) =>
				PrepareHTTPRequest(method, share, path, null, "", "", 0, null, "", "", null);

			public void ReadShares(Stream body, TElAzureFileServiceDataStorageShareList list) =>
				ProcessShareList(body, list);
		}

		static string Header(TElHTTPSClient c, string name)
		{
			for (int i = 0; i < c.RequestParameters.CustomHeaders.Count; i++)
			{
				string h = c.RequestParameters.CustomHeaders[i];
				if (h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase))
					return h.Substring(name.Length + 1).Trim();
			}
			return null;
		}

		[Fact]
		public void AzureFileService_SharedKeySignatureMatchesIndependentHmac()
		{
			byte[] key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
			var s = new AzureFiles { AccountName = "acct", AccountKey = Convert.ToBase64String(key), HTTPClient = new TElHTTPSClient() };
			s.Prepare("GET", "share", "file.txt");

			string date = Header(s.Client, "x-ms-date");
			Assert.False(string.IsNullOrEmpty(date));
			string toSign = "GET\n" + new string('\n', 11) +
				"x-ms-date:" + date + "\nx-ms-version:2017-04-17\n" + "/acct/share/file.txt";
			string expected;
			using (var h = new HMACSHA256(key))
				expected = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
			Assert.Equal("SharedKey acct:" + expected, s.Client.RequestParameters.Authorization);
		}

		sealed class AzureBlobs : SBWinAzureDataStorage.TElWinAzureDataStorage
		{
			public TElHTTPSClient Client => FHTTPClient;

			public void Prepare(string method, string container, string blob, SBStringList.TElStringList query, SBStringList.TElStringList headers) =>
				PrepareHTTPRequest(method, FAccountName, container, blob, query, "", "", 0, headers, "", "", null);
		}

		static string Hmac(byte[] key, string text)
		{
			using (var h = new HMACSHA256(key))
				return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(text)));
		}

		[Fact]
		public void WinAzureBlob_SharedKeyAndSasMatchIndependentHmac()
		{
			byte[] key = Enumerable.Range(7, 32).Select(i => (byte)i).ToArray();
			var s = new AzureBlobs { AccountName = "acct", AccountKey = Convert.ToBase64String(key), HTTPClient = new TElHTTPSClient() };
			var query = new SBStringList.TElStringList();
			query.Add("restype=container");
			query.Add("comp=list");
			var headers = new SBStringList.TElStringList();
			headers.Add("x-ms-meta-Color:  red   blue");
			s.Prepare("GET", "cont", "", query, headers);
			string date = Header(s.Client, "x-ms-date");
			string toSign = "GET\n" + new string('\n', 11) + "x-ms-date:" + date + "\nx-ms-meta-color:red blue\nx-ms-version:2012-02-12\n" +
				"/acct/cont\ncomp:list\nrestype:container";
			Assert.Equal("SharedKey acct:" + Hmac(key, toSign), s.Client.RequestParameters.Authorization);

			var policy = new SBWinAzureDataStorage.TElWinAzureSingleAccessPolicy
			{
				StartTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
				ExpiryTime = new DateTime(2026, 1, 3, 3, 4, 5, DateTimeKind.Utc),
				Permissions = "r"
			};
			var blob = new SBWinAzureDataStorage.TElWinAzureDataStorageObject(s, "cont", "dir/a.txt");
			string sas = s.CreateSharedAccessSignature(blob, policy);
			string sig = Hmac(key, "r\n2026-01-02T03:04:05Z\n2026-01-03T03:04:05Z\n/acct/cont/dir/a.txt\n\n2012-02-12");
			Assert.Equal("sv=2012-02-12&st=2026-01-02T03%3A04%3A05Z&se=2026-01-03T03%3A04%3A05Z&sr=b&sp=r&sig=" + Uri.EscapeDataString(sig), sas);
		}

		[Fact]
		public void AzureFileService_ServerErrorReadsXmlBodyAndKeepsPosition()
		{
			var body = new MemoryStream(Encoding.UTF8.GetBytes(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><Error><Code>ShareNotFound</Code><Message>The specified share does not exist.</Message></Error>"));
			var e = new EElAzureFileServiceServerError(404, "Not Found", body);
			Assert.Equal("ShareNotFound", e.ServerCode);
			Assert.Equal("The specified share does not exist.", e.ServerMessage);
			Assert.Contains("Error code: ShareNotFound", e.Message);
			Assert.Equal(0, body.Position);

			var junk = new EElAzureFileServiceServerError(500, "Server Error", new MemoryStream(Encoding.UTF8.GetBytes("not xml")));
			Assert.Equal("", junk.ServerCode);
			Assert.DoesNotContain("Error code", junk.Message);
		}

		[Fact]
		public void GoogleDrive_ServerErrorReadsErrorObject()
		{
			var err = new SBJSON.TElJsonObject();
			err.SetIntegerValue("code", 404);
			err.SetStringValue("message", "File not found: abc.");
			var item = new SBJSON.TElJsonObject();
			item.SetStringValue("domain", "global");
			item.SetStringValue("reason", "notFound");
			var arr = new SBJSON.TElJsonArray();
			arr.Append(item);
			err.SetArray("errors", arr);
			var e = new SBGoogleDriveDataStorage.EElGoogleDriveServerError(129072, 404, err);
			Assert.Equal("notFound", e.Code);
			Assert.Equal("File not found: abc.", e.Description);
			Assert.Contains("File not found: abc.", e.Message);
		}

		sealed class DriveFile : SBGoogleDriveDataStorage.TElGoogleDriveFile
		{
			public DriveFile() : base(null) { }
			public void LoadText(string Json) => Load((SBJSON.TElJsonObject)SBJSON.TElJsonEntity.Read(Json), false);
		}

		[Fact]
		public void GoogleDrive_FileSizeIsContentLengthNotQuotaUsed()
		{
			// a file with kept revisions uses more quota than its content length
			var f = new DriveFile();
			f.LoadText("{\"kind\":\"drive#file\",\"id\":\"abc\",\"name\":\"a.txt\",\"size\":1234,\"quotaBytesUsed\":5678}");
			Assert.Equal(1234, f.FileSize);
			Assert.Equal(5678, f.QuotaBytesUsed);
			Assert.Equal(1234, f.Size);
		}

		[Fact]
		public void Box_ServerErrorReadsErrorObject()
		{
			var err = new SBJSON.TElJsonObject();
			err.SetStringValue("type", "error");
			err.SetIntegerValue("status", 409);
			err.SetStringValue("code", "item_name_in_use");
			err.SetStringValue("message", "Item with the same name already exists");
			err.SetStringValue("request_id", "abc123");
			var e = new SBBoxDataStorage.EElBoxServerError(129072, 409, err);
			Assert.Equal("item_name_in_use", e.Code);
			Assert.Equal("Item with the same name already exists", e.Description);
			Assert.Equal("abc123", e.RequestID);
			Assert.Equal(409, e.Status);
		}

		[Fact]
		public void ProxyStream_CountsAndWindows()
		{
			byte[] data = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
			var counted = new TElProxyStream(new MemoryStream(data));
			long seen = 0;
			counted.OnAfterRead += (s, n) => seen += n;
			// chunks of 40 over the counting stream, as chunked uploads read them
			long offset = 0;
			var chunks = new System.Collections.Generic.List<byte[]>();
			while (true)
			{
				var w = new TElProxyStream(counted, offset, 40, true);
				var ms = new MemoryStream();
				w.CopyTo(ms);
				if (w.TotalRead == 0) break;
				Assert.Equal(Math.Min(40, 100 - offset), w.Length);
				chunks.Add(ms.ToArray());
				offset += w.TotalRead;
			}
			Assert.Equal(new long[] { 40, 40, 20 }, chunks.Select(c => (long)c.Length));
			Assert.Equal(data, chunks.SelectMany(c => c));
			Assert.Equal(100, seen);
			Assert.Throws<NotSupportedException>(() => new TElProxyStream(counted, 0, 10, true).Write(data, 0, 1));

			var sink = new MemoryStream();
			var down = new TElProxyStream(sink);
			long written = 0;
			down.OnAfterWrite += (s, n) => written += n;
			down.Write(data, 0, 30);
			Assert.Equal(30, written);
			Assert.Equal(30, sink.Length);
		}

		[Fact]
		public void AzureFileService_RequestIsLicenceGated()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var client = new TElHTTPSClient
				{
					UseHTTPProxy = true,
					HTTPProxyHost = "127.0.0.1",
					HTTPProxyPort = ((IPEndPoint)listener.LocalEndpoint).Port
				};
				var s = new TElAzureFileServiceDataStorage { AccountName = "acct", AccountKey = Convert.ToBase64String(new byte[32]), HTTPClient = client, UseSSL = false };
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.ListShares());
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void OpenStackSwift_ServiceListIsLicenceGated()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var s = new SBOpenStackSwiftDataStorage.TElOpenStackSwiftDataStorage
				{
					HTTPClient = new TElHTTPSClient(),
					KeystoneURL = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port
				};
				var services = new SBOpenStackSwiftDataStorage.TElOpenStackSwiftDataStorageServiceList(s);
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.ListServices(services));
				Assert.Equal(0, services.Count);
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}

		[Fact]
		public void AzureFileService_ShareListGivesEachShareOnlyItsOwnMetadata()
		{
			var body = new MemoryStream(Encoding.UTF8.GetBytes(
				"<?xml version=\"1.0\" encoding=\"utf-8\"?><EnumerationResults><Shares>" +
				"<Share><Name>first</Name><Properties><Last-Modified>Mon, 01 Jan 2024 00:00:00 GMT</Last-Modified><Quota>5</Quota></Properties><Metadata><owner>alice</owner></Metadata></Share>" +
				"<Share><Name>second</Name><Properties><Last-Modified>Tue, 02 Jan 2024 00:00:00 GMT</Last-Modified><Quota>7</Quota></Properties><Metadata><team>ops</team></Metadata></Share>" +
				"</Shares></EnumerationResults>"));
			var s = new AzureFiles();
			var list = new TElAzureFileServiceDataStorageShareList(s);
			s.ReadShares(body, list);
			Assert.Equal(2, list.Count);
			Assert.Equal(1, list[0].Metadata.Count);
			Assert.Equal("alice", list[0].Metadata.ValueByName("owner"));
			Assert.Equal(1, list[1].Metadata.Count);
			Assert.Equal("team", list[1].Metadata[0]);
			Assert.Equal("ops", list[1].Metadata.get_Values(0));
		}
	
		sealed class KeptAdapter : SBDiskFSAdapter.TElDiskFileSystemAdapter
		{
			public bool Destroyed;
			public override void Destroy() { Destroyed = true; base.Destroy(); }
		}

		[Fact]
		public void FileDataStorage_DestroyLeavesTheCallersAdapterAlone()
		{
			var adapter = new KeptAdapter();
			var storage = new SBFileDataStorage.TElFileDataStorage();
			storage.FileSystemAdapter = adapter;
			storage.Dispose();
			Assert.False(adapter.Destroyed);
			adapter.Dispose();
			Assert.True(adapter.Destroyed);
		}
	}
}
