/*
 * Collects revocation data for a CAdES signature: certificates and CRLs in in-memory storages, and
 * OCSP responses in an ArrayList. The object owns every OCSP response in its list. AddOCSPResponse
 * stores a private copy, and Clear, RemoveOCSPResponse and Destroy free the stored objects. The
 * indexer returns the stored instance itself rather than a copy. Assign copies another instance's
 * content into this one and can clear this one first.
 */
using System;

using SBBaseClasses;
using SBCRLStorage;
using SBCustomCertStorage;
using SBLists;
using SBOCSPClient;
using SBUtils;

namespace SBCAdES
{
	public class TElCAdESRevocationInfo : TSBDisposableBase
	{
		protected internal TElMemoryCertStorage FCertificates;

		protected internal TElMemoryCRLStorage FCRLs;
		
		protected internal ArrayList FOCSPResponses;

		/// <summary>
		/// Returns null instead of throwing if the slot holds something other than a
		/// TElOCSPResponse; an out-of-range Index throws from ArrayList.
		/// </summary>
		protected internal TElOCSPResponse GetOCSPResponse(int Index)
		{
			TElOCSPResponse result;
			result = FOCSPResponses[Index] as TElOCSPResponse;
			return result;
		}
		
		protected internal int GetOCSPResponseCount()
		{
			int result;
			result = FOCSPResponses.Count;
			return result;
		}

		public TElCAdESRevocationInfo() : base()
		{
			FCertificates = new TElMemoryCertStorage();
			FCRLs = new TElMemoryCRLStorage();
			FOCSPResponses = new ArrayList();
		}

		public override void Destroy()
		{
			int i;

			{
				object CertificatesObj = FCertificates;
				SBUtils.__Global.FreeAndNil(ref CertificatesObj);
				FCertificates = (TElMemoryCertStorage)CertificatesObj;
			}

			{
				object CRLsObj = FCRLs;
				SBUtils.__Global.FreeAndNil(ref CRLsObj);
				FCRLs = (TElMemoryCRLStorage)CRLsObj;
			}

			// Counted loop over 0..Count-1. With Count 3, LastIndex goes from 2 to 3, and i takes
			// 0, 1 and 2; an empty list skips the loop. Responses are freed before the list itself
			// is released.
			int LastIndex = FOCSPResponses.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
					LastIndex++;
					do
					{
						(FOCSPResponses[i] as TElOCSPResponse).Free();
						i++;
					}
					while (i != LastIndex);
			}
			{
				object ResponsesObj = FOCSPResponses;
				SBUtils.__Global.FreeAndNil(ref ResponsesObj);
				FOCSPResponses = (ArrayList)ResponsesObj;
			}

			base.Destroy();
		}

		public void Assign(TElCAdESRevocationInfo Source, bool Clear)
		{
			int i;

			TElCAdESRevocationInfo Self = this;
			if (Clear)
			{
				Self.Clear();
			}

			// When Clear is false, the existing OCSP responses stay and the source's responses are
			// appended after them.
			Source.FCertificates.ExportTo(FCertificates);

			Source.FCRLs.ExportTo(FCRLs);

			int LastIndex = Source.OCSPResponseCount - 1;
			i = 0;
			if (i <= LastIndex)
			{
					LastIndex++;
					do
					{
						// Each source response is copied by AddOCSPResponse, so the two instances
						// never share a response object.
						Self.AddOCSPResponse(Source[i]);
						i++;
					}
					while (i != LastIndex);
			}
		}

		public void Clear()
		{
			int i;
			FCertificates.Clear();

			FCRLs.Clear();

			int LastIndex = FOCSPResponses.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
					LastIndex++;
					do
					{
						(FOCSPResponses[i] as TElOCSPResponse).Free();
						i++;
					}
					while (i != LastIndex);
			}

			// The list is emptied only after every entry is freed, so no freed object stays
			// reachable through the indexer.
			FOCSPResponses.Clear();
		}
		
		public int AddOCSPResponse(TElOCSPResponse Resp)
		{
			int result;
			// The caller keeps ownership of Resp. The result is the new entry's index, which
			// equals the count before the add.
			TElOCSPResponse R = new TElOCSPResponse();
			R.Assign(Resp);
			result = FOCSPResponses.Add(R);
			return result;
		}
		
		public void RemoveOCSPResponse(int Index)
		{
			// An invalid Index throws here, before anything is freed.
			TElOCSPResponse R = FOCSPResponses[Index] as TElOCSPResponse;

			{
				object ResponseObj = R;
				SBUtils.__Global.FreeAndNil(ref ResponseObj);
				R = (TElOCSPResponse)ResponseObj;
			}

			FOCSPResponses.RemoveAt(Index);
		}

		public TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}
		
		public TElMemoryCRLStorage CRLs
		{
			get
			{
				return FCRLs;
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("OCSPResponses")]
		public TElOCSPResponse this[int Index]
		{
			get
			{
				TElCAdESRevocationInfo Self = this;
				return Self.GetOCSPResponse(Index);
			}
		}
		
		public int OCSPResponseCount
		{
			get
			{
				TElCAdESRevocationInfo Self = this;
				return Self.GetOCSPResponseCount();
			}
		}
	}
}
