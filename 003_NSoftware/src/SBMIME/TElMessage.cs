/*
 * Represents one MIME e-mail message as a tree of TElMessagePart objects rooted at fMainPart, and
 * the main part's header holds the message-level fields. ParseMessage reads a stream into that
 * tree and AssembleMessage writes it back, both using the charset and encoding settings kept in
 * the fields. The header accessors read and write fields of the main part's header. The
 * address-list getters create and register an empty list when none exists, so merely reading them
 * changes the header. AttachData and AttachFile turn a single-part message into a multipart
 * container on first use and move the message headers to that container. Most accessors return
 * null or empty, or do nothing, when there is no main part or no header.
 */
#pragma warning disable 1591

namespace SBMIME
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	using SBCharset;
	using SBSRVRegistryConsts;
	using SBCustomCertStorage;
	using SBX509;
	using SBConstants;
	using SBTypes;
	using SBUtils;
	using SBArrayList;
	using SBConvert;
	using SBStrUtils;
	using SBMath;
	using SBSRVUtil;
	using SBASN1Tree;
	using SBMIMEConsts;
	using SBTypesInternal;
	using SBBaseClasses;
	using SBRC4;
	using SBBlowfish;
	using SBPublicKey;
	using SBASN1;
	using SBSRVRegistry;
	using SBHTTPConst;
	using SBRandom;
	using SBMD5;
	using SBSHA1;
	using SBPGPKeyStorage;
	using SBPGPKeys;
	using SBPGPKeysCtl;
	using SBCertificateValidatorTypes;
	using SBPGPMessage;
	using SBPGPMessageTree;
	using SBSocket;
	using SBPGPBlock;
	using SBDES;
	using SBFortezza;
	using SBPGPConstants;
	using SBPGPUtils;

	[PopulateAsyncMethodsAttribute(true)]
	public class TElMessage : TSBDisposableBase 
	{
		
		/// <summary>
		/// Root of the part tree. Its header carries the message-level fields, and this object
		/// frees it in Init, Clear, SetMainPart and Destroy. It is null between a Clear(true) and
		/// the next Init(true), SetMainPart or AttachData.
		/// </summary>
		protected internal TElMessagePart fMainPart;
		/// <summary>
		/// Parse options from the last ParseMessage call; Clear resets them to 0.
		/// </summary>
		protected internal short fOptions;
		protected internal TElHeaderEncoding FHeaderEncoding;
		protected internal string FCharset;
		protected internal string FBodyEncoding;
		protected internal string FAttachEncoding;
		/// <summary>
		/// Bit flags. ParseMessage reads bit 2 as AllowLongLines and bit 4 as CombineParameters;
		/// the bool-taking constructor sets the value to 31, which turns both on.
		/// </summary>
		protected internal short FExtendedOptions;
		protected internal string FDefaultContentType;
		protected internal string FMIMEPrefix;
		/// <summary>
		/// Upper bound passed to GetHeaderFromStream when ParseMessage reads the top-level header;
		/// the constructors set it to 16384.
		/// </summary>
		protected internal int FMaxHeaderSize;
		/// <summary>
		/// Pending receipt requests. They are kept when the setter could not write a header field,
		/// and AssembleMessage applies them again before writing.
		/// </summary>
		protected internal bool FRequestDeliveryReceipt;
		protected internal bool FRequestReadReceipt;

		/// <summary>
		/// Charset conversion tables are initialized once per type, before any instance parses or
		/// assembles.
		/// </summary>
		static TElMessage()
		{
			SBChSConvCharsets.__Global.Initialize();
		}

		/// <summary>
		/// Builds the ID from UTC time as year(4) month(2) day(2) hour(2) minute(2) second(2) and
		/// milliseconds padded to 4 digits, which gives 18 digits. It then adds '@' and two random
		/// numbers from 0 to 9999, each padded to 4 digits, for example 42 becomes "0042". The
		/// result is always 27 characters long and has no angle brackets; SetMessageID adds them.
		/// </summary>
		public static string GenerateMessageID()
		{
			ushort wYear;
			ushort wMonth;
			ushort wDay;
			ushort wHour;
			ushort wMin;
			ushort wSec;
			ushort wMSec;
			string result;
			SBStrUtils.__Global.DecodeDateTime(SBUtils.__Global.DateTimeUtcNow(), out wYear, out wMonth, out wDay, out wHour, out wMin, out wSec, out wMSec);
			result = SBStrUtils.__Global.IntToStrPadLeft((int)(wYear), 4, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wMonth), 2, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wDay), 2, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wHour), 2, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wMin), 2, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wSec), 2, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(wMSec), 4, '0');
			result = result + "@";
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(__Global.Random.Next(10000)), 4, '0');
			result = result + SBStrUtils.__Global.IntToStrPadLeft((int)(__Global.Random.Next(10000)), 4, '0');
			return result;
		}

		/// <summary>
		/// With bCreateMainPart the current main part is freed and replaced by an empty text/plain
		/// part owned by this message. In every case the default fields and settings are stamped
		/// again through InitDefaultFields.
		/// </summary>
		protected internal void Init(bool bCreateMainPart = true, string XMailer = "")
		{
			if (bCreateMainPart)
			{
				object o;
				o = fMainPart;
				// FreeAndNil needs an object reference, so the field is copied out, freed and
				// copied back as null.
				SBUtils.__Global.FreeAndNil(ref o);
				fMainPart = (TElMessagePart)(o);
				fMainPart = new TElMessagePart(this, null);
				fMainPart.SetContentType("text", true);
				fMainPart.SetContentSubtype("plain", true);
			}
			InitDefaultFields(XMailer);
		}

		/// <summary>
		/// Header fields are written only when a main part with a header exists: MIME-Version,
		/// X-Mailer, a fresh Date and a new Message-ID, replacing earlier values. The charset,
		/// encodings and receipt flags are reset in every case, so a call after parsing discards
		/// the detected charset.
		/// </summary>
		protected internal virtual void InitDefaultFields(string XMailer = "")
		{
			TElMessage __self = this;

			if (fMainPart != null && fMainPart.Header != null)
			{
				fMainPart.Header.SetField("MIME-Version", "1.0", 0);
				__self.SetMailer(XMailer);
				__self.SetDate(SBUtils.__Global.DateTimeUtcNow());
				__self.SetMessageID(GenerateMessageID());
			}
			FHeaderEncoding = TElHeaderEncoding.heAutoDetect;
			FCharset = "iso-8859-1";
			FBodyEncoding = "";
			FAttachEncoding = "base64";
			FRequestDeliveryReceipt = false;
			FRequestReadReceipt = false;
		}

		/// <summary>
		/// Returns the first field with this name from the main part's header, or null when there
		/// is no main part, no header or no such field.
		/// </summary>
		public TElMessageHeaderField GetHeaderField(string AName)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.GetField(AName, 0);
			return result;
		}

		/// <summary>
		/// Returns the decoded Value of the first matching field, or an empty string when any link
		/// in the chain is missing.
		/// </summary>
		public string GetHeaderFieldValue(string Name)
		{
			TElMessageHeader mh;
			TElMessageHeaderField mhf;
			string result = "";
			if (fMainPart == null)
				return result;
			mh = fMainPart.Header;
			if (mh != null)
			{
				mhf = mh.GetField(Name, 0);
				if (mhf != null)
					result = mhf.Value;
			}
			return result;
		}

		/// <summary>
		/// Same lookup as GetHeaderFieldValue, but returns the field's Body instead of its Value.
		/// </summary>
		protected string GetHeaderFieldBody(string Name)
		{
			TElMessageHeader mh;
			TElMessageHeaderField mhf;
			string result = "";
			if (fMainPart == null)
				return result;
			mh = fMainPart.Header;
			if (mh != null)
			{
				mhf = mh.GetField(Name, 0);
				if (mhf != null)
					result = mhf.Body;
			}
			return result;
		}

		/// <summary>
		/// Returns the header's address list for this field name. If there is none, an empty list
		/// is created, named and handed to the header, so later reads return the same object and an
		/// assembled message carries the field. If registration throws, the new list is freed
		/// before the exception propagates.
		/// </summary>
		protected TElMailAddressList GetMailAddressList(string Name)
		{
			TElMessageHeader mh;
			TElMailAddressList result = null;
			Object temp;

			if (fMainPart == null)
				return result;
			mh = fMainPart.Header;
			if (mh == null)
				return result;
			result = mh.GetMailAddressList(Name, 0);
			if (result == null)
			{
				result = new TElMailAddressList();
				try
				{
					result.FieldName = Name;
					mh.AddMailAddressList(result);
				}
				catch (Exception)
				{
					temp = result;
					SBUtils.__Global.FreeAndNil(ref temp);
					result = (TElMailAddressList)(temp);
					throw;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces the named field in whichever form it exists, as a plain text field or as a
		/// parsed address list, with the given list object, which the header then holds. A null
		/// List throws NullReferenceException when FieldName is set, after the text field has
		/// already been deleted.
		/// </summary>
		protected void SetMailAddressList(string AName, TElMailAddressList List)
		{
			if (fMainPart == null || fMainPart.Header == null)
				return;

			fMainPart.Header.DeleteField(AName, 0);
			List.FieldName = AName;
			fMainPart.Header.DeleteMailAddressList(AName, 0);
			fMainPart.Header.AddMailAddressList(List);
		}

		/// <summary>
		/// Init runs before the defaults below, so the header fields it writes do not depend on
		/// them.
		/// </summary>
		public TElMessage(bool bCreateMainPart,string XMailer) : base()
		{
			TElMessage __self = this;
			__self.Init(bCreateMainPart, XMailer);

			FDefaultContentType = "text/plain";
			FMaxHeaderSize = 16384;
			FExtendedOptions = 31;
		}

		/// <summary>
		/// SetMainPart adopts AMainPart without copying. Init then creates a text/plain part only
		/// when AMainPart is null; otherwise it stamps the default fields a second time, including
		/// a new Date and Message-ID. ExtendedOptions is left at 0 here, so AllowLongLines and
		/// CombineParameters start off.
		/// </summary>
		public TElMessage(TElMessagePart AMainPart, string XMailer) : base()
		{
			TElMessage __self = this;

			__self.SetMainPart(AMainPart, false);
			__self.Init(AMainPart == null, XMailer);

			FDefaultContentType = "text/plain";
			FMaxHeaderSize = 16384;
			FMIMEPrefix = SBStrUtils.__Global.EmptyString;
		}

		public TElMessage(string XMailer) : this(true, XMailer)
		{
		}

		/// <summary>
		/// Frees the whole part tree through fMainPart and releases the string settings before the
		/// base class tears down.
		/// </summary>
		public override void Destroy()
		{
			object o;
			o = fMainPart;
			SBUtils.__Global.FreeAndNil(ref o);
			fMainPart = (TElMessagePart)(o);
			SBUtils.__Global.ReleaseString(ref FCharset);
			SBUtils.__Global.ReleaseString(ref FBodyEncoding);
			SBUtils.__Global.ReleaseString(ref FAttachEncoding);
			SBUtils.__Global.ReleaseString(ref FDefaultContentType);
			SBUtils.__Global.ReleaseString(ref FMIMEPrefix);
			base.Destroy();
		}

		/// <summary>
		/// Clear(false) keeps the part tree but still overwrites MIME-Version, X-Mailer (with the
		/// default value), Date and Message-ID on it, and resets charset, encodings and receipt
		/// flags. Clear(true) leaves fMainPart null, so those header writes are skipped.
		/// </summary>
		public virtual void Clear(bool bClearMainPart = true)
		{
			TElMessage __self = this;
			if (bClearMainPart)
			{
				object o;
				o = fMainPart;
				SBUtils.__Global.FreeAndNil(ref o);
				fMainPart = (TElMessagePart)(o);
			}
			fOptions = 0;
			__self.Init(false, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// Copies the source's part tree into the existing main part through TElMessagePart.Assign;
		/// the settings fields of this message are not copied.
		/// </summary>
		public void Assign(TElMessage Source)
		{
			fMainPart.Assign(Source.fMainPart);
		}
		
		/// <summary>
		/// An empty or null ContentType falls back to application/octet-stream. Otherwise the type
		/// and subtype pieces returned by GetContentTypePart and GetContentSubTypePart are set, and
		/// the subtype is trimmed. The part is then marked as an attachment, and FileName is added
		/// as the "name" parameter of Content-Type and the "filename" parameter of
		/// Content-Disposition.
		/// </summary>
		protected void SetFieldForAttachedData(TElMessagePart MessagePart, string ContentType, string FileName)
		{
			string mt;
			string ct;

			if (ContentType == null || ContentType.Length == 0)
			{
				MessagePart.SetContentType("application", true);
				MessagePart.SetContentSubtype("octet-stream", true);
			}
			else
			{
				mt = __Global.GetContentTypePart(ContentType);
				MessagePart.SetContentType(mt, true);
				ct = SBStrUtils.__Global.StringTrim(__Global.GetContentSubTypePart(ContentType));
				MessagePart.SetContentSubtype(ct, true);
				SBUtils.__Global.ReleaseString(ref ct);
			}

			TElMessageHeaderField mhf;

			MessagePart.SetContentDisposition("attachment", true);
			mhf = MessagePart.Header.GetField("Content-Type", 0);
			mhf.AddParam("name", FileName);
			MessagePart.SetContentDisposition("attachment", true);
			mhf = MessagePart.Header.GetField("Content-Disposition", 0);
			mhf.AddParam("filename", FileName);
		}

		/// <summary>
		/// A non-empty XMailer is written as X-Mailer. An empty or null one writes the built-in
		/// default text.
		/// </summary>
		protected void SetMailer(string XMailer = "")
		{
			if (fMainPart == null || fMainPart.Header == null)
			{
				return;
			}
			if (XMailer != null && XMailer.Length > 0)
			{
				fMainPart.Header.SetField("X-Mailer", XMailer, 0);
			}
			else
			{
				fMainPart.Header.SetField("X-Mailer", "SecureBlackbox, version: 20.0.8260.0", 0);
			}
		}

		/// <summary>
		/// Discards any current content, reads the top-level header from Source and lets a part
		/// class chosen for that header parse the rest of the stream. It returns the part's result
		/// code. If parsing fails and no exception handler claims the error, the message is cleared
		/// and 8 is returned, unless bit 8 of AOptions asks for the exception to be rethrown.
		/// </summary>
		public int ParseMessage(Stream Source, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			TElMessage __self = this;

			byte[] Data;
			TElMessageHeader Results;
			string mh_Charset;
			int nRes;
			Exception E;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(3))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBUtils.__Global.GetTimeLen() != 1)
				__Global.TickCounter();

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			// Clear(true) runs before the options are stored because Clear resets fOptions to 0;
			// it also resets FCharset to its default before detection below.
			Clear(true);
			fOptions = AOptions;
			Results = new TElMessageHeader();
			try
			{
				Results.AllowLongLines = (2 & FExtendedOptions) == 2;
				Results.CombineParameters = (4 & FExtendedOptions) == 4;
				// The start position is recorded before the header is read, so fBodyLen becomes
				// the number of bytes GetHeaderFromStream consumed. For example, a stream at
				// position 100 that advances to 612 gives 512.
				Results.fStreamPosBegin = (int)(Source.Position);

				Data = __Global.GetHeaderFromStream(Source, FMaxHeaderSize);
				try
				{
					Results.fBodyLen = (int)(Source.Position - Results.fStreamPosBegin);
					mh_Charset = HeaderCharset;
					Results.Parse(Data, ref mh_Charset, IgnoreHeaderNativeCharset);
				}
				finally
				{
					// The raw header bytes are released whether Parse succeeds or throws.
					SBUtils.__Global.ReleaseArray(ref Data);
				}
				// A charset found while parsing the header replaces FCharset, so a later
				// AssembleMessage with no explicit charset reuses it.
				if (!string.IsNullOrEmpty(mh_Charset))
					FCharset = mh_Charset;

				// The created part takes the parsed header. From here on the header belongs to
				// fMainPart, which is why the failure path frees Results only when the main part
				// does not hold it.
				fMainPart = TElMessagePart.MetaClass.Instance.CreatePartForHeader(Results, this, null);
				nRes = fMainPart.Parse(Results, Source, "", HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
			}
			catch (Exception e)
			{
				E = e;
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
					throw;
				if (fMainPart != null && fMainPart.Header != Results)
				{
					object o;
					o = Results;
					SBUtils.__Global.FreeAndNil(ref o);
					Results = (TElMessageHeader)(o);
				}
				Clear(true);
				// Bit 8 of AOptions selects rethrowing over returning the error code 8; the
				// message is cleared in both cases.
				if ((8 & AOptions) != 0)
					throw;
				nRes = 8;
			}
			return nRes;
		}

		/// <summary>
		/// Uses the stored charset, header encoding, body encoding and attachment encoding.
		/// </summary>
		public virtual int AssembleMessage(Stream Destination, bool bAssembleSource = false)
		{
			int result = AssembleMessage(Destination, FCharset, FHeaderEncoding, FBodyEncoding, FAttachEncoding, bAssembleSource);
			return result;
		}

		/// <summary>
		/// Returns 3 without writing when there is no main part. Any exception during assembly
		/// clears the whole message, including the part tree, before it propagates, so the caller
		/// loses the content.
		/// </summary>
		public virtual int AssembleMessage(Stream Destination, string ACharset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource = false)
		{
			TElMessage __self = this;

			int nRes;
			string aChar;

			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(3))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			if (SBUtils.__Global.GetTimeLen() != 1)
				__Global.TickCounter();

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());

			if (fMainPart != null)
			{
				try
				{
					// Receipt requests recorded while no header or no sender address was available
					// are written now, using whatever Sender or From holds at this point.
					if (FRequestReadReceipt)
						__self.SetRequestReadReceipt(true);
					if (FRequestDeliveryReceipt)
						__self.SetRequestDeliveryReceipt(true);

					// Charset precedence: ACharset if given, else the stored FCharset, else
					// "us-ascii".
					if (SBStrUtils.__Global.StringIsEmpty(ACharset))
					{
						if (SBStrUtils.__Global.StringIsEmpty(FCharset))
							aChar = "us-ascii";
						else
							aChar = FCharset;
					}
					else
						aChar = ACharset;

					if (SBUtils.__Global.GetTimeLen() != 1)
					{
						__self.SetMailer(
							string.Format("SecureBlackbox (TIME-LIMITED version, expires in {0} days)", SBUtils.__Global.GetRemainingDays()));
					}

					nRes = fMainPart.Assemble(Destination, aChar, HeaderEncoding, BodyEncoding, AttachEncoding, bAssembleSource);
				}
				catch (Exception)
				{
					Clear(true);
					throw;
				}
			}
			else
				nRes = 3;
			return nRes;
		}

		/// <summary>
		/// Scans the header from the last field back toward the first, stops at the first Received
		/// field it meets, and parses the date after that field's last ';'. If that field has no
		/// ';', its date does not parse, or no Received field is met, the method falls back to the
		/// Date header through GetDate. The loop stops at index 1, so field 0 is never examined.
		/// </summary>
		public DateTime GetMessageSentTime()
		{
			TElMessage __self = this;

			DateTime result;
			int i;
			int pos;
			TElMessageHeaderField mhf;
			string val;
			string __tmpStr1;

			result = SBUtils.__Global.EmptyDateTime();
			if (fMainPart == null || fMainPart.Header == null)
				return result;
			for (i = fMainPart.Header.FieldsCount - 1; i > 0; i--)
			{
				mhf = fMainPart.Header.GetField(i);
				if (__Global.WideSameText(mhf.Name, "Received"))
				{
					// The date of a Received trace field follows its final semicolon, so the last
					// ';' is searched for rather than the first.
					pos = SBStrUtils.__Global.WidePosLast(";", mhf.Body);
					if (pos < 0)
						break;
					val = SBStrUtils.__Global.StringSubstring(mhf.Body, pos + 1, (mhf.Body != null ? mhf.Body.Length : 0) - pos);
					if (((__tmpStr1 = val) != null ? __tmpStr1.Length : 0) > 0 && SBUtils.__Global.ParseRFC822TimeString(val, ref result))
					{
						SBUtils.__Global.ReleaseString(ref val);
						return result;
					}
					SBUtils.__Global.ReleaseString(ref val);
					break;
				}
			}
			__self.GetDate(ref result);
			return result;
		}

		/// <summary>
		/// Uses the first Received field from the top of the header and returns the date after its
		/// last ';'. It returns an empty DateTime when that field has no ';' or when no Received
		/// field exists. Unlike GetMessageSentTime there is no fallback to Date.
		/// </summary>
		public DateTime GetMessageReceivedTime()
		{
			DateTime result;
			int i;
			int pos;
			TElMessageHeaderField mhf;
			string val;
			string __tmpStr1;

			result = SBUtils.__Global.EmptyDateTime();
			if (fMainPart == null || fMainPart.Header == null)
				return result;

			for (i = 0; i < fMainPart.Header.FieldsCount; i++)
			{
				mhf = fMainPart.Header.GetField(i);
				if (__Global.WideSameText(mhf.Name, "Received"))
				{
					pos = SBStrUtils.__Global.WidePosLast(";", mhf.Body);
					if (pos < 0)
						return result;
					val = SBStrUtils.__Global.StringSubstring(mhf.Body, pos + 1, (mhf.Body != null ? mhf.Body.Length : 0) - pos);
					if (((__tmpStr1 = val) != null ? __tmpStr1.Length : 0) > 0)
					{
						SBUtils.__Global.ParseRFC822TimeString(val, ref result);
						SBUtils.__Global.ReleaseString(ref val);
					}

					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Picks the reply address in this order: the first Reply-To address; the From address only
		/// when the From list holds exactly one address; the first Sender address; and finally the
		/// first From address even when From lists several. A field still stored as text is parsed
		/// into an address list and swapped into the header in its place, so this getter can change
		/// the header.
		/// </summary>
		public TElMailAddress GetReplyToMailAddress()
		{
			TElMessage __self = this;

			TElMailAddress result;
			TElMessageHeader mh;
			TElMessageHeaderField mhf;
			TElMailAddressList mal;
			TElMailAddress ma;
			TElMailAddress fromAddress;
			Exception E;
			Object temp;

			result = null;
			if (fMainPart == null || fMainPart.Header == null)
				return result;
			mh = fMainPart.Header;

			mhf = mh.GetField("Reply-To", 0);
			if (mhf != null)
			{
				mal = mh.GetMailAddressList("Reply-To", 0);
				if (mal == null)
				{
					mal = new TElMailAddressList();
					try
					{
						// Parse runs before DeleteField, so a body that fails to parse leaves the
						// original text field in the header.
						mal.Parse(mhf.Body);
						mh.DeleteField("Reply-To", 0);
						mal.FieldName = "Reply-To";
						ma = mal.GetAddressFromAll(0);
						mh.AddMailAddressList(mal);
					}
					catch (Exception e)
					{
						E = e;
						// DefaultExceptionHandler decides whether the error propagates. When it
						// returns false, the half-built list is freed and this source is treated
						// as having no address.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
							throw;
						temp = mal;
						SBUtils.__Global.FreeAndNil(ref temp);
						mal = (TElMailAddressList)(temp);
						ma = null;
					}
				}
				else
					ma = mal.GetAddressFromAll(0);
				if (ma != null)
				{
					result = ma;
					return result;
				}
			}

			fromAddress = null;
			mhf = mh.GetField("From", 0);
			if (mhf != null)
			{
				mal = mh.GetMailAddressList("From", 0);
				if (mal == null)
				{
					mal = new TElMailAddressList();
					try
					{
						mal.Parse(mhf.Body);
						mh.DeleteField("From", 0);
						mal.FieldName = "From";
						fromAddress = mal.GetAddressFromAll(0);
						mh.AddMailAddressList(mal);
					}
					catch (Exception e)
					{
						E = e;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
							throw;
						temp = mal;
						SBUtils.__Global.FreeAndNil(ref temp);
						mal = (TElMailAddressList)(temp);
						fromAddress = null;
					}
				}
				else
					fromAddress = mal.GetAddressFromAll(0);
				// TotalCount is checked so that a From list naming several authors is passed over
				// in favour of Sender.
				if (mal != null && mal.TotalCount == 1 && fromAddress != null)
				{
					result = fromAddress;
					return result;
				}
			}
			mhf = mh.GetField("Sender", 0);
			if (mhf != null)
			{
				mal = mh.GetMailAddressList("Sender", 0);
				if (mal == null)
				{
					mal = new TElMailAddressList();
					try
					{
						mal.Parse(mhf.Body);
						mh.DeleteField("Sender", 0);
						mal.FieldName = "Sender";
						ma = mal.GetAddressFromAll(0);
						mh.AddMailAddressList(mal);
					}
					catch (Exception e)
					{
						E = e;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, __self.InternalObjectID))
							throw;
						temp = mal;
						SBUtils.__Global.FreeAndNil(ref temp);
						mal = (TElMailAddressList)(temp);
						ma = null;
					}
				}
				else
					ma = mal.GetAddressFromAll(0);
				if(ma != null)
				{
					result = ma;
					return result;
				}
			}

			// No Reply-To and no usable Sender: falls back to the first From address, which may be
			// null.
			result = fromAddress;
			return result;
		}

		/// <summary>
		/// Sets the field through SetField on the main part's header. It is the setter behind the
		/// CustomHeaders indexer and does nothing when there is no header.
		/// </summary>
		public void _SetCustomHeader(string HeaderName, string HeaderValue)
		{
			if (fMainPart == null || fMainPart.Header == null)
				return;

			fMainPart.Header.SetField(HeaderName, HeaderValue, 0);
		}

		public string GetCustomHeader(string HeaderName)
		{
			TElMessage __self = this;
			string result = __self.GetHeaderFieldValue(HeaderName);
			return result;
		}

		/// <summary>
		/// Reading returns the decoded value of the first matching field, or an empty string;
		/// writing goes through _SetCustomHeader.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CustomHeaders")]
		public string this[string HeaderName]
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetCustomHeader(HeaderName);
			}
			set 
			{
				TElMessage __self = this;
				__self._SetCustomHeader(HeaderName, value);
			}
		} 

		/// <summary>
		/// Same as the indexer setter, but returns the field object, or null when there is no
		/// header.
		/// </summary>
		public TElMessageHeaderField SetCustomHeader(string HeaderName, string HeaderValue)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField(HeaderName, HeaderValue, 0);
			return result;
		}

		private void _SetMessageID(string AMessageID)
		{
			TElMessage __self = this;
			__self.SetMessageID(AMessageID);
		}

		/// <summary>
		/// The stored value is passed through DeleteParentheses and DeleteWhitespaces, so a value
		/// written by SetMessageID as "&lt;abc@host&gt;" is read back in its unwrapped form.
		/// </summary>
		private string GetMessageID()
		{
			TElMessage __self = this;

			string result;
			result = __self.GetHeaderFieldValue("Message-ID");
			__Global.DeleteParentheses(ref result);
			__Global.DeleteWhitespaces(ref result);
			return result;
		}

		public string MessageID
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetMessageID();
			}
			set 
			{
				TElMessage __self = this;
				__self._SetMessageID(value);
			}
		} 

		/// <summary>
		/// A value that IsInParentheses accepts is stored as given; any other value is wrapped, so
		/// "abc@host" becomes "&lt;abc@host&gt;".
		/// </summary>
		public TElMessageHeaderField SetMessageID(string AMessageID)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
			if (__Global.IsInParentheses(AMessageID))
				result = fMainPart.Header.SetField("Message-ID", AMessageID, 0);
			else
				result = fMainPart.Header.SetField("Message-ID", "<" + AMessageID + ">", 0);
			return result;
		}

		/// <summary>
		/// Reads Resent-Message-ID and strips it the same way as GetMessageID.
		/// </summary>
		private string GetResentMessageID()
		{
			TElMessage __self = this;

			string result;
			result = __self.GetHeaderFieldValue("Resent-Message-ID");
			__Global.DeleteParentheses(ref result);
			__Global.DeleteWhitespaces(ref result);
			return result;
		}

		public string ResentMessageID
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentMessageID();
			}
		} 

		/// <summary>
		/// Wraps the value in angle brackets unless IsInParentheses already accepts it, as
		/// SetMessageID does.
		/// </summary>
		public TElMessageHeaderField SetResentMessageID(string AMessageID)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
			if (__Global.IsInParentheses(AMessageID))
				result = fMainPart.Header.SetField("Resent-Message-ID", AMessageID, 0);
			else
				result = fMainPart.Header.SetField("Resent-Message-ID", "<" + AMessageID + ">", 0);
			return result;
		}

		private string GetInReplyTo()
		{
			TElMessage __self = this;
			string result = __self.GetHeaderFieldValue("In-Reply-To");
			return result;
		}

		public string InReplyTo
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetInReplyTo();
			}
		} 

		public TElMessageHeaderField SetInReplyTo(string AInReplyTo)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("In-Reply-To", AInReplyTo, 0);
			return result;
		}

		/// <summary>
		/// Rebuilds the References value as space-separated "&lt;id&gt;" items. The value is split
		/// on '&lt;'. When only one piece results, the method adds a leading '&lt;' if the piece
		/// ends with '&gt;' and otherwise returns it unchanged. When there are several pieces, each
		/// is trimmed, its last character is dropped, its whitespace is removed and it is wrapped
		/// again in angle brackets. The last character is dropped whether or not it is '&gt;'.
		/// </summary>
		private string GetReferences()
		{
			TElMessage __self = this;

			string result;
			string[] refTmp;
			string s;
			int i;

			result = SBStrUtils.__Global.EmptyString;
			s = __self.GetHeaderFieldValue("References");
			if (SBStrUtils.__Global.StringIsEmpty(s))
				return result;
			refTmp = SBStrUtils.__Global.StringSplit(s, '<', true);
			if ((refTmp != null ? refTmp.Length : 0) == 1)
			{
				if (SBStrUtils.__Global.StringEndsWith(refTmp[0], ">"))
					result = "<" + refTmp[0];
				else
					result = refTmp[0];
				return result;
			}
			if (refTmp != null)
			for (i = 0; i <= refTmp.Length - 1; ++ i)
			{
				s = SBStrUtils.__Global.StringTrim(refTmp[i]);
				s = SBStrUtils.__Global.StringSubstring(s, 0, (s != null ? s.Length : 0) - 1);
				__Global.DeleteWhitespaces(ref s);
				refTmp[i] = "<" + s + ">";
			}
			if (refTmp != null)
			for (i = 0; i <= refTmp.Length - 1; ++ i)
			{
				if (SBStrUtils.__Global.StringIsEmpty(result))
					result = refTmp[i];
				else
					result = result + " " + refTmp[i];
			}

			return result;
		}

		public string References
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetReferences();
			}
		} 

		public TElMessageHeaderField SetReferences(string AReferences)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("References", AReferences, 0);
			return result;
		}

		private string GetKeywords()
		{
			TElMessage __self = this;
			string result = __self.GetHeaderFieldValue("Keywords");
			return result;
		}

		public string Keywords
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetKeywords();
			}
		} 

		public TElMessageHeaderField SetKeywords(string AKeywords)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("Keywords", AKeywords, 0);
			return result;
		}

		private string GetSubject()
		{
			TElMessage __self = this;
			string result = __self.GetHeaderFieldValue("Subject");
			return result;
		}

		public string Subject
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetSubject();
			}
		} 

		public TElMessageHeaderField SetSubject(string ASubject)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("Subject", ASubject, 0);
			return result;
		}

		private string GetComments()
		{
			TElMessage __self = this;
			string result = __self.GetHeaderFieldValue("Comments");
			return result;
		}

		public string Comments
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetComments();
			}
		} 

		public TElMessageHeaderField SetComments(string AComments)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("Comments", AComments, 0);
			return result;
		}

		/// <summary>
		/// Parses the Date field as an RFC 822 date into DateTime. A missing field yields an empty
		/// string for the parser, and the return value reports whether parsing succeeded.
		/// </summary>
		public bool GetDate(ref DateTime DateTime)
		{
			TElMessage __self = this;
			bool result = SBUtils.__Global.ParseRFC822TimeString(__self.GetHeaderFieldValue("Date"), ref DateTime);
			return result;
		}

		/// <summary>
		/// Formats ADateTime as an RFC 822 date string through
		/// UniversalDateTimeToRFC822DateTimeString and stores it in the Date field.
		/// </summary>
		public TElMessageHeaderField SetDate(DateTime ADateTime)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("Date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(ADateTime), 0);
			return result;
		}

		public bool GetResentDate(ref DateTime DateTime)
		{
			TElMessage __self = this;

			bool result;
			result = SBUtils.__Global.ParseRFC822TimeString(__self.GetHeaderFieldValue("Resent-Date"), ref DateTime);
			return result;
		}

		public TElMessageHeaderField SetResentDate(DateTime DateTime)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
				result = fMainPart.Header.SetField("Resent-Date", SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString(DateTime), 0);
			return result;
		}

		/// <summary>
		/// Reads Return-path and passes it through DeleteParentheses; whitespace is left as it is,
		/// unlike the message ID getters.
		/// </summary>
		private string GetReturnPath()
		{
			TElMessage __self = this;

			string result;
			result = __self.GetHeaderFieldValue("Return-path");
			__Global.DeleteParentheses(ref result);
			return result;
		}

		public string ReturnPath
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetReturnPath();
			}
		} 

		/// <summary>
		/// Wraps the value in angle brackets unless IsInParentheses already accepts it.
		/// </summary>
		public TElMessageHeaderField SetReturnPath(string AReturnPath)
		{
			TElMessageHeaderField result;
			if (fMainPart == null || fMainPart.Header == null)
				result = null;
			else
			if (__Global.IsInParentheses(AReturnPath))
				result = fMainPart.Header.SetField("Return-path", AReturnPath, 0);
			else
				result = fMainPart.Header.SetField("Return-path", "<" + AReturnPath + ">", 0);
			return result;
		}

		/// <summary>
		/// Each address-list property below uses GetMailAddressList and SetMailAddressList under a
		/// fixed field name. Reading creates and registers an empty list if the field is absent,
		/// and writing hands the list object to the header.
		/// </summary>
		private TElMailAddressList GetReplyTo()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Reply-To");
			return result;
		}

		private void SetReplyTo(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Reply-To", Addresses);
		}

		public TElMailAddressList ReplyTo
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetReplyTo();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetReplyTo(value);
			}
		} 

		private TElMailAddressList GetResentReplyTo()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-Reply-To");
			return result;
		}

		private void SetResentReplyTo(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-Reply-To", Addresses);
		}

		public TElMailAddressList ResentReplyTo
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentReplyTo();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentReplyTo(value);
			}
		} 

		private TElMailAddressList GetFrom()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("From");
			return result;
		}

		private void SetFrom(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("From", Addresses);
		}

		public TElMailAddressList From
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetFrom();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetFrom(value);
			}
		} 

		private TElMailAddressList GetResentFrom()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-From");
			return result;
		}

		private void SetResentFrom(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-From", Addresses);
		}

		public TElMailAddressList ResentFrom
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentFrom();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentFrom(value);
			}
		} 

		private TElMailAddressList GetSender()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Sender");
			return result;
		}

		private void SetSender(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Sender", Addresses);
		}

		public TElMailAddressList Sender
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetSender();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetSender(value);
			}
		} 

		private TElMailAddressList GetResentSender()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-Sender");
			return result;
		}

		private void SetResentSender(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-Sender", Addresses);
		}

		public TElMailAddressList ResentSender
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentSender();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentSender(value);
			}
		} 

		private TElMailAddressList GetTo()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("To");
			return result;
		}

		private void SetTo(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("To", Addresses);
		}

		/// <summary>
		/// Named with a trailing underscore; it maps to the "To" field.
		/// </summary>
		public TElMailAddressList To_
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetTo();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetTo(value);
			}
		} 

		private TElMailAddressList GetResentTo()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-To");
			return result;
		}

		private void SetResentTo(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-To", Addresses);
		}

		public TElMailAddressList ResentTo
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentTo();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentTo(value);
			}
		} 

		private TElMailAddressList GetCC()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("CC");
			return result;
		}

		private void SetCC(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("CC", Addresses);
		}

		public TElMailAddressList CC
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetCC();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetCC(value);
			}
		} 

		private TElMailAddressList GetResentCC()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-CC");
			return result;
		}

		private void SetResentCC(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-CC", Addresses);
		}

		public TElMailAddressList ResentCC
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentCC();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentCC(value);
			}
		} 

		private TElMailAddressList GetBCC()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("BCC");
			return result;
		}

		private void SetBCC(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("BCC", Addresses);
		}

		public TElMailAddressList BCC
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetBCC();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetBCC(value);
			}
		} 
		
		private TElMailAddressList GetResentBCC()
		{
			TElMessage __self = this;
			TElMailAddressList result = __self.GetMailAddressList("Resent-BCC");
			return result;
		}

		private void SetResentBCC(TElMailAddressList Addresses)
		{
			TElMessage __self = this;
			__self.SetMailAddressList("Resent-BCC", Addresses);
		}

		public TElMailAddressList ResentBCC
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetResentBCC();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetResentBCC(value);
			}
		} 
		
		public TElMessagePart MainPart
		{ 
			get { return fMainPart; }
		} 

		/// <summary>
		/// Walks the subtree depth first and points every descendant's fMessage at this message.
		/// Parts added from another message otherwise still refer to their old owner.
		/// </summary>
		public void AssignMessageToParts(TElMessagePart mp)
		{
			int i;
			int count;
			TElMessagePart part;

			count = mp.PartsCount;
			for (i = 0; i < count; i++)
			{
				part = mp.GetPart(i);
				part.fMessage = this;
				if (part.PartsCount > 0)
					AssignMessageToParts(part);
			}
		}

		/// <summary>
		/// Captures the old X-Mailer before the old tree is freed, then adopts AMainPart or a clone
		/// of it, claims every part for this message and detaches the new root from any parent.
		/// Init then stamps the default fields again with the saved mailer, so Date and Message-ID
		/// are replaced. A null AMainPart leaves the message with no main part and returns null.
		/// </summary>
		public TElMessagePart SetMainPart(TElMessagePart AMainPart, bool bMakeCopy)
		{
			TElMessage __self = this;

			TElMessagePart result;
			string disp;
			object o;

			disp = SBStrUtils.__Global.EmptyString;
			if (fMainPart != null)
				disp = __self.get_HeaderFieldValues("X-Mailer");
			o = fMainPart; SBUtils.__Global.FreeAndNil(ref o); fMainPart = (TElMessagePart)(o);
			result = null;
			if (AMainPart == null)
				return result;
			if (bMakeCopy)
				fMainPart = AMainPart.Clone();
			else
				fMainPart = AMainPart;
			fMainPart.fMessage = this;
			if (fMainPart.PartsCount > 0)
				AssignMessageToParts(fMainPart);

			fMainPart.fParent = null;
			__self.Init(false, disp);
			result = fMainPart;
			SBUtils.__Global.ReleaseString(ref disp);
			return result;
		}

		/// <summary>
		/// A multipart root reports its own attachment count. A single root part counts 1 if it is
		/// itself an attachment and 0 otherwise.
		/// </summary>
		private int GetAttachmentsCount()
		{
			TElMessage __self = this;

			int result;
			TElMessagePart mp;

			result = 0;
			mp = __self.MainPart;
			if (mp == null)
				return result;
			if (mp.IsMultipart())
				result = mp.AttachmentsCount;
			else
			if (mp.IsAttachment())
				result = 1;
			return result;
		}

		public int AttachmentsCount
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetAttachmentsCount();
			}
		} 

		/// <summary>
		/// For a single-part message that is an attachment, the main part is returned for any
		/// Index. A non-attachment single part gives null.
		/// </summary>
		public TElMessagePart GetAttachment(int Index)
		{
			TElMessage __self = this;
			TElMessagePart result;
			result = __self.MainPart;
			if (result == null)
				return result;
			if (result.IsMultipart())
				result = ((TElMultiPartList)(result)).get_Attachments(Index);
			else
			if (!result.IsAttachment())
				result = null;
			return result;
		}

		public TElMessagePart get_Attachments(int Index)
		{
			TElMessage __self = this;
			return __self.GetAttachment(Index);
		}

		/// <summary>
		/// True when a request is pending in the flag, or when the header holds a
		/// Disposition-Notification-To field, either parsed as an address list or still in text
		/// form.
		/// </summary>
		private bool GetRequestReadReceipt()
		{
			bool result;
			if (FRequestReadReceipt)
				result = true;
			else
			if (fMainPart == null || fMainPart.Header == null)
				result = false;
			else
				result = fMainPart.Header.GetMailAddressList("Disposition-Notification-To", 0) != null || fMainPart.Header.GetField("Disposition-Notification-To", 0) != null;
			return result;
		}

		/// <summary>
		/// Turning the request on writes the first Sender address, or else the first From address,
		/// into Disposition-Notification-To, replacing any list there. Reading Sender and From
		/// registers empty lists for them if they were absent. With no address, or when turning it
		/// off, the field is removed in whichever form it exists and the flag keeps Value, so
		/// AssembleMessage can try again later.
		/// </summary>
		private void SetRequestReadReceipt(bool Value)
		{
			TElMessage __self = this;

			string address;
			TElMailAddressList mal;

			if (fMainPart == null || fMainPart.Header == null)
			{
				FRequestReadReceipt = Value;
				return;
			}

			address = SBStrUtils.__Global.EmptyString;
			if (Value)
			{
				if (__self.Sender != null && __self.Sender.Count != 0)
					address = __self.Sender.GetAddress(0).Address;
				else
				if (__self.From != null && __self.From.Count > 0)
					address = __self.From.GetAddress(0).Address;
			}

			mal = fMainPart.Header.GetMailAddressList("Disposition-Notification-To", 0);

			if (SBStrUtils.__Global.StringIsEmpty(address))
			{
				if (mal != null)
				{
					fMainPart.Header.DeleteMailAddressList("Disposition-Notification-To", 0);
				}
				else
				{
					fMainPart.Header.DeleteField("Disposition-Notification-To", 0);
				}

				FRequestReadReceipt = Value;
			}
			else
			{
				if (mal == null)
				{
					mal = new TElMailAddressList();
					mal.FieldName = "Disposition-Notification-To";
					fMainPart.Header.AddMailAddressList(mal);
				}

				mal.Clear();
				mal.AddAddress(SBStrUtils.__Global.EmptyString, address);
			}
		}

		public bool RequestReadReceipt
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetRequestReadReceipt();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetRequestReadReceipt(value);
			}
		} 

		/// <summary>
		/// Same as GetRequestReadReceipt, but for the Return-Receipt-To field.
		/// </summary>
		private bool GetRequestDeliveryReceipt()
		{
			bool result;
			if (FRequestDeliveryReceipt)
				result = true;
			else
			if (fMainPart == null || fMainPart.Header == null)
				result = false;
			else
				result = fMainPart.Header.GetMailAddressList("Return-Receipt-To", 0) != null || fMainPart.Header.GetField("Return-Receipt-To", 0) != null;
			return result;
		}

		/// <summary>
		/// Mirrors SetRequestReadReceipt for the Return-Receipt-To field: the Sender address, else
		/// the From address, goes into the list, and with no address the field is removed and the
		/// flag is kept for AssembleMessage.
		/// </summary>
		private void SetRequestDeliveryReceipt(bool Value)
		{
			TElMessage __self = this;

			string address;
			TElMailAddressList mal;

			if (fMainPart == null || fMainPart.Header == null)
			{
				FRequestDeliveryReceipt = Value;
				return;
			}

			address = SBStrUtils.__Global.EmptyString;
			if (Value)
			{
				if (__self.Sender != null && __self.Sender.Count != 0)
					address = __self.Sender.GetAddress(0).Address;
				else
				if (__self.From != null && __self.From.Count > 0)
					address = __self.From.GetAddress(0).Address;
			}

			mal = fMainPart.Header.GetMailAddressList("Return-Receipt-To", 0);

			if (SBStrUtils.__Global.StringIsEmpty(address))
			{
				if (mal != null)
					fMainPart.Header.DeleteMailAddressList("Return-Receipt-To", 0);
				else
					fMainPart.Header.DeleteField("Return-Receipt-To", 0);
				FRequestDeliveryReceipt = Value;
			}
			else
			{
				if (mal == null)
				{
					mal = new TElMailAddressList();
					mal.FieldName = "Return-Receipt-To";
					fMainPart.Header.AddMailAddressList(mal);
				}
				mal.Clear();
				mal.AddAddress(SBStrUtils.__Global.EmptyString, address);
			}
		}

		public bool RequestDeliveryReceipt
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetRequestDeliveryReceipt();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetRequestDeliveryReceipt(value);
			}
		} 

		/// <summary>
		/// Only the text before the first space of X-Priority is compared. For example "1
		/// (Highest)" gives "1" and mpHighest. "3", a missing field or any unknown value all give
		/// mpNormal.
		/// </summary>
		private TElMIMEMessagePriority GetPriority()
		{
			int i;
			TElMessageHeaderField mhf;
			string s;
			TElMIMEMessagePriority result = TElMIMEMessagePriority.mpNormal;
			if (fMainPart == null || fMainPart.Header == null)
				return result;

			mhf = fMainPart.Header.GetField("X-Priority", 0);
			if (mhf == null)
				return result;
			s = mhf.Value;
			i = SBStrUtils.__Global.StringIndexOf(s, ' ');
			if (i >= 0)
				s = SBStrUtils.__Global.StringSubstring(s, 0, i - 0);
			if (SBStrUtils.__Global.StringEquals(s, "1"))
				result = TElMIMEMessagePriority.mpHighest;
			else
			if (SBStrUtils.__Global.StringEquals(s, "2"))
				result = TElMIMEMessagePriority.mpHigh;
			else
			if (SBStrUtils.__Global.StringEquals(s, "4"))
				result = TElMIMEMessagePriority.mpLow;
			else
			if (SBStrUtils.__Global.StringEquals(s, "5"))
				result = TElMIMEMessagePriority.mpLowest;

			return result;
		}

		/// <summary>
		/// Writes the numeric level followed by a label in parentheses, the form GetPriority reads
		/// back.
		/// </summary>
		private void SetPriority(TElMIMEMessagePriority Value)
		{
			if (fMainPart == null || fMainPart.Header == null)
				return;

			switch (Value)
			{
				case TElMIMEMessagePriority.mpLowest:
					fMainPart.Header.SetField("X-Priority", "5 (Lowest)", 0);
					break;
				case TElMIMEMessagePriority.mpLow:
					fMainPart.Header.SetField("X-Priority", "4 (Low)", 0);
					break;
				case TElMIMEMessagePriority.mpNormal:
					fMainPart.Header.SetField("X-Priority", "3 (Normal)", 0);
					break;
				case TElMIMEMessagePriority.mpHigh:
					fMainPart.Header.SetField("X-Priority", "2 (High)", 0);
					break;
				case TElMIMEMessagePriority.mpHighest:
					fMainPart.Header.SetField("X-Priority", "1 (Highest)", 0);
					break;
			}
		}

		public TElMIMEMessagePriority Priority
		{ 
			get 
			{
				TElMessage __self = this;
				return __self.GetPriority();
			}
			set 
			{
				TElMessage __self = this;
				__self.SetPriority(value);
			}
		} 
		
		/// <summary>
		/// When the root is already multipart, the data is handed to it. If that adds a part, the
		/// new part at the old count index is marked as an attachment and returned; otherwise null
		/// is returned. Otherwise a multipart root is created, the existing part becomes its first
		/// child, and the method calls itself once more, this time taking the multipart branch.
		/// </summary>
		public TElMessagePart AttachData(string ContentType, string FileName, Stream Stream, int DataSize = 2147483647, bool bMakeCopy = false)
		{
			TElMessage __self = this;

			TElMessagePart result;
			TElMessagePart mp;
			TElMultiPartList MPList;
			TElMultiPartList mpl1;
			int cnt;
			TElMessageHeader t;
			TElMessageHeaderField a, b;

			result = null;

			mp = __self.MainPart;
			// Without a main part, this overload creates a multipart container, as the string
			// and byte array overloads do.
			if (mp != null && mp.IsMultipart())
			{
				MPList = (TElMultiPartList)(mp);
				cnt = MPList.GetPartsCount();
				// SetData on the multipart root is expected to append one child part; comparing
				// counts before and after is how the new part is found.
				mp.SetData(Stream, DataSize, bMakeCopy);
				if (MPList.GetPartsCount() != cnt)
				{
					result = MPList.GetPart(cnt);
					__self.SetFieldForAttachedData(result, ContentType, FileName);
				}
			}
			else
			{
				mpl1 = new TElMultiPartList(this, null);
				if (mp != null)
					mpl1.AddPart(mp, false, -1);

				fMainPart = mpl1;

				if (mp == null)
					__self.InitDefaultFields("");
				else
				{
					// Headers are swapped so that From, Subject and the other message fields move
					// up to the new container. Then the Content-Type field objects are swapped
					// back, so the container keeps its multipart type and the old part keeps its
					// own type.
					t = mp.fHeader;
					mp.fHeader = mpl1.fHeader;
					mpl1.fHeader = t;

					a = mpl1.fHeader.GetField("Content-Type", 0);
					b = mp.fHeader.GetField("Content-Type", 0);
					mpl1.fHeader.SetField(b);
					mp.fHeader.SetField(a);
				}

				result = __self.AttachData(ContentType, FileName, Stream, DataSize, bMakeCopy);
			}
			return result;
		}
		
		/// <summary>
		/// Same flow as the stream overload, for string data. The new multipart root is installed
		/// before the old part is added to it.
		/// </summary>
		public TElMessagePart AttachData(string ContentType, string FileName, string wsData)
		{
			TElMessage __self = this;

			TElMessagePart result, mp, oldPart;
			TElMultiPartList mpl, mpl1;
			int cnt;
			TElMessageHeader th;
			TElMessageHeaderField a, b;
			object t;

			result = null;
			mp = __self.MainPart;
			if (mp != null && mp.IsMultipart())
			{
				mpl = (TElMultiPartList)(mp);
				cnt = mpl.GetPartsCount();
				mp.SetData(wsData);
				if (mpl.GetPartsCount() != cnt)
				{
					result = mpl.GetPart(cnt);
					__self.SetFieldForAttachedData(result, ContentType, FileName);
				}
			}
			else
			{
				mpl1 = new TElMultiPartList(this, null);
				fMainPart = mpl1;
				if (mp != null)
				{
					oldPart = mp;
					try
					{
						fMainPart.AddPart(mp, false, -1);
						mp = null;
					}
					finally
					{
						t = mp;
						SBUtils.__Global.FreeAndNil(ref t);
						mp = (TElMessagePart)(t);
					}
					th = oldPart.fHeader;
					oldPart.fHeader = fMainPart.fHeader;
					mpl1.fHeader = th;
					a = fMainPart.fHeader.GetField("Content-Type", 0);
					b = oldPart.fHeader.GetField("Content-Type", 0);
					fMainPart.fHeader.SetField(b);
					oldPart.fHeader.SetField(a);
				}
				else
				{
					__self.InitDefaultFields("");
				}
				// The recursive call now finds a multipart root and attaches through it.
				result = __self.AttachData(ContentType, FileName, wsData);
			}

			return result;
		}

		/// <summary>
		/// Same flow as the other overloads for a slice of a byte array. Content-Type values are
		/// swapped here as strings through SetField rather than as field objects, and both parts
		/// must already have a Content-Type field.
		/// </summary>
		public TElMessagePart AttachData(string ContentType, string FileName, byte[] Buffer, int Offset, int Count)
		{
			TElMessage __self = this;

			TElMessagePart result;
			TElMessagePart mp, oldPart;
			TElMultiPartList mpl;
			int cnt;
			TElMessageHeader th;
			string ct1;
			string ct2;
			object t;

			result = null;
			mp = __self.MainPart;
			if (mp != null && mp.IsMultipart())
			{
				mpl = (TElMultiPartList)(mp);
				cnt = mpl.GetPartsCount();
				mp.SetData(Buffer, Offset, Count);
				if (mpl.GetPartsCount() != cnt)
				{
					result = mpl.GetPart(cnt);
					__self.SetFieldForAttachedData(result, ContentType, FileName);
				}
			}
			else
			{
				fMainPart = new TElMultiPartList(this, null);
				if (mp != null)
				{
					oldPart = mp;
					try
					{
						fMainPart.AddPart(mp, false, -1);
						mp = null;
					}
					finally
					{
						t = mp;
						SBUtils.__Global.FreeAndNil(ref t);
						mp = (TElMessagePart)(t);
					}
					th = oldPart.fHeader;
					oldPart.fHeader = fMainPart.fHeader;
					fMainPart.fHeader = th;
					ct1 = fMainPart.fHeader.GetField("Content-Type", 0).Value;
					ct2 = oldPart.fHeader.GetField("Content-Type", 0).Value;
					fMainPart.fHeader.SetField("Content-Type", ct2, 0);
					oldPart.fHeader.SetField("Content-Type", ct1, 0);
				}
				else
				{
					__self.InitDefaultFields("");
				}

				result = __self.AttachData(ContentType, FileName, Buffer, Offset, Count);
			}
			return result;
		}
		
		/// <summary>
		/// Reads the whole file into memory with read-only access that shares read access, and
		/// attaches it under the file name with its directory stripped. An empty or null FileName,
		/// or a zero-length file, attaches nothing and returns null. The stream is closed and the
		/// buffer released even when attaching throws.
		/// </summary>
		public TElMessagePart AttachFile(string ContentType, string FileName)
		{
			TElMessage __self = this;

			FileStream fs;
			int fsLen;
			byte[] Buffer;
			TElMessagePart result;
			object tempObj;

			Buffer = null;

			result = null;
			if (string.IsNullOrEmpty(FileName))
				return result;
			fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			try
			{
				fsLen = (int)(fs.Length);
				if (fsLen != 0)
				{
					SBUtils.__Global.SetLength(ref Buffer, fsLen);
					try
					{
						fs.Read(Buffer, 0, fsLen);
						result = __self.AttachData(ContentType, SBStrUtils.__Global.SBExtractFileName(FileName),
							Buffer, 0, fsLen);
					}
					finally
					{
						SBUtils.__Global.ReleaseArray(ref Buffer);
					}
				}
			}
			finally
			{
				tempObj = fs;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				fs = (FileStream)(tempObj);
			}
			return result;
		}
		
		/// <summary>
		/// Indexed getter returning the decoded value of the first field with this name, or an
		/// empty string.
		/// </summary>
		public string get_HeaderFieldValues(string HeaderFieldName)
		{
			TElMessage __self = this;
			return __self.GetHeaderFieldValue(HeaderFieldName);
		}

		public TElMessageHeaderField get_HeaderFields(string HeaderFieldName)
		{
			TElMessage __self = this;
			return __self.GetHeaderField(HeaderFieldName);
		}

		/// <summary>
		/// Attachment transfer encoding used by the parameterless AssembleMessage overload;
		/// InitDefaultFields sets it to "base64".
		/// </summary>
		public string AttachEncoding
		{ 
			get { return FAttachEncoding; }
			set { FAttachEncoding = value; }
		} 
		
		public string BodyEncoding
		{ 
			get { return FBodyEncoding; }
			set { FBodyEncoding = value; }
		} 
		
		/// <summary>
		/// Default charset for assembly. InitDefaultFields resets it to "iso-8859-1", and
		/// ParseMessage replaces it with a charset detected in the header.
		/// </summary>
		public string Charset
		{ 
			get { return FCharset; }
			set { FCharset = value; }
		} 
		
		public TElHeaderEncoding HeaderEncoding
		{ 
			get { return FHeaderEncoding; }
			set { FHeaderEncoding = value; }
		} 
		
		/// <summary>
		/// Bit flags read by ParseMessage, where 2 enables AllowLongLines and 4 enables
		/// CombineParameters.
		/// </summary>
		public short ExtendedOptions
		{ 
			get { return FExtendedOptions; }
			set { FExtendedOptions = value; }
		} 
		
		public string MIMEPrefix
		{ 
			get { return FMIMEPrefix; }
			set { FMIMEPrefix = value; }
		} 
		
		public string DefaultContentType
		{ 
			get { return FDefaultContentType; }
			set { FDefaultContentType = value; }
		} 
		
		/// <summary>
		/// Limit passed to GetHeaderFromStream when ParseMessage reads the top-level header.
		/// </summary>
		public int MaxHeaderSize
		{ 
			get { return FMaxHeaderSize; }
			set { FMaxHeaderSize = value; }
		} 
	} 
}
#pragma warning restore 1591
