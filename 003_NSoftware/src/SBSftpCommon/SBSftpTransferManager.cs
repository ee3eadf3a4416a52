/*
 * Splits a contiguous byte range of an open remote file into blocks and drives their SFTP read or
 * write requests, keeping at most a set number in flight. The constructor builds the block list,
 * and Run sends the first batch through OnReadRequest or OnWriteRequest, whose handler supplies
 * each request id. The caller then passes each reply to ProcessData or ProcessStatus by that id;
 * each reply frees or shrinks its block, updates the counters and reports progress. Once nothing
 * is in flight, the next batch goes out, or OnFinish is raised if no blocks remain. Downloads
 * either land in the shared buffer or go out through OnData in file order, with blocks that arrive
 * early cached until their turn.
 */
using System;
using System.Collections.Generic;
using SBUtils;
using SBSFTPCommon;
using SBLists;
using SBConstants;
using SBSSHCommon;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSftpCommon
{
	using TSBProgressEvent = SBTypes.TSBProgressEvent;
	using TNotifyEvent = SBTypes.TNotifyEvent;

	public class TSBSftpRequestInfo
	{
		public uint Id;
		public uint Request;
		public string ExtType;
	}
	public class TSBSftpOpenRequestInfo
	{
		public int Modes;
	}
	public class TSBSftpTextHandleInfo : TSBDisposableBase
	{
        public byte[] Handle;
        public byte[] Cache;
        public byte[] DecodedCache;
        public long RealOffset;
        /// <summary>
        /// Releases both byte caches before the base teardown; Handle is not touched.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref Cache);
            ReleaseArray(ref DecodedCache);
            base.Destroy();
        }
    }
    public class TElSftpTransferManager : TSBDisposableBase
    {
		/// <summary>
		/// Blocks still pending or in flight, in ascending file offset order. A block leaves the
		/// list once it is fully answered, so an empty list means the operation is over.
		/// </summary>
		private ArrayList FBlocks;
		private byte[] FHandle;
		private long FOffset;
		/// <summary>
		/// When non-null, each block reads or writes it at its own FStartIndex. When null,
		/// downloaded bytes go out through OnData instead.
		/// </summary>
		private byte[] FBuffer;
		private int FSize;
		private int FChunkSize;
		private TSBSftpDataEvent FOnData;
		private TSBSftpDataEvent FOnASCIIData;
		private TSBSftpReadRequestEvent FOnReadRequest;
		private TSBSftpWriteRequestEvent FOnWriteRequest;
		private TNotifyEvent FOnFinish;
		private TSBProgressEvent FOnProgress;
		/// <summary>
		/// FlushNextRequestSet is only called from Run and when FActiveCount returns to zero, so
		/// each batch waits for every reply from the one before.
		/// </summary>
		private int FActiveCount;
		private int FMaxActiveCount;
		/// <summary>
		/// FReceived counts only bytes from data replies. FProcessed also adds the size of blocks
		/// closed by a non-EOF status, and FTotal is the requested size used as the progress total.
		/// </summary>
		private long FReceived;
		private long FProcessed;
		private long FTotal;
		private TSBSftpTransferDirection FDirection;
		private bool FTextMode;
		private int FLastError;
		private string FLastComment;
		private int FStartIndex;
		/// <summary>
		/// Cuts FSize bytes into blocks of at most FChunkSize, each postponed and carrying the
		/// unset id UInt32.MaxValue. For example, FSize 10000 with FChunkSize 4096 gives blocks of
		/// 4096, 4096 and 1808 at FOffset, +4096 and +8192, and buffer indexes advance the same way
		/// from FStartIndex. FChunkSize must be positive, or i never advances.
		/// </summary>
		private void SplitIntoBlocks()
		{
			long i;
			TElSftpTransferBlock Block;
			int OldStartIndex;
			OldStartIndex = FStartIndex;
			i = 0;
			while (i < FSize)
			{
				Block = new TElSftpTransferBlock();
				Block.FId = UInt32.MaxValue;
				Block.FSize = Math.Min(FChunkSize, FSize - i);
				Block.FOffset = FOffset + i;
				if (FBuffer != null)
				{
					Block.FStartIndex = OldStartIndex;
					OldStartIndex = OldStartIndex + (int)Block.FSize;
				}
				else
					Block.FStartIndex = -1;
				i = i + Block.FSize;
				Block.FState = TSBSftpTransferBlockState.bsPostponed;
				FBlocks.Add(Block);
			}
		}
		/// <summary>
		/// Applies a reply of Size bytes to Block and returns true once the block is satisfied. A
		/// short reply, such as 1000 bytes for a 4096-byte block, moves the block's offset and
		/// buffer index on by 1000 and leaves 3096 bytes. It also resets the block to postponed
		/// with no id, so a later batch asks for the rest. In text mode the whole reply goes to
		/// OnASCIIData and the block always counts as complete.
		/// </summary>
		private bool BlockDataReceived(TElSftpTransferBlock Block, byte[] Buffer, int StartIndex, int Size)
		{
			int Count;
			int OldStartIndex;
			bool Result;
			if (!(this.FTextMode))
			{
				if (Block.FSize > Size)
				{
					Count = Size;
					OldStartIndex = Block.FStartIndex;
					Block.FOffset = Block.FOffset + Count;
					Block.FSize = Block.FSize - Count;
					Block.FId = UInt32.MaxValue;
					if (FBuffer != null)
						Block.FStartIndex = OldStartIndex + Count;
					Block.FState = TSBSftpTransferBlockState.bsPostponed;
					Result = false;
				}
				else
				{
					Count = (int)Block.FSize;
					OldStartIndex = Block.FStartIndex;
					Result = true;
				}
				if (FDirection == TSBSftpTransferDirection.tdDownload)
				{
					// The bytes are written at the block's index from before the shrink, so a
					// partial reply fills the front of its slot.
					if (FBuffer != null)
						SBMove(Buffer, StartIndex, FBuffer, OldStartIndex, Count);
					else
					{
						if (FOnData != null)
							FOnData(this, CloneArray(Buffer, StartIndex, Count));
					}
				}
			}
			else
			{
				if (FOnASCIIData != null)
					FOnASCIIData(this, CloneArray(Buffer, StartIndex, Size));
				Result = true;
			}
			return Result;
		}
		/// <summary>
		/// Walks the list in order and requests each postponed block until FMaxActiveCount are in
		/// flight. The handler writes the id into Block.FId, and replies are later matched against
		/// that id. For uploads, the final argument is true only for the block at the end of the
		/// list.
		/// </summary>
		private void FlushNextRequestSet()
		{
			if (FBlocks.Count == 0)
			{
				if (FOnFinish != null)
					FOnFinish(this);
				return;
			}
			int i = 0;
			while ((i < FBlocks.Count) && (FActiveCount < FMaxActiveCount))
			{
				TElSftpTransferBlock Block = (FBlocks[i] as TElSftpTransferBlock);
				if (Block.FState == TSBSftpTransferBlockState.bsPostponed)
				{
					if (FDirection == TSBSftpTransferDirection.tdDownload)
					{
						if (FOnReadRequest != null)
							FOnReadRequest(this, FHandle, Block.FOffset, (int)Block.FSize, ref Block.FId);
					}
					else
                    if (FDirection == TSBSftpTransferDirection.tdUpload)
					{
						if (FOnWriteRequest != null)
							FOnWriteRequest(this, FHandle, FBuffer, Block.FStartIndex, Block.FOffset, (int)Block.FSize, ref Block.FId, i == FBlocks.Count - 1);
					}
					Block.FState = TSBSftpTransferBlockState.bsRequested;
					FActiveCount++;
				}
				i ++;
			}
		}
		/// <summary>
		/// Drops only blocks not yet requested. Requests already in flight stay in the list so
		/// their replies can still be matched and counted.
		/// </summary>
		private void CancelAllRequests()
		{
			int i = 0;
			while (i < FBlocks.Count)
			{
				if ((FBlocks[i] as TElSftpTransferBlock).FState == TSBSftpTransferBlockState.bsPostponed)
				{
					(FBlocks[i] as TElSftpTransferBlock).Free();
					FBlocks.RemoveAt(i);
				}
				else
					i ++;
			}
		}
		/// <summary>
		/// Returns false when the OnProgress handler sets its cancel flag. With no handler
		/// attached, progress never cancels.
		/// </summary>
		private bool DoProgress(long Total, long Current)
		{
			if (FOnProgress != null)
			{
				bool Cancelled = false;
				FOnProgress(this, Total, Current, ref Cancelled);
				return !Cancelled;
			}
			else
				return true;
        }
        /// <summary>
        /// The array passed as Buffer is held as FBuffer and handed to ReleaseArray in Destroy;
        /// pass null to stream downloads through OnData. The block list is built here, but nothing
        /// is sent until Run.
        /// </summary>
        public TElSftpTransferManager(byte[] Handle, long Offset, ref byte[] Buffer, int StartIndex, int Size, int ChunkSize, int MaxActiveCount, TSBSftpTransferDirection Direction, bool TextMode) : base()
        {
            FBlocks = new ArrayList();
            FHandle = Handle;
            FOffset = Offset;
            FBuffer = Buffer;
            FStartIndex = StartIndex;
            FSize = Size;
            FChunkSize = ChunkSize;
            FActiveCount = 0;
            FMaxActiveCount = MaxActiveCount;
            FReceived = 0;
            FProcessed = 0;
            FTotal = Size;
            FDirection = Direction;
            FTextMode = TextMode;
            FLastError = 0;
            FLastComment = "";
            SplitIntoBlocks();
        }
        public override void Destroy()
        {
          object Obj = FBlocks;
          FreeAndNil(ref Obj);
          FBlocks = (ArrayList)Obj;
          ReleaseArray(ref FBuffer);
			base.Destroy();
		}
		public void Run()
		{
			this.FlushNextRequestSet();
		}
		/// <summary>
		/// Matches a data reply to its block by id and returns false if no block has that id.
		/// Without a shared buffer, only the head block may emit data, which keeps OnData in file
		/// order. Any later block caches a copy of its reply and is marked finished.
		/// </summary>
		public bool ProcessData(uint Id, byte[] Buffer, int StartIndex, int Size)
		{
			bool Result = false;
			for (int i = 0; i <= FBlocks.Count - 1; i++)
			{
				if ((FBlocks[i] as TElSftpTransferBlock).FId == Id)
				{
					TElSftpTransferBlock Block = (FBlocks[i] as TElSftpTransferBlock);
					if (i == 0 || FBuffer != null)
					{
						if (BlockDataReceived(Block, Buffer, StartIndex, Size))
						{
							(FBlocks[i] as TElSftpTransferBlock).Free();
							FBlocks.RemoveAt(i);
						} 
						if (FBuffer == null)
						{
							// After the head is handled, finished blocks are drained from the
							// front in order. The drain stops at the first block that is still
							// partial or not yet answered.
							while (FBlocks.Count > 0 && (FBlocks[0]as TElSftpTransferBlock).FState == TSBSftpTransferBlockState.bsFinished)
							{
								Block = (FBlocks[0]as TElSftpTransferBlock);
								if (BlockDataReceived(Block, Block.FCache, 0, (Block.FCache == null) ? 0 : Block.FCache.Length))
								{
									(FBlocks[0] as TElSftpTransferBlock).Free();
									FBlocks.RemoveAt(0);
								}
								else
									break;
							}
						}
					}
					else
					{
						Block.FCache = CloneArray(Buffer, StartIndex, Size);
						Block.FState = TSBSftpTransferBlockState.bsFinished;
					}
					// Both counters advance by the reply size, even when the reply is shorter than
					// the block.
					FReceived += Size;
					FProcessed += Size;
					FActiveCount --;
					if (!this.DoProgress(this.FTotal, this.FProcessed)) 
						this.CancelAllRequests();
					Result = true;
					break;
				};
			};
			if (FActiveCount == 0) 
				FlushNextRequestSet();
			return Result;
		}
		/// <summary>
		/// Handles a status reply by id, and the matching block is removed whatever the code. Any
		/// code other than EOF counts the block's remaining size as processed, which is how write
		/// acknowledgements advance progress. A code other than OK also drops unrequested blocks
		/// and stores the code and comment in LastError and LastComment. A cancel from the progress
		/// handler stores error 106 instead.
		/// </summary>
		public bool ProcessStatus(uint Id, int StatusCode, string Comment)
		{
			bool Result = false;
			for (int i = 0; i <= FBlocks.Count - 1; i++)
			{
				if ((FBlocks[i] as TElSftpTransferBlock).FId == Id)
				{
					TElSftpTransferBlock Block = (FBlocks[i] as TElSftpTransferBlock);
					if (StatusCode != (int)TSBSFTPCode.SSH_FX_EOF)
					{
						FProcessed = FProcessed + Block.FSize;
					}
					Block.Free();
					FBlocks.RemoveAt(i);
					FActiveCount --;
					if (StatusCode != (int)TSBSFTPCode.SSH_FX_OK)
					{
						CancelAllRequests();
						FLastError = StatusCode;
						FLastComment = Comment;
					}
					if (!this.DoProgress(this.FTotal, this.FProcessed)) 
					{
						this.CancelAllRequests();
						FLastError = 106;
						FLastComment = "Synchronous operation has been cancelled";
					}
					Result = true;
					break;
				};
			};
			if (FActiveCount == 0) 
				FlushNextRequestSet();
			return Result;
		}
		/// <summary>
		/// Blocks that are still in flight keep this false.
		/// </summary>
		public bool OperationFinished()
		{
			bool Result = (FBlocks.Count == 0);
			return Result;
		}
		/// <summary>
		/// Frees every block, including those in flight, so later replies for them match nothing
		/// and return false.
		/// </summary>
		public void Terminate()
		{
			while (FBlocks.Count > 0)
			{
				(FBlocks[0] as TElSftpTransferBlock).Free();
				FBlocks.RemoveAt(0);
			};
		}
		public TSBSftpTransferDirection Direction
		{
			get { return FDirection; }
		}
		public long Received
		{
			get { return FReceived; }
		}
		public byte[] Handle
		{
			get { return FHandle; }
		}
		public bool TextMode
		{
			get { return FTextMode; }
		}
		public int LastError
		{
			get { return FLastError; }
		}
		public string LastComment
		{
			get { return FLastComment; }
		}
				
		public event TSBSftpDataEvent OnData
        {
            add { FOnData = (TSBSftpDataEvent)Delegate.Combine(FOnData, value); }
            remove { FOnData = (TSBSftpDataEvent)Delegate.Remove(FOnData, value); }
		}

		public event TSBSftpDataEvent OnASCIIData
        {
            add { FOnASCIIData = (TSBSftpDataEvent)Delegate.Combine(FOnASCIIData, value); }
            remove { FOnASCIIData = (TSBSftpDataEvent)Delegate.Remove(FOnASCIIData, value); }
		}

		public event TSBSftpReadRequestEvent OnReadRequest
		{
            add { FOnReadRequest = (TSBSftpReadRequestEvent)Delegate.Combine(FOnReadRequest, value); }
            remove { FOnReadRequest = (TSBSftpReadRequestEvent)Delegate.Remove(FOnReadRequest, value); }
		}

		public event TSBSftpWriteRequestEvent OnWriteRequest
		{
            add { FOnWriteRequest = (TSBSftpWriteRequestEvent)Delegate.Combine(FOnWriteRequest, value); }
            remove { FOnWriteRequest = (TSBSftpWriteRequestEvent)Delegate.Remove(FOnWriteRequest, value); }
		}

		public event TNotifyEvent OnFinish
		{
            add { FOnFinish = (TNotifyEvent)Delegate.Combine(FOnFinish, value); }
            remove { FOnFinish = (TNotifyEvent)Delegate.Remove(FOnFinish, value); }
		}       

		public event TSBProgressEvent OnProgress
		{
            add { FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value); }
            remove { FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value); }
        }
    }
}
