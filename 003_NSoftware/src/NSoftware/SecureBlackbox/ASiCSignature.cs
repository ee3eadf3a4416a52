/*
 * Exposes read-only details of one ASiC signature by forwarding each property read to a private
 * ASiCSignatureImpl and rethrowing any SecureBlackboxInternalException as a
 * SecureBlackboxException, so callers only see the public exception type. The wrapper either
 * builds its own Impl or adopts one through the internal constructor, and Unwrap hands that Impl
 * back to internal code. Dispose releases the Impl and clears the field, so no property read or
 * Clone may follow it.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class ASiCSignature : ICloneable, IDisposable, IDescriptiveObject
	{
		/// <summary>
		/// Sole state of the wrapper; it is null after Dispose.
		/// </summary>
		private ASiCSignatureImpl obj;

		public ASiCSignature() {
			obj = new ASiCSignatureImpl();
		}

		/// <summary>
		/// Adopts the given Impl as is, so the caller and this wrapper refer to the same object;
		/// Clone uses this path.
		/// </summary>
		internal ASiCSignature(ASiCSignatureImpl obj) {
			this.obj = obj;
		}

		internal ASiCSignatureImpl Unwrap() { return obj; }

		/// <summary>
		/// DefaultValue only informs designers and serializers; the getter always returns whatever
		/// the Impl reports.
		/// </summary>
		[DefaultValue(0)]
		public int ChainValidationDetails {
			get {
				try {
					return obj.GetChainValidationDetails();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		/// <summary>
		/// The cast does no range check, so a value the Impl returns outside ChainValidities passes
		/// through as a bare number.
		/// </summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult {
			get {
				try {
					return ((ChainValidities)obj.GetChainValidationResult());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public byte[] Contents {
			get {
				try {
					return obj.GetContents();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string FileName {
			get {
				try {
					return obj.GetFileName();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string IssuerRDN {
			get {
				try {
					return obj.GetIssuerRDN();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(QualifiedStatuses.sqsUnknown)]
		public QualifiedStatuses Qualified {
			get {
				try {
					return ((QualifiedStatuses)obj.GetQualified());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public byte[] SerialNumber {
			get {
				try {
					return obj.GetSerialNumber();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(ASiCSignatureTypes.castUnknown)]
		public ASiCSignatureTypes SignatureType {
			get {
				try {
					return ((ASiCSignatureTypes)obj.GetSignatureType());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult {
			get {
				try {
					return ((SignatureValidities)obj.GetSignatureValidationResult());
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string SignedFiles {
			get {
				try {
					return obj.GetSignedFiles();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public byte[] SubjectKeyID {
			get {
				try {
					return obj.GetSubjectKeyID();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string Time {
			get {
				try {
					return obj.GetTime();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return obj.GetValidationLog();
				}
				catch (SecureBlackboxInternalException ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}
		public void Dispose() {
			// Disposes the Impl only when one is present, so a repeated Dispose leaves nothing to
			// release.
			if ((obj != null) && (obj != null))
				((IDisposable)obj).Dispose();
			obj = null;
		}

		public object Clone() {
			// Wraps whatever CloneObject returns; the cast throws InvalidCastException if that is
			// not an ASiCSignatureImpl.
			return new ASiCSignature((ASiCSignatureImpl)obj.CloneObject());
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			// An is-check on null is false, so after Dispose this returns an empty array rather
			// than throwing.
			if (obj is IDescriptiveObject)
				return ((IDescriptiveObject)obj).GetDescriptiveProps();
			else
				return new string[0];
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			// False unless the Impl implements IDescriptiveObject and itself reports true.
			return ((obj is IDescriptiveObject) && (((IDescriptiveObject)obj).GetShouldSerialize()));
		}
	}
}
