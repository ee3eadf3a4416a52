/*
 * Specializes the user store for TElUniversalUser records: the Add overloads pass this store to
 * TElUniversalUser.MetaClass.Instance.AddUser, and the lookups cast results from the base list to
 * TElUniversalUser.
 */
using System;
using SBUsers;

namespace SBUsers
{
	public class TElUniversalUsers : TElUsers
	{
		protected internal string FAuthRealm;
		/// <summary>
		/// Overrides the base factory, so LoadFromStream builds TElUniversalUser records without an
		/// OnCreateNewUser handler; SetData then replaces the empty name.
		/// </summary>
		protected internal override TElCustomUser DoCreateNewUser()
		{
			TElCustomUser result;
			result = new TElUniversalUser("");
			return result;
		}

		/// <summary>
		/// Reads through the base indexer; an entry of another user class raises
		/// EElUserStorageError instead of returning null.
		/// </summary>
		protected internal TElUniversalUser GetUniversalUsers(int Index)
		{
			TElUniversalUser result;
			TElUsers users = this;
			TElCustomUser user;
			user = users[Index];
			if (user is TElUniversalUser)
				result = user as TElUniversalUser;
			else
				throw new EElUserStorageError("Invalid user class");
			return result;
		}

		public void AddUniversalUser(string UserName, string Password)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password);
		}

		public void AddUniversalUser(string UserName, string Password, string BasePath)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath);
		}

		public void AddUniversalUser(string UserName, string Password, string BasePath, int OutgoingSpeedLimit, int IncomingSpeedLimit)
		{
			TElUniversalUser.MetaClass.Instance.AddUser(this, UserName, Password, BasePath, OutgoingSpeedLimit, IncomingSpeedLimit);
		}

		/// <summary>
		/// A missing name makes DeleteUser do nothing, so this also acts as a plain add.
		/// </summary>
		public void UpdateUniversalUser(string UserName, string Password)
		{
			TElUniversalUsers self = this;
			self.DeleteUser(UserName);
			self.AddUniversalUser(UserName, Password);
		}

		/// <summary>
		/// A match of another user class gives null, the same as no match.
		/// </summary>
		public TElUniversalUser FindUniversalUser(string UserName)
		{
			TElUniversalUsers self = this;
			TElCustomUser user;
			user = self.FindUser(UserName);
			TElUniversalUser result;
			if (user is TElUniversalUser)
				result = user as TElUniversalUser;
			else
				result = null;
			return result;
		}

		[System.Runtime.CompilerServices.IndexerName("UniversalUsers")]
		public TElUniversalUser this[int Index] => GetUniversalUsers(Index);

		public string AuthRealm
		{
			get { return FAuthRealm; }
			set	{ FAuthRealm = value; }
		}

		public TElUniversalUsers(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner) {}
	}
}
