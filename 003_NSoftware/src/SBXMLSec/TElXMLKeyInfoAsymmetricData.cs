/*
 * Declares an asymmetric-key kind of key info data that adds no state of its own. Its nested
 * MetaClass singleton reports the concrete type and builds instances through two @new overloads
 * that match the two constructors.
 */
using System;
using SBCryptoProv;
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLKeyInfoAsymmetricData : TElXMLKeyInfoData
	{
		public override TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		public TElXMLKeyInfoAsymmetricData(bool AOwnResources)
			: base(AOwnResources)
		{
		}

		public TElXMLKeyInfoAsymmetricData(bool AOwnResources, TElCustomCryptoProviderManager Manager,
			TElCustomCryptoProvider Prov)
			: base(AOwnResources, Manager, Prov)
		{
		}

		new public class MetaClass : TElXMLKeyInfoData.MetaClass
		{

			/// <summary>
			/// This is the single shared instance that GetMetaClass returns. The protected
			/// constructor lets only this class and derived classes create more.
			/// </summary>
			new public static readonly MetaClass Instance = new MetaClass();


			protected MetaClass()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElXMLKeyInfoAsymmetricData);
			}

			public override object @new(bool AOwnResources)
			{
				return new TElXMLKeyInfoAsymmetricData(AOwnResources);
			}

			public override object @new(bool AOwnResources, TElCustomCryptoProviderManager Manager,
				TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoAsymmetricData(AOwnResources, Manager, Prov);
			}

		}
	}
}
