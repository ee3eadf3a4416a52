/*
 * Holds one mailbox entry (display name, address, comments and a raw flag) and writes it as a
 * header field into a byte array. Assemble first calls IsAddress, which may swap alias and address
 * so that an e-mail-looking alias becomes the address; IsAlias then decides whether the alias is
 * written and the address is wrapped in angle brackets. Text is passed through a
 * TWideStringMIMEStream to the shared AssemblePart helper, using either the caller's converter or
 * a temporary UTF-16-to-charset converter. Before each piece is written, a CRLF plus space is
 * inserted if the current line plus the piece would exceed 81 characters.
 */
using System;
using SBAESCommon;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBBaseClasses;
using SBLists;
using SBMIMEStream;
using SBMIMECommon;
using SBMIMEDataTypes;




namespace SBMIME
{
	public class TElMailAddress : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Display-name part of the entry; it may hold an e-mail address, which GetAlias and
		/// IsAddress treat specially.
		/// </summary>
		protected internal string fAlias;
		protected internal string fAddress;
		protected internal string FComments;
		/// <summary>
		/// When set, Assemble writes only the address, with no alias and no angle brackets; the
		/// list parser sets it for trailing text that had no address punctuation.
		/// </summary>
		protected internal bool FRawMode;

		protected internal string GetAlias()
		{
			string result;
			if (!__Global.IsEmail(fAlias))
			{
				result = fAlias;
				return result;
			}
			else
			{
				result = fAddress;
				return result;
			}
		}

		protected internal string GetAddress()
		{
			string result;
			result = fAddress;
			return result;
		}

		/// <summary>
		/// Any non-empty address counts as an e-mail here without a format check; the alias is
		/// tested with IsEmail only when the address is empty.
		/// </summary>
		protected internal bool IsEmail()
		{
			bool result;
			if ((fAddress != null) && (fAddress.Length > 0))
			{
				result = true;
			}
			else
			{
				if ((fAlias != null) && (fAlias.Length > 0))
				{
					result = __Global.IsEmail(fAlias);
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		
		public TElMailAddress()
		{
			fAlias = SBStrUtils.__Global.EmptyString;
			fAddress = SBStrUtils.__Global.EmptyString;
			FComments = SBStrUtils.__Global.EmptyString;
			FRawMode = false;
		}

		/// <summary>
		/// Stores both arguments exactly as given; any alias/address swap happens later in
		/// IsAddress.
		/// </summary>
		public TElMailAddress(string Alias, string Address) : this()
		{
			fAlias = Alias;	
			fAddress = Address;
		}
		
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref fAlias);
			SBUtils.__Global.ReleaseString(ref fAddress);
			SBUtils.__Global.ReleaseString(ref FComments);
			base.Destroy();
		}

		/// <summary>
		/// Reads Address and Alias through the properties, which return the raw fields, so the copy
		/// is not affected by GetAlias's substitution.
		/// </summary>
		public TElMailAddress Clone()
		{
			TElMailAddress result = new TElMailAddress();
			result.fAddress = this.Address;
			result.fAlias = this.Alias;
			result.FComments = this.FComments;
			result.FRawMode = this.FRawMode;
			return result;
		}

		/// <summary>
		/// True whenever either field holds text, so an entry carrying only a display name still
		/// gets assembled. When only the alias holds an e-mail address, the alias and the address
		/// are swapped, so the mailbox is written as the address.
		/// </summary>
		public bool IsAddress()
		{
			bool result;
			string TempStr;
			if (__Global.IsEmail(fAddress))
			{
				result = true;
			}
			else
			{
				if (__Global.IsEmail(fAlias))
				{
					TempStr = fAddress;
					fAddress = fAlias;
					result = true;
					fAlias = TempStr;
				}
				else
				{
					if (!SBStrUtils.__Global.StringIsEmpty(fAddress))
					{
						result = true;
					}
					else
					{
						if (!SBStrUtils.__Global.StringIsEmpty(fAlias))
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// True whenever the address passes IsEmail, even if the alias is empty, so such an address
		/// is always bracketed and the alias step still runs with an empty string; otherwise both
		/// fields must be non-empty.
		/// </summary>
		public bool IsAlias()
		{
			bool result;
			if (__Global.IsEmail(fAddress))
			{
				result = true;
			}
			else
			{
				result = (!SBStrUtils.__Global.StringIsEmpty(fAddress) && !SBStrUtils.__Global.StringIsEmpty(fAlias));
			}
			return result;
		}

		/// <summary>
		/// Splits the address at the '@' located by StringIndexOf, checks each character of an
		/// unquoted local part with IsValidForAtom, and returns false at the first rejected one; a
		/// domain containing '[' must also contain ']'.
		/// </summary>
		public bool IsValid()
		{
			string LocalEmail;
			string Domain;
			int i;
			int st = SBStrUtils.__Global.StringIndexOf(fAddress, '@');
			bool result = __Global.IsEmail(fAddress);
			if(result)
			{
				LocalEmail = fAddress.Substring(0, st);
				Domain = fAddress.Substring(st + 1);
				if(LocalEmail.StartsWith("\""))
					if (LocalEmail.EndsWith("\""))
						result = true;

				// The per-character atom check runs only when the local part contains no double
				// quote at all.
				if(!LocalEmail.Contains("\""))
				{
					for (i = 0; i < LocalEmail.Length; i++)
						if(!(SBBeansUtils.__Global.IsValidForAtom(LocalEmail[i])))
						{
							result = false;
							return result;
						}
				}

				if (Domain.Contains("["))
					if(!Domain.Contains("]"))
						result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Forwards to the shared helper: the stream carries the text, the helper appends its
		/// output to sResult, and the returned status is what Assemble reports.
		/// </summary>
		protected internal int AssemblePart(SBMIMEStream.TWideStringMIMEStream smWideStr, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding, bool AllowLongHeaderLines)
		{						
			return __Global.AssemblePart(smWideStr, ref sResult, Charset, Conv, Encoding, AllowLongHeaderLines);
		}

		/// <summary>
		/// Defaults to no header encoding and no long header lines.
		/// </summary>
		public int Assemble(string HeaderName, ref byte[] sResult, string Charset, TElConverter Conv)
		{
			return Assemble(HeaderName, ref sResult, Charset, Conv, SBMIME.TElHeaderEncoding.heNone, false);
		}

		public int Assemble(string HeaderName, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding)
		{
			return Assemble(HeaderName, ref sResult, Charset, Conv, Encoding, false);
		}

		public int Assemble(string HeaderName, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding, bool AllowLongHeaderLines)
		{
			int Result;
			SBMIMEStream.TWideStringMIMEStream smWideStr;
			TElConverter CreatedConv;
			byte[] TempB;

			// Returns 1 and leaves sResult untouched when IsAddress finds nothing to write; note
			// that IsAddress may swap the fields as a side effect.
			if (!IsAddress())
			{
				Result = 1;
			}				
			else
			{
				Result = 0;
				// Any prior contents of sResult are dropped; the output always starts with the
				// header name and a colon.
				sResult = null;
				smWideStr = null;
				//field-name:
				TempB = SBUtils.__Global.AnsiStringOfString(HeaderName + ":");
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, TempB);
				SBUtils.__Global.ReleaseString(ref TempB);
				//mailbox = addr-spec "<" rountg ":" addr-spec ">"
				smWideStr = new TWideStringMIMEStream(0);
				// A converter is built only when the caller passes none; it is freed in the inner
				// finally block, and a caller-supplied converter is never freed here.
				if (Conv == null)
				{
					CreatedConv = new TElConverter("utf-16", Charset);
				}
				else
				{
					CreatedConv = null;
				}
				try
				{
					try
					{
						if (FRawMode)
						{
							// Folding rule: for example, 70 characters already on the line plus a
							// 15-character address gives 85 > 81, so CRLF and a space are appended
							// first.
							if ((__Global.GetCharCount(sResult) + ((fAddress != null) ? fAddress.Length : 0)) > 81)
							{
								byte[] byteBuf;
								byteBuf = sResult;
								sResult = 
									SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, SBConstants.__Global.CRLFSPACEByteArray);
								SBUtils.__Global.ReleaseString(ref byteBuf);
							}
							// Quotes are added only for heNone and quoted-printable; other
							// encodings receive the bare text.
							smWideStr.WideData = ((Encoding == TElHeaderEncoding.heNone) || 
								(Encoding == TElHeaderEncoding.heQuotedPrintable)) ? __Global.Enquote(fAddress) : fAddress;
							Result = AssemblePart(smWideStr, ref sResult, Charset, (Conv != null) ? Conv : CreatedConv, Encoding, AllowLongHeaderLines);
						}
						else
						{	
							if (this.IsAlias())
							{
								if ((__Global.GetCharCount(sResult) + ((fAlias != null) ? fAlias.Length : 0)) > 81)
								{
									byte[] byteBuf;
									byteBuf = sResult;
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, SBConstants.__Global.CRLFSPACEByteArray);
									SBUtils.__Global.ReleaseString(ref byteBuf);
								}
								smWideStr.WideData = ((Encoding == TElHeaderEncoding.heNone) || 
									(Encoding == TElHeaderEncoding.heQuotedPrintable)) ? __Global.Enquote(fAlias) : fAlias;
								int ByteBufferLength = AssemblePart(smWideStr, ref sResult, Charset, (Conv != null) ? Conv : CreatedConv, Encoding, AllowLongHeaderLines);
								if (Result == 0)
									Result = ByteBufferLength;
							}
							// Either fold the line before the address or make sure exactly one
							// space separates it from the previous text, checking for a trailing
							// byte 32.
							if ((__Global.GetCharCount(sResult) + ((fAddress != null) ? fAddress.Length : 0)) > 81)
							{
								byte[] byteBuf;
								byteBuf = sResult;
								sResult = SBStrUtils.__Global.SBConcatAnsiStrings(byteBuf, SBConstants.__Global.CRLFSPACEByteArray);
								SBUtils.__Global.ReleaseString(ref byteBuf);
							}
							else
							{
								if (((sResult != null) ? sResult.Length : 0) > 0 && (sResult[((sResult != null) ? sResult.Length : 0) - 1] != 32))
								{
									sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, (byte)32);
								}
							}
							string byteTempStr;
							if (IsAlias())
								byteTempStr = "<" + fAddress + ">";
							else
								byteTempStr = fAddress;
							// The address bytes are appended directly, bypassing the converter and
							// AssemblePart.
							TempB = SBUtils.__Global.BytesOfString(byteTempStr);
							sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, TempB);
						}
					}
					finally
					{
						// CreatedConv is null when the caller supplied a converter, so only the
						// temporary one is released.
						object tempObject;
						tempObject = CreatedConv;
						SBUtils.__Global.FreeAndNil(ref tempObject);
						CreatedConv = (TElConverter)tempObject;
					}
					
				}
				finally
				{
					object tempObject;
					tempObject = smWideStr;
					SBUtils.__Global.FreeAndNil(ref tempObject);
					smWideStr = (SBMIMEStream.TWideStringMIMEStream)tempObject;
				}
			}
			
			return Result;
		}

		public string Alias
		{
			get
			{
				return fAlias;
			}
			set
			{
				fAlias = value;
			}
		}

		public string Address
		{
			get
			{
				return fAddress;
			}
			set
			{
				fAddress = value;
			}
		}
		
		public string Comments
		{
			get
			{
				return FComments;
			}
			set
			{
				FComments = value;
			}
		}
	
		public bool RawMode
		{
			get
			{
				return FRawMode;
			}
			set
			{
				FRawMode = value;
			}
		}
	}
}
