namespace SBXMLAdES
{
	/// <summary>
	/// <para>Implements the list of CRLRef objects.</para>
	/// </summary>
	public class TElXMLCRLRefs : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FCRLRefs;

		protected System.Int32 GetCount()
		{
			System.Int32 Result = FCRLRefs.Count;
			return Result;
		}

		protected SBXMLAdES.TElXMLCRLRef GetCRLRef(System.Int32 Index)
		{
			SBXMLAdES.TElXMLCRLRefs _Self = this;
			SBXMLAdES.TElXMLCRLRef Result;
			if (Index >= 0 && Index < _Self.Count)
			{
				Result = FCRLRefs[Index] as SBXMLAdES.TElXMLCRLRef;
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}

			return Result;
		}

		public TElXMLCRLRefs()
		{
			FCRLRefs = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			SBXMLAdES.TElXMLCRLRefs _Self = this;
			_Self.Clear();
			object a = FCRLRefs;
			SBUtils.Unit.FreeAndNil(ref a);
			FCRLRefs = (SBLists.ArrayList) a;
			base.Destroy();
		}

		/// <summary>
		/// The method calculates a digest of the supplied CRL and adds it as a new CRLRef to the list.
		/// </summary>
		public System.Int32 AddCRL(SBCRL.TElAbstractCRL ACRL, short AXAdESVersion)
		{
			SBXMLAdES.TElXMLCRLRefs _Self = this;
			// Uses digest method 1 by default.
			System.Int32 Result = _Self.AddCRL(ACRL, 1, AXAdESVersion);
			return Result;
		}

		/// <summary>
		/// The method calculates a digest of the supplied CRL and adds it as a new CRLRef to the list.
		/// </summary>
		public System.Int32 AddCRL(SBCRL.TElAbstractCRL ACRL, short DigestMethod, short AXAdESVersion)
		{
			SBXMLAdES.TElXMLCRLRefs _Self = this;
			SBXMLAdES.TElXMLCRLRef a;
			byte[] v = null;
			System.Int32 ff, Result;
			// A null CRL adds nothing and returns -1, the same as Add with null.
			if (ACRL == null)
			{
				Result = -1;
				return Result;
			}

			try
			{
				// Two save passes: the first starts with an empty buffer and size 0 and sets ff.
				// The buffer is then sized to ff and filled by the second pass.
				ff = 0;
				ACRL.SaveToBuffer(ref v, ref ff);
				SBUtils.Unit.SetLength(ref v, ff);
				ACRL.SaveToBuffer(ref v, ref ff);
				// The buffer is trimmed to the length the second pass reports, so the digest
				// covers exactly the encoded CRL.
				SBUtils.Unit.SetLength(ref v, ff);
				a = new SBXMLAdES.TElXMLCRLRef(AXAdESVersion);
				// The digest URI and the digest value use the same method code, so they agree.
				a.DigestAlgAndValue.DigestMethod = SBXMLSec.Unit.DigestMethodToURI(DigestMethod);
				a.DigestAlgAndValue.DigestValue = SBXMLSec.Unit.CalculateDigest(v, DigestMethod);
				a.CRLIdentifier.Issuer = SBXMLSec.Unit.FormatRDN(ACRL.Issuer);
				a.CRLIdentifier.IssueTimeUTC = ACRL.ThisUpdate;
				// The CRL number comes from the CRL's extension data.
				a.CRLIdentifier.Number = ACRL.Extensions.CRLNumber.Number;
				Result = _Self.Add(a);
			}
			finally
			{
				// The encoded CRL buffer is released even if encoding or digesting throws.
				SBUtils.Unit.ReleaseArray(ref v);
			}

			return Result;
		}

		public System.Int32 Add(SBXMLAdES.TElXMLCRLRef ACRLRef)
		{
			System.Int32 Result;
			// A null entry is not added, and -1 is returned in its place.
			if (ACRLRef != null)
			{
				Result = FCRLRefs.Add(ACRLRef);
			}
			else
			{
				Result = -1;
			}

			return Result;
		}

		public void Insert(System.Int32 Index, SBXMLAdES.TElXMLCRLRef ACRLRef)
		{
			FCRLRefs.Insert(Index, ACRLRef);
		}

		public void Delete(System.Int32 Index)
		{
			SBXMLAdES.TElXMLCRLRefs _Self = this;
			if (Index >= 0 && Index < _Self.Count)
			{
				(FCRLRefs[Index] as SBXMLAdES.TElXMLCRLRef).Free();
				FCRLRefs.RemoveAt(Index);
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public void Clear()
		{
			for (System.Int32 I = 0; I <= FCRLRefs.Count - 1; I++)
			{
				(FCRLRefs[I] as SBXMLAdES.TElXMLCRLRef).Free();
				FCRLRefs[I] = null;
			}

			FCRLRefs.Clear();
		}

		/// <summary>
		/// <para>The total number of objects in the collection.</para>
		/// </summary>
		public System.Int32 Count
		{
			get
			{
				SBXMLAdES.TElXMLCRLRefs _Self = this;
				return _Self.GetCount();
			}
		}

		/// <summary>
		/// Provides access to the collection elements by their index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CRLRef")]
		public SBXMLAdES.TElXMLCRLRef this[System.Int32 Index]
		{
			get
			{
				SBXMLAdES.TElXMLCRLRefs _Self = this;
				return _Self.GetCRLRef(Index);
			}
		}
	}
}
