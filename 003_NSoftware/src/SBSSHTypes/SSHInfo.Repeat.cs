using System;
using System.Collections.Generic;
using System.IO;
using SBSecureBlackboxTypes;
using SBCustomCertStorage;


namespace SBSSHTypes
{
	[sbx200jd("SSHInfo", 2352, "")]
	public class SSHInfo : sbx200hl
	{
		public sbx200tn changeHandler;

		public string encryptionAlgorithmOutbound;

		public string encryptionAlgorithmInbound;

		public int outboundEncryptionKeyBits;

		public int inboundEncryptionKeyBits;

		public string macAlgorithmOutbound;

		public string macAlgorithmInbound;

		public string serverKeyFingerprint;

		public int serverKeyBits;

		public string clientKeyFingerprint;

		public string clientKeyAlgorithm;

		public int clientKeyBits;

		public string kexAlgorithm;

		public int kexBits;

		public string publicKeyAlgorithm;

		public string compressionAlgorithmOutbound;

		public string compressionAlgorithmInbound;

		public short version;

		public string serverSoftwareName;

		public long totalBytesSent;

		public long totalBytesReceived;

		public string kexLines;

		public string closeReason;

		public string GetEncryptionAlgorithmOutbound()
		{
			string result = encryptionAlgorithmOutbound;
			return result;
		}

		public void SetEncryptionAlgorithmOutbound(string value)
		{
			encryptionAlgorithmOutbound = value;
		}

		public string GetEncryptionAlgorithmInbound()
		{
			string result = encryptionAlgorithmInbound;
			return result;
		}

		public void SetEncryptionAlgorithmInbound(string value)
		{
			encryptionAlgorithmInbound = value;
		}

		public int GetOutboundEncryptionKeyBits()
		{
			int result = outboundEncryptionKeyBits;
			return result;
		}

		public void SetOutboundEncryptionKeyBits(int value)
		{
			outboundEncryptionKeyBits = value;
		}

		public int GetInboundEncryptionKeyBits()
		{
			int result = inboundEncryptionKeyBits;
			return result;
		}

		public void SetInboundEncryptionKeyBits(int value)
		{
			inboundEncryptionKeyBits = value;
		}

		public string GetMacAlgorithmOutbound()
		{
			string result = macAlgorithmOutbound;
			return result;
		}

		public void SetMacAlgorithmOutbound(string value)
		{
			macAlgorithmOutbound = value;
		}

		public string GetMacAlgorithmInbound()
		{
			string result = macAlgorithmInbound;
			return result;
		}

		public void SetMacAlgorithmInbound(string value)
		{
			macAlgorithmInbound = value;
		}

		public string GetServerKeyFingerprint()
		{
			string result = serverKeyFingerprint;
			return result;
		}

		public void SetServerKeyFingerprint(string value)
		{
			serverKeyFingerprint = value;
		}

		public string GetClientKeyFingerprint()
		{
			string result = clientKeyFingerprint;
			return result;
		}

		public void SetClientKeyFingerprint(string value)
		{
			clientKeyFingerprint = value;
		}

		public string GetClientKeyAlgorithm()
		{
			string result = clientKeyAlgorithm;
			return result;
		}
		public void SetClientKeyAlgorithm(string value)
		{
			clientKeyAlgorithm = value;
		}

		public int GetClientKeyBits()
		{
			int result = clientKeyBits;
			return result;
		}

		public void SetClientKeyBits(int value)
		{
			clientKeyBits = value;
		}

		public string GetKexAlgorithm()
		{
			string result = kexAlgorithm;
			return result;
		}

		public void SetKexAlgorithm(string value)
		{
			kexAlgorithm = value;
		}

		public int GetKexBits()
		{
			int result = kexBits;
			return result;
		}

		public void SetKexBits(int value)
		{
			kexBits = value;
		}

		public string GetPublicKeyAlgorithm()
		{
			string result = publicKeyAlgorithm;
			return result;
		}

		public void SetPublicKeyAlgorithm(string value)
		{
			publicKeyAlgorithm = value;
		}

		public int GetServerKeyBits()
		{
			int result = serverKeyBits;
			return result;
		}

		public void SetServerKeyBits(int value)
		{
			serverKeyBits = value;
		}

		public string GetCompressionAlgorithmOutbound()
		{
			string result = compressionAlgorithmOutbound;
			return result;
		}

		public void SetCompressionAlgorithmOutbound(string value)
		{
			compressionAlgorithmOutbound = value;
		}

		public string GetCompressionAlgorithmInbound()
		{
			string result = compressionAlgorithmInbound;
			return result;
		}

		public void SetCompressionAlgorithmInbound(string value)
		{
			compressionAlgorithmInbound = value;
		}

	    /// <summary>
		/// Returns the version of the SSH protocol.
		/// </summary>
		public int GetVersion()
		{
			int result;
			if (version == 1)
			{
				result = 1;
			}
			else
			{
				result = 2;
			}
			return result;
		}

		public void SetVersion(int value)
		{
			int requested = value;
			switch (requested)
			{
				case 1:
					version = 1;
					break;
				case 2:
					version = 2;
					break;
				default:
					sbx200jo.b(1048580, "Unsupported SSH version");
					break;
			}
		}

		public string GetServerSoftwareName()
		{
			string result = serverSoftwareName;
			return result;
		}

		public void SetServerSoftwareName(string value)
		{
			serverSoftwareName = value;
		}

		public long GetTotalBytesSent()
		{
			if (changeHandler != null)
			{
				changeHandler(this, ref totalBytesSent, ref totalBytesReceived, ref closeReason);
			}
			long result = totalBytesSent;
			return result;
		}

		public void SetTotalBytesSent(long value)
		{
			totalBytesSent = value;
		}

		public long GetTotalBytesReceived()
		{
			if (changeHandler != null)
			{
				changeHandler(this, ref totalBytesSent, ref totalBytesReceived, ref closeReason);
			}
			long result = totalBytesReceived;
			return result;
		}

		public void SetTotalBytesReceived(long value)
		{
			totalBytesReceived = value;
		}

		public string GetKexLines()
		{
			string result = kexLines;
			return result;
		}

		public void SetKexLines(string value)
		{
			kexLines = value;
		}

		public string GetCloseReason()
		{
			if (changeHandler != null)
			{
				changeHandler(this, ref totalBytesSent, ref totalBytesReceived, ref closeReason);
			}
			string result = closeReason;
			return result;
		}

		public void SetCloseReason(string value)
		{
			closeReason = value;
		}

		public override void j(sbx200hl source)
		{
			if (!(source is SSHInfo))
			{
				sbx200jo.c();
			}
			encryptionAlgorithmOutbound = ((SSHInfo) source).encryptionAlgorithmOutbound;
			encryptionAlgorithmInbound = ((SSHInfo) source).encryptionAlgorithmInbound;
			outboundEncryptionKeyBits = ((SSHInfo) source).outboundEncryptionKeyBits;
			inboundEncryptionKeyBits = ((SSHInfo) source).inboundEncryptionKeyBits;
			macAlgorithmOutbound = ((SSHInfo) source).macAlgorithmOutbound;
			macAlgorithmInbound = ((SSHInfo) source).macAlgorithmInbound;
			serverKeyFingerprint = ((SSHInfo) source).serverKeyFingerprint;
			serverKeyBits = ((SSHInfo) source).serverKeyBits;
			clientKeyFingerprint = ((SSHInfo) source).clientKeyFingerprint;
			clientKeyAlgorithm = ((SSHInfo) source).clientKeyAlgorithm;
			clientKeyBits = ((SSHInfo) source).clientKeyBits;
			kexAlgorithm = ((SSHInfo) source).kexAlgorithm;
			kexBits = ((SSHInfo) source).kexBits;
			publicKeyAlgorithm = ((SSHInfo) source).publicKeyAlgorithm;
			compressionAlgorithmOutbound = ((SSHInfo) source).compressionAlgorithmOutbound;
			compressionAlgorithmInbound = ((SSHInfo) source).compressionAlgorithmInbound;
			version = ((SSHInfo) source).version;
			serverSoftwareName = ((SSHInfo) source).serverSoftwareName;
			totalBytesSent = ((SSHInfo) source).totalBytesSent;
			totalBytesReceived = ((SSHInfo) source).totalBytesReceived;
			kexLines = ((SSHInfo) source).kexLines;
			closeReason = ((SSHInfo) source).closeReason;
		}

		public override sbx200hl i()
		{
			sbx200hl result = new SSHInfo();
			return result;
		}

		public SSHInfo()
		{
			encryptionAlgorithmOutbound = "";
			encryptionAlgorithmInbound = "";
			outboundEncryptionKeyBits = 0;
			inboundEncryptionKeyBits = 0;
			macAlgorithmOutbound = "";
			macAlgorithmInbound = "";
			serverKeyFingerprint = "";
			serverKeyBits = 0;
			clientKeyFingerprint = "";
			clientKeyAlgorithm = "";
			clientKeyBits = 0;
			kexAlgorithm = "";
			kexBits = 0;
			publicKeyAlgorithm = "";
			compressionAlgorithmOutbound = "";
			compressionAlgorithmInbound = "";
			version = 2;
			serverSoftwareName = "";
			totalBytesSent = 0;
			totalBytesReceived = 0;
			kexLines = "";
			closeReason = "";
		}

		public override void cj()
		{
			base.cj();
		}

		public void SetEncryptionAlgorithmOutboundByIndex(short index)
		{
			encryptionAlgorithmOutbound = SBSSHConstants.__Global.SSH2CipherStrings[index];
		}

		public void SetEncryptionAlgorithmInboundByIndex(short index)
		{
			encryptionAlgorithmInbound = SBSSHConstants.__Global.SSH2CipherStrings[index];
		}

		public void SetMacAlgorithmOutboundByIndex(short index)
		{
			macAlgorithmOutbound = SBSSHConstants.__Global.SSH2MacStrings[index];
		}

		public void SetMacAlgorithmInboundByIndex(short index)
		{
			macAlgorithmInbound = SBSSHConstants.__Global.SSH2MacStrings[index];
		}

		public void SetCompressionAlgorithmOutboundByIndex(short index)
		{
			compressionAlgorithmOutbound = SBSSHConstants.__Global.SSH2CompStrings[index];
		}

		public void SetCompressionAlgorithmInboundByIndex(short index)
		{
			compressionAlgorithmInbound = SBSSHConstants.__Global.SSH2CompStrings[index];
		}

		public void SetKexAlgorithmByIndex(short index)
		{
			kexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[index];
		}

		public void SetPublicKeyAlgorithmByIndex(short index)
		{
			publicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[index];
		}

		public void SetVersionCode(short value)
		{
			version = value;
		}

		public string EncryptionAlgorithmOutbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetEncryptionAlgorithmOutbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetEncryptionAlgorithmOutbound(value);
			}
		}

		public string EncryptionAlgorithmInbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetEncryptionAlgorithmInbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetEncryptionAlgorithmInbound(value);
			}
		}

		public int OutboundEncryptionKeyBits
		{
			get
			{
				SSHInfo info = this;
				return info.GetOutboundEncryptionKeyBits();
			}
			set
			{
				SSHInfo info = this;
				info.SetOutboundEncryptionKeyBits(value);
			}
		}

		public int InboundEncryptionKeyBits
		{
			get
			{
				SSHInfo info = this;
				return info.GetInboundEncryptionKeyBits();
			}
			set
			{
				SSHInfo info = this;
				info.SetInboundEncryptionKeyBits(value);
			}
		}

		public string MacAlgorithmOutbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetMacAlgorithmOutbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetMacAlgorithmOutbound(value);
			}
		}

		public string MacAlgorithmInbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetMacAlgorithmInbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetMacAlgorithmInbound(value);
			}
		}

		public string ServerKeyFingerprint
		{
			get
			{
				SSHInfo info = this;
				return info.GetServerKeyFingerprint();
			}
			set
			{
				SSHInfo info = this;
				info.SetServerKeyFingerprint(value);
			}
		}

		public int ServerKeyBits
		{
			get
			{
				SSHInfo info = this;
				return info.GetServerKeyBits();
			}
			set
			{
				SSHInfo info = this;
				info.SetServerKeyBits(value);
			}
		}

		public string ClientKeyFingerprint
		{
			get
			{
				SSHInfo info = this;
				return info.GetClientKeyFingerprint();
			}
			set
			{
				SSHInfo info = this;
				info.SetClientKeyFingerprint(value);
			}
		}

		public string ClientKeyAlgorithm
		{
			get
			{
				SSHInfo info = this;
				return info.GetClientKeyAlgorithm();
			}
			set
			{
				SSHInfo info = this;
				info.SetClientKeyAlgorithm(value);
			}
		}

		public int ClientKeyBits
		{
			get
			{
				SSHInfo info = this;
				return info.GetClientKeyBits();
			}
			set
			{
				SSHInfo info = this;
				info.SetClientKeyBits(value);
			}
		}

		public string KexAlgorithm
		{
			get
			{
				SSHInfo info = this;
				return info.GetKexAlgorithm();
			}
			set
			{
				SSHInfo info = this;
				info.SetKexAlgorithm(value);
			}
		}

		public int KexBits
		{
			get
			{
				SSHInfo info = this;
				return info.GetKexBits();
			}
			set
			{
				SSHInfo info = this;
				info.SetKexBits(value);
			}
		}

		public string PublicKeyAlgorithm
		{
			get
			{
				SSHInfo info = this;
				return info.GetPublicKeyAlgorithm();
			}
			set
			{
				SSHInfo info = this;
				info.SetPublicKeyAlgorithm(value);
			}
		}

		public string CompressionAlgorithmOutbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetCompressionAlgorithmOutbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetCompressionAlgorithmOutbound(value);
			}
		}

		public string CompressionAlgorithmInbound
		{
			get
			{
				SSHInfo info = this;
				return info.GetCompressionAlgorithmInbound();
			}
			set
			{
				SSHInfo info = this;
				info.SetCompressionAlgorithmInbound(value);
			}
		}

		public int Version
		{
			get
			{
				SSHInfo info = this;
				return info.GetVersion();
			}
			set
			{
				SSHInfo info = this;
				info.SetVersion(value);
			}
		}

		public string ServerSoftwareName
		{
			get
			{
				SSHInfo info = this;
				return info.GetServerSoftwareName();
			}
			set
			{
				SSHInfo info = this;
				info.SetServerSoftwareName(value);
			}
		}

		public long TotalBytesSent
		{
			get
			{
				SSHInfo info = this;
				return info.GetTotalBytesSent();
			}
			set
			{
				SSHInfo info = this;
				info.SetTotalBytesSent(value);
			}
		}

		public long TotalBytesReceived
		{
			get
			{
				SSHInfo info = this;
				return info.GetTotalBytesReceived();
			}
			set
			{
				SSHInfo info = this;
				info.SetTotalBytesReceived(value);
			}
		}

		public string KexLines
		{
			get
			{
				SSHInfo info = this;
				return info.GetKexLines();
			}
			set
			{
				SSHInfo info = this;
				info.SetKexLines(value);
			}
		}

		public string CloseReason
		{
			get
			{
				SSHInfo info = this;
				return info.GetCloseReason();
			}
			set
			{
				SSHInfo info = this;
				info.SetCloseReason(value);
			}
		}

		public event sbx200tn OnChanged
		{
			add
			{
				changeHandler = Delegate.Combine(changeHandler, value) as sbx200tn;
			}
			remove
			{
				 changeHandler = Delegate.Remove(changeHandler, value) as sbx200tn;
			}
		}
	}
}
