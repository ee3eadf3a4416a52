/*
 * Receives data for an FTPS client on the control and data channels and prepares each data
 * transfer. ReceiveEnc either reads straight through ReceiveViaProxy or goes through
 * ReceiveEncBuffer, which drains a per-channel byte buffer and polls DataAvailable or
 * DataAvailableD while that buffer is empty. GetDataText and GetDataBinary sit on top of
 * ReceiveEnc for the data channel and optionally pass the bytes through zlib decompression.
 * PrepareTransfer must run before them, because it clears the pending text buffer, sets up the
 * zlib contexts and zeroes the byte counters. GetReply parses control-channel reply codes, and the
 * two PostTransferDelete methods report deletions through DoFileOperation and
 * DoFileOperationResult.
 */
using System;

namespace SBSimpleFTPS
{
	public partial class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		/// <summary>
		/// Returns 0 on success and -1 only when AErrorOccured is set. Received is left unchanged
		/// on error. A timeout or end of data with nothing buffered still returns 0, with Received
		/// set to 0. ARecvBuffer and the two flags are passed by ref, so when ReceiveEnc passes
		/// fields, any change DataAvailable or DataAvailableD makes to those fields shows up in
		/// this loop. Data is never resized here; only its first Received bytes are valid.
		/// </summary>
		protected internal int ReceiveEncBuffer(SBSSLClient.TElSSLClient AClient, ref byte[] ARecvBuffer, ref bool AErrorOccured, ref bool AEODOccured, ref byte[] Data, bool AllowZero, ref int Received)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ARecvBuffer:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", ARecvBuffer, (int)(0), (ARecvBuffer != null) ? (ARecvBuffer.Length) : (0));
			}

			// Leftover bytes from an earlier call are returned at once, without polling.
			if (((ARecvBuffer != null) ? (ARecvBuffer.Length) : (0)) <= 0)
			{
				uint Start = (uint)0;
				uint TicksSpentSoFar = SBUtils.__Global.GetTickCount();
				int MaxTicksToSpend;
				// The control connection is limited by SocketTimeout; any other client is limited
				// by TransferTimeout.
				if (AClient == FClient)
				{
					MaxTicksToSpend = SocketTimeout;
				}
				else
				{
					MaxTicksToSpend = TransferTimeout;
				}
				// Polling stops when bytes arrive, when either flag is set, or when the elapsed
				// ticks reach the limit. A limit of 0 means wait without limit.
				while ((((ARecvBuffer != null) ? (ARecvBuffer.Length) : (0)) <= 0) && (!AErrorOccured && !AEODOccured) && ((MaxTicksToSpend == 0) || (Start < MaxTicksToSpend)))
				{
					if (AClient == FClient)
					{
						DataAvailable(AllowZero);
					}
					else if (AClient == FDataClient)
					{
						DataAvailableD(AllowZero);
					}
					else
					{
						// A client that is neither FClient nor FDataClient is never polled, so the
						// call returns with whatever the buffer holds.
						break;
					}
					// With AllowZero only one poll is made, so an empty result returns immediately
					// instead of waiting for the timeout.
					if (AllowZero && ((ARecvBuffer == null) ? 0 : ARecvBuffer.Length) == 0)
					{
						break;
					}
					// Start holds the ticks elapsed since entry, measured with TickDiff rather
					// than plain subtraction of tick counts.
					Start = SBUtils.__Global.TickDiff(TicksSpentSoFar, SBUtils.__Global.GetTickCount());
				}
			}

			int Result;
			if (!AErrorOccured)
			{
				// If Data can hold everything, the whole buffer is handed over and emptied.
				// Otherwise Data is filled and the rest is kept for the next call. Example: a
				// 10-byte buffer and a 4-byte Data give Received 4, and bytes 4..9 move to 0..5,
				// leaving a 6-byte buffer.
				if (((Data != null) ? (Data.Length) : (0)) >= ((ARecvBuffer != null) ? (ARecvBuffer.Length) : (0)))
				{
					SBUtils.__Global.SBMove(ARecvBuffer, 0, Data, 0, (ARecvBuffer != null) ? (ARecvBuffer.Length) : (0));
					Received = (ARecvBuffer != null) ? (ARecvBuffer.Length) : (0);
					SBUtils.__Global.SetLength(ref ARecvBuffer, 0);
				}
				else
				{
					SBUtils.__Global.SBMove(ARecvBuffer, 0, Data, 0, (Data != null) ? (Data.Length) : (0));
					Received = (Data != null) ? (Data.Length) : (0);
					SBUtils.__Global.SBMove(ARecvBuffer, Received, ARecvBuffer, 0, ((ARecvBuffer != null) ? (ARecvBuffer.Length) : (0)) - Received);
					SBUtils.__Global.SetLength(ref ARecvBuffer, ((ARecvBuffer != null) ? (ARecvBuffer.Length) : (0)) - Received);
				}
				Result = 0;
			}
			else
			{
				Result = -1;
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Result: " + SBStrUtils.__Global.IntToStr(Result));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ErrorOccured: " + SBUtils.__Global.SBBoolToStr(AErrorOccured));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "EODOccured: " + SBUtils.__Global.SBBoolToStr(AEODOccured));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Received: " + SBStrUtils.__Global.IntToStr(Received));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "ARecvBuffer:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", ARecvBuffer, (int)(0), (ARecvBuffer != null) ? (ARecvBuffer.Length) : (0));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", "Data:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEncBuffer", Data, (int)(0), (Data != null) ? (Data.Length) : (0));
			}
			return Result;
		}

		/// <summary>
		/// A zero FState on the control channel, or an unencrypted data channel, uses
		/// ReceiveViaProxy with Data's full length as the limit. Otherwise each channel uses its
		/// own buffer and error flag in ReceiveEncBuffer.
		/// </summary>
		protected internal int ReceiveEnc(bool Control, ref byte[] Data, bool AllowZero, ref int Received)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Control: " + SBUtils.__Global.SBBoolToStr(Control));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "AllowZero: " + SBUtils.__Global.SBBoolToStr(AllowZero));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "State: " + SBStrUtils.__Global.IntToStr(FState));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "EncryptDataChannel: " + SBUtils.__Global.SBBoolToStr(FEncryptDataChannel));
			}

			int Result;
			if ((Control && (FState == 0)) || (!Control && !FEncryptDataChannel))
			{
				Result = ReceiveViaProxy(Control, ref Data, (Data != null) ? (Data.Length) : (0), AllowZero, ref Received);
			}
			else
			{
				// The control channel's end-of-data flag is a local that starts false on every
				// call; only the data channel keeps its end-of-data state in FEODOccuredD.
				bool EODOccured = false;
				if (Control)
				{
					Result = ReceiveEncBuffer(FClient, ref FRecvBufferC, ref FErrorOccuredC, ref EODOccured, ref Data, AllowZero, ref Received);
				}
				else
				{
					Result = ReceiveEncBuffer(FDataClient, ref FRecvBufferD, ref FErrorOccuredD, ref FEODOccuredD, ref Data, AllowZero, ref Received);
				}
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				if (Control)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Result: " + SBStrUtils.__Global.IntToStr(Result));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Received: " + SBStrUtils.__Global.IntToStr(Received));
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", "Data:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "ReceiveEnc", Data, (int)(0), (Data != null) ? (Data.Length) : (0));
				}
			}
			return Result;
		}

		/// <summary>
		/// Creates a remote directory and its missing parents by recursing through
		/// CreateCompletePath on the parent path. One trailing slash is dropped first, so "/a/b/"
		/// is handled as "/a/b". An empty name part ends the call. Unless IgnoreKnownPaths is set,
		/// FCreatedPaths is checked first and updated after each MakeDirectory, which saves
		/// DirectoryExists round trips.
		/// </summary>
		protected internal void InternalCreateCompletePath(string Path, bool IgnoreKnownPaths)
		{
			string CorrectPath;
			if (SBStrUtils.__Global.StringEndsWith(Path, "/"))
			{
				CorrectPath = SBStrUtils.__Global.StringSubstring(Path, (int)(0), ((Path != null) ? (Path.Length) : (0)) - 1);
			}
			else
			{
				CorrectPath = Path;
			}

			if (SBStrUtils.__Global.SBExtractFileName(CorrectPath) == "")
			{
				return;
			}

			if ((!IgnoreKnownPaths && (FCreatedPaths != null)) && (FCreatedPaths.IndexOf(CorrectPath) > 0))
			{
				return;
			}

			// Only paths the server reports as missing are created. Parents are handled before
			// MakeDirectory, so the server never gets a request for a directory whose parent is
			// absent.
			if (!this.DirectoryExists(CorrectPath))
			{
				this.CreateCompletePath(SBStrUtils.__Global.SBExtractFilePath(CorrectPath));
				this.MakeDirectory(CorrectPath);
				if (!IgnoreKnownPaths && (FCreatedPaths != null))
				{
					FCreatedPaths.Add(CorrectPath);
				}
			}
		}

		/// <summary>
		/// Deletes a local file after a transfer through FileSystemAdapter. The DoFileOperation
		/// handler may set Skip to leave the file alone or Cancel to stop, and then no deletion or
		/// result event happens. A failed delete is rethrown if DefaultExceptionHandler asks for it
		/// or OperationErrorHandling is oehRaiseException. Otherwise it is recorded in the ref
		/// error fields, with LastErrCode -1 for exceptions that are not ESecureBlackboxError.
		/// </summary>
		protected internal void PostTransferDeleteLocalFile(SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter, string FileName, ref bool ErrorHappened, ref bool LastOpFailed, ref int LastErrCode, ref string LastErrMsg, ref bool Skip, ref bool Cancel)
		{

			DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, "", FileName, ref Skip, ref Cancel);
			if (Cancel)
			{
				return;
			}

			if (!Skip)
			{
				// This is cleared before each attempt so the result event reflects only this file,
				// while ErrorHappened accumulates across calls.
				LastOpFailed = false;
				try
				{
					FileSystemAdapter.FileDelete(FileName);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}

					if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehRaiseException)
					{
						throw;
					}

					LastOpFailed = true;
					ErrorHappened = true;
					LastErrMsg = E.Message;
					if (E is SBBaseClasses.ESecureBlackboxError)
					{
						LastErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
					}
					else
					{
						LastErrCode = -1;
					}
				}

				// Cancel is cleared before the result event so that only the handler's answer
				// decides whether the caller stops.
				Cancel = false;
				if (LastOpFailed)
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, "", FileName, LastErrCode, LastErrMsg, ref Cancel);
				}
				else
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, "", FileName, ((int)(0)), "", ref Cancel);
				}

				if (Cancel)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Remote counterpart of PostTransferDeleteLocalFile, using RemoveFile. For an exception
		/// that is not an ESecureBlackboxError, LastErrCode keeps whatever value the caller passed
		/// in.
		/// </summary>
		protected internal void PostTransferDeleteRemoteFile(string FileName, ref bool ErrorHappened, ref bool LastOpFailed, ref int LastErrCode, ref string LastErrMsg, ref bool Skip, ref bool Cancel)
		{
			DoFileOperation(TSBFtpFileOperation.ffoDeleteFile, FileName, "", ref Skip, ref Cancel);
			if (Cancel)
			{
				return;
			}

			if (!Skip)
			{
				LastOpFailed = false;
				try
				{
					this.RemoveFile(FileName);
				}
				catch (Exception E)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
					{
						throw;
					}

					if (OperationErrorHandling == SBTypes.TSBOperationErrorHandling.oehRaiseException)
					{
						throw;
					}

					LastOpFailed = true;
					ErrorHappened = true;
					LastErrMsg = E.Message;
					if (E is SBBaseClasses.ESecureBlackboxError)
					{
						LastErrCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
					}
				}

				Cancel = false;
				if (LastOpFailed)
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, FileName, "", LastErrCode, LastErrMsg, ref Cancel);
				}
				else
				{
					DoFileOperationResult(TSBFtpFileOperation.ffoDeleteFile, FileName, "", ((int)(0)), "", ref Cancel);
				}

				if (Cancel)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Always throws EElFTPSError. The code is FLastTLSError, or a fixed default when that is
		/// 0. Certificate validation codes get their own message; all other codes use DefMsg.
		/// </summary>
		protected internal void RaiseTLSDrivenError(string DefMsg)
		{
			int ErrorCode;
			if (FLastTLSError == ((int)(0)))
			{
				ErrorCode = 75782;
			}
			else
			{
				ErrorCode = FLastTLSError;
			}

			if (SBSSLCommon.__Global.IsCertificateValidationError(ErrorCode))
			{
				throw new EElFTPSError(ErrorCode, "TLS certificate validation failed: error %d; the connection will be terminated", ErrorCode);
			}

			throw new EElFTPSError(ErrorCode, DefMsg);
		}

		/// <summary>
		/// Returns the three-digit code of the next control reply. With Wait false, the code makes
		/// at most one ReadFromCtl attempt and returns 0 if the reply is still incomplete. With
		/// Wait true and HowLong &gt; 0, it stops after HowLong ticks. With Wait true and HowLong
		/// &lt;= 0, it loops until ReadReply succeeds. Example: "226 Transfer complete" yields 226.
		/// A reply shorter than 4 characters, or one whose prefix is not a positive number, throws
		/// "Invalid server reply".
		/// </summary>
		protected internal short GetReply(bool Wait, int HowLong)
		{
			string S = null;
			string X;
			bool WaitedOnce = false;
			short Result;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Wait: " + SBUtils.__Global.SBBoolToStr(Wait));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Recursive calling ReadReply and ReadFromCtl");
			}

			// ReadFromCtl is forced whenever no wait is requested, and also when waiting with a
			// positive HowLong. An unbounded wait does not force it.
			bool Force = Wait ? HowLong > 0 : true;
			uint Ticks = SBUtils.__Global.GetTickCount();
			while (!ReadReply(ref S))
			{
				if (!Wait && WaitedOnce)
				{
					Result = (short)(0);
					return Result;
				}
				ReadFromCtl(Force);
				WaitedOnce = true;
				if (Wait && HowLong > 0)
				{
					uint Diff = SBUtils.__Global.TickDiff(Ticks, SBUtils.__Global.GetTickCount());
					int TimeToWait = HowLong;
					if (HowLong < 0 || (Diff > (uint)(TimeToWait)))
					{
						break;
					}
				}
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "GetReply", "Result of ReadReply: " + S);
			}

			// The raw reply is kept even when it fails the checks below, so callers can inspect
			// what the server sent.
			FLastGotString = S;
			if (((S != null) ? (S.Length) : (0)) < 4)
			{
				SBUtils.__Global.ReleaseString(ref S);
				throw new EElFTPSError("Invalid server reply");
			}

			X = SBStrUtils.__Global.StringSubstring(S, 0, (int)(3));
			// StrToIntDef turns a non-numeric prefix into -1, which the check below rejects.
			Result = (short)(SBStrUtils.__Global.StrToIntDef(X, -1));
			SBUtils.__Global.ReleaseString(ref S);
			SBUtils.__Global.ReleaseString(ref X);
			if (Result <= 0)
			{
				throw new EElFTPSError("Invalid server reply");
			}

			return Result;
		}

		/// <summary>
		/// Sets the transfer type and opens the data-channel arrangement. A type of 0 sends TYPE A;
		/// any other value sends TYPE I. Passive mode uses EPSV over IPv6 and PASV otherwise,
		/// storing the parsed host and port in FPasvHost and FPasvPort. Active mode binds a local
		/// data socket and announces it with EPRT or PORT.
		/// </summary>
		protected internal void PrepareTransfer(short ATransferType)
		{
			string HostAddr = "";
			int HostPort = 0;
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "TransferType: " + SBStrUtils.__Global.IntToStr(ATransferType));
			}

			switch (ATransferType)
			{
				case (short)(0):
					try
					{
						SendCmd("TYPE A", __Global.OKAccCodes);
					}
					catch (EElFTPSUnacceptedReplyError E)
					{
						// A rejected TYPE A with reply code 202 is tolerated, so the transfer goes
						// on; any other rejection propagates.
						if (E.ErrorCode != ((int)(202)))
						{
							throw;
						}
					}

					break;
				default:
					SendCmd("TYPE I", __Global.OKAccCodes);
					break;
			}

			if (PassiveMode)
			{
				if (UsingIPv6)
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"EPSV\"");
					}

					SendCmd("EPSV", __Global.EPasvAccCodes);
					ParseEPasvReply(ref HostAddr, ref HostPort);
				}
				else
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"PASV\"");
					}

					SendCmd("PASV", __Global.PasvAccCodes);
					ParsePasvReply(ref HostAddr, ref HostPort);
				}

				FPasvHost = HostAddr;
				FPasvPort = HostPort;
				// With FAdjustPasvAddress, the host from the passive reply is replaced by the
				// control socket's address and only the parsed port is kept.
				if (FAdjustPasvAddress)
				{
					HostAddr = FSocket.Address;
					if (FPasvHost != HostAddr)
					{
						FPasvHost = HostAddr;
					}
				}
			}
			else
			{
				BindData();
				BruteGetAddressAndPortV1(ref HostAddr, ref HostPort);
				if (UsingIPv6)
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"EPRT " + HostAddr + "\"");
					}

					SendCmd("EPRT " + HostAddr, __Global.OKAccCodes);
				}
				else
				{
					if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "Calling SendCmd \"PORT " + HostAddr + "\"");
					}

					SendCmd("PORT " + HostAddr, __Global.OKAccCodes);
				}
			}

			// Discards any text left from an earlier transfer so GetDataText starts empty.
			FZTextBufferLen = (int)(0);
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "ModeZ: " + SBUtils.__Global.SBBoolToStr(FModeZ));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSClient", "SBSimpleFTPS", "TElSimpleFTPSClient", "PrepareTransfer", "ModeZSupported: " + SBUtils.__Global.SBBoolToStr(FModeZSupported));
			}

			// Zlib contexts are set up only when MODE Z is both requested and supported; the
			// readers below throw if the receive context was never initialized.
			if ((FModeZ) && (FModeZSupported))
			{
				SBZlib.__Global.InitializeCompression(ref FZSendContext, FZCompressionLevel);
				SBZlib.__Global.InitializeDecompression(ref FZReceiveContext);
				FZSendContextInitialized = true;
				FZReceiveContextInitialized = true;
			}

			FTotalDataBytesSent = (long)(0);
			FTotalDataBytesReceived = (long)(0);
		}

		/// <summary>
		/// Returns one text line from the data channel in TextBuf, and in s when NeedString is set.
		/// The result is true only when the line ended in CRLF. Example: buffered "ab\r\ncd" gives
		/// TextBuf "ab", keeps "cd" with FZTextBufferLen 2, and returns true. If option bit 8 is
		/// set, buffered bytes without a CRLF are returned as a line and false is returned, with a
		/// trailing lone CR kept back for the next call. At end of data, any remaining bytes are
		/// returned as a last line with result false.
		/// </summary>
		protected internal bool GetDataText(ref string s, ref byte[] TextBuf, bool NeedString)
		{
			int Result;
			byte[] DataBuf = null;
			int p = (int)(0);
			bool CRLFDelivered;
			bool TerminateByNC;
			int Q;
			int EndPos;
			int TermLen;
			int StrLen;
			int MaxTicksToSpend;
			try
			{
				SBUtils.__Global.SetLength(ref DataBuf, 0);
				SBUtils.__Global.SetLength(ref TextBuf, 0);
				SBUtils.__Global.SetLength(ref s, 0);
				// Only FZTextBufferLen bytes of FZTextBuffer are valid; the array may be longer.
				TerminateByNC = (((int)(8) & FOptions) == 8);
				CRLFDelivered = false;
				for (; ; )
				{
					Q = FindBytePair(FZTextBuffer, FZTextBufferLen, 13, 10);
					EndPos = FZTextBufferLen;
					if ((Q != -1) || (TerminateByNC && (EndPos > 0)))
					{
						if (Q != -1)
						{
							p = Q;
							TermLen = 2;
						}
						else
						{
							// A final CR may be the first half of a CRLF still in flight, so it
							// stays in the buffer. Example: "cd\r" yields "cd" and keeps "\r".
							if (FZTextBuffer[EndPos - 1] != ((int)(13)))
							{
								p = EndPos;
							}
							else
							{
								p = EndPos - 1;
							}

							TermLen = 0;
						}

						TextBuf = ExtractBytes(FZTextBuffer, p);
						if (NeedString)
						{
							s = ConvertFromRemoteEncoding(TextBuf);
						}
						else
						{
							s = "";
						}

						// The line and its terminator are removed by shifting the tail to the
						// front. Example: EndPos 6, p 2, TermLen 2 moves 2 bytes and sets the
						// length to 2.
						if (((EndPos - p) - TermLen) > 0)
						{
							SBUtils.__Global.SBMove(FZTextBuffer, p + TermLen, FZTextBuffer, (int)(0), ((EndPos - p) - TermLen));
							FZTextBufferLen = (EndPos - p) - TermLen;
						}
						else
						{
							FZTextBufferLen = 0;
						}

						if (Q != -1)
						{
							CRLFDelivered = true;
						}

						if ((Q == -1) && TerminateByNC && (p > 0))
						{
							CRLFDelivered = false;
							break;
						}

						// An empty line ending in CRLF still ends the call, because CRLFDelivered
						// is set. A buffer holding only "\r" under bit 8 gives p 0 and goes on to
						// read more.
						if (CRLFDelivered || (p > 0))
						{
							break;
						}
					}

					// A TransferTimeout of 0 is passed to CanReceive as -1.
					if (TransferTimeout == 0)
					{
						MaxTicksToSpend = -1;
					}
					else
					{
						MaxTicksToSpend = TransferTimeout;
					}

					// Bytes already held in FRecvBufferD are used without waiting on the socket.
					// Only an empty buffer combined with a socket that cannot receive in time ends
					// the loop.
					if ((((FRecvBufferD == null) ? 0 : FRecvBufferD.Length) == 0) && !FDataSocket.CanReceive(MaxTicksToSpend))
					{
						break;
					}

					SBUtils.__Global.SetLength(ref DataBuf, FFTPTextBufferSize);
					// p is reused here as the received byte count and is no longer a line
					// position.
					Result = ReceiveEnc(false, ref DataBuf, false, ref p);
					if (Result != 0)
					{
						throw new EElFTPSError(Result, "Data channel transfer error %d", Result);
					}

					if (p < 1)
					{
						break;
					}

					// With MODE Z, the received bytes go through DecompressEx with
					// ZlibOutputFuncText as the output callback. Otherwise they are appended to
					// FZTextBuffer, which grows when needed.
					if ((FModeZ) && (FModeZSupported))
					{
						if ((!FZReceiveContextInitialized))
						{
							throw new EElFTPSError("Uninitialized ZLib context");
						}

						SBZlib.__Global.DecompressEx(ref FZReceiveContext, DataBuf, (uint)(p), ZlibOutputFuncText, null);
					}
					else
					{
						StrLen = FZTextBufferLen;
						if (((FZTextBuffer != null) ? (FZTextBuffer.Length) : (0)) < (StrLen + p))
						{
							SBUtils.__Global.SetLength(ref FZTextBuffer, StrLen + p);
						}

						SBUtils.__Global.SBMove(DataBuf, (int)(0), FZTextBuffer, StrLen, p);
						FZTextBufferLen = StrLen + p;
					}

					// Reading stops with an error once the buffer exceeds 100 MiB (104,857,600
					// bytes) without yielding a line.
					if (((FZTextBuffer != null) ? (FZTextBuffer.Length) : (0)) > 100 * 1024 * 1024)
					{
						throw new EElFTPSError("The size of internal buffer has been exceeded");
					}
				}

				// Runs only if the loop ended without producing a line, so a final fragment
				// without CRLF is not lost.
				if (!CRLFDelivered && ((TextBuf == null) ? (int)(0) : TextBuf.Length) == 0 && FZTextBufferLen > 0)
				{
					TextBuf = ExtractBytes(FZTextBuffer, FZTextBufferLen);
					if (NeedString)
					{
						s = ConvertFromRemoteEncoding(TextBuf);
					}
					else
					{
						s = "";
					}

					FZTextBufferLen = (int)(0);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DataBuf);
			}

			return CRLFDelivered;
		}

		/// <summary>
		/// Reads one chunk of at most Max received bytes into Data. It returns false when nothing
		/// arrived and throws on a channel error. Without MODE Z, Data is trimmed to the received
		/// count. With MODE Z, Data is replaced by the contents of FZlibSpool after DecompressEx,
		/// so its length can differ from Max or from the bytes received.
		/// </summary>
		protected internal bool GetDataBinary(int Max, ref byte[] Data)
		{
			bool Result;
			int p = (int)(0);
			SBUtils.__Global.SetLength(ref Data, 0);
			SBUtils.__Global.SetLength(ref Data, Max);
			int lockres = ReceiveEnc(false, ref Data, false, ref p);

			if (lockres != ((int)(0)))
			{
				throw new EElFTPSError(lockres, "Data channel transfer error %d", lockres);
			}

			if (p == 0)
			{
				Result = false;
				return Result;
			}

			if ((FModeZ) && (FModeZSupported))
			{
				if ((!FZReceiveContextInitialized))
				{
					throw new EElFTPSError("Uninitialized ZLib context");
				}

				// FZlibSpool is emptied before decompression, so the copy below holds only output
				// produced from this chunk.
				SBUtils.__Global.SetLength(ref FZlibSpool, 0);
				SBZlib.__Global.DecompressEx(ref FZReceiveContext, Data, (uint)(p), ZlibOutputFunc, null);
				SBUtils.__Global.SetLength(ref Data, (FZlibSpool != null) ? (FZlibSpool.Length) : (0));
				SBUtils.__Global.SBMove(FZlibSpool, 0, Data, 0, (Data != null) ? (Data.Length) : (0));
			}
			else
			{
				SBUtils.__Global.SetLength(ref Data, p);
			}

			Result = true;
			return Result;
		}
	}
}
