/*
 * Holds one base64-encoded binary PKI blob as an XAdES XML element, with an optional Id attribute
 * and an ASN.1 encoding code. LoadFromXML reads Id, the Encoding attribute and the element text
 * into the fields, and SaveToXML writes them back in the same form. Both leave the Encoding
 * attribute out when FVersion is 1. The constructor and Clear reset to an empty Id, zero-length
 * data and encoding 1, which load and save both treat as DER. The nested MetaClass lets callers
 * create instances from a class reference instead of the type name.
 */
using System;
using SBBaseClasses;
using SBCRLCommon;
using SBCRLStorage;
using SBCertValidation;
using SBSimpleBase;
using SBPKCS12;
using SBCustomCertStorage;
using SBMessageDigest;
using SBCrypto;
using SBASN1;
using SBHashFunction;
using SBConstants;
using SBRSA;
using SBXMLParser;
using SBCompatibility;
using SBRDN;
using SBMerkleTree;
using SBOCSPCommon;
using SBX509;
using SBStrUtils;
using SBBinaryTreeUtils;
using SBCertStorageType;
using SBDSA;
using SBPGPKeys;
using SBCRLStorageCommon;
using SBCryptoProv;
using SBSHA2;
using SBMath;
using SBPGPDefs;
using SBDateTime;
using SBPrivateKeyInfo;
using SBUtils;
using SBAlgorithmIdentifier;
using SBURIUtils;
using SBCRL;
using SBCert;
using SBSHA3;
using SBPGPUtils;
using SBKeyedHashFunction;
using TLongWordArray = SBSHA2.TLongWordArray;
using SBOCSPClient;
using SBTSPClient;
using SBASN1Tree;
using SBPublicKeyInfo;
using TSHA2_32bitWords = SBSHA2.TSHA2_32bitWords;
using TSHA2_64bitWords = SBSHA2.TSHA2_64bitWords;
using SBXMLDefs;
using TSHA3_64bitWords = SBSHA3.TSHA3_64bitWords;
using SBTSPCommon;
using SBXMLCore;

namespace SBXMLAdES
{
	public class TElXMLEncapsulatedPKIData : TElXMLAdESElement
	{
		/// <summary>
		/// Decoded bytes of the element text. The Data setter stores a clone, but the getter
		/// returns this array itself, so callers that change it change the element.
		/// </summary>
		protected internal byte[] FData;
		protected internal string FID;
		/// <summary>
		/// Codes 1 to 5 stand for the DER, CER, BER, PER and XER URIs in LoadFromXML and SaveToXML.
		/// Any other value makes SaveToXML throw unless FVersion is 1.
		/// </summary>
		protected internal short FEncoding;

		/// <summary>
		/// Returns a fresh instance for the given version, with the default element name.
		/// </summary>
		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLEncapsulatedPKIData(AVersion);
			return result;
		}

		protected void SetData(byte[] Value)
		{
			// Cloning means that later changes to the caller's array do not reach the stored data.
			FData = SBUtils.__Global.CloneArray(Value);
		}

		protected void SetEncoding(short Value)
		{
			// Load and save ignore the encoding when FVersion is 1, so setting it there throws
			// instead of being dropped without notice.
			if (FVersion == 1)
			{
				throw new EElXMLAdESError(726278, "Property not supported in specified XAdES version.");
			}
			FEncoding = Value;
		}

		public TElXMLEncapsulatedPKIData(short AVersion) : this(AVersion, "EncapsulatedPKIData", false)
		{
		}

		public TElXMLEncapsulatedPKIData(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLEncapsulatedPKIData(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{

			FID = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FData, 0);
			FEncoding = 1;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FData);
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			// The type check runs before base.Assign, so a wrong source throws before anything is
			// copied.
			if (!(Source is TElXMLEncapsulatedPKIData))
			{
				throw new EElXMLAdESError(726275, "Invalid type cast");
			}
			base.Assign(Source);
			FID = (Source as TElXMLEncapsulatedPKIData).FID;
			// The data is cloned so that the two elements never share one byte array; the Id
			// string is shared by reference.
			FData = SBUtils.__Global.CloneArray((Source as TElXMLEncapsulatedPKIData).FData);
			FEncoding = (Source as TElXMLEncapsulatedPKIData).FEncoding;
		}

		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			SBUtils.__Global.SetLength(ref FData, 0);
			FEncoding = 1;
		}

		public override bool IsEmpty()
		{
			// True only when both the Id and the data are empty. Encoding is not looked at, so an
			// element with an Id but no data is not empty.
			bool result = (((FID == null) ? 0 : FID.Length) == 0) && (((FData == null) ? 0 : ((FData as Array).Length)) == 0);
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			string TempS = null;
			base.LoadFromXML(Element);
			try
			{
				FID = Element["Id"];
				if (FVersion == 1)
				{
					FEncoding = 1;
				}
				else
				{
					TempS = SBStrUtils.__Global.StringTrim(Element["Encoding"]);
					// A missing, blank or DER value gives 1. An unknown URI also falls back to 1
					// in the final else instead of raising an error.
					if ((((TempS == null) ? 0 : TempS.Length) == 0) || (TempS == "http://uri.etsi.org/01903/v1.2.2#DER"))
					{
						FEncoding = 1;
					}
					else if (TempS == "http://uri.etsi.org/01903/v1.2.2#CER")
					{
						FEncoding = 2;
					}
					else if (TempS == "http://uri.etsi.org/01903/v1.2.2#BER")
					{
						FEncoding = 3;
					}
					else if (TempS == "http://uri.etsi.org/01903/v1.2.2#PER")
					{
						FEncoding = 4;
					}
					else if (TempS == "http://uri.etsi.org/01903/v1.2.2#XER")
					{
						FEncoding = 5;
					}
					else
					{
						FEncoding = 1;
					}
				}
				// The text is read strictly and base64-decoded. The result replaces any earlier
				// data.
				FData = SBXMLUtils.__Global.ConvertFromBase64String(SBXMLUtils.__Global.GetStrictTextFromXMLElement(Element));
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref TempS);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			string TempS = null;
			TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			// The Id attribute is written only when it is non-empty, so an empty Id is never
			// written as an empty attribute.
			if (((FID == null) ? 0 : FID.Length) > 0)
			{
				result["Id"] = FID;
			}
			try
			{
				// When FVersion is 1 the switch is skipped, so even an unsupported FEncoding saves
				// without error.
				if (FVersion != 1)
				{
					switch (FEncoding)
					{
						case 1:
							TempS = "http://uri.etsi.org/01903/v1.2.2#DER";
							break;
						case 2:
							TempS = "http://uri.etsi.org/01903/v1.2.2#CER";
							break;
						case 3:
							TempS = "http://uri.etsi.org/01903/v1.2.2#BER";
							break;
						case 4:
							TempS = "http://uri.etsi.org/01903/v1.2.2#PER";
							break;
						case 5:
							TempS = "http://uri.etsi.org/01903/v1.2.2#XER";
							break;
						default:
							throw new EElXMLAdESError(726277, "ASN.1 data encoding method not supported.");
					}
					result["Encoding"] = TempS;
				}
				// The data is written back as base64 text through the formatter, which mirrors the
				// decoding in LoadFromXML.
				TempS = SBXMLUtils.__Global.ConvertToBase64String(FData);
				TElXMLCustomFormatter.AppendText(Formatter, result, TempS, 1);
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref TempS);
			}
			return result;
		}


		public byte[] Data
		{
			get
			{
				return FData;
			}

			set
			{
				SetData(value);
			}
		}

		public string ID
		{
			get
			{
				return FID;
			}

			set
			{
				FID = value;
			}
		}

		public short Encoding
		{
			get
			{
				return FEncoding;
			}

			set
			{
				SetEncoding(value);
			}
		}

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLEncapsulatedPKIData.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLAdESElement.MetaClass
		{
			public static readonly TElXMLEncapsulatedPKIData.MetaClass Instance = new TElXMLEncapsulatedPKIData.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLEncapsulatedPKIData);
			}

			/// <summary>
			/// These overloads hide the base ones with new rather than overriding them. Only the
			/// three-argument overload is dispatched virtually through a base MetaClass reference.
			/// </summary>
			public new object @new(short AVersion)
			{
				return new TElXMLEncapsulatedPKIData(AVersion);
			}

			public new object @new(short AVersion, string AName)
			{
				return new TElXMLEncapsulatedPKIData(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLEncapsulatedPKIData(AVersion, AName, SupportedV141);
			}
		}
	}
}
