/*
 * Declares an empty Unit class that derives from the partial __Global class.
 */
using SBSMIMESignatures;

namespace SBSMIMECAdES
{
	public class Unit : SBSMIMECAdES.__Global
	{
	}

	public partial class __Global
	{
	}

}
