/*
 * Holds an endpoint's binding code, location, index and default flag as plain settable properties,
 * with no XML loading or saving of its own. Destroy releases the location string before the base
 * disposal runs.
 */
namespace SBXMLSAMLMetadata
{
	using SBSAMLCommon = SecureBlackbox.SBSAMLCommon;
	
	
	
	
	
	
	
	
	public class TElSAMLEndpoint : SBBaseClasses.TSBDisposableBase
	{
		
		/// <summary>
		/// Binding is a numeric code here, unlike the string Binding of TElSAMLEndpointType.
		/// </summary>
		private short FBinding;
		private string FLocation;
		private int FIndex;
		private bool FIsDefault;
		
		public TElSAMLEndpoint() : base()
		{
			FLocation = SBStrUtils.__Global.EmptyString;
			// Index starts at -1, the same starting value TElSAMLIndexedEndpointType uses.
			FIndex = -1;
		}
		
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLocation);
			base.Destroy();
		}
		
		public short Binding
		{
			get
			{
				return FBinding;
			}
			
			set
			{
				FBinding = value;
			}
			
		}
		
		public string Location
		{
			get
			{
				return FLocation;
			}
			
			set
			{
				FLocation = value;
			}
			
		}
		
		public int _Index
		{
			get
			{
				return FIndex;
			}
			
			set
			{
				FIndex = value;
			}
			
		}
		
		public bool IsDefault
		{
			get
			{
				return FIsDefault;
			}
			
			set
			{
				FIsDefault = value;
			}
			
		}
	}
}
