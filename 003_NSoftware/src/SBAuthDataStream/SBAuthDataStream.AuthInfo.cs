using System;
using SBBaseClasses;

namespace SBAuthDataStream
{
	/// <summary>
	/// Raised when the authentication information of stored data (per-block digests) is malformed
	/// or does not match.
	/// </summary>
	public class EElAuthInfoError : ESecureBlackboxError
	{
		public EElAuthInfoError(string AMessage) : base(AMessage)
		{
		}

		public EElAuthInfoError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
	}

	/// <summary>
	/// Digest of one data block of an authenticated stream and the block's offset in the data.
	/// </summary>
	public class TElDSDataBlockHash : TSBDisposableBase
	{
		protected internal long FOffset;
		protected internal byte[] FHash;

		public TElDSDataBlockHash(long Offset, byte[] Hash)
		{
			FOffset = Offset;
			FHash = SBUtils.__Global.CloneArray(Hash);
		}

		public byte[] Hash
		{
			get { return FHash; }
		}
	}
}
