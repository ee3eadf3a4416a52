/*
 * Runs an SSH public key server over an SSH subsystem channel. Initialize creates a default
 * TElSSHPublicKeyServer when none was given, routes its OnReceive and OnSend events to this
 * handler's ReceiveData and SendData, and opens it. Execute then polls the channel and hands
 * pending input to the server, which reads it back through those events. NFinalize closes the
 * server. Initialize must run before Execute, since Execute uses FServer directly.
 */
using System;
using SBUtils;
using SBConstants;
using SBSSHCommon;
using SBSSHHandlers;
using SBSSHPubKeyCommon;
using System.Drawing;
using SBX509;
using SBCustomCertStorage;
using SBSSHPubKeyServer;


namespace SBSSHPubKeyHandler
{
	public class TElPublicKeySSHSubsystemHandler  : TElCustomSSHSubsystemHandler
	{
		protected TElSSHPublicKeyServer FServer;
		
		protected bool FServerOwned;

		/// <summary>
		/// Copies up to MaxSize pending channel bytes to the start of Buffer and reports how many
		/// were read in Written.
		/// </summary>
		private void PubKeyServerReceive(object Sender, ref byte[] Buffer, int MaxSize, ref int Written)
		{
			Written = ReceiveData(ref Buffer, 0, MaxSize);
		}

		private void PubKeyServerSend(object Sender, byte[] Buffer, int Offset, int Size)
		{
			SendData(Buffer, Offset, Size);
		}

		protected override void Execute()
		{
			while ((!Terminated() && Connected))
			{
				// Blocks for a bounded time so termination and disconnection are rechecked between
				// waits.
				WaitForInputData(100);
				if ((Terminated() || (!Connected)))
				{
					break;
				}
				// This loop ends only as DataAvailable drains the input through
				// PubKeyServerReceive, which lowers ReceiveLength.
				while (this.ReceiveLength() > 0)
				{
					FServer.DataAvailable();
				}
			}
		}

		protected override void Initialize()
		{
			if (FServer == null)
			{
				// Reached when neither the constructor nor the Server property supplied a server.
				SetServer(new TElSSHPublicKeyServer(null));
			}
			if (FServer != null)
			{
				FServer.OnReceive += new TSBSSHPublicKeyReceiveEvent(PubKeyServerReceive);
				FServer.OnSend += new TSBSSHPublicKeySendEvent(PubKeyServerSend);
				FServer.Open();
			}
			else
			{
	throw new SBSSHPubKeyCommon.EElSSHPublicKeyError("Server was not assigned");			}
		}

		protected override void NFinalize()
		{
			if (FServer != null)
			{
				FServer.Close();
			}
		}

		protected void SetServer(TElSSHPublicKeyServer Value)
		{
			if (FServer != Value)
			{
				FServer = Value;
			}
		}

		public override TSBSSHSubsystemHandlerType HandlerType()
		{
			TSBSSHSubsystemHandlerType result = TSBSSHSubsystemHandlerType.shtSynchronous;
			return result;
		}

		public TElPublicKeySSHSubsystemHandler()
			: this(null, true)
		{
		}

		public TElPublicKeySSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed)
			: base(Connection, Delayed)
		{
		}

		public TElPublicKeySSHSubsystemHandler(TElSSHTunnelConnection Connection, bool Delayed, TElSSHPublicKeyServer AServer)
			: base(Connection, Delayed)
		{
			// A null AServer leaves FServer unset, so Initialize builds a default server.
			if (AServer != null)
			{
				FServer = AServer;
			}
		}

		// Properties
		public TElSSHPublicKeyServer Server
		{
			get{return FServer;}
			set{ SetServer(value); }
		} // property Server

		public override TElCustomSSHSubsystemHandler.MetaClass GetMetaClass()
		{
			return TElPublicKeySSHSubsystemHandler.MetaClass.Instance;
		}

		/// <summary>
		/// Factory that creates this handler type; Instance is the shared copy, and the protected
		/// constructor limits creating more to subclasses.
		/// </summary>
		public new class MetaClass : TElCustomSSHSubsystemHandler.MetaClass
		{
			new public static readonly TElPublicKeySSHSubsystemHandler.MetaClass Instance = new TElPublicKeySSHSubsystemHandler.MetaClass();

			protected MetaClass() 
			{
			}

			public override Type ActualType()
			{
				return typeof(TElPublicKeySSHSubsystemHandler);
			}

			public override Object @new()
			{
				return new TElPublicKeySSHSubsystemHandler();
			}

			public override Object @new(TElSSHTunnelConnection Connection, bool Delayed)
			{
				return new TElPublicKeySSHSubsystemHandler(Connection, Delayed);
			}

			public virtual Object @new(TElSSHTunnelConnection Connection, bool Delayed, TElSSHPublicKeyServer AServer)
			{
				return new TElPublicKeySSHSubsystemHandler(Connection, Delayed, AServer);
			}
		}
	}
}
