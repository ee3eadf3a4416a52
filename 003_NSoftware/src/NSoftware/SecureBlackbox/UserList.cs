using System;
using System.Collections;

namespace Nsoftware.SecureBlackbox
{
    /// <summary>
    /// Provides a list of UserAccounts that specify the users authenticating within the domain.
    /// </summary>
    [ConfigListClass("UserList", "UserAccount")]
    public class UserList : ConfigList, IList
    {

        
        protected internal bool useChangedEvent;
        
        protected internal bool uniqueUsernames;
        
        protected internal bool canChangeName;
        
        protected internal UserListChangedEvent onChanged;

        /// <summary>
        /// Runs after the base list has copied its items. Each copied account is re-pointed at this
        /// list as its Owner, so later ownership checks see the list that holds the account now,
        /// not the source list.
        /// </summary>
        protected internal override void DoAssigned(ConfigList source)
        {
            UserList self;
            int i;
            int last;
            self = this;
            
            last = self.Count - 1;
            i = 0;
            // The do-while is guarded by i <= last, so an empty list runs no iteration. The same
            // pattern is used by every loop below.
            if (i <= last) do {
                self.GetUserAccount(i).Owner = this;
                i += 1;
            } while (i != last + 1);
            // Change kind 0 with index -1 and an empty name means the whole contents changed. No
            // single entry is identified.
            if (this.useChangedEvent && this.onChanged != null)
            {
                this.onChanged(this, -1, "", 0);
            }
        }

        /// <summary>
        /// Clearing reports the same whole-list change, kind 0 with index -1, as an assign does.
        /// </summary>
        protected internal override void DoCleared()
        {
            if (this.useChangedEvent && this.onChanged != null)
            {
                this.onChanged(this, -1, "", 0);
            }
        }

        /// <summary>
        /// Runs before the item enters the list. Raising error 1048580 here leaves the list
        /// unchanged when the name is a duplicate.
        /// </summary>
        protected internal override void DoBeforeAdd(object item)
        {
            UserList self = this;
            // The check is made only while UniqueUsernames is set. Turning that option on later
            // does not remove duplicates already in the list.
            if (this.uniqueUsernames)
            {
                int i;
                {
                    int last;
                    last = self.GetCount() - 1;
                    i = 0;
                    if (i <= last) do {
                        // Uses the same StringEquals call and flag as IndexOfUsername, so a name
                        // that IndexOfUsername would find is rejected here.
                        if (SBStrUtils.__Global.StringEquals((item as UserAccount).Username, self.GetUserAccount(i).Username, true))
                        {
                            CommonUtils.RaiseError(1048580, "The user with this name already exists");
                        }
                        i += 1;
                    } while (i != last + 1);
                }
            }
        }

        /// <summary>
        /// Ownership is set only after the add succeeds. An account rejected as a duplicate
        /// therefore never gets this list as its Owner.
        /// </summary>
        protected internal override void DoAfterAdd(int index, object item)
        {
            UserList self = this;
            self.GetUserAccount(index).Owner = this;
            if (this.useChangedEvent && this.onChanged != null)
            {
                // Change kind 1 reports an addition and carries the new item's index. The name
                // argument is left empty.
                this.onChanged(this, index, "", 1);
            }
        }

        /// <summary>
        /// Applies the same duplicate rule as DoBeforeAdd. Inserting at any position cannot bypass
        /// the unique-name check.
        /// </summary>
        protected internal override void DoBeforeInsert(int index, object item)
        {
            UserList self;
            self = this;
            if (this.uniqueUsernames)
            {
                int i;
                {
                    int last;
                    last = self.GetCount() - 1;
                    i = 0;
                    if (i <= last) do {
                        if (SBStrUtils.__Global.StringEquals((item as UserAccount).Username, self.GetUserAccount(i).Username, true))
                        {
                            CommonUtils.RaiseError(1048580, "The user with this name already exists");
                        }
                        i += 1;
                    } while (i != last + 1);
                }
            }
        }

        /// <summary>
        /// After an insert, the index points at the new item. The event reports kind 1, the same
        /// kind an add uses.
        /// </summary>
        protected internal override void DoAfterInsert(int index, object item)
        {
            UserList self = this;
            self.GetUserAccount(index).Owner = this;
            if (this.useChangedEvent && this.onChanged != null)
            {
                this.onChanged(this, index, "", 1);
            }
        }

        /// <summary>
        /// Fires before the item is taken out, so handlers still find it in the list. Only
        /// UserAccount items are reported.
        /// </summary>
        protected internal override void DoBeforeRemove(object item)
        {
            if (this.useChangedEvent && item is UserAccount)
            {
                string username;
                username = (item as UserAccount).Username;
                if (this.onChanged != null)
                {
                    // Change kind 2 reports a removal. Its index is always -1, and the departing
                    // account is identified by its username instead.
                    this.onChanged(this, -1, username, 2);
                }
            }
        }

        /// <summary>
        /// The username is read while the account is still at that index. After the delete, the
        /// index would refer to a different account or to none.
        /// </summary>
        protected internal override void DoBeforeDelete(int index)
        {
            UserList self = this;
            if (this.useChangedEvent)
            {
                string username;
                username = self.GetUserAccount(index).Username;
                if (this.onChanged != null)
                {
                    this.onChanged(this, -1, username, 2);
                }
            }
        }

        /// <summary>Returns a new instance of the class. Used internally.</summary>
        /// <returns>A new instance of the class.</returns>
        public override ConfigList NewInstance()
        {
            ConfigList result;
            result = new UserList();
            return result;
        }

        /// <summary>Creates a new item of the list's item type on the heap and returns it. Used internally.</summary>
        /// <returns>The new item.</returns>
        public override ConfigObject NewItem()
        {
            ConfigObject result;
            result = new UserAccount();
            return result;
        }

        /// <summary>Returns the element of the list at the given index.</summary>
        /// <param name="index">The index of the element to return.</param>
        /// <returns>The element of the list at the given index.</returns>
        public UserAccount GetUserAccount(int index)
        {
            UserList self = this;
            UserAccount result;
            
            // The cast assumes every stored item is a UserAccount, which NewItem guarantees for
            // items the list creates itself.
            result = (UserAccount) self.GetItem(index);
            return result;
        }

        /// <summary>Queries the list for a UserAccount that matches the specified Username.</summary>
        /// <param name="username">The Username used to locate the UserAccount.</param>
        /// <returns>The index of the UserAccount the method was able to locate, -1 if no UserAccount exists.</returns>
        public int IndexOfUsername(string username)
        {
            UserList self = this;
            int i;
            int result;
            int last;
            result = -1;
            
            last = self.Count - 1;
            i = 0;
            if (i <= last) do {
                if (SBStrUtils.__Global.StringEquals(self.GetUserAccount(i).Username, username, true))
                {
                    result = i;
                    break;
                }
                i += 1;
            } while (i != last + 1);
            return result;
        }

        /// <summary>Creates an instance of the class.</summary>
        public UserList()
        {
            // With the event off by default, callers must opt in through UseChangedEvent before
            // any notifications are raised, even if handlers are attached.
            this.useChangedEvent = false;
            this.uniqueUsernames = false;
            this.canChangeName = true;
        }

        /// <summary>Registers the class in RTTI storage.</summary>
        public override void RegisterClass()
        {
            base.RegisterClass();
        }

        /// <summary>Copies the data in one UserList class to another.</summary>
        /// <param name="source">The UserList from which to copy the data.</param>
        public override void Assign(ConfigList source)
        {
            // The type is checked before base.Assign runs, so only another UserList can supply
            // items.
            if (!((object) source is UserList))
            {
                CommonUtils.RaiseInvalidTypecast();
            }
            base.Assign(source);
        }

        /// <summary>Returns the element of the list at the given index.</summary>
        /// <param name="index">The index of the element to return.</param>
        /// <returns>The element of the list at the given index.</returns>
        [System.Runtime.CompilerServices.IndexerName("UserAccounts")]
        public UserAccount this[int index]
        {
            get
            {
                UserList self = this;
                return self.GetUserAccount(index);
            }
        }

        /// <summary>Determines whether the OnChanged event is generated.
        /// </summary>
        public bool UseChangedEvent
        {
            get
            {
                return this.useChangedEvent;
            }
            set
            {
                this.useChangedEvent = value;
            }
        }

        /// <summary>Determines whether duplicate usernames are checked.
        /// </summary>
        public bool UniqueUsernames
        {
            get
            {
                return this.uniqueUsernames;
            }
            set
            {
                this.uniqueUsernames = value;
            }
        }

        /// <summary>Determines whether items in the collection can change their names.
        /// </summary>
        public bool CanChangeName
        {
            get
            {
                return this.canChangeName;
            }
            set
            {
                this.canChangeName = value;
            }
        }

        /// <summary>
        /// Fires when a change has been made to the collection.
        /// </summary>
        public event UserListChangedEvent OnChanged
        {
            // Combine and Remove keep a multicast chain in onChanged. Removing the last handler
            // leaves onChanged null, which the null checks above rely on.
            add
            {
                this.onChanged = System.Delegate.Combine((System.Delegate) this.onChanged, (System.Delegate) value) as UserListChangedEvent;
            }
            remove
            {
                this.onChanged = System.Delegate.Remove((System.Delegate) this.onChanged, (System.Delegate) value) as UserListChangedEvent;
            }
        }
    }
}
