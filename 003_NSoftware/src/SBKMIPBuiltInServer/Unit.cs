/*
 * Holds KMIP search criteria and keeps three registries that tie a correlation value (a byte
 * array) to crypto and hash objects at the same index. Parameters in TElKMIPSearchParam are set
 * through plain properties, with integer and date ranges kept as min/max pairs.
 * TElKMIPSavingEncryptList, TElKMIPSavingSignList and TElKMIPSavingHashList each store parallel
 * lists filled together by Add and shrunk together by Remove. A caller gets an index from Add or
 * Find and then reads the matching crypto, hash, IV or data slot by that index. Destroy empties
 * the lists and then releases each one.
 */
using System;
using SBUtils;
using SBConstants;
using SBLDAPUtils;
using SBConverter;
using SBRandom;
using SBADO;
using System.Linq;
using SBX509;
using SBAttributeCertificate;
using SBASN1;
using SBASN1Tree;
using SBMessageDigest;
using SBMD2;
using SBMD4;
using SBMD5;
using SBSHA;
using SBTiger;
using SBPKCS5;
using SBPKCS12;
using SBHMAC;
using SBBlake2;
using SBFMTCustomLogger;
using SBCustomCertStorage;
using SBCDP;
using SBRDN;
using SBKeyStorage;
using SBHTTP;
using SBAlgorithmIdentifier;
using SBSymmetricCrypto;
using SBHashFunction;
using SBPEM;
using SBRijndael;
using SBPEMKeyStorage;
using SBDSA;
using SBRSA;
using SBDiffieHellman;
using SBCMSAttributes;
using SBCertificateFields;
using SBWinCertStorage;
using SBPGPKeys;
using SBPGPKeyring;
using SBMIME;
using SBTSPClient;
using SBTSPMessages;
using SBPEMKeyStorageReader;
using SBEnhCertExt;
using SBHTMLMessage;
using SBCAPI2;
using SBECC;
using SBPKIFormat;
using SBJSON;
using SBTrustManager;
using SBCMSRecipient;
using SBPGPMessage;
using SBLDAPClient;
using SBLDAPList;
using SBLDAPMessages;
using SBPKITypes;
using SBCertGraph;
using SBCertValidation;
using SBCertVerifier;
using SBOCSPCommon;
using SBCRLCommon;
using SBOCSPClient;
using SBPDFSecurity;
using SBOCSPMessages;
using SBCertUtils;
using SBSignificantCertificateFields;
using SBPDFCore;
using SBPDFUtils;
using SBPDFSigner;
using SBPDFEncryptor;
using SBPDFDecryptor;
using SBPDFConverter;
using SBPDFConstants;
using SBPSS;
using SBComprAlgIdentifiers;
using SBCMSEnvelopedData;
using SBCMSSignedData;
using SBSignedFile;
using SBOAEP;
using SBCMSRecipientList;
using SBASN1Template;
using SBASN1Common;
using SBASN1Alerts;
using SBCMSCommon;
using SBPGPKeyringReader;
using SBDHPrivateKeyStorage;
using SBDSAPrivateKeyStorage;
using SBECCPrivateKeyStorage;
using SBRSAPrivateKeyStorage;
using SBX25519;
using SBX448;
using SBEd25519;
using SBEd448;
using SBPBKDF1;
using SBPBKDF2;
using SBBlindSignatures;
using SBBitConverter;
using SBTimeValue;
using SBASN1Parser;
using SBPEMDecoder;
using SBPEMKeyFactory;
using SBHTMLDecoder;
using SBSecureStrings;
using SBCustomCrypto;
using SBKDFCommon;
using SBHKDF;
using SBKeyMaterial;
using SBCertStorage;
using SBMsg;
using SBProxy;
using SBDigestCalculator;
using SBPubKeyStorage;
using SBPasswordedCSPStorage;
using SBSSLCommon;
using SBSSLConstants;
using SBComprMethods;
using SBCipherSuites;
using SBSSLConnection;
using SBSSLLogger;
using SBSSLServer;
using SBCMSRecipientInfo;
using SBCMP;
using SBArmor;
using SBDNSClient;
using SBDNSQuery;
using SBPGPKDF;
using SBPGPKeyData;
using SBPGPProtectedData;
using SBPGPSessionKeyData;
using SBTransform;
using SBXMLDefs;
using SBXMLUtils;
using SBXMLEC;
using SBPDFCustomSecurityHandler;
using SBKSSProvider;
using SBKMIPBuiltInServer;
using SBBaseClasses;
using SBLists;
using SBStringBuilder;

namespace SBKMIPBuiltInServer
{
	/// <summary>
	/// One search criterion: a Name, a DataType code and value fields of several types, of which
	/// the DataType presumably selects one; the integer and date values form inclusive-looking
	/// pairs, though the shown code never compares them.
	/// </summary>
	public class TElKMIPSearchParam : TSBDisposableBase
	{

		private string FName;
		private int FCount;
		private short FDataType;
		private string FStringValue;
		private int FMinIntValue;
		private int FMaxIntValue;
		private DateTime FMinDateTimeValue;
		private DateTime FMaxDateTimeValue;
		private bool FBoolValue;
		private byte[] FByteValue;
		private bool FMultiple;
		private void SetByteValue(byte[] Value)
		{
			// The incoming array goes through SBUtils CloneArray instead of being stored by
			// reference, so ByteValue is always set through this method.
			FByteValue = SBUtils.__Global.CloneArray(Value);
		}



		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				FName = value;
			}
		}


		public int Count
		{
			get
			{
				return FCount;
			}
			set
			{
				FCount = value;
			}
		}


		public short DataType
		{
			get
			{
				return FDataType;
			}
			set
			{
				FDataType = value;
			}
		}


		public string StringValue
		{
			get
			{
				return FStringValue;
			}
			set
			{
				FStringValue = value;
			}
		}


		public int MinIntValue
		{
			get
			{
				return FMinIntValue;
			}
			set
			{
				FMinIntValue = value;
			}
		}


		public int MaxIntValue
		{
			get
			{
				return FMaxIntValue;
			}
			set
			{
				FMaxIntValue = value;
			}
		}


		public DateTime MinDateTimeValue
		{
			get
			{
				return FMinDateTimeValue;
			}
			set
			{
				FMinDateTimeValue = value;
			}
		}


		public DateTime MaxDateTimeValue
		{
			get
			{
				return FMaxDateTimeValue;
			}
			set
			{
				FMaxDateTimeValue = value;
			}
		}


		public bool BoolValue
		{
			get
			{
				return FBoolValue;
			}
			set
			{
				FBoolValue = value;
			}
		}


		public byte[] ByteValue
		{
			get
			{
				return FByteValue;
			}
			set
			{
				SetByteValue(value);
			}
		}


		public bool Multiple
		{
			get
			{
				return FMultiple;
			}
			set
			{
				FMultiple = value;
			}
		}
	}


	public class Unit : __Global
	{
	}


	/// <summary>
	/// Plain record of three numbers (index, kind, type); nothing here checks or links them.
	/// </summary>
	internal class TElKMIPStorageObject : TSBDisposableBase
	{
		private int FObjectIndex;
		private short FObjectKind;
		private int FObjectType;



		public int ObjectIndex
		{
			get
			{
				return FObjectIndex;
			}
			set
			{
				FObjectIndex = value;
			}
		}


		public short ObjectKind
		{
			get
			{
				return FObjectKind;
			}
			set
			{
				FObjectKind = value;
			}
		}


		public int ObjectType
		{
			get
			{
				return FObjectType;
			}
			set
			{
				FObjectType = value;
			}
		}
	}

	/// <summary>
	/// Four lists kept in lockstep: position i in FCorrelationValues, FIVs, FDatas and FCryptoList
	/// all describe the same entry, so every change must touch all four at the same index.
	/// </summary>
	public class TElKMIPSavingEncryptList : TSBDisposableBase
	{
		protected internal TElByteArrayList FCorrelationValues;
		protected internal TElByteArrayList FIVs;
		protected internal TElByteArrayList FDatas;
		protected internal SBLists.ArrayList FCryptoList;



		/// <summary>
		/// Returns null instead of throwing when Index is at or past the end; for example, with 2
		/// entries, Index 2 gives null.
		/// </summary>
		protected internal TElCustomCrypto GetCryptos(int Index)
		{
			TElCustomCrypto result;
			TElCustomCrypto crypto = default(TElCustomCrypto);
			if (Index < FCryptoList.Count)
			{
				crypto = FCryptoList[Index] as TElCustomCrypto;
				result = crypto;
				return result;
			}
			else
			{
				result = null;
				return result;
			}
		}

		/// <summary>
		/// The entry count is read from the correlation list alone, which is valid only while the
		/// four lists stay the same length.
		/// </summary>
		protected internal int GetCount()
		{
			int result;
			result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingEncryptList() : base()
		{
			FCorrelationValues = new TElByteArrayList();
			FIVs = new TElByteArrayList();
			FDatas = new TElByteArrayList();
			FCryptoList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Clear runs first so the lists are empty before they are released.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
			{
				Clear();
			}

			// FreeAndNil takes an object by ref, so each field is passed through a temporary and
			// then assigned back from it, which leaves the field holding whatever FreeAndNil left
			// there.
			object tempVar = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCorrelationValues = (TElByteArrayList)tempVar;

			tempVar = FIVs;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FIVs = (TElByteArrayList)tempVar;

			tempVar = FDatas;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FDatas = (TElByteArrayList)tempVar;

			tempVar = FCryptoList;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCryptoList = (SBLists.ArrayList)tempVar;
			base.Destroy();
		}

		/// <summary>
		/// Appends one entry to all four lists and returns its index in the correlation list;
		/// because the lists grow together, that index also locates the IV, the data slot and the
		/// crypto.
		/// </summary>
		public int Add(byte[] CorrelationValue, byte[] IV, TElCustomCrypto Crypto)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FIVs.Add(IV);
			// The data slot starts as an empty array, so Datas has a valid entry at every index
			// from the moment Add returns.
			FDatas.Add(SBUtils.__Global.EmptyArray());
			FCryptoList.Add(Crypto);
			return result;
		}

		/// <summary>
		/// Frees the crypto object at Index and then deletes that position from every list, which
		/// shifts later entries down by one and changes the indexes callers got earlier.
		/// </summary>
		public void Remove(int Index)
		{
			(FCryptoList[Index] as TElCustomCrypto).Free();
			FCryptoList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
			FIVs.Delete(Index);
			FDatas.Delete(Index);
		}

		/// <summary>
		/// Empties all four lists together so their lengths stay equal; unlike Remove, this frees
		/// none of the crypto objects.
		/// </summary>
		public void Clear()
		{
			FCryptoList.Clear();
			CorrelationValues.Clear();
			FIVs.Clear();
			FDatas.Clear();
		}

		/// <summary>
		/// Linear search that compares contents, not references, and returns the first matching
		/// index, or -1 if nothing matches or the list is empty; with values [A, B, A], Find(A)
		/// returns 0.
		/// </summary>
		public int Find(byte[] CorrelationValue)
		{
			int result;
			int i;
			int limit = FCorrelationValues.Count - 1;
			result = -1;
			i = 0;
			// Limit starts at Count - 1, so an empty list (limit -1) skips the loop; otherwise
			// limit is raised to Count and the do-while visits i = 0 .. Count - 1.
			if (i <= limit)
			{
				limit++;
				do
				{
					if (SBUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = i;
						break;
					}
					i++;
				} while (!(i == limit));
			}
			return result;
		}

		/// <summary>
		/// The default indexer is published as Cryptos and forwards to GetCryptos, so an
		/// out-of-range index yields null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Cryptos")]
		public TElCustomCrypto this[int Index]
		{
			get
			{
				return GetCryptos(Index);
			}
		}


		public TElByteArrayList CorrelationValues
		{
			get
			{
				return FCorrelationValues;
			}
		}


		public TElByteArrayList IVs
		{
			get
			{
				return FIVs;
			}
		}


		public TElByteArrayList Datas
		{
			get
			{
				return FDatas;
			}
		}


		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}

	/// <summary>
	/// Three parallel lists, one entry per correlation value: the correlation bytes, a crypto
	/// object and a hash function, all at the same index.
	/// </summary>
	public class TElKMIPSavingSignList : TSBDisposableBase
	{
		protected internal TElByteArrayList FCorrelationValues;
		protected internal SBLists.ArrayList FCryptoList;
		protected internal SBLists.ArrayList FHashList;



		protected internal TElCustomCrypto GetCryptos(int Index)
		{
			TElCustomCrypto result;
			TElCustomCrypto crypto = default(TElCustomCrypto);
			if (Index < FCryptoList.Count)
			{
				crypto = FCryptoList[Index] as TElCustomCrypto;
				result = crypto;
				return result;
			}
			else
			{
				result = null;
				return result;
			}
		}

		/// <summary>
		/// Like GetCryptos, gives null when Index is at or past the end of the hash list.
		/// </summary>
		protected internal TElHashFunction GetHashes(int Index)
		{
			TElHashFunction result;
			TElHashFunction hash = default(TElHashFunction);
			if (Index < FHashList.Count)
			{
				hash = FHashList[Index] as TElHashFunction;
				result = hash;
				return result;
			}
			else
			{
				result = null;
				return result;
			}
		}

		protected internal int GetCount()
		{
			int result;
			result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingSignList() : base()
		{
			FCorrelationValues = new TElByteArrayList();
			FCryptoList = new SBLists.ArrayList();
			FHashList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Empties the lists with Clear, then releases each list through a temporary, because
		/// FreeAndNil needs an object reference.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
			{
				Clear();
			}

			object tempVar = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCorrelationValues = (TElByteArrayList)tempVar;

			tempVar = FCryptoList;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCryptoList = (SBLists.ArrayList)tempVar;

			tempVar = FHashList;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FHashList = (SBLists.ArrayList)tempVar;
			base.Destroy();
		}

		/// <summary>
		/// Appends to the correlation, hash and crypto lists and returns the correlation index,
		/// which is also the index of the hash and crypto.
		/// </summary>
		public int Add(byte[] CorrelationValue, TElCustomCrypto Crypto, TElHashFunction Hash)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FHashList.Add(Hash);
			FCryptoList.Add(Crypto);
			return result;
		}

		/// <summary>
		/// Frees the hash, then the crypto at Index, and then deletes that position from all three
		/// lists so they stay aligned.
		/// </summary>
		public void Remove(int Index)
		{
			(FHashList[Index] as TElHashFunction).Free();
			FHashList.RemoveAt(Index);
			(FCryptoList[Index] as TElCustomCrypto).Free();
			FCryptoList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
		}

		/// <summary>
		/// Empties all three lists together without freeing the stored objects.
		/// </summary>
		public void Clear()
		{
			FHashList.Clear();
			FCryptoList.Clear();
			CorrelationValues.Clear();
		}

		/// <summary>
		/// Returns the first index whose stored bytes equal CorrelationValue by content, or -1; an
		/// empty list returns -1 without entering the loop.
		/// </summary>
		public int Find(byte[] CorrelationValue)
		{
			int result;
			int i;
			int limit = FCorrelationValues.Count - 1;
			result = -1;
			i = 0;
			if (i <= limit)
			{
				limit++;
				do
				{
					if (SBUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = i;
						break;
					}
					i++;
				} while (!(i == limit));
			}
			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("Cryptos")]
		public TElCustomCrypto this[int Index]
		{
			get
			{
				return GetCryptos(Index);
			}
		}


		/// <summary>
		/// The indexer already serves cryptos, so hashes are exposed through this method, which
		/// returns null for an index past the end.
		/// </summary>
		public TElHashFunction get_Hashes(int Index)
		{
			return GetHashes(Index);
		}

		public TElByteArrayList CorrelationValues
		{
			get
			{
				return FCorrelationValues;
			}
		}


		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}

	/// <summary>
	/// Two parallel lists: a correlation value and its hash function at the same index.
	/// </summary>
	public class TElKMIPSavingHashList : TSBDisposableBase
	{
		protected internal TElByteArrayList FCorrelationValues;
		protected internal SBLists.ArrayList FHashList;



		protected internal TElHashFunction GetHashes(int Index)
		{
			TElHashFunction result;
			TElHashFunction hash = default(TElHashFunction);
			if (Index < FHashList.Count)
			{
				hash = FHashList[Index] as TElHashFunction;
				result = hash;
				return result;
			}
			else
			{
				result = null;
				return result;
			}
		}

		protected internal int GetCount()
		{
			int result;
			result = FCorrelationValues.Count;
			return result;
		}

		public TElKMIPSavingHashList() : base()
		{
			FCorrelationValues = new TElByteArrayList();
			FHashList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Empties both lists with Clear and then releases each one through a temporary.
		/// </summary>
		public override void Destroy()
		{
			if (FCorrelationValues.Count > 0)
			{
				Clear();
			}

			object tempVar = FCorrelationValues;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FCorrelationValues = (TElByteArrayList)tempVar;

			tempVar = FHashList;
			SBUtils.__Global.FreeAndNil(ref tempVar);
			FHashList = (SBLists.ArrayList)tempVar;
			base.Destroy();
		}

		/// <summary>
		/// Appends to both lists and returns the correlation index, which is also the hash index.
		/// </summary>
		public int Add(byte[] CorrelationValue, TElHashFunction Hash)
		{
			int result;
			result = FCorrelationValues.Add(CorrelationValue);
			FHashList.Add(Hash);
			return result;
		}

		/// <summary>
		/// Frees the hash at Index and then removes that position from both lists; later entries
		/// move down by one.
		/// </summary>
		public void Remove(int Index)
		{
			(FHashList[Index] as TElHashFunction).Free();
			FHashList.RemoveAt(Index);
			FCorrelationValues.Delete(Index);
		}

		/// <summary>
		/// Empties both lists together without freeing the hash objects.
		/// </summary>
		public void Clear()
		{
			FHashList.Clear();
			CorrelationValues.Clear();
		}

		/// <summary>
		/// Content-based linear search giving the first match or -1; the loop bounds work the same
		/// way as in the other two lists.
		/// </summary>
		public int Find(byte[] CorrelationValue)
		{
			int result;
			int i;
			int limit = FCorrelationValues.Count - 1;
			result = -1;
			i = 0;
			if (i <= limit)
			{
				limit++;
				do
				{
					if (SBUtils.__Global.CompareContent(FCorrelationValues[i], CorrelationValue))
					{
						result = i;
						break;
					}
					i++;
				} while (!(i == limit));
			}
			return result;
		}

		/// <summary>
		/// The default indexer here is published as Hashes and returns null when the index is at or
		/// past the end.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Hashes")]
		public TElHashFunction this[int Index]
		{
			get
			{
				return GetHashes(Index);
			}
		}


		public TElByteArrayList CorrelationValues
		{
			get
			{
				return FCorrelationValues;
			}
		}


		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}
}
