/*
 * Gives the SBMIMEEnc.__Global members a public class named Unit.
 */
using SBMIMEStream;
namespace SBMIMEEnc
{
	public class Unit : SBMIMEEnc.__Global { }
}
