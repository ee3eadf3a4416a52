using System;
using System.IO;

namespace SBTSPClient
{
	/// <summary>
	/// Time-stamp client without a transport of its own (the glue's "virtual://" time-stamp servers): Timestamp builds
	/// the request and hands it to the OnTimestampNeeded handler, which carries it to a time-stamp service and writes
	/// the reply; the reply is then processed as the HTTP client does. With HashOnlyNeeded the handler is given the
	/// hashed data itself instead of a time-stamp request.
	/// (Only the glue's timestamp settings use it.)
	/// </summary>
	public class TElFileTSPClient : TElCustomTSPClient
	{
		protected TSBTimestampNeededEvent FOnTimestampNeeded;

		protected bool FHashOnlyNeeded;

		public TElFileTSPClient(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		public TElFileTSPClient() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}

		public override int Timestamp(byte[] HashedData, ref int ServerResult, ref int FailureInfo, ref byte[] ReplyCMS)
		{
			int Result;
			byte[] Request = null;
			bool Succeeded = false;
			string ErrText = "";
			// The values reported for every failure before a reply has been parsed, as the HTTP client reports them.
			ServerResult = 2;
			FailureInfo = 25;
			SBUtils.__Global.SetLength(ref ReplyCMS, 0);
			if (FOnTimestampNeeded == null || FHashAlgorithm == 0)
			{
				Result = 83971;
				DoTSPError(Result, ServerResult, FailureInfo, "");
				return Result;
			}
			if (FHashOnlyNeeded)
			{
				Request = SBUtils.__Global.CloneArray(HashedData);
			}
			else
			{
				CreateRequest(HashedData, ref Request);
			}
			MemoryStream RequestStream = new MemoryStream(Request ?? new byte[0], false);
			MemoryStream ReplyStream = new MemoryStream();
			try
			{
				FOnTimestampNeeded(this, RequestStream, ReplyStream, ref Succeeded);
				if (!Succeeded)
				{
					Result = 83970;
					DoTSPError(Result, ServerResult, FailureInfo, "");
					return Result;
				}
				byte[] Reply = ReplyStream.ToArray();
				if (Reply.Length == 0)
				{
					Result = 83973;
					DoTSPError(Result, ServerResult, FailureInfo, "");
					return Result;
				}
				Result = ProcessReply(Reply, out ServerResult, out FailureInfo, out ReplyCMS, out ErrText);
				// The reply is matched against the hash only when the server granted the request (with or without
				// modifications).
				if (Result == 0 && (ServerResult == 0 || ServerResult == 1))
				{
					Result = MatchTSPRequirements(HashedData);
				}
				if (Result != 0)
				{
					DoTSPError(Result, ServerResult, FailureInfo, ErrText);
				}
				return Result;
			}
			finally
			{
				RequestStream.Dispose();
				ReplyStream.Dispose();
			}
		}

		/// <summary>The handler is given the hashed data only, not a time-stamp request.</summary>
		public bool HashOnlyNeeded
		{
			get { return FHashOnlyNeeded; }
			set { FHashOnlyNeeded = value; }
		}

		public event TSBTimestampNeededEvent OnTimestampNeeded
		{
			add { FOnTimestampNeeded += value; }
			remove { FOnTimestampNeeded -= value; }
		}
	}
}
