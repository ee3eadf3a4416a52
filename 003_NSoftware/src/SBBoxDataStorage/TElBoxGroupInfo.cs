/*
 * Holds a Box group's id and name, filled from JSON. TElBoxGroup extends it. Load clears the
 * object first unless Update is true, accepts null Data, and rejects any object whose "type" is
 * not "group" with error 129067. The name falls back to its current value, while the id is always
 * read from Data.
 */
using System.Security.Cryptography.X509Certificates;

using SBBaseClasses;
using SBSystem;
using SBUtils;
using SBConstants;
using SBPEM;
using SBStringList;
using SBJSON;

namespace SBBoxDataStorage
{
	public class TElBoxGroupInfo: TSBDisposableBase
	{
		protected internal string FID;

		protected internal string FName;
		
		/// <summary>
		/// This is virtual so that subclasses can reset their own state too. TElBoxGroup also
		/// clears its members.
		/// </summary>
		protected internal virtual void Clear()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			FID = SBStrUtils.__Global.EmptyString;

			SBUtils.__Global.ReleaseString(ref FName);
			FName = SBStrUtils.__Global.EmptyString;
		}
		
		protected internal virtual void Load(TElJsonObject Data, bool Update)
		{
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)
			{
				if (Data != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupInfo", "Load", "Data: " + Data.Text);
				}
			SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxGroupInfo", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
			}
			

			if (!Update)
			{
				Clear();
			}

			// Null Data is accepted. With Update false it leaves an empty object; with Update true
			// nothing changes.
			if (Data == null)
			{
				return;
			}

			// A missing type becomes an empty string and fails the comparison, so it raises the
			// same error as a wrong type.
			string PropType = Data.GetStringValue("type", SBStrUtils.__Global.EmptyString);
			if (!SBStrUtils.__Global.StringEquals(PropType, "group"))
			{
				throw new EElBoxDataStorageError(129067, "Unexpected object type: \"{0}\"; expected: \"{1}\"", PropType, "group");
			}
			SBUtils.__Global.ReleaseString(ref PropType);
			
			FID = Data.GetStringValue("id");
			// The current name is the default, so an update without a "name" key keeps it. After
			// Clear that default is empty.
			FName = Data.GetStringValue("name", FName);
		}
		
		public TElBoxGroupInfo() : base()
		{
			FID = SBStrUtils.__Global.EmptyString;
			FName = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseString(ref FName);

			base.Destroy();
		}

		/// <summary>
		/// <para>
		/// Contains group identifier.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// Applications may read this property value but must not write it.
		/// 
		/// </para>
		/// </remarks>
		public string ID
		{
			get
			{
				return FID;
			}
		}
		
		/// <summary>
		/// <para>
		/// Contains group name.
		/// </para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// Applications may read this property value but must not write it.
		/// 
		/// </para>
		/// </remarks>
		public string Name
		{
			get
			{
				return FName;
			}
		}
	}
}
