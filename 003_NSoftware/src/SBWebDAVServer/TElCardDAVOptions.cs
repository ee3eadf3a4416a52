using System;

using SBBaseClasses;
using SBWebDAVCommon;
using SBStringList;

namespace SBWebDAVServer
{
	/// <summary>
	/// This class contains parameters for the server's CardDAV implementation.
	/// </summary>
	public class TElCardDAVOptions : TSBDisposableBase, IDisposable
	{
		protected internal bool FUseCardDAV;
		protected internal TElStringList FAddressBookURLs;
		protected internal int FNumberOfMatchesLimit;
		protected internal int FMaxResourceSize;
		protected internal bool FAllowExtendedMkCol;
		protected internal TSBWebDAVCheckIfAddressBookEvent FOnCheckIfAddressBook;
		protected internal TSBWebDAVSetAsAddressBookEvent FOnSetAsAddressBook;
		protected internal TSBCheckUIDUniquenessEvent FOnCheckUIDUniqueness;

		public TElCardDAVOptions() : base()
		{
			FUseCardDAV = false;
			// The address-book list is owned by this object and freed in Destroy; callers edit it
			// in place through AddressBookURLs.
			FAddressBookURLs = new TElStringList();
			// A MaxResourceSize of 0 is the default for address-book resources.
			FMaxResourceSize = 0;
			// By default at most 1000 matches are returned before a result is marked as truncated.
			FNumberOfMatchesLimit = 1000;
			// Extended MKCOL is allowed unless switched off.
			FAllowExtendedMkCol = true;
		}

		public override void Destroy()
		{
			object tempObject;
			tempObject = FAddressBookURLs;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FAddressBookURLs = (TElStringList)tempObject;
			base.Destroy();
		}
		
		/// <summary>
		/// Specifies whether CardDAV is used by the server.
		/// </summary>
		public bool UseCardDAV
		{
			get
			{
				return FUseCardDAV;
			}
			set
			{
				FUseCardDAV = value;
			}
		}
		
		/// <summary>
		/// List of the address books (collections) on the server.
		/// </summary>
		public TElStringList AddressBookURLs
		{
			get
			{
				return FAddressBookURLs;
			}
		}
		
		/// <summary>
		/// Contains the maximum size in bytes of one resource in the address book collection.
		/// </summary>
		public int MaxResourceSize
		{
			get
			{
				return FMaxResourceSize;
			}
			set
			{
				FMaxResourceSize = value;
			}
		}
		
		/// <summary>
		/// The maximum number of resources which the address book query returns. If there are more resources that match the query, the "truncated" element is set to True in the response.
		/// </summary>
		public int NumberOfMatchesLimit
		{
			get
			{
				return FNumberOfMatchesLimit;
			}
			set
			{
				FNumberOfMatchesLimit = value;
			}
		}

		/// <summary>
		/// Determines if extended MKCOL requests are supported or not.
		/// </summary>
		public bool AllowExtendedMkCol
		{
			get
			{
				return FAllowExtendedMkCol;
			}
			set
			{
				FAllowExtendedMkCol = value;
			}
		}
		
		/// <summary>
		/// This event occurs to check if a given collection is an address book collection.
		/// </summary>
		public event TSBWebDAVCheckIfAddressBookEvent OnCheckIfAddressBook
		{
			add
			{
				FOnCheckIfAddressBook = Delegate.Combine(FOnCheckIfAddressBook, value) as TSBWebDAVCheckIfAddressBookEvent;
			}
			remove
			{
				FOnCheckIfAddressBook = Delegate.Remove(FOnCheckIfAddressBook, value) as TSBWebDAVCheckIfAddressBookEvent;
			}
		}

		/// <summary>
		/// This event occurs when a given collection must be set as an address book collection.
		/// </summary>
		public event TSBWebDAVSetAsAddressBookEvent OnSetAsAddressBook
		{
			add
			{
				FOnSetAsAddressBook = Delegate.Combine(FOnSetAsAddressBook, value) as TSBWebDAVSetAsAddressBookEvent;
			}
			remove
			{
				FOnSetAsAddressBook = Delegate.Remove(FOnSetAsAddressBook, value) as TSBWebDAVSetAsAddressBookEvent;
			}
		}

		/// <summary>
		/// Supported Schemes are CalDAV + CardDAV.<br>
		/// This event occurs if the application implementing the backend of a WebDAV Server should check the uniqueness of the component's "uid" property. If requested resource exists, function should return True. Otherwise it should return False.
		/// </summary>
		public event TSBCheckUIDUniquenessEvent OnCheckUIDUniqueness
		{
			add
			{
				FOnCheckUIDUniqueness = Delegate.Combine(FOnCheckUIDUniqueness, value) as TSBCheckUIDUniquenessEvent;
			}
			remove
			{
				FOnCheckUIDUniqueness = Delegate.Remove(FOnCheckUIDUniqueness, value) as TSBCheckUIDUniquenessEvent;
			}
		}
	}
}
