using System;
using System.Security.Cryptography;
using SBCustomCrypto;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPOperations;
using SBKMIPServer;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;
using SBX509;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBKMIPCommon.__Global;
using K = SBKMIPConstants.__Global;
using A = SBConstants.__Global;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// Object-making operations of the built-in server beside Create and Certify: Register, Create
	/// Key Pair, Re-key and Derive Key. New objects get the attributes DoCreateObject gives
	/// (identifier, type, algorithm, length, dates, state from the dates, storage key ID).
	/// </summary>
	public partial class TElKMIPBuiltInServer
	{
		/// <summary>Attributes a re-keyed object does not take over from the one it replaces.</summary>
		private static readonly string[] RekeyNotCopied = new string[] { "Unique Identifier", "Initial Date", "Activation Date", "Deactivation Date",
			"Destroy Date", "Compromise Occurrence Date", "Compromise Date", "Revocation Reason", "Digest", "State", "Link", "Last Change Date",
			"Random Number Generator", "Archive Date", "Fresh" };

		protected internal static void DropAttribute(TElKMIPAttributesList List, string Name)
		{
			int j;
			while ((j = List.GetItemIndexByName(Name, 0)) > -1)
				List.Remove(j);
		}

		protected internal static TElKMIPAttribute TemplateItem(string Name, params TElKMIPAttributesList[] Lists)
		{
			foreach (TElKMIPAttributesList L in Lists)
			{
				TElKMIPAttribute A1 = (L == null) ? null : L.GetItemByName(Name, 0);
				if (A1 != null)
					return A1;
			}
			return null;
		}

		/// <summary>
		/// Completes the attributes of a new object: identifier, type, algorithm and length, the
		/// dates (activation now unless given) and the state they give, and the storage key ID.
		/// </summary>
		protected internal void AddNewObjectAttributes(TElKMIPTemplateAttribute T, string UniqueIdentifier, int ObjectType, int KMIPAlgorithm, int Length, byte[] KeyID, DateTime Now)
		{
			T.AddUniqueIdentifier(UniqueIdentifier);
			T.AddObjectType(ObjectType);
			if (KMIPAlgorithm > 0)
			{
				DropAttribute(T, "Cryptographic Algorithm");
				T.AddCryptographicAlgorithm(KMIPAlgorithm);
			}
			if (Length > 0)
			{
				DropAttribute(T, "Cryptographic Length");
				T.AddCryptographicLength(Length);
			}
			T.AddInitialDate(Now);
			T.AddLastChangeDate(Now);
			T.AddFresh(true);
			TElKMIPAttribute Act = T.GetItemByName("Activation Date", 0);
			TElKMIPAttribute Deact = T.GetItemByName("Deactivation Date", 0);
			DateTime ActivationDate = (Act != null) ? ((TElKMIPActivationDateAttribute)Act).Value : Now;
			DateTime DeactivationDate = (Deact != null) ? ((TElKMIPDeactivationDateAttribute)Deact).Value : EmptyDateTime();
			if (Act == null)
				T.AddActivationDate(Now);
			T.AddState(StateFromDates(ActivationDate, DeactivationDate, Now));
			if (KeyID != null)
			{
				DropAttribute(T, StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID));
				T.AddCommonAttribute(StringOfBytes(SBCryptoProv.__Global.SB_OBJPROP_ID), StringOfBytes(KeyID));
			}
		}

		/// <summary>
		/// Copies the usage mask the client gives for a new object (read-only, so CopyAttributes
		/// leaves it; DoCreateObject adds it the same way) from the first template that has one.
		/// </summary>
		protected internal static void AddRequestedUsageMask(TElKMIPTemplateAttribute T, params TElKMIPAttributesList[] Templates)
		{
			TElKMIPAttribute Mask = TemplateItem("Cryptographic Usage Mask", Templates);
			if (Mask != null && T.GetItemByName("Cryptographic Usage Mask", 0) == null)
				T.Add(Mask);
		}

		/// <summary>Adds a link to a stored object at the first free Link index.</summary>
		protected internal void AddStoredLink(short ObjectKind, int Index, int LinkType, string ObjectIdentifier)
		{
			int Slot = 0;
			while (GetAttributeNameIndex(ObjectKind, Index, StorageAttributeName("Link", Slot)) > -1)
				Slot++;
			TElKMIPLinkAttribute Link = new TElKMIPLinkAttribute(LinkType, ObjectIdentifier, Slot);
			try
			{
				PutAttribute(ObjectKind, Index, Link);
			}
			finally
			{
				object Tmp = Link;
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Keeps a client-made object: symmetric keys (raw or transparent key bytes), public and private
		/// keys (in the encoding the key material of their algorithm loads), X.509 certificates, and
		/// secret data and opaque objects (kept as their TTLV encoding).
		/// </summary>
		protected internal override void DoRegisterObject(TElKMIPRegisterRequest RequestOperation, ref bool Success)
		{
			Success = false;
			TElKMIPObject Obj = RequestOperation.RegisteredObject;
			int ObjectType = RequestOperation.ObjectType;
			if (!CheckObjectNames(RequestOperation.TemplateAttribute))
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Object with the same Name attribute value already exists", RequestOperation.UniqueID, null);
				return;
			}
			if (Obj == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_MISSING_DATA, "Object is not set", RequestOperation.UniqueID, null);
				return;
			}
			byte[] KeyID = NewStorageKeyID();
			short Kind;
			int Index;
			int KMIPAlgorithm = 0;
			int Length = 0;
			TElX509Certificate Cert = null;
			try
			{
				switch (ObjectType)
				{
					case K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY:
					{
						TElKMIPKeyBlock Block = (Obj is TElKMIPSymmetricKeyObject) ? ((TElKMIPSymmetricKeyObject)Obj).KeyBlock : null;
						byte[] Value = KeyBlockBytes(Block);
						if (Value == null || Value.Length == 0)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Key value is not set", RequestOperation.UniqueID, null);
							return;
						}
						KMIPAlgorithm = Block.CryptographicAlgorithm;
						Length = Value.Length * 8;
						int L = Length;
						int Algorithm = SymmetricKeyAlgorithmFromKMIP(KMIPAlgorithm, ref L);
						if (Algorithm == A.SB_ALGORITHM_UNKNOWN)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalSymmetricKeyAlgorithm, RequestOperation.UniqueID, null);
							return;
						}
						TElSymmetricKeyMaterial Key = new TElSymmetricKeyMaterial(Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
						Key.Key = Value;
						Index = FStorage.AddKey(Key, true, KeyID);
						Kind = TElKMIPObjectKinds.okKey;
						break;
					}
					case K.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY:
					case K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY:
					{
						bool Secret = ObjectType == K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY;
						TElKMIPKeyBlock Block = Secret ? ((Obj is TElKMIPPrivateKeyObject) ? ((TElKMIPPrivateKeyObject)Obj).KeyBlock : null)
							: ((Obj is TElKMIPPublicKeyObject) ? ((TElKMIPPublicKeyObject)Obj).KeyBlock : null);
						byte[] Value = KeyBlockBytes(Block);
						if (Value == null || Value.Length == 0)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Key value is not set", RequestOperation.UniqueID, null);
							return;
						}
						KMIPAlgorithm = Block.CryptographicAlgorithm;
						int Algorithm = PublicKeyAlgorithmFromKMIP(KMIPAlgorithm);
						if (Algorithm == A.SB_ALGORITHM_UNKNOWN)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, Secret ? __Global.SIllegalPrivateKeyAlgorithm : __Global.SIllegalPublicKeyAlgorithm, RequestOperation.UniqueID, null);
							return;
						}
						TElPublicKeyCryptoFactory Factory = new TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
						TElPublicKeyMaterial Key;
						try
						{
							Key = Factory.CreateKeyInstance(Algorithm);
						}
						finally
						{
							object Tmp = Factory;
							FreeAndNil(ref Tmp);
						}
						if (Secret)
							Key.LoadSecret(Value, 0, Value.Length);
						else
							Key.LoadPublic(Value, 0, Value.Length);
						Length = Key.Bits;
						Index = FStorage.AddKey(Key, Secret, KeyID);
						Kind = TElKMIPObjectKinds.okKey;
						break;
					}
					case K.SB_KMIP_OBJECT_TYPE_CERTIFICATE:
					{
						byte[] Value = (Obj is TElKMIPCertificateObject) ? ((TElKMIPCertificateObject)Obj).CertificateValue : null;
						if (Value == null || Value.Length == 0 || ((TElKMIPCertificateObject)Obj).CertificateType != K.SB_KMIP_CERTIFICATE_TYPE_X509)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SUnsupportedCertType, RequestOperation.UniqueID, null);
							return;
						}
						Cert = new TElX509Certificate();
						Cert.LoadFromBuffer(Value);
						Index = FStorage.Add(Cert, false, false, KeyID);
						Kind = TElKMIPObjectKinds.okCertificate;
						KMIPAlgorithm = KMIPPublicKeyAlgorithm(FStorage[Index].KeyMaterial.Algorithm);
						Length = FStorage[Index].KeyMaterial.Bits;
						break;
					}
					case K.SB_KMIP_OBJECT_TYPE_SECRET_DATA:
					case K.SB_KMIP_OBJECT_TYPE_OPAQUE_OBJECT:
						if (!Obj.IsSet())
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Object is not set", RequestOperation.UniqueID, null);
							return;
						}
						Index = FStorage.AddObject(KMIPObjectToBytes(Obj), KeyID);
						Kind = TElKMIPObjectKinds.okOpaqueObject;
						KeyID = null;
						break;
					case K.SB_KMIP_OBJECT_TYPE_SPLIT_KEY:
					case K.SB_KMIP_OBJECT_TYPE_TEMPLATE:
					case K.SB_KMIP_OBJECT_TYPE_PGP_KEY:
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_OPERATION_NOT_SUPPORTED, "Operation not supported", RequestOperation.UniqueID, null);
						return;
					default:
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalObjectType, RequestOperation.UniqueID, null);
						return;
				}
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			string UniqueIdentifier = GenerateUniqueIdentifier("");
			DateTime Now = DateTimeNow();
			TElKMIPTemplateAttribute T = new TElKMIPTemplateAttribute();
			try
			{
				AddRequestedUsageMask(T, RequestOperation.TemplateAttribute);
				CopyAttributes(RequestOperation.TemplateAttribute, T);
				if (Kind == TElKMIPObjectKinds.okCertificate)
				{
					TElX509Certificate Stored = FStorage[Index];
					T.AddCertificateType(K.SB_KMIP_CERTIFICATE_TYPE_X509);
					T.AddCertificateLength(Stored.CertificateSize);
					T.AddDigitalSignatureAlgorithm(KMIPSignatureAlgorithm(Stored.SignatureAlgorithm), 0);
					T.AddX509CertificateSubject(Stored.SubjectRDN.SaveToBuffer(), new byte[0][]);
					T.AddX509CertificateIssuer(Stored.IssuerRDN.SaveToBuffer(), new byte[0][]);
					if (T.GetItemByName("Cryptographic Usage Mask", 0) == null)
						T.AddCryptographicUsageMask(GetCertificateKeyUsage(Stored));
				}
				AddNewObjectAttributes(T, UniqueIdentifier, ObjectType, KMIPAlgorithm, Length, KeyID, Now);
				if (!SaveAtributes(Kind, Index, T))
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE, __Global.SErrorSavingData, RequestOperation.UniqueID, null);
					return;
				}
				RegisterObject(0, UniqueIdentifier, T, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			finally
			{
				object Tmp = T;
				FreeAndNil(ref Tmp);
				Tmp = Cert;
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Generates a public/private pair in the storage: algorithm, length and usage masks from the
		/// private/public templates before the common one; default lengths RSA-style 2048 and EC 521;
		/// OnBeforeGenerateKey may change them. The two keys link to each other.
		/// </summary>
		protected internal override void DoCreateKeyPair(TElKMIPCreateKeyPairRequest RequestOperation, ref bool Success)
		{
			Success = false;
			TElKMIPTemplateAttribute Common = RequestOperation.CommonTemplateAttribute;
			TElKMIPTemplateAttribute PrivTemplate = RequestOperation.PrivateKeyTemplateAttribute;
			TElKMIPTemplateAttribute PubTemplate = RequestOperation.PublicKeyTemplateAttribute;
			if (!CheckObjectNames(Common) || !CheckObjectNames(PrivTemplate) || !CheckObjectNames(PubTemplate))
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Object with the same Name attribute value already exists", RequestOperation.UniqueID, null);
				return;
			}
			if (TemplateItem("Cryptographic Usage Mask", PrivTemplate, PubTemplate, Common) == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Cryptographic usage mask is not set", RequestOperation.UniqueID, null);
				return;
			}
			TElKMIPAttribute Attr = TemplateItem("Cryptographic Algorithm", PrivTemplate, PubTemplate, Common);
			if (Attr == null)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Cryptographic algorithm is not set", RequestOperation.UniqueID, null);
				return;
			}
			int KMIPAlgorithm = ((TElKMIPCryptographicAlgorithmAttribute)Attr).Value;
			int Algorithm = PublicKeyAlgorithmFromKMIP(KMIPAlgorithm);
			if (Algorithm == A.SB_ALGORITHM_UNKNOWN)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalPublicKeyAlgorithm, RequestOperation.UniqueID, null);
				return;
			}
			Attr = TemplateItem("Cryptographic Length", PrivTemplate, PubTemplate, Common);
			int Length = (Attr != null) ? ((TElKMIPCryptographicLengthAttribute)Attr).Value : 0;
			if (Length <= 0)
				Length = (KMIPAlgorithm == K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_EC || KMIPAlgorithm == K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDSA || KMIPAlgorithm == K.SB_KMIP_CRYPTOGRAPHIC_ALGORITHM_ECDH)
					? __Global.SB_KMIP_DEFAULT_ECKEY_CRYPTO_LENGTH : __Global.SB_KMIP_DEFAULT_PUBLICKEY_CRYPTO_LENGTH;
			int Curve = FStorage.DefaultECCurve;
			DoBeforeGenerateKey(FConnectionId, ref Algorithm, ref Length, ref Curve);
			FStorage.DefaultECCurve = Curve;
			byte[] KeyID = NewStorageKeyID();
			int Before = FStorage.KeyCount;
			int PrivIndex = -1;
			int PubIndex = -1;
			try
			{
				FStorage.CreateKey(Algorithm, Length, KeyID);
				for (int i = Before; i < FStorage.KeyCount; i++)
				{
					TElPublicKeyMaterial Key = StoredKey(i) as TElPublicKeyMaterial;
					if (Key != null && Key.SecretKey)
						PrivIndex = i;
					else if (Key != null)
						PubIndex = i;
				}
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			if (PrivIndex == -1 || PubIndex == -1)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, "Key pair was not generated", RequestOperation.UniqueID, null);
				return;
			}
			TElPublicKeyMaterial PrivKey = (TElPublicKeyMaterial)StoredKey(PrivIndex);
			string PrivUID = GenerateUniqueIdentifier("");
			string PubUID = GenerateUniqueIdentifier(PrivUID);
			DateTime Now = DateTimeNow();
			TElKMIPTemplateAttribute PrivAttrs = new TElKMIPTemplateAttribute();
			TElKMIPTemplateAttribute PubAttrs = new TElKMIPTemplateAttribute();
			try
			{
				AddRequestedUsageMask(PrivAttrs, PrivTemplate, Common);
				AddRequestedUsageMask(PubAttrs, PubTemplate, Common);
				CopyAttributes(PrivTemplate, PrivAttrs);
				CopyAttributes(Common, PrivAttrs);
				CopyAttributes(PubTemplate, PubAttrs);
				CopyAttributes(Common, PubAttrs);
				AddNewObjectAttributes(PrivAttrs, PrivUID, K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY, KMIPPublicKeyAlgorithm(PrivKey.Algorithm), PrivKey.Bits, KeyID, Now);
				AddNewObjectAttributes(PubAttrs, PubUID, K.SB_KMIP_OBJECT_TYPE_PUBLIC_KEY, KMIPPublicKeyAlgorithm(PrivKey.Algorithm), PrivKey.Bits, KeyID, Now);
				PrivAttrs.AddOriginalCreationDate(Now);
				PubAttrs.AddOriginalCreationDate(Now);
				PrivAttrs.AddLink(TSBKMIPLinkType.ltPublicKeyLink, PubUID, 0);
				PubAttrs.AddLink(TSBKMIPLinkType.ltPrivateKeyLink, PrivUID, 0);
				if (!SaveAtributes(TElKMIPObjectKinds.okKey, PrivIndex, PrivAttrs) || !SaveAtributes(TElKMIPObjectKinds.okKey, PubIndex, PubAttrs))
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE, __Global.SErrorSavingData, RequestOperation.UniqueID, null);
					return;
				}
				DoAfterGenerateKey(FConnectionId, PrivUID, PrivKey);
				CreateKeyPair(0, PrivUID, PubUID, PrivAttrs, PubAttrs, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			finally
			{
				object Tmp = PrivAttrs;
				FreeAndNil(ref Tmp);
				Tmp = PubAttrs;
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// Replaces a symmetric key by a new one of the same algorithm and length, with the old key's
		/// attributes (names move to the new key), dates kept or shifted by the offset as
		/// DoRekeyKeyPair does, and replacement links both ways. A key is re-keyed once.
		/// </summary>
		protected internal override void DoRekey(TElKMIPRekeyRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifier, true, ref ID, ref Kind);
			if (Index == -1)
				return;
			TElSymmetricKeyMaterial OldKey = (Kind == TElKMIPObjectKinds.okKey) ? StoredKey(Index) as TElSymmetricKeyMaterial : null;
			if (OldKey == null || ObjectIntegerAttribute(Kind, Index, "Object Type", 0) != K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
				return;
			}
			TElKMIPTemplateAttribute Old = new TElKMIPTemplateAttribute();
			TElKMIPTemplateAttribute T = new TElKMIPTemplateAttribute();
			try
			{
				ReadAttributes(Kind, Index, null, Old);
				for (int i = 0; i < Old.Count; i++)
					if (Old[i] is TElKMIPLinkAttribute && ((TElKMIPLinkAttribute)Old[i]).LinkType == TSBKMIPLinkType.ltReplacementObjectLink)
					{
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object specified is not able to be re-keyed", RequestOperation.UniqueID, null);
						return;
					}
				TElKMIPAttribute OldAct = Old.GetItemByName("Activation Date", 0);
				TElKMIPAttribute OldDeact = Old.GetItemByName("Deactivation Date", 0);
				if (RequestOperation.Offset > 0)
				{
					if (RequestOperation.TemplateAttribute.GetItemIndexByName("Activation Date", 0) > -1 || RequestOperation.TemplateAttribute.GetItemIndexByName("Deactivation Date", 0) > -1)
					{
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_MESSAGE, "Offset field is not permitted to be specified at the same time as any of the Activation Date or Deactivation Date attributes", RequestOperation.UniqueID, null);
						return;
					}
					if (OldAct == null)
					{
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_ILLEGAL_OPERATION, "An offset cannot be used to specify new Deactivation Date attribute value since no Activation Date has been specified for the existing key", RequestOperation.UniqueID, null);
						return;
					}
				}
				byte[] KeyID = NewStorageKeyID();
				int NewIndex;
				try
				{
					NewIndex = FStorage.CreateKey(OldKey.Algorithm, OldKey.Bits, KeyID);
				}
				catch (Exception E)
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
					return;
				}
				string NewUID = GenerateUniqueIdentifier(ID);
				DateTime Now = DateTimeNow();
				for (int i = 0; i < Old.Count; i++)
				{
					if (Array.IndexOf(RekeyNotCopied, Old[i].Name) >= 0)
						continue;
					int j = T.Add(Old[i]);
					T[j].Index = Old[i].Index;
					if (T[j] is TElKMIPUsageLimitsAttribute)
						((TElKMIPUsageLimitsAttribute)T[j]).ULCount = ((TElKMIPUsageLimitsAttribute)T[j]).ULTotal;
					if (Old[i].Name == "Name")
						RemoveAttribute(Kind, Index, "Name", Old[i].Index);
				}
				if (RequestOperation.Offset > 0)
				{
					DateTime NewAct = DateTimeAddSeconds(Now, RequestOperation.Offset);
					T.AddActivationDate(NewAct);
					if (OldDeact != null)
						T.AddDeactivationDate(((TElKMIPDeactivationDateAttribute)OldDeact).Value + (NewAct - ((TElKMIPActivationDateAttribute)OldAct).Value));
				}
				else
				{
					if (OldAct != null)
						T.AddActivationDate(((TElKMIPActivationDateAttribute)OldAct).Value);
					if (OldDeact != null)
						T.AddDeactivationDate(((TElKMIPDeactivationDateAttribute)OldDeact).Value);
				}
				CopyAttributes(RequestOperation.TemplateAttribute, T);
				AddNewObjectAttributes(T, NewUID, K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY, 0, 0, KeyID, Now);
				T.AddLink(TSBKMIPLinkType.ltReplacedObjectLink, ID, 0);
				if (!SaveAtributes(Kind, NewIndex, T))
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE, __Global.SErrorSavingData, RequestOperation.UniqueID, null);
					return;
				}
				AddStoredLink(Kind, Index, TSBKMIPLinkType.ltReplacementObjectLink, NewUID);
				PutDateAttribute(Kind, Index, "Last Change Date", Now);
				Rekey(0, NewUID, T, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			finally
			{
				object Tmp = Old;
				FreeAndNil(ref Tmp);
				Tmp = T;
				FreeAndNil(ref Tmp);
			}
		}

		protected internal static HashAlgorithmName DotNetHash(int KMIPHashing, HashAlgorithmName Default)
		{
			switch (KMIPHashing)
			{
				case K.SB_KMIP_HASHING_ALGORITHM_SHA1: return HashAlgorithmName.SHA1;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA256: return HashAlgorithmName.SHA256;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA384: return HashAlgorithmName.SHA384;
				case K.SB_KMIP_HASHING_ALGORITHM_SHA512: return HashAlgorithmName.SHA512;
				case K.SB_KMIP_HASHING_ALGORITHM_MD5: return HashAlgorithmName.MD5;
				default: return Default;
			}
		}

		/// <summary>
		/// Derives a symmetric key from a stored symmetric key or secret data that allows key
		/// derivation: PBKDF2 (PRF HMAC with the parameters' hash, SHA-1 by default, the PKCS #5 PRF)
		/// over salt and iteration count, or HMAC of the derivation data keyed with the base object
		/// (SHA-256 by default). The length comes from the template's Cryptographic Length.
		/// </summary>
		protected internal override void DoDeriveKey(TElKMIPDeriveKeyRequest RequestOperation, ref bool Success)
		{
			string ID = "";
			short Kind = 0;
			Success = false;
			if (RequestOperation.ObjectType != K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_OPERATION_NOT_SUPPORTED, "Operation not supported", RequestOperation.UniqueID, null);
				return;
			}
			int Index = FindRequestObject(RequestOperation, RequestOperation.UniqueIdentifiersCount > 0 ? RequestOperation[0] : "", true, ref ID, ref Kind);
			if (Index == -1)
				return;
			if ((ObjectIntegerAttribute(Kind, Index, "Cryptographic Usage Mask", 0) & K.SB_KMIP_CRYPTOGRAPHIC_USAGE_MASK_DERIVE_KEY) == 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object specified is not able to be used for key derivation", RequestOperation.UniqueID, null);
				return;
			}
			byte[] Base = null;
			if (Kind == TElKMIPObjectKinds.okKey && StoredKey(Index) is TElSymmetricKeyMaterial)
				Base = ((TElSymmetricKeyMaterial)StoredKey(Index)).Key;
			else if (Kind == TElKMIPObjectKinds.okOpaqueObject)
			{
				TElKMIPObject Data = KMIPObjectFromBytes(FStorage.get_Objects(Index));
				if (Data is TElKMIPSecretDataObject)
					Base = KeyBlockBytes(((TElKMIPSecretDataObject)Data).KeyBlock);
			}
			if (Base == null || Base.Length == 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_PERMISSION_DENIED, "Object specified is not able to be used for key derivation", RequestOperation.UniqueID, null);
				return;
			}
			TElKMIPAttribute Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Length", 0);
			int Length = (Attr != null) ? ((TElKMIPCryptographicLengthAttribute)Attr).Value : 0;
			Attr = RequestOperation.TemplateAttribute.GetItemByName("Cryptographic Algorithm", 0);
			int KMIPAlgorithm = (Attr != null) ? ((TElKMIPCryptographicAlgorithmAttribute)Attr).Value : 0;
			int Algorithm = SymmetricKeyAlgorithmFromKMIP(KMIPAlgorithm, ref Length);
			if (Algorithm == A.SB_ALGORITHM_UNKNOWN || Length <= 0 || (Length % 8) != 0)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, __Global.SIllegalSymmetricKeyAlgorithm, RequestOperation.UniqueID, null);
				return;
			}
			TElKMIPDerivationParameters Params = RequestOperation.DerivationParameters;
			int Hashing = (Params != null && Params.CryptographicParameters != null) ? Params.CryptographicParameters.HashingAlgorithm : 0;
			byte[] Derived;
			try
			{
				switch (RequestOperation.DerivationMethod)
				{
					case K.SB_KMIP_DERIVATION_METHOD_PBKDF2:
						if (Params == null || Params.IterationCount <= 0)
						{
							FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Iteration count is not set", RequestOperation.UniqueID, null);
							return;
						}
						Derived = Rfc2898DeriveBytes.Pbkdf2(Base, Params.Salt ?? new byte[0], Params.IterationCount, DotNetHash(Hashing, HashAlgorithmName.SHA1), Length / 8);
						break;
					case K.SB_KMIP_DERIVATION_METHOD_HMAC:
					{
						using (IncrementalHash Mac = IncrementalHash.CreateHMAC(DotNetHash(Hashing, HashAlgorithmName.SHA256), Base))
						{
							Mac.AppendData((Params != null && Params.DerivationData != null) ? Params.DerivationData : new byte[0]);
							byte[] Full = Mac.GetHashAndReset();
							if (Full.Length < Length / 8)
							{
								FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_INVALID_FIELD, "Cryptographic length exceeds the HMAC output", RequestOperation.UniqueID, null);
								return;
							}
							Derived = new byte[Length / 8];
							Buffer.BlockCopy(Full, 0, Derived, 0, Derived.Length);
						}
						break;
					}
					default:
						FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_FEATURE_NOT_SUPPORTED, "Derivation method not supported", RequestOperation.UniqueID, null);
						return;
				}
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			byte[] KeyID = NewStorageKeyID();
			TElSymmetricKeyMaterial Key = new TElSymmetricKeyMaterial(Algorithm, (SBCryptoProv.TElCustomCryptoProvider)null);
			int NewIndex;
			try
			{
				Key.Key = Derived;
				NewIndex = FStorage.AddKey(Key, true, KeyID);
			}
			catch (Exception E)
			{
				FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_CRYPTOGRAPHIC_FAILURE, E.Message, RequestOperation.UniqueID, null);
				return;
			}
			string NewUID = GenerateUniqueIdentifier(ID);
			TElKMIPTemplateAttribute T = new TElKMIPTemplateAttribute();
			try
			{
				AddRequestedUsageMask(T, RequestOperation.TemplateAttribute);
				CopyAttributes(RequestOperation.TemplateAttribute, T);
				AddNewObjectAttributes(T, NewUID, K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY, KMIPSymmetricKeyAlgorithm(Algorithm), Length, KeyID, DateTimeNow());
				T.AddLink(K.SB_KMIP_LINK_TYPE_DERIVATION_BASE_OBJECT, ID, 0);
				if (!SaveAtributes(TElKMIPObjectKinds.okKey, NewIndex, T))
				{
					FailureResponse(RequestOperation.Operation, K.SB_KMIP_RESULT_REASON_GENERAL_FAILURE, __Global.SErrorSavingData, RequestOperation.UniqueID, null);
					return;
				}
				AddStoredLink(Kind, Index, K.SB_KMIP_LINK_TYPE_DERIVED_KEY, NewUID);
				DeriveKey(0, NewUID, T, RequestOperation.UniqueID, null, null);
				Success = true;
			}
			finally
			{
				object Tmp = T;
				FreeAndNil(ref Tmp);
			}
		}
	}
}
