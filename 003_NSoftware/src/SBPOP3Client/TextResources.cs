/*
 * Four static classes each hold one shared Value field, which is either a short or an array of
 * message ID or size records.
 */
namespace SBPOP3Client
{
	internal static class TSBPOP3Authorization
	{

		public static short Value;
	}

	internal static class TSBPOP3Authorizations
	{

		public static short Value;
	}

	internal static class TSBPOP3MessageIDList
	{

		public static TSBPOP3MessageID[] Value;
	}

	internal static class TSBPOP3MessageList
	{

		public static TSBPOP3MessageSize[] Value;
	}

}
