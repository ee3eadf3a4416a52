/*
 * Models an ASN.1 AlgorithmIdentifier, a SEQUENCE holding an OBJECT IDENTIFIER and optional
 * parameters, and also serves as the factory that picks a descendant class from an OID. The static
 * Create methods map an OID, a numeric algorithm or encoded bytes to a descendant; the instance
 * then loads from or saves to a TElASN1ConstrainedTag. Loading and saving go through the virtual
 * hooks CheckAlgorithmOID, LoadParameters and SaveParameters, so a descendant's overrides decide
 * which OIDs it accepts and how the parameter field is read and written. The two stored fields,
 * the OID bytes and the numeric algorithm, change together only through SetAlgorithmOID. The
 * buffer-based methods wrap the tag-based ones and free their temporary tag in a finally block.
 */
using System;
using SBConstants;
using SBUtils;

using SBASN1Tree;


namespace SBAlgorithmIdentifier
{
	/// <summary>
	/// Contains algorithm identifier properties.
	/// </summary>
	public class TElAlgorithmIdentifier: SBBaseClasses.TSBDisposableBase

	{
		/// <summary>
		/// Raw OID content bytes, without the ASN.1 tag and length. It is set by SetAlgorithmOID to
		/// a clone of the caller's array and starts as an empty array.
		/// </summary>
		internal byte[] FAlgorithmOID;
		/// <summary>
		/// Numeric algorithm matching FAlgorithmOID. It is looked up in the public-key table first,
		/// then in the signature table, and it starts at 32767, the value the lookups return when
		/// nothing matches.
		/// </summary>
		internal int FAlgorithm;
		/// <summary>
		/// The default parameter reader accepts only an OID followed by a NULL (ASN.1 tag 5). A tag
		/// with just the OID, or with a second field of another type, is rejected. Descendants with
		/// real parameters replace this.
		/// </summary>
		internal virtual void LoadParameters( TElASN1ConstrainedTag Tag)
		{
			// Count must be exactly 2, so the NULL is mandatory here even though LoadFromTag
			// allows a one-field tag.
			if ( ( Tag.Count != 2 ) || ( !Tag.GetField( 1 ).CheckType( 5, false ) ) )
			{
				throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier parameters" );
			}
		}
		/// <summary>
		/// Default writer mirrors LoadParameters: it appends a NULL as field 1, so the saved
		/// SEQUENCE always has two fields unless a descendant overrides this.
		/// </summary>
		internal virtual void SaveParameters( TElASN1ConstrainedTag Tag)
		{
			// The new field is added first and then given tag 5. Field 1 exists only after this
			// AddField, because SaveToTag has already placed the OID at index 0.
			Tag.AddField( false );
			Tag.GetField( 1 ).TagId = 5;
		}
		/// <summary>
		/// Decides whether an OID belongs to this class. The base version rejects every OID, so a
		/// plain TElAlgorithmIdentifier never accepts one through SetAlgorithmOID or LoadFromTag.
		/// Descendants override it to accept their own OIDs.
		/// </summary>
		internal virtual bool CheckAlgorithmOID( byte[] OID)
		{
			bool Result = false;
			return Result;
			
		}
		/// <summary>
		/// Converts a numeric algorithm to an OID and then goes through SetAlgorithmOID, so the
		/// numeric value actually stored is looked up again from that OID, and the change is
		/// dropped if CheckAlgorithmOID refuses the OID.
		/// </summary>
		internal virtual void SetAlgorithm( int Value)
		{
			byte[] aOID = SBConstants.__Global.GetOIDByPKAlgorithm( Value );
			
			// The public-key table is tried first. The signature table is consulted only when it
			// returns null or a zero-length array.
			if ( ( aOID == null ) || ( aOID == null ? 0 : aOID.Length ) == 0 )
			{
				aOID = SBConstants.__Global.GetOIDBySigAlgorithm( Value );
			}
			SetAlgorithmOID( aOID );
		}
		/// <summary>
		/// The single place where FAlgorithmOID and FAlgorithm are written together after
		/// construction. Assign also writes both fields directly.
		/// </summary>
		internal virtual void SetAlgorithmOID( byte[] Value)
		{
			
			// A rejected OID is ignored without an exception, and the previous OID and algorithm
			// stay in place. Callers that need an error must check CheckAlgorithmOID themselves,
			// as LoadFromTag does.
			if ( !CheckAlgorithmOID( Value ) )
			{
				return;
			}
			// 32767 is what the lookup returns for an OID missing from the public-key table, and
			// that triggers the fallback to the signature table. If both miss, FAlgorithm ends up
			// as 32767.
			int aAlgorithm = SBConstants.__Global.GetPKAlgorithmByOID( Value );
			if ( aAlgorithm == 32767 )
			{
				aAlgorithm = SBConstants.__Global.GetSigAlgorithmByOID( Value );
			}
			// The caller's array is cloned, so later changes to the argument do not alter this
			// identifier.
			this.FAlgorithmOID = SBUtils.__Global.CloneArray(Value);
			this.FAlgorithm = aAlgorithm;
		}
		/// <summary>
		/// The base Is* queries and GetSignatureHashAlgorithm return fixed answers: false for every
		/// category and 32767 for the hash. Descendants override them to report their own
		/// categories.
		/// </summary>
		internal virtual bool GetIsSignatureAlgorithm()
		{
			bool Result = false;
			return Result;
			
		}
		internal virtual bool GetIsPublicKeyAlgorithm()
		{
			bool Result = false;
			return Result;
			
		}
		internal virtual bool GetIsEncryptionAlgorithm()
		{
			bool Result = false;
			return Result;
			
		}
		internal virtual bool GetIsHashAlgorithm()
		{
			bool Result = false;
			return Result;
			
		}
		/// <summary>
		/// 32767 is the same value the constructor and SetAlgorithmOID use when no algorithm is
		/// known.
		/// </summary>
		internal virtual int GetSignatureHashAlgorithm()
		{
			int Result = 32767;
			return Result;
			
		}
		/// <summary>
		/// Starts unset: an empty OID and algorithm 32767. Only a descendant that accepts an OID
		/// can move away from this state through the setters.
		/// </summary>
		public TElAlgorithmIdentifier() : base()
		{
			FAlgorithmOID = SBUtils.__Global.EmptyArray();
			FAlgorithm = 32767;
		}
		/// <summary>
		/// Copies the algorithm identifier contents from the source instance.
		/// </summary>
		public virtual void Assign( TElAlgorithmIdentifier Source)
		{
			// A null Source also fails the is test, so Assign(null) throws instead of raising a
			// null-reference error.
			if ( !( Source is TElAlgorithmIdentifier ) )
			{
				throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
			}
			// The fields are copied directly, bypassing SetAlgorithmOID, so the target gets the
			// source's values even when its own CheckAlgorithmOID would reject them.
			FAlgorithmOID = SBUtils.__Global.CloneArray(Source.FAlgorithmOID);
			FAlgorithm = Source.FAlgorithm;
		}
		/// <summary>
		/// Creates a copy of the current algorithm identifier. 
		/// </summary>
		public virtual TElAlgorithmIdentifier Clone()
		{
			// The factory chooses the descendant class from the current OID, so cloning an
			// identifier whose OID is unknown to the factory throws "Unknown algorithm
			// identifier".
			TElAlgorithmIdentifier Result = CreateByAlgorithmOID( FAlgorithmOID );
			// The virtual Assign, overridden or not, then copies the state onto the new instance.
			Result.Assign( this );
			return Result;
		}
		/// <summary>
		/// Compares two algorithm ID instances.
		/// </summary>
		/// <param name="Algorithm">Algorithm identifier instance to compare with.</param>
		/// <returns>True if algorithm identifiers are identical and false otherwise.</returns>
		public virtual bool Equals( TElAlgorithmIdentifier Algorithm)
		{
			// Compares the two identifiers by their full DER encoding, so any difference in OID or
			// parameters makes them unequal.
			byte[] aBuf1 = null;
			byte[] aBuf2 = null;
			
			int aLen1 = 0;
			int aLen2 = 0;
			
			// The first pair of calls only reports the needed sizes in aLen1 and aLen2. The arrays
			// are then resized to those sizes, and the second pair writes the encodings into them.
			this.SaveToBuffer(ref aBuf1, ref aLen1);
			Algorithm.SaveToBuffer(ref aBuf2, ref aLen2);
			SBUtils.__Global.SetLength(ref aBuf1, aLen1);
			SBUtils.__Global.SetLength(ref aBuf2, aLen2);

			this.SaveToBuffer(ref aBuf1, ref aLen1);
			Algorithm.SaveToBuffer(ref aBuf2, ref aLen2);
			SBUtils.__Global.SetLength(ref aBuf1, aLen1);
			SBUtils.__Global.SetLength(ref aBuf2, aLen2);

			bool Result;
			// Different encoded lengths settle the result without comparing bytes.
			if ( aLen1 != aLen2 )
			{
Result = false;
				return Result;
			}
			// Two identifiers whose encodings are both zero bytes long are reported as unequal,
			// because of the aLen1 > 0 test.
			Result = ( aLen1 > 0 ) && SBUtils.__Global.CompareMem(aBuf1, 0, aBuf2, 0, aLen1);
			SBUtils.__Global.ReleaseArrays(ref aBuf1, ref aBuf2);
			return Result;
		}
		/// <summary>
		/// Creates an instance of algorithm ID that corresponds to the encoded one. 
		/// </summary>
		/// <param name="Buffer">A buffer containing ASN.1-encoded algorithm identifier.</param>
		/// <param name="StartIndex">The index of the first byte of identifier.</param>
		/// <param name="Size">The length of the identifier part of the buffer.</param>
		/// <returns>
		/// The method returns a new instance of the TElAlgorithmIdentifier or one of its descendants. 
		/// Thus it is up to the caller to free the returned instance.
		/// </returns>
		public static TElAlgorithmIdentifier CreateFromBuffer( byte[] Buffer, int StartIndex, int Size)
{
			TElAlgorithmIdentifier result;
			// The outer tag acts as a container for whatever the buffer decodes to. Its first
			// child is expected to be the AlgorithmIdentifier SEQUENCE.
			TElASN1ConstrainedTag aTag = TElASN1ConstrainedTag.CreateInstance();
			try

			{
				// Only the Size bytes starting at StartIndex are parsed. A decoding failure
				// becomes an EElAlgorithmIdentifierError.
				if ( !aTag.LoadFromBuffer(Buffer, StartIndex, Size) )
				{
					throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
				}

				// Unlike LoadFromBuffer, this requires exactly one top-level element, so trailing
				// data after the SEQUENCE is rejected.
				if ( ( aTag.Count != 1 ) || !aTag.GetField( 0 ).IsConstrained )
				{
					throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
				}

				// The child tag is used only while aTag is alive. The created identifier keeps a
				// clone of the OID, taken in SetAlgorithmOID, so freeing aTag in finally is fine.
				result = CreateFromTag( (TElASN1ConstrainedTag)aTag.GetField( 0 ) );
			}

			finally

			{
				// FreeAndNil takes an object by reference, so the tag goes through a temporary
				// object variable and back. The same pattern recurs in every method below that
				// creates a temporary tag.
				object __tempObject0 = aTag;
				SBUtils.__Global.FreeAndNil(ref __tempObject0);
				aTag = (TElASN1ConstrainedTag) __tempObject0;
			}

			return result;
		}
		/// <summary>
		/// Creates an instance of algorithm ID that corresponds to the algorithm tag. 
		/// </summary>
		/// <param name="Tag">A constrained tag representing algorithm identifier.</param>
		/// <returns>
		/// The method returns a new instance of the TElAlgorithmIdentifier or one of its descendants. 
		/// Thus it is up to the caller to free the returned instance.
		/// </returns>
		public static TElAlgorithmIdentifier CreateFromTag( TElASN1ConstrainedTag Tag)
{
			TElAlgorithmIdentifier result;
			// Shape check: one or two fields, and the first must be an OBJECT IDENTIFIER (ASN.1
			// tag 6). Field 1, if present, is left to the chosen class's LoadParameters.
			if ( ( Tag.Count < 1 ) || ( Tag.Count > 2 ) || !Tag.GetField( 0 ).CheckType( 6, false ) )
			{
				throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
			}
			// The raw OID content selects the class. The branches test in order, and the first
			// list that contains the OID wins.
			byte[] aOID = ((TElASN1SimpleTag)Tag.GetField( 0 )).Content;
			
			// The OIDs in this list, including SB_OID_MD5 and SB_OID_EA_RSA, all produce
			// TElRSAAlgorithmIdentifier. This OID-to-class table is repeated in
			// CreateByAlgorithmOID, so adding or moving an OID means editing both places.
			if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA1_RSA ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_EA_RSA ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_MD5 ) )
			{
				result = new TElRSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_RSAPSS ) )
			{
				result = new TElRSAPSSAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_RSAOAEP ) )
			{
				result = new TElRSAOAEPAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA1 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_ALT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA1_ALT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA224 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA256 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT ) )
			{
				result = new TElDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_DH ) )
			{
				result = new TElDHAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_EC_KEY ) )
			{
				result = new TElECAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA1 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA224 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA256 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA384 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA512 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512 ) )
			{
				result = new TElECDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_EDDSA_SIGNATURE ) )
			{
				result = new TElEdDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_GOST_R3410_1994 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_GOST_R3410_2001 ) )
			{
				result = new TElGOST3410AlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994 ) || SBUtils.__Global.CompareContent( aOID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001 ) )
			{
				result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
			}
			else
			{
				throw new EElAlgorithmIdentifierError( "Unknown algorithm identifier" );
			}
			// LoadFromTag runs the descendant's own CheckAlgorithmOID and LoadParameters. An OID
			// that picks a class here but is refused there still throws, and so do malformed
			// parameters.
			if ( result != null )
			{
			result.LoadFromTag( Tag );
			}

			return result;
		}
		/// <summary>
		/// Creates an instance of algorithm ID that corresponds to the algorithm parameters. 
		/// </summary>
		/// <param name="Algorithm">Algorithm to create an instance for.</param>
		/// <returns>
		/// The method returns a new instance of the TElAlgorithmIdentifier or one of its descendants. 
		/// Thus it is up to the caller to free the returned instance.
		/// </returns>
		public static TElAlgorithmIdentifier CreateByAlgorithm( int Algorithm)
		{
			// Same two-table lookup as SetAlgorithm: public-key OIDs first, signature OIDs only if
			// that yields nothing.
			byte[] aOID = SBConstants.__Global.GetOIDByPKAlgorithm( Algorithm );
			if ( ( aOID == null ) || ( aOID == null ? 0 : aOID.Length ) == 0 )
			{
				aOID = SBConstants.__Global.GetOIDBySigAlgorithm( Algorithm );
			}
			// A number that maps to no OID in either table, or to an OID that has no class, ends
			// in the "Unknown algorithm identifier" exception from CreateByAlgorithmOID.
			TElAlgorithmIdentifier result = CreateByAlgorithmOID( aOID );
			return result;
		}
		/// <summary>
		/// Creates an instance of algorithm ID that corresponds to the algorithm OID. 
		/// </summary>
		/// <param name="OID">OID of the algorithm to create an instance for.</param>
		/// <returns>
		/// The method returns a new instance of the TElAlgorithmIdentifier or one of its descendants. 
		/// Thus it is up to the caller to free the returned instance.
		/// </returns>
		public static TElAlgorithmIdentifier CreateByAlgorithmOID( byte[] OID)
{
			TElAlgorithmIdentifier result;
			// Same ordered OID-to-class branches as CreateFromTag. Any change to the mapping must
			// be made in both methods.
			if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSA ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_EA_RSA ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_MD5 ) )
			{
				result = new TElRSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAPSS ) )
			{
				result = new TElRSAPSSAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAOAEP ) )
			{
				result = new TElRSAOAEPAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA1 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_ALT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA1_ALT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA224 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA256 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA3_224_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_SHA3_256_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_224_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DSA_BLAKE2S_256_INT ) )
			{
				result = new TElDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_DH ) )
			{
				result = new TElDHAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_EC_KEY ) )
			{
				result = new TElECAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA1 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA224 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA256 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA384 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA512 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_224_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_256_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_384_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SHA3_512_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_128_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_160_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_224_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2S_256_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_160_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_256_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_384_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_BLAKE2B_512_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_SPECIFIED ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512 ) )
			{
				result = new TElECDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_EDDSA_PUBLIC_KEY ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_EDDSA_SIGNATURE ) )
			{
				result = new TElEdDSAAlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_GOST_R3410_1994 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_GOST_R3410_2001 ) )
			{
				result = new TElGOST3410AlgorithmIdentifier();
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001 ) )
			{
				result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
			}
			else
			{
				throw new EElAlgorithmIdentifierError( "Unknown algorithm identifier" );
			}

			// This goes through the property setter, and so through SetAlgorithmOID. If the new
			// instance's CheckAlgorithmOID refuses the OID, the instance is returned still holding
			// the empty OID and algorithm 32767, with no exception.
			result.AlgorithmOID = OID;
			return result;
		}
		/// <summary>
		/// Indicates with the algorithm is supported by the class. 
		/// </summary>
		public virtual bool IsAlgorithmSupported( int Algorithm)
		{
			// Uses GetOIDByAlgorithm, a different first lookup from the GetOIDByPKAlgorithm used
			// by SetAlgorithm and CreateByAlgorithm. The signature table is again the fallback.
			byte[] aOID = SBConstants.__Global.GetOIDByAlgorithm( Algorithm );
			if ( ( aOID == null ) || ( aOID == null ? 0 : aOID.Length ) == 0 )
			{
				aOID = SBConstants.__Global.GetOIDBySigAlgorithm( Algorithm );
			}
			// The answer comes entirely from the virtual CheckAlgorithmOID, so the base class
			// reports false for every algorithm.
			bool Result = CheckAlgorithmOID( aOID );
			return Result;
		}
		/// <summary>
		/// Loads the algorithm identifier from the encoded buffer. 
		/// </summary>
		/// <param name="Buffer">A byte array containing ASN.1-encoded algorithm identifier.</param>
		public virtual void LoadFromBuffer( byte[] Buffer)
{
			TElASN1ConstrainedTag aTag = TElASN1ConstrainedTag.CreateInstance();
			try

			{
				// The whole array is parsed. A decoding failure is turned into
				// EElAlgorithmIdentifierError.
				if ( !aTag.LoadFromBuffer(Buffer) )
				{
					throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
				}

				// Only at least one element is required, and extra top-level elements after the
				// first are ignored.
				if ( ( aTag.Count < 1 ) || !aTag.GetField( 0 ).IsConstrained )
				{
					throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
				}

				// The current instance is loaded in place. No new class is chosen, so the OID must
				// suit this object's own CheckAlgorithmOID.
				this.LoadFromTag( (TElASN1ConstrainedTag)aTag.GetField( 0 ) );
			}

			finally

			{
				object __tempObject1 = aTag;
				SBUtils.__Global.FreeAndNil(ref __tempObject1);
				aTag = (TElASN1ConstrainedTag) __tempObject1;
			}

		}
		/// <summary>
		/// Saves the algorithm identifier to a buffer in ASN.1-encoded form. 
		/// </summary>
		public virtual bool SaveToBuffer( ref byte[] Buffer, ref int Size)
{
			TElASN1ConstrainedTag aTag = TElASN1ConstrainedTag.CreateInstance();
			try

			{
				// The identifier is first built as a SEQUENCE tag, then encoded. The result and
				// the Size handling are whatever the tag's SaveToBuffer returns. Equals relies on
				// that to learn the size before filling the buffer.
				this.SaveToTag( aTag );
				return aTag.SaveToBuffer(ref Buffer, ref Size);
			}

			finally

			{
				object __tempObject2 = aTag;
				SBUtils.__Global.FreeAndNil(ref __tempObject2);
				aTag = (TElASN1ConstrainedTag) __tempObject2;
			}

		}
		/// <summary>
		/// Loads the algorithm identifier from ASN.1 tag object. 
		/// </summary>
		public virtual void LoadFromTag( TElASN1ConstrainedTag Tag)
		{
			// Same shape check as CreateFromTag, so an instance loaded here and one built by the
			// factory validate input the same way.
			if ( ( Tag.Count < 1 ) || ( Tag.Count > 2 ) || !Tag.GetField( 0 ).CheckType( 6, false ) )
			{
				throw new EElAlgorithmIdentifierError( "Invalid algorithm identifier" );
			}
			// Rejecting the OID here raises an exception, unlike the property setter, which
			// ignores a rejected OID.
			if ( !CheckAlgorithmOID( ((TElASN1SimpleTag)Tag.GetField( 0 )).Content ) )
			{
				throw new EElAlgorithmIdentifierError( "Unknown algorithm identifier" );
			}
			// The assignment goes through SetAlgorithmOID, which clones the bytes and derives
			// FAlgorithm. It runs before LoadParameters, so parameter parsing can already see the
			// new OID and algorithm.
			AlgorithmOID = ((TElASN1SimpleTag)Tag.GetField( 0 )).Content;
			// The whole tag is passed, not just field 1, so the parameter reader does its own
			// Count check. The base version requires exactly two fields.
			LoadParameters( Tag );
		}
		/// <summary>
		/// Saves the algorithm identifier data to ASN.1 tag object.
		/// </summary>
		public virtual void SaveToTag( TElASN1ConstrainedTag Tag)
		{
			// Any existing fields are removed, so the tag holds only this identifier's fields
			// afterwards.
			Tag.Clear();
			// 48 is the DER identifier octet for a constructed SEQUENCE.
			Tag.TagId = 48;
			Tag.AddField( false );
			// 6 marks field 0 as an OBJECT IDENTIFIER, and the stored OID bytes become its
			// content.
			Tag.GetField( 0 ).TagId = 6;
			((TElASN1SimpleTag)Tag.GetField( 0 )).Content = FAlgorithmOID;
			// Parameters are appended after the OID, so they land at index 1. WriteParameters and
			// LoadParameters both expect that position.
			SaveParameters( Tag );
		}
		public virtual byte[] WriteParameters()
{
			TElASN1ConstrainedTag aTag = TElASN1ConstrainedTag.CreateInstance();
			byte[] Result = default(byte[]);
			try

			{
				SaveToTag( aTag );
				// One field means SaveParameters added nothing, and the result is then an empty
				// array rather than an encoded NULL. With the base SaveParameters there are always
				// two fields, so this path needs a descendant that writes no parameters.
				if ( aTag.Count == 1 )
				{
					Result = SBUtils.__Global.EmptyArray();
				}
				else
				{
					{
						int aSize = 0;
						// First call with a null buffer only fills aSize. The array is then
						// resized to it.
						aTag.GetField( 1 ).SaveToBuffer( ref Result, ref aSize );
						SBUtils.__Global.SetLength(ref Result, aSize);
						// Second call writes the encoded parameter field, tag and length included,
						// into the sized array.
						aTag.GetField( 1 ).SaveToBuffer( ref Result, ref aSize );
					}
				}
			}

			finally

			{
				object __tempObject3 = aTag;
				SBUtils.__Global.FreeAndNil(ref __tempObject3);
				aTag = (TElASN1ConstrainedTag) __tempObject3;
			}

			return Result;
		}
		/// <summary>
		/// Algorithm identifier, encoded in BER.
		/// </summary>
		public byte[] AlgorithmOID 

		{
			// Returns the stored array itself, not a copy, so callers must not modify it.
			get
			{
				return FAlgorithmOID;
			}

			set
			{
				// Setting goes through SetAlgorithmOID. An OID this class does not accept is
				// dropped without an error.
				SetAlgorithmOID( value );
			}
		}
		/// <summary>
		/// Algorithm of the algorithm identifier. 
		/// </summary>
		public int Algorithm 

		{
			get
			{
				return FAlgorithm;
			}

			set
			{
				// The numeric value is turned into an OID and stored through SetAlgorithmOID.
				// Reading the property back may give the value looked up from that OID rather than
				// the number set, and an unaccepted number changes nothing.
				SetAlgorithm( value );
			}
		}
		/// <summary>
		/// Hash algorithm desribed by the corresponding OID.
		/// </summary>
		public int SignatureHashAlgorithm 

		{
			get
			{
				// Delegates to the virtual getter, which returns 32767 unless a descendant
				// overrides it.
				return GetSignatureHashAlgorithm();
			}
		}
		/// <summary>
		/// Shows if this algorithm identifier is used for signing purposes. 
		/// </summary>
		public bool IsSignatureAlgorithm 

		{
			get
			{
				return GetIsSignatureAlgorithm();
			}
		}
		/// <summary>
		/// Shows if the algorithm identifier defines a public key algorithm. 
		/// </summary>
		public bool IsPublicKeyAlgorithm 

		{
			get
			{
				return GetIsPublicKeyAlgorithm();
			}
		}
		/// <summary>
		/// Shows if this algorithm identifier is used for encryption. 
		/// </summary>
		public bool IsEncryptionAlgorithm 

		{
			get
			{
				return GetIsEncryptionAlgorithm();
			}
		}
		/// <summary>
		/// Shows if this algorithm identifier is a hash algorithm. 
		/// </summary>
		public bool IsHashAlgorithm 

		{
			get
			{
				return GetIsHashAlgorithm();
			}
		}
	}
}
