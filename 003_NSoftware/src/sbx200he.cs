/*
 * Verifies XML signatures in a document read from a file, a stream or a byte array, optionally
 * against separate detached data, and reports each outcome through the handler in dxi and through
 * stored results. Verify and VerifyDetached both run i, which checks the inputs and loads the
 * signed document (b6). For detached runs it also loads the data, either as XML (dj) or as raw
 * bytes (dk), then hands each selected signature element to a(TElXMLDOMElement, Boolean). That
 * method rebuilds dxl through b2, looks for the signer's certificate, resolves references first
 * against the data and then against the signed document, and validates the signature and, on
 * success, each reference, leaving a code in dyf. dxl's OnResolveReference event is routed to the
 * three-argument a, which can substitute targets from the dyb list, while named settings are read
 * and written as strings through cb and cc.
 */
using System;
using System.IO;
using SBUtils;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;


[sbx200jc("XMLVerifier", 1796, "")]
public class sbx200he :  sbx200kg
{
	/// <summary>
	/// Backing delegates for the four public events; their add and remove accessors combine into
	/// and remove from these fields.
	/// </summary>
	protected  sbx200u7 dxe;
	protected  sbx200vb dxf;
	protected  sbx200wu dxg;
	protected  sbx200wv dxh;
	/// <summary>
	/// Target of the FireSignatureFound, FireReferenceValidated, FireSignatureValidated and
	/// FireResolveReference calls; set by b1 only when the first constructor argument is an
	/// sbx200hc, and every such call is skipped while it is null.
	/// </summary>
	protected  sbx200hc dxi;
	/// <summary>
	/// Signed document (dxj) and detached data document (dxk); dxk is replaced by an empty document
	/// when the detached data is not XML.
	/// </summary>
	protected  SBXMLCore.TElXMLDOMDocument dxj;
	protected  SBXMLCore.TElXMLDOMDocument dxk;
	/// <summary>
	/// Verifier for the signature being processed; b2 replaces it for each signature, so everything
	/// read from it afterwards describes the last signature handled.
	/// </summary>
	protected  SBXMLSig.TElXMLVerifier dxl;
	/// <summary>
	/// InputFile and DataFile, checked in i against the matching stream and byte fields.
	/// </summary>
	protected  String dxm;
	protected  String dxn;
	protected  Stream dxo;
	protected  Stream dxp;
	/// <summary>
	/// InputBytes and DataBytes; dxr also receives raw detached data read by dk and is reset after
	/// a run that read it from a file or stream.
	/// </summary>
	protected  Byte[] dxq;
	protected  Byte[] dxr;
	/// <summary>
	/// DataType; v only ever stores "xml" or "data" in the caller's casing, or "XML".
	/// </summary>
	protected  String dxs;
	/// <summary>
	/// Encoding passed to every LoadFromStream and LoadFromFile call.
	/// </summary>
	protected  String dxt;
	/// <summary>
	/// NormalizeNewLine is passed to the loads; StripWhitespace triggers post-processing of each
	/// loaded document.
	/// </summary>
	protected  Boolean dxu;
	protected  Boolean dxv;
	/// <summary>
	/// dxw is the owned known-certificate collection; dxx is either dxw or null and is what
	/// KnownCertificates returns.
	/// </summary>
	protected  sbx200u dxw;
	protected  sbx200u dxx;
	/// <summary>
	/// Storage prepared through b5 for certificate lookups and ValidateSignature, cleared at the
	/// end of every run of i.
	/// </summary>
	protected  SBCustomCertStorage.TElMemoryCertStorage dxy;
	/// <summary>
	/// Copy of the last verifier's SignerCertificate, exposed as SigningCertificate.
	/// </summary>
	protected  sbx200w dxz;
	/// <summary>
	/// HMACKey, attached only when the signature method type is 1.
	/// </summary>
	protected  Byte[] dya;
	/// <summary>
	/// References list, cleared for each signature and read by the resolver at the reference's
	/// index.
	/// </summary>
	protected  sbx200gd dyb;
	/// <summary>
	/// XMLElement, the selector used with dyd to pick signature elements.
	/// </summary>
	protected  String dyc;
	/// <summary>
	/// dyd is the owned namespace collection and dye is dyd or null, the same scheme as dxw and
	/// dxx.
	/// </summary>
	protected  sbx200ge dyd;
	protected  sbx200ge dye;
	/// <summary>
	/// Result code of the last processed signature; a(TElXMLDOMElement, Boolean) resets it to 1 and
	/// shows how each other value is reached.
	/// </summary>
	protected  int dyf;
	/// <summary>
	/// True after a run unless some processed signature ended with a nonzero code.
	/// </summary>
	protected  Boolean dyg;
	/// <summary>
	/// DetachedResourceURI, the URI prefix that routes references to the detached data in detached
	/// runs.
	/// </summary>
	protected  String dyh;
	/// <summary>
	/// IDAttributeName and IDAttributeNamespaceURI, tried first when an element is looked up by ID.
	/// </summary>
	protected  String dyi;
	protected  String dyj;
	protected  String dyk;
	/// <summary>
	/// Chain flag the SignatureFound handler can change; b4 acts on it after a successful check.
	/// </summary>
	protected  Boolean dyl;
	/// <summary>
	/// True only while the try block of i is running.
	/// </summary>
	protected  Boolean dym;
	/// <summary>
	/// When true, i collects every processed signature element so b8 can remove them afterwards.
	/// </summary>
	protected  Boolean dyn;

	protected virtual void  b1(Object A_0)
	{
	    // Any object other than an sbx200hc leaves dxi unchanged.
	    var instance = A_0 as sbx200hc;
	    if (instance != null)
	        dxi = instance;
	}
	
	
	protected virtual void  b2()
	{
		// Called at the start of every signature, so the chain flag, verifier and references list
		// never carry over from the previous one.
		dyl = false;
		
		object obj1 = this.dxl; sbx200jo.a(ref obj1); dxl = (SBXMLSig.TElXMLVerifier) obj1;
		// The old verifier is first passed to sbx200jo.a and then replaced, including the one the
		// constructor created.
		dxl = new SBXMLSig.TElXMLVerifier(null);
		if (dxz != null)
		{	
			object obj2 = this.dxz; sbx200jo.a(ref obj2); dxz = (sbx200w) obj2; 
		}
		
		dyb.Clear();
		// Each new verifier needs the resolver attached again, or the dyb targets would not be
		// consulted for this signature.
		dxl.OnResolveReference += this.a;
	}
	
	
	protected virtual Boolean b3()
	{
		// Extra acceptance check run after the signature and all references pass; returning false
		// turns a 0 result into 2.
		Boolean __result = true;
		return  __result;
	}
	
	
	protected virtual void  b4()
	{
		// Runs only when the result is 0; if the SignatureFound handler left the chain flag true,
		// this message is passed to sbx200jo.b.
		if (dyl)
			sbx200jo.b(0x100002, "Certificate chain validation is not supported");
	}
	
	
	protected virtual SBCustomCertStorage.TElCustomCertStorage b5()
	{
		// Every lookup and ValidateSignature call first passes the current dxw with dxy to
		// sbx200kk.a, so later changes to KnownCertificates are seen by the next signature.
		sbx200kk.a(dxw, dxy, true);
		SBCustomCertStorage.TElCustomCertStorage __result = dxy;
		return  __result;
	}
	
	
	protected virtual void  b6()
	{
	    sbx200he localThis1 = this;
		try
		{
			// InputFile is used unless sbx200jo.y holds for it; otherwise the stream is
			// InputStream, or one built from InputBytes by sbx200ki.b when no stream is set.
			localThis1.a(0, "XMLVerifier.BeforeOpenDocument.XMLDocument", dxj);
			if (sbx200jo.y(dxm))
			{
				Stream stream1;
				if (dxo == null)
					stream1 = sbx200ki.b(dxq);
				else
					stream1 = dxo;
				
				try
				{
					dxj.LoadFromStream(stream1, dxt, dxu);
				}
				finally
				{
					// Only a stream built here is passed to sbx200jo.a; the caller's InputStream
					// is left to the caller.
					if ((Object) stream1 != (Object) dxo)
					{	
						object obj1 = stream1; sbx200jo.a(ref obj1); stream1 = (Stream) obj1; 
					}
				}
			}
			else
				dxj.LoadFromFile(dxm, dxt, dxu);
			localThis1.a(0, "XMLVerifier.AfterLoadDocument.XMLDocument", dxj);
			
			// Whitespace stripping happens after loading, before any signature is located.
			if (dxv)
				sbx200ky.a(dxj);
		}
		catch (Exception ex)
		{
			// Any failure in the block, including the a calls, is handed to sbx200ki.a with this
			// message.
			sbx200ki.a(ex, "Failed to load the file");
		}
	}
	
	
	protected  void  dj()
	{
	    sbx200he localThis2 = this;
		try
		{
			// Same path as b6 for the detached data: DataFile, else DataStream, else a stream over
			// DataBytes, loaded into dxk.
			localThis2.a(0, "XMLVerifier.BeforeLoadDocument.DataDocument", dxk);
			if (sbx200jo.y(dxn))
			{
				Stream stream2;
				if (dxp == null)
					stream2 = sbx200ki.b(dxr);
				else
					stream2 = dxp;
				
				try
				{ dxk.LoadFromStream(stream2, dxt, dxu); }
				finally
				{
					// The caller's DataStream is never passed to sbx200jo.a.
					if ((Object) stream2 != (Object) dxp)
					{	
						object obj2 = stream2; sbx200jo.a(ref obj2); stream2 = (Stream) obj2; 
					}
				}
			}
			else
				dxk.LoadFromFile(dxn, dxt, dxu);
			localThis2.a(0, "XMLVerifier.AfterLoadDocument.DataDocument", dxk);
			
			if (dxv)
				sbx200ky.a(dxk);
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to load data");
		}
	}
	
	
	protected  void  dk()
	{
		try
		{
		    Stream localStream;
			// Raw data for non-XML DataType: read from DataFile unless sbx200jo.y holds for it,
			// else from DataStream; with neither, dxr keeps what DataBytes set.
			if (!sbx200jo.y(dxn))
			{
				localStream = sbx200ki.e(dxn);
				
				try
				{	
					dxr = sbx200ki.b(localStream); 
				}
				finally
				{	
					object obj1 = localStream; sbx200jo.a(ref obj1); localStream = (Stream) obj1; 
				}
			}
			else if (dxp != null)
			{
			    localStream = dxp;
				dxr = sbx200ki.b(localStream);
			}
		}
		catch (Exception ex)
		{
			sbx200ki.a(ex, "Failed to load the file");
		}
	}
	
	
	/// <summary>
	/// Called once after all signatures are processed, still inside the try of i.
	/// </summary>
	protected virtual void  b7()
	{ }
	
	
	protected virtual void  b8(TElXMLNodeSet A_0)
	{
	    int localI;
	    TElXMLDOMNode localNode2, localNode1;
	    TElXMLVerifier localVerifier;
	    
		// Walking backwards means Delete(localI) never shifts an entry not yet visited; any node
		// with an ancestor in the set is dropped. Example: set [outer, inner] with inner inside
		// outer; at index 1 inner's parent chain reaches outer, so inner is deleted and only outer
		// remains.
		localI = A_0.Count - 1;
		while (localI >= 0)
		{
			localNode2 = A_0[localI];
			localNode1 = localNode2.ParentNode;
			while (localNode1 != null)
			{
				if (A_0.HasNode(localNode1))
				{
					A_0.Delete(localI);
					break;
				}
				localNode1 = localNode1.ParentNode;
			}
			localI--;
		}
		
		localI = 0;
		while (localI <= A_0.Count - 1)
		{
			localNode2 = A_0[localI];
			// Each remaining element gets its own verifier, loaded from that element, and then its
			// RemoveSignature; load and removal failures go to sbx200ki.a separately, and the
			// finally passes the verifier to sbx200jo.a.
			localVerifier = new TElXMLVerifier(null);
			try
			{
				try
				{
					localVerifier.Load(localNode2 as TElXMLDOMElement);
				}
				catch (Exception e)
				{	
					sbx200ki.a(e, "Failed to load signature data"); 
				}
				
				try
				{	
					localVerifier.RemoveSignature(); 
				}
				catch (Exception e1)
				{	
					sbx200ki.a(e1, "Operation failed"); 
				}
			}
			finally
			{	
				object localObject2 = localVerifier; sbx200jo.a(ref localObject2); localVerifier = (TElXMLVerifier) localObject2; 
			}
			localI++;
		}
	}
	
	
	protected  Boolean dl()
	{
		// Comparison ignores case, so "XML" and "Xml" both make detached data load as a document.
		Boolean __result = SBStrUtils.__Global.StringEquals(dxs, "xml", true);
		return  __result;
	}
	
	
	protected  void  a(TElXMLDOMElement A_0,
		Boolean A_1)
	{
	    sbx200he localThis3 = this;
	    int localI;
	    SBCustomCertStorage.TElCertificateLookup localLookup;
	    TElXMLKeyInfoX509Data localKeyInfoX509Data = null;
	    TElXMLKeyInfoHMACData localHMACData = null;
	    SBX509.TElX509Certificate localCertificate = null;
	    TElXMLReference localReference;
	    String localRelativeUri, localUri, localId;
	    Byte[] localBytes;
	    Boolean localCertFound, localSignatureValid, localValid;
	    Boolean[] localValidSignature, localChainValid;
		
		// Code stays 1 if the handler rejects the signature while a certificate was found, becomes
		// 3 if rejected with none found, and after validation is 0, 2 (signature or b3 failed), 4
		// (ValidateSignature threw) or 5 (a reference failed).
		dyf = 1;
		
		b2();
		
		try
		{
			dxl.Load(A_0);
		}
		catch (Exception e)
		{	
			sbx200ki.a(e, "Failed to load signature data"); 
		}
		
		localKeyInfoX509Data		 = null;
		localCertificate			  = null;
		
		// Only the first X509Data entry in KeyInfo is considered.
		localI = 0;
		while (localI <= dxl.Signature.KeyInfo.Count - 1)
		{
			if (dxl.Signature.KeyInfo[localI] is TElXMLKeyInfoX509Data)
			{
				localKeyInfoX509Data = dxl.Signature.KeyInfo[localI] as TElXMLKeyInfoX509Data;
				break;
			}
			localI++;
		}
		
		localCertFound = false;
		if (localKeyInfoX509Data != null)
		{
			// Certificate order: the embedded certificate, else the storage entry at the index
			// get_Chains(0) gives, else the storage's first certificate.
			if (localKeyInfoX509Data.Certificate != null)
				localCertificate = localKeyInfoX509Data.Certificate;
			else if (localKeyInfoX509Data.CertStorage != null && localKeyInfoX509Data.CertStorage.Count > 0)
			{
				if (localKeyInfoX509Data.CertStorage.ChainCount > 0)
					localCertificate = localKeyInfoX509Data.CertStorage[localKeyInfoX509Data.CertStorage.get_Chains(0)];
				else
					localCertificate = localKeyInfoX509Data.CertStorage[0];
			}
			
			// An available certificate counts as found unless its PublicKeyAlgorithm is one of the
			// listed values; otherwise the known certificates are searched by the first issuer and
			// serial or, failing that, the first subject key identifier.
			if (localCertificate != null && localCertificate.PublicKeyAlgorithm != 0 && localCertificate.PublicKeyAlgorithm != 12 && localCertificate.PublicKeyAlgorithm != 11 && localCertificate.PublicKeyAlgorithm != 4 && localCertificate.PublicKeyAlgorithm != 23 && localCertificate.PublicKeyAlgorithm != 25 && localCertificate.PublicKeyAlgorithm != 24 && localCertificate.PublicKeyAlgorithm != 26 && localCertificate.PublicKeyAlgorithm != 21)
				localCertFound = true;
			else
			{
				localLookup = new SBCustomCertStorage.TElCertificateLookup(null);
				try
				{
					if (localKeyInfoX509Data.IssuerSerialCount > 0)
					{
						// A match is any index of 0 or more from FindFirst.
						localLookup.Criteria = 1 | 1024;
						localLookup.IssuerRDN.Assign(localKeyInfoX509Data[0]);
						localLookup.SerialNumber = SBUtils.__Global.CloneArray(localKeyInfoX509Data.get_SerialNumbers(0));
						localLookup.Options = 3;
						localCertFound = b5().FindFirst(localLookup) >= 0;
					}
					else if (localKeyInfoX509Data.SKICount > 0)
					{
						localLookup.Criteria = 128;
						localLookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(localKeyInfoX509Data.get_SKIs(0));
						localLookup.Options = 3;
						localCertFound = b5().FindFirst(localLookup) >= 0;
					}
				}
				finally
				{	
					object localObject4 = localLookup; sbx200jo.a(ref localObject4); localLookup = (SBCustomCertStorage.TElCertificateLookup) localObject4; 
				}
			}
		}
		
		localSignatureValid = true;
		// Without a handler, localSignatureValid stays true and dyl is unchanged. The handler gets
		// the first issuer and serial, else the first key identifier, else the chosen
		// certificate's issuer, serial and key identifier, else empty values.
		if (dxi != null)
		{
			// Both arrays go to FireSignatureFound and are read back through sbx200jo.a
			// afterwards, so what they hold after the call sets localSignatureValid and dyl.
			localValidSignature = sbx200jo.b(localSignatureValid); 
			localChainValid = sbx200jo.b(dyl);
			
			if (localKeyInfoX509Data == null)
				dxi.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), localCertFound, localValidSignature, localChainValid);
			else if (localKeyInfoX509Data.IssuerSerialCount > 0)
				dxi.FireSignatureFound(localKeyInfoX509Data[0].SaveToDNString(), localKeyInfoX509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), localCertFound, localValidSignature, localChainValid);
			else if (localKeyInfoX509Data.SKICount > 0)
				dxi.FireSignatureFound("", SBUtils.__Global.EmptyArray(), localKeyInfoX509Data.get_SKIs(0), localCertFound, localValidSignature, localChainValid);
			else if (localCertificate != null)
			{
				// The key identifier is reported only when the 2 bit of Extensions.Included is
				// set; otherwise sbx200jo.h() is sent.
				if ((localCertificate.Extensions.Included & 2) == 2)
					localBytes = localCertificate.Extensions.SubjectKeyIdentifier.KeyIdentifier;
				else
					localBytes = sbx200jo.h();
				
				dxi.FireSignatureFound(localCertificate.IssuerRDN.SaveToDNString(), localCertificate.SerialNumber, localBytes, localCertFound, localValidSignature, localChainValid);
			}
			else
			    dxi.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), localCertFound, localValidSignature, localChainValid);
			
			localSignatureValid = sbx200jo.a(localValidSignature); 
			dyl = sbx200jo.a(localChainValid);
			
			if (!localSignatureValid && !localCertFound)
				dyf = 3;
		}
		
		// Detached pass: references meant for the data are pointed at dxk or at the raw bytes in
		// dxr.
		if (A_1)
		{
			localI = 0;
			while (localI <= dxl.References.Count - 1)
			{
				localReference = dxl.References[localI];
				// An already resolved reference is skipped unless the signature sits directly
				// under the document node and sbx200jo.y holds for both dyh and its URI; with dyh
				// in use, only URIs starting with it go on.
				if (localReference.IsURIResolved() && !(dxl.Signature.XMLElement.ParentNode is TElXMLDOMDocument && sbx200jo.y(dyh) && sbx200jo.y(localReference.URI)))
				{}
				else if (!sbx200jo.y(dyh) && !SBStrUtils.__Global.StringStartsWith(localReference.URI, dyh))
				{}
				else
				{
					// The dyh prefix is cut off first. Example: dyh "doc.xml" (7 characters) and
					// URI "doc.xml#a" (9) give Substring(7, 2), which is "#a".
					if (!sbx200jo.y(dyh))
						localRelativeUri = localReference.URI.Substring(0 + (dyh != null ? dyh.Length : 0), localReference.URI.Length - (dyh != null ? dyh.Length : 0));
					else
						localRelativeUri = localReference.URI;
					
					// An empty remainder means the whole data: dxk's root when the data loaded as
					// XML, else a copy of dxr.
					if (SBStrUtils.__Global.StringIsEmpty(localRelativeUri))
					{
						if (dxk.DocumentElement != null)
							localReference.URINode = dxk.DocumentElement;
						else
							localReference.URIData = SBUtils.__Global.CloneArray(dxr);
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(localRelativeUri, out localId))
					{
						// ID lookup order, also used in the next pass: with IDAttributeName and
						// IDAttributeNamespaceURI, then with no attribute arguments, then with
						// "*".
						localReference.URINode = SBXMLUtils.__Global.FindElementById(dxk.DocumentElement, localId, dyi, dyj);
						
						if (localReference.URINode == null)
						{
							localReference.URINode = SBXMLUtils.__Global.FindElementById(dxk.DocumentElement, localId);
								
							if (localReference.URINode == null)
								localReference.URINode = SBXMLUtils.__Global.FindElementById(dxk.DocumentElement, localId, "*");
						}
					}
				}
				localI++;
			}
		}
		
		// Whatever is still unresolved is looked up in the signed document dxj, except that in
		// detached runs a URI carrying the dyh prefix is left alone here.
		localI = 0;
		while (localI <= dxl.References.Count - 1)
		{
			localReference = dxl.References[localI];
			if (localReference.IsURIResolved())
			{} 
			else
			{
				if (A_1 && !sbx200jo.y(dyh) && SBStrUtils.__Global.StringStartsWith(localReference.URI, dyh))
				{}
				else
				{
					localUri = localReference.URI;
					
					if (SBStrUtils.__Global.StringIsEmpty(localUri))
						localReference.URINode = dxj.DocumentElement;
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(localUri, out localId))
					{
						localReference.URINode = SBXMLUtils.__Global.FindElementById(dxj.DocumentElement, localId, dyi, dyj);
						
						if (localReference.URINode == null)
						{
							localReference.URINode = SBXMLUtils.__Global.FindElementById(dxj.DocumentElement, localId);
							
							if (localReference.URINode == null)
								localReference.URINode = SBXMLUtils.__Global.FindElementById(dxj.DocumentElement, localId, "*");
						}
					}
				}
			}
			localI++;
		}
		
		// Runs after both passes, so it sees each reference as resolved or left open above.
		sbx200ky.a(dxl.References, dyb, true);
		
		// A handler that cleared validity stops processing here: no key is attached,
		// ValidateSignature does not run and no SignatureValidated call follows.
		if (!localSignatureValid)
		{
			if (dyf != 3)
				dyf = 1;
			return;
		}
		
		// For method type 1 the key comes from dya and is attached only for this validation, then
		// detached below.
		if (dxl.SignatureMethodType == 1)
		{
			localHMACData = new TElXMLKeyInfoHMACData(true);
			localHMACData.Key.Key = SBUtils.__Global.CloneArray(dya);
			dxl.KeyData = localHMACData;
		}

		try
		{
			localThis3.a(0, "XMLVerifier.BeforeValidateSignature.XMLVerifier", dxl);
			
			// Certificates come through b5; an exception becomes code 4 instead of propagating.
			localValid = dxl.ValidateSignature(b5());
			
			if (localValid)
				dyf = 0;
			else
				dyf = 2;
		}
		catch (Exception)
		{
			dyf = 4;
		}
		
		if (dxl.SignatureMethodType == 1)
		{
			dxl.KeyData = null;
			object localObject7 = localHMACData; sbx200jo.a(ref localObject7); localHMACData = (TElXMLKeyInfoHMACData) localObject7;
		}
		
		// dxz is replaced only when the verifier reports a signer certificate.
		if (dxl.SignerCertificate != null)
		{
			dxz = new sbx200w();
			dxl.SignerCertificate.Clone(dxz.NativeCertificate, true);
		}
		
		// References are checked only after the signature passed; each one is checked and reported
		// even after a failure, and any failure leaves the code at 5.
		if (dyf == 0)
		{
			localThis3.a(0, "XMLVerifier.BeforeValidateReference.XMLVerifier", dxl);
			
			localI = 0;
			while (localI <= dxl.References.Count - 1)
			{
				if (dxl.References[localI] != null)
				{
					localValid = dxl.ValidateReference(dxl.References[localI]);
					
					if (dxi != null)
						dxi.FireReferenceValidated(dxl.References[localI].ID, dxl.References[localI].URI, dxl.References[localI].RefType, localI, localValid);
					
					if (!localValid)
						dyf = 5;
				}
				localI++;
			}
		}
		
		if (dyf == 0 && !b3())
			dyf = 2;

		// Reports dxz's identifiers when set, else those from SignerKeyData; X509 key data with
		// neither issuer-serial nor key identifiers sends no notification.
		if (dxi != null)
		{
			if (dxz != null)
				dxi.FireSignatureValidated(dxz.IssuerRDN, dxz.SerialNumber, dxz.SubjectKeyID, dyf);
			else if (!(dxl.SignerKeyData is TElXMLKeyInfoX509Data))
				dxi.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), dyf);
			else if ((dxl.SignerKeyData as TElXMLKeyInfoX509Data).IssuerSerialCount > 0)
				dxi.FireSignatureValidated((dxl.SignerKeyData as TElXMLKeyInfoX509Data)[0].SaveToDNString(), (dxl.SignerKeyData as TElXMLKeyInfoX509Data).get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), dyf);
			else if ((dxl.SignerKeyData as TElXMLKeyInfoX509Data).SKICount > 0)
				dxi.FireSignatureValidated("", SBUtils.__Global.EmptyArray(), (dxl.SignerKeyData as TElXMLKeyInfoX509Data).get_SKIs(0), dyf);
		}
		
		if (dyf == 0)
			b4();
	}
	
	
	protected  void  i(Boolean A_0)
	{
	    sbx200he localThis4 = this;
		// dyg only ever turns false; dyf is reset for each signature, so afterwards it reflects
		// the last one, and stays 1 with dyg true when no element was processed.
		dyg = true;
		dyf = 1;

		// Each failed input check goes to sbx200jo.b with its message: no file, stream or
		// non-empty bytes; both a file name and a stream; a named file File.Exists does not find.
		if (sbx200jo.y(dxm) && dxo == null && (dxq == null || ((Array)dxq).Length == 0))
			sbx200jo.b(0x100002, "Neither input filename nor an input stream have been provided");
		
		if (!sbx200jo.y(dxm) && dxo != null)
			sbx200jo.b(0x100002, "Either input filename or input stream should be specified, but not both");
		
		if (!sbx200jo.y(dxm) && !File.Exists(dxm))
			sbx200jo.b(0x2600001, "The input file does not exist");
			
		// The same three checks apply to the data source, only for detached runs.
		if (A_0)
		{
			if (sbx200jo.y(dxn) && dxp == null && (dxr == null || ((Array)dxr).Length == 0))
				sbx200jo.b(0x100002, "Neither data filename nor a data stream have been provided");
		
			if (!sbx200jo.y(dxn) && dxp != null)
				sbx200jo.b(0x100002, "Either data filename or data stream should be specified, but not both");
			
			if (!sbx200jo.y(dxn) && !File.Exists(dxn))
				sbx200jo.b(0x2600002, "Data file does not exist");
		}
		
		// Loading happens before the try, so the cleanup in finally applies only once b6 has
		// returned.
		b6();
		
		try
		{
			dym = true;
			
			TElXMLNodeSet localNodeSet2, localNodeSet1 = null;
			TElXMLDOMNode localNode;
			int localI;
			
			if (A_0)
			{
				// XML data loads into dxk; any other DataType replaces dxk with an empty document,
				// so references fall back to dxr, which dk fills when a file or stream is given.
				if (localThis4.dl())
					localThis4.dj();
				else
				{	
					object obj4 = dxk; sbx200jo.a(ref obj4); dxk = (SBXMLCore.TElXMLDOMDocument) obj4; 
					dxk = new SBXMLCore.TElXMLDOMDocument();
					
					if (!sbx200jo.y(dxn) || dxp != null)
						localThis4.dk();
				}
			}
			
			localNodeSet2 = null;
			
			try
			{
				// sbx200ky.b picks the elements when sbx200jo.y holds for XMLElement; otherwise
				// the selector and dyd are used.
				if (sbx200jo.y(dyc))
					localNodeSet2 = sbx200ky.b(dxj);
				else
					localNodeSet2 = sbx200ky.a(dxj, dyc, dyd);
				
				if (localNodeSet2 != null)
				{
					localI = 0;
					while (localI <= localNodeSet2.Count - 1)
					{
						localNode = localNodeSet2[localI];
						
						// Only element nodes are verified; other nodes leave dyg untouched.
						if (!(localNode is TElXMLDOMElement))
						{}
						else 
						{
							localThis4.a(localNode as TElXMLDOMElement, A_0);
							
							if (dyf != 0)
								dyg = false;
							
							// b8 runs only after the loop, so no signature is removed before every
							// selected one was verified.
							if (dyn)
							{
								if (localNodeSet1 == null)
									localNodeSet1 = new TElXMLNodeSet(false);
								
								localNodeSet1.Add(localNode);
							}
						}
						localI++;
					}
					
					if (localNodeSet1 != null && localNodeSet1.Count > 0)
						b8(localNodeSet1);
				}
			}
			finally
			{ 
				object obj5 = localNodeSet2; sbx200jo.a(ref obj5); localNodeSet2 = (TElXMLNodeSet) obj5; 
				object obj6 = localNodeSet1; sbx200jo.a(ref obj6); localNodeSet1 = (TElXMLNodeSet) obj6;
			}
			
			b7();
		}
		finally
		{
			// Runs even when verification throws; dxr is reset only when DataFile or DataStream
			// was the source (the test dk uses), so DataBytes set by a caller survive a run.
			dym = false;
			dxy.Clear();
			if (!sbx200jo.y(dxn) || dxp != null)
				dxr = sbx200jo.h();
		}
	}
	
	
	protected  void  a(Object A_0, String A_1, TElXMLReference A_2)
	{
		// Handler for dxl's OnResolveReference: finds the reference's position in dxl.References
		// by identity and uses the dyb entry at that position. Example: the reference at index 2
		// is served only when dyb has at least 3 entries.
		if (dxl == null)
			return;
			
	    int localIndex, localI;
	    sbx200i7 localArg;
	    TElXMLDOMElement localNode;
	    
		localIndex = -1;
		
		localI = 0;
		while (localI <= dxl.References.Count - 1)
		{
			if (dxl.References[localI] == A_2)
			{
				localIndex = localI;
				break;
			}
			localI++;
		}
		
		if (localIndex < 0 || localIndex >= dyb.Count)
			return;
		
		// The bound is checked again after the notification, since dyb is public through
		// References.
		if (dxi != null)
			dxi.FireResolveReference(A_1, localIndex);
		
		if (localIndex >= dyb.Count)
			return;
		
		localArg = dyb[localIndex];
		
		// A target element is searched in the signed document dxj with the dyd namespaces and
		// replaces URINode only if found; otherwise non-empty TargetData is copied into URIData.
		if (!sbx200jo.y(localArg.TargetXMLElement))
		{
			localNode = sbx200ky.c(dxj, localArg.TargetXMLElement, dyd);
			if (localNode != null)
				A_2.URINode = localNode;
		}
		else if (localArg.TargetData != null && ((Array)localArg.TargetData).Length > 0)
			A_2.URIData = SBUtils.__Global.CloneArray(localArg.TargetData);
	}

	public  String dm()
	{
		String __result = dxm;
		return  __result;
	}
	
	public  void  o(String A_0)
	{	
		dxm = A_0; 
	}
	
	
	public  String dn()
	{
		String __result = dxn;
		return  __result;
	}
	
	public  void  p(String A_0)
	{	
		dxn = A_0; 
	}
	
	
	public  Stream @do()
	{
		Stream __result = dxo;
		return  __result;
	}
	
	public  void  c(Stream A_0)
	{	
		dxo = A_0; 
	}
	
	
	public  Stream dp()
	{
		Stream __result = dxp;
		return  __result;
	}
	
	public  void  d(Stream A_0)
	{	
		dxp = A_0; 
	}
	
	
	public  Byte[] dq()
	{
		Byte[] __result = dxq;
		return  __result;
	}
	
	public  void  a(Byte[] A_0)
	{	
		dxq = sbx200jo.a(A_0); 
	}
	
	
	public  Byte[] dr()
	{
		Byte[] __result = dxr;
		return  __result;
	}
	
	public  void  b(Byte[] A_0)
	{	
		dxr = sbx200jo.a(A_0); 
	}
	
	
	public  String ds()
	{
		String __result = dxt;
		return  __result;
	}
	
	public  void  q(String A_0)
	{	
		dxt = A_0; 
	}
	
	
	public virtual sbx200u b9()
	{
		sbx200u __result = dxx;
		return  __result;
	}
	
	/// <summary>
	/// Assigning a collection passes it to dxw.c and points dxx at dxw, so the getter returns the
	/// internal collection, not the assigned object; null clears dxw. Assigning the object already
	/// returned does nothing.
	/// </summary>
	public virtual void  ca(sbx200u A_0)
	{
		if ((Object) A_0 != (Object) dxx)
		{
			if (A_0 != null)
			{
				dxw.c(A_0);
				dxx = dxw;
			}
			else
			{
				dxw.Clear();
				dxx = null;
			}
		}
	}

	public  sbx200w dt()
	{
		sbx200w __result = dxz;
		return  __result;
	}
	
	
	public  String du()
	{
		String __result = dyc;
		return  __result;
	}
	
	public  void  r(String A_0)
	{	
		dyc = A_0; 
	}
	
	
	public  sbx200ge dv()
	{
		sbx200ge __result = dye;
		return  __result;
	}
	
	/// <summary>
	/// Same scheme as ca, for XPathNamespaces with dyd and dye.
	/// </summary>
	public  void  a(sbx200ge A_0)
	{
		if ((Object) A_0 != (Object) dye)
		{
			if (A_0 != null)
			{
				dyd.c(A_0);
				dye = dyd;
			}
			else
			{
				dyd.Clear();
				dye = null;
			}
		}
	}

	public  int dw()
	{
		// Read from the verifier of the last processed signature, as are dx, dy, dz, d0, d4, d5
		// and d6.
		int __result = sbx200ky.j(dxl.CanonicalizationMethod);
		return  __result;
	}
	
	
	public  String dx()
	{
		String __result = dxl.InclusiveNamespacesPrefixList;
		return  __result;
	}
	
	
	public  String dy()
	{
		String result;
		// For method type 1 the hash follows the digest of the MAC method; otherwise sbx200ky.a
		// derives it from SignatureMethod and the signer certificate; both go through sbx200kj.d.
		if (dxl.SignatureMethodType == 1)
			result = sbx200kj.d(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(dxl.MACMethod)));
		else
			result = sbx200kj.d(sbx200ky.a(dxl.SignatureMethod, dxl.SignerCertificate));
		
		return  result;
	}
	
	
	public  Boolean dz()
	{
		Boolean __result = SBXMLSec.__Global.IsRSAPSSSignatureMethod(dxl.SignatureMethod);
		return  __result;
	}
	
	
	public  Boolean d0()
	{
		Boolean __result = dxl.SignatureMethodType == 1;
		return  __result;
	}
	
	
	public  sbx200gd d1()
	{
		sbx200gd __result = dyb;
		return  __result;
	}
	
	
	public  int d2()
	{
		int __result = dyf;
		return  __result;
	}
	
	
	public  Boolean d3()
	{
		Boolean __result = dyg;
		return  __result;
	}
	
	
	public  String d4()
	{
		String __result = dxl.KeyName;
		return  __result;
	}
	
	
	public  String d5()
	{
		String result;
		// Values 1 to 4 map to the names below; any other value, including 0, gives "XML-DSig".
		switch (dxl.SignatureCompliance)
		{
			case 1:
				result = "EBICS";
				break;
			
			case 2:
				result = "EBICS_H3";
				break;
			
			case 3:
				result = "EBICS_H4";
				break;
			
			case 4:
				result = "EBICS_H5";
				break;
			
			default:
				result = "XML-DSig";
				break;
		}
		
		return  result;
	}
	
	
	public  String d6()
	{
		String result;
		// Empty when the verifier holds no Signature.
		if (dxl.Signature != null)
			result = dxl.Signature.ID;
		else
			result = "";
		
		return  result;
	}
	
	
	public  String d7()
	{
		String __result = dyh;
		return  __result;
	}
	
	public  void  s(String A_0)
	{	
		dyh = A_0; 
	}
	
	
	public  String d8()
	{
		String __result = dyi;
		return  __result;
	}
	
	public  void  t(String A_0)
	{	
		dyi = A_0; 
	}
	
	
	public  String d9()
	{
		String __result = dyj;
		return  __result;
	}
	
	public  void  u(String A_0)
	{	
		dyj = A_0; 
	}
	
	
	public  String ea()
	{
		String __result = dxs;
		return  __result;
	}
	
	public  void  v(String A_0)
	{
		// Accepted values keep their casing. Example: "Data" is stored as "Data" and "binary" as
		// "XML"; dl later compares with "xml" ignoring case.
		if (SBStrUtils.__Global.StringEquals(A_0, "xml", true))
			dxs = A_0;
		else if (SBStrUtils.__Global.StringEquals(A_0, "data", true))
			dxs = A_0;
		else
			dxs = "XML";
	}
	
	
	public  String eb()
	{
		String __result = dyk;
		return  __result;
	}
	
	public  void  x(String A_0)
	{	
		dyk = A_0; 
	}
	
	
	protected override String cb(String A_0)
	{
	    sbx200he localThis5 = this;
		String __result;
		// Names match ignoring case; HMACKey is returned as Base64. Other names go to sbx200ky.b,
		// and if it accepts one the value comes from the current signature's Objects, else from
		// base.cb.
		if (SBStrUtils.__Global.StringEquals(A_0, "KeyName", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.KeyName);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureID", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.SignatureID);
		else if (SBStrUtils.__Global.StringEquals(A_0, "SignatureCompliance", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.SignatureCompliance);
		else if (SBStrUtils.__Global.StringEquals(A_0, "InclusiveNamespacesPrefixList", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.InclusiveNamespacesPrefixList);
		else if (SBStrUtils.__Global.StringEquals(A_0, "IDAttributeName", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.IDAttributeName);
		else if (SBStrUtils.__Global.StringEquals(A_0, "IDAttributeNamespaceURI", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.IDAttributeNamespaceURI);
		else if (SBStrUtils.__Global.StringEquals(A_0, "DetachedResourceURI", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.DetachedResourceURI);
		else if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.TempPath);
		else if (SBStrUtils.__Global.StringEquals(A_0, "DataType", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.DataType);
		else if (SBStrUtils.__Global.StringEquals(A_0, "PSSUsed", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.UsePSS);
		else if (SBStrUtils.__Global.StringEquals(A_0, "HMACSigningUsed", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(localThis5.d0());
		else if (SBStrUtils.__Global.StringEquals(A_0, "HMACKey", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(SBXMLUtils.__Global.ConvertToBase64String(dya));
		else if (SBStrUtils.__Global.StringEquals(A_0, "NormalizeNewLine", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(dxu);
		else if (SBStrUtils.__Global.StringEquals(A_0, "StripWhitespace", true))
			__result = ((sbx200kg.li)sbx200he.pu.a).a(dxv);
		else if (sbx200ky.b(A_0))
			__result = sbx200ky.a(dxl.Signature.Objects, A_0);
		else
			__result = base.cb(A_0);
		
		return  __result;
	}
	
	
	protected override void cc(String A_0, String A_1)
	{
	    sbx200he localThis6 = this;
		// Only these names are writable here; read-only ones such as KeyName fall through to
		// base.cc. NormalizeNewLine and StripWhitespace pass their current value as the second
		// argument of the parse call, HMACKey passes sbx200jo.h().
		if (SBStrUtils.__Global.StringEquals(A_0, "TempPath", true))
			localThis6.TempPath = sbx200he.pu.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "IDAttributeName", true))
			localThis6.IDAttributeName = sbx200he.pu.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "IDAttributeNamespaceURI", true))
			localThis6.IDAttributeNamespaceURI = sbx200he.pu.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "DetachedResourceURI", true))
			localThis6.DetachedResourceURI = sbx200he.pu.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "DataType", true))
			localThis6.DataType = sbx200he.pu.a.b(A_1);
		else if (SBStrUtils.__Global.StringEquals(A_0, "HMACKey", true))
			dya = ((sbx200kg.li)sbx200he.pu.a).a(A_1, sbx200jo.h());
		else if (SBStrUtils.__Global.StringEquals(A_0, "NormalizeNewLine", true))
			dxu = ((sbx200kg.li)sbx200he.pu.a).a(A_1, dxu);
		else if (SBStrUtils.__Global.StringEquals(A_0, "StripWhitespace", true))
			dxv = ((sbx200kg.li)sbx200he.pu.a).a(A_1, dxv);
		else
			base.cc(A_0, A_1);
	}
	
	/// <summary>
	/// Protected wrappers over the accessors above, so cb and cc can reach them by name.
	/// </summary>
	[sbx200ji]
	protected String KeyName
	{
		get
		{
			sbx200he localThis7 = this;
			return localThis7.d4();
		}
	}
	
	
	[sbx200ji]
	protected String SignatureCompliance
	{
		get
		{
			sbx200he localThis8 = this;
			return localThis8.d5();
		}
	}
	
	
	[sbx200ji]
	protected String InclusiveNamespacesPrefixList
	{
		get
		{
			sbx200he localThis9 = this;
			return localThis9.dx();
		}
	}
	
	
	[sbx200ji]
	protected String DetachedResourceURI
	{
		get
		{
			sbx200he localThis10 = this;
			return localThis10.d7();
		}
		
		set
		{
			sbx200he localThis11 = this;
			localThis11.s(value);
		}
	}
	
	
	[sbx200ji]
	protected String SignatureID
	{
		get
		{
			sbx200he localThis12 = this;
			return localThis12.d6();
		}
	}
	
	
	[sbx200ji]
	protected String IDAttributeName
	{
		get
		{
			sbx200he localThis13 = this;
			return localThis13.d8();
		}
		
		set
		{
			sbx200he localThis14 = this;
			localThis14.t(value);
		}
	}
	
	
	[sbx200ji]
	protected String IDAttributeNamespaceURI
	{
		get
		{
			sbx200he localThis15 = this;
			return localThis15.d9();
		}
		
		set
		{
			sbx200he localThis16 = this;
			localThis16.u(value);
		}
	}
	
	
	[sbx200ji]
	protected String DataType
	{
		get
		{
			sbx200he localThis17 = this;
			return localThis17.ea();
		}
		set
		{
			sbx200he localThis18 = this;
			localThis18.v(value);
		}
	}
	
	
	[sbx200ji]
	protected String TempPath
	{
		get
		{
			sbx200he localThis19 = this;
			return localThis19.eb();
		}
		
		set
		{
			sbx200he localThis20 = this;
			localThis20.x(value);
		}
	}
	
	public sbx200he(Object A_0,
		Object A_1) : base(A_0, A_1)
	{
	    // b1 runs first so dxi is set before anything else; dxx and dye start as aliases of the
	    // owned dxw and dyd.
	    b1(A_0);
		dxl = new SBXMLSig.TElXMLVerifier(null);
		dxm = "";
		dxn = "";
		dxo = null;
		dxp = null;
		dxq = sbx200jo.h();
		dxr = sbx200jo.h();
		dxs = "XML";
		dxt = "";
		dxu = true;
		dxv = false;
		dyk = "";
		dxw = new sbx200u();
		dxx = dxw;
		dxy = new SBCustomCertStorage.TElMemoryCertStorage(null);
		dxz = null;
		dyb = new sbx200gd();
		dya = sbx200jo.h();
		dyc = "";
		dyd = new sbx200ge();
		dye = dyd;
		dyf = 1;
		dyg = false;
		dyl = false;
		dxj = new SBXMLCore.TElXMLDOMDocument();
		dxk = new SBXMLCore.TElXMLDOMDocument();
		dyi = "";
		dyj = "";
		dyh = "";
		dym = false;
		dyn = false;
		sbx200k8.a().j();
	}
	
	
	/// <summary>
	/// Passes each object the constructor created, plus dxz when set, to sbx200jo.a before base.cj.
	/// </summary>
	public override void  cj()
	{
		object obj7 = dxj; sbx200jo.a(ref obj7); dxj = (SBXMLCore.TElXMLDOMDocument) obj7;
		object obj8 = dxk; sbx200jo.a(ref obj8); dxk = (SBXMLCore.TElXMLDOMDocument) obj8;
		object obj9 = dxw; sbx200jo.a(ref obj9); dxw = (sbx200u) obj9;
		if (dxz != null)
		{	
			object obj10 = dxz; sbx200jo.a(ref obj10); dxz = (sbx200w) obj10;	
		}
		
		object obj11 = dxy; sbx200jo.a(ref obj11); dxy = (SBCustomCertStorage.TElMemoryCertStorage) obj11;
		object obj12 = dyd; sbx200jo.a(ref obj12); dyd = (sbx200ge) obj12;
		object obj13 = dxl; sbx200jo.a(ref obj13); dxl = (SBXMLSig.TElXMLVerifier) obj13;
		object obj14 = dyb; sbx200jo.a(ref obj14); dyb = (sbx200gd) obj14;
		base.cj();
	}
	
	/// <summary>
	/// Static entry points that pass the shared pu instance to b and a.
	/// </summary>
	public  static void e()
	{	
		sbx200he.b(pu.a);
	}
	
	public  static void c()
	{	
		sbx200he.a(pu.a);
	}
	
	/// <summary>
	/// Verify runs i without the data checks and loading; VerifyDetached runs it with them.
	/// </summary>
	[sbx200jg("Verify")]
	public  void el()
	{
	    sbx200he localThis21 = this;
		localThis21.i(false);
	}
	
	[sbx200jg("VerifyDetached")]
	public  void em()
	{
	    sbx200he localThis22 = this;
		localThis22.i(true);
	}
	
	
	public String InputFile
	{
		get
		{
			sbx200he localThis23 = this;
			return localThis23.dm();
		}
		set
		{
			sbx200he localThis24 = this;
			localThis24.o(value);
		}
	}
	
	public Stream InputStream
	{
		get
		{
			sbx200he localThis25 = this;
			return localThis25.@do();
		}
		set
		{
			sbx200he localThis26 = this;
			localThis26.c(value);
		}
	}
	
	public Byte[] InputBytes
	{
		get
		{
			sbx200he localThis27 = this;
			return localThis27.dq();
		}
		set
		{
			sbx200he localThis28 = this;
			localThis28.a(value);
		}
	}
	
	
	public String DataFile
	{
		get
		{
			sbx200he localThis29 = this;
			return localThis29.dn();
		}
		set
		{
			sbx200he localThis30 = this;
			localThis30.p(value);
		}
	}
	
	public Stream DataStream
	{
		get
		{
			sbx200he localThis31 = this;
			return localThis31.dp();
		}
		set
		{
			sbx200he localThis32 = this;
			localThis32.d(value);
		}
	}
	
	public Byte[] DataBytes
	{
		get
		{
			sbx200he localThis33 = this;
			return localThis33.dr();
		}
		set
		{
			sbx200he localThis34 = this;
			localThis34.b(value);
		}
	}
	
	public String Encoding
	{
		get
		{
			sbx200he localThis35 = this;
			return localThis35.ds();
		}
		set
		{
			sbx200he localThis36 = this;
			localThis36.q(value);
		}
	}
	
	
	public String XMLElement
	{
		get
		{
			sbx200he localThis37 = this;
			return localThis37.du();
		}
		set
		{
			sbx200he localThis38 = this;
			localThis38.r(value);
		}
	}
	
	public sbx200ge XPathNamespaces
	{
		get
		{
			sbx200he localThis39 = this;
			return localThis39.dv();
		}
		set
		{
			sbx200he localThis40 = this;
			localThis40.a(value);
		}
	}
	
	public sbx200u KnownCertificates
	{
		get
		{
			return b9();
		}
		set
		{
			ca(value);
		}
	}
	
	public sbx200w SigningCertificate
	{
		get
		{
			sbx200he localThis41 = this;
			return localThis41.dt();
		}
	}
	
	[sbx200jl("XMLCanonicalizationMethod")]
	public int CanonicalizationMethod
	{
		get
		{
			sbx200he localThis42 = this;
			return localThis42.dw();
		}
	}
	
	public String HashAlgorithm
	{
		get
		{
			sbx200he localThis43 = this;
			return localThis43.dy();
		}
	}
	
	public Boolean UsePSS
	{
		get
		{
			sbx200he localThis44 = this;
			return localThis44.dz();
		}
	}
	
	/// <summary>
	/// The live dyb list, the same object the resolver reads.
	/// </summary>
	public sbx200gd References
	{
		get
		{
			sbx200he localThis45 = this;
			return localThis45.d1();
		}
	}
	
	/// <summary>
	/// Code of the last processed signature only; AllSignaturesValid covers the whole run.
	/// </summary>
	[sbx200jl("XMLSignatureValidity")]
	public int SignatureValidationResult
	{
		get
		{
			sbx200he localThis46 = this;
			return localThis46.d2();
		}
	}
	
	public Boolean AllSignaturesValid
	{
		get
		{
			sbx200he localThis47 = this;
			return localThis47.d3();
		}
	}
	
	
	/// <summary>
	/// Delegate.Remove returns the field unchanged when the handler was never added.
	/// </summary>
	[sbx200jj("ResolveReference")]
	public  event sbx200u7 OnResolveReference
	{
		add		
		{	
			dxe = Delegate.Combine(dxe, value) as sbx200u7;	
		}
		remove	
		{	
			dxe = Delegate.Remove(dxe, value) as sbx200u7;	
		}
	}
	
	[sbx200jj("ReferenceValidated")]
	public  event sbx200vb OnReferenceValidated
	{
		add		
		{	
			dxf = Delegate.Combine(dxf, value) as sbx200vb;	
		}
		remove	
		{	
			dxf = Delegate.Remove(dxf, value) as sbx200vb;	
		}
	}
	
	[sbx200jj("SignatureFound")]
	public  event sbx200wu OnSignatureFound
	{
		add		
		{	
			dxg = Delegate.Combine(dxg, value) as sbx200wu;	
		}
		remove	
		{	
			dxg = Delegate.Remove(dxg, value) as sbx200wu;	
		}
	}
	
	[sbx200jj("SignatureValidated")]
	public  event sbx200wv OnSignatureValidated
	{
		add		
		{	
			dxh = Delegate.Combine(dxh, value) as sbx200wv;	
		}
		remove	
		{	
			dxh = Delegate.Remove(dxh, value) as sbx200wv;	
		}
	}
	
	
	/// <summary>
	/// Returns the shared pu instance.
	/// </summary>
	public override sbx200t.lj cd()
	{
		return sbx200he.pu.a;
	}
	
	public 		 static void  b(sbx200t.lj A_0)
	{	
		sbx200t.b(A_0); 
	}
	
	public 		 static void  a(sbx200t.lj A_0)
	{	
		sbx200t.a(A_0); 
	}
	
	/// <summary>
	/// Factory for this type: one static instance, ce reports the type, cf builds a new sbx200he
	/// from the two constructor arguments, and cg and ch pass the instance to the static b and a,
	/// which forward it to sbx200t.
	/// </summary>
	public class  pu :  sbx200kg.li
	{
		public static readonly  sbx200he.pu a;

        static pu()
        {
			a = new sbx200he.pu();
        }

		protected pu()
		{}
		
		public override Type ce()
		{
			return typeof(sbx200he);
		}
		
		public override Object cf(Object A_0,
			Object A_1)
		{
			return new sbx200he(A_0, A_1);
		}
		
		public override void  cg()
		{	
			sbx200he.b(this);
		}
		
		public override void  ch()
		{	
			sbx200he.a(this);
		}
	}
}
