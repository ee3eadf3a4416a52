namespace SBOfficeSecurity
{
	using SBStringList;
	using SBOfficeCommon;
	using SBOfficeXMLCore;
	
	
	///<summary>
	///Specifies the class of a provider that can encrypt and decrypt the encryption key.
	///</summary>
	///<threadsafety static="true" instance="partial"/>
	public abstract class TElOfficeOpenXMLKeyEncryptor : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// The handler may be null when the parameterless constructor is used; Destroy only drops
		/// the reference and never frees it.
		/// </summary>
		protected internal TElOfficeOpenXMLAgileEncryptionHandler FHandler;
		protected internal bool FUserInfoValid;
		protected internal bool FUserInfoChecked;
		protected internal abstract void EncryptEncryptionKey(byte[] Key);
		protected internal abstract byte[] DecryptEncryptionKey();
		protected internal abstract TElOfficeXMLKeyEncryptor CreateXMLKeyEncryptor();
		protected internal abstract void LoadFromXMLKeyEncryptor(TElOfficeXMLKeyEncryptor KeyEncryptor);
		///<summary>
		///Creates a TElOfficeOpenXMLKeyEncryptor instance.
		///</summary>
		public TElOfficeOpenXMLKeyEncryptor() : this(null)
		{
		}
		
		public TElOfficeOpenXMLKeyEncryptor(TElOfficeOpenXMLAgileEncryptionHandler Handler) : base()
		{
			FHandler = Handler;
			// Both flags start false so user info is treated as unchecked until a subclass
			// verifies it.
			FUserInfoValid = false;
			FUserInfoChecked = false;
		}
		
		public override void Destroy()
		{
			FHandler = null;
			base.Destroy();
		}
	}
	
}
