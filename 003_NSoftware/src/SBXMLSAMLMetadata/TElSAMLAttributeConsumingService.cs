/*
 * Holds the settings of an attribute consuming service as plain values: a service name and
 * description with a language tag, plus one requested attribute given by name, name format,
 * friendly name and a required flag. Each property reads or writes its protected field directly,
 * with no checks, so null and empty strings pass through unchanged. The class has no XML reading
 * or writing of its own.
 */
#pragma warning disable CS1591, CS0173

using SBBaseClasses;


namespace SBXMLSAMLMetadata
{
	public class TElSAMLAttributeConsumingService : TSBDisposableBase
	{
		protected string FServiceName;
		protected string FServiceDescription;
		protected string FLang;
		/// <summary>
		/// Starts as false and changes only when RequestedAttributeRequired is set.
		/// </summary>
		protected bool FRequestedAttributeRequired;
		protected string FRequestedAttributeNameFmt;
		protected string FRequestedAttributeName;
		protected string FRequestedAttributeFriendlyName;
		
		public string ServiceName
		{
			get
			{
				return FServiceName;
			}
			
			set
			{
				FServiceName = value;
			}
		}

		public string ServiceDescription
		{
			get
			{
				return FServiceDescription;
			}
			
			set
			{
				FServiceDescription = value;
			}
		}

		public string Lang
		{
			get
			{
				return FLang;
			}
			
			set
			{
				FLang = value;
			}
		}

		public bool RequestedAttributeRequired
		{
			get
			{
				return FRequestedAttributeRequired;
			}
			
			set
			{
				FRequestedAttributeRequired = value;
			}
		}

		public string RequestedAttributeNameFmt
		{
			get
			{
				return FRequestedAttributeNameFmt;
			}
			
			set
			{
				FRequestedAttributeNameFmt = value;
			}
		}

		public string RequestedAttributeName
		{
			get
			{
				return FRequestedAttributeName;
			}
			
			set
			{
				FRequestedAttributeName = value;
			}
		}

		public string RequestedAttributeFriendlyName
		{
			get
			{
				return FRequestedAttributeFriendlyName;
			}
			
			set
			{
				FRequestedAttributeFriendlyName = value;
			}
		}

		/// <summary>
		/// Sets nothing, so every string field starts as null and the required flag as false, the
		/// C# defaults.
		/// </summary>
		public TElSAMLAttributeConsumingService() : base()
		{
		}
	}
}
