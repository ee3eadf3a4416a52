/*
 * Holds the display names and GB-18030 range constants for the CJK charsets, and registers or
 * unregisters the whole set with the shared charset registry. InternalInitialize and
 * InternalFinalize walk the same sixteen MetaClass singletons, so a charset added to one list
 * belongs in the other. Initialize only forces this class's static fields to be set up.
 */
namespace SBChSCJK
{
	
	public class __Global
	{
		/// <summary>
		/// The first three values repeat the strings returned by GetDescription in TPlShiftJIS,
		/// TPlEUC_JP and TPlISO_2022_JP, so any change must be made in both places.
		/// </summary>
		public const string SShiftJIS = "Japanese (Shift-JIS)";
		public const string SEUC_JP = "Japanese (EUC)";
		public const string SISO_2022_JP = "Japanese (ISO-2022-JP)";
		public const string SISO_2022_JP_1 = "Japanese (ISO-2022-JP-1)";
		public const string SISO_2022_JP_2 = "Japanese (ISO-2022-JP-2)";
		public const string SGBK = "Chinese Simplified (GBK/GB2312)";
		public const string SHZ_GB_2312 = "Chinese Simplified (HZ-GB2312)";
		public const string SGB_18030 = "Chinese Simplified (GB-18030)";
		public const string SISO_2022_CN = "Chinese Simplified (ISO-2022-CN)";
		public const string SISO_2022_CN_EXT = "Chinese Simplified (ISO-2022-CN-EXT)";
		public const string SBigFiveHKSCS = "Chinese Traditional (Big5 HKSCS)";
		public const string SCP950 = "Chinese Traditional (Windows-950)";
		public const string SEUC_TW = "Chinese Traditional (EUC-TW)";
		public const string SCP949 = "Korean (CP949)";
		public const string SJohab = "Korean (Johab)";
		public const string SEUC_KR = "Korean (EUC)";
		public const string SISO_2022_KR = "Korean (ISO-2022-KR)";
		/// <summary>
		/// Lowest value of each of the four GB-18030 four-byte positions: the first and third bytes
		/// start at 0x81 (129), and the second and fourth start at 0x30 (48).
		/// </summary>
		internal static readonly int[] GB_18030_Bases = new int[] { 129, 48, 129, 48 };
		/// <summary>
		/// Number of values per position, so byte 1 runs 129..254 and byte 2 runs 48..57. The four
		/// positions together give 126*10*126*10 = 1,587,600 sequences.
		/// </summary>
		internal static readonly int[] GB_18030_Ranges = new int[] { 126, 10, 126, 10 };
		internal static ushort[] GB_18030_Raw_Ranges;
		internal static ushort[] GB_18030_Uni_Ranges;
		public static void Initialize()
		{
			// The runtime runs a type initializer at most once, so repeated calls only make sure
			// the static arrays exist; no charset is registered here.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(__Global).TypeHandle);
		}
		
		internal static void InternalInitialize()
		{
			// Reading MetaClass.Instance runs only the nested class's initializer. A charset's own
			// static constructor, which also registers it, runs later, when that charset type
			// itself is first used.
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlShiftJIS.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlEUC_JP.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_JP.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_JP_1.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_JP_2.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlGBK.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlHZ_GB_2312.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlGB_18030.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_CN.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_CN_EXT.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlBigFiveHKSCS.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlCP950.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlEUC_TW.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlCP949.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlEUC_KR.MetaClass.Instance);
			SBChSConvBase.__Global.RegisterCharset(SBChSCJK.TPlISO_2022_KR.MetaClass.Instance);
		}
		
		internal static void InternalFinalize()
		{
			// Removes each charset that InternalInitialize added, with EUC-JP and Shift-JIS taken
			// in the opposite order.
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlEUC_JP.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlShiftJIS.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_JP.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_JP_1.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_JP_2.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlGBK.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlHZ_GB_2312.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlGB_18030.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_CN.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_CN_EXT.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlBigFiveHKSCS.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlCP950.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlEUC_TW.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlCP949.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlEUC_KR.MetaClass.Instance);
			SBChSConvBase.__Global.UnregisterCharset(SBChSCJK.TPlISO_2022_KR.MetaClass.Instance);
		}
	}
}
