/*
 * Abstract base for KMIP transports. It holds the target host and port, a shared-resource object
 * for subclasses to lock with, and the response callback. Subclasses implement PerformRequest and
 * deliver replies through FOnGetResponse.
 */
using System;
using SBBaseClasses;
using SBSharedResource;
using System.IO;

namespace SBKMIPTransports
{
	public abstract class TElKMIPTransport : TSBDisposableBase
	{
		protected internal TElSharedResource FSharedResource;
		
		
		protected internal string FHost;
		
		
		protected internal int FPort;
		
		
		protected internal TSBKMIPGetResponseEvent FOnGetResponse;
		
		
		public abstract int PerformRequest(Stream Request);
		
		protected TElKMIPTransport() : base()
		{
		}
		
		public string Host
		{
			get
			{
				return FHost;
			}
			set
			{
				FHost = value;
			}
		}

		public int Port
		{
			get
			{
				return FPort;
			}
			set
			{
				FPort = value;
			}
		}

		public event TSBKMIPGetResponseEvent OnGetResponse
		{
			add
			{
				// Handlers are combined into one multicast delegate. Removing a handler that was
				// never added leaves it unchanged.
				FOnGetResponse = (TSBKMIPGetResponseEvent) Delegate.Combine(FOnGetResponse, value);
			}
			remove
			{
				FOnGetResponse = (TSBKMIPGetResponseEvent) Delegate.Remove(FOnGetResponse, value);
			}
		}
	}
}
