/*
 * Holds the key name, key info data and crypto provider manager that XML security processors
 * share. The constructor resets all three, and Destroy releases the name and drops the key data
 * reference without freeing the key data.
 */
namespace SBXMLSec
{
	using SBXMLDefs;
	using SBCryptoProv;
	using SBBaseClasses;
	
	public class TElXMLProcessor : SBBaseClasses.TSBControlBase
	{
		protected string FKeyName;
		protected TElXMLKeyInfoData FKeyData;
		protected TElCustomCryptoProviderManager FCryptoProviderManager;
		
		/// <summary>
		/// The manager is stored by reference only and Destroy does not free it; a signature object
		/// a subclass has already created keeps the manager it was given at creation.
		/// </summary>
		protected void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
		{
			FCryptoProviderManager = Value;
		}
		
		public TElXMLProcessor(SBBaseClasses.Component AOwner)
		{
			FKeyName = SBXMLDefs.__Global.EmptyXMLString;
			FKeyData = null;
			FCryptoProviderManager = null;
		}
		
		public TElXMLProcessor() : this((SBBaseClasses.Component) null)
		{
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FKeyName);
			FKeyData = null;
			base.Destroy();
		}
		
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			
			set
			{
				TElXMLProcessor ThisAccess = this;
				ThisAccess.SetCryptoProviderManager(value);
			}
			
		}
	}
}
