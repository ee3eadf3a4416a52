/*
 * Base for authenticators with a start/continue flow: StartAuthentication returns the first state
 * from CreateFirstState, and ContinueAuthentication passes a later state to ProcessState and keeps
 * the result for LastAuthResult.
 */
using SBDC;
using SBBaseClasses;

namespace SBDCAuth
{
	public class TElCustomAuthenticator : TSBComponentBase
	{
		protected TSBAuthResult FLastAuthResult;

		/// <summary>
		/// The default yields no state; subclasses override it.
		/// </summary>
		protected virtual TElDCAsyncState CreateFirstState(byte[] Data)
		{
			TElDCAsyncState Result = null;
			return Result;
		}

		protected virtual TSBAuthResult ProcessState(TElDCAsyncState State, ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken)
		{
			TSBAuthResult Result = TSBAuthResult.arFailure;
			NextState = null;
			return Result;
		}

		public TElCustomAuthenticator()
			: base()
		{
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public TElDCAsyncState StartAuthentication()
		{
			// Passes an empty array rather than null.
			TElDCAsyncState Result = CreateFirstState(SBUtils.__Global.EmptyArray());
			return Result;
		}

		public TElDCAsyncState StartAuthentication(byte[] Data)
		{
			TElDCAsyncState Result = CreateFirstState(Data);
			return Result;
		}

		public TSBAuthResult ContinueAuthentication(TElDCAsyncState State, ref TElDCAsyncState NextState, ref TElDCAuthToken AuthToken)
		{
			TSBAuthResult Result = ProcessState(State, ref NextState, ref AuthToken);
			// If ProcessState throws, this line is skipped and FLastAuthResult keeps its earlier
			// value.
			FLastAuthResult = Result;
			return Result;
		}

		public TSBAuthResult LastAuthResult
		{
			get
			{
				return FLastAuthResult;
			}
		}
	}
}
