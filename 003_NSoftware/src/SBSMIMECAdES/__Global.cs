/*
 * Holds the error codes and message texts for the S/MIME CAdES unit, plus two helpers. The static
 * Initialized field calls Initialize, which runs the static constructor of
 * TElMessagePartHandlerSMimeCAdES. AddCertificate copies one certificate between storages.
 */
using System;
using System.Runtime.CompilerServices;
using SBCustomCertStorage;

namespace SBSMIMECAdES
{
	public partial class __Global
	{
		public const int SB_SMIME_ERROR_CADES_BASE = 82176;
		public const int SB_SMIME_ERROR_NO_CADESREVOCATION_INFO = 82177;

		internal const string SNotDefinedCertStorage = "Certificate storage not specified or the storage is empty";
		internal const string SDecodeMessageErrOutSize = "Failed to decrypt message: cannot calculate destination buffer size";
		internal const string SDecodeNotFindCertificate = "Certificate needed to decode the message was not found";
		internal const string SDecodeMessageErrorCode = "Message decryption error code: {0}";

		public static bool Initialize()
		{
			InternalInitialize();
			return true;
		}

		internal static readonly bool Initialized = Initialize();

		/// <summary>
		/// Does nothing when the source is null or the index is outside 0..Count-1. A null
		/// destination is replaced by a new memory storage, which is why it is passed by ref.
		/// </summary>
		internal static void AddCertificate(ref TElCustomCertStorage DestCertStorage, TElCustomCertStorage SrcCertStorage, int SrcCertIndex)
		{
			if ((SrcCertStorage != null) && (SrcCertIndex >= 0) && (SrcCertIndex < SrcCertStorage.Count))
			{
				if (DestCertStorage == null)
				{
					DestCertStorage = new TElMemoryCertStorage((SBBaseClasses.Component)null);
				}
				DestCertStorage.Add(SrcCertStorage[SrcCertIndex], true);
			}
		}

		internal static void InternalInitialize()
		{
			// Makes the handler type's static constructor run now, even if no instance of it has
			// been made yet.
			RuntimeHelpers.RunClassConstructor(typeof(TElMessagePartHandlerSMimeCAdES).TypeHandle);
		}

		internal static void InternalFinalize()
		{
		}
	}
}
