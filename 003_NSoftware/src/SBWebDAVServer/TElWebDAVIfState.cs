/*
 * Holds one condition for a resource: a state type, a boolean flag and a string value, all set
 * once by the constructor and exposed through get-only properties, and stored and freed by
 * TElWebDAVIfResource.
 */
using System;

using SBBaseClasses;
using SBWebDAVCommon;

namespace SBWebDAVServer
{
	public class TElWebDAVIfState : TSBDisposableBase, IDisposable
	{
		protected internal TSBWebDAVIfStateType FType;
		protected internal bool FCondition;
		protected internal string FValue;

		public TElWebDAVIfState(TSBWebDAVIfStateType AType, bool Condition, string Value) : base()
		{
			FType = AType;
			FCondition = Condition;
			FValue = Value;
		}

		public override void Destroy()
		{
			this.FValue = "";
			base.Destroy();
		}

		public TSBWebDAVIfStateType AType
		{
			get
			{
				return FType;
			}
		}

		public bool Condition
		{
			get
			{
				return FCondition;
			}
		}

		public string Value
		{
			get
			{
				return FValue;
			}
		}
	}
}
