/*
 * Produces a detached CMS (PKCS#7) signature over a hash passed in by the caller, using the first
 * certificate in the request's security parameters that has a private key. SignHash builds a
 * signed message whose content is the hash bytes and lets OnBeforeSign handlers adjust the
 * signature entry. It signs the entry only if no handler already did, raises OnAfterSign, and
 * returns the saved message bytes. Input and output are written to the global dumper when one is
 * set and its level is not the default.
 */
using System;
using System.IO;
using System.Collections.Generic;

using SBDumper;

using SBDCSec;

using SBCMS;
using SBX509;
using SBStringList;
using SBUtils;
using SBStrUtils;


namespace SBDCCMSClient
{
	/// <summary>
	/// Raised after the signature entry is created and configured but before the handler signs it;
	/// a handler that signs the entry itself makes SignHash skip its own signing.
	/// </summary>
	public delegate void TSBDCBeforeCMSSignEvent(object Sender, TElCMSSignature Signature);

	/// <summary>
	/// Raised once the signature entry is in its final state but before the message is saved, so
	/// changes made here still reach the returned bytes.
	/// </summary>
	public delegate void TSBDCAfterCMSSignEvent(object Sender, TElCMSSignature Signature);

    public class TElDCClientCMSRequestSignatureHandler: TElDCClientRequestSignatureHandler
	{
		protected TSBDCBeforeCMSSignEvent FOnBeforeSign;
		protected TSBDCAfterCMSSignEvent FOnAfterSign;

		public TElDCClientCMSRequestSignatureHandler() 
		{
		}

		/// <summary>
		/// Throws EElDCSigningError when the certificate storage is missing or holds no certificate
		/// with a private key. A null Hash is treated as zero-length content. Because the message
		/// is detached, the returned bytes hold the signature but not the hash itself.
		/// </summary>
		public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
		{
			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCMSClient",
			"TElDCClientCMSRequestSignatureHandler",
			"SignHash",
			"Hash:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCMSClient",
			"TElDCClientCMSRequestSignatureHandler",
			"SignHash",
			Hash, 0, ((Hash != null)?(((Array)Hash).Length - 0):0));

			}
			if (Pars.SecurityParameters.CertStorage == null)
			{
				throw new EElDCSigningError("No signing certificate found");
			}

			int i;
			TElX509Certificate chert = null;
			// Picks the first certificate with a private key; the whole storage is still handed to
			// Sign below along with it.
			for (i = 0; i <= Pars.SecurityParameters.CertStorage.Count - 1; i++)
			{
				if (Pars.SecurityParameters.CertStorage[i].PrivateKeyExists)
				{
					chert = Pars.SecurityParameters.CertStorage[i];
					break;
				}
			}

			if (chert == null)
			{
				throw new EElDCSigningError("No signing certificate found");
			}

			TElSignedCMSMessage SM = new TElSignedCMSMessage();

			byte[] tmpResult = null;
			TElCMSSignature cs;
			MemoryStream MStrm;
			try
			{
				SM.CreateNew(Hash, 0, (Hash != null)?(((Array)Hash).Length - 0):0);
				
				// Detached keeps the hash out of the saved message, so whoever verifies it must
				// supply the hash separately.
				SM.Detached = true;
				
				cs = SM[SM.AddSignature()];
				cs.DigestAlgorithm = Pars.SecurityParameters.HashAlgorithm;
				
				cs.FingerprintAlgorithm = Pars.SecurityParameters.HashAlgorithm;
				cs.SigningTime = SBUtils.__Global.UTCNow();

				if (FOnBeforeSign != null)
				{
					FOnBeforeSign.Invoke(this, cs);
				}
				
				// Skips built-in signing when an OnBeforeSign handler has already moved the entry
				// out of the unsigned state.
				if (cs.State == TSBCMSSignatureState.cssUnsigned)
				{
					cs.Sign(chert, Pars.SecurityParameters.CertStorage);
				}


				if (FOnAfterSign != null)
				{
					FOnAfterSign.Invoke(this, cs);
				}
				
				
				MStrm = new MemoryStream();
				try
				{
					SM.Save(MStrm);
					// Sizes the result to the whole stream and rewinds before copying, since
					// writing leaves the MemoryStream position at its end.
					SBUtils.__Global.SetLength(ref tmpResult, (int)MStrm.Length);
					MStrm.Position = 0;
					MStrm.Read(tmpResult, 0, (tmpResult != null)?(((Array)tmpResult).Length - 0):0);
				}
				finally
				{
					// FreeAndNil takes an object by ref, hence the temporary; the stream here and
					// the message below are released even when signing or saving throws.
					object TempMStrm = MStrm;
					SBUtils.__Global.FreeAndNil(ref TempMStrm);
					MStrm = (MemoryStream)TempMStrm;
				}
			}
			finally
			{
				object TempSM = SM;
				SBUtils.__Global.FreeAndNil(ref TempSM);
				SM = (TElSignedCMSMessage)TempSM;
			}

			if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != default(TSBDumperDetailLevel)))
			{
				SBDumper.__Global.Dumper.WriteString(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCMSClient",
			"TElDCClientCMSRequestSignatureHandler",
			"SignHash",
			"Result:");

			SBDumper.__Global.Dumper.WriteBinary(TSBDumperDetailLevel.ddlDebug,
			this.InternalObjectID,
			"DC",
			"SBDCCMSClient",
			"TElDCClientCMSRequestSignatureHandler",
			"SignHash",
			tmpResult, 0, ((tmpResult != null)?(((Array)tmpResult).Length - 0):0));

			}

			return tmpResult;
		}

		public override string GetName()
		{
			// Identifier this handler reports for the signature type it produces.
			string result = "pkcs7";
			return result;
		}

		public event TSBDCBeforeCMSSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = Delegate.Combine(FOnBeforeSign, value) as TSBDCBeforeCMSSignEvent;}
			remove { FOnBeforeSign = Delegate.Remove(FOnBeforeSign, value) as TSBDCBeforeCMSSignEvent; }
		}

		public event TSBDCAfterCMSSignEvent OnAfterSign
		{
			add { FOnAfterSign = Delegate.Combine(FOnAfterSign, value) as TSBDCAfterCMSSignEvent;}
			remove { FOnAfterSign = Delegate.Remove(FOnAfterSign, value) as TSBDCAfterCMSSignEvent; }
		}
	}
}
