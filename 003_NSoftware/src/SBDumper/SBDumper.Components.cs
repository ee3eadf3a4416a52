/*
 * Buffers diagnostic events in memory and later writes them out as text lines. Every Write*
 * overload turns its content into bytes, records the calling thread's ID and passes everything to
 * RegisterEvent. RegisterEvent runs FilterEvent (level, filter rules, then the OnFilterEvent
 * handler) and then, under the FCS lock, applies the event cap, the rotation mode and the
 * before/after/bounced handlers, calling Flush when the flush mode asks for it. Both Flush
 * overloads take all buffered events out under FCS, format them, write them out and free them.
 * Destroy calls Reset and then frees the list, both locks and the filters, so no other method may
 * run after it.
 */
using System;
using SBStrUtils;
using SBSharedResource;
using SBUtils;
using SBStringList;
using System.IO;
using SBStreams;
using SBLists;
using SBBaseClasses;

namespace SBDumper
{
	public class TElDumper : TSBDisposableBase
	{
		/// <summary>
		/// Guards FEvents: RegisterEvent, Reset and both Flush overloads take it as writer before
		/// reading or changing the list.
		/// </summary>
		protected TElSharedResource FCS;
		/// <summary>
		/// Held only by Flush() while it writes to the console, file, debugger and system log. Two
		/// concurrent Flush() calls therefore never interleave their output; Flush(Stream) does not
		/// take this lock.
		/// </summary>
		protected TElSharedResource FFileCS;
		/// <summary>
		/// Buffered TElDumperEvent objects in arrival order, with index 0 the oldest. An event
		/// removed from this list is disposed or freed by the code that removes it.
		/// </summary>
		protected ArrayList FEvents;
		protected TSBDumperDetailLevel FLevel;
		protected TSBDumperBeforeEventRegisteredEvent FOnBeforeEventRegistered;
		protected TSBDumperAfterEventRegisteredEvent FOnAfterEventRegistered;
		protected TSBDumperEventBouncedEvent FOnEventBounced;
		protected TSBDumperEventFilteredOutEvent FOnEventFilteredOut;
		protected TSBDumperFilterEventEvent FOnFilterEvent;
		protected string FDumpFile;
		protected TElStringList FFilters;
		/// <summary>
		/// A negative value (the default is -1) means no cap. Zero bounces every event that passes
		/// the filter, and a positive value is the cap RegisterEvent enforces.
		/// </summary>
		protected int FMaxEventCount;
		protected TSBDumperRotationMode FRotationMode;
		protected TSBDumperFlushMode FFlushMode;
		protected bool FIncludeTime;
		protected bool FIncludeLevel;
		protected bool FIncludePackage;
		protected bool FIncludeModule;
		protected bool FIncludeClass;
		protected bool FIncludeMethod;
		protected bool FIncludeThreadID;
		protected bool FIncludeObjectID;
		protected bool FIncludeContentType;
		protected bool FIncludeContent;
		protected bool FDumpToFile;
		protected bool FDumpToSystemLog;
		protected bool FDumpToConsole;
		protected bool FDumpToDebugger;

		/// <summary>
		/// An event passes the level check only when its level is at or below this one in enum
		/// order. With ddlNone every event fails the check, though OnFilterEvent can still accept
		/// it.
		/// </summary>
		public TSBDumperDetailLevel Level { get => FLevel; set => FLevel = value; }

		/// <summary>
		/// Each entry has the form "operation:value", for example "exclude-class: TElFoo". Both
		/// sides are trimmed and compared case-insensitively; entries without a colon or with an
		/// unknown operation are skipped.
		/// </summary>
		public TElStringList Filters => FFilters;

		public int MaxEventCount { get => FMaxEventCount; set => FMaxEventCount = value; }

		public TSBDumperRotationMode RotationMode { get => FRotationMode; set => FRotationMode = value; }

		public TSBDumperFlushMode FlushMode { get => FFlushMode; set => FFlushMode = value; }

		public string DumpFile { get => FDumpFile; set => FDumpFile = value; }

		public bool DumpToFile { get => FDumpToFile; set => FDumpToFile = value; }

		public bool DumpToSystemLog { get => FDumpToSystemLog; set => FDumpToSystemLog = value; }

		public bool DumpToConsole { get => FDumpToConsole; set => FDumpToConsole = value; }

		public bool DumpToDebugger { get => FDumpToDebugger; set => FDumpToDebugger = value; }

		public bool IncludeTime { get => FIncludeTime; set => FIncludeTime = value; }

		public bool IncludeLevel { get => FIncludeLevel; set => FIncludeLevel = value; }

		public bool IncludePackage { get => FIncludePackage; set => FIncludePackage = value; }

		public bool IncludeModule { get => FIncludeModule; set => FIncludeModule = value; }

		public bool IncludeClass { get => FIncludeClass; set => FIncludeClass = value; }

		public bool IncludeMethod { get => FIncludeMethod; set => FIncludeMethod = value; }

		public bool IncludeThreadID { get => FIncludeThreadID; set => FIncludeThreadID = value; }

		public bool IncludeObjectID { get => FIncludeObjectID; set => FIncludeObjectID = value; }

		public bool IncludeContentType { get => FIncludeContentType; set => FIncludeContentType = value; }

		public bool IncludeContent { get => FIncludeContent; set => FIncludeContent = value; }

		public TSBDumperBeforeEventRegisteredEvent OnBeforeEventRegistered
		{
			get
			{
				return FOnBeforeEventRegistered;
			}

			set
			{
				FOnBeforeEventRegistered = value;
			}
		}


		public TSBDumperAfterEventRegisteredEvent OnAfterEventRegistered
		{
			get
			{
				return FOnAfterEventRegistered;
			}

			set
			{
				FOnAfterEventRegistered = value;
			}
		}


		public TSBDumperEventBouncedEvent OnEventBounced
		{
			get
			{
				return FOnEventBounced;
			}

			set
			{
				FOnEventBounced = value;
			}
		}


		public TSBDumperFilterEventEvent OnFilterEvent
		{
			get
			{
				return FOnFilterEvent;
			}

			set
			{
				FOnFilterEvent = value;
			}
		}


		public TSBDumperEventFilteredOutEvent OnEventFilteredOut
		{
			get
			{
				return FOnEventFilteredOut;
			}

			set
			{
				FOnEventFilteredOut = value;
			}
		}


		/// <summary>
		/// Returns true when the event should be buffered. Filter rules are tried in list order and
		/// the first rule whose value matches decides: an exclude match gives false, an include
		/// match gives true. If the scan ends with no match, the result is true only when no
		/// include rule was seen.
		/// </summary>
		protected bool FilterEvent(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod,
			byte[] Content, TSBDumperContentType ContentType)
		{
			int i = 0, Index = 0;
			string Operation = "", Str = "";
			bool HasExcludeFilter = false;
			bool HasIncludeFilter = false;
			bool Result = false;
			// Example: with filters "exclude-class:TA" then "include-module:M", class ta stops at
			// the first rule with false. Class TB in module m matches the second rule and gives
			// true. Class TB in module X ends the loop with an include rule seen, so it gives
			// false.
			if (FLevel != TSBDumperDetailLevel.ddlNone && Level <= FLevel)
			{
				HasExcludeFilter = false;
				HasIncludeFilter = false;
				for (Index = 0; Index <= FFilters.Count - 1; Index++)
				{
					// The split is made at the first colon, so any later colons stay part of the
					// value.
					i = SBStrUtils.__Global.StringIndexOf(FFilters[Index], ':');
					if (i < 0)
						continue;
					Operation =
						SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(FFilters[Index], 0,
							i - 0)));
					Str = SBStrUtils.__Global.StringToLower(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(FFilters[Index], i + 1)));
					if (SBStrUtils.__Global.StringEquals(Operation, "exclude-package"))
					{
						HasExcludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourcePackage)))
							break;
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "exclude-module"))
					{
						HasExcludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceModule)))
							break;
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "exclude-class"))
					{
						HasExcludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceClass)))
							break;
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "exclude-method"))
					{
						HasExcludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceMethod)))
							break;
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "include-package"))
					{
						HasIncludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourcePackage)))
						{
							Result = true;
							break;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "include-module"))
					{
						HasIncludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceModule)))
						{
							Result = true;
							break;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "include-class"))
					{
						HasIncludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceClass)))
						{
							Result = true;
							break;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(Operation, "include-method"))
					{
						HasIncludeFilter = true;
						if (SBStrUtils.__Global.StringEquals(Str, SBStrUtils.__Global.StringToLower(SourceMethod)))
						{
							Result = true;
							break;
						}
					}
				}

				// HasIncludeFilter only counts include rules reached before the loop stopped. If
				// none was reached and no exclude rule matched, the result becomes true.
				if (!HasIncludeFilter && Index >= FFilters.Count)
				{
					Result = true;
				}
			}

			// The handler gets the final say through the ref parameter, and it runs even when the
			// level check already rejected the event.
			if (FOnFilterEvent != null)
			{
				FOnFilterEvent(this, Level, SourcePackage, SourceModule, SourceClass,
					SourceMethod,
					Content, ContentType, ref Result);
			}

			return Result;
		}


		/// <summary>
		/// An accepted event ends in exactly one of two ways: it is added to FEvents, or it is
		/// reported as bounced and freed. A rejected event is never built; only OnEventFilteredOut
		/// is told about it.
		/// </summary>
		protected void RegisterEvent(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod,
			byte[] Content, TSBDumperContentType ContentType, string ThreadID, string ObjectID)
		{
			TElDumperEvent Evt = null;
			if (FilterEvent(Level, SourcePackage, SourceModule, SourceClass, SourceMethod, Content, ContentType))
			{
				// The Include* settings are taken into the event's flags now, so changing them
				// later does not alter events already buffered.
				Evt = new TElDumperEvent(Level, SourcePackage, SourceModule, SourceClass, SourceMethod, Content, ContentType,
					ThreadID, ObjectID, GetFlags());
				FCS.WaitToWrite();
				try
				{
					bool Bounced = false;
					// A before-registered handler that sets its ref flag to true vetoes the event,
					// which is then treated as bounced.
					if (DoBeforeEventRegistered(Evt))
					{
						// The cap applies only when it is positive and the buffer is full; one
						// slot is freed first, so the count never goes above the cap.
						if (FMaxEventCount > 0 && FEvents.Count >= FMaxEventCount)
						{
							// Drops the oldest event. Example: with a cap of 3 and events A,B,C
							// buffered, D leaves B,C,D.
							if (FRotationMode == TSBDumperRotationMode.drmDeleteOlder)
							{
								try
								{
									((TElDumperEvent) FEvents[0]).Dispose();
								}
								finally
								{
									FEvents.RemoveAt(0);
								}
							}
							else if (FRotationMode == TSBDumperRotationMode.drmKeepOlder)
							{
								// Drops the most recently stored event, so the earliest ones stay.
								// Example: with a cap of 3 and A,B,C buffered, D leaves A,B,D.
								try
								{
									((TElDumperEvent) FEvents[FEvents.Count - 1]).Dispose();
								}
								finally
								{
									FEvents.RemoveAt(FEvents.Count - 1);
								}
							}
							else
							{
								// drmNoRotation, or any other mode, refuses new events once the
								// buffer is full.
								Bounced = true;
							}
						}
						else if (FMaxEventCount == 0)
						{
							// A cap of zero bounces every event that reaches this point.
							Bounced = true;
						}

						if (!Bounced)
						{
							FEvents.Add(Evt);
							DoAfterEventRegistered(Evt);
						}

						// With dfmUponReachingMaxCount, the buffer is flushed once it reaches the cap.
						// Example: with a cap of 100, adding the 100th event triggers Flush.
						if (FFlushMode == TSBDumperFlushMode.dfmImmediateFlush ||
							      (FFlushMode == TSBDumperFlushMode.dfmUponReachingMaxCount && FMaxEventCount > 0 &&
							       FEvents.Count >= FMaxEventCount))
							Flush();
					}
					else
					{
						Bounced = true;
					}

					if (Bounced)
					{
						// The bounced event is freed right after this call, so an OnEventBounced
						// handler must not keep a reference to it.
						DoEventBounced(Evt);
						object EvtObj = Evt;
						SBUtils.__Global.FreeAndNil(ref EvtObj);
						Evt = (TElDumperEvent) EvtObj;
					}
				}
				finally
				{
					FCS.Done();
				}
			}
			else
				DoEventFilteredOut(Level, SourcePackage, SourceModule, SourceClass, SourceMethod, Content, ContentType,
					ThreadID, ObjectID);
		}

		/// <summary>
		/// Returns true when registration should go ahead. With no handler the flag stays false, so
		/// the result is true.
		/// </summary>
		protected bool DoBeforeEventRegistered(TElDumperEvent Evt)
		{
			bool Result = false;
			if (FOnBeforeEventRegistered != null)
			{
				FOnBeforeEventRegistered(this, Evt, ref Result);
			}

			return !Result;
		}


		protected void DoAfterEventRegistered(TElDumperEvent Evt)
		{
			if (FOnAfterEventRegistered != null)
			{
				FOnAfterEventRegistered(this, Evt);
			}
		}


		protected void DoEventBounced(TElDumperEvent Evt)
		{
			if (FOnEventBounced != null)
			{
				FOnEventBounced(this, Evt);
			}
		}


		protected void DoEventFilteredOut(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod,
			byte[] Content, TSBDumperContentType ContentType, string ThreadID, string ObjectID)
		{
			if (FOnEventFilteredOut != null)
			{
				FOnEventFilteredOut(this, Level, SourcePackage, SourceModule, SourceClass,
					SourceMethod,
					Content, ContentType, ThreadID, ObjectID);
			}
		}


		/// <summary>
		/// Formats the current thread's ID as 8 hex digits. The Write* methods call it on the
		/// writing thread, so the stored ID is the writer's and not that of whichever thread later
		/// flushes.
		/// </summary>
		protected string GetThreadID()
		{
			string result = SBUtils.__Global.IntToHex((int) SBUtils.__Global.GetCurrentThreadID(), 8);
			return result;
		}


		/// <summary>
		/// Packs the Include* switches into a bit mask that is stored with each event. Example:
		/// only IncludeTime and IncludeContent set gives 1 | 256 = 257, and all switches set give
		/// 1023.
		/// </summary>
		protected UInt32 GetFlags()
		{
			UInt32 result = 0;
			if (FIncludeTime)
				result = (result | 1u);
			if (FIncludeLevel)
				result = (result | 2u);
			if (FIncludePackage)
				result = (result | 4u);
			if (FIncludeModule)
				result = (result | 8u);
			if (FIncludeClass)
				result = (result | 16u);
			if (FIncludeMethod)
				result = (result | 32u);
			if (FIncludeThreadID)
				result = (result | 64u);
			// ObjectID uses bit 512, above ContentType (128) and Content (256), so the bit values
			// do not follow the order of the checks.
			if (FIncludeObjectID)
				result = (result | 512u);
			if (FIncludeContentType)
				result = (result | 128u);
			if (FIncludeContent)
				result = (result | 256u);
			return result;
		}


		/// <summary>
		/// Creates a new instance of TElDumper
		/// </summary>
		public TElDumper()
		{
			FCS = new TElSharedResource();
			FFileCS = new TElSharedResource();
			FEvents = new ArrayList();
			// Defaults are no cap, no rotation and manual flushing, so events pile up until Flush
			// is called.
			FMaxEventCount = -1;
			FRotationMode = TSBDumperRotationMode.drmNoRotation;
			FDumpFile = "";
			// The file sink is on, but DumpFile is empty, so Flush() writes nothing to a file
			// until DumpFile is set.
			FDumpToFile = true;
			FDumpToSystemLog = false;
			FDumpToConsole = false;
			FDumpToDebugger = false;
			FFlushMode = TSBDumperFlushMode.dfmManual;
			FFilters = new TElStringList();
			FIncludeTime = true;
			FIncludeLevel = true;
			FIncludePackage = true;
			FIncludeModule = true;
			FIncludeClass = true;
			FIncludeMethod = true;
			FIncludeThreadID = true;
			FIncludeObjectID = true;
			FIncludeContentType = true;
			FIncludeContent = true;
		}

		public TElDumper(string DumpFile, bool ClearOnStart = false)
		{
			FCS = new TElSharedResource();
			FFileCS = new TElSharedResource();
			FEvents = new ArrayList();
			FFilters = new TElStringList();
			FMaxEventCount = -1;
			FRotationMode = TSBDumperRotationMode.drmNoRotation;
			FFlushMode = TSBDumperFlushMode.dfmManual;
			FIncludeTime = true;
			FIncludeLevel = true;
			FIncludePackage = true;
			FIncludeModule = true;
			FIncludeClass = true;
			FIncludeMethod = true;
			FIncludeThreadID = true;
			FIncludeObjectID = true;
			FIncludeContentType = true;
			FIncludeContent = true;
			FDumpFile = DumpFile;
			FDumpToFile = true;
			FDumpToSystemLog = false;
			FDumpToConsole = false;
			FDumpToDebugger = false;
			if ((FDumpFile != null ? FDumpFile.Length : 0) > 0)
			{
				// Opening with FileMode.Create and freeing the stream at once leaves an empty
				// file: it truncates an existing one when ClearOnStart is set, or creates a
				// missing one.
				if (ClearOnStart || (!File.Exists(DumpFile)))
				{
					try
					{
						FileStream Strm = new FileStream(DumpFile, FileMode.Create);
						object StrmObj = Strm;
						SBUtils.__Global.FreeAndNil(ref StrmObj);
						Strm = (FileStream) StrmObj;
					}
					catch (Exception ex)
					{
						// A failure to create the file is rethrown only when
						// DefaultExceptionHandler returns true; otherwise construction goes on
						// without the file.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
					}
				}
			}
		}

		/// <summary>
		/// Destroys an instance of TElDumper
		/// </summary>
		public override void Destroy()
		{
			// Reset must run first because it needs FCS and FEvents, which are freed just after
			// it.
			this.Reset();
			object Obj = FEvents;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEvents = (SBLists.ArrayList) Obj;
			Obj = FCS;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCS = (SBSharedResource.TElSharedResource) Obj;
			Obj = FFileCS;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FFileCS = (SBSharedResource.TElSharedResource) Obj;
			Obj = FFilters;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FFilters = (SBStringList.TElStringList) Obj;
			base.Destroy();
		}
		
		public void Reset()
		{
			FCS.WaitToWrite();
			try
			{
				try
				{
					for (int i = 0; i <= FEvents.Count - 1; i++)
					{
						((TElDumperEvent) FEvents[i]).Dispose();
					}
				}
				finally
				{
					// Clearing in finally empties the list even if disposing an event throws
					// part-way.
					FEvents.Clear();
				}
			}
			finally
			{
				FCS.Done();
			}
		}
		
		public void Flush(Stream Stream)
		{
			// Copies the buffered events out under FCS and clears the buffer, so other threads can
			// keep registering events while this stream is written. Output ignores the sink
			// settings and FFileCS.
			ArrayList NewEventStorage = new ArrayList();
			try
			{
				FCS.WaitToWrite();
				try
				{
					for (int i = 0; i <= FEvents.Count - 1; i++)
					{
						NewEventStorage.Add(FEvents[i]);
					}

					FEvents.Clear();
				}
				finally
				{
					FCS.Done();
				}
				for (int i = 0; i <= NewEventStorage.Count - 1; i++)
				{
					// Each event becomes one UTF-8 line ending in CR LF.
					string Str = ((TElDumperEvent) NewEventStorage[i]).SaveToString() + "\r\n";
					byte[] TextBin = SBStrUtils.__Global.StrToUTF8(Str);
					Stream.Write(TextBin, 0, TextBin != null ? TextBin.Length : 0);
				}
			}
			finally
			{
				// The taken events are freed even when a write throws, so events not yet written
				// at that point are lost and not put back.
				for (int i = 0; i <= NewEventStorage.Count - 1; i++)
				{
					((TElDumperEvent) NewEventStorage[i]).Free();
				}

				object StorageObj = NewEventStorage;
				SBUtils.__Global.FreeAndNil(ref StorageObj);
				NewEventStorage = (ArrayList) StorageObj;
			}
		}
		
		public void Flush()
		{
			// Takes the buffered events out the same way as Flush(Stream), then sends one
			// formatted string per event to every enabled sink.
			ArrayList NewEventStorage = new ArrayList();
			TElStringList Strings = null;
			object Obj;
			try
			{
				FCS.WaitToWrite();
				try
				{
					for (int i = 0; i <= FEvents.Count - 1; i++)
					{
						NewEventStorage.Add(FEvents[i]);
					}

					FEvents.Clear();
				}
				finally
				{
					FCS.Done();
				}
				Strings = new TElStringList();
				try
				{
					for (int i = 0; i <= NewEventStorage.Count - 1; i++)
					{
						// Formatting happens before FFileCS is taken, so that lock is held only
						// while output is written.
						Strings.Add(((TElDumperEvent) NewEventStorage[i]).SaveToString());
					}
					
					FFileCS.WaitToWrite();
					try
					{
						// Sinks are written in a fixed order: console, file, debugger, system log.
						if (FDumpToConsole)
						{
							__Global.WriteStringsToConsole(Strings);
						}

						// The file is written only when both DumpToFile is on and DumpFile is
						// non-empty.
						if (FDumpToFile && ((FDumpFile != null ? FDumpFile.Length : 0) > 0))
						{
							__Global.WriteStringsToFile(Strings, FDumpFile);
						}
						
						if (FDumpToDebugger)
						{
							__Global.WriteStringsToDebugger(Strings);
						}
						
						if (FDumpToSystemLog)
						{
							__Global.WriteStringsToSystemLog(Strings);
						}
					}
					finally
					{
						FFileCS.Done();
					}
				}
				finally
				{
					Obj = Strings;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Strings = (TElStringList) Obj;
				}
			}
			finally
			{
				for (int i = 0; i <= NewEventStorage.Count - 1; i++)
				{
					((TElDumperEvent) NewEventStorage[i]).Free();
				}

				Obj = NewEventStorage;
				SBUtils.__Global.FreeAndNil(ref Obj);
				NewEventStorage = (ArrayList) Obj;
			}
		}

		public void BeginSubsection()
		{
			
		}
		
		public void EndSubsection()
		{
			
		}

		public void WriteBinary(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, Stream Content)
		{
			byte[] ContentBin;
			// The stream's position is saved and restored, so the caller's stream is left where it
			// was after its content has been read.
			System.Int32 PrevPosition = (int)(SBStreams.__Global.StreamPosition(Content));
			ContentBin = SBStreams.__Global.StreamReadAll(Content);
			SBStreams.__Global.SetStreamPosition(Content, PrevPosition);
			WriteBinary(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod,
				ContentBin, 0, ContentBin != null ? ContentBin.Length : 0);
		}


		public void WriteBinary(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, Stream Content)
		{
			WriteBinary(Level, "", SourcePackage, SourceModule, SourceClass, SourceMethod, Content);
		}


		public void WriteBinary(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, UInt32[] Arr, int StartIndex, int Count)
		{
			// The whole array is turned into bytes, 4 per element, in the machine's native byte
			// order. StartIndex and Count count elements, so StartIndex 2 and Count 3 pass bytes 8
			// through 19 (offset 8, length 12).
			byte[] shortInt4 = new Byte [Arr.Length * 4];
			Buffer.BlockCopy(Arr, 0, shortInt4, 0, Arr.Length * 4);
			WriteBinary(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod,
				shortInt4, StartIndex * 4, Count * 4);
		}


		public void WriteBinary(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, UInt32[] Arr, int StartIndex, int Count)
		{
			WriteBinary(Level, "", SourcePackage, SourceModule, SourceClass, SourceMethod, Arr, StartIndex, Count);
		}


		public void WriteBinary(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, byte[] Data, int StartIndex, int Count)
		{
			// The thread ID is taken here, on the calling thread, before filtering, and the slice
			// goes through CloneArray before it reaches the event.
			RegisterEvent(Level, SourcePackage, SourceModule, SourceClass, SourceMethod, SBUtils.__Global.CloneArray(Data, StartIndex, Count), TSBDumperContentType.dctBinary, GetThreadID(), ObjectID);
		}


		public void WriteBinary(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, byte[] Data, int StartIndex, int Count)
		{
			WriteBinary(Level, "", SourcePackage, SourceModule, SourceClass, SourceMethod, Data, StartIndex, Count);
		}


		public void WriteString(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, string Content)
		{
			// Text is stored as UTF-8 bytes and tagged dctString, so SaveToString can tell it
			// apart from binary content.
			RegisterEvent(Level, SourcePackage, SourceModule, SourceClass,
				SourceMethod, SBStrUtils.__Global.StrToUTF8(Content), TSBDumperContentType.dctString, GetThreadID(),
				ObjectID);
		}


		public void WriteString(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, string Content)
		{
			WriteString(Level, "", SourcePackage, SourceModule, SourceClass, SourceMethod, Content);
		}


		public void WriteException(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, Exception Ex)
		{
			// Writes up to three separate events: an error code only for ESecureBlackboxError,
			// then the message, then the stack trace. Each one goes through filtering and the cap
			// on its own, so some can bounce while others are kept.
			if (Ex is SBBaseClasses.ESecureBlackboxError)
			{
				WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, "Error Code: " + SBStrUtils.__Global.IntToStr((Ex as SBBaseClasses.ESecureBlackboxError).ErrorCode));
			}
			
			WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod,
				"Error Message: " + Ex.Message);
			WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod,
				"Error Stack Trace: " + Ex.StackTrace);
		}


		public void WriteException(TSBDumperDetailLevel Level, string SourcePackage, string SourceModule, string SourceClass,
			string SourceMethod, Exception Ex)
		{
			WriteException(Level, "", SourcePackage, SourceModule, SourceClass, SourceMethod, Ex);
		}
	}
}
