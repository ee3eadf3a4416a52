namespace SBXMLSOAPSecurity
{
	public partial class TElXMLWSSSignatureHandler
	{
		/// <summary>
		/// The token reference kind the handler writes: a direct reference to the security token
		/// (SBXMLWSSCore wsrtReference).
		/// </summary>
		protected const short rtDirectReference = SBXMLWSSCore.__Global.wsrtReference;
		protected const short rtKeyIdentifier = SBXMLWSSCore.__Global.wsrtKeyIdentifier;
		protected const short rtEmbedded = SBXMLWSSCore.__Global.wsrtEmbeddedReference;
		protected const int xeElement = SBXMLCore.__Global.ntElement;
	}
}
