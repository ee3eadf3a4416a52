using System;

using SBBaseClasses;
using SBAlgorithmIdentifier;
using SBArrayUtils;
using SBASN1;
using SBASN1Tree;
using SBASN1Types;
using SBBinaryReader;
using SBBinaryWriter;
using SBCustomCertStorage;
using SBCMSUtils;
using SBConstantGeneration;
using SBConstants;
using SBECCEncoder;
using SBGF2_mFp;
using SBGF2_mAlgorithms;
using SBMDPConstants;
using SBPublicKeyAlgorithms;
using SBPKCS12;
using SBRDN;
using SBRDNConstants;
using SBRSA;
using SBPEM;
using SBPKCS7;
using SBPKCS12Utils;
using SBSettings;
using SBSharedConstants;
using SBUtils;
using SBVersionConstants;
using SBX509;
using SBKMIPConstants;
using SBKMIPDefinitions;
using SBKMIPEncodingCommon;
using SBKMIPEncoding;
using SBKMIPEncoding1_3;
using SBKMIPServerMessageHandler;
using SBKMIPClient;
using SBKMIPServer;
using SBProtocolKMIP;
using SBMessages;
using SBProtocolKMIPClient;
using SBProtocolKMIPServer;
using SBRandom;
using SBHSMManager;
using SBCryptoProv;
using SBCryptoTransform;
using SBSimpleCryptoTransform;
using SBGOSTCryptoTransform;
using SBCryptoFactory;
using SBBlockCipherInterfaces;
using SBBlockCipher;
using SBBlowfish;
using SBCAST128;
using SBDES;
using SBRijndael;
using SBIDEA;
using SBRC4;
using SBRC2;
using SBGOSTCipher;
using SBMARS;
using SBCMAC;
using SBDSAUtils;
using SBDSAKey;
using SBDSA;
using SBECCConstants;
using SBECCKey;
using SBECDSASignatureParser;
using SBECDSA;
using SBCrypto;
using SBGOSTConstants;
using SBGOSTECCKey;
using SBGOSTECC;
using SBEAXConstants;
using SBEAXState;
using SBEAX;
using SBBlockCipherModeCommonTypes;
using SBBlockCipherModeBase;
using SBBERCTR;
using SBCFB;
using SBCTRConstants;
using SBCTR;
using SBECB;
using SBCSPRNGs;
using SBEncryptionTransform;
using SBCBC;
using SBOCB3;
using SBX509Intl;
using SBCertificateValidator;
using SBX509Utils;
using SBX509RevocationInfo;
using SBPKCS12KeyingAlgorithms;
using SBPFX;
using SBKMIPAdmin;
using SBKMIPAttributesFactory;
using SBKMIPAuth;
using SBKMIPAuthenticationSuite;
using SBKMIPCredential;
using SBKMIPName;
using SBKMIPTransport;
using SBKMIPTransportTCP;
using SBHash;
using SBSHA1;
using SBSHA256;
using SBSHA512;
using SBGOSTHash;
using SBMD5;
using SBRIPEMD160;
using SBSHA224;
using SBSHA384;
using SBPBKDF1;
using SBHMAC;
using SBPBKDF2;
using SBPBE;
using SBSHA3;
using SBPKCS10;
using SBCustomLogger;
using SBTimestampCore;
using SBOCSPCommon;
using SBOCSPCore;
using SBOCSPClient;
using SBOCSPServer;
using SBEMSA;
using SBEMSAPSS;
using SBRSASSLPSS;
using SBKeyStorage;
using SBX509KeyStorage;
using SBDSAKeyStorage;
using SBECDSAKeyStorage;
using SBKMIPKeyStorage;
using SBWinsock;
using SBSocket;
using SBWebSocket;
using SBWebSocketClient;
using SBWebSocketServer;
using SBSimpleServerSocket;
using SBSimpleServer;
using SBCryptoProvider;
using SBCryptoProvFactory;
using SBRSASSLCryptoProvider;
using SBCAdES;
using SBXAdES;
using SBWinCryptoCommon;
using SBWinCryptoNG;
using SBWinCryptoCAPI;
using SBNCryptoAPICryptoProvider;
using SBCryptoAPICryptoProvider;
using SBWinCryptoCryptoProvider;
using SBPublicKeyUtils;
using SBSecureKeyBlob;
using SBCryptoAPIKeyStorage;
using SBOpenEncryptedFile;
using SBFileDecryptionEngine;
using SBFPEConsts;
using SBFPECoreAbstractFE1;
using SBFFXStringHandler;
using SBFFXByteHandler;
using SBFFX;
using SBFPE;
using SBKeyIdentifierResolver;
using SBMath;
using SBVectorMath;
using SBModifyEncryptedFile;
using SBEncryptedFileDecryptor;
using SBCAdESCommon;
using SBCAdESCore;
using SBCAdESServer;
using SBCAdESClient;
using SBDigestUtils;
using SBJSONWebSignature;
using SBPKIConstantsHolder;
using SBPKIDefinitions;
using SBPKIEncoding1_3;
using SBProtocolPKI;
using SBMessages1;
using SBPKICertificateClients;
using SBPKICertificateServers;
using SBPKICertificateServerMessageHandlersBase;
using SBPKICertificateServerMessageHandlers;
using SBPKICertificateServerHandlersFactory;
using SBPKIServerEventDispatcher;
using SBPKIServers;
using SBXKMS;
using SBXMLEnc;
using SBXKMSClient;
using SBPKIMessages;
using SBXMLNamespaceManager;
using SBXMLCustomReferenceResolver;
using SBXMLCommon;
using SBXMLCore;
using SBAzure;
using SBAzureClient;
using SBAzureKeyVaultClient;



namespace SBKMIPAttributes
{
	///
	/// <summary>
	/// 	Defines RNG Parameters structure
	/// </summary>
	/// 
	///
	public class TElKMIPRNGParameters : TSBDisposableBase
	{
		/// <summary>
		/// Zero in any integer field means "not given". Setters accept only positive ranges, and
		/// SaveToNode writes only fields above zero.
		/// </summary>
		protected internal int FRNGAlgorithm;
		protected internal int FCryptographicAlgorithm;
		protected internal int FCryptographicLength;
		protected internal int FHashingAlgorithm;
		protected internal int FDRBGAlgorithm;
		protected internal int FRecommendedCurve;
		protected internal int FFIPS186Variation;
		/// <summary>
		/// FPredictionResistance has meaning only while FIsSetPredictionResistance is true, because
		/// SaveToNode checks the flag, not the value.
		/// </summary>
		protected internal bool FPredictionResistance;
		protected internal bool FIsSetPredictionResistance;

		/// <summary>
		/// The accepted range is 1..6. Anything else throws and leaves the field unchanged, so a
		/// failed assignment never clears an earlier value.
		/// </summary>
		protected internal void SetRNGAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 6)
			{
				FRNGAlgorithm = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown RNG Algorithm");
			}
		}

		protected internal void SetCryptographicAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 27)
			{
				FCryptographicAlgorithm = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Cryptographic Algorithm");
			}
		}

		/// <summary>
		/// No range check is done here. Zero or a negative value is stored, but SaveToNode then
		/// omits the length element.
		/// </summary>
		protected internal void SetCryptographicLength(int Value = 0)
		{
			FCryptographicLength = Value;
		}

		/// <summary>
		/// The accepted range is 1..13. Out-of-range values throw without changing the field.
		/// </summary>
		protected internal void SetHashingAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 13)
			{
				FHashingAlgorithm = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Hashing Algorithm");
			}
		}

		protected internal void SetDRBGAlgorithm(int Value)
		{
			if (Value >= 1 && Value <= 5)
			{
				FDRBGAlgorithm = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown DRBG Algorithm");
			}
		}

		/// <summary>
		/// The accepted range is 1..68. Out-of-range values throw without changing the field.
		/// </summary>
		protected internal void SetRecommendedCurve(int Value)
		{
			if (Value >= 1 && Value <= 68)
			{
				FRecommendedCurve = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown Recommended Curve");
			}
		}

		protected internal void SetFIPS186Variation(int Value)
		{
			if (Value >= 1 && Value <= 7)
			{
				FFIPS186Variation = Value;
			}
			else
			{
				throw new EElKMIPError("Unknown FIPS186 Variation");
			}
		}

		/// <summary>
		/// Setting either true or false marks the flag, so an explicit false is still written by
		/// SaveToNode.
		/// </summary>
		protected internal void SetPredictionResistance(bool Value)
		{
			FIsSetPredictionResistance = true;
			FPredictionResistance = Value;
		}

		/// <summary>
		/// Clear resets the presence flag but not FPredictionResistance itself. The stale value
		/// stays hidden because readers go by the flag.
		/// </summary>
		protected internal void Clear()
		{
			FCryptographicAlgorithm = 0;
			FCryptographicLength = 0;
			FHashingAlgorithm = 0;
			FRNGAlgorithm = 0;
			FDRBGAlgorithm = 0;
			FRecommendedCurve = 0;
			FFIPS186Variation = 0;
			FIsSetPredictionResistance = false;
		}
		// TElKMIPRNGParameters
		// ===================== Constructor & Destructor ===================== */

		public TElKMIPRNGParameters()
		{
			// Every field starts at zero, so a fresh instance reports IsSet() as false until an
			// RNG algorithm is assigned.
			Clear();
		}

		///
		/// <param name="RNGAlgorithm">
		/// 	Algorithm ID
		/// </param>
		public TElKMIPRNGParameters(int RNGAlgorithm) : this()
		{
			// This writes the field directly instead of going through SetRNGAlgorithm, so no range
			// check runs here. Zero leaves the instance unset, and SaveToNode would then throw.
			FRNGAlgorithm = RNGAlgorithm;
		}

		///
		/// <summary>
		/// 	Determines whether this instance has been set or not.
		/// </summary>
		///
		public bool IsSet()
		{
			// Only the RNG algorithm is mandatory. All other fields are optional, so a structure
			// holding only, say, RNGAlgorithm = 1 counts as set.
			bool Result = FRNGAlgorithm > 0;
			return Result;
		}

		///
		/// <summary>
		/// 	Saves this RNG Parameters structure to specific node. 
		/// </summary>
		///
		public void SaveToNode(TElKMIPNode ANode)
		{
			// The check runs before the node is touched, so an invalid structure throws without
			// leaving a half-written node.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid RNG Parameters");
			}
			// The node itself becomes the RNG Parameters container, and each present field is
			// appended as a child. Fields at zero or unflagged produce no child.
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RNG_PARAMETERS;
			ANode.TagType = 1;
			// The RNG algorithm child is always written first. The optional children follow in a
			// fixed order.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RNG_ALGORITHM, 5, FRNGAlgorithm));
			if (FCryptographicAlgorithm > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, 5, FCryptographicAlgorithm));
			}
			if (FCryptographicLength > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH, 2, FCryptographicLength));
			}
			if (FHashingAlgorithm > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM, 5, FHashingAlgorithm));
			}
			if (FDRBGAlgorithm > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DRBG_ALGORITHM, 5, FDRBGAlgorithm));
			}
			if (FRecommendedCurve > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE, 5, FRecommendedCurve));
			}
			if (FFIPS186Variation > 0)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIPS186_VARIATION, 5, FFIPS186Variation));
			}
			if (FIsSetPredictionResistance)
			{
				// The boolean overload of the node constructor is used here, so no type code is
				// passed, unlike the integer fields.
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PREDICTION_RESISTANCE, FPredictionResistance));
			}
		}

		///
		/// <summary>
		/// 	Loads RNG Parameters structure from specific node.
		/// </summary>
		///
		public void LoadFromNode(TElKMIPNode ANode)
		{
			// Only an RNG Parameters node is accepted. Any other tag throws "Wrong Tag Name"
			// before this instance is changed.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RNG_PARAMETERS))
			{
				// Earlier values are wiped first, so fields missing from the node end up unset
				// rather than kept from before.
				Clear();
				// The children are scanned in order. Unknown tags are skipped. If a tag appears
				// twice, the later child overwrites the earlier one.
				for (int i = 0, StopC_1 = ANode.ChildNodesCount - 1; i <= StopC_1; i++)
				{
					int currval;
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RNG_ALGORITHM))
					{
						// An out-of-range value throws in the middle of the loop. By then the
						// instance is already cleared and may be partly filled from earlier
						// children.
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 6)
						{
							SetRNGAlgorithm(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown RNG Algorithm");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
					{
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 27)
						{
							SetCryptographicAlgorithm(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown Cryptographic Algorithm");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
					{
						// The length is taken as it is, with no range check, the same as
						// SetCryptographicLength.
						SetCryptographicLength(ANode[i].ValueAsInteger);
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASHING_ALGORITHM))
					{
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 13)
						{
							SetHashingAlgorithm(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown Hashing Algorithm");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DRBG_ALGORITHM))
					{
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 5)
						{
							SetDRBGAlgorithm(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown DRBG Algorithm");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RECOMMENDED_CURVE))
					{
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 68)
						{
							SetRecommendedCurve(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown Recommended Curve");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIPS186_VARIATION))
					{
						currval = ANode[i].ValueAsInteger;
						if (currval >= 1 && currval <= 7)
						{
							SetFIPS186Variation(currval);
						}
						else
						{
							throw new SBKMIPConstants.EElKMIPError("Unknown FIPS186 Variation");
						}
					}
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PREDICTION_RESISTANCE))
					{
						// Any prediction resistance child sets the presence flag, whatever its
						// boolean value.
						SetPredictionResistance(ANode[i].ValueAsBoolean);
					}
				}
				// A node without a valid RNG algorithm child is rejected after the loop, even if
				// it carries other fields.
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid RNG Parameters");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		///
		/// <summary>
		/// 	Copy the props from the given RNG Parameters structure.
		/// </summary>
		///
		public void Assign(TElKMIPRNGParameters Source)
		{
			// Source must not be null. It is dereferenced right away.
			FRNGAlgorithm = Source.RNGAlgorithm;
			FCryptographicAlgorithm = Source.CryptographicAlgorithm;
			FCryptographicLength = Source.CryptographicLength;
			FHashingAlgorithm = Source.HashingAlgorithm;
			FDRBGAlgorithm = Source.DRBGAlgorithm;
			FRecommendedCurve = Source.RecommendedCurve;
			FFIPS186Variation = Source.FIPS186Variation;
			FPredictionResistance = Source.PredictionResistance;
			FIsSetPredictionResistance = Source.IsSetPredictionResistance;
		}

		///
		/// <summary>
		/// 	Returns RNG Algorithm.
		/// </summary>
		///
		public int RNGAlgorithm
		{
			get
			{
				return FRNGAlgorithm;
			}
			set
			{
				SetRNGAlgorithm(value);
			}
		}

		///
		/// <summary>
		/// 	Returns the cryptographic algorithm.
		/// </summary>
		///
		public int CryptographicAlgorithm
		{
			get
			{
				return FCryptographicAlgorithm;
			}
			set
			{
				SetCryptographicAlgorithm(value);
			}
		}

		///
		/// <summary>
		/// 	Returns the cryptographic length.
		/// </summary>
		///
		public int CryptographicLength
		{
			get
			{
				return FCryptographicLength;
			}
			set
			{
				SetCryptographicLength(value);
			}
		}

		///
		/// <summary>
		/// 	Returns the hashing algorithm.
		/// </summary>
		///
		public int HashingAlgorithm
		{
			get
			{
				return FHashingAlgorithm;
			}
			set
			{
				SetHashingAlgorithm(value);
			}
		}

		///
		/// <summary>
		/// 	Returns the DRBG algorithm.
		/// </summary>
		///
		public int DRBGAlgorithm
		{
			get
			{
				return FDRBGAlgorithm;
			}
			set
			{
				SetDRBGAlgorithm(value);
			}
		}

		///
		/// <summary>
		/// 	Returns the Recommended Curve.
		/// </summary>
		///
		public int RecommendedCurve
		{
			get
			{
				return FRecommendedCurve;
			}
			set
			{
				SetRecommendedCurve(value);
			}
		}

		///
		/// <summary>
		/// 	Returns FIPS186 Variation.
		/// </summary>
		///
		public int FIPS186Variation
		{
			get
			{
				return FFIPS186Variation;
			}
			set
			{
				SetFIPS186Variation(value);
			}
		}

		///
		/// <summary>
		/// 	Returns Prediction Resistance.
		/// </summary>
		///
		public bool PredictionResistance
		{
			get
			{
				return FPredictionResistance;
			}
			set
			{
				SetPredictionResistance(value);
			}
		}

		///
		/// <summary>
		/// 	Returns IsSet Prediction Resistance.
		/// </summary>
		///
		public bool IsSetPredictionResistance
		{
			get
			{
				return FIsSetPredictionResistance;
			}
		}
	}

	///
	/// <summary>
	/// 	Represents RNG parameters item with property to store RNG Parameter structure. 
	/// </summary>
	/// 
	///
	public class TElKMIPRNGParametersList : TSBDisposableBase
	{

		/// <summary>
		/// Holds only TElKMIPRNGParameters instances created by Add, so this list owns its items.
		/// </summary>
		protected internal SBLists.ArrayList FItems;

		protected internal TElKMIPRNGParameters GetItems(int Index)
		{
			TElKMIPRNGParameters Result;
			// An index at or past Count returns null instead of throwing. Negative indexes are not
			// checked here and go straight to FItems.
			if (Index < FItems.Count)
			{
				Result = FItems[Index] as TElKMIPRNGParameters;
			}
			else
			{
				Result = null;
			}
			return Result;
		}

		protected internal int GetCount()
		{
			int Result = FItems.Count;
			return Result;
		}
		///
		/// <summary>
		/// 	Constructs a new list.
		/// </summary>
		///
		public TElKMIPRNGParametersList()
		{
			FItems = new SBLists.ArrayList();
		}

		///
		/// <summary>
		/// 	Destroys this instance.
		/// </summary>
		///
		public override void Destroy()
		{
			// Items are cleared before the list object itself is freed.
			if (FItems.Count > 0)
			{
				Clear();
			}
			// FreeAndNil takes an object by reference, so the list goes through a local variable
			// and the nulled result is written back into FItems.
			object items = FItems;
			SBUtils.__Global.FreeAndNil(ref items);
			FItems = (SBLists.ArrayList) items;
			base.Destroy();
		}

		///
		/// <summary>
		/// 	Assigns the specific TElKMIPRNGParametersList to this instance.
		/// </summary>
		///
		public void Assign(TElKMIPRNGParametersList Source)
		{
			int index;
			// The current items are dropped first. A null Source therefore leaves an empty list
			// instead of keeping the old content.
			Clear();
			if (Source != null)
			{
				for (int i = 0, StopC_1 = Source.Count - 1; i <= StopC_1; i++)
				{
					// Each source item gets a new owned instance and is copied by value, so the
					// two lists never share items. For example, a source with 3 items gives
					// indexes 0, 1 and 2 here.
					index = Add();
					GetItems(index).Assign(Source[i]);
				}
			}
		}

		///
		/// <summary>
		/// 	Delete the specific item and free the memory of it.
		/// </summary>
		///
		public void Remove(int Index)
		{
			((TElKMIPRNGParameters) (FItems[Index])).Free();
			// The item is freed before it is taken out of the list, because after RemoveAt it can
			// no longer be reached by Index.
			FItems.RemoveAt(Index);
		}

		///
		/// <summary>
		/// 	Appends a new item to the list, returns its index.
		/// </summary>
		///
		public int Add()
		{
			// The new item is empty, so IsSet() is false until its RNGAlgorithm is assigned.
			// Saving it before then throws.
			int Result = FItems.Add(new TElKMIPRNGParameters());
			return Result;
		}

		///
		/// <summary>
		/// 	Clears the list.
		/// </summary>
		///
		public void Clear()
		{
			FItems.Clear();
		}

		///
		/// <summary>
		/// 	Returns the RNG Parameters item.
		/// </summary>
		///
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElKMIPRNGParameters this[int Index]
		{
			get
			{
				return GetItems(Index);
			}
		}

		///
		/// <summary>
		/// 	Returns the item count.
		/// </summary>
		///
		public int Count
		{
			get
			{
				return GetCount();
			}
		}
	}
	///
	/// <summary>
	/// 	Defines an UniqueIdentifier attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPUniqueIdentifierAttribute : TElKMIPStringAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPUniqueIdentifierAttribute instance with the specific property values.
		/// </summary>
		///
		/// <param name="Value">
		/// 	A value
		/// </param>
		public TElKMIPUniqueIdentifierAttribute(string Value = "")
		{
			// The identifier is read-only. It is filled in at construction or by loading, not
			// edited afterwards.
			FValue = Value;
			FName = "Unique Identifier";
			FReadOnly = true;
		}

		///
		/// <returns>
		/// 	Returns whether the attribute is set properly. 
		/// </returns>
		///
		public override bool IsSet()
		{
			// On top of the base check, an empty identifier also counts as unset, so saving one
			// throws "Invalid Attribute".
			bool Result = base.IsSet() && FValue != "";
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Certificate Type attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPCertificateTypeAttribute : TElKMIPIntegerAttribute
	{

		protected internal override void SetValue(int Value)
		{
			// Only the codes 1 and 2 are accepted. Any other code throws and keeps the previous
			// value.
			if (Value >= 1 && Value <= 2)
			{
				FValue = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Certificate Type");
			}
		}
		///
		/// <summary>
		/// 	Constructs a new TElKMIPCertificateTypeAttribute instance.
		/// </summary>
		///
		public TElKMIPCertificateTypeAttribute()
		{
			// Clear runs before the name and read-only flag are set, so the value begins in its
			// unset state.
			Clear();
			FName = "Certificate Type";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPCertificateTypeAttribute(int Value) : this()
		{
			// This goes through the range-checked setter, so an out-of-range value throws from the
			// constructor.
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Saves the structure to the specific node.
		/// </summary>
		///
		/// <param name="ANode">
		/// 	Node to save structure to.
		/// </param>
		/// <param name="SaveIndex">
		/// 	whether to save index of attribute.
		/// </param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			// Validity is checked before the base writes the name and index, so a failed save adds
			// nothing to ANode.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// Unlike the other integer attributes here, the value element also passes the
			// certificate type tag along with type code 5.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 5, FValue, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_TYPE));
		}

		///
		/// <summary>
		/// 	Loads the structure from the specific node.
		/// </summary>
		///
		/// <param name="ANode">
		/// 	Node to load structure from.
		/// </param>
		public override void LoadFromNode(TElKMIPNode ANode)
		{
			// Only an Attribute node is accepted. Any other tag throws before Clear, so the
			// current value is kept.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				// LoadFromBaseNode gives the child index of the attribute value, or a negative
				// number when there is none, which is treated as invalid.
				int index = LoadFromBaseNode(ANode);
				if (index >= 0)
				{
					int val = ANode[index].ValueAsInteger;
					// The range is checked again here, so a bad code gives the same error text as
					// the setter.
					if (val >= 1 && val <= 2)
					{
						SetValue(val);
					}
					else
					{
						throw new SBKMIPConstants.EElKMIPError("Unknown Certificate Type");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		public override bool IsSupportedObject(int ObjectType)
		{
			// Certificate Type applies to object type 1 only.
			bool Result = ObjectType == 1;
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Certificate Length attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPCertificateLengthAttribute : TElKMIPIntegerAttribute
	{

		/// <summary>
		/// Any integer is stored as it is. There is no range check on the length.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			FValue = Value;
		}
		///
		/// <summary>
		/// 	Constructs a new TElKMIPCertificateLengthAttribute instance.
		/// </summary>
		///
		public TElKMIPCertificateLengthAttribute()
		{
			Clear();
			FName = "Certificate Length";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPCertificateLengthAttribute(int Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Saves the structure to the specific node.
		/// </summary>
		///
		/// <param name="ANode">
		/// 	Node to save structure to.
		/// </param>
		/// <param name="SaveIndex">
		/// 	whether to save index of attribute.
		/// </param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// The value is written with type code 2 and no extra tag, unlike Certificate Type and
			// Usage Mask.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue));
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int index = LoadFromBaseNode(ANode);
				if (index >= 0)
				{
					SetValue(ANode[index].ValueAsInteger);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		public override bool IsSupportedObject(int ObjectType)
		{
			// Certificate Length applies to object type 1 only, the same as Certificate Type.
			bool Result = ObjectType == 1;
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Cryptographic Usage Mask attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPCryptographicUsageMaskAttribute : TElKMIPIntegerAttribute
	{

		/// <summary>
		/// The mask is stored as given, with no check. Whatever bits are set are kept unchanged.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			FValue = Value;
		}
		///
		/// <summary>
		/// 	Constructs a new TElKMIPCryptographicUsageMaskAttribute instance.
		/// </summary>
		///
		public TElKMIPCryptographicUsageMaskAttribute()
		{
			Clear();
			FName = "Cryptographic Usage Mask";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPCryptographicUsageMaskAttribute(int Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Saves the structure to the specific node.
		/// </summary>
		///
		/// <param name="ANode">
		/// 	Node to save structure to.
		/// </param>
		/// <param name="SaveIndex">
		/// 	whether to save index of attribute.
		/// </param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// The usage mask tag is passed along with the value element, in the same way as
			// Certificate Type.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 2, FValue, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK));
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int index = LoadFromBaseNode(ANode);
				if (index >= 0)
				{
					SetValue(ANode[index].ValueAsInteger);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}
	}
	///
	/// <summary>
	/// 	Defines a Lease Time attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPLeaseTimeAttribute : TElKMIPIntegerAttribute
	{

		/// <summary>
		/// The lease time is stored as given. Negative or zero values are not rejected here, and
		/// the base IsSet decides whether saving is allowed.
		/// </summary>
		protected internal override void SetValue(int Value)
		{
			FValue = Value;
		}
		///
		/// <summary>
		/// 	Constructs a new TElKMIPLeaseTimeAttribute instance.
		/// </summary>
		///
		public TElKMIPLeaseTimeAttribute()
		{
			Clear();
			FName = "Lease Time";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPLeaseTimeAttribute(int Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Saves the structure to the specific node.
		/// </summary>
		///
		/// <param name="ANode">
		/// 	Node to save structure to.
		/// </param>
		/// <param name="SaveIndex">
		/// 	whether to save index of attribute.
		/// </param>
		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
			}
			base.SaveToNode(ANode, SaveIndex);
			// The lease time is written with type code 10, which differs from the code used by the
			// other integer attributes in this file.
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE, 10, FValue));
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE))
			{
				Clear();
				int index = LoadFromBaseNode(ANode);
				if (index >= 0)
				{
					// The value is read as an int via ValueAsInteger, the same as the other
					// integer attributes.
					SetValue(ANode[index].ValueAsInteger);
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
				if (!IsSet())
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Attribute");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}
	}
	///
	/// <summary>
	/// 	Defines an Initial Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPInitialDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPInitialDateAttribute instance.
		/// </summary>
		///
		public TElKMIPInitialDateAttribute()
		{
			// Unlike the integer and boolean attributes, the date attributes do not call Clear in
			// their constructors. Their starting value comes from the base constructor.
			FName = "Initial Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPInitialDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines an Activation Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPActivationDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPActivationDateAttribute instance.
		/// </summary>
		///
		public TElKMIPActivationDateAttribute()
		{
			FName = "Activation Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPActivationDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines a Process Start Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPProcessStartDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPProcessStartDateAttribute instance.
		/// </summary>
		///
		public TElKMIPProcessStartDateAttribute()
		{
			FName = "Process Start Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPProcessStartDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Gets value indicating whether the attribute is supported by the specific type of structure.
		/// </summary>
		///
		/// <param name="ObjectType">
		/// 	Type of structure to check attribute availability for.
		/// </param>
		public override bool IsSupportedObject(int ObjectType)
		{
			// This date applies to object types 2 and 5 only. All other types report false.
			bool Result = ObjectType == 2 || ObjectType == 5 ? true : false;
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Protect Stop Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPProtectStopDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPProtectStopDateAttribute instance.
		/// </summary>
		///
		public TElKMIPProtectStopDateAttribute()
		{
			FName = "Protect Stop Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPProtectStopDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Gets value indicating whether the attribute is supported by the specific type of structure.
		/// </summary>
		///
		/// <param name="ObjectType">
		/// 	Type of structure to check attribute availability for.
		/// </param>
		public override bool IsSupportedObject(int ObjectType)
		{
			// This uses the same object types as Process Start Date: 2 and 5.
			bool Result = ObjectType == 2 || ObjectType == 5 ? true : false;
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Destroy Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPDestroyDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPDestroyDateAttribute instance.
		/// </summary>
		///
		public TElKMIPDestroyDateAttribute()
		{
			FName = "Destroy Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPDestroyDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines a Compromise Occurrence Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPCompromiseOccurrenceDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPCompromiseOccurrenceDateAttribute instance.
		/// </summary>
		///
		public TElKMIPCompromiseOccurrenceDateAttribute()
		{
			FName = "Compromise Occurrence Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPCompromiseOccurrenceDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines a Compromise Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPCompromiseDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPCompromiseDateAttribute instance.
		/// </summary>
		///
		public TElKMIPCompromiseDateAttribute()
		{
			// The stored name is the standard attribute name. Anything that matches attributes by FName must
			// use it exactly as written.
			FName = "Compromise Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPCompromiseDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines an Archive Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPArchiveDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPArchiveDateAttribute instance.
		/// </summary>
		///
		public TElKMIPArchiveDateAttribute()
		{
			FName = "Archive Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPArchiveDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines an ObjectGroup attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPObjectGroupAttribute : TElKMIPStringAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPObjectGroupAttribute instance with the specific property values.
		/// </summary>
		///
		/// <param name="Value">
		/// 	A value
		/// </param>
		/// <param name="Index">
		/// 	An index
		/// </param>
		public TElKMIPObjectGroupAttribute(string Value = "", int Index = 0)
		{
			FValue = Value;
			FName = "Object Group";
			// Object Group may occur several times on one object. FIndex tells the occurrences
			// apart and is passed to the base when SaveIndex is true.
			FMultiple = true;
			FIndex = Index;
		}

		///
		/// <returns>
		/// 	Returns whether the attribute is set properly. 
		/// </returns>
		///
		public override bool IsSet()
		{
			// Unlike Unique Identifier, an empty group value is not rejected here. Only the base
			// check applies.
			bool Result = base.IsSet();
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Fresh attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPFreshAttribute : TElKMIPBooleanAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPFreshAttribute instance.
		/// </summary>
		///
		public TElKMIPFreshAttribute()
		{
			// The value is reset before the name and read-only flag are set, the same as with the
			// integer attributes.
			Clear();
			FName = "Fresh";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPFreshAttribute(bool Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines a ContactInformation attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPContactInformationAttribute : TElKMIPStringAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPContactInformationAttribute instance with the specific property values.
		/// </summary>
		///
		/// <param name="Value">
		/// 	A value
		/// </param>
		public TElKMIPContactInformationAttribute(string Value = "")
		{
			FValue = Value;
			// This attribute is not marked read-only, unlike most attributes in this file, so it
			// keeps the base class's read-only setting.
			FName = "Contact Information";
		}

		///
		/// <returns>
		/// 	Returns whether the attribute is set properly. 
		/// </returns>
		///
		public override bool IsSet()
		{
			// An empty contact string is not rejected here. Only the base check applies.
			bool Result = base.IsSet();
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines a Last Change Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPLastChangeDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPLastChangeDateAttribute instance.
		/// </summary>
		///
		public TElKMIPLastChangeDateAttribute()
		{
			FName = "Last Change Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPLastChangeDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
	///
	/// <summary>
	/// 	Defines a Key Value Present attribute structure.
	/// </summary>
	/// 
	///
	public class TElKMIPKeyValuePresentAttribute : TElKMIPBooleanAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPKeyValuePresentAttribute instance.
		/// </summary>
		///
		public TElKMIPKeyValuePresentAttribute()
		{
			Clear();
			FName = "Key Value Present";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPKeyValuePresentAttribute(bool Value) : this()
		{
			SetValue(Value);
		}

		///
		/// <summary>
		/// 	Gets value indicating whether the attribute is supported by the specific type of structure.
		/// </summary>
		///
		/// <param name="ObjectType">
		/// 	Type of structure to check attribute availability for.
		/// </param>
		public override bool IsSupportedObject(int ObjectType)
		{
			// Key Value Present applies to object types 2, 4, 5 and 7. All other types report
			// false.
			bool Result = (ObjectType == 2 || ObjectType == 4 || ObjectType == 5 || ObjectType == 7) ? true : false;
			return Result;
		}
	}
	///
	/// <summary>
	/// 	Defines an Original Creation Date attribute type.
	/// </summary>
	/// 
	///
	public class TElKMIPOriginalCreationDateAttribute : TElKMIPDateTimeAttribute
	{
		///
		/// <summary>
		/// 	Constructs a new TElKMIPOriginalCreationDateAttribute instance.
		/// </summary>
		///
		public TElKMIPOriginalCreationDateAttribute()
		{
			FName = "Original Creation Date";
			FReadOnly = true;
		}

		///
		/// <param name="Value">
		/// 	A total value of the attribute to be set.
		/// </param>
		public TElKMIPOriginalCreationDateAttribute(System.DateTime Value) : this()
		{
			SetValue(Value);
		}
	}
}
