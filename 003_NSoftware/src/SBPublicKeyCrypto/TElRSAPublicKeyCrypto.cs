using System;

using SBConstants;
using SBCryptoProv;
using SBCryptoProvUtils;
using SBCustomCertStorage;
using SBCustomCrypto;
using SBPublicKeyCryptoMessages;
using SBPublicKeyCryptoUtils;
using SBPublicKeyCryptoInterface;
using SBProgressUtils;
using SBPKCS12;

using SBUtils;
using SBTypes;

using SBStrUtils;
using SBASN1;
using SBX509;
using SBAlgorithmIdentifier;
using SBBlobCommon;
using SBX509Ext;
using SBSymmetricCrypto;
using System.Runtime.CompilerServices;
namespace SBPublicKeyCrypto {
	/* TElRSAPublicKeyCrypto */
	
	///  <summary>
	///    Implements base RSA encrypting and signing functionality.
	///  </summary>
	[SBTypes.PopulateAsyncMethods( true )]
	public partial class TElRSAPublicKeyCrypto : TElPublicKeyCrypto {
		protected internal byte[] FOID;
		protected internal bool FSupportsEncryption;
		protected internal bool FSupportsSigning;
		protected internal TSBRSAPublicKeyCryptoType FCryptoType;
		protected internal bool FUseAlgorithmPrefix;
		protected internal byte[] FSpool;
		protected internal byte[] FHashFuncOID;
		protected internal int FSaltSize;
		protected internal int FTrailerField;
		protected internal int FMGFAlgorithm;
		protected internal String FStrLabel;
		
		protected internal override void AdjustContextProps( TElCPParameters Params ) {
			base.AdjustContextProps( Params );
			// Tell provider to use OID while generating signature and encrypted data.
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool( FUseAlgorithmPrefix ), 0);
			
			// Explicitly specify hashing algorithm (is used for encryption).
			Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, FHashFuncOID, 0);
			if ( FCryptoType != TSBRSAPublicKeyCryptoType.rsapktSSL3 ) {
				// Specify hashing algorithm.
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm( FHashAlg ), 0);
				
				// Adjust padding construction algorithm and other parameters.
				if ( FCryptoType == TSBRSAPublicKeyCryptoType.rsapktOAEP ) {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_OAEP, 0);
					
					if ( !String.IsNullOrEmpty( FStrLabel ) )
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL, SBUtils.__Global.BytesOfString( FStrLabel ), 0);
					if ( FMGFAlgorithm != 0 )
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm( FMGFAlgorithm ), 0);
				}
				else if ( FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS ) {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PSS, 0);
					
					if ( FSaltSize != 0 )
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE, SBCryptoProvUtils.__Global.GetBufferFromInteger( FSaltSize ), 0);
					if ( FTrailerField != 0 )
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger( FTrailerField ), 0);

					if ( FMGFAlgorithm != 0 )
						Params.Add(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm( FMGFAlgorithm ), 0);
				}
				else if ( FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1 ) {
					Params.Add(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, __Global.SB_ALGSCHEME_PKCS1, 0);
				}
			}
			else {
				Params.Add(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.SB_OID_SSL3, 0);
			}
		}	
		
		///  <summary>
		///    Initiates signing operation.
		///  </summary>
		///  <param name="Detached">
		///    Whether digital signature should be detached.
		///  </param>
		protected internal override void SignInit( bool Detached ) {
			if ( !FSupportsSigning )
				throw new EElPublicKeyCryptoError( "Unsupported operation" );
			if (!(FKeyMaterial is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (Detached != true)
				throw new EElPublicKeyCryptoError("Only detached signatures are supported");
			
			SBUtils.__Global.SetLength( ref FSpool, 0 );
			TElCPParameters Params = new TElCPParameters();
			try {
				AdjustContextProps( Params );
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoSignDetached, 29697, Params ).SignInit( 29697, FKeyMaterial.FCryptoKey, Detached, Params,  null, null );
			}
			finally {
				object ParamsObj = Params;
				Params = null;
				SBUtils.__Global.FreeAndNil( ref ParamsObj );
			}
		}
		
		///  <summary>
		///    Updates signing operation data.
		///  </summary>
		///  <param name="Buffer">
		///    The buffer will be signed.
		///  </param>
		///  <param name="Index">
		///    Starting index of the block to be signed inside the Buffer.
		///  </param>
		///  <param name="Size">
		///    Size of the block to be signed.
		///  </param>
		protected internal override void SignUpdate( byte[] Buffer, int Index, int Size ) {
			byte[] PC = null;
			int Written;
			int Pos;
			
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.SignUpdate( FContext, Buffer, Index, Size, ref PC, 0, ref Written, null, null, null );
			Pos = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			Prov.SignUpdate( FContext, Buffer, Index, Size, ref FSpool, Pos, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			
		}
		
		///  <summary>
		///    Finalizes signing operation.
		///  </summary>
		protected internal override void SignFinal() {
			TSBProgressFunc CallBack;
			byte[] PC = null;
			int Written;
			int Ind;
			
			CallBack = (FWorkingThread!=null)?(new TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler)):(default(TSBProgressFunc));
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.SignFinal( FContext, ref PC, 0, ref Written, null, null, null );
			Ind = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Ind + Written );
			Prov.SignFinal( FContext, ref FSpool, Ind, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Ind + Written );
			
			WriteToOutput( FSpool, 0, Ind + Written );
			
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext );
		}
		
		///  <summary>
		///    Initiates encryption session.
		///  </summary>
		protected internal override void EncryptInit() {
			if (!(FKeyMaterial is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if ( FSupportsEncryption != true ) {
				throw new EElPublicKeyCryptoError("Unsupported operation");
			}
			
			SBUtils.__Global.SetLength( ref FSpool, 0 );
			TElCPParameters Params = new TElCPParameters();
			try {
				AdjustContextProps( Params );
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoEncrypt, 29697, Params ).EncryptInit( 29697, 0, FKeyMaterial.FCryptoKey, Params,  null, null );
			}
			finally {
				object ParamsObj = Params;
				Params = null;
				SBUtils.__Global.FreeAndNil( ref ParamsObj );
			}
		}
		
		///  <summary>
		///    Encrypts (part of) data.
		///  </summary>
		///  <param name="Buffer">
		///    The buffer contaning plain data.
		///  </param>
		///  <param name="Index">
		///    Starting index of data to encrypt in Buffer.
		///  </param>
		///  <param name="Size">
		///    Size of data to encrypt.
		///  </param>
		protected internal override void EncryptUpdate( byte[] Buffer, int Index, int Size ) {
			int Pos, Written;
			byte[] PS = null;
			
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.EncryptUpdate( FContext, Buffer, Index, Size, ref PS, 0, ref Written, null, null, null );
			Pos = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			Prov.EncryptUpdate( FContext, Buffer, Index, Size, ref FSpool, Pos, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			
		}
		
		///  <summary>
		///    Finalizes encryption session.
		///  </summary>
		protected internal override void EncryptFinal() {
			TSBProgressFunc CallBack;
			byte[] PS = null;
			Int32 Pos, Written;
			
			CallBack = (FWorkingThread!=null)?(new TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler)):(default(TSBProgressFunc));
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.EncryptFinal( FContext, ref PS, 0, ref Written, null, null, null );
			Pos = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			Prov.EncryptFinal( FContext, ref FSpool, Pos, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			
			WriteToOutput( FSpool, 0, Pos + Written );
			
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext );
		}
		
		///  <summary>
		///    Initiates decryption session.
		///  </summary>
		protected internal override void DecryptInit() {
			if ( FSupportsEncryption != true )
				throw new EElPublicKeyCryptoError("Unsupported operation");
			
			if (!(FKeyMaterial is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!FKeyMaterial.SecretKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			
			SBUtils.__Global.SetLength( ref FSpool, 0 );
			TElCPParameters Params = new TElCPParameters();
			try {
				AdjustContextProps( Params );
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoDecrypt, 29697, Params ).DecryptInit( 29697, 0, FKeyMaterial.FCryptoKey, Params,  null, null );
			}
			finally {
				object ParamsObj = Params;
				Params = null;
				SBUtils.__Global.FreeAndNil( ref ParamsObj );
			}
		}
		
		///  <summary>
		///    Decrypts (part of) data.
		///  </summary>
		///  <param name="Buffer">
		///    The buffer contaning ciphertext.
		///  </param>
		///  <param name="Index">
		///    Starting index in Buffer of data block to decrypt.
		///  </param>
		///  <param name="Size">
		///    Size of data to decrypt.
		///  </param>
		protected internal override void DecryptUpdate( byte[] Buffer, int Index, int Size ) {
			int Pos, Written;
			byte[] PS = null;
			
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.DecryptUpdate( FContext, Buffer, Index, Size, ref PS, 0, ref Written, null, null, null );
			Pos = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			Prov.DecryptUpdate( FContext, Buffer, Index, Size, ref FSpool, Pos, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			
		}
		
		///  <summary>
		///    Finalizes decryption operation.
		///  </summary>
		protected internal override void DecryptFinal() {
			TSBProgressFunc CallBack;
			byte[] PS = null;
			int Ind, Written;
			
			CallBack = (FWorkingThread!=null)?(new TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler)):(default(TSBProgressFunc));
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.DecryptFinal( FContext, ref PS, 0, ref Written, null, null, null );
			Ind = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Ind + Written );
			Prov.DecryptFinal( FContext, ref FSpool, Ind, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Ind + Written );
			
			WriteToOutput( FSpool, 0, Ind + Written );
			
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext );
		}
		
		///  <summary>
		///    Initiates detached signature verification.
		///  </summary>
		///  <param name="Detached">
		///    Whether digital signature is detached.
		///  </param>
		///  <param name="Signature">
		///    Digital signature to verify.
		///  </param>
		///  <param name="Index">
		///    Starting index in Signature.
		///  </param>
		///  <param name="SigSize">
		///    Size of the signature Signature.
		///  </param>
		protected internal override void VerifyInit( bool Detached, byte[] Signature, int Index, int SigSize ) {
			if (!(FKeyMaterial is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if (!FKeyMaterial.PublicKey)
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if ( FSupportsSigning != true )
				throw new EElPublicKeyCryptoError("Unsupported operation");
			
			SBUtils.__Global.SetLength( ref FSpool, 0 );
			TElCPParameters Params = new TElCPParameters();
			try {
				AdjustContextProps( Params );
				FContext = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoVerifyDetached, 29697, Params ).VerifyInit( 29697, FKeyMaterial.FCryptoKey, Signature, Index, SigSize, Params,  null, null );
			}
			finally {
				object ParamsObj = Params;
				Params = null;
				SBUtils.__Global.FreeAndNil( ref ParamsObj );
			}
		
		}
		
		///  <summary>
		///    Updates the verification operation.
		///  </summary>
		///  <param name="Buffer">
		///    The buffer containing the data.
		///  </param>
		///  <param name="Index">
		///    Starting index of the block to be verified inside the Buffer.
		///  </param>
		///  <param name="Size">
		///    Size of the block to be verified.
		///  </param>
		protected internal override void VerifyUpdate( byte[] Buffer, int Index, int Size ) {
			byte[] PS = null;
			int Written, Pos;
			
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.VerifyUpdate( FContext, Buffer, Index, Size, ref PS, 0, ref Written, null, null, null );
			Pos = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			Prov.VerifyUpdate( FContext, Buffer, Index, Size, ref FSpool, Pos, ref Written, null, null, null );
			SBUtils.__Global.SetLength( ref FSpool, Pos + Written );
			
		}
		
		///  <summary>
		///    Finalizes verification process.
		///  </summary>
		///  <returns>
		///    Result of the verification.
		///  </returns>
		protected internal override TSBPublicKeyVerificationResult VerifyFinal() {
			TSBPublicKeyVerificationResult ReturnValue = TSBPublicKeyVerificationResult.pkvrSuccess;
			TSBProgressFunc CallBack;
			byte[] PS = null;
			int Written;
			int Ret;
			int Ind;
			
			CallBack = (FWorkingThread!=null)?(new TSBProgressFunc((FWorkingThread as TElPublicKeyCryptoWorkingThread).ProgressHandler)):(default(TSBProgressFunc));
			TElCustomCryptoProvider Prov = FContext.CryptoProvider;
			Written = 0;
			Prov.VerifyFinal( FContext, ref PS, 0, ref Written, null, null, null );
			
			Ind = ((FSpool!=null)?((System.Array)FSpool).Length:0);
			SBUtils.__Global.SetLength( ref FSpool, Ind + Written );
			Ret = Prov.VerifyFinal( FContext, ref FSpool, Ind, ref Written, null, null, null );
			switch ( Ret ) {
				case 0:
					ReturnValue = TSBPublicKeyVerificationResult.pkvrSuccess;
				break;
				case 1:
					ReturnValue = TSBPublicKeyVerificationResult.pkvrInvalidSignature;
				break;
				case 2:
					ReturnValue = TSBPublicKeyVerificationResult.pkvrKeyNotFound;
				break;
				default :
					ReturnValue = TSBPublicKeyVerificationResult.pkvrFailure;
				break;
			}
			FContext.CryptoProvider.ReleaseCryptoContext( ref FContext );
			return ReturnValue;
		}
		
		///  <summary>
		///    Estimates size of the buffer required to hold output of specific operation (like encryption or decryption).
		///  </summary>
		///  <param name="InBuffer">
		///    Input buffer.
		///  </param>
		///  <param name="InIndex">
		///    Starting index in input buffer.
		///  </param>
		///  <param name="InSize">
		///    Size of data in input buffer.
		///  </param>
		///  <param name="Operation">
		///    Requested operation.
		///  </param>
		///  <returns>
		///    Buffer size required to perform this operation.
		///  </returns>
		protected internal override int EstimateOutputSize( byte[] InBuffer, int InIndex, int InSize, TSBPublicKeyOperation Operation ) {
			int ReturnValue = 0;
			
			if ((Operation == TSBPublicKeyOperation.pkoVerify || Operation == TSBPublicKeyOperation.pkoSign) && (CryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1 || CryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS))
				throw new EElPublicKeyCryptoError("Only detached signatures are supported");
			if (!(KeyMaterial is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			if ((Operation == TSBPublicKeyOperation.pkoEncrypt || Operation == TSBPublicKeyOperation.pkoDecrypt) && InSize > (KeyMaterial.Bits >> 3))
				throw new EElPublicKeyCryptoError( "Input is too long" );
			if (Operation == TSBPublicKeyOperation.pkoSign && InputIsHash && InSize > ((KeyMaterial.Bits >> 3) - 11))
				throw new EElPublicKeyCryptoError( "Input is too long" );
			
			ReturnValue = ((KeyMaterial.Bits + 7)>>3);
			
			return ReturnValue;
		}
		
		
		
		
		#if !SB_NO_DEPRECATED	
		///  <summary>
		///    Retrieves a value indicating whether specific algorithm is supported by the factory.
		///  </summary>
		///  <param name="Alg">
		///    Requested algorithm.
		///  </param>
		///  <returns>
		///    A value indicates whether the algorithm is supported.
		///  </returns>
	    protected internal static bool IsAlgorithmSupported( int Alg ){
			return gcr(MetaClass.Instance, Alg);
		}
		#endif
		#if !SB_NO_DEPRECATED	
		
		///  <summary>
		///    Retrieves a value indicating whether specific algorithm is supported by the factory.
		///  </summary>
		///  <param name="OID">
		///    Requested algorithm.
		///  </param>
		///  <returns>
		///    A value indicates whether the algorithm is supported.
		///  </returns>
		protected internal static bool IsAlgorithmSupported( byte[] OID ) {
			return gcr(MetaClass.Instance, OID);	
		}
		#endif
		#if !SB_NO_DEPRECATED	
		
		///  <summary>
		///    Retrieves identifying name of the public key cryptography algorithm provider.
		///  </summary>
		protected internal static string GetName(){
			return gcs(MetaClass.Instance);
		}
		#endif
		#if !SB_NO_DEPRECATED	
		
		///  <summary>
		///    Retrieves textual description of the public key cryptography algorithm.
		///  </summary>
		protected internal static string GetDescription() {
			return gct(MetaClass.Instance);
		}
		#endif		
	
		protected internal void Reset() {
			FSupportsEncryption = false;
			FSupportsSigning = false;
			FInputIsHash = false;
			FUseAlgorithmPrefix = true;
			FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			FInputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FOutputEncoding = TSBPublicKeyCryptoEncoding.pkeBinary;
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			FSaltSize = 0;
			FMGFAlgorithm = 0;
			FTrailerField = 0;
			FStrLabel = "";
		}
		
		
		///  <summary>
		///    Whether the provided implementation can support asymmetric encryption.
		///  </summary>
		///  <remarks>
		///    True if the provider can perform encryption and decryption, false otherwise.
		///  </remarks>
		protected internal override bool GetSupportsEncryption() {
			bool ReturnValue = FSupportsEncryption;
			return ReturnValue;
		}
		
		
		///  <summary>
		///    Whether the provided implementation can be used for signing.
		///  </summary>
		///  <remarks>
		///    True if the provider can perform signing and verification operations, false otherwise.
		///  </remarks>
		protected internal override bool GetSupportsSigning() {
			bool ReturnValue = FSupportsSigning;
			return ReturnValue;
		}
		
		protected internal override void SetKeyMaterial( TElPublicKeyMaterial Material ) {
			if (FBusy)
				return ;
			
			if (!(Material is TElRSAKeyMaterial))
			{
				throw new EElPublicKeyCryptoError("Bad key material");
			}
			FKeyMaterial = Material;
		}
		
		protected internal void SetCryptoType( TSBRSAPublicKeyCryptoType Value ) {
			if ( FBusy )
				return ;
			
			FCryptoType = Value;
			FSupportsEncryption = true;
			FSupportsSigning = true;	
			
			if ( Value == TSBRSAPublicKeyCryptoType.rsapktPSS )
				FSupportsEncryption = false;	
			else if ( Value == TSBRSAPublicKeyCryptoType.rsapktOAEP )
				FSupportsSigning = false;
			else if ( Value == TSBRSAPublicKeyCryptoType.rsapktSSL3 && FContext != null)
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM , SBConstants.__Global.SB_OID_SSL3 );	
			
			if (FContext != null)
			{
				if (FCryptoType == TSBRSAPublicKeyCryptoType.rsapktOAEP)
				{
					FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME  , __Global.SB_ALGSCHEME_OAEP );
				}
				else if (FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS)
				{
					FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME  , __Global.SB_ALGSCHEME_PSS );
				}
				else if (FCryptoType == TSBRSAPublicKeyCryptoType.rsapktPKCS1)
				{
					FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME  , __Global.SB_ALGSCHEME_PKCS1 );
				}
			}
		}
		
		protected internal void SetUseAlgorithmPrefix( bool Value ) {
			if ( FBusy )
				return ;
			FUseAlgorithmPrefix = Value;	
			
			if (FContext != null)
			{
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX , SBCryptoProvUtils.__Global.GetBufferFromBool( Value ));
			}
		}
		
		protected internal void SetHashFuncOID( byte[] Value ) {
			if ( FBusy )
				return ;
			
			FHashFuncOID = SBUtils.__Global.CloneArray( Value );
			if (FContext != null)
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID , Value );
		}
		
		protected internal int GetSaltSize() {
			int ReturnValue = FSaltSize;
			if ( FBusy )
				return ReturnValue;
			
			if (FContext != null)
			{
				FSaltSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer( FContext.GetContextProp( SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE , null), 0 );
				ReturnValue = FSaltSize;
			}
			
			return ReturnValue;
		}
		
		protected internal void SetSaltSize( int Value ) {
			if ( FBusy )
				return ;
			
			FSaltSize = Value;
			if (FContext != null)
			{
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_SALT_SIZE , SBCryptoProvUtils.__Global.GetBufferFromInteger( FSaltSize ));
			}
		}
		
		protected internal String GetStrLabel() {
			String ReturnValue = FStrLabel;
			if ( FBusy )
				return ReturnValue;
			
			if (FContext != null)
			{
				FStrLabel = SBUtils.__Global.StringOfBytes( FContext.GetContextProp( SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL , null));
				ReturnValue = FStrLabel;
			}
			
			return ReturnValue;
		}
		
		protected internal void SetStrLabel( String Value ) {
			if ( FBusy )
				return ;
			
			FStrLabel = Value;
			if (FContext != null)
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_STR_LABEL , SBUtils.__Global.BytesOfString(FStrLabel) );
		}
		
		protected internal int GetTrailerField() {
			int ReturnValue = FTrailerField;
			if ( FBusy )
				return ReturnValue;
			
			if (FContext != null)
			{
				FTrailerField = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer( FContext.GetContextProp( SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD , null), 0 );
				ReturnValue = FTrailerField;
			}
			
			return ReturnValue;
		}
		
		protected internal void SetTrailerField( int Value ) {
			if ( FBusy )
				return ;
			
			FTrailerField = Value;
			if (FContext != null)
				FContext.SetContextProp(SBCryptoProv.__Global.SB_CTXPROP_TRAILER_FIELD, SBCryptoProvUtils.__Global.GetBufferFromInteger( FTrailerField ));
		}
		
		protected internal int GetMGFAlgorithm() {
			int ReturnValue = FMGFAlgorithm;
			if ( FBusy )
				return ReturnValue;
			
			if (FContext != null)
			{
				FMGFAlgorithm = SBConstants.__Global.GetAlgorithmByOID( FContext.GetContextProp( SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM , null), false );
				ReturnValue = FMGFAlgorithm;
			}
			
			return ReturnValue;
		}
		
		protected internal void SetMGFAlgorithm( int Value ) {
			if ( FBusy )
				return ;
			
			FMGFAlgorithm = Value;
			if (FContext != null)
				FContext.SetContextProp( SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM , SBConstants.__Global.GetOIDByAlgorithm( FMGFAlgorithm ));
		}
		
		
		public TElRSAPublicKeyCrypto( byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null ) : this(OID, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider) { }
		
		public TElRSAPublicKeyCrypto( int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null ) : this(Alg, (SBCryptoProv.TElCustomCryptoProviderManager)null, CryptoProvider) { }
		
		public TElRSAPublicKeyCrypto( SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) : this(SBConstants.__Global.SB_OID_RSAENCRYPTION, CryptoProvider) { 
			FHashFuncOID = SBUtils.__Global.EmptyArray();
		}
		
		///  <summary>
		///    Creates an instance.
		///  </summary>
		///  <param name="OID">
		///    OID of configurable RSA scheme.
		///  </param>
		public TElRSAPublicKeyCrypto( byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) : base(Manager, CryptoProvider) { 
			TElRSAPublicKeyCrypto Self = this;
			Self.Reset();
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			FOID = OID;
			FSaltSize = 0;
			FMGFAlgorithm = 0;
			FTrailerField = 0;
			
			if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA1_RSA ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION ) ||
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT ) || 
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT ) ||
				SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160_ISO9796 ) || SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160 ) ) {
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAPSS )) {
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			}
			else if ( SBUtils.__Global.CompareContent( OID, SBConstants.__Global.SB_OID_RSAOAEP )) {
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			}
			else {
				throw new EElPublicKeyCryptoError( string.Format("Unsupported algorithm: {0}", SBStrUtils.__Global.OIDToStr( OID )) );
			}
			
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm( SBConstants.__Global.GetAlgorithmByOID( OID, false ) );
		}
		///  <summary>
		///    Creates an instance.
		///  </summary>
		///  <param name="Alg">
		///    Algorithm to use.
		///  </param>
		public TElRSAPublicKeyCrypto( int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) : base(Manager, CryptoProvider) { 
			TElRSAPublicKeyCrypto Self = this;
			Self.Reset();
			FHashFuncOID = SBUtils.__Global.EmptyArray();
			FOID = SBUtils.__Global.EmptyArray();
			int NAlg = SBConstants.__Global.NormalizeAlgorithmConstant( Alg );
			if ( Alg == 0 || Alg == 1 || Alg == 2 || Alg == 3 ||
				Alg == 7 || Alg == 8 || Alg == 9 || Alg == 10 ||
				Alg == 48 || Alg == 49 || Alg == 50 || Alg == 51 ||
				Alg == 62 || Alg == 63 || Alg == 64 || Alg == 65 ||
				Alg == 66 || Alg == 67 || Alg == 68 || Alg == 69 ||
				Alg == 13 || Alg == 33 || NAlg == 29697 || ( SBConstants.__Global.GetKeyAlgorithmBySigAlgorithm( NAlg ) == 29697 && NAlg != 29973 ) ) {
				FSupportsSigning = true;
				FSupportsEncryption = true;
				FOID = SBConstants.__Global.GetOIDByPKAlgorithm( Alg );
				if ((FOID != null ? ((System.Array)FOID).Length : 0) == 0)
					FOID = SBConstants.__Global.GetOIDBySigAlgorithm( Alg );
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPKCS1;
			}
			else if ( Alg == 11 || NAlg == 29709 || NAlg == 29973 ) {
				FSupportsSigning = true;
				FSupportsEncryption = false;
				FOID = SBConstants.__Global.SB_OID_RSAPSS;
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
			}
			else if ( Alg == 12 || NAlg == 29708 ) {
				FSupportsSigning = false;
				FSupportsEncryption = true;
				FOID = SBConstants.__Global.SB_OID_RSAOAEP;
				FCryptoType = TSBRSAPublicKeyCryptoType.rsapktOAEP;
			}
			
			if ( SBUtils.__Global.CompareContent( FOID, SBUtils.__Global.EmptyArray() ) )
				throw new EElPublicKeyCryptoError( string.Format("Unsupported algorithm: {0}", Alg) );
			
			FHashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm( NAlg );
		}
		///  <summary>
		///    Creates an instance.
		///  </summary>
		public TElRSAPublicKeyCrypto( SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) : this(SBConstants.__Global.SB_OID_RSAENCRYPTION, Manager, CryptoProvider) {
			FHashFuncOID = SBUtils.__Global.EmptyArray();
		}
		///  <summary>
		///    Releases all resources used by this instance.
		///  </summary>
		public override void  Destroy() {
			SBUtils.__Global.ReleaseArrays( ref FOID, ref FSpool, ref FHashFuncOID );
			base.Destroy();
		}
		
		///  <summary>
		///    Extracts algorithm parameters from the algorithm identifier.
		///  </summary>
		///  <param name="AlgorithmIdentifier">
		///    Algorithm identifier to process.
		///  </param>
		public override void  LoadParameters( TElAlgorithmIdentifier AlgorithmIdentifier ) {
			TElRSAPublicKeyCrypto Self = this;
			if (AlgorithmIdentifier  is TElRSAAlgorithmIdentifier) {
				Self.HashAlgorithm = (AlgorithmIdentifier  as TElRSAAlgorithmIdentifier).HashAlgorithm;
			}
			else if (AlgorithmIdentifier  is TElRSAOAEPAlgorithmIdentifier) {
				Self.HashAlgorithm = (AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm;
				Self.StrLabel = (AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).StrLabel;
				Self.MGFAlgorithm = (AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).MGF;
			}
			else if (AlgorithmIdentifier  is TElRSAPSSAlgorithmIdentifier) {
				Self.HashAlgorithm = (AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).HashAlgorithm;
				Self.SaltSize = (AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).SaltSize;
				Self.TrailerField = (AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).TrailerField;
				Self.MGFAlgorithm = (AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).MGF;
			}
			else {
				throw new EElPublicKeyCryptoError( "Invalid algorithm identifier" );
			}
		}
		
		///  <summary>
		///    Assigns parameters of the underlying algorithm to the algorithm identifier.
		///  </summary>
		///  <param name="AlgorithmIdentifier">
		///    Algorithm identifier to use.
		///  </param>
		public override void  SaveParameters( TElAlgorithmIdentifier AlgorithmIdentifier ) {
			TElRSAPublicKeyCrypto Self = this;
			if (AlgorithmIdentifier  is TElRSAAlgorithmIdentifier) {
				(AlgorithmIdentifier  as TElRSAAlgorithmIdentifier).HashAlgorithm = Self.HashAlgorithm;
			}
			else if (AlgorithmIdentifier  is TElRSAOAEPAlgorithmIdentifier) {
				(AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm = Self.HashAlgorithm;
				(AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).StrLabel = Self.StrLabel;
				(AlgorithmIdentifier  as TElRSAOAEPAlgorithmIdentifier).MGF = Self.MGFAlgorithm;
			}
			else if (AlgorithmIdentifier  is TElRSAPSSAlgorithmIdentifier) {
				(AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).HashAlgorithm = Self.HashAlgorithm;
				(AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).SaltSize = Self.SaltSize;
				(AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).TrailerField = Self.TrailerField;
				(AlgorithmIdentifier  as TElRSAPSSAlgorithmIdentifier).MGF = Self.MGFAlgorithm;
			}
			else {
				throw new EElPublicKeyCryptoError( "Invalid algorithm identifier" );
			}
		}
		
		///  <summary>
		///    Decrypts symmetric key encrypted with a public/private key pair.
		///  </summary>
		///  <param name="EncKey">
		///    An array of bytes containing an encrypted key.
		///  </param>
		///  <param name="EncKeyStartIndex">
		///    Stating index of an encrypted key inside EncKey.
		///  </param>
		///  <param name="EncKeySize">
		///    Size of an encrypted key.
		///  </param>
		///  <param name="EncKeyAlgOID">
		///    OID of an algorithm which was used to encrypt a key.
		///  </param>
		///  <param name="EncKeyAlgParams">
		///    Parameters of an algorithm which was used to encrypt a key.
		///  </param>
		///  <returns>
		///    Decrypted key material object.
		///  </returns>
		public override SBCustomCrypto.TElKeyMaterial DecryptKey( byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams ) {
			SBCustomCrypto.TElKeyMaterial ReturnValue = default(SBCustomCrypto.TElKeyMaterial);
			
			TElRSAPublicKeyCrypto Self = this;
			SBCryptoProv.TElCustomCryptoProvider PRB = GetSuitableCryptoProvider( TSBPublicKeyOperation.pkoDecryptKey, 29697, null);
			SBCryptoProv.TElCustomCryptoKey PK = PRB.DecryptKey( EncKey, EncKeyStartIndex, EncKeySize, EncKeyAlgOID, EncKeyAlgParams, Self.KeyMaterial.FCryptoKey, SBConstants.__Global.GetOIDByAlgorithm( Self.KeyMaterial.FCryptoKey.Algorithm ), SBUtils.__Global.EmptyArray(), null, null, null );
			if (PK.CryptoProvider.GetAlgorithmClass( PK.Algorithm ) == 1 || PK.CryptoProvider.GetAlgorithmClass( PK.Algorithm ) == 2) {
				ReturnValue = new SBSymmetricCrypto.TElSymmetricKeyMaterial(PK, (SBCryptoProv.TElCustomCryptoProvider)null);
			}
			else {
				PK.CryptoProvider.ReleaseKey( ref PK );
				throw new EElPublicKeyCryptoError( "Unsupported key material" );
			}
			
			return ReturnValue;
		}
		
		///  <summary>
		///    Type of the encoding scheme.
		///  </summary>
		public TSBRSAPublicKeyCryptoType CryptoType {
			get {
				return FCryptoType;
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetCryptoType(value);
			}
		}
		
		///  <summary>
		///    Specifies whether or not the algorithm OID should be prepended to the cipher result.
		///  </summary>
		public bool UseAlgorithmPrefix {
			get {
				return FUseAlgorithmPrefix;
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetUseAlgorithmPrefix(value);
			}
		}
		
		///  <summary>
		///    OID of the hash function.
		///  </summary>
		public byte[] HashFuncOID {
			get {
				return FHashFuncOID;
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetHashFuncOID(value);
			}
		}
		
		///  <summary>
		///    Size of the salt.
		///  </summary>
		public int SaltSize{
			get {
				TElRSAPublicKeyCrypto Self = this;
				return Self.GetSaltSize();
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetSaltSize(value);
			}
		}
		
		///  <summary>
		///    String label.
		///  </summary>
		public string StrLabel{
			get {
				TElRSAPublicKeyCrypto Self = this;
				return Self.GetStrLabel();
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetStrLabel(value);
			}
		}
		
		///  <summary>
		///    Trailer field.
		///  </summary>
		public int TrailerField{
			get {
				TElRSAPublicKeyCrypto Self = this;
				return Self.GetTrailerField();
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetTrailerField(value);
			}
		}
		
		
		///  <summary>
		///    Mask generation function algorithm.
		///  </summary>
		public int MGFAlgorithm{
			get {
				TElRSAPublicKeyCrypto Self = this;
				return Self.GetMGFAlgorithm();
			}
			set{
				TElRSAPublicKeyCrypto Self = this;
				Self.SetMGFAlgorithm(value);
			}
		}
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() {
			return MetaClass.Instance;
		}
		
		public class MetaClass : TElPublicKeyCrypto.MetaClass {
			public static readonly MetaClass Instance = new MetaClass();
			 protected MetaClass() : base() {
			}
			
			public override System.Type ActualType() {
				return typeof(TElRSAPublicKeyCrypto);
			}
			
			protected internal override bool IsAlgorithmSupported( int Alg ) {
				return gcr(this, Alg);
			}
			protected internal override bool IsAlgorithmSupported( byte[] OID ) {
				return gcr(this, OID);
			}
			protected internal override string GetName() {
				return gcs(this);
			}
			protected internal override string GetDescription() {
				return gct(this);
			}
			
			public override object @new( byte[] OID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider )
			{
				return new TElRSAPublicKeyCrypto(OID, CryptoProvider);
			}
			
			public override object @new( int Alg, SBCryptoProv.TElCustomCryptoProvider CryptoProvider )
			{
				return new TElRSAPublicKeyCrypto(Alg, CryptoProvider);
			}
			
			public override object @new( SBCryptoProv.TElCustomCryptoProvider CryptoProvider )
			{
				return new TElRSAPublicKeyCrypto(CryptoProvider);
			}
			
			public override object @new( byte[] OID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) {
				return new TElRSAPublicKeyCrypto(OID, Manager, CryptoProvider);
			}
			
			public override object @new( int Alg, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) {
				return new TElRSAPublicKeyCrypto(Alg, Manager, CryptoProvider);
			}
			
			public override object @new( SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider ) {
				return new TElRSAPublicKeyCrypto(Manager, CryptoProvider);
			}
			
			public override object @new()
			{
				return new TElRSAPublicKeyCrypto();
			}
		}
		
		protected internal static bool gcr(TElPublicKeyCrypto.MetaClass Meta, int Alg)
        {
			bool Result;
			Result = (Alg == 0 || Alg == 1 || Alg == 2 || Alg == 3 ||
					Alg == 7 || Alg == 8 || Alg == 9 || Alg == 10 ||
					Alg == 48 || Alg == 49 || Alg == 50 || Alg == 51 ||
					Alg == 62 || Alg == 63 || Alg == 64 || Alg == 65 ||
					Alg == 66 || Alg == 67 || Alg == 68 || Alg == 69
					|| Alg == 11 || Alg == 12 ) ? true : (Alg == 29697);
			return Result;
        }

		protected internal static bool gcr(TElPublicKeyCrypto.MetaClass Meta, byte[] OID)
        {
			bool Result;
			Result = SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD2_RSAENCRYPTION) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_MD5_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA1_RSAENCRYPTION2) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA224_RSAENCRYPTION) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA256_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA384_RSAENCRYPTION) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA512_RSAENCRYPTION) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_224_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_256_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_384_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_SHA3_512_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_128_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_160_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_224_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2S_256_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_160_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_256_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_384_RSAENCRYPTION_INT) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_BLAKE2B_512_RSAENCRYPTION_INT) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAPSS) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSAOAEP) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160_ISO9796) ||
				SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_RSASIGNATURE_RIPEMD160);
			return Result;
		}

		protected internal static string gcs(TElPublicKeyCrypto.MetaClass Meta)
        {
			string Result;
			Result = "RSA";
			return Result;
		}

		protected internal static string gct(TElPublicKeyCrypto.MetaClass Meta)
        {
			string Result;
			Result = "Implements base RSA encrypting and signing functionality";
			return Result;
		}
		
	} //TElRSAPublicKeyCrypto
}
