/*
 * Builds parts of the server side of a TLS handshake and holds per-connection data.
 * SignHandshakeData signs handshake bytes with the certificate's key. It picks an RSA, ECDSA or
 * EdDSA signer and either signs locally or passes the key to the server's remote-signing path; the
 * SignContext struct carries the server, certificate and algorithm codes into it. EncodeExtension
 * and EncodeEmptyExtension build type-length-value records, and AppendExtension joins them into an
 * ExtensionsContext buffer. Other methods test a certificate against the peer's accepted hash
 * types or its signature key kind, and relax or tighten the server's algorithm and DH settings.
 */
namespace SBSSLServer
{
	/// <summary>Implements the server side of the TLS/SSL protocols.</summary>
	public partial class TElSSLServer : SBSSLCommon.TElSSLClass
	{
		private static byte[] SignHandshakeData(ref TElSSLServer.SignContext Context, byte[] Src, int PKAlg, int HashAlg, int Curve, bool PssMode)
		{
			byte[] Result = null;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto KeyCryptoRSA;
			SBPublicKeyCrypto.TElECDSAPublicKeyCrypto KeyCryptoECDSA;
			SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto KeyCryptoEd;
			object ecdsaObject;
			int len;
			
			// Result starts empty, so an unmatched algorithm or a swallowed error returns a
			// zero-length array rather than null.
			SBUtils.__Global.SetLength(ref Result, 0);
			
			try
			{
				// The RSA branch is chosen from the PKAlg argument, and the ECDSA and EdDSA
				// branches from Context.SigPKAlg; any other value leaves Result empty.
				if (PKAlg==29697)
				{
					KeyCryptoRSA = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
					
					try
					{
						KeyCryptoRSA.KeyMaterial = Context.Cert.KeyMaterial;
						
						// PSS uses MGF1 over the same hash as the signature, with a salt as long
						// as that digest; for example, a 32-byte digest gives a 32-byte salt.
						if (PssMode)
						{
							KeyCryptoRSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS;
							KeyCryptoRSA.MGFAlgorithm = SBConstants.__Global.MGF1AlgorithmByHash(Context.SigHashAlg);
							KeyCryptoRSA.SaltSize = SBUtils.__Global.GetDigestSizeBytes(Context.SigHashAlg);
						}
						else
						{
							KeyCryptoRSA.CryptoType = SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPKCS1;
						}
						
						KeyCryptoRSA.UseAlgorithmPrefix = true;
						KeyCryptoRSA.HashAlgorithm = Context.SigHashAlg;
						// With InputIsHash false, the signer hashes Src itself with SigHashAlg.
						KeyCryptoRSA.InputIsHash = false;
						
						// Signing runs locally unless a remote-sign handler is assigned and the
						// remote signing parameters name the certificate index now in use; only
						// then is the key handed to SignRemote.
						if ((Context.Server.FRemoteSigningParams.CertificateIndex!=Context.Server.FCertificateIndex) || (!(Context.Server.FOnRemoteSign!= null)))
						{
							// Two passes are made. The first SignDetached starts with len 0 and
							// sets len for sizing the buffer, the second fills the buffer, and
							// Result is then trimmed to the final len.
							len = 0;
							KeyCryptoRSA.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
							SBUtils.__Global.SetLength(ref Result, len);
							KeyCryptoRSA.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
							SBUtils.__Global.SetLength(ref Result, len);
						}
						else
						{
							Result = Context.Server.SignRemote(KeyCryptoRSA.KeyMaterial, ((SBPublicKeyCrypto.TElPublicKeyCrypto)KeyCryptoRSA), Src);
						}
					}
					finally
					{
						// FreeAndNil takes an object-typed reference, so the signer passes through
						// ecdsaObject and is read back. This runs even when signing throws.
						ecdsaObject = KeyCryptoRSA;
					SBUtils.__Global.FreeAndNil(ref ecdsaObject);
					KeyCryptoRSA = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)ecdsaObject; 
					}
				}
				else
				{
					if (Context.SigPKAlg==29702)
					{
						KeyCryptoECDSA = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
						
						try
						{
							KeyCryptoECDSA.KeyMaterial = Context.Cert.KeyMaterial;
							KeyCryptoECDSA.InputIsHash = false;
							KeyCryptoECDSA.HashAlgorithm = Context.SigHashAlg;
							
							if ((Context.Server.FRemoteSigningParams.CertificateIndex!=Context.Server.FCertificateIndex) || (!(Context.Server.FOnRemoteSign!= null)))
							{
								len = 0;
								KeyCryptoECDSA.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
								SBUtils.__Global.SetLength(ref Result, len);
								KeyCryptoECDSA.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
								SBUtils.__Global.SetLength(ref Result, len);
							}
							else
							{
								Result = Context.Server.SignRemote(KeyCryptoECDSA.KeyMaterial, ((SBPublicKeyCrypto.TElPublicKeyCrypto)KeyCryptoECDSA), Src);
							}
						}
						finally
						{
							ecdsaObject = KeyCryptoECDSA;
						SBUtils.__Global.FreeAndNil(ref ecdsaObject);
						KeyCryptoECDSA = (SBPublicKeyCrypto.TElECDSAPublicKeyCrypto)ecdsaObject; 
						}
					}        
					else
					{
						if (Context.SigPKAlg==29707)
						{
							KeyCryptoEd = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProvider)null);
							try
							{
								KeyCryptoEd.KeyMaterial = Context.Cert.KeyMaterial;
								KeyCryptoEd.InputIsHash = false;
								KeyCryptoEd.HashAlgorithm = Context.SigHashAlg;
								
								if ((Context.Server.FRemoteSigningParams.CertificateIndex!=Context.Server.FCertificateIndex) || (!(Context.Server.FOnRemoteSign!= null)))
								{
									len = 0;
									KeyCryptoEd.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
									SBUtils.__Global.SetLength(ref Result, len);
									KeyCryptoEd.SignDetached(Src, 0, (Src!= null ? ((System.Array)Src).Length : 0), ref Result, 0,  ref len);
									SBUtils.__Global.SetLength(ref Result, len);
								}
								else
								{
									Result = Context.Server.SignRemote(KeyCryptoEd.KeyMaterial, ((SBPublicKeyCrypto.TElPublicKeyCrypto)KeyCryptoEd), Src);
								}
							}
							finally
							{
								ecdsaObject = KeyCryptoEd;
							SBUtils.__Global.FreeAndNil(ref ecdsaObject);
							KeyCryptoEd = (SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto)ecdsaObject; 
							}
						}
					} 
				}
			}
			catch (System.Exception E)
			{
				// When the handler returns true, the exception propagates unchanged; otherwise it
				// is swallowed and an empty signature is returned.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, Context.Server.InternalObjectID))
				{
					throw ;
				}

				SBUtils.__Global.SetLength(ref Result, 0);
			} 
			
			return Result;
		}

		/// <summary>
		/// Builds a record of a two-byte type, a two-byte length, both big-endian, then the data.
		/// For example, type 0x0017 with 3 data bytes gives 00 17 00 03 followed by those bytes, 7
		/// bytes in all. A null ExtensionData yields a 4-byte record with length 0. The extension
		/// is marked as server-side before its data is read.
		/// </summary>
		private static byte[] EncodeExtension(ref TElSSLServer.ExtensionsContext Context, SBSSLCommon.TElCustomSSLExtension Extension)
		{
			byte[] Result = null;
			byte[] Data;
			int ExtType;
			int Len;
			
			Extension.Server = true;
			Data = Extension.ExtensionData;
			ExtType = Extension.ExtensionType;
			Len = (Data!= null ? ((System.Array)Data).Length : 0);
			
			SBUtils.__Global.SetLength(ref Result, Len+4);
			Result[0]= (byte)((ExtType>>8) & 0xFF);
			Result[1]= (byte)(ExtType & 0xFF);
			Result[2]= (byte)((Len>>8) & 0xFF);
			Result[3]= (byte)(Len & 0xFF);
			SBUtils.__Global.SBMove(Data, 0, Result, 4, Len);
			Data= null;
			
			return Result;
		}
		
		/// <summary>
		/// Uses the same header layout with a zero length field, for extensions that carry no body.
		/// </summary>
		private static byte[] EncodeEmptyExtension(ref TElSSLServer.ExtensionsContext Context,  int ExtType)
		{
			byte[] Result = null;
			
			SBUtils.__Global.SetLength(ref Result, 4);
			Result[0]= (byte)((ExtType>>8) & 0xFF);
			Result[1]= (byte)(ExtType & 0xFF);
			Result[2]= (byte) 0;
			Result[3]= (byte) 0;
			
			return Result;
		}
		
		/// <summary>
		/// Grows Context.Extensions and copies ExtData onto its end, so records keep the order of
		/// the calls. A null buffer counts as empty, and a null ExtData appends nothing.
		/// </summary>
		private static void AppendExtension(ref TElSSLServer.ExtensionsContext Context, byte[] ExtData)
		{
			int Len = (Context.Extensions!= null ? ((System.Array)Context.Extensions).Length : 0);
			SBUtils.__Global.SetLength(ref Context.Extensions, Len+(ExtData!= null ? ((System.Array)ExtData).Length : 0));
			SBUtils.__Global.SBMove(ExtData, 0, Context.Extensions, Len, (ExtData!= null ? ((System.Array)ExtData).Length : 0));
		}
		
		/// <summary>
		/// Returns true when the peer's cert hash types list is not enabled. Otherwise it returns
		/// true only when the hash behind the certificate's signature algorithm equals one the peer
		/// enabled. For example, if the peer sets only SHA256, SuppAlg holds one constant, and a
		/// certificate whose hash maps elsewhere yields false.
		/// </summary>
		public bool gij(SBX509.TElX509Certificate Value)
		{
			TElSSLServer Self;
			int[] SuppAlg = null;
			int hashAlg;
			int I;
			int SASize;
			bool Result;
			
			Self = this;
			
			Result = true;
			
			if (Self.PeerExtensions.CertHashTypes.Enabled)
			{
				Result = false;
				// Five slots cover the five flags; the array is trimmed to SASize once they are
				// checked.
				SBUtils.__Global.SetLength(ref SuppAlg, 5);
				SASize = 0;
				
				if (Self.PeerExtensions.CertHashTypes.MD5)
				{
					SuppAlg[SASize] = 28930;
					SASize++;
				}
				
				if (Self.PeerExtensions.CertHashTypes.SHA1)
				{
					SuppAlg[SASize] = 28929;
					SASize++;
				}
				
				if (Self.PeerExtensions.CertHashTypes.SHA256)
				{
					SuppAlg[SASize] = 28932;
					SASize++;
				}
				
				if (Self.PeerExtensions.CertHashTypes.SHA384)
				{
					SuppAlg[SASize] = 28933;
					SASize++;
				}
				
				if (Self.PeerExtensions.CertHashTypes.SHA512)
				{
					SuppAlg[SASize] = 28934;
					SASize++;
				}
				
				SBUtils.__Global.SetLength(ref SuppAlg, SASize);
				hashAlg = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(Value.SignatureAlgorithm);
				
				for (I = 0; I <= SASize - 1; I++)
				{
					if (SuppAlg[I]==hashAlg)
					{
						Result = true;
						break;
					}
				} 
			}
			
			SBUtils.__Global.ReleaseArray(ref SuppAlg);
			
			return Result;
		}

		/// <summary>
		/// True only when the certificate's signature algorithm identifier is an RSA identifier
		/// object; a null identifier gives false.
		/// </summary>
		public bool gik(SBX509.TElX509Certificate Cert)
		{
			bool Result = (Cert.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier);
			return Result;
		}
		
		/// <summary>
		/// True only for an ECDSA identifier object; a null identifier gives false.
		/// </summary>
		public bool gil(SBX509.TElX509Certificate Cert)
		{
			bool Result = (Cert.SignatureAlgorithmIdentifier is SBAlgorithmIdentifier.TElECDSAAlgorithmIdentifier);
			return Result;
		}
		
		/// <summary>
		/// Relaxes the server's settings: it clears the supported signature algorithms, marks point
		/// types 0 to 2, and sets the curve type and curve values. It then turns off the EC curves
		/// and EC points extensions, the new certificate-type extension, the extended master secret
		/// requirement and the DH key minimum.
		/// </summary>
		public void gim()
		{
			TElSSLServer Self;
			int I;
			int J;
			
			Self = this;
			
			for (I = 1; I <= 30; I++)
			{
				Self.FExtensions.SignatureAlgorithms.EnableAllSupported(false);
			}
			
			for (J = 0; J <= 2; J++)
			{
				Self.FExtensions.ECPoints.SetPointType((byte)J, true);
			}
			
			FECCurveType = 3;
			FECParams.Curve = 25101;
			FExtensions.ECCurves.Enabled = false;
			FExtensions.ECPoints.Enabled = false;
			FUseNewCertificateTypeExtension = false;
			FOnlyWithExtendedMasterSecret = false;
			FMinDHKeyLength = 0;
		}

		/// <summary>
		/// Sets the DH key minimum to 2048 and asks for unique DH keys.
		/// </summary>
		public void gin()
		{
			FMinDHKeyLength = 2048;
			FUseUniqueDHKeys = true;
		}

		public class MetaClass : SBSSLCommon.TElSSLClass.MetaClass
		{
			public static readonly TElSSLServer.MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new TElSSLServer.MetaClass();
			}
			
			protected MetaClass()
			{}
			
			public override System.Type ActualType()
			{
				return typeof(TElSSLServer);
			}
			
			public virtual object @new(SBBaseClasses.Component Owner)
			{
				return new TElSSLServer(Owner);
			}
			
			public override object @new()
			{
				return new TElSSLServer();
			}
		}

		private struct ClientExtensionsContext
		{
			public byte[] Extensions;
		}

		/// <summary>
		/// Bundles what SignHandshakeData reads: the server for remote-signing settings and the
		/// exception handler, the certificate whose key material signs, and the hash and key
		/// algorithm codes.
		/// </summary>
		private struct SignContext
		{
			public TElSSLServer Server;
			public SBX509.TElX509Certificate Cert;
			public int SigHashAlg;
			public int SigPKAlg;
		}

		/// <summary>
		/// Accumulator passed by ref to AppendExtension, which grows Extensions in place.
		/// </summary>
		private struct ExtensionsContext
		{
			public byte[] Extensions;
		}
	}
	
	/// <summary>Contains the address, port, and the SSL connection info.</summary>
	public class TElSimpleSSLServerConnectionInfo : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Starts with an empty address, port 0 and its own connection info object, which Destroy
		/// later frees.
		/// </summary>
		public TElSimpleSSLServerConnectionInfo() : base()
		{
			FAddress = "";
			FPort = 0;
			FConnectionInfo = new SBSSLCommon.TElSSLConnectionInfo(null);
		}
		
		/// <summary>
		/// Frees the owned connection info before the base teardown. ConnectionInfo has no setter,
		/// so the object freed here is the one the constructor made.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FAddress);
			object tempRefParam = FConnectionInfo;
			SBUtils.__Global.FreeAndNil(ref tempRefParam);
			FConnectionInfo = (SBSSLCommon.TElSSLConnectionInfo) tempRefParam;
			base.Destroy();
		}
		
		public string Address { get {
			return FAddress;
		}
			set {
			FAddress = value;
		}
		}
		
		public int Port { get {
			return FPort;
		}
			set {
			FPort = value;
		}
		}
		
		public SBSSLCommon.TElSSLConnectionInfo ConnectionInfo { get {
			return FConnectionInfo;
		}
		}
		protected internal string FAddress;
		protected internal int FPort;
		protected internal SBSSLCommon.TElSSLConnectionInfo FConnectionInfo;
	}
}
