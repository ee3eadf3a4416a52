namespace SBOfficeSecurity
{
	using System;
	using System.Collections.Generic;
	using SBStringList;
	using SBOfficeCommon;
	using SBOfficeXMLCore;
	
	
	///<summary>
	///Automatically compares the names of the two entries based on their printable representations
	///</summary>
	///<threadsafety static="true" instance="true"/>
	internal class TEntriesSortByPrintableName : System.Collections.IComparer
	{
		///<summary>
		///Compares the two entries by their names
		///</summary>
		///<param name="X">The first object</param>
		///<param name="Y">The second object</param>
		///<returns>Zero if both objects are considered equal by this comparer. Less than zero if X object should be before Y, and more than zero if Y should be before X.</returns>
		public int Compare(Object X, Object Y)
		{
			// Ordinal comparison keeps the order independent of culture; X and Y must be compound
			// file entries, or the cast yields null.
			int result = String.CompareOrdinal(__Global.GetPrintableName((X as SBCompoundFile.TElCompoundFileCustomEntry).Name), __Global.GetPrintableName((Y as SBCompoundFile.TElCompoundFileCustomEntry).Name));
			return result;
		}
	}
	
	
	///<summary>
	///This class represents the signed part.
	///</summary>
	///<threadsafety static="true" instance="partial"/>
	public class TElOfficeOpenXMLSignedRelationshipPart : TElOfficeOpenXMLSignedPart
	{
		protected internal SBStringList.TElStringList FSourceIds;
		protected internal SBStringList.TElStringList FSourceTypes;
		protected internal String FPartURI;
		protected internal override SBXMLSec.TElXMLReference CreateReference()
		{
			var object__ = this;
			
			SBXMLSec.TElXMLReference result = base.CreateReference();
			
			// With no source filter the reference is left as the base built it, so the whole
			// relationships part is digested as is.
			if ((object__.SourceIdCount == 0) && (object__.SourceTypeCount == 0))
			{
				return result;
			}
			TElOfficeOpenXMLRelationshipTransform relTransform = new TElOfficeOpenXMLRelationshipTransform();
			// The relationship transform goes first in the chain so filtering happens before any
			// other transform sees the data.
			result.TransformChain.Insert(0, relTransform);
			int index;
			{
				int stop2 = object__.SourceIdCount - 1;
				
				for (index = 0; index <= stop2; index++)
				{
					relTransform.AddSourceId(object__[index]);
				}
			}
			{
				int stop3 = object__.SourceTypeCount - 1;
				
				for (index = 0; index <= stop3; index++)
				{
					relTransform.AddSourceType(object__.get_SourceTypes(index));
				}
			}
			return result;
		}
		
		
		protected internal override void LoadFromReference(SBXMLSec.TElXMLReference Ref, String AURI, String AContentType)
		{
			base.LoadFromReference(Ref, AURI, AContentType);
			FSourceIds.Clear();
			FSourceTypes.Clear();
			// PartURI stays empty unless AURI has the form "<dir>/_rels/<name>.rels"; for example
			// "/word/_rels/document.xml.rels" gives "/word/document.xml", and "/_rels/.rels" gives
			// the package root.
			FPartURI = "";
			if (SBOfficeXMLCore.__Global.GetPartURIExtension(AURI) == "rels")
			{
				String s = SBOfficeXMLCore.__Global.GetPartURIPath(AURI);
				if (SBOfficeXMLCore.__Global.GetPartURIName(s) == "_rels")
				{
					FPartURI = SBOfficeXMLCore.__Global.NormalizePartURI(SBOfficeXMLCore.__Global.GetPartURIPath(s) + "/" + SBOfficeXMLCore.__Global.RemovePartURIExtension(SBOfficeXMLCore.__Global.GetPartURIName(AURI)));
				}
			}
			// Filters are restored only when the first transform is a relationship transform,
			// matching where CreateReference inserts it.
			if ((Ref.TransformChain.Count > 0) && ((Ref.TransformChain[0]) is TElOfficeOpenXMLRelationshipTransform))
			{
				TElOfficeOpenXMLRelationshipTransform relTransform = (Ref.TransformChain[0] as TElOfficeOpenXMLRelationshipTransform);
				int index;
				{
					int stop4 = relTransform.SourceIdCount - 1;
					
					for (index = 0; index <= stop4; index++)
					{
						FSourceIds.Add(relTransform[index]);
					}
				}
				{
					int stop5 = relTransform.SourceTypeCount - 1;
					
					for (index = 0; index <= stop5; index++)
					{
						FSourceTypes.Add(relTransform.get_SourceTypes(index));
					}
				}
			}
		}
		
		protected internal override void CalculateDigest(SBXMLSec.TElXMLReference Ref)
		{
			var object__ = this;
			
			if (FHandler == null)
			{
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");
			}
			if ((object__.PartURI ?? "").Length == 0)
			{
				throw new EElOfficeSecurityError(733488, "Package part not found ({0})", object__.URI);
			}
			SBOfficePackage.TElOfficePackagePart part;
			TElOfficeOpenXMLRelationships rels;
			// A PartURI of "/" means the package-level relationships, which have no owning part.
			if (object__.PartURI == "/")
			{
				part = null;
				rels = FHandler.Package.Relationships;
			}
			else
			{
				part = FHandler.Package.GetPart(object__.PartURI);
				if (part != null)
				{
					rels = part.Relationships;
				}
				else
				{
					rels = null;
				}
			}
			if (rels == null)
			{
				throw new EElOfficeSecurityError(733488, "Package part not found ({0})", object__.URI);
			}
			// Without a relationship transform the raw stored relationships stream is digested,
			// byte for byte.
			if ((Ref.TransformChain.Count == 0) || !((Ref.TransformChain[0]) is TElOfficeOpenXMLRelationshipTransform))
			{
				if (part != null)
				{
					Ref.URIStream = part.GetRelationshipsStream();
				}
				else
				{
					Ref.URIStream = FHandler.Package.GetPackageRelationshipsStream();
				}
				try
				{
					Ref.UpdateDigestValue(FHandler.CryptoProviderManager, null);
					FDigestValue = Ref.DigestValue;
				}
				finally
				{
					// The stream is detached and closed even if digesting throws, so the part is
					// not left with an open stream.
					Ref.URIStream = null;
					if (part != null)
					{
						part.CloseRelationshipsStream();
					}
					else
					{
						FHandler.Package.ClosePackageRelationshipsStream();
					}
				}
				return;
			}
			// With a filter the relationships are re-serialized into a temporary DOM so the
			// transform can select elements; the document is freed after digesting.
			var Doc1 = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Doc1.AppendChild(rels.SaveToXML(Doc1));
				Ref.URINode = Doc1.DocumentElement;
				try
				{
					Ref.UpdateDigestValue(FHandler.CryptoProviderManager, null);
					FDigestValue = Ref.DigestValue;
				}
				finally
				{
					Ref.URINode = null;
				}
			}
			finally
			{
				object __Dispose1 = Doc1;
				SBUtils.__Global.FreeAndNil(ref __Dispose1);
				Doc1 = (SBXMLCore.TElXMLDOMDocument)__Dispose1;
			}
		}
		
		protected internal override TSBOfficeOpenXMLPartValidationStatus Validate()
		{
			TSBOfficeOpenXMLPartValidationStatus result;
			var object__ = this;
			
			if (FHandler == null)
			{
				throw new EElOfficeSecurityError(733487, "The signed part is not attached to a signature handler");
			}
			if ((object__.PartURI ?? "").Length == 0)
			{
				// Unlike CalculateDigest, a missing part is reported as a status instead of an
				// exception.
				result = TSBOfficeOpenXMLPartValidationStatus.PartIsMissing;
				FValidationStatus = result;
				return result;
			}
			SBOfficePackage.TElOfficePackagePart part;
			TElOfficeOpenXMLRelationships rels;
			if (object__.PartURI == "/")
			{
				part = null;
				rels = FHandler.Package.Relationships;
			}
			else
			{
				part = FHandler.Package.GetPart(object__.PartURI);
				if (part != null)
				{
					rels = part.Relationships;
				}
				else
				{
					rels = null;
				}
			}
			if (rels == null)
			{
				result = TSBOfficeOpenXMLPartValidationStatus.PartIsMissing;
				FValidationStatus = result;
				return result;
			}
			if ((FReference.TransformChain.Count == 0) || !((FReference.TransformChain[0]) is TElOfficeOpenXMLRelationshipTransform))
			{
				if (part != null)
				{
					FReference.URIStream = part.GetRelationshipsStream();
				}
				else
				{
					FReference.URIStream = FHandler.Package.GetPackageRelationshipsStream();
				}
				try
				{
					FReference.UpdateDigestValue(FHandler.CryptoProviderManager, null);
					// The stored digest from signing or loading is compared with one recomputed
					// from the current package.
					if (SBUtils.__Global.CompareMem(FDigestValue, FReference.DigestValue))
					{
						result = TSBOfficeOpenXMLPartValidationStatus.Valid;
					}
					else
					{
						result = TSBOfficeOpenXMLPartValidationStatus.InvalidDigest;
					}
					FValidationStatus = result;
				}
				finally
				{
					FReference.URIStream = null;
					if (part != null)
					{
						part.CloseRelationshipsStream();
					}
					else
					{
						FHandler.Package.ClosePackageRelationshipsStream();
					}
				}
				return result;
			}
			var Doc1 = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				Doc1.AppendChild(rels.SaveToXML(Doc1));
				FReference.URINode = Doc1.DocumentElement;
				try
				{
					FReference.UpdateDigestValue(FHandler.CryptoProviderManager, null);
					if (SBUtils.__Global.CompareMem(FDigestValue, FReference.DigestValue))
					{
						result = TSBOfficeOpenXMLPartValidationStatus.Valid;
					}
					else
					{
						result = TSBOfficeOpenXMLPartValidationStatus.InvalidDigest;
					}
					FValidationStatus = result;
				}
				finally
				{
					FReference.URINode = null;
				}
			}
			finally
			{
				object __Dispose1 = Doc1;
				SBUtils.__Global.FreeAndNil(ref __Dispose1);
				Doc1 = (SBXMLCore.TElXMLDOMDocument)__Dispose1;
			}
			return result;
		}
		
		protected internal int GetSourceIdCount()
		{
			int result = FSourceIds.Count;
			return result;
		}
		
		protected internal int GetSourceTypeCount()
		{
			int result = FSourceTypes.Count;
			return result;
		}
		
		/// <summary>
		/// Only canonicalization methods 1 and 2 are accepted, and only before the signature is
		/// calculated.
		/// </summary>
		protected internal override void SetCanonicalizationMethod(System.Int16 Value)
		{
			if ((FHandler != null) && FHandler.IsCalculated)
			{
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			}
			if ((Value != 1) && (Value != 2))
			{
				throw new EElOfficeSecurityError(733482, "Unsupported canonicalization method");
			}
			FCanonicalizationMethod = Value;
		}
		
		protected internal String GetSourceId(int Index)
		{
			String result = FSourceIds[Index];
			return result;
		}
		
		protected internal String GetSourceType(int Index)
		{
			String result = FSourceTypes[Index];
			return result;
		}
		
		public TElOfficeOpenXMLSignedRelationshipPart(SBOffice.TElOfficeOpenXMLCustomSignatureHandler Handler) : base(Handler)
		{
			FSourceIds = new SBStringList.TElStringList();
			FSourceTypes = new SBStringList.TElStringList();
			// Canonicalization method 1 is the default for relationship parts.
			FCanonicalizationMethod = 1;
		}
		
		public TElOfficeOpenXMLSignedRelationshipPart(SBOffice.TElOfficeOpenXMLCustomSignatureHandler Handler, String AURI, String AContentType, String APartURI) : base(Handler, AURI, AContentType)
		{
			FPartURI = APartURI;
			FSourceIds = new SBStringList.TElStringList();
			FSourceTypes = new SBStringList.TElStringList();
			FCanonicalizationMethod = 1;
		}
		
		public override void Destroy()
		{
			object __Dispose1 = FSourceTypes;
			SBUtils.__Global.FreeAndNil(ref __Dispose1);
			FSourceTypes = (SBStringList.TElStringList)__Dispose1;
			__Dispose1 = FSourceIds;
			SBUtils.__Global.FreeAndNil(ref __Dispose1);
			FSourceIds = (SBStringList.TElStringList)__Dispose1;
			SBUtils.__Global.ReleaseString(ref FPartURI);
			base.Destroy();
		}
		
		///<summary>
		///Adds the source identifier.
		///</summary>
		///<param name="SourceId">The source identifier.</param>
		///<returns>
		///Added source identifier index.
		///</returns>
		public int AddSourceId(String SourceId)
		{
			int result;
			// All list edits are refused once the handler reports the signature as calculated,
			// since they would change the digest.
			if ((FHandler != null) && FHandler.IsCalculated)
			{
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			}
			String s = SourceId;
			// Null or empty identifiers are ignored and return -1.
			if ((s ?? "").Length <= 0)
			{
				result = -1;
				return result;
			}
			// Duplicates are not added; the existing index is returned instead.
			result = FSourceIds.IndexOf(s);
			if (result < 0)
			{
				result = FSourceIds.Add(s);
			}
			SBUtils.__Global.ReleaseString(ref s);
			return result;
		}
		
		///<summary>
		///Adds the source type.
		///</summary>
		///<param name="SourceType">The source type.</param>
		///<returns>
		///Added source type index.
		///</returns>
		public int AddSourceType(String SourceType)
		{
			int result;
			if ((FHandler != null) && FHandler.IsCalculated)
			{
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			}
			String s = SourceType;
			// Null or empty types are ignored and return -1; duplicates return their existing
			// index.
			if ((s ?? "").Length <= 0)
			{
				result = -1;
				return result;
			}
			result = FSourceTypes.IndexOf(s);
			if (result < 0)
			{
				result = FSourceTypes.Add(s);
			}
			SBUtils.__Global.ReleaseString(ref s);
			return result;
		}
		
		///<summary>
		///Removes a source identifier.
		///</summary>
		///<param name="Index">The source identifier index.</param>
		public void DeleteSourceId(int Index)
		{
			if ((FHandler != null) && FHandler.IsCalculated)
			{
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			}
			// Index must be in range; the list decides what happens otherwise.
			FSourceIds.RemoveAt(Index);
		}
		
		///<summary>
		///Removes a source type.
		///</summary>
		///<param name="Index">The source type index.</param>
		public void DeleteSourceType(int Index)
		{
			if ((FHandler != null) && FHandler.IsCalculated)
			{
				throw new EElOfficeSecurityError(733464, "Cannot modify signature properties (signature already calculated)");
			}
			FSourceTypes.RemoveAt(Index);
		}
		
		///<summary>
		///Checks whether the queried source identifier is present in the list of source identifiers.
		///</summary>
		///<param name="SourceId">The queried source identifier.</param>
		///<returns>
		///True if the queried source identifier is present. False if no such a source identifier was found.
		///</returns>
		public bool HasSourceId(String SourceId)
		{
			String s = SourceId;
			bool result = FSourceIds.IndexOf(s) >= 0;
			SBUtils.__Global.ReleaseString(ref s);
			return result;
		}
		
		///<summary>
		///Checks whether the queried source type is present in the list of source types.
		///</summary>
		///<param name="SourceType">The queried source type.</param>
		///<returns>
		///True if the queried source type is present. False if no such a source type was found.
		///</returns>
		public bool HasSourceType(String SourceType)
		{
			String s = SourceType;
			bool result = FSourceTypes.IndexOf(s) >= 0;
			SBUtils.__Global.ReleaseString(ref s);
			return result;
		}
		
		///<summary>
		///Specifies a source identifier.
		///</summary>
		///<remarks>
		///Use this property to obtain a source identifier.
		///Only a getter method is defined.
		///</remarks>
		///<threadsafety static="true" instance="false"/>
		[System.Runtime.CompilerServices.IndexerName("SourceIds")]
		public String this[int Index]
		{
			get
			{
				var object__ = this;
				
				return object__.GetSourceId(Index);
			}
			
		}
		
		///<summary>
		///Specifies a source type.
		///</summary>
		///<remarks>
		///Use this property to obtain a source type.
		///Only a getter method is defined.
		///</remarks>
		///<threadsafety static="true" instance="false"/>
		[System.Runtime.CompilerServices.SpecialName]
		public string get_SourceTypes(int Index)
		{
			var object__ = this;
			
			return object__.GetSourceType(Index);
		}
		
		///<summary>
		///Specifies a number of the source types.
		///</summary>
		///<remarks>
		///Use this property to obtain a number of source types.
		///Only a getter method is defined.
		///</remarks>
		///<threadsafety static="true" instance="false"/>
		public int SourceTypeCount
		{
			get
			{
				var object__ = this;
				
				return object__.GetSourceTypeCount();
			}
			
		}
		
		///<summary>
		///Specifies a number of the source identifiers.
		///</summary>
		///<remarks>
		///Use this property to obtain a number of source identifiers.
		///Only a getter method is defined.
		///</remarks>
		///<threadsafety static="true" instance="false"/>
		public int SourceIdCount
		{
			get
			{
				var object__ = this;
				
				return object__.GetSourceIdCount();
			}
			
		}
		
		///<summary>
		///Specifies a part name.
		///</summary>
		///<remarks>
		///Use this property to obtain a package part URI.
		///</remarks>
		///<threadsafety static="true" instance="false"/>
		public string PartURI
		{
			get
			{
				return FPartURI;
			}
			
		}
	}
	
}
