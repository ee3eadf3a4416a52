/*
 * Holds the TLS/SSL hello extension objects common to client and server sides, together with two
 * boolean flags and a resizable list of generic extensions. Each extension is a separately created
 * sub-object exposed through a property. The constructor creates them, Destroy frees them, and
 * Clear, DisableAll and Assign walk the same members; the subclasses override all four and call
 * the base version first. Assign relies on Clear to reset the target and then copies each
 * sub-extension through that sub-extension's own Assign. The generic list is sized through
 * OtherCount, which creates or frees entries, so every entry it holds is created and freed here.
 */
using System;
using System.Collections;
using SBUtils;
using SBStrUtils;



namespace SBSSLCommon
{
public class TElCustomSSLExtensions : SBBaseClasses.TSBDisposableBase
{
	private TElServerNameSSLExtension FServerName;
	private TElMaxFragmentLengthSSLExtension FMaxFragmentLength;
	private TElTrustedCAsSSLExtension FTrustedCAs;
	private TElTruncatedHMACSSLExtension FTruncatedHMAC;
	private TElClientCertURLsSSLExtension FClientCertURLs;
	private TElUserNameSSLExtension FUserName;
	private TElECCurvesSSLExtension FECCurves;
	private TElECPointsSSLExtension FECPoints;
	private TElCertificateStatusSSLExtension FCertificateStatus;
	/// <summary>
	/// Private list of generic extensions; entries are added and freed only by SetOtherCount and
	/// read through the OtherExtensions indexer.
	/// </summary>
	private SBLists.ArrayList FOtherExtensions;
	/// <summary>
	/// StatelessTLS and EarlyData are plain flags, not extension objects, so Clear and DisableAll
	/// set them to false directly.
	/// </summary>
	private bool FStatelessTLS;
	private TElCertHashTypesSSLExtension FCertHashTypes;
	private TElRenegotiationInfoSSLExtension FRenegotiationInfo;
	private TElHeartbeatHelloSSLExtension FHeartbeat;
	private TElSignatureAlgorithmsSSLExtension FSignatureAlgorithms;
	private TElSRPSSLExtension FSRP;
	private TElExtendedMasterSecretSSLExtension FExtendedMasterSecret;
	private TElAppLayerProtocolNegotiationSSLExtension FAppLayerProtocolNegotiation;
	private TElUseSRTPSSLExtension FUseSRTP;
	private TElSupportedVersionsSSLExtension FSupportedVersions;
	private TElCookieSSLExtension FCookie;
	private bool FEarlyData;
	private TElOIDFiltersSSLExtension FOIDFilters;
    
	private int GetOtherCount()
	{
		int result;
		result = FOtherExtensions.Count;
		return result;
	}

	/// <summary>
	/// Shrinking removes and frees entries from the end, and growing appends new entries. Going
	/// from 3 to 1 frees index 2 and then index 1. Going from 3 to 5 adds two new entries. An equal
	/// value changes nothing.
	/// </summary>
	private void SetOtherCount(int Value)
	{
		TElCustomSSLExtension Extension;
		if (Value < FOtherExtensions.Count)
		{
			while (FOtherExtensions.Count > Value)
			{
				// The entry is taken out of the list before it is freed, so the list is never left
				// holding a freed object.
				Extension = FOtherExtensions[FOtherExtensions.Count - 1] as TElCustomSSLExtension;
				FOtherExtensions.RemoveAt(FOtherExtensions.Count - 1);
				Extension.Free();
			}
		}
		else if (Value > FOtherExtensions.Count)
		{
			while (FOtherExtensions.Count < Value)
			{
				Extension = new TElCustomSSLExtension();
				// Entries added here are switched on explicitly before they are stored.
				Extension.Enabled = true;
				FOtherExtensions.Add(Extension);
			}
		}
	}

	public TElCustomSSLExtension GetOtherExtension(int Index)
	{
		TElCustomSSLExtension result;
		// No range check is made here; an out-of-range index gets whatever the list indexer does
		// with it.
		result = FOtherExtensions[Index] as TElCustomSSLExtension;
		return result;
	}

	public TElCustomSSLExtensions()
	{
		this.FServerName = new TElServerNameSSLExtension();
		this.FMaxFragmentLength = new TElMaxFragmentLengthSSLExtension();
		this.FTrustedCAs = new TElTrustedCAsSSLExtension();
		this.FTruncatedHMAC = new TElTruncatedHMACSSLExtension();
		this.FClientCertURLs = new TElClientCertURLsSSLExtension();
		this.FCertificateStatus = new TElCertificateStatusSSLExtension();
		this.FUserName = new TElUserNameSSLExtension();
		this.FECCurves = new TElECCurvesSSLExtension();
		this.FECPoints = new TElECPointsSSLExtension();
		this.FStatelessTLS = false;
		this.FOtherExtensions = new SBLists.ArrayList();
		this.FCertHashTypes = new TElCertHashTypesSSLExtension();
		this.FRenegotiationInfo = new TElRenegotiationInfoSSLExtension();
		this.FHeartbeat = new TElHeartbeatHelloSSLExtension();
		this.FSignatureAlgorithms = new TElSignatureAlgorithmsSSLExtension();
		this.FSRP = new TElSRPSSLExtension();
		this.FExtendedMasterSecret = new TElExtendedMasterSecretSSLExtension();
		this.FSupportedVersions = new TElSupportedVersionsSSLExtension();
		this.FCookie = new TElCookieSSLExtension();
		this.FEarlyData = false;
		this.FAppLayerProtocolNegotiation = new TElAppLayerProtocolNegotiationSSLExtension();
		this.FOIDFilters = new TElOIDFiltersSSLExtension();
		this.FUseSRTP = new TElUseSRTPSSLExtension();
	}

	public override void Destroy()
	{
		object obj;
		// Shrinking to zero frees every generic entry, so the list object is released only once it
		// is empty.
		SetOtherCount(0);
		obj = FOtherExtensions;
		SBUtils.__Global.FreeAndNil(ref obj);
		FOtherExtensions = null;
		obj = FServerName;
		SBUtils.__Global.FreeAndNil(ref obj);
		FServerName = null;
		obj = FMaxFragmentLength;
		SBUtils.__Global.FreeAndNil(ref obj);
		FMaxFragmentLength = null;
		obj = FTrustedCAs;
		SBUtils.__Global.FreeAndNil(ref obj);
		FTrustedCAs = null;
		obj = FTruncatedHMAC;
		SBUtils.__Global.FreeAndNil(ref obj);
		FTruncatedHMAC = null;
		obj = FClientCertURLs;
		SBUtils.__Global.FreeAndNil(ref obj);
		FClientCertURLs = null;
		obj = FCertificateStatus;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertificateStatus = null;
		obj = FUserName;
		SBUtils.__Global.FreeAndNil(ref obj);
		FUserName = null;
		obj = FECCurves;
		SBUtils.__Global.FreeAndNil(ref obj);
		FECCurves = null;
		obj = FECPoints;
		SBUtils.__Global.FreeAndNil(ref obj);
		FECPoints = null;
		obj = FCertHashTypes;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertHashTypes = null;
		obj = FRenegotiationInfo;
		SBUtils.__Global.FreeAndNil(ref obj);
		FRenegotiationInfo = null;
		obj = FHeartbeat;
		SBUtils.__Global.FreeAndNil(ref obj);
		FHeartbeat = null;
		obj = FSignatureAlgorithms;
		SBUtils.__Global.FreeAndNil(ref obj);
		FSignatureAlgorithms = null;
		obj = FSRP;
		SBUtils.__Global.FreeAndNil(ref obj);
		FSRP = null;
		obj = FExtendedMasterSecret;
		SBUtils.__Global.FreeAndNil(ref obj);
		FExtendedMasterSecret = null;
		obj = FSupportedVersions;
		SBUtils.__Global.FreeAndNil(ref obj);
		FSupportedVersions = null;
		obj = FCookie;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCookie = null;
		obj = FAppLayerProtocolNegotiation;
		SBUtils.__Global.FreeAndNil(ref obj);
		FAppLayerProtocolNegotiation = null;
		obj = FOIDFilters;
		SBUtils.__Global.FreeAndNil(ref obj);
		FOIDFilters = null;
		obj = FUseSRTP;
		SBUtils.__Global.FreeAndNil(ref obj);
		FUseSRTP = null;
		// base.Destroy runs only after all members here have been released and set to null.
		base.Destroy();
	}

	public virtual void Assign(TElCustomSSLExtensions Source)
	{
		int i;
		// Clear is virtual, so on a subclass this also resets the subclass's own members before
		// anything is copied.
		Clear();
		this.FServerName.Assign(Source.FServerName);
		this.FMaxFragmentLength.Assign(Source.FMaxFragmentLength);
		this.FTrustedCAs.Assign(Source.FTrustedCAs);
		this.FTruncatedHMAC.Assign(Source.FTruncatedHMAC);
		this.FClientCertURLs.Assign(Source.FClientCertURLs);
		this.FCertificateStatus.Assign(Source.FCertificateStatus);
		this.FUserName.Assign(Source.FUserName);
		this.FECCurves.Assign(Source.FECCurves);
		this.FECPoints.Assign(Source.FECPoints);
		this.FCertHashTypes.Assign(Source.FCertHashTypes);
		this.FRenegotiationInfo.Assign(Source.FRenegotiationInfo);
		this.FHeartbeat.Assign(Source.FHeartbeat);
		this.FSignatureAlgorithms.Assign(Source.FSignatureAlgorithms);
		this.FSRP.Assign(Source.FSRP);
		this.FExtendedMasterSecret.Assign(Source.FExtendedMasterSecret);
		this.FSupportedVersions.Assign(Source.FSupportedVersions);
		this.FCookie.Assign(Source.FCookie);
		this.FAppLayerProtocolNegotiation.Assign(Source.FAppLayerProtocolNegotiation);
		this.FOIDFilters.Assign(Source.FOIDFilters);
		this.FUseSRTP.Assign(Source.FUseSRTP);
		// Clear has just set the count to 0, so this creates Source.OtherCount fresh entries for
		// the loop below to fill; when Source holds none, the loop is skipped.
		this.OtherCount = Source.OtherCount;
		{
			var stop = this.OtherCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					// Both sides use the OtherExtensions indexer, so the i-th entry of Source is
					// copied into the matching new entry here.
					this[i].Assign(Source[i]);
					i++;
				} while (!(i == stop + 1));
			}
		}
	}

	/// <summary>
	/// Resets the listed sub-extensions in place without replacing the objects, sets both flags to
	/// false, and frees all generic entries through SetOtherCount(0).
	/// </summary>
	public virtual void Clear()
	{
		FServerName.Clear();
		FMaxFragmentLength.Clear();
		FTrustedCAs.Clear();
		FTruncatedHMAC.Clear();
		FClientCertURLs.Clear();
		FCertificateStatus.Clear();
		FUserName.Clear();
		FCertHashTypes.Clear();
		FStatelessTLS = false;
		FRenegotiationInfo.Clear();
		FHeartbeat.Clear();
		FSignatureAlgorithms.Clear();
		FSRP.Clear();
		FExtendedMasterSecret.Clear();
		FEarlyData = false;
		FSupportedVersions.Clear();
		FCookie.Clear();
		FAppLayerProtocolNegotiation.Clear();
		FOIDFilters.Clear();
		FUseSRTP.Clear();
		SetOtherCount(0);
	}

	/// <summary>
	/// Sets Enabled to false on the listed extensions and sets both flags to false, without
	/// clearing the extensions' data; generic entries stay in the list, only switched off.
	/// </summary>
	public virtual void DisableAll()
	{
		int i;
		FServerName.Enabled = false;
		FMaxFragmentLength.Enabled = false;
		FTrustedCAs.Enabled = false;
		FTruncatedHMAC.Enabled = false;
		FClientCertURLs.Enabled = false;
		FCertificateStatus.Enabled = false;
		FUserName.Enabled = false;
		FCertHashTypes.Enabled = false;
		FStatelessTLS = false;
		FRenegotiationInfo.Enabled = false;
		FHeartbeat.Enabled = false;
		FSignatureAlgorithms.Enabled = false;
		FSRP.Enabled = false;
		FExtendedMasterSecret.Enabled = false;
		FSupportedVersions.Enabled = false;
		FCookie.Enabled = false;
		FEarlyData = false;
		FAppLayerProtocolNegotiation.Enabled = false;
		FOIDFilters.Enabled = false;
		FUseSRTP.Enabled = false;
		{
			// With no generic entries stop is -1 and the loop is skipped.
			var stop = this.OtherCount - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					this[i].Enabled = false;
					i++;
				} while (!(i == stop + 1));
			}
		}
	}

	public TElCertificateStatusSSLExtension CertificateStatus
	{
		get
		{
			return FCertificateStatus;
		}
	}

	public TElClientCertURLsSSLExtension ClientCertURLs
	{
		get
		{
			return this.FClientCertURLs;
		}
	}

	public TElMaxFragmentLengthSSLExtension MaxFragmentLength
	{
		get
		{
			return this.FMaxFragmentLength;
		}
	}

	/// <summary>
	/// Setting this resizes the generic list through SetOtherCount, freeing or creating entries as
	/// needed.
	/// </summary>
	public int OtherCount
	{
		get
		{
			return this.GetOtherCount();
		}
		set
		{
			this.SetOtherCount(value);
		}
	}

	/// <summary>
	/// IndexerName gives this indexer the name OtherExtensions for other .NET languages. The
	/// subclasses declare their own int indexer for acceptable CAs, which hides this one on those
	/// types. Calls inside this class still bind to this indexer.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
	public TElCustomSSLExtension this[int Index]
	{
		get
		{
			return this.GetOtherExtension(Index);
		}
	}

	public TElServerNameSSLExtension ServerName
	{
		get
		{
			return this.FServerName;
		}
	}

	public TElTruncatedHMACSSLExtension TruncatedHMAC
	{
		get
		{
			return this.FTruncatedHMAC;
		}
	}

	public TElTrustedCAsSSLExtension TrustedCAs
	{
		get
		{
			return this.FTrustedCAs;
		}
	}

	public TElUserNameSSLExtension UserName
	{
		get
		{
			return this.FUserName;
		}
	}

	public TElECCurvesSSLExtension ECCurves
	{
		get
		{
			return this.FECCurves;
		}
	}

	public TElECPointsSSLExtension ECPoints
	{
		get
		{
			return this.FECPoints;
		}
	}

	public bool StatelessTLS
	{
		get
		{
			return this.FStatelessTLS;
		}
		set
		{
			this.FStatelessTLS = value;
		}
	}

	public TElCertHashTypesSSLExtension CertHashTypes
	{
		get
		{
			return this.FCertHashTypes;
		}
	}

	public TElRenegotiationInfoSSLExtension RenegotiationInfo
	{
		get
		{
			return this.FRenegotiationInfo;
		}
		// The setter replaces the stored reference; Destroy later frees whichever object is held
		// at that moment.
		set
		{
			this.FRenegotiationInfo = value;
		}
	}

	public TElHeartbeatHelloSSLExtension Heartbeat
	{
		get
		{
			return this.FHeartbeat;
		}
	}

	public TElSignatureAlgorithmsSSLExtension SignatureAlgorithms
	{
		get
		{
			return this.FSignatureAlgorithms;
		}
	}

	public TElSRPSSLExtension SRP
	{
		get
		{
			return this.FSRP;
		}
	}

	public TElExtendedMasterSecretSSLExtension ExtendedMasterSecret
	{
		get
		{
			return this.FExtendedMasterSecret;
		}
	}

	public TElSupportedVersionsSSLExtension SupportedVersions
	{
		get
		{
			return this.FSupportedVersions;
		}
	}

	public TElCookieSSLExtension Cookie
	{
		get
		{
			return this.FCookie;
		}
	}

	public bool EarlyData
	{
		get
		{
			return this.FEarlyData;
		}
		set
		{
			this.FEarlyData = value;
		}
	}

	public TElAppLayerProtocolNegotiationSSLExtension AppLayerProtocolNegotiation
	{
		get
		{
			return this.FAppLayerProtocolNegotiation;
		}
	}

	public TElUseSRTPSSLExtension UseSRTP
	{
		get
		{
			return this.FUseSRTP;
		}
	}

	public TElOIDFiltersSSLExtension OIDFilters
	{
		get
		{
			return this.FOIDFilters;
		}
	}
}
}
