/*
 * Holds the PKCS#11 manager's error message texts as internal constants. Unit inherits them and
 * adds none of its own.
 */
namespace SBPKCS11Manager
{
	public class __Global
	{
		internal const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";
		internal const string SIndexOutOfBounds = "Index out of bounds";
		internal const string SObjectOwnerMustBeSpecified = "An owning ElPKCS11Manager for the object must be specified";
		internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";
	}
	
	public class Unit : __Global
	{
	}
}
