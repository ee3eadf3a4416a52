#pragma warning disable CS0219
#pragma warning disable CS0535
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
	#if DOCUMENTINTERNALS
	/// <include file="Help.xml" path="Docs/internals_class/code[@lang='cs']/node()"/>
	#else
	/// <exclude/>
	#endif
	[sbx200jk("AuthResult")]
	public class sbx200lp
	{
		public const int a = 0;
		public const int b = 1;
		public const int c = 2;
	}
}
