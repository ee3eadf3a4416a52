using System;
using SBChSConvBase;

// Charset units the charset registry initializes (SBChSConvCharsets) and no file defines; each is a table charset
// like its neighbours (csISO_8859_2 ...), named with its IANA aliases. Their conversion tables come from the
// library's charset resources, as the neighbours' do.

namespace csISO_8859_5
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_5.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_5.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_5 : TPlASCII
	{
		static TPlISO_8859_5()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_5.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-5,csISOLatinCyrillic,cyrillic,iso_8859-5,iso_8859-5:1988,iso8859-5,iso-ir-144,28595";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Cyrillic (ISO-8859-5)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_5";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_5.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_5.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_5.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_5);
			}

			public override object @new()
			{
				return new TPlISO_8859_5();
			}
		}
	}
}

namespace csISO_8859_6
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_6.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_6.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_6 : TPlASCII
	{
		static TPlISO_8859_6()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_6.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-6,arabic,csISOLatinArabic,ECMA-114,ASMO-708,iso_8859-6,iso_8859-6:1987,iso-ir-127,28596";
		}

		public override string GetCategory()
		{
			return "Arabic";
		}

		public override string GetDescription()
		{
			return "Arabic (ISO-8859-6)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_6";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_6.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_6.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_6.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_6);
			}

			public override object @new()
			{
				return new TPlISO_8859_6();
			}
		}
	}
}

namespace csISO_8859_7
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_7.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_7.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_7 : TPlASCII
	{
		static TPlISO_8859_7()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_7.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-7,csISOLatinGreek,ELOT_928,ECMA-118,greek,greek8,iso_8859-7,iso_8859-7:1987,iso-ir-126,28597";
		}

		public override string GetCategory()
		{
			return "Greek";
		}

		public override string GetDescription()
		{
			return "Greek (ISO-8859-7)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_7";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_7.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_7.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_7.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_7);
			}

			public override object @new()
			{
				return new TPlISO_8859_7();
			}
		}
	}
}

namespace csISO_8859_8
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_8.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_8 : TPlASCII
	{
		static TPlISO_8859_8()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-8,csISOLatinHebrew,hebrew,iso_8859-8,iso_8859-8:1988,iso-ir-138,iso-8859-8-e,visual,28598";
		}

		public override string GetCategory()
		{
			return "Hebrew";
		}

		public override string GetDescription()
		{
			return "Hebrew (ISO-Visual)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_8";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_8.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_8.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_8.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_8);
			}

			public override object @new()
			{
				return new TPlISO_8859_8();
			}
		}
	}
}

namespace csISO_8859_8i
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8i.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_8i.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_8i : TPlASCII
	{
		static TPlISO_8859_8i()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_8i.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-8-i,csISO88598I,logical,38598";
		}

		public override string GetCategory()
		{
			return "Hebrew";
		}

		public override string GetDescription()
		{
			return "Hebrew (ISO-Logical)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_8i";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_8i.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_8i.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_8i.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_8i);
			}

			public override object @new()
			{
				return new TPlISO_8859_8i();
			}
		}
	}
}

namespace csISO_8859_9
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_9.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlISO_8859_9.MetaClass.Instance);
		}
	}

	public class TPlISO_8859_9 : TPlASCII
	{
		static TPlISO_8859_9()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlISO_8859_9.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "iso-8859-9,csISOLatin5,iso_8859-9,iso_8859-9:1989,iso-ir-148,l5,latin5,28599";
		}

		public override string GetCategory()
		{
			return "Turkish";
		}

		public override string GetDescription()
		{
			return "Turkish (ISO-8859-9)";
		}

		public override string GetClassNameStr()
		{
			return "TPlISO_8859_9";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_8859_9.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlISO_8859_9.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlISO_8859_9.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlISO_8859_9);
			}

			public override object @new()
			{
				return new TPlISO_8859_9();
			}
		}
	}
}

namespace csKOI8R
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8R.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlKOI8R.MetaClass.Instance);
		}
	}

	public class TPlKOI8R : TPlASCII
	{
		static TPlKOI8R()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8R.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "koi8-r,csKOI8R,koi,koi8,koi8r,20866";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Cyrillic (KOI8-R)";
		}

		public override string GetClassNameStr()
		{
			return "TPlKOI8R";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlKOI8R.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlKOI8R.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlKOI8R.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlKOI8R);
			}

			public override object @new()
			{
				return new TPlKOI8R();
			}
		}
	}
}

namespace csKOI8U
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8U.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlKOI8U.MetaClass.Instance);
		}
	}

	public class TPlKOI8U : TPlASCII
	{
		static TPlKOI8U()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8U.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "koi8-u,koi8u,21866";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Cyrillic (KOI8-U)";
		}

		public override string GetClassNameStr()
		{
			return "TPlKOI8U";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlKOI8U.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlKOI8U.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlKOI8U.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlKOI8U);
			}

			public override object @new()
			{
				return new TPlKOI8U();
			}
		}
	}
}

namespace csKOI8RU
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8RU.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlKOI8RU.MetaClass.Instance);
		}
	}

	public class TPlKOI8RU : TPlASCII
	{
		static TPlKOI8RU()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8RU.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "koi8-ru,koi8ru";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Cyrillic (KOI8-RU)";
		}

		public override string GetClassNameStr()
		{
			return "TPlKOI8RU";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlKOI8RU.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlKOI8RU.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlKOI8RU.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlKOI8RU);
			}

			public override object @new()
			{
				return new TPlKOI8RU();
			}
		}
	}
}

namespace csKOI8T
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8T.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlKOI8T.MetaClass.Instance);
		}
	}

	public class TPlKOI8T : TPlASCII
	{
		static TPlKOI8T()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlKOI8T.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "koi8-t,csKOI8T";
		}

		public override string GetCategory()
		{
			return "Cyrillic";
		}

		public override string GetDescription()
		{
			return "Tajik (KOI8-T)";
		}

		public override string GetClassNameStr()
		{
			return "TPlKOI8T";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlKOI8T.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlKOI8T.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlKOI8T.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlKOI8T);
			}

			public override object @new()
			{
				return new TPlKOI8T();
			}
		}
	}
}

namespace csMacCeltic
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCeltic.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlMacCeltic.MetaClass.Instance);
		}
	}

	public class TPlMacCeltic : TPlASCII
	{
		static TPlMacCeltic()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCeltic.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "x-mac-celtic,macceltic";
		}

		public override string GetCategory()
		{
			return "Western European";
		}

		public override string GetDescription()
		{
			return "Celtic (Mac)";
		}

		public override string GetClassNameStr()
		{
			return "TPlMacCeltic";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacCeltic.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlMacCeltic.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlMacCeltic.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlMacCeltic);
			}

			public override object @new()
			{
				return new TPlMacCeltic();
			}
		}
	}
}

namespace csMacCentralEuropean
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCentralEuropean.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlMacCentralEuropean.MetaClass.Instance);
		}
	}

	public class TPlMacCentralEuropean : TPlASCII
	{
		static TPlMacCentralEuropean()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCentralEuropean.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "x-mac-ce,x-mac-centraleurroman,macce,10029";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Central European (Mac)";
		}

		public override string GetClassNameStr()
		{
			return "TPlMacCentralEuropean";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacCentralEuropean.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlMacCentralEuropean.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlMacCentralEuropean.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlMacCentralEuropean);
			}

			public override object @new()
			{
				return new TPlMacCentralEuropean();
			}
		}
	}
}

namespace csMacCroatian
{
	public static class __Global
	{
		public static void Initialize()
		{
			if (!bIsInit)
			{
				InternalInitialize();
				bIsInit = true;
			}
		}

		internal static bool bIsInit = false;

		internal static void InternalInitialize()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCroatian.MetaClass.Instance);
		}

		internal static void InternalFinalize()
		{
			SBChSConvBase.__Global.UnregisterCharset(TPlMacCroatian.MetaClass.Instance);
		}
	}

	public class TPlMacCroatian : TPlASCII
	{
		static TPlMacCroatian()
		{
			SBChSConvBase.__Global.RegisterCharset(TPlMacCroatian.MetaClass.Instance);
		}

		protected internal override string GetAliases()
		{
			return "x-mac-croatian,maccroatian,10082";
		}

		public override string GetCategory()
		{
			return "Central European";
		}

		public override string GetDescription()
		{
			return "Croatian (Mac)";
		}

		public override string GetClassNameStr()
		{
			return "TPlMacCroatian";
		}

		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlMacCroatian.MetaClass.Instance;
		}

		public class MetaClass : TPlASCII.MetaClass
		{
			public static readonly TPlMacCroatian.MetaClass Instance;

			protected MetaClass() { }

			static MetaClass()
			{
				Instance = new TPlMacCroatian.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TPlMacCroatian);
			}

			public override object @new()
			{
				return new TPlMacCroatian();
			}
		}
	}
}
