// SBXMLSec additions that need SBXMLSec.__Global.
namespace SBXMLSec
{
	/// <summary>
	/// The unit's functions under the name Unit, as other units expose theirs.
	/// </summary>
	public class Unit : __Global
	{
	}
}
