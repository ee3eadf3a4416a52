/*
 * Computes and checks a keyed check value (MDC) for DC messages, and declares an error type that
 * forwards its constructors to ESecureBlackboxError. CalculateMDC gets a 32-byte key from
 * GenerateMDCKey using an epoch and the caller's key, or the machine name when no key is given. It
 * draws a 16-byte random salt, and GenerateMessageMDCRecord runs HMAC-SHA256 over the salt and the
 * ASN.1-encoded message. The stored value is the 8-byte epoch followed by a record made of a
 * 2-byte tag 2, the salt and the 32-byte HMAC. VerifyMDC splits that layout, derives the key again
 * from the stored epoch, recomputes the HMAC with the stored salt and compares. The same key
 * bytes, or the same machine name when the key is empty, must be present at both ends.
 */
using System;

namespace SBDCSec {

	#region Classes

    #region EElDCSigningError

    /// <summary>
    /// EElDCSigningError class.
    /// </summary>
    public class EElDCSigningError : SBBaseClasses.ESecureBlackboxError
    {
        public EElDCSigningError(string AMessage) : 
            base(AMessage)
        {

        }
    
        public EElDCSigningError(int AErrorCode, string AMessage) : 
            base(AErrorCode, AMessage)
        {
            
        }
    
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessage) : 
            base(AErrorCode, ASupplErrorCode, AMessage)
        {
            
        }

        public EElDCSigningError(int AErrorCode, string AMessage, Exception InnerException) : 
            base(AErrorCode, AMessage, InnerException)
        {
            
        }

        public EElDCSigningError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : 
            base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
            
        }
        
        /// <summary>
        /// The Param overloads hand a format string and its arguments to the base class, which
        /// builds the final message from them.
        /// </summary>
        public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {

        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, AMessageFormat, Param1)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : 
            base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
        
        public EElDCSigningError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : 
            base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
            
        }
    }
    
    #endregion

    #region TElDCMDC

    /// <summary>
    /// DC verification result.
    /// </summary>
    public enum TSBDCMDCVerificationResult : int
    {
        /// <summary>
        /// Returned only when the recomputed HMAC equals the stored one byte for byte.
        /// </summary>
        mdcSuccess,
        /// <summary>
        /// Returned when ExpirationTime is non-zero and the stored epoch falls outside the window
        /// ending at the current epoch.
        /// </summary>
        mdcExpired,
        /// <summary>
        /// Default result, used for ID mismatch, a too-short or wrongly tagged MDC, and an HMAC
        /// mismatch.
        /// </summary>
        mdcFailure,
    }
    
    /// <summary>
    /// Represents class that provides code for tracked MDC calculation and verification.
    /// </summary>
    public class TElDCMDC
    {
        /// <summary>
        /// Generates MDC key.
        /// </summary>
        protected byte[] GenerateMDCKey(uint Epoch, byte[] Key, int Len)
        {
            // Builds Len bytes of key by chaining SHA-256 rounds: each 32-byte block runs 1024
            // rounds, and the output of each round becomes the key material of the next.
            SBHashFunction.TElHashFunction Hash;
            SBHashFunction.TElHMACKeyMaterial HMACKey;
            byte[] Rand = null;
            int i;
            int j;
            byte[] InPutStr = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
            byte[] Pers = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
            // Logging runs only when a dumper exists and its level is non-zero; the key itself is
            // never written, only its length.
            if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMDCKey", "Epoch: " + SBStrUtils.__Global.IntToStr(Epoch));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMDCKey", "Key length: " + SBStrUtils.__Global.IntToStr((Key != null) ? Key.Length : 0));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMDCKey", "Len: " + SBStrUtils.__Global.IntToStr(Len));
            }

            // Number of 32-byte SHA-256 blocks needed to cover Len, rounding up: Len 32 gives
            // 31/32+1 = 1, Len 33 gives 2, Len 64 gives 2; Len 0 gives -1/32+1 = 1 block, later
            // cut to zero bytes.
            int numb = (Len - 1) / (SBHashFunction.TElHashFunction.GetDigestSizeBits(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null) >> 3) + 1;
            HMACKey = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
            byte[] Result;
            try
            {
                Result = SBUtils.__Global.EmptyArray();
                // Every block restarts from a copy of Pers, so blocks differ only through the
                // block index i fed into each round.
                for (i = 0; i <= (numb - 1); i++)
                {
                    Rand = SBUtils.__Global.CloneArray(Pers, 0, (Pers != null) ? Pers.Length : 0);
                    for (j = 0; j <= 1023; j++)
                    {
                        // A separate copy goes into the key material because Rand is replaced by
                        // Finish at the end of the round.
                        HMACKey.Key = (byte[]) SBUtils.__Global.CloneArray(Rand);
                        Hash = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, (SBCryptoProv.TElCustomCryptoProvider)null);
                        try
                        {
                            Hash.Key = HMACKey;
                            // Each round hashes the same inputs in this order: InPutStr, the epoch
                            // as 8 bytes, the GetC7 bytes, the caller key or machine name, and the
                            // block index as 4 bytes; changing the order or any input changes
                            // every derived key.
                            Hash.Update(InPutStr, 0, (InPutStr != null) ? InPutStr.Length : 0);
                            Hash.Update(SBUtils.__Global.GetBytes64(Epoch));
                            Hash.Update(SBUtils.__Global.GetC7());
                            // A null or empty Key falls back to the machine name, which ties the
                            // derived key to this computer: an MDC made this way verifies only
                            // where GetComputerUID returns the same bytes.
                            if (((Key != null) ? Key.Length : 0) > 0)
                                Hash.Update(Key);
                            else
                                Hash.Update(GetComputerUID());

                            Hash.Update(SBUtils.__Global.GetBytes32((uint)(i)));
                            Rand = Hash.Finish();
                        }
                        finally
                        {
							object tmpObject = Hash;
							SBUtils.__Global.FreeAndNil(ref tmpObject);
							Hash = (SBHashFunction.TElHashFunction)tmpObject;
						}
					}

					// Only the last of the 1024 round outputs is kept, appended as the next 32
					// bytes of the result.
					Result = SBUtils.__Global.SBConcatArrays(Result, SBUtils.__Global.CloneArray(Rand));
				}

				// Cuts the concatenated blocks to the requested size, e.g. Len 40 uses 2 blocks
				// (64 bytes) and keeps the first 40.
				SBUtils.__Global.SetLength(ref Result, Len);
			}
			finally
			{
				// The key material is freed even if hashing throws; the object temporary is there
				// because FreeAndNil takes its argument by ref as object.
				object tmpObject = HMACKey;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				HMACKey = (SBHashFunction.TElHMACKeyMaterial)tmpObject;
			}

			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMDCKey", "Result length: " + SBStrUtils.__Global.IntToStr((Result != null) ? Result.Length : 0));
			}

			return Result;

		}

		/// <summary>
		/// Returns computer UID.
		/// </summary>
		protected byte[] GetComputerUID()
		{
            // Machine name as UTF-8; renaming the machine changes this value and so every key
            // derived without an explicit Key.
            byte[] r = SBStrUtils.__Global.StrToUTF8(System.Environment.MachineName);
            if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
            {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GetComputerUID", "Result:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GetComputerUID", r, 0, (r != null) ? r.Length : 0);
            }

            return r;

        }

        /// <summary>
        /// Generates MDC for the supplied message.
        /// </summary>
        protected byte[] GenerateMessageMDCRecord(SBDC.TElDCBaseMessage Msg, byte[] Key, byte[] Salt, bool HmacOnly)
        {
            byte[] r = null;
            if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
            {
                if (Msg != null)
                {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "Msg ID: " + Msg.ID);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "Msg Name: " + Msg.Name);
                }

                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "Key length: " + SBStrUtils.__Global.IntToStr((Key != null) ? Key.Length : 0));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "Salt:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", Salt, 0, (Salt != null) ? Salt.Length : 0);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "HmacOnly: " + SBUtils.__Global.SBBoolToStr(HmacOnly));
            }

            byte[] MsgBuf = null;
            System.IO.MemoryStream RawMsg = new System.IO.MemoryStream();
            try
            {
                // The MAC covers this DC ASN.1 encoding of the message, so any field change that
                // alters the encoding changes the result; the stream is copied into MsgBuf and
                // then released.
                Msg.SaveToStream(RawMsg, SBDCASN1Enc.__Global.DCASN1Encoding(), "");
                SBUtils.__Global.SetLength(ref MsgBuf, (int)(RawMsg.Length));
                RawMsg.Position = 0;
                RawMsg.Read(MsgBuf, 0, (MsgBuf != null) ? MsgBuf.Length : 0);
            }
            finally
            {
				object tmpObject = RawMsg;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				RawMsg = (System.IO.MemoryStream)tmpObject;
			}

			SBHashFunction.TElHashFunction LogH;
			SBHashFunction.TElHMACKeyMaterial HMACKey;
			HMACKey = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				HMACKey.Key = Key;
				// HMAC-SHA256 with the derived key over salt then message bytes; both CalculateMDC
				// and VerifyMDC go through here, which keeps that order the same on both sides.
				LogH = new SBHashFunction.TElHashFunction(SBConstants.__Global.SB_ALGORITHM_MAC_HMACSHA256, HMACKey);
				try
				{
                    LogH.Update(Salt);
                    LogH.Update(MsgBuf);
                    r = LogH.Finish();
                }
                finally
                {
					object tmpObject = LogH;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					LogH = (SBHashFunction.TElHashFunction)tmpObject;
				}

			}
			finally
			{
				object tmpObject = HMACKey;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				HMACKey = (SBHashFunction.TElHMACKeyMaterial)tmpObject;
			}

			byte[] Rslt;
			// HmacOnly returns just the 32-byte HMAC for comparison; otherwise the record is tag
			// 2, salt, HMAC, which is 2+16+32 = 50 bytes for the 16-byte salt used by
			// CalculateMDC.
			if (HmacOnly)
				Rslt = r;
			else
				Rslt = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetByteArrayFromWordBE((ushort)(2)), Salt, r);

			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "GenerateMessageMDCRecord", Rslt, 0, (Rslt != null) ? Rslt.Length : 0);
			}

			return Rslt;

		}

		/// <summary>
		/// Prepends the 2-byte big-endian buffer length to the buffer.
		/// </summary>
		protected byte[] WriteVarSizeByteArray(byte[] Buf)
		{
			byte[] LenBuf = null;
			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "WriteVarSizeByteArray", "Buf:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "WriteVarSizeByteArray", Buf, 0, (Buf != null) ? Buf.Length : 0);
			}

			// Length is stored as two big-endian bytes ahead of the data, e.g. a 300-byte buffer
			// gets 0x01 0x2C; a null buffer gets length 0.
			int NewSize = (Buf != null) ? Buf.Length : 0;
			SBUtils.__Global.SetLength(ref LenBuf, 2);
			LenBuf[0] = (byte)((NewSize >> 8) & 0xFF);
			LenBuf[1] = (byte)(NewSize & 0xFF);
			byte[] Rslt = SBUtils.__Global.SBConcatArrays(LenBuf, Buf);
			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "WriteVarSizeByteArray", "Result:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "WriteVarSizeByteArray", Rslt, 0, (Rslt != null) ? Rslt.Length : 0);
			}

			return Rslt;
		}

		/// <summary>
		/// Generates MDC for the supplied message.
		/// </summary>
		public SBDC.TElDCMessageMDCMessage CalculateMDC(SBDC.TElDCBaseMessage Msg, uint Epoch, byte[] Key)
		{
			byte[] Val;
			byte[] MDCKey;
			byte[] Salt = null;
			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				if (Msg != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Msg ID: " + Msg.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Msg Name: " + Msg.Name);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Epoch: " + SBStrUtils.__Global.IntToStr(Epoch));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Key length: " + SBStrUtils.__Global.IntToStr((Key != null) ? Key.Length : 0));
			}

			// A fresh 32-byte key is derived on every call, which costs 1024 hash rounds.
			MDCKey = GenerateMDCKey(Epoch, Key, 32);
			// A new random 16-byte salt per call makes two MDCs of the same message and epoch
			// differ.
			SBUtils.__Global.SetLength(ref Salt, 16);
			SBRandom.__Global.SBRndGenerate(Salt, 0, (Salt != null) ? Salt.Length : 0);
			Val = GenerateMessageMDCRecord(Msg, MDCKey, Salt, false);
			SBDC.TElDCMessageMDCMessage Result = new SBDC.TElDCMessageMDCMessage();
			// TargetID links the MDC to the message; VerifyMDC fails at once when the IDs differ.
			Result.TargetID = Msg.ID;
			// Final layout is the 8-byte epoch followed by the 50-byte record, 58 bytes in total,
			// matching the offsets VerifyMDC reads.
			Result.MDC = SBUtils.__Global.SBConcatArrays(SBUtils.__Global.GetBytes64(Epoch), Val);
			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0 && Result != null)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Result TargetID: " + Result.TargetID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", "Result MDC:");
				SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "CalculateMDC", Result.MDC, 0, (Result.MDC != null) ? Result.MDC.Length : 0);
			}

			return Result;
		}

		/// <summary>
		/// Verifies the MDC for the message.
		/// </summary>
		public TSBDCMDCVerificationResult VerifyMDC(SBDC.TElDCBaseMessage Msg, SBDC.TElDCMessageMDCMessage MDCMsg, uint Epoch, uint ExpirationTime, byte[] Key)
		{
			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				if (Msg != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "Msg ID: " + Msg.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "Msg Name: " + Msg.Name);
				}

				if (MDCMsg != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "MDCMsg TargetID: " + MDCMsg.TargetID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "MDCMsg MDC:");
					SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", MDCMsg.MDC, 0, (MDCMsg.MDC != null) ? MDCMsg.MDC.Length : 0);
				}

				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "Epoch: " + SBStrUtils.__Global.IntToStr(Epoch));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "ExpirationTime: " + SBStrUtils.__Global.IntToStr(ExpirationTime));
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "Key length: " + SBStrUtils.__Global.IntToStr((Key != null) ? Key.Length : 0));
			}

			// Starts as failure so every early return below reports mdcFailure, except the expiry
			// branch.
			TSBDCMDCVerificationResult Result = TSBDCMDCVerificationResult.mdcFailure;
			if (Msg.ID != MDCMsg.TargetID)
			{
				return Result;
			}

			// At least 8 bytes are needed to read the epoch prefix.
			if (((MDCMsg.MDC != null) ? MDCMsg.MDC.Length : 0) < 8)
				return Result;

			uint MDCEpoch;
			byte[] MDCBuf;
			byte[] MDCKey;
			byte[] MDCVal;
			byte[] Salt;
			byte[] RefVal;
			// The epoch is read from the first 8 bytes and narrowed to uint, keeping its low 32
			// bits; the remainder is the record.
			MDCEpoch = (uint)(SBUtils.__Global.GetInt64BEFromByteArray(MDCMsg.MDC, 0));
			MDCBuf = SBUtils.__Global.CloneArray(MDCMsg.MDC, 8, (((MDCMsg.MDC != null) ? MDCMsg.MDC.Length : 0) - 8));
			// An ExpirationTime of 0 disables this check; otherwise a stored epoch later than
			// Epoch, or older by more than ExpirationTime, is expired. Example with Epoch 1000 and
			// ExpirationTime 100: stored 900 passes because 1000 is not below 1000, stored 899
			// expires because 999 is below 1000, and stored 1001 expires.
			if ((ExpirationTime != 0) && ((MDCEpoch <= Epoch) ? MDCEpoch + ExpirationTime < Epoch : true))
			{
				Result = TSBDCMDCVerificationResult.mdcExpired;
				return Result;
			}

			// The record must hold tag 2, the salt and the HMAC, at least 50 bytes; bytes past
			// offset 50 are ignored.
			if ((((MDCBuf != null) ? MDCBuf.Length : 0) < 50) || (SBUtils.__Global.GetWordBEFromByteArray(MDCBuf, 0) != 2))
			{
				return Result;
			}

			// The key is derived from the stored epoch, not the current one, so a value made at an
			// earlier epoch still verifies inside the window.
			MDCKey = GenerateMDCKey(MDCEpoch, Key, 32);
			// Salt sits at offsets 2 to 17 and the stored HMAC at 18 to 49, mirroring the record
			// built by GenerateMessageMDCRecord.
			Salt = SBUtils.__Global.CloneArray(MDCBuf, 2, 16);
			RefVal = SBUtils.__Global.CloneArray(MDCBuf, 18, 32);
			MDCVal = GenerateMessageMDCRecord(Msg, MDCKey, Salt, true);
			// Only an exact match of all 32 bytes changes the result to success; any difference
			// leaves mdcFailure.
			if (SBUtils.__Global.CompareMem(MDCVal, RefVal))
			{
				Result = TSBDCMDCVerificationResult.mdcSuccess;
			}

			if (SBDumper.__Global.Dumper != null && Convert.ToInt32(SBDumper.__Global.Dumper.Level) != 0)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, "", "DC", "SBDCSec", "TElDCMDC", "VerifyMDC", "Result: " + SBStrUtils.__Global.IntToStr((int)(Result)));
			}

			return Result;
		}
	
	}
    #endregion    

    #endregion
}
