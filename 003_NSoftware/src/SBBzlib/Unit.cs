/*
 * Declares an empty class deriving from SBBzip2Utils.__Global without adding members.
 */
using SBBzip2Utils;
using SBBaseClasses;
using SBConstants;
using SBUtils;

namespace SBBzlib
{
	public class Unit : SBBzip2Utils.__Global
	{
		public Unit() : base()
		{
		}
	}
}
