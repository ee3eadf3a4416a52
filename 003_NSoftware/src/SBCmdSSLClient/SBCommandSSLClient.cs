/*
 * Runs a line-based command and reply exchange over the inherited SSL client connection. SendCmd
 * writes a command followed by CRLF, then GetReply pulls received bytes into FInBuffer through
 * ReadFromCtl until ReadReply can cut one complete reply off the front of that buffer. ReadReply
 * raises OnReceived for each line it scans. The full reply text is kept in FLastGotString, exposed
 * as LastReply, and its leading three-digit code is returned and checked against the caller's
 * accepted codes. Bytes received after a reply stay in FInBuffer for the next call, so replies are
 * matched to commands only by the order in which they are read. Failures raise
 * EElSSLCmdClientError.
 */
using System;

using SBStrUtils;
using SBSimpleSSL;
using SBSimpleSSLClient;
using SBReceiverSSLClient;
using SBConstants;
using SBX509;
using SBUtils;
using SBTypes;
using SBStringList;
using SBWinsock;
using SBBlackboxCrypto;
using SBCustomCertStorage;
using SBASN1Tree;
using static SBUtils.__Global;
using static SBStrUtils.__Global;

namespace SBCmdSSLClient
{
	[PopulateAsyncMethodsAttribute(true)]
	public partial class TElCommandSSLClient : SBSimpleSSL.TElSimpleSSLClient
	{
		/// <summary>
		/// Number of bytes requested per read in ReadFromCtl; it starts at 1024, and the setter
		/// ignores values below 1.
		/// </summary>
		protected int FCommandBufferSize;
		/// <summary>
		/// Complete text of the most recent reply, meaning every line with its line ending, as cut
		/// out by ReadReply.
		/// </summary>
		protected string FLastGotString;
		protected TSBSentTextDataEvent FOnSent;
		protected TSBReceivedTextDataEvent FOnReceived;
		/// <summary>
		/// Bytes received but not yet consumed as a complete reply; ReadReply removes one reply
		/// from the front and leaves anything after it for the next reply.
		/// </summary>
		protected byte[] FInBuffer;

		/// <summary>
		/// Blocks until one complete reply is buffered, then returns its code. Each failed
		/// ReadReply is followed by one more read, so the loop ends only when ReadReply finds a
		/// reply or a read or ReadReply throws. The code comes from the first three characters of
		/// the whole reply; for a multi-line reply these are the first line's digits, which
		/// ReadReply has compared with the last line's code when the first line carries one.
		/// </summary>
		protected short GetReply()
		{
			string s;
			while (!ReadReply(out s))
				this.ReadFromCtl(false);
			this.FLastGotString = s;

			ReleaseString(ref s);
			// A reply shorter than four characters cannot hold a three-digit code plus a
			// separator, so it is rejected.
			if (StringLength(FLastGotString) < 4)
				throw new EElSSLCmdClientError(165889, "Invalid server reply");

			s = this.FLastGotString.Substring(0, 3);
			short result = (short)StrToIntDef(s, -1);
			ReleaseString(ref s);
			// StrToIntDef yields the default -1 when the three characters do not parse, for
			// example "ab1", which lands here.
			if (result < 0)
				throw new EElSSLCmdClientError(165889, result, "Invalid server reply");
			return result;
		}

		/// <summary>
		/// Reads up to FCommandBufferSize bytes into a temporary buffer and appends them to the end
		/// of FInBuffer, so earlier unconsumed bytes keep their place in front.
		/// </summary>
		protected void ReadFromCtl(bool AllowZero)
		{
			byte[] intBuf = null;
			try
			{
				SetLength(ref intBuf, this.FCommandBufferSize);

				// The value left in readed after ReceiveData is what the append below uses as the
				// number of new bytes.
				int readed = this.FCommandBufferSize;
				ReceiveData(ref intBuf, ref readed, false);

				int offs = Length(this.FInBuffer);
				SetLength(ref this.FInBuffer, offs + readed);
				SBMove(intBuf, 0, this.FInBuffer, offs, readed);
			}
			finally
			{
				// The temporary buffer is released even when ReceiveData throws.
				ReleaseArray(ref intBuf);
			}
		}

		/// <summary>
		/// Tries to cut one complete reply from the start of FInBuffer without reading from the
		/// network. A line runs to the next CRLF after start, and to a bare LF only when no CRLF
		/// remains. A reply ends at the first line of four or more bytes whose leading three
		/// characters parse to a positive code and whose fourth byte is a space. Returns false,
		/// leaving FInBuffer as it is, while that final line has not fully arrived.
		/// </summary>
		protected bool ReadReply(out string ReplyString)
		{
			bool result = false;
			ReplyString = EmptyString;

			// Under four bytes there is no reply to find yet, so the caller must read more.
			if (Length(this.FInBuffer) < 4)        
				return result;
			
			// orLen keeps the first line's code, and multiple is true only while the first line is
			// examined; a later final line must carry the same code.
			int orLen = -1;
			bool multiple = true;
			int start = 0, pos = -1;
			for (;;)
			{
				pos = SBPos(SBConstants.__Global.CRLFByteArray, this.FInBuffer, start);
				if (pos >= 0)
					pos += 2;
				else
				{
					pos = SBPos(SBConstants.__Global.LFByteArray, this.FInBuffer, start);
					if (pos >= 0)
						pos++;
					else
						return result;
				}

				// Once a line end has been found, a buffer of more than 8192 bytes is rejected as
				// a whole, whatever the length of each line.
				if (Length(this.FInBuffer) > 8192)
					throw new EElSSLCmdClientError(165889, "Invalid server reply");
            
				// Each scanned line, terminator included, goes to OnReceived.
				byte[] smartmove = SBCopy(FInBuffer, start, pos - start);

				this.DoReceived(smartmove);
				ReleaseArray(ref smartmove);

				// Worked example: for "250-a" CRLF "250 ok" CRLF, the first line ends at pos 7,
				// sets orLen to 250 and continues because its fourth byte is '-'. The second line
				// ends at pos 15, has a space after 250 and matches orLen, so the loop breaks with
				// pos 15.
				if (pos - start >= 4)
				{
					string repCodeStr = StringOfBytes(this.FInBuffer, start, 3);
					int repCode = StrToIntDef(repCodeStr, -1);
					ReleaseString(ref repCodeStr);
					// A code of zero or an unparsable prefix (-1) makes the line a continuation
					// line even when a space follows it.
					if (repCode > 0)
					{
						if (multiple)
							orLen = repCode;
						if (this.FInBuffer[start + 3] == 32 /* ' ' */)
						{
							// If the first line had no usable code, orLen is still -1 here, so any
							// later final line fails this check.
							if ((!multiple) && (orLen != repCode))
								throw new EElSSLCmdClientError(165889, repCode, "Invalid server reply");
							break;
						}
					}
				}
				multiple = false;
				start = pos;
			}

			// The reply text spans every scanned line from index 0, not only the final line.
			ReplyString = StringOfBytes(this.FInBuffer, 0, pos);

			// Bytes past the reply are moved into a new buffer so the next ReadReply starts at a
			// reply boundary.
			if (pos < this.FInBuffer.Length)
			{
				byte[] newBuf = SBCopy(FInBuffer, pos, Length(FInBuffer) - pos);
				ReleaseArray(ref this.FInBuffer);
				this.FInBuffer = newBuf;
				newBuf = null;
			} else
				ReleaseArray(ref this.FInBuffer);

			result = true;
			return result;
		}

		/// <summary>
		/// Zero or negative sizes are ignored and the previous size stays, so ReadFromCtl never
		/// requests an empty buffer.
		/// </summary>
		protected void SetCommandBufferSize(int Value)
		{
			if (Value > 0)
				this.FCommandBufferSize = Value;
		}

		/// <summary>
		/// An empty code list accepts every reply; otherwise Reply must equal one of the listed
		/// codes.
		/// </summary>
		protected bool CheckReply(short Reply, short[] AcceptCodes)
		{
			bool result = true;
			if (Length(AcceptCodes) == 0)
				return result;

			if (AcceptCodes != null)
			{
				for (int i = 0; i < AcceptCodes.Length; i++)
				{
					if (Reply == AcceptCodes[i])
						return result;
				}
            }

            result = false;
			return result;
		}
		
		protected int CommandBufferSize
		{
			get { return this.FCommandBufferSize; }
			set { SetCommandBufferSize(value); }
		}

		public TElCommandSSLClient()
			: base()
		{
			this.FCommandBufferSize = 1024;
		}

		/// <summary>
		/// Releases the pending input bytes and the last reply before calling the base Destroy.
		/// </summary>
		public override void Destroy()
		{
			ReleaseArray(ref this.FInBuffer);
			ReleaseString(ref this.FLastGotString);
			base.Destroy();
        }

        /// <summary>
        /// Sends a command to the server and awaits its reply.
        /// </summary>
        /// <param name="Command">
        /// Variable of <b>String</b> type passing command to be sent to the server. 
        /// </param>
        /// <param name="AcceptCodes">
        /// An array of <b>Integers</b> containing reply codes that are to be considered as valid.
        /// </param>
        /// <returns>
        /// Server's reply code.
        /// </returns>
        public short SendCmd(string Command, short[] AcceptCodes)
        {
            // The check comes before the write, so a command is not sent when Active is false.
            if (!this.Active)
                throw new EElSSLCmdClientError(73739, "Connection not present");

            byte[] cmdStr = null;
            try
            {
                // Command is passed without a line terminator; CRLF is added here.
                cmdStr = BytesOfString(Command + "\r\n");
                this.SendData(cmdStr);
                // OnSent receives the same bytes, terminator included, after SendData returns.
                this.DoSent(cmdStr);
            }
            finally
            {
            	ReleaseArray(ref cmdStr);
            }

            // The reply is read after the finally block, so a send that throws skips it and the
            // exception leaves SendCmd.
            short result = this.GetReply();
            // On a rejected code, the error message carries both the command and the full reply
            // text, and the code is passed as the supplementary error value.
            if (!CheckReply(result, AcceptCodes))
                throw new EElSSLCmdClientError(165889, result, "Unaccepted server reply.\r\nCommand: %s\r\nReply: %s", Command, FLastGotString);
            
            return result;
        }

        public string LastReply { get { return FLastGotString; } }

		/// <summary>
		/// Handlers are chained with Delegate.Combine, so several can be attached; DoSent calls
		/// them in attach order with the raw command bytes.
		/// </summary>
		public event TSBSentTextDataEvent OnSent { add { FOnSent = (TSBSentTextDataEvent)Delegate.Combine(FOnSent, value); } remove { FOnSent = (TSBSentTextDataEvent)Delegate.Remove(FOnSent, value); } } 
		protected void DoSent(byte[] Text)
		{
			if (FOnSent != null) FOnSent(this, Text);
		}

		/// <summary>
		/// Handlers get each received line as raw bytes, including its line ending, as ReadReply
		/// scans it.
		/// </summary>
		public event TSBReceivedTextDataEvent OnReceived { add { FOnReceived = (TSBReceivedTextDataEvent)Delegate.Combine(FOnReceived, value); } remove { FOnReceived = (TSBReceivedTextDataEvent)Delegate.Remove(FOnReceived, value); } }
		protected void DoReceived(byte[] Text)
		{
			if (FOnReceived != null) FOnReceived(this, Text);
		}
    }

	/// <summary>
	/// Exception type raised by the command client; each constructor forwards its arguments
	/// unchanged to the matching EElSimpleSSLClientError constructor.
	/// </summary>
	public class EElSSLCmdClientError : SBSimpleSSL.EElSimpleSSLClientError
	{
		public EElSSLCmdClientError(string AMessage)
			: base(AMessage)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLCmdClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
