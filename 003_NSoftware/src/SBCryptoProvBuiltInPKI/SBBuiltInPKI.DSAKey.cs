using System;

namespace SBCryptoProvBuiltInPKI
{
    class TElBuiltInDSACryptoKey :
#if SB_NULLABLE
    global::
    #endif
    SBCryptoProvBuiltIn.TElBuiltInCryptoKey
    {
		protected internal override int GetBits()
		{
			return SBUtils.__Global.BufferBitCount(FP, 0, (FP == null) ? 0 : FP.Length);
		}

        internal Boolean FPublicKey;
        internal Boolean FSecretKey;
        internal Byte[] FKeyBlob;
        internal Byte[] FP;
        internal Byte[] FQ;
        internal Byte[] FG;
        internal Byte[] FY;
        internal Byte[] FX;
        internal Boolean FStrictKeyValidation;
        internal Int32 FHashAlgorithm;
        internal SBPKIAsync.TElPublicKeyComputationToken FToken;
        internal Boolean FReleaseToken;
        
        internal Boolean FKeyValidityIsCached;
        internal Boolean FCachedKeyValidity;

        internal void TrimParams()
        {
            FP = __Global.TrimParam(FP);
            FQ = __Global.TrimParam(FQ);
            FG = __Global.TrimParam(FG);
            FY = __Global.TrimParam(FY);
            if(FX != null && FX.Length > 0)
                FX = __Global.TrimParam(FX);
        }

        internal void Generate(Int32 PBits, Int32 QBits)
        {
            Boolean UseExternal;
            Int32 PLen, QLen, GLen, YLen, XLen, BLen;
            if(FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 &&
                PBits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            FPublicKey = false;
            FSecretKey = false;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            if (FCryptoProvider is SBCryptoProvBuiltIn.TElBuiltInCryptoProvider)
                UseExternal = ((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration &&
                (SBDSA.__Global.ExternalGenerationSupported() ||
                !((FCryptoProvider as SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
            else
                UseExternal = false;

            PLen = 0;
            QLen = 0;
            GLen = 0;
            YLen = 0;
            XLen = 0;
            BLen = 0;

            if (UseExternal)
                SBDSA.__Global.ExternalGenerateEx(PBits, QBits,
                    ref FP, ref PLen,
                    ref FQ, ref QLen,
                    ref FG, ref GLen,
                    ref FY, ref YLen,
                    ref FX, ref XLen);
            else
                SBDSA.__Global.GenerateEx(PBits, QBits,
                    ref FP, ref PLen,
                    ref FQ, ref QLen,
                    ref FG, ref GLen,
                    ref FY, ref YLen,
                    ref FX, ref XLen);

            SBUtils.__Global.SetLength(ref FP, PLen);
            SBUtils.__Global.SetLength(ref FQ, QLen);
            SBUtils.__Global.SetLength(ref FG, GLen);
            SBUtils.__Global.SetLength(ref FY, YLen);
            SBUtils.__Global.SetLength(ref FX, XLen);

            if(UseExternal ?
                !SBDSA.__Global.ExternalGenerateEx(PBits, QBits, ref FP, ref PLen, ref FQ, ref QLen, ref FG, ref GLen, ref FY, ref YLen, ref FX, ref XLen) :
                !SBDSA.__Global.GenerateEx(PBits, QBits, ref FP, ref PLen, ref FQ, ref QLen, ref FG, ref GLen, ref FY, ref YLen, ref FX, ref XLen))
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88095, "Key generation failed");
            
            SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, FX, ref FKeyBlob, ref BLen);
            SBUtils.__Global.SetLength(ref FKeyBlob, BLen);

            SBDSA.__Global.EncodePrivateKey(FP, FQ, FG, FY, FX, ref FKeyBlob, ref BLen);

            SBUtils.__Global.SetLength(ref FP, PLen);
            SBUtils.__Global.SetLength(ref FQ, QLen);
            SBUtils.__Global.SetLength(ref FG, GLen);
            SBUtils.__Global.SetLength(ref FY, YLen);
            SBUtils.__Global.SetLength(ref FX, XLen);
            SBUtils.__Global.SetLength(ref FKeyBlob, BLen);
            FSecretKey = true;
            FPublicKey = true;
        }

        public override void Generate(Int32 Bits, SBCryptoProv.TElCPParameters 
#if SB_NULLABLE
        ?
#endif
        Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, Object ProgressData = null)
        {
            Int32 I, QBits = 0;
            if(FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 &&
                Bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            if(Params != null)
            {
                for (I = 0; I <= Params.Count - 1; I++)
                {
                    if (SBUtils.__Global.CompareContent(Params.get_OIDs(I), (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
                    {
                        QBits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(((Byte[])Params[I]), 0);
                        break;
                    }
                }
            }
            if(QBits == 0)
            {
                QBits = 0;
                if (FHashAlgorithm == 0x7101)
                    QBits = 160;
                else if ((Int32)FHashAlgorithm == 0x7107)
                    QBits = 224;
                else if ((Int32)FHashAlgorithm == 0x7104)
                    QBits = 256;
                else if ((Int32)FHashAlgorithm == 0x7105)
                    QBits = 384;
                else if ((Int32)FHashAlgorithm == 0x7106)
                    QBits = 512;
            }
            if(QBits == 0)
            {
                if (Bits <= 1024)
                    QBits = 160;
                else if (Bits <= 2048)
                    QBits = 256;
                else if (Bits <= 3072)
                    QBits = 256;
                else if (Bits <= 8192)
                    QBits = 384;
                else
                    QBits = 512;
            }
            Generate(Bits, QBits);
        }

        protected internal override Boolean GetIsPublic()
        {
            return FPublicKey;
        }
        
        protected internal override Boolean GetIsSecret()
        {
            return FSecretKey;
        }
        
        protected internal override Boolean GetIsExportable()
        {
            return true;
        }
        
        protected internal override Boolean GetIsPersistent()
        {
            return false;
        }
        
        protected internal override Boolean GetIsValid()
        {
            if (FKeyValidityIsCached)
                return FCachedKeyValidity;

            bool result;
            if(FSecretKey)
                result = SBDSA.__Global.IsValidKey(FP, FQ, FG, FY, FX, true, FStrictKeyValidation);
            else
                result = SBDSA.__Global.IsValidKey(FP, FQ, FG, FY, FX, false, FStrictKeyValidation);

            FCachedKeyValidity = result;
            FKeyValidityIsCached = true;

            return result;
        }
        
        protected internal override Int32 GetAlgorithm()
        {
            return 0x7402;
        }

        protected internal override SBCryptoProv.TElCustomCryptoKeyContainer GetKeyContainer()
        {
            return null;
        }

        public override void Destroy()
        {
            if (FToken != null) {
                object o = (object)FToken;
                SBUtils.__Global.FreeAndNil(ref o);
                FToken = (SBPKIAsync.TElPublicKeyComputationToken)o;
            }

            SBUtils.__Global.ReleaseArray(ref FKeyBlob);
            SBUtils.__Global.ReleaseArray(ref FP);
            SBUtils.__Global.ReleaseArray(ref FQ);
            SBUtils.__Global.ReleaseArray(ref FG);
            SBUtils.__Global.ReleaseArray(ref FY);
            SBUtils.__Global.ReleaseArray(ref FX);

            base.Destroy();
        }

        public override void Reset()
        {
            base.Reset();

            FPublicKey = false;
            FSecretKey = false;
            SBUtils.__Global.SetLength(ref FKeyBlob, 0);
            SBUtils.__Global.SetLength(ref FP, 0);
            SBUtils.__Global.SetLength(ref FQ, 0);
            SBUtils.__Global.SetLength(ref FG, 0);
            SBUtils.__Global.SetLength(ref FY, 0);
            SBUtils.__Global.SetLength(ref FX, 0);
            FStrictKeyValidation = false;
            FHashAlgorithm = 0;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            if (FToken != null) {
                object o = (object)FToken;
                SBUtils.__Global.FreeAndNil(ref o);
                FToken = (SBPKIAsync.TElPublicKeyComputationToken)o;
            }
        }

        public override void ImportPublic(Byte[]  Buffer,  Int32   StartIndex,  Int32   Size, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            Boolean Correct;
            SBASN1Tree.TElASN1ConstrainedTag Seq, Seq2;
            Int32 YSize;
            Byte[] P, Q, G, Y;
            Correct = false;
            YSize = 0;
            P = null;
            Q = null;
            G = null;
            Y = null;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
            {
                var tempVar = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                Seq = (SBASN1Tree.TElASN1ConstrainedTag)tempVar;
                try
                {
                    if (!Seq.LoadFromBuffer(Buffer, StartIndex, Size))
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
                    if (Seq.Count == 1 && Seq.GetField(0).CheckType(0x30, true) &&
                            ((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0)).Count == 2
                            && ((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0)).GetField(0).CheckType(0x30, true) &&
                            ((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0)).GetField(1).CheckType(0x3, false))
                    {
                        Seq2 = (SBASN1Tree.TElASN1ConstrainedTag)((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0)).GetField(0);
                        if (Seq2.Count == 2 && Seq2.GetField(0).CheckType(0x6, false) &&
                            Seq2.GetField(1).CheckType(0x30, true) &&
                            SBUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(0)).Content, (Byte[])SBConstants.__Global.SB_OID_DSA))
                        {
                            Seq2 = (SBASN1Tree.TElASN1ConstrainedTag)Seq2.GetField(1);
                            if (Seq2.Count == 3 && Seq2.GetField(0).CheckType(0x2, false) &&
                                    Seq2.GetField(1).CheckType(0x2, false) &&
                                    Seq2.GetField(2).CheckType(0x2, false))
                            {
                                P = ((SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(0)).Content;
                                Q = ((SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(1)).Content;
                                G = ((SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(2)).Content;
                                Y = ((SBASN1Tree.TElASN1SimpleTag)((SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(0)).GetField(1)).Content;
                                if (Y != null && Y.Length > 0)
                                {
                                    Y = SBUtils.__Global.CloneArray(Y,  1, Y.Length - 1);
                                    Y = SBASN1Tree.__Global.ASN1ReadSimpleValue(Y,  ref YSize);
                                    
                                    Correct = true;
                                }
                            }
                        }
                    }

                    if(Correct)
                    {
                        FP = P;
                        FQ = Q;
                        FG = G;
                        FY = Y;
                        FPublicKey = true;
                    } else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
                }
                finally
                {
                    object o = (object)Seq;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Seq = (SBASN1Tree.TElASN1ConstrainedTag)o;
                }
            }
            else
            {
                var tempVar2 = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                Seq = (SBASN1Tree.TElASN1ConstrainedTag)tempVar2;
                try
                {
                    Correct = false;
                    if (Seq.LoadFromBuffer(Buffer, StartIndex, Size))
                    {
                        if (Seq.Count == 1 && Seq.GetField(0).CheckType(0x2, false))
                        {
                            FY = ((SBASN1Tree.TElASN1SimpleTag)Seq.GetField(0)).Content;
                            FPublicKey = true;
                            Correct = true;
                        }
                    }

                    if(!Correct)
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Invalid public key");
                }
                finally
                {
                    object o = (object)Seq;
                    SBUtils.__Global.FreeAndNil(ref o);
                    Seq = (SBASN1Tree.TElASN1ConstrainedTag)o;
                }
            }
        }

        public override void ImportSecret(Byte[]  Buffer,  Int32   StartIndex,  Int32   Size, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            Int32 PLen, QLen, GLen, YLen, XLen;
            Byte[] Key = null;
            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;

            try
            {
                PLen = 0;
                QLen = 0;
                GLen = 0;
                YLen = 0;
                XLen = 0;
                Key = SBUtils.__Global.CloneArray(Buffer,  StartIndex,  Size);
                SBDSA.__Global.DecodePrivateKey(Key, FP,  ref PLen,  ref FQ,  ref QLen,  ref FG,  ref GLen,  ref FY,  ref YLen,  ref FX,  ref XLen);
                if (PLen <= 0 || QLen <= 0 || GLen <= 0 || YLen <= 0 || XLen <= 0)
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
                SBUtils.__Global.SetLength(ref FP, PLen);
                SBUtils.__Global.SetLength(ref FQ, QLen);
                SBUtils.__Global.SetLength(ref FG, GLen);
                SBUtils.__Global.SetLength(ref FY, YLen);
                SBUtils.__Global.SetLength(ref FX, XLen);
                if(SBDSA.__Global.DecodePrivateKey(Key, FP,  ref PLen,  ref FQ,  ref QLen,  ref FG,  ref GLen,  ref FY,  ref YLen,  ref FX,  ref XLen))
                {
                    FPublicKey = true;
                    FSecretKey = true;
                    SBUtils.__Global.SetLength(ref FKeyBlob, Size);
                    SBUtils.__Global.SBMove(Key, 0, FKeyBlob, 0, FKeyBlob.Length);
                    TrimParams();
                } else
					throw new SBCryptoProv.EElCryptoKeyError(88070, "Invalid secret key");
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Key);
            }
        }

        public override void ExportPublic(ref Byte[]  Buffer,  Int32   StartIndex,  ref Int32   Size, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            SBASN1Tree.TElASN1SimpleTag asn1Simple;
            SBASN1Tree.TElASN1ConstrainedTag asn1, Seq, Seq2;
            Int32 FullSize;
            Byte[] Temp = null;
            if (SBCryptoProvUtils.__Global.GetBoolParameter(Params, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_STD_FORMAT, false))
            {
                FullSize = FP.Length + FQ.Length + FG.Length + FY.Length + 80;
                if (FullSize <= Size)
                {
                    var tempVar = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                    asn1 = (SBASN1Tree.TElASN1ConstrainedTag)tempVar;
                    try
                    {
                        asn1.TagId = 0x30;
                        Seq = (SBASN1Tree.TElASN1ConstrainedTag)asn1.GetField(asn1.AddField(true));
                        Seq.TagId = 0x30;
                        asn1Simple = (SBASN1Tree.TElASN1SimpleTag)Seq.GetField(Seq.AddField(false));
                        asn1Simple.TagId = 0x6;
                        asn1Simple.Content = (Byte[])SBConstants.__Global.SB_OID_DSA;
                        Seq2 = (SBASN1Tree.TElASN1ConstrainedTag)Seq.GetField(Seq.AddField(true));
                        Seq2.TagId = 0x30;
                        asn1Simple = (SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(Seq2.AddField(false));
                        asn1Simple.TagId = 0x2;
                        asn1Simple.Content = SBUtils.__Global.CloneArray(FP);
                        asn1Simple = (SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(Seq2.AddField(false));
                        asn1Simple.TagId = 0x2;
                        asn1Simple.Content = SBUtils.__Global.CloneArray(FQ);
                        asn1Simple = (SBASN1Tree.TElASN1SimpleTag)Seq2.GetField(Seq2.AddField(false));
                        asn1Simple.TagId = 0x2;
                        asn1Simple.Content = SBUtils.__Global.CloneArray(FG);
                        asn1Simple = (SBASN1Tree.TElASN1SimpleTag)asn1.GetField(asn1.AddField(false));
                        asn1Simple.TagId = 0x3;
                        asn1Simple.Content = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromByte((Byte)(0)), SBUtils.__Global.CloneArray(SBASN1Tree.__Global.FormatAttributeValue(0x2, FY)));
                        asn1.SaveToBuffer(ref Buffer,  ref Size);
                    }
                    finally
                    {
                        object o = (object)asn1;
                        SBUtils.__Global.FreeAndNil(ref o);
                        asn1 = (SBASN1Tree.TElASN1ConstrainedTag)o;
                    }
                }
                else
                {
                    if (Size == 0)
                        Size = FullSize;
                    else
						throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
            }
            else
            {
                var tempVar2 = SBASN1Tree.TElASN1SimpleTag.CreateInstance();
                asn1Simple = (SBASN1Tree.TElASN1SimpleTag)tempVar2;
                try
                {
                    asn1Simple.TagId = 0x2;
                    asn1Simple.Content = FY;
                    FullSize = 0;
                    asn1Simple.SaveToBuffer(ref Temp,  ref FullSize);
                    if (FullSize <= Size)
                    {
                        SBUtils.__Global.SetLength(ref Temp, FullSize);
                        asn1Simple.SaveToBuffer(ref Temp,  ref Size);
                        SBUtils.__Global.SBMove(Temp, 0, Buffer, StartIndex, Size);
                    }
                    else
                    {
                        if (Size == 0)
                            Size = FullSize;
                        else
							throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                    }
                }
                finally
                {
                    object o = (object)asn1Simple;
                    SBUtils.__Global.FreeAndNil(ref o);
                    asn1Simple = (SBASN1Tree.TElASN1SimpleTag)o;
                    SBUtils.__Global.ReleaseArray(ref Temp);
                }
            }
        }

        public override void ExportSecret(ref Byte[]  Buffer,  Int32   StartIndex,  ref Int32   Size, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            if (Size == 0)
                Size = FKeyBlob.Length;
            else
            {
                if (Size < FKeyBlob.Length)
					throw new SBCryptoProv.EElCryptoKeyError(88080, "Buffer too small");
                Size = FKeyBlob.Length;
                SBUtils.__Global.SBMove(FKeyBlob, 0, Buffer, StartIndex, Size);
            }
        }

        public override SBCryptoProv.TElCustomCryptoKey Clone(SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            TElBuiltInDSACryptoKey Result;
            Result = new TElBuiltInDSACryptoKey(FCryptoProvider);
            Result.FKeyBlob = SBUtils.__Global.CloneArray(FKeyBlob);
            Result.FP = SBUtils.__Global.CloneArray(FP);
            Result.FQ = SBUtils.__Global.CloneArray(FQ);
            Result.FG = SBUtils.__Global.CloneArray(FG);
            Result.FY = SBUtils.__Global.CloneArray(FY);
            Result.FX = SBUtils.__Global.CloneArray(FX);
            Result.FPublicKey = FPublicKey;
            Result.FSecretKey = FSecretKey;
            Result.FHashAlgorithm = FHashAlgorithm;
            Result.FStrictKeyValidation = FStrictKeyValidation;
            Result.FKeyValidityIsCached = FKeyValidityIsCached;
            Result.FCachedKeyValidity = FCachedKeyValidity;
            return Result;
        }

        public override SBCryptoProv.TElCustomCryptoKey ClonePublic(SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            TElBuiltInDSACryptoKey Result;
            Result = (TElBuiltInDSACryptoKey)Clone(Params);
            Result.ClearSecret();
            return Result;
        }

        public override void ClearPublic()
        {
            Reset();
        }

        public override void ClearSecret()
        {
            FX = SBUtils.__Global.EmptyArray();
            FSecretKey = false;

            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;
        }

        public override void SetKeyProp(Byte[]  PropID, Byte[]  Value)
        {
            FKeyValidityIsCached = false;
            FCachedKeyValidity = false;
            if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_STRICT_VALIDATION))
                FStrictKeyValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_HASH_ALGORITHM))
                FHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_P))
                FP = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Q))
                FQ = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_G))
                FG = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_X))
                FX = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_Y))
                FY = SBUtils.__Global.CloneArray(Value);
            else if (SBUtils.__Global.CompareContent(PropID, (Byte[])SBCryptoProv.__Global.SB_KEYPROP_DSA_QBITS))
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88091, "Cannot modify read-only property");
            else
                base.SetKeyProp(PropID, Value);
            FPublicKey = FP != null && FP.Length > 0 && FQ != null && FQ.Length > 0 && FG != null && FG.Length > 0 && FY != null && FY.Length > 0;
            FSecretKey = FP != null && FP.Length > 0 && FQ != null && FQ.Length > 0 && FG != null && FG.Length > 0 && FX != null && FX.Length > 0;
        }

        public override void PrepareForSigning(Boolean MultiUse = false)
        {
            SBMath.TLInt LP, LQ, LG;
            if (FToken != null)
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88096, "Key is already prepared");
            if(FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 &&
                Bits > FCryptoProvider.Options.MaxPublicKeySize)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88071, "Public key is too long");
            SBMath.__Global.LCreate(out LP);
            SBMath.__Global.LCreate(out LQ);
            SBMath.__Global.LCreate(out LG);
            try
            {
                SBUtils.__Global.PointerToLInt(ref LP, FP, 0, FP.Length);
                SBUtils.__Global.PointerToLInt(ref LQ, FQ, 0, FQ.Length);
                SBUtils.__Global.PointerToLInt(ref LG, FG, 0, FG.Length);
                FToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSASigning(LP, LQ, LG);
                FReleaseToken = !MultiUse;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref LP);
                SBMath.__Global.LDestroy(ref LQ);
                SBMath.__Global.LDestroy(ref LG);
            }
        }

        public override void CancelPreparation()
        {
            if (FToken != null)
            {
                try
                {
                    FToken.Cancel();
                }
                finally
                {
                    object o = (object)FToken;
                    SBUtils.__Global.FreeAndNil(ref o);
                    FToken = (SBPKIAsync.TElPublicKeyComputationToken)o;
                }
            }
        }

        public override Boolean AsyncOperationFinished()
        {
            Boolean Result;
            if (FToken != null)
                Result = FToken.Finished;
            else
                Result = false;
            return Result;
        }

        public override Boolean Equals(SBCryptoProv.TElCustomCryptoKey Source, Boolean PublicOnly, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            Byte[] SrcV = null;
            Boolean Result;
            try
            {
                Result = false;
                if (Algorithm != Source.Algorithm)
                    return Result;
                Result = true;

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                if (Result)
                    Result = FP.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FP, 0, SrcV, 0,  FP.Length);

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                if (Result)
                    Result = FQ.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FQ, 0, SrcV, 0,  FQ.Length);
                    
                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                if (Result)
                    Result = FG.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FG, 0, SrcV, 0,  FG.Length);

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X, null);
                if (Result && !PublicOnly)
                    Result = FX.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result && !PublicOnly)
                    Result = SBUtils.__Global.CompareMem(FX, 0, SrcV, 0,  FX.Length);

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y, null);
                if (Result)
                    Result = FY.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FY, 0, SrcV, 0,  FY.Length);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref SrcV);
            }

            return Result;
        }

        public override Boolean Matches(SBCryptoProv.TElCustomCryptoKey Source, SBCryptoProv.TElCPParameters
#if SB_NULLABLE
		?
#endif
		Params = null)
        {
            Byte[] SrcV = null;
            Boolean Result;
            try
            {
                Result = false;
                if (Algorithm != Source.Algorithm)
                    return Result;
                Result = true;

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P, null);
                if (Result)
                    Result = FP.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FP, 0, SrcV, 0,  FP.Length);

                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q, null);
                if (Result)
                    Result = FQ.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FQ, 0, SrcV, 0,  FQ.Length);
                    
                SrcV = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G, null);
                if (Result)
                    Result = FG.Length == (SrcV != null ? SrcV.Length : 0);
                if (Result)
                    Result = SBUtils.__Global.CompareMem(FG, 0, SrcV, 0,  FG.Length);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref SrcV);
            }

            return Result;
        }
    
        public override SBCryptoProv.TElCustomCryptoKey.MetaClass GetMetaClass()
        {
            return TElBuiltInDSACryptoKey.MetaClass.Instance;
        }

        public new class MetaClass : SBCryptoProvBuiltIn.TElBuiltInCryptoKey.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();

            protected MetaClass() : base()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInDSACryptoKey);
            }
            
            public override Object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInDSACryptoKey(CryptoProvider);
            }
        }

        public TElBuiltInDSACryptoKey(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : 
                base(CryptoProvider)
        {
            Reset();
        }
    }
}
