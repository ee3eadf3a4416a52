/*
 * Defines three Korean charsets, CP949, EUC-KR and ISO-2022-KR, each built from component charsets
 * that its base class (mixed, EUC or ISO 2022) looks up by index. Each class answers the base
 * class's queries with small fixed tables. These are a component count, GetCharsetClass, and
 * either a per-index shift or, for ISO-2022-KR, designation and shift byte strings. A static
 * constructor hands the class's MetaClass singleton to the shared RegisterCharset. The nested
 * MetaClass reports the actual type and creates new instances through @new.
 */
using System;
using System.Runtime.CompilerServices;
using SBCharset;
using SBConstants;
using SBChSConvBase;
using SBRegEx;
namespace SBChSCJK
{
    public class TPlCP949 : TPlMixedCharset
    {
        /// <summary>
        /// Runs once, before the first instance of TPlCP949 is made or one of its static members is
        /// used. MetaClass is a separate nested type, so reading TPlCP949.MetaClass.Instance alone
        /// does not trigger this registration.
        /// </summary>
        static TPlCP949()
        {
            SBChSConvBase.__Global.RegisterCharset(TPlCP949.MetaClass.Instance);
        }
        protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
        {
            // Index 0 is KS X 1001, 1 is UHC and 2 is ISO-8859-1, and this order must match
            // GetCharsetShift. Index must lie in 0..2, matching the count GetCharsetsCount
            // returns, or the array access throws IndexOutOfRangeException.
            TPlCharset.MetaClass[] a = new TPlCharset.MetaClass[]{
                csKS_X_1001.TPlKS_X_1001.MetaClass.Instance, csUHC.TPlUHC.MetaClass.Instance, TPlISO_8859_1.MetaClass.Instance
            };
            TPlCharset.MetaClass b = a[Index];
            return b;
        }

        protected internal override int GetCharsetsCount()
        {
            int a = 3;
            return a;
        }

        protected internal override int GetCharsetShift(int Index)
        {
            // Shift for the component at the same index: 128 for KS X 1001 and 0 for UHC and
            // ISO-8859-1.
            int[] a = new int[]{
                128, 0, 0
            };
            int b = a[Index];
            return b;
        }

        protected internal override string GetAliases()
        {
            // All aliases live in one comma-separated string.
            string a = "ks_c_5601-1987,csKSC56011987,iso-ir-149,korean,ks_c_5601,ks_c_5601_1987,ks_c_5601-1989,KSC_5601,KSC5601,cp949,949";
            return a;
        }

        public override string GetCategory()
        {
            string a = SBChSConvConsts.__Global.SKoreanCategory;
            return a;
        }

        public override string GetDescription()
        {
            string a = "Korean (CP949)";
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlCP949";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlCP949.MetaClass.Instance;
        }

        public class MetaClass : TPlMixedCharset.MetaClass
        {
            /// <summary>
            /// Singleton created by the static constructor; new hides the base class's Instance, so
            /// TPlCP949.MetaClass.Instance yields this subclass.
            /// </summary>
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
                return typeof(TPlCP949);
            }

            /// <summary>
            /// Returns a fresh TPlCP949 on each call, unlike Instance, which is shared.
            /// </summary>
            public override object @new()
            {
                return new TPlCP949();
            }
        }

    }

    public class TPlEUC_KR : TPlCustomEUCCharset
    {
        static TPlEUC_KR()
        {
            SBChSConvBase.__Global.RegisterCharset(TPlEUC_KR.MetaClass.Instance);
        }
        protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
        {
            // EUC-KR pairs ASCII at index 0 with shift 0 and KS X 1001 at index 1 with shift 128,
            // the same shift CP949 gives that component.
            TPlCharset.MetaClass[] a = new TPlCharset.MetaClass[]{
                TPlASCII.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance
            };
            TPlCharset.MetaClass b = a[Index];
            return b;
        }

        protected internal override int GetCharsetsCount()
        {
            int a = 2;
            return a;
        }

        protected internal override int GetCharsetShift(int Index)
        {
            int[] a = new int[]{
                0, 128
            };
            int b = a[Index];
            return b;
        }

        protected internal override string GetAliases()
        {
            string a = "euc-kr,euc_kr,euckr,csEUCKR,51949";
            return a;
        }

        public override string GetCategory()
        {
            string a = SBChSConvConsts.__Global.SKoreanCategory;
            return a;
        }

        public override string GetDescription()
        {
            string a = "Korean (EUC)";
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlEUC_KR";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlEUC_KR.MetaClass.Instance;
        }

        public class MetaClass : TPlCustomEUCCharset.MetaClass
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
                return typeof(TPlEUC_KR);
            }

            public override object @new()
            {
                return new TPlEUC_KR();
            }
        }

    }

    public class TPlISO_2022_KR : TPlCustomISO_2022Charset
    {
        static TPlISO_2022_KR()
        {
            SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_KR.MetaClass.Instance);
        }
        protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
        {
            // Index 0 is ISO-8859-1 and index 1 is KS X 1001; the same index selects the
            // designation string and, through GetCharsetGroup, the group.
            TPlCharset.MetaClass[] a = new TPlCharset.MetaClass[]{
                TPlISO_8859_1.MetaClass.Instance, csKS_X_1001.TPlKS_X_1001.MetaClass.Instance
            };
            TPlCharset.MetaClass b = a[Index];
            return b;
        }

        protected internal override int GetCharsetsCount()
        {
            int a = 2;
            return a;
        }

        protected internal override byte[] GetCharsetDesignationString(int Index)
        {
            // ISO-8859-1 gets an empty designation, while KS X 1001 gets the escape byte followed
            // by '$)C', the ISO 2022 sequence that designates KS X 1001 into G1.
            TByteArrayConst[] a = new TByteArrayConst[]{
                (TByteArrayConst)"", (TByteArrayConst)"\u001B$)C"
            };
            byte[] b = (byte[])a[Index];
            return b;
        }

        /// <summary>
        /// Identity map: charset 0 belongs to group 0 and charset 1 to group 1, so each of the two
        /// groups holds exactly one charset.
        /// </summary>
        protected internal override int GetCharsetGroup(int Index)
        {
            int a = Index;
            return a;
        }

        protected internal override int GetGroupsCount()
        {
            int a = 2;
            return a;
        }

        protected internal override byte[] GetGroupShiftString(int GroupIndex)
        {
            // Group 0 uses byte 0x0F (Shift In) and group 1 byte 0x0E (Shift Out), the single
            // control bytes that switch between the two groups.
            TByteArrayConst[] a = new TByteArrayConst[]{
                (TByteArrayConst)'\u000F', (TByteArrayConst)'\u000E'
            };
            byte[] b = (byte[])a[GroupIndex];
            return b;
        }

        protected internal override string GetAliases()
        {
            string a = "iso-2022-kr,iso-2022_kr,iso_2022_kr,csISO2022KR,50225";
            return a;
        }

        public override string GetCategory()
        {
            string a = SBChSConvConsts.__Global.SKoreanCategory;
            return a;
        }

        public override string GetDescription()
        {
            string a = "Korean (ISO-2022-KR)";
            return a;
        }

        public override string GetClassNameStr()
        {
            string a = "TPlISO_2022_KR";
            return a;
        }

        public override TPlCharset.MetaClass GetMetaClass()
        {
            return TPlISO_2022_KR.MetaClass.Instance;
        }

        public class MetaClass : TPlCustomISO_2022Charset.MetaClass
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
                return typeof(TPlISO_2022_KR);
            }

            public override object @new()
            {
                return new TPlISO_2022_KR();
            }
        }

    }

    /// <summary>
    /// Adds no members of its own; it exposes the inherited __Global under the name Unit.
    /// </summary>
    public class Unit : __Global
    {
    }
}
