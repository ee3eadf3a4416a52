using System;

namespace SBPGP
{
	// Input side of a processing unit: bytes written to it go to the input spool and are pumped
	// through the handler the spool's first message asks for (CreateProcessingStream); the handler's
	// output collects in the output spool for Read.
	public partial class TElPGPProcessingUnit
	{
		protected internal SBLists.TSBDisposableObjectList FOnePassPackets;

		private static void Append(ref byte[] Spool, ref int SpoolLen, byte[] Buffer, int Index, int Size)
		{
			if (Size <= 0)
				return;
			int Cap = Spool == null ? 0 : Spool.Length;
			if (Cap < SpoolLen + Size)
				Array.Resize(ref Spool, Math.Max(SpoolLen + Size, Cap * 2));
			Array.Copy(Buffer, Index, Spool, SpoolLen, Size);
			SpoolLen += Size;
		}

		protected internal void StreamWrite(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			Append(ref FOutputSpool, ref FOutputSpoolLen, Buffer, Index, Size);
		}

		/// <summary>
		/// Adds Size input bytes and runs the handlers while they make progress: a handler that
		/// finished (signature packets before or after the data) is followed by the next one the
		/// spool starts; the unit stops taking input once it has finished.
		/// </summary>
		public void Write(byte[] Buffer, int Index, int Size)
		{
			Append(ref FInputSpool, ref FInputSpoolLen, Buffer, Index, Size);
			while (!FFinished)
			{
				if (FStream == null)
				{
					if (FInputSpoolLen == 0)
						break;
					FStream = CreateProcessingStream();
					if (FStream == null)
						break;
				}
				SBPGPStreams.TElPGPStream Current = FStream;
				int InBefore = FInputSpoolLen;
				int OutBefore = FOutputSpoolLen;
				Current.DataAvailable();
				if (FStream != Current)
					continue;
				if ((FInputSpoolLen == InBefore) && (FOutputSpoolLen == OutBefore))
					break;
			}
		}
	}
}
