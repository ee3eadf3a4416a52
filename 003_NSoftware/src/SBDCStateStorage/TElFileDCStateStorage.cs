/*
 * Keeps pre-signed data for DC transactions as files under StorageRoot, using a file system
 * adapter. A caller gets a writable temporary stream from CreateStreamForPreSignedData.
 * ClosePreSignedStream then closes it and renames the file to TransactionID + ".pre", or
 * DiscardPreSignedStream closes it and deletes the file. OpenPreSignedStream later reads that file
 * and DeletePreSignedStream removes it. FStreamInfos tracks temporary streams that are still open,
 * and each operation holds the write side of FCS while it runs.
 */
using System;
using SBDCDef;

namespace SBDCStateStorage
{
	public class TElFileDCStateStorage : TElCustomDCStateStorage
	{
		/// <summary>
		/// The constructor creates this disk adapter and Destroy frees it. It is used whenever no
		/// adapter has been assigned.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// This adapter is supplied by the caller, and this class never frees it.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFileSystemAdapter;
		protected internal string FStorageRoot;
		protected internal SBSharedResource.TElSharedResource FCS;
		/// <summary>
		/// Holds one TElFileDCStateStorageStreamInfo for each temporary stream handed out and not
		/// yet closed or discarded.
		/// </summary>
		protected internal SBLists.ArrayList FStreamInfos;
		/// <summary>
		/// Assigning null brings back the default disk adapter through CurrentFSAdapter.
		/// </summary>
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			FFileSystemAdapter = Value;
		}
		
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			SBCustomFSAdapter.TElCustomFileSystemAdapter Result;
			if (FFileSystemAdapter == null)
			{
				Result = FDefaultFSAdapter;
			}
			else
			{
				Result = FFileSystemAdapter;
			}
			return Result;
		}
		
		/// <summary>
		/// The name is "temp_", then the tick count as 8 hex digits, then a text form of 12 random
		/// bytes. The random part separates names made in the same tick, and the caller still
		/// checks that the file does not exist.
		/// </summary>
		protected internal string GenerateTempName()
		{
			string Result = "";
			byte[] Rnd = default;
			Rnd = new byte[12];
			SBRandom.__Global.SBRndGenerate(Rnd, 0, Rnd.Length);
			Result = "temp_" + SBUtils.__Global.IntToHex((int)SBUtils.__Global.GetTickCount(), 8) + SBUtils.__Global.BinaryToString(Rnd);
			return Result;
		}
		
		public TElFileDCStateStorage() : base()
		{
			FFileSystemAdapter = null;
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FStorageRoot = "";
			FCS = new SBSharedResource.TElSharedResource();
			FStreamInfos = new SBLists.ArrayList();
		}
		
		/// <summary>
		/// Frees each remaining info record, then the lock and the default adapter, but not an
		/// adapter the caller assigned.
		/// </summary>
		public override void Destroy()
		{
			int I = 0;
			var tempVar = FStreamInfos.Count - 1;
			I = 0;
			if (I <= tempVar)
			{
				var tempVar2 = tempVar + 1;
				do
				{
					((TElFileDCStateStorageStreamInfo)FStreamInfos[I]).Free();
					I++;
				} while (!(I == tempVar2));
			}
			FStreamInfos.Clear();
			object tempObj = FCS;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FCS = (SBSharedResource.TElSharedResource)tempObj;
			object tempObj2 = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref tempObj2);
			FDefaultFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)tempObj2;
			base.Destroy();
		}
		
		public override System.IO.Stream CreateStreamForPreSignedData()
		{
			System.IO.Stream Result = null;
			System.IO.Stream Stm = null;
			string Root = "";
			string TempName = "";
			int I = 0;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = null;
			int ErrorCode = 0;
			// Holding the lock across the existence check and the open keeps two callers from
			// taking the same name.
			FCS.WaitToWrite();
			try
			{
				FSAdapter = CurrentFSAdapter();
				Root = FStorageRoot;
				// Appends PathSeparator unless the root already ends with either separator. For
				// example, "state" becomes "state/" when PathSeparator is '/', and an empty root
				// becomes a lone separator.
				if (! SBStrUtils.__Global.StringEndsWith(Root, Convert.ToChar(FSAdapter.PathSeparator).ToString()) && ! SBStrUtils.__Global.StringEndsWith(Root, Convert.ToChar(FSAdapter.PathSeparator2).ToString()))
					Root += Convert.ToChar(FSAdapter.PathSeparator);
				I = 0;
				while (true)
				{
					TempName = Root + GenerateTempName();
					if (!FSAdapter.FileExists(TempName))
					{
						break;
					}
					I++;
					if (I > 24)
						throw new EElDCStateStorageError(131138, "Could not pick a random name for temporary file");
				}
				// The file is opened with an exclusive share mode.
				ErrorCode = FSAdapter.GetFileStream(TempName, 4u, SBCustomFSAdapter.TSBFileShareMode.ssmExclusive, ref Stm);
				if (ErrorCode != 0)
					throw new EElDCStateStorageError(131139, string.Format("Could not create a temporary stream: {0}", ErrorCode));
				Result = Stm;
				// This record is what lets the close and discard methods find the path from the
				// stream.
				FStreamInfos.Add(new TElFileDCStateStorageStreamInfo(TempName, Result));
			}
			finally
			{
				FCS.Done();
			}
			return Result;
		}
		
		public override void ClosePreSignedStream(System.IO.Stream Stream, string TransactionID)
		{
			int I = 0;
			int StreamIndex = 0;
			TElFileDCStateStorageStreamInfo StreamInfo = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = null;
			int ErrorCode = 0;
			string NewFileName = "";

			FCS.WaitToWrite();
			try
			{
				StreamIndex = -1;
				var tempVar = FStreamInfos.Count - 1;
				I = 0;
				if (I <= tempVar)
				{
					var tempVar2 = tempVar + 1;
					do
					{
						// Streams are matched by reference, so a stream that did not come from
						// CreateStreamForPreSignedData, or that was already closed, gives error
						// 131140.
						if (((TElFileDCStateStorageStreamInfo)FStreamInfos[I]).FStream == Stream)
						{
							StreamIndex = I;
							break;
						}
						I++;
					} while (!(I == tempVar2));
				}
				if (StreamIndex >= 0)
				{
					StreamInfo = (TElFileDCStateStorageStreamInfo)FStreamInfos[StreamIndex];
					try
					{
						// The record is removed and the stream freed before the rename, so the
						// file is closed when it is moved. After this point the stream cannot be
						// closed or discarded a second time.
						FStreamInfos.RemoveAt(StreamIndex);
						{
							object tempObj = Stream;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							Stream = (System.IO.Stream)tempObj;
						}
						FSAdapter = CurrentFSAdapter();
						NewFileName = FStorageRoot;
						if (! SBStrUtils.__Global.StringEndsWith(NewFileName, Convert.ToChar(FSAdapter.PathSeparator).ToString()) && ! SBStrUtils.__Global.StringEndsWith(NewFileName, Convert.ToChar(FSAdapter.PathSeparator2).ToString()))
							NewFileName += Convert.ToChar(FSAdapter.PathSeparator);
						NewFileName += TransactionID + ".pre";
						// An existing .pre file for the same TransactionID is never overwritten.
						if (FSAdapter.FileExists(NewFileName))
						{
							throw new EElDCStateStorageError(131142, "File already exists");
						}
						ErrorCode = FSAdapter.FileMove(StreamInfo.FPath, NewFileName);
						if (ErrorCode != 0)
							throw new EElDCStateStorageError(131141, string.Format("Failed to rename file: {0}", ErrorCode));
					}
					finally
					{
						{
							object tempObj2 = StreamInfo;
							SBUtils.__Global.FreeAndNil(ref tempObj2);
							StreamInfo = (TElFileDCStateStorageStreamInfo)tempObj2;
						}
					}
				}
				else
					throw new EElDCStateStorageError(131140, "Bad temporary stream object");
			}
			finally
			{
				FCS.Done();
			}
		}
		
		/// <summary>
		/// Looks up the stream the same way ClosePreSignedStream does, but deletes the temporary
		/// file instead of renaming it.
		/// </summary>
		public override void DiscardPreSignedStream(System.IO.Stream Stream)
		{
			int I = 0;
			int StreamIndex = 0;
			TElFileDCStateStorageStreamInfo StreamInfo = null;
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = null;
			int ErrorCode = 0;
			FCS.WaitToWrite();
			try
			{
				StreamIndex = -1;
				var tempVar = FStreamInfos.Count - 1;
				I = 0;
				if (I <= tempVar)
				{
					var tempVar2 = tempVar + 1;
					do
					{
						if (((TElFileDCStateStorageStreamInfo)FStreamInfos[I]).FStream == Stream)
						{
							StreamIndex = I;
							break;
						}
						I++;
					} while (!(I == tempVar2));
				}
				if (StreamIndex >= 0)
				{
					StreamInfo = (TElFileDCStateStorageStreamInfo)FStreamInfos[StreamIndex];
					try
					{
						FStreamInfos.RemoveAt(StreamIndex);
						{
							object tempObj = Stream;
							SBUtils.__Global.FreeAndNil(ref tempObj);
							Stream = (System.IO.Stream)tempObj;
						}
						FSAdapter = CurrentFSAdapter();
						ErrorCode = FSAdapter.FileDelete(StreamInfo.FPath);
						if (ErrorCode != 0)
							throw new EElDCStateStorageError(131143, string.Format("Failed to delete file: {0}", ErrorCode));
					}
					finally
					{
						{
							object tempObj2 = StreamInfo;
							SBUtils.__Global.FreeAndNil(ref tempObj2);
							StreamInfo = (TElFileDCStateStorageStreamInfo)tempObj2;
						}
					}
				}
				else
					throw new EElDCStateStorageError(131140, "Bad temporary stream object");
			}
			finally
			{
				FCS.Done();
			}
		}
		
		/// <summary>
		/// Opens TransactionID + ".pre" with share mode ssmNone. The returned stream is not added
		/// to FStreamInfos, so the caller owns it.
		/// </summary>
		public override System.IO.Stream OpenPreSignedStream(string TransactionID)
		{
			System.IO.Stream Result = null;
			System.IO.Stream Sstm = null;
			string FullFileName = "";
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = null;
			int ErrorCode = 0;
			FCS.WaitToWrite();
			try
			{
				FSAdapter = CurrentFSAdapter();
				FullFileName = FStorageRoot;
				if (! SBStrUtils.__Global.StringEndsWith(FullFileName, Convert.ToChar(FSAdapter.PathSeparator).ToString()) && ! SBStrUtils.__Global.StringEndsWith(FullFileName, Convert.ToChar(FSAdapter.PathSeparator2).ToString())) 
					FullFileName += Convert.ToChar(FSAdapter.PathSeparator);
				FullFileName += TransactionID + ".pre";
				if (!FSAdapter.FileExists(FullFileName))
				{
					throw new EElDCStateStorageError(131144, "File not found");
				}
				ErrorCode = FSAdapter.GetFileStream(FullFileName, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmNone, ref Sstm);
				if (ErrorCode != 0)
					throw new EElDCStateStorageError(131145, string.Format("Could not open state file: {0}", ErrorCode));
				Result = Sstm;
			}
			finally
			{
				FCS.Done();
			}
			return Result;
		}
		
		/// <summary>
		/// A missing file raises 131144 rather than being ignored.
		/// </summary>
		public override void DeletePreSignedStream(string TransactionID)
		{
			string FullFileName = "";
			SBCustomFSAdapter.TElCustomFileSystemAdapter FSAdapter = null;
			int ErrorCode = 0;
			FCS.WaitToWrite();
			try
			{
				FSAdapter = CurrentFSAdapter();
				FullFileName = FStorageRoot;
				if (! SBStrUtils.__Global.StringEndsWith(FullFileName, Convert.ToChar(FSAdapter.PathSeparator).ToString()) && ! SBStrUtils.__Global.StringEndsWith(FullFileName, Convert.ToChar(FSAdapter.PathSeparator2).ToString())) 
					FullFileName += Convert.ToChar(FSAdapter.PathSeparator);
				FullFileName += TransactionID + ".pre";
				if (!FSAdapter.FileExists(FullFileName))
				{
					throw new EElDCStateStorageError(131144, "File not found");
				}
				ErrorCode = FSAdapter.FileDelete(FullFileName);
				if (ErrorCode != 0)
					throw new EElDCStateStorageError(131143, string.Format("Failed to delete file: {0}", ErrorCode));
			}
			finally
			{
				FCS.Done();
			}
		}
		
		public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			get
			{
				return FFileSystemAdapter;
			}
			
			set
			{
				SetFileSystemAdapter(value);
			}
		}
		
		/// <summary>
		/// This value is read at the start of each operation, so a change applies to later calls.
		/// </summary>
		public string StorageRoot
		{
			get
			{
				return FStorageRoot;
			}
			
			set
			{
				FStorageRoot = value;
			}
		}
	} // ClassDef
}
