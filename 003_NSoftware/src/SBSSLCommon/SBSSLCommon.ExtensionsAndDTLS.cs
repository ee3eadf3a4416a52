/*
 * Defines the client-side SSL error type, several TLS extensions (certificate type response,
 * session ticket, trusted CAs, user name, client key share) and small holders for a certificate
 * URL entry, a PSK identity, a retransmission timer and a DTLS flight item. Each extension builds
 * its wire body in a GetExtensionData override and answers the base class's queries about
 * protocol-version support and TLS 1.3 placement with constant values. The extensions holding
 * lists of objects (trusted CAs, key shares) own those objects. They free every item before
 * emptying the list, and Destroy does this before freeing the list itself. The timer wrapper
 * forwards its inner timer's ticks to its own OnTimer handlers.
 */
using System;
using System.Collections;

using SBConstants;
using SBTypes;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBLists;
using SBTimer;
using SBSSLConstants;
using SBPublicKeyCrypto;
using SBASN1Tree;

namespace SBSSLCommon
{
	/// <summary>
	/// Client-side SSL error; each constructor passes its arguments unchanged to the matching
	/// EElSSLError constructor, so message formatting and error-code handling come from the base
	/// class.
	/// </summary>
	public class EElSSLClientError : SBSSLCommon.EElSSLError
	{
		public EElSSLClientError(string AMessage) : base(AMessage)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElSSLClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElSSLClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	/// <summary>
	/// Extension whose body is a single byte holding a certificate type, mirrored in FCertType.
	/// </summary>
	public class TElCertificateTypeResponse : SBSSLCommon.TElCustomSSLExtension
	{
		/// <summary>
		/// Copy of the first byte of the last non-empty body passed to SetExtensionData;
		/// GetExtensionData rebuilds the body from this field alone.
		/// </summary>
		private byte FCertType;

		/// <summary>
		/// Wraps the value in a one-byte buffer and routes it through SetExtensionData, so the base
		/// class's stored data and FCertType are both updated.
		/// </summary>
		private void SetCertType(SBSSLConstants.TElSSLCertificateType Value)
		{
			byte[] LBuffer = null;

			SBUtils.__Global.SetLength(ref LBuffer, 1);
			LBuffer[0] = (byte)((byte)Value);
			this.SetExtensionData(LBuffer);
			SBUtils.__Global.ReleaseArray(ref LBuffer);
		}

		private SBSSLConstants.TElSSLCertificateType GetCertType()
		{
			// The GetExtensionData override here returns a one-byte array, so reading index 0 is
			// in range.
			byte[] LBuffer = this.GetExtensionData();
			SBSSLConstants.TElSSLCertificateType result = (SBSSLConstants.TElSSLCertificateType)LBuffer[0];
			SBUtils.__Global.ReleaseArray(ref LBuffer);
			return result;
		}

		protected override int  GetExtensionType()
		{
			int result;
			
			result = base.GetExtensionType();
			// The base type is kept only when it is 19, 20 or 9; any other value is reported as 9.
			if ((result != 19 && result != 20) && result != 9)
				result = 9;
			return result;
		}

		protected override void  SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			// An empty body still reaches the base class, but FCertType then keeps its previous
			// value.
			if (SBUtils.__Global.GetLength(Value) < 1)
				return;
			FCertType = Value[0];
		}

		protected override byte[] GetExtensionData()
		{
			byte [] result = null;

			// Built fresh on each call from FCertType rather than from what the base class stored.
			SBUtils.__Global.SetLength(ref result, 1);
			result[0] = FCertType;
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool  GetSupportedByTLS13()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedCertificate;
			return result;
		}

        protected override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 8;
			return result;
		}

		public TElCertificateTypeResponse()
		{
		}

		public override void  Destroy()
		{
			Clear();
			base.Destroy();
		}

		public override void  Assign(TElCustomSSLExtension Source)
		{
			// Source must be this same class, otherwise EConvertError is thrown. CertType is
			// copied through the property so both FCertType and the base data are set.
			if (!(Source is TElCertificateTypeResponse))
				throw new SBBaseClasses.EConvertError("Invalid object type");
			base.Assign(Source);
			this.CertType = (Source as TElCertificateTypeResponse).CertType;
		}

		public SBSSLConstants.TElSSLCertificateType CertType
		{
			get
			{
				return this.GetCertType();
			}

			set
			{
				this.SetCertType(value);
			}
		}
	}

	/// <summary>
	/// Certificate URL entry: a URL, a hash stored through CloneArray, and a key reference stored
	/// exactly as given.
	/// </summary>
	public class TElSSLCertURL : SBBaseClasses.TSBDisposableBase
	{
		internal string FURL;
		internal byte[] FHash;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial FPrivateKey;

		internal void SetHash(byte[] Value)
		{
			FHash = SBUtils.__Global.CloneArray(Value);
		}

		public override void Destroy()
		{
			FURL = "";
			SBUtils.__Global.ReleaseArray(ref FHash);
			// The key reference is only cleared here; Free is not called on it.
			FPrivateKey = null;
			base.Destroy();
		}

		public string URL
		{
			get
			{
				return FURL;
			}

			set
			{
				FURL = value;
			}
		}

		public byte[] Hash
		{
			get
			{
				return FHash;
			}

			set
			{
				this.SetHash(value);
			}
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial PrivateKey
		{
			get
			{
				return FPrivateKey;
			}

			set
			{
				FPrivateKey = value;
			}
		}
	}

	public class TElSSLPSKIdentity : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FIdentity;
		protected internal byte[] FPreSharedKey;
		protected internal byte[] FBinder;
		protected internal uint FObfuscatedTicketAge;
		protected internal int FHashAlgorithm;
		protected internal short FCipherSuite;
		protected internal bool FResumptionPSK;
		protected internal object FSessionInfo;

		protected internal void SetIdentity(byte[] Value)
		{
			FIdentity = SBUtils.__Global.CloneArray(Value);
		}

		protected internal void SetPreSharedKey(byte[] Value)
		{
			FPreSharedKey = SBUtils.__Global.CloneArray(Value);
		}

        public TElSSLPSKIdentity()
        {
			FIdentity = SBUtils.__Global.EmptyArray();
			FObfuscatedTicketAge = 0;
			// The hash algorithm starts at 32767 rather than zero.
			FHashAlgorithm = 32767;
			FCipherSuite = 0;
			FResumptionPSK = false;
			FSessionInfo = null;
        }

        public override void  Destroy()
		{
			// Only FIdentity is released here; the other arrays are left to the garbage collector.
			SBUtils.__Global.ReleaseArray(ref FIdentity);
			base.Destroy();
		}

		public byte[] Identity
		{
			get
			{
				return FIdentity;
			}

			set
			{
				this.SetIdentity(value);
			}
		}

		public byte[] PreSharedKey
		{
			get
			{
				return FPreSharedKey;
			}

			set
			{
				this.SetPreSharedKey(value);
			}
		}

		public byte[] Binder
		{
			get
			{
				return FBinder;
			}

			// Binder is stored as the given reference, unlike Identity and PreSharedKey, which go
			// through CloneArray.
			set
			{
				FBinder = value;
			}
		}

		public uint ObfuscatedTicketAge
		{
			get
			{
				return FObfuscatedTicketAge;
			}

			set
			{
				FObfuscatedTicketAge = value;
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}

			set
			{
				FHashAlgorithm = value;
			}
		}

		public short CipherSuite
		{
			get
			{
				return FCipherSuite;
			}

			set
			{
				FCipherSuite = value;
			}
		}

		public bool ResumptionPSK
		{
			get
			{
				return FResumptionPSK;
			}

			set
			{
				FResumptionPSK = value;
			}
		}

		public object SessionInfo
		{
			get
			{
				return FSessionInfo;
			}

			set
			{
				FSessionInfo = value;
			}
		}
	}

	/// <summary>
	/// Wraps a TElTimer. Interval is held in FInterval and only handed to the inner timer by Start,
	/// and Enabled reads the inner timer's state.
	/// </summary>
	public class TElSSLRetransmissionTimer : SBBaseClasses.TSBDisposableBase
	{
		internal SBTypes.TNotifyEvent FOnTimer;
		internal int FInterval;
		internal bool FEnabled;

		internal SBTimer.TElTimer FTimer;

		internal bool GetEnabled()
		{
			bool result;
			result = FTimer.Enabled;
			return result;
		}

		/// <summary>
		/// Re-raises the inner timer's tick with this wrapper as sender, so handlers see the
		/// retransmission timer rather than the TElTimer.
		/// </summary>
		internal void HandleTimer(object Sender)
		{
			if (FOnTimer != null)
				FOnTimer(this);
        }

        public TElSSLRetransmissionTimer()
        {
            this.FEnabled = false;
			FTimer = new SBTimer.TElTimer();
			FTimer.Enabled = false;
			// The inner timer is created disabled; nothing fires until Start is called.
			FTimer.OnTimer += HandleTimer;
        }

        public override void  Destroy()
		{
			object t_obj = FTimer;
			// FreeAndNil takes an object by ref, so the timer goes through an object-typed
			// temporary and the result is written back to FTimer.
			SBUtils.__Global.FreeAndNil(ref t_obj);
			FTimer = (SBTimer.TElTimer)t_obj;
			base.Destroy();
		}

        public void  Start()
		{
			// The interval is copied when the timer starts; changing Interval later has no effect
			// on a running timer until Start is called again.
			FTimer.Interval = FInterval;
			FTimer.Enabled = true;
		}

		public void Stop()
		{
			FTimer.Enabled = false;
		}

		public int Interval
		{
			get
			{
				return FInterval;
			}

			set
			{
				FInterval = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return this.GetEnabled();
			}
		}

		public event SBTypes.TNotifyEvent OnTimer
		{
			add 
			{
				// Handlers are combined into one multicast delegate. Removing the last one leaves
				// FOnTimer null, which HandleTimer checks before invoking.
				FOnTimer = (SBTypes.TNotifyEvent)Delegate.Combine(FOnTimer, value);
			}
			remove 
			{
				FOnTimer = (SBTypes.TNotifyEvent)Delegate.Remove(FOnTimer, value);
			}
		}
	}

	/// <summary>
	/// Session ticket extension. Its type is fixed at 35 and its body is the raw ticket bytes; it
	/// is not offered under TLS 1.3.
	/// </summary>
	public class TElSessionTicketSSLExtension : TElCustomSSLExtension
	{
		byte[] FTicket;

		void SetTicket(byte[] Value)
		{
			FTicket = SBUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Ignored so that the type reported by GetExtensionType cannot be changed.
		/// </summary>
		protected override void  SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int result = 35;
			return result;
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result = null;
			int LLen = 0;

			// A null or empty ticket gives an empty extension body. Otherwise the extension body is
			// the ticket itself.
			LLen = FTicket == null ? 0 : FTicket.Length;
			if (LLen > 0)
			{
				SBUtils.__Global.SetLength(ref result, LLen);
				SBUtils.__Global.SBMove(FTicket, 0, result, 0, LLen);
			}
			else
				SBUtils.__Global.SetLength(ref result, 0);

			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool result;
			result = false;
			return result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedUnknown;
			return result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 0;
			return result;
		}

		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FTicket);
			base.Destroy();
		}

		public override void  Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElSessionTicketSSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");
			base.Assign(Source);
			// Reads the source's private field directly; the ticket array goes through CloneArray
			// before it is stored.
			FTicket = SBUtils.__Global.CloneArray((byte[])(Source as TElSessionTicketSSLExtension).FTicket);
		}

		public override void Clear()
		{
			// Only the ticket is emptied; base.Clear is not called here.
			SBUtils.__Global.SetLength(ref FTicket, 0);
		}

		public byte[] Ticket
		{
			get
			{
				return FTicket;
			}

			set
			{
				this.SetTicket(value);
			}
		}
	}

	/// <summary>
	/// Trusted CA extension holding a list of TElSSLTrustedCA objects that it creates in Add and
	/// frees in Remove and Clear.
	/// </summary>
	public class TElTrustedCAsSSLExtension : TElCustomSSLExtension
	{
		SBLists.ArrayList FTrustedCAs;

		int GetCount()
		{
			int result = FTrustedCAs.Count;
			return result;
		}
		
		public TElSSLTrustedCA GetTrustedCA(int Index)
		{
			TElSSLTrustedCA result = FTrustedCAs[Index] as TElSSLTrustedCA;
			return result;
		}

		protected override void  SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int result = 3;
			return result;
		}

		/// <summary>
		/// On the server side the body is empty. On the client side it is a two-byte big-endian
		/// length followed by one entry per CA: an identifier type byte and then that CA's payload.
		/// Example: one key-hash entry with a 20-byte Value gives 2 + 1 + 20 = 23 bytes, and the
		/// prefix encodes 21 as bytes 0x00 0x15.
		/// </summary>
		protected override byte[] GetExtensionData()
		{
			byte[] result = null;
			int LLen, I;
			byte[] TrustedCAList = null;
			byte IdentifierType = 0;
			SBASN1Tree.TElASN1ConstrainedTag RDN;
			int ASize = 0;
			byte[] Data = null;

			if (Server)
				result = SBUtils.__Global.EmptyArray();
			else
			{
				try
				{
					SBUtils.__Global.SetLength(ref result, 2);

					for (I = 0; I <= Count - 1; I++)
					{
						switch (this[I].IdentifierType)
						{
							// Pre-agreed entries carry no payload, only the type byte 0.
							case TSBCAIdentifierType.itPreAgreed:
							{
								SBUtils.__Global.SetLength(ref TrustedCAList, 0);
								IdentifierType = 0;
								break;
							}
							case TSBCAIdentifierType.itKeyHash:
							{
								TrustedCAList = SBUtils.__Global.CloneArray(this[I].Value);
								IdentifierType = 1;
								break;
							}
							case TSBCAIdentifierType.itCertHash:
							{
								TrustedCAList = SBUtils.__Global.CloneArray(this[I].Value);
								IdentifierType = 3;
								break;
							}
							// An RDN entry is its DER encoding preceded by its own two-byte
							// big-endian length, under type byte 2.
							case TSBCAIdentifierType.itRDN:
							{
								RDN = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
								try
								{
									this[I].RDN.SaveToTag(RDN);

									// The first SaveToBuffer call runs with ASize zero, and the
									// size it leaves in ASize is used to allocate Data for the
									// second call, which writes the encoding.
									ASize = 0;
									RDN.SaveToBuffer(ref TrustedCAList, ref ASize);

									SBUtils.__Global.SetLength(ref TrustedCAList, ASize + 2);
									
									SBUtils.__Global.SetLength(ref Data, ASize);
									RDN.SaveToBuffer(ref Data, ref ASize);

									SBUtils.__Global.SetLength(ref TrustedCAList, ASize + 2);
									// High byte then low byte of the encoded RDN length; the
									// encoding is copied in after these two bytes.
									TrustedCAList[0] = (byte)((ASize >> 8) & 255);
									TrustedCAList[1] = (byte)(ASize & 255);
									SBUtils.__Global.SBMove(Data, 0, TrustedCAList, 2, ASize);
								}
								finally
								{
									// The temporary ASN.1 tag is freed whether or not encoding
									// succeeded.
									object t_obj = RDN;
									SBUtils.__Global.FreeAndNil(ref t_obj);
									RDN = (SBASN1Tree.TElASN1ConstrainedTag)t_obj;
								}
								IdentifierType = 2;
								break;
							}
							default:
							{
								IdentifierType = 0;
								// Entries with any other identifier type are skipped; continue
								// moves the loop to the next CA without appending anything.
								continue;
							}
						}

						LLen = result == null ? 0 : result.Length;
						// Grows the body by one type byte plus the payload, then writes the type
						// at the old end and the payload after it.
						SBUtils.__Global.SetLength(ref result, (LLen + (TrustedCAList == null ? 0 : TrustedCAList.Length)) + 1);
						result[LLen] = IdentifierType;
						SBUtils.__Global.SBMove(TrustedCAList, 0, result, LLen + 1, TrustedCAList == null ? 0 : TrustedCAList.Length);
					}
					// The length prefix counts everything after its own two bytes.
					LLen = (result == null ? 0 : result.Length) - 2;
					result[0] = (byte)((LLen >> 8) & 255);
					result[1] = (byte)(LLen & 255);
				}
				finally
				{
					// Scratch buffers are released on both normal exit and exception.
					SBUtils.__Global.ReleaseArray(ref Data);
					SBUtils.__Global.ReleaseArray(ref TrustedCAList);
				}
			}
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedUnknown;
			return result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 0;
			return result;
		}

		public TElTrustedCAsSSLExtension()
		{
			FTrustedCAs = new SBLists.ArrayList();
		}

		public override void  Destroy()
		{
			// Entries are freed before the list that holds them is freed.
			Clear();
			object t_obj = FTrustedCAs;
			SBUtils.__Global.FreeAndNil(ref t_obj);
			FTrustedCAs = (SBLists.ArrayList)t_obj;
			base.Destroy();
		}

		public override void  Assign(TElCustomSSLExtension Source)
		{
			int I, J;
			if (!(Source is TElTrustedCAsSSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");
			base.Assign(Source);
			// Each source entry becomes a new entry created by Add, and its identifier type, Value
			// and RDN are copied over; entries already present are kept.
			for (I = 0; I <= (Source as TElTrustedCAsSSLExtension).Count - 1; I++)
			{
				J = Add();
				this[J].FIdentifierType = (Source as TElTrustedCAsSSLExtension)[I].FIdentifierType;
				this[J].Value = (Source as TElTrustedCAsSSLExtension)[I].Value;
				this[J].FRDN.Assign((Source as TElTrustedCAsSSLExtension)[I].FRDN);
			}
		}

		public int Add()
		{
			int result = FTrustedCAs.Add(new TElSSLTrustedCA());
			return result;
		}

		public void Remove(int Index)
		{
			(FTrustedCAs[Index] as TElSSLTrustedCA).Free();
			FTrustedCAs.RemoveAt(Index);
		}

		public override void  Clear()
		{
			int I;
			// Each entry is freed, then the list is emptied, then the base class clears its own
			// state.
			for (I = 0; I <= FTrustedCAs.Count - 1; I++)
			{
				(FTrustedCAs[I] as TElSSLTrustedCA).Free();
			}
			FTrustedCAs.Clear();
			base.Clear();
		}

		/// <summary>
		/// Under IndexerName the indexer appears as TrustedCAs to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("TrustedCAs")]
		public TElSSLTrustedCA this[int Index]
		{
			get
			{
				return this.GetTrustedCA(Index);
			}
		}

		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}
	}

	/// <summary>
	/// User name extension with type fixed at 6. Its body is one length byte followed by the UTF-8
	/// name, and the name is parsed back into FUserName whenever a well-formed body is set.
	/// </summary>
	public class TElUserNameSSLExtension : TElCustomSSLExtension
	{
		string FUserName;

		void FSetUserName(string User)
		{
			// Prepends a character whose code equals the name's length and hands the bytes to
			// SetExtensionData, which parses them back. Example: "bob" becomes a leading character
			// 3 followed by "bob"; if that converts to four bytes, the length check passes and
			// FUserName becomes "bob".
			User = new string((char)(short)(User == null ? 0 : User.Length), 1) + User;
			SetExtensionData(SBUtils.__Global.BytesOfString(User));
		}

		string FGetUserName()
		{
			string result;
			// GetExtensionData rebuilds the body from FUserName; the first character is then read
			// as the length of the name that follows it.
			result = SBUtils.__Global.StringOfBytes(GetExtensionData());
			if ((result != null ? result.Length : 0) != 0)
				result = SBStrUtils.__Global.StringSubstring(result, 1, (int)result[0]);
			return result;
		}

		protected override void  SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int result = 6;
			return result;
		}

		protected override void  SetExtensionData(byte[] Value)
		{
			int ALen = 0;
			byte[] SBUserName = null;
			int ULen = 0;

			base.SetExtensionData(Value);
			ALen = Value == null ? 0 : Value.Length;
			// Empty bodies and bodies whose length byte does not equal the remaining byte count
			// leave FUserName unchanged, though the base class still stores the value.
			if (ALen < 1)
				return;
			ULen = Value[0];
			if (ULen != (ALen - 1))
				return;
			SBUserName = SBUtils.__Global.CloneArray(Value, 1, ULen);
			FUserName = SBStrUtils.__Global.UTF8ToStr(SBUserName);
			SBUtils.__Global.ReleaseArray(ref SBUserName);
		}

		protected override byte[] GetExtensionData()
		{
			int len;
			byte[] SBUTF8UserName = null, result = null;

			SBUtils.__Global.SetLength(ref result, 1);
			SBUTF8UserName = SBStrUtils.__Global.StrToUTF8(FUserName);
			len = SBUTF8UserName == null ? 0 : SBUTF8UserName.Length;
			SBUtils.__Global.SetLength(ref result, len + 1);
			// The length byte and the number of name bytes copied are capped at 255 so the length
			// fits in one byte.
			if (len > 255)
				len = 255;
			result[0] = (byte)len;
			SBUtils.__Global.SBMove(SBUTF8UserName, 0, result, 1, len);
			SBUtils.__Global.ReleaseArray(ref SBUTF8UserName);
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool result;
			result = false;
			return result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedUnknown;
			return result;
		}

        protected override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 0;
			return result;
		}

        public TElUserNameSSLExtension()
        {
        }

        public override void  Destroy()
		{
			FUserName = "";
			Clear();
			base.Destroy();
		}

		public override void  Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElUserNameSSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");
			base.Assign(Source);
			// Copies the stored name directly rather than through the Name property.
			FUserName = (Source as TElUserNameSSLExtension).FUserName;
		}

		public string Name
		{
			get
			{
				return FGetUserName();
			}

			set
			{
				this.FSetUserName(value);
			}
		}
	}

	/// <summary>
	/// One buffered item of a DTLS flight: a raw record, a handshake fragment or a ChangeCipherSpec
	/// marker, each made by its own constructor.
	/// </summary>
	public class TElDTLSFlightItem : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FData;
		protected internal TSSL3ContentType FContentType;
		protected internal int FEpoch;
		protected internal int FLength;
		protected internal int FMessageSeq;
		protected internal int FFragmentOffset;
		protected internal int FFragmentLength;
		protected internal int FHandshakeType;

        /// <summary>
        /// Raw record form: FData is the header bytes followed by the data bytes. The handshake
        /// length, sequence and fragment fields keep their default of zero.
        /// </summary>
        public TElDTLSFlightItem(TSSL3ContentType ContentType, byte[] Header, int HeaderStartIndex, int HeaderLen, 
            byte[] Data, int DataStartIndex, int DataLen, int Epoch)
        {
			this.FContentType = ContentType;
			this.FEpoch = Epoch;

			SBUtils.__Global.SetLength(ref FData, HeaderLen + DataLen);
			SBUtils.__Global.SBMove(Header, HeaderStartIndex, FData, 0, HeaderLen);
			SBUtils.__Global.SBMove(Data, DataStartIndex, FData, HeaderLen, DataLen);
		}

        /// <summary>
        /// Handshake fragment form: FData holds only the fragment bytes, and the content type is
        /// forced to handshake. Epoch is not set here and keeps its default of zero.
        /// </summary>
        public TElDTLSFlightItem(int HandshakeType, int Len, int MessageSeq, int FragmentOffset, 
            int FragmentLength, byte[] Fragment, int FragmentStartIndex)
		{
			this.FLength = Len;
			this.FMessageSeq = MessageSeq;
			this.FFragmentOffset = FragmentOffset;
			this.FFragmentLength = FragmentLength;

			SBUtils.__Global.SetLength(ref FData, FFragmentLength);
			SBUtils.__Global.SBMove(Fragment, FragmentStartIndex, FData, 0, FFragmentLength);
			this.FHandshakeType = HandshakeType;
			this.FContentType = TSSL3ContentType.ctHandshake;
        }

        public TElDTLSFlightItem(TSSL3ContentType ContentType)
        {
            // Only ChangeCipherSpec is accepted here; any other content type throws. FData is not
            // allocated in this form.
            if (ContentType != TSSL3ContentType.ctChangeCipherSpec)
                throw new SBBaseClasses.ESecureBlackboxError("Internal error");
			this.FLength = 0;
			this.FMessageSeq = 0;
			this.FFragmentOffset = 0;
			this.FFragmentLength = 0;
			this.FContentType = TSSL3ContentType.ctChangeCipherSpec;
        }

        public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FData);
			base.Destroy();
		}

		public int Epoch
		{
			get
			{
				return FEpoch;
			}
		}

		public TSSL3ContentType ContentType
		{
			get
			{
				return FContentType;
			}
		}

		public byte[] Data
		{
			get
			{
				return FData;
			}
		}

		public int Length
		{
			get
			{
				return FLength;
			}
		}

		public int MessageSeq
		{
			get
			{
				return FMessageSeq;
			}
		}

		public int FragmentOffset
		{
			get
			{
				return FFragmentOffset;
			}
		}

		public int FragmentLength
		{
			get
			{
				return FFragmentLength;
			}
		}

		public int HandshakeType
		{
			get
			{
				return FHandshakeType;
			}
		}
	}

	/// <summary>
	/// Client key share extension with type 51, used only with TLS 1.3. Its body is the
	/// concatenated encodings of the owned TElSSLKeyShare objects under a two-byte length.
	/// </summary>
	public class TElClientKeyShareSSLExtension : TElCustomSSLExtension
	{
		protected SBLists.ArrayList FShares;

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int result;
			result = 51;
			return result;
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result = null;
			int i, sharesLen;
			result = SBUtils.__Global.EmptyArray();

			// Appends each share's EncodeForExtension output in list order.
			for (i = 0; i <= FShares.Count - 1; i++)
			{
				result = SBUtils.__Global.SBConcatArrays(result, (FShares[i] as TElSSLKeyShare).EncodeForExtension());
			}

			sharesLen = result == null ? 0 : result.Length;
			// Prefixes the total as two big-endian bytes. Example: shares encoding to 36 and 69
			// bytes give 105, so the prefix is 0x00 0x69.
			result = SBUtils.__Global.SBConcatArrays((byte)((sharesLen >> 8) & 255), (byte)(sharesLen & 255), result);

			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool result;
			result = false;
			return result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool result;
			result = true;
			return result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool result;
			result = false;
			return result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int result;
			result = 33;
			return result;
		}

		protected TElSSLKeyShare GetShare(int Index)
		{
			TElSSLKeyShare result = FShares[Index] as TElSSLKeyShare;
			return result;
		}

		protected int GetCount()
		{
			int result = FShares.Count;
			return result;
		}

		public TElClientKeyShareSSLExtension()
		{
			FShares = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			ClearShares();
			object t_obj = FShares;
			SBUtils.__Global.FreeAndNil(ref t_obj);
			FShares = (SBLists.ArrayList)t_obj;
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			int i;
			if (!(Source is TElClientKeyShareSSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");

			base.Assign(Source);

			// Existing shares are freed first, so after Assign this object holds copies of exactly
			// the source's shares.
			ClearShares();

			for (i = 0; i <= (Source as TElClientKeyShareSSLExtension).FShares.Count - 1; i++)
			{
				// Each source share is re-created from its NamedGroup and Share through AddShare,
				// which runs the share bytes through CloneArray.
				this.AddShare((Source as TElClientKeyShareSSLExtension)[i].NamedGroup, (Source as TElClientKeyShareSSLExtension)[i].Share);
			}
		}

		/// <summary>
		/// Adds a share with no group or key bytes set and returns its index for the caller to fill
		/// in.
		/// </summary>
		public int AddShare()
		{
			int result = FShares.Add(new TElSSLKeyShare());
			return result;
		}

        public int AddShare(int NamedGroup, byte[] Share)
		{
			int result = FShares.Add(new TElSSLKeyShare());
			(FShares[result] as TElSSLKeyShare).NamedGroup = NamedGroup;
			(FShares[result] as TElSSLKeyShare).Share = SBUtils.__Global.CloneArray(Share);
			return result;
		}

		public void RemoveShare(int Index)
		{
			// The finally block removes the list slot even if freeing the share throws, so the
			// list does not keep a half-freed entry.
			try
			{
				(FShares[Index] as TElSSLKeyShare).Free();
			}
			finally 
			{
				FShares.RemoveAt(Index);
			}
		}

		public void ClearShares()
		{
			int i;
			try
			{
				for (i = 0; i <= FShares.Count - 1; i++)
				{
					(FShares[i] as TElSSLKeyShare).Free();
				}
			}
			finally 
			{
				// The list is emptied even if freeing some share throws partway through the loop.
				FShares.Clear();
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Shares")]
		public TElSSLKeyShare this[int Index]
		{
			get
			{
				return this.GetShare(Index);
			}
		}

		public int Count
		{
			get
			{
				return this.GetCount();
			}
		}
	}
}
