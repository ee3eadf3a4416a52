/*
 * Holds a set of attributes as a relative distinguished name inside a key-container file element,
 * loading it from and saving it to an ASN.1 constrained tag. Saving rewrites the tag as a
 * SEQUENCE. The constructor creates the attribute set before Reset, and Destroy frees it after a
 * final Reset.
 */
using SBCryptoProv;
using SBRDN;
using SBASN1Tree;
using SBUtils;
using SBTypes;

namespace SBCryptoProvBuiltIn
{
    public class TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
    {
        protected internal override void LoadElementData(TElASN1ConstrainedTag Tag)
        {
            // Only a constructed tag can carry the attribute list; a primitive tag raises error
            // 88127.
            if (!Tag.IsConstrained)
            {
                throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }

            FAttributes.LoadFromTag(Tag, false);
        }

        protected internal override void SaveElementData(TElASN1ConstrainedTag Tag)
        {
            // Clearing drops existing children, so the saved attributes replace the tag's content
            // instead of adding to it.
            Tag.Clear();
            // 48 is 0x30, the ASN.1 SEQUENCE tag.
            Tag.TagId = 48;
            FAttributes.SaveToTag(Tag);
        }

        protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
        {
            return new TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(FCryptoProvider, FOwner);
        }

        public TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(TElCustomCryptoProvider CryptoProv, 
            TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
        {
            // The set must exist before Reset, which clears it.
            FAttributes = new TElRelativeDistinguishedName();
            Reset();
        }

        public override void Destroy()
        {
            // Reset runs while the attribute set is still allocated, because it calls Clear on it.
            Reset();
            object Attributes = FAttributes;
            SBUtils.__Global.FreeAndNil(ref Attributes);
            FAttributes = (TElRelativeDistinguishedName)Attributes;
            base.Destroy();
        }

        public override void Reset()
        {
            base.Reset();
            FAttributes.Clear();
        }

        public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
        {
            base.Assign(Source);
            FAttributes.Assign(Source.FAttributes);
        }
    }
}
