/*
 * Holds the server-side set of hello extension objects. The base class supplies everything shared
 * with the client side. This class adds certificate-type responses, a server key share, pre-shared
 * key, a client-auth status request and certificate authorities. It also keeps an owned list of
 * acceptable CA names, a strict-certificate-request flag, a PSK identity hint and a PSK identity
 * index. Destroy, Clear, DisableAll and Assign each call the base version and then handle the
 * added members.
 */
using System;
using System.Collections;
using SBUtils;
using SBRDN;
using SBStrUtils;




namespace SBSSLCommon
{
public class TElServerSSLExtensions : TElCustomSSLExtensions
{
	/// <summary>
	/// Owned list of RDN entries: ClearAcceptableCAs frees each element, so objects added through
	/// AddAcceptableCAs belong to this instance.
	/// </summary>
	internal SBLists.ArrayList FAcceptableCAs;
	internal bool FStrictCertRequest;
	internal string FPSKIdentityHint;
	internal TElCertificateTypeResponse FCertTypeServer;
	internal TElCertificateTypeResponse FCertTypeClient;
	internal TElServerKeyShareSSLExtension FKeyShare;
	internal TElPreSharedKeySSLExtension FPreSharedKey;
	/// <summary>
	/// -1 is the reset value set by the constructor, Clear and DisableAll; the public property is
	/// read-only, so only code in the same assembly changes it through this internal field.
	/// </summary>
	internal int FPSKIdentityIndex;
	internal TElCertificateStatusSSLExtension FClientAuthStatusRequest;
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
		// Valid indexes are 0 to Count-1; anything else raises the error rather than returning
		// null.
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

	public TElServerSSLExtensions()
	{
		FCertTypeServer = new TElCertificateTypeResponse();
		FCertTypeClient = new TElCertificateTypeResponse();
		FKeyShare = new TElServerKeyShareSSLExtension();
		FPreSharedKey = new TElPreSharedKeySSLExtension();
		FClientAuthStatusRequest = new TElCertificateStatusSSLExtension();
		FAcceptableCAs = new SBLists.ArrayList();
		FCertificateAuthorities = new TElCertificateAuthoritiesSSLExtension();
		FPSKIdentityIndex = -1;
	}

	public override void Destroy()
	{
		object obj;
		// The hint string is reset first; the sub-objects are then released, and the acceptable-CA
		// entries are freed before the list that holds them.
		FPSKIdentityHint = "";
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
		obj = FClientAuthStatusRequest;
		SBUtils.__Global.FreeAndNil(ref obj);
		FClientAuthStatusRequest = null;
		obj = FCertificateAuthorities;
		SBUtils.__Global.FreeAndNil(ref obj);
		FCertificateAuthorities = null;
		ClearAcceptableCAs();
		obj = FAcceptableCAs;
		SBUtils.__Global.FreeAndNil(ref obj);
		FAcceptableCAs = null;
		base.Destroy();
	}

	public override void Assign(TElCustomSSLExtensions Source)
	{
		// Only another server set is accepted; anything else raises EConvertError before the
		// target changes.
		if (!(Source is TElServerSSLExtensions))
		{
			throw new SBBaseClasses.EConvertError("Invalid object type");
		}
		// base.Assign calls the virtual Clear, which sets the identity index to -1; copying the
		// index afterwards restores the Source value.
		base.Assign(Source);
		this.FStrictCertRequest = (Source as TElServerSSLExtensions).FStrictCertRequest;
		this.FPSKIdentityHint = (Source as TElServerSSLExtensions).FPSKIdentityHint;
		this.FCertTypeClient.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FCertTypeClient);
		this.FCertTypeServer.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FCertTypeServer);
		this.FKeyShare.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FKeyShare);
		this.FPreSharedKey.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FPreSharedKey);
		this.FPSKIdentityIndex = (Source as TElServerSSLExtensions).FPSKIdentityIndex;
		this.FClientAuthStatusRequest.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FClientAuthStatusRequest);
		this.FCertificateAuthorities.Assign((TElCustomSSLExtension)((TElServerSSLExtensions)(Source)).FCertificateAuthorities);
	}

	public override void Clear()
	{
		base.Clear();
		this.FCertTypeClient.Clear();
		this.FCertTypeServer.Clear();
		this.FKeyShare.Clear();
		this.FPreSharedKey.Clear();
		this.FClientAuthStatusRequest.Clear();
		this.FCertificateAuthorities.Clear();
		// The acceptable-CA list, StrictCertRequest and the hint are left as they are, so they
		// survive Clear and, through base.Assign, an Assign too; Assign then overwrites the flag
		// and hint from Source.
		this.FPSKIdentityIndex = -1;
	}

	public override void DisableAll()
	{
		base.DisableAll();
		this.FCertTypeClient.Enabled = false;
		this.FCertTypeServer.Enabled = false;
		this.FKeyShare.Enabled = false;
		this.FPreSharedKey.Enabled = false;
		this.FClientAuthStatusRequest.Enabled = false;
		this.FCertificateAuthorities.Enabled = false;
		// Besides switching the extensions off, this drops any chosen identity index back to -1.
		this.FPSKIdentityIndex = -1;
	}

	public void ClearAcceptableCAs()
	{
		int i;
		{
			// An empty list gives stop = -1 and skips the loop; otherwise every entry is freed
			// before the list is emptied.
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
		// Stores the reference without copying; ClearAcceptableCAs or Destroy frees it later.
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

	public bool StrictCertRequest
	{
		get
		{
			return this.FStrictCertRequest;
		}
		set
		{
			this.FStrictCertRequest = value;
		}
	}

	public string PSKIdentityHint
	{
		get
		{
			return this.FPSKIdentityHint;
		}
		set
		{
			this.FPSKIdentityHint = value;
		}
	}

	public TElCertificateTypeResponse ServerCertificateType
	{
		get
		{
			return this.FCertTypeServer;
		}
	}

	public TElCertificateTypeResponse ClientCertificateType
	{
		get
		{
			return this.FCertTypeClient;
		}
	}

	public TElServerKeyShareSSLExtension KeyShare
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

	public int PSKIdentityIndex
	{
		get
		{
			return this.FPSKIdentityIndex;
		}
	}

	public TElCertificateStatusSSLExtension ClientAuthStatusRequest
	{
		get
		{
			return this.FClientAuthStatusRequest;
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
