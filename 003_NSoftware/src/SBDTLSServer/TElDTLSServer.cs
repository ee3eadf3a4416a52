/*
 * Adapts the SSL server to DTLS. Both constructors switch the base into DTLS mode, set the version
 * mask to 12 and disable cipher suites that are not allowed over DTLS. The properties give direct
 * access to base fields for datagram size, data splitting and the retransmission timer.
 * GenerateCookie supplies the cookie bytes, and MetaClass lets callers create instances from the
 * type.
 */
using System;
using SBConstants;
using SBUtils;
using SBRandom;
namespace SBDTLSServer
{
	public class TElDTLSServer : SBSSLServer.TElSSLServer
	{
		
		protected internal override byte[] GenerateCookie()
		{
			byte[] result;
			
			result = null;
			
			// If bit value 2 of Options is clear, a new 32-byte random cookie is made; if it is
			// set, an empty array is returned instead.
			if ((2 & Options) == 0)
			{
				SBUtils.__Global.SetLength(ref result, 32);
				// The length is read from result after SetLength, so the random fill covers all 32
				// bytes.
				SBRandom.__Global.SBRndGenerate(result, 0, (result == null) ? 0 : result.Length);
			}
			else
			{
				result = SBUtils.__Global.EmptyArray();
			}
			
			return result;
		}
		
		public TElDTLSServer(SBBaseClasses.Component Owner) : base(Owner)
		{
			// Both constructors apply the same three setup steps, so a change to one must be
			// repeated in the other.
			FUseDTLS = true;
			FVersions = 12;
			DisableNonDTLSCipherSuites();
		}
		
		public TElDTLSServer() : base()
		{
			FUseDTLS = true;
			FVersions = 12;
			DisableNonDTLSCipherSuites();
		}
		
		protected internal override void  DTLSIncHandshakeMessageSeq()
		{
			base.DTLSIncHandshakeMessageSeq();
		}
		
		/// <summary>
		/// Client verification is stored in the DTLS verification-requests flag, not in a separate
		/// field.
		/// </summary>
		public override bool UseClientVerification
		{
			get
			{
				return FDTLSUseVerificationRequests;
			}
			
			set
			{
				FDTLSUseVerificationRequests = value;
			}
			
		}
		/// <summary>
		/// The getter reads the field directly, but the setter goes through SetDatagramSize.
		/// </summary>
		public override int DatagramSize
		{
			get
			{
				return FDatagramSize;
			}
			set
			{
				SetDatagramSize(value);
			}
		}
		/// <summary>
		/// Read-only, and GetMaxDataSize recomputes it on every read.
		/// </summary>
		public override int MaxDataSize
		{
			get
			{
				return GetMaxDataSize();
			}
			
		}
		public override bool SplitLongData
		{
			get
			{
				return FSplitLongData;
			}
			
			set
			{
				FSplitLongData = value;
			}
		}
		public override bool UseRetransmissionTimer
		{
			get
			{
				return FUseRetransmissionTimer;
			}
			
			set
			{
				FUseRetransmissionTimer = value;
			}
		}
		public override int TimerValue
		{
			get
			{
				return FTimerValue;
			}
			
			set
			{
				SetTimerValue(value);
			}
		}
		public override bool AutoAdjustTimerValue
		{
			get
			{
				return FAutoAdjustTimerValue;
			}
			
			set
			{
				FAutoAdjustTimerValue = value;
			}
		}
		protected internal override void  SetOnReceive(SBUtils.TSBReceiveEvent Handler)
		{
			base.SetOnReceive(Handler);
		}
		
		protected internal override SBUtils.TSBReceiveEvent GetOnReceive()
		{
			SBUtils.TSBReceiveEvent result = base.GetOnReceive();
			return result;
		}
		/// <summary>
		/// Always true, so this server always asks for the retransmission timer.
		/// </summary>
		protected internal override bool RetransmissionTimerNeeded()
		{
			bool result = true;
			return result;
		}
		public override SBSSLCommon.TElSSLClass.MetaClass GetMetaClass()
		{
			return TElDTLSServer.MetaClass.Instance;
		}
		public new class MetaClass : SBSSLServer.TElSSLServer.MetaClass
		{
			static MetaClass()
			{
				Instance = new TElDTLSServer.MetaClass();
			}
			protected MetaClass() : base()
			{
			}
			public override System.Type ActualType()
			{
				return typeof(TElDTLSServer);
			}
			public   object @new(SBBaseClasses.Component Owner)
			{
				return new TElDTLSServer(Owner);
			}
			public override   object @new()
			{
				return new TElDTLSServer();
			}
			
			public new static readonly TElDTLSServer.MetaClass Instance;
		}
	}
}
