using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using SBSftp;
using SBSftpCommon;

namespace NSoftware.Tests
{
	public class SftpFtpsTests
	{
		// The client's receive path is protected: a subclass feeds it channel data without the
		// licence-gated Open.
		sealed class SftpPeer : TElSftpClient
		{
			public readonly List<string> Events = new List<string>();

			public SftpPeer()
			{
				OnError += (s, code, comment) => Events.Add("error " + code + " " + comment);
			}

			public void Feed(byte[] data) => HandleTunnelConnectionData(null, data);

			public void Pending(uint id, int type) =>
				FRequests.Add(new TSBSftpRequestInfo { Id = id, Request = (uint)type });
		}

		static byte[] Packet(byte type, params byte[][] fields)
		{
			var body = new List<byte> { type };
			foreach (var f in fields)
				body.AddRange(f);
			return U32((uint)body.Count).Concat(body).ToArray();
		}

		static byte[] U32(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

		static byte[] Str(string s) => U32((uint)Encoding.UTF8.GetByteCount(s)).Concat(Encoding.UTF8.GetBytes(s)).ToArray();

		[Fact]
		public void SftpClient_ReassemblesPacketsSplitAcrossChannelData()
		{
			var c = new SftpPeer();
			c.Pending(5, SBSftpCommon.__Global.SSH_FXP_REALPATH);
			byte[] status = Packet(101, U32(5), U32(2), Str("No such file"), Str(""));
			byte[] next = Packet(101, U32(6), U32(4), Str("Failure"), Str(""));
			c.Feed(status.Take(3).ToArray());
			c.Feed(status.Skip(3).Take(9).ToArray());
			Assert.Empty(c.Events);

			// the rest of the first STATUS and the head of the next in one piece
			c.Feed(status.Skip(12).Concat(next.Take(6)).ToArray());
			Assert.Equal(new[] { "error 2 No such file" }, c.Events);

			c.Pending(6, SBSftpCommon.__Global.SSH_FXP_REMOVE);
			c.Feed(next.Skip(6).ToArray());
			Assert.Equal("error 4 Failure", c.Events.Last());

			// a zero length is no packet
			c.Feed(U32(0));
			Assert.StartsWith("error 101", c.Events.Last());
		}

		[Fact]
		public void SftpClient_OpenIsLicenceGated()
		{
			var c = new TElSftpClient();
			Assert.Throws<SBBaseClasses.EElLicenseError>(() => c.Open());
		}
	}
}
