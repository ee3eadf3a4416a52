/*
 * Defines the Johab Korean charset as a mix of three components: TPlJohabNonHangul, TPlJohabHangul
 * and ISO-8859-1. TPlJohabNonHangul rewrites TPlKS_X_1001 code pairs into Johab byte pairs.
 * TPlJohabHangul overrides CanConvert to accept Unicode Hangul ranges. TPlJohab lists the three
 * components for its mixed base class with shift 0 and registers its MetaClass singleton from its
 * static constructor; the two component classes have no static constructor.
 */
using System;
using System.Runtime.CompilerServices;
using SBCharset;
using SBConstants;
using SBChSConvBase;
using SBRegEx;
namespace SBChSCJK
{
    public class TPlJohabHangul : TPlCharset
    {
        /// <summary>
        /// Accepts precomposed Hangul syllables 44032..55203 (U+AC00..U+D7A3) and three conjoining
        /// jamo ranges: leading consonants 4352..4370 (U+1100..U+1112), vowels 4448..4469
        /// (U+1160..U+1175) and trailing consonants 4520..4546 (U+11A8..U+11C2). Every other value
        /// returns false.
        /// </summary>
        public override bool CanConvert(uint Char)
        {
            bool a = (((Char >= 44032u && Char <= 55203u)|| (Char >= 4352u && Char <= 4370u))|| (Char >= 4448u && Char <= 4469u))|| (Char >= 4520u && Char <= 4546u);
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlJohabHangul";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlJohabHangul.MetaClass.Instance;
        }

        public class MetaClass : TPlCharset.MetaClass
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
                return typeof(TPlJohabHangul);
            }

            public override object @new()
            {
                return new TPlJohabHangul();
            }
        }

    }

    public class TPlJohabNonHangul : TPlConvertingCharset
    {
        /// <summary>
        /// Rewrites the pair in place, or sets C1 to -1 when C2 lies outside 33..126 or C1 falls in
        /// none of the handled rows. Rows 73 and 126 both go to lead byte 216, the first with the
        /// low trail mapping and the second with the high one.
        /// </summary>
        protected internal override void ConvertFrom(ref int C1, ref int C2)
        {
            TPlJohabNonHangul self = this;
            if (C2 < 33 || C2 > 126)
            {
                C1 = -1;
            }
            else
                if (C1 == 73)
                {
                    self.MapFrom(ref C2, false);
                    C1 = 216;
                }
                else
                    if (C1 == 126)
                    {
                        self.MapFrom(ref C2, true);
                        C1 = 216;
                    }
                    else
                        if (C1 >= 33 && C1 <= 44)
                        {
                            self.MapFrom(ref C2, (C1 % 2 == 0));
                            C1 = (C1 - 33 >> 1) + 217;
                        }
                        else
                            if (C1 >= 74 && C1 <= 125)
                            {
                                self.MapFrom(ref C2, (C1 % 2 > 0));
                                C1 = (C1 - 74 >> 1) + 224;
                            }
                            else
                            {
                                C1 = -1;
                            }
        }

        protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
        {
            TPlCharset.MetaClass a = csKS_X_1001.TPlKS_X_1001.MetaClass.Instance;
            return a;
        }

        /// <summary>
        /// Trail mapping: high rows send 33..126 to 161..254. Low rows send 33..110 to 49..126 and
        /// 111..126 to 145..160, so low trail bytes skip 127..144.
        /// </summary>
        protected internal void MapFrom(ref int C2, bool HighC2)
        {
            if (HighC2)
            {
                C2 = C2 - 32 + 160;
            }
            else
                if (C2 > 110)
                {
                    C2 = C2 - 110 + 144;
                }
                else
                {
                    C2 = C2 - 32 + 48;
                }
        }

        /// <summary>
        /// Reverses MapFrom's trail mapping. C2 up to 144 goes back by subtracting 16, 145..160
        /// goes back to 111..126, and values above 160 go back to 33..126 while C1 is replaced by
        /// HighC1. C1 is then raised by 32 in every case, so for C2 161 it ends as HighC1 + 32 and
        /// C2 as 33.
        /// </summary>
        protected internal void MapTo(ref int C1, ref int C2, int HighC1)
        {
            if (C2 <= 160)
            {
                if (C2 <= 144)
                {
                    C2 = C2 - 48 + 32;
                }
                else
                {
                    C2 = C2 - 144 + 110;
                }
            }
            else
            {
                C1 = HighC1;
                C2 = C2 - 160 + 32;
            }

            C1 = C1 + 32;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlJohabNonHangul";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlJohabNonHangul.MetaClass.Instance;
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
                return typeof(TPlJohabNonHangul);
            }

            public override object @new()
            {
                return new TPlJohabNonHangul();
            }
        }

    }

    public class TPlJohab : TPlMixedCharset
    {
        static TPlJohab()
        {
            SBChSConvBase.__Global.RegisterCharset(TPlJohab.MetaClass.Instance);
        }
        protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
        {
            TPlCharset.MetaClass[] a = new TPlCharset.MetaClass[]{
                TPlJohabNonHangul.MetaClass.Instance, TPlJohabHangul.MetaClass.Instance, TPlISO_8859_1.MetaClass.Instance
            };
            TPlCharset.MetaClass b = a[Index];
            return b;
        }

        protected internal override int GetCharsetsCount()
        {
            int a = 3;
            return a;
        }

        /// <summary>
        /// Returns 0 for every Index, so none of the three components is shifted.
        /// </summary>
        protected internal override int GetCharsetShift(int Index)
        {
            int a = 0;
            return a;
        }

        protected internal override string GetAliases()
        {
            string a = "Johab,cp1361,1361";
            return a;
        }

        public override string GetCategory()
        {
            string a = SBChSConvConsts.__Global.SKoreanCategory;
            return a;
        }

        public override string GetDescription()
        {
            string a = "Korean (Johab)";
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlJohab";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlJohab.MetaClass.Instance;
        }

        public class MetaClass : TPlMixedCharset.MetaClass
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
                return typeof(TPlJohab);
            }

            public override object @new()
            {
                return new TPlJohab();
            }
        }

    }
}
