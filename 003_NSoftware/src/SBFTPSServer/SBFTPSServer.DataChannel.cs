using System;

namespace SBFTPSServer
{
	/// <summary>Unit globals of the FTPS server.</summary>
	public class __Global
	{
		internal static long G_TickCounter = 0;

		/// <summary>Counts the server's data-connection requests; always lets them go on.</summary>
		internal static bool TickCounter()
		{
			G_TickCounter++;
			return true;
		}
	}

	public partial class TElFTPSServer
	{
		/// <summary>
		/// PORT h1,h2,h3,h4,p1,p2 (RFC 959 4.1.2): address h1.h2.h3.h4, port p1*256+p2, each
		/// number 0..255; the data-port handler decides whether the server can use it (else 425).
		/// Refused after EPSV ALL (RFC 2428 4) as EPRT is.
		/// </summary>
		protected internal virtual void ProcessCommandPort(string Param)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "FTPSServer", "SBFTPSServer", "TElFTPSServer", "ProcessCommandPort", "Param: " + Param);
			if (!FAuthenticated)
			{
				SendCommandReply("PORT", "", 530);
				return;
			}
			if (FExtPassiveOnly)
			{
				SendCommandReply("PORT", "", 550);
				return;
			}
			if (SBStrUtils.__Global.StringIsEmpty(Param))
			{
				SendCommandReply("PORT", "", 501);
				return;
			}
			if (SBUtils.__Global.GetTimeLen() != 1 && !__Global.TickCounter())
			{
				SendCommandReply("PORT", "", 421);
				Close();
				return;
			}
			string[] Parts = Param.Trim().Split(',');
			int[] N = new int[6];
			bool Valid = Parts.Length == 6;
			for (int i = 0; Valid && i < 6; i++)
			{
				string P = Parts[i].Trim();
				Valid = (P.Length > 0) && (P.Length <= 3) && SBStrUtils.__Global.TryStrToInt(P, out N[i]) && (N[i] >= 0) && (N[i] <= 255);
			}
			if (!Valid)
			{
				SendCommandReply("PORT", "", 501);
				return;
			}
			string Address = N[0] + "." + N[1] + "." + N[2] + "." + N[3];
			int Port = N[4] * 256 + N[5];
			bool Result = false;
			if (FOnDataPortChange != null)
				FOnDataPortChange(this, Address, Port, ref Result);
			if (!Result)
				SendCommandReply("PORT", "", 425);
			else
			{
				FPassiveMode = false;
				SendCommandReply("PORT", "", 200);
			}
		}

		/// <summary>
		/// Reads what the host has on the data connection: into the TLS input spool while the data
		/// channel is (becoming) encrypted, else into the plain input spool an upload takes from.
		/// </summary>
		protected internal void ReceiveData()
		{
			if (FOnDataReceive == null)
				return;
			int Max = (FTransferBlockSize > 0) ? FTransferBlockSize : 262144;
			if (((FTmpBuffer != null) ? FTmpBuffer.Length : 0) < Max)
				SBUtils.__Global.SetLength(ref FTmpBuffer, Max);
			int Written = 0;
			FOnDataReceive(this, ref FTmpBuffer, Max, out Written);
			if (Written <= 0)
				return;
			bool ToTLS = FDataChannelEncrypted || (FDataChannelStatus == TSBFTPSInternalConnectionStatus.fcisEstablishingSSL);
			if (ToTLS)
				AppendSpool(ref FDataInSSLSpool, ref FDataInSSLSpoolLen, FTmpBuffer, Written);
			else
				AppendSpool(ref FDataInSpool, ref FDataInSpoolLen, FTmpBuffer, Written);
		}

		/// <summary>
		/// One block of download data from the host (OnTransferDataNeeded) into the transfer spool,
		/// then on to the output spool (CR LF lines in ASCII mode); the host calls
		/// TransferDataFinished when its source is dry. Progress goes to OnTransferProgress, whose
		/// Abort flag aborts the transfer.
		/// </summary>
		protected internal void TransferDataNeeded()
		{
			if (FOnTransferDataNeeded == null)
				return;
			int Max = (FTransferBlockSize > 0) ? FTransferBlockSize : 262144;
			if (((FTmpBuffer != null) ? FTmpBuffer.Length : 0) < Max)
				SBUtils.__Global.SetLength(ref FTmpBuffer, Max);
			int Written = 0;
			FOnTransferDataNeeded(this, ref FTmpBuffer, Max, out Written);
			if (Written > 0)
				AppendSpool(ref FTransferSpool, ref FTransferSpoolLen, FTmpBuffer, Written);
			ProcessTransferData(FTransferDataFinished);
			if (FTransferDataFinished)
			{
				FTransferSize = FTransferProgress;
				FTransferSizeKnown = true;
			}
			if (FOnTransferProgress != null)
			{
				bool Abort = false;
				FOnTransferProgress(this, FTransferProgress, FTransferSizeKnown ? FTransferSize : 0, ref Abort);
				if (Abort)
					FTransferAborted = true;
			}
		}

		private static void AppendSpool(ref byte[] Spool, ref int SpoolLen, byte[] Data, int Count)
		{
			int NewLen = SpoolLen + Count;
			if (((Spool != null) ? Spool.Length : 0) < NewLen)
				SBUtils.__Global.SetLength(ref Spool, (int)SBUtils.__Global.Max((long)NewLen, (long)(((Spool != null) ? Spool.Length : 0) + 16384)));
			SBUtils.__Global.SBMove(Data, 0, Spool, SpoolLen, Count);
			SpoolLen = NewLen;
		}
	}
}
