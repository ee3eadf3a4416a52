/*
 * Declares internal static holder classes, each with one public mutable static field named Value,
 * typed as a short, an int, an int array, a timestamp or timestamp list, or a TElXMLAnyTypeList.
 * Each holder has its own field, so they share no state with one another, but each Value is a
 * single process-wide slot with no initialisation or locking here.
 */
namespace SBXMLAdES
{
	internal static class TSBXAdESVersion
	{
		public static short Value;
	}


	internal static class TSBXAdESForm
	{
		public static short Value;
	}


	internal static class TSBXAdESQualifierType
	{
		public static short Value;
	}


	internal static class TSBXAdESEncodingMethod
	{
		public static short Value;
	}


	internal static class TSBXAdESResponderIDType
	{
		public static short Value;
	}


	internal static class TSBXAdESReferenceTimestampType
	{
		public static short Value;
	}


	/// <summary>
	/// Unlike the other scalar holders, which use short, this Value is an int.
	/// </summary>
	internal static class TSBXAdESSigPolicyQualifierType
	{
		public static int Value;
	}


	internal static class TElXMLAdESTimestamp
	{
		public static TElXMLGenericTimestamp Value;
	}


	internal static class TElXMLAdESTimestampList
	{
		public static TElXMLGenericTimestampList Value;
	}


	/// <summary>
	/// Value starts as null until something assigns an array.
	/// </summary>
	internal static class TSBXMLIntegerList
	{
		public static int[] Value;
	}


	internal static class TElXMLSigPolicyQualifierList
	{
		public static TElXMLAnyTypeList Value;
	}


	internal static class TElXMLCommitmentTypeQualifierList
	{
		public static TElXMLAnyTypeList Value;
	}


	internal static class TElXMLOtherCertStatusRefs
	{
		public static TElXMLAnyTypeList Value;
	}


	internal static class TElXMLOtherCertStatusValues
	{
		public static TElXMLAnyTypeList Value;
	}


	internal static class TElXMLUnsignedDataObjectProperties
	{
		public static TElXMLAnyTypeList Value;
	}


}
