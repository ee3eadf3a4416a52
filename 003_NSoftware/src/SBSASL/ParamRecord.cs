/*
 * One name/value pair parsed from a DIGEST-MD5 challenge.
 */
namespace SBSASL
{
	internal class ParamRecord
	{
		public string Name;
		public string Value;
	}
}
