/*
 * Gives API objects a copy pattern: Clone and CloneObject make an instance through the overridable
 * CreateNew, then fill it from this object through Assign.
 */
using SBLicenseManager;

namespace SBLicenseManager
{
	public class ApiObject : sbx200s
	{
		public virtual void Assign(ApiObject source)
		{
		}
		
		public virtual ApiObject CreateNew()
		{
			sbx200jo.a();
			return null;
		}
		
		public virtual ApiObject CloneObject()
		{
			ApiObject copy = CreateNew();
			copy.Assign(this);
			return copy;
		}
		
		public object Clone()
		{
			return CloneObject();
		}
		
		public virtual string GetDescription()
		{
			return "";
		}
	}
}
