/*
 * Represents a SignedAssertion element as a plain any-type element. It adds no fields of its own.
 * Loading, saving and clearing all come from the base type, and only the default element name and
 * the factory change.
 */
namespace SBXMLAdES
{
	/// <summary>
	/// Allows to embed SAML assertion as a claimed role. SAML assertions contained in SignedAssertion must include enveloped XML Digital Signature.
	/// </summary>
	public class TElXMLSignedAssertion : SBXMLAdES.TElXMLAnyType
	{
		protected override SBXMLAdES.TElXMLAdESElement CreateInstance(short AVersion)
		{
			SBXMLAdES.TElXMLAdESElement Result = new SBXMLAdES.TElXMLSignedAssertion(AVersion);
			return Result;
		}

		/// <summary>
		/// Without an explicit name the element is called SignedAssertion; the other constructors
		/// pass the given name through unchanged.
		/// </summary>
		public TElXMLSignedAssertion(short AVersion) : this(AVersion, "SignedAssertion", false)
		{
		}

		public TElXMLSignedAssertion(short AVersion, System.String AName) : this(AVersion, AName, false)
		{
		}

		public TElXMLSignedAssertion(short AVersion, System.String AName, bool SupportedV141) : base(AVersion, AName, 
			SupportedV141)
		{
		}

		public override SBXMLAdES.TElXMLAdESElement.MetaClass GetMetaClass()
		{
			return SBXMLAdES.TElXMLSignedAssertion.MetaClass.Instance;
		}

		public class MetaClass : SBXMLAdES.TElXMLAnyType.MetaClass
		{
			public static readonly SBXMLAdES.TElXMLSignedAssertion.MetaClass Instance;
			protected MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new SBXMLAdES.TElXMLSignedAssertion.MetaClass();
			}
			public override System.Type ActualType()
			{
				return typeof(TElXMLSignedAssertion);
			}

			public System.Object @new(short AVersion)
			{
				return new TElXMLSignedAssertion(AVersion);
			}

			public System.Object @new(short AVersion, System.String AName)
			{
				return new TElXMLSignedAssertion(AVersion, AName);
			}

			public override System.Object @new(short AVersion, System.String AName, bool SupportedV141)
			{
				return new TElXMLSignedAssertion(AVersion, AName, SupportedV141);
			}
		}
	}
}
