/*
 * Unit exposes this namespace's shared constants by inheriting __Global.
 */
using SBUtils;
using SBCRLEx;
using SBTypes;

namespace SBCRLEx
{
	public class Unit: SBCRLEx.__Global
	{

	}
}
