/*
 * Defines groups of integer constants for PGP work: error codes, protection levels, signing
 * buffering modes, signature types and classes, certification types, and key and signature
 * validity results. Each group is a class holding public const ints and an empty public
 * constructor, so callers pass and compare plain ints rather than enum values. Every group except
 * the error codes carries an EnumTypeName attribute naming it.
 */
using System;

namespace SBPGPConstants
{
	public class PGPErrorCodes
	{
		/// <summary>
		/// The seven error codes run contiguously from 512 to 518, so a new code placed after
		/// Error6 would be 519.
		/// </summary>
		public const int Error0 = 512;
		public const int Error1 = 513;
		public const int Error2 = 514;
		public const int Error3 = 515;
		public const int Error4 = 516;
		public const int Error5 = 517;
		public const int Error6 = 518;

		public PGPErrorCodes() {}
	}

	[EnumTypeName("PGPProtectionType")]
	public class PGPProtectionType
	{
		public const int None = 0;
		public const int Low = 1;
		public const int Normal = 2;
		public const int High = 3;

		public PGPProtectionType() {}
	}

	[EnumTypeName("PGPSignBufferingMethod")]
	public class PGPSignBufferingMethod
	{
		public const int Memory = 0;
		public const int Stream = 1;

		public PGPSignBufferingMethod() {}
	}

	[EnumTypeName("PGPSignatureType")]
	public class PGPSignatureType
	{
		public const int Normal = 0;
		public const int OnePass = 1;
		public const int Detached = 2;
		public const int Cleartext = 3;

		public PGPSignatureType() {}
	}

	[EnumTypeName("PGPSignatureClass")]
	public class PGPSignatureClass
	{
		/// <summary>
		/// The four UID classes take values 3 to 6, in the same order as the four
		/// PGPCertificationType values 0 to 3. An index into one group therefore maps to the other
		/// by adding or subtracting 3, e.g. Casual 2 and UIDCasual 5.
		/// </summary>
		public const int Document = 0;
		public const int TextDocument = 1;
		public const int Standalone = 2;
		public const int UIDGeneric = 3;
		public const int UIDPersona = 4;
		public const int UIDCasual = 5;
		public const int UIDPositive = 6;
		public const int SubkeyBinding = 7;
		public const int PublicKeyBinding = 8;
		public const int DirectKey = 9;
		public const int KeyRevocation = 10;
		public const int SubkeyRevocation = 11;
		public const int CertRevocation = 12;
		public const int Timestamp = 13;
		public const int ThirdParty = 14;
		public const int NotSpecified = 15;

		public PGPSignatureClass() {}
	}

	[EnumTypeName("PGPCertificationType")]
	public class PGPCertificationType
	{
		public const int Generic = 0;
		public const int Persona = 1;
		public const int Casual = 2;
		public const int Positive = 3;

		public PGPCertificationType() {}
	}

	[EnumTypeName("PGPKeyValidity")]
	public class PGPKeyValidity
	{
		/// <summary>
		/// Both validity groups end with Unknown = 4, but their lower values differ. Valid is 1
		/// here and 0 in PGPSignatureValidity, so a value must never be checked against the wrong
		/// group.
		/// </summary>
		public const int NotValidated = 0;
		public const int Valid = 1;
		public const int Invalid = 2;
		public const int Failure = 3;
		public const int Unknown = 4;

		public PGPKeyValidity() {}
	}

	[EnumTypeName("PGPSignatureValidity")]
	public class PGPSignatureValidity
	{
		public const int Valid = 0;
		public const int Corrupted = 1;
		public const int UnknownAlgorithm = 2;
		public const int NoKey = 3;
		public const int Unknown = 4;

		public PGPSignatureValidity() {}
	}
}
