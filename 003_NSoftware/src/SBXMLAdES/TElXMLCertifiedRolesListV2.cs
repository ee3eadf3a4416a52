/*
 * Keeps an ordered, owning list of certified roles together with a parallel cache of X.509
 * certificates parsed from each role's attribute certificate. The cache list may be shorter than
 * the role list, and its slot i belongs to role i. Insert and Delete shift the cache together with
 * the roles to keep them lined up. Certificates are parsed only when requested through
 * get_Certificates, and Delete and Clear free them along with their roles.
 */
namespace SBXMLAdES
{
	/// <summary>
	/// <para>Implements the list of CertifiedRole values.</para>
	/// </summary>
	public class TElXMLCertifiedRolesListV2 : SBBaseClasses.TSBDisposableBase
	{
		protected SBLists.ArrayList FCertifiedRoles;
		/// <summary>
		/// Each entry is a parsed certificate, or null if not parsed yet; this list never grows
		/// longer than FCertifiedRoles.
		/// </summary>
		protected SBLists.ArrayList FCerts;

		protected System.Int32 GetCount()
		{
			System.Int32 Result = FCertifiedRoles.Count;
			return Result;
		}

		protected SBXMLAdES.TElXMLCertifiedRoleV2 GetCertifiedRole(System.Int32 Index)
		{
			SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
			SBXMLAdES.TElXMLCertifiedRoleV2 Result;
			if (Index >= 0 && Index < _Self.Count)
			{
				Result = FCertifiedRoles[Index] as SBXMLAdES.TElXMLCertifiedRoleV2;
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}

			return Result;
		}

		protected SBX509.TElX509Certificate GetCertificate(System.Int32 Index)
		{
			SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
			// Bounds are checked against the role count, not the cache length, because the cache
			// only grows on demand.
			if (Index < 0 || Index >= _Self.Count)
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}

			// Pads the cache with null slots up to the index. For example, with three roles and an
			// empty cache, a request for index 2 adds three nulls before parsing.
			if (Index >= FCerts.Count)
			{
				while (Index >= FCerts.Count) FCerts.Add(null);
			}

			SBXMLAdES.TElXMLCertifiedRoleV2 c;
			SBX509.TElX509Certificate Result = FCerts[Index] as SBX509.TElX509Certificate;
			if (Result == null)
			{
				c = _Self.GetCertifiedRole(Index);
				// A role without a filled X.509 attribute certificate yields null and leaves its
				// slot empty, so it is checked again on the next call.
				if (c.FX509AttributeCertificate != null && !c.FX509AttributeCertificate.IsEmpty())
				{
					Result = new SBX509.TElX509Certificate(null);
					try
					{
						Result.LoadFromBuffer(c.FX509AttributeCertificate.Data, 0, c.FX509AttributeCertificate.Data != null ? c.FX509AttributeCertificate.Data.Length : 0);
						FCerts[Index] = Result;
					}
					catch (System.Exception )
					{
						// If parsing fails, the partly built certificate is freed and the
						// exception rethrown, which leaves the slot null.
						object a = Result;
						SBUtils.Unit.FreeAndNil(ref a);
						Result = (SBX509.TElX509Certificate) a;
						throw;
					}
				}
			}

			return Result;
		}

		public TElXMLCertifiedRolesListV2()
		{
			FCertifiedRoles = new SBLists.ArrayList();
			FCerts = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object a = FCertifiedRoles;
			SBUtils.Unit.FreeAndNil(ref a);
			FCertifiedRoles = (SBLists.ArrayList) a;
			a = FCerts;
			SBUtils.Unit.FreeAndNil(ref a);
			FCerts = (SBLists.ArrayList) a;
			base.Destroy();
		}

		/// <summary>
		/// Replaces the contents with deep copies of the source roles, each created with the given
		/// version; Clear empties the cache, which is then refilled lazily.
		/// </summary>
		public void Assign(SBXMLAdES.TElXMLCertifiedRolesListV2 Source, short AVersion)
		{
			Clear();
			for (System.Int32 I = 0; I <= Source.FCertifiedRoles.Count - 1; I++)
			{
				SBXMLAdES.TElXMLCertifiedRoleV2 v = new SBXMLAdES.TElXMLCertifiedRoleV2(AVersion);
				v.Assign(Source.FCertifiedRoles[I] as SBXMLAdES.TElXMLCertifiedRoleV2);
				FCertifiedRoles.Add(v);
			}
		}

		public System.Int32 AddCertificate(SBX509.TElX509Certificate ACert, short AXAdESVersion)
		{
			SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
			// Wraps the certificate's binary form in a new role owned by this list; because the
			// role is added through Add, the return value is its index.
			byte[] v = ACert.CertificateBinary;
			SBXMLAdES.TElXMLCertifiedRoleV2 a = new SBXMLAdES.TElXMLCertifiedRoleV2(AXAdESVersion);
			a.X509AttributeCertificate.Data = v;
			a.X509AttributeCertificate.Encoding = 1;
			System.Int32 Result = _Self.Add(a);
			return Result;
		}

		public System.Int32 Add(SBXMLAdES.TElXMLCertifiedRoleV2 ARole)
		{
			System.Int32 Result;
			if (ARole != null)
			{
				// Returns the index assigned by the underlying list; a null role is not stored and
				// yields -1.
				Result = FCertifiedRoles.Add(ARole);
			}
			else
			{
				Result = -1;
			}

			return Result;
		}

		public void Insert(System.Int32 Index, SBXMLAdES.TElXMLCertifiedRoleV2 ARole)
		{
			FCertifiedRoles.Insert(Index, ARole);
			// A null slot is inserted only when the cache already reaches this index, which keeps
			// later cached certificates lined up with their roles; a shorter cache is padded later
			// anyway.
			if (Index < FCerts.Count)
			{
				FCerts.Insert(Index, null);
			}
		}

		public void Delete(System.Int32 Index)
		{
			SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
			if (Index >= 0 && Index < _Self.Count)
			{
				(FCertifiedRoles[Index] as SBXMLAdES.TElXMLCertifiedRoleV2).Free();
				FCertifiedRoles.RemoveAt(Index);
				// The cache may not cover this index yet, and in that case there is nothing to
				// free or remove.
				if (Index < FCerts.Count)
				{
					if (FCerts[Index] != null)
					{
						(FCerts[Index] as SBX509.TElX509Certificate).Free();
					}

					FCerts.RemoveAt(Index);
				}
			}
			else
			{
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
			}
		}

		public virtual void Clear()
		{
			System.Int32 I;
			if (FCertifiedRoles != null)
			{
				for (I = 0; I <= FCertifiedRoles.Count - 1; I++)
				{
					(FCertifiedRoles[I] as SBXMLAdES.TElXMLCertifiedRoleV2).Free();
					FCertifiedRoles[I] = null;
				}

				FCertifiedRoles.Clear();
			}

			if (FCerts != null)
			{
				for (I = 0; I <= FCerts.Count - 1; I++)
				{
					if (FCerts[I] != null)
					{
						(FCerts[I] as SBX509.TElX509Certificate).Free();
						FCerts[I] = null;
					}
				}

				FCerts.Clear();
			}
		}

		/// <summary>
		/// <para>The total number of objects in the collection.</para>
		/// </summary>
		public System.Int32 Count
		{
			get
			{
				SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
				return _Self.GetCount();
			}
		}

		/// <summary>
		/// Provides access to the collection elements by their index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("CertifiedRoles")]
		public SBXMLAdES.TElXMLCertifiedRoleV2 this[System.Int32 Index]
		{
			get
			{
				SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
				return _Self.GetCertifiedRole(Index);
			}
		}

		/// <summary>
		/// Provides access to the collection elements by their index.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public SBX509.TElX509Certificate get_Certificates(System.Int32 Index)
		{
			// Returns the parsed certificate for the role at Index, or null when that role has no
			// X.509 attribute certificate; the list keeps ownership of the result.
			SBXMLAdES.TElXMLCertifiedRolesListV2 _Self = this;
			return _Self.GetCertificate(Index);
		}
	}
}
