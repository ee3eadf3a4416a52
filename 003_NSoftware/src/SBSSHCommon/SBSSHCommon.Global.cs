using System.Text;
using SBChSConv;

namespace SBSSHCommon
{
	public partial class __Global
	{
		/// <summary>
		/// Text for the SSH wire: through the remote-charset converter when one is set, else the
		/// custom encoding, else UTF-8 or the byte-per-char form as UseUTF8 says.
		/// </summary>
		public static byte[] SSHEncodeString(string S, bool UseUTF8, Encoding CustomEncoding, TPlConverter RemoteFromLocal)
		{
			if (S == null)
				S = "";
			if (RemoteFromLocal != null)
			{
				byte[] result;
				RemoteFromLocal.ConvertFromUnicode(S, out result, 0);
				return result;
			}
			if (CustomEncoding != null)
				return CustomEncoding.GetBytes(S);
			if (UseUTF8)
				return Encoding.UTF8.GetBytes(S);
			return SBUtils.__Global.BytesOfString(S);
		}

		/// <summary>The reverse of SSHEncodeString.</summary>
		public static string SSHDecodeString(byte[] S, bool UseUTF8, Encoding CustomEncoding, TPlConverter RemoteToLocal)
		{
			if (S == null)
				S = new byte[0];
			if (RemoteToLocal != null)
			{
				string result;
				RemoteToLocal.ConvertToUnicode(S, out result, 0);
				return result;
			}
			if (CustomEncoding != null)
				return CustomEncoding.GetString(S);
			if (UseUTF8)
				return Encoding.UTF8.GetString(S);
			return SBUtils.__Global.StringOfBytes(S);
		}
	}
}
