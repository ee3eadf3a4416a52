using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBBaseClasses;
using SBCustomCertStorage;
using SBX509;

namespace SBOCSPClient
{
	/// <summary>
	/// Base of OCSP clients: builds the request for the certificates of CertStorage (issuers in
	/// IssuerCertStorage) and reads the reply into Response. Transports (HTTP) implement
	/// PerformRequest and SupportsLocation.
	/// </summary>
	public class TElOCSPClient : SBOCSPCommon.TElOCSPClass
	{
		protected internal string FURL = "";
		protected internal TElCustomCertStorage FCertStorage;
		protected internal TElCustomCertStorage FIssuerCertStorage;
		protected internal int FHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		protected internal TElOCSPResponse FResponse = new TElOCSPResponse();
		protected internal byte[] FNonce;
		protected internal SBCMSUtils.TSBCMSCertificateNeededEvent FOnCertificateNeededEx;

		private static readonly byte[] OID_OCSP_NONCE = { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01, 0x02 };

		public TElOCSPClient() : base()
		{
		}

		public TElOCSPClient(TSBComponentBase Owner) : base(Owner)
		{
		}

		public override void Destroy()
		{
			FResponse.Free();
			base.Destroy();
		}

		public virtual bool SupportsLocation(string URI)
		{
			return false;
		}

		/// <summary>
		/// Sends the request and reads the reply; ServerResult gets the responder's status.
		/// Returns 0 or an SB_OCSP_ERROR_* code. The base class has no transport.
		/// </summary>
		public virtual int PerformRequest(ref short ServerResult, ref byte[] Reply)
		{
			return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_PARAMETERS;
		}

		/// <summary>
		/// OCSPRequest for every certificate of CertStorage, each identified with its issuer from
		/// IssuerCertStorage (or the certificate at the same index) under HashAlgorithm, with a
		/// fresh nonce extension.
		/// </summary>
		protected internal int CreateRequest(ref byte[] Request)
		{
			if (FCertStorage == null || FCertStorage.Count == 0)
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_CERTIFICATES;
			if (FIssuerCertStorage == null || FIssuerCertStorage.Count == 0)
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES;
			byte[] HashOID = SBConstants.__Global.GetOIDByHashAlgorithm(FHashAlgorithm);
			if (HashOID == null || HashOID.Length == 0)
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_UNSUPPORTED_ALGORITHM;
			List<byte[]> Requests = new List<byte[]>();
			for (int i = 0; i < FCertStorage.Count; i++)
			{
				TElX509Certificate Cert = FCertStorage[i];
				TElX509Certificate Issuer = FIssuerCertStorage.Count > i ? FIssuerCertStorage[i] : FIssuerCertStorage[0];
				byte[] NameHash = null, KeyHash = null;
				__Global.GetOCSPCertID(Cert, Issuer, FHashAlgorithm, ref NameHash, ref KeyHash);
				byte[] CertID = SBASN1.__Global.WriteArraySequence(new byte[][] {
					SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(HashOID), SBASN1.__Global.WriteNULL() }),
					SBASN1.__Global.WriteOctetString(NameHash), SBASN1.__Global.WriteOctetString(KeyHash),
					SBASN1.__Global.WriteInteger(SBX509.__Global.GetOriginalSerialNumber(Cert)) });
				Requests.Add(SBASN1.__Global.WriteArraySequence(new byte[][] { CertID }));
			}
			FNonce = System.Security.Cryptography.RandomNumberGenerator.GetBytes(16);
			byte[] Nonce = SBASN1.__Global.WriteArraySequence(new byte[][] {
				SBASN1.__Global.WriteOID(OID_OCSP_NONCE), SBASN1.__Global.WriteOctetString(SBASN1.__Global.WriteOctetString(FNonce)) });
			byte[] Extensions = SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteArraySequence(new byte[][] { Nonce }));
			byte[] TBS = SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteArraySequence(Requests.ToArray()), Extensions });
			Request = SBASN1.__Global.WriteArraySequence(new byte[][] { TBS });
			return 0;
		}

		/// <summary>
		/// Reads OCSPResponse { responseStatus, [0] responseBytes }. ServerResult gets the status;
		/// a successful reply is loaded into Response. Returns 0 or SB_OCSP_ERROR_WRONG_DATA.
		/// </summary>
		protected internal int ProcessReply(byte[] Reply, ref short ServerResult)
		{
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Reply == null || !Tag.LoadFromBuffer(Reply) || Tag.Count < 1 || !Tag.GetField(0).CheckType(0x30, true))
					return SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
				TElASN1ConstrainedTag Resp = (TElASN1ConstrainedTag)Tag.GetField(0);
				if (Resp.Count < 1 || !Resp.GetField(0).CheckType(0x0A, false))
					return SBOCSPCommon.__Global.SB_OCSP_ERROR_WRONG_DATA;
				byte[] Status = ((TElASN1SimpleTag)Resp.GetField(0)).Content;
				ServerResult = (short)(Status != null && Status.Length > 0 ? Status[Status.Length - 1] : 0);
				FResponse.Clear();
				if (ServerResult == 0)
				{
					try
					{
						FResponse.Load(Reply, 0, Reply.Length);
					}
					catch (Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
							throw;
						return SBOCSPCommon.__Global.SB_OCSP_ERROR_INVALID_RESPONSE;
					}
				}
				return 0;
			}
			finally
			{
				Tag.Free();
			}
		}

		/// <summary>
		/// Status of the single response at Index (0 good, 1 revoked, 2 unknown).
		/// </summary>
		public short this[int Index] { get { return FResponse.GetResponse(Index).CertStatus; } }

		public string URL { get { return FURL; } set { FURL = value ?? ""; } }
		public TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		public TElCustomCertStorage IssuerCertStorage { get { return FIssuerCertStorage; } set { FIssuerCertStorage = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public TElOCSPResponse Response { get { return FResponse; } }
		public byte[] Nonce { get { return FNonce; } }

		public event SBCMSUtils.TSBCMSCertificateNeededEvent OnCertificateNeededEx
		{
			add { FOnCertificateNeededEx += value; }
			remove { FOnCertificateNeededEx -= value; }
		}
	}

	/// <summary>
	/// Creates OCSP clients for the locations it supports.
	/// </summary>
	public class TElCustomOCSPClientFactory : TSBDisposableBase
	{
		public virtual bool SupportsLocation(string URI)
		{
			return false;
		}

		public virtual TElOCSPClient GetClientInstance(object Validator)
		{
			return null;
		}
	}

	/// <summary>
	/// The registered OCSP client factories; asked in registration order for a client that
	/// serves a location.
	/// </summary>
	public class TElOCSPClientManager : TSBDisposableBase
	{
		protected internal List<TElCustomOCSPClientFactory> FFactories = new List<TElCustomOCSPClientFactory>();

		public void RegisterOCSPClientFactory(TElCustomOCSPClientFactory Factory)
		{
			lock (FFactories)
				if (Factory != null && !FFactories.Contains(Factory))
					FFactories.Add(Factory);
		}

		public void UnregisterOCSPClientFactory(TElCustomOCSPClientFactory Factory)
		{
			lock (FFactories)
				FFactories.Remove(Factory);
		}

		/// <summary>
		/// A new client from the first factory supporting Location, or null.
		/// </summary>
		public TElOCSPClient FindOCSPClientByLocation(string Location, object Validator)
		{
			lock (FFactories)
				foreach (TElCustomOCSPClientFactory F in FFactories)
					if (F.SupportsLocation(Location))
						return F.GetClientInstance(Validator);
			return null;
		}
	}
}
