/*
 * Declares an empty public class and a subclass that adds nothing to it. It also declares a set of
 * internal holder types. Each holder has one public static int field and a private constructor, so
 * it cannot be instantiated and is only reached through its static field.
 */
namespace SBKMIPClient
{
	public class __Global
	{
		public __Global()
		{
		}
	}
	
	
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
	
	internal class TSBKMIPKeyCompressionType
	{
		/// <summary>
		/// Static, so this one value is shared by every user of the type for the whole process. It
		/// starts at zero. Each holder below follows the same pattern.
		/// </summary>
		public static int Value;
		
		private TSBKMIPKeyCompressionType()
		{
		}
	}
	
	internal partial class TSBKMIPKeyFormatType
	{
		public static int Value;
		
		private TSBKMIPKeyFormatType()
		{
		}
	}
	
	internal class TSBKMIPSplitKeyMethod
	{
		public static int Value;
		
		private TSBKMIPSplitKeyMethod()
		{
		}
	}
	
	internal class TSBKMIPSecretDataType
	{
		public static int Value;
		
		private TSBKMIPSecretDataType()
		{
		}
	}
	
	internal partial class TSBKMIPObjectType
	{
		public static int Value;
		
		private TSBKMIPObjectType()
		{
		}
	}
	
	internal class TSBKMIPCryptographicAlgorithm
	{
		public static int Value;
		
		private TSBKMIPCryptographicAlgorithm()
		{
		}
	}
	
	internal class TSBKMIPRevocationReasonCode
	{
		public static int Value;
		
		private TSBKMIPRevocationReasonCode()
		{
		}
	}
	
	internal class TSBKMIPDerivationMethod
	{
		public static int Value;
		
		private TSBKMIPDerivationMethod()
		{
		}
	}
	
	internal class TSBKMIPCertificateRequestType
	{
		public static int Value;
		
		private TSBKMIPCertificateRequestType()
		{
		}
	}
	
	internal partial class TSBKMIPQueryFunction
	{
		public static int Value;
		
		private TSBKMIPQueryFunction()
		{
		}
	}
	
	internal class TSBKMIPBatchErrorContinuationOption
	{
		public static int Value;
		
		private TSBKMIPBatchErrorContinuationOption()
		{
		}
	}
	
	internal class TSBKMIPAttestationType
	{
		public static int Value;
		
		private TSBKMIPAttestationType()
		{
		}
	}
}
