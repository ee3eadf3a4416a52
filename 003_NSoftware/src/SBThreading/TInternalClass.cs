/*
 * Critical section built on Monitor over a private object. Each Acquire needs a matching Release
 * on the same thread.
 */
using System;
using System.Threading;

namespace SBThreading
{
	public class TElCriticalSection
	{
		public TElCriticalSection()
		{
			FObj = new object();
		}
		
		public void  Acquire()
		{
			Monitor.Enter(FObj);
		}
		
		public void  Release()
		{
			Monitor.Exit(FObj);
		}
		
		private System.Object FObj;
	}
	public class Unit : __Global
    {
	}
	public class __Global
	{
		public static void Sleep(int Milliseconds)
		{
			Thread.Sleep(Milliseconds);
		}
	}
}
