/*
 * Keeps an ordered list of OCSP responses that the storage owns and frees itself. Add with a
 * response stores a new copy filled by Assign, while Add with no argument appends an empty
 * response for the caller to fill through the indexer. Remove, Clear and Destroy free the stored
 * objects. IndexOf and ExportTo walk the list in index order. None of these methods take a lock.
 */
#region Using directives

using System;
using System.Collections;

using SBASN1;
using SBConstants;
using SBUtils;
using SBLDAPUtils;
using SBLDAPCommon;
using SBPKCS10;
using SBTypes;
using SBAltNames;
using SBX509;
using SBHTTP;
using SBPEM;
using SBSSLCommon;
using SBPKICommon;
using SBRDN;
using SBPKCS12;
using SBCustomCertStorage;
using SBMessageDigest;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBHMAC;
using SBPEMUtils;
using SBRSA;
using SBMIME;
using SBLists;
using SBCustomCryptoProvider;
using SBCryptoProvider;
using SBRandom;
using SBStrUtils;
using SBX509Ext;
using SBRSAPublicKeyContainer;
using SBDSAPublicKeyContainer;
using SBUTF16;
using SBBaseClasses;
using SBCryptoProvUtils;
using SBRSAUtils;
using SBDSAUtils;
using SBASN1Tree;
using SBPKIPUtils;
using SBRSAParameters;
using SBDSAParameters;
using SBUtil;
using SBTransmission;
using SBDSTU4145Params;
using SBDSTU4145PublicKeyContainer;
using SBBlowfish;
using SBKeyDerivation;
using SBCipher;
using SBSymmetricCrypto;
using SBSynchronization;
using SBCC;
using SBECCUtil;
using SBECCParameters;
using SBECCCommon;
using SBECC;
using SBCertValidation;
using SBDNUtil;
using SBZZCC;
using SBZZCP;
using SBCP;
using SBCPKI;
using SBECCPublicKeyContainer;
using SBSharedResource;
using SBASN1OBjectIdentifiers;
using SBSEDInterfaces;
using SBAEDInterfaces;
using SBTripleDES;
using SBPKCS8;
using SBDSTU4145CompatPublicKeyContainer;
using SBCMS;
using SBCRL;
using SBX509Utils;
using SBPKIST;
using SBMD2;
using SBCertSearch;
using SBCertHelpers;
using SBCertRequest;
using SBEventLog;
using SBConfig;
using SBDSAKeyBuilder;
using SBRSAKeyBuilder;
using SBCrypto;
using SBTIUtils;
using SBOCSPClient;
using SBSimple;
using SBPKIEnums;
using SBSharedResourceW;
using SBTSPClient;
using SBPDFStampPlugin;
using SBPDFCore;
using SBADB2C;
using SBCertNotifications;
using SBASN1BER;
using SBASNUtils;

#endregion

namespace SBOCSPStorage {
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElOCSPResponseStorage : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Holds only objects created by this storage, so each one can be freed here without
		/// touching the caller's own responses.
		/// </summary>
		private SBLists.ArrayList FList;

		private SBOCSPClient.TElOCSPResponse GetResponse(int Index){
			SBOCSPClient.TElOCSPResponse Result = default(SBOCSPClient.TElOCSPResponse);
			Result = FList[Index] as SBOCSPClient.TElOCSPResponse;
			return Result;
		}

		private int GetCount(){
			int Result = 0;
			Result = FList.Count;
			return Result;
		}

		public TElOCSPResponseStorage() {
			FList = new SBLists.ArrayList();
		}

		public override void Destroy(){
			// Clear has to run before the list itself is freed, or the stored responses would
			// never be released.
			Clear();
			object Obj = FList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FList = (SBLists.ArrayList)Obj;
			base.Destroy();
		}

		public int Add(SBOCSPClient.TElOCSPResponse Resp){
			int Result = 0;
			SBOCSPClient.TElOCSPResponse OR = default(SBOCSPClient.TElOCSPResponse);
			// The caller keeps ownership of Resp; the storage frees only this copy. The return
			// value is the new index, for example 2 when two responses were already stored.
			OR = new SBOCSPClient.TElOCSPResponse();
			OR.Assign(Resp);
			Result = FList.Add(OR);
			return Result;
		}

		/// <summary>
		/// Appends an empty response and returns its index, so the caller can fill it through
		/// this[index].
		/// </summary>
		public int Add(){
			int Result = 0;
			Result = FList.Add(new SBOCSPClient.TElOCSPResponse());
			return Result;
		}

		public void Remove(int Index){
			SBOCSPClient.TElOCSPResponse R = FList[Index] as SBOCSPClient.TElOCSPResponse;
			// The entry leaves the list before it is freed, and later entries shift down by one.
			// Removing index 0 from three responses leaves two, at indexes 0 and 1.
			FList.RemoveAt(Index);
			object Obj = R;
			SBUtils.__Global.FreeAndNil(ref Obj);
			R = (SBOCSPClient.TElOCSPResponse)Obj;
		}

		public int IndexOf(SBOCSPClient.TElOCSPResponse Resp){
			int Result = 0;
			int i = 0;
			Result = -1;
			for (i = 0; i <= (FList.Count - 1); i++)
			{
				// The first match wins. An empty list or no match returns -1, and what counts as
				// equal is decided by EqualsTo.
				if ((FList[i] as SBOCSPClient.TElOCSPResponse).EqualsTo(Resp)) {
					Result = i;
					break;
				}
			}
			return Result;
		}

		public void Clear(){
			try {
				int i = 0;
				SBOCSPClient.TElOCSPResponse R = default(SBOCSPClient.TElOCSPResponse);
				for (i = 0; i <= (FList.Count - 1); i++)
				{
					R = FList[i] as SBOCSPClient.TElOCSPResponse;
					object Obj = R;
					SBUtils.__Global.FreeAndNil(ref Obj);
					R = (SBOCSPClient.TElOCSPResponse)Obj;
				}
			}
			finally
			{
				// This runs in finally, so the list is emptied even if freeing one response
				// throws.
				FList.Clear();
			}
		}

		public void ExportTo(SBOCSPStorage.TElOCSPResponseStorage Storage){
			int i = 0;
			for (i = 0; i <= (FList.Count - 1); i++)
			{
				// Each Add on the target makes its own copy through Assign, so the target owns
				// separate objects from this storage.
				Storage.Add(this[i]);
			}
		}

			[System.Runtime.CompilerServices.IndexerName("Responses")]
			public SBOCSPClient.TElOCSPResponse this[int Index] {
				get { return GetResponse(Index);}
			}
		/// <summary>
		/// Reads the list's current size on each call.
		/// </summary>
		public int Count {
			get { return GetCount(); }} // property Count

	} // class TElOCSPResponseStorage

	public class __Global
	{
	} // class __Global

	public class Unit : __Global
	{
	} // class Unit
} // namespace SBOCSPStorage
