/*
 * Pairs two indices into an SSL object's CipherSuitePriorities and sorts these pairs. Higher
 * public-index priority comes first, and ties go to the lower private-index priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SBSSLClient
{
	internal class TElCipherSuiteSortHelper
	{
		protected internal SBSSLCommon.TElSSLClass FSSLClass;
		
		protected internal int FPublicIndex;
		
		protected internal int FPrivateIndex;
		
		public TElCipherSuiteSortHelper(int PublicIndex, int PrivateIndex, SBSSLCommon.TElSSLClass Obj)
		{
			FSSLClass = Obj;
			FPublicIndex = PublicIndex;
			FPrivateIndex = PrivateIndex;
		}
	}
	
	internal class TCipherSuiteSortFuncClass : IComparer
	{
		public int Compare(System.Object X, System.Object Y)
		{
			TElCipherSuiteSortHelper XX = X as TElCipherSuiteSortHelper;
			TElCipherSuiteSortHelper YY = Y as TElCipherSuiteSortHelper;
			
			// Y minus X sorts in descending order: public priorities 5 for X and 3 for Y give -2,
			// so X comes first.
			int result = YY.FSSLClass.CipherSuitePriorities[YY.FPublicIndex] - XX.FSSLClass.CipherSuitePriorities[XX.FPublicIndex];
			if (result == 0)
			{
				// For ties the order is reversed, so X minus Y puts the lower private priority
				// first.
				result = XX.FSSLClass.CipherSuitePriorities[XX.FPrivateIndex] - YY.FSSLClass.CipherSuitePriorities[YY.FPrivateIndex];
			}
			
			return result;
		}
	}
	public class Unit : __Global
    {
	}
}
