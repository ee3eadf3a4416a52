using SBMIMEStream;
using System;
#if !NETSTANDARD2_0_OR_GREATER
using System.Net.Sockets;
#endif
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Versioning;

namespace SBMIMEStream {
public class TElMemoryMIMEStream : TElCustomMemoryMIMEStream
{
	public override byte[] AnsiData
	{
		get
		{
			return GetAnsiString();
		}
		set
		{
			SetAnsiString(value);
		}
	}

	public override string WideData
	{
		get
		{
			return GetWideString();
		}
		set
		{
			SetWideString(value);
		}
	}

	[System.Runtime.CompilerServices.IndexerName("Bytes")]
	public override byte this[long Index]
	{
		get
		{
			return GetBytes(Index);
		}
		set
		{
			SetBytes(Index, value);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override ushort get_Words(long Index)
	{
		return GetWords(Index);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override void set_Words(long Index, ushort value)
	{
		SetWords(Index, value);
	}

	public override TElCustomMIMEStream.MetaClass GetMetaClass()
	{
		return TElMemoryMIMEStream.MetaClass.Instance;
	}

	public TElMemoryMIMEStream()
	{
	}

	public TElMemoryMIMEStream(long ACapacity) : base(ACapacity)
	{
	}

	public new class MetaClass : TElCustomMemoryMIMEStream.MetaClass
	{
		public static readonly TElMemoryMIMEStream.MetaClass Instance;

		protected MetaClass()
		{
		}

		static MetaClass()
		{
			Instance = new TElMemoryMIMEStream.MetaClass();
		}

		public override Type ActualType()
		{
			return typeof(TElMemoryMIMEStream);
		}

		public override object @new()
		{
			return new TElMemoryMIMEStream();
		}

		public override object @new(long ACapacity)
		{
			return new TElMemoryMIMEStream(ACapacity);
		}
	}
}

public class Unit : __Global
{
	public Unit()
	{
	}
}

}	// namespace SBMIMEStream
