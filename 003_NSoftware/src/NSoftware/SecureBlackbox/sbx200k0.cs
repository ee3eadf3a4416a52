#pragma warning disable CS0219
#pragma warning disable CS0535
#pragma warning disable CS1591

namespace nsoftware.SecureBlackbox
{
	#if DOCUMENTINTERNALS
	/// <include file="Help.xml" path="Docs/internals_class/code[@lang='cs']/node()"/>
	#else
	/// <exclude/>
	#endif
	public class sbx200k0
	{

		public static int b(int level)
		{
			int result;
			int value = level;
			switch(value)
			{
				case 1:
				{
					result = 2;
					break ;
				}
				case 2:
				{
					result = 3;
					break ;
				}
				case 3:
				{
					result = 4;
					break ;
				}
				case 4:
				{
					result = 5;
					break ;
				}
				case 5:
				case 6:
				{
					result = 6;
					break ;
				}
				case 7:
				case 8:
				{
					result = 7;
					break ;
				}
				case 13:
				{
					result = 9;
					break ;
				}
				case 14:
				{
					result = 10;
					break ;
				}
				case 15:
				{
					result = 11;
					break ;
				}
				case 16:
				{
					result = 12;
					break ;
				}
				case 17:
				case 18:
				{
					result = 13;
					break ;
				}
				case 19:
				case 20:
				{
					result = 15;
					break ;
				}
				case 21:
				{
					result = 16;
					break ;
				}
				case 22:
				{
					result = 8;
					break ;
				}
				default:
				{
					sbx200jo.b(16777217, "Unsupported level");
					result = 0;
					break ;
				}
			}
			return result;
		}

		public static int a(short accuracy)
		{
			int result;
			short value = accuracy;
			switch(value)
			{
				case 2:
				{
					result = 1;
					break ;
				}
				case 3:
				{
					result = 2;
					break ;
				}
				case 4:
				{
					result = 3;
					break ;
				}
				case 5:
				{
					result = 4;
					break ;
				}
				case 6:
				{
					result = 5;
					break ;
				}
				case 7:
				{
					result = 7;
					break ;
				}
				case 8:
				{
					result = 22;
					break ;
				}
				case 9:
				{
					result = 13;
					break ;
				}
				case 10:
				{
					result = 14;
					break ;
				}
				case 11:
				{
					result = 15;
					break ;
				}
				case 12:
				{
					result = 16;
					break ;
				}
				case 13:
				{
					result = 17;
					break ;
				}
				case 15:
				{
					result = 19;
					break ;
				}
				case 16:
				{
					result = 21;
					break ;
				}
				default:
				{
					result = 0;
					break ;
				}
			}
			return result;
		}

		public static int a(string value)
		{
			string rest = sbx200jo.f(sbx200jo.v(value));
			string item;
			if (((!sbx200jo.y(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true)))
			{
				return 0;
			}
			int commaPos;
			int result;
			result = 0;
			while (!(sbx200jo.y(rest)))
			{
				commaPos = sbx200jo.a(rest, ",");
				if (commaPos >= sbx200jo.k())
				{
					item = sbx200jo.v(sbx200jo.a(rest, (int)(sbx200jo.k()), (int)(commaPos - sbx200jo.k())));
					rest = sbx200jo.v(sbx200jo.a(rest, (int)(commaPos + 1)));
				}
				else
				{
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true))
				{
					result |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(item, "encodeiri", true))
				{
					result |= 2;
				}
				else
				{
					throw new sbx200n(1048580, "Invalid value");
				}
			}
			return result;
		}

		public static string a(int flags)
		{
			string result = "";
			if ((((1 & flags) > 0)))
			{
				result = "UseP7MExtensionForExtendedCAdES";
			}
			if ((((2 & flags) > 0)))
			{
				if (!(sbx200jo.y(result)))
				{
					result += ",";
				}
				result += "EncodeIRI";
			}
			return result;
		}
	}
}
