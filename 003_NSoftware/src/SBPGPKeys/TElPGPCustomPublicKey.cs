/*
 * Holds a PGP public key packet entity together with its certifying signatures, trust data, a
 * cached key ID and fingerprint, and optional cryptographic key material, and checks signatures
 * made by this key over key, user and signature packets. Each verification method first checks its
 * preconditions. It then captures packet bytes by pointing an entity's FOnWrite at
 * WritePacketData, which appends to the shared FPacketData buffer, hashes those bytes, and passes
 * the hash state to the Verify(mdProvider, Signature) overload. CalculateKeyID derives the key ID
 * and fingerprint lazily through the same capture path and caches them until ImportKeyMaterial
 * rewrites the packet. Most mutating and hashing steps run under the write lock taken by
 * AcquireLock and released by ReleaseLock, which must always be paired.
 */
using SBBaseClasses;
using SBHashFunction;
using SBLists;
using SBPGPEntities;
using SBPGPExceptions;
using SBPGPMD;
using SBPGPUtils;
using SBPublicKeyCrypto;
using SBSharedResource;
using SBTypes;
using SBUtils;
using System;

namespace SBPGPKeys
{
	/// <summary>
	/// Represents a PGP public key.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElPGPCustomPublicKey : TSBDisposableBase
	{
		/// <summary>
		/// Owned list of TElPGPSignature copies; AddSignature inserts copies, and ClearSignatures
		/// and Destroy free each entry before clearing or freeing the list.
		/// </summary>
		protected internal SBLists.TSBDisposableObjectList FSignatures;
		/// <summary>
		/// Write callback installed on an entity while it saves; it appends Size bytes from Buffer
		/// starting at Index to the end of FPacketData. For example, with 10 bytes already held and
		/// Size 5, the buffer grows to 15 and the new bytes land at offsets 10 to 14, so successive
		/// Save calls accumulate into one stream.
		/// </summary>
		internal void WritePacketData(object Sender, object UserData, byte[] Buffer, int Index, int Size)
		{
			// Takes the lock itself, so the append also works when Save is called from outside the
			// locked verification paths.
			AcquireLock();
			try
			{
				// A null buffer counts as length 0, so the first write after a reset starts at
				// offset 0.
				int len = FPacketData == null ? 0 : FPacketData.Length;
				SBUtils.__Global.SetLength(ref FPacketData, len + Size);
				SBUtils.__Global.SBMove(Buffer, Index, FPacketData, len, Size);
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Mirror of the entity's OldPacket flag; SetUseOldPackets keeps the two in step.
		/// </summary>
		internal bool FUseOldPackets;
		internal TElPGPCustomSecretKey FSecretKey;
		/// <summary>
		/// Scratch buffer shared by CalculateKeyID and every verification method; each of them
		/// resets it to length 0 before capturing, so its content is only meaningful inside one
		/// such call.
		/// </summary>
		internal byte[] FPacketData;
		/// <summary>
		/// Exposed through Enabled; it starts true and is copied by Assign, and nothing in this
		/// class reads it otherwise.
		/// </summary>
		internal bool FEnabled;
		/// <summary>
		/// Explicit hash algorithm set through KeyHashAlgorithm; -1 means none was set, in which
		/// case GetKeyHashAlgorithm derives one from the key parameters.
		/// </summary>
		internal int FKeyHashAlgorithm;

		/// <summary>
		/// The key packet itself; indexing it with [i] yields its MPI fields as raw byte arrays
		/// that still include their 2-byte bit-count header.
		/// </summary>
		protected internal TElPGPPublicKeyEntity FKey;
		protected internal TElPGPTrust FTrust;
		/// <summary>
		/// Guards the lazy computation in KeyID and KeyFP; it is set only when CalculateKeyID
		/// recognizes the packet version, and cleared again when ImportKeyMaterial rebuilds the
		/// packet.
		/// </summary>
		protected internal bool FKeyIDCalculated;
		/// <summary>
		/// Set true once ImportKeyMaterial has filled the packet; every verification method refuses
		/// to run while it is false.
		/// </summary>
		protected internal bool FReadOnly;
		/// <summary>
		/// Always 8 bytes, because CalculateKeyID copies into it without resizing; Assign shares
		/// the array reference with the source key rather than copying it.
		/// </summary>
		protected internal byte[] FKeyID;
		/// <summary>
		/// Fingerprint bytes: 16 for version 2 and 3 keys (MD5), 20 for version 4 keys (SHA-1),
		/// empty for any other version.
		/// </summary>
		protected internal byte[] FKeyFP;

		/// <summary>
		/// (For advanced users only.) Contains a prepared key material, as returned by ExportKeyMaterial, prepared for an encryption operation.  To prepare a key material, use PrepareForEncryption method.
		/// </summary>
		protected internal TElPublicKeyMaterial FPreparedKM;
		/// <summary>
		/// Indicates if the prepared key material is destroyed after a single use.
		/// </summary>
		protected internal bool FDestroyPreparedKM;
		/// <summary>
		/// Material set by ImportKeyMaterial or cloned by Assign; this object owns it and frees it
		/// before replacing it and in Destroy.
		/// </summary>
		protected internal TElPublicKeyMaterial FKeyMaterial;
		/// <summary>
		/// Write lock behind AcquireLock and ReleaseLock; it is freed last in Destroy.
		/// </summary>
		protected internal TElSharedResource FLock;
		/// <summary>
		/// Creation time of the signature whose key expiration was last applied; the OA date 0
		/// value set by the constructor means no such signature has been seen yet.
		/// </summary>
		protected internal DateTime FLastCreationTime;
		protected internal object FTag;

		/// <summary>
		/// Computes the key ID and fingerprint for the packet version and caches them in FKeyID and
		/// FKeyFP. It is called lazily by KeyID and KeyFP, which check FKeyIDCalculated first.
		/// </summary>
		protected internal void CalculateKeyID()
		{
			int i, mpIntSize;
			TElHashFunction mdProvider = null;
			byte[] md;
			TSBPGPWriteEvent oldOnWrite;

			AcquireLock();
			md = null;
			try
			{
				md = SBUtils.__Global.EmptyArray();

				// For version 2 and 3 keys the ID is the last 8 bytes of the first MPI, and the
				// fingerprint is MD5 over the bodies of the first two MPIs.
				if (FKey.Version == 3 || FKey.Version == 2)
				{
					// key id is 'low'-64 bits of first MPI
					mpIntSize = SBPGPUtils.__Global.MPIntSize(FKey[0], 0, FKey[0] == null ? 0 : FKey[0].Length);
					// Rejects a first MPI whose total size, header included, is under 64 bytes.
					// This guarantees that the 8-byte tail copy below stays inside the array.
					if (mpIntSize < 64)
						throw new EElPGPInvalidKeyException("Invalid PGP key data");
					// Copies the last 8 bytes of the MPI. For example, a 1024-bit modulus gives an
					// MPI size of 130 (2 header bytes plus 128), so bytes 122 to 129 become the
					// key ID.
					SBUtils.__Global.SBMove(FKey[0], mpIntSize - 8, FKeyID, 0, 8);

					// calculating key fingerprint
					SBPGPMD.__Global.MDInitialize(ref mdProvider, SBPGPMD.Const.SB_PGPMD_MD5);
					// Hashes MPIs 0 and 1 in order, skipping each 2-byte bit-count header by
					// starting at offset 2 with length size minus 2.
					for (i = 0; i <= 1; i++)
					{
						mdProvider.Update(FKey[i], 2, SBPGPUtils.__Global.MPIntSize(FKey[i], 0, FKey[i] == null ? 0 : FKey[i].Length) - 2);
					}
					md = SBPGPMD.__Global.MDFinalize(ref mdProvider);
					SBUtils.__Global.SetLength(ref FKeyFP, md == null ? 0 : md.Length);
					SBUtils.__Global.SBMove(md, 0, FKeyFP, 0, md == null ? 0 : md.Length);

					FKeyIDCalculated = true;
				}
				else if (FKey.Version == 4)
				{
					// For version 4 keys the packet is serialized into FPacketData by redirecting
					// the entity's write callback. The fingerprint is SHA-1 over the captured
					// bytes, and the key ID is the last 8 bytes of that fingerprint.
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					// Saves the caller's handler so that output produced during Save reaches only
					// WritePacketData, then puts the handler back afterwards.
					oldOnWrite = FKey.FOnWrite;
					FKey.FOnWrite = this.WritePacketData;
					FKey.WriteFlags = 3;
					FKey.Save(null, null);
					FKey.WriteFlags = 0;
					FKey.FOnWrite = oldOnWrite;

					SBPGPMD.__Global.MDInitialize(ref mdProvider, SBPGPMD.Const.SB_PGPMD_SHA1);
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
					md = SBPGPMD.__Global.MDFinalize(ref mdProvider);
					SBUtils.__Global.SetLength(ref FKeyFP, md == null ? 0 : md.Length);
					SBUtils.__Global.SBMove(md, 0, FKeyFP, 0, md == null ? 0 : md.Length);

					// A SHA-1 fingerprint has 20 bytes, so copying from offset 12 takes its final
					// 8 bytes as the key ID.
					SBUtils.__Global.SBMove(FKeyFP, (20 - 8), FKeyID, 0, 8);

					FKeyIDCalculated = true;
				}
				else
				{
					// An unrecognized version leaves a zeroed ID and an empty fingerprint, and
					// FKeyIDCalculated stays false, so the next KeyID or KeyFP call runs the
					// computation again.
					SBUtils.__Global.ZeroMemory(FKeyID);
					SBUtils.__Global.SetLength(ref FKeyFP, 0);
				}
			}
			finally
			{
				ReleaseLock();
				SBUtils.__Global.ReleaseArray(ref md);
			}
		}

		protected internal bool IsValidSignature(TElPGPSignature Signature)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Returns true only when both keys have the same runtime type, algorithm, key ID and
		/// fingerprint. For ECDH and ECDSA keys the curve OID must also match, and every public MPI
		/// must be byte-for-byte equal. A null Source returns false.
		/// </summary>
		protected internal bool Compare(TElPGPCustomPublicKey Source)
		{
			int i, len;

			byte[] skid = new byte[8];
			byte[] kid = new byte[8];

			bool result = false;

			if (Source == null)
				return result;

			// The type test uses the full type name, so a primary key and a subkey carrying the
			// same packet never compare equal.
			if (GetType().FullName != Source.GetType().FullName)
				return result;

			if (PublicKeyAlgorithm != Source.PublicKeyAlgorithm)
				return result;

			skid = KeyID();
			kid = Source.KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(skid, kid))
				return result;

			if (!SBPGPUtils.__Global.CompareKeyFP(KeyFP(), Source.KeyFP()))
				return result;

			if ((PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDH
				|| PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA)
				&& !SBUtils.__Global.CompareMem(FKey.CurveOID, Source.FKey.CurveOID))
				return result;

			// AlgorithmMPIntsPublic gives the number of public MPIs to compare for this algorithm.
			// Null fields count as length 0, so two absent fields match.
			for (i = 0; i <= SBPGPUtils.__Global.AlgorithmMPIntsPublic(PublicKeyAlgorithm) - 1; i++)
			{
				len = FKey[i] == null ? 0 : FKey[i].Length;
				if (len != (Source.FKey[i] == null ? 0 : Source.FKey[i].Length))
					return result;
				if (len > 0 && !SBUtils.__Global.CompareMem(FKey[i], 0, Source.FKey[i], 0, len))
					return result;
			}

			result = true;
			return result;
		}

		/// <summary>
		/// Merges another copy of the same key into this one. A nonzero expiration overrides ours,
		/// each signature goes through AddSignature (which updates duplicates rather than adding
		/// them twice), and trust is copied only when the source has nonzero trust flags.
		/// </summary>
		protected internal virtual void Update(TElPGPCustomPublicKey Source)
		{
			int i;
			if (Source.Expires != 0)
				Expires = Source.Expires;
			for (i = 0; i <= Source.SignatureCount - 1; i++)
				AddSignature(Source[i]);
			if (Source.FTrust.FTrust.Flags != 0)
				FTrust.Assign(Source.FTrust);
		}

		/// <summary>
		/// Applies the key expiration from Sig only when Sig carries a nonzero expiration and is
		/// newer than the last signature applied, or when none has been applied yet. An older
		/// signature therefore cannot override a newer one. The value is stored in seconds and
		/// converted to days for Expires.
		/// </summary>
		protected internal void RefreshKeyExpirationTime(TElPGPSignature Sig)
		{
			if ((FLastCreationTime == SBUtils.__Global.DateTimeFromOADate(0) || SBUtils.__Global.DateTimeCompare(FLastCreationTime, Sig.CreationTime) < 0) &&
				Sig.KeyExpirationTime != 0)
			{
				Expires = SBPGPUtils.__Global.ConvertSecondsToDays(Sig.KeyExpirationTime);
				FLastCreationTime = Sig.CreationTime;
			}
		}

		protected internal virtual void ClearLists()
		{
			ClearSignatures();
		}

		protected internal int GetSignatureCount()
		{
			int result = FSignatures.Count;
			return result;
		}

		protected internal DateTime GetTimeStamp()
		{
			DateTime result = FKey.Timestamp;
			return result;
		}

		protected internal void SetTimeStamp(DateTime TimeStamp)
		{
			FKey.Timestamp = TimeStamp;
		}

		protected internal int GetExpires()
		{
			int result = FKey.Expires;
			return result;
		}

		protected internal void SetExpires(int Expires)
		{
			FKey.Expires = Expires;
		}

		protected internal int GetPublicKeyAlgorithm()
		{
			int result = FKey.PublicKeyAlgorithm;
			return result;
		}

		/// <summary>
		/// Returns the bit length of the first MPI for RSA, DSA and ElGamal keys, and the curve
		/// size for elliptic curve keys. Any other algorithm throws EElPGPNotImplementedException.
		/// </summary>
		protected internal int GetBitsInKey()
		{
			int result;
			switch (FKey.PublicKeyAlgorithm)
			{
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA_SIG_ONLY:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA_ENCRYPT_ONLY:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_DSA:
					result = SBPGPUtils.__Global.MPIntBitCount(FKey[0]);
					break;

				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDH:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_EDDSA:
					result = SBPGPUtils.__Global.BitsInPGPCurve(Curve);
					break;

				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL:
				case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL_ENCRYPT_ONLY:
					result = SBPGPUtils.__Global.MPIntBitCount(FKey[0]);
					break;

				default:
					throw new EElPGPNotImplementedException("Not implemented");
			}
			return result;
		}

		protected internal int GetVersion()
		{
			int result = FKey.Version;
			return result;
		}

		/// <summary>
		/// True as soon as any stored signature is a key or subkey revocation. Only the signature
		/// class is examined here; the signature itself is not verified.
		/// </summary>
		protected internal virtual bool GetRevoked()
		{
			int i;
			bool result = false;
			for (i = 0; i <= SignatureCount - 1; i++)
			{
				if (this[i].IsKeyRevocation() || this[i].IsSubkeyRevocation())
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the explicit value when one was set. Otherwise it derives a hash from the key:
		/// for DSA from the byte size of q, for ECDSA from the curve, and SHA-512 for EdDSA. Any
		/// other case returns -1. The derived value is not stored back.
		/// </summary>
		protected internal int GetKeyHashAlgorithm()
		{
			int parameter;

			int result = FKeyHashAlgorithm;
			if (result != -1)
				return result;

			if (FKey.PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_DSA)
			{
				parameter = FKey.DSAPublicGroupOrder == null ? 0 : FKey.DSAPublicGroupOrder.Length;
				// Subtracts the 2-byte MPI header to get q's length in bytes. For example, a
				// 256-bit q yields 32, which selects SHA-256; exactly 20 selects SHA-1. A q longer
				// than 64 bytes leaves the result at -1.
				parameter = SBPGPUtils.__Global.MPIntSize(FKey.DSAPublicGroupOrder, 0, parameter) - 2;
				if (parameter == 20)
					result = SBPGPMD.Const.SB_PGPMD_SHA1;
				else if (parameter <= 28)
					result = SBPGPMD.Const.SB_PGPMD_SHA224;
				else if (parameter <= 32)
					result = SBPGPMD.Const.SB_PGPMD_SHA256;
				else if (parameter <= 48)
					result = SBPGPMD.Const.SB_PGPMD_SHA384;
				else if (parameter <= 64)
					result = SBPGPMD.Const.SB_PGPMD_SHA512;
			}
			else if (FKey.PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA)
			{
				parameter = SBPGPUtils.__Global.PGPCurveByOID(FKey.CurveOID);
				result = SBPGPUtils.__Global.HashAlgorithmByPGPCurve(parameter);
			}
			else if (FKey.PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_EDDSA)
			{
				result = SBPGPMD.Const.SB_PGPMD_SHA512;
			}

			return result;
		}

		/// <summary>
		/// Bit length of the DSA group order q; 0 for every other algorithm.
		/// </summary>
		protected internal int GetQBits()
		{
			int result = 0;
			if (PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_DSA)
				result = SBPGPUtils.__Global.MPIntBitCount(FKey.DSAPublicGroupOrder);
			return result;
		}

		/// <summary>
		/// Maps the curve OID to a curve number for ECDH and ECDSA keys, and returns the fixed
		/// value 4 for EdDSA keys; 0 otherwise.
		/// </summary>
		protected internal virtual int GetCurve()
		{
			int result = 0;
			if (PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDH || PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA)
				result = SBPGPUtils.__Global.PGPCurveByOID(FKey.CurveOID);
			else if (PublicKeyAlgorithm == SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_EDDSA)
				result = 4;
			return result;
		}

		/// <summary>
		/// Sets both the local flag and the entity's OldPacket, so that later saves of the packet
		/// use the matching header style.
		/// </summary>
		protected internal void SetUseOldPackets(bool Value)
		{
			FUseOldPackets = Value;
			FKey.OldPacket = Value;
		}


		/// <summary>
		/// Assigns the property values of the passed component to the current ones.
		/// </summary>
		/// <param name="Source">Key to assign the properties from.</param>
		public virtual void Assign(TElPGPCustomPublicKey Source)
		{
			// The parameter is already typed as TElPGPCustomPublicKey, so this throws only when
			// Source is null.
			if (!((Source as TElPGPCustomPublicKey) != null))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");

			// Copies packet, cached ID state, trust, flags and key material. Signatures are not
			// copied.
			FKey.Assign(Source.FKey);
			FKeyIDCalculated = Source.FKeyIDCalculated;
			// The key ID and fingerprint arrays are shared by reference with Source, not
			// duplicated.
			FKeyID = Source.FKeyID;
			FKeyFP = Source.FKeyFP;
			FTrust.Assign(Source.FTrust);
			FReadOnly = Source.FReadOnly;
			FKeyHashAlgorithm = Source.FKeyHashAlgorithm;
			FEnabled = Source.FEnabled;

			// The current material is freed before the source's is cloned, so this object never
			// keeps a stale material after Assign.
			if (null != FKeyMaterial)
			{
				object temp = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref temp);
				FKeyMaterial = (TElPublicKeyMaterial)temp;
			}

			if (null != Source.FKeyMaterial)
			{
				FKeyMaterial = (TElPublicKeyMaterial)(Source.FKeyMaterial.Clone());
			}
		}

		/// <summary>
		/// Assigns the property values of the current key to another one.
		/// </summary>
		/// <param name="Dest">Key to assign the properties to.</param>
		public virtual void AssignTo(TElPGPCustomPublicKey Dest)
		{
			// Throws only when Dest is null; the work is delegated to Dest.Assign.
			if (!((Dest as TElPGPCustomPublicKey) != null))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			Dest.Assign(this);
		}

		/// <summary>
		/// Adds a signature to the key.
		/// </summary>
		/// <param name="Signature">Signature to add.</param>
		/// <returns>Index of the item added (or that is associated with the added item).</returns>
		public int AddSignature(TElPGPSignature Signature)
		{
			// Looks for a stored signature that Compare reports equal to the new one. If found,
			// that stored entry is updated from the argument and its index returned. Otherwise a
			// new copy is added and its list index returned. The argument itself is never stored,
			// so the caller keeps ownership of it. The result is -1 only when IsValidSignature
			// rejects the signature.
			TElPGPSignature Item;
			int i;
			bool found;
			int result = -1;
			AcquireLock();
			try
			{
				if (IsValidSignature(Signature))
				{
					found = false;
					for (i = 0; i <= FSignatures.Count - 1; i++)
					{
						if (Signature.Compare(this[i]))
						{
							this[i].Update(Signature);
							result = i;
							found = true;
							break;
						}
					}
					if (!found)
					{
						Item = new TElPGPSignature();
						Item.Assign(Signature);
						result = FSignatures.Add(Item);
					}
				}
			}
			finally
			{
				ReleaseLock();
			}
			return result;
		}

		/// <summary>
		/// Removes a valid key signature.
		/// </summary>
		/// <param name="Index">The index of the signature within valid key signature list being removed.</param>
		/// <returns>If true, the signature has been found and removed successfully, otherwise false.</returns>
		public bool RemoveSignature(int Index)
		{
			// Out-of-range indexes return false rather than throwing. This overload does not take
			// the lock itself.
			bool result = Index >= 0 && Index < FSignatures.Count;
			if (result)
				FSignatures.RemoveAt(Index);
			return result;
		}

		/// <summary>
		/// Removes a valid key signature.
		/// </summary>
		/// <param name="Signature">An instance of TElPGPSignature, the valid signature is removed.</param>
		/// <returns>If true, the signature has been found and removed successfully, otherwise false.</returns>
		public bool RemoveSignature(TElPGPSignature Signature)
		{
			AcquireLock();
			try
			{
				// IndexOf matches by reference, and AddSignature stores copies. To remove a
				// signature, pass the instance obtained from the indexer, not the one originally
				// given to AddSignature; otherwise the index is -1 and the method returns false.
				int signIndex = FSignatures.IndexOf(Signature);
				return RemoveSignature(signIndex);
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Removes all certifying signatures from the key.
		/// </summary>
		public void ClearSignatures()
		{
			int i;
			AcquireLock();
			try
			{
				// Each signature is freed before the list is cleared, because the list holds the
				// only references to these copies.
				for (i = 0; i <= FSignatures.Count - 1; i++)
				{
					if ((object)FSignatures[i] != null)
					{
						(FSignatures[i] as TElPGPSignature).Free();
					}
				}
				FSignatures.Clear();
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Verifies a key signature of the known type (class 0x10..0x13).
		/// </summary>
		/// <param name="PublicKey">Public key the signature of which should be verified.</param>
		/// <param name="User">User the signature of whom is being checked.</param>
		/// <param name="Signature">Signature being checked.</param>
		public bool Verify(TElPGPCustomPublicKey PublicKey, TElPGPCustomUser User, TElPGPSignature Signature)
		{
			// Verifies a user certification of classes 0x10 to 0x13 made by this key.
			// Preconditions are checked in order: this key is filled, the signature is filled, the
			// class is accepted, and the signer key ID equals this key's ID. A failed check throws
			// rather than returning false.
			TElPGPEntity Pkt;
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			switch (Signature.FSignature.SignatureClass)
			{
				case SBPGPConsts.Const.SB_PGP_SIGCLASS_GENERIC_USER_CERT:
				case SBPGPConsts.Const.SB_PGP_SIGCLASS_PERSONAL_USER_CERT:
				case SBPGPConsts.Const.SB_PGP_SIGCLASS_CASUAL_USER_CERT:
				case SBPGPConsts.Const.SB_PGP_SIGCLASS_POSITIVE_USER_CERT:
					break;

				default:
					throw new EElPGPInvalidSignatureException("Invalid signature type");
			}

			sigKeyID = Signature.SignerKeyID();
			keyID = this.KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{

				// Version 4 hashes the serialized key packet of PublicKey, then clears the buffer
				// and hashes the serialized user packet. Both packets are written with WriteFlags
				// 3.
				if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					Pkt = PublicKey.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					// Only user ID and user attribute objects are accepted as the user; anything
					// else throws after the key bytes have already been hashed.
					if ((User as TElPGPUserID) != null)
						Pkt = (User as TElPGPUserID).FPacket;
					else if ((User as TElPGPUserAttr) != null)
						Pkt = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_3 || Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_2)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					Pkt = PublicKey.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					if ((User as TElPGPUserID) != null)
						Pkt = (User as TElPGPUserID).FPacket;
					else if ((User as TElPGPUserAttr) != null)
						Pkt = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 1;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			finally
			{
				ReleaseLock();
			}

			// The hash state carries the signed data; the overload taking mdProvider does the
			// final comparison against the signature.
			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies a key signature of the known type (class 0X18..0X19).
		/// </summary>
		/// <param name="Key">Public key binded to the main key.</param>
		/// <param name="Signature">Signature being checked.</param>
		public bool Verify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			// Verifies a binding signature of class 0x18 or 0x19. It hashes this key's packet
			// followed by Key's packet, both captured into the same buffer and hashed in one
			// Update. The order matters because the hash covers the concatenation.
			TElPGPEntity Pkt;
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			switch (Signature.FSignature.SignatureClass)
			{
				case SBPGPConsts.Const.SB_PGP_SIGCLASS_SUBKEY_BINDING:
				case 0x19:
					break;

				default:
					throw new EElPGPInvalidSignatureException("Invalid signature type");
			}

			sigKeyID = Signature.SignerKeyID();
			keyID = KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);

				SBUtils.__Global.SetLength(ref FPacketData, 0);
				Pkt = FKey;
				oldOnWrite = Pkt.FOnWrite;
				Pkt.FOnWrite = this.WritePacketData;
				Pkt.WriteFlags = 3;
				Pkt.Save(null, null);
				Pkt.WriteFlags = 0;
				Pkt.FOnWrite = oldOnWrite;

				Pkt = Key.FKey;
				oldOnWrite = Pkt.FOnWrite;
				Pkt.FOnWrite = this.WritePacketData;
				Pkt.WriteFlags = 3;
				Pkt.Save(null, null);
				Pkt.WriteFlags = 0;
				Pkt.FOnWrite = oldOnWrite;
				mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies a signature of class 0x40.
		/// </summary>
		/// <param name="Signature">Signature to validate.</param>
		public bool Verify(TElPGPSignature Signature)
		{
			// Verifies a class 0x40 signature. No packet bytes are hashed here: the hash is only
			// initialized for signature versions 2 to 4, and any other version throws.
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 0x40)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			sigKeyID = Signature.SignerKeyID();
			keyID = KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
				throw new EElPGPUserException("Key does not match signature");

			if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_2 ||
				Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_3 ||
				Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
				SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
			else
				throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies a certification for a certification (class 0x50).
		/// </summary>
		/// <param name="SubjectSignature">Certification inside which the signature is stored.</param>
		/// <param name="Signature">Signature to validate.</param>
		public bool Verify(TElPGPSignature SubjectSignature, TElPGPSignature Signature)
		{
			// Verifies a class 0x50 signature over another signature. Version 4 serializes
			// SubjectSignature with WriteFlags 7, while versions 2 and 3 use WriteFlags 3. In both
			// cases the captured bytes are hashed once.
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != 0x50)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			sigKeyID = Signature.SignerKeyID();
			keyID = KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{

				if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);

					TSBPGPWriteEvent oldOnWrite = SubjectSignature.FSignature.FOnWrite;
					SubjectSignature.FSignature.FOnWrite = this.WritePacketData;
					SubjectSignature.FSignature.WriteFlags = 7;
					SubjectSignature.FSignature.Save(null, null);
					SubjectSignature.FSignature.WriteFlags = 0;
					SubjectSignature.FSignature.FOnWrite = oldOnWrite;

					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_3 || Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_2)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);

					TSBPGPWriteEvent oldOnWrite = SubjectSignature.FSignature.FOnWrite;
					SubjectSignature.FSignature.FOnWrite = this.WritePacketData;
					SubjectSignature.FSignature.WriteFlags = 3;
					SubjectSignature.FSignature.Save(null, null);
					SubjectSignature.FSignature.WriteFlags = 0;
					SubjectSignature.FSignature.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies key signature of class 0x1f.
		/// </summary>
		/// <param name="Key">Public key used to validate the subject of the signature.</param>
		/// <param name="Signature">Signature to validate.</param>
		public bool DirectVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			// Verifies a class 0x1F direct-key signature over Key's packet. Only version 4
			// signatures are accepted; other versions throw EElPGPInvalidArgException. The key ID
			// check is done inside the lock here.
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != SBPGPConsts.Const.SB_PGP_SIGCLASS_DIRECT_KEY)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				sigKeyID = Signature.SignerKeyID();
				keyID = KeyID();
				if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
					throw new EElPGPUserException("Key does not match signature");

				if (Signature.FSignature.Version != SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
					throw new EElPGPInvalidArgException("Invalid parameter");

				SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				oldOnWrite = Key.FKey.FOnWrite;
				Key.FKey.FOnWrite = this.WritePacketData;
				Key.FKey.WriteFlags = 3;
				Key.FKey.Save(null, null);
				Key.FKey.WriteFlags = 0;
				Key.FKey.FOnWrite = oldOnWrite;
				mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies key revocation self-signature.
		/// </summary>
		/// <param name="Key">Public key being revoked.</param>
		/// <param name="Signature">Revocation signature.</param>
		public bool RevocationVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			// Verifies a key or subkey revocation. The expected class is chosen from Key's runtime
			// type: a primary key requires a key revocation and a subkey requires a subkey
			// revocation. Any other type throws.
			TElPGPEntity Pkt;
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;
			int classValue;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if ((Key as TElPGPPublicKey) != null)
				classValue = SBPGPConsts.Const.SB_PGP_SIGCLASS_KEY_REVOCATION;
			else if ((Key as TElPGPPublicSubkey) != null)
				classValue = SBPGPConsts.Const.SB_PGP_SIGCLASS_SUBKEY_REVOCATION;
			else
				throw new EElPGPUserException("Invalid parameter");

			if (Signature.FSignature.SignatureClass != classValue)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				sigKeyID = Signature.SignerKeyID();
				keyID = KeyID();
				if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
					throw new EElPGPUserException("Key does not match signature");

				// For a version 4 subkey revocation, the primary key packet (Supkey) is captured
				// before the subkey packet, so the hash covers both in that order. For a primary
				// key only its own packet is captured.
				if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					if ((Key as TElPGPPublicSubkey) != null)
					{
						Pkt = ((Key as TElPGPPublicSubkey).Supkey).FKey;
						oldOnWrite = Pkt.FOnWrite;
						Pkt.FOnWrite = this.WritePacketData;
						Pkt.WriteFlags = 3;
						Pkt.Save(null, null);
						Pkt.WriteFlags = 0;
						Pkt.FOnWrite = oldOnWrite;
					}
					Pkt = Key.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_3 || Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_2)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					Pkt = Key.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies a revocation to a key signature of the user ID (class 0X30).
		/// </summary>
		/// <param name="Key">Public key that the signature is checked for.</param>
		/// <param name="User">User the signature of whom is being checked (User ID or User Attribute).</param>
		/// <param name="Signature">Signature being checked.</param>
		public bool RevocationVerify(TElPGPCustomPublicKey Key, TElPGPCustomUser User, TElPGPSignature Signature)
		{
			// Verifies a class 0x30 revocation of a user certification. The hashing mirrors the
			// user Verify overload: separate Updates for key and user in version 4, and one Update
			// over both in versions 2 and 3, with the user packet written using WriteFlags 1.
			TElPGPEntity Pkt;
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != SBPGPConsts.Const.SB_PGP_SIGCLASS_USER_CERT_REVOCATION)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			sigKeyID = Signature.SignerKeyID();
			keyID = KeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
				throw new EElPGPUserException("Key does not match signature");

			AcquireLock();
			try
			{
				if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					Pkt = Key.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					if ((User as TElPGPUserID) != null)
						Pkt = (User as TElPGPUserID).FPacket;
					else if ((User as TElPGPUserAttr) != null)
						Pkt = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else if (Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_3 || Signature.FSignature.Version == SBPGPConsts.Const.SB_PGP_PACKET_VERSION_2)
				{
					SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
					SBUtils.__Global.SetLength(ref FPacketData, 0);
					Pkt = Key.FKey;
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 3;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					if ((User as TElPGPUserID) != null)
						Pkt = (User as TElPGPUserID).FPacket;
					else if ((User as TElPGPUserAttr) != null)
						Pkt = (User as TElPGPUserAttr).FPacket;
					else
						throw new EElPGPUserException("Invalid parameter");
					oldOnWrite = Pkt.FOnWrite;
					Pkt.FOnWrite = this.WritePacketData;
					Pkt.WriteFlags = 1;
					Pkt.Save(null, null);
					Pkt.WriteFlags = 0;
					Pkt.FOnWrite = oldOnWrite;
					mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
				}
				else
					throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Verifies key revocation signature of class 0x30.
		/// </summary>
		/// <param name="Key">Public key revoked.</param>
		/// <param name="Signature">Revocation signature.</param>
		public bool DirectRevocationVerify(TElPGPCustomPublicKey Key, TElPGPSignature Signature)
		{
			// Checks a signature whose class must equal SB_PGP_SIGCLASS_USER_CERT_REVOCATION. Only
			// version 4 signatures are accepted, and only Key's packet is hashed.
			TSBPGPWriteEvent oldOnWrite;
			TElHashFunction mdProvider = null;

			byte[] sigKeyID = new byte[8];
			byte[] keyID = new byte[8];

			if (!FReadOnly)
				throw new EElPGPKeyException("Key data not set");

			if (!Signature.FReadOnly)
				throw new EElPGPInvalidSignatureException("Signature isn't filled properly");

			if (Signature.FSignature.SignatureClass != SBPGPConsts.Const.SB_PGP_SIGCLASS_USER_CERT_REVOCATION)
				throw new EElPGPInvalidSignatureException("Invalid signature type");

			AcquireLock();
			try
			{
				sigKeyID = Signature.SignerKeyID();
				keyID = KeyID();
				if (!SBPGPUtils.__Global.CompareKeyID(sigKeyID, keyID))
					throw new EElPGPUserException("Key does not match signature");

				if (Signature.FSignature.Version != SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4)
					throw new EElPGPInvalidArgException("Invalid parameter");

				SBPGPMD.__Global.MDInitialize(ref mdProvider, Signature.HashAlgorithm);
				SBUtils.__Global.SetLength(ref FPacketData, 0);
				oldOnWrite = Key.FKey.FOnWrite;
				Key.FKey.FOnWrite = this.WritePacketData;
				Key.FKey.WriteFlags = 3;
				Key.FKey.Save(null, null);
				Key.FKey.WriteFlags = 0;
				Key.FKey.FOnWrite = oldOnWrite;
				mdProvider.Update(FPacketData, 0, FPacketData == null ? 0 : FPacketData.Length);
			}
			finally
			{
				ReleaseLock();
			}

			bool result = this.Verify(mdProvider, Signature);
			return result;
		}

		/// <summary>
		/// Converts the component to a key material mostly used by cryptographic routines.
		/// </summary>
		/// <returns>Exported key material.</returns>
		public TElPublicKeyMaterial ExportKeyMaterial()
		{
			// Builds a new key material object from the packet's MPI fields each time it is
			// called, so the caller owns the result. An unrecognized algorithm returns null.
			byte[] m1 = null;
			byte[] m2 = null;
			byte[] m3 = null;
			byte[] m4 = null;
			byte[] m5 = null;
			byte[] m6 = null;
			byte[] m7 = null;
			int mlen;
			TElPublicKeyMaterial keyMaterial = null;

			// m1 only ever points at arrays owned by FKey, which is why it is excluded from the
			// arrays released in the finally block.
			SBUtils.__Global.SetLength(ref m1, 0);
			try
			{
				switch (FKey.PublicKeyAlgorithm)
				{
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA:
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA_ENCRYPT_ONLY:
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA_SIG_ONLY:
						m1 = FKey.RSAPublicModulus;
						// MPIntSize counts the 2-byte bit-count header, so the value bytes start
						// at offset 2. For example, a 2048-bit modulus has size 258, giving a
						// 256-byte m2.
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m2, mlen);
						SBUtils.__Global.SBMove(m1, 2, m2, 0, mlen);
						m1 = FKey.RSAPublicExponent;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m3, mlen);
						SBUtils.__Global.SBMove(m1, 2, m3, 0, mlen);

						keyMaterial = new TElRSAKeyMaterial();
						(keyMaterial as TElRSAKeyMaterial).LoadPublic(m2, 0, m2 == null ? 0 : m2.Length, m3, 0, m3 == null ? 0 : m3.Length);
						break;

					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_DSA:
						m1 = FKey.DSAPublicPrime;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m4, mlen);
						SBUtils.__Global.SBMove(m1, 2, m4, 0, mlen);

						m1 = FKey.DSAPublicGroupOrder;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m5, mlen);
						SBUtils.__Global.SBMove(m1, 2, m5, 0, mlen);

						m1 = FKey.DSAPublicGroupGenerator;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m6, mlen);
						SBUtils.__Global.SBMove(m1, 2, m6, 0, mlen);

						m1 = FKey.DSAPublicKeyValue;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m7, mlen);
						SBUtils.__Global.SBMove(m1, 2, m7, 0, mlen);

						keyMaterial = new TElDSAKeyMaterial();
						(keyMaterial as TElDSAKeyMaterial).ImportPublicKey(m4, 0, m4 == null ? 0 : m4.Length, m5, 0, m5 == null ? 0 : m5.Length,
							m6, 0, m6 == null ? 0 : m6.Length, m7, 0, m7 == null ? 0 : m7.Length);
						// The DSA material receives a hash algorithm only when one was set
						// explicitly; a derived value from GetKeyHashAlgorithm is not applied
						// here.
						if (FKeyHashAlgorithm != -1)
						{
							(keyMaterial as TElDSAKeyMaterial).HashAlgorithm = SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(FKeyHashAlgorithm);
						}
						break;

					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDH:
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA:
						keyMaterial = new TElECKeyMaterial();
						(keyMaterial as TElECKeyMaterial).CurveOID = FKey.CurveOID;
						// Elliptic curve keys keep their point in the first MPI. ExtractPoint
						// turns it into the point bytes handed to the material, and curve number 5
						// additionally switches the material to raw points.
						m1 = FKey[0];
						if (Curve == 5)
							(keyMaterial as TElECKeyMaterial).RawPoints = true;
						(keyMaterial as TElECKeyMaterial).Q = SBPGPUtils.__Global.ExtractPoint(m1, false);

						break;

					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_EDDSA:
						keyMaterial = new TElEdDSAKeyMaterial();
						m1 = FKey[0];
						(keyMaterial as TElEdDSAKeyMaterial).PublicShare = SBPGPUtils.__Global.ExtractPoint(m1, false);

						break;

					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL_ENCRYPT_ONLY:
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL:
						m1 = FKey.ElGamalPrime;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m4, mlen);
						SBUtils.__Global.SBMove(m1, 2, m4, 0, mlen);

						m1 = FKey.ElGamalGroupGenerator;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m6, mlen);
						SBUtils.__Global.SBMove(m1, 2, m6, 0, mlen);

						m1 = FKey.ElGamalPublicKeyValue;
						mlen = SBPGPUtils.__Global.MPIntSize(m1, 0, m1 == null ? 0 : m1.Length) - 2;
						SBUtils.__Global.SetLength(ref m7, mlen);
						SBUtils.__Global.SBMove(m1, 2, m7, 0, mlen);

						keyMaterial = new TElElGamalKeyMaterial();
						(keyMaterial as TElElGamalKeyMaterial).LoadPublic(m4, 0, m4 == null ? 0 : m4.Length,
							m6, 0, m6 == null ? 0 : m6.Length, m7, 0, m7 == null ? 0 : m7.Length);
						break;

					default:
						break;
				}
			}
			finally
			{
				// Clears the temporary value copies even when a load throws.
				SBUtils.__Global.ReleaseArrays(ref m2, ref m3, ref m4, ref m5, ref m6, ref m7);
			}

			return keyMaterial;
		}

		/// <summary>
		/// Sets key material.
		/// </summary>
		/// <param name="KeyMaterial">Key material to assign.</param>
		public void ImportKeyMaterial(TElPublicKeyMaterial KeyMaterial)
		{
			// Accepts RSA, DSA, ElGamal, EC and EdDSA materials; a null argument fails every test
			// and throws as well. Only a clone is stored: the key packet, key ID and FReadOnly are
			// left unchanged.
			if (
				KeyMaterial as TElRSAKeyMaterial == null &&
				KeyMaterial as TElDSAKeyMaterial == null &&
				KeyMaterial as TElElGamalKeyMaterial == null &&
				KeyMaterial as TElECKeyMaterial == null &&
				KeyMaterial as TElEdDSAKeyMaterial == null)
				throw new EElPGPKeyException("Unsupported key material");

			if (null != FKeyMaterial)
			{
				object temp = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref temp);
				FKeyMaterial = (TElPublicKeyMaterial)temp;
			}

			FKeyMaterial = (TElPublicKeyMaterial)(KeyMaterial.Clone());
		}

		/// <summary>
		/// Sets key material and creates appropriate key inside the component.
		/// </summary>
		/// <param name="KeyMaterial">Key material to assign.</param>
		/// <param name="Timestamp">Key timestamp</param>
		/// <param name="KeyVersion">Version of the key.</param>
		/// <param name="Expires">Number of days the key is valid.</param>
		public void ImportKeyMaterial(TElPublicKeyMaterial KeyMaterial, DateTime Timestamp, int KeyVersion, int Expires)
		{
			// Stores a clone of KeyMaterial and, unless KeyVersion is -2, rebuilds the key packet
			// from it. A KeyVersion of -1 selects version 4, and a zero Timestamp (OA date 0)
			// selects the current UTC time. An EC material always becomes an ECDSA key.
			int alg;
			bool updateKeyEntity;

			if (KeyMaterial as TElRSAKeyMaterial != null)
				alg = SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_RSA;
			else if (KeyMaterial as TElDSAKeyMaterial != null)
				alg = SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_DSA;
			else if (KeyMaterial as TElElGamalKeyMaterial != null)
				alg = SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL;
			else if (KeyMaterial as TElECKeyMaterial != null)
				alg = SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ECDSA;
			else if (KeyMaterial as TElEdDSAKeyMaterial != null)
				alg = SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_EDDSA;
			else
				throw new EElPGPKeyException("Unsupported key material");

			// A KeyVersion of -2 means the material is stored only and the key packet is not
			// rewritten.
			updateKeyEntity = KeyVersion != -2;

			AcquireLock();
			try
			{
				if (null != FKeyMaterial)
				{
					object temp = FKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref temp);
					FKeyMaterial = (TElPublicKeyMaterial)temp;
				}

				FKeyMaterial = (TElPublicKeyMaterial)(KeyMaterial.Clone());

				if (updateKeyEntity)
				{
					if (KeyVersion != -1)
						FKey.Version = KeyVersion;
					else
						FKey.Version = SBPGPConsts.Const.SB_PGP_PACKET_VERSION_4;

					if (Timestamp != SBUtils.__Global.DateTimeFromOADate(0))
						FKey.Timestamp = Timestamp;
					else
						FKey.Timestamp = SBUtils.__Global.UTCNow();

					FKey.Expires = Expires;
					// Each branch below writes the material's values back as MPIs in the packet
					// fields that ExportKeyMaterial later reads.
					FKey.PublicKeyAlgorithm = (byte)(alg);

					if ((FKeyMaterial as TElRSAKeyMaterial) != null)
					{
						FKey.RSAPublicModulus = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElRSAKeyMaterial).PublicModulus);
						FKey.RSAPublicExponent = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElRSAKeyMaterial).PublicExponent);
					}
					else if ((FKeyMaterial as TElDSAKeyMaterial) != null)
					{
						FKey.DSAPublicPrime = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElDSAKeyMaterial).P);
						FKey.DSAPublicGroupOrder = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElDSAKeyMaterial).Q);
						FKey.DSAPublicGroupGenerator = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElDSAKeyMaterial).G);
						FKey.DSAPublicKeyValue = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElDSAKeyMaterial).Y);
					}
					else if ((FKeyMaterial as TElElGamalKeyMaterial) != null)
					{
						FKey.ElGamalPrime = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElElGamalKeyMaterial).P);
						FKey.ElGamalGroupGenerator = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElElGamalKeyMaterial).G);
						FKey.ElGamalPublicKeyValue = SBPGPUtils.__Global.WriteMPInt((FKeyMaterial as TElElGamalKeyMaterial).Y);
					}
					else if ((FKeyMaterial as TElECKeyMaterial) != null)
					{
						FKey.ECPublicKey = SBPGPUtils.__Global.WriteMPInt((KeyMaterial as TElECKeyMaterial).Q);

						FKey.CurveOID = (KeyMaterial as TElECKeyMaterial).CurveOID;
					}
					else if ((FKeyMaterial as TElEdDSAKeyMaterial) != null)
					{
						FKey.EDDSAPublicKey = SBPGPUtils.__Global.WriteMPInt((KeyMaterial as TElEdDSAKeyMaterial).PublicShare);
					}
					// Marks the key as filled, which the verification methods require.
					FReadOnly = true;
					// The key packet changed, so the cached key ID and fingerprint are derived again on next use.
					FKeyID = new byte[8];
					FKeyIDCalculated = false;
				}
			}
			finally
			{
				ReleaseLock();
			}
		}

		/// <summary>
		/// Returns if the key can be used to compute signatures.
		/// </summary>
		public bool IsSigningKey(bool WithSubkeys = true)
		{
			// True when this key's algorithm can sign. For a primary key with WithSubkeys set, it
			// is also true when any subkey's algorithm can sign. Only algorithms are checked, not
			// revocation or expiry.
			int i;

			bool result;
			if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm(PublicKeyAlgorithm))
			{
				result = true;
			}
			else
			if ((this as TElPGPPublicKey) != null && WithSubkeys)
			{
				result = false;
				for (i = 0; i <= (this as TElPGPPublicKey).SubkeyCount - 1; i++)
				{
					if (SBPGPUtils.__Global.IsPublicKeySigningAlgorithm((this as TElPGPPublicKey)[i].PublicKeyAlgorithm))
					{
						result = true;
						break;
					}
				}
			}
			else
				result = false;

			return result;
		}

		/// <summary>
		/// Returns if the key can be used to encrypt data.
		/// </summary>
		public bool IsEncryptingKey(bool WithSubkeys = true)
		{
			// Same rule as IsSigningKey, applied to encryption-capable algorithms.
			int i;

			bool result;
			if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm(PublicKeyAlgorithm))
			{
				result = true;
			}
			else
			if ((this as TElPGPPublicKey) != null && WithSubkeys)
			{
				result = false;
				for (i = 0; i <= (this as TElPGPPublicKey).SubkeyCount - 1; i++)
				{
					if (SBPGPUtils.__Global.IsPublicKeyEncryptionAlgorithm((this as TElPGPPublicKey)[i].PublicKeyAlgorithm))
					{
						result = true;
						break;
					}
				}
			}
			else
				result = false;

			return result;
		}

		/// <summary>
		/// Initiates key material preparation for an encryption operation. For async operations, wait until operation completes and then call Encrypt.
		/// </summary>
		/// <param name="MultiUse">Specifies if the prepared key material is intended to be used for a single operation or many times.</param>
		public virtual void PrepareForEncryption(bool MultiUse = false)
		{
			// Only ElGamal keys that can encrypt get prepared material; other algorithms return
			// without doing anything. A second call before CancelPreparation throws.
			bool encrypts;

			if (IsEncryptingKey(false))
			{
				switch (PublicKeyAlgorithm)
				{
					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL_ENCRYPT_ONLY:

					case SBPGPConsts.Const.SB_PGP_ALGORITHM_PUBLIC_ELGAMAL:

						encrypts = true;
						break;

					default:
						encrypts = false;
						break;
				}
			}
			else
				encrypts = false;

			if (encrypts)
			{
				if (FPreparedKM != null)
				{
					throw new EElPGPInvalidOperationException("Key is already prepared for the cryptographic operation");
				}

				// Prepares a freshly exported material that this object owns. When MultiUse is
				// false, FDestroyPreparedKM records that the material is meant for a single use.
				FPreparedKM = this.ExportKeyMaterial();
				FPreparedKM.PrepareForEncryption(MultiUse);
				FDestroyPreparedKM = !MultiUse;
			}
		}

		/// <summary>
		/// Destroys prepared key material and cancels on-going background operations.
		/// </summary>
		public virtual void CancelPreparation()
		{
			// Stops any background work on the prepared material before freeing it, then leaves
			// FPreparedKM null so that PrepareForEncryption can run again.
			if (FPreparedKM != null)
			{
				FPreparedKM.CancelAsyncOperation();
				object temp = FPreparedKM;
				SBUtils.__Global.FreeAndNil(ref temp);
				FPreparedKM = (TElPublicKeyMaterial)temp;
			}
		}

		/// <summary>
		/// Specifies if a background operation is finished.
		/// </summary>
		public virtual bool AsyncOperationFinished()
		{
			// False when nothing has been prepared.
			bool result = FPreparedKM != null && FPreparedKM.AsyncOperationFinished;
			return result;
		}

		/// <summary>
		/// Acquires write lock on the object.
		/// </summary>
		public void AcquireLock()
		{
			FLock.WaitToWrite();
		}

		/// <summary>
		/// Releases write lock acquired using AcquireLock.
		/// </summary>
		public void ReleaseLock()
		{
			FLock.Done();
		}


		public DateTime Timestamp { get { return GetTimeStamp(); } set { SetTimeStamp(value); } }
		public int Expires { get { return GetExpires(); } set { SetExpires(value); } }
		public int PublicKeyAlgorithm { get { return GetPublicKeyAlgorithm(); } }
		public int BitsInKey { get { return GetBitsInKey(); } }
		/// <summary>
		/// Setting -1 returns the property to derived mode; any other value is returned as is by
		/// the getter.
		/// </summary>
		public int KeyHashAlgorithm { get { return GetKeyHashAlgorithm(); } set { FKeyHashAlgorithm = value; } }
		public int QBits { get { return GetQBits(); } }
		public int Curve { get { return GetCurve(); } }

		/// <summary>
		/// Retrieves the key identifying number.
		/// </summary>
		public byte[] KeyID()
		{
			// Computes the ID on first use and returns a fresh 8-byte copy, so callers cannot
			// alter the cached value.
			byte[] result = new byte[8];
			if (!FKeyIDCalculated)
				CalculateKeyID();
			SBUtils.__Global.SBMove(FKeyID, 0, result, 0, 8);

			return result;
		}
		/// <summary>
		/// Retrieves the key fingerprint.
		/// </summary>
		public byte[] KeyFP()
		{
			// Returns a copy of the cached fingerprint; it is empty when the key version is not
			// recognized.
			if (!FKeyIDCalculated)
				CalculateKeyID();

			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, FKeyFP == null ? 0 : FKeyFP.Length);
			SBUtils.__Global.SBMove(FKeyFP, 0, result, 0, FKeyFP == null ? 0 : FKeyFP.Length);

			return result;
		}
		public int Version { get { return GetVersion(); } }
		// If UseOldPackets set to true, packets in the key are written using
		// old style packet headers.
		public bool UseOldPackets { get { return FUseOldPackets; } set { SetUseOldPackets(value); } }

		/// <summary>
		/// Exposes the indexer under the name Signatures for languages that use named indexed
		/// properties.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TElPGPSignature this[int Index] { get { return GetSignatures(Index); } }

		/// <summary>
		/// Retrieves a signature by index.
		/// </summary>
		/// <param name="Index">Index of retrieved signature.</param>
		public TElPGPSignature GetSignatures(int Index)
		{
			TElPGPSignature result;
			// An out-of-range index returns null instead of throwing.
			if (Index >= FSignatures.Count || Index < 0)
				result = null;
			else
				result = FSignatures[Index] as TElPGPSignature;
			return result;
		}

		public int SignatureCount { get { return GetSignatureCount(); } }
		public bool Revoked { get { return GetRevoked(); } }
		public bool Enabled { get { return FEnabled; } set { FEnabled = value; } }
		public object Tag { get { return FTag; } set { FTag = value; } }

		/// <summary>
		/// Creates an instance of the TElPGPCustomPublicKey class
		/// </summary>
		public TElPGPCustomPublicKey() 
		{
			// Preallocates the 8-byte ID buffer that CalculateKeyID fills in place.
			FKeyID = new byte[8];
			FKey = new TElPGPPublicKeyEntity();
			FSignatures = new TSBDisposableObjectList();
			FTrust = new TElPGPTrust();
			FKeyIDCalculated = false;
			FReadOnly = false;
			FSecretKey = null;
			FPreparedKM = null;
			FEnabled = true;
			// -1 marks that no explicit key hash algorithm has been set.
			FKeyHashAlgorithm = -1;
			FKeyMaterial = null;
			FLock = new TElSharedResource();
			// OA date 0 marks that no signature has supplied a key expiration yet.
			FLastCreationTime = SBUtils.__Global.DateTimeFromOADate(0);
		}

		/// <summary>
		/// Destroys an object instance and used resources.
		/// </summary>
		public override void Destroy()
		{
			int i;
			object Temp;
			// Frees each stored signature before freeing the list that holds them. The packet,
			// trust, both key materials and the scratch buffer are released next, and the lock
			// last.
			for (i = 0; i <= FSignatures.Count - 1; i++)
			{
				if ((object)FSignatures[i] != null)
				{
					(FSignatures[i] as TElPGPSignature).Free();
				}
			}
			Temp = FSignatures; SBUtils.__Global.FreeAndNil(ref Temp); FSignatures = (TSBDisposableObjectList)Temp;
			Temp = FKey; SBUtils.__Global.FreeAndNil(ref Temp); FKey = (TElPGPPublicKeyEntity)Temp;
			Temp = FTrust; SBUtils.__Global.FreeAndNil(ref Temp); FTrust = (TElPGPTrust)Temp;
			if (FPreparedKM != null)
			{
				Temp = FPreparedKM; SBUtils.__Global.FreeAndNil(ref Temp); FPreparedKM = (TElPublicKeyMaterial)Temp;
			}
			if (FKeyMaterial != null)
			{
				Temp = FKeyMaterial; SBUtils.__Global.FreeAndNil(ref Temp); FKeyMaterial = (TElPublicKeyMaterial)Temp;
			}
			SBUtils.__Global.ReleaseArray(ref FPacketData);
			Temp = FLock; SBUtils.__Global.FreeAndNil(ref Temp); FLock = (TElSharedResource)Temp;
			base.Destroy();
		}
	}
}
