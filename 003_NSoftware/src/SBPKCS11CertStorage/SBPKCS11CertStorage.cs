/*
 * Finds the in-memory context for a certificate that came from a PKCS#11 token, and builds the
 * text storage name that makes that lookup possible. SetCertStorageName writes into the
 * certificate a CRLF-separated name holding the token serial, the certificate's SHA-1 text, the
 * slot ID, the module's unique ID and the consumer's unique ID. GetNameRelatedInfo splits that
 * text back into fields. GetContextByCertificate then walks the global module list, the module's
 * slots, the slot's consumers and finally the owning storage's context list, matching one field at
 * each level. TElPKCS11ConsumerCertStorage passes the slot's rescans, updates, session closing,
 * notifications and ID requests on to its owning TElPKCS11CertStorage.
 */
using System;
using SBPKCS11Base;
using SBX509;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBCustomCrypto;
using SBCustomCertStorage;
using SBTypes;
using SBStrUtils;
using SBAsn1;
using SBPKCS11;
using System.Reflection;
using System.Security.Cryptography;
using SBAlgorithmicUtils;
using System.Runtime.CompilerServices;
using SBPKCS11Interface;

#pragma warning disable 1591

namespace SBPKCS11CertStorage
{
	public enum TSBPKCS11StgCtxType
	{
		sctCertificate,
		sctKey
	}

	public enum TSBPKCS11CertStorageImportOrder
	{
		csioAuto, 
		csioCertificateFirst, 
		csioKeyFirst, 
		csioPublicKeyFirst
	}

	public class __Global
	{
		/// <summary>
		/// Error message texts for the storage code; GetContextByCertificate raises
		/// SNotPKCS11Certificate when a certificate's origin or storage name does not fit.
		/// </summary>
		internal const string SPKCS11ProviderNotOpened = "PKCS#11 storage is not opened";

		internal const string SNoPKCS11ProviderSpecified = "No PKCS#11 provider DLL has been specified";

		internal const string SIndexOutOfBounds = "Index out of bounds";

		internal const string SObjectNotFound = "Object not found";

		internal const string SAlgorithmDoesNotSupportEncryption = "Certificate algorithm ({0}) does not support encryption";

		internal const string SAlgorithmDoesNotSupportSigning = "Certificate algorithm ({0}) does not support signing";

		internal const string SInternalError = "Internal error";

		internal const string SNotPKCS11Certificate = "Not a PKCS#11 certificate";

		internal const string SUnsupportedCertificateType = "Unsupported certificate type";

		internal const string SUnsupportedKeyType = "Unsupported key type";

		internal const string SOnlyOneSessionAllowed = "Only one session allowed";

		internal const string SComponentRequiresElevatedPermissions = "The component requires elevated permissions";

		internal const string SPKCS11SessionDoesNotBelongToStorage = "The provided PKCS11 session was created by a different storage component";

		/// <summary>
		/// Public aliases of the enum members, so callers can name them without the enum type
		/// prefix.
		/// </summary>
		public const TSBPKCS11StgCtxType sctCertificate = TSBPKCS11StgCtxType.sctCertificate;

		public const TSBPKCS11StgCtxType sctKey = TSBPKCS11StgCtxType.sctKey;

		public const TSBPKCS11CertStorageImportOrder csioAuto = TSBPKCS11CertStorageImportOrder.csioAuto;

		public const TSBPKCS11CertStorageImportOrder csioCertificateFirst = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;

		public const TSBPKCS11CertStorageImportOrder csioKeyFirst = TSBPKCS11CertStorageImportOrder.csioKeyFirst;

		public const TSBPKCS11CertStorageImportOrder csioPublicKeyFirst = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;

		/// <summary>
		/// Returns a copy of the first Size bytes of Buffer with the leading zero bytes dropped.
		/// For {0, 0, 5, 7} with Size 4 the scan stops at i = 2 and the copy is {5, 7}; if all Size
		/// bytes are zero, i reaches Size and the copy is empty.
		/// </summary>
		internal static byte[] TruncateZeros(byte[] Buffer, int Size)
		{
			byte[] _TruncateZeros = null;
			int i = 0;
			while ((i <= Size - 1) && (Buffer[i] == 0))
			{
				i++;
			}
			_TruncateZeros = SBUtils.__Global.CloneArray(Buffer, i, Size - i);
			return _TruncateZeros;
		}

		/// <summary>
		/// Resolves a certificate to its storage context by reading the fields packed into its
		/// StorageName and matching them level by level. Throws EElCertStorageError when the
		/// certificate is not marked as PKCS#11 or its name cannot be parsed, but returns null when
		/// any level has no match, such as a module ID not present in ModuleList or a hash missing
		/// from the storage's context list.
		/// </summary>
		public static TElPKCS11StgCtx GetContextByCertificate(TElX509Certificate Cert)
		{
			TElPKCS11StgCtx _GetContextByCertificate = null;
			TElPKCS11CertStorage StgInstance = null;
			uint SlotID = 0;
			string TokenSerial = null;
			string Hash = null;
			byte[] ModuleID = null;
			byte[] ConsumerID = null;
			if (Cert.BelongsTo != TSBCertStorageType.ctPKCS11)
			{
				throw new EElCertStorageError(SNotPKCS11Certificate);
			}
			if (!GetNameRelatedInfo(Cert.StorageName, ref TokenSerial, ref SlotID, ref Hash, ref ModuleID, ref ConsumerID))
			{
				throw new EElCertStorageError(SNotPKCS11Certificate);
			}
			TElPKCS11Module Module = null;
			// i stays -1 unless a match is found, and each stage reuses it for the matched index.
			// The do-while with upTo raised by one visits indexes 0 to Count-1 and is skipped
			// entirely when the count is zero.
			int i = -1;
			int j = 0;
			int upTo = SBPKCS11Base.__Global.ModuleList.ModuleCount - 1;
			if (j <= upTo)
			{
				upTo++;
				do
				{
					Module = SBPKCS11Base.__Global.ModuleList[j];
					if (SBUtils.__Global.CompareMem(ModuleID, Module.UniqueID))
					{
						i = j;
						break;
					}
					j++;
				}
				while (j != upTo);
			}
			if (i == -1)
			{
				return _GetContextByCertificate;
			}
			Module = SBPKCS11Base.__Global.ModuleList[i];
			i = -1;
			int j1 = 0;
			int upTo1 = Module.SlotCount - 1;
			if (j1 <= upTo1)
			{
				upTo1++;
				do
				{
					// A slot must agree on both the numeric slot ID and the token serial, so a
					// different token sitting in the same slot does not match.
					if ((Module.get_Slot(j1).SlotID == SlotID) && (Module.get_Slot(j1).TokenSerial == TokenSerial))
					{
						i = j1;
						break;
					}
					j1++;
				}
				while (j1 != upTo1);
			}
			if (i == -1)
			{
				return _GetContextByCertificate;
			}
			TElPKCS11SlotInfo Slot = Module.get_Slot(i);
			i = -1;
			int j2 = 0;
			int upTo2 = Slot.ConsumerCount - 1;
			if (j2 <= upTo2)
			{
				upTo2++;
				do
				{
					// Only consumers that are certificate storages are considered; their owner's
					// UniqueID is compared with the consumer ID taken from the name.
					if (Slot[j2] is TElPKCS11ConsumerCertStorage)
					{
						StgInstance = (Slot[j2] as TElPKCS11ConsumerCertStorage).FOwner;
						if (SBUtils.__Global.CompareMem(ConsumerID, StgInstance.UniqueID))
						{
							i = j2;
							break;
						}
					}
					j2++;
				}
				while (j2 != upTo2);
			}
			if (i == -1)
			{
				return _GetContextByCertificate;
			}
			if (Slot[i] is TElPKCS11ConsumerCertStorage)
			{
				StgInstance = (Slot[i] as TElPKCS11ConsumerCertStorage).FOwner;
				i = -1;
				int j3 = 0;
				int upTo3 = StgInstance.FCtxList.Count - 1;
				if (j3 <= upTo3)
				{
					upTo3++;
					do
					{
						// Hash is the SHA-1 text that SetCertStorageName stored both in the name
						// and in the context's Hash field.
						if ((StgInstance.FCtxList[j3] as TElPKCS11StgCtx).Hash == Hash)
						{
							i = j3;
							break;
						}
						j3++;
					}
					while (j3 != upTo3);
				}
				if (i == -1)
				{
					return _GetContextByCertificate;
				}
			}
			// StgInstance is set once the consumer stage has matched, and i now indexes that
			// storage's FCtxList.
			if (StgInstance != null)
			{
				_GetContextByCertificate = StgInstance.FCtxList[i] as TElPKCS11StgCtx;
			}
			return _GetContextByCertificate;
		}

		/// <summary>
		/// Splits a storage name of the form first CRLF serial CRLF hash CRLF slot CRLF module CRLF
		/// consumer CRLF into its fields, discarding the first one. Every field must end in CRLF,
		/// so a name without the final CRLF fails. Returns false on a missing separator or an
		/// unparsable value; ref outputs assigned before the failure keep their new values.
		/// </summary>
		private static bool GetNameRelatedInfo(string S, ref string TokenSerial, ref uint SlotID, ref string Hash, ref byte[] ModuleID, ref byte[] ConsumerID)
		{
			bool _GetNameRelatedInfo = false;
			int SemicolonPos = 0;
			string RestOfString = null;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(S, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			string _p_0 = S;
			// Skips past the first field and its two-character separator. The remaining fields are
			// read in the same order SetCertStorageName writes them.
			string _p_1 = SBStrUtils.__Global.StringSubstring(_p_0, SemicolonPos + 2, (_p_0 != null) ? _p_0.Length : 0);
			RestOfString = _p_1;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(RestOfString, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			TokenSerial = SBStrUtils.__Global.StringSubstring(RestOfString, 0, SemicolonPos - 0);
			string _p_2 = RestOfString;
			string _p_3 = SBStrUtils.__Global.StringSubstring(_p_2, SemicolonPos + 2, (_p_2 != null) ? _p_2.Length : 0);
			RestOfString = _p_3;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(RestOfString, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			Hash = SBStrUtils.__Global.StringSubstring(RestOfString, 0, SemicolonPos - 0);
			string _p_4 = RestOfString;
			string _p_5 = SBStrUtils.__Global.StringSubstring(_p_4, SemicolonPos + 2, (_p_4 != null) ? _p_4.Length : 0);
			RestOfString = _p_5;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(RestOfString, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			try
			{
				// The slot ID must parse as an unsigned 32-bit decimal. A parse error returns
				// false unless DefaultExceptionHandler asks for the exception to be rethrown.
				SlotID = System.UInt32.Parse(SBStrUtils.__Global.StringSubstring(RestOfString, 0, SemicolonPos - 0));
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return _GetNameRelatedInfo;
			}
			string _p_6 = RestOfString;
			string _p_7 = SBStrUtils.__Global.StringSubstring(_p_6, SemicolonPos + 2, (_p_6 != null) ? _p_6.Length : 0);
			RestOfString = _p_7;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(RestOfString, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			try
			{
				// The ID text is decoded at two characters per byte, so Total starts at half the
				// field length; for example, a 16-character field gives Total 8. StringToBinary
				// reports in Total the number of bytes it produced, and the array is trimmed to
				// that.
				int Total = (SemicolonPos - 0) >> 1;
				SBUtils.__Global.SetLength(ref ModuleID, Total);
				SBUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(RestOfString, 0, SemicolonPos - 0), ref ModuleID, ref Total);
				SBUtils.__Global.SetLength(ref ModuleID, Total);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return _GetNameRelatedInfo;
			}
			string _p_8 = RestOfString;
			string _p_9 = SBStrUtils.__Global.StringSubstring(_p_8, SemicolonPos + 2, (_p_8 != null) ? _p_8.Length : 0);
			RestOfString = _p_9;
			SemicolonPos = SBStrUtils.__Global.StringIndexOf(RestOfString, "\r\n");
			if (SemicolonPos < 0)
			{
				return _GetNameRelatedInfo;
			}
			try
			{
				// Decoded the same way as the module ID, with the same rethrow-or-false handling
				// on error.
				int Total = (SemicolonPos - 0) >> 1;
				SBUtils.__Global.SetLength(ref ConsumerID, Total);
				SBUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(RestOfString, 0, SemicolonPos - 0), ref ConsumerID, ref Total);
				SBUtils.__Global.SetLength(ref ConsumerID, Total);
			}
			catch (Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
				{
					throw;
				}
				return _GetNameRelatedInfo;
			}
			_GetNameRelatedInfo = true;
			return _GetNameRelatedInfo;
		}
	}

	/// <summary>
	/// Per-object record for one certificate or key on a token. It holds the slot and session it
	/// came from, the token object handles, the loaded certificate and key material, and the hash
	/// used as its lookup key. FCtxType tells which kind of object it is; the constructor defaults
	/// it to a certificate with zero handles, an empty label and an empty ID.
	/// </summary>
	public class TElPKCS11StgCtx : TSBDisposableBase
	{
		protected internal TElPKCS11SlotInfo SlotInfo;
		protected internal TElPKCS11SessionInfo Session;
		protected internal uint Handle;
		protected internal uint PrivKeyHandle;
		protected internal uint PubKeyHandle;
		protected internal uint KeyType;
		protected internal TElX509Certificate Cert;
		protected internal TElKeyMaterial Key;
		protected internal string Hash;
		protected internal TElPKCS11CertificateObject FCertObject;
		protected internal TElPKCS11PrivateKeyObject FKeyObject;
		protected internal TSBPKCS11StgCtxType FCtxType;
		protected internal String FObjectLabel;
		protected internal byte[] FID;

		public TElPKCS11StgCtx() : base()
		{
			FCtxType = TSBPKCS11StgCtxType.sctCertificate;
			Cert = null;
			Key = null;
			PrivKeyHandle = 0;
			Handle = 0;
			PubKeyHandle = 0;
			FObjectLabel = "";
			FID = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Frees the certificate and key this context holds; the slot, session and token object
		/// references are only dropped, not freed. FreeAndNil takes a ref object, so each field
		/// passes through Obj and is cast back, which leaves it null.
		/// </summary>
		public override void Destroy()
		{
			Object Obj;

			Obj = Cert;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Cert = (TElX509Certificate)Obj;
			Obj = Key;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Key = (TElKeyMaterial)Obj;
			SlotInfo = null;
			Session = null;
			FCertObject = null;
			FKeyObject = null;
			base.Destroy();
		}

		/// <summary>
		/// Builds the storage name that GetContextByCertificate later parses, and records the
		/// certificate's SHA-1 text in Hash. When Cert is present, SlotInfo and Session must
		/// already be set. With no certificate nothing changes, and D is still null when it is
		/// released.
		/// </summary>
		public void SetCertStorageName()
		{
			string Res;
			TMessageDigest160 Dgst;
			byte[] D = null;
			if (Cert != null)
			{
				// The field order here must match the parse order in GetNameRelatedInfo: serial,
				// hash, slot ID, module ID, consumer ID, each followed by CRLF.
				Res = "PKCS#11\r\n" + SlotInfo.TokenSerial + "\r\n";
				Dgst = Cert.GetHashSHA1();
				D = SBUtils.__Global.DigestToByteArray160(Dgst);
				string B = SBUtils.__Global.BinaryToString(D);
				Res += B;
				Hash = B;
				Res = Res + "\r\n" + SBStrUtils.__Global.IntToStr((long)SlotInfo.SlotID);
				Res = Res + "\r\n" + SBUtils.__Global.BinaryToString(SlotInfo.Module.UniqueID);
				Res = Res + "\r\n" + SBUtils.__Global.BinaryToString(Session.Consumer.UniqueID);
				Res += "\r\n";
				Cert.StorageName = Res;
			}
			SBUtils.__Global.ReleaseArray(ref D);
		}
	}

	/// <summary>
	/// Slot consumer that hands each of its callbacks to the certificate storage in FOwner.
	/// </summary>
	public class TElPKCS11ConsumerCertStorage : TElPKCS11Consumer
	{
		protected internal TElPKCS11CertStorage FOwner;

		/// <summary>
		/// Full rescan: drops cached object instances, reloads the session's object list and
		/// rebuilds the owner's contexts from it. When psoLoadCertificatesASAP is set, each
		/// certificate is then fetched by index, so all of them are loaded during the rescan.
		/// </summary>
		protected internal override void RescanContents(TElPKCS11SessionInfo Session)
		{
			Session.ClearObjectInstances();
			Session.RefreshObjectList();
			FOwner.RefreshCertificateContexts(Session);
			if ((FOwner.PKCS11Options & TSBPKCS11CertStoragePKCS11Options.psoLoadCertificatesASAP) == TSBPKCS11CertStoragePKCS11Options.psoLoadCertificatesASAP)
			{
				for (int I = 0; I <= FOwner.Count - 1; I++)
				{
					FOwner.GetCertificates(I);
				}
			}
		}

		/// <summary>
		/// Lighter path than RescanContents: it updates the existing object list without first
		/// clearing cached instances, then lets the owner update its contexts. The same eager
		/// loading follows when the option is set.
		/// </summary>
		protected internal override void UpdateContents(TElPKCS11SessionInfo Session)
		{
			Session.UpdateObjectList();
			FOwner.UpdateCertificateContexts(Session);
			if ((FOwner.PKCS11Options & TSBPKCS11CertStoragePKCS11Options.psoLoadCertificatesASAP) == TSBPKCS11CertStoragePKCS11Options.psoLoadCertificatesASAP)
			{
				for (int I = 0; I <= FOwner.Count - 1; I++)
				{
					FOwner.GetCertificates(I);
				}
			}
		}

		protected internal override void CloseAllSessions(TElPKCS11SlotInfo Slot)
		{
			FOwner.CloseAllSessions(Slot);
		}

		protected internal override UInt32 HandleNotification(UInt32 hSession, UInt32 aEvent)
		{
			UInt32 _HandleNotification = 0;
			_HandleNotification = FOwner.HandleNotification(hSession, aEvent);
			return _HandleNotification;
		}

		/// <summary>
		/// The consumer reports the owning storage's ID as its own, and GetContextByCertificate
		/// matches consumers through that same owner ID.
		/// </summary>
		protected internal override byte[] GetUniqueID()
		{
			byte[] _GetUniqueID = null;
			_GetUniqueID = FOwner.UniqueID;
			return _GetUniqueID;
		}
	}

	public class Unit : __Global
	{
	}
}
