/*
 * Runs a repeating timer on a background task and raises OnTimer every Interval milliseconds while
 * enabled. TElTimer is the public face: it creates a TTimerThread on first enable, forwards its
 * ticks through HandleTimerEvent with itself as sender, and guards every change to FTimerThread
 * with the FTimerThreadCS shared resource. The Execute loop in TTimerThread waits on an
 * AutoResetEvent for the interval and fires when the wait times out; setting the event cuts a wait
 * short without firing. Disabling with RecreateThreads set also terminates and drops the thread,
 * so the next enable starts a new one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using SBBaseClasses;
using SBTypes;
using SBSharedResource;
using SBThreading;
using SBUtils;

namespace SBTimer
{
	public class TElTimer : TSBControlBase
	{
		protected internal TNotifyEvent FOnTimer;
		protected internal int FInterval;
		protected internal TTimerThread FTimerThread;
		protected internal bool FRecreateThreads;
		protected internal TElSharedResource FTimerThreadCS;
		
		protected internal void SetInterval(int Value)
		{
			if (Value != FInterval)
			{
				// The field is updated even when no thread exists yet, so CreateTimerIfNeeded
				// later passes on the stored value. A running thread uses the new value from its
				// next wait.
				FInterval = Value;
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
					{
						FTimerThread.Interval = Value;
					}
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		protected internal bool GetEnabled()
		{
			FTimerThreadCS.WaitToRead();
			try
			{
				if (FTimerThread != null)
				{
					// Reports false whenever no thread exists, because the thread is only created
					// on enable.
					return FTimerThread.Enabled;
				}
				else
				{
					return false;
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void SetEnabled(bool Value)
		{
			if (Value)
			{
				// Creation takes and releases the lock on its own; the lock is then taken again to
				// switch the thread on.
				CreateTimerIfNeeded();
				FTimerThreadCS.WaitToWrite();
				try
				{
					FTimerThread.Enabled = true;
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
			else
			{
				FTimerThreadCS.WaitToWrite();
				try
				{
					if (FTimerThread != null)
					{
						FTimerThread.Enabled = false;
						// With RecreateThreads true (the default), the thread is terminated and
						// released. With false, it stays alive and idles in the 500 ms sleep in
						// Execute until enabled again.
						if (FRecreateThreads)
						{
							KillTimer();
						}
					}
				}
				finally
				{
					FTimerThreadCS.Done();
				}
			}
		}

		protected internal void HandleTimerEvent(Object Sender)
		{
			if (FOnTimer != null)
			{
				// Runs on the timer task, not on the thread that enabled the timer, and passes the
				// TElTimer rather than the TTimerThread as sender.
				FOnTimer(this);
			}
		}

		protected internal void CreateTimerIfNeeded()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread == null)
				{
					FTimerThread = new TTimerThread();
					// The thread starts disabled, and FInterval is copied only when it is not 0.
					// With Interval 0, the thread keeps its own default of 1000 ms.
					FTimerThread.Enabled = false;
                    FTimerThread.FThread = new Task(FTimerThread.Execute);
					if (FInterval != 0)
					{
						FTimerThread.Interval = FInterval;
					}
					FTimerThread.OnTimer += new TNotifyEvent(HandleTimerEvent);
					FTimerThread.FThread.Start();
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}

		protected internal void KillTimer()
		{
			FTimerThreadCS.WaitToWrite();
			try
			{
				if (FTimerThread != null)
				{
					// Clearing the callback first stops any later tick from reaching this timer.
					// The task is not awaited: it ends on its own once Execute next checks
					// TerminateNow, which may be after its current wait or 500 ms sleep.
					FTimerThread.FOnTimer = null;
					FTimerThread.TerminateNow = true;
					FTimerThread = null;
				}
			}
			finally
			{
				FTimerThreadCS.Done();
			}
		}
		
		public TElTimer()
			: base()
		{
			FInterval = 1000;
			FRecreateThreads = true;
			FTimerThread = null;
			FTimerThreadCS = new TElSharedResource();
		}
		
		public override void Destroy()
		{
			if (FTimerThread != null)
			{
				KillTimer();
			}
			object timerThreadCS = FTimerThreadCS;
			SBUtils.__Global.FreeAndNil(ref timerThreadCS);
			FTimerThreadCS = (TElSharedResource)timerThreadCS;
			base.Destroy();
		}

		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}

		public bool Enabled
		{
			get
			{
				return GetEnabled();
			}
			set
			{
				SetEnabled(value);
			}
		}

		public bool RecreateThreads
		{
			get { return FRecreateThreads; }
			set { FRecreateThreads = value; }
		}
		
		public event TNotifyEvent OnTimer 
		{ 
			add 
			{ 
				FOnTimer = (TNotifyEvent)(Delegate.Combine(FOnTimer, value));
			}
			remove 
			{ 
				FOnTimer = (TNotifyEvent)(Delegate.Remove(FOnTimer, value));
			} 
		}
	}
	
	public class TTimerThread : TSBDisposableBase
	{
		internal Task FThread;
		internal AutoResetEvent FEvent;
		internal TNotifyEvent FOnTimer;
		internal TNotifyEvent FOnFinish;
		internal int FInterval;
		internal bool FTerminate;
		internal bool FEnabled;
		
		protected void DoTimer()
		{
			if (FOnTimer != null)
			{
				FOnTimer(this);
			}
		}

		protected void SetInterval(int Interval)
		{
			FInterval = Interval;
		}

		protected void SetEnabled(bool Value)
		{
			// Setting the event while enabled wakes a pending WaitOne early. WaitOne then returns
			// true, so no tick fires for that wake-up.
			if (!Value && FEnabled)
			{
				FEvent.Set();
			}
			
			if (Value)
			{
				FEvent.Reset();
			}
			FEnabled = Value;
		}

		protected bool GetEnabled()
		{
			bool result = FEnabled;
			return result;
		}
		
		public TTimerThread()
			: base()
		{
			// Created signaled, which is why SetEnabled(true) resets it; otherwise the first
			// WaitOne would return at once without a tick.
			FEvent = new AutoResetEvent(true);
			FInterval = 1000;
			FTerminate = false;
			FEnabled = false;
		}
		
		public override void Destroy()
		{
			FEnabled = false;
			base.Destroy();
			object timerEvent = FEvent;
			SBUtils.__Global.FreeAndNil(ref timerEvent);
			FEvent = (AutoResetEvent)timerEvent;
		}

		public void Execute()
		{
			while (!TerminateNow)
			{
				if (FEnabled)
				{
					if (!TerminateNow)
					{
						// A tick fires only when the wait times out and the thread is still
						// enabled, which covers a disable that lands just as the interval elapses.
						if (!FEvent.WaitOne(FInterval) && FEnabled)
						{
							DoTimer();
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					// While disabled, the loop polls every 500 ms, so after enabling, the first
					// interval wait may start up to half a second late.
					SBThreading.__Global.Sleep(500);
				}
			}
			// OnFinish is raised once the loop ends, on the task thread.
			if (FOnFinish != null)
			{
				FOnFinish(this);
			}
		}
		
		public event TNotifyEvent OnTimer 
		{ 
			add 
			{ 
				FOnTimer = (TNotifyEvent)(Delegate.Combine(FOnTimer, value));
			}
			remove 
			{ 
				FOnTimer = (TNotifyEvent)(Delegate.Remove(FOnTimer, value));
			} 
		}
		
		public event TNotifyEvent OnFinish 
		{ 
			add 
			{ 
				FOnFinish = (TNotifyEvent)(Delegate.Combine(FOnFinish, value));
			}
			remove 
			{ 
				FOnFinish = (TNotifyEvent)(Delegate.Remove(FOnFinish, value));
			} 
		}

		public int Interval
		{
			get
			{
				return FInterval;
			}
			set
			{
				SetInterval(value);
			}
		}

		public bool TerminateNow
		{
			get { return FTerminate; }
			set { FTerminate = value; }
		}

		public Task Thread
		{
			get { return FThread; }
			set { FThread = value; }
		}

		public bool Enabled
		{
			get
			{
				return GetEnabled();
			}
			set
			{
				SetEnabled(value);
			}
		}
	}
}
