/*
 * Supplies a ZLIB encoding handler for the data storage framework. CreateEncodingStream wraps a
 * base stream in a TElZlibCompressingStream built with the current FCompressionLevel, and
 * CreateDecodingStream wraps a destination stream in a TElZlibDecompressingStream. The level
 * starts at 6 through InitializeHandler and goes back to 6 on Reset, so a level set through
 * CompressionLevel lasts only until the next Reset. The handler keeps no saved parameters:
 * InternalSave returns an empty array and InternalLoad ignores its input. GetOID identifies the
 * handler by a fixed byte constant, and the nested MetaClass gives callers the type or a new
 * instance without needing an existing object.
 */
using System;
using System.IO;
using SBDataStorage;
using SBComprStream;
using SBConstants;
using SBStrUtils;
using SBUtils;
using TSBEncodingHandlerFeature = SBDataStorage.TSBEncodingHandlerFeature;

namespace SBDataStorageEncodings
{
	public class __Global
	{
		/// <summary>
		/// Fixed identifier bytes that every GetOID call returns as the handler's identity.
		/// </summary>
		internal static readonly TByteArrayConst SB_OID_MIVAZO_ENCINFO_ZLIB = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xB6, 0x54, 0x01, 0xD0, 0x25 };
	}


	public class Unit : __Global
	{
	}


	/// <summary>
	/// Implements ZLIB encoding.
	/// </summary>
	public class TElZlibDataStorageEncodingHandler : TElCustomDataStorageEncodingHandler
	{
		protected internal int FCompressionLevel;

		protected internal override Stream CreateEncodingStream(Stream BaseStream, long Count, bool ReleaseSourceStream)
		{
			Stream result;
			result = new TElZlibCompressingStream(FCompressionLevel, BaseStream, Count, ReleaseSourceStream);
			return result;
		}

		protected internal override Stream CreateDecodingStream(Stream DestStream, bool ReleaseDestStream)
		{
			Stream result;
			result = new TElZlibDecompressingStream(DestStream, ReleaseDestStream);
			return result;
		}

		protected internal override TElCustomDataStorageEncodingHandler CreateInstance()
		{
			TElCustomDataStorageEncodingHandler result;
			result = new TElZlibDataStorageEncodingHandler();
			return result;
		}

		protected internal override void InternalLoad(byte[] Data)
		{
		}

		/// <summary>
		/// The empty output matches InternalLoad ignoring its data, so no settings travel between
		/// save and load, including CompressionLevel.
		/// </summary>
		protected internal override byte[] InternalSave()
		{
			byte[] result;
			result = SBUtils.__Global.EmptyArray();
			return result;
		}

		protected internal override void InitializeHandler()
		{
			FCompressionLevel = 6;
		}

		protected internal override void FinalizeHandler()
		{
		}

		/// <summary>
		/// Only object encoding and object decoding report true; every other feature value falls to
		/// the default and reports false.
		/// </summary>
		protected internal override bool IsFeatureSupported(TSBEncodingHandlerFeature Feat)
		{
			bool result;
			switch (Feat)
			{
				case TSBEncodingHandlerFeature.ehfObjectEncoding:
				case TSBEncodingHandlerFeature.ehfObjectDecoding:
					result = true;
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		public override void Reset()
		{
			FCompressionLevel = 6;
		}

		public override byte[] GetOID()
		{
			byte[] result;
			result = (byte[])(__Global.SB_OID_MIVAZO_ENCINFO_ZLIB);
			return result;
		}

		public override string GetDescription()
		{
			string result;
			result = "ZLIB encoding";
			return result;
		}

		public int CompressionLevel
		{
			get
			{
				return FCompressionLevel;
			}
			set
			{
				FCompressionLevel = value;
			}
		}

		public override TElCustomDataStorageEncodingHandler.MetaClass GetMetaClass()
		{
			return TElZlibDataStorageEncodingHandler.MetaClass.Instance;
		}

		public class MetaClass : TElCustomDataStorageEncodingHandler.MetaClass
		{
			public new static readonly MetaClass Instance;

			protected MetaClass() : base()
			{
			}

			static MetaClass()
			{
				{
					Instance = new MetaClass();
				}
			}

			public override Type ActualType()
			{
				Type result;
				result = typeof(TElZlibDataStorageEncodingHandler);
				return result;
			}

			public override object @new()
			{
				object result;
				result = new TElZlibDataStorageEncodingHandler();
				return result;
			}
		}
	}
}
