/*
 * Models a generic XAdES timestamp: a list of Include references, a canonicalization method, and
 * timestamp tokens kept as binary EncapsulatedTimeStamp or XMLTimeStamp children. Timestamp() uses
 * the registered TSP clients and hashes either data fed earlier through AddTimestampData or, if
 * none was fed, the Includes, once per distinct hash algorithm. Timestamp(TSPClient, ...) works
 * only with no registered clients and hashes only the Includes. Checking either rehashes the
 * Includes in CheckTimestamp, or runs StartTimestampCheck, then AddTimestampData calls, then
 * FinishTimestampCheck; those three share FHashFuncs and FSrcDigestData. Each token a client
 * returns is appended as a new EncapsulatedTimeStamp.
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
using SBStringList;
using TSHA3_64bitWords = SBSHA3.TSHA3_64bitWords;
using SBLists;
using SBTSPCommon;
using SBXMLCore;
using SBXMLDefs;
using SBXMLEncryption;
using SBXMLSec;
using SBXMLUtils;
using System.Linq;

namespace SBXMLAdES
{
	public class TElXMLGenericTimestamp : TElXMLCustomTimestamp
	{
		protected string FID;
		protected short FCanonicalizationMethod;
		/// <summary>
		/// Binary tokens, either loaded from XML or produced by Timestamp. GetTimestampInfo with no
		/// index parses entry 0.
		/// </summary>
		protected TElXMLEncapsulatedPKIDataList FEncapsulatedTimestamps;
		protected TElXMLAnyTypeList FXMLTimestamps;
		protected TElXMLIncludeList FIncludes;
		protected TElCustomTSPClientList FTSPClients;
		/// <summary>
		/// Null means no hashing is under way. Otherwise it holds one TElHashFunction per distinct
		/// client algorithm, or the single function from StartTimestampCheck. Timestamp,
		/// FinishTimestampCheck and Clear free it again.
		/// </summary>
		protected ArrayList FHashFuncs;
		/// <summary>
		/// Message-imprint digest taken from the token by StartTimestampCheck, which
		/// FinishTimestampCheck compares against.
		/// </summary>
		protected byte[] FSrcDigestData;
		/// <summary>
		/// Passed to every hash function made by CreateHashFuncs and StartTimestampCheck. Clear
		/// keeps it.
		/// </summary>
		protected TElCustomCryptoProviderManager FCryptoProviderManager;

		protected override TElXMLAdESElement CreateInstance(short AVersion)
		{
			TElXMLAdESElement result = new TElXMLGenericTimestamp(AVersion);
			return result;
		}

		/// <summary>
		/// Builds one hash function per distinct HashAlgorithm among the clients. For example, two
		/// clients sharing an algorithm plus a third client with another one give two functions.
		/// Clients added afterwards are not covered, which later makes Timestamp throw.
		/// </summary>
		protected void CreateHashFuncs()
		{
			// Old functions are freed first so that their partial state is not reused.
			if (FHashFuncs != null)
			{
				FreeHashFuncs();
			}
			FHashFuncs = new ArrayList();
			for (int I = 0; I <= FTSPClients.Count - 1; I++)
			{
				{
					bool found = false;
					for (int J = 0; J <= FHashFuncs.Count - 1; J++)
					{
						if ((FHashFuncs[J] as TElHashFunction).Algorithm == FTSPClients[I].HashAlgorithm)
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						TElHashFunction hf = new TElHashFunction(FTSPClients[I].HashAlgorithm, (TElCPParameters)null, FCryptoProviderManager, null);
						FHashFuncs.Add(hf);
					}
				}
			}
		}

		/// <summary>
		/// Frees each function and then sets FHashFuncs to null, so the next AddTimestampData or
		/// Timestamp call builds new ones.
		/// </summary>
		protected void FreeHashFuncs()
		{
			if (FHashFuncs == null)
			{
				return;
			}
			for (int I = 0; I <= FHashFuncs.Count - 1; I++)
			{
				(FHashFuncs[I] as TElHashFunction).Free();
				FHashFuncs[I] = null;
			}
			FHashFuncs.Clear();
			object TempObj1 = FHashFuncs;
			SBUtils.__Global.FreeAndNil(ref TempObj1);
			FHashFuncs = (ArrayList)TempObj1;
		}

		protected int GetTimestampInfoCount()
		{
			// Counts only the binary tokens; XML timestamps are not included.
			int result = FEncapsulatedTimestamps.Count;
			return result;
		}

		public TElXMLGenericTimestamp(short AVersion) : this(AVersion, "GenericTimeStamp", false)
		{
		}

		public TElXMLGenericTimestamp(short AVersion, string AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLGenericTimestamp(short AVersion, string AName, bool SupportedV141) : base(AVersion, AName, SupportedV141)
		{
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCanonicalizationMethod = 1;
			FEncapsulatedTimestamps = new TElXMLEncapsulatedPKIDataList();
			FXMLTimestamps = new TElXMLAnyTypeList();
			FIncludes = new TElXMLIncludeList();
			FTSPClients = new TElCustomTSPClientList(false);
			FHashFuncs = null;
			SBUtils.__Global.SetLength(ref FSrcDigestData, 0);
			FCryptoProviderManager = null;
		}

		public override void Destroy()
		{
			FreeHashFuncs();
			object TempObj0 = FTSPClients;
			SBUtils.__Global.FreeAndNil(ref TempObj0);
			FTSPClients = (TElCustomTSPClientList)TempObj0;
			object TempObj1 = FEncapsulatedTimestamps;
			SBUtils.__Global.FreeAndNil(ref TempObj1);
			FEncapsulatedTimestamps = (TElXMLEncapsulatedPKIDataList)TempObj1;
			object TempObj2 = FXMLTimestamps;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			FXMLTimestamps = (TElXMLAnyTypeList)TempObj2;
			object TempObj3 = FIncludes;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FIncludes = (TElXMLIncludeList)TempObj3;
			SBUtils.__Global.ReleaseString(ref FID);
			base.Destroy();
		}

		public override void Assign(TElXMLAdESElement Source)
		{
			throw new EElXMLAdESError("Not implemented");
		}

		public override void Clear()
		{
			base.Clear();
			FID = SBXMLDefs.__Global.EmptyXMLString;
			FCanonicalizationMethod = 1;
            FEncapsulatedTimestamps.Clear();
            FXMLTimestamps.Clear();
            FIncludes.Clear();
            FTSPClients.Clear();
           // Hash state is dropped so that a cleared element starts any hashing from scratch.
           FreeHashFuncs();
            SBUtils.__Global.SetLength(ref FSrcDigestData, 0);
		
		}

		public override bool IsEmpty()
		{
			// TSP clients and the canonicalization method do not affect emptiness.
			bool result = (((FID == null) ? 0 : FID.Length) == 0) && (FEncapsulatedTimestamps.Count == 0) && (FXMLTimestamps.Count == 0)
				&& (FIncludes.Count == 0);
			return result;
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);
			FID = Element["Id"];
			// If no CanonicalizationMethod child exists, the method goes back to 1, the same
			// default used by the constructor and Clear.
			TElXMLDOMElement ChildElement = SBXMLSec.__Global.FindChildElementSig(Element, "CanonicalizationMethod");
			if (ChildElement != null)
			{
				FCanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(ChildElement["Algorithm"]);
			}
			else
			{
				FCanonicalizationMethod = 1;
			}
			// Walks only direct children and matches element local names in lower case, so prefix
			// and letter case do not matter. Any other child is skipped.
			TElXMLDOMNode CurNode = Element.FirstChild;
			while (CurNode != null)
			{
				if ((CurNode.NodeType == 1) && (SBStrUtils.__Global.StringToLowerInvariant(CurNode.LocalName) == "include"))
				{
					TElXMLInclude TempInclude = new TElXMLInclude(FVersion);
					// If loading fails, the new item is freed and the exception is rethrown, so
					// the list never holds a half-loaded item. Items loaded before the failure
					// stay in place.
					try
					{
						TempInclude.LoadFromXML(CurNode as TElXMLDOMElement);
						FIncludes.Add(TempInclude);
					}
					catch (Exception)
					{
						object TempObj6 = TempInclude;
						SBUtils.__Global.FreeAndNil(ref TempObj6);
						TempInclude = (TElXMLInclude)TempObj6;
						throw;
					}
				}
				else if ((CurNode.NodeType == 1) && (SBStrUtils.__Global.StringToLowerInvariant(CurNode.LocalName) == "encapsulatedtimestamp"))
				{
					TElXMLEncapsulatedPKIData TempEncapsTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
					try
					{
						TempEncapsTimestamp.LoadFromXML(CurNode as TElXMLDOMElement);
						FEncapsulatedTimestamps.Add(TempEncapsTimestamp);
					}
					catch (Exception)
					{
						object TempObj7 = TempEncapsTimestamp;
						SBUtils.__Global.FreeAndNil(ref TempObj7);
						TempEncapsTimestamp = (TElXMLEncapsulatedPKIData)TempObj7;
						throw;
					}
				}
				else if ((CurNode.NodeType == 1) && (SBStrUtils.__Global.StringToLowerInvariant(CurNode.LocalName) == "xmltimestamp"))
				{
					TElXMLAnyType TempTimestamp = new TElXMLAnyType(FVersion, "XMLTimeStamp");
					try
					{
						TempTimestamp.LoadFromXML(CurNode as TElXMLDOMElement);
						FXMLTimestamps.Add(TempTimestamp);
					}
					catch (Exception)
					{
						object TempObj8 = TempTimestamp;
						SBUtils.__Global.FreeAndNil(ref TempObj8);
						TempTimestamp = (TElXMLAnyType)TempObj8;
						throw;
					}
				}
				CurNode = CurNode.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			TElXMLDOMElement TimestampElement;
			int i;
			TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
			if (((FID == null) ? 0 : FID.Length) > 0)
			{
				result["Id"] = FID;
			}
			// Output order is fixed as Includes, CanonicalizationMethod, binary tokens, then XML
			// tokens, whatever order the source XML used.
			for (i = 0; i <= FIncludes.Count - 1; i ++ )
            {
               TElXMLCustomFormatter.AppendElement(Formatter, result, FIncludes[i], Document);
            }
			// A method value of 0 leaves the CanonicalizationMethod element out.
			if (FCanonicalizationMethod != 0)
			{
				TimestampElement = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "CanonicalizationMethod");
				TimestampElement["Algorithm"] = SBXMLUtils.__Global.CanonicalizationMethodToURI(FCanonicalizationMethod);
				TElXMLCustomFormatter.AppendElement(Formatter, result, TimestampElement);
			}
			for (i = 0; i <= FEncapsulatedTimestamps.Count - 1; i ++ )
            {
               // Empty tokens are skipped. The name is reset so that items added under another
               // name still save as the expected element.
               if (FEncapsulatedTimestamps[i].IsEmpty() == false)
               {
                  FEncapsulatedTimestamps[i].FName = "EncapsulatedTimeStamp";
                  TElXMLCustomFormatter.AppendElement(Formatter, result, FEncapsulatedTimestamps[i], Document);
               }
            }
			for (i = 0; i <= FXMLTimestamps.Count - 1; i ++ )
            {
               if (FXMLTimestamps[i].IsEmpty() == false)
               {
                  FXMLTimestamps[i].FName = "XMLTimeStamp";
                  TElXMLCustomFormatter.AppendElement(Formatter, result, FXMLTimestamps[i], Document);
               }
            }
            return result;
		}

		/// <summary>
		/// Returns null when there are no binary tokens; otherwise it parses only the first one.
		/// </summary>
		public override TElClientTSPInfo GetTimestampInfo()
		{
			TElClientTSPInfo result = null;
			if (FEncapsulatedTimestamps.Count == 0)
			{
				return result;
			}
			result = __Global.ParseTimestampInfo(FEncapsulatedTimestamps[0].Data);
			return result;
		}

		public TElClientTSPInfo GetTimestampInfo(int Index)
		{
			TElClientTSPInfo result;
			if ((Index < 0) || (Index >= FEncapsulatedTimestamps.Count))
			{
				throw new EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
			result = __Global.ParseTimestampInfo(FEncapsulatedTimestamps[Index].Data);
			return result;
		}

		/// <summary>
		/// Hash functions are created from the current clients before the empty-input check. Add
		/// clients first, or call StartTimestampCheck first when checking.
		/// </summary>
		public void AddTimestampData(byte[] Data)
		{
			if (FHashFuncs == null)
			{
				CreateHashFuncs();
			}
			if (((Data == null) ? 0 : ((Data as Array).Length)) == 0)
			{
				return;
			}
            if (Data != null)
                for (int I = 0; I <= FHashFuncs.Count - 1; I++)
                {
                    (FHashFuncs[I] as TElHashFunction).Update(Data, 0, (Data == null) ? 0 : ((Data as Array).Length));
                }
		}

		public void AddTimestampData(TElXMLDOMNode Node)
		{
			string S = null;
			byte[] UTF8Str = null;
			if (Node == null)
			{
				throw new EElXMLAdESError(725004, "No XML node available.");
			}
			if (FHashFuncs == null)
			{
				CreateHashFuncs();
			}
			try
			{
				// The node is canonicalized with the current method and then UTF-8 encoded.
				// Changing CanonicalizationMethod between calls changes what gets hashed.
				S = Node.GetOuterXMLCanonical(FCanonicalizationMethod);
				UTF8Str = SBStrUtils.__Global.StrToUTF8(S);
				if (((UTF8Str == null) ? 0 : ((UTF8Str as Array).Length)) == 0)
				{
					return;
				}
				for (int I = 0; I <= FHashFuncs.Count - 1; I++)
				{
					(FHashFuncs[I] as TElHashFunction).Update(UTF8Str, 0, (UTF8Str == null) ? 0 : ((UTF8Str as Array).Length));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref UTF8Str);
				SBUtils.__Global.ReleaseString(ref S);
			}
		}

		public void AddTimestampData(TElXMLReference Ref)
		{
			if (FHashFuncs == null)
			{
				CreateHashFuncs();
			}
			if (Ref == null)
			{
				return;
			}
			for (int I = 0; I <= FHashFuncs.Count - 1; I++)
			{
				// The reference hashes its own data into each function, using the current
				// canonicalization method.
				Ref.ProcessData(FHashFuncs[I] as TElHashFunction, CanonicalizationMethod);
			}
		}

		public void StartTimestampCheck(TElClientTSPInfo Info)
		{
			// Any earlier hash state is dropped. If the imprint cannot be parsed, meaning an
			// algorithm of 0, FHashFuncs stays null and FinishTimestampCheck returns false.
			FreeHashFuncs();
			if (Info == null)
			{
				return;
			}
			int hashAlg = __Global.ParseTimestampMessageImprint(Info,  ref FSrcDigestData );
			if (hashAlg == 0)
			{
				return;
			}
			FHashFuncs = new ArrayList();
			FHashFuncs.Add(new TElHashFunction(hashAlg, (TElCPParameters)null, FCryptoProviderManager, null));
		}

		public bool FinishTimestampCheck()
		{
			byte[] Dig;
			bool result = false;
			// With no StartTimestampCheck or an unparsed imprint there is nothing to compare, so
			// the result is false.
			if (!(((FHashFuncs != null) && (FHashFuncs.Count > 0))))
			{
				return result;
			}
			Dig = (FHashFuncs[0] as TElHashFunction).Finish();
			// The digest must match the stored imprint in both length and content. The functions
			// are freed afterwards, so each check needs a new StartTimestampCheck.
			result = (((FSrcDigestData == null) ? 0 : ((FSrcDigestData as Array).Length)) == ((Dig == null) ? 0 : ((Dig as Array).Length)))
				&& (SBUtils.__Global.CompareContent(FSrcDigestData, Dig));
			SBUtils.__Global.ReleaseArray(ref Dig);
			FreeHashFuncs();
			return result;
		}

		public override bool CheckTimestamp(TElClientTSPInfo Info, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			TElHashFunction MyHashFunc;
			byte[] DigestData = null;
			byte[] TempDigest = null;
			int HashAlg;
			int I;
			bool result = false;
			if (Info == null)
			{
				return result;
			}
			HashAlg = __Global.ParseTimestampMessageImprint(Info,  ref DigestData );
			if (HashAlg == 0)
			{
				return result;
			}
			// Only the Includes are rehashed here, with the caller's provider; data fed through
			// AddTimestampData is not used.
			MyHashFunc = new TElHashFunction(HashAlg, (TElCPParameters)null, Manager, Prov);
			try
			{
				for (I = 0; I <= (FIncludes.Count) - 1; ++I)
				{
					FIncludes[I].ProcessIncludeData(FCanonicalizationMethod, MyHashFunc);
				}
				TempDigest = MyHashFunc.Finish();
				result = (((DigestData == null) ? 0 : ((DigestData as Array).Length)) == ((TempDigest == null) ? 0 : ((TempDigest as Array).Length)))
					&& (SBUtils.__Global.CompareContent(DigestData, TempDigest));
			}
			finally
			{
				object TempObj0 = MyHashFunc;
				SBUtils.__Global.FreeAndNil(ref TempObj0);
				MyHashFunc = (TElHashFunction)TempObj0;
				SBUtils.__Global.ReleaseArray(ref DigestData);
				SBUtils.__Global.ReleaseArray(ref TempDigest);
			}
			return result;
		}

		public int Timestamp()
		{
			TElXMLEncapsulatedPKIData EncapTimestamp;
			byte[] DigestData = null;
			byte[][] Digests = null;
			byte[] Datum = null;
			int OriginalDataSize = 0;
			int OriginalDataCount = 0;
			int I, J;
			int result = 0;
			if (FTSPClients.Count == 0)
			{
				throw new EElXMLAdESError(726283, "No TSP Client available.");
			}
			// At least one source is required: hash state already fed, or Includes to hash.
			if ((FHashFuncs == null) && (FIncludes.Count == 0))
			{
				throw new EElXMLAdESError(724993, "Internal error: No data to hash specified.");
			}
			try
			{
				// If data was fed earlier, that accumulated state is used and the Includes are not
				// hashed on top of it.
				if (FHashFuncs == null)
				{
					CreateHashFuncs();
					for (I = 0; I <= (FIncludes.Count) - 1; ++I)
					{
						for (J = 0; J <= (FHashFuncs.Count) - 1; ++J)
						{
							FIncludes[I].ProcessIncludeData(FCanonicalizationMethod, FHashFuncs[J] as TElHashFunction);
						}
					}
				}
				// Holds one digest per client index. Clients that share an algorithm get the same
				// finished digest array.
				SBUtils.__Global.SetLength(ref Digests, FTSPClients.Count);
				for (J = 0; J <= (FHashFuncs.Count) - 1; ++J)
				{
					DigestData = (FHashFuncs[J] as TElHashFunction).Finish();
					for (I = 0; I <= FTSPClients.Count - 1; I++)
					{
						if ((FHashFuncs[J] as TElHashFunction).Algorithm == FTSPClients[I].HashAlgorithm)
						{
							Digests[I] = DigestData;
						}
					}
				}
				// A client without a digest means its algorithm had no hash function, for example
				// when it was added after hashing began.
				for (I = 0; I <= FTSPClients.Count - 1; I++)
				{
					if (((Digests[I] == null) ? 0 : ((Digests[I] as Array).Length)) == 0)
					{
						throw new EElXMLAdESError(724993, "Internal error: There is no HashFunction corresponds to a TSPClient.");
					}
				}
				for (I = 0; I <= FTSPClients.Count - 1; I++)
				{
					// Stops at the first nonzero client result and returns it. Tokens already
					// added by earlier clients stay in the list.
					result = TSPClients[I].Timestamp(Digests[I],  ref OriginalDataSize,  ref OriginalDataCount,  ref Datum );
					if (result != 0)
					{
						break;
					}
					EncapTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
                    EncapTimestamp.FData = Datum;
					EncapTimestamp.FEncoding = 1;
					FEncapsulatedTimestamps.Add(EncapTimestamp);
				}
			}
			finally
			{
				// The hash functions are always freed, so a second Timestamp call needs new data
				// or relies on the Includes again.
				FreeHashFuncs();
				SBUtils.__Global.ReleaseArray(ref Digests);
				SBUtils.__Global.ReleaseArray(ref DigestData);
			}
			return result;
		}

		public override int Timestamp(TElCustomTSPClient TSPClient, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			TElHashFunction HF;
			TElXMLEncapsulatedPKIData EncapTimestamp;
			byte[] DigestData = null;
			byte[] DataToBeSigned = null;
			int OriginalDataSize = 0;
			int OriginalDataCount = 0;
			int I;
			int result = 0;
			// This overload is meant only for explicit one-off use. Registered clients must go
			// through Timestamp() instead.
			if (FTSPClients.Count > 0)
			{
				throw new EElXMLAdESError(724993, "Internal error: Cann't use this method when TSPClients specified.");
			}
			if (FIncludes.Count == 0)
			{
				throw new EElXMLAdESError(724993, "Internal error: Implicit mechanism should be used.");
			}
			SBUtils.__Global.SetLength(ref DigestData, 0);
			// A null client returns 0 without adding a token, even though nothing was timestamped.
			if (TSPClient == null)
			{
				return result;
			}
			try
			{
				HF = new TElHashFunction(TSPClient.HashAlgorithm, (TElCPParameters)null, Manager, Prov);
				try
				{
					for (I = 0; I <= (FIncludes.Count) - 1; ++I)
					{
						FIncludes[I].ProcessIncludeData(FCanonicalizationMethod, HF);
					}
					DigestData = HF.Finish();
				}
				finally
				{
					object TempObj0 = HF;
					SBUtils.__Global.FreeAndNil(ref TempObj0);
					HF = (TElHashFunction)TempObj0;
				}
				// A token is added only when the client returns 0; any other code is passed back
				// to the caller unchanged.
				result = TSPClient.Timestamp(DigestData,  ref OriginalDataSize,  ref OriginalDataCount,  ref DataToBeSigned );
				if (result == 0)
				{
					EncapTimestamp = new TElXMLEncapsulatedPKIData(FVersion, "EncapsulatedTimeStamp");
					EncapTimestamp.FData = DataToBeSigned;
					EncapTimestamp.FEncoding = 1;
					FEncapsulatedTimestamps.Add(EncapTimestamp);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref DigestData);
				SBUtils.__Global.ReleaseArray(ref DataToBeSigned);
			}
			return result;
		}

        public int TimestampInfoCount
        {
            get
            {                
                return GetTimestampInfoCount();
            }
        }
        /// <summary>
        /// Returns the live list. Add clients before the first AddTimestampData, because the hash
        /// functions are built from the clients present at that moment.
        /// </summary>
        public TElCustomTSPClientList TSPClients { get { return FTSPClients;} }
        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get
            {
                return FCryptoProviderManager;
            }
            set
            {
				FCryptoProviderManager = value;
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
		public short CanonicalizationMethod
		{
			get
			{
				return FCanonicalizationMethod;
			}
			set
			{
				FCanonicalizationMethod = value;
			}
		}
		public TElXMLEncapsulatedPKIDataList EncapsulatedTimestamps { get { return FEncapsulatedTimestamps;} }
        public TElXMLAnyTypeList XMLTimestamps { get { return FXMLTimestamps;} }
        public TElXMLIncludeList Includes { get { return FIncludes; } }

		public override TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return TElXMLGenericTimestamp.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLCustomTimestamp.MetaClass
		{
			public static readonly TElXMLGenericTimestamp.MetaClass Instance = new TElXMLGenericTimestamp.MetaClass();

			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLGenericTimestamp);
			}

			public new object @new(short AVersion)
			{
				return new TElXMLGenericTimestamp(AVersion);
			}

			public new object @new(short AVersion, string AName)
			{
				return new TElXMLGenericTimestamp(AVersion, AName);
			}

			public override object @new(short AVersion, string AName, bool SupportedV141)
			{
				return new TElXMLGenericTimestamp(AVersion, AName, SupportedV141);
			}
		}
	}

	/// <summary>
	/// Raises ProcessReply to protected internal. It runs the base method to fill the out
	/// parameters and then returns 0.
	/// </summary>
	internal class TElFileTSPClientExt : TElFileTSPClient
	{

		protected internal int ProcessReply(byte[] Reply, out int ServerResult, out int FailureInfo, out byte[] ReplyCMS, out string StatusString)
		{
			base.ProcessReply(Reply, out ServerResult, out FailureInfo, out ReplyCMS, out StatusString);
			int result = default(int);
			return result;
		}

		public TElFileTSPClientExt(TSBComponentBase Owner) : base(Owner) { }

		public TElFileTSPClientExt() { }
	}
}
