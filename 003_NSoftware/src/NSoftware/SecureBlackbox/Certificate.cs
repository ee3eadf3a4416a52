/*
 * Exposes a certificate through a single CertificateImpl held in obj, to which every constructor,
 * property accessor and method delegates. The public constructors with parameters build that impl
 * from byte arrays, file paths or streams, optionally with a separate key source and a password.
 * Byte arrays are cloned before they are handed over, so the caller can change or reuse its buffer
 * afterwards. Each public constructor with parameters and each property accessor catches
 * InternalException and rethrows it as SecureBlackboxException. Dispose releases the impl and
 * clears obj, and Clone wraps the object returned by obj.CloneObject() in a new Certificate.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class Certificate: ICloneable, IDisposable, IDescriptiveObject {
		/// <summary>
		/// Every member forwards to this impl. A constructor sets it and Dispose clears it to null.
		/// A Certificate built through the internal constructor shares this instance with the code
		/// that passed it in.
		/// </summary>
		private CertificateImpl obj;

		/// <summary>
		/// The whole array is cloned, not only the startIndex..count range, and the offsets are
		/// passed on unchanged. For a 100-byte array with startIndex 10 and count 50, the impl gets
		/// a fresh 100-byte copy plus 10 and 50. A null array is passed as null rather than cloned,
		/// and no range is checked here.
		/// </summary>
		public Certificate(byte[] bytes, int startIndex, int count, string password) {
		    try {
		        obj = new CertificateImpl(bytes != null ? (byte[]) bytes.Clone() : null, startIndex, count, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// The certificate and key arrays are cloned independently, each with its own offset and
		/// count, so they may be separate buffers or the same one. Either array being null is
		/// forwarded as null.
		/// </summary>
		public Certificate(byte[] certBytes, int certStartIndex, int certCount, byte[] keyBytes, int keyStartIndex, int keyCount, string password) {
		    try {
		        obj = new CertificateImpl(certBytes != null ? (byte[]) certBytes.Clone() : null, certStartIndex, certCount, keyBytes != null ? (byte[]) keyBytes.Clone() : null, keyStartIndex, keyCount, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// Copies the array the same way as the password overload, but passes no password argument.
		/// </summary>
		public Certificate(byte[] bytes, int startIndex, int count) {
		    try {
		        obj = new CertificateImpl(bytes != null ? (byte[]) bytes.Clone() : null, startIndex, count);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// The path is forwarded as given. Opening and reading the file happen inside the impl, and
		/// only an InternalException from it is translated here; any other exception type
		/// propagates unchanged.
		/// </summary>
		public Certificate(string path, string password) {
		    try {
		        obj = new CertificateImpl(path, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// The certificate and the key come from two separate paths, which are passed on together
		/// with one shared password.
		/// </summary>
		public Certificate(string certPath, string keyPath, string password) {
		    try {
		        obj = new CertificateImpl(certPath, keyPath, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		public Certificate(string path) {
		    try {
		        obj = new CertificateImpl(path);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// The stream is handed over, not copied. Nothing here reads, rewinds or closes it.
		/// </summary>
		public Certificate(System.IO.Stream stream) {
		    try {
		        obj = new CertificateImpl(stream);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		public Certificate(System.IO.Stream stream, string password) {
		    try {
		        obj = new CertificateImpl(stream, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// Two streams are forwarded side by side, and neither is copied or closed here.
		/// </summary>
		public Certificate(System.IO.Stream certStream, System.IO.Stream keyStream, string password) {
		    try {
		        obj = new CertificateImpl(certStream, keyStream, password);
		    } catch (InternalException ex) {
		        throw new SecureBlackboxException(ex);
		    }
		}

		/// <summary>
		/// Unlike the other public constructors, this one has no try/catch. An InternalException
		/// from the parameterless impl constructor would reach the caller unwrapped.
		/// </summary>
		public Certificate() {
			obj = new CertificateImpl();
		}

		/// <summary>
		/// Wraps an existing impl without copying it, so the wrapper and the caller share one
		/// object. Disposing the wrapper disposes that impl for every holder. Clone uses this
		/// constructor to wrap its copy.
		/// </summary>
		internal Certificate(CertificateImpl obj) {
			this.obj = obj;
		}

		/// <summary>
		/// Returns the very instance held in obj, not a copy. Internal callers therefore see later
		/// changes made through this wrapper, and they get null after Dispose.
		/// </summary>
		internal CertificateImpl Unwrap() {
			return obj;
		}

		/// <summary>
		/// Returns whatever array the impl gives back. The byte[] getters make no clone, unlike the
		/// constructors and the byte[] setters.
		/// </summary>
		public byte[] Bytes
        {
			get {
			    try {
			        return obj.GetBytes();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// DefaultValue attributes only tell designers and serializers what the default is. They
		/// assign nothing, so the actual starting value comes from the impl.
		/// </summary>
		[DefaultValue(false)]
		public bool CA
        {
			set {
			    try {
			        obj.SetCA(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetCA();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		public byte[] CAKeyID
        {
			get {
			    try {
			        return obj.GetCAKeyID();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// The value is passed to the impl as a single string. Any splitting into several points
		/// happens in the impl, not here.
		/// </summary>
		[DefaultValue("")]
		public string CRLDistributionPoints
        {
			set {
			    try {
			        obj.SetCRLDistributionPoints(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetCRLDistributionPoints();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string Curve
        {
			set {
			    try {
			        obj.SetCurve(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetCurve();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		public byte[] Fingerprint
        {
			get {
			    try {
			        return obj.GetFingerprint();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string FriendlyName
        {
			get {
			    try {
			        return obj.GetFriendlyName();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string HashAlgorithm
        {
			set {
			    try {
			        obj.SetHashAlgorithm(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetHashAlgorithm();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string Issuer
        {
			get {
			    try {
			        return obj.GetIssuer();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string IssuerRDN
        {
			set {
			    try {
			        obj.SetIssuerRDN(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetIssuerRDN();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// The attribute declares the string "0" as the default, while the value itself is read
		/// from and written to the impl unchanged.
		/// </summary>
		[DefaultValue("0")]
		public string KeyAlgorithm
        {
			set {
			    try {
			        obj.SetKeyAlgorithm(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetKeyAlgorithm();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(0)]
		public int KeyBits
        {
			get {
			    try {
			        return obj.GetKeyBits();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		public byte[] KeyFingerprint
        {
			get {
			    try {
			        return obj.GetKeyFingerprint();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(0)]
		public int KeyUsage
        {
			set {
			    try {
			        obj.SetKeyUsage(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetKeyUsage();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(false)]
		public bool KeyValid
        {
			get {
			    try {
			        return obj.GetKeyValid();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string OCSPLocations
        {
			set {
			    try {
			        obj.SetOCSPLocations(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetOCSPLocations();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(0)]
		public int Origin
        {
			get {
			    try {
			        return obj.GetOrigin();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string PolicyIDs
        {
			set {
			    try {
			        obj.SetPolicyIDs(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetPolicyIDs();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		public byte[] PrivateKeyBytes
        {
			get {
			    try {
			        return obj.GetPrivateKeyBytes();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(false)]
		public bool PrivateKeyExists
        {
			get {
			    try {
			        return obj.GetPrivateKeyExists();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(false)]
		public bool PrivateKeyExtractable
        {
			get {
			    try {
			        return obj.GetPrivateKeyExtractable();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		public byte[] PublicKeyBytes
        {
			get {
			    try {
			        return obj.GetPublicKeyBytes();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue(false)]
		public bool SelfSigned
        {
			get {
			    try {
			        return obj.GetSelfSigned();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// Serial number bytes go in as a copy but come out as whatever array the impl returns.
		/// </summary>
		public byte[] SerialNumber
        {
			set {
			    try {
			        // The impl receives its own copy, so the caller's array can be reused after
			        // assignment. A null value is forwarded as null.
			        obj.SetSerialNumber(value != null ? (byte[]) value.Clone() : null);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetSerialNumber();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string SigAlgorithm
        {
			get {
			    try {
			        return obj.GetSigAlgorithm();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string Subject
        {
			get {
			    try {
			        return obj.GetSubject();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// Uses the same copy-in, pass-through-out handling as SerialNumber.
		/// </summary>
		public byte[] SubjectKeyID
        {
			set {
			    try {
			        obj.SetSubjectKeyID(value != null ? (byte[]) value.Clone() : null);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetSubjectKeyID();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string SubjectRDN
        {
			set {
			    try {
			        obj.SetSubjectRDN(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetSubjectRDN();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// Dates are exchanged as strings. Their format is interpreted by the impl and is not
		/// checked here.
		/// </summary>
		[DefaultValue("")]
		public string ValidFrom
        {
			set {
			    try {
			        obj.SetValidFrom(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetValidFrom();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		[DefaultValue("")]
		public string ValidTo
        {
			set {
			    try {
			        obj.SetValidTo(value);
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}

			get {
			    try {
			        return obj.GetValidTo();
			    } catch (InternalException ex) {
			        throw new SecureBlackboxException(ex);
			    }
			}
        }

		/// <summary>
		/// Can be called more than once, because the null check skips the impl on later calls. If
		/// obj came from the internal constructor, other holders of that impl are affected as well.
		/// </summary>
		public void Dispose() {
			if (obj != null)
				obj.Dispose();
			obj = null;
		}

		/// <summary>
		/// The copy comes from the impl's CloneObject and is wrapped through the internal
		/// constructor without a further copy. No InternalException translation happens here.
		/// </summary>
		public object Clone() {
			CertificateImpl clone = (CertificateImpl) obj.CloneObject();
			return new Certificate(clone);
		}

		/// <summary>
		/// EditorBrowsable hides this from code completion. It forwards to the impl when obj
		/// implements IDescriptiveObject and otherwise returns an empty array, never null; a null
		/// obj also takes the empty-array path.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDescriptiveObject)
				return ((IDescriptiveObject)obj).GetDescriptiveProps();
			return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// The is-test runs first and && short-circuits, so the cast happens only when obj
			// implements IDescriptiveObject. Otherwise the result is false, which includes the
			// case where obj is null.
			return (Boolean)(obj is IDescriptiveObject) && ((IDescriptiveObject)obj).GetShouldSerialize();
		}

	}
}
