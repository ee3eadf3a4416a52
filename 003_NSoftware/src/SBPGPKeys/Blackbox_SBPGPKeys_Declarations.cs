/*
 * Provides the PGP key-side helpers for Curve25519 key agreement, trust-packet flag access, and
 * JPEG photo user attributes. PGPC25519Generate creates a clamped random scalar and its public
 * point and stores them in an EC key material. PGPC25519Encrypt and PGPC25519Decrypt compute the
 * two sides of the same X25519 shared secret. TElPGPTrust reads and writes bit fields of one
 * shared flags byte in its trust entity. TElPGPUserAttr keeps a list of TElPGPJpegImage objects in
 * step with its packet's image subpackets. Each bound image reads and writes its bytes through
 * that subpacket, and can load or save them through read/write events, streams or files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using SBUtils;
using SBBaseClasses;
using SBCryptoProv;
using SBSHA3;
using SBGRNG;
using SBRandom;
using SBCustomCertStorage;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBAlgorithmIdentifier;
using SBMath;
using SBPGPExceptions;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBRSA;
using SBRSAKeyMaterialInfo;
using SBDecimalMath;
using SBDecimalKeyMaterial;
using SBDSAKHKeyMaterials;
using SBDSAKeyMaterialInfo;
using siDH = SBConstants;
using SBECCommon;
using SBEdDSAKeyMaterialInfo;
using SBEdMath;
using SBECKeyMaterialInfo;
using SBWincrypt;
using SBConstants;
using SBWinCertStorage;
using SBPKCS10;
using siAE = SBConstants;
using SBDHKeyMaterialInfo;
using SBPEM;
using SBPVKFile;
using SBASN1Template;
using SBPKCS5;
using SBPKCS7Utils;
using SBPKCS12;
using SBCertificateValidator;
using SBPKCS11Base;
using SBPKCS11;
using SBHTTPConst;
using SBHTTPTypes;
using SBHTTPCommon;
using SBHTTPClientTypes;
using SBHTTPSConst;
using SBTCPCommon;
using SBTCPClient;
using SBHTTP;
using SBHTTPClientTransport;
using SBTSPTransport;
using SBOCSPTransport;
using SBCRLTransport;
using SBCustomCertStoragePKCS11;
using SBMessageDigest;
using SBDigitalSignature;
using SBHMAC;
using SBChecksum;
using SBCMSUtils;
using SBZip;
using SBGZip;
using SBPublicKeyCert;
using SBPGPEntities;
using SB3DES;
using SBIDEA;
using SBSafer;
using SBCAST;
using SBRC2;
using SBRC4;
using SBRC5;
using SBRijndael;
using SBBlowfish;
using SBTwofish;
using SBMARS;
using SBMAC;
using SBPGPKeys;
using SBTextUtils;
using SBConjTools;
using SBPEMFile;
using SBPGPTransform;
using SBCRC32;
namespace SBPGPKeys
{
	public class __Global
	{
		/// <summary>
		/// Certification type codes 0 to 3, followed by key trust codes 0 to 4, shared as plain
		/// short constants.
		/// </summary>
		public const short ctGeneric = 0;
		public const short ctPersona = 1;
		public const short ctCasual = 2;
		public const short ctPositive = 3;
		public const short ktUndefined = 0;
		public const short ktNone = 1;
		public const short ktMarginal = 2;
		public const short ktTrusted = 3;
		public const short ktImplicit = 4;
		internal const string SB_PGP_VERSION = "SecureBlackbox ";
		/// <summary>
		/// Fills KeyMaterial with a new Curve25519 pair: the private scalar goes to D and the
		/// scalar multiple of the base point goes to Q, both as raw 32-byte values.
		/// </summary>
		internal static void PGPC25519Generate (SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial)
		{
			byte[] u, v, Q;
			u = null; v = null; Q = null;
			int i2;
			SBUtils.__Global.SetLength(ref v, 32);
			// Draws 32 random bytes, indexes 0 through 31, for the private scalar.
			int i1; i1 = 31; i2 = 0;
			if (i2 <= i1)
			do
			{
				v[i2] = (byte)(SBRandom.__Global.SBRndGenerate(255));
				i2++;
			} while (!(i2 == i1+1));
			// X25519 scalar clamping: the low three bits of byte 0 are cleared, the top bit of
			// byte 31 is cleared and the next bit is set.
			v[0] = (byte)((int)(v[0]) & 248);
			v[31] = (byte)((int)(v[31]) & 127);
			v[31] = (byte)((int)(v[31]) | 64);
			try
			{
				SBUtils.__Global.SetLength(ref u, 32);
				// u is the Curve25519 base point with u-coordinate 9, encoded little-endian as 9
				// followed by 31 zero bytes.
				u[0] = 9;
				i1 = 31;
				for (i2 = 1; i2 <= i1; i2 += 1)
				{
					u[i2] = 0;
				}
				SBUtils.__Global.SetLength(ref Q, 32);
				SBEdMath.__Global.CryptoScalarMult25519(v, u, Q);
				// The scalar is stored through RotateInteger, and PGPC25519Decrypt applies
				// RotateInteger to D again before using it as a scalar.
				v = SBUtils.__Global.RotateInteger(v);
				KeyMaterial.RawPoints = true;
				KeyMaterial.Q = Q;
				KeyMaterial.D = v;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref u);
				SBUtils.__Global.ReleaseArray(ref v);
				SBUtils.__Global.ReleaseArray(ref Q);
			}
		}

		/// <summary>
		/// Sender side of the key agreement. It makes a fresh clamped ephemeral scalar, returns
		/// scalar·base as PublicShare, and returns scalar·recipient-public-key as SharedSecret.
		/// Both outputs are 32 bytes.
		/// </summary>
		internal static void PGPC25519Encrypt (SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial, ref byte[] PublicShare, ref byte[] SharedSecret)
		{
			byte[] u, v; int i3; byte[] PublicKeyValue;
			u = null; v = null; i3 = 0; PublicKeyValue = null;
			int i2;
			SBUtils.__Global.SetLength(ref v, 32);
			int i1; i1 = 31; i2 = 0;
			if (i2 <= i1)
			do
			{
				v[i2] = (byte)(SBRandom.__Global.SBRndGenerate(255));
				i2++;
			} while (!(i2 == i1+1));
			v[0] = (byte)((int)(v[0]) & 248);
			v[31] = (byte)((int)(v[31]) & 127);
			v[31] = (byte)((int)(v[31]) | 64);
			try
			{
				SBUtils.__Global.SetLength(ref u, 32);
				u[0] = 9;
				i1 = 31;
				for (i2 = 1; i2 <= i1; i2 += 1)
				{
					u[i2] = 0;
				}
				SBUtils.__Global.SetLength(ref PublicShare, 32);
				SBEdMath.__Global.CryptoScalarMult25519(v, u, PublicShare);
				i3 = 0;
				// SavePublic is called twice: first with an empty buffer to learn the needed size
				// in i3, then again after the buffer is sized to i3.
				KeyMaterial.SavePublic(ref PublicKeyValue, 0, ref i3);
				SBUtils.__Global.SetLength(ref PublicKeyValue, i3);
				KeyMaterial.SavePublic(ref PublicKeyValue, 0, ref i3);
				// A 33-byte public value carries one leading prefix byte. Dropping it leaves the
				// 32-byte point that the scalar multiplication expects.
				if (i3 == 33)
					PublicKeyValue = SBUtils.__Global.CloneArray( PublicKeyValue, 1, 32);
				SBUtils.__Global.SetLength(ref SharedSecret, 32);
				SBEdMath.__Global.CryptoScalarMult25519(v, PublicKeyValue, SharedSecret);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref u);
				SBUtils.__Global.ReleaseArray(ref v);
				SBUtils.__Global.ReleaseArray(ref PublicKeyValue);
			}
		}

		/// <summary>
		/// Recipient side: multiplies the sender's 32-byte public share KexValue by this key's
		/// private scalar, giving the same 32-byte secret that PGPC25519Encrypt produced.
		/// </summary>
		internal static byte[] PGPC25519Decrypt (byte[] KexValue, SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial)
		{
			byte[] result;
			result = null;
			SBUtils.__Global.SetLength(ref result, 32);
			SBEdMath.__Global.CryptoScalarMult25519(SBUtils.__Global.RotateInteger(KeyMaterial.D), KexValue, result);
			return result;
		}
	}
	
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Wraps a trust entity and exposes parts of its single Flags byte as properties. Several
	/// properties overlap: OwnerTrust and SigTrust share bits 0–2, Disabled and Contiguous share
	/// bit 0x20, and BuckStop and WarnOnly share bit 0x80. Setting one of a pair therefore changes
	/// the other.
	/// </summary>
	public class TElPGPTrust : SBBaseClasses.TSBDisposableBase
	{
		private byte GetOwnerTrust()
		{
			byte result;
			// Example: with Flags = 165 (0xA5), OwnerTrust = 165 & 7 = 5.
			result = (byte)((int)(FTrust.Flags) & 7);
			return result;
		}
		private void SetOwnerTrust(byte Value)
		{
			// Keeps the upper five bits and replaces the low three. Example: Flags 165 with Value
			// 2 gives (165 & 248) | 2 = 162. Bits of Value above 2 are dropped.
			SetFlags((byte)(((int)(FTrust.Flags) & 248) | ((int)(Value) & 7)));
		}
		private bool GetDisabled()
		{
			bool result;
			result = ((int)(FTrust.Flags) & 32) != 0;
			return result;
		}
		private void SetDisabled(bool Value)
		{
			if (Value)
				SetFlags((byte)((int)(FTrust.Flags) | 32));
			else
				SetFlags((byte)((int)(FTrust.Flags) & 223));
		}
		private bool GetBuckStop()
		{
			bool result;
			result = ((int)(FTrust.Flags) & 128) != 0;
			return result;
		}
		private void SetBuckStop(bool Value)
		{
            if (Value)
				SetFlags((byte)((int)(FTrust.Flags) | 128));
			else
				SetFlags((byte)((int)(FTrust.Flags) & 127));
		}
		private byte GetKeyLegit()
		{
			byte result;
			// Example: with Flags = 165, KeyLegit = 165 & 3 = 1. This field overlaps the low two
			// bits of OwnerTrust and SigTrust.
			result = (byte)((int)(FTrust.Flags) & 3);
			return result;
		}
		private void SetKeyLegit(byte Value)
		{
			// Replaces only bits 0–1, so bit 2 of the shared trust field is kept.
			SetFlags((byte)(((int)(FTrust.Flags) & 252) | ((int)(Value) & 3)));
		}
		private bool GetWarnOnly()
		{
			bool result;
			result = ((int)(FTrust.Flags) & 128) != 0;
			return result;
		}
		private void SetWarnOnly(bool Value)
		{
			if (Value)
				SetFlags((byte)((int)(FTrust.Flags) | 128));
			else
				SetFlags((byte)((int)(FTrust.Flags) & 127));
		}
		private byte GetSigTrust()
		{
			byte result;
			result = (byte)((int)(FTrust.Flags) & 7);
			return result;
		}
		private void SetSigTrust(byte Value)
		{
			SetFlags((byte)(((int)(FTrust.Flags) & 248) | ((int)(Value) & 7)));
		}
		private bool GetChecked()
		{
			bool result;
			result = ((int)(FTrust.Flags) & 64) != 0;
			return result;
		}
		private void SetChecked(bool Value)
		{
			if (Value)
				SetFlags((byte)((int)(FTrust.Flags) | 64));
			else
				SetFlags((byte)((int)(FTrust.Flags) & 191));
		}
		private bool GetContiguous()
		{
			bool result;
			result = ((int)(FTrust.Flags) & 32) != 0;
			return result;
		}
		private void SetContiguous(bool Value)
		{
			if (Value)
				SetFlags((byte)((int)(FTrust.Flags) | 32));
			else
				SetFlags((byte)((int)(FTrust.Flags) & 223));
		}
		private byte GetFlags()
		{
			byte result;
			result = FTrust.Flags;
			return result;
		}
		/// <summary>
		/// Every setter funnels through here, so the entity's Flags byte is the only place the
		/// state lives.
		/// </summary>
		private void SetFlags(byte Value)
		{
			FTrust.Flags = Value;
        }

        public TElPGPTrust ()
		{
			FTrust = new SBPGPEntities.TElPGPTrustEntity();
		}
		
		/// <summary>
		/// Frees the entity before the base cleanup, and sets FTrust to null through FreeAndNil.
		/// </summary>
		public override void Destroy ()
		{
			object TrustObj = FTrust;
			SBUtils.__Global.FreeAndNil(ref TrustObj);
			FTrust = (SBPGPEntities.TElPGPTrustEntity) TrustObj;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies the source's trust entity into this object's entity. A null Source raises the
		/// invalid-type-cast exception.
		/// </summary>
		public void  Assign (TElPGPTrust Source)
		{
			if (!(Object.ReferenceEquals(Source, null)))
				FTrust.Assign(Source.FTrust);
			else
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		
		public void  AssignTo (TElPGPTrust Dest)
		{
			// A null Dest fails the type test and also raises the invalid-type-cast exception.
			if (Dest is TElPGPTrust)
				((TElPGPTrust) Dest).Assign(this);
			else
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}

        public byte OwnerTrust
		{
			get { return GetOwnerTrust(); }
			set { SetOwnerTrust(value); }
		}

        public bool Disabled
		{
			get { return GetDisabled(); }
			set { SetDisabled(value); }
		}

        public bool BuckStop
		{
			get { return GetBuckStop(); }
			set { SetBuckStop(value); }
		}

        public byte KeyLegit
		{
			get { return GetKeyLegit(); }
			set { SetKeyLegit(value); }
		}

        public bool WarnOnly
		{
			get { return GetWarnOnly(); }
			set { SetWarnOnly(value); }
		}

        public byte SigTrust
		{
			get { return GetSigTrust(); }
			set { SetSigTrust(value); }
		}

        public bool Checked
		{
			get { return GetChecked(); }
			set { SetChecked(value); }
		}

        public bool Contiguous
		{
			get { return GetContiguous(); }
			set { SetContiguous(value); }
		}

        public byte Flags
		{
			get { return GetFlags(); }
			set { SetFlags(value); }
		}
		
		protected internal SBPGPEntities.TElPGPTrustEntity FTrust;
	}
	
	public partial class TElPGPUserAttr : TElPGPCustomUser
	{
		/// <summary>
		/// Returns null instead of throwing when Index is out of range.
		/// </summary>
		public TElPGPJpegImage GetImages(int Index)
		{
			TElPGPJpegImage result;
			if (Index < 0 || Index >= FJpegImages.Count)
				result = null;
			else
				result = (TElPGPJpegImage) FJpegImages[Index];
			return result;
		}
		/// <summary>
		/// Silently ignores out-of-range indexes. In range, it copies Value into the existing image
		/// object rather than replacing that object.
		/// </summary>
		public void SetImages(int Index, TElPGPJpegImage Value)
		{
			if (Index < 0 || Index >= FJpegImages.Count)
				return;
			((TElPGPJpegImage) FJpegImages[Index]).Assign(Value);
		}
		/// <summary>
		/// Always reports the signature as valid.
		/// </summary>
		protected internal override bool IsValidSignature(TElPGPSignature Signature)
		{
			bool result;
			result = true;
			return result;
		}
		/// <summary>
		/// True when Source is a user attribute with the same number of subpackets and every
		/// subpacket here has an equal one anywhere in Source. Order is ignored, and two subpackets
		/// here may match the same subpacket in Source.
		/// </summary>
		protected internal override bool Compare(TElPGPCustomUser Source)
		{
			bool result;
			int i1, i2;
			bool f;
			result = false;
			if (!(Source is TElPGPUserAttr))
				return result;
			if (FPacket.Subpackets.Count != ((TElPGPUserAttr) Source).FPacket.Subpackets.Count)
				return result;
			for (i1 = 0; i1 <= FPacket.Subpackets.Count - 1; i1++)
			{
				f = false;
				for (i2 = 0; i2 <= ((TElPGPUserAttr) Source).FPacket.Subpackets.Count - 1; i2++)
					if (((SBPGPEntities.TElPGPUserAttrSubpacket) FPacket.Subpackets[i1]).Compare((SBPGPEntities.TElPGPUserAttrSubpacket) ((TElPGPUserAttr) Source).FPacket.Subpackets[i2]))
					{
						f = true;
						break;
					}
				if (!f)
					return result;
			}
			result = true;
			return result;
		}
		/// <summary>
		/// Frees each image wrapper and then empties the list. The subpackets themselves stay in
		/// FPacket.
		/// </summary>
		protected internal void ClearJpegImages()
		{
			int i;
			for (i = 0; i <= FJpegImages.Count - 1; i++)
				if (FJpegImages[i] != null)
				{
					((TElPGPJpegImage) FJpegImages[i]).Free();
					FJpegImages[i] = null;
				}
			FJpegImages.Clear();
		}
		/// <summary>
		/// Rebuilds FJpegImages from the packet. Each subpacket with SubpacketType 1 and
		/// ImageFormat 1 gets a new image bound to that subpacket, so its JpegData reads and writes
		/// go straight to the subpacket.
		/// </summary>
		protected internal void SynchronizeImages()
		{
			int i;
			TElPGPJpegImage Image;
			int LastIndex = 0;
			SBPGPEntities.TElPGPUserAttrImageSubpacket ImageSubpacket = null;
			ClearJpegImages();
			Image = null;
			i = 0;
			LastIndex = FPacket.Subpackets.Count - 1;
			if (i <= LastIndex)
			do
			{
				ImageSubpacket = FPacket.Subpackets[i] as SBPGPEntities.TElPGPUserAttrImageSubpacket;
				if (ImageSubpacket.SubpacketType == 1 && ImageSubpacket.ImageFormat == 1)
				{
					Image = new TElPGPJpegImage(ImageSubpacket);
					FJpegImages.Add(Image);
				}
				i++;
			} while (!(i == LastIndex+1));
		    Image = null;
		}
		
		public TElPGPUserAttr ()
		{
			FPacket = new SBPGPEntities.TElPGPUserAttrEntity();
			FJpegImages = new SBLists.TSBDisposableObjectList();
		}
		
		/// <summary>
		/// Images are freed before the packet whose subpackets they are bound to, and then the list
		/// itself is freed.
		/// </summary>
		public override void Destroy ()
		{
			ClearJpegImages();
			object Obj = FPacket;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPacket = (SBPGPEntities.TElPGPUserAttrEntity) Obj;
			Obj = FJpegImages;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FJpegImages = (SBLists.TSBDisposableObjectList) Obj;
			base.Destroy();
		}
		
		public override void  Assign (TElPGPCustomUser Source)
		{
			// The base copy runs before the type check, so a wrong source type throws after the
			// base state has already been copied.
			base.Assign(Source);
			if (!(Source is TElPGPUserAttr))
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
			FPacket.Assign(((TElPGPUserAttr) Source).FPacket);
			// Rebuilds the image list so the wrappers point at this object's own copied
			// subpackets, not at the source's.
			SynchronizeImages();
		}
		
		public override void AssignTo (TElPGPCustomUser Dest)
		{
			base.AssignTo(Dest);
            if (Dest is TElPGPUserAttr)
                ((TElPGPUserAttr)Dest).Assign(this);
			else
				throw new SBPGPExceptions.EElPGPInvalidTypeCastException("Invalid type cast");
		}
		
		/// <summary>
		/// Adds a copy of Image as a new image subpacket (header version 1, type 1, format 1). The
		/// new subpacket receives the copy's bytes, and the copy is then bound to it. The return
		/// value is the index in the image list, which can differ from the subpacket's index in
		/// FPacket.
		/// </summary>
		public int AddImage (TElPGPJpegImage Image)
		{
			int result;
			TElPGPJpegImage LocalImage;
			SBPGPEntities.TElPGPUserAttrImageSubpacket SubpacketImage;
			result = 0;
			LocalImage = new TElPGPJpegImage();
			LocalImage.Assign(Image);
			SubpacketImage = new SBPGPEntities.TElPGPUserAttrImageSubpacket();
			SubpacketImage.HeaderVersion = 1;
			SubpacketImage.SubpacketType = 1;
			SubpacketImage.ImageFormat = 1;
			SubpacketImage.ImageData = LocalImage.FJpegData;
			LocalImage.FUserAttrSubpacket = SubpacketImage;
			result = FJpegImages.Add(LocalImage);
			FPacket.Subpackets.Add(SubpacketImage);
			LocalImage = null;
			SubpacketImage = null;
			return result;
		}
		
		/// <summary>
		/// Removes one image and its subpacket together. If the image's subpacket is not found in
		/// FPacket, nothing is removed and the result is false.
		/// </summary>
		public bool RemoveImage (int Index)
		{
			bool result;
			int i;
			result = false;
			if (Index < 0 || Index >= FJpegImages.Count)
				return result;
			i = FPacket.Subpackets.IndexOf(this[Index].FUserAttrSubpacket);
			if (i >= 0)
			{
				((SBPGPEntities.TElPGPUserAttrSubpacket) FPacket.Subpackets[i]).Free();
				FPacket.Subpackets.RemoveAt(i);
				this[Index].Free();
				FJpegImages.RemoveAt(Index);
				result = true;
			}
			return result;
		}
		
		public void  ClearImages ()
		{
 			// Always removes index 0, since each successful removal shifts the remaining images
 			// down.
 			while (ImageCount() > 0)
				RemoveImage(0);
		}
		
		public int ImageCount ()
		{
			int result;
			result = FJpegImages.Count;
			return result;
		}
		
		[System.Runtime.CompilerServices.IndexerName("Images")]
		public TElPGPJpegImage this[int Index] { get { return GetImages(Index); } set { SetImages(Index, value); } }

        public TElPGPTrust Trust
		{
			get { return FTrust; }
		}
		
		protected internal SBPGPEntities.TElPGPUserAttrEntity FPacket;
	}
	
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElPGPJpegImage : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// A bound image's bytes live in its subpacket. FJpegData is used only when the image is
		/// unbound.
		/// </summary>
		internal byte[] GetJpegData()
		{
			byte[] result;
			result = null;
			if (FUserAttrSubpacket != null)
				result = FUserAttrSubpacket.ImageData;
			else
				result = FJpegData;
			return result;
		}
		/// <summary>
		/// Stores a copy of Value, either in the bound subpacket or in FJpegData.
		/// </summary>
		internal void SetJpegData(byte[] Value)
		{
			if (FUserAttrSubpacket != null)
				FUserAttrSubpacket.ImageData = SBStrUtils.__Global.Copy(Value);
			else
				FJpegData = SBStrUtils.__Global.Copy(Value);
		}
		public TElPGPJpegImage ()
		{
			FWorked = false;
			FUserAttrSubpacket = null;
			FOnWrite = null;
			FOnRead = null;
		}
		/// <summary>
		/// Binds to Source and shares its ImageData. Any ImageFormat other than 1 is rejected.
		/// </summary>
		public TElPGPJpegImage (SBPGPEntities.TElPGPUserAttrImageSubpacket Source)
		{
			if (Source.ImageFormat != 1)
				throw new SBPGPExceptions.EElPGPInvalidDataException("Invalid parameter");
			FWorked = false;
			FUserAttrSubpacket = Source;
			FJpegData = Source.ImageData;
		}
		public override void Destroy ()
		{
			SBUtils.__Global.ReleaseArray(ref FJpegData);
			base.Destroy();
		}
		public  void AssignTo (TElPGPJpegImage Dest)
		{
			Dest.Assign(this);
		}
		/// <summary>
		/// A bound source shares its subpacket with this image, so later writes through either
		/// image affect both. An unbound source has its bytes copied. The read and write handlers
		/// are copied in both cases.
		/// </summary>
		public void  Assign (TElPGPJpegImage Source)
		{
			if (Source.FUserAttrSubpacket != null)
			{
				FUserAttrSubpacket = Source.FUserAttrSubpacket;
				FJpegData = FUserAttrSubpacket.ImageData;
			}
			else
			{
				FUserAttrSubpacket = null;
				FJpegData = SBStrUtils.__Global.Copy(Source.FJpegData);
			}
			FOnRead = Source.FOnRead;
			FOnWrite = Source.FOnWrite;
		}
		public void  Save ()
		{
			// Sends the whole image in a single write call. Nothing is written when no handler is
			// set or the data is empty.
			if (FOnWrite != null && (JpegData != null ? JpegData.Length : 0) > 0)
                FOnWrite(this, null, JpegData, 0, JpegData != null ? JpegData.Length : 0);
        }

        /// <summary>
        /// Pulls the image through FOnRead in chunks of up to 65536 bytes. The read buffer grows by
        /// 65536 before each call and is trimmed to the total at the end.
        /// </summary>
        public void Load()
		{
			bool PartialRead;
			int Offset;
			int BytesReaded;
			byte[] vr;
			byte[] vr1;
			PartialRead = false;
			BytesReaded = 0;
			vr = null;
			vr1 = null;
			if (FOnRead != null)
			{
				try
				{
					Offset = 0;
					do
					{
						SBUtils.__Global.SetLength(ref vr, Offset + 65536);
						SBUtils.__Global.SetLength(ref vr1, 65536);
						FOnRead(this, null, ref vr1, 65536, ref BytesReaded, ref PartialRead);
						SBUtils.__Global.SBMove(vr1, 0, vr, Offset, BytesReaded);
						Offset = Offset + BytesReaded;
					} while (!(!PartialRead ? BytesReaded == 0 : true));
					SBUtils.__Global.SetLength(ref vr, Offset);
					// JpegData is assigned before the finally block releases the working buffers.
					JpegData = vr;
				}
				finally
				{
					SBUtils.__Global.ReleaseArray(ref vr);
					SBUtils.__Global.ReleaseArray(ref vr1);
				}
			}
		}

        public void SaveToStream(System.IO.Stream Stream)
		{
			SBPGPEntities.TElPGPStreamIO StreamIO;
			SBPGPEntities.TSBPGPWriteEvent Writer;
			StreamIO = new SBPGPEntities.TElPGPStreamIO(Stream);
			Writer = FOnWrite;
			try
			{
				// Temporarily replaces the write handler with the stream writer. Handlers added
				// through OnWrite are not called during this save, and the original handler is
				// restored even if Save throws.
				FOnWrite = StreamIO.Write;
				Save();
			}
			finally
			{
				FOnWrite = Writer;
				object StreamIOObj = StreamIO;
				SBUtils.__Global.FreeAndNil(ref StreamIOObj);
				StreamIO = (SBPGPEntities.TElPGPStreamIO) StreamIOObj;
			}
		}
		public void LoadFromStream(System.IO.Stream Stream)
		{
			SBPGPEntities.TElPGPStreamIO StreamIO;
			SBPGPEntities.TSBPGPReadEvent Reader;
			StreamIO = new SBPGPEntities.TElPGPStreamIO(Stream);
			Reader = FOnRead;
			try
			{
				// Same swap as SaveToStream, applied to the read handler for the duration of Load.
				FOnRead = StreamIO.Read;
				Load();
			}
			finally
			{
				FOnRead = Reader;
				object StreamIOObj = StreamIO;
				SBUtils.__Global.FreeAndNil(ref StreamIOObj);
				StreamIO = (SBPGPEntities.TElPGPStreamIO) StreamIOObj;
			}
		}
		public void  SaveToFile (string FileName)
		{
			FileStream FileStream;
			// An empty image creates no file. Otherwise FileMode.Create truncates any existing
			// file.
			if ((JpegData != null ? JpegData.Length : 0) == 0)
				return;
			FileStream = new FileStream(FileName, FileMode.Create);
			try
			{
				SaveToStream(FileStream);
			}
			finally
			{
				object FileStreamObj = FileStream;
				SBUtils.__Global.FreeAndNil(ref FileStreamObj);
				FileStream = (FileStream) FileStreamObj;
			}
		}
		public void  LoadFromFile (string FileName)
		{
			FileStream FileStream;
			// Opens the file read-only and lets other readers share it while loading.
			FileStream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				LoadFromStream(FileStream);
			}
			finally
			{
				object FileStreamObj = FileStream;
				SBUtils.__Global.FreeAndNil(ref FileStreamObj);
				FileStream = (FileStream) FileStreamObj;
			}
		}

        public event SBPGPEntities.TSBPGPReadEvent OnRead
        {
            // Handlers are combined into one multicast delegate, which Load calls through FOnRead.
            add { FOnRead = (SBPGPEntities.TSBPGPReadEvent)Delegate.Combine(FOnRead, value); }
            remove { FOnRead = (SBPGPEntities.TSBPGPReadEvent)Delegate.Remove(FOnRead, value); }
        }

        public event SBPGPEntities.TSBPGPWriteEvent OnWrite
        {
            add { FOnWrite = (SBPGPEntities.TSBPGPWriteEvent)Delegate.Combine(FOnWrite, value); }
            remove { FOnWrite = (SBPGPEntities.TSBPGPWriteEvent)Delegate.Remove(FOnWrite, value); }
        }

        public byte[] JpegData { get { return GetJpegData(); } set { SetJpegData(value); } }

		/// <summary>
		/// When non-null, this subpacket holds the image bytes, and FJpegData is only a reference
		/// taken when the image was bound.
		/// </summary>
		internal SBPGPEntities.TElPGPUserAttrImageSubpacket FUserAttrSubpacket;
		internal byte[] FJpegData;
        internal SBPGPEntities.TSBPGPWriteEvent FOnWrite;
        internal SBPGPEntities.TSBPGPReadEvent FOnRead;
    }
	internal static class TSBPGPPublicKeyAlgorithm {
		public static int Value;
	}
	internal static class TSBPGPUserCertificationType {
		public static int Value;
	}
	internal static class TSBPGPKeyTrust {
		public static int Value;
	}}
