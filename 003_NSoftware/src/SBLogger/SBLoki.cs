/*
 * Logs entries in the background. Each call queues an entry in FList under a shared-resource lock,
 * and a worker thread polls the queue every FUpdateTime milliseconds. The worker moves queued
 * entries into its own list, writes those allowed by the level filter, then disposes them and
 * clears the list. For the file destination it appends UTF-8 lines to the file. Enabling the
 * logger starts the worker and disabling it stops it. On stop, any remaining entries go to a
 * trailing list that the worker flushes after its loop ends. The worker copies its settings when
 * it is created, so changes to Destination, Filename, UpdateTime or LogLevel only take effect on
 * the next start.
 */
using System;
using System.Collections.Generic;
using SBBaseClasses;
using SBLists;
using SBSharedResource;
using SBThreading;
using System.IO;

namespace SBLogger
{
	/// <summary>
	/// One queued log record. Its thread id, tick count and UTC time are captured when it is
	/// logged, not when the worker writes it.
	/// </summary>
	internal class TElStandardGlobalLoggerEntry : TSBDisposableBase
	{
		protected internal TSBGlobalLoggerLevel FLevel;
		protected internal string FSource;
		protected internal string FLine;
		protected internal long FThreadID;
		protected internal DateTime FTime;
		protected internal uint FTick;

		public TElStandardGlobalLoggerEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
			: base()
		{
			FLevel = Level;
			FSource = Source;
			FLine = Line;
			FThreadID = (long)SBUtils.__Global.GetCurrentThreadID();
			FTick = SBUtils.__Global.GetTickCount();
			FTime = SBUtils.__Global.UTCNow();
		}

		public override void Destroy()
		{
			FSource = "";
			FLine = "";
			base.Destroy();
		}

	}

	internal class TElStandardGlobalLoggerThread : TElThread
	{
		/// <summary>
		/// Factory that creates the worker thread for a given owner logger.
		/// </summary>
		new public class MetaClass : TElThread.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() { }

			public override Type ActualType() { return typeof(TElStandardGlobalLoggerThread);}

			public Object @new(TElStandardGlobalLogger Owner)
			{
				return new TElStandardGlobalLoggerThread(Owner);
			}
		}

		protected internal TElStandardGlobalLogger FOwner;
		protected internal int FUpdateTime;
		protected internal TSBTraceDestination FDestination;
		protected internal string FFilename;
		protected internal TSBGlobalLoggerLevel FLogLevel;

		/// <summary>
		/// Filled by StopAndTerminate from the stopping thread and written by Execute once its
		/// polling loop has ended.
		/// </summary>
		protected internal ArrayList FTrailingList;

		protected override void Execute()
		{
			try
			{
				ArrayList Lst = new ArrayList();
				object Obj;
				try
				{
					// Each pass drains the owner's queue, writes and disposes the entries, then
					// sleeps FUpdateTime milliseconds, so an entry waits at most about one
					// interval before it is written.
					while (!this.Terminated)
					{
						// Pick entries if we can...
						if (FOwner != null)
						{
							// FOwner is set to null by StopAndTerminate, so passes after a stop
							// pick up nothing new.
							FOwner.SafelyPickLastEntries(Lst);
						}

						// ...and trace them.
						TraceEntriesAndResetList(Lst);

						// Sleep.
						SBThreading.__Global.Sleep(FUpdateTime);
					}
				}
				finally
				{
					Obj = Lst;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Lst = null;
				}

				// We won't pick anything here because the owner may become unavailable at this point.
				TraceEntriesAndResetList(FTrailingList);

				// The trailing list is freed only after it has been flushed; any exception
				// anywhere in Execute is swallowed by the outer catch.
				Obj = FTrailingList;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FTrailingList = null;
			}
			catch (Exception)
			{
				// Just ignore - nothing bad about not being able to dump the logs.
			}
		}

		/// <summary>
		/// Moves the owner's remaining entries into FTrailingList before dropping the owner
		/// reference, so entries logged up to the stop are still written when the loop exits.
		/// </summary>
		protected internal void StopAndTerminate()
		{
			if (FOwner != null)
			{
				// We may then enquire all remaining entries and have this thread to
				// flush the list on termination.
				FOwner.SafelyPickLastEntries(FTrailingList);
			}

			FOwner = null;
			Terminate();
		}

		protected internal void TraceEntries(ArrayList List)
		{
			FileStream FS = null;

			// An empty batch returns before any file is opened.
			if (List.Count == 0)
			{
				return;
			}

			switch (FDestination)
			{
				// The tdProc destination writes nothing. Destinations other than tdFile leave FS
				// null, so their entries are formatted but not written.
				case TSBTraceDestination.tdProc:
					return;
				case TSBTraceDestination.tdFile:
					if (FFilename != null && (FFilename).Length > 0)
					{
						try
						{
							// An existing file is opened and positioned at its end so that new
							// lines are appended; otherwise the file is created. The file is
							// reopened for every batch.
							if (File.Exists(FFilename))
							{
								FS = new FileStream(FFilename, FileMode.Open);
								FS.Position = FS.Length;
							}
							else
							{
								FS = new FileStream(FFilename, FileMode.Create);
							}
						}
						catch (Exception)
						{
							// Open failures are swallowed and FS stays null, so this batch is
							// silently dropped.
							FS = null;
						}
					}
					break;
			}

			try
			{
				int i = 0;
				int LAST_i1 = List.Count - 1;
				if (i <= LAST_i1)
				{
					do
					{
						TElStandardGlobalLoggerEntry Entry = List[i] as TElStandardGlobalLoggerEntry;
						// Entries above the configured level, and glmNone entries, are skipped.
						if (IsLevelIncluded(Entry.FLevel, FLogLevel))
						{
							byte[] S = null;
							// A CRLF is added only for the file destination, giving one entry per
							// line.
							string EntryData = FormatLogEntryString(FDestination, Entry, FDestination == TSBTraceDestination.tdFile);
							switch (FDestination)
							{
								case TSBTraceDestination.tdFile:
									if (FS != null)
									{
										S = SBStrUtils.__Global.StrToUTF8(EntryData);
										FS.Write(S, 0, S == null ? 0 : S.Length);
									}
									break;
							}
						}
						i++;
					}
					while (i != LAST_i1 + 1);
				}
			}
			finally
			{
				if (FS != null)
				{
					FS.Close();
				}
				FS = null;
			}
		}

		/// <summary>
		/// Builds "[YYYY/MM/DD hh:mm:ss.mmm] [tick] [thread] [source] (level) text" from the
		/// entry's UTC time. The tick is zero-padded to 10 digits, and the thread id is written in
		/// hex padded to 8 digits by IntToHex.
		/// </summary>
		protected internal string FormatLogEntryString(TSBTraceDestination Dest, TElStandardGlobalLoggerEntry Entry, bool InsertNewLine)
		{
			ushort Y, MO, D, H, MI, S, MS;
			SBStrUtils.__Global.DecodeDateTime(Entry.FTime, out Y, out MO, out D, out H, out MI, out S, out MS);

			string StrData = "[" + FormatDigits(Y, 4) + "/" + FormatDigits(MO, 2) + "/" + FormatDigits(D, 2) +
				" " + FormatDigits(H, 2) + ":" + FormatDigits(MI, 2) + ":" + FormatDigits(S, 2) +
				"." + FormatDigits(MS, 3) + "] ";
			StrData = StrData + "[" + FormatDigits((ushort)Entry.FTick, 10) + "] ";
			StrData = StrData + "[" + SBUtils.__Global.IntToHex((int)Entry.FThreadID, 8) + "] ";
			StrData = StrData + "[" + Entry.FSource + "] ";
			StrData = StrData + "(" + FormatLevelString(Entry.FLevel) + ") ";
			StrData = StrData + Entry.FLine;
			if (InsertNewLine)
			{
				StrData = StrData + "\r\n";
			}

			return StrData;
		}

		/// <summary>
		/// Clear runs in a finally block, so the reused list is emptied even if writing or disposal
		/// throws.
		/// </summary>
		protected internal void TraceEntriesAndResetList(ArrayList List)
		{
			TraceEntries(List);
			try
			{
				int i = 0;
				int LAST_i1 = List.Count - 1;
				if (i <= LAST_i1)
				{
					do
					{
						(List[i] as TElStandardGlobalLoggerEntry).Dispose();
						i++;
					}
					while (i != LAST_i1 + 1);
				}
			}
			finally
			{
				List.Clear();
			}
		}

		/// <summary>
		/// Takes a snapshot of the owner's interval, destination, filename and level. Later changes
		/// to the owner do not reach this thread.
		/// </summary>
		public TElStandardGlobalLoggerThread(TElStandardGlobalLogger Owner)
			: base(true)
		{
			FOwner = Owner;
			FUpdateTime = FOwner.FUpdateTime;
			FDestination = FOwner.FDestination;
			FFilename = FOwner.FFilename;
			FLogLevel = FOwner.FLogLevel;
			FTrailingList = new ArrayList();
		}

		public override TElThread.MetaClass GetMetaClass() { return TElStandardGlobalLoggerThread.MetaClass.Instance;}

		/// <summary>
		/// Compares the integer values of the two levels through an identity table. An entry passes
		/// when its value is at most the configured one and it is not glmNone. A level value
		/// outside 0..4 would throw an index error.
		/// </summary>
		private static bool IsLevelIncluded(TSBGlobalLoggerLevel EntryLevel, TSBGlobalLoggerLevel LogLevel)
		{
			int[] LevelOrder = new int[] { 0, 1, 2, 3, 4 };
			return (LevelOrder[(int)EntryLevel] <= LevelOrder[(int)LogLevel]) && (EntryLevel != TSBGlobalLoggerLevel.glmNone);
		}

		private static string FormatDigits(ushort Value, int Digits)
		{
			// Left-pads with zeros without truncating: 7 with 2 digits gives "07", while 12345
			// with 3 digits stays "12345".
			string Result = SBStrUtils.__Global.IntToStr(Value);
			while ((Result == null ? 0 : Result.Length) < Digits)
			{
				Result = "0" + Result;
			}
			return Result;
		}

		private static string FormatLevelString(TSBGlobalLoggerLevel Level)
		{
			switch (Level)
			{
				case TSBGlobalLoggerLevel.glmError:
					return "error";
				case TSBGlobalLoggerLevel.glmWarning:
					return "warning";
				case TSBGlobalLoggerLevel.glmInfo:
					return "info";
				case TSBGlobalLoggerLevel.glmDebug:
					return "debug";
				// Levels without a name, glmNone included, print as "()".
				default:
					return "";
			}
		}
	}

	public class TElStandardGlobalLogger : TElCustomGlobalLogger
	{
		/// <summary>
		/// Pending entries not yet picked by the worker. Every access happens between WaitToWrite
		/// and Done on FListLock.
		/// </summary>
		protected internal ArrayList FList;
		protected internal Object FListLock;
		protected internal Object FThread;
		protected internal int FUpdateTime;
		protected internal TSBTraceDestination FDestination;
		protected internal string FFilename;

		/// <summary>
		/// Frees entries still queued. Entries already moved to the worker's lists are disposed by
		/// the worker, not here.
		/// </summary>
		protected internal void ClearList()
		{
			(FListLock as TElSharedResource).WaitToWrite();
			try
			{
				int i = 0;
				int LAST_i1 = FList.Count - 1;
				if (i <= LAST_i1)
				{
					do
					{
						(FList[i] as TElStandardGlobalLoggerEntry).Free();
						i++;
					}
					while (i != LAST_i1 + 1);
				}
				FList.Clear();
			}
			finally
			{
				(FListLock as TElSharedResource).Done();
			}
		}

		/// <summary>
		/// Appends the queued entries to the caller's list in arrival order and empties the queue
		/// in one locked step, so no entry is taken twice.
		/// </summary>
		protected internal void SafelyPickLastEntries(ArrayList List)
		{
			(FListLock as TElSharedResource).WaitToWrite();
			try
			{
				int i = 0;
				int LAST_i1 = FList.Count - 1;
				if (i <= LAST_i1)
				{
					do
					{
						List.Add(FList[i]);
						i++;
					}
					while (i != LAST_i1 + 1);
				}
				FList.Clear();
			}
			finally
			{
				(FListLock as TElSharedResource).Done();
			}
		}

		/// <summary>
		/// An existing worker is stopped without waiting, so the old and new threads may run at the
		/// same time for a short while.
		/// </summary>
		protected internal void StartThread()
		{
			if (FThread != null)
			{
				StopThread(false);
			}

			// FreeOnTerminate lets the worker free itself after Execute, so the owner only drops
			// its reference.
			FThread = new TElStandardGlobalLoggerThread(this);
			(FThread as TElStandardGlobalLoggerThread).FreeOnTerminate = true;
			(FThread as TElStandardGlobalLoggerThread).Resume();
		}

		/// <summary>
		/// With Wait false this returns as soon as termination is requested. FThread is cleared in
		/// the finally block even if stopping throws.
		/// </summary>
		protected internal void StopThread(bool Wait)
		{
			if (FThread != null)
			{
				try
				{
					(FThread as TElStandardGlobalLoggerThread).StopAndTerminate();
					if (Wait)
					{
						(FThread as TElStandardGlobalLoggerThread).WaitFor();
					}
				}
				finally
				{
					FThread = null;
				}
			}
		}

		/// <summary>
		/// The entry is built before the lock is taken, so the lock is held only for the Add.
		/// </summary>
		protected internal override void InternalLogEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
		{
			TElStandardGlobalLoggerEntry Entry = new TElStandardGlobalLoggerEntry(Level, Source, Line);
			(FListLock as TElSharedResource).WaitToWrite();
			try
			{
				FList.Add(Entry);
			}
			finally
			{
				(FListLock as TElSharedResource).Done();
			}
		}

		/// <summary>
		/// Only a real change starts or stops the worker. LogEntry checks FEnabled, so a disabled
		/// logger queues nothing.
		/// </summary>
		protected internal override void SetEnabled(bool Value)
		{
			if(Value != FEnabled)
			{
				if (Value)
				{
					StartThread();
				}
				else
				{
					StopThread(false);
				}

				FEnabled = Value;
			}
		}

		public TElStandardGlobalLogger()
			: base()
		{
			FList = new ArrayList();
			FListLock = new TElSharedResource();
			// The worker polls every 5000 ms by default.
			FUpdateTime = 5000;
			FDestination = TSBTraceDestination.tdDefault;
		}

		/// <summary>
		/// Stops the worker without waiting, then frees the entries it did not pick up. Entries
		/// already in the trailing list are flushed by the worker itself.
		/// </summary>
		public override void Destroy()
		{
			StopThread(false);
			ClearList();
			object Obj = FList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FList = null;
			Obj = FListLock;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FListLock = null;
			base.Destroy();
		}

		public int UpdateTime
		{
			get { return FUpdateTime; }
			set { FUpdateTime = value; }
		}

		public TSBTraceDestination Destination
		{
			get { return FDestination; }
			set { FDestination = value; }
		}

		public string Filename
		{
			get { return FFilename; }
			set { FFilename = value; }
		}
	}

	/// <summary>
	/// Base logger whose InternalLogEntry does nothing. LogEntry forwards to it only while the
	/// logger is enabled.
	/// </summary>
	public class TElCustomGlobalLogger : TSBDisposableBase
	{
		protected internal bool FEnabled;
		protected internal TSBGlobalLoggerLevel FLogLevel;

		protected internal virtual void InternalLogEntry(TSBGlobalLoggerLevel Level, string Source, string Line) { }

		protected internal virtual void SetEnabled(bool Value) { FEnabled = Value; }

		public TElCustomGlobalLogger()
			: base()
		{
			FEnabled = false;
			// A new logger starts disabled, with glmNone as its level.
			FLogLevel = TSBGlobalLoggerLevel.glmNone;
		}

		public override void Destroy() { base.Destroy(); }

		public void LogEntry(TSBGlobalLoggerLevel Level, string Source, string Line)
		{
			if (FEnabled)
			{
				InternalLogEntry(Level, Source, Line);
			}
		}

		public bool Enabled
		{
			get { return FEnabled; }
			set { SetEnabled(value); }
		}

		public TSBGlobalLoggerLevel LogLevel
		{
			get { return FLogLevel; }
			set { FLogLevel = value; }
		}
	}
}
