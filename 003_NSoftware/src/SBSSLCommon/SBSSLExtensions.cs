/*
 * Defines the TLS extension classes built on TElCustomSSLExtension. Each class reports a fixed
 * extension type code and fixed capability answers to the base class, and several convert between
 * their settings and the raw extension bytes: SetExtensionData parses and GetExtensionData builds.
 * Parsers hand the raw bytes to the base class first. On short or inconsistent input they return
 * early, keeping defaults or earlier values. Builders write the current settings behind one- or
 * two-byte big-endian length prefixes. Assign copies state only between instances of the same
 * class and throws EConvertError otherwise, and the Destroy overrides release owned arrays or
 * lists before calling the base.
 */
using System;
using SBBaseClasses;
using SBLists;
using SBStrUtils;
using SBUtils;
using static SBUtils.__Global;

namespace SBSSLCommon
{
	/// <summary>
	/// Holds enabled curve codes in FCurves, in the order they were enabled; SetCurves and Assign
	/// are the only places that change the list.
	/// </summary>
	public class TElECCurvesSSLExtension : TElCustomSSLExtension
	{
		private int[] FCurves;
		/// <summary>
		/// The type code comes from GetExtensionType, so assigning a type is ignored; every class
		/// below repeats this empty override.
		/// </summary>
		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 10;
			return Result;
		}

		/// <summary>
		/// These getters answer the base class's capability queries with constants, and the
		/// disposition mask is returned as a plain number.
		/// </summary>
		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 5;
			return Result;
		}

		public TElECCurvesSSLExtension() 
			: base()
		{
			// Starts with no curves, so GetCurveCount returns 0 until SetCurves enables one.
			SetLength(ref FCurves, 0);
		}

		public override void Destroy()
		{
			// Clear runs before the array is released and before the base teardown.
			Clear();
			ReleaseArray(ref FCurves);
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			// The is test also accepts subclasses, and any other type throws before this instance
			// is touched.
			if (!(Source is TElECCurvesSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			FCurves = CloneArray((Source as TElECCurvesSSLExtension).FCurves);
		}

		public void SetCurves(int Curve, bool Enabled)
		{
			// Linear search: afterwards i is the curve's position, or the list length if the curve
			// is absent.
			int i = 0;
			while (i < ((FCurves != null) ? FCurves.Length : 0) && FCurves[i] != Curve)
			{
				i++;
			}

			// Disabling a present curve shifts later entries left by one and shrinks the array,
			// which keeps their order; for example [5,7,9] without 7 becomes [5,9].
			if (i < ((FCurves != null) ? FCurves.Length : 0) && !Enabled)
			{
				for (; i < (FCurves != null ? FCurves.Length : 0) - 1; i++)
				{
					FCurves[i] = FCurves[i + 1];
				}

				SetLength(ref FCurves, (FCurves != null ? FCurves.Length : 0) - 1);
			}
			else if (i == ((FCurves != null) ? FCurves.Length : 0) && Enabled)
			{
				SetLength(ref FCurves, (FCurves != null ? FCurves.Length : 0) + 1);
				FCurves[(FCurves != null ? FCurves.Length : 0) - 1] = Curve;
			}
		}

		/// <summary>
		/// Null or empty lists return false; the loop stops at the first match.
		/// </summary>
		public bool IsCurveEnabled(int Curve)
		{
			int i;
			bool result = false;
			for (i = 0; i <= (FCurves != null ? FCurves.Length : 0) - 1; i++)
				if (FCurves[i] == Curve)
				{
					result = true;
					break;
				}

			return result;
		}

		public int GetCurve(int Index)
		{
			// Index must lie in 0..GetCurveCount()-1, otherwise the runtime's index exception is
			// raised.
			int result = FCurves[Index];
			return result;
		}

		public int GetCurveCount()
		{
			int result = (FCurves != null) ? FCurves.Length : 0;
			return result;
		}
	}

	/// <summary>
	/// Keeps one flag per hash id 0 to 4 and serialises them as a count byte followed by one id
	/// byte per enabled flag.
	/// </summary>
	public class TElCertHashTypesSSLExtension : TElCustomSSLExtension
	{
		private bool FMD5;

		private bool FSHA1;

		private bool FSHA256;

		private bool FSHA384;

		private bool FSHA512;

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 1000;
			return Result;
		}

		protected override void SetExtensionData(byte[] Value)
		{
			int i;
			byte LenSignAlgos;
			// The base class receives the raw bytes before the flags are rebuilt from them.
			base.SetExtensionData(Value);
			// All flags are cleared first so ids missing from the input end up disabled; an empty
			// input leaves all five false.
			FMD5 = false;
			FSHA1 = false;
			FSHA256 = false;
			FSHA384 = false;
			FSHA512 = false;
			if ((Value != null ? Value.Length : 0) < 1)
				return;
			LenSignAlgos = Value[0];
			// Reads at most LenSignAlgos ids and never past the buffer end; for [3,1,4] this loop
			// reads 1 and 4, sets SHA1 and SHA512, and ignores unknown ids.
			for (i = 1; i <= Math.Min((Value != null ? Value.Length : 0) - 1, LenSignAlgos); i++)
				switch (Value[i])
				{
					case 0:  // MD5
						FMD5 = true;
						break;
					case 1:  // SHA1
						FSHA1 = true;
						break;
					case 2:  // SHA256
						FSHA256 = true;
						break;
					case 3:  // SHA384
						FSHA384 = true;
						break;
					case 4:  // SHA512
						FSHA512 = true;
						break;
				}
		}

		protected override byte[] GetExtensionData()
		{
			int ext_length;
			byte[] result = null;
			// Six bytes fit the count byte plus all five ids; ext_length is the next free slot and
			// starts past the count byte.
			SetLength(ref result, 6);
			ext_length = 1;
			if (FMD5)
			{
				result[ext_length] = 0;
				ext_length++;
			}

			if (FSHA1)
			{
				result[ext_length] = 1;
				ext_length++;
			}

			if (FSHA256)
			{
				result[ext_length] = 2;
				ext_length++;
			}

			if (FSHA384)
			{
				result[ext_length] = 3;
				ext_length++;
			}

			if (FSHA512)
			{
				result[ext_length] = 4;
				ext_length++;
			}

			// The count byte excludes itself, so with only SHA1 and SHA256 enabled the result is
			// [2,1,2].
			result[0] = (byte)(ext_length - 1);
			// Trims the unused tail of the six-byte buffer.
			SetLength(ref result, ext_length);
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 0;
			return Result;
		}


		public TElCertHashTypesSSLExtension()
			: base()
		{
			// Every hash starts enabled, and Clear restores the same all-enabled state.
			FMD5 = true;
			FSHA1 = true;
			FSHA256 = true;
			FSHA384 = true;
			FSHA512 = true;
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElCertHashTypesSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			FMD5 = (Source as TElCertHashTypesSSLExtension).FMD5;
			FSHA1 = (Source as TElCertHashTypesSSLExtension).FSHA1;
			FSHA256 = (Source as TElCertHashTypesSSLExtension).FSHA256;
			FSHA384 = (Source as TElCertHashTypesSSLExtension).FSHA384;
			FSHA512 = (Source as TElCertHashTypesSSLExtension).FSHA512;
		}

		public override void Clear()
		{
			base.Clear();
			FMD5 = true;
			FSHA1 = true;
			FSHA256 = true;
			FSHA384 = true;
			FSHA512 = true;
		}

		/// <summary>
		/// Sets all five flags at once, for example SwitchAll(false) before enabling a chosen few.
		/// </summary>
		public void SwitchAll(bool Value)
		{
			FMD5 = Value;
			FSHA1 = Value;
			FSHA256 = Value;
			FSHA384 = Value;
			FSHA512 = Value;
		}

		public bool MD5
		{
			get => FMD5;
			set => FMD5 = value;
		}

		public bool SHA1
		{
			get => FSHA1;
			set => FSHA1 = value;
		}

		public bool SHA256
		{
			get => FSHA256;
			set => FSHA256 = value;
		}

		public bool SHA384
		{
			get => FSHA384;
			set => FSHA384 = value;
		}

		public bool SHA512
		{
			get => FSHA512;
			set => FSHA512 = value;
		}
	}


	/// <summary>
	/// Carries one mode byte, defaulting to 1, as its entire extension body.
	/// </summary>
	public class TElHeartbeatHelloSSLExtension : TElCustomSSLExtension
	{
		private byte FMode;
		protected byte GetMode()
		{
			byte Result = FMode;
			return Result;
		}

		protected void SetMode(byte Value)
		{
			byte LocalValue = Value;
			// Only 1 and 2 are accepted through the Mode property; any other value throws
			// EElSSLError and leaves FMode unchanged.
			bool Cond = (LocalValue == 2 ||
			             LocalValue == 1);
			if (!Cond)
			{
				throw new EElSSLError("Invalid heartbeat mode value");
			}

			FMode = Value;
		}

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 15;
			return Result;
		}

		protected override void SetExtensionData(byte[] Value)
		{
			base.SetExtensionData(Value);
			if ((Value != null ? Value.Length : 0) < 1)
			{
				return;
			}

			// Takes the first byte as the mode and ignores any later bytes; empty input keeps the
			// previous mode.
			FMode = Value[0];
		}

		protected override byte[] GetExtensionData()
		{
			// Resizes the base-held FExtensionData to one byte and returns that same array with
			// the mode written into it.
			SetLength(ref FExtensionData, 1);
			FExtensionData[0] = FMode;
			byte[] Result = FExtensionData;
			return Result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 5;
			return Result;
		}

		public TElHeartbeatHelloSSLExtension() 
			: base()
		{
			FMode = 1;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElHeartbeatHelloSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			FMode = ((TElHeartbeatHelloSSLExtension)Source).FMode;
		}

		public byte Mode
		{
			get
			{
				TElHeartbeatHelloSSLExtension t = this;
				return t.GetMode();
			}

			set
			{
				TElHeartbeatHelloSSLExtension t = this;
				t.SetMode(value);
			}
		}
	}


	public partial class TElSignatureAlgorithmsSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Parallel arrays: entry i of FHashAlgorithms and entry i of FSigAlgorithms together form
		/// one pair, and every method here keeps both the same length.
		/// </summary>
		private int[] FHashAlgorithms;
		private int[] FSigAlgorithms;
		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 13;
			return Result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 17;
			return Result;
		}

		/// <summary>
		/// Count is read from the hash array alone, which relies on both arrays having equal
		/// length.
		/// </summary>
		protected int GetCount()
		{
			int LocalResult;
			LocalResult = (FHashAlgorithms != null ? FHashAlgorithms.Length : 0);
			int Result = LocalResult;
			return Result;
		}

		/// <summary>
		/// Both arrays are resized together. Existing entries are kept, new slots from the old
		/// count up are zeroed, and shrinking drops the tail.
		/// </summary>
		protected void SetCount(int Value)
		{
			int i;
			int Count = (FHashAlgorithms != null ? FHashAlgorithms.Length : 0);
			SetLength(ref FHashAlgorithms, Value);
			SetLength(ref FSigAlgorithms, Value);
			for (i = Count; i <= Value - 1; i++)
			{
				FHashAlgorithms[i] = 0;
				FSigAlgorithms[i] = 0;
			}
		}

		protected int GetHashAlgorithm(int Index)
		{
			int Result = FHashAlgorithms[Index];
			return Result;
		}

		protected void SetHashAlgorithm(int Index, int Value)
		{
			FHashAlgorithms[Index] = Value;
		}

		protected int GetSigAlgorithm(int Index)
		{
			int Result = FSigAlgorithms[Index];
			return Result;
		}

		protected void SetSigAlgorithm(int Index, int Value)
		{
			FSigAlgorithms[Index] = Value;
		}

		protected void SetTLS13Algorithm(int Index, int Value)
		{
			// Splits a 16-bit combined value into high byte for the hash and low byte for the
			// signature, so 0x0A0B stores 10 and 11; bits above 16 are dropped.
			FHashAlgorithms[Index] = (Value >> 8) & 0xFF;
			FSigAlgorithms[Index] = Value & 0xFF;
		}

		public override void Destroy()
		{
            ReleaseArray(ref FHashAlgorithms);
            ReleaseArray(ref FSigAlgorithms); 
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElSignatureAlgorithmsSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			TElSignatureAlgorithmsSSLExtension A = Source as TElSignatureAlgorithmsSSLExtension;
			{
				SetLength(ref FHashAlgorithms, A.FHashAlgorithms != null ? A.FHashAlgorithms.Length : 0);
			}

			{
				SetLength(ref FSigAlgorithms, A.FSigAlgorithms != null ? A.FSigAlgorithms.Length : 0);
			}

			// One loop copies both arrays and uses the hash array's length, so it depends on the
			// source keeping the equal-length rule.
			for (int I = 0; I <= (FHashAlgorithms != null ? FHashAlgorithms.Length : 0) - 1; I++)
			{
				FHashAlgorithms[I] = A.FHashAlgorithms[I];
				FSigAlgorithms[I] = A.FSigAlgorithms[I];
			}
		}

		/// <summary>
		/// Empties both arrays together so the pairs stay aligned.
		/// </summary>
		public override void Clear()
		{
			SetLength(ref FHashAlgorithms, 0);
			SetLength(ref FSigAlgorithms, 0);
		}

		public void EnableAllSupported(bool UseTLS13Variant)
		{
			TElSignatureAlgorithmsSSLExtension LocalExtension = this;
			// Two parallel tables, where index i pairs HashAlgorithms[i] with SigAlgorithms[i];
			// the list is replaced, not merged.
			byte[] HashAlgorithms = new byte[] 
				{ 4, 4, 4, 2, 2, 2, 6, 6, 5, 5, 3, 3, 3, 1 };
			byte[] SigAlgorithms = new byte[]
				{ 1, 2, 3, 1, 2, 3, 1, 3, 1, 3, 1, 2, 3, 1 };
			int[] SigSchemes =
				new int[] { 1025, 1281, 1537, 1027, 1283, 1539, 2052, 2053, 2054, 2055, 2056, 2057, 2058, 2059, 513, 515
				};
			int I;
			if (UseTLS13Variant)
			{
				// Count is set before the loop so every index written is in range; each of the 16
				// combined values is split by SetTLS13Algorithm.
				LocalExtension.Count = 16;
				for (I = 0; I <= 15; I++)
				{
					LocalExtension.SetTLS13Algorithm(I, SigSchemes[I]);
				}
			}
			else
			{
				// The non-TLS 1.3 path loads 14 pairs and discards whatever was there before.
				LocalExtension.Count = 14;
				for (I = 0; I <= 13; I++)
				{
					LocalExtension.SetHashAlgorithm(I, HashAlgorithms[I]);
					LocalExtension.SetSigAlgorithm(I, SigAlgorithms[I]);
				}
			}
		}

		public int Count
		{
			get
			{
				TElSignatureAlgorithmsSSLExtension t = this;
				return t.GetCount();
			}

			set
			{
				TElSignatureAlgorithmsSSLExtension t = this;
				t.SetCount(value);
			}
		}

		/// <summary>
		/// The indexer reaches only hash entries; signature entries go through
		/// get_SignatureAlgorithms and set_SignatureAlgorithms with the same index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("HashAlgorithms")]
		public int this[int Index]
		{
			get
			{
				TElSignatureAlgorithmsSSLExtension t = this;
				return t.GetHashAlgorithm(Index);
			}

			set
			{
				TElSignatureAlgorithmsSSLExtension t = this;
				t.SetHashAlgorithm(Index, value);
			}
		}

		public int get_SignatureAlgorithms(int Index)
		{
			TElSignatureAlgorithmsSSLExtension t = this;
			return t.GetSigAlgorithm(Index);
		}

		public void set_SignatureAlgorithms(int Index, int value)
		{
			TElSignatureAlgorithmsSSLExtension t = this;
			t.SetSigAlgorithm(Index, value);
		}

		public int get_TLS13Algorithms(int Index)
		{
			TElSignatureAlgorithmsSSLExtension t = this;
			return t.GetTLS13Algorithm(Index);
		}

		public void set_TLS13Algorithms(int Index, int value)
		{
			TElSignatureAlgorithmsSSLExtension t = this;
			t.SetTLS13Algorithm(Index, value);
		}
	}

	/// <summary>
	/// Serialises a user name as a one-byte length followed by its UTF-8 bytes.
	/// </summary>
	public class TElSRPSSLExtension : TElCustomSSLExtension
	{
		private string FUserName;
		private void FSetUserName(string User)
		{
			FUserName = User;
		}

		private string FGetUserName()
		{
			string Result = FUserName;
			return Result;
		}

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 12;
			return Result;
		}

		protected override void SetExtensionData(byte[] Value)
		{
			byte Len;
			base.SetExtensionData(Value);
			if ((Value != null ? Value.Length : 0) < 1)
			{
				return;
			}

			Len = Value[0];
			// The prefix must equal the remaining length exactly; any mismatch, or empty input,
			// leaves FUserName as it was.
			if (Len != ((Value != null ? Value.Length : 0) - 1))
			{
				return;
			}

			byte[] usernameBytes;
            // Copies the Len name bytes after the prefix, decodes them as UTF-8, and releases the
            // temporary array.
            usernameBytes = CloneArray(Value, 1, Len);
			FUserName = SBStrUtils.__Global.UTF8ToStr(usernameBytes);
            ReleaseArray(ref usernameBytes);
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result = null;
			int cnt;
			byte[] tmp;
			SetLength(ref result, 1);
			tmp = SBStrUtils.__Global.StrToUTF8(FUserName);
			// The UTF-8 bytes are cut to 255 so that their length fits the single prefix byte.
			if ((tmp != null ? tmp.Length : 0) > 255)
			{
				SetLength(ref tmp, 255);
			}

			cnt = (tmp != null ? tmp.Length : 0);
			// Prepends the count byte, so an empty name yields the single byte [0].
			result = SBConcatArrays((byte)cnt, tmp);
			ReleaseArray(ref tmp);
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 0;
			return Result;
		}


		public TElSRPSSLExtension() 
			: base()
		{
			// Starts with an empty name, which builds as the single byte [0].
			FUserName = "";
		}

		public override void Destroy()
		{
			FUserName = "";
			Clear();
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElSRPSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			FUserName = (Source as TElSRPSSLExtension).FUserName;
		}

		public string Name
		{
			get
			{
				TElSRPSSLExtension t = this;
				return t.FGetUserName();
			}

			set
			{
				TElSRPSSLExtension t = this;
				t.FSetUserName(value);
			}
		}
	}


	/// <summary>
	/// Has no settings; its presence alone is the information sent.
	/// </summary>
	public class TElExtendedMasterSecretSSLExtension : TElCustomSSLExtension
	{
		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 23;
			return Result;
		}

		/// <summary>
		/// Incoming bytes are ignored and the base class is not updated.
		/// </summary>
		protected override void SetExtensionData(byte[] Value)
		{
		}

		/// <summary>
		/// Always builds an empty body.
		/// </summary>
		protected override byte[] GetExtensionData()
		{
			byte[] Result = null;
			SetLength(ref Result, 0);
			return Result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedUnknown;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 0;
			return Result;
		}


		public TElExtendedMasterSecretSSLExtension() 
			: base()
		{
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElExtendedMasterSecretSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
		}
	}

	/// <summary>
	/// FVersions is a bit set where the code maps 32, 16, 8 and 4 to the byte pairs 3,4 / 3,3 / 3,2
	/// / 3,1, and FPreferredVersion holds one of those flags, or 1 when none applies.
	/// </summary>
	public class TElSupportedVersionsSSLExtension : TElCustomSSLExtension
	{
		protected short FVersions;

		protected short FPreferredVersion;

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 43;
			return Result;
		}

		protected override void SetExtensionData(byte[] Value)
		{
			int Len;
			int i;
			short LocalVer;
			base.SetExtensionData(Value);
			// Clears the version set and the preferred value before parsing, so rejected input
			// leaves no versions and preference 1.
			FVersions = 0;
			FPreferredVersion = 1;
			if ((Value != null ? Value.Length : 0) < 1)
			{
				return;
			}

			// Server-side data is exactly one version pair; the pair 3,4 gives preference 32 and
			// any other gives 1, and FVersions stays 0.
			if (Server)
			{
				if ((Value != null ? Value.Length : 0) != 2)
				{
					return;
				}

				if ((Value[0] == 3) && (Value[1] == 4))
				{
					FPreferredVersion = 32;
				}
				else
				{
					FPreferredVersion = 1;
				}
			}
			else
			{
				Len = Value[0];
				// Client data is a length byte followed by two-byte pairs, and the length must
				// match the remainder and be even, otherwise parsing stops.
				if ((Len != ((Value != null ? Value.Length : 0) - 1)) || ((Len % 2) != 0))
				{
					return;
				}

				i = 1;
				// Example: [4,3,4,3,3] reads the pairs 3,4 and 3,3, so FVersions becomes 48 and
				// the preference becomes 32, taken from the first recognised pair.
				while (Len > 0)
				{
					if ((Value[i] == 3) && (Value[i + 1] == 4))
					{
						LocalVer = 32;
					}
					else if ((Value[i] == 3) && (Value[i + 1] == 3))
					{
						LocalVer = 16;
					}
					else if ((Value[i] == 3) && (Value[i + 1] == 2))
					{
						LocalVer = 8;
					}
					else if ((Value[i] == 3) && (Value[i + 1] == 1))
					{
						LocalVer = 4;
					}
					else
					{
						LocalVer = 1;
					}

					// Unrecognised pairs map to 1 and are skipped, so they neither set bits nor
					// become preferred.
					if (LocalVer != 1)
					{
						FVersions |= LocalVer;
						if (FPreferredVersion == 1)
						{
							FPreferredVersion = LocalVer;
						}
					}

					i += 2;
					Len -= 2;
				}
			}
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result = null;
			TElSupportedVersionsSSLExtension t = this;
			// A server always writes the single pair 3,4, whatever FVersions holds.
			if (t.Server)
			{
				SetLength(ref result, 2);
				result[0] = 3;
				result[1] = 4;
			}
			else
			{
				// Client pairs go highest flag first, so the default 48 builds as [4,3,4,3,3].
				result = EmptyArray();
				if (t.VersionEnabled(32))
				{
					result = SBConcatArrays(result, (byte)3, (byte)4);
				}

				if (t.VersionEnabled(16))
				{
					result = SBConcatArrays(result, (byte)3, (byte)3);
				}

				if (t.VersionEnabled(8))
				{
					result = SBConcatArrays(result, (byte)3, (byte)2);
				}

				if (t.VersionEnabled(4))
				{
					result = SBConcatArrays(result, (byte)3, (byte)1);
				}

				// The length prefix is one byte counting only the pair bytes.
				result = SBConcatArrays((byte)(result != null ? result.Length : 0), result);
			}

			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 1;
			return Result;
		}

		protected bool VersionEnabled(short Ver)
		{
			// True only when every bit of Ver is set in FVersions; callers here pass single flags.
			bool Result = (Ver & (int)FVersions) == Ver;
			return Result;
		}

		/// <summary>
		/// Stores the set and derives the preference from its highest recognised flag, so 24 gives
		/// 16, and a set with none of 32, 16, 8 or 4 gives 1.
		/// </summary>
		protected void SetVersions(short Value)
		{
			TElSupportedVersionsSSLExtension t = this;
			FVersions = Value;
			if (t.VersionEnabled(32))
			{
				FPreferredVersion = 32;
			}
			else if (t.VersionEnabled(16))
			{
				FPreferredVersion = 16;
			}
			else if (t.VersionEnabled(8))
			{
				FPreferredVersion = 8;
			}
			else if (t.VersionEnabled(4))
			{
				FPreferredVersion = 4;
			}
			else
			{
				FPreferredVersion = 1;
			}
		}

		public TElSupportedVersionsSSLExtension() 
			: base()
		{
			// The default set is 48, meaning flags 32 and 16.
			FVersions = 48;
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElSupportedVersionsSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			FVersions = (Source as TElSupportedVersionsSSLExtension).FVersions;
		}

		public short Versions
		{
			get => FVersions;
			set
			{
				TElSupportedVersionsSSLExtension t = this;
				t.SetVersions(value);
			}
		}

		public short PreferredVersion => FPreferredVersion;
	}

	/// <summary>
	/// Sends the stored cookie bytes behind a two-byte length.
	/// </summary>
	public class TElCookieSSLExtension : TElCustomSSLExtension
	{
		protected byte[] FCookie;
		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 44;
			return Result;
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result;
			int len = (FCookie != null ? FCookie.Length : 0);
			// The length is written big-endian, so a 300-byte cookie is prefixed with 0x01 0x2C;
			// an empty cookie gives just the two zero bytes.
			result = SBConcatArrays((byte)((len >> 8) & 0xFF), (byte)(len & 0xFF), FCookie);
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = false;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			// Unlike the other classes here, this one reports that it may appear in a
			// HelloRetryRequest.
			bool Result = true;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 33;
			return Result;
		}

		public TElCookieSSLExtension() 
			: base()
		{
			FCookie = EmptyArray();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElCookieSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
            FCookie = CloneArray((Source as TElCookieSSLExtension).FCookie);
		}

		/// <summary>
		/// The property gets and sets the field's array reference directly.
		/// </summary>
		public byte[] Cookie
		{
			get => FCookie;
			set => FCookie = value;
		}
	}

	/// <summary>
	/// Builds a list of protocol names, each prefixed by a one-byte length, with the whole list
	/// behind a two-byte big-endian length.
	/// </summary>
	public class TElAppLayerProtocolNegotiationSSLExtension : TElCustomSSLExtension
	{
		protected TElByteArrayList FProtocolList;

		protected override void SetExtensionType(int Value)
		{
		}

		protected override int GetExtensionType()
		{
			int Result = 16;
			return Result;
		}

		protected override byte[] GetExtensionData()
		{
			byte[] result = null, tmp = null;
			int i, len;
			SetLength(ref result, 0);
			for (i = 0; i <= FProtocolList.Count - 1; i++)
			{
				// Each entry gets a length byte, and a null entry gives a zero length.
				tmp = SBConcatArrays((byte)((FProtocolList[i] != null) ? FProtocolList[i].Length : 0), FProtocolList[i]);
				result = SBConcatArrays(result, tmp);
			}

			len = (result != null ? result.Length : 0);
			// Example: entries of 2 and 8 bytes give 1+2+1+8 = 12 list bytes, so the body starts
			// 0x00 0x0C.
			result = SBConcatArrays((byte)((len >> 8) & 0xFF), (byte)(len & 0xFF), result);
			return result;
		}

		protected override bool GetSupportedByTLS10()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetSupportedByTLS13()
		{
			bool Result = true;
			return Result;
		}

		protected override bool GetTLS13AllowedInHelloRetryRequest()
		{
			bool Result = false;
			return Result;
		}

		protected override TSBSSLExtensionDisposition GetTLS13Disposition()
		{
			TSBSSLExtensionDisposition Result = TSBSSLExtensionDisposition.tedClientHello;
			return Result;
		}

		protected override int GetTLS13SupportedDispositions()
		{
			int Result = 5;
			return Result;
		}

		public TElAppLayerProtocolNegotiationSSLExtension() 
			: base()
		{
			FProtocolList = new TElByteArrayList();
		}

		public override void Destroy()
		{
			{
				// FreeAndNil takes a ref object, so the field goes through a local and the result
				// is written back into the field.
				object ProtocolListObj = FProtocolList;
				FreeAndNil(ref ProtocolListObj);
				FProtocolList = (TElByteArrayList)ProtocolListObj;
			}

			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			FProtocolList.Clear();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if (!(Source is TElAppLayerProtocolNegotiationSSLExtension))
			{
				throw new EConvertError("Invalid object type");
			}

			base.Assign(Source);
			// The current list is cleared before the source's ProtocolList is assigned into it;
			// the list object itself is kept.
			FProtocolList.Clear();
			FProtocolList.Assign((Source as TElAppLayerProtocolNegotiationSSLExtension).ProtocolList);
		}

		public TElByteArrayList ProtocolList => FProtocolList;
	}
}
