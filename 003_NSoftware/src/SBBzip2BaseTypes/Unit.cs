/*
 * Declares an empty class deriving from __Global, adding no members.
 */
using SBBzip2Utils;

namespace SBBzip2BaseTypes
{
	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}
}
