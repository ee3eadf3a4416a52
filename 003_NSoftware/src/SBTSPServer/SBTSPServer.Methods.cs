/*
 * Gives the TSP server stream-based entry points: one reads a request from a stream and hands it
 * to ProcessRequest, the other builds a reply with CreateReply and writes it to a stream.
 */
using SBUtils;
using System.IO;

namespace SBTSPServer
{
	#pragma warning disable 1591

	public class TElFileTSPServer : TElCustomTSPServer
	{
		#region Methods

		/// <summary>
		/// Writes only when CreateReply reports success; the buffer is released on both paths.
		/// </summary>
		public bool SaveReplyToStream(int ServerResult, int FailureInfo, Stream Stream)
		{
			bool result = false;
			byte[] ASerializedReply = null;
			result = CreateReply(ServerResult, FailureInfo, ref ASerializedReply);
			if (result)
				Stream.Write(ASerializedReply, 0, ASerializedReply == null ? 0 : ASerializedReply.Length);
			SBUtils.__Global.ReleaseArray(ref ASerializedReply);
			return result;
		}

		public int LoadRequestFromStream(Stream Stream)
		{
			int result = 0;
			byte[] ARequestBuffer = null;
			// Sizes the buffer to the bytes left from the current position to the end of the
			// stream.
			SBUtils.__Global.SetLength(ref ARequestBuffer, (int)(Stream.Length - Stream.Position));
			Stream.Read(ARequestBuffer, 0, ARequestBuffer == null ? 0 : ARequestBuffer.Length);
			result = ProcessRequest(ARequestBuffer);
			SBUtils.__Global.ReleaseArray(ref ARequestBuffer);
			return result;
		}
		#endregion Methods
		public TElFileTSPServer(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}
		public TElFileTSPServer() : base()
		{
		}
	}
	#pragma warning restore 1591
}
