/*
 * Exposes the settings and validation results of one PDF signature as .NET properties by
 * forwarding each get and set to the PDFSignatureImpl held in obj. Each accessor calls the
 * matching Get or Set method on obj and rethrows any InternalException as a
 * SecureBlackboxException built from it, so callers see only the public exception type, while
 * other exception types pass through unchanged. Enum-typed properties travel to and from obj as
 * int, and byte-array setters hand obj a copy of the caller's array. A wrapper is built either
 * around a fresh impl or around an existing one, which other code in the assembly can get back
 * through Unwrap. Dispose releases obj and clears the field, so it has to be the last call made on
 * an instance.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Keeps no state of its own beyond the obj reference; ICloneable and IDisposable are met by
	/// delegating to obj, and IDescriptiveObject answers are forwarded only when obj itself
	/// implements that interface.
	/// </summary>
	public class PDFSignature :
		System.ICloneable, System.IDisposable
		, IDescriptiveObject
	{
		/// <summary>
		/// The wrapped implementation that holds every property value; it is set from construction
		/// until Dispose stores null in it, and it may be shared with whoever passed it into the
		/// internal constructor or received it from Unwrap.
		/// </summary>
		private PDFSignatureImpl obj;
		/// <summary>
		/// Builds a wrapper that owns a new impl, so every property starts at whatever
		/// PDFSignatureImpl's constructor gives it; the DefaultValue attributes below are metadata
		/// for designers and serializers and assign nothing themselves.
		/// </summary>
		public PDFSignature()
		{
			obj = new PDFSignatureImpl();
		}
		/// <summary>
		/// Adopts an existing impl without copying it, which is how Clone wraps the copy it
		/// obtains; there is no null check, so a null argument yields a wrapper whose members throw
		/// NullReferenceException on first use.
		/// </summary>
		internal PDFSignature(PDFSignatureImpl obj) {
			this.obj = obj;
		}
		/// <summary>
		/// Returns the same instance held in obj, not a copy, so changes made through it show up in
		/// this wrapper and the reverse; after Dispose it returns null.
		/// </summary>
		internal PDFSignatureImpl Unwrap() {
			return obj;
		}

		/// <summary>
		/// Every accessor follows this pattern: call obj, and turn an InternalException into a
		/// SecureBlackboxException constructed from the caught one. String values pass through as
		/// given, null included, with no check in this class.
		/// </summary>
		[DefaultValue("")]
		public string AlgorithmCaption {
			get {
				try {
					return obj.GetAlgorithmCaption();
				}
				catch(InternalException e) {
					// Translating here keeps InternalException from reaching callers; only that
					// type is caught, so any other exception thrown by obj propagates as it is.
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAlgorithmCaption(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string AlgorithmInfo {
			get {
				try {
					return obj.GetAlgorithmInfo();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAlgorithmInfo(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The enum crosses to obj as its underlying int: setting psacNone sends (int)psacNone, and
		/// the getter casts obj's int back. C# enum casts do not check range, so an int with no
		/// named member comes back as an unnamed PDFSignatureAllowedChanges value rather than as an
		/// error.
		/// </summary>
		[DefaultValue(PDFSignatureAllowedChanges.psacNone)]
		public PDFSignatureAllowedChanges AllowedChanges {
			get {
				try {
					return (PDFSignatureAllowedChanges)obj.GetAllowedChanges();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAllowedChanges((int)value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string AuthorName {
			get {
				try {
					return obj.GetAuthorName();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAuthorName(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// AutoFontSize, AutoPos, AutoSize, AutoStretchBackground and AutoText are flags stored in
		/// obj; any effect they have on the sizes and offsets set elsewhere in this class is
		/// decided by obj, since this wrapper keeps no link between properties.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoFontSize {
			get {
				try {
					return obj.GetAutoFontSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoFontSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool AutoPos {
			get {
				try {
					return obj.GetAutoPos();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoPos(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool AutoSize {
			get {
				try {
					return obj.GetAutoSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool AutoStretchBackground {
			get {
				try {
					return obj.GetAutoStretchBackground();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoStretchBackground(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool AutoText {
			get {
				try {
					return obj.GetAutoText();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetAutoText(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The setter clones the caller's array before passing it on, so later writes to the
		/// caller's own array cannot alter what obj received; null is forwarded as null. The getter
		/// returns whatever array obj gives back, with no copy made in this class.
		/// </summary>
		public byte[] BackgroundData {
			get {
				try {
					return obj.GetBackgroundData();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// Clone yields a shallow copy, which for a byte array is a full copy of its
					// contents; the cast back to byte[] is needed because Array.Clone returns
					// object.
					obj.SetBackgroundData(value != null ? (byte[])value.Clone() : null);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Integer sizes are forwarded unchanged; zero and negative values are accepted here, and
		/// any range check is left to obj.
		/// </summary>
		[DefaultValue(0)]
		public int BackgroundHeight {
			get {
				try {
					return obj.GetBackgroundHeight();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBackgroundHeight(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Designers compare against pwitJPEG2000 to decide whether the value needs serializing;
		/// the value actually in effect is whatever obj returns, cast from int without a range
		/// check.
		/// </summary>
		[DefaultValue(PDFWidgetImageTypes.pwitJPEG2000)]
		public PDFWidgetImageTypes BackgroundImageType {
			get {
				try {
					return (PDFWidgetImageTypes)obj.GetBackgroundImageType();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBackgroundImageType((int)value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Follows the same copy-on-set rule as BackgroundData; how the mask relates to the
		/// background image and to InvertMask is handled by obj.
		/// </summary>
		public byte[] BackgroundMask {
			get {
				try {
					return obj.GetBackgroundMask();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBackgroundMask(value != null ? (byte[])value.Clone() : null);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Another int-backed enum, with the same unchecked cast in both directions as
		/// AllowedChanges.
		/// </summary>
		[DefaultValue(PDFWidgetBackgroundStyles.pwbsDefault)]
		public PDFWidgetBackgroundStyles BackgroundStyle {
			get {
				try {
					return (PDFWidgetBackgroundStyles)obj.GetBackgroundStyle();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBackgroundStyle((int)value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(0)]
		public int BackgroundWidth {
			get {
				try {
					return obj.GetBackgroundWidth();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetBackgroundWidth(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A plain flag held by obj; this wrapper applies no rule tying it to AllowedChanges or any
		/// other property.
		/// </summary>
		[DefaultValue(false)]
		public bool Certification {
			get {
				try {
					return obj.GetCertification();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCertification(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Getter-only: this and ChainValidationResult, CoverageEndsAt, FullSignatureName,
		/// Qualified, SignatureValidationResult, SubjectRDN, Timestamped, ValidatedSigningTime and
		/// ValidationLog, ten members in all, report values produced by obj and cannot be assigned
		/// through this class.
		/// </summary>
		[DefaultValue(0)]
		public int ChainValidationDetails {
			get {
				try {
					return obj.GetChainValidationDetails();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The attribute names cvtValid only as the designer default; reading the property returns
		/// obj's current int cast to ChainValidities, whatever that number is.
		/// </summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult {
			get {
				try {
					return (ChainValidities)obj.GetChainValidationResult();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Kept as a string in both directions; this class neither parses nor formats the time, so
		/// any format rule lives in obj.
		/// </summary>
		[DefaultValue("")]
		public string ClaimedSigningTime {
			get {
				try {
					return obj.GetClaimedSigningTime();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetClaimedSigningTime(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A flag passed straight to obj; the wrapper does not compress anything itself.
		/// </summary>
		[DefaultValue(false)]
		public bool CompressWidgetData {
			get {
				try {
					return obj.GetCompressWidgetData();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCompressWidgetData(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// ContactInfo, Location, Reason, AuthorName and the other free-text properties are
		/// forwarded verbatim, empty strings and null included.
		/// </summary>
		[DefaultValue("")]
		public string ContactInfo {
			get {
				try {
					return obj.GetContactInfo();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetContactInfo(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read-only integer taken from obj as is; no conversion or bounds check is applied here.
		/// </summary>
		[DefaultValue(0)]
		public int CoverageEndsAt {
			get {
				try {
					return obj.GetCoverageEndsAt();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Same copy-on-set rule as BackgroundData: the caller's array is cloned before it reaches
		/// obj, and the getter returns obj's array without a copy.
		/// </summary>
		public byte[] CustomAppearance {
			get {
				try {
					return obj.GetCustomAppearance();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCustomAppearance(value != null ? (byte[])value.Clone() : null);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The content stream is handled as text and passed through untouched; this class does not
		/// check its syntax.
		/// </summary>
		[DefaultValue("")]
		public string CustomBackgroundContentStream {
			get {
				try {
					return obj.GetCustomBackgroundContentStream();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCustomBackgroundContentStream(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Copied on set like the other byte-array properties, so the caller keeps sole control of
		/// the array it passed in.
		/// </summary>
		public byte[] CustomData {
			get {
				try {
					return obj.GetCustomData();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCustomData(value != null ? (byte[])value.Clone() : null);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Passed through as a string; this class does not parse it.
		/// </summary>
		[DefaultValue("")]
		public string CustomVisualStatusMatrix {
			get {
				try {
					return obj.GetCustomVisualStatusMatrix();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetCustomVisualStatusMatrix(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The format string goes to obj unchanged and is not applied to any date here.
		/// </summary>
		[DefaultValue("")]
		public string DateCaptionFormat {
			get {
				try {
					return obj.GetDateCaptionFormat();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetDateCaptionFormat(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A flag forwarded to obj; whether other properties still matter when it is set is up to
		/// obj.
		/// </summary>
		[DefaultValue(false)]
		public bool EmptyField {
			get {
				try {
					return obj.GetEmptyField();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetEmptyField(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string FilterName {
			get {
				try {
					return obj.GetFilterName();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetFilterName(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read-only, so the full name is whatever obj builds; SignatureName below is the settable
		/// counterpart as far as this class exposes one.
		/// </summary>
		[DefaultValue("")]
		public string FullSignatureName {
			get {
				try {
					return obj.GetFullSignatureName();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Names the hash by string; the attribute's SHA256 only tells designers which value counts
		/// as the default, and no check against a list of names happens here.
		/// </summary>
		[DefaultValue("SHA256")]
		public string HashAlgorithm {
			get {
				try {
					return obj.GetHashAlgorithm();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetHashAlgorithm(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Header {
			get {
				try {
					return obj.GetHeader();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetHeader(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Both Height and Width declare 70 as their default; the setter forwards any int, zero or
		/// negative included.
		/// </summary>
		[DefaultValue(70)]
		public int Height {
			get {
				try {
					return obj.GetHeight();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetHeight(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool HideDefaultText {
			get {
				try {
					return obj.GetHideDefaultText();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetHideDefaultText(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool IgnoreExistingAppearance {
			get {
				try {
					return obj.GetIgnoreExistingAppearance();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetIgnoreExistingAppearance(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool InvertMask {
			get {
				try {
					return obj.GetInvertMask();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetInvertMask(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A flag forwarded to obj; this class does not clear or ignore the size and position
		/// properties when it is set.
		/// </summary>
		[DefaultValue(false)]
		public bool Invisible {
			get {
				try {
					return obj.GetInvisible();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetInvisible(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Int-backed enum like AllowedChanges, with pslLegacy declared as the designer default and
		/// the same unchecked casts.
		/// </summary>
		[DefaultValue(PDFSignatureLevels.pslLegacy)]
		public PDFSignatureLevels Level {
			get {
				try {
					return (PDFSignatureLevels)obj.GetLevel();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetLevel((int)value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Location {
			get {
				try {
					return obj.GetLocation();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetLocation(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Declared default is true, unlike most flags here whose default is false; designers rely
		/// on that to skip serializing an unchanged value.
		/// </summary>
		[DefaultValue(true)]
		public bool Locked {
			get {
				try {
					return obj.GetLocked();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetLocked(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool LockedContents {
			get {
				try {
					return obj.GetLockedContents();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetLockedContents(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool NoRotate {
			get {
				try {
					return obj.GetNoRotate();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetNoRotate(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool NoView {
			get {
				try {
					return obj.GetNoView();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetNoView(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool NoZoom {
			get {
				try {
					return obj.GetNoZoom();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetNoZoom(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Offsets are forwarded as plain ints; this class does not relate them to AutoPos, to the
		/// page size or to Width and Height.
		/// </summary>
		[DefaultValue(0)]
		public int OffsetX {
			get {
				try {
					return obj.GetOffsetX();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetOffsetX(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(0)]
		public int OffsetY {
			get {
				try {
					return obj.GetOffsetY();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetOffsetY(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Forwarded as a plain int with no range check in this class.
		/// </summary>
		[DefaultValue(0)]
		public int Page {
			get {
				try {
					return obj.GetPage();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPage(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Passed as a single string; this class does not split or validate the page list.
		/// </summary>
		[DefaultValue("")]
		public string PagesToPlaceOn {
			get {
				try {
					return obj.GetPagesToPlaceOn();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPagesToPlaceOn(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// PolicyHash, PolicyHashAlgorithm and PolicyID are independent strings here; nothing in
		/// this class checks that they agree with each other.
		/// </summary>
		[DefaultValue("")]
		public string PolicyHash {
			get {
				try {
					return obj.GetPolicyHash();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPolicyHash(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string PolicyHashAlgorithm {
			get {
				try {
					return obj.GetPolicyHashAlgorithm();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPolicyHashAlgorithm(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string PolicyID {
			get {
				try {
					return obj.GetPolicyID();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPolicyID(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool Print {
			get {
				try {
					return obj.GetPrint();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetPrint(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read-only enum obtained from obj's int, with sqsUnknown declared as the designer
		/// default.
		/// </summary>
		[DefaultValue(QualifiedStatuses.sqsUnknown)]
		public QualifiedStatuses Qualified {
			get {
				try {
					return (QualifiedStatuses)obj.GetQualified();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool ReadOnly {
			get {
				try {
					return obj.GetReadOnly();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetReadOnly(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string Reason {
			get {
				try {
					return obj.GetReason();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetReason(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Forwarded as any int; this class does not restrict the angle to particular values.
		/// </summary>
		[DefaultValue(0)]
		public int Rotate {
			get {
				try {
					return obj.GetRotate();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetRotate(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Font sizes such as this one, SectionTitleFontSize, TimestampFontSize and TitleFontSize
		/// are strings with declared defaults "5.0", "7.0", "4.89" and "8.77"; the text reaches obj
		/// unparsed, so a value that is not a number is not rejected by this class.
		/// </summary>
		[DefaultValue("5.0")]
		public string SectionTextFontSize {
			get {
				try {
					return obj.GetSectionTextFontSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSectionTextFontSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("7.0")]
		public string SectionTitleFontSize {
			get {
				try {
					return obj.GetSectionTitleFontSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSectionTitleFontSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A flag forwarded to obj; this class does not reconcile it with Page or PagesToPlaceOn.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowOnAllPages {
			get {
				try {
					return obj.GetShowOnAllPages();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetShowOnAllPages(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(true)]
		public bool ShowTimestamp {
			get {
				try {
					return obj.GetShowTimestamp();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetShowTimestamp(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool ShowVisualStatus {
			get {
				try {
					return obj.GetShowVisualStatus();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetShowVisualStatus(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// The settable name; FullSignatureName is read separately from obj, and nothing here keeps
		/// the two in step.
		/// </summary>
		[DefaultValue("")]
		public string SignatureName {
			get {
				try {
					return obj.GetSignatureName();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSignatureName(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read-only enum cast from obj's int; svtValid is only the designer default and says
		/// nothing about any particular signature.
		/// </summary>
		[DefaultValue(SignatureValidities.svtValid)]
		public SignatureValidities SignatureValidationResult {
			get {
				try {
					return (SignatureValidities)obj.GetSignatureValidationResult();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string SignerCaption {
			get {
				try {
					return obj.GetSignerCaption();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSignerCaption(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string SignerInfo {
			get {
				try {
					return obj.GetSignerInfo();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSignerInfo(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string SimpleFontName {
			get {
				try {
					return obj.GetSimpleFontName();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetSimpleFontName(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Stretch factors are strings with "66.0" declared as the default for both axes; like the
		/// font sizes, they are passed to obj without parsing.
		/// </summary>
		[DefaultValue("66.0")]
		public string StretchX {
			get {
				try {
					return obj.GetStretchX();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetStretchX(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("66.0")]
		public string StretchY {
			get {
				try {
					return obj.GetStretchY();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetStretchY(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string SubjectRDN {
			get {
				try {
					return obj.GetSubjectRDN();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(false)]
		public bool Timestamped {
			get {
				try {
					return obj.GetTimestamped();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("4.89")]
		public string TimestampFontSize {
			get {
				try {
					return obj.GetTimestampFontSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetTimestampFontSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("8.77")]
		public string TitleFontSize {
			get {
				try {
					return obj.GetTitleFontSize();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetTitleFontSize(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// A flag forwarded to obj alongside NoView; this class does not enforce any rule between
		/// the two.
		/// </summary>
		[DefaultValue(false)]
		public bool ToggleNoView {
			get {
				try {
					return obj.GetToggleNoView();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetToggleNoView(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue("")]
		public string ValidatedSigningTime {
			get {
				try {
					return obj.GetValidatedSigningTime();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>
		/// Read-only text produced by obj; this class neither appends to it nor clears it.
		/// </summary>
		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return obj.GetValidationLog();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DefaultValue(70)]
		public int Width {
			get {
				try {
					return obj.GetWidth();
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					obj.SetWidth(value);
				}
				catch(InternalException e) {
					throw new SecureBlackboxException(e);
				}
			}
		}
		/// <summary>
		/// Disposes obj when it implements IDisposable and then drops the reference. Because the
		/// impl may be shared through Unwrap or the internal constructor, disposing this wrapper
		/// also disposes it for every other holder. A second call finds obj null, skips the
		/// disposal and only stores null again.
		/// </summary>
		public void Dispose() {
			if (this.obj != null && this.obj is System.IDisposable)
				((System.IDisposable)this.obj).Dispose();

			// Once the field is cleared, later property calls dereference null and throw
			// NullReferenceException, which the catch blocks leave untranslated because they catch
			// only InternalException.
			this.obj = null;
		}
		/// <summary>
		/// Asks obj for its own copy through CloneObject and wraps that copy with the internal
		/// constructor, so the new wrapper holds a separate impl whose depth of copying is decided
		/// by CloneObject. After Dispose this throws NullReferenceException, and the cast throws
		/// InvalidCastException if CloneObject returns another type.
		/// </summary>
		public Object Clone() {
			return new PDFSignature((PDFSignatureImpl)this.obj.CloneObject());
		}


		/// <summary>
		/// Hidden from IntelliSense by the attribute. Returns obj's list when obj implements
		/// IDescriptiveObject and an empty array otherwise, which covers the disposed case too,
		/// because an is test on null is false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (this.obj is IDescriptiveObject)
				return ((IDescriptiveObject)this.obj).GetDescriptiveProps();
			else
				return new string[0];
		}

		/// <summary>
		/// False both when obj lacks IDescriptiveObject and after Dispose; only in the remaining
		/// case does the short-circuit &amp;&amp; reach obj's own answer, so the cast can never see
		/// a null or wrong-typed obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return this.obj is IDescriptiveObject && ((IDescriptiveObject)this.obj).GetShouldSerialize();
		}
	}

}
