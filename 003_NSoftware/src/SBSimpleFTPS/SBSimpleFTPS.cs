/*
 * Downloads a file range over several FTPS connections at once and writes the pieces into one
 * output stream. The transfer manager measures the range, asking the server with SIZE when no end
 * is given and the command is enabled. It falls back to a single receive for small or unsized
 * ranges, and otherwise splits the range into equal chunks. The owner client downloads the first
 * chunk itself, while every other chunk runs on its own client copy in a suspended thread that is
 * then resumed. Each chunk writes through a window stream from a shared access object, which grows
 * the output stream once and serializes all seeks and writes under one lock. Failed chunks are
 * retried on the owner's connection until every chunk has succeeded.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBUtils;
using SBSharedResource;
using SBTypes;
using SBStrUtils;
using SBSocket;
using SBThreading;
using SBLists;
using static SBUtils.__Global;
using static SBThreading.__Global;
using static SBBaseClasses.__Global;

namespace SBSimpleFTPS
{
	
		/// <summary>
		/// Coordinates one multi-connection download. Fields hold the requested range, the target
		/// stream and the chunk list, which FChunksCS guards because worker progress and the retry
		/// loop reach it from different threads.
		/// </summary>
		public class TElFTPSTransferManager : TSBDisposableBase
		{
			internal TElSimpleFTPSClient FOwner;
			internal string FFilename;
			internal string FDir;
			internal System.IO.Stream FStream;
			/// <summary>
			/// FStartPos and FEndPos are the range as requested; Execute treats an FEndPos below 1,
			/// or below the start, as "up to the end of the file".
			/// </summary>
			internal long FStartPos;
			internal long FEndPos;
			internal ArrayList FChunks;
			internal TElSharedResource FChunksCS;
			internal int FConcurrentConnections;
			/// <summary>
			/// Bytes of chunks finished on the owner's connection; GetProgress adds the live worker
			/// counts to it.
			/// </summary>
			internal long FProgressDone;
			
			/// <summary>
			/// The chunk is built under the write lock; a worker made with CreateCopy true gets its
			/// own client and a suspended thread, and does not start until Run is called.
			/// </summary>
			internal void AddChunk(long StartPos, long EndPos, TElSimpleFTPSClient Cli,
				bool CreateCopy, TElMultipartStreamAccess StreamAccess)
			{
				this.FChunksCS.WaitToWrite();
				try {
					var chunk = new TElFTPSTransferChunk(this.FFilename, this.FDir, StartPos, 
						EndPos, Cli, CreateCopy, StreamAccess);
					this.FChunks.Add(chunk);
					chunk = null;
				}
				finally { 
					this.FChunksCS.Done(); 
				}
			}
			
			/// <summary>
			/// Active chunks are stopped before this method takes the lock, because disposing a
			/// chunk whose thread still writes to its part would free the stream under it; then
			/// every chunk is disposed, releasing its stream part and any client it owns.
			/// </summary>
			internal void ClearChunks()
			{
				int I;
				
				this.TerminateActiveChunks();
				this.FChunksCS.WaitToWrite();
				try {
					for (I = 0; I <= this.FChunks.Count - 1; I++) {
						((TElFTPSTransferChunk)(this.FChunks[I])).Dispose();
					}
					this.FChunks.Clear();
				} finally {
					this.FChunksCS.Done(); 
				}
			}
			
			/// <summary>
			/// Stopping works through FTerminate: the chunk's progress handler hands it back as the
			/// client's Cancel flag, the receive ends, and the thread's finish handler moves the
			/// state to succeeded or failed, which ends the Sleep(20) poll. Chunks are stopped one
			/// after another while the list lock is held.
			/// </summary>
			internal void TerminateActiveChunks()
			{
				int I;
				
				this.FChunksCS.WaitToWrite();
				try
				{
					for (I = 0; I <= this.FChunks.Count - 1; I++)
					{
						if (((TElFTPSTransferChunk)(this.FChunks[I])).FState ==
							TSBFTPSTransferChunkState.tcsActive)
						{
							try
							{
								((TElFTPSTransferChunk)(this.FChunks[I])).FTerminate = true;
								while (((TElFTPSTransferChunk)(this.FChunks[I])).FState ==
									TSBFTPSTransferChunkState.tcsActive)
								{
									Sleep(20);
								}
							}
							catch (Exception E)
							{
								// The error goes to the shared default handler and is rethrown
								// only when the handler returns true; otherwise the loop moves on
								// to the next chunk.
								if (DefaultExceptionHandler(E, this.InternalObjectID))
								{
									throw;
								}
							}
						}
					}
				}
				finally
				{
					this.FChunksCS.Done();
				}
			}
			
			/// <summary>
			/// Current starts from FProgressDone and Total from zero, then each listed chunk adds
			/// its total and, unless it failed, its current count. Both are read under that chunk's
			/// progress lock, so a worker's update pair is never seen half-written. Example:
			/// FProgressDone 0 and two chunks of 500 bytes at 200 and 500 give Current 700 and
			/// Total 1000.
			/// </summary>
			internal void GetProgress(ref long Current, ref long Total)
			{
				int I;
				TElFTPSTransferChunk chunk;
				
				Current = this.FProgressDone;
				Total = 0;
				this.FChunksCS.WaitToWrite(); 
				try {
					for (I = 0; I <= this.FChunks.Count - 1; I++) {
						chunk = (TElFTPSTransferChunk)(this.FChunks[I]);
						chunk.FProgressCS.WaitToRead(); 
						try {
							Total = Total + chunk.FTotal;
							if (chunk.FState != TSBFTPSTransferChunkState.tcsFailed)
							{
								Current = Current + chunk.FCurrent;
							}
						}
						finally {
							chunk.FProgressCS.Done();
							chunk = null;
						}
					}
				}
				finally {
					this.FChunksCS.Done(); 
				}
			}
			
			/// <summary>
			/// The connection count is copied from the owner here, so later changes on the owner do
			/// not affect this manager.
			/// </summary>
			public TElFTPSTransferManager(TElSimpleFTPSClient Owner, string Filename, 
				string Dir, System.IO.Stream Stream, long StartPos, long EndPos)
			{
				this.FFilename = Filename;
				this.FDir = Dir;
				this.FStream = Stream;
				this.FStartPos = StartPos;
				this.FEndPos = EndPos;
				this.FOwner = Owner;
				this.FConcurrentConnections = this.FOwner.FConcurrentConnections;
				this.FChunks = new ArrayList();
				this.FChunksCS = new TElSharedResource();
				this.FProgressDone = 0;
			}
			
			/// <summary>
			/// ClearChunks must run before the list and its lock are freed, since it takes the lock
			/// and disposes every chunk in the list.
			/// </summary>
			public override void Destroy()
			{
				this.ClearChunks();
				System.Object tempObj = this.FChunks;
				FreeAndNil(ref tempObj); 
				this.FChunks = ((ArrayList)tempObj);
				tempObj = this.FChunksCS;
				FreeAndNil(ref tempObj);
				this.FChunksCS = (TElSharedResource)tempObj;
				base.Destroy();
			}
			
			/// <summary>
			/// Runs the whole download synchronously on the calling thread and returns once every
			/// chunk has succeeded, or throws.
			/// </summary>
			public void Execute()
			{
				long Size;
				long StartPos;
				int I;
				int Result;
				string S;
				TElMultipartStreamAccess StreamAccess;
				TElFTPSTransferChunk currChunk = null;
				long chunkStartPos, chunkEndPos, chunkSize, endPos;
				bool CompletedTransfers;
				uint lastProgressTick;
				bool Cancel;
				
				Size = 0;
				// A zero or negative requested start counts as 0. Further down, this local is
				// reused to hold the number of bytes to transfer, not a position.
				if (this.FStartPos > 0)
				{
					StartPos = this.FStartPos;
				}
				else
				{
					StartPos = 0;
				}
				endPos = FEndPos;
				
				// Without a usable end, the server's SIZE reply sets it. Example: start 100 and a
				// reply of 1000 give a length of 900 and an end of 1000. Without a 213 reply the
				// size stays 0 and the length is marked -1.
				if ((this.FEndPos < 1) || (this.FEndPos < StartPos))
				{
					if (this.FOwner.FExtSIZESupported && this.FOwner.FUseSIZECmd)
					{
						Result = this.FOwner.SendCmd(("SIZE " + this.FOwner.QuoteParams(this.FFilename)), __Global.SizeAccCodes);
						if (Result == 213)
						{
							// The reply text is cut after its first four characters and before its
							// last two; text that does not parse as a number leaves Size at 0.
							S = SBStrUtils.__Global.StringSubstring(this.FOwner.FLastGotString, 4, 
								(this.FOwner.FLastGotString != null ? this.FOwner.FLastGotString.Length : 0) - 4 - 2);
							Size = SBStrUtils.__Global.StrToInt64Def(S, 0);
						}
					}
					if (Size == 0)
					{
						StartPos = -1;
					}
					else
					{
						StartPos = Size - StartPos;
						endPos = Size;
					}
				}
				else
				{
					// With an explicit end the length is end minus the clamped start; for example,
					// 200 to 1200 gives 1000.
					StartPos = this.FEndPos - StartPos;
					endPos = this.FEndPos;
				}
				// A single plain receive is used in four cases: the length is unknown, it is below
				// the owner's minimum for splitting, fewer than two connections are set, or the
				// transfer type value is 0. The flag keeps the owner from splitting this receive
				// again and is reset even if the receive throws.
				if ((StartPos == -1) ||
					(StartPos < this.FOwner.FMinSizeForConcurrentDownload) ||
					(this.FConcurrentConnections < 2) || (this.FOwner.FTransferType == 0))
				{
					this.FOwner.FForceSingleConnection = true;
					try
					{
						this.FOwner.Receive(this.FFilename, this.FStream, this.FStartPos, this.FEndPos);
					}
					finally
					{
						this.FOwner.FForceSingleConnection = false;
					}
				}
				else
				{
					// The access object grows the output stream by the range length past its
					// current end. Example: with a 50-byte stream and a range starting at 1000,
					// FOrigSize becomes 50 - 1000 = -950. A part starting at 1000 then writes from
					// stream offset 50, right after the existing data.
					StreamAccess = new TElMultipartStreamAccess(FStream, StartPos);
					// Part windows use range starts relative to the first range.
					StreamAccess.FOrigSize = StreamAccess.FOrigSize - this.FStartPos;
					// The adjustment must come before any chunk is created, because each part
					// copies FOrigSize as its base offset when it is acquired.
					try
					{
						// The range is split into equal chunks, with the remainder going to the
						// last one. A length of 10 over 3 connections gives a chunk size of 3 and
						// relative ranges 0-3, 3-6 and 6-10.
						chunkSize = StartPos / this.FConcurrentConnections;
						chunkStartPos = this.FStartPos;
						for (I = 0; I <= this.FConcurrentConnections - 1; I++)
						{
							chunkEndPos = chunkStartPos + chunkSize;
							
							if (chunkEndPos > endPos)
							{
								chunkEndPos = endPos;
							}
							if ((I == this.FConcurrentConnections - 1) && (chunkEndPos < endPos))
							{
								chunkEndPos = endPos;
							}
							
							// The first chunk shares the owner's client and gets no thread. It is
							// kept out of the list so the start loop does not run it, and it is
							// added to the list only if its download fails.
							if (I == 0)
							{
								currChunk = new TElFTPSTransferChunk(this.FFilename, this.FDir, 
									chunkStartPos, chunkEndPos, this.FOwner, false, StreamAccess);
							}
							else {
								this.AddChunk(chunkStartPos, chunkEndPos, this.FOwner, true, StreamAccess);
							}
							chunkStartPos = chunkEndPos;
						}
						// Workers start before the owner begins its own chunk, so all connections
						// transfer at the same time.
						this.FChunksCS.WaitToRead(); 
						try {
							for (I = 0; I <= this.FChunks.Count - 1; I++) {
								((TElFTPSTransferChunk)(this.FChunks[I])).Run();
							}
						}
						finally {
							this.FChunksCS.Done();
						}
						// Result 0 means the owner's chunk succeeded and can be freed at once. 2
						// means it failed and was handed to the list, which then owns and disposes
						// it.
						Result = 0;
						try
						{
							CompletedTransfers = true;
							this.FOwner.FForceSingleConnection = true;
							try {
								try {
									this.FOwner.Receive(this.FFilename, currChunk.FStream,
										currChunk.FStartPos, currChunk.FEndPos);
								} catch (Exception) {
									Result = 2;
									CompletedTransfers = false;
									currChunk.FState = TSBFTPSTransferChunkState.tcsFailed;
									this.FChunksCS.WaitToWrite(); 
									try {
										this.FChunks.Add(currChunk);
									}
									finally {
										this.FChunksCS.Done();
									}
								}
							} finally {
								this.FOwner.FForceSingleConnection = false;
							}
							this.FProgressDone = currChunk.FEndPos - currChunk.FStartPos;
						}
						finally
						{
							if (Result == 0)
							{
								System.Object tempObj = currChunk;
								FreeAndNil(ref tempObj);
								currChunk = (TElFTPSTransferChunk)tempObj;
							}
						}
						// The loop polls the list until every chunk has succeeded. Each pass holds
						// the write lock, while workers keep running and set their own state
						// fields without taking it.
						lastProgressTick = GetTickCount();
						while (true)
						{
							this.FChunksCS.WaitToWrite();
							try
							{
								CompletedTransfers = true;
								for (I = 0; I <= this.FChunks.Count - 1; I++)
								{
									// A failed chunk, from the owner's first attempt or from a
									// worker thread, is downloaded again on the owner's
									// connection. Its window is rewound to 0, so the data is
									// rewritten from the start.
									if (((TElFTPSTransferChunk)(this.FChunks[I])).FState ==
										TSBFTPSTransferChunkState.tcsFailed)
									{
										try
										{
											this.FOwner.FForceSingleConnection = true;
											try
											{
												((TElFTPSTransferChunk)(this.FChunks[I])).FStream.Position = 0;
												this.FOwner.Receive(this.FFilename,
													((TElFTPSTransferChunk)(this.FChunks[I])).FStream,
													((TElFTPSTransferChunk)(this.FChunks[I])).FStartPos,
													((TElFTPSTransferChunk)(this.FChunks[I])).FEndPos);
												((TElFTPSTransferChunk)(this.FChunks[I])).FState =
													TSBFTPSTransferChunkState.tcsSucceeded;
												this.FProgressDone = this.FProgressDone +
													(((TElFTPSTransferChunk)(this.FChunks[I])).FEndPos - 
														((TElFTPSTransferChunk)(this.FChunks[I])).FStartPos);
												lastProgressTick = GetTickCount();
											}
											catch (Exception)
											{
												// A failure while the control connection is still up
												// leaves the chunk failed, to be tried again on the
												// next pass. A lost connection is rethrown to the
												// handler below.
												if (this.FOwner.Socket.State !=
													TSBSocketState.ssConnected)
												{
													throw;
												}
												else
												{
													CompletedTransfers = false;
												}
											}
											finally
											{
												this.FOwner.FForceSingleConnection = false;
											}
										}
										catch (Exception E)
										{
											// When the handler does not ask for a rethrow, running
											// workers are stopped first and the error is rethrown
											// anyway. Either way, the error leaves Execute after
											// the finally block below has run.
											if (DefaultExceptionHandler(E, this.InternalObjectID))
											{
												throw;
											}
											else
											{
												this.TerminateActiveChunks();
												throw;
											}
										}
									}
									else if (((TElFTPSTransferChunk)(this.FChunks[I])).FState !=
										TSBFTPSTransferChunkState.tcsSucceeded)
									{
										CompletedTransfers = false;
									}
								}
								if (CompletedTransfers)
								{
									break;
								}
							}
							finally
							{
								this.FChunksCS.Done();
							}
							// Progress is reported with a total of 0, and the returned Cancel
							// value is not read. lastProgressTick changes only when a retry
							// succeeds, so once more than 1000 ticks have passed, progress is
							// reported on every pass.
							if (TickDiff(lastProgressTick, GetTickCount()) > 1000)
							{
								Cancel = false;
								this.FOwner.DoProgress(this.FProgressDone, 0, ref Cancel);
							}
							// Sleep(0) lets other threads run between passes of the loop.
							Sleep(0);
						}
					}
					finally
					{
						// Cleanup runs on success and on error. Workers are stopped, every listed
						// chunk is disposed (releasing its part and client copy), and the access
						// object frees any parts still held. The grown output stream is left in
						// place.
						this.TerminateActiveChunks();
						this.ClearChunks();
						System.Object tempObj = StreamAccess;
						FreeAndNil(ref tempObj);
						StreamAccess = (TElMultipartStreamAccess)tempObj;
					}
				}
			}
		}
		
		/// <summary>
		/// Exception type whose constructors only pass their arguments on to the base error class:
		/// message text, error codes and format parameters.
		/// </summary>
		public class EElFTPInternalMultipleFileOperationCancellationException : ESecureBlackboxError
		{
			public EElFTPInternalMultipleFileOperationCancellationException (string AMessage) : 
				base(AMessage)
			{}
			
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessage) : 
				base(AErrorCode, AMessage)
			{}
			
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessage) : 
				base(AErrorCode, ASupplErrorCode, AMessage)
			{}
			
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessage, Exception InnerException) : 
				base(AErrorCode, AMessage, InnerException)
			{}
			
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessage, bool AInsertErrorCodeToMessage) : 
				base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, string Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, int Param1) : 
				base(AErrorCode, AMessageFormat, Param1)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, string Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, string Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, int Param1, int Param2, int Param3) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
				base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessageFormat, string Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessageFormat, int Param1) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}
			public EElFTPInternalMultipleFileOperationCancellationException (int AErrorCode,
				int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
				base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
			{}
		}
		
		/// <summary>
		/// Shares one output stream among several window streams. The constructor extends the
		/// stream once, and FAcquiredParts tracks every window handed out. FCS is the lock each
		/// window takes around its seek plus read or write, since those two calls on the shared
		/// stream must not interleave between threads.
		/// </summary>
		public class TElMultipartStreamAccess : TSBDisposableBase
		{
			internal ArrayList FAcquiredParts;
			internal TElSharedResource FCS;
			internal System.IO.Stream FBaseStream;
			internal long FSize;
			/// <summary>
			/// Stream length before growth; it becomes the base offset for windows made afterwards,
			/// and callers may shift it, as Execute does.
			/// </summary>
			internal long FOrigSize;
			
			/// <summary>
			/// Each tracked window is removed from its slot and freed, then the list is emptied.
			/// </summary>
			internal void ReleaseAllParts()
			{
				int I;
				System.IO.Stream Stream;
				
				this.FCS.WaitToWrite();
				try {
					for (I = 0; I <= this.FAcquiredParts.Count - 1; I++) {
						Stream = (System.IO.Stream)(this.FAcquiredParts[I]);
						this.FAcquiredParts[I] = null;
						System.Object tempObj = Stream;
						FreeAndNil(ref tempObj);
						Stream = (System.IO.Stream)tempObj;
					}
					this.FAcquiredParts.Clear();
				}
				finally { 
					this.FCS.Done();
				}
			}
			
			/// <summary>
			/// Example: a 50-byte stream with Size 900 is set to 950 bytes, with FOrigSize 50.
			/// </summary>
			public TElMultipartStreamAccess(System.IO.Stream Stream, long Size)
			{
				this.FAcquiredParts = new ArrayList();
				this.FCS = new TElSharedResource();
				this.FBaseStream = Stream;
				this.FSize = Size;
				this.FOrigSize = this.FBaseStream.Length;
				this.FBaseStream.SetLength(this.FOrigSize + Size);
			}
			
			/// <summary>
			/// Windows are freed before the lock they use. The base stream is only detached, not
			/// closed, so it stays usable by whoever passed it in.
			/// </summary>
			public override void Destroy()
			{
				this.ReleaseAllParts();
				System.Object tempObj = this.FAcquiredParts;
				FreeAndNil(ref tempObj);
				this.FAcquiredParts = ((ArrayList)tempObj);
				tempObj = this.FCS;
				FreeAndNil(ref tempObj);
				this.FCS = (TElSharedResource)tempObj;
				this.FBaseStream = null;
				base.Destroy();
			}
			
			/// <summary>
			/// The window takes FOrigSize as it stands at this call as its base offset.
			/// </summary>
			public System.IO.Stream AcquirePart(long StartPos, long Size)
			{
				System.IO.Stream Result;
				
				this.FCS.WaitToWrite();
				try {
					Result = new TElMultipartStreamPart(this, this.FBaseStream, 
						this.FOrigSize, StartPos, Size);
					this.FAcquiredParts.Add(Result);
				} finally {
					this.FCS.Done();
				}
				return Result;
			}
			
			/// <summary>
			/// Streams not acquired here are left untouched, so releasing the same window a second
			/// time does nothing.
			/// </summary>
			public void ReleasePart(System.IO.Stream Stream)
			{
				int Index;
				
				this.FCS.WaitToWrite();
				try {
					Index = this.FAcquiredParts.IndexOf(Stream);
					if (Index >= 0) {
						this.FAcquiredParts.RemoveAt(Index);
						System.Object tempObj = Stream;
						FreeAndNil(ref tempObj);
						Stream = (System.IO.Stream)tempObj;
					}
				} finally {
					this.FCS.Done(); 
				}
			}
		}
		
		/// <summary>
		/// One piece of a split download. A worker chunk owns a client copy and a suspended thread,
		/// while the owner's own chunk reuses the owner client and has no thread. FState goes to
		/// active in Run, and to succeeded or failed when the thread finishes or the manager
		/// retries it.
		/// </summary>
		public class TElFTPSTransferChunk : TSBDisposableBase
		{
			internal long FStartPos;
			internal long FEndPos;
			internal TElSimpleFTPSClient FClient;
			internal bool FDisposeClient;
			internal TElThread FThread;
			internal string FFilename;
			internal string FDir;
			internal TSBFTPSTransferChunkState FState;
			internal System.IO.Stream FStream;
			internal TElMultipartStreamAccess FStreamAccess;
			/// <summary>
			/// FTotal and FCurrent are written by the worker's progress callback and read by
			/// GetProgress, both under FProgressCS.
			/// </summary>
			internal long FTotal;
			internal long FCurrent;
			internal TElSharedResource FProgressCS;
			internal TElSimpleFTPSClient FOwner;
			internal bool FTerminate;
			
			/// <summary>
			/// Runs on the worker thread once it finishes; the owner is told that the client copy
			/// is done.
			/// </summary>
			internal void HandleThreadTerminate(System.Object Sender)
			{
				if (((TElFTPSTransferThread)(Sender)).FSucceeded)
				{
					this.FState = TSBFTPSTransferChunkState.tcsSucceeded;
				}
				else {
					this.FState = TSBFTPSTransferChunkState.tcsFailed;
				}
				this.FOwner.DoInnerClientDestroyed(this.FClient); 
			}
			
			/// <summary>
			/// Setting Cancel from FTerminate is how the manager stops a running transfer: the flag
			/// is handed back to the client on every progress report.
			/// </summary>
			internal void HandleProgressInternal(System.Object Sender,
				long Total, long Current, ref bool Cancel)
			{
				this.FProgressCS.WaitToWrite();
				try {
					this.FTotal = Total;
					this.FCurrent = Current;
				} finally {
					this.FProgressCS.Done();
				}
				Cancel = this.FTerminate;
			}
			
			public TElFTPSTransferChunk(string Filename, string Dir, long StartPos, long EndPos,
				TElSimpleFTPSClient Client, bool CreateCopy, TElMultipartStreamAccess StreamAccess)
			{
				this.FFilename = Filename;
				this.FDir = Dir;
				this.FStartPos = StartPos;
				this.FEndPos = EndPos;
				this.FStreamAccess = StreamAccess;
				// The window length is end minus start; for example, 3000 to 4500 gives a
				// 1500-byte window.
				this.FStream = StreamAccess.AcquirePart(StartPos, EndPos - StartPos);
				this.FProgressCS = new TElSharedResource();
				if (CreateCopy)
				{
					// The copy gets the owner's settings and callback handlers plus this chunk's
					// progress handler. Forcing a single connection keeps the copy from splitting
					// its range again. The thread is created suspended and frees itself when it
					// ends.
					this.FClient = new TElSimpleFTPSClient();
					this.FDisposeClient = true;
					this.FClient.Assign(Client);
					this.FClient.FOnCertificateValidate = Client.FOnCertificateValidate;
					this.FClient.FOnCertificateNeededEx = Client.FOnCertificateNeededEx;
					this.FClient.FOnSSLError = Client.FOnSSLError;
					this.FClient.FOnKeyNeeded = Client.FOnKeyNeeded;
					this.FClient.FOnControlSend = Client.FOnControlSend;
					this.FClient.FOnControlReceive = Client.FOnControlReceive;
					this.FClient.OnProgressInternal += HandleProgressInternal;
					Client.DoInnerClientCreated(this.FClient);
					this.FClient.FForceSingleConnection = true;
					this.FThread = new TElFTPSTransferThread(this);
					((TElFTPSTransferThread)this.FThread).OnFinish += HandleThreadTerminate;
					this.FThread.FreeOnTerminate = true;
				}
				else {
					this.FClient = Client;
					this.FDisposeClient = false;
				}
				this.FOwner = Client;
				this.FCurrent = 0;
				// Max keeps the total at 0 for an empty or reversed range.
				this.FTotal = Max(this.FEndPos - this.FStartPos, 0);
				this.FTerminate = false;
				this.FState = TSBFTPSTransferChunkState.tcsPrepared;
			}
			
			/// <summary>
			/// The client is freed only if this chunk created it; the owner's shared client is left
			/// alone.
			/// </summary>
			public override void Destroy()
			{
				System.Object tempObj;
				if (this.FDisposeClient) {
					tempObj = this.FClient;
					FreeAndNil(ref tempObj);
					this.FClient = (TElSimpleFTPSClient)tempObj;
				}
				this.FStreamAccess.ReleasePart(this.FStream);
				tempObj = this.FProgressCS;
				FreeAndNil(ref tempObj);
				this.FProgressCS = (TElSharedResource)tempObj;
				ReleaseString(ref FFilename);
				ReleaseString(ref FDir);
				base.Destroy();
			}
			
			/// <summary>
			/// The state is set before resuming, so the finish handler, which may run at once,
			/// cannot be overwritten back to active. Only worker chunks have a thread to resume.
			/// </summary>
			public void Run()
			{
				this.FState = TSBFTPSTransferChunkState.tcsActive;
				this.FThread.Resume();
			}
		}
		
		/// <summary>
		/// Fixed-size window on the shared stream. Window offset 0 maps to base offset FBaseSize
		/// plus FStartPos, and reads, writes and seeks never leave the range 0 to FSize.
		/// </summary>
		public class TElMultipartStreamPart : System.IO.Stream
		{
			protected TElMultipartStreamAccess FOwner;
			protected System.IO.Stream FBaseStream;
			protected long FStartPos;
			protected long FSize;
			protected long FBaseSize;
			protected long FCurrOffset;
			protected bool FDisposed;

			
			/// <summary>
			/// Destroy runs only on the first explicit dispose, and FDisposed is set even if
			/// Destroy throws.
			/// </summary>
			protected override void  Dispose(bool Disposing)
			{
				if (Disposing && !FDisposed)
				{
					try 
					{
						this.Destroy();
					}
					finally 
					{
						FDisposed = true;
					}
				}
				base.Dispose(Disposing);
			}
			
			public TElMultipartStreamPart(TElMultipartStreamAccess Owner, System.IO.Stream BaseStream, long BaseSize, long StartPos, long Size)
			{
				this.FOwner = Owner;
				this.FBaseStream = BaseStream;
				this.FStartPos = StartPos;
				this.FBaseSize = BaseSize;
				this.FSize = Size;
				this.FCurrOffset = 0;
				this.FDisposed = false;
			}
			
			/// <summary>
			/// Only drops references; the base stream is not closed.
			/// </summary>
			public virtual void  Destroy()
			{
				this.FOwner = null;
				this.FBaseStream = null;
			}
		
			public override bool CanRead
			{
				get
	  {
					bool Result = true;
					return Result;
				}
				
			}
			
			public override bool CanSeek
			{
				get
	  {
					bool Result = true;
					return Result;
				}
				
			}
			
			public override bool CanWrite
			{
				get
	  {
					bool Result = true; 
					return Result;
				}
				
			}
			
	
			public override long Length
			{
				get
	  {
					long Result = this.FSize;
					return Result;
				}
				
			}
			
			public override long Position
			{
				get
	  {
					long Result = this.FCurrOffset;
					return Result;
				}
				
				// Values out of range are clamped: with FSize 100, setting 150 gives 100 and -5
				// gives 0.
				set
	  {
					this.FCurrOffset = Max(Min(value, this.FSize), 0);
				}
				
			}
			

			public override void  Flush()
			{
			}
			
			/// <summary>
			/// Every origin clamps the result to the window. With FSize 100, Seek(-30, End) gives
			/// 70, and Seek(20, End) stays at 100.
			/// </summary>
			public override long Seek(long Offset, SeekOrigin Origin)
			{
				long Result;
				
				switch(Origin)
				{
					case SeekOrigin.Begin: 	this.FCurrOffset = Max(Min(Offset, this.FSize), 0); 
						break;
					case SeekOrigin.Current:	this.FCurrOffset = Max(Min(this.FCurrOffset+Offset, this.FSize), 0);
						break;
					case SeekOrigin.End: 	this.FCurrOffset = Max(Min(this.FSize+Offset, this.FSize), 0); 
						break;
				}
				Result = this.FCurrOffset;
				return Result;
			}
			
			/// <summary>
			/// The length is fixed by the constructor, so SetLength does nothing.
			/// </summary>
			public override void  SetLength(long Value)
			{
			}
			
			/// <summary>
			/// Reads at most the bytes left in the window and advances by what the base stream
			/// actually returned. With FSize 100, offset 90 and Count 50, it asks for 10 bytes; at
			/// the window end it returns 0.
			/// </summary>
			public override int Read(byte[] Buffer, int Offset, int Count)
			{
				int Result;
				
				this.FOwner.FCS.WaitToWrite();
				try
				{
					this.FBaseStream.Seek(this.FStartPos + this.FCurrOffset + this.FBaseSize, SeekOrigin.Begin);
					Result = (int)Math.Min(Count, this.FSize - this.FCurrOffset);
					Result = this.FBaseStream.Read(Buffer, Offset, Result);
					this.FCurrOffset += Result;
				}
				finally
				{
					this.FOwner.FCS.Done();
				}
				return Result;
			}
			
			/// <summary>
			/// Bytes past the window end are dropped without error. At offset 90 of a 100-byte
			/// window, a 50-byte write stores 10 bytes and moves the offset to 100.
			/// </summary>
			public override void  Write(byte[] Buffer, int Offset, int Count)
			{
				long Size;
				this.FOwner.FCS.WaitToWrite();
				try
				{
					this.FBaseStream.Seek(this.FStartPos + this.FCurrOffset + this.FBaseSize, SeekOrigin.Begin);
					Size = Min(Count, this.FSize - this.FCurrOffset);
					this.FBaseStream.Write(Buffer, Offset, (int)Size);
					this.FCurrOffset += Size;
				}
				finally
				{
					this.FOwner.FCS.Done();
				}
			}
		}

		/// <summary>
		/// Worker thread for one chunk. It opens its own connection, logs in, changes to the
		/// chunk's directory and receives the range into its window, then reports through
		/// FOnFinish.
		/// </summary>
		internal class TElFTPSTransferThread : TElThread
		{
			internal TElFTPSTransferChunk FChunk;
			internal bool FSucceeded;
			internal TNotifyEvent FOnFinish;

			
			protected override void Execute()
			{
				Exception E;
				try
				{
					this.FChunk.FClient.Open();
					try
					{
						this.FChunk.FClient.Login();
						this.FChunk.FOwner.DoInnerClientLoggedIn(this.FChunk.FClient);
						this.FChunk.FClient.Cwd(this.FChunk.FDir);
						this.FChunk.FClient.Receive(this.FChunk.FFilename, 
							this.FChunk.FStream, this.FChunk.FStartPos, this.FChunk.FEndPos);
						this.FSucceeded = true;
					}
					finally
					{
						// A failure while closing goes to the default handler and is rethrown only
						// if it returns true; otherwise a transfer that succeeded stays
						// successful.
						try
						{
							this.FChunk.FClient.Close(true);
						}
						catch (Exception E1)
						{
							E = E1;
							if (DefaultExceptionHandler(E, ""))
							{
								throw;
							}
						}
					}
				}
				catch (Exception E2)
				{
					// When the handler asks for a rethrow, the exception leaves Execute before
					// FOnFinish is raised. Otherwise the chunk counts as failed and the finish
					// handler still runs.
					E = E2;
					if (DefaultExceptionHandler(E, ""))
					{
						throw;
					}
					this.FSucceeded = false;
				}
				if (this.FOnFinish != null)
				{
					this.FOnFinish(this);
				}
				// FChunk is cleared so the thread keeps no reference after reporting.
				this.FChunk = null;
			}
			
			/// <summary>
			/// Created suspended; the chunk's Run resumes it.
			/// </summary>
			public TElFTPSTransferThread(TElFTPSTransferChunk Chunk) : 
				base(true)
			{
				this.FChunk = Chunk;
				this.FSucceeded = false;
			}

			public TElFTPSTransferThread(bool CreateSuspended) : base(CreateSuspended)
			{
			}
			
			public event TNotifyEvent OnFinish
			{
				add
				{
					this.FOnFinish = (TNotifyEvent)Delegate.Combine(this.FOnFinish, value);
				}
				remove
				{
					this.FOnFinish = (TNotifyEvent)Delegate.Remove(this.FOnFinish, value);
				}
			}

			public override TElThread.MetaClass GetMetaClass()
			{
				return TElFTPSTransferThread.MetaClass.Instance;
			}

			public new class MetaClass : TElThread.MetaClass
			{
				public static readonly TElFTPSTransferThread.MetaClass Instance;

				protected MetaClass()
				{
				}

				static MetaClass()
				{
					TElFTPSTransferThread.MetaClass.Instance = new TElFTPSTransferThread.MetaClass();
				}

				public override Type ActualType()
				{
					return typeof(TElFTPSTransferThread);
				}

				public object @new(TElFTPSTransferChunk Chunk)
				{
					return new TElFTPSTransferThread(Chunk);
				}

				public override object @new(bool CreateSuspended)
				{
					return new TElFTPSTransferThread(CreateSuspended);
				}
			}
		}
	
		/// <summary>
		/// Each of these static classes carries one public static Value field, which starts at its
		/// type's default.
		/// </summary>
		internal static class TSBFTPSSLState
		{
			public static short Value;
		}
		
		internal static class TSBFTPTransferType
		{
			public static short Value;
		}
		
		internal static class TSBFTPAuthCmd
		{
			public static short Value;
		}
		
		internal static class TSBFTPProxyType
		{
			public static short Value;
		}
		
		internal static class TSBFileEntryFormat
		{
			public static short Value;
		}
		
		internal static class TSBFileEntryType
		{
			public static short Value;
		}
		
		internal static class TSBFTPState
		{
			public static short Value;
		}
		
		internal static class TSBFTPCheckMethod
		{
			public static short Value;
		}
		
		internal static class TSBFTPOption
		{
			public static int Value;
		}
		
		internal static class TSBFTPOptions
		{
			public static int Value;
		}
		
		/// <summary>
		/// Codes is null until it is assigned.
		/// </summary>
		internal static class TFTPCodeSet
		{
			public static short[] Codes;
		}
		
		/// <summary>
		/// Starts null until it is assigned.
		/// </summary>
		internal static class TSBFTPProxySettings
		{
			public static TElFTPProxySettings FirewallProxySettings = null;
		}
}
