using System;

namespace SBTypes
{
	// Digest values as the hash units return them: 32-bit words for the MD5/SHA-1/SHA-256 families,
	// 64-bit words for SHA-384/512.
	public struct TMessageDigest128
	{
		public uint A;
		public uint B;
		public uint C;
		public uint D;
	}

	public struct TMessageDigest160
	{
		public uint A;
		public uint B;
		public uint C;
		public uint D;
		public uint E;
	}

	public struct TMessageDigest224
	{
		public uint A1;
		public uint B1;
		public uint C1;
		public uint D1;
		public uint A2;
		public uint B2;
		public uint C2;
	}

	public struct TMessageDigest256
	{
		public uint A1;
		public uint B1;
		public uint C1;
		public uint D1;
		public uint A2;
		public uint B2;
		public uint C2;
		public uint D2;
	}

	public struct TMessageDigest320
	{
		public uint A1;
		public uint B1;
		public uint C1;
		public uint D1;
		public uint E1;
		public uint A2;
		public uint B2;
		public uint C2;
		public uint D2;
		public uint E2;
	}

	public struct TMessageDigest384
	{
		public long A;
		public long B;
		public long C;
		public long D;
		public long E;
		public long F;
	}

	public struct TMessageDigest512
	{
		public long A1;
		public long B1;
		public long C1;
		public long D1;
		public long A2;
		public long B2;
		public long C2;
		public long D2;
	}

	/// <summary>Marks a class whose blocking methods get asynchronous counterparts.</summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class PopulateAsyncMethodsAttribute : Attribute
	{
		public bool Populate;

		public PopulateAsyncMethodsAttribute() : this(true)
		{
		}

		public PopulateAsyncMethodsAttribute(bool Populate)
		{
			this.Populate = Populate;
		}
	}

	/// <summary>DOM node type codes (W3C DOM Level 1) as the XML node's NodeType gives them.</summary>
	public static class NodeTypes
	{
		public const int ELEMENT_NODE = 1;
		public const int ATTRIBUTE_NODE = 2;
		public const int TEXT_NODE = 3;
		public const int CDATA_SECTION_NODE = 4;
		public const int ENTITY_REFERENCE_NODE = 5;
		public const int ENTITY_NODE = 6;
		public const int PROCESSING_INSTRUCTION_NODE = 7;
		public const int COMMENT_NODE = 8;
		public const int DOCUMENT_NODE = 9;
		public const int DOCUMENT_TYPE_NODE = 10;
		public const int DOCUMENT_FRAGMENT_NODE = 11;
		public const int NOTATION_NODE = 12;
	}

	public enum TNodeTypes : int
	{
		ELEMENT_NODE = 1,
		ATTRIBUTE_NODE = 2,
		TEXT_NODE = 3,
		CDATA_SECTION_NODE = 4,
		ENTITY_REFERENCE_NODE = 5,
		ENTITY_NODE = 6,
		PROCESSING_INSTRUCTION_NODE = 7,
		COMMENT_NODE = 8,
		DOCUMENT_NODE = 9,
		DOCUMENT_TYPE_NODE = 10,
		DOCUMENT_FRAGMENT_NODE = 11,
		NOTATION_NODE = 12,
		COMPOUND_TEXT_NODE = 65539
	}
}
