using System;

namespace SBMessages
{
	public partial class TElMessageVerifier
	{
		protected internal bool fxg;
	}

	public partial class TElMessageDecompressor
	{
		protected internal bool FStateFlag;
	}
}
