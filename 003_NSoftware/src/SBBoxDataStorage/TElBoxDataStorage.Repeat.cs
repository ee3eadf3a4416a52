using SBHTTPSClient;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage
	{
		public TElHTTPSClient HTTPClient
		{
			get { return FHttpClient; }
			set { SetHttpClient(value); }
		}
	}
}
