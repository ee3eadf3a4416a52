using System;

using SBBaseClasses;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	/// <summary>
	/// This class contains parameters for the server's WebDAV ACL support.
	/// </summary>
	public class TElWebDAVACLOptions : TSBDisposableBase, IDisposable
	{
		protected internal bool FUseACL;
		protected internal TElWebDAVPrincipalBackend FPrincipalBackend;
		protected internal short[] FAbstractPrivileges;
		protected internal int FMatchingPrincipalsLimit;
		protected internal TSBWebDAVReadPrivilegesEvent FOnReadCurrentUserPrivileges;
		protected internal TSBWebDAVReadSupportedPrivilegesEvent FOnReadSupportedPrivileges;
		protected internal TSBWebDAVReadOwnerEvent FOnReadOwner;
		protected internal TSBWebDAVGetPrivilegeDescriptionEvent FOnGetPrivilegeDescription;
		protected internal TSBWebDAVGetACLRestrictionsEvent FOnGetACLRestrictions;
		protected internal TSBWebDAVGetACLEvent FOnGetACL;
		protected internal TSBWebDAVSetACLEvent FOnSetACL;
		protected internal TSBWebDAVGetURLSetEvent FOnGetInheritedACLSet;

		public TElWebDAVACLOptions() : base()
		{
			FUseACL = false;
			// -1 is the default limit for principal searches.
			FMatchingPrincipalsLimit = -1;
			// The default abstract privilege list holds four entries: wdpAll followed by three
			// more privilege codes.
			SBUtils.__Global.SetLength(ref FAbstractPrivileges, 4);
			FAbstractPrivileges[0] = __Global.wdpAll;
			FAbstractPrivileges[1] = 32;
			FAbstractPrivileges[2] = 64;
			FAbstractPrivileges[3] = 4;
		}

		public override void Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Determines whether the ACL support is enabled in the server.
		/// </summary>
		public bool UseACL
		{
			get
			{
				return FUseACL;
			}
			set
			{
				FUseACL = value;
			}
		}

		/// <summary>
		/// Reference to an object which provides access to principal information. If set to nil no search can be done at all. If unspecified, principal discovery and search are not available.
		/// </summary>
		public TElWebDAVPrincipalBackend PrincipalBackend
		{
			get
			{
				return FPrincipalBackend;
			}
			set
			{
				FPrincipalBackend = value;
			}
		}
		
		/// <summary>
		/// List of abstract privileges. Restricting a resource by using a privilege from the list ensures that only the public principals and authenticated principals are able to access the resource. 
		/// </summary>
		public short[] AbstractPrivileges
		{
			get
			{
				return FAbstractPrivileges;
			}
			set
			{
				// The array is stored by reference, so later changes to the caller's array are
				// seen here.
				FAbstractPrivileges = value;
			}
		}
		
		/// <summary>
		/// Limit of principals a search may return.
		/// </summary>
		public int MatchingPrincipalsLimit
		{
			get
			{
				return FMatchingPrincipalsLimit;
			}
			set
			{
				FMatchingPrincipalsLimit = value;
			}
		}

		/// <summary>
		/// This event occurs when the current user privileges need to be read.
		/// </summary>
		public event TSBWebDAVReadPrivilegesEvent OnReadCurrentUserPrivileges
		{
			add
			{
				// Each event accessor combines or removes delegates on its backing field, so
				// several handlers may subscribe and removing one leaves the rest.
				FOnReadCurrentUserPrivileges = Delegate.Combine(FOnReadCurrentUserPrivileges, value) as TSBWebDAVReadPrivilegesEvent;
			}
			remove
			{
				FOnReadCurrentUserPrivileges = Delegate.Remove(FOnReadCurrentUserPrivileges, value) as TSBWebDAVReadPrivilegesEvent;
			}
		}

		/// <summary>
		/// This event occurs when the supported privileges need to be read.
		/// </summary>
		public event TSBWebDAVReadSupportedPrivilegesEvent OnReadSupportedPrivileges
		{
			add
			{
				FOnReadSupportedPrivileges = Delegate.Combine(FOnReadSupportedPrivileges, value) as TSBWebDAVReadSupportedPrivilegesEvent;
			}
			remove
			{
				FOnReadSupportedPrivileges = Delegate.Remove(FOnReadSupportedPrivileges, value) as TSBWebDAVReadSupportedPrivilegesEvent;
			}
		}

		/// <summary>
		/// This event occurs when the owner of a resource needs to be read.
		/// </summary>
		public event TSBWebDAVReadOwnerEvent OnReadOwner
		{
			add
			{
				FOnReadOwner = Delegate.Combine(FOnReadOwner, value) as TSBWebDAVReadOwnerEvent;
			}
			remove
			{
				FOnReadOwner = Delegate.Remove(FOnReadOwner, value) as TSBWebDAVReadOwnerEvent;
			}
		}

		/// <summary>
		/// This event occurs when a description of the specified privilege must be provided.
		/// </summary>
		public event TSBWebDAVGetPrivilegeDescriptionEvent OnGetPrivilegeDescription
		{
			add
			{
				FOnGetPrivilegeDescription = Delegate.Combine(FOnGetPrivilegeDescription, value) as TSBWebDAVGetPrivilegeDescriptionEvent;
			}
			remove
			{
				FOnGetPrivilegeDescription = Delegate.Remove(FOnGetPrivilegeDescription, value) as TSBWebDAVGetPrivilegeDescriptionEvent;
			}
		}

		/// <summary>
		/// This event occurs when the ACL restrictions on the given resource must be read.
		/// </summary>
		public event TSBWebDAVGetACLRestrictionsEvent OnGetACLRestrictions
		{
			add
			{
				FOnGetACLRestrictions = Delegate.Combine(FOnGetACLRestrictions, value) as TSBWebDAVGetACLRestrictionsEvent;
			}
			remove
			{
				FOnGetACLRestrictions = Delegate.Remove(FOnGetACLRestrictions, value) as TSBWebDAVGetACLRestrictionsEvent;
			}
		}

		/// <summary>
		/// This event occurs when the ACL on the given resource must be read.
		/// </summary>
		public event TSBWebDAVGetACLEvent OnGetACL
		{
			add
			{
				FOnGetACL = Delegate.Combine(FOnGetACL, value) as TSBWebDAVGetACLEvent;
			}
			remove
			{
				FOnGetACL = Delegate.Remove(FOnGetACL, value) as TSBWebDAVGetACLEvent;
			}
		}

		/// <summary>
		/// This event occurs when the ACL on the given resource must be set.
		/// </summary>
		public event TSBWebDAVSetACLEvent OnSetACL
		{
			add
			{
				FOnSetACL = Delegate.Combine(FOnSetACL, value) as TSBWebDAVSetACLEvent;
			}
			remove
			{
				FOnSetACL = Delegate.Remove(FOnSetACL, value) as TSBWebDAVSetACLEvent;
			}
		}

		/// <summary>
		/// This event occurs when the inherited ACL set on the given resource must be read.
		/// </summary>
		public event TSBWebDAVGetURLSetEvent OnGetInheritedACLSet
		{
			add
			{
				FOnGetInheritedACLSet = Delegate.Combine(FOnGetInheritedACLSet, value) as TSBWebDAVGetURLSetEvent;
			}
			remove
			{
				FOnGetInheritedACLSet = Delegate.Remove(FOnGetInheritedACLSet, value) as TSBWebDAVGetURLSetEvent;
			}
		}
	}
}
