// The component files name the library's core exception (nsoftware.SecureBlackbox.sbx200n: code and message) by
// several names; these aliases join them to it, so a catch of any of them catches the core's errors, and the
// SecureBlackbox*Exception(x) constructors take them as the sbx200n they are.
global using CoreException = nsoftware.SecureBlackbox.sbx200n;
global using InternalException = nsoftware.SecureBlackbox.sbx200n;
global using InternalErrorException = nsoftware.SecureBlackbox.sbx200n;
global using InternalLibraryException = nsoftware.SecureBlackbox.sbx200n;
global using SecureBlackboxCoreException = nsoftware.SecureBlackbox.sbx200n;
global using SecureBlackboxInternalException = nsoftware.SecureBlackbox.sbx200n;
global using SBInternalException = nsoftware.SecureBlackbox.sbx200n;
global using SbbInternalException = nsoftware.SecureBlackbox.sbx200n;
global using ComponentError = nsoftware.SecureBlackbox.sbx200n;
global using SbxException = nsoftware.SecureBlackbox.sbx200n;
global using EngineException = nsoftware.SecureBlackbox.sbx200n;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The accessors the component files read on the core exception under those names: the error code and the
	/// message (the same as a() and b()).
	/// </summary>
	public partial class sbx200n
	{
		public int GetCode()
		{
			return a();
		}

		public int Code()
		{
			return a();
		}

		public int GetErrorCode()
		{
			return a();
		}

		public string GetDescription()
		{
			return b();
		}

		public int ErrorCode
		{
			get { return a(); }
		}

		public string Description
		{
			get { return b(); }
		}
	}
}
