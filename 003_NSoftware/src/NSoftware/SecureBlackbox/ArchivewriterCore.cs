// The names the Archivewriter component gives its core's event interface and certificate object.
global using IArchivewriterEvents = global::sbx200x;
global using CertificateCore = global::sbx200w;
using System.IO;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The Archivewriter component's core under the names the component calls: the archive writer core of the glue
	/// (sbx200y, which does the work on the library's ZIP/TAR/GZip/BZip2 writers), its settings and methods
	/// (the core marks each method with its component name), with charset, config, sync root and the error
	/// an event handler raised kept by the core base (sbx200t).
	/// </summary>
	public class ArchivewriterCore : sbx200y
	{
		public ArchivewriterCore(object owner, object syncObj) : base(owner, syncObj)
		{
		}

		public string GetCharset() { return ar(); }
		public string Config(string configurationString) { return ce(configurationString); }
		public void ReportHandlerError(sbx200n error) { a(error); }
		public object GetSyncRoot() { return ft(); }
		public void SetSyncRoot(object value) { h(value); }

		public int GetArchiveType() { return h(); }
		public int GetCompressionLevel() { return j(); }
		public void SetCompressionLevel(int value) { b(value); }
		public string GetDecryptionPassword() { return u(); }
		public void SetDecryptionPassword(string value) { e(value); }
		public string GetEncryptionAlgorithm() { return m(); }
		public void SetEncryptionAlgorithm(string value) { c(value); }
		public string GetEncryptionPassword() { return n(); }
		public void SetEncryptionPassword(string value) { d(value); }
		public int GetEncryptionType() { return k(); }
		public void SetEncryptionType(int value) { c(value); }
		public sbx200w GetEncryptionCertificate() { return o(); }
		public void SetEncryptionCertificate(sbx200w value) { a(value); }
		public sbx200w GetSigningCertificate() { return s(); }
		public void SetSigningCertificate(sbx200w value) { b(value); }
		public sbx200u GetSigningChain() { return t(); }
		public void SetSigningChain(sbx200u value) { a(value); }
		public sbx200u GetDecryptionCertificates() { return v(); }
		public void SetDecryptionCertificates(sbx200u value) { b(value); }
		public byte[] GetFileData() { return r(); }
		public void SetFileData(byte[] value) { a(value); }
		public Stream GetFileStream() { return p(); }
		public void SetFileStream(Stream value) { a(value); }
		public sbx200v GetFiles() { return y(); }
		public bool GetNewArchive() { return w(); }
		public bool GetOpened() { return x(); }

		public void CreateNew(int archiveType) { f(archiveType); }
		public void Open(int archiveType, string archiveName) { a(archiveType, archiveName); }
		public void OpenStream(int archiveType, Stream archiveStream) { a(archiveType, archiveStream); }
		public void OpenBytes(int archiveType, byte[] archiveBytes) { a(archiveType, archiveBytes); }
		public int AddFile(string path, string localPath) { return a(path, localPath); }
		public int AddVirtual(string path) { return h(path); }
		public void AddFiles(string folder, string localPath, bool recursive) { a(folder, localPath, recursive); }
		public int AddEmptyDir(string path) { return i(path); }
		public void UpdateFile(string path, string localPath) { b(path, localPath); }
		public void UpdateVirtual(string path) { j(path); }
		public void UpdateFiles(string folder, string localPath, bool addMissingFiles, bool removeMissingFiles, bool recursive) { a(folder, localPath, addMissingFiles, removeMissingFiles, recursive); }
		public void Remove(string path) { k(path); }
		public void Save(string archiveName) { l(archiveName); }
		public void SaveStream(Stream archiveStream) { b(archiveStream); }
		public byte[] SaveBytes() { return ah(); }
		public void Close() { ai(); }
	}
}
