using System;
using SBSSLCommon;
using SBWebSocketCommon;

namespace SBWebSocketClient
{
	/// <summary>
	/// Client end of a WebSocket connection carried by a TLS client control: frames it sends are
	/// masked (mode 0), and the handshake key is 16 random bytes in Base64.
	/// </summary>
	public class TElWebSocketClient : TElWebSocketBase
	{
		public new class MetaClass : TElWebSocketBase.MetaClass
		{
			public static readonly new MetaClass Instance = new MetaClass();

			protected MetaClass() : base()
			{
			}

			public override System.Type ActualType()
			{
				return typeof(TElWebSocketClient);
			}

			public override object @new()
			{
				return new TElWebSocketClient();
			}

			public override object @new(TElSSLClass Control)
			{
				return new TElWebSocketClient(Control);
			}

			public virtual string CreateWebSocketKey()
			{
				byte[] Key = new byte[16];
				SBRandom.__Global.SBRndGenerate(Key, 0, Key.Length);
				return SBEncoding.__Global.Base64EncodeArray(Key, false);
			}
		}

		public TElWebSocketClient() : base()
		{
			Mode = 0;
		}

		public TElWebSocketClient(TElSSLClass Control) : base(Control)
		{
			Mode = 0;
		}

		protected override void IntDoSend(byte[] Buffer)
		{
			if (FControl is SBSSLClient.TElSSLClient)
				((SBSSLClient.TElSSLClient)FControl).SendData(Buffer);
			else
				throw new EElWebSocketException(__Global.SWrongControl);
		}

		protected override void IntCloseControl(bool Silent)
		{
			if (FControl != null)
				FControl.Close(Silent);
		}

		/// <summary>Hands the data the transport has ready to the control, which reports it back through OnData.</summary>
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
