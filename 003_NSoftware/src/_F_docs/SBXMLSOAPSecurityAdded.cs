namespace SBXMLSOAPSecurity
{
	public partial class TElXMLWSSSignatureHandler
	{
		/// <summary>
		/// The token reference kind the handler writes: a direct reference to the security token
		/// (SBXMLWSSCore wsrtReference).
		/// </summary>
		protected const short rtDirectReference = SBXMLWSSCore.__Global.wsrtReference;
	}
}
