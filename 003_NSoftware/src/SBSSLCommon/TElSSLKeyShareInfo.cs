/*
 * Carries the key exchange algorithm and the private and public values of one generated key share.
 * A value of -1 in FKexAlgorithm marks the undefined state, which Reset sets and IsUndefined
 * tests.
 */
using SBUtils;
using SBBaseClasses;
using static SBUtils.__Global;

namespace SBSSLCommon
{
	public class TElSSLKeyShareInfo : TSBDisposableBase
	{
		protected internal int FKexAlgorithm;

		protected internal byte[] FPrivateValue;

		protected internal byte[] FPublicValue;

		public TElSSLKeyShareInfo() : base()
		{

			// Starting from Reset means a new instance reports IsUndefined until KexAlgorithm is
			// set.
			Reset();
		}

		public override void Destroy()
		{
			ReleaseArray(ref FPrivateValue);
			ReleaseArray(ref FPublicValue);

			base.Destroy();
		}

		public void Assign(TElSSLKeyShareInfo Source)
		{
			FKexAlgorithm = Source.FKexAlgorithm;
			FPrivateValue = (CloneArray(Source.FPrivateValue));
			FPublicValue = (CloneArray(Source.FPublicValue));
		}

		public void Reset()
		{
			FKexAlgorithm = -1;
			FPrivateValue = EmptyArray();
			FPublicValue = EmptyArray();
		}

		public bool IsUndefined()
		{
			bool ksvResult = FKexAlgorithm == -1;
			return ksvResult;
		}

		public int KexAlgorithm
		{
			get
			{
				return FKexAlgorithm;
			}
			set
			{
				FKexAlgorithm = value;
			}
		}

		public byte[] PrivateValue
		{
			get
			{
				return FPrivateValue;
			}
			// Unlike Assign, these setters store the given array reference directly, without
			// calling CloneArray.
			set
			{
				FPrivateValue = value;
			}
		}

		public byte[] PublicValue
		{
			get
			{
				return FPublicValue;
			}
			set
			{
				FPublicValue = value;
			}
		}
	}
}
