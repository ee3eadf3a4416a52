/*
 * Holds an OpenPGP secret key and its list of secret subkeys, and moves it to and from packet
 * streams, keyrings, files and X.509 certificates. Load drives a stream processor whose packet
 * handler is swapped as parsing moves on: primary key, then its signatures, then users and their
 * signatures, then subkeys and their signatures. OnPacketFinish files each finished packet under
 * the user or subkey most recently held in the FLast* fields. Save writes the same hierarchy back
 * in that order through FOnWrite, and WriteFlags decides whether trust and signature packets are
 * included. Generation builds the primary key, an optional subkey with a binding signature and a
 * self-signed user ID, either in one call or split across BeginGenerate and EndGenerate.
 */
using System;
using System.IO;
namespace SBPGPKeys
{
	using System.Collections.Generic;
	using SBUtils = SBUtils;
	using SBStrUtils = SBStrUtils;
	using SBLists = SBLists;
	using SBPublicKeyCrypto = SBPublicKeyCrypto;
	using SBStringList = SBStringList;
	using SBX509 = SBX509;
	using SBPGPUtils = SBPGPUtils;
	using SBPGPEntities = SBPGPEntities;
	using SBX509Ext = SBX509Ext;
	using SBPGPExceptions = SBPGPExceptions;
	using SBBaseClasses = SBBaseClasses;
	using SBTypes = SBTypes;
	using System.Runtime.CompilerServices;
	
	
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElPGPSecretKey : TElPGPCustomSecretKey
	{
		/// <summary>
		/// Owns its subkeys: AddSubkey stores copies, and ClearLists and RemoveSubkey free entries
		/// before dropping them.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSubkeys;

		/// <summary>
		/// Parser state shared by the packet callbacks: the signature being read, and the user and
		/// subkey that new signatures are attached to. Load resets these three after processing.
		/// </summary>
		internal TElPGPSignature FLastSignature;

		internal TElPGPCustomUser FLastUser;

		internal TElPGPSecretSubkey FLastSubkey;

		/// <summary>
		/// Trust slot that the next trust packet is read into. OnPacketFinish sets it after a key,
		/// user, subkey or signature and clears it after a trust packet, so two trust packets in a
		/// row raise a sequence error.
		/// </summary>
		internal TElPGPTrust FLastTrust;

		/// <summary>
		/// The stream processor used by Load. Its FOnPacket handler is reassigned by the packet
		/// callbacks as the parse moves from one phase to the next.
		/// </summary>
		protected internal SBPGPEntities.TElPGPStreamProcessor FProcessor;

		protected internal SBPGPEntities.TSBPGPReadEvent FOnRead;

		protected internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;

		/// <summary>
		/// Handler that takes over the stream when a packet belongs to no phase of this key. If it
		/// is null, parsing stops at that packet.
		/// </summary>
		protected internal SBPGPEntities.TSBPGPPacketEvent FOnLastPacket;

		/// <summary>
		/// Bit 0x4 makes Save write trust packets; bit 0x1 makes Save leave out signature packets.
		/// </summary>
		protected internal byte FWriteFlags;

		protected internal bool FWriteOldPrefix;

		protected internal string FArmorBoundary;

		protected internal SBStringList.TElStringList FArmorHeaders;

		/// <summary>
		/// Subkey prepared by BeginGenerate and used by the subkey-generating Generate, which takes
		/// it and clears this field.
		/// </summary>
		protected internal TElPGPSecretSubkey FGeneratedSubkey;

		protected internal TSBPGPBeforeSignEvent FOnBeforeSign;

		/// <summary>
		/// Propagates SyncImplicitProps to every stored subkey after the primary key.
		/// </summary>
		protected internal override void SyncImplicitProps()
		{
			int i;
			base.SyncImplicitProps();
			for (i = 0; i <= SubkeyCount - 1; i++)
			{
				this[i].SyncImplicitProps();
			}
		}

		/// <summary>
		/// Frees each non-null subkey before clearing the list, because the list holds the only
		/// references to these copies.
		/// </summary>
		protected internal virtual void ClearLists()
		{
			int i;
			for (i = 0; i <= FSubkeys.Count - 1; i++)
			{
				if (FSubkeys[i] != null)
				{
					(FSubkeys[i] as TElPGPSecretSubkey).Free();
				}
			}
			FSubkeys.Clear();
		}

		protected internal bool IsValidSubkey(TElPGPSecretSubkey Subkey)
		{
			bool result;
			result = true;
			return result;
		}

		/// <summary>
		/// Index picks among subkeys that share the fingerprint, counting from zero. With Index =
		/// 1, the first match only decrements Index to 0 and the second match is returned. Returns
		/// null if there are fewer matches than that.
		/// </summary>
		protected internal TElPGPSecretSubkey GetSubkeyByFP(byte[] FP, int Index = 0)
		{
			TElPGPSecretSubkey result;
			int i;
			result = null;
			for (i = 0; i <= FSubkeys.Count - 1; i++)
			{
				if (SBPGPUtils.__Global.CompareKeyFP(this[i].KeyFP(), FP))
				{
					if (Index > 0)
					{
						Index--;
					}
					else
					{
						result = this[i];
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same nth-match counting as GetSubkeyByFP, then removes by position. Returns
		/// false when no such match exists.
		/// </summary>
		protected internal bool RemoveSubkey(byte[] FP, int Index = 0)
		{
			bool result = default;
			int i;
			result = false;
			for (i = 0; i <= FSubkeys.Count - 1; i++)
			{
				if (SBPGPUtils.__Global.CompareKeyFP(this[i].KeyFP(), FP))
				{
					if (Index > 0)
					{
						Index--;
					}
					else
					{
						result = RemoveSubkey(i);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Out-of-range indexes, -1 included, return false and change nothing. Otherwise the subkey
		/// is freed before its slot is removed.
		/// </summary>
		public bool RemoveSubkey(int Index)
		{
			bool result = default;
			result = (Index >= 0) && (Index < FSubkeys.Count);
			if (result)
			{
				this[Index].Free();
				FSubkeys.RemoveAt(Index);
			}
			return result;
		}

		public bool RemoveSubkey(TElPGPSecretSubkey Subkey)
		{
			bool result = default;
			// IndexOf gives -1 for a subkey not held by reference in this list, so a removal that
			// finds nothing returns false.
			result = RemoveSubkey(FSubkeys.IndexOf(Subkey));
			return result;
		}

		/// <summary>
		/// Runs after a packet has been fully read. It files the finished entity in the key
		/// hierarchy and resets the parser state for what may follow. Continue is set to true for
		/// every non-null packet.
		/// </summary>
		protected internal void OnPacketFinish(object Sender, SBPGPEntities.TElPGPEntity Packet, ref bool Continue)
		{
			int Trust;
			SBPublicKeyCrypto.TElPublicKeyMaterial KM = default;
			object Obj;
			if (Packet != null)
			{
				Continue = true;
				switch (Packet.PacketType)
				{
					case 12:
						FLastTrust = null;
						break;
					case 2:
						// A finished signature is attached to the current user, else to the
						// current subkey, else to the primary key's direct signatures. The trust
						// slot at the index that AddSignature returns becomes the target for a
						// trust packet that follows.
						FLastSignature.FReadOnly = true;
						if (FLastUser != null)
						{
							Trust = FLastUser.AddSignature(FLastSignature);
							FLastTrust = FLastUser[Trust].FTrust;
							RefreshKeyExpirationTime(FLastSignature);
						}
						else if (FLastSubkey != null)
						{
							Trust = FLastSubkey.FPublicKey.AddSignature(FLastSignature);
							FLastTrust = FLastSubkey.FPublicKey[Trust].FTrust;
							FLastSubkey.RefreshKeyExpirationTime(FLastSignature);
						}
						else
						{
							Trust = FPublicKey.AddSignature(FLastSignature);
							FLastTrust = FPublicKey[Trust].FTrust;
						}
						// The parsed signature object is freed once it has been added.
						Obj = FLastSignature;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FLastSignature = (TElPGPSignature)Obj;
						break;
					case 13:
					case 17:
						// A finished user ID or user attribute is added to the public key.
						// FLastUser is then repointed from the freed parsed object to the entry at
						// the returned index, so the signatures that follow attach to the stored
						// user.
						FLastUser.FReadOnly = true;
						if (FLastUser is TElPGPUserID)
						{
							Trust = PublicKey.AddUserID(FLastUser as TElPGPUserID);
							Obj = FLastUser;
							SBUtils.__Global.FreeAndNil(ref Obj);
							FLastUser = PublicKey.get_UserIDs(Trust);
						}
						else
						{
							(FLastUser as TElPGPUserAttr).SynchronizeImages();
							Trust = PublicKey.AddUserAttr(FLastUser as TElPGPUserAttr);
							Obj = FLastUser;
							SBUtils.__Global.FreeAndNil(ref Obj);
							FLastUser = PublicKey.get_UserAttrs(Trust);
						}
						FLastTrust = FLastUser.FTrust;
						// Cleared so that an earlier signature does not carry over to the new
						// user.
						FLastSignature = null;
						break;
					case 7:
						// The parsed subkey goes through a round trip of exporting and
						// re-importing its key material. Its public half is then filled from the
						// secret data.
						KM = FLastSubkey.ExportKeyMaterial(true);
						try
						{
							FLastSubkey.ImportKeyMaterial(KM);
						}
						finally
						{
							Obj = KM;
							SBUtils.__Global.FreeAndNil(ref Obj);
							KM = (SBPublicKeyCrypto.TElPublicKeyMaterial)Obj;
						}
						FLastSubkey.FReadOnly = true;
						FLastSubkey.FPublicKey.FReadOnly = true;
						FLastSubkey.FPublicKey.FKey.AssignFromSecret(FLastSubkey.FKey);
						// AddSubkey stores a copy, so the parsed object is freed and FLastSubkey
						// is repointed to the stored copy. Clearing FLastUser sends later
						// signatures to this subkey rather than to the last user.
						Trust = AddSubkey(FLastSubkey);
						Obj = FLastSubkey;
						SBUtils.__Global.FreeAndNil(ref Obj);
						FLastSubkey = this[Trust];
						FLastTrust = FLastSubkey.FPublicKey.FTrust;
						FLastSignature = null;
						FLastUser = null;
						break;
					case 5:
						// The primary key gets the same key-material round trip and public-half
						// copy as a subkey. It is then marked read-only, which Save and SaveToFile
						// require.
						KM = ExportKeyMaterial(true);
						try
						{
							ImportKeyMaterial(KM);
						}
						finally
						{
							Obj = KM;
							SBUtils.__Global.FreeAndNil(ref Obj);
							KM = (SBPublicKeyCrypto.TElPublicKeyMaterial)Obj;
						}
						FReadOnly = true;
						FPublicKey.FReadOnly = true;
						FPublicKey.FKey.AssignFromSecret(FKey);
						FLastTrust = FPublicKey.FTrust;
						FLastSignature = null;
						FLastSubkey = null;
						FLastUser = null;
						break;
				}
			}
		}

		/// <summary>
		/// First handler of a load. Packets with tags 60 to 63 and tag 14 are skipped through a
		/// null entity. The first other packet must be tag 5, which is read into FKey, or a
		/// sequence exception is thrown.
		/// </summary>
		protected internal void OnKeyPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 5))
					{
						throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
					}
					Entity = FKey;
					(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeySignaturePacket);
					(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacketProcessed = new SBPGPEntities.TSBPGPPacketProcessedEvent(OnPacketFinish);
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Accepts signatures (tag 2) and trust packets (tag 12) on the primary key. Any other
		/// packet switches the processor to the user phase and is handled there at once, so that
		/// packet is not lost.
		/// </summary>
		protected internal void OnKeySignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 12))
					{
						if (!(PacketType == 2))
						{
							(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserPacket);
							OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
						}
						else
						{
							FLastSignature = new TElPGPSignature();
							Entity = FLastSignature.FSignature;
						}
					}
					else
					{
						// A trust packet is only valid right after a key, user, subkey or
						// signature has set FLastTrust.
						if (FLastTrust == null)
						{
							throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
						}
						Entity = FLastTrust.FTrust;
						Stop = false;
					}
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Tag 13 starts a user ID. Tag 17 starts a user attribute and tag 7 starts a subkey, but
		/// only for version-4 keys. Anything else ends this key: it goes to FOnLastPacket if that
		/// is set, or parsing stops.
		/// </summary>
		protected internal void OnUserPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 13))
					{
						if (!((FKey.Version == 4) && (PacketType == 17)))
						{
							if (!((FKey.Version == 4) && (PacketType == 7)))
							{
								if (FOnLastPacket != null)
								{
									(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
									FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
								}
								else
								{
									Entity = null;
									Stop = true;
								}
							}
							else
							{
								(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnSubkeyPacket);
								OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
							}
						}
						else
						{
							FLastUser = new TElPGPUserAttr();
							Entity = (FLastUser as TElPGPUserAttr).FPacket;
							(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserSignaturePacket);
						}
					}
					else
					{
						FLastUser = new TElPGPUserID();
						Entity = (FLastUser as TElPGPUserID).FPacket;
						(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserSignaturePacket);
					}
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Same packet rules as the primary-key signature phase, except that a packet that is
		/// neither a signature nor a trust packet returns control to the user phase. That is how
		/// several users in a row are read.
		/// </summary>
		protected internal void OnUserSignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 12))
					{
						if (!(PacketType == 2))
						{
							(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnUserPacket);
							OnUserPacket(Sender, PacketType, ref Entity, ref Stop);
						}
						else
						{
							FLastSignature = new TElPGPSignature();
							Entity = FLastSignature.FSignature;
						}
					}
					else
					{
						if (FLastTrust == null)
						{
							throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
						}
						Entity = FLastTrust.FTrust;
						Stop = false;
					}
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Once subkeys start, only tag 7 continues this key. A later user packet ends the key just
		/// as an unknown packet does.
		/// </summary>
		protected internal void OnSubkeyPacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 7))
					{
						if (FOnLastPacket != null)
						{
							(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = FOnLastPacket;
							FOnLastPacket(Sender, PacketType, ref Entity, ref Stop);
						}
						else
						{
							Entity = null;
							Stop = true;
						}
					}
					else
					{
						FLastSubkey = new TElPGPSecretSubkey();
						Entity = FLastSubkey.FKey;
						(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnSubkeySignaturePacket);
					}
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Reads the signatures and trust packets of the current subkey. Any other packet returns
		/// to the subkey phase so that the next subkey can start.
		/// </summary>
		protected internal void OnSubkeySignaturePacket(object Sender, byte PacketType, ref SBPGPEntities.TElPGPEntity Entity, ref bool Stop)
		{
			if (!((PacketType >= 60) && (PacketType <= 63)))
			{
				if (!(PacketType == 14))
				{
					if (!(PacketType == 12))
					{
						if (!(PacketType == 2))
						{
							(Sender as SBPGPEntities.TElPGPStreamProcessor).FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnSubkeyPacket);
							OnSubkeyPacket(Sender, PacketType, ref Entity, ref Stop);
						}
						else
						{
							FLastSignature = new TElPGPSignature();
							Entity = FLastSignature.FSignature;
						}
					}
					else
					{
						if (FLastTrust == null)
						{
							throw new SBPGPExceptions.EElPGPInvalidPGPSecretKeyPacketSequence("Invalid secret key packet sequence");
						}
						Entity = FLastTrust.FTrust;
						Stop = false;
					}
				}
				else
				{
					Entity = null;
				}
			}
			else
			{
				Entity = null;
			}
		}

		/// <summary>
		/// Lets subscribers adjust a signature before it is computed over Subject.
		/// </summary>
		protected internal void DoBeforeSign(TElPGPSignature Signature, object Subject)
		{
			if (FOnBeforeSign != null)
			{
				FOnBeforeSign(this, Signature, Subject);
			}
		}

		/// <summary>
		/// Merges rather than replaces: the base data is updated, then each source subkey goes
		/// through AddSubkey, which updates a matching subkey in place or appends a copy.
		/// </summary>
		protected internal override void Update(TElPGPCustomSecretKey Source)
		{
			int i;
			if (!(Source is TElPGPSecretKey))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			base.Update(Source);
			for (i = 0; i <= (Source as TElPGPSecretKey).SubkeyCount - 1; i++)
			{
				AddSubkey((Source as TElPGPSecretKey).FSubkeys[i] as TElPGPSecretSubkey);
			}
			PublicKey.Update((TElPGPCustomPublicKey)(Source as TElPGPSecretKey).PublicKey);
			SyncImplicitProps();
		}

		/// <summary>
		/// Clears the existing subkeys and public key lists and makes both keys writable so that
		/// parsed packets can fill them. When FOnRead is null, nothing is read and the key stays
		/// empty and writable.
		/// </summary>
		protected internal virtual void Load()
		{
			AcquireLock();
			try
			{
				ClearLists();
				PublicKey.ClearLists();
				FReadOnly = false;
				PublicKey.FReadOnly = false;
				if (FOnRead != null)
				{
					try
					{
						FProcessor.FOnRead = FOnRead;
						FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeyPacket);
						FProcessor.Process(null, null);
					}
					finally
					{
						// The parser pointers are dropped even if Process throws, so no later call
						// sees entities from a half-read key.
						FLastSignature = null;
						FLastUser = null;
						FLastSubkey = null;
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Writes the packet hierarchy in the order Load expects: secret key, its trust, direct
		/// signatures, user IDs, user attributes, then subkeys for version-4 keys only. Each item
		/// is followed by its trust packet when WriteFlags has 0x4, and by its signatures unless
		/// WriteFlags has 0x1.
		/// </summary>
		protected internal virtual void Save()
		{
			int i;
			bool SaveTrust = default;
			// Requires a key that has been loaded, generated or imported, since those paths set
			// FReadOnly.
			if (!FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
			}
			// Refuses to write when the encrypted secret data is empty or missing.
			if ((FKey.EncryptedKey != null ? FKey.EncryptedKey.Length : 0) == 0)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key material is not exportable");
			}
			AcquireLock();
			try
			{
				FKey.OldPacket = true;
				if (FOnWrite != null)
				{
					FKey.FOnWrite = FOnWrite;
					FKey.Save(null, null);
					if ((FWriteFlags & 0x4) != 0)
					{
						SaveTrust = true;
					}
					else
					{
						SaveTrust = false;
					}
					TElPGPTrust trustTempVar = FPublicKey.FTrust;
					if (SaveTrust)
					{
						trustTempVar.FTrust.FOnWrite = FOnWrite;
						trustTempVar.FTrust.Save(null, null);
					}
					if ((FWriteFlags & 0x1) == 0)
					{
						int s;
						for (s = 0; s <= PublicKey.SignatureCount - 1; s++)
						{
							if (PublicKey.GetSignatures(s) != null)
							{
								PublicKey.GetSignatures(s).FSignature.FOnWrite = FOnWrite;
								PublicKey.GetSignatures(s).FSignature.Save(null, null);
								if (SaveTrust)
								{
									TElPGPTrust trustTempVar2 = PublicKey.GetSignatures(s).FTrust;
									trustTempVar2.FTrust.FOnWrite = FOnWrite;
									trustTempVar2.FTrust.Save(null, null);
								}
							}
						}
					}
					for (i = 0; i <= PublicKey.UserIDCount - 1; i++)
					{
						int s;
						if (PublicKey.get_UserIDs(i) != null)
						{
							SBPGPEntities.TElPGPEntity EntityTempVar = PublicKey.get_UserIDs(i).FPacket;
							EntityTempVar.FOnWrite = FOnWrite;
							EntityTempVar.Save(null, null);
							TElPGPTrust trustTempVar3 = PublicKey.get_UserIDs(i).FTrust;
							if (SaveTrust)
							{
								trustTempVar3.FTrust.FOnWrite = FOnWrite;
								trustTempVar3.FTrust.Save(null, null);
							}
							if ((FWriteFlags & 0x1) == 0)
							{
								for (s = 0; s <= PublicKey.get_UserIDs(i).SignatureCount - 1; s++)
								{
									if (PublicKey.get_UserIDs(i)[s] != null)
									{
										PublicKey.get_UserIDs(i)[s].FSignature.FOnWrite = FOnWrite;
										PublicKey.get_UserIDs(i)[s].FSignature.Save(null, null);
										if (SaveTrust)
										{
											TElPGPTrust trustTempVar4 = PublicKey.get_UserIDs(i)[s].FTrust;
											trustTempVar4.FTrust.FOnWrite = FOnWrite;
											trustTempVar4.FTrust.Save(null, null);
										}
									}
								}
							}
						}
					}
					for (i = 0; i <= PublicKey.UserAttrCount - 1; i++)
					{
						int s;
						if (PublicKey.get_UserAttrs(i) != null)
						{
							SBPGPEntities.TElPGPEntity EntityTempVar2 = PublicKey.get_UserAttrs(i).FPacket;
							EntityTempVar2.FOnWrite = FOnWrite;
							EntityTempVar2.Save(null, null);
							TElPGPTrust trustTempVar5 = PublicKey.get_UserAttrs(i).FTrust;
							if (SaveTrust)
							{
								trustTempVar5.FTrust.FOnWrite = FOnWrite;
								trustTempVar5.FTrust.Save(null, null);
							}
							if ((FWriteFlags & 0x1) == 0)
							{
								for (s = 0; s <= PublicKey.get_UserAttrs(i).SignatureCount - 1; s++)
								{
									if (PublicKey.get_UserAttrs(i).GetSignatures(s) != null)
									{
										PublicKey.get_UserAttrs(i).GetSignatures(s).FSignature.FOnWrite = FOnWrite;
										PublicKey.get_UserAttrs(i).GetSignatures(s).FSignature.Save(null, null);
										if (SaveTrust)
										{
											TElPGPTrust trustTempVar6 = PublicKey.get_UserAttrs(i).GetSignatures(s).FTrust;
											trustTempVar6.FTrust.FOnWrite = FOnWrite;
											trustTempVar6.FTrust.Save(null, null);
										}
									}
								}
							}
						}
					}
					if (FKey.Version == 4)
					{
						for (i = 0; i <= SubkeyCount - 1; i++)
						{
							int s;
							if (this[i] != null)
							{
								this[i].FKey.FOnWrite = FOnWrite;
								this[i].FKey.OldPacket = true;
								this[i].FKey.Save(null, null);
								TElPGPTrust trustTempVar7 = this[i].FPublicKey.FTrust;
								if (SaveTrust)
								{
									trustTempVar7.FTrust.FOnWrite = FOnWrite;
									trustTempVar7.FTrust.Save(null, null);
								}
								if ((FWriteFlags & 0x1) == 0)
								{
									for (s = 0; s <= this[i].PublicKey.SignatureCount - 1; s++)
									{
										if (this[i].PublicKey[s] != null)
										{
											this[i].PublicKey[s].FSignature.FOnWrite = FOnWrite;
											this[i].PublicKey[s].FSignature.Save(null, null);
											if (SaveTrust)
											{
												TElPGPTrust trustTempVar8 = this[i].PublicKey[s].FTrust;
												trustTempVar8.FTrust.FOnWrite = FOnWrite;
												trustTempVar8.FTrust.Save(null, null);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		protected internal SBPGPEntities.TSBPGPReadEvent OnRead
		{
			get
			{

				return FOnRead;
			}
			set
			{

				FOnRead = value;
			}
		}

		protected internal SBPGPEntities.TSBPGPWriteEvent OnWrite
		{
			get
			{

				return FOnWrite;
			}
			set
			{

				FOnWrite = value;
			}
		}

		protected internal int GetSubkeyCount()
		{
			int result;
			result = FSubkeys.Count;
			return result;
		}

		protected internal TElPGPPublicKey GetPublicKey()
		{
			TElPGPPublicKey result;
			result = FPublicKey as TElPGPPublicKey;
			return result;
		}

		public TElPGPSecretSubkey GetSubkeys(int Index)
		{

			if ((Index >= 0) && (Index < FSubkeys.Count))
			{
				return FSubkeys[Index] as TElPGPSecretSubkey;
			}
			else
			{
				return null;
			}
		}

		public TElPGPSecretKey()
		{
			FSubkeys = new SBLists.TSBDisposableObjectList();
			FGeneratedSubkey = null;
			FProcessor = new SBPGPEntities.TElPGPStreamProcessor();
			FProcessor.FOnPacket = new SBPGPEntities.TSBPGPPacketEvent(OnKeyPacket);
			FPublicKey = new TElPGPPublicKey();
			FPublicKey.FSecretKey = this;
			FOnLastPacket = null;
			FWriteFlags = 0;
			FWriteOldPrefix = false;
			FArmorBoundary = "";
			FArmorHeaders = new SBStringList.TElStringList();
		}

		public override void Destroy()
		{
			ClearLists();
			object Obj = FProcessor;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FProcessor = (SBPGPEntities.TElPGPStreamProcessor)Obj;
			Obj = FSubkeys;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubkeys = (SBLists.TSBDisposableObjectList)Obj;
			Obj = FArmorHeaders;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FArmorHeaders = (SBStringList.TElStringList)Obj;
			if (FGeneratedSubkey != null)
			{
				Obj = FGeneratedSubkey;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FGeneratedSubkey = (TElPGPSecretSubkey)Obj;
			}
			base.Destroy();
		}

		public override void Assign(TElPGPCustomSecretKey Source)
		{
			base.Assign(Source);
			if (!(Source is TElPGPSecretKey))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			FProcessor.Assign((Source as TElPGPSecretKey).FProcessor);
			while (FSubkeys.Count > 0)
			{
				RemoveSubkey(0);
			}
			for (int i = 0; i <= (Source as TElPGPSecretKey).SubkeyCount - 1; i++)
			{
				AddSubkey((Source as TElPGPSecretKey)[i]);
			}
			FWriteFlags = (Source as TElPGPSecretKey).FWriteFlags;
			FArmorBoundary = (Source as TElPGPSecretKey).FArmorBoundary;
			FArmorHeaders.Assign((Source as TElPGPSecretKey).FArmorHeaders);
		}

		public override void AssignTo(TElPGPCustomSecretKey Dest)
		{
			if (!(Dest is TElPGPSecretKey))
			{
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			}
			(Dest as TElPGPSecretKey).Assign((TElPGPCustomSecretKey)this);
		}

		/// <summary>
		/// Imports a certificate's key pair into a writable key. The public fields come from
		/// PublicKey.AssignFromX509, and the secret part is rebuilt as OpenPGP MPIs when the
		/// private key can be extracted. Otherwise the certificate's key material is imported
		/// directly.
		/// </summary>
		public void AssignFromX509(SBX509.TElX509Certificate Certificate)
		{
			int i;
			int DSize = default;
			int NLen, ELen, DLen, PLen, QLen, DPLen, DQLen, QInvLen, GLen, YLen, XLen;
			byte[] Buff1 = null;
			byte[] Buff2 = null;
			byte[] Secret = null;
			byte[] n = null;
			byte[] e = null;
			byte[] d = null;
			byte[] p = null;
			byte[] q = null;
			byte[] dp = null;
			byte[] dq = null;
			byte[] qinv = null;
			byte[] g = null;
			byte[] y = null;
			byte[] x = null;
			SBPublicKeyCrypto.TElPublicKeyMaterial KM = default;
			object Obj;
			if (FReadOnly || PublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
			if (!Certificate.PrivateKeyExists)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key is not available");
			}
			AcquireLock();
			try
			{
				SBUtils.__Global.SetLength(ref Buff2, 0);
				PublicKey.AssignFromX509(Certificate);
				FKey.Version = PublicKey.FKey.Version;
				FKey.Timestamp = PublicKey.FKey.Timestamp;
				FKey.Expires = PublicKey.FKey.Expires;
				FKey.PublicKeyAlgorithm = PublicKey.FKey.PublicKeyAlgorithm;
				// A zero S2K usage and symmetric algorithm mean the secret data is stored without
				// a passphrase.
				FKey.S2KUsage = 0;
				FKey.SymmetricAlgorithm = 0;
				// Copies the first six public key fields from the public key into the secret key
				// packet.
				for (i = 0; i <= 5; i++)
				{
					FKey[i] = SBStrUtils.__Global.Copy(PublicKey.FKey[i]);
				}
				if (Certificate.PrivateKeyExtractable)
				{
					// The first SaveKeyToBuffer call, made with a size of zero, only reports the
					// needed size. The second call fills the buffer once it has been sized.
					DSize = 0;
					Certificate.SaveKeyToBuffer(ref Buff1, ref DSize);
					SBUtils.__Global.SetLength(ref Buff1, DSize);
					Certificate.SaveKeyToBuffer(ref Buff1, ref DSize);
					SBUtils.__Global.SetLength(ref Buff1, DSize);
					switch(SBX509.__Global.CertAlgorithmId(Certificate.PublicKeyAlgorithm))
					{
						// Algorithm ids 0 to 3 are decoded as RSA key material.
						case 0:
						case 1:
						case 2:
						case 3:
							KM = new SBPublicKeyCrypto.TElRSAKeyMaterial();
							try
							{
								NLen = 0;
								ELen = 0;
								DLen = 0;
								PLen = 0;
								QLen = 0;
								QInvLen = 0;
								DPLen = 0;
								DQLen = 0;
								(KM as SBPublicKeyCrypto.TElRSAKeyMaterial).DecodePrivateKey(Buff1, 0, DSize, ref n, 0, ref NLen, ref e, 0, ref ELen, ref d, 0, ref DLen, ref p, 0, ref PLen, ref q, 0, ref QLen, ref dp, 0, ref DPLen, ref dq, 0, ref DQLen, ref qinv, 0, ref QInvLen);
								if ((NLen <= 0) || (ELen <= 0) || (DLen <= 0) || (PLen <= 0) || (QLen <= 0) || (DPLen <= 0) || (DQLen <= 0) || (QInvLen <= 0))
								{
									throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref n, NLen);
								SBUtils.__Global.SetLength(ref e, ELen);
								SBUtils.__Global.SetLength(ref d, DLen);
								SBUtils.__Global.SetLength(ref p, PLen);
								SBUtils.__Global.SetLength(ref q, QLen);
								SBUtils.__Global.SetLength(ref dp, DPLen);
								SBUtils.__Global.SetLength(ref dq, DQLen);
								SBUtils.__Global.SetLength(ref qinv, QInvLen);
								if (!(KM as SBPublicKeyCrypto.TElRSAKeyMaterial).DecodePrivateKey(Buff1, 0, DSize, ref n, 0, ref NLen, ref e, 0, ref ELen, ref d, 0, ref DLen, ref p, 0, ref PLen, ref q, 0, ref QLen, ref dp, 0, ref DPLen, ref dq, 0, ref DQLen, ref qinv, 0, ref QInvLen))
								{
									throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
								}
								// The second decode may report shorter lengths than the first, so
								// these arrays are trimmed again.
								SBUtils.__Global.SetLength(ref d, DLen);
								SBUtils.__Global.SetLength(ref p, PLen);
								SBUtils.__Global.SetLength(ref q, QLen);
								SBUtils.__Global.SetLength(ref qinv, QInvLen);
							}
							finally
							{
								Obj = KM;
								SBUtils.__Global.FreeAndNil(ref Obj);
								KM = (SBPublicKeyCrypto.TElPublicKeyMaterial)Obj;
							}
							// The secret is built by appending MPIs for d, p, q and the value
							// RSAInverseU computes from p and q. For example, MPIs of 258, 130,
							// 130 and 130 bytes land at offsets 0, 258, 388 and 518, for a
							// 648-byte secret.
							DSize = 0;
							Buff2 = SBPGPUtils.__Global.WriteMPInt(d);
							DLen = (Buff2 != null ? Buff2.Length : 0);
							SBUtils.__Global.SetLength(ref Secret, DLen);
							SBUtils.__Global.SBMove(Buff2, 0, Secret, DSize, DLen);
							DSize = DLen;
							Buff2 = SBPGPUtils.__Global.WriteMPInt(p);
							PLen = (Buff2 != null ? Buff2.Length : 0);
							SBUtils.__Global.SetLength(ref Secret, DSize + PLen);
							SBUtils.__Global.SBMove(Buff2, 0, Secret, DSize, PLen);
							DSize += PLen;
							Buff2 = SBPGPUtils.__Global.WriteMPInt(q);
							QLen = (Buff2 != null ? Buff2.Length : 0);
							SBUtils.__Global.SetLength(ref Secret, DSize + QLen);
							SBUtils.__Global.SBMove(Buff2, 0, Secret, DSize, QLen);
							DSize += QLen;
							Buff2 = SBPGPUtils.__Global.WriteMPInt(RSAInverseU(p, q));
							QInvLen = (Buff2 != null ? Buff2.Length : 0);
							SBUtils.__Global.SetLength(ref Secret, DSize + QInvLen);
							SBUtils.__Global.SBMove(Buff2, 0, Secret, DSize, QInvLen);
							DSize += QInvLen;
							SetSecretData(Secret);
							break;
						// Algorithm ids 4 and 5 are decoded as DSA key material. Only x goes into
						// the secret data, while p, q, g and y are taken from the public side.
						case 4:
						case 5:
							KM = new SBPublicKeyCrypto.TElDSAKeyMaterial();
							try
							{
								PLen = 0;
								QLen = 0;
								GLen = 0;
								YLen = 0;
								XLen = 0;
								(KM as SBPublicKeyCrypto.TElDSAKeyMaterial).DecodePrivateKey(Buff1, 0, DSize, ref p, 0, ref PLen, ref q, 0, ref QLen, ref g, 0, ref GLen, ref y, 0, ref YLen, ref x, 0, ref XLen);
								if ((PLen <= 0) || (QLen <= 0) || (GLen <= 0) || (YLen <= 0) || (XLen <= 0))
								{
									throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref p, PLen);
								SBUtils.__Global.SetLength(ref q, QLen);
								SBUtils.__Global.SetLength(ref g, GLen);
								SBUtils.__Global.SetLength(ref y, YLen);
								SBUtils.__Global.SetLength(ref x, XLen);
								if (!(KM as SBPublicKeyCrypto.TElDSAKeyMaterial).DecodePrivateKey(Buff1, 0, DSize, ref p, 0, ref PLen, ref q, 0, ref QLen, ref g, 0, ref GLen, ref y, 0, ref YLen, ref x, 0, ref XLen))
								{
									throw new SBBaseClasses.EElCertificateError("Invalid X.509 certificate");
								}
								SBUtils.__Global.SetLength(ref x, XLen);
								Secret = SBPGPUtils.__Global.WriteMPInt(x);
								SetSecretData(Secret);
							}
							finally
							{
								Obj = KM;
								SBUtils.__Global.FreeAndNil(ref Obj);
								KM = (SBPublicKeyCrypto.TElPublicKeyMaterial)Obj;
							}
							break;
						case 6:
							throw new SBPGPExceptions.EElPGPNotImplementedException("Internal exception {0}");
						default:
							throw new SBPGPExceptions.EElPGPUnsupportedAlgorithmException("Unknown Public Key algorithm");
					}
				}
				else
				{
					// Used when the private key cannot be extracted: the certificate's own key
					// material is imported with the timestamp, version and expiration copied
					// above.
					ImportKeyMaterial(Certificate.KeyMaterial, FKey.Timestamp, FKey.Version, FKey.Expires);
				}
				FReadOnly = true;
			}
			finally
			{
				ReleaseLock();
				SBUtils.__Global.ReleaseArrays(ref Buff1, ref Buff2, ref Secret);
				SBUtils.__Global.ReleaseArrays(ref n, ref p, ref e, ref q, ref qinv, ref g);
				SBUtils.__Global.ReleaseArrays(ref x, ref y, ref d, ref dp, ref dq);
			}
		}

		/// <summary>
		/// Parses the stream as a keyring and copies in only its first secret key. Further secret
		/// keys are ignored, and a keyring with no secret key raises an invalid-key exception.
		/// </summary>
		public virtual void LoadFromStream(Stream Stream)
		{
			TElPGPKeyring keyring = new TElPGPKeyring();
			try
			{
				keyring.Load(null, Stream, true);
				if (keyring.SecretCount > 0)
				{
					Assign(keyring.get_SecretKeys(0));
				}
				else
				{
					throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid PGP key data");
				}
			}
			finally
			{
				object Obj = keyring;
				SBUtils.__Global.FreeAndNil(ref Obj);
				keyring = (TElPGPKeyring)Obj;
			}
		}

		public void LoadFromFile(string Filename)
		{
			FileStream Stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				LoadFromStream(Stream);
			}
			finally
			{
				object Obj = Stream;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Stream = (FileStream)Obj;
			}
		}

		/// <summary>
		/// Writes the key by placing it in a temporary keyring that omits trust packets and uses
		/// this key's armor boundary and headers.
		/// </summary>
		public virtual void SaveToStream(Stream Stream, bool Armor = false)
		{
			byte ppBuf;
			string Str;
			string DateAsText;
			string UserName;
			byte[] Buffer = null;
			TElPGPKeyring KR;
			if ((FKey.EncryptedKey != null ? FKey.EncryptedKey.Length : 0) == 0)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Private key material is not exportable");
			}
			// Writes a plain-text listing before the armored data, but only for keys older than
			// version 4 with WriteOldPrefix and Armor both set. The line holds the bit count and
			// key ID, the creation date as yyyy/MM/dd, and the first user ID's name or Unknown.
			if ((WriteOldPrefix) && (FKey.Version < 4) && (Armor))
			{
				Str = "Type Bits/KeyID    Date       User ID\r\n";
				Str += "sec  ";
				if ((PublicKey != null) && (PublicKey.UserIDCount > 0))
				{
					UserName = PublicKey.get_UserIDs(0).Name;
				}
				else
				{
					UserName = "Unknown";
				}
				DateAsText = Timestamp.Date.ToString("yyyy/MM/dd");
				Str += BitsInKey.ToString() + "/" + SBPGPUtils.__Global.KeyID2Str(KeyID(), true);
				Str += " " + DateAsText + " " + UserName+ "\r\n\r\n";
				Buffer = SBUtils.__Global.BytesOfString(Str);
				Stream.Write(Buffer, 0, (Buffer != null ? Buffer.Length : 0));
				SBUtils.__Global.ReleaseString(ref Str);
				SBUtils.__Global.ReleaseString(ref UserName);
				SBUtils.__Global.ReleaseString(ref DateAsText);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			KR = new TElPGPKeyring();
			try
			{
				// WriteFlags is set to 0x1 while the keyring saves the key and is then set back to
				// the saved value.
				ppBuf = FWriteFlags;
				FWriteFlags = 0x1;
				KR.WriteTrust = false;
				KR.AddSecretKey(this);
				KR.ArmorBoundary = FArmorBoundary;
				KR.ArmorHeaders.Assign(FArmorHeaders);
				KR.Save(null, Stream, Armor);
			}
			finally
			{
				object Obj = KR;
				SBUtils.__Global.FreeAndNil(ref Obj);
				KR = (TElPGPKeyring)Obj;
			}
			FWriteFlags = ppBuf;
		}

		/// <summary>
		/// FileMode.Create overwrites an existing file. The read-only check runs before the file is
		/// opened, so a key with no data set does not leave an empty file behind.
		/// </summary>
		public void SaveToFile(string Filename, bool Armor = false)
		{
			FileStream Stream;
			if (!FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key data not set");
			}
			Stream = new FileStream(Filename, FileMode.Create);
			try
			{
				SaveToStream(Stream, Armor);
			}
			finally
			{
				object Obj = Stream;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Stream = (FileStream)Obj;
			}
		}

		/// <summary>
		/// Adds the user to the public key and certifies the stored entry at the returned index
		/// with this key. A user that is neither a user ID nor a user attribute is ignored, and the
		/// temporary signature is freed either way.
		/// </summary>
		public void BindUser(TElPGPCustomUser User)
		{
			int Trust;
			TElPGPSignature Sig = new TElPGPSignature();
			try
			{
				if (User is TElPGPUserID)
				{
					Trust = PublicKey.AddUserID(User as TElPGPUserID);
					DoBeforeSign(Sig, User);
					Sign((TElPGPCustomPublicKey)PublicKey, (TElPGPCustomUser)PublicKey.get_UserIDs(Trust), Sig, Sig.CertificationType);
					PublicKey.get_UserIDs(Trust).FReadOnly = true;
					PublicKey.get_UserIDs(Trust).AddSignature(Sig);
				}
				else if (User is TElPGPUserAttr)
				{
					Trust = PublicKey.AddUserAttr(User as TElPGPUserAttr);
					DoBeforeSign(Sig, User);
					Sign((TElPGPCustomPublicKey)PublicKey, (TElPGPCustomUser)(PublicKey.get_UserAttrs(Trust)), Sig, Sig.CertificationType);
					PublicKey.get_UserAttrs(Trust).FReadOnly = true;
					PublicKey.get_UserAttrs(Trust).AddSignature(Sig);
				}				
			}
			finally
			{
				object Obj = Sig;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Sig = (TElPGPSignature)Obj;
			}
		}

		/// <summary>
		/// Creates the primary key, a subkey with a binding signature, and a primary user ID
		/// self-certification, all under the lock and with the same password and expiration.
		/// Expires is a number of days: 365 becomes 31,536,000 seconds in the signatures.
		/// </summary>
		public void Generate(string Password, int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm, string UserName, int Expires = 0)
		{
			TElPGPSecretSubkey Subkey;
			TElPGPUserID UID;
			TElPGPSignature Sig;
			SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket FeaturesSP;
			object Obj;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (FReadOnly || FPublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
			AcquireLock();
			try
			{
				// Uses the subkey prepared by BeginGenerate if there is one. The field is cleared
				// because the finally below frees the subkey, and Destroy would otherwise free it
				// a second time.
				Subkey = (FGeneratedSubkey == null) ? new TElPGPSecretSubkey() : FGeneratedSubkey;
				FGeneratedSubkey = null;
				Generate(Password, KeyBits, KeyAlgorithm, false, Expires);
				try
				{
					// For subkey algorithm ids 18, 19 and 22, the subkey reuses the primary key's
					// curve when one is set.
					if ((FCurve != 0) && ((SubkeyAlgorithm == 18) || (SubkeyAlgorithm == 19) || (SubkeyAlgorithm == 22)))
					{
						Subkey.Curve = FCurve;
					}
					Subkey.Generate(Password, SubkeyBits, SubkeyAlgorithm, false, Expires);
					Sig = new TElPGPSignature();
					try
					{
						if ((Subkey.FKey.Version == 4) && (Expires != 0))
						{
							Sig.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
						}
						DoBeforeSign(Sig, Subkey.PublicKey);
						Sign(Subkey.PublicKey, Sig, (TElPGPSignature)null);
						// AddSubkey stores a copy of the signed subkey, so the local subkey can be
						// freed afterwards.
						Subkey.PublicKey.AddSignature(Sig);
						AddSubkey(Subkey);
					}
					finally
					{
						Obj = Sig;
						SBUtils.__Global.FreeAndNil(ref Obj);
						Sig = (TElPGPSignature)Obj;
					}
				}
				finally
				{
					Obj = Subkey;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Subkey = (TElPGPSecretSubkey)Obj;
				}
				Sig = new TElPGPSignature();
				UID = new TElPGPUserID();
				try
				{
					UID.Name = UserName;
					// Marks this user ID as primary with a hashed, critical subpacket.
					FeaturesSP = new SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket();
					FeaturesSP.Hashed = true;
					FeaturesSP.Critical = true;
					FeaturesSP.Primary = true;
					Sig.FSignature.Subpackets.Add(FeaturesSP);
					if ((PublicKey.FKey.Version == 4) && (Expires != 0))
					{
						Sig.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
					}
					DoBeforeSign(Sig, UID);
					Sign(PublicKey, UID, Sig, Sig.CertificationType);
					UID.AddSignature(Sig);
					PublicKey.AddUserID(UID);
				}
				finally
				{
					Obj = Sig;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Sig = (TElPGPSignature)Obj;
					Obj = UID;
					SBUtils.__Global.FreeAndNil(ref Obj);
					UID = (TElPGPUserID)Obj;
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Creates only a primary key and one self-certified user ID. With UseOldStyle, the
		/// default, the user ID and signature use the old packet format and carry no primary-user
		/// subpacket or expiration.
		/// </summary>
		public void Generate(string Password, int KeyBits, int KeyAlgorithm, string UserName, bool UseOldStyle = true, int Expires = 0)
		{
			TElPGPSignature Sig;
			TElPGPUserID UID;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (FReadOnly || FPublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
			Generate(Password, KeyBits, KeyAlgorithm, UseOldStyle, Expires);
			Sig = new TElPGPSignature();
			UID = new TElPGPUserID();
			try
			{
				UID.Name = UserName;
				if (!UseOldStyle)
				{
					SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket FeaturesSP = new SBPGPEntities.TElPGPPrimaryUserIDSignatureSubpacket();
					FeaturesSP.Hashed = true;
					FeaturesSP.Critical = true;
					FeaturesSP.Primary = true;
					Sig.FSignature.Subpackets.Add(FeaturesSP);
					if ((PublicKey.FKey.Version == 4) && (Expires != 0))
					{
						Sig.KeyExpirationTime = SBPGPUtils.__Global.ConvertDaysToSeconds(Expires);
					}
				}
				else
				{
					UID.FPacket.OldPacket = true;
					Sig.FSignature.OldPacket = true;
				}
				DoBeforeSign(Sig, UID);
				Sign(PublicKey, UID, Sig, Sig.CertificationType);
				UID.AddSignature(Sig);
				PublicKey.AddUserID(UID);
			}
			finally
			{
				object Obj = Sig;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Sig = (TElPGPSignature)Obj;
				Obj = UID;
				SBUtils.__Global.FreeAndNil(ref Obj);
				UID = (TElPGPUserID)Obj;
			}
		}

		/// <summary>
		/// Starts generating the primary key and then the subkey. If the subkey fails, it is freed
		/// and the primary generation is cancelled, so a later BeginGenerate can run. EndGenerate
		/// completes the work.
		/// </summary>
		public void BeginGenerate(int KeyBits, int KeyAlgorithm, int SubkeyBits, int SubkeyAlgorithm)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(2))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (FReadOnly || FPublicKey.FReadOnly)
			{
				throw new SBPGPExceptions.EElPGPKeyException("Cannot modify key");
			}
			// FGenerationKM is non-null while a generation is in progress.
			if (FGenerationKM != null)
			{
				throw new SBPGPExceptions.EElPGPInvalidOperationException("Key is already being generated");
			}
			BeginGenerate(KeyBits, KeyAlgorithm);
			try
			{
				try
				{
					FGeneratedSubkey = new TElPGPSecretSubkey();
					FGeneratedSubkey.BeginGenerate(SubkeyBits, SubkeyAlgorithm);
				}
				catch (Exception)
				{
					object Obj = FGeneratedSubkey;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FGeneratedSubkey = (TElPGPSecretSubkey)Obj;
					throw;
				}
			}
			catch (Exception)
			{
				CancelGeneration();
				throw;
			}
		}

		/// <summary>
		/// Completes a generation begun by BeginGenerate, choosing the subkey form of Generate when
		/// a subkey was prepared. Without a prior BeginGenerate, it throws.
		/// </summary>
		public void EndGenerate(string Password, string UserName, int Expires = 0, bool UseOldFormat = false)
		{
			if (FGenerationKM != null)
			{
				if (FGeneratedSubkey == null)
				{
					Generate(Password, FGenerationBits, FGenerationAlgorithm, UserName, UseOldFormat, Expires);
				}
				else
				{
					Generate(Password, FGenerationBits, FGenerationAlgorithm, FGeneratedSubkey.FGenerationBits, FGeneratedSubkey.FGenerationAlgorithm, UserName, Expires);
				}
			}
			else
			{
				throw new SBPGPExceptions.EElPGPKeyException("Key is not being generated, use BeginGenerate() method");
			}
		}

		/// <summary>
		/// Returns the index of the stored subkey. A subkey that matches an existing one through
		/// Compare updates that entry and returns its index; otherwise a copy linked to this key
		/// and its public key is appended. Keys of version 2 or 3 cannot take subkeys.
		/// </summary>
		public int AddSubkey(TElPGPSecretSubkey Subkey)
		{
			int result = default;
			TElPGPSecretSubkey nSubkey;
			int i;
			result = -1;
			if ((FKey.Version == 3) || (FKey.Version == 2))
			{
				throw new SBPGPExceptions.EElPGPInvalidKeyException("Invalid key version");
			}
			if (IsValidSubkey(Subkey))
			{
				for (i = 0; i <= SubkeyCount - 1; i++)
				{
					if (Subkey.Compare(this[i]))
					{
						this[i].Update(Subkey);
						result = i;
						return result;
					}
				}
				nSubkey = new TElPGPSecretSubkey();
				nSubkey.Assign(Subkey);
				nSubkey.FSupkey = this;
				nSubkey.PublicKey.FSupkey = PublicKey;
				SyncImplicitProps();
				result = FSubkeys.Add(nSubkey);
				nSubkey = null;
			}
			return result;
		}

		/// <summary>
		/// Prepares the primary key first, then each subkey.
		/// </summary>
		public override void PrepareForSigning(bool MultiUse=false)
		{
			int i;
			base.PrepareForSigning(MultiUse);
			for (i = 0; i <= SubkeyCount - 1; i++)
			{
				this[i].PrepareForSigning(MultiUse);
			}
		}

		public override void CancelPreparation()
		{
			int i;
			base.CancelPreparation();
			for (i = 0; i <= SubkeyCount - 1; i++)
			{
				this[i].CancelPreparation();
			}
		}

		public override bool AsyncOperationFinished()
		{
			bool result = default;
			int i;
			// True only when the primary key and every subkey report finished, and with no subkeys
			// it equals the base result. The && stops calling subkeys once one reports false.
			result = base.AsyncOperationFinished();
			for (i = 0; i <= SubkeyCount - 1; i++)
			{
				result = result && this[i].AsyncOperationFinished();
			}
			return result;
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

		public SBStringList.TElStringList ArmorHeaders
		{
			get
			{

				return FArmorHeaders;
			}
		}

		/// <summary>
		/// Out-of-range indexes return null rather than throwing.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Subkeys")]
		public TElPGPSecretSubkey this[int Index]
		{
			get
			{
				return GetSubkeys(Index);
			}
		}

		public int SubkeyCount
		{
			get
			{
				return GetSubkeyCount();
			}
		}

		/// <summary>
		/// Null if FPublicKey is not a TElPGPPublicKey, because of the as cast.
		/// </summary>
		public TElPGPPublicKey PublicKey
		{
			get
			{
				return GetPublicKey();
			}
		}

		public byte WriteFlags
		{
			get
			{

				return FWriteFlags;
			}
			set
			{

				FWriteFlags = value;
			}
		}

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

		/// <summary>
		/// Handlers are chained with Delegate.Combine, and DoBeforeSign calls them all before each
		/// signature is made.
		/// </summary>
		public event TSBPGPBeforeSignEvent OnBeforeSign
		{
			add
			{
				FOnBeforeSign = Delegate.Combine(FOnBeforeSign, value) as TSBPGPBeforeSignEvent;
			}

			remove
			{
				FOnBeforeSign = Delegate.Remove(FOnBeforeSign, value) as TSBPGPBeforeSignEvent;
			}
		}
	}
}
