/*
 * Resolves the function calls and variable lookups that an expression evaluator asks for.
 * TElExpressionEvaluator answers both by invoking the attached OnFunctionCall or OnGetVariable
 * handler, and returns null when no handler is attached. TElBuiltinExpressionEvaluator overrides
 * both lookups. It first handles a fixed set of date, string and numeric function names and its
 * own dictionary of variables, and only falls back to the handler-based base class when neither
 * applies.
 */
using System;
using System.Collections.Generic;

using SBDictionary;
using SBBaseClasses;
using SBUtils;

namespace SBExprEval
{
	public class TElBuiltinExpressionEvaluator : TElExpressionEvaluator
	{
		/// <summary>
		/// Variables consulted before any OnGetVariable handler; created in the constructor and
		/// released in Destroy.
		/// </summary>
		private TElDictionary FVarList;

		private object HandleRound(object[] Arguments)
		{
			if ((Arguments == null ? 0 : Arguments.Length) != 1)
			{
				throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Round");
			}
			// Unboxing needs a boxed Double, so a boxed int argument throws InvalidCastException.
			// Math.Round rounds midpoints to even (2.5 gives 2, 3.5 gives 4) before the cast to
			// int.
			return (int)Math.Round((Double)(Arguments[0]));
		}

		private object HandleTrunc(object[] Arguments)
		{
			if ((Arguments == null ? 0 : Arguments.Length) != 1)
			{
				throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Trunc");
			}
			// Truncation goes toward zero: -2.7 gives -2 and 2.7 gives 2.
			return (int)Math.Truncate((Double)(Arguments[0]));
		}

		private object HandleAbs(object[] Arguments)
		{
			if ((Arguments == null ? 0 : Arguments.Length) != 1)
			{
				throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "Abs");
			}
			// Unlike Round and Trunc, the result stays a Double.
			return Math.Abs((Double)(Arguments[0]));
		}

		private object HandleDateBefore(object[] Arguments)
		{
			DateTime A = DateTime.MinValue, B = DateTime.MinValue;

			// ExtractDateParams fills A and B from Arguments.
			__Global.ExtractDateParams(Arguments, "DateBefore", ref A, ref B);
			return SBUtils.__Global.DateTimeBefore(A, B);
		}

		private object HandleDateAfter(object[] Arguments)
		{
			DateTime A = DateTime.MinValue, B = DateTime.MinValue;

			__Global.ExtractDateParams(Arguments, "DateAfter", ref A, ref B);
			return SBUtils.__Global.DateTimeAfter(A, B);
		}

		private object HandleDateDiff(object[] Arguments)
		{
			DateTime A = DateTime.MinValue, B = DateTime.MinValue;

			__Global.ExtractDateParams(Arguments, "DateDiff", ref A, ref B);
			// Whichever date is later is the one subtracted from, so the TimeSpan is never
			// negative and is the same for (A, B) as for (B, A).
			if (A > B)
			{
				return A - B;
			}
			else
			{
				return B - A;
			}
		}

		private object HandleStringContains(object[] Arguments)
		{
			String Source, SubStr;

			// Only fewer than two arguments is rejected; any arguments after the second are
			// ignored.
			if ((Arguments == null ? 0 : Arguments.Length) < 2)
			{
				throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "StringContains");
			}
			// A non-string argument becomes null through the as cast instead of throwing here.
			Source = Arguments[0] as String ;
			SubStr = Arguments[1] as String ;
			return SBStrUtils.__Global.StringIndexOf(Source, SubStr) >= 0;
		}

		private object HandleStringIndexOf(object[] Arguments)
		{
			String Source, SubStr;

			if ((Arguments == null ? 0 : Arguments.Length) < 2)
			{
				throw new EElExprCalcError(null, "Wrong number of parameters, passed to %s", "StringIndexOf");
			}
			Source = Arguments[0] as String ;
			SubStr = Arguments[1] as String ;
			return SBStrUtils.__Global.StringIndexOf(Source, SubStr) - 0;
		}

		protected internal override object GetFunctionResult(String ObjectName, String Name, object[] Arguments)
		{
			String LName;
			Object Result = null;

			// Upper-casing makes the match case-insensitive, so "round", "Round" and "ROUND" all
			// select the built-in. The base receives the original Name, not LName.
			LName = SBStrUtils.__Global.StringToUpper(Name);
			if (LName == "DATEBEFORE")
			{
				Result = HandleDateBefore(Arguments);
			}
			else if (LName == "DATEAFTER")
			{
				Result = HandleDateAfter(Arguments);
			}
			else if (LName == "DATEDIFF")
			{
				Result = HandleDateDiff(Arguments);
			}
			else if (LName == "STRINGCONTAINS")
			{
				Result = HandleStringContains(Arguments);
			}
			else if (LName == "STRINGINDEXOF")
			{
				Result = HandleStringIndexOf(Arguments);
			}
			else if (LName == "TRUNC")
			{
				Result = HandleTrunc(Arguments);
			}
			else if (LName == "ROUND")
			{
				Result = HandleRound(Arguments);
			}
			else if (LName == "ABS")
			{
				Result = HandleAbs(Arguments);
			}
			else if (!SBStrUtils.__Global.StringIsEmpty(LName))
			{
				Result = base.GetFunctionResult(ObjectName, Name, Arguments);
			}
			return Result;
		}

		protected internal override object GetVariableValue(String ObjectName, String Name, object[] Index)
		{
			object GetVariableValueTemp = default(object);
			Object V = null;

			// An entry in the dictionary shadows whatever a handler would return for the same
			// name; the lookup uses Name exactly as given.
			if (FVarList.TryGetValue(Name, ref V))
			{
				GetVariableValueTemp = V;
			}
			else
			{
				GetVariableValueTemp = base.GetVariableValue(ObjectName, Name, Index);
			}
			return GetVariableValueTemp;
		}

		public TElBuiltinExpressionEvaluator()
		{
			FVarList = new TElDictionary();
		}

		public override void Destroy()
		{
			{
				// FreeAndNil takes its argument by object reference, hence the temporary; the
				// dictionary is released before base cleanup.
				object tempObj = FVarList;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FVarList = (TElDictionary)tempObj;
			}
			base.Destroy();
		}

		/// <summary>
		/// Returns the live dictionary, so entries added through it are seen by later variable
		/// lookups.
		/// </summary>
		public TElDictionary Variables
		{
			get
			{
				return FVarList;
			}
		}
	}

	public class TElExpressionEvaluator : TElCustomExpressionEvaluator
	{
		/// <summary>
		/// Multicast delegates; when several handlers are attached, invocation yields the return
		/// value of the last one.
		/// </summary>
		protected TElExprGetVariableEvent FOnGetVariable;
		protected TElExprFunctionCallEvent FOnFunctionCall;

		/// <summary>
		/// Returns null when no function-call handler is attached.
		/// </summary>
		protected internal override object GetFunctionResult(string ObjectName, string Name, object[] Arguments)
		{
			object GetFunctionResultTemp = default(object);
			if (FOnFunctionCall != null)
			{
				GetFunctionResultTemp = FOnFunctionCall(this, ObjectName, Name, Arguments);
			}
			else
			{
				GetFunctionResultTemp = null;
			}
			return GetFunctionResultTemp;
		}

		protected internal override object GetVariableValue(string ObjectName, string Name, object[] Index)
		{
			object GetVariableValueTemp = default(object);
			if (FOnGetVariable != null)
			{
				GetVariableValueTemp = FOnGetVariable(this, ObjectName, Name, Index);
			}
			else
			{
				GetVariableValueTemp = null;
			}
			return GetVariableValueTemp;
		}

		public event TElExprGetVariableEvent OnGetVariable
		{
			add
			{
				FOnGetVariable = (TElExprGetVariableEvent)Delegate.Combine(FOnGetVariable, value);
			}

			remove
			{
				FOnGetVariable = (TElExprGetVariableEvent)Delegate.Remove(FOnGetVariable, value);
			}
		}

		public event TElExprFunctionCallEvent OnFunctionCall
		{
			add
			{
				FOnFunctionCall = (TElExprFunctionCallEvent)Delegate.Combine(FOnFunctionCall, value);
			}

			remove
			{
				FOnFunctionCall = (TElExprFunctionCallEvent)Delegate.Remove(FOnFunctionCall, value);
			}
		}

		public TElExpressionEvaluator(TSBComponentBase Owner) : base(Owner)
		{

		}

		public TElExpressionEvaluator()
		{
		}
	}
}
