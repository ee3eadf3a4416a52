// TElSSLEnvironment (SBSSLCommon) stood at the end of SBSymmetricCrypto/SBSymmetricCrypto.StreamCiphers.cs; it is kept apart
// so the symmetric classes there can build before the SSL units it needs.
namespace SBSSLCommon
{
	using System;
	using SBBaseClasses;
	using SBSymmetricCrypto;

	/// <summary>
	/// This holds shared TLS settings and owns the byte-array manager and key-share provider it
	/// creates. Both are freed in Destroy, so references taken from the properties must not outlive
	/// it.
	/// </summary>
	public class TElSSLEnvironment : TSBDisposableBase
	{
		protected TElByteArrayManager FMemoryManager;
		protected TElSSLKeyShareProvider FKeyShareProvider;
		protected bool FEnableClientSideFFDHE;
		protected bool FGreedyHandshakeFragmentation;
		
		public TElSSLEnvironment() : base()
		{
			FMemoryManager = new TElByteArrayManager();
			FKeyShareProvider = new TElSSLKeyShareProvider();
			// Client-side finite-field Diffie-Hellman is off unless enabled, while greedy
			// handshake fragmentation is on by default.
			FEnableClientSideFFDHE = false;
			FGreedyHandshakeFragmentation = true;
		}
		
		public override void Destroy()
		{
			// FreeAndNil takes an object by reference, so each field is copied out and the result
			// is cast back. This leaves both fields null, which ReleaseArray relies on to detect
			// that the manager is gone.
			object obj = FMemoryManager;
			SBUtils.__Global.FreeAndNil(ref obj);
			FMemoryManager = (TElByteArrayManager)obj;
			obj = FKeyShareProvider;
			SBUtils.__Global.FreeAndNil(ref obj);
			FKeyShareProvider = (TElSSLKeyShareProvider)obj;
			// Base teardown runs only after the owned manager and key-share provider have been
			// freed.
			base.Destroy();
		}
		
		/// <summary>
		/// The array is passed by reference so the releasing routine can replace the caller's
		/// reference.
		/// </summary>
		public static void ReleaseArray(ref byte[] Arr)
		{
			// This falls back to the general release routine when no global environment exists or
			// its memory manager has already been freed, for example after Destroy. Callers can
			// therefore release arrays at any point in the environment's lifetime.
			if (__Global.G_SSLEnvironment != null && __Global.G_SSLEnvironment.FMemoryManager != null)
				__Global.G_SSLEnvironment.FMemoryManager.ReleaseArray(ref Arr);
			else
				SBUtils.__Global.ReleaseArray(ref Arr);
		}

		public TElSSLKeyShareProvider KeyShareProvider
		{
			get
			{
				return FKeyShareProvider;
			}
		}

		public TElByteArrayManager MemoryManager
		{
			get
			{
				return FMemoryManager;
			}
		}

		public bool EnableClientSideFFDHE
		{
			get
			{
				return FEnableClientSideFFDHE;
			}
			set
			{
				FEnableClientSideFFDHE = value;
			}
		}

		public bool GreedyHandshakeFragmentation
		{
			get
			{
				return FGreedyHandshakeFragmentation;
			}
			set
			{
				FGreedyHandshakeFragmentation = value;
			}
		}
	}
}
