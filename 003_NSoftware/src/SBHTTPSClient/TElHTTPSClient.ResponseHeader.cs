using System;
using SBHTTPSCommon;
using SBHTTPSConstants;
using SBStringList;

namespace SBHTTPSClient
{
	public partial class TElHTTPSClient
	{
		/// <summary>
		/// Reads the response head at the start of Buffer once it is whole (up to the blank line,
		/// CRLF or bare LF): the status line into FServerVersion, FServerStatusCode and
		/// FServerReasonPhrase; each header line, as "Name: value" with folded lines joined, into
		/// FResponseHeaders; FContentStart to the first body byte. From the headers it takes the
		/// body length (Content-Length, else -1), the transfer encodings (upper-cased, outermost
		/// first, with one decoding state more than there are encodings), the content encoding
		/// (gzip or deflate switches the response decompressor on), cookies (Set-Cookie, through
		/// DoCookie) and whether the connection stays open. Then OnReceivingHeaders fires and
		/// FHeaderParsed is set. An incomplete head leaves everything as it was.
		/// </summary>
		protected internal void ParseHeader(byte[] Buffer)
		{
			byte[] Delimiter = null, Head = null;
			int DlmLen = 0;
			int Size = Buffer != null ? Buffer.Length : 0;
			if (!SBHTTPSCommon.__Global.HTTPHeaderGetDelimiter(Buffer, 0, Size, ref Delimiter, ref Head, ref DlmLen))
				return;
			string[] Lines = SBUtils.__Global.StringOfBytes(Head).Split(new string[] { DlmLen == 2 ? "\r\n" : "\n" }, StringSplitOptions.None);
			// The status line: HTTP/1.x SP code [SP reason].
			string Status = Lines[0];
			string[] Parts = Status.Split(new char[] { ' ' }, 3);
			int Code;
			if (Parts.Length < 2 || !Parts[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) || !int.TryParse(Parts[1], out Code))
				throw new EElHTTPSClientError(100360, "Invalid HTTP response status line");
			FServerVersion = Parts[0].EndsWith("1.0") ? TSBHTTPVersion.hvHTTP10 : TSBHTTPVersion.hvHTTP11;
			FServerStatusCode = Code;
			FServerReasonPhrase = Parts.Length > 2 ? Parts[2] : "";

			FResponseHeaders.Clear();
			for (int i = 1; i < Lines.Length; i++)
			{
				string L = Lines[i];
				if (L.Length > 0 && (L[0] == ' ' || L[0] == '\t') && FResponseHeaders.Count > 0)
					FResponseHeaders[FResponseHeaders.Count - 1] = FResponseHeaders[FResponseHeaders.Count - 1] + " " + L.Trim();
				else if (L.Length > 0)
					FResponseHeaders.Add(L);
			}
			FContentStart = Head.Length + 2 * Delimiter.Length;

			long Len;
			string V = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Content-Length");
			FContentLength = long.TryParse(V, out Len) ? Len : -1;

			FTransferEncodings.Clear();
			FChunked = false;
			foreach (string T in TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Transfer-Encoding").Split(','))
			{
				string E = T.Trim().ToUpperInvariant();
				if (E.Length == 0 || E == "IDENTITY")
					continue;
				FTransferEncodings.Add(E);
				if (E == "CHUNKED")
					FChunked = true;
				else if (E == "GZIP" || E == "DEFLATE" || E == "DEFLATED")
				{
					FRespTransCompressedProcessor.Initialize(false);
					FRespTransCompressedProcessor.Gzipped = E == "GZIP";
					FRespTransCompressedProcessor.Deflated = E != "GZIP";
				}
			}
			FTransferEncodingStates = new byte[FTransferEncodings.Count + 1][];
			for (int i = 0; i < FTransferEncodingStates.Length; i++)
				FTransferEncodingStates[i] = SBUtils.__Global.EmptyArray();
			if (FChunked)
				FRespChunkedProcessor.Initialize(false);

			string CE = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Content-Encoding").Trim().ToLowerInvariant();
			if (CE == "gzip" || CE == "x-gzip" || CE == "deflate")
			{
				FRespCompressedProcessor.Initialize(false);
				FRespCompressedProcessor.Gzipped = CE != "deflate";
				FRespCompressedProcessor.Deflated = CE == "deflate";
			}

			for (int i = 0; i < FResponseHeaders.Count; i++)
				if (FResponseHeaders[i].StartsWith("Set-Cookie:", StringComparison.OrdinalIgnoreCase))
					DoCookie(FResponseHeaders[i].Substring(11).Trim());

			string Conn = TElHTTPUtils.GetHeaderByName(FResponseHeaders, "Connection").ToLowerInvariant();
			if (Conn.Contains("close"))
				FCurrentKeepAlive = false;
			else if (Conn.Contains("keep-alive"))
				FCurrentKeepAlive = true;
			else if (FServerVersion == TSBHTTPVersion.hvHTTP10)
				FCurrentKeepAlive = false;

			DoReceivingHeaders(FResponseHeaders);
			FHeaderParsed = true;
		}
	}
}
