// Webdavserver's core is the glue's WebDAV server (WebDAVServerImpl, readable names); the component calls it by
// the short names below.
global using sbx200g2 = global::SecureBlackbox.WebDAVServerImpl;

namespace SecureBlackbox
{
	/// <summary>The short names Webdavserver calls on its core, each the readable member that does the work.</summary>
	public partial class WebDAVServerImpl
	{
		public bool m() { return GetAuthBasic(); }
		public new void a(bool value) { SetAuthBasic(value); }
		public bool n() { return GetAuthDigest(); }
		public void b(bool value) { SetAuthDigest(value); }
		public int o() { return GetAuthDigestExpire(); }
		public void a(int value) { SetAuthDigestExpire(value); }
		public string k() { return GetAuthRealm(); }
		public void c(string value) { SetAuthRealm(value); }
		public string h() { return GetDocumentRoot(); }
		public new void a(string value) { SetDocumentRoot(value); }
		/// <summary>MetadataFlushTimeout in seconds.</summary>
		public int p() { return GetMetadataFlushTimeout(); }
		public void b(int value) { SetMetadataFlushTimeout(value); }
		public string j() { return GetMetadataRoot(); }
		public new void b(string value) { SetMetadataRoot(value); }
		public sbx200ap g() { return GetUsers(); }
		public void a(sbx200ap value) { SetUsers(value); }
	}
}
