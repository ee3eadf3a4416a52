/*
 * Wraps a TElIMAPClient as an IMAP component that connects and logs in, manages mailboxes, and
 * lists, appends, fetches, flags and expunges messages, forwarding protocol traffic, progress and
 * notifications to an optional host object. The connect method creates the client, and most later
 * operations first check that a client exists and, for message work, that a mailbox is selected or
 * examined. Mailbox entries and message summaries are cached locally; the message cache and the
 * current mailbox each have their own critical section, and IDLE updates arriving through the
 * client's OnIdle event touch both. Settings are read and written by name through the cb and cc
 * overrides, and the nested mw class supplies the type and a factory.
 */
using System;
using System.IO;
using SBIMAPClient;
using SBSSLCommon;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Component class; host is set only when the owner passed to the constructor is an sbx200cd.
	/// </summary>
	public class sbx200ce : sbx200bq
	{
		protected sbx200cd host;

		protected TElIMAPClient client;

		/// <summary>
		/// True only after an unfiltered listing filled the message cache; append methods add the
		/// new message to the cache only while it is true.
		/// </summary>
		protected bool allMessagesListed;

		protected sbx200cf currentMailbox;

		protected SBThreading.TElCriticalSection mailboxLock;

		/// <summary>
		/// lastCommand and expectingCommand let HandleLog pair each reply line with the command
		/// that produced it.
		/// </summary>
		protected string lastCommand;

		protected bool expectingCommand;

		protected sbx200cg mailboxes;

		/// <summary>
		/// Message held for the append-from-message and fetch-to-message methods; set through
		/// a(sbx200ch) and cleared before each fetch into it.
		/// </summary>
		protected sbx200ch message;

		protected sbx200ci messages;

		protected SBThreading.TElCriticalSection messagesLock;

		protected string password;

		protected sbx200cj serverInfo;

		protected string username;

		protected string authentications;

		protected bool idleAuto;

		protected int idleTimeout;

		protected string listCriteria;

		protected int maxLineLength;

		protected bool selectInbox;

		protected string tempPath;

		/// <summary>
		/// Extra header names requested beyond the five standard ones; null when none, or the
		/// single entry "*" when all headers are requested.
		/// </summary>
		protected string[] extraHeaders;

		/// <summary>
		/// IMAP fetch item list built by SetOtherHeaders and used by ListMessages and
		/// AddMessageByUID; the constructor calls SetOtherHeaders so it is never unset.
		/// </summary>
		protected string fetchItems;

		protected void UpdateConnectionInfo()
		{
			// Web tunnel response headers and body are copied only when ProxyType is 3.
			if (bia.ProxyType == 3)
			{
				bia.ResponseHeaders = client.WebTunnelResponseHeaders.Text;
				bia.ResponseBody = client.WebTunnelResponseBody;
			}
			sbx200ml.a(client, bii);
		}

		/// <summary>
		/// Turns the comma-separated authentications setting into client priorities, where earlier
		/// entries rank higher. With the default "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM" (count 4), PLAIN
		/// gets 4, DIGEST-MD5 gets 3, CRAM-MD5 2 and NTLM 1, and SASLLoginPriority takes 3 from the
		/// first non-PLAIN entry. Does nothing while no client exists, so it only takes effect from
		/// CreateClient.
		/// </summary>
		protected void ApplyAuthentications()
		{
			int count;
			string method;
			if (client == null)
			{
				return;
			}
			// Priorities and mechanisms are reset first, so methods missing from the list stay
			// disabled.
			client.PlainLoginPriority = 0;
			client.SASLLoginPriority = 0;
			client.ClearSASLMechanisms();
			string[] methods = SBStrUtils.__Global.StringSplit(authentications, ',');
			if (methods != null)
			{
				count = methods.Length;
			}
			else
			{
				count = 0;
			}

			for (int index = 0; index < count; index++)
			{
				method = methods[index];
				if (SBStrUtils.__Global.StringEquals(method, "PLAIN"))
				{
					client.PlainLoginPriority = count - index;
				}
				else
				{
					// Only the first SASL method in the list sets the overall SASL priority; later
					// ones only get their own mechanism priority.
					if (client.SASLLoginPriority == 0)
					{
						client.SASLLoginPriority = count - index;
					}
					client[method] = true;
					client.set_SASLMechanismPriorities(method, count - index);
				}
			}
		}

		/// <summary>
		/// Clears all state left from an earlier session (message, current mailbox, server info,
		/// command tracking, both caches), then builds and wires a fresh client from the current
		/// settings. IdleAuto, IdleTimeout and MaxLineLength are copied here, so changes to
		/// MaxLineLength apply only to the next connection.
		/// </summary>
		protected void CreateClient(string address, int port)
		{
			object obj = message;
			sbx200jo.a(ref obj);
			message = (sbx200ch)obj;
			ResetCurrentMailbox();
			serverInfo.c();
			lastCommand = sbx200jo.i();
			expectingCommand = true;
			mailboxes.Clear();
			messages.Clear();
			allMessagesListed = false;
			client = new TElIMAPClient();
			client.IdleAuto = idleAuto;
			client.IdleTimeout = idleTimeout;
			b(client);
			client.OnError += HandleError;
			client.OnIdle += HandleIdle;
			client.OnLog += HandleLog;
			client.OnProgress += HandleProgress;
			client.Address = address;
			client.AutoCAPA = TSBIMAPAutoCAPAMode.capaBoth;
			client.MaxLineLength = maxLineLength;
			client.Port = port;
			a(client);
			// TLSMode 0 and 1 both leave SSL off on the client; 2 selects explicit and 3 implicit
			// SSL. Mode 2 also triggers the STARTTLS step in the connect method.
			switch (bic.TLSMode)
			{
				case 0:
					client.UseSSL = false;
					break;

				case 1:
					client.UseSSL = false;
					break;

				case 2:
					client.UseSSL = true;
					client.SSLMode = TSBSSLMode.smExplicit;
					break;

				case 3:
					client.UseSSL = true;
					client.SSLMode = TSBSSLMode.smImplicit;
					break;
			}

			// Must follow client creation, because ApplyAuthentications returns early while client
			// is null.
			ApplyAuthentications();
			ds();
		}

		protected void CheckConnected()
		{
			if (client == null)
			{
				sbx200jo.b(1048579, "The client is not connected");
			}
		}

		protected void CheckMailboxSelected()
		{
			if (currentMailbox == null)
			{
				sbx200jo.b(1048579, "No current mailbox");
			}
		}

		/// <summary>
		/// Drops the current mailbox and empties the message cache; each lock is held only for its
		/// own part, so the two are not released together.
		/// </summary>
		protected void ResetCurrentMailbox()
		{
			mailboxLock.Acquire();
			try
			{
				object obj = currentMailbox;
				sbx200jo.a(ref obj);
				currentMailbox = (sbx200cf)obj;
			}
			finally
			{
				mailboxLock.Release();
			}
			messagesLock.Acquire();
			try
			{
				messages.Clear();
				// Cleared with the cache, so appends stop adding to a cache that no longer mirrors
				// the mailbox.
				allMessagesListed = false;
			}
			finally
			{
				messagesLock.Release();
			}
		}

		/// <summary>
		/// Linear, exact-name search of the cached mailbox list; returns -1 when absent.
		/// </summary>
		protected int IndexOfMailbox(string name)
		{
			for (int index = 0; index < mailboxes.Count; index++)
			{
				if (SBStrUtils.__Global.StringEquals(mailboxes.a(index).Name, name))
				{
					return index;
				}
			}

			return -1;
		}

		protected int IndexOfMailbox(TElIMAPMailBoxesList list, string name)
		{
			for (int index = 0; index < list.Count; index++)
			{
				if (SBStrUtils.__Global.StringEquals(list.Get(index).Name, name))
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Linear search of the message cache by UID; returns -1 when the UID is not cached.
		/// </summary>
		protected int IndexOfMessage(int uid)
		{
			for (int index = 0; index < messages.Count; index++)
			{
				if (messages.a(index).UID == uid)
				{
					return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Fetches one message by UID with the current fetchItems and appends its summary to the
		/// cache under messagesLock. An empty fetch response leaves the cache unchanged; sbx200n
		/// exceptions are rethrown and any other exception goes to sbx200ki.a.
		/// </summary>
		protected void AddMessageByUID(int uid)
		{
			try
			{
				TElIMAPFetchResponse response;
				object obj;
				response = client.Fetch(uid, uid, true, fetchItems);
				try
				{
					if (response.Count == 0)
					{
						return;
					}

					sbx200ia info;
					info = new sbx200ia();
					try
					{
						info.a(response.Get(0), extraHeaders);
						messagesLock.Acquire();
						try
						{
							messages.Add(info);
						}
						finally
						{
							messagesLock.Release();
						}
					}
					finally
					{
						obj = info;
						sbx200jo.a(ref obj);
						info = (sbx200ia)obj;
					}
				}
				finally
				{
					obj = response;
					sbx200jo.a(ref obj);
					response = (TElIMAPFetchResponse)obj;
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Re-reads a single mailbox from the server and syncs the cache: updates the cached entry,
		/// adds it if new, or removes it when the server no longer lists it. A failing LIST is
		/// ignored and leaves the cache unchanged.
		/// </summary>
		protected void RefreshMailbox(string name)
		{
			int listIndex;
			int cachedIndex;
			TElIMAPMailBoxesList list;
			sbx200h8 mailbox;
			object obj;
			list = new TElIMAPMailBoxesList();
			try
			{
				try
				{
					client.List("", name, list);
				}
				catch (Exception)
				{
					return;
				}

				listIndex = IndexOfMailbox(list, name);
				cachedIndex = IndexOfMailbox(name);
				if (listIndex >= 0)
				{
					if (cachedIndex >= 0)
					{
						mailbox = mailboxes.a(cachedIndex);
						mailbox.a(list.Get(listIndex));
					}
					else
					{
						mailbox = new sbx200h8();
						try
						{
							mailbox.a(list.Get(listIndex));
							mailboxes.Add(mailbox);
						}
						finally
						{
							obj = mailbox;
							sbx200jo.a(ref obj);
							mailbox = (sbx200h8)obj;
						}
					}
				}
				else if (cachedIndex >= 0)
				{
					mailboxes.RemoveAt(cachedIndex);
				}
			}
			finally
			{
				obj = list;
				sbx200jo.a(ref obj);
				list = (TElIMAPMailBoxesList)obj;
			}
		}

		/// <summary>
		/// Refreshes every level of a mailbox path, using the delimiter of the first cached
		/// mailbox. Nothing happens when the cache is empty or that delimiter is empty, so
		/// refreshes depend on an earlier full listing. reverse walks from the deepest level to the
		/// top, which renames and deletes use for the old path.
		/// </summary>
		protected void RefreshMailboxPath(string name, bool reverse)
		{
			char delimiter;
			string path;
			string[] parts;
			int count;
			if (mailboxes.Count == 0)
			{
				return;
			}

			path = mailboxes.a(0).Delimiter;
			if (sbx200jo.y(path))
			{
				return;
			}

			// sbx200jo.k() is used as the index of the delimiter's first character.
			delimiter = path[sbx200jo.k()];
			parts = sbx200jo.a(name, delimiter, false);
			if (!reverse)
			{
				if (parts != null)
				{
					for (int index = 0; index < parts.Length; index++)
					{
						path = sbx200jo.a(parts, delimiter, index + 1);
						RefreshMailbox(path);
					}
				}
			}
			else
			{
				if (parts != null)
				{
					count = parts.Length;
				}
				else
				{
					count = 0;
				}

				for (int index = count - 1; index >= 0; index--)
				{
					path = sbx200jo.a(parts, delimiter, index + 1);
					RefreshMailbox(path);
				}
			}
		}

		/// <summary>
		/// Tears down the session; state is cleared before the client is closed so it is gone even
		/// if closing throws. The finally block always drops the client, so CheckConnected fails
		/// afterwards, and a null client makes the call a no-op.
		/// </summary>
		protected void CloseConnection(bool silent)
		{
			object obj;
			if (client == null)
			{
				return;
			}

			serverInfo.c();
			mailboxes.Clear();
			ResetCurrentMailbox();
			try
			{
				big.Clear();
				client.Close(silent);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			finally
			{
				lastCommand = sbx200jo.i();
				expectingCommand = false;
				dr();
				obj = client;
				sbx200jo.a(ref obj);
				client = (TElIMAPClient)obj;
			}
		}

		/// <summary>
		/// Searches the selected mailbox with criteria built from listCriteria and the
		/// include/exclude flag bits, fetches summaries for all hits and rebuilds the cache. The
		/// whole rebuild runs under messagesLock, so IDLE handling waits for it.
		/// </summary>
		protected void ListMessages(int includeFlags, int excludeFlags)
		{
			string criteria;
			CheckConnected();
			CheckMailboxSelected();
			criteria = sbx200me.a(listCriteria, includeFlags, excludeFlags);
			messagesLock.Acquire();
			try
			{
				messages.Clear();
				allMessagesListed = false;
				try
				{
					TElIMAPFetchResponse found;
					sbx200ia info;
					object obj;
					found = client.Search(true, criteria);
					try
					{
						if (found == null || found.Count == 0)
						{
							// No hits leave an empty cache with allMessagesListed false.
							return;
						}

						TElIMAPFetchResponse fetched;
						fetched = client.Fetch(found, fetchItems);
						try
						{
							for (int index = 0; index < fetched.Count; index++)
							{
								info = new sbx200ia();
								try
								{
									info.a(fetched.Get(index), extraHeaders);
									messages.Add(info);
								}
								finally
								{
									obj = info;
									sbx200jo.a(ref obj);
									info = (sbx200ia)obj;
								}
							}
							// Only a listing with no flag filter and empty ListCriteria covers the
							// whole mailbox; for example ListMessages(16, 0) always leaves this
							// false.
							allMessagesListed = includeFlags == 0 && excludeFlags == 0 && sbx200jo.y(listCriteria);
						}
						finally
						{
							obj = fetched;
							sbx200jo.a(ref obj);
							fetched = (TElIMAPFetchResponse)obj;
						}
					}
					finally
					{
						obj = found;
						sbx200jo.a(ref obj);
						found = (TElIMAPFetchResponse)obj;
					}
				}
				catch (sbx200n)
				{
					throw;
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex);
				}
			}
			finally
			{
				messagesLock.Release();
			}
		}

		/// <summary>
		/// Per IMAP, renaming INBOX moves its messages to the new mailbox while INBOX itself
		/// remains, so a selected INBOX is re-read and its cache cleared when it is now empty. Only
		/// the new path is refreshed, because INBOX still exists.
		/// </summary>
		protected void RenameInbox(string newName)
		{
			CheckConnected();
			try
			{
				client.RenameBox("INBOX", newName);
				mailboxLock.Acquire();
				try
				{
					if (currentMailbox != null && SBStrUtils.__Global.StringEqualsIgnoreCase(currentMailbox.Name, "INBOX"))
					{
						client.Check();
						TElIMAPMailBoxState state;
						object obj;
						state = client.StatusBox(currentMailbox.Name, 31);
						try
						{
							currentMailbox.b(state);
						}
						finally
						{
							obj = state;
							sbx200jo.a(ref obj);
							state = (TElIMAPMailBoxState)obj;
						}
						if (currentMailbox.TotalMessages == 0)
						{
							messagesLock.Acquire();
							try
							{
								messages.Clear();
								allMessagesListed = false;
							}
							finally
							{
								messagesLock.Release();
							}
						}
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			RefreshMailboxPath(newName, false);
		}

		/// <summary>
		/// Renames a mailbox; if it is the current one, its name and counters are updated in place.
		/// The old path is refreshed deepest-first to drop stale entries, then the new path
		/// top-down.
		/// </summary>
		protected void RenameOrdinaryMailbox(string oldName, string newName)
		{
			CheckConnected();
			try
			{
				client.RenameBox(oldName, newName);
				mailboxLock.Acquire();
				try
				{
					if (currentMailbox != null && SBStrUtils.__Global.StringEquals(currentMailbox.Name, oldName))
					{
						client.Check();
						currentMailbox.Name = newName;
						TElIMAPMailBoxState state;
						object obj;
						state = client.StatusBox(newName, 31);
						try
						{
							currentMailbox.b(state);
						}
						finally
						{
							obj = state;
							sbx200jo.a(ref obj);
							state = (TElIMAPMailBoxState)obj;
						}
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			RefreshMailboxPath(oldName, true);
			RefreshMailboxPath(newName, false);
		}

		/// <summary>
		/// False without a client; otherwise true when the server's capability list contains
		/// STARTTLS.
		/// </summary>
		protected bool SupportsStartTLS()
		{
			bool result;
			result = client != null && !(client.Capabilities.IndexOf("STARTTLS") < 0);
			return result;
		}

		/// <summary>
		/// Forwards certificate checks to the host; accept is an array so the host can change the
		/// decision. Without a host nothing is changed.
		/// </summary>
		protected override void ae(string details, bool[] accept)
		{
			if (host != null)
			{
				host.FireCertificateValidate(details, accept);
			}
		}

		protected override void af(string first, string second, string third, string fourth, string[] values)
		{
		}

		/// <summary>
		/// Raises a host notification; silently skipped when there is no host.
		/// </summary>
		protected void Notify(string eventId, string details)
		{
			if (host != null)
			{
				host.FireNotification(eventId, details);
			}
		}

		/// <summary>
		/// Handlers registered in the constructor for byte counters; both report 0 while no client
		/// exists.
		/// </summary>
		protected long GetBytesSent(object sender)
		{
			long result;
			if (client == null)
			{
				result = 0L;
			}
			else
			{
				result = client.TotalBytesSent;
			}

			return result;
		}

		protected long GetBytesReceived(object sender)
		{
			long result;
			if (client == null)
			{
				result = 0L;
			}
			else
			{
				result = client.TotalBytesReceived;
			}

			return result;
		}

		/// <summary>
		/// The cancel flag is passed to the host as a bool array and read back, so a host that sets
		/// it stops the running transfer.
		/// </summary>
		protected void HandleProgress(object sender, long total, long current, ref bool cancel)
		{
			bool[] cancelFlags;
			if (host == null)
			{
				return;
			}

			cancelFlags = sbx200jo.b(cancel);
			host.FireProgress(total, current, cancelFlags);
			cancel = sbx200jo.a(cancelFlags);
		}

		/// <summary>
		/// Forwards only the error code with an empty description; fatal and remote are not passed
		/// on.
		/// </summary>
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (host != null)
			{
				host.FireError(errorCode, "");
			}
		}

		/// <summary>
		/// Routes each logged protocol line to host events. The first sent line after a tagged
		/// reply is taken as the command and later sent lines as command data; received lines
		/// starting with "*" or "+" (IMAP untagged and continuation responses) are replies, a line
		/// starting with the client's last tag completes the command and re-arms expectingCommand,
		/// and anything else is reply data.
		/// </summary>
		protected void HandleLog(object sender, TSBIMAPLogDirection direction, string line)
		{
			if (host == null)
			{
				return;
			}

			if (direction == TSBIMAPLogDirection.imapSent)
			{
				if (expectingCommand)
				{
					lastCommand = line;
					expectingCommand = false;
					host.FireCommand(line);
				}
				else
				{
					host.FireCommandData(lastCommand, line);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(line, "*") || SBStrUtils.__Global.StringStartsWith(line, "+"))
			{
				host.FireCommandReply(lastCommand, line);
			}
			else if (SBStrUtils.__Global.StringStartsWith(line, client.LastTag))
			{
				host.FireCommandReply(lastCommand, line);
				expectingCommand = true;
				lastCommand = sbx200jo.i();
			}
			else
			{
				host.FireCommandReplyData(lastCommand, line);
			}
		}

		/// <summary>
		/// Applies one IDLE update to the cache. Only the first expunged or changed entry of an
		/// update is handled; an expunge returns before changes are looked at, and only when
		/// neither is present is the mailbox's message total checked.
		/// </summary>
		protected void HandleIdle(object sender, TElIMAPIdleUpdate update)
		{
			int uid;
			long number;
			int index;
			sbx200ia info;
			if (update.ExpungedMessages.Count != 0)
			{
				number = -1L;
				uid = -1;
				messagesLock.Acquire();
				try
				{
					// Cached entries with this sequence number are removed; every other entry is
					// passed the number through info.a. MessageDeleted carries the UID of the
					// removed entry and is not raised when none was cached.
					number = update.ExpungedMessages[0].ID;
					index = 0;
					while (index < messages.Count)
					{
						info = messages[index];
						if (info.No == number)
						{
							uid = info.UID;
							messages.RemoveAt(index);
						}
						else
						{
							info.a(number);
							index++;
						}
					}
				}
				finally
				{
					messagesLock.Release();
				}
				if (uid >= 0)
				{
					Notify("MessageDeleted", sbx200jo.a(uid));
				}
				return;
			}

			if (update.ChangedMessages.Count != 0)
			{
				number = -1L;
				uid = -1;
				messagesLock.Acquire();
				try
				{
					number = update.ChangedMessages[0].ID;
					for (index = 0; index < messages.Count; index++)
					{
						info = messages[index];
						if (info.No == number)
						{
							uid = info.UID;
							info.a(update.ChangedMessages[0]);
							break;
						}
					}
				}
				finally
				{
					messagesLock.Release();
				}
				if (uid >= 0)
				{
					Notify("MessageUpdated", sbx200jo.a(uid));
				}
				return;
			}

			// Only a growing total counts: going from 10 to 12 stores 12 and raises MessageAdded
			// with 12, which is a count and not a UID; a smaller total is ignored.
			bool added;
			added = false;
			number = update.MailBoxState.TotalMessages;
			mailboxLock.Acquire();
			try
			{
				if (currentMailbox.TotalMessages < number)
				{
					currentMailbox.TotalMessages = (int)number;
					added = true;
				}
			}
			finally
			{
				mailboxLock.Release();
			}
			if (added)
			{
				Notify("MessageAdded", sbx200jo.a(number));
			}
		}

		/// <summary>
		/// Normalizes a comma-separated method list: entries are trimmed, empty ones skipped, and
		/// every non-PLAIN name must be creatable by SBSASL.CreateSASLClient or an error is raised.
		/// For example " PLAIN, ,CRAM-MD5 " becomes "PLAIN,CRAM-MD5"; an input with nothing left
		/// raises the "No authentication method(s) specified" error.
		/// </summary>
		protected string ValidateAuthentications(string value)
		{
			string[] methods;
			string method;
			int count;
			SBSASL.TElSASLClient saslClient;
			string result;
			method = SBStrUtils.__Global.StringTrim(value);
			if (sbx200jo.y(method))
			{
				sbx200jo.b(1048577, "No authentication method(s) specified");
			}
			methods = SBStrUtils.__Global.StringSplit(method, ',', true);
			if (methods != null)
			{
				count = methods.Length;
			}
			else
			{
				count = 0;
			}

			result = sbx200jo.i();
			for (int index = 0; index < count; index++)
			{
				method = SBStrUtils.__Global.StringTrim(methods[index]);
				if (sbx200jo.y(method))
				{
					continue;
				}
				if (!SBStrUtils.__Global.StringEqualsIgnoreCase(method, "PLAIN"))
				{
					saslClient = SBSASL.__Global.CreateSASLClient(method);
					if (saslClient == null)
					{
						sbx200jo.a(1048577, "The following authentication method is not supported: {0}", new object[] { method });
					}
					object obj = saslClient;
					sbx200jo.a(ref obj);
					saslClient = (SBSASL.TElSASLClient)obj;
				}
				if (sbx200jo.y(result))
				{
					result = method;
				}
				else
				{
					result = result + "," + method;
				}
			}

			if (sbx200jo.y(result))
			{
				sbx200jo.b(1048577, "No authentication method(s) specified");
			}
			return result;
		}

		/// <summary>
		/// Builds fetchItems from the OtherHeaders setting. An empty value fetches the five
		/// standard fields, "*" fetches the whole header and stores a single "*" in extraHeaders,
		/// and any other value is split on commas with each name trimmed and upper-cased.
		/// </summary>
		protected void SetOtherHeaders(string value)
		{
			string[] requested;
			string[] standard;
			int count;
			string header;
			if (sbx200jo.y(value))
			{
				extraHeaders = null;
				header = string.Format("HEADER.FIELDS ({0})", new object[] { "FROM TO DATE SUBJECT X-PRIORITY" });
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] { header });
			}
			else if (value == "*")
			{
				extraHeaders = new string[1];
				extraHeaders[0] = "*";
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] { "HEADER" });
			}
			else
			{
				extraHeaders = null;
				requested = SBStrUtils.__Global.StringSplit(value, ',', true);
				standard = SBStrUtils.__Global.StringSplit("FROM TO DATE SUBJECT X-PRIORITY", ' ', true);
				if (requested != null)
				{
					for (int index = 0; index < requested.Length; index++)
					{
						header = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(requested[index]));
						// Names not matched by sbx200me.a against the five standard names are
						// added to extraHeaders one slot at a time; "subject, cc" keeps only CC,
						// so the final item list holds the standard fields followed by CC.
						if (!sbx200me.a(standard, header))
						{
							if (extraHeaders != null)
							{
								count = extraHeaders.Length;
							}
							else
							{
								count = 0;
							}

							extraHeaders = sbx200jo.a(extraHeaders, count + 1);
							extraHeaders[count] = header;
						}
					}
				}
				header = sbx200jo.a(extraHeaders, ' ');
				if (sbx200jo.y(header))
				{
					header = "FROM TO DATE SUBJECT X-PRIORITY";
				}
				else
				{
					header = "FROM TO DATE SUBJECT X-PRIORITY " + header;
				}
				header = string.Format("HEADER.FIELDS ({0})", new object[] { header });
				fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", new object[] { header });
			}
		}

		/// <summary>
		/// Returns a header of a cached message from a name whose first part starts with
		/// "MessageHeader" and whose second part is the cache index. Any other part count, a
		/// non-numeric index or an index outside the cache gives the empty result.
		/// </summary>
		protected string GetMessageHeader(string name)
		{
			string headerName;
			string[] parts;
			int index;
			int count;
			sbx200ia info;
			string result;
			result = sbx200jo.i();
			if (messages == null)
			{
				return result;
			}

			parts = sbx200jo.t(name);
			if (parts != null)
			{
				count = parts.Length;
			}
			else
			{
				count = 0;
			}

			if (count != 2)
			{
				return result;
			}

			messagesLock.Acquire();
			try
			{
				// Skips the 13 characters of "MessageHeader" to get the header name; StrToIntDef
				// turns a bad index into -1, which the range check rejects.
				headerName = SBStrUtils.__Global.StringSubstring(parts[0], 13 + sbx200jo.k(), 1000);
				index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
				if (index < 0 || index >= messages.Count)
				{
					return result;
				}

				info = messages.j(index) as sbx200ia;
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(info.b(headerName));
			}
			finally
			{
				messagesLock.Release();
			}
			return result;
		}

		protected string GetOtherHeaders()
		{
			int count;
			string result;
			if (extraHeaders != null)
			{
				count = extraHeaders.Length;
			}
			else
			{
				count = 0;
			}

			if (count == 0)
			{
				result = sbx200jo.i();
			}
			else
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(sbx200jo.a(extraHeaders, ','));
			}

			return result;
		}

		/// <summary>
		/// Reads settings by case-insensitive name; names starting with "MessageHeader" go to
		/// GetMessageHeader, and unknown names go to the base class.
		/// </summary>
		protected override string cb(string name)
		{
			string result;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
			{
				result = authentications;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IdleAuto"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(idleAuto);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IdleTimeout"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a((long)idleTimeout);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ListCriteria"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(listCriteria);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxLineLength"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a((long)maxLineLength);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OtherHeaders"))
			{
				result = GetOtherHeaders();
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SelectInbox"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(selectInbox);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			{
				result = ((sbx200bq.ml)sbx200ce.mw.a).a(tempPath);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "MessageHeader", true))
			{
				result = GetMessageHeader(name);
			}
			else
			{
				result = base.cb(name);
			}

			return result;
		}

		/// <summary>
		/// Writes settings by case-insensitive name. IdleAuto and IdleTimeout are also pushed to a
		/// live client; Authentications is only validated and stored here, and reaches the client
		/// at the next CreateClient.
		/// </summary>
		protected override void cc(string name, string value)
		{
			bool flag;
			int number;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Authentications"))
			{
				authentications = ValidateAuthentications(value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IdleAuto"))
			{
				flag = ((sbx200bq.ml)sbx200ce.mw.a).a(value, idleAuto);
				if (idleAuto != flag)
				{
					idleAuto = flag;
					if (client != null)
					{
						client.IdleAuto = flag;
					}
				}
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "IdleTimeout"))
			{
				number = ((sbx200bq.ml)sbx200ce.mw.a).a(value, idleTimeout);
				if (idleTimeout != number)
				{
					idleTimeout = number;
					if (client != null)
					{
						client.IdleTimeout = number;
					}
				}
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "ListCriteria"))
			{
				listCriteria = sbx200ce.mw.a.b(value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "MaxLineLength"))
			{
				maxLineLength = ((sbx200bq.ml)sbx200ce.mw.a).a(value, maxLineLength);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "OtherHeaders"))
			{
				SetOtherHeaders(value);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "SelectInbox"))
			{
				selectInbox = ((sbx200bq.ml)sbx200ce.mw.a).a(value, selectInbox);
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "TempPath"))
			{
				tempPath = sbx200ce.mw.a.b(value);
			}
			else
			{
				base.cc(name, value);
			}
		}

		/// <summary>
		/// Sets defaults: the four-method authentication list, IdleTimeout 1740, MaxLineLength
		/// 10000, SelectInbox on and automatic IDLE off. The final SetOtherHeaders("") builds the
		/// default fetchItems.
		/// </summary>
		public sbx200ce(object owner, object tag) : base(owner, tag)
		{
			if (owner is sbx200cd)
			{
				host = (sbx200cd)owner;
			}
			client = null;
			allMessagesListed = false;
			currentMailbox = null;
			mailboxLock = new SBThreading.TElCriticalSection();
			lastCommand = sbx200jo.i();
			expectingCommand = true;
			mailboxes = new sbx200cg();
			message = null;
			messages = new sbx200ci();
			messagesLock = new SBThreading.TElCriticalSection();
			password = sbx200jo.i();
			serverInfo = new sbx200cj();
			username = sbx200jo.i();
			authentications = "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
			idleAuto = false;
			idleTimeout = 1740;
			maxLineLength = 10000;
			selectInbox = true;
			tempPath = sbx200jo.i();
			bii.OnRefreshBytesSent += GetBytesSent;
			bii.OnRefreshBytesReceived += GetBytesReceived;
			SetOtherHeaders("");
		}

		/// <summary>
		/// Teardown: the connection is closed silently inside try, so the caches, locks and message
		/// are still handled in finally even if closing throws, with the base teardown last.
		/// </summary>
		public override void cj()
		{
			try
			{
				CloseConnection(true);
			}
			finally
			{
				ResetCurrentMailbox();
				object obj;
				obj = mailboxLock;
				sbx200jo.a(ref obj);
				mailboxLock = (SBThreading.TElCriticalSection)obj;
				obj = serverInfo;
				sbx200jo.a(ref obj);
				serverInfo = (sbx200cj)obj;
				obj = mailboxes;
				sbx200jo.a(ref obj);
				mailboxes = (sbx200cg)obj;
				obj = messages;
				sbx200jo.a(ref obj);
				messages = (sbx200ci)obj;
				obj = messagesLock;
				sbx200jo.a(ref obj);
				messagesLock = (SBThreading.TElCriticalSection)obj;
				obj = message;
				sbx200jo.a(ref obj);
				message = (sbx200ch)obj;
				base.cj();
			}
		}

		/// <summary>
		/// Closes the current mailbox and clears its cache; a no-op when none is selected, even
		/// while disconnected.
		/// </summary>
		public void m()
		{
			if (currentMailbox == null)
			{
				return;
			}

			CheckConnected();
			try
			{
				client.CloseBox();
				ResetCurrentMailbox();
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Connects and logs in. An empty address or an existing client raises an error; if Open
		/// fails, the half-built connection is closed quietly and the original exception goes to
		/// sbx200ki.a.
		/// </summary>
		public void b(string address, int port)
		{
			if (sbx200jo.y(address))
			{
				sbx200jo.b(1048577, "No address specified");
			}
			if (client != null)
			{
				sbx200jo.b(1048579, "The component is already connected");
			}
			CreateClient(address, port);
			a(0, "IMAPClient.BeforeConnect.Client", client);
			try
			{
				client.Open();
			}
			catch (Exception ex)
			{
				try
				{
					CloseConnection(true);
				}
				catch (Exception)
				{
				}
				sbx200ki.a(ex);
			}
			UpdateConnectionInfo();
			serverInfo.a(client);
			a(0, "IMAPClient.AfterConnect.Client", client);
			// When the server disables login before TLS: without STARTTLS the method returns
			// unauthenticated; with TLSMode 2 TLS is started, and server info and connection info
			// are read again.
			if (client.LoginDisabled)
			{
				if (!SupportsStartTLS())
				{
					return;
				}
				if (bic.TLSMode == 2)
				{
					client.EstablishSSLSession();
					sbx200ml.a(client, bii);
					serverInfo.a(client);
					a(0, "IMAPClient.SSLEstablished.Client", client);
				}
			}
			if (!client.LoginDisabled)
			{
				if (host != null)
				{
					host.FireBeforeAuth();
				}
				try
				{
					client.Username = username;
					// A password starting with "oauth:" (third argument true) switches on XOAUTH2
					// at priority 100 and sends the text after the prefix as the token; any other
					// password switches XOAUTH2 off.
					if (!SBStrUtils.__Global.StringStartsWith(password, "oauth:", true))
					{
						client["XOAUTH2"] = false;
						client.Password = password;
					}
					else
					{
						client["XOAUTH2"] = true;
						client.set_SASLMechanismPriorities("XOAUTH2", 100);
						client.Password = SBStrUtils.__Global.StringSubstring(password, sbx200jo.k() + 6);
					}
					client.Login();
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex);
				}
				serverInfo.a(client);
				a(0, "IMAPClient.AfterLogin.Client", client);
			}
		}

		/// <summary>
		/// Copies one message by UID (the range uid..uid, UID flag true) into the named mailbox.
		/// </summary>
		public void a(int uid, string mailboxName)
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				client.Copy(uid, uid, true, mailboxName, null);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Creates a mailbox and then refreshes each level of its path in the cache, so new parent
		/// levels appear too.
		/// </summary>
		public void g(string name)
		{
			CheckConnected();
			try
			{
				client.CreateBox(name);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			RefreshMailboxPath(name, false);
		}

		/// <summary>
		/// If the mailbox being deleted is the current one, it is closed and the cache cleared
		/// before DELETE is sent; afterwards the path is refreshed deepest-first.
		/// </summary>
		public void h(string name)
		{
			CheckConnected();
			mailboxLock.Acquire();
			try
			{
				if (currentMailbox != null && SBStrUtils.__Global.StringEquals(currentMailbox.Name, name))
				{
					client.CloseBox();
					ResetCurrentMailbox();
				}
			}
			finally
			{
				mailboxLock.Release();
			}
			try
			{
				client.DeleteBox(name);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			RefreshMailboxPath(name, true);
		}

		/// <summary>
		/// Non-silent disconnect, unlike the silent close in teardown and failed connects.
		/// </summary>
		public void n()
		{
			CloseConnection(false);
		}

		/// <summary>
		/// Opens a mailbox with EXAMINE, which IMAP defines as read-only, and rebuilds the current
		/// mailbox from the client's state plus an unseen count from STATUS; the previous mailbox
		/// and cache are reset first.
		/// </summary>
		public void i(string name)
		{
			CheckConnected();
			try
			{
				client.ExamineBox(name);
				mailboxLock.Acquire();
				try
				{
					ResetCurrentMailbox();
					currentMailbox = new sbx200cf(name);
					currentMailbox.a(client.MailBoxState);
					TElIMAPMailBoxState state;
					object obj;
					state = client.StatusBox(name, 2);
					try
					{
						currentMailbox.UnseenMessages = state.UnseenMessages;
					}
					finally
					{
						obj = state;
						sbx200jo.a(ref obj);
						state = (TElIMAPMailBoxState)obj;
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Reads counters for any mailbox and only raises MailboxStatus; the current mailbox and
		/// caches are not changed.
		/// </summary>
		public void j(string name)
		{
			CheckConnected();
			try
			{
				TElIMAPMailBoxState state;
				object obj;
				state = client.StatusBox(name, 31);
				try
				{
					if (host != null)
					{
						host.FireMailboxStatus(name, state.TotalMessages, state.RecentMessages, state.UnseenMessages, state.NextUID, state.UIDValidity);
					}
				}
				finally
				{
					obj = state;
					sbx200jo.a(ref obj);
					state = (TElIMAPMailBoxState)obj;
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Listing wrappers: o passes (0,0) and is the only one that can mark the cache as
		/// complete; p, s, t and u pass (2,0), (16,32), (16,0) and (0,32).
		/// </summary>
		public void o()
		{
			ListMessages(0, 0);
		}

		public void p()
		{
			ListMessages(2, 0);
		}

		/// <summary>
		/// Rebuilds the cached mailbox list from LIST "*"; it is cleared before the connection
		/// check, so it is empty even when this call fails.
		/// </summary>
		public void r()
		{
			mailboxes.Clear();
			CheckConnected();
			TElIMAPMailBoxesList list;
			sbx200h8 mailbox;
			object obj;
			list = new TElIMAPMailBoxesList();
			try
			{
				try
				{
					client.List("", "*", list);
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex);
				}
				for (int index = 0; index < list.Count; index++)
				{
					mailbox = new sbx200h8();
					try
					{
						mailbox.a(list.Get(index));
						mailboxes.Add(mailbox);
					}
					finally
					{
						obj = mailbox;
						sbx200jo.a(ref obj);
						mailbox = (sbx200h8)obj;
					}
				}
			}
			finally
			{
				obj = list;
				sbx200jo.a(ref obj);
				list = (TElIMAPMailBoxesList)obj;
			}
		}

		public void s()
		{
			ListMessages(16, 32);
		}

		public void t()
		{
			ListMessages(16, 0);
		}

		public void u()
		{
			ListMessages(0, 32);
		}

		/// <summary>
		/// c and d set flag bits 2 and 32 on one message through a(uid, flagsToSet, flagsToClear).
		/// </summary>
		public void c(int uid)
		{
			a(uid, 2, 0);
		}

		public void d(int uid)
		{
			a(uid, 32, 0);
		}

		public void v()
		{
			CheckConnected();
			try
			{
				client.Noop();
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Appends raw bytes to the current mailbox under mailboxLock and then updates its counters
		/// locally rather than re-reading them. Unseen grows only when flags are non-zero without
		/// bit 32, so a flags value of 0 leaves it unchanged.
		/// </summary>
		public void a(byte[] data, int flags, string internalDate)
		{
			Stream stream;
			TElIMAPAppendResult appendResult;
			object obj;
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				appendResult = new TElIMAPAppendResult();
				try
				{
					try
					{
						stream = sbx200ki.b(data);
						try
						{
							if (sbx200jo.y(internalDate))
							{
								client.Append(currentMailbox.Name, sbx200me.d(flags), stream, appendResult);
							}
							else
							{
								client.Append(currentMailbox.Name, sbx200me.d(flags), sbx200jo.w(internalDate), stream, appendResult);
							}
						}
						finally
						{
							obj = stream;
							sbx200jo.a(ref obj);
							stream = (Stream)obj;
						}
					}
					catch (sbx200n)
					{
						throw;
					}
					catch (Exception ex)
					{
						sbx200ki.a(ex);
					}
					currentMailbox.TotalMessages = currentMailbox.TotalMessages + 1;
					currentMailbox.RecentMessages = currentMailbox.RecentMessages + 1;
					if (flags != 0 && (flags & 32) == 0)
					{
						currentMailbox.UnseenMessages = currentMailbox.UnseenMessages + 1;
					}
					if (appendResult.UIDValidity != 0)
					{
						currentMailbox.UIDValidity = appendResult.UIDValidity;
					}
					// The new message is added to the cache only when the cache is complete and
					// the server returned exactly one UID for the appended message.
					if (allMessagesListed && appendResult.UIDs.UID && appendResult.UIDs.Count == 1)
					{
						AddMessageByUID(appendResult.UIDs.Get(0).ID);
					}
				}
				finally
				{
					obj = appendResult;
					sbx200jo.a(ref obj);
					appendResult = (TElIMAPAppendResult)obj;
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Same as the byte-array append, but the message is read from a file; an empty filename
		/// raises an error before the connection is checked.
		/// </summary>
		public void a(string fileName, int flags, string internalDate)
		{
			Stream stream;
			TElIMAPAppendResult appendResult;
			object obj;
			if (sbx200jo.y(fileName))
			{
				sbx200jo.b(1048577, "The filename is not set");
			}
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				appendResult = new TElIMAPAppendResult();
				try
				{
					try
					{
						stream = sbx200ki.e(fileName);
						try
						{
							if (sbx200jo.y(internalDate))
							{
								client.Append(currentMailbox.Name, sbx200me.d(flags), stream, appendResult);
							}
							else
							{
								client.Append(currentMailbox.Name, sbx200me.d(flags), sbx200jo.w(internalDate), stream, appendResult);
							}
						}
						finally
						{
							obj = stream;
							sbx200jo.a(ref obj);
							stream = (Stream)obj;
						}
					}
					catch (sbx200n)
					{
						throw;
					}
					catch (Exception ex)
					{
						sbx200ki.a(ex);
					}
					currentMailbox.TotalMessages = currentMailbox.TotalMessages + 1;
					currentMailbox.RecentMessages = currentMailbox.RecentMessages + 1;
					if (flags != 0 && (flags & 32) == 0)
					{
						currentMailbox.UnseenMessages = currentMailbox.UnseenMessages + 1;
					}
					if (appendResult.UIDValidity != 0)
					{
						currentMailbox.UIDValidity = appendResult.UIDValidity;
					}
					if (allMessagesListed && appendResult.UIDs.UID && appendResult.UIDs.Count == 1)
					{
						AddMessageByUID(appendResult.UIDs.Get(0).ID);
					}
				}
				finally
				{
					obj = appendResult;
					sbx200jo.a(ref obj);
					appendResult = (TElIMAPAppendResult)obj;
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Appends the held message. With a TempPath it is written to a GUID-named file there and
		/// appended through the file overload; otherwise it is written to memory and appended
		/// through the stream overload.
		/// </summary>
		public void b(int flags, string internalDate)
		{
			sbx200cw writer;
			string tempFile;
			Stream stream;
			object obj;
			if (message == null)
			{
				sbx200jo.b(1048578, "No mail message has been provided");
			}
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				if (!sbx200jo.y(tempPath))
				{
					tempFile = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
					try
					{
						writer = new sbx200cw(null, null);
						try
						{
							writer.Message = message;
							writer.c(tempFile);
						}
						finally
						{
							obj = writer;
							sbx200jo.a(ref obj);
							writer = (sbx200cw)obj;
						}
						a(tempFile, flags, internalDate);
					}
					finally
					{
						sbx200jo.l(tempFile);
					}
				}
				else
				{
					stream = new MemoryStream();
					try
					{
						writer = new sbx200cw(null, null);
						try
						{
							writer.Message = message;
							writer.b(stream);
						}
						finally
						{
							obj = writer;
							sbx200jo.a(ref obj);
							writer = (sbx200cw)obj;
						}
						// The stream is rewound so Append reads the message from its start rather
						// than from the writer's end position.
						SBStreams.__Global.StreamRewind(stream);
						a(stream, flags, internalDate);
					}
					finally
					{
						obj = stream;
						sbx200jo.a(ref obj);
						stream = (Stream)obj;
					}
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Appends from a caller's stream at its current position; the stream is neither rewound
		/// nor released here.
		/// </summary>
		public void a(Stream stream, int flags, string internalDate)
		{
			if (stream == null)
			{
				sbx200jo.b(1048577, "No input stream provided");
			}
			CheckConnected();
			CheckMailboxSelected();
			mailboxLock.Acquire();
			try
			{
				TElIMAPAppendResult appendResult = new TElIMAPAppendResult();
				try
				{
					try
					{
						if (sbx200jo.y(internalDate))
						{
							client.Append(currentMailbox.Name, sbx200me.d(flags), stream, appendResult);
						}
						else
						{
							client.Append(currentMailbox.Name, sbx200me.d(flags), sbx200jo.w(internalDate), stream, appendResult);
						}
					}
					catch (Exception ex)
					{
						sbx200ki.a(ex);
					}
					currentMailbox.TotalMessages = currentMailbox.TotalMessages + 1;
					currentMailbox.RecentMessages = currentMailbox.RecentMessages + 1;
					if (flags != 0 && (flags & 32) == 0)
					{
						currentMailbox.UnseenMessages = currentMailbox.UnseenMessages + 1;
					}
					if (appendResult.UIDValidity != 0)
					{
						currentMailbox.UIDValidity = appendResult.UIDValidity;
					}
					if (allMessagesListed && appendResult.UIDs.UID && appendResult.UIDs.Count == 1)
					{
						AddMessageByUID(appendResult.UIDs.Get(0).ID);
					}
				}
				finally
				{
					object obj = appendResult;
					sbx200jo.a(ref obj);
					appendResult = (TElIMAPAppendResult)obj;
				}
			}
			finally
			{
				mailboxLock.Release();
			}
		}

		/// <summary>
		/// Sends EXPUNGE, then removes cached entries whose flag bit 2 is set. Mailbox counters are
		/// lowered only when the cache is complete: three removed entries, one with bit 16 and two
		/// without bit 32, lower Total by 3, Recent by 1 and Unseen by 2.
		/// </summary>
		public void w()
		{
			CheckConnected();
			CheckMailboxSelected();
			messagesLock.Acquire();
			try
			{
				try
				{
					client.Expunge(null);
					if (messages.Count == 0)
					{
						return;
					}
					int index;
					int removed;
					int removedRecent;
					int removedUnseen;
					index = 0;
					removed = 0;
					removedRecent = 0;
					removedUnseen = 0;
					while (index < messages.Count)
					{
						sbx200ia info = messages.a(index);
						if ((info.Flags & 2) == 0)
						{
							index++;
						}
						else
						{
							removed++;
							if ((info.Flags & 16) != 0)
							{
								removedRecent++;
							}
							if ((info.Flags & 32) == 0)
							{
								removedUnseen++;
							}
							messages.RemoveAt(index);
						}
					}
					if (allMessagesListed)
					{
						mailboxLock.Acquire();
						try
						{
							currentMailbox.TotalMessages = currentMailbox.TotalMessages - removed;
							currentMailbox.RecentMessages = currentMailbox.RecentMessages - removedRecent;
							currentMailbox.UnseenMessages = currentMailbox.UnseenMessages - removedUnseen;
						}
						finally
						{
							mailboxLock.Release();
						}
					}
				}
				catch (sbx200n)
				{
					throw;
				}
				catch (Exception ex)
				{
					sbx200ki.a(ex);
				}
			}
			finally
			{
				messagesLock.Release();
			}
		}

		/// <summary>
		/// Fetches a full message by UID into memory and returns its bytes.
		/// </summary>
		public byte[] e(int uid)
		{
			Stream stream;
			byte[] result = default(byte[]);
			object obj;
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				stream = new MemoryStream();
				try
				{
					client.FetchMessage(uid, true, stream);
					result = sbx200ki.b(stream);
				}
				finally
				{
					obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
			return result;
		}

		/// <summary>
		/// Fetches a full message by UID into the stream sbx200ki.d opens for the given file name.
		/// </summary>
		public void c(int uid, string fileName)
		{
			Stream stream;
			object obj;
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				stream = sbx200ki.d(fileName);
				try
				{
					client.FetchMessage(uid, true, stream);
				}
				finally
				{
					obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
			}
			catch (sbx200n)
			{
				throw;
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Fetches a message by UID and parses it into the held message, which is cleared first.
		/// With a TempPath the data goes through a GUID-named file there; otherwise through memory,
		/// rewound before parsing.
		/// </summary>
		public void f(int uid)
		{
			string tempFile;
			sbx200cq reader;
			Stream stream;
			object obj;
			obj = message;
			sbx200jo.a(ref obj);
			message = (sbx200ch)obj;
			CheckConnected();
			CheckMailboxSelected();
			if (!sbx200jo.y(tempPath))
			{
				tempFile = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
				try
				{
					c(uid, tempFile);
					reader = new sbx200cq(null, null);
					try
					{
						reader.b(tempFile);
						a(reader.Message);
					}
					finally
					{
						obj = reader;
						sbx200jo.a(ref obj);
						reader = (sbx200cq)obj;
					}
				}
				finally
				{
					sbx200jo.l(tempFile);
				}
			}
			else
			{
				stream = new MemoryStream();
				try
				{
					a(uid, stream);
					SBStreams.__Global.StreamRewind(stream);
					reader = new sbx200cq(null, null);
					try
					{
						reader.b(stream);
						a(reader.Message);
					}
					finally
					{
						obj = reader;
						sbx200jo.a(ref obj);
						reader = (sbx200cq)obj;
					}
				}
				finally
				{
					obj = stream;
					sbx200jo.a(ref obj);
					stream = (Stream)obj;
				}
			}
		}

		/// <summary>
		/// Fetches a full message into a caller's stream; the stream stays open and at its end.
		/// </summary>
		public void a(int uid, Stream stream)
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				client.FetchMessage(uid, true, stream);
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Replaces all five counters of the current mailbox with fresh STATUS values from the
		/// server.
		/// </summary>
		public void x()
		{
			CheckConnected();
			CheckMailboxSelected();
			try
			{
				mailboxLock.Acquire();
				try
				{
					TElIMAPMailBoxState state;
					object obj;
					state = client.StatusBox(currentMailbox.Name, 31);
					try
					{
						currentMailbox.TotalMessages = state.TotalMessages;
						currentMailbox.RecentMessages = state.RecentMessages;
						currentMailbox.UnseenMessages = state.UnseenMessages;
						currentMailbox.NextUID = state.NextUID;
						currentMailbox.UIDValidity = state.UIDValidity;
					}
					finally
					{
						obj = state;
						sbx200jo.a(ref obj);
						state = (TElIMAPMailBoxState)obj;
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// INBOX is matched case-insensitively and takes the INBOX rename rules.
		/// </summary>
		public void c(string oldName, string newName)
		{
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(oldName, "INBOX"))
			{
				RenameInbox(newName);
			}
			else
			{
				RenameOrdinaryMailbox(oldName, newName);
			}
		}

		/// <summary>
		/// Opens a mailbox with SELECT (read-write), otherwise the same as the EXAMINE method.
		/// </summary>
		public void k(string name)
		{
			CheckConnected();
			try
			{
				client.SelectBox(name);
				mailboxLock.Acquire();
				try
				{
					ResetCurrentMailbox();
					currentMailbox = new sbx200cf(name);
					currentMailbox.a(client.MailBoxState);
					TElIMAPMailBoxState state;
					object obj;
					state = client.StatusBox(name, 2);
					try
					{
						currentMailbox.UnseenMessages = state.UnseenMessages;
					}
					finally
					{
						obj = state;
						sbx200jo.a(ref obj);
						state = (TElIMAPMailBoxState)obj;
					}
				}
				finally
				{
					mailboxLock.Release();
				}
			}
			catch (Exception ex)
			{
				sbx200ki.a(ex);
			}
		}

		/// <summary>
		/// Clears flag bits first, then sets them, reusing one response that is emptied before each
		/// STORE, so it holds the reply of the last one. When exactly one item came back and the
		/// UID is cached, its flags are replaced and the mailbox counters follow each bit change.
		/// </summary>
		public void a(int uid, int flagsToSet, int flagsToClear)
		{
			TElIMAPFetchResponse response;
			CheckConnected();
			CheckMailboxSelected();
			response = new TElIMAPFetchResponse(true);
			try
			{
				if (flagsToClear != 0)
				{
					response.Clear();
					client.Store(uid, uid, true, TSBIMAPStoreFlagsOperation.imapRemoveFlags, sbx200me.d(flagsToClear), false, response);
				}
				if (flagsToSet != 0)
				{
					response.Clear();
					client.Store(uid, uid, true, TSBIMAPStoreFlagsOperation.imapAddFlags, sbx200me.d(flagsToSet), false, response);
				}
				messagesLock.Acquire();
				try
				{
					if (messages.Count != 0 && response.Count == 1)
					{
						TElIMAPFetchResponseItem flagsItem;
						int index;
						index = IndexOfMessage(uid);
						if (index >= 0)
						{
							bool wasRecent;
							bool wasSeen;
							sbx200ia info = messages.a(index);
							wasRecent = !((info.Flags & 16) == 0);
							wasSeen = !((info.Flags & 32) == 0);
							flagsItem = response.Get(0).GetByName("FLAGS");
							if (flagsItem != null)
							{
								info.Flags = sbx200me.a(flagsItem.Flags);
								mailboxLock.Acquire();
								try
								{
									if (wasRecent && (info.Flags & 16) == 0)
									{
										currentMailbox.RecentMessages = currentMailbox.RecentMessages - 1;
									}
									if (!wasRecent && (info.Flags & 16) != 0)
									{
										currentMailbox.RecentMessages = currentMailbox.RecentMessages + 1;
									}
									// Bit 32 works in reverse for unseen counting: losing it
									// raises UnseenMessages and gaining it lowers it, e.g. d(uid)
									// on an entry without bit 32 lowers Unseen by 1.
									if (wasSeen && (info.Flags & 32) == 0)
									{
										currentMailbox.UnseenMessages = currentMailbox.UnseenMessages + 1;
									}
									if (!wasSeen && (info.Flags & 32) != 0)
									{
										currentMailbox.UnseenMessages = currentMailbox.UnseenMessages - 1;
									}
								}
								finally
								{
									mailboxLock.Release();
								}
							}
						}
					}
				}
				finally
				{
					messagesLock.Release();
				}
			}
			finally
			{
				object obj = response;
				sbx200jo.a(ref obj);
				response = (TElIMAPFetchResponse)obj;
			}
		}

		public sbx200cf y()
		{
			sbx200cf result;
			result = currentMailbox;
			return result;
		}

		public sbx200cg z()
		{
			sbx200cg result;
			result = mailboxes;
			return result;
		}

		public sbx200ch aa()
		{
			sbx200ch result;
			result = message;
			return result;
		}

		public sbx200ci ab()
		{
			sbx200ci result;
			result = messages;
			return result;
		}

		public string ac()
		{
			string result;
			result = password;
			return result;
		}

		public sbx200cj ad()
		{
			sbx200cj result;
			result = serverInfo;
			return result;
		}

		public string ae()
		{
			string result;
			result = username;
			return result;
		}

		/// <summary>
		/// Assigning the same reference does nothing, null releases the held message, and any other
		/// value goes through j on an instance this class owns, created when none is held.
		/// </summary>
		public void a(sbx200ch value)
		{
			object obj;
			if (ReferenceEquals(value, message))
			{
				return;
			}

			if (value == null)
			{
				obj = message;
				sbx200jo.a(ref obj);
				message = (sbx200ch)obj;
			}
			else
			{
				if (message == null)
				{
					message = new sbx200ch();
				}
				message.j(value);
			}
		}

		/// <summary>
		/// Also pushes the password to a live client; the username setter below does the same.
		/// </summary>
		public void l(string value)
		{
			password = value;
			if (client != null)
			{
				client.Password = value;
			}
		}

		public void m(string value)
		{
			username = value;
			if (client != null)
			{
				client.Username = value;
			}
		}

		public sbx200cf CurrentMailbox
		{
			get
			{
				return y();
			}
		}

		public sbx200cg Mailboxes
		{
			get
			{
				return z();
			}
		}

		public sbx200ch Message
		{
			get
			{
				return aa();
			}
			set
			{
				a(value);
			}
		}

		public sbx200ci Messages
		{
			get
			{
				return ab();
			}
		}

		public string Password
		{
			get
			{
				return ac();
			}
			set
			{
				l(value);
			}
		}

		public sbx200cj ServerInfo
		{
			get
			{
				return ad();
			}
		}

		public string Username
		{
			get
			{
				return ae();
			}
			set
			{
				m(value);
			}
		}

		/// <summary>
		/// Returns the shared mw instance that describes this component type.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return sbx200ce.mw.a;
		}

		/// <summary>
		/// Singleton metadata for this component: ce reports the type and cf creates an instance
		/// for an owner and tag.
		/// </summary>
		public class mw : sbx200bq.ml
		{
			public static readonly sbx200ce.mw a;

			protected mw()
			{
			}

			static mw()
			{
				a = new sbx200ce.mw();
			}

			public override Type ce()
			{
				return typeof(sbx200ce);
			}

			public override object cf(object owner, object tag)
			{
				return new sbx200ce(owner, tag);
			}
		}
	}
}
