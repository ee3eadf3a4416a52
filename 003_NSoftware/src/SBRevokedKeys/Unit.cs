/*
 * Declares an empty Unit class whose members all come from __Global.
 */
using SBUtils;
using SBTypes;
using SBDataConvTypes;
using SBAsn1Tree;
using SBAsn1;
using SBConstants;

namespace SBRevokedKeys
{
	public class Unit : __Global
	{
	}
}
