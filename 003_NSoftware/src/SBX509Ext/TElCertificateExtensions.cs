/*
 * Holds one certificate's extensions: a fixed object for each known extension type, plus a list of
 * other, generic extensions. The constructor creates every object up front, so the properties do
 * not start out null, and Destroy frees them all. ClearExtensions empties their contents but keeps
 * the objects, and Assign relies on this. Assign clears first, then uses Copy to take each
 * extension's value, OID and critical flag from the source. It then rebuilds the generic list to
 * the source's length. FIncluded is copied by Assign and reset to zero by ClearExtensions.
 */
using System;
using SBAlgorithmicUtils;
using SBAsn1;
using SBAsn1Tree;
using SBConstants;
using SBSharedResource;
using SBStrUtils;
using SBTypes;
using SBUtils;
using SBUtils_X;
using SBLDAPUtils;
using SBX509;
using SBLists;
using System.Collections;
using SBBaseClasses;
using SBCustomCertStorage;
using SBCustomCrypto;
using SBProgressUtils;

#pragma warning disable 1591

namespace SBX509Ext
{
	public class TElCertificateExtensions : TSBDisposableBase
	{
		/// <summary>
		/// One object per known extension type. Each is created in the constructor and freed in
		/// Destroy.
		/// </summary>
		protected internal TElAuthorityKeyIdentifierExtension FAuthorityKeyIdentifier;
		protected internal TElSubjectKeyIdentifierExtension FSubjectKeyIdentifier;
		protected internal TElKeyUsageExtension FKeyUsage;
		protected internal TElPrivateKeyUsagePeriodExtension FPrivateKeyUsagePeriod;
		protected internal TElCertificatePoliciesExtension FCertificatePolicies;
		protected internal TElPolicyMappingsExtension FPolicyMappings;
		protected internal TElAlternativeNameExtension FSubjectAlternativeName;
		protected internal TElAlternativeNameExtension FIssuerAlternativeName;
		protected internal TElBasicConstraintsExtension FBasicConstraints;
		protected internal TElNameConstraintsExtension FNameConstraints;
		protected internal TElPolicyConstraintsExtension FPolicyConstraints;
		protected internal TElExtendedKeyUsageExtension FExtendedKeyUsage;
		protected internal TElCRLDistributionPointsExtension FCRLDistributionPoints;
		protected internal TElAuthorityInformationAccessExtension FAuthorityInformationAccess;
		protected internal TElNetscapeCertTypeExtension FNetscapeCertType;
		protected internal TElNetscapeComment FNetscapeComment;
		protected internal TElNetscapeCAPolicy FNetscapeCAPolicy;
		protected internal TElNetscapeCARevokeURL FNetscapeCARevokeURL;
		protected internal TElNetscapeRevokeURL FNetscapeRevokeURL;
		protected internal TElNetscapeServerName FNetscapeServerName;
		protected internal TElNetscapeBaseURL FNetscapeBaseURL;
		protected internal TElNetscapeRenewalURL FNetscapeRenewalURL;
		protected internal TElCommonName FCommonName;
		protected internal TElSubjectDirectoryAttributesExtension FSubjectDirectoryAttributes;
		protected internal TElOCSPNoCheckExtension FOCSPNoCheck;
		protected internal TElQualifiedStatementsExtension FQualifiedStatements;
		/// <summary>
		/// Plain value exposed through Included; Assign copies it and ClearExtensions resets it to
		/// zero.
		/// </summary>
		protected internal int FIncluded;
		/// <summary>
		/// Extensions without a dedicated field, owned by this object. ClearOtherList,
		/// SetOtherCount, RemoveOther and Destroy free the entries they take out.
		/// </summary>
		protected internal SBLists.ArrayList FOtherList;
		/// <summary>
		/// Frees every generic extension. Each entry is taken off the list before it is freed, so
		/// the list never holds a freed object. The loop ends when Count reaches zero and does
		/// nothing on an empty list.
		/// </summary>
		protected internal void ClearOtherList()
		{
			while (FOtherList.Count > 0)
			{
				TElCustomExtension Ext = FOtherList[0] as TElCustomExtension;
				FOtherList.RemoveAt(0);

				object Obj = Ext;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Ext = (TElCustomExtension)Obj;
			}
		}

		protected internal int GetOtherCount()
		{
			int _GetOtherCount = 0;
			_GetOtherCount = FOtherList.Count;
			return _GetOtherCount;
		}

		/// <summary>
		/// Resizes the generic list to Value. Shrinking frees entries from the end, so lower
		/// indexes keep their objects; growing appends new, empty TElCustomExtension objects.
		/// Starting from 2 entries, Value 5 appends three and Value 0 frees both, while a Value
		/// equal to Count changes nothing.
		/// </summary>
		protected internal void SetOtherCount(int Value)
		{
			if (Value < FOtherList.Count)
			{
				while (FOtherList.Count > Value)
				{
					TElCustomExtension Ext = FOtherList[FOtherList.Count - 1] as TElCustomExtension;
					FOtherList.RemoveAt(FOtherList.Count - 1);

					object Obj = Ext;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Ext = (TElCustomExtension)Obj;
				}
			}
			else
				if (Value > FOtherList.Count)
			{
				while (FOtherList.Count < Value)
				{
					FOtherList.Add(new TElCustomExtension());
				}
			}
		}

		/// <summary>
		/// Backs the OtherExtensions indexer; valid indexes run from 0 to OtherCount-1.
		/// </summary>
		public TElCustomExtension GetOtherExtensions(int Index)
		{
			TElCustomExtension _GetOtherExtensions = null;
			_GetOtherExtensions = FOtherList[Index] as TElCustomExtension;
			return _GetOtherExtensions;
		}

		/// <summary>
		/// Creates every extension object so all properties are usable at once. The two
		/// alternative-name objects share one type and are told apart by the flag passed: false for
		/// the subject one, true for the issuer one.
		/// </summary>
		public TElCertificateExtensions() : base()
		{
			FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierExtension();
			FSubjectKeyIdentifier = new TElSubjectKeyIdentifierExtension();
			FKeyUsage = new TElKeyUsageExtension();
			FPrivateKeyUsagePeriod = new TElPrivateKeyUsagePeriodExtension();
			FSubjectAlternativeName = new TElAlternativeNameExtension(false);
			FIssuerAlternativeName = new TElAlternativeNameExtension(true);
			FBasicConstraints = new TElBasicConstraintsExtension();
			FExtendedKeyUsage = new TElExtendedKeyUsageExtension();
			FPolicyMappings = new TElPolicyMappingsExtension();
			FNameConstraints = new TElNameConstraintsExtension();
			FPolicyConstraints = new TElPolicyConstraintsExtension();
			FCertificatePolicies = new TElCertificatePoliciesExtension();
			FCRLDistributionPoints = new TElCRLDistributionPointsExtension();
			FAuthorityInformationAccess = new TElAuthorityInformationAccessExtension();
			FNetscapeCertType = new TElNetscapeCertTypeExtension();
			FNetscapeCAPolicy = new TElNetscapeCAPolicy();
			FNetscapeCARevokeURL = new TElNetscapeCARevokeURL();
			FNetscapeRevokeURL = new TElNetscapeRevokeURL();
			FNetscapeServerName = new TElNetscapeServerName();
			FNetscapeBaseURL = new TElNetscapeBaseURL();
			FNetscapeRenewalURL = new TElNetscapeRenewalURL();
			FNetscapeComment = new TElNetscapeComment();
			FCommonName = new TElCommonName();
			FSubjectDirectoryAttributes = new TElSubjectDirectoryAttributesExtension();
			FOCSPNoCheck = new TElOCSPNoCheckExtension();
			FQualifiedStatements = new TElQualifiedStatementsExtension();
			FOtherList = new SBLists.ArrayList();
		}

		/// <summary>
		/// Frees every extension object and then the list. FreeAndNil takes a ref object, so each
		/// field passes through Obj and is cast back, leaving it null. ClearOtherList must run
		/// before the list itself is freed, or the generic extensions it holds would never be
		/// freed.
		/// </summary>
		public override void Destroy()
		{
			Object Obj;

			Obj = FAuthorityKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAuthorityKeyIdentifier = (TElAuthorityKeyIdentifierExtension)Obj;
			Obj = FKeyUsage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FKeyUsage = (TElKeyUsageExtension)Obj;
			Obj = FPrivateKeyUsagePeriod;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPrivateKeyUsagePeriod = (TElPrivateKeyUsagePeriodExtension)Obj;
			Obj = FSubjectAlternativeName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubjectAlternativeName = (TElAlternativeNameExtension)Obj;
			Obj = FIssuerAlternativeName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FIssuerAlternativeName = (TElAlternativeNameExtension)Obj;
			Obj = FBasicConstraints;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FBasicConstraints = (TElBasicConstraintsExtension)Obj;
			Obj = FExtendedKeyUsage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FExtendedKeyUsage = (TElExtendedKeyUsageExtension)Obj;
			Obj = FPolicyMappings;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPolicyMappings = (TElPolicyMappingsExtension)Obj;
			Obj = FNameConstraints;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNameConstraints = (TElNameConstraintsExtension)Obj;
			Obj = FPolicyConstraints;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FPolicyConstraints = (TElPolicyConstraintsExtension)Obj;
			Obj = FSubjectKeyIdentifier;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubjectKeyIdentifier = (TElSubjectKeyIdentifierExtension)Obj;
			Obj = FCertificatePolicies;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertificatePolicies = (TElCertificatePoliciesExtension)Obj;
			Obj = FCRLDistributionPoints;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCRLDistributionPoints = (TElCRLDistributionPointsExtension)Obj;
			Obj = FAuthorityInformationAccess;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAuthorityInformationAccess = (TElAuthorityInformationAccessExtension)Obj;
			Obj = FOCSPNoCheck;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FOCSPNoCheck = (TElOCSPNoCheckExtension)Obj;
			Obj = FQualifiedStatements;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FQualifiedStatements = (TElQualifiedStatementsExtension)Obj;
			Obj = FNetscapeCertType;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeCertType = (TElNetscapeCertTypeExtension)Obj;
			Obj = FNetscapeCAPolicy;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeCAPolicy = (TElNetscapeCAPolicy)Obj;
			Obj = FNetscapeCARevokeURL;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeCARevokeURL = (TElNetscapeCARevokeURL)Obj;
			Obj = FNetscapeRevokeURL;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeRevokeURL = (TElNetscapeRevokeURL)Obj;
			Obj = FNetscapeServerName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeServerName = (TElNetscapeServerName)Obj;
			Obj = FNetscapeBaseURL;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeBaseURL = (TElNetscapeBaseURL)Obj;
			Obj = FNetscapeRenewalURL;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeRenewalURL = (TElNetscapeRenewalURL)Obj;
			Obj = FNetscapeComment;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FNetscapeComment = (TElNetscapeComment)Obj;
			Obj = FCommonName;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCommonName = (TElCommonName)Obj;
			Obj = FSubjectDirectoryAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSubjectDirectoryAttributes = (TElSubjectDirectoryAttributesExtension)Obj;
			ClearOtherList();
			Obj = FOtherList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FOtherList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		/// <summary>
		/// Frees the extension at Index and removes it, shifting later entries down by one. An
		/// Index at or past Count returns false and changes nothing. With 3 entries, RemoveOther(1)
		/// frees the middle one, and the former index 2 becomes index 1.
		/// </summary>
		public bool RemoveOther(int Index)
		{
			bool _RemoveOther = false;
			if (Index < FOtherList.Count)
			{
				(FOtherList[Index] as TElCustomExtension).Free();
				FOtherList.RemoveAt(Index);
				_RemoveOther = true;
			}
			else
				_RemoveOther = false;
			return _RemoveOther;
		}

		/// <summary>
		/// Empties each known extension in place instead of replacing it, so references callers got
		/// from the properties still point at live objects. Generic extensions are freed rather
		/// than cleared, which leaves OtherCount at zero.
		/// </summary>
		public void ClearExtensions()
		{
			FAuthorityKeyIdentifier.Clear();
			FSubjectKeyIdentifier.Clear();
			FKeyUsage.Clear();
			FPrivateKeyUsagePeriod.Clear();
			FCertificatePolicies.Clear();
			FPolicyMappings.Clear();
			FSubjectAlternativeName.Clear();
			FIssuerAlternativeName.Clear();
			FBasicConstraints.Clear();
			FNameConstraints.Clear();
			FPolicyConstraints.Clear();
			FExtendedKeyUsage.Clear();
			FCRLDistributionPoints.Clear();
			FAuthorityInformationAccess.Clear();
			FNetscapeCertType.Clear();
			FNetscapeComment.Clear();
			FNetscapeCAPolicy.Clear();
			FNetscapeCARevokeURL.Clear();
			FNetscapeRevokeURL.Clear();
			FNetscapeServerName.Clear();
			FNetscapeBaseURL.Clear();
			FNetscapeRenewalURL.Clear();
			FCommonName.Clear();
			FSubjectDirectoryAttributes.Clear();
			FOCSPNoCheck.Clear();
			FQualifiedStatements.Clear();
			ClearOtherList();
			FIncluded = 0;
		}



		/// <summary>
		/// Makes this object match Source. ClearExtensions runs first, so nothing of the old state
		/// survives. Copying keeps this object's own instances and takes only each extension's
		/// value, OID and critical flag from Source.
		/// </summary>
		public void Assign(TElCertificateExtensions Source)
		{
			ClearExtensions();
			Copy(Source.FAuthorityKeyIdentifier, FAuthorityKeyIdentifier);
			Copy(Source.FSubjectKeyIdentifier, FSubjectKeyIdentifier);
			Copy(Source.FKeyUsage, FKeyUsage);
			Copy(Source.FPrivateKeyUsagePeriod, FPrivateKeyUsagePeriod);
			Copy(Source.FCertificatePolicies, FCertificatePolicies);
			Copy(Source.FPolicyMappings, FPolicyMappings);
			Copy(Source.FSubjectAlternativeName, FSubjectAlternativeName);
			Copy(Source.FIssuerAlternativeName, FIssuerAlternativeName);
			Copy(Source.FBasicConstraints, FBasicConstraints);
			Copy(Source.FNameConstraints, FNameConstraints);
			Copy(Source.FPolicyConstraints, FPolicyConstraints);
			Copy(Source.FExtendedKeyUsage, FExtendedKeyUsage);
			Copy(Source.FCRLDistributionPoints, FCRLDistributionPoints);
			Copy(Source.FAuthorityInformationAccess, FAuthorityInformationAccess);
			Copy(Source.FNetscapeCertType, FNetscapeCertType);
			Copy(Source.FNetscapeComment, FNetscapeComment);
			Copy(Source.FNetscapeCAPolicy, FNetscapeCAPolicy);
			Copy(Source.FNetscapeCARevokeURL, FNetscapeCARevokeURL);
			Copy(Source.FNetscapeRevokeURL, FNetscapeRevokeURL);
			Copy(Source.FNetscapeServerName, FNetscapeServerName);
			Copy(Source.FNetscapeBaseURL, FNetscapeBaseURL);
			Copy(Source.FNetscapeRenewalURL, FNetscapeRenewalURL);
			Copy(Source.FCommonName, FCommonName);
			Copy(Source.FSubjectDirectoryAttributes, FSubjectDirectoryAttributes);
			Copy(Source.FOCSPNoCheck, FOCSPNoCheck);
			Copy(Source.FQualifiedStatements, FQualifiedStatements);
			FIncluded = Source.FIncluded;
			// ClearExtensions has already emptied the list, so this appends fresh entries up to
			// Source's count. With 3 source entries it creates indexes 0 to 2, and the loop then
			// copies Source[0] to Source[2] into them.
			SetOtherCount(Source.FOtherList.Count);
			for (int I = 0; I <= Source.FOtherList.Count - 1; I++)
			{
				Copy(Source[I], this[I]);
			}
		}

		/// <summary>
		/// Read-only properties expose the object created in the constructor. The properties that
		/// also have a setter let that object be replaced.
		/// </summary>
		public TElAuthorityKeyIdentifierExtension AuthorityKeyIdentifier
		{
			get { return FAuthorityKeyIdentifier; }
		}
		public TElSubjectKeyIdentifierExtension SubjectKeyIdentifier
		{
			get { return FSubjectKeyIdentifier; }
		}
		/// <summary>
		/// Setting replaces the field's reference; the assigned object becomes the one Destroy
		/// frees, and this setter does not free the object it replaces.
		/// </summary>
		public TElKeyUsageExtension KeyUsage
		{
			set { FKeyUsage = value; }
			get { return FKeyUsage; }
		}
		public TElPrivateKeyUsagePeriodExtension PrivateKeyUsagePeriod
		{
			set { FPrivateKeyUsagePeriod = value; }
			get { return FPrivateKeyUsagePeriod; }
		}
		public TElCertificatePoliciesExtension CertificatePolicies
		{
			get { return FCertificatePolicies; }
		}
		public TElPolicyMappingsExtension PolicyMappings
		{
			set { FPolicyMappings = value; }
			get { return FPolicyMappings; }
		}
		public TElAlternativeNameExtension SubjectAlternativeName
		{
			set { FSubjectAlternativeName = value; }
			get { return FSubjectAlternativeName; }
		}
		public TElAlternativeNameExtension IssuerAlternativeName
		{
			set { FIssuerAlternativeName = value; }
			get { return FIssuerAlternativeName; }
		}
		public TElBasicConstraintsExtension BasicConstraints
		{
			set { FBasicConstraints = value; }
			get { return FBasicConstraints; }
		}
		public TElNameConstraintsExtension NameConstraints
		{
			get { return FNameConstraints; }
		}
		public TElPolicyConstraintsExtension PolicyConstraints
		{
			set { FPolicyConstraints = value; }
			get { return FPolicyConstraints; }
		}
		public TElExtendedKeyUsageExtension ExtendedKeyUsage
		{
			get { return FExtendedKeyUsage; }
		}
		public TElCRLDistributionPointsExtension CRLDistributionPoints
		{
			get { return FCRLDistributionPoints; }
		}
		public TElAuthorityInformationAccessExtension AuthorityInformationAccess
		{
			get { return FAuthorityInformationAccess; }
		}
		public TElNetscapeCertTypeExtension NetscapeCertType
		{
			set { FNetscapeCertType = value; }
			get { return FNetscapeCertType; }
		}
		public TElNetscapeComment NetscapeComment
		{
			set { FNetscapeComment = value; }
			get { return FNetscapeComment; }
		}
		public TElNetscapeBaseURL NetscapeBaseURL
		{
			set { FNetscapeBaseURL = value; }
			get { return FNetscapeBaseURL; }
		}
		public TElNetscapeRevokeURL NetscapeRevokeURL
		{
			set { FNetscapeRevokeURL = value; }
			get { return FNetscapeRevokeURL; }
		}
		public TElNetscapeCARevokeURL NetscapeCARevokeURL
		{
			set { FNetscapeCARevokeURL = value; }
			get { return FNetscapeCARevokeURL; }
		}
		public TElNetscapeRenewalURL NetscapeRenewalURL
		{
			set { FNetscapeRenewalURL = value; }
			get { return FNetscapeRenewalURL; }
		}
		public TElNetscapeCAPolicy NetscapeCAPolicy
		{
			set { FNetscapeCAPolicy = value; }
			get { return FNetscapeCAPolicy; }
		}
		public TElNetscapeServerName NetscapeServerName
		{
			set { FNetscapeServerName = value; }
			get { return FNetscapeServerName; }
		}
		public TElCommonName CommonName
		{
			set { FCommonName = value; }
			get { return FCommonName; }
		}
		public TElSubjectDirectoryAttributesExtension SubjectDirectoryAttributes
		{
			get { return FSubjectDirectoryAttributes; }
		}
		public TElOCSPNoCheckExtension OCSPNoCheck
		{
			get { return FOCSPNoCheck; }
		}
		public TElQualifiedStatementsExtension QualifiedStatements
		{
			get { return FQualifiedStatements; }
		}
		/// <summary>
		/// IndexerName makes this indexer appear as OtherExtensions to languages that use named
		/// indexed properties. It is read-only, so entries are added through OtherCount.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
		public TElCustomExtension this[int Index]
		{
			get { return GetOtherExtensions(Index); }
		}
		/// <summary>
		/// Setting OtherCount resizes the generic list through SetOtherCount, creating new entries
		/// or freeing existing ones.
		/// </summary>
		public int OtherCount
		{
			set { SetOtherCount(value); }
			get { return GetOtherCount(); }
		}
		public int Included
		{
			set { FIncluded = value; }
			get { return FIncluded; }
		}

		/// <summary>
		/// Copies only the value, the OID and the critical flag. Dest is cleared first so nothing
		/// else it held remains.
		/// </summary>
		private static void Copy(TElCustomExtension Src, TElCustomExtension Dest)
		{
			// Dest keeps its own object identity; only its contents are reset and refilled, so
			// references held elsewhere to Dest see the copied data.
			Dest.Clear();
			Dest.SetValue(Src.GetValue());
			Dest.SetOID(Src.GetOID());
			Dest.Critical = Src.Critical;
		}
	}
}
