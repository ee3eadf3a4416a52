/*
 * Parses and keeps a DER-encoded X.509 certificate revocation list. It accepts the list as raw
 * bytes, Base64, PEM or stream input, and can write it back out, validate its signature against an
 * issuer certificate and compare it with another list. LoadFromBuffer decodes the input into
 * FCRLBinary and walks the ASN.1 tree. ParseCertList fills the issuer, update times, version,
 * algorithm and extensions, and records where the to-be-signed bytes sit. Validate later verifies
 * exactly those bytes against FSignature. Revoked entries are only materialised through
 * ParseRevokedCertificates and the virtual AddItemToList, IsPresent and GetCertItem hooks, whose
 * base versions store nothing.
 */
using System;
using System.IO;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBCustomCertStorage;
using SBCustomCrypto;
using SBDateTime;
using SBEncoding;
using SBHashFunction;
using SBLists;
using SBPEM;
using SBPublicKeyCrypto;
using SBPublicKeyFactory;
using SBRDN;
using SBRandom;
using SBSHA;
using SBSHA2;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBX509;
namespace SBCRL
{
	[PopulateAsyncMethods(false)]
	public class TElAbstractCRL : TSBControlBase
	{
		/// <summary>
		/// Numeric result codes returned by the loading, saving and validation methods; zero means
		/// success throughout.
		/// </summary>
		private const int SB_ALGORITHM_UNKNOWN = 32767;
		private const int SB_CERTIFICATE_ERROR_ASN_FORMAT = 8705;
		private const int SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM = 8706;
		private const int SB_CERTIFICATE_ERROR_CERT_INCORRECT = 8707;
		private const int SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT = 8708;
		private const int SB_CERTIFICATE_ERROR_EXTENSIONS_NOT_PERMITTED = 8709;
		private const int SB_CERTIFICATE_ERROR_KEY_TYPE_MISMATCH = 8710;
		private const int SB_CERTIFICATE_ERROR_BAD_CERT = 8711;
		private const int SB_CERTIFICATE_ERROR_BUFFER_TOO_SMALL = 8716;
		private const int SB_CRL_ERROR_VERIFICATION_FAILED = 8716;
		private const int SB_CERTIFICATE_ERROR_SHORT_BUFFER = 8717;
		private const int SB_CRL_ERROR_NOTHING_TO_VERIFY = 8718;
		private const int SB_CERTIFICATE_ERROR_NULL_KEY_MATERIAL = 8719;
		private const int SB_CRL_ERROR_ABSTRACT_METHOD_NOT_IMPLEMENTED = 8720;

		/// <summary>
		/// Standard ASN.1 DER tag bytes; 0xA0 is the context-specific constructed tag [0] that
		/// wraps the list extensions.
		/// </summary>
		private const int SB_ASN1_INTEGER = 0x02;
		private const int SB_ASN1_BIT_STRING = 0x03;
		private const int SB_ASN1_UTCTIME = 0x17;
		private const int SB_ASN1_GENERALIZEDTIME = 0x18;
		private const int SB_ASN1_SEQUENCE = 0x30;
		private const int SB_ASN1_CONTEXT_EXPLICIT = 0xA0;

		/// <summary>
		/// Bit tested in Extensions.Included to tell whether an issuing distribution point
		/// extension was loaded.
		/// </summary>
		private const int SB_CRL_EXTENSION_IDP = 16;
		private const string SB_PEM_X509_CRL = "X509 CRL";

		/// <summary>
		/// Decoded DER bytes of the whole list. It is emptied at the start of every load and
		/// released again when a load fails.
		/// </summary>
		protected internal byte[] FCRLBinary;
		/// <summary>
		/// Position and length of the to-be-signed part inside FCRLBinary, set only after a
		/// successful parse; a zero offset means nothing has been loaded.
		/// </summary>
		protected internal int FTBSOffset;
		protected internal int FTBSLen;
		protected internal TElRelativeDistinguishedName FIssuer;
		protected internal TElAlgorithmIdentifier FSignatureAlgorithm;
		protected internal DateTime FThisUpdate;
		protected internal DateTime FNextUpdate;
		protected internal int FVersion;
		protected internal string FLocation;
		protected internal byte[] FSignature;
		/// <summary>
		/// Together with FUseLegacyLoadMode, decides whether ParseRevokedCertificates builds items
		/// for every entry or only for the one matching a given certificate.
		/// </summary>
		protected internal bool FUseDelayedLoad;
		protected internal bool FUseLegacyLoadMode;
		protected internal TElCRLExtensions FExtensions;

		protected internal int GetSignatureAlgorithm()
		{
			int result;
			if (FSignatureAlgorithm != null)
			{
				result = FSignatureAlgorithm.Algorithm;
			}
			else
			{
				result = SB_ALGORITHM_UNKNOWN;
			}
			return result;
		}


		protected internal int GetCRLSize()
		{
			int result;
			if ( FCRLBinary != null )
			{
				result = FCRLBinary.Length;
			}
			else
			{
				result = 0;
			}
			return result;
		}


		/// <summary>
		/// Returns a copy, so callers cannot change the stored encoding through the result.
		/// </summary>
		protected internal byte[] GetCRLBinary()
		{
			byte[] result = SBUtils.__Global.CloneArray( FCRLBinary );
			return result;
		}


		/// <summary>
		/// Walks the TBSCertList fields in order: optional version, signature algorithm, issuer,
		/// thisUpdate, optional nextUpdate, optional revoked list and optional [0] extensions. The
		/// index i advances past each field that is present. Any structural mismatch returns
		/// SB_CERTIFICATE_ERROR_ASN_FORMAT. Once thisUpdate is read, missing optional fields end
		/// parsing with success.
		/// </summary>
		protected internal int ParseCertList(TElASN1ConstrainedTag Tag, bool LoadAllCerts, TElX509Certificate Cert, ref TElRevocationItem Item)
		{
			int result;
			result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
			int i;
			if ( Tag.TagId != SB_ASN1_SEQUENCE )
			{
				return result;
			}
			if ( Tag.Count < 1 )
			{
				return result;
			}
			i = 0;
			/* optional version field: a plain INTEGER holding 1 or 2 */
			if ( !Tag.GetField( i ).IsConstrained )
			{
				// The version is accepted only as a one-byte INTEGER holding 1 or 2, and either
				// value sets FVersion to 2. When the field is absent, FVersion keeps the value the
				// caller left, which LoadFromBuffer resets to 0.
				if ( ( Tag.GetField( i ).TagId != SB_ASN1_INTEGER ) || ( ( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content != null ? ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content.Length : 0 ) != 1 ) || ( ( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content[0] != 0x02 ) && ( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content[0] != 0x01 ) ) )
				{
					return result;
				}
				FVersion = 2;
				i = i + 1;
			}

			// The previous identifier is freed before a new one is built, so repeated loads do not
			// keep stale algorithm objects.
			if ( FSignatureAlgorithm != null )
			{
				object Obj = FSignatureAlgorithm; SBUtils.__Global.FreeAndNil( ref Obj ); FSignatureAlgorithm = (TElAlgorithmIdentifier) Obj;
			}
			try	{
				FSignatureAlgorithm = TElAlgorithmIdentifier.CreateFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( i ))));

			}
			catch (Exception E3)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E3, InternalObjectID))
				{
					throw;
				}
				else
				{
					result = SB_CRL_ERROR_BAD_SIGNATURE_ALGORITHM;
					return result;
				}

			}
			// The format error is re-armed because every remaining required field reports the same
			// code on failure.
			result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
			i = i + 1;
			if ( i >= Tag.Count )
			{
				return result;
			}
			/* issuer part */
			if ( !Tag.GetField( i ).IsConstrained )
			{
				return result;
			}
			if ( !FIssuer.LoadFromTag( ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( i ))), false ) )
			{
				return result;
			}
			i = i + 1;
			if ( i >= Tag.Count )
			{
				return result;
			}
			/* thisUpdate: */
			if ( Tag.GetField( i ).IsConstrained )
			{
				return result;
			}
			// Both UTCTime and GeneralizedTime encodings are accepted; any other primitive tag is
			// a format error.
			if ( Tag.GetField( i ).TagId == SB_ASN1_UTCTIME )
			{
				FThisUpdate = SBUtils.__Global.UTCTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content ), false );
			}
			else
			{
				if ( Tag.GetField( i ).TagId == SB_ASN1_GENERALIZEDTIME )
				{
					FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content ) );
				}
				else
				{
					return result;
				}
			}
			i = i + 1;
			/* PROCESS THE REST OF THE BLOCKS */
			result = 0;
			// With no nextUpdate present, FNextUpdate is reset to the empty date so that a value
			// from an earlier load is not kept.
			if ( i >= Tag.Count )
			{
				FNextUpdate = SBUtils.__Global.EmptyDateTime();
				return result;
			}
			// A primitive field here that is neither time type ends parsing with the success code
			// already set.
			if ( !Tag.GetField( i ).IsConstrained )
			{
				if ( Tag.GetField( i ).TagId == SB_ASN1_UTCTIME )
				{
					FNextUpdate = SBUtils.__Global.UTCTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content ), false );
				}
				else
				{
					if  (Tag.GetField( i ).TagId == SB_ASN1_GENERALIZEDTIME )
					{
						FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(Tag.GetField( i ))).Content ) );
					}
					else
					{
						return result;
					}
				}
				i = i + 1;
			}
			if ( i >= Tag.Count )
			{
				return result;
			}
			// The revoked list is parsed only when all entries are wanted or a certificate is
			// being looked up; otherwise it is skipped. LoadFromBuffer passes false and null, so
			// it always skips it.
			if ( Tag.GetField( i ).IsConstrained && ( Tag.GetField( i ).TagId == SB_ASN1_SEQUENCE ) )
			{
				if ( LoadAllCerts || ( Cert != null ) )
				{
					result = ParseRevokedCertificates( ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( i ))), Cert, ref Item );
				};
				i = i + 1;
			}
			if ( i >= Tag.Count )
			{
				return result;
			}
			// Extensions are allowed only when a version field was seen. A v1 list carrying [0]
			// extensions is rejected with SB_CERTIFICATE_ERROR_EXTENSIONS_NOT_PERMITTED.
			if ( Tag.GetField( i ).IsConstrained && ( Tag.GetField( i ).TagId == SB_ASN1_CONTEXT_EXPLICIT ) )
			{
				if ( FVersion != 2 )
				{
					result = SB_CERTIFICATE_ERROR_EXTENSIONS_NOT_PERMITTED;
					return result;
				};
				FExtensions.LoadFromTag( ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( i ))) );
			}
			else
			{
				return result;
			}
			result = 0;
			return result;
		}


		/// <summary>
		/// Checks every entry's shape: a SEQUENCE with at least two fields, the first being an
		/// INTEGER serial number. Only matching entries, or all entries in delayed legacy mode,
		/// have their date and extensions read into a TElRevocationItem. Item is set to the entry
		/// whose serial matches Cert. When several entries match, the last one wins.
		/// </summary>
		protected internal int ParseRevokedCertificates(TElASN1ConstrainedTag Tag, TElX509Certificate Cert, ref TElRevocationItem Item)
		{
			int result;
			TElRevocationItem Item1;
			int i;
			TElASN1ConstrainedTag CertTag;
			byte[] SN = null;
			bool CorrectCert;
			DateTime RevDate;

			Item = null;
			RevDate = SBUtils.__Global.EmptyDateTime();
			result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
			if ( Tag.TagId != SB_ASN1_SEQUENCE )
			{
				return result;
			}
			for ( i = 0; i < Tag.Count; i++ )
			{
				if ( ( !Tag.GetField( i ).IsConstrained ) || ( Tag.GetField( i ).TagId != SB_ASN1_SEQUENCE ) )
				{
					return result;
				}
				CertTag = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( i )));
				if ( CertTag.Count < 2 )
				{
					return result;
				}
				if ( CertTag.GetField( 0 ).IsConstrained || ( CertTag.GetField( 0 ).TagId != SB_ASN1_INTEGER ) )
				{
					return result;
				}
				SN = ((SBASN1Tree.TElASN1SimpleTag)(CertTag.GetField( 0 ))).Content;
				if ( Cert != null )
				{
					CorrectCert = SBX509.__Global.SerialNumberCorresponds( Cert, SN );
				}
				else
				{
					CorrectCert = false;
				}
				// With the constructor defaults (delayed load off, legacy mode on) this condition
				// reduces to CorrectCert, so only the entry matching Cert is built.
				if ( CorrectCert || ( FUseDelayedLoad && FUseLegacyLoadMode ) )
				{
					if ( !CertTag.GetField( 1 ).IsConstrained && ( CertTag.GetField( 1 ).TagId == SB_ASN1_UTCTIME ) )
					{
						RevDate = SBUtils.__Global.UTCTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(CertTag.GetField( 1 ))).Content ), false );
					}
					else
					{
						if ( !CertTag.GetField( 1 ).IsConstrained && ( CertTag.GetField( 1 ).TagId == SB_ASN1_GENERALIZEDTIME ) )
						{
							RevDate = SBUtils.__Global.GeneralizedTimeToDateTime( SBUtils.__Global.StringOfBytes( ((SBASN1Tree.TElASN1SimpleTag)(CertTag.GetField( 1 ))).Content ) );
						}
						else
						{
							return result;
						}
					}
					// A third field means entry extensions, which need a v2 list; for example, a
					// list without a version field and an entry of three fields fails here.
					if ( ( CertTag.Count == 3 ) && ( FVersion != 2 ) )
					{
						result = SB_CERTIFICATE_ERROR_EXTENSIONS_NOT_PERMITTED;
						return result;
					}
					Item1 = new TElRevocationItem( this );
					if ( CertTag.Count == 3 )
					{
						result = Item1.Extensions.LoadFromTag( ((SBASN1Tree.TElASN1ConstrainedTag)(CertTag.GetField( 2 ))) );
					}
					Item1.SerialNumber = SN;
					Item1.RevocationDate = RevDate;
					// The matching item is handed back through Item even when the list does not
					// take it, so in that case the caller becomes its owner.
					if ( CorrectCert )
					{
						Item = Item1;
					}
					// An item that the list did not accept and that is not returned to the caller
					// has no other owner, so it is freed here.
					if ( !AddItemToList( Item1 ) && !CorrectCert )
					{
						object Obj = Item1; SBUtils.__Global.FreeAndNil( ref Obj ); Item1 = (TElRevocationItem) Obj;
					}
				}
			}
			result = 0;
			return result;
		}


		/// <summary>
		/// The base returns false, so with this class alone every non-matching item is freed by
		/// ParseRevokedCertificates.
		/// </summary>
		protected internal virtual bool AddItemToList(TElRevocationItem Item)
		/* returns true if the item was taken into the internal CRL item list;
       otherwise the caller has to free the item */
		{
			bool result = false;
			return result;
		}


		/// <summary>
		/// A zero offset doubles as "not loaded". This works because the TBS part always follows
		/// the outer SEQUENCE header, so a parsed list never has offset 0.
		/// </summary>
		protected internal virtual byte[] GetTBS()
		{
			byte[] result;
			if (FTBSOffset > 0 && FTBSLen > 0 && FCRLBinary != null && FCRLBinary.Length > 0)
			{
				result = SBUtils.__Global.CloneArray(FCRLBinary, FTBSOffset, FTBSLen);
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}
			return result;
		}


		/// <summary>
		/// Legacy mode starts on and delayed load off, which limits revoked-entry parsing to
		/// lookups of a specific certificate.
		/// </summary>
		public TElAbstractCRL(Component Owner)
		{
			FSignatureAlgorithm = null;
			FIssuer = new TElRelativeDistinguishedName();
			FCRLBinary = SBUtils.__Global.EmptyArray();
			FExtensions = new TElCRLExtensions();
			FThisUpdate = SBUtils.__Global.EmptyDateTime();
			FNextUpdate = SBUtils.__Global.EmptyDateTime();
			FUseDelayedLoad = false;
			FUseLegacyLoadMode = true;
		}


		public TElAbstractCRL() : this((Component) null)
		{
		}


		/// <summary>
		/// FSignatureAlgorithm can still be null if no list was ever parsed, hence the separate
		/// check.
		/// </summary>
		public override void Destroy()
		{
			object Obj = FExtensions;
			SBUtils.__Global.FreeAndNil( ref Obj ); FExtensions = (TElCRLExtensions) Obj;
			SBUtils.__Global.ReleaseArray( ref FCRLBinary );
			Obj = FIssuer;
			SBUtils.__Global.FreeAndNil( ref Obj ); FIssuer = (TElRelativeDistinguishedName) Obj;
			if (FSignatureAlgorithm != null)
			{
				Obj =  FSignatureAlgorithm;
				 SBUtils.__Global.FreeAndNil( ref Obj ); FSignatureAlgorithm = (TElAlgorithmIdentifier) Obj;
			}
			base.Destroy();
		}


		/// <summary>
		/// Copies the fields directly and then rebuilds this object by saving Source and reloading
		/// the bytes. The parsed state therefore comes from the encoding, and any reload failure
		/// raises EElCRLError. Location is reapplied after the reload.
		/// </summary>
		public virtual new void Assign(TElAbstractCRL Source)
		{
			byte[] Buf;

			FTBSOffset = Source.FTBSOffset;
			FTBSLen = Source.FTBSLen;
			FCRLBinary = SBUtils.__Global.CloneArray( Source.FCRLBinary );
			Source.FIssuer.CopyTo( FIssuer );
			if ( Source.FSignatureAlgorithm != null )
			{
				if ( FSignatureAlgorithm == null )
				{
					FSignatureAlgorithm = new TElAlgorithmIdentifier();
				}
				FSignatureAlgorithm.Assign( Source.FSignatureAlgorithm );
			}
			else
			{
				object Obj =  FSignatureAlgorithm;
				 SBUtils.__Global.FreeAndNil( ref Obj ); FSignatureAlgorithm = (TElAlgorithmIdentifier) Obj;
			}
			FThisUpdate = Source.FThisUpdate;
			FNextUpdate = Source.FNextUpdate;
			FVersion = Source.FVersion;
			FLocation = Source.FLocation;
			FSignature = Source.FSignature;
			FExtensions.Assign( Source.FExtensions );
			Source.SaveToBuffer( out Buf );
			if ( LoadFromBuffer( Buf ) != 0 )
			{
				throw new EElCRLError( "Invalid CRL" );
			};
			Location = Source.Location;
			SBUtils.__Global.ReleaseArray( ref Buf );
		}


		public virtual TElAbstractCRL Clone()
		{
			throw new EElCRLError( SB_CRL_ERROR_ABSTRACT_METHOD_NOT_IMPLEMENTED, "Cannot clone abstract CRL object" );
		}


		/// <summary>
		/// A null buffer is passed on with size 0.
		/// </summary>
		public new int LoadFromBuffer(byte[] Buffer)
		{
			int result = LoadFromBuffer( Buffer, 0, ( ( Buffer != null ) ? Buffer.Length : 0 ) );
			return result;
		}


		/// <summary>
		/// Decodes the input, then requires exactly one top-level SEQUENCE of three parts:
		/// TBSCertList, signature algorithm and signature BIT STRING. Returns 0 on success or an
		/// error code. On error, FCRLBinary is released in the finally block, so CRLSize reads 0
		/// afterwards.
		/// </summary>
		public virtual int LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
		{
			int result = 0;
			int NewSize = 0;
			TElASN1ConstrainedTag Tag = null;
			TElASN1ConstrainedTag Child;
			TElAlgorithmIdentifier AI;
			TElRevocationItem Item;
			object Obj;

			// Resetting the version and TBS position here means a failed load cannot leave the
			// previous list's TBS location pointing into new bytes.
			FVersion = 0;
			FTBSOffset = 0;
			FTBSLen = 0;
			SBUtils.__Global.ReleaseArray( ref FCRLBinary );
			NewSize = 0;
			// Unicode Base64 is tested before plain Base64; anything else is taken as binary.
			// Decoding first allocates Size bytes, then trims to the decoded length reported in
			// NewSize.
			if ( SBPEM.__Global.IsBase64UnicodeSequence( Buffer, StartIndex, Size ) )
			{
				NewSize = Size;
				SBUtils.__Global.SetLength( ref FCRLBinary, NewSize );
				SBEncoding.__Global.Base64UnicodeDecode( Buffer, StartIndex, Size, ref FCRLBinary, 0, ref NewSize );
				SBUtils.__Global.SetLength( ref FCRLBinary, NewSize );
			}
			else
			{
				if ( SBPEM.__Global.IsBase64Sequence( Buffer, StartIndex, Size ) )
				{
					NewSize = Size;
					SBUtils.__Global.SetLength( ref FCRLBinary, NewSize );
					SBEncoding.__Global.Base64Decode( Buffer, StartIndex, Size, ref FCRLBinary, 0, ref NewSize );
					SBUtils.__Global.SetLength( ref FCRLBinary, NewSize );
				}
				else
				{
					FCRLBinary = SBUtils.__Global.CloneArray( Buffer, StartIndex, Size );
					NewSize = Size;
				}
			}
			// The loaded bytes are also fed to the library's random generator as seed material.
			SBRandom.__Global.SBRndSeed( FCRLBinary );
			Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
				// The value returned here, -1 on failure, is reused at the end as the length
				// FCRLBinary is trimmed to, so bytes after the first element are dropped.
				Size = Tag.LoadFromBufferSingle( FCRLBinary, 0, NewSize );
				if ( Size == -1 )
				{
					result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
					return result;
				}
				if ( Tag.Count != 1 )
				{
					result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
					return result;
				}
				Child = ((SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField( 0 )));
				if ( !Child.IsConstrained || ( Child.TagId != SB_ASN1_SEQUENCE ) || ( Child.Count != 3 ) )
				{
					result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
					return result;
				}
				if ( !Child.GetField( 0 ).IsConstrained )
				{
					result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
					return result;
				}
				Item = null;
				// ParseCertList runs before the TBS position is recorded; on failure FTBSOffset
				// and FTBSLen stay 0 and Validate reports nothing to verify.
				result = ParseCertList( ((SBASN1Tree.TElASN1ConstrainedTag)(Child.GetField( 0 ))), false, null, ref Item );
				if ( result != 0 )
				{
					return result;
				}
				FTBSOffset = (int) Child.GetField( 0 ).TagOffset;
				FTBSLen = (int) Child.GetField( 0 ).TagSize;
				result = SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT;
				if ( !Child.GetField( 1 ).IsConstrained )
				{
					result = SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT;
					return result;
				}
				try
				{
					AI = TElAlgorithmIdentifier.CreateFromTag(((SBASN1Tree.TElASN1ConstrainedTag)(Child.GetField( 1 ))));

				}
				catch (Exception E4)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E4, InternalObjectID))
					{
						throw;
					}
					else
					{
						result = SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT;
						return result;
					}

				}
				// The outer algorithm must equal the one inside the TBS part; a mismatch is
				// reported as an incorrect signature.
				if ( !AI.Equals( FSignatureAlgorithm ) )
				{
					Obj = AI; SBUtils.__Global.FreeAndNil( ref Obj ); AI = (TElAlgorithmIdentifier) Obj;
					result = SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT;
					return result;
				}
				Obj = AI;
				SBUtils.__Global.FreeAndNil( ref Obj ); AI = (TElAlgorithmIdentifier) Obj;
				if ( Child.GetField( 2 ).IsConstrained || ( Child.GetField( 2 ).TagId != SB_ASN1_BIT_STRING ) )
				{
					result = SB_CERTIFICATE_ERROR_ASN_FORMAT;
					return result;
				}
				FSignature = ((SBASN1Tree.TElASN1SimpleTag)(Child.GetField( 2 ))).Content;
				// The first byte of BIT STRING content counts unused bits. A zero count is
				// stripped, so content 00 AB CD leaves AB CD as the signature; a non-zero first
				// byte is kept unchanged.
				if ( ( FSignature != null ? FSignature.Length : 0 ) > 0 )
				{
					if ( FSignature[0] == 0 )
					{
						FSignature = SBUtils.__Global.CloneArray( FSignature, 1, ( FSignature != null ? FSignature.Length : 0 ) - 1 );
					}
				}
				SBUtils.__Global.SetLength( ref FCRLBinary, Size );
				result = 0;
			}
			finally
			{
				Obj = Tag;
				SBUtils.__Global.FreeAndNil( ref Obj ); Tag = (TElASN1ConstrainedTag) Obj;
				if (result != 0)
				{
					SBUtils.__Global.ReleaseArray( ref FCRLBinary );
				}
			}			
			return result;
		}


		/// <summary>
		/// Decode is called twice: the first call, with an empty buffer, only reports the needed
		/// Size; the second fills the resized buffer. The decoded DER then goes through
		/// LoadFromBuffer.
		/// </summary>
		public int LoadFromBufferPEM(byte[] Buffer, string Passphrase)
		{
			int result;
			string Header = null;
			int Size;
			byte[] Bin = null;
			Size = 0;
			SBPEM.__Global.Decode( Buffer, ref Bin, Passphrase, ref Size, ref Header );
			SBUtils.__Global.SetLength( ref Bin, Size );
			result = SBPEM.__Global.Decode( Buffer, ref Bin, Passphrase, ref Size, ref Header );
			if ( result != 0 )
			{
				return result;
			}
			SBUtils.__Global.SetLength( ref Bin, Size );
			result = LoadFromBuffer( Bin );
			SBUtils.__Global.ReleaseArray( ref Bin );
			return result;
		}


		/// <summary>
		/// Two-call sizing: the first call with Size 0 sets Size to the stored length. For a
		/// 1180-byte list, Size becomes 1180, the buffer is grown, and the second call copies. On
		/// failure the returned buffer is empty.
		/// </summary>
		public int SaveToBuffer(out byte[] Buffer)
		{
			int result;
			int Size = 0;
			Buffer = null;
			SaveToBuffer( ref Buffer, ref Size );
			SBUtils.__Global.SetLength( ref Buffer, Size );
			result = SaveToBuffer( ref Buffer, ref Size );
			if (result == 0)
			{
				SBUtils.__Global.SetLength( ref Buffer, Size );
			}
			else
			{
				SBUtils.__Global.SetLength( ref Buffer, 0 );
			}
			return result;
		}


		/// <summary>
		/// Returns SB_CERTIFICATE_ERROR_NULL_KEY_MATERIAL when nothing is loaded. When Size is too
		/// small it still reports the required length through Size, so callers can retry.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int result;
			if ( ( FCRLBinary != null ? FCRLBinary.Length : 0 ) == 0 )
			{
				result = SB_CERTIFICATE_ERROR_NULL_KEY_MATERIAL;
			}
			else
			{
				if ( Size >= ( FCRLBinary != null ? FCRLBinary.Length : 0 ) )
				{
					Size = FCRLBinary != null ? FCRLBinary.Length : 0;
					SBUtils.__Global.SBMove( FCRLBinary, 0, Buffer, 0, Size );
					result = 0;
				}
				else
				{
					Size = FCRLBinary != null ? FCRLBinary.Length : 0;
					result = SB_CERTIFICATE_ERROR_SHORT_BUFFER;
				}
			}
			return result;
		}


		public byte[] SaveToBuffer()
		{
			byte[] result = SBUtils.__Global.CloneArray( FCRLBinary );
			return result;
		}


		/// <summary>
		/// Same two-call sizing as SaveToBuffer; it relies on the first PEM call leaving the needed
		/// length in Size.
		/// </summary>
		public int SaveToBufferPEM(out byte[] Buffer, string Passphrase = "")
		{
			int result;
			int Size = 0;
			Buffer = null;
			SaveToBufferPEM( ref Buffer, ref Size, Passphrase );
			SBUtils.__Global.SetLength( ref Buffer, Size );
			result = SaveToBufferPEM( ref Buffer, ref Size, Passphrase );
			if (result == 0)
			{
				SBUtils.__Global.SetLength( ref Buffer, Size );
			}
			else
			{
				SBUtils.__Global.SetLength( ref Buffer, 0 );
			}
			return result;
		}


		/// <summary>
		/// Wraps the stored DER bytes in PEM with the "X509 CRL" label. A failed encode is reported
		/// as SB_CERTIFICATE_ERROR_BUFFER_TOO_SMALL.
		/// </summary>
		public int SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Passphrase = "")
		{
			int result;
			byte[] Bin;
			result = SaveToBuffer(out Bin);
			if (result != 0)
			{
				return result;
			}
			if ( !SBPEM.__Global.Encode( Bin, ref Buffer, ref Size, SB_PEM_X509_CRL, false, Passphrase ) )
			{
				result = SB_CERTIFICATE_ERROR_BUFFER_TOO_SMALL;
			}
			SBUtils.__Global.ReleaseArray( ref Bin );
			return result;
		}


		/// <summary>
		/// Count 0 means read to the end; otherwise Count is capped at what remains. With length
		/// 500, position 100 and Count 1000, it reads 400 bytes. The buffer is trimmed to the bytes
		/// actually read.
		/// </summary>
		public virtual int LoadFromStream(Stream Stream, int Count = 0)
		{
			int result;
			byte[] Buffer = null;
			int Read;
			if ( Count == 0 )
			{
				Count = (int) ( Stream.Length - Stream.Position) ;
			}
			else
			{
				Count = (int) SBUtils.__Global.Min( (long) Count, Stream.Length - Stream.Position );
			}
			SBUtils.__Global.SetLength( ref Buffer, Count );
			Read = Stream.Read( Buffer, 0, Count );
			SBUtils.__Global.SetLength( ref Buffer, Read );
			result = LoadFromBuffer( Buffer );
			SBUtils.__Global.ReleaseArray( ref Buffer );
			return result;
		}


		/// <summary>
		/// Count 0 reads the rest of the stream. Unlike LoadFromStream, a non-zero Count is used as
		/// given, without capping.
		/// </summary>
		public int LoadFromStreamPEM(Stream Stream, string Passphrase = "", int Count = 0)
		{
			int result;
			byte[] Buffer = null;
			if ( Count == 0 )
			{
				Count = (int) ( Stream.Length - Stream.Position) ;
			}
			SBUtils.__Global.SetLength( ref Buffer, Count );
			Stream.Read( Buffer, 0, ( Buffer != null ) ? Buffer.Length : 0 );
			result = LoadFromBufferPEM( Buffer, Passphrase );
			SBUtils.__Global.ReleaseArray( ref Buffer );
			return result;
		}


		/// <summary>
		/// First checks that every issuer attribute value is found among the certificate subject's
		/// values for the same OID; extra subject attributes are allowed. It then builds a verifier
		/// for the list's signature algorithm, loads the certificate's key and verifies the TBS
		/// bytes against FSignature. Returns 0 only when that verification succeeds.
		/// </summary>
		public int Validate(TElX509Certificate Certificate)
		{
			int result;
			TElByteArrayList SubjectOIDValues;
			TElPublicKeyCrypto PublicKeyCrypto = null;
			TElKeyMaterial PublicKey;
			TElPublicKeyCryptoFactory Factory;
			int i;
			object Obj;

			SBUtils.__Global.CheckLicenseKey();
			if ( Certificate == null )
			{
				result = SB_CERTIFICATE_ERROR_BAD_CERT;
				return result;
			}
			SubjectOIDValues = new TElByteArrayList();
			try
			{
				result = 0;
				for ( i = 0; i < FIssuer.Count; i++ )
				{
					Certificate.SubjectRDN.GetValuesByOID( FIssuer.get_OIDs( i ), SubjectOIDValues );
					if ( SubjectOIDValues.IndexOf( FIssuer[i] ) < 0 )
					{
						result = SB_CERTIFICATE_ERROR_CERT_INCORRECT;
						break;
						/* not full match */
					}
				}
			}
			finally
			{
				Obj = SubjectOIDValues;
				SBUtils.__Global.FreeAndNil( ref Obj ); SubjectOIDValues = (TElByteArrayList) Obj;
			}
			if ( result != 0 )
			{
				return result;
			}
			PublicKeyCrypto = null;
			try
			{
				Factory = new TElPublicKeyCryptoFactory();
				try
				{
					PublicKeyCrypto = Factory.CreateInstance( FSignatureAlgorithm.Algorithm );
				}
				finally
				{
					Obj = Factory;
					SBUtils.__Global.FreeAndNil( ref Obj ); Factory = (TElPublicKeyCryptoFactory) Obj;
				}
			}
			catch (Exception E5)
			{
				// When the handler does not rethrow, PublicKeyCrypto stays null and the failure
				// surfaces as SB_CERTIFICATE_ERROR_KEY_TYPE_MISMATCH below.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E5, InternalObjectID))
				{
					throw;
				}
			}
			if ( PublicKeyCrypto == null )
			{
				result = SB_CERTIFICATE_ERROR_KEY_TYPE_MISMATCH;
				return result;
			}
			try
			{
				if ( PublicKeyCrypto is TElRSAPublicKeyCrypto ) 
				{
					( PublicKeyCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				};
				try
				{
					PublicKey = Certificate.KeyMaterial;
					if ( PublicKey == null )
					{
						result = SB_CERTIFICATE_ERROR_KEY_TYPE_MISMATCH;
						return result;
					}
					PublicKeyCrypto.LoadParameters( FSignatureAlgorithm );
					PublicKeyCrypto.KeyMaterial = PublicKey as TElPublicKeyMaterial;
				}
				catch (Exception E5)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E5, InternalObjectID))
					{
						throw;
					} else
					{
						result = SB_CERTIFICATE_ERROR_BAD_CERT; 
					}
					return result;
				}
				// FTBSLen is 0 until a load succeeds, so an unloaded list yields
				// SB_CRL_ERROR_NOTHING_TO_VERIFY instead of a verification attempt.
				if (FTBSLen != 0)
				{
					try
					{
						if ((int) PublicKeyCrypto.VerifyDetached( FCRLBinary , FTBSOffset, FTBSLen, FSignature, 0, ( FSignature != null ? FSignature.Length : 0 ) ) == 0)
						{
							result = 0;
						}
						else
						{
							result = SB_CERTIFICATE_ERROR_SIGNATURE_INCORRECT;
						}
					}
					catch (Exception E5)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E5, InternalObjectID))
						{
							throw;
						} else
						{
							result = SB_CRL_ERROR_VERIFICATION_FAILED; 
						}
					}
				}
				else
				{
					result = SB_CRL_ERROR_NOTHING_TO_VERIFY;
				}
			}
			finally
			{
				Obj = PublicKeyCrypto;
				SBUtils.__Global.FreeAndNil( ref Obj ); PublicKeyCrypto = (TElPublicKeyCrypto) Obj;
			}			
			return result;
		}


		/// <summary>
		/// Treats two lists as the same when their issuers match and their distribution point
		/// scopes agree. Both lacking the IDP extension counts as a match, while only one having it
		/// does not. With both present, the reason flags, scope flags, indirect flag and
		/// distribution point must be equal. Update times are compared only when CheckUpdateTime is
		/// set.
		/// </summary>
		public bool SameCRL(TElAbstractCRL CRL, bool CheckUpdateTime)
		{
			bool result;
			TElIssuingDistributionPointCRLExtension ThisIdpExt;
			TElIssuingDistributionPointCRLExtension IdpExt;
			result = false;
			if ( !SBRDN.__Global.CompareRDN( Issuer, CRL.Issuer ) )
			{
				return result;
			}
			if ( ( ( Extensions.Included & SB_CRL_EXTENSION_IDP ) == 0) && ( ( CRL.Extensions.Included & SB_CRL_EXTENSION_IDP) == 0 ) )
			{
				result = true;
				return result;
			}
			if ( ( ( Extensions.Included & SB_CRL_EXTENSION_IDP) != SB_CRL_EXTENSION_IDP ) || ( ( CRL.Extensions.Included & SB_CRL_EXTENSION_IDP ) != SB_CRL_EXTENSION_IDP ) )
			{
				return result;
			}
			ThisIdpExt = Extensions.IssuingDistributionPoint;
			IdpExt = CRL.Extensions.IssuingDistributionPoint;
			if ( ( ThisIdpExt == null ) || ( IdpExt == null ) ) {
				return result;
			};
			if ( ( ThisIdpExt.FReasonFlags != IdpExt.FReasonFlags ) || ( ThisIdpExt.FOnlyContainsUserCerts != IdpExt.FOnlyContainsUserCerts ) || ( ThisIdpExt.FOnlyContainsCACerts != IdpExt.FOnlyContainsCACerts ) || ( ThisIdpExt.FOnlyContainsAttributeCerts != IdpExt.FOnlyContainsAttributeCerts ) || ( ThisIdpExt.FIndirectCRL != IdpExt.FIndirectCRL ) )
			{
				return result;
			}
			result = ThisIdpExt.FDistributionPoint.Equals( IdpExt.FDistributionPoint );
			if ( CheckUpdateTime && result )
			{
				result = ThisUpdate == CRL.ThisUpdate && (NextUpdate == CRL.NextUpdate);
			};
			return result;
		}


		/// <summary>
		/// Hashes the whole stored encoding, not only the TBS part, with the algorithm identified
		/// by Alg.
		/// </summary>
		public byte[] GetCRLHash(int Alg)
		{
			byte[] result = TElHashFunction.Hash( Alg, FCRLBinary, 0, FCRLBinary != null ? FCRLBinary.Length : 0 );
			return result;
		}


		/// <summary>
		/// Byte-for-byte comparison of the stored encodings; lists that differ only in Location
		/// compare equal.
		/// </summary>
		public bool Equals(TElAbstractCRL CRL)
		{
			bool result = (
			  (CRL.FCRLBinary != null ? CRL.FCRLBinary.Length : 0) == (FCRLBinary != null ? FCRLBinary.Length : 0)?
			  SBUtils.__Global.CompareMem(CRL.FCRLBinary, 0, FCRLBinary, 0, FCRLBinary != null ? FCRLBinary.Length : 0):
			  false);
			return result;
		}


		/// <summary>
		/// The base class holds no revoked items, so it reports false for every certificate.
		/// </summary>
		public virtual bool IsPresent(TElX509Certificate Certificate)
		{
			bool result = false;
			return result;
		}


		public virtual TElRevocationItem GetCertItem(TElX509Certificate Certificate)
		{
			TElRevocationItem result = null;
			return result;
		}


		public byte[] CRLBinary
		{
			get
			{
				byte[] result = GetCRLBinary();
				return result;
			}
		}


		public int CRLSize
		{
			get
			{
				int result = GetCRLSize();
				return result;
			}
		}


		/// <summary>
		/// Returns the owned extensions object itself, not a copy; it is freed in Destroy.
		/// </summary>
		public TElCRLExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
		}


		public TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}


		public string Location
		{
			get
			{
				return FLocation;
			}
			set
			{
				FLocation = value;
			}
		}


		public DateTime NextUpdate
		{
			get
			{
				return FNextUpdate;
			}
			set
			{
				FNextUpdate = value;
			}
		}


		/// <summary>
		/// Returns the stored array without copying, with the leading zero unused-bits byte already
		/// removed.
		/// </summary>
		public byte[] Signature
		{
			get
			{
				return FSignature;
			}
		}


		public int SignatureAlgorithm
		{
			get
			{
				int result = GetSignatureAlgorithm();
				return result;
			}
		}


		public TElAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get
			{
				return FSignatureAlgorithm;
			}
		}


		public byte[] TBS
		{
			get
			{
				byte[] result = GetTBS();
				return result;
			}
		}


		public DateTime ThisUpdate
		{
			get
			{
				return FThisUpdate;
			}
			set
			{
				FThisUpdate = value;
			}
		}
	}
}
