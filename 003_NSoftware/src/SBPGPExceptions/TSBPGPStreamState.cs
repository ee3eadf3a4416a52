namespace SBPGPExceptions
{
	/// <summary>
	/// Values of the PGP streams' FState field: 0 is the initial state set by the streams, 1 work
	/// in progress, 255 finished (the value the base stream waits for).
	/// </summary>
	public static class TSBPGPStreamState
	{
		public const int stsInProgress = 1;
		public const int stsProcessing = 2;
		public const int stsFinished = 255;
	}
}
