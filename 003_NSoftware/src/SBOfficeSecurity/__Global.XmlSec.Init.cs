namespace SBOfficeSecurity
{
	using System;
	using SBUtils;

	public partial class __Global
	{
		internal static bool Initialized = false;

		/// <summary>
		/// Initialized is set before registration starts, so a nested call made during
		/// InternalInitialize returns at once instead of registering the handlers twice.
		/// </summary>
		public static void  Initialize()
		{
			if (!Initialized)
			{
				Initialized = true;
				InternalInitialize();
			}
		}

		internal static void InternalInitialize()
		{
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeOpenXMLStandardEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeOpenXMLAgileEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOpenOfficeEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeBinaryRC4EncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeBinaryRC4CryptoAPIEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeBinaryCryptoAPISignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeBinaryXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeOpenXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOfficeOpenXPSSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSecurityHandler(TElOpenOfficeSignatureHandler.MetaClass.Instance);
			SBOfficeXMLCore.__Global.Initialize();
		}

		/// <summary>
		/// Unregisters the handlers in reverse order of InternalInitialize. Keep the two lists
		/// mirrored when adding a handler.
		/// </summary>
		internal static void InternalFinalize()
		{
			SBOffice.__Global.UnregisterSecurityHandler(TElOpenOfficeSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeOpenXPSSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeOpenXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeBinaryXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeBinaryCryptoAPISignatureHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeBinaryRC4CryptoAPIEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeBinaryRC4EncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOpenOfficeEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeOpenXMLAgileEncryptionHandler.MetaClass.Instance);
			SBOffice.__Global.UnregisterSecurityHandler(TElOfficeOpenXMLStandardEncryptionHandler.MetaClass.Instance);
		}
	}
}
