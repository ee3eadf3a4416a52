/*
 * Checks a request signature made with a pre-shared secret. The expected value starts from the
 * request hash and goes through 1024 HMAC rounds keyed with the secret, each round hashing the
 * salt followed by the previous output. The result must equal the signature byte for byte. The
 * secret comes from the KeyID/KeySecret properties when the request's KeyID matches, otherwise
 * from OnKeySecretNeeded.
 */
using System;

namespace SBDCServer {
	public class TElDCServerPSKRequestSignatureHandler : TElDCServerRequestSignatureHandler {
		/// <summary>
		/// Identifier of the one secret configured directly on the handler; while empty, every
		/// lookup goes to OnKeySecretNeeded.
		/// </summary>
		protected string FKeyID;

		protected string FKeySecret;

		protected TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent FOnKeySecretNeeded;

		public override void ValidateSignature(byte[] Signature, byte[] Hash, int HashAlgorithm, SBStringList.TElStringList SigParams) {
			string KeySecret = "";
			string KeyID = "";
			byte[] Salt = SBUtils.__Global.EmptyArray();
			// The first KeyID entry and the first Salt entry that decodes non-empty are used;
			// later duplicates are ignored, and Salt is hex text decoded to bytes.
			for (int i = 0; i <= SigParams.Count - 1; i++) {
				if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "KeyID") && string.IsNullOrEmpty(KeyID)) {
					KeyID = SigParams.Value(i);
				} else if (SBStrUtils.__Global.StringEquals(SigParams.Name(i), "Salt") && (Salt == null || Salt.Length == 0)) {
					Salt = SBEncoding.__Global.Base16DecodeString(SigParams.Value(i));
				}
			}
			// The configured secret is used only when FKeyID is non-empty and equals the request's
			// KeyID; otherwise the handler supplies it, and with no handler the request fails as
			// "Unknown KeyID".
			if (!string.IsNullOrEmpty(FKeyID) && SBStrUtils.__Global.StringEquals(FKeyID, KeyID)) {
				KeySecret = FKeySecret;
			} else if (FOnKeySecretNeeded != null) {
				FOnKeySecretNeeded(this, KeyID, ref KeySecret);
			} else {
				throw new EElDCServerError("Unknown KeyID");
			}
			// The decoded salt must be at least 8 bytes, which is 16 hex characters in the
			// parameter.
			if ((Salt != null ? Salt.Length : 0) < 8)
				throw new EElDCServerError("Salt is too short");
			// A handler that leaves KeySecret empty causes rejection here.
			if (KeySecret == null || KeySecret.Length == 0)
				throw new EElDCServerError("Unknown key secret");
			var obj = new SBHashFunction.TElHMACKeyMaterial(null);
			SBHashFunction.TElHMACKeyMaterial AllKeyMaterial = null;
			try {
				AllKeyMaterial = obj;
				AllKeyMaterial.Key = SBUtils.__Global.BytesOfString(KeySecret);
				// The HMAC variant follows the request's hash algorithm, so each round's output
				// has that hash's length.
				int HMACAlg = SBConstants.__Global.GetHMACAlgorithmByHashAlgorithm(HashAlgorithm);
				byte[] SignedHash = SBUtils.__Global.CloneArray(Hash);
				// With i running from 0 to 1023 there are 1024 rounds; round 1 computes
				// HMAC(secret, Salt || Hash), and each later round computes HMAC(secret, Salt ||
				// previous result).
				for (int i = 0; i <= 1023; i++) {
					var func = new SBHashFunction.TElHashFunction(HMACAlg, AllKeyMaterial);
					SBHashFunction.TElHashFunction Func = null;
					try {
						Func = func;
						Func.Update(Salt, 0, (Salt != null ? Salt.Length : 0));
						Func.Update(SignedHash, 0, (SignedHash != null ? SignedHash.Length : 0));
						SignedHash = Func.Finish();
					} finally {
						object TempObj = Func; SBUtils.__Global.FreeAndNil(ref TempObj); Func = (SBHashFunction.TElHashFunction) TempObj;
					}
				}
				// The final chained value must equal the supplied signature exactly.
				if (!SBUtils.__Global.CompareContent(SignedHash, Signature)) {
					throw new EElDCServerError("Invalid originator's signature");
				}
			} finally {
				object TempObj = AllKeyMaterial; SBUtils.__Global.FreeAndNil(ref TempObj); AllKeyMaterial = (SBHashFunction.TElHMACKeyMaterial) TempObj;
			}
		}

		public override string GetName() {
			string Result = "psk";
			return Result;
		}

		public string KeyID {
			get { return FKeyID; }
			set { FKeyID = value; }
		}

		public string KeySecret {
			get { return FKeySecret; }
			set { FKeySecret = value; }
		}

		public event TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent OnKeySecretNeeded {
			add { FOnKeySecretNeeded = Delegate.Combine(FOnKeySecretNeeded, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent; }
			remove { FOnKeySecretNeeded = Delegate.Remove(FOnKeySecretNeeded, value) as TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent; }
		}
	}
}
