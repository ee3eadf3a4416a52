/*
 * Holds tokenizer mode shortcuts and the message text for inserting into a sorted list.
 */
using System;
using SBConstants;
using SBUtils;

namespace SBStringList
{
	// TSBTokenizerMode stands in SBCMS/SBCMS.cs (same members and values).

	public static class __Global
	{
		/// <summary>
		/// These constants make the enum members available as __Global.tAll, tNext and tRest.
		/// </summary>
		public const TSBTokenizerMode tAll = SBStringList.TSBTokenizerMode.tAll;
		public const TSBTokenizerMode tNext = SBStringList.TSBTokenizerMode.tNext;
		public const TSBTokenizerMode tRest = SBStringList.TSBTokenizerMode.tRest;
		internal const String SSortedListError = "Insertion not allowed on sorted list. Use Add instead.";
	}
}
