using System.Text;
using SBDumper;

namespace SBKMIPEncodingCommon
{
	public partial class __Global
	{
		// TTLV type bytes, as TElKMIPNode.TagType holds them
		public const int SB_KMIP_TAG_TYPE_STRUCTURE = 0x01;
		public const int SB_KMIP_TAG_TYPE_INTEGER = 0x02;
		public const int SB_KMIP_TAG_TYPE_LONG_INTEGER = 0x03;
		public const int SB_KMIP_TAG_TYPE_BIG_INTEGER = 0x04;
		public const int SB_KMIP_TAG_TYPE_ENUMERATION = 0x05;
		public const int SB_KMIP_TAG_TYPE_BOOLEAN = 0x06;
		public const int SB_KMIP_TAG_TYPE_TEXT_STRING = 0x07;
		public const int SB_KMIP_TAG_TYPE_BYTE_STRING = 0x08;
		public const int SB_KMIP_TAG_TYPE_DATE_TIME = 0x09;
		public const int SB_KMIP_TAG_TYPE_INTERVAL = 0x0A;

		/// <summary>Tag name in the text encodings' form: words joined, each starting upper case ("Wrap Key" -> "WrapKey").</summary>
		public static string CamelCase(string Name)
		{
			StringBuilder sb = new StringBuilder(Name.Length);
			bool up = true;
			foreach (char c in Name)
			{
				if (c == ' ')
				{
					up = true;
					continue;
				}
				sb.Append(up ? char.ToUpperInvariant(c) : c);
				up = false;
			}
			return sb.ToString();
		}

		public static string CamelCaseIfNeed(string Name, bool UseCamelCase)
		{
			return UseCamelCase ? CamelCase(Name) : Name;
		}

		/// <summary>Writes the node tree to the dumper, one line per node, children indented.</summary>
		public static void DumperKMIPNode(TSBDumperDetailLevel Level, string ObjectID, string SourcePackage, string SourceModule, string SourceClass, string SourceMethod, TElKMIPNode Node)
		{
			if (SBDumper.__Global.Dumper == null || Node == null)
				return;
			StringBuilder sb = new StringBuilder();
			DumpNode(Node, 0, sb);
			SBDumper.__Global.Dumper.WriteString(Level, ObjectID, SourcePackage, SourceModule, SourceClass, SourceMethod, sb.ToString());
		}

		static void DumpNode(TElKMIPNode Node, int Depth, StringBuilder sb)
		{
			sb.Append(' ', Depth * 2).Append(TagNameByValue(Node.TagName)).Append(" (").Append(Node.TagType).Append(')');
			if (Node.TagType != SB_KMIP_TAG_TYPE_STRUCTURE)
				sb.Append(": ").Append(SBUtils.__Global.BinaryToString(Node.ValueAsByteArray));
			sb.Append('\n');
			for (int i = 0; i < Node.ChildNodesCount; i++)
				DumpNode(Node[i], Depth + 1, sb);
		}
	}
}

namespace SBKMIPMessageEncoding
{
	public partial class TElKMIPTTLVEncoder
	{
		/// <summary>Big-endian unsigned value of Count bytes of the message at Index.</summary>
		protected internal int GetIntegerValue(int Index, int Count)
		{
			int result = 0;
			for (int i = 0; i < Count; i++)
				result = (result << 8) | FMessage[Index + i];
			return result;
		}
	}
}
