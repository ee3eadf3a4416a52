/*
 * Reads, writes and runs two key derivation methods carried in XML Encryption 1.1 KeyInfo
 * elements: PBKDF2 and the concatenation KDF. The PBKDF2 method owns a TElXMLPBKDF2Salt and a
 * TElXMLPRFAlgorithmIdentifierType for its salt and pseudo-random function, and it maps the PRF
 * URI to a PKCS#5 function before deriving. The ConcatKDF method keeps its other-info fields as
 * byte arrays, saved as hex attributes, and hashes a counter, the secret and that other info in
 * rounds. Each Derive uses whatever the last load or property assignment left in the fields.
 * Loaders reject a missing required child with EElXMLError 725009.
 */
using System;
using SBXMLCore;
using SBXMLDefs;
using SBPKCS5;
using SBHashFunction;
using SBCryptoProv;

namespace SBXMLSec
{
    /// <summary>
    /// The constructor sets FAlgorithm to the PBKDF2 URI. LoadFromXML checks that value again after
    /// base.LoadFromXML runs, so an element describing another method is rejected.
    /// </summary>
    public class TElXMLKeyInfoPBKDF2DerivationMethod : TElXMLKeyInfoKeyDerivationMethod
    {
        protected TElXMLPBKDF2Salt FSalt;
        protected uint FIterationCount;
        protected uint FKeyLength;
        protected TElXMLPRFAlgorithmIdentifierType FPRFAlgorithm;
        public TElXMLKeyInfoPBKDF2DerivationMethod() : base()
        {
            FSalt = new TElXMLPBKDF2Salt();
            FPRFAlgorithm = new TElXMLPRFAlgorithmIdentifierType();
            FIterationCount = 0;
            FKeyLength = 0;
            FAlgorithm = "http://www.w3.org/2009/xmlenc11#pbkdf2";
        }

        public override void Destroy()
        {
            object tmpSalt = FSalt;
            SBUtils.__Global.FreeAndNil(ref tmpSalt);
            FSalt = (TElXMLPBKDF2Salt)tmpSalt;
            object tmpFPRFAlgorithm = FPRFAlgorithm;
            SBUtils.__Global.FreeAndNil(ref tmpFPRFAlgorithm);
            FPRFAlgorithm = (TElXMLPRFAlgorithmIdentifierType)tmpFPRFAlgorithm;
            base.Destroy();
        }

        /// <summary>
        /// Each child of PBKDF2-params is looked up by name in the xmlenc11 namespace, and all four
        /// of IterationCount, KeyLength, Salt and PRF are required.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            if (!SBStrUtils.__Global.StringEquals(FAlgorithm, "http://www.w3.org/2009/xmlenc11#pbkdf2"))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            TElXMLDOMElement PBKDF2Element; 

            PBKDF2Element = SBXMLUtils.__Global.FindElementByName(Element, "PBKDF2-params", "http://www.w3.org/2009/xmlenc11#");
            if (PBKDF2Element == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            TElXMLDOMElement CurrentElement; 

            CurrentElement = SBXMLUtils.__Global.FindElementByName(PBKDF2Element, "IterationCount", "http://www.w3.org/2009/xmlenc11#");
            if (CurrentElement == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // IterationCount and KeyLength are parsed through StrToInt and stored as uint. The
            // check below rejects either value when it is zero, before Salt and PRF are read.
            FIterationCount = (uint)(SBStrUtils.__Global.StrToInt(CurrentElement.TextContent));
            CurrentElement = SBXMLUtils.__Global.FindElementByName(PBKDF2Element, "KeyLength", "http://www.w3.org/2009/xmlenc11#");
            if (CurrentElement == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FKeyLength = (uint)(SBStrUtils.__Global.StrToInt(CurrentElement.TextContent));
            if ((FIterationCount <= 0) || (FKeyLength <= 0))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            CurrentElement = SBXMLUtils.__Global.FindElementByName(PBKDF2Element, "Salt", "http://www.w3.org/2009/xmlenc11#");
            if (CurrentElement == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            // Salt and PRF parsing is handed to the owned objects, which run their own
            // element-name and namespace checks.
            FSalt.LoadFromXML(CurrentElement);
            CurrentElement = SBXMLUtils.__Global.FindElementByName(PBKDF2Element, "PRF", "http://www.w3.org/2009/xmlenc11#");
            if (CurrentElement == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPRFAlgorithm.LoadFromXML(CurrentElement);
        }

        /// <summary>
        /// Refuses to write while IterationCount or KeyLength is zero, which is the state right
        /// after construction, so both must be set first. The salt must also hold bytes, or its
        /// SaveToXML throws.
        /// </summary>
        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if ((FIterationCount <= 0) || (FKeyLength <= 0))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            TElXMLDOMElement Result, ResultElement, TempElement; 


            Result = base.SaveToXML(Document, Formatter);
            // The children are written inside PBKDF2-params in the order Salt, IterationCount,
            // KeyLength, PRF, and PBKDF2-params is appended to the element the base class returns.
            ResultElement = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "PBKDF2-params");
            Result.AppendChild(ResultElement);
            TempElement = FSalt.SaveToXML(Document, Formatter);
            ResultElement.AppendChild(TempElement);
            TempElement = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "IterationCount");
            TempElement.TextContent = SBStrUtils.__Global.IntToStr((long)(FIterationCount));
            ResultElement.AppendChild(TempElement);
            TempElement = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "KeyLength");
            TempElement.TextContent = SBStrUtils.__Global.IntToStr((long)(FKeyLength));
            ResultElement.AppendChild(TempElement);
            TempElement = FPRFAlgorithm.SaveToXML(Document, Formatter);
            ResultElement.AppendChild(TempElement);
            return Result;
        }

        /// <summary>
        /// Maps the PRF URI to a PKCS#5 pseudo-random function, then derives with the stored salt
        /// and iteration count. An unlisted URI throws 725763 before any derivation. The requested
        /// size is KeyLength multiplied by 8, so a KeyLength of 32 requests 256. The KeyDataLen
        /// argument is not used.
        /// </summary>
        public override byte[] Derive(byte[] SharedSecret, int KeyDataLen)
        {
            TElPKCS5PBE PBE; 
            byte[] Result = default;

            PBE = new TElPKCS5PBE(28677, 28932, true);
            try
            {
                string Algorithm = FPRFAlgorithm.Algorithm;
                if (SBStrUtils.__Global.StringEquals(Algorithm, "http://www.w3.org/2000/09/xmldsig#hmac-sha1"))
                {
                    PBE.PseudoRandomFunction = 29441;
                }
                else if (SBStrUtils.__Global.StringEquals(Algorithm, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256"))
                {
                    PBE.PseudoRandomFunction = 29443;
                }
                else if (SBStrUtils.__Global.StringEquals(Algorithm, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha384"))
                {
                    PBE.PseudoRandomFunction = 29444;
                }
                else if (SBStrUtils.__Global.StringEquals(Algorithm, "http://www.w3.org/2001/04/xmldsig-more#hmac-sha512"))
                {
                    PBE.PseudoRandomFunction = 29445;
                }
                else
                {
                    throw new EElXMLError(725763, "Hash algorithm not supported");
                }

                PBE.Salt = FSalt.Specified;
                PBE.IterationCount = (int)(FIterationCount);
                Result = PBE.DeriveKey(SharedSecret, (int)(FKeyLength * 8));
                return Result;
            }
            finally
            {
                // Runs both on the normal return and when the unsupported-algorithm exception is
                // thrown, so the PBE object is freed before the call ends either way.
                object tmpPBE = PBE;
                SBUtils.__Global.FreeAndNil(ref tmpPBE);
                PBE = (TElPKCS5PBE)tmpPBE;
            }
        }

        public TElXMLPBKDF2Salt Salt { get => FSalt; set => FSalt = value; }

        public uint IterationCount { get => FIterationCount; set => FIterationCount = value; }

        public uint KeyLength { get => FKeyLength; set => FKeyLength = value; }

        public TElXMLPRFAlgorithmIdentifierType PRFAlgorithm { get => FPRFAlgorithm; set => FPRFAlgorithm = value; }
    }


    /// <summary>
    /// Only the Specified form of the salt is read or written, and a Salt element without a
    /// Specified child is rejected.
    /// </summary>
    public class TElXMLPBKDF2Salt : TElXMLCustomElement
    {
        protected byte[] FSpecified;
        public TElXMLPBKDF2Salt() : base()
        {
            FSpecified = SBUtils.__Global.EmptyArray();
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSpecified);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // The element is accepted when its local name is Salt and either its namespace is the
            // xmlenc11 one or its prefix is xenc11. A Salt with a different namespace and a
            // different prefix fails.
            if ((Element.LocalName != "Salt") || (Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#" && Element.Prefix != "xenc11"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "Salt");
            }
            TElXMLDOMElement SpecifiedElement; 

            SpecifiedElement = SBXMLUtils.__Global.FindElementByName(Element, "Specified", "http://www.w3.org/2009/xmlenc11#");
            if (SpecifiedElement != null)
            {
                string b64 = SpecifiedElement.TextContent;
                // The Specified text is Base64-decoded into FSpecified, replacing any earlier
                // value.
                FSpecified = SBEncoding.__Global.Base64DecodeArray(b64);
            }
            else
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if (Document == null)
            {
                throw new EElXMLError(725002, "No XML document available.");
            }
            TElXMLDOMElement Salt, SpecifiedElement; 


            Salt = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "Salt");
            // A null or empty salt cannot be saved. The salt starts empty on construction, so a
            // new object throws here until Specified is assigned.
            if (FSpecified != null && FSpecified.Length > 0)
            {
                SpecifiedElement = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "Specified");
                SpecifiedElement.TextContent = SBEncoding.__Global.Base64EncodeArray(FSpecified, false);
                Salt.AppendChild(SpecifiedElement);
            }
            else
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            return Salt;
        }

        public byte[] Specified { get => FSpecified; set => FSpecified = value; }
    }


    /// <summary>
    /// Holds only the PRF Algorithm URI. The default is the HMAC-SHA256 URI, so an object that was
    /// never loaded still names a PRF that the PBKDF2 Derive accepts.
    /// </summary>
    public class TElXMLPRFAlgorithmIdentifierType : TElXMLCustomElement
    {
        protected string FAlgorithm;
        public TElXMLPRFAlgorithmIdentifierType() : base()
        {
            FAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#hmac-sha256";
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FAlgorithm);
            base.Destroy();
        }

        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            if (Element == null)
            {
                throw new EElXMLError(725003, "No XML element available.");
            }
            // Uses the same test as the salt element: the local name must match, and either the
            // namespace or the prefix must match.
            if ((Element.LocalName != "PRF") || (Element.NamespaceURI != "http://www.w3.org/2009/xmlenc11#" && Element.Prefix != "xenc11"))
            {
                throw new EElXMLError(725009, "Invalid XML element: expected {0}:{1} element", "xenc11", "PRF");
            }
            // The Algorithm attribute replaces the default without being checked here, so an
            // unsupported URI only fails later, in the PBKDF2 Derive.
            FAlgorithm = Element["Algorithm"];
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            if (Document == null)
            {
                throw new EElXMLError(725002, "No XML document available.");
            }

            TElXMLDOMElement PRF = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "PRF");
            PRF.SetAttribute("Algorithm", FAlgorithm);
            return PRF;
        }

        public string Algorithm { get => FAlgorithm; set => FAlgorithm = value; }
    }


    /// <summary>
    /// Stores the other-info parts as raw bytes and the digest as a URI. AlgorithmID, PartyUInfo
    /// and PartyVInfo are required on load, and the two Supp fields are optional.
    /// </summary>
    public class TElXMLKeyInfoConcatKDFDerivationMethod : TElXMLKeyInfoKeyDerivationMethod
    {
        protected byte[] FAlgorithmID;
        protected byte[] FPartyUInfo;
        protected byte[] FPartyVInfo;
        protected byte[] FSuppPubInfo;
        protected byte[] FSuppPrivInfo;
        protected string FDigestMethod;
        public TElXMLKeyInfoConcatKDFDerivationMethod() : base()
        {
            FAlgorithmID = SBUtils.__Global.EmptyArray();
            FPartyUInfo = SBUtils.__Global.EmptyArray();
            FPartyVInfo = SBUtils.__Global.EmptyArray();
            FSuppPubInfo = SBUtils.__Global.EmptyArray();
            FSuppPrivInfo = SBUtils.__Global.EmptyArray();
            FDigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
            FAlgorithm = "http://www.w3.org/2009/xmlenc11#ConcatKDF";
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FAlgorithmID);
            SBUtils.__Global.ReleaseArray(ref FPartyUInfo);
            SBUtils.__Global.ReleaseArray(ref FPartyVInfo);
            SBUtils.__Global.ReleaseArray(ref FSuppPubInfo);
            SBUtils.__Global.ReleaseArray(ref FSuppPrivInfo);
            SBUtils.__Global.ReleaseString(ref FDigestMethod);
            base.Destroy();
        }

        /// <summary>
        /// All five other-info values are read as hex attributes of ConcatKDFParams. The optional
        /// ones are reset to empty when absent, so loading into a reused object clears values left
        /// by an earlier load.
        /// </summary>
        public override void LoadFromXML(TElXMLDOMElement Element)
        {
            base.LoadFromXML(Element);
            if (!SBStrUtils.__Global.StringEquals(FAlgorithm, "http://www.w3.org/2009/xmlenc11#ConcatKDF"))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            TElXMLDOMElement Settings; 
            string Hex;

            Settings = SBXMLUtils.__Global.FindElementByName(Element, "ConcatKDFParams", "http://www.w3.org/2009/xmlenc11#");
            if (Settings == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            Hex = Settings["AlgorithmID"];
            if (SBStrUtils.__Global.StringIsEmpty(Hex))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FAlgorithmID = __Global.HexToArray(Hex);
            Hex = Settings["PartyUInfo"];
            if (SBStrUtils.__Global.StringIsEmpty(Hex))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPartyUInfo = __Global.HexToArray(Hex);
            Hex = Settings["PartyVInfo"];
            if (SBStrUtils.__Global.StringIsEmpty(Hex))
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FPartyVInfo = __Global.HexToArray(Hex);
            Hex = Settings["SuppPubInfo"];
            if (!SBStrUtils.__Global.StringIsEmpty(Hex))
            {
                FSuppPubInfo = __Global.HexToArray(Hex);
            }
            else
            {
                FSuppPubInfo = SBUtils.__Global.EmptyArray();
            }

            Hex = Settings["SuppPrivInfo"];
            if (!SBStrUtils.__Global.StringIsEmpty(Hex))
            {
                FSuppPrivInfo = __Global.HexToArray(Hex);
            }
            else
            {
                FSuppPrivInfo = SBUtils.__Global.EmptyArray();
            }
            // DigestMethod is looked up beneath ConcatKDFParams in the XML-DSig namespace.
            // Settings is reused to hold it once the attributes have been read.
            Settings = SBXMLUtils.__Global.FindElementByName(Settings, "DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
            if (Settings == null)
            {
                throw new EElXMLError(725009, "Invalid XML element.");
            }
            FDigestMethod = Settings["Algorithm"];
        }

        public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
        {
            TElXMLDOMElement Result, Settings, DigestMethod; 


            Result = base.SaveToXML(Document, Formatter);
            Settings = Document.CreateElementNS("http://www.w3.org/2009/xmlenc11#", "ConcatKDFParams");
            Result.AppendChild(Settings);
            Settings.SetAttribute("AlgorithmID", __Global.ArrayToHex(FAlgorithmID));
            Settings.SetAttribute("PartyUInfo", __Global.ArrayToHex(FPartyUInfo));
            Settings.SetAttribute("PartyVInfo", __Global.ArrayToHex(FPartyVInfo));
            // Empty Supp fields are left out instead of being written as empty attributes, which
            // matches the loader treating a missing attribute as empty.
            if (FSuppPubInfo != null && FSuppPubInfo.Length > 0)
            {
                Settings.SetAttribute("SuppPubInfo", __Global.ArrayToHex(FSuppPubInfo));
            }

            if (FSuppPrivInfo != null && FSuppPrivInfo.Length > 0)
            {
                Settings.SetAttribute("SuppPrivInfo", __Global.ArrayToHex(FSuppPrivInfo));
            }
            DigestMethod = Document.CreateElementNS("http://www.w3.org/2000/09/xmldsig#", "DigestMethod");
            Settings.AppendChild(DigestMethod);
            DigestMethod.SetAttribute("Algorithm", FDigestMethod);
            return Result;
        }

        /// <summary>
        /// Counter-mode hash KDF: round n hashes the 32-bit big-endian value of n, then the shared
        /// secret, then OtherInfo. The round outputs are concatenated and cut to KeyDataLen/8
        /// bytes, so KeyDataLen is a number of bits. For example, KeyDataLen 256 with the sha1 URI
        /// (HashLength 160) gives ceil(256/160) = 2 rounds, which produce 40 bytes, trimmed to 32.
        /// </summary>
        public override byte[] Derive(byte[] SharedSecret, int KeyDataLen)
        {
            TElHashFunction Hasher; 
            int HashAlgorithm, HashLength;
            uint Iterations, Iteration;
            byte[] OtherInfo, IterationBuf, IterationHash;

            byte[] Result = default;

            SBUtils.__Global.SetLength(ref Result, 0);
            // The digest URI is compared exactly, and an unlisted one throws 725763 before any
            // hashing. HashLength is the digest size in bits, the same unit as KeyDataLen.
            if (FDigestMethod == "http://www.w3.org/2000/09/xmldsig#sha1")
            {
                HashAlgorithm = 28929;
                HashLength = 160;
            }
            else if (FDigestMethod == "http://www.w3.org/2001/04/xmlenc#sha256")
            {
                HashAlgorithm = 28932;
                HashLength = 256;
            }
            else if (FDigestMethod == "http://www.w3.org/2001/04/xmldsig-more#sha384")
            {
                HashAlgorithm = 28933;
                HashLength = 384;
            }
            else if (FDigestMethod == "http://www.w3.org/2001/04/xmlenc#sha512")
            {
                HashAlgorithm = 28934;
                HashLength = 512;
            }
            else
            {
                throw new EElXMLError(725763, "Hash algorithm not supported");
            }
            // The round count is rounded up, so a partial last block still gets a full hash. A
            // KeyDataLen of 0 gives 0 rounds and an empty result.
            double dres = (double)(KeyDataLen) / (double)(HashLength);
            Iterations = (uint)Math.Ceiling(dres);
            // OtherInfo is AlgorithmID, then PartyUInfo, then PartyVInfo, followed by SuppPubInfo
            // and SuppPrivInfo only when they are non-empty. Changing this order changes every
            // derived key.
            OtherInfo = SBUtils.__Global.SBConcatArrays(FAlgorithmID, FPartyUInfo, FPartyVInfo);
            if (FSuppPubInfo != null && FSuppPubInfo.Length > 0)
            {
                OtherInfo = SBUtils.__Global.SBConcatArrays(OtherInfo, FSuppPubInfo);
            }

            if (FSuppPrivInfo != null && FSuppPrivInfo.Length > 0)
            {
                OtherInfo = SBUtils.__Global.SBConcatArrays(OtherInfo, FSuppPrivInfo);
            }
            Hasher = new TElHashFunction(HashAlgorithm, (TElCustomCryptoProvider)null);
            try
            {
                // The counter starts at 1. A single hasher is reset at the start of each round, so
                // no hash state carries from one round to the next.
                for (Iteration = 1; Iteration <= Iterations; Iteration++)
                {
                    IterationBuf = SBUtils.__Global.GetByteArrayFromDWordBE(Iteration);
                    Hasher.Reset();
                    Hasher.Update(IterationBuf);
                    Hasher.Update(SharedSecret);
                    Hasher.Update(OtherInfo);
                    IterationHash = Hasher.Finish();
                    Result = SBUtils.__Global.SBConcatArrays(Result, IterationHash);
                    // Each round's buffers are released once their hash has been appended to
                    // Result.
                    SBUtils.__Global.ReleaseArrays(ref IterationBuf, ref IterationHash);
                }

            }
            finally
            {
                object tmpHasher = Hasher;
                SBUtils.__Global.FreeAndNil(ref tmpHasher);
                Hasher = (TElHashFunction)tmpHasher;
            }
            // Truncation keeps the first KeyDataLen/8 bytes. Integer division drops any remainder,
            // so a KeyDataLen of 260 keeps 32 bytes.
            int len = (KeyDataLen / 8);
            if (Result != null && Result.Length > len)
            {
                Result = SBStrUtils.__Global.SBCopy(Result, 0, (int)(len));
            }

            return Result;
        }


        public byte[] AlgorithmID { get => FAlgorithmID; set => FAlgorithmID = value; }

        public byte[] PartyUInfo { get => FPartyUInfo; set => FPartyUInfo = value; }

        public byte[] PartyVInfo { get => FPartyVInfo; set => FPartyVInfo = value; }

        public byte[] SuppPubInfo { get => FSuppPubInfo; set => FSuppPubInfo = value; }

        public byte[] SuppPrivInfo { get => FSuppPrivInfo; set => FSuppPrivInfo = value; }

        public string DigestMethod { get => FDigestMethod; set => FDigestMethod = value; }
    }

    /// <summary>
    /// Each of these internal static classes holds a single static short Value field and no other
    /// members.
    /// </summary>
    internal static class TElXMLSignatureType
    {
        public static short Value;

    }

    internal static class TElXMLSignatureTypes
    {
        public static short Value;

    }

    internal static class TElXMLSignatureCompliance
    {
        public static short Value;

    }

    internal static class TElXMLSigMethodType
    {
        public static short Value;
    }

    internal static class TElXMLDigestMethod
    {
        public static short Value;
    }

    internal static class TElXMLSignatureMethod
    {
        public static short Value;
    }

    internal static class TElXMLMACMethod
    {
        public static short Value;
    }

    internal static class TElXMLKeyInfoX509DataParam
    {
        public static short Value;
    }

    internal static class TElXMLKeyInfoX509DataParams
    {
        public static short Value;
    }

    internal static class TElXMLKeyInfoPGPDataParam
    {
        public static short Value;
    }

    internal static class TElXMLEncryptedDataType
    {
        public static short Value;
    }

    internal static class TElXMLEncryptionMethod
    {
        public static short Value;
    }

    internal static class TElXMLKeyEncryptionType
    {
        public static short Value;

    }

    internal static class TElXMLKeyTransportMethod
    {
        public static short Value;
    }

    internal static class TElXMLKeyWrapMethod
    {
        public static short Value;
    }

    internal static class TSBXMLECKeyValueFormat
    {
        public static short Value;

    }

    internal static class TSBXMLECPrimeNumberType
    {
        public static short Value;

    }
}
