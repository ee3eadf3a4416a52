/*
 * Wraps a .NET Socket as a stateful stream or datagram endpoint that can connect directly, through
 * a SOCKS proxy or through an HTTP CONNECT tunnel, and can also bind, listen and accept. Blocking
 * calls are built on SocketAsyncEventArgs: each one starts an async operation and, when it is
 * pending, waits on a ManualResetEvent. The static completion dispatcher sets that event after
 * storing any socket error in FLastSocketError. Received bytes pass through the shared FBuffer,
 * which also holds bytes pushed back after proxy handshakes or a HAProxy header parse, and both
 * Receive and CanReceive check it before reading the wire. FState gates almost every call, so the
 * expected order is Init or Bind, then Connect or Listen and Accept, then Send and Receive, then
 * Close; optional per-second byte limits throttle Send and Receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.IO;
using SBUtils;

namespace SBSocket
{

	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSocket : SBBaseClasses.TSBControlBase
	{
		
		/// <summary>
		/// Null whenever no native socket exists. Close clears it before disposing, and
		/// AsyncConnect, Bind and SendTo create one through Init when it is null.
		/// </summary>
		protected internal Socket FSocket;
		protected internal int FLastAsyncError;
		protected internal bool FUseIPv6;
		protected internal bool FUsingIPv6;
		protected internal bool FUseNagle;
		protected internal int FSktType;
		/// <summary>
		/// Socket state checked by nearly every call: 0 closed, 1 being created inside Init, 2
		/// created, 3 bound, 4 opened (connected or accepted), 5 listening. Close always returns it
		/// to 0.
		/// </summary>
		protected internal int FState;
		protected internal string FAddress;
		protected internal int FPort;
		protected internal string FDestHost;
		protected internal string FDestIP;
		protected internal string FBoundAddress;
		protected internal int FBoundPort;
		protected internal int FIncomingSpeedLimit;
		protected internal int FOutgoingSpeedLimit;
		/// <summary>
		/// Value 1 selects the hard limit in Send, Receive, CanSend and CanReceive. With any other
		/// value a positive speed limit does not cap or delay a call.
		/// </summary>
		protected internal int FBandwidthPolicy;
		/// <summary>
		/// Bandwidth window bookkeeping: the tick count at which the current one-second send or
		/// receive window began, and the bytes moved in it so far. Send and Receive start a new
		/// window once 1000 ms have passed, and DoAfterConnect starts both windows at connect time.
		/// </summary>
		protected internal uint FblLastSentTime;
		protected internal uint FblLastRecvTime;
		protected internal int FblLastSentSize;
		protected internal int FblLastRecvSize;
		/// <summary>
		/// One event-args object per direction. The send one also carries the connect, so connect
		/// completions signal FSendDoneFlag; CanReceive and SLReceive both issue their reads
		/// through the receive one.
		/// </summary>
		protected internal SocketAsyncEventArgs FSocketSendArgs;
		protected internal SocketAsyncEventArgs FSocketRecvArgs;
		protected internal SocketAsyncEventArgs FSocketAcceptArgs;
		protected internal bool FConnectInProgress;
		protected internal bool FSendInProgress;
		protected internal bool FRecvInProgress;
		protected internal bool FAcceptInProgress;
		/// <summary>
		/// Manual-reset events set by the completion handlers. They stay signalled until reset, so
		/// each waiter resets its event after the wait or before starting the next operation.
		/// </summary>
		protected internal ManualResetEvent FSendDoneFlag;
		protected internal ManualResetEvent FRecvDoneFlag;
		protected internal ManualResetEvent FAcceptDoneFlag;
		/// <summary>
		/// Written by completion callbacks on a thread-pool thread, then read and cleared by the
		/// waiting caller, which rethrows it as a SocketException.
		/// </summary>
		protected internal int FLastSocketError;
		/// <summary>
		/// A connection produced by an accept but not yet handed to a TElSocket. SLCompleteAccept
		/// consumes it and clears the field.
		/// </summary>
		protected internal Socket FAcceptedSocket;
		protected internal ManualResetEvent FOpDoneFlag;
		protected internal TElClientSocketBinding FLocalBinding;
		protected internal TElClientSocketBinding FListenBinding;
		/// <summary>
		/// Read-ahead buffer whose unread bytes are FBuffer[FBufStart .. FBufLen). ReturnData,
		/// AppendData and ReceiveHAProxyHeader resize it to exactly its content, and CanReceive
		/// grows it back to 16 KiB before issuing a read into it.
		/// </summary>
		protected internal byte[] FBuffer;
		protected internal int FBufStart;
		protected internal int FBufLen;
		/// <summary>
		/// Set by Close when it is called while Init is still creating the socket, that is in state
		/// 1 with no native socket yet.
		/// </summary>
		protected internal bool CloseRequest;
		protected internal TElCustomProxyHeaderInfo FProxyHeaderInfo;
		protected internal bool FExpectHAProxyHeader;
		protected internal int FSocksAuthentication;
		protected internal string FSocksPassword;
		protected internal int FSocksPort;
		protected internal string FSocksServer;
		protected internal string FSocksUserCode;
		/// <summary>
		/// SocksConnect takes its SOCKS5 path when this is 1 and its SOCKS4 path for any other
		/// value. The constructor sets 1.
		/// </summary>
		protected internal int FSocksVersion;
		protected internal bool FUseSocks;
		protected internal bool FSocksUseIPv6;
		protected internal bool FUseWebTunneling;
		protected internal string FWebTunnelAddress;
		protected internal int FWebTunnelAuthentication;
		protected internal string FWebTunnelPassword;
		protected internal int FWebTunnelPort;
		protected internal string FWebTunnelUserId;
		protected internal SBStringList.TElStringList FWebTunnelRequestHeaders;
		protected internal SBStringList.TElStringList FWebTunnelResponseHeaders;
		protected internal string FWebTunnelResponseBody;
		/// <summary>
		/// Body bytes found after the header terminator by the latest ParseTunnelResponse.
		/// HTTPConnect subtracts it from Content-Length to learn how much body is still unread.
		/// </summary>
		protected internal int FWebTunnelResponseBodyLen;
		/// <summary>
		/// Reset to 0 at the start of Connect and AsyncConnect. HTTPConnect stores the tunnel's
		/// HTTP status code here.
		/// </summary>
		protected internal int FProxyResult;
		/// <summary>
		/// Keeps ShutdownSocket from running twice. Close clears it again only on its graceful
		/// path.
		/// </summary>
		protected internal bool FShuttingDown;
		/// <summary>
		/// Timeout of the latest SLInitiateAccept. SLCompleteAccept uses the target object's own
		/// value when reading a proxy header.
		/// </summary>
		protected internal int FAcceptTimeout;
		/// <summary>
		/// Error code of the latest failed network call, or -1 for a non-socket exception. Most
		/// public calls also return this value, and Close resets it to 0.
		/// </summary>
		public int LastNetError;
		/// <summary>
		/// Joins the extra tunnel request headers, each terminated by CRLF, for insertion into the
		/// CONNECT request. Two headers "A: 1" and "B: 2" give "A: 1\r\nB: 2\r\n"; an empty list
		/// gives an empty string.
		/// </summary>
		protected internal string GetRequestHeaders()
		{
			int i;
			string Result = "";
			int stop = FWebTunnelRequestHeaders.Count - 1;
			for (i = 0; i <= stop; i++)
				Result += FWebTunnelRequestHeaders[i] + "\r\n";
			return Result;
		}

		/// <summary>
		/// Starts a fresh bandwidth window for both directions at connect time, so the first Send
		/// or Receive after connecting is measured from this moment rather than from any earlier
		/// connection.
		/// </summary>
		protected internal virtual void DoAfterConnect()
		{
			FblLastSentTime = SBUtils.__Global.GetTickCount();;
			FblLastRecvTime = FblLastSentTime;;
			FblLastSentSize = 0;
			FblLastRecvSize = 0;
		}

		/// <summary>
		/// Opens an HTTP CONNECT tunnel. It connects to the tunnel server, sends a CONNECT request
		/// for the real FAddress:FPort, and reads the reply up to its blank line. It returns 0 when
		/// the reply has version 1.0 or 1.1 and a 2xx status. Otherwise it returns 96269 or the
		/// connect error, and the finally block force-closes an opened socket.
		/// </summary>
		protected internal int HTTPConnect(int Timeout, ref string NextHeader)
		{
			int Result;
			// if we're using web tunneling, we first have to establish the connection to the 
			//  tunneling server using the basic TCP protcol and after this 
			//  use the tunneling protocol itself to issue the connection request to the
			//  intended destination and the server port itself
			//  (FAddress:FPort in the client and FWebTunnelAddress:FWebTunnelPort)
			byte[] ReadBuf = null;
			int readBufSize;
			byte[] Data;
			string saveAddress;
			UInt16 savePort;
			string S;
			byte[] AuthData = null;
			byte[] SendData;
			string SendStr;
			IPAddress hIP;
			bool TempBoolean;
			// temporary boolean variable
			byte[] ansBuffer = null; // response buffer
			FWebTunnelResponseHeaders.Clear();
			FWebTunnelResponseBody = "";
			// FAddress and FPort point at the tunnel server only for AsyncConnect and are restored
			// in the finally. The CONNECT line and SetDestination below therefore still see the
			// real destination, even when connecting throws.
			saveAddress = FAddress;
			savePort = (UInt16) FPort;
			FAddress = FWebTunnelAddress;
			FPort = FWebTunnelPort;
			try
			{
				readBufSize = 2048;
				// number of octets to read from the socket first time
				Result = AsyncConnect(Timeout);
			}
			finally
			{
				FAddress = saveAddress;
				FPort = (int) savePort;
			}
			// ReadBuf holds 2048 bytes and is reused both for the outgoing request and for the
			// reply, so the whole CONNECT request must fit in 2048 bytes.
			SBUtils.__Global.SetLength(ref ReadBuf, readBufSize);
			// command line for the front server
			bool  KeepAlive = false;
			try
			{
				if (FState == 4)
				{
					// opened connection
					do
					{
						// issue the CONNECT command line and read the command server response
						if (0 != FWebTunnelAuthentication && !(SBStrUtils.__Global.StringIsEmpty(FWebTunnelUserId))
							&& !(SBStrUtils.__Global.StringIsEmpty(FWebTunnelPassword)))
						{
							// Basic credentials are "user:password" encoded as UTF-8 and then
							// Base64. They are added only when authentication is on and both the
							// user and the password are non-empty.
							S = String.Format("{0}:{1}", FWebTunnelUserId, FWebTunnelPassword);
							// readBufSize is reset to 0 and passed by reference. AuthData is sized
							// to the length that comes back, and encoding is repeated into it when
							// that length is positive.
							readBufSize = 0;
							SBEncoding.__Global.Base64Encode(System.Text.Encoding.UTF8.GetBytes(S), ref AuthData, ref readBufSize, false);
							SBUtils.__Global.SetLength(ref AuthData, readBufSize);
							if (readBufSize > 0)
							{
								SBEncoding.__Global.Base64Encode(System.Text.Encoding.UTF8.GetBytes(S), ref AuthData, ref readBufSize, false);
								SBUtils.__Global.SetLength(ref AuthData, readBufSize);
							}
							// An IPv6 literal destination is bracketed in both the request line
							// and the Host header, as in CONNECT [2001:db8::1]:443 HTTP/1.1. Host
							// names and IPv4 literals appear bare, as in CONNECT host:443
							// HTTP/1.1.
							TempBoolean = IPAddress.TryParse(saveAddress, out hIP) && hIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
							
							if (TempBoolean)
								SendStr = String.Format("CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\n{2}Proxy-Authorization: Basic {3}\r\n\r\n", saveAddress, savePort.ToString(), GetRequestHeaders(), System.Text.Encoding.UTF8.GetString(AuthData, 0, AuthData.Length));
							else
								SendStr = String.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n{2}Proxy-Authorization: Basic {3}\r\n\r\n", saveAddress, savePort.ToString(), GetRequestHeaders(), System.Text.Encoding.UTF8.GetString(AuthData, 0, AuthData.Length));
							
						}
						else
						{
							TempBoolean = IPAddress.TryParse(saveAddress, out hIP) && hIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
							
							if (TempBoolean)
								SendStr = String.Format("CONNECT [{0}]:{1} HTTP/1.1\r\nHost: [{0}]:{1}\r\nProxy-Connection: keep-alive\r\n{2}\r\n", saveAddress, savePort.ToString(), GetRequestHeaders());
							else
								SendStr = String.Format("CONNECT {0}:{1} HTTP/1.1\r\nHost: {0}:{1}\r\n{2}\r\n", saveAddress, savePort.ToString(), GetRequestHeaders());
							
						}
						// Records the requested destination for RemoteHostname and
						// RemoteIPAddress, because the socket's own peer is the tunnel server and
						// not the real target.
						SetDestination(saveAddress);
						SendData = System.Text.Encoding.UTF8.GetBytes(SendStr);
						
						readBufSize = SendData != null ? SendData.Length : 0;
						
						SBUtils.__Global.SBMove(SendData, 0, ReadBuf, 0, readBufSize);
						int wasSent = 0;
						int wasRead = 0;
						// Sends the request and reads until a blank line (CRLFCRLF or LFLF)
						// appears. ReadBuf can serve as both buffers because SocksSendReceive
						// finishes sending before it clears the read area.
						if (!SocksSendReceive(Timeout, ref ReadBuf, readBufSize, out wasSent, ref ReadBuf, 2048, out wasRead, true))
							Result = 96269;
						// Fewer than 12 bytes cannot hold the status-line prefix parsed below;
						// "HTTP/1.1 200" is exactly 12 bytes.
						if (wasRead < 12)
							Result = 96269;
						// string must have at least 12 octets
						if (Result != 0)
							return Result;
						int answerLength = 0;
						int code = 0;
						int status = 0;
						try
						{
							// Reads single characters of the status line at fixed offsets. For
							// "HTTP/1.1 200 OK", index 5 is "1", index 7 is "1" and indices 9 to
							// 11 are "200". If parsing throws and the handler does not rethrow,
							// the values stay 0 and the check below fails.
							answerLength = Int16.Parse((System.Text.Encoding.UTF8.GetString(ReadBuf, 5, 1)));
							code = Int16.Parse((System.Text.Encoding.UTF8.GetString(ReadBuf, 7, 1)));
							status = Int16.Parse((System.Text.Encoding.UTF8.GetString(ReadBuf, 9, 3)));
						}
						catch (Exception E)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								throw;
						}

						// Accepts only versions whose major digit is 1 and whose minor digit is 0
						// or 1.
						if (answerLength == 1 && code >= 0 && code <= 1)
							Result = 0;
						else
							Result = 96269;
						if (status/100 == 2)
							KeepAlive = false;
						// Yields the reply's Content-Length, -2 for chunked transfer encoding, or
						// -1 when neither applies. A positive length reads only the body bytes not
						// already in ReadBuf: length 100 with 30 body bytes already read reads 70
						// more.
						readBufSize = GetResponseContentLength(ReadBuf);
						Data = SBUtils.__Global.EmptyArray();
						if (readBufSize > 0)
						{
							ParseTunnelResponse(ReadBuf, wasRead);
							Data = ReadTunnelResponseData(Timeout, readBufSize - FWebTunnelResponseBodyLen);
						}
						else
						{
							if (readBufSize == -2)
								Data = ReadTunnelResponseData(Timeout, -1); // read until server drops the connection
						}

						// Extra body bytes are appended after the first wasRead bytes, so ReadBuf
						// again holds the whole reply for the second parse.
						if ((Data != null ? Data.Length : 0) > 0)
						{
							SBUtils.__Global.SetLength(ref ReadBuf, wasRead);
							ReadBuf = SBUtils.__Global.SBConcatArrays(ReadBuf, Data);
							wasRead += Data == null ? 0 : ((System.Array) Data).Length;
						}
						// The HTTP status is exposed through ProxyResult whether or not the tunnel
						// succeeds.
						FProxyResult = status;
						ParseTunnelResponse(ReadBuf, wasRead);
						// A non-2xx status fails the tunnel and discards any bytes held in the
						// read-ahead buffer.
						if ((status / 100 != 2) && (!KeepAlive || FWebTunnelAuthentication == 0))
						{
							Result = 96269;
							FBufLen = 0;
							FBufStart = 0;
							KeepAlive = false;
						}
						if (Result == 0)
						{
							S = GetProxyAuthenticateParams(ReadBuf);
							if (status / 100 == 2)
							{
								// On success, bytes after the header terminator are early data
								// from the destination. They are pushed to the front of FBuffer so
								// the next Receive returns them. For example, wasRead 60 with
								// CRLFCRLF at 50 pushes back the 6 bytes starting at 54. The LFLF
								// form is tried when the CRLFCRLF test fails.
								SBUtils.__Global.SetLength(ref ansBuffer, wasRead); // headers + content
								SBUtils.__Global.SBMove(ReadBuf, 0, ansBuffer, 0, wasRead);
								wasSent = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, ansBuffer, 0); // end of headers location
								if (wasSent >= 0 && wasSent < wasRead - 4 - 1)
									ReturnData(ReadBuf, wasSent + 4, wasRead - (wasSent + 4 - (1 - 1)));
								else
								{
									wasSent = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFLFByteArray, ansBuffer, 0); // end of headers location
									if (wasSent >= 0 && wasSent < wasRead - 2 - 1)
										ReturnData(ReadBuf, wasSent + 2, wasRead - (wasSent + 2 - (1 - 1)));
								}
							}
						}
					} while (KeepAlive);
				}
			}
			finally
			{
				// Any failure after the tunnel server connection was opened force-closes it. This
				// covers both the early return after a failed exchange and the error-status paths.
				if (FState == 4 && Result != 0)
					Close(true);
			}
			
			return Result;
		}

		protected internal void DoSetUseNagle(bool Value)
		{
			try
			{
				if (FSktType == 0 && FState >= 2 /* opened */)
				{
				}
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
			}
		}

		protected internal void SetNonBlocking()
		{
			// not supported on .NET 
		}

		/// <summary>
		/// Puts DataLen bytes from Data ahead of the still-unread bytes of FBuffer so they are read
		/// first. The buffer ends up exactly unread-plus-new bytes long, with FBufStart 0. For
		/// example, 3 unread bytes and DataLen 4 give a 7-byte buffer, with the new bytes at 0 to 3
		/// and the old ones at 4 to 6.
		/// </summary>
		protected internal void ReturnData(byte[] Data, int Start, int DataLen)
		{
			SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
			SBUtils.__Global.SBMove(FBuffer, FBufStart, FBuffer, DataLen, FBufLen - FBufStart);
			SBUtils.__Global.SBMove(Data, Start, FBuffer, 0, DataLen);
			FBufStart = 0;
			FBufLen = FBuffer != null ? FBuffer.Length : 0;
		}

		/// <summary>
		/// Like ReturnData, but the new bytes go after the unread ones, which are first shifted
		/// down to index 0.
		/// </summary>
		protected internal void AppendData(byte[] Data, int Start, int DataLen)
		{
			SBUtils.__Global.SetLength(ref FBuffer, DataLen + (FBufLen - FBufStart));
			SBUtils.__Global.SBMove(FBuffer, FBufStart, FBuffer, 0, FBufLen - FBufStart);
			SBUtils.__Global.SBMove(Data, Start, FBuffer, FBufLen - FBufStart, DataLen);
			FBufStart = 0;
			FBufLen = FBuffer != null ? FBuffer.Length : 0;
		}

		/// <summary>
		/// Connects to the SOCKS server at FSocksServer:FSocksPort, then negotiates a tunnel to
		/// FAddress:FPort. It returns 0 on success, the connect error, 96264 for a failed
		/// negotiation step or, on the SOCKS5 path, the server's reply code byte. A non-zero result
		/// closes the opened socket in the inner finally.
		/// </summary>
		protected internal int SocksConnect(int Timeout)
		{
			int Result;
			byte[] DstBuf;
			string DstHost;
			ushort DstPort;
			byte[] buf = null;
			// data buffer
			IPAddress hostAddr; // for IP checks
			int bufSize;
			int hostLen;
			int dstLen;
			int received;

			try
			{
				// The destination is kept as UTF-8 bytes and restored from them after connecting.
				// The same bytes later become the SOCKS host-name field.
				DstBuf = System.Text.Encoding.UTF8.GetBytes(FAddress); // address:port of final destination
				DstHost = FAddress;
				DstPort = (UInt16) FPort;
				FAddress = FSocksServer; // are using a proxy, connection it is to its address
				FPort = FSocksPort; // and the server's port
				try
				{
					Result = AsyncConnect(Timeout);
				}
				finally
				{
					FAddress = SBUtils.__Global.StringOfBytes(DstBuf);
					FPort = DstPort;
				}
				hostAddr = null;
				// The state, not Result, decides whether negotiation starts. If the proxy connect
				// failed, the state is not 4 and the connect error code is returned unchanged.
				if (State == 4 /* opened */)
				{
					// opened connection to the SOCKS proxy
					Result = 96264; // not supported

					// All requests and replies share this 1024-byte buffer. Each SocksSendReceive
					// overwrites it with the reply, so every request is rebuilt from index 0.
					bufSize = 1024;
					SBUtils.__Global.SetLength(ref buf, bufSize);
					try
					{
						// determine negotiation sequence length
						if (FSocksVersion == 1)
						{
							hostLen = 4;
							// Builds the method-selection greeting from a fixed constant.
							// Authentication setting 0 sends 3 bytes and setting 1 sends 4 bytes.
							switch (FSocksAuthentication)
							{
								case 0:
									SBUtils.__Global.PlaceIntToByteArray(ref buf, 0, 0x105u); // no auth
									hostLen = 3;
									break;
								case 1:
									SBUtils.__Global.PlaceIntToByteArray(ref buf, 0, 0x02000205u); // user/pass
									break;
							}
							// send the session set up packet
							if (!SocksSendReceive(Timeout, ref buf, hostLen, out received, ref buf, 1024, out received))
								return Result; // send and receive failed

							if (buf[0] == 5 && buf[1] == 255) // version 5, do not support auth
								return Result;

							if (buf[0] == 5 && buf[1] == 2) // version 5, userpass authentication
							{
								// set username
								dstLen = FSocksUserCode != null ? FSocksUserCode.Length : 0; // username length
								// Username/password sub-negotiation layout: version byte 1,
								// username length, username, password length, password. A
								// 4-character user and a 6-character password give 3 + 4 + 6 = 13
								// bytes. Each length byte is taken from the string's Length.
								buf[0] = 1; // subnegotiation version 1
								buf[1] = (byte) dstLen; // username length
								if (dstLen > 0)
									SBUtils.__Global.SBMove(System.Text.Encoding.UTF8.GetBytes(FSocksUserCode), 0, buf, 2, dstLen);

								// set password
								hostLen = FSocksPassword != null ? FSocksPassword.Length : 0; // password length
								buf[0 + dstLen + 2] = (byte) hostLen;

								if (hostLen > 0)
									SBUtils.__Global.SBMove(System.Text.Encoding.UTF8.GetBytes(FSocksPassword), 0, buf, 0 + dstLen + 3, hostLen);

								hostLen = hostLen + dstLen + 3;

								// send out auth packet and wait for server's reply
								if (!SocksSendReceive(Timeout, ref buf, hostLen, out received, ref buf, 1024, out received))
									return Result; // send and receive failed

								// check server side status
								if (buf[1] != 0)
									return Result; // some error occured
							}

							// build data request
							hostLen = 8;

							// SOCKS5 CONNECT request: version 5, command 1, reserved 0, address
							// type, address, then the port in network byte order. A host name uses
							// type 3, with a length byte at index 4 and the name from index 5. For
							// example, a 9-byte name gives hostLen 14, the port at 14 and 15, and
							// 16 bytes sent.
							hostAddr = null;
							IPAddress.TryParse(DstHost, out hostAddr);
							if (hostAddr == null)
							{
								// host provided was not an IP address
								dstLen = DstBuf != null ? DstBuf.Length : 0;
								hostLen = dstLen;
								SBUtils.__Global.SBMove(DstBuf, 0, buf, 5, hostLen);
								buf[4] = (byte) hostLen;
								buf[2] = 0;
								buf[3] = 3;
								hostLen = 5 + hostLen;
								// Only host names are recorded here, through the restored
								// FAddress; IP destinations leave the remote-name fields to be
								// filled later.
								SetDestination(FAddress);
							}
							else
							{
								// An IPv4 address fills indices 4 to 7, so the port lands at 8 and
								// 9. An IPv6 address fills 4 to 19, and hostLen grows by 12 to 20.
								hostAddr.GetAddressBytes().CopyTo(buf, 4);

								if (hostAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
									hostLen += 12;

								buf[2] = 0;
								if (hostAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
									buf[3] = 0x04;
								else
									buf[3] = 0x01;
							}
							buf[0] = 5;
							buf[1] = 1;
							// Port 443 (0x01BB) is written as the bytes 1 and 187.
							buf[0 + hostLen] = (byte) ((DstPort & 0xFF00) >> 8);
							buf[0 + hostLen + 1] = (byte) (DstPort & 0xFF);
							hostLen += 2; // append port as is


							// send out the session data request
							if (!SocksSendReceive(Timeout, ref buf, hostLen, out received, ref buf, 1024, out received))
								return Result; // send and receive failed
							// analize the reply
							Result = buf[1];
							// The reply length depends on the bound-address type: 10 bytes for
							// IPv4, 4 + 1 + name length + 2 for a name, and 22 for IPv6. Bytes
							// beyond that length already came from the destination and are pushed
							// back into FBuffer.
							switch (buf[3])
							{
								case 1:
									// IPv4
									hostLen = 10;
									break;
								case 3:
									// host name
									hostLen = 4 + (1 + buf[4]) + 2;
									break;
								case 4:
									// IPv6
									hostLen = 22;
									break;
								default:
									hostLen = -1;
									break;
							}
							if (hostLen == -1)
								return Result;

							if (hostLen < received)
								ReturnData(buf, hostLen, received - hostLen);
						}
						else
						{
							// SOCKS4
							buf[0] = 4;
							// SOCKS4 request: version 4, command 1, destination port at 2 and 3,
							// IPv4 address at 4 to 7, user ID from 8, then a zero terminator.
							// hostLen = user length + 9 covers all of it.
							buf[1] = 1;
							buf[2] = (byte) ((DstPort & 0xFF00) >> 8);
							buf[3] = (byte) (DstPort & 0xFF);
							dstLen = FSocksUserCode != null ? FSocksUserCode.Length : 0;
							if (dstLen > 0)
								SBUtils.__Global.SBMove(System.Text.Encoding.UTF8.GetBytes(FSocksUserCode), 0, buf, 8, dstLen);

							hostLen = dstLen + 8 + 1;
							buf[0 + hostLen - 1] = 0;
							// IPv6 literals are handled like names, because this request has only
							// a 4-byte address field.
							hostAddr = null;
							try
							{
								IPAddress.TryParse(DstHost, out hostAddr);
								if (hostAddr != null && hostAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
									hostAddr = null;
							}
							catch (FormatException)
							{
							}
							if (hostAddr == null)
							{
								// host provided was not an IP address
								dstLen = DstBuf != null ? DstBuf.Length : 0;
								// For a host name, the constant 0xFF000000 goes into the address
								// field, and the zero-terminated name follows the user ID
								// terminator. A 3-byte user ID and a 9-byte name give 12 + 10 = 22
								// bytes.
								SBUtils.__Global.PlaceIntToByteArray(ref buf, 4, 0xFF000000u);
								SBUtils.__Global.SBMove(DstBuf, 0, buf, 0 + hostLen, dstLen);

								hostLen = hostLen + dstLen + 1;
								buf[0 + hostLen - 1] = 0;
							}
							else
							{
								hostAddr.GetAddressBytes().CopyTo(buf, 4);
							}

							// send out the session data request
							if (!SocksSendReceive(Timeout, ref buf, hostLen, out received, ref buf, 1024, out received))
								return Result; // send and receive failed

							// Reply byte 1 equal to 90 grants the request; any other value returns
							// the negotiation error code.
							if (buf[1] == 90)
								Result = 0;
							else
								return Result;
							// Receive data if it was sent with response
							if (Result == 0 && received > 8)
								ReturnData(buf, 8, received - 8);
						}
					}
					finally
					{
						if (Result != 0 && State == 4 /* opened */)
							Close(false);
						// got error while connecting to SOCKS server, have to close the connection manually
					}
				}
			}
			finally
			{
				// Released on every path, including the early returns inside the negotiation.
				SBUtils.__Global.ReleaseArray(ref buf);
			}
			
			return Result;
		}

		/// <summary>
		/// Creates the native socket for the current FSktType and address family. Only states 0 and
		/// 2 are accepted, and state 1 marks creation in progress. A creation failure returns the
		/// error code and leaves state 0; success, or an already existing socket, ends in state 2.
		/// Unread read-ahead data is discarded either way.
		/// </summary>
		protected internal int Init(bool UseIPv6)
		{
			int Result;
			if (FState != 0 && FState != 2 /* created */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Init"); // wrong socket state

			FBufStart = 0;
			FBufLen = 0;
			if (FState == 0)
			{
				FState = 1;
				if (FSocket == null)
				{
					Result = 0;
					try
					{
						switch (FSktType)
						{
							// Stream sockets get their event-args objects and wait events here.
							// Datagram sockets created here get none of them.
							case 0: // stream
								if (UseIPv6)
									FSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Stream, ProtocolType.IP);
								else
									FSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp);
								FSocketSendArgs = new SocketAsyncEventArgs();
								FSocketRecvArgs = new SocketAsyncEventArgs();
								FSocketAcceptArgs = new SocketAsyncEventArgs();
								FSendDoneFlag = new ManualResetEvent(false);
								FRecvDoneFlag = new ManualResetEvent(false);
								FAcceptDoneFlag = new ManualResetEvent(false);
								FLastSocketError = 0;
								FOpDoneFlag = new ManualResetEvent(false);
								try
								{
								}
								catch (System.Exception E)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
										throw;
								}
								break;
							case 1: // UDP
								if (UseIPv6)
									FSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetworkV6, System.Net.Sockets.SocketType.Dgram, ProtocolType.IP);
								else
									FSocket = new Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram, ProtocolType.IP);
								break;
						}
						// FUsingIPv6 records the family actually created. SendTo uses it to reject
						// destinations of the other family.
						if (UseIPv6)
							FUsingIPv6 = true;
					}
					catch (SocketException E)
					{
						LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

						Result = LastNetError;
						FState = 0; // closed
					}
					catch (System.Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
										
						LastNetError = -1;
						Result = -1;
						FState = 0; // closed
					}
				}
				else
					Result = 0;
			}
			else
				Result = 0;
			if (Result == 0)
				FState = 2; // created
			DoSetUseNagle(false);
			return Result;
		}

		/// <summary>
		/// Makes one Send call for sendBufSize bytes, then reads into readBuf until data arrives
		/// or, with NeedDoubleCRLF, until CRLFCRLF or LFLF appears anywhere in what was read. It
		/// returns false on timeout, on a send or receive error, or on a zero-byte read. Timeout 0
		/// means no deadline; otherwise each step gets what is left, so 5000 with 1200 ms spent
		/// passes 3800.
		/// </summary>
		protected internal bool SocksSendReceive(int Timeout, ref byte[] sendBuf, int sendBufSize, out int wasSent, ref byte[] readBuf, int readBufSize, out int wasRead, bool NeedDoubleCRLF = false)
		{
			// returns true if sendReceive sequence on the stream has been successfully performed
			// data sent to stream is in sendBuf amd has sendBufSize octets.
			// At input, readBuf contains the place to store incoming data,
			//  readBufSize = size of this place.
			// The function returns the amount of octets sent in wasSent and
			//  the amount of octets read in wasRead
			uint remainingTime;
			uint startTime;
			int canReadWriteTimeout;
			int gotBytes = 0;
			int readPos;
			byte[] temp = null; // temporary buffers
			wasSent = 0;
			wasRead = 0;
			startTime = SBUtils.__Global.GetTickCount();
			try
			{
				while (true)
				{
					remainingTime = SBUtils.__Global.TickDiff(startTime, SBUtils.__Global.GetTickCount());
					if (Timeout > 0 && remainingTime >= Timeout)
						return false;
					if (Timeout == 0)
						canReadWriteTimeout = 0;
					else
						canReadWriteTimeout = Timeout - (int) remainingTime; // Milli seconds
					if (0 != Send(sendBuf, 0, sendBufSize, canReadWriteTimeout, ref wasSent))
						return false;
					else
						break;
				}
				readPos = 0;
				// Clearing happens only after the send has completed, so callers may pass the same
				// array as both buffers.
				SBUtils.__Global.FillChar(readBuf, readBufSize, (byte) 0, 0);
				wasRead = 0;
				while (true)
				{
					remainingTime = SBUtils.__Global.GetTickCount() - startTime;
					if (Timeout > 0 && remainingTime >= Timeout)
						return false;
					if (Timeout == 0)
						canReadWriteTimeout = 0;
					else
						canReadWriteTimeout = Timeout - (int) remainingTime; // Milli seconds
					gotBytes = -1;
					// Each read is capped by the space still left in readBuf, which shrinks as
					// bytes arrive.
					SBUtils.__Global.SetLength(ref temp, readBufSize);
					if (0 != Receive(ref temp, readBufSize, canReadWriteTimeout, ref gotBytes) || gotBytes == 0)
						return false;
					SBUtils.__Global.SBMove(temp, 0, readBuf, readPos, gotBytes);
					readPos += gotBytes;
					wasRead += gotBytes;
					readBufSize -= gotBytes;
					if (NeedDoubleCRLF)
					{
						// The whole received prefix is rescanned after every read, so a terminator
						// split across two reads is still found.
						for (int i = 0; i <= wasRead - 4; i++)
						{
							if (SBUtils.__Global.CompareMem(readBuf, i, (byte[]) SBConstants.__Global.CRLFCRLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray)))
								return true;
						}
						for (int i = 0; i <= wasRead - 2; i++)
						{
							if (SBUtils.__Global.CompareMem(readBuf, i, (byte[]) SBConstants.__Global.LFLFByteArray, 0, SBUtils.__Global.ConstLength(SBConstants.__Global.LFLFByteArray)))
								return true;
						}
					}
					else
						return true;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref temp);
			}
		}

		/// <summary>
		/// Single completion handler for all event-args objects. It routes by LastOperation to the
		/// owning TElSocket found in UserToken. A null UserToken, as set by Destroy, turns late
		/// completions into no-ops.
		/// </summary>
		protected internal static void SocketArgs_Completed(object Sender, System.Net.Sockets.SocketAsyncEventArgs e)
		{
			//
			// In this method, the Sender parameter is the object 
			//  where the asynchronous operation was started i.e. the 
			//  SocketAsyncEventArgs object. 
			// 
			// The e parameter is the SocketAsyncEventArgs object 
			//  that indicates the type of operation just completed, 
			//  and the error code (if any) from the operation. 
			//
			if (e != null ? e.UserToken == null : true)
				return ;
			switch (e.LastOperation)
			{
				case System.Net.Sockets.SocketAsyncOperation.Connect:
					(e.UserToken as TElSocket).SLProcessConnect(e);
					break;
				case System.Net.Sockets.SocketAsyncOperation.Receive:
					(e.UserToken as TElSocket).SLProcessReceive(e);
					break;
				case System.Net.Sockets.SocketAsyncOperation.Send:
					(e.UserToken as TElSocket).SLProcessSend(e);
					break;
				case System.Net.Sockets.SocketAsyncOperation.Accept:
					(e.UserToken as TElSocket).SLProcessAccept(e);
					break;
			}
		}

		/// <summary>
		/// Connect runs on the send event-args, so its completion signals FSendDoneFlag, which
		/// AsyncConnect waits on.
		/// </summary>
		protected internal void SLProcessConnect(System.Net.Sockets.SocketAsyncEventArgs e)
		{
			FConnectInProgress = false;
			if ((int) e.SocketError != 0 && e.UserToken != null)
				(e.UserToken as TElSocket).FLastSocketError = (int) e.SocketError;
			FSendDoneFlag.Set();
		}

		/// <summary>
		/// FRecvInProgress is left set here and the waiter clears it. SLPendingReceiveCleared can
		/// therefore still collect a read that completed without a waiter, such as one started by
		/// CanReceive.
		/// </summary>
		protected internal void SLProcessReceive(System.Net.Sockets.SocketAsyncEventArgs e)
		{
			if ((int) e.SocketError != 0 && e.UserToken != null)
				(e.UserToken as TElSocket).FLastSocketError = (int) e.SocketError;
			FRecvDoneFlag.Set();
		}

		protected internal void SLProcessSend(System.Net.Sockets.SocketAsyncEventArgs e)
		{
			FSendInProgress = false;
			if ((int) e.SocketError != 0 && e.UserToken != null)
				(e.UserToken as TElSocket).FLastSocketError = (int) e.SocketError;
			FSendDoneFlag.Set();
		}

		/// <summary>
		/// On success the new connection is parked in FAcceptedSocket until SLCompleteAccept takes
		/// it.
		/// </summary>
		protected internal void SLProcessAccept(System.Net.Sockets.SocketAsyncEventArgs e)
		{
			FAcceptInProgress = false;
			if ((int) e.SocketError != 0 && e.UserToken != null)
				(e.UserToken as TElSocket).FLastSocketError = (int) e.SocketError;
			else
				FAcceptedSocket = e.AcceptSocket;
			FAcceptDoneFlag.Set();
		}

		/// <summary>
		/// Sends through the send event-args and blocks until completion, for up to Timeout ms or
		/// forever when it is 0. It returns the bytes transferred, which may be fewer than ToSend.
		/// A timeout throws SocketException 10060, and a completion error is rethrown from
		/// FLastSocketError. SendAsync raises no completion event when it finishes synchronously,
		/// so that result is read from the args directly.
		/// </summary>
		protected internal int SLSend(byte[] Data, int Start, int ToSend, int Timeout)
		{
			int Result;
			bool op_pending;
			int err;
			bool succ;

			FSocketSendArgs.SetBuffer(Data, Start, ToSend);
			FSendInProgress = true;
			op_pending = FSocket.SendAsync(FSocketSendArgs);
			if (op_pending)
			{
				if (Timeout == 0)
					succ = FSendDoneFlag.WaitOne();
				else
					succ = FSendDoneFlag.WaitOne(Timeout);
				FSendDoneFlag.Reset();
				if (!succ)
					throw new SocketException(10060 /* ETIMEDOUT */);

				if (FLastSocketError != 0)
				{
					err = FLastSocketError;
					FLastSocketError = 0;
					throw new SocketException(err);
				}
				Result = FSocketSendArgs.BytesTransferred;
			}
			else
			{
				FSendInProgress = false;
				if ((int) FSocketSendArgs.SocketError == 0)
					Result = FSocketSendArgs.BytesTransferred;
				else
					throw new SocketException((int) FSocketSendArgs.SocketError);
			}
			return Result;
		}

		/// <summary>
		/// Reads up to ToReceive bytes into Data from index 0, with the same wait and error rules
		/// as SLSend. On a timeout FRecvInProgress stays set, so the read remains outstanding and
		/// the next SLPendingReceiveCleared waits for it.
		/// </summary>
		protected internal int SLReceive(byte[] Data, int ToReceive, int Timeout)
		{
			int Result;
			bool op_pending;
			int err;
			bool succ;

			FSocketRecvArgs.SetBuffer(Data, 0, ToReceive);
			FRecvInProgress = true;
			FRecvDoneFlag.Reset();
			op_pending = FSocket.ReceiveAsync(FSocketRecvArgs);
			if (op_pending)
			{
				if (Timeout == 0)
					succ = FRecvDoneFlag.WaitOne();
				else
					succ = FRecvDoneFlag.WaitOne(Timeout);
				if (!succ)
					throw new SocketException(10060 /* ETIMEDOUT */);

				FRecvInProgress = false;
				FRecvDoneFlag.Reset();
				if (FLastSocketError != 0)
				{
					err = FLastSocketError;
					FLastSocketError = 0;
					throw new SocketException(err);
				}
				Result = FSocketRecvArgs.BytesTransferred;
			}
			else
			{
				FRecvInProgress = false;
				if ((int) FSocketRecvArgs.SocketError == 0)
					Result = FSocketRecvArgs.BytesTransferred;
				else
					throw new SocketException((int) FSocketRecvArgs.SocketError);
			}
			return Result;
		}

		/// <summary>
		/// Starts an accept with fresh event-args and waits up to Timeout, or forever for 0. If the
		/// wait runs out, FAcceptInProgress stays true and nothing is thrown, so CanAccept and
		/// Accept later wait on FAcceptDoneFlag instead of starting another accept. It does nothing
		/// when an accept is already outstanding.
		/// </summary>
		protected internal void SLInitiateAccept(int Timeout)
		{
			bool succ;
			bool op_pending;
			int err;

			if (FAcceptInProgress)
				return;
			
			FAcceptedSocket = null;
			FAcceptInProgress = true;
			FAcceptDoneFlag.Reset();
			FAcceptTimeout = Timeout;
			FSocketAcceptArgs = new SocketAsyncEventArgs();
			FSocketAcceptArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);
			FSocketAcceptArgs.UserToken = this;
			op_pending = FSocket.AcceptAsync(FSocketAcceptArgs);
			if (op_pending)
			{
				// wait for completion
				if (Timeout == 0)
					succ = FAcceptDoneFlag.WaitOne();
				else
					succ = FAcceptDoneFlag.WaitOne(Timeout);
				if (succ)
				{
					FAcceptInProgress = false;
					FAcceptDoneFlag.Reset();
					if (FLastSocketError != 0)
					{
						err = FLastSocketError;
						FLastSocketError = 0;
						throw new SocketException(err);
					}
				}
			}
			else
			{
				FAcceptInProgress = false;
				if ((int) FSocketAcceptArgs.SocketError != 0)
					throw new SocketException((int) FSocketAcceptArgs.SocketError);
				else
					FAcceptedSocket = FSocketAcceptArgs.AcceptSocket;
			}
		}

		/// <summary>
		/// Moves the parked connection into Res, which may be this object or a new TElSocket. Res
		/// becomes opened with its own event-args, events and completion hooks, and gets the local
		/// and remote endpoints. It throws 96261 when nothing was accepted. The finally clears
		/// FAcceptedSocket, so one connection is never handed out twice.
		/// </summary>
		protected internal void SLCompleteAccept(TElSocket Res)
		{
			if (FAcceptedSocket == null)
				throw new SocketException(96261 /* ClSktWouldBlock */);

			try
			{
				// fill in newly accepted socket structure
				Res.FState = 4; // opened
				Res.FSocket = FAcceptedSocket;
				Res.FSocketSendArgs = new SocketAsyncEventArgs();
				Res.FSocketRecvArgs = new SocketAsyncEventArgs();
				Res.FSocketAcceptArgs = new SocketAsyncEventArgs();
				Res.FSendDoneFlag = new ManualResetEvent(false);
				Res.FRecvDoneFlag = new ManualResetEvent(false);
				Res.FAcceptDoneFlag = new ManualResetEvent(false);
				Res.FLastSocketError = 0;
				Res.FSocketSendArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);
				Res.FSocketRecvArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);
				Res.FSocketSendArgs.UserToken = Res;
				Res.FSocketRecvArgs.UserToken = Res;

				Res.FBoundAddress = (FAcceptedSocket.LocalEndPoint as IPEndPoint).Address.ToString();
				Res.FBoundPort = (FAcceptedSocket.LocalEndPoint as IPEndPoint).Port;
				Res.FDestIP = (FAcceptedSocket.RemoteEndPoint as IPEndPoint).Address.ToString();
				// Res.FPort takes the peer's port, so Port on an accepted socket reports the
				// remote side.
				Res.FPort = (FAcceptedSocket.RemoteEndPoint as IPEndPoint).Port;
				if (FExpectHAProxyHeader)
					Res.ReceiveProxyHeader(Res.FAcceptTimeout);
			}
			finally
			{
				FAcceptedSocket = null;
			}
		}

		/// <summary>
		/// Waits for a read left outstanding by CanReceive or by a timed-out SLReceive, with
		/// WaitTime -1 meaning forever. It returns false if the read does not finish in time. On
		/// completion it rethrows any socket error and deducts the elapsed time from WaitTime: 500
		/// with 120 ms spent becomes 380, never below 0. If the read targeted FBuffer, FBufLen
		/// exposes its bytes. It returns true at once when nothing is outstanding.
		/// </summary>
		protected internal bool SLPendingReceiveCleared(ref int WaitTime)
		{
			bool Result;
			bool PendingCompleted;
			uint start;
			int err;
			if (FRecvInProgress)
			{
				start = SBUtils.__Global.GetTickCount();
				if (WaitTime == -1)
					PendingCompleted = FRecvDoneFlag.WaitOne();
				else
					PendingCompleted = FRecvDoneFlag.WaitOne(WaitTime);
				if (PendingCompleted)
				{
					FRecvInProgress = false;
					FRecvDoneFlag.Reset();
					if (FLastSocketError != 0)
					{
						err = FLastSocketError;
						FLastSocketError = 0;
						throw new SocketException(err);
					}
					WaitTime = WaitTime - (int) SBUtils.__Global.TickDiff(start, SBUtils.__Global.GetTickCount());
					if (WaitTime < 0)
						WaitTime = 0;
					Result = true;
					if (FSocketRecvArgs.Buffer == FBuffer)
						FBufLen = FSocketRecvArgs.BytesTransferred;
				}
				else
					Result = false;
			}
			else
				Result = true;
			return Result;
		}

		/// <summary>
		/// Drains and discards incoming data in 64 KiB reads until the peer closes, a
		/// non-would-block error occurs, or Timeout ms elapse, with 0 meaning no limit. A
		/// would-block result pauses 200 ms. Elapsed time is summed per pass and rounded up, so
		/// 12.3 ms counts as 13. Datagram sockets return at once.
		/// </summary>
		protected internal void PollRemainingDataForShutdown(int Timeout)
		{
			int remainingTime;
			DateTime start;
			int bytesRead;
			int received;
			byte[] BytesToRead = null;
			remainingTime = 0;
			if (FSktType == 1 /* UDP */)
				return ;
			bytesRead = (int) 65536;
			SBUtils.__Global.SetLength(ref BytesToRead, bytesRead);
			SetNonBlocking();
			try
			{
				while (remainingTime < Timeout || Timeout == 0)
				{
					start = DateTime.Now;
					try
					{
						received = InternalReceive(ref BytesToRead, bytesRead, Timeout);
						if (received == 0)
							break;
						if (received == -1)
						{
							if (LastNetError == 10035 /*EWOULDBLOCK*/)
							{
								// no more data available, need to wait for a while
								SBThreading.__Global.Sleep(200);
							}
							else
								break;
						}
					}
					catch (SocketException E)
					{
						if (SBSocket.__Global.GetSocketExceptionErrorCode(E) == 10035/*EWOULDBLOCK*/)
						{
							// no more data available, need to wait for a while
							SBThreading.__Global.Sleep(200);
						}
						else
							break;
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						
						break;
					}
					remainingTime += (int)Math.Round((DateTime.Now - start).TotalMilliseconds + 0.5);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BytesToRead);
			}
		}

		/// <summary>
		/// Changing the type is allowed only while closed; setting the current value is accepted in
		/// any state.
		/// </summary>
		protected internal void SetSocketType(int Value)
		{
			if (FSktType != Value)
			{
				if (FState != 0) // closed
					throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "SetSocketType"); // wrong socket state

				FSktType = Value;
			}
		}

		protected internal void SetLocalBinding(TElClientSocketBinding value)
		{
			FLocalBinding.Assign(value);
		}

		protected internal void SetListenBinding(TElClientSocketBinding value)
		{
			FListenBinding.Assign(value);
		}

		/// <summary>
		/// Reverse-resolves the bound address, blocking for up to 60 seconds. It returns an empty
		/// string when the socket is not bound or opened, or when the lookup does not finish in
		/// time.
		/// </summary>
		protected internal string GetLocalHostName()
		{
			IPHostEntry ent;
			Task<IPHostEntry> TempTask;
			string Result = "";
			if (State != 3 /* bound */ && State != 4 /* opened */)
				return Result;
			TempTask = Dns.GetHostEntryAsync(BoundAddress);
			if (TempTask.Wait(60000))
			{
				ent = TempTask.Result;
				if (ent != null)
					Result = ent.HostName;
			}
			return Result;
		}

		protected internal void IntSetUseNagle(bool Value)
		{
			FUseNagle = Value;
			DoSetUseNagle(Value);
		}

		/// <summary>
		/// First waits for any outstanding read, with Timeout 0 meaning no limit, and throws 10060
		/// if that read does not finish in time. It then starts a new read into Data.
		/// </summary>
		protected internal int InternalReceive(ref byte[] Data, int DataLen, int Timeout)
		{
			int Result;
			int Wait = (Timeout == 0) ? -1 : Timeout;
			if (!SLPendingReceiveCleared(ref Wait))
				throw new SocketException(10060 /* ETIMEDOUT */);
			Result = SLReceive(Data, DataLen, Timeout);
			return Result;
		}

		/// <summary>
		/// Allowed only in states 0, 2 and 3, so the destination cannot change on an opened or
		/// listening socket. The trimmed value is stored in its ASCII (punycode) form, so
		/// "bücher.example" becomes "xn--bcher-kva.example", and GetAddress converts it back.
		/// </summary>
		protected internal void SetAddress(string Value)
		{
			int stateOk;
			switch (FState)
			{
				case 0:
				case 2:
				case 3:
					stateOk = 1;
					break;
				default:
					stateOk = 0;
					break;
			}
			if (stateOk == 0)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "SetAddress"); // wrong socket state

			FAddress = SBPunycode.__Global.ToASCII(SBStrUtils.__Global.StringTrim(Value));
		}

		protected internal string GetAddress()
		{
			string Result;
			Result = SBPunycode.__Global.ToUnicode(FAddress);
			return Result;
		}

		protected internal void SetWebTunnelRequestHeaders(SBStringList.TElStringList Value)
		{
			FWebTunnelRequestHeaders.Assign(Value);
		}

		/// <summary>
		/// Stored in ASCII form like Address, and the getter returns the Unicode form. No trimming
		/// or state check is applied here.
		/// </summary>
		protected internal void SetWebTunnelAddress(string Value)
		{
			FWebTunnelAddress = SBPunycode.__Global.ToASCII(Value);
		}

		protected internal string GetWebTunnelAddress()
		{
			string Result;
			Result = SBPunycode.__Global.ToUnicode(FWebTunnelAddress);
			return Result;
		}

		/// <summary>
		/// Same state rule as SetAddress; the value is not range-checked here.
		/// </summary>
		protected internal void SetPort(int Value)
		{
			int stateOk;
			switch (FState)
			{
				case 0:
				case 2:
				case 3:
					stateOk = 1;
					break;
				default:
					stateOk = 0;
					break;
			}
			if (stateOk == 0)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "SetPort"); // wrong socket state

			FPort = Value;
		}

		/// <summary>
		/// Enabling SOCKS turns web tunneling off, and enabling web tunneling turns SOCKS off.
		/// Turning either one off leaves the other unchanged, which also stops the two setters from
		/// calling each other after one step.
		/// </summary>
		protected internal void SetUseSocks(bool Value)
		{
			FUseSocks = Value;
			if (Value)
				UseWebTunneling = false;
		}

		protected internal void SetUseWebTunneling(bool Value)
		{
			FUseWebTunneling = Value;
			if (Value)
				UseSocks = false;
		}


		protected internal void ReceiveProxyHeader(int Timeout)
		{
			if (FExpectHAProxyHeader)
				ReceiveHAProxyHeader(Timeout);
		}

		/// <summary>
		/// Reads one chunk of up to 536 bytes and replaces FProxyHeaderInfo with a freshly parsed
		/// HAProxy header. It throws 96271 when nothing arrives and 96272 when parsing consumes no
		/// bytes. Bytes after the header belong to the application stream and go back ahead of any
		/// unread data: 300 received with a 108-byte header leaves 192 bytes to read.
		/// </summary>
		protected internal void ReceiveHAProxyHeader(int Timeout)
		{
			byte[] buf = null;
			int bufSize;
			int parsedSize = 0;

			SBUtils.__Global.SetLength(ref buf, 536);
			bufSize = 536;
			if (!CanReceive(Timeout))
				throw new EElSocketError(96271, "Could not receive expected proxy header");

			Receive(ref buf, 536, Timeout, ref bufSize);
			if (bufSize == 0)
				throw new EElSocketError(96271, "Could not receive expected proxy header");

			object oldInfo = FProxyHeaderInfo;
			SBUtils.__Global.FreeAndNil(ref oldInfo);
			FProxyHeaderInfo = (TElCustomProxyHeaderInfo) oldInfo;
			FProxyHeaderInfo = new TElHAPROXYHeaderInfo();
			parsedSize = FProxyHeaderInfo.Parse(buf);
			if (parsedSize < 1)
				throw new EElSocketError(96272, "Expected proxy header not valid");

			if (parsedSize < bufSize)
			{
				// The leftover bytes are placed before any still unread buffered bytes, and
				// FBufStart is reset to 0.
				FBuffer = SBUtils.__Global.SBConcatArrays(SBStrUtils.__Global.SBCopy(buf, parsedSize, bufSize - parsedSize), SBStrUtils.__Global.SBCopy(FBuffer, FBufStart, FBufLen - FBufStart));
				FBufStart = 0;
				FBufLen = FBuffer != null ? FBuffer.Length : 0;
			}
		}

		/// <summary>
		/// Through a proxy, the real peer is the proxy, so the name recorded during connect is
		/// returned. Otherwise the recorded name is returned if anything was recorded. If nothing
		/// was, FAddress is recorded first, and an IP literal there leaves the name empty.
		/// </summary>
		protected internal string GetRemoteHostname()
		{
			string Result;
			if (FUseSocks || FUseWebTunneling)
			{
				Result = FDestHost;
				return Result;
			}

			if (!SBStrUtils.__Global.StringIsEmpty(FDestHost) || !SBStrUtils.__Global.StringIsEmpty(FDestIP))
			{
				Result = FDestHost;
				return Result;
			}

			// have to set target address/port before getting this info
			SetDestination(FAddress);
			Result = FDestHost;
			return Result;
		}

		/// <summary>
		/// Prefers an IP recorded during connect. When only a name is known, it falls back to the
		/// connected socket's remote endpoint and caches both that IP and FAddress.
		/// </summary>
		protected internal string GetRemoteIPAddress()
		{
			string Result;
			if (FUseSocks || FUseWebTunneling)
			{
				Result = FDestIP;
				return Result;
			}

			if (!SBStrUtils.__Global.StringIsEmpty(FDestHost) && !SBStrUtils.__Global.StringIsEmpty(FDestIP))
			{
				Result = FDestIP;
				return Result;
			}

			// have to set target address/port before getting this info
			SetDestination(FAddress);

			if (!SBStrUtils.__Global.StringIsEmpty(FDestIP))
			{
				Result = FDestIP;
				return Result;
			}

			FDestIP = (FSocket.RemoteEndPoint as IPEndPoint).Address.ToString();
			FDestHost = FAddress;
			Result = FDestIP;
			return Result;
		}

		/// <summary>
		/// Starts closed as a stream socket, with a 16 KiB read buffer, the hard bandwidth policy
		/// and SOCKS version value 1, which selects the SOCKS5 path. A default User-agent line is
		/// placed in the tunnel request headers.
		/// </summary>
		public TElSocket() : base() 
		{
			FSocket = null;
			FUseIPv6 = false;
			FUsingIPv6 = false;
			FSktType = 0; // stream
			FState = 0; // closed
			SBUtils.__Global.SetLength(ref FBuffer, (16 * 1024));
			FSocksVersion = 1;
			FProxyResult = 0;
			FShuttingDown = false;
			FLocalBinding = new TElClientSocketBinding();
			FListenBinding = new TElClientSocketBinding();
			
			FLastSocketError = 0;
			FAcceptedSocket = null;
			LastNetError = 0;
			FBandwidthPolicy = 1;
			FWebTunnelRequestHeaders = new SBStringList.TElStringList();
			FWebTunnelRequestHeaders.Add("User-agent: SecureBlackbox");
			FWebTunnelResponseHeaders = new SBStringList.TElStringList();
			FWebTunnelResponseBody = "";
			FWebTunnelResponseBodyLen = 0;
		}

		/// <summary>
		/// Closes gracefully and frees the owned helper objects. Each event-args UserToken is
		/// cleared before the object is dropped, so any completion that fires later is ignored by
		/// SocketArgs_Completed.
		/// </summary>
		public override void Destroy()
		{
			Close(false);
			object obj = FLocalBinding;
			SBUtils.__Global.FreeAndNil(ref obj);
			FLocalBinding = (TElClientSocketBinding) obj;
			obj = FListenBinding;
			SBUtils.__Global.FreeAndNil(ref obj);
			FListenBinding = (TElClientSocketBinding) obj;
			obj = FWebTunnelRequestHeaders;
			SBUtils.__Global.FreeAndNil(ref obj);
			FWebTunnelRequestHeaders = (SBStringList.TElStringList) obj;
			obj = FWebTunnelResponseHeaders;
			SBUtils.__Global.FreeAndNil(ref obj);
			FWebTunnelResponseHeaders = (SBStringList.TElStringList) obj;
			obj = FProxyHeaderInfo;
			SBUtils.__Global.FreeAndNil(ref obj);
			FProxyHeaderInfo = (TElCustomProxyHeaderInfo) obj;

			if (FSocketSendArgs != null)
				FSocketSendArgs.UserToken = null;
			if (FSocketRecvArgs != null)
				FSocketRecvArgs.UserToken = null;
			if (FSocketAcceptArgs != null)
				FSocketAcceptArgs.UserToken = null;

			FSocketSendArgs = null;
			FSocketRecvArgs = null;
			FSocketAcceptArgs = null;
			SBUtils.__Global.ReleaseArray(ref FBuffer);

			base.Destroy();
		}

		public void ShutdownSocket()
		{
			ShutdownSocket(SBSocket.TElShutdownDirection.sdSendAndReceive);
		}

		/// <summary>
		/// Maps the direction onto Socket.Shutdown; sdSendAndReceive and any other value shut down
		/// both ways. FShuttingDown stays set afterwards, so later calls do nothing until Close
		/// resets it on its graceful path.
		/// </summary>
		public void ShutdownSocket(TElShutdownDirection Direction)
		{
			if (FSocket != null && !(FShuttingDown))
			{
				FShuttingDown = true;
				try
				{
					SocketShutdown shMode;
					if (Direction == TElShutdownDirection.sdReceive)
						shMode = System.Net.Sockets.SocketShutdown.Receive;
					else
					if (Direction == TElShutdownDirection.sdSend)
						shMode = System.Net.Sockets.SocketShutdown.Send;
					else
						shMode = System.Net.Sockets.SocketShutdown.Both;

					FSocket.Shutdown(shMode);
				}
				catch (Exception E)
				{					
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
				}
			}
		}

		/// <summary>
		/// Closes with a 60-second limit for draining incoming data.
		/// </summary>
		public void Close(bool Forced)
		{
			Close(Forced, 60000);
		}

		public void Close(bool Forced, int Timeout)
		{
			Close(Forced, Timeout, false);
		}

		/// <summary>
		/// Unless Forced or listening, it first shuts down, only the send side when Gradually so
		/// the peer can finish sending, and drains incoming data for up to Timeout. FSocket is
		/// detached before the native shutdown and dispose, whose errors are swallowed, so the
		/// object counts as closed even if they fail. A close during Init's creation phase only
		/// raises CloseRequest.
		/// </summary>
		public void Close(bool Forced, int Timeout, bool Gradually)
		{
			if (FSocket != null)
			{
				SBUtils.__Global.ReleaseString(ref FDestHost);
				SBUtils.__Global.ReleaseString(ref FDestIP);
				FBufStart = 0;
				FBufLen = 0;

				Socket savedSocket;

				if (!Forced && FState != 5/* listen */)
				{
					if (Gradually)
						ShutdownSocket(TElShutdownDirection.sdSend);
					else
						ShutdownSocket(TElShutdownDirection.sdSendAndReceive);
					try
					{
						PollRemainingDataForShutdown(Timeout);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
					}
					FShuttingDown = false;
				}
				savedSocket = FSocket;
				FSocket = null;
				try
				{
					try
					{
						if (FState != 5/*listen*/ && savedSocket.Connected)
						{
							savedSocket.Shutdown(SocketShutdown.Both);
						}
					}
					finally
					{
						savedSocket.Dispose();
					}
				}
				catch (Exception)
				{
				}
				// Disposing the socket ends any outstanding read with an error. This waits up to
				// Timeout for that completion and discards whatever it throws.
				if (FRecvInProgress)
				{
					try
					{
						SLPendingReceiveCleared(ref Timeout);
					}
					catch (Exception)
					{
					}
				}
				FUsingIPv6 = false;
				FState = 0; // closed
			}
			else
			if (FState == 1/*in progress*/)
			{
				CloseRequest = true;
				FState = 0; // closed
			}
			LastNetError = 0;
		}

		/// <summary>
		/// Makes a plain TCP connect to FAddress:FPort, used directly and as the first hop of the
		/// SOCKS and HTTP tunnels. A literal IP is used as is; anything else is resolved, honoring
		/// UseIPv6. On success it returns 0, records the local endpoint and moves to state 4.
		/// Otherwise it returns the socket error code, 10060 on timeout. Timeout 0 means no limit,
		/// and only states 0, 2 and 3 are allowed.
		/// </summary>
		public int AsyncConnect(int Timeout)
		{
			int Result;
			IPAddress DestIP;
			IPEndPoint RemoteEP;
			bool succ;
			int err;

			FProxyResult = 0;

			if (FState != 0 /* closed */ && FState != 2 /* created */ && FState != 3 /* bound */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "AsyncConnect"); // wrong socket state

			// Creates a stream socket on demand, so a closed object can connect without a prior
			// Init or Bind.
			if (FSocket == null)
			{
				SocketType = 0; // stream
				if (Init(UseIPv6) != 0)
					throw new EElSocketError(96259, "Not a socket"); // not a socket
			}

			FSocketSendArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);
			FSocketRecvArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);

			if (!IPAddress.TryParse(FAddress, out DestIP))
			   DestIP = null; 
			if (DestIP == null)
			  DestIP = SBSocket.__Global.ResolveHostName(FAddress, FUseIPv6);

			RemoteEP = new IPEndPoint(DestIP, Port);
			FSocketSendArgs.RemoteEndPoint = RemoteEP;
			FSocketSendArgs.UserToken = this;
			FSocketRecvArgs.UserToken = this;

			try
			{
				FConnectInProgress = true;
				bool op_pending = FSocket.ConnectAsync(FSocketSendArgs);
				if (op_pending)
				{
					if (Timeout == 0)
						succ = FSendDoneFlag.WaitOne();
					else
						succ = FSendDoneFlag.WaitOne(Timeout);
					FSendDoneFlag.Reset();
					FConnectInProgress = false;
					if (!succ)
						throw new SocketException(10060 /* ETIMEDOUT */);

					if (FLastSocketError != 0)
					{
						err = FLastSocketError;
						FLastSocketError = 0;
						throw new SocketException(err);
					}
				}
				else
				{
					FConnectInProgress = false;
					if ((int) FSocketSendArgs.SocketError != 0)
						throw new SocketException((int) FSocketSendArgs.SocketError);
				}
				// getsockname
				if (FSocket.LocalEndPoint is IPEndPoint)
				{
					FBoundAddress = (FSocket.LocalEndPoint as IPEndPoint).Address.ToString();
					FBoundPort = (FSocket.LocalEndPoint as IPEndPoint).Port;
				}
				else
				{
					FBoundAddress = "127.0.0.1";
					FBoundPort = 0;
				};

				Result = 0;
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
					
				LastNetError = -1;
				Result = -1;
			}
			if (Result == 0)
				FState = 4; // opened

			if (FState == 4)
				DoAfterConnect();
			
			return Result;
		}

		public static void FinalizeWinSock()
		{
		}

		public static void InitializeWinSock()
		{
		}

		/// <summary>
		/// Resolves Host through the shared resolver and returns the address in text form.
		/// </summary>
		public string IPFromHost(string Host, bool UseIPv6)
		{
			string Result;
			IPAddress ip;

			ip = SBSocket.__Global.ResolveHostName(Host, UseIPv6);
			Result = ip.ToString();

			return Result;
		}

		/// <summary>
		/// Returns 0 and sets Received, or returns a socket error code with Received 0. Buffered
		/// bytes are served first without touching the wire. Otherwise the read size is capped by
		/// the hard per-second limit. A read that fits FBuffer goes into FBuffer and is copied out
		/// by a recursive call, which leaves any excess buffered for the next call.
		/// </summary>
		public int Receive(ref byte[] Data, int DataLen, int Timeout, ref int Received)
		{
			int Result;
			int toRead;
			int canReadWriteTimeout;

			if (State != 4 /* opened */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Receive"); // wrong socket state

			if (Timeout == 0)
				canReadWriteTimeout = -1;
			else
				canReadWriteTimeout = Timeout;


			// With an empty buffer, a read still outstanding from CanReceive must finish first,
			// with Timeout 0 meaning wait forever. Its bytes land in FBuffer and are served by the
			// branch below.
			if (FBufLen <= FBufStart && !SLPendingReceiveCleared(ref canReadWriteTimeout))
				throw new SocketException(10060 /* ETIMEDOUT*/);

			if (FBufLen > FBufStart)
			{
				// receive data from FBuffer
				Result = 0;
				if (FBufLen - FBufStart > DataLen)
					Received = DataLen;
				else
					Received = FBufLen - FBufStart;
				SBUtils.__Global.SBMove(FBuffer, FBufStart, Data, 0, Received);
				if (Received < FBufLen - FBufStart)
					FBufStart += Received;
				else
				{
					FBufStart = 0;
					FBufLen = 0;
				}
			}
			else
			{
				// receive directly
				if (FIncomingSpeedLimit > 0)
				{
					// speed limit in use
					if (FBandwidthPolicy == 1 /* hard limit */)
					{
						// check here
						toRead = 0;
						// The hard limit allows at most FIncomingSpeedLimit bytes per 1000 ms
						// window. With limit 1000, 800 bytes already read in the window and
						// DataLen 500, toRead is 200. Once the window is used up, the loop sleeps
						// 100 ms at a time until a new window starts.
						while (true)
						{
							UInt32 curTime = SBUtils.__Global.GetTickCount();
							if (SBUtils.__Global.TickDiff(FblLastRecvTime, curTime) >= 1000)
							{
								FblLastRecvSize = 0;
								toRead = (int) SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit);
								FblLastRecvTime = curTime;
								break;
							}
							else
							{
								toRead = (int) SBUtils.__Global.Min(DataLen, FIncomingSpeedLimit - FblLastRecvSize);
								if (toRead <= 0)
									SBThreading.__Global.Sleep(100);
								else
									break;
							}
						}
					}
					else
						// check on each call
						toRead = DataLen;
				}
				else
					toRead = DataLen;

				try
				{
					// Reads larger than FBuffer go straight into Data. Smaller ones go into
					// FBuffer, using the whole buffer when there is no speed limit, so extra bytes
					// are kept for the next Receive.
					if (toRead > (FBuffer != null ? ((System.Array) FBuffer).Length : 0))
					{
						Result = InternalReceive(ref Data, toRead, Timeout);
						FblLastRecvSize += Result;
					}
					else
					{
						// receive buffer directly to FBuffer, then copy
						if (FIncomingSpeedLimit == 0)
							toRead = FBuffer != null ? ((System.Array) FBuffer).Length : 0;

						Received = InternalReceive(ref FBuffer, toRead, Timeout);
						FblLastRecvSize += Received;

						FBufLen = Received;
						if (FBufLen > 0)
							Receive(ref Data, DataLen, Timeout, ref Received);
						else
							Received = 0;
						return 0;
					}
				}
				catch (SocketException E)
				{
					Received = 0;
					LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);
					Result = -1;
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					
					Received = 0;
					Result = -1;
				}

				if (Result == -1)
				{
					Received = 0;
					Result = LastNetError;
				}
				else
				{
					Received = Result;
					Result = 0;
				}
			}

			return Result;
		}

		/// <summary>
		/// Sends at most Len bytes and reports the count in Sent, which may be lower, so
		/// SocksWriteData loops until everything is sent. The hard per-second limit caps and delays
		/// writes the same way as in Receive. It returns 0, or a socket error code with Sent 0.
		/// </summary>
		public int Send(byte[] Data, int Start, int Len, int Timeout, ref int Sent)
		{
			int Result;
			UInt32 limitStart;
			int toWrite;
			if (State != 4 /* opened */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Send"); // wrong socket state

			toWrite = Len;
			if (FOutgoingSpeedLimit > 0)
			{
				if (FBandwidthPolicy == 1 /* hard limit */)
				{
					toWrite = 0;
					while (true)
					{
						limitStart = SBUtils.__Global.GetTickCount();
						if (SBUtils.__Global.TickDiff(FblLastSentTime, limitStart) >= 1000)
						{
							FblLastSentSize = 0;
							toWrite = (int) SBUtils.__Global.Min(Len, FOutgoingSpeedLimit); 
							FblLastSentTime = limitStart;
							break;
						}
						else
						{
							toWrite = (int) SBUtils.__Global.Min(Len, FOutgoingSpeedLimit - FblLastSentSize);
							if (toWrite <= 0)
								SBThreading.__Global.Sleep(100);
							else
								break;
						}
					}
				}
				else 
					toWrite = Len;
			}
			else 
				toWrite = Len;

			try
			{
				Result = SLSend(Data, Start, toWrite, Timeout);
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);
				Result = -1;
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
					
				LastNetError = -1;
				Result = -1;
			}

			if (Result == -1)
			{
				Sent = 0;
				Result = LastNetError;
			}
			else
			{
				Sent = Result;
				FblLastSentSize += Sent;
				Result = 0;
			}
			return Result;
		}

		/// <summary>
		/// Datagram receive on a bound socket. It makes one blocking ReceiveFrom with no timeout
		/// and reports the sender's address and port. The wildcard endpoint is built in the
		/// socket's own address family.
		/// </summary>
		public int ReceiveFrom(ref byte[] Data, int DataLen, ref int Received, ref string RemoteAddress, ref UInt16 RemotePort)
		{
			int Result;
			if (State != 3 /* bound */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "ReceiveFrom"); // wrong socket state;
			
			EndPoint remoteEP;
			if (FSocket.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
				remoteEP = new IPEndPoint(IPAddress.IPv6Any, 0);
			else
				remoteEP = new IPEndPoint(IPAddress.Any, 0);
			try
			{
				Received = FSocket.ReceiveFrom(Data, DataLen, System.Net.Sockets.SocketFlags.None, ref remoteEP);
				
				RemotePort = (UInt16)(remoteEP as IPEndPoint).Port;
				RemoteAddress = (remoteEP as IPEndPoint).Address.ToString();
				
				Result = 0;
			}
			catch (SocketException E)
			{
				Received = 0;
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			return Result;
		}

		/// <summary>
		/// Datagram send to RemoteAddress:RemotePort, or to Address when RemoteAddress is empty.
		/// With an outgoing interface configured, the socket is first bound to it. On a still
		/// closed socket the destination is always the resolved Address, and the socket is created
		/// in its family. An already created socket rejects destinations of the other family with
		/// 96262.
		/// </summary>
		public int SendTo(byte[] Data, int Start, int Len, ref int Sent, string RemoteAddress, UInt16 RemotePort, int Timeout)
		{
			int Result;
			IPEndPoint RemoteEP;
			IPAddress hIP;
			string dstIP;
			if (State != 0 /* closed */ && State != 2 /* created */ && State != 3 /* bound */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "SendTo"); // wrong socket state

			if (!SBStrUtils.__Global.StringIsEmpty(FLocalBinding.LocalIntfAddress) && State != 3 /* bound */)
			{
				dstIP = FAddress;
				try
				{
					Result = Bind(true);
					if (Result != 0)
					{
						Sent = 0;
						Result = LastNetError;
						return Result; // if unable to bind, can't send, exit here
					}
				}
				finally
				{
					FAddress = dstIP;
				}
			}
			if (State == 0 /* closed */)
			{
				hIP = SBSocket.__Global.ResolveHostName(FAddress, System.Net.Sockets.Socket.OSSupportsIPv6 && FUseIPv6);
				if (hIP == null)
					throw new EElSocketError(96260, "Invalid address"); // invalid address
				if (hIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
				{
					if (Init(System.Net.Sockets.Socket.OSSupportsIPv6 && FUseIPv6) != 0)
						throw new EElSocketError(96259, "Not a socket"); // not a socket
				}
				else
				if (Init(false) != 0)
					throw new EElSocketError(96259, "Not a socket"); // not a socket
			}
			else
			{
				if (SBStrUtils.__Global.StringIsEmpty(RemoteAddress))
					dstIP = FAddress;
				else
					dstIP = RemoteAddress;
				hIP = SBSocket.__Global.ResolveHostName(dstIP, FUsingIPv6);
				if (hIP == null)
					throw new EElSocketError(96260, "Invalid address"); // invalid address
				if ((FUsingIPv6 && hIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
					|| (!FUsingIPv6 && hIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))
					throw new EElSocketError(96262, "Socket handle is IPv6 and could not be used with IPv4 address"); // you can't sendTo IPv4 address after socket had been created/bound with IPv6 address
			}

			RemoteEP = new IPEndPoint(hIP, RemotePort);

			try
			{
				Sent = FSocket.SendTo(Data, Start, Len, System.Net.Sockets.SocketFlags.None, RemoteEP);
				// The first send from a created but unbound socket gets a local endpoint from the
				// system. That endpoint and its family are recorded here, and the state stays 2.
				if (FState == 2)
				{
					if (FSocket.LocalEndPoint != null)
					{
						FBoundPort = (FSocket.LocalEndPoint as IPEndPoint).Port;
						FBoundAddress = (FSocket.LocalEndPoint as IPEndPoint).Address.ToString();

						if ((FSocket.LocalEndPoint as IPEndPoint).Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
							FUsingIPv6 = true;
					}
				}

				Result = 0;
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
						
				LastNetError = -1;
				Result = -1;
			}
			return Result;
		}

		/// <summary>
		/// Copies only the HAProxy header expectation, which Accept and SLCompleteAccept consult.
		/// </summary>
		public void ApplySettings(TElSocketSettings Settings)
		{
			FExpectHAProxyHeader = Settings.ExpectHAProxyHeader;
		}

		/// <summary>
		/// Chooses the connection path: SOCKS, HTTP tunnel or a direct connect, each returning 0 or
		/// an error code. UseSocks and UseWebTunneling exclude each other, so at most one proxy
		/// path applies.
		/// </summary>
		public int Connect(int Timeout)
		{
			int Result;
			string nextHeader;

			FProxyResult = 0;

			if (FUseSocks)
				Result = SocksConnect(Timeout);
			else
			if (FUseWebTunneling)
			{
				nextHeader = "";
				Result = HTTPConnect(Timeout, ref nextHeader);
				if (Result != 0 && (nextHeader != null ? nextHeader.Length : 0) > 0)
					Result = HTTPConnect(Timeout, ref nextHeader);
			}
			else
				Result = AsyncConnect(Timeout);

			return Result;
		}

		/// <summary>
		/// Returns true when buffered or just-completed data is ready; otherwise it starts a 16 KiB
		/// read into FBuffer. That read gives true if it completes at once, or else it is waited on
		/// for up to WaitTime when that is positive. With WaitTime 0 it returns false and leaves
		/// the read outstanding for a later CanReceive or Receive. Under the hard limit, WaitTime 0
		/// with the window used up returns false without reading.
		/// </summary>
		public bool CanReceive(int WaitTime = 0)
		{
			bool Result;
			UInt32 limitStart;
			bool op_pending;

			if (FBufLen <= FBufStart && !SLPendingReceiveCleared(ref WaitTime))
				return false;
			if (FBufLen > FBufStart)
				return true;

			if (State != 4 && FSktType == 0/* opened */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "CanReceive"); // wrong socket state
			
			if (FIncomingSpeedLimit > 0)
			{
				limitStart = SBUtils.__Global.GetTickCount();
				if (FBandwidthPolicy == 1 /* hard limit */ && WaitTime == 0 && SBUtils.__Global.TickDiff(FblLastRecvTime, limitStart) < 1000 && FblLastRecvSize >= FIncomingSpeedLimit)
					return false;
			}
			// Resetting is harmless here, because this point is reached only when the buffer holds
			// no unread bytes.
			FBufStart = 0;
			FBufLen = 0;
			if ((FBuffer != null ? FBuffer.Length : 0) < (16 * 1024))
				SBUtils.__Global.SetLength(ref FBuffer, (16 * 1024));
			FSocketRecvArgs.SetBuffer(FBuffer, 0, (16 * 1024));
			FRecvInProgress = true;
			FRecvDoneFlag.Reset();
			op_pending = FSocket.ReceiveAsync(FSocketRecvArgs);
			if (!op_pending)
			{
				FRecvInProgress = false;
				Result = true;
				FBufLen = FSocketRecvArgs.BytesTransferred;
			}
			else
			if (WaitTime > 0)
			{
				Result = FRecvDoneFlag.WaitOne(WaitTime);
				if (Result)
				{
					FRecvInProgress = false;
					FRecvDoneFlag.Reset();
					FBufLen = FSocketRecvArgs.BytesTransferred; 
				}
			}
			else
				Result = false;
			
			return Result;
		}

		/// <summary>
		/// True when no send or connect is outstanding and, under the hard limit with WaitTime 0,
		/// the current one-second window still has room. WaitTime is never waited on here.
		/// </summary>
		public bool CanSend(int WaitTime = 0)
		{
			bool Result;
			UInt32 limitStart;

			if (State != 4 && FSktType == 0/* opened */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "CanSend"); // wrong socket state
			
			if (FOutgoingSpeedLimit > 0)
			{
				limitStart = SBUtils.__Global.GetTickCount();
				if (FBandwidthPolicy == 1 /* hard limit */ && WaitTime == 0 && SBUtils.__Global.TickDiff(FblLastSentTime, limitStart) < 1000 && FblLastSentSize >= FOutgoingSpeedLimit)
					return false;
			}

			
			Result = !(FSendInProgress || FConnectInProgress);
			
			return Result;
		}

		/// <summary>
		/// True once a connection is parked in FAcceptedSocket. Otherwise it starts an accept that
		/// waits up to WaitTime, or waits on the one already outstanding, forever when WaitTime is
		/// 0 or less.
		/// </summary>
		public bool CanAccept(int WaitTime = 0)
		{
			bool Result;
			if (FAcceptedSocket != null)
				Result = true;
			else
			{
				// ensure Accept operation is pending
				if (!FAcceptInProgress)
					SLInitiateAccept(WaitTime);
				else
				if (WaitTime <= 0)
					FAcceptDoneFlag.WaitOne();
				else
					FAcceptDoneFlag.WaitOne(WaitTime);

				Result = false;
				if (FAcceptedSocket != null)
					Result = true;
			}

			return Result;
		}

		public int Bind()
		{
			int Result;
			Result = Bind(false);
			return Result;
		}

		public int Bind(bool Outgoing)
		{
			int Result;
			Result = Bind(Outgoing, false);
			return Result;
		}

		/// <summary>
		/// Binds to the interface named in the listen binding, or in the outgoing binding when
		/// Outgoing is set; an empty name means the wildcard address of the chosen family. Only
		/// states 0 and 2 are allowed. It creates the socket when closed and ends in state 3 on
		/// success.
		/// </summary>
		public int Bind(bool Outgoing, bool ReuseAddress)
		{
			int Result;
			IPAddress LocalIP;
			string SrcName;
			int Port;
			bool IPv6Addr;
			IPAddress DestIP;

			if (FState != 0 /* closed */&& FState != 2 /* created */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Bind"); // wrong socket state

			if (Outgoing)
				SrcName = FLocalBinding.LocalIntfAddress;
			else
				SrcName = FListenBinding.LocalIntfAddress;
			if ((SrcName != null ? SrcName.Length : 0) == 0)
			{
				IPv6Addr = System.Net.Sockets.Socket.OSSupportsIPv6 && FUseIPv6;
				if (IPv6Addr)
					LocalIP = IPAddress.IPv6Any;
				else
					LocalIP = IPAddress.Any;
			}
			else
			{
				// use name specified
				try
				{
					LocalIP = SBSocket.__Global.ResolveHostName(SrcName, FUseIPv6);
				}
				catch (Exception E)
				{					
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
						throw;
					
					throw new EElSocketError(96260, "Invalid address"); // invalid address
				}
				IPv6Addr = LocalIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
			}
			if (FState == 0/* closed */)
			{
				// An outgoing IPv6 bind follows the destination's family. If FAddress resolves to
				// IPv4 and no interface was named, it falls back to the IPv4 wildcard so the
				// socket can reach that destination.
				if (Outgoing && IPv6Addr)
				{
					DestIP = SBSocket.__Global.ResolveHostName(FAddress, true);
					if (DestIP != null)
					{
						IPv6Addr = DestIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
						if (!IPv6Addr && (SrcName != null ? SrcName.Length : 0) == 0)
							LocalIP = IPAddress.Any;
					}
					else
						throw new EElSocketError(96260, "Invalid address"); // invalid address
				}

				if (Init(IPv6Addr) != 0)
					throw new EElSocketError(96259, "Not a socket"); // not a socket
			}
			if (!Outgoing)
			{
				// An explicit port wins, and port 0 with no range lets the system pick one.
				// Otherwise binding starts at PortRangeFrom, but never below 1.
				if (FListenBinding.Port != 0 || (FListenBinding.PortRangeFrom == 0 && FListenBinding.PortRangeTo == 0))
					Port = FListenBinding.Port;
				else
					Port = (int) SBUtils.__Global.Max(FListenBinding.PortRangeFrom, 1);
			}
			else
			{
				if (FLocalBinding.Port != 0 || (FLocalBinding.PortRangeFrom == 0 && FLocalBinding.PortRangeTo == 0))
					Port = FLocalBinding.Port;
				else
					Port = (int) SBUtils.__Global.Max(FLocalBinding.PortRangeFrom, 1);
			}

			try
			{
				while (true)
				{
					try
					{
						FSocket.Bind(new IPEndPoint(LocalIP, Port));
						break;
					}
					catch (SocketException E)
					{
						// Only address-in-use while scanning a range moves on to the next port, up
						// to PortRangeTo, or 65535 when no upper bound is set. A range of 5000 to
						// 5002 tries 5000, 5001 and 5002, then rethrows.
						if (SBSocket.__Global.GetSocketExceptionErrorCode(E) == 10048/*EADDRINUSE*/)
						{
							if (!Outgoing)
							{
								if (FListenBinding.Port != 0 || (FListenBinding.PortRangeFrom == 0 && FListenBinding.PortRangeTo == 0))
									throw;
								
								Port++;
								if ((FListenBinding.PortRangeTo <= 0 && Port > 0xffff) || (FListenBinding.PortRangeTo > 0 && Port > FListenBinding.PortRangeTo))
									throw;
							}
							else
							{
								if (FLocalBinding.Port != 0 || (FLocalBinding.PortRangeFrom == 0 && FLocalBinding.PortRangeTo == 0))
									throw;
								
								Port++;
								if ((FLocalBinding.PortRangeTo <= 0 && Port > 0xffff) || (FLocalBinding.PortRangeTo > 0 && Port > FLocalBinding.PortRangeTo))
									throw;
							}
						}
						else
							throw;
					}
				}

				FBoundAddress = (FSocket.LocalEndPoint as IPEndPoint).Address.ToString();
				FBoundPort = (FSocket.LocalEndPoint as IPEndPoint).Port;
				Result = 0;
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
					
				LastNetError = -1;
				Result = -1;
			}
			if (Result == 0)
				FState = 3; // bound
			return Result;
		}

		/// <summary>
		/// Starts listening with the largest backlog value and hooks the accept event-args to the
		/// completion dispatcher. Only a bound socket may listen.
		/// </summary>
		public int Listen()
		{
			int Result;
			if (FState != 3/*bound*/)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Listen"); // wrong socket state

			try
			{
				FSocket.Listen(Int32.MaxValue);
				FState = 5; // listen

				FSocketAcceptArgs.Completed += new System.EventHandler<System.Net.Sockets.SocketAsyncEventArgs>(SocketArgs_Completed);
				FSocketAcceptArgs.UserToken = this;
				Result = 0;
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
					
				LastNetError = -1;
				Result = -1;
			}
			return Result;
		}

		/// <summary>
		/// Accepts into this object itself: the accepted connection replaces the listening socket
		/// in FSocket, and the state becomes opened. It returns 0 or an error code.
		/// </summary>
		public int Accept(int Timeout)
		{
			int Result;
			if (FState != 5 /* listening */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Accept"); // wrong socket state

			try
			{
				if (FAcceptedSocket != null)
				{
					SLCompleteAccept(this);
				}
				else
				{
					// ensure Accept operation is pending
					if (!FAcceptInProgress)
						SLInitiateAccept(Timeout);
					else
					if (Timeout <= 0)
						FAcceptDoneFlag.WaitOne();
					else
						FAcceptDoneFlag.WaitOne(Timeout);

					if (FAcceptedSocket != null)
						SLCompleteAccept(this);
				}
				Result = 0;
			}
			catch (SocketException E)
			{
				LastNetError = SBSocket.__Global.GetSocketExceptionErrorCode(E);

				Result = LastNetError;
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					throw;
					
				LastNetError = -1;
				Result = -1;
			}
			
			if (FExpectHAProxyHeader)
				ReceiveProxyHeader(Timeout);

			if (Result == 0)
				FState = 4; // opened
			return Result;
		}

		/// <summary>
		/// Hands a parked or newly accepted connection to a new TElSocket. Socket stays null when
		/// none arrives in time, and errors propagate as exceptions. The listener stays in state 5,
		/// so this form can be called repeatedly.
		/// </summary>
		public void Accept(int Timeout, ref TElSocket Socket)
		{
			Socket = null;
			if (FState != 5 /* listening */)
				throw new EElSocketError(96258, "Wrong socket state {0} in {1}", State, "Accept"); // wrong socket state

			if (FAcceptedSocket != null)
			{
				Socket = new TElSocket();
				SLCompleteAccept(Socket);
			}
			else
			{
				// ensure Accept operation is pending
				if (!FAcceptInProgress)
					SLInitiateAccept(Timeout);
				else
				if (Timeout <= 0)
					FAcceptDoneFlag.WaitOne();
				else
					FAcceptDoneFlag.WaitOne(Timeout);

				if (FAcceptedSocket != null)
				{
					Socket = new TElSocket();
					SLCompleteAccept(Socket);
				}
			}
		}

		/// <summary>
		/// Records the destination only once per connection. If a name or IP is already set, later
		/// calls are ignored until Close clears both. An IP literal goes to FDestIP in its parsed
		/// text form; anything else goes to FDestHost.
		/// </summary>
		protected internal void SetDestination(string Value)
		{
			IPAddress hIP;

			if (!SBStrUtils.__Global.StringIsEmpty(FDestHost) || !SBStrUtils.__Global.StringIsEmpty(FDestIP))
				return;
			
			if (IPAddress.TryParse(Value, out hIP))
				FDestIP = hIP.ToString();
			else
				FDestHost = Value;
		}

		/// <summary>
		/// Like the one-argument form, but it also fills FDestIP from Address when HostName is not
		/// itself an IP literal and Address is given.
		/// </summary>
		protected internal void SetDestination(string HostName, IPAddress Address)
		{
			if (!SBStrUtils.__Global.StringIsEmpty(FDestHost) || !SBStrUtils.__Global.StringIsEmpty(FDestIP))
				return;
			
			SetDestination(HostName);

			if (Address == null || !SBStrUtils.__Global.StringIsEmpty(FDestIP))
				return;
			
			FDestIP = Address.ToString();
		}
		///<summary>
		/// Retrieves local name of the host
		///</summary>
		public string LocalHostName
		{
			// Each read blocks on a reverse DNS lookup of the bound address.
			get
			{
				string Result;
				Result = GetLocalHostName();
				return Result;
			}
		}

		///<summary>
		/// Retrieves the destination hostname.
		///</summary>
		public string RemoteHostname
		{
			get
			{
				string Result;
				Result = GetRemoteHostname();
				return Result;
			}
		}

		///<summary>
		/// Retrieves the destination IP address.
		///</summary>
		public string RemoteIPAddress
		{
			get
			{
				string Result;
				Result = GetRemoteIPAddress();
				return Result;
			}
		}


		/// <summary>
		/// Retrieves the result of SOCKS/WebTunneling proxying operation.
		/// </summary>
		public int ProxyResult
		{
			get
			{
				return FProxyResult;
			}
		}

		///<summary>
		/// Specifies the type of the underlying TCP/IP socket.
		///</summary>
		public int SocketType
		{
			get
			{
				return FSktType;
			}

			// Throws when the type is changed on a socket that is not closed.
			set
			{
				SetSocketType(value);
			}
		}

		///<summary>
		/// Retrieves the internal state of the socket.
		///</summary>
		public int State
		{
			get
			{
				return FState;
			}
		}


		///<summary>
		/// Specifies whether the communication uses IPv6 socket.
		///</summary>
		public bool UsingIPv6
		{
			get
			{
				return FUsingIPv6;
			}
		}

		///<summary>
		/// Retrieves the local port to which the socket is bound.
		///</summary>
		public int BoundPort
		{
			get
			{
				return FBoundPort;
			}
		}

		///<summary>
		/// Retrieves the local IP address to which the socket is bound.
		///</summary>
		public string BoundAddress
		{
			get
			{
				return FBoundAddress;
			}
		}

		///<summary>
		/// Retrieves .Net Socket if available.
		///</summary>
		public Socket NativeSocket
		{
			get
			{
				return FSocket;
			}
		}

		///<summary>
		/// Specifies the remote host IP address or resolvable name.
		///</summary>
		public string Address
		{
			get
			{
				string Result;
				Result = GetAddress();
				return Result;
			}

			set
			{
				SetAddress(value);
			}
		}

		///<summary>
		/// Specifies the remote host port number.
		///</summary>
		public int Port
		{
			get
			{
				return FPort;
			}

			set
			{
				SetPort(value);
			}
		}

		///<summary>
		/// Specifies local settings for binding to local interface for sockets, opened in listen mode.
		///</summary>
		public TElClientSocketBinding ListenBinding
		{
			get
			{
				return FListenBinding;
			}

			set
			{
				SetListenBinding(value);
			}
		}

		///<summary>
		/// Specifies local settings for binding to local interface for outgoing connections.
		///</summary>
		public TElClientSocketBinding OutgoingLocalBinding
		{
			get
			{
				return FLocalBinding;
			}

			set
			{
				SetLocalBinding(value);
			}
		}

		///<summary>
		/// Specifies the maximum number of bytes allowed to be read from the socket.
		///</summary>
		public int IncomingSpeedLimit
		{
			get
			{
				return FIncomingSpeedLimit;
			}

			set
			{
				FIncomingSpeedLimit = value;
			}
		}

		///<summary>
		/// Specifies the maximum number of bytes allowed to be written to the socket.
		///</summary>
		public int OutgoingSpeedLimit
		{
			get
			{
				return FOutgoingSpeedLimit;
			}

			set
			{
				FOutgoingSpeedLimit = value;
			}
		}

		///<summary>
		/// <para>Specifies SOCKS5 authentication method to use.</para>
		///</summary>
		public int SocksAuthentication
		{
			get
			{
				return FSocksAuthentication;
			}

			set
			{
				FSocksAuthentication = value;
			}
		}

		///<summary>
		/// <para>Specifies the SOCKS5 password to use.</para>
		///</summary>
		public string SocksPassword
		{
			get
			{
				return FSocksPassword;
			}

			set
			{
				FSocksPassword = value;
			}
		}

		///<summary>
		/// <para>Specifies port number of SOCKS server to connect to.</para>
		///</summary>
		public int SocksPort
		{
			get
			{
				return FSocksPort;
			}

			set
			{
				FSocksPort = value;
			}
		}

		///<summary>
		/// <para>Specifies the host name or IP address of SOCKS server to connect to.</para>
		///</summary>
		public string SocksServer
		{
			get
			{
				return FSocksServer;
			}

			set
			{
				FSocksServer = value;
			}
		}

		///<summary>
		/// <para>If set to True, IPv6 addresses are used during SOCKS connection to </para>
		///<para>the proxy server to reach the final destination host.</para>
		///</summary>
		public bool SocksUseIPv6
		{
			get
			{
				return FSocksUseIPv6;
			}

			set
			{
				FSocksUseIPv6 = value;
			}
		}

		///<summary>
		/// <para>Specifies the SOCKS4/SOCKS5 user ID to use.</para>
		///</summary>
		public string SocksUserCode
		{
			get
			{
				return FSocksUserCode;
			}

			set
			{
				FSocksUserCode = value;
			}
		}

		///<summary>
		/// <para>Specifies the SOCKS protocol version to use.</para>
		///</summary>
		public int SocksVersion
		{
			get
			{
				return FSocksVersion;
			}

			set
			{
				FSocksVersion = value;
			}
		}

		///<summary>
		/// <para>If set to True, the SOCKS protocol will be used when connecting to the destination host.</para>
		///</summary>
		public bool UseSocks
		{
			get
			{
				return FUseSocks;
			}

			set
			{
				SetUseSocks(value);
			}
		}

		///<summary>
		/// If true, IPv6 addressing is used.
		///</summary>
		public bool UseIPv6
		{
			get
			{
				return FUseIPv6;
			}

			set
			{
				FUseIPv6 = value;
			}
		}

		///<summary>
		/// <para>If set to True, send data buffering will be enabled.</para>
		///</summary>
		public bool UseNagle
		{
			get
			{
				return FUseNagle;
			}

			// Stores the flag only; IntSetUseNagle also passes the value on to DoSetUseNagle.
			set
			{
				FUseNagle = value;
			}
		}

		///<summary>
		/// <para>If set to True, web-tunneling through an HTTP proxy will be enabled.</para>
		///</summary>
		public bool UseWebTunneling
		{
			get
			{
				return FUseWebTunneling;
			}

			set
			{
				SetUseWebTunneling(value);
			}
		}

		///<summary>
		/// <para>Specifies the host name or IP address to connect to, when using the </para>
		///<para>web-tunneling feature.</para>
		///</summary>
		public string WebTunnelAddress
		{
			get
			{
				string Result;
				Result = GetWebTunnelAddress();
				return Result;
			}

			set
			{
				SetWebTunnelAddress(value);
			}
		}

		///<summary>
		/// <para>Specifies the authentication method to use for web-tunneling.</para>
		///</summary>
		public int WebTunnelAuthentication
		{
			get
			{
				return FWebTunnelAuthentication;
			}

			set
			{
				FWebTunnelAuthentication = value;
			}
		}

		///<summary>
		/// <para>Specifies the password to supply to the HTTP proxy server, when using the web-tunneling.</para>
		///</summary>
		public string WebTunnelPassword
		{
			get
			{
				return FWebTunnelPassword;
			}

			set
			{
				FWebTunnelPassword = value;
			}
		}

		///<summary>
		/// <para>Sets the port that tunneling server listens on.</para>
		///</summary>
		public int WebTunnelPort
		{
			get
			{
				return FWebTunnelPort;
			}

			set
			{
				FWebTunnelPort = value;
			}
		}

		///<summary>
		/// <para>Specifies UserId to supply to HTTP proxy server, when using web-tunneling.</para>
		///</summary>
		public string WebTunnelUserId
		{
			get
			{
				return FWebTunnelUserId;
			}

			set
			{
				FWebTunnelUserId = value;
			}
		}

		///<summary>
		/// <para>Specifies additional request headers to send to the tunneling server, when using web-tunneling.</para>
		///</summary>
		public SBStringList.TElStringList WebTunnelRequestHeaders
		{
			get
			{
				return FWebTunnelRequestHeaders;
			}

			set
			{
				SetWebTunnelRequestHeaders(value);
			}
		}

		///<summary>
		/// <para>Additional response headers received from the tunneling server.</para>
		///</summary>
		public SBStringList.TElStringList WebTunnelResponseHeaders
		{
			get
			{
				return FWebTunnelResponseHeaders;
			}
		}

		///<summary>
		/// <para>Body of the tunneling response.</para>
		///</summary>
		public string WebTunnelResponseBody
		{
			get
			{
				return FWebTunnelResponseBody;
			}
		}

		public TElCustomProxyHeaderInfo ProxyHeaderInfo
		{
			get
			{
				return FProxyHeaderInfo;
			}
		}

		
		/// <summary>
		/// Returns the parameters of the first Proxy-Authenticate header. It drops the header name
		/// and one following character, then everything through the next space (the scheme), and
		/// keeps the rest up to CR. "Proxy-Authenticate: Basic realm=x" yields "realm=x". The
		/// result is empty when the header is absent.
		/// </summary>
		public string GetProxyAuthenticateParams(byte[] Buf)
		{
			string Result;
			string S;
			int Pos;
			int i;
			string span = "";
			S = SBUtils.__Global.StringOfBytes(Buf);
			Pos = SBStrUtils.__Global.StringIndexOf(S, "Proxy-Authenticate:");

			if (Pos >= 0)
			{
				S = SBStrUtils.__Global.StringRemove(S, 0, Pos + 19 + 1);
			
				Pos = SBStrUtils.__Global.StringIndexOf(S, ' ');
				S = SBStrUtils.__Global.StringRemove(S, 0, Pos + 1);
			

				int stop = (S != null ? S.Length : 0) - 1;
				for (i = 0; i <= stop; i++)
				{
					if (S[i] == '\r')
					{
						break;
					}
					span += new string(S[i], 1);
				}
			}

			Result = span;
			return Result;
		}
		

		/// <summary>
		/// Returns -2 when the text contains "Transfer-Encoding: chunked" or "Transfer-Encoding:
		/// Chunked". Otherwise it returns the integer after "Content-Length:", or -1 when that
		/// header is missing or not a number. For "Content-Length: 42\r\n" it drops 16 characters,
		/// cuts at CRLF and yields 42. Only these exact spellings match.
		/// </summary>
		public int GetResponseContentLength(byte[] Buf)
		{
			int Result;
			string S;
			int Pos;
			int Index;
			string span = "";

			S = SBUtils.__Global.StringOfBytes(Buf);
			Pos = SBStrUtils.__Global.StringIndexOf(S, "Transfer-Encoding: chunked");
			if (Pos < 0)
				Pos = SBStrUtils.__Global.StringIndexOf(S, "Transfer-Encoding: Chunked");
			if (Pos >= 0)
			{
				Result = -2;
				return Result;
			}
		
			Pos = SBStrUtils.__Global.StringIndexOf(S, "Content-Length:");
			if (Pos >= 0)
			{
				S = SBStrUtils.__Global.StringRemove(S, 0, Pos + 15 + 1);
			
				Pos = SBStrUtils.__Global.StringIndexOf(S, "\r\n");
				S = SBStrUtils.__Global.StringRemove(S, Pos, (S != null ? S.Length : 0) - Pos + 0);
			
				int stop = (S != null ? S.Length : 0) - 1;
				for (Index = 0; Index <= stop; Index++)
				{
					if (S[Index] == '\r')
					{
						break;
					}
					span += new string(S[Index], 1);
				}
			}
			Result = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(span), -1);
			return Result;
		}
		
		/// <summary>
		/// Splits a reply at its first CRLFCRLF. The bytes after it become WebTunnelResponseBody
		/// and its length, and each header line after the status line is added to
		/// WebTunnelResponseHeaders. Without a CRLFCRLF nothing is recorded. Lines are appended,
		/// not replaced; HTTPConnect clears the list before sending its request.
		/// </summary>
		public void ParseTunnelResponse(byte[] Buf, int Size)
		{
			byte[] ansBuffer = null;
			byte[] body;
			SBUtils.__Global.SetLength(ref ansBuffer, Size);
			SBUtils.__Global.SBMove(Buf, 0, ansBuffer, 0, Size);
			int headerEndLoc = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFCRLFByteArray, ansBuffer, 0);
			if (headerEndLoc < 0)
				return ;
			body = SBStrUtils.__Global.SBCopy(ansBuffer, headerEndLoc + SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray), (ansBuffer != null ? ((System.Array) ansBuffer).Length : 0) - (headerEndLoc + SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFCRLFByteArray)));
			FWebTunnelResponseBody = SBUtils.__Global.StringOfBytes(body);
			FWebTunnelResponseBodyLen = body != null ? body.Length : 0;
			SBUtils.__Global.SetLength(ref ansBuffer, headerEndLoc);
			
			// parse response
			int crlfSize = SBUtils.__Global.ConstLength(SBConstants.__Global.CRLFByteArray);
			// Scanning starts just after the status line's CR. The buffer was cut at the header
			// end, so the last line is the one after which no further CRLF is found.
			int Start = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, ansBuffer, 0) + 1;
			
			do
			{
				int startFrom = Start;
				string Tmp;
				Start = SBStrUtils.__Global.SBPos(SBConstants.__Global.CRLFByteArray, ansBuffer, Start);
				if (Start == -1)
					Tmp = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(ansBuffer, startFrom, headerEndLoc - startFrom));
				else
				{
					Tmp = SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.SBCopy(ansBuffer, startFrom, Start - startFrom));
					Start += crlfSize;
				}
				FWebTunnelResponseHeaders.Add(Tmp);

			} while (Start != -1);
			SBUtils.__Global.ReleaseArray(ref body);
		}

		/// <summary>
		/// Reads and concatenates data until Count bytes are collected, Timeout ms pass (0 means no
		/// limit), or a read fails or returns nothing. Count -1 reads until the data ends with the
		/// final chunk marker "0" CR LF CR LF or the connection closes. Each Receive gets what is
		/// left of the time budget.
		/// </summary>
		public byte[] ReadTunnelResponseData(int Timeout, int Count)
		{
			byte[] Result = default;
			int remainingTime;
			DateTime start;
			int err;
			int size;
			int received = 0;
			int bytesRead;
			byte[] BytesToRead = null;
			SBUtils.__Global.SetLength(ref Result, 0);
			remainingTime = 0;
			size = 0;
			bytesRead = (int) 65536;
			SBUtils.__Global.SetLength(ref BytesToRead, bytesRead);
			try
			{
				while ((remainingTime < Timeout || Timeout == 0) && (Count == -1 || size < Count))
				{
					start = DateTime.Now;
					err = Receive(ref BytesToRead, bytesRead, Timeout == 0 ? 0 : Timeout - remainingTime, ref received);
					if (err == 0 && received > 0)
					{
						size = Result != null ? Result.Length : 0;
						SBUtils.__Global.SetLength(ref Result, size + received);
						SBUtils.__Global.SBMove(BytesToRead, 0, Result, size, received);
					}
					else
						break;
					
					size = Result != null ? Result.Length : 0;
					if (Count == -1 && !(size < 5) && Result[size - 1] == 10 && Result[size - 2] == 13 && Result[size - 3] == 10 && Result[size - 4] == 13 && Result[size - 5] == 48 /* "0" */)
						break;
					remainingTime += (int)Math.Round((DateTime.Now - start).TotalMilliseconds + 0.5);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BytesToRead);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Per-negotiation context for the static SOCKS helpers: the timeout for reads and writes,
		/// the socket they use, an error marker and the list of offered authentication methods.
		/// </summary>
		private struct TSocksSession
		{
			public int Timeout;
			public TElSocket Owner;
			public int Err;
			public int[] AuthMethods;
		}

		/// <summary>
		/// Always throws an EElSocketError that carries Code.
		/// </summary>
		private static void RaiseSocksError(ref TSocksSession a, int Code)
		{
			throw new EElSocketError(Code, "Socks negotiation failed with error %d", Code);
		}

		/// <summary>
		/// Reads exactly Count bytes from the owner, looping over short reads; a session Timeout of
		/// 0 is passed on as -1. A zero-byte read is reported as 10054 and a failed readiness check
		/// as 10060. With ReportErrorOnFailure a failure throws ReportErrorCode, or the read error
		/// when that is 0. Otherwise ErrCode holds the error and the partly filled array is
		/// returned.
		/// </summary>
		private static byte[] SocksReadData(ref TSocksSession a, int Count, ref int ErrCode, bool ReportErrorOnFailure, int ReportErrorCode)
		{
			byte[] Result = default;
			int curTimeout;
			int readCount = 0;
			int readPos;
			byte[] rd = null;
			
			try
			{
				ErrCode = 0;
				if (a.Timeout == 0)
					curTimeout = -1;
				else
					curTimeout = a.Timeout;
				SBUtils.__Global.SetLength(ref Result, Count);
				readPos = 0;
				while (Count > 0)
				{
					if (a.Owner.CanReceive(curTimeout))
					{
						SBUtils.__Global.SetLength(ref rd, Count);
						ErrCode = a.Owner.Receive(ref rd, Count, curTimeout, ref readCount);
						if (ErrCode == 0)
							SBUtils.__Global.SBMove(rd, 0, Result, readPos, readCount);
					}
					else
						ErrCode = 10060; // ETIMEDOUT
					if (ErrCode == 0)
					{
						if (readCount == 0)
						{
							ErrCode = 10054 /* ECONNRESET */;
							break;
						}
						readPos += readCount;
						Count -= readCount;
					}
					else
						break;
				}
				if (ErrCode != 0 && ReportErrorOnFailure)
				{
					if (ReportErrorCode == 0)
						ReportErrorCode = ErrCode;
					RaiseSocksError(ref a, ReportErrorCode);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref rd);
			}
				
			return Result;
		}

		/// <summary>
		/// Reads a zero-terminated string one byte at a time, up to 256 bytes without the
		/// terminator. Reaching 256 sets a.Err to -1 and stops, returning those 256 bytes. On
		/// success the result is trimmed to the bytes read; a read error either throws or leaves
		/// ErrCode set.
		/// </summary>
		private static byte[] SocksReadString(ref TSocksSession a, ref int ErrCode, bool ReportErrorOnFailure, int ReportErrorCode)
		{
			
			byte[] Result = default;
			int p;
			byte[] wChar = null;
			SBUtils.__Global.SetLength(ref wChar, 0);
			SBUtils.__Global.SetLength(ref Result, 256 /* MAX_PWD_LEN */);
			p = 0;
			while (true)
			{
				wChar = SocksReadData(ref a, 1, ref ErrCode, false, 0);
				if (ErrCode == 0)
				{
					if (wChar[0] != 0)
					{
						Result[p] = wChar[0];
						p++;
						if (p >= 256 /* MAX_PWD_LEN */)
						{
							a.Err = -1;
							break;
						}
					}
					else
						// End of string
						break;
				}
				else
					break;
			}
			if (ErrCode == 0)
				SBUtils.__Global.SetLength(ref Result, p);
			else
			if (ReportErrorOnFailure)
			{
				if (ReportErrorCode == 0)
					ReportErrorCode = ErrCode;
				
				RaiseSocksError(ref a, ReportErrorCode);
			}
			SBUtils.__Global.ReleaseArray(ref wChar);
			return Result;
		}

		/// <summary>
		/// Writes all Count bytes from the start of Buffer, looping because Send may take fewer
		/// bytes per call. It returns 0 or the error that stopped it, and throws instead when
		/// ReportErrorOnFailure is set.
		/// </summary>
		private static int SocksWriteData(ref TSocksSession a, byte[] Buffer, int Count, bool ReportErrorOnFailure, int ReportErrorCode)
		{
			int Result;
			int toSend;
			int count = 0;
			int curTimeout;
			int ErrCode = 0;
			
			if (a.Timeout == 0)
				curTimeout = -1;
			else
				curTimeout = a.Timeout;
			toSend = 0;
			while (Count > 0)
			{
				if (a.Owner.CanSend(curTimeout))
					ErrCode = a.Owner.Send(Buffer, toSend, Count, curTimeout, ref count);
				else
					ErrCode = 10060; // ETIMEDOUT

				if (ErrCode != 0)
					break;

				toSend += count;
				Count -= count;
			}
			if (ErrCode != 0 && ReportErrorOnFailure)
			{
				if (ReportErrorCode == 0)
					ReportErrorCode = ErrCode;
				
				RaiseSocksError(ref a, ReportErrorCode);
			}
			Result = ErrCode;
			return Result;
		}

		/// <summary>
		/// Sends an 8-byte SOCKS4 reply whose byte 1 is 0x5A (90, the value SocksConnect treats as
		/// granted) or 0x5B (91). A write failure throws 96264.
		/// </summary>
		private static void SocksSendV4Reply(ref TSocksSession a, bool Success)
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, 8);
			SBUtils.__Global.FillChar(buf, 0, (byte) (buf != null ? ((System.Array) buf).Length : 0), 0);
			if (Success)
				buf[1] = 0x5A;
			else
				buf[1] = 0x5B;
			
			SocksWriteData(ref a, buf, buf != null ? buf.Length : 0, true, 96264);
			SBUtils.__Global.ReleaseArray(ref buf);
		}

		/// <summary>
		/// Sends a 10-byte SOCKS5 reply with version 5, the given reply code and address type 1.
		/// The address and port bytes are not written here. A write failure throws 96264.
		/// </summary>
		private static void SocksSendV5Reply(ref TSocksSession a, byte Code)
		{
			byte[] buf = null;
			SBUtils.__Global.SetLength(ref buf, 10);
			SBUtils.__Global.FillChar(buf, 0, (byte) (buf != null ? ((System.Array) buf).Length : 0), 0);
			buf[0] = 5;
			buf[1] = Code;
			buf[3] = 1;
			
			SocksWriteData(ref a, buf, buf != null ? buf.Length : 0, true, 96264);
			SBUtils.__Global.ReleaseArray(ref buf);
		}

		/// <summary>
		/// Appends V to the session's authentication method list, growing the array by one.
		/// </summary>
		private static void AddSocksAuthMethod(ref TSocksSession a, int V)
		{
			int n = a.AuthMethods != null ? a.AuthMethods.Length : 0;
			SBUtils.__Global.SetLength(ref a.AuthMethods, n + 1);
			a.AuthMethods[n] = V;
		}
		
	}

}
