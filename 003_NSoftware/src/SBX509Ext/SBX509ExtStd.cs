using System;
using System.Collections.Generic;
using SBASN1Tree;
using SBBaseClasses;

namespace SBX509Ext
{
	/// <summary>
	/// Unit-level helpers and constants of SBX509Ext. The extension OIDs are those of SBConstants.
	/// </summary>
	public class __Global
	{
		public static SBConstants.TByteArrayConst PEM_BEGIN_LINE = new SBConstants.TByteArrayConst("-----BEGIN");
		public static SBConstants.TByteArrayConst PEM_END_LINE = new SBConstants.TByteArrayConst("-----END");
		public static SBConstants.TByteArrayConst PEM_EC_PARAMETERS_BEGIN_LINE = new SBConstants.TByteArrayConst("-----BEGIN EC PARAMETERS-----");
		public static SBConstants.TByteArrayConst PEM_EC_PARAMETERS_END_LINE = new SBConstants.TByteArrayConst("-----END EC PARAMETERS-----");
		public static SBConstants.TByteArrayConst PEM_EC_PRIVATE_KEY_BEGIN_LINE = new SBConstants.TByteArrayConst("-----BEGIN EC PRIVATE KEY-----");
		public static SBConstants.TByteArrayConst PEM_PRIVATE_KEY_BEGIN_LINE = new SBConstants.TByteArrayConst("-----BEGIN PRIVATE KEY-----");

		public static byte[] SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER { get { return SBConstants.__Global.SB_CERT_OID_AUTHORITY_KEY_IDENTIFIER; } }
		public static byte[] SB_CERT_OID_SUBJECT_KEY_IDENTIFIER { get { return SBConstants.__Global.SB_CERT_OID_SUBJECT_KEY_IDENTIFIER; } }
		public static byte[] SB_CERT_OID_KEY_USAGE { get { return SBConstants.__Global.SB_CERT_OID_KEY_USAGE; } }
		public static byte[] SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD { get { return SBConstants.__Global.SB_CERT_OID_PRIVATE_KEY_USAGE_PERIOD; } }
		public static byte[] SB_CERT_OID_CERTIFICATE_POLICIES { get { return SBConstants.__Global.SB_CERT_OID_CERTIFICATE_POLICIES; } }
		public static byte[] SB_CERT_OID_POLICY_MAPPINGS { get { return SBConstants.__Global.SB_CERT_OID_POLICY_MAPPINGS; } }
		public static byte[] SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME { get { return SBConstants.__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME; } }
		public static byte[] SB_CERT_OID_ISSUER_ALTERNATIVE_NAME { get { return SBConstants.__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME; } }
		public static byte[] SB_CERT_OID_BASIC_CONSTRAINTS { get { return SBConstants.__Global.SB_CERT_OID_BASIC_CONSTRAINTS; } }
		public static byte[] SB_CERT_OID_NAME_CONSTRAINTS { get { return SBConstants.__Global.SB_CERT_OID_NAME_CONSTRAINTS; } }
		public static byte[] SB_CERT_OID_POLICY_CONSTRAINTS { get { return SBConstants.__Global.SB_CERT_OID_POLICY_CONSTRAINTS; } }
		public static byte[] SB_CERT_OID_EXTENDED_KEY_USAGE { get { return SBConstants.__Global.SB_CERT_OID_EXTENDED_KEY_USAGE; } }
		public static byte[] SB_CERT_OID_CRL_DISTRIBUTION_POINTS { get { return SBConstants.__Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS; } }
		public static byte[] SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS { get { return SBConstants.__Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS; } }
		public static byte[] SB_CERT_OID_NETSCAPE_BASE_URL { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_BASE_URL; } }
		public static byte[] SB_CERT_OID_NETSCAPE_REVOKE_URL { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_REVOKE_URL; } }
		public static byte[] SB_CERT_OID_NETSCAPE_CA_REVOKE_URL { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_CA_REVOKE_URL; } }
		public static byte[] SB_CERT_OID_NETSCAPE_RENEWAL_URL { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_RENEWAL_URL; } }
		public static byte[] SB_CERT_OID_NETSCAPE_CA_POLICY { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_CA_POLICY; } }
		public static byte[] SB_CERT_OID_NETSCAPE_SERVER_NAME { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_SERVER_NAME; } }
		public static byte[] SB_CERT_OID_NETSCAPE_COMMENT { get { return SBConstants.__Global.SB_CERT_OID_NETSCAPE_COMMENT; } }
		public static byte[] SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES { get { return SBConstants.__Global.SB_CERT_OID_SUBJECT_DIRECTORY_ATTRIBUTES; } }
		public static byte[] SB_CERT_OID_OCSP_NO_CHECK { get { return SBConstants.__Global.SB_CERT_OID_OCSP_NO_CHECK; } }
		public static byte[] SB_CERT_OID_QUALIFIED_STATEMENTS { get { return SBConstants.__Global.SB_CERT_OID_QUALIFIED_STATEMENTS; } }
		public static byte[] SB_CERT_OID_QS_COMPLIANCE { get { return SBConstants.__Global.SB_CERT_OID_QS_COMPLIANCE; } }
		public static byte[] SB_CERT_OID_QS_LEGISLATION { get { return SBConstants.__Global.SB_CERT_OID_QS_LEGISLATION; } }
		public static byte[] SB_CERT_OID_QS_LIMITVALUE { get { return SBConstants.__Global.SB_CERT_OID_QS_LIMITVALUE; } }
		public static byte[] SB_CERT_OID_QS_PDS { get { return SBConstants.__Global.SB_CERT_OID_QS_PDS; } }
		public static byte[] SB_CERT_OID_QS_RETENTIONPERIOD { get { return SBConstants.__Global.SB_CERT_OID_QS_RETENTIONPERIOD; } }
		public static byte[] SB_CERT_OID_QS_SSCD { get { return SBConstants.__Global.SB_CERT_OID_QS_SSCD; } }
		public static byte[] SB_CERT_OID_QS_TR_CONFORMITY { get { return SBConstants.__Global.SB_CERT_OID_QS_TR_CONFORMITY; } }
		public static byte[] SB_CERT_OID_QS_TYPE { get { return SBConstants.__Global.SB_CERT_OID_QS_TYPE; } }

		/// <summary>
		/// Text form of an IPv4 or IPv6 address to its 4 or 16 octets; empty when it is not one.
		/// </summary>
		public static byte[] IPAddressToOctets(string Address)
		{
			System.Net.IPAddress Parsed;
			if (string.IsNullOrEmpty(Address) || !System.Net.IPAddress.TryParse(Address.Trim(), out Parsed))
				return new byte[0];
			return Parsed.GetAddressBytes();
		}

		/// <summary>
		/// 4 or 16 octets to the text form of the address; other lengths give an empty string.
		/// </summary>
		public static string OctetsToIPAddress(byte[] Octets)
		{
			if (Octets == null || (Octets.Length != 4 && Octets.Length != 16))
				return "";
			return new System.Net.IPAddress(Octets).ToString();
		}
	}

	/// <summary>
	/// Basic constraints: whether the subject is a CA, and the path length limit (-1 for none).
	/// </summary>
	public class TElBasicConstraintsExtension : TElCustomExtension
	{
		protected internal bool FCA;
		protected internal int FPathLenConstraint = -1;

		protected internal override void Clear()
		{
			base.Clear();
			FCA = false;
			FPathLenConstraint = -1;
		}

		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_BASIC_CONSTRAINTS;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// SEQUENCE { cA BOOLEAN DEFAULT FALSE, pathLenConstraint INTEGER OPTIONAL }.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (Tag.LoadFromBuffer(Value) && Tag.Count == 1 && Tag.GetField(0).CheckType(0x30, true))
				{
					TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
					int i = 0;
					if (i < Seq.Count && Seq.GetField(i).CheckType(0x01, false))
					{
						byte[] B = ((TElASN1SimpleTag)Seq.GetField(i)).Content;
						FCA = B != null && B.Length == 1 && B[0] != 0;
						i++;
					}
					if (i < Seq.Count && Seq.GetField(i).CheckType(0x02, false))
					{
						byte[] B = ((TElASN1SimpleTag)Seq.GetField(i)).Content;
						int N = 0;
						for (int k = 0; B != null && k < B.Length && k < 4; k++)
							N = (N << 8) | B[k];
						FPathLenConstraint = N;
						i++;
					}
					if (i < Seq.Count)
						RaiseInvalidExtensionError();
				}
				else
					RaiseInvalidExtensionError();
			}
			finally
			{
				Tag.Free();
			}
		}

		public bool CA { get { return FCA; } set { FCA = value; } }
		public int PathLenConstraint { get { return FPathLenConstraint; } set { FPathLenConstraint = value; } }
	}

	/// <summary>
	/// One PolicyInformation: the policy OID and its qualifiers.
	/// </summary>
	public class TElSinglePolicyInformation : TSBDisposableBase
	{
		protected internal byte[] FPolicyIdentifier;
		protected internal List<TElSinglePolicyQualifier> FQualifiers = new List<TElSinglePolicyQualifier>();

		public override void Destroy()
		{
			QualifierCount = 0;
			base.Destroy();
		}

		public byte[] PolicyIdentifier { get { return FPolicyIdentifier; } set { FPolicyIdentifier = SBUtils.__Global.CloneArray(value); } }

		/// <summary>
		/// Growing appends empty qualifiers; shrinking frees them from the end.
		/// </summary>
		public int QualifierCount
		{
			get { return FQualifiers.Count; }
			set
			{
				while (FQualifiers.Count > value)
				{
					FQualifiers[FQualifiers.Count - 1].Free();
					FQualifiers.RemoveAt(FQualifiers.Count - 1);
				}
				while (FQualifiers.Count < value)
					FQualifiers.Add(new TElSinglePolicyQualifier());
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Qualifiers")]
		public TElSinglePolicyQualifier this[int Index] { get { return FQualifiers[Index]; } }
	}

	/// <summary>
	/// Certificate policies: a list of PolicyInformation.
	/// </summary>
	public class TElCertificatePoliciesExtension : TElCustomExtension
	{
		protected internal List<TElSinglePolicyInformation> FList = new List<TElSinglePolicyInformation>();

		protected internal override void Clear()
		{
			base.Clear();
			Count = 0;
		}

		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_CERTIFICATE_POLICIES;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// SEQUENCE OF SEQUENCE { policyIdentifier OID, policyQualifiers SEQUENCE OF
		/// SEQUENCE { OID, qualifier } OPTIONAL }. CPS URIs and user notices are read; other
		/// qualifier kinds are kept as empty entries.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(Tag.LoadFromBuffer(Value) && Tag.Count == 1 && Tag.GetField(0).CheckType(0x30, true)))
				{
					RaiseInvalidExtensionError();
					return;
				}
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					if (!Seq.GetField(i).CheckType(0x30, true))
					{
						RaiseInvalidExtensionError();
						continue;
					}
					TElASN1ConstrainedTag PI = (TElASN1ConstrainedTag)Seq.GetField(i);
					if (PI.Count < 1 || !PI.GetField(0).CheckType(0x06, false))
					{
						RaiseInvalidExtensionError();
						continue;
					}
					Count = Count + 1;
					TElSinglePolicyInformation P = this[Count - 1];
					P.PolicyIdentifier = ((TElASN1SimpleTag)PI.GetField(0)).Content;
					if (PI.Count > 1 && PI.GetField(1).CheckType(0x30, true))
					{
						TElASN1ConstrainedTag Quals = (TElASN1ConstrainedTag)PI.GetField(1);
						for (int j = 0; j < Quals.Count; j++)
						{
							if (!Quals.GetField(j).CheckType(0x30, true))
								continue;
							TElASN1ConstrainedTag Q = (TElASN1ConstrainedTag)Quals.GetField(j);
							if (Q.Count < 2 || !Q.GetField(0).CheckType(0x06, false))
								continue;
							P.QualifierCount = P.QualifierCount + 1;
							TElSinglePolicyQualifier PQ = P[P.QualifierCount - 1];
							byte[] QOID = ((TElASN1SimpleTag)Q.GetField(0)).Content;
							if (SBUtils.__Global.CompareContent(QOID, OID_QT_CPS) && !Q.GetField(1).IsConstrained)
								PQ.CPSURI = SBASN1Tree.__Global.ASN1ReadString(((TElASN1SimpleTag)Q.GetField(1)).Content, Q.GetField(1).TagId);
							else if (SBUtils.__Global.CompareContent(QOID, OID_QT_UNOTICE) && Q.GetField(1).CheckType(0x30, true))
								ReadUserNotice((TElASN1ConstrainedTag)Q.GetField(1), PQ.UserNotice);
						}
					}
				}
			}
			finally
			{
				Tag.Free();
			}
		}

		private static void ReadUserNotice(TElASN1ConstrainedTag Tag, TElUserNotice Notice)
		{
			for (int i = 0; i < Tag.Count; i++)
			{
				TElASN1CustomTag F = Tag.GetField(i);
				if (F.CheckType(0x30, true))
				{
					TElASN1ConstrainedTag Ref = (TElASN1ConstrainedTag)F;
					if (Ref.Count > 0 && !Ref.GetField(0).IsConstrained)
						Notice.Organization = SBASN1Tree.__Global.ASN1ReadString(((TElASN1SimpleTag)Ref.GetField(0)).Content, Ref.GetField(0).TagId);
					if (Ref.Count > 1 && Ref.GetField(1).CheckType(0x30, true))
					{
						TElASN1ConstrainedTag Nums = (TElASN1ConstrainedTag)Ref.GetField(1);
						Notice.NoticeNumbersCount = Nums.Count;
						for (int k = 0; k < Nums.Count; k++)
						{
							byte[] B = Nums.GetField(k).IsConstrained ? null : ((TElASN1SimpleTag)Nums.GetField(k)).Content;
							int N = 0;
							for (int m = 0; B != null && m < B.Length && m < 4; m++)
								N = (N << 8) | B[m];
							Notice[k] = N;
						}
					}
				}
				else if (!F.IsConstrained)
					Notice.ExplicitText = SBASN1Tree.__Global.ASN1ReadString(((TElASN1SimpleTag)F).Content, F.TagId);
			}
		}

		// id-qt-cps 1.3.6.1.5.5.7.2.1 and id-qt-unotice 1.3.6.1.5.5.7.2.2
		internal static readonly byte[] OID_QT_CPS = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x01 };
		internal static readonly byte[] OID_QT_UNOTICE = new byte[] { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x02 };

		public override void Destroy()
		{
			Count = 0;
			base.Destroy();
		}

		/// <summary>
		/// Growing appends empty policies; shrinking frees them from the end.
		/// </summary>
		public int Count
		{
			get { return FList.Count; }
			set
			{
				while (FList.Count > value)
				{
					FList[FList.Count - 1].Free();
					FList.RemoveAt(FList.Count - 1);
				}
				while (FList.Count < value)
					FList.Add(new TElSinglePolicyInformation());
			}
		}

		[System.Runtime.CompilerServices.IndexerName("PolicyInformation")]
		public TElSinglePolicyInformation this[int Index] { get { return FList[Index]; } }
	}

	/// <summary>
	/// CRL distribution points: a list of DistributionPoint.
	/// </summary>
	public class TElCRLDistributionPointsExtension : TElCustomExtension
	{
		protected internal List<TElDistributionPoint> FList = new List<TElDistributionPoint>();

		protected internal override void Clear()
		{
			base.Clear();
			Count = 0;
		}

		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_CRL_DISTRIBUTION_POINTS;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// SEQUENCE OF SEQUENCE { [0] DistributionPointName OPTIONAL, [1] ReasonFlags OPTIONAL,
		/// [2] cRLIssuer OPTIONAL }. Included gets bit 1, 2, 4 for [0], [2], [1]; a name given as
		/// nameRelativeToCRLIssuer is not read.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(Tag.LoadFromBuffer(Value) && Tag.Count == 1 && Tag.GetField(0).CheckType(0x30, true)))
				{
					RaiseInvalidExtensionError();
					return;
				}
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					if (!Seq.GetField(i).CheckType(0x30, true))
					{
						RaiseInvalidExtensionError();
						continue;
					}
					TElASN1ConstrainedTag DP = (TElASN1ConstrainedTag)Seq.GetField(i);
					Count = Count + 1;
					TElDistributionPoint P = this[Count - 1];
					P.Included = 0;
					for (int j = 0; j < DP.Count; j++)
					{
						TElASN1CustomTag F = DP.GetField(j);
						if (F.CheckType(0xA0, true))
						{
							TElASN1ConstrainedTag DPN = (TElASN1ConstrainedTag)F;
							if (DPN.Count > 0 && DPN.GetField(0).CheckType(0xA0, true))
							{
								P.Name.LoadFromTag((TElASN1ConstrainedTag)DPN.GetField(0), true);
								P.Included = (short)(P.Included | 1);
							}
						}
						else if (F.CheckType(0x81, false))
						{
							byte[] B = ((TElASN1SimpleTag)F).Content;
							// Bit order of the DER string mapped to the ReasonFlags bits, the
							// inverse of the certificate writer's mapping.
							int B1 = (B != null && B.Length > 1) ? B[1] : 0;
							int B2 = (B != null && B.Length > 2) ? B[2] : 0;
							int Flags = 0;
							if ((B1 & 1) != 0) Flags |= 1;
							if ((B1 & 64) != 0) Flags |= 2;
							if ((B1 & 32) != 0) Flags |= 4;
							if ((B1 & 16) != 0) Flags |= 8;
							if ((B1 & 8) != 0) Flags |= 16;
							if ((B1 & 4) != 0) Flags |= 32;
							if ((B1 & 2) != 0) Flags |= 64;
							if ((B1 & 128) != 0) Flags |= 512;
							if ((B2 & 128) != 0) Flags |= 1024;
							P.ReasonFlags = Flags;
							P.Included = (short)(P.Included | 4);
						}
						else if (F.CheckType(0xA2, true))
						{
							P.CRLIssuer.LoadFromTag((TElASN1ConstrainedTag)F, true);
							P.Included = (short)(P.Included | 2);
						}
					}
				}
			}
			finally
			{
				Tag.Free();
			}
		}

		public override void Destroy()
		{
			Count = 0;
			base.Destroy();
		}

		public int Count
		{
			get { return FList.Count; }
			set
			{
				while (FList.Count > value)
				{
					FList[FList.Count - 1].Free();
					FList.RemoveAt(FList.Count - 1);
				}
				while (FList.Count < value)
					FList.Add(new TElDistributionPoint());
			}
		}

		[System.Runtime.CompilerServices.IndexerName("DistributionPoints")]
		public TElDistributionPoint this[int Index] { get { return FList[Index]; } }
	}

	/// <summary>
	/// Authority information access: a list of AccessDescription.
	/// </summary>
	public class TElAuthorityInformationAccessExtension : TElCustomExtension
	{
		protected internal List<TElAccessDescription> FList = new List<TElAccessDescription>();

		protected internal override void Clear()
		{
			base.Clear();
			Count = 0;
		}

		protected internal override byte[] GetOID()
		{
			return __Global.SB_CERT_OID_AUTHORITY_INFORMATION_ACCESS;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// SEQUENCE OF SEQUENCE { accessMethod OID, accessLocation GeneralName }.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!(Tag.LoadFromBuffer(Value) && Tag.Count == 1 && Tag.GetField(0).CheckType(0x30, true)))
				{
					RaiseInvalidExtensionError();
					return;
				}
				TElASN1ConstrainedTag Seq = (TElASN1ConstrainedTag)Tag.GetField(0);
				for (int i = 0; i < Seq.Count; i++)
				{
					TElASN1ConstrainedTag AD = Seq.GetField(i).CheckType(0x30, true) ? (TElASN1ConstrainedTag)Seq.GetField(i) : null;
					if (AD == null || AD.Count != 2 || !AD.GetField(0).CheckType(0x06, false))
					{
						RaiseInvalidExtensionError();
						continue;
					}
					Count = Count + 1;
					this[Count - 1].AccessMethod = ((TElASN1SimpleTag)AD.GetField(0)).Content;
					this[Count - 1].AccessLocation.LoadFromTag(AD.GetField(1));
				}
			}
			finally
			{
				Tag.Free();
			}
		}

		public override void Destroy()
		{
			Count = 0;
			base.Destroy();
		}

		public int Count
		{
			get { return FList.Count; }
			set
			{
				while (FList.Count > value)
				{
					FList[FList.Count - 1].Free();
					FList.RemoveAt(FList.Count - 1);
				}
				while (FList.Count < value)
					FList.Add(new TElAccessDescription());
			}
		}

		[System.Runtime.CompilerServices.IndexerName("AccessDescriptions")]
		public TElAccessDescription this[int Index] { get { return FList[Index]; } }
	}
}
