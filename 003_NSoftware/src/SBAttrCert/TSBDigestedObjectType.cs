/*
 * Lists which kind of object a digested-object value refers to; dotUnknown at 0 is the default.
 */
namespace SBAttrCert
{
	public enum TSBDigestedObjectType
	{ 
		dotUnknown,                  
		dotPublicKey,                
		dotPublicKeyCert             
	} 
}
