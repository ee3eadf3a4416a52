/*
 * Declares holder types that cannot be instantiated from outside, because each constructor is
 * private. Each type carries one public static field: an int Value for the singular names and an
 * int[] Values for the plural ones. Nothing here assigns them, so Value starts at 0 and Values at
 * null until other code sets them.
 */
namespace SBKMIPServer
{
	internal class TSBKMIPObjectType
	{
		public static int Value;
		
		private TSBKMIPObjectType()
		{
		}
	}
	
	internal partial class TSBKMIPObjectState
	{
		public static int Value;
		
		private TSBKMIPObjectState()
		{
		}
	}
	
	internal class TSBKMIPValidityIndicator
	{
		public static int Value;
		
		private TSBKMIPValidityIndicator()
		{
		}
	}
	
	internal class TSBKMIPCancellationResult
	{
		public static int Value;
		
		private TSBKMIPCancellationResult()
		{
		}
	}
	
	internal partial class TSBKMIPOperation
	{
		public static int Value;
		
		private TSBKMIPOperation()
		{
		}
	}
	
	internal partial class TSBKMIPResultStatus
	{
		public static int Value;
		
		private TSBKMIPResultStatus()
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
	
	internal class TSBKMIPClientRegistrationMethod
	{
		public static int Value;
		
		private TSBKMIPClientRegistrationMethod()
		{
		}
	}
	
	internal class TSBKMIPOperations
	{
		/// <summary>
		/// Null by default, so read Length or index it only after something has assigned an array.
		/// </summary>
		public static int[] Values;
		
		private TSBKMIPOperations()
		{
		}
	}
	
	internal class TSBKMIPObjectTypes
	{
		public static int[] Values;
		
		private TSBKMIPObjectTypes()
		{
		}
	}
	
	internal class TSBKMIPAttestationTypes
	{
		public static int[] Values;
		
		private TSBKMIPAttestationTypes()
		{
		}
	}
	
	internal class TSBKMIPClientRegistrationMethods
	{
		public static int[] Values;
		
		private TSBKMIPClientRegistrationMethods()
		{
		}
	}
	
}
