namespace SBXMLAdES
{
	/// <summary>
	/// Implements SignedAssertions list.
	/// </summary>
	public class TElXMLSignedAssertionsList : SBXMLAdES.TElXMLAnyTypeList
	{
		public TElXMLSignedAssertionsList() : base()
		{
		}
	}
}
