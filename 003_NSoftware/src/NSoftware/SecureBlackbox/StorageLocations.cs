/*
 * Twelve public string constants with lower-case values; because they are const, callers compile
 * the values in, and SystemStore's value is system rather than its member name.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	using System;
	
	public class StorageLocations {
		public const string Unspecified = "unspecified";
		
		public const string Memory = "memory";
		
		public const string MemoryLegacy = "";
		
		public const string File = "file";
		
		public const string SystemStore = "system";
		
		public const string Pkcs11 = "pkcs11";
		
		public const string Kmip = "kmip";
		
		public const string Apple = "apple";
		
		public const string Android = "android";
		
		public const string Vault = "vault";
		
		public const string Java = "java";
		
		public const string Linux = "linux";
		
		public StorageLocations()
		{
		}
	}
}
