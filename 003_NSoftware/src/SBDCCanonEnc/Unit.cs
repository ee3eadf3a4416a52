/*
 * Declares Unit as an empty subclass of __Global with no members of its own.
 */
namespace SBDCCanonEnc
{
    public class Unit: __Global
	{
	}

}
