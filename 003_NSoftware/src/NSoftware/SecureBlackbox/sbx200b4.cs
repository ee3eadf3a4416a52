// The HTTP client core under its short name: Httpclient makes it as nsoftware.SecureBlackbox.sbx200b4; the REST client
// core (sbx200e1) and the WebSocket client core (SecureBlackbox.WebSocketClientImpl) derive from it unqualified.
global using sbx200b4 = global::nsoftware.SecureBlackbox.sbx200b4;
using System;
using System.IO;


namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// HTTP client core: the readable HTTP client glue (HTTPClient.cs, on the HTTPS client core sbx200b5) under the
	/// short names its wrappers call. Every request goes to the readable verb of HTTPClient, which hands it to the
	/// library's HTTPS client (TElHTTPSClient).
	/// </summary>
	public class sbx200b4 : global::HTTPClient
	{
		public sbx200b4(object owner, object notificationRelay) : base(owner, notificationRelay)
		{
		}

		/// <summary>DELETE.</summary>
		public void j(string url)
		{
			this.Delete(url);
		}

		/// <summary>GET into the output buffer.</summary>
		public void f(string url)
		{
			this.Get(url);
		}

		/// <summary>GET; returns the response body.</summary>
		public byte[] g(string url)
		{
			return this.GetBytes(url);
		}

		/// <summary>GET into a file.</summary>
		public void e(string url, string fileName)
		{
			this.GetFile(url, fileName);
		}

		/// <summary>GET into a stream.</summary>
		public void a(string url, Stream stream)
		{
			this.GetStream(url, stream);
		}

		/// <summary>HEAD.</summary>
		public void h(string url)
		{
			this.Head(url);
		}

		/// <summary>OPTIONS.</summary>
		public void k(string url)
		{
			this.Options(url);
		}

		/// <summary>TRACE.</summary>
		public void i(string url)
		{
			this.Trace(url);
		}

		/// <summary>POST of a text body.</summary>
		public void h(string url, string content)
		{
			this.Post(url, content);
		}

		/// <summary>POST of a byte body.</summary>
		public void b(string url, byte[] content)
		{
			this.PostBytes(url, content);
		}

		/// <summary>POST of a file's content.</summary>
		public void i(string url, string fileName)
		{
			this.PostFile(url, fileName);
		}

		/// <summary>POST of a stream's content.</summary>
		public void c(string url, Stream input)
		{
			this.PostStream(url, input);
		}

		/// <summary>POST of a web form (fields one per line, optionally a file part).</summary>
		public void a(string url, string fields, string fileField, string fileName, string contentType)
		{
			this.PostWebForm(url, fields, fileField, fileName, contentType);
		}

		/// <summary>PUT of a text body.</summary>
		public void f(string url, string content)
		{
			this.Put(url, content);
		}

		/// <summary>PUT of a byte body.</summary>
		public void a(string url, byte[] content)
		{
			this.PutBytes(url, content);
		}

		/// <summary>PUT of a file's content.</summary>
		public void g(string url, string fileName)
		{
			this.PutFile(url, fileName);
		}

		/// <summary>PUT of a stream's content.</summary>
		public void b(string url, Stream input)
		{
			this.PutStream(url, input);
		}

		/// <summary>CustomRequest (the verb sent in place of the method's own).</summary>
		public string m()
		{
			return this.GetCustomRequest();
		}

		public void c(string value)
		{
			this.SetCustomRequest(value);
		}

		/// <summary>DynamicData (the piece of body handed out on DynamicDataNeeded).</summary>
		public byte[] k()
		{
			return this.GetDynamicData();
		}

		public void b(byte[] value)
		{
			this.SetDynamicData(value);
		}

		/// <summary>OutputBytes (copy of the last response body).</summary>
		public byte[] j()
		{
			return this.GetOutputBytes();
		}

		/// <summary>OutputString (the last response body decoded by its charset).</summary>
		public string h()
		{
			return this.GetOutputString();
		}

		public override sbx200t.lj cd()
		{
			return sbx200b4.mr.a;
		}

		/// <summary>Class registration of the core (cores deriving from it register their own).</summary>
		public class mr : global::HTTPClient.HTTPClientInfo
		{
			new public static readonly sbx200b4.mr a;

			static mr()
			{
				a = new sbx200b4.mr();
			}

			protected mr()
			{
			}

			public override Type ce()
			{
				return typeof(sbx200b4);
			}

			public override object cf(object owner, object notificationRelay)
			{
				return new sbx200b4(owner, notificationRelay);
			}
		}
	}
}
