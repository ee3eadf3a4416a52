/*
 * Declares a delegate type that takes one char and returns a bool.
 */
namespace SBXMLCore
{
using SBConstants;
using SBLists;
using SBStringList;
using SBSharedResource;
using SBRDN;
#nullable disable
public delegate bool TElXMLValidationFunc(char c);
#nullable restore
#pragma warning restore
}
