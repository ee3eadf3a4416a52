/*
 * Mirrors a PKCS#11 attribute record (type, value pointer, value length) as a TElDynStruct. Its
 * byte layout follows the alignment, pointer size and long-int size passed to the constructor. The
 * write and read methods use one fixed field order, and that order must match the native
 * structure, or the length would be read as the pointer.
 */
using SBDynStruct;
using SBUtils;
namespace SBPKCS11Common
{
    public class TPKCS11Attribute : TElDynStruct
    {
        /// <summary>
        /// The leading underscore is needed because "type" cannot name a field here; this field
        /// holds the attribute's type code.
        /// </summary>
        public uint _type;
        public System.IntPtr pValue;
        public uint ulValueLen;
        protected internal override void DoSerialize()
        {
            {
                var withBlock = this;
                withBlock.WriteLongInt(_type);
                withBlock.WritePtr(pValue);
                withBlock.WriteLongInt(ulValueLen);
            }
        }

        protected internal override void DoDeserialize()
        {
            {
                var withBlock = this;
                _type = (uint)(withBlock.ReadLongInt());
                // The current pValue is passed into ReadPtr, and the value read back replaces it.
                pValue = withBlock.ReadPtr(pValue);
                ulValueLen = (uint)(withBlock.ReadLongInt());
            }
        }

        public TPKCS11Attribute(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            // A new attribute starts with no value pointer, which is set to NullPtr instead of
            // leaving the default IntPtr.
            pValue = SBDynStruct.__Global.NullPtr();
            // The widest field is taken as the larger of the long-int and pointer sizes, so
            // long-int 8 with pointer 4 gives 8.
            FMaxFieldLength = (int)((int)SBUtils.__Global.Max(LongIntSize, PointerSize));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
