/*
 * Mirrors the PKCS#11 CK_MECHANISM layout (mechanism type, parameter pointer, parameter length) on
 * top of TElDynStruct. The base class lays out the fields from the alignment, pointer size and
 * long-int size given at construction. DoSerialize and DoDeserialize must visit the fields in the
 * same order as the C structure.
 */
using SBDynStruct;
using SBUtils;
namespace SBPKCS11Common
{
    public class SB_CK_MECHANISM : TElDynStruct
    {
        public uint mechanism;
        public System.IntPtr pParameter;
        public uint ulParameterLen;
        protected internal override void DoSerialize()
        {
            var l = this;
            l.WriteLongInt(mechanism);
            l.WritePtr(pParameter);
            l.WriteLongInt(ulParameterLen);
        }

        protected internal override void DoDeserialize()
        {
            var l = this;
            mechanism = (uint)(l.ReadLongInt());
            // The current pointer is passed into ReadPtr, and its result replaces pParameter.
            pParameter = l.ReadPtr(pParameter);
            ulParameterLen = (uint)(l.ReadLongInt());
        }

        public SB_CK_MECHANISM(int Alignment, int PointerSize, int LongIntSize, bool AnsiCPaddingMode) : base(Alignment, PointerSize, LongIntSize, AnsiCPaddingMode)
        {
            pParameter = SBDynStruct.__Global.NullPtr();
            // The widest field is taken as the larger of the two sizes; for example, long-int 4
            // and pointer 8 give 8.
            FMaxFieldLength = (int)((int)SBUtils.__Global.Max(LongIntSize, PointerSize));
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
