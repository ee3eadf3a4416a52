/*
 * Exposes one check for hardware SHA-2 support, which here always returns false; Unit inherits it
 * through __Global.
 */
using System.Runtime.CompilerServices;
using SBSHA2Enh;
using SBDef;
using SBCrypto;
using SBDef;
using SBHashBase;
using SBSHA2;
using SBUtils;
using SBConstants;
using SBHelperFuncs;


namespace SBSHA2Enh
{
	public class __Global
	{
		public static bool IsHardwareSHA2Supported()
		{
			bool result = false;
			return result;
		}
	}
	
	public class Unit : __Global
	{
	}
}
