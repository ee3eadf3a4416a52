/*
 * Holds the client-side set of hello extension objects. The base class supplies everything shared
 * with the server side. This class adds certificate-type requests, a client key share, pre-shared
 * key, PSK exchange modes, certificate authorities, a fallback flag and an owned list of
 * acceptable CA names. The constructor creates every added sub-object. Destroy, Clear, DisableAll
 * and Assign each run the base step and then repeat it for these added members.
 */
using System;
using System.Collections;
using SBUtils;
using SBRDN;
using SBStrUtils;




namespace SBSSLCommon
{
public class TElClientSSLExtensions : TElCustomSSLExtensions
{

	/// <summary>
	/// Owned list of RDN entries: ClearAcceptableCAs frees each element, so an object handed to
	/// AddAcceptableCAs belongs to this instance from then on.
	/// </summary>
	internal SBLists.ArrayList FAcceptableCAs;
	internal bool FFallbackConnection;
	internal TElCertificateTypeRequest FCertTypeServer;
	internal TElCertificateTypeRequest FCertTypeClient;
	internal TElClientKeyShareSSLExtension FKeyShare;
	internal TElPreSharedKeySSLExtension FPreSharedKey;
	internal TElPSKExchangeModesSSLExtension FPSKExchangeModes;
	internal TElCertificateAuthoritiesSSLExtension FCertificateAuthorities;

	internal int GetAcceptableCACount()
	{
		int result;
		result = FAcceptableCAs.Count;
		return result;
	}

	public TElRelativeDistinguishedName GetAcceptableCA(int Index)
	{
		TElRelativeDistinguishedName result;
		// Valid indexes are 0 to Count-1; with two entries, index 2 or -1 raises the error instead
		// of returning null.
		if (Index >= 0 && Index < this.FAcceptableCAs.Count)
		{
			result = this.FAcceptableCAs[Index] as TElRelativeDistinguishedName;
		}
		else
		{
			throw new SBBaseClasses.ESecureBlackboxError("Index out of bounds");
		}
		return result;
	}

	public TElClientSSLExtensions()
	{
		FCertTypeServer = new TElCertificateTypeRequest();
		FCertTypeClient = new TElCertificateTypeRequest();
		FAcceptableCAs = new SBLists.ArrayList();
		FKeyShare = new TElClientKeyShareSSLExtension();
		FPreSharedKey = new TElPreSharedKeySSLExtension();
		FPSKExchangeModes = new TElPSKExchangeModesSSLExtension();
		FCertificateAuthorities = new TElCertificateAuthoritiesSSLExtension();
		FFallbackConnection = false;
	}

	public override void Destroy()
	{
		object obj;
		// The entries are freed one by one first, so the list object is released only once it is
		// empty.
		ClearAcceptableCAs();
		obj = FAcceptableCAs;
		SBUtils.__Global.FreeAndNil(ref obj);
		FAcceptableCAs = null;
		obj = FCertTypeServer;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertTypeServer = null;
		obj = FCertTypeClient;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertTypeClient = null;
		obj = FKeyShare;
		SBUtils.__Global.FreeAndNil(ref obj);
		FKeyShare = null;
		obj = FPreSharedKey;
		SBUtils.__Global.FreeAndNil(ref obj);
		FPreSharedKey = null;
		obj = FPSKExchangeModes;
		SBUtils.__Global.FreeAndNil(ref obj);
		FPSKExchangeModes = null;
		obj = FCertificateAuthorities;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertificateAuthorities = null;
		// The base class releases its own sub-extensions only after this class has released its
		// members.
		base.Destroy();
	}

	public override void Assign(TElCustomSSLExtensions Source)
	{
		// Only another client set is accepted; a server set or the base type raises EConvertError
		// before anything in the target changes.
		if (!(Source is TElClientSSLExtensions))
		{
			throw new SBBaseClasses.EConvertError("Invalid object type");
		}
		// base.Assign calls the virtual Clear, so this class's Clear runs too and the
		// acceptable-CA list ends up empty; that list is not copied from Source.
		base.Assign(Source);
		this.FCertTypeClient.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FCertTypeClient);
		this.FCertTypeServer.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FCertTypeServer);
		this.FKeyShare.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FKeyShare);
		this.FPreSharedKey.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FPreSharedKey);
		this.FPSKExchangeModes.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FPSKExchangeModes);
		this.FCertificateAuthorities.Assign((TElCustomSSLExtension)((TElClientSSLExtensions)(Source)).FCertificateAuthorities);
	}

	public override void Clear()
	{
		base.Clear();
		this.FCertTypeClient.Clear();
		this.FCertTypeServer.Clear();
		this.FKeyShare.Clear();
		this.FPreSharedKey.Clear();
		this.FPSKExchangeModes.Clear();
		this.FCertificateAuthorities.Clear();
		ClearAcceptableCAs();
	}

	public override void DisableAll()
	{
		base.DisableAll();
		this.FCertTypeClient.Enabled = false;
		this.FCertTypeServer.Enabled = false;
		this.FKeyShare.Enabled = false;
		this.FPreSharedKey.Enabled = false;
		this.FPSKExchangeModes.Enabled = false;
		this.FCertificateAuthorities.Enabled = false;
	}

	public void ClearAcceptableCAs()
	{
		int i;
		{
			// With an empty list stop is -1 and the loop body is skipped; otherwise each entry
			// from 0 to stop is freed before the list itself is emptied.
			var stop = FAcceptableCAs.Count - 1;
			i = 0;
			if (i <= stop)
			{
				do
				{
					(FAcceptableCAs[i] as TElRelativeDistinguishedName).Free();
					i++;
				} while (!(i == stop + 1));
			}
		}
		FAcceptableCAs.Clear();
	}

	public void AddAcceptableCAs(TElRelativeDistinguishedName Value)
	{
		// The reference is stored as is, without a copy, and ClearAcceptableCAs or Destroy will
		// free it later.
		FAcceptableCAs.Add(Value);
	}

	[System.Runtime.CompilerServices.IndexerName("AcceptableCAs")]
	public TElRelativeDistinguishedName this[int Index]
	{
		get
		{
			return GetAcceptableCA(Index);
		}
	}

	public int AcceptableCACount
	{
		get
		{
			return this.GetAcceptableCACount();
		}
	}

	public bool FallbackConnection
	{
		get
		{
			return this.FFallbackConnection;
		}
		set
		{
			this.FFallbackConnection = value;
		}
	}

	public TElCertificateTypeRequest ServerCertificateType
	{
		get
		{
			return this.FCertTypeServer;
		}
	}

	public TElCertificateTypeRequest ClientCertificateType
	{
		get
		{
			return this.FCertTypeClient;
		}
	}

	public TElClientKeyShareSSLExtension KeyShare
	{
		get
		{
			return this.FKeyShare;
		}
	}

	public TElPreSharedKeySSLExtension PreSharedKey
	{
		get
		{
			return this.FPreSharedKey;
		}
	}
	public TElPSKExchangeModesSSLExtension PSKExchangeModes
	{
		get
		{
			return this.FPSKExchangeModes;
		}
	}
	public TElCertificateAuthoritiesSSLExtension CertificateAuthorities
	{
		get
		{
			return this.FCertificateAuthorities;
		}
	}
}
}
