using System.Runtime.CompilerServices;
using System.Threading;

namespace NSoftware.Tests
{
	/// <summary>
	/// The library's threads (TElThread) run as thread-pool tasks, and the socket tests keep many of
	/// them blocked at once; a larger pool minimum lets a new listening thread start at once on a
	/// loaded 2-core machine instead of after the pool's slow growth.
	/// </summary>
	internal static class ThreadPoolSetup
	{
		[ModuleInitializer]
		internal static void Init()
		{
			ThreadPool.SetMinThreads(64, 64);
		}
	}
}
