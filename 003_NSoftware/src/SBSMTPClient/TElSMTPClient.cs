/*
 * Sends mail over SMTP on a command connection that runs plain, with TLS from connect, or upgraded
 * by STARTTLS. Open reads the 220 greeting and runs EHLO or HELO, whose reply sets the Ext* flags.
 * Login then picks PLAIN, LOGIN or SASL from those flags and three priority fields. Every Send
 * overload reduces its input to an envelope sender, recipients and a stream, and ends in the
 * stream overload. That overload sends BDAT chunks when binary mode is allowed and the server
 * offers BINARYMIME and CHUNKING, and a dot-stuffed DATA body otherwise, through one shared send
 * buffer. Calls go Open, Login, Send, Close.
 */
namespace SBSMTPClient
{
	using System;
	using System.IO;
	using System.Text;
	using System.Runtime.CompilerServices;
	using SBUtils;
	using SBStringList;
	using SBDumper;
	using SBStrUtils;
	using SBSASL;
	using SBEncoding;
	using SBStreams;
	using SBMIME;
	using SBSimpleMIME;
	using SBCmdSSLClient;
	using SBBaseClasses;
	using SBRandom;
	using SBTypes;
	using SBSSLCommon;
	using SBX509;

	[PopulateAsyncMethods(true)]
	public partial class TElSMTPClient : SBCmdSSLClient.TElCommandSSLClient
	{
		/// <summary>
		/// When false, Login does nothing, so no AUTH command is ever sent.
		/// </summary>
		protected internal bool FAllowAuthentication;

		/// <summary>
		/// Must be true, together with server BINARYMIME and CHUNKING support, before the stream
		/// Send switches from DATA to BDAT chunks.
		/// </summary>
		protected internal bool FAllowBinaryMode;

		/// <summary>
		/// Makes Authenticate go on even when EHLO listed no AUTH method, falling back to AUTH
		/// PLAIN when a username is set.
		/// </summary>
		protected internal bool FForceAuthentication;

		/// <summary>
		/// Implicit mode starts TLS as the socket opens; explicit mode upgrades after EHLO with
		/// STARTTLS. Only read when FUseSSL is true.
		/// </summary>
		protected internal SBSSLCommon.TSBSSLMode FSSLMode;

		protected internal SBX509.TSBCertificateValidity FValidity;

		protected internal int FReason;

		/// <summary>
		/// Together with FSSLMode, decides whether Open starts TLS at connect or runs STARTTLS
		/// after the greeting.
		/// </summary>
		protected internal bool FUseSSL;

		protected internal string FPassword;

		protected internal string FUsername;

		/// <summary>
		/// Becomes encrypted once the TLS layer is active, either at Open in implicit mode or after
		/// STARTTLS; SSLActive reads it.
		/// </summary>
		protected internal TSBSMTPState FState;

		/// <summary>
		/// Bytes per BDAT chunk and size of the body read buffer in both send paths; the setter
		/// refuses values under 1024.
		/// </summary>
		protected internal int FBinaryChunkSize;

		/// <summary>
		/// Name given in EHLO and HELO; when empty, the socket's local host name is used instead.
		/// </summary>
		protected internal string FDomain;

		protected internal System.IO.Stream FRecvStream;

		/// <summary>
		/// Set by DoError on any fatal error; EstablishSSLSession clears it before the handshake
		/// and polls it to stop waiting.
		/// </summary>
		protected internal bool FErrorOccured;

		/// <summary>
		/// When true, the first Bcc header and its folded lines are cut from the header before
		/// sending, and the byte total is lowered to match.
		/// </summary>
		protected internal bool FRemoveBCC;

		/// <summary>
		/// True only when the last EHLO got 250; false means the session fell back to HELO, where
		/// no extension flags get set.
		/// </summary>
		protected internal bool FExtEHLOSupported;

		protected internal bool FExtChunkingSupported;

		protected internal bool FExtBinarySupported;

		/// <summary>
		/// Set only by a SIZE keyword followed by a value; on the DATA path it adds SIZE= to MAIL
		/// FROM.
		/// </summary>
		protected internal bool FExtSizeSupported;

		protected internal bool FExtAuthPlainSupported;

		protected internal bool FExtAuthLoginSupported;

		/// <summary>
		/// Adds RET and ENVID to MAIL FROM and NOTIFY, plus ORCPT, to each RCPT TO in both send
		/// paths.
		/// </summary>
		protected internal bool FExtDSNSupported;

		protected internal bool FExtStatusCodesSupported;

		protected internal bool FExtSASLLoginSupported;

		/// <summary>
		/// SASL mechanism names from the server's AUTH line, appended by ParseEHLO one per
		/// recognised name, in the server's order.
		/// </summary>
		protected internal string[] FExtSASLMechanisms;

		protected internal bool FExtStartTLSSupported;

		/// <summary>
		/// Copied from the SASL client built in LoginSASL.
		/// </summary>
		protected internal SBSASL.TSBSASLSecurityLevel FSASLSecurityLevel;

		/// <summary>
		/// Client-side mechanism list with one "Name=priority" entry per enabled mechanism;
		/// CanUseSASL matches it against FExtSASLMechanisms.
		/// </summary>
		protected internal SBStringList.TElStringList FSASLMechanismsList;

		/// <summary>
		/// The number after SIZE in the EHLO reply; 0 when absent or not a number.
		/// </summary>
		protected internal int FMaxMessageSize;

		/// <summary>
		/// Bit set: 1, 2 and 4 map to SUCCESS, FAILURE and DELAY in NOTIFY, and 0 maps to NEVER.
		/// </summary>
		protected internal short FDSNOptions;

		/// <summary>
		/// 1 maps to FULL and 2 to HDRS; any other value makes RetTypeToStr throw when DSN is in
		/// use.
		/// </summary>
		protected internal short FDSNReturnType;

		/// <summary>
		/// Called with total and sent byte counts; a handler that sets Cancel ends the send with a
		/// silent Close.
		/// </summary>
		protected internal SBTypes.TSBProgressEvent FOnProgress;

		/// <summary>
		/// May replace the random 16-character envelope ID before it goes into MAIL FROM.
		/// </summary>
		protected internal TSBSMTPDSNEnvIDGenerateEvent FOnDSNEnvIDGenerate;

		/// <summary>
		/// May change the DSN option bits for each recipient before they are turned into NOTIFY.
		/// </summary>
		protected internal TSBSMTPDSNOptionsEvent FOnDSNOptions;

		/// <summary>
		/// Outgoing cache filled by PutToCache and emptied by FlushCache; sized at Open to
		/// FSendBufferSize and set to zero length by Close.
		/// </summary>
		protected internal byte[] FSendBuffer;

		/// <summary>
		/// Number of bytes at the front of FSendBuffer not yet passed to SendData.
		/// </summary>
		protected internal int FSendBufferOffset;

		/// <summary>
		/// Capacity FSendBuffer gets at Open; 1048576 bytes by default.
		/// </summary>
		protected internal int FSendBufferSize;

		/// <summary>
		/// SendCached compares it with 0x0D0A (CR then LF) and with 13 (CR) to judge a dot at the
		/// very start of a buffer.
		/// </summary>
		protected internal ushort FSendBufferLastBytes;

		/// <summary>
		/// A positive value enables AUTH PLAIN; among the enabled methods Authenticate prefers the
		/// higher value. Default 20.
		/// </summary>
		protected internal int FAuthPlainPriority;

		/// <summary>
		/// A positive value enables AUTH LOGIN, ranked the same way. Default 10.
		/// </summary>
		protected internal int FAuthLoginPriority;

		/// <summary>
		/// A positive value enables SASL, ranked the same way. Default 30.
		/// </summary>
		protected internal int FAuthSASLPriority;

		/// <summary>
		/// Returns true when the client's enabled SASL mechanisms and the server's advertised ones
		/// have a result under __Global.CompareSASLLists; List receives that result. The server
		/// names are copied into a temporary string list only so they can be passed to that
		/// comparison.
		/// </summary>
		protected internal bool CanUseSASL(out string[] List)
		{
			TElSMTPClient client = this;
			List = null;
			// List starts empty, so the early return hands back a zero-length array rather than
			// null.
			SBUtils.__Global.SetLength(ref List, 0);
			SBStringList.TElStringList serverMechanisms;
			int index;
			bool result = false;
			// With no client mechanism enabled there is nothing to compare, so SASL is off
			// whatever the server offers.
			if (FSASLMechanismsList.Count == 0)
			{
				return result;
			}

			serverMechanisms = new SBStringList.TElStringList();
			try
			{
				if (FExtSASLMechanisms != null)
				{
					index = 0;
					for (; index < FExtSASLMechanisms.Length; index++)
					{
						serverMechanisms.Add(FExtSASLMechanisms[index]);
					}
				}

				List = __Global.CompareSASLLists(FSASLMechanismsList, serverMechanisms);
				// A null result from the comparison is treated the same as an empty one.
				if (List != null)
				{
					result = List.Length > 0;
				}
				else
				{
					result = false;
				}
			}
			finally
			{
				object listObject = serverMechanisms;
				SBUtils.__Global.FreeAndNil(ref listObject);
				serverMechanisms = (SBStringList.TElStringList)listObject;
			}

			// Logging only: on success the agreed list is written one name per line, otherwise
			// just the result.
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				if (result)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "CanUseSASL", "List:");
					if (List != null)
					{
						for (index = 0; index < List.Length; index++)
						{
							SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "CanUseSASL", List[index]);
						}
					}
				}
				else
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "CanUseSASL", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				}
			}

			return result;
		}

		/// <summary>
		/// Runs an AUTH exchange with a SASL client built from List. An optional initial response
		/// goes on the AUTH line; then the base64 text of each 334 reply is decoded as a challenge,
		/// answered, and the answer sent base64-encoded on its own line. The loop ends when the
		/// mechanism reports Complete or the server answers anything but 334. Authenticate wraps
		/// any EElSSLCmdClientError raised by SendCmd here.
		/// </summary>
		protected internal void LoginSASL(string[] List, string AUserName, string APassword)
		{
			TElSMTPClient client = this;
			int index;
			int length;
			SBSASL.TElSASLClient saslClient;
			byte[] challenge = null;
			byte[] response = null;
			byte[] encoded = null;
			// Callers reach this only after CanUseSASL succeeds, but an empty list is rejected
			// here too.
			if ((List == null) || (List.Length == 0))
			{
				throw new EElSMTPError(169988, "No SASL mechanisms supported by both the client and the server");
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "LoginSASL", "List:");
				if (List != null)
				{
					for (index = 0; index < List.Length; index++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "LoginSASL", List[index]);
					}
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "LoginSASL", "AUserName: " + AUserName);
				// The password is logged as asterisks of the same length, so a 6-character
				// password shows as six asterisks.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "LoginSASL", "APassword: " + new string((char)(42), (APassword != null) ? APassword.Length : 0));
			}

			saslClient = SBSASL.__Global.CreateSASLClient(List);
			try
			{
				// The same user name also fills AuthID and the password also fills AccessToken, so
				// a token-based mechanism reads the password field.
				saslClient["UserName"] = AUserName;
				saslClient["Password"] = APassword;
				saslClient["AuthID"] = AUserName;
				saslClient["AccessToken"] = APassword;
				FSASLSecurityLevel = saslClient.SecurityLevel;
				SBUtils.__Global.SetLength(ref challenge, (int)(0));
				SBUtils.__Global.SetLength(ref response, (int)(0));
				// DIGEST-MD5 needs a request URI, built here as "smtp/" followed by the server
				// Address, with HTTP mode off.
				if (saslClient is SBSASL.TElSASLDigestMD5Client)
				{
					(saslClient as SBSASL.TElSASLDigestMD5Client).HTTPAuth = false;
					(saslClient as SBSASL.TElSASLDigestMD5Client).RequestURI = "smtp/" + Address;
				}

				// Processing an empty challenge yields the mechanism's initial response, if it has
				// one.
				saslClient.ProcessChallenge(challenge, out response);
				string command;
				int replyCode;
				// Without an initial response the AUTH line names only the mechanism, and the
				// server is expected to start with a 334 challenge.
				if ((response == null) || (response.Length == 0))
				{
					replyCode = client.SendCmd("AUTH " + saslClient.MechanismName, __Global.AuthLoginSASLCodes);
				}
				else
				{
					length = 0;
					// Base64Encode runs twice: the length left after the first call sizes encoded,
					// and only a nonzero length leads to the second call, which fills it. Every
					// encode and decode in this method follows that pattern.
					SBEncoding.__Global.Base64Encode(response, ref encoded, ref length, false);
					SBUtils.__Global.SetLength(ref encoded, (int)(length));
					if (length > 0)
					{
						SBEncoding.__Global.Base64Encode(response, ref encoded, ref length, false);
					}

					SBUtils.__Global.SetLength(ref encoded, (int)(length));
					SBUtils.__Global.ReleaseArray(ref response);
					// The initial response travels on the AUTH line as base64, separated from the
					// mechanism name by a space.
					command = "AUTH " + saslClient.MechanismName + " " + SBUtils.__Global.StringOfBytes(encoded);
					SBUtils.__Global.ReleaseArray(ref encoded);

					replyCode = client.SendCmd(command, __Global.AuthLoginSASLCodes);
					SBUtils.__Global.ReleaseString(ref command);
				}

				string reply;
				// FLastGotString holds the full text of the last server reply, its code included.
				reply = FLastGotString;
				while ((!(saslClient.Complete)) && (replyCode == 334))
				{
					// Only the text after "334 " is a challenge; a reply that is just "334 " skips
					// the decode step.
					if (SBStrUtils.__Global.StringStartsWith(reply, "334 "))
					{
						if ((reply != null ? reply.Length : 0) > 4)
						{
							encoded = SBUtils.__Global.BytesOfString(SBStrUtils.__Global.StringSubstring(reply, 4));
							length = 0;
							SBEncoding.__Global.Base64Decode(encoded, ref challenge, ref length);
							SBUtils.__Global.SetLength(ref challenge, (int)(length));
							if (length > 0)
							{
								SBEncoding.__Global.Base64Decode(encoded, ref challenge, ref length);
							}

							SBUtils.__Global.SetLength(ref challenge, (int)(length));
							SBUtils.__Global.ReleaseArray(ref encoded);
						}
					}

					// Each answer is sent alone on its own line, base64-encoded, with no command
					// word before it.
					saslClient.ProcessChallenge(challenge, out response);
					SBUtils.__Global.ReleaseArray(ref challenge);
					length = 0;
					SBEncoding.__Global.Base64Encode(response, ref encoded, ref length, false);
					SBUtils.__Global.SetLength(ref encoded, (int)(length));
					if (length > 0)
					{
						SBEncoding.__Global.Base64Encode(response, ref encoded, ref length, false);
					}

					SBUtils.__Global.SetLength(ref encoded, (int)(length));
					SBUtils.__Global.ReleaseArray(ref response);
					command = SBUtils.__Global.StringOfBytes(encoded);
					SBUtils.__Global.ReleaseArray(ref encoded);

					replyCode = client.SendCmd(command, __Global.AuthLoginSASLCodes);
					SBUtils.__Global.ReleaseString(ref command);
					reply = FLastGotString;
				}
			}
			finally
			{
				// The SASL client is freed whether the exchange succeeded or threw.
				object clientObject;
				clientObject = saslClient;
				SBUtils.__Global.FreeAndNil(ref clientObject);
				saslClient = (SBSASL.TElSASLClient)clientObject;
			}
		}

		/// <summary>
		/// Reads a multi-line EHLO reply and sets the extension flags it finds. The first line
		/// holds the server greeting and is skipped; on each other line the first four characters,
		/// the code and its separator as in "250-", are dropped before the keyword is matched,
		/// ignoring case.
		/// </summary>
		protected internal void ParseEHLO(string AReply)
		{
			TElSMTPClient client = this;
			SBStringList.TElStringList lines;
			int lineIndex;
			int wordIndex;
			string line = null;
			string[] words;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "ParseEHLO", "AReply: " + AReply);
			}

			lines = new SBStringList.TElStringList();
			try
			{
				lines.Text = AReply;
				for (lineIndex = 1; lineIndex < lines.Count; lineIndex++)
				{
					// Example: "250-SIZE 1000" becomes "SIZE 1000", which sets FExtSizeSupported
					// and FMaxMessageSize to 1000.
					line = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(lines[lineIndex], 4));
					// A bare "SIZE" with no value fails this test, which needs the trailing space,
					// so both size fields stay as SendEHLO left them.
					if (SBStrUtils.__Global.StringStartsWith(line, "SIZE ", true))
					{
						FExtSizeSupported = true;
						// A value that is not a number gives 0.
						FMaxMessageSize = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(line, 5), 0);
					}
					else if (SBStrUtils.__Global.StringEquals(line, "BINARYMIME", true))
					{
						FExtBinarySupported = true;
					}
					else if (SBStrUtils.__Global.StringEquals(line, "CHUNKING", true))
					{
						FExtChunkingSupported = true;
					}
					else if (SBStrUtils.__Global.StringEquals(line, "DSN", true))
					{
						FExtDSNSupported = true;
					}
					else if (SBStrUtils.__Global.StringEquals(line, "STARTTLS", true))
					{
						FExtStartTLSSupported = true;
					}
					else if (SBStrUtils.__Global.StringEquals(line, "ENHANCEDSTATUSCODES", true))
					{
						FExtStatusCodesSupported = true;
					}
					else if (SBStrUtils.__Global.StringStartsWith(line, "AUTH ", true))
					{
						// Example: "AUTH LOGIN PLAIN CRAM-MD5" splits into four words; from the
						// second on, LOGIN and PLAIN set their flags and CRAM-MD5 is appended to
						// FExtSASLMechanisms.
						words = SBStrUtils.__Global.StringSplit(line, ' ', true);
						for (wordIndex = 1; wordIndex < (words != null ? words.Length : 0); wordIndex++)
						{
							line = words[wordIndex];
							if (SBStrUtils.__Global.StringEquals(line, "PLAIN", true))
							{
								FExtAuthPlainSupported = true;
							}
							else if (SBStrUtils.__Global.StringEquals(line, "LOGIN", true))
								{
									FExtAuthLoginSupported = true;
								}
							else if ((SBStrUtils.__Global.StringEquals(line, "DIGEST-MD5", true)) || (SBStrUtils.__Global.StringEquals(line, "CRAM-MD5", true)) || (SBStrUtils.__Global.StringEquals(line, "NTLM", true)) || (SBStrUtils.__Global.StringEquals(line, "GSSAPI", true)) || (SBStrUtils.__Global.StringEquals(line, "ANONYMOUS", true)) || (SBStrUtils.__Global.StringEquals(line, "XOAUTH2", true)))
									{
										FExtSASLLoginSupported = true;
										// The array grows by one per name, so the names keep the
										// server's order.
										SBUtils.__Global.SetLength(ref FExtSASLMechanisms, (FExtSASLMechanisms != null ? FExtSASLMechanisms.Length : 0) + 1);
										FExtSASLMechanisms[(FExtSASLMechanisms != null ? FExtSASLMechanisms.Length : 0) - 1] = line;
									}
						}

						SBUtils.__Global.ReleaseArray(ref words);
					}
				}
			}
			finally
			{
				object linesObject;
				linesObject = lines;
				SBUtils.__Global.FreeAndNil(ref linesObject);
				lines = (SBStringList.TElStringList)linesObject;
				SBUtils.__Global.ReleaseString(ref line);
			}
		}

		/// <summary>
		/// Sends one BDAT command with its data and waits for the reply. BDAT carries the byte
		/// count, so the data goes as is, with no dot-stuffing. Example: Count 4096 and Last true
		/// send "BDAT 4096 LAST" and CR LF, followed by those 4096 bytes.
		/// </summary>
		protected internal void SendChunk(byte[] Data, int Start, int Count, bool Last)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunk", "Data:");
				// Logs the whole Data array, not only the slice from Start.
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunk", Data, 0, (Data != null) ? Data.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunk", "Start: " + SBStrUtils.__Global.IntToStr(Start));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunk", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunk", "Last: " + SBUtils.__Global.SBBoolToStr(Last));
			}

			byte[] commandBytes;
			string command;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append("BDAT ");
			builder.Append(SBStrUtils.__Global.IntToStr(Count));
			if (Last)
			{
				builder.Append(" LAST");
			}

			builder.Append("\r\n");

			command = builder.ToString();
			object builderObject = builder;
			SBUtils.__Global.FreeAndNil(ref builderObject);
			builder = (System.Text.StringBuilder)builderObject;

			commandBytes = SBUtils.__Global.BytesOfString(command);
			SBUtils.__Global.ReleaseString(ref command);

			// Command and data both go into the cache, and FlushCache sends them together before
			// the reply is read.
			client.SendCached(commandBytes, 0, (commandBytes != null ? commandBytes.Length : 0), false);
			SBUtils.__Global.ReleaseArray(ref commandBytes);
			client.SendCached(Data, Start, Count, false);
			client.FlushCache();
			// The reply is checked against BDATAccCodes before the next chunk goes out, so chunks
			// are not pipelined.
			client.CheckReply(client.GetReply(), __Global.BDATAccCodes);
		}

		/// <summary>
		/// BDAT counterpart of the DATA path in Send: MAIL FROM with BODY=BINARYMIME, one RCPT TO
		/// per recipient, then the message in chunks of up to FBinaryChunkSize bytes with the final
		/// one marked LAST. Unlike the DATA path it sends no SIZE parameter and does no
		/// dot-stuffing.
		/// </summary>
		protected internal void SendChunked(string MailFrom, SBStringList.TElStringList RcptTo, System.IO.Stream Message)
		{
			TElSMTPClient client = this;
			int index;
			string lastReply;
			long chunkLength;
			long sent;
			long total;
			bool cancel;
			bool includeORCPT;
			byte[] buffer = null;
			SBStringList.TElStringList headerLines;
			System.Text.StringBuilder builder;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunked", "MailFrom: " + MailFrom);
				if (RcptTo != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunked", "RcptTo:");
					for (index = 0; index < RcptTo.Count; index++)
					{
						SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunked", RcptTo[index]);
					}
				}

				if (Message != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunked", "Message:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendChunked", Message);
				}
			}

			// Drops any leftover cached bytes so the first command starts from an empty buffer.
			FSendBufferOffset = 0;
			try
			{
				builder = new System.Text.StringBuilder(50);
				try
				{
					builder.Append("MAIL FROM: <");
					builder.Append(StripLineBreaks(MailFrom));
					builder.Append("> BODY=BINARYMIME");
					// With DSN, the envelope gets a return type and an envelope ID; an invalid
					// FDSNReturnType throws here, before MAIL FROM is sent.
					if (FExtDSNSupported)
					{
						builder.Append(" RET=");
						builder.Append(client.RetTypeToStr(FDSNReturnType));
						builder.Append(" ENVID=");
						builder.Append(client.GenerateEnvid(RcptTo));
					}

					client.SendCmd(builder.ToString(), __Global.FROMAccCodes);
					// RcptTo must not be null; an empty list sends no RCPT TO at all.
					for (index = 0; index < RcptTo.Count; index++)
					{
						builder.Length = 0;
						builder.Append("RCPT TO: <");
						builder.Append(StripLineBreaks(RcptTo[index]));
						builder.Append('>');
						if (FExtDSNSupported)
						{
							builder.Append(" NOTIFY=");
							builder.Append(client.NotifyOptionsToStr(RcptTo[index], FDSNOptions, out includeORCPT));
							if (includeORCPT)
							{
								// ORCPT carries the address xtext-encoded after the "rfc822;"
								// type.
								builder.Append(" ORCPT=rfc822;");
								builder.Append(__Global.EncodeXtext(RcptTo[index]));
							}
						}

						client.SendCmd(builder.ToString(), __Global.RCPTAccCodes);
					}
				}
				finally
				{
					object builderObject;
					builderObject = builder;
					SBUtils.__Global.FreeAndNil(ref builderObject);
					builder = (System.Text.StringBuilder)builderObject;
				}

				cancel = false;
				sent = 0;
				// total is the whole stream size and is used only for progress reports.
				total = SBStreams.__Global.StreamSize(Message);
				// GetHeaderFromStream leaves Message just past the header, so the body loop below
				// starts after it; without RemoveBCC the whole stream, header included, goes
				// through the body loop.
				if (FRemoveBCC)
				{
					headerLines = new SBStringList.TElStringList();
					try
					{
						headerLines.Text = SBUtils.__Global.StringOfBytes(client.GetHeaderFromStream(Message));
						for (index = 0; index < headerLines.Count; index++)
						{
							if (SBStrUtils.__Global.StringStartsWith(headerLines[index], "BCC:", true))
							{
								total -= (headerLines[index] != null ? headerLines[index].Length : 0) + 2;
								headerLines.RemoveAt(index);

								while ((index < headerLines.Count) && (headerLines[index] != null ? headerLines[index].Length : 0) > 0 && ((headerLines[index][0] == ' ') || (headerLines[index][0] == '\t')))
								{
									total -= (headerLines[index] != null ? headerLines[index].Length : 0) + 2;
									headerLines.RemoveAt(index);
								}

								break;
							}
						}

						// Text rebuilds the header from the remaining lines, and those bytes are
						// what get chunked.
						buffer = SBUtils.__Global.BytesOfString(headerLines.Text);
					}
					finally
					{
						object headerObject;
						headerObject = headerLines;
						SBUtils.__Global.FreeAndNil(ref headerObject);
						headerLines = (SBStringList.TElStringList)headerObject;
					}

					// A cancel at any progress point closes the connection silently, with no QUIT,
					// and returns without an error.
					client.DoProgress(total, sent, ref cancel);
					if (cancel)
					{
						Close(true);
						SBUtils.__Global.ReleaseArray(ref buffer);
						return;
					}

					while (sent < (buffer != null ? buffer.Length : 0))
					{
						chunkLength = SBUtils.__Global.Min(FBinaryChunkSize, (buffer != null ? buffer.Length : 0) - sent);
						// A header chunk is marked LAST only when it ends the header and the
						// stream has no body left.
						client.SendChunk(buffer, (int)(sent), (int)(chunkLength), (sent + chunkLength == (buffer != null ? buffer.Length : 0)) && (Message.Position == Message.Length));
						sent += chunkLength;
						client.DoProgress(total, sent, ref cancel);
						if (cancel)
						{
							Close(true);
							SBUtils.__Global.ReleaseArray(ref buffer);
							return;
						}
					}
				}

				client.DoProgress(total, sent, ref cancel);
				if (cancel)
				{
					Close(true);
					SBUtils.__Global.ReleaseArray(ref buffer);
					return;
				}

				// The body is read into a fresh buffer of FBinaryChunkSize bytes.
				SBUtils.__Global.SetLength(ref buffer, FBinaryChunkSize);
				while (Message.Position < Message.Length)
				{
					chunkLength = Message.Read(buffer, 0, (buffer != null ? buffer.Length : 0));
					// LAST is set on the read that reaches the end of the stream.
					client.SendChunk(buffer, 0, (int)(chunkLength), SBStreams.__Global.StreamPosition(Message) == SBStreams.__Global.StreamSize(Message));
					sent += chunkLength;
					client.DoProgress(total, sent, ref cancel);
					if (cancel)
					{
						Close(true);
						SBUtils.__Global.ReleaseArray(ref buffer);
						return;
					}
				}

				SBUtils.__Global.ReleaseArray(ref buffer);
			}
			catch (SBCmdSSLClient.EElSSLCmdClientError)
			{
				// The transaction is reset with RSET, but FLastGotString is restored so the caller
				// sees the reply that failed rather than the RSET reply. The original exception is
				// rethrown; if RSET itself fails, its exception replaces it.
				lastReply = FLastGotString;
				client.SendCmd("RSET", __Global.RSETAccCodes);
				FLastGotString = lastReply;
				throw;
			}
		}

		/// <summary>
		/// Records fatal errors in FErrorOccured before passing on to the base handler; the wait
		/// loop in EstablishSSLSession ends on that flag.
		/// </summary>
		protected internal override void DoError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoError", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoError", "Fatal: " + SBUtils.__Global.SBBoolToStr(Fatal));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoError", "Remote: " + SBUtils.__Global.SBBoolToStr(Remote));
			}

			if (Fatal)
			{
				FErrorOccured = true;
			}

			base.DoError(Sender, ErrorCode, Fatal, Remote);
		}

		/// <summary>
		/// Chooses one of three methods, coded 1 for AUTH PLAIN, 2 for AUTH LOGIN and 4 for SASL,
		/// and runs it. A first pick comes from what the server offers, a positive priority and a
		/// nonempty username; one pass of priority checks may then swap it for a higher-priority
		/// offered method. Each EElSSLCmdClientError is rethrown as an EElSMTPError whose message
		/// starts with "User authentication failed".
		/// </summary>
		protected internal void Authenticate()
		{
			TElSMTPClient client = this;
			string[] mechanisms = null;
			int errorCode = 0;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "Username: " + client.Username);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FAuthPlainPriority: " + SBStrUtils.__Global.IntToStr(FAuthPlainPriority));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FAuthLoginPriority: " + SBStrUtils.__Global.IntToStr(FAuthLoginPriority));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FAuthSASLPriority: " + SBStrUtils.__Global.IntToStr(FAuthSASLPriority));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FExtAuthPlainSupported: " + SBUtils.__Global.SBBoolToStr(FExtAuthPlainSupported));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FExtAuthLoginSupported: " + SBUtils.__Global.SBBoolToStr(FExtAuthLoginSupported));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", "FExtSASLLoginSupported: " + SBUtils.__Global.SBBoolToStr(FExtSASLLoginSupported));
			}

			// With no AUTH method advertised and ForceAuthentication off, the session goes on
			// unauthenticated and no error is raised.
			if ((!(FExtAuthPlainSupported)) && (!(FExtAuthLoginSupported)) && (!(FExtSASLLoginSupported)) && (!(FForceAuthentication)))
			{
				return;
			}

			SBUtils.__Global.SetLength(ref mechanisms, 0);
			string lastReply;
			int supplErrorCode;
			short method;
			// SASL is considered first, but only when CanUseSASL finds an agreed mechanism list.
			if ((FExtSASLLoginSupported) && (FAuthSASLPriority > 0) && (client.CanUseSASL(out mechanisms)))
			{
				method = (short)(4);
			}
			else if (((FExtAuthPlainSupported) && (FAuthPlainPriority > 0) && (!SBStrUtils.__Global.StringIsEmpty(client.Username))) || ((FForceAuthentication) && ((!(FExtAuthLoginSupported)) || (FAuthLoginPriority <= 0)) && (!SBStrUtils.__Global.StringIsEmpty(client.Username))))
				{
					method = (short)(1);
				}
				else if ((FExtAuthLoginSupported) && (FAuthLoginPriority > 0) && (!SBStrUtils.__Global.StringIsEmpty(client.Username)))
					{
						method = (short)(2);
					}
					else
					{
						// Reached when, for example, SASL cannot be used and the username is
						// empty.
						throw new EElSMTPError(169990, "No authentication method enabled from those supported by the server");
					}

			// Example with the default priorities (SASL 30, PLAIN 20, LOGIN 10) and all offered:
			// method 4 stays, as 30 is below neither. With PLAIN raised to 40, method 4 becomes 1
			// here, and the PLAIN check below keeps it, as 40 is below neither 10 nor 30.
			if (method == 4)
			{
				if ((FExtAuthPlainSupported) && (FAuthSASLPriority < FAuthPlainPriority))
				{
					method = (short)(1);
				}
				else if ((FExtAuthLoginSupported) && (FAuthSASLPriority < FAuthLoginPriority))
					{
						method = (short)(2);
					}
			}
			
			// A move to SASL also needs a nonempty agreed mechanism list.
			if (method == 1)
			{
				if ((FExtAuthLoginSupported) && (FAuthPlainPriority < FAuthLoginPriority))
				{
					method = (short)(2);
				}
				else if ((FExtSASLLoginSupported) && (FAuthPlainPriority < FAuthSASLPriority) && (!((mechanisms != null ? mechanisms.Length : 0) == 0)))
					{
						method = (short)(4);
					}
			}

			if (method == 2)
			{
				if ((FExtAuthPlainSupported) && (FAuthLoginPriority < FAuthPlainPriority))
				{
					method = (short)(1);
				}
				else if ((FExtSASLLoginSupported) && (FAuthLoginPriority < FAuthSASLPriority) && (!((mechanisms != null ? mechanisms.Length : 0) == 0)))
					{
						method = (short)(4);
					}
			}

			supplErrorCode = 0;
			SBCmdSSLClient.EElSSLCmdClientError error = default(SBCmdSSLClient.EElSSLCmdClientError);
			try
			{
				try
				{
					switch (method)
					{
						case (short)(1):
						{
							try
							{
								// The first try sends user, NUL, user, NUL, password in base64.
								client.SendCmd("AUTH PLAIN " + client.EncodeUsername(client.Username, client.Password, false), __Global.AuthPlainAccCodes);
							}
							catch (SBCmdSSLClient.EElSSLCmdClientError plainError)
							{
								// If the first form is refused, its reply and codes are kept and
								// the shorter form without the repeated user name is tried; if
								// that fails too, the kept reply goes into the EElSMTPError,
								// unless DefaultExceptionHandler asks for a rethrow.
								error = plainError;
								errorCode = error.ErrorCode;
								if (error.SupplErrorCode == 0)
								{
									supplErrorCode = errorCode;
								}
								else
								{
									supplErrorCode = error.SupplErrorCode;
								}

								lastReply = FLastGotString;
								try
								{
									client.SendCmd("AUTH PLAIN " + client.EncodeUsername(client.Username, client.Password, true), __Global.AuthPlainAccCodes);
								}
								catch (System.Exception retryError)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(retryError, client.InternalObjectID))
									{
										throw;
									}
									throw new EElSMTPError(169989, supplErrorCode, SBStrUtils.__Global.StringTrim(lastReply));
								}
							}

							break;
						}

						case (short)(2):
						{
							// AUTH LOGIN then takes the user name and the password base64-encoded,
							// each on its own line.
							client.SendCmd("AUTH LOGIN", __Global.AuthLoginAccCodes);
							try
							{
								client.SendCmd(SBEncoding.__Global.Base64EncodeString(client.Username, false), __Global.AuthLoginUserAccCodes);
								client.SendCmd(SBEncoding.__Global.Base64EncodeString(client.Password, false), __Global.AuthLoginPassAccCodes);
							}
							catch (SBCmdSSLClient.EElSSLCmdClientError loginError)
							{
								error = loginError;
								if (SBBaseClasses.__Global.DefaultExceptionHandler(error, client.InternalObjectID))
								{
									throw;
								}
								if (error.SupplErrorCode == 0)
								{
									supplErrorCode = errorCode;
								}
								else
								{
									supplErrorCode = error.SupplErrorCode;
								}

								throw new EElSMTPError(169989, supplErrorCode, SBStrUtils.__Global.StringTrim(FLastGotString));
							}

							break;
						}

						case (short)(4):
						{
							client.LoginSASL(mechanisms, client.Username, client.Password);
							break;
						}
					}
				}
				finally
				{
					// The agreed SASL list is released whether or not authentication worked.
					if ((mechanisms != null ? mechanisms.Length : 0) > 0)
					{
						SBUtils.__Global.ReleaseArray(ref mechanisms);
					}
				}
			}
			catch (SBCmdSSLClient.EElSSLCmdClientError authError)
			{
				// The error and supplementary codes are kept; only the message gets the prefix.
				error = authError;
				if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "Authenticate", error);
				}

				throw new EElSMTPError(error.ErrorCode, error.SupplErrorCode, "User authentication failed: " + error.Message);
			}
		}

		/// <summary>
		/// Builds the AUTH PLAIN argument. The normal form is user, NUL, user, NUL, password; with
		/// UseWorkaround it is user, NUL, password. Example: user "u1" and password "pw" give
		/// "u1\0u1\0pw" or "u1\0pw" before base64 encoding.
		/// </summary>
		protected internal string EncodeUsername(string AUsername, string APassword, bool UseWorkaround)
		{
			TElSMTPClient client = this;
			string plain;
			System.Text.StringBuilder builder;
			object builderObject;
			string result;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EncodeUsername", "AUsername: " + AUsername);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EncodeUsername", "APassword: " + new string((char)(42), (APassword != null) ? APassword.Length : 0));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EncodeUsername", "UseWorkaround: " + SBUtils.__Global.SBBoolToStr(UseWorkaround));
			}

			if (!UseWorkaround)
			{
				builder = new System.Text.StringBuilder(AUsername);
				builder.Append('\0');
				builder.Append(AUsername);
				builder.Append('\0');
				builder.Append(APassword);
				plain = builder.ToString();
				builderObject = builder;
				SBUtils.__Global.FreeAndNil(ref builderObject);
				builder = (System.Text.StringBuilder)builderObject;
				result = SBEncoding.__Global.Base64EncodeString(plain, false);
				SBUtils.__Global.ReleaseString(ref plain);
			}
			else
			{
				builder = new System.Text.StringBuilder(AUsername);
				builder.Append('\0');
				builder.Append(APassword);
				plain = builder.ToString();
				builderObject = builder;
				SBUtils.__Global.FreeAndNil(ref builderObject);
				builder = (System.Text.StringBuilder)builderObject;
				result = SBEncoding.__Global.Base64EncodeString(plain, false);
				SBUtils.__Global.ReleaseString(ref plain);
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				// Only the length of the result is logged, as asterisks.
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EncodeUsername", "Result: " + new string((char)(42), (result != null) ? result.Length : 0));
			}

			return result;
		}

		/// <summary>
		/// Removes every CR and LF so an address always stays on one command line; "a@b\r\nc"
		/// becomes "a@bc". Null passes through as null.
		/// </summary>
		private static string StripLineBreaks(string Value)
		{
			if (Value == null)
			{
				return Value;
			}

			return Value.Replace("\r", "").Replace("\n", "");
		}

		/// <summary>
		/// Clears the three AUTH flags and the SIZE flag; SendEHLO does a wider reset of its own.
		/// </summary>
		protected internal void Initialize()
		{
			FExtAuthPlainSupported = false;
			FExtAuthLoginSupported = false;
			FExtSASLLoginSupported = false;
			FExtSizeSupported = false;
		}

		/// <summary>
		/// With no handler, Cancel keeps the value the caller passed in.
		/// </summary>
		protected internal void DoProgress(long Total, long Current, ref bool Cancel)
		{
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Cancel);
			}
		}

		/// <summary>
		/// Lets the handler replace EnvID; with no handler the caller's value comes back unchanged.
		/// </summary>
		protected internal void DoDSNEnvIDGenerate(SBStringList.TElStringList RcptTo, ref string EnvID)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && (RcptTo != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoDSNEnvIDGenerate", "RcptTo:");
				for (int index = 0; index < RcptTo.Count; index++)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoDSNEnvIDGenerate", RcptTo[index]);
				}
			}

			if (FOnDSNEnvIDGenerate != null)
			{
				FOnDSNEnvIDGenerate(this, RcptTo, ref EnvID);
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoDSNEnvIDGenerate", "EnvID: " + EnvID);
			}
		}

		/// <summary>
		/// Lets the handler replace Options for one recipient; with no handler they come back
		/// unchanged.
		/// </summary>
		protected internal void DoDSNOptions(string RcptTo, ref short Options)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoDSNOptions", "RcptTo: " + RcptTo);
			}

			if (FOnDSNOptions != null)
			{
				FOnDSNOptions(this, RcptTo, ref Options);
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "DoDSNOptions", "Options: " + SBStrUtils.__Global.IntToStr((int)((short)Options)));
			}
		}

		/// <summary>
		/// A mechanism counts as enabled when the list has an entry with that name, whatever its
		/// priority.
		/// </summary>
		protected internal bool GetSASLMechanism(string Name)
		{
			int index = FSASLMechanismsList.IndexOfName(Name);
			bool result = !(index == -1);
			return result;
		}

		/// <summary>
		/// New entries start at priority 0; enabling an enabled name or disabling a missing one
		/// changes nothing.
		/// </summary>
		protected internal void SetSASLMechanism(string Name, bool Value)
		{
			int index = FSASLMechanismsList.IndexOfName(Name);
			if ((index == -1) && (Value))
			{
				FSASLMechanismsList.Add(Name + "=0");
			}

			if ((index >= 0) && (!(Value)))
			{
				FSASLMechanismsList.RemoveAt(index);
			}
		}

		/// <summary>
		/// A missing name or a non-numeric value gives 0.
		/// </summary>
		protected internal int GetSASLMechanismPriority(string Name)
		{
			int result = SBStrUtils.__Global.StrToIntDef(FSASLMechanismsList.Value(Name), 0);
			return result;
		}

		/// <summary>
		/// Only enabled mechanisms take a priority; the entry is removed and added again, so it
		/// moves to the end of the list. Priority 5 for "NTLM" stores "NTLM=5".
		/// </summary>
		protected internal void SetSASLMechanismPriority(string Name, int Value)
		{
			int index = FSASLMechanismsList.IndexOfName(Name);
			if (index >= 0)
			{
				FSASLMechanismsList.RemoveAt(index);
				FSASLMechanismsList.Add(Name + "=" + SBStrUtils.__Global.IntToStr(Value));
			}
		}

		/// <summary>
		/// Values below 1024 are ignored without error, so 512 leaves the old size in place.
		/// </summary>
		protected internal void SetBinaryChunkSize(int Value)
		{
			if ((FBinaryChunkSize != Value) && (Value >= 1024))
			{
				FBinaryChunkSize = Value;
			}
		}

		protected internal bool GetSSLActive()
		{
			bool result = (FState == TSBSMTPState.ssEncrypted);
			return result;
		}

		/// <summary>
		/// Negative sizes are ignored. On a live connection the buffer is reallocated at once and
		/// its offset reset, which drops any bytes still cached; otherwise the new size takes
		/// effect at the next Open.
		/// </summary>
		protected internal void SetSendBufferSize(int Value)
		{
			if ((FSendBufferSize != Value) && (Value >= 0))
			{
				FSendBufferSize = Value;
				if (FClient.Active)
				{
					FSendBufferOffset = 0;
					SBUtils.__Global.SetLength(ref FSendBuffer, FSendBufferSize);
				}
			}
		}

		/// <summary>
		/// Appends the plain addresses first and then every member of every group to List; a null
		/// or empty address list adds nothing.
		/// </summary>
		protected internal void AddAddresses(SBMIME.TElMailAddressList Addresses, SBStringList.TElStringList List)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && (Addresses != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "AddAddresses", "Addresses Count: " + SBStrUtils.__Global.IntToStr(Addresses.TotalCount));
			}

			if ((Addresses == null) || (Addresses.TotalCount == 0))
			{
				return;
			}

			int index;
			int groupIndex;
			SBMIME.TElMailAddressGroup group;
			if (Addresses.Count != 0)
			{
				for (index = 0; index < Addresses.Count; index++)
				{
					List.Add(Addresses.GetAddress(index).Address);
				}
			}

			if (Addresses.GroupsCount != 0)
			{
				for (index = 0; index < Addresses.GroupsCount; index++)
				{
					group = Addresses.GetGroup(index);
					if (group.AddressesCount != 0)
					{
						for (groupIndex = 0; groupIndex < group.AddressesCount; groupIndex++)
						{
							List.Add(group[groupIndex].Address);
						}
					}
				}
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && (List != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "AddAddresses", "List:");
				for (index = 0; index < List.Count; index++)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "AddAddresses", List[index]);
				}
			}
		}

		/// <summary>
		/// Puts bytes into the send cache, and with CheckDots on doubles each dot that starts a
		/// line, as the DATA phase needs. It caches the bytes before such a dot, then one extra
		/// dot, and moves Offset to the original dot so it goes out with the next run. Example:
		/// "a\r\n.b" is cached as "a\r\n..b".
		/// </summary>
		protected internal void SendCached(byte[] Buffer, int Offset, int Count, bool CheckDots)
		{
			TElSMTPClient client = this;
			int dotIndex;
			int remaining;
			int length;
			byte[] copy = null;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				// For logging, the whole Buffer is copied, not only the range from Offset.
				SBUtils.__Global.SetLength(ref copy, (Buffer != null ? Buffer.Length : 0));
				SBUtils.__Global.SBMove(Buffer, 0, copy, 0, (Buffer != null ? Buffer.Length : 0));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendCached", "Buffer:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendCached", copy, 0, (copy != null) ? copy.Length : 0);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendCached", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendCached", "Count: " + SBStrUtils.__Global.IntToStr(Count));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendCached", "CheckDots: " + SBUtils.__Global.SBBoolToStr(CheckDots));
			}

			if (!(CheckDots))
			{
				client.PutToCache(Buffer, Offset, Count);
				return;
			}

			remaining = Count;
			dotIndex = __Global.ArrayIndexOf(Buffer, (byte)('.'), Offset, Count);
			while (dotIndex >= 0)
			{
				// A dot counts as line-leading when it is the first byte and FSendBufferLastBytes
				// is 0x0D0A, when it is the second byte after an LF and FSendBufferLastBytes is
				// 13, or when the two bytes before it in this buffer are CR LF.
				if (((dotIndex == Offset) && (FSendBufferLastBytes == 0x0D0A)) || ((dotIndex == Offset + 1) && (Buffer[Offset] == 10) && (FSendBufferLastBytes == 13)) || ((dotIndex > Offset + 1) && (Buffer[dotIndex - 2] == 13) && (Buffer[dotIndex - 1] == 10)))
				{
					length = dotIndex - Offset;
					if (length != 0)
					{
						client.PutToCache(Buffer, Offset, length);
						Offset += length;
						remaining -= length;
					}

					client.PutToCache((byte)('.'));
				}

				// The search resumes just after the dot found.
				dotIndex = __Global.ArrayIndexOf(Buffer, (byte)('.'), dotIndex + 1, Count - dotIndex - 1);
			}

			// Whatever follows the last stuffed dot, or the whole range when none was found, is
			// cached at the end.
			if (remaining != 0)
			{
				client.PutToCache(Buffer, Offset, remaining);
			}
		}

		/// <summary>
		/// Flushes first when the buffer is full, so the write never runs past FSendBuffer.
		/// </summary>
		protected internal void PutToCache(byte B)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "PutToCache", "B: " + SBStrUtils.__Global.IntToStr((int)B));
			}

			if (FSendBufferOffset == (FSendBuffer != null ? FSendBuffer.Length : 0))
			{
				client.FlushCache();
			}

			FSendBuffer[FSendBufferOffset] = B;
			FSendBufferOffset++;
		}

		/// <summary>
		/// Hands the cached bytes to SendData and then to DoSent; returns at once when nothing is
		/// cached.
		/// </summary>
		protected internal void FlushCache()
		{
			TElSMTPClient client = this;
			byte[] data = null;
			if (FSendBufferOffset == 0)
			{
				return;
			}

			client.SendData(FSendBuffer, 0, FSendBufferOffset);
			// A full buffer goes to DoSent as is; otherwise DoSent gets a copy trimmed to the
			// bytes sent, such as 300 bytes out of 1048576.
			if (FSendBufferOffset == (FSendBuffer != null ? FSendBuffer.Length : 0))
			{
				client.DoSent(FSendBuffer);
			}
			else
			{
				SBUtils.__Global.SetLength(ref data, FSendBufferOffset);
				SBUtils.__Global.SBMove(FSendBuffer, 0, data, 0, FSendBufferOffset);
				client.DoSent(data);
				SBUtils.__Global.ReleaseArray(ref data);
			}

			FSendBufferOffset = 0;
		}

		/// <summary>
		/// Reads a message header up to and including the blank line that ends it, and leaves
		/// Source right after it. Bytes are read one at a time through a read-caching wrapper and
		/// appended to the result. With no blank line found, Source is rewound to where it was and
		/// an empty result is returned.
		/// </summary>
		protected internal byte[] GetHeaderFromStream(System.IO.Stream Source)
		{
			TElSMTPClient client = this;
			SBStreams.TElReadCachingStream cachingStream;
			byte[] oneByte = null;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && (Source != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GetHeaderFromStream", "Source:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GetHeaderFromStream", Source);
			}

			int count;
			long startPosition;
			byte[] previous;
			byte[] current;
			byte[] header = SBUtils.__Global.EmptyAnsiString();
			count = 0;
			startPosition = Source.Position;
			SBUtils.__Global.SetLength(ref oneByte, 1);
			cachingStream = new SBStreams.TElReadCachingStream();
			try
			{
				cachingStream.Stream = Source;
				while (cachingStream.Read(oneByte, 0, 1) == 1)
				{
					previous = header;
					current = SBUtils.__Global.AnsiStringOfBytes(oneByte);
					header = SBStrUtils.__Global.SBConcatAnsiStrings(header, current);
					SBUtils.__Global.ReleaseArray(ref previous);
					SBUtils.__Global.ReleaseArray(ref current);
					count++;
					// Stops at CR LF as the first two bytes, an empty header, or at CR LF CR LF as
					// the last four. "A: b\r\n\r\n" stops after eight bytes.
					if (((count == 2) && (header[0] == 13 && header[1] == 10)) || ((count >= 4) && (header[count - 1] == 10 && header[count - 1 - 1] == 13 && header[count - 1 - 2] == 10 && header[count - 1 - 3] == 13)))
					{
						try
						{
							// Source is set from the byte count, so it ends just after the blank
							// line however far the wrapper read ahead; a stream that cannot seek
							// raises EElMIMEError unless DefaultExceptionHandler asks for a
							// rethrow.
							Source.Position = startPosition + (header != null ? header.Length : 0);
						}
						catch (System.Exception error)
						{
							if (SBBaseClasses.__Global.DefaultExceptionHandler(error, client.InternalObjectID))
							{
								throw;
							}
							throw new SBMIME.EElMIMEError(161795, "Invalid MIME header");
						}

						return header;
					}
				}

				try
				{
					Source.Position = startPosition;
					header = SBUtils.__Global.EmptyAnsiString();
				}
				catch (System.Exception error)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(error, client.InternalObjectID))
					{
						throw;
					}
					throw new SBMIME.EElMIMEError(161795, "Invalid MIME header");
				}
			}
			finally
			{
				object streamObject;
				streamObject = cachingStream;
				SBUtils.__Global.FreeAndNil(ref streamObject);
				cachingStream = (SBStreams.TElReadCachingStream)streamObject;
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GetHeaderFromStream", "Result: " + SBUtils.__Global.StringOfAnsiString(header));
			}

			return header;
		}

		/// <summary>
		/// Lets OnDSNOptions change the bits for this recipient, then maps them to the NOTIFY
		/// value. Example: 3 builds "SUCCESS,FAILURE," and the trailing comma is removed; 0 gives
		/// "NEVER".
		/// </summary>
		protected internal string NotifyOptionsToStr(string RcptTo, short Value, out bool IncludeORCPT)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "NotifyOptionsToStr", "RcptTo: " + RcptTo);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "NotifyOptionsToStr", "Value: " + SBStrUtils.__Global.IntToStr((int)Value));
			}

			short options;
			string result = SBStrUtils.__Global.EmptyString;
			// IncludeORCPT is set true here and not changed later, so ORCPT is added for every
			// recipient when DSN is on.
			IncludeORCPT = true;
			options = Value;
			client.DoDSNOptions(RcptTo, ref options);
			Value = options;
			if (Value == 0)
			{
				result = "NEVER";
				return result;
			}

			if ((1 & Value) > 0)
			{
				result = result + "SUCCESS" + ",";
			}

			if ((2 & Value) > 0)
			{
				result = result + "FAILURE" + ",";
			}

			if ((4 & Value) > 0)
			{
				result = result + "DELAY" + ",";
			}

			result = SBStrUtils.__Global.StringRemove(result, (result != null ? result.Length : 0) - 1, 1);
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "NotifyOptionsToStr", "IncludeORCPT: " + SBUtils.__Global.SBBoolToStr(IncludeORCPT));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "NotifyOptionsToStr", "Result: " + result);
			}

			return result;
		}

		/// <summary>
		/// Any value other than 1 or 2 throws, which stops MAIL FROM from being sent.
		/// </summary>
		protected internal string RetTypeToStr(short Value)
		{
			TElSMTPClient client = this;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "RetTypeToStr", "Value: " + SBStrUtils.__Global.IntToStr((int)Value));
			}

			string result;
			if ((int)Value == 1)
			{
				result = "FULL";
			}
			else if ((int)Value == 2)
				{
					result = "HDRS";
				}
				else
				{
					throw new EElSMTPError(169987, "Invalid parameter");
				}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "RetTypeToStr", "Result: " + result);
			}

			return result;
		}

		protected internal string GenerateEnvid(SBStringList.TElStringList RcptTo)
		{
			TElSMTPClient client = this;
			string envId;
			int index;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0) && (RcptTo != null))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GenerateEnvid", "RcptTo:");
				for (index = 0; index < RcptTo.Count; index++)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GenerateEnvid", RcptTo[index]);
				}
			}

			// Starts from a random 16-character string that the OnDSNEnvIDGenerate handler may
			// replace.
			envId = SBRandom.__Global.SBRndString(16);
			client.DoDSNEnvIDGenerate(RcptTo, ref envId);
			string result = envId;
			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "GenerateEnvid", "Result: " + result);
			}

			return result;
		}

		/// <summary>
		/// Greets with EHLO and falls back to HELO when EHLO is not answered with 250; a 550 or 504
		/// to either raises an unaccepted-domain error. Ten extension flags and the size limit are
		/// cleared first, so they reflect only the latest reply, which matters when EHLO is
		/// repeated after STARTTLS.
		/// </summary>
		protected internal void SendEHLO()
		{
			TElSMTPClient client = this;
			FExtEHLOSupported = false;
			FExtAuthLoginSupported = false;
			FExtAuthPlainSupported = false;
			FExtBinarySupported = false;
			FExtChunkingSupported = false;
			FExtDSNSupported = false;
			FExtSASLLoginSupported = false;
			FExtSizeSupported = false;
			FExtStartTLSSupported = false;
			FExtStatusCodesSupported = false;
			FMaxMessageSize = 0;
			int replyCode;
			string domain = FDomain;
			if (string.IsNullOrEmpty(domain))
			{
				domain = FSocket.LocalHostName;
			}

			if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "SendEHLO", "ActualDomain: " + domain);
			}

			replyCode = client.SendCmd("EHLO " + domain, __Global.EHLOAccCodes);
			if ((replyCode == 550) || (replyCode == 504))
			{
				throw new EElSMTPError(169986, replyCode, "Unaccepted domain name", replyCode);
			}

			// Only a 250 reply marks EHLO as supported and has its lines parsed.
			if (replyCode == 250)
			{
				FExtEHLOSupported = true;
				client.ParseEHLO(FLastGotString);
			}
			else
			{
				replyCode = client.SendCmd("HELO " + domain, __Global.EHLOAccCodes);
				if ((replyCode == 550) || (replyCode == 504))
				{
					throw new EElSMTPError(169986, replyCode, "Unaccepted domain name", replyCode);
				}

				// After HELO every extension flag stays false.
				if (replyCode != 250)
				{
					throw new SBCmdSSLClient.EElSSLCmdClientError(169985, replyCode, "Unaccepted server reply code %d", replyCode);
				}
			}
		}

		/// <summary>
		/// Sets defaults: port 25, DATA mode, 65536-byte chunks, a 1048576-byte send buffer
		/// allocated only at Open, Bcc removal on, explicit TLS mode but TLS off.
		/// </summary>
		public TElSMTPClient()
			: base()
		{
			TElSMTPClient client = this;
			FPort = 25;
			FAllowAuthentication = true;
			FAllowBinaryMode = false;
			FBinaryChunkSize = 65536;
			FForceAuthentication = false;
			FRemoveBCC = true;
			FSSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
			FState = TSBSMTPState.ssPlain;
			FUseSSL = false;
			FPassword = SBStrUtils.__Global.EmptyString;
			FUsername = SBStrUtils.__Global.EmptyString;
			FDomain = SBStrUtils.__Global.EmptyString;
			FExtEHLOSupported = false;
			FExtAuthLoginSupported = false;
			FExtAuthPlainSupported = false;
			FExtBinarySupported = false;
			FExtChunkingSupported = false;
			FExtDSNSupported = false;
			FExtSASLLoginSupported = false;
			FExtSizeSupported = false;
			FExtStartTLSSupported = false;
			FExtStatusCodesSupported = false;
			FMaxMessageSize = 0;
			FSASLMechanismsList = new SBStringList.TElStringList();
			SBUtils.__Global.SetLength(ref FExtSASLMechanisms, (int)(0));
			FSendBufferSize = 1048576;
			FSendBufferOffset = 0;
			SBUtils.__Global.SetLength(ref FSendBuffer, (int)(0));
			FAuthPlainPriority = 20;
			FAuthLoginPriority = 10;
			FAuthSASLPriority = 30;
			// DIGEST-MD5, CRAM-MD5 and NTLM are enabled through the indexer, each at priority 0.
			client["DIGEST-MD5"] = true;
			client["CRAM-MD5"] = true;
			client["NTLM"] = true;
			// No DSN notify bits, so NOTIFY=NEVER, and return type 2, so RET=HDRS.
			FDSNOptions = (short)(0);
			FDSNReturnType = (short)(2);
		}

		/// <summary>
		/// Frees the mechanism list and clears credentials, domain and buffers before the base
		/// class tears down.
		/// </summary>
		public override void Destroy()
		{
			object listObject = FSASLMechanismsList;
			SBUtils.__Global.FreeAndNil(ref listObject);
			FSASLMechanismsList = (SBStringList.TElStringList)listObject;
			SBUtils.__Global.ReleaseString(ref FUsername);
			SBUtils.__Global.ReleaseString(ref FPassword);
			SBUtils.__Global.ReleaseString(ref FDomain);
			SBUtils.__Global.ReleaseArray(ref FSendBuffer);
			SBUtils.__Global.ReleaseArray(ref FExtSASLMechanisms);
			base.Destroy();
		}

		/// <summary>
		/// Sends QUIT only when not silent and the connection is active; a failed QUIT makes the
		/// rest of the close silent unless DefaultExceptionHandler asks for a rethrow. The send
		/// buffer goes to zero length either way and is sized again at the next Open.
		/// </summary>
		public override void Close(bool Silent = false)
		{
			TElSMTPClient client = this;
			try
			{
				if ((!Silent) && (client.Active))
				{
					client.SendCmd("QUIT", __Global.QUITAccCodes);
				}
			}
			catch (System.Exception error)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(error, client.InternalObjectID))
				{
					throw;
				}
				Silent = true;
			}

			SBUtils.__Global.SetLength(ref FSendBuffer, (int)(0));
			base.Close(Silent);
		}

		public override void Open()
		{
			TElSMTPClient client = this;
			// A license check runs first; a key that is set but lacks the needed package makes
			// Open throw.
			SBUtils.__Global.CheckLicenseKey();
			if ((SBUtils.__Global.SwSLicenseKeySet()) && (!(SBUtils.__Global.SwSPackageIncluded((int)(19)))))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			if (SBUtils.__Global.GetTimeLen() != 1u)
			{
				__Global.TickCounter();
			}

			// Per-connection state is reset so nothing from a previous session carries over.
			FLastGotString = "";
			FState = TSBSMTPState.ssPlain;
			SBUtils.__Global.SetLength(ref FInBuffer, (int)(0));
			FErrorOccured = false;
			FExtEHLOSupported = false;
			// TLS is enabled on the socket from the start only for UseSSL in implicit mode.
			FClient.Enabled = (client.UseSSL) && ((int)FSSLMode == (int)SBSSLCommon.TSBSSLMode.smImplicit);
			base.Open();
			if ((FClient.Enabled) && (FClient.Active))
			{
				FState = TSBSMTPState.ssEncrypted;
			}

			SBUtils.__Global.SetLength(ref FSendBuffer, (int)(FSendBufferSize));
			// The server must greet with 220 before anything is sent.
			int replyCode = client.GetReply();
			if (replyCode != 220)
			{
				throw new EElSMTPError(165889, replyCode, "Unaccepted server reply code %d", replyCode);
			}

			client.SendEHLO();
			// In explicit mode the upgrade fails early only when EHLO worked and did not list
			// STARTTLS; after a HELO fallback STARTTLS is tried anyway.
			if ((FUseSSL) && ((int)FSSLMode == (int)SBSSLCommon.TSBSSLMode.smExplicit))
			{
				if ((FExtEHLOSupported) && (!(FExtStartTLSSupported)))
				{
					throw new EElSMTPError(75782, "Server does not support STARTTLS");
				}

				client.EstablishSSLSession();
			}
		}

		/// <summary>
		/// Sends STARTTLS, starts TLS on the open socket and pumps incoming data until the TLS
		/// layer is active, a fatal error is reported, or SocketTimeout milliseconds pass. On
		/// success it repeats EHLO when EHLO worked, since the server may list other extensions
		/// over TLS.
		/// </summary>
		public void EstablishSSLSession()
		{
			TElSMTPClient client = this;
			uint startTick;
			SBCmdSSLClient.EElSSLCmdClientError error;
			try
			{
				try
				{
					client.SendCmd("STARTTLS", __Global.StartTLSAccCodes);
				}
				catch (SBCmdSSLClient.EElSSLCmdClientError startTLSError)
				{
					error = startTLSError;
					if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
					{
						SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EstablishSSLSession", error);
					}

					// Only a 500 code stops here; other STARTTLS errors fall through to the
					// handshake.
					if (error.ErrorCode == 500)
					{
						FState = TSBSMTPState.ssPlain;
						throw new EElSMTPError(75782, error.ErrorCode, "Server cannot perform SSL negotiation due to error %d", error.ErrorCode);
					}
				}

				// Cleared so that only errors from this handshake end the loop below.
				FErrorOccured = false;
				FClient.Close(false);
				FClient.Enabled = true;
				FClient.Open();
				startTick = SBUtils.__Global.GetTickCount();
				while ((!(FClient.Active)) && (!(FErrorOccured)))
				{
					// A SocketTimeout of 0 or less waits without limit. A timeout is reported as a
					// fatal error, which sets FErrorOccured and ends the loop.
					if ((client.SocketTimeout > 0) && (SBUtils.__Global.TickDiff(startTick, SBUtils.__Global.GetTickCount()) >= (uint)client.SocketTimeout))
					{
						DoError(this, 73730, true, false);
					}
					else
					{
						DataAvailable();
					}
				}

				if (FClient.Active)
				{
					FState = TSBSMTPState.ssEncrypted;
				}
				else
				{
					FState = TSBSMTPState.ssPlain;
				}

				if (FErrorOccured)
				{
					throw new EElSMTPError(75782, FErrorCode, "Server cannot perform SSL negotiation due to error %d", FErrorCode);
				}
			}
			catch (SBCmdSSLClient.EElSSLCmdClientError sslError)
			{
				error = sslError;
				if ((SBDumper.__Global.Dumper != null) && ((int)SBDumper.__Global.Dumper.Level != 0))
				{
					SBDumper.__Global.Dumper.WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, client.InternalObjectID, "Mail", "SBSMTPClient", "TElSMTPClient", "EstablishSSLSession", error);
				}
				// An EElSMTPError raised above passes through unchanged; other command errors are
				// rewrapped with the same message.
				if (error is EElSMTPError)
				{
					throw;
				}
				throw new EElSMTPError(75782, error.ErrorCode, "Server cannot perform SSL negotiation due to error %d", error.ErrorCode);
			}

			if (FExtEHLOSupported)
			{
				client.SendEHLO();
			}
		}

		/// <summary>
		/// Runs Authenticate unless AllowAuthentication is off; meant to follow Open.
		/// </summary>
		public void Login()
		{
			TElSMTPClient client = this;
			if (FAllowAuthentication)
			{
				client.Authenticate();
			}
		}

		/// <summary>
		/// Takes the envelope sender from Sender, else From, else empty, and recipients from To, CC
		/// and BCC; then assembles the message into memory and sends it through the stream
		/// overload.
		/// </summary>
		public void Send(SBMIME.TElMessage Message)
		{
			TElSMTPClient client = this;
			string mailFrom;
			if (Message.Sender.Count != 0)
			{
				mailFrom = Message.Sender.GetAddress(0).Address;
			}
			else if (Message.From.Count != 0)
				{
					mailFrom = Message.From.GetAddress(0).Address;
				}
				else
				{
					mailFrom = SBStrUtils.__Global.EmptyString;
				}

			SBStringList.TElStringList recipients = new SBStringList.TElStringList();
			int index;
			System.IO.MemoryStream stream;
			try
			{
				for (index = 0; index < Message.To_.Count; index++)
				{
					recipients.Add(Message.To_.GetAddress(index).Address);
				}

				for (index = 0; index < Message.CC.Count; index++)
				{
					recipients.Add(Message.CC.GetAddress(index).Address);
				}

				for (index = 0; index < Message.BCC.Count; index++)
				{
					recipients.Add(Message.BCC.GetAddress(index).Address);
				}

				stream = new System.IO.MemoryStream();
				try
				{
					index = Message.AssembleMessage(stream, false);
					// A nonzero assembly result is passed on inside the error.
					if (index != 0)
					{
						throw new SBMIME.EElMIMEError(161794, index, "Mail message assembly failed with error %d", index);
					}

					// Rewound so the whole assembled message is sent.
					stream.Position = 0;

					client.Send(mailFrom, recipients, stream);
				}
				finally
				{
					object streamObject;
					streamObject = stream;
					SBUtils.__Global.FreeAndNil(ref streamObject);
					stream = (System.IO.MemoryStream)streamObject;
				}			
			}
			finally
			{
				object recipientsObject;
				recipientsObject = recipients;
				SBUtils.__Global.FreeAndNil(ref recipientsObject);
				recipients = (SBStringList.TElStringList)recipientsObject;
				SBUtils.__Global.ReleaseString(ref mailFrom);
			}
		}

		/// <summary>
		/// Saves the message to memory and lets the header-parsing overload find the sender and
		/// recipients.
		/// </summary>
		public void Send(SBSimpleMIME.TElSimpleMIMEMessage Message)
		{
			TElSMTPClient client = this;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				Message.SaveToStream(stream);
				stream.Position = 0;
				client.Send(stream);
			}
			finally
			{
				object streamObject;
				streamObject = stream;
				SBUtils.__Global.FreeAndNil(ref streamObject);
				stream = (System.IO.MemoryStream)streamObject;
			}
		}

		public void Send(string MailFrom, SBStringList.TElStringList RcptTo, SBStringList.TElStringList Message)
		{
			TElSMTPClient client = this;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				// The lines are written as UTF-8 before sending.
				Message.SaveToStream(stream, System.Text.Encoding.UTF8);
				stream.Position = 0;
				client.Send(MailFrom, RcptTo, stream);
			}
			finally
			{
				object streamObject;
				streamObject = stream;
				SBUtils.__Global.FreeAndNil(ref streamObject);
				stream = (System.IO.MemoryStream)streamObject;
			}
		}

		/// <summary>
		/// Sends one message from the current stream position with the given envelope. With binary
		/// mode allowed and BINARYMIME and CHUNKING offered it uses SendChunked; otherwise it uses
		/// DATA, sends the body dot-stuffed, ends it with bytes from MessageEnd and expects 250.
		/// </summary>
		public void Send(string MailFrom, SBStringList.TElStringList RcptTo, System.IO.Stream Message)
		{
			TElSMTPClient client = this;
			if ((FExtBinarySupported) && (FExtChunkingSupported) && (client.AllowBinaryMode))
			{
				client.SendChunked(MailFrom, RcptTo, Message);
				return;
			}

			int index;
			string lastReply;
			long readCount;
			long sent;
			long total;
			bool cancel;
			bool includeORCPT;
			byte[] buffer = null;
			FSendBufferOffset = 0;
			// Set as if a CR LF came just before, since the message data starts a new line, so a
			// dot in the first bytes is never judged against bytes from an earlier message.
			FSendBufferLastBytes = 0x0D0A;
			// total counts bytes from the current position: 10000 bytes left with a 20-character
			// Bcc line removed gives 9978, the value sent as SIZE.
			total = SBStreams.__Global.StreamSize(Message) - SBStreams.__Global.StreamPosition(Message);
			SBStringList.TElStringList headerLines;
			System.Text.StringBuilder builder;
			// The header is read and cut before MAIL FROM so SIZE reflects the removal; Message is
			// left just after the header.
			if (FRemoveBCC)
			{
				headerLines = new SBStringList.TElStringList();
				try
				{
					headerLines.Text = SBUtils.__Global.StringOfBytes(client.GetHeaderFromStream(Message));
					for (index = 0; index < headerLines.Count; index++)
					{
						// Same Bcc removal as in SendChunked: the first Bcc line and its folded
						// lines go, each lowering total by its length plus 2.
						if (SBStrUtils.__Global.StringStartsWith(headerLines[index], "BCC:", true))
						{
							total -= (headerLines[index] != null ? headerLines[index].Length : 0) + 2;
							headerLines.RemoveAt(index);

							while ((index < headerLines.Count) && (headerLines[index] != null ? headerLines[index].Length : 0) > 0 && ((headerLines[index][0] == ' ') || (headerLines[index][0] == '\t')))
							{
								total -= (headerLines[index] != null ? headerLines[index].Length : 0) + 2;
								headerLines.RemoveAt(index);
							}

							break;
						}
					}

					buffer = SBUtils.__Global.BytesOfString(headerLines.Text);
				}
				finally
				{
					object headerObject;
					headerObject = headerLines;
					SBUtils.__Global.FreeAndNil(ref headerObject);
					headerLines = (SBStringList.TElStringList)headerObject;
				}
			}

			try
			{
				builder = new System.Text.StringBuilder(50);
				builder.Append("MAIL FROM: <");
				builder.Append(StripLineBreaks(MailFrom));
				builder.Append('>');
				if (FExtSizeSupported)
				{
					builder.Append(" SIZE=");
					builder.Append(SBStrUtils.__Global.IntToStr(total));
				}

				if (FExtDSNSupported)
				{
					builder.Append(" RET=");
					builder.Append(client.RetTypeToStr(FDSNReturnType));
					builder.Append(" ENVID=");
					builder.Append(client.GenerateEnvid(RcptTo));
				}

				client.SendCmd(builder.ToString(), __Global.FROMAccCodes);
				for (index = 0; index < RcptTo.Count; index++)
				{
					builder.Length = 0;
					builder.Append("RCPT TO: <");
					builder.Append(StripLineBreaks(RcptTo[index]));
					builder.Append('>');
					if (FExtDSNSupported)
					{
						builder.Append(" NOTIFY=");
						builder.Append(client.NotifyOptionsToStr(RcptTo[index], FDSNOptions, out includeORCPT));
						if (includeORCPT)
						{
							builder.Append(" ORCPT=rfc822;");
							builder.Append(__Global.EncodeXtext(RcptTo[index]));
						}
					}

					client.SendCmd(builder.ToString(), __Global.RCPTAccCodes);
				}

				// After DATA is accepted, progress is reported before and after the cut header is
				// sent.
				client.SendCmd("DATA", __Global.DATAAccCodes);
				cancel = false;
				sent = 0;
				if (FRemoveBCC)
				{
					client.DoProgress(total, sent, ref cancel);
					if (cancel)
					{
						Close(true);
						SBUtils.__Global.ReleaseArray(ref buffer);
						return;
					}

					// The cut header is cached without dot checks.
					client.SendCached(buffer, 0, (buffer != null ? buffer.Length : 0), false);
					sent += (buffer != null ? buffer.Length : 0);
					client.DoProgress(total, sent, ref cancel);
					if (cancel)
					{
						Close(true);
						SBUtils.__Global.ReleaseArray(ref buffer);
						return;
					}
				}

				client.DoProgress(total, sent, ref cancel);
				if (cancel)
				{
					Close(true);
					SBUtils.__Global.ReleaseArray(ref buffer);
					return;
				}

				SBUtils.__Global.ReleaseArray(ref buffer);
				// The header buffer is replaced by a read buffer of FBinaryChunkSize bytes for the
				// body.
				SBUtils.__Global.SetLength(ref buffer, FBinaryChunkSize);
				while (Message.Position < Message.Length)
				{
					readCount = Message.Read(buffer, 0, (buffer != null ? buffer.Length : 0));
					// Body bytes are dot-stuffed on their way into the cache.
					client.SendCached(buffer, 0, (int)(readCount), true);
					sent += readCount;
					client.DoProgress(total, sent, ref cancel);
					if (cancel)
					{
						Close(true);
						SBUtils.__Global.ReleaseArray(ref buffer);
						return;
					}
				}

				// If FSendBufferLastBytes is not 0x0D0A, all five bytes of MessageEnd are sent;
				// otherwise only the three starting at index 2.
				if (FSendBufferLastBytes != 0x0D0A)
				{
					client.SendCached(__Global.MessageEnd, 0, 5, false);
				}
				else
				{
					client.SendCached(__Global.MessageEnd, 2, 3, false);
				}

				client.FlushCache();
				// After the end marker the server must answer 250; any other code raises an error,
				// which the catch below turns into an RSET.
				index = client.GetReply();
				if (index != 250)
				{
					throw new SBCmdSSLClient.EElSSLCmdClientError(169985, index, "Unaccepted server reply code %d", index);
				}

				SBUtils.__Global.ReleaseArray(ref buffer);
			}
			catch (SBCmdSSLClient.EElSSLCmdClientError)
			{
				// Same RSET handling as in SendChunked: the failed reply stays in FLastGotString
				// and the error is rethrown.
				lastReply = FLastGotString;
				client.SendCmd("RSET", __Global.RSETAccCodes);
				FLastGotString = lastReply;
				throw;
			}
		}

		/// <summary>
		/// Finds the envelope in the message header and sends the whole message, header included.
		/// The sender must be exactly one address from Sender, or from From when Sender is absent,
		/// and there must be at least one To, Cc or Bcc recipient; otherwise an EElSMTPError is
		/// thrown before any command is sent.
		/// </summary>
		public void Send(System.IO.Stream Message)
		{
			TElSMTPClient client = this;
			byte[] header;
			string parseState = null;
			SBMIME.TElMessageHeader messageHeader;
			long position = SBStreams.__Global.StreamPosition(Message);
			header = client.GetHeaderFromStream(Message);
			// GetHeaderFromStream moves past the header, so the position is restored for sending.
			SBStreams.__Global.SetStreamPosition(Message, position);
			string mailFrom = default(string);
			SBStringList.TElStringList recipients = new SBStringList.TElStringList();
			SBMIME.TElMailAddressList originators;
			object holder;
			try
			{
				messageHeader = new SBMIME.TElMessageHeader();
				try
				{
					// A Parse result above 1 counts as failure.
					if (messageHeader.Parse(header, ref parseState, false) > 1)
					{
						throw new EElSMTPError(161796, "Failed to parse message header");
					}

					originators = messageHeader.GetMailAddressList("Sender", 0);
					if (originators == null)
					{
						originators = messageHeader.GetMailAddressList("From", 0);
						if (originators == null)
						{
							throw new EElSMTPError(161793, "No message originator found");
						}
					}

					if (originators.TotalCount == 0)
					{
						throw new EElSMTPError(161793, "No message originator found");
					}

					if (originators.TotalCount > 1)
					{
						throw new EElSMTPError(161797, "Multiple message originators found");
					}

					mailFrom = originators.GetAddressFromAll(0).Address;
					client.AddAddresses(messageHeader.GetMailAddressList("To", 0), recipients);
					client.AddAddresses(messageHeader.GetMailAddressList("Cc", 0), recipients);
					client.AddAddresses(messageHeader.GetMailAddressList("Bcc", 0), recipients);
					if (recipients.Count == 0)
					{
						throw new EElSMTPError(161793, "No message recipients found");
					}
				}
				finally
				{
					holder = messageHeader;
					SBUtils.__Global.FreeAndNil(ref holder);
					messageHeader = (SBMIME.TElMessageHeader)holder;
				}

				client.Send(mailFrom, recipients, Message);
			}
			finally
			{
				holder = recipients;
				SBUtils.__Global.FreeAndNil(ref holder);
				recipients = (SBStringList.TElStringList)holder;
				SBUtils.__Global.ReleaseString(ref mailFrom);
				SBUtils.__Global.ReleaseArray(ref header);
			}
		}

		/// <summary>
		/// Disables every SASL mechanism, so CanUseSASL returns false until one is enabled again.
		/// </summary>
		public void ClearSASLMechanisms()
		{
			FSASLMechanismsList.Clear();
		}

		/// <summary>
		/// True when the named SASL mechanism is enabled; setting true adds it at priority 0 and
		/// setting false removes it.
		/// </summary>
		[IndexerName("SASLMechanism")]
		public bool this[ string Name ]
		{
			get
			{
				TElSMTPClient client = this;
				return client.GetSASLMechanism(Name);
			}

			set
			{
				TElSMTPClient client = this;
				client.SetSASLMechanism(Name, value);
			}
		}

		/// <summary>
		/// Reads the priority of one SASL mechanism by name; 0 for a missing name.
		/// </summary>
		[ SpecialName ]
		public int get_SASLMechanismPriorities(string Name)
		{
			TElSMTPClient client = this;
			return client.GetSASLMechanismPriority(Name);
		}

		/// <summary>
		/// Sets the priority of one enabled SASL mechanism by name; a name not enabled is left out.
		/// </summary>
		[ SpecialName ]
		public void set_SASLMechanismPriorities(string Name, int value)
		{
			TElSMTPClient client = this;
			client.SetSASLMechanismPriority(Name, value);
		}

		/// <summary>
		/// Returns the array itself, as filled by ParseEHLO.
		/// </summary>
		public string[] ExtSASLMechanisms
		{
			get
			{
				return FExtSASLMechanisms;
			}
		}

		public bool ExtensionChunkingSupported
		{
			get
			{
				return FExtChunkingSupported;
			}
		}

		public bool ExtensionBinarySupported
		{
			get
			{
				return FExtBinarySupported;
			}
		}

		public bool ExtensionAuthPlainSupported
		{
			get
			{
				return FExtAuthPlainSupported;
			}
		}

		public bool ExtensionAuthLoginSupported
		{
			get
			{
				return FExtAuthLoginSupported;
			}
		}

		public bool ExtensionSASLLoginSupported
		{
			get
			{
				return FExtSASLLoginSupported;
			}
		}

		public bool ExtensionSizeSupported
		{
			get
			{
				return FExtSizeSupported;
			}
		}

		public bool ExtensionDSNSupported
		{
			get
			{
				return FExtDSNSupported;
			}
		}

		public bool ExtensionStatusCodesSupported
		{
			get
			{
				return FExtStatusCodesSupported;
			}
		}

		public bool ExtensionEHLOSupported
		{
			get
			{
				return FExtEHLOSupported;
			}
		}

		/// <summary>
		/// 0 when the server gave no SIZE value.
		/// </summary>
		public int MaxMessageSize
		{
			get
			{
				return FMaxMessageSize;
			}
		}

		/// <summary>
		/// True while the TLS layer is active for this session.
		/// </summary>
		public bool SSLActive
		{
			get
			{
				TElSMTPClient client = this;
				return client.GetSSLActive();
			}
		}

		public bool AllowAuthentication
		{
			get
			{
				return FAllowAuthentication;
			}

			set
			{
				FAllowAuthentication = value;
			}
		}

		public bool AllowBinaryMode
		{
			get
			{
				return FAllowBinaryMode;
			}

			set
			{
				FAllowBinaryMode = value;
			}
		}

		public int AuthLoginPriority
		{
			get
			{
				return FAuthLoginPriority;
			}

			set
			{
				FAuthLoginPriority = value;
			}
		}

		public int AuthPlainPriority
		{
			get
			{
				return FAuthPlainPriority;
			}

			set
			{
				FAuthPlainPriority = value;
			}
		}

		public int AuthSASLPriority
		{
			get
			{
				return FAuthSASLPriority;
			}

			set
			{
				FAuthSASLPriority = value;
			}
		}

		/// <summary>
		/// The setter ignores values below 1024.
		/// </summary>
		public int BinaryChunkSize
		{
			get
			{
				return FBinaryChunkSize;
			}

			set
			{
				TElSMTPClient client = this;
				client.SetBinaryChunkSize(value);
			}
		}

		public string Domain
		{
			get
			{
				return FDomain;
			}

			set
			{
				FDomain = value;
			}
		}

		public bool ForceAuthentication
		{
			get
			{
				return FForceAuthentication;
			}

			set
			{
				FForceAuthentication = value;
			}
		}

		public string Password
		{
			get
			{
				return FPassword;
			}

			set
			{
				FPassword = value;
			}
		}

		/// <summary>
		/// Only the header line is cut; overloads that read Bcc addresses still send them RCPT TO.
		/// </summary>
		public bool RemoveBCC
		{
			get
			{
				return FRemoveBCC;
			}

			set
			{
				FRemoveBCC = value;
			}
		}

		/// <summary>
		/// A change on a live connection reallocates the buffer and drops any cached bytes.
		/// </summary>
		public int SendBufferSize
		{
			get
			{
				return FSendBufferSize;
			}

			set
			{
				TElSMTPClient client = this;
				client.SetSendBufferSize(value);
			}
		}

		/// <summary>
		/// Read only when UseSSL is true.
		/// </summary>
		public SBSSLCommon.TSBSSLMode SSLMode
		{
			get
			{
				return FSSLMode;
			}

			set
			{
				FSSLMode = value;
			}
		}

		public bool UseSSL
		{
			get
			{
				return FUseSSL;
			}

			set
			{
				FUseSSL = value;
			}
		}

		public string Username
		{
			get
			{
				return FUsername;
			}

			set
			{
				FUsername = value;
			}
		}

		/// <summary>
		/// Bits 1, 2 and 4 map to SUCCESS, FAILURE and DELAY in NOTIFY, and 0 maps to NEVER.
		/// </summary>
		public short DSNOptions
		{
			get
			{
				return FDSNOptions;
			}

			set
			{
				FDSNOptions = value;
			}
		}

		/// <summary>
		/// 1 for FULL, 2 for HDRS; other values make a DSN-enabled send throw.
		/// </summary>
		public short DSNReturnType
		{
			get
			{
				return FDSNReturnType;
			}

			set
			{
				FDSNReturnType = value;
			}
		}

		/// <summary>
		/// Handlers are combined, so each added handler is called in turn with the same Cancel
		/// flag.
		/// </summary>
		public event SBTypes.TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (SBTypes.TSBProgressEvent) Delegate.Combine(FOnProgress, value);
			}

			remove
			{
				FOnProgress = (SBTypes.TSBProgressEvent) Delegate.Remove(FOnProgress, value);
			}
		}

		public event TSBSMTPDSNEnvIDGenerateEvent OnDSNEnvIDGenerate
		{
			add
			{
				FOnDSNEnvIDGenerate = (TSBSMTPDSNEnvIDGenerateEvent) Delegate.Combine(FOnDSNEnvIDGenerate, value);
			}

			remove
			{
				FOnDSNEnvIDGenerate = (TSBSMTPDSNEnvIDGenerateEvent) Delegate.Remove(FOnDSNEnvIDGenerate, value);
			}
		}

		public event TSBSMTPDSNOptionsEvent OnDSNOptions
		{
			add
			{
				FOnDSNOptions = (TSBSMTPDSNOptionsEvent) Delegate.Combine(FOnDSNOptions, value);
			}

			remove
			{
				FOnDSNOptions = (TSBSMTPDSNOptionsEvent) Delegate.Remove(FOnDSNOptions, value);
			}
		}
	}
}
