using System;
using System.IO;
using SBUtils;
using SBConstants;
using SBBaseClasses;
using SBTypes;
using SBX509;
using SBASN1Tree;
using static SBUtils.__Global;
using static SBPKCS7Utils.__Global;

namespace SBPKCS8
{
	/// <summary>
	/// Represents a PKCS#8 PrivateKeyInfo structure.
	/// </summary>
	public class TElPKCS8PrivateKeyInfo : TSBDisposableBase
	{
	protected internal byte[] FPrivateKeyAlgorithm;
	protected internal byte[] FPrivateKeyAlgorithmParams;
	protected internal byte[] FPrivateKey;
	
		
		/// <summary>
		/// The setters store a copy made by CloneArray, while the getters return the stored array
		/// itself.
		/// </summary>
		protected internal void SetPrivateKeyAlgorithm(byte[] V)
		{
			FPrivateKeyAlgorithm = CloneArray(V) as byte[];
		}

		protected internal void SetPrivateKeyAlgorithmParams(byte[] V)
		{
			FPrivateKeyAlgorithmParams = CloneArray(V) as byte[];
		}

		protected internal void SetPrivateKey(byte[] V)
		{
			FPrivateKey = CloneArray(V) as byte[];
		}

		protected internal void Clear()
		{
			SetLength(ref FPrivateKeyAlgorithm, 0);
			SetLength(ref FPrivateKeyAlgorithmParams, 0);
			SetLength(ref FPrivateKey, 0);
		}

	
		
		
		/// <summary>
		/// Initializes the object.
		/// </summary>
		public TElPKCS8PrivateKeyInfo()
		{
		}
		
		
		public override void Destroy()
		{
			// The three key arrays are released before the base destroy runs.
			ReleaseArrays(ref FPrivateKeyAlgorithm, ref FPrivateKeyAlgorithmParams, ref FPrivateKey);
			base.Destroy();
		}
		
		
		/// <summary>
		/// Loads PKCS#8 PrivateKeyInfo from the buffer.
		/// </summary>
		/// <param name="Buffer">The buffer containing the PrivateKeyInfo structure.</param>
		/// <param name="StartIndex">The start index of the buffer.</param>
		/// <param name="Count">The number of bytes in the buffer.</param>
		/// <returns>
		/// Zero if the structure was loaded successfully; otherwise an error code.
		/// </returns>
		public int LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			int result = 0;
			// Clearing first means a failed load leaves empty fields, never values from an earlier
			// record.
			Clear();
			TElASN1ConstrainedTag seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				// Any failure of the outer DER parse is reported as 8961; a parse that succeeds
				// but has the wrong shape returns 8962.
				if (!seq.LoadFromBuffer(Buffer, StartIndex, Count))
				{
					return 8961;
				}

			// PKCS#8: PrivateKeyInfo contains Version, AlgorithmIdentifier, PrivateKey, and (optional) Attributes
				if ((seq.Count != 1) ||
					(!seq.GetField(0).IsConstrained) ||
					(seq.GetField(0).TagId != 48))
				{
					return 8962;
				}
				
				TElASN1ConstrainedTag asn1 = (TElASN1ConstrainedTag)seq.GetField(0);
				// Version, algorithm and key are required, and a fourth element is tolerated but
				// never read.
				if (asn1.Count < 3 || asn1.Count > 4)
				{
					return 8962;
				}
				
				// first - version
				if ((asn1.GetField(0).IsConstrained) ||
					(asn1.GetField(0).TagId != 2))
				{
					return 8962;
				}
				
				byte[] ver = ((TElASN1SimpleTag)asn1.GetField(0)).Content;
				// Only version 0 is accepted, as a single content byte; an empty, multi-byte or
				// non-zero version gives 8965.
				if ((ver == null) || (ver.Length != 1) || (ver[0] != 0))
				{
					return 8965;
				}
				
				// algorithm
				result = ProcessAlgorithmIdentifier(asn1.GetField(1), ref FPrivateKeyAlgorithm, 
					ref FPrivateKeyAlgorithmParams, false);

				if (result != 0)
				    return result;

				// private key
				if ((asn1.GetField(2).IsConstrained) ||
					(asn1.GetField(2).TagId != 4))
				{
					return 8962;
				}
				
				// The key body is taken straight from the parsed tag rather than through
				// SetPrivateKey, so it does not go through CloneArray.
				FPrivateKey = ((TElASN1SimpleTag)asn1.GetField(2)).Content;
			}
		    finally
		    {
				object obj = seq;
				FreeAndNil(ref obj);
				seq = obj as TElASN1ConstrainedTag;
		    }
			return result;
		}


		/// <summary>
		/// Saves this PKCS#8 PrivateKeyInfo to the buffer.
		/// </summary>
		/// <param name="Buffer">The buffer where to save the structure to.</param>
		/// <param name="StartIndex">The start index of the buffer.</param>
		/// <param name="Count">On input, specifies the length of the buffer.
		/// On output, specifies the number of bytes written to the buffer or, if the buffer is too small,
		/// the number of bytes necessary to hold the structure.</param>
		/// <returns>
		/// True if the structure was saved successfully; otherwise false.
		/// </returns>
		public bool SaveToBuffer(byte[] Buffer, int StartIndex, ref int Count)
		{
			byte[] tmpBuffer = null;
			bool result;
			TElASN1ConstrainedTag seq, tagAlgorithm;
			TElASN1SimpleTag tagVersion;
			seq = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				seq.TagId = 48;

				tagVersion = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
				tagVersion.TagId = 2;
				tagVersion.Content = GetByteArrayFromByte((byte)0);

				tagAlgorithm = (TElASN1ConstrainedTag)seq.GetField(seq.AddField(true));
				SaveAlgorithmIdentifier(tagAlgorithm, FPrivateKeyAlgorithm, FPrivateKeyAlgorithmParams, 0, true);

				tagVersion = (TElASN1SimpleTag)seq.GetField(seq.AddField(false));
				tagVersion.TagId = 4;
				tagVersion.Content = FPrivateKey;
			
				int cnt = 0;
				// The first save, with a zero count, only measures the encoded size. Example: a
				// result of 120 with Count 100 returns false and sets Count to 120.
				seq.SaveToBuffer(ref tmpBuffer, ref cnt);	
				
				if (cnt > Count)
				{
					result = false;
				}
				else
				{
					SetLength(ref tmpBuffer, cnt);
					// The second save fills the buffer sized by the first pass before the bytes
					// are copied out.
					seq.SaveToBuffer(ref tmpBuffer, ref cnt);
					SBMove(tmpBuffer, 0, Buffer, StartIndex, cnt);
					result = true;
				}
				ReleaseArray(ref tmpBuffer);
				// Count always receives the encoded size, whether or not the bytes were written.
				Count = cnt;
		    }
		    finally
		    {
				object obj = seq;
				FreeAndNil(ref obj);
				seq = obj as TElASN1ConstrainedTag;
		    }
		
			return result;
		}

		/// <summary>
		/// Loads that PKCS#8 PrivateKeyInfo from a stream.
		/// </summary>
		/// <param name="Stream">The stream to load PrivateKeyInfo from.</param>
		/// <param name="Count">The number of bytes to read from the stream. Zero to read up to
		/// the current stream size.</param>
		/// <returns>
		/// Zero if the object was loaded successfully; otherwise an error code.
		/// </returns>
		public int LoadFromStream(System.IO.Stream Stream, int Count = 0)
		{
			byte[] buffer = null;
			// A zero count means the bytes from the current position to the end of the stream are
			// read, cast to int.
			if (Count == 0)
				Count = (int)(Stream.Length - Stream.Position);
			SetLength(ref buffer, Count);
			int result;
			if (Count > 0)
			{
				// The number of bytes Read returns is not checked, so a short read passes a partly
				// filled buffer to the parser.
				Stream.Read(buffer, 0, Count);
				result = LoadFromBuffer(buffer, 0, Count);
				ReleaseArray(ref buffer);
			}
			else
				result =  8962;
			return result;
		}


		/// <summary>
		/// Saves this PKCS#8 PrivateKeyInfo to the stream.
		/// </summary>
		/// <param name="Stream">The stream where to save PrivateKeyInfo to.</param>
		/// <returns>
		/// True if the PrivateKeyInfo was saved successfully; otherwise false.
		/// </returns>
		public bool SaveToStream(System.IO.Stream Stream)
		{
			byte[] buffer = null;
			int len = 0;
			// This first call passes a null buffer and a zero length just to learn the size. The
			// second call then writes into a buffer of exactly that size.
			SaveToBuffer(buffer, 0, ref len);
			SetLength(ref buffer, len);

			bool result = SaveToBuffer(buffer, 0, ref len);
			if (!result)
				return result;

			Stream.Write(buffer, 0, len);
			ReleaseArray(ref buffer);
			return result;
		}
		
		/// <summary>
		/// This property contains the algorithm OID of the private key.
		/// The OID value is stored in DER format (without DER header).
		/// <para>To clear the value, assign an empty byte array.</para>
		/// </summary>
		public byte[] PrivateKeyAlgorithm
		{
			get { return FPrivateKeyAlgorithm; }
			set { SetPrivateKeyAlgorithm(value); }
		}

		/// <summary>
		/// This property contains the algorithm parameters of the private key.
		/// <para>To clear the value, assign an empty byte array.</para>
		/// </summary>
		public byte[] PrivateKeyAlgorithmParams
		{
			get { return FPrivateKeyAlgorithmParams; }
			set { SetPrivateKeyAlgorithmParams(value); }
		}

		/// <summary>
		/// This property contains the body of the private key.
		/// <para>To clear the value, assign an empty byte array.</para>
		/// </summary>
		public byte[] PrivateKey
		{
			get { return FPrivateKey; }
			set { SetPrivateKey(value); }
		}
	}
}
