/*
 * Holds the settings an identity provider keeps for one SAML service provider: entity ID, name
 * qualifier, endpoint lists, name-ID formats, certificates and a source ID, plus a small class for
 * an IdP-initiated SSO link. The settings can be filled by hand through the Add/Set members and
 * properties, or by LoadMetadata. LoadMetadata reads metadata from an HTTP(S) URL or a local file
 * and then calls ConfigureFromMetadata. ConfigureFromMetadata uses hce to pick one entity when the
 * metadata holds several, then rebuilds the endpoint and format lists and replaces the
 * certificates. The Find methods and GetUniqueID then read that shared state, and Destroy frees
 * every list and certificate the object owns.
 */
#pragma warning disable 219
#pragma warning disable 1718
using System;
using System.IO;
using SBArrayBuffer;
using SBBaseClasses;
using SBCRLStorage;
using SBCustomCertStorage;
using SBEncoding;
using SBHashFunction;
using SBHashFunctionBase;
using SBHashFunctionSpecificParams;
using SBHashGenerator;
using SBHashTable;
using SBHashTableTypes;
using SBHTTP;
using SBHTTPSClient;
using SBIndexedCertStorage;
using SBLists;
using SBLog;
using SBMemTable;
using SBMIMEUtils;
using SBPDFMetadata;
using SBPDFXMP;
using SBProvOID;
using SBRandom;
using SBRes;
using SBSAMLBind;
using SBSAMLIdentityProvider;
using SBSAMLUtilityClasses;
using SBSimpleAttributePathParser;
using SBSMTPClient;
using SBSMTPMessage;
using SBSPNEGO;
using SBSSLCertStorage;
using SBStringList;
using SBStrUtils;
using SBTemplateClient;
using SBTypes;
using SBUtils;
using SBWinCertStorage;
using SBX509;
using SBX509Ext;
using SBXMLATTRRes;
using SBXMLCanon;
using SBXMLCore;
using SBXMLDefs;
using SBXMLDSIG;
using SBXMLEncryption;
using SBXMLSAMLClient;
using SBXMLSAMLCommon;
using SBXMLSAMLConnectHelpers;
using SBXMLSAMLCore;
using SBXMLSAMLError;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;
using SBXMLSAMLServer;
using SBXMLSec;
using System.Runtime.CompilerServices;

namespace SBSAMLIdentityProvider
{
	/// <summary>
	/// Settings for one service provider as seen by the identity provider. Every list is created in
	/// the constructor, so members may use the lists without null checks until Destroy runs.
	/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElSAMLServiceProviderInfo : TSBDisposableBase
	{
		/// <summary>
		/// Raised by LoadMetadata after the HTTPS client is created and before the download starts,
		/// so a handler can configure the client first.
		/// </summary>
		public event SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add
			{
				FOnBeforeHTTPSClientUse += value;
			}
			remove
			{
				FOnBeforeHTTPSClientUse -= value;
			}
		}
		/// <summary>
		/// Called by hce once for each entity descriptor that is a candidate. The handler sets its
		/// ref flag to true to select that entity. ConfigureFromMetadata requires this handler
		/// whenever the metadata root holds several entities.
		/// </summary>
		public event SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent OnChooseMetadataSPDescriptor
		{
			add
			{
				FOnChooseMetadataSPDescriptor += value;
			}
			remove
			{
				FOnChooseMetadataSPDescriptor -= value;
			}
		}
		/// <summary>
		/// Backing delegate fields are protected, so subclasses can test or raise the events
		/// directly.
		/// </summary>
		protected SBXMLSAMLCommon.TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse = null;
		protected SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataSPDescriptor = null;
		protected string FEntityID = ((string)null);
		/// <summary>
		/// The three endpoint lists hold TElSAMLEndpoint objects. The Get and Find methods cast
		/// each item with "as", so items of another type come back as null.
		/// </summary>
		protected SBLists.ArrayList FAssertionConsumerServices = null;
		protected SBLists.ArrayList FSingleLogoutServices = null;
		protected SBLists.ArrayList FArtifactResolutionServices = null;
		/// <summary>
		/// Filled from the SP descriptor's NameIDFormats. ChooseNameIDFormat reads only entry 0.
		/// </summary>
		protected SBStringList.TElStringList FIDPNameIDFormats = null;
		/// <summary>
		/// Each certificate field holds a clone that this object owns. The setters free the old
		/// clone, and Destroy frees whatever clone remains.
		/// </summary>
		protected SBX509.TElX509Certificate FSigningCertificate = null;
		protected SBX509.TElX509Certificate FEncryptionCertificate = null;
		protected SBX509.TElX509Certificate FMetaSigningCertificate = null;
		/// <summary>
		/// Parsed metadata from the last successful LoadMetadata. It is set back to null when
		/// loading or configuring fails.
		/// </summary>
		protected SBXMLSAMLMetadata.TElSAMLMetadata FMetadata = null;
		/// <summary>
		/// An empty array here means "not set"; GetSourceID then derives a value from the entity
		/// ID.
		/// </summary>
		protected byte[] FSourceID = ((byte[])null);
		protected string FSPNameQualifier = ((string)null);
		/// <summary>
		/// Random ID from GenerateID in the constructor. GetUniqueID falls back to it when the
		/// entity ID and the name qualifier are both empty.
		/// </summary>
		protected string FID = ((string)null);
		/// <summary>
		/// Returns null rather than throwing when Index is outside 0..Count-1. The two methods
		/// below follow the same rule.
		/// </summary>
		protected SBXMLSAMLMetadata.TElSAMLEndpoint GetAssertionConsumerService(int Index)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			if ((Index >= 0) && (Index < FAssertionConsumerServices.Count))
				result = FAssertionConsumerServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			else
				result = null;
			return result;
		}

		protected SBXMLSAMLMetadata.TElSAMLEndpoint GetSingleLogoutService(int Index)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			if ((Index >= 0) && (Index < FSingleLogoutServices.Count))
				result = FSingleLogoutServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			else
				result = null;
			return result;
		}

		protected SBXMLSAMLMetadata.TElSAMLEndpoint GetArtifactResolutionService(int Index)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			if ((Index >= 0) && (Index < FArtifactResolutionServices.Count))
				result = FArtifactResolutionServices[Index] as SBXMLSAMLMetadata.TElSAMLEndpoint;
			else
				result = null;
			return result;
		}

		/// <summary>
		/// The count getters read the lists directly, so callers can loop from 0 to Count-1 over
		/// the indexed getters.
		/// </summary>
		protected int GetAssertionConsumerServiceCount()
		{
			int result = 0;
			result = FAssertionConsumerServices.Count;
			return result;
		}

		protected int GetSingleLogoutServiceCount()
		{
			int result = 0;
			result = FSingleLogoutServices.Count;
			return result;
		}

		protected int GetArtifactResolutionServiceCount()
		{
			int result = 0;
			result = FArtifactResolutionServices.Count;
			return result;
		}

		/// <summary>
		/// Frees any current clone before storing a new one. Null clears the field. A non-null
		/// argument is copied into a fresh certificate, so the caller still owns the object it
		/// passed. The encryption and metadata-signing setters below work the same way.
		/// </summary>
		protected void SetSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			if (FSigningCertificate != null)
			{
				object __GC_obj_tmp27;
				__GC_obj_tmp27 = FSigningCertificate;
				SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp27);
				FSigningCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp27;
			}
			if (Cert != null)
			{
				FSigningCertificate = new SBX509.TElX509Certificate();
				Cert.Clone(FSigningCertificate, true);
			}
			else
				FSigningCertificate = null;
		}

		protected void SetEncryptionCertificate(SBX509.TElX509Certificate Cert)
		{
			if (FEncryptionCertificate != null)
			{
				object __GC_obj_tmp28;
				__GC_obj_tmp28 = FEncryptionCertificate;
				SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp28);
				FEncryptionCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp28;
			}
			if (Cert != null)
			{
				FEncryptionCertificate = new SBX509.TElX509Certificate();
				Cert.Clone(FEncryptionCertificate, true);
			}
			else
				FEncryptionCertificate = null;
		}

		protected void SetMetaSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			if (FMetaSigningCertificate != null)
			{
				object __GC_obj_tmp29;
				__GC_obj_tmp29 = FMetaSigningCertificate;
				SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp29);
				FMetaSigningCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp29;
			}
			if (Cert != null)
			{
				FMetaSigningCertificate = new SBX509.TElX509Certificate();
				Cert.Clone(FMetaSigningCertificate, true);
			}
			else
				FMetaSigningCertificate = null;
		}

		/// <summary>
		/// When no source ID was set, the value is computed on every call by hashing the UTF-8
		/// bytes of the entity ID and is not stored back. An entity ID changed later therefore
		/// changes the derived source ID too.
		/// </summary>
		protected byte[] GetSourceID()
		{
			byte[] result = new byte[] {  };
			byte[] buf = null;
			buf = FSourceID;
			// Null and zero-length arrays both count as "not set".
			if (((buf != null) ? ((System.Array)buf).Length : 0) == 0)
			{
				byte[] b = SBStrUtils.__Global.StrToUTF8(FEntityID);
				result = SBHashFunction.TElHashFunction.Hash(28929, b, 0, (b != null) ? ((System.Array)b).Length : 0);
				// The UTF-8 buffer is only a temporary hash input and is released once the hash is
				// made.
				SBUtils.__Global.ReleaseArray(ref b);
			}
			else
				result = FSourceID;
			return result;
		}

		protected void  SetSourceID(byte[] Value)
		{
			// Stores a copy made by SBCopy, so later changes to the caller's array do not reach
			// this object.
			FSourceID = SBStrUtils.__Global.SBCopy((byte[])Value);
		}

		/// <summary>
		/// Builds a minimal service provider with one assertion consumer endpoint. The entity ID
		/// and the endpoint location are the same URL, built from Domain with a fixed pattern, and
		/// the name qualifier is fixed. For Domain "example.org" both become the URL with
		/// "/a/example.org/acs". Domain is inserted unchanged, with no checking.
		/// </summary>
		public static TElSAMLServiceProviderInfo CreateForGoogleAppEngine(string Domain)
		{
			TElSAMLServiceProviderInfo result = null;
			SBXMLSAMLMetadata.TElSAMLEndpoint ep = null;
			ep = new SBXMLSAMLMetadata.TElSAMLEndpoint();
			ep.Binding = 16;
			ep.Location = "https://www.google.com/a/" + Domain + "/acs";
			result = new TElSAMLServiceProviderInfo();
			result.EntityID = "https://www.google.com/a/" + Domain + "/acs";
			result.SPNameQualifier = "google.com";
			result.AddAssertionConsumerService(ep);
			return result;
		}

		/// <summary>
		/// Stores the caller's endpoint object itself, with no copy, and returns the value the
		/// list's Add reports. Destroy later passes the list to FreeList, so an added endpoint
		/// should not be freed by the caller separately.
		/// </summary>
		public int AddAssertionConsumerService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
		{
			int result = 0;
			result = FAssertionConsumerServices.Add(Endpoint);
			return result;
		}

		public int AddSingleLogoutService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
		{
			int result = 0;
			result = FSingleLogoutServices.Add(Endpoint);
			return result;
		}

		public int AddArtifactResolutionService(SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint)
		{
			int result = 0;
			result = FArtifactResolutionServices.Add(Endpoint);
			return result;
		}

		/// <summary>
		/// An out-of-range Index is ignored silently. The same holds for the two Remove methods
		/// below.
		/// </summary>
		public void RemoveAssertionConsumerService(int Index)
		{
			if ((Index >= 0) && (Index < FAssertionConsumerServices.Count))
				FAssertionConsumerServices.RemoveAt(Index);
		}

		public void RemoveSingleLogoutService(int Index)
		{
			if ((Index >= 0) && (Index < FSingleLogoutServices.Count))
				FSingleLogoutServices.RemoveAt(Index);
		}

		public void RemoveArtifactResolutionService(int Index)
		{
			if ((Index >= 0) && (Index < FArtifactResolutionServices.Count))
				FArtifactResolutionServices.RemoveAt(Index);
		}

		/// <summary>
		/// Linear scan that returns the first endpoint flagged IsDefault, or null. With an empty
		/// list the stop bound is -1, so the loop body never runs. All loops in this class behave
		/// that way on empty lists.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint FindDefaultAssertionConsumerServiceEP()
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			int i = 0;
			int __stop1 = (FAssertionConsumerServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if ((FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint).IsDefault)
				{
					result = FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					return result;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// Returns the first assertion consumer endpoint whose numeric binding equals Binding, or
		/// null. Because of C# overload resolution, a plain int argument selects the int overload
		/// below, so a binding value must be typed as short.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint FindAssertionConsumerServiceEP(short Binding)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			int i = 0;
			int __stop1 = (FAssertionConsumerServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if ((FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == Binding)
				{
					result = FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					return result;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// Returns a new list of every endpoint whose location string-equals Location, keeping list
		/// order. The result is empty, not null, when nothing matches. The list is new, but its
		/// items are the same endpoint objects this object owns.
		/// </summary>
		public SBLists.ArrayList FindAssertionConsumerServiceEP(string Location)
		{
			SBLists.ArrayList result = null;
			SBLists.ArrayList i = null;
			int idx = 0;
			i = new SBLists.ArrayList();
			int __stop1 = (FAssertionConsumerServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? idx <= __stop1 : idx >= __stop1)
			{
				if (SBStrUtils.__Global.StringEquals((FAssertionConsumerServices[idx] as SBXMLSAMLMetadata.TElSAMLEndpoint).Location, Location))
					i.Add(FAssertionConsumerServices[idx]);
				idx++;
			}
			result = i;
			return result;
		}

		/// <summary>
		/// Matches the endpoint's _Index value copied from metadata, not its position in the list.
		/// For example, if list item 0 carries _Index 3, Find(3) returns item 0 while this[3] reads
		/// position 3.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint FindAssertionConsumerServiceEP(int Idx)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			int i = 0;
			int __stop1 = (FAssertionConsumerServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if ((FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint)._Index == Idx)
				{
					result = FAssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					return result;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// First single logout endpoint with the given binding, or null.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint FindSingleLogoutServiceEP(short Binding)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			int i = 0;
			int __stop1 = (FSingleLogoutServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if ((FSingleLogoutServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == Binding)
				{
					result = FSingleLogoutServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					return result;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// First artifact resolution endpoint with the given binding, or null.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint FindArtifactResolutionServiceEP(short Binding)
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint result = null;
			int i = 0;
			int __stop1 = (FArtifactResolutionServices.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if ((FArtifactResolutionServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint).Binding == Binding)
				{
					result = FArtifactResolutionServices[i] as SBXMLSAMLMetadata.TElSAMLEndpoint;
					return result;
				}
				i++;
			}
			return result;
		}

		/// <summary>
		/// Returns the first name-ID format from metadata, or the empty string when metadata listed
		/// none or none were added.
		/// </summary>
		public string ChooseNameIDFormat()
		{
			string result = null;
			if (FIDPNameIDFormats.Count > 0)
				result = FIDPNameIDFormats[0];
			else
				result = SBStrUtils.__Global.EmptyString;
			return result;
		}

		/// <summary>
		/// Depth-first search of an EntitiesDescriptor tree. Nested EntitiesDescriptor groups are
		/// searched by recursion, and any child of another type raises an error. The handler is
		/// asked about each EntityDescriptor; the first one it approves is stored in Res, and the
		/// current level returns at once. The method does not check the handler for null, so
		/// callers must first make sure one is assigned, as ConfigureFromMetadata does.
		/// </summary>
		public void hce(Object Sender, SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement Root, ref SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement Res)
		{
			bool b = false;
			int i = 0;
			int __stop1 = (Root.Entities.Count) - (1);
			int __step1 = 1;
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				if (Root.Entities[i] is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)
				{
					FOnChooseMetadataSPDescriptor.Invoke(Sender, (Root.Entities[i]) as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement, ref b);
					if (b)
					{
						Res = (Root.Entities[i]) as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
						return ;
					}
				}
				else
				{
					if (Root.Entities[i] is SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement)
						hce(Sender, (Root.Entities[i]) as SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement, ref Res);
					else
						throw new SBXMLSAMLCore.EElSAMLError("Metadata is incomplete");
				}
				i++;
			}
		}

		/// <summary>
		/// Requires FMetadata to be loaded. Several errors can stop it partway, such as a missing
		/// SP descriptor, an expired descriptor or a bad key descriptor. In that case, fields set
		/// before the error keep their new values.
		/// </summary>
		protected void ConfigureFromMetadata()
		{
			TElSAMLServiceProviderInfo __self = this;
			int spInd = 0;
			SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement rootDescr = null;
			spInd = -1;
			// A single EntityDescriptor root is used directly. An EntitiesDescriptor root needs
			// the choose handler to select one entity, and any other root is rejected.
			if (FMetadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)
				rootDescr = FMetadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
			else
			{
				if (FMetadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement)
				{
					if (FOnChooseMetadataSPDescriptor == null)
						throw new SBXMLSAMLCore.EElSAMLError("Multiple descriptors are stored in metadata file. Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.");
					hce(this, (FMetadata.RootElement) as SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement, ref rootDescr);
					// The handler exists but approved no entity.
					if (rootDescr == null)
						throw new SBXMLSAMLCore.EElSAMLError("Multiple descriptors are stored in metadata file. Please assign OnChooseMetadataIDPDescriptor event handler to choose the one to use.");
				}
				else
					throw new SBXMLSAMLCore.EElSAMLError("Metadata is incomplete");
			}
			SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement spDescriptor = null;
			SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement keyDescr = null;
			SBCustomCertStorage.TElMemoryCertStorage certStorage = null;
			SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement acsElement = null;
			SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement logoutElement = null;
			SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement irsElement = null;
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
			object o = null;
			int i = 0;
			int __stop1 = (rootDescr.Descriptors.Count) - (1);
			int __step1 = 1;
			// Only the first SPSSODescriptor of the chosen entity is used. Other role descriptors
			// are skipped.
			while (__step1 > 0 ? i <= __stop1 : i >= __stop1)
			{
				o = rootDescr.Descriptors[i];
				if (o is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
				{
					spInd = i;
					break;
				}
				i++;
			}
			if (spInd == (-1))
				throw new SBXMLSAMLCore.EElSAMLError("Metadata is incomplete");
			spDescriptor = rootDescr.Descriptors[spInd] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement;
			// An empty ValidUntil means no expiry. Otherwise the metadata is rejected once the
			// current time is after ValidUntil.
			if ((!SBUtils.__Global.DateTimeEquals(spDescriptor.ValidUntil, SBUtils.__Global.EmptyDateTime())) && (SBUtils.__Global.DateTimeAfter(SBXMLSAMLCore.__Global.CurrentDateTime(), spDescriptor.ValidUntil)))
				throw new SBXMLSAMLCore.EElSAMLError("Matadata expired");
			FEntityID = rootDescr.EntityID;
			int __stop2 = (spDescriptor.KeyDescriptors.Count) - (1);
			int __step2 = 1;
			i = 0;
			// Each key descriptor must contain at least one certificate, and only its first one is
			// kept. Later descriptors with the same use replace earlier ones. A descriptor whose
			// use covers both purposes sets both certificates.
			while (__step2 > 0 ? i <= __stop2 : i >= __stop2)
			{
				keyDescr = spDescriptor.KeyDescriptors[i] as SBXMLSAMLMetadata.TElSAMLKeyDescriptorElement;
				certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
				try
				{
					// The setters clone certStorage[0], so freeing the temporary storage in the
					// finally block does not affect the stored certificates.
					keyDescr.KeyInfo.ExtractAllCertificates(certStorage);
					if (certStorage.Count == 0)
						throw new SBXMLSAMLCore.EElSAMLError("Metadata: wrong KeyDescriptor element");
					if (keyDescr.Use == SBXMLSAMLMetadata.Const.ktEncryption)
						__self.SetEncryptionCertificate(certStorage[0]);
					else
					{
						if (keyDescr.Use == SBXMLSAMLMetadata.Const.ktSigning)
							__self.SetSigningCertificate(certStorage[0]);
						else
						{
							if (keyDescr.Use == SBXMLSAMLMetadata.Const.ktBoth)
							{
								__self.SetEncryptionCertificate(certStorage[0]);
								__self.SetSigningCertificate(certStorage[0]);
							}
							else
								throw new SBXMLSAMLCore.EElSAMLError("Metadata: wrong KeyDescriptor element");
						}
					}
				}
				finally
				{
					object __GC_obj_tmp30;
					__GC_obj_tmp30 = certStorage;
					SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp30);
					certStorage = (SBCustomCertStorage.TElMemoryCertStorage)__GC_obj_tmp30;
				}
				i++;
			}
			// Each endpoint list is cleared and rebuilt from metadata, so endpoints added by hand
			// before loading are dropped. StrToBinding turns the binding URI text into the numeric
			// code that the Find methods compare. Logout endpoints get no index or default flag.
			FSingleLogoutServices.Clear();
			int __stop3 = (spDescriptor.SingleLogoutServices.Count) - (1);
			int __step3 = 1;
			i = 0;
			while (__step3 > 0 ? i <= __stop3 : i >= __stop3)
			{
				logoutElement = spDescriptor.SingleLogoutServices[i] as SBXMLSAMLMetadata.TElSAMLSingleLogoutServiceElement;
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Binding = SBXMLSAMLBind.TElSAMLBinding.StrToBinding(logoutElement.Binding);
				endpoint.Location = logoutElement.Location;
				FSingleLogoutServices.Add(endpoint);
				i++;
			}
			// Assertion consumer endpoints keep the metadata index and default flag used by
			// FindAssertionConsumerServiceEP(int) and FindDefaultAssertionConsumerServiceEP.
			FAssertionConsumerServices.Clear();
			int __stop4 = (spDescriptor.AssertionConsumerServices.Count) - (1);
			int __step4 = 1;
			i = 0;
			while (__step4 > 0 ? i <= __stop4 : i >= __stop4)
			{
				acsElement = spDescriptor.AssertionConsumerServices[i] as SBXMLSAMLMetadata.TElSAMLAssertionConsumerServiceElement;
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Binding = SBXMLSAMLBind.TElSAMLBinding.StrToBinding(acsElement.Binding);
				endpoint.Location = acsElement.Location;
				endpoint._Index = acsElement._Index;
				endpoint.IsDefault = acsElement.IsDefault;
				FAssertionConsumerServices.Add(endpoint);
				i++;
			}
			FArtifactResolutionServices.Clear();
			int __stop5 = (spDescriptor.ArtifactResolutionServices.Count) - (1);
			int __step5 = 1;
			i = 0;
			while (__step5 > 0 ? i <= __stop5 : i >= __stop5)
			{
				// Artifact resolution endpoints keep the default flag but not the index.
				irsElement = spDescriptor.ArtifactResolutionServices[i] as SBXMLSAMLMetadata.TElSAMLArtifactResolutionServiceElement;
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Binding = SBXMLSAMLBind.TElSAMLBinding.StrToBinding(irsElement.Binding);
				endpoint.Location = irsElement.Location;
				endpoint.IsDefault = irsElement.IsDefault;
				FArtifactResolutionServices.Add(endpoint);
				i++;
			}
			FIDPNameIDFormats.Clear();
			int __stop6 = (spDescriptor.NameIDFormats.Count) - (1);
			int __step6 = 1;
			i = 0;
			while (__step6 > 0 ? i <= __stop6 : i >= __stop6)
			{
				FIDPNameIDFormats.Add(spDescriptor.NameIDFormats[i]);
				i++;
			}
		}

		/// <summary>
		/// URI is treated as an HTTP or HTTPS URL when its lower-cased form starts with either
		/// scheme; any other string is opened as a local file path for reading. Parsing or
		/// configuration errors propagate to the caller after FMetadata is freed.
		/// </summary>
		public void LoadMetadata(string URI)
		{
			TElSAMLServiceProviderInfo __self = this;
			SBHTTPSClient.TElHTTPSClient http = null;
			System.IO.Stream stream = null;
			int retCode = 0;
			bool b = false;
			string protocol = SBStrUtils.__Global.StringToLower(URI);
			b = ((SBStrUtils.__Global.StringStartsWith(protocol, "http://")) || (SBStrUtils.__Global.StringStartsWith(protocol, "https://")));
			if (b)
			{
				http = new SBHTTPSClient.TElHTTPSClient();
				try
				{
					if (FOnBeforeHTTPSClientUse != null)
						FOnBeforeHTTPSClientUse.Invoke(this, http);
					// The whole response body is buffered in memory, so the stream stays usable
					// after the HTTP client is freed in the finally block.
					stream = new System.IO.MemoryStream();
					http.OutputStream = stream;
					retCode = http.Get(URI);
					// Any status other than 200, redirects included, is reported as a download
					// failure.
					if (retCode != 200)
						throw new SBXMLSAMLCore.EElSAMLError("Failed to download metadata: " + SBStrUtils.__Global.IntToStr(retCode));
				}
				finally
				{
					object __GC_obj_tmp31;
					__GC_obj_tmp31 = http;
					SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp31);
					http = (SBHTTPSClient.TElHTTPSClient)__GC_obj_tmp31;
				}
			}
			else
				stream = new System.IO.FileStream(URI, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			SBUtils.__Global.ReleaseString(ref protocol);
			// Rewinds the stream before parsing, because the download left the memory stream
			// positioned at its end.
			stream.Position = 0;
			FMetadata = new SBXMLSAMLMetadata.TElSAMLMetadata(true);
			try
			{
				// With a metadata-signing certificate set, a signature handler holding that
				// certificate is attached before parsing, so the metadata signature is checked
				// against it. The handler is given this object's certificate itself, not a copy.
				if (FMetaSigningCertificate != null)
				{
					FMetadata.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					((FMetadata.Handler) as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = FMetaSigningCertificate;
				}
				FMetadata.LoadFromStream(stream);
				__self.ConfigureFromMetadata();
			}
			catch (System.Exception)
			{
				object __GC_obj_tmp32;
				__GC_obj_tmp32 = FMetadata;
				SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp32);
				FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)__GC_obj_tmp32;
				throw;
			}
			finally
			{
				object __GC_obj_tmp33;
				__GC_obj_tmp33 = stream;
				SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp33);
				stream = (System.IO.Stream)__GC_obj_tmp33;
			}
		}
		/// <summary>
		/// Picks an identifier by priority: the entity ID if non-empty, else the name qualifier if
		/// non-empty, else the generated FID. Example: entity ID "" and qualifier "q" give "q";
		/// both empty give FID.
		/// </summary>
		public string GetUniqueID()
		{
			string result;
			if (((FEntityID != null) ? FEntityID.Length : 0) > 0)
				result = FEntityID;
			else
			{
				if (((FSPNameQualifier != null) ? FSPNameQualifier.Length : 0) > 0)
					result = FSPNameQualifier;
				else
					result = FID;
			}
			return result;
		}
#region Properties
		public string EntityID
		{
			get
			{
				return FEntityID;
			}
			set
			{
				FEntityID = value;
			}
		}
		public string SPNameQualifier
		{
			get
			{
				return FSPNameQualifier;
			}
			set
			{
				FSPNameQualifier = value;
			}
		}
		/// <summary>
		/// Returns the live list, so callers can edit the formats directly; ConfigureFromMetadata
		/// clears it on the next load.
		/// </summary>
		public SBStringList.TElStringList IDPNameIDFormats
		{
			get
			{
				return FIDPNameIDFormats;
			}
		}
		/// <summary>
		/// The single C# indexer is exposed under the name AssertionConsumerServices. Like
		/// GetAssertionConsumerService, it returns null for an out-of-range Index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("AssertionConsumerServices")]
		public SBXMLSAMLMetadata.TElSAMLEndpoint this[int Index]
		{
			get
			{
				TElSAMLServiceProviderInfo __self = this;
				return __self.GetAssertionConsumerService(Index);
			}
		}

		/// <summary>
		/// Plain methods stand in for indexed properties, because a C# class can have only one
		/// indexer. Both return null for an out-of-range Index.
		/// </summary>
		public SBXMLSAMLMetadata.TElSAMLEndpoint get_SingleLogoutServices(int Index)
		{
			TElSAMLServiceProviderInfo __self = this;
			return __self.GetSingleLogoutService(Index);
		}

		public SBXMLSAMLMetadata.TElSAMLEndpoint get_ArtifactResolutionServices(int Index)
		{
			TElSAMLServiceProviderInfo __self = this;
			return __self.GetArtifactResolutionService(Index);
		}
		public int AssertionConsumerServiceCount
		{
			get
			{
				TElSAMLServiceProviderInfo __self = this;
				return __self.GetAssertionConsumerServiceCount();
			}
		}

		public int SingleLogoutServiceCount
		{
			get
			{
				TElSAMLServiceProviderInfo __self = this;
				return __self.GetSingleLogoutServiceCount();
			}
		}

		public int ArtifactResolutionServiceCount
		{
			get
			{
				TElSAMLServiceProviderInfo __self = this;
				return __self.GetArtifactResolutionServiceCount();
			}
		}
		/// <summary>
		/// The getters return the internal clone; the setters copy their argument through the Set
		/// methods above.
		/// </summary>
		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				return FSigningCertificate;
			}
			set
			{
				TElSAMLServiceProviderInfo __self = this;
				__self.SetSigningCertificate(value);
			}
		}

		public SBX509.TElX509Certificate EncryptionCertificate
		{
			get
			{
				return FEncryptionCertificate;
			}
			set
			{
				TElSAMLServiceProviderInfo __self = this;
				__self.SetEncryptionCertificate(value);
			}
		}

		public SBX509.TElX509Certificate MetaSigningCertificate
		{
			get
			{
				return FMetaSigningCertificate;
			}
			set
			{
				TElSAMLServiceProviderInfo __self = this;
				__self.SetMetaSigningCertificate(value);
			}
		}
		/// <summary>
		/// Reading may return a derived hash instead of the stored array; see GetSourceID.
		/// </summary>
		public byte[] SourceID
		{
			get
			{
				TElSAMLServiceProviderInfo __self = this;
				return __self.GetSourceID();
			}
			set
			{
				TElSAMLServiceProviderInfo __self = this;
				__self.SetSourceID(value);
			}
		}
#endregion


/// <summary>
/// Creates all lists empty and generates a fresh FID, so GetUniqueID always has a value to fall
/// back on.
/// </summary>
public TElSAMLServiceProviderInfo() : base()
		{
			FEntityID = SBStrUtils.__Global.EmptyString;
			FSPNameQualifier = SBStrUtils.__Global.EmptyString;
			FAssertionConsumerServices = new SBLists.ArrayList();
			FSingleLogoutServices = new SBLists.ArrayList();
			FArtifactResolutionServices = new SBLists.ArrayList();
			FIDPNameIDFormats = new SBStringList.TElStringList();
			FSourceID = SBUtils.__Global.EmptyArray(  );
			FID = SBXMLSAMLCore.__Global.GenerateID();
		}

		/// <summary>
		/// Releases strings and the source ID, passes each endpoint list to FreeList, then frees
		/// the lists, the metadata and all three certificate clones before calling base cleanup.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FEntityID);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
			SBUtils.__Global.ReleaseString(ref FID);
			SBUtils.__Global.ReleaseArray(ref FSourceID);
			SBXMLSAMLCore.__Global.FreeList(FAssertionConsumerServices);
			SBXMLSAMLCore.__Global.FreeList(FSingleLogoutServices);
			SBXMLSAMLCore.__Global.FreeList(FArtifactResolutionServices);
			object __GC_obj_tmp34;
			__GC_obj_tmp34 = FAssertionConsumerServices;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FAssertionConsumerServices = (SBLists.ArrayList)__GC_obj_tmp34;
			__GC_obj_tmp34 = FSingleLogoutServices;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FSingleLogoutServices = (SBLists.ArrayList)__GC_obj_tmp34;
			__GC_obj_tmp34 = FIDPNameIDFormats;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FIDPNameIDFormats = (SBStringList.TElStringList)__GC_obj_tmp34;
			__GC_obj_tmp34 = FArtifactResolutionServices;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FArtifactResolutionServices = (SBLists.ArrayList)__GC_obj_tmp34;
			__GC_obj_tmp34 = FMetadata;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)__GC_obj_tmp34;
			__GC_obj_tmp34 = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FSigningCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp34;
			__GC_obj_tmp34 = FEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FEncryptionCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp34;
			__GC_obj_tmp34 = FMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref __GC_obj_tmp34);
			FMetaSigningCertificate = (SBX509.TElX509Certificate)__GC_obj_tmp34;
			base.Destroy();
		}

	}

	/// <summary>
	/// Data holder for an IdP-initiated single sign-on link: a target URL, a relay state string and
	/// an SPIndex number. It has no behaviour beyond initialising and releasing its strings.
	/// </summary>
	public class TElSAMLIdPSSOLink : TSBDisposableBase
	{
		private string FURL = null;
		private string FRelayState = null;
		/// <summary>
		/// Starts at 0. Nothing in this class checks it against any service provider list.
		/// </summary>
		private int FSPIndex = 0;
		public TElSAMLIdPSSOLink() : base()
		{
			FURL = SBStrUtils.__Global.EmptyString;
			FRelayState = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FURL);
			SBUtils.__Global.ReleaseString(ref FRelayState);
			base.Destroy();
		}
#region Properties
		public string URL
		{
			get
			{
				return FURL;
			}
			set
			{
				FURL = value;
			}
		}
		public string RelayState
		{
			get
			{
				return FRelayState;
			}
			set
			{
				FRelayState = value;
			}
		}
		public int SPIndex
		{
			get
			{
				return FSPIndex;
			}
			set
			{
				FSPIndex = value;
			}
		}
#endregion

	}

}
