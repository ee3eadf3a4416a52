/*
 * Reads and writes an encryption header made of a flags word, a size-extra word that must be zero,
 * algorithm and hash identifiers, key size, provider type, two reserved words and a provider name
 * string. There are two load paths. The plain override always reads the name. The length-bounded
 * overload lets the name be absent and checks that parsing ends exactly at the declared length.
 * SaveToStream writes the same layout, with zeros for size-extra and both reserved words.
 */
using SBOfficeCommon;
namespace SBOfficeBinaryCore
{
	using System;
	
	
	using System.IO;
	
	public class TElOfficeEncryptionHeader : TElOfficeBinaryObject
	{
		public uint Flags
		{
			get
			{
				return FFlags;
			}
			
			set
			{
				FFlags = value;
			}
		}
		public int AlgID
		{
			get
			{
				return FAlgID;
			}
			
			set
			{
				FAlgID = value;
			}
		}
		public int AlgIDHash
		{
			get
			{
				return FAlgIDHash;
			}
			
			set
			{
				FAlgIDHash = value;
			}
		}
		public uint KeySize
		{
			get
			{
				return FKeySize;
			}
			
			set
			{
				FKeySize = value;
			}
		}
		public uint ProviderType
		{
			get
			{
				return FProviderType;
			}
			
			set
			{
				FProviderType = value;
			}
		}
		public string CSPName
		{
			get
			{
				return FCSPName;
			}
			
			set
			{
				FCSPName = value;
			}
		}
		
		private uint FFlags;
		
		private int FAlgID;
		
		private int FAlgIDHash;
		
		private uint FKeySize;
		
		private uint FProviderType;
		
		private string FCSPName;
		
		/// <summary>
		/// Starts with every numeric field zero and an empty provider name, so saving a fresh
		/// instance writes an all-zero fixed part followed by an empty name.
		/// </summary>
		public TElOfficeEncryptionHeader() : base()
		{
			FFlags = 0;
			FAlgID = 0;
			FAlgIDHash = 0;
			FKeySize = 0;
			FProviderType = 0;
			SBUtils.Unit.SetLength(ref FCSPName, 0);
		}
		
		/// <summary>
		/// Releases the provider name before the base cleanup runs.
		/// </summary>
		public override void  Destroy()
		{
			SBUtils.Unit.ReleaseString(ref FCSPName);
			base.Destroy();
		}
		
		public override void  LoadFromStream(Stream Stream)
		{
			uint Value;
			
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			FFlags = ReadUInt32(Stream);
			Value = ReadUInt32(Stream);
			
			// skip size extra
			if (Value != 0)
				throw new EElOfficeReadError(733963, "Invalid EncryptionHeader size extra value");
			
			FAlgID = ReadInt32(Stream);
			FAlgIDHash = ReadInt32(Stream);
			FKeySize = ReadUInt32(Stream);
			FProviderType = ReadUInt32(Stream);
			// The first reserved word is read only to advance the stream; its value is dropped,
			// and saving writes zero in its place.
			ReadUInt32(Stream); // skip reserved 1
			Value = ReadUInt32(Stream);
			
			if (Value != 0)
				throw new EElOfficeReadError(733957, "Invalid reserved value");
			
			FCSPName = ReadUnicodeStringPtr(Stream);
		}
		
		public void  LoadFromStream(Stream Stream, uint Length)
		{
			uint Value;
			
			long EndPos;
			
			if (Stream == null)
				throw new EElOfficeReadError(733956, "No Stream Available");
			
			// EndPos marks where the header must stop. For example, a Length equal to the size of
			// the eight fixed fields puts EndPos right after them, so the branch below stores an
			// empty name.
			EndPos = Stream.Position + (long) Length;
			
			FFlags = ReadUInt32(Stream);
			Value = ReadUInt32(Stream);
			
			// skip size extra
			if (Value != 0)
				throw new EElOfficeReadError(733963, "Invalid EncryptionHeader size extra value");
			
			FAlgID = ReadInt32(Stream);
			FAlgIDHash = ReadInt32(Stream);
			FKeySize = ReadUInt32(Stream);
			FProviderType = ReadUInt32(Stream);
			ReadUInt32(Stream); // skip reserved 1
			Value = ReadUInt32(Stream);
			
			if (Value != 0)
				throw new EElOfficeReadError(733957, "Invalid reserved value");
			
			if (EndPos == Stream.Position) // In rare cases CSPName parameter might be skipped, so no need to read CSPName string in this case
			{
				FCSPName = "";
			}
			else
			{
				FCSPName = ReadUnicodeStringPtr(Stream);
				
				// Any length that the name read does not consume exactly, whether too short or too
				// long, is rejected here.
				if (EndPos != Stream.Position)
					throw new EElOfficeReadError(733964, "Invalid EncryptionHeader length");
			}
		}
		
		public override void  SaveToStream(Stream Stream)
		{
			if (Stream == null)
				throw new EElOfficeWriteError(733956, "No Stream Available");
			
			GetBytes32(Stream, FFlags);
			GetBytes32(Stream, 0); // skip size extra
			
			WriteInt32(Stream, FAlgID); 
			WriteInt32(Stream, FAlgIDHash); 
			GetBytes32(Stream, FKeySize);
			GetBytes32(Stream, FProviderType);
			GetBytes32(Stream, 0); // skip reserved 1
			GetBytes32(Stream, 0); // skip reserved value
			
			// The name is always written, empty or not.
			WriteUnicodeStringPtr(Stream, CSPName);
		}
	}
}
