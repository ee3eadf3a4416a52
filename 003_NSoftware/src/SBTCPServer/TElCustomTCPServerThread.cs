/*
 * Abstract thread base for handling one client connection: a subclass supplies InternalExecute,
 * and Execute runs it, then raises the session-terminate event, then calls Cleanup. The nested
 * try/finally blocks make the event fire even when InternalExecute throws, and make Cleanup run
 * even when a handler throws. Address and Port read straight from the assigned socket, so Socket
 * must be set before either is read. MetaClass reports the type but cannot construct it.
 */
using System;
using SBBaseClasses;
using SBConstants;
using SBSocket;
using SBThreading;
using SBTypes;

namespace SBTCPServer
{
	/// <summary>
	/// Represents a customized descendant of Class, which carries 
	/// information about a thread, that processes client activity.
	/// </summary>
	public abstract class TElCustomTCPServerThread : TElThread
	{
		protected internal TElTCPServer FOwner;
		protected internal TElSocket FSocket;

		protected internal TNotifyEvent FOnSessionTerminate;

		protected internal abstract void InternalExecute();

		/// <summary>
		/// Empty by default, so overriding it is optional.
		/// </summary>
		protected internal virtual void Cleanup()
		{
		}

		protected override void Execute()
		{
			try
			{
				try
				{
					InternalExecute();
				}
				finally
				{
					// Handlers receive this thread as the sender.
					if (FOnSessionTerminate != null)
						FOnSessionTerminate(this);
				}
			}
			finally
			{
				Cleanup();
			}
		}

		protected string GetAddress()
		{
			string result = FSocket.RemoteIPAddress;
			return result;
		}

		protected int GetPort()
		{
			int result = FSocket.Port;
			return result;
		}

		public TElTCPServer Owner
		{
			get
			{
				return FOwner;
			}
			set
			{
				FOwner = value;
			}
		}
		

		public TElSocket Socket
		{
			get
			{
				return FSocket;
			}
			set
			{
				FSocket = value;
			}
		}
		

		public string Address
		{
			get
			{
				return GetAddress();
			}
		}
		

		public int Port
		{
			get
			{
				return GetPort();
			}
		}

		public event TNotifyEvent OnSessionTerminate
		{
			add
			{
				FOnSessionTerminate += value;
			}
			remove
			{
				FOnSessionTerminate -= value;
			}
		}

		public new class MetaClass : TElThread.MetaClass
		{
			// Class variable to store MetaClass instance.
			public static readonly MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElCustomTCPServerThread);
			}

			/// <summary>
			/// Always throws, since the abstract class has no instance to create.
			/// </summary>
			public override object @new(bool CreateSuspended)
			{
				throw new Exception("abstract method");
			}
		} // class MetaClass.

		
		public override TElThread.MetaClass GetMetaClass()
		{
			return TElCustomTCPServerThread.MetaClass.Instance;
		}

		
		protected TElCustomTCPServerThread(bool CreateSuspended) : base(CreateSuspended)
		{
		}
	}
}
