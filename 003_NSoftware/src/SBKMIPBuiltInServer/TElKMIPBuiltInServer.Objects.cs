using System;
using SBCustomCrypto;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPEncodingCommon;
using SBKMIPMessageEncoding;
using SBKMIPServer;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;
using SBUniversalKeyStorage;
using SBX509;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using K = SBKMIPConstants.__Global;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// Storage helpers of the built-in server that its handlers call: integer attribute values, the
	/// key list of the storage (the certificate storage's own indexer returns certificates), request
	/// object lookup, attribute list upkeep, and conversion between stored objects and KMIP objects.
	/// </summary>
	public partial class TElKMIPBuiltInServer
	{
		/// <summary>
		/// Reads back the 4-byte big-endian form SetIntegerValue stores. Any other length throws
		/// EElKMIPError, as GetDateTimeValue does, so callers' catch blocks read it as "not set".
		/// </summary>
		protected internal int GetIntegerValue(byte[] Value)
		{
			if (Value == null || Value.Length != 4)
				throw new SBKMIPConstants.EElKMIPError("Invalid Integer value");
			return (Value[0] << 24) | (Value[1] << 16) | (Value[2] << 8) | Value[3];
		}

		/// <summary>The key at Index of the storage's key list.</summary>
		protected internal TElKeyMaterial StoredKey(int Index)
		{
			return ((TElUniversalKeyStorage)FStorage)[Index];
		}

		/// <summary>
		/// Resolves the request's identifier (the ID placeholder when it is empty and may be used)
		/// and finds the object. Answers the failure itself and returns -1 when the identifier is
		/// empty, no object has it, or (RefuseArchived) the object is archived.
		/// </summary>
		protected internal int FindRequestObject(SBKMIPOperations.TElKMIPRequestBatchItem Request, string UniqueIdentifier, bool RefuseArchived, ref string ID, ref short ObjectKind)
		{
			ID = UniqueIdentifier;
			if (ID == "" && FCanUseIDPlaceholder)
				ID = FIDPlaceholder;
			if (ID == "")
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "UniqueIdentifier is empty", Request.UniqueID, null);
				return -1;
			}
			int Result = FindObject(ID, ref ObjectKind);
			if (Result == -1)
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_ITEM_NOT_FOUND, "Object not found", Request.UniqueID, null);
				return -1;
			}
			if (RefuseArchived && ObjectIsArchived(ObjectKind, Result))
			{
				FailureResponse(Request.Operation, K.SB_KMIP_RESULT_REASON_OBJECT_ARCHIVED, "Object is archived", Request.UniqueID, null);
				return -1;
			}
			return Result;
		}

		/// <summary>An integer attribute of a stored object, or Default when it is missing or unreadable.</summary>
		protected internal int ObjectIntegerAttribute(short ObjectKind, int Index, string Name, int Default)
		{
			try
			{
				return GetIntegerValue(GetAttributeValue(ObjectKind, Index, Name, 0));
			}
			catch (Exception)
			{
				return Default;
			}
		}

		/// <summary>Writes one attribute instance and lists its storage name.</summary>
		protected internal void PutAttribute(short ObjectKind, int Index, TElKMIPAttribute Attribute)
		{
			SetAttributeValue(ObjectKind, Index, Attribute.Name, Attribute.Index, AttributeValueAsByteArray(Attribute));
			AddAttributeNameIfNotExist(ObjectKind, Index, StorageAttributeName(Attribute.Name, Attribute.Index));
		}

		/// <summary>Empties one attribute instance and drops its storage name.</summary>
		protected internal void RemoveAttribute(short ObjectKind, int Index, string Name, int AttributeIndex)
		{
			SetAttributeValue(ObjectKind, Index, Name, AttributeIndex, EmptyArray());
			DeleteAttributeName(ObjectKind, Index, StorageAttributeName(Name, AttributeIndex));
		}

		protected internal void PutDateAttribute(short ObjectKind, int Index, string Name, DateTime Value)
		{
			SetAttributeValue(ObjectKind, Index, Name, 0, SetDateTimeValue(Value));
			AddAttributeNameIfNotExist(ObjectKind, Index, StorageAttributeName(Name, 0));
		}

		protected internal void PutIntegerAttribute(short ObjectKind, int Index, string Name, int Value)
		{
			SetAttributeValue(ObjectKind, Index, Name, 0, SetIntegerValue(Value));
			AddAttributeNameIfNotExist(ObjectKind, Index, StorageAttributeName(Name, 0));
		}

		/// <summary>
		/// Every stored attribute instance of the object (all of them when Names is null or empty,
		/// else those whose name is listed), in the order of the object's attribute list.
		/// </summary>
		protected internal void ReadAttributes(short ObjectKind, int Index, string[] Names, TElKMIPAttributesList Dest)
		{
			TElStringList List = GetAttributeNames(ObjectKind, Index);
			try
			{
				for (int i = 0; i < List.Count; i++)
				{
					int AttrIndex = 0;
					string Name = KMIPAttributeName(List[i], ref AttrIndex);
					if (Names != null && Names.Length > 0 && Array.IndexOf(Names, Name) < 0)
						continue;
					TElKMIPAttribute Attr = AttributeFromByteArray(Name, GetAttributeValue(ObjectKind, Index, Name, AttrIndex), AttrIndex);
					if (Attr == null)
						continue;
					try
					{
						Dest[Dest.Add(Attr)].Index = AttrIndex;
					}
					finally
					{
						object Tmp = Attr;
						FreeAndNil(ref Tmp);
					}
				}
			}
			finally
			{
				object Tmp = List;
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>A fresh key ID no stored key or certificate carries (the rule of DoCreateObject).</summary>
		protected internal byte[] NewStorageKeyID()
		{
			byte[] Result;
			do
			{
				Result = BytesOfString(SBRandom.__Global.SBRndString(10));
			} while (!((FStorage.FindKey(Result) == -1) && (FStorage.Find(Result) == -1)));
			return Result;
		}

		/// <summary>
		/// The state a new object takes from its dates, as DoCreateObject sets it: Deactivated when the
		/// deactivation date is reached, else Active when the activation date is, else Pre-Active.
		/// </summary>
		protected internal int StateFromDates(DateTime ActivationDate, DateTime DeactivationDate, DateTime Now)
		{
			if (!IsEmptyDateTime(DeactivationDate) && !DateTimeAfter(DeactivationDate, Now))
				return TElKMIPObjectState.osDeactive;
			if (!IsEmptyDateTime(ActivationDate) && !DateTimeAfter(ActivationDate, Now))
				return TElKMIPObjectState.osActive;
			return TElKMIPObjectState.osPreActive;
		}

		/// <summary>TTLV bytes of a KMIP object (the form data objects are stored in).</summary>
		protected internal static byte[] KMIPObjectToBytes(TElKMIPObject Obj)
		{
			byte[] Result = null;
			TElKMIPNode Node = new TElKMIPNode();
			TElKMIPTTLVEncoder Encoder = new TElKMIPTTLVEncoder();
			try
			{
				Obj.SaveToNode(Node);
				Encoder.Encode(Node, ref Result);
			}
			finally
			{
				object Tmp = Node;
				FreeAndNil(ref Tmp);
				Tmp = Encoder;
				FreeAndNil(ref Tmp);
			}
			return Result;
		}

		protected internal static TElKMIPObject KMIPObjectFromBytes(byte[] Data)
		{
			TElKMIPNode Node = new TElKMIPNode();
			TElKMIPTTLVEncoder Encoder = new TElKMIPTTLVEncoder();
			TElKMIPObjectFactory Factory = new TElKMIPObjectFactory();
			try
			{
				Encoder.Decode(Data, Node);
				TElKMIPObject Result = Factory.CreateInstance(Node.TagName);
				Result.LoadFromNode(Node);
				return Result;
			}
			finally
			{
				object Tmp = Node;
				FreeAndNil(ref Tmp);
				Tmp = Encoder;
				FreeAndNil(ref Tmp);
				Tmp = Factory;
				FreeAndNil(ref Tmp);
			}
		}

		/// <summary>
		/// The stored object as the KMIP object Get returns: certificates as X.509 DER, symmetric keys
		/// as raw key bytes, public/private keys in the key material's own encoding (PKCS#1 for RSA,
		/// raw otherwise), data objects as they were registered.
		/// </summary>
		protected internal TElKMIPObject StoredObjectAsKMIP(short ObjectKind, int Index, int ObjectType)
		{
			if (ObjectKind == TElKMIPObjectKinds.okCertificate)
				return new TElKMIPCertificateObject(K.SB_KMIP_CERTIFICATE_TYPE_X509, FStorage[Index].CertificateBinary);
			if (ObjectKind != TElKMIPObjectKinds.okKey)
				return KMIPObjectFromBytes(FStorage.get_Objects(Index));
			TElKeyMaterial Key = StoredKey(Index);
			int Algorithm = ObjectIntegerAttribute(ObjectKind, Index, "Cryptographic Algorithm", 0);
			int Length = ObjectIntegerAttribute(ObjectKind, Index, "Cryptographic Length", Key.Bits);
			TElKMIPKeyBlock Block;
			TElKMIPObject Result;
			if (ObjectType == K.SB_KMIP_OBJECT_TYPE_SYMMETRIC_KEY && Key is TElSymmetricKeyMaterial)
			{
				TElKMIPSymmetricKeyObject Sym = new TElKMIPSymmetricKeyObject(K.SB_KMIP_KEY_FORMAT_TYPE_RAW);
				Sym.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(((TElSymmetricKeyMaterial)Key).Key);
				Block = Sym.KeyBlock;
				Result = Sym;
			}
			else if (Key is TElPublicKeyMaterial)
			{
				int Format = (Key.Algorithm == SBConstants.__Global.SB_ALGORITHM_PK_RSA) ? K.SB_KMIP_KEY_FORMAT_TYPE_PKCS1 : K.SB_KMIP_KEY_FORMAT_TYPE_RAW;
				byte[] Value = (ObjectType == K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY) ? ((TElPublicKeyMaterial)Key).SaveSecret() : ((TElPublicKeyMaterial)Key).SavePublic();
				if (ObjectType == K.SB_KMIP_OBJECT_TYPE_PRIVATE_KEY)
				{
					TElKMIPPrivateKeyObject Priv = new TElKMIPPrivateKeyObject(Format);
					Priv.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(Value);
					Block = Priv.KeyBlock;
					Result = Priv;
				}
				else
				{
					TElKMIPPublicKeyObject Pub = new TElKMIPPublicKeyObject(Format);
					Pub.KeyBlock.KeyValue = new TElKMIPPlaintextKeyValue(Value);
					Block = Pub.KeyBlock;
					Result = Pub;
				}
			}
			else
				throw new SBKMIPConstants.EElKMIPError("Object type does not match type of cryptographic object provided");
			if (Algorithm > 0)
				Block.CryptographicAlgorithm = Algorithm;
			Block.CryptographicLength = Length;
			return Result;
		}

		/// <summary>The plaintext key bytes a KMIP key block carries (raw or transparent symmetric).</summary>
		protected internal static byte[] KeyBlockBytes(TElKMIPKeyBlock Block)
		{
			if (Block == null || Block.KeyValue == null)
				return null;
			if (Block.KeyValue is TElKMIPPlaintextKeyValue)
				return ((TElKMIPPlaintextKeyValue)Block.KeyValue).KeyMaterial;
			if (Block.KeyValue is TElKMIPTransparentSymmetricKeyValue)
				return ((TElKMIPTransparentSymmetricKeyValue)Block.KeyValue).Key;
			return null;
		}
	}
}
