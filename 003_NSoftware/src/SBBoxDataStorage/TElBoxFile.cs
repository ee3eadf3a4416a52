/*
 * Represents a Box file on top of the shared storage object, adding a SHA-1, a version number and
 * a comments collection. Load runs the base Load first and then reads the file-specific keys. It
 * stores the comment count but only clears the comment items, never fills them. Reads and writes
 * go to the storage from GetStorage. MetaClass lets the storage create TElBoxFile instances
 * through @new.
 */
using System;
using System.IO;

using System.Security.Cryptography.X509Certificates;

using SBUtils;
using SBConstants;
using SBDataStorage;
using SBJSON;
using SBBaseClasses;

namespace SBBoxDataStorage
{
	public class TElBoxFile: TElBoxDataStorageObject
	{
		protected internal TElBoxComments FComments;
		protected internal string FSha1;
		protected internal string FVersionNumber;

		protected internal override void Load(TElJsonObject Data, bool Update)
		{
			base.Load(Data, Update);

			// Unlike fields that fall back to their current value, these two fall back to empty,
			// so an update without "sha1" or "version_number" empties them.
			FSha1 = Data.GetStringValue("sha1", SBStrUtils.__Global.EmptyString);
			FVersionNumber = Data.GetStringValue("version_number", SBStrUtils.__Global.EmptyString);

			// The item list is emptied only on a full load. The count below is always overwritten:
			// "comment_count": 3 gives FCount 3 with no items loaded, and a missing key gives 0.
			if (!Update)
			{
				FComments.ClearItems();
			}

			FComments.FCount = (int)Data.GetIntegerValue("comment_count", 0);
		}

		public class MetaClass : TElBoxDataStorageObject.MetaClass
		{
			public static readonly TElBoxFile.MetaClass Instance = new TElBoxFile.MetaClass();

			protected MetaClass() : base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBoxFile);
			}

			public override object @new(TElBoxDataStorage AStorage)
			{
				return new TElBoxFile(AStorage);
			}
		}
		
		public TElBoxFile(TElBoxDataStorage AStorage) : base(AStorage)
		{
			FComments = new TElBoxComments(this);
			FSha1 = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			Object Temp = FComments;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FComments = (TElBoxComments)Temp;

			SBUtils.__Global.ReleaseString(ref FSha1);

			base.Destroy();
		}

		public override void Assign(TElCustomDataStorageObject Source)
		{
			base.Assign(Source);

			// Comments, hash and version are copied only when Source is also a TElBoxFile.
			// Otherwise only the base fields are copied.
			if (Source is TElBoxFile)
			{
				FComments.Assign(((TElBoxFile)Source).FComments);
				FSha1 = ((TElBoxFile)Source).FSha1;
				FVersionNumber = ((TElBoxFile)Source).FVersionNumber;
			}
		}

		public override TElCustomDataStorageObject Clone()
		{
			// The clone shares FStorage and gets its own comments collection from the constructor
			// before Assign copies into it.
			TElCustomDataStorageObject R = new TElBoxFile(FStorage);
			R.Assign(this);
			return R;
		}

		public void Read(Stream Data)
		{
			GetStorage().ReadObject(this, Data);
		}

		public long Read(long Offset, long Size, Stream Data)
		{
			// Result starts at 0 and ReadBlock sets it through the ref argument, which is the
			// value returned.
			long Result = 0;
			GetStorage().ReadBlock(
				this,
				Data,
				Offset,
				Size,
				ref Result);
			return Result;
		}

		public void Write(Stream Data, TElCustomDataStorageSecurityHandler Handler)
		{
			// Without a modification time, the empty date is passed on.
			Write(Data, SBUtils.__Global.EmptyDateTime(), Handler);
		}

		public void Write(Stream Data, DateTime DataModifiedAt, TElCustomDataStorageSecurityHandler Handler)
		{
			// The write parameters capture the current id, name and ETag, and are freed after the
			// call whether or not it throws.
			TElBoxWriteParams S = new TElBoxWriteParams(FID, FName, FETag, DataModifiedAt);
			try
			{
				GetStorage().DSWriteObject(
					Data,
					0,
					this,
					S,
					Handler);
			}
			finally
			{
				Object Temp = S;
				SBUtils.__Global.FreeAndNil(ref Temp);
				S = (TElBoxWriteParams)Temp;
			}
		}

		public TElBoxComments Comments
		{
			get
			{
				return FComments;
			}
		}

		public string Sha1
		{
			get
			{
				return FSha1;
			}
		}

		public string VersionNumber
		{
			get
			{
				return FVersionNumber;
			}
		}

		public override TElBoxDataStorageObject.MetaClass GetMetaClass()
		{
			return TElBoxFile.MetaClass.Instance;
		}
	}
}
