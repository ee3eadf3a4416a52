/*
 * Represents an OpenPGP transferable public key: a primary key with its own signatures, plus lists
 * of user IDs, user attributes and subkeys, each carrying signatures and trust data. Load drives a
 * stream processor through a chain of packet handlers (OnKeyPacket, then the signature, user and
 * subkey handlers). Each handler swaps itself in as the packet sequence moves along, and
 * OnPacketFinish attaches each completed packet to the item named by the FLast* cursor fields.
 * Save writes the tree back in the same order, and keyring-based helpers load, save, armor and
 * copy whole keys. When a secret key is attached, subkey lookups read from it, and local subkey
 * removal is refused. FReadOnly marks a complete key: parsing or X.509 import sets it, and saving
 * requires it.
 */
using System;
using System.IO;
using SBTypes;
using SBUtils;
using SBPGPEntities;
using SBX509;
using SBPGPUtils;
using SBPGPExceptions;
using SBX509Ext;
using SBLists;
using SBStringList;
            
namespace SBPGPKeys
{
	[PopulateAsyncMethods(true)]
	public class TElPGPPublicKey : TElPGPCustomPublicKey
	{
		/// <summary>
		/// These three lists own their entries: the Add methods store fresh copies, and the Clear
		/// and Remove methods free entries before dropping them.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FUserAttrs;
		protected internal SBLists.TSBDisposableObjectList FUsers;
		protected internal SBLists.TSBDisposableObjectList FSubkeys;
		/// <summary>
		/// Parsing cursor for the signature currently being read; OnPacketFinish hands it to its
		/// owner, then frees it and resets it to null.
		/// </summary>
		internal TElPGPSignature FLastSignature;

		/// <summary>
		/// Most recently finished user ID or attribute; while it is non-null, signatures read are
		/// attached to it. It is cleared when the primary key packet or a subkey finishes.
		/// </summary>
		internal TElPGPCustomUser FLastUser;

		/// <summary>
		/// Most recently finished subkey; it receives signatures only while FLastUser is null.
		/// </summary>
		internal TElPGPPublicSubkey FLastSubkey;

		/// <summary>
		/// Holder of the trust entity that the next trust packet (tag 12) is read into. It is null
		/// after a trust packet finishes, so two trust packets in a row raise a sequence error.
		/// </summary>
		internal TElPGPTrust FLastTrust;

		/// <summary>
		/// True only after a version 4 primary key packet has finished; until then, subkey packets
		/// (tag 14) are given no entity.
		/// </summary>
		internal bool FExpectingSubkey;

		/// <summary>
		/// Stream processor used by Load; its FOnPacket callback is replaced by each handler as
		/// parsing moves from key to users to subkeys.
		/// </summary>
		protected internal TElPGPStreamProcessor FProcessor;

		protected internal bool FKeyIDCalculated;

		/// <summary>
		/// Read callback passed to the processor; Load parses nothing unless it is set.
		/// </summary>
		protected internal TSBPGPReadEvent FOnRead;

		/// <summary>
		/// Write callback assigned to each packet before it is saved; Save writes nothing unless it
		/// is set.
		/// </summary>
		protected internal TSBPGPWriteEvent FOnWrite;

		/// <summary>
		/// Handler that takes over when a packet can't belong to this key; if it is null, parsing
		/// stops there.
		/// </summary>
		protected internal TSBPGPPacketEvent FOnLastPacket;

		/// <summary>
		/// The mask 4 makes Save emit a trust packet after the key and after each signature, user,
		/// attribute and subkey.
		/// </summary>
		protected internal byte FWriteFlags;

		/// <summary>
		/// Only consulted by SaveToStream for armored keys older than version 4.
		/// </summary>
		protected internal bool FWriteOldPrefix;

		protected internal string FArmorBoundary;

		protected internal TElStringList FArmorHeaders;

		/// <summary>
		/// The base class clears its own lists first, then user IDs, attributes and subkeys are
		/// freed; Load and Assign call this before refilling.
		/// </summary>
		protected internal override void ClearLists()
		{
			TElPGPPublicKey Self = this;
			base.ClearLists();
			Self.ClearUserIDs();
			Self.ClearUserAttrs();
			Self.ClearSubkeys();
		}

		protected internal bool IsValidUserID(TElPGPUserID User)
		{
			bool Result = true;
			return Result;
		}

		protected internal bool IsValidUserAttr(TElPGPUserAttr User)
		{
			bool Result = true;
			return Result;
		}

		protected internal bool IsValidSubkey(TElPGPPublicSubkey Subkey)
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// Returns the Index-th subkey (counting from 0) whose fingerprint matches FP, or null.
		/// Example: with matches at positions 0 and 3 and Index 1, the first match decrements Index
		/// to 0, so position 3 is returned.
		/// </summary>
		protected internal TElPGPPublicSubkey GetSubkeyByFP(byte[] FP, int Index = 0)
		{
			TElPGPPublicKey Self = this;
			int I;
			TElPGPPublicSubkey Result = null;
			int stop = Self.SubkeyCount - 1;
			I = 0;
			// The bound count-1, incremented after the emptiness check, turns this do-while into a
			// loop over 0..count-1 that runs zero times when there are no subkeys; the same
			// pattern recurs throughout.
			if (I <= stop)
			{
				stop++;
				do
				{
					if (SBPGPUtils.__Global.CompareKeyFP(Self[I].KeyFP(), FP))
					{
						if (Index > 0)
						{
							Index--;
						}
						else
						{
							Result = Self[I];
							break;
						}
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		/// <summary>
		/// Same Nth-match search as GetSubkeyByFP, but removes the matching subkey; returns false
		/// if there is no such match or if removal is refused.
		/// </summary>
		protected internal bool RemoveSubkey(byte[] FP, int Index = 0)
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result = false;
			int stop = Self.SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (SBPGPUtils.__Global.CompareKeyFP(Self[I].KeyFP(), FP))
					{
						if (Index > 0)
						{
							Index--;
						}
						else
						{
							Result = Self.RemoveSubkey(I);
							break;
						}
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		/// <summary>
		/// Frees the subkey and drops it from the list. Returns false when a secret key is
		/// attached, because subkey lookups then read from it; also returns false for an
		/// out-of-range index.
		/// </summary>
		public bool RemoveSubkey(int Index)
		{
			TElPGPPublicKey Self = this;
			bool Result;
			if (FSecretKey != null)
			{
				Result = false;
				return Result;
			}

			Result = Index >= 0 && Index < FSubkeys.Count;
			if (Result)
			{
				Self[Index].Free();
				FSubkeys.RemoveAt(Index);
			}

			return Result;
		}

		/// <summary>
		/// Looks the object up in the local list and removes it through the index overload, which
		/// rejects any index outside the list.
		/// </summary>
		public bool RemoveSubkey(TElPGPPublicSubkey Subkey)
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result;
			if (FSecretKey != null)
			{
				Result = false;
				return Result;
			}

			I = FSubkeys.IndexOf(Subkey);
			Result = Self.RemoveSubkey(I);
			return Result;
		}

		/// <summary>
		/// Called by the processor after a packet's entity has been filled. It files the finished
		/// object under its owner and updates the cursors so the next packet lands in the right
		/// place. Continue is always set.
		/// </summary>
		protected internal void OnPacketFinish(object Sender, TElPGPEntity Packet, ref bool Continue)
		{
			TElPGPPublicKey Self = this;
			Continue = true;
			int I;
			object Obj;
			switch (Packet.PacketType)
			{
				// Trust packet done: clearing the cursor leaves a second consecutive trust packet
				// with no target, so the signature handlers throw for it.
				case 12:
				{
					FLastTrust = null;
					break;
				}

				// A signature belongs to the nearest preceding user, else to the nearest subkey,
				// else to the primary key. Its trust holder becomes the target for a following
				// trust packet.
				case 2:
				{
					FLastSignature.FReadOnly = true;
					if (FLastUser != null)
					{
						// AddSignature returns the index of the stored signature; FLastTrust is
						// taken from that stored entry at index I, not from the temporary.
						I = FLastUser.AddSignature(FLastSignature);
						FLastTrust = FLastUser[I].FTrust;
						if (FKey.Version == 4)
						{
							Self.RefreshKeyExpirationTime(FLastSignature);
						}
					}
					else
					{
						if (FLastSubkey != null)
						{
							I = FLastSubkey.AddSignature(FLastSignature);
							FLastTrust = FLastSubkey[I].FTrust;
							if (FLastSubkey.FKey.Version == 4)
							{
								FLastSubkey.RefreshKeyExpirationTime(FLastSignature);
							}
						}
						else
						{
							I = Self.AddSignature(FLastSignature);
							FLastTrust = Self.GetSignatures(I).FTrust;
						}
					}

					// With the trust target already read from the owner's entry, the temporary
					// signature is freed and the cursor is reset to null.
					Obj = FLastSignature;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FLastSignature = (TElPGPSignature)(Obj);
					break;
				}

				// User ID (13) or user attribute (17) done. AddUserID/AddUserAttr either store a
				// copy or merge into an equal existing entry, so the parsed temporary is freed and
				// the cursor is re-pointed to the stored entry, which later signatures attach to.
				case 13:
				case 17:
				{
					FLastUser.FReadOnly = true;
					if (FLastUser is TElPGPUserID)
					{
						I = Self.AddUserID((FLastUser as TElPGPUserID));
						Obj = FLastUser;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FLastUser = (TElPGPCustomUser)(Obj);
						FLastUser = Self.get_UserIDs(I);
					}
					else
					{
						(FLastUser as TElPGPUserAttr).SynchronizeImages();
						I = Self.AddUserAttr((FLastUser as TElPGPUserAttr));
						Obj = FLastUser;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FLastUser = (TElPGPCustomUser)(Obj);
						FLastUser = Self.get_UserAttrs(I);
					}

					FLastTrust = FLastUser.FTrust;
					// Cleared so no stale signature remains; the next tag-2 packet creates a new
					// one.
					FLastSignature = null;
					break;
				}

				// Subkey done: its key material is captured and it becomes read-only before being
				// copied into the list. FLastUser is cleared so that following signatures attach
				// to this subkey.
				case 14:
				{
					FLastSubkey.FKeyMaterial = FLastSubkey.ExportKeyMaterial();
					FLastSubkey.FReadOnly = true;
					I = Self.AddSubkey(FLastSubkey);
					Obj = FLastSubkey;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FLastSubkey = (TElPGPPublicSubkey)(Obj);
					FLastSubkey = Self[I];
					FLastTrust = FLastSubkey.FTrust;
					FLastSignature = null;
					FLastUser = null;
					break;
				}

				// Primary key done: key material is captured, and the key is marked read-only,
				// which Save requires. All cursors are reset so following signatures and trust go
				// to the primary key. Only version 4 keys then accept subkey packets.
				case 6:
				{
					FKeyMaterial = Self.ExportKeyMaterial();
					FReadOnly = true;
					FLastTrust = FTrust;
					FLastSignature = null;
					FLastSubkey = null;
					FLastUser = null;
					if (FKey.Version == 4)
					{
						FExpectingSubkey = true;
					}

					break;
				}
			}
		}

		/// <summary>
		/// First handler that Load installs: it accepts only a public key packet (6), reads it into
		/// FKey and installs the signature handler and finish callback. Any other first packet
		/// raises a sequence error.
		/// </summary>
		protected internal void OnKeyPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			// Tags 60–63, the private or experimental range in OpenPGP, get no entity here, as in
			// every handler below.
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			// Before the primary key, FExpectingSubkey is false, so a subkey packet gets a null
			// entity instead of an error.
			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 6)
			{
				Entity = FKey;
				(Sender as TElPGPStreamProcessor).FOnPacket = OnKeySignaturePacket;
				(Sender as TElPGPStreamProcessor).FOnPacketProcessed = OnPacketFinish;
			}
			else
			{
				throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
			}
		}

		/// <summary>
		/// Handles packets right after the primary key. Trust (12) is read into FLastTrust, and
		/// signatures (2) into a fresh TElPGPSignature for OnPacketFinish to file. Any other tag
		/// switches to OnUserPacket and re-dispatches the same packet there.
		/// </summary>
		protected internal void OnKeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			TElPGPPublicKey Self = this;
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 12)
			{
				if (FLastTrust == null)
				{
					throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
				}

				Entity = FLastTrust.FTrust;
				Stop = false;
			}
			else
			{
				if (PacketType == 2)
				{
					FLastSignature = new TElPGPSignature();
					Entity = FLastSignature.FSignature;
				}
				else
				{
					(Sender as TElPGPStreamProcessor).FOnPacket = OnUserPacket;
					// Re-dispatching sends the current packet, not just later ones, through the
					// user handler.
					Self.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
				}
			}
		}

		/// <summary>
		/// Starts a user ID, or on version 4 keys a user attribute, and moves to
		/// OnUserSignaturePacket; a version 4 subkey packet moves to OnSubkeyPacket. Any other tag
		/// ends this key: control passes to FOnLastPacket, or parsing stops.
		/// </summary>
		protected internal void OnUserPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			TElPGPPublicKey Self = this;
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 13)
			{
				FLastUser = new TElPGPUserID();
				Entity = (FLastUser as TElPGPUserID).FPacket;
				(Sender as TElPGPStreamProcessor).FOnPacket = OnUserSignaturePacket;
			}
			else
			{
				// On keys other than version 4, tags 17 and 14 fall through to the end-of-key
				// branch.
				if ((FKey.Version == 4) && (PacketType == 17))
				{
					FLastUser = new TElPGPUserAttr();
					Entity = (FLastUser as TElPGPUserAttr).FPacket;
					(Sender as TElPGPStreamProcessor).FOnPacket = OnUserSignaturePacket;
				}
				else
				{
					if ((FKey.Version == 4) && (PacketType == 14))
					{
						(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeyPacket;
						Self.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
					}
					else
					{
						// FOnLastPacket becomes the processor's handler and also receives the
						// current packet.
						if (FOnLastPacket != null)
						{
							(Sender as TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
							FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
						}
						else
						{
							Entity = null;
							Stop = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as OnKeySignaturePacket, but returns to OnUserPacket for any tag other than
		/// signature or trust, so several users can follow, each with its own signatures.
		/// </summary>
		protected internal void OnUserSignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			TElPGPPublicKey Self = this;
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 12)
			{
				if (FLastTrust == null)
				{
					throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
				}

				Entity = FLastTrust.FTrust;
				Stop = false;
			}
			else
			{
				if (PacketType == 2)
				{
					FLastSignature = new TElPGPSignature();
					Entity = FLastSignature.FSignature;
				}
				else
				{
					(Sender as TElPGPStreamProcessor).FOnPacket = OnUserPacket;
					Self.OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
				}
			}
		}

		/// <summary>
		/// Accepts further subkeys. Once subkeys have started, only subkeys with their signatures
		/// and trust may follow; any other tag ends the key as in OnUserPacket.
		/// </summary>
		protected internal void OnSubkeyPacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 14)
			{
				FLastSubkey = new TElPGPPublicSubkey();
				Entity = FLastSubkey.FKey;
				(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeySignaturePacket;
			}
			else
			{
				if (FOnLastPacket != null)
				{
					(Sender as TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
					FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
				}
				else
				{
					Entity = null;
					Stop = true;
				}
			}
		}

		/// <summary>
		/// Collects trust and signature packets for the current subkey; any other tag goes back to
		/// OnSubkeyPacket with the same packet.
		/// </summary>
		protected internal void OnSubkeySignaturePacket(object Sender, byte PacketType, ref TElPGPEntity Entity, ref bool Stop)
		{
			TElPGPPublicKey Self = this;
			if ((PacketType >= 60) && (PacketType < 64))
			{
				Entity = null;
				return;
			}

			if ((PacketType == 14) && (!FExpectingSubkey))
			{
				Entity = null;
				return;
			}

			if (PacketType == 12)
			{
				if (FLastTrust == null)
				{
					throw new EElPGPInvalidPGPPublicKeyPacketSequence("Invalid public key packet sequence");
				}

				Entity = FLastTrust.FTrust;
				Stop = false;
			}
			else
			{
				if (PacketType == 2)
				{
					FLastSignature = new TElPGPSignature();
					Entity = FLastSignature.FSignature;
				}
				else
				{
					(Sender as TElPGPStreamProcessor).FOnPacket = OnSubkeyPacket;
					Self.OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
				}
			}
		}

		/// <summary>
		/// Merges Source into this key: each user ID, attribute and subkey either updates an equal
		/// existing entry or is appended as a copy. Unlike Assign, it clears nothing and adds no
		/// direct signatures itself. A Source of another type throws before base.Update runs.
		/// </summary>
		protected internal override void Update(TElPGPCustomPublicKey Source)
		{
			TElPGPPublicKey Self = this;
			if (!(Source is TElPGPPublicKey))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}

			base.Update(Source);
			int I;
			int stop = (Source as TElPGPPublicKey).UserIDCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddUserID((Source as TElPGPPublicKey).get_UserIDs(I));
					I++;
				}
				while (I != stop);
			}

			stop = (Source as TElPGPPublicKey).UserAttrCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddUserAttr((Source as TElPGPPublicKey).get_UserAttrs(I));
					I++;
				}
				while (I != stop);
			}

			stop = (Source as TElPGPPublicKey).SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddSubkey((Source as TElPGPPublicKey)[I]);
					I++;
				}
				while (I != stop);
			}
		}

		/// <summary>
		/// Re-reads the whole key from FOnRead under the lock. Lists are cleared and FReadOnly is
		/// reset first, so if the stream yields no complete primary key packet, FReadOnly stays
		/// false and Save rejects the key. Without FOnRead, the key is simply emptied of users,
		/// attributes and subkeys.
		/// </summary>
		protected internal virtual void Load()
		{
			TElPGPPublicKey Self = this;
			Self.AcquireLock();
			try
			{
				ClearLists();
				FReadOnly = false;
				if (FOnRead != null)
				{
					try
					{
						// Reset so that subkey packets are refused until a version 4 primary key
						// has finished.
						FExpectingSubkey = false;
						FProcessor.FOnRead = FOnRead;
						FProcessor.FOnPacket = OnKeyPacket;
						FProcessor.Process(null, null);
					}
					finally
					{
						// The signature, user and subkey cursors are dropped even if processing
						// throws.
						FLastSignature = null;
						FLastUser = null;
						FLastSubkey = null;
					}
				}
			}
			finally
			{
				Self.ReleaseLock();
			}
		}

		/// <summary>
		/// Writes the key under the lock in packet order: primary key, its trust, direct
		/// signatures, then each user ID with its trust and signatures. Version 4 keys add user
		/// attributes and subkeys in the same way. Every packet is written through FOnWrite.
		/// </summary>
		protected internal virtual void Save()
		{
			TElPGPPublicKey Self = this;
			// FReadOnly is set only after a primary key was parsed or imported, so an incomplete
			// key throws before anything is written.
			if (!FReadOnly)
			{
				throw new EElPGPKeyException("Key data not set");
			}

			Self.AcquireLock();
			try
			{
				if (FOnWrite != null)
				{
					FKey.FOnWrite = FOnWrite;
					FKey.Save(null, null);
					int J;
					int I;
					TElPGPTrust T;
					bool TrustIncluded;
					if ((FWriteFlags & 4) != 0)
					{
						TrustIncluded = true;
					}
					else
					{
						TrustIncluded = false;
					}

					T = FTrust;
					if (TrustIncluded)
					{
						T.FTrust.FOnWrite = FOnWrite;
						T.FTrust.Save(null, null);
					}

					int stop = Self.SignatureCount - 1;
					I = 0;
					if (I <= stop)
					{
						stop++;
						do
						{
							// Null entries are skipped.
							if (Self.GetSignatures(I) != null)
							{
								Self.GetSignatures(I).FSignature.FOnWrite = FOnWrite;
								Self.GetSignatures(I).FSignature.Save(null, null);
								T = Self.GetSignatures(I).FTrust;
								if (TrustIncluded)
								{
									T.FTrust.FOnWrite = FOnWrite;
									T.FTrust.Save(null, null);
								}
							}

							I++;
						}
						while (I != stop);
					}

					stop = Self.UserIDCount - 1;
					I = 0;
					int stop1;
					if (I <= stop)
					{
						stop++;
						do
						{
							if (Self.get_UserIDs(I) != null)
							{
								Self.get_UserIDs(I).FPacket.FOnWrite = FOnWrite;
								Self.get_UserIDs(I).FPacket.Save(null, null);
								T = Self.get_UserIDs(I).FTrust;
								if (TrustIncluded)
								{
									T.FTrust.FOnWrite = FOnWrite;
									T.FTrust.Save(null, null);
								}

								stop1 = Self.get_UserIDs(I).SignatureCount - 1;
								J = 0;
								if (J <= stop1)
								{
									stop1++;
									do
									{
										if (Self.get_UserIDs(I)[J] != null)
										{
											Self.get_UserIDs(I)[J].FSignature.FOnWrite = FOnWrite;
											Self.get_UserIDs(I)[J].FSignature.Save(null, null);
											T = Self.get_UserIDs(I)[J].FTrust;
											if (TrustIncluded)
											{
												T.FTrust.FOnWrite = FOnWrite;
												T.FTrust.Save(null, null);
											}
										}

										J++;
									}
									while (J != stop1);
								}
							}

							I++;
						}
						while (I != stop);
					}

					// AddUserAttr and AddSubkey refuse versions 2 and 3; these two sections are
					// written only for version 4.
					if (FKey.Version == 4)
					{
						stop = Self.UserAttrCount - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;
							do
							{
								if (Self.get_UserAttrs(I) != null)
								{
									Self.get_UserAttrs(I).FPacket.FOnWrite = FOnWrite;
									Self.get_UserAttrs(I).FPacket.Save(null, null);
									T = Self.get_UserAttrs(I).FTrust;
									if (TrustIncluded)
									{
										T.FTrust.FOnWrite = FOnWrite;
										T.FTrust.Save(null, null);
									}

									stop1 = Self.get_UserAttrs(I).SignatureCount - 1;
									J = 0;
									if (J <= stop1)
									{
										stop1++;
										do
										{
											if (Self.get_UserAttrs(I).GetSignatures(J) != null)
											{
												Self.get_UserAttrs(I).GetSignatures(J).FSignature.FOnWrite = FOnWrite;
												Self.get_UserAttrs(I).GetSignatures(J).FSignature.Save(null, null);
												T = Self.get_UserAttrs(I).GetSignatures(J).FTrust;
												if (TrustIncluded)
												{
													T.FTrust.FOnWrite = FOnWrite;
													T.FTrust.Save(null, null);
												}
											}

											J++;
										}
										while (J != stop1);
									}
								}

								I++;
							}
							while (I != stop);
						}

						stop = Self.SubkeyCount - 1;
						I = 0;
						if (I <= stop)
						{
							stop++;
							do
							{
								if (Self[I] != null)
								{
									Self[I].FKey.FOnWrite = FOnWrite;
									Self[I].FKey.Save(null, null);
									T = Self[I].FTrust;
									if (TrustIncluded)
									{
										T.FTrust.FOnWrite = FOnWrite;
										T.FTrust.Save(null, null);
									}

									stop1 = Self[I].SignatureCount - 1;
									J = 0;
									if (J <= stop1)
									{
										stop1++;
										do
										{
											if (Self[I][J] != null)
											{
												Self[I][J].FSignature.FOnWrite = FOnWrite;
												Self[I][J].FSignature.Save(null, null);
												T = Self[I][J].FTrust;
												if (TrustIncluded)
												{
													T.FTrust.FOnWrite = FOnWrite;
													T.FTrust.Save(null, null);
												}
											}

											J++;
										}
										while (J != stop1);
									}
								}

								I++;
							}
							while (I != stop);
						}
					}
				}
			}
			finally
			{
				Self.ReleaseLock();
			}
		}

		protected internal int GetUserIDCount()
		{
			int Result = FUsers.Count;
			return Result;
		}

		protected internal int GetUserAttrCount()
		{
			int Result = FUserAttrs.Count;
			return Result;
		}

		/// <summary>
		/// Returns the secret key held in the base field, or null if it isn't a TElPGPSecretKey.
		/// </summary>
		protected internal TElPGPSecretKey GetSecretKey()
		{
			TElPGPSecretKey Result = (FSecretKey as TElPGPSecretKey);
			return Result;
		}

		/// <summary>
		/// With a secret key attached, this counts its subkeys instead of the local list;
		/// GetSubkeys reads from the same source, so the indexes match.
		/// </summary>
		protected internal int GetSubkeyCount()
		{
			int Result;
			if (FSecretKey != null)
			{
				Result = (FSecretKey as TElPGPSecretKey).SubkeyCount;
			}
			else
			{
				Result = FSubkeys.Count;
			}

			return Result;
		}

		/// <summary>
		/// Maps the key's state to a level from 0 to 4: 4 when a secret key is attached; otherwise
		/// OwnerTrust 0x2 gives 1, 0x5 gives 2, 0x6 gives 3, and any other value gives 0.
		/// </summary>
		protected internal int GetKeyTrust()
		{
			int Result = 0;
			if (FSecretKey != null)
			{
				Result = 4;
				return Result;
			}

			if (FTrust.OwnerTrust == 0x2)
			{
				Result = 1;
				return Result;
			}

			if (FTrust.OwnerTrust == 0x5)
			{
				Result = 2;
				return Result;
			}

			if (FTrust.OwnerTrust == 0x6)
			{
				Result = 3;
				return Result;
			}

			return Result;
		}

		/// <summary>
		/// Rewrites the trust flags of the whole key tree. A secret key ignores Value and uses the
		/// flags for its own keys. Any Value other than 1, 2 or 3 clears all the flags.
		/// </summary>
		protected internal void SetKeyTrust(int Value)
		{
			TElPGPPublicKey Self = this;
			int I;
			int J;
			byte Flags;
			byte UIDTrustByte;
			byte OwnerTrust;
			if (FSecretKey != null)
			{
				UIDTrustByte = 0x67;
				OwnerTrust = 0x3;
				Flags = 0x87;
			}
			else
			{
				if (Value == 3)
				{
					UIDTrustByte = 0x67;
					OwnerTrust = 0x3;
					Flags = 0x6;
				}
				else
				{
					if (Value == 2)
					{
						UIDTrustByte = 0x66;
						OwnerTrust = 0x2;
						Flags = 0x5;
					}
					else
					{
						if (Value == 1)
						{
							UIDTrustByte = 0x62;
							OwnerTrust = 0x1;
							Flags = 0x2;
						}
						else
						{
							UIDTrustByte = 0x0;
							OwnerTrust = 0x0;
							Flags = 0x0;
						}
					}
				}
			}

			Self.Trust.Flags = Flags;
			// A revoked item gets bit 0x20 on top of its new flags.
			if (Self.Revoked)
			{
				Self.Trust.Flags = (byte)(Self.Trust.Flags | 0x20);
			}

			int stop = Self.SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					// Subkey trust is reset to 0 whatever Value is; only the subkey's signatures
					// receive the level.
					Self[I].Trust.Flags = 0x0;
					if (Self[I].Revoked)
					{
						Self[I].Trust.Flags = (byte)(Self[I].Trust.Flags | 0x20);
					}

					int stop1 = Self[I].SignatureCount - 1;
					J = 0;
					if (J <= stop1)
					{
						stop1++;
						do
						{
							// With a zero level, every signature is cleared. Otherwise only
							// self-signatures change (signer key ID equal to this key's ID):
							// revocations get 0x22 and the rest get the level's byte. Signatures
							// by other keys keep their flags.
							if ((UIDTrustByte == 0) || (SBPGPUtils.__Global.CompareKeyID(Self[I][J].SignerKeyID(), Self.KeyID())))
							{
								if (Self[I][J].Revocation && (!(UIDTrustByte == 0)))
								{
									Self[I][J].Trust.Flags = 0x22;
								}
								else
								{
									Self[I][J].Trust.Flags = UIDTrustByte;
								}
							}

							J++;
						}
						while (J != stop1);
					}

					I++;
				}
				while (I != stop);
			}

			stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if ((UIDTrustByte == 0) || (SBPGPUtils.__Global.CompareKeyID(Self.GetSignatures(I).SignerKeyID(), Self.KeyID())))
					{
						if (Self.GetSignatures(I).Revocation && (!(UIDTrustByte == 0)))
						{
							Self.GetSignatures(I).Trust.Flags = 0x22;
						}
						else
						{
							Self.GetSignatures(I).Trust.Flags = UIDTrustByte;
						}
					}

					I++;
				}
				while (I != stop);
			}

			stop = Self.UserIDCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					// User IDs and attributes take the owner-trust byte; their signatures follow
					// the same self-signature rule as subkey signatures.
					Self.get_UserIDs(I).Trust.Flags = OwnerTrust;
					int stop1 = Self.get_UserIDs(I).SignatureCount - 1;
					J = 0;
					if (J <= stop1)
					{
						stop1++;
						do
						{
							if ((UIDTrustByte == 0) || (SBPGPUtils.__Global.CompareKeyID(Self.get_UserIDs(I)[J].SignerKeyID(), Self.KeyID())))
							{
								if (Self.get_UserIDs(I)[J].Revocation && (!(UIDTrustByte == 0)))
								{
									Self.get_UserIDs(I)[J].Trust.Flags = 0x22;
								}
								else
								{
									Self.get_UserIDs(I)[J].Trust.Flags = UIDTrustByte;
								}
							}

							J++;
						}
						while (J != stop1);
					}

					I++;
				}
				while (I != stop);
			}

			stop = Self.UserAttrCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.get_UserAttrs(I).Trust.Flags = OwnerTrust;
					int stop1 = Self.get_UserAttrs(I).SignatureCount - 1;
					J = 0;
					if (J <= stop1)
					{
						stop1++;
						do
						{
							if ((UIDTrustByte == 0) || (SBPGPUtils.__Global.CompareKeyID(Self.get_UserAttrs(I).GetSignatures(J).SignerKeyID(), Self.KeyID())))
							{
								if (Self.get_UserAttrs(I).GetSignatures(J).Revocation && (!(UIDTrustByte == 0)))
								{
									Self.get_UserAttrs(I).GetSignatures(J).Trust.Flags = 0x22;
								}
								else
								{
									Self.get_UserAttrs(I).GetSignatures(J).Trust.Flags = UIDTrustByte;
								}
							}

							J++;
						}
						while (J != stop1);
					}

					I++;
				}
				while (I != stop);
			}
		}

		/// <summary>
		/// Searches direct key signatures, then user ID signatures, then user attribute signatures,
		/// in list order. It returns the first subpacket of ExtType from the first signature that
		/// has one, or null. Subkey signatures aren't searched.
		/// </summary>
		protected internal TElPGPSignatureSubpacket GetPreferredAlgsExt(TSBPGPSignatureExtension ExtType)
		{
			TElPGPPublicKey Self = this;
			int I;
			int J;
			TElPGPSignatureSubpacket Result = null;
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (Self.GetSignatures(I).GetExtensionCount(ExtType) > 0)
					{
						Result = Self.GetSignatures(I).GetExtensionByType(ExtType, 0);
						return Result;
					}

					I++;
				}
				while (I != stop);
			}

			stop = Self.UserIDCount - 1;
			I = 0;
			int stop1;
			if (I <= stop)
			{
				stop++;
				do
				{
					stop1 = Self.get_UserIDs(I).SignatureCount - 1;
					J = 0;
					if (J <= stop1)
					{
						stop1++;
						do
						{
							if (Self.get_UserIDs(I)[J].GetExtensionCount(ExtType) > 0)
							{
								Result = Self.get_UserIDs(I)[J].GetExtensionByType(ExtType, 0);
								return Result;
							}

							J++;
						}
						while (J != stop1);
					}

					I++;
				}
				while (I != stop);
			}

			stop = Self.UserAttrCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					stop1 = Self.get_UserAttrs(I).SignatureCount - 1;
					J = 0;
					if (J <= stop1)
					{
						stop1++;
						do
						{
							if (Self.get_UserAttrs(I).GetSignatures(J).GetExtensionCount(ExtType) > 0)
							{
								Result = Self.get_UserAttrs(I).GetSignatures(J).GetExtensionByType(ExtType, 0);
								return Result;
							}

							J++;
						}
						while (J != stop1);
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		/// <summary>
		/// Number of entries in the preferred symmetric algorithm subpacket found by
		/// GetPreferredAlgsExt, or 0 if there is none; the hash and compression variants below work
		/// the same way.
		/// </summary>
		protected internal int GetPreferredSymAlgCount()
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Ext;
			int Result = 0;
			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredSymAlg) as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
			if (Ext != null)
			{
				Result = Ext.PreferredCount;
				Ext = null;
			}

			return Result;
		}

		protected internal int GetPreferredHashAlgCount()
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredHashAlgorithmsSignatureSubpacket Ext;
			int Result = 0;
			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredHashAlg) as TElPGPPreferredHashAlgorithmsSignatureSubpacket;
			if (Ext != null)
			{
				Result = Ext.PreferredCount;
				Ext = null;
			}

			return Result;
		}

		protected internal int GetPreferredComprAlgCount()
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredCompressionAlgorithmsSignatureSubpacket Ext;
			int Result = 0;
			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredComprAlg) as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
			if (Ext != null)
			{
				Result = Ext.PreferredCount;
				Ext = null;
			}

			return Result;
		}

		/// <summary>
		/// The key counts as revoked when any direct signature on the primary key is a key
		/// revocation; user and subkey signatures are not consulted.
		/// </summary>
		protected internal override bool GetRevoked()
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result = false;
			int stop = Self.SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (Self.GetSignatures(I).IsKeyRevocation())
					{
						Result = true;
						break;
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		/// <summary>
		/// With a secret key attached, this returns the public part of that key's subkey at Index,
		/// with no range check here. Otherwise it returns null for an index outside the local list.
		/// </summary>
		public TElPGPPublicSubkey GetSubkeys(int Index)
		{
			TElPGPPublicSubkey Result;
			if (FSecretKey != null)
			{
				Result = (FSecretKey as TElPGPSecretKey)[Index].PublicKey;
			}
			else
			{
				if ((Index >= 0) && (Index < FSubkeys.Count))
				{
					Result = FSubkeys[Index] as TElPGPPublicSubkey;
				}
				else
				{
					Result = null;
				}
			}

			return Result;
		}

		/// <summary>
		/// Returns null rather than throwing for an out-of-range index; GetUserID below does the
		/// same.
		/// </summary>
		public TElPGPUserAttr GetUserAttr(int Index)
		{
			TElPGPUserAttr Result;
			if ((Index >= FUserAttrs.Count) || (Index < 0))
			{
				Result = null;
			}
			else
			{
				Result = FUserAttrs[Index] as TElPGPUserAttr;
			}

			return Result;
		}

		public TElPGPUserID GetUserID(int Index)
		{
			TElPGPUserID Result;
			if ((Index >= FUsers.Count) || (Index < 0))
			{
				Result = null;
			}
			else
			{
				Result = FUsers[Index] as TElPGPUserID;
			}

			return Result;
		}

		/// <summary>
		/// Returns the algorithm ID at Index in the first preferred symmetric algorithm subpacket.
		/// It returns -1 when Index is negative, when no subpacket exists, or when Index is at
		/// least its count. Example: with 3 preferences, Index 3 gives -1.
		/// </summary>
		public int GetPreferredSymAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket Ext;
			int Result = -1;
			if (Index < 0)
			{
				return Result;
			}

			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredSymAlg) as TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
			if ((Ext != null) && (Index < Ext.PreferredCount))
			{
				Result = Ext[Index];
				Ext = null;
			}

			return Result;
		}

		/// <summary>
		/// Hash counterpart of GetPreferredSymAlgs, with the same -1 rules; GetPreferredComprAlgs
		/// below does the same for compression.
		/// </summary>
		public int GetPreferredHashAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredHashAlgorithmsSignatureSubpacket Ext;
			int Result = -1;
			if (Index < 0)
			{
				return Result;
			}

			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredHashAlg) as TElPGPPreferredHashAlgorithmsSignatureSubpacket;
			if ((Ext != null) && (Index < Ext.PreferredCount))
			{
				Result = Ext[Index];
			}

			Ext = null;
			return Result;
		}

		public int GetPreferredComprAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			TElPGPPreferredCompressionAlgorithmsSignatureSubpacket Ext;
			int Result = -1;
			if (Index < 0)
			{
				return Result;
			}

			Ext = Self.GetPreferredAlgsExt(TSBPGPSignatureExtension.sePreferredComprAlg) as TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
			if ((Ext != null) && (Index < Ext.PreferredCount))
			{
				Result = Ext[Index];
			}

			Ext = null;
			return Result;
		}

		/// <summary>
		/// Combine appends handlers, and Load copies the combined delegate into the processor
		/// before parsing.
		/// </summary>
		protected internal event TSBPGPReadEvent OnRead
		{
			add
			{
				FOnRead = (TSBPGPReadEvent)(Delegate.Combine(FOnRead, value));
			}

			remove
			{
				FOnRead = (TSBPGPReadEvent)(Delegate.Remove(FOnRead, value));
			}
		}

		protected internal event TSBPGPWriteEvent OnWrite
		{
			add
			{
				FOnWrite = (TSBPGPWriteEvent)(Delegate.Combine(FOnWrite, value));
			}

			remove
			{
				FOnWrite = (TSBPGPWriteEvent)(Delegate.Remove(FOnWrite, value));
			}
		}

		/// <summary>
		/// The processor starts with OnKeyPacket subscribed; Load also assigns FOnPacket directly
		/// before each parse.
		/// </summary>
		public TElPGPPublicKey() : base()
		{
			FUsers = new TSBDisposableObjectList();
			FUserAttrs = new TSBDisposableObjectList();
			FSubkeys = new TSBDisposableObjectList();
			FProcessor = new TElPGPStreamProcessor();
			FProcessor.OnPacket += OnKeyPacket;
			FOnLastPacket = null;
			FWriteFlags = 0x0;
			FWriteOldPrefix = false;
			FExpectingSubkey = false;
			FArmorBoundary = "";
			FArmorHeaders = new TElStringList();
		}

		/// <summary>
		/// ClearLists frees the list entries before the lists themselves are freed; the processor,
		/// armor headers and cursors are released before base.Destroy.
		/// </summary>
		public override void Destroy()
		{
			ClearLists();
			object Obj = FUsers;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUsers = (TSBDisposableObjectList)(Obj);
			Obj = FUserAttrs;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUserAttrs = (TSBDisposableObjectList)(Obj);
			Obj = FSubkeys;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubkeys = (TSBDisposableObjectList)(Obj);
			Obj = FProcessor;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FProcessor = (TElPGPStreamProcessor)(Obj);
			Obj = FArmorHeaders;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FArmorHeaders = (TElStringList)(Obj);
			FLastSignature = null;
			FLastUser = null;
			FLastSubkey = null;
			FLastTrust = null;
			FProcessor = null;
			SBUtils.__Global.ReleaseString(ref FArmorBoundary);
			base.Destroy();
		}

		/// <summary>
		/// Replaces this key's content with a copy of Source: base state, then users, attributes,
		/// subkeys and direct signatures, plus write flags and armor settings. base.Assign runs
		/// before the type check, so a Source of the wrong type throws after base state has already
		/// been copied.
		/// </summary>
		public override void Assign(TElPGPCustomPublicKey Source)
		{
			TElPGPPublicKey Self = this;
			base.Assign(Source);
			if (!(Source is TElPGPPublicKey))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}

			ClearLists();
			int I;
			int stop = (Source as TElPGPPublicKey).UserIDCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddUserID((Source as TElPGPPublicKey).get_UserIDs(I));
					I++;
				}
				while (I != stop);
			}

			stop = (Source as TElPGPPublicKey).UserAttrCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddUserAttr((Source as TElPGPPublicKey).get_UserAttrs(I));
					I++;
				}
				while (I != stop);
			}

			stop = (Source as TElPGPPublicKey).SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddSubkey((Source as TElPGPPublicKey)[I]);
					I++;
				}
				while (I != stop);
			}

			stop = (Source as TElPGPPublicKey).SignatureCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self.AddSignature((Source as TElPGPPublicKey).GetSignatures(I));
					I++;
				}
				while (I != stop);
			}

			FWriteFlags = (Source as TElPGPPublicKey).FWriteFlags;
			FArmorBoundary = (Source as TElPGPPublicKey).FArmorBoundary;
			// Goes through the list's Assign, so this key keeps its own header list object rather
			// than sharing Source's.
			FArmorHeaders.Assign((Source as TElPGPPublicKey).FArmorHeaders);
		}

		/// <summary>
		/// Copies this key into Dest through Dest.Assign; Dest must be a TElPGPPublicKey.
		/// </summary>
		public override void AssignTo(TElPGPCustomPublicKey Dest)
		{
			if (!(Dest is TElPGPPublicKey))
			{
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			}

			(Dest as TElPGPPublicKey).Assign(this);
		}

		/// <summary>
		/// Builds a version 4 key from an X.509 certificate's public key, with one user ID named
		/// from the subject and one signature built from the certificate. It throws on a read-only
		/// key. The key's timestamp comes from the certificate's ValidFrom, and Expires is 0.
		/// </summary>
		public void AssignFromX509(TElX509Certificate Certificate)
		{
			string cn = default;
			TElPGPPublicKey Self = this;
			byte[] Modulus = null;
			byte[] Exponent = null;
			byte[] P = null;
			byte[] G = null;
			byte[] Y = null;
			byte[] PublicSpeedParameter = null;
			int nLen;
			int eLen;
			int pLen;
			int gLen;
			int kLen;
			int yLen;
			TElPGPUserID UID;
			TElPGPSignature Sig;
			byte b;
			char[] HEX = new char[]{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
			};
			if (FReadOnly)
			{
				throw new EElPGPKeyException("Cannot modify key");
			}

			try
			{
				FKey.Timestamp = Certificate.ValidFrom;
				FKey.Expires = 0;
				FKey.Version = 4;
				switch (SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm))
				{
					case 0:
					case 1:
					case 2:
					case 3:
					{
						// Two-pass read: the first call, with zero lengths, reports the sizes; the
						// buffers are sized; then the second call fills them. Any zero length is
						// treated as an invalid certificate.
						nLen = 0;
						eLen = 0;
						Certificate.GetRSAParams(ref Modulus, ref nLen, ref Exponent, ref eLen);
						if ((eLen <= 0) || (nLen <= 0))
						{
							throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
						}

						SBUtils.__Global.SetLength(ref Modulus, nLen);
						SBUtils.__Global.SetLength(ref Exponent, eLen);
						Certificate.GetRSAParams(ref Modulus, ref nLen, ref Exponent, ref eLen);
						// Values are stored as OpenPGP multiprecision integers; algorithm ID 1 is
						// RSA in OpenPGP.
						FKey.RSAPublicModulus = SBPGPUtils.__Global.WriteMPInt(Modulus);
						FKey.RSAPublicExponent = SBPGPUtils.__Global.WriteMPInt(Exponent);
						FKey.PublicKeyAlgorithm = 0x1;
						break;
					}

					case 4:
					case 5:
					{
						pLen = 0;
						gLen = 0;
						kLen = 0;
						yLen = 0;
						Certificate.GetDSSParams(ref P, ref pLen, ref G, ref gLen, ref PublicSpeedParameter, ref kLen, ref Y, ref yLen);
						if ((pLen <= 0) || (gLen <= 0) || (kLen <= 0) || (yLen <= 0))
						{
							throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
						}

						SBUtils.__Global.SetLength(ref P, pLen);
						SBUtils.__Global.SetLength(ref G, gLen);
						SBUtils.__Global.SetLength(ref PublicSpeedParameter, kLen);
						SBUtils.__Global.SetLength(ref Y, yLen);
						Certificate.GetDSSParams(ref P, ref pLen, ref G, ref gLen, ref PublicSpeedParameter, ref kLen, ref Y, ref yLen);
						// Algorithm ID 17 is DSA in OpenPGP.
						FKey.DSAPublicPrime = SBPGPUtils.__Global.WriteMPInt(P);
						FKey.DSAPublicGroupOrder = SBPGPUtils.__Global.WriteMPInt(G);
						FKey.DSAPublicGroupGenerator = SBPGPUtils.__Global.WriteMPInt(PublicSpeedParameter);
						FKey.DSAPublicKeyValue = SBPGPUtils.__Global.WriteMPInt(Y);
						FKey.PublicKeyAlgorithm = 17;
						break;
					}

					case 6:
					{
						pLen = 0;
						gLen = 0;
						yLen = 0;
						Certificate.GetDHParams(ref P, ref pLen, ref G, ref gLen, ref Y, ref yLen);
						if ((pLen <= 0) || (gLen <= 0) || (yLen <= 0))
						{
							throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
						}

						SBUtils.__Global.SetLength(ref P, pLen);
						SBUtils.__Global.SetLength(ref G, gLen);
						SBUtils.__Global.SetLength(ref Y, yLen);
						Certificate.GetDHParams(ref P, ref pLen, ref G, ref gLen, ref Y, ref yLen);
						// Algorithm ID 20 is ElGamal in OpenPGP.
						FKey.ElGamalPrime = SBPGPUtils.__Global.WriteMPInt(P);
						FKey.ElGamalGroupGenerator = SBPGPUtils.__Global.WriteMPInt(G);
						FKey.ElGamalPublicKeyValue = SBPGPUtils.__Global.WriteMPInt(Y);
						FKey.PublicKeyAlgorithm = 20;
						break;
					}

					default:
					{
						throw new EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
					}
				}

				UID = new TElPGPUserID();
				object Obj;
				try
				{
					// The user ID name is taken from the subject name. The fallback order is common
					// name, then organization, then organizational unit. An email address is added
					// in angle brackets, or used alone if there is no name.
					cn = Certificate.SubjectName.CommonName;
					if ((cn == null || cn.Length == 0))
					{
						cn = Certificate.SubjectName.Organization;
					}

					if ((cn == null || cn.Length == 0))
					{
						cn = Certificate.SubjectName.OrganizationUnit;
					}

					if (((Certificate.SubjectName.EMailAddress != null) && (Certificate.SubjectName.EMailAddress.Length > 0)))
					{
						if ((cn == null || cn.Length == 0))
						{
							cn = Certificate.SubjectName.EMailAddress;
						}
						else
						{
							cn = cn + " <" + Certificate.SubjectName.EMailAddress + ">";
						}
					}

					// As a last resort, the name is the certificate serial number in uppercase
					// hex, two digits per byte: bytes 0x0A and 0xFF give "0AFF".
					if ((cn == null || cn.Length == 0))
					{
						if (Certificate.SerialNumber != null)
						{
							nLen = (int)(Certificate.SerialNumber.Length) - 1;
							pLen = 0;
							if (pLen <= nLen)
							{
								nLen++;
								do
								{
									b = Certificate.SerialNumber[pLen];
									cn = cn + Convert.ToChar(HEX[(b >> 4)]) + Convert.ToChar(HEX[(b & 0xF)]);
									pLen++;
								}
								while (pLen != nLen);
							}
						}
					}

					UID.Name = cn;
					Sig = new TElPGPSignature();
					try
					{
						Sig.AssignFromX509(Certificate);
						UID.AddSignature(Sig);
					}
					finally
					{
						Obj = Sig;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Sig = (TElPGPSignature)(Obj);
					}

					// AddUserID stores its own copy of UID, so the temporary is freed in the
					// finally block below.
					Self.AddUserID(UID);
				}
				finally
				{
					SBUtils.__Global.ReleaseString(ref cn);
					Obj = UID;
					SBUtils.__Global.FreeAndNil(ref Obj);
					UID = (TElPGPUserID)(Obj);
				}

				// Read-only is set only after the user ID is in place, so a failed import leaves
				// the key modifiable and unsaveable.
				FReadOnly = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Modulus, ref Exponent, ref P, ref G, ref Y, ref PublicSpeedParameter);
			}
		}

		/// <summary>
		/// Parses the stream as a keyring and copies its first public key into this object. Any
		/// further keys are ignored, and a stream with no public key throws.
		/// </summary>
		public virtual void LoadFromStream(System.IO.Stream Stream)
		{
			TElPGPKeyring Keyring;
			Keyring = new TElPGPKeyring();
			try
			{
				Keyring.Load(Stream, null, true);
				if (Keyring.PublicCount > 0)
				{
					Assign(Keyring[0]);
				}
				else
				{
					throw new EElPGPInvalidKeyException("Invalid PGP key data");
				}
			}
			finally
			{
				object Obj = Keyring;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Keyring = (TElPGPKeyring)(Obj);
			}
		}

		public void LoadFromFile(string Filename)
		{
			// Opened for reading with FileShare.Read, so other readers can open the file at the
			// same time.
			FileStream FileStream = new FileStream(Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				LoadFromStream(FileStream);
			}
			finally
			{
				object Obj = FileStream;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FileStream = (FileStream)(Obj);
			}
		}

		/// <summary>
		/// Writes this key through a temporary keyring with WriteTrust off, optionally armored with
		/// this key's boundary and headers. For armored keys older than version 4 with
		/// WriteOldPrefix set, a plain-text listing is written first.
		/// </summary>
		public virtual void SaveToStream(System.IO.Stream Stream, bool Armor = false)
		{
			TElPGPPublicKey Self = this;
			TElPGPKeyring Keyring;
			string TmpStr;
			string Name;
			string DStr;
			byte[] ArmPfx;
			if ((Self.WriteOldPrefix && (FKey.Version < (int)(0x4))) && Armor)
			{
				// The header line is followed by a line such as "pub  1024/<key ID> <yyyy/MM/dd>
				// <first user ID>" and a blank line; the name is "Unknown" when there are no user
				// IDs.
				TmpStr = "Type Bits/KeyID    Date       User ID\r\n";
				TmpStr += "pub  ";
				if (Self.UserIDCount > 0)
				{
					Name = Self.get_UserIDs(0).Name;
				}
				else
				{
					Name = "Unknown";
				}

				DStr = Self.Timestamp.Date.ToString("yyyy/MM/dd");
				TmpStr = TmpStr + Self.BitsInKey.ToString() + "/" + SBPGPUtils.__Global.KeyID2Str(Self.KeyID(), true);
				TmpStr = TmpStr + " " + DStr + " " + Name + "\r\n\r\n";
				ArmPfx = SBUtils.__Global.BytesOfString(TmpStr);
				Stream.Write(ArmPfx, 0, System.Convert.ToInt32((ArmPfx != null) ? (int)(ArmPfx.Length) : 0));
				SBUtils.__Global.ReleaseString(ref TmpStr);
				SBUtils.__Global.ReleaseString(ref Name);
				SBUtils.__Global.ReleaseString(ref DStr);
				SBUtils.__Global.ReleaseArray(ref ArmPfx);
			}

			Keyring = new TElPGPKeyring();
			try
			{
				Keyring.WriteTrust = false;
				Keyring.AddPublicKey(this);
				Keyring.ArmorBoundary = FArmorBoundary;
				Keyring.ArmorHeaders.Assign(FArmorHeaders);
				Keyring.Save(Stream, null, Armor);
			}
			finally
			{
				object Obj = Keyring;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Keyring = (TElPGPKeyring)(Obj);
			}
		}

		/// <summary>
		/// The read-only check runs before the file is created, so an incomplete key never
		/// truncates an existing file; otherwise FileMode.Create overwrites it.
		/// </summary>
		public void SaveToFile(string Filename, bool Armor = false)
		{
			FileStream fs;
			if (!FReadOnly)
			{
				throw new EElPGPKeyException("Key data not set");
			}

			fs = new FileStream(Filename, System.IO.FileMode.Create);
			try
			{
				SaveToStream(fs, Armor);
			}
			finally
			{
				object Obj = fs;
				SBUtils.__Global.FreeAndNil(ref Obj);
				fs = (FileStream)(Obj);
			}
		}

		/// <summary>
		/// Rejects version 2 and 3 keys. A subkey that compares equal to an existing one updates
		/// that entry and returns its index. Otherwise a copy is appended, with its FSupkey
		/// pointing to this key. With a secret key attached, nothing new is added and -1 is
		/// returned.
		/// </summary>
		public int AddSubkey(TElPGPPublicSubkey Subkey)
		{
			TElPGPPublicKey Self = this;
			TElPGPPublicSubkey FPGPPublicSubkey;
			int I;
			int Result = -1;
			if ((FKey.Version == 3) || (FKey.Version == 2))
			{
				throw new EElPGPInvalidKeyException("Invalid key version");
			}

			if (Self.IsValidSubkey(Subkey))
			{
				int stop = Self.SubkeyCount - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (Subkey.Compare(Self[I]))
						{
							Self[I].Update(Subkey);
							Result = I;
							return Result;
						}

						I++;
					}
					while (I != stop);
				}

				if (FSecretKey == null)
				{
					FPGPPublicSubkey = new TElPGPPublicSubkey();
					FPGPPublicSubkey.Assign(Subkey);
					FPGPPublicSubkey.FSupkey = this;
					Result = FSubkeys.Add(FPGPPublicSubkey);
					FPGPPublicSubkey = null;
				}
			}

			return Result;
		}

		/// <summary>
		/// Frees every non-null subkey, then empties the list.
		/// </summary>
		public void ClearSubkeys()
		{
			int I;
			int stop = FSubkeys.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (FSubkeys[I] != null)
					{
						(FSubkeys[I] as TElPGPPublicSubkey).Free();
					}

					I++;
				}
				while (I != stop);
			}

			FSubkeys.Clear();
		}

		/// <summary>
		/// An equal user ID (by Compare) is updated in place and its index returned; otherwise a
		/// copy is appended and its new index returned. The caller keeps ownership of User.
		/// </summary>
		public int AddUserID(TElPGPUserID User)
		{
			TElPGPPublicKey Self = this;
			TElPGPUserID CustomUser;
			int I;
			int Result = -1;
			if (Self.IsValidUserID(User))
			{
				int stop = FUsers.Count - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (User.Compare(FUsers[I] as TElPGPUserID))
						{
							(FUsers[I] as TElPGPUserID).Update(User);
							Result = I;
							return Result;
						}

						I++;
					}
					while (I != stop);
				}

				CustomUser = new TElPGPUserID();
				CustomUser.Assign(User);
				Result = FUsers.Add(CustomUser);
				CustomUser = null;
			}

			return Result;
		}

		/// <summary>
		/// Same merge-or-append rule as AddUserID, but version 2 and 3 keys throw first.
		/// </summary>
		public int AddUserAttr(TElPGPUserAttr User)
		{
			TElPGPPublicKey Self = this;
			TElPGPUserAttr CustomUser;
			int I;
			int Result = -1;
			if ((FKey.Version == 3) || (FKey.Version == 2))
			{
				throw new EElPGPInvalidKeyException("Invalid key version");
			}

			if (Self.IsValidUserAttr(User))
			{
				int stop = FUserAttrs.Count - 1;
				I = 0;
				if (I <= stop)
				{
					stop++;
					do
					{
						if (User.Compare(FUserAttrs[I] as TElPGPUserAttr))
						{
							(FUserAttrs[I] as TElPGPUserAttr).Update(User);
							Result = I;
							return Result;
						}

						I++;
					}
					while (I != stop);
				}

				CustomUser = new TElPGPUserAttr();
				CustomUser.Assign(User);
				Result = FUserAttrs.Add(CustomUser);
				CustomUser = null;
			}

			return Result;
		}

		/// <summary>
		/// Frees the user ID and removes it; returns false for an out-of-range index.
		/// </summary>
		public bool RemoveUserID(int Index)
		{
			TElPGPPublicKey Self = this;
			bool Result = Index >= 0 && Index < FUsers.Count;
			if (Result)
			{
				Self.get_UserIDs(Index).Free();
				FUsers.RemoveAt(Index);
			}

			return Result;
		}

		/// <summary>
		/// Removes only the first user ID that compares equal to User; returns false when none
		/// matches.
		/// </summary>
		public bool RemoveUserID(TElPGPUserID User)
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result = false;
			int stop = Self.UserIDCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (Self.get_UserIDs(I).Compare(User))
					{
						Result = Self.RemoveUserID(I);
						return Result;
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		public bool RemoveUserAttr(int Index)
		{
			TElPGPPublicKey Self = this;
			bool Result = Index >= 0 && Index < FUserAttrs.Count;
			if (Result)
			{
				Self.get_UserAttrs(Index).Free();
				FUserAttrs.RemoveAt(Index);
			}

			return Result;
		}

		/// <summary>
		/// Removes only the first attribute that compares equal to UserAttr; returns false when
		/// none matches.
		/// </summary>
		public bool RemoveUserAttr(TElPGPUserAttr UserAttr)
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result = false;
			int stop = Self.UserAttrCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (Self.get_UserAttrs(I).Compare(UserAttr))
					{
						Result = Self.RemoveUserAttr(I);
						return Result;
					}

					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		public void ClearUserIDs()
		{
			int I;
			int stop = FUsers.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (FUsers[I] != null)
					{
						(FUsers[I] as TElPGPUserID).Free();
					}

					I++;
				}
				while (I != stop);
			}

			FUsers.Clear();
		}

		public void ClearUserAttrs()
		{
			int I;
			int stop = FUserAttrs.Count - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					if (FUserAttrs[I] != null)
					{
						(FUserAttrs[I] as TElPGPUserAttr).Free();
					}

					I++;
				}
				while (I != stop);
			}

			FUserAttrs.Clear();
		}

		/// <summary>
		/// Prepares the primary key through the base class, then every subkey with the same
		/// MultiUse flag; CancelPreparation below mirrors this order.
		/// </summary>
		public override void PrepareForEncryption(bool MultiUse = false)
		{
			TElPGPPublicKey Self = this;
			base.PrepareForEncryption(MultiUse);
			int I;
			int stop = Self.SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self[I].PrepareForEncryption(MultiUse);
					I++;
				}
				while (I != stop);
			}
		}

		public override void CancelPreparation()
		{
			TElPGPPublicKey Self = this;
			base.CancelPreparation();
			int I;
			int stop = Self.SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Self[I].CancelPreparation();
					I++;
				}
				while (I != stop);
			}
		}

		/// <summary>
		/// True only if the base and every subkey report finished; once the result is false,
		/// &amp;&amp; skips calling the remaining subkeys.
		/// </summary>
		public override bool AsyncOperationFinished()
		{
			TElPGPPublicKey Self = this;
			int I;
			bool Result = base.AsyncOperationFinished();
			int stop = Self.SubkeyCount - 1;
			I = 0;
			if (I <= stop)
			{
				stop++;
				do
				{
					Result = Result && Self[I].AsyncOperationFinished();
					I++;
				}
				while (I != stop);
			}

			return Result;
		}

		public string ArmorBoundary
		{
			get
			{
				return FArmorBoundary;
			}

			set
			{
				FArmorBoundary = value;
			}
		}

		public TElStringList ArmorHeaders
		{
			get
			{
				return FArmorHeaders;
			}
		}

		/// <summary>
		/// Exposed under the name Subkeys; it delegates to GetSubkeys, so an out-of-range local
		/// index gives null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Subkeys")]
		public TElPGPPublicSubkey this[int Index]
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetSubkeys(Index);
			}
		}
		public TElPGPUserID get_UserIDs(int Index)
		{
			TElPGPPublicKey Self = this;
			return Self.GetUserID(Index);
		}

		public TElPGPUserAttr get_UserAttrs(int Index)
		{
			TElPGPPublicKey Self = this;
			return Self.GetUserAttr(Index);
		}

		public int get_PreferredSymAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			return Self.GetPreferredSymAlgs(Index);
		}

		public int get_PreferredHashAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			return Self.GetPreferredHashAlgs(Index);
		}

		public int get_PreferredComprAlgs(int Index)
		{
			TElPGPPublicKey Self = this;
			return Self.GetPreferredComprAlgs(Index);
		}

		public int SubkeyCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetSubkeyCount();
			}
		}

		public int UserIDCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetUserIDCount();
			}
		}

		public int UserAttrCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetUserAttrCount();
			}
		}

		public TElPGPTrust Trust
		{
			get
			{
				return FTrust;
			}
		}

		/// <summary>
		/// Reads the level from GetKeyTrust and writes through SetKeyTrust, which rewrites trust
		/// flags across the whole key.
		/// </summary>
		public int KeyTrust
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetKeyTrust();
			}

			set
			{
				TElPGPPublicKey Self = this;
				Self.SetKeyTrust(value);
			}
		}

		public TElPGPSecretKey SecretKey
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetSecretKey();
			}
		}

		/// <summary>
		/// Only affects armored SaveToStream calls for keys older than version 4.
		/// </summary>
		public bool WriteOldPrefix
		{
			get
			{
				return FWriteOldPrefix;
			}

			set
			{
				FWriteOldPrefix = value;
			}
		}

		public int PreferredSymAlgCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetPreferredSymAlgCount();
			}
		}

		public int PreferredHashAlgCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetPreferredHashAlgCount();
			}
		}

		public int PreferredComprAlgCount
		{
			get
			{
				TElPGPPublicKey Self = this;
				return Self.GetPreferredComprAlgCount();
			}
		}
	}
}
