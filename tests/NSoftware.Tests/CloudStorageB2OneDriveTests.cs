using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using SBBackBlazeDataStorage;
using SBHTTPSClient;
using SBJSON;

namespace NSoftware.Tests
{
	public class CloudStorageB2OneDriveTests
	{
		class B2 : TElBackBlazeDataStorage
		{
			public static void Check(int status, string reason, string body) =>
				CheckReply(status, reason, body == null ? null : Encoding.UTF8.GetBytes(body));
		}

		[Fact]
		public void BackBlaze_ReplyErrorsAndCorsRule()
		{
			B2.Check(200, "OK", "{}");
			B2.Check(206, "Partial Content", null);
			var e = Assert.Throws<EElBackBlazeServerError>(() => B2.Check(400, "Bad Request", "{\"status\":400,\"code\":\"bad_request\",\"message\":\"no such file\"}"));
			Assert.Equal(("bad_request", "no such file", 400), (e.ServerCode, e.ServerMessage, e.HttpStatus));
			e = Assert.Throws<EElBackBlazeServerError>(() => B2.Check(503, "Service Unavailable", "<html>"));
			Assert.Equal("", e.ServerCode);

			var rule = new TElBackBlazeCorsRule();
			rule.LoadFromJSON((TElJsonObject)TElJsonEntity.Read("{\"corsRuleName\":\"r1\",\"allowedOrigins\":[\"https://a.example\"],\"allowedOperations\":[\"b2_download_file_by_id\"],\"maxAgeSeconds\":60}"));
			var saved = rule.SaveToJSON();
			Assert.Equal("r1", saved.GetStringValue("corsRuleName"));
			Assert.Equal("https://a.example", saved.GetArray("allowedOrigins").GetStringValue(0, ""));
			Assert.Equal("b2_download_file_by_id", saved.GetArray("allowedOperations").GetStringValue(0, ""));
			Assert.Equal(60, saved.GetIntegerValue("maxAgeSeconds"));
			Assert.Null(new TElBackBlazeCorsRule().SaveToJSON());
		}

		class B2Key : TElBackBlazeDataStorageKey
		{
			public B2Key() : base(null) { }
			public void Load(string json) => LoadFromJSON((TElJsonObject)TElJsonEntity.Read(json));
		}

		[Fact]
		public void BackBlaze_KeyKeepsTheMillisecondExpiration()
		{
			var key = new B2Key();
			// 2026-01-01T00:00:00Z in milliseconds, as b2_create_key and b2_list_keys send it.
			key.Load("{\"applicationKeyId\":\"k1\",\"keyName\":\"n\",\"capabilities\":[\"listFiles\"],\"expirationTimestamp\":1767225600000}");
			Assert.Equal(1767225600000L, key.ExpirationTimestamp);
			Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc), DateTimeOffset.FromUnixTimeMilliseconds(key.Clone().ExpirationTimestamp).UtcDateTime);
			key.Load("{\"applicationKeyId\":\"k2\"}");
			Assert.Equal(0L, key.ExpirationTimestamp);
		}

		[Fact]
		public void BackBlaze_RequestIsLicenceGated()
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
				var s = new TElBackBlazeDataStorage { HTTPClient = client, ApplicationKeyId = "id", ApplicationKey = "key" };
				var obj = new TElBackBlazeDataStorageObject(s, "bucket");
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => obj.Refresh());
				Assert.Equal("", s.AccountId);
				Assert.False(listener.Pending());
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
