using SBXML;
using SBXMLDefs;
using SBXMLCore;

namespace SBXMLSOAPCore
{
	/* Unit SBXMLSOAP */
	public class Unit : __Global
	{
	}
}
