using SBUtils;

namespace SBAzureFileServiceDataStorage
{
	/// <include file='AssemblyDoc.xml' path='doc/file/class[@name="Unit"]/*' />
	public class Unit: __Global
	{
	}
}
