/*
 * Holds one server connection's id, type string and mode, plus an sbx200br record of its TLS
 * details, and exposes each value through a parameterless getter. c, e and f return the three
 * fields, and every other getter reads the sbx200br property of the same name. A connection is
 * built with its identity values, then a(...) fills the record from a
 * TElSimpleSSLServerConnectionInfo.
 */
using System;
using SBSSLServer;

namespace SBX200B
{
	public class sbx200bn : sbx200hl
	{
		protected internal string connectionType;
		protected internal int mode;
		protected internal long connectionId;
		protected internal sbx200br info;

		/// <summary>
		/// The type check comes before the casts. The record is copied through info.j into the
		/// object this instance already holds, so each instance keeps its own sbx200br.
		/// </summary>
		public override void j(sbx200hl source)
		{
			if (!(source is sbx200bn))
				sbx200jo.c();

			connectionId = (source as sbx200bn).connectionId;
			connectionType = (source as sbx200bn).connectionType;
			mode = (source as sbx200bn).mode;
			info.j((source as sbx200bn).info);
		}

		/// <summary>
		/// Returns a new blank instance from the parameterless constructor, with zero id, null type
		/// and zero mode, not a copy of this one.
		/// </summary>
		public override sbx200hl i()
		{
			sbx200hl result = new sbx200bn();
			return result;
		}

		/// <summary>
		/// Reads only the ConnectionInfo part of the server connection; the id, type and mode given
		/// to the constructor stay as they are.
		/// </summary>
		public void a(TElSimpleSSLServerConnectionInfo connection)
		{
			info.a(connection.ConnectionInfo);
		}

		public string c()
		{
			return connectionType;
		}

		public long e()
		{
			return connectionId;
		}

		public int f()
		{
			return mode;
		}

		public int g()
		{
			return info.ChainValidationResult;
		}

		public int h()
		{
			return info.ChainValidationDetails;
		}

		public string j()
		{
			return info.Ciphersuite;
		}

		public bool k()
		{
			return info.ClientAuthenticated;
		}

		public string m()
		{
			return info.DigestAlgorithm;
		}

		public string n()
		{
			return info.EncryptionAlgorithm;
		}

		public string o()
		{
			return info.KeyExchangeAlgorithm;
		}

		public int p()
		{
			return info.KeyExchangeKeyBits;
		}

		public string r()
		{
			return info.NamedECCurve;
		}

		public bool s()
		{
			return info.PFSCipher;
		}

		public int t()
		{
			return info.PublicKeyBits;
		}

		public bool u()
		{
			return info.ResumedSession;
		}

		public bool v()
		{
			return info.SecureConnection;
		}

		public string w()
		{
			return info.SignatureAlgorithm;
		}

		public int x()
		{
			return info.SymmetricKeyBits;
		}

		public int y()
		{
			return info.SymmetricBlockSize;
		}

		public long z()
		{
			return info.TotalBytesSent;
		}

		public long aa()
		{
			return info.TotalBytesReceived;
		}

		public string ab()
		{
			return info.ValidationLog;
		}

		public string ac()
		{
			return info.Version;
		}

		/// <summary>
		/// Both constructors create info, so the pass-through getters have a record to read right
		/// after construction.
		/// </summary>
		public sbx200bn() : base()
		{
			this.info = new sbx200br();
		}

		public sbx200bn(long connectionId, string connectionType, int mode) : base()
		{
			this.connectionId = connectionId;
			this.connectionType = connectionType;
			this.mode = mode;
			this.info = new sbx200br();
		}

		/// <summary>
		/// The record goes through sbx200jo.a by reference and the result is stored back before the
		/// base cleanup runs.
		/// </summary>
		public override void cj()
		{
			object tmpVar = info;
			sbx200jo.a(ref tmpVar);
			info = (sbx200br)tmpVar;
			base.cj();
		}
	}
}
