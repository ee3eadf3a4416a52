/*
 * Declares an empty class Unit deriving from __Global, adding no members.
 */
using SBCustomCertStorage;
using SBConstants;
using SBFileStorage;
using SBUtils;
using SBUtilsCore;

namespace SBCompoundFile
{
	public class Unit : __Global
	{
	}
}
