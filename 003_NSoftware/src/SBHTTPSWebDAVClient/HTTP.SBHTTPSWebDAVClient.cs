/*
 * Declares the namespace SBHTTPSWebDAVClient with two empty classes, where Unit derives from
 * __Global.
 */
namespace SBHTTPSWebDAVClient
{
	public class __Global
	{
	}
	public class Unit : __Global
	{
	}
}
