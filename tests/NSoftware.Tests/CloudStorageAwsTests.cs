using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using SBAWSDataStorage;
using SBHTTPSClient;
using SBStringList;

namespace NSoftware.Tests
{
	public class CloudStorageAwsTests
	{
		// FURL is the URL the client is about to send; set here as a request would set it.
		sealed class UrlClient : TElHTTPSClient
		{
			public void SetURL(string url) => FURL = url;
		}

		// The request core is protected: a subclass reaches it without a connection.
		sealed class S3 : TElAWSS3DataStorage
		{
			public void Prepare(string method, string bucket, string key) =>
				PrepareHTTPRequest(method, bucket, key, "", "", "", GetEmptyDataV4SigHash(), null, true, null);

			public void Sign(TElStringList headers) => HandleHTTPClientPrepareHeadersForV4Signing(this, headers);

			public string ParseList(string xml, SBDataStorage.TElDataStorageObjectList objects, TElStringList prefixes)
			{
				string marker = "old";
				int count = 0;
				ProcessObjectList("bkt", new System.IO.MemoryStream(Encoding.UTF8.GetBytes(xml)), objects, prefixes, ref marker, ref count);
				return marker;
			}
		}

		static byte[] Hmac(byte[] key, string text)
		{
			using (var h = new HMACSHA256(key))
				return h.ComputeHash(Encoding.UTF8.GetBytes(text));
		}

		static string Hex(byte[] b) => string.Concat(b.Select(x => x.ToString("x2")));

		[Fact]
		public void S3_Version4SignatureMatchesIndependentHmac()
		{
			var client = new UrlClient();
			var s = new S3 { KeyID = "AKIDEXAMPLE", AccessKey = "secret/key", HTTPClient = client, UseVersion4Signatures = true };
			s.Prepare("GET", "bkt", "/dir/a%20b.txt");
			client.SetURL("https://bkt.s3.amazonaws.com/dir/a%20b.txt?prefix=x%2fy&acl");

			var headers = new TElStringList();
			headers.Add("Host: bkt.s3.amazonaws.com");
			headers.Add("User-Agent: test");
			for (int i = 0; i < client.RequestParameters.CustomHeaders.Count; i++)
				headers.Add(client.RequestParameters.CustomHeaders[i]);
			s.Sign(headers);

			string date = headers.Cast<string>().First(h => h.StartsWith("x-amz-date:")).Substring(11).Trim();
			string empty = Hex(SHA256.HashData(new byte[0]));
			string canonical = "GET\n/dir/a%20b.txt\nacl=&prefix=x%2Fy\n" +
				"host:bkt.s3.amazonaws.com\nx-amz-content-sha256:" + empty + "\nx-amz-date:" + date + "\n\n" +
				"host;x-amz-content-sha256;x-amz-date\n" + empty;
			string scope = date.Substring(0, 8) + "/us-east-1/s3/aws4_request";
			string toSign = "AWS4-HMAC-SHA256\n" + date + "\n" + scope + "\n" + Hex(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
			byte[] k = Hmac(Encoding.UTF8.GetBytes("AWS4secret/key"), date.Substring(0, 8));
			k = Hmac(Hmac(Hmac(k, "us-east-1"), "s3"), "aws4_request");
			Assert.Equal("Authorization: AWS4-HMAC-SHA256 Credential=AKIDEXAMPLE/" + scope +
				", SignedHeaders=host;x-amz-content-sha256;x-amz-date, Signature=" + Hex(Hmac(k, toSign)), headers[headers.Count - 1]);
		}

		[Fact]
		public void S3_ListResultPagesOnLastKeyUntilNotTruncated()
		{
			var s = new S3();
			var objects = new SBDataStorage.TElDataStorageObjectList();
			var prefixes = new TElStringList();
			string page = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ListBucketResult xmlns=\"http://s3.amazonaws.com/doc/2006-03-01/\">" +
				"<Name>bkt</Name><IsTruncated>{0}</IsTruncated>" +
				"<Contents><Key>a.txt</Key><LastModified>2026-01-02T03:04:05.000Z</LastModified><ETag>\"e1\"</ETag><Size>12</Size></Contents>" +
				"<Contents><Key>b.txt</Key><Size>7</Size></Contents><CommonPrefixes><Prefix>dir/</Prefix></CommonPrefixes></ListBucketResult>";
			Assert.Equal("b.txt", s.ParseList(string.Format(page, "true"), objects, prefixes));
			var a = (TElAWSS3DataStorageObject)objects[0];
			Assert.Equal(new[] { "a.txt", "b.txt" }, new[] { objects[0].Name, objects[1].Name });
			Assert.Equal(12L, a.Size);
			Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), a.LastModified);
			Assert.Equal("dir/", prefixes[0]);
			Assert.Equal("", s.ParseList(string.Format(page, "false"), objects, prefixes));
		}

		[Fact]
		public void S3_GrantWithUnknownGranteeTypeSavesBackAsItWasRead()
		{
			string xml = "<Grant><Grantee xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:type=\"NewKind\"><ID>abc</ID></Grantee><Permission>READ</Permission></Grant>";
			var grant = new TElAWSS3AccessControlGrant();
			grant.LoadFromXML(xml);
			Assert.Equal(xml, grant.SaveToXML());
		}

		[Fact]
		public void S3_RequestIsLicenceGated()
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
				var s = new TElAWSS3DataStorage { KeyID = "id", AccessKey = "key", HTTPClient = client, UseSSL = false };
				var buckets = new TElStringList();
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => s.ListBuckets(buckets));
				Assert.Empty(buckets);
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
