using System;
using System.IO;

namespace SBDataStorage
{
	// 
	// TElCustomDataStorageObject
	// 
	public class TElCustomDataStorageObject : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElCustomDataStorageSecurityHandler FHandler;
		protected internal string FName;
		protected internal bool FSecured;
		protected internal long FRawSize;
		protected internal object FTagObj;
		/// <summary>
		/// Adds this object to the list without checking whether it is already there.
		/// </summary>
		protected internal void AddToList(TElDataStorageObjectList List)
		{
			List.Add(this);
		}

		/// <summary>
		/// Does nothing when the object is not in the list, because IndexOf gives -1 in that case.
		/// </summary>
		protected internal void HideInList(TElDataStorageObjectList List)
		{
			int Index;
			Index = List.FList.IndexOf(this);
			if (Index >= 0)
			{
				List.Hide(Index);
			}
		}

		/// <summary>
		/// RawSize starts at -1 to mean unknown, the same convention as Size in the S3 object.
		/// </summary>
		public TElCustomDataStorageObject() : base()  
		{
			FHandler = null;
			FName = "";
			FSecured = false;
			FRawSize = -1;
		}

		/// <summary>
		/// The object owns its handler and frees it when destroyed, so a handler must not be shared
		/// between live objects.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FHandler;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FHandler = (TElCustomDataStorageSecurityHandler)TempObj;
			base.Destroy();
		}

		/// <summary>
		/// Copies only the base fields. The handler stays with the original object, which matches
		/// the ownership rule in Destroy.
		/// </summary>
		public virtual void Assign(TElCustomDataStorageObject Source)
		{
			FName = Source.Name;
			FSecured = Source.FSecured;
			FRawSize = Source.FRawSize;
		}

		/// <summary>
		/// Builds a plain base object and copies the same three fields that Assign copies.
		/// Subclasses override this to keep their own type.
		/// </summary>
		public virtual TElCustomDataStorageObject Clone()
		{
			TElCustomDataStorageObject Result;
			Result = new TElCustomDataStorageObject();
			Result.FName = FName;
			Result.FSecured = FSecured;
			Result.FRawSize = FRawSize;
			return Result;
		}

		public TElCustomDataStorageSecurityHandler Handler { get { return FHandler; } }

		public string Name { get { return FName; } }

		public bool Secured { get { return FSecured; } }

		public long RawSize { get { return FRawSize; } }

		/// <summary>
		/// A free slot for caller data. Assign and Clone never copy it.
		/// </summary>
		public object Tag { get { return FTagObj; } set { FTagObj = value; } }

	}
}
