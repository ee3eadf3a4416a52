/*
 * Gathers the built-in provider's shared constants and helpers: one lazily created provider
 * instance, conversions between the symmetric mode and padding enums and their integer codes, and
 * a deep equality check for key container files. CompareContainers and GetFinalElement work as a
 * pair: each stored key, object or attribute is unwrapped to its innermost element before its
 * contents are compared. GetFinalElement unprotects elements in place, so comparing two containers
 * changes their state.
 */
using System;
using SBXML;
using SBUtils;
using SBBase64;
using SBCustomCrypto;
using SBConstants;
using SBSymmetricCrypto;
using SBPEM;
using SBPKCS5;
using SBPKCS7Utils;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SBASN1;
using SBRandom;
using SBStrUtils;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBDSACommon;
using SBKDF;
using SBKDFKeyContainer;
using SBRSA;
using SBDSA;
using SBAES;
using SBDES;
using SBRC2;
using SBRC4;
using SBRC5;
using SBSHA3;
using SBMD2;
using SBMD5;
using SBGOST28147;
using SBMGF;
using SBBlowfish;
using SBTwofish;
using SBThreefish;
using SBAnubis;
using SBCMAC;
using SBSKIPJACK;
using SBCast128;
using SBRijndael;
using SBIDEA;
using SBSHA;
using SBGOST3411;
using SBECDSA;
using SBGOST3410;
using SBECGOST3410;
using SBGOST34112012;
using SBGOST3413;
using SBTRIPLEDES;
using SBPBKDF;
using SBCryptoProvBuiltInSym;

namespace SBCryptoProvBuiltIn
{
	public class __Global
	{
		
		/// <summary>
		/// Aliases that expose the hardware-use policy enum members as plain constants of this
		/// class.
		/// </summary>
		public const TSBHardwareCryptoUsePolicy hcupAuto = TSBHardwareCryptoUsePolicy.hcupAuto;
		
		public const TSBHardwareCryptoUsePolicy hcupEnable = TSBHardwareCryptoUsePolicy.hcupEnable;
		
		public const TSBHardwareCryptoUsePolicy hcupDisable = TSBHardwareCryptoUsePolicy.hcupDisable;
		
		/// <summary>
		/// Aliases for the context type and operation enums, so callers can use the short names
		/// without qualifying the enum.
		/// </summary>
		public const TSBBuiltInCryptoContextType cctUndefined = TSBBuiltInCryptoContextType.cctUndefined;
		
		public const TSBBuiltInCryptoContextType cctSymCrypto = TSBBuiltInCryptoContextType.cctSymCrypto;
		
		public const TSBBuiltInCryptoContextType cctPKICrypto = TSBBuiltInCryptoContextType.cctPKICrypto;
		
		public const TSBBuiltInCryptoContextType cctHash = TSBBuiltInCryptoContextType.cctHash;
		
		public const TSBBuiltInCryptoContextOperation ccoUndefined = TSBBuiltInCryptoContextOperation.ccoUndefined;
		
		public const TSBBuiltInCryptoContextOperation ccoEncrypt = TSBBuiltInCryptoContextOperation.ccoEncrypt;
		
		public const TSBBuiltInCryptoContextOperation ccoDecrypt = TSBBuiltInCryptoContextOperation.ccoDecrypt;
		
		public const TSBBuiltInCryptoContextOperation ccoSign = TSBBuiltInCryptoContextOperation.ccoSign;
		
		public const TSBBuiltInCryptoContextOperation ccoVerify = TSBBuiltInCryptoContextOperation.ccoVerify;
		
		public const TSBBuiltInCryptoContextOperation ccoSignDetached = TSBBuiltInCryptoContextOperation.ccoSignDetached;
		
		public const TSBBuiltInCryptoContextOperation ccoVerifyDetached = TSBBuiltInCryptoContextOperation.ccoVerifyDetached;
		
		public const TSBBuiltInCryptoContextOperation ccoHash = TSBBuiltInCryptoContextOperation.ccoHash;
		
		/// <summary>
		/// Integer protection codes. They sit in a separate range from the key-type codes below,
		/// and both sets start at 0.
		/// </summary>
		public const int SB_CKSF_PROT_NULL = 0;
		
		public const int SB_CKSF_PROT_IMPLICIT = 1;
		
		public const int SB_CKSF_PROT_PASSWORD = 2;
		
		/// <summary>
		/// Integer key-type codes. 0 is the undefined value, so a zero-initialised field reads as
		/// undefined.
		/// </summary>
		public const int SB_CKSF_KEYTYPE_UNDEFINED = 0;
		
		public const int SB_CKSF_KEYTYPE_PUBLICKEY = 1;
		
		public const int SB_CKSF_KEYTYPE_PRIVATEKEY = 2;
		
		public const int SB_CKSF_KEYTYPE_DOMAINPARAMS = 3;
		
		public const int SB_CKSF_KEYTYPE_SYMMETRIC = 4;
		
		/// <summary>
		/// Default sizes and counts. The reduced iteration count is 16 against a default of 8192, a
		/// factor of 512.
		/// </summary>
		public const int SB_DEF_SALT_SIZE = 16;
		
		public const int SB_DEF_ITERATION_COUNT = 8192;
		
		public const int SB_DEF_REDUCED_ITERATION_COUNT = 16;

        /// <summary>
        /// Holds the single provider instance. It stays null until BuiltInCryptoProvider first runs
        /// and is only assigned while the global lock is held.
        /// </summary>
        internal static SBCryptoProv.TElCustomCryptoProvider G_BuiltInCryptoProv;
		
		/// <summary>
		/// Returns the shared provider and creates it on first use. Every later call returns the
		/// same instance without taking the lock.
		/// </summary>
		public static SBCryptoProv.TElCustomCryptoProvider BuiltInCryptoProvider()
		{
			
			SBCryptoProv.TElCustomCryptoProvider RetVal = default(SBCryptoProv.TElCustomCryptoProvider);
			// This unlocked check keeps the common path, where the provider already exists, free
			// of lock traffic.
			if (G_BuiltInCryptoProv == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// The check is repeated under the lock. Two threads can both pass the first
					// check, and without this one each would create and register its own provider.
					if (G_BuiltInCryptoProv == null)
					{
						G_BuiltInCryptoProv = new TElBuiltInCryptoProvider();
						SBUtils.__Global.RegisterGlobalObject(G_BuiltInCryptoProv, 110, null);
					}
				}
				finally
				{
					// The lock is released in finally, so it is freed even if the constructor or
					// the registration throws.
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			RetVal = G_BuiltInCryptoProv;
			return RetVal;
		}
		
		/// <summary>
		/// Returns true only if both containers match. The UIDs, default protection type, counts
		/// and every element must agree, compared pairwise at the same index, so equal contents
		/// stored in a different order compare unequal. The method returns false at the first
		/// difference. Because GetFinalElement is used, protected elements in both containers are
		/// unprotected as a side effect.
		/// </summary>
		public static bool CompareContainers(TElBuiltInCryptoKeyContainerFile Container1, TElBuiltInCryptoKeyContainerFile Container2)
		{
			
			int I = 0;
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key1 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedKey);
			TElBuiltInCryptoKeyContainerFileEncapsulatedKey Key2 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedKey);
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Object1 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedObject);
			TElBuiltInCryptoKeyContainerFileEncapsulatedObject Object2 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedObject);
			TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute Attribute1 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute);
			TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute Attribute2 = default(TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute);
			
			bool RetVal = false;
			// compare container UIDs
			if (!SBUtils.__Global.CompareContent(Container1.ContainerUID, Container2.ContainerUID))
				return RetVal;
			// This check covers only the kind of protection, not the protection data itself.
			if (Container1.DefProtectionInfo.ProtType != Container2.DefProtectionInfo.ProtType)
				return RetVal;
			if (Container1.KeyCount != Container2.KeyCount)
				return RetVal;
			{
				// Loop bounds are fixed as count minus one. With zero keys the bound is -1, the
				// guard fails and the loop body never runs.
				int stopVar__ = Container1.KeyCount - 1;
				I = 0;
				if (I <= stopVar__)
				{
					do 
					{
						// The protection type is read from the outer wrapper, before
						// GetFinalElement unwraps it.
						if (Container1[I].EncapsulatedElement.Protection.ProtType != Container2[I].EncapsulatedElement.Protection.ProtType)
							return RetVal;
						// Containment is tested in both directions, so the unprotected attribute
						// sets must hold the same items, each a subset of the other.
						if (!(Container1[I].UnprotAttributes.Contains(Container2[I].FUnprotAttributes, false) && Container2[I].UnprotAttributes.Contains(Container1[I].FUnprotAttributes, false)))
							return RetVal;
						// Each key is compared at its innermost layer, where the key type,
						// algorithm and raw value are stored.
						Key1 = GetFinalElement(Container1[I]) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
						Key2 = GetFinalElement(Container2[I]) as TElBuiltInCryptoKeyContainerFileEncapsulatedKey;
						if (Key1.KeyType != Key2.KeyType || Key1.Algorithm != Key2.Algorithm || !SBUtils.__Global.CompareContent(Key1.Value, Key2.Value))
							return RetVal;
						I++;
					}
					while(!(I > stopVar__));
				}
			}
			// Objects follow the same pattern as keys: protection type, unprotected attributes,
			// then content at the innermost layer.
			if (Container1.ObjectCount != Container2.ObjectCount)
				return RetVal;
			{
				int stopVar__2 = Container1.ObjectCount - 1;
				I = 0;
				if (I <= stopVar__2)
				{
					do 
					{
						if (Container1.get_Objects(I).EncapsulatedElement.Protection.ProtType != Container2.get_Objects(I).EncapsulatedElement.Protection.ProtType)
							return RetVal;
						if (!(Container1.get_Objects(I).UnprotAttributes.Contains(Container2.get_Objects(I).FUnprotAttributes, false) && Container2.get_Objects(I).UnprotAttributes.Contains(Container1.get_Objects(I).FUnprotAttributes, false)))
							return RetVal;
						// Objects are equal when both their type bytes and their data bytes match.
						Object1 = GetFinalElement(Container1.get_Objects(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
						Object2 = GetFinalElement(Container2.get_Objects(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedObject;
						if (!SBUtils.__Global.CompareContent(Object1.ObjectType, Object2.ObjectType) || !SBUtils.__Global.CompareContent(Object1.ObjectData, Object2.ObjectData))
							return RetVal;
						I++;
					}
					while(!(I > stopVar__2));
				}
			}
			// Attribute entries are checked last, in the same pattern as keys and objects.
			if (Container1.AttributeCount != Container2.AttributeCount)
				return RetVal;
			{
				int stopVar__3 = Container1.AttributeCount - 1;
				I = 0;
				if (I <= stopVar__3)
				{
					do 
					{
						if (Container1.get_Attributes(I).EncapsulatedElement.Protection.ProtType != Container2.get_Attributes(I).EncapsulatedElement.Protection.ProtType)
							return RetVal;
						if (!(Container1.get_Attributes(I).UnprotAttributes.Contains(Container2.get_Attributes(I).FUnprotAttributes, false) && Container2.get_Attributes(I).UnprotAttributes.Contains(Container1.get_Attributes(I).FUnprotAttributes, false)))
							return RetVal;
						Attribute1 = GetFinalElement(Container1.get_Attributes(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute;
						Attribute2 = GetFinalElement(Container2.get_Attributes(I)) as TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute;
						// The inner attribute lists are also checked for mutual containment, not
						// by position.
						if (!(Attribute1.Attributes.Contains(Attribute2.Attributes, false) && Attribute2.Attributes.Contains(Attribute1.Attributes, false)))
							return RetVal;
						I++;
					}
					while(!(I > stopVar__3));
				}
			}
			// This point is reached only after all three sections have matched.
			RetVal = true;
			return RetVal;
		}
		
		/// <summary>
		/// Converts a mode enum to its integer code. The codes do not follow enum order: CTR is 4
		/// and CFB8 is 3. Code 5 is not produced here.
		/// </summary>
		internal static int ConvertSymmetricCipherMode(TSBBuiltInSymmetricCryptoMode Mode)
		{
			
			int RetVal = 0;
			switch (Mode)
			{
				// For example, cmCTR gives 4, and the reverse overload turns 4 back into cmCTR.
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmECB:
				{
					RetVal = 1;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					RetVal = 2;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCTR:
				{
					RetVal = 4;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8:
				{
					RetVal = 3;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM:
				{
					RetVal = 6;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM:
				{
					RetVal = 7;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305:
				{
					RetVal = 8;
					break;
				}
				// Any unlisted mode, cmDefault included, becomes 0.
				default:
				{
					RetVal = 0;
					break;
				}
			}
			return RetVal;
		}
		
		/// <summary>
		/// Inverse of the overload above. Every code it produces maps back to the same mode here.
		/// </summary>
		internal static TSBBuiltInSymmetricCryptoMode ConvertSymmetricCipherMode(int Mode)
		{
			
			TSBBuiltInSymmetricCryptoMode RetVal = default(TSBBuiltInSymmetricCryptoMode);
			switch (Mode)
			{
				case 1:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmECB;
					break;
				}
				case 2:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC;
					break;
				}
				case 4:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCTR;
					break;
				}
				case 3:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCFB8;
					break;
				}
				case 6:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCCM;
					break;
				}
				case 7:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmGCM;
					break;
				}
				case 8:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305;
					break;
				}
				// An unknown code, such as 0, 5 or a negative number, gives cmDefault. So a mode
				// that encoded to 0 also round-trips to cmDefault.
				default:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault;
					break;
				}
			}
			return RetVal;
		}
		
		/// <summary>
		/// Converts a padding enum to its integer code: PKCS5 is 1, ANSI X9.23 is 2, and every
		/// other value is 0.
		/// </summary>
		internal static int ConvertSymmetricCipherPadding(TSBBuiltInSymmetricCipherPadding Padding)
		{
			
			int RetVal = 0;
			switch (Padding)
			{
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5:
				{
					RetVal = 1;
					break;
				}
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpANSIX923:
				{
					RetVal = 2;
					break;
				}
				default:
				{
					RetVal = 0;
					break;
				}
			}
			return RetVal;
		}
		
		/// <summary>
		/// Inverse of the padding encoding. Codes 1 and 2 round-trip exactly.
		/// </summary>
		internal static TSBBuiltInSymmetricCipherPadding ConvertSymmetricCipherPadding(int Padding)
		{
			
			TSBBuiltInSymmetricCipherPadding RetVal = default(TSBBuiltInSymmetricCipherPadding);
			switch (Padding)
			{
				case 1:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
					break;
				}
				case 2:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpANSIX923;
					break;
				}
				// 0 and any unknown code give cpNone.
				default:
				{
					RetVal = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpNone;
					break;
				}
			}
			return RetVal;
		}
		
		/// <summary>
		/// Byte-array names for algorithm schemes, given as lowercase ASCII text.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS1 = "pkcs#1";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PKCS5 = "pkcs#5";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_ANSIX923 = "ansix923";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_OAEP = "oaep";
		
		internal static readonly SBConstants.TByteArrayConst SB_ALGSCHEME_PSS = "pss";
		
		/// <summary>
		/// Identifiers for object properties, given as byte arrays built from their own names.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP = "SB_OID_MIVAZO_KS_OBJPROP";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP_ID = "SB_OID_MIVAZO_KS_OBJPROP_ID";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP_LABEL = "SB_OID_MIVAZO_KS_OBJPROP_LABEL";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP_SUBJECT = "SB_OID_MIVAZO_KS_OBJPROP_SUBJECT";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP_ISSUER = "SB_OID_MIVAZO_KS_OBJPROP_ISSUER";
		
		internal static readonly SBConstants.TByteArrayConst SB_OID_MIVAZO_KS_OBJPROP_SERIAL_NUMBER = "SB_OID_MIVAZO_KS_OBJPROP_SERIAL_NUMBER";
		
		/// <summary>
		/// Walks the InnerElement chain from the element info's encapsulated element and returns
		/// the last non-null one. The chain ends at the first element whose InnerElement is null.
		/// If the starting element is null, it returns null.
		/// </summary>
		internal static TElBuiltInCryptoKeyContainerFileEncapsulatedElement GetFinalElement(TElBuiltInCryptoKeyContainerFileElementInfo Key)
		{
			
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement RetVal = default(TElBuiltInCryptoKeyContainerFileEncapsulatedElement);
			RetVal = Key.FEncapsulatedElement;
			TElBuiltInCryptoKeyContainerFileEncapsulatedElement EEl = RetVal;
			// Example: a protected outer wrapper is unprotected, then the loop moves to its inner
			// key, whose InnerElement is null. The key is returned.
			while (EEl != null)
			{
				// Unprotecting comes before InnerElement is read, because the next layer is only
				// followed after this element has been unprotected. The elements stay unprotected
				// after this call.
				if (EEl.IsProtected)
					EEl.Unprotect();
				RetVal = EEl;
				EEl = EEl.InnerElement;
			}
			// The result is the innermost element reached, already unprotected.
			return RetVal;
		}
	}
}
