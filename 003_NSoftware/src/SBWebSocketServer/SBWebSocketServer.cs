using System;
using SBSSLCommon;
using SBWebSocketCommon;

namespace SBWebSocketServer
{
	/// <summary>
	/// Server end of a WebSocket connection carried by a TLS server control: frames it sends are
	/// not masked (mode 1).
	/// </summary>
	public class TElWebSocketServer : TElWebSocketBase
	{
		public new class MetaClass : TElWebSocketBase.MetaClass
		{
			public static readonly new MetaClass Instance = new MetaClass();

			protected MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElWebSocketServer);
			}

			public override object @new()
			{
				return new TElWebSocketServer();
			}

			public override object @new(TElSSLClass Control)
			{
				return new TElWebSocketServer(Control);
			}
		}

		public TElWebSocketServer() : base()
		{
			Mode = 1;
		}

		public TElWebSocketServer(TElSSLClass Control) : base(Control)
		{
			Mode = 1;
		}

		protected override void IntDoSend(byte[] Buffer)
		{
			if (FControl is SBSSLServer.TElSSLServer)
				((SBSSLServer.TElSSLServer)FControl).SendData(Buffer);
			else
				throw new EElWebSocketException(__Global.SWrongControl);
		}

		protected override void IntCloseControl(bool Silent)
		{
			if (FControl != null)
				FControl.Close(Silent);
		}

		public void DataAvailable()
		{
			if (FControl != null)
				FControl.DataAvailable();
		}

		public override TElWebSocketBase.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
