using System;
using nsoftware.SecureBlackbox;
using Xunit;

namespace NSoftware.Tests
{
	public class ComponentHttpTests
	{
		[Fact]
		public void HttpAndRestClientComponentsRefuseRequestsWithoutLicence()
		{
			using (var http = new Httpclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => http.Get("http://127.0.0.1:1/"));
			using (var rest = new Restclient())
				Assert.Throws<SBBaseClasses.EElLicenseError>(() => rest.PostJSON("http://127.0.0.1:1/", "{}"));
		}

		[Fact]
		public void HttpCoreVerbsReachTheHttpsEngineAndReportItsRefusalAsCoreError()
		{
			// The short names go to the readable verbs: POST (h/2) and PUT (f/2) fail inside the HTTPS engine's
			// licence check, which the core reports with its own verb text over the engine's error.
			var core = new sbx200b4(null, null);
			var post = Assert.Throws<sbx200n>(() => core.h("http://127.0.0.1:1/", "x"));
			Assert.IsType<SBBaseClasses.EElLicenseError>(post.InnerException);
			Assert.StartsWith("Failed to post data", post.b());
			var put = Assert.Throws<sbx200n>(() => core.f("http://127.0.0.1:1/", "x"));
			Assert.StartsWith("Failed to put data", put.b());
			var get = Assert.Throws<sbx200n>(() => core.f("http://127.0.0.1:1/"));
			Assert.StartsWith("GET request failed", get.b());
			// an empty URL is refused by the core before any request
			Assert.Equal("The URL is empty", Assert.Throws<sbx200n>(() => core.j("")).b());

			// the REST core's JSON verbs set the content type on the shared request parameters before sending
			var rest = new sbx200e1(null, null);
			Assert.Throws<sbx200n>(() => rest.b("http://127.0.0.1:1/", "{}"));
			Assert.Equal("application/json", rest.RequestParameters.ContentType);
			Assert.Throws<sbx200n>(() => rest.c("http://127.0.0.1:1/", "<a/>"));
			Assert.Equal("application/xml", rest.RequestParameters.ContentType);
		}
	}
}
