using System;
using SBASN1Tree;
using SBBaseClasses;
using SBX509;
using SBOCSPCommon;

namespace SBOCSPClient
{
	/// <summary>
	/// One SingleResponse of an OCSP reply (RFC 6960 4.2.1): the certificate identifier, its
	/// status (0 good, 1 revoked, 2 unknown) with the revocation time and reason, and the update
	/// times.
	/// </summary>
	public class TElOCSPSingleResponse : TSBDisposableBase
	{
		protected internal int FHashAlgorithm;
		protected internal byte[] FIssuerNameHash;
		protected internal byte[] FIssuerKeyHash;
		protected internal byte[] FSerialNumber;
		protected internal short FCertStatus;
		protected internal DateTime FRevocationTime;
		protected internal int FRevocationReasons;
		protected internal DateTime FThisUpdate;
		protected internal DateTime FNextUpdate;

		/// <summary>
		/// SEQUENCE { certID, certStatus, thisUpdate, [0] nextUpdate OPTIONAL, [1] extensions
		/// OPTIONAL }. Malformed data raises EElOCSPError.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if (Tag == null || Tag.Count < 3 || !Tag.GetField(0).CheckType(0x30, true))
				throw new EElOCSPError("Invalid OCSP response");
			TElASN1ConstrainedTag CertID = (TElASN1ConstrainedTag)Tag.GetField(0);
			if (CertID.Count != 4 || !CertID.GetField(0).CheckType(0x30, true) || !CertID.GetField(1).CheckType(0x04, false)
				|| !CertID.GetField(2).CheckType(0x04, false) || !CertID.GetField(3).CheckType(0x02, false))
				throw new EElOCSPError("Invalid OCSP response");
			TElASN1ConstrainedTag Alg = (TElASN1ConstrainedTag)CertID.GetField(0);
			if (Alg.Count < 1 || !Alg.GetField(0).CheckType(0x06, false))
				throw new EElOCSPError("Invalid OCSP response");
			FHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(((TElASN1SimpleTag)Alg.GetField(0)).Content);
			FIssuerNameHash = ((TElASN1SimpleTag)CertID.GetField(1)).Content;
			FIssuerKeyHash = ((TElASN1SimpleTag)CertID.GetField(2)).Content;
			FSerialNumber = ((TElASN1SimpleTag)CertID.GetField(3)).Content;

			TElASN1CustomTag Status = Tag.GetField(1);
			FRevocationTime = DateTime.MinValue;
			FRevocationReasons = 0;
			if (Status.CheckType(0x80, false))
				FCertStatus = 0;
			else if (Status.CheckType(0xA1, true))
			{
				FCertStatus = 1;
				TElASN1ConstrainedTag Revoked = (TElASN1ConstrainedTag)Status;
				if (Revoked.Count < 1)
					throw new EElOCSPError("Invalid OCSP response");
				FRevocationTime = ReadTime(Revoked.GetField(0));
				if (Revoked.Count > 1 && Revoked.GetField(1).CheckType(0xA0, true))
				{
					TElASN1ConstrainedTag Reason = (TElASN1ConstrainedTag)Revoked.GetField(1);
					if (Reason.Count == 1 && !Reason.GetField(0).IsConstrained)
					{
						byte[] R = ((TElASN1SimpleTag)Reason.GetField(0)).Content;
						FRevocationReasons = R != null && R.Length > 0 ? R[R.Length - 1] : 0;
					}
				}
			}
			else if (Status.CheckType(0x82, false))
				FCertStatus = 2;
			else
				throw new EElOCSPError("Invalid OCSP response");

			FThisUpdate = ReadTime(Tag.GetField(2));
			FNextUpdate = SBUtils.__Global.DateTimeFromOADate(0);
			for (int i = 3; i < Tag.Count; i++)
				if (Tag.GetField(i).CheckType(0xA0, true) && ((TElASN1ConstrainedTag)Tag.GetField(i)).Count == 1)
					FNextUpdate = ReadTime(((TElASN1ConstrainedTag)Tag.GetField(i)).GetField(0));
		}

		private static DateTime ReadTime(TElASN1CustomTag Tag)
		{
			if (Tag.IsConstrained)
				throw new EElOCSPError("Invalid OCSP response");
			string S = SBUtils.__Global.StringOfBytes(((TElASN1SimpleTag)Tag).Content);
			if (Tag.TagId == 0x17)
				return SBUtils.__Global.UTCTimeToDateTime(S, false);
			return SBUtils.__Global.GeneralizedTimeToDateTime(S);
		}

		/// <summary>
		/// True when this response is about Cert as issued by Issuer: same serial number and same
		/// issuer name and key hashes under the response's hash algorithm.
		/// </summary>
		public bool CertMatches(TElX509Certificate Cert, TElX509Certificate Issuer)
		{
			if (Cert == null || !SBX509.__Global.SerialNumberCorresponds(Cert, FSerialNumber))
				return false;
			byte[] NameHash = null, KeyHash = null;
			__Global.GetOCSPCertID(Cert, Issuer, FHashAlgorithm, ref NameHash, ref KeyHash);
			return HashesMatch(NameHash, KeyHash);
		}

		/// <summary>
		/// As CertMatches, for a certificate named by a PKCS#7 issuer and serial number.
		/// </summary>
		public bool SignerMatches(SBPKCS7Utils.TElPKCS7Issuer Signer, TElX509Certificate Issuer)
		{
			if (Signer == null || !SBUtils.__Global.CompareContent(StripZeros(Signer.SerialNumber), StripZeros(FSerialNumber)))
				return false;
			byte[] NameHash = null, KeyHash = null;
			__Global.GetOCSPCertID(Signer, Issuer, FHashAlgorithm, ref NameHash, ref KeyHash);
			return HashesMatch(NameHash, KeyHash);
		}

		private bool HashesMatch(byte[] NameHash, byte[] KeyHash)
		{
			if (!SBUtils.__Global.CompareContent(NameHash, FIssuerNameHash))
				return false;
			// Without the issuer there is no key hash to compare.
			return KeyHash == null || KeyHash.Length == 0 || SBUtils.__Global.CompareContent(KeyHash, FIssuerKeyHash);
		}

		private static byte[] StripZeros(byte[] V)
		{
			int i = 0;
			while (V != null && i < V.Length - 1 && V[i] == 0)
				i++;
			return V == null ? new byte[0] : SBUtils.__Global.CloneArray(V, i, V.Length - i);
		}

		public int HashAlgorithm { get { return FHashAlgorithm; } }
		public byte[] IssuerNameHash { get { return FIssuerNameHash; } }
		public byte[] IssuerKeyHash { get { return FIssuerKeyHash; } }
		public byte[] SerialNumber { get { return FSerialNumber; } }
		public short CertStatus { get { return FCertStatus; } }
		public DateTime RevocationTime { get { return FRevocationTime; } }
		public int RevocationReasons { get { return FRevocationReasons; } }
		public DateTime ThisUpdate { get { return FThisUpdate; } }
		public DateTime NextUpdate { get { return FNextUpdate; } }
	}
}
