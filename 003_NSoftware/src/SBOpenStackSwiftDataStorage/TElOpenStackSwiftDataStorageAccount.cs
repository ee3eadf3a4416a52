/*
 * Holds one account's identity fields plus an authorization token and its expiry, all tied to a
 * parent storage object that does the actual authorization. The constructor fills the identity
 * fields and starts with an empty token. RefreshToken later asks the storage for a token scoped to
 * this account's id, and stores both the token and the expiry that the storage writes back. Clone
 * and Assign copy every field, token included, while the storage reference is shared, not copied.
 */
using System;

using SBBaseClasses;
using SBUtils;
using SBStrUtils;
using static SBStrUtils.__Global;
using static SBUtils.__Global;

namespace SBOpenStackSwiftDataStorage
{
	public partial class TElOpenStackSwiftDataStorageAccount : TSBDisposableBase 
	{
		protected internal string FId;

		protected internal string FName;

		protected internal string FDescription;

		protected internal bool FEnabled;

		protected internal string FDomainId;

		protected internal string FParentId;

		protected internal string FAuthorizationToken;

		protected internal DateTime FTokenExpiresAt;

		protected internal TElOpenStackSwiftDataStorage FStorage;

		/// <summary>
		/// Throws EElOpenStackSwiftDataStorageError when no storage was given, so every
		/// storage-dependent call fails at once instead of with a null reference.
		/// </summary>
		protected internal TElOpenStackSwiftDataStorage GetStorage()
		{
			TElOpenStackSwiftDataStorage result = null;
			if (FStorage == null)
			{
				throw new EElOpenStackSwiftDataStorageError(129043, "OpenStackSwift data storage component not found");
			}
			result = FStorage;
			return result;
		}

		/// <summary>
		/// Wipes the token and expiry as the constructor does, and also clears the identity fields;
		/// the storage link stays.
		/// </summary>
		protected internal void Clear()
		{
			FId = EmptyString;
			FName = EmptyString;
			FDescription = EmptyString;
			FEnabled = false;
			FDomainId = EmptyString;
			FParentId = EmptyString;
			FAuthorizationToken = EmptyString;
			FTokenExpiresAt = EmptyDateTime();
		}

		protected override void Dispose(bool Disposing)
		{
			if (!FDestroyed)
			{
				try
				{
					if (Disposing)
					{
						FDestroyed = true;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		public TElOpenStackSwiftDataStorageAccount(TElOpenStackSwiftDataStorage Storage, string AId, string AName, string ADescription, bool AEnabled, string ADomainId, string AParentId)
		{
			FStorage = Storage;
			FId = AId;
			FName = AName;
			FDescription = ADescription;
			FEnabled = AEnabled;
			FDomainId = ADomainId;
			FParentId = AParentId;
			FAuthorizationToken = EmptyString;
			FTokenExpiresAt = EmptyDateTime();
		}

		public void Assign(TElOpenStackSwiftDataStorageAccount Source)
		{
			FId = Source.Id;
			FName = Source.Name;
			FDescription = Source.Description;
			FEnabled = Source.Enabled;
			FDomainId = Source.DomainId;
			FParentId = Source.ParentId;
			FAuthorizationToken = Source.AuthorizationToken;
			FTokenExpiresAt = Source.TokenExpiresAt;
		}

		/// <summary>
		/// The constructor already sets the identity fields; Assign then adds the token and its
		/// expiry, which the constructor would leave empty.
		/// </summary>
		public TElOpenStackSwiftDataStorageAccount Clone()
		{
			TElOpenStackSwiftDataStorageAccount result = new TElOpenStackSwiftDataStorageAccount(FStorage, this.Id, this.Name, this.Description, this.Enabled, this.DomainId, this.ParentId);
			result.Assign(this);
			return result;
		}

		/// <summary>
		/// With OnlyIfNeeded false a new token is always requested. With true, a request happens
		/// only when the token is empty or its expiry lies before the current UTC time. For
		/// example, an expiry of 10:00 UTC checked at 10:05 triggers a refresh, while a check at
		/// 09:55 keeps the token.
		/// </summary>
		public void RefreshToken(bool OnlyIfNeeded)
		{
			TElOpenStackSwiftDataStorageAccount Account = this;
			if ((OnlyIfNeeded && (StringIsEmpty(FAuthorizationToken) || DateTimeBefore(FTokenExpiresAt, DateTimeUtcNow()))) || !OnlyIfNeeded)
			{
				// The storage's credentials are combined with this account's id. FTokenExpiresAt
				// goes by ref, so the call sets the new expiry directly along with the returned
				// token.
				FAuthorizationToken = Account.GetStorage().InternalAutorize(Account.GetStorage().TokenId, Account.GetStorage().UserId, Account.GetStorage().UserName, Account.GetStorage().DomainId, Account.GetStorage().DomainName, Account.GetStorage().Password, FId, ref FTokenExpiresAt);
			}
		}

		public string Id
		{
			get { return FId; }
		}

		public string Name
		{
			get { return FName; }
		}

		public string Description
		{
			get { return FDescription; }
		}

		public bool Enabled
		{
			get { return FEnabled; }
		}

		public string DomainId
		{
			get { return FDomainId; }
		}

		public string ParentId
		{
			get { return FParentId; }
		}

		public string AuthorizationToken
		{
			get { return FAuthorizationToken; }
		}

		public DateTime TokenExpiresAt
		{
			get { return FTokenExpiresAt; }
		}
	}
}
