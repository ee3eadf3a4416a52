using SBXMLCore;
using SBXMLDefs;
using SBCryptoProv;
using SBSymmetricCrypto;

namespace SBXMLSec
{
	/// <summary>
	/// Represents a &lt;KeyInfo&gt; item containing raw symmetric key (used by <see cref="TElXMLKeyInfo"/> class).
	/// </summary>
	public class TElXMLKeyInfoSymmetricData : TElXMLKeyInfoData
	{
		/// <summary>
		/// Owned key material, freed in Destroy. Like HMAC data, IsEmpty in TElXMLKeyInfo does not
		/// count this item as content.
		/// </summary>
		protected TElSymmetricKeyMaterial FKey;

		/// <summary>
		/// Creates and initializes an instance of <see cref="TElXMLKeyInfoSymmetricData"/>.
		/// </summary>
		/// <param name="OwnResources">Indicates whether the object will delete its own resources.</param>
		public TElXMLKeyInfoSymmetricData(bool OwnResources) : base(OwnResources)
		{
			// Without a provider argument, the material is created with a null provider.
			FKey = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null);
		}

		/// <summary>
		/// Creates and initializes an instance of <see cref="TElXMLKeyInfoSymmetricData"/> with specified cryptographic service provider.
		/// </summary>
		/// <param name="AOwnResources">Indicates whether the object will delete its own resources.</param>
		/// <param name="Manager">Cryptographic service provider manager to use.</param>
		/// <param name="Prov">Cryptographic service provider to use.</param>
		public TElXMLKeyInfoSymmetricData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			: base(AOwnResources, Manager, Prov)
		{
			FKey = new TElSymmetricKeyMaterial(Manager, Prov);
		}

		public override void Destroy()
		{
			object tmpKey = FKey;
			SBUtils.__Global.FreeAndNil(ref tmpKey);
			FKey = (TElSymmetricKeyMaterial)tmpKey;
			base.Destroy();
		}

		// properties

		/// <summary>
		/// Holds the reference to the key material of the data item.
		/// </summary>
		public TElSymmetricKeyMaterial Key
		{
			get { return FKey; }
			// Replacing the key does not free the old one; whatever is set here is freed when this
			// item is destroyed, so it must not be freed elsewhere.
			set { FKey = value; }
		}

		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return TElXMLKeyInfoSymmetricData.MetaClass.Instance;
		}
		/// <summary>
		/// Metaclass used to create this item type by reference, with or without a provider manager
		/// and provider.
		/// </summary>
		public new class MetaClass : TElXMLKeyInfoData.MetaClass
		{
			public static readonly MetaClass Instance = new TElXMLKeyInfoSymmetricData.MetaClass();
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLKeyInfoSymmetricData);
			}
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoSymmetricData(OwnResources);
			}
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoSymmetricData(AOwnResources, Manager, Prov);
			}
		}
	}
}
