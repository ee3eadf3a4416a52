/*
 * Defines the PKCS8 result codes and turns a nonzero one into an EElPKCS8Error. The load and save
 * methods of the key classes return these codes, and RaisePKCS8Error maps each one to an exception
 * with a fixed or formatted message.
 */
namespace SBPKCS8
{
	public partial class __Global
	{
		public const int ERROR_FACILITY_PKCS8 = 8960;
		
		public const int SB_PKCS8_ERROR_OK = 0;
		/// <summary>
		/// Failure codes run upward from ERROR_FACILITY_PKCS8, from 8961 to 8969.
		/// </summary>
		public const int SB_PKCS8_ERROR_INVALID_ASN_DATA = 8961;
		public const int SB_PKCS8_ERROR_INVALID_FORMAT = 8962;
		public const int SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM = 8963;
		public const int SB_PKCS8_ERROR_INVALID_PASSWORD = 8964;
		public const int SB_PKCS8_ERROR_INVALID_VERSION = 8965;
		public const int SB_PKCS8_ERROR_INVALID_PARAMETER = 8966;
		public const int SB_PKCS8_ERROR_UNKNOWN = 8967;
		public const int SB_PKCS8_ERROR_BUFFER_TOO_SMALL = 8968;
		public const int SB_PKCS8_ERROR_NO_PRIVATE_KEY = 8969;

		internal const string sInvalidASNData = @"Invalid ASN.1 sequence";
		internal const string sInvalidFormat = @"Invalid format";
		internal const string sInvalidVersion = @"Invalid version";
		internal const string sUnsupportedAlgorithm = @"Unsupported algorithm";
		internal const string sInvalidPassword = @"Invalid password";
		internal const string sBufferTooSmall = @"Buffer too small";


		public static void RaisePKCS8Error(int ErrorCode)
		{
			// Code 0 returns without throwing, so the result of any load or save can be passed
			// straight in.
			if (ErrorCode != SB_PKCS8_ERROR_OK)
			{
				switch (ErrorCode)
				{
					case SB_PKCS8_ERROR_INVALID_ASN_DATA:
						throw new EElPKCS8Error(ErrorCode, sInvalidASNData);
					case SB_PKCS8_ERROR_INVALID_VERSION:
						throw new EElPKCS8Error(ErrorCode, sInvalidVersion);
					case SB_PKCS8_ERROR_INVALID_PASSWORD:
						throw new EElPKCS8Error(ErrorCode, sInvalidPassword);
					case SB_PKCS8_ERROR_BUFFER_TOO_SMALL:
						throw new EElPKCS8Error(ErrorCode, sBufferTooSmall);
					case SB_PKCS8_ERROR_UNSUPPORTED_ALGORITHM:
						throw new EElPKCS8Error(ErrorCode, sUnsupportedAlgorithm);
					case SB_PKCS8_ERROR_INVALID_FORMAT:
						throw new EElPKCS8Error(ErrorCode, sInvalidFormat);
					case SB_PKCS8_ERROR_INVALID_PARAMETER:
						throw new EElPKCS8Error(ErrorCode, sInvalidParameter);
					case SB_PKCS8_ERROR_UNKNOWN:
						throw new EElPKCS8Error(ErrorCode, sUnknown);
					default:
						// Codes without a fixed message, including SB_PKCS8_ERROR_NO_PRIVATE_KEY,
						// use the format string with the code passed as Param1; for example, 8969
						// is passed for the %d placeholder.
						throw new EElPKCS8Error(ErrorCode, sPKCS8Error, ErrorCode);
				}
			}
		}
	}
}
