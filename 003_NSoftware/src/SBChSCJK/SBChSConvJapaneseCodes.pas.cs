/*
 * Converts TPlJIS_0208 code pairs into Shift_JIS byte pairs: the class names TPlJIS_0208 as its
 * base charset and rewrites each pair in place through ConvertFrom.
 */
using System;
using System.Runtime.CompilerServices;
using SBCharset;
using SBConstants;
using SBChSConvBase;
using SBRegEx;
namespace SBChSCJK
{
    public class TPlShiftJISCode : TPlConvertingCharset
    {
        protected internal override void ConvertFrom(ref int C1, ref int C2)
        {
            // Two JIS rows share one lead byte, and the row's low bit picks the lower or upper 94
            // trail positions. Example: C1 48 and C2 33 give v1 15 and v2 94, then v1 7, so C1
            // becomes 136 and C2 becomes 159.
            int v1 = C1 - 33;
            int v2 = (v1 & 1) * 94 + (C2 - 33);
            v1 >>= 1;
            
            // Lead bytes jump from 159 to 224, leaving 160..223 unused.
            if (v1 < 31)
            {
                C1 = v1 + 129;
            }
            else
            {
                C1 = v1 + 193;
            }

            // Trail values above 62 add 65 instead of 64, so byte 127 is never produced.
            if (v2 < 63)
            {
                C2 = v2 + 64;
            }
            else
            {
                C2 = v2 + 65;
            }
        }

        protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
        {
            TPlCharset.MetaClass a = csJIS_0208.TPlJIS_0208.MetaClass.Instance;
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlShiftJISCode";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlShiftJISCode.MetaClass.Instance;
        }

        public class MetaClass : TPlConvertingCharset.MetaClass
        {
            public new static readonly MetaClass Instance;
            protected MetaClass()
            {
            }

            static MetaClass()
            {
                MetaClass.Instance = new MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TPlShiftJISCode);
            }

            public override object @new()
            {
                return new TPlShiftJISCode();
            }
        }

    }
}
