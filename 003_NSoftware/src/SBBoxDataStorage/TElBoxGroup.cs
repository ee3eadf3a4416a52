using System;
using System.Collections.Generic;

using System.Security.Cryptography.X509Certificates;

using SBBaseClasses;
using SBSystem;
using SBUtils;
using SBJSON;

namespace SBBoxDataStorage
{
	/// <summary>
	/// A full group with dates and members, tied directly to a storage rather than to an owner
	/// object.
	/// </summary>
	public class TElBoxGroup: TElBoxGroupInfo
	{
		protected internal DateTime FCreatedAt;
		
		protected internal TElBoxGroupMembers FMembers;
		
		protected internal DateTime FModifiedAt;
		
		protected internal TElBoxDataStorage FStorage;
		
		protected internal override void Clear()
		{
			// Members are cleared first, then the inherited ID and name.
			FMembers.Clear();
			base.Clear();
		}
		
		protected internal TElBoxDataStorage GetStorage()
		{
			if (FStorage == null)
			{
				throw new EElBoxDataStorageError(129043, "Box data storage not found");
			}

			TElBoxDataStorage R = FStorage;
			return R;
		}

		protected internal override void Load(TElJsonObject Data, bool Update)
		{
			base.Load(Data, Update);
			if (Data == null)
				return;
			FCreatedAt = __Global.ParseBoxDateTime(Data.GetStringValue("created_at", SBStrUtils.__Global.EmptyString), FCreatedAt);
			FModifiedAt = __Global.ParseBoxDateTime(Data.GetStringValue("modified_at", SBStrUtils.__Global.EmptyString), FModifiedAt);
		}
		
		protected internal void SetName(string Value)
		{
			TElJsonObject Request = new TElJsonObject();
			try
			{
				Request.SetStringValue("name", Value);
				// The group name is updated only if the storage reloads this object from the
				// reply.
				GetStorage().GroupUpdate(FID, Request, this);
			}
			finally
			{
				Object Temp = Request;
				SBUtils.__Global.FreeAndNil(ref Temp);
				Request = (TElJsonObject)Temp;
			}
		}
		
		public TElBoxGroup(TElBoxDataStorage AStorage) : base()
		{
			FStorage = AStorage;
			FCreatedAt = SBUtils.__Global.EmptyDateTime();
			FModifiedAt = SBUtils.__Global.EmptyDateTime();
			FMembers = new TElBoxGroupMembers(this);
		}
		
		public override void Destroy()
		{
			Object Temp = FMembers;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMembers = (TElBoxGroupMembers)Temp;
			base.Destroy();
		}

		/// <summary>
		/// <para>
		/// Deletes group.
		/// </para>
		/// </summary>
		public void Delete()
		{
			GetStorage().GroupDelete(FID);
			// Removed from the storage's group list only after the server delete succeeds; the
			// storage is then detached.
			FStorage.FGroups.Remove(this);
			FStorage = null;
		}
		
		/// <summary>
		/// <para>
		/// Refreshes group information.
		/// </para>
		/// </summary>
		public void Refresh()
		{
			GetStorage().GroupGet(FID, SBStrUtils.__Global.EmptyString, this);
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when this group was created.
		/// </para>
		/// </summary>
		public DateTime CreatedAt
		{
			get
			{
				return FCreatedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains group members.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// Use this array to get and manage the list of users in this group.
		/// 
		/// </para>
		/// </remarks>
		public TElBoxGroupMembers Members
		{
			get
			{
				return FMembers;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the time when this group was updated most recently.
		/// </para>
		/// </summary>
		public DateTime ModifiedAt
		{
			get
			{
				return FModifiedAt;
			}
		}
		
		/// <summary>
		/// <para>
		/// Specifies the group name.
		/// </para>
		/// </summary>
		public string Name
		{
			get
			{
				return FName;
			}
			set
			{
				SetName(value);
			}
		}
	}
}
