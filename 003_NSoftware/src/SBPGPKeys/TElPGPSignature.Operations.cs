namespace SBPGPKeys
{
	using System;

	using SBUtils;
	using SBConstants;
	using SBStrUtils;
	using SBX509;
	using SBPGPConstants;
	using SBPGPExtCtrls;
	using SBPGPEntities;
	using SBPGPUtils;
	using SBPGPErr;
	using SBPGPObjects;
	using SBPGPExceptions;
	using SBCommunicator;

	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElPGPSignature : SBBaseClasses.TSBDisposableBase
	{
		public override void Destroy()
		{
			object tmpRef_FSignature = FSignature;
			// FreeAndNil takes an object by reference, so each field goes through a local and is
			// then written back as null.
			SBUtils.__Global.FreeAndNil(ref tmpRef_FSignature);
			FSignature = (SBPGPEntities.TElPGPSignatureEntity)tmpRef_FSignature;
			object tmpRef_FTrust = FTrust;
			SBUtils.__Global.FreeAndNil(ref tmpRef_FTrust);
			FTrust = (TElPGPTrust)tmpRef_FTrust;
			base.Destroy();
		}

		/**
		* This method assigns type specific properties and fields.
		*/
		public void Assign(TElPGPSignature Source)
		{
			if ((object)Source is TElPGPSignature) 
			{
				FSignature.Assign((object)Source.FSignature);
				FTrust.Assign(Source.FTrust);
				// Read-only and validation state are copied along with the data, so the target
				// behaves like the source.
				FReadOnly = Source.FReadOnly;
				FValidated = Source.FValidated;
				FStrictlyValid = Source.FStrictlyValid;
			}
			else
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
		}

		/**
		* This method assigns own properties to the destination object.
		*/
		public void AssignTo(TElPGPSignature Dest)
		{
			if ((object)Dest is TElPGPSignature) 
			{
				Dest.Assign(this);
			}
			else
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
		}

		/**
		* Loads a PGP packet from the source stream.
		*/
		public void LoadFromStream(System.IO.Stream Stream)
		{
			// Subpackets are cleared first so loading cannot mix old and new subpackets. The
			// signature stays read-only afterwards.
			FReadOnly = false;
			FSignature.Subpackets.Clear();
			FSignature.LoadFromStream(Stream);
			FReadOnly = true;
		}

		/**
		* Saves a PGP packet to the destination stream.
		*/
		public void SaveToStream(System.IO.Stream Stream)
		{
			// An editable signature is not written, and this happens silently.
			if (FReadOnly)
				FSignature.SaveToStream(Stream);
		}

		/**
		* Saves a PGP signature in one-pass format.
		*/
		public void SaveOnePass(bool Nested = false)
		{
			TElPGPSignature _this = this;
			if (FOnWrite != null && FReadOnly)
			{
				TElPGPOnePassSignatureEntity oneNode = new TElPGPOnePassSignatureEntity();
				try
				{
					oneNode.Version = 3;
					oneNode.SignatureClass = FSignature.SignatureClass;
					oneNode.HashAlgorithm = FSignature.HashAlgorithm;
					oneNode.PublicKeyAlgorithm = FSignature.PublicKeyAlgorithm;
					oneNode.KeyID = _this.SignerKeyID();
					// The one-pass flag is inverted: Nested=true writes 0 and false writes 1.
					if (Nested)
						oneNode.Nested = 0;
					else
						oneNode.Nested = 1;
					oneNode.FOnWrite = FOnWrite;
					oneNode.Save(null, null);
				}
				finally
				{
					object tmpRef = oneNode;
					SBUtils.__Global.FreeAndNil(ref tmpRef);
					oneNode = (TElPGPOnePassSignatureEntity)tmpRef;
				}
			}
		}

		/**
		* Saves a PGP signature in one-pass format into a stream.
		*/
		public void SaveOnePassToStream(System.IO.Stream Stream, bool Nested = false)
		{
			TElPGPSignature _this = this;
			TSBPGPWriteEvent oldEvent;
			TElPGPStreamIO memNode;
			// The caller's write handler is put back in finally, even when saving throws.
			oldEvent = FOnWrite;
			memNode = null;
			try
			{
				memNode = new TElPGPStreamIO(Stream);
				FOnWrite = memNode.Write;
				_this.SaveOnePass(Nested);
			}
			finally
			{
				FOnWrite = oldEvent;
				object tmpRef = memNode;
				SBUtils.__Global.FreeAndNil(ref tmpRef);
				memNode = (TElPGPStreamIO)tmpRef;
			}
		}

		/**
		* This method indicates whether this is a key revocation signature.
		*/
		public bool IsKeyRevocation()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x20;
			return Result;
		}

		/**
		* This method indicates whether this is a subkey revocation signature.
		*/
		public bool IsSubkeyRevocation()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x28;
			return Result;
		}

		/**
		* This method indicates whether this is a user revocation signature.
		*/
		public bool IsUserRevocation()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x30;
			return Result;
		}

		/**
		* This method indicates whether this is a document signature.
		*/
		public bool IsDocumentSignature()
		{
			bool Result;
			switch (FSignature.SignatureClass)
			{
				case 0x0:
				case 0x1:
				{
					Result = true;
					break;
				}
				default:
				{
					Result = false;
					break;
				}
			}
			return Result;
		}

		/**
		* This method indicates whether this is a standalone signature.
		*/
		public bool IsStandalone()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x2;
			return Result;
		}

		/**
		* This method indicates whether this is a user certification.
		*/
		public bool IsUserCertification()
		{
			bool Result;
			switch (FSignature.SignatureClass)
			{
				case 0x10:
				case 0x11:
				case 0x12:
				case 0x13:
				{
					Result = true;
					break;
				}
				default:
				{
					Result = false;
					break;
				}
			}
			return Result;
		}

		/**
		* This method indicates whether this is a subkey binding signature.
		*/
		public bool IsSubkeyBinding()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x18;
			return Result;
		}

		/**
		* This method determines whether this is a direct key signature.
		*/
		public bool IsDirectKeySignature()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x1f;
			return Result;
		}

		/**
		* This method indicates whether this is a timestamp signature.
		*/
		public bool IsTimestampSignature()
		{
			bool Result;
			Result = FSignature.SignatureClass == 0x40;
			return Result;
		}

		/**
		* This property determines whether the signature is stored in X.509 format.
		*/
		public bool IsX509Certificate
		{
			get { var _this = this; return _this.GetIsX509Certificate(); }
		}

		/**
		* This method returns the key ID of this signature.
		* @return the key ID of this signature. The length of the ID is always
		*  SB_PGP_KEYID_LENGTH bytes
		*/
		public byte[] SignerKeyID()
		{
			TElPGPSignature _this = this;
			TElPGPIssuerKeyIDSignatureSubpacket SP;
			byte[] Result = new byte[8];
			// An editable signature always reports an all-zero 8-byte key ID, as does a version 4
			// signature without an issuer subpacket.
			if (!FReadOnly)
			{
				SBUtils.__Global.ZeroMemory(Result);
			}
			else if ((FSignature.Version == (byte)3) || (FSignature.Version == (byte)2))
			{
				Result = FSignature.KeyID;
			}
			else if (FSignature.Version == (byte)4)
			{
				SP = _this.GetExtensionByType(TSBPGPSignatureExtension.seIssuerKeyID) as TElPGPIssuerKeyIDSignatureSubpacket;
				if (SP != null)
				{
					Result = SP.KeyID;
				}
				else
				{
					SBUtils.__Global.ZeroMemory(Result);
				}
			}
			else
				throw new EElPGPInvalidSignatureException("Unknown PGP signature version");
			return Result;
		}

		/**
		* The method adds a new extension to this signature.
		*
		* @param ExtType type of extension to add. One of {@link SBPGPUtils.TSBPGPSignatureExtension TSBPGPSignatureExtension} enumerated values
		* @param Hashed Hashed subpacket flag
		* @param Critical Critical subpacket flag
		*
		* @return index of the added subpacket, or -1 if the extension type is not supported
		*/
		public Int32 AddExtension(TSBPGPSignatureExtension ExtType, Boolean Hashed = true, Boolean Critical = false)
		{
			TElPGPSignatureSubpacket SP;
			Int32 Result = 0;
			// Hashed subpackets cannot be added once the signature is read-only, but unhashed ones
			// can.
			if (FReadOnly && Hashed)
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			// An unsupported type returns -1 and adds nothing.
			Result = -1;
			SP = null;
			switch (ExtType)
			{
				case TSBPGPSignatureExtension.seCreationTime:
				{
					SP = new TElPGPCreationTimeSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seExpirationTime:
				{
					SP = new TElPGPExpirationTimeSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seExportable:
				{
					SP = new TElPGPExportableCertificationSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seTrust:
				{
					SP = new TElPGPTrustSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seRegExp:
				{
					SP = new TElPGPRegularExpressionSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seRevocable:
				{
					SP = new TElPGPRevocableSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seKeyExpirationTime:
				{
					SP = new TElPGPKeyExpirationTimeSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePreferredSymAlg:
				{
					SP = new TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seRevocationKey:
				{
					SP = new TElPGPRevocationKeySignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seIssuerKeyID:
				{
					SP = new TElPGPIssuerKeyIDSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seNotationData:
				{
					SP = new TElPGPNotationDataSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePreferredHashAlg:
				{
					SP = new TElPGPPreferredHashAlgorithmsSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePreferredComprAlg:
				{
					SP = new TElPGPPreferredCompressionAlgorithmsSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seKeyServerPreferences:
				{
					SP = new TElPGPKeyServerPreferencesSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePreferredKeyServer:
				{
					SP = new TElPGPPreferredKeyServerSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePrimaryUserID:
				{
					SP = new TElPGPPrimaryUserIDSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.sePolicyURL:
				{
					SP = new TElPGPPolicyURLSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seKeyFlags:
				{
					SP = new TElPGPKeyFlagsSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seSignerUserID:
				{
					SP = new TElPGPSignersUserIDSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seReasonForRevocation:
				{
					SP = new TElPGPReasonForRevocationSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seFeatures:
				{
					SP = new TElPGPFeaturesSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seTarget:
				{
					SP = new TElPGPTargetSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seEmbeddedSig:
				{
					SP = new TElPGPEmbeddedSignatureSignatureSubpacket();
					break;
				}
				case TSBPGPSignatureExtension.seX509Certificate:
				{
					SP = new TElPGPX509SignatureSubpacket();
					break;
				}
				default:
				{
					break;
				}
			}
			if (SP != null)
			{
				SP.Hashed = Hashed;
				SP.Critical = Critical;
				Result = FSignature.Subpackets.Add(SP);
				SP = null;
			}
			return Result;
		}

		/**
		* The method removes a specified type of extension from this signature.
		*
		* @param ExtType type of extension to remove. One of {@link SBPGPUtils.TSBPGPSignatureExtension TSBPGPSignatureExtension} enumerated values
		* @param Index index of the subpacket to remove. <STRONG>Default value is 0</STRONG>
		*
		* @return True if there is successfully extension removed
		*/
		public Boolean RemoveExtension(TSBPGPSignatureExtension ExtType, Int32 Index = 0)
		{
			TElPGPSignature _this = this;
			byte ST;
			TElPGPSignatureSubpacket SP = _this.GetExtensionByType(ExtType, Index);
			// On a read-only signature, only unhashed subpackets may be removed.
			if ((SP != null && FReadOnly) && SP.Hashed)
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			ST = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			// Extension types that map to no subpacket type give 0 and are reported as not
			// removed.
			if (ST > 0)
			{
				return FSignature.Subpackets.RemoveSubpacket(ST, Index);
			}
			return false;
		}

		/**
		* The method removes a specified subpacket from this signature.
		*
		* @param Index index of the subpacket to remove
		*
		* @return True if there is successfully extension removed
		*/
		public Boolean RemoveExtension(Int32 Index)
		{
			TElPGPSignature _this = this;
			TElPGPSignatureSubpacket SP = _this[Index];
			if ((SP != null && FReadOnly) && SP.Hashed)
				throw new EElPGPInvalidSignatureException("Signature is in read-only state");
			return FSignature.Subpackets.RemoveSubpacketByIndex(Index);
		}

		/**
		* The method retrieves a specific subpacket in this signature.
		*
		* @param ExtType type of extension to retreive. One of {@link SBPGPUtils.TSBPGPSignatureExtension TSBPGPSignatureExtension} enumerated values
		* @param Index index of the subpacket to retreive of given type. If parameters specified incorrectly then Null is returned. <STRONG>Default value is 0</STRONG>
		* @return the subpacket, or null if there is none
		*/
		public TElPGPSignatureSubpacket GetExtensionByType(TSBPGPSignatureExtension ExtType, Int32 Index = 0)
		{
			byte ST = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
			return FSignature.Subpackets.GetSubpacket(ST, Index);
		}

		/**
		* The method retrieves the count of extensions in this signature
		*
		* @param ExtType type of extension to check. One of {@link SBPGPUtils.TSBPGPSignatureExtension TSBPGPSignatureExtension} enumerated values
		* @return If extension type is seUndefined then all extensions count is returned. Otherwise will return count of extensions with given type in this signature
		*/
		public Int32 GetExtensionCount(TSBPGPSignatureExtension ExtType = TSBPGPSignatureExtension.seUndefined)
		{
			Int32 Result = 0;
			if (ExtType == TSBPGPSignatureExtension.seUndefined)
				Result = FSignature.Subpackets.Count;
			else
			{
				byte ST = SBPGPUtils.__Global.GetSigSubpktTypeByExtension(ExtType);
				Result = 0;
				int Last = FSignature.Subpackets.Count - 1;
				for (int I = 0; I <= Last; I++)
				{
					// Null entries in the list are skipped and not counted.
					if ((FSignature.Subpackets[I] != null) && ((FSignature.Subpackets[I] as TElPGPSignatureSubpacket).SubpacketType == ST))
						Result++;
				}
			}
			return Result;
		}

		/**
		* This method removes all the extensions in this signature.
		*/
		public void ClearExtensions()
		{
			FSignature.Subpackets.Clear();
		}

		/**
		* This method returns the valid subpacket with given index.
		*
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seCreationTime see different types of signature subpackets}
		*
		* @param Index the index of the subpacket to return
		* @return the subpacket. null is returned if the index is invalid
		*/
		[System.Runtime.CompilerServices.IndexerName("Extensions")]
		public TElPGPSignatureSubpacket this[int Index]
		{
			get
			{
				var _this = this;
				return _this.GetExtensions(Index);
			}
		}

		/**
		* This method returns the regular expression defined
		* by V-th regular expression subpacket in this signature.
		*
		* @param Index index of the regular expression subpacket
		* @return the regular expression
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		[System.Runtime.CompilerServices.SpecialName]
		public string get_RegularExpression(int Index)
		{
			var _this = this;
			return _this.GetRegularExpression(Index);
		}

		/**
		* This method is used to set the regular expression defined
		* by one of regular expression subpackets in this signature.
		*
		* @param Index index of the regular expression subpacket
		* @param Value the regular expression
		* {@link SBPGPUtils.TSBPGPSignatureExtension.seRegExp see regular expression signature subpacket}
		*/
		[System.Runtime.CompilerServices.SpecialName]
		public void set_RegularExpression(int Index, string value)
		{
			var _this = this;
			_this.SetRegularExpression(Index, value);
		}

		/**
		* This property returns the version for this signature.
		*
		* @return the verion of this signature
		*/
		public byte Version
		{
			get { var _this = this; return _this.GetVersion(); }
			set { var _this = this; _this.SetVersion(value); }
		}

		/**
		* This property retrieves the hash algorithm used to compute this signature.
		*/
		public int HashAlgorithm
		{
			get { var _this = this; return _this.GetHashAlgorithm(); }
			set { var _this = this; _this.SetHashAlgorithm(value); }
		}
	} /* TElPGPSignature */
}
