/*
 * Manages one cryptographic key for its owner. It loads keys from bytes, streams, files or a
 * certificate, generates or derives new keys, exports keys back out, and reads or writes single
 * key parameters by name. Every import enters at the format switch of the ImportBytes method and
 * is routed to a JSON, RSA/DSA or binary routine. Each routine builds a fresh key material,
 * replays the queued parameters from pendingKeyParams, loads the data and hands the material to
 * currentKey. currentKey is either null or the instance-owned ownKey, which these paths make
 * current on first use. Passwords come from RequestPassword, which raises the owner's password
 * event only when the owner is an sbx200bd and otherwise yields an empty string.
 */
using System;
using System.IO;
using SBCryptoProv;
using SBCustomCrypto;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBStringList;
using SBSymmetricCrypto;

/// <summary>
/// Holds one current key and one current certificate, each a reference to an object this instance
/// owns, plus the key-derivation settings that the DeriveKey method reads on every call.
/// </summary>
[sbx200jc("CryptoKeyManager", 5378, "")]
public class sbx200be : sbx200kg {
    /// <summary>
    /// Delegate chain built by the OnPasswordNeeded add and remove accessors. The password prompts
    /// in this class go through eventOwner.FirePasswordNeeded, not through this field.
    /// </summary>
    protected sbx200mv passwordNeededHandler;
    /// <summary>
    /// Created in the constructor and owned by this instance. Loaders, Generate, DeriveKey and the
    /// Key setter put material into this object, and assigning null to Key releases it and creates
    /// a new one.
    /// </summary>
    protected sbx200bf ownKey;
    /// <summary>
    /// Either null or the same reference as ownKey. Null means no key is selected: export and
    /// parameter-reading methods then raise "No key provided", and the parameter setters queue
    /// their values instead of applying them.
    /// </summary>
    protected sbx200bf currentKey;
    /// <summary>
    /// Owned certificate object that the Certificate setter fills through its j method. It is
    /// recreated empty when null is assigned.
    /// </summary>
    protected sbx200w ownCertificate;
    /// <summary>
    /// Null or the same reference as ownCertificate. ExportToCert and ImportFromCert both require
    /// it to be non-null and to carry native key material.
    /// </summary>
    protected sbx200w currentCertificate;
    /// <summary>
    /// Passed to the constructor of every key material this class creates. The constructor starts
    /// it as null.
    /// </summary>
    protected TElCustomCryptoProvider cryptoProvider;
    /// <summary>
    /// Queue of "name=value" text entries added by SetKeyParam and SetKeyParamStr while no key
    /// material is loaded. Every new material created by a loader, by Generate or by the JSON
    /// routines receives all the entries through ApplyPendingKeyParams.
    /// </summary>
    protected TElStringList pendingKeyParams;
    /// <summary>
    /// The owner cast to sbx200bd when possible. RequestPassword raises the password event only
    /// through this reference, so a null value means every prompt returns "".
    /// </summary>
    protected sbx200bd eventOwner;
    /// <summary>
    /// Iteration count passed unchanged to both derivation calls in DeriveKey.
    /// </summary>
    protected int deriveIterations;
    /// <summary>
    /// Selects the derivation path in DeriveKey: the PKCS5v2 value uses the material's own
    /// DeriveKey, and every other value uses DeriveKeyMaterial with the Argon2 globals swapped.
    /// </summary>
    protected TSBKeyDerivationAlgorithm derivationAlgorithm;
    /// <summary>
    /// Hash id handed to both derivation calls. It is stored as the number sbx200kj.d produced and
    /// turned back into a name by sbx200kj.c when read.
    /// </summary>
    protected int hmacAlgorithm;
    /// <summary>
    /// Copied into the library-wide Argon2 memory-cost global only for the duration of a non-PKCS5
    /// DeriveKey call.
    /// </summary>
    protected int argon2MemoryCost;
    /// <summary>
    /// Copied into the library-wide Argon2 parallelism global only for the duration of a non-PKCS5
    /// DeriveKey call.
    /// </summary>
    protected int argon2Parallelism;
    /// <summary>
    /// Text setting exposed as TempPath. It is only stored and returned in this class.
    /// </summary>
    protected string tempPath;

    /// <summary>
    /// Replays every queued entry into the given material. Each entry is split at the separator
    /// position that sbx200jo.a reports for "=", and the pair goes to SetKeyMaterialParam with
    /// ignoreUnknown true. Names the material type does not know are skipped, but a material of an
    /// unsupported class still raises "Unsupported key type".
    /// </summary>
    protected void ApplyPendingKeyParams(TElKeyMaterial keyMaterial) {
        sbx200be self = this;
        try {
            int index, separatorPos;
            string entry;
            // limit starts at Count - 1. With an empty queue it is -1, the index <= limit test
            // fails and the do-while never runs. Otherwise limit is raised to Count so the loop
            // ends after the last index: with 3 entries, limit goes from 2 to 3 and indexes 0, 1
            // and 2 are visited.
            int limit = pendingKeyParams.Count - 1;
            index = 0;
            if (index <= limit) {
                limit++;
                do {
                    entry = pendingKeyParams[index];
                    separatorPos = sbx200jo.a(entry, "=");
                    // An entry whose separator position is below sbx200jo.k() is skipped. For the
                    // others, the name is the text from sbx200jo.k() up to the separator and the
                    // value is the text after it, so "SaltSize=20" yields name "SaltSize" and
                    // value "20".
                    if (separatorPos >= sbx200jo.k()) {
                        self.SetKeyMaterialParam(keyMaterial, sbx200jo.a(entry, sbx200jo.k(), separatorPos - sbx200jo.k()), sbx200jo.a(entry, separatorPos + 1), true);
                    }
                    ++index;
                } while (!(index == limit));
            }
        } finally {
        }
    }

    /// <summary>
    /// Empties the queue so materials created afterwards no longer receive the earlier entries.
    /// </summary>
    protected void ClearPendingKeyParams() {
        pendingKeyParams.Clear();
    }

    /// <summary>
    /// Sets one named property on a material from text. The branch is picked first by name for
    /// ProviderName and then by material class, and all names are compared case-insensitively. Each
    /// value goes through an mg.a conversion overload; most properties pass their current value as
    /// the second argument. An unmatched name raises "Unsupported key parameter" only when
    /// ignoreUnknown is false, while a material of an unlisted class raises "Unsupported key type"
    /// whatever the flag is.
    /// </summary>
    protected void SetKeyMaterialParam(TElKeyMaterial keyMaterial, string name, string value, bool ignoreUnknown) {
        // ProviderName is tested before any type check, so it is accepted by every material class,
        // symmetric and HMAC included.
        if (SBStrUtils.__Global.StringEquals(name, "ProviderName", true)) {
            keyMaterial.ProviderName = sbx200be.mg.a.b(value);
        } else if (keyMaterial is TElPublicKeyMaterial) {
            // The text is converted with 0 as the second argument, and the resulting number is
            // cast to IntPtr.
            if (SBStrUtils.__Global.StringEquals(name, "CNGKeyHandle", true)) {
                (keyMaterial as TElPublicKeyMaterial).CNGKeyHandle = (IntPtr)(sbx200be.mg.a.a(value, 0));
            } else if (keyMaterial is TElRSAKeyMaterial) {
                // For RSA only settings are accepted here (label, salt size, MGF, trailer field
                // and RawPublicKey), not the modulus or exponents.
                if (SBStrUtils.__Global.StringEquals(name, "StrLabel", true)) {
                    (keyMaterial as TElRSAKeyMaterial).StrLabel = sbx200be.mg.a.b(value);
                } else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true)) {
                    (keyMaterial as TElRSAKeyMaterial).SaltSize = sbx200be.mg.a.a(value, (keyMaterial as TElRSAKeyMaterial).SaltSize);
                } else if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true)) {
                    (keyMaterial as TElRSAKeyMaterial).MGFAlgorithm = sbx200be.mg.a.a(value, (keyMaterial as TElRSAKeyMaterial).MGFAlgorithm);
                } else if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true)) {
                    (keyMaterial as TElRSAKeyMaterial).TrailerField = sbx200be.mg.a.a(value, (keyMaterial as TElRSAKeyMaterial).TrailerField);
                } else if (SBStrUtils.__Global.StringEquals(name, "RawPublicKey", true)) {
                    (keyMaterial as TElRSAKeyMaterial).RawPublicKey = sbx200be.mg.a.a(value, (keyMaterial as TElRSAKeyMaterial).RawPublicKey);
                } else if (!ignoreUnknown) {
                    // This raise happens only with ignoreUnknown false, as when SetKeyParamStr
                    // targets a loaded key. Replayed queue entries pass true, so an unknown name
                    // is dropped without a sound.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElDSAKeyMaterial) {
                // DSA accepts the validation flag and the domain and key values P, Q, G, Y and X.
                if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true)) {
                    (keyMaterial as TElDSAKeyMaterial).StrictKeyValidation = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).StrictKeyValidation);
                } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                    (keyMaterial as TElDSAKeyMaterial).P = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).P);
                } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                    (keyMaterial as TElDSAKeyMaterial).Q = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).Q);
                } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                    (keyMaterial as TElDSAKeyMaterial).G = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).G);
                } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                    (keyMaterial as TElDSAKeyMaterial).Y = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).Y);
                } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                    (keyMaterial as TElDSAKeyMaterial).X = sbx200be.mg.a.a(value, (keyMaterial as TElDSAKeyMaterial).X);
                } else if (!ignoreUnknown) {
                    // Same rule as the RSA branch: the error is raised only on direct calls, not
                    // on queue replay.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElECKeyMaterial) {
                // EC accepts the widest set of names. Because the comparison ignores case, "qx"
                // and "QX" select the same property, and the order of the tests decides nothing
                // since all the names differ.
                if (SBStrUtils.__Global.StringEquals(name, "CompressPoints", true)) {
                    (keyMaterial as TElECKeyMaterial).CompressPoints = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).CompressPoints);
                } else if (SBStrUtils.__Global.StringEquals(name, "HybridPoints", true)) {
                    (keyMaterial as TElECKeyMaterial).HybridPoints = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).HybridPoints);
                } else if (SBStrUtils.__Global.StringEquals(name, "FieldType", true)) {
                    (keyMaterial as TElECKeyMaterial).FieldType = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).FieldType);
                } else if (SBStrUtils.__Global.StringEquals(name, "M", true)) {
                    (keyMaterial as TElECKeyMaterial).M = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).M);
                } else if (SBStrUtils.__Global.StringEquals(name, "K1", true)) {
                    (keyMaterial as TElECKeyMaterial).K1 = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).K1);
                } else if (SBStrUtils.__Global.StringEquals(name, "K2", true)) {
                    (keyMaterial as TElECKeyMaterial).K2 = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).K2);
                } else if (SBStrUtils.__Global.StringEquals(name, "K3", true)) {
                    (keyMaterial as TElECKeyMaterial).K3 = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).K3);
                } else if (SBStrUtils.__Global.StringEquals(name, "K4", true)) {
                    (keyMaterial as TElECKeyMaterial).K4 = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).K4);
                } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                    (keyMaterial as TElECKeyMaterial).D = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).D);
                } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                    (keyMaterial as TElECKeyMaterial).N = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).N);
                } else if (SBStrUtils.__Global.StringEquals(name, "H", true)) {
                    (keyMaterial as TElECKeyMaterial).H = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).H);
                } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                    (keyMaterial as TElECKeyMaterial).A = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).A);
                } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                    (keyMaterial as TElECKeyMaterial).B = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).B);
                } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                    (keyMaterial as TElECKeyMaterial).X = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).X);
                } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                    (keyMaterial as TElECKeyMaterial).Y = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).Y);
                } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                    (keyMaterial as TElECKeyMaterial).Q = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).Q);
                } else if (SBStrUtils.__Global.StringEquals(name, "QX", true)) {
                    (keyMaterial as TElECKeyMaterial).QX = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).QX);
                } else if (SBStrUtils.__Global.StringEquals(name, "QY", true)) {
                    (keyMaterial as TElECKeyMaterial).QY = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).QY);
                } else if (SBStrUtils.__Global.StringEquals(name, "Base", true)) {
                    (keyMaterial as TElECKeyMaterial).Base = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).Base);
                } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                    (keyMaterial as TElECKeyMaterial).P = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).P);
                } else if (SBStrUtils.__Global.StringEquals(name, "Curve", true)) {
                    (keyMaterial as TElECKeyMaterial).Curve = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).Curve);
                } else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true)) {
                    (keyMaterial as TElECKeyMaterial).CurveOID = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).CurveOID);
                } else if (SBStrUtils.__Global.StringEquals(name, "Seed", true)) {
                    (keyMaterial as TElECKeyMaterial).Seed = sbx200be.mg.a.a(value, (keyMaterial as TElECKeyMaterial).Seed);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElDHKeyMaterial) {
                // DH accepts group values, both key halves, the peer value and the flag for
                // keeping group parameters.
                if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                    (keyMaterial as TElDHKeyMaterial).P = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).P);
                } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                    (keyMaterial as TElDHKeyMaterial).G = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).G);
                } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                    (keyMaterial as TElDHKeyMaterial).X = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).X);
                } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                    (keyMaterial as TElDHKeyMaterial).Y = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).Y);
                } else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true)) {
                    (keyMaterial as TElDHKeyMaterial).PeerY = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).PeerY);
                } else if (SBStrUtils.__Global.StringEquals(name, "PreserveGroupParameters", true)) {
                    (keyMaterial as TElDHKeyMaterial).PreserveGroupParameters = sbx200be.mg.a.a(value, (keyMaterial as TElDHKeyMaterial).PreserveGroupParameters);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElElGamalKeyMaterial) {
                // ElGamal accepts the same four group and key names as the DSA subset P, G, X and
                // Y.
                if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                    (keyMaterial as TElElGamalKeyMaterial).P = sbx200be.mg.a.a(value, (keyMaterial as TElElGamalKeyMaterial).P);
                } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                    (keyMaterial as TElElGamalKeyMaterial).G = sbx200be.mg.a.a(value, (keyMaterial as TElElGamalKeyMaterial).G);
                } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                    (keyMaterial as TElElGamalKeyMaterial).X = sbx200be.mg.a.a(value, (keyMaterial as TElElGamalKeyMaterial).X);
                } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                    (keyMaterial as TElElGamalKeyMaterial).Y = sbx200be.mg.a.a(value, (keyMaterial as TElElGamalKeyMaterial).Y);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElSRPKeyMaterial) {
                // SRP has no settable names. Every name counts as unknown, so it raises on direct
                // calls and is ignored on queue replay.
                if (!ignoreUnknown) {
                    // Error for any name sent to an SRP material by a direct call.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElEdDSAKeyMaterial) {
                // EdDSA accepts only its public and secret shares.
                if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true)) {
                    (keyMaterial as TElEdDSAKeyMaterial).PublicShare = sbx200be.mg.a.a(value, (keyMaterial as TElEdDSAKeyMaterial).PublicShare);
                } else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true)) {
                    (keyMaterial as TElEdDSAKeyMaterial).SecretShare = sbx200be.mg.a.a(value, (keyMaterial as TElEdDSAKeyMaterial).SecretShare);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElGOST94KeyMaterial) {
                // GOST 94 accepts the key values and three parameter-set names.
                if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                    (keyMaterial as TElGOST94KeyMaterial).Y = sbx200be.mg.a.a(value, (keyMaterial as TElGOST94KeyMaterial).Y);
                } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                    (keyMaterial as TElGOST94KeyMaterial).X = sbx200be.mg.a.a(value, (keyMaterial as TElGOST94KeyMaterial).X);
                } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                    (keyMaterial as TElGOST94KeyMaterial).ParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST94KeyMaterial).ParamSet);
                } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                    (keyMaterial as TElGOST94KeyMaterial).DigestParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST94KeyMaterial).DigestParamSet);
                } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                    (keyMaterial as TElGOST94KeyMaterial).EncryptionParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST94KeyMaterial).EncryptionParamSet);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (keyMaterial is TElGOST2001KeyMaterial) {
                // GOST 2001 accepts Q and D and the same three parameter-set names as GOST 94.
                if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                    (keyMaterial as TElGOST2001KeyMaterial).Q = sbx200be.mg.a.a(value, (keyMaterial as TElGOST2001KeyMaterial).Q);
                } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                    (keyMaterial as TElGOST2001KeyMaterial).D = sbx200be.mg.a.a(value, (keyMaterial as TElGOST2001KeyMaterial).D);
                } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                    (keyMaterial as TElGOST2001KeyMaterial).ParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST2001KeyMaterial).ParamSet);
                } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                    (keyMaterial as TElGOST2001KeyMaterial).DigestParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST2001KeyMaterial).DigestParamSet);
                } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                    (keyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet = sbx200be.mg.a.a(value, (keyMaterial as TElGOST2001KeyMaterial).EncryptionParamSet);
                } else if (!ignoreUnknown) {
                    // Raised only when ignoreUnknown is false.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else {
                // Reached for a public-key material of any other subclass, independent of
                // ignoreUnknown. A queued entry replayed into such a material therefore still
                // raises.
                sbx200jo.b(1048578, "Unsupported key type");
            }
        } else if (keyMaterial is TElSymmetricKeyMaterial) {
            // Symmetric materials accept only IV besides ProviderName.
            if (SBStrUtils.__Global.StringEquals(name, "IV", true)) {
                (keyMaterial as TElSymmetricKeyMaterial).IV = sbx200be.mg.a.a(value, (keyMaterial as TElSymmetricKeyMaterial).IV);
            } else if (!ignoreUnknown) {
                // Raised only when ignoreUnknown is false.
                sbx200jo.b(1048580, "Unsupported key parameter");
            }
        } else if (keyMaterial is TElHMACKeyMaterial) {
            // HMAC materials accept only Nonce besides ProviderName.
            if (SBStrUtils.__Global.StringEquals(name, "Nonce", true)) {
                (keyMaterial as TElHMACKeyMaterial).Nonce = sbx200be.mg.a.a(value, (keyMaterial as TElHMACKeyMaterial).Nonce);
            } else if (!ignoreUnknown) {
                // Raised only when ignoreUnknown is false.
                sbx200jo.b(1048580, "Unsupported key parameter");
            }
        } else {
            // Reached for a material that is neither public-key, symmetric nor HMAC, independent
            // of ignoreUnknown.
            sbx200jo.b(1048578, "Unsupported key type");
        }
    }

    /// <summary>
    /// Asks the event owner for a password under the given prompt. It returns the text the handler
    /// wrote, or "" when there is no event owner or the handler set the cancel flag.
    /// </summary>
    protected string RequestPassword(string prompt) {
        bool cancel;
        string[] passwordRef;
        bool[] cancelRef;
        string password = "";
        cancel = false;
        if (eventOwner != null) {
            // The password and the cancel flag are wrapped in arrays so that FirePasswordNeeded
            // can write new values into them. Both are read back from the same arrays after the
            // event returns.
            passwordRef = sbx200jo.p(password);
            cancelRef = sbx200jo.b(cancel);
            eventOwner.FirePasswordNeeded((string)(prompt), (string[])(passwordRef), (bool[])(cancelRef));
            password = sbx200jo.a(passwordRef);
            cancel = sbx200jo.a(cancelRef);
        }
        // Cancel overrides any text the handler supplied: a handler that sets both a password and
        // cancel yields "".
        if (cancel) {
            password = "";
        }
        return password;
    }

    /// <summary>
    /// Parses a JWK string as an octet-sequence key, writes it into a new symmetric material, and
    /// stores that material in currentKey. The JWK key ID is stored as UTF-8 bytes in
    /// currentKey.ID.
    /// </summary>
    protected void LoadSymmetricJsonKey(string json) {
        sbx200be self = this;
        SBJWCrypto.TElJWKey jwKey = new SBJWCrypto.TElJWKey(null);
        TElSymmetricKeyMaterial keyMaterial;
        string password;
        object releaseRef;
        try {
            // The prompt comes before parsing, whether or not the JSON is protected, so every
            // attempt costs the user one password request.
            password = self.RequestPassword("Read password for JSON file");
            // The expected key type is fixed to octet sequence and the use is left unknown, so
            // JSON of another key type is handled by whatever LoadFromString does with the
            // mismatch.
            jwKey.LoadFromString((string)(json), (string)(password), SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkOctetSequence);
            // A new material is created for each load, so settings on a previously loaded key do
            // not carry over. Only the queued parameters do.
            keyMaterial = new TElSymmetricKeyMaterial(cryptoProvider);
            try {
                // The queue is replayed before the JWK data is written into the material.
                self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(false));
                // On the first load currentKey is still null, so it is pointed at the owned key to
                // give currentKey.a a target.
                if (currentKey == null) {
                    currentKey = ownKey;
                }
                // currentKey.a receives the material before the local reference is released in the
                // finally block. Whatever the key keeps must therefore be held by currentKey.a
                // itself.
                currentKey.a((TElKeyMaterial)(keyMaterial));
                // The ID is set after the material, so a failure in currentKey.a leaves the
                // previous ID in place.
                currentKey.ID = SBStrUtils.__Global.StrToUTF8(jwKey.KeyID);
            } finally {
                // The material is passed to sbx200jo.a by reference, and the variable takes back
                // whatever that call leaves in it. This runs even when loading threw.
                releaseRef = keyMaterial;
                sbx200jo.a(ref releaseRef);
                keyMaterial = (TElSymmetricKeyMaterial)(releaseRef);
            }
        } finally {
            // The JWK object is released last, after the inner finally has released the material.
            releaseRef = jwKey;
            sbx200jo.a(ref releaseRef);
            jwKey = (SBJWCrypto.TElJWKey)(releaseRef);
        }
    }

    /// <summary>
    /// Same flow as the symmetric JSON routine, for an RSA JWK. keyType decides the boolean passed
    /// to SaveToKeyMaterial.
    /// </summary>
    protected void LoadRsaJsonKey(string json, int keyType) {
        sbx200be self = this;
        SBJWCrypto.TElJWKey jwKey = new SBJWCrypto.TElJWKey(null);
        TElRSAKeyMaterial keyMaterial;
        string password;
        bool loaded;
        int mode;
        object releaseRef;
        try {
            password = self.RequestPassword("Read password for JSON file");
            // The expected JWK type is fixed to RSA here.
            jwKey.LoadFromString((string)(json), (string)(password), SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkRSA);
            keyMaterial = new TElRSAKeyMaterial(cryptoProvider);
            try {
                self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                mode = keyType;
                // keyType 1 passes true and keyType 2 passes false. Any other value tries false
                // first and retries with true only if that throws, and an exception from the retry
                // goes to the caller.
                switch (mode) {
                case 1:
                    jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(true));
                    break;
                case 2:
                    jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(false));
                    break;
                default:
                    // The first failure is swallowed by the empty catch, so only the second
                    // attempt can report an error.
                    loaded = false;
                    try {
                        jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(false));
                        loaded = true;
                    } catch (Exception) {
                    }
                    if (!loaded) {
                        jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(true));
                    }
                    break;
                }
                // First load: make the owned key current.
                if (currentKey == null) {
                    currentKey = ownKey;
                }
                // The material is stored before the local reference is released below.
                currentKey.a((TElKeyMaterial)(keyMaterial));
                currentKey.ID = SBStrUtils.__Global.StrToUTF8(jwKey.KeyID);
            } finally {
                releaseRef = keyMaterial;
                sbx200jo.a(ref releaseRef);
                keyMaterial = (TElRSAKeyMaterial)(releaseRef);
            }
        } finally {
            releaseRef = jwKey;
            sbx200jo.a(ref releaseRef);
            jwKey = (SBJWCrypto.TElJWKey)(releaseRef);
        }
    }

    /// <summary>
    /// Same flow as the RSA JSON routine, for an elliptic-curve JWK. It has the same keyType
    /// handling and the same storing of the key ID.
    /// </summary>
    protected void LoadEcJsonKey(string json, int keyType) {
        sbx200be self = this;
        SBJWCrypto.TElJWKey jwKey = new SBJWCrypto.TElJWKey(null);
        TElECKeyMaterial keyMaterial;
        string password;
        bool loaded;
        int mode;
        object releaseRef;
        try {
            password = self.RequestPassword("Read password for JSON file");
            // The expected JWK type is fixed to elliptic curve here.
            jwKey.LoadFromString((string)(json), (string)(password), SBJWCrypto.TSBJWKeyUse.jwuseUnknown, SBJWCrypto.TSBJWKeyType.jwkEllipticCurve);
            keyMaterial = new TElECKeyMaterial(cryptoProvider);
            try {
                self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                mode = keyType;
                // Case 1 passes true, case 2 passes false, and any other value tries false and
                // then true.
                switch (mode) {
                case 1:
                    jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(true));
                    break;
                case 2:
                    jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(false));
                    break;
                default:
                    // The catch discards the first exception, so a failure shows only from the
                    // true attempt.
                    loaded = false;
                    try {
                        jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(false));
                        loaded = true;
                    } catch (Exception) {
                    }
                    if (!loaded) {
                        jwKey.SaveToKeyMaterial((TElKeyMaterial)(keyMaterial), (bool)(true));
                    }
                    break;
                }
                // First load: make the owned key current.
                if (currentKey == null) {
                    currentKey = ownKey;
                }
                // The material is stored before the local reference is released below.
                currentKey.a((TElKeyMaterial)(keyMaterial));
                currentKey.ID = SBStrUtils.__Global.StrToUTF8(jwKey.KeyID);
            } finally {
                releaseRef = keyMaterial;
                sbx200jo.a(ref releaseRef);
                keyMaterial = (TElECKeyMaterial)(releaseRef);
            }
        } finally {
            releaseRef = jwKey;
            sbx200jo.a(ref releaseRef);
            jwKey = (SBJWCrypto.TElJWKey)(releaseRef);
        }
    }

    /// <summary>
    /// Decodes the bytes as UTF-8 and picks a JSON routine from keyAlgorithm. A name that
    /// sbx200kj.g recognises goes to the symmetric routine, and the ids from sbx200kj.h pick the
    /// RSA or EC routine. An empty name tries RSA, EC and symmetric in that order, each attempt
    /// with its own password prompt, so a user can be asked three times before "Invalid key data"
    /// is raised.
    /// </summary>
    protected void ImportJsonKey(byte[] data, string keyAlgorithm, int keyType) {
        sbx200be self = this;
        int algorithmId;
        bool loaded;
        string json = SBStrUtils.__Global.UTF8ToStr(data);
        algorithmId = sbx200kj.g(keyAlgorithm);
        // Any result other than 32767 from sbx200kj.g sends the data to the symmetric routine. A
        // result of 32767 moves on to the public-key lookup.
        if (algorithmId != 32767) {
            self.LoadSymmetricJsonKey(json);
        } else {
            algorithmId = sbx200kj.h(keyAlgorithm);
            if (algorithmId == 29697) {
                self.LoadRsaJsonKey(json, keyType);
            } else if (algorithmId == 29701 || algorithmId == 29702 || algorithmId == 29705) {
                self.LoadEcJsonKey(json, keyType);
            } else if (SBStrUtils.__Global.StringIsEmpty(keyAlgorithm)) {
                // Each attempt's exception is caught and discarded. When all three fail, the
                // single "Invalid key data" error is what the caller sees.
                loaded = false;
                try {
                    self.LoadRsaJsonKey(json, keyType);
                    loaded = true;
                } catch (Exception) {
                }
                if (!loaded) {
                    try {
                        self.LoadEcJsonKey(json, keyType);
                        loaded = true;
                    } catch (Exception) {
                    }
                    if (!loaded) {
                        try {
                            self.LoadSymmetricJsonKey(json);
                            loaded = true;
                        } catch (Exception) {
                        }
                        if (!loaded) {
                            sbx200jo.b(1048580, "Invalid key data");
                        }
                    }
                }
            } else {
                // Raised for a non-empty name whose id is not RSA or one of the three EC ids.
                sbx200jo.b(1048580, "Unsupported key algorithm");
            }
        }
    }

    /// <summary>
    /// Loads raw bytes for a symmetric algorithm id. It first goes through the material's Load, and
    /// if that throws, it assigns the bytes directly as Key when their length passes
    /// IsValidKeyLength.
    /// </summary>
    protected void LoadSymmetricKey(int algorithm, byte[] keyData) {
        sbx200be self = this;
        // Unlike the JSON routine, the material is created with the algorithm id already set.
        TElSymmetricKeyMaterial keyMaterial = new TElSymmetricKeyMaterial(algorithm, cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            try {
                // A null keyData is passed as length 0 instead of being dereferenced. The same
                // guard appears in every binary loader below.
                keyMaterial.Load(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
            } catch (Exception) {
                // For algorithm 28677, a 16-byte array passes the length check and becomes the key
                // directly. A 20-byte array fails the check, and throw rethrows the original
                // exception from Load with its stack trace intact.
                if (self.IsValidKeyLength(algorithm, (keyData != null ? ((System.Array)(keyData)).Length : 0))) {
                    keyMaterial.Key = (byte[])(keyData);
                } else {
                    throw;
                }
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            // The material is stored before the finally block releases the local reference.
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElSymmetricKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Creates an RSA material, replays the queue, sets the passphrase from a prompt, and then
    /// loads by keyType.
    /// </summary>
    protected void LoadRsaKey(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElRSAKeyMaterial keyMaterial = new TElRSAKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            // The prompt runs before the data is looked at, so even unencrypted or public-only
            // data triggers a password request.
            keyMaterial.Passphrase = self.RequestPassword("Read password for key file");
            bool loaded;
            int mode = keyType;
            switch (mode) {
            // keyType 1 tries LoadPublic. If that throws, RawPublicKey is flipped and LoadPublic
            // is tried once more, with the second exception going to the caller. The flipped flag
            // remains on the material that is stored.
            case 1:
                loaded = false;
                try {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                    loaded = true;
                } catch (Exception) {
                }
                if (!loaded) {
                    keyMaterial.RawPublicKey = !keyMaterial.RawPublicKey;
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            // keyType 2 calls LoadSecret only, with no fallback.
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            // Any other keyType tries LoadSecret, then LoadPublic, then LoadPublic with
            // RawPublicKey flipped. Only the last attempt's exception reaches the caller.
            default:
                loaded = false;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                    loaded = true;
                } catch (Exception) {
                }
                if (!loaded) {
                    try {
                        keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                        loaded = true;
                    } catch (Exception) {
                    }
                    if (!loaded) {
                        keyMaterial.RawPublicKey = !keyMaterial.RawPublicKey;
                        keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                    }
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElRSAKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Like the RSA loader without the RawPublicKey retry: 1 loads public, 2 loads secret, and
    /// other values try secret with a fallback to public. A password is requested first.
    /// </summary>
    protected void LoadDsaKey(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElDSAKeyMaterial keyMaterial = new TElDSAKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            // As with RSA, the prompt happens before any load attempt.
            keyMaterial.Passphrase = self.RequestPassword("Read password for key file");
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // loaded starts true and the catch clears it, the opposite of the RSA loader's
                // flag handling but with the same effect: LoadPublic runs only after LoadSecret
                // threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElDSAKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Sets the curve from scheme through sbx200kj.b and then loads by keyType, with the same
    /// handling as the DSA loader. EC data gets no password prompt here.
    /// </summary>
    protected void LoadEcKey(byte[] keyData, string scheme, string schemeParams, int keyType) {
        sbx200be self = this;
        TElECKeyMaterial keyMaterial = new TElECKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            // The curve is set after the queue is replayed, so a queued Curve entry is replaced by
            // the value derived from scheme.
            keyMaterial.Curve = sbx200kj.b(scheme);
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first. If it throws, LoadPublic is attempted, and its exception goes
                // to the caller.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElECKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Same keyType handling as the DSA loader, without a passphrase or curve setup.
    /// </summary>
    protected void LoadDhKey(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElDHKeyMaterial keyMaterial = new TElDHKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first, then LoadPublic if it threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElDHKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Same keyType handling as the DH loader, for SRP material.
    /// </summary>
    protected void LoadSrpKey(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElSRPKeyMaterial keyMaterial = new TElSRPKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first, then LoadPublic if it threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElSRPKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Same keyType handling as the DH loader, for EdDSA material.
    /// </summary>
    protected void LoadEdDsaKey(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElEdDSAKeyMaterial keyMaterial = new TElEdDSAKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first, then LoadPublic if it threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElEdDSAKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Same keyType handling as the DH loader, for GOST 94 material.
    /// </summary>
    protected void LoadGost94Key(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElGOST94KeyMaterial keyMaterial = new TElGOST94KeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first, then LoadPublic if it threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElGOST94KeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Same keyType handling as the DH loader, for GOST 2001 material.
    /// </summary>
    protected void LoadGost2001Key(byte[] keyData, int keyType) {
        sbx200be self = this;
        TElGOST2001KeyMaterial keyMaterial = new TElGOST2001KeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            bool loaded;
            int mode = keyType;
            switch (mode) {
            case 1:
                keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            case 2:
                keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                break;
            default:
                // LoadSecret first, then LoadPublic if it threw.
                loaded = true;
                try {
                    keyMaterial.LoadSecret(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                } catch (Exception) {
                    loaded = false;
                }
                if (!loaded) {
                    keyMaterial.LoadPublic(keyData, 0, (keyData != null ? ((System.Array)(keyData)).Length : 0));
                }
                break;
            }
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElGOST2001KeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Takes the bytes as the HMAC key without parsing them and without a length check. The array
    /// is assigned as given.
    /// </summary>
    protected void LoadHmacKey(byte[] keyData) {
        sbx200be self = this;
        TElHMACKeyMaterial keyMaterial = new TElHMACKeyMaterial(cryptoProvider);
        try {
            self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
            // keyType is not used here, since an HMAC key has no public or secret halves.
            keyMaterial.Key = (byte[])(keyData);
            // First load: make the owned key current.
            if (currentKey == null) {
                currentKey = ownKey;
            }
            currentKey.a((TElKeyMaterial)(keyMaterial));
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElHMACKeyMaterial)(releaseRef);
        }
    }

    /// <summary>
    /// Accepts only the RSA and DSA ids from sbx200kj.h. An empty algorithm name tries RSA and then
    /// DSA, and each attempt prompts for a password, so a failing import can ask twice.
    /// </summary>
    protected void ImportPemKey(byte[] data, string keyAlgorithm, int keyType) {
        sbx200be self = this;
        int algorithmId = sbx200kj.h(keyAlgorithm);
        // The raw bytes go to the same binary loaders as ImportBinaryKey. This routine differs
        // only in which algorithms it lets through.
        if (algorithmId == 29697) {
            self.LoadRsaKey(data, keyType);
        } else if (algorithmId == 29698) {
            self.LoadDsaKey(data, keyType);
        } else if (SBStrUtils.__Global.StringIsEmpty(keyAlgorithm)) {
            bool loaded = false;
            try {
                self.LoadRsaKey(data, keyType);
                loaded = true;
            } catch (Exception) {
            }
            if (!loaded) {
                try {
                    self.LoadDsaKey(data, keyType);
                    loaded = true;
                } catch (Exception) {
                }
                if (!loaded) {
                    sbx200jo.b(1048580, "Invalid key data");
                }
            }
        } else {
            // Any other non-empty name raises here, including EC and symmetric ones.
            sbx200jo.b(1048580, "Unsupported key algorithm");
        }
    }

    /// <summary>
    /// Resolves keyAlgorithm through three lookups in turn: sbx200kj.g for symmetric ids,
    /// sbx200kj.h for public-key ids, and then sbx200kj.d or sbx200kj.e for ids routed to the HMAC
    /// loader. An empty name instead tries RSA, EC, DSA and SRP in that order.
    /// </summary>
    protected void ImportBinaryKey(byte[] data, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
        sbx200be self = this;
        if (!SBStrUtils.__Global.StringIsEmpty(keyAlgorithm)) {
            int algorithmId = sbx200kj.g(keyAlgorithm);
            // A symmetric match passes the id itself to LoadSymmetricKey, which uses it for the
            // material and for the length check.
            if (algorithmId != 32767) {
                self.LoadSymmetricKey(algorithmId, data);
            } else {
                algorithmId = sbx200kj.h(keyAlgorithm);
                if (algorithmId != 32767) {
                    // Each public-key id maps to one loader, and the three EC ids share one. An id
                    // without a case here, such as 29699, reaches the default error.
                    switch (algorithmId) {
                    case 29697:
                        self.LoadRsaKey(data, keyType);
                        break;
                    case 29698:
                        self.LoadDsaKey(data, keyType);
                        break;
                    case 29701:
                    case 29702:
                    case 29705:
                        self.LoadEcKey(data, scheme, schemeParams, keyType);
                        break;
                    case 29703:
                        self.LoadDhKey(data, keyType);
                        break;
                    case 29704:
                        self.LoadSrpKey(data, keyType);
                        break;
                    case 29707:
                        self.LoadEdDsaKey(data, keyType);
                        break;
                    case 29700:
                        self.LoadGost94Key(data, keyType);
                        break;
                    case 29706:
                        self.LoadGost2001Key(data, keyType);
                        break;
                    default:
                        sbx200jo.b(1048580, "Unsupported key algorithm");
                        break;
                    }
                } else {
                    // sbx200kj.e is tried only when sbx200kj.d returns 32767. The id found is not
                    // passed on, because LoadHmacKey takes only the bytes.
                    algorithmId = sbx200kj.d(keyAlgorithm);
                    if (algorithmId == 32767) {
                        algorithmId = sbx200kj.e(keyAlgorithm);
                    }
                    if (algorithmId != 32767) {
                        self.LoadHmacKey(data);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key algorithm");
                    }
                }
            }
        } else {
            // The trial chain covers RSA, EC, DSA and SRP only. DH, EdDSA, GOST, HMAC and
            // symmetric data need an explicit algorithm name. The RSA and DSA attempts each prompt
            // for a password, and every attempt starts from a new material.
            bool loaded = false;
            try {
                self.LoadRsaKey(data, keyType);
                loaded = true;
            } catch (Exception) {
            }
            if (!loaded) {
                try {
                    self.LoadEcKey(data, scheme, schemeParams, keyType);
                    loaded = true;
                } catch (Exception) {
                }
            }
            if (!loaded) {
                try {
                    self.LoadDsaKey(data, keyType);
                    loaded = true;
                } catch (Exception) {
                }
            }
            if (!loaded) {
                try {
                    self.LoadSrpKey(data, keyType);
                    loaded = true;
                } catch (Exception) {
                }
            }
            if (!loaded) {
                // All four attempts failed, and their exceptions were discarded.
                sbx200jo.b(1048580, "Invalid key data");
            }
        }
    }

    /// <summary>
    /// Checks a byte length against an inclusive range for each algorithm id. Ids not listed use
    /// the default range 1 to 56. For 28688, length 3 fails and lengths 4 through 56 pass. For an
    /// unlisted id, 57 fails.
    /// </summary>
    protected bool IsValidKeyLength(int algorithm, int length) {
        int minLength, maxLength;
        bool valid = true;
        minLength = 1;
        maxLength = 56;
        switch (algorithm) {
        case 28673:
            minLength = 1;
            maxLength = 32;
            break;
        case 28674:
            minLength = 8;
            maxLength = 8;
            break;
        case 28675:
            minLength = 24;
            maxLength = 24;
            break;
        case 28676:
            minLength = 1;
            maxLength = 16;
            break;
        case 28677:
            minLength = 16;
            maxLength = 16;
            break;
        case 28678:
            minLength = 24;
            maxLength = 24;
            break;
        case 28679:
            minLength = 32;
            maxLength = 32;
            break;
        case 28688:
            minLength = 4;
            maxLength = 56;
            break;
        case 28689:
            minLength = 16;
            maxLength = 32;
            break;
        case 28690:
            minLength = 16;
            maxLength = 32;
            break;
        // Two ids share the same 16-byte-only range.
        case 28691:
        case 28692:
            minLength = 16;
            maxLength = 16;
            break;
        case 28693:
            minLength = 16;
            maxLength = 32;
            break;
        // This id allows the widest range, 1 to 256 bytes.
        case 28706:
            minLength = 1;
            maxLength = 256;
            break;
        }
        // Both bounds are inclusive: a length equal to minLength or maxLength is valid.
        if (length < minLength || length > maxLength) {
            valid = false;
        }
        return valid;
    }

    /// <summary>
    /// Getter behind Key. It returns currentKey, which is null or ownKey.
    /// </summary>
    public sbx200bf g() {
        sbx200bf result = currentKey;
        return result;
    }

    /// <summary>
    /// Setter behind Key. A non-null value is handed to ownKey.j and currentKey is pointed at
    /// ownKey, so Key afterwards returns ownKey, not the object the caller passed.
    /// </summary>
    public void a(sbx200bf value) {
        // Assigning the object Key currently returns matches on identity and does nothing. This
        // avoids calling ownKey.j with ownKey as its own argument.
        if ((object)value != (object)currentKey) {
            if (value != null) {
                ownKey.j((sbx200hl)(value));
                currentKey = ownKey;
            } else {
                // Null releases the owned key and builds an empty one, leaving currentKey null.
                // Later operations see no key until something loads one.
                object releaseRef = ownKey;
                sbx200jo.a(ref releaseRef);
                ownKey = (sbx200bf)(releaseRef);
                ownKey = new sbx200bf();
                currentKey = null;
            }
        }
    }

    /// <summary>
    /// Getter behind Certificate. It returns null or ownCertificate.
    /// </summary>
    public sbx200w h() {
        sbx200w result = currentCertificate;
        return result;
    }

    /// <summary>
    /// Setter behind Certificate, with the same pattern as the Key setter: copy into the owned
    /// object through j, or release and recreate it on null.
    /// </summary>
    public void a(sbx200w value) {
        if ((object)value != (object)currentCertificate) {
            if (value != null) {
                ownCertificate.j((sbx200hl)(value));
                currentCertificate = ownCertificate;
            } else {
                object releaseRef = ownCertificate;
                sbx200jo.a(ref releaseRef);
                ownCertificate = (sbx200w)(releaseRef);
                ownCertificate = new sbx200w();
                currentCertificate = null;
            }
        }
    }

    /// <summary>
    /// Returns the curve name for an EC key, null for any other loaded key type, and "" when there
    /// is no key or no native material. A loaded RSA key, for instance, makes Scheme null rather
    /// than "".
    /// </summary>
    public string j() {
        string result = null;
        if (currentKey != null && currentKey.NativeKey != null) {
            if (currentKey.NativeKey is TElECKeyMaterial) {
                // sbx200kj.a turns the numeric Curve property back into a name.
                result = sbx200kj.a((currentKey.NativeKey as TElECKeyMaterial).Curve);
            }
        } else {
            result = "";
        }
        return result;
    }

    /// <summary>
    /// SchemeParams has no stored value and returns "".
    /// </summary>
    public string k() {
        string result = "";
        return result;
    }

    public int m() {
        int result = deriveIterations;
        return result;
    }

    /// <summary>
    /// No range check: any int is stored and later passed straight to the derivation call.
    /// </summary>
    public void a(int value) {
        deriveIterations = value;
    }

    /// <summary>
    /// Maps the stored enum to its name. Any value outside the six handled ones reads back as
    /// "Unknown".
    /// </summary>
    public string n() {
        string result;
        switch (derivationAlgorithm) {
        case TSBKeyDerivationAlgorithm.kdaPKCS5v2:
            result = "PKCS5";
            break;
        case TSBKeyDerivationAlgorithm.kdaBCrypt:
            result = "BCrypt";
            break;
        case TSBKeyDerivationAlgorithm.kdaSCrypt:
            result = "SCrypt";
            break;
        case TSBKeyDerivationAlgorithm.kdaArgon2d:
            result = "Argon2d";
            break;
        case TSBKeyDerivationAlgorithm.kdaArgon2i:
            result = "Argon2i";
            break;
        case TSBKeyDerivationAlgorithm.kdaArgon2id:
            result = "Argon2id";
            break;
        default:
            result = "Unknown";
            break;
        }
        return result;
    }

    /// <summary>
    /// Parses the name case-insensitively. "Argon2" and "Argon2id" both select Argon2id, so after
    /// setting "Argon2" the getter returns "Argon2id". Any other text raises "Invalid derivation
    /// algorithm" and keeps the previous value.
    /// </summary>
    public void c(string value) {
        if (SBStrUtils.__Global.StringEquals(value, "PKCS5", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaPKCS5v2;
        } else if (SBStrUtils.__Global.StringEquals(value, "BCrypt", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaBCrypt;
        } else if (SBStrUtils.__Global.StringEquals(value, "SCrypt", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaSCrypt;
        } else if (SBStrUtils.__Global.StringEquals(value, "Argon2", true) || SBStrUtils.__Global.StringEquals(value, "Argon2id", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaArgon2id;
        } else if (SBStrUtils.__Global.StringEquals(value, "Argon2i", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaArgon2i;
        } else if (SBStrUtils.__Global.StringEquals(value, "Argon2d", true)) {
            derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaArgon2d;
        } else {
            sbx200jo.b(1048580, "Invalid derivation algorithm");
        }
    }

    /// <summary>
    /// Turns the stored id back into a name through sbx200kj.c.
    /// </summary>
    public string o() {
        string result = sbx200kj.c(hmacAlgorithm);
        return result;
    }

    /// <summary>
    /// No validation: whatever id sbx200kj.d returns for the text is stored and later passed to the
    /// derivation routines.
    /// </summary>
    public void d(string value) {
        hmacAlgorithm = sbx200kj.d(value);
    }

    public int p() {
        int result = argon2MemoryCost;
        return result;
    }

    /// <summary>
    /// Stored without checks and used only by the non-PKCS5 branch of DeriveKey.
    /// </summary>
    public void b(int value) {
        argon2MemoryCost = value;
    }

    public int r() {
        int result = argon2Parallelism;
        return result;
    }

    /// <summary>
    /// Stored without checks and used only by the non-PKCS5 branch of DeriveKey.
    /// </summary>
    public void c(int value) {
        argon2Parallelism = value;
    }

    public string s() {
        string result = tempPath;
        return result;
    }

    /// <summary>
    /// Plain assignment, with no path check.
    /// </summary>
    public void e(string value) {
        tempPath = value;
    }

    /// <summary>
    /// The owner is kept as eventOwner only when it is an sbx200bd. With any other owner,
    /// RequestPassword returns "" without raising an event.
    /// </summary>
    public sbx200be(object owner, object options) : base(owner, options) {
        if (owner is sbx200bd) {
            eventOwner = (sbx200bd)(owner);
        }
        // Both owned objects exist from construction, while the current references start as null.
        // Key and Certificate therefore read as null until something is loaded or assigned.
        ownKey = new sbx200bf();
        currentKey = null;
        ownCertificate = new sbx200w();
        currentCertificate = null;
        cryptoProvider = null;
        // The queue is empty at construction, so nothing is replayed into the first material
        // unless a parameter is set before it.
        pendingKeyParams = new TElStringList();
        // The derivation defaults are copied from the library globals now. Later changes to those
        // globals do not reach the stored values of an existing instance.
        deriveIterations = SBSymmetricCrypto.__Global.G_DefDeriveKeyIterations;
        derivationAlgorithm = TSBKeyDerivationAlgorithm.kdaPKCS5v2;
        // The HMAC id starts at a fixed value written in hex.
        hmacAlgorithm = 0x7301;
        argon2MemoryCost = SBSymmetricCrypto.__Global.G_Argon2MemoryCost;
        argon2Parallelism = SBSymmetricCrypto.__Global.G_Argon2Parallelism;
        tempPath = "";
        sbx200k8.a().j();
    }

    /// <summary>
    /// Reads a configuration value by case-insensitive name, formatting it through an mg.a.a
    /// overload. Unknown names go to the base class.
    /// </summary>
    protected override string cb(string name) {
        sbx200be self = this;
        string result;
        if (SBStrUtils.__Global.StringEquals(name, "DeriveIterations", true)) {
            // The int is widened to long to select the numeric formatting overload.
            result = sbx200be.mg.a.a((long)self.DeriveIterations);
        } else if (SBStrUtils.__Global.StringEquals(name, "DerivationAlgorithm", true)) {
            result = sbx200be.mg.a.a(self.DerivationAlgorithm);
        } else if (SBStrUtils.__Global.StringEquals(name, "HMACAlgorithm", true)) {
            result = sbx200be.mg.a.a(self.HMACAlgorithm);
        } else if (SBStrUtils.__Global.StringEquals(name, "Argon2MemoryCost", true)) {
            result = sbx200be.mg.a.a((long)self.Argon2MemoryCost);
        } else if (SBStrUtils.__Global.StringEquals(name, "Argon2Parallelism", true)) {
            result = sbx200be.mg.a.a((long)self.Argon2Parallelism);
        } else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
            result = sbx200be.mg.a.a(self.TempPath);
        } else {
            result = base.cb(name);
        }
        return result;
    }

    /// <summary>
    /// Writes a configuration value by name. Numeric settings are parsed with the current value as
    /// the second argument, and text settings go through mg.a.b. Unknown names go to the base
    /// class.
    /// </summary>
    protected override void cc(string name, string value) {
        sbx200be self = this;
        if (SBStrUtils.__Global.StringEquals(name, "DeriveIterations", true)) {
            self.DeriveIterations = sbx200be.mg.a.a(value, self.DeriveIterations);
        } else if (SBStrUtils.__Global.StringEquals(name, "DerivationAlgorithm", true)) {
            // This goes through the validating setter, so an unrecognised algorithm name raises
            // here instead of being stored.
            self.DerivationAlgorithm = sbx200be.mg.a.b(value);
        } else if (SBStrUtils.__Global.StringEquals(name, "HMACAlgorithm", true)) {
            // This goes through the HMAC setter, which stores whatever id sbx200kj.d yields.
            self.HMACAlgorithm = sbx200be.mg.a.b(value);
        } else if (SBStrUtils.__Global.StringEquals(name, "Argon2MemoryCost", true)) {
            self.Argon2MemoryCost = sbx200be.mg.a.a(value, self.Argon2MemoryCost);
        } else if (SBStrUtils.__Global.StringEquals(name, "Argon2Parallelism", true)) {
            self.Argon2Parallelism = sbx200be.mg.a.a(value, self.Argon2Parallelism);
        } else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) {
            self.TempPath = sbx200be.mg.a.b(value);
        } else {
            base.cc(name, value);
        }
    }

    /// <summary>
    /// Passes the shared mg instance to sbx200be.b, the same call that mg.cg makes.
    /// </summary>
    public static void e() {
        b((sbx200t.lj)sbx200be.mg.a);
    }

    /// <summary>
    /// Passes the shared mg instance to sbx200be.a, the same call that mg.ch makes.
    /// </summary>
    public static void c() {
        a((sbx200t.lj)sbx200be.mg.a);
    }

    /// <summary>
    /// Protected wrapper over m and a(int). The configuration methods cb and cc reach the setting
    /// through this property.
    /// </summary>
    [sbx200ji]
    protected int DeriveIterations {
        get {
            sbx200be self = this;
            return self.m();
        }
        
        set {
            sbx200be self = this;
            self.a(value);
        }
    }

    /// <summary>
    /// Protected wrapper over n and c(string). Its setter raises for unknown names.
    /// </summary>
    [sbx200ji]
    protected string DerivationAlgorithm {
        get {
            sbx200be self = this;
            return self.n();
        }
        
        set {
            sbx200be self = this;
            self.c(value);
        }
    }

    /// <summary>
    /// Protected wrapper over o and d(string), converting between the HMAC name and its stored id.
    /// </summary>
    [sbx200ji]
    protected string HMACAlgorithm {
        get {
            sbx200be self = this;
            return self.o();
        }
        
        set {
            sbx200be self = this;
            self.d(value);
        }
    }

    /// <summary>
    /// Protected wrapper over p and b(int).
    /// </summary>
    [sbx200ji]
    protected int Argon2MemoryCost {
        get {
            sbx200be self = this;
            return self.p();
        }
        
        set {
            sbx200be self = this;
            self.b(value);
        }
    }

    /// <summary>
    /// Protected wrapper over r and c(int).
    /// </summary>
    [sbx200ji]
    protected int Argon2Parallelism {
        get {
            sbx200be self = this;
            return self.r();
        }
        
        set {
            sbx200be self = this;
            self.c(value);
        }
    }

    /// <summary>
    /// Protected wrapper over s and e(string).
    /// </summary>
    [sbx200ji]
    protected string TempPath {
        get {
            sbx200be self = this;
            return self.s();
        }
        
        set {
            sbx200be self = this;
            self.e(value);
        }
    }

    /// <summary>
    /// Releases ownKey, ownCertificate and the parameter queue through sbx200jo.a, storing back
    /// whatever that call leaves, and then runs the base class teardown.
    /// </summary>
    public override void cj() {
        object releaseRef = ownKey;
        sbx200jo.a(ref releaseRef);
        ownKey = (sbx200bf)(releaseRef);
        releaseRef = ownCertificate;
        sbx200jo.a(ref releaseRef);
        ownCertificate = (sbx200w)(releaseRef);
        releaseRef = pendingKeyParams;
        sbx200jo.a(ref releaseRef);
        pendingKeyParams = (TElStringList)(releaseRef);
        base.cj();
    }

    /// <summary>
    /// Creates a new key of the named algorithm and stores it in currentKey. The material is chosen
    /// like in ImportBinaryKey: symmetric ids first, then public-key ids, then the HMAC lookups.
    /// Every generation failure is handed to sbx200ki.a with a fixed message.
    /// </summary>
    [sbx200jg("Generate")]
    public void a(string keyAlgorithm, string scheme, string schemeParams, int keyBits) {
        sbx200be self = this;
        TElKeyMaterial keyMaterial = null;
        int algorithmId;
        byte[] keyBytes = null;
        // currentKey is pointed at ownKey before anything else, so even a failed or unsupported
        // generation leaves Key non-null.
        if (currentKey == null) {
            currentKey = ownKey;
        }
        algorithmId = sbx200kj.g(keyAlgorithm);
        if (algorithmId != 32767) {
            // The symmetric material is created without an algorithm id, which is assigned just
            // before Generate below.
            keyMaterial = new TElSymmetricKeyMaterial(cryptoProvider);
            try {
                // The queue is replayed before the algorithm is set and the key generated.
                self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                try {
                    (keyMaterial as TElSymmetricKeyMaterial).Algorithm = algorithmId;
                    // keyBits is passed unchanged. Just before this line, the algorithm id found
                    // by sbx200kj.g is put on the material.
                    keyMaterial.Generate(keyBits);
                    // The generated material goes into the owned key before the finally block
                    // releases the local reference.
                    currentKey.a(keyMaterial);
                } catch (Exception ex) {
                    // The exception goes to sbx200ki.a together with a fixed message instead of
                    // propagating directly.
                    sbx200ki.a(ex, "Failed to generate a key");
                }
            } finally {
                object releaseRef = keyMaterial;
                sbx200jo.a(ref releaseRef);
                keyMaterial = (TElKeyMaterial)(releaseRef);
            }
        } else {
            algorithmId = sbx200kj.h(keyAlgorithm);
            if (algorithmId != 32767) {
                // Each public-key id builds one material class, and the three EC ids share the EC
                // class.
                switch (algorithmId) {
                case 29697:
                    keyMaterial = new TElRSAKeyMaterial(cryptoProvider);
                    break;
                case 29698:
                    keyMaterial = new TElDSAKeyMaterial(cryptoProvider);
                    break;
                case 29699:
                    keyMaterial = new TElElGamalKeyMaterial(cryptoProvider);
                    break;
                case 29701:
                case 29702:
                case 29705:
                    // For EC the curve is set from scheme before the queue is replayed at the
                    // generation step, so a queued Curve entry overrides the scheme here. This is
                    // the opposite of LoadEcKey.
                    keyMaterial = new TElECKeyMaterial(cryptoProvider);
                    (keyMaterial as TElECKeyMaterial).Curve = sbx200kj.b(scheme);
                    break;
                case 29703:
                    keyMaterial = new TElDHKeyMaterial(cryptoProvider);
                    break;
                case 29704:
                    keyMaterial = new TElSRPKeyMaterial(cryptoProvider);
                    break;
                case 29707:
                    keyMaterial = new TElEdDSAKeyMaterial(cryptoProvider);
                    break;
                case 29700:
                    keyMaterial = new TElGOST94KeyMaterial(cryptoProvider);
                    break;
                case 29706:
                    keyMaterial = new TElGOST2001KeyMaterial(cryptoProvider);
                    break;
                default:
                    break;
                }
                try {
                    // Queued parameters apply to every public-key type before generation.
                    self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                    try {
                        // The meaning of keyBits is left to each material's Generate.
                        keyMaterial.Generate(keyBits);
                        currentKey.a(keyMaterial);
                    } catch (Exception ex) {
                        sbx200ki.a(ex, "Failed to generate a key");
                    }
                } finally {
                    object releaseRef = keyMaterial;
                    sbx200jo.a(ref releaseRef);
                    keyMaterial = (TElKeyMaterial)(releaseRef);
                }
            } else {
                // Same two-step HMAC lookup as ImportBinaryKey: sbx200kj.d, then sbx200kj.e when
                // that yields 32767.
                algorithmId = sbx200kj.d(keyAlgorithm);
                if (algorithmId == 32767) {
                    algorithmId = sbx200kj.e(keyAlgorithm);
                }
                if (algorithmId != 32767) {
                    keyMaterial = new TElHMACKeyMaterial(cryptoProvider);
                    try {
                        self.ApplyPendingKeyParams((TElKeyMaterial)(keyMaterial));
                        try {
                            // sbx200jo.a sizes the buffer from keyBits, and the whole buffer is
                            // then filled with random bytes before becoming the HMAC key.
                            keyBytes = sbx200jo.a(keyBytes, keyBits);
                            SBRandom.__Global.SBRndGenerate(keyBytes, 0, (keyBytes != null ? ((System.Array)(keyBytes)).Length : 0));
                            (keyMaterial as TElHMACKeyMaterial).Key = (byte[])(keyBytes);
                            // The HMAC material goes into the owned key, and the material is
                            // released in the finally block below.
                            currentKey.a(keyMaterial);
                        } catch (Exception ex) {
                            sbx200ki.a(ex, "Failed to generate a key");
                        }
                    } finally {
                        object releaseRef = keyMaterial;
                        sbx200jo.a(ref releaseRef);
                        keyMaterial = (TElKeyMaterial)(releaseRef);
                    }
                } else {
                    // None of the three lookups recognised the name. currentKey was already
                    // pointed at ownKey above.
                    sbx200jo.b(1048580, "Unsupported key algorithm");
                }
            }
        }
    }

    /// <summary>
    /// Derives a symmetric key from a password and a salt string and stores it in currentKey. The
    /// salt is encoded as UTF-8. PKCS5 goes through the material's own DeriveKey, and every other
    /// algorithm goes through DeriveKeyMaterial with this instance's Argon2 settings.
    /// </summary>
    [sbx200jg("DeriveKey")]
    public void a(int keyBits, string password, string salt) {
        // currentKey is made non-null before derivation, so Key is set even if derivation fails.
        if (currentKey == null) {
            currentKey = ownKey;
        }
        TElSymmetricKeyMaterial keyMaterial;
        byte[] saltBytes = SBStrUtils.__Global.StrToUTF8(salt);
        keyMaterial = new TElSymmetricKeyMaterial(cryptoProvider);
        try {
            try {
                // Both paths receive keyBits, the password, the salt bytes, the iteration count
                // and the HMAC id. Only the second path also receives the algorithm enum.
                if (derivationAlgorithm == TSBKeyDerivationAlgorithm.kdaPKCS5v2) {
                    keyMaterial.DeriveKey(keyBits, password, saltBytes, deriveIterations, hmacAlgorithm);
                } else {
                    // The Argon2 cost and parallelism are library globals, not arguments. This
                    // instance's values are swapped in around the call, and the saved values are
                    // put back in the finally block even when derivation throws. The swap happens
                    // for every non-PKCS5 algorithm, not only the Argon2 ones.
                    int savedMemoryCost = SBSymmetricCrypto.__Global.G_Argon2MemoryCost;
                    int savedParallelism = SBSymmetricCrypto.__Global.G_Argon2Parallelism;
                    SBSymmetricCrypto.__Global.G_Argon2MemoryCost = argon2MemoryCost;
                    SBSymmetricCrypto.__Global.G_Argon2Parallelism = argon2Parallelism;
                    try {
                        // The derived bytes become the material's Key directly.
                        keyMaterial.Key = (byte[])(TElSymmetricKeyMaterial.MetaClass.Instance.DeriveKeyMaterial(keyBits, password, saltBytes, deriveIterations, derivationAlgorithm, hmacAlgorithm));
                    } finally {
                        SBSymmetricCrypto.__Global.G_Argon2MemoryCost = savedMemoryCost;
                        SBSymmetricCrypto.__Global.G_Argon2Parallelism = savedParallelism;
                    }
                }
                // Runs only when derivation succeeded. Otherwise the catch below reports the
                // error.
                currentKey.a((TElKeyMaterial)(keyMaterial));
            } catch (Exception ex) {
                // Derivation failures are reported through sbx200ki.a with the same message as
                // Generate uses.
                sbx200ki.a(ex, "Failed to generate a key");
            }
        } finally {
            object releaseRef = keyMaterial;
            sbx200jo.a(ref releaseRef);
            keyMaterial = (TElSymmetricKeyMaterial)(releaseRef);
            // The salt bytes are released after the material, on success and on failure.
            SBUtils.__Global.ReleaseArray(ref saltBytes);
        }
    }

    /// <summary>
    /// Serialises currentKey to bytes. keyType picks public or secret output, and format picks the
    /// encoding: 4 is a JWK string as UTF-8, 3 is PEM for RSA or DSA, and any other value gives raw
    /// symmetric or HMAC bytes or the material's own SavePublic or SaveSecret output.
    /// </summary>
    [sbx200jg("ExportBytes")]
    public byte[] b(int format, int keyType) {
        byte[] result = default(byte[]);
        sbx200be self = this;
        SBJWCrypto.TElJWKey jwKey;
        string password;
        byte[] buffer = null;
        // Without a key or native material, the method raises "No key provided" and the result
        // stays null.
        if (currentKey != null && currentKey.NativeKey != null) {
            int size;
            bool exportPublic = false;
            int mode = keyType;
            // keyType 1 demands a public part and 2 a private or symmetric part, raising
            // otherwise. Any other value exports public whenever the key reports one, so a key
            // pair gives its public half unless 2 is requested.
            switch (mode) {
            case 1:
                if (currentKey.Public) {
                    exportPublic = true;
                } else {
                    // These checks run before the try block, so their errors escape directly
                    // instead of going through sbx200ki.a.
                    sbx200jo.b(1048578, "No public key is available");
                }
                break;
            case 2:
                if (currentKey.Private || currentKey.Symmetric) {
                    exportPublic = false;
                } else {
                    sbx200jo.b(1048578, "No secret key is available");
                }
                break;
            default:
                if (currentKey.Public) {
                    exportPublic = true;
                } else {
                    exportPublic = false;
                }
                break;
            }
            try {
                mode = format;
                if (mode == 4) {
                    // JWK output: the key is copied into a new JWK object, which is released in
                    // the finally block.
                    jwKey = new SBJWCrypto.TElJWKey(null);
                    try {
                        jwKey.LoadFromKeyMaterial(currentKey.NativeKey);
                        // The password is requested after the key has been loaded into the JWK.
                        // The third SaveToString argument is fixed to false.
                        password = self.RequestPassword("Write password for JSON file");
                        result = SBStrUtils.__Global.StrToUTF8(jwKey.SaveToString((string)(password), (bool)(exportPublic), (bool)(false)));
                    } finally {
                        object releaseRef = jwKey;
                        sbx200jo.a(ref releaseRef);
                        jwKey = (SBJWCrypto.TElJWKey)(releaseRef);
                    }
                } else if (mode == 3) {
                    // PEMEncode is switched on only for this call and reset in the finally block,
                    // so later exports of the same material are not PEM-encoded. The passphrase
                    // set here stays on the material afterwards.
                    if (currentKey.NativeKey is TElRSAKeyMaterial) {
                        try {
                            (currentKey.NativeKey as TElRSAKeyMaterial).PEMEncode = true;
                            (currentKey.NativeKey as TElRSAKeyMaterial).Passphrase = self.RequestPassword("Write password for PEM file");
                            // exportPublic comes from the keyType switch above.
                            if (!exportPublic) {
                                result = (currentKey.NativeKey as TElRSAKeyMaterial).SaveSecret();
                            } else {
                                result = (currentKey.NativeKey as TElRSAKeyMaterial).SavePublic();
                            }
                        } finally {
                            (currentKey.NativeKey as TElRSAKeyMaterial).PEMEncode = false;
                        }
                    } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                        // The DSA branch follows the same PEMEncode set-and-reset pattern as RSA.
                        try {
                            (currentKey.NativeKey as TElDSAKeyMaterial).PEMEncode = true;
                            (currentKey.NativeKey as TElDSAKeyMaterial).Passphrase = self.RequestPassword("Write password for PEM file");
                            if (!exportPublic) {
                                result = (currentKey.NativeKey as TElDSAKeyMaterial).SaveSecret();
                            } else {
                                result = (currentKey.NativeKey as TElDSAKeyMaterial).SavePublic();
                            }
                        } finally {
                            (currentKey.NativeKey as TElDSAKeyMaterial).PEMEncode = false;
                        }
                    } else {
                        // Only RSA and DSA have a PEM path. This raise is inside the try block, so
                        // it also goes through sbx200ki.a.
                        sbx200jo.b(1048580, "Unsupported key file format");
                    }
                } else {
                    // HMAC is tested before symmetric. Its bytes come directly from the Key
                    // property, while the symmetric branch returns a CloneArray copy of its
                    // buffer.
                    if (currentKey.NativeKey is TElHMACKeyMaterial) {
                        result = (currentKey.NativeKey as TElHMACKeyMaterial).Key;
                    } else if (currentKey.NativeKey is TElSymmetricKeyMaterial) {
                        // Save runs twice: first with an empty buffer and size 0 so that it
                        // reports the size it needs, then into a buffer of that length. If the
                        // first call reports 32, the buffer is set to 32 bytes and the second call
                        // fills it.
                        size = 0;
                        (currentKey.NativeKey as TElSymmetricKeyMaterial).Save(ref buffer, 0, ref size);
                        SBUtils.__Global.SetLength(ref buffer, size);
                        (currentKey.NativeKey as TElSymmetricKeyMaterial).Save(ref buffer, 0, ref size);
                        result = SBUtils.__Global.CloneArray(buffer);
                    } else {
                        // Only RSA and DSA get a DER passphrase prompt here. Other public-key
                        // types are saved without a prompt.
                        if (currentKey.NativeKey is TElRSAKeyMaterial) {
                            (currentKey.NativeKey as TElRSAKeyMaterial).Passphrase = self.RequestPassword("Write password for DER file");
                        } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                            (currentKey.NativeKey as TElDSAKeyMaterial).Passphrase = self.RequestPassword("Write password for DER file");
                        }
                        // exportPublic picks SavePublic or SaveSecret on the common public-key
                        // base type.
                        if (!exportPublic) {
                            result = (currentKey.NativeKey as TElPublicKeyMaterial).SaveSecret();
                        } else {
                            result = (currentKey.NativeKey as TElPublicKeyMaterial).SavePublic();
                        }
                    }
                }
            } catch (Exception ex) {
                // Any export failure inside the try block, including the unsupported-format raise,
                // is reported through sbx200ki.a.
                sbx200ki.a(ex, "Failed to export a key");
            }
        } else {
            // Raised outside the try block when there is no key to export.
            sbx200jo.b(1048578, "No key provided");
        }
        return result;
    }

    /// <summary>
    /// Gets a stream for the file name from sbx200jo.n, writes to it through ExportToStream, and
    /// releases the stream in the finally block even if the export fails.
    /// </summary>
    [sbx200jg("ExportToFile")]
    public void a(string fileName, int format, int keyType) {
        sbx200be self = this;
        Stream stream = sbx200jo.n(fileName);
        try {
            self.a(stream, format, keyType);
        } finally {
            object releaseRef = stream;
            sbx200jo.a(ref releaseRef);
            stream = (Stream)(releaseRef);
        }
    }

    /// <summary>
    /// Stream version of ExportBytes, with the same keyType checks and format choice, writing into
    /// the caller's stream. The stream itself is not released here.
    /// </summary>
    [sbx200jg("ExportToStream")]
    public void a(Stream stream, int format, int keyType) {
        sbx200be self = this;
        // The no-key error is raised outside the try block, as in ExportBytes.
        if (currentKey != null && currentKey.NativeKey != null) {
            SBJWCrypto.TElJWKey jwKey;
            Stream output;
            string password;
            bool exportPublic = false;
            int mode = keyType;
            // Same keyType rules as ExportBytes: 1 requires public, 2 requires private or
            // symmetric, and other values prefer public.
            switch (mode) {
            case 1:
                if (currentKey.Public) {
                    exportPublic = true;
                } else {
                    sbx200jo.b(1048578, "No public key is available");
                }
                break;
            case 2:
                if (currentKey.Private || currentKey.Symmetric) {
                    exportPublic = false;
                } else {
                    sbx200jo.b(1048578, "No secret key is available");
                }
                break;
            default:
                if (currentKey.Public) {
                    exportPublic = true;
                } else {
                    exportPublic = false;
                }
                break;
            }
            try {
                mode = format;
                // JWK output is built as a string and written to the stream as UTF-8 bytes.
                if (mode == 4) {
                    jwKey = new SBJWCrypto.TElJWKey(null);
                    try {
                        jwKey.LoadFromKeyMaterial(currentKey.NativeKey);
                        // output only aliases stream, and the empty finally leaves the stream open
                        // for the caller.
                        output = stream;
                        try {
                            password = self.RequestPassword("Write password for JSON file");
                            // The password prompt comes after the key has been loaded into the
                            // JWK, as in ExportBytes.
                            SBStreams.__Global.StreamWrite(output, SBStrUtils.__Global.StrToUTF8(jwKey.SaveToString((string)(password), (bool)(exportPublic), (bool)(false))));
                        } finally {
                        }
                    } finally {
                        object releaseRef = jwKey;
                        sbx200jo.a(ref releaseRef);
                        jwKey = (SBJWCrypto.TElJWKey)(releaseRef);
                    }
                } else if (mode == 3) {
                    // PEM output for RSA, with PEMEncode reset in the finally block so later
                    // exports are not affected.
                    if (currentKey.NativeKey is TElRSAKeyMaterial) {
                        try {
                            (currentKey.NativeKey as TElRSAKeyMaterial).PEMEncode = true;
                            (currentKey.NativeKey as TElRSAKeyMaterial).Passphrase = self.RequestPassword("Write password for PEM file");
                            // The material writes directly into the caller's stream.
                            if (!exportPublic) {
                                (currentKey.NativeKey as TElRSAKeyMaterial).SaveSecret(stream);
                            } else {
                                (currentKey.NativeKey as TElRSAKeyMaterial).SavePublic(stream);
                            }
                        } finally {
                            (currentKey.NativeKey as TElRSAKeyMaterial).PEMEncode = false;
                        }
                    } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                        try {
                            (currentKey.NativeKey as TElDSAKeyMaterial).PEMEncode = true;
                            (currentKey.NativeKey as TElDSAKeyMaterial).Passphrase = self.RequestPassword("Write password for PEM file");
                            if (!exportPublic) {
                                (currentKey.NativeKey as TElDSAKeyMaterial).SaveSecret(stream);
                            } else {
                                (currentKey.NativeKey as TElDSAKeyMaterial).SavePublic(stream);
                            }
                        } finally {
                            (currentKey.NativeKey as TElDSAKeyMaterial).PEMEncode = false;
                        }
                    } else {
                        sbx200jo.b(1048580, "Unsupported key file format");
                    }
                } else {
                    // HMAC writes its raw Key bytes to the stream. Symmetric material writes
                    // itself through Save(stream), so no size pass is needed as in ExportBytes.
                    if (currentKey.NativeKey is TElHMACKeyMaterial) {
                        output = stream;
                        try {
                            SBStreams.__Global.StreamWrite(output, (currentKey.NativeKey as TElHMACKeyMaterial).Key);
                        } finally {
                        }
                    } else if (currentKey.NativeKey is TElSymmetricKeyMaterial) {
                        (currentKey.NativeKey as TElSymmetricKeyMaterial).Save(stream);
                    } else {
                        // Only RSA and DSA get a DER passphrase prompt before saving.
                        if (currentKey.NativeKey is TElRSAKeyMaterial) {
                            (currentKey.NativeKey as TElRSAKeyMaterial).Passphrase = self.RequestPassword("Write password for DER file");
                        } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                            (currentKey.NativeKey as TElDSAKeyMaterial).Passphrase = self.RequestPassword("Write password for DER file");
                        }
                        // Other public-key types write their public or secret form directly into
                        // the stream.
                        if (!exportPublic) {
                            (currentKey.NativeKey as TElPublicKeyMaterial).SaveSecret(stream);
                        } else {
                            (currentKey.NativeKey as TElPublicKeyMaterial).SavePublic(stream);
                        }
                    }
                }
            } catch (Exception ex) {
                // Failures inside the try block are reported through sbx200ki.a.
                sbx200ki.a(ex, "Failed to export a key");
            }
        } else {
            // Raised when no key is loaded.
            sbx200jo.b(1048578, "No key provided");
        }
    }

    /// <summary>
    /// Copies the current key into the certificate's existing key material through Assign. A key is
    /// checked first, then a certificate with key material, and each missing piece raises its own
    /// error.
    /// </summary>
    [sbx200jg("ExportToCert")]
    public void z() {
        if (currentKey != null && currentKey.NativeKey != null) {
            if (currentCertificate != null && currentCertificate.NativeCertificate != null && currentCertificate.NativeCertificate.KeyMaterial != null) {
                try {
                    // Assign changes the certificate's material in place. The certificate object
                    // itself is not replaced.
                    currentCertificate.NativeCertificate.KeyMaterial.Assign(currentKey.NativeKey);
                } catch (Exception ex) {
                    sbx200ki.a(ex, "Failed to export a key");
                }
            } else {
                sbx200jo.b(1048578, "No certificate provided");
            }
        } else {
            sbx200jo.b(1048578, "No key provided");
        }
    }

    /// <summary>
    /// Entry point for all imports. Format 4 goes to the JSON routine, 3 to the RSA/DSA routine and
    /// 2 to the binary routine, each with failures wrapped by sbx200ki.a. Any other format tries
    /// binary and then JSON, discarding both exceptions, and raises "Invalid key data" if neither
    /// works.
    /// </summary>
    [sbx200jg("ImportBytes")]
    public void a(byte[] data, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
        sbx200be self = this;
        bool loaded;
        switch (format) {
        case 4:
            try {
                self.ImportJsonKey(data, keyAlgorithm, keyType);
            } catch (Exception ex) {
                sbx200ki.a(ex, "Failed to import a key");
            }
            break;
        case 3:
            try {
                self.ImportPemKey(data, keyAlgorithm, keyType);
            } catch (Exception ex) {
                sbx200ki.a(ex, "Failed to import a key");
            }
            break;
        case 2:
            try {
                self.ImportBinaryKey(data, keyAlgorithm, scheme, schemeParams, keyType);
            } catch (Exception ex) {
                sbx200ki.a(ex, "Failed to import a key");
            }
            break;
        default:
            // With an empty algorithm name, this path can run the whole binary trial chain and
            // then the JSON one, so a single call can prompt the user several times.
            loaded = false;
            try {
                self.ImportBinaryKey(data, keyAlgorithm, scheme, schemeParams, keyType);
                loaded = true;
            } catch (Exception) {
            }
            if (!loaded) {
                try {
                    self.ImportJsonKey(data, keyAlgorithm, keyType);
                    loaded = true;
                } catch (Exception) {
                }
            }
            if (!loaded) {
                // This error is raised directly, not through sbx200ki.a.
                sbx200jo.b(1048580, "Invalid key data");
            }
            break;
        }
    }

    /// <summary>
    /// Gets a stream for the file name from sbx200jo.o, imports from it, and releases the stream in
    /// the finally block even when import fails.
    /// </summary>
    [sbx200jg("ImportFromFile")]
    public void a(string fileName, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
        sbx200be self = this;
        Stream stream = sbx200jo.o(fileName);
        try {
            self.a(stream, format, keyAlgorithm, scheme, schemeParams, keyType);
        } finally {
            object releaseRef = stream;
            sbx200jo.a(ref releaseRef);
            stream = (Stream)(releaseRef);
        }
    }

    /// <summary>
    /// Reads everything from the stream's current position to its end into memory and imports it as
    /// bytes with the same arguments.
    /// </summary>
    [sbx200jg("ImportFromStream")]
    public void a(Stream stream, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
        sbx200be self = this;
        Stream input = stream;
        byte[] data;
        try {
            data = SBStreams.__Global.StreamReadAllFromCurrentPosition(input);
        } finally {
        }
        self.a(data, format, keyAlgorithm, scheme, schemeParams, keyType);
    }

    /// <summary>
    /// Makes ownKey current first, then stores the certificate's key material in it. A missing
    /// certificate raises but still leaves Key non-null because of that first step.
    /// </summary>
    [sbx200jg("ImportFromCert")]
    public void aa() {
        if (currentKey == null) {
            currentKey = ownKey;
        }
        if (currentCertificate != null && currentCertificate.NativeCertificate != null && currentCertificate.NativeCertificate.KeyMaterial != null) {
            try {
                // The certificate's material is passed to currentKey.a, the same call the loaders
                // use.
                currentKey.a((TElKeyMaterial)(currentCertificate.NativeCertificate.KeyMaterial));
            } catch (Exception ex) {
                sbx200ki.a(ex, "Failed to import a key");
            }
        } else {
            sbx200jo.b(1048578, "No certificate provided");
        }
    }

    /// <summary>
    /// Returns a key parameter as raw bytes. Handle, PubHandle and Label are tested before the type
    /// dispatch, so they work for any material: they read provider key properties from CryptoKey,
    /// or return sbx200jo.h() when there is no CryptoKey.
    /// </summary>
    [sbx200jg("GetKeyParam")]
    public byte[] i(string name) {
        byte[] result = default(byte[]);
        if (currentKey != null && currentKey.NativeKey != null) {
            if (SBStrUtils.__Global.StringEquals(name, "Handle", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    // The property is read with an empty array as the second argument to
                    // GetKeyProp.
                    result = currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray());
                } else {
                    result = sbx200jo.h();
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "PubHandle", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    result = currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray());
                } else {
                    result = sbx200jo.h();
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "Label", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    result = currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBUtils.__Global.EmptyArray());
                } else {
                    result = sbx200jo.h();
                }
            } else if (currentKey.NativeKey is TElPublicKeyMaterial) {
                // The RSA branch exposes only the modulus and the two exponents. The numeric RSA
                // settings are available through GetKeyParamStr.
                if (currentKey.NativeKey is TElRSAKeyMaterial) {
                    if (SBStrUtils.__Global.StringEquals(name, "PublicModulus", true)) {
                        result = (currentKey.NativeKey as TElRSAKeyMaterial).PublicModulus;
                    } else if (SBStrUtils.__Global.StringEquals(name, "PublicExponent", true)) {
                        result = (currentKey.NativeKey as TElRSAKeyMaterial).PublicExponent;
                    } else if (SBStrUtils.__Global.StringEquals(name, "PrivateExponent", true)) {
                        result = (currentKey.NativeKey as TElRSAKeyMaterial).PrivateExponent;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                    // DSA exposes the same five values that SetKeyParam can write.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = (currentKey.NativeKey as TElDSAKeyMaterial).P;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = (currentKey.NativeKey as TElDSAKeyMaterial).Q;
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = (currentKey.NativeKey as TElDSAKeyMaterial).G;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = (currentKey.NativeKey as TElDSAKeyMaterial).Y;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElDSAKeyMaterial).X;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElECKeyMaterial) {
                    // EC exposes the byte-valued curve and point data. Numeric EC settings such as
                    // FieldType or Curve are only available as text through GetKeyParamStr.
                    if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).D;
                    } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).N;
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).A;
                    } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).B;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).X;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).Y;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).Q;
                    } else if (SBStrUtils.__Global.StringEquals(name, "QX", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).QX;
                    } else if (SBStrUtils.__Global.StringEquals(name, "QY", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).QY;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Base", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).Base;
                    } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).P;
                    } else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).CurveOID;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Seed", true)) {
                        result = (currentKey.NativeKey as TElECKeyMaterial).Seed;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElDHKeyMaterial) {
                    // DH exposes the group values, both key halves and the peer value.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = (currentKey.NativeKey as TElDHKeyMaterial).P;
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = (currentKey.NativeKey as TElDHKeyMaterial).G;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElDHKeyMaterial).X;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = (currentKey.NativeKey as TElDHKeyMaterial).Y;
                    } else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true)) {
                        result = (currentKey.NativeKey as TElDHKeyMaterial).PeerY;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElElGamalKeyMaterial) {
                    // ElGamal exposes its group values and both key halves.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = (currentKey.NativeKey as TElElGamalKeyMaterial).P;
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = (currentKey.NativeKey as TElElGamalKeyMaterial).G;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElElGamalKeyMaterial).X;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = (currentKey.NativeKey as TElElGamalKeyMaterial).Y;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElSRPKeyMaterial) {
                    // SRP values are readable here even though SetKeyParam rejects every SRP name.
                    if (SBStrUtils.__Global.StringEquals(name, "Salt", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).Salt;
                    } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).N;
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).G;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).X;
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).A;
                    } else if (SBStrUtils.__Global.StringEquals(name, "A_small", true) || SBStrUtils.__Global.StringEquals(name, "Asmall", true)) {
                        // Two spellings are accepted for this value and for the matching B value
                        // below.
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).A_small;
                    } else if (SBStrUtils.__Global.StringEquals(name, "K", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).K;
                    } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).B;
                    } else if (SBStrUtils.__Global.StringEquals(name, "B_small", true) || SBStrUtils.__Global.StringEquals(name, "Bsmall", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).B_small;
                    } else if (SBStrUtils.__Global.StringEquals(name, "V", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).V;
                    } else if (SBStrUtils.__Global.StringEquals(name, "U", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).U;
                    } else if (SBStrUtils.__Global.StringEquals(name, "S", true)) {
                        result = (currentKey.NativeKey as TElSRPKeyMaterial).S;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElEdDSAKeyMaterial) {
                    // EdDSA exposes its public and secret shares.
                    if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true)) {
                        result = (currentKey.NativeKey as TElEdDSAKeyMaterial).PublicShare;
                    } else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true)) {
                        result = (currentKey.NativeKey as TElEdDSAKeyMaterial).SecretShare;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST94KeyMaterial) {
                    // GOST 94 exposes A as well, which SetKeyMaterialParam has no branch for.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).P;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).Q;
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).A;
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).Y;
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).X;
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).ParamSet;
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).DigestParamSet;
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST94KeyMaterial).EncryptionParamSet;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST2001KeyMaterial) {
                    // GOST 2001 exposes the key values and the three parameter sets.
                    if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = (currentKey.NativeKey as TElGOST2001KeyMaterial).Q;
                    } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        result = (currentKey.NativeKey as TElGOST2001KeyMaterial).D;
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST2001KeyMaterial).ParamSet;
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST2001KeyMaterial).DigestParamSet;
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        result = (currentKey.NativeKey as TElGOST2001KeyMaterial).EncryptionParamSet;
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else {
                    // Reached for public-key materials of any other subclass.
                    sbx200jo.b(1048578, "Unsupported key type");
                }
            } else if (currentKey.NativeKey is TElSymmetricKeyMaterial) {
                // Symmetric materials expose only IV.
                if (SBStrUtils.__Global.StringEquals(name, "IV", true)) {
                    result = (currentKey.NativeKey as TElSymmetricKeyMaterial).IV;
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (currentKey.NativeKey is TElHMACKeyMaterial) {
                // HMAC materials expose only Nonce.
                if (SBStrUtils.__Global.StringEquals(name, "Nonce", true)) {
                    result = (currentKey.NativeKey as TElHMACKeyMaterial).Nonce;
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else {
                // Reached for a material that is neither public-key, symmetric nor HMAC. This
                // raise uses a different code from the type errors above.
                sbx200jo.b(1048577, "Unsupported key parameter");
            }
        } else {
            // Without a loaded key nothing is read, and the method raises.
            sbx200jo.b(1048578, "No key provided");
        }
        return result;
    }

    /// <summary>
    /// Sets a byte-valued parameter on the loaded material, copying the array with CloneArray so
    /// later changes to the caller's array do not reach the key. With no key loaded, the bytes are
    /// turned into text by mg.a.a and queued, and the next material created receives them with
    /// unknown names ignored.
    /// </summary>
    [sbx200jg("SetKeyParam")]
    public void a(string name, byte[] value) {
        if (currentKey != null && currentKey.NativeKey != null) {
            if (currentKey.NativeKey is TElPublicKeyMaterial) {
                if (currentKey.NativeKey is TElRSAKeyMaterial) {
                    // RSA accepts no byte parameter here, so every name raises. RSA settings can
                    // be given as text through SetKeyParamStr.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                    // DSA accepts P, Q, G, Y and X, each stored as a copy of the array.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        (currentKey.NativeKey as TElDSAKeyMaterial).P = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        (currentKey.NativeKey as TElDSAKeyMaterial).Q = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        (currentKey.NativeKey as TElDSAKeyMaterial).G = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        (currentKey.NativeKey as TElDSAKeyMaterial).Y = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        (currentKey.NativeKey as TElDSAKeyMaterial).X = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElECKeyMaterial) {
                    // EC accepts the same byte names that GetKeyParam reads for EC.
                    if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).D = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).N = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).A = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).B = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).X = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).Y = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).Q = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "QX", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).QX = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "QY", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).QY = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Base", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).Base = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).P = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).CurveOID = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Seed", true)) {
                        (currentKey.NativeKey as TElECKeyMaterial).Seed = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElDHKeyMaterial) {
                    // DH accepts the same five names that GetKeyParam reads, but not
                    // PreserveGroupParameters.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        (currentKey.NativeKey as TElDHKeyMaterial).P = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        (currentKey.NativeKey as TElDHKeyMaterial).G = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        (currentKey.NativeKey as TElDHKeyMaterial).X = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        (currentKey.NativeKey as TElDHKeyMaterial).Y = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true)) {
                        (currentKey.NativeKey as TElDHKeyMaterial).PeerY = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElElGamalKeyMaterial) {
                    // ElGamal accepts its group values and both key halves.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        (currentKey.NativeKey as TElElGamalKeyMaterial).P = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        (currentKey.NativeKey as TElElGamalKeyMaterial).G = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        (currentKey.NativeKey as TElElGamalKeyMaterial).X = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        (currentKey.NativeKey as TElElGamalKeyMaterial).Y = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElSRPKeyMaterial) {
                    // SRP accepts no byte parameter here, so every name raises.
                    sbx200jo.b(1048580, "Unsupported key parameter");
                } else if (currentKey.NativeKey is TElEdDSAKeyMaterial) {
                    // EdDSA accepts its two shares.
                    if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true)) {
                        (currentKey.NativeKey as TElEdDSAKeyMaterial).PublicShare = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true)) {
                        (currentKey.NativeKey as TElEdDSAKeyMaterial).SecretShare = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST94KeyMaterial) {
                    // GOST 94 accepts Y, X and the three parameter sets, but not P, Q or A.
                    if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        (currentKey.NativeKey as TElGOST94KeyMaterial).Y = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        (currentKey.NativeKey as TElGOST94KeyMaterial).X = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        (currentKey.NativeKey as TElGOST94KeyMaterial).ParamSet = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        (currentKey.NativeKey as TElGOST94KeyMaterial).DigestParamSet = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        (currentKey.NativeKey as TElGOST94KeyMaterial).EncryptionParamSet = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST2001KeyMaterial) {
                    // GOST 2001 accepts Q, D and the three parameter sets.
                    if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        (currentKey.NativeKey as TElGOST2001KeyMaterial).Q = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        (currentKey.NativeKey as TElGOST2001KeyMaterial).D = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        (currentKey.NativeKey as TElGOST2001KeyMaterial).ParamSet = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        (currentKey.NativeKey as TElGOST2001KeyMaterial).DigestParamSet = SBUtils.__Global.CloneArray(value);
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        (currentKey.NativeKey as TElGOST2001KeyMaterial).EncryptionParamSet = SBUtils.__Global.CloneArray(value);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else {
                    // Reached for public-key materials of any other subclass.
                    sbx200jo.b(1048578, "Unsupported key type");
                }
            } else if (currentKey.NativeKey is TElSymmetricKeyMaterial) {
                // Symmetric materials accept only IV.
                if (SBStrUtils.__Global.StringEquals(name, "IV", true)) {
                    (currentKey.NativeKey as TElSymmetricKeyMaterial).IV = SBUtils.__Global.CloneArray(value);
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (currentKey.NativeKey is TElHMACKeyMaterial) {
                // HMAC materials accept only Nonce.
                if (SBStrUtils.__Global.StringEquals(name, "Nonce", true)) {
                    (currentKey.NativeKey as TElHMACKeyMaterial).Nonce = SBUtils.__Global.CloneArray(value);
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else {
                sbx200jo.b(1048578, "Unsupported key type");
            }
        } else {
            // Example: setting "IV" with no key queues "IV=" followed by the text mg.a.a makes of
            // the bytes. A later load replays that entry through SetKeyMaterialParam, which
            // converts the text back with mg.a.a.
            pendingKeyParams.Add(name + "=" + sbx200be.mg.a.a(value));
        }
    }

    /// <summary>
    /// Text counterpart of GetKeyParam: every value, whether numeric, boolean or byte array, is
    /// formatted by an mg.a.a overload. It also covers names GetKeyParam lacks, such as
    /// ProviderName, CNGKeyHandle and the numeric RSA and EC settings.
    /// </summary>
    [sbx200jg("GetKeyParamStr")]
    public string j(string name) {
        string result = default(string);
        if (currentKey != null && currentKey.NativeKey != null) {
            // ProviderName is checked before any type test, matching SetKeyMaterialParam.
            if (SBStrUtils.__Global.StringEquals(name, "ProviderName", true)) {
                result = sbx200be.mg.a.a(currentKey.NativeKey.ProviderName);
            } else if (SBStrUtils.__Global.StringEquals(name, "Handle", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    // The handle property buffer is read as a 64-bit integer at offset 0 and
                    // formatted by sbx200jo.a. Without a CryptoKey the result is "" instead of an
                    // error.
                    result = sbx200jo.a(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_KEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "PubHandle", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    result = sbx200jo.a(SBCryptoProvUtils.__Global.GetInt64PropFromBuffer(currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_PUBKEY_HANDLE, SBUtils.__Global.EmptyArray()), 0));
                } else {
                    result = "";
                }
            } else if (SBStrUtils.__Global.StringEquals(name, "Label", true)) {
                if (currentKey.NativeKey.CryptoKey != null) {
                    // The label property is decoded from UTF-8, and it is "" when there is no
                    // CryptoKey.
                    result = SBStrUtils.__Global.UTF8ToStr(currentKey.NativeKey.CryptoKey.GetKeyProp((byte[])SBCryptoProv.__Global.SB_KEYPROP_PKCS11_LABEL, SBUtils.__Global.EmptyArray()));
                } else {
                    result = "";
                }
            } else if (currentKey.NativeKey is TElPublicKeyMaterial) {
                // CNGKeyHandle applies to every public-key class and is tested before the subclass
                // branches.
                if (SBStrUtils.__Global.StringEquals(name, "CNGKeyHandle", true)) {
                    // The handle is converted to long before formatting.
                    result = sbx200be.mg.a.a((long)((currentKey.NativeKey as TElPublicKeyMaterial).CNGKeyHandle));
                } else if (currentKey.NativeKey is TElRSAKeyMaterial) {
                    // RSA exposes both its settings and its modulus and exponents as text.
                    if (SBStrUtils.__Global.StringEquals(name, "StrLabel", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElRSAKeyMaterial).StrLabel);
                    } else if (SBStrUtils.__Global.StringEquals(name, "SaltSize", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElRSAKeyMaterial).SaltSize);
                    } else if (SBStrUtils.__Global.StringEquals(name, "MGFAlgorithm", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElRSAKeyMaterial).MGFAlgorithm);
                    } else if (SBStrUtils.__Global.StringEquals(name, "TrailerField", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElRSAKeyMaterial).TrailerField);
                    } else if (SBStrUtils.__Global.StringEquals(name, "RawPublicKey", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElRSAKeyMaterial).RawPublicKey);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PublicModulus", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElRSAKeyMaterial).PublicModulus);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PublicExponent", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElRSAKeyMaterial).PublicExponent);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PrivateExponent", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElRSAKeyMaterial).PrivateExponent);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElDSAKeyMaterial) {
                    // DSA exposes its validation flag and the five domain and key values.
                    if (SBStrUtils.__Global.StringEquals(name, "StrictKeyValidation", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).StrictKeyValidation);
                    } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).P);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).Q);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).G);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).Y);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDSAKeyMaterial).X);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElECKeyMaterial) {
                    // EC exposes its flags, numeric field settings, byte values and curve id as
                    // text.
                    if (SBStrUtils.__Global.StringEquals(name, "CompressPoints", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).CompressPoints);
                    } else if (SBStrUtils.__Global.StringEquals(name, "HybridPoints", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).HybridPoints);
                    } else if (SBStrUtils.__Global.StringEquals(name, "FieldType", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).FieldType);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Field", true)) {
                        // Field and FieldBits are readable here, but SetKeyMaterialParam has no
                        // branch that sets them.
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).Field);
                    } else if (SBStrUtils.__Global.StringEquals(name, "FieldBits", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).FieldBits);
                    } else if (SBStrUtils.__Global.StringEquals(name, "M", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).M);
                    } else if (SBStrUtils.__Global.StringEquals(name, "K1", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).K1);
                    } else if (SBStrUtils.__Global.StringEquals(name, "K2", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).K2);
                    } else if (SBStrUtils.__Global.StringEquals(name, "K3", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).K3);
                    } else if (SBStrUtils.__Global.StringEquals(name, "K4", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).K4);
                    } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).D);
                    } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).N);
                    } else if (SBStrUtils.__Global.StringEquals(name, "H", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).H);
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).A);
                    } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).B);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).X);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).Y);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).Q);
                    } else if (SBStrUtils.__Global.StringEquals(name, "QX", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).QX);
                    } else if (SBStrUtils.__Global.StringEquals(name, "QY", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).QY);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Base", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).Base);
                    } else if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).P);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Curve", true)) {
                        result = sbx200be.mg.a.a((long)(currentKey.NativeKey as TElECKeyMaterial).Curve);
                    } else if (SBStrUtils.__Global.StringEquals(name, "CurveOID", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).CurveOID);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Seed", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElECKeyMaterial).Seed);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElDHKeyMaterial) {
                    // DH exposes the same names that SetKeyMaterialParam accepts for DH.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).P);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).G);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).X);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).Y);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PeerY", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).PeerY);
                    } else if (SBStrUtils.__Global.StringEquals(name, "PreserveGroupParameters", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElDHKeyMaterial).PreserveGroupParameters);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElElGamalKeyMaterial) {
                    // ElGamal exposes its four values as text.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElElGamalKeyMaterial).P);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElElGamalKeyMaterial).G);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElElGamalKeyMaterial).X);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElElGamalKeyMaterial).Y);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElSRPKeyMaterial) {
                    // SRP values are readable as text, with the same two spellings for the small A
                    // and B values.
                    if (SBStrUtils.__Global.StringEquals(name, "Salt", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).Salt);
                    } else if (SBStrUtils.__Global.StringEquals(name, "N", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).N);
                    } else if (SBStrUtils.__Global.StringEquals(name, "G", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).G);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).X);
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).A);
                    } else if (SBStrUtils.__Global.StringEquals(name, "A_small", true) || SBStrUtils.__Global.StringEquals(name, "Asmall", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).A_small);
                    } else if (SBStrUtils.__Global.StringEquals(name, "K", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).K);
                    } else if (SBStrUtils.__Global.StringEquals(name, "B", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).B);
                    } else if (SBStrUtils.__Global.StringEquals(name, "B_small", true) || SBStrUtils.__Global.StringEquals(name, "Bsmall", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).B_small);
                    } else if (SBStrUtils.__Global.StringEquals(name, "V", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).V);
                    } else if (SBStrUtils.__Global.StringEquals(name, "U", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).U);
                    } else if (SBStrUtils.__Global.StringEquals(name, "S", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElSRPKeyMaterial).S);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElEdDSAKeyMaterial) {
                    // EdDSA exposes its two shares as text.
                    if (SBStrUtils.__Global.StringEquals(name, "PublicShare", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElEdDSAKeyMaterial).PublicShare);
                    } else if (SBStrUtils.__Global.StringEquals(name, "SecretShare", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElEdDSAKeyMaterial).SecretShare);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST94KeyMaterial) {
                    // GOST 94 exposes P, Q and A as well as the names SetKeyMaterialParam accepts.
                    if (SBStrUtils.__Global.StringEquals(name, "P", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).P);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).Q);
                    } else if (SBStrUtils.__Global.StringEquals(name, "A", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).A);
                    } else if (SBStrUtils.__Global.StringEquals(name, "Y", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).Y);
                    } else if (SBStrUtils.__Global.StringEquals(name, "X", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).X);
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).ParamSet);
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).DigestParamSet);
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST94KeyMaterial).EncryptionParamSet);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else if (currentKey.NativeKey is TElGOST2001KeyMaterial) {
                    // GOST 2001 exposes the same five names SetKeyMaterialParam accepts.
                    if (SBStrUtils.__Global.StringEquals(name, "Q", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST2001KeyMaterial).Q);
                    } else if (SBStrUtils.__Global.StringEquals(name, "D", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST2001KeyMaterial).D);
                    } else if (SBStrUtils.__Global.StringEquals(name, "ParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST2001KeyMaterial).ParamSet);
                    } else if (SBStrUtils.__Global.StringEquals(name, "DigestParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST2001KeyMaterial).DigestParamSet);
                    } else if (SBStrUtils.__Global.StringEquals(name, "EncryptionParamSet", true)) {
                        result = sbx200be.mg.a.a((currentKey.NativeKey as TElGOST2001KeyMaterial).EncryptionParamSet);
                    } else {
                        sbx200jo.b(1048580, "Unsupported key parameter");
                    }
                } else {
                    sbx200jo.b(1048578, "Unsupported key type");
                }
            } else if (currentKey.NativeKey is TElSymmetricKeyMaterial) {
                // Symmetric materials expose only IV.
                if (SBStrUtils.__Global.StringEquals(name, "IV", true)) {
                    result = sbx200be.mg.a.a((currentKey.NativeKey as TElSymmetricKeyMaterial).IV);
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else if (currentKey.NativeKey is TElHMACKeyMaterial) {
                // HMAC materials expose only Nonce.
                if (SBStrUtils.__Global.StringEquals(name, "Nonce", true)) {
                    result = sbx200be.mg.a.a((currentKey.NativeKey as TElHMACKeyMaterial).Nonce);
                } else {
                    sbx200jo.b(1048580, "Unsupported key parameter");
                }
            } else {
                // Reached for a material that is neither public-key, symmetric nor HMAC.
                sbx200jo.b(1048578, "Unsupported key type");
            }
        } else {
            // Raised when no key is loaded, with the result left null.
            sbx200jo.b(1048578, "No key provided");
        }
        return result;
    }

    /// <summary>
    /// Applies a text parameter right away with ignoreUnknown false, so an unknown name on a loaded
    /// key raises. With no key loaded, the raw "name=value" text is queued and later replayed with
    /// unknown names ignored, so a misspelled name set before loading is silently dropped.
    /// </summary>
    [sbx200jg("SetKeyParamStr")]
    public void a(string name, string value) {
        sbx200be self = this;
        if (currentKey != null && currentKey.NativeKey != null) {
            // Errors for unsupported names or key types come straight from SetKeyMaterialParam.
            self.SetKeyMaterialParam(currentKey.NativeKey, name, value, false);
        } else {
            // The value text is queued unchanged, with no conversion, unlike the byte-array
            // setter.
            pendingKeyParams.Add(name + "=" + value);
        }
    }

    /// <summary>
    /// Public key property. Its getter returns null or ownKey, and its setter copies into ownKey or
    /// resets it on null.
    /// </summary>
    public sbx200bf Key {
        get {
            sbx200be self = this;
            return self.g();
        }
        
        set {
            sbx200be self = this;
            self.a(value);
        }
    }

    /// <summary>
    /// Public certificate property, with the same copy-or-reset behaviour as Key.
    /// </summary>
    public sbx200w Certificate {
        get {
            sbx200be self = this;
            return self.h();
        }
        
        set {
            sbx200be self = this;
            self.a(value);
        }
    }

    /// <summary>
    /// Read-only curve name of the current key, or "" or null as described in the j method.
    /// </summary>
    public string Scheme {
        get {
            sbx200be self = this;
            return self.j();
        }
    }

    /// <summary>
    /// Read-only and empty in this class.
    /// </summary>
    public string SchemeParams {
        get {
            sbx200be self = this;
            return self.k();
        }
    }

    /// <summary>
    /// Handlers added here are kept in passwordNeededHandler. The prompts in this class are raised
    /// through eventOwner.FirePasswordNeeded.
    /// </summary>
    [sbx200jj("PasswordNeeded")]
    public event sbx200mv OnPasswordNeeded {
        add {
            passwordNeededHandler = (sbx200mv)Delegate.Combine(passwordNeededHandler, value);
        }
        remove {
            passwordNeededHandler = (sbx200mv)Delegate.Remove(passwordNeededHandler, value);
        }
    }

    /// <summary>
    /// Per-class descriptor with one shared instance, a. The conversion helpers used throughout
    /// this class, mg.a.a and mg.a.b, are called on that instance. It reports sbx200be as its type
    /// and builds new instances through cf.
    /// </summary>
    public class mg : sbx200kg.li {
        public static readonly sbx200be.mg a;
        
        protected mg() {
        }
        
        static mg() {
            // The single shared instance is created once in the static constructor, and the
            // protected constructor keeps other code from making more.
            mg.a = new sbx200be.mg();
        }

        public override Type ce() {
            return typeof(sbx200be);
        }

        /// <summary>
        /// Factory that builds a new manager with the given owner and options, which sets up
        /// eventOwner as the constructor describes.
        /// </summary>
        public override object cf(object owner, object options) {
            return new sbx200be(owner, options);
        }

        /// <summary>
        /// Forwards this descriptor to sbx200be.b, the same call the static e method makes with the
        /// shared instance.
        /// </summary>
        public override void cg() {
            sbx200be.b((sbx200t.lj)this);
        }

        /// <summary>
        /// Forwards this descriptor to sbx200be.a, the same call the static c method makes with the
        /// shared instance.
        /// </summary>
        public override void ch() {
            sbx200be.a((sbx200t.lj)this);
        }

    }

    /// <summary>
    /// Returns the shared descriptor, so every instance reports the same object.
    /// </summary>
    public override sbx200t.lj cd() {
        return sbx200be.mg.a;
    }

    /// <summary>
    /// Thin forwarder to sbx200t.b with the given descriptor.
    /// </summary>
    public static void b(sbx200t.lj registration) {
        sbx200t.b(registration);
    }

    /// <summary>
    /// Thin forwarder to sbx200t.a with the given descriptor.
    /// </summary>
    public static void a(sbx200t.lj registration) {
        sbx200t.a(registration);
    }

}
