using System;

namespace SecureBlackbox
{
	public class sbx200kj
	{
		/// <summary>
		/// Copies PSS and MGF settings from a "name=value;name=value" string into X.509 sign
		/// parameters. Pairs are read in order, so a repeated name keeps its last value, and names
		/// other than the five handled here are ignored. Example:
		/// "Scheme=PSS;SaltSize=32;MGFAlgorithm=MGF1;MGFHashAlgorithm=SHA256" sets UsePSS and
		/// FixedPSSParams and SaltSize 32, and after the loop it sets MGFAlgorithm 516.
		/// </summary>
		private static void ApplySchemeParams(SBDCDef.TElDCX509SignParameters parameters, string schemeParams)
		{
			string[] pairs;
			string name;
			string value;
			string mgfAlgorithm = "";
			int index;
			int mgf;
			// 32767 is what e(string) returns for an unrecognised hash name. Starting here makes a
			// missing MGFHashAlgorithm pair behave like an unknown one, and a(string,int) then
			// gives 513 for MGF1.
			int mgfHashAlgorithm = 32767;
			pairs = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			// A null split result skips the loop, so no pair is applied; the MGF step below still
			// runs on the initial name.
			if (pairs != null)
			{
				for (index = 0; index < pairs.Length; index++)
				{
					// A pair that StringSplitPV cannot split on '=' goes to sbx200jo.b with code
					// 1048578. If that call returns, name and value are still compared below with
					// whatever the split produced.
					if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '='))
					{
						sbx200jo.b(1048578, "Invalid scheme params value");
					}
					if (SBStrUtils.__Global.StringEquals(name, "Scheme", true))
					{
						// Only the value PSS changes anything. Any other Scheme value leaves
						// UsePSS and FixedPSSParams as the caller set them rather than clearing
						// them.
						if (SBStrUtils.__Global.StringEquals(value, "PSS", true))
						{
							parameters.UsePSS = true;
							parameters.FixedPSSParams = true;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
					{
						// StrToIntDef gets 0 as its fallback, so a non-numeric SaltSize such as
						// "abc" stores 0 instead of stopping the parse.
						parameters.SaltSize = (int)SBStrUtils.__Global.StrToIntDef(value, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true))
					{
						// TrailerField uses the same 0 fallback as SaltSize.
						parameters.TrailerField = (int)SBStrUtils.__Global.StrToIntDef(value, 0);
					}
					else if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true))
					{
						// The MGF name and hash are only gathered inside the loop, because the MGF
						// code depends on both. Combining them after the loop makes pair order
						// irrelevant, so MGFHashAlgorithm may come before MGFAlgorithm.
						mgfAlgorithm = value;
					}
					else if (SBStrUtils.__Global.StringEquals(name, "MGFHashAlgorithm", true))
					{
						mgfHashAlgorithm = e(value);
					}
				}
			}
			// The MGF code is derived only when sbx200jo.y returns false for the gathered name. It
			// is written only when a(string,int) found a match, so an unmatched name leaves
			// parameters.MGFAlgorithm as it was.
			if (!sbx200jo.y(mgfAlgorithm))
			{
				mgf = a(mgfAlgorithm, mgfHashAlgorithm);
				if (mgf != 32767)
				{
					parameters.MGFAlgorithm = mgf;
				}
			}
		}

		/// <summary>
		/// Reads the same string format as the X.509 overload but acts only on Scheme=PSS.
		/// SaltSize, MGF and all other pairs have no effect here, yet a pair without '=' still
		/// reaches sbx200jo.b. Unlike the X.509 overload it does not set FixedPSSParams.
		/// </summary>
		private static void ApplySchemeParams(SBDCDef.TElDCPKCS7SignParameters parameters, string schemeParams)
		{
			string[] pairs;
			pairs = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			if (pairs != null)
			{
				string name;
				string value;
				for (int index = 0; index < pairs.Length; index++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '='))
					{
						sbx200jo.b(1048578, "Invalid scheme params value");
					}
					if (SBStrUtils.__Global.StringEquals(name, "Scheme", true))
					{
						if (SBStrUtils.__Global.StringEquals(value, "PSS", true))
						{
							parameters.UsePSS = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks a display name for a relative distinguished name by trying the common-name, e-mail
		/// and name attributes in that order and decoding the first non-empty value as UTF-8. A
		/// missing attribute and a zero-length value are treated alike, so an empty common name
		/// falls through to the e-mail. When none of them has bytes, the whole RDN is rendered with
		/// SaveToDNString.
		/// </summary>
		public static string a(SBRDN.TElRelativeDistinguishedName rdn)
		{
			byte[] value;
			value = rdn.GetFirstValueByOID((byte[])SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			if ((value != null ? value.Length : 0) == 0)
			{
				value = rdn.GetFirstValueByOID((byte[])SBConstants.__Global.SB_CERT_OID_EMAIL);
			}
			if ((value != null ? value.Length : 0) == 0)
			{
				value = rdn.GetFirstValueByOID((byte[])SBConstants.__Global.SB_CERT_OID_NAME);
			}
			string result;
			if ((value != null ? value.Length : 0) > 0)
			{
				result = SBStrUtils.__Global.UTF8ToStr(value);
			}
			else
			{
				result = rdn.SaveToDNString();
			}
			return result;
		}

		/// <summary>
		/// Returns the subject DN string, or an empty string for a null certificate, so callers get
		/// text in both cases.
		/// </summary>
		public static string b(SBX509.TElX509Certificate certificate)
		{
			string result;
			if (certificate == null)
			{
				result = "";
			}
			else
			{
				result = certificate.SubjectRDN.SaveToDNString();
			}
			return result;
		}

		/// <summary>
		/// Collapses certificate validity to 0..3. Storage errors share 2 with invalid, and any
		/// value without its own case shares 3 with an unvalidated chain. Because r maps 2 back to
		/// cvInvalid, a cvStorageError passed through both methods comes back as cvInvalid.
		/// </summary>
		public static int a(SBX509.TSBCertificateValidity validity)
		{
			int result;
			SBX509.TSBCertificateValidity value = validity;
			switch (value)
			{
				case SBX509.TSBCertificateValidity.cvOk:
					result = 0;
					break;
				case SBX509.TSBCertificateValidity.cvSelfSigned:
					result = 1;
					break;
				case SBX509.TSBCertificateValidity.cvInvalid:
					result = 2;
					break;
				case SBX509.TSBCertificateValidity.cvStorageError:
					result = 2;
					break;
				case SBX509.TSBCertificateValidity.cvChainUnvalidated:
					result = 3;
					break;
				default:
					result = 3;
					break;
			}
			return result;
		}

		/// <summary>
		/// Inverse of the mapping above for 0..3. Any other integer, such as -1 or 7, becomes
		/// cvInvalid.
		/// </summary>
		public static SBX509.TSBCertificateValidity r(int validity)
		{
			SBX509.TSBCertificateValidity result;
			int value = validity;
			switch (value)
			{
				case 0:
					result = SBX509.TSBCertificateValidity.cvOk;
					break;
				case 1:
					result = SBX509.TSBCertificateValidity.cvSelfSigned;
					break;
				case 2:
					result = SBX509.TSBCertificateValidity.cvInvalid;
					break;
				case 3:
					result = SBX509.TSBCertificateValidity.cvChainUnvalidated;
					break;
				default:
					result = SBX509.TSBCertificateValidity.cvInvalid;
					break;
			}
			return result;
		}

		/// <summary>
		/// Returns the value exactly as given; there is no range check, so out-of-range codes pass
		/// straight through.
		/// </summary>
		public static int q(int reason)
		{
			int result = reason;
			return result;
		}

		/// <summary>
		/// Copies bits 1 through 16384 to the same positions and moves bit 32768 to 524288; every
		/// bit above 32768 is dropped. Example: flags 98305 (65536 + 32768 + 1) gives 1 | 524288 =
		/// 524289, and the 65536 bit is lost.
		/// </summary>
		public static int p(int flags)
		{
			int result = 0;
			if ((flags & 1) != 0)
			{
				result |= 1;
			}
			if ((flags & 2) != 0)
			{
				result |= 2;
			}
			if ((flags & 4) != 0)
			{
				result |= 4;
			}
			if ((flags & 8) != 0)
			{
				result |= 8;
			}
			if ((flags & 16) != 0)
			{
				result |= 16;
			}
			if ((flags & 32) != 0)
			{
				result |= 32;
			}
			if ((flags & 64) != 0)
			{
				result |= 64;
			}
			if ((flags & 128) != 0)
			{
				result |= 128;
			}
			if ((flags & 256) != 0)
			{
				result |= 256;
			}
			if ((flags & 512) != 0)
			{
				result |= 512;
			}
			if ((flags & 1024) != 0)
			{
				result |= 1024;
			}
			if ((flags & 2048) != 0)
			{
				result |= 2048;
			}
			if ((flags & 4096) != 0)
			{
				result |= 4096;
			}
			if ((flags & 8192) != 0)
			{
				result |= 8192;
			}
			if ((flags & 16384) != 0)
			{
				result |= 16384;
			}
			// This is the only bit whose position changes, so any shortcut that masks the flags
			// straight through has to keep it separate.
			if ((flags & 32768) != 0)
			{
				result |= 524288;
			}
			return result;
		}

		/// <summary>
		/// Maps CMS signature validity to an int: valid 0, invalid 2, signer not found 3, general
		/// failure 4. Any other enum member lands on 1.
		/// </summary>
		public static int a(SBPKICommon.TSBCMSSignatureValidity validity)
		{
			int result;
			SBPKICommon.TSBCMSSignatureValidity value = validity;
			switch (value)
			{
				case SBPKICommon.TSBCMSSignatureValidity.csvValid:
					result = 0;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
					result = 2;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
					result = 3;
					break;
				case SBPKICommon.TSBCMSSignatureValidity.csvGeneralFailure:
					result = 4;
					break;
				default:
					result = 1;
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps 0 to 1, 1 to 2 and everything else to 0. Its counterpart o gives o(1)=0, o(2)=1 and
		/// 2 for anything else, so o(a(1)) is 1 but o(a(7)) is o(0), which is 2, not 7.
		/// </summary>
		public static int a(short state)
		{
			int result;
			short value = state;
			switch (value)
			{
				case 0:
					result = 1;
					break;
				case 1:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Out-of-range inputs, including 0, map to 2, which a(short) above turns into 0.
		/// </summary>
		public static short o(int state)
		{
			short result;
			int value = state;
			switch (value)
			{
				case 1:
					result = (short)0;
					break;
				case 2:
					result = (short)1;
					break;
				default:
					result = (short)2;
					break;
			}
			return result;
		}

		/// <summary>
		/// Translates a single name-type flag. Values 1 to 64 keep their value, while 256, 512 and
		/// 1024 shift down one bit to 128, 256 and 512. Input 128, and any value that is not one
		/// listed flag (such as 3), gives 0. For flag sets, l applies the same shift bit by bit.
		/// </summary>
		public static int n(int nameType)
		{
			int result;
			int value = nameType;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 4:
					result = 4;
					break;
				case 8:
					result = 8;
					break;
				case 16:
					result = 16;
					break;
				case 32:
					result = 32;
					break;
				case 64:
					result = 64;
					break;
				case 256:
					result = 128;
					break;
				case 512:
					result = 256;
					break;
				case 1024:
					result = 512;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reverse of n for single values: 128, 256 and 512 shift up to 256, 512 and 1024, and 1 to
		/// 64 stay unchanged. Unlike n, an unknown input yields 1 rather than 0, so m(0) is 1 and
		/// n(m(0)) is 1.
		/// </summary>
		public static int m(int nameType)
		{
			int result;
			int value = nameType;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 4:
					result = 4;
					break;
				case 8:
					result = 8;
					break;
				case 16:
					result = 16;
					break;
				case 32:
					result = 32;
					break;
				case 64:
					result = 64;
					break;
				case 128:
					result = 256;
					break;
				case 256:
					result = 512;
					break;
				case 512:
					result = 1024;
					break;
				default:
					result = 1;
					break;
			}
			return result;
		}

		/// <summary>
		/// Bitwise form of n. Bits 1 to 64 copy across, bits 256, 512 and 1024 move down one
		/// position, and bit 128 and all bits above 1024 are discarded. Example: 769 (1 + 256 +
		/// 512) gives 1 + 128 + 256 = 385.
		/// </summary>
		public static int l(int nameTypes)
		{
			int result = 0;
			if ((1 & nameTypes) == 1)
			{
				result |= 1;
			}
			if ((2 & nameTypes) == 2)
			{
				result |= 2;
			}
			if ((4 & nameTypes) == 4)
			{
				result |= 4;
			}
			if ((8 & nameTypes) == 8)
			{
				result |= 8;
			}
			if ((16 & nameTypes) == 16)
			{
				result |= 16;
			}
			if ((32 & nameTypes) == 32)
			{
				result |= 32;
			}
			if ((64 & nameTypes) == 64)
			{
				result |= 64;
			}
			if ((256 & nameTypes) == 256)
			{
				result |= 128;
			}
			if ((512 & nameTypes) == 512)
			{
				result |= 256;
			}
			if ((1024 & nameTypes) == 1024)
			{
				result |= 512;
			}
			return result;
		}

		/// <summary>
		/// Packs key usage and extended key usage into one integer. Key usage bits 1 to 256 are
		/// read only when Included has bit 4, and extended key usage bits 512 to 131072 only when
		/// it has bit 2048. A usage that is set on the object but not marked included is therefore
		/// not reported. a(int, extensions) below unpacks the same layout.
		/// </summary>
		public static int a(SBX509Ext.TElCertificateExtensions extensions)
		{
			int result = 0;
			if ((4 & extensions.Included) == 4)
			{
				if (extensions.KeyUsage.DigitalSignature)
				{
					result |= 1;
				}
				if (extensions.KeyUsage.NonRepudiation)
				{
					result |= 2;
				}
				if (extensions.KeyUsage.KeyEncipherment)
				{
					result |= 4;
				}
				if (extensions.KeyUsage.DataEncipherment)
				{
					result |= 8;
				}
				if (extensions.KeyUsage.KeyAgreement)
				{
					result |= 16;
				}
				if (extensions.KeyUsage.KeyCertSign)
				{
					result |= 32;
				}
				if (extensions.KeyUsage.CRLSign)
				{
					result |= 64;
				}
				if (extensions.KeyUsage.EncipherOnly)
				{
					result |= 128;
				}
				if (extensions.KeyUsage.DecipherOnly)
				{
					result |= 256;
				}
			}
			if ((2048 & extensions.Included) == 2048)
			{
				if (extensions.ExtendedKeyUsage.ServerAuthentication)
				{
					result |= 512;
				}
				if (extensions.ExtendedKeyUsage.ClientAuthentication)
				{
					result |= 1024;
				}
				if (extensions.ExtendedKeyUsage.CodeSigning)
				{
					result |= 2048;
				}
				if (extensions.ExtendedKeyUsage.EmailProtection)
				{
					result |= 4096;
				}
				if (extensions.ExtendedKeyUsage.TimeStamping)
				{
					result |= 8192;
				}
				if (extensions.ExtendedKeyUsage.OCSPSigning)
				{
					result |= 16384;
				}
				if (extensions.ExtendedKeyUsage.SmartCardLogon)
				{
					result |= 32768;
				}
				if (extensions.ExtendedKeyUsage.KeyPurposeClientAuth)
				{
					result |= 65536;
				}
				if (extensions.ExtendedKeyUsage.KeyPurposeKDC)
				{
					result |= 131072;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes a packed usage integer back into the extensions object, the inverse of the method
		/// above. Each group's Included bit is set when at least one of its flags ends up true and
		/// cleared otherwise; -5 and -2049 are the complements of 4 and 2048. Example: usages 513
		/// sets DigitalSignature and ServerAuthentication and marks both groups included, while 0
		/// clears every flag and both Included bits. Bits above 131072 are ignored.
		/// </summary>
		public static void a(int usages, SBX509Ext.TElCertificateExtensions extensions)
		{
			extensions.KeyUsage.DigitalSignature = IsFlagSet(1, usages);
			extensions.KeyUsage.NonRepudiation = IsFlagSet(2, usages);
			extensions.KeyUsage.KeyEncipherment = IsFlagSet(4, usages);
			extensions.KeyUsage.DataEncipherment = IsFlagSet(8, usages);
			extensions.KeyUsage.KeyAgreement = IsFlagSet(16, usages);
			extensions.KeyUsage.KeyCertSign = IsFlagSet(32, usages);
			extensions.KeyUsage.CRLSign = IsFlagSet(64, usages);
			extensions.KeyUsage.EncipherOnly = IsFlagSet(128, usages);
			extensions.KeyUsage.DecipherOnly = IsFlagSet(256, usages);
			// Every key usage flag has just been assigned, so this test reflects only bits 1 to
			// 256 of usages and not flags the object held before the call.
			if ((extensions.KeyUsage.DigitalSignature) || (extensions.KeyUsage.NonRepudiation) || (extensions.KeyUsage.KeyEncipherment) || (extensions.KeyUsage.DataEncipherment) || (extensions.KeyUsage.KeyAgreement) || (extensions.KeyUsage.KeyCertSign) || (extensions.KeyUsage.CRLSign) || (extensions.KeyUsage.EncipherOnly) || (extensions.KeyUsage.DecipherOnly))
			{
				extensions.Included = extensions.Included | 4;
			}
			else
			{
				extensions.Included = extensions.Included & -5;
			}
			extensions.ExtendedKeyUsage.ServerAuthentication = IsFlagSet(512, usages);
			extensions.ExtendedKeyUsage.ClientAuthentication = IsFlagSet(1024, usages);
			extensions.ExtendedKeyUsage.CodeSigning = IsFlagSet(2048, usages);
			extensions.ExtendedKeyUsage.EmailProtection = IsFlagSet(4096, usages);
			extensions.ExtendedKeyUsage.TimeStamping = IsFlagSet(8192, usages);
			extensions.ExtendedKeyUsage.OCSPSigning = IsFlagSet(16384, usages);
			extensions.ExtendedKeyUsage.SmartCardLogon = IsFlagSet(32768, usages);
			extensions.ExtendedKeyUsage.KeyPurposeClientAuth = IsFlagSet(65536, usages);
			extensions.ExtendedKeyUsage.KeyPurposeKDC = IsFlagSet(131072, usages);
			// The same rule for the extended group: the 2048 bit follows whether any of bits 512
			// to 131072 were given.
			if ((extensions.ExtendedKeyUsage.ServerAuthentication) || (extensions.ExtendedKeyUsage.ClientAuthentication) || (extensions.ExtendedKeyUsage.CodeSigning) || (extensions.ExtendedKeyUsage.EmailProtection) || (extensions.ExtendedKeyUsage.TimeStamping) || (extensions.ExtendedKeyUsage.OCSPSigning) || (extensions.ExtendedKeyUsage.SmartCardLogon) || (extensions.ExtendedKeyUsage.KeyPurposeClientAuth) || (extensions.ExtendedKeyUsage.KeyPurposeKDC))
			{
				extensions.Included = extensions.Included | 2048;
			}
			else
			{
				extensions.Included = extensions.Included & -2049;
			}
		}

		/// <summary>
		/// Keeps bits 1 to 256 of flags and drops the rest. Each flag is added with an increment
		/// equal to itself, and the flags are distinct single bits, so the sum equals flags &amp;
		/// 511. For example, 1023 gives 511 and 512 gives 0.
		/// </summary>
		public static int k(int flags)
		{
			int result;
			// FlagAccumulator is a struct, so AddIfFlagSet takes it by ref. If it were passed by
			// value, each call would update a copy and the result would stay 0.
			FlagAccumulator accumulator = new FlagAccumulator();
			accumulator.Source = flags;
			accumulator.Result = 0;
			AddIfFlagSet(ref accumulator, 1, 1);
			AddIfFlagSet(ref accumulator, 2, 2);
			AddIfFlagSet(ref accumulator, 4, 4);
			AddIfFlagSet(ref accumulator, 8, 8);
			AddIfFlagSet(ref accumulator, 16, 16);
			AddIfFlagSet(ref accumulator, 32, 32);
			AddIfFlagSet(ref accumulator, 64, 64);
			AddIfFlagSet(ref accumulator, 128, 128);
			AddIfFlagSet(ref accumulator, 256, 256);
			result = accumulator.Result;
			return result;
		}

		/// <summary>
		/// Accepts certificate format codes 1 to 4 unchanged. Any other code goes to sbx200jo.x
		/// with a message, and if that call returns, the method yields its initial 0.
		/// </summary>
		public static int j(int format)
		{
			int result = 0;
			int value = format;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				case 4:
					result = 4;
					break;
				default:
					sbx200jo.x("Format not supported by X.509 certificates");
					break;
			}
			return result;
		}

		/// <summary>
		/// Translates private key format codes: 1 and 2 stay, 5 becomes 4, 6 stays 6, and 7 becomes
		/// 5. Codes 3 and 4 are not accepted here; like other unlisted codes they go to sbx200jo.x,
		/// and a return from that call leaves the result at 0.
		/// </summary>
		public static int i(int format)
		{
			int result = 0;
			int value = format;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 5:
					result = 4;
					break;
				case 6:
					result = 6;
					break;
				case 7:
					result = 5;
					break;
				default:
					sbx200jo.x("Format not supported by X.509 private keys");
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps cross-certification strategy to an int: smart 0, optimistic 1, pessimistic 2, and
		/// any other member 3. h reverses this, turning 3 and every other unlisted int into
		/// csvsNoCrossCertification.
		/// </summary>
		public static int a(SBCertValidator.TSBX509CrossCertificationValidationStrategy strategy)
		{
			int result;
			SBCertValidator.TSBX509CrossCertificationValidationStrategy value = strategy;
			switch (value)
			{
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic:
					result = 1;
					break;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic:
					result = 2;
					break;
				case SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart:
					result = 0;
					break;
				default:
					result = 3;
					break;
			}
			return result;
		}

		public static SBCertValidator.TSBX509CrossCertificationValidationStrategy h(int strategy)
		{
			SBCertValidator.TSBX509CrossCertificationValidationStrategy result;
			int value = strategy;
			switch (value)
			{
				case 0:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsSmart;
					break;
				case 1:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsOptimistic;
					break;
				case 2:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsPessimistic;
					break;
				default:
					result = SBCertValidator.TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification;
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps weak-algorithm handling mode to an int: ignore 0, warning 1, error 2. An unlisted
		/// member also gives 0, so it reads back through g as wahIgnore.
		/// </summary>
		public static int a(SBCertValidator.TSBWeakAlgorithmHandlingMode mode)
		{
			int result;
			SBCertValidator.TSBWeakAlgorithmHandlingMode value = mode;
			if (value == SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore)
			{
				result = 0;
			}
			else if (value == SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning)
			{
				result = 1;
			}
			else if (value == SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError)
			{
				result = 2;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Any int outside 0..2 becomes wahIgnore, not wahError.
		/// </summary>
		public static SBCertValidator.TSBWeakAlgorithmHandlingMode g(int mode)
		{
			SBCertValidator.TSBWeakAlgorithmHandlingMode result;
			int value = mode;
			switch (value)
			{
				case 0:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
					break;
				case 1:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahWarning;
					break;
				case 2:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahError;
					break;
				default:
					result = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a public-key algorithm name to its code. Each candidate is accepted either as the
		/// string sbx200jo.a returns for that code or as the listed literal, and the first match
		/// wins. Unlike the symmetric, hash and MAC lookups below there is no OID fallback, so an
		/// unmatched name returns 32767. Example: "ECDSA" gives 29702.
		/// </summary>
		public static int h(string name)
		{
			int result;
			int algorithm = 32767;
			if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29697), true) || SBStrUtils.__Global.StringEquals(name, "RSA", true))
			{
				algorithm = 29697;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29698), true) || SBStrUtils.__Global.StringEquals(name, "DSA", true))
			{
				algorithm = 29698;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29699), true) || SBStrUtils.__Global.StringEquals(name, "ELGAMAL", true))
			{
				algorithm = 29699;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29701), true) || SBStrUtils.__Global.StringEquals(name, "EC", true))
			{
				algorithm = 29701;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29702), true) || SBStrUtils.__Global.StringEquals(name, "ECDSA", true))
			{
				algorithm = 29702;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29703), true) || SBStrUtils.__Global.StringEquals(name, "DH", true))
			{
				algorithm = 29703;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29704), true) || SBStrUtils.__Global.StringEquals(name, "SRP", true))
			{
				algorithm = 29704;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29705), true) || SBStrUtils.__Global.StringEquals(name, "ECDH", true))
			{
				algorithm = 29705;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29707), true) || SBStrUtils.__Global.StringEquals(name, "EDDSA", true))
			{
				algorithm = 29707;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29700), true) || SBStrUtils.__Global.StringEquals(name, "GOST_R3410_1994", true))
			{
				algorithm = 29700;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29706), true) || SBStrUtils.__Global.StringEquals(name, "GOST_R3410_2001", true))
			{
				algorithm = 29706;
			}
			result = algorithm;
			return result;
		}

		/// <summary>
		/// Reverse of h for the same eleven codes. Any other code, including 32767, gives
		/// "Unknown".
		/// </summary>
		public static string f(int algorithm)
		{
			string result;
			int value = algorithm;
			switch (value)
			{
				case 29697:
					result = "RSA";
					break;
				case 29698:
					result = "DSA";
					break;
				case 29699:
					result = "ELGAMAL";
					break;
				case 29701:
					result = "EC";
					break;
				case 29702:
					result = "ECDSA";
					break;
				case 29703:
					result = "DH";
					break;
				case 29704:
					result = "SRP";
					break;
				case 29705:
					result = "ECDH";
					break;
				case 29707:
					result = "EDDSA";
					break;
				case 29706:
					result = "GOST_R3410_2001";
					break;
				case 29700:
					result = "GOST_R3410_1994";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a symmetric cipher name to its code, trying the sbx200jo.a text for each code and
		/// then the literal name. Example: "AES256" gives 28679.
		/// </summary>
		public static int g(string name)
		{
			int result;
			int algorithm = 32767;
			if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28673), true) || SBStrUtils.__Global.StringEquals(name, "RC4", true))
			{
				algorithm = 28673;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28674), true) || SBStrUtils.__Global.StringEquals(name, "DES", true))
			{
				algorithm = 28674;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28675), true) || SBStrUtils.__Global.StringEquals(name, "3DES", true))
			{
				algorithm = 28675;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28676), true) || SBStrUtils.__Global.StringEquals(name, "RC2", true))
			{
				algorithm = 28676;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28677), true) || SBStrUtils.__Global.StringEquals(name, "AES128", true))
			{
				algorithm = 28677;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28678), true) || SBStrUtils.__Global.StringEquals(name, "AES192", true))
			{
				algorithm = 28678;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28679), true) || SBStrUtils.__Global.StringEquals(name, "AES256", true))
			{
				algorithm = 28679;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28682), true) || SBStrUtils.__Global.StringEquals(name, "Identity", true))
			{
				algorithm = 28682;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28688), true) || SBStrUtils.__Global.StringEquals(name, "Blowfish", true))
			{
				algorithm = 28688;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28691), true) || SBStrUtils.__Global.StringEquals(name, "CAST128", true))
			{
				algorithm = 28691;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28692), true) || SBStrUtils.__Global.StringEquals(name, "IDEA", true))
			{
				algorithm = 28692;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28689), true) || SBStrUtils.__Global.StringEquals(name, "Twofish", true))
			{
				algorithm = 28689;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28694), true) || SBStrUtils.__Global.StringEquals(name, "Twofish128", true))
			{
				algorithm = 28694;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28695), true) || SBStrUtils.__Global.StringEquals(name, "Twofish192", true))
			{
				algorithm = 28695;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28696), true) || SBStrUtils.__Global.StringEquals(name, "Twofish256", true))
			{
				algorithm = 28696;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28690), true) || SBStrUtils.__Global.StringEquals(name, "Camellia", true))
			{
				algorithm = 28690;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28697), true) || SBStrUtils.__Global.StringEquals(name, "Camellia128", true))
			{
				algorithm = 28697;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28698), true) || SBStrUtils.__Global.StringEquals(name, "Camellia192", true))
			{
				algorithm = 28698;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28699), true) || SBStrUtils.__Global.StringEquals(name, "Camellia256", true))
			{
				algorithm = 28699;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28693), true) || SBStrUtils.__Global.StringEquals(name, "Serpent", true))
			{
				algorithm = 28693;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28700), true) || SBStrUtils.__Global.StringEquals(name, "Serpent128", true))
			{
				algorithm = 28700;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28701), true) || SBStrUtils.__Global.StringEquals(name, "Serpent192", true))
			{
				algorithm = 28701;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28702), true) || SBStrUtils.__Global.StringEquals(name, "Serpent256", true))
			{
				algorithm = 28702;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28704), true) || SBStrUtils.__Global.StringEquals(name, "SEED", true))
			{
				algorithm = 28704;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28705), true) || SBStrUtils.__Global.StringEquals(name, "Rabbit", true))
			{
				algorithm = 28705;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28706), true) || SBStrUtils.__Global.StringEquals(name, "Generic", true))
			{
				algorithm = 28706;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28707), true) || SBStrUtils.__Global.StringEquals(name, "GOST", true))
			{
				algorithm = 28707;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28708), true) || SBStrUtils.__Global.StringEquals(name, "ChaCha20", true))
			{
				algorithm = 28708;
			}
			result = algorithm;
			// When no named case matched, the name is tried as an OID string through StrToOID and
			// GetAlgorithmByOID. Any exception there resets the result to 32767, so malformed text
			// still returns the not-found code.
			if (result == 32767)
			{
				try
				{
					result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
				}
				catch (Exception)
				{
					result = 32767;
				}
			}
			return result;
		}

		/// <summary>
		/// Reverse of g's named table. Codes reached only through the OID fallback have no case
		/// here and give "Unknown", so such a code does not survive g followed by e.
		/// </summary>
		public static string e(int algorithm)
		{
			string result;
			int value = algorithm;
			switch (value)
			{
				case 28673:
					result = "RC4";
					break;
				case 28674:
					result = "DES";
					break;
				case 28675:
					result = "3DES";
					break;
				case 28676:
					result = "RC2";
					break;
				case 28677:
					result = "AES128";
					break;
				case 28678:
					result = "AES192";
					break;
				case 28679:
					result = "AES256";
					break;
				case 28682:
					result = "Identity";
					break;
				case 28688:
					result = "Blowfish";
					break;
				case 28691:
					result = "CAST128";
					break;
				case 28692:
					result = "IDEA";
					break;
				case 28689:
					result = "Twofish";
					break;
				case 28694:
					result = "Twofish128";
					break;
				case 28695:
					result = "Twofish192";
					break;
				case 28696:
					result = "Twofish256";
					break;
				case 28690:
					result = "Camellia";
					break;
				case 28697:
					result = "Camellia128";
					break;
				case 28698:
					result = "Camellia192";
					break;
				case 28699:
					result = "Camellia256";
					break;
				case 28693:
					result = "Serpent";
					break;
				case 28700:
					result = "Serpent128";
					break;
				case 28701:
					result = "Serpent192";
					break;
				case 28702:
					result = "Serpent256";
					break;
				case 28704:
					result = "SEED";
					break;
				case 28705:
					result = "Rabbit";
					break;
				case 28706:
					result = "Generic";
					break;
				case 28707:
					result = "GOST";
					break;
				case 28708:
					result = "ChaCha20";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a mode name to a symmetric crypto mode; an unknown name leaves cmDefault. Both
		/// "Poly1305" and "Poly" select the ChaCha20-Poly1305 AEAD mode, and this file has no
		/// reverse method for modes.
		/// </summary>
		public static SBSymmetricCrypto.TSBSymmetricCryptoMode f(string name)
		{
			SBSymmetricCrypto.TSBSymmetricCryptoMode result;
			result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault;
			if (SBStrUtils.__Global.StringEquals(name, "ECB", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CBC", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CTR", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCTR;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CFB8", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "GCM", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmGCM;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CCM", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Poly1305", true) || SBStrUtils.__Global.StringEquals(name, "Poly", true))
			{
				result = SBSymmetricCrypto.TSBSymmetricCryptoMode.cmAEADChaCha20Poly1305;
			}
			return result;
		}

		/// <summary>
		/// Maps a hash algorithm name to its code, with the same OID fallback as g. Example:
		/// "SHA3_256" gives 28946 while "SHA3_384" gives 28944, so the codes do not run in name
		/// order.
		/// </summary>
		public static int e(string name)
		{
			int result = 32767;
			if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28929), true) || SBStrUtils.__Global.StringEquals(name, "SHA1", true))
			{
				result = 28929;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28932), true) || SBStrUtils.__Global.StringEquals(name, "SHA256", true))
			{
				result = 28932;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28933), true) || SBStrUtils.__Global.StringEquals(name, "SHA384", true))
			{
				result = 28933;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28934), true) || SBStrUtils.__Global.StringEquals(name, "SHA512", true))
			{
				result = 28934;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28935), true) || SBStrUtils.__Global.StringEquals(name, "SHA224", true))
			{
				result = 28935;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28931), true) || SBStrUtils.__Global.StringEquals(name, "MD2", true))
			{
				result = 28931;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28936), true) || SBStrUtils.__Global.StringEquals(name, "MD4", true))
			{
				result = 28936;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28930), true) || SBStrUtils.__Global.StringEquals(name, "MD5", true))
			{
				result = 28930;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28937), true) || SBStrUtils.__Global.StringEquals(name, "RIPEMD160", true))
			{
				result = 28937;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28938), true) || SBStrUtils.__Global.StringEquals(name, "CRC32", true))
			{
				result = 28938;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28939), true) || SBStrUtils.__Global.StringEquals(name, "SSL3", true))
			{
				result = 28939;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28940), true) || SBStrUtils.__Global.StringEquals(name, "GOST1994", true))
			{
				result = 28940;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28941), true) || SBStrUtils.__Global.StringEquals(name, "WHIRLPOOL", true))
			{
				result = 28941;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28942), true) || SBStrUtils.__Global.StringEquals(name, "POLY1305", true))
			{
				result = 28942;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28943), true) || SBStrUtils.__Global.StringEquals(name, "SHA3_224", true))
			{
				result = 28943;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28946), true) || SBStrUtils.__Global.StringEquals(name, "SHA3_256", true))
			{
				result = 28946;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28944), true) || SBStrUtils.__Global.StringEquals(name, "SHA3_384", true))
			{
				result = 28944;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28945), true) || SBStrUtils.__Global.StringEquals(name, "SHA3_512", true))
			{
				result = 28945;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28947), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2S_128", true))
			{
				result = 28947;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28948), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2S_160", true))
			{
				result = 28948;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28949), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2S_224", true))
			{
				result = 28949;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28950), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2S_256", true))
			{
				result = 28950;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28951), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2B_160", true))
			{
				result = 28951;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28952), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2B_256", true))
			{
				result = 28952;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28953), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2B_384", true))
			{
				result = 28953;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28954), true) || SBStrUtils.__Global.StringEquals(name, "BLAKE2B_512", true))
			{
				result = 28954;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28955), true) || SBStrUtils.__Global.StringEquals(name, "SHAKE_128", true))
			{
				result = 28955;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28956), true) || SBStrUtils.__Global.StringEquals(name, "SHAKE_256", true))
			{
				result = 28956;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28957), true) || SBStrUtils.__Global.StringEquals(name, "SHAKE_128_LEN", true))
			{
				result = 28957;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(28958), true) || SBStrUtils.__Global.StringEquals(name, "SHAKE_256_LEN", true))
			{
				result = 28958;
			}
			// The catch block below is empty, but result is still 32767 at that point and a
			// throwing call never assigns it, so an exception leaves 32767.
			if (result == 32767)
			{
				try
				{
					result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Reverse of e(string)'s named table. Any code not listed, including codes found only by
		/// OID, gives "Unknown".
		/// </summary>
		public static string d(int algorithm)
		{
			string result;
			int value = algorithm;
			switch (value)
			{
				case 28929:
					result = "SHA1";
					break;
				case 28932:
					result = "SHA256";
					break;
				case 28933:
					result = "SHA384";
					break;
				case 28934:
					result = "SHA512";
					break;
				case 28935:
					result = "SHA224";
					break;
				case 28931:
					result = "MD2";
					break;
				case 28936:
					result = "MD4";
					break;
				case 28930:
					result = "MD5";
					break;
				case 28937:
					result = "RIPEMD160";
					break;
				case 28938:
					result = "CRC32";
					break;
				case 28939:
					result = "SSL3";
					break;
				case 28940:
					result = "GOST1994";
					break;
				case 28941:
					result = "WHIRLPOOL";
					break;
				case 28942:
					result = "POLY1305";
					break;
				case 28943:
					result = "SHA3_224";
					break;
				case 28946:
					result = "SHA3_256";
					break;
				case 28944:
					result = "SHA3_384";
					break;
				case 28945:
					result = "SHA3_512";
					break;
				case 28947:
					result = "BLAKE2S_128";
					break;
				case 28948:
					result = "BLAKE2S_160";
					break;
				case 28949:
					result = "BLAKE2S_224";
					break;
				case 28950:
					result = "BLAKE2S_256";
					break;
				case 28951:
					result = "BLAKE2B_160";
					break;
				case 28952:
					result = "BLAKE2B_256";
					break;
				case 28953:
					result = "BLAKE2B_384";
					break;
				case 28954:
					result = "BLAKE2B_512";
					break;
				case 28955:
					result = "SHAKE_128";
					break;
				case 28956:
					result = "SHAKE_256";
					break;
				case 28957:
					result = "SHAKE_128_LEN";
					break;
				case 28958:
					result = "SHAKE_256_LEN";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Maps a MAC algorithm name to its code, with the same OID fallback and empty catch as
		/// e(string). Some names overlap with the hash table but give different codes: "SHA256" is
		/// 29443 here and 28932 from e(string). Callers must therefore use the lookup that matches
		/// the setting they fill.
		/// </summary>
		public static int d(string name)
		{
			int result;
			int algorithm = 32767;
			if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29441), true) || SBStrUtils.__Global.StringEquals(name, "SHA1", true))
			{
				algorithm = 29441;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29442), true) || SBStrUtils.__Global.StringEquals(name, "SHA224", true))
			{
				algorithm = 29442;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29443), true) || SBStrUtils.__Global.StringEquals(name, "SHA256", true))
			{
				algorithm = 29443;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29444), true) || SBStrUtils.__Global.StringEquals(name, "SHA384", true))
			{
				algorithm = 29444;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29445), true) || SBStrUtils.__Global.StringEquals(name, "SHA512", true))
			{
				algorithm = 29445;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29446), true) || SBStrUtils.__Global.StringEquals(name, "MD5", true))
			{
				algorithm = 29446;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29447), true) || SBStrUtils.__Global.StringEquals(name, "RIPEMD", true))
			{
				algorithm = 29447;
			}
			else if (SBStrUtils.__Global.StringEquals(name, sbx200jo.a(29448), true) || SBStrUtils.__Global.StringEquals(name, "HMAC", true))
			{
				algorithm = 29448;
			}
			result = algorithm;
			if (result == 32767)
			{
				try
				{
					result = SBConstants.__Global.GetAlgorithmByOID(SBStrUtils.__Global.StrToOID(name), false);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Reverse of d(string) for its eight named codes; anything else gives "Unknown".
		/// </summary>
		public static string c(int algorithm)
		{
			string result;
			int value = algorithm;
			switch (value)
			{
				case 29441:
					result = "SHA1";
					break;
				case 29442:
					result = "SHA224";
					break;
				case 29443:
					result = "SHA256";
					break;
				case 29444:
					result = "SHA384";
					break;
				case 29445:
					result = "SHA512";
					break;
				case 29446:
					result = "MD5";
					break;
				case 29447:
					result = "RIPEMD";
					break;
				case 29448:
					result = "HMAC";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}

		/// <summary>
		/// Searches the 82 entries at indexes 0 to 81 of sbx200sh.f for a name where
		/// StringCompareIgnoreCase returns 0. The first hit returns sbx200sh.e at the same index,
		/// and no hit gives 32767. The bound is fixed, so both arrays must hold at least 82
		/// elements.
		/// </summary>
		public static int c(string name)
		{
			int index;
			int result = 32767;
			int last = 81;
			index = 0;
			if (index <= last)
			{
				// The loop stops when index equals last + 1, so incrementing last here makes 81
				// the final index compared.
				last++;
				do
				{
					if (SBStrUtils.__Global.StringCompareIgnoreCase(name, sbx200sh.f[index]) == 0)
					{
						result = sbx200sh.e[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Reverse search: the first index whose sbx200sh.e value equals code gives the sbx200sh.f
		/// entry, and no match gives "Unknown". If a code appears twice, the lower index wins.
		/// </summary>
		public static string b(int code)
		{
			int index;
			string result = "Unknown";
			int last = 81;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (code == sbx200sh.e[index])
					{
						result = sbx200sh.f[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Searches the 97 entries at indexes 0 to 96 of sbx200sh.b for code. It returns sbx200sh.c
		/// at the first matching index, or an empty string when none matches.
		/// </summary>
		public static string a(int code)
		{
			int index;
			string result = "";
			int last = 96;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (sbx200sh.b[index] == code)
					{
						result = sbx200sh.c[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Name-to-code counterpart of the method above over the same 97 entries. An unmatched name
		/// yields 25088 rather than 32767, so the two kinds of lookup in this file have different
		/// not-found values.
		/// </summary>
		public static int b(string name)
		{
			int index;
			int result = 25088;
			int last = 96;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (SBStrUtils.__Global.StringCompareIgnoreCase(name, sbx200sh.c[index]) == 0)
					{
						result = sbx200sh.b[index];
						break;
					}
					index++;
				} while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Combines an MGF name and a hash code into one MGF code. For MGF1, given as the literal
		/// or as sbx200jo.a(513), the hash selects the code: SHA1 514, SHA224 515, SHA256 516,
		/// SHA384 517, SHA512 518, RIPEMD160 519, WHIRLPOOL 520. Any other hash, including 32767,
		/// falls back to 513. Example: ("MGF1", 28932) returns 516.
		/// </summary>
		public static int a(string mgfAlgorithm, int hashAlgorithm)
		{
			int value;
			int result = 32767;
			if (SBStrUtils.__Global.StringEquals(mgfAlgorithm, sbx200jo.a(513), true) || SBStrUtils.__Global.StringEquals(mgfAlgorithm, "MGF1", true))
			{
				int hash = hashAlgorithm;
				switch (hash)
				{
					case 28929:
						result = 514;
						break;
					case 28935:
						result = 515;
						break;
					case 28932:
						result = 516;
						break;
					case 28933:
						result = 517;
						break;
					case 28934:
						result = 518;
						break;
					case 28937:
						result = 519;
						break;
					case 28941:
						result = 520;
						break;
					default:
						result = 513;
						break;
				}
			}
			else
			{
				// Any other name goes through sbx200jo.a with -1 as the second argument. The
				// outcome is kept only if it is one of 514 to 520; 513 and all other values leave
				// 32767, which the callers here treat as no change.
				value = (int)sbx200jo.a(mgfAlgorithm, -1L);
				if (value == 514 || value == 515 || value == 516 || value == 517 || value == 518 || value == 519 || value == 520)
				{
					result = value;
				}
			}
			return result;
		}

		/// <summary>
		/// Applies storages, revocation mode and option flags to a validator; storages are added
		/// first, each only when non-null. revocationMode 0 turns CRL and OCSP off, 2 makes CRL
		/// mandatory, 3 makes OCSP mandatory, 4 makes both mandatory, 5 uses CRL only, 6 OCSP only,
		/// and 7 both with CRL preferred. 1 and any other value use both with OCSP preferred. Every
		/// mode except 0 sets MandatoryRevocationCheck, and case 0 leaves RevocationCheckPreference
		/// untouched.
		/// </summary>
		public static void a(SBCertValidator.TElX509CertificateValidator validator, int revocationMode, bool offlineMode, bool ignoreChainErrors, int gracePeriod, bool useSystemStorages, bool ignoreSystemTrust, bool useMicrosoftCTL, SBCustomCertStorage.TElCustomCertStorage trustedCertificates, SBCustomCertStorage.TElCustomCertStorage knownCertificates, SBCRLStorage.TElCustomCRLStorage knownCRLs, SBOCSPStorage.TElOCSPResponseStorage knownOCSPResponses, SBCustomCertStorage.TElCustomCertStorage blockedCertificates)
		{
			if (trustedCertificates != null)
			{
				validator.AddTrustedCertificates(trustedCertificates);
			}
			if (knownCertificates != null)
			{
				validator.AddKnownCertificates(knownCertificates);
			}
			if (blockedCertificates != null)
			{
				validator.AddBlockedCertificates(blockedCertificates);
			}
			if (knownCRLs != null)
			{
				validator.AddKnownCRLs(knownCRLs);
			}
			if (knownOCSPResponses != null)
			{
				int index, last;
				// Responses are added one at a time by index 0 to Count-1. With Count 0, last is
				// -1 and the guard skips the loop.
				last = knownOCSPResponses.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						validator.AddKnownOCSPResponses(knownOCSPResponses[index]);
						index++;
					} while (index != last);
				}
			}
			validator.OfflineMode = offlineMode;
			validator.RevocationMomentGracePeriod = gracePeriod;
			switch (revocationMode)
			{
				case 0:
					validator.CheckCRL = false;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = false;
					break;
				case 2:
					validator.CheckCRL = true;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = true;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 3:
					validator.CheckCRL = false;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = true;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 4:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = true;
					validator.MandatoryOCSPCheck = true;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpCheckBoth;
					break;
				case 5:
					validator.CheckCRL = true;
					validator.CheckOCSP = false;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				case 6:
					validator.CheckCRL = false;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
				case 7:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferCRL;
					break;
				default:
					validator.CheckCRL = true;
					validator.CheckOCSP = true;
					validator.MandatoryCRLCheck = false;
					validator.MandatoryOCSPCheck = false;
					validator.MandatoryRevocationCheck = true;
					validator.RevocationCheckPreference = SBCertValidator.TSBX509RevocationCheckPreference.rcpPreferOCSP;
					break;
			}
			// Only true changes these settings. False leaves every Ignore flag,
			// ValidateInvalidCertificates and WeakAlgorithmHandlingMode as they already were on
			// the validator rather than resetting them.
			if (ignoreChainErrors)
			{
				validator.IgnoreCAKeyUsage = true;
				validator.IgnoreRevocationKeyUsage = true;
				validator.IgnoreSSLKeyUsage = true;
				validator.IgnoreBadOCSPChains = true;
				validator.IgnoreCRLIssuerKeyID = true;
				validator.IgnoreCertIssuerKeyID = true;
				validator.IgnoreCABasicConstraints = true;
				validator.IgnoreCANameConstraints = true;
				validator.ValidateInvalidCertificates = true;
				validator.WeakAlgorithmHandlingMode = SBCertValidator.TSBWeakAlgorithmHandlingMode.wahIgnore;
			}
			// These three properties are written on every call, after the revocation settings.
			validator.UseSystemStorages = useSystemStorages;
			validator.IgnoreSystemTrust = ignoreSystemTrust;
			validator.UseMicrosoftCTL = useMicrosoftCTL;
		}

		/// <summary>
		/// Returns the last Scheme value in the parameter string, with name and value each passed
		/// through sbx200jo.v first. Empty input, a null split or no Scheme pair gives an empty
		/// string. Other pairs are skipped, but one without '=' still reaches sbx200jo.b. Example:
		/// "Scheme=PSS;SaltSize=20" gives the result of sbx200jo.v("PSS").
		/// </summary>
		public static string a(string schemeParams)
		{
			string[] pairs;
			string scheme;
			scheme = "";
			if (SBStrUtils.__Global.StringIsEmpty(schemeParams))
			{
				return scheme;
			}
			pairs = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
			if (pairs != null)
			{
				string name, value;
				int index;
				for (index = 0; index < pairs.Length; index++)
				{
					if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '='))
					{
						sbx200jo.b(1048578, "Invalid scheme params value");
					}
					if (SBStrUtils.__Global.StringEquals(sbx200jo.v(name), "Scheme", true))
					{
						scheme = sbx200jo.v(value);
					}
				}
			}
			return scheme;
		}

		/// <summary>
		/// Applies scheme parameters to a certificate's RSA key material; a null certificate or a
		/// non-RSA key returns at once with nothing changed. Unlike ApplySchemeParams, it supports
		/// StrLabel and reports unknown names through sbx200jo.b. After parsing, the MGF code from
		/// a(string,int) is stored if one was found. Finally, the salt size defaults to the digest
		/// size of the given hash when four conditions hold: no SaltSize was given, a hash name is
		/// supplied, the MGF is 513, and the key is not in rsaPSS format.
		/// </summary>
		public static void a(SBX509.TElX509Certificate certificate, string schemeParams, string hashAlgorithm)
		{
			string[] pairs;
			int mgfHashAlgorithm, index, mgf, saltSize;
			string name, value;
			string mgfAlgorithm = null;
			if ((certificate != null ? !(certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial) : true))
			{
				return;
			}
			// Records an explicit SaltSize so the digest-size default below cannot overwrite it,
			// even when the explicit value is 0.
			bool saltSizeSet = false;
			if (!SBStrUtils.__Global.StringIsEmpty(schemeParams))
			{
				// mgfHashAlgorithm is only set inside this branch, and the MGF step that reads it
				// sits in the same branch, so an empty schemeParams leaves MGFAlgorithm alone.
				mgfHashAlgorithm = 32767;
				pairs = SBStrUtils.__Global.StringSplit(schemeParams, ';', true);
				if (pairs != null)
				{
					for (index = 0; index < pairs.Length; index++)
					{
						if (!SBStrUtils.__Global.StringSplitPV(pairs[index], out name, out value, '='))
						{
							sbx200jo.b(1048578, "Invalid scheme params value");
						}
						name = sbx200jo.v(name);
						value = sbx200jo.v(value);
						if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true))
						{
							(certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = (int)(SBStrUtils.__Global.StrToIntDef(value, 0));
							saltSizeSet = true;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "StrLabel", true))
						{
							(certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).StrLabel = value;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true))
						{
							(certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).TrailerField = (int)(SBStrUtils.__Global.StrToIntDef(value, 0));
						}
						else if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true))
						{
							mgfAlgorithm = value;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "MGFHashAlgorithm", true))
						{
							mgfHashAlgorithm = e(value);
						}
						else
						{
							// Scheme is accepted with no effect here; continue skips the
							// sbx200jo.b call that every other unrecognised name reaches.
							if (SBStrUtils.__Global.StringEquals(name, "Scheme", true))
							{
								continue;
							}
							sbx200jo.b(1048578, "Invalid scheme params value");
						}
					}
				}
				// With no MGFAlgorithm pair, mgfAlgorithm is still null when passed in. The result
				// is applied only if it differs from 32767.
				mgf = a(mgfAlgorithm, mgfHashAlgorithm);
				if (mgf != 32767)
				{
					(certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm = mgf;
				}
			}
			// The 513 test reads MGFAlgorithm after the write above. A scheme string that chose an
			// MGF1 variant with a known hash (514 to 520) therefore prevents the default salt.
			if ((!saltSizeSet) && (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm)) && ((certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).MGFAlgorithm == 513) && ((certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).KeyFormat != SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS))
			{
				// The hash name goes through e(string), so an unknown name gives 32767. Only a
				// positive digest size is stored; otherwise SaltSize stays as it was.
				saltSize = SBUtils.__Global.GetDigestSizeBytes(e(hashAlgorithm));
				if (saltSize > 0)
				{
					(certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).SaltSize = saltSize;
				}
			}
		}

		/// <summary>
		/// Renders a certificate's RSA settings as
		/// ";SaltSize=...;TrailerField=...;MGFAlgorithm=...", formatting each number with
		/// sbx200jo.a. A null or non-RSA certificate gives an empty string. For keys not in rsaPSS
		/// format, MGF and trailer are reported as 513 and 1 whatever the key material holds;
		/// SaltSize always comes from the key material. The names match those read by the
		/// scheme-parameter parsers above.
		/// </summary>
		public static string a(SBX509.TElX509Certificate certificate)
		{
			SBPublicKeyCrypto.TElRSAKeyMaterial keyMaterial;
			int mgfAlgorithm, trailerField;
			string result = "";
			if (certificate != null ? certificate.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial : false)
			{
				keyMaterial = certificate.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial;
				if (keyMaterial.KeyFormat == SBPublicKeyCrypto.TSBRSAKeyFormat.rsaPSS)
				{
					mgfAlgorithm = keyMaterial.MGFAlgorithm;
					trailerField = keyMaterial.TrailerField;
				}
				else
				{
					mgfAlgorithm = 513;
					trailerField = 1;
				}
				result = result + ";SaltSize=" + sbx200jo.a(keyMaterial.SaltSize) + ";TrailerField=" + sbx200jo.a(trailerField) + ";MGFAlgorithm=" + sbx200jo.a(mgfAlgorithm);
			}
			return result;
		}

		/// <summary>
		/// Builds an asynchronous signing request for a hash and returns it serialized as text.
		/// settings.Method 1 makes a PKCS#7 request and 0 a PKCS#1 request; settings.Mode 4 selects
		/// JSON encoding and any other value XML. The request carries PSK authentication from
		/// settings.KeyID and KeySecret, asks for the certificate chain, and has the scheme string
		/// applied through the matching ApplySchemeParams overload. Each object created here is
		/// handed to sbx200jo.a by reference in finally blocks, innermost first.
		/// </summary>
		public static string a(sbx200ab settings, string reserved1, string reserved2, string schemeParams, string hash)
		{
			SBDC.TElDCAsyncState state = null;
			SBDCSec.TElDCParameters parameters = null;
			byte[] hashBytes;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
			string operationId = null;
			System.IO.MemoryStream stream = null;
			SBDCDef.TElDCPKCS7SignParameters pkcs7Params = null;
			SBDCDef.TElDCX509SignParameters x509Params = null;
			object toFree;
			hashBytes = sbx200jo.e(hash);
			SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
			if (settings.Method == 1)
			{
				signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
			}
			else if (settings.Method == 0)
			{
				signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
			}
			else
			{
				// Any Method other than 0 or 1 reaches sbx200jo.b with code 1048578.
				sbx200jo.b(1048578, "Unsupported async sign method");
			}
			handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			parameters = new SBDCSec.TElDCParameters();
			try
			{
				handler.KeyID = settings.KeyID;
				handler.KeySecret = settings.KeySecret;
				// settings.ans is attached under the UTF-8 key "neocps" only when it has
				// characters; null or empty adds nothing.
				if ((settings.ans != null ? settings.ans.Length : 0) > 0)
				{
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(settings.ans), 0);
				}
				parameters.AsyncSignMethod = signMethod;
				parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = handler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				// settings.ano is both the security hash algorithm here and the hash algorithm
				// passed to the request factory below, so the two always agree.
				parameters.SecurityParameters.HashAlgorithm = settings.ano;
				parameters.PublicKeyAlgorithm = settings.anp;
				if (settings.Method == 1)
				{
					pkcs7Params = new SBDCDef.TElDCPKCS7SignParameters();
					try
					{
						ApplySchemeParams(pkcs7Params, schemeParams);
						// Both branches name the operation "MainOperation"; the id written to
						// operationId is not used afterwards.
						state = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS7SignRequest("MainOperation", hashBytes, settings.ano, pkcs7Params, SBUtils.__Global.EmptyArray(), parameters, ref operationId);
					}
					finally
					{
						// pkcs7Params is not needed after the request is created, so this inner
						// finally hands it to sbx200jo.a before serialization.
						toFree = pkcs7Params;
						sbx200jo.a(ref toFree);
						pkcs7Params = (SBDCDef.TElDCPKCS7SignParameters)toFree;
					}
				}
				else if (settings.Method == 0)
				{
					x509Params = new SBDCDef.TElDCX509SignParameters();
					try
					{
						ApplySchemeParams(x509Params, schemeParams);
						state = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", hashBytes, settings.ano, x509Params, false, SBUtils.__Global.EmptyArray(), parameters, ref operationId);
					}
					finally
					{
						// The X.509 sign parameters are handed off the same way once the PKCS#1
						// request exists.
						toFree = x509Params;
						sbx200jo.a(ref toFree);
						x509Params = (SBDCDef.TElDCX509SignParameters)toFree;
					}
				}
				// The state is written into the stream, the content is read back with
				// StreamReadAll and decoded as UTF-8. The return inside try still runs this
				// finally and the outer one.
				stream = new System.IO.MemoryStream();
				try
				{
					if (settings.Mode == 4)
					{
						state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					}
					else
					{
						state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					}
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				}
				finally
				{
					toFree = stream;
					sbx200jo.a(ref toFree);
					stream = (System.IO.MemoryStream)toFree;
				}
			}
			finally
			{
				// state, parameters and handler go to sbx200jo.a in that order, so handler, which
				// parameters.SecurityParameters refers to, comes after parameters.
				toFree = state;
				sbx200jo.a(ref toFree);
				state = (SBDC.TElDCAsyncState)toFree;
				toFree = parameters;
				sbx200jo.a(ref toFree);
				parameters = (SBDCSec.TElDCParameters)toFree;
				toFree = handler;
				sbx200jo.a(ref toFree);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)toFree;
			}
		}

		/// <summary>
		/// Reads a signing response and returns its signature through sbx200jo.b. The response uses
		/// the JSON or XML forms the method above writes. The text is UTF-8 encoded into a memory
		/// stream, rewound, and loaded as JSON when settings.Mode is 4, else as XML.
		/// settings.Method then picks the PKCS#7 or PKCS#1 processor, so both settings must match
		/// those used for the request. With any other Method no processor runs, and signature stays
		/// null, giving sbx200jo.b a length of 0.
		/// </summary>
		public static string a(sbx200ab settings, string response)
		{
			SBDC.TElDCAsyncState state = new SBDC.TElDCAsyncState();
			SBLists.TElByteArrayList certificates = null;
			SBLists.TElByteArrayList crls = null;
			byte[] responseBytes;
			byte[] hash = null;
			byte[] signature = null;
			byte[] extra = null;
			int signatureType = 0;
			object toFree;
			certificates = new SBLists.TElByteArrayList();
			crls = new SBLists.TElByteArrayList();
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				responseBytes = SBStrUtils.__Global.StrToUTF8(response);
				SBStreams.__Global.StreamWrite((System.IO.Stream)stream, responseBytes);
				// The position is reset to 0 after the write so loading starts at the first byte.
				SBStreams.__Global.StreamSetPosition(stream, 0L);
				if (settings.Mode == 4)
				{
					state.LoadFromStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				}
				else
				{
					state.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				if (settings.Method == 1)
				{
					// hash, signatureType, extra, certificates and crls are filled by the
					// processor, but only signature is used.
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS7SignResponse(state, ref hash, ref signatureType, ref signature, ref extra, certificates, crls);
				}
				else if (settings.Method == 0)
				{
					SBDCDef.__Global.DefaultDCRequestFactory().ProcessPKCS1SignResponse(state, ref hash, ref signatureType, ref signature, ref extra, certificates, crls);
				}
				return sbx200jo.b(signature, 0, signature != null ? signature.Length : 0);
			}
			finally
			{
				toFree = certificates;
				sbx200jo.a(ref toFree);
				certificates = (SBLists.TElByteArrayList)toFree;
				toFree = crls;
				sbx200jo.a(ref toFree);
				crls = (SBLists.TElByteArrayList)toFree;
				toFree = state;
				sbx200jo.a(ref toFree);
				state = (SBDC.TElDCAsyncState)toFree;
				toFree = stream;
				sbx200jo.a(ref toFree);
				stream = (System.IO.MemoryStream)toFree;
			}
		}

		public static void a(SBTSPClient.TElFileTSPClient client, string url, string defaultHashAlgorithm)
		{
			if (!SBStrUtils.__Global.StringStartsWith(url, "virtual://", true))
			{
				sbx200jo.b(1048584, "Unsupported timestamp type");
			}
			sbx200sg options = new sbx200sg();
			try
			{
				options.a(url);
				string reqPolicy = options.a("reqpolicy", "");
				// ReqPolicy is only set when a non-empty policy is present, so the client's
				// existing policy survives otherwise.
				if ((reqPolicy != null ? reqPolicy.Length : 0) > 0)
				{
					client.ReqPolicy = SBStrUtils.__Global.StrToOID(reqPolicy);
				}
				// halg is looked up with e(string); when it is absent or empty,
				// defaultHashAlgorithm is used instead, and an unknown name in either gives 32767.
				// Example: halg "SHA256" sets 28932.
				string hashAlgorithm = options.a("halg", "");
				if ((hashAlgorithm != null ? hashAlgorithm.Length : 0) > 0)
				{
					client.HashAlgorithm = e(hashAlgorithm);
				}
				else
				{
					client.HashAlgorithm = e(defaultHashAlgorithm);
				}
				// Only the text "true" turns these flags on. Any other value, or none, sets them
				// to false rather than keeping the client's previous setting.
				string flag = options.a("includecerts", "");
				client.IncludeCertificates = SBStrUtils.__Global.StringEquals(flag, "true", true);
				flag = options.a("hashonly", "");
				client.HashOnlyNeeded = SBStrUtils.__Global.StringEquals(flag, "true", true);
			}
			finally
			{
				object toFree = options;
				sbx200jo.a(ref toFree);
				options = (sbx200sg)toFree;
			}
		}

		/// <summary>
		/// True only when every bit of flag is set in value. For the single-bit flags used in this
		/// file that is a plain bit test, but a multi-bit flag such as 3 needs both bits.
		/// </summary>
		private static bool IsFlagSet(int flag, int value)
		{
			bool result = (flag & value) == flag;
			return result;
		}

		/// <summary>
		/// Adds increment to Result when all bits of flag are present in Source. Because it adds
		/// rather than ORs, calling it twice for the same flag would double that contribution.
		/// </summary>
		private static void AddIfFlagSet(ref FlagAccumulator accumulator, int flag, int increment)
		{
			if ((flag & accumulator.Source) == flag)
			{
				accumulator.Result = accumulator.Result + increment;
			}
		}

		/// <summary>
		/// Carries the input flags and the running total through the AddIfFlagSet calls in k. As a
		/// value type it has to travel by ref for the updates to reach the caller.
		/// </summary>
		private struct FlagAccumulator
		{
			public int Source;
			public int Result;
		}
	}
}
