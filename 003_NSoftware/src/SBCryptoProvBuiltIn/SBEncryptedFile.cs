/*
 * Holds one protected element of a key container file as a salt and an encrypted blob, read from
 * and written to an ASN.1 SEQUENCE of two OCTET STRINGs. It also defines the exception type raised
 * for container file errors. LoadFromTag and Assign both start with Reset, so a rejected tag
 * leaves empty fields and no data from an earlier load. Destroy also runs Reset before the base
 * teardown. No method here sets FDecrypted to true except Assign, which copies it from its source.
 */
using System;

using SBUtils;
using SBBaseClasses;
using SBASN1Tree;

namespace SBCryptoProvBuiltIn
{
    public class TElBuiltInCryptoKeyContainerFileProtectedData : TSBDisposableBase
    {
        
        
        /// <summary>
        /// Content of the first OCTET STRING; SaveToTag writes it back in the same position.
        /// </summary>
        protected internal byte[] FSalt;
        protected internal byte[] FEncryptedData;
        /// <summary>
        /// Reset sets it to false, and Assign copies it from the source.
        /// </summary>
        protected internal Boolean FDecrypted;
        
        
        public TElBuiltInCryptoKeyContainerFileProtectedData()
        {
            Reset();
        }
        
        public override void Destroy()
        {
            Reset();
            base.Destroy();
        }
        
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            Reset();
            // Accepts only tag 48 (SEQUENCE) with exactly two fields, each an OCTET STRING (tag
            // 4). Anything else, such as a three-field sequence, raises 88125 after Reset has
            // already emptied the fields.
            if (Tag.TagId != 48 || Tag.Count != 2 || !Tag.GetField(0).CheckType(4, false) || !Tag.GetField(1).CheckType(4, false))
                throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            // The content arrays are assigned straight from the tags, not through CloneArray as in
            // Assign.
            FSalt = ((TElASN1SimpleTag)Tag.GetField(0)).Content;
            FEncryptedData = ((TElASN1SimpleTag)Tag.GetField(1)).Content;
        }
        
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            // Clearing first removes any existing children, so the tag ends up holding exactly the
            // salt and then the data.
            Tag.Clear();
            Tag.TagId = 48;
            // AddField returns the index of the new field, which GetField then fetches for the
            // cast to TElASN1SimpleTag.
            TElASN1SimpleTag SaltTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            SaltTag.TagId = 4;
            SaltTag.Content = FSalt;
            TElASN1SimpleTag DataTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            DataTag.TagId = 4;
            DataTag.Content = FEncryptedData;
        }
        
        public void Assign(TElBuiltInCryptoKeyContainerFileProtectedData Source)
        {
            Reset();
            // Uses CloneArray for both arrays, unlike LoadFromTag, which keeps the tags' content
            // references.
            FSalt = SBUtils.__Global.CloneArray(Source.FSalt);
            FEncryptedData = SBUtils.__Global.CloneArray(Source.FEncryptedData);
            FDecrypted = Source.FDecrypted;
        }
        
        /// <summary>
        /// Empties the salt and the data and clears the Decrypted flag. It is called by the
        /// constructor, Destroy, LoadFromTag and Assign.
        /// </summary>
        public void Reset()
        {
            SBUtils.__Global.SetLength(ref FSalt, 0);
            SBUtils.__Global.SetLength(ref FEncryptedData, 0);
            FDecrypted = false;
        }
        
        public bool Decrypted {
			get {
				return FDecrypted;
			}
		}
    }
    
    // Built-in provider exceptions
    
    
    public class EElBuiltInCryptoKeyContainerFileError : SBBaseClasses.EZalreNoError
    {
        /// <summary>
        /// Each constructor passes its arguments unchanged to the matching EZalreNoError
        /// constructor. The code here raises it with code 88125 for a malformed protected-data tag.
        /// </summary>
        public EElBuiltInCryptoKeyContainerFileError(string AMessage) : base(AMessage)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        public EElBuiltInCryptoKeyContainerFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
