/*
 * Wraps a TElSimpleFTPSServer as a server component driven by a host object. The constructor
 * creates the server and subscribes one handler per server event. Each handler forwards its event,
 * with the connection's session id, to the host object ak, then writes back any result the host
 * returns. Some settings live on the server itself and take effect at once. Others are kept in
 * local fields (bny, bod, boe, bof, bnz, boa) that f and g copy onto the server only inside av, so
 * those apply from the next start. Per-connection file bytes and directory entries move between
 * host and server through bnu and bnv around the host events.
 */
namespace sbx200int
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using sbx200int;

    
    /// <summary>
    /// Holds a single server instance bnr for its whole life. ak is set only when the first
    /// constructor argument is a sbx200bx. Every handler below checks ak first; when it is null,
    /// all by-ref results stay as the server passed them.
    /// </summary>
    [sbx200jc("FTPServer", 1029 , "" )]
    public class sbx200by : sbx200kg
    {
        /// <summary>
        /// bmh through bnq hold the handlers attached to the public On... events at the end of the
        /// class. Each event's add and remove accessors combine into, and remove from, exactly one
        /// of these fields.
        /// </summary>
        protected sbx200nt bmh;

        protected sbx200nu bmi;

        protected sbx200nv bmj;

        protected sbx200nw bmk;

        protected sbx200nx bml;

        protected sbx200ny bmm;

        protected sbx200nz bmn;

        protected sbx200n0 bmo;

        protected sbx200n1 bmp;

        protected sbx200n2 bmq;

        protected sbx200n3 bmr;

        protected sbx200n4 bms;

        protected sbx200n5 bmt;

        protected sbx200n6 bmu;

        protected sbx200n7 bmv;

        protected sbx200n8 bmw;

        protected sbx200n9 bmx;

        protected sbx200oa bmy;

        protected sbx200ob bmz;

        protected sbx200oc bna;

        protected sbx200od bnb;

        protected sbx200oe bnc;

        protected sbx200of bnd;

        protected sbx200og bne;

        protected sbx200oh bnf;

        protected sbx200oi bng;

        protected sbx200oj bnh;

        protected sbx200ok bni;

        protected sbx200ol bnj;

        protected sbx200om bnk;

        protected sbx200on bnl;

        protected sbx200oo bnm;

        protected sbx200op bnn;

        protected sbx200oq bno;

        protected sbx200or bnp;

        protected sbx200os bnq;

        /// <summary>
        /// Target of every Fire... call in the event handlers; assigned only in the constructor and
        /// null-checked before each use.
        /// </summary>
        protected sbx200bx ak;

        /// <summary>
        /// Created once in the constructor. The property accessors below read and write it
        /// directly, so they reach the live server even while it is running.
        /// </summary>
        protected SBSimpleFTPSServer.TElSimpleFTPSServer bnr;

        /// <summary>
        /// Session pool created in the constructor and attached to bnr before any start.
        /// </summary>
        protected SBSessionPool.TElSessionPool bns;

        /// <summary>
        /// Owned certificate list that av copies into a fresh memory storage on each start; the
        /// ServerCertificates setter copies into it rather than replacing it.
        /// </summary>
        protected sbx200u an;

        /// <summary>
        /// What ServerCertificates returns: an itself, or null after the property was set to null.
        /// </summary>
        protected sbx200u bnt;

        /// <summary>
        /// Rebuilt from an on every av and given to bnr as its CertStorage. It is handed to
        /// sbx200jo.a when start fails or after a stop.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage ap;

        /// <summary>
        /// Owned user list. UniqueUsernames is on, and its OnChanged event drives the users-changed
        /// handler, which mirrors edits onto the running server.
        /// </summary>
        protected sbx200ap aq;

        /// <summary>
        /// What the Users property returns: aq, or null after Users was set to null.
        /// </summary>
        protected sbx200ap ar;

        /// <summary>
        /// Per-connection byte store keyed by session id and an empty name. WriteFile fills it
        /// before the host event and ReadFile reads it after. GetConnBuffer and SetConnBuffer reach
        /// the same entries.
        /// </summary>
        protected sbx200mh bnu;

        /// <summary>
        /// Per-connection directory entries. SetClientFileEntry fills it from bob, and FindNext and
        /// RequestAttributes read it after the host answers.
        /// </summary>
        protected sbx200ot bnv;

        /// <summary>
        /// Connection info of the last client pinned by PinClient; null until the first pin.
        /// </summary>
        protected sbx200bn bnw;

        /// <summary>
        /// Certificates of the pinned client, cleared and refilled on each PinClient call.
        /// </summary>
        protected sbx200u bnx;

        /// <summary>
        /// Security option bits, 63 by default and masked to the six low bits by i. The connect
        /// handler copies it onto each new session; it is not applied to bnr as a whole.
        /// </summary>
        protected int bny;

        /// <summary>
        /// Socket settings that f copies onto bnr at start; speed limits apply only when positive.
        /// </summary>
        protected sbx200af bnz;

        /// <summary>
        /// TLS settings that g applies to bnr's template server at start, together with TLSMode.
        /// </summary>
        protected sbx200m2 boa;

        /// <summary>
        /// Directory entry the host prepares; SetClientFileEntry stores it for a connection.
        /// </summary>
        protected sbx200bw bob;

        /// <summary>
        /// External crypto settings; g hooks remote sign and decrypt only when its anu is 2.
        /// </summary>
        protected sbx200ab boc;

        /// <summary>
        /// DualStack flag copied onto bnr's socket settings by f at start.
        /// </summary>
        protected bool bod;

        /// <summary>
        /// Client authentication mode used by g: 0 turns it off, 1 requests a certificate, and any
        /// other value requires one.
        /// </summary>
        protected int boe;

        /// <summary>
        /// ActiveChannel value, kept at 0 or 1. PinClient passes bof == 1 to GetConnectionInfo.
        /// Certificate validation overwrites it for the duration of the host call.
        /// </summary>
        protected int bof;

        #region Event dispatchers

        /// <summary>
        /// Mirrors an edit of aq onto the running server's user list and does nothing when the
        /// server is inactive, since av rebuilds the list at start. A_3 selects the edit: 0
        /// rebuilds everything, 1 inserts at A_1 or appends, 2 deletes by name A_2, and 3 updates
        /// one entry found by name.
        /// </summary>
        protected void a(
			object A_0,
			int A_1,
			string A_2,
			int A_3)
        {
            if (this.bnr != null &&
				this.bnr.Active)
            {

                int ba;
                int bb;

                switch (A_3)
                {
                    case 0:
                        this.bnr.Users.Clear();
                        // Copies every user in aq order; an empty aq leaves the server with no
                        // users.
                        for (ba = (int)(0); ba <= (int)(this.aq.Count - 1); ba++)
                        {
                            this.bnr.Users.AddUniversalUser(this.aq.a(ba).NativeUser);
                        }

                        break;
                    case 1:
                        // An index past the server list's end appends instead of inserting.
                        // Example: with 3 server users, A_1 = 3 appends, and A_1 = 1 places the
                        // user second.
                        if (A_1 < this.bnr.Users.Count)
                        {
                            this.bnr.Users.InsertUniversalUser(A_1, this.aq.a(A_1).NativeUser);
                        }
						else
						{
							this.bnr.Users.AddUniversalUser(this.aq.a(A_1).NativeUser);
						}

						break;
					case 2:
						this.bnr.Users.DeleteUser(A_2);
						break;
					case 3:
						// The name is turned into a position in aq, and that same position is used
						// on the server list, so the two lists must stay in the same order.
						bb = this.aq.a(A_2);
						this.bnr.Users.UpdateUniversalUser(bb, this.aq.a(bb).NativeUser);
						break;
				}
			}
		}

		/// <summary>
		/// Copies a host directory entry into the server's file info record. Name and size are
		/// copied as they are, the file type is remapped, and the date is converted through
		/// sbx200jo.w.
		/// </summary>
		protected void a(
			sbx200bw A_0,
			SBFTPSServer.TElFTPSServerFileInfo A_1)
		{
			A_1.Name = A_0.Name;
			A_1.Size = A_0.Size;

			switch (A_0.FileType)
			{
				// FileType 1 and 6 both become directories, 5 becomes the current-directory type,
				// and any other value, including 0, becomes a plain file.
				case 1:
				case 6:
					A_1.FileType = SBFTPSServer.TSBFTPSServerFileType.fstDirectory;
					break;
				case 5:
					A_1.FileType = SBFTPSServer.TSBFTPSServerFileType.fstCurrentDirectory;
					break;
				default:
					A_1.FileType = SBFTPSServer.TSBFTPSServerFileType.fstFile;
					break;
			}

			A_1.CreationDate = sbx200jo.w(A_0.FileDate);
			// Every entry reports the same fixed attribute mask, whatever the host filled in.
			A_1.IncludedAttributes = 23;
		}

		/// <summary>
		/// Maps 2 to 2, 3 to 3 and anything else to 1; for example, 0 gives 1 and 7 gives 1. The
		/// Before* handlers apply it to the server's value before handing it to the host.
		/// </summary>
		protected int a(
			int A_0)
		{
			int ba;

			switch (A_0)
			{
				case 2:
					ba = 2;
					break;
				case 3:
					ba = 3;
					break;
				default:
					ba = 1;
					break;
			}

			return ba;
		}

		/// <summary>
		/// Same mapping as a(int), applied to the value the host leaves in the holder. Whatever the
		/// host writes reaches the server as 1, 2 or 3.
		/// </summary>
		protected int b(
			int A_0)
		{
			int ba;

			switch (A_0)
			{
				case 2:
					ba = 2;
					break;
				case 3:
					ba = 3;
					break;
				default:
					ba = 1;
					break;
			}

			return ba;
		}

		/// <summary>
		/// The accept flag goes to the host negated, and the host's answer is negated back. A host
		/// that flips its value therefore flips the server's decision the other way round.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			int A_2,
			ref bool A_3)
		{
			if (this.ak != null)
			{
				bool[] ba = sbx200jo.b(!A_3);

				this.ak.FireAccept(A_1, A_2, ba);
				A_3 = !(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Copies bny onto the new session before reporting it. A SecurityOptions change then
		/// reaches sessions that connect afterwards, even while the server is running.
		/// </summary>
		protected void a(
			object A_0,
			SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread A_1)
		{
			A_1.FTPSServer.SecurityOptions = this.bny;

			if (this.ak != null)
			{
				this.ak.FireConnect(A_1.SessionId, A_1.Socket.RemoteIPAddress, A_1.Socket.Port);
			}
		}

		/// <summary>
		/// The sender becomes a session id through b(object), which gives -1 for anything that is
		/// not a session thread. The accept flag is read back from the holder, so the host can
		/// reject or allow the login.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			string A_2,
			ref bool A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				bool[] ba = sbx200jo.b(A_3);

				this.ak.FireAuthAttempt(bb.b(A_0), A_1, A_2, ba);
				A_3 = sbx200jo.a(ba);
			}
		}

		/// <summary>
		/// Same holder round trip as AuthAttempt; the host can change the command-handling flag
		/// before the server acts on the command.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			string A_2,
			ref bool A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				bool[] ba = sbx200jo.b(A_3);

				this.ak.FireCommandReceived(bb.b(A_0), A_1, A_2, ba);
				A_3 = sbx200jo.a(ba);
			}
		}

		/// <summary>
		/// The current directory is taken from the session thread; other senders report an empty
		/// string.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				string ba;

				if (A_0 is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)
				{
					ba = (A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrentDirectory;
				}
				else
				{
					ba = "";
				}

				this.ak.FireCommandProcessed(bb.b(A_0), ba, A_1, A_2);
			}
		}

		/// <summary>
		/// Both reply code and reply text travel in holders, so the host can replace either before
		/// the reply is sent. A_3 is only informational.
		/// </summary>
		protected void a(
			object A_0,
			ref int A_1,
			ref string A_2,
			string A_3)
		{
			sbx200by bc = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(A_1);
				string[] bb = sbx200jo.p(A_2);

				this.ak.FireBeforeSendReply(bc.b(A_0), ba, bb, A_3);
				A_1 = sbx200jo.a(ba);
				A_2 = sbx200jo.a(bb);
			}
		}
		
		protected void b(
			object A_0,
			SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread A_1)
		{
			if (this.ak != null)
			{
				this.ak.FireDisconnect(A_1.SessionId);
			}
		}

		/// <summary>
		/// Every session exception is reported with code 0 and only its message text; the exception
		/// itself is not rethrown.
		/// </summary>
		protected void a(
			object A_0,
			System.Exception A_1)
		{
			if (this.ak != null)
			{
				this.ak.FireError(0, A_1.Message);
			}
		}

		/// <summary>
		/// Pattern shared by the Before* handlers below: the server's action code goes through
		/// a(int) into a holder, the host may change it, and the result comes back through b(int).
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeCreateDirectory(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern for directory removal, with A_1 as the path.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeRemoveDirectory(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before a directory change; A_1 is the requested path.
		/// </summary>
		protected void c(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeChangeDirectory(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before a listing starts; A_1 is the listing path or mask given by the
		/// server.
		/// </summary>
		protected void d(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeFind(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before attributes of A_1 are looked up.
		/// </summary>
		protected void e(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeRequestAttributes(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before a download; A_2 is passed to the host with the file name.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			long A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_3));

				this.ak.FireBeforeDownloadFile(bb.b(A_0), A_1, A_2, ba);
				A_3 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before an upload; the bool A_3 is passed through alongside the size.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			long A_2,
			bool A_3,
			ref int A_4)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_4));

				this.ak.FireBeforeUploadFile(bb.b(A_0), A_1, A_2, A_3, ba);
				A_4 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before a file is removed.
		/// </summary>
		protected void f(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_2));

				this.ak.FireBeforeRemoveFile(bb.b(A_0), A_1, ba);
				A_2 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same pattern before a rename, with old name A_1 and new name A_2.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			string A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(bb.a(A_3));

				this.ak.FireBeforeRenameFile(bb.b(A_0), A_1, A_2, ba);
				A_3 = bb.b(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// The handlers after the Before* group use a second pattern. The result code goes out
		/// through sbx200ki.b and comes back through sbx200ki.a. Here the path also travels in a
		/// holder, so the host can return a different directory name in A_1.
		/// </summary>
		protected void a(
			object A_0,
			ref string A_1,
			ref int A_2)
		{
			sbx200by bc = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				string[] bb = sbx200jo.p(A_1);

				this.ak.FireCreateDirectory(bc.b(A_0), bb, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
				A_1 = sbx200jo.a(bb);
			}
		}

		/// <summary>
		/// Same as directory creation, for removal; both path and result can be rewritten.
		/// </summary>
		protected void b(
			object A_0,
			ref string A_1,
			ref int A_2)
		{
			sbx200by bc = this;
		
			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				string[] bb = sbx200jo.p(A_1);

				this.ak.FireRemoveDirectory(bc.b(A_0), bb, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
				A_1 = sbx200jo.a(bb);
			}
		}

		/// <summary>
		/// Same for changing directory; the host can hand back the directory the session should
		/// move to.
		/// </summary>
		protected void c(
			object A_0,
			ref string A_1,
			ref int A_2)
		{
			sbx200by bc = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				string[] bb = sbx200jo.p(A_1);

				this.ak.FireChangeDirectory(bc.b(A_0), bb, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
				A_1 = sbx200jo.a(bb);
			}
		}

		/// <summary>
		/// Starts a listing. The host can rewrite the path in A_1, and the FindNext calls that
		/// follow use the same session id.
		/// </summary>
		protected void d(
			object A_0,
			ref string A_1,
			ref int A_2)
		{
			sbx200by bc = this;
		
			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				string[] bb = sbx200jo.p(A_1);

				this.ak.FireFindInit(bc.b(A_0), bb, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
				A_1 = sbx200jo.a(bb);
			}
		}

		/// <summary>
		/// Fetches one listing entry. When the host returns 0, the entry stored for this connection
		/// in bnv is copied into A_1; if none is stored, the result becomes 103511. A host handler
		/// must therefore call SetClientFileEntry for its connection during the event.
		/// </summary>
		protected void a(
			object A_0,
			SBFTPSServer.TElFTPSServerFileInfo A_1,
			ref int A_2)
		{
			sbx200by bc = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				
				try
				{
					this.ak.FireFindNext(bc.b(A_0), ba);
					A_2 = sbx200ki.a(sbx200jo.a(ba));

					// Nonzero host results are returned as they are, and the stored entry is not
					// read.
					if (A_2 == 0)
					{
						sbx200bw bb = this.bnv.a(bc.b(A_0));

						if (bb != null)
						{
							bc.a(bb, A_1);
						}
						else
						{
							A_2 = 103511;
						}
					}
				}
				finally
				{
					// Runs for this connection whether the host event returned, failed, or threw.
					this.bnv.b(bc.b(A_0));
				}
			}
		}

		/// <summary>
		/// Ends a listing; only the result code crosses to the host.
		/// </summary>
		protected void a(
			object A_0,
			ref int A_1)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_1));

				this.ak.FireFindClose(bb.b(A_0), ba);
				A_1 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Same flow as FindNext, for one path: a 0 result needs an entry stored through
		/// SetClientFileEntry, or it turns into 103511.
		/// </summary>
		protected void a(
			object A_0,
			string A_1,
			SBFTPSServer.TElFTPSServerFileInfo A_2,
			ref int A_3)
		{
			sbx200by bc = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_3));
				
				try
				{
					this.ak.FireRequestAttributes(bc.b(A_0), A_1, ba);
					A_3 = sbx200ki.a(sbx200jo.a(ba));

					if (A_3 == 0)
					{
						sbx200bw bb = this.bnv.a(bc.b(A_0));

						if (bb != null)
						{
							bc.a(bb, A_2);
						}
						else
						{
							A_3 = 103511;
						}
					}
				}
				finally
				{
					this.bnv.b(bc.b(A_0));
				}
			}
		}

		/// <summary>
		/// Download of A_1; the host's result code controls whether it proceeds.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			long A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_3));

				this.ak.FireDownloadFile(bb.b(A_0), A_1, A_2, ba);
				A_3 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Upload counterpart; the bool A_3 is forwarded to the host along with the size.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			long A_2,
			bool A_3,
			ref int A_4)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_4));

				this.ak.FireUploadFile(bb.b(A_0), A_1, A_2, A_3, ba);
				A_4 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Asks the host for up to A_2 bytes for this connection. A_3 is the count placed in A_1.
		/// It is set to 0 first so it is defined even when ak is null.
		/// </summary>
		protected void a(
			object A_0,
			ref byte[] A_1,
			int A_2,
			out int A_3,
			ref int A_4)
		{
			sbx200by bg = this;

			A_3 = 0;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_4));

				try
				{
					this.ak.FireReadFile(bg.b(A_0), A_2, ba);

					int bb = sbx200jo.a(ba);

					// A host result of 7 is treated as no data and returned to the server as
					// result 0; the byte store is not read.
					if (bb == 7)
					{
						A_3 = (int)(0);
						A_4 = (int)(0);
					}
					else
					{
						// The host fills the per-connection buffer during FireReadFile. At most the
						// requested size is copied into the server's buffer, and a null buffer counts
						// as 0 bytes.
						byte[] bc = this.bnu.a(bg.b(A_0), "");
						int bf;

						if (bc != null)
						{
							bf = ((System.Array)bc).Length;
						}
						else
						{
							bf = 0;
						}

						// Example: if the host left 10 bytes and the server asked for 4, then 4
						// bytes are copied and A_3 is 4. Because A_3 never exceeds A_2, A_1 only
						// needs room for A_2 bytes.
						A_3 = bf < A_2 ? bf : A_2;
						SBUtils.__Global.SBMove(bc, 0, A_1, 0, A_3);
						// Any other host result goes back through sbx200ki.a.
						A_4 = sbx200ki.a(bb);
					}
				}
				finally
				{
					// Runs on both the no-data path and the copy path, and also if the host
					// throws.
					this.bnu.b(bg.b(A_0), "");
				}
			}
		}

		/// <summary>
		/// Puts the incoming bytes under this connection before the host event, so the host can
		/// fetch them during FireWriteFile, for example through GetConnBuffer. A null A_1 is stored
		/// with length 0.
		/// </summary>
		protected void a(
			object A_0,
			byte[] A_1,
			ref int A_2)
		{
			sbx200by be = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));
				byte[] bc = A_1;
				int bd, bb;

				if (A_1 != null)
				{
					bd = ((System.Array)bc).Length;
				}
				else
				{
					bd = 0;
				}

				bb = bd;

				this.bnu.a(be.b(A_0), "", A_1, 0, bb);

				try
				{
					this.ak.FireWriteFile(be.b(A_0), ba);
				}
				finally
				{
					// Runs whether or not the host throws. The result is read back only when the
					// event returns normally, so on an exception A_2 keeps its input value.
					this.bnu.b(be.b(A_0), "");
				}

				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		protected void a(
			object A_0,
			long A_1,
			long A_2,
			ref bool A_3)
		{
			sbx200by bd = this;

			if (this.ak != null && A_0 is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)
			{
				string ba =
					"ConnectionID=" + 
					sbx200jo.a(bd.b(A_0)) + 
					";Path=" +
					((A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename) +
					";Progress=" +
					sbx200jo.a(A_1) +
					";Total=" +
					sbx200jo.a(A_2);
				
				switch ((int)((A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType))
				{
					case 1 : 
						this.ak.FireNotification("DownloadProgress", ba);
						break;
					case 2 : 
						this.ak.FireNotification("UploadProgress", ba);
						break;
				}
			}
		}

		/// <summary>
		/// Passes the transfer-completed result through the host.
		/// </summary>
		protected void b(
			object A_0,
			ref int A_1)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_1));

				this.ak.FireTransferCompleted(bb.b(A_0), ba);
				A_1 = sbx200ki.a(sbx200jo.a(ba));
			}
		}
		
		/// <summary>
		/// Removal of A_1; the host's result decides the outcome.
		/// </summary>
		protected void g(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));

				this.ak.FireRemoveFile(bb.b(A_0), A_1, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Rename from A_1 to A_2; the host's result decides the outcome.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			string A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_3));

				this.ak.FireRenameFile(bb.b(A_0), A_1, A_2, ba);
				A_3 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// After-create report; the host can still change the result code passed back.
		/// </summary>
		protected void h(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));

				this.ak.FireAfterCreateDirectory(bb.b(A_0), A_1, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// After-remove-directory report with the same result round trip.
		/// </summary>
		protected void i(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));

				this.ak.FireAfterRemoveDirectory(bb.b(A_0), A_1, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// After-change-directory report with the same result round trip.
		/// </summary>
		protected void j(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));

				this.ak.FireAfterChangeDirectory(bb.b(A_0), A_1, ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Only the path and result reach the host; the file info record A_2 is not passed on.
		/// </summary>
		protected void b(
			object A_0,
			string A_1,
			SBFTPSServer.TElFTPSServerFileInfo A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_3));

				this.ak.FireAfterRequestAttributes(bb.b(A_0), A_1, ba);
				A_3 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Reports a download start as a notification, ConnectionID=&lt;id&gt;;Path=&lt;path&gt;,
		/// so A_2 is never changed here.
		/// </summary>
		protected void k(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				string ba =
					"ConnectionID=" + 
					sbx200jo.a(bb.b(A_0)) + 
					";Path=" + 
					A_1;

				this.ak.FireNotification("DownloadBegin", ba);
			}
		}

		/// <summary>
		/// Upload counterpart of the download-start notification; A_2 is also left as it is.
		/// </summary>
		protected void l(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				string ba =
					"ConnectionID=" + 
					sbx200jo.a(bb.b(A_0)) + 
					";Path=" + 
					A_1;

				this.ak.FireNotification("UploadBegin", ba);
			}
		}

		/// <summary>
		/// Sends DownloadEnd for CurrOpType 1 and UploadEnd for 2, using the same ConnectionID/Path
		/// text, and nothing for other types or other senders.
		/// </summary>
		protected void a(
			object A_0)
		{
			sbx200by bd = this;

			if (this.ak != null && A_0 is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread)
			{
				string ba =
					"ConnectionID=" +
					sbx200jo.a(bd.b(A_0)) +
					";Path=" +
					(A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpFilename;

				switch ((int)((A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).CurrOpType))
				{
					case 1 : 
						this.ak.FireNotification("DownloadEnd", ba);
						break;
					case 2 : 
						this.ak.FireNotification("UploadEnd", ba);
						break;
				}
			}
		}

		/// <summary>
		/// After-remove-file report with the usual result round trip.
		/// </summary>
		protected void m(
			object A_0,
			string A_1,
			ref int A_2)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_2));

				this.ak.FireAfterRemoveFile(bb.b(A_0), A_1,	ba);
				A_2 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// After-rename report carrying both names.
		/// </summary>
		protected void c(
			object A_0,
			string A_1,
			string A_2,
			ref int A_3)
		{
			sbx200by bb = this;

			if (this.ak != null)
			{
				int[] ba = sbx200jo.c(sbx200ki.b(A_3));

				this.ak.FireAfterRenameFile(bb.b(A_0), A_1,	A_2, ba);
				A_3 = sbx200ki.a(sbx200jo.a(ba));
			}
		}

		/// <summary>
		/// Decides certificate validity. The host is asked only for a certificate that has no chain
		/// or is the first element of its chain. Any other certificate in a chain gets cvOk without
		/// a host call, so each chain is asked about once.
		/// </summary>
		protected void a(
			object A_0,
			SBX509.TElX509Certificate A_1,
			bool A_2,
			ref SBX509.TSBCertificateValidity A_3,
			ref int A_4)
		{
			sbx200by bd = this;

			if (A_1.Chain == null ? true : A_1.Chain[0].Equals(A_1))
			{
				bool[] ba = sbx200jo.b(false);

				if (this.ak != null)
				{
					// bof is set to 1 or 0 from A_2 only for the host call and restored
					// afterwards. A host reading ActiveChannel inside the handler therefore sees
					// A_2's value.
					int bb = (int)(this.bof);

                    if (A_2) {
                        this.bof = 1;
                    }
                    else
                    {
                        this.bof = 0;
                    }

					this.ak.FireCertificateValidate(bd.b(A_0), ba);
					this.bof = (int)(bb);
				}

				// The holder is seeded with false, so the result is cvOk only when it comes back
				// true and cvInvalid otherwise.
				if (sbx200jo.a(ba))
				{
					A_3 = SBX509.TSBCertificateValidity.cvOk;
				}
				else
				{
					A_3 = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				A_3 = SBX509.TSBCertificateValidity.cvOk;
			}
		}

		/// <summary>
		/// Signs through the host. The data to sign is turned into text, the hash name comes from
		/// sbx200kj.d, and a parameter string is built. Example for RSA PSS:
		/// InputIsHash=1;Scheme=PSS;SaltSize=...;TrailerField=...;MGFAlgorithm=...;StrLabel=.... A
		/// null A_3 gives an empty hash name and parameters.
		/// </summary>
		protected virtual void a(
			object A_0,
			long A_1,
			SBPublicKeyCrypto.TElPublicKeyMaterial A_2,
			SBPublicKeyCrypto.TElPublicKeyCrypto A_3,
			byte[] A_4,
			ref byte[] A_5)
		{
			if (this.ak != null)
			{
				try
				{
					int be;

					if (A_4 != null)
					{
						be = ((System.Array)(A_4)).Length;
					}
					else
					{
						be = 0;
					}

					string ba = sbx200jo.b(A_4, 0, be);
					string bb;
					string bc = "";

					if (A_3 != null)
					{
						bb = sbx200kj.d(A_3.HashAlgorithm);

						if (A_3.InputIsHash)
						{
							bc = "InputIsHash=1";
						}
						else
						{
							bc = "InputIsHash=0";
						}

						if (A_3 is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
						{
							// RSA CryptoType 3 is reported as SSL3 and 2 as PSS with its
							// parameters; any other type is reported as PKCS1. Non-RSA crypto gets
							// only the InputIsHash part.
							if ((int)((A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType) == 3)
							{
								bc = bc + ";Scheme=" + "SSL3";
							}
							else if ((int)((A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).CryptoType) == 2)
							{
								bc = 
									bc + ";Scheme=" + "PSS" + 
									";SaltSize=" + sbx200jo.a((A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).SaltSize) + 
									";TrailerField=" + sbx200jo.a((A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).TrailerField) + 
									";MGFAlgorithm=" + sbx200jo.a((A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).MGFAlgorithm) + 
									";StrLabel=" + (A_3 as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).StrLabel;
							}
							else
							{
								bc = bc + ";Scheme=" + "PKCS1";
							}
						}
					}
					else
					{
						bb = "";
					}

					// The signature comes back as text in this holder and is converted by
					// sbx200jo.e into the bytes placed in A_5.
					string[] bd = sbx200jo.p("");

					this.ak.FireExternalSign(A_1, "", bb, bc, ba, bd);
					A_5 = sbx200jo.e(sbx200jo.a(bd));
				}
				catch (System.Exception)
				{
					A_5 = SBUtils.__Global.EmptyArray();
				}
			}
		}

		/// <summary>
		/// Decrypt counterpart of the signing handler. It passes the operation name decrypt, an
		/// empty hash name, and Scheme=PKCS1 only for RSA crypto.
		/// </summary>
		protected virtual void b(
			object A_0,
			long A_1,
			SBPublicKeyCrypto.TElPublicKeyMaterial A_2,
			SBPublicKeyCrypto.TElPublicKeyCrypto A_3,
			byte[] A_4,
			ref byte[] A_5)
		{
			if (this.ak != null)
			{
				try
				{
					int bd;

					if (A_4 != null)
					{
						bd = ((System.Array)(A_4)).Length;
					}
					else
					{
						bd = 0;
					}

					string ba = sbx200jo.b(A_4, 0, bd);
					string bb;

					if (A_3 is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
					{
						bb = "Scheme=" + "PKCS1";
					}
					else
					{
						bb = "";
					}

					string[] bc = sbx200jo.p("");

					this.ak.FireExternalSign(A_1, "decrypt", "", bb, ba, bc);
					A_5 = sbx200jo.e(sbx200jo.a(bc));
				}
				catch (System.Exception)
				{
					A_5 = SBUtils.__Global.EmptyArray();
				}
			}
		}
		#endregion

		/// <summary>
		/// Connection id used in every host call: the session id of a session thread, otherwise -1.
		/// </summary>
		protected long b(
			object A_0)
		{
			long ba;
			
            if (A_0 is SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread) {
                ba = (A_0 as SBSimpleFTPSServer.TElSimpleFTPSServerSessionThread).SessionId;
            }
            else
            {
                ba = -1;
            }

			return ba;
		}

		/// <summary>
		/// Backs the ControlChannelLog[...] setting; the id goes to the server unchecked.
		/// </summary>
		protected string a(
			long A_0)
		{
			string ba = this.bnr.GetControlChannelLog(A_0);

			return ba;
		}

		/// <summary>
		/// Called from av before g. Speed limits are copied only when positive, so 0 or a negative
		/// value leaves the server's current limit. UseIPv6 and DualStack are always copied.
		/// </summary>
		protected void f()
		{
			if (this.bnz.IncomingSpeedLimit > 0)
			{
				this.bnr.IncomingSpeedLimit = this.bnz.IncomingSpeedLimit;
			}

			if (this.bnz.OutgoingSpeedLimit > 0)
			{
				this.bnr.OutgoingSpeedLimit = this.bnz.OutgoingSpeedLimit;
			}

			this.bnr.UseIPv6 = this.bnz.UseIPv6;
			this.bnr.SocketSettings.DualStack = this.bod;
		}
		
		/// <summary>
		/// Applies TLS settings at start. It runs after f and can overwrite SecurityOptions bit 2
		/// and ImplicitSSL as set through the properties.
		/// </summary>
		protected void g()
		{
			sbx200by ba = this;

			this.boa.a(this.bnr.TplServer);

			// TLSMode 1 clears bit 2, 2 sets it with ImplicitSSL off, and 3 sets it with
			// ImplicitSSL on; any other mode leaves both untouched.
			if (this.boa.TLSMode == 1)
			{
				this.bnr.SecurityOptions = this.bnr.SecurityOptions & ~2;
			}
            else if (this.boa.TLSMode == 2)
            {
                this.bnr.SecurityOptions = this.bnr.SecurityOptions | 2;
                this.bnr.ImplicitSSL = false;
            }
            else if (this.boa.TLSMode == 3)
            {
                this.bnr.SecurityOptions = this.bnr.SecurityOptions | 2;
                this.bnr.ImplicitSSL = true;
            }

			// Example: boe 0 turns client certificates off, 1 requests one, and 2 or any other
			// value requires one.
			if (this.boe == 0)
			{
				this.bnr.ClientAuthentication = false;
			}
            else
            {
                this.bnr.ClientAuthentication = true;

                if (this.boe == 1)
                {
                    this.bnr.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
                }
                else
                {
                    this.bnr.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
                }
            }
            
            // Remote sign and decrypt are hooked only when ExternalCrypto's anu is 2, using
            // certificate index 0.
            if (ba.ah().anu == 2) {
                this.bnr.RemoteSigningParams.CertificateIndex = 0;
                this.bnr.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(this.a);
                this.bnr.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(this.b);
            }
		}

		public bool h()
		{
			bool ba = this.bnr.Active;

			return ba;
		}
		
		public sbx200u j()
		{
			sbx200u ba = this.bnt;

			return ba;
		}

		/// <summary>
		/// Copies A_0 into the owned list an rather than keeping A_0, so later edits to A_0 do not
		/// reach the server. Passing null clears an and makes ServerCertificates return null.
		/// Passing the current value does nothing.
		/// </summary>
		public void a(sbx200u A_0)
		{
			if (A_0 != this.bnt)
			{
				if (A_0 != null)
				{
					this.an.c(A_0);
					this.bnt = this.an;
				}
				else
				{
					this.an.Clear();
					this.bnt = null;
				}
			}
		}

		/// <summary>
		/// The accessors from here to UseUTF8 read and write bnr directly, so unlike the fields
		/// copied by f and g they take effect at once.
		/// </summary>
		public string k()
		{
			string ba = this.bnr.Host;

			return ba;
		}

		public void a(string A_0)
		{
			this.bnr.Host = A_0;
		}

		public string m()
		{
			string ba = this.bnr.PassiveModeHost;

			return ba;
		}

		public void b(string A_0)
		{
			this.bnr.PassiveModeHost = A_0;
		}

		public string n()
		{
			string ba = this.bnr.DataHost;

			return ba;
		}

		public void c(string A_0)
		{
			this.bnr.DataHost = A_0;
		}

		public int o()
		{
			int ba = this.bnr.Port;

			return ba;
		}

		public void c(int A_0)
		{
			this.bnr.Port = A_0;
		}

		public int p()
		{
			int ba = this.bnr.DataPortRangeFrom;

			return ba;
		}

		public void d(int A_0)
		{
			this.bnr.DataPortRangeFrom = A_0;
		}

		public int r()
		{
			int ba = this.bnr.DataPortRangeTo;

			return ba;
		}

		public void e(int A_0)
		{
			this.bnr.DataPortRangeTo = A_0;
		}

		public int s()
		{
			int ba = this.bnr.SessionTimeout;

			return ba;
		}

		public void f(int A_0)
		{
			this.bnr.SessionTimeout = A_0;
		}

		public int t()
		{
			int ba = this.bnr.HandshakeTimeout;

			return ba;
		}

		public void g(int A_0)
		{
			this.bnr.HandshakeTimeout = A_0;
		}

		public string u()
		{
			string ba = this.bnr.RootDirectory;

			return ba;
		}

		public void d(string A_0)
		{
			this.bnr.RootDirectory = A_0;
		}

		public bool v()
		{
			bool ba = this.bnr.ReadOnly;

			return ba;
		}

		public void a(bool A_0)
		{
			this.bnr.ReadOnly = A_0;
		}

		public bool w()
		{
			bool ba = this.bnr.AllowAnonymous;

			return ba;
		}

		public void b(bool A_0)
		{
			this.bnr.AllowAnonymous = A_0;
		}

		public bool x()
		{
			bool ba = this.bnr.ImplicitSSL;

			return ba;
		}

		public void c(bool A_0)
		{
			this.bnr.ImplicitSSL = A_0;
		}

		public bool y()
		{
			bool ba = this.bnr.UseUTF8;

			return ba;
		}

		public void d(bool A_0)
		{
			this.bnr.UseUTF8 = A_0;
		}

		public sbx200ap z()
		{
			sbx200ap ba = this.ar;

			return ba;
		}

		/// <summary>
		/// Same copy-in rule as the certificate setter. aq's change handler then mirrors the copy
		/// onto a running server, if the copy raises it.
		/// </summary>
		public void a(sbx200ap A_0)
		{
			if (A_0 != this.ar)
			{
				if (A_0 != null)
				{
					this.aq.c(A_0);
					this.ar = this.aq;
				}
				else
				{
					this.aq.Clear();
					this.ar = null;
				}
			}
		}

		public sbx200af aa()
		{
			sbx200af ba = this.bnz;

			return ba;
		}

		public sbx200ag ab()
		{
			sbx200ag ba = this.boa;

			return ba;
		}

		public sbx200bw ac()
		{
			sbx200bw ba = this.bob;

			return ba;
		}

		/// <summary>
		/// The previous entry goes through sbx200jo.a first. A non-null A_0 is then filled into a
		/// new sbx200bw, so bob is never the caller's object.
		/// </summary>
		public void a(sbx200bw A_0)
		{
			object ba = (this.bob);
			sbx200jo.a(ref ba);
			this.bob = (sbx200bw)(ba);

			if (A_0 != null)
			{
				this.bob = new sbx200bw();
				this.bob.j(A_0);
			}
		}

		public int ad()
		{
			int ba = this.bny;

			return ba;
		}

		/// <summary>
		/// Keeps only bits 1 through 32 of A_0. Example: 79 (64 + 15) is stored as 15, and 63 is
		/// stored whole.
		/// </summary>
		public void i(int A_0)
		{
			int ba = 0;

			if ((A_0 & 1) != 0)
			{
					ba = ba | 1;
			}

			if ((A_0 & 2) != 0)
			{
					ba = ba | 2;
			}

			if ((A_0 & 4) != 0)
			{
					ba = ba | 4;
			}

			if ((A_0 & 8) != 0)
			{
					ba = ba | 8;
			}
			
			if ((A_0 & 16) != 0)
			{
					ba = ba | 16;
			}

			if ((A_0 & 32) != 0)
			{
					ba = ba | 32;
			}
			
			this.bny = ba;
		}

		public bool ae()
		{
			bool ba = this.bod;

			return ba;
		}

		public void e(bool A_0)
		{
			this.bod = A_0;
		}

		public int af()
		{
			int ba = this.boe;

			return ba;
		}

		public void j(int A_0)
		{
			this.boe = A_0;
		}

		public int ag()
		{
			int ba = this.bof;

			return ba;
		}

		/// <summary>
		/// Any value other than 1, including 2 or -1, is stored as 0.
		/// </summary>
		public void k(int A_0)
		{
			if (A_0 == 1)
			{
				this.bof = 1;
			}
			else
			{
				this.bof = 0;
			}
		}

		public sbx200ab ah()
		{
			sbx200ab ba = this.boc;
			
			return ba;
		}

		public sbx200bn ai()
		{
			sbx200bn ba = this.bnw;

			return ba;
		}

		public sbx200u aj()
		{
			sbx200u ba = this.bnx;
			
			return ba;
		}

		public bool al()
		{
			bool ba = this.aq.UseChangedEvent;

			return ba;
		}

		/// <summary>
		/// Turning the change event on also forces a full rebuild, kind 0, of the running server's
		/// user list from aq.
		/// </summary>
		public void f(bool A_0)
		{
			sbx200by ba = this;

			this.aq.UseChangedEvent = A_0;

			if (A_0)
			{
				ba.a(this.aq, -1, "", 0);
			}
		}
		
		/// <summary>
		/// Reads a message-table entry named like MessageTable[code] or MessageTable[code,extra].
		/// Example: MessageTable[250,x] gives code 250 and extra x. The closing bracket is removed
		/// only when present. The prefix check here is case-sensitive, and a missing prefix or null
		/// server returns an empty string.
		/// </summary>
		public string e(string A_0)
		{
			string ba, bb, bc;
			int bd;
			long be;

			string bf = "";

			if (this.bnr == null)
			{
				return bf;
			}

			if  (!(SBStrUtils.__Global.StringStartsWith(A_0, "MessageTable[")))
			{
				return bf;
			}

			ba = SBStrUtils.__Global.StringSubstring(A_0, SBUtils.__Global.Length("MessageTable["));

			if  (SBStrUtils.__Global.StringEndsWith(ba, "]"))
			{
				ba = SBStrUtils.__Global.StringSubstring(ba, 0, SBUtils.__Global.Length(ba) - 1);
			}

			bd = SBStrUtils.__Global.StringIndexOf(ba, ',');

			if  (bd >= 0)
			{
				bb = SBStrUtils.__Global.StringSubstring(ba, 0, bd - 0);
				bc = SBStrUtils.__Global.StringSubstring(ba, bd + 1);
			}
			else
			{
				bb = ba;
				bc = "";
			}

			// The word greeting selects the greeting text; the part after a comma is ignored for
			// it.
			if (SBStrUtils.__Global.StringEquals(bb, "greeting"))
			{
				bf = this.bnr.MessageTable.Greeting;
			}
			else
			{
				// A code that does not parse gives -1, which is reported as 1048577 through
				// sbx200jo.b.
				be = sbx200jo.a(bb, -1L);

				if (be == -1)
				{
					sbx200jo.b(1048577, "Invalid command code");
				}
				
				bf = this.bnr.MessageTable.GetMessage((int)(be), bc);
			}

			return bf;
		}

		/// <summary>
		/// Writes a message-table entry using the same key parsing as e(string). A null server or a
		/// key without the prefix is ignored silently.
		/// </summary>
		public void a(string A_0, string A_1)
		{
			if (this.bnr == null)
			{
				return;
			}

			if (!(SBStrUtils.__Global.StringStartsWith(A_0, "MessageTable[")))
			{
				return;
			}

			string ba = SBStrUtils.__Global.StringSubstring(A_0, SBUtils.__Global.Length("MessageTable["));

			if  (SBStrUtils.__Global.StringEndsWith(ba, "]"))
			{
				ba = SBStrUtils.__Global.StringSubstring(ba, 0, SBUtils.__Global.Length(ba) - 1);
			}

			int bb = SBStrUtils.__Global.StringIndexOf(ba, ',');

			string bc, bd;
			if  (bb >= 0)
			{
				bc = SBStrUtils.__Global.StringSubstring(ba, 0, bb - 0);
				bd = SBStrUtils.__Global.StringSubstring(ba, bb + 1);
			}
			else
			{
				bc = ba;
				bd = "";
			}

			if (SBStrUtils.__Global.StringEquals(bc, "greeting"))
			{
				this.bnr.MessageTable.Greeting = A_1;
			}
			else
			{
				int be = (int)(sbx200jo.a(bc, -1L));

				if (be == -1)
				{
					sbx200jo.b(1048577, "Invalid command code");
				}
				
				this.bnr.MessageTable.SetMessage(be, A_1, bd);
			}
		}

		/// <summary>
		/// The protected properties route through the accessor methods, so values set by name
		/// through cc get the same handling: bits masked in i, ActiveChannel forced to 0 or 1, and
		/// users resynced in f.
		/// </summary>
		[sbx200ji ]
		protected int SecurityOptions
		{
			get
			{
				sbx200by ba = this;
				return ba.ad();
			}
			set
			{
				sbx200by ba = this;
				ba.i(value);
			}
		}

		[sbx200ji ]
		protected bool DualStack
		{
			get
			{
				sbx200by ba = this;
				return ba.ae();
			}
			set
			{
				sbx200by ba = this;
				ba.e(value);
			}
		}

		protected int ClientAuth
		{
			get
			{
				sbx200by ba = this;
				return ba.af();
			}
			set
			{
				sbx200by ba = this;
				ba.j(value);
			}
		}

		protected int ActiveChannel
		{
			get
			{
				sbx200by ba = this;
				return ba.ag();
			}
			set
			{
				sbx200by ba = this;
				ba.k(value);
			}
		}

		protected bool RefreshUsers
		{
			get
			{
				sbx200by ba = this;
				return ba.al();
			}
			set
			{
				sbx200by ba = this;
				ba.f(value);
			}
		}

		/// <summary>
		/// Looks up named settings case-insensitively and falls back to the base class for any
		/// other name. Results are converted to text through mo.a.
		/// </summary>
		protected override string cb(
			string A_0)
		{
			sbx200by bh = this;
			int ba;
			long bb;
			string bc;

			if (SBStrUtils.__Global.StringEquals(A_0, "SecurityOptions", true))
			{
				bc = ((sbx200kg.li)mo.a).a((long)bh.SecurityOptions);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "DualStack", true))
			{
				bc = ((sbx200kg.li)mo.a).a(bh.DualStack);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ClientAuth", true))
			{
				bc = ((sbx200kg.li)mo.a).a((long)bh.ClientAuth);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ActiveChannel", true))
			{
				bc = ((sbx200kg.li)mo.a).a((long)bh.ActiveChannel);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "RefreshUsers", true))
			{
				bc = ((sbx200kg.li)mo.a).a(bh.RefreshUsers);
			}
			else if (SBStrUtils.__Global.StringStartsWith(A_0, "MessageTable[", true))
			{
				bc = ((sbx200kg.li)mo.a).a(bh.e(A_0));
			}
			else if (SBStrUtils.__Global.StringStartsWith(A_0, "ControlChannelLog[", true))
			{
				// Example: ControlChannelLog[12] has its bracket at 17; 2 characters from 18 give
				// 12. A non-number or empty id gives -1.
				ba = SBStrUtils.__Global.StringIndexOf(A_0, '[');
				bb = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(A_0, ba + 1, SBUtils.__Global.Length(A_0) - 1 - ba - 1)), -1);
				bc = ((sbx200kg.li)mo.a).a(bh.a(bb));
			}
			else
			{
				bc = base.cb(A_0);
			}
		
			return bc;
		}

		/// <summary>
		/// Sets named settings case-insensitively. Each conversion gets the current value as its
		/// second argument, and other names go to the base class.
		/// </summary>
		protected override void cc(
			string A_0,
			string A_1)
		{
			sbx200by ba = this;

			if (SBStrUtils.__Global.StringEquals(A_0, "SecurityOptions", true))
			{
				ba.SecurityOptions = ((sbx200kg.li)mo.a).a(A_1, ba.SecurityOptions);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "DualStack", true))
			{
				ba.DualStack = ((sbx200kg.li)mo.a).a(A_1, ba.DualStack);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ClientAuth", true))
			{
				ba.ClientAuth = ((sbx200kg.li)mo.a).a(A_1, ba.ClientAuth);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "ActiveChannel", true))
			{
				ba.ActiveChannel = ((sbx200kg.li)mo.a).a(A_1, ba.ActiveChannel);
			}
			else if (SBStrUtils.__Global.StringEquals(A_0, "RefreshUsers", true))
			{
				ba.RefreshUsers = ((sbx200kg.li)mo.a).a(A_1, ba.RefreshUsers);
			}
			else if (SBStrUtils.__Global.StringStartsWith(A_0, "MessageTable[", true))
			{
				ba.a(A_0, mo.a.b(A_1));
			}
			else
			{
				base.cc(A_0, A_1);
			}
		}

		/// <summary>
		/// Subscribes every server event before creating the owned lists and defaults, so the
		/// handlers are attached before av can start the server.
		/// </summary>
		public sbx200by(object A_0, object A_1) : 
				base(A_0, A_1)
		{
			if (A_0 is sbx200bx)
            {
                ak = (sbx200bx)A_0;
            }

			this.bnr = new SBSimpleFTPSServer.TElSimpleFTPSServer();
			this.bnr.OnBeforeNewConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerBeforeNewConnectionEvent(this.a);
			this.bnr.OnNewConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerNewConnectionEvent(this.a);
			this.bnr.OnAuthAttempt += new SBSimpleFTPSServer.TSBSimpleFTPSServerAuthAttemptEvent(this.a);
			this.bnr.OnCommandReceived += new SBFTPSServer.TSBFTPSServerCommandReceivedEvent(this.b);
			this.bnr.OnCommandProcessed += new SBFTPSServer.TSBFTPSServerCommandProcessedEvent(this.a);
			this.bnr.OnBeforeSendReply += new SBFTPSServer.TSBFTPSServerBeforeSendReplyEvent(this.a);
				this.bnr.OnCloseConnection += new SBSimpleFTPSServer.TSBSimpleFTPSServerCloseConnectionEvent(this.b);
			this.bnr.OnSessionException += new SBSimpleFTPSServer.TSBFTPSServerExceptionEvent(this.a);
			this.bnr.OnBeforeMakeDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeMakeDirectoryEvent(this.a);
			this.bnr.OnBeforeRemoveDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeRemoveDirectoryEvent(this.b);
			this.bnr.OnBeforeChangeDirectory += new SBSimpleFTPSServer.TSBFTPSServerBeforeChangeDirectoryEvent(this.c);
			this.bnr.OnBeforeFileList += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileListEvent(this.d);
			this.bnr.OnBeforeRequestFileInfo += new SBSimpleFTPSServer.TSBFTPSServerBeforeRequestFileInfoEvent(this.e);
			this.bnr.OnBeforeFileRetrieve += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileRetrieveEvent(this.a);
			this.bnr.OnBeforeFileStore += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileStoreEvent(this.a);
			this.bnr.OnBeforeRemoveFile += new SBSimpleFTPSServer.TSBFTPSServerBeforeRemoveFileEvent(this.f);
			this.bnr.OnBeforeFileRename += new SBSimpleFTPSServer.TSBFTPSServerBeforeFileRenameEvent(this.a);
			this.bnr.OnMakeDirectory += new SBSimpleFTPSServer.TSBFTPSServerMakeDirectoryEvent(this.a);
			this.bnr.OnRemoveDirectory += new SBSimpleFTPSServer.TSBFTPSServerRemoveDirectoryEvent(this.b);
			this.bnr.OnChangeDirectory += new SBSimpleFTPSServer.TSBFTPSServerChangeDirectoryEvent(this.c);
			this.bnr.OnFileList += new SBSimpleFTPSServer.TSBFTPSServerFileListEvent(this.d);
			this.bnr.OnFileListItem += new SBSimpleFTPSServer.TSBFTPSServerFileListItemEvent(this.a);
			this.bnr.OnFileListClose += new SBSimpleFTPSServer.TSBFTPSServerFileListCloseEvent(this.a);
			this.bnr.OnRequestFileInfo += new SBSimpleFTPSServer.TSBFTPSServerRequestFileInfoEvent(this.a);
			this.bnr.OnFileRetrieve += new SBSimpleFTPSServer.TSBFTPSServerFileRetrieveEvent(this.b);
			this.bnr.OnFileStore += new SBSimpleFTPSServer.TSBFTPSServerFileStoreEvent(this.b);
			this.bnr.OnReadFile += new SBSimpleFTPSServer.TSBFTPSServerReadFileEvent(this.a);
			this.bnr.OnWriteFile += new SBSimpleFTPSServer.TSBFTPSServerWriteFileEvent(this.a);
			this.bnr.OnTransferProgress += new SBFTPSServer.TSBFTPSServerTransferProgressEvent(this.a);
			this.bnr.OnTransferCompleted += new SBSimpleFTPSServer.TSBFTPSServerTransferCompletedEvent(this.b);
			this.bnr.OnRemoveFile += new SBSimpleFTPSServer.TSBFTPSServerRemoveFileEvent(this.g);
			this.bnr.OnFileRename += new SBSimpleFTPSServer.TSBFTPSServerFileRenameEvent(this.b);
			this.bnr.OnMakeDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerMakeDirectoryResultEvent(this.h);
			this.bnr.OnRemoveDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerRemoveDirectoryResultEvent(this.i);
			this.bnr.OnChangeDirectoryResult += new SBSimpleFTPSServer.TSBFTPSServerChangeDirectoryResultEvent(this.j);
			this.bnr.OnRequestFileInfoResult += new SBSimpleFTPSServer.TSBFTPSServerRequestFileInfoResultEvent(this.b);
			this.bnr.OnFileRetrieveResult += new SBSimpleFTPSServer.TSBFTPSServerFileRetrieveResultEvent(this.k);
			this.bnr.OnFileStoreResult += new SBSimpleFTPSServer.TSBFTPSServerFileStoreResultEvent(this.l);
			this.bnr.OnTransferCompletedResult += new SBSimpleFTPSServer.TSBFTPSServerTransferCompletedResultEvent(this.a);
			this.bnr.OnRemoveFileResult += new SBSimpleFTPSServer.TSBFTPSServerRemoveFileResultEvent(this.m);
			this.bnr.OnFileRenameResult += new SBSimpleFTPSServer.TSBFTPSServerFileRenameResultEvent(this.c);
			this.bnr.OnCertificateValidate += new SBFTPSServer.TSBFTPSServerCertificateValidateEvent(this.a);
			this.bns = new SBSessionPool.TElSessionPool();
			this.bnr.SessionPool = this.bns;

			this.an = new sbx200u();
			this.bnt = this.an;

			this.aq = new sbx200ap();
			// Duplicate user names are rejected by aq itself, which keeps name lookups in the
			// users-changed handler unambiguous.
			this.aq.UniqueUsernames = true;
			this.aq.OnChanged += new sbx200ov(this.a);
			this.ar = this.aq;

			// 63 sets all six bits that i keeps.
			this.bny = 63;
			this.bnz = new sbx200af();
			this.boa = new sbx200m2();
			this.bnu = new sbx200mh();
			this.bnv = new sbx200ot();
            this.boc = new sbx200ab();
			this.bnx = new sbx200u();
			this.bnw = null;
			this.bod = false;
			this.boe = 0;
			this.bof = 0;
			sbx200k8.a().j();
		}
		
		/// <summary>
		/// Hands each owned object in turn to sbx200jo.a by reference and stores back what it
		/// returns. The server comes after the certificate list and before the session pool, and
		/// base.cj runs last.
		/// </summary>
		public override void cj()
		{
			object ba = (this.bnu);
			sbx200jo.a(ref ba);
			this.bnu = (sbx200mh)(ba);
			ba = (this.bnv);
			sbx200jo.a(ref ba);
			this.bnv = (sbx200ot)(ba);
			ba = (this.aq);
			sbx200jo.a(ref ba);
			this.aq = (sbx200ap)(ba);
			ba = (this.ap);
			sbx200jo.a(ref ba);
			this.ap = (SBCustomCertStorage.TElMemoryCertStorage)(ba);
			ba = (this.an);
			sbx200jo.a(ref ba);
			this.an = (sbx200u)(ba);
			ba = (this.bnr);
			sbx200jo.a(ref ba);
			this.bnr = (SBSimpleFTPSServer.TElSimpleFTPSServer)(ba);
			ba = (this.bns);
			sbx200jo.a(ref ba);
			this.bns = (SBSessionPool.TElSessionPool)(ba);
			ba = (this.bnz);
			sbx200jo.a(ref ba);
			this.bnz = (sbx200af)(ba);
			ba = (this.boa);
			sbx200jo.a(ref ba);
			this.boa = (sbx200m2)(ba);
			ba = (this.boc);
			sbx200jo.a(ref ba);
			this.boc = (sbx200ab)(ba);
			ba = (this.bnw);
			sbx200jo.a(ref ba);
			this.bnw = (sbx200bn)(ba);
			ba = (this.bnx);
			sbx200jo.a(ref ba);
			this.bnx = (sbx200u)(ba);
			base.cj();
		}
		
		public static void e()
		{
			sbx200by.b(mo.a);
		}

		public static void c()
		{
			sbx200by.a(mo.a);
		}

		/// <summary>
		/// Starts the server. A new certificate storage is built from an, aq is copied into the
		/// server's user list, then f and g apply the settings. Any failure in the hook call or in
		/// Start releases ap and reports Operation failed through sbx200ki.a.
		/// </summary>
		[sbx200jg("Start" )]
		public void av()
		{
			sbx200by bf = this;

			// An already active server is reported as 1048579 through sbx200jo.b.
			if (this.bnr.Active)
			{
				sbx200jo.b(1048579, "The server is already in active state");
			}

			this.ap = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
			sbx200kk.a(this.an, this.ap, true);
			this.bnr.CertStorage = ap;

			this.bnr.Users.Clear();

			for (int ba = 0; ba <= this.aq.Count - 1; ba++)
			{
				this.bnr.Users.AddUniversalUser(this.aq.a(ba).NativeUser);
			}

			// f must run before g, because g's TLS mode may override settings written earlier.
			bf.f();
			bf.g();

			try
			{
				bf.a(0, "FTPServer.BeforeStartServer.FTPServer", this.bnr);
				this.bnr.Start();
			}
			catch (Exception bc)
			{
				object bd = (this.ap);
				sbx200jo.a(ref bd);
				this.ap = (SBCustomCertStorage.TElMemoryCertStorage)(bd);
				sbx200ki.a(bc, "Operation failed");
			}
		}

		/// <summary>
		/// Stops only an active server; ap is handed to sbx200jo.a only when Stop returns normally.
		/// </summary>
		[sbx200jg("Stop" )]
		public void aw()
		{
			if (!this.bnr.Active)
			{
				return;
			}

			try
			{
				this.bnr.Stop();
				object ba = (this.ap);
				sbx200jo.a(ref ba);
				this.ap = (SBCustomCertStorage.TElMemoryCertStorage)(ba);
			}
			catch (Exception bb)
			{
				sbx200ki.a(bb, "Operation failed");
			}
		}

		/// <summary>
		/// Returns the byte entry for session A_0, the same one WriteFile fills before the host
		/// event.
		/// </summary>
		[sbx200jg("GetConnBuffer" )]
		public byte[] b(
			long A_0)
		{
			byte[] ba = this.bnu.a(A_0, "");
			
			return ba;
		}

		/// <summary>
		/// Sets the byte entry ReadFile copies from; set it during the ReadFile host event for that
		/// session.
		/// </summary>
		[sbx200jg("SetConnBuffer" )]
		public void a(
			long A_0,
			byte[] A_1)
		{
			this.bnu.a(A_0, "", A_1);
		}

		/// <summary>
		/// Stores the current ClientFileEntry for connection A_0. Call it during FindNext or
		/// RequestAttributes before returning 0, or the result becomes 103511.
		/// </summary>
		[sbx200jg("SetClientFileEntry" )]
		public void c(
			long A_0)
		{
			this.bnv.a(A_0, this.bob);
		}

		/// <summary>
		/// Captures connection info and certificates for session A_0 when the server is active. bof
		/// == 1 picks which info GetConnectionInfo returns. If that call throws, bnw and bnx keep
		/// their previous contents.
		/// </summary>
		[sbx200jg("PinClient" )]
		public void d(
			long A_0)
		{
			if (!(this.bnr.Active))
			{
				return;
			}

			SBSSLServer.TElSimpleSSLServerConnectionInfo ba = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage bb = new SBCustomCertStorage.TElMemoryCertStorage();
			object bg;
			SBX509.TElX509Certificate bc;
			sbx200w bd;
			byte[] be;
			int bf;

			try
			{
				this.bnr.GetConnectionInfo(A_0, this.bof == 1, ba, bb);

				if (this.bnw != null)
				{
					bg = (this.bnw);
					sbx200jo.a(ref bg);
					this.bnw = (sbx200bn)(bg);
				}

				// Any previous pinned client is released first; the new one records id, address
				// and port plus the full connection info.
				this.bnw = new sbx200bn(A_0, ba.Address, ba.Port);
				this.bnw.a(ba);

				this.bnx.Clear();

				for (bf = 0; bf <= bb.Count - 1; bf++)
				{
					bc = bb[bf];
					// Each certificate is saved to a buffer; a null buffer becomes a zero-length
					// entry in bnx.
					be = bc.SaveToBuffer("", 1);
					
					byte[] bi = be;
					int bj = 0;
					byte[] bk = be;
					int bl;

					if (be != null)
					{
						bl = ((System.Array)bk).Length;
					}
					else
					{
						bl = 0;
					}

					bd = new sbx200w(bi, bj, bl);
					this.bnx.d(bd);
				}
			}
			finally
			{
				bg = (bb);
				sbx200jo.a(ref bg);
				bb = (SBCustomCertStorage.TElMemoryCertStorage)(bg);
				bg = (ba);
				sbx200jo.a(ref bg);
				ba = (SBSSLServer.TElSimpleSSLServerConnectionInfo)(bg);
			}
		}

		/// <summary>
		/// Drops session A_0 when active, passing A_1 through; failures are reported as Disconnect
		/// failed.
		/// </summary>
		[sbx200jg("DropClient" )]
		public void a(
			long A_0,
			bool A_1)
		{
			if (!this.bnr.Active)
			{
				return;
			}

			try
			{
				this.bnr.DropClient(A_0, A_1);
			}
			catch (Exception ba)
			{
				sbx200ki.a(ba, "Disconnect failed");
			}
		}

		/// <summary>
		/// Joins the server's client lines, ending each with CRLF. Example: two clients give two
		/// CRLF-terminated lines, and no clients give an empty string.
		/// </summary>
		[sbx200jg("ListClients" )]
		public string ax()
		{
			SBStringList.TElStringList ba;
			string bc;
			int bb;

			bc = "";
			
			ba = new SBStringList.TElStringList();
			try
			{
				this.bnr.ListClients(ba);
				for (bb = 0; bb <= ba.Count - 1; bb++)
				{
					bc = bc + ba[bb] + "\r\n";
				}
			}
			finally
			{
				object be = (ba);
				sbx200jo.a(ref be);
				ba = (SBStringList.TElStringList)(be);
			}

			return bc;
		}

        public bool Active
        {
            get
            {
                sbx200by ba = this;
                return ba.h();
            }
        }

        /// <summary>
        /// The public properties from here down forward to the accessor methods above, so setting
        /// one here behaves exactly like calling its setter method.
        /// </summary>
        public sbx200u ServerCertificates
        {
            get
            {
                sbx200by ba = this;
                return ba.j();
            }
            set
            {
                sbx200by ba = this;
                ba.a(value);
            }
        }

        public string Host
        {
            get
            {
                sbx200by ba = this;
                return ba.k();
            }
            set
            {
                sbx200by ba = this;
                ba.a(value);
            }
        }

        public string PassiveModeHost
        {
            get
            {
                sbx200by ba = this;
                return ba.m();
            }
            set
            {
                sbx200by ba = this;
                ba.b(value);
            }
        }

        public string DataHost
        {
            get
            {
                sbx200by ba = this;
                return ba.n();
            }
            set
            {
                sbx200by ba = this;
                ba.c(value);
            }
        }

        public int Port
        {
            get
            {
                sbx200by ba = this;
                return ba.o();
            }
            set
            {
                sbx200by ba = this;
                ba.c(value);
            }
        }

        public int DataPortRangeFrom
        {
            get
            {
                sbx200by ba = this;
                return ba.p();
            }
            set
            {
                sbx200by ba = this;
                ba.d(value);
            }
        }

        public int DataPortRangeTo
        {
            get
            {
                sbx200by ba = this;
                return ba.r();
            }
            set
            {
                sbx200by ba = this;
                ba.e(value);
            }
        }

        public int SessionTimeout
        {
            get
            {
                sbx200by ba = this;
                return ba.s();
            }
            set
            {
                sbx200by ba = this;
                ba.f(value);
            }
        }

        public int HandshakeTimeout
        {
            get
            {
                sbx200by ba = this;
                return ba.t();
            }
            set
            {
                sbx200by ba = this;
                ba.g(value);
            }
        }

        public string RootDirectory
        {
            get
            {
                sbx200by ba = this;
                return ba.u();
            }
            set
            {
                sbx200by ba = this;
                ba.d(value);
            }
        }

        public bool ReadOnly
        {
            get
            {
                sbx200by ba = this;
                return ba.v();
            }
            set
            {
                sbx200by ba = this;
                ba.a(value);
            }
        }

        public bool AllowAnonymous
        {
            get
            {
                sbx200by ba = this;
                return ba.w();
            }
            set
            {
                sbx200by ba = this;
                ba.b(value);
            }
        }

        public bool ImplicitSSL
        {
            get
            {
                sbx200by ba = this;
                return ba.x();
            }
            set
            {
                sbx200by ba = this;
                ba.c(value);
            }
        }

        public bool UseUTF8
        {
            get
            {
                sbx200by ba = this;
                return ba.y();
            }
            set
            {
                sbx200by ba = this;
                ba.d(value);
            }
        }

        public sbx200ap Users
        {
            get
            {
                sbx200by ba = this;
                return ba.z();
            }
            set
            {
                sbx200by ba = this;
                ba.a(value);
            }
        }

        public sbx200af SocketSettings
        {
            get
            {
                sbx200by ba = this;
                return ba.aa();
            }
        }

        public sbx200ag TLSSettings
        {
            get
            {
                sbx200by ba = this;
                return ba.ab();
            }
        }

        public sbx200ab ExternalCrypto
        {
            get
            {
                sbx200by ba = this;
                return ba.ah();
            }
        }

        public sbx200bn PinnedClient
        {
            get
            {
                sbx200by ba = this;
                return ba.ai();
            }
        }

        public sbx200u PinnedClientChain
        {
            get
            {
                sbx200by ba = this;
                return ba.aj();
            }
        }

        public sbx200bw ClientFileEntry
        {
            get
            {
                sbx200by ba = this;
                return ba.ac();
            }
            set
            {
                sbx200by ba = this;
                ba.a(value);
            }
        }

        /// <summary>
        /// Each event stores its handlers in one field from bmh through bnq using Delegate.Combine
        /// and Delegate.Remove; removing a handler that was never added leaves the field unchanged.
        /// </summary>
        [sbx200jj ("Accept" )]
        public event sbx200nt OnAccept
		{
			add
			{
				this.bmh = (sbx200nt)(System.Delegate.Combine(this.bmh, value));
			}
			remove
			{
				this.bmh = (sbx200nt)(System.Delegate.Remove(this.bmh, value));
			}
		}

		[sbx200jj ("Connect" )]
        public event sbx200nu OnConnect
		{
			add
			{
				this.bmi = (sbx200nu)(System.Delegate.Combine(this.bmi, value));
			}
			remove
			{
				this.bmi = (sbx200nu)(System.Delegate.Remove(this.bmi, value));
			}
		}

		[sbx200jj ("AuthAttempt" )]
        public event sbx200nv OnAuthAttempt
		{
			add
			{
				this.bmj = (sbx200nv)(System.Delegate.Combine(this.bmj, value));
			}
			remove
			{
				this.bmj = (sbx200nv)(System.Delegate.Remove(this.bmj, value));
			}
		}

		[sbx200jj ("CommandReceived" )]
        public event sbx200nw OnCommandReceived
		{
			add
			{
				this.bmk = (sbx200nw)(System.Delegate.Combine(this.bmk, value));
			}
			remove
			{
				this.bmk = (sbx200nw)(System.Delegate.Remove(this.bmk, value));
			}
		}

		[sbx200jj ("CommandProcessed" )]
        public event sbx200nx OnCommandProcessed
		{
			add
			{
				this.bml = (sbx200nx)(System.Delegate.Combine(this.bml, value));
			}
			remove
			{
				this.bml = (sbx200nx)(System.Delegate.Remove(this.bml, value));
			}
		}

		[sbx200jj ("BeforeSendReply" )]
        public event sbx200ny OnBeforeSendReply
		{
			add
			{
				this.bmm = (sbx200ny)(System.Delegate.Combine(this.bmm, value));
			}
			remove
			{
				this.bmm = (sbx200ny)(System.Delegate.Remove(this.bmm, value));
			}
		}

		[sbx200jj ("Disconnect" )]
        public event sbx200nz OnDisconnect
		{
			add
			{
				this.bmn = (sbx200nz)(System.Delegate.Combine(this.bmn, value));
			}
			remove
			{
				this.bmn = (sbx200nz)(System.Delegate.Remove(this.bmn, value));
			}
		}

		[sbx200jj ("BeforeCreateDirectory" )]
        public event sbx200n0 OnBeforeCreateDirectory
		{
			add
			{
				this.bmo = (sbx200n0)(System.Delegate.Combine(this.bmo, value));
			}
			remove
			{
				this.bmo = (sbx200n0)(System.Delegate.Remove(this.bmo, value));
			}
		}

		[sbx200jj ("BeforeChangeDirectory" )]
        public event sbx200n1 OnBeforeChangeDirectory
		{
			add
			{
				this.bmp = (sbx200n1)(System.Delegate.Combine(this.bmp, value));
			}
			remove
			{
				this.bmp = (sbx200n1)(System.Delegate.Remove(this.bmp, value));
			}
		}

		[sbx200jj ("BeforeUploadFile" )]
        public event sbx200n2 OnBeforeUploadFile
		{
			add
			{
				this.bmq = (sbx200n2)(System.Delegate.Combine(this.bmq, value));
			}
			remove
			{
				this.bmq = (sbx200n2)(System.Delegate.Remove(this.bmq, value));
			}
		}

		[sbx200jj ("BeforeDownloadFile" )]
        public event sbx200n3 OnBeforeDownloadFile
		{
			add
			{
				this.bmr = (sbx200n3)(System.Delegate.Combine(this.bmr, value));
			}
			remove
			{
				this.bmr = (sbx200n3)(System.Delegate.Remove(this.bmr, value));
			}
		}

		[sbx200jj ("BeforeRemoveDirectory" )]
        public event sbx200n4 OnBeforeRemoveDirectory
		{
			add
			{
				this.bms = (sbx200n4)(System.Delegate.Combine(this.bms, value));
			}
			remove
			{
				this.bms = (sbx200n4)(System.Delegate.Remove(this.bms, value));
			}
		}

		[sbx200jj ("BeforeRemoveFile" )]
        public event sbx200n5 OnBeforeRemoveFile
		{
			add
			{
				this.bmt = (sbx200n5)(System.Delegate.Combine(this.bmt, value));
			}
			remove
			{
				this.bmt = (sbx200n5)(System.Delegate.Remove(this.bmt, value));
			}
		}

		[sbx200jj ("BeforeRenameFile" )]
        public event sbx200n6 OnBeforeRenameFile
		{
			add
			{
				this.bmu = (sbx200n6)(System.Delegate.Combine(this.bmu, value));
			}
			remove
			{
				this.bmu = (sbx200n6)(System.Delegate.Remove(this.bmu, value));
			}
		}

		[sbx200jj ("BeforeFind" )]
        public event sbx200n7 OnBeforeFind
		{
			add
			{
				this.bmv = (sbx200n7)(System.Delegate.Combine(this.bmv, value));
			}
			remove
			{
				this.bmv = (sbx200n7)(System.Delegate.Remove(this.bmv, value));
			}
		}

		[sbx200jj ("BeforeRequestAttributes" )]
        public event sbx200n8 OnBeforeRequestAttributes
		{
			add
			{
				this.bmw = (sbx200n8)(System.Delegate.Combine(this.bmw, value));
			}
			remove
			{
				this.bmw = (sbx200n8)(System.Delegate.Remove(this.bmw, value));
			}
		}

		[sbx200jj ("CreateDirectory" )]
        public event sbx200n9 OnCreateDirectory
		{
			add
			{
				this.bmx = (sbx200n9)(System.Delegate.Combine(this.bmx, value));
			}
			remove
			{
				this.bmx = (sbx200n9)(System.Delegate.Remove(this.bmx, value));
			}
		}

		[sbx200jj ("ChangeDirectory" )]
        public event sbx200oa OnChangeDirectory
		{
			add
			{
				this.bmy = (sbx200oa)(System.Delegate.Combine(this.bmy, value));
			}
			remove
			{
				this.bmy = (sbx200oa)(System.Delegate.Remove(this.bmy, value));
			}
		}

		[sbx200jj ("UploadFile" )]
        public event sbx200ob OnUploadFile
		{
			add
			{
				this.bmz = (sbx200ob)(System.Delegate.Combine(this.bmz, value));
			}
			remove
			{
				this.bmz = (sbx200ob)(System.Delegate.Remove(this.bmz, value));
			}
		}

		[sbx200jj ("DownloadFile" )]
        public event sbx200oc OnDownloadFile
		{
			add
			{
				this.bna = (sbx200oc)(System.Delegate.Combine(this.bna, value));
			}
			remove
			{
				this.bna = (sbx200oc)(System.Delegate.Remove(this.bna, value));
			}
		}

		[sbx200jj ("WriteFile" )]
        public event sbx200od OnWriteFile
		{
			add
			{
				this.bnb = (sbx200od)(System.Delegate.Combine(this.bnb, value));
			}
			remove
			{
				this.bnb = (sbx200od)(System.Delegate.Remove(this.bnb, value));
			}
		}

		[sbx200jj ("ReadFile" )]
        public event sbx200oe OnReadFile
		{
			add
			{
				this.bnc = (sbx200oe)(System.Delegate.Combine(this.bnc, value));
			}
			remove
			{
				this.bnc = (sbx200oe)(System.Delegate.Remove(this.bnc, value));
			}
		}

		[sbx200jj ("TransferCompleted" )]
        public event sbx200of OnTransferCompleted
		{
			add
			{
				this.bnd = (sbx200of)(System.Delegate.Combine(this.bnd, value));
			}
			remove
			{
				this.bnd = (sbx200of)(System.Delegate.Remove(this.bnd, value));
			}
		}

		[sbx200jj ("RemoveDirectory" )]
        public event sbx200og OnRemoveDirectory
		{
			add
			{
				this.bne = (sbx200og)(System.Delegate.Combine(this.bne, value));
			}
			remove
			{
				this.bne = (sbx200og)(System.Delegate.Remove(this.bne, value));
			}
		}

		[sbx200jj ("RemoveFile" )]
        public event sbx200oh OnRemoveFile
		{
			add
			{
				this.bnf = (sbx200oh)(System.Delegate.Combine(this.bnf, value));
			}
			remove
			{
				this.bnf = (sbx200oh)(System.Delegate.Remove(this.bnf, value));
			}
		}

		[sbx200jj ("RenameFile" )]
        public event sbx200oi OnRenameFile
		{
			add
			{
				this.bng = (sbx200oi)(System.Delegate.Combine(this.bng, value));
			}
			remove
			{
				this.bng = (sbx200oi)(System.Delegate.Remove(this.bng, value));
			}
		}

		[sbx200jj ("FindInit" )]
        public event sbx200oj OnFindInit
		{
			add
			{
				this.bnh = (sbx200oj)(System.Delegate.Combine(this.bnh, value));
			}
			remove
			{
				this.bnh = (sbx200oj)(System.Delegate.Remove(this.bnh, value));
			}
		}

		[sbx200jj ("FindNext" )]
        public event sbx200ok OnFindNext
		{
			add
			{
				this.bni = (sbx200ok)(System.Delegate.Combine(this.bni, value));
			}
			remove
			{
				this.bni = (sbx200ok)(System.Delegate.Remove(this.bni, value));
			}
		}

		[sbx200jj ("FindClose" )]
        public event sbx200ol OnFindClose
		{
			add
			{
				this.bnj = (sbx200ol)(System.Delegate.Combine(this.bnj, value));
			}
			remove
			{
				this.bnj = (sbx200ol)(System.Delegate.Remove(this.bnj, value));
			}
		}

		[sbx200jj ("RequestAttributes" )]
        public event sbx200om OnRequestAttributes
		{
			add
			{
				this.bnk = (sbx200om)(System.Delegate.Combine(this.bnk, value));
			}
			remove
			{
				this.bnk = (sbx200om)(System.Delegate.Remove(this.bnk, value));
			}
		}

		[sbx200jj ("AfterCreateDirectory" )]
        public event sbx200on OnAfterCreateDirectory
		{
			add
			{
				this.bnl = (sbx200on)(System.Delegate.Combine(this.bnl, value));
			}
			remove
			{
				this.bnl = (sbx200on)(System.Delegate.Remove(this.bnl, value));
			}
		}

		[sbx200jj ("AfterChangeDirectory" )]
        public event sbx200oo OnAfterChangeDirectory
		{
			add
			{
				this.bnm = (sbx200oo)(System.Delegate.Combine(this.bnm, value));
			}
			remove
			{
				this.bnm = (sbx200oo)(System.Delegate.Remove(this.bnm, value));
			}
		}

		[sbx200jj ("AfterRemoveDirectory" )]
        public event sbx200op OnAfterRemoveDirectory
		{
			add
			{
				this.bnn = (sbx200op)(System.Delegate.Combine(this.bnn, value));
			}
			remove
			{
				this.bnn = (sbx200op)(System.Delegate.Remove(this.bnn, value));
			}
		}

		[sbx200jj ("AfterRemoveFile" )]
        public event sbx200oq OnAfterRemoveFile
		{
			add
			{
				this.bno = (sbx200oq)(System.Delegate.Combine(this.bno, value));
			}
			remove
			{
				this.bno = (sbx200oq)(System.Delegate.Remove(this.bno, value));
			}
		}

		[sbx200jj ("AfterRenameFile" )]
        public event sbx200or OnAfterRenameFile
		{
			add
			{
				this.bnp = (sbx200or)(System.Delegate.Combine(this.bnp, value));
			}
			remove
			{
				this.bnp = (sbx200or)(System.Delegate.Remove(this.bnp, value));
			}
		}

		[sbx200jj ("AfterRequestAttributes" )]
        public event sbx200os OnAfterRequestAttributes
		{
			add
			{
				this.bnq = (sbx200os)(System.Delegate.Combine(this.bnq, value));
			}
			remove
			{
				this.bnq = (sbx200os)(System.Delegate.Remove(this.bnq, value));
			}
		}

		/// <summary>
		/// Returns the shared mo instance for every object of this class.
		/// </summary>
		public override sbx200t.lj cd()
		{
			return mo.a;
		}

		public static new void b(sbx200t.lj A_0)
		{
			sbx200kg.b(A_0);
		}

		public static new void a(sbx200t.lj A_0)
		{
			sbx200kg.a(A_0);
		}

        
        /// <summary>
        /// Factory for this class. The single instance a is created in the static constructor, and
        /// cf builds new objects from the same two arguments the constructor takes.
        /// </summary>
        new public class mo : sbx200kg.li
        {
            static mo()
            {
                mo.a = new sbx200by.mo();
            }

            protected mo()
            {
            }
            
			public static readonly sbx200by.mo a;
            
			public override System.Type ce()
			{
				return typeof(sbx200by);
			}
            
			public override object cf(object A_0, object A_1)
			{
				return new sbx200by(A_0, A_1);
			}
            
			public override void cg()
			{
				// Routes to the static b, which passes this instance on to sbx200kg.b.
				sbx200by.b(this);
			}
            
			public override void ch()
			{
				sbx200by.a(this);
			}
        }
    }
}
