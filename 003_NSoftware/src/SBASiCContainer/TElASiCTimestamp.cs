/*
 * Models a timestamp as an ASiC signature kind, holding the TSP client used to get it and the
 * timestamp info obtained. The client is only referenced, while the info object is freed on
 * destruction.
 */
using SBUtils;
using SBTSPClient;

#pragma warning disable 1573
#pragma warning disable 1591

namespace SBASiCContainer
{
	public class TElASiCTimestamp : TElASiCSignature
	{
		protected internal TElCustomTSPClient FTSPClient;

		protected internal TElClientTSPInfo FTSPInfo;

		/// <summary>
		/// Chains to the client constructor with no client.
		/// </summary>
		public TElASiCTimestamp() : this((TElCustomTSPClient)null)
		{
		}

		public TElASiCTimestamp(TElCustomTSPClient Client)
		{
			FTSPClient = Client;
			FSignatureType = TSBASiCSignatureType.astTimestamp;
		}

		public override void Destroy()
		{
			object o;
			// The client is only dropped, not freed, because this object does not own it.
			FTSPClient = null;
			if (FTSPInfo != null)
			{
				o = FTSPInfo; SBUtils.__Global.FreeAndNil(ref o); FTSPInfo = (TElClientTSPInfo)o;
			}

			base.Destroy();
		}

		public TElCustomTSPClient TSPClient { get { return FTSPClient;} }

		/// <summary>
		/// An object assigned here is freed in Destroy.
		/// </summary>
		public TElClientTSPInfo TSPInfo
		{
			get { return FTSPInfo;}
			set { FTSPInfo = value;}
		}
	}

}
