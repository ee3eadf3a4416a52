/*
 * Wraps a Diffie-Hellman key held by a crypto-provider key object (FCryptoKey) and exposes its
 * group parameters P and G, the values X, Y and PeerY, and a preserve-group flag, all as key
 * properties. No key values are cached in this class: every getter and setter reads or writes
 * FCryptoKey, so replacing that object in Assign changes what all of them return. The key can be
 * loaded from and saved to algorithm identifiers, raw byte slices, an ASN.1 INTEGER holding Y, the
 * key object's own secret export format, or a DHKeyValue XML element. The nested MetaClass
 * singleton lets code that holds only the base meta class create DH key material through the same
 * constructor overloads.
 */
using System;
using SBUtils;
using SBConstants;
using SBASN1Tree;
using SBX509;
using SBRTK;
using SBEncoding;
using SBRSA;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBSimpleBigInteger;
using SBAlgorithm;
using SBRandom;
using SBCustomCrypto;
using SBTypes;

namespace SBPublicKeyCrypto
{
    using SBUtils;
	using SBBigIntegerMath;
	
	[PopulateAsyncMethods(true)]
	public partial class TElDHKeyMaterial : TElPublicKeyMaterial
	{
		
		/// <summary>
		/// Set to dhRaw by Reset and copied from the source in Assign; no other code here changes
		/// it, and the KeyFormat property only reads it.
		/// </summary>
		protected internal TSBDHKeyFormat FKeyFormat;
		
		protected internal void  Reset()
		{
			FKeyFormat = TSBDHKeyFormat.dhRaw;
			FStoreFormat = TSBKeyStoreFormat.ksfRaw;
		}
		
		/// <summary>
		/// ProgressFunc is taken from the working thread when one exists, but Generate is passed
		/// null for all three of its callbacks.
		/// </summary>
		protected internal override void  InternalGenerate(int Bits)
		{
			TSBProgressFunc ProgressFunc;
			if (FWorkingThread != null)
				ProgressFunc = (FWorkingThread as TElPublicKeyMaterialWorkingThread).ProgressHandler;
			else ProgressFunc = null;
			
			// Formats return to raw before the provider key is regenerated, so a regenerated key
			// never keeps an earlier format.
			this.Reset();
			
			FCryptoKey.Generate(Bits, null, null, null);
		}
		
		/// <summary>
		/// Returns true without reading any key property.
		/// </summary>
		protected internal override bool GetValid()
		{
			return true;
		}
		
		protected internal override int GetBits()
		{
			return (int) FCryptoKey.Bits;
		}
		
		protected internal byte[] GetP()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, null);
		}
        
		protected internal byte[] GetG()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, null);
		}
        
		protected internal byte[] GetX()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_X, null);
		}
        
		protected internal byte[] GetY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);
		}
        
		protected internal byte[] GetPeerY()
		{
			return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, null);
		}
        
		protected internal void  SetP(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, Value);
		}
        
		protected internal void  SetG(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, Value);
		}
        
		protected internal void  SetX(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_X, Value);
		}
        
		protected internal void  SetY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, Value);
		}
        
		protected internal void  SetPeerY(byte[] Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, Value);
		}
        
		/// <summary>
		/// The flag is stored as a byte buffer under a key property rather than in a field, so its
		/// value lives in FCryptoKey like the other DH values.
		/// </summary>
		protected internal bool GetPreserveGroupParameters()
		{
			return SBCryptoProvUtils.__Global.GetBoolFromBuffer(FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS, null), false);
		}
        
		protected internal void  SetPreserveGroupParameters(bool Value)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PRESERVE_GROUP_PARAMS, SBCryptoProvUtils.__Global.GetBufferFromBool(Value));
		}
		
		public TElDHKeyMaterial() : this((TElCustomCryptoProvider)null)
		{
		}

		/// <summary>
		/// The key is created through whatever provider the base constructor leaves in FProvider;
		/// Reset then sets both formats to raw.
		/// </summary>
		public TElDHKeyMaterial(TElCustomCryptoProvider Prov) : base(Prov)
		{
			FCryptoKey = FProvider.CreateKey(29703, 0, null);
			this.Reset();
		}
		
		public TElDHKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) :  base(Manager, Prov)
		{
			FCryptoKey = FProvider.CreateKey(29703, 0, null);
			this.Reset();
		}
		
		/// <summary>
		/// Adopts an existing key instead of creating one. When Prov is null, the key's own
		/// provider is used, so FProvider and the key's provider stay consistent.
		/// </summary>
		public TElDHKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base()
		{
			this.Reset();
			if (Prov == null)
				Prov = Key.CryptoProvider;
			FCryptoKey = Key;
			FProvider = Prov;
		}
		
		public override void  Destroy()
		{
			base.Destroy();
		}
		
		/// <summary>
		/// Only P and G are taken from the identifier, through the property setters. Any other
		/// identifier type is rejected with an exception.
		/// </summary>
		public override void  LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				this.P = (AlgorithmIdentifier as TElDHAlgorithmIdentifier).P;
				this.G = (AlgorithmIdentifier as TElDHAlgorithmIdentifier).G;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}
		
		/// <summary>
		/// P and G are written from the key, but Q is always written as the one-byte value 2 rather
		/// than being read from the key.
		/// </summary>
		public override void  SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			byte[] Q = null;
			
			if (AlgorithmIdentifier is TElDHAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).P = this.P;
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).G = this.G;
				
				SBUtils.__Global.SetLength(ref Q, 1);
				Q[0] = 2;
				(AlgorithmIdentifier as TElDHAlgorithmIdentifier).Q = Q;
			}
			else
				throw new EElPublicKeyCryptoError("Invalid key parameters");
		}
		
		/// <summary>
		/// The supplied Y is stored under the peer-Y property, not under Y, whereas SavePublic and
		/// SaveToXML read the Y property. Each value is the Size bytes starting at its StartIndex.
		/// </summary>
		public  void  LoadPublic(byte[] P, int PStartIndex, int PSize, byte[] G, int GStartIndex, int GSize, byte[] Y, int YStartIndex, int YSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_P, SBUtils.__Global.CloneArray(P, PStartIndex, PSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_G, SBUtils.__Global.CloneArray(G, GStartIndex, GSize));
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, SBUtils.__Global.CloneArray(Y, YStartIndex, YSize));
		}
		
		public  void  LoadPeerY(byte[] Y, int YStartIndex, int YSize)
		{
			FCryptoKey.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_PEER_Y, SBUtils.__Global.CloneArray(Y, YStartIndex, YSize));
		}
		
		/// <summary>
		/// Writes Y as a DER-style ASN.1 INTEGER. Size 0 or a null Buffer is a length query: Size
		/// receives the encoded length and nothing is written. An encoding longer than Size throws.
		/// With a non-zero Index, the encoding is built in a temporary buffer and moved to Buffer
		/// at Index. With Index 0, it is encoded straight into Buffer.
		/// </summary>
		public override void  SavePublic(ref byte[] Buffer, int Index, ref int Size)
		{
			byte[] TmpBuf = null;
			TElASN1SimpleTag Tag = TElASN1SimpleTag.CreateInstance();
			try
			{
				Tag.TagId = SBASN1Tree.__Global.SB_ASN1_INTEGER;
				byte[] Value = FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_Y, null);
				Tag.Content = Value;
				int SavedLen = 0;
				// This first encode fills SavedLen, which is then treated as the needed length in
				// every branch below.
				Tag.SaveToBuffer(ref TmpBuf, ref SavedLen);
				if ((Size == (int) 0) || (Buffer == null))
					Size = SavedLen;
				else if (SavedLen <= Size)
				{
					if (Index != (int) 0)
					{
						SBUtils.__Global.SetLength(ref TmpBuf, SavedLen);
						Tag.SaveToBuffer(ref TmpBuf, ref SavedLen);
						if (SavedLen <= Size)
							SBUtils.__Global.SBMove(TmpBuf, 0, Buffer, (int) Index, SavedLen);
						Size = SavedLen;
						SBUtils.__Global.ReleaseArray(ref TmpBuf);
					}
					else
						Tag.SaveToBuffer(ref Buffer, ref Size);
				}
				else
					throw new EElPublicKeyCryptoError("Output buffer is too small");
			}
			finally
			{
				// The tag is freed in finally, so it is released even when the buffer-too-small
				// exception is thrown.
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
				Tag = null;
			}
		}
		
		/// <summary>
		/// The secret layout is decided entirely by the key object's ExportSecret and ImportSecret;
		/// this class adds no framing of its own.
		/// </summary>
		public override void  SaveSecret(ref byte[] Buffer, int Index, ref int Size)
		{
			FCryptoKey.ExportSecret(ref Buffer, Index, ref Size, null);
		}
		
		public override void  LoadSecret(byte[] Buffer, int Index, int Size)
		{
			FCryptoKey.ImportSecret(Buffer, Index, Size, null);
		}
		
		/// <summary>
		/// Clears the key first, then parses a DHKeyValue element using the DSA parameter name
		/// list, which must produce exactly 6 entries. An empty entry 1 falls back to entry 4, and
		/// an empty entry 2 falls back to entry 5. Entries 0, 1 and 2 must then all be non-empty,
		/// and any non-empty entry 4 is refused. This means the fallback from entry 4 always ends
		/// in that refusal.
		/// </summary>
		public override void  LoadFromXML(string Str)
		{
			Clear();
			byte[][] XmlPublicKeyValue = __Global.ParseXmlString(Str, "DHKeyValue", __Global.xmlDSAParamNames);
			
			
			if (((!(System.Object.ReferenceEquals(XmlPublicKeyValue, null))? ((System.Array) XmlPublicKeyValue).Length : 0) != (int) 6))
				throw new EElPublicKeyCryptoError("Invalid XML string");
			if ((System.Object.ReferenceEquals(XmlPublicKeyValue[1], null)? 0 : XmlPublicKeyValue[1].Length) == (int) 0)
				XmlPublicKeyValue[1] = XmlPublicKeyValue[4];
			if ((System.Object.ReferenceEquals(XmlPublicKeyValue[2], null)? 0 : XmlPublicKeyValue[2].Length) == (int) 0)
				XmlPublicKeyValue[2] = XmlPublicKeyValue[5];
			if ((((!(System.Object.ReferenceEquals(XmlPublicKeyValue[0], null))? ((System.Array) XmlPublicKeyValue[0]).Length : 0) == (int) 0) || ((System.Object.ReferenceEquals(XmlPublicKeyValue[1], null)? 0 : XmlPublicKeyValue[1].Length) == (int) 0)) || ((System.Object.ReferenceEquals(XmlPublicKeyValue[2], null)? 0 : XmlPublicKeyValue[2].Length) == (int) 0))
				throw new EElPublicKeyCryptoError("Invalid XML string");
			if (((!(System.Object.ReferenceEquals(XmlPublicKeyValue[4], null))? ((System.Array) XmlPublicKeyValue[4]).Length : 0) > (int) 0))
				throw new EElPublicKeyCryptoError("Unsupported operation");
				
			// Entries 0, 1 and 2 go to P, G and peer Y through LoadPublic.
			this.LoadPublic(XmlPublicKeyValue[0], 0, (!(System.Object.ReferenceEquals(XmlPublicKeyValue[0], null))? ((System.Array) XmlPublicKeyValue[0]).Length : 0), XmlPublicKeyValue[1], 0, (!(System.Object.ReferenceEquals(XmlPublicKeyValue[1], null))? ((System.Array) XmlPublicKeyValue[1]).Length : 0), XmlPublicKeyValue[2], 0, (!(System.Object.ReferenceEquals(XmlPublicKeyValue[2], null))? ((System.Array) XmlPublicKeyValue[2]).Length : 0));
		}
		
		/// <summary>
		/// Returns an empty string when neither branch applies. That happens when IncludePrivateKey
		/// is set but there is no secret part and no public part either. The private form adds X
		/// after Y, and each value is Base64 text.
		/// </summary>
		public override string SaveToXML(bool IncludePrivateKey = false)
		{
			string result = "";
			
			if (IncludePrivateKey && this.SecretKey)
				result = "<DHKeyValue><P>" + __Global.ConvertToBase64String(this.P) + "</P><G>" + __Global.ConvertToBase64String(this.G) + "</G><Y>" + __Global.ConvertToBase64String(this.Y) + "</Y><X>" + __Global.ConvertToBase64String(this.X) + "</X></DHKeyValue>";
			else if (this.PublicKey)
				result = "<DHKeyValue><P>" + __Global.ConvertToBase64String(this.P) + "</P><G>" + __Global.ConvertToBase64String(this.G) + "</G><Y>" + __Global.ConvertToBase64String(this.Y) + "</Y></DHKeyValue>";
			return result;
		}

		/// <summary>
		/// Throws for non-DH sources. The current key is released through the current FProvider
		/// before the source key is cloned through the source key's own provider. The provider and
		/// manager are then taken from the source, so later releases use the source's provider.
		/// </summary>
		public override void Assign(TElKeyMaterial Source)
		{
			if (!(Source is TElDHKeyMaterial))
				throw new EElPublicKeyCryptoError("Invalid key material type");

			TElDHKeyMaterial SourceMaterial = Source as TElDHKeyMaterial;

            FProvider.ReleaseKey(ref FCryptoKey);
			FCryptoKey = SourceMaterial.FCryptoKey.CryptoProvider.CloneKey(SourceMaterial.FCryptoKey);
			FKeyFormat = SourceMaterial.FKeyFormat;
			FProvider = (Source as TElDHKeyMaterial).FProvider;
			FProviderManager = (Source as TElDHKeyMaterial).FProviderManager;
		}
		
		/// <summary>
		/// The constructor creates a fresh provider key, which Assign releases right away and
		/// replaces with a clone of this key.
		/// </summary>
		public override TElKeyMaterial Clone()
		{
			TElKeyMaterial Result = new TElDHKeyMaterial(FProvider);
			Result.Assign(this);
			TElKeyMaterial ClonedResult = Result;
			return ClonedResult;
		}
		
		/// <summary>
		/// Keys whose public state differs never compare equal. When both keys hold secrets and
		/// PublicOnly is false, the provider key comparison decides the result. Otherwise G, P and
		/// Y are compared in that order. Null and empty arrays both count as length 0, and once one
		/// value differs, Result stays false for the remaining checks. For example, with equal G
		/// but P of 128 and 129 bytes, the result is false without comparing any bytes of Y.
		/// </summary>
		public override bool Equals(TElKeyMaterial Source, bool PublicOnly)
		{
			byte[] Bts1 = null;
			byte[] Bts2 = null; 
			bool Result = false;
			
			SBUtils.__Global.SetLength(ref Bts1, 0);
			SBUtils.__Global.SetLength(ref Bts2, 0);
			
			if (!(Source is TElDHKeyMaterial))
				return Result;
			if (CryptoKey.IsPublic != Source.CryptoKey.IsPublic)
				return Result;
				
			if ((CryptoKey.IsSecret && Source.CryptoKey.IsSecret) && !PublicOnly)
			{
				Result = CryptoKey.Equals(Source.CryptoKey, false, null);
				return Result;
			}
			
			Result = true;
			
			Bts1 = (Source as TElDHKeyMaterial).GetG();
			Bts2 = this.GetG();
			if (Result && ((!(System.Object.ReferenceEquals(Bts1, null))? ((System.Array) Bts1).Length : 0) == (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0)))
				Result = SBUtils.__Global.CompareMem(Bts2, 0, Bts1, 0, (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0));
			else Result = false;
				
			Bts1 = (Source as TElDHKeyMaterial).GetP();
			Bts2 = this.GetP();
			if ((Result && ((!(System.Object.ReferenceEquals(Bts1, null))? ((System.Array) Bts1).Length : 0) == (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0))))
				Result = SBUtils.__Global.CompareMem(Bts2, 0, Bts1, 0, (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0));
			else Result = false;
				
			Bts1 = (Source as TElDHKeyMaterial).GetY();
			Bts2 = this.GetY();
			if (Result && ((!(System.Object.ReferenceEquals(Bts1, null))? ((System.Array) Bts1).Length : 0) == (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0)))
				Result = SBUtils.__Global.CompareMem(Bts2, 0, Bts1, 0, (!(System.Object.ReferenceEquals(Bts2, null))? ((System.Array) Bts2).Length : 0));
			else Result = false;

			SBUtils.__Global.ReleaseArrays(ref Bts1, ref Bts2);
			
			return Result;
		}
		
		/// <summary>
		/// Delegates to the provider key's Matches for DH materials only; any other material type
		/// gives false.
		/// </summary>
		public override bool Matches(TElKeyMaterial Source)
		{
			bool Result;
			
			if (Source is TElDHKeyMaterial)
				Result = this.CryptoKey.Matches(Source.CryptoKey, null);
			else Result = false;
			
			return Result;
		}
		
		/// <summary>
		/// Both clear operations act on the provider key object; this class holds no key bytes of
		/// its own to clear.
		/// </summary>
		public override void ClearSecret()
		{
			FCryptoKey.ClearSecret();
		}
		
		public override void ClearPublic()
		{
			FCryptoKey.ClearPublic();
		}
		
		public TSBDHKeyFormat KeyFormat
		{
			get
			{
				return FKeyFormat;
			}
		}
		
		/// <summary>
		/// P, G, X, Y, PeerY and PreserveGroupParameters all read and write FCryptoKey directly on
		/// each access, so a value read before Assign or Generate does not follow later changes.
		/// </summary>
		public byte[] P
		{				
			get
			{
				return GetP();
			}
			
			set
			{
				SetP(value);
			}
			
		}
		
		public byte[] G
		{				
			get
			{
				return GetG();
			}
			
			set
			{
				SetG(value);
			}
			
		}
		
		public byte[] X
		{				
			get
			{
				return GetX();
			}
			
			set
			{
				SetX(value);
			}
			
		}
		
		public byte[] Y
		{				
			get
			{
				return GetY();
			}
			
			set
			{
				SetY(value);
			}
			
		}
		
		public byte[] PeerY
		{				
			get
			{
				return GetPeerY();
			}
			
			set
			{
				SetPeerY(value);
			}
			
		}
		
		public bool PreserveGroupParameters
		{				
			get
			{
				return GetPreserveGroupParameters();
			}
			
			set
			{
				SetPreserveGroupParameters(value);
			}
			
		}
		
		public override TElPublicKeyMaterial.MetaClass GetMetaClass()
		{
			return TElDHKeyMaterial.MetaClass.Instance;
		}
		
	/// <summary>
	/// A singleton, created once in the static constructor, whose factory overloads mirror the
	/// constructors of TElDHKeyMaterial, so callers can create DH material without naming the
	/// class.
	/// </summary>
	public class MetaClass : TElPublicKeyMaterial.MetaClass
	{
		
		public static readonly MetaClass Instance;
		
		protected MetaClass()
		{
		}
		
		static MetaClass()
		{
			Instance = new MetaClass();
		}

        public override Type ActualType()
        {
            return typeof(TElDHKeyMaterial);
        }
		
		public override object @new(TElCustomCryptoProvider Prov)
		{
			return new TElDHKeyMaterial(Prov);
		}
		
		public override object @new(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov)
		{
			return new TElDHKeyMaterial(Manager, Prov);
		}
		
		/// <summary>
		/// This overload is not an override, so it is reachable only through a reference typed as
		/// this nested MetaClass.
		/// </summary>
		public  object @new(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov)
		{
			return new TElDHKeyMaterial(Key, Prov);
		}
		
		public override object @new()
		{
			return new TElDHKeyMaterial();
		}
	}
	
	}
}
