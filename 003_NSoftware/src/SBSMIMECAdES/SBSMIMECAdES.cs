using SBSMIMESignatures;

namespace SBSMIMECAdES
{
	public class Unit : SBSMIMECAdES.__Global
	{
	}

	public class __Global
	{
	}

}
