/*
 * Sends KMIP requests as HTTP/1.1 POSTs through an HTTPS client and gathers the response body. The
 * constructor wires three client events. Document begin empties FResponseStream, each data chunk
 * is appended under the shared resource's write lock, and document end raises OnGetResponse with
 * the gathered stream when it is not empty. PerformRequest posts to Host and Port, which default
 * to localhost and 5696, and returns the client's result code. Destroy frees the client, the lock
 * and the stream.
 */
using System.IO;
using SBBaseClasses;
using SBHTTPSClient;
using SBHTTPSConstants;
using SBKMIPConstants;
using SBSharedResource;
using SBUtils;
using SBDumper;
using SBStreams;
using SBStrUtils;

namespace SBKMIPTransports
{
	public class TElKMIPHTTPTransport : TElKMIPTransport
	{
		protected internal TElHTTPSClient FHTTPClient;
		
		
		protected internal MemoryStream FResponseStream;
		
		
		protected internal void HttpsClientDocumentStart(object Sender)
		{
			// Clearing at the start of each document keeps a previous response from mixing into
			// the new one.
			FResponseStream.SetLength(0);
		}
		
		
		protected internal void HttpsClientDocumentFinish(object Sender)
		{
			// An empty body raises no response event.
			if (FResponseStream.Length > 0 && FOnGetResponse != null)
				FOnGetResponse(this, FResponseStream);
		}
		
		
		protected internal void HttpsClientData(object Sender, byte[] Buffer)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", "SBKMIPTransports", "TElKMIPHTTPTransport", "HttpsClientData", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", "SBKMIPTransports", "TElKMIPHTTPTransport", "HttpsClientData", Buffer, 0, Buffer != null ? Buffer.Length : 0);
			}
			// The write lock guards the response stream. Done runs in the finally block, so the
			// lock is released even if the write throws.
			FSharedResource.WaitToWrite();
			try
			{
				SBStreams.__Global.StreamWrite(FResponseStream, Buffer);
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		public override void Destroy()
		{
			{
				// Each object is freed through a local variable and the field is then set from it,
				// so the field ends up cleared. The base class is destroyed last.
				object obj = FHTTPClient;
				SBUtils.__Global.FreeAndNil(ref obj);
				FHTTPClient = (TElHTTPSClient)obj;
			}
			{
				object obj = FSharedResource;
				SBUtils.__Global.FreeAndNil(ref obj);
				FSharedResource = (TElSharedResource)obj;
			}
			{
				object obj = FResponseStream;
				SBUtils.__Global.FreeAndNil(ref obj);
				FResponseStream = (MemoryStream)obj;
			}
			base.Destroy();
		}
		
		public override int PerformRequest(Stream Request)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != 0 && Request != null)
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", "SBKMIPTransports", "TElKMIPHTTPTransport", "PerformRequest", "Request:");
				SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPClient", "SBKMIPTransports", "TElKMIPHTTPTransport", "PerformRequest", Request);
			}
			// Rewinding makes the post send the whole stream, wherever its position was left.
			Request.Position = 0;
			// The target is the text Host, a colon and Port; for example, localhost:5696.
			int result = FHTTPClient.Post(FHost + ":" + SBStrUtils.__Global.IntToStr(FPort), Request, false);
			return result;
		}
		
		public TElKMIPHTTPTransport() : base()
		{
			FHTTPClient = new TElHTTPSClient((TSBComponentBase)null);
			FHTTPClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;
			FHTTPClient.OnDocumentBegin += HttpsClientDocumentStart;
			FHTTPClient.OnDocumentEnd += HttpsClientDocumentFinish;
			FHTTPClient.OnData += HttpsClientData;
			FSharedResource = new TElSharedResource();
			FResponseStream = new MemoryStream();
			FHost = "localhost";
			FPort = 5696;
		}
		
		public TElHTTPSClient HTTPClient
		{
			get
			{
				return FHTTPClient;
			}
		}
	}
}
