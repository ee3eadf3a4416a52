/*
 * Wraps an HMAC key material object as a KeyInfo data item. The MetaClass lets callers create
 * instances by type through the TElXMLKeyInfoData metaclass. TElXMLKeyInfo.IsEmpty still counts
 * this kind of item as empty.
 */
using SBXMLCore;
using SBXMLDefs;
using SBCryptoProv;
using SBHashFunction;

namespace SBXMLSec
{
	public class TElXMLKeyInfoHMACData : TElXMLKeyInfoData
	{
		protected TElHMACKeyMaterial FKey;

		public TElXMLKeyInfoHMACData(bool OwnResources) : base(OwnResources)
		{
			// Created without a provider when no manager or provider is given.
			FKey = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
		}

		public TElXMLKeyInfoHMACData(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			: base(AOwnResources, Manager, Prov)
		{
			FKey = new TElHMACKeyMaterial(Manager, Prov);
		}

		/// <summary>
		/// The key is freed first, then the base class is destroyed.
		/// </summary>
		public override void Destroy()
		{
			object tmpKey = FKey;
			SBUtils.__Global.FreeAndNil(ref tmpKey);
			FKey = (TElHMACKeyMaterial)tmpKey;
			base.Destroy();
		}

		// properties
		public TElHMACKeyMaterial Key
		{
			get { return FKey; }
			// Assigning replaces the reference without freeing the previous key.
			set { FKey = value; }
		}

		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return TElXMLKeyInfoHMACData.MetaClass.Instance;
		}
		/// <summary>
		/// A shared Instance creates objects through either constructor and reports
		/// TElXMLKeyInfoHMACData as the actual type.
		/// </summary>
		public new class MetaClass : TElXMLKeyInfoData.MetaClass
		{
			public static readonly MetaClass Instance = new TElXMLKeyInfoHMACData.MetaClass();
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLKeyInfoHMACData);
			}
			public override object @new(bool OwnResources)
			{
				return new TElXMLKeyInfoHMACData(OwnResources);
			}
			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoHMACData(AOwnResources, Manager, Prov);
			}
		}
	}
}
