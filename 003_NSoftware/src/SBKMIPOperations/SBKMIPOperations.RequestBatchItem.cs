/*
 * Models KMIP batch items that write themselves into a TElKMIPNode tree and read themselves back
 * from one: an RNG Retrieve response, a Create request, a Create Key Pair request, and the shared
 * request base class. Saving first checks IsSet. The base class then writes the batch item tag,
 * the operation, an optional unique ID and an optional extension, and each subclass appends its
 * payload node. Loading runs Clear, then BaseLoadFromNode to parse the common fields and find the
 * payload, then walks the payload children and rechecks IsSet. Problems go to ParsingError, which
 * receives LiberalMode and the load status fields by reference.
 */
using System;






using System.Security;


using System.Runtime.CompilerServices;

using SBCustomCertStorage;

using SBUtils;

using SBConstants;

using SBTypes;

using SBStrUtils;

using SBDateTime;

using SBMath;

using SBSeekableSource;

using SBConvert;

using SBLDAPUtils;

using SBPEM;

using SBMem;

using SBX509;

using SBUtilsCore;

using SBPBKDF;

using SBEncryptionUtils;

using SBASN1;

using SBASN1Tree;

using SBRIPEMD;

using SBSHA;

using SBMD;

using SBMAC;

using SBHMAC;

using SBPad;

using SBSymmetricCrypto;

using SBAES;

using SBBlowfish;

using SBDES;

using SBDSA;

using SBGOSTCommon;

using SBECCommon;

using SBDH;

using SBDiffieHellman;

using SBECDLCommon;

using SBECDSA;

using SBEllipticCurve;

using SBFortezza;

using SBGOST28147;

using SBGOSTR3410;

using SBGOSTR34112012;

using SBHTTP;

using SBIdea;

using SBKeyDerivation;

using SBMARC4;

using SBMD2;

using SBMD4;

using SBMD5;

using SBPGPDecode;

using SBPGPKeyring;

using SBPGPMessage;

using SBPGPUtils;

using SBPKCS5v1Encryption;

using SBPKCS5v2;

using SBPKCS7;

using SBPKCS7Utils;

using SBPKCS8;

using SBPKCS12;

using SBRC2;

using SBRDN;

using SBRSA;

using SBCRL;

using SBSessionPool;

using SBX509Extensions;

using SBRSAKeyBLOB;

using SBDSAKeyBLOB;

using SBTripleDES;

using SBTimestamp;

using SBSecureBlackbox2;

using SBJavaUtils;

using SBSalsa;

using SBChaCha20;

using SBPoly1305;

using SBAEADCrypto;

using SBSalsa20VMAC;

using SBChaCha20VMAC;

using SBSalsaCore;

using SBDJBDH;

using SBEd25519;

using SBPublicKeyCrypto;

using SBOCSPCommon;

using SBWinCrypt;

using SBChainBuilder;

using SBTLSCRLClient;

using SBSymmetricKeyCrypto;

using SBTLSEmail;

using SBRandom;

using SBCMP;

using SBTLSBuffers;

using SBTLSRecordLayer;

using SBTLSClientCustomExtensions;

using SBTLSAlerts;

using SBTLSClientOCSP;

using SBTLSClientCertificates;

using SBTLSAbbreviatedHandshake;

using SBTLSBaseConnection;

using SBTLSHandshakes;

using SBDTLSBaseProcessor;

using SBTLSHTTPConnection;

using SBEnhancedCrypto;

using SBTLSServer;

using SBTLSServerOverHTTP;

using SBTLSClientMessages;

using SBTLSPSK;

using SBX509CRLStorage;

using SBAttrCertValidator;

using SBAttributes;

using SBTLSConnection;

using SBPGPWPGKeyring;

using SBSCEP;

using SBSSHCommon;

using SBSSHCrypto;

using SBSSHAuthentication;

using SBSSHConstants;

using SBSSHKeyStorage;

using SBSSHFileStorage;

using SBSSHMessages;

using SBSSHClient;

using SBSSHTransport;

using SBSSHSocket;

using SBTLSCommon;

using SBTLSCipherSuites;

using SBTLSCLient;

using SBTLSClientAuth;

using SBTLSEnums;

using SBTLSExtensions;

using SBTLSFTPClient;

using SBTLSParameters;

using SBTLSSPSK;

using SBTLSSPSKBlobParser;

using SBTLSSocket;

using SBX509Utils;

using SBTSPUtils;

using SBTLSSSH;

using SBSSHServer;

using SBSSHServerSocket;

using SBSSHServerCryptoSettings;

using SBSSHServerAuthentication;

using SBSSHServerAuthorization;

using SBSSHServerResourceControl;

using SBSSHServerConstants;

using SBOTPConstants;

using SBOTPCommon;

using SBHOTP;

using SBOTP;

using SBOTPAlgorithmicProvider;

using SBOTPCredential;

using SBOTPKeyStorage;

using SBOTPApplicationSecurity;

using SBOTPPersistentCredential;

using SBOTPSecureCredential;

using SBOTPStringList;

using SBOTPCredentialStorage;

using SBOTPKeyContainer;

using SBSPNEGO;

using SBXMLCommon;

using SBXMLC14N;

using SBXMLTypes;

using SBXMLDefs;

using SBXMLWriter;

using SBXMLDSigCommon;

using SBXMLDSigTransforms;

using SBXMLDSigAlgorithmIdentityVerifier;

using SBXMLEnc;

using SBXMLAttributeCertificateStorage;

using SBXMLDSTU4145Verifier;

using SBXMLECGOST2012Verifier;

using SBXMLECGOST2001Verifier;

using SBXMLGOST2012DH;

using SBXMLECDHVerifier;

using SBXMLDHVerifier;

using SBXMLDSAVerifier;

using SBXMLECGOST2001Signer;

using SBXMLECGOST2012Signer;

using SBXMLDSTU4145Signer;

using SBXMLECDHEncryptor;

using SBXMLGOST2012DHEncryptor;

using SBXMLKDF;

using SBXMLConstants;

using SBXMLNameTable;

using SBXMLParser;

using SBXMLXPath;

using SBXMLXPathParser;

using SBXMLXSLT;

using SBXMLDSigSigner;

using SBXmldsigDSAKeyValue;

using SBXmldsigRSAKeyValue;

using SBXmldsigDHKeyValue;

using SBXmldsigECDSAKeyValue;

using SBXmldsigECGOST2001KeyValue;

using SBXmldsigECGOST2012KeyValue;

using SBXmldsigDSTU4145KeyValue;

using SBXmldsigPublicKeyFactory;

using SBXmldsigAsymmetricKeyValue;

using SBXMLPublicKeyEndPointCertificateProcessor;

using SBXMLEndpoint;

using SBXMLNamedBinding;

using SBWSTrust;

using SBWSTrustExtensions;

using SBCAdES;

using SBSWIFT;

using SBPAdES;

using SBXMLHelpers;

using SBClientServer;

using SBFile;

using SBKMIPCommon;

using SBKMIPAttributes;

using SBKMIPConstants;

using SBSSLOptions;

using SBTCPProxy;

using SBLDAP;

using SBLDAPStorage;

using SBInterop;

using SBUICommon;

using SBVCLUICommon;

using SBKMIPClient;

using SBDateTimeCore;

using SBKMIPTTLVTag;

using SBKMIPTTLVIterator;

using SBKMIPTTLV;

using SBKMIPValue;

using SBConverter;

using SBKMIPEncodingCommon;

using SBKMIPTTLVInteger;

using SBKMIPTTLVLongInteger;

using SBKMIPTTLVBigInteger;

using SBKMIPTTLVEnumeration;

using SBKMIPTTLVBoolean;

using SBKMIPTTLVTextString;

using SBKMIPTTLVStructure;

using SBKMIPTTLVDateTime;

using SBKMIPTTLVInterval;

using SBKMIPValueConstructor;

using SBKMIP;

using SBKMIPValueIntegerConstructor;

using SBKMIPValueLongIntegerConstructor;

using SBKMIPValueBigIntegerConstructor;

using SBKMIPValueEnumerationConstructor;

using SBKMIPValueBooleanConstructor;

using SBKMIPValueTextStringConstructor;

using SBKMIPValueDateTimeConstructor;

using SBKMIPValueIntervalConstructor;

using SBKMIPValueStructureConstructor;

using SBKMIPClientOverTCP;

using SBKMIPBatch;

using SBKMIPResponsePayload;

using SBStructUtils;

namespace SBKMIPOperations
{
	/// <summary>
	/// Response batch item whose payload carries a single Data byte string. Whether that payload
	/// must be present depends on the result status, as IsSet shows.
	/// </summary>
	public class TElKMIPRNGRetrieveResponse : TElKMIPResponseBatchItem
	{
		/// <summary>
		/// Payload bytes. SetData and the constructor store them through CloneArray. LoadFromNode
		/// assigns ValueAsByteArray directly, and the Data getter hands out this same array
		/// reference.
		/// </summary>
		protected internal byte[] FData;

		protected internal void SetData(byte[] Value)
		{
			FData = SBUtils.__Global.CloneArray(Value);
		}

		protected internal override void Clear()
		{
			base.Clear();
			// Data is reset to EmptyArray after base.Clear resets the inherited fields, so a
			// reload starts with no bytes; IsSet treats an empty array the same as null.
			FData = SBUtils.__Global.EmptyArray();
		}

		/// <summary>
		/// Data and UniqueID default to null. With a ResultStatus other than 1, an instance built
		/// without Data fails IsSet until Data is assigned.
		/// </summary>
		public TElKMIPRNGRetrieveResponse(int ResultStatus, byte[] Data = null, byte[] UniqueID = null) : base(37, ResultStatus, UniqueID)
		{
			FData = SBUtils.__Global.CloneArray(Data);
		}

		public override bool IsSet()
		{
			bool result;
			// The base check must pass first. Status 1 is accepted with no data, while any other
			// status needs at least one byte of Data. For example, status 1 with null Data gives
			// true, status 0 with a zero-length array gives false, and status 0 with 16 bytes
			// gives true.
			if (base.IsSet())
			{
				if (FResultStatus == 1)
				{
					result = true;
				}
				else
				{
					byte[] data = FData;
					int length;
					// A null Data array counts as length 0, so null and empty are handled alike.
					if (data != null)
					{
						length = data.Length;
					}
					else
					{
						length = 0;
					}
					result = length > 0;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			// Throwing before any write means an invalid item leaves ANode untouched.
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// The payload holding the Data byte string is emitted only when the status is not 1,
			// mirroring IsSet, which does not require Data for status 1.
			if (FResultStatus != 1)
			{
				// AddChildNode returns the index of the new child, which is used to reach that
				// child and nest the Data node inside it.
				int payloadIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
				ANode[payloadIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA, (int)(SBKMIPConstants.__Global.KMIP_TYPE_BYTE_STRING), FData));
			}
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRNGRetrieveResponse self = this;
			int i, payloadIndex;
			bool dataFound = false;
			// A node not tagged as a batch item is reported as "Wrong Tag Name", and Clear is
			// never reached, so the current state is kept.
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// Clear must come first so that data, ID, extension and load errors left from an
				// earlier load do not carry into this one.
				Clear();
				// BaseLoadFromNode parses the common fields and returns the payload's child index,
				// or -1 when there is none. It is called here with LiberalMode fixed to true.
				payloadIndex = self.BaseLoadFromNode(ANode, true);
				// When there is no payload, nothing is read here; the IsSet check below reports it
				// unless the status is 1.
				if (payloadIndex > -1)
				{
					SBKMIPEncodingCommon.TElKMIPNode payload = ANode[payloadIndex];
					int lastIndex = payload.ChildNodesCount - 1;
					for (i = 0; i <= lastIndex; i++)
					{
						if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DATA))
						{
							// A repeated Data tag is reported, yet the assignment below still
							// runs, so the last occurrence wins.
							if (dataFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								dataFound = true;
							}
							FData = payload[i].ValueAsByteArray;
						}
						else
						{
							// Any other payload child is reported as an extra field and skipped.
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_EXTRA_FIELD, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				// Final validation runs after all fields are read, so an item missing required
				// Data is reported even when each field parsed on its own.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			TElKMIPRNGRetrieveResponse self = this;
			// Only a source of the same type is accepted; any other type throws before any state
			// changes.
			if (!(Source is TElKMIPRNGRetrieveResponse))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			// Inherited fields are copied first, then Data goes through SetData.
			base.Assign(Source);
			self.SetData((Source as TElKMIPRNGRetrieveResponse).Data);
		}

		public byte[] Data
		{
			get
			{
				// The getter returns the stored array itself, so any change the caller makes to it
				// shows up in the item.
				return FData;
			}

			set
			{
				TElKMIPRNGRetrieveResponse self = this;
				self.SetData(value);
			}
		}
		
	}

	/// <summary>
	/// Create request whose payload holds an Object Type enumeration and one template attribute. To
	/// pass IsSet, that template must contain a cryptographic algorithm and a usage mask.
	/// </summary>
	public class TElKMIPCreateRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// 0 means unset. SetObjectType stores only values from KMIP_OBJT_CERTIFICATE through 9
		/// inclusive.
		/// </summary>
		protected internal int FObjectType;
		/// <summary>
		/// Owned by the request: created in the constructor, kept across Clear and Assign, and
		/// freed in Destroy.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;

		protected internal void SetObjectType(int Value)
		{
			int objectType = Value;
			// Out-of-range values throw and leave the previous type in place.
			if (objectType >= ((int)(SBKMIPConstants.__Global.KMIP_OBJT_CERTIFICATE)) && objectType <= 9)
			{
				FObjectType = Value;
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
			}
		}

		protected internal override void Clear()
		{
			base.Clear();
			// The type goes back to 0 so IsSet fails until a type is set again. The template is
			// emptied in place rather than replaced.
			FObjectType = 0;
			FTemplateAttribute.Clear();
		}

		/// <summary>
		/// The operation is fixed to KMIP_OP_CREATE. The template starts empty and the type starts
		/// at 0, so the item fails IsSet until both are filled.
		/// </summary>
		public TElKMIPCreateRequest(byte[] UniqueID = null) : base((int)SBKMIPConstants.__Global.KMIP_OP_CREATE, UniqueID)
		{
			FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FObjectType = 0;
		}

		/// <summary>
		/// Chains to the basic constructor so the template exists. It then validates the type,
		/// which may throw, and adds the algorithm and usage mask attributes, which are exactly
		/// what IsSet looks for.
		/// </summary>
		public TElKMIPCreateRequest(int ObjectType, int CryptographicAlgorithm, int CryptographicUsageMask, byte[] UniqueID = null) : this(UniqueID)
		{
			TElKMIPCreateRequest self = this;
			self.SetObjectType(ObjectType);
			FTemplateAttribute.AddCryptographicAlgorithm(CryptographicAlgorithm);
			FTemplateAttribute.AddCryptographicUsageMask(CryptographicUsageMask);
		}

		public override void Destroy()
		{
			// FreeAndNil works on an object local, and its result is written back to the field.
			// base.Destroy runs last, after the owned template is released.
			object obj = FTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref obj);
			FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			int i;
			bool hasAlgorithm, hasUsageMask;
			// Because of short-circuiting, the template is scanned only when the base check passes
			// and a type greater than 0 is set.
			bool result = base.IsSet() && FObjectType > 0;
			if (result)
			{
				hasAlgorithm = false;
				hasUsageMask = false;
				// Scans every template item by runtime type. Either attribute may appear at any
				// position, and repeats do not change the outcome.
				int lastIndex = FTemplateAttribute.Count - 1;
				for (i = 0; i <= lastIndex; i++)
				{
					if (FTemplateAttribute[i] is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
					{
						hasAlgorithm = true;
					}
					if (FTemplateAttribute[i] is SBKMIPAttributes.TElKMIPCryptographicUsageMaskAttribute)
					{
						hasUsageMask = true;
					}
				}

				// Example: a template with only a Cryptographic Algorithm attribute leaves
				// hasUsageMask false, so the result is false.
				result = hasAlgorithm && hasUsageMask;
			}

			return result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// The payload is added after base.SaveToNode, so it follows the operation, unique ID
			// and extension children.
			int payloadIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			ANode[payloadIndex].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, (int)(SBKMIPConstants.__Global.KMIP_TYPE_ENUMERATION), FObjectType, (byte[])null));
			if (FTemplateAttribute.IsSet())
			{
				// Adds an empty child and lets the template fill it in place with the default
				// template attribute type. The template is skipped when its own IsSet fails.
				FTemplateAttribute.SaveToNode(ANode[payloadIndex][ANode[payloadIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatDefault);
			}
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPCreateRequest self = this;
			int i, payloadIndex;
			bool objectTypeFound = false;
			bool templateFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				payloadIndex = self.BaseLoadFromNode(ANode, true);
				if (payloadIndex > -1)
				{
					SBKMIPEncodingCommon.TElKMIPNode payload = ANode[payloadIndex];
					int lastIndex = payload.ChildNodesCount - 1;
					for (i = 0; i <= lastIndex; i++)
					{
						if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
						{
							// A repeated Object Type is reported, but the later value still
							// overwrites the earlier one.
							if (objectTypeFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								objectTypeFound = true;
							}
							// The value is stored before the range check. An out-of-range type is
							// therefore reported as INVALID_ENUM but stays in FObjectType.
							FObjectType = payload[i].ValueAsInteger;
							int objectType = FObjectType;
							if (!(objectType >= ((int)(SBKMIPConstants.__Global.KMIP_OBJT_CERTIFICATE)) && objectType <= 9))
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_ENUM, "Unknown Object Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
						{
							if (templateFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								templateFound = true;
							}
							// Exceptions from template parsing become an "Invalid Attribute" parse
							// error, so one bad attribute does not abort the whole load.
							try
							{
								FTemplateAttribute.LoadFromNode(payload[i]);
							}
							catch (System.Exception)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
						{
							// Payload children other than Object Type and Template Attribute are
							// reported as extra fields and ignored.
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_EXTRA_FIELD, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					// A missing payload is reported here directly, and the IsSet check below then
					// reports again because the type is still 0.
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				if (!IsSet())
				{
					// Runs even after earlier errors, so an item lacking a type, algorithm or
					// usage mask always gets an "Invalid Batch Item" error.
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPCreateRequest))
			{
				// Only another Create request is accepted; any other type throws before
				// base.Assign touches this object.
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			// Copied straight into the field, which skips the range check in SetObjectType.
			FObjectType = (Source as TElKMIPCreateRequest).ObjectType;
			// The source template's contents are assigned into this request's own template object
			// rather than sharing the instance.
			FTemplateAttribute.Assign((Source as TElKMIPCreateRequest).TemplateAttribute);
		}

		public int ObjectType
		{
			get
			{
				return FObjectType;
			}

			// The setter goes through SetObjectType, so out-of-range values throw.
			set
			{
				TElKMIPCreateRequest self = this;
				self.SetObjectType(value);
			}
		}

		/// <summary>
		/// Read-only reference to the owned template. Callers add attributes to it directly, and it
		/// must not be used after Destroy.
		/// </summary>
		public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
		{
			get
			{
				return FTemplateAttribute;
			}
		}
	}

	/// <summary>
	/// Base class for request batch items. It holds the operation code, the unique batch item ID,
	/// an optional message extension and the outcome of the last load, and provides the shared save
	/// and load steps that subclasses build on.
	/// </summary>
	public class TElKMIPRequestBatchItem : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Load status. It is reset to KMIP_LRES_SUCCESS by Clear and the constructor, and
		/// ParsingError updates it by reference.
		/// </summary>
		protected internal int FLoadResult;
		protected internal string FLoadErrorMessage;
		/// <summary>
		/// Set by the constructor and copied by Assign. Clear leaves it alone, and BaseLoadFromNode
		/// compares the loaded operation against it.
		/// </summary>
		protected internal int FOperation;
		protected internal byte[] FUniqueID;
		/// <summary>
		/// Null when absent. The item owns this instance and frees it in SetMessageExtension, Clear
		/// and Destroy.
		/// </summary>
		protected internal TElKMIPMessageExtension FMessageExtension;

		/// <summary>
		/// Parses the children shared by all request batch items and returns the index of the
		/// Request Payload child, or -1 when there is none; reading the payload is left to the
		/// caller. It does not call Clear itself, so callers clear first.
		/// </summary>
		protected internal int BaseLoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			int i, operation;
			bool operationFound, uniqueIDFound, extensionFound, payloadFound;
			int payloadIndex = - 1;
			operationFound = false; uniqueIDFound = false; extensionFound = false; payloadFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				// -1 marks that no Operation tag has been seen yet, for the checks after the loop.
				operation = -1;
				int lastIndex = ANode.ChildNodesCount - 1;
				for (i = 0; i <= lastIndex; i++)
				{
					if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION))
					{
						// Each common field is checked for repeats. A duplicate is reported, but
						// the later value still overwrites the earlier one.
						if (operationFound)
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else
						{
							operationFound = true;
						}
						operation = ANode[i].ValueAsInteger;
					}
					else if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID))
					{
						if (uniqueIDFound)
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else
						{
							uniqueIDFound = true;
						}
						FUniqueID = ANode[i].ValueAsByteArray;
					}
					else if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MESSAGE_EXTENSION))
					{
						if (extensionFound)
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else
						{
							extensionFound = true;
						}
						// A fresh extension object is created for each Message Extension tag
						// encountered.
						FMessageExtension = new TElKMIPMessageExtension("");
						// Extension parse failures are caught and turned into an "Invalid Message
						// Extension" error, so the rest of the batch item can still load.
						try
						{
							FMessageExtension.LoadFromNode(ANode[i]);
						}
						catch (System.Exception)
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Message Extension", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
					else if (SBUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD))
					{
						if (payloadFound)
						{
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
						else
						{
							payloadFound = true;
						}
						// If the payload tag repeats, the index of the last one is returned.
						payloadIndex = i;
					}
					else
					{
						// Any unrecognised child of the batch item is reported as an extra field
						// and skipped.
						SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_EXTRA_FIELD, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
				}
				// When Operation is missing, operation stays -1, which also fails the next check.
				// Both "Invalid Batch Item" and "Wrong Operation" are then reported, unless
				// FOperation is itself -1.
				if (operation == -1)
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// The loaded operation must match the one this object was built for. For example,
				// loading a Create Key Pair item into a Create request object fails here.
				if (operation != FOperation)
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Operation", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

			return payloadIndex;
		}

		protected internal void SetUniqueID(byte[] Value)
		{
			FUniqueID = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetMessageExtension(TElKMIPMessageExtension Value)
		{
			// The current extension is freed first, so setting null simply removes it.
			if (FMessageExtension != null)
			{
				object obj = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref obj);
				FMessageExtension = (TElKMIPMessageExtension)obj;
			}

			if (Value != null)
			{
				// A new instance filled through Assign is stored instead of Value itself, so the
				// caller keeps ownership of the object it passed in.
				FMessageExtension = new TElKMIPMessageExtension("");
				FMessageExtension.Assign(Value);
			}
		}

		/// <summary>
		/// Resets everything a load fills in except FOperation. Subclasses override this method and
		/// call it first.
		/// </summary>
		protected internal virtual void Clear()
		{
			FUniqueID = SBUtils.__Global.EmptyArray();
			if (FMessageExtension != null)
			{
				object obj = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref obj);
				FMessageExtension = (TElKMIPMessageExtension)obj;
			}

			FLoadResult = SBKMIPConstants.__Global.KMIP_LRES_SUCCESS;
			FLoadErrorMessage = "";
		}

		public TElKMIPRequestBatchItem(int Operation, byte[] UniqueID = null) : base()
		{
			FOperation = Operation;
			// The unique ID defaults to null, there is no extension, and the load status starts as
			// success.
			FUniqueID = SBUtils.__Global.CloneArray(UniqueID);
			FMessageExtension = null;
			FLoadResult = SBKMIPConstants.__Global.KMIP_LRES_SUCCESS;
			FLoadErrorMessage = "";
		}

		public override void Destroy()
		{
			if (FMessageExtension != null)
			{
				object obj = FMessageExtension;
				SBUtils.__Global.FreeAndNil(ref obj);
				FMessageExtension = (TElKMIPMessageExtension)obj;
			}

			base.Destroy();
		}

		public virtual bool IsSet()
		{
			// The base class has no requirements of its own; subclasses AND their checks with this
			// result.
			bool result = true;
			return result;
		}

		public virtual void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			// Sets the tag and type on ANode itself, so callers can pass a fresh node. Children
			// are appended, so any existing children are kept.
			ANode.TagName = (byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM;
			ANode.TagType = (byte)(SBKMIPConstants.__Global.KMIP_TTYPE_STRUCTURE);
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OPERATION, (int)(SBKMIPConstants.__Global.KMIP_TYPE_ENUMERATION), FOperation, (byte[])null));
			// The unique ID is written only when it is non-empty, so both null and a zero-length
			// array omit it.
			if (FUniqueID != null && FUniqueID.Length > 0)
			{
				ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_BATCH_ITEM_ID, (int)(SBKMIPConstants.__Global.KMIP_TYPE_BYTE_STRING), FUniqueID));
			}
			if (FMessageExtension != null)
			{
				// AddChildNode(null) returns the new child's index, and the extension then writes
				// itself into that child.
				FMessageExtension.SaveToNode(ANode[ANode.AddChildNode(null)]);
			}
		}

		/// <summary>
		/// Generic load for the base class: it clears the item and parses the common fields. The
		/// payload is located but never read.
		/// </summary>
		public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPRequestBatchItem self = this;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				// The returned payload index is discarded, because this class has no payload
				// fields.
				self.BaseLoadFromNode(ANode, true);
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public virtual void Assign(TElKMIPRequestBatchItem Source)
		{
			TElKMIPRequestBatchItem self = this;
			// Clear runs first, so a source without an extension leaves none behind here and the
			// load status returns to success.
			Clear();
			FOperation = Source.Operation;
			self.SetUniqueID(Source.UniqueID);
			self.SetMessageExtension(Source.MessageExtension);
		}

		public int Operation
		{
			get
			{
				return FOperation;
			}
		}

		public byte[] UniqueID
		{
			get
			{
				return FUniqueID;
			}

			set
			{
				TElKMIPRequestBatchItem self = this;
				self.SetUniqueID(value);
			}
		}

		public TElKMIPMessageExtension MessageExtension
		{
			get
			{
				return FMessageExtension;
			}

			set
			{
				TElKMIPRequestBatchItem self = this;
				self.SetMessageExtension(value);
			}
		}

		/// <summary>
		/// Status of the most recent load. Assign also resets it, through Clear.
		/// </summary>
		public int LoadResult
		{
			get
			{
				return FLoadResult;
			}
		}

		public string LoadErrorMessage
		{
			get
			{
				return FLoadErrorMessage;
			}
		}
	}

	/// <summary>
	/// Create Key Pair request holding a common template plus private-key and public-key templates,
	/// which are written and read as separate payload children.
	/// </summary>
	public class TElKMIPCreateKeyPairRequest : TElKMIPRequestBatchItem
	{
		/// <summary>
		/// Attributes that apply to both keys. This template and the two below are owned by the
		/// request and freed in Destroy.
		/// </summary>
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FCommonTemplateAttribute;
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute;
		protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FPublicKeyTemplateAttribute;

		protected internal override void Clear()
		{
			base.Clear();
			FCommonTemplateAttribute.Clear();
			FPrivateKeyTemplateAttribute.Clear();
			FPublicKeyTemplateAttribute.Clear();
		}

		public TElKMIPCreateKeyPairRequest(byte[] UniqueID = null) : base((int)SBKMIPConstants.__Global.KMIP_OP_CREATE_KEY_PAIR, UniqueID)
		{
			FCommonTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FPrivateKeyTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
			FPublicKeyTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
		}

		/// <summary>
		/// Puts the algorithm and usage mask into the common template, which on its own meets
		/// IsSet's requirements for the common template.
		/// </summary>
		public TElKMIPCreateKeyPairRequest(int CryptographicAlgorithm, int CryptographicUsageMask, byte[] UniqueID = null) : this(UniqueID)
		{
			FCommonTemplateAttribute.AddCryptographicAlgorithm(CryptographicAlgorithm);
			FCommonTemplateAttribute.AddCryptographicUsageMask(CryptographicUsageMask);
		}

		public override void Destroy()
		{
			object obj = FCommonTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref obj);
			FCommonTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			obj = FPrivateKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPrivateKeyTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			obj = FPublicKeyTemplateAttribute;
			SBUtils.__Global.FreeAndNil(ref obj);
			FPublicKeyTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)obj;
			base.Destroy();
		}

		public override bool IsSet()
		{
			int algorithm, length;
			SBKMIPAttributes.TElKMIPAttribute attribute;
			// Requires base IsSet and a Cryptographic Algorithm in the common template. It also
			// needs a Cryptographic Usage Mask either in the common template or in both the
			// private and public templates. Example: a mask only in the private template gives
			// false.
			bool result = base.IsSet() && (!(FCommonTemplateAttribute.GetItemByName("Cryptographic Algorithm", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN)) == null)) && ((!(FCommonTemplateAttribute.GetItemByName("Cryptographic Usage Mask", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN)) == null)) || ((!(FPrivateKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN)) == null)) && (!(FPublicKeyTemplateAttribute.GetItemByName("Cryptographic Usage Mask", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN)) == null))));
			if (result)
			{
				// Per-key algorithms are compared only when the private template has one; the
				// public template must then have one with the same value. An algorithm present
				// only in the public template is not checked.
				attribute = FPrivateKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN));
				if (attribute != null)
				{
					algorithm = (attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value;
					attribute = FPublicKeyTemplateAttribute.GetItemByName("Cryptographic Algorithm", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN));
					if (!(attribute != null && algorithm == (attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value))
					{
						result = false;
					}
				}
			}


			if (result)
			{
				// The same rule applies to Cryptographic Length. A private length of 2048 with the
				// public length absent or 4096 gives false; a public 2048 with no private length
				// gives true.
				attribute = FPrivateKeyTemplateAttribute.GetItemByName("Cryptographic Length", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN));
				if (attribute != null)
				{
					length = (attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value;
					attribute = FPublicKeyTemplateAttribute.GetItemByName("Cryptographic Length", (int)(SBKMIPConstants.__Global.KMIP_OBJT_UNKNOWN));
					if (!(attribute != null && length == (attribute as SBKMIPAttributes.TElKMIPCryptographicLengthAttribute).Value))
					{
						result = false;
					}
				}
			}

			return result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
			}
			base.SaveToNode(ANode);
			// Templates are written in the fixed order common, private, public. Each is tagged
			// with its template attribute type and skipped when its own IsSet fails.
			int payloadIndex = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode((byte[])SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
			if (FCommonTemplateAttribute.IsSet())
			{
				FCommonTemplateAttribute.SaveToNode(ANode[payloadIndex][ANode[payloadIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatCommon);
			}
			if (FPrivateKeyTemplateAttribute.IsSet())
			{
				FPrivateKeyTemplateAttribute.SaveToNode(ANode[payloadIndex][ANode[payloadIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPrivate);
			}
			if (FPublicKeyTemplateAttribute.IsSet())
			{
				FPublicKeyTemplateAttribute.SaveToNode(ANode[payloadIndex][ANode[payloadIndex].AddChildNode(null)], SBKMIPConstants.TSBKMIPTemplateAttributeType.tatPublic);
			}
		}

		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
		{
			TElKMIPCreateKeyPairRequest self = this;
			int i, payloadIndex;
			bool commonFound = false;
			bool privateFound = false;
			bool publicFound = false;
			if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
			{
				Clear();
				payloadIndex = self.BaseLoadFromNode(ANode, true);
				if (payloadIndex > -1)
				{
					SBKMIPEncodingCommon.TElKMIPNode payload = ANode[payloadIndex];
					int lastIndex = payload.ChildNodesCount - 1;
					for (i = 0; i <= lastIndex; i++)
					{
						// Each of the three template tags has its own found flag. A duplicate is
						// reported and then loaded again into the same template object.
						if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE))
						{
							if (commonFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								commonFound = true;
							}
							// Exceptions from a template's parser become an "Invalid Attribute"
							// error instead of ending the load; the private and public branches
							// below do the same.
							try
							{
								FCommonTemplateAttribute.LoadFromNode(payload[i]);
							}
							catch (System.Exception)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
						{
							if (privateFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								privateFound = true;
							}
							try
							{
								FPrivateKeyTemplateAttribute.LoadFromNode(payload[i]);
							}
							catch (System.Exception)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (SBUtils.__Global.CompareContent(payload[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
						{
							if (publicFound)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_DUPLICATE_TAGS, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else
							{
								publicFound = true;
							}
							try
							{
								FPublicKeyTemplateAttribute.LoadFromNode(payload[i]);
							}
							catch (System.Exception)
							{
								SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else
						{
							// Payload children other than the three template tags are reported as
							// extra fields.
							SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_EXTRA_FIELD, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else
				{
					// A missing payload is reported here, and IsSet below reports again because
					// the common template is then empty.
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
				// Cross-template rules such as matching algorithm and length can only be checked
				// after all three templates are loaded.
				if (!IsSet())
				{
					SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else
			{
				SBKMIPCommon.__Global.ParsingError(SBKMIPConstants.__Global.KMIP_LRES_INVALID_FIELD, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (!(Source is TElKMIPCreateKeyPairRequest))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			// base.Assign runs first, then each template is assigned into this object's own
			// instance, so nothing is shared with Source.
			base.Assign(Source);
			FCommonTemplateAttribute.Assign((Source as TElKMIPCreateKeyPairRequest).CommonTemplateAttribute);
			FPrivateKeyTemplateAttribute.Assign((Source as TElKMIPCreateKeyPairRequest).PrivateKeyTemplateAttribute);
			FPublicKeyTemplateAttribute.Assign((Source as TElKMIPCreateKeyPairRequest).PublicKeyTemplateAttribute);
		}

		/// <summary>
		/// Read-only access to the owned templates. Callers fill them directly, and none of them
		/// may be used after Destroy.
		/// </summary>
		public SBKMIPAttributes.TElKMIPTemplateAttribute CommonTemplateAttribute
		{
			get
			{
				return FCommonTemplateAttribute;
			}
		}

		public SBKMIPAttributes.TElKMIPTemplateAttribute PrivateKeyTemplateAttribute
		{
			get
			{
				return FPrivateKeyTemplateAttribute;
			}
		}

		public SBKMIPAttributes.TElKMIPTemplateAttribute PublicKeyTemplateAttribute
		{
			get
			{
				return FPublicKeyTemplateAttribute;
			}
		}
	}
} // namespace SBKMIPOperations
