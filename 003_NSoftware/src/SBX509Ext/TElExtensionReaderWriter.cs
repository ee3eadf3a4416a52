using System;
using System.Collections.Generic;
using SBBaseClasses;

namespace SBX509Ext
{
	internal static class ExtensionSlots
	{
		/// <summary>
		/// The standard extensions in the order of their TElCertificateExtensions.Included bits
		/// (bit 1 &lt;&lt; index).
		/// </summary>
		internal static TElCustomExtension[] Get(TElCertificateExtensions E)
		{
			return new TElCustomExtension[] {
				E.AuthorityKeyIdentifier, E.SubjectKeyIdentifier, E.KeyUsage, E.PrivateKeyUsagePeriod,
				E.CertificatePolicies, E.PolicyMappings, E.SubjectAlternativeName, E.IssuerAlternativeName,
				E.BasicConstraints, E.NameConstraints, E.PolicyConstraints, E.ExtendedKeyUsage,
				E.CRLDistributionPoints, E.AuthorityInformationAccess, E.NetscapeCertType, E.NetscapeBaseURL,
				E.NetscapeRevokeURL, E.NetscapeCARevokeURL, E.NetscapeRenewalURL, E.NetscapeCAPolicy,
				E.NetscapeServerName, E.NetscapeComment, E.CommonName, E.SubjectDirectoryAttributes,
				E.OCSPNoCheck, E.QualifiedStatements };
		}
	}

	/// <summary>
	/// Puts parsed extensions into a TElCertificateExtensions: a known OID fills its standard
	/// extension and sets its Included bit; any other OID becomes an additional custom extension.
	/// </summary>
	public class TElExtensionReader : TSBDisposableBase
	{
		protected internal TElCertificateExtensions FExtensions;
		protected internal bool FStrictMode;

		public TElExtensionReader(TElCertificateExtensions Exts, bool StrictMode) : base()
		{
			FExtensions = Exts;
			FStrictMode = StrictMode;
		}

		/// <summary>
		/// In strict mode a standard extension that occurs twice raises an error.
		/// </summary>
		public void ParseExtension(byte[] OID, bool Critical, byte[] Value)
		{
			TElCustomExtension[] Slots = ExtensionSlots.Get(FExtensions);
			for (int i = 0; i < Slots.Length; i++)
			{
				if (SBUtils.__Global.CompareContent(Slots[i].OID, OID))
				{
					int Bit = 1 << i;
					if (FStrictMode && (FExtensions.Included & Bit) != 0)
						throw new SBBaseClasses.EElCertificateError("Duplicate certificate extension");
					Slots[i].Critical = Critical;
					Slots[i].Value = Value;
					FExtensions.Included = FExtensions.Included | Bit;
					return;
				}
			}
			int Index = FExtensions.OtherCount;
			FExtensions.OtherCount = Index + 1;
			TElCustomExtension Ext = FExtensions[Index];
			Ext.OID = OID;
			Ext.Critical = Critical;
			Ext.Value = Value;
		}
	}

	/// <summary>
	/// Encodes the included extensions of a TElCertificateExtensions. For a certificate the
	/// Extensions SEQUENCE is wrapped in the [3] EXPLICIT tag of TBSCertificate; for requests it
	/// is returned bare.
	/// </summary>
	public class TElExtensionWriter : TSBDisposableBase
	{
		protected internal TElCertificateExtensions FExtensions;
		protected internal bool FCertificateExtensions;
		protected internal bool FSaveDefaultASN1Tags;

		public TElExtensionWriter(TElCertificateExtensions Exts, bool CertificateExtensions) : base()
		{
			FExtensions = Exts;
			FCertificateExtensions = CertificateExtensions;
		}

		public bool SaveDefaultASN1Tags
		{
			get { return FSaveDefaultASN1Tags; }
			set { FSaveDefaultASN1Tags = value; }
		}

		public byte[] WriteExtensions()
		{
			List<byte[]> Items = new List<byte[]>();
			TElCustomExtension[] Slots = ExtensionSlots.Get(FExtensions);
			for (int i = 0; i < Slots.Length; i++)
				if ((FExtensions.Included & (1 << i)) != 0)
					Items.Add(WriteExtension(Slots[i].OID, Slots[i].Critical, WriteExtensionValue(i, Slots[i])));
			for (int i = 0; i < FExtensions.OtherCount; i++)
				Items.Add(WriteExtension(FExtensions[i].OID, FExtensions[i].Critical, FExtensions[i].Value));
			byte[] Result = SBASN1.__Global.WriteArraySequence(Items.ToArray());
			if (FCertificateExtensions)
				Result = SBASN1.__Global.WritePrimitive(0xA3, Result);
			return Result;
		}

		/// <summary>
		/// Returns the key identifier of the subject key identifier extension, or an empty array
		/// when the extension is not included.
		/// </summary>
		public byte[] WriteExtensionSubjectKeyIdentifier()
		{
			if ((FExtensions.Included & 2) == 0)
				return SBUtils.__Global.EmptyArray();
			return SBUtils.__Global.CloneArray(FExtensions.SubjectKeyIdentifier.KeyIdentifier);
		}

		protected internal byte[] WriteExtension(byte[] OID, bool Critical, byte[] Value)
		{
			List<byte[]> Parts = new List<byte[]>();
			Parts.Add(SBASN1.__Global.WriteOID(OID));
			if (Critical || FSaveDefaultASN1Tags)
				Parts.Add(SBASN1.__Global.WriteBoolean(Critical));
			Parts.Add(SBASN1.__Global.WriteOctetString(Value));
			return SBASN1.__Global.WriteArraySequence(Parts.ToArray());
		}

		/// <summary>
		/// The DER value of the standard extension at slot Index. Extensions that keep no parsed
		/// fields (or encode themselves) give their Value.
		/// </summary>
		protected internal byte[] WriteExtensionValue(int Index, TElCustomExtension Ext)
		{
			switch (Index)
			{
				case 1:
					return SBASN1.__Global.WriteOctetString(FExtensions.SubjectKeyIdentifier.KeyIdentifier);
				case 2:
					return WriteKeyUsage(FExtensions.KeyUsage);
				case 3:
					return WritePrivateKeyUsagePeriod(FExtensions.PrivateKeyUsagePeriod);
				case 4:
					return WriteCertificatePolicies(FExtensions.CertificatePolicies);
				case 8:
					return WriteBasicConstraints(FExtensions.BasicConstraints);
				case 11:
					return WriteExtendedKeyUsage(FExtensions.ExtendedKeyUsage);
				case 12:
					return WriteCRLDistributionPoints(FExtensions.CRLDistributionPoints);
				case 13:
					return WriteAuthorityInformationAccess(FExtensions.AuthorityInformationAccess);
				case 24:
					return SBASN1.__Global.WriteNULL();
			}
			if (Ext is TElNetscapeString && (Ext.Value == null || Ext.Value.Length == 0))
				return SBASN1.__Global.WriteIA5String(((TElNetscapeString)Ext).Content ?? "");
			return Ext.Value;
		}

		/// <summary>
		/// KeyUsage BIT STRING with trailing zero bits dropped as DER requires.
		/// </summary>
		protected internal static byte[] WriteKeyUsage(TElKeyUsageExtension K)
		{
			int B1 = (K.DigitalSignature ? 0x80 : 0) | (K.NonRepudiation ? 0x40 : 0) | (K.KeyEncipherment ? 0x20 : 0) |
				(K.DataEncipherment ? 0x10 : 0) | (K.KeyAgreement ? 8 : 0) | (K.KeyCertSign ? 4 : 0) |
				(K.CRLSign ? 2 : 0) | (K.EncipherOnly ? 1 : 0);
			int B2 = K.DecipherOnly ? 0x80 : 0;
			byte[] Content;
			if (B2 != 0)
				Content = new byte[] { 7, (byte)B1, (byte)B2 };
			else if (B1 != 0)
			{
				int Unused = 0;
				while (((B1 >> Unused) & 1) == 0)
					Unused++;
				Content = new byte[] { (byte)Unused, (byte)B1 };
			}
			else
				Content = new byte[] { 0 };
			return SBASN1.__Global.WritePrimitive(0x03, Content);
		}

		protected internal static byte[] WritePrivateKeyUsagePeriod(TElPrivateKeyUsagePeriodExtension P)
		{
			List<byte[]> Parts = new List<byte[]>();
			if (P.NotBefore.Ticks != 0)
			{
				byte[] T = SBASN1.__Global.WriteGeneralizedTime(P.NotBefore);
				T[0] = 0x80;
				Parts.Add(T);
			}
			if (P.NotAfter.Ticks != 0)
			{
				byte[] T = SBASN1.__Global.WriteGeneralizedTime(P.NotAfter);
				T[0] = 0x81;
				Parts.Add(T);
			}
			return SBASN1.__Global.WriteArraySequence(Parts.ToArray());
		}

		protected internal static byte[] WriteCertificatePolicies(TElCertificatePoliciesExtension C)
		{
			List<byte[]> Policies = new List<byte[]>();
			for (int i = 0; i < C.Count; i++)
			{
				TElSinglePolicyInformation P = C[i];
				List<byte[]> Quals = new List<byte[]>();
				for (int j = 0; j < P.QualifierCount; j++)
				{
					TElSinglePolicyQualifier Q = P[j];
					if (!string.IsNullOrEmpty(Q.CPSURI))
						Quals.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
							SBASN1.__Global.WriteOID(TElCertificatePoliciesExtension.OID_QT_CPS),
							SBASN1.__Global.WriteIA5String(Q.CPSURI) }));
					else
					{
						TElUserNotice N = Q.UserNotice;
						List<byte[]> Notice = new List<byte[]>();
						if (!string.IsNullOrEmpty(N.Organization) || N.NoticeNumbersCount > 0)
						{
							byte[][] Nums = new byte[N.NoticeNumbersCount][];
							for (int k = 0; k < Nums.Length; k++)
								Nums[k] = SBASN1.__Global.WriteInteger(N[k]);
							Notice.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
								SBASN1.__Global.WriteUTF8String(N.Organization ?? ""),
								SBASN1.__Global.WriteArraySequence(Nums) }));
						}
						if (!string.IsNullOrEmpty(N.ExplicitText))
							Notice.Add(SBASN1.__Global.WriteUTF8String(N.ExplicitText));
						Quals.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
							SBASN1.__Global.WriteOID(TElCertificatePoliciesExtension.OID_QT_UNOTICE),
							SBASN1.__Global.WriteArraySequence(Notice.ToArray()) }));
					}
				}
				if (Quals.Count > 0)
					Policies.Add(SBASN1.__Global.WriteArraySequence(new byte[][] {
						SBASN1.__Global.WriteOID(P.PolicyIdentifier), SBASN1.__Global.WriteArraySequence(Quals.ToArray()) }));
				else
					Policies.Add(SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(P.PolicyIdentifier) }));
			}
			return SBASN1.__Global.WriteArraySequence(Policies.ToArray());
		}

		protected internal static byte[] WriteBasicConstraints(TElBasicConstraintsExtension B)
		{
			List<byte[]> Parts = new List<byte[]>();
			if (B.CA)
			{
				Parts.Add(SBASN1.__Global.WriteBoolean(true));
				if (B.PathLenConstraint >= 0)
					Parts.Add(SBASN1.__Global.WriteInteger(B.PathLenConstraint));
			}
			return SBASN1.__Global.WriteArraySequence(Parts.ToArray());
		}

		protected internal static byte[] WriteExtendedKeyUsage(TElExtendedKeyUsageExtension E)
		{
			List<byte[]> OIDs = new List<byte[]>();
			if (E.ServerAuthentication) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_SERVER_AUTH));
			if (E.ClientAuthentication) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_CLIENT_AUTH));
			if (E.CodeSigning) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_CODE_SIGNING));
			if (E.EmailProtection) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_EMAIL_PROT));
			if (E.TimeStamping) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_TIME_STAMPING));
			if (E.OCSPSigning) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_OCSP_SIGNING));
			if (E.SmartCardLogon) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_SMART_CARD_LOGON));
			if (E.KeyPurposeClientAuth) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_KEY_PURPOSE_CLIENT_AUTH));
			if (E.KeyPurposeKDC) OIDs.Add(SBASN1.__Global.WriteOID(SBConstants.__Global.SB_OID_KEY_PURPOSE_KDC));
			for (int i = 0; i < E.CustomUsageCount; i++)
				OIDs.Add(SBASN1.__Global.WriteOID(E.GetCustomUsage(i)));
			return SBASN1.__Global.WriteArraySequence(OIDs.ToArray());
		}

		private static byte[] WriteNames(TElGeneralNames Names, byte TagId)
		{
			SBASN1Tree.TElASN1ConstrainedTag T = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Names.SaveToTag(T);
				byte[] Buf = null;
				int Size = 0;
				T.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				T.SaveToBuffer(ref Buf, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				Buf[0] = TagId;
				return Buf;
			}
			finally
			{
				T.Free();
			}
		}

		protected internal static byte[] WriteCRLDistributionPoints(TElCRLDistributionPointsExtension C)
		{
			List<byte[]> Points = new List<byte[]>();
			for (int i = 0; i < C.Count; i++)
			{
				TElDistributionPoint P = C[i];
				List<byte[]> Parts = new List<byte[]>();
				if ((P.Included & 1) == 1 && P.Name.Count > 0)
					Parts.Add(SBASN1.__Global.WritePrimitive(0xA0, WriteNames(P.Name, 0xA0)));
				if ((P.Included & 4) == 4)
				{
					int F = P.ReasonFlags;
					int B1 = ((F & 1) != 0 ? 1 : 0) | ((F & 2) != 0 ? 64 : 0) | ((F & 4) != 0 ? 32 : 0) | ((F & 8) != 0 ? 16 : 0) |
						((F & 16) != 0 ? 8 : 0) | ((F & 32) != 0 ? 4 : 0) | ((F & 64) != 0 ? 2 : 0) | ((F & 512) != 0 ? 128 : 0);
					int B2 = (F & 1024) != 0 ? 128 : 0;
					Parts.Add(SBASN1.__Global.WritePrimitive(0x81, B2 != 0 ? new byte[] { 7, (byte)B1, (byte)B2 } : new byte[] { 0, (byte)B1 }));
				}
				if ((P.Included & 2) == 2 && P.CRLIssuer.Count > 0)
					Parts.Add(WriteNames(P.CRLIssuer, 0xA2));
				Points.Add(SBASN1.__Global.WriteArraySequence(Parts.ToArray()));
			}
			return SBASN1.__Global.WriteArraySequence(Points.ToArray());
		}

		protected internal static byte[] WriteAuthorityInformationAccess(TElAuthorityInformationAccessExtension A)
		{
			List<byte[]> Items = new List<byte[]>();
			for (int i = 0; i < A.Count; i++)
			{
				SBASN1Tree.TElASN1SimpleTag T = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
				try
				{
					A[i].AccessLocation.SaveToTag(T);
					byte[] Buf = null;
					int Size = 0;
					T.SaveToBuffer(ref Buf, ref Size);
					SBUtils.__Global.SetLength(ref Buf, Size);
					T.SaveToBuffer(ref Buf, ref Size);
					SBUtils.__Global.SetLength(ref Buf, Size);
					Items.Add(SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(A[i].AccessMethod), Buf }));
				}
				finally
				{
					T.Free();
				}
			}
			return SBASN1.__Global.WriteArraySequence(Items.ToArray());
		}
	}
}
