/*
 * Represents a PGP user ID whose name is kept in an owned user ID packet entity. It adds
 * name-based matching on top of the shared signature and trust handling, and ignores name changes
 * while read-only.
 */
using SBPGPEntities;
using SBPGPExceptions;
using SBUtils;
namespace SBPGPKeys
{
	public class TElPGPUserID : TElPGPCustomUser
	{
		protected internal TElPGPUserIDEntity FPacket;

		protected internal override bool IsValidSignature(TElPGPSignature Signature)
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// Matches only when the source is also a user ID with an equal name; any other user type
		/// gives false.
		/// </summary>
		protected internal override bool Compare(TElPGPCustomUser Source)
		{
			TElPGPUserID _this = this;
			bool Result = false;
			if (!(Source is TElPGPUserID))
				return Result;
			if ((Source as TElPGPUserID).Name == _this.Name)
				Result = true;
			return Result;
		}

		protected internal string GetName()
		{
			string Result = FPacket.Name;
			return Result;
		}

		protected internal void SetName(string Name)
		{
			if (!FReadOnly)
				FPacket.Name = Name;
		}

		public TElPGPUserID() : base()
		{
			FPacket = new TElPGPUserIDEntity();
		}
		/// <summary>
		/// Frees the packet before the base releases signatures and trust.
		/// </summary>
		public override void Destroy()
		{
			object o = FPacket;
			SBUtils.__Global.FreeAndNil(ref o);
			FPacket = (TElPGPUserIDEntity)(o);
			base.Destroy();
		}

		/// <summary>
		/// The base copy of signatures, trust and read-only flag runs before the type check. A
		/// source that is not a user ID therefore throws only after those have been copied.
		/// </summary>
		public override void Assign(TElPGPCustomUser Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPUserID))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FPacket.Assign((Source as TElPGPUserID).FPacket);
		}

		public override void AssignTo(TElPGPCustomUser Dest)
		{
			base.AssignTo(Dest);
			if (!(Dest is TElPGPUserID))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPUserID).Assign(this);
		}

		public string Name
		{
			get
			{
				TElPGPUserID _this = this;
				return _this.GetName();
			}

			set
			{
				TElPGPUserID _this = this;
				_this.SetName(value);
			}
		}

		public TElPGPTrust Trust
		{
			get
			{
				return FTrust;
			}
		}
	}
}
