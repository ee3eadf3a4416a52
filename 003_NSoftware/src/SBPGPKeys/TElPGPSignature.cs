namespace SBPGPKeys
{
	using System;

	using SBUtils;
	using SBConstants;
	using SBStrUtils;
	using SBX509;
	using SBPGPConstants;
	using SBPGPExtCtrls;
	using SBPGPEntities;
	using SBPGPUtils;
	using SBPGPErr;
	using SBPGPObjects;
	using SBPGPExceptions;
	using SBCommunicator;

	public partial class TElPGPSignature
	{
		/**
		* This internal method determines whether the signature is stored in X.509 format.
		**/
		internal bool GetIsX509Certificate()
		{
			// Only signatures whose public key algorithm is 100 can carry a stored certificate;
			// any other algorithm returns false without looking at the subpackets.
			bool Result = false;

			if (FSignature.PublicKeyAlgorithm != 100)
				return Result;

			TElPGPSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seX509Certificate);
			if (SP != null)
				Result = true;

			return Result;
		}

		/**
		* This internal method retrieves a stored X.509 certificate.
		* This method retrieves the certificate stored in X.509 format.
		* If the signature is not in this format, null is returned.
		**/
		internal TElX509Certificate GetX509Certificate()
		{
			TElPGPX509SignatureSubpacket SP;
			TElX509Certificate Result = null;
			// The algorithm check runs before the lookup, so a certificate subpacket on a
			// signature with any algorithm other than 100 is never returned.
			if (!IsX509Certificate)
				return Result;

			SP = GetExtensionByType(TSBPGPSignatureExtension.seX509Certificate) as TElPGPX509SignatureSubpacket;
			if (SP != null)
				Result = SP.Certificate;

			return Result;
		}

		/**
		* This internal method returns the time this signature was created.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seCreationTime see credation time signature subpacket}
		*
		* @param no params
		* @return returns the creation time of this signature
		*/
		internal DateTime GetCreationTime()
		{
			TElPGPCreationTimeSignatureSubpacket SP;
			DateTime Result;
			// An editable signature reads only its subpacket list. When no creation time subpacket
			// exists it returns the empty date instead of throwing, so a freshly built signature
			// can be queried before a time is set.
			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) > 0)
				{
					SP = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime) as TElPGPCreationTimeSignatureSubpacket;
					Result = SP.CreationTime;
				}
				else
					Result = SBUtils.__Global.EmptyDateTime();
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = FSignature.CreationTime;
			else if (FSignature.Version == (byte)4)
			{
				// A loaded version 4 signature must carry a creation time subpacket. Its absence
				// is treated as a malformed signature and throws.
				SP = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime) as TElPGPCreationTimeSignatureSubpacket;
				if (SP != null)
					Result = SP.CreationTime;
				else
					throw new EElPGPInvalidSignatureException("Invalid signature subpackets");
			}
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method returns the expiration time of this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExpirationTime see expiration time signature subpacket}
		*
		* @param no params
		* @return returns the expiration time of this signature
		*/
		internal int GetExpirationTime()
		{
			TElPGPExpirationTimeSignatureSubpacket SP;
			int Result;
			// Only version 4 signatures hold subpackets. A missing expiration subpacket means
			// zero, and any version other than 2, 3 or 4 throws.
			if (FSignature.Version == (byte)4)
			{
				SP = GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime) as TElPGPExpirationTimeSignatureSubpacket;
				if (SP != null)
					Result = SP.ExpirationTime;
				else
					Result = 0;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = 0;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method returns the hash algorithm used to compute this signature.
		*
		* @param no params
		* @return returns the hash algorithm id
		*/
		internal int GetHashAlgorithm()
		{
			int Result = FSignature.HashAlgorithm;
			return Result;
		}

		/**
		* This internal method returns the expiration time of the key this signature appertains to.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime see key expiration time signature subpacket}
		*
		* @param no params
		* @return returns the expiration time of the key this signature appertains to
		*/
		internal int GetKeyExpirationTime()
		{
			TElPGPKeyExpirationTimeSignatureSubpacket SP;
			int Result;
			// Zero is returned both when the subpacket is absent and for version 2 or 3
			// signatures, so callers cannot tell "no expiry set" from "expiry of zero".
			if (FSignature.Version == (byte)4)
			{
				SP = GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime) as TElPGPKeyExpirationTimeSignatureSubpacket;
				if (SP != null)
					Result = SP.Expires;
				else
					Result = 0;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = 0;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set the creation time of this signature.
		*
		* @param Value new signature creation time
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seCreationTime see credation time signature subpacket}
		*/
		internal void SetCreationTime(DateTime Value)
		{
			if (!FReadOnly)
			{
				// The subpacket is created on first use, so every setter in this group leaves
				// exactly one subpacket of its type and later calls overwrite that one.
				if (GetExtensionCount(TSBPGPSignatureExtension.seCreationTime) == 0)
					AddExtension(TSBPGPSignatureExtension.seCreationTime);

				var SP = GetExtensionByType(TSBPGPSignatureExtension.seCreationTime) as TElPGPCreationTimeSignatureSubpacket;
				SP.CreationTime = Value;
			}
			else
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		/**
		* This internal method is used to set the expiration time of this signature.
		*
		* @param Value new signature expiration time
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExpirationTime see expiration time signature subpacket}
		*/
		internal void SetExpirationTime(int Value)
		{
			if (!FReadOnly)
			{
				// Unlike the other setters, this one creates the subpacket with the critical flag
				// set (hashed, critical).
				if (GetExtensionCount(TSBPGPSignatureExtension.seExpirationTime) == 0)
					AddExtension(TSBPGPSignatureExtension.seExpirationTime, true, true);

				var SP = GetExtensionByType(TSBPGPSignatureExtension.seExpirationTime) as TElPGPExpirationTimeSignatureSubpacket;
				SP.ExpirationTime = Value;
			}
			else
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		/**
		* This internal method is used to set the hash algorithm used to compute this signature.
		*
		* @param Value new hash algorithm id
		*/
		internal void SetHashAlgorithm(int Value)
		{
			if (!FReadOnly)
				FSignature.HashAlgorithm = Value;
			else
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		/**
		* This internal method is used to set the expiration time of the key this signature appertains to.
		*
		* @param Value new key expiration time
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime see key expiration time signature subpacket}
		*/
		internal void SetKeyExpirationTime(int Value)
		{
			if (!FReadOnly)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seKeyExpirationTime) == 0)
					AddExtension(TSBPGPSignatureExtension.seKeyExpirationTime);

				var SP = GetExtensionByType(TSBPGPSignatureExtension.seKeyExpirationTime) as TElPGPKeyExpirationTimeSignatureSubpacket;
				SP.Expires = Value;
			}
			else
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
		}

		/**
		* This internal method returns the version for this signature.
		*
		* @param no params
		* @return returns the verion of this signature
		*/
		internal byte GetVersion()
		{
			byte Result = FSignature.Version;
			return Result;
		}

		/**
		* This internal method sets the version to use for this signature.
		*
		* @param Value version to use to process this signature
		*/
		internal void SetVersion(byte Value)
		{
			// Only versions 3 and 4 can be set, even though the getters also accept version 2 when
			// reading.
			switch (Value)
			{
				case 3:
				case 4:
					FSignature.Version = Value; break;
				default:
                    throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			}
		}

		/**
		* This internal method determines whether this signature is exportable.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExportable see exportable certification signature subpacket}
		*
		* @param no params
		* @return true if signature exportable
		*/
		internal bool GetExportable()
		{
			bool Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPExportableCertificationSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seExportable) as TElPGPExportableCertificationSignatureSubpacket;
				// With no exportable subpacket, or on version 2 or 3, the signature counts as
				// exportable.
				if (SP != null)
					Result = SP.Exportable;
				else
					Result = true;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = true;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to determine whether this signature is exportable.
		*
		* @param Value whether to make the signature exportable
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExportable see exportable certification signature subpacket}
		*/
		internal void SetExportable(bool Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.seExportable) == 0)
				AddExtension(TSBPGPSignatureExtension.seExportable);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seExportable) as TElPGPExportableCertificationSignatureSubpacket;
			SP.Exportable = Value;
		}

		/**
		* This internal method determines whether this signature is revocable.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRevocable see revocable signature subpacket}
		*
		* @param no params
		* @return true if signature revocable
		*/
		internal bool GetRevocable()
		{
			bool Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPRevocableSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seRevocable) as TElPGPRevocableSignatureSubpacket;
				// With no revocable subpacket, or on version 2 or 3, the signature counts as
				// revocable.
				if (SP != null)
					Result = SP.Revocable;
				else
					Result = true;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = true;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set whether this signature is revocable.
		*
		* @param Value whether to make the signature revocable
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRevocable see revocable signature subpacket}
		*/
		internal void SetRevocable(bool Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.seRevocable) == 0)
				AddExtension(TSBPGPSignatureExtension.seRevocable);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seRevocable) as TElPGPRevocableSignatureSubpacket;
			SP.Revocable = Value;
		}

		/**
		* This internal method returns the trust level this signature assigns to whom it is to be issued.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*
		* @param no params
		* @return returns the trust level defined by this signature
		*/
		internal byte GetTrustLevel()
		{
			byte Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPTrustSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seTrust) as TElPGPTrustSignatureSubpacket;
				if (SP != null)
					Result = SP.Level;
				else
					Result = (byte)0;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = (byte)0;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method sets the trust level defined by this signature.
		*
		* @param Value assigned trust level
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*/
		internal void SetTrustLevel(byte Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			// Level and amount share one trust subpacket, so setting either one creates it and
			// leaves the other at its default.
			if (GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
				AddExtension(TSBPGPSignatureExtension.seTrust);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seTrust) as TElPGPTrustSignatureSubpacket;
			SP.Level = Value;
		}

		/**
		* This internal method returns the trust amount this signature assigns to whom it is to be issued.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*
		* @param no params
		* @return returns the trust amount defined by this signature
		*/
		internal byte GetTrustAmount()
		{
			byte Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPTrustSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seTrust) as TElPGPTrustSignatureSubpacket;
				if (SP != null)
					Result = SP.Amount;
				else
					Result = (byte)0;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = (byte)0;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method sets the trust amount defined by this signature.
		*
		* @param Value assigned trust amount
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*/
		internal void SetTrustAmount(byte Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.seTrust) == 0)
				AddExtension(TSBPGPSignatureExtension.seTrust);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seTrust) as TElPGPTrustSignatureSubpacket;
			SP.Amount = Value;
		}

		/**
		* This internal method shows whether this signature contains primary user ID subpacket.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePrimaryUserID see primary user ID signature subpacket}
		*
		* @param no params
		* @return true if primary user ID sub packet exists
		*/
		internal bool GetPrimaryUserID()
		{
			bool Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPPrimaryUserIDSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID) as TElPGPPrimaryUserIDSignatureSubpacket;
				if (SP != null)
					Result = SP.Primary;
				else
					Result = false;
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = false;
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set whether this signature contains primary user ID.
		*
		* @param Value whether to mark the user ID as primary
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePrimaryUserID see primary user ID signature subpacket}
		*/
		internal void SetPrimaryUserID(bool Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.sePrimaryUserID) == 0)
				AddExtension(TSBPGPSignatureExtension.sePrimaryUserID);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.sePrimaryUserID) as TElPGPPrimaryUserIDSignatureSubpacket;
			SP.Primary = Value;
		}

		/**
		* This internal method retrieves the policy description stored in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePolicyURL see policy URL signature subpacket}
		*
		* @param no params
		* @return policy URI
		*/
		internal string GetPolicyURL()
		{
			string Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPPolicyURLSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL) as TElPGPPolicyURLSignatureSubpacket;
				if (SP != null)
					Result = SP.URL;
				else
					Result = "";
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = "";
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set the policy description of this signature.
		*
		* @param Value new policy URI
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePolicyURL see policy URL signature subpacket}
		*/
		internal void SetPolicyURL(string Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.sePolicyURL) == 0)
				AddExtension(TSBPGPSignatureExtension.sePolicyURL);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.sePolicyURL) as TElPGPPolicyURLSignatureSubpacket;
			SP.URL = Value;
		}

		/**
		* This internal method retrieves the user ID stored in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seSignerUserID see signer user ID signature subpacket}
		*
		* @param no params
		* @return signer user ID
		*/
		internal string GetSignerUserID()
		{
			string Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPSignersUserIDSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID) as TElPGPSignersUserIDSignatureSubpacket;
				if (SP != null)
					Result = SP.UserID;
				else
					Result = "";
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = "";
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set the user ID of this signature.
		*
		* @param Value new user ID value
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seSignerUserID see signer user ID signature subpacket}
		*/
		internal void SetSignerUserID(string Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.seSignerUserID) == 0)
				AddExtension(TSBPGPSignatureExtension.seSignerUserID);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seSignerUserID) as TElPGPSignersUserIDSignatureSubpacket;
			SP.UserID = Value;
		}

		/**
		* This internal method retrieves the explanation for key revocation.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation see reason for revocation signature subpacket}
		*
		* @param no params
		* @return comment of a revoking user
		*/
		internal string GetReasonForRevocation()
		{
			string Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPReasonForRevocationSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation) as TElPGPReasonForRevocationSignatureSubpacket;
				if (SP != null)
					Result = SP.Comment;
				else
					Result = "";
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = "";
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This internal method is used to set the explanation of key revocation.
		*
		* @param Value revocation comment
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation see reason for revocation signature subpacket}
		*/
		internal void SetReasonForRevocation(string Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			if (GetExtensionCount(TSBPGPSignatureExtension.seReasonForRevocation) == 0)
				AddExtension(TSBPGPSignatureExtension.seReasonForRevocation);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seReasonForRevocation) as TElPGPReasonForRevocationSignatureSubpacket;
			SP.Comment = Value;
		}

		/**
		* This internal method returns the number of regular expression subpackets in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*
		* @param no params
		* @return count of regular expression subpackets in this signature
		*/
		internal int GetRegularExpressionCount()
		{
			int Result = GetExtensionCount(TSBPGPSignatureExtension.seRegExp);
			return Result;
		}

		/**
		* This internal method is used to accommodate regular expression subpackets in this signature.
		* Ensures that there are exactly V regular expression subpackets in this signature.
		* Either creates or removes subpackets.
		*
		* @param Value required number of regualar expression subpackets in this signature
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		internal void SetRegularExpressionCount(int Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			// The count grows by appending new subpackets, and the loop below shrinks it by
			// removing the last one of this type. Existing expressions with lower indexes keep
			// their positions. A zero or negative Value removes all of them.
			while (GetExtensionCount(TSBPGPSignatureExtension.seRegExp) < Value)
				AddExtension(TSBPGPSignatureExtension.seRegExp);

			// The count is read again after each removal, so the loop ends once it reaches Value
			// even if a removal changes the count.
			for (int I = GetExtensionCount(TSBPGPSignatureExtension.seRegExp); I > Value; I = GetExtensionCount(TSBPGPSignatureExtension.seRegExp))
				RemoveExtension(TSBPGPSignatureExtension.seRegExp, I - 1);
		}

		/**
		* This internal method returns the type of signature this is.
		*
		* @param no params
		* @return public constant indicating the type of signature
		*/
		internal int GetSignatureClass()
		{
			int Result = FSignature.SignatureClass;
			return Result;
		}

		/**
		* This internal method retrieves the type of user certification this signature is.
		*
		* @param no params
		* @return public constant indicating the type of user certification
		*/
		internal int GetCertificationType()
		{
			int Result;
			// Classes 0x10 to 0x13 map to 0 to 3. Every other class also gives 0, the same as
			// class 0x10.
			if (FSignature.SignatureClass == 0x10)
				Result = 0;
			else if(FSignature.SignatureClass == 0x11)
				Result = 1;
			else if (FSignature.SignatureClass == 0x12)
				Result = 2;
			else if (FSignature.SignatureClass == 0x13)
				Result = 3;
			else
				Result = 0;

			return Result;
		}

		/**
		* This internal method allows to set the type of user certification this signature is.
		*
		* @param Value public constant indicating the type of user certification
		*/
		internal void SetCertificationType(int Value)
		{
			// Only an unset class (0) or a certification class may be changed. A Value outside 0
			// to 3 changes nothing and does not throw.
			if (FSignature.SignatureClass == 0 || FSignature.SignatureClass == 0x10 || FSignature.SignatureClass == 0x11 || FSignature.SignatureClass == 0x12 || FSignature.SignatureClass == 0x13)
			{
				if (Value == 0)
					FSignature.SignatureClass = 0x10;
				else if (Value == 1)
					FSignature.SignatureClass = 0x11;
				else if (Value == 2)
					FSignature.SignatureClass = 0x12;
				else if (Value == 3)
					FSignature.SignatureClass = 0x13;
			}
			else
                throw new EElPGPException("Invalid signature type");
		}

		/**
		* This internal method is used to set whether to put the signature in old packet format.
		*
		* @param Value whether to put the signature in old packet format
		*/
		internal void SetUseOldPackets(bool Value)
		{
			FUseOldPackets = Value;
			// The flag is kept both here and on the entity, so that the getter and the written
			// packet agree.
			FSignature.OldPacket = Value;
		}

		/**
		* This method retrieves a specific subpacket in this signature.
		*
		* @param Index index of the subpacket to return
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seCreationTime see different types of signature subpackets}
		*/
		public TElPGPSignatureSubpacket GetExtensions(int Index)
		{
			TElPGPSignatureSubpacket Result;
			// Out-of-range indexes give null instead of throwing.
			if (Index < 0 || (Index >= FSignature.Subpackets.Count))
				Result = null;
			else
				Result = FSignature.Subpackets[Index] as TElPGPSignatureSubpacket;

			return Result;
		}

		/**
		* This method returns the regular expression defined
		* by V-th regular expression subpacket in this signature.
		*
		* @param Index index of the regular expression subpacket
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		public string GetRegularExpression(int Index)
		{
			string Result;
			if (FSignature.Version == (byte)4)
			{
				TElPGPRegularExpressionSignatureSubpacket SP = GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
				if (SP != null)
					Result = SP.Expression;
				else
					Result = "";
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
				Result = "";
			else
                throw new EElPGPInvalidSignatureException("Unknown PGP signature version");

			return Result;
		}

		/**
		* This method is used to set the regular expression defined
		* by one of regular expression subpackets in this signature.
		*
		* @param Index index of the regular expression subpacket
		* @param Value the regular expression
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		public void SetRegularExpression(int Index, string Value)
		{
			if (FReadOnly)
                throw new EElPGPInvalidSignatureException("Signature is in read-only state");

			// Writing past the end appends empty regular expression subpackets until Index exists.
			// For example, Index 3 on a signature with one expression adds three subpackets.
			while (GetExtensionCount(TSBPGPSignatureExtension.seRegExp) <= Index)
				AddExtension(TSBPGPSignatureExtension.seRegExp);

			var SP = GetExtensionByType(TSBPGPSignatureExtension.seRegExp, Index) as TElPGPRegularExpressionSignatureSubpacket;
			SP.Expression = Value;
		}

		/// <summary>
		/// Two signatures match when they share the public key algorithm, the signer key ID and the
		/// signature material values. Subpackets and creation time are not compared.
		/// </summary>
		protected internal bool Compare(TElPGPSignature Source)
		{
			int I; int C; int Len;
			byte[] FirstMat = null;
			byte[] SecondMat = null;
			byte[] FirstID = new byte[8];
			byte[] SecondID = new byte[8];

			SBUtils.__Global.SetLength(ref FirstMat, 0);
			SBUtils.__Global.SetLength(ref SecondMat, 0);

			bool Result = false;

			// comparing the public key algorithms
			if (FSignature.PublicKeyAlgorithm != Source.FSignature.PublicKeyAlgorithm)
				return Result;

			// comparing the key IDs
			FirstID = SignerKeyID();
			SecondID = Source.SignerKeyID();
			if (!SBPGPUtils.__Global.CompareKeyID(FirstID, SecondID))
				return Result;

			// Algorithms 1, 3 and 100 use one material value, and 17, 19, 20 and 22 use two. Any
			// other algorithm compares no material, so the key ID alone decides.
			switch (FSignature.PublicKeyAlgorithm)
			{
				case 1:   // RSA
				case 3:   // RSA sign-only
				case 100: // raw (X.509)
				{
					C = 1;
					break;
				}
				case 17:  // DSA
				case 19:  // ECDSA
				case 20:  // Elgamal
				case 22:  // EdDSA
				{
					C = 2;
					break;
				}
				default:
				{
					C = 0;
					break;
				}
			}
			for (I = 0; I < C; I++)
			{
				if (I == 0)
				{
					FirstMat = FSignature.SignatureMaterial.Value0;
					SecondMat = Source.FSignature.SignatureMaterial.Value0;
				}
				else
				{
					FirstMat = FSignature.SignatureMaterial.Value1;
					SecondMat = Source.FSignature.SignatureMaterial.Value1;
				}
				// A null array counts as length zero, so null and empty material compare as equal.
				Len = FirstMat != null ? FirstMat.Length : 0;
				if (Len != (SecondMat != null ? SecondMat.Length : 0))
					return Result;

				if (Len > 0 && !SBUtils.__Global.CompareMem(FirstMat, 0, SecondMat, 0, Len))
					return Result;
			}

			Result = true;
			return Result;
		}

		protected internal void Update(TElPGPSignature Source)
		{
			// Trust is copied only when the source has non-zero trust flags, so an unset source
			// never erases local trust.
			if (Source.FTrust.FTrust.Flags != (byte)0)
				FTrust.Assign(Source.FTrust);
		}

		/**
		* Assigns SBPGPKeys.TElPGPSignature data from SBX509.TElX509Certificate 
		*/
		protected internal void AssignFromX509(TElX509Certificate Certificate)
		{
			TElPGPX509SignatureSubpacket SP;
			TSBPGPSignatureMaterial FMat = new TSBPGPSignatureMaterial();

			// These steps run while the signature is still editable. FReadOnly is set only at the
			// end, because the setters above would throw otherwise.
			FSignature.SignatureClass = (byte)0x10;
			Version = (byte)4;
			CreationTime = Certificate.ValidFrom;
			// The validity period is converted to whole seconds. For example, a certificate valid
			// for 365 days gives 365 × 86400 = 31536000.
			ExpirationTime = (int)Math.Round((SBUtils.__Global.DateTimeToOADate(Certificate.ValidTo) - SBUtils.__Global.DateTimeToOADate(Certificate.ValidFrom)) * 24d * 60d * 60d);
			// Bit 4 of Included marks that key usage is present; only then are key flags derived
			// from it.
			if ((Certificate.Extensions.Included & 4) == 4)
			{
				if (GetExtensionCount(TSBPGPSignatureExtension.seKeyFlags) == 0)
					AddExtension(TSBPGPSignatureExtension.seKeyFlags);

				var SPT = GetExtensionByType(TSBPGPSignatureExtension.seKeyFlags) as TElPGPKeyFlagsSignatureSubpacket;
				SPT.CertifyOtherKeys = Certificate.Extensions.KeyUsage.KeyCertSign;
				SPT.EncryptData = Certificate.Extensions.KeyUsage.DataEncipherment;
			}
			int i = AddExtension(TSBPGPSignatureExtension.seX509Certificate);
			SP = this[i] as TElPGPX509SignatureSubpacket;
			// The certificate is cloned into the subpacket's own instance rather than stored by
			// reference.
			Certificate.Clone(SP.Certificate, true);

			FSignature.HashAlgorithm = 2;
			FSignature.PublicKeyAlgorithm = 100;
			FSignature.LeftBits = 0;

			// A fixed three-byte material is stored because algorithm 100 carries no real
			// signature value; Compare checks it as a single value.
			SBUtils.__Global.SetLength(ref FMat.Value0, 3);
			FMat.Value0[0] = (byte)0;
			FMat.Value0[1] = (byte)1;
			FMat.Value0[2] = (byte)1;
			FSignature.SignatureMaterial = FMat;

			FReadOnly = true;
		}

		/**
		* Gets whether this signature is text signature
		*/
		protected internal bool GetTextSignature()
		{
			// This is true only for a loaded (read-only) signature of class 0x01. A signature
			// still being built always reports false.
			bool Result = FSignature != null && FReadOnly && (FSignature.SignatureClass == (byte)0x1);
			return Result;
		}

		/**
		* Gets whether this signature is revocation signature
		*/
		protected internal bool GetRevocation()
		{
			bool Result = (IsKeyRevocation() || IsSubkeyRevocation() || IsUserRevocation());
			return Result;
		}

		protected internal void Save()
		{
			// Only a loaded or finished signature is written; an editable one is skipped without
			// notice.
			if (FOnWrite != null && FReadOnly)
			{
				FSignature.FOnWrite = FOnWrite;
				FSignature.Save(null, null);
			}
		}

		/**
		* Loads signature from the source
		*/
		protected internal void Load()
		{
			if (FOnRead != null)
			{
				// loading
				FReadOnly = false;
				FSignature.Subpackets.Clear();
				FSignature.FOnRead = FOnRead;
				FSignature.Load(null, null);
				FReadOnly = true;
			}
		}

		/**
		* This property determines an event handler to be fired when the signature data are read during load.
		*/
		protected internal TSBPGPReadEvent OnRead
		{
			get { return FOnRead; }
			set { FOnRead = value; }
		}

		/**
		* This property determines an event handler to be fired when the signature data are written.
		*/
		protected internal TSBPGPWriteEvent OnWrite
		{
			get { return FOnWrite; }
			set { FOnWrite = value; }
		}

		/**
		* This property allows to turn on PGP 2.0 signature compatibility mode.
		*/
		public bool UseOldPackets
		{
			get { return FUseOldPackets; }
			set { SetUseOldPackets(value); }
		}

		/**
		* This property is used to access an X.509 certificate stored in this signature.
		*/
		public TElX509Certificate X509Certificate
		{
			get { return GetX509Certificate(); }
		}

		/**
		* This property determines whether the signature is genuine.
		*/
		public bool Validated
		{
			get { return FValidated; }
			set { FValidated = value; }
		}

		/**
		* This property evaluates the validity of the signature, if the signer's key is present
		* in the key ring, checking all the signatures upon it.
		*/
		public bool StrictlyValid
		{
			get { return FStrictlyValid; }
			set { FStrictlyValid = value; }
		}

		/**
		* This property returns the time this signature was created.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seCreationTime see credation time signature subpacket}
		*/
		public DateTime CreationTime
		{
			get { return GetCreationTime(); }
			set { SetCreationTime(value); }
		}

		/**
		* This property indicates the expiration time of the key this signature appertains to.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seKeyExpirationTime see key expiration time signature subpacket}
		*/
		public int KeyExpirationTime
		{
			get { return GetKeyExpirationTime(); }
			set { SetKeyExpirationTime(value); }
		}

		/**
		* This property returns the expiration time of this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExpirationTime see expiration time signature subpacket}
		*/
		public int ExpirationTime
		{
			get { return GetExpirationTime(); }
			set { SetExpirationTime(value); }
		}

		/**
		* This property indicates whether the signature is exportable.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seExportable see exportable certification signature subpacket}
		*/
		public bool Exportable
		{
			get { return GetExportable(); }
			set { SetExportable(value); }
		}

		/**
		* This property indicates whether the signature is revocable.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRevocable see revocable signature subpacket}
		*/
		public bool Revocable
		{
			get { return GetRevocable(); }
			set { SetRevocable(value); }
		}

		/**
		* This property returns the trust level defined by this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*/
		public byte TrustLevel
		{
			get { return GetTrustLevel(); }
			set { SetTrustLevel(value); }
		}

		/**
		* This property returns the trust amount defined by this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seTrust see trust signature subpacket}
		*/
		public byte TrustAmount
		{
			get { return GetTrustAmount(); }
			set { SetTrustAmount(value); }
		}

		/**
		* This property retreieves assigned trust value.
		*/
		public TElPGPTrust Trust
		{
			get { return FTrust; }
		}

		/**
		* This property returns the number of regular expression subpackets in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		public int RegularExpressionCount
		{
			get { return GetRegularExpressionCount(); }
			set { SetRegularExpressionCount(value); }
		}

		/**
		* This property indicates whether this signature contains primary user ID subpacket.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePrimaryUserID see primary user ID signature subpacket}
		*/
		public bool PrimaryUserID
		{
			get { return GetPrimaryUserID(); }
			set { SetPrimaryUserID(value); }
		}

		/**
		* This property specifies the policy description stored in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.sePolicyURL see policy URL signature subpacket}
		*/
		public string PolicyURL
		{
			get { return GetPolicyURL(); }
			set { SetPolicyURL(value); }
		}

		/**
		* This property stores the user ID stored in this signature.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seSignerUserID see signer user ID signature subpacket}
		*/
		public string SignerUserID
		{
			get { return GetSignerUserID(); }
			set { SetSignerUserID(value); }
		}

		/**
		* This property is used to access the explanation for key revocation.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation see reason for revocation signature subpacket}
		*/
		public string ReasonForRevocation
		{
			get { return GetReasonForRevocation(); }
			set { SetReasonForRevocation(value); }
		}

		/**
		* This property returns the type of signature this is.
		*/
		public int SignatureClass
		{
			get { return GetSignatureClass(); }
		}

		/**
		* This property returns the type of user certification this signature is.
		*/
		public int CertificationType
		{
			get { return GetCertificationType(); }
			set { SetCertificationType(value); }
		}

		/**
		* This property determines whether this is a revocation signature.
		* <P>Boolean.TRUE if it is a revocation signature
		*/
		public bool Revocation
		{
			get { return GetRevocation(); }
		}

		/**
		* This property indicates whether this signature is a text document signature.
		* Returns True if this signature is a text document signature.
		*/
		public bool IsTextSignature
		{
			get { return GetTextSignature(); }
		}
	} /* TElPGPSignature */
}
