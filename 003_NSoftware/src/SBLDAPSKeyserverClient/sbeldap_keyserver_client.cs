/*
 * Adds OpenPGP keyserver searching on top of the LDAPS client. It provides an error type for this
 * client and a search filter that takes keyserver attributes as enum values instead of LDAP
 * attribute strings. Each condition is turned into its pgp-prefixed attribute name and passed to
 * the inherited string-based AddCondition, so building and combining the filter stay in
 * TElLDAPSSearchFilter. The exception constructors add no behaviour; each one passes its arguments
 * unchanged to ESecureBlackboxError.
 */
using System;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBSocketCore;
using SBWinCertStorage;
using SBCustomCertStorage;
using SBX509;
using SBTLSInternals;
using SBLDAPSClient;
using SBX509PGP;

using DWORD = System.UInt32;
using BOOL = System.Boolean;

namespace SBLDAPSKeyserverClient
{
	public class Unit : SBUtils.__Global {
		
		public Unit() {}
	}
	
	public class EElLDAPSKeyserverClientError : ESecureBlackboxError {
		public EElLDAPSKeyserverClientError (string AMessage) : base(AMessage) {}
		
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) {}
		
		/// <summary>
		/// Overloads that take both AErrorCode and ASupplErrorCode keep them in that order, so
		/// swapping the two ints changes which code is reported as the main one.
		/// </summary>
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) {}
		
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) {}
		
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) {}
		
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
			
		public EElLDAPSKeyserverClientError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}	
	
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
			
		public EElLDAPSKeyserverClientError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}
	
	/// <summary>
	/// Filter whose conditions name keyserver attributes through TSBLDAPSKeyserverAttribute; the
	/// inherited filter does the rest of the work.
	/// </summary>
	public class TElLDAPSKeyserverSearchFilter : TElLDAPSSearchFilter {
		public TElLDAPSKeyserverSearchFilter() : base() {}
		
		/// <summary>
		/// Starts the filter with one condition through the enum overload below, so the attribute
		/// is translated the same way as in later AddCondition calls.
		/// </summary>
		public TElLDAPSKeyserverSearchFilter(TSBLDAPSLogicalOperator LogicalOperator, TSBLDAPSKeyserverAttribute Attribute, TSBLDAPSEquality Equality, string Value) : base() {
			this.AddCondition(LogicalOperator, Attribute, Equality, Value);
		}
		
		public override void Destroy() {
			base.Destroy();
		}

		/// <summary>
		/// Value defaults to an empty string, so a condition can be added without a comparison
		/// value; the base overload decides how that empty value is used.
		/// </summary>
		public void AddCondition(TSBLDAPSLogicalOperator LogicalOperator, TSBLDAPSKeyserverAttribute Attribute, TSBLDAPSEquality Equality, string Value = "") {
			string FAttribute = null;
			// The switch has no default branch: an enum value not listed here leaves FAttribute
			// null, and that null goes on to the base AddCondition. A new
			// TSBLDAPSKeyserverAttribute member therefore needs its own case here.
			switch (Attribute) {
				case TSBLDAPSKeyserverAttribute.lkaCertID: 
					FAttribute = "pgpCertID"; break;
				case TSBLDAPSKeyserverAttribute.lkaDisabled: 
					FAttribute = "pgpDisabled"; break;
				case TSBLDAPSKeyserverAttribute.lkaKeyID: 
					FAttribute = "pgpKeyID"; break;
				case TSBLDAPSKeyserverAttribute.lkaKeyType: 
					FAttribute = "pgpKeyType"; break;
				case TSBLDAPSKeyserverAttribute.lkaUserID: 
					FAttribute = "pgpUserID"; break;
				case TSBLDAPSKeyserverAttribute.lkaKeyCreateTime: 
					FAttribute = "pgpKeyCreateTime"; break;					
				case TSBLDAPSKeyserverAttribute.lkaSignerID: 
					FAttribute = "pgpSignerID"; break;					
				case TSBLDAPSKeyserverAttribute.lkaRevoked: 
					FAttribute = "pgpRevoked"; break;					
				case TSBLDAPSKeyserverAttribute.lkaSubKeyID: 
					FAttribute = "pgpSubKeyID"; break;				
				// lkaSubKeyID and lkaSubKeyID32 map to separate attributes, pgpSubKeyID and
				// pgpSubKeyID32, so one cannot stand in for the other.
				case TSBLDAPSKeyserverAttribute.lkaSubKeyID32: 
					FAttribute = "pgpSubKeyID32"; break;				
				case TSBLDAPSKeyserverAttribute.lkaKeySize: 
					FAttribute = "pgpKeySize"; break;					
				case TSBLDAPSKeyserverAttribute.lkaKeyExpireTime: 
					FAttribute = "pgpKeyExpireTime"; break;
			}
			// FAttribute is a string rather than a TSBLDAPSKeyserverAttribute, so this call goes
			// to the inherited string overload and does not recurse into this method.
			this.AddCondition(LogicalOperator, FAttribute, Equality, Value);
			// The name is released only after the base call has received it.
			SBUtils.__Global.ReleaseString(ref FAttribute);
		}
	}
}
